namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// The distractor audio of one Listen and Find question; ItemIndex is the question's
    /// zero-based index. A media name left null has no audio.
    /// </summary>
    public class ListenAndFindDistractorData
    {
        public int ItemIndex { get; set; }

        public string DistractorAudio { get; set; }

        public string DistractorAudio2 { get; set; }

        public string HilightDistractorAudio { get; set; }
    }
}
