using System.Collections.Generic;
using ValneRex.Factory;
using ValneRex.Manager;
using ValneRex.Sprites;
using ValneRex.UI;
using QuaviTix;

namespace SelvoVel.FluentReader
{
    /// <summary>
    /// Shows a button, plays optional audio, enables input, then waits for a press or an optional
    /// timeout.
    /// </summary>
    class ButtonPressModule : BaseMultiStateActivityModule
    {
        #region Interactions
        private enum INTERACTION
        {
            MAKEITSO = 0,
            PLAYAUDIO = 1,
            WAITUSER = 2,
            TIMER = 3,
            SUCCESS = 4
        }
        #endregion

        #region Public Fields
        #region Clickables
        public override IDictionary<string, ISprite> Clickables
        {
            get
            {
                // A new dictionary is built on every read; "Button" is the only clickable key.
                return new Dictionary<string, ISprite> { { "Button", this._button } };
            }
        }
        #endregion

        #region ButtonLocation
        public Point? ButtonLoc { get; set; }
        #endregion

        #region ButtonZIndex
        public int? ButtonZIndex { get; set; }
        #endregion

        #region HighlightOnPress
        public bool HighlightOnPress { get; set; }
        #endregion

        #region ButtonShowTime
        public int ButtonTimeoutInterval { get; set; }
        public bool HasTimeout
        {
            get
            {
                // Zero, the interval a module is made with, or a negative interval turns the
                // timeout off.
                return ButtonTimeoutInterval > 0;
            }
        }
        #endregion
        #region ButtonPressAudio
        // The Button Audio is optional
        public IAudio ButtonAudio
        {
            get
            {
                return this._btnAudio;
            }
            set
            {
                this._btnAudio = value;
                // Only non-null audio is registered, so assigning null skips the download.
                if(value!=null)
                    this.AddDownloadable(_btnAudio);
            }
        }
        #endregion
        #region ButtonPressed Connection
        public IActivityModule OnButtonPressed
        {
            get
            {
                return this.Connections["OnButtonPressed"];
            }
            set
            {
                this.Connections["OnButtonPressed"] = value;
            }
        }

        public IActivityModule OnButtonTimeout
        {
            get
            {
                return this.Connections["OnButtonTimeout"];
            }
            set
            {
                this.Connections["OnButtonTimeout"] = value;
            }
        }
        #endregion
        #endregion

        #region Private Fields

        // The  button and the audio
        private IAudio _btnAudio;
        private IGraphic _button;

        // The activity timer factory to determine when to go to the next module
        private IActivityTimerFactory _timerFactory;

        #endregion

        #region Constructors and Destructors
        public ButtonPressModule(IStateManager stateManager, IAudioManager audioManager, ITimeOutManager timeoutManager, INavBar navbar, 
            IActivityTimerFactory timerFactory,IGraphic button)
            : base(stateManager, audioManager,timeoutManager, navbar)
        {
            _button = button;

            // Add the images as downloadable resources
            this.AddDownloadable(_button);

            // Set defaults to the button location and the zindex
            this.ButtonLoc = Point.Origin;
            this.ButtonZIndex = 1;

            // Set the button to be un-highlighted as default
            this.HighlightOnPress = false;

            _timerFactory = timerFactory;
        }
        #endregion

        #region Overidden Methods
        protected override void InternalRun()
        {
            // Run the interactions one at a time
            switch ((INTERACTION)this._stateManager.Interaction)
            {
                case INTERACTION.MAKEITSO:
                {
                        // Set the location of the button
                        if (this.ButtonLoc != null)
                            this._button.Location = this.ButtonLoc.Value;
                        
                        this._button.Visible = true;
                        // Set the zindex
                        if(this.ButtonZIndex!=null)
                            this._button.ZIndex = this.ButtonZIndex.Value;
                        
                        // Add the event handler for the click and then enable the button

                        this._button.Pressed += this.ButtonOnPressed;

                        // Set the button for highlighting
                        if (this.HighlightOnPress)
                        {
                            this._button.PressBegan += this.HighlightableOnPressBegan;
                            this._button.PressEnded += this.HighlightableOnPressEnded;
                        }

                        this._button.Enable();

                        break;
                    }
                case INTERACTION.PLAYAUDIO:
                {
                        // Plays the audio and waits for it to finish.
                        if(this.ButtonAudio!=null)
                            this._stateManager.WaitFor(this._audioManager.Play(ButtonAudio, false));
                        // otherwise just moves on to the next interaction.  
                        break;
                    }
                case INTERACTION.WAITUSER:
                    {
                        // complete the audio player request and start listening for user input
                        // this MUST be separate from INTERACTION.PLAYAUDIO - because trying to do 
                        // stuff like enable the button after the proprietary audio stuff is on... 
                        // causes delay.
                        EnableUserInput();
                        break;
                    }
                case INTERACTION.TIMER:
                    {
                        // Waits for the timeout interval
                        if (this.HasTimeout)
                        {
                            // Without a timeout the step ends at once, and the module only
                            // finishes if the button is pressed.
                            this.WaitForDelay(this.ButtonTimeoutInterval, this._timerFactory);
                        }
                        break;
                    }

                // that means we have included the TIMER interaction and it's completed
                case INTERACTION.SUCCESS:
                    {
                        // Fire the timeout event 
                        if (this.HasTimeout)
                        {
                            // With no timeout nothing fires here, so a press is the only way out
                            // of the module.
                            this.FinishModule(this.OnButtonTimeout);
                        }
                        break;
                    }
                default:
                    {
                        // Go to the next interaction
                        this._stateManager.RepeatInteraction();
                        break;
                    }
            }

        }

        public override void Dispose()
        {
            base.Dispose();

            this._button.Pressed -= this.ButtonOnPressed;
            // Highlight handlers are removed even if HighlightOnPress never attached them.
            this._button.PressBegan -= this.HighlightableOnPressBegan;
            this._button.PressEnded -= this.HighlightableOnPressEnded;
        }
        #endregion

        #region Private  Methods
        private void ButtonOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            // Fire the button press suceed event and move on
            this.FinishModule(this.OnButtonPressed);
        }
        #endregion
    }
}
