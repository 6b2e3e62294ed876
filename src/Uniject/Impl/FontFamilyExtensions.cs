/*
 * Maps each FontFamily value to the path string of its font resource.
 */
using QuaviTix;

namespace Uniject.Impl
{
    public static class FontFamilyExtensions
    {
        public static string GetResourcePath(this FontFamily fontFamily)
        {
            // Values without a case here fall back to Fonts/GOTHICB, the same path BoldOblique
            // uses.
            switch (fontFamily)
            {
                case FontFamily.Bold:
                    return "Fonts/GOTHIC";
                case FontFamily.BoldOblique:
                    return "Fonts/GOTHICB";
                case FontFamily.BookOblique:
                    return "Fonts/GOTHICI";
                case FontFamily.ExtraBlack:
                    return "Fonts/GOTHICBI";
                case FontFamily.GeorgiaBlackItalic:
                    return "Fonts/georgia";
                case FontFamily.GeorgiaBold:
                    return "Fonts/georgiab";
                case FontFamily.GeorgiaBoldItalic:
                    return "Fonts/georgiai";
                case FontFamily.GeorgiaLightItalic:
                    return "Fonts/georgiaz";
                case FontFamily.Helvetica:
                    return "Fonts/Arial";
                case FontFamily.HelvetiaBold:
                    return "Fonts/ArialBold";
                case FontFamily.HelvetiaOblique:
                    return "Fonts/ArialItalic";
                case FontFamily.Penmanship:
                    return "Fonts/KGPrimaryPenmanship";
                // A newly added FontFamily value needs its own case; otherwise it gets this
                // fallback path without any error.
                default:
                    return "Fonts/GOTHICB";
            }
        }
    }
}
