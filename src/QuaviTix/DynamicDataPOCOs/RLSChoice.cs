namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One choice of a RecognizeLetterSounds question: the letters it stands for (e.g. "sh").
    /// </summary>
    public class RLSChoice
    {
        public string Letters { get; set; }
    }
}
