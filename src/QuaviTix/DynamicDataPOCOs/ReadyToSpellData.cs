namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// A ReadyToSpell word: the word, the eight letters on its sticky notes (the word family's
    /// letters among them), its word family and whether that is a prefix or suffix, the skill it
    /// scores and the names of its audio. "na" marks a field with no value.
    /// </summary>
    public class ReadyToSpellData
    {
        public string TargetWord { get; set; }
        public string SkillName { get; set; }
        public string TargetAudio { get; set; }
        public string Letters { get; set; }
        public string FirstWordInstruction { get; set; }
        public string StretchAudio { get; set; }
        public string PreviousTargetWord { get; set; }
        public string WordFamily { get; set; }
        public string ReminderAudio { get; set; }
        public string FeedbackAudio { get; set; }
        public string WordFamilyPrefixOrSuffix { get; set; }
    }
}
