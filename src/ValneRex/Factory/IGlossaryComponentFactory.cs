/*
 * Creates a glossary from a media set, placed at a point under a parent sprite.
 */
using QuaviTix;
using ValneRex.Components;
using ValneRex.Media;
using ValneRex.Sprites;

namespace ValneRex.Factory
{
    public interface IGlossaryComponentFactory
    {
        IGlossaryComponent Create(IMediaSet mediaSet, Point location, ISprite parent);
    }
}
