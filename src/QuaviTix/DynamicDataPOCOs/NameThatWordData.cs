namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One Name That Word round: the word the clues describe and three distractor words.
    /// </summary>
    public class NameThatWordData
    {
        public string Target { get; set; }

        public string Distractor1 { get; set; }

        public string Distractor2 { get; set; }

        public string Distractor3 { get; set; }
    }
}
