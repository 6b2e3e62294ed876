using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs.English
{
    /// <summary>
    /// A SyllableSplit dataset: its number and its questions, in data order.
    /// </summary>
    public class SyllableSplitData
    {
        public SyllableSplitData()
        {
            QuestionDatas = new List<SyllableSplitQuestionData>();
        }

        public int Dataset { get; set; }
        public List<SyllableSplitQuestionData> QuestionDatas { get; set; }
    }
}
