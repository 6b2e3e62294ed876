/*
 * Creates a text input sprite, optionally under a parent sprite.
 */
using ValneRex.Sprites;

namespace ValneRex.Factory
{
    public interface ITextInputFactory
    {
		ITextInput Create(ISprite parent=null);
    }
}
