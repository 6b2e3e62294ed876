// Stand-in for Unity 5's UnityEngine.RenderTexture: a texture a camera would draw into.
namespace UnityEngine
{
    public sealed class RenderTexture : Texture
    {
        /// <summary>
        /// The render texture that pixel reads come from; null for the screen.
        /// </summary>
        public static RenderTexture active { get; set; }

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }
    }
}
