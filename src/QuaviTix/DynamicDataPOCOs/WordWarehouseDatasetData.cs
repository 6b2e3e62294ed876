using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// A WordWarehouse dataset: its number and its words, in data order.
    /// </summary>
    public class WordWarehouseDatasetData
    {
        public int DatasetNumber { get; set; }
        public List<WordWarehouseQuestionData> Questions { get; set; }
    }
}
