// Stand-in for Unity 5's UnityEngine.Graphics: drawing commands; nothing is drawn.
namespace UnityEngine
{
    public sealed class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
        }
    }
}
