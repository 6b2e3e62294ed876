namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// A book page an UnderstandWhatIRead feedback turns to: its number, whether it shows a
    /// feedback graphic, and the text box and line to highlight.
    /// </summary>
    public class UWIRFeedbackPage
    {
        public int PageNumber { get; set; }
        public bool HasFeedbackGraphic { get; set; }
        public int Box { get; set; }
        public int Line { get; set; }
    }
}
