namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One WordAlert word: the word, its part of speech and its definition.
    /// </summary>
    public class WordAlertData
    {
        public string Word { get; set; }
        public string PartOfSpeech { get; set; }
        public string Definition { get; set; }
    }
}
