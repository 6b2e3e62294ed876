namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// A ShowWhatYouKnow question: the target word, the skill it scores and two distractor
    /// words; an underscore in a word stands for a space.
    /// </summary>
    public class ShowWhatYouKnowData
    {
        public string TargetWord { get; set; }
        public string Skill { get; set; }
        public string Distractor1 { get; set; }
        public string Distractor2 { get; set; }
    }
}
