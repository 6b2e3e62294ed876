using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One assessed letter: how many times it is asked, the target letter and its distractors.
    /// </summary>
    public class SuperLaboratorioDeLetrasAssessmentData
    {
        public int NumTimesAssessed { get; set; }
        public List<SuperLaboratorioDeLetrasLetterData> Target { get; set; }
        public List<SuperLaboratorioDeLetrasLetterData> Distractors { get; set; }
    }
}
