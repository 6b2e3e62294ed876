// Stand-in for Unity 5's UnityEngine.EventSystems.EventSystem: routes pointer input to the UI; the stand-in has no UI to hit, so the pointer is never over it.
namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        private static EventSystem _current;

        /// <summary>
        /// The scene's event system, made on first use.
        /// </summary>
        public static EventSystem current
        {
            get { return _current ?? (_current = new GameObject("EventSystem").AddComponent<EventSystem>()); }
        }

        public bool IsPointerOverGameObject()
        {
            return false;
        }
    }
}
