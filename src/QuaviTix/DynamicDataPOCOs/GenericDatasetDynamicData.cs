using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// A dataset in the generic item form: its questions, in file order.
    /// </summary>
    public class GenericDatasetDynamicData
    {
        public List<GenericQuestionDynamicData> QuestionInfos { get; set; }
    }
}
