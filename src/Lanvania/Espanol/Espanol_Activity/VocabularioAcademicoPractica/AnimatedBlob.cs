/*
 * Drives a sprite character that loops idle animation and plays a correct or incorrect reaction on
 * request, with a matching sound effect for each clip. The four clips are parented to the Base
 * rectangle and share one completion handler. When a clip finishes, NextState picks the next state
 * and PlayNextClip swaps the visible clip, plays its sound and restarts it. PlayCorrect and
 * PlayIncorrect only queue a state, so a reaction begins when the running clip ends. MoveTo moves
 * Base, which carries the clips and the Collider.
 */
using System;
using SelvoVel;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Sprites;

namespace Lanvania.Espanol.Espanol_Activity.VocabularioAcademicoPractica
{
    internal class AnimatedBlob : IDisposable
    {
        /// <summary>
        /// Requested visibility, kept apart from the clips so PlayNextClip can pass it on to each
        /// clip it switches to.
        /// </summary>
        private bool _visible = true;
        private readonly IAudioManager _audioManager;

        private readonly IAnimation _hop;
        private readonly IAnimation _blink;
        private readonly IAnimation _correct;
        private readonly IAnimation _incorrect;

        private readonly IAudio _sfxBounce;
        private readonly IAudio _sfxCorrect;
        private readonly IAudio _sfxIncorrect;

        private IAnimation _currentAnimation;
        private BlobState _currentState;
        /// <summary>
        /// One-shot request read by NextState and cleared after use; None means no request.
        /// </summary>
        private BlobState _nextState;

        private enum BlobState
        {
            None,
            Hop,
            Blink,
            Correct,
            Incorrect
        }

        public bool Visible
        {
            get => _visible;
            // Only the running clip is changed here, and PlayNextClip copies _visible onto each
            // new clip so a hidden blob stays hidden across clip changes.
            set => _visible = ((IVisibleComponent) _currentAnimation).Visible = value;
        }

        #region AudioControl

        public float SfxVolume { get; set; }

        #endregion

        public IRectangleSprite Base { get; private set; }

        public IRectangleSprite Collider { get; private set; }

        public int CurrentFrame => _currentAnimation.CurrentFrame;

        public bool IsMoving { get; private set; }

        public AnimatedBlob(IAudioManager audioManager, IRectangleFactory rectFactory, IAnimation hop,
            IAnimation blink, IAnimation correct, IAnimation incorrect, IAudio bounceSfx, IAudio correctSfx,
            IAudio incorrectSfx)
        {
            _audioManager = audioManager;

            _sfxBounce = bounceSfx;
            _sfxCorrect = correctSfx;
            _sfxIncorrect = incorrectSfx;

            _hop = hop;
            _blink = blink;
            _correct = correct;
            _incorrect = incorrect;

            Base = rectFactory.Create(new Rect(0, 0, _hop.Width, _hop.Height));
            // A 140 by 140 square at the bottom-left of Base, made a child of Base so it moves
            // with it; with a 300-high hop clip it starts at y = 160.
            Collider = rectFactory.Create(new Rect(0, _hop.Height - 140, 140, 140), Base);

            _hop.Location = Point.Origin;
            _blink.Location = Point.Origin;
            _correct.Location = Point.Origin;
            _incorrect.Location = Point.Origin;

            _hop.ChangeParentTo(Base);
            _blink.ChangeParentTo(Base);
            _correct.ChangeParentTo(Base);
            _incorrect.ChangeParentTo(Base);

            _hop.Visible = true;
            _blink.Visible = false;
            _correct.Visible = false;
            _incorrect.Visible = false;

            _hop.Completed += OnClipCompleted;
            _blink.Completed += OnClipCompleted;
            _correct.Completed += OnClipCompleted;
            _incorrect.Completed += OnClipCompleted;
            // IsMoving is set by MoveTo and cleared only by this event.
            Base.MoveCompleted += BaseOnMoveCompleted;

            _currentAnimation = _hop;
            _currentState = BlobState.Hop;

            SfxVolume = 1f;
        }

        private void BaseOnMoveCompleted(object sender, EventArgs eventArgs)
        {
            IsMoving = false;
        }

        /// <summary>
        /// Only the hop clip is current at this point unless a clip has already completed, so
        /// calling this first starts the idle loop that the Completed handlers keep going.
        /// </summary>
        public void Start(int frame = -1)
        {
            _currentAnimation.Play(true, frame);
        }

        public void PlayCorrect()
        {
            // Takes effect when the running clip completes; a later PlayCorrect or PlayIncorrect
            // before then replaces this request.
            _nextState = BlobState.Correct;
        }

        public void PlayIncorrect()
        {
            _nextState = BlobState.Incorrect;
        }


        public WaitEvent MoveTo(Point point, float milliseconds, EaseType easeType)
        {
            // Set before the move starts, so IsMoving is true for the whole tween until
            // MoveCompleted fires.
            IsMoving = true;
            return Base.MoveTo(point, milliseconds, easeType);
        }

        private void OnClipCompleted(object sender, EventArgs eventArgs)
        {
            NextState();
            PlayNextClip();
        }

        private void PlayNextClip()
        {
            ((IVisibleComponent) _currentAnimation).Visible = false;

            // The old clip was hidden just above, and each BlobState except None selects a new
            // clip and plays its sound; the bounce sound is shared by hop and blink.
            switch (_currentState)
            {
                case BlobState.Blink:
                    _currentAnimation = _blink;
                    _audioManager.PlaySfx(_sfxBounce, SfxVolume);
                    break;
                case BlobState.Hop:
                    _currentAnimation = _hop;
                    _audioManager.PlaySfx(_sfxBounce, SfxVolume);
                    break;
                case BlobState.Correct:
                    _currentAnimation = _correct;
                    _audioManager.PlaySfx(_sfxCorrect, SfxVolume);
                    break;
                case BlobState.Incorrect:
                    _currentAnimation = _incorrect;
                    _audioManager.PlaySfx(_sfxIncorrect, SfxVolume);
                    break;
            }

            ((IVisibleComponent) _currentAnimation).Visible = Visible;
            // Clips are reused, so each one is rewound to restart from its first frame instead of
            // resuming where it last ended.
            _currentAnimation.Rewind();
            _currentAnimation.Play();
        }

        private void NextState()
        {
            // A queued request wins; otherwise hop and blink alternate, and any state other than
            // Hop goes back to Hop, e.g. Correct then Hop then Blink then Hop.
            if (_nextState != BlobState.None)
                _currentState = _nextState;
            else
                _currentState = _currentState == BlobState.Hop ? BlobState.Blink : BlobState.Hop;

            // Cleared so a queued reaction plays once and the idle cycle resumes afterwards.
            _nextState = BlobState.None;
        }

        #region Dispose

        public void Dispose()
        {
            // Handlers are removed first so a clip completing during disposal cannot start another
            // clip.
            _hop.Completed -= OnClipCompleted;
            _blink.Completed -= OnClipCompleted;
            _correct.Completed -= OnClipCompleted;
            _incorrect.Completed -= OnClipCompleted;
            Base.MoveCompleted -= BaseOnMoveCompleted;

            _hop.SafeDispose();
            _blink.SafeDispose();
            _correct.SafeDispose();
            _incorrect.SafeDispose();
        }

        #endregion
    }
}
