namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One row of the TimeSeekers2 table: for each of the two columns its text, the part to
    /// highlight and which instance of it, its audio and its icon.
    /// </summary>
    public class TimeSeekers2TableRow
    {
        public int RowNumber { get; set; }
        public string Column1Text { get; set; }
        public string Column1TextToHighlight { get; set; }
        public string Column1Audio { get; set; }
        public string Column1Icon { get; set; }
        public int Column1TextInstance { get; set; }
        public string Column2Text { get; set; }
        public string Column2TextToHighlight { get; set; }
        public string Column2Audio { get; set; }
        public string Column2Icon { get; set; }
        public int Column2TextInstance { get; set; }
    }
}
