// Stand-in for Unity 5's UnityEngine.Gizmos: editor drawing aids; nothing is drawn.
namespace UnityEngine
{
    public sealed class Gizmos
    {
        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }
    }
}
