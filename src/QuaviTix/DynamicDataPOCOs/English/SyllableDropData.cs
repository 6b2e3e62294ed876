using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs.English
{
    /// <summary>
    /// A SyllableDrop dataset: its number and its questions, in data order.
    /// </summary>
    public class SyllableDropData
    {
        public SyllableDropData()
        {
            QuestionDatas = new List<SyllableDropQuestionData>();
        }

        public int Dataset { get; set; }
        public List<SyllableDropQuestionData> QuestionDatas { get; set; }
    }
}
