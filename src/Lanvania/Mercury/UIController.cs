/*
 * Abstract base for UI controllers that holds the shared services and handles two input events.
 * The constructor subscribes to the input controller's protected-keys event, which stops both
 * tutorial arrows, and to the let's-go button, which plays a click sound and logs an analytics
 * event. Subclasses implement Start and may call OutOfTime, which changes the analytics label and
 * clears music and ambient audio. Dispose removes the protected-keys subscription.
 */
using System;
using UnityEngine;
using Uniject;
using ValneRex.Framework;
using ValneRex.Primitives;
using Zenject;

namespace Lanvania.Mercury
{
    public abstract class UIController : IUIController, IDisposable
    {
        #region fields
        #region protected


        #region Dependencies
        protected IEventBus                 _eventBus;
        protected IAnalytics                _analytics;

        private ICamera                    _camera;
        private IInputController            _inputController;
        private IAudioSourceManager         _audioSourceManager;

        protected ITutorialArrow _storeTutorialArrow;
        protected ITutorialArrow _customizerTutorialArrow;

        #endregion

        protected UnityEngine.AudioSource    _uiAudioSource;
        protected AudioClip                 _buttonPress;

        #endregion

        #region private
        /// <summary>
        /// Set only by OutOfTime and never cleared, so it switches the let's-go label from then on.
        /// </summary>
        private bool                        _outOfTime;

        #endregion
        #endregion
        /// <summary>
        /// The Store and Customizer identifiers choose which of two ITutorialArrow bindings fills
        /// each parameter.
        /// </summary>
        protected UIController(IEventBus eventBus,
                            IAnalytics analytics,
                            ICamera camera,
                            IInputController inputController,
                            IAudioSourceManager audioSourceManager,
                            [Inject("Store")] ITutorialArrow storeTutorialArrow,
                            [Inject("Customizer")] ITutorialArrow customizerTutorialArrow,
                            AudioSource uiAudioSource,
                            AudioClip buttonPress,
                            ILetsGoButton letsGoButton
                            )
        {
            _eventBus = eventBus;
            _analytics = analytics;
            _camera = camera;
            _inputController = inputController;
            _audioSourceManager = audioSourceManager;
            _storeTutorialArrow = storeTutorialArrow;
            _customizerTutorialArrow = customizerTutorialArrow;
            _uiAudioSource = uiAudioSource;
            _buttonPress = buttonPress;

            // Subscribing in the constructor means protected-key presses stop the tutorials from
            // construction until Dispose.
            _inputController.ProtectedKeys += OnProtectedKeys;
            letsGoButton.OnLetsGo += LetsGoPressed;
        }

        public abstract void Start();

        public virtual void Dispose()
        {
            _inputController.ProtectedKeys -= OnProtectedKeys;
        }

        public void Refresh()
        {
            // Turning the camera off and straight back on leaves it enabled, whatever its state
            // was before the call.
            _camera.Enabled = false;
            _camera.Enabled = true;
        }

        private void OnProtectedKeys(object sender, ValneRex.Manager.ProtectedKeysEventArgs e)
        {
            StopTutorials();
        }

        private void StopTutorials()
        {
            // stop any tutorial arrows
            _customizerTutorialArrow.Stop();
            _storeTutorialArrow.Stop();
        }

        private void LetsGoPressed()
        {
            _uiAudioSource.PlayOneShot(_buttonPress);

            // The label records whether the press came before or after OutOfTime; for example, a
            // press after OutOfTime logs "After Timeout".
            var label = "";
            if (_outOfTime)
                label = "After Timeout";
            else
                label = "Before Timeout";

            // The category and action enum values are sent as their names through ToString.
            _analytics.Event(
                MuseumRewardsAnalyticsEventCategory.JungleHabitatNavBar.ToString(),
                MuseumRewardsAnalyticsEventAction.LetsGoButtonPressed.ToString(),
                label);
        }

        protected void OutOfTime()
        {
            _outOfTime = true;
            _audioSourceManager.MusicClear();
            _audioSourceManager.AmbientClear();
        }
    }
}
