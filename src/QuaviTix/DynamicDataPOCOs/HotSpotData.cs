namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// A pressable picture on a book page, with its highlight and the audio it plays; empty names
    /// mean none.
    /// </summary>
    public class HotSpotData
    {
        public string GraphicName { get; set; }
        public string GraphicHighlightName { get; set; }
        public string AudioName { get; set; }
        public Point Location { get; set; }
    }
}
