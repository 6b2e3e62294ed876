namespace QuaviTix.DynamicDataPOCOs.English
{
    /// <summary>
    /// A ReadAlongComprehension question: a sentence with a blank ("_") that the answer fills,
    /// two distractors and the completed sentence. Its type says what it shows beside the
    /// sentence: a picture (A) or a story excerpt (B).
    /// </summary>
    public abstract class ReadAlongComprehensionQuestion
    {
        protected ReadAlongComprehensionQuestion(int questionNumber, string questionText, string answerText, string distractor1Text, string distractor2Text, string completeSentenceText, string questionType)
        {
            QuestionNumber = questionNumber;
            QuestionText = questionText;
            AnswerText = answerText;
            Distractor1Text = distractor1Text;
            Distractor2Text = distractor2Text;
            CompleteSentenceText = completeSentenceText;
            QuestionType = questionType;
        }

        public int QuestionNumber { get; private set; }
        public string QuestionText { get; private set; }
        public string AnswerText { get; private set; }
        public string Distractor1Text { get; private set; }
        public string Distractor2Text { get; private set; }
        public string CompleteSentenceText { get; private set; }
        public string QuestionType { get; private set; }
    }
}
