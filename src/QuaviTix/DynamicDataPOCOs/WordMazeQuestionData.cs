namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One WordMaze question: the target word, the two distractor words beside it, the sentence the
    /// target word completes and the skill it scores.
    /// </summary>
    public class WordMazeQuestionData
    {
        public string TargetWord { get; set; }
        public string DistractorOne { get; set; }
        public string DistractorTwo { get; set; }
        public string TargetSentenceText { get; set; }
        public string SkillName { get; set; }
    }
}
