using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// A SuperLaboratorioDeLetras dataset: its number and its assessments, in data order.
    /// </summary>
    public class SuperLaboratorioDeLetrasDatasetData
    {
        public int DatasetNum { get; set; }
        public List<SuperLaboratorioDeLetrasAssessmentData> Assessment { get; set; }
    }
}
