/*
 * Builds the page content and layout for one numbered textbook dataset (1 to 6) from the records
 * returned by TextExpertDataProvider. Title, ToCCorrect, CorrectHeading, CorrectGlossWord and
 * SidebarText read and write straight through to the dataset's single non-list record. The other
 * collections are filled once in the constructor. A loop over the list records builds the table of
 * contents, the glossary and an HTML-like sequence of headings and paragraphs. A switch on the
 * dataset number then sets the captions, their positions, the chart and sidebar positions and the
 * paragraph font size.
 */
using System;
using System.Collections.Generic;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using SelvoVel.TextBook;

namespace SelvoVel.TextExpert
{
    public class TextExpertData : ITextBookData
    {
        /// <summary>
        /// Comes from dataProvider.GetDatasetData, which builds a new object on every call, so the
        /// pass-through setters below change only this instance's copy.
        /// </summary>
        private readonly TextExpertDatasetData _datasetData;

        /// <summary>
        /// Null when the source title was empty, because the provider turns empty strings into
        /// null.
        /// </summary>
        public string Title
        {
            get { return _datasetData.TextbookNonlistData.Title; }
            set { _datasetData.TextbookNonlistData.Title = value; }
        }

        /// <summary>
        /// Maps each list record's ToCSectionTitle to its ToCPageNumber, in the order the records
        /// arrive.
        /// </summary>
        public Dictionary<string, int> TableOfContents { get; set; }

        /// <summary>
        /// Reads and writes the non-list record's ToCCorrectPageNumber.
        /// </summary>
        public int ToCCorrect
        {
            get { return _datasetData.TextbookNonlistData.ToCCorrectPageNumber; }
            set { _datasetData.TextbookNonlistData.ToCCorrectPageNumber = value; }
        }

        public string CorrectHeading
        {
            get { return _datasetData.TextbookNonlistData.CorrectHeading; }
            set { _datasetData.TextbookNonlistData.CorrectHeading = value; }
        }

        /// <summary>
        /// Holds one tag-wrapped string per entry: the section title as h1 first, then its text as
        /// p, then an h2 for each record heading followed by that heading's paragraphs.
        /// </summary>
        public List<string> HeadingsAndText { get; set; }

        public string CorrectGlossWord
        {
            get { return _datasetData.TextbookNonlistData.CorrectGlossaryWord; }
            set { _datasetData.TextbookNonlistData.CorrectGlossaryWord = value; }
        }

        public List<string> LeftPageCaptions { get; set; }

        /// <summary>
        /// Each entry matches the caption at the same index in LeftPageCaptions; every case of the
        /// switch builds the two lists with the same count.
        /// </summary>
        public List<Point> LeftPageAidLocs { get; set; }

        public List<string> RightPageCaptions { get; set; }

        public List<Point> RightPageAidLocs { get; set; }

        public Point ChartLoc { get; set; }

        /// <summary>
        /// Reads and writes the non-list record's SidebarText, which is null when the source was
        /// empty.
        /// </summary>
        public string SidebarText
        {
            get { return _datasetData.TextbookNonlistData.SidebarText; }
            set { _datasetData.TextbookNonlistData.SidebarText = value; }
        }

        public Point SidebarLoc { get; set; }

        public Dictionary<string, string> GlossaryWords { get; set; }

        public string Index { get; set; }

        public int ParaFontSize { get; set; }

        /// <summary>
        /// The constructor never assigns DisabledSectionHeadings or ChartHeadings, so they stay
        /// null unless a caller sets them.
        /// </summary>
        public string[] DisabledSectionHeadings { get; set; }

        public string[] ChartHeadings { get; set; }

