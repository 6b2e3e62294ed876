/*
 * Turns one numbered dataset, fetched through TextExplorerDataProvider, into the layout and
 * content the TextBook side reads through ITextBookData. The constructor does all the work in two
 * passes. The first pass walks every list entry to fill the table of contents and glossary and to
 * build HeadingsAndText as a flat list of HTML fragments. The second pass is a switch on the
 * dataset number that sets captions, points and font size. Title, SidebarText and Index read and
 * write straight through to the fetched dataset object, so a setter changes that object.
 */
using System.Collections.Generic;
using QuaviTix;
using SelvoVel.TextBook;

namespace SelvoVel.TextExplorer
{
    class TextExplorerData : ITextBookData
    {
        /// <summary>
        /// Kept so the pass-through properties below can read and write the loaded data after
        /// construction.
        /// </summary>
        readonly QuaviTix.DynamicDataPOCOs.TextExplorerDatasetData _datasetData;

        public TextExplorerData(int dataSet, TextExplorerDataProvider dataProvider)
        {
            _datasetData = dataProvider.GetDatasetData(dataSet);
            // The section title and section text always come first, ahead of any list entry's
            // heading.
            HeadingsAndText = new List<string>{"<h1>" + _datasetData.TextbookNonlistData.SectionTitle + "</h1>", "<p>" + _datasetData.TextbookNonlistData.SectionText + "</p>"};

            TableOfContents = new Dictionary<string, int>();
            GlossaryWords = new Dictionary<string, string>();

            // Runs before the switch, so an unknown dataset number still goes through this loop
            // before it is rejected.
            for (var i = 0; i < _datasetData.TextbookListData.Count; i++)
            {
                var listData = _datasetData.TextbookListData[i];

                // Dictionary.Add throws on a repeated key or a null key, so each entry needs a
                // distinct, non-empty ToCSectionTitle (the provider turns empty strings into
                // null).
                TableOfContents.Add(listData.ToCSectionTitle, listData.ToCPageNumber);

                // Entries without a glossary word are skipped; a word that repeats in a later
                // entry makes Add throw.
                if (listData.GlossaryWord != null)
                {
                    GlossaryWords.Add(listData.GlossaryWord, listData.GlossaryWordText);
                }

                if (listData.Heading != null)
                {
                    // For dataset 5, only entries 0 to 2 add headings and text; for dataset 5,
                    // entry 3 and later add only table of contents and glossary data.
                    if (dataSet != 5 || i <= 2)
                    {
                        HeadingsAndText.Add("<h2>" + listData.Heading + "</h2>");
                    }

                    // Heading text is used only when the entry also has a heading, under the same
                    // dataset 5 limit.
                    if (listData.HeadingText != null && (dataSet != 5 || i <= 2))
                    {
                        // Paragraphs are separated by a blank line, and empty pieces are dropped:
                        // "A\n\nB" gives <p>A</p><p>B</p>, and "A\n\n\n\nB" gives the same.
                        string[] paragraphs = listData.HeadingText.Split(new[] {"\n\n"}, System.StringSplitOptions.RemoveEmptyEntries);
                        foreach (string paragraph in paragraphs)
                        {
                            HeadingsAndText.Add("<p>" + paragraph + "</p>");
                        }

                        // Because && binds tighter than ||, this reads (dataset 3 and entry 1) or
                        // (dataset 4 and entry 4), and it adds one empty paragraph after that
                        // entry's text.
                        if (dataSet == 3 && i == 1 || dataSet == 4 && i == 4)
                        {
                            HeadingsAndText.Add("<p></p>");
                        }

                        // These padding paragraphs are added only when the entry has both a
                        // heading and heading text, because they sit inside those checks.
                        if (dataSet == 5 && i == 1)
                        {
                            HeadingsAndText.Add("<p></p>");
                            HeadingsAndText.Add("<p></p>");
                            HeadingsAndText.Add("<p></p>");
                        }

                        if (dataSet == 6 && i == 0)
                        {
                            HeadingsAndText.Add("<p></p>");
                        }
                    }
                }
            }

            // Captions and their points are separate lists paired by index, so each caption list
            // and its point list must stay the same length. Properties a case does not set stay
            // null, or default for Point.
            switch (dataSet)
            {
                case 1:
                    // Indexes the list entries directly, so dataset 1 needs at least four entries
                    // (see RightPageCaptions) or an ArgumentOutOfRangeException follows. A missing
                    // caption comes through as null.
                    LeftPageCaptions = new List<string>()
                    {
                        _datasetData.TextbookListData[0].LeftVisualAidText,
                        _datasetData.TextbookListData[1].LeftVisualAidText,
                        _datasetData.TextbookListData[2].LeftVisualAidText,
                    };

                    LeftPageAidLocs = new List<Point>()
                    {
                        new Point(220, 78), 
                        new Point(220, 235), 
                        new Point(220, 393), 
                    };
                    RightPageCaptions = new List<string>()
                    {
                        _datasetData.TextbookListData[0].RightVisualAidText,
                        _datasetData.TextbookListData[1].RightVisualAidText,
                        _datasetData.TextbookListData[2].RightVisualAidText,
                        _datasetData.TextbookListData[3].RightVisualAidText,
                    };

                    RightPageAidLocs = new List<Point>()
                    {
                        new Point(6, 156), 
                        new Point(122, 156), 
                        new Point(238, 156), 
                        new Point(221, 302)
                    };
                    ParaFontSize = 20;
                    break;
                case 2:
                    LeftPageCaptions = new List<string> {_datasetData.TextbookListData[0].LeftVisualAidText};
                    LeftPageAidLocs = new List<Point> {new Point(183, 283)};
                    ChartLoc = new Point(-1, 256);
                    ParaFontSize = 20;
                    break;
                case 3:
                    LeftPageCaptions = new List<string> {_datasetData.TextbookListData[0].LeftVisualAidText};
                    LeftPageAidLocs = new List<Point> {new Point(196, 293)};
                    RightPageCaptions = new List<string> {_datasetData.TextbookListData[0].RightVisualAidText};
                    RightPageAidLocs = new List<Point> {new Point(168, 134)};
                    ChartLoc = new Point(-2, 313);
                    SidebarLoc = new Point(248, 314);
                    ParaFontSize = 18;
                    ChartHeadings = new []{"Where Do Elephants Live?"};
                    break;
                case 4:
                    LeftPageCaptions = new List<string>()
                    {
                        _datasetData.TextbookListData[0].LeftVisualAidText,
                        _datasetData.TextbookListData[1].LeftVisualAidText
                    };

                    LeftPageAidLocs = new List<Point>()
                    {
                        new Point(223, 126),
                        new Point(234, 296)
                    };

                    RightPageCaptions = new List<string> {_datasetData.TextbookListData[0].RightVisualAidText};
                    RightPageAidLocs = new List<Point> {new Point(218, 14)};

                    ChartLoc = new Point(3, 329);
                    SidebarLoc = new Point(248, 331);
                    ParaFontSize = 18;
                    DisabledSectionHeadings = new[] { "Adult Frog" };
                    ChartHeadings = new[] {"Life Cycle of a Frog"};
                    break;
                case 5:
                    // Dataset 5 uses fixed caption strings instead of the entries' visual-aid
                    // text.
                    LeftPageCaptions = new List<string>() {"Full Moon"};
                    LeftPageAidLocs = new List<Point> {new Point(230, 289)};

                    RightPageCaptions = new List<string>() { "First Quarter", "Third Quarter" };
                    RightPageAidLocs = new List<Point> {new Point(230, 37), new Point(230, 153)};

                    ChartLoc = new Point(2, 349);
                    SidebarLoc = new Point(222, 349);
                    ParaFontSize = 18;
                    break;
                case 6:
                    RightPageCaptions = new List<string>()
                    {
                        _datasetData.TextbookListData[0].RightVisualAidText,
                        _datasetData.TextbookListData[1].RightVisualAidText
                    };

                    RightPageAidLocs = new List<Point>()
                    {
                        new Point(222, 24),
                        new Point(222, 341)
                    };

                    ChartLoc = new Point(12, 398);
                    SidebarLoc = new Point(224, 157);
                    ParaFontSize = 18;
                    DisabledSectionHeadings = new[] {"Ida and Dactyl"};
                    break;
                default:
                    // Any number outside 1 to 6 ends here, after the provider call and the first
                    // loop have already run.
                    throw new System.ArgumentException("Invalid dataset.");
            }
        }

