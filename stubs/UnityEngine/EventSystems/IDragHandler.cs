// Stand-in for Unity 5's UnityEngine.EventSystems.IDragHandler: implemented by a UI object that follows the pointer dragging on it.
namespace UnityEngine.EventSystems
{
    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }
}
