/*
 * Shared sprite values: a far off-screen point, plus the default and UI layer numbers.
 */
using QuaviTix;

namespace ValneRex.Sprites
{
    public static class SpriteConstants
    {
        public static readonly Point OffscreenLocation = new Point(-10000, -10000);

        public static readonly int DefaultLayer = 0;
        public static readonly int UILayer = 5;
    }
}
