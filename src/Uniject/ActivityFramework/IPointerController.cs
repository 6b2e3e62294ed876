using QuaviTix;

namespace Uniject.ActivityFramework
{
    /// <summary>
    /// Moves a pointer image along a sequence of paths, optionally leaving a trail.
    /// </summary>
    public interface IPointerController : IImageController
    {
        bool IsPlaying { get; }

        void InitializeTrail(QuaviTix.Color color, int startWidth, int endWidth, float secondsBeforeTrailFadesOut, bool resetAfterEachPath);

        void InitializePathSequence(PathInfo[] paths);

        float GetDistanceToClosestPoint(Point currentPosition);

        void Start();

        void Stop();

        void Pause();

        void Resume();
    }
}
