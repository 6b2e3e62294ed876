// Stand-in for Unity 5's UnityEngine.TouchPhase: the stage of a finger touch.
namespace UnityEngine
{
    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }
}
