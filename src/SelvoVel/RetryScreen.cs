/*
 * Builds a retry dialog from a full-screen background and two buttons, and turns button presses
 * into its own events. Each button's PressBegan and Pressed are relayed as
 * RetryPressBegan/RetryPressed or ExitPressBegan/ExitPressed. Each event carries the shared press
 * sound and the current CallbackData, and Pressed also hides the screen before raising. Callers
 * can hit-test points against the clickable buttons and gather the four assets through
 * GetSpritesUsed. Dispose drops subscribers and releases the assets.
 */
using System;
using System.Collections.Generic;
using QuaviTix.Extensions;
using ValneRex.Manager;
using ValneRex.Sprites;
using QuaviTix;

/// <summary>
/// Show the Retry dialog having the retry button, the exit button and the background
/// </summary>
namespace SelvoVel
{
    public class RetryScreen : IDisposable
    {
        #region Variables

        /// <summary>
        /// Full-screen 800x600 layer at z-index 1950; its visibility is the only thing the Visible
        /// property changes.
        /// </summary>
        private IGraphic _background;                //Background
        private IButtonSprite _retryButton;          //Retry button
        private IButtonSprite _exitButton;          //Exit button
        /// <summary>
        /// Mirrors the value last given to Visible and starts false, which matches the background
        /// hidden at the end of the constructor.
        /// </summary>
        private bool _visible;                       //Visible
        /// <summary>
        /// One sound is shared by both buttons; it is not played here but handed to listeners in
        /// every event args object.
        /// </summary>
        private IAudio _pressAudio;                  //Press sound

        #endregion

        #region Events

        public event EventHandler<RetryScreenClickedEventArgs> RetryPressBegan;
        public event EventHandler<RetryScreenClickedEventArgs> RetryPressed;
        public event EventHandler<RetryScreenClickedEventArgs> ExitPressBegan;
        public event EventHandler<RetryScreenClickedEventArgs> ExitPressed;

        #endregion

        /// <summary>
        /// Constructor Method
        /// </summary>
        public RetryScreen(Factory factory, GlobalMediaContainer globalMediaContainer)
        {
            // Assets are looked up by name in the global media set; the press sound is created as
            // a sound effect with the Select requirement.
            _pressAudio = factory.AudioFactory.Create(globalMediaContainer.MediaSet, "PauseScreen_sfx",
                                                      ValneRex.Enum.AudioType.SoundEffect,
                                                      ValneRex.Enum.AudioRequirement.Select);
            _background = factory.GraphicFactory.Create(globalMediaContainer.MediaSet, "PauseScreen_background_retry");
            _background.ZIndex = 1950;
            _background.Resize(800, 600);
            _background.Enable();

            // The retry button is created with the background as its last argument and its own
            // depressed image; z-index 1951 puts it above the background.
            _retryButton = factory.ButtonFactory.Create(globalMediaContainer.MediaSet, "PauseScreen_retry", null,
                                                        "PauseScreen_retry_depressed", _background);
            _retryButton.Location = new Point(165, 195);
            _retryButton.ButtonDepressed.Location = new Point(12, 6);
            _retryButton.ZIndex = 1951;
            // CallbackData is read when the press happens, so a value set after construction still
            // reaches the listener.
            _retryButton.PressBegan += (sender, args) => RetryPressBegan.RaiseEvent(this, new RetryScreenClickedEventArgs() { PressAudio = _pressAudio, CallbackData = CallbackData });
            // Hiding comes before raising, so a listener that shows the screen again is not undone
            // by this handler.
            _retryButton.Pressed += (sender, args) => { Visible = false; RetryPressed.RaiseEvent(this, new RetryScreenClickedEventArgs() { PressAudio = _pressAudio, CallbackData = CallbackData }); };
            _retryButton.Enable();

            // Exit has no depressed asset of its own; its pressed look is the same exit image
            // scaled to 90% and starting hidden, and z-index 1952 keeps exit above the retry
            // button.
            _exitButton = factory.ButtonFactory.Create(globalMediaContainer.MediaSet, "PauseScreen_exit", null, null, _background);
            _exitButton.ButtonDepressed = factory.GraphicFactory.Create(globalMediaContainer.MediaSet,
                                                                        "PauseScreen_exit", _exitButton);
            _exitButton.ButtonDepressed.Resize(0.9, true);
            _exitButton.ButtonDepressed.Visible = false;
            _exitButton.ButtonDepressed.Location = new Point(14, 2);
            _exitButton.Location = new Point(165, 295);
            _exitButton.ButtonDepressed.Location = new Point(12, 6);
            _exitButton.ZIndex = 1952;
            _exitButton.PressBegan += (sender, args) => ExitPressBegan.RaiseEvent(this, new RetryScreenClickedEventArgs() { PressAudio = _pressAudio, CallbackData = CallbackData });
            _exitButton.Pressed += (s, e) => { Visible = false; ExitPressed.RaiseEvent(this, new RetryScreenClickedEventArgs() { PressAudio = _pressAudio, CallbackData = CallbackData }); };
            _exitButton.Enable();

            // The background was enabled above but is hidden last, so the screen starts invisible
            // until Visible is set to true.
            _background.Visible = false;
            _background.Location = new Point(0, 0);
        }

        /// <summary>
        /// Object used to pass data back from the retry screen
        /// </summary>
        public object CallbackData { get; set; }

        /// <summary>
        /// Get or set visibility
        /// </summary>
        public bool Visible
        {
            get { return _visible; }
            set{_visible = value;
                _background.Visible = value;}
        }

        /// <summary>
        /// Is the button intersecting
        /// </summary>
        /// <param name="point">Point</param>
        /// <returns></returns>
        public bool IsIntersecting(Point point)
        {
          // && binds tighter than ||, so this is true only when the point hits a button that is
          // also clickable; a point on a button whose IsClickable is false gives false, and so
          // does a point that touches only the background.
          bool result = _retryButton.HitTest(point) && _retryButton.IsClickable ||
                    _exitButton.HitTest(point) && _exitButton.IsClickable;

            return result;
        }

        /// <summary>
        /// Gets the list of sprites used by the retry screen
        /// </summary>
        /// <returns></returns>
        public List<IDownloadable> GetSpritesUsed()
        {
            // A fresh list is built on each call, holding the background, both buttons and the
            // press sound in that order.
            return new List<IDownloadable> { _background,
                                             _retryButton,
                                             _exitButton,
                                             _pressAudio };
        }

        /// <summary>
        /// Clears the event handlers and disposes the sprites
        /// </summary>
        public void Dispose()
        {
            // Subscribers are dropped first so no event reaches them while or after the assets are
            // released.
            RetryPressBegan = RetryPressed = ExitPressBegan = ExitPressed = null;

            // Each field is disposed once and then nulled, so a second Dispose call finds nothing
            // left to release.
            if (_background != null)
            {
                _background.Dispose();
                _background = null;
            }

            if (_retryButton != null)
            {
                _retryButton.Dispose();
                _retryButton = null;
            }

            if (_exitButton != null)
            {
                _exitButton.Dispose();
                _exitButton = null;
            }

            if (_pressAudio != null)
            {
                _pressAudio.Dispose();
                _pressAudio = null;
            }
            
        }
    }

    /// <summary>
    /// Holds the information RetryScreenClicked events
    /// </summary>
    public class RetryScreenClickedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the AudioSprite used in the event
        /// </summary>
        public IAudio PressAudio { get; set; }
        
        /// <summary>
        /// Object used to pass data back from the retry screen
        /// </summary>
        public object CallbackData { get; set; }        
    }
}
