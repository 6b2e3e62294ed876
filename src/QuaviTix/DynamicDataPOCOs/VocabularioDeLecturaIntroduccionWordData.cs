namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One reading word of VocabularioDeLecturaIntroduccion: the word (with its article or
    /// auxiliary verb where it has one), its definition and a sentence that uses it, with their
    /// audio names.
    /// </summary>
    public class VocabularioDeLecturaIntroduccionWordData
    {
        public string SkillName { get; set; }
        public string TargetWord { get; set; }
        public string TargetWordWithArticle { get; set; }
        public string TargetWordAudio { get; set; }
        public string AuxiliaryVerb { get; set; }
        public string Definition { get; set; }
        public string Sentence { get; set; }
        public string SentenceAudio { get; set; }
    }
}
