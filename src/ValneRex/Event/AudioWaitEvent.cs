using SelvoVel;

namespace ValneRex.Event
{
    /// <summary>
    /// WaitEvent that uses a custom IAudioManager to determine if it is finished playing audio.
    /// </summary>
    public class AudioWaitEvent : WaitEvent
    {
        private readonly IAudioManager _audioManager;

        /// <summary>
        /// AudioManager used to manage how the audio is played.
        /// </summary>
        /// <param name="audioManager">Manages audio calls.</param>
        public AudioWaitEvent(IAudioManager audioManager)
        {
            _audioManager = audioManager;
        }

        /// <summary>
        /// Returns true when the audio manager has completed all calls made to it.
        /// IsFinished states if the audio is done or not.
        /// </summary>
        public override bool IsFinished
        {
            get
            {
                return _audioManager.IsFinished;
            }
        }

        /// <summary>
        /// Interrupting the wait interrupts the audio itself through the manager.
        /// </summary>
        public override void Interrupt()
        {
            _audioManager.InterruptAudio();
        }

        
    }
}
