namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One question of VocalesPractica: a word, the vowel of it to pick and two other vowels.
    /// </summary>
    public class VocalesPracticaQuestionData
    {
        public string SkillName { get; set; }
        public string Word { get; set; }
        public string TargetVowel { get; set; }
        public string Distractor1 { get; set; }
        public string Distractor2 { get; set; }
    }
}
