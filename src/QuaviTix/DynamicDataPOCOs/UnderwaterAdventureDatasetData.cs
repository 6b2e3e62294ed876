using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// An UnderwaterAdventure dataset: its number and the letter sets the bubbles are drawn from.
    /// </summary>
    public class UnderwaterAdventureDatasetData
    {
        public int Dataset { get; set; }
        public List<UnderwaterAdventureLetterSetData> LetterSets { get; set; }
    }
}
