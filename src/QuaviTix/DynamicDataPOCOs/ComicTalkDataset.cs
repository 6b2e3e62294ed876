namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One ComicTalk scene: the two characters (set and type; type "outline" marks the one the
    /// student changes), what each says, the phrase the student records, the scene and an optional
    /// prop ("" for none).
    /// </summary>
    public class ComicTalkDataset
    {
        public int Dataset { get; set; }
        public string Scene { get; set; }
        public string Props { get; set; }
        public string FirstSet { get; set; }
        public string FirstType { get; set; }
        public string FirstText { get; set; }
        public string FirstAudio { get; set; }
        public string SecondSet { get; set; }
        public string SecondType { get; set; }
        public string SecondText { get; set; }
        public string SecondAudio { get; set; }
        public string TargetPhrase { get; set; }
        public string TargetAudio { get; set; }
    }
}
