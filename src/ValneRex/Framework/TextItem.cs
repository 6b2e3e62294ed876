using QuaviTix;

namespace ValneRex.Framework
{
    /// <summary>
    /// Defines an instance of Text on the screen
    /// </summary>
    public class TextItem : DisplayedMedia
    {
        /// <summary>
        /// Text starts null and the font size starts at 0 until assigned.
        /// </summary>
        private string textValue;
        /// <summary>
        /// The remaining fields start at their default values until assigned.
        /// </summary>
        private FontFamily fontFamily;
        private Color color;
        private int fontSize;
        private TextAlignment textAlignment;

        /// <summary>
        /// Defines the value of the text
        /// </summary>
        public string TextValue
        {
            // Stored as given; a null value is kept as null, not turned into an empty string.
            get { return this.textValue; }
            set { this.textValue = value; }
        }

        /// <summary>
        /// Defines the font family for the given text
        /// </summary>
        public FontFamily FontFamily
        {
            get { return this.fontFamily; }
            set { this.fontFamily = value; }
        }

        /// <summary>
        /// Defines the color for the given text
        /// </summary>
        public Color Color
        {
            get { return this.color; }
            set { this.color = value; }
        }

        /// <summary>
        /// Defines the font size for the given text
        /// </summary>
        public int FontSize
        {
            // Stored as given with no lower bound, so 0 or a negative size reaches whoever renders
            // it.
            get { return this.fontSize; }
            set { this.fontSize = value; }
        }

        /// <summary>
        /// Defines the alignment for the text
        /// </summary>
        public TextAlignment TextAlignment
        {
            get { return this.textAlignment; }
            set { this.textAlignment = value; }
        }
    }
}
