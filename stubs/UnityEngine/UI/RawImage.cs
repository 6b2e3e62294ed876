// Stand-in for Unity 5's UnityEngine.UI.RawImage: a UI element showing a texture.
namespace UnityEngine.UI
{
    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
    }
}
