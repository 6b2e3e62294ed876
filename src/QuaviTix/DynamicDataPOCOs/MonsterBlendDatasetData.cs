using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One Monster Blend dataset: its number and its questions in data order.
    /// </summary>
    public class MonsterBlendDatasetData
    {
        public int DatasetNumber { get; set; }

        public List<MonsterBlendQuestionData> Questions { get; set; }
    }
}
