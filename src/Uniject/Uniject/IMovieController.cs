using ValneRex.Primitives;

namespace Uniject
{
    /// <summary>
    /// Plays one movie on a plane.
    /// </summary>
    public interface IMovieController : ISpriteController
    {
        /// <summary>
        /// True once the movie has played to its end.
        /// </summary>
        bool IsFinished { get; }

        /// <summary>
        /// Length of the movie in seconds.
        /// </summary>
        float Duration { get; }

        /// <summary>
        /// The movie to play, and the address it came from for players that stream it.
        /// </summary>
        void Initialize(IMovieTexture movie, string url);

        void Resize(int width, int height);

        void Play();

        void Stop();

        void Pause();

        void Resume();
    }
}
