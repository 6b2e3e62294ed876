using QuaviTix;

namespace Uniject.ActivityFramework
{
    /// <summary>
    /// An image that can be painted on: strokes are drawn into the area that holds the first
    /// point pressed, and Reset restores the picture.
    /// </summary>
    public interface IImageDrawingController : IImageController
    {
        /// <summary>
        /// Height of the drawing texture, in pixels.
        /// </summary>
        int Height { get; }

        void PrepareForDrawing(bool invertColors, Point drawingOffset);

        /// <summary>
        /// Marks the area that holds the point (image pixels from the top left) for later strokes.
        /// </summary>
        void PrepareDrawingMask(Point point);

        /// <summary>
        /// A stroke from start to end (image pixels from the top left); true when it painted.
        /// </summary>
        bool Draw(Point start, Point end, QuaviTix.Color color, int brushRadius = 15, bool freeForm = false);

        void ResetToOriginal();

        QuaviTix.Color GetDrawableSurfacePixel(Point point);
    }
}
