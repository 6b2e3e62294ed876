namespace QuaviTix
{
    /// <summary>
    /// A width and a height, as a Rect is built from a location and a size.
    /// </summary>
    public struct Size
    {
        public Size(double width, double height)
            : this()
        {
            Width = width;
            Height = height;
        }

        public double Width { get; set; }

        public double Height { get; set; }
    }
}
