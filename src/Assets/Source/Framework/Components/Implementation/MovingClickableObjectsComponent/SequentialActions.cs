/*
 * Carries out single steps on the moving clickable object held in OnObject. OnObject must be set
 * before any step runs, because every method reads it. Each step ends by raising OnCompleted once,
 * so a caller can wait on that one event whatever the step is. Steps that wait on playback attach
 * a handler that removes itself before raising, so a later play of the same animation, sequence or
 * clip does not raise it again for a finished step. A missing animation or audio number is logged,
 * and the step still completes.
 */
using System;
using QuaviTix.Extensions;
using ValneRex.Components.MovingClickableObjectsComponent;
using ValneRex.Event;
using ValneRex.Framework;
using ValneRex.Media;
using ValneRex.Sprites;

namespace Assets.Source.Framework.Components.Implementation.MovingClickableObjectsComponent
{
    /// <summary>
    /// The steps a SequentialActionManager runs on OnObject. A step that shows, hides, grays,
    /// highlights or toggles the hit box is done at once and raises OnCompleted before it returns;
    /// playing an animation, audio or a sound effect raises OnCompleted when the play ends. A part
    /// the object does not have is skipped.
    /// </summary>
    public class SequentialActions : ISequentialActions
    {
        #region Private Fields
        private readonly ILogger _logger;
        #endregion

        #region Constructors
        public SequentialActions(ILogger logger)
        {
            _logger = logger;
        }
        #endregion

        #region ISequentialActions Implementation
        /// <summary>
        /// The shared target of every step; changing it between steps points the next step at
        /// another object.
        /// </summary>
        public IMovingClickableObject OnObject { get; set; }

        public event EventHandler<EventArgs> OnCompleted;

        public void HideBackgroundGraphic()
        {
            if (OnObject.BackgroundGraphic != null)
            {
                OnObject.BackgroundGraphic.Visible = false;
            }
            RaiseOnCompleted();
        }

        public void HideAnimation()
        {
            if (OnObject.Animation != null)
            {
                OnObject.Animation.Visible = false;
            }
            RaiseOnCompleted();
        }

        public void HideForegroundSprite()
        {
            if (OnObject.ForegroundSprite != null)
            {
                OnObject.ForegroundSprite.Visible = false;
            }
            RaiseOnCompleted();
        }

        public void ShowBackgroundGraphic()
        {
            if (OnObject.BackgroundGraphic != null)
            {
                OnObject.BackgroundGraphic.Visible = true;
            }
            RaiseOnCompleted();
        }

        public void ShowAnimation()
        {
            if (OnObject.Animation != null)
            {
                OnObject.Animation.Visible = true;
            }
            RaiseOnCompleted();
        }

        public void ShowForegroundSprite()
        {
            if (OnObject.ForegroundSprite != null)
            {
                OnObject.ForegroundSprite.Visible = true;
            }
            RaiseOnCompleted();
        }

        /// <summary>
        /// Shows the animation and plays it once; OnCompleted is raised by its Completed event.
        /// </summary>
        public void PlayAnimation()
        {
            var animation = OnObject.Animation;
            if (animation == null)
            {
                _logger.ErrorFormat("Object {0} has no animation to play.", OnObject.ObjectId);
                // The step still completes, so whoever waits on OnCompleted is not left waiting on
                // a step that cannot run.
                RaiseOnCompleted();
                return;
            }

            // Declared before it is assigned so the lambda can refer to itself when unsubscribing.
            EventHandler completed = null;
            completed = (sender, args) =>
            {
                animation.Completed -= completed;
                RaiseOnCompleted();
            };
            // Attached before Play, so a Completed raised during Play itself is still caught.
            animation.Completed += completed;
            animation.Visible = true;
            animation.Play();
        }

        public void GrayBackgroundGraphic()
        {
            if (OnObject.BackgroundGraphic != null)
            {
                OnObject.BackgroundGraphic.Gray();
            }
            RaiseOnCompleted();
        }

        public void UngrayBackgroundGraphic()
        {
            if (OnObject.BackgroundGraphic != null)
            {
                OnObject.BackgroundGraphic.Ungray();
            }
            RaiseOnCompleted();
        }

