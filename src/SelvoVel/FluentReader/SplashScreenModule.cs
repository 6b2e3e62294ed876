/*
 * Shows a splash graphic, plays its audio and then follows the OnSplashScreenEnd connection. The
 * graphic and audio are supplied at construction and registered as downloadable resources there.
 * Each InternalRun call handles one interaction: it positions and reveals the graphic, hands the
 * audio playback to the state manager to wait on, or finishes the module. Dispose releases the
 * graphic after the base cleanup.
 */
using ValneRex.Factory;
using ValneRex.Manager;
using ValneRex.Sprites;
using ValneRex.UI;
using QuaviTix;
using ValneRex.Event;


namespace SelvoVel.FluentReader
{
    class SplashScreenModule : BaseMultiStateActivityModule
    {
        #region Interactions
        private enum INTERACTION
        {
            SHOW = 0,
            PLAYAUDIO = 1,
            END = 2
        }
        #endregion

        #region Public Fields 
        public IGraphicFactory _graphicFactory;

        #region Properties to be set by the UI
        public IActivityModule OnSplashScreenEnd
        {
            get
            {
                return this.Connections["OnSplashScreenEnd"];
            }
            set
            {
                this.Connections["OnSplashScreenEnd"] = value;
            }
        }
        /// <summary>
        /// Both values are read only in the SHOW step, so a change made after that step has run
        /// does not move the shown graphic; the constructor defaults are the origin and a z-index
        /// of 1.
        /// </summary>
        public Point ScreenLocation { get; set; }
        public int ScreenZIndex { get; set; }
        #endregion
        #endregion

        #region Private Fields
        // The Splash Screen Graphic 
        private IGraphic _screen;
        // The Splash Screen Audio
        private IAudio _screenAudio;
        #endregion

        #region Constructors and Destructors

        public SplashScreenModule(IStateManager stateManager, IAudioManager audioManager, IGraphic screen, IAudio splashAudio,ITimeOutManager timeoutManager, INavBar navbar) : base(stateManager, audioManager, timeoutManager, navbar)
        {
            // Get the graphic and audio 
            _screen = screen;
            this.AddDownloadable(_screen);

            _screenAudio = splashAudio;
            // Both resources are registered with the base here, before any step runs, so they are
            // among the downloadables from construction on.
            this.AddDownloadable(_screenAudio);

            // Set it to the top left corner of the screen as default
            this.ScreenLocation = Point.Origin;
            this.ScreenZIndex = 1;
        }
        #endregion

        #region Overridden Methods

        #region InternalRun()
        protected override void InternalRun()
        {
            switch ((INTERACTION)this._stateManager.Interaction)
            {
                case INTERACTION.SHOW:
                    {
                        _screen.Location = this.ScreenLocation;
                        _screen.Visible = true;
                        _screen.ZIndex = this.ScreenZIndex;
                        break;
                    }
                // The play request returned by the audio manager is passed to WaitFor rather than
                // dropped, so the state manager can hold the sequence on it.
                case INTERACTION.PLAYAUDIO:
                    {
                        // Plays the audio
                        this._stateManager.WaitFor(this._audioManager.Play(_screenAudio, false));
                        break;
                    }
                case INTERACTION.END:
                    {
                        this.FinishModule(this.OnSplashScreenEnd);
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
        #endregion

        #region Dispose()
        /// <summary>
        /// Base cleanup runs first and then the splash graphic is disposed; the audio is not
        /// disposed here.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            _screen.Dispose();
        }
        #endregion
        #endregion
    }
}
