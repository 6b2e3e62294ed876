namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// A word on a book page: the text box it is in and which occurrence of it in the box.
    /// </summary>
    public class WordOnPage
    {
        public string Word { get; set; }
        public int Box { get; set; }
        public int Instance { get; set; }
    }
}
