// Stand-in for Unity 5's UnityEngine.AudioSource: plays a clip silently; isPlaying stays true for the clip's length (unscaled frame time) unless it loops.
namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        private bool _playing;
        private bool _paused;

        /// <summary>
        /// Unscaled time at which the clip would have started from its beginning.
        /// </summary>
        private float _startTime;

        private float _pausedTime;

        public AudioClip clip { get; set; }

        public float volume { get; set; } = 1f;

        public bool loop { get; set; }

        private float Elapsed
        {
            get { return _paused ? _pausedTime : Time.unscaledTime - _startTime; }
        }

        public bool isPlaying
        {
            get { return _playing && !_paused && clip != null && (loop || Elapsed < clip.length); }
        }

        /// <summary>
        /// The playing position in seconds.
        /// </summary>
        public float time
        {
            get
            {
                if (!_playing || clip == null)
                {
                    return 0f;
                }
                var elapsed = Elapsed;
                return loop && clip.length > 0f ? elapsed % clip.length : Mathf.Min(elapsed, clip.length);
            }
            set
            {
                _pausedTime = value;
                _startTime = Time.unscaledTime - value;
            }
        }

        public void Play()
        {
            _playing = true;
            _paused = false;
            time = 0f;
        }

        public void Pause()
        {
            if (isPlaying)
            {
                _pausedTime = Elapsed;
                _paused = true;
            }
        }

        public void UnPause()
        {
            if (_paused)
            {
                _paused = false;
                time = _pausedTime;
            }
        }

        public void Stop()
        {
            _playing = false;
            _paused = false;
        }

        /// <summary>
        /// Plays the clip over the current one; nothing is heard, and isPlaying is not changed.
        /// </summary>
        public void PlayOneShot(AudioClip clip)
        {
        }
    }
}
