// Stand-in for Unity 5's UnityEngine.UI.Graphic: the base of UI elements that draw; colour and material are only remembered.
namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        private Material _material;

        public Color color { get; set; } = Color.white;

        public RectTransform rectTransform
        {
            get { return (RectTransform)transform; }
        }

        /// <summary>
        /// The material; a blank default until one is set.
        /// </summary>
        public Material material
        {
            get { return _material ?? (_material = new Material((Shader)null)); }
            set { _material = value; }
        }
    }
}
