// Stand-in for Unity 5's UnityEngine.Font: a font asset without glyphs; its characters measure as a plain sans-serif font of the asked size would, roughly.
namespace UnityEngine
{
    public sealed class Font : Object
    {
        /// <summary>
        /// Gives the character's advance (in pixels) at the size; true, as every character is
        /// known.
        /// </summary>
        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size, FontStyle style)
        {
            var width = char.IsWhiteSpace(ch) ? 0.28f : char.IsUpper(ch) ? 0.66f : 0.52f;
            if (style == FontStyle.Bold)
            {
                width *= 1.1f;
            }

            info = new CharacterInfo { advance = Mathf.RoundToInt(width * size) };
            return true;
        }
    }
}
