// Stand-in for Unity 5's UnityEngine.WrapMode: what an animation does at its end.
namespace UnityEngine
{
    public enum WrapMode
    {
        Default,
        Once,
        Loop,
        PingPong
    }
}
