using UnityEngine;
using UnityEngine.UI;
using Uniject.Impl;
using Zenject;

namespace Lanvania.Mercury
{
    /// <summary>
    /// A tab of the avatar customizer that can be enabled and disabled; a disabled tab cannot be
    /// chosen and takes the disabled tab colour.
    /// </summary>
    public class uCustomizerTab : MonoBehaviour
    {
        [Inject]
        private IColors _colors = null;

        private Selectable _tab;

        /// <summary>
        /// Subclasses may enable or disable the tab before calling base.Start, so the tab is also
        /// found on first use.
        /// </summary>
        private Selectable Tab
        {
            get { return _tab ?? (_tab = GetComponent<Selectable>()); }
        }

        public virtual void Start()
        {
            _tab = Tab;
        }

        public void Enable()
        {
            Tab.interactable = true;
            if (Tab.targetGraphic != null)
                Tab.targetGraphic.color = _colors.TabSpriteDefaultColor.ToUnityColor();
        }

        public void Disable()
        {
            Tab.interactable = false;
            if (Tab.targetGraphic != null)
                Tab.targetGraphic.color = _colors.DisabledTabSpriteColor.ToUnityColor();
        }
    }
}
