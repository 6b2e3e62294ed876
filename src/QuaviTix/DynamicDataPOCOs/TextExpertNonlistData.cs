namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// The single values of a TextExpert book: the book's title, the contents page number the learner must find, the opening section, the heading and glossary word the questions ask for, and the sidebar's text (an empty value: null).
    /// </summary>
    public class TextExpertNonlistData
    {
        public string Title { get; set; }
        public int ToCCorrectPageNumber { get; set; }
        public string SectionTitle { get; set; }
        public string SectionText { get; set; }
        public string CorrectHeading { get; set; }
        public string CorrectGlossaryWord { get; set; }
        public string SidebarText { get; set; }
    }
}
