using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One VocalesPractica dataset: its words in order, each with the vowel to find in it.
    /// </summary>
    public class VocalesPracticaDatasetData
    {
        public int DatasetNum { get; set; }
        public List<VocalesPracticaQuestionData> Questions { get; set; }
    }
}
