using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One text box of a book page: where and how its text is drawn, and its lines.
    /// </summary>
    public class TextBoxData
    {
        /// <summary>
        /// Unique within its page.
        /// </summary>
        public int BoxNumber { get; set; }
        public Point Location { get; set; }

        /// <summary>
        /// 0 or less lets the text take its natural width.
        /// </summary>
        public double Width { get; set; }
        public int FontSize { get; set; }
        public FontFamily FontFamily { get; set; }
        public TextAlignment TextAlignment { get; set; }
        public Color TextColor { get; set; }
        public Color HighlightColor { get; set; }
        public List<LineData> Lines { get; set; }
    }
}
