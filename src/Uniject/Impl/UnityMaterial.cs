/*
 * Passes colour, shader, float and texture settings straight through to one Unity Material. It
 * remembers whether the material came from a path, so that Dispose knows whether to destroy it. A
 * resource that fails to load leaves the material null, and IsInitialized reports that before the
 * other members are used.
 */
using ValneRex.Primitives;
using UnityEngine;

namespace Uniject.Impl
{
    /// <summary>
    /// Wraps a Unity material. Made from a path, it is a copy of the material in Resources that
    /// this wrapper owns and destroys on Dispose; a wrapped material is left alive.
    /// </summary>
    public class UnityMaterial : IMaterial
    {
        private Material _material;
        private readonly bool _weOwnMaterial;
        private ITexture _mainTexture;

        public UnityMaterial(string materialPath)
        {
            var material = Resources.Load(materialPath) as Material;

            // The loaded asset is copied, so changes made through this wrapper do not reach the
            // shared asset or anyone else using it.
            _material = material != null ? new Material(material) : null;
            // This is set even when the load failed, because Dispose checks for null before it
            // destroys anything.
            _weOwnMaterial = true;
        }

        public UnityMaterial(Material material)
        {
            _material = material;
        }

        public Material InternalUnityObject
        {
            get { return _material; }
        }

        public bool IsInitialized
        {
            get { return _material != null; }
        }

        public bool IsDisposed { get; private set; }

        public Color Color
        {
            get { return _material.color; }
            set { _material.color = value; }
        }

        /// <summary>
        /// Takes a texture wrapper that holds a Unity texture.
        /// </summary>
        public ITexture MainTexture
        {
            get { return _mainTexture; }
            set
            {
                _mainTexture = value;
                // Null clears the material's texture; any other value must be castable to
                // IUnityTextureWrapper, or the cast throws.
                _material.mainTexture = value == null ? null : ((IUnityTextureWrapper)value).InternalUnityObject;
            }
        }

        public void SetShader(string shaderName)
        {
            _material.shader = Shader.Find(shaderName);
        }

        public void SetFloat(string propertyName, float value)
        {
            _material.SetFloat(propertyName, value);
        }

        public void SetTextureScale(string propertyName, Vector2 scale)
        {
            _material.SetTextureScale(propertyName, scale);
        }

        public void SetTextureOffset(string propertyName, Vector2 offset)
        {
            _material.SetTextureOffset(propertyName, offset);
        }

        public void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }

            // The flag is set before the destroy, so a second Dispose returns at once.
            IsDisposed = true;

            if (_weOwnMaterial && _material != null)
            {
                // Object.Destroy takes effect at the end of the frame, not immediately.
                Object.Destroy(_material);
            }
        }
    }
}
