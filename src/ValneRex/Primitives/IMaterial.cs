using System;
using UnityEngine;

namespace ValneRex.Primitives
{
    /// <summary>
    /// A material that a renderer draws with: a shader and its parameters.
    /// </summary>
    public interface IMaterial : IDisposable
    {
        /// <summary>
        /// Whether the engine material exists.
        /// </summary>
        bool IsInitialized { get; }

        bool IsDisposed { get; }

        /// <summary>
        /// The tint the material draws with.
        /// </summary>
        Color Color { get; set; }

        /// <summary>
        /// The main texture the material draws.
        /// </summary>
        ITexture MainTexture { get; set; }

        /// <summary>
        /// Switches the material to the shader of the given name.
        /// </summary>
        void SetShader(string shaderName);

        void SetFloat(string propertyName, float value);

        void SetTextureScale(string propertyName, Vector2 scale);

        void SetTextureOffset(string propertyName, Vector2 offset);
    }
}
