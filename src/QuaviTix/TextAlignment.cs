namespace QuaviTix
{
    /// <summary>
    /// Horizontal alignment of text within its box.
    /// </summary>
    public enum TextAlignment
    {
        Center,
        Left,
        Right,
        Middle,
        Centered,
        LEFT,
        Justify,
        HorizontalCenter,
        CenterLeft,
        CENTER
    }
}
