using System;
using QuaviTix.Effects;
using ValneRex.Event;
using ValneRex.Framework;

namespace ValneRex.Sprites
{
    /// <summary>
    /// A frame animation from a media set. Play runs the frames from startFrame to endFrame (-1
    /// means the first or last frame for the direction) and returns the wait event that finishes
    /// when the last frame is reached.
    /// </summary>
    public interface IAnimation : ISprite, IAnimatable, IHighlightable, IGrayable, IDownloadable, IPausable
    {
        ISprite HighlightSprite { get; set; }

        IEffect Effect { get; set; }

        bool AnimationCompleted { get; }

        double FPS { get; set; }

        ILogger Logger { get; }

        event EventHandler Started;

        event EventHandler Completed;

        AnimationWaitEvent Play(bool playForward = true, int startFrame = -1, int endFrame = -1);

        void Seek(int frameNumber, bool awaitPlayOnFrame = true);

        void Seek(TimeSpan offset);

        void Rewind();

        void Interrupt();
    }
}
