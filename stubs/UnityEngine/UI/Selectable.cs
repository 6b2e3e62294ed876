// Stand-in for Unity 5's UnityEngine.UI.Selectable: the base of UI controls the user can operate when interactable.
namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;

        public Navigation navigation { get; set; }

        public Graphic targetGraphic { get; set; }
    }
}
