using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One AlphabetAction dataset: the word that introduces the letter, the target words with their
    /// letters, and where the upper- and lower-case letters are drawn.
    /// </summary>
    public class AlphabetActionData
    {
        public int Dataset { get; set; }
        public string IntroWord { get; set; }
        public List<AA_TargetData> TargetWords { get; set; }
        public int UpperX { get; set; }
        public int UpperY { get; set; }
        public int LowerX { get; set; }
        public int LowerY { get; set; }
    }
}
