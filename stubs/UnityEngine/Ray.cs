// Stand-in for Unity 5's UnityEngine.Ray: a line into the scene for Physics.Raycast; the stand-in has no physics.
namespace UnityEngine
{
    public struct Ray
    {
    }
}
