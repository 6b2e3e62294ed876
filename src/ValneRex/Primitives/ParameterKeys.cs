/*
 * Holds string keys for parameter lookups, a record of one touch's delta, phase, position and tap
 * count, and event arguments that carry a sampled audio level.
 */
namespace ValneRex.Primitives
{
    public class ParameterKeys
    {
        /// <summary>
        /// The keys differ in letter case (debuglogging against EngineAddress), so a case-sensitive
        /// lookup must use these constants exactly as written.
        /// </summary>
        public const string DebugLogging = "debuglogging";
        public const string EngineAddress = "EngineAddress";
        public const string AlternateProduct = "alternateproduct";
        public const string StudentName = "studentname";
        public const string StudentPwd = "studentpwd";
        public const string SiteCode = "sitecode"; 
        public const string AdaptiveStreaming = "adaptive";
        public const string Sequence = "sequence";
    }

    public class InputTouch
    {
        public UnityEngine.Vector2 DeltaPosition { get; set; }
        public float DeltaTime { get; set; }
        public int FingerId { get; set; }
        public UnityEngine.TouchPhase Phase { get; set; }
        public UnityEngine.Vector2 Position { get; set; }
        public int TapCount { get; set; }
    }

    public class AudioSampledEventArgs : System.EventArgs
    {
        public float Level { get; set; }

        public AudioSampledEventArgs(float level)
        {
            Level = level;
        }
    }
}
