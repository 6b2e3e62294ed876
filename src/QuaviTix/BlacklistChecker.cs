using System;
using System.Collections.Generic;
using System.Linq;

namespace QuaviTix
{
    /// <summary>
    /// Tells whether a string contains a word that must not be shown spelled out, such as letters
    /// a learner arranges on screen. Words can be added for a while (for example the answer, so
    /// that shuffled letters do not give it away) and removed again.
    /// </summary>
    public class BlacklistChecker
    {
        /// <summary>
        /// Rude words a child could spell with a few letter tiles.
        /// </summary>
        private static readonly string[] DefaultWords =
        {
            "ass", "butt", "crap", "damn", "dumb", "fart", "hell", "kill", "piss", "poop", "sexy", "shit", "suck"
        };

        private readonly List<string> _words = new List<string>();

        /// <param name="useDefaultWords">Starts with the built-in list of rude words.</param>
        public BlacklistChecker(bool useDefaultWords)
        {
            if (useDefaultWords)
            {
                _words.AddRange(DefaultWords);
            }
        }

        public void AddWord(string word)
        {
            _words.Add(word);
        }

        /// <summary>
        /// Removes one occurrence of the word, so a word added on top of the same default word
        /// leaves the default in place.
        /// </summary>
        public void RemoveWord(string word)
        {
            _words.Remove(word);
        }

        /// <summary>
        /// True when any blacklisted word occurs anywhere in text, e.g. "xdamnq" contains "damn".
        /// </summary>
        public bool StringContainsBlacklistedWord(string text, bool caseSensitive)
        {
            var comparison = caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            return _words.Any(word => !string.IsNullOrEmpty(word) && text.IndexOf(word, comparison) >= 0);
        }
    }
}
