namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One WordVideos word: the word, its type and a sentence that uses it.
    /// </summary>
    public class WordVideosData
    {
        public string Word { get; set; }
        public string WordType { get; set; }
        public string Sentence { get; set; }
    }
}
