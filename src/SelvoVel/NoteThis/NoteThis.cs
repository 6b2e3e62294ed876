/*
 * Runs a sight-word activity as a numbered state machine: for each dataset word the child spells
 * it by dragging lettered sticky notes onto dotted boxes, records and hears their own voice saying
 * it, then drags the word into the blank of a sentence on a notebook page. After the last word, a
 * review asks for each word in random order and the child drags the matching card onto the
 * notebook; a biome sticker sheet follows, and the sticker locations, placed flags and biome are
 * saved as activity-specific data. Each [State] method switches on StateManager.Interaction, while
 * drag, timer and audio event handlers move the flow between states with GoToState. Shared fields
 * carry the 1-based current word number (_wordNum), per-sprite dictionaries for letters, covered
 * boxes and placed flags, and lists of cards, word audios and stickers that later states index by
 * _wordNum - 1. Init must run before the states, and WordModelingState cases 0 to 2 must run once
 * before any per-word setup at its case 3.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using SelvoVel.Extensions;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Sprites;
using ValneRex.Static;

namespace SelvoVel.NoteThis
{
    /// <summary>
    ///   Student learns Notebooking 5 Sight Words
    /// </summary>
    [ActivityVisibility(ReleaseLevel.Current, ReleaseVisibility.public_current)]
    [ProductFeature(Product.Lum5)]
    [ActivitySequenceName("MeetSightWords")]
    public class NoteThis : Activity
    {
        /// <summary>
        /// Milliseconds a recording may last; RecordingState passes it to a one-shot timer that
        /// jumps to PlaybackState unless the stop button cancels the timer first.
        /// </summary>
        protected const int RECORDING_TIME_UPPER_BOUND = 5000;
        /// <summary>
        /// Draw order layers, lowest first: desktop, notebook, things drawn on the page (boxes,
        /// gray letters, sentence, page image), things above the page (cards, stickies, words), the
        /// hint arrow, then the page-turn video over everything. ReviewState stacks words and cards
        /// at OverPageZ + i, so with five words the Z values 8 to 12 are also used and can share
        /// values with ArrowZ and NewpageZ.
        /// </summary>
        private const int BackgroundZ = 1, NotebookZ = 2, OnPageZ = 3, OverPageZ = 8, ArrowZ = 9, NewpageZ = 10;

        #region Constants

        /// <summary>
        /// Size of the card word and its separable letters; WordGrabbed shrinks the dragged word to
        /// the sentence size, and a miss in WordDropped or MyWordsState case 8 restores this size.
        /// </summary>
        private const int WordFontSize = 42;
        /// <summary>
        /// Font size shared by the sentence, its number labels and the throwaway text MyWordsState
        /// uses to work out how far to scale the word clone.
        /// </summary>
        private const int SentenceFontSize = 28;

        /// <summary>
        /// State ids matched by the [State] attributes and passed to GoToState; the audio handlers
        /// and OnLetsGoButton also compare StateManager.State against them, so each must stay
        /// unique.
        /// </summary>
        protected const int IntroState = 1,
                            WordModelingState = 2,
                            PlacementState = 3,
                            CorrectPlacementState = 4,
                            IncorrectPlacementState = 5,
                            ForcedPlacementState = 6,
                            FinishWordState = 7,
                            SayWordState = 8,
                            RecordingState = 9,
                            PlaybackState = 10,
                            SentenceState = 11,
                            MyWordsState = 12,
                            ReviewState = 13,
                            CorrectReviewState = 14,
                            IncorrectReviewState = 15,
                            StickerState = 16,
                            PlaceStickerState = 17,
                            ConclusionState = 18;
        /// <summary>
        /// Interaction indices used when re-entering a state part way through: WordModelingState is
        /// resumed at 3 for each new word and ReviewState at 2 for each new prompt.
        /// </summary>
        private const int WordStartInt = 3,
                          ReviewStartInt = 2;
        /// <summary>
        /// Width given to the card text so centered alignment spreads the word across the card; the
        /// same constant is also passed as the fourth argument of two SetColor calls.
        /// </summary>
        private const int WordWidth = 255;
        /// <summary>
        /// Stickers per biome sheet; sticker loops run 1..StickerCount to build asset names such as
        /// sticker_&lt;biome&gt;_1, and GetPlacedStickers forces the saved flag list to exactly
        /// this length.
        /// </summary>
        protected const int StickerCount = 6;

        /// <summary>
        /// Highlight colour shared by the target word, the gray guide letters and the word clones
        /// added to the word list.
        /// </summary>
        private readonly Color _highlightColor = new Color(100, 100, 255, 255);
        protected static readonly Point Origin = new Point(0, 0);
        /// <summary>
        /// Card resting spot while the word is spelled; the card's text sits at this point plus
        /// CardTextOffset.
        /// </summary>
        private static readonly Point CardPlacementLoc = new Point(270, 120);
        /// <summary>
        /// Card resting spot on the sentence page; OnTargetWordMoveCompleted snaps the word to this
        /// point plus CardTextOffset.
        /// </summary>
        private static readonly Point CardSentenceLoc = new Point(150, 75);
        /// <summary>
        /// Spot above the top edge where each new card and its word start before sliding down to
        /// CardPlacementLoc.
        /// </summary>
        private static readonly Point CardStartLoc = new Point(200, -200);
        /// <summary>
        /// Offset from a card's corner to its text, used for absolute placement during spelling
        /// and, once ReviewState parents a word to its card, as that word's location on the card.
        /// </summary>
        private static readonly Point CardTextOffset = new Point(0, 25);
        /// <summary>
        /// Offset from a sticky or box location to where the hint arrow is drawn;
        /// ForcedPlacementState adds it to both ends of the arrow's slide.
        /// </summary>
        private static readonly Point ArrowOffset = new Point(10, 80);
        /// <summary>
        /// How far the notebook rises for the review; StickerState slides it back to Origin and
        /// moves each card down by subtracting this offset.
        /// </summary>
        private static readonly Point NotebookSlide = new Point(0, -310);
        private static readonly Point BackgroundOffset = new Point(100, 65);
        /// <summary>
        /// The sticker background starts at the raised notebook's height and slides down to
        /// BackgroundOffset with the notebook.
        /// </summary>
        private static readonly Point BackgroundStart = new Point(100, NotebookSlide.Y);
        /// <summary>
        /// Below-screen spot where the sheet and every sticker are created, and where the sheet and
        /// the unplaced stickers slide back to once one sticker is grabbed.
        /// </summary>
        private static readonly Point StickersheetStart = new Point(0, 900);
        /// <summary>
        /// Added to a saved sticker location to start a previously placed sticker 700 px higher,
        /// then subtracted again as it slides into place.
        /// </summary>
        private static readonly Point PlacedStickersStart = new Point(0, -700);
        /// <summary>
        /// Centre of the sticker background; StickerGrabbed makes this (minus half the sticker
        /// size) the sticker's return spot.
        /// </summary>
        private static readonly Point StickerBgCenter = new Point(400, 200);

        /// <summary>
        /// One card asset per word; InitializeCards takes the first GetNumWords names, and the
        /// five-entry location arrays below likewise cover at most five words.
        /// </summary>
        protected readonly string[] _cardNames = { "card_blue", "card_green", "card_yellow", "card_pink", "card_purple" };
        /// <summary>
        /// Sticky colours, one picked at random for every sticky, independently of each other.
        /// </summary>
        private readonly string[] _stickyNames = { "sticky_blue", "sticky_green", "sticky_yellow" };
        /// <summary>
        /// Nine candidate sticky spots; SetUpRandomStickies takes a distinct shuffled index per
        /// letter, so a word may have at most nine letters.
        /// </summary>
        protected static Point[] StickyLocs =
        {
            new Point(100, 302), new Point(190, 253), new Point(217, 406), new Point(284, 287), new Point(351, 428),
            new Point(426, 277), new Point(456, 395), new Point(540, 295), new Point(608, 403)
        };
        /// <summary>
        /// Dotted box slots listed centre first and then alternately left and right in 60 px steps,
        /// so the first n entries always form a gap-free row; SetUpBoxes sorts them left to right
        /// afterwards.
        /// </summary>
        protected static Point[] BoxLocs =
        {
            new Point(370, 125), new Point(310, 125), new Point(430, 125), new Point(250, 125), new Point(490, 125),
            new Point(190, 125), new Point(550, 125), new Point(130, 125), new Point(610, 125)
        };
        /// <summary>
        /// Slots of the notebook's word list, 40 px apart, indexed by word number minus one; the
        /// number labels are right aligned against these x values.
        /// </summary>
        protected static Point[] MyWordLocs =
        {
            new Point(600, 100), new Point(600, 140), new Point(600, 180), new Point(600, 220), new Point(600, 260)
        };
        /// <summary>
        /// Review positions for cards 0 to 4, placed below the notebook after it has slid up.
        /// </summary>
        private static readonly Point[] ReviewCardLocs =
        {
            new Point(75, 281), new Point(475, 281), new Point(75, 391), new Point(475, 391), new Point(275, 501)
        };
        /// <summary>
        /// Where a correctly matched review card lands, indexed by the asked word's number minus
        /// one, so each word ends in its own spot on the notebook.
        /// </summary>
        private static readonly Point[] NotebookCardLocs =
        {
            new Point(75, 35), new Point(475, 35), new Point(75, 135), new Point(475, 135), new Point(275, 85)
        };
        /// <summary>
        /// Keys of the activity-specific saved data; Init reads all three through the Get methods,
        /// and SaveStickerLocations writes all three together.
        /// </summary>
        protected const string QueryStickerLocs = "StickerLocs", QueryPlacedStickers = "PlacedStickers", QueryCurrentBiome = "CurrentBiome";

        /// <summary>
        /// Title shown above the word list on the sentence page; it is a protected field so a
        /// subclass can replace the text before SentenceState first runs.
        /// </summary>
        protected string WordListName = "My Words";
        #endregion

        #region Interfaces

        /// <summary>
        /// Intro video, long or short, created in IntroState and disposed once it has played.
        /// </summary>
        protected IVideo _introVid;
        /// <summary>
        /// Rebuilt for each word with one entry per letter: sticky i carries letter i of the word
        /// but sits at a random spot, and after sorting, box i is the slot for letter i.
        /// </summary>
        protected List<IGraphic> _stickyNotes, _dottedBoxes;
        /// <summary>
        /// Clones of the placed words, appended in MyWordsState in word order, so index n-1 holds
        /// word n; ReviewState later parents them onto the cards.
        /// </summary>
        protected List<IText> _myWords;
        /// <summary>
        /// Number labels beside the word list, built once for the first word and shown on every
        /// sentence page.
        /// </summary>
        private List<IText> _myWordNumbers;
        /// <summary>
        /// Word indexes, 0-based, first shuffled to assign words to review cards and then
        /// reshuffled to set the order of the review prompts.
        /// </summary>
        private List<int> _choices;
        /// <summary>
        /// Source of sight words, sentences, blanks and sticker sheet positions for the current
        /// DataSet.
        /// </summary>
        private NoteThisDataProvider _dataProvider;

        #region Data Structures

        /// <summary>
        /// True once a sticky has covered the box; BoxMouseEnter never selects a covered box, and
        /// ForcedPlacementState skips covered boxes when aiming the arrow.
        /// </summary>
        protected Dictionary<IGraphic, bool> _boxCovered;
        /// <summary>
        /// Letter carried by each sticky and expected by each box; a drop counts only when the two
        /// chars are equal.
        /// </summary>
        protected Dictionary<IGraphic, char> _spriteLetter;
        /// <summary>
        /// Wrong drops per sticky, reset to 0 when the sticky is set up; the second miss of the
        /// same sticky triggers the forced hint.
        /// </summary>
        protected Dictionary<IGraphic, int> _stickyIncorrect;
        /// <summary>
        /// Per sticky, whether it sits in a box; in the review the same dictionary records which
        /// cards are already matched.
        /// </summary>
        protected Dictionary<IGraphic, bool> _stickyPlaced;
        /// <summary>
        /// For each review card, the 1-based number of the word written on it.
        /// </summary>
        private Dictionary<IGraphic, int> _cardWordNum;
        /// <summary>
        /// Sticker data read once in Init: saved locations in sticker order, six placed flags, and
        /// the sheet's biome.
        /// </summary>
        private List<Point> _savedStickerLocs;
        protected List<bool> _savedPlacedStickers;
        private Biome _savedBiome;
        #endregion

        #region Placement

        /// <summary>
        /// _targetWord is one text reused for every word, shown on the card and dragged into the
        /// sentence; _blankSentence is recreated for each sentence page.
        /// </summary>
        protected IText _targetWord, _blankSentence;
        private IText _sentenceText, _wordsTitle;
        /// <summary>
        /// Location of the first underscore in the blank sentence, as returned by
        /// ConvertPositionToLocation once the sentence is laid out.
        /// </summary>
        private Point _blankLoc;
        /// <summary>
        /// Two letter-by-letter copies of the word: _wordToSpell letters ride on the stickies, and
        /// _grayLetters are the guides in the boxes that later slide home to form the word.
        /// </summary>
        protected ISeparableText _wordToSpell, _grayLetters;
        #endregion

        #region Recording

        /// <summary>
        /// Name under which the child's recording is stored and later played back, set just before
        /// recording starts.
        /// </summary>
        protected string _recordingWordName;
        #endregion

        #region Strings

        /// <summary>
        /// Current sight word, its sentence, and the same sentence with the blank, all read from
        /// the data provider by word number.
        /// </summary>
        protected string _currWord, _sentence, _sentenceWBlank;
        #endregion

        #region Ints

        /// <summary>
        /// 1-based number of the current word: 0 before the first word, raised in WordModelingState
        /// case 3, and in the review set to the word being asked for.
        /// </summary>
        protected int _wordNum;
        /// <summary>
        /// Correct drops for the current word; reset with each new word and compared with the word
        /// length to know when every box is filled.
        /// </summary>
        private int _numCorrect;
        /// <summary>
        /// Number of words in the dataset, which bounds the word loop, the number labels and the
        /// review cards.
        /// </summary>
        protected int _numOfWordsInDataset;
        #endregion

        #region Sprites

        /// <summary>
        /// _selectedGraphic is the uncovered box under a dragged sticky, or in the review the card
        /// just dropped; _grabbedSticky is the sticky last picked up.
        /// </summary>
        private IGraphic _selectedGraphic, _grabbedSticky;
        #endregion

        #region EventHandling

        /// <summary>
        /// Wait event of the most recent wrong sticky's slide home, set by StickyNoteDropped and
        /// waited on by ForcedPlacementState.
        /// </summary>
        private WaitEvent _slideWait;
        #endregion

        #region Bools

        /// <summary>
        /// _onStickerBg tracks whether a dragged sticker is over the background; _letsGoClicked
        /// records that the child pressed Let's Go while placing stickers.
        /// </summary>
        protected bool _onStickerBg;
        protected bool _letsGoClicked;
        #endregion

        #region Timer

        /// <summary>
        /// Repeating timer that toggles the highlight of _flashText in the sentence; _flashText is
        /// the blank text first and the sight word after it is placed.
        /// </summary>
        private IActivityTimer _flashTimer;
        private string _flashText;
        /// <summary>
        /// The index of where to start searching for the next instance of a certain word to highlight.
        /// </summary>
        protected int _highlightIndex;
        /// <summary>
        /// A dictionary to keep track of which index of the sentence to highlight the highlighted instance of a word.
        /// </summary>
        protected Dictionary<string, int> _wordIndex;
        #endregion

        #region Notebook & Arrow

        /// <summary>
        /// Page-turn video played between the spelling page and the sentence page and after each
        /// sentence; it is disposed after the last word.
        /// </summary>
        protected IVideo _pageTurn;
        /// <summary>
        /// Notebook art, and an invisible rectangle over its top 270 px that serves as the drop
        /// target for review cards.
        /// </summary>
        protected IGraphic _notebookOpen;
        protected IRectangleSprite _notebookOpen2;
        private IGraphic _desktop;
        private IGraphic _arrow;
        #endregion

        #region Record/Stop Buttons

        /// <summary>
        /// Record and stop buttons, created once in SayWordState; _recordOn is shown in place of
        /// _recordNormal while recording.
        /// </summary>
        protected IGraphic _recordNormal, _recordOn;
        private IGraphic _recordDim, _recordHi;
        protected IGraphic _stopNormal;
        private IGraphic _stopDim, _stopHi;
        #endregion

        #region Words

        /// <summary>
        /// Word-list underline and the two tape strips taped onto each page, built once for the
        /// first sentence page.
        /// </summary>
        private IGraphic _wordsLine;
        private IGraphic _tapeBottom, _tapeTop;
        #endregion

        #region Sticker Chart

        /// <summary>
        /// Base sticker sheet image, is just frame and background.
        /// </summary>
        protected IGraphic _stickersheet;
        /// <summary>
        /// Background when placing stickers.
        /// </summary>
        private IGraphic _stickerBackground;
        #endregion

        #region Lists

        #region Cards

        /// <summary>
        /// Review and word cards in card order, one per dataset word; card n-1 belongs to word n
        /// during the word loop.
        /// </summary>
        protected List<IGraphic> _cards;
        #endregion

        #region Pages

        /// <summary>
        /// Page images in word order; each is disposed once its sentence has been completed.
        /// </summary>
        protected List<IGraphic> _pages;
        #endregion

        #region Stickers

        /// <summary>
        /// Stickers of the current biome in sticker order; only the first StickerCount entries are
        /// used by the loops.
        /// </summary>
        protected List<IGraphic> _stickers;
        #endregion
        #endregion

        #endregion

        #region Instructions

        #region State 1
        /// <summary>
        /// The instruction audios are created on demand by the Initialize methods, several guarded
        /// by null checks, so a state that plays one must run after the code that creates it.
        /// </summary>
        protected IAudio _instruction1, _instruction2;
        protected IAudio _intro3;
        #endregion

        #region State 4
        protected IAudio _instruction11;
        #endregion

        #region State 5
        protected IAudio _instruction5;
        #endregion

        #region State 8
        protected IAudio _instruction22;
        #endregion

        #region State 9
        protected IAudio _instruction8;
        #endregion

        #region State 10
        protected IAudio _instruction18;
        #endregion

        #region State 11
        protected IAudio _instruction16, _instruction17;
        #endregion

        #region State 12
        protected IAudio _instruction19, _instruction21;
        #endregion

        #region State 13
        protected IAudio _instruction24;
        #endregion

        #region State 14
        protected IAudio _instruction9;
        #endregion

        #region State 15
        protected IAudio _instruction10, _instruction23;
        #endregion

        #region State 17
        protected IAudio _instruction13, _instruction14;
        #endregion

        #region State 15 & 16
        protected IAudio _instruction4, _instruction15;
        #endregion

        #region State 18
        protected IAudio _stickerReward;
        #endregion
        #endregion

        #region Sounds

        /// <summary>
        /// Correct and incorrect sounds loaded with the notebook; the letter-slide sound is created
        /// lazily the first time a word is finished.
        /// </summary>
        private IAudio _correctSfx, _incorrectSfx, _letterSlideSfx;
        #endregion

        #region Lists

        #region Audios

        /// <summary>
        /// Word audio per word number, appended in WordModelingState case 3 so index n-1 is word n;
        /// _rewards holds the reward clips picked at random.
        /// </summary>
        protected List<IAudio> _words, _rewards;
        /// <summary>
        /// Translated word audios, kept in step with _words; the list exists only when the
        /// student's first language is not Spanish and the product is not Spanish.
        /// </summary>
        private List<IAudio> _translatedWords;
        /// <summary>
        /// Sentence page audios with cue points, one per word in word order.
        /// </summary>
        private List<IAudio> _pageAudios;
        #endregion
        #endregion

        #region Recording Manager
        /// <summary>
        /// One-shot timers: the recording limit, and the sticker arrangement period that ends in
        /// ConclusionState.
        /// </summary>
        protected IActivityTimer _recordingTimer, _stickerArrangementTimer;
        #endregion

        #region Timers

        /// <summary>
        /// Milliseconds the child may arrange stickers before the conclusion starts; protected and
        /// not constant so a subclass can change it before PlaceStickerState runs.
        /// </summary>
        protected int _stickerArrangeTime = 20000;

        #endregion

        #region Test Stuffs
        #region Lists
        /// <summary>
        /// Read-only accessors that expose internal fields to subclasses; they return the live
        /// lists and sprites, so changing them affects the running activity.
        /// </summary>
        protected List<IGraphic> test_stickyNotes
        {
            get { return _stickyNotes; }
        }
        protected List<IGraphic> test_dottedBoxes
        {
            get { return _dottedBoxes; }
        }
        protected List<IGraphic> test_stickers
        {
            get { return _stickers; }
        }
        protected List<IGraphic> test_cards
        {
            get { return _cards; }
        }

        protected List<IText> test_myWords
        {
            get { return _myWords; }
        }
        protected List<IText> test_myWordNumbers
        {
            get { return _myWordNumbers; }
        }

        protected List<int> test_choices
        {
            get { return _choices; }
        }
        #endregion

        #region Sprites
        protected IGraphic test_recordNormal
        {
            get { return _recordNormal; }
        }
        protected IGraphic test_stopNormal
        {
            get { return _stopNormal; }
        }
        protected IGraphic test_notebookOpen
        {
            get { return _notebookOpen; }
        }
        protected IRectangleSprite test_notebookOpen2
        {
            get { return _notebookOpen2; }
        }
        protected IGraphic test_stickerBackground
        {
            get { return _stickerBackground; }
        }

        #endregion

        #region Vectors
        protected Point test_blankLoc
        {
            get { return _blankLoc; }
        }
        protected Point test_StickerBgCenter
        {
            get { return StickerBgCenter; }
        }
        #endregion

        #region Texts
        protected IText test_targetWord
        {
            get { return _targetWord; }
        }
        protected IText test_sentenceText
        {
            get { return _sentenceText; }
        }
        protected IText test_wordsTitle
        {
            get { return _wordsTitle; }
        }
        protected IText test_blankSentence
        {
            get { return _blankSentence; }
        }
        #endregion

        #region Strings
        protected string test_currWord
        {
            get { return _currWord; }
        }
        protected string test_sentence
        {
            get { return _sentence; }
        }
        #endregion

        #region Ints
        protected int test_wordNum
        {
            get { return _wordNum; }
        }
        #endregion

        #endregion

        /// <summary>
        /// The data provider is initialized for DataSet here, before Init, because Init already
        /// asks it for the number of words.
        /// </summary>
        public NoteThis(ActivityDependencies dependencies) : base(dependencies)
        {
            _dataProvider = new NoteThisDataProvider(dependencies.DynamicDataProvider);
            _dataProvider.InitializeForDataset(DataSet);
        }

        /// <summary>
        /// Creates the lists and dictionaries the states fill, reads the saved sticker data,
        /// creates the flash timer and reads the word count; no sprite is created here.
        /// </summary>
        protected override void Init()
        {
            _words = new List<IAudio>();
            // The translated word list is created only for students whose first language is not
            // Spanish and only outside a Spanish product; every later use checks the same
            // condition.
            if (Student.L1 != Language.Spanish && !IsSpanishProduct())
            {
                _translatedWords = new List<IAudio>();
            }

            _pageAudios = new List<IAudio>();
            _rewards = new List<IAudio>();

            _pages = new List<IGraphic>();
            _stickers = new List<IGraphic>();
            _stickyNotes = new List<IGraphic>();
            _dottedBoxes = new List<IGraphic>();

            _myWords = new List<IText>();
            _myWordNumbers = new List<IText>();

            #region StickerQuery
            // Read once; SaveStickerLocations later overwrites the saved data from these fields as
            // updated during placement.
            _savedStickerLocs = GetStickerLocs();
            _savedPlacedStickers = GetPlacedStickers();
            _savedBiome = GetCurrentBiome();
            #endregion

            #region Dictionaries

            _boxCovered = new Dictionary<IGraphic, bool>();
            _spriteLetter = new Dictionary<IGraphic, char>();
            _stickyIncorrect = new Dictionary<IGraphic, int>();
            _stickyPlaced = new Dictionary<IGraphic, bool>();
            _cardWordNum = new Dictionary<IGraphic, int>();
            #endregion

            // Fires every 300 ms and repeats, so each tick flips the highlight on or off, giving a
            // flashing blank or word.
            _flashTimer = InitializeActivityTimer(300, FlashHighlightSelection, true);
            // Starts at 0 so the first increment in WordModelingState case 3 selects word 1.
            _wordNum = 0;
            FindNumWordsInDataset();
        }

        #region Attribution 1

        /// <summary>
        /// Intro: a long video the first time the student ever runs the activity and a short one
        /// otherwise, with intro3 following only the first time; then the video is disposed, the
        /// page-turn video loaded, and word modeling begins.
        /// </summary>
        [State(IntroState)]
        public virtual void State1() // Instructions State
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Created in interaction 0 but only placed and shown in the next interaction,
                    // then played in the one after.
                    _introVid = InitializeVideo(IsFirstTimeEver ? "long_intro" : "short_intro");
                    break;
                case 1:
                    _introVid.Location = Origin;
                    _introVid.Visible = true;
                    break;
                case 2:
                    _intro3 = InitializeAudio("intro3");
                    // The interaction waits until the video has played before moving on.
                    StateManager.WaitFor(_introVid.Play());
                    break;
                case 3:
                    if (IsFirstTimeEver)
                    {
                        StateManager.WaitFor(AudioManager.Play(_intro3));
                    }

                    break;
                case 4:
                    // Disposed here once playback has finished, and the page-turn video used
                    // between pages is loaded in its place.
                    _introVid.Dispose();
                    _pageTurn = InitializeVideo("pageTurn");
                    break;
                case 5:
                    StateManager.GoToState(WordModelingState);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        #region Attribution 2

        /// <summary>
        /// Sets up the notebook, cards and target word once (cases 0 to 2), then for each word
        /// (case 3 on) loads its audio, builds stickies, boxes and letters, models the word and
        /// moves the letters onto the stickies before handing input to the drag handlers.
        /// </summary>
        [State(WordModelingState)]
        public void State2() // New Word & Open Notebook State
        {
            switch (StateManager.Interaction)
            {
                // The page-turn video is positioned above everything but hidden until a page is
                // turned.
                case 0:
                    _pageTurn.Location = Origin;
                    _pageTurn.ZIndex = NewpageZ;
                    _pageTurn.Visible = false;
                    _notebookOpen = InitializeGraphic("notebook_open");
                    _desktop = InitializeGraphic("desktop");

                    // Cards are made here, one per dataset word, so later per-word steps can index
                    // them by word number.
                    InitializeCards();

                    InitializeInstruct1And2();
                    _correctSfx = InitializeAudio("correctSfx", audioType: AudioType.SoundEffect);
                    _incorrectSfx = InitializeAudio("incorrectSfx", audioType: AudioType.SoundEffect);
                    break;

                case 1: // sets highlights of cards
                    for (int i = 0; i < _cards.Count; i++)
                    {
                        _cards[i].HighlightSprite = InitializeGraphic("card_hi");
                        _cards[i].ZIndex = OverPageZ;
                    }
                    break;
                case 2:
                    _notebookOpen.Location = Origin;
                    // This invisible rectangle covers the top 270 px of the notebook and is the
                    // drop target in the review.
                    _notebookOpen2 = InitializeRectangleSprite(new Rect(0, 0, _notebookOpen.Width, 270));
                    _desktop.Location = Origin;
                    _notebookOpen.Visible = true;
                    _desktop.Visible = true;
                    _notebookOpen.ZIndex = NotebookZ;
                    _notebookOpen2.ZIndex = NotebookZ;
                    _desktop.ZIndex = BackgroundZ;
                    // Created empty; its text is set to each new word in case 3.
                    _targetWord = InitializeText("");
                    _targetWord.ZIndex = OverPageZ;
                    _targetWord.SetHighlightColor(_highlightColor);
                    _introVid.Dispose();
                    break;
                case 3:
                    // A fresh cue count table for this word's page audio.
                    _wordIndex = new Dictionary<string, int>();

                    // Moves to the next word; every per-word list below is then indexed with
                    // _wordNum - 1.
                    _wordNum++;
                    _words.Add(InitializeAudio("word" + _wordNum));
                    if (Student.L1 != Language.Spanish && !IsSpanishProduct())
                    {
                        _translatedWords.Add(InitializeAudio("word" + _wordNum, AudioType.Translated));
                    }
                    // _wordNum is 1-based, so word n uses card and audio index n-1.
                    _cards[_wordNum - 1].Location = CardStartLoc;
                    _cards[_wordNum - 1].Visible = true;
                    // Reset so CorrectPlacementState counts only this word's drops.
                    _numCorrect = 0;
                    GetCurrentWord();
                    // Sticky i carries letter i, so stickies sorted left to right would spell the
                    // answer; positions are re-rolled until they are out of order. A one-letter
                    // word is always in order, so the Count check lets it through.
                    do
                    {
                        SetUpRandomStickies();
                    } while (StickiesInOrder(_stickyNotes) && _stickyNotes.Count > 1);
                    SetUpBoxes();
                    _targetWord.SetText(_currWord);
                    SetFontSize(_targetWord);
                    _targetWord.Width = WordWidth;
                    _targetWord.TextAlignment = TextAlignment.Center;
                    _targetWord.Location = CardPlacementLoc + CardTextOffset;
                    // Both letter copies start from the same word so letter i of each matches
                    // _currWord[i].
                    _wordToSpell = Factory.TextFactory.CreateSeparableText(_currWord, WordFontSize);
                    _wordToSpell.LocationOffset = new Point(6, 0);
                    _grayLetters = Factory.TextFactory.CreateSeparableText(_currWord, WordFontSize);
                    _grayLetters.LocationOffset = new Point(6, 0);
                    // The letters are disabled and pass events through, as the stickies carrying
                    // them are what the child drags.
                    foreach (IText letter in _wordToSpell.Letters)
                    {
                        letter.Disable();
                        letter.PassthroughEvents = true;
                    }
                    for (int i = 0; i < _currWord.Length; i++)
                        _grayLetters[i].SetHighlightColor(_highlightColor);
                    _grayLetters.LocationOffset = new Point(-3, -3);
                    for (int i = 0; i < _currWord.Length; i++)
                    {
                        _grayLetters[i].Gray();
                        // Depends on SetUpBoxes having already sorted the boxes, so gray letter i
                        // lands in the i-th box from the left.
                        _grayLetters[i].Location = _dottedBoxes[i].Location + GetLetterOffset(_grayLetters[i]);
                        _grayLetters[i].ZIndex = OnPageZ;
                    }
                    // The word moves to the offscreen start with its card so the two slide down
                    // together; both slides are waited on before the next interaction.
                    _targetWord.Location = CardStartLoc + CardTextOffset;
                    _grayLetters.Visible = false;
                    _wordToSpell.Visible = false;
                    _targetWord.Visible = true;
                    StateManager.WaitFor(_cards[_wordNum - 1].SlideTo(CardPlacementLoc));
                    StateManager.WaitFor(_targetWord.SlideTo(CardPlacementLoc + CardTextOffset));
                    break;
                case 4:
                    PlayInstruction11();
                    // Dragging is turned on and each sticky's current spot is stored as
                    // BaseLocation, where SlideHome returns it after a miss.
                    foreach (IGraphic stickyNote in _stickyNotes)
                    {
                        stickyNote.Dragging.IsEnabled = true;
                        stickyNote.Vars["BaseLocation"] = stickyNote.Location;
                    }
                    break;
                case 5:
                    // Models the word: instruction1, then the word, then its translation when a
                    // translated list exists.
                    AudioSequence wordModel = new AudioSequence(_instruction1, _words[_wordNum - 1]);
                    if (Student.L1 != Language.Spanish && !IsSpanishProduct())
                    {
                        wordModel.Audios.Add(_translatedWords[_wordNum - 1]);
                    }
                    StateManager.WaitFor(AudioManager.Play(wordModel));
                    break;
                case 6:
                    // The card is hidden and the word replaced by its letters, centred at x = 400
                    // on the card word's row, so they can slide onto the stickies.
                    _cards[_wordNum - 1].Visible = false;
                    foreach (IGraphic sticky in _stickyNotes)
                    {
                        sticky.Visible = true;
                    }
                    _targetWord.Visible = false;
                    _wordToSpell.Visible = true;
                    _wordToSpell.Location = new Point(400, _targetWord.Y);
                    _wordToSpell.ZIndex = OverPageZ;
                    WaitForStickiesToMove();
                    break;
                case 7:
                    StateManager.WaitFor(Delay(800));
                    break;
                case 8:
                    // Registers the drag handlers and fills the letter, covered and counter
                    // dictionaries for this word's stickies and boxes.
                    EnableStickies();
                    break;
                case 9:
                    // Input opens and the timeout stops; the same pair appears wherever the child
                    // is next expected to act.
                    EnableUserInput();
                    TimeOutManager.Stop();
                    break;
                case 10:
                    // Played as the instruction, without waiting, since the child may start
                    // dragging during it.
                    AudioManager.PlayInstruction(new AudioSequence(_instruction2, _words[_wordNum - 1]));
                    break;
                case 11: // User Input handled by events
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        #region Attribution 3

        /// <summary>
        /// Entered after each correct drop that leaves boxes unfilled; hides the hint arrow and
        /// re-enables and ungrays every sticky not yet placed, undoing what ForcedPlacementState
        /// did.
        /// </summary>
        [State(PlacementState)]
        public void State3() // Sticker Entered State
        {
            if (StateManager.Interaction == 0)
            {
                if (_arrow != null)
                {
                    _arrow.Visible = false;
                }
                foreach (IGraphic note in _stickyNotes)
                {
                    if (!_stickyPlaced[note])
                    {
                        note.Enable();
                        note.Ungray();
                    }
                }
            }
            else
            {
                StateManager.RepeatInteraction();
            }
        }
        #endregion

        #region Attribution 4

        /// <summary>
        /// Counts a correct drop, plays the correct sound, then either finishes the word or returns
        /// to placement.
        /// </summary>
        [State(CorrectPlacementState)]
        public void State4() // Correct Sticker State
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // For example, with "hits" the fourth correct drop brings the count to 4,
                    // equal to the word length, so case 1 goes to FinishWordState.
                    _numCorrect++;
                    AudioManager.PlaySfx(_correctSfx);
                    break;
                case 1:
                    // Every correct drop covers one box, so the count reaching the word length
                    // means all boxes are filled.
                    StateManager.GoToState(_numCorrect >= _currWord.Length ? FinishWordState : PlacementState);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        #region Attribution 5

        /// <summary>
        /// Plays the incorrect sound and then waits; the next drop's handler decides where the flow
        /// goes.
        /// </summary>
        [State(IncorrectPlacementState)]
        public void State5() // Incorrect Sticker State
        {
            if (StateManager.Interaction == 0)
            {
                // Played by asset name rather than through the _incorrectSfx field.
                AudioManager.PlaySfx("incorrectSfx");
            }
            else
            {
                StateManager.RepeatInteraction();
            }
        }
        #endregion

        #region Attribution 6

        /// <summary>
        /// Hint after the same sticky misses twice: input is disabled, other unplaced stickies are
        /// grayed, the sticky flashes, and an arrow fades in at it and slides to its box.
        /// </summary>
        [State(ForcedPlacementState)]
        public void State6() // Forced Sticker State (after two wrong answers)
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    // The arrow is created the first time a hint is needed and reused for later
                    // hints.
                    if (_arrow == null)
                    {
                        _arrow = InitializeGraphic("arrow");
                    }
                    break;
                case 1:
                    foreach (IGraphic note in _stickyNotes)
                    {
                        if (note != _grabbedSticky && !_stickyPlaced[note])
                            note.Gray();
                    }
                    // Waiting on _slideWait lets the sticky finish sliding home before the arrow
                    // is placed at its location.
                    _grabbedSticky.StartFlashing();
                    StateManager.WaitFor(_slideWait);
                    _arrow.Visible = true;
                    _arrow.Opacity = 0;
                    break;
                case 2:
                    _arrow.ZIndex = ArrowZ;
                    // The arrow starts at the sticky's home spot plus ArrowOffset and fades in
                    // over 1000 ms.
                    _arrow.Location = _grabbedSticky.Location.Add(ArrowOffset);
                    StateManager.WaitFor(_arrow.FadeIn(1000));
                    break;
                case 3:
                    var loc = SpriteConstants.OffscreenLocation;
                    foreach (IGraphic i in _dottedBoxes)
                    {
                        // Finds the first uncovered box whose letter matches the grabbed sticky.
                        // If none is found, loc stays at the offscreen location and the arrow
                        // slides there.
                        if (_spriteLetter[i] == _spriteLetter[_grabbedSticky] && !_boxCovered[i])
                        {
                            loc = i.Location;
                            break;
                        }
                    }
                    StateManager.WaitFor(_arrow.SlideTo(loc.Add(ArrowOffset)));
                    break;
                case 4:
                    // The fade-out is not waited on, and input opens as it fades.
                    _arrow.FadeOut(1000);
                    _grabbedSticky.StopFlashing();
                    EnableUserInput();
                    TimeOutManager.Stop();
                    // All stickies are disabled and then only the flashing one re-enabled, so it
                    // is the only one the child can drag. Its miss counter is not reset, so
                    // another miss returns here.
                    foreach (IGraphic s in _stickyNotes)
                    {
                        s.Disable();
                    }
                    _grabbedSticky.Enable();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        #region Attribution 7

        /// <summary>
        /// Ends a spelled word: stickies and boxes fade, the card fades back with the word while
        /// the gray letters slide home, a reward and the word play, then stickies and boxes are
        /// disposed and SayWordState begins.
        /// </summary>
        [State(FinishWordState)]
        public void State7() // Finished Spelling State
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Stops any sequence still playing from placement so the reward starts
                    // cleanly.
                    AudioManager.InterruptAudioSequence();
                    if (_instruction5 == null)
                    {

                        InitializeInstruct5();
                    }
                    if (_letterSlideSfx == null)
                    {
                        _letterSlideSfx = InitializeAudio("letterSlide", audioType: AudioType.SoundEffect);
                    }
                    break;
                case 1:
                    _wordToSpell.Visible = false;
                    // The gray guides become normal letters drawn above the page, as they now form
                    // the spelled word.
                    for (int i = 0; i < _currWord.Length; i++)
                    {
                        _grayLetters[i].Ungray();
                        _grayLetters[i].ZIndex = OverPageZ;
                    }
                    // Each fade is waited on, so the interaction moves on only after all have
                    // finished.
                    foreach (var sticky in _stickyNotes)
                    {
                        StateManager.WaitFor(sticky.FadeOut(1000));
                    }
                    foreach (var box in _dottedBoxes)
                    {
                        StateManager.WaitFor(box.FadeOut(1000));
                    }
                    StateManager.WaitFor(Delay(750));
                    break;
                case 2:
                    // The card returns with opacity 0 so it can fade in over 1000 ms.
                    _cards[_wordNum - 1].Visible = true;
                    _cards[_wordNum - 1].Opacity = 0;
                    StateManager.WaitFor(_cards[_wordNum - 1].FadeIn(1000));
                    _targetWord.Visible = true;
                    _targetWord.Opacity = 0;
                    _targetWord.FadeIn(1000);
                    StateManager.WaitFor(AudioManager.Play(_letterSlideSfx));
                    // The letter-slide sound and the letter slide are both waited on.
                    StateManager.WaitFor(_grayLetters.SlideAllLettersHome(1000));
                    break;
                case 3:
                    InitializeRewardAudios();
                    break;
                case 4:
                    StateManager.WaitFor(AudioManager.Play(new AudioSequence(_rewards[RandomFactory.Next(0, 3)], _instruction5, _words[_wordNum - 1])));
                    break;
                case 5:
                    // Disposes this word's stickies and boxes; their dictionary entries stay, but
                    // the next word creates new sprites and so new keys.
                    CleanupStickiesAndBoxes();
                    StateManager.GoToState(SayWordState);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        #region Attribution 8

        /// <summary>
        /// Shows the record and stop buttons, building them and subscribing their handlers only on
        /// the first word since _recordNormal is null then, plays instruction22 and the record
        /// prompt, then waits for the record button.
        /// </summary>
        [State(SayWordState)]
        public void State8() // Say Word State
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    // The gray letters are hidden and the target word shown on the card again.
                    _grayLetters.Visible = false;
                    _targetWord.Visible = true;
                    if (_recordNormal == null)
                    {
                        InitializeRecordingInstructions();
                        _recordNormal = InitializeGraphic("record_normal");
                        _recordDim = InitializeGraphic("record_dim");
                        _recordHi = InitializeGraphic("record_hi");
                        _recordOn = InitializeGraphic("record_on");
                        _stopNormal = InitializeGraphic("stop_normal");
                        _stopDim = InitializeGraphic("stop_dim");
                        _stopHi = InitializeGraphic("stop_hi");
                        _recordNormal.ZIndex = OverPageZ;
                        _stopNormal.ZIndex = OverPageZ;
                        _recordOn.ZIndex = OverPageZ;
                        _recordNormal.HighlightSprite = InitializeGraphic("record_hi");
                        _recordNormal.GraySprite = InitializeGraphic("record_dim");
                        _stopNormal.HighlightSprite = InitializeGraphic("stop_hi");
                        _stopNormal.GraySprite = InitializeGraphic("stop_dim");
                        _recordNormal.Location = new Point(200, 300);
                        _recordOn.Location = new Point(200, 300);
                        _stopNormal.Location = new Point(500, 300);
                        // Subscribed once because this block runs only while _recordNormal is
                        // null.
                        _recordNormal.Pressed += RecordBtnPressed;
                        _stopNormal.Pressed += StopBtnPressed;
                    }
                    break;
                case 1:
                    // Record is shown, and stop is visible but grayed until recording starts.
                    _recordNormal.Visible = true;
                    _recordOn.Visible = false;
                    _stopNormal.Visible = true;
                    _stopNormal.Gray();
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.Play(_instruction22));
                    break;
                case 3:
                    // The prompt is played as an instruction and the record button enabled without
                    // waiting for it.
                    PlayRecordAudio();
                    _recordNormal.Enable();
                    break;
                case 4:
                    EnableUserInput();
                    TimeOutManager.Stop();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        #region Attribution 9

        /// <summary>
        /// Starts recording: hides the nav bar, stops the flashing cues and any audio, swaps in the
        /// recording-on art, enables stop, then starts the recorder and the time limit.
        /// </summary>
        [State(RecordingState)]
        public void State9() // Recording State
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    NavBar.LegacyHide();
                    _recordNormal.StopFlashing();
                    // The gray letters flash while a word audio plays in SayWordState; if record
                    // was pressed during that audio they are stopped here, using letter 0 as the
                    // check.
                    if (_grayLetters[0].IsFlashing)
                    {
                        for (var i = 0; i < _currWord.Length; i++)
                            _grayLetters[i].StopFlashing();
                    }
                    AudioManager.InterruptAudio();
                    _recordOn.Visible = true;
                    _recordNormal.Disable();
                    _recordNormal.Visible = false;
                    _stopNormal.Enable();
                    _stopNormal.Ungray();
                    break;
                case 1:
                    // The name is set before Start so playback later uses the same name.
                    SetRecordingName();
                    RecordingManager.Start(_recordingWordName);
                    // Recording stops on its own once, after 5000 ms, by going to PlaybackState; the stop
                    // button cancels this timer first.
                    _recordingTimer = InitializeActivityTimer(RECORDING_TIME_UPPER_BOUND, (s, e) => StateManager.GoToState(PlaybackState), false);
                    _recordingTimer.Start();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        #region Attribution 10

        /// <summary>
        /// Stops the recorder, grays both buttons, plays instruction21, the child's recording, then
        /// instruction24 with the word, and moves to the sentence page.
        /// </summary>
        [State(PlaybackState)]
        public virtual void State10() // Playback State
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Reached both from the stop button and from the recording timer, so the
                    // recorder is stopped here in either case.
                    RecordingManager.Stop();
                    _recordOn.Visible = false;
                    _recordNormal.Visible = true;
                    _recordNormal.Gray();
                    _stopNormal.Disable();
                    _stopNormal.Gray();
                    _targetWord.Disable();
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.Play(_instruction21));
                    break;
                case 2:
                    StateManager.WaitFor(RecordingManager.PlayRecording(_recordingWordName));
                    break;
                case 3:
                    StateManager.WaitFor(AudioManager.Play(new AudioSequence(_instruction24, _words[_wordNum - 1])));
                    break;
                case 4:
                    StateManager.GoToState(SentenceState);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        #region Attribution 11

        /// <summary>
        /// Turns the page, builds the sentence page (shared parts once on the first word), slides
        /// the card and word onto it, enables dragging of the word and prompts the child to drop it
        /// into the blank.
        /// </summary>
        [State(SentenceState)]
        public void State11() // New Sentence State
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The interaction waits for the page-turn video before hiding the buttons.
                    _pageTurn.Visible = true;
                    StateManager.WaitFor(_pageTurn.Play());
                    break;
                case 1:
                    _stopNormal.Ungray();
                    _recordNormal.Ungray();
                    _stopNormal.Visible = false;
                    _recordNormal.Visible = false;
                    _cards[_wordNum - 1].Y = -200;
                    // The card is parked just above the screen so the next SlideTo brings it and
                    // its word down into the sentence page.
                    _targetWord.Location = _cards[_wordNum - 1].Location.Add(CardTextOffset);
                    break;
                case 2:
                    _pageTurn.Visible = false;
                    DisableUserInput();
                    // Only the first word builds the word list, tapes, sentence text and number
                    // labels; later words reuse them.
                    if (_wordNum == 1)
                    {
                        InitializeInstruct9And10();
                        _wordsLine = InitializeGraphic("words_line");
                        _tapeBottom = InitializeGraphic("tape_bottom");
                        _tapeTop = InitializeGraphic("tape_top");
                        _wordsLine.Location = new Point(550, 55);
                        _tapeTop.Location = new Point(50, 175);
                        _tapeBottom.Location = new Point(425, 475);
                        _wordsLine.ZIndex = OnPageZ;
                        _tapeBottom.ZIndex = OverPageZ;
                        _tapeTop.ZIndex = OverPageZ;
                        _sentenceText = InitializeText(string.Empty);
                        _sentenceText.FontSize = SentenceFontSize;
                        _sentenceText.Location = new Point(75, 490);
                        _sentenceText.ZIndex = OnPageZ;
                        _wordsTitle = InitializeText(WordListName, 24);
                        _wordsTitle.SetColor(130, 0, 0, WordWidth);
                        _wordsTitle.ZIndex = OnPageZ;
                        _wordsTitle.Location = new Point(580, 60);
                        // MyWordLocs has five slots, so _numOfWordsInDataset must not exceed 5.
                        // Each number label is right aligned by shifting it left by its own width.
                        for (var i = 0; i < _numOfWordsInDataset; i++)
                        {
                            var tempNum = InitializeText((i + 1) + ".,");
                            tempNum.SetHighlightColor(new Color(0, 0, 0, 0));
                            tempNum.FontSize = SentenceFontSize;
                            tempNum.Location = MyWordLocs[i].AddX(-(int)tempNum.Width);
                            tempNum.ZIndex = OverPageZ; // should be in front of word so the comma is juuuust right without needing extra highlight space
                            tempNum.Visible = false;
                            _myWordNumbers.Add(tempNum);
                        }
                    }

                    // Each word has its own page image, added in order so index n-1 is page n.
                    _pages.Add(InitializeGraphic("page" + _wordNum));
                    _pages[_wordNum - 1].ZIndex = OnPageZ;
                    FindSentence();
                    _blankSentence = InitializeText(_sentenceWBlank);
                    // The filled sentence is stored on the text so SubInDroppedText can swap it in
                    // on a correct drop.
                    _blankSentence.Vars["FilledSentence"] = _sentence;
                    _blankSentence.FontSize = SentenceFontSize;
                    _blankSentence.Location = new Point(100, 490);
                    _blankSentence.ZIndex = OnPageZ;
                    // No wrapping: the sentence stays on one line and FitTextToWidth fits it into
                    // 650 px.
                    _blankSentence.WordWrap = false;
                    _blankSentence.Width = 650;
                    _blankSentence.FitTextToWidth(650);
                    foreach (IText num in _myWordNumbers)
                    {
                        // Each number label's text includes a comma that is highlighted with a
                        // fully transparent colour.
                        num.HighlightText(",", 1);
                        num.Visible = true;
                    }
                    // The handler snaps the word when its slide ends and then unsubscribes itself.
                    _targetWord.MoveCompleted += OnTargetWordMoveCompleted;
                    StateManager.WaitFor(_cards[_wordNum - 1].SlideTo(CardSentenceLoc));
                    StateManager.WaitFor(_targetWord.SlideTo(CardSentenceLoc + CardTextOffset));
                    break;

                case 3:
                    // The blank location is read only after the sentence text has been laid out in
                    // the previous interaction.
                    _blankLoc = _blankSentence.ConvertPositionToLocation(_blankSentence.GetText().IndexOf('_'));

                    _wordsTitle.Visible = true;
                    // Words placed on earlier pages are shown in the list again.
                    foreach (IText word in _myWords)
                        word.Visible = true;
                    _wordsLine.Visible = true;
                    _tapeBottom.Visible = true;
                    _tapeTop.Visible = true;
                    // The page is placed, shrunk by ResizePage, shown and tilted by -4 before the
                    // tapes are attached.
                    _pages[_wordNum - 1].Location = new Point(85, 210);
                    ResizePage();
                    _pages[_wordNum - 1].Visible = true;
                    _pages[_wordNum - 1].Rotate(-4, true);
                    // The tapes are parented to the page and given new locations afterwards, so
                    // they stay taped to this page; MyWordsState detaches them again.
                    _tapeBottom.ChangeParentTo(_pages[_wordNum - 1], false);
                    _tapeTop.ChangeParentTo(_pages[_wordNum - 1], false);
                    _tapeBottom.Location = new Point(300, 230);
                    _tapeTop.Location = new Point(-40, -40);
                    // BaseLocation is stored so a missed drop slides the word back onto the card.
                    _targetWord.Dragging.IsEnabled = true;
                    _targetWord.Vars["BaseLocation"] = _targetWord.Location;
                    _targetWord.PressEnded += WordDropped;
                    _targetWord.PressMoved += WordMoved;
                    _targetWord.PressBegan += WordGrabbed;
                    _targetWord.Enable();
                    break;
                case 4:
                    _pages[_wordNum - 1].Visible = true;
                    // The blank text becomes the flash target; instruction10 starting triggers
                    // StartFlashingWord through AudioManager_AudioStarted.
                    string blank = FindWordBlank();
                    _flashText = blank;
                    // The prompt plays as an instruction while input is opened in the next
                    // interaction.
                    AudioManager.PlayInstruction(new AudioSequence(_instruction9, _words[_wordNum - 1], _instruction10));
                    break;
                case 5:
                    // User Input States
                    EnableUserInput();
                    TimeOutManager.Stop();
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        #region Attribution 12

        /// <summary>
        /// After a correct drop: flashes the placed word, plays the page audio with cue-word
        /// highlights, highlights the word while its audio plays, clones it and slides the clone
        /// into the word list, then turns the page and either starts the next word or the review.
        /// </summary>
        [State(MyWordsState)]
        public void State12() // Sentence Complete State
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    AudioManager.InterruptAudioSequence();
                    // Stops the blank flashing that was running during the drag.
                    StopFlashingWord();
                    break;
                case 1:
                    InitializeAudios11And23();
                    _targetWord.Disable();
                    // The grab and drop handlers are removed so the placed word can no longer be
                    // dragged.
                    _targetWord.PressBegan -= WordGrabbed;
                    _targetWord.PressEnded -= WordDropped;
                    // Each page audio gets the cue handler, which highlights spoken words in the
                    // sentence as their cue points arrive.
                    IAudio page = InitializeAudio("page" + _wordNum);
                    page.CuePointReached += AudioManagerCuePointReached;
                    _pageAudios.Add(page);
                    // The flash target switches from the blank to the sight word now in the
                    // sentence.
                    _flashText = _currWord;
                    StartFlashingWord();
                    StateManager.WaitFor(AudioManager.Play(_correctSfx));
                    break;
                case 2:
                    NavBar.LegacyHide();
                    // Reset so cue matching for this page starts at the beginning of the sentence.
                    _highlightIndex = 0;
                    StopFlashingWord();
                    StateManager.WaitFor(AudioManager.Play(_pageAudios[_wordNum - 1]));
                    break;
                case 3:
                    WaitForAMoment();
                    break;
                case 4:
                    // The word is highlighted at its first occurrence while its audio plays.
                    _blankSentence.Unhighlight();
                    StartFlashingWord();
                    _blankSentence.HighlightText(_targetWord.GetText(), 1);
                    StateManager.WaitFor(AudioManager.Play(_words[_wordNum - 1]));
                    break;
                case 5:
                    _blankSentence.UnHighlightText(_targetWord.GetText(), 1);
                    // The clone starts on the same parent as the target word and is then moved
                    // over the word's spot in the sentence.
                    IText highlighted = CloneText(_targetWord);
                    highlighted.SetColor(0, 0, 0, WordWidth);
                    highlighted.FontSize = _targetWord.FontSize;
                    // Compares lowercase text so a word capitalized at the sentence start is still
                    // found; the clone is placed over that spot before sliding to the word list.
                    var highlightedLoc = _blankSentence.ConvertPositionToLocation(_blankSentence.GetText().ToLower().IndexOf(highlighted.GetText().ToLower(), StringComparison.Ordinal));
                    highlighted.Location = _blankSentence.Location + highlightedLoc;
                    highlighted.SetHighlightColor(_highlightColor);
                    // Appended so the list index matches the word number minus one.
                    _myWords.Add(highlighted);
                    StateManager.WaitFor(Delay(1000));
                    break;
                case 6:
                    StopFlashingWord();
                    var lastWord = _myWords.Last();
                    lastWord.Visible = true;
                    _blankSentence.Visible = false;
                    var tempText = InitializeText(lastWord.GetText(), SentenceFontSize);
                    // Scales the clone to the height the same text would have at SentenceFontSize,
                    // using a throwaway text that is disposed once its height is read.
                    StateManager.WaitFor(lastWord.ScaleTo(tempText.Height / lastWord.Height));
                    tempText.Dispose();
                    lastWord.MoveCompleted += OnWordMoveCompleted;
                    // The clone slides to its slot over 2000 ms; OnWordMoveCompleted snaps it
                    // there when the move ends.
                    StateManager.WaitFor(lastWord.SlideTo(MyWordLocs[_wordNum - 1], 2000));
                    StateManager.WaitFor(AudioManager.Play(_instruction23));
                    break;
                case 7:
                    _pageTurn.Visible = true;
                    StateManager.WaitFor(_pageTurn.Play());
                    break;
                case 8:
                    _pageTurn.Visible = false;
                    // The target word was shrunk to sentence size when grabbed; this restores the
                    // card size for the next word.
                    _targetWord.FontSize = WordFontSize;
                    foreach (IText myWord in _myWords)
                        myWord.Visible = false;
                    _wordsLine.Visible = false;
                    _tapeBottom.Visible = false;
                    // The tapes are detached from the page before it is disposed, so they survive
                    // for the next page.
                    _tapeBottom.ChangeParentTo(null, false);
                    _tapeTop.Visible = false;
                    _tapeTop.ChangeParentTo(null, false);
                    _cards[_wordNum - 1].Visible = false;
                    _wordsTitle.Visible = false;
                    _myWordNumbers.ForEach(num => num.Visible = false);
                    _pages[_wordNum - 1].Dispose();
                    // After the last word the shared page and recording sprites are disposed and
                    // the review starts.
                    if (_wordNum >= _numOfWordsInDataset)
                    {
                        _pageTurn.Dispose();
                        _wordsLine.Dispose();
                        _tapeBottom.Dispose();
                        _tapeTop.Dispose();
                        _recordNormal.Dispose();
                        _recordDim.Dispose();
                        _recordHi.Dispose();
                        _recordOn.Dispose();
                        _stopNormal.Dispose();
                        _stopDim.Dispose();
                        _stopHi.Dispose();
                        StateManager.GoToState(ReviewState);
                    }
                    else
                    {
                        // Resumes at interaction 3 so only per-word setup runs again; cases 0 to 2
                        // create the notebook, cards and target text, which exist once for the
                        // whole activity.
                        StateManager.GoToState(WordModelingState, 3);
                    }
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        #region Attribution 13

        /// <summary>
        /// Review: words are scaled back to full size, the notebook slides up, cards are laid out
        /// with shuffled words, and each prompt names one word for the child to drag onto the
        /// notebook.
        /// </summary>
        [State(ReviewState)]
        public void State13() // Review State
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    InitializeInstruct13And14();
                    foreach (IText word in _myWords)
                    {
                        // Undoes the scale applied when each word went into the list, so the words
                        // fit the cards at full size.
                        StateManager.WaitFor(word.ScaleTo(1, 1));
                    }
                    StateManager.WaitFor(_notebookOpen.SlideTo(NotebookSlide));
                    break;
                case 1:
                    // _choices is shuffled once to assign words to card slots, then shuffled again
                    // below to set the order in which the words are asked for.
                    _choices = new List<int>();
                    for (int i = 0; i < _numOfWordsInDataset; i++)
                        _choices.Add(i);
                    _choices.Shuffle(RandomFactory);
                    for (int i = 0; i < _numOfWordsInDataset; i++)
                    {
                        // _stickyPlaced is reused here to mark cards already matched; the card
                        // keys do not collide with the sticky keys from the spelling steps.
                        _stickyPlaced.Add(_cards[i], false);
                        IGraphic card = _cards[i];
                        card.Visible = true;
                        card.Location = ReviewCardLocs[i];
                        // Card i shows word _choices[i], so the word on each card is random while
                        // the card colours keep their order.
                        IText word = _myWords[_choices[i]];
                        SetFontSize(word);
                        word.SetColor(Colors.Black);
                        word.Width = WordWidth;
                        word.TextAlignment = TextAlignment.Center;
                        word.ChangeParentTo(card, false);
                        word.Location = CardTextOffset;
                        word.Visible = true;
                        // Stores the 1-based word number so it can be compared directly with
                        // _wordNum in NoteCardDropped.
                        _cardWordNum.Add(card, _choices[i] + 1);
                        // Dragging is enabled and BaseLocation stored so a miss slides the card
                        // back to its review spot.
                        card.Dragging.IsEnabled = true;
                        card.Vars["BaseLocation"] = card.Location;
                        card.PressEnded += NoteCardDropped;
                        card.Enable();
                    }

                    // Sorting longest first gives shorter words higher Z, so where cards overlap,
                    // the shorter words stay on top.
                    List<IText> myWordList = _myWords.OrderByDescending(word => word.GetText().Length).ToList();
                    for (int i = 0; i < myWordList.Count(); i++)// the list comes in descending order, so shorter words will be over longer words if they overlap
                    {
                        myWordList[i].ZIndex = OverPageZ + i;
                        myWordList[i].ParentSprite.ZIndex = OverPageZ + i;
                    }
                    _choices.Shuffle(RandomFactory);
                    break;
                case 2:
                    DisableUserInput();
                    // _choices holds 0-based indexes, and _wordNum is 1-based everywhere.
                    _wordNum = _choices.First() + 1;
                    _choices.RemoveAt(0);
                    // The full prompt is set as the last instruction so it can be replayed, but
                    // only its first two parts are waited on here.
                    AudioManager.SetLastInstruction(new AudioSequence(_instruction13, _words[_wordNum - 1], _instruction14));
                    StateManager.WaitFor(AudioManager.Play(new AudioSequence(_instruction13, _words[_wordNum - 1])));
                    break;
                case 3:
                    // instruction14 is played without waiting, so the child may drag while it
                    // plays; its start and end flash and unflash the notebook.
                    AudioManager.Play(_instruction14);
                    EnableUserInput();
                    TimeOutManager.Stop();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        #region Attribution 14

        /// <summary>
        /// Correct review drop: marks the card matched, ungrays the other cards, plays a reward
        /// while the card slides to its notebook slot, plays the word, then asks for the next word
        /// or goes to the stickers.
        /// </summary>
        [State(CorrectReviewState)]
        public void State14() // Correct Review State
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    // Marking first keeps this card disabled in the loop below.
                    _stickyPlaced[_selectedGraphic] = true;
                    // Unmatched cards are re-enabled and all cards ungrayed, undoing the graying
                    // done by IncorrectReviewState.
                    for (int i = 0; i < _numOfWordsInDataset; i++)
                    {
                        if (!_stickyPlaced[_cards[i]])
                        {
                            _cards[i].Enable();
                        }
                        _cards[i].Ungray();
                    }
                    // The matched card is locked and slides to the notebook slot for its word
                    // number.
                    _selectedGraphic.Disable();
                    _selectedGraphic.ZIndex = OverPageZ;
                    PlayRandomRewardAudio();
                    StateManager.WaitFor(_selectedGraphic.SlideTo(NotebookCardLocs[_wordNum - 1]));
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.Play(_words[_wordNum - 1]));
                    break;
                case 2:
                    // Returns at interaction 2 to ask for the next word without rebuilding the
                    // cards; when _choices is empty all words have been matched.
                    if (_choices.Count > 0)
                        StateManager.GoToState(ReviewState, 2);
                    else
                        StateManager.GoToState(StickerState);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        #region Attribution 15
        /// <summary>
        /// Wrong review drop: grays and disables every unmatched card except the right one, plays
        /// the incorrect sound and the hint with the word, then reopens input.
        /// </summary>
        [State(IncorrectReviewState)]
        public void State15() // Incorrect Review State
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    // Created on the first miss and reused afterwards.
                    if (_instruction4 == null)
                    {
                        InitializeInstruct4();
                    }
                    break;
                case 1:
                    for (int i = 0; i < _numOfWordsInDataset; i++)
                    {
                        // Grays every unmatched card except the correct one, leaving only the
                        // right card to drag after a miss. CorrectReviewState ungrays all of them
                        // again.
                        if (_cardWordNum[_cards[i]] != _wordNum && !_stickyPlaced[_cards[i]])
                        {
                            _cards[i].Disable();
                            _cards[i].Gray();
                        }
                    }
                    StateManager.WaitFor(AudioManager.PlaySfx(_incorrectSfx));
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.PlayInstruction(new AudioSequence(_instruction4, _words[_wordNum - 1])));
                    break;
                case 3:
                    EnableUserInput();
                    TimeOutManager.Stop();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        #region Attribution 16

        /// <summary>
        /// Loads the biome's sticker sheet and stickers, slides the notebook and cards back down,
        /// moves saved stickers into their old spots, brings the sheet and the free stickers in,
        /// then waits for the child to grab one.
        /// </summary>
        [State(StickerState)]
        public void State16() // Sticker State
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    // Biome assets are named by the biome's enum name in lower case, such as
                    // sticker_background_city for Biome.City.
                    _stickerBackground = InitializeGraphic("sticker_background_" + _savedBiome.ToString().ToLower());
                    InitializeInstruct15And16And19();
                    InitializeStickerRewardAudios();
                    _stickersheet = InitializeGraphic("stickersheet_" + _savedBiome.ToString().ToLower());
                    _stickersheet.Location = StickersheetStart;
                    _stickersheet.ZIndex = OverPageZ;
                    // Every sticker starts at the sheet's offscreen start and is enabled; placed
                    // ones are moved below.
                    for (int i = 1; i <= StickerCount; i++)
                    {
                        _stickers.Add(InitializeGraphic("sticker_" + _savedBiome.ToString().ToLower() + "_" + i));
                        IGraphic sticker = _stickers[i - 1];
                        sticker.Location = StickersheetStart;
                        sticker.ZIndex = OverPageZ;
                        sticker.Enable();
                    }
                    // Stickers that were placed earlier start 700 px above their saved spot and
                    // slide down by the same offset in StickerState case 2.
                    for (int i = 0; i < _savedStickerLocs.Count; i++)
                    {
                        var loc = _savedStickerLocs[i];
                        if (_savedPlacedStickers[i])
                        {
                            _stickers[i].Location = loc + PlacedStickersStart;
                        }
                    }
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.Play(_instruction16));
                    break;
                case 2:
                    for (int i = 1; i <= StickerCount; i++)
                    {
                        IGraphic sticker = _stickers[i - 1];
                        // Grabbing, the first drop, every drop and every move each get a handler;
                        // the first-drop and grab handlers are removed after the first drop.
                        sticker.Dragging.IsEnabled = true;
                        sticker.PressBegan += StickerGrabbed;
                        sticker.PressEnded += FirstStickerDropped;
                        sticker.PressEnded += StickerDropped;
                        sticker.PressMoved += StickerPressMoved;
                        sticker.Vars["IsDragging"] = false;
                        // This re-adds each existing sticker, so _stickers grows past
                        // StickerCount. Loops here index only 0..StickerCount-1.
                        _stickers.Add(sticker);
                    }
                    _stickerBackground.ZIndex = OnPageZ;
                    _stickerBackground.Enable();
                    _stickerBackground.Location = BackgroundStart;
                    // Notebook, cards and background slide down together, each slide waited on.
                    StateManager.WaitFor(_notebookOpen.SlideTo(Origin));
                    for (int i = 0; i < _numOfWordsInDataset; i++)
                    {
                        IGraphic card = _cards[i];
                        StateManager.WaitFor(card.SlideTo(card.Location.Subtract(NotebookSlide)));
                    }
                    StateManager.WaitFor(_stickerBackground.SlideTo(BackgroundOffset));
                    // Stickers placed in earlier runs are put on the page layer, locked, and given
                    // their saved spot as BaseLocation before sliding there.
                    for (int i = 1; i <= StickerCount; i++)
                    {
                        var sticker = _stickers[i - 1];
                        if (_savedPlacedStickers[i - 1])
                        {
                            var loc = sticker.Location.Subtract(PlacedStickersStart);
                            sticker.ZIndex = OnPageZ;
                            sticker.Disable();
                            _stickers[i - 1].Vars["BaseLocation"] = loc;
                            StateManager.WaitFor(sticker.SlideTo(loc));
                        }
                    }
                    // Reset so a drop before any move counts as off the background.
                    _onStickerBg = false;
                    SlideStickersAndSheet();
                    break;
                case 3:
                    EnableUserInput();
                    TimeOutManager.Stop();
                    // Played as an instruction while the child can already grab a sticker.
                    AudioManager.PlayInstruction(_instruction15);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        #region Attribution 17
        /// <summary>
        /// Placement period: shows the nav bar, plays instruction19, and starts a timer that ends
        /// in ConclusionState unless Let's Go ends it sooner through OnLetsGoButton.
        /// </summary>
        [State(PlaceStickerState)]
        public virtual void State17() // Place Sticker State
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    NavBar.EnableButton(NavBarButton.LetsGo, false);
                    NavBar.LegacyShow(false, false);
                    AudioManager.PlayInstruction(_instruction19);
                    // Created before Start is called in the next interaction; OnLetsGoButton stops
                    // it if the child presses Let's Go.
                    _stickerArrangementTimer = InitializeActivityTimer(_stickerArrangeTime, (s, e) => StateManager.GoToState(ConclusionState), false);
                    break;
                case 1:
                    _stickerArrangementTimer.Start();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        #region Attribution 18
        /// <summary>
        /// Saves sticker state, plays the sticker reward, and then either leaves (Let's Go pressed)
        /// or shows the nav bar and waits for Let's Go.
        /// </summary>
        [State(ConclusionState)]
        public virtual void State18() // Conclusion State
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    _instruction17 = InitializeAudio("instruction17");
                    // Saving runs before any exit, including the Let's Go path routed here from
                    // OnLetsGoButton.
                    SaveStickerLocations();
                    break;
                case 1:
                    var playStickerReward = new AudioSequence(_stickerReward);
                    // If the child got here because the timer ran out, the prompt to press Let's
                    // Go is added and the nav bar is shown; otherwise the activity leaves right
                    // after the reward.
                    if (!_letsGoClicked)
                    {
                        playStickerReward.Audios.Add(_instruction17);
                        NavBar.LegacyShow(false, false);
                    }
                    StateManager.WaitFor(AudioManager.Play(playStickerReward));
                    break;
                case 2:
                    if (_letsGoClicked)
                        LetsGo();
                    else
                        EnableUserInput();
                        TimeOutManager.Stop();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        #region Audio Initialization

        /// <summary>
        /// Feedback audios for correct answer.
        /// </summary>
        protected virtual void InitializeRewardAudios()
        {
            // Creates reward1 to reward3, replacing the list made in Init.
            _rewards = Enumerable.Range(1, 3).Select(num => InitializeAudio("reward" + num)).ToList();
        }

        /// <summary>
        /// Initializes the instructions used while recording and playing back the word.
        /// </summary>
        protected virtual void InitializeRecordingInstructions()
        {
            // All recording prompts are created together the first time SayWordState runs.
            _instruction22 = InitializeAudio("instruction22");
            _instruction8 = InitializeAudio("instruction8");
            _instruction18 = InitializeAudio("instruction18");
            _instruction21 = InitializeAudio("instruction21");
            _instruction24 = InitializeAudio("instruction24");
        }

        /// <summary>
        /// Initializes instructions 9 and 10, played when the word is to be dragged into the sentence.
        /// </summary>
        protected virtual void InitializeInstruct9And10()
        {
            _instruction9 = InitializeAudio("instruction9");
            _instruction10 = InitializeAudio("instruction10");
        }

        /// <summary>
        /// Initializes instructions 13 and 14 for the review of the word cards.
        /// </summary>
        protected virtual void InitializeInstruct13And14()
        {
            _instruction13 = InitializeAudio("instruction13");
            _instruction14 = InitializeAudio("instruction14");
        }

        /// <summary>
        /// Initializes instruction 4, played in the review after an incorrect answer.
        /// </summary>
        protected virtual void InitializeInstruct4()
        {
            _instruction4 = InitializeAudio("instruction4");
        }

        /// <summary>
        /// Initializes instructions 15, 16 and 19 for the sticker sheet.
        /// </summary>
        protected virtual void InitializeInstruct15And16And19()
        {
            _instruction15 = InitializeAudio("instruction15");
            _instruction16 = InitializeAudio("instruction16");
            _instruction19 = InitializeAudio("instruction19");
        }

        /// <summary>
        /// Instruction 5.
        /// </summary>
        protected virtual void InitializeInstruct5()
        {
            _instruction5 = InitializeAudio("instruction5");
        }

        /// <summary>
        /// 1 is wordModel, 2 is instruction.
        /// </summary>
        protected virtual void InitializeInstruct1And2()
        {
            // Created once in WordModelingState case 0 and reused for every word.
            _instruction1 = InitializeAudio("instruction1");
            _instruction2 = InitializeAudio("instruction2");
        }

        #endregion

        #region Miscellaneous Methods
        /// <summary>
        /// Hook to wait after the sentence audio before the word is highlighted; does nothing by default.
        /// </summary>
        protected virtual void WaitForAMoment()
        {
        }

        /// <summary>
        /// Sets the font size of a word.
        /// </summary>
        /// <param name="text">Text to set font size for.</param>
        protected virtual void SetFontSize(IText text)
        {
            // The same size is used for the card word and for each review word.
            text.FontSize = WordFontSize;
        }

        /// <summary>
        /// Chooses a sticker reward clip by name: "sticker" followed by the number from
        /// RandomFactory.
        /// </summary>
        protected virtual void InitializeStickerRewardAudios()
        {
            string initialVar = "sticker";
            // picks one of three sticker reward audios at random
            initialVar += RandomFactory.Next(1, 4);
            _stickerReward = InitializeAudio(initialVar);
        }

        /// <summary>
        /// Picks one of the reward clips and makes the current interaction wait for it.
        /// </summary>
        protected virtual void PlayRandomRewardAudio()
        {
            StateManager.WaitFor(AudioManager.Play(_rewards[RandomFactory.Next(0, 3)]));
        }

        /// <summary>
        /// Plays the reminder to record the word.
        /// </summary>
        protected virtual void PlayRecordAudio()
        {
            // The record prompt names the word between instruction8 and instruction18;
            // instruction8 starting makes the record button flash.
            AudioSequence recordAudios = new AudioSequence(_instruction8, _words[_wordNum - 1], _instruction18);
            AudioManager.PlayInstruction(recordAudios);
        }

        /// <summary>
        /// Initializes instructions 11 and 23 once.
        /// </summary>
        protected virtual void InitializeAudios11And23()
        {
            // Both are created together, so checking only one is enough.
            if (_instruction11 == null)
            {
                _instruction11 = InitializeAudio("instruction11");
                _instruction23 = InitializeAudio("instruction23");
            }
        }

        /// <summary>
        /// Plays instruction 11 for every word after the first.
        /// </summary>
        protected virtual void PlayInstruction11()
        {
            // Word 1 gets its introduction from the intro instead, so this plays only from the
            // second word on.
            if (_wordNum > 1)
            {
                StateManager.WaitFor(AudioManager.Play(_instruction11));
            }
        }

        /// <summary>
        /// Waits for the letters to move onto the stickies.
        /// </summary>
        protected virtual void WaitForStickiesToMove()
        {
            // The interaction waits until every letter has reached its sticky.
            StateManager.WaitFor(MoveLettersToStickies());
        }

        /// <summary>
        /// For each letter index, attaches letter i to sticky i, records the sticky's and box's
        /// letters, resets counters and placed flags, shows the box and gray guide, and subscribes
        /// the sticky's drag handlers. Stickies and boxes must be the same length.
        /// </summary>
        protected virtual void EnableStickies()
        {
            var wordList = new List<IText>();
            for (int i = 0; i < _stickyNotes.Count; i++)
            {
                IGraphic box = _dottedBoxes[i];
                IGraphic sticky = _stickyNotes[i];
                // After reparenting, the letter's location is its offset inside the sticky, so it
                // moves with the sticky when dragged.
                _wordToSpell[i].ChangeParentTo(_stickyNotes[i], false);
                _wordToSpell[i].Location = GetLetterOffset(_wordToSpell[i]);

                wordList.Add(_wordToSpell[i]);

                _stickyIncorrect[sticky] = 0;
                // The sticky holds the shuffled letter text while the box holds _currWord[i]; a
                // drop counts as correct when the two chars match, so either of two repeated
                // letters can fill either matching box.
                _spriteLetter[sticky] = _wordToSpell[i].GetText()[0];
                _stickyPlaced[sticky] = false;

                // Uses Add rather than the indexer, so the box must be new. SetUpBoxes creates
                // fresh boxes for each word, and that keeps the keys unique.
                _spriteLetter.Add(box, _currWord[i]);
                _boxCovered.Add(box, false);

                box.Visible = true;
                box.Enable();
                _grayLetters[i].Visible = true;

                _stickyNotes[i].Enable();
                _stickyNotes[i].PressBegan += StickyNoteGrabbed;
                _stickyNotes[i].PressEnded += StickyNoteDropped;
                _stickyNotes[i].PressMoved += StickyNotePressMoved;
            }
        }

        /// <summary>
        /// Method to name recording to play later.
        /// </summary>
        protected virtual void SetRecordingName()
        {
            // Recordings are named after the word with an "MSW_" prefix; two words with the same
            // text share a name.
            _recordingWordName = "MSW_" + _currWord;
        }

        /// <summary>
        /// Slides the sheet to its biome position and every sticker not yet placed to its spot on
        /// the sheet; positions come from the data provider by biome and 1-based sticker number.
        /// </summary>
        protected virtual void SlideStickersAndSheet()
        {
            StateManager.WaitFor(_stickersheet.SlideTo(_dataProvider.GetLocationForStickerSheet(_savedBiome)));
            for (int i = 1; i <= StickerCount; i++)
            {
                var sticker = _stickers[i - 1];
                if (!_savedPlacedStickers[i - 1])
                {
                    StateManager.WaitFor(sticker.SlideTo(_dataProvider.GetLocationForSticker(_savedBiome, i)));
                }
            }
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Shrinks the current page image to 55 percent before it is taped and tilted.
        /// </summary>
        protected virtual void ResizePage()
        {
            _pages[_wordNum - 1].Resize(.55);
        }

        /// <summary>
        /// Hook for subclasses; returning true drops the translated word audios everywhere.
        /// </summary>
        protected virtual bool IsSpanishProduct()
        {
            return false;
        }

        /// <summary>
        /// Reads the same sentence twice: once filled in and once with the blank that is shown and
        /// dropped into.
        /// </summary>
        protected virtual void FindSentence()
        {
            _sentence = _dataProvider.GetSentence(_wordNum, false);
            _sentenceWBlank = _dataProvider.GetSentence(_wordNum, true);
        }

        /// <summary>
        /// Returns the text of the blank for this word, which becomes the flash target during the
        /// drag.
        /// </summary>
        protected virtual string FindWordBlank()
        {
            return _dataProvider.GetWordBlank(_dataProvider.GetSightWord(_wordNum));
        }

        protected virtual void FindNumWordsInDataset()
        {
            _numOfWordsInDataset = _dataProvider.GetNumWords();
        }

        /// <summary>
        /// The word number is 1-based here, matching the increment in WordModelingState case 3.
        /// </summary>
        protected virtual void GetCurrentWord()
        {
            _currWord = _dataProvider.GetSightWord(_wordNum);
        }

        protected virtual void InitializeCards()
        {
            // One card per dataset word, up to five colour names. A dataset with more than five
            // words would leave _cards shorter than the indexes used.
            _cards = _cardNames.Take(_dataProvider.GetNumWords()).Select(card => InitializeGraphic(card)).ToList();
        }

        /// <summary>
        /// Disables each sticker and stores its location in order, resets the sheet if all are
        /// placed, then writes locations, placed flags and biome to saved data in one call.
        /// </summary>
        protected virtual void SaveStickerLocations()
        {
            var stickerLocs = new List<Point>();
            for (int i = 1; i <= StickerCount; i++)
            {
                var sticker = _stickers[i - 1];
                sticker.Disable();
                stickerLocs.Add(sticker.Location);
            }
            // When every sticker is placed, the sheet is reset: an empty location list, all six
            // unplaced, and the next biome, wrapping from Space back to City. This assumes Space
            // is the last enum value and the biome values are consecutive.
            if (_savedPlacedStickers.All(placed => placed))
            {
                // The capacity argument only reserves space, so this list is empty and serializes
                // to "".
                stickerLocs = new List<Point>(StickerCount);
                _savedPlacedStickers = new List<bool> { false, false, false, false, false, false };
                if (_savedBiome == Biome.Space)
                {
                    _savedBiome = Biome.City;
                }
                else
                {
                    _savedBiome += 1;
                }
            }
            // For example, two stored points (10,20) and (30,40) are saved as "10,20/30,40", and
            // the flags as "True/False/...".
            SetSavedData(new Dictionary<string, string>
            {
                { QueryStickerLocs, SerializeStickerLocs(stickerLocs) },
                { QueryPlacedStickers, SerializeActiveStickers(_savedPlacedStickers) },
                { QueryCurrentBiome, SerializeCurrentBiome(_savedBiome) }
            });
        }

        #region Clone Text

        /// <summary>
        /// Clones a UI.Text item across parent sprites.
        /// </summary>
        /// <param name="text">Text to be cloned.</param>
        /// <returns>Cloned text item, properly parented.</returns>
        private IText CloneText(IText text)
        {
            // The clone copies text, font size, wrapping and parent, then alignment, location,
            // visibility and Z.
            var clonedText = InitializeText(text.GetText(), text.FontSize, text.WordWrap, text.ParentSprite, 0, 0, 0);
            clonedText.TextAlignment = text.TextAlignment;
            clonedText.Location = text.Location;
            clonedText.Visible = text.Visible;
            clonedText.ZIndex = text.ZIndex;
            return clonedText;
        }

        #endregion

        #region GetMethods

        protected Point GetLetterOffset(IText letter)
        {
            // Centres a letter horizontally around x = 35 in a 70-wide sticky or box, 15 px down.
            // For example, a 20-wide letter sits at (25, 15).
            return new Point(35 - letter.Width / 2, 15);
        }

        /// <summary>
        /// Disposes this word's stickies and boxes once the word is finished.
        /// </summary>
        private void CleanupStickiesAndBoxes()
        {
            IGraphic t;
            foreach (var sticky in _stickyNotes)
            {
                t = sticky;
                t.Dispose();
            }

            foreach (var box in _dottedBoxes)
            {
                t = box;
                t.Dispose();
            }
        }

        /// <summary>
        /// Creates one sticky per letter at distinct shuffled spots with random colours; the
        /// stickies start hidden until the letters move onto them.
        /// </summary>
        private void SetUpRandomStickies()
        {
            _stickyNotes = new List<IGraphic>();
            List<int> indexes = new List<int>();
            int numStickyNotes = _currWord.Length;
            List<int> tempNumbers = new List<int>();
            for (int i = 0; i < StickyLocs.Length; i++) tempNumbers.Add(i);
            tempNumbers.Shuffle(RandomFactory);
            // fixed sticky positions for 'hits' in dataset 8
            if (DataSet == 8 && _currWord == "hits")
            {
                // This list replaces the shuffle, so it must hold at least as many indexes as the
                // word has letters; four entries match the four letters of "hits".
                tempNumbers = new List<int> { 0, 3, 7, 6 };
            }
            // Takes the first numStickyNotes shuffled slots, so no two stickies share a location.
            // A word longer than StickyLocs.Length (9) would run past the list.
            for (int i = 0; i < numStickyNotes; i++) indexes.Add(tempNumbers[i]);

            foreach (int i in indexes)
            {
                // Each sticky's colour is drawn independently, so neighbouring stickies may share
                // a colour.
                int randomColor = RandomFactory.Next(0, _stickyNames.Length);

                IGraphic newStickyNote = InitializeGraphic(_stickyNames[randomColor]);
                newStickyNote.Location = StickyLocs[i];
                newStickyNote.ZIndex = OverPageZ;
                newStickyNote.Visible = false;
                _stickyNotes.Add(newStickyNote);
            }
        }

        /// <summary>
        /// Creates one hidden box per letter from the centre-out slots, shifted for even lengths,
        /// then sorts them left to right.
        /// </summary>
        private void SetUpBoxes()
        {
            _dottedBoxes = new List<IGraphic>();
            var numDottedBoxes = _currWord.Length;
            var offset = 0;
            // BoxLocs fans out from the centre (370, then 310 and 430, then 250 and 490...). An
            // even letter count leaves the row one side heavy, so it is shifted 30, half a box
            // step. For example, 4 letters give 340, 400, 280 and 460 before sorting.
            if (_currWord.Length % 2 == 0)
                offset = 30;
            for (int i = 0; i < numDottedBoxes; i++)
            {
                IGraphic newBox = InitializeGraphic("dotted_box");
                newBox.Visible = false;
                newBox.Location = BoxLocs[i].Add(new Point(offset, 0));
                newBox.ZIndex = OnPageZ;
                _dottedBoxes.Add(newBox);
            }
            // Sorting left to right lets box i line up with letter i of _currWord, as used in
            // EnableStickies and in the gray letter placement.
            _dottedBoxes.Sort(CompareBoxesByXLoc);
        }

        /// <summary>
        /// Collects one slide per letter so the caller can wait for all of them; letter i goes to
        /// sticky i at its centred offset.
        /// </summary>
        private WaitEvent[] MoveLettersToStickies()
        {
            List<WaitEvent> allEvents = new List<WaitEvent>();
            for (int i = 0; i < _stickyNotes.Count; i++)
            {
                int finI = i;
                allEvents.Add(_wordToSpell[finI].SlideTo(_stickyNotes[finI].Location.Add(GetLetterOffset(_wordToSpell[finI]))));
            }

            return allEvents.ToArray();
        }

        /// <summary>
        /// True when x never decreases along the list, so equal x counts as in order and an empty
        /// or one-item list is always in order.
        /// </summary>
        protected static bool StickiesInOrder(List<IGraphic> stickyNotes)
        {
            var tempX = -1d;
            foreach (var note in stickyNotes)
            {
                if (note.Location.X < tempX)
                    return false;
                tempX = note.Location.X;
            }
            return true;
        }

        /// <summary>
        /// Orders boxes by x only; two boxes with the same x compare as equal.
        /// </summary>
        private static int CompareBoxesByXLoc(IGraphic a, IGraphic b)
        {
            if (a.Location.X > b.Location.X)
                return 1;
            else if (a.Location.X < b.Location.X)
                return -1;
            else
                return 0;
        }

        /// <summary>
        /// Writes "x,y" per point joined by '/', with no trailing separator; an empty list gives
        /// "".
        /// </summary>
        protected string SerializeStickerLocs(List<Point> points)
        {
            if (!points.Any()) return "";
            string query = "";
            for (int i = 0; i < points.Count() - 1; i++)
            {
                query += points[i].X + "," + points[i].Y + "/";
            }
            query += points[points.Count() - 1].X + "," + points[points.Count() - 1].Y;

            return query;
        }

        /// <summary>
        /// Joins bool.ToString values with '/', so [true, false] becomes "True/False"; an empty
        /// list gives "".
        /// </summary>
        protected string SerializeActiveStickers(List<bool> placed)
        {
            if (!placed.Any()) return "";
            string query = "";
            for (int i = 0; i < placed.Count() - 1; i++)
            {
                query += placed[i] + "/";
            }
            query += placed[placed.Count() - 1];

            return query;
        }

        /// <summary>
        /// Stored as the enum name, which GetCurrentBiome parses back with Enum.Parse.
        /// </summary>
        public string SerializeCurrentBiome(Biome biome)
        {
            return biome.ToString();
        }

        /// <summary>
        /// Returns an empty list when no value is saved, and the parsed points in saved order
        /// otherwise; the q parameter is not read.
        /// </summary>
        public virtual List<Point> GetStickerLocs(string q = null)
        {
            var locs = new List<Point>();
            var locsString = GetActivitySpecific(QueryStickerLocs);
            if (locsString != null)
            {
                var parsePoints = locsString.Split(new[] { '/' });
                // The stored form is "x,y/x,y/...", written by SerializeStickerLocs; empty
                // segments are skipped, so "" gives an empty list.
                locs.AddRange(parsePoints.Where(s => !string.IsNullOrEmpty(s)).Select(s => s.Split(new[] { ',' })).Select(p => new Point(Convert.ToDouble(p[0]), Convert.ToDouble(p[1]))));
            }
            return locs;
        }

        /// <summary>
        /// Reads the '/' separated flags that SerializeActiveStickers wrote; Convert.ToBoolean
        /// accepts the "True"/"False" form.
        /// </summary>
        public virtual List<bool> GetPlacedStickers(string q = null)
        {
            var placedList = new List<bool>();
            var placedString = GetActivitySpecific(QueryPlacedStickers);
            if (placedString != null)
            {
                // This assert checks the raw saved string and runs only in debug builds.
                Debug.Assert(placedString.ToLower().Contains("false"), "Sheet must contain at least one unplaced sticker.");
                var parsePlaced = placedString.Split(new[] { '/' });
                placedList.AddRange(parsePlaced.Where(s => !string.IsNullOrEmpty(s)).Select(s => Convert.ToBoolean(s)));
            }
            // Any saved list that is not exactly six entries, or is all placed, is replaced with
            // six unplaced flags, so _savedPlacedStickers always has StickerCount entries.
            if (placedList.Count != StickerCount || placedList.TrueForAll(p => p))
            {
                placedList.Clear();
                for (int i = 0; i < StickerCount; i++)
                    placedList.Add(false);
            }
            return placedList;
        }

        /// <summary>
        /// Returns City when nothing is saved; the q parameter is not read.
        /// </summary>
        public virtual Biome GetCurrentBiome(string q = null)
        {
            var savedBiomeString = GetActivitySpecific(QueryCurrentBiome);
            var savedBiome = Biome.City;
            if (savedBiomeString != null)
            {
                // With no saved value the biome defaults to City; an unrecognized saved name makes
                // Enum.Parse throw.
                savedBiome = (Biome)Enum.Parse(typeof(Biome), savedBiomeString);
            }
            return savedBiome;
        }
        #endregion
        #region Timers
        /// <summary>
        /// Flashing is driven by the timer's ticks, each toggling the current _flashText.
        /// </summary>
        protected void StartFlashingWord()
        {
            _flashTimer.Start();
        }

        /// <summary>
        /// Only stops the timer (the activity disposes it), so StartFlashingWord starts it again.
        /// </summary>
        protected void StopFlashingWord()
        {
            _flashTimer.Stop();
            _blankSentence.Unhighlight();
        }
        #endregion
        #region String manager for sentence

        /// <summary>
        /// Uppercases the first letter and each first letter after '.' or '!'; for example "the cat
        /// sat. it ran" becomes "The cat sat. It ran".
        /// </summary>
        protected static string CapitalizeSentence(string sentence)
        {
            // A null sentence throws; an empty sentence is returned unchanged.
            if (sentence == null) throw new ArgumentNullException();
            if (sentence == "") return sentence;
            bool firstLetter = true;
            var capitalizedSentence = string.Empty;
            foreach (var c in sentence)
            {
                if (firstLetter && char.IsLetter(c))
                {
                    capitalizedSentence += char.ToUpper(c);
                    firstLetter = false;
                }
                else
                {
                    capitalizedSentence += c;
                }
                // Both '.' and '!' re-arm capitalization, so the next letter after either is
                // uppercased; '?' is not treated as a sentence end.
                if (c == '.' || c == '!')
                    firstLetter = true;
            }
            return capitalizedSentence;
        }
        #endregion

        #region Collision

        /// <summary>
        /// Slides the sprite back to its stored BaseLocation in 500 ms; the sprite must have that
        /// Var set, or the cast fails.
        /// </summary>
        private WaitEvent SlideHome(ISprite s)
        {
            return s.SlideTo((Point)s.Vars["BaseLocation"], 500);
        }

        /// <summary>
        /// Builds a rectangle around every underscore in the text, padded on all sides, and on a
        /// hit replaces the text with the filled sentence. For example, one blank at (300, 500)
        /// with a 14 by 30 underscore gives padding 35 and a rectangle from (265, 465), 84 wide and
        /// 100 tall.
        /// </summary>
        private bool SubInDroppedText(IText textWithBlank, Point dropLocation)
        {
            string t = textWithBlank.GetText();
            var blankLocations = new List<Point>();
            int tempInt;
            Point tempP;
            for (tempInt = 0; tempInt < t.Length; tempInt++)
            {
                if (t[tempInt] == '_')
                {
                    tempP = textWithBlank.ConvertPositionToLocation(tempInt);
                    blankLocations.Add(textWithBlank.Location + tempP);
                }
            }

            // An underscore at the sentence's font size is measured so the rectangle covers the
            // full width and height of the last blank.
            var tempText = InitializeText("_", textWithBlank.FontSize);
            // The hit area around the blanks is padded by 40 px, minus 5 px per blank and capped
            // at 20 px off. For example, 1 blank gives 35 px, 3 blanks give 25 px and 4 or more
            // give 20 px.
            var extraSpace = 40 - (blankLocations.Count < 4 ? blankLocations.Count * 5 : 20);
            // Min and Max throw if the text has no underscore, so the sentence must contain at
            // least one blank.
            var minX = blankLocations.Min(p => p.X) - extraSpace;
            var minY = blankLocations.Min(p => p.Y) - extraSpace;
            var width = (blankLocations.Max(p => p.X) + tempText.Width) + extraSpace - minX;
            var height = (blankLocations.Max(p => p.Y) + tempText.Height) + extraSpace - minY;
            var blankRange = new Rect(minX, minY, width, height);
            if (blankRange.Contains(dropLocation))
            {
                // On a hit, the blank sentence is swapped for the filled sentence that was stored
                // in Vars when the sentence was created.
                textWithBlank.SetText((string)textWithBlank.Vars["FilledSentence"]);
                return true;
            }
            return false;
        }
        #endregion

        #region Overwritten abstract methods

        /// <summary>
        /// Outside sticker placement Let's Go leaves straight away.
        /// </summary>
        public override void OnLetsGoButton()
        {
            // During sticker placement the button is recorded and routed through the conclusion,
            // so the sticker locations are saved before leaving.
            if (StateManager.State == PlaceStickerState)
            {
                _letsGoClicked = true;
                _stickerArrangementTimer.Stop();
                StateManager.GoToState(ConclusionState);
            }
            else
            {
                LetsGo();
            }
        }
        #endregion

        #endregion

        #region Event Handling

        #region Word Placement Handlers

        /// <summary>
        /// After the slide, the word is snapped to its list slot and the handler is unhooked so
        /// later moves of the same text do not trigger it.
        /// </summary>
        private void OnWordMoveCompleted(object s, EventArgs e)
        {
            var sprite = s as IText;
            if (sprite == null) return;
            sprite.Location = MyWordLocs[_wordNum - 1];
            sprite.MoveCompleted -= OnWordMoveCompleted;
        }

        /// <summary>
        /// Fired when the word finishes sliding onto the sentence card.
        /// </summary>
        private void OnTargetWordMoveCompleted(object s, EventArgs e)
        {
            var sprite = s as IText;
            if (sprite == null) return;
            // Snaps the word onto the card and records that spot as its return location before
            // dragging is enabled in case 3.
            sprite.Location = CardSentenceLoc + CardTextOffset;
            sprite.Vars["BaseLocation"] = _targetWord.Location;
            sprite.MoveCompleted -= OnTargetWordMoveCompleted;
        }

        #endregion

        #region Timer Handlers

        /// <summary>
        /// Toggles the first occurrence of _flashText: highlighted on one tick, unhighlighted on
        /// the next.
        /// </summary>
        private void FlashHighlightSelection(object sender, ActivityTimerEventArgs e)
        {
            if (_blankSentence.IsTextHighlighted(_flashText, 1))
            {
                _blankSentence.Unhighlight();
            }
            else
            {
                _blankSentence.HighlightText(_flashText, 1, false);
            }
        }

        #endregion

        #region Box Component Handlers

        /// <summary>
        /// A covered box is never selected, so a second sticky dropped on it slides home.
        /// </summary>
        private void BoxMouseEnter(object sender)
        {
            var t = sender as IGraphic;
            if (t == null) return;
            if (!_boxCovered[t])
            {
                _selectedGraphic = t;
            }
        }

        /// <summary>
        /// Clears the selection, so a drop with no box under the pointer sends the sticky home.
        /// </summary>
        private void BoxMouseLeave()
        {
            _selectedGraphic = null;
        }

        #endregion

        #region Record/Stop Button Handlers

        /// <summary>
        /// Stops all audio, including the record prompt, before recording starts.
        /// </summary>
        private void RecordBtnPressed(object sender, PressEventArgs e)
        {
            AudioManager.InterruptAllAudio();
            StateManager.GoToState(RecordingState);
        }

        /// <summary>
        /// The timer is stopped and disposed so it cannot fire PlaybackState a second time.
        /// </summary>
        private void StopBtnPressed(object sender, PressEventArgs e)
        {
            _recordingTimer.Stop();
            _recordingTimer.Dispose();
            StateManager.GoToState(PlaybackState);
        }

        #endregion

        #region Audio Handlers

        /// <summary>
        /// Starts visual cues tied to specific audios by name: the record button, the flashing
        /// blank or word, the notebook, and the Let's Go button; the base handler runs after.
        /// </summary>
        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            var name = e.Audio.AudioName;
            switch (name)
            {
                case "instruction8":
                    _recordNormal.StartFlashing();
                    break;
                case "instruction10":
                    StartFlashingWord();
                    break;
                case "instruction14":
                    _notebookOpen.StartFlashing();
                    break;
                case "instruction21":
                    _recordNormal.StopFlashing();
                    break;
                case "instruction17":
                case "instruction19":
                    NavBar.StartFlashing(NavBarButton.LetsGo);
                    break;
                default:
                    // Any audio whose name contains "word" (for example "word3") flashes the
                    // current letters or review word while it plays.
                    if (name.Contains("word"))
                    {
                        switch (StateManager.State)
                        {
                            case FinishWordState:
                            case SayWordState:
                                for (int i = 0; i < _currWord.Length; i++)
                                    _grayLetters[i].StartFlashing();
                                break;
                            case CorrectReviewState:
                                _myWords[_wordNum - 1].StartFlashing();
                                break;
                        }
                    }

                    break;
            }

            base.AudioManager_AudioStarted(sender, e);
        }

        /// <summary>
        /// Stops the same cues when their audios end, then calls the base handler.
        /// </summary>
        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            var name = e.Audio.AudioName;
            switch (name)
            {
                case "instruction8":
                    _recordNormal.StopFlashing();
                    break;
                case "instruction10":
                    // Only stops flashing in SentenceState; once the word is placed, MyWordsState
                    // manages the flashing itself.
                    if (StateManager.State == SentenceState)
                        StopFlashingWord();
                    break;
                case "instruction14":
                    _notebookOpen.StopFlashing();
                    break;
                case "instruction17":
                case "instruction19":
                    NavBar.StopFlashing(NavBarButton.LetsGo);
                    break;
                default:
                    if (name.Contains("word"))
                    {
                        switch (StateManager.State)
                        {
                            case FinishWordState:
                            case SayWordState:
                                for (int i = 0; i < _currWord.Length; i++)
                                    _grayLetters[i].StopFlashing();
                                break;
                            case CorrectReviewState:
                                _myWords[_wordNum - 1].StopFlashing();
                                break;
                        }
                    }
                    break;
            }
            base.AudioManager_AudioStopped(sender, e);
        }
        /// <summary>
        /// Clears the old highlight, finds the spoken cue text in the sentence from the last hit
        /// onward, and highlights the matching occurrence of that word.
        /// </summary>
        public virtual void AudioManagerCuePointReached(object sender, CuePointReachedEventArgs e)
        {
            _blankSentence.Unhighlight();
            var text = e.Text.ToLower();
            var sentence = _blankSentence.GetText().ToLower();
            // Searches from the previous hit onward, so repeated cue words move forward through
            // the sentence instead of matching the first occurrence again.
            var index = sentence.IndexOf(text, _highlightIndex, StringComparison.Ordinal);
            // When the text is not found, _highlightIndex keeps its old value.
            if (index >= 0)
                _highlightIndex = index;

            // Counts how many times each cue word has been spoken and highlights that occurrence.
            // For example, the second "the" highlights occurrence 2. _wordIndex is rebuilt for
            // each word in WordModelingState case 3.
            if (_wordIndex.ContainsKey(text))
            {
                _wordIndex[text]++;
            }
            else
            {
                _wordIndex.Add(text, 1);
            }
            _blankSentence.HighlightText(text, _wordIndex[text]);
        }
        #endregion

        #region Sticker Note Handlers

        /// <summary>
        /// Runs on every pointer move of a dragged sticky and keeps _selectedGraphic pointing at
        /// the uncovered box under it, if any.
        /// </summary>
        protected void StickyNotePressMoved(object sender, PressEventArgs e)
        {
            IGraphic box = null;
            var underPoint = e.SpritesUnderPoint;
            foreach (var s in underPoint.AllSprites)
            {
                // Keeps the last dotted box found under the pointer. If none is found, the
                // selection is cleared and a drop sends the sticky home.
                var g = s as IGraphic;
                if (g != null && _dottedBoxes.Contains(g))
                    box = g;
            }

            if (box == null)
                BoxMouseLeave();
            else
                BoxMouseEnter(box);
        }

        /// <summary>
        /// Remembered so ForcedPlacementState knows which sticky to flash and point from.
        /// </summary>
        protected void StickyNoteGrabbed(object sender, PressEventArgs e)
        {
            _grabbedSticky = sender as IGraphic;
        }

        /// <summary>
        /// Judges a sticky drop: no box sends it home, a matching box covers it and counts a
        /// correct drop, and a wrong box sends it home and counts a miss for that sticky.
        /// </summary>
        protected void StickyNoteDropped(object sender, PressEventArgs e)
        {
            var sprite = sender as IGraphic;
            if (sprite == null) return;
            if (_selectedGraphic == null)
            {
                SlideHome(sprite);
            }
            else
            {
                if (_spriteLetter[sprite] == _spriteLetter[_selectedGraphic])
                {
                    // The sticky slides onto the box in 250 ms, and the box and sticky are marked
                    // so neither can be used again for this word.
                    sprite.SlideTo(_selectedGraphic.Location, 250);
                    _boxCovered[_selectedGraphic] = true;
                    _stickyPlaced[sprite] = true;
                    sprite.Disable();
                    StateManager.GoToState(CorrectPlacementState);
                }
                else
                {
                    // Kept so ForcedPlacementState can wait for the sticky to finish sliding home
                    // before it places the arrow at the sticky's location.
                    _slideWait = SlideHome(sprite);
                    // The sticky's wrong-drop counter is bumped before the compare. The first miss
                    // replays the incorrect state and the second goes to ForcedPlacementState,
                    // where the arrow points at the right box.
                    if (++_stickyIncorrect[sprite] < 2)
                        StateManager.GoToState(IncorrectPlacementState);
                    else
                    {
                        StateManager.GoToState(ForcedPlacementState);
                    }
                }
            }

            // Cleared after every drop so a stale box from an earlier drag cannot be matched.
            // BoxMouseEnter sets it again only while the sticky is over an uncovered box.
            _selectedGraphic = null;
        }
        #endregion

        #region Sentence Components

        /// <summary>
        /// On a drop inside the blank area, the sentence is filled and capitalized, the word hidden
        /// and all audio stopped before MyWordsState; otherwise the word grows back and slides
        /// home.
        /// </summary>
        private void WordDropped(object sender, PressEventArgs e)
        {
            var word = sender as IText;
            if (word == null) return;
            if (SubInDroppedText(_blankSentence, e.Point))
            {
                // Capitalizes after the substitution, so a sight word dropped at the start of the
                // sentence gets its first letter uppercased.
                _blankSentence.SetText(CapitalizeSentence(_blankSentence.GetText()));
                word.Visible = false;
                word.Location = e.Point;
                AudioManager.InterruptAllAudio();
                StateManager.GoToState(MyWordsState);
            }
            else
            {
                // The word was shrunk when grabbed, so a miss restores the card size before
                // sliding back.
                word.FontSize = WordFontSize;
                SlideHome(word);
            }
        }

        /// <summary>
        /// The dragged word takes the sentence's font size so it looks as it will once in the
        /// blank.
        /// </summary>
        private void WordGrabbed(object sender, PressEventArgs e)
        {
            var word = sender as IText;
            if (word != null) word.FontSize = _blankSentence.FontSize;
        }

        /// <summary>
        /// Keeps the word centred on the pointer while it is dragged.
        /// </summary>
        private void WordMoved(object sender, PressEventArgs e)
        {
            var sprite = sender as IText;
            sprite.Location = e.Point - new Point(sprite.Width / 2, sprite.Height / 2);
        }

        #endregion

        #region Cards Components

        /// <summary>
        /// A card dropped on the notebook's top area is checked against the asked word number; a
        /// right card goes to CorrectReviewState, a wrong one slides home and goes to
        /// IncorrectReviewState, and a drop elsewhere only slides home.
        /// </summary>
        private void NoteCardDropped(object sender, PressEventArgs e)
        {
            var sprite = sender as IGraphic;
            if (sprite == null) return;
            _selectedGraphic = sprite;
            if (_selectedGraphic.IsCollidingWith(_notebookOpen2))
            {
                if (_cardWordNum[_selectedGraphic] == _wordNum)
                {
                    // The drop handler is removed so the matched card no longer reacts to drops.
                    sprite.PressEnded -= NoteCardDropped;
                    StateManager.GoToState(CorrectReviewState);
                }
                else
                {
                    SlideHome(sprite);
                    StateManager.GoToState(IncorrectReviewState);
                }
            }
            else
            {
                SlideHome(sprite);
            }
        }
        #endregion

        #region Sticker Sheet Components

        /// <summary>
        /// On a grab from the sheet the sheet and the other unplaced stickers slide offscreen,
        /// leaving only the grabbed sticker to place.
        /// </summary>
        private void StickerGrabbed(object sender, PressEventArgs e)
        {
            var sprite = sender as IGraphic;
            if (sprite == null) return;
            sprite.Vars["IsDragging"] = true;
            // Sets the return spot to the centre of the sticker background, so a sticker dropped
            // off the background goes there instead of back to the sheet.
            sprite.Vars["BaseLocation"] = StickerBgCenter - new Point(sprite.Width / 2, sprite.Height / 2);
            // The sheet slide is not waited on, since this runs inside an input handler.
            _stickersheet.SlideTo(StickersheetStart);
            for (int i = 1; i <= StickerCount; i++)
            {
                IGraphic other = _stickers[i - 1];
                if (!_savedPlacedStickers[i - 1])
                {
                    if (other == sprite)
                    {
                        // A sticker counts as placed as soon as it is grabbed from the sheet, and
                        // the remaining unplaced stickers slide off with the sheet.
                        _savedPlacedStickers[i - 1] = true;
                    }
                    else
                    {
                        other.SlideTo(StickersheetStart);
                    }
                }
            }
        }

        private void FirstStickerDropped(object sender, PressEventArgs e)
        {
            // Runs only after the first drop: it unhooks itself and StickerGrabbed from every
            // sticker and starts the timed placement state.
            for (int i = 0; i < StickerCount; i++)
            {
                IGraphic other = _stickers[i];
                other.Enable();
                _stickers[i].PressEnded -= FirstStickerDropped;
                _stickers[i].PressBegan -= StickerGrabbed;
            }
            AudioManager.InterruptAllAudio();
            StateManager.GoToState(PlaceStickerState);
        }

        /// <summary>
        /// Runs on every drop, after FirstStickerDropped on the first one; a drop on the background
        /// keeps the spot as the sticker's new home, and any other drop slides it back.
        /// </summary>
        private void StickerDropped(object sender, PressEventArgs e)
        {
            var sprite = sender as IGraphic;
            if (sprite == null) return;
            sprite.Vars["IsDragging"] = false;
            if (_onStickerBg)
            {
                sprite.Vars["BaseLocation"] = sprite.Location;
            }
            else
            {
                SlideHome(sprite);
            }
        }

        /// <summary>
        /// Updated on every move, so the last move before the drop decides where StickerDropped
        /// sends the sticker.
        /// </summary>
        protected virtual void StickerPressMoved(object sender, PressEventArgs e)
        {
            // Only the sprite directly under the dragged sticker counts, so a drop on top of
            // another sticker is treated as off the background.
            _onStickerBg = e.SpritesUnderPoint.NextSprite == _stickerBackground;
        }

        #endregion
        #endregion

        /// <summary>
        /// The sticker timer is created only in PlaceStickerState, hence the null check before
        /// disposing it.
        /// </summary>
        public override void Dispose()
        {
            if (_stickerArrangementTimer != null)
            {
                _stickerArrangementTimer.Dispose();
            }
            base.Dispose();
        }
    }
}
