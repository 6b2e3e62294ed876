using System;

namespace Uniject
{
    /// <summary>
    /// Plays one movie, with its sound, on a game object.
    /// </summary>
    public interface IMoviePlugin : IDisposable
    {
        /// <summary>
        /// Length of the movie in seconds.
        /// </summary>
        float Duration { get; }

        /// <summary>
        /// True once the movie has played to its end.
        /// </summary>
        bool IsFinished { get; }

        void Play();

        void Stop();

        void Pause();

        void Resume();
    }
}
