namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// A category tab of My Word Book: its name, the row of tabs it sits in and its place there.
    /// </summary>
    public class MyWordBookCategory
    {
        public string Name { get; set; }

        public int Row { get; set; }

        public int Order { get; set; }
    }
}
