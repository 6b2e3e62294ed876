/*
 * Mutable implementation of ITextFormattingData holding font, colours, size, alignment, wrapping
 * and box dimensions, each as an auto-property with no validation.
 */
using QuaviTix;
using ValneRex.Components.CommonData;

namespace Assets.Source.Framework.Components.CommonData
{
    public class TextFormattingData : ITextFormattingData
    {
        public FontFamily FontFamily { get; set; }

        public Color Color { get; set; }

        public Color HighlightColor { get; set; }

        /// <summary>
        /// Unsigned, so a negative size cannot be stored.
        /// </summary>
        public uint FontSize { get; set; }

        public TextAlignment TextAlignment { get; set; }

        public bool WordWrap { get; set; }

        public double Width { get; set; }
        public double Height { get; set; }
    }
}
