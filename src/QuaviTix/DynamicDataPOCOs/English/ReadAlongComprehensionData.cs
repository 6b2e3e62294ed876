using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs.English
{
    /// <summary>
    /// One ReadAlongComprehension dataset as read from the file, holding its questions in file
    /// order.
    /// </summary>
    public class ReadAlongComprehensionData
    {
        public ReadAlongComprehensionData()
        {
            QuestionDatas = new List<ReadAlongComprehensionQuestionData>();
        }

        public int Dataset { get; set; }

        public List<ReadAlongComprehensionQuestionData> QuestionDatas { get; private set; }
    }
}
