/*
 * Plays a frame-based sprite animation whose frame data, texture and optional audio arrive
 * asynchronously from a media loader, and it advances frames from elapsed milliseconds. The
 * constructor registers or reuses the media-set record and starts the load. LoadCompleted then
 * reads the frame data, installs the texture and sizes the sprite; until it runs, _animationReady
 * stays false and no frame is drawn. Play sets the frame range and direction and starts the
 * pausable; each Draw adds the tick's time, and FrameChange moves CurrentFrame by whole frame
 * periods, wrapping when looping and completing otherwise. Highlight, gray and Effect all go
 * through the controller's ApplyEffect call.
 */
using System;
using Uniject.ActivityFramework;
using QuaviTix;
using QuaviTix.Effects;
using ValneRex.Event;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Sprites;
using UnityEngine;
using SelvoVel.Media;
using Color = QuaviTix.Color;

namespace SelvoVel.Sprites
{
    public class Animation : DownloadableSprite, IAnimation
    {
        /// <summary>
        /// Holds the bitmap, frame data, audio and effects; every visual change in this class is
        /// forwarded to it.
        /// </summary>
        private readonly IAnimationController _animationController;
        private readonly FlashManager _flashManager;
        /// <summary>
        /// Frame period in whole milliseconds, derived from FrameRate and SpeedRatio. It is
        /// recomputed only in the constructor and in _StartAnimating, so changing either value
        /// during playback takes effect at the next start.
        /// </summary>
        private int _millisecsPerFrame;
        /// <summary>
        /// Milliseconds gathered since the current frame began; Draw adds to it, and RenderFrame
        /// keeps only the remainder past whole frame periods.
        /// </summary>
        private int _timeSinceLastFrameStart;
        /// <summary>
        /// False until the texture is installed; Draw and RenderFrame do nothing before then.
        /// </summary>
        private bool _animationReady;
        private int _naturalWidth;
        private int _naturalHeight;
        /// <summary>
        /// Starts at -1 so the first render of frame 0 is not mistaken for a repeat and skipped.
        /// </summary>
        private int _lastFrameRendered = -1;
        private bool _forcePixelPerfect;
        /// <summary>
        /// Set by Seek so that a later Play with no start frame resumes from the sought frame
        /// rather than the sequence start; cleared on completion and on stop.
        /// </summary>
        private bool _awaitPlayOnCurrentFrame;
        private IEffect _effect;
        private bool _disposed;

        #region IAnimation

        /// <summary>
        /// Both events start with a no-op handler, so firing them never needs a null check.
        /// </summary>
        public event EventHandler Completed = (a, b) => { };
        public event EventHandler Started = (a, b) => { };

        public Animation(IMediaSet mediaSet, string mediaName, ISprite parentSprite, IAnimationController animationController,
            ILayoutManager layoutManager, FlashManager flashManager, TweenFactory tweenFactory, StateManager stateManager, 
            MediaElementLoaderFactory mediaElementLoaderFactory)
            : base(mediaSet, mediaName, parentSprite, animationController, layoutManager, tweenFactory, stateManager, mediaElementLoaderFactory)
        {
            _animationController = animationController;
            _flashManager = flashManager;

            CurrentFrame = 0;
            Loop = false;
            SpeedRatio = 1;
            PlaySequenceForward = true;
            CalculateMillisecsPerFrame();

            //Look for Animation in MediaSet, if we don't find one then create one
            var animationRecord = MediaSet.LookupAnimation(mediaName);
            // A missing record is created and, like a stubbed one, written into Animations under
            // this name, so the loader below always has a record to build from.
            if (animationRecord == null || animationRecord.IsStubbed)
            {
                if (animationRecord == null)
                {
                    animationRecord = new AnimationRecord(0, mediaName, String.Empty, (int)QuaviTix.Unity.RenderLayers.Ideal, null, null);
                }
                MediaSet.Animations[mediaName] = animationRecord;
            }
            //Set up for Animation
            _animationController.InitializeEmpty();
            Disable();

            // Default highlight and gray effects.
            this.SetHighlightEffectToDefault();
            this.SetGrayEffectToDefault();

            // When the record carries a size, the natural size is fixed now; otherwise
            // InitializeAnim takes it from the loaded bitmap. Height.Value is read whenever Width
            // has a value.
            if (animationRecord.Width.HasValue)
            {
                _naturalWidth = animationRecord.Width.Value;
                Width = _naturalWidth;
                _naturalHeight = animationRecord.Height.Value;
                Height = _naturalHeight;
            }
            // The handler is attached before Load, so a load that completes synchronously still
            // reaches LoadCompleted.
            MediaElementLoader = MediaElementLoaderFactory.Create(animationRecord);
            MediaElementLoader.LoadCompleted += LoadCompleted;
            // Kick off the loading of the animation.
            MediaElementLoader.Load();
        }

