/*
 * Tracks one yak animation step so an event sequence can wait on it. The step is finished only
 * when the animation sits at its target point and the audio manager reports finished.
 */
using ValneRex.Sprites;
using QuaviTix;
using ValneRex.Event;
using ValneRex.Framework;

namespace SelvoVel.YakkityYak
{
    public class YakMoveWaitEvent : WaitEvent
    {
        private readonly IAnimation _animation;
        private readonly Point _destination;
        private readonly IAudioManager _audioManager;

        public bool Interrupted { get; set; }

        public YakMoveWaitEvent(IAnimation animation, Point destination, IAudioManager manager)
        {
            _animation = animation;
            _destination = destination;
            _audioManager = manager;
        }

        public override bool IsFinished
        {
            // Interrupting skips only the still-playing check; position and audio must still match
            // before the step counts as done.
            get { return _animation.Location == _destination && _audioManager.IsFinished && (Interrupted || !_animation.IsPlaying); }
        }

        public override void Interrupt()
        {
            _animation.Stop();
            Interrupted = true;
        }
    }
}
