/*
 * Wraps a sprite, an animation or a text as a hidden object; each version takes an optional
 * rectangle and object audio, both null by default.
 */
using QuaviTix;
using ValneRex.Components.HiddenObjectsComponent;
using ValneRex.Sprites;

namespace ValneRex.Factory
{
    public interface IHiddenObjectFactory
    {
        IHiddenObject CreateHiddenObject(ISprite hiddenGraphic, Rect? rect = null, IAudio objectAudio = null);

        IHiddenObject CreateHiddenAnimatedObject(IAnimation hiddenAnimation, Rect? rect = null, IAudio objectAudio = null);

        IHiddenObject CreateHiddenTextObject(IText hiddenText, Rect? rect = null, IAudio objectAudio = null);
    }
}
