namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One panel of a VocabularioComico comic: its picture and narration, and for the panels that
    /// teach a word, the word's audio and the animation that shows it.
    /// </summary>
    public class VocabularioComicoPanelData
    {
        public string Graphic { get; set; }
        public string Audio { get; set; }
        public string TargetWordAudio { get; set; }
        public string ReviewAnimation { get; set; }
    }
}
