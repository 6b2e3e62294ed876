/*
 * Plays a movie on a sprite's plane. Initialize must come first: it puts the movie texture on the
 * plane and gets a plugin from the factory. The playback calls and the finished and duration
 * queries all go to that plugin. Width and height come from the movie texture, and Dispose
 * releases the plugin before the sprite teardown.
 */
using ValneRex.Framework;
using ValneRex.Primitives;
using Uniject.ActivityFramework;

namespace Uniject.Impl
{
    /// <summary>
    /// Shows a movie on a plane of the movie's size and plays it through a movie plugin.
    /// </summary>
    public class UnityMovieController : UnitySpriteController, IMovieController
    {
        private readonly IMoviePluginFactory _moviePluginFactory;
        private IMoviePlugin _moviePlugin;
        private UnityMovieTexture _movieTexture;
        private IMaterial _material;

        public UnityMovieController(GameObjectBase gameObject, IMoviePluginFactory moviePluginFactory, ITweener tween, ILogger logger)
            : base(gameObject, tween, logger)
        {
            _moviePluginFactory = moviePluginFactory;
        }

        public override float ActualWidth
        {
            // Reads 0 until Initialize has set the texture.
            get { return _movieTexture == null ? 0 : _movieTexture.Width; }
        }

        public override float ActualHeight
        {
            get { return _movieTexture == null ? 0 : _movieTexture.Height; }
        }

        public bool IsFinished
        {
            // False before Initialize, so a movie that was never set up never counts as finished.
            get { return _moviePlugin != null && _moviePlugin.IsFinished; }
        }

        public float Duration
        {
            get { return _moviePlugin == null ? 0 : _moviePlugin.Duration; }
        }

        public void Initialize(IMovieTexture movie, string url)
        {
            // The movie must be a UnityMovieTexture; any other IMovieTexture makes the cast throw.
            _movieTexture = (UnityMovieTexture)movie;
            GameObject.GetUtilities().ApplyTexture(_movieTexture, out _material);
            _moviePlugin = _moviePluginFactory.Create(GameObject, movie, url, null);
        }

        public void Resize(int width, int height)
        {
            GameObject.GetUtilities().ResizePlane(width, height);
        }

        /// <summary>
        /// Play, Stop, Pause and Resume need Initialize to have run first, because the plugin is
        /// null until then.
        /// </summary>
        public void Play()
        {
            _moviePlugin.Play();
        }

        public void Stop()
        {
            _moviePlugin.Stop();
        }

        public void Pause()
        {
            _moviePlugin.Pause();
        }

        public void Resume()
        {
            _moviePlugin.Resume();
        }

        public override void Dispose()
        {
            if (_moviePlugin != null)
            {
                _moviePlugin.Dispose();
                // Clearing the reference means a second Dispose does not dispose the plugin again.
                _moviePlugin = null;
            }

            base.Dispose();
        }
    }
}
