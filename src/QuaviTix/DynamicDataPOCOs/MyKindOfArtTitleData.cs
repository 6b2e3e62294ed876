namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// The title of one My Kind of Art story.
    /// </summary>
    public class MyKindOfArtTitleData
    {
        public int TitleNumber { get; set; }

        public string Title { get; set; }
    }
}
