using QuaviTix.Web.Util;

namespace QuaviTix.Extensions
{
    public static class HtmlFormattingExtensions
    {
        /// <summary>
        /// The text without its markup tags (&lt;b&gt;, &lt;color=...&gt;, ...), e.g. "a &lt;b&gt;big&lt;/b&gt; dog"
        /// gives "a big dog".
        /// </summary>
        public static string StripHtmlFormatting(this string text)
        {
            return text == null ? null : HtmlParse.RgxStripTags.Replace(text, string.Empty);
        }
    }
}
