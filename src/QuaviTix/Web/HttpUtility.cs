using System;
using System.Collections.Generic;

namespace QuaviTix.Web
{
    /// <summary>
    /// Reads and writes the query part of URLs.
    /// </summary>
    public static class HttpUtility
    {
        /// <summary>
        /// Splits a query such as "?activity=Name&amp;dataset=2" into its parameters, decoding
        /// names and values ('+' stands for a space). Names are matched without regard to case; a
        /// name given twice keeps its last value, and a name without '=' has an empty value.
        /// </summary>
        public static Dictionary<string, string> ParseQueryString(string query)
        {
            var parameters = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (string.IsNullOrEmpty(query))
            {
                return parameters;
            }

            foreach (var pair in query.TrimStart('?').Split('&'))
            {
                if (pair.Length == 0)
                {
                    continue;
                }

                var separator = pair.IndexOf('=');
                var name = separator < 0 ? pair : pair.Substring(0, separator);
                var value = separator < 0 ? string.Empty : pair.Substring(separator + 1);
                parameters[UrlDecode(name)] = UrlDecode(value);
            }

            return parameters;
        }

        /// <summary>
        /// Escapes the text for use as a query value, for example "a+b/c=" gives "a%2Bb%2Fc%3D".
        /// </summary>
        public static string UrlEncode(string text)
        {
            return text == null ? null : Uri.EscapeDataString(text);
        }

        private static string UrlDecode(string text)
        {
            return Uri.UnescapeDataString(text.Replace('+', ' '));
        }
    }
}
