namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One CoolCars question: the word to find, two other words, and whether the word is shown by
    /// a "Video" or a "Picture".
    /// </summary>
    public class CoolCarsQuestion
    {
        public string TargetWord { get; set; }
        public string Distractor1 { get; set; }
        public string Distractor2 { get; set; }
        public string MediaType { get; set; }
    }
}
