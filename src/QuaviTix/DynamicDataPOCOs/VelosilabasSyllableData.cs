namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// A syllable of Velosilabas and the name of its audio.
    /// </summary>
    public class VelosilabasSyllableData
    {
        public string Syllable { get; set; }
        public string Audio { get; set; }
    }
}
