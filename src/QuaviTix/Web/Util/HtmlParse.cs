using System.Text.RegularExpressions;

namespace QuaviTix.Web.Util
{
    /// <summary>
    /// Patterns for the markup tags that texts may carry.
    /// </summary>
    public static class HtmlParse
    {
        /// <summary>
        /// Any one tag, opening or closing, such as "&lt;b&gt;" or "&lt;/color&gt;".
        /// </summary>
        public static readonly Regex RgxStripTags = new Regex(@"<[^<>]+>");

        /// <summary>
        /// A bold tag, opening or closing; replacing it with nothing leaves the plain text.
        /// </summary>
        public static readonly Regex RgxBoldTag = new Regex(@"</?b>", RegexOptions.IgnoreCase);
    }
}
