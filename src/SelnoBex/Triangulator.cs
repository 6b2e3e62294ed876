using System.Collections.Generic;
using QuaviTix;

namespace SelnoBex
{
    /// <summary>
    /// Cuts a placed raster piece down to the frame and splits what is left into triangles. The
    /// piece is convex, and so is the part inside the frame, so a fan from its first corner covers
    /// it.
    /// </summary>
    public class Triangulator
    {
        private readonly Point[] _vertices;
        private readonly Rect _frameBounds;
        private readonly RasterInstance _rasterInstance;
        private Point[] _cleanedVertices;

        public Triangulator(Point[] vertices, Rect frameBounds, FrameInstance frameInstance, RasterInstance rasterInstance)
        {
            _vertices = vertices;
            _frameBounds = frameBounds;
            _rasterInstance = rasterInstance;
        }

        /// <summary>
        /// The corners of the part inside the frame, going round, without repeated points; none for
        /// an empty piece or one wholly outside.
        /// </summary>
        public Point[] GetCleanedVertices()
        {
            if (_cleanedVertices != null)
            {
                return _cleanedVertices;
            }

            if (_rasterInstance.Width <= 0 || _rasterInstance.Height <= 0)
            {
                return _cleanedVertices = new Point[0];
            }

            var polygon = new List<Point>(_vertices);
            polygon = Clip(polygon, p => p.X >= _frameBounds.Left, (a, b) => AtX(a, b, _frameBounds.Left));
            polygon = Clip(polygon, p => p.X <= _frameBounds.Right, (a, b) => AtX(a, b, _frameBounds.Right));
            polygon = Clip(polygon, p => p.Y >= _frameBounds.Top, (a, b) => AtY(a, b, _frameBounds.Top));
            polygon = Clip(polygon, p => p.Y <= _frameBounds.Bottom, (a, b) => AtY(a, b, _frameBounds.Bottom));

            var cleaned = new List<Point>();
            foreach (var point in polygon)
            {
                if (cleaned.Count == 0 || cleaned[cleaned.Count - 1] != point)
                {
                    cleaned.Add(point);
                }
            }

            if (cleaned.Count > 1 && cleaned[0] == cleaned[cleaned.Count - 1])
            {
                cleaned.RemoveAt(cleaned.Count - 1);
            }

            return _cleanedVertices = cleaned.Count < 3 ? new Point[0] : cleaned.ToArray();
        }

        /// <summary>
        /// Indices into the cleaned vertices, three per triangle.
        /// </summary>
        public int[] Triangulate()
        {
            var vertices = GetCleanedVertices();
            var triangles = new List<int>();

            for (int i = 1; i < vertices.Length - 1; i++)
            {
                triangles.Add(0);
                triangles.Add(i);
                triangles.Add(i + 1);
            }

            return triangles.ToArray();
        }

        /// <summary>
        /// Keeps the part of the polygon on the inside of one edge of the frame.
        /// </summary>
        private static List<Point> Clip(List<Point> polygon, System.Func<Point, bool> inside, System.Func<Point, Point, Point> crossing)
        {
            var result = new List<Point>();

            for (int i = 0; i < polygon.Count; i++)
            {
                var current = polygon[i];
                var previous = polygon[(i + polygon.Count - 1) % polygon.Count];

                if (inside(current))
                {
                    if (!inside(previous))
                    {
                        result.Add(crossing(previous, current));
                    }

                    result.Add(current);
                }
                else if (inside(previous))
                {
                    result.Add(crossing(previous, current));
                }
            }

            return result;
        }

        private static Point AtX(Point a, Point b, double x)
        {
            double t = (x - a.X) / (b.X - a.X);
            return new Point(x, a.Y + t * (b.Y - a.Y));
        }

        private static Point AtY(Point a, Point b, double y)
        {
            double t = (y - a.Y) / (b.Y - a.Y);
            return new Point(a.X + t * (b.X - a.X), y);
        }
    }
}
