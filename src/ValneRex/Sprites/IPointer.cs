using QuaviTix;
using ValneRex.Event;
using ValneRex.Framework;

namespace ValneRex.Sprites
{
    /// <summary>
    /// A pointer graphic that runs along sequences of paths, as when showing how to trace a
    /// letter.
    /// </summary>
    public interface IPointer : IGraphic, IPausable
    {
        PathInfo[] LastPathRan { get; }

        int CurrentIndex { get; }

        bool AllSequencesPlayed { get; }

        void SetPathSequence(params PathInfo[] pathsInfo);

        void ResetToFirstSequence();

        PointerWaitEvent PlayNextSequence();

        PointerWaitEvent ReplayLastSequence();
    }
}
