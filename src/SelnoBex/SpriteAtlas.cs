namespace SelnoBex
{
    /// <summary>
    /// A picture holding the raster pieces of an animation, and its size in pixels.
    /// </summary>
    public class SpriteAtlas
    {
        public string Path { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }
    }
}
