namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One word of an AffixAction dataset: its parts (a part the word does not take is null), its
    /// audio and, for a word whose spelling changes, the word with '|' around the changed letters.
    /// </summary>
    public class AffixActionWordData
    {
        public string TargetWord { get; set; }
        public string TargetWordAudio { get; set; }
        public string PromptAudio { get; set; }
        public string ClickAudio { get; set; }
        public string CorrectPrefix { get; set; }
        public string CorrectRoot { get; set; }
        public string CorrectSuffix { get; set; }
        public bool NeedsPrefix { get; set; }
        public bool NeedsSuffix { get; set; }
        public bool SpellingChange { get; set; }
        public string SpellingMarks { get; set; }
    }
}
