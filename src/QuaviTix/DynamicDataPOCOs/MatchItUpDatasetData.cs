using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One Match It Up dataset: its number and its words (at most three, one balloon each).
    /// </summary>
    public class MatchItUpDatasetData
    {
        public int Dataset { get; set; }

        public List<MatchItUpWordData> Words { get; set; }
    }
}
