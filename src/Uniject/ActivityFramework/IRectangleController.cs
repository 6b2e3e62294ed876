/*
 * Declares a rectangle sprite's calls: an initial size, a later resize and a colour, on top of the
 * sprite controller's members.
 */
using ValneRex.Primitives;

namespace Uniject.ActivityFramework
{
    /// <summary>
    /// A plain coloured rectangle.
    /// </summary>
    public interface IRectangleController : ISpriteController
    {
        void Initialize(int width, int height);

        void Resize(int width, int height);

        /// <summary>
        /// Takes the QuaviTix colour type, not the engine's Color.
        /// </summary>
        void SetColor(QuaviTix.Color color);
    }
}
