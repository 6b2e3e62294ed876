// Stand-in for Unity 5's UnityEngine.StaticBatchingUtility: combines static meshes for drawing; there is no rendering, so nothing is combined.
namespace UnityEngine
{
    public sealed class StaticBatchingUtility
    {
        public static void Combine(GameObject staticBatchRoot)
        {
        }
    }
}
