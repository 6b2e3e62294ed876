/*
 * Loads a book's data, either passed in or read from a JSON file, then brings the book up in
 * stages that Update advances frame by frame: media sets are fetched and merged, pages are built
 * and downloaded, page-turn indicator graphics are created, and an optional glossary is set up,
 * with each stage returning early until its wait events finish. Once IsDownloaded holds, Update
 * lays out the indicators, applies the scale and opens the book at CurrentPage. Page turns pass
 * through the CanTurnTo checks, which store their target in _nextPage, and then through
 * _TurnToPage, which hands the animation to a flip action. That action's PageTurned event drives
 * HandlePages, which in Pager mode keeps only the previous, current and next pages loaded. In
 * touch mode, presses near a page's side edges curl the page by hand, and the phrase, highlight
 * and read methods pass straight through to the page objects in Pages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using SelvoVel;
using SelvoVel.DecodableBooks;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using QuaviTix.Extensions;
using QuaviTix.Tasks;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Primitives;
using ValneRex.Sprites;
using ModestTree;
using WaitEvent = ValneRex.Event.WaitEvent;
using TaskWaitEventIMediaSet = ValneRex.Event.TaskWaitEvent<ValneRex.Media.IMediaSet>;
using IMediaSet = ValneRex.Media.IMediaSet;
using ISprite = ValneRex.Sprites.ISprite;
using Point = QuaviTix.Point;
using Rect = QuaviTix.Rect;

namespace Assets.Source.Framework.Components.Implementation
{
    /// <summary>
    /// Nearly all runtime state lives in the boolean stage flags and wait-event collections below;
    /// Update, IsDownloaded and the page-turn handlers read and change them, so they have to be
    /// kept consistent when the staging changes.
    /// </summary>
    public class Book : ComponentBase, IDisposable, IDownloadable, IVisibleComponent, IScalable, IInterruptible, IBook
    {
        #region Fields

        /// <summary>
        /// Page numbers are keys into Pages: 0 is the cover, and content pages run from 1 up to
        /// PageCount, where page n reads its data from _bookData.Pages[n - 1].
        /// </summary>
        private const int Cover = 0;
        private const int FirstPage = 1;
        /// <summary>
        /// The curl and swipe names serve as media names for the graphic factory; Layout also uses
        /// the two curl names as keys in _bookItems, even in touch mode.
        /// </summary>
        private const string ForwardCurlGraphicName = "page_curl_with_mask";
        private const string BackCurlGraphicName = "page_curl_with_mask_back";
        private const string FingerSwipeGraphicName = "finger_swipe";

        protected const string ForwardRectanglePageTurnString = "forwardRectangleTurn";
        protected const string BackRectanglePageTurnString = "backRectangleTurn";
        private const string DynamicDataPathBase = "BookDynamicData";

        /// <summary>
        /// Stays null unless glossary words are enabled and Update has reached the glossary stage,
        /// so each use checks it first.
        /// </summary>
        protected IGlossaryComponent _glossaryComponent;

        //Source for Videos and Recordings
        private IMediaSet _mediaSet;

        private readonly IMediaSetFactory _mediaSetFactory;
        private readonly IGraphicFactory _graphicFactory;
        private readonly ISelectableTextFactory _selectableTextFactory;
        private readonly IAudioFactory _audioFactory;
        private readonly IAudioManager _audioManager;
        private readonly IAudioSyncHighlighterFactory _audioSyncHighlighterFactory;
        private readonly IGlossaryComponentFactory _glossaryComponentFactory;
        /// <summary>
        /// Built in the constructor rather than taken from the parameters, so every book animates
        /// turns with PageTurnActionFlip.
        /// </summary>
        private readonly IPageTurnAction _pageTurnAction;
        private readonly IRectangleFactory _rectangleFactory;
        private readonly ITextFactory _textFactory;
        private readonly BookSegment _bookSegment;
        private readonly ILogger _logger;

        /// <summary>
        /// Assigned only in Layout, so Show, Hide, Blink and Scale can use it only after Update has
        /// run Layout.
        /// </summary>
        private PageTurnIndicator _pageTurnIndicator;

        private readonly GameObjectBase _gameObject;

        protected readonly BookData _bookData;
        protected readonly IRectangleSprite BookContainer;

        private readonly bool _displayPageNumbers;
        /// <summary>
        /// Set and cleared by the current pages' audio events and passed to every curl and turn
        /// call on _pageTurnAction.
        /// </summary>
        private bool _isPlayingPageAudio;

        /// <summary>
        /// Set once OpenBook has run; from then on Update does staged work only when a layout or a
        /// rescale is pending.
        /// </summary>
        private bool _bookCreated;
        /// <summary>
        /// Raised by DownloadPageTurnIndicators so that Layout builds the PageTurnIndicator once
        /// the graphics finish downloading.
        /// </summary>
        private bool _isLayoutNeeded;
        /// <summary>
        /// Raised by each DownloadPage, so pages loaded later (neighbours in Pager mode, limit
        /// pages, pages asked for by TurnToPage) still receive _scale.
        /// </summary>
        private bool _isScaleNeeded;
        private bool _downloadingMediaSets;

        /// <summary>
        /// Taken from BookOperations.Tap; it selects the finger-swipe graphics, the press and swipe
        /// handlers on each page, and TouchScreenPageTurnIndicator.
        /// </summary>
        private readonly bool _touchScreenMode;
        /// <summary>
        /// Set while LoadBookMedia runs, which happens in the constructor; while set, glossary
        /// words are not added to pages and pressed words do not open the glossary.
        /// </summary>
        private bool _findWordMode;

        /// <summary>
        /// True while a glossary entry is on screen; the indicator press handlers ignore presses
        /// until the close button clears it.
        /// </summary>
        private bool _selectableChoicePressed;

        private WaitEvent[] _mediaWaitEvents = new WaitEvent[0];
        /// <summary>
        /// A set, because IsDownloaded removes finished events from it, so an empty set means every
        /// requested page download has completed.
        /// </summary>
        private HashSet<DownloadWaitEvent> _pageLoadWaitEvents = new HashSet<DownloadWaitEvent>();
        /// <summary>
        /// IsDownloaded requires this list to be non-empty, so the book never counts as downloaded
        /// before the indicator stage has added its two events.
        /// </summary>
        private readonly List<DownloadWaitEvent> _pageTurnIndicatorWaitEvents = new List<DownloadWaitEvent>();

        private float _scale;
        private WaitEvent _createGlossaryWaitEvent;
        private CreateBookWaitEvent _createBookWaitEvent;

        protected Dictionary<string, BookItem> _bookItems = new Dictionary<string, BookItem>();

        private int _startPage;

        /// <summary>
        /// Stays -1 until the page-creation stage, and PageCount falls back to the data's page
        /// count while it is negative.
        /// </summary>
        private int _pagesToLoad = -1;
        /// <summary>
        /// Kept sorted and without duplicates by LimitToPages; an empty array means the book is not
        /// limited.
        /// </summary>
        private int[] _limitToPages = new int[0];
        /// <summary>
        /// Saved before every programmatic turn and restored by OnPagesHandled once the turn's
        /// pages are handled, so the user's setting survives the turn.
        /// </summary>
        private bool _previousUserPageTurnEnabled = true;
        private bool _userPageTurnEnabled = true;

        private bool _enableGlossaryWords;

        private IGraphic _forwardPageTurnIndicatorGraphic;
        private IGraphic _backPageTurnIndicatorGraphic;

        private bool _isDisposed;
        /// <summary>
        /// Written as a side effect of CanTurnToNextPage and CanTurnToPreviousPage and read right
        /// after by the turn methods; the indicator show and blink methods call those checks as
        /// well and overwrite it.
        /// </summary>
        private int _nextPage;

        private int _currentPage;
        private readonly object _lockObject = new object();
        /// <summary>
        /// The three fields after this one carry one touch gesture from press to release: whether
        /// it began on a side edge, whether the page has started to curl, and the direction.
        /// </summary>
        private bool _pressOnSide;
        private bool _startedMoving;
        private PageTurnDirection _swipeDirection;
        /// <summary>
        /// Stage flags for Update; at most one create or download flag is normally set at a time,
        /// and each stage sets the flag of the next.
        /// </summary>
        private bool _creatingPageTurnIndicators;
        private bool _downloadingPageTurnIndicators;
        private bool _creatingPages;
        private bool _downloadingPages;
        private bool _creatingGlossary;
        private bool _downloadingGlossary;

        #endregion

        #region Constructors

        /*
         * Default Book Constructor that is generally entered in through Factory.
         */

        public Book(BookParams bookParams) : base(bookParams.GameObject)
        {
            BookOperations = bookParams.BookOperations;
            PageVisibilityOptions = bookParams.PageVisibilityOptions;

            _gameObject = bookParams.GameObject;
            _logger = bookParams.Logger;
            _bookSegment = bookParams.BookSegment;

            _mediaSetFactory = bookParams.MediaSetFactory;
            _graphicFactory = bookParams.GraphicFactory;
            _selectableTextFactory = bookParams.SelectableTextFactory;
            _audioFactory = bookParams.AudioFactory;
            _audioManager = bookParams.AudioManager;
            _audioSyncHighlighterFactory = bookParams.AudioSyncHighlighterFactory;
            _glossaryComponentFactory = bookParams.GlossaryComponentFactory;
            _rectangleFactory = bookParams.RectangleFactory;
            _textFactory = bookParams.TextFactory;

            // The flip action's turning and turned events are forwarded to this book's own events;
            // OnPageTurning also hides the indicators as soon as a turn begins.
            _pageTurnAction = new PageTurnActionFlip(_gameObject, bookParams.DateTime, bookParams.AudioManager, _logger);
            _pageTurnAction.PageTurned += PageTurnActionPageTurned;
            _pageTurnAction.PageTurning += PageTurnActionOnPageTurning;
            PageTurning += OnPageTurning;
            _displayPageNumbers = bookParams.DisplayPageNumbers;
            _scale = bookParams.Scale;
            // A book without a cover and without a first page asked for starts on page 1, the page
            // it shows, so that page is the one loaded first.
            _startPage = bookParams.FirstPage > Cover || (PageVisibilityOptions & PageVisibilityOptions.Cover) == PageVisibilityOptions.Cover
                ? bookParams.FirstPage
                : FirstPage;

            // CurrentPage does not follow _startPage: with no Cover option and a first page of 3
            // asked for, _startPage is 3 but CurrentPage starts at 1, and OpenBook shows
            // CurrentPage.
            CurrentPage = (PageVisibilityOptions & PageVisibilityOptions.Cover) == PageVisibilityOptions.Cover
                ? Cover
                : FirstPage;

            _touchScreenMode = (BookOperations & BookOperations.Tap) == BookOperations.Tap;

            #region Book Data

            if (bookParams.BookData != null)
            {
                _bookData = bookParams.BookData;
            }

            else
            {
                // With a DynamicDataPath of "Reading/" and Dataset 3, the path comes to
                // "BookDynamicData/Reading/DS3.json".
                var dynamicDataPath = string.Format(DynamicDataPathBase + "/" + bookParams.DynamicDataPath + "DS{0}.json", bookParams.Dataset);
                _bookData = bookParams.DynamicDataProvider.LoadJsonFile<BookData>(dynamicDataPath);
            }

            // Number reads _bookData, so this fallback has to come after the data has been
            // assigned or loaded.
            _bookType = bookParams.BookType ?? BookHelpers.GetDecodableBookType(Number);

            #endregion

            Pages = new Dictionary<int, IPage>();

            // A full-screen rectangle with no parent; pages, the glossary and the touch-mode
            // indicators are parented to it, and the position properties forward to it.
            BookContainer = _rectangleFactory.Create(Rect.FullScreen, null);

            if((BookOperations & BookOperations.Glossary) == BookOperations.Glossary)
            {
                _enableGlossaryWords = true;
            }

            // When a media set is supplied, DownloadMediaSets skips LoadBookMedia,
            // _mediaWaitEvents stays an empty array, and the media stage passes on the first
            // Update.
            if (bookParams.MediaSet != null)
            {
                _mediaSet = bookParams.MediaSet;
            }

            // Starts the staged load from the constructor; everything after the media stage
            // happens in Update.
            DownloadMediaSets();
        }

        #endregion

        #region Events

        /// <summary>
        /// (Event) Raised when the current book page is about to turn. Passes the last page along.
        /// </summary>
        public event EventHandler<PageTurnedEventArgs> PageTurning
        {
            add { _pageTurning += value; }
            remove { _pageTurning -= value; }
        }

        /// <summary>
        /// (Event) Raised upon completion of a page turn. Passes the last page along.
        /// </summary>
        public event EventHandler<PageTurnedEventArgs> PageTurned
        {
            add { _pageTurned += value; }
            remove { _pageTurned -= value; }
        }


        /// <summary>
        /// (Event) Raised when selectable bolded text is pressed.
        /// </summary>
        public event EventHandler<ChoicePressEventArgs> TextPressed
        {
            add { _textPressed += value; }
            remove { _textPressed -= value; }
        }

        /// <summary>
        /// Raised with the RaiseEvent extension, which the handlers here call without checking for
        /// null subscribers.
        /// </summary>
        private EventHandler<PageTurnedEventArgs> _pageTurning;
        private EventHandler<PageTurnedEventArgs> _pageTurned;
        private EventHandler<ChoicePressEventArgs> _textPressed;

        /// <summary>
        /// Fires when previous page can be downloaded.
        /// </summary>
        public event EventHandler<PageTurnedEventArgs> TurnToPageCallback
        {
            // While this has subscribers, Update raises it every frame the book is downloaded;
            // OnTurnToPageCallback clears the backing field so that the retry happens once.
            add { _turnToPageCallBack += value; } 
            remove { _turnToPageCallBack -= value; }
        }

        /// <summary>
        /// Fires callback after page turns
        /// </summary>
        public event EventHandler<PageTurnedEventArgs> PagesHandled
        {
            // Raised by Update in the same way; PageTurnActionPageTurned subscribes
            // OnPagesHandled, and that handler removes itself on the first call.
            add {_pagesHandled += value;} 
            remove { _pagesHandled -= value; }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Changed only by _TurnToPage and by a completed swipe in OnPressEnded, and nearly every
        /// page-indexed call reads Pages[CurrentPage].
        /// </summary>
        public int CurrentPage
        {
            get { return _currentPage; }
            private set { _currentPage = value; }
        }

        /// <summary>
        /// The name of the BookData
        /// </summary>
        public string Name
        {
            get { return _bookData.BookName; }
        }

        /// <summary>
        /// The book number from the JSON
        /// </summary>
        public int Number
        {
            get { return _bookData.BookNumber; }
        }

        /// <summary>
        /// Check book number to see if it is a review book in the order of decodable types
        /// </summary>
        public bool IsReview
        { get { return _bookData.BookNumber % 6 == 0; } }


        /// <summary>
        /// The book lesson number from the JSON
        /// </summary>
        public int LessonNumber
        {
            get { return _bookData.LessonNumber; }
        }

        /// <summary>
        /// The page from which the "Middle" script starts, from the JSON.
        /// </summary>
        public int MidStartPage
        {
            get { return _bookData.MidStartPage; }
        }

        /// <summary>
        /// The page from which the "End" script starts, from the JSON.
        /// </summary>
        public int EndStartPage
        {
            get { return _bookData.EndStartPage; }
        }

        /// <summary>
        /// The array of stretch words, from the JSON.
        /// </summary>
        public List<string> StretchWords
        {
            get { return _bookData.StretchWords; }
        }

        /// <summary>
        /// The array of sight words from the JSON
        /// </summary>
        public List<string> SightWords
        {
            get { return _bookData.SightWords; }
        }

        public Point TitleLoc
        {
            get { return _bookData.TitleLoc; }
        }

        public Point AuthorLoc
        {
            get { return _bookData.AuthorLoc; }
        }

        public Point IllustratorLoc
        {
            get { return _bookData.IllustratorLoc; }
        }

        /// <summary>
        /// The animation type for page turning.
        /// </summary>
        public PageTurnAnimationType PageTurnAnimation { get; set; }

        /// <summary>
        /// This determine the pages that are visible as well as the number of pages that are rendered on screen.
        /// Examples : PageVisibilityOptions.Cover will just render the cover where as PageVisibilityOptions.Cover | PageVisibilityOptions.Single
        /// are rendered and are visible because it has the cover and the single book option set.
        /// </summary>
        public PageVisibilityOptions PageVisibilityOptions { get; private set; }

        public BookOperations BookOperations { get; set; }
        
        private BookType _bookType { get; set; }

        public IGlossaryComponent GlossaryComponent
        {
            get { return _glossaryComponent; }
        }

        public ISprite BookSprite
        {
            get { return BookContainer; }
        }

        /// <summary>
        /// For 12 data pages this is 12 until the page stage runs; with Record and Glossary both
        /// set, that stage caps _pagesToLoad at 5, after which turns and limits stop at page 5.
        /// </summary>
        public int PageCount
        {
            get { return _pagesToLoad < 0 ? _bookData.Pages.Count : _pagesToLoad; }
        }

        /// <summary>
        /// Enables or disables whether or not the user can turn pages
        /// </summary>
        public bool UserPageTurnEnabled
        {
            get { return _userPageTurnEnabled; }
            // The setter also overwrites _previousUserPageTurnEnabled, which is why OnPressEnded
            // saves that field before setting this and writes it back after; showing or hiding
            // needs _pageTurnIndicator.
            set
            {
                _userPageTurnEnabled = value;
                _previousUserPageTurnEnabled = _userPageTurnEnabled;

                if (_userPageTurnEnabled)
                {
                    ShowPageTurnIndicators();
                }
                else
                {
                    HidePageTurnIndicators();
                }
            }
        }


        /// <summary>
        /// The highest page number available right now.
        /// </summary>
        public int HighestAvailablePage
        {
            // Returns -1 before the download finishes or in Double mode; otherwise it is the
            // highest limit page or the highest loaded page, so in Pager mode with pages 2, 3 and
            // 4 loaded it is 4 however long the book is.
            get
            {
                if (IsDownloaded == false)
                {
                    return -1;
                }

                if ((PageVisibilityOptions & PageVisibilityOptions.Double) == PageVisibilityOptions.Double)
                {
                    return -1;
                }

                return _limitToPages.IsEmpty() ? Pages.Values.Max(x => x.PageNumber) : _limitToPages.Max();
            }
        }

        /// <summary>
        /// The lowest page number available right now.
        /// </summary>
        public int LowestAvailablePage
        {
            // Mirrors HighestAvailablePage, using the lowest limit page or the lowest loaded page.
            get
            {
                if (IsDownloaded == false)
                {
                    return -1;
                }

                if ((PageVisibilityOptions & PageVisibilityOptions.Double) == PageVisibilityOptions.Double)
                {
                    return -1;
                }

                return _limitToPages.IsEmpty() ? Pages.Values.Min(x => x.PageNumber) : _limitToPages.Min();
            }
        }

        /// <summary>
        /// Returns the Individual Word Cases.
        /// </summary>
        public List<IndividualWordCase> IndividualWordCases
        {
            get { return _bookData.IndividualWordCases; }
        }

        #endregion

        #region Private Properties

        /// <summary>
        /// With 10 data pages this is 11: content page 1 gets ZIndex 9, page 10 gets 0, and the
        /// cover, glossary and indicators sit at 11, with text boxes at 12 above them.
        /// </summary>
        private int TopZIndex
        {
            get { return _bookData.Pages.Count + 1; }
        }

        private int TextBoxZIndex
        {
            get { return TopZIndex + 1; }
        }

        public bool HasCountryOfOrigin
        {
            // Both ends are inclusive, so book numbers 55 and 62 each return true.
            get { return _bookData.BookNumber >= 55 && _bookData.BookNumber <= 62; }
        }

        public int CurrentPageWordCount
        {
            // Reads the current page from Pages, so that page has to be loaded.
            get { return Pages[CurrentPage].SelectableWords.Count; }
        }

        public IMediaSet MediaSet
        {
            get { return _mediaSet; }
        }

        #endregion

        #region IBook methods
        /// <summary>
        /// Returns a wait event that finishes when the book has been created.
        /// </summary>
        public WaitEvent CreateBook()
        {
            // Only hands out a CreateBookWaitEvent over this book; the loading itself was started
            // by the constructor and is advanced by Update.
            _createBookWaitEvent = new CreateBookWaitEvent(this);
            return _createBookWaitEvent;
        }

        #endregion

        #region Glossary methods
        /// <summary>
        /// Initializes the glossary component so that glossary words can be clicked.
        /// </summary>
        private void SetUpGlossary()
        {
            if (_enableGlossaryWords)
            {
                // The glossary starts hidden but enabled; DisplayCompleted disables the book's
                // pages and items while an entry is shown, and the close button enables them
                // again.
                _glossaryComponent = _glossaryComponentFactory.Create(_mediaSet, new Point(55, 59), BookContainer);
                _glossaryComponent.ZIndex = TopZIndex;
                _glossaryComponent.HideGlossary();
                _glossaryComponent.EnableGlossary();
                _glossaryComponent.GlossaryCloseButtonPressed += GlossaryComponentOnGlossaryCloseButtonPressed;
                _glossaryComponent.DisplayCompleted += GlossaryComponentOnDisplayCompleted;
            }
        }

        private void GlossaryComponentOnGlossaryCloseButtonPressed(object sender, PressEventArgs pressEventArgs)
        {
            _glossaryComponent.HideGlossary();
            // Enable re-enables every loaded page and book item, and clearing the flag lets
            // indicator presses turn pages again.
            Enable();
            _selectableChoicePressed = false;
        }

        private void GlossaryComponentOnDisplayCompleted(object sender, EventArgs eventArgs)
        {
            Disable();
        }

        private WaitEvent DownloadGlossary()
        {
            if (_enableGlossaryWords)
            {
                return _glossaryComponent.Download();
            }

            // Null when glossary words are off; the glossary download stage treats a null event as
            // finished.
            return null;
        }

        /// <summary>
        /// Creates the glossary entry word so that it can be clicked in a page.
        /// </summary>
        /// <param name="pageNumber"></param>
        public void CreateGlossaryWordsOnPage(int pageNumber)
        {
            if (_enableGlossaryWords && _glossaryComponent != null && _findWordMode == false)
            {
                var glossaryWordsAndWordCount = new List<System.Tuple<string, int>>();

                foreach (var glossaryEntryData in _bookData.Glossary)
                {
                    // Entries with a null or empty page list apply to every page; entries that
                    // list pages are skipped unless this page is among them.
                    if (glossaryEntryData.Pages != null && glossaryEntryData.Pages.Any() && glossaryEntryData.Pages.Contains(pageNumber) == false)
                    {
                        continue;
                    }

                    var matches = glossaryEntryData.Word.SplitWordsRegEx(string.Empty);
                    glossaryWordsAndWordCount.Add(new System.Tuple<string, int>(glossaryEntryData.Word, matches.Count));
                }

                // Ordering by word count first lets phrases become selectable before their single
                // words: "ice cream" (2 words) is added before "ice" (1 word), and equal counts
                // are taken in reverse text order.
                var orderedGlossaryWordsAndWordCount = glossaryWordsAndWordCount.OrderByDescending(g => g.Item2).ThenByDescending(g => g.Item1);
                foreach (var glossaryWordAndWordCount in orderedGlossaryWordsAndWordCount)
                {
                    var success = Pages[pageNumber].AddSelectablePhrase(glossaryWordAndWordCount.Item1, 1, -1, true, true);
                    if (success)
                    {
                        foreach (var textBox in Pages[pageNumber].TextBoxes.Values)
                        {
                            var text = textBox.GetText().MediaName.ToLower();

                            var bolded = textBox.BoldPhrase(glossaryWordAndWordCount.Item1, 1, true);

                            // Only a real miss is logged: the page text, lowercased, has the word
                            // at word boundaries but BoldPhrase reported failure.
                            if (Regex.IsMatch(text, string.Format("\\b{0}\\b", Regex.Escape(glossaryWordAndWordCount.Item1))) && !bolded)
                            {
                                _logger.WarnFormat("CreateGlossaryWordsOnPage: Couldn't bold [{0}]", glossaryWordAndWordCount.Item1);
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region Event handlers

        private void PageTurnActionPageTurned(object sender, PageTurnedEventArgs pageTurnedEventArgs)
        {
            // HandlePages drops and loads neighbours first; OnPagesHandled then runs from Update
            // once those loads finish, which restores the user's page-turn setting after the turn.
            HandlePages(pageTurnedEventArgs.SelectedPage);
            PagesHandled += OnPagesHandled;
            _forwardPageTurnIndicatorGraphic.Enable();
            _backPageTurnIndicatorGraphic.Enable();
            _pageTurned.RaiseEvent(this, pageTurnedEventArgs);

        }

        private void OnPagesHandled(object sender, PageTurnedEventArgs pageTurnedEventArgs)
        {
            PagesHandled -= OnPagesHandled;
            // Clearing the backing field as well guarantees that the Update loop raises this
            // handler at most once per turn.
            _pagesHandled = null;
            UserPageTurnEnabled = _previousUserPageTurnEnabled;
        }

        private void PageTurnActionOnPageTurning(object sender, PageTurnedEventArgs pageTurnedEventArgs)
        {
            _pageTurning.RaiseEvent(this, pageTurnedEventArgs);
        }

        private void OnSelectableChoicePressed(object sender, ChoicePressEventArgs choicePressEventArgs)
        {
            // A press that ends a swipe also reaches here; it is ignored once the page has started
            // to curl.
            if (_startedMoving) { return; }

            // TextPressed is raised before the find-word check, so subscribers see presses in
            // find-word mode too, where the glossary is never opened.
            _textPressed.RaiseEvent(this, choicePressEventArgs);

            if (_findWordMode)
            {
                return;
            }

            if (_glossaryComponent != null && _glossaryComponent.IsEnabled)
            {
                DisplayGlossaryEntryForWord(choicePressEventArgs.ChoicePressed);
            }
        }
        #endregion

        #region Phrase-related methods

        public GlossaryEntryData GetGlossaryEntryDataByWord(string word)
        {
            // Matching ignores case under the current culture; the first entry that is global or
            // lists CurrentPage wins, so a page-specific entry listed after a global one for the
            // same word is never returned.
            var glossaryEntryData = _bookData.Glossary.Where(g => g.Word.Equals(word, StringComparison.CurrentCultureIgnoreCase));

            foreach (var entry in glossaryEntryData)
            {
                if (entry.Pages == null || entry.Pages.Count == 0)
                {
                    return entry;
                }

                if (entry.Pages.Contains(CurrentPage))
                {
                    return entry;
                }
            }

            //return null if no matching glossary entry is present 
            return null;
        }

        /// <summary>
        /// Highlights a phrase on a page
        /// </summary>
        /// <param name="phrase"></param>
        /// <param name="page"></param>
        /// <param name="box"></param>
        /// <param name="instance"></param>
        public void HighlightPhrase(string phrase, int page, int box, int instance = 1, bool ignoreCase = false)
        {
            // Like most phrase methods below, this indexes Pages directly, so the page has to be
            // loaded; in Pager mode only the current page and its neighbours are.
            Pages[page].HighlightPhrase(box, phrase, instance, ignoreCase);
        }

        public void UnHighlightPhrase(string phrase, int page, int box, int instance = 1, bool ignoreCase = false)
        {
            Pages[page].UnHighlightPhrase(box, phrase, instance, ignoreCase);
        }

        public void UnHighlightAllText(int page)
        {
            // This method and ClearHighlights check that the page and box exist first, so they do
            // nothing on unloaded pages instead of indexing missing keys.
            if(Pages.ContainsKey(page) == true)
            {
                Pages[page].ClearHighlights();
            }
        }

        /// <summary>
        /// Clear all Highlight
        /// </summary>
        /// <param name="page" > Book Page Number</param>
        /// <param name = "box" > Book Page Text box</param>
        public void ClearHighlights(int page, int box)
        {
            if (!Pages.ContainsKey(page) || !Pages[page].TextBoxes.ContainsKey(box))
            {
                return;
            }

            Pages[page].ClearHighlights(box);
        }

        /// <summary>
        /// Bold a recently added phrase that exists already
        /// </summary>
        /// <param name="phrase"></param>
        /// <param name="page"></param>
        /// <param name="box"></param>
        /// <param name="intstance"></param>
        public void BoldPhrase(string phrase, int page, int box, int intstance = 1, bool ignoreCase = false)
        {
            Pages[page].BoldPhrase(box, phrase, intstance, ignoreCase);
        }

        /// <summary>
        /// Removes the bold from a phrase on the page.
        /// </summary>
        /// <param name="phrase"></param>
        /// <param name="page"></param>
        /// <param name="box"></param>
        /// <param name="instance"></param>
        /// <param name="ignoreCase"></param>
        public void UnBoldPhrase(string phrase, int page, int box, int instance = 1, bool ignoreCase = false)
        {
            Pages[page].UnBoldPhrase(box, phrase, instance, ignoreCase);
        }

        public void UnBoldAllText(int page)
        {
            Pages[page].UnBoldAllText();
        }

        /// <summary>
        /// Add's a phrase that already exists on the page as selectable.
        /// </summary>
        /// <param name="page"></param>
        /// <param name="instance"></param>
        public void AddSelectablePhrase(string phrase, int page, int box, int instance = 1, bool ignoreCase = false)
        {
            // The book's parameters come as page, box, instance, while the page method takes
            // instance before box; the order is swapped here, as in RemoveSelectablePhrase.
            Pages[page].AddSelectablePhrase(phrase, instance, box, true, ignoreCase);
        }

        /// <summary>
        /// Remove's a selectable phrase from the page.
        /// </summary>
        /// <param name="page"></param>
        /// <param name="instance"></param>
        public void RemoveSelectablePhrase(string phrase, int page, int box, int instance = 1, bool ignoreCase = false)
        {
            Pages[page].RemoveSelectablePhrase(phrase, instance, box, ignoreCase);
        }

        /// <summary>
        /// Remove's all selectable phrases from the page.
        /// </summary>
        /// <param name="page"></param>
        public void RemoveAllSelectablePhrases(int page)
        {
            Pages[page].RemoveAllSelectablePhrases();
        }

        #endregion

        #region IBook methods
        public int GetStartPage(BookSegment segment)
        {
            switch (segment)
            {
                case BookSegment.Middle:
                    return _bookData.MidStartPage;
                case BookSegment.End:
                    return _bookData.EndStartPage;
                default:
                    // Every other segment, including Beginning, starts at 0, the cover.
                    return 0;
            }
        }

        #endregion

        #region Glossary Related Methods
        /// <summary>
        /// Display's the glossary entry for the currently selectable glossary word.
        /// </summary>
        public void DisplayGlossaryEntryForWord(string glossaryWord)
        {
            var glossaryEntryData = GetGlossaryEntryDataByWord(glossaryWord);

            if (glossaryEntryData == null)
            {
                return;
            }

            // The flag set next blocks indicator presses until the glossary's close button clears
            // it; with no matching entry nothing is shown and the flag is left as it was.
            _glossaryComponent.SetAndDisplayGlossaryInfo(glossaryEntryData);
            _selectableChoicePressed = true;
        }
        #endregion

        #region FindWordEntry Methods

        public List<FindWordInstructionData> GetFindWordInstructionData(int page)
        {
            // Returns null when no page data has that number, because FirstOrDefault yields the
            // default of a list type.
            return _bookData.Pages.Where(pageData => pageData.PageNumber == page).Select(pageData => pageData.FindWordInstruction).FirstOrDefault();
        }

        #endregion

        #region IGameObject methods

        public void Enable()
        {
            // Book items include the two indicator graphics once Layout has added them, so
            // enabling the book also enables the indicators.
            foreach (var page in Pages.Values)
            {
                page.Enable();
            }

            var bookItems = _bookItems.Values;
            foreach (var bookItem in bookItems)
            {
                bookItem.Enable();
            }
        }

        public void Disable()
        {
            foreach (var page in Pages.Values)
            {
                page.Disable();
            }

            var bookItems = _bookItems.Values;
            foreach (var bookItem in bookItems)
            {
                bookItem.Disable();
            }
        }

        #endregion

        #region Page Turn Methods
        public void ShowPageTurnIndicators()
        {
            if (UserPageTurnEnabled == false)
            {
                return;
            }

            // Each side is shown only if a turn that way is possible, and a side that can't turn
            // is not hidden here; both sides are hidden at the start of every turn through
            // OnPageTurning.
            if (CanTurnToNextPage())
            {
                _pageTurnIndicator.ShowForwardPageTurnIndicator();
            }

            if (CanTurnToPreviousPage())
            {
                _pageTurnIndicator.ShowBackPageTurnIndicator();
            }
        }

        public void HidePageTurnIndicators()
        {
            _pageTurnIndicator.HideForwardPageTurnIndicator();
            _pageTurnIndicator.HideBackPageTurnIndicator();
        }

        public void StartBlinkingPageTurnIndicators()
        {
            if(UserPageTurnEnabled == false)
            {
                return;
            }

            if(CanTurnToNextPage())
            {
                _pageTurnIndicator.StartBlinkingForwardPageTurnIndicator();
            }
            
            if(CanTurnToPreviousPage())
            {
                _pageTurnIndicator.StartBlinkingBackPageTurnIndicator();
            }
        }

        public void StopBlinkingPageTurnIndicators()
        {
            // Unlike the start method, this one doesn't check UserPageTurnEnabled, so blinking can
            // be stopped while user turns are off.
            if (CanTurnToNextPage())
            {
                _pageTurnIndicator.StopBlinkingForwardPageTurnIndicator();
            }
            
            if (CanTurnToPreviousPage())
            {
                _pageTurnIndicator.StopBlinkingBackPageTurnIndicator();
            }
        }
        #endregion

        #region Download Methods

        //Sets the page turn indicator graphics
        private List<DownloadWaitEvent> DownloadPageTurnIndicators()
        {
            // Touch mode puts both finger-swipe graphics under BookContainer; otherwise the curl
            // graphics are parented to the current page's background so they move with it, and
            // _TurnToPage later reparents them to each page turned to.
            if(_touchScreenMode)
            {
                _forwardPageTurnIndicatorGraphic = _graphicFactory.Create(_mediaSet, FingerSwipeGraphicName, BookContainer, false);
                _backPageTurnIndicatorGraphic = _graphicFactory.Create(_mediaSet, FingerSwipeGraphicName, BookContainer, false);
            }

            else
            {
                var parentImage = (Pages == null || !Pages.ContainsKey(CurrentPage)) ? BookContainer : Pages[CurrentPage].BackgroundImage;
                _forwardPageTurnIndicatorGraphic = _graphicFactory.Create(_mediaSet, ForwardCurlGraphicName, parentImage, false);
                _backPageTurnIndicatorGraphic = _graphicFactory.Create(_mediaSet, BackCurlGraphicName, parentImage, false);
            }

            var downloadWaitEvents = new List<DownloadWaitEvent>();

            _forwardPageTurnIndicatorGraphic.Pressed += ForwardPageTurnRectangleOnPressed;
            _backPageTurnIndicatorGraphic.Pressed += BackPageTurnRectangleOnPressed;

            _forwardPageTurnIndicatorGraphic.Enable();
            _backPageTurnIndicatorGraphic.Enable();

            downloadWaitEvents.Add(new DownloadWaitEvent(_forwardPageTurnIndicatorGraphic));
            downloadWaitEvents.Add(new DownloadWaitEvent(_backPageTurnIndicatorGraphic));

            // Layout must wait until both graphics finish, since it builds the indicator from
            // them; Update runs it only after IsDownloaded.
            _isLayoutNeeded = true;

            return downloadWaitEvents;
        }

       
        /// <summary>
        /// Event Handler for forward(right) page turn indicator
        /// </summary>
        private void ForwardPageTurnRectangleOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            // While a glossary entry is open, presses on either indicator are ignored.
            if (_selectableChoicePressed) { return; }
            TurnToNextPage();
        }

        /// <summary>
        /// Event Handler for back(left) page turn indicator
        /// </summary>
        private void BackPageTurnRectangleOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            if (_selectableChoicePressed) { return; }
            TurnToPreviousPage();
        }

        /// <summary>
        /// Downloads a specific page and adds it to pageList
        /// </summary>
        /// <param name="pageNumber"></param>
        /// <returns></returns>
        private DownloadPageWaitEvent DownloadPage(int pageNumber)
        {
            //PageParams is long. So encapsulated it in a class.
            var pageParams = new PageParams
            {
                GameObject = _gameObject,
                Logger = _logger,
                MediaSet = _mediaSet,
                GraphicFactory = _graphicFactory,
                SelectableTextFactory = _selectableTextFactory,
                AudioFactory = _audioFactory,
                AudioManager = _audioManager,
                AudioSyncHighlighterFactory = _audioSyncHighlighterFactory,
                RectangleFactory = _rectangleFactory,
                TextFactory = _textFactory,
                BookType = _bookType,
                BookOperations = BookOperations,
                Parent = BookContainer,
                NumPagesInBook = _bookData.Pages.Count,
                StretchWords = _bookData.StretchWords,
                IndividualWordCases = _bookData.IndividualWordCases,
                Glossary = _bookData.Glossary
            };

            // The cover is built from book-level data only, with no text boxes; it is clickable
            // unless ConfirmAndReadInfant is set.
            if(pageNumber == Cover)
            {
                pageParams.PageData = new PageData { PageNumber = Cover, TextBoxes = new List<TextBoxData>() };
                pageParams.TitleLocation = _bookData.TitleLoc;
                pageParams.AuthorLocation = _bookData.AuthorLoc;
                pageParams.AuthorAudioFiles = _bookData.AuthorAudioFiles;
                pageParams.IllustratorLocation = _bookData.IllustratorLoc;
                pageParams.IllustratorAudioFiles = _bookData.IllustratorAudioFiles;
                pageParams.DisplayPageNumber = false;
                pageParams.IsClickable = (BookOperations & BookOperations.ConfirmAndReadInfant) != BookOperations.ConfirmAndReadInfant;
                pageParams.DisplayPageNumber = false;
                pageParams.BookNumber = Number;
                Pages[pageNumber] = new CoverPage(pageParams);
                Pages[pageNumber].ZIndex = TopZIndex;
            }

            else
            {
                // Page n reads data entry n - 1, and its ZIndex falls as n rises, so earlier pages
                // sit above later ones.
                pageParams.PageData = _bookData.Pages[pageNumber - 1];
                pageParams.DisplayPageNumber = _displayPageNumbers;
                Pages[pageNumber] = new Page(pageParams);
                Pages[pageNumber].ZIndex = _bookData.Pages.Count - pageNumber;
            }

            // Pages start hidden; OpenBook or the turn action makes one visible.
            Pages[pageNumber].Download();
            Pages[pageNumber].Visible = false;

            Pages[pageNumber].SelectableChoicePressed += OnSelectableChoicePressed;
            Pages[pageNumber].EnableText();
            Pages[pageNumber].AudioStarted += OnPageAudioStarted;
            Pages[pageNumber].AudioStopped += OnPageAudioStopped;
            Pages[pageNumber].EnableHotSpots();
            Pages[pageNumber].UpdateTextBoxZIndex(TextBoxZIndex);

            if(_touchScreenMode)
            {
                Pages[pageNumber].PressBegan += OnPagePressBegan;
                Pages[pageNumber].PressMoved += OnPagePressMoved;
                Pages[pageNumber].PressEnded += OnPressEnded;
            }

            // Every new page needs scaling, so Update calls Scale again once the book is
            // downloaded.
            _isScaleNeeded = true;

            return new DownloadPageWaitEvent(Pages[pageNumber]);
        }

        private void OnPagePressBegan(object sender, PressEventArgs pressEventArgs)
        {
            if(this.UserPageTurnEnabled == false) { return; }

            // The side zones are each a seventh of the page width: on a 700-wide page a press at X
            // of 600 or more starts a forward swipe, and one at 100 or less starts a back swipe.
            if (pressEventArgs.Point.X >= Pages[CurrentPage].Width - Pages[CurrentPage].Width / 7)
            {
                _pressOnSide = true;
                _swipeDirection = PageTurnDirection.Forward;
            }

            if (pressEventArgs.Point.X <= Pages[CurrentPage].Width / 7)
            {
                _pressOnSide = true;
                _swipeDirection = PageTurnDirection.Back;
            }
        }

        private void OnPagePressMoved(object sender, PressEventArgs pressEventArgs)
        {
            if (this.UserPageTurnEnabled == false) { return; }

            // The curl fraction is the press X divided by the background width, so X 350 on a
            // 700-wide background gives 0.5; the neighbour page must already be in Pages.
            if (_pressOnSide && CanTurnToNextPage() && _swipeDirection == PageTurnDirection.Forward)
            {
                _startedMoving = true;
                _pageTurnAction.CurlPage(_swipeDirection, Pages[CurrentPage], Pages[CurrentPage + 1], _isPlayingPageAudio, Convert.ToSingle(pressEventArgs.Point.X / Pages[CurrentPage].BackgroundImage.Width));
            }
            if (_pressOnSide && CanTurnToPreviousPage() && _swipeDirection == PageTurnDirection.Back)
            {
                _startedMoving = true;
                _pageTurnAction.CurlPage(_swipeDirection, Pages[CurrentPage], Pages[CurrentPage - 1], _isPlayingPageAudio, Convert.ToSingle(pressEventArgs.Point.X / Pages[CurrentPage].BackgroundImage.Width));
            }
        }

        private void OnPressEnded(object sender, PressEventArgs pressEventArgs)
        {
            if (_startedMoving && UserPageTurnEnabled)
            {
                // When the curl completes, CurrentPage is updated here instead of in _TurnToPage;
                // glossary words are added only when going forward.
                if (_pageTurnAction.FinishPartialPageCurl(pressEventArgs.Point))
                {
                    if (_swipeDirection == PageTurnDirection.Forward) { CurrentPage = CurrentPage + 1; CreateGlossaryWordsOnPage(CurrentPage); }
                    else { CurrentPage = CurrentPage - 1; }

                    // The setter overwrites the saved value, so it is captured first and written
                    // back; OnPagesHandled then restores it after the turn's PageTurned.
                    var oldPreviousUserPageTurn = this.UserPageTurnEnabled;
                    this.UserPageTurnEnabled = false;
                    _previousUserPageTurnEnabled = oldPreviousUserPageTurn;
                }

                _startedMoving = false;
                _pressOnSide = false;
            }
        }

        #endregion


        #region  Can Go To Next Page / Can Go To Previous Page

        /// <summary>
        /// Shared gate for every turn: the book has to be downloaded and the Single or Pager
        /// visibility option set.
        /// </summary>
        private bool CanTurnPage(bool pageVisibilityOptions)
        {
            if (IsDownloaded == false)
            {
                _logger.Warning("Book not ready for page turning");
                return false;
            }

            if (pageVisibilityOptions == false)
            {
                _logger.Debug("PageVisibilityOptions option not set for turning to Next page");
                return false;
            }

            return true;
        }

        private bool CanTurnToNextPage()
        {
            bool singlePageOption = (PageVisibilityOptions & PageVisibilityOptions.Single) == PageVisibilityOptions.Single;
            bool singlePagerVisibiltyOption = (PageVisibilityOptions & PageVisibilityOptions.Pager) == PageVisibilityOptions.Pager;

            if (CanTurnPage(singlePageOption || singlePagerVisibiltyOption) == false)
            {
                return false;
            }

            var newPage = CurrentPage;

            // With limits [2, 5, 7] and CurrentPage 5, newPage goes 6, then 7, which is in the
            // limit, so _nextPage is 7; on page 7 the check against the limit's maximum refuses
            // the turn.
            if (CurrentPage < HighestAvailablePage)
            {
                if (_limitToPages.IsEmpty() == false && CurrentPage >= _limitToPages.Max())
                {
                    _logger.Debug("Already on the last page. Number " + CurrentPage);
                    return false;
                }

                newPage = newPage + 1;
                if (_limitToPages.IsEmpty() == false)
                {
                    while (_limitToPages.Contains(newPage) == false && newPage <= PageCount)
                    {
                        newPage++;
                    }

                    if (newPage > PageCount)
                    {
                        _logger.Debug("Cannot turn past the last page in the limit. On page " + CurrentPage);
                        return false;
                    }
                }
            }
            else
            {
                _logger.Debug("Already on the last page. Number " + CurrentPage);
                return false;
            }

            _nextPage = newPage;
            return true;
        }

        public void TurnToNextPage()
        {
            if (CanTurnToNextPage())
            {
                _previousUserPageTurnEnabled = UserPageTurnEnabled;
                _TurnToPage(_nextPage);
            }
        }

        private bool CanTurnToPreviousPage()
        {           
            bool singlePageOption = (PageVisibilityOptions & PageVisibilityOptions.Single) == PageVisibilityOptions.Single;
            bool singlePagerVisibiltyOption = (PageVisibilityOptions & PageVisibilityOptions.Pager) == PageVisibilityOptions.Pager;

            if (CanTurnPage(singlePageOption || singlePagerVisibiltyOption) == false)
            {
                return false;
            }

            var newPage = CurrentPage;

            // With limits [2, 5, 7] and CurrentPage 5, newPage goes 4, 3, then 2; on page 2 the
            // check against the limit's minimum refuses the turn.
            if (CurrentPage > Cover)
            {
                if (_limitToPages.IsEmpty() == false && CurrentPage <= _limitToPages.Min())
                {
                    _logger.Debug("Cannot turn to previous page. Already on the page " + CurrentPage);
                    return false;
                }

                newPage = newPage - 1;

                if (_limitToPages.IsEmpty() == false)
                {
                    while (_limitToPages.Contains(newPage) == false && newPage >= Cover)
                    {
                        newPage--;
                    }

                    if (newPage < Cover)
                    {
                        _logger.Debug("Cannot turn to a previous page because there isn't one available. On page " + CurrentPage);
                        return false;
                    }
                }
            }
            else
            {
                _logger.Debug("Cannot turn to previous page. Already on the page " + CurrentPage);
                return false;
            }

            _nextPage = newPage;

            return true;
        }

        public void TurnToPreviousPage()
        {
            if (CanTurnToPreviousPage())
            {
                _previousUserPageTurnEnabled = UserPageTurnEnabled;
                _TurnToPage(_nextPage);
            }
        }
        private bool CanTurnToPage(int pageNumber)
        {
            // The page must already be loaded; TurnToPage relies on this check failing to start a
            // download for a missing Pager-mode page.
            if (Pages.ContainsKey(pageNumber) == false)
            {
                _logger.DebugFormat("Page {0} not downloaded", pageNumber);
                return false;
            }

            bool singlePageOption = (PageVisibilityOptions & PageVisibilityOptions.Single) == PageVisibilityOptions.Single;
            bool singlePagerVisibiltyOption = (PageVisibilityOptions & PageVisibilityOptions.Pager) == PageVisibilityOptions.Pager;

            if (CanTurnPage(singlePageOption || singlePagerVisibiltyOption) == false)
            {
                return false;
            }

            if (pageNumber == 0 && (PageVisibilityOptions & PageVisibilityOptions.Cover) != PageVisibilityOptions.Cover)
            {
                _logger.Debug("Cannot turn to cover without using PageVisibilityOptions.Cover");
                return false;
            }
            
            if (_limitToPages.IsEmpty() == false && _limitToPages.Contains(pageNumber) == false)
            {
                _logger.DebugFormat("Page {0} is currently not available. It is not in the set of limited pages.", pageNumber);
                return false;
            }

            if (pageNumber < Cover || pageNumber > PageCount)
            {
                _logger.DebugFormat("Cannot change to page {0}. The book has pages {1} to {2}.", pageNumber, Cover, PageCount);
                return false;
            }

            return true;
        }

        #endregion

        #region GoToPage Methods

        /// <summary>
        /// We've already executed this, remove the callback and try again.
        /// </summary>
        private void OnTurnToPageCallback(object sender, PageTurnedEventArgs eventArgs)
        {
            // The TurnToPage subscription is a lambda that this method-group removal doesn't
            // match, so nulling the backing field is what drops it; the retry then finds the page
            // loaded.
            TurnToPageCallback -= OnTurnToPageCallback;
            _turnToPageCallBack = null;
            TurnToPage(eventArgs.SelectedPage);
        }

        private void HandlePages(int pageNumber)
        {
            if((PageVisibilityOptions & PageVisibilityOptions.Pager) != PageVisibilityOptions.Pager)
            {
                return;
            }

            // Holds previous, current and next pages in that order, with -1 for no previous page.
            var currNextPrev = new int[3];
            if(_limitToPages != null && _limitToPages.Length > 0)
            {
                var currPageInLimit = _limitToPages.ToList().IndexOf(pageNumber);
                // With limits [2, 5, 7]: page 5 gives [2, 5, 7], page 2 gives [-1, 2, 5], and page
                // 7 gives [5, 7, _startPage], so the next page past the end wraps to the start
                // page.
                currNextPrev[0] = (currPageInLimit - 1 >= 0) ? _limitToPages[currPageInLimit - 1] : -1;
                currNextPrev[1] = _limitToPages[currPageInLimit];
                currNextPrev[2] = (currPageInLimit + 1 >= _limitToPages.Length) ? _startPage : _limitToPages[currPageInLimit + 1];
            } 
            else
            {
                currNextPrev[0] = pageNumber - 1;
                currNextPrev[1] = pageNumber;
                // Without limits, page 12 of 12 with start page 1 gives [11, 12, 1].
                currNextPrev[2] = (pageNumber + 1 > PageCount) ? _startPage : pageNumber + 1;
            }

            // Pages are disposed before new ones are requested, so at most three pages stay loaded
            // in Pager mode.
            HandlePreviousPage(currNextPrev);
            HandleNextPage(currNextPrev);
        }

        private void HandleNextPage(int[] currNextPrev)
        {
            if(Pages.ContainsKey(currNextPrev[1]) == false)
            {
                _pageLoadWaitEvents.Add(DownloadPage(currNextPrev[1]));
            }
            // Pages outside 0 to PageCount, including a -1 previous entry, are skipped.
            if(currNextPrev[2] >= Cover && currNextPrev[2] <= PageCount && Pages.ContainsKey(currNextPrev[2]) == false)
            {
                _pageLoadWaitEvents.Add(DownloadPage(currNextPrev[2]));
            }
            if(currNextPrev[0] >= Cover && Pages.ContainsKey(currNextPrev[0]) == false)
            {
                _pageLoadWaitEvents.Add(DownloadPage(currNextPrev[0]));
            }
        }

        private void HandlePreviousPage(int[] currNextPrev)
        {
            var pagesToRemove = new List<int>();
            // Every loaded page not in the triple is disposed and removed, the cover included when
            // it is not a neighbour.
            pagesToRemove.AddRange(Pages.Keys.Where(key => currNextPrev.Contains(key) == false));
            foreach (var key in pagesToRemove)
            {
                Pages[key].Dispose();
                Pages.Remove(key);
            }           
        }

        private void _TurnToPage(int pageNumber)
        {
            {
                _forwardPageTurnIndicatorGraphic.Disable();
                _backPageTurnIndicatorGraphic.Disable();

                // Turning to the current page does no animation and raises PageTurned directly,
                // which bypasses PageTurnActionPageTurned, so HandlePages and OnPagesHandled don't
                // run.
                if(CurrentPage == pageNumber)
                {
                    Pages[pageNumber].Visible = true;
                    ShowPageTurnIndicators();

                    _forwardPageTurnIndicatorGraphic.Enable();
                    _backPageTurnIndicatorGraphic.Enable();

                    _pageTurned.RaiseEvent(this, new PageTurnedEventArgs(CurrentPage, pageNumber));
                    return;
                }

                var pageTurnDirection = PageTurnDirection.Forward;
                if(pageNumber < CurrentPage)
                {
                    pageTurnDirection = PageTurnDirection.Back;
                }

                if (_touchScreenMode == false)
                    {
                    // Moving the curl graphics onto the destination page's background and bringing
                    // it to the front keeps them visible on the page being turned to.
                    _forwardPageTurnIndicatorGraphic.ChangeParentTo(Pages[pageNumber].BackgroundImage, false);
                    _backPageTurnIndicatorGraphic.ChangeParentTo(Pages[pageNumber].BackgroundImage, false);
                    Pages[pageNumber].BackgroundImage.IsInFront = true;
                }

                _pageTurnAction.TurnPage(pageTurnDirection, Pages.ContainsKey(CurrentPage) ? Pages[CurrentPage] : null, Pages[pageNumber], _isPlayingPageAudio);
                // CurrentPage changes as soon as the animation starts, before the flip action
                // raises PageTurned.
                CurrentPage = pageNumber;
                CreateGlossaryWordsOnPage(pageNumber);
            }
        }

    public void TurnToPage(int pageNumber)
        {
            // When the check fails in Pager mode for a page that isn't loaded but is allowed by
            // any limit, the page is downloaded and a callback registered; Update raises it once
            // downloaded, which retries this method.
            if (CanTurnToPage(pageNumber))
            {
                _previousUserPageTurnEnabled = UserPageTurnEnabled;
                _TurnToPage(pageNumber);
            }

            else
            {
                //If Page visibility is not pager
                if ((PageVisibilityOptions & PageVisibilityOptions.Pager) != PageVisibilityOptions.Pager)
                {
                    return;
                }
                //If page is already exists
                if(Pages.ContainsKey(pageNumber))
                {
                    return;
                }
                //If page limit and page does not  exist in limit list
                if(_limitToPages != null && _limitToPages.Length > 0 && !_limitToPages.Contains(pageNumber))
                {
                    return;
                }
                //Download the page
                _pageLoadWaitEvents.Add(DownloadPage(pageNumber));
                //Wait until the page is downloaded and then say turn to that page
                TurnToPageCallback += (o, args) => OnTurnToPageCallback(o, new PageTurnedEventArgs(CurrentPage, pageNumber));
            }
        }

        #endregion

        #region Open Book
        /// <summary>
        /// Opens the book to the cover page.
        /// </summary>
        public void OpenBook()
        {
            if (Pages == null)
            {
                throw new InvalidOperationException("Pages not initialized. Call CreateBook and wait for the wait event to finish");
            }

            if (Pages.Count == 0)
            {
                return; // Nothing to do here
            }

            // Shows whatever page CurrentPage names, which must be among the loaded pages.
            Pages[CurrentPage].Visible = true;
            Pages[CurrentPage].BackgroundImage.IsInFront = true;
            CreateGlossaryWordsOnPage(CurrentPage);
        }
        #endregion


        #region LimitToPages Methods

        public void LimitToPages(params int[] pages)
        {
            if (!pages.IsEmpty())
            {
                // Accepts pages from 0 to PageCount; arguments 5, 2, 5, 7 become [2, 5, 7], and a
                // missing lowest page is loaded, but the book does not turn to it.
                if (pages.Any(x => x < Cover) || pages.Any(x => x > PageCount))
                {
                    throw new ArgumentOutOfRangeException("pages");
                }

                _limitToPages = pages.Distinct().OrderBy(x => x).ToArray();
                var lowestPageInLimit = _limitToPages.Min();
                if (!Pages.ContainsKey(lowestPageInLimit))
                {
                    _pageLoadWaitEvents.Add(DownloadPage(lowestPageInLimit));
                }
            }

            else
            {
                // An empty argument list clears the limit.
                _limitToPages = pages;
            }
        }
        #endregion

        #region Wrapper methods
        /// <summary>
        /// This method delegates to the Read functionality on the Page.
        /// </summary>
        /// <returns></returns>
        public PageReadWaitEvent ReadCurrentPage(AudioHighlightOption audioHighlightOption)
        {
            // The read wrappers act on the current page and return its wait events unchanged.
            return Pages[CurrentPage].ReadPage(audioHighlightOption);
        }

        public AudioWaitEvent ReadLineOnCurrentPage(int box, int line, AudioHighlightOption audioHighlightOption)
        {
            return Pages[CurrentPage].ReadLine(box, line, audioHighlightOption);
        }

        public AudioWaitEvent ReadTextBox(int box, AudioHighlightOption audioHighlightOption)
        {
            return Pages[CurrentPage].ReadTextBox(box, audioHighlightOption);
        }

        #endregion

        public IPage GetCurrentPage()
        {
            if (Pages == null)
            {
                throw new InvalidOperationException("Pages not yet initialized. Call CreateBook method.");
            }

            return Pages[CurrentPage];
        }

        #region Scale methods
        public void Scale(double scalar)
        {
            foreach (var page in Pages)
            {
                page.Value.Scale(scalar);
            }

            foreach (var bookItem in _bookItems)
            {
                bookItem.Value.Scale(scalar);
            }

            // Needs _pageTurnIndicator, which is why Update runs Layout before Scale; clearing the
            // flag ends the scale stage.
            _pageTurnIndicator.Scale(scalar);

            _isScaleNeeded = false;
        }

        public List<WaitEvent> ScaleTo(double scalar, int milliseconds, EaseType easeType)
        {
            // Unlike Scale, this animates only pages and book items, not _pageTurnIndicator, and
            // leaves _isScaleNeeded set.
            var waitEvents = new List<WaitEvent>();

            foreach (var page in Pages)
            {
                waitEvents.AddRange(page.Value.ScaleTo(scalar, milliseconds, easeType));
            }

            foreach (var bookItem in _bookItems)
            {
                waitEvents.AddRange(bookItem.Value.ScaleTo(scalar, milliseconds, easeType));
            }
            return waitEvents;
        }
        #endregion


        #region Audio Playback event handlers

        /// <summary>
        /// Sets the IsPlayingAudio flag to true whenever a page's audio starts.
        /// </summary>
        private void OnPageAudioStarted(object sender, PageAudioEventArgs pageAudioEventArgs)
        {
            _isPlayingPageAudio = true;
        }

        /// <summary>
        /// Sets the IsPlayingAudio flag to false whenever a page's audio stops running.
        /// </summary>
        private void OnPageAudioStopped(object sender, PageAudioEventArgs pageAudioEventArgs)
        {
            _isPlayingPageAudio = false;
        }
        #endregion

        #region Media methods

        /// <summary>
        /// Returns a TaskWaitEvent<IMediaSet></IMediaSet> that is downloading books MediaSets from the IMediaSetFactory
        /// </summary>
        /// <returns></returns>
        private TaskWaitEventIMediaSet[] LoadBookMedia()
        {
            // The first three sets are requested for every book; the others depend on
            // BookOperations and the segment, and the same set can be requested more than once,
            // each result being merged separately.
            var waitEventList = new List<TaskWaitEventIMediaSet>                    
                                    {
                                        LoadBookMediaByMediaSetName("Books_Global"), 
                                        LoadBookMediaByMediaSetName("Books_PassageAudio"), 
                                        LoadBookMediaByMediaSetName("Books_FrontPage")
                                    };

            if ((BookOperations & BookOperations.FindWord) == BookOperations.FindWord)
            {
                waitEventList.Add(LoadBookMediaByMediaSetName("Books_FindAWord"));
                waitEventList.Add(LoadBookMediaByMediaSetName("MediaSetBooster"));
                // Setting find-word mode here means it is decided in the constructor, before any
                // page exists.
                _findWordMode = true;
                waitEventList.Add(LoadBookMediaByMediaSetName("Books_Glossary"));
            }

            if (_enableGlossaryWords && _bookData.IsReadable)
            {
                waitEventList.Add(LoadBookMediaByMediaSetName("Books_Glossary"));
            }

            if ((BookOperations & BookOperations.ListenOnly) == BookOperations.ListenOnly || _bookSegment != BookSegment.Correct)
            {
                waitEventList.Add(LoadBookMediaByMediaSetName("Books_ListenToAStory"));
            }

            if ((BookOperations & BookOperations.Read) == BookOperations.Read)
            {
                waitEventList.Add(LoadBookMediaByMediaSetName("Books_ReadOnYourOwn"));
                switch (_bookSegment)
                {
                    case BookSegment.Beginning:
                    case BookSegment.Middle:
                    case BookSegment.End:
                        waitEventList.Add(LoadBookMediaByMediaSetName("Books_ListenToAStory"));
                        break;
                }
            }

            if ((BookOperations & BookOperations.Record) == BookOperations.Record)
            {
                waitEventList.Add(LoadBookMediaByMediaSetName("Books_Record"));              
            }

            return waitEventList.ToArray();
        }

        /// <summary>
        /// Returns a TaskWaitEvent<IMediaSet></IMediaSet> that is downloading a book by name and adds a callback to set _mediaSet.
        /// </summary>
        /// <returns></returns>
        private TaskWaitEventIMediaSet LoadBookMediaByMediaSetName(string mediaSetName)
        {
            var findWordMediaSetTask = _mediaSetFactory.LookupMedia(mediaSetName, _bookData.BookNumber, false);
            // ExecuteSynchronously runs the merge on the thread that completes the lookup; if the
            // lookup faults, t.Result throws inside the continuation and the merge task faults
            // too.
            var mergeTask = findWordMediaSetTask.ContinueWith(t => { UpdateMediaSet(t.Result); return t.Result; }, TaskContinuationOptions.ExecuteSynchronously);
            return new TaskWaitEventIMediaSet(mergeTask);
        }

        private void UpdateMediaSet(IMediaSet mediaSet)
        {
            // The first set to arrive becomes _mediaSet and later sets add their records to it, so
            // which object holds the merged records depends on completion order.
            if (_mediaSet == null)
            {
                _mediaSet = mediaSet;
            }
            else
            {
                _mediaSet.AddMediaRecords(mediaSet.GetMediaRecords());
            }
        }

        /// <summary>
        /// Downloads the Media Sets
        /// </summary>
        private void DownloadMediaSets()
        {
            _downloadingMediaSets = true;

            if (_mediaSet == null)
            {
                _mediaWaitEvents = LoadBookMedia();
            }
        }
        #endregion

        private void OnPageTurning(object sender, PageTurnedEventArgs pageTurnedEventArgs)
        {
            HidePageTurnIndicators();
        }

        private EventHandler<PageTurnedEventArgs> _turnToPageCallBack;
        private EventHandler<PageTurnedEventArgs> _pagesHandled;

        //Sets the WaitEvents
        protected override void Update()
        {
            //Callback for after turning to previous page
            if(_isDisposed == false && IsDownloaded)
            {
                // These callbacks are checked every frame before the early exit, so they run after
                // the book is created, once newly requested pages have finished.
                if(_turnToPageCallBack != null)
                {
                    _turnToPageCallBack.RaiseEvent(this, new PageTurnedEventArgs(0, 0));
                }
                if(_pagesHandled != null)
                {
                    _pagesHandled.RaiseEvent(this, new PageTurnedEventArgs(0, 0));
                }
            }
            // After creation, Update leaves here unless a later page load or indicator download
            // has asked for layout or scaling.
            if (_bookCreated && !_isLayoutNeeded && !_isScaleNeeded)
            {
                return;
            }

            lock(_lockObject)
            {
                #region Downloading Media Sets

                // Each stage returns early while waiting and hands on to the next stage by setting
                // its flag, so one Update can move through several stages that have nothing to
                // wait for.
                if (_downloadingMediaSets)
                {
                    if (_mediaWaitEvents != null)
                    {
                        if (_mediaWaitEvents.Any(mediaWaitEvent => !mediaWaitEvent.IsFinished))
                        {
                            return;
                        }
                    }
                    _downloadingMediaSets = false;
                    _creatingPages = true;
                }
                #endregion

                #region Creating Pages

                if (_creatingPages)
                {
                    // Fixed once here; for a 12-page book with Record and Glossary both set it
                    // becomes 5.
                    _pagesToLoad = PageCount;

                    if ((BookOperations & BookOperations.Record) == BookOperations.Record &&
                        (BookOperations & BookOperations.Glossary) == BookOperations.Glossary)
                    {
                        _pagesToLoad = Math.Min(5, PageCount);
                    }

                    if((PageVisibilityOptions & PageVisibilityOptions.Cover) == PageVisibilityOptions.Cover)
                    {
                        _pageLoadWaitEvents.Add(DownloadPage(Cover));
                    }

                    // Single mode loads every page up to _pagesToLoad; otherwise only the start
                    // page and, in Pager mode, its neighbours, so start page 3 of 12 loads 3, 4
                    // and 2.
                    if ((PageVisibilityOptions & PageVisibilityOptions.Single) == PageVisibilityOptions.Single)
                    {
                        for (int i = FirstPage; i <= _pagesToLoad; i++)
                        {
                            _pageLoadWaitEvents.Add(DownloadPage(i));
                        }
                    }
                    else
                    {
                        //Add the page that we are starting with...
                        if(_startPage != Cover)
                        {
                            _pageLoadWaitEvents.Add(DownloadPage(_startPage));
                        }
                        if((PageVisibilityOptions & PageVisibilityOptions.Pager) == PageVisibilityOptions.Pager)
                        {
                            //Add next and previous pages to start paging this page and one beyond it if we can...
                            if(_startPage + FirstPage <= PageCount)
                            {
                                _pageLoadWaitEvents.Add(DownloadPage(_startPage + FirstPage));
                            }
                            // The strict comparison keeps the cover from loading as a neighbour:
                            // start page 1 gives 0, which is not greater than 0.
                            if(_startPage - FirstPage > Cover)
                            {
                                _pageLoadWaitEvents.Add(DownloadPage(_startPage - FirstPage));
                            }
                        }
                    }

                    _creatingPages = false;
                    _downloadingPages = true;
                }
                #endregion

                #region Downloading Pages

                if (_downloadingPages)
                {
                    if (_pageLoadWaitEvents != null)
                    {
                        if (_pageLoadWaitEvents.Any(pageLoadWaitEvent => !pageLoadWaitEvent.IsFinished))
                        {
                            return;
                        }
                    }
                    _downloadingPages = false;
                    _creatingPageTurnIndicators = true;
                    // The glossary stages run only when glossary words are enabled; otherwise they
                    // are skipped.
                    _creatingGlossary = _enableGlossaryWords;
                }
                #endregion

                #region Creating PageTurnIndicators

                if (_creatingPageTurnIndicators)
                {
                    _pageTurnIndicatorWaitEvents.AddRange(DownloadPageTurnIndicators());
                    _creatingPageTurnIndicators = false;
                    _downloadingPageTurnIndicators = true;
                }
                #endregion

                #region Downloading PageTurnIndicators

                if (_downloadingPageTurnIndicators)
                {
                    if (_pageTurnIndicatorWaitEvents != null)
                    {
                        if (_pageTurnIndicatorWaitEvents.Any(pageTurnIndicatorWaitEvent => !pageTurnIndicatorWaitEvent.IsFinished))
                        {
                            return;
                        }
                    }
                    _downloadingPageTurnIndicators = false;
                }
                #endregion

                #region Creating Glossary

                if (_creatingGlossary)
                {
                    SetUpGlossary();
                    _createGlossaryWaitEvent = DownloadGlossary();
                    _creatingGlossary = false;
                    _downloadingGlossary = true;
                }
                #endregion

                #region Downloading Glossary

                if (_downloadingGlossary)
                {
                    if (_createGlossaryWaitEvent != null && !_createGlossaryWaitEvent.IsFinished)
                    {
                        return;
                    }
                    _downloadingGlossary = false;
                }
                #endregion

                // Stops here while pages requested after the page stage, by TurnToPage,
                // LimitToPages or HandlePages, are still loading.
                if (!IsDownloaded)
                {
                    return;
                }

                #region Layout

                if (_isLayoutNeeded)
                {
                    Layout();
                }
                #endregion

                #region Scale

                if (_isScaleNeeded)
                {
                    Scale(_scale);
                }
                #endregion

                #region Book created

                if (!_bookCreated)
                {
                    OpenBook();
                    _bookCreated = true;
                }
                #endregion
            }
        }

        private void Layout()
        {
            if (!IsDownloaded)
            {
                return;
            }

            // The touch-screen indicator needs the current page's size, so the current page must
            // be loaded when Layout runs.
            _pageTurnIndicator = _touchScreenMode
                                     ? new TouchScreenPageTurnIndicator
                                       (_forwardPageTurnIndicatorGraphic, _backPageTurnIndicatorGraphic, TopZIndex, Pages[CurrentPage].Width, Pages[CurrentPage].Height)
                                     : new PageTurnIndicator(_forwardPageTurnIndicatorGraphic, _backPageTurnIndicatorGraphic, TopZIndex);
            
            ShowPageTurnIndicators();

            // Registering the graphics as book items lets Enable, Disable, Scale, ScaleTo and
            // Dispose reach them with the pages.
            _bookItems[ForwardCurlGraphicName] = new GraphicBookItem(_forwardPageTurnIndicatorGraphic, null, 1d, true);
            _bookItems[BackCurlGraphicName] = new GraphicBookItem(_backPageTurnIndicatorGraphic, null, 1d, true);
            
            _isLayoutNeeded = false;
        }

        public override void Dispose()
        {
            // Of the three constructor subscriptions only PageTurned is removed; _isDisposed stops
            // Update from raising the pending callbacks.
            _pageTurnAction.PageTurned -= PageTurnActionPageTurned;

            if(_glossaryComponent != null)
            {
                _glossaryComponent.Dispose();
            }

            foreach (var page in Pages.Values)
            {
                page.Dispose();
            }

            foreach (var bookItem in _bookItems.Values)
            {
                bookItem.Dispose();
            }

            BookContainer.Dispose();

            _isDisposed = true;
    
            base.Dispose();
        }

        public bool IsDownloaded
        {
            get
            {
                // With glossary words enabled, the glossary wait event must exist and be finished,
                // so this is false until the glossary stage has run.
                var glossaryDownloaded = _enableGlossaryWords ? _createGlossaryWaitEvent != null && _createGlossaryWaitEvent.IsFinished : true;

                // The getter has a side effect: finished page events are dropped, so later calls
                // see only pending ones.
                _pageLoadWaitEvents.RemoveWhere(pageWaitEvent => pageWaitEvent.IsFinished);

                return Pages != null &&
                       _mediaWaitEvents != null && _mediaWaitEvents.All(mediaWaitEvent => mediaWaitEvent.IsFinished) &&
                       _pageLoadWaitEvents != null && _pageLoadWaitEvents.Count == 0 &&
                       _pageTurnIndicatorWaitEvents != null && _pageTurnIndicatorWaitEvents.Count > 0 &&
                       _pageTurnIndicatorWaitEvents.All(pageTurnIndicatorWaitEvent => pageTurnIndicatorWaitEvent.IsFinished)
                           ? glossaryDownloaded
                           : false;
            }
        }

        public DownloadWaitEvent Download()
        {
           return new DownloadWaitEvent(this);
        }

        public ValneRex.Media.IMediaElementLoader MediaElementLoader
        {
            // Always throws, so callers must not rely on this loader for a book.
            get { throw new NotSupportedException(); }
        }

        #region IPageComponent methods
        /// <summary>
        /// Position, size, depth and visibility all forward to BookContainer, the parent of the
        /// book's pages.
        /// </summary>
        public double X
        {
            get { return BookContainer.X; }
            set { BookContainer.X = value; }
        }

        public double Y
        {
            get { return BookContainer.Y; }
            set { BookContainer.Y = value; }
        }

        public int ZIndex
        {
            get { return BookContainer.ZIndex; }
            set { BookContainer.ZIndex = value; }
        }

        public Point Location
        {
            get { return BookContainer.Location; }
            set { BookContainer.Location = value; }
        }

        public bool Visible
        {
            get { return BookContainer.Visible; }
            set { BookContainer.Visible = value; }
        }

        public double Width
        {
            get { return BookContainer.Width; }
            set { BookContainer.Width = value; }
        }

        public double Height
        {
            get { return BookContainer.Height; }
            set { BookContainer.Height = value; }
        }

        public void ChangeParentTo(ISprite parent)
        {
            BookContainer.ChangeParentTo(parent, false);
        }

        #endregion

        #region IInterruptible
        public void Interrupt()
        {
            // Stops only the current page's audio; the current page must be loaded.
            Pages[CurrentPage].InterruptPageAudio();
        }
        #endregion

        #region Book Factory properties
        public BookData BookData { get { return _bookData; } }
        /// <summary>
        /// Keyed by page number, with 0 for the cover; in Pager mode it holds only the pages
        /// HandlePages keeps.
        /// </summary>
        public Dictionary<int, IPage> Pages { get; private set; }
        #endregion

        #region Used Mainly For Positioning the books
        public ISprite Parent
        {
            get { return BookContainer.ParentSprite; }
        }

        public Point ScreenLocation
        {
            get { return BookContainer.ScreenLocation; }
        }

        public IGraphic ForwardPageTurnIndicatorGraphic
        {
            get { return _forwardPageTurnIndicatorGraphic; }
        }

        public IGraphic BackPageTurnIndicatorGraphic
        {
            get { return _backPageTurnIndicatorGraphic; }
        }

        #endregion
    }
}
