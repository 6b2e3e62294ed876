// Stand-in for Unity 5's UnityEngine.RectTransform: the transform of a UI object; its anchored position is kept as its local x and y.
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        /// <summary>
        /// The size relative to the anchors; only remembered.
        /// </summary>
        public Vector2 sizeDelta { get; set; }
    }
}
