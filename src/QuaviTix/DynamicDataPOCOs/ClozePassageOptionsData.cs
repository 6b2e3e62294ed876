namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One blank of a cloze passage: the word that belongs there, the four words offered (space
    /// separated, in their order on screen) and the skills it scores.
    /// </summary>
    public class ClozePassageOptionsData
    {
        public int ItemNumber { get; set; }
        public string Target { get; set; }
        public string OptionOrder { get; set; }
        public string SkillStrategyType { get; set; }
        public string SkillWordType { get; set; }
        public string SkillGrammaticalIssue { get; set; }
    }
}
