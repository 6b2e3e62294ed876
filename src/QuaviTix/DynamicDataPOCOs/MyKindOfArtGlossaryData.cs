namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// A glossary word of a My Kind of Art story: the word, the form it takes in the text, its
    /// definition and its part of speech.
    /// </summary>
    public class MyKindOfArtGlossaryData
    {
        public int WordNumber { get; set; }

        public string Word { get; set; }

        public string WordText { get; set; }

        public string Definition { get; set; }

        public string PartOfSpeech { get; set; }
    }
}
