namespace QuaviTix.DynamicDataPOCOs.English
{
    /// <summary>
    /// One TuneIn question: its text, the correct answer and three distractors, the grade level
    /// (below 4 the question and answers are read aloud), the question word, the important words
    /// ('|'-separated), the question type, the feedback file after a first wrong answer, the skill
    /// and the dataset's name.
    /// </summary>
    public class TuneInQuestionData
    {
        public string Question { get; set; }
        public string CorrectAnswer { get; set; }
        public string Distractor1 { get; set; }
        public string Distractor2 { get; set; }
        public string Distractor3 { get; set; }
        public int Grade { get; set; }
        public string QuestionWord { get; set; }
        public string ImportantWords { get; set; }
        public string QuestionType { get; set; }
        public string FirstIncorrectFeedback { get; set; }
        public string SkillName { get; set; }
        public string DatasetName { get; set; }
    }
}