        public string Title
        {
            get { return _datasetData.TextbookNonlistData.Title; }
            // Writes into the shared dataset object rather than into a field of this class.
            set { _datasetData.TextbookNonlistData.Title = value; }
        }
        public Dictionary<string, int> TableOfContents { get; set; }
        /// <summary>
        /// ToCCorrect, CorrectHeading and CorrectGlossWord are not set by this class, so they keep
        /// their defaults until a caller assigns them.
        /// </summary>
        public int ToCCorrect { get; set; }
        public string CorrectHeading { get; set; }

        /// <summary>
        /// Filled in order: h1 title, section paragraph, then each kept entry's h2 heading, its
        /// paragraphs and any padding paragraphs.
        /// </summary>
        public List<string> HeadingsAndText { get; set; }

        public string CorrectGlossWord { get; set; }

        public List<string> LeftPageCaptions { get; set; }
        public List<Point> LeftPageAidLocs { get; set; }
        public List<string> RightPageCaptions { get; set; }
        public List<Point> RightPageAidLocs { get; set; }

        public Point ChartLoc { get; set; }

        public string SidebarText
        {
            get { return _datasetData.TextbookNonlistData.SidebarText; }
            set { _datasetData.TextbookNonlistData.SidebarText = value; }
        }
        public Point SidebarLoc { get; set; }

