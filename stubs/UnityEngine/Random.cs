// Stand-in for Unity 5's UnityEngine.Random: random numbers in a range.
namespace UnityEngine
{
    public sealed class Random
    {
        private static readonly System.Random _random = new System.Random();

        /// <summary>
        /// An integer from min (included) to max (excluded); min when max is not above it.
        /// </summary>
        public static int Range(int min, int max)
        {
            return max > min ? _random.Next(min, max) : min;
        }

        /// <summary>
        /// A float from min to max, both included.
        /// </summary>
        public static float Range(float min, float max)
        {
            return min + (float)_random.NextDouble() * (max - min);
        }
    }
}
