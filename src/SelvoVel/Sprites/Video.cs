/*
 * Plays one movie from the media set and reports when it starts and ends. The constructor takes
 * the size from the video record when the record has one, then starts the media loader.
 * LoadCompleted hands the loaded movie to the movie controller and, if no size came from the
 * record, takes the size from the controller. Play clears the finished flag, stops and restarts,
 * and OnStart begins playback and registers CheckForEnd with the state manager. CheckForEnd then
 * raises Finished once per play; reading MovieFinished also runs that check.
 */
using System;
using QuaviTix.Effects;
using QuaviTix.Extensions;
using SelvoVel.Media;
using Uniject;
using ValneRex.Event;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.Sprites
{
    /// <summary>
    /// A movie from the media set, played on its plane. A stub video (a name missing from the
    /// set) has no movie and finishes as soon as it is played.
    /// </summary>
    public class Video : DownloadableSprite, IVideo
    {
        private readonly IMovieController _movieController;
        private readonly FlashManager _flashManager;
        /// <summary>
        /// False for a stub video: playback calls skip the controller, Duration is zero and
        /// CheckForEnd ends the play at once.
        /// </summary>
        private bool _hasMovie;
        private bool _movieFinished;
        /// <summary>
        /// True from OnStart until OnStop or the detected end; CheckForEnd does nothing while it is
        /// false.
        /// </summary>
        private bool _playing;
        private int _naturalWidth;
        private int _naturalHeight;

        public Video(IMediaSet mediaSet, string videoName, ISprite parentSprite, IMovieController movieController, ILayoutManager layoutManager, FlashManager flashManager, TweenFactory tweenFactory, IAudioManager audioManager, StateManager stateManager, MediaElementLoaderFactory mediaElementLoaderFactory)
            : base(mediaSet, videoName, parentSprite, movieController, layoutManager, tweenFactory, stateManager, mediaElementLoaderFactory)
        {
            _movieController = movieController;
            _flashManager = flashManager;

            var videoRecord = MediaSet.LookupVideo(videoName);
            // Both dimensions are needed; if either is missing the natural size stays 0, and
            // LoadCompleted fills it from the controller.
            if (videoRecord.Width.HasValue && videoRecord.Height.HasValue)
            {
                _naturalWidth = videoRecord.Width.Value;
                _naturalHeight = videoRecord.Height.Value;
                // Each setter also resizes the controller. The first resize uses the old height
                // and the second uses both new values.
                Width = _naturalWidth;
                Height = _naturalHeight;
            }

            MediaElementLoader = MediaElementLoaderFactory.Create(videoRecord);
            // Subscribed before Load so the completion is handled whenever it arrives.
            MediaElementLoader.LoadCompleted += LoadCompleted;
            MediaElementLoader.Load();
        }

        public event EventHandler Started;

        public event EventHandler Finished;

        public override SpriteType SpriteType
        {
            get { return SpriteType.Video; }
        }

        public override int NaturalWidth
        {
            get { return _naturalWidth; }
        }

        public override int NaturalHeight
        {
            get { return _naturalHeight; }
        }

        public override double Width
        {
            get { return base.Width; }
            set
            {
                base.Width = value;
                _movieController.Resize((int)Width, (int)Height);
            }
        }

        public override double Height
        {
            get { return base.Height; }
            set
            {
                base.Height = value;
                _movieController.Resize((int)Width, (int)Height);
            }
        }

        public TimeSpan Duration
        {
            // The controller's duration is read as seconds; a stub reports TimeSpan.Zero.
            get { return TimeSpan.FromSeconds(_hasMovie ? _movieController.Duration : 0); }
        }

        /// <summary>
        /// The movie played to its end (at once for a stub video).
        /// </summary>
        public bool MovieFinished
        {
            get
            {
                // Checks first, so reading this property can itself detect the end and raise
                // Finished.
                CheckForEnd();
                return _movieFinished;
            }
        }

        private void LoadCompleted(object sender, MediaLoadCompletedEventArgs e)
        {
            var videoElement = (VideoElement)e.MediaElement;
            _hasMovie = videoElement.Movie != null;
            if (_hasMovie)
            {
                _movieController.Initialize(videoElement.Movie, videoElement.Url);
            }

            // Only when the record gave no size: the controller's actual size becomes both the
            // natural and the current size.
            if (_naturalWidth == 0)
            {
                _naturalWidth = (int)_movieController.ActualWidth;
                _naturalHeight = (int)_movieController.ActualHeight;
                Width = _naturalWidth;
                Height = _naturalHeight;
            }
        }

        /// <summary>
        /// Plays from the start; the wait event finishes with the movie.
        /// </summary>
        public VideoWaitEvent Play()
        {
            Logger.Debug(string.Format("Playing video: '{0}'", MediaName));
            // Cleared before the restart so CheckForEnd can detect and report the new end.
            _movieFinished = false;
            this.Stop();
            this._internal_Start();
            return new VideoWaitEvent(this);
        }

        /// <summary>
        /// Once a started movie has played to its end (at once without a movie) it is finished,
        /// once: Finished is raised.
        /// </summary>
        private void CheckForEnd()
        {
            // Does nothing unless a play is running and not yet reported, which keeps Finished to
            // one raise per play.
            if (!_playing || _movieFinished)
            {
                return;
            }

            // Disposal ends the play silently; a stub or a finished movie also completes it and
            // raises Finished.
            if (IsDisposed || !_hasMovie || _movieController.IsFinished)
            {
                _playing = false;
                // Unregistered first so the state manager no longer calls this check.
                StateManager.UnRegisterAction(CheckForEnd);
                if (!IsDisposed)
                {
                    _movieFinished = true;
                    this.Completed();
                    Finished.RaiseEvent(this, EventArgs.Empty);
                }
            }
        }

        #region IHighlightable

        public bool IsHighlighted { get; set; }

        public bool IsFlashing { get; set; }

        public IEffect HighlightEffect { get; set; }

        /// <summary>
        /// A movie has no highlight look; only the state is kept.
        /// </summary>
        public void _Highlight()
        {
        }

        public void _Unhighlight()
        {
        }

        public void AddToFlashManager()
        {
            _flashManager.StartFlashing(this);
        }

        public void RemoveFromFlashManager()
        {
            _flashManager.StopFlashing(this);
        }

        #endregion

        #region IPausable

        public int PauseCount { get; set; }

        public bool HasStartBeenCalled { get; set; }

        public bool HasOnStartedBeenCalled { get; set; }

        public bool IsPaused
        {
            // Paused while PauseCount is above zero, so nested pauses need as many resumes.
            get { return PauseCount > 0; }
        }

        public bool IsPlaying
        {
            get { return HasStartBeenCalled && !IsPaused; }
        }

        /// <summary>
        /// Unregistering before registering keeps a restart from adding CheckForEnd twice. The
        /// immediate check makes a stub finish within this call, raising Started and then Finished.
        /// </summary>
        public void OnStart()
        {
            if (_hasMovie)
            {
                _movieController.Play();
            }
            _playing = true;
            Started.RaiseEvent(this, EventArgs.Empty);
            StateManager.UnRegisterAction(CheckForEnd);
            StateManager.RegisterAction(CheckForEnd);
            CheckForEnd();
        }

        /// <summary>
        /// Stopping neither marks the movie finished nor raises Finished.
        /// </summary>
        public void OnStop()
        {
            _playing = false;
            StateManager.UnRegisterAction(CheckForEnd);
            if (_hasMovie)
            {
                _movieController.Stop();
            }
        }

        public void OnPause()
        {
            if (_hasMovie)
            {
                _movieController.Pause();
            }
        }

        public void OnResume()
        {
            if (_hasMovie)
            {
                _movieController.Resume();
            }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            // Runs only on the first disposal. The check is unregistered and the loader's
            // completion handlers are cleared, so LoadCompleted cannot run on a disposed video.
            if (!IsDisposed)
            {
                StateManager.UnRegisterAction(CheckForEnd);
                if (MediaElementLoader != null)
                {
                    MediaElementLoader.MarkForRedownload();
                    MediaElementLoader.ClearLoadCompleted();
                }
            }
            base.Dispose(disposing);
        }
    }
}
