namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// Part 1 of SilabasPicaPica for one vowel: the target word, its blank, the syllable that
    /// fills it and two wrong syllables.
    /// </summary>
    public class SilabasPicaPicaVowelData
    {
        public string Target { get; set; }
        public string Blank { get; set; }
        public string Syllable { get; set; }
        public string Distractor1 { get; set; }
        public string Distractor2 { get; set; }
    }
}
