namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// The texts of a question's Venn diagram: the headings of its two circles and the texts of its
    /// left, centre and right regions (an empty text marks the region to fill in).
    /// </summary>
    public class VennDiagramText
    {
        public string LeftHeading { get; set; }
        public string RightHeading { get; set; }
        public string[] Texts { get; set; }
    }
}
