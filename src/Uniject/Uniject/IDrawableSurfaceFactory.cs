using ValneRex.Primitives;

namespace Uniject
{
    /// <summary>
    /// Creates the surfaces that drawing images paint on.
    /// </summary>
    public interface IDrawableSurfaceFactory
    {
        /// <summary>
        /// A writable copy of texture, shown on gameObject; drawingOffset shifts the points drawn.
        /// </summary>
        IDrawableSurface Create(ITexture2D texture, bool invertColors, GameObjectBase gameObject, QuaviTix.Point drawingOffset);
    }
}
