using System;

namespace QuaviTix
{
    /// <summary>
    /// A location on the 800x600 stage, origin top-left with y pointing down. It is a mutable
    /// value: a copy is taken on every assignment.
    /// </summary>
    public struct Point
    {
        /// <summary>
        /// The mouse button number of a left click, as the automation controller takes it.
        /// </summary>
        public const int LeftClick = 0;

        public static readonly Point Origin = new Point(0, 0);

        public static readonly Point Zero = new Point(0, 0);

        public Point(double x, double y)
            : this()
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }

        public double Y { get; set; }

        /// <summary>
        /// The straight-line distance between the two points.
        /// </summary>
        public double DistanceFrom(Point other)
        {
            var dx = other.X - X;
            var dy = other.Y - Y;
            return Math.Sqrt(dx * dx + dy * dy);
        }

        public Point Add(Point other)
        {
            return new Point(X + other.X, Y + other.Y);
        }

        public Point Subtract(Point other)
        {
            return new Point(X - other.X, Y - other.Y);
        }

        public Point AddX(double x)
        {
            return new Point(X + x, Y);
        }

        public Point AddY(double y)
        {
            return new Point(X, Y + y);
        }

        public Point SubtractY(double y)
        {
            return new Point(X, Y - y);
        }

        /// <summary>
        /// Both coordinates are multiplied by the factor.
        /// </summary>
        public Point Scale(double factor)
        {
            return new Point(X * factor, Y * factor);
        }

        public Point ScaleX(double factor)
        {
            return new Point(X * factor, Y);
        }

        public Point ScaleY(double factor)
        {
            return new Point(X, Y * factor);
        }

        /// <summary>
        /// The offset that leads from this point to the other one: other minus this.
        /// </summary>
        public Point GetOffset(Point other)
        {
            return new Point(other.X - X, other.Y - Y);
        }

        /// <summary>
        /// Bounds are inclusive.
        /// </summary>
        public bool IsXBetween(double min, double max)
        {
            return X >= min && X <= max;
        }

        /// <summary>
        /// Bounds are inclusive.
        /// </summary>
        public bool IsYBetween(double min, double max)
        {
            return Y >= min && Y <= max;
        }

        public static Point operator +(Point a, Point b)
        {
            return new Point(a.X + b.X, a.Y + b.Y);
        }

        public static Point operator -(Point a, Point b)
        {
            return new Point(a.X - b.X, a.Y - b.Y);
        }

        public static bool operator ==(Point a, Point b)
        {
            return a.X == b.X && a.Y == b.Y;
        }

        public static bool operator !=(Point a, Point b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is Point && this == (Point)obj;
        }

        public override int GetHashCode()
        {
            return X.GetHashCode() ^ (Y.GetHashCode() * 397);
        }

        public override string ToString()
        {
            return string.Format("({0}, {1})", X, Y);
        }
    }
}
