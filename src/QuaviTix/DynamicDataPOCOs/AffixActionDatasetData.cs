using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One AffixAction dataset: the belt's colour and moves, the options of the three columns and
    /// the words to build from them, in order.
    /// </summary>
    public class AffixActionDatasetData
    {
        public int Dataset { get; set; }
        public string BeltColor { get; set; }
        public int AvailableMoves { get; set; }
        public string[] PrefixOptions { get; set; }
        public string[] RootOptions { get; set; }
        public string[] SuffixOptions { get; set; }
        public List<AffixActionWordData> Words { get; set; }
    }
}
