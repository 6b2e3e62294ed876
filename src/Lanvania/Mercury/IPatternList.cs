/*
 * Looks up pattern textures by name or picks a random name.
 */
using UnityEngine;

namespace Lanvania.Mercury
{
    public interface IPatternList
    {
        Texture2D FetchPattern(string patternName);
        string FetchRandomPatternName();
    }
}
