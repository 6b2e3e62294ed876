// Stand-in for Unity 5's UnityEngine.UI.ToggleGroup: groups toggles so that one is on at a time.
namespace UnityEngine.UI
{
    public class ToggleGroup : MonoBehaviour
    {
    }
}
