/*
 * Waits until a sound channel's audio source stops playing. Interrupt stops the source, which ends
 * the wait. A source that has not started yet when first checked also counts as finished.
 */
using ValneRex.Primitives;

namespace ValneRex.Event
{
    public class SfxWaitEvent : WaitEvent
    {
        private readonly ISoundChannel _soundAudioChannel;

        public ISoundChannel SoundChannel
        {
            get { return _soundAudioChannel;  }
        }

        public SfxWaitEvent(ISoundChannel soundAudioChannel)
        {
            _soundAudioChannel = soundAudioChannel;
        }

        public override bool IsFinished
        {
            get
            {
                return !_soundAudioChannel.AudioSource.IsPlaying;
            }
        }

        public override void Interrupt()
        {
            _soundAudioChannel.AudioSource.Stop();
        }
    }
}
