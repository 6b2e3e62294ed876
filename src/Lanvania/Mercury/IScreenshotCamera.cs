/*
 * Captures a texture at given pixel dimensions, passed as ints or as a vector.
 */
using UnityEngine;

namespace Lanvania.Mercury
{
    public interface IScreenshotCamera
    {
        Texture2D Capture(int width, int height);
        Texture2D Capture(Vector2 dimensions);
    }
}
