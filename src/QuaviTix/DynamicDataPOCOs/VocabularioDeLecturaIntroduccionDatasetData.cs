using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One VocabularioDeLecturaIntroduccion dataset: the reading words it teaches, in order.
    /// </summary>
    public class VocabularioDeLecturaIntroduccionDatasetData
    {
        public int DatasetNum { get; set; }
        public List<VocabularioDeLecturaIntroduccionWordData> WordData { get; set; }
    }
}
