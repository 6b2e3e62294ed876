namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One Listen Up question: its text, the answer, two distractors and the passage and
    /// question it belongs to (PassInfo, such as "ds7_pass1_q2"), from which the answer audio is
    /// named.
    /// </summary>
    public class ListenUpQuestionData
    {
        public int QuestionNum { get; set; }

        public string QuestionText { get; set; }

        public string AnswerText { get; set; }

        public string DistractorOne { get; set; }

        public string DistractorTwo { get; set; }

        public string PassInfo { get; set; }
    }
}
