using System;
using System.Collections.Generic;
using ValneRex.Factory;

namespace SelvoVel.Extensions
{
    public static class ListExtensions
    {
        /// <summary>
        /// Puts the list in a random order in place (Fisher-Yates), drawing from the given random
        /// factory so a seeded factory gives the same order.
        /// </summary>
        public static void Shuffle<T>(this IList<T> list, IRandomFactory randomFactory)
        {
            for (var i = list.Count - 1; i > 0; i--)
            {
                var j = randomFactory.Next(i + 1);
                var item = list[i];
                list[i] = list[j];
                list[j] = item;
            }
        }

        /// <summary>
        /// Shuffles three lists of the same length in one order, so that the items at one index
        /// stay together.
        /// </summary>
        public static void Shuffle<T1, T2, T3>(this IList<T1> list, IList<T2> second, IList<T3> third, IRandomFactory randomFactory)
        {
            for (var i = list.Count - 1; i > 0; i--)
            {
                var j = randomFactory.Next(i + 1);
                Swap(list, i, j);
                Swap(second, i, j);
                Swap(third, i, j);
            }
        }

        private static void Swap<T>(IList<T> list, int i, int j)
        {
            var item = list[i];
            list[i] = list[j];
            list[j] = item;
        }

        /// <summary>
        /// The index of the first element from startIndex on that matches, or -1.
        /// </summary>
        public static int IndexOf<T>(this IList<T> list, Func<T, bool> match, int startIndex = 0)
        {
            for (var i = startIndex; i < list.Count; i++)
            {
                if (match(list[i]))
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
