using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs.English
{
    /// <summary>
    /// One ContextClues dataset: its grade, whether it is an assessment or the grade's first set,
    /// and its questions in order.
    /// </summary>
    public class ContextCluesDatasetData
    {
        public ContextCluesDatasetData()
        {
            Questions = new List<ContextCluesQuestionData>();
        }

        public int Dataset { get; set; }
        public bool Assessment { get; set; }
        public bool FirstInGrade { get; set; }
        public int Grade { get; set; }
        public List<ContextCluesQuestionData> Questions { get; set; }
    }
}
