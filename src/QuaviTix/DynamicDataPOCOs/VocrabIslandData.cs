using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// A VocrabIsland dataset: its number and its four words, in data order.
    /// </summary>
    public class VocrabIslandData
    {
        public VocrabIslandData()
        {
            QuestionData = new List<VocrabIslandWordInfo>();
        }

        public int Dataset { get; set; }
        public List<VocrabIslandWordInfo> QuestionData { get; set; }
    }
}
