/*
 * Builds and runs one book page. Construction creates a full-screen container, a background sprite
 * named after the page number, one TextBox per text-box record, optional hot spots and an optional
 * "n/total" label, and collects the toggleable and scalable pieces in _pageItems. Update calls
 * Layout once after every piece reports downloaded. ReadPage chains the text boxes from key 1
 * upward through their ReadTextBoxComplete events, and _readingPage stops the chain after an
 * interruption. Background presses and text-box choice presses are raised again with the page as
 * sender. The first call to Scale or ScaleTo resizes the page, and later calls do nothing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex.Components;
using ValneRex.Event;
using ValneRex.Enum;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Sprites;
using QuaviTix.DynamicDataPOCOs;
using SelvoVel;

namespace Assets.Source.Framework.Components.Implementation
{
    /// <summary>
    /// Most operations take a box number, which is a key of _textBoxes (the record's BoxNumber),
    /// not a position, so an unknown number throws KeyNotFoundException.
    /// </summary>
    public class Page : ComponentBase, IPage
    {
        /// <summary>
        /// Unscaled page size. Scale and ScaleTo multiply these values, and SetInitialSize applies
        /// them as they are.
        /// </summary>
        public const double DefaultPageWidth = 800.0;
        public const double DefaultPageHeight = 600.0;
        protected IPageSprite Background;
        /// <summary>
        /// Held only while Update runs Layout.
        /// </summary>
        private readonly object _lockObject = new object();
        public event EventHandler<ChoicePressEventArgs> SelectableChoicePressed;
        protected readonly IGraphicFactory _graphicFactory;
        protected readonly ISelectableTextFactory _selectableTextFactory;
        protected readonly IAudioFactory _audioFactory;
        protected readonly IAudioManager _audioManager;
        protected readonly IAudioSyncHighlighterFactory _audioSyncHighlighterFactory;
        protected readonly ITextFactory _textFactory;
        protected readonly PageData _pageData;
        protected readonly IMediaSet _mediaSet;
        /// <summary>
        /// Keyed by each record's BoxNumber. ReadPage and OnReadTextBoxComplete look up keys 1
        /// through Count, so whole-page reading relies on the numbers running 1, 2, 3 and so on
        /// without gaps.
        /// </summary>
        protected Dictionary<int, ITextBox> _textBoxes;
        protected List<IHotSpot> _hotSpots;
        protected readonly BookType _bookType;
        private readonly BookOperations _bookOperations;
        protected readonly ISprite _pageContainer;
        /// <summary>
        /// Wrappers for every text box, hot spot and the page-number label. Enable, Disable,
        /// visibility, Scale and Dispose all go through this list.
        /// </summary>
        protected List<BookItem> _pageItems = new List<BookItem>();
        private List<IAudioSyncHighlighter> _syncHighlighters;
        /// <summary>
        /// Stored by ReadPage so that each box read later in the chain uses the same option.
        /// </summary>
        private AudioHighlightOption _audioHighlightOption;
        private AudioSequence _fullPageAudio;
        /// <summary>
        /// Key of the box being read during ReadPage; OnReadTextBoxComplete advances it.
        /// </summary>
        private int _currentBoxBeingRead;
        private readonly int _numPagesInBook;
        private IText _pageNumberText;
        private readonly bool _displayPageNumber;
        protected bool _isLayedOut;
        private readonly GameObjectBase _gameObject;
        private readonly ILogger _logger;
        private List<string> _stretchWords;
        private List<IndividualWordCase> _individualWordCases;
        private List<GlossaryEntryData> _glossary;

        /// <summary>
        /// Copies the parameters, creates the full-screen container under pageParams.Parent, then
        /// builds all children at once through DownloadMedia, so Background and _textBoxes are
        /// never null after construction.
        /// </summary>
        public Page(PageParams pageParams) : base(pageParams.GameObject)
        {
            _gameObject = pageParams.GameObject;
            _logger = pageParams.Logger;
            _pageData = pageParams.PageData;
            _graphicFactory = pageParams.GraphicFactory;
            _selectableTextFactory = pageParams.SelectableTextFactory;
            _audioFactory = pageParams.AudioFactory;
            _audioManager = pageParams.AudioManager;
            _audioSyncHighlighterFactory = pageParams.AudioSyncHighlighterFactory;
            _textFactory = pageParams.TextFactory;
            _mediaSet = pageParams.MediaSet;
            _bookType = pageParams.BookType;
            _bookOperations = pageParams.BookOperations;
            _pageContainer = pageParams.RectangleFactory.Create(Rect.FullScreen, pageParams.Parent);
            _numPagesInBook = pageParams.NumPagesInBook;
            _displayPageNumber = pageParams.DisplayPageNumber;
            _stretchWords = pageParams.StretchWords;
            _individualWordCases = pageParams.IndividualWordCases;
            _glossary = pageParams.Glossary;
            // Must be created before DownloadMedia, which adds hot spots to this list.
            _hotSpots = new List<IHotSpot>();
            DownloadMedia();
        }

        /// <summary>
        /// Each public event below wraps a private backing event. The page raises it only when it
        /// has a subscriber, and always passes itself as sender.
        /// </summary>
        private event EventHandler<PageAudioEventArgs> _audioStarted;
        public event EventHandler<PageAudioEventArgs> AudioStarted
        {
            add
            {
                _audioStarted += value;
            }
            remove
            {
                _audioStarted -= value;
            }
        }
        private event EventHandler<PageAudioEventArgs> _audioStopped;
        public event EventHandler<PageAudioEventArgs> AudioStopped
        {
            add
            {
                _audioStopped += value;
            }
            remove
            {
                _audioStopped -= value;
            }
        }
        private event EventHandler<PressEventArgs> _pressBegan;
        public event EventHandler<PressEventArgs> PressBegan
        {
            add
            {
                _pressBegan += value;
            }
            remove
            {
                _pressBegan -= value;
            }
        }
        private event EventHandler<PressEventArgs> _pressMoved;
        public event EventHandler<PressEventArgs> PressMoved
        {
            add
            {
                _pressMoved += value;
            }
            remove
            {
                _pressMoved -= value;
            }
        }
        private event EventHandler<PressEventArgs> _pressEnded;
        public event EventHandler<PressEventArgs> PressEnded
        {
            add
            {
                _pressEnded += value;
            }
            remove
            {
                _pressEnded -= value;
            }
        }
        
        #region Properties
        public int PageNumber
        {
            get { return _pageData.PageNumber; }
        }

        public Color PageNumberColor
        {
            get { return _pageData.PageNumberColor; }
        }

        /// <summary>
        /// True from ReadPage until the last box finishes or InterruptPageAudio runs.
        /// </summary>
        public bool ReadingPage
        {
            get { return _readingPage; }
        }

        public bool IsLayedOut
        {
            get { return _isLayedOut; }
        }

        public double X
        {
            get { return _pageContainer.X; }
            set { _pageContainer.X = value; }
        }

        public double Y
        {
            get { return _pageContainer.Y; }
            set { _pageContainer.Y = value; }
        }
        public int ZIndex
        {
            get { return _pageContainer.ZIndex; }
            set { _pageContainer.ZIndex = value; }
        }

        public Point Location
        {
            get { return _pageContainer.Location; }
            set { _pageContainer.Location = value; }
        }

        public bool Visible
        {
            get { return _pageContainer.Visible; }
            set { _pageContainer.Visible = value; }
        }

        /// <summary>
        /// Width and Height belong to the background sprite. The container stays full screen.
        /// </summary>
        public double Width
        {
            get { return Background.Width; }
            set { Background.Width = value; }
        }

        public double Height
        {
            get { return Background.Height; }
            set { Background.Height = value; }
        }

        public IPageSprite BackgroundImage
        {
            get { return Background; }
        }

        public Dictionary<int, ITextBox> TextBoxes
        {
            get { return _textBoxes; }
        }

        public List<IHotSpot> HotSpots
        {
            get { return _hotSpots; }
        }

        /// <summary>
        /// Returns null in this class. The three graphic properties are virtual so that derived
        /// pages can supply them.
        /// </summary>
        public virtual IGraphic TitleGraphic
        {
            get { return null; }
        }
        public virtual IGraphic AuthorGraphic
        {
            get { return null; }
        }
        public virtual IGraphic IllustratorGraphic
        {
            get { return null; }
        }
        #endregion

        /// <summary>
        /// Builds a new list on each read, concatenating every box's words in the dictionary's
        /// enumeration order.
        /// </summary>
        public List<WordOccurrence> SelectableWords
        {
            get
            {
                List<WordOccurrence> occurrences = new List<WordOccurrence>();
                foreach (var textBox in TextBoxes.Values)
                {
                    occurrences.AddRange(textBox.SelectableWords);
                }
                return occurrences;
            }
        }

        /// <summary>
        /// This is a work-around for the unsolved z-index bug
        /// </summary>
        /// <param name="newZIndex"></param>
        public void UpdateTextBoxZIndex(int newZIndex)
        {
            // Gives every text box the same z index. The container, background and hot spots are
            // left unchanged.
            foreach (var textBox in _textBoxes.Values)
            {
                textBox.ZIndex = newZIndex;
            }
        }

        /// <summary>
        /// Goes through _pageItems, so the text, hot spots and page-number label are enabled along
        /// with the background.
        /// </summary>
        public void Enable()
        {
            foreach (var bookItem in _pageItems)
            {
                bookItem.Enable();
            }
            this.Background.Enable();
        }

        public void Disable()
        {
            foreach (var bookItem in _pageItems)
            {
                bookItem.Disable();
            }
            this.Background.Disable();
        }

        /// <summary>
        /// Hot spots are created disabled in DownloadMedia, so they ignore input until this is
        /// called.
        /// </summary>
        public void EnableHotSpots()
        {
            foreach (var hotSpot in _hotSpots)
            {
                hotSpot.Enable();
            }
        }

        public void DisableHotSpots()
        {
            foreach (var hotSpot in _hotSpots)
            {
                hotSpot.Disable();
            }
        }

        public void EnableText()
        {
            foreach (var textBox in _textBoxes.Values)
            {
                textBox.Enable();
            }
        }

        public void DisableText()
        {
            foreach (var textBox in _textBoxes.Values)
            {
                textBox.Disable();
            }
        }

        public void HideChildren()
        {
            UpdateChildrenVisibility(false);
        }

        public void ShowChildren()
        {
            UpdateChildrenVisibility(true);
        }

        public Point GetWordLocation(string word, int box, int instance)
        {
            // The box must be an existing key, and the text box resolves the instance.
            return _textBoxes[box].GetWordLocation(word, instance);
        }
        public Point GetEndOfWordLocation(string word, int box, int instance)
        {
            return this._textBoxes[box].GetEndOfWordLocation(word, instance);
        }

        private void UpdateChildrenVisibility(bool visable)
        {
            foreach (var item in _pageItems)
            {
                item.Visible = visable;
            }
        }

        /// <summary>
        /// Joins the plain text of every box with no separator, in dictionary order.
        /// </summary>
        public string GetText()
        {
            StringBuilder pageText = new StringBuilder();
            foreach (var textBox in _textBoxes.Values)
            {
                pageText.Append(textBox.GetText().GetText());
            }
            return pageText.ToString();
        }

        public bool AddSelectablePhrase(string phrase, int occurrence, int box = -1, bool wholeInstance = true, bool ignoreCase = false)
        {
            // A box of 0 or more targets that one box and returns its result. The default of -1
            // tries every box.
            if (box >= 0)
            {
                return _textBoxes[box].AddSelectablePhrase(phrase, occurrence, wholeInstance, ignoreCase);
            }
            bool retVal = false;
            // The loop does not stop at the first success, so every box that contains the phrase
            // gets it. The result is true if any box succeeded.
            foreach (var textbox in _textBoxes.Values)
            {
                bool success = textbox.AddSelectablePhrase(phrase, occurrence, wholeInstance, ignoreCase);
                if (success)
                {
                    retVal = true;
                }
            }
            return retVal;
        }

        public bool RemoveSelectablePhrase(string phrase, int occurrence, int box = -1, bool ignoreCase = false)
        {
            if (box >= 0)
            {
                return _textBoxes[box].RemoveSelectablePhrase(phrase, occurrence, ignoreCase);
            }
            // Same rules as AddSelectablePhrase: true if any box removed the phrase.
            bool retVal = false;
            foreach (var textbox in _textBoxes.Values)
            {
                bool success = textbox.RemoveSelectablePhrase(phrase, occurrence, ignoreCase);
                if (success)
                {
                    retVal = true;
                }
            }
            return retVal;
        }

        public void RemoveAllSelectablePhrases()
        {
            foreach (var textbox in _textBoxes.Values)
            {
                textbox.RemoveAllSelectablePhrases();
            }
        }

        public bool HighlightPhrase(int box, string phrase, int occurrence, bool ignoreCase = false)
        {
            return this._textBoxes[box].HighlightPhrase(phrase, occurrence, ignoreCase);
        }

        public bool UnHighlightPhrase(int box, string phrase, int occurrence, bool ignoreCase = false)
        {
            return this._textBoxes[box].UnHighlightPhrase(phrase, occurrence, ignoreCase);
        }

        public bool BoldPhrase(int box, string phrase, int occurrence, bool ignoreCase = false)
        {
            return this._textBoxes[box].BoldPhrase(phrase, occurrence, ignoreCase);
        }

        public bool UnBoldPhrase(int box, string phrase, int occurrence, bool ignoreCase = false)
        {
            return this._textBoxes[box].UnBoldPhrase(phrase, occurrence, ignoreCase);
        }

        public void UnBoldAllText()
        {
            foreach (var tb in _textBoxes.Values)
            {
                tb.UnBoldAllText();
            }
        }
        public void ClearHighlights()
        {
            // Clears highlights box by box through the keyed overload.
            foreach (var boxNumber in _textBoxes.Keys)
                ClearHighlights(boxNumber);
        }

        /// <summary>
        /// Clears the highlights from the given text box
        /// </summary>
        /// <param name="box">The box number</param>
        public void ClearHighlights(int box)
        {
            this._textBoxes[box].UnHighlightAllText();
        }

        /// <summary>
        /// Reads the line indicated by box and line
        /// </summary>
        /// <param name="box"></param>
        /// <param name="line"></param>
        /// <param name="audioHighlightOption"></param>
        public AudioWaitEvent ReadLine(int box, int line, AudioHighlightOption audioHighlightOption)
        {
            return this._textBoxes[box].ReadLine(line, audioHighlightOption);
        }

        protected bool _readingPage;
        public virtual PageReadWaitEvent ReadPage(AudioHighlightOption audioHighlightOption)
        {
            // Set before any audio starts so that OnReadTextBoxComplete continues the chain
            // instead of ignoring completions.
            _readingPage = true;
            if (_audioStarted != null)
            {
                // AudioStarted fires here and again in ReadBox for each box. A three-box page
                // therefore raises it four times.
                _audioStarted.RaiseEvent(this, new PageAudioEventArgs(this.PageNumber));    
            }
            
            _currentBoxBeingRead = 1;
            _audioHighlightOption = audioHighlightOption;
            // Returned at once. The rest of the reading runs later through the completion events.
            var pageReadWaitEvent = new PageReadWaitEvent(this);
            ReadBox(_textBoxes[_currentBoxBeingRead]);
            return pageReadWaitEvent;
        }

        public AudioWaitEvent ReadTextBox(int box, AudioHighlightOption audioHighlightOption)
        {
            // Reads one box on its own. It does not set _readingPage or subscribe to completion,
            // so no other box follows and this method raises no AudioStopped.
            if (_audioStarted != null)
            {
                _audioStarted.RaiseEvent(this, new PageAudioEventArgs(this.PageNumber));
            }
            
            return _textBoxes[box].ReadTextBox(audioHighlightOption);
        }

        private void ReadBox(ITextBox currenTextBox)
        {
            if (_audioStarted != null)
            {
                _audioStarted.RaiseEvent(this, new PageAudioEventArgs(this.PageNumber));
            }
            // Subscribes before starting playback so that the completion handler is attached
            // before the box can finish.
            currenTextBox.ReadTextBoxComplete += OnReadTextBoxComplete;
            currenTextBox.ReadTextBox(_audioHighlightOption);
        }

        private void OnReadTextBoxComplete(object sender, AudioSequenceEventArgs audioSequenceEventArgs)
        {
            var textBox = sender as ITextBox;
            if (textBox != null)
                textBox.ReadTextBoxComplete -= OnReadTextBoxComplete;
            if (!_readingPage)
                return; //If the event fired because we stopped an audio sequence then we don't care about the event.
            // Example: on a page with 3 boxes, box 3 completing makes the counter 4, which is
            // above 3, so reading ends and AudioStopped is raised.
            if (++_currentBoxBeingRead > _textBoxes.Values.Count)
            {
                _readingPage = false;
                if (_audioStopped != null)
                {
                    _audioStopped.RaiseEvent(this, new PageAudioEventArgs(this.PageNumber));
                }
                return;
            }
            // Continues with the next key, which must exist for the chain to go on.
            ReadBox(_textBoxes[_currentBoxBeingRead]);
        }

        /// <summary>
        /// This method will immediately stop all audio for this page, however, the media may still be loaded and ready to play
        /// Don't call play/stop on the same page rapidly. 
        /// </summary>
        public void InterruptPageAudio()
        {
            if (_audioStopped != null)
            {
                // AudioStopped is raised even when no page read is in progress.
                _audioStopped.RaiseEvent(this, new PageAudioEventArgs(PageNumber));
            }
            _audioManager.InterruptAudioSequence();
            // Once this is cleared, any later box completion returns early and starts no further
            // box.
            _readingPage = false;
        }
        /// <summary>
        /// Gets the Rect which represents the rectangle containing the given word. If the word is ex/-/com/-/pound/-/ed, then
        /// the tapAreas that will be returned will be exactly the same as the rects created for the selectable sprites
        /// </summary>
        public Rect[] GetWordRects(string word, int instance = 1)
        {
            // Matching ignores case: the word and each box's text, with HTML formatting stripped,
            // are both lowercased.
            word = word.ToLower();
            // Boxes are searched in order and the first box that has the requested instance wins.
            // The instance is counted within one box, not across the page.
            foreach (KeyValuePair<int, ITextBox> box in _textBoxes)
            {
                IText text = box.Value.GetText();
                if (text == null)
                {
                   continue; 
                }
                string curString = text.GetText().ToLower().StripHtmlFormatting();
                // A word that is itself an extended punctuation mark is found with a plain
                // nth-index search. Any other word uses the whole-word search.
                int stringIndex = Punctuation.ExtendedPunctuationMarks.Contains(word) ? curString.NthIndexOf(word, instance) : curString.NthWholeIndexOf(word, instance);
                if (stringIndex < 0)
                {
                    continue;
                }
                // Rects come back relative to the text object. The loop below moves them into
                // screen coordinates.
                // The instance is the one found at stringIndex, matched ignoring case as above.
                Rect[] rects = text.GetTextRects(word, 1, stringIndex, true);
                for (int i = 0; i < rects.Length; i++)
                {
                    // Adds the text object's screen position to each rect. For example, a rect at
                    // (10, 5) in text drawn at screen (100, 200) becomes (110, 205).
                    rects[i].X += text.ScreenX;
                    rects[i].Y += text.ScreenY;
                }
                return rects;
            }
            // When no box matches, the result is a one-element array holding a default Rect rather
            // than an empty array.
            return new Rect[] { new Rect() };
        }

        private void SetInitialSize()
        {
            // Example: the page is sized to 800 by 600 regardless of any earlier scaling.
            this.Background.Width = DefaultPageWidth;
            this.Background.Height = DefaultPageHeight;
        }
        
        void TextBoxOnPressed(object sender, ChoicePressEventArgs choicePressEventArgs)
        {
            // Raises the text box's choice press again with the page as sender and the same event
            // arguments.
            if(SelectableChoicePressed != null)
            {
                SelectableChoicePressed.RaiseEvent(this, choicePressEventArgs);
            }
        }

        protected override void Update()
        {
            // Runs on each update tick. Layout waits until every background, text box and hot spot
            // is downloaded, and runs only while _isLayedOut is false.
            if(!_isLayedOut && this.IsDownloaded)
            {
                lock (_lockObject)
                {
                    Layout();
                }
            }
        }
        
        /// <summary>
        /// An override must set _isLayedOut, or Update keeps calling Layout on every tick.
        /// </summary>
        protected virtual void Layout()
        {
            SetInitialSize();
            _isLayedOut = true;
        }

        public virtual bool IsDownloaded
        {
            get
            {
                // All() is true for an empty collection, so a page with no text boxes or hot spots
                // waits only on its background.
                return Background.IsDownloaded && this._textBoxes.Values.All(textBox => textBox.IsDownloaded) &&
                (this._hotSpots != null ? this._hotSpots.All(hotspot => hotspot.IsDownloaded) : true);
            }
        }

        private void DownloadMedia()
        {
            // Page 0 loads the "cover" image. Any other page loads "page" plus its number, for
            // example "page3".
            Background = _graphicFactory.CreatePage(_mediaSet, _pageData.PageNumber == 0 ? "cover" : "page" + _pageData.PageNumber, _pageContainer);
            Background.Location = Point.Origin;
            Background.PressBegan += BackgroundOnPressBegan;
            Background.PressMoved += BackgroundOnPressMoved;
            Background.PressEnded += BackgroundOnPressEnded;
            Background.Enable();
            _textBoxes = new Dictionary<int, ITextBox>();
            foreach (var textBox in _pageData.TextBoxes)
            {
                // Example: page 3, box 2 gets the default audio prefix "page3_box2_". Every text
                // box is parented to the background.
                TextBoxParams textBoxparams = new TextBoxParams 
                    {
                        GameObject = _gameObject,
                        Logger = _logger,
                        TextBoxData = textBox,
                        MediaSet = _mediaSet,
                        SelectableTextFactory = _selectableTextFactory,
                        AudioFactory = _audioFactory,
                        AudioManager = _audioManager,
                        AudioSyncHighlighterFactory = _audioSyncHighlighterFactory,
                        BookType = _bookType,
                        PageNumber = this.PageNumber,
                        BookOperations = _bookOperations,
                        DefaultAudioPrefix = "page" + _pageData.PageNumber + "_box" + textBox.BoxNumber + "_",
                        StretchWords = _stretchWords,
                        IndividualWordCases = _individualWordCases,
                        Parent = BackgroundImage,
                        Glossary = this._glossary
                    };

                var txtBox = new TextBox(textBoxparams);

                txtBox.Pressed += TextBoxOnPressed;
                // Add throws if two records share a BoxNumber.
                _textBoxes.Add(textBox.BoxNumber, txtBox);
                // The box's text object is also wrapped as a page item so that it takes part in
                // enabling, visibility, scaling and disposal.
                _pageItems.Add(new TextBookItem(txtBox.GetText()));
            }
            // Hot spots are built only when BookOperations includes the DownloadHotspots flag.
            if ((_bookOperations & BookOperations.DownloadHotspots) == BookOperations.DownloadHotspots)
            {
                foreach (var hotSpotData in _pageData.HotSpots)
                {
                    var hotSpotParams = new HotSpotParams
                        {
                            GameObject = _gameObject,
                            AudioFactory = _audioFactory,
                            Logger = _logger,
                            HotSpotData = hotSpotData,
                            MediaSet = _mediaSet,
                            AudioManager = _audioManager,
                            GraphicFactory = _graphicFactory,
                            Parent = BackgroundImage,
                            PageText = _textBoxes
                        };
                    var hotSpot = new HotSpot(hotSpotParams);
                    hotSpot.Disable();
                    _hotSpots.Add(hotSpot);
                    _pageItems.Add(new HotSpotBookItem(hotSpot));
                    // Set once for each hot spot created, so it stays false when the page has no
                    // hot spots.
                    Background.PassthroughEvents = true;
                }
            }
            if (_displayPageNumber)
            {
                // Example: page 3 of 12 shows "3/12" at font size 14, in the page's
                // PageNumberColor.
                _pageNumberText = _textFactory.Create(_pageData.PageNumber + "/" + _numPagesInBook, Background);
                _pageNumberText.FontSize = 14;
                _pageNumberText.SetColor(_pageData.PageNumberColor);
                // Positioned at 48% of the container's width and 95% of its height, which means
                // the full screen rather than the background.
                _pageNumberText.Location = new Point(_pageContainer.Width * 0.48, _pageContainer.Height * 0.95);
                _pageItems.Add(new TextBookItem(_pageNumberText));
            }
        }

        private void BackgroundOnPressBegan(object sender, PressEventArgs pressEventArgs)
        {
            // The three background press handlers pass the event arguments through unchanged, with
            // the page as sender.
            if(_pressBegan != null)
            {
                _pressBegan.RaiseEvent(this, pressEventArgs);
            }
        }
        private void BackgroundOnPressMoved(object sender, PressEventArgs pressEventArgs)
        {
            if (_pressMoved != null)
            {
                _pressMoved.RaiseEvent(this, pressEventArgs);
            }
        }

        private void BackgroundOnPressEnded(object sender, PressEventArgs pressEventArgs)
        {
            if (_pressEnded != null)
            {
                _pressEnded.RaiseEvent(this, pressEventArgs);
            }
        }

        public virtual DownloadWaitEvent Download()
        {
            // Media loading began in the constructor. The returned wait event only wraps this
            // page.
            return new DownloadWaitEvent(this);
        }

        #region IDisposable Implementation

        public override void Dispose()
        {
            // Disposes the container first, then each text box, then the page items, which include
            // the wrappers around the text boxes' text.
            _pageContainer.Dispose();
            foreach (var textBoxPair in _textBoxes)
            {
                textBoxPair.Value.Dispose();
            }
            foreach (var bookItem in _pageItems)
            {
                bookItem.Dispose();
            }
            base.Dispose();
        }

        #endregion


        #region IScalable Implementation
        /// <summary>
        /// Scales the background, the page content, the images and the text
        /// </summary>
        /// <param name="scalar">The scalar by which the page will be scaled</param>
        public void Scale(double scalar)
        {
            // Only the first call has any effect. Later calls return before the scalar is even
            // checked.
            if (_beenScaled)
            {
                return;
            }
            if (scalar <= 0.0)
            {
                // A scalar of zero or below is rejected before anything is resized.
                throw new ArgumentOutOfRangeException(string.Format("Scalar value: {0} is not greater than 0.0", scalar));
            }
            Background.Width = DefaultPageWidth*scalar;
            // Width is left unrounded, but height is rounded half away from zero. For example,
            // 1.333 gives 1066.4 by 800 (799.8 rounded), and 0.5 gives 400 by 300.
            Background.Height = Math.Round(DefaultPageHeight*scalar, 0, MidpointRounding.AwayFromZero);
            foreach (BookItem bookItem in _pageItems) //Scale the text and images
            {
                bookItem.Scale(scalar);
            }
            _beenScaled = true;
        }

        /// <summary>
        /// Shared by Scale and ScaleTo, so whichever of the two runs first blocks both from then
        /// on.
        /// </summary>
        private bool _beenScaled;
        /// <summary>
        /// Scales the page to the specified size over the specified amount of time. This allows much smoother scaling animations
        /// </summary>
        /// <param name="scalar"></param>
        /// <param name="milliseconds"></param>
        /// <param name="easeType"></param>
        public List<WaitEvent> ScaleTo(double scalar, int milliseconds, EaseType easeType)
        {
            if (_beenScaled)
            {
                // An empty list tells the caller there is nothing to wait for.
                return new List<WaitEvent>();
            }
            if (scalar <= 0.0)
            {
                throw new ArgumentOutOfRangeException(string.Format("Scalar value: {0} is not greater than 0.0", scalar));
            }
            var waitEvents = new List<WaitEvent>();
            double width = DefaultPageWidth * scalar;
            double height = (Math.Round(DefaultPageHeight * scalar, 0, MidpointRounding.AwayFromZero));
            // The background resizes over the same duration and easing, but the returned list
            // holds only the wait events from the page items.
            Background.ResizeTo(width, height, milliseconds, easeType);
            foreach (BookItem bookItem in _pageItems) //Scale the text and images
            {
                waitEvents.AddRange(bookItem.ScaleTo(scalar, milliseconds, easeType));
            }
            _beenScaled = true;
            return waitEvents;
        }
        #endregion

    }
}
