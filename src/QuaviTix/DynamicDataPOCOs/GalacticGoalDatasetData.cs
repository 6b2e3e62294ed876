using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One GalacticGoal dataset: its cloze sentences and, for the spelling game, one pattern per
    /// sentence's target word ("_" for each letter to type).
    /// </summary>
    public class GalacticGoalDatasetData
    {
        public int Dataset { get; set; }
        public List<GalacticGoalSentenceData> Sentences { get; set; }
        public List<string> SpellingGameBlanks { get; set; }
    }
}
