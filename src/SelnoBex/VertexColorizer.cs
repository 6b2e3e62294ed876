using System;
using QuaviTix;

namespace SelnoBex
{
    /// <summary>
    /// Colours the vertices of a placed raster piece: white, at the instance's opacity.
    /// </summary>
    public class VertexColorizer
    {
        public Color[] GetColors(FrameInstance frameInstance, RasterInstance rasterInstance, Point[] vertices)
        {
            var color = new Color(255, 255, 255, (int)Math.Round(frameInstance.Alpha * 255));
            var colors = new Color[vertices.Length];

            for (int i = 0; i < colors.Length; i++)
            {
                colors[i] = color;
            }

            return colors;
        }
    }
}
