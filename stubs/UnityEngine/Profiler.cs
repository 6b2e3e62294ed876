// Stand-in for Unity 5's UnityEngine.Profiler: marks sections for the profiler; nothing is measured.
namespace UnityEngine
{
    public sealed class Profiler
    {
        public static void BeginSample(string name)
        {
        }

        public static void EndSample()
        {
        }
    }
}
