namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One StopTheTimeBugs question: its text with the part to highlight, the correct answer and
    /// the distractor, and the feedback shown after a correct answer.
    /// </summary>
    public class StopTheTimeBugsQuestionData
    {
        public int QuestionNum { get; set; }
        public string Question { get; set; }
        public string PartOfQuestion { get; set; }
        public string CorrectAnswer { get; set; }
        public string Distractor { get; set; }
        public string CorrectFeedbackText { get; set; }
        public string PartOfCorrect { get; set; }
    }
}
