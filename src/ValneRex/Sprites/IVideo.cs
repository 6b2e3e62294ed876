using System;
using ValneRex.Event;
using ValneRex.Framework;

namespace ValneRex.Sprites
{
    /// <summary>
    /// A movie sprite from a media set; Play returns the wait event that finishes when the movie
    /// ends, is stopped or is disposed.
    /// </summary>
    public interface IVideo : ISprite, IHighlightable, IDownloadable, IPausable
    {
        TimeSpan Duration { get; }

        bool MovieFinished { get; }

        event EventHandler Started;

        event EventHandler Finished;

        VideoWaitEvent Play();
    }
}
