// Stand-in for Unity 5's UnityEngine.UI.Toggle: an on/off control; switching it on switches off the others of its group, and a change calls onValueChanged.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Toggle : Selectable
    {
        private readonly UnityEvent<bool> _onValueChanged = new UnityEvent<bool>();
        private bool _isOn;

        public UnityEvent<bool> onValueChanged
        {
            get { return _onValueChanged; }
        }

        public ToggleGroup group { get; set; }

        public bool isOn
        {
            get { return _isOn; }
            set
            {
                if (value == _isOn)
                {
                    return;
                }
                _isOn = value;
                if (value && group != null)
                {
                    foreach (var other in FindObjectsOfType<Toggle>())
                    {
                        if (other != this && other.group == group)
                        {
                            other.isOn = false;
                        }
                    }
                }
                _onValueChanged.Invoke(value);
            }
        }
    }
}
