namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One GalacticGoal sentence: the sentence with a "_" blank and in full, the right word and two
    /// wrong ones, the target word to spell, and their audio and reminder video.
    /// </summary>
    public class GalacticGoalSentenceData
    {
        public string ClozeSentence { get; set; }
        public string FullSentence { get; set; }
        public string Correct { get; set; }
        public string Distractor1 { get; set; }
        public string Distractor2 { get; set; }
        public string TargetWord { get; set; }
        public string ClozeSentenceAudio { get; set; }
        public string FullSentenceAudio { get; set; }
        public string TargetWordAudio { get; set; }
        public string ReminderVideo { get; set; }
    }
}
