namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// The single values of a TextExplorer book: the book's title, the opening section, the index page's text and the sidebar's text (an empty value: null).
    /// </summary>
    public class TextExplorerNonlistData
    {
        public string Title { get; set; }
        public string SectionTitle { get; set; }
        public string SectionText { get; set; }
        public string IndexText { get; set; }
        public string SidebarText { get; set; }
    }
}
