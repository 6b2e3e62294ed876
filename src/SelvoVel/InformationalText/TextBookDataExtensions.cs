/*
 * Extension helpers that pull <h1> and <h2> heading text out of ITextBookData entries with regular
 * expressions, and that test strings for heading tags or glossary membership.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using SelvoVel.TextBook;

namespace SelvoVel.InformationalText
{
    public static class TextBookDataExtensions
    {
        public static List<string> GetSectionHeadings(this ITextBookData textBookData)
        {
            // Each entry gets one match; greedy .* means an entry holding two <h2> pairs returns
            // everything from the first opening tag to the last closing tag.
            return (from m in textBookData.HeadingsAndText.Select(text => new { text, r = new Regex("<h2>(?<value>.*)</h2>") }).Select(a => a.r.Match(a.text))
                    where m.Success
                    select m.Groups["value"].Value).ToList();
        }

        public static string GetPageHeading(this ITextBookData textBookData)
        {
            var regex = new Regex("<h1>(?<value>.*)</h1>");
            // Only the first entry is searched for the page heading; no match returns null.
            Match m = regex.Match(textBookData.HeadingsAndText[0]);
            return m.Success ? m.Groups["value"].Value : null;
        }

        public static bool IsGlossaryWord(this ITextBookData textBookData, string word)
        {
            // Exact, case-sensitive comparison against every glossary key.
            return textBookData.GlossaryWords.Keys.ToList().Contains(word);
        }

        public static bool IsPageHeading(this string str)
        {
            return str.Contains("<h1>");
        }

        public static bool IsSectionHeading(this string str)
        {
            return str.Contains("<h2>");
        }
    }
}
