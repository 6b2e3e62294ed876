using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One FireBall dataset: the word part practised, the two sets of demonstration questions and
    /// the game's questions.
    /// </summary>
    public class FireBallDatasetData
    {
        public int Dataset { get; set; }
        public string WordPart { get; set; }
        public List<FireBallQuestionData> FirstDemoQuestions { get; set; }
        public List<FireBallQuestionData> SecondDemoQuestions { get; set; }
        public List<FireBallQuestionData> Questions { get; set; }
    }
}
