using QuaviTix;
using ValneRex.Primitives;

namespace Uniject.ActivityFramework
{
    /// <summary>
    /// A text mesh. The text sprite lays the text out itself from the character widths and line
    /// height given here, and hands the controller the lines to show, with markup tags.
    /// </summary>
    public interface ITextController : ISpriteController
    {
        /// <summary>
        /// What the mesh shows: lines separated by newlines, with rich text tags.
        /// </summary>
        string Text { get; set; }

        float LineHeight { get; }

        void SetFont(FontFamily fontFamily, int fontSize);

        void SetColor(QuaviTix.Color color);

        void SetAlignment(TextAlignment alignment);

        /// <summary>
        /// Advance of the character at the current font and size.
        /// </summary>
        float GetCharacterWidth(char character);
    }
}
