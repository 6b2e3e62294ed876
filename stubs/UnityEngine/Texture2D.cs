// Stand-in for Unity 5's UnityEngine.Texture2D: an image as pixels in memory (opaque white until set); LoadImage reads only a PNG's size.
using System;

namespace UnityEngine
{
    public sealed class Texture2D : Texture
    {
        private Color[] _pixels;

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
            this.format = format;
        }

        public TextureFormat format { get; private set; }

        /// <summary>
        /// A blank texture standing in for loaded image bytes.
        /// </summary>
        internal static Texture2D Placeholder(byte[] bytes)
        {
            var texture = new Texture2D(2, 2, TextureFormat.ARGB32, false);
            texture.LoadImage(bytes);
            return texture;
        }

        public static Texture2D CreateExternalTexture(int width, int height, TextureFormat format, bool mipmap, bool linear, IntPtr nativeTex)
        {
            return new Texture2D(width, height, format, mipmap);
        }

        public void UpdateExternalTexture(IntPtr nativeTex)
        {
        }

        private Color[] Pixels
        {
            get
            {
                if (_pixels == null || _pixels.Length != width * height)
                {
                    _pixels = new Color[width * height];
                    for (var i = 0; i < _pixels.Length; i++)
                    {
                        _pixels[i] = Color.white;
                    }
                }
                return _pixels;
            }
        }

        /// <summary>
        /// Takes the image's size when the bytes are a PNG (no pixels are decoded); the pixels
        /// become blank.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            if (data != null && data.Length >= 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            }
            _pixels = null;
            return true;
        }

        /// <summary>
        /// The pixel at x, y (from the bottom left), clamped to the edges.
        /// </summary>
        public Color GetPixel(int x, int y)
        {
            return Pixels[Math.Clamp(y, 0, height - 1) * width + Math.Clamp(x, 0, width - 1)];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height)
            {
                Pixels[y * width + x] = color;
            }
        }

        public Color[] GetPixels()
        {
            return (Color[])Pixels.Clone();
        }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight, int miplevel)
        {
            var block = new Color[blockWidth * blockHeight];
            for (var row = 0; row < blockHeight; row++)
            {
                Array.Copy(Pixels, (y + row) * width + x, block, row * blockWidth, blockWidth);
            }
            return block;
        }

        public Color32[] GetPixels32()
        {
            return Array.ConvertAll(Pixels, x => (Color32)x);
        }

        public void SetPixels(Color[] colors)
        {
            SetPixels(0, 0, width, height, colors);
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (var row = 0; row < blockHeight; row++)
            {
                Array.Copy(colors, row * blockWidth, Pixels, (y + row) * width + x, blockWidth);
            }
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors, int miplevel)
        {
            SetPixels(x, y, blockWidth, blockHeight, colors);
        }

        public void SetPixels32(Color32[] colors)
        {
            SetPixels(Array.ConvertAll(colors, x => (Color)x));
        }

        /// <summary>
        /// Would upload the pixels to the graphics device: nothing to do.
        /// </summary>
        /// <summary>
        /// Copies pixels from the active render texture; nothing is rendered, so the pixels are
        /// left as they are.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        public void Apply()
        {
        }

        public void Compress(bool highQuality)
        {
        }
    }
}
