/*
 * Shows a video at a set position and layer, plays it together with an optional soundtrack, and
 * then follows the OnVideoEnd connection. The constructor registers the video, and the audio when
 * one is given, as downloadable resources. Each InternalRun call handles one interaction: show,
 * play or end. Dispose releases the video.
 */
using ValneRex.Factory;
using ValneRex.Manager;
using ValneRex.Sprites;
using ValneRex.UI;
using QuaviTix;


namespace SelvoVel.FluentReader
{
    class VideoPlayerModule : BaseMultiStateActivityModule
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
        public IVideoFactory _videoFactory;

        public IActivityModule OnVideoEnd
        {
            get
            {
                return this.Connections["OnVideoEnd"];
            }
            set
            {
                this.Connections["OnVideoEnd"] = value;
            }
        }

        #region VideoLocation
        public Point VideoLocation { get; set; }
        #endregion
        #region VideoZIndex
        /// <summary>
        /// Like VideoLocation, this is read only in the SHOW step; the constructor sets it to 1.
        /// </summary>
        public int VideoZIndex { get; set; }
        #endregion
        #endregion

        #region Private Fields  
        // The video graphic
        private IVideo _vid;

        // The video audio
        private IAudio _vidAudio;
        #endregion

        #region Constructors and Destructors
        /// <summary>
        /// The audio defaults to null, so a silent video module is built by leaving out the last
        /// argument.
        /// </summary>
        public VideoPlayerModule(IStateManager stateManager, IAudioManager audioManager, ITimeOutManager timeoutManager,
          INavBar navbar, IVideo video, IAudio vidAudio = null)
            : base(stateManager, audioManager,timeoutManager, navbar)
        {
            _vid = video;

            // Add the video as downloadable resources
            this.AddDownloadable(_vid);

            // A null soundtrack leaves _vidAudio unset and unregistered, and the play step then
            // skips the audio call.
            if (vidAudio != null)
            {
                _vidAudio = vidAudio;
                this.AddDownloadable(_vidAudio);
            }

            // Set it to the top left corner of the screen as default
            this.VideoLocation = Point.Origin;
            this.VideoZIndex = 1;
        }
        #endregion

        #region Overridden Methods
        protected override void InternalRun()
        {
            switch ((INTERACTION)this._stateManager.Interaction)
            {
                case INTERACTION.SHOW:
                    {
                        // Move the video into the appropriate location (in case its different from default)
                        _vid.Location = this.VideoLocation;
                        _vid.Visible = true;
                        _vid.ZIndex = VideoZIndex;

                        break;
                    }
                case INTERACTION.PLAYAUDIO:
                    {   
                        // Play the video visually.
                        // and plays the audio simultaneously.

                        this._stateManager.WaitFor(_vid.Play());
                        // Both play requests go to WaitFor in the same step; when there is no
                        // audio, only the video is waited on.
                        if (_vidAudio != null)
                            this._stateManager.WaitFor(this._audioManager.Play(_vidAudio, false));
                        
                        break;
                    }
                case INTERACTION.END:
                    {
                        this.FinishModule(this.OnVideoEnd);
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

        /// <summary>
        /// Disposes the video supplied at construction; the optional audio is not disposed here.
        /// </summary>
        public override void Dispose()
        {
            _vid.Dispose();
        }

        #endregion
    }
}
