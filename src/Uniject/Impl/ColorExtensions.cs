/*
 * Converts colors between Unity's color types and QuaviTix.Color, whose components are on a 0 to
 * 255 scale.
 */
using UnityEngine;

namespace Uniject.Impl
{
    public static class ColorExtensions
    {
        public static Color32 ToUnityColor(this QuaviTix.Color color)
        {
            return new Color32((byte)color.R, (byte)color.G, (byte)color.B, (byte)color.A);
        }

        public static QuaviTix.Color ToLanvaniaColor(this Color32 color)
        {
            return new QuaviTix.Color(color.r, color.g, color.b, color.a);
        }

        public static QuaviTix.Color ToLanvaniaColor(this UnityEngine.Color color)
        {
            // Each channel is scaled by 255 and rounded to the nearest integer, with ties going to
            // the even value, and nothing is clamped. For example, 0.5 gives 128 and 1.2 gives
            // 306.
            return new QuaviTix.Color(System.Convert.ToInt32(color.r * 255),
                System.Convert.ToInt32(color.g * 255),
                System.Convert.ToInt32(color.b * 255),
                System.Convert.ToInt32(color.a * 255));
        }
    }
}
