using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One VocabularioAcademicoIntroduccion dataset: its lesson items in the order of its question
    /// infos (the activity teaches the first).
    /// </summary>
    public class VocabularioAcademicoIntroduccionDatasetData
    {
        public int DatasetNum { get; set; }
        public List<VocabularioAcademicoIntroduccionData> Data { get; set; }

        /// <summary>
        /// Data starts as an empty list, so the provider adds the items right after construction.
        /// </summary>
        public VocabularioAcademicoIntroduccionDatasetData()
        {
            Data = new List<VocabularioAcademicoIntroduccionData>();
        }
    }
}
