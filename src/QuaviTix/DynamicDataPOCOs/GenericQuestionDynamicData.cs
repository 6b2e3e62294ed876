using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// A question in the generic item form: a list of items, each a text with its type.
    /// </summary>
    public class GenericQuestionDynamicData
    {
        public List<GenericQuestionItemDynamicData> QuestionItems { get; set; }
    }
}
