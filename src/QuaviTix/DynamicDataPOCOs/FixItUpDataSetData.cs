using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One FixItUp dataset: the affix taught (with its hyphen, "re-" or "-ful"), the word chopped in
    /// the introduction ("*" between its letters, CorrectDotPosition the "*" where the affix ends),
    /// the words that take the affix, a word that does not, and the paragraph with a "_" blank for
    /// each word.
    /// </summary>
    public class FixItUpDataSetData
    {
        public int DataSetId { get; set; }
        public string TargetAffix { get; set; }
        public bool IsPrefix { get; set; }
        public string WordChopWord { get; set; }
        public int CorrectDotPosition { get; set; }
        public string DistractionWord { get; set; }
        public string Paragraph { get; set; }
        public List<FixItUpWord> WordList { get; set; }
    }
}
