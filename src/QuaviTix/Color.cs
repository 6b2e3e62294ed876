using System;
using System.Globalization;

namespace QuaviTix
{
    /// <summary>
    /// An RGBA colour with 0..255 components. Alpha defaults to 255, fully opaque.
    /// </summary>
    public struct Color
    {
        public Color(int r, int g, int b, int a = 255)
            : this()
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        /// <summary>
        /// Reads a hex colour such as "504A4B" or "#504A4B80"; a leading '#' is optional and
        /// without the last two alpha digits the colour is opaque.
        /// </summary>
        public Color(string hex)
            : this()
        {
            var digits = hex.TrimStart('#');
            R = int.Parse(digits.Substring(0, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            G = int.Parse(digits.Substring(2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            B = int.Parse(digits.Substring(4, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            A = digits.Length >= 8
                ? int.Parse(digits.Substring(6, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture)
                : 255;
        }

        public int R { get; set; }

        public int G { get; set; }

        public int B { get; set; }

        public int A { get; set; }

        /// <summary>
        /// The form that rich text takes in a color tag: "#RRGGBBAA".
        /// </summary>
        public string ToHexColor()
        {
            return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", R, G, B, A);
        }

        public static bool operator ==(Color a, Color b)
        {
            return a.R == b.R && a.G == b.G && a.B == b.B && a.A == b.A;
        }

        public static bool operator !=(Color a, Color b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is Color && this == (Color)obj;
        }

        public override int GetHashCode()
        {
            return (R << 24) ^ (G << 16) ^ (B << 8) ^ A;
        }

        public override string ToString()
        {
            return string.Format("({0}, {1}, {2}, {3})", R, G, B, A);
        }
    }
}
