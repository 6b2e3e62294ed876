using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs.English
{
    /// <summary>
    /// A SyllableCount dataset: its number and its questions, in data order.
    /// </summary>
    public class SyllableCountData
    {
        public SyllableCountData()
        {
            QuestionDatas = new List<SyllableCountQuestionData>();
        }

        public int Dataset { get; set; }
        public List<SyllableCountQuestionData> QuestionDatas { get; set; }
    }
}
