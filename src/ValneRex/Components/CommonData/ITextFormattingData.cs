/*
 * Font, color, highlight color, size, alignment, wrapping and box size for formatting text.
 */
using QuaviTix;

namespace ValneRex.Components.CommonData
{
	public interface ITextFormattingData
	{
		FontFamily FontFamily { get; set; }
		QuaviTix.Color Color { get; set; }
		QuaviTix.Color HighlightColor { get; set; }
		uint FontSize { get; set; }
		TextAlignment TextAlignment { get; set; }
		bool WordWrap { get; set; }
		double Width { get; set; }
		double Height { get; set; }
	}
}