        #region IHighlightable
        int IPausable.PauseCount { get; set; }
          
        bool IPausable.HasStartBeenCalled { get; set; }
          
        bool IPausable.HasOnStartedBeenCalled  { get; set; }

        bool IHighlightable.IsHighlighted
        {
            get;
            set;
        }

        bool IHighlightable.IsFlashing
        {
            get;
            set;
        }

        /// <summary>
        /// With a separate highlight sprite, highlighting only makes that sprite visible; otherwise
        /// HighlightEffect is applied through the controller.
        /// </summary>
        void IHighlightable._Highlight()
        {
            if (HighlightSprite != null)
            {
                HighlightSprite.ElementVisible = true;
            }
            else
            {
                _animationController.ApplyEffect(HighlightEffect);
            }

            Logger.Debug(string.Format("Highlight Animation '{0}'", MediaName));
        }

        void IHighlightable._Unhighlight()
        {
            if (HighlightSprite != null)
            {
                HighlightSprite.ElementVisible = false;
            }
            else
            {
                // Passes null to the same ApplyEffect call that graying and the Effect property
                // use.
                _animationController.ApplyEffect(null);
            }
            Logger.Debug(string.Format("Unhighlight Animation '{0}'", MediaName));
        }

        void IHighlightable.AddToFlashManager()
        {
            _flashManager.StartFlashing(this);
        }

        void IHighlightable.RemoveFromFlashManager()
        {
            _flashManager.StopFlashing(this);
        }


        bool IGrayable.IsGrayed
        {
            get;
            set;
        }

        void IGrayable._Gray()
        {
            _animationController.ApplyEffect(GrayEffect);
            Logger.Debug(string.Format("Gray Animation '{0}'", MediaName));
        }

        void IGrayable._Ungray()
        {
            _animationController.ApplyEffect(null);
            Logger.Debug(string.Format("Ungray Animation '{0}'", MediaName));
        }

        #endregion IHighlightable


        public bool AnimationCompleted { get; private set; }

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
            // Before the bitmap exists, only the base width is stored. Once it exists, the
            // controller scale is width over natural width; for example, 300 over a natural 200
            // gives 1.5.
            set
            {
                base.Width = value;

                if (_animationController.IsBitmapInitialized)
                {
                    _animationController.HorizontalScale = value / NaturalWidth;
                }

            }
        }

        public override double Height
        {
            set
            {
                base.Height = value;

                if (_animationController.IsBitmapInitialized)
                {
                    _animationController.VerticalScale = value / NaturalHeight;
                }
            }
        }

        public override SpriteType SpriteType
        {
            get { return SpriteType.Animation; }
        }

        public ISprite HighlightSprite { get; set; }

        /// <summary>
        /// Point filtering keeps pixels hard-edged when scaled, while bilinear filtering smooths
        /// them.
        /// </summary>
        public bool ForcePixelPerfect
        {
            get { return _forcePixelPerfect; }
            set
            {
                _forcePixelPerfect = value;
                if (_forcePixelPerfect)
                {
                    _animationController.SetBitmapFilterMode(FilterMode.Point);
                }
                else
                {
                    _animationController.SetBitmapFilterMode(FilterMode.Bilinear);
                }
            }
        }

        //Animation Properties
        public double FrameRate { get; set; }
        public int CurrentFrame { get; private set; }
        public int LastFrame { get; set; }
        public double SpeedRatio { get; set; }
        public bool PlaySequenceForward { get; set; }
        public bool Loop { get; set; }
        public bool PlayHasBeenCalled { get; set; }

        public int TotalFrames { get; set; }

        /// <summary>
        /// Alias of FrameRate; Duration and CalculateMillisecsPerFrame read the same value.
        /// </summary>
        public double FPS
        {
            get { return FrameRate; }
            set { FrameRate = value; }
        }

        public override double Opacity
        {
            set
            {
                base.Opacity = value;
                // Keeps the current RGB and turns the 0 to 1 opacity into an alpha byte; for
                // example, 0.5 becomes (int)127.5 = 127.
                var color = new Color(_color.R, _color.G, _color.B, (int)(value * 255));
                SetColor(color);
            }
        }

