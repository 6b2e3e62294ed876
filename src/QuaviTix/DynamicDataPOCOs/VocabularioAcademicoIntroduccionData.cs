namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One academic word of VocabularioAcademicoIntroduccion: the word in Spanish and English, its
    /// definition, a sentence that uses it and a question to the student, each in both languages.
    /// </summary>
    public class VocabularioAcademicoIntroduccionData
    {
        public string SkillName { get; set; }
        public string TargetWordEsp { get; set; }
        public string TargetWordEng { get; set; }
        public string Definition { get; set; }
        public string ContextSentenceEsp { get; set; }
        public string PersonalQuestionEsp { get; set; }
        public string ContextSentenceEng { get; set; }
        public string PersonalQuestionEng { get; set; }
        public bool IsPhrase { get; set; }
        public string NounWithArticle { get; set; }
    }
}
