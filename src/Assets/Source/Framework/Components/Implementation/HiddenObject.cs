/*
 * Wraps a sprite that stays hidden until something reveals it. Presses on the sprite are forwarded
 * as this object's own ObjectPressed event, and a sound can play on reveal. Event wiring waits
 * until IsEnabled is first set, which calls CheckEvents once. Setting IsHidden runs the reveal or
 * unreveal hook only when the value changes while the sprite is enabled. IsPlaying follows the
 * audio's Started and Stopped events, so RevealObject does not start the sound again while it is
 * still playing.
 */
using System;
using SelvoVel;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex.Components.HiddenObjectsComponent;
using ValneRex.Manager;
using ValneRex.Sprites;

namespace Assets.Source.Framework.Components.Implementation
{
    public class HiddenObject : IDisposable, IHiddenObject
    {
        private bool _isHidden;
        /// <summary>
        /// Set once by CheckEvents so InitEvents subscribes at most once; without it every
        /// IsEnabled set would add duplicate handlers to the sprite and audio.
        /// </summary>
        private bool _eventInit;
        /// <summary>
        /// When null, BoundingBox falls back to the sprite's current ScreenRect.
        /// </summary>
        private readonly Rect? _detectionBox;
        private readonly IAudioManager _audioManager;

        public HiddenObject(IAudioManager audioManager, ISprite hiddenSprite, Rect? detectionBox = null, IAudio objectAudio = null)
        {
            if (hiddenSprite == null)
            {
                throw new ArgumentNullException("hiddenSprite");
            }

            // Audio without a manager is refused because RevealObject plays ObjectAudio through
            // _audioManager; a manager without audio is allowed.
            if (audioManager == null && objectAudio != null)
            {
                throw new ArgumentNullException("audioManager", "audioManager must be provided if objectAudio is not null");
            }

            _isHidden = true;
            ObjectSprite = hiddenSprite;
            _detectionBox = detectionBox;
            _eventInit = false;
            ObjectAudio = objectAudio;
            _audioManager = audioManager;
            IsPlaying = false;
        }

        #region events

        private event EventHandler<PressEventArgs> _objectPressed;
        public virtual event EventHandler<PressEventArgs> ObjectPressed
        {
            add
            {
                _objectPressed += value;
            }
            remove
            {
                if (_objectPressed != null)
                    _objectPressed -= value;
            }
        }

        #endregion

        public ISprite ObjectSprite { get; private set; }
        public virtual string ObjectText { get { return string.Empty; } }

        public Rect BoundingBox
        {
            get { return _detectionBox ?? ObjectSprite.ScreenRect; }
        }

        public bool IsHidden
        {
            get { return _isHidden; }
            set
            {
                // Setting the same value again returns early, so the hooks fire only on a change:
                // setting false twice plays the sound once.
                if (_isHidden == value)
                {
                    return;
                }

                _isHidden = value;

                // The new state is stored even while disabled, but no hook runs, and enabling
                // later does not replay it.
                if (!IsEnabled)
                {
                    return;
                }

                if (_isHidden)
                {
                    UnrevealObject();
                }
                else
                {
                    RevealObject();
                }
            }
        }

        public virtual bool IsEnabled
        {
            get { return ObjectSprite.IsEnabled; }
            set
            {
                // Events are wired on the first set, whether it enables or disables the sprite.
                CheckEvents();

                if (value)
                {
                    ObjectSprite.Enable();
                }
                else
                {
                    ObjectSprite.Disable();
                }
            }
        }

        public IAudio ObjectAudio { get; private set; }
        public bool IsPlaying { get; private set; }

        protected void CheckEvents()
        {
            if (_eventInit) return;

            _eventInit = true;
            InitEvents();
        }

        /// <summary>
        /// Subclasses can extend the wiring; the base hooks the sprite press and, when audio
        /// exists, its Started and Stopped events.
        /// </summary>
        protected virtual void InitEvents()
        {
            ObjectSprite.Pressed += ObjectSpriteOnPressed;
            if (ObjectAudio != null)
            {
                ObjectAudio.Stopped += ObjectAudioOnStopped;
                ObjectAudio.Started += ObjectAudioOnStarted;
            }
        }

        protected void ObjectSpriteOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            _objectPressed.RaiseEvent(this, pressEventArgs);
        }

        protected virtual void RevealObject()
        {
            // Playback is skipped while IsPlaying says an earlier play is still running.
            if (ObjectAudio != null && !IsPlaying)
            {
                _audioManager.Play(ObjectAudio,false);
            }
        }

        protected virtual void UnrevealObject() { }

        public virtual void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Passing false detaches the press handler but leaves the sprite to its owner; the audio
        /// is detached from Stopped and disposed in both cases.
        /// </summary>
        public void Dispose(bool disposeSprite)
        {
            ObjectSprite.Pressed -= ObjectSpriteOnPressed;

            if (disposeSprite)
                ObjectSprite.SafeDispose();

            if(ObjectAudio != null)
                ObjectAudio.Stopped -= ObjectAudioOnStopped;
            
            ObjectAudio.SafeDispose();
        }

        private void ObjectAudioOnStopped(object sender, AudioEventArgs audioEventArgs)
        {

            // Cleared here so the next reveal can play the sound again.
            IsPlaying = false;
        }


        private void ObjectAudioOnStarted(object sender, AudioEventArgs audioEventArgs)
        {
            IsPlaying = true;
        }
    }
}