        public int Duration
        {
            // Length of the whole sequence in milliseconds at the file's rate, ignoring
            // SpeedRatio: 48 frames at 24 FPS give 2000.
            get { return Convert.ToInt32(TotalFrames / FPS * 1000); }
        }

        #endregion

        /// <summary>
        /// Once the media element is loaded from the MediaElementLoader, setup the animation
        /// to be played.
        /// </summary>
        /// <param name="sender">The MediaElementLoader.</param>
        /// <param name="e">AnimationElement.</param>
        protected virtual void LoadCompleted(object sender, Interface.Event.MediaLoadCompletedEventArgs e)
        {
            // The order matters. Frame data comes first so TotalFrames and CurrentFrame are set,
            // then the texture, which draws the current frame, then the optional audio, and last
            // the size, which needs the bitmap.
            var animationElement = (AnimationElement)e.MediaElement;
            SetUpAnimationFromJson(animationElement.JsonText);
            InitializeTexture(animationElement.Texture);
            if (animationElement.AudioClip != null)
            {
                InitializeAudioClip(animationElement.AudioClip);
            }
            InitializeAnim();
        }

        /// <summary>
        /// Perform some final initiailization of the ImageController that was created
        /// by the base class.
        /// </summary>
        protected void InitializeAnim()
        {
            // Zero means the record gave no size, so the natural size comes from the controller's
            // bitmap; setting Width and Height to it afterwards gives a scale of 1.
            if (_naturalWidth == 0)
            {
                _naturalWidth = Convert.ToInt32(_animationController.ActualWidth);
                Width = _naturalWidth;
                _naturalHeight = Convert.ToInt32(_animationController.ActualHeight);
                Height = _naturalHeight;
            }
        }

        /// <summary>
        /// Using the given JSON, extract the frame data from it.
        /// </summary>
        /// <param name="jsonText">JSON from Aviary.</param>
        private void SetUpAnimationFromJson(string jsonText)
        {
            _animationController.InitializeAnimationInfo(jsonText);
            
            FrameRate = _animationController.FrameRate;
            TotalFrames = _animationController.TotalFrames;
            // Resets the play range to the full sequence, ending at the last index: 30 frames give
            // LastFrame 29.
            LastFrame = TotalFrames - 1;
            CurrentFrame = 0;
        }

        public override void SetColor(Color color)
        {
            base.SetColor(color);
            _animationController.SetColor(color);
        }

        /// <summary>
        /// Take the aviary texture and place it into the ImageController
        /// </summary>
        /// <param name="texture">The texture to extract the animation from.</param>
        private void InitializeTexture(ITexture2D texture)
        {
            // The animation is marked ready only after the bitmap and animation are initialized,
            // and the current frame is then drawn so it appears as soon as loading ends.
            _animationController.InitializeBitmap(texture, true);
            UpdateTransform();
            
            _animationController.InitializeAnimation();
            _animationReady = true;
            RenderFrame(CurrentFrame);
        }
        
        /// <summary>
        /// Sets the animation only audio clip. 
        /// </summary>
        /// <param name="audioClip">The audio clip.</param>
        private void InitializeAudioClip(IAudioClip audioClip)
        {
            _animationController.InitializeAnimationAudio(audioClip);
        }

        public void _StartAnimating()
        {
            // Recomputes the period here because FrameRate is known only after loading, and
            // SpeedRatio may have changed since construction.
            CalculateMillisecsPerFrame();
            IsInternalPlaying = true;
        }

        private void CalculateMillisecsPerFrame()
        {
            // A zero rate or speed gives Int32.MaxValue, so the gathered time never reaches a
            // period and the frame stays put. For example, 24 FPS at speed 1 gives (int)(1000 /
            // 24) = 41 ms, and at speed 2 it gives 20 ms.
            if (SpeedRatio != 0 && FrameRate != 0)
            {
                _millisecsPerFrame = (int) (1000.0/(FrameRate*SpeedRatio));
            }
            else
            {
                _millisecsPerFrame = Int32.MaxValue;
            }
        }

