namespace QuaviTix
{
    /// <summary>
    /// The part of a book an activity uses; Full, the default, is the whole book.
    /// </summary>
    public enum BookSegment
    {
        Full,
        Beginning,
        Middle,
        End,
        Correct,
        Pre,
        Mid,
        All,
        Header,
        Interactive,
        Narration
    }
}
