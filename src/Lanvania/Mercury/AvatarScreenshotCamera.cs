using UnityEngine;

namespace Lanvania.Mercury
{
    /// <summary>
    /// Takes pictures of the avatar for the gallery with the Camera on the same object.
    /// </summary>
    [RequireComponent(typeof(Camera))]
    public class AvatarScreenshotCamera : MonoBehaviour, IScreenshotCamera
    {
        /// <summary>
        /// Renders the camera's view into a new texture of the given size.
        /// </summary>
        public Texture2D Capture(int width, int height)
        {
            var camera = GetComponent<Camera>();
            var renderTexture = new RenderTexture(width, height, 24);
            var previous = RenderTexture.active;

            camera.targetTexture = renderTexture;
            camera.Render();

            RenderTexture.active = renderTexture;
            var picture = new Texture2D(width, height, TextureFormat.ARGB32, false);
            picture.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            picture.Apply();

            camera.targetTexture = null;
            RenderTexture.active = previous;

            return picture;
        }

        public Texture2D Capture(Vector2 dimensions)
        {
            return Capture((int)dimensions.x, (int)dimensions.y);
        }
    }
}