        private void FrameChange()
        {
            if (IsInternalPlaying && !IsPaused)
            {
                // Counts whole periods elapsed, so a long tick can skip frames: 100 ms at 41 ms
                // per frame moves 2 frames.
                var frameOffset = _timeSinceLastFrameStart/_millisecsPerFrame;
                var oldCurrentFrame = CurrentFrame;

                if (PlaySequenceForward)
                {
                    CurrentFrame += frameOffset;
                    // Reaching LastFrame does not complete the animation; completion comes when a
                    // step passes it, so the last frame stays on screen for a full period first.
                    if (CurrentFrame > LastFrame && !Loop)
                    {
                        CurrentFrame = LastFrame;
                        CleanUpAfterAnimationPlays();
                    }
                    // Looping wraps over the whole sequence rather than the Play range: with 10
                    // frames, frame 8 plus 3 becomes 11 % 10 = 1.
                    if (Loop && CurrentFrame > LastFrame)
                    {
                        CurrentFrame = CurrentFrame%TotalFrames;
                    }
                }
                else
                {
                    CurrentFrame -= frameOffset;
                    if (CurrentFrame < 0 && !Loop)
                    {
                        CurrentFrame = 0;
                        CleanUpAfterAnimationPlays();
                    }
                    if (Loop && CurrentFrame < 0)
                    {
                        // Adding TotalFrames before the second modulo turns C#'s negative
                        // remainder into a valid index: with 10 frames, -2 becomes ((-2 % 10) +
                        // 10) % 10 = 8.
                        CurrentFrame = ((CurrentFrame%TotalFrames) + TotalFrames)%TotalFrames;
                    }
                }

                // Rendering only when the frame changes keeps the frame's audio from being
                // triggered again for the same frame.
                if (oldCurrentFrame != CurrentFrame)
                {
                    RenderFrame(CurrentFrame);
                }
            }
        }

        /// <summary>
        /// Fires the Completed event and notifies the pausable that it is complete.
        /// </summary>
        private void CleanUpAfterAnimationPlays()
        {
            // In this order, it stops frame advance, marks completion, raises Completed, and then
            // reports completion to the pausable extensions.
            _awaitPlayOnCurrentFrame = false;
            IsInternalPlaying = false;
            AnimationCompleted = true;
            FireCompleted();
            PausableExtensions.Completed(this);
        }

        private void RenderFrame(int frameNum)
        {
            if (frameNum != _lastFrameRendered && _animationReady)
            {
                // Captured before Update, so a seek while stopped or paused draws the frame
                // silently.
                var shouldAudioPlay = IsInternalPlaying && !IsPaused;

                // Stores the frame the controller reports as drawn, which later calls compare
                // against. The remainder step below keeps, for example, 18 of 100 ms at 41 ms per
                // frame.
                _lastFrameRendered = _animationController.Update(frameNum);
                
                if (shouldAudioPlay)
                {
                    _animationController.PlayAudio(CurrentFrame);
                }
                
                //This is here so that slow framerates and short animations will not skip validation frames
                _timeSinceLastFrameStart = _timeSinceLastFrameStart%_millisecsPerFrame;
            }
        }

        public void FireCompleted()
        {
            Completed(this, new EventArgs());
        }

        protected void FireStarted()
        {
            Started(this, new EventArgs());
        }
        
        /// <summary>
        /// A frame of -1 means use the default, and the defaults swap with direction: Play(false)
        /// on 10 frames runs from 9 down to 0. An explicit end frame becomes LastFrame, the
        /// stopping point FrameChange checks.
        /// </summary>
        public AnimationWaitEvent Play(bool playForward = true, int startFrame = -1, int endFrame = -1)
        {
            Logger.Debug(string.Format("Playing animation: '{0}'", MediaName));
            var animationStart = 0;
            var animationEnd = TotalFrames - 1;

            var defaultFirstFrame = playForward ? animationStart : animationEnd;
            var defaultLastFrame = playForward ? animationEnd : animationStart;

            if (startFrame == -1)
            {
                // After a Seek that asked to wait for play, playback starts where the seek left
                // the animation.
                startFrame = _awaitPlayOnCurrentFrame ? CurrentFrame : defaultFirstFrame;
            }

            LastFrame = endFrame == -1 ? defaultLastFrame : endFrame;

            CurrentFrame = startFrame;
            _animationController.PlayAudio(CurrentFrame);
            PlaySequenceForward = playForward;

            // A start already beyond the end in the play direction completes at once, firing
            // Completed without starting the pausable.
            if ((playForward && CurrentFrame > LastFrame)
                || (!playForward && CurrentFrame < LastFrame))
            {
                CleanUpAfterAnimationPlays();
            }
            else
            {
                AnimationCompleted = false;
                // Clearing the accumulator gives the start frame a full period before the first
                // step.
                _timeSinceLastFrameStart = 0;

                ((IPausable)this)._internal_Start();
            }

            return new AnimationWaitEvent(this); 
        }

