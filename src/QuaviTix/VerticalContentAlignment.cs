namespace QuaviTix
{
    /// <summary>
    /// Vertical alignment of text within its box.
    /// </summary>
    public enum VerticalContentAlignment
    {
        Center,
        Middle,
        Top,
        MIDDLE,
        Stretch,
        Centered
    }
}
