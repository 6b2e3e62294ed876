/*
 * Base class for avatar customization toggles. Initialize caches the Toggle, sends its value
 * changes to the overridable OnValueChanged, and ties interactivity to pausing, so the toggle is
 * locked when the pause button is pressed and unlocked on continue. Subclasses also receive a
 * picker through InjectPicker.
 */
using ValneRex.Framework;
using ValneRex.Manager;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Lanvania.Mercury
{
    [RequireComponent(typeof(Toggle))]
    public abstract class AvatarCustomizationToggle : MonoBehaviour
    {
        [Inject]
        protected IAnalytics _analytics = null;
        [Inject]
        protected IAvatarData _avatarData = null;
        [Inject]
        protected ValneRex.Framework.ILogger _logger = null;
        [Inject]
        private IPauseScreen _pauseScreen = null;
        [Inject]
        private IPauseButton _pauseButton = null;
        protected ItemData _data = null;
        protected Toggle _toggle = null;

        public abstract void InjectPicker(AvatarCustomizationPicker picker);

        /// <summary>
        /// Must run before SetToggleGroup, which uses the Toggle cached here.
        /// </summary>
        public virtual void Initialize(ItemData data)
        {
            _data = data;
            _toggle = GetComponent<Toggle>();
            _toggle.onValueChanged.AddListener(OnValueChanged);
            _pauseScreen.ContinuePressed += PauseScreenContinuePressed;
            _pauseButton.PauseButtonPressed += PauseButtonPressed;
        }

        private void PauseScreenContinuePressed(object sender, PauseScreenClickedEventArgs e)
        {
            _toggle.interactable = true;
        }

        private void PauseButtonPressed()
        {
            _toggle.interactable = false;
        }

        /// <summary>
        /// Expects the ToggleGroup on the given parent. If there is none, the error is logged and
        /// the toggle stays ungrouped.
        /// </summary>
        public void SetToggleGroup(GameObject parent)
        {
            var group = parent.GetComponent<ToggleGroup>();

            if (group != null)
            {
                _toggle.group = group;
            }
            else
            {
                _logger.Error("No Toggle Group found on " + parent.name +
                    ". It is assumed that the direct parent of the toggle will hold the group component.");
            }
        }

        /// <summary>
        /// Does nothing by default; subclasses override it to react when the toggle turns on or
        /// off.
        /// </summary>
        public virtual void OnValueChanged(bool active) { }
    }
}
