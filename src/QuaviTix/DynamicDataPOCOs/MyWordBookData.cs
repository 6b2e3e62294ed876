namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One word of My Word Book: the category tab it is filed under, its icon and label, and the
    /// two sentences read about it. HighlightCategory names the tab shown first.
    /// </summary>
    public class MyWordBookData
    {
        public int Dataset { get; set; }

        public int TabRow { get; set; }

        public string Category { get; set; }

        public string HighlightCategory { get; set; }

        public string DisplayText { get; set; }

        public string IconName { get; set; }

        public bool IsAnimation { get; set; }

        public string SentenceAudio1 { get; set; }

        public string SentenceAudio2 { get; set; }
    }
}
