// Stand-in for Unity 5's UnityEngine.EventSystems.IPointerClickHandler: implemented by a UI object told when it is clicked.
namespace UnityEngine.EventSystems
{
    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}
