/*
 * Creates text sprites, empty and with no parent by default, and separable text from a string and
 * a font size.
 */
using ValneRex.Sprites;

namespace ValneRex.Factory
{
    public interface ITextFactory
    {
        IText Create(ISprite parentSprite);    	
        IText Create(string text="", ISprite parentSprite=null);
        ISeparableText CreateSeparableText(string text, int fontSize);
    }
}
