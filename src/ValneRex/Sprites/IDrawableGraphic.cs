using QuaviTix;

namespace ValneRex.Sprites
{
    /// <summary>
    /// A graphic the user colours in with a brush.
    /// </summary>
    public interface IDrawableGraphic : IGraphic
    {
        bool IsDrawable { get; set; }

        int BrushRadius { get; set; }

        Color BrushColor { get; set; }

        int DrawingTextureHeight { get; }

        /// <summary>
        /// Draws at the point, relative to the graphic, as a press there would; true when it
        /// drew on the surface.
        /// </summary>
        bool ForceDraw(Point point);

        void ResetForceDrawingStartPoint();

        void Erase();

        Color GetDrawableSurfacePixel(Point point);
    }
}
