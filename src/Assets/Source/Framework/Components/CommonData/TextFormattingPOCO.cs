/*
 * Settable holder for font, colours, size and alignment; unlike TextFormattingData it has no wrap
 * or dimensions and implements no interface.
 */
using QuaviTix;

namespace Assets.Source.Framework.Components.CommonData
{
    public class TextFormattingPOCO
    {
        public FontFamily FontFamily { get; set; }

        public Color Color { get; set; }

        public Color HighlightColor { get; set; }

        public uint FontSize { get; set; }

        public TextAlignment TextAlignment { get; set; }
    }
}
