/*
 * Contract for textbook content: title, table of contents, headings and text, per-page captions
 * with positions, sidebar, chart, glossary and index, plus properties named as correct choices.
 */
using System.Collections.Generic;
using QuaviTix;

namespace SelvoVel.TextBook
{
    /// <summary>
    /// Data Interface for TextBook
    /// </summary>
    public interface ITextBookData
    {
        string Title { get; set; }
        Dictionary<string, int> TableOfContents { get; set; }
        int ToCCorrect { get; set; }
        string CorrectHeading { get; set; }
        List<string> HeadingsAndText { get; set; }
        string CorrectGlossWord { get; set; }
        /// <summary>
        /// Captions and aid locations for each page are separate lists, and nothing in the
        /// interface keeps their lengths equal.
        /// </summary>
        List<string> LeftPageCaptions { get; set; }
        List<Point> LeftPageAidLocs { get; set; }
        Point ChartLoc { get; set; }
        List<string> RightPageCaptions { get; set; }
        List<Point> RightPageAidLocs { get; set; }
        string SidebarText { get; set; }
        Point SidebarLoc { get; set; }
        Dictionary<string, string> GlossaryWords { get; set; }
        string Index { get; set; }

        int ParaFontSize { get; set; }
        string[] DisabledSectionHeadings { get; set; }

        string[] ChartHeadings { get; set; }
    }
}
