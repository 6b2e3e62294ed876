using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One GoForTheGold dataset: its word sets, one per question.
    /// </summary>
    public class GoForTheGoldDatasetData
    {
        public GoForTheGoldDatasetData()
        {
            WordSets = new List<GoForTheGoldWordSet>();
        }

        public int DS { get; set; }
        public List<GoForTheGoldWordSet> WordSets { get; set; }
    }
}
