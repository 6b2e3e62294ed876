namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// A TimeSeekers2 review line and the text of it to highlight.
    /// </summary>
    public class TimeSeekers2ReviewItem
    {
        public string ReviewText { get; set; }
        public string TextToHighlight { get; set; }
    }
}
