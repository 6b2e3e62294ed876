namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One AlphabetAction target: a word and the letter it is practised for.
    /// </summary>
    public class AA_TargetData
    {
        public string TargetLetter { get; set; }
        public string TargetWord { get; set; }
    }
}
