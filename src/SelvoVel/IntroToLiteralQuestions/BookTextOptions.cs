using QuaviTix;

namespace SelvoVel.IntroToLiteralQuestions
{
    /// <summary>
    /// Html Options for book text and quotes
    /// </summary>
    public class BookTextOptions
    {
        /// <summary>
        /// Location of the text
        /// </summary>
        public Point Location { get; set; }

        /// <summary>
        /// width of element in px
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// fontsize of the element in px
        /// </summary>
        public int FontSize { get; set; }

        /// <summary>
        /// Font colour
        /// </summary>
        public Color Color { get; set; }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="location"></param>
        /// <param name="width"></param>
        public BookTextOptions(Point location, int width, int fontSize, Color color)
        {
            // Values are stored exactly as passed, with no range checks, so a zero or negative
            // width or font size reaches the page unchanged.
            Location = location;
            Width = width;
            // Font size is in pixels like the width, so both scale together when the display is
            // resized.
            FontSize = fontSize;
            Color = color;
        }
    }
}
