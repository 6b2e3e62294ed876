/*
 * Plays a Unity movie texture and its sound together. The movie's audio clip is assigned to the
 * game object's audio source when the plugin is built, and every playback call drives both of
 * them. The started and paused flags keep IsFinished from being true for a movie that was stopped,
 * paused or never played.
 */
using ValneRex.Primitives;

namespace Uniject.Impl
{
    /// <summary>
    /// Plays a Unity movie texture, with its sound on an audio source of the game object.
    /// </summary>
    public class UnityNativeMoviePlugin : IMoviePlugin
    {
        private readonly UnityMovieTexture _movieTexture;
        private readonly IAudioSource _audioSource;
        private bool _started;
        private bool _paused;

        public UnityNativeMoviePlugin(GameObjectBase gameObject, IMovieTexture movieTexture)
        {
            _movieTexture = (UnityMovieTexture)movieTexture;
            // The game object must already have an audio source component; the clip is assigned
            // once, here.
            _audioSource = gameObject.Component<IAudioSource>();
            _audioSource.Clip = _movieTexture.AudioClip;
        }

        public float Duration
        {
            get { return _movieTexture.Movie.duration; }
        }

        public bool IsFinished
        {
            // True only after Play, when not paused and the movie has stopped playing by itself.
            // After Stop, _started is false, so a stopped movie does not count as finished.
            get { return _started && !_paused && !_movieTexture.Movie.isPlaying; }
        }

        public void Play()
        {
            _started = true;
            _paused = false;
            _movieTexture.Movie.Play();
            _audioSource.Play();
        }

        public void Stop()
        {
            _started = false;
            _paused = false;
            _movieTexture.Movie.Stop();
            _audioSource.Stop();
        }

        /// <summary>
        /// The sound stops; Resume starts it again with the movie.
        /// </summary>
        public void Pause()
        {
            _paused = true;
            _movieTexture.Movie.Pause();
            _audioSource.Stop();
        }

        public void Resume()
        {
            // Resume does nothing unless Pause was called, so it cannot restart a movie that was
            // stopped or has finished.
            if (!_paused)
            {
                return;
            }

            _paused = false;
            _movieTexture.Movie.Play();
            _audioSource.Play();
        }

        public void Dispose()
        {
            // Disposing stops both the picture and the sound.
            Stop();
        }
    }
}
