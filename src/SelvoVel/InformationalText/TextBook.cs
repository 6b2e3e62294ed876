/*
 * Builds and runs a two-page book view. The constructor turns the data's graphics into hidden
 * images, an optional chart and an optional sidebar. Callers then use BuildTabs and BuildAllPages,
 * and TurnTo picks which pages show by setting ZIndex: HideAllPages lowers every built page to -1
 * and TurnTo raises the chosen pair to 1. CurrentLeftPage and CurrentRightPage record that pair.
 * Readable text flows from the left readable page into its linked right sibling.
 */
using SelvoVel.TextBook;
using QuaviTix;
using ValneRex.Sprites;
using System.Collections.Generic;
using System;
using System.Linq;

namespace SelvoVel.InformationalText
{
    public class TextBook
    {
        /// <summary>
        /// Passed to every page and image built here; its DataSet value also decides which readable
        /// page receives the chart and the sidebar.
        /// </summary>
        private readonly Activity _activity;

        public ITextBookData Data { get; private set; }
        public IGraphic Background;
        /// <summary>
        /// Set only by TurnTo; DisableCurrentPages acts on this pair.
        /// </summary>
        public TextBookPage CurrentLeftPage { get; private set; }
        public TextBookPage CurrentRightPage { get; private set; }
        public TextBookTab ToCTab;
        public TextBookTab GlossaryTab;
        public TextBookTab IndexTab;
        public TableOfContentsPage ToC { get; private set; }
        public GlossaryPage Glossary { get; private set; }
        public ReadablePage[] ReadablePages { get; private set; }
        public IndexPage Index { get; private set; }
        /// <summary>
        /// One image per left-page graphic, created hidden and handed to the left readable page.
        /// </summary>
        private readonly List<TextBookImage> _leftPageImages;
        private readonly List<TextBookImage> _rightPageImages;
        private readonly TextBookImage _chart;
        /// <summary>
        /// Empty left-side page that TurnTo shows opposite the glossary, contents or index page;
        /// its ZIndex is never changed here.
        /// </summary>
        private TextBookPage _blankPage;
        private readonly Sidebar _sidebar;

        /// <summary>
        /// Each side's graphics, aid locations and captions are matched by index, so every location
        /// and caption list needs at least as many entries as its graphics list. The chart and
        /// sidebar graphics are optional.
        /// </summary>
        public TextBook(Activity activity, ITextBookData data, IGraphic background, List<IGraphic> leftPageGraphs, List<IGraphic> rightPageGraphs,
            IGraphic chart = null, IGraphic sidebarBg = null)
        {
            _activity = activity;
            Data = data;
            Background = background;
            _leftPageImages = CreateVisualAids(leftPageGraphs, Data.LeftPageAidLocs, Data.LeftPageCaptions);
            _rightPageImages = CreateVisualAids(rightPageGraphs, Data.RightPageAidLocs, Data.RightPageCaptions);
            _chart = CreateChart(chart);
            _sidebar = CreateSidebar(sidebarBg);
        }

        /// <summary>
        /// Every page is hidden and disabled first, and then only the target pages are raised, so
        /// at most one pair sits at ZIndex 1. When the target page is null, the current pages keep
        /// their old values even though everything was hidden.
        /// </summary>
        public void TurnTo(ContentType section)
        {
            HideAllPages();
            DisableAllPages();
            
            switch (section)
            {
                case ContentType.Section:
                    if (ReadablePages[0] != null)
                    {
                        ReadablePages[0].ZIndex = 1;
                        CurrentLeftPage = ReadablePages[0];
                    }
                    if (ReadablePages[0] != null)
                    {
                        ReadablePages[1].ZIndex = 1;
                        CurrentRightPage = ReadablePages[1];
                    }
                    // For the section view, the contents tab moves to the left and the glossary
                    // tab to the right. The index view later moves the glossary tab back to the
                    // left, and the glossary and contents views leave tab sides untouched. These
                    // lines read ToCTab and GlossaryTab, so BuildTabs must have created them.
                    if (ToCTab.Side == Side.Right)
                    {
                        ToCTab.Side = Side.Left;
                    }

                    if (GlossaryTab.Side != Side.Right) GlossaryTab.Side = Side.Right;
                    break;
                case ContentType.Glossary:
                    if (Glossary != null)
                    {
                        Glossary.ZIndex = 1;
                        CurrentLeftPage = _blankPage;
                        CurrentRightPage = Glossary;
                    }
                    break;
                case ContentType.TableOfContents:
                    if (ToC != null)
                    {
                        ToC.ZIndex = 1;
                        CurrentLeftPage = _blankPage;
                        CurrentRightPage = ToC;
                    }
                    break;
                case ContentType.Index:
                    if (Index != null)
                    {
                        Index.ZIndex = 1;
                        CurrentLeftPage = _blankPage;
                        CurrentRightPage = Index;
                    }
                    if(GlossaryTab.Side != Side.Left) GlossaryTab.Side = Side.Left;
                    break;
            }
        }

