/*
 * Waits on a pointer until it is disposed, interrupted or no longer playing. Reading IsFinished
 * has a side effect: each read that returns true calls the pointer's Completed. Repeated checks
 * therefore call it repeatedly.
 */
using ValneRex.Framework;
using ValneRex.Sprites;

namespace ValneRex.Event
{
    public class PointerWaitEvent : WaitEvent
    {
        private readonly IPointer _pointer;

        public bool Interrupted { get; set; }

        public PointerWaitEvent(IPointer pointer)
        {
            _pointer = pointer;
        }

        public override bool IsFinished
        {
            get
            {
                var isFinished = _pointer.IsDisposed || Interrupted || !_pointer.IsPlaying;
                if (isFinished)
                {
                    _pointer.Completed();
                }

                return isFinished;
            }
        }

        public override void Interrupt()
        {
            // A pointer that is not playing is left alone. IsFinished already reports true for it
            // through !IsPlaying.
            if (!_pointer.IsPlaying) return;

            _pointer.Stop();

            Interrupted = true;
        }
    }
}
