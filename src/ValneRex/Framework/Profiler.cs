using System.Diagnostics;

namespace ValneRex.Framework
{
    /// <summary>
    /// Thin wrapper over the Unity profiler. Calls to these methods are removed at compile time
    /// unless ENABLE_PROFILER is defined.
    /// </summary>
    public class Profiler
    {
        /// <summary>
        /// Start a profile sample that will appear in the profiler as a custom marker for timing
        /// areas of code that you're interested in. E.g. a piece of code that is implemented in
        /// script and is causing poor performance in a native component.
        /// Optional name string displayed when analyzing results.
        /// It can only be called from the main thread.
        /// </summary>
        /// <param name="name">The name of the sample (used by the Unity profiler and Profile Analyzer)</param>
        [Conditional("ENABLE_PROFILER")]
        public static void BeginSample(string name)
        {
            UnityEngine.Profiler.BeginSample(name);
        }

        /// <summary>
        /// End the last profile sample (which was started with BeginSample).
        /// If this function is not paired with BeginSample then the profile sample will be ended when you
        /// update the player loop in Playmode (by Update() or yield, or by simple disabling the MonoBehaviour
        /// if it is there).
        /// If you don't use the Editor and are not using the engine's player loop then you need to explicitly
        /// disable the script (which will indirectly call this function).
        /// It can only be called from the main thread.
        /// </summary>
        [Conditional("ENABLE_PROFILER")]
        public static void EndSample()
        {
            UnityEngine.Profiler.EndSample();
        }
    }

    /// <summary>
    /// Wrap in a using statement to automatically add a profiler sample
    /// </summary>
    public class ProfilerSample : System.IDisposable
    {
        /// <summary>
        /// Not conditional, so Begin and End run in every build. Dispose must run on the same
        /// thread to keep samples paired.
        /// </summary>
        public ProfilerSample(string name)
        {
            UnityEngine.Profiler.BeginSample(name);
        }

        /// <summary>
        /// Calling Dispose twice would end an extra sample, so use it exactly once, as a using
        /// block does.
        /// </summary>
        public void Dispose()
        {
            UnityEngine.Profiler.EndSample();
        }
    }
}
