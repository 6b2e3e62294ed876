namespace SelvoVel.AffixAction
{
    /// <summary>
    /// The word parts shown in the introduction's worked example and the word they make.
    /// </summary>
    public class AffixSampleData
    {
        public AffixSample[] Prefixes { get; set; }
        public AffixSample[] Roots { get; set; }
        public AffixSample[] Suffixes { get; set; }
        public string CompletedWord { get; set; }
    }
}
