using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One VocabularioAcademicoPrueba dataset: its questions in order, and whether it is a review
    /// of earlier datasets.
    /// </summary>
    public class VocabularioAcademicoPruebaDatasetData
    {
        public int DatasetNum { get; set; }
        public bool IsReviewDataset { get; set; }
        public List<VocabularioAcademicoPruebaData> Data { get; set; }

        /// <summary>
        /// Data starts as an empty list, so the provider adds the questions right after
        /// construction.
        /// </summary>
        public VocabularioAcademicoPruebaDatasetData()
        {
            Data = new List<VocabularioAcademicoPruebaData>();
        }
    }
}
