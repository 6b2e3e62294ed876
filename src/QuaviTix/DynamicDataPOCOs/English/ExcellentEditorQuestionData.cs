namespace QuaviTix.DynamicDataPOCOs.English
{
    /// <summary>
    /// One ExcellentEditor passage: a fun fact with two mistakes to fix, each with its fix, type,
    /// skill and feedback, and the fact's two images.
    /// </summary>
    public class ExcellentEditorQuestionData
    {
        public string FunFact { get; set; }
        public string FunFactImage1 { get; set; }
        public string FunFactImage2 { get; set; }
        public string Mistake1Fix { get; set; }
        public string Mistake1Type { get; set; }
        public string Mistake1Skill { get; set; }
        public string Mistake1AudioFeedback { get; set; }
        public string Mistake1VideoFeedback { get; set; }
        public string Mistake2Fix { get; set; }
        public string Mistake2Type { get; set; }
        public string Mistake2Skill { get; set; }
        public string Mistake2AudioFeedback { get; set; }
        public string Mistake2VideoFeedback { get; set; }
    }
}
