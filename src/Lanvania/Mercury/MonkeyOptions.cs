/*
 * Configuration lists for the monkey avatar: skin options that pair a texture name with a colour,
 * and a plain list of fur colours.
 */
using QuaviTix;
using System.Collections.Generic;

namespace Lanvania.Mercury
{
    public class SkinColorOption
    {
        public string TextureName { get; set; }
        public Color Color { get; set; }
    }

    public class MonkeyOptions
    {
        public List<SkinColorOption> SkinColorOptions { get; set; }
        public List<Color> FurColorOptions { get; set; }
    }
}
