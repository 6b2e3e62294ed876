namespace QuaviTix
{
    /// <summary>
    /// A rectangle on the stage: X and Y are its top-left corner, y pointing down.
    /// </summary>
    public struct Rect
    {
        /// <summary>
        /// The whole 800x600 stage.
        /// </summary>
        public static readonly Rect FullScreen = new Rect(0, 0, 800, 600);

        public Rect(double x, double y, double width, double height)
            : this()
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public Rect(Point location, Size size)
            : this(location.X, location.Y, size.Width, size.Height)
        {
        }

        public double X { get; set; }

        public double Y { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }

        public double Left
        {
            get { return X; }
        }

        public double Top
        {
            get { return Y; }
        }

        public double Right
        {
            get { return X + Width; }
        }

        public double Bottom
        {
            get { return Y + Height; }
        }

        public double XMin
        {
            get { return X; }
        }

        public double YMin
        {
            get { return Y; }
        }

        public double XMax
        {
            get { return X + Width; }
        }

        public double YMax
        {
            get { return Y + Height; }
        }

        public Point TopLeft
        {
            get { return new Point(X, Y); }
        }

        public Point TopRight
        {
            get { return new Point(X + Width, Y); }
        }

        public Point BottomLeft
        {
            get { return new Point(X, Y + Height); }
        }

        public Point BottomRight
        {
            get { return new Point(X + Width, Y + Height); }
        }

        /// <summary>
        /// The centre on the stage.
        /// </summary>
        public Point Center
        {
            get { return new Point(X + Width / 2, Y + Height / 2); }
        }

        /// <summary>
        /// The centre measured from the rectangle's own top-left corner.
        /// </summary>
        public Point RelativeCenter
        {
            get { return new Point(Width / 2, Height / 2); }
        }

        /// <summary>
        /// Edges are inclusive.
        /// </summary>
        public bool Contains(Point point)
        {
            return point.X >= X && point.X <= X + Width && point.Y >= Y && point.Y <= Y + Height;
        }

        /// <summary>
        /// True when the two rectangles overlap; touching edges count.
        /// </summary>
        public bool IntersectsWith(Rect other)
        {
            return other.X <= X + Width && X <= other.X + other.Width && other.Y <= Y + Height && Y <= other.Y + other.Height;
        }

        /// <summary>
        /// The rectangle scaled by the factor about its centre: 0.5 gives one of half the width and
        /// height with the same centre.
        /// </summary>
        public Rect ScaleAboutCenter(double factor)
        {
            return new Rect(X + Width * (1 - factor) / 2, Y + Height * (1 - factor) / 2, Width * factor, Height * factor);
        }

        /// <summary>
        /// Width times height.
        /// </summary>
        public double Area
        {
            get { return Width * Height; }
        }

        /// <summary>
        /// The overlap of this rect and rect; an empty Rect (0, 0, 0, 0) when they do not overlap.
        /// </summary>
        public Rect Intersection(Rect rect)
        {
            var left = System.Math.Max(Left, rect.Left);
            var top = System.Math.Max(Top, rect.Top);
            var right = System.Math.Min(Right, rect.Right);
            var bottom = System.Math.Min(Bottom, rect.Bottom);
            return right > left && bottom > top ? new Rect(left, top, right - left, bottom - top) : new Rect(0, 0, 0, 0);
        }

        /// <summary>
        /// True when the whole of rect lies inside this one; edges are inclusive.
        /// </summary>
        public bool Contains(Rect rect)
        {
            return Contains(rect.TopLeft) && Contains(rect.BottomRight);
        }

        public static bool operator ==(Rect a, Rect b)
        {
            return a.X == b.X && a.Y == b.Y && a.Width == b.Width && a.Height == b.Height;
        }

        public static bool operator !=(Rect a, Rect b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is Rect && this == (Rect)obj;
        }

        public override int GetHashCode()
        {
            return X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Width.GetHashCode() * 17) ^ (Height.GetHashCode() * 31);
        }

        public override string ToString()
        {
            return string.Format("({0}, {1}, {2}, {3})", X, Y, Width, Height);
        }
    }
}
