using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs.English
{
    /// <summary>
    /// A TuneIn dataset: its number and the questions asked about the passage, in data order.
    /// </summary>
    public class TuneInData
    {
        public TuneInData()
        {
            QuestionDatas = new List<TuneInQuestionData>();
        }

        public int Dataset { get; set; }
        public List<TuneInQuestionData> QuestionDatas { get; set; }
    }
}