        /// <summary>
        /// Lowering to -1 is the hidden state that TurnTo reverses with 1 for the pages it chooses
        /// to show.
        /// </summary>
        public void HideAllPages()
        {
            if (ReadablePages[0] != null)
            {
                ReadablePages[0].ZIndex = -1;
            }

            if (ReadablePages[0] != null)
            {
                ReadablePages[1].ZIndex = -1;
            }

            if (Glossary != null)
            {
                Glossary.ZIndex = -1;
            }

            if (ToC != null)
            {
                ToC.ZIndex = -1;
            }

            if (Index != null)
            {
                Index.ZIndex = -1;
            }
        }

        /// <summary>
        /// Both readable pages are disabled together through the array; the other pages are skipped
        /// when they have not been built.
        /// </summary>
        public void DisableAllPages()
        {
            if (ToC != null)
            {
                ToC.Disable();
            }

            if (ReadablePages[0] != null)
            {
                ReadablePages.ToList().ForEach(page => page.Disable());
            }

            if (Glossary != null)
            {
                Glossary.Disable();
            }

            if (Index != null)
            {
                Index.Disable();
            }
        }

        /// <summary>
        /// Only the pair last chosen by TurnTo is disabled; every other page is left as it is.
        /// </summary>
        public void DisableCurrentPages()
        {
            if (CurrentLeftPage != null) CurrentLeftPage.Disable();
            if (CurrentRightPage != null) CurrentRightPage.Disable();
        }

        /// <summary>
        /// For each graphic i, this builds an image with caption i, places it at location i and
        /// hides it. For example, two graphics give two hidden images at locations[0] and
        /// locations[1]. An empty graphics list gives an empty list.
        /// </summary>
        private List<TextBookImage> CreateVisualAids(List<IGraphic> graphics, List<Point> locations, List<string> captions)
        {
            var images = new List<TextBookImage>();
            for (var i = 0; i < graphics.Count; i++)
            {
                images.Add(new TextBookImage(_activity, graphics[i], captions[i], true));
                images[i].PageLocation = locations[i];
                images[i].Visible = false;
            }
            return images;
        }

        /// <summary>
        /// Whether a chart exists depends on ChartLoc, not on the graphic. When ChartLoc is the
        /// default Point, the method returns null even if a chart graphic was passed.
        /// </summary>
        private TextBookImage CreateChart(IGraphic chart)
        {
            return Data.ChartLoc != default(Point)
                ? new TextBookImage(_activity, chart, null, true)
                {
                    PageLocation = Data.ChartLoc,
                    Visible = false
                }
                : null;
        }

