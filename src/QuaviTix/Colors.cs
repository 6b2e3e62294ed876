/*
 * Provides shared colour values as static readonly fields and a property that yields a new random
 * colour on each read. Transparent is the only colour built with a fourth argument, 0.
 */
namespace QuaviTix
{
    /// <summary>
    /// Named colours, with the usual web colour values.
    /// </summary>
    public static class Colors
    {
        /// <summary>
        /// Static readonly fields are created once, when the class is first used, and every caller
        /// reads those same values.
        /// </summary>
        public static readonly Color AliceBlue = new Color(240, 248, 255);
        public static readonly Color AntiqueWhite = new Color(250, 235, 215);
        public static readonly Color Aqua = new Color(0, 255, 255);
        public static readonly Color Beige = new Color(245, 245, 220);
        public static readonly Color Black = new Color(0, 0, 0);
        public static readonly Color Blue = new Color(0, 0, 255);
        public static readonly Color Chartreuse = new Color(127, 255, 0);
        public static readonly Color CornflowerBlue = new Color(100, 149, 237);
        public static readonly Color DarkCyan = new Color(0, 139, 139);
        public static readonly Color DarkOrange = new Color(255, 140, 0);
        public static readonly Color DarkSlateBlue = new Color(72, 61, 139);
        public static readonly Color DarkTurquoise = new Color(0, 206, 209);
        public static readonly Color DeepPink = new Color(255, 20, 147);
        public static readonly Color FloralWhite = new Color(255, 250, 240);
        public static readonly Color Gold = new Color(255, 215, 0);
        public static readonly Color Goldenrod = new Color(218, 165, 32);
        public static readonly Color Gray = new Color(128, 128, 128);
        public static readonly Color Green = new Color(0, 128, 0);
        public static readonly Color GreenYellow = new Color(173, 255, 47);
        public static readonly Color LightBlue = new Color(173, 216, 230);
        public static readonly Color LightGoldenrod = new Color(238, 221, 130);
        public static readonly Color LightGray = new Color(211, 211, 211);
        public static readonly Color LightGreen = new Color(144, 238, 144);
        public static readonly Color LightSlateGray = new Color(119, 136, 153);
        public static readonly Color LightSteelBlue = new Color(176, 196, 222);
        public static readonly Color LimeGreen = new Color(50, 205, 50);
        public static readonly Color Magenta = new Color(255, 0, 255);
        public static readonly Color MediumPurple = new Color(147, 112, 219);
        public static readonly Color Orange = new Color(255, 165, 0);
        public static readonly Color OrangeRed = new Color(255, 69, 0);
        public static readonly Color Purple = new Color(128, 0, 128);
        public static readonly Color Red = new Color(255, 0, 0);
        public static readonly Color SkyBlue = new Color(135, 206, 235);
        public static readonly Color SpringGreen = new Color(0, 255, 127);
        public static readonly Color SteelBlue = new Color(70, 130, 180);
        /// <summary>
        /// Its colour channels are white, so code that reads only R, G and B sees white.
        /// </summary>
        public static readonly Color Transparent = new Color(255, 255, 255, 0);
        public static readonly Color Violet = new Color(238, 130, 238);
        public static readonly Color White = new Color(255, 255, 255);
        public static readonly Color WhiteSmoke = new Color(245, 245, 245);
        public static readonly Color Yellow = new Color(255, 255, 0);

        /// <summary>
        /// One generator, created with the class, serves every read of Random, so successive
        /// colours come from a single sequence.
        /// </summary>
        private static readonly System.Random _random = new System.Random();

        /// <summary>
        /// A new opaque colour picked at random on every read.
        /// </summary>
        public static Color Random
        {
            // Next(256) returns 0 to 255, so each channel covers the full byte range. Every read
            // makes three calls and builds a new Color.
            get { return new Color(_random.Next(256), _random.Next(256), _random.Next(256)); }
        }
    }
}
