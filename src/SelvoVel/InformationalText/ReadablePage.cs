/*
 * Models one page of a book: it lays out as many of a shared list of heading and body strings as
 * fit on its background, then sends presses on those texts and on its images, chart and sidebar
 * out through the page's own events. The constructor moves the images, chart and sidebar onto the
 * page background and forwards their press events. PopulateParagraphs sorts each string into a
 * page heading, a section heading or body text, builds its paragraph, and attaches handlers. Each
 * attached delegate is recorded per text so that the Disable...Events methods can later detach
 * that exact delegate. The remaining methods enable, disable, highlight, flash, gray and dispose
 * groups of texts and images. Most of them read SectionHeadings and Paragraphs without a null
 * check, so PopulateParagraphs must have run past its off-screen check before they are called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex.Manager;
using ValneRex.Sprites;

namespace SelvoVel.InformationalText
{
    /// <summary>
    /// Represents one page in a book.  The page is ready to have its text
    /// modified as needed.
    /// </summary>
    public class ReadablePage : TextBookPage, IDisposable
    {
        /// <summary>
        /// Every heading and paragraph string of the section, not just this page's.
        /// PopulateParagraphs reads it by index from StartingParagraph onward, and the string
        /// extensions IsPageHeading and IsSectionHeading decide how each entry is laid out.
        /// </summary>
        private readonly List<string> _headingsAndText;
        /// <summary>
        /// Page-heading text locations captured when a press begins, in the same order as
        /// PageHeading.Texts. The press-ended handler restores them by index, so the order of this
        /// list and the order of the texts must match.
        /// </summary>
        private List<Point> _oldLocs;
        #region Input Event Definitions
        /// <summary>
        /// Subscriber lists behind the public events below. The custom add/remove accessors keep
        /// the delegates here so that the constructor lambdas and the Setup...Events methods can
        /// raise them with RaiseEvent.
        /// </summary>
        private EventHandler<PageHeadingEventArgs> _pageHeadingPressBegan;
        private EventHandler<PageHeadingEventArgs> _pageHeadingPressEnded;
        private EventHandler<PageHeadingEventArgs> _pageHeadingPressed;

        private EventHandler<SectionHeadingEventArgs> _sectionHeadingPressBegan;
        private EventHandler<SectionHeadingEventArgs> _sectionHeadingPressEnded;
        private EventHandler<SectionHeadingEventArgs> _sectionHeadingPressed;

        private EventHandler<ParagraphEventArgs> _paragraphPressBegan;
        private EventHandler<ParagraphEventArgs> _paragraphPressEnded;
        private EventHandler<ParagraphEventArgs> _paragraphPressed;

        private EventHandler<SidebarEventArgs> _sidebarPressBegan;
        private EventHandler<SidebarEventArgs> _sidebarPressEnded;
        private EventHandler<SidebarEventArgs> _sidebarPressed;

        private EventHandler<CaptionEventArgs> _captionPressBegan;
        private EventHandler<CaptionEventArgs> _captionPressEnded;
        private EventHandler<CaptionEventArgs> _captionPressed;

        private EventHandler<PhotoEventArgs> _photoPressBegan;
        private EventHandler<PhotoEventArgs> _photoPressEnded;
        private EventHandler<PhotoEventArgs> _photoPressed;

        /// <summary>
        /// Each accessor only adds or removes the caller's handler on the matching private field.
        /// Subscribers are notified only once a lambda built in the constructor or a Setup method
        /// raises that field.
        /// </summary>
        public event EventHandler<PageHeadingEventArgs> PageHeadingPressBegan
        {
            add { _pageHeadingPressBegan += value; }
            remove { _pageHeadingPressBegan -= value; }
        }

        public event EventHandler<PageHeadingEventArgs> PageHeadingPressEnded
        {
            add { _pageHeadingPressEnded += value; }
            remove { _pageHeadingPressEnded -= value; }
        }

        public event EventHandler<PageHeadingEventArgs> PageHeadingPressed
        {
            add { _pageHeadingPressed += value; }
            remove { _pageHeadingPressed -= value; }            
        }

        public event EventHandler<SectionHeadingEventArgs> SectionHeadingPressBegan
        {
            add { _sectionHeadingPressBegan += value; }
            remove { _sectionHeadingPressBegan -= value; }
        }

        public event EventHandler<SectionHeadingEventArgs> SectionHeadingPressEnded
        {
            add { _sectionHeadingPressEnded += value; }
            remove { _sectionHeadingPressEnded -= value; }
        }

        public event EventHandler<SectionHeadingEventArgs> SectionHeadingPressed
        {
            add { _sectionHeadingPressed += value; }
            remove { _sectionHeadingPressed -= value; }
        }

        public event EventHandler<ParagraphEventArgs> ParagraphPressBegan
        {
            add { _paragraphPressBegan += value; }
            remove { _paragraphPressBegan -= value; }
        }

        public event EventHandler<ParagraphEventArgs> ParagraphPressEnded
        {
            add { _paragraphPressEnded += value; }
            remove { _paragraphPressEnded -= value; }
        }

        public event EventHandler<ParagraphEventArgs> ParagraphPressed
        {
            add { _paragraphPressed += value; }
            remove { _paragraphPressed -= value; }
        }

        public event EventHandler<SidebarEventArgs> SidebarPressBegan
        {
            add { _sidebarPressBegan += value; }
            remove { _sidebarPressBegan -= value; }
        }

        public event EventHandler<SidebarEventArgs> SidebarPressEnded
        {
            add { _sidebarPressEnded += value; }
            remove { _sidebarPressEnded -= value; }
        }

        public event EventHandler<SidebarEventArgs> SidebarPressed
        {
            add { _sidebarPressed += value; }
            remove { _sidebarPressed -= value; }
        }

        public event EventHandler<CaptionEventArgs> CaptionPressBegan
        {
            add { _captionPressBegan += value; }
            remove { _captionPressBegan -= value; }
        }

        public event EventHandler<CaptionEventArgs> CaptionPressEnded
        {
            add { _captionPressEnded += value; }
            remove { _captionPressEnded -= value; }
        }

        public event EventHandler<CaptionEventArgs> CaptionPressed
        {
            add { _captionPressed += value; }
            remove { _captionPressed -= value; }
        }

        public event EventHandler<PhotoEventArgs> PhotoPressBegan
        {
            add { _photoPressBegan += value; }
            remove { _photoPressBegan -= value; }
        }

        public event EventHandler<PhotoEventArgs> PhotoPressEnded
        {
            add { _photoPressEnded += value; }
            remove { _photoPressEnded -= value; }
        }

        public event EventHandler<PhotoEventArgs> PhotoPressed
        {
            add { _photoPressed += value; }
            remove { _photoPressed -= value; }
        }

        #endregion
        #region Event Handlers
        /// <summary>
        /// Each text mapped to the delegate instance attached to it. Removing a C# event handler
        /// needs the same delegate object that was added, and a freshly written lambda would not
        /// match, so the Disable...Events methods look the delegate up here. Dictionary.Add throws
        /// if the same text is registered twice.
        /// </summary>
        private readonly Dictionary<IText, EventHandler<PressEventArgs>> _pageHeadingPressBeganEventHandler;
        private readonly Dictionary<IText, EventHandler<PressEventArgs>> _pageHeadingPressMovedEventHandler;
        private readonly Dictionary<IText, EventHandler<PressEventArgs>> _pageHeadingPressEndedEventHandler;
        private readonly Dictionary<IText, EventHandler<PressEventArgs>> _pageHeadingPressedEventHandler;

        private readonly Dictionary<IText, EventHandler<PressEventArgs>> _sectionHeadingPressBeganEventHandler;
        private readonly Dictionary<IText, EventHandler<PressEventArgs>> _sectionHeadingPressEndedEventHandler;
        private readonly Dictionary<IText, EventHandler<PressEventArgs>> _sectionHeadingPressedEventHandler;

        private readonly Dictionary<IText, EventHandler<PressEventArgs>> _paragraphPressBeganEventHandler;
        private readonly Dictionary<IText, EventHandler<PressEventArgs>> _paragraphPressEndedEventHandler;
        private readonly Dictionary<IText, EventHandler<PressEventArgs>> _paragraphPressedEventHandler;
        #endregion
        #region Properties
        /// <summary>
        /// The page heading paragraph.
        /// </summary>
        public TextBookParagraph PageHeading { get; set; }
        
        /// <summary>
        /// The section heading paragraphs on the page.
        /// </summary>
        public List<TextBookParagraph> SectionHeadings { get; set; }

        /// <summary>
        /// The remaining paragraphs on the page.
        /// </summary>
        public List<TextBookParagraph> Paragraphs { get; set; }

        /// <summary>
        /// The images that appear on the page.
        /// </summary>
        public List<TextBookImage> Images { get; private set; }

        /// <summary>
        /// The chart that appears on the page.
        /// </summary>
        public TextBookImage Chart { get; private set; }

        /// <summary>
        /// The sidebar that appears on the page.
        /// </summary>
        public Sidebar Sidebar { get; private set; }

        /// <summary>
        /// The index of the first paragraph populated on the page.
        /// </summary>
        public int StartingParagraph { get; private set; }

        /// <summary>
        /// The index of the last paragraph populated on the page.
        /// </summary>
        public int EndingParagraph { get; private set; }

        /// <summary>
        /// The Text object that represents the correct glossary word.
        /// </summary>
        public IText CorrectGlossaryText { get; private set; }

        /// <summary>
        /// The headings of the charts that have dedicated codepaths.  If your heading isn't on this array, it
        /// won't behave like the charts are supposed to behave.
        /// </summary>
        private string[] _chartHeadings { get; set; }

        /// <summary>
        /// Hard-coded headings that should be disabled from game play.
        /// </summary>
        private string[] _disableHeadings { get; set; }
        #endregion
        /// <summary>
        /// Constructs a new ReadablePage object based on the given book, side, images, and chart.
        /// </summary>
        /// <param name="activity">The Activity that uses this ReadablePage.</param>
        /// <param name="parentBook">The TextBook that this Page belongs to.</param>
        /// <param name="side">The side of the book that this Page is on.</param>
        /// <param name="images">A list of the images on this page.</param>
        /// <param name="headingsAndText">The headings and paragraph text of the book.</param>
        /// <param name="chart">The chart object.</param>
        /// <param name="sidebar">The sidebar object.</param>
        /// <param name="width">The width of the page.</param>
        /// <param name="height">The height of the page.</param>
        /// <param name="chartHeadings">An array of the chart headings for this page.  Used for some page-specific logic.</param>
        /// <param name="disableHeadings">An array of hard-coded headings that are disabled from gameplay.</param>
        public ReadablePage(Activity activity, TextBook parentBook, Side side,
            List<TextBookImage> images, List<string> headingsAndText, TextBookImage chart = null, Sidebar sidebar = null,
            double width = 355, double height = 547, string[] chartHeadings = null, string[] disableHeadings = null)
            : base(activity, parentBook, side, null, width, height)
        {
            // Marks this page as section content for the base page type.
            Type = ContentType.Section;
            
            // Images is iterated without a null check here and in many methods below, so callers
            // must pass a list, which may be empty. Chart and Sidebar may be null, and each use of
            // them checks for that.
            Images = images;
            Chart = chart;
            Sidebar = sidebar;
            _headingsAndText = headingsAndText;
            _chartHeadings = chartHeadings;
            _disableHeadings = disableHeadings;
            
            // Created once per page and never cleared, so entries from every PopulateParagraphs
            // call stay in them for the page's lifetime.
            _pageHeadingPressBeganEventHandler = new Dictionary<IText, EventHandler<PressEventArgs>>();
            _pageHeadingPressMovedEventHandler = new Dictionary<IText, EventHandler<PressEventArgs>>();
            _pageHeadingPressEndedEventHandler = new Dictionary<IText, EventHandler<PressEventArgs>>();
            _pageHeadingPressedEventHandler = new Dictionary<IText, EventHandler<PressEventArgs>>();

            _sectionHeadingPressBeganEventHandler = new Dictionary<IText, EventHandler<PressEventArgs>>();
            _sectionHeadingPressEndedEventHandler = new Dictionary<IText, EventHandler<PressEventArgs>>();
            _sectionHeadingPressedEventHandler = new Dictionary<IText, EventHandler<PressEventArgs>>();
            
            _paragraphPressBeganEventHandler = new Dictionary<IText, EventHandler<PressEventArgs>>();
            _paragraphPressEndedEventHandler = new Dictionary<IText, EventHandler<PressEventArgs>>();
            _paragraphPressedEventHandler = new Dictionary<IText, EventHandler<PressEventArgs>>();

            // Each image is reparented onto the page background and made visible. Its caption and
            // photo presses are then forwarded, but only for the parts that exist, so an image
            // without a Caption raises no caption events.
            foreach (var image in Images)
            {
                image.ChangeParentTo(Background);
                image.Visible = true;

                if (image.Caption != null)
                {
                    // The forwarded args are new and empty and the image's sender passes through
                    // unchanged, so listeners must tell captions apart by the sender.
                    image.CaptionPressBegan += (s, e) => _captionPressBegan.RaiseEvent(s, new CaptionEventArgs());
                    image.CaptionPressEnded += (s, e) => _captionPressEnded.RaiseEvent(s, new CaptionEventArgs());
                    image.CaptionPressed += (s, e) => _captionPressed.RaiseEvent(s, new CaptionEventArgs());
                }

                if (image.Graphic != null)
                {
                    image.PhotoPressBegan += (s, e) => _photoPressBegan.RaiseEvent(s, new PhotoEventArgs());
                    image.PhotoPressEnded += (s, e) => _photoPressEnded.RaiseEvent(s, new PhotoEventArgs());
                    image.PhotoPressed += (s, e) => _photoPressed.RaiseEvent(s, new PhotoEventArgs());
                }
            }

            // The chart is placed like an image, but only its photo presses are forwarded, and
            // they go through the same Photo events as the images. Only the sender distinguishes a
            // chart press from an image press.
            if (Chart != null)
            {
                Chart.ChangeParentTo(Background);
                Chart.Visible = true;
                Chart.PhotoPressBegan += (s, e) => _photoPressBegan.RaiseEvent(s, new PhotoEventArgs());
                Chart.PhotoPressEnded += (s, e) => _photoPressEnded.RaiseEvent(s, new PhotoEventArgs());
                Chart.PhotoPressed += (s, e) => _photoPressed.RaiseEvent(s, new PhotoEventArgs());
            }

            if (Sidebar != null)
            {
                Sidebar.ChangeParentTo(Background);
                Sidebar.Visible = true;
                // The heading and content are made visible explicitly along with the sidebar
                // itself.
                Sidebar.Heading.Visible = Sidebar.Content.Visible = true;
                Sidebar.PressBegan += (s, e) => _sidebarPressBegan.RaiseEvent(s, new SidebarEventArgs());
                Sidebar.PressEnded += (s, e) => _sidebarPressEnded.RaiseEvent(s, new SidebarEventArgs());
                Sidebar.Pressed += (s, e) => _sidebarPressed.RaiseEvent(s, new SidebarEventArgs());
            }
            
            // Starts empty; the page-heading press handlers fill and clear it around each press.
            _oldLocs = new List<Point>();
        }

        /// <summary>
        /// Creates paragraphs at the asked-for location.
        /// </summary>
        /// <param name="startingParagraph">The paragraph that the method should start populating at.</param>
        public void PopulateParagraphs(int startingParagraph)
        {
            // don't populate the paragraphs if the page's background is off-screen.
            if (Background.ScreenX < 0 || Background.ScreenX > 800 ||
                Background.ScreenY < 0 || Background.ScreenY > 600 || !Background.Visible)
            {
                // Returns without laying anything out when the background's screen origin is
                // outside 0–800 by 0–600 or the background is hidden. For example, ScreenX = 810
                // returns here. StartingParagraph, SectionHeadings and Paragraphs then keep their
                // earlier values, which are null or zero on a first call.
                return;
            }

            // The lists are replaced on every call. Paragraph objects from an earlier call are not
            // disposed here.
            StartingParagraph = startingParagraph;
            SectionHeadings = new List<TextBookParagraph>();
            Paragraphs = new List<TextBookParagraph>();
            // Vertical layout cursor. It starts 4 units below the top of the background, each new
            // paragraph is placed at it, and it then moves to that paragraph's bottom edge.
            var nextParagraphY = (double)4;
            for (var i = StartingParagraph; i < _headingsAndText.Count; i++)
            {
                // The paragraph is created with its index into _headingsAndText and the current
                // cursor, before its kind is decided, so all three kinds share the same
                // construction.
                var paragraph = new TextBookParagraph(Activity, this, _headingsAndText[i], ParentBook.Data.ParaFontSize, i, nextParagraphY);

                if (_headingsAndText[i].IsPageHeading())
                {
                    // If several page headings fall on one page, only the last is kept in
                    // PageHeading. This assignment must come before SetupPageHeadingEvents because
                    // that method reads PageHeading.Texts.
                    PageHeading = paragraph;
                    SetupPageHeadingEvents();
                    nextParagraphY = PageHeading.Location.Y + PageHeading.Height;
                }
                else if (_headingsAndText[i].IsSectionHeading())
                {
                    SectionHeadings.Add(paragraph);
                    
                    // Only the first text of a section heading gets handlers; any further texts of
                    // that heading stay unwired.
                    SetupSectionHeadingEvents(SectionHeadings.Last().Texts.First());

                    nextParagraphY = SectionHeadings.Last().Location.Y + SectionHeadings.Last().Height;
                }
                else
                {
                    Paragraphs.Add(paragraph);

                    // Every text of a body paragraph is wired, so a press on any line can report a
                    // bolded word.
                    Paragraphs.Last().Texts.ForEach(SetupParagraphEvents);

                    nextParagraphY = Paragraphs.Last().Location.Y + Paragraphs.Last().Height;
                }

                // Stops once the cursor plus a 43-unit margin (35 + 8) passes the background
                // height. With height 547, a paragraph ending at Y = 510 gives 553 > 547, so
                // EndingParagraph becomes its index. The check runs after the paragraph was added,
                // so that paragraph stays on the page. If the strings run out first,
                // EndingParagraph keeps its previous value.
                if (nextParagraphY + 35 + 8 > Background.Height)
                {
                    EndingParagraph = i;
                    break;
                }
            }
        }

        /// <summary>
        /// Sets up the page heading events; the heading texts return to their original locations when a press ends.
        /// </summary>
        private void SetupPageHeadingEvents()
        {
            // One delegate instance is shared by every page-heading text. On press start it
            // snapshots all heading text locations in order before raising the event, so a later
            // drag can be undone. Heading is the text instance under the press point.
            EventHandler<PressEventArgs> pressBegan = (s, e) =>
            {
                foreach (var text in PageHeading.Texts)
                {
                    _oldLocs.Add(text.Location);
                }
                _pageHeadingPressBegan.RaiseEvent(s, new PageHeadingEventArgs
                {
                    Heading = (s as IText).GetTextInstanceAtPoint(e.Point).Text
                });
            };

            // Raises the ended event first, so listeners still see where the text was dropped, and
            // then moves every heading text back to its snapshot. This relies on exactly one
            // pressBegan snapshot since the last clear, because _oldLocs[i] is paired with
            // Texts[i].
            EventHandler<PressEventArgs> pressEnded = (s, e) =>
            {
                _pageHeadingPressEnded.RaiseEvent(s, new PageHeadingEventArgs
                {
                    Heading = (s as IText).GetTextInstanceAtPoint(e.Point).Text
                });

                for (var i = 0; i < PageHeading.Texts.Count; i++)
                {
                    var text = PageHeading.Texts[i];
                    text.Location = _oldLocs[i];
                }
                // Cleared so the next press starts a fresh snapshot instead of appending to this
                // one.
                _oldLocs.Clear();
            };

            EventHandler<PressEventArgs> pressed = (s, e) => _pageHeadingPressed.RaiseEvent(s, new PageHeadingEventArgs
            {
                Heading = (s as IText).GetTextInstanceAtPoint(e.Point).Text
            });

            // The same three delegates are attached to each heading text and recorded under that
            // text, so DisablePageHeadingEvents can detach them one text at a time.
            foreach (var text in PageHeading.Texts)
            {
                text.PressBegan += pressBegan;
                text.PressEnded += pressEnded;
                text.Pressed += pressed;

                _pageHeadingPressBeganEventHandler.Add(text, pressBegan);
                _pageHeadingPressEndedEventHandler.Add(text, pressEnded);
                _pageHeadingPressedEventHandler.Add(text, pressed);
            }
        }

        /// <summary>
        /// Allows the user to move the page heading.
        /// </summary>
        public void EnablePageHeadingMoveEvent()
        {
            // Dragging is turned on for each page-heading text. The press-ended handler still
            // snaps the texts back to their start positions. PageHeading must be set, since it is
            // read without a null check.
            foreach (var text in PageHeading.Texts)
            {
                text.Dragging.IsEnabled = true;
            }
        }

        /// <summary>
        /// Prevents the user from moving the page heading.
        /// </summary>
        public void DisablePageHeadingMoveEvent()
        {
            foreach (var text in PageHeading.Texts)
            {
                text.Dragging.IsEnabled = false;
            }
        }

        /// <summary>
        /// Detaches the recorded handlers from one page-heading text. The ContainsKey checks make a
        /// text that was never wired a no-op. The dictionary entries are kept after detaching.
        /// </summary>
        public void DisablePageHeadingEvents(IText pageHeading)
        {
            if (_pageHeadingPressBeganEventHandler.ContainsKey(pageHeading))
            {
                pageHeading.PressBegan -= _pageHeadingPressBeganEventHandler[pageHeading];
            }

            if (_pageHeadingPressMovedEventHandler.ContainsKey(pageHeading))
            {
                pageHeading.PressMoved -= _pageHeadingPressMovedEventHandler[pageHeading];
            }

            if (_pageHeadingPressEndedEventHandler.ContainsKey(pageHeading))
            {
                pageHeading.PressEnded -= _pageHeadingPressEndedEventHandler[pageHeading];
            }

            if (_pageHeadingPressedEventHandler.ContainsKey(pageHeading))
            {
                pageHeading.Pressed -= _pageHeadingPressedEventHandler[pageHeading];
            }
        }

        private void SetupSectionHeadingEvents(IText sectionHeading)
        {
            // Chart headings get no handlers and no dictionary entries, so they never raise
            // section-heading events and DisableSectionHeadingEvents ignores them.
            if (IsChartHeading(sectionHeading))
            {
                return;
            }

            // The heading string is read once, at setup. Every later event reports this string,
            // even if the text changes afterwards.
            var heading = sectionHeading.GetText();

            // Unlike the page-heading events, these carry the press point along with the heading
            // string.
            var pressBegan = new EventHandler<PressEventArgs>((s, e) => _sectionHeadingPressBegan.RaiseEvent(s, new SectionHeadingEventArgs
            {
                SectionHeading = heading,
                Point = e.Point
            }));

            var pressEnded = new EventHandler<PressEventArgs>((s, e) => _sectionHeadingPressEnded.RaiseEvent(s, new SectionHeadingEventArgs
            {
                SectionHeading = heading,
                Point = e.Point
            }));

            var pressed = new EventHandler<PressEventArgs>((s, e) => _sectionHeadingPressed.RaiseEvent(s, new SectionHeadingEventArgs
            {
                SectionHeading = heading,
                Point = e.Point
            }));

            sectionHeading.PressBegan += pressBegan;
            sectionHeading.PressEnded += pressEnded;
            sectionHeading.Pressed += pressed;

            _sectionHeadingPressBeganEventHandler.Add(sectionHeading, pressBegan);
            _sectionHeadingPressEndedEventHandler.Add(sectionHeading, pressEnded);
            _sectionHeadingPressedEventHandler.Add(sectionHeading, pressed);
        }

        public void DisableSectionHeadingEvents(IText sectionHeading)
        {
            // Detaches only the delegates recorded for this text; texts without entries, such as
            // chart headings, are skipped.
            if (_sectionHeadingPressBeganEventHandler.ContainsKey(sectionHeading))
            {
                sectionHeading.PressBegan -= _sectionHeadingPressBeganEventHandler[sectionHeading];
            }

            if (_sectionHeadingPressEndedEventHandler.ContainsKey(sectionHeading))
            {
                sectionHeading.PressEnded -= _sectionHeadingPressEndedEventHandler[sectionHeading];
            }

            if (_sectionHeadingPressedEventHandler.ContainsKey(sectionHeading))
            {
                sectionHeading.Pressed -= _sectionHeadingPressedEventHandler[sectionHeading];
            }
        }

        /// <summary>
        /// Sets up paragraph events such that if the user taps a bolded word, the app does something.
        /// </summary>
        /// <param name="text"></param>
        private void SetupParagraphEvents(IText text)
        {
            // The word is looked up in the sender at the press point, and the bold check uses the
            // text this handler was built for. The Began and Pressed events fire only for a
            // non-empty, bolded word.
            var pressBegan = new EventHandler<PressEventArgs>((s, e) =>
            {
                var word = (s as IText).GetTextInstanceAtPoint(e.Point).Text;

                if (!string.IsNullOrEmpty(word) && text.IsBolded(word))
                {
                    _paragraphPressBegan.RaiseEvent(s, new ParagraphEventArgs
                    {
                        Word = word
                    });
                }
            });

            // Unlike Began and Pressed, this fires for any non-empty word, bolded or not.
            // Listeners can therefore receive an ended event with no matching began.
            var pressEnded = new EventHandler<PressEventArgs>((s, e) =>
            {
                var word = (s as IText).GetTextInstanceAtPoint(e.Point).Text;

                if (!string.IsNullOrEmpty(word))
                {
                    _paragraphPressEnded.RaiseEvent(s, new ParagraphEventArgs
                    {
                        Word = word
                    });
                }
            });

            var pressed = new EventHandler<PressEventArgs>((s, e) =>
            {
                var word = (s as IText).GetTextInstanceAtPoint(e.Point).Text;

                if (!string.IsNullOrEmpty(word) && text.IsBolded(word))
                {
                    _paragraphPressed.RaiseEvent(s, new ParagraphEventArgs
                    {
                        Word = word
                    });
                }
            });

            text.PressBegan += pressBegan;
            text.PressEnded += pressEnded;
            text.Pressed += pressed;

            // Recorded so that DisableParagraphPressEvents and EnableParagraphPressEvents can
            // detach and reattach these exact delegates.
            _paragraphPressBeganEventHandler.Add(text, pressBegan);
            _paragraphPressEndedEventHandler.Add(text, pressEnded);
            _paragraphPressedEventHandler.Add(text, pressed);
        }

        /// <summary>
        /// This method disables paragraph press events EXCEPT on the texts that contain the given string.
        /// </summary>
        /// <param name="except"></param>
        public void DisableParagraphPressEvents(string except)
        {
            // Selects the paragraph texts whose string does not contain the except value, using an
            // ordinal, case-sensitive Contains, and detaches their recorded handlers. With an
            // empty except value every text contains it, so nothing is detached. A null except
            // value throws.
            foreach (var text in Paragraphs.SelectMany(paragraph => paragraph.Texts.Where(text => !text.GetText().Contains(except))))
            {
                if (_paragraphPressBeganEventHandler.ContainsKey(text))
                {
                    text.PressBegan -= _paragraphPressBeganEventHandler[text];
                }

                if (_paragraphPressEndedEventHandler.ContainsKey(text))
                {
                    text.PressEnded -= _paragraphPressEndedEventHandler[text];
                }

                if (_paragraphPressedEventHandler.ContainsKey(text))
                {
                    text.Pressed -= _paragraphPressedEventHandler[text];
                }
            }
        }

        /// <summary>
        /// Reattaches the same recorded delegates to the texts that DisableParagraphPressEvents
        /// would pick for the same except value. Calls must pair with a prior disable, because C#
        /// events accept duplicates and an extra enable makes the handlers run twice.
        /// </summary>
        public void EnableParagraphPressEvents(string except)
        {
            foreach (var text in Paragraphs.SelectMany(paragraph => paragraph.Texts.Where(text => !text.GetText().Contains(except))))
            {
                if (_paragraphPressBeganEventHandler.ContainsKey(text))
                {
                    text.PressBegan += _paragraphPressBeganEventHandler[text];
                }

                if (_paragraphPressEndedEventHandler.ContainsKey(text))
                {
                    text.PressEnded += _paragraphPressEndedEventHandler[text];
                }

                if (_paragraphPressedEventHandler.ContainsKey(text))
                {
                    text.Pressed += _paragraphPressedEventHandler[text];
                }
            }
        }

        /// <summary>
        /// Bolds the listed words in the list.
        /// </summary>
        /// <param name="glossaryWords">The words to bold.</param>
        /// <param name="correctGlossaryWord">The word whose bolded text becomes the CorrectGlossaryText.</param>
        /// <returns>Returns the words that were bolded.</returns>
        internal List<string> BoldGlossaryWords(List<string> glossaryWords, string correctGlossaryWord)
        {
            // For each word, scans paragraphs in order. BoldText is called on every text of the
            // current paragraph as the filter, and enumerating the filter performs the bolding.
            // Every text that reports success adds the word once more, so a word can appear
            // several times in the result. Words found nowhere are left out of it.
            var listText = new List<string>();

            foreach (var glossaryWord in glossaryWords)
            {
                var glossaryWordClosure = glossaryWord;
                var added = false;
                foreach (var paragraph in Paragraphs)
                {
                    foreach (var text in paragraph.Texts.Where(text => text.BoldText(glossaryWordClosure)))
                    {
                        // When the correct word matches more than one text in the paragraph, the
                        // last matching text wins.
                        if (correctGlossaryWord == glossaryWord)
                        {
                            CorrectGlossaryText = text;
                        }

                        added = true;
                        listText.Add(glossaryWord);
                    }
                    // Stops at the first paragraph where the word was bolded, so later paragraphs
                    // never get that word bolded.
                    if (added) break;                  
                }
            }
            return listText;
        }

        /// <summary>
        /// Determines if a heading is hard-coded as something that's disabled from gameplay.
        /// </summary>
        /// <param name="heading">The text to check.</param>
        /// <returns>Whether the text is disabled from gameplay.</returns>
        private bool IsHeadingDisabled(IText heading)
        {
            // Exact, case-sensitive comparison of the whole text against each listed heading. A
            // null list means no heading is disabled.
            return _disableHeadings != null && _disableHeadings.Any(disableHeading => heading.GetText() == disableHeading);
        }

        /// <summary>
        /// Determines if a heading corresponds to a chart heading.
        /// </summary>
        /// <param name="heading">The heading text to check.</param>
        /// <returns>True if it is a chart heading; false if not.</returns>
        private bool IsChartHeading(IText heading)
        {
            // Same exact whole-text match as IsHeadingDisabled, against the chart headings. A null
            // list means no text counts as a chart heading.
            return _chartHeadings != null && _chartHeadings.Any(chartHeading => heading.GetText() == chartHeading);
        }

        /// <summary>
        /// Fetches the page heading texts as strings.
        /// </summary>
        /// <returns>Returns the page heading texts as strings.</returns>
        public List<string> GetPageHeadingTexts()
        {
            var page = new List<string>();

            // With no page heading on this page the result is an empty list, never null.
            if (PageHeading == null) return page;

            page.AddRange(from text in PageHeading.Texts select text.GetText());

            return page;
        }

        /// <summary>
        /// Sets the page heading's visibility.
        /// </summary>
        /// <param name="show">Whether the page heading should show.</param>
        public void ShowPageHeading(bool show)
        {
            if (PageHeading == null) return;

            foreach (var text in PageHeading.Texts)
            {
                text.Visible = show;
            }
        }
        #region Enable/Disable Methods
        /// <summary>
        /// Needs PopulateParagraphs to have run, because the section-heading and paragraph steps
        /// iterate their lists without null checks.
        /// </summary>
        public override void Enable()
        {
            EnablePageHeading();
            EnableSectionHeadings();
            EnableParagraphs();
            EnablePhotos();
            EnableCaptions();
            EnableSidebar();
            EnableChart();
        }

        public override void Disable()
        {
            DisablePageHeading();
            DisableSectionHeadings();
            DisableParagraphs();
            DisablePhotos();
            DisableCaptions();
            DisableSidebar();
            DisableChart();
        }

        public void EnablePageHeading()
        {
            if (PageHeading == null) return;
            PageHeading.Texts.ForEach(text => text.Enable());
        }

        public void DisablePageHeading()
        {
            if (PageHeading == null) return;
            PageHeading.Texts.ForEach(text => text.Disable());
        }

        public void EnableSectionHeadings()
        {
            // Inside the lambda, return acts as continue. Chart headings and grayed texts stay
            // disabled; every other text is enabled.
            SectionHeadings.ForEach(sectionHeading => sectionHeading.Texts.ForEach(text =>
            {
                if (IsChartHeading(text))
                {
                    return;
                }
                else if (!text.IsGrayed) text.Enable();
            }));
        }

        /// <summary>
        /// With hiddenHeadingsOnly set, only texts listed in _disableHeadings are disabled and the
        /// rest are left as they are. Otherwise every text is disabled, and unlike
        /// EnableSectionHeadings this includes chart headings.
        /// </summary>
        public void DisableSectionHeadings(bool hiddenHeadingsOnly = false)
        {
            SectionHeadings.ForEach(sectionHeading => sectionHeading.Texts.ForEach(text =>
            {
                if (hiddenHeadingsOnly)
                {
                    if (IsHeadingDisabled(text))
                    {
                        text.Disable();
                    }
                    return;
                }

                text.Disable();
            }));
        }

        public void EnableCorrectSectionHeading(string correctHeading)
        {
            SectionHeadings.ForEach(sectionHeading =>
            {
                // A heading's texts are joined with no separator and compared exactly. For
                // example, texts "Water " and "Cycle" match "Water Cycle" but not "Water  Cycle".
                // A match enables every text of that heading, with no grayed or chart check.
                var concatHeading = string.Empty;
                sectionHeading.Texts.ForEach(text => concatHeading += text.GetText());
                
                if (concatHeading != correctHeading) return;

                sectionHeading.Texts.ForEach(text => text.Enable());
            });
        }

        public void DisableCorrectSectionHeading(string correctHeading)
        {
            SectionHeadings.ForEach(sectionHeading =>
            {
                // Same joined, exact match as EnableCorrectSectionHeading; every text of a
                // matching heading is disabled.
                var concatHeading = string.Empty;
                sectionHeading.Texts.ForEach(text => concatHeading += text.GetText());

                if (concatHeading != correctHeading) return;

                sectionHeading.Texts.ForEach(text => text.Disable());
            });
        }

        public void EnableParagraphs()
        {
            Paragraphs.ForEach(paragraph => paragraph.Texts.ForEach(text => text.Enable()));
        }

        public void DisableParagraphs()
        {
            Paragraphs.ForEach(paragraph => paragraph.Texts.ForEach(text => text.Disable()));
        }

        public void EnableSidebar()
        {
            if (Sidebar == null) return;

            // Heading, content and background are toggled together so the whole sidebar takes one
            // state.
            Sidebar.Heading.Enable();
            Sidebar.Content.Enable();
            Sidebar.Background.Enable();
        }

        public void DisableSidebar()
        {
            if (Sidebar == null) return;

            Sidebar.Heading.Disable();
            Sidebar.Content.Disable();
            Sidebar.Background.Disable();
        }

        public void EnableCaptions()
        {
            // Images without a caption are skipped.
            Images.ForEach(image =>
            {
                if (image.Caption != null)
                {
                    image.Caption.Enable();
                }
            });
        }

        public void DisableCaptions()
        {
            Images.ForEach(image =>
            {
                if (image.Caption != null)
                {
                    image.Caption.Disable();
                }
            });
        }

        public void EnablePhotos()
        {
            Images.ForEach(image => image.Graphic.Enable());
        }

        public void DisablePhotos()
        {
            Images.ForEach(image => image.Graphic.Disable());
        }

        public void EnableChart()
        {
            if (Chart == null) return;
            Chart.Graphic.Enable();
        }

        public void DisableChart()
        {
            if (Chart == null) return;
            Chart.Graphic.Disable();
        }
        #endregion
        #region Highlighting Methods
        /// <summary>
        /// Highlights the listed words wherever they appear bolded.
        /// </summary>
        /// <param name="glossaryWords">The words to highlight.</param>
        /// <returns>Returns the words that were highlighted.</returns>
        public List<string> HighlightGlossaryWords(List<string> glossaryWords)
        {
            // For each word, finds the first paragraph with a text that both contains the word and
            // has it bolded. Every such text in that paragraph is highlighted and adds the word to
            // the result once. The Contains check comes first so IsBolded runs only on texts that
            // contain the word.
            var listText = new List<string>();
            
            foreach (var glossaryWord in glossaryWords)
            {
                var glossaryWordClosure = glossaryWord;
                var added = false;
                foreach (var paragraph in Paragraphs)
                {
                    foreach (var text in paragraph.Texts
                        .Select(text => new { text, str = text.GetText() })
                        .Where(a => a.str.Contains(glossaryWordClosure) && a.text.IsBolded(glossaryWordClosure))
                        .Select(a => a.text))
                    {
                        listText.Add(glossaryWord);

                        added = true;
                        HighlightText(text, glossaryWord);
                    }
                    if (added)
                    {
                        break;
                    }
                }
            }
            return listText;
        }

        /// <summary>
        /// Returns every input word whether or not anything was highlighted, and clears the word
        /// from all paragraph texts, not only the one HighlightGlossaryWords picked.
        /// </summary>
        public List<string> UnhighlightGlossaryWords(List<string> glossaryWords)
        {
            var list = new List<string>();

            foreach (var glossaryWord in glossaryWords)
            {
                list.Add(glossaryWord);
                UnhighlightText(glossaryWord);
            }
            
            return list;
        }
        
        public void HighlightText(IText text, string word)
        {
            text.HighlightText(word);
        }

        public void UnhighlightText(string word)
        {
            // Runs five passes, calling UnHighlightText with a second argument of 1 through 5 on
            // every paragraph text. ForEach runs synchronously, so each pass sees the current
            // value of i.
            for (var i = 1; i < 6; i++)
            {
                Paragraphs.ForEach(paragraph => paragraph.Texts.ForEach(text => text.UnHighlightText(word, i)));
            }
        }

        public List<string> StartFlashingGlossaryWords(List<string> glossaryWords)
        {
            // Chooses texts exactly as HighlightGlossaryWords does, but gives each one a blink
            // action through FlashWord instead of a steady highlight.
            var listText = new List<string>();

            foreach (var glossaryWord in glossaryWords)
            {
                var glossaryWordClosure = glossaryWord;
                var added = false;
                foreach (var paragraph in Paragraphs)
                {
                    foreach (var text in paragraph.Texts
                        .Select(text => new { text, str = text.GetText() })
                        .Where(a => a.str.Contains(glossaryWordClosure) && a.text.IsBolded(glossaryWordClosure))
                        .Select(a => a.text))
                    {
                        listText.Add(glossaryWord);

                        added = true;
                        FlashWord(text, glossaryWord);
                    }
                    if (added)
                    {
                        break;
                    }
                }
            }
            return listText;
        }

        public List<string> StopFlashingGlossaryWords(List<string> glossaryWords)
        {
            var list = new List<string>();

            foreach (var glossaryWord in glossaryWords)
            {
                list.Add(glossaryWord);

                var closureWord = glossaryWord;

                // Unlike the start method, this scans every paragraph without stopping at the
                // first match, so it removes the matching texts from the blink manager wherever
                // they appear.
                foreach (var paragraph in Paragraphs)
                {
                    foreach (var text in paragraph.Texts
                        .Select(text => new { text, str = text.GetText() })
                        .Where(a => a.str.Contains(closureWord) && a.text.IsBolded(closureWord))
                        .Select(a => a.text))
                    {
                        text.RemoveFromBlinkManager();
                    }
                }
            }

            return list;
        }

        public void StartFlashingGlossaryWord(IText paragraph, string glossaryWord)
        {
            FlashWord(paragraph, glossaryWord);
        }

        public void StopFlashingGlossaryWord(IText paragraph, string glossaryWord)
        {
            paragraph.RemoveFromBlinkManager();
        }

        public void StartFlashingSectionHeading(string heading)
        {
            // Looks only at the first text of each section heading, and only when it is enabled,
            // equals the heading exactly, and is not a chart heading.
            foreach (var sectionText in SectionHeadings.Select(sectionHeading => sectionHeading.Texts.First()).Where(sectionText => sectionText.IsEnabled && sectionText.GetText().Equals(heading) && !IsChartHeading(sectionText)))
            {
                sectionText.StartFlashing();
            }
        }

        public void StopFlashingSectionHeading(string heading)
        {
            foreach (var sectionText in SectionHeadings.Select(sectionHeading => sectionHeading.Texts.First()).Where(sectionText => sectionText.IsEnabled && sectionText.GetText().Equals(heading) && !IsChartHeading(sectionText)))
            {
                sectionText.StopFlashing();
            }
        }

        private void FlashWord(IText text, string word)
        {
            // The blink callback highlights the word on true and removes the highlight on false.
            // The text is then registered with the blink manager, which drives the callback.
            text.BlinkAction = b =>
            {
                if (b)
                {
                    text.HighlightText(word);
                }
                else
                {
                    text.UnHighlightText(word);                    
                }
            };
            
            text.AddToBlinkManager();
        }

        public void StartFlashingPageHeading()
        {
            if (PageHeading == null) return;
            // Only enabled heading texts start flashing; disabled texts are left unchanged.
            foreach (var text in PageHeading.Texts.Where(text => text.IsEnabled))
            {
                text.StartFlashing();
            }
        }

        public void StopFlashingPageHeading()
        {
            if (PageHeading == null) return;

            foreach (var text in PageHeading.Texts.Where(text => text.IsEnabled))
            {
                text.StopFlashing();
            }
        }

        public void StartFlashingSectionHeadings(IText exceptText = null, bool overrideDisable = false)
        {
            // Flattens every text of every section heading. The exceptText comparison on an
            // interface is by reference, so only that exact object is skipped. Chart headings are
            // always skipped. overrideDisable lets disabled texts flash too.
            foreach (var text in 
                SectionHeadings.SelectMany(
                    sectionHeading => sectionHeading.Texts, 
                    (sectionHeading, text) => new {sectionHeading, text})
                    .Where(a => exceptText == null || (exceptText != a.text))
                    .Where(a => !IsChartHeading(a.text))
                    .Where(a => a.text.IsEnabled || overrideDisable)
                    .Select(a => a.text))
            {
                text.StartFlashing();
            }
        }

        public void StopFlashingSectionHeadings(IText exceptText = null, bool overrideDisable = false)
        {
            // Uses the same selection as StartFlashingSectionHeadings, so calls should pass the
            // same exceptText and overrideDisable values to stop what was started.
            foreach (var text in
                SectionHeadings.SelectMany(
                    sectionHeading => sectionHeading.Texts,
                    (sectionHeading, text) => new {sectionHeading, text})
                    .Where(a => exceptText == null || (exceptText != a.text))
                    .Where(a => !IsChartHeading(a.text))
                    .Where(a => a.text.IsEnabled || overrideDisable)
                    .Select(a => a.text))
            {
                text.StopFlashing();
            }
        }

        public void HighlightSectionHeadings()
        {
            // Unlike the flashing methods, this ignores whether a text is enabled and highlights
            // every non-chart section-heading text.
            foreach (var text in SectionHeadings.SelectMany(sectionHeading => sectionHeading.Texts))
            {
                if (IsChartHeading(text))
                {
                    continue;
                }

                text.Highlight();
            }
        }

        public void UnhighlightSectionHeadings()
        {
            foreach (var text in SectionHeadings.SelectMany(sectionHeading => sectionHeading.Texts))
            {
                if (IsChartHeading(text))
                {
                    continue;
                }

                text.Unhighlight();
            }
        }

        public void HighlightPageHeading()
        {
            // PageHeading may be null on pages without one, in which case nothing happens.
            if (PageHeading == null) return;
            PageHeading.Texts.ForEach(text => text.Highlight());
        }

        public void UnhighlightPageHeading()
        {
            if (PageHeading == null) return;
            PageHeading.Texts.ForEach(text => text.Unhighlight());
        }

        public void HighlightImages()
        {
            // Only the graphic of each image is highlighted; captions have their own methods
            // below.
            foreach (var image in Images)
            {
                image.HighlightGraphic();
            }
        }

        public void UnhighlightImages()
        {
            foreach (var image in Images)
            {
                image.UnhighlightGraphic();
            }
        }

        public void StartFlashingImages()
        {
            foreach (var image in Images)
            {
                image.StartFlashingGraphic();
            }
        }

        public void StopFlashingImages()
        {
            foreach (var image in Images)
            {
                image.StopFlashingGraphic();
            }
        }

        public void HighlightCaptions()
        {
            foreach (var image in Images)
            {
                image.HighlightCaption();
            }
        }

        public void UnhighlightCaptions()
        {
            foreach (var image in Images)
            {
                image.UnhighlightCaption();
            }
        }

        public void StartFlashingCaptions()
        {
            foreach (var image in Images)
            {
                image.StartFlashingCaption();
            }
        }

        public void StopFlashingCaptions()
        {
            foreach (var image in Images)
            {
                image.StopFlashingCaption();
            }
        }

        public void HighlightChart()
        {
            // Every chart method returns early on pages without a chart.
            if (Chart == null) return;
            Chart.HighlightGraphic();
        }

        public void UnhighlightChart()
        {
            if (Chart == null) return;
            Chart.UnhighlightGraphic();
        }
        
        public void StartFlashingChart()
        {
            if (Chart == null) return;
            Chart.StartFlashingGraphic();
        }

        public void StopFlashingChart()
        {
            if (Chart == null) return;
            Chart.StopFlashingGraphic();
        }

        public void HighlightSidebar(bool headingOnly = false)
        {
            if (Sidebar == null) return;

            // headingOnly highlights just the heading text. Otherwise only the sidebar graphic is
            // highlighted.
            if (headingOnly)
            {
                Sidebar.Heading.HighlightAllText();
            }
            else
            {
                Sidebar.HighlightGraphic();
            }
        }

        public void UnhighlightSidebar(bool headingOnly = false)
        {
            if (Sidebar == null) return;

            if (headingOnly)
            {
                Sidebar.Heading.UnHighlightAllText();
            }
            else
            {
                // The full unhighlight also clears the heading and content text. One call
                // therefore undoes either form of HighlightSidebar.
                Sidebar.UnhighlightGraphic();
                Sidebar.Heading.UnHighlightAllText();
                Sidebar.Content.UnHighlightAllText();
            }
        }

        public void StartFlashingSidebar(bool headingOnly = false)
        {
            if (Sidebar == null) return;

            // headingOnly flashes just the heading text. Otherwise only the sidebar graphic
            // flashes.
            if (headingOnly)
            {
                Sidebar.Heading.StartFlashing();
            }
            else
            {
                Sidebar.StartFlashingGraphic();
            }
        }

        public void StopFlashingSidebar(bool headingOnly = false)
        {
            if (Sidebar == null) return;

            if (headingOnly)
            {
                Sidebar.Heading.StopFlashing();
            }
            else
            {
                // The full stop also stops the heading and content text, so it ends either form of
                // StartFlashingSidebar.
                Sidebar.StopFlashingGraphic();
                Sidebar.Heading.StopFlashing();
                Sidebar.Content.StopFlashing();
            }
        }
        #endregion
        #region Graying Methods

        /// <summary>
        /// In this region, graying is done by calling Unhighlight. PageHeading is read without a
        /// null check here, so callers must ensure the page has one.
        /// </summary>
        public void GrayAndDisablePageHeading()
        {
            PageHeading.Texts.ForEach(text =>
            {
                // Flashing is stopped before Unhighlight and Disable so the text does not stay in
                // a flashing state after being grayed.
                if (text.IsFlashing) text.StopFlashing();
                text.Unhighlight();
                text.Disable();
            });
        }

        public void GraySectionHeadings()
        {
            // Only the first text of each section heading is grayed, which matches the one text
            // SetupSectionHeadingEvents wires.
            SectionHeadings.ForEach(heading => heading.Texts.First().Unhighlight());
        }

        public void GrayAndDisableSectionHeadings()
        {
            // Unlike GraySectionHeadings, this covers every text of every heading and also stops
            // flashing and disables each one.
            SectionHeadings.ForEach(sectionHeading => sectionHeading.Texts.ForEach(text =>
            {
                if (text.IsFlashing) text.StopFlashing();
                text.Unhighlight();
                text.Disable();
            }));
        }

        public void GrayPhotosAndCaptions()
        {
            foreach (var image in Images)
            {
                // Every image's Graphic is grayed; captions are grayed only when present.
                image.Graphic.Unhighlight();
                if (image.Caption != null)
                {
                    image.Caption.Unhighlight();
                }
            }
        }

        public void GrayChart()
        {
            if (Chart != null)
            {
                Chart.Graphic.Unhighlight();
            }
        }

        public void GrayParagraphs()
        {
            foreach (var text in Paragraphs.SelectMany(paragraph => paragraph.Texts))
            {
                text.Unhighlight();
            }
        }

        public void GraySidebar()
        {
            if (Sidebar == null) return;

            // The sidebar graphic and content are grayed; the heading is left as it is.
            Sidebar.UnhighlightGraphic();
            Sidebar.Content.Unhighlight();
        }

        public void UngrayAllText()
        {
            // The page heading, section headings and sidebar are checked for null; Paragraphs is
            // not, so PopulateParagraphs must have run. Images and the chart are not ungrayed
            // here.
            if (PageHeading != null) PageHeading.Texts.ForEach(text => text.Ungray());
            if (SectionHeadings != null) SectionHeadings.ForEach(sectionHeading => sectionHeading.Texts.ForEach(text => text.Ungray()));
            if (Sidebar != null) Sidebar.Content.Ungray();
            Paragraphs.ForEach(paragraph => paragraph.Texts.ForEach(text => text.Ungray()));
        }
        #endregion
        public void Dispose()
        {
            // Disposes the paragraphs, images, chart and sidebar this page holds. SectionHeadings,
            // Paragraphs and Images are iterated without null checks, so PopulateParagraphs must
            // have filled them first.
            foreach (var sectionHeading in SectionHeadings)
            {
                sectionHeading.Dispose();
            }
            foreach (var paragraph in Paragraphs)
            {
                paragraph.Dispose();
            }
            foreach (var image in Images)
            {
                image.Dispose();
            }
            if (PageHeading != null)
            {
                PageHeading.Dispose();
            }
            if (Chart != null)
            {
                Chart.Dispose();
            }
            // The early return for a missing sidebar means the sidebar must stay the last thing
            // disposed.
            if (Sidebar == null) return;
            Sidebar.Dispose();
        }
    }
}