        /// <summary>
        /// With no sidebar text the result is null, and the readable pages receive null for it.
        /// </summary>
        private Sidebar CreateSidebar(IGraphic sidebarBg)
        {
            if (Data.SidebarText != null)
            {
                // Splitting on newlines while dropping empty entries means blank lines do not
                // count. For example, "A\n\nB" gives ["A", "B"]. The first two pieces go to the
                // Sidebar, and any later pieces are ignored.
                var sidebarTexts = Data.SidebarText.Split(new[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
                return new Sidebar(_activity, sidebarBg, sidebarTexts[0], sidebarTexts[1], true, "")
                {
                    PageLocation = Data.SidebarLoc
                };
            }
            return null;
        }

        /// <summary>
        /// A tab is built only when its graphic and its matching data section both exist. Otherwise
        /// the field stays null, and the Enable, Disable and Highlight helpers skip it. The flipped
        /// graphics are optional and go straight to each tab.
        /// </summary>
        public void BuildTabs(IGraphic tocTab, IGraphic glossTab, IGraphic indexTab, IGraphic tocTabFlipped = null,
            IGraphic glossTabFlipped = null, IGraphic indexTabFlipped = null)
        {
            if (tocTab != null && Data.TableOfContents != null)
            {
                ToCTab = new TextBookTab(tocTab, TextBookTabType.ToCTab, tocTabFlipped);
            }
            if (glossTab != null && Data.GlossaryWords != null)
            {
                GlossaryTab = new TextBookTab(glossTab, TextBookTabType.GlossTab, glossTabFlipped);
            }
            if (indexTab != null && Data.Index != null)
            {
                IndexTab = new TextBookTab(indexTab, TextBookTabType.IndexTab, indexTabFlipped);
            }
        }

        public void EnableAllTabs()
        {
            if (ToCTab != null)
            {
                ToCTab.Enable();
            }
            if (GlossaryTab != null)
            {
                GlossaryTab.Enable();
            }
            if (IndexTab != null)
            {
                IndexTab.Enable();
            }
        }

        public void DisableAllTabs()
        {
            if (ToCTab != null)
            {
                ToCTab.Disable();
            }
            if (GlossaryTab != null)
            {
                GlossaryTab.Disable();
            }
            if (IndexTab != null)
            {
                IndexTab.Disable();
            }
        }

        public void HighlightAllTabs()
        {
            if (ToCTab != null)
            {
                ToCTab.Highlight();
            }
            if (GlossaryTab != null)
            {
                GlossaryTab.Highlight();
            }
            if (IndexTab != null)
            {
                IndexTab.Highlight();
            }
        }

        /// <summary>
        /// Besides removing the highlight, this stops any flashing on each tab's visible graphic.
        /// </summary>
        public void UnhighlightAllTabs()
        {
            if (ToCTab != null)
            {
                ToCTab.Unhighlight();
                ToCTab.VisibleTab.StopFlashing();
            }
            if (GlossaryTab != null)
            {
                GlossaryTab.Unhighlight();
                GlossaryTab.VisibleTab.StopFlashing();
            }
            if (IndexTab != null)
            {
                IndexTab.Unhighlight();
                IndexTab.VisibleTab.StopFlashing();
            }
        }

        /// <summary>
        /// Each Build method runs only while its target is still null, so calling this again builds
        /// nothing new. The blank page comes first because TurnTo pairs it with the glossary, index
        /// and contents pages.
        /// </summary>
        public void BuildAllPages()
        {
            BuildBlankPage();
            BuildGlossary();
            BuildIndex();
            BuildReadablePages();
            BuildToC();
        }

        public void BuildGlossary()
        {
            if (Glossary == null && Data.GlossaryWords != null)
            {
                // Every page in this class is created with the same size arguments, 355 and 547.
                Glossary = new GlossaryPage(_activity, this, Data.GlossaryWords, 355, 547);
                Glossary.PlacePage();
            }
        }

        public void BuildToC()
        {
            if (ToC == null && Data.TableOfContents != null)
            {
                ToC = new TableOfContentsPage(_activity, this, Data.Title, Data.TableOfContents, 355, 547);
                ToC.PlacePage();
            }
        }

        public void BuildIndex()
        {
            if (Index == null && Data.Index != null)
            {
                Index = new IndexPage(_activity, this, Data.Index, 355, 547);
                Index.PlacePage();
            }
        }

        /// <summary>
        /// DataSet decides where the chart and sidebar go. Value 1 uses neither. Value 2 puts the
        /// chart on the right page. Values 3 to 5 put both the chart and the sidebar on the right
        /// page. Value 6 puts the chart on the left page and the sidebar on the right page.
        /// </summary>
        public void BuildReadablePages()
        {
            if (ReadablePages == null && Data.HeadingsAndText != null)
            {
                ReadablePages = new ReadablePage[2];
                switch (_activity.DataSet)
                {
                    case 1:
                        ReadablePages[0] = new ReadablePage(_activity, this, Side.Left, _leftPageImages, Data.HeadingsAndText,
                            null, null, 355, 547, Data.ChartHeadings, Data.DisabledSectionHeadings);
                        ReadablePages[1] = new ReadablePage(_activity, this, Side.Right, _rightPageImages,
                            Data.HeadingsAndText, null, null, 355, 547, Data.ChartHeadings, Data.DisabledSectionHeadings);
                        break;
                    case 2:
                        ReadablePages[0] = new ReadablePage(_activity, this, Side.Left, _leftPageImages,
                            Data.HeadingsAndText, null, null, 355, 547, Data.ChartHeadings, Data.DisabledSectionHeadings);
                        ReadablePages[1] = new ReadablePage(_activity, this, Side.Right, _rightPageImages,
                            Data.HeadingsAndText, _chart, null, 355, 547, Data.ChartHeadings, Data.DisabledSectionHeadings);
                        break;
                    case 3:
                    case 4:
                    case 5:
                        ReadablePages[0] = new ReadablePage(_activity, this, Side.Left, _leftPageImages,
                            Data.HeadingsAndText, null, null, 355, 547, Data.ChartHeadings, Data.DisabledSectionHeadings);
                        ReadablePages[1] = new ReadablePage(_activity, this, Side.Right, _rightPageImages,
                            Data.HeadingsAndText, _chart, _sidebar, 355, 547, Data.ChartHeadings, Data.DisabledSectionHeadings);
                        break;
                    case 6:
                        ReadablePages[0] = new ReadablePage(_activity, this, Side.Left, _leftPageImages,
                            Data.HeadingsAndText, _chart, null, 355, 547, Data.ChartHeadings, Data.DisabledSectionHeadings);
                        ReadablePages[1] = new ReadablePage(_activity, this, Side.Right, _rightPageImages,
                            Data.HeadingsAndText, null, _sidebar, 355, 547, Data.ChartHeadings, Data.DisabledSectionHeadings);
                        break;
                }
                //link up pages
                ReadablePages[0].SiblingPage = ReadablePages[1];
                // The pages are linked to each other before placement and filling, so each can
                // reach its sibling while laying out text.
                ReadablePages[1].SiblingPage = ReadablePages[0];
                //place up pages 
                ReadablePages[0].PlacePage();
                ReadablePages[1].PlacePage();
                //fill with text
                ReadablePages[0].PopulateParagraphs(0);
                // The right page starts one paragraph after the left page's last one. For example,
                // if the left page ends at paragraph 4, the right page begins at paragraph 5.
                ReadablePages[1].PopulateParagraphs(ReadablePages[0].EndingParagraph + 1);

                // This reads Data.GlossaryWords without a null check, so readable pages need
                // glossary data.
                var glossaryCorrectWords = ReadablePages[0].BoldGlossaryWords(Data.GlossaryWords.Keys.ToList(), Data.CorrectGlossWord);

                // Words returned by the left page are removed before the right page bolds. For
                // example, with keys {a, b, c} and {a} returned, the right page works only with
                // {b, c}.
                ReadablePages[1].BoldGlossaryWords(Data.GlossaryWords.Keys
                    .Except(glossaryCorrectWords).ToList(), Data.CorrectGlossWord);
            }
        }

        /// <summary>
        /// The blank page gets null where other pages get content, and it is placed on the left
        /// side.
        /// </summary>
        public void BuildBlankPage()
        {
            if (_blankPage == null)
            {
                _blankPage = new TextBookPage(_activity, this, Side.Left, null, 355, 547);
            }
        }

        /// <summary>
        /// Background must implement IDisposable for the cast to work. The index, index tab, chart
        /// and sidebar are released only when they exist. The tabs, contents and glossary pages,
        /// both readable pages and every left and right image are released with no null check, so
        /// they must have been built.
        /// </summary>
        public void Dispose()
        {
            ((IDisposable)Background).Dispose();
            ToCTab.Dispose();
            GlossaryTab.Dispose();
            ToC.Dispose();
            Glossary.Dispose();
            ReadablePages[0].Dispose();
            ReadablePages[1].Dispose();
            foreach (var image in _leftPageImages)
            {
                image.Dispose();
            }
            foreach (var image in _rightPageImages)
            {
                image.Dispose();
            }
            if (Index != null)
            {
                Index.Dispose();
            }
            if (IndexTab != null)
            {
                IndexTab.Dispose();
            }
            if (_chart != null)
            {
                _chart.Dispose();
            }
            if (_sidebar != null)
            {
                _sidebar.Dispose();
            }
        }
    }
}
