namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One occurrence of a word in a book whose audio has its own file name instead of the one
    /// worked out from the word.
    /// </summary>
    public class IndividualWordCase
    {
        public string Word { get; set; }
        public int Page { get; set; }
        public int Instance { get; set; }
        public string AlternateFilename { get; set; }
    }
}
