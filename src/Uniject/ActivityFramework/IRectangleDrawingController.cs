using QuaviTix;

namespace Uniject.ActivityFramework
{
    /// <summary>
    /// A rectangle that can be drawn on with a brush.
    /// </summary>
    public interface IRectangleDrawingController : IRectangleController
    {
        /// <summary>
        /// Gives the rectangle a blank drawing surface of the given size.
        /// </summary>
        void PrepareForDrawing(int width, int height);

        /// <summary>
        /// A stroke from start to end (pixels from the top left); true when it painted.
        /// </summary>
        bool Draw(Point start, Point end, QuaviTix.Color color, int brushRadius);

        /// <summary>
        /// Clears what was drawn.
        /// </summary>
        void Erase();
    }
}
