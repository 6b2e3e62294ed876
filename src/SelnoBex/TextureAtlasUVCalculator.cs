using System.Collections.Generic;
using QuaviTix;

namespace SelnoBex
{
    /// <summary>
    /// Works out where each raster piece lies in the sprite atlas, in texture coordinates (0 to 1,
    /// counted from the bottom left).
    /// </summary>
    public class TextureAtlasUVCalculator
    {
        private readonly List<RasterInstance> _instances;
        private readonly int _atlasWidth;
        private readonly int _atlasHeight;

        public TextureAtlasUVCalculator(List<RasterInstance> instances, int atlasWidth, int atlasHeight)
        {
            _instances = instances;
            _atlasWidth = atlasWidth;
            _atlasHeight = atlasHeight;
        }

        /// <summary>
        /// One rectangle per raster piece, in the order of the pieces; X and Y are its bottom left
        /// corner.
        /// </summary>
        public Rect[] GetTextureAtlasUVRects()
        {
            var rects = new Rect[_instances.Count];

            for (int i = 0; i < rects.Length; i++)
            {
                var instance = _instances[i];
                rects[i] = new Rect(
                    (double)instance.X / _atlasWidth,
                    1 - (double)(instance.Y + instance.Height) / _atlasHeight,
                    (double)instance.Width / _atlasWidth,
                    (double)instance.Height / _atlasHeight);
            }

            return rects;
        }
    }
}
