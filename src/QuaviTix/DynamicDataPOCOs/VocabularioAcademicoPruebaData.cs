namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One question of VocabularioAcademicoPrueba: the target word, its translation and two wrong
    /// words, with the skill it scores.
    /// </summary>
    public class VocabularioAcademicoPruebaData
    {
        public string SkillName { get; set; }
        public string TargetWord { get; set; }
        public string Translation { get; set; }
        public string Distractor1 { get; set; }
        public string Distractor2 { get; set; }
    }
}
