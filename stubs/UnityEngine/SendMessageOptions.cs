// Stand-in for Unity 5's UnityEngine.SendMessageOptions: whether SendMessage reports a missing receiver.
namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }
}
