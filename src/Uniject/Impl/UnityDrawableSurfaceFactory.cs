/*
 * Builds a UnityDrawableSurface from the given picture, colour choice, target object and offset,
 * passing every argument straight through.
 */
using ValneRex.Primitives;

namespace Uniject.Impl
{
    public class UnityDrawableSurfaceFactory : IDrawableSurfaceFactory
    {
        public IDrawableSurface Create(ITexture2D texture, bool invertColors, GameObjectBase gameObject, QuaviTix.Point drawingOffset)
        {
            return new UnityDrawableSurface(texture, invertColors, gameObject, drawingOffset);
        }
    }
}
