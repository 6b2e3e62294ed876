using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// A NewsbreakComprehension question: its type ("multiple choice", "multiple correct",
    /// "supporting detail", "multiple supporting details" or "sequence"), its text, the skills it
    /// scores and its answers; the correct ones come first in Answers, and a sequence lists its
    /// answers in the right order.
    /// </summary>
    public class NbComprehensionQuestionData
    {
        public string Skill { get; set; }
        public string SupportedSkill { get; set; }
        public string QuestionText { get; set; }
        public string QuestionType { get; set; }
        public List<string> Answers { get; set; }
        public List<string> CorrectAnswers { get; set; }
    }
}
