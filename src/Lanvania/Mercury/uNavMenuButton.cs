using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Lanvania.Mercury
{
    /// <summary>
    /// A button of the scene's navigation menu. It can be enabled and disabled, disabled for good,
    /// and made to blink to draw the student's eye.
    /// </summary>
    public class uNavMenuButton : MonoBehaviour, INavMenuControl
    {
        private const float BLINK_SECONDS = 0.5f;

        protected Button _button;
        protected Image _graphic;

        private bool _permanentlyDisabled;
        private bool _blinking;

        /// <summary>
        /// Found in Awake, so other components may enable or disable the button from their Start.
        /// </summary>
        public void Awake()
        {
            _button = GetComponent<Button>();
            _graphic = GetComponent<Image>();
        }

        /// <summary>
        /// Subclasses hook their listeners here.
        /// </summary>
        public virtual void Start()
        {
        }

        /// <summary>
        /// Does nothing once the button has been disabled for good.
        /// </summary>
        public void EnableControl()
        {
            if (_permanentlyDisabled)
                return;

            _button.interactable = true;
        }

        /// <summary>
        /// Stops any blinking. With permanent, later EnableControl calls are ignored; with
        /// disableButton false the button stays clickable.
        /// </summary>
        public void DisableControl(bool permanent = false, bool disableButton = true)
        {
            if (permanent)
                _permanentlyDisabled = true;

            StopBlink();

            if (disableButton)
                _button.interactable = false;
        }

        public void Blink()
        {
            if (_blinking)
                return;

            _blinking = true;
            StartCoroutine("BlinkGraphic");
        }

        public void StopBlink()
        {
            if (!_blinking)
                return;

            _blinking = false;
            StopCoroutine("BlinkGraphic");
            if (_graphic != null)
                _graphic.enabled = true;
        }

        /// <summary>
        /// Started by name so StopBlink can stop it by name.
        /// </summary>
        private IEnumerator BlinkGraphic()
        {
            while (true)
            {
                yield return new WaitForSeconds(BLINK_SECONDS);
                if (_graphic != null)
                    _graphic.enabled = !_graphic.enabled;
            }
        }
    }
}
