using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// An AnswerOnYourOwn dataset: its number and the questions asked about its passage (the
    /// passage itself comes from TimeToRead's data under the same number).
    /// </summary>
    public class AnswerOnYourOwnDatasetData
    {
        public int Dataset { get; set; }
        public List<AnswerOnYourOwnQuestionData> Questions { get; set; }
    }
}
