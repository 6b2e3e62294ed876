using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// A StopTheTimeBugs dataset: how many questions are asked, the question mode that picks the
    /// review, the review's column headers, the target skill and the questions.
    /// </summary>
    public class StopTheTimeBugsDatasetData
    {
        public int Dataset { get; set; }
        public int NumberOfQuestions { get; set; }
        public int QuestionMode { get; set; }
        public string ReviewHeaderLeft { get; set; }
        public string ReviewHeaderRight { get; set; }
        public bool HasQuestionIcons { get; set; }
        public string TargetSkill { get; set; }
        public List<StopTheTimeBugsQuestionData> Questions { get; set; }
    }
}
