namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// A section of a TextExpert book: its contents entry and page, its heading and text (paragraphs
    /// split by a blank line), the captions of the pictures beside it and the glossary word it
    /// brings with its meaning (an empty value: null).
    /// </summary>
    public class TextExpertListData
    {
        public string ToCSectionTitle { get; set; }
        public int ToCPageNumber { get; set; }
        public string Heading { get; set; }
        public string HeadingText { get; set; }
        public string LeftVisualAidText { get; set; }
        public string RightVisualAidText { get; set; }
        public string GlossaryWord { get; set; }
        public string GlossaryWordText { get; set; }
    }
}
