namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// A TimeSeekers2 background word and the text of it to highlight.
    /// </summary>
    public class TimeSeekers2BackgroundKnowledgeWord
    {
        public string Word { get; set; }
        public string TextToHighlight { get; set; }
    }
}
