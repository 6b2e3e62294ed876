/*
 * Adds a Create overload that builds a text sprite through the factory and then sets its font
 * size, 26 by default.
 */
using ValneRex.Sprites;

namespace ValneRex.Factory
{
    public static class TextFactoryExtensions
    {
        public static IText Create(this ITextFactory textFactory, string text = "", double fontSize = 26)
        {
            IText textSprite = textFactory.Create(text, null);
            textSprite.FontSize = fontSize;
            return textSprite;
        }
    }
}
