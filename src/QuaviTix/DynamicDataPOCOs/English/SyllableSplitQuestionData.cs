namespace QuaviTix.DynamicDataPOCOs.English
{
    /// <summary>
    /// One SyllableSplit question: the target word and its two syllables, two distractor words, the
    /// feedback and target sentences with the letters to highlight, the two skills it scores and
    /// the dataset's name.
    /// </summary>
    public class SyllableSplitQuestionData
    {
        public string TargetWord { get; set; }
        public string Syllable1 { get; set; }
        public string Syllable2 { get; set; }
        public string Distractor1 { get; set; }
        public string Distractor2 { get; set; }
        public string FeedbackSentence1 { get; set; }
        public string FeedbackSentence2 { get; set; }
        public string FeedbackSentence3 { get; set; }
        public string HighlightLetters1 { get; set; }
        public string HighlightLetters2 { get; set; }
        public string HighlightLetters3 { get; set; }
        public string TargetSentence1 { get; set; }
        public string TargetSentence2 { get; set; }
        public string SkillNameSplit { get; set; }
        public string SkillNameIdentify { get; set; }
        public string DatasetName { get; set; }
    }
}
