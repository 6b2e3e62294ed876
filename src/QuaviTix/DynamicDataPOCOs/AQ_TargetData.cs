using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One AlphabetQuiz question: the letter to find and the distractor letters in its row.
    /// </summary>
    public class AQ_TargetData
    {
        public string TargetLetter { get; set; }
        public List<string> Distractors { get; set; }
    }
}
