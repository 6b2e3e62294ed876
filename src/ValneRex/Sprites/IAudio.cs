using System;
using ValneRex.Enum;
using ValneRex.Primitives;

namespace ValneRex.Sprites
{
    /// <summary>
    /// An audio clip from a media set, played through the audio manager. Started and Stopped
    /// report its playback; CuePointReached reports each cue point in it.
    /// </summary>
    public interface IAudio : IDownloadable, IDisposable
    {
        string AudioName { get; }

        AudioType AudioType { get; }

        bool IsPlaying { get; }

        bool IsPaused { get; }

        /// <summary>
        /// Length of the clip, in seconds.
        /// </summary>
        float TotalTime { get; }

        event AudioEventHandler Started;

        event AudioEventHandler Stopped;

        event CuePointReachedEventHandler CuePointReached;

        event EventHandler<AudioSampledEventArgs> VolumeLevelUpdated;

        void Stop();

        void Pause();

        void Resume();

        void SetPitch(double pitch);
    }
}
