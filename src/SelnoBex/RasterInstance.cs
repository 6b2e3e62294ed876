namespace SelnoBex
{
    /// <summary>
    /// A raster piece: a rectangle of the sprite atlas (X, Y from its top left, in pixels) and the
    /// pivot inside the piece that frame instances place.
    /// </summary>
    public class RasterInstance
    {
        public int X { get; set; }

        public int Y { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public double PivotX { get; set; }

        public double PivotY { get; set; }
    }
}
