using System.Collections.Generic;
using ValneRex.Media;

namespace ValneRex.Sprites
{
    /// <summary>
    /// The helper character that walks on, points, talks and leaves. Each action returns the wait
    /// event that finishes when the action is done.
    /// </summary>
    public interface IBooster : IDownloadable
    {
        IMediaSet MediaSet { get; }

        IEnumerable<IMediaElementLoader> MediaElementLoaders { get; }

        /// <summary>
        /// True while an action is still running.
        /// </summary>
        bool Waiting { get; }

        BoosterWaitEvent MoveToAndWait(double x, double y);

        BoosterWaitEvent PointAtAndWait(double x, double y);

        BoosterWaitEvent SayAndWait(AudioSequence audioSequence);

        BoosterWaitEvent ZoomToShowAndWait();

        BoosterWaitEvent UnZoomAndWait();

        BoosterWaitEvent ExitLeftAndWait();
    }
}
