// Stand-in for Unity 5's UnityEngine.UI.Button: a clickable control; a click (onClick.Invoke) calls its listeners.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Button : Selectable
    {
        private readonly UnityEvent _onClick = new UnityEvent();

        public UnityEvent onClick
        {
            get { return _onClick; }
        }
    }
}
