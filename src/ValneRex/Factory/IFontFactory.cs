/*
 * Creates a font from a path string.
 */
using ValneRex.Primitives;

namespace ValneRex.Factory
{
    public interface IFontFactory
    {
        IFont Create(string path);
    }
}
