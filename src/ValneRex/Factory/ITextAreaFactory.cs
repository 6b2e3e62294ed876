/*
 * Declares a factory that creates a text area sprite without parameters.
 */
using ValneRex.Sprites;

namespace ValneRex.Factory
{
    public interface ITextAreaFactory
    {
        ITextArea Create();
    }
}
