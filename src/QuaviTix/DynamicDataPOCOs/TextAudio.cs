namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// A piece of a passage's text, the page it stands on and the clip that reads it.
    /// </summary>
    public class TextAudio
    {
        public string AudioName { get; set; }
        public string Text { get; set; }
        public int Page { get; set; }
    }
}
