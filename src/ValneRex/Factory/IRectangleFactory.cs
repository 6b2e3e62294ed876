/*
 * Creates rectangle sprites, optionally from a Rect, and drawable rectangles, each under an
 * optional parent.
 */
using QuaviTix;
using ValneRex.Sprites;

namespace ValneRex.Factory
{
    public interface IRectangleFactory
    {
        IRectangleSprite Create(Rect rect, ISprite parent = null);
        IRectangleSprite Create(ISprite parent = null);
        IDrawableRectangle CreateDrawable(ISprite parent = null);
    }
}
