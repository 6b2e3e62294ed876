using System.Linq;
using System.Text.RegularExpressions;

namespace QuaviTix.Extensions
{
    /// <summary>
    /// Finds and wraps an occurrence of a word in markup tags such as &lt;b&gt;...&lt;/b&gt;. Occurrences
    /// count from 1 and are looked for in the text as it is, tags included.
    /// </summary>
    public static class WordTagExtensions
    {
        /// <summary>
        /// Returns the opening tag (a match of tagRegex that does not start with "&lt;/") that the given
        /// occurrence of word sits inside, or null when that occurrence is untagged or missing.
        /// </summary>
        public static Match EvaluateIfWordIsTagged(this string text, string word, Regex tagRegex, int occurrence, bool ignoreCase, bool wholeWord)
        {
            var index = FindOccurrence(text, word, occurrence, ignoreCase, wholeWord);
            if (index < 0)
            {
                return null;
            }

            var lastTagBefore = tagRegex.Matches(text).Cast<Match>().LastOrDefault(m => m.Index + m.Length <= index);
            if (lastTagBefore == null || lastTagBefore.Value.StartsWith("</"))
            {
                return null;
            }

            return lastTagBefore;
        }

        /// <summary>
        /// Wraps the given occurrence of word with format, whose {0} stands for the word: the text's
        /// own spelling of it when useMatchedText is set, else word as given.
        /// </summary>
        public static TagWordResult TagWord(this string text, string word, int occurrence, string format, bool ignoreCase, bool wholeWord, bool useMatchedText)
        {
            var index = FindOccurrence(text, word, occurrence, ignoreCase, wholeWord);
            if (index < 0)
            {
                return new TagWordResult { Success = false, FormattedString = text };
            }

            var matched = useMatchedText ? text.Substring(index, word.Length) : word;
            var formatted = text.Substring(0, index) + string.Format(format, matched) + text.Substring(index + word.Length);
            return new TagWordResult { Success = true, FormattedString = formatted };
        }

        private static int FindOccurrence(string text, string word, int occurrence, bool ignoreCase, bool wholeWord)
        {
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(word) || occurrence < 1)
            {
                return -1;
            }

            return wholeWord ? text.NthWholeIndexOf(word, occurrence, ignoreCase) : text.NthIndexOf(word, occurrence, ignoreCase);
        }
    }
}
