/*
 * Waits for microphone authorization, with a time limit taken from the injected clock. The clock
 * starts when the object is constructed. The wait ends once the microphone is authorized or 5000
 * ms have passed. Interrupt does nothing, so only these two conditions end it.
 */
using ValneRex.Primitives;

namespace ValneRex.Event
{
    public class MicrophoneAuthorizationWaitEvent : WaitEvent
    {
        private readonly IMicrophone _microphone;
        private System.DateTime _startTime;
        private IDateTime _dateTime;

        public MicrophoneAuthorizationWaitEvent(IMicrophone microphone, IDateTime dateTime)
        {
            _dateTime = dateTime;
            _startTime = dateTime.Now;
            _microphone = microphone;
        }

        public override bool IsFinished
        {
            get
            {
                if (_microphone.IsAuthorized)
                {
                    return true;
                }

                // Because the timeout runs out whether or not authorization arrived, finishing
                // does not mean the microphone is authorized.
                if ((_dateTime.Now - _startTime).TotalMilliseconds >= 5000)
                {
                    return true;
                }

                return false;
            }
        }

        public override void Interrupt()
        {
        }
    }
}
