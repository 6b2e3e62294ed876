using UnityEngine;

namespace ValneRex.Primitives
{
    /// <summary>
    /// A texture held by the engine.
    /// </summary>
    public interface ITexture
    {
        int Width { get; }

        int Height { get; }

        TextureWrapMode WrapMode { get; set; }

        FilterMode FilterMode { get; set; }

        /// <summary>
        /// How many holders share the texture; callers keep it up to date.
        /// </summary>
        int ReferenceCount { get; set; }

        /// <summary>
        /// Frees the texture once no holder is left.
        /// </summary>
        void CleanUpTextureIfPossible();
    }
}
