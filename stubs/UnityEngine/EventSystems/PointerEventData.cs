// Stand-in for Unity 5's UnityEngine.EventSystems.PointerEventData: what a pointer event handler receives.
namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
    }
}
