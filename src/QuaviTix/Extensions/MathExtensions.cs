/*
 * Provides a generic Clamp that bounds any comparable value to the range from min to max.
 */
using System;

namespace QuaviTix.Extensions
{
    public static class MathExtensions
    {
        public static T Clamp<T>(this T val, T min, T max) where T : IComparable<T>
        {
            // min is tested first, so when min is above max, e.g. 5.Clamp(10, 0), the result is
            // 10.
            if (val.CompareTo(min) < 0)
            {
                return min;
            }
            else if (val.CompareTo(max) > 0)
            {
                return max;
            }
            else
            {
                return val;
            }
        }
    }
}
