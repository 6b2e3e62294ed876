/*
 * Keeps a paintable copy of a picture and shows it on a game object's material. The picture's
 * pixels are read once, and optionally inverted, into an original buffer that never changes
 * afterwards. FloodFillArea marks the one region that DrawLine may paint. DrawLine reads the
 * drawing texture, stamps brush discs along the line, and uploads the result only when a pixel
 * changed. Erase copies the original buffer back, so DrawLine and Erase share the drawing texture,
 * and FloodFillArea and Erase share the original pixels.
 */
using System;
using System.Collections.Generic;
using ValneRex.Primitives;
using UnityEngine;

namespace Uniject.Impl
{
    /// <summary>
    /// A writable copy of a picture, shown on the game object in place of the picture. Painting is
    /// held to the marked area: the pixels joined to the marked point that have its colour in the
    /// original picture. Points are texture pixels from the bottom left, shifted by the drawing
    /// offset.
    /// </summary>
    public class UnityDrawableSurface : IDrawableSurface
    {
        /// <summary>
        /// Row-major pixels, bottom row first, so a point's index is y * _width + x. The flood fill
        /// compares against these colours, and Erase restores them.
        /// </summary>
        private readonly Color32[] _originalPixels;
        /// <summary>
        /// One flag per pixel. Everything is false until FloodFillArea runs, so DrawLine changes
        /// nothing before the first fill.
        /// </summary>
        private readonly bool[] _paintable;
        private readonly UnityTexture2D _drawingTexture;
        private readonly QuaviTix.Point _drawingOffset;
        private readonly int _width;
        private readonly int _height;

        public UnityDrawableSurface(ITexture2D texture, bool invertColors, GameObjectBase gameObject, QuaviTix.Point drawingOffset)
        {
            _width = texture.Width;
            _height = texture.Height;
            _drawingOffset = drawingOffset;
            _originalPixels = texture.Impl2D.GetPixels32();

            // Inverting here means both the flood-fill colour tests and Erase use the inverted
            // picture.
            if (invertColors)
            {
                Invert(_originalPixels);
            }

            _paintable = new bool[_originalPixels.Length];
            _drawingTexture = new UnityTexture2D(_width, _height);
            // Starts the drawing texture as an exact copy of the original pixels.
            Erase();

            gameObject.Renderer.Material.MainTexture = _drawingTexture;
        }

        public ITexture2D DrawingTexture
        {
            get { return _drawingTexture; }
        }

        public void FloodFillArea(int x, int y)
        {
            // The old region is cleared before the seed is checked, so a seed outside the picture
            // leaves nothing paintable.
            Array.Clear(_paintable, 0, _paintable.Length);

            if (!Contains(x, y))
            {
                return;
            }

            var seedColor = _originalPixels[y * _width + x];
            // An explicit stack instead of recursion keeps a large region from deepening the call
            // stack.
            var pending = new Stack<int>();
            pending.Push(y * _width + x);

            while (pending.Count > 0)
            {
                var index = pending.Pop();

                // A pixel can be pushed several times by different neighbours. The check on pop
                // skips it once it is marked or when its colour differs from the seed's.
                if (_paintable[index] || !SameColor(_originalPixels[index], seedColor))
                {
                    continue;
                }

                _paintable[index] = true;
                // Four-way neighbours only, with edge checks. For example, with width 4, index 6
                // gives px 2 and py 1, which pushes 5, 7, 2 and 10.
                var px = index % _width;
                var py = index / _width;

                if (px > 0) pending.Push(index - 1);
                if (px < _width - 1) pending.Push(index + 1);
                if (py > 0) pending.Push(index - _width);
                if (py < _height - 1) pending.Push(index + _width);
            }
        }

        /// <summary>
        /// Stamps a disc of brushRadius at every pixel step from start to end.
        /// </summary>
        public bool DrawLine(QuaviTix.Point start, QuaviTix.Point end, int brushRadius, Color32 color)
        {
            // Works on a fetched copy of the pixels and writes back once at the end, instead of
            // making a texture call for each pixel.
            var pixels = _drawingTexture.GetPixels32();
            var changed = false;

            var startX = start.X + _drawingOffset.X;
            var startY = start.Y + _drawingOffset.Y;
            // For example, a line from (0,0) to (3,4) has distance 5, which gives 6 stamps at
            // fifths of the way. A zero-length line still gets length 1, so one point is stamped
            // twice and there is no division by zero.
            var length = Math.Max(1, (int)Math.Ceiling(start.DistanceFrom(end)));

            for (int step = 0; step <= length; step++)
            {
                // Only the start is shifted by the drawing offset; end minus start is the
                // direction, so the offset cancels out of it.
                var centerX = (int)Math.Round(startX + (end.X - start.X) * step / length);
                var centerY = (int)Math.Round(startY + (end.Y - start.Y) * step / length);

                for (int y = centerY - brushRadius; y <= centerY + brushRadius; y++)
                {
                    for (int x = centerX - brushRadius; x <= centerX + brushRadius; x++)
                    {
                        var dx = x - centerX;
                        var dy = y - centerY;
                        // Keeps the square scan to the disc dx² + dy² ≤ r² inside the texture. A
                        // radius of 0 stamps the single centre pixel.
                        if (dx * dx + dy * dy > brushRadius * brushRadius || !Contains(x, y))
                        {
                            continue;
                        }

                        var index = y * _width + x;
                        // Pixels already in the brush colour don't count as changed, so painting
                        // over the same spot again returns false.
                        if (_paintable[index] && !SameColor(pixels[index], color))
                        {
                            pixels[index] = color;
                            changed = true;
                        }
                    }
                }
            }

            if (changed)
            {
                _drawingTexture.SetPixels32(pixels);
                _drawingTexture.Apply();
            }

            return changed;
        }

        public void Erase()
        {
            // Passes a copy so the original buffer is never the array handed to the texture.
            _drawingTexture.SetPixels32((Color32[])_originalPixels.Clone());
            _drawingTexture.Apply();
        }

        /// <summary>
        /// Changes only the drawing texture. The flood fill still uses the original colours, and
        /// Erase brings back the un-inverted drawing.
        /// </summary>
        public void InvertColors()
        {
            var pixels = _drawingTexture.GetPixels32();
            Invert(pixels);
            _drawingTexture.SetPixels32(pixels);
            _drawingTexture.Apply();
        }

        /// <summary>
        /// The pixels stay as they are; the plane the surface is shown on stretches them.
        /// </summary>
        public void Resize(int width, int height)
        {
        }

        public void Dispose()
        {
            _drawingTexture.Dispose();
        }

        private bool Contains(int x, int y)
        {
            return x >= 0 && y >= 0 && x < _width && y < _height;
        }

        private static bool SameColor(Color32 a, Color32 b)
        {
            return a.r == b.r && a.g == b.g && a.b == b.b && a.a == b.a;
        }

        private static void Invert(Color32[] pixels)
        {
            for (int i = 0; i < pixels.Length; i++)
            {
                var pixel = pixels[i];
                // Alpha is kept; for example, (10, 200, 255, 128) becomes (245, 55, 0, 128).
                pixels[i] = new Color32((byte)(255 - pixel.r), (byte)(255 - pixel.g), (byte)(255 - pixel.b), pixel.a);
            }
        }
    }
}
