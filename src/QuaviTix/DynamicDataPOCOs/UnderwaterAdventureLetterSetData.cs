namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One UnderwaterAdventure letter set: the target letter, the audio that names it and the four
    /// distractor letters that float beside it.
    /// </summary>
    public class UnderwaterAdventureLetterSetData
    {
        public string TargetLetter { get; set; }
        public string TargetAudio { get; set; }
        public string Distractor1 { get; set; }
        public string Distractor2 { get; set; }
        public string Distractor3 { get; set; }
        public string Distractor4 { get; set; }
    }
}
