namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One WordSurvivor word: its dataset and book, the skill it scores, the word's type, the word
    /// itself, its item number, the audio file that says it and the two distractor words with their
    /// audio files.
    /// </summary>
    public class WordSurvivorWordData
    {
        public int Dataset { get; set; }
        public int BookNumber { get; set; }
        public string SkillName { get; set; }
        public string WordType { get; set; }
        public string TargetWord { get; set; }
        public int ItemNumber { get; set; }
        public string EnglishFilename { get; set; }
        public string Distractor1 { get; set; }
        public string Distractor1AudioFilename { get; set; }
        public string Distractor2 { get; set; }
        public string Distractor2AudioFilename { get; set; }
    }
}
