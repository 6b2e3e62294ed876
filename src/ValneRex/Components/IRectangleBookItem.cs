/*
 * Extends the sprite book item with typed access to its rectangle sprite.
 */
using ValneRex.Sprites;

namespace ValneRex.Components
{
    public interface IRectangleBookItem : ISpriteBookItem
    {
        IRectangleSprite RectangleItem { get; }
    }
}
