using System;
using ValneRex.Primitives;
using UnityEngine;

namespace Uniject
{
    /// <summary>
    /// A texture that can be painted on. Points are in texture pixels, counted from the bottom
    /// left.
    /// </summary>
    public interface IDrawableSurface : IDisposable
    {
        ITexture2D DrawingTexture { get; }

        /// <summary>
        /// Marks the area that holds the point and has the point's colour as the area later lines
        /// may paint.
        /// </summary>
        void FloodFillArea(int x, int y);

        /// <summary>
        /// Paints a line brushRadius pixels wide inside the marked area; true when a pixel changed.
        /// </summary>
        bool DrawLine(QuaviTix.Point start, QuaviTix.Point end, int brushRadius, Color32 color);

        /// <summary>
        /// Goes back to the original picture.
        /// </summary>
        void Erase();

        void InvertColors();

        void Resize(int width, int height);
    }
}
