/*
 * Texture2D wrapper that forwards pixel reads and writes, Apply and Compress to the wrapped
 * texture. It also records native-handle ownership, set by UpdateExternalTexture or
 * CreateExternalTexture, so the base Dispose detaches an external handle before destroying. Both
 * constructors pass a Texture2D to the base, which is what makes the internal cast valid.
 */
using System;
using ValneRex.Primitives;
using UnityEngine;

namespace Uniject.Impl
{
	public class UnityTexture2D : UnityTexture, ITexture2D
	{
        private int _pixelCount;

        /// <summary>
        /// takeOwnership false means Dispose never destroys the texture, as for shared resource
        /// assets.
        /// </summary>
        public UnityTexture2D(Texture2D texture, bool takeOwnership = true) : base(texture)
	    {
	        WeOwnTexture = takeOwnership;
	    }

		/// <summary>
		/// The texture is created here, so the wrapper keeps the default ownership and destroys it
		/// on Dispose.
		/// </summary>
		public UnityTexture2D(int width, int height, TextureFormat textureFormat = TextureFormat.ARGB32, bool mipmap = false)
            : base(new Texture2D(width, height, textureFormat, mipmap))
		{
		}

		private Texture2D Texture2D
		{
			get
			{
				return (Texture2D) Texture;
			}
		}
		
		public TextureFormat TextureFormat
		{
			get
			{
				return Texture2D.format;
			}
        }

		public void SetPixels32(Color32[] colors)
		{
			Texture2D.SetPixels32(colors);
		}

		public Color32 GetPixel(int x, int y)
		{
			return Texture2D.GetPixel(x, y);
		}

		public Color[] GetPixels(int startX, int startY, int lengthX, int lengthY, int i)
		{
			return Texture2D.GetPixels(startX, startY, lengthX, lengthY, i);
		}

		public Color[] GetPixels()
		{
			return Texture2D.GetPixels();
		}

		public Color32[] GetPixels32()
		{
			return Texture2D.GetPixels32();
		}

		public void SetPixel(int x, int y, Color color)
		{
			Texture2D.SetPixel(x, y, color);
		}

		public void SetPixels(Color[] colors)
		{
			Texture2D.SetPixels(colors);
		}

		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] pixels, int mipLevel)
		{
			Texture2D.SetPixels(x, y, blockWidth, blockHeight, pixels, mipLevel);
		}

		/// <summary>
		/// Changes from SetPixel and SetPixels are only uploaded to the GPU when Apply is called.
		/// </summary>
		public void Apply()
		{
			Texture2D.Apply();
		}

		public void Compress(bool highQuality)
		{
			Texture2D.Compress(highQuality);
		}

		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			Texture2D.SetPixels(x, y, blockWidth, blockHeight, colors);
		}

		public void UpdateExternalTexture(IntPtr nativeTextureId)
		{
			Texture2D.UpdateExternalTexture(nativeTextureId);
			// From here Dispose resets the handle to zero before destroying, because the native
			// texture now belongs to another owner.
			WeOwnNativeTexture = false;
		}

		public static UnityTexture2D CreateExternalTexture(int width, int height, IntPtr id)
		{
			// Wraps a BGRA32 texture without mipmaps around an existing native handle; the Unity
			// object is owned, but the native handle is not.
			UnityTexture2D texture2D = new UnityTexture2D(Texture2D.CreateExternalTexture(width, height, TextureFormat.BGRA32, false, false, id));
			texture2D.WeOwnNativeTexture = false;
			return texture2D;
		}

	    public int PixelCount
	    {
	        get
	        {
	            // Computed on first read, e.g. 512x256 gives 131072; later Width or Height changes
	            // are not picked up, and a size of 0 is recomputed on each read.
	            if (_pixelCount == 0)
	            {
	                _pixelCount = Width*Height;
	            }

                return _pixelCount;
	        }
	    }

		public Texture2D Impl2D
		{
			get
			{
				return Texture2D;
			}
		}
	}
}
