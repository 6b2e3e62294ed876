using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One AlphabetQuiz dataset: the letters asked for, each with the letters shown beside it.
    /// </summary>
    public class AlphabetQuizData
    {
        public int Dataset { get; set; }
        public List<AQ_TargetData> Targets { get; set; }
    }
}