        public Dictionary<string,string> GlossaryWords { get; set; }

        public string Index
        {
            get { return _datasetData.TextbookNonlistData.IndexText; }
            set { _datasetData.TextbookNonlistData.IndexText = value; }
        }

        public int ParaFontSize { get; set; }
        public string[] DisabledSectionHeadings { get; set; }
        public string[] ChartHeadings { get; set; }

        /// <summary>
        /// Each sticky-note array holds six points, the same count as the dataset numbers the
        /// constructor accepts.
        /// </summary>
        public Point[] TitleStickyNoteLocations = new[]
        {
            new Point(394, 120),
            new Point(394, 120),
            new Point(394, 120),
            new Point(394, 120),
            new Point(394, 120),
            new Point(394, 120)
        };

        public Point[] HeadingStickyNoteLocations = new[]
        {
            new Point(20, 120),
            new Point(394, 120),
            new Point(394, 120),
            new Point(394, 120),
            new Point(394, 120),
            new Point(394, 120)
        };

        public Point[] BoldWordStickyNoteLocations = new[]
        {
            new Point(394, 200),
            new Point(394, 72),
            new Point(394, 72),
            new Point(394, 140),
            new Point(394, 72),
            new Point(394, 10)
        };

        public Point[] VisualAidStickyNoteLocations = new[]
        {
            new Point(0, 72),
            new Point(394, 72),
            new Point(0, 72),
            new Point(0, 72),
            new Point(0, 72),
            new Point(0, 72)
        };

        public Point[] SidebarStickyNoteLocations = new[]
        {
            new Point(26, 195),
            new Point(26, 195),
            new Point(26, 195),
            new Point(26, 195),
            new Point(26, 195),
            new Point(26, 195)
        };

         /// <summary>
         /// A single point shared by every dataset, unlike the per-position arrays above.
         /// </summary>
         public Point ToCStickyNoteLocation = new Point(29, 199);

         public Point GlossaryStickyNoteLocation = new Point(25, 203);
         public Point IndexStickyNoteLocation = new Point(28, 190);
    }
}
