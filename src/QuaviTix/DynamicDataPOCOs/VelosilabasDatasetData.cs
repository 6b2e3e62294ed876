using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One Velosilabas dataset: the syllables of its race in their stored order.
    /// </summary>
    public class VelosilabasDatasetData
    {
        public int DatasetNum { get; set; }
        public List<VelosilabasSyllableData> Syllables { get; set; }
    }
}
