namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// A SoundChase word as read from the file: the word, its sounds (phonemes) in order with
    /// the names of their audio, and whether it is the dataset's model word.
    /// </summary>
    public class SoundChaseData
    {
        public bool IsModel { get; set; }
        public string Word { get; set; }
        public string[] Sounds { get; set; }
        public string[] SoundAudioNames { get; set; }
    }
}
