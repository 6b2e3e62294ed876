namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One line of a text box, numbered from 1, with the audio that reads it.
    /// </summary>
    public class LineData
    {
        public int LineNumber { get; set; }
        public string Text { get; set; }

        /// <summary>
        /// Empty when the line's audio goes by the default name.
        /// </summary>
        public string AudioFile { get; set; }
    }
}
