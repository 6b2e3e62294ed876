/*
 * Two shared lists of punctuation strings. WholeWordIndexOf searches the first list's members
 * literally, and it uses the second list, which adds an ellipsis, apostrophes and brackets, to
 * decide where word-boundary anchors go.
 */
using System.Collections.Generic;

namespace QuaviTix {
    public static class Punctuation {
        public static readonly List<string> PunctuationMarks = new List<string> { ".", ",", "!", "?", "\"", "-" , "“", "”", ":", ";", "¿", "¡" };
        public static readonly List<string> ExtendedPunctuationMarks = new List<string>
        {
            ".",
            "…",
            ",",
            "!",
            "?",
            "\"",
            "-",
            "“",
            "”",
            ":",
            ";",
            "¿",
            "¡",
            "'",
            "’",
            "{",
            "}",
            "[",
            "]",
            "(",
            ")"
        };
    }
}
