namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One StoryCircles button: its text, audio line and art, where it starts and the region of
    /// the Venn diagram it belongs in.
    /// </summary>
    public class StoryCirclesButtonData
    {
        public string Text { get; set; }
        public string AudioLine { get; set; }
        public string ButtonGraphic { get; set; }
        public RegionLocation CorrectRegion { get; set; }
        public Point Location { get; set; }
    }
}
