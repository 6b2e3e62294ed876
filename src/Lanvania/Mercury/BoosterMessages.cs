using UnityEngine;
using Zenject;

namespace Lanvania.Mercury
{
    /// <summary>
    /// Spoken messages about the reward game's time. Each plays on the "BoosterMessages" audio
    /// source while the other sounds are ducked.
    /// </summary>
    public class BoosterMessages : MonoBehaviour
    {
        [Inject("BoosterMessages")]
        private AudioSource _audioSource = null;
        [Inject]
        private IDuckingManager _duckingManager = null;

        public AudioClip TimeToGoAudioClip;
        public AudioClip ClickLetsGoAudioClip;

        public void TimeToGo()
        {
            Play(TimeToGoAudioClip);
        }

        public void ClickLetsGo()
        {
            Play(ClickLetsGoAudioClip);
        }

        /// <summary>
        /// A clip left unset plays nothing.
        /// </summary>
        protected void Play(AudioClip clip)
        {
            if (clip == null)
                return;

            _audioSource.clip = clip;
            _audioSource.Play();
            _duckingManager.DuckingOn(_audioSource, clip.length);
        }
    }
}
