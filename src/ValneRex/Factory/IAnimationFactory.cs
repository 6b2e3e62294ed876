/*
 * Builds an animation from a media set by name, under a parent only if one is given.
 */
using ValneRex.Media;
using ValneRex.Sprites;

namespace ValneRex.Factory
{
    public interface IAnimationFactory
    {
        IAnimation Create(IMediaSet mediaSet, string mediaName, ISprite parent = null);
    }
}
