namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One item of SilabasPicaPica's part 2: the target word, its blank and the vowel that the
    /// part's consonant takes in it.
    /// </summary>
    public class SilabasPicaPicaPart2Data
    {
        public string Blank { get; set; }
        public string Vowel { get; set; }
        public string Target { get; set; }
    }
}
