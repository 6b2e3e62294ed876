namespace QuaviTix.Extensions
{
    /// <summary>
    /// The outcome of <see cref="WordTagExtensions.TagWord"/>: whether the word was found, and the
    /// text with the word wrapped in the tag (the text unchanged when it was not found).
    /// </summary>
    public class TagWordResult
    {
        public bool Success { get; set; }

        public string FormattedString { get; set; }
    }
}
