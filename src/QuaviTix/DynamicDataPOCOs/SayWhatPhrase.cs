namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// A phrase on a SayWhat button: its text and the name of its audio.
    /// </summary>
    public class SayWhatPhrase
    {
        public string PhraseAudioName { get; set; }
        public string PhraseName { get; set; }
    }
}
