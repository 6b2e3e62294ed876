namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// A graphic laid over a passage's page, with its text, page and clip.
    /// </summary>
    public class GraphicAudio : TextAudio
    {
        public string GraphicName { get; set; }
    }
}
