// Stand-in for Unity 5's UnityEngine.AccelerationEvent: an accelerometer reading; the stand-in has none.
namespace UnityEngine
{
    public struct AccelerationEvent
    {
    }
}
