namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// More about a glossary word, such as a kind of word and its detail.
    /// </summary>
    public class ExtraWordInfo
    {
        public string Type { get; set; }
        public string Detail { get; set; }
    }
}
