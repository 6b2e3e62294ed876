using System;
using System.Collections.Generic;

namespace QuaviTix
{
    /// <summary>
    /// Useful Extensions for Linq.
    /// </summary>
    public static class LinqExtensions
    {
        /// <summary>
        /// Finds all the elements underneath a given tree node if you pass in a leaf to the second parameter.
        /// </summary> 
        public static IEnumerable<T> Descendants<T>(this IEnumerable<T> source, Func<T, IEnumerable<T>> DescendBy)
        {
            // Depth-first pre-order, so each node comes before its children. DescendBy must return
            // an empty sequence for leaves, and a cycle never ends.
            foreach (T value in source)
            {
                yield return value;
                foreach (T child in Descendants<T>(DescendBy.Invoke(value), DescendBy)) { yield return child; }
            }
        }
    }
}