        public void Seek(System.TimeSpan offset)
        {
            var seconds = offset.TotalSeconds;
            // Truncates to a whole frame: 1.5 s at 24 FPS is frame 36.
            var frames = seconds * FrameRate;
            Seek((int)frames);
        }

        public void Seek(int frameNumber, bool awaitPlayOnFrame = true)
        {
            _awaitPlayOnCurrentFrame = awaitPlayOnFrame;
            // Clamps to the range 0 to TotalFrames - 1, so seeking past the end shows the last
            // frame.
            if(frameNumber >= TotalFrames)
            {
                frameNumber = TotalFrames - 1;
            }
            if(frameNumber < 0)
            {
                frameNumber = 0;
            }
            CurrentFrame = frameNumber;
            RenderFrame(CurrentFrame);
            // Reset after rendering so the next step counts from the seek, overriding the
            // remainder that RenderFrame kept.
            _timeSinceLastFrameStart = 0;
        }

        public void Rewind()
        {
            Seek(0);
        }

        public void Draw(int deltaTimeMs)
        {
            // Time accumulates only while the animation is ready, internally playing and unpaused,
            // so paused time never counts toward the next frame.
            if (_animationReady && IsInternalPlaying && !IsPaused)
            {
                _timeSinceLastFrameStart += deltaTimeMs;
                if (_timeSinceLastFrameStart >= _millisecsPerFrame)
                {
                    FrameChange();
                }
            }
        }

        public void Interrupt()
        {
            // Seeking to TotalFrames clamps to the last frame and clears the wait-for-play flag;
            // completion then still raises Completed for listeners.
            this.Stop();
            Seek(TotalFrames, false);
            CleanUpAfterAnimationPlays();
        }

        public IEffect Effect
        {
            get { return _effect; }
            set
            {
                _effect = value;
                _animationController.ApplyEffect(_effect);
            }
        }

        #region IPausable

        public bool IsPaused
        {
            // Any positive pause count means paused.
            get { return ((IPausable)this).PauseCount > 0; }
        }

        public bool IsPlaying
        {
            // Reflects the pausable's start state, whereas IsInternalPlaying is the flag that
            // actually lets Draw advance frames.
            get { return ((IPausable)this).HasStartBeenCalled && !((IPausable)this).IsPaused; }
        }

        public bool IsInternalPlaying { get; private set; }

        public void OnStart()
        {
            // Raises Started before frame advance begins.
            FireStarted();
            this.StartAnimating();
        }

        public void OnStop()
        {
            // Returns to frame 0 and draws it without audio, because IsInternalPlaying is already
            // false when RenderFrame runs.
            _awaitPlayOnCurrentFrame = false;
            IsInternalPlaying = false;
            CurrentFrame = 0;
            RenderFrame(CurrentFrame);
        }

        public void OnPause() { }

        public void OnResume() { }


        public IEffect HighlightEffect
        {
            get;
            set;
        }

        public bool IsHighlighted
        {
            get { return ((IHighlightable)this).IsHighlighted; }
        }

        public bool IsFlashing
        {
            get { return ((IHighlightable)this).IsFlashing; }
        }

        #endregion

        #region IGrayable

        public IEffect GrayEffect
        {
            get;
            set;
        }

        public bool IsGrayed
        {
            get
            {
                return ((IGrayable)this).IsGrayed;
            }
        }


        #endregion //IGrayable

        protected override void Dispose(bool disposing)
        {
            // Visual states are undone only on an explicit dispose, and the flag makes repeated
            // calls do nothing.
            if (!_disposed)
            {
                if (disposing)
                {
                    if (IsFlashing)
                    {
                        this.StopFlashing();
                    }
                    if (IsHighlighted)
                    {
                        this.Unhighlight();
                    }
                    if (IsGrayed)
                    {
                        this.Ungray();
                    }
                }
                _disposed = true;

                // allows downloadable sprite to redownload the object
                if (MediaElementLoader != null)
                {
                    MediaElementLoader.MarkForRedownload();
                }
                base.Dispose(disposing);
            }
        }

        ILogger IAnimation.Logger
        {
            get { return Logger; }
        }
    }
}
