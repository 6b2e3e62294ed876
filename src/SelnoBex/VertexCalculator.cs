using System.Linq;
using QuaviTix;

namespace SelnoBex
{
    /// <summary>
    /// Places the corners of a raster piece in a frame. The results are in mesh space: frame x,
    /// and frame y turned upwards (negated), so the frame spans y from -Height to 0.
    /// </summary>
    public class VertexCalculator
    {
        /// <summary>
        /// The piece's corners going round (top left, top right, bottom right, bottom left), the box
        /// around them and the placed pivot.
        /// </summary>
        public Point[] GetFrameInstanceVertices(FrameInstance frameInstance, RasterInstance rasterInstance, out Rect bounds, out Point pivot)
        {
            double left = -rasterInstance.PivotX;
            double top = -rasterInstance.PivotY;
            double right = left + rasterInstance.Width;
            double bottom = top + rasterInstance.Height;

            var vertices = new[]
            {
                Place(frameInstance, left, top),
                Place(frameInstance, right, top),
                Place(frameInstance, right, bottom),
                Place(frameInstance, left, bottom)
            };

            double minX = vertices.Min(v => v.X);
            double minY = vertices.Min(v => v.Y);
            bounds = new Rect(minX, minY, vertices.Max(v => v.X) - minX, vertices.Max(v => v.Y) - minY);
            pivot = Place(frameInstance, 0, 0);

            return vertices;
        }

        private static Point Place(FrameInstance frameInstance, double x, double y)
        {
            return new Point(
                frameInstance.A * x + frameInstance.C * y + frameInstance.Tx,
                -(frameInstance.B * x + frameInstance.D * y + frameInstance.Ty));
        }
    }
}
