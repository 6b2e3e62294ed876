using System;
using System.Collections.Generic;

namespace QuaviTix
{
    /// <summary>
    /// Conversions are case-sensitive and by name only. Enum.IsDefined rejects numeric strings,
    /// comma-joined flag names and other casing. A null string throws ArgumentNullException, and a
    /// T that is not an enum throws ArgumentException.
    /// </summary>
    public static class StringToEnumHelper
    {
        /// <summary>
        /// Unknown names are skipped, so the result can be shorter than the input. Order is kept,
        /// and duplicates stay.
        /// </summary>
        public static T[] Convert<T>(IEnumerable<string> values) where T : struct
        {
            var list = new List<T>();
            foreach (var value in values)
            {
                if (Enum.IsDefined(typeof(T), value))
                    list.Add((T)Enum.Parse(typeof(T), value, false));
            }
            return list.ToArray();
        }

        /// <summary>
        /// Converts a string to a given enum type T.  If the string could not be converted to T then
        /// default(T) is returned.
        /// </summary>
        /// <typeparam name="T">The type to convert to.</typeparam>
        /// <param name="value">A string that represents the value in T.</param>
        /// <returns>T based on the string or default(T) if the string could not be converted to T.</returns>
        public static T Convert<T>(string value) where T : struct
        {
            // An unknown name gives the zero value of T, even when no member is zero.
            return Enum.IsDefined(typeof (T), value) ? (T)Enum.Parse(typeof (T), value, false) : default(T);
        }

        /// <summary>
        ///  Converts a string to a given enum type T and returns if the string could be converted to T or not.
        /// </summary>
        /// <typeparam name="T">The type to convert to.</typeparam>
        /// <param name="value">The string that represents the value in T.</param>
        /// <param name="result">The resulting value in T.</param>
        /// <returns>True if the string could be convert to T, false otherwise.</returns>
        public static bool Convert<T>(string value, out T result) where T : struct
        {
            if (Enum.IsDefined(typeof (T), value))
            {
                result = (T) Enum.Parse(typeof (T), value, false);
                return true;
            }
            result = default(T);
            return false;
        }
    }
}
