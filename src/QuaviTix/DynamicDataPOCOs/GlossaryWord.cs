namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// A glossary word of a passage: the word, the form it has in the passage's text (bolded
    /// there), its definition and the names of its audio clips. Index is its place in the
    /// passage's glossary, from 0; its clips are glossary_word_{Index} and
    /// glossary_word_{Index}_def.
    /// </summary>
    public class GlossaryWord
    {
        public int Index { get; set; }

        public string WordString { get; set; }

        public string WordInTextString { get; set; }

        public string DefString { get; set; }

        public string WordAudio { get; set; }

        public string DefAudio { get; set; }
    }
}
