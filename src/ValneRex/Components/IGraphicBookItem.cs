/*
 * Extends the sprite book item with typed access to its IGraphic item.
 */
using ValneRex.Sprites;

namespace ValneRex.Components
{
    public interface IGraphicBookItem : ISpriteBookItem
    {
        IGraphic GraphicItem { get; }
    }
}