        public void GrayForegroundSprite()
        {
            var grayable = OnObject.ForegroundSprite as IGrayable;
            if (grayable != null)
            {
                grayable.Gray();
            }
            RaiseOnCompleted();
        }

        public void UngrayForegroundSprite()
        {
            var grayable = OnObject.ForegroundSprite as IGrayable;
            if (grayable != null)
            {
                grayable.Ungray();
            }
            RaiseOnCompleted();
        }

        public void HighlightForegroundSprite()
        {
            var highlightable = OnObject.ForegroundSprite as IHighlightable;
            if (highlightable != null)
            {
                highlightable.Highlight();
            }
            RaiseOnCompleted();
        }

        public void UnhighlightForegroundSprite()
        {
            var highlightable = OnObject.ForegroundSprite as IHighlightable;
            if (highlightable != null)
            {
                highlightable.Unhighlight();
            }
            RaiseOnCompleted();
        }

        public void EnableHitBox()
        {
            // Unlike the other parts, HitBox is used without a null check, so the object is
            // expected to have one.
            OnObject.HitBox.Enable();
            RaiseOnCompleted();
        }

        public void DisableHitBox()
        {
            OnObject.HitBox.Disable();
            RaiseOnCompleted();
        }

        /// <summary>
        /// audioNumber counts the object's audio sequences from 1 (1 is the correct-click feedback,
        /// 2 the incorrect one). OnCompleted is raised when the sequence stops.
        /// </summary>
        public void PlayAudio(int audioNumber)
        {
            var audioSequence = GetAudioSequence(audioNumber);
            if (audioSequence == null)
            {
                RaiseOnCompleted();
                return;
            }

            // Uses the same self-removing pattern as PlayAnimation, here on the sequence's Stopped
            // event.
            AudioSequenceEventHandler stopped = null;
            stopped = (sender, args) =>
            {
                audioSequence.Stopped -= stopped;
                RaiseOnCompleted();
            };
            // Subscribed before playing, so a sequence that stops at once still completes the
            // step.
            audioSequence.Stopped += stopped;
            OnObject.AudioManager.Play(audioSequence);
        }

        /// <summary>
        /// Plays the first clip of the numbered audio sequence (counted from 1) as a sound effect.
        /// OnCompleted is raised when the clip stops.
        /// </summary>
        public void PlaySfx(int audioNumber)
        {
            var audioSequence = GetAudioSequence(audioNumber);
            // A sequence with no clips has nothing to play, so the step completes at once.
            if (audioSequence == null || audioSequence.Audios.Count == 0)
            {
                RaiseOnCompleted();
                return;
            }

            var audio = audioSequence.Audios[0];
            // Listens on the clip rather than the sequence, since only this clip is handed to
            // PlaySfx.
            AudioEventHandler stopped = null;
            stopped = (sender, args) =>
            {
                audio.Stopped -= stopped;
                RaiseOnCompleted();
            };
            audio.Stopped += stopped;
            OnObject.AudioManager.PlaySfx(audio);
        }

        public void DisposeObject()
        {
            // OnObject still refers to the disposed object afterwards; it is not cleared.
            OnObject.Dispose();
            RaiseOnCompleted();
        }
        #endregion

        #region Private Methods
        private AudioSequence GetAudioSequence(int audioNumber)
        {
            var audioSequences = OnObject.AudioSequences;
            // audioNumber is 1-based. With two sequences, 1 maps to index 0 and 2 to index 1,
            // while 0 or 3 is logged and gives null. A null list is treated the same way.
            if (audioSequences == null || audioNumber < 1 || audioNumber > audioSequences.Count)
            {
                _logger.ErrorFormat("Object {0} has no audio sequence number {1}.", OnObject.ObjectId, audioNumber);
                return null;
            }
            return audioSequences[audioNumber - 1];
        }

        private void RaiseOnCompleted()
        {
            // Every step sends this object as the sender, with empty args.
            OnCompleted.RaiseEvent(this, EventArgs.Empty);
        }
        #endregion
    }
}
