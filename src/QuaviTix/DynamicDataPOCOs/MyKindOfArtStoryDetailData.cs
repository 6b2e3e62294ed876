namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// A detail of the two stories and where it belongs in the Venn diagram: Left (first story
    /// only), Center (both) or Right (second story only).
    /// </summary>
    public class MyKindOfArtStoryDetailData
    {
        public string Detail { get; set; }

        public string Location { get; set; }
    }
}
