/*
 * A wait event that finishes when every one of its tweens has completed, or once it is
 * interrupted. Interrupt forwards to each tween, which stops it and lets subclasses report their
 * end values, then marks the event finished whatever the tweens' state.
 */
using System.Collections.Generic;
using System.Linq;

namespace SelvoVel
{
    using Interface.Event;

    public class PausableTweenWaitEvent : WaitEvent
    {
        private readonly List<PausableTween> _pausableTweens;

        private bool _interrupted;

        public PausableTweenWaitEvent(PausableTween pausableTween)
        {
            _pausableTweens = new List<PausableTween> { pausableTween };
            _interrupted = false;
        }

        public PausableTweenWaitEvent(IEnumerable<PausableTween> pausableTween)
        {
            _pausableTweens = new List<PausableTween>(pausableTween);
            _interrupted = false;
        }

        /// <summary>
        /// With an empty tween list this is true, so the event counts as finished at once.
        /// </summary>
        private bool Completed => _pausableTweens.All(tween => tween.IsCompleted);

        public override bool IsFinished => _interrupted || Completed;

        public override void Interrupt()
        {
            _pausableTweens.ForEach(tween => tween.Interrupt());
            _interrupted = true;
        }
    }
}
