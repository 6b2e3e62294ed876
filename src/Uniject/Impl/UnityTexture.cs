/*
 * Base wrapper around a Unity Texture that forwards size and sampling settings and decides on
 * Dispose whether to destroy the texture. Two flags govern disposal: WeOwnTexture says whether the
 * Unity object may be destroyed. WeOwnNativeTexture false marks a native handle owned elsewhere,
 * which is detached first. ReferenceCount supports shared use: CleanUpTextureIfPossible only
 * disposes once a single holder remains.
 */
using System;
using ValneRex.Primitives;
using UnityEngine;

namespace Uniject.Impl
{
    public class UnityTexture : IDisposable, ITexture, IUnityTextureWrapper
    {
        /// <summary>
        /// May be null; Width and Height then read 0 and all setters do nothing.
        /// </summary>
        protected Texture Texture;
        /// <summary>
        /// False for shared assets such as loaded resources, so Dispose leaves them alive.
        /// </summary>
        protected bool WeOwnTexture = true;
        /// <summary>
        /// Cleared when the texture points at an externally created native handle.
        /// </summary>
        protected bool WeOwnNativeTexture = true;

        public UnityTexture(Texture texture)
        {
            Texture = texture; 
        }

        public TextureWrapMode WrapMode
        {
            get
            {
                return Texture.wrapMode;
            }
            set
            {
                if (Texture == null)
                {
                    return;
                }

                Texture.wrapMode = value;
            }
        }

        public FilterMode FilterMode
        {
            get
            {
                return Texture.filterMode;
            }
            set
            {
                if (Texture == null)
                {
                    return;
                }

                Texture.filterMode = value;
            }
        }

        public int ReferenceCount { get; set; }

        public int Width
        {
            get
            {
                return Texture == null ? 0 : Texture.width;
            }

            set
            {
                if (Texture == null)
                {
                    return;
                }

                Texture.width = value;
            }
        }

        public int Height
        {
            get
            {
                return Texture == null ? 0 : Texture.height;
            }

            set
            {
                if (Texture == null)
                {
                    return;
                }

                Texture.height = value;
            }
        }

        public int GetNativeTextureId()
        {
            return Texture.GetNativeTextureID();
        }

        /// <summary>
        /// With ReferenceCount 3, the first two calls drop it to 2 then 1 and the third disposes; a
        /// count of 0 or 1 disposes on the first call.
        /// </summary>
        public void CleanUpTextureIfPossible()
        {
            if (ReferenceCount < 2)
            {
                Dispose();
            }
            else
            {
                ReferenceCount--;
            }
        }

        public Texture InternalUnityObject
        {
            get
            {
                return Texture;
            }
        }

        public void Dispose()
        {
            if (Texture != null)
            {
                if (WeOwnTexture)
                {
                    // The native pointer is reset to zero before destroying so Unity doesn't
                    // release a handle it didn't create.
                    if (!WeOwnNativeTexture)
                    {
                        var texture2D = Texture as Texture2D;

                        if (texture2D != null)
                        {
                            texture2D.UpdateExternalTexture(IntPtr.Zero);
                        }
                        else
                        {
                            // The texture is still destroyed after this log, since only the detach
                            // step is skipped.
                            Debug.LogError("Texture " + Texture.name + " is marked as native, but doesn't appear to be so");
                        }
                    }

                    UnityEngine.Object.Destroy(Texture);
                }
            }
        }
    }
}
