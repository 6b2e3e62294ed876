using System;
using QuaviTix.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace Lanvania.Mercury
{
    /// <summary>
    /// A UI action that is switched on and off, such as opening the customizer or the gallery. A
    /// Button on the same object toggles it; listeners follow it through Activated and
    /// Deactivated.
    /// </summary>
    public class ActivatableAction : MonoBehaviour, IActivatableUIElement
    {
        public event Action Activated;
        public event Action Deactivated;

        private bool _active;

        public virtual void Start()
        {
            var button = GetComponent<Button>();
            if (button != null)
                button.onClick.AddListener(Toggle);
        }

        public void Toggle()
        {
            if (_active)
                Deactivate();
            else
                Activate();
        }

        public virtual void Activate()
        {
            _active = true;
            Activated.RaiseAction();
        }

        public virtual void Deactivate()
        {
            _active = false;
            Deactivated.RaiseAction();
        }
    }
}
