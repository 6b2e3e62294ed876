// Stand-in for Unity 5's UnityEngine.UI.Image: a UI element showing a sprite, possibly partly filled.
namespace UnityEngine.UI
{
    public class Image : Graphic
    {
        public Sprite sprite { get; set; }

        /// <summary>
        /// Shown instead of sprite while set.
        /// </summary>
        public Sprite overrideSprite { get; set; }

        public float fillAmount { get; set; } = 1f;
    }
}
