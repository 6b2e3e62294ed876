/*
 * A visible component whose sprite can be moved under another parent sprite.
 */
using ValneRex.Sprites;

namespace ValneRex.Framework
{
    public interface ILatencyItem : IVisibleComponent
    {
        void ChangeParentTo(ISprite newparent);
    }
}
