// Stand-in for Unity 5's UnityEngine.EventSystems.IPointerDownHandler: implemented by a UI object told when the pointer is pressed on it.
namespace UnityEngine.EventSystems
{
    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }
}
