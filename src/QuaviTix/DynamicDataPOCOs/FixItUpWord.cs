namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One FixItUp word: the word without and with the affix, its blank in the paragraph, the word
    /// of the paragraph that hints at it, and its spelling ("|" around letters that change).
    /// </summary>
    public class FixItUpWord
    {
        public string MainWord { get; set; }
        public string FullWord { get; set; }
        public int CorrectParagraphPosition { get; set; }
        public string ContextHighlightWord { get; set; }
        public string SpellingCorrection { get; set; }
    }
}
