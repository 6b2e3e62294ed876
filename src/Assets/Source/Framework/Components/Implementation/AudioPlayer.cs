using System;
using System.Collections.Generic;
using SelvoVel;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;

namespace Assets.Source.Framework.Components.Implementation
{
    /// <summary>
    /// Plays one audio clip with a play button, a pause button in the same place (only one of them
    /// shows: pause while playing), and a slider dragged along its backdrop, all parented to the
    /// container graphic. The Hi names give overlays shown while a part is highlighted, and the
    /// Gray names overlays shown while it is disabled; empty or null names give none. A repeating
    /// timer moves the slider every timerInterval milliseconds while the clip plays. The player
    /// starts enabled.
    /// </summary>
    public class AudioPlayer : IAudioPlayer
    {
        private readonly IGraphicFactory _graphicFactory;
        private readonly IAudioManager _audioManager;
        private readonly IMediaSet _mediaSet;
        private readonly IAudio _ownAudio;
        private readonly IActivityTimer _timer;
        private readonly int _timerInterval;
        private readonly IGraphic _playButton;
        private readonly IGraphic _pauseButton;
        private readonly IGraphic _slider;
        private readonly IGraphic _sliderBackdrop;
        private readonly List<IGraphic> _graphics = new List<IGraphic>();

        private IAudio _audio;
        private float _time;
        private bool _isPlaying;
        private bool _stopRequested;
        private bool _sliderHeld;
        private double _sliderYOffset;
        private Point _playButtonLocation;
        private Point _sliderBackdropLocation;

        public event EventHandler<AudioPlayerEventArgs> AudioPlayerStarted;
        public event EventHandler<AudioPlayerEventArgs> AudioPlayerStopped;
        public event EventHandler<PressEventArgs> SliderMovedByUser;

        public AudioPlayer(
            IMediaSet mediaSet,
            IGraphicFactory graphicFactory,
            IAudioFactory audioFactory,
            IActivityTimerFactory timerFactory,
            IAudioManager audioManager,
            string audioName,
            string containerSpriteName,
            string sliderName,
            string sliderBackdropName,
            string playPauseButtonName,
            string playPauseHighlightButtonName,
            string sliderNameHi,
            string sliderBackdropNameHi,
            string playButtonNameHi,
            string pauseButtonNameHi,
            string sliderNameGray,
            string sliderBackdropNameGray,
            string playButtonNameGray,
            string pauseButtonNameGray,
            Point startLocation,
            int timerInterval)
        {
            _mediaSet = mediaSet;
            _graphicFactory = graphicFactory;
            _audioManager = audioManager;
            _timerInterval = timerInterval;

            ContainerSprite = CreateGraphic(containerSpriteName, null);
            ContainerSprite.Location = startLocation;
            _sliderBackdrop = CreatePart(sliderBackdropName, sliderBackdropNameHi, sliderBackdropNameGray);
            _slider = CreatePart(sliderName, sliderNameHi, sliderNameGray);
            _playButton = CreatePart(playPauseButtonName, playButtonNameHi, playButtonNameGray);
            _pauseButton = CreatePart(playPauseHighlightButtonName, pauseButtonNameHi, pauseButtonNameGray);

            _playButton.Pressed += OnPlayButtonPressed;
            _pauseButton.Pressed += OnPauseButtonPressed;
            _slider.PressBegan += OnSliderPressBegan;
            _slider.PressEnded += OnSliderPressEnded;

            _ownAudio = audioFactory.Create(mediaSet, audioName, AudioType.L2);
            SetAudio(_ownAudio);

            _timer = timerFactory.Create(timerInterval, OnTimerTick, true);

            IsPlayButtonEnabled = true;
            IsSliderEnabled = true;
            Enable();
            ShowPlayOrPauseButton();
        }

        #region Properties

        /// <summary>
        /// Length of the clip, in seconds.
        /// </summary>
        public float TotalTime
        {
            get { return _audio.TotalTime; }
        }

        /// <summary>
        /// Seconds played, counted by the timer.
        /// </summary>
        public float Time
        {
            get { return _time; }
        }

        /// <summary>
        /// From 0 (slider at the start of its backdrop) to 1 (at the end).
        /// </summary>
        public double SliderPosition
        {
            get
            {
                var range = SliderRange;
                return range > 0 ? (_slider.X - _sliderBackdrop.X) / range : 0;
            }
        }

        public bool IsPlaying
        {
            get { return _isPlaying; }
        }

        public bool IsEnabled { get; private set; }

        public bool IsPlayButtonEnabled { get; private set; }

        public bool IsSliderEnabled { get; private set; }

        public IGraphic ContainerSprite { get; private set; }

        public ISpriteShell PlayButton
        {
            get { return _playButton; }
        }

        public ISpriteShell PauseButton
        {
            get { return _pauseButton; }
        }

