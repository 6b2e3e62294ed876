// Stand-in for Unity 5's UnityEngine.CollisionFlags: where a CharacterController move touched something.
namespace UnityEngine
{
    public enum CollisionFlags
    {
        None
    }
}
