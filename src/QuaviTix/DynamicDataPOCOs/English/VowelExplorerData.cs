using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs.English
{
    /// <summary>
    /// A VowelExplorer dataset: its number and its questions, in data order.
    /// </summary>
    public class VowelExplorerData
    {
        public VowelExplorerData()
        {
            QuestionDatas = new List<VowelExplorerQuestionData>();
        }

        public int Dataset { get; set; }
        public List<VowelExplorerQuestionData> QuestionDatas { get; set; }
    }
}