        public ISpriteShell Slider
        {
            get { return _slider; }
        }

        public ISpriteShell SliderBackdrop
        {
            get { return _sliderBackdrop; }
        }

        public IHighlightable PlayHighlighter
        {
            get { return _playButton; }
        }

        public IHighlightable PauseHighlighter
        {
            get { return _pauseButton; }
        }

        public IHighlightable SliderBackdropHighlighter
        {
            get { return _sliderBackdrop; }
        }

        public IHighlightable SliderHighlighter
        {
            get { return _slider; }
        }

        /// <summary>
        /// The slider's height above (negative) or below the backdrop's top; applied at once.
        /// </summary>
        public double SliderYOffset
        {
            get { return _sliderYOffset; }
            set
            {
                _sliderYOffset = value;
                PlaceSlider();
            }
        }

        /// <summary>
        /// Where the play and pause buttons sit in the container; applied at once.
        /// </summary>
        public Point PlayButtonLocation
        {
            get { return _playButtonLocation; }
            set
            {
                _playButtonLocation = value;
                _playButton.Location = value;
                _pauseButton.Location = value;
            }
        }

        /// <summary>
        /// Where the slider backdrop sits in the container; the slider follows it at once.
        /// </summary>
        public Point SliderBackdropLocation
        {
            get { return _sliderBackdropLocation; }
            set
            {
                _sliderBackdropLocation = value;
                _sliderBackdrop.Location = value;
                PlaceSlider();
            }
        }

        #endregion

        #region Playback

        /// <summary>
        /// Stops the clip playing now, if any, and takes the new one from its start.
        /// </summary>
        public void SetAudio(IAudio newAudio)
        {
            if (_audio != null)
            {
                if (_isPlaying || _audio.IsPaused)
                {
                    Stop();
                }
                _audio.Stopped -= OnAudioStopped;
            }

            _audio = newAudio;
            _audio.Stopped += OnAudioStopped;
            _time = 0;
            PlaceSlider();
        }

        /// <summary>
        /// Plays the clip, going on from a pause.
        /// </summary>
        public void Play()
        {
            if (_isPlaying)
            {
                return;
            }

            _stopRequested = false;
            if (_audio.IsPaused)
            {
                _audio.Resume();
            }
            else
            {
                _audioManager.Play(_audio);
            }

            _isPlaying = true;
            _timer.Start();
            ShowPlayOrPauseButton();
            AudioPlayerStarted.RaiseEvent(this, new AudioPlayerEventArgs(false));
        }

        /// <summary>
        /// Sets Time and the slider to startTime and plays. The audio layer has no seek, so the
        /// sound itself goes on from where the clip is.
        /// </summary>
        public void Play(float startTime)
        {
            _time = Math.Max(0, Math.Min(startTime, TotalTime));
            PlaceSlider();
            Play();
        }

        public void Pause()
        {
            if (!_isPlaying)
            {
                return;
            }

            _audio.Pause();
            _isPlaying = false;
            _timer.Stop();
            ShowPlayOrPauseButton();
            AudioPlayerStopped.RaiseEvent(this, new AudioPlayerEventArgs(false));
        }

        /// <summary>
        /// Stops the clip and puts the slider back at the start.
        /// </summary>
        public void Stop()
        {
            var wasPlaying = _isPlaying || _audio.IsPaused;
            _stopRequested = true;
            _audio.Stop();
            _isPlaying = false;
            _timer.Stop();
            _time = 0;
            PlaceSlider();
            ShowPlayOrPauseButton();
            if (wasPlaying)
            {
                AudioPlayerStopped.RaiseEvent(this, new AudioPlayerEventArgs(false));
            }
        }

        #endregion

        #region Enabling

        public void Enable()
        {
            IsEnabled = true;
            ApplyPlayButtonState();
            ApplySliderState();
        }

        public void Disable()
        {
            IsEnabled = false;
            ApplyPlayButtonState();
            ApplySliderState();
        }

        public void EnablePlayButton()
        {
            IsPlayButtonEnabled = true;
            ApplyPlayButtonState();
        }

        public void DisablePlayButton()
        {
            IsPlayButtonEnabled = false;
            ApplyPlayButtonState();
        }

        public void EnableSlider()
        {
            IsSliderEnabled = true;
            ApplySliderState();
        }

        public void DisableSlider()
        {
            IsSliderEnabled = false;
            ApplySliderState();
        }

        #endregion

        #region Download and layout

        public WaitEvent[] Download()
        {
            var waitEvents = new List<WaitEvent>();
            foreach (var graphic in _graphics)
            {
                waitEvents.Add(graphic.Download());
            }
            waitEvents.Add(_audio.Download());
            return waitEvents.ToArray();
        }

