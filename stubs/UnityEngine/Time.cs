// Stand-in for Unity 5's UnityEngine.Time: game time advanced by the player loop's frames, scaled by timeScale.
using System.Diagnostics;

namespace UnityEngine
{
    public sealed class Time
    {
        private static readonly Stopwatch _clock = Stopwatch.StartNew();

        /// <summary>
        /// Seconds of game time of the current frame (the frame's length times timeScale).
        /// </summary>
        public static float deltaTime { get; private set; }

        /// <summary>
        /// Game time since the start, in seconds.
        /// </summary>
        public static float time { get; private set; }

        public static float timeScale { get; set; } = 1f;

        public static float fixedDeltaTime
        {
            get { return 0.02f; }
        }

        /// <summary>
        /// Real seconds since the program started.
        /// </summary>
        public static float realtimeSinceStartup
        {
            get { return (float)_clock.Elapsed.TotalSeconds; }
        }

        /// <summary>
        /// Frame time not scaled by timeScale, since the start; audio plays on it.
        /// </summary>
        internal static float unscaledTime { get; private set; }

        /// <summary>
        /// Real seconds of the current frame, not scaled by timeScale.
        /// </summary>
        public static float unscaledDeltaTime { get; private set; }

        public static int frameCount { get; private set; }

        internal static void Advance(float frameLength)
        {
            frameCount++;
            unscaledTime += frameLength;
            unscaledDeltaTime = frameLength;
            deltaTime = frameLength * timeScale;
            time += deltaTime;
        }
    }
}
