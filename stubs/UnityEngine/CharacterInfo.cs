// Stand-in for Unity 5's UnityEngine.CharacterInfo: the measures of one character of a font.
namespace UnityEngine
{
    public struct CharacterInfo
    {
        /// <summary>
        /// How far the next character starts, in pixels.
        /// </summary>
        public int advance { get; set; }
    }
}