        /// <summary>
        /// Fetches the dataset before checking the number, so an unknown dataSet reaches the
        /// provider and the loop first, and only the default branch of the switch throws.
        /// </summary>
        public TextExpertData(int dataSet, TextExpertDataProvider dataProvider)
        {
            _datasetData = dataProvider.GetDatasetData(dataSet);
            // The section title and text come first, so index 0 is always the h1 and index 1 the
            // section paragraph.
            HeadingsAndText = new List<string>
                              {
                                  "<h1>" + _datasetData.TextbookNonlistData.SectionTitle + "</h1>",
                                  "<p>" + _datasetData.TextbookNonlistData.SectionText + "</p>"
                              };
          
            TableOfContents = new Dictionary<string, int>();
            GlossaryWords = new Dictionary<string, string>();
            
            // Walks the records in order, so the headings and paragraphs follow the record order.
            for (int i = 0; i < _datasetData.TextbookListData.Count; i++)
            {
                TextExpertListData dat = _datasetData.TextbookListData[i];
                // Dictionary.Add throws on a repeated ToCSectionTitle, and also on a null one,
                // which an empty title becomes.
                TableOfContents.Add(dat.ToCSectionTitle, dat.ToCPageNumber);
                // The provider turns empty words into null, so records without a glossary word are
                // skipped.
                if (dat.GlossaryWord != null)
                {
                    GlossaryWords.Add(dat.GlossaryWord, dat.GlossaryWordText);
                }
                if (dat.Heading != null)
                {
                    // For dataset 5, only records 0 to 2 add a heading or text; later records
                    // still add table of contents and glossary entries.
                    if (dataSet != 5 || i <= 2)
                    {
                        HeadingsAndText.Add("<h2>" + dat.Heading + "</h2>");
                    }
                    if (dat.HeadingText != null)
                    {
                        if (dataSet != 5 || i <= 2)
                        {
                            // Splits on blank lines and drops empty pieces; for example
                            // "A\n\nB\n\n" gives "A" and "B", so two p entries are added.
                            string[] paragraphs = dat.HeadingText.Split(new[] { "\n\n" }, StringSplitOptions.RemoveEmptyEntries);
                            foreach (string paragraph in paragraphs)
                            {
                                HeadingsAndText.Add("<p>" + paragraph + "</p>");
                            }
                            // The && binds tighter than ||, so this matches record 1 of dataset 3
                            // or record 4 of dataset 4, and adds one empty paragraph after that
                            // heading's text.
                            if (dataSet == 3 && i == 1 || dataSet == 4 && i == 4)
                            {
                                HeadingsAndText.Add("<p></p>");
                            }
                            // Dataset 5 gets three empty paragraphs after record 1, and dataset 6
                            // gets one after record 0.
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
            }

            // Each case sets captions and their positions as parallel lists; any list or location
            // a case leaves out stays at its default.
            switch (dataSet)
            {
                case 1:
                    // Dataset 1 reads records 0 to 3, so it needs at least four list records or
                    // the indexer throws.
                    LeftPageCaptions = new List<string>
                                       {
                                           _datasetData.TextbookListData[0].LeftVisualAidText,
                                           _datasetData.TextbookListData[1].LeftVisualAidText,
                                           _datasetData.TextbookListData[2].LeftVisualAidText
                                       };
                    LeftPageAidLocs = new List<Point>
                                      {
                                          new Point(220, 78),
                                          new Point(220, 235),
                                          new Point(220, 393)
                                      };
                    RightPageCaptions = new List<string>
                                        {
                                            _datasetData.TextbookListData[0].RightVisualAidText,
                                            _datasetData.TextbookListData[1].RightVisualAidText,
                                            _datasetData.TextbookListData[2].RightVisualAidText,
                                            _datasetData.TextbookListData[3].RightVisualAidText
                                        };
                    RightPageAidLocs = new List<Point>
                                       {
                                           new Point(6, 156),
                                           new Point(122, 156),
                                           new Point(238, 156),
                                           new Point(221, 302)
                                       };
                    // Dataset 1 sets neither ChartLoc nor Index, so Index stays null, unlike the
                    // other datasets, which set it to an empty string.
                    SidebarLoc = new Point(-1000, -1000);
                    ParaFontSize = 20;
                    break;
                // Dataset 2 leaves RightPageCaptions and RightPageAidLocs null.
                case 2:
                    LeftPageCaptions = new List<string>
                                       {
                                           _datasetData.TextbookListData[0].LeftVisualAidText
                                       };
                    LeftPageAidLocs = new List<Point> { new Point(183, 283) };
                    ChartLoc = new Point(-1, 256);
                    SidebarLoc = new Point(-1000, -1000);
                    ParaFontSize = 20;
                    Index = "";
                    break;
                // Datasets 3 and 4 use a font size of 18, compared with 20 for datasets 1 and 2.
                case 3:
                    LeftPageCaptions = new List<string>
                                       {
                                           _datasetData.TextbookListData[0].LeftVisualAidText
                                       };
                    LeftPageAidLocs = new List<Point> { new Point(196, 293) };
                    RightPageCaptions = new List<string>
                                        {
                                            _datasetData.TextbookListData[0].RightVisualAidText
                                        };
                    RightPageAidLocs = new List<Point> { new Point(168, 134) };
                    ChartLoc = new Point(-2, 313);
                    SidebarLoc = new Point(248, 314);
                    ParaFontSize = 18;
                    Index = "";
                    break;
                case 4:
                    // Reads records 0 and 1 for the left page, so dataset 4 needs at least two
                    // records.
                    LeftPageCaptions = new List<string>
                                       {
                                           _datasetData.TextbookListData[0].LeftVisualAidText,
                                           _datasetData.TextbookListData[1].LeftVisualAidText
                                       };
                    LeftPageAidLocs = new List<Point>
                                      {
                                          new Point(223, 126),
                                          new Point(234, 296)
                                      };
                    RightPageCaptions = new List<string>
                                        {
                                            _datasetData.TextbookListData[0].RightVisualAidText
                                        };
                    RightPageAidLocs = new List<Point> { new Point(218, 14) };
                    ChartLoc = new Point(3, 329);
                    SidebarLoc = new Point(248, 331);
                    ParaFontSize = 18;
                    Index = "";
                    break;
                // Dataset 5 uses fixed caption strings instead of the records' visual-aid text.
                case 5:
                    LeftPageCaptions = new List<string>
                                       {
                                           "Full Moon"
                                       };
                    LeftPageAidLocs = new List<Point> { new Point(230, 289) };
                    RightPageCaptions = new List<string>
                                        {
                                            "First Quarter", "Third Quarter"
                                        };
                    RightPageAidLocs = new List<Point>
                                       {
                                           new Point(230, 37),
                                           new Point(230, 153)
                                       };
                    ChartLoc = new Point(2, 349);
                    SidebarLoc = new Point(222, 349);
                    ParaFontSize = 18;
                    Index = "";
                    break;
                // Dataset 6 has no left page captions, so LeftPageCaptions and LeftPageAidLocs
                // stay null.
                case 6:
                    RightPageCaptions = new List<string>
                                        {
                                            _datasetData.TextbookListData[0].RightVisualAidText,
                                            _datasetData.TextbookListData[1].RightVisualAidText
                                        };
                    RightPageAidLocs = new List<Point>
                                       {
                                           new Point(222, 24),
                                           new Point(222, 341)
                                       };
                    ChartLoc = new Point(12, 398);
                    SidebarLoc = new Point(224, 157);
                    ParaFontSize = 18;
                    Index = "";
                    break;
                // Reached for any number outside 1 to 6, after the provider call and the loop have
                // already run.
                default:
                    throw new ArgumentException("Invalid IText Expert dataset.");
            }
        }
    }
}
