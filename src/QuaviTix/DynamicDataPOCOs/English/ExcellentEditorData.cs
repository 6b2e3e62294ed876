using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs.English
{
    /// <summary>
    /// One ExcellentEditor dataset: its passages to edit, in order.
    /// </summary>
    public class ExcellentEditorData
    {
        public ExcellentEditorData()
        {
            QuestionDatas = new List<ExcellentEditorQuestionData>();
        }

        public int Dataset { get; set; }
        public List<ExcellentEditorQuestionData> QuestionDatas { get; set; }
    }
}
