/*
 * Waits on an animation. The wait finishes when the animation is disposed, or when it has
 * completed without looping. Interrupt passes straight through to the animation's own Interrupt.
 */
using ValneRex.Sprites;

namespace ValneRex.Event
{
    public class AnimationWaitEvent : WaitEvent
    {
        protected IAnimation Animation;

        public AnimationWaitEvent(IAnimation animation)
        {
            Animation = animation;
        }

        public override bool IsFinished
        {
            get
            {
                if (Animation.IsDisposed) return true;
                // A looping animation never finishes this wait unless it is disposed. The debug
                // line is logged on each check that returns true here.
                if (Animation.AnimationCompleted && !Animation.Loop)
                {
                    Animation.Logger.Debug(string.Format("Finished playing animation: '{0}'", Animation.MediaName));
                    return true;
                }
                return false;
            }
        }

        public override void Interrupt()
        {
            Animation.Interrupt();
        }
    }
}