        /// <summary>
        /// Places the parts in the container by the layout values, the slider at its position.
        /// </summary>
        public void Layout()
        {
            PlayButtonLocation = _playButtonLocation;
            SliderBackdropLocation = _sliderBackdropLocation;
        }

        #endregion

        public void Dispose()
        {
            _timer.Dispose();
            _playButton.Pressed -= OnPlayButtonPressed;
            _pauseButton.Pressed -= OnPauseButtonPressed;
            _slider.PressBegan -= OnSliderPressBegan;
            _slider.PressEnded -= OnSliderPressEnded;
            _audio.Stopped -= OnAudioStopped;
            _stopRequested = true;
            _audio.Stop();
            _ownAudio.Dispose();
            foreach (var graphic in _graphics)
            {
                graphic.Dispose();
            }
        }

        #region Helpers

        private double SliderRange
        {
            get { return _sliderBackdrop.Width - _slider.Width; }
        }

        private IGraphic CreateGraphic(string mediaName, ISprite parent)
        {
            var graphic = _graphicFactory.Create(_mediaSet, mediaName, parent);
            _graphics.Add(graphic);
            return graphic;
        }

        /// <summary>
        /// A part of the container with its highlight and gray overlays, when named.
        /// </summary>
        private IGraphic CreatePart(string mediaName, string highlightName, string grayName)
        {
            var part = CreateGraphic(mediaName, ContainerSprite);
            if (!string.IsNullOrEmpty(highlightName))
            {
                part.HighlightSprite = CreateGraphic(highlightName, part);
                part.HighlightSprite.Location = Point.Origin;
            }
            if (!string.IsNullOrEmpty(grayName))
            {
                part.GraySprite = CreateGraphic(grayName, part);
                part.GraySprite.Location = Point.Origin;
            }
            return part;
        }

        /// <summary>
        /// Puts the slider on its backdrop at the share of the clip played, SliderYOffset below the
        /// backdrop's top, and keeps its drag along the backdrop.
        /// </summary>
        private void PlaceSlider()
        {
            var fraction = TotalTime > 0 ? _time / TotalTime : 0;
            var y = _sliderBackdrop.Y + _sliderYOffset;
            _slider.Location = new Point(_sliderBackdrop.X + SliderRange * fraction, y);
            _slider.Dragging.Rect = new Rect(_sliderBackdrop.X, y, SliderRange, 0);
        }

        private void ShowPlayOrPauseButton()
        {
            _playButton.Visible = !_isPlaying;
            _pauseButton.Visible = _isPlaying;
        }

        private void ApplyPlayButtonState()
        {
            foreach (var button in new[] { _playButton, _pauseButton })
            {
                if (IsEnabled && IsPlayButtonEnabled)
                {
                    button.Enable();
                    button.Ungray();
                }
                else
                {
                    button.Disable();
                    button.Gray();
                }
            }
        }

        private void ApplySliderState()
        {
            var enabled = IsEnabled && IsSliderEnabled;
            if (enabled)
            {
                _slider.Enable();
                _slider.Ungray();
                _sliderBackdrop.Ungray();
            }
            else
            {
                _slider.Disable();
                _slider.Gray();
                _sliderBackdrop.Gray();
            }
            _slider.Dragging.IsEnabled = enabled;
        }

        private void OnPlayButtonPressed(object sender, PressEventArgs args)
        {
            Play();
        }

        private void OnPauseButtonPressed(object sender, PressEventArgs args)
        {
            Pause();
        }

        private void OnSliderPressBegan(object sender, PressEventArgs args)
        {
            _sliderHeld = true;
        }

        /// <summary>
        /// A drag of the slider sets Time to the share of the clip where it was let go.
        /// </summary>
        private void OnSliderPressEnded(object sender, PressEventArgs args)
        {
            _sliderHeld = false;
            _time = (float)(SliderPosition * TotalTime);
            SliderMovedByUser.RaiseEvent(this, args);
        }

        /// <summary>
        /// Counts the time played and moves the slider, unless the user holds it.
        /// </summary>
        private void OnTimerTick(object sender, ActivityTimerEventArgs args)
        {
            if (!_isPlaying)
            {
                return;
            }

            _time = Math.Min(_time + _timerInterval / 1000f, TotalTime);
            if (!_sliderHeld)
            {
                PlaceSlider();
            }
        }

        /// <summary>
        /// The clip stopped by itself: it reached its end.
        /// </summary>
        private void OnAudioStopped(object sender, AudioEventArgs args)
        {
            if (_stopRequested || !_isPlaying)
            {
                return;
            }

            _isPlaying = false;
            _timer.Stop();
            _time = 0;
            PlaceSlider();
            ShowPlayOrPauseButton();
            AudioPlayerStopped.RaiseEvent(this, new AudioPlayerEventArgs(true));
        }

        #endregion
    }
}
