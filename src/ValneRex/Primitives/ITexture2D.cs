using UnityEngine;

namespace ValneRex.Primitives
{
    /// <summary>
    /// A two-dimensional texture whose pixels can be read.
    /// </summary>
    public interface ITexture2D : ITexture
    {
        /// <summary>
        /// The engine's texture.
        /// </summary>
        Texture2D Impl2D { get; }

        Color32 GetPixel(int x, int y);
    }
}
