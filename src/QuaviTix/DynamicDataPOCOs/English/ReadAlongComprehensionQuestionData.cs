namespace QuaviTix.DynamicDataPOCOs.English
{
    /// <summary>
    /// One ReadAlongComprehension question as read from the file: the sentence with a blank ("_"),
    /// the answer and two distractors, the completed sentence, and for type "B" the story excerpt
    /// it asks about. The book title is read from the first question.
    /// </summary>
    public class ReadAlongComprehensionQuestionData
    {
        public string QuestionText { get; set; }
        public string CompleteSentenceText { get; set; }
        public string AnswerText { get; set; }
        public string Distractor1 { get; set; }
        public string Distractor2 { get; set; }
        public string Title { get; set; }
        public int QuestionNumber { get; set; }
        public string QuestionType { get; set; }
        public string StoryText { get; set; }
    }
}
