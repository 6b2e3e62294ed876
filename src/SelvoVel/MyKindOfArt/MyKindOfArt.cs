/*
 * Runs a two-story reading activity followed by a Venn-diagram sorting task, as a chain of
 * numbered states driven by StateManager. Each [State] method switches on the current interaction
 * index, and press or audio handlers on sprites jump between states with GoToState. Each story
 * goes through glossary front-loading, then page reading with clickable bolded words that open a
 * glossary box. The page corner advances _storyNum, and after story 2 the learner drags six detail
 * buttons into the left, center or right Venn region. Shared fields such as _storyNum, _curPage,
 * _clickedGlossWord and _buttonPressed carry context between states and handlers.
 */
using System.Collections.Generic;
using System.Linq;
using SelvoVel.Extensions;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Manager;
using ValneRex.Primitives;
using ValneRex.Sprites;
using ValneRex.Static;

namespace SelvoVel.MyKindOfArt
{
    /// <summary>
    /// The class derives from Activity. It overrides Init, the move-on button and the audio start
    /// and stop hooks, and it declares one method per state constant below.
    /// </summary>
    [ActivityVisibility(ReleaseLevel.Live, ReleaseVisibility.Free)]
    [ProductFeature(Product.Lanvania)]
    public class MyKindOfArt : Activity
    {
        #region Constants

        /// <summary>
        /// State identifiers passed to [State] and GoToState. VennScreenState and
        /// VennPlacementScreenState are also used as plain numbers (10 and 11) for the ZIndex of
        /// the open book and the glossary texts, so renumbering them also changes that layering.
        /// </summary>
        protected const int IntroAnimationState = 1;
        protected const int IntroVideoState = 2;
        protected const int GlossaryFrontLoadState = 3;
        protected const int GlossaryUserInputState = 4;
        protected const int GlossaryDefinitionsState = 5;
        /// <summary>
        /// Reached from GlossaryDefinitions once every front-load glossary word has been clicked.
        /// It builds the page corner and shows page 1 of the current story.
        /// </summary>
        protected const int CompareContrastSkillsStartState = 6;
        protected const int ReadPageState = 7;
        protected const int PageUserInputState = 8;
        protected const int GlossaryWordBoxState = 9;
        protected const int VennScreenState = 10;
        protected const int VennPlacementScreenState = 11;
        protected const int VennPlacementUserInputState = 12;
        /// <summary>
        /// A Venn button's first miss goes to FirstIncorrectCommonState, which branches on DataSet
        /// to one of the next two states. Every later miss with the same button goes to
        /// SecondIncorrectState, because _incorrectPlacements keeps rising until a correct drop.
        /// </summary>
        protected const int FirstIncorrectCommonState = 13;
        protected const int FirstIncorrectDs1State = 14;
        protected const int FirstIncorrectDs25State = 15;
        protected const int SecondIncorrectState = 16;
        protected const int CorrectState = 17;
        protected const int FinishState = 18;

        #endregion

        #region Fields

        /// <summary>
        /// Wraps the base DynamicDataProvider. Init uses it to fetch the dataset's stories,
        /// glossary words and Venn details.
        /// </summary>
        private readonly MyKindOfArtDataProvider _dynamicDataProvider;
        /// <summary>
        /// Top-left position shared by the intro animation and the intro video.
        /// </summary>
        private readonly Point _letterBoxedVideoLocation = new Point(0, 75);

        /// <summary>
        /// Holds the page objects of both stories. Pages are indexed from 0, while _curPage counts
        /// from 1.
        /// </summary>
        private MyKindOfArt_Book _book;

        private MyKindOfArtDatasetData _dataSetData;

        /// <summary>
        /// Per-story page data. The page-corner handler reads Pages.Count for the current story to
        /// detect its last page.
        /// </summary>
        private List<MyKindOfArtData.StoryData> _coordinateData;

        /// <summary>
        /// Is 1 or 2 while reading. The page-corner handler raises it to 3 after the last page of
        /// story 2, which sends control to the Venn screen.
        /// </summary>
        private int _storyNum;
        /// <summary>
        /// Front-load glossary words not yet clicked. Each press decrements it, and when it reaches
        /// 0 GlossaryDefinitions moves on to reading instead of waiting for another word.
        /// </summary>
        private int _numActiveGlossWords;
        /// <summary>
        /// Index into the current story's glossary lists and data. It is set from the front-load
        /// word's position, or from a bolded word's position in the page's BoldWords list.
        /// </summary>
        private int _clickedGlossWord;

        /// <summary>
        /// Parallel lists rebuilt by InitGlossaryWords, where index i is glossary word i of the
        /// current story. _glossaryWordsTransAudio follows the same order but is filled only when
        /// the learner's L1 is not enUS.
        /// </summary>
        private List<IText> _glossaryWords;
        private List<IText> _glossaryWordsDef;

        private List<IAudio> _glossaryWordsAudio;
        private List<IAudio> _glossaryWordsDefAudio;
        private List<IAudio> _glossaryPOSAudio;
        private List<IAudio> _glossaryWordsTransAudio;

        /// <summary>
        /// Counts how often each cue text has occurred during the current definition audio, so the
        /// nth cue for a word highlights the nth occurrence of it.
        /// </summary>
        private Dictionary<string, int> _wordInstances;

        // Intro Variables
        private IVideo _introAnimation;
        private IAudio _introAudio;
        private IAudio _moveOn;
        private IAudio _readBold;

        // Intro Video Variables

        private IVideo _introVideo;
        private IGraphic _introVideoStill;

        // Glossary Frontload Instruction Variables
        private IAudio _newWords;
        private IAudio _clickAWord;

        // Book Variables

        private IAudio _article1;
        private IAudio _article2;
        private IGraphic _openBook;

        // State 5 Variables
        private int _curPage;
        private int _totalStoryPages;
        /// <summary>
        /// Created in DownloadState5Objects and played once the first page of a story is shown.
        /// </summary>
        private IAudio _letsRead;

        private IGraphic _pageCornerR;
        /// <summary>
        /// Invisible press boxes laid over the bolded words of the current page.
        /// BoldAndEnableGlossWords clears and refills it on each page turn.
        /// </summary>
        private List<ISprite> _boldedWords;

        // Glossary Box Objects
        private IGraphic _glossBox;
        private IGraphic _glossBoxClose;
        private IGraphic _transButton;
        private IText _glossaryBoxWord;
        private IText _glossaryBoxDefinition;
        private IText _glossaryBoxPartOfSpeech;

        // State 6 Variables
        private IAudio _clickhereAudio;

        // Venn Screen Variables
        private int _incorrectPlacements;
        /// <summary>
        /// _incorrectPlacements counts misses for the button now being placed and is reset after
        /// each correct drop. _buttonsPlaced counts correct drops; CorrectState finishes once it
        /// reaches the number of Venn buttons.
        /// </summary>
        private int _buttonsPlaced;

        /// <summary>
        /// Slot order for the six buttons. PlaceState7Objects shuffles it in place, so entry i
        /// names the button shown in tray slot i.
        /// </summary>
        private readonly List<int> _randVennButtonOrder = new List<int> { 0, 1, 2, 3, 4, 5 };

        /// <summary>
        /// Next drop position in each region. The matching drop method adds 78 to Y after each
        /// correct placement, so placed buttons stack downward.
        /// </summary>
        private Point _vennLeftButtonPos;
        private Point _vennCenterButtonPos;
        private Point _vennRightButtonPos;

        private IGraphic _vennBackground;
        private IGraphic _vennLeft;
        private IGraphic _vennCenter;
        private IGraphic _vennRight;
        private IGraphic _vennBack;

        private IGraphic _vennArrows;
        /// <summary>
        /// Region that SecondIncorrect flashes to show where the pressed button belongs.
        /// </summary>
        private IGraphic _correctVennRegion;

        private IGraphic _vennStoryPicLeft;
        private IGraphic _vennStoryPicLeft2;
        private IGraphic _vennStoryPicRight;
        private IGraphic _vennStoryPicRight2;

        // Audio Variables
        private List<IAudio> _congrats;
        /// <summary>
        /// _feedback and _buttonFeedback are filled only when DataSet is not 1. DataSet 1 misses
        /// use each button's own FeedBackAudio instead.
        /// </summary>
        private List<IAudio> _feedback;
        private List<IAudio> _buttonFeedback;
        private IAudio _sorry;
        private IAudio _instruct1;
        private IAudio _instruct2;
        private IAudio _instruct3;
        private IAudio _instruct4;
        private IAudio _instruct5;
        private IAudio _instruct6;
        private IAudio _instruct6b;
        private IAudio _instruct7;
        private IAudio _correctSfx;
        private IAudio _incorrectSfx;

        private List<VennButton> _vennButtons;
        /// <summary>
        /// Index of the last pressed Venn button. It is set in VennButtonGraphicOnPressBegan and
        /// reset to -1 when the Venn screen is built.
        /// </summary>
        private int _buttonPressed;
        /// <summary>
        /// Region that received the last wrong drop; GoToIncorrectState disables it.
        /// </summary>
        private IGraphic _clickedVennRegion;

        // Last State

        private IAudio _finalCongrats;
        private IAudio _letsgo;

        #endregion

        #region Constructor

        public MyKindOfArt(ActivityDependencies dependencies) : base(dependencies)
        {
            // Adapts the base DynamicDataProvider into the activity-specific provider used by
            // Init.
            _dynamicDataProvider = new MyKindOfArtDataProvider(DynamicDataProvider);
        }

        #endregion

        #region Override Properties

        /// <summary>
        /// Protected read-only accessors that hand derived classes the same glossary, page-corner
        /// and Venn objects this class works with.
        /// </summary>
        protected List<IText> test_glossaryWords
        {
            get { return _glossaryWords; }
        }

        protected List<IText> test_glossaryWordsDef
        {
            get { return _glossaryWordsDef; }
        }

        protected IGraphic test_pageCornerR
        {
            get { return _pageCornerR; }
        }

        protected IGraphic test_vennLeft
        {
            get { return _vennLeft; }
        }

        protected IGraphic test_vennCenter
        {
            get { return _vennCenter; }
        }

        protected IGraphic test_vennRight
        {
            get { return _vennRight; }
        }

        protected List<VennButton> test_vennButtons
        {
            get { return _vennButtons; }
        }

        protected Point test_vennLeftButtonPos
        {
            get { return _vennLeftButtonPos; }
        }

        protected Point test_vennCenterButtonPos
        {
            get { return _vennCenterButtonPos; }
        }

        protected Point test_vennRightButtonPos
        {
            get { return _vennRightButtonPos; }
        }

        protected IGraphic test_glossBox_close
        {
            get { return _glossBoxClose; }
        }

        protected List<ISprite> test_boldedWords
        {
            get { return _boldedWords; }
        }

        #endregion

        #region Initialization

        protected override void Init()
        {
            // Reading starts at story 1. The page-corner handler raises the value, and that value
            // selects which story's pages and glossary later states use.
            _storyNum = 1;

            // Dataset text drives the glossary words, definitions, parts of speech and the six
            // Venn details.
            _dataSetData = _dynamicDataProvider.GetDatasetData(DataSet);

            _coordinateData = MyKindOfArtData.GetCoordinateData(DataSet);

            // The book gets this activity, the dataset number and its data, and it exposes
            // Story1Pages and Story2Pages.
            _book = new MyKindOfArt_Book(this, DataSet, _dataSetData);

            _glossaryWords = new List<IText>();
            _glossaryWordsDef = new List<IText>();
            _glossaryWordsAudio = new List<IAudio>();
            _glossaryWordsDefAudio = new List<IAudio>();
            _glossaryWordsTransAudio = new List<IAudio>();
            _glossaryPOSAudio = new List<IAudio>();

            // The lists are created once here. InitGlossaryWords clears and refills them for each
            // story.
            _wordInstances = new Dictionary<string, int>();
        }

        #endregion

        #region Intro State Machine

        #region StateAttribute(IntroAnimationState)

        [State(IntroAnimationState)]
        public void IntroAnimation()
        {
            // Each case handles one interaction index. Cases wrapped in WaitFor hold the state
            // until that playback ends, and indexes past the last case fall to RepeatInteraction.
            switch (StateManager.Interaction)
            {
                case 0:
                    // Assets are created in interaction 0 and used from interaction 1 on.
                    _introAnimation = InitializeVideo("MKOA_intro_video");
                    _introAudio = InitializeAudio("MKOA_intro_anim", AudioType.OneShot, AudioRequirement.NotRequired);
                    break;
                case 1:
                    _introAnimation.Location = _letterBoxedVideoLocation;
                    StateManager.WaitFor(_introAnimation.Play());
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_introAudio));
                    break;
                case 3:
                    // The animation is disposed before the intro video state builds its own video.
                    _introAnimation.Dispose();
                    StateManager.GoToState(IntroVideoState);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        #region StateAttribute(IntroVideoState)
        [State(IntroVideoState)]
        public void IntroVideo()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Dataset 1 gets the full intro video; every other dataset gets the short cut.
                    _introVideo           = InitializeVideo(DataSet == 1 ? "MKOA_video_paintsculpt" : "MKOA_video_paintsculpt_short");
                    _moveOn               = InitializeAudio("MKOA_move_on", AudioType.OneShot, AudioRequirement.NotRequired, true);
                    _introVideoStill      = InitializeGraphic("MKOA_video_still_paintsculpt");
                    _readBold             = InitializeAudio("MKOA_readbold", AudioType.Feedback);
                    break;
                case 1:
                    _introVideo.Location = _letterBoxedVideoLocation;
                    StateManager.WaitFor(_introVideo.Play());
                    break;
                case 2:
                    // The still replaces the video at the origin, so the screen is not empty while
                    // the learner waits to press move on.
                    _introVideoStill.Location = Point.Origin;
                    _introVideo.Dispose();
                    // From here the learner leaves this state only through OnMoveOnButton, which
                    // jumps to GlossaryFrontLoadState.
                    NavBar.EnableButton(NavBarButton.MoveOn, false);
                    EnableUserInput(15000);
                    break;
                case 3:
                    // The nav bar's move-on button flashes while the move-on prompt plays.
                    _moveOn.Started += (sender, args) => NavBar.StartFlashing(NavBarButton.MoveOn);
                    _moveOn.Stopped += (sender, args) => NavBar.StopFlashing(NavBarButton.MoveOn);
                    AudioManager.PlayInstruction(_moveOn);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        #region StateAttribute(GlossaryFrontLoadState)
        [State(GlossaryFrontLoadState)]
        public void GlossaryFrontLoad()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Input and the nav bar are hidden while glossary words and audio are being
                    // built and narrated.
                    UserInput.Disable();
                    NavBar.DisableButton(NavBarButton.MoveOn);
                    NavBar.LegacyHide();

                    _openBook = InitializeGraphic("MKOA_openbook");
                    _article1 = InitializeAudio("MKOA_article1");
                    _article2 = InitializeAudio("MKOA_article2");
                    _newWords = InitializeAudio("MKOA_newwords");
                    _clickAWord = InitializeAudio("MKOA_clickworddef", AudioType.Instruction);
                    // During the click-a-word prompt, the enabled glossary words flash, and they
                    // return to their highlight when it stops.
                    _clickAWord.Started += (s, e) => FlashGlossaryWords();
                    _clickAWord.Stopped += (s, e) => UnflashGlossaryWords();

                    // Called with _storyNum, so the glossary lists now hold the words of the story
                    // about to be read.
                    InitGlossaryWords(_storyNum);
                    // On the second visit, for story 2, the still is already disposed, so the
                    // check keeps it from being disposed twice.
                    if (!_introVideoStill.IsDisposed)
                    {
                        _introVideoStill.Dispose();
                    }

                    // For story 2, every page of both stories is hidden before the open book and
                    // the new glossary are shown.
                    if (_storyNum == 2)
                    {
                        ClearState5Objects();
                    }

                    break;
                case 1:
                    _openBook.Location = Point.Origin;
                    // Uses the state constant's value 10 as a layer number.
                    _openBook.ZIndex = VennScreenState;
                    break;
                case 2:
                    // The article intro and the title and flourish of the matching story's first
                    // page are shown together.
                    if (_storyNum == 1)
                    {
                        StateManager.WaitFor(AudioManager.PlayInstruction(_article1));
                        _book.Story1Pages[0].Title.Visible = true;
                        _book.Story1Pages[0].Flourish.Visible = true;
                    }
                    else
                    {
                        StateManager.WaitFor(AudioManager.PlayInstruction(_article2));
                        _book.Story2Pages[0].Title.Visible = true;
                        _book.Story2Pages[0].Flourish.Visible = true;
                    }

                    break;
                case 3:
                    if (_storyNum == 1)
                    {
                         _book.Story1Pages[0].PlayTitleAudio();
                    }
                    else
                    {
                         _book.Story2Pages[0].PlayTitleAudio();
                    }

                    break;
                case 4:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_newWords));
                    break;
                case 5:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_clickAWord));
                    break;
                case 6:
                    // After the instructions, control idles in GlossaryUserInput until a glossary
                    // word press moves it on.
                    StateManager.GoToState(GlossaryUserInputState);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        #region StateAttribute(GlossaryUserInputState)
        [State(GlossaryUserInputState)]
        public void GlossaryUserInput()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The state then idles. A press on a glossary word, wired in SetActionAtIndex,
                    // leaves it for GlossaryDefinitionsState.
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        #region StateAttribute(GlossaryDefinitionsState)
        [State(GlossaryDefinitionsState)]
        public void GlossaryDefinitions()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Cue counts restart for each definition, so the instance numbers refer to
                    // this definition text only.
                    _wordInstances.Clear();
                    _glossaryWords[_clickedGlossWord].Unhighlight();
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.Play(_glossaryWordsAudio[_clickedGlossWord]));
                    // The definition appears while the word audio plays, and WaitFor holds the
                    // state until that audio ends.
                    _glossaryWordsDef[_clickedGlossWord].Visible = true;
                    break;
                case 2:
                    // The handler is added each time this word's definition plays, and cue points
                    // highlight words in the definition as they are spoken.
                    _glossaryWordsDefAudio[_clickedGlossWord].CuePointReached += OnCuePointReached;
                    StateManager.WaitFor(AudioManager.Play(_glossaryWordsDefAudio[_clickedGlossWord]));
                    break;
                case 3:
                    _glossaryWordsDef[_clickedGlossWord].UnHighlightAllText();
                    // The word stays disabled, so later flashing skips it and it cannot be chosen
                    // again.
                    _glossaryWords[_clickedGlossWord].Disable();
                    break;
                case 4:
                    // While unclicked words remain, control loops back for the next choice. After
                    // the last one, the read-bold prompt plays before moving on.
                    if (_numActiveGlossWords > 0)
                    {
                        StateManager.GoToState(GlossaryUserInputState);
                    }
                    else
                    {
                        StateManager.WaitFor(AudioManager.PlayInstruction(_readBold));
                    }
                    break;
                case 5:
                    // Title and flourish are hidden for both stories, so this works the same after
                    // story 1 or story 2.
                    _book.Story1Pages[0].Title.Visible = false;
                    _book.Story1Pages[0].Flourish.Visible = false;
                    _book.Story2Pages[0].Title.Visible = false;
                    _book.Story2Pages[0].Flourish.Visible = false;
                    StateManager.GoToState(CompareContrastSkillsStartState);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Highlights the cue's word in the current definition. For example, if the cues are
        /// "paint", "clay" and "paint", the third cue finds "paint" counted once, raises it to 2
        /// and highlights the second "paint" in the text. All highlights are cleared first, so only
        /// the latest cue shows.
        /// </summary>
        private void OnCuePointReached(object s, CuePointReachedEventArgs e)
        {
            _glossaryWordsDef[_clickedGlossWord].UnHighlightAllText();

            if (_wordInstances.ContainsKey(e.Text))
            {
                _wordInstances[e.Text] = _wordInstances[e.Text] + 1;
            }
            else
            {
                _wordInstances.Add(e.Text, 1);
            }

            _glossaryWordsDef[_clickedGlossWord].HighlightText(e.Text, _wordInstances[e.Text]);
        }

        #endregion

        #region StateAttribute(CompareContrastSkillsStartState)
        [State(CompareContrastSkillsStartState)]
        public void CompareContrastSkillsStart()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Builds a new page corner and sets _curPage to 1 before anything is placed.
                    DownloadState5Objects();
                    break;
                case 1:
                    UserInput.Disable();
                    NavBar.LegacyHide();
                    // The front-load words and definitions are hidden and disabled before the
                    // story page appears.
                    HideGlossaryInfo();
                    PlaceState5Objects(_storyNum);
                    // Invisible boxes are laid over page 1's bolded words, so they can open the
                    // glossary box.
                    BoldAndEnableGlossWords(_curPage);
                    StateManager.WaitFor(AudioManager.PlayInstruction(_letsRead));
                    break;
                case 2:
                    StateManager.GoToState(ReadPageState);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        #region StateAttribute(ReadPageState)
        [State(ReadPageState)]
        public void ReadPage()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    UserInput.Disable();
                    // _curPage counts from 1, so page n of the current story is at index n - 1.
                    if (_storyNum == 1)
                        _book.Story1Pages[_curPage - 1].PlayTextAudio();
                    else
                        _book.Story2Pages[_curPage - 1].PlayTextAudio();
                    break;
                case 1:
                    // Makes the move-on prompt the repeatable instruction for the reading page,
                    // and ties its playback to flashing the page corner.
                    AudioManager.SetLastInstruction(_moveOn);
                    NavBar.DisableButton(NavBarButton.MoveOn);
                    // These handlers are added on every entry to this state, including each page
                    // turn.
                    _moveOn.Started += (s, e) => _pageCornerR.StartFlashing();
                    _moveOn.Stopped += (s, e) => _pageCornerR.StopFlashing();
                    break;
                case 2:
                    StateManager.GoToState(PageUserInputState);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        #region StateAttribute(PageUserInputState)
        [State(PageUserInputState)]
        public void PageUserInput()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Input, the nav bar and the page corner come back on. The state then waits
                    // for a page-corner press or a press on a bolded-word box.
                    UserInput.Enable();
                    NavBar.LegacyShow();
                    _pageCornerR.Enable();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        #region StateAttribute(GlossaryWordBoxState)
        [State(GlossaryWordBoxState)]
        public void GlossaryWordBox()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The click-here audio is created on the first glossary box of the activity
                    // and reused afterwards.
                    if (_clickhereAudio == null)
                    {
                        _clickhereAudio = InitializeAudio("MKOA_clickhere");
                    }
                    // Builds the box, its close and translate buttons and its three text fields,
                    // with their press handlers.
                    DownloadState6Objects();
                    break;
                case 1:
                    // _clickedGlossWord was set by the pressed bolded-word box to its position in
                    // the page's BoldWords list, and that position is used here as the glossary
                    // index.
                    var word = _dataSetData.Stories[_storyNum - 1].GlossaryWords[_clickedGlossWord].Word;
                    var definition = _dataSetData.Stories[_storyNum - 1].GlossaryWords[_clickedGlossWord].Definition;
                    var partOfSpeech = _dataSetData.Stories[_storyNum - 1].GlossaryWords[_clickedGlossWord].PartOfSpeech;

                    _glossaryBoxWord.SetText(word);
                    _glossaryBoxDefinition.SetText(definition);
                    // Shown as, for example, "( noun )".
                    _glossaryBoxPartOfSpeech.SetText("( " + partOfSpeech + " )");

                    PlaceState6Objects();
                    ShowGlossBox();
                    break;
                case 2:
                    // Word, part of speech and definition are read in turn, each highlighted only
                    // while its audio plays.
                    _glossaryBoxWord.Highlight();
                    StateManager.WaitFor(AudioManager.Play(_glossaryWordsAudio[_clickedGlossWord]));
                    break;
                case 3:
                    _glossaryBoxWord.Unhighlight();
                    _glossaryBoxPartOfSpeech.Highlight();
                    StateManager.WaitFor(AudioManager.Play(_glossaryPOSAudio[_clickedGlossWord]));
                    break;
                case 4:
                    _glossaryBoxPartOfSpeech.Unhighlight();
                    _glossaryBoxDefinition.Highlight();
                    StateManager.WaitFor(AudioManager.Play(_glossaryWordsDefAudio[_clickedGlossWord]));
                    break;
                case 5:
                    // The click-here prompt becomes the repeatable instruction.
                    // AudioManager_AudioStarted flashes the close button whenever it plays.
                    AudioManager.SetLastInstruction(_clickhereAudio);
                    _glossaryBoxDefinition.Unhighlight();
                    _glossaryWords[_clickedGlossWord].Enable();
                    _glossaryWordsDef[_clickedGlossWord].Enable();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        #region StateAttribute(VennScreenState)
        [State(VennScreenState)]
        public void VennScreen()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Story pages are hidden before the Venn diagram is built over the screen.
                    ClearState5Objects();
                    _incorrectPlacements = 0;
                    _buttonsPlaced = 0;
                    // No button has been pressed yet on this Venn screen.
                    _buttonPressed = -1;
                    // Builds the regions, buttons and audio. PlaceState7Objects then lays them out
                    // in a new random tray order.
                    DownloadState7Objects();
                    break;
                case 1:
                    PlaceState7Objects();
                    NavBar.LegacyHide();
                    break;
                case 2:
                    // Instruction sequence: general intro, then flashing the unplaced buttons,
                    // then flashing the left, right and center regions in turn while each one is
                    // described.
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct1));
                    break;
                case 3:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct7));
                    FlashUnusedVennButtons();
                    break;
                case 4:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct2));
                    UnflashUnusedVennButtons();
                    _vennLeft.StartFlashing();
                    break;
                case 5:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct3));
                    _vennLeft.StopFlashing();
                    _vennRight.StartFlashing();
                    break;
                case 6:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct4));
                    _vennRight.StopFlashing();
                    _vennCenter.StartFlashing();
                    break;
                case 7:
                    _vennCenter.StopFlashing();
                    // The state then idles with buttons and regions enabled. A drag ending on a
                    // region moves to CorrectState or to one of the incorrect states.
                    EnableUserInput(15000);
                    EnableVennButtons();
                    EnableVennRegions();
                    // When replayed, the instruction flashes unplaced buttons through its Started
                    // and Stopped handlers.
                    AudioManager.SetLastInstruction(_instruct6);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        #region StateAttribute(VennPlacementScreenState)
        [State(VennPlacementScreenState)]
        public void VennPlacementScreen()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Same enabling as VennScreen's last step, but its repeatable instruction
                    // flashes free regions instead of buttons.
                    EnableVennButtons();
                    EnableVennRegions();
                    AudioManager.SetLastInstruction(_instruct6b);
                    break;
                case 1:
                    StateManager.GoToState(VennPlacementUserInputState);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        #region StateAttribute(VennPlacementUserInputState)
        [State(VennPlacementUserInputState)]
        public void VennPlacementUserInput()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Idle state for dragging. Every feedback and correct path returns here until
                    // all buttons are placed.
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        #region StateAttribute(FirstIncorrectCommonState)
        [State(FirstIncorrectCommonState)]
        public void FirstIncorrectCommon()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Any narration still playing is cut off before the error sound.
                    AudioManager.InterruptAudioSequence();
                    StateManager.WaitFor(AudioManager.PlaySfx(_incorrectSfx, 0.5f));
                    // Only the button that missed stays enabled, so the retry uses the same
                    // button.
                    DisableVennButtons(_buttonPressed);
                    break;
                case 1:
                    // Dataset 1 uses the button's own feedback clip. Other datasets use the shared
                    // feedback clips built in DownloadState7Objects.
                    if (DataSet == 1)
                    {
                        StateManager.GoToState(FirstIncorrectDs1State);
                    }
                    else
                    {
                        StateManager.GoToState(FirstIncorrectDs25State);
                    }
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        #region StateAttribute(FirstIncorrectDs1State)
        [State(FirstIncorrectDs1State)]
        public void FirstIncorrectDS1()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct5));
                    break;
                case 1:
                    // Plays the feedback clip that belongs to the button at _buttonPressed.
                    StateManager.WaitFor(AudioManager.PlayInstruction(_vennButtons[_buttonPressed].FeedBackAudio));
                    break;
                case 2:
                    StateManager.GoToState(VennPlacementUserInputState);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        #region StateAttribute(FirstIncorrectDs25State)
        [State(FirstIncorrectDs25State)]
        public void FirstIncorrectDS2_5()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // _feedback[0] opens the message, then the pressed button's detail feedback
                    // plays.
                    StateManager.WaitFor(AudioManager.PlayInstruction(_feedback[0]));
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_buttonFeedback[_buttonPressed]));
                    break;
                case 2:
                    StateManager.WaitFor(Delay(500));
                    break;
                case 3:
                    if (Student.L1 != Language.esMX)
                    {
                        // The sequence wraps the button's feedback between _feedback[1] and
                        // _feedback[2]. For esMX learners it uses _feedback[3] and [4] before [2],
                        // and those two entries exist only for esMX.
                        StateManager.WaitFor(AudioManager.Play(InitializeAudioSequence(_feedback[1], _buttonFeedback[_buttonPressed], _feedback[2])));
                    }
                    else
                    {
                        StateManager.WaitFor(AudioManager.Play(InitializeAudioSequence(_feedback[3], _buttonFeedback[_buttonPressed], _feedback[4], _feedback[2])));
                    }
                    break;
                case 4:
                    StateManager.GoToState(VennPlacementUserInputState);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        #region StateAttribute(SecondIncorrectState)
        [State(SecondIncorrectState)]
        public void SecondIncorrect()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    AudioManager.InterruptAudioSequence();
                    StateManager.WaitFor(AudioManager.PlaySfx(_incorrectSfx, 0.5f));
                    // Picks the region matching the pressed button's correct location. Any other
                    // location value falls back to the background region.
                    switch (_vennButtons[_buttonPressed].ButtonLoc)
                    {
                        case ButtonLocation.Left:
                            _correctVennRegion = _vennLeft;
                            break;
                        case ButtonLocation.Center:
                            _correctVennRegion = _vennCenter;
                            break;
                        case ButtonLocation.Right:
                            _correctVennRegion = _vennRight;
                            break;
                        default:
                            _correctVennRegion = _vennBack;
                            break;
                    }
                    break;
                case 1:
                    DisableVennButtons(_buttonPressed);
                    // The correct region flashes while the sorry prompt plays and stops when the
                    // next interaction runs.
                    StateManager.WaitFor(AudioManager.PlayInstruction(_sorry));
                    _correctVennRegion.StartFlashing();
                    break;
                case 2:
                    _correctVennRegion.StopFlashing();
                    StateManager.GoToState(VennPlacementUserInputState);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        #region StateAttribute(CorrectState)
        [State(CorrectState)]
        public void Correct()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // All buttons are disabled while the correct sound plays.
                    DisableVennButtons();
                    AudioManager.InterruptAudioSequence();
                    StateManager.WaitFor(AudioManager.PlaySfx(_correctSfx, 0.5f));
                    break;
                case 1:
                    _buttonsPlaced++;
                    // Regions grayed after earlier misses are ungrayed, so every region can take
                    // the next button.
                    UngrayVennRegions();
                    // Praise plays only when this button went in without a miss. The clip is
                    // picked at random from the five loaded for this.
                    if (_incorrectPlacements == 0)
                    {
                        var index = RandomFactory.Next(5);
                        StateManager.WaitFor(AudioManager.PlayInstruction(_congrats[index]));
                    }
                    break;
                case 2:
                    _incorrectPlacements = 0;
                    // For example, with six buttons the sixth correct drop makes _buttonsPlaced 6,
                    // so the activity finishes. Otherwise regions and unplaced buttons are
                    // re-enabled for the next drag.
                    if (_buttonsPlaced >= _vennButtons.Count)
                    {
                        StateManager.GoToState(FinishState);
                    }
                    else
                    {
                        UnhighlightVennRegions();
                        EnableVennRegions();
                        EnableVennButtons();
                        AudioManager.SetLastInstruction(_instruct6);
                        StateManager.GoToState(VennPlacementUserInputState);
                    }
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        #region StateAttribute(FinishState)
        [State(FinishState)]
        public void Finish()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Dataset 1 gets the full final congratulations; other datasets get the short
                    // one.
                    _finalCongrats = InitializeAudio(DataSet == 1 ? "MKOA_final_congrats" : "MKOA_final_congrats_short");
                    _letsgo = InitializeAudio("letsgo");
                    // While "letsgo" plays, the nav bar's move-previous button flashes.
                    _letsgo.Started += (sender, args) => NavBar.StartFlashing(NavBarButton.MovePrevious);
                    _letsgo.Stopped += (sender, args) => NavBar.StopFlashing(NavBarButton.MovePrevious);

                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_finalCongrats));

                    EnableUserInput(15000);
                    // Input and the move-previous button are turned on during the final
                    // congratulations.
                    NavBar.EnableButton(NavBarButton.MovePrevious, false);
                    NavBar.LegacyShow();
                    break;
                case 2:
                    // The timeout restarts before the closing prompt.
                    TimeOutManager.Start(15000);
                    StateManager.WaitFor(AudioManager.PlayInstruction(_letsgo));
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }

        }
        #endregion

        #endregion

        #region Override Methods

        /// <summary>
        /// Jumps to the glossary front-load regardless of the current state. Only IntroVideo
        /// enables the move-on button, and later states disable it.
        /// </summary>
        public override void OnMoveOnButton()
        {
            StateManager.GoToState(GlossaryFrontLoadState);
        }

        #endregion

        #region Listener Methods

        #region Glossary Box Methods

        /// <summary>
        /// The three handlers for pressing the box's definition, word or part of speech follow the
        /// same pattern. Each highlights its text, plays its clip and adds a one-time Stopped
        /// handler that removes the highlight.
        /// </summary>
        private void GlossaryBoxDefinitionOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            _glossaryBoxDefinition.Highlight();
            // The matching Stopped handler below removes itself, so the listener does not pile up
            // across presses.
            _glossaryWordsDefAudio[_clickedGlossWord].Stopped += OnGlossaryDefAudioStopped;
            AudioManager.Play(_glossaryWordsDefAudio[_clickedGlossWord]);
        }

        private void GlossaryBoxWordOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            _glossaryBoxWord.Highlight();
            _glossaryWordsAudio[_clickedGlossWord].Stopped += OnGlossaryWordAudioStopped;
            AudioManager.Play(_glossaryWordsAudio[_clickedGlossWord]);
        }

        private void GlossaryBoxPOSOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            _glossaryBoxPartOfSpeech.Highlight();
            _glossaryPOSAudio[_clickedGlossWord].Stopped += OnGlossaryPOSAudioStopped;
            AudioManager.Play(_glossaryPOSAudio[_clickedGlossWord]);
        }

        /// <summary>
        /// Each Stopped handler removes the highlight and then unsubscribes itself. It reads
        /// _clickedGlossWord again, so it assumes the index has not changed while the clip played.
        /// </summary>
        private void OnGlossaryWordAudioStopped(object sender, AudioEventArgs audioEventArgs)
        {
            _glossaryBoxWord.Unhighlight();
            _glossaryWordsAudio[_clickedGlossWord].Stopped -= OnGlossaryWordAudioStopped;
        }
        private void OnGlossaryDefAudioStopped(object sender, AudioEventArgs audioEventArgs)
        {
            _glossaryBoxDefinition.Unhighlight();
            _glossaryWordsDefAudio[_clickedGlossWord].Stopped -= OnGlossaryDefAudioStopped;
        }
        private void OnGlossaryPOSAudioStopped(object sender, AudioEventArgs audioEventArgs)
        {
            _glossaryBoxPartOfSpeech.Unhighlight();
            _glossaryPOSAudio[_clickedGlossWord].Stopped -= OnGlossaryPOSAudioStopped;
        }
        #endregion

        #region Download Methods

        /// <summary>
        /// Hides every page of both stories. Used before story 2's front-load and before the Venn
        /// screen.
        /// </summary>
        private void ClearState5Objects()
        {
            for (var i = 0; i < _book.Story1Pages.Count; i++)
            {
                _book.Story1Pages[i].HidePage();
            }

            for (var i = 0; i < _book.Story2Pages.Count; i++)
            {
                _book.Story2Pages[i].HidePage();
            }
        }

        private void DownloadState5Objects()
        {
            // Each story starts reading at page 1 with an empty set of bolded-word boxes.
            _curPage = 1;
            _boldedWords = new List<ISprite>();

            // Page Corner
            _pageCornerR = InitializeGraphic("page_corner");
            // The page corner gets a highlight sprite that is shown while it is pressed.
            _pageCornerR.HighlightSprite = InitializeGraphic("page_corner_hi", _pageCornerR);
            _pageCornerR.ZIndex = 22;
            _pageCornerR.PressBegan += (sender, args) => _pageCornerR.Highlight();
            // Page-turn logic. On the last page of story 1 it goes back to front-load for story 2;
            // on the last page of story 2 it goes to the Venn screen. On any other page it hides
            // the current page, shows the next, rebuilds the bold boxes and replays the reading
            // state.
            _pageCornerR.Pressed += (sender, args) =>
                {
                    // Page count of the current story. For example, with 4 pages, the press on
                    // page 4 ends the story, and earlier presses turn from page n to page n + 1.
                    _totalStoryPages = _coordinateData[_storyNum - 1].Pages.Count;
                    if (_curPage >= _totalStoryPages)
                    {
                        _pageCornerR.Disable();
                        // _curPage is reset before _storyNum advances, so story 2, or the next
                        // CompareContrastSkillsStart, starts from page 1.
                        _curPage = 1;
                        _storyNum++;
                        if (_storyNum == 2)
                            StateManager.GoToState(GlossaryFrontLoadState);
                        else
                            StateManager.GoToState(VennScreenState);
                    }
                    else
                    {
                        if (_storyNum == 1)
                        {
                            // _curPage - 1 is the page being left and _curPage is the next page's
                            // index, because pages are stored from 0 and _curPage counts from 1.
                            _book.Story1Pages[_curPage-1].HidePage();
                            _book.Story1Pages[_curPage].ShowPage();
                        }
                        else
                        {
                            _book.Story2Pages[_curPage - 1].HidePage();
                            _book.Story2Pages[_curPage].ShowPage();
                        }

                        _curPage++;

                        // Called after the increment, so the boxes are built for the newly shown
                        // page.
                        BoldAndEnableGlossWords(_curPage);

                        StateManager.GoToState(ReadPageState);
                    }

                };
            _pageCornerR.PressEnded += (sender, args) => _pageCornerR.Unhighlight();

            _letsRead = InitializeAudio("MKOA_letsread");
        }

        private void DownloadState6Objects()
                        {
            // Glossary Definition Box graphics and text box
            _glossBox = InitializeGraphic("glossary_defbox");

            // Closing returns to the reading page. It re-enables the page corner and the bold
            // boxes, hides the box, stops all audio and restores move-on as the repeatable
            // instruction.
            _glossBoxClose = InitializeGraphic("glossary_defbox_close", _glossBox);
            _glossBoxClose.HighlightSprite = InitializeGraphic("glossary_defbox_close_hi", _glossBoxClose);
            _glossBoxClose.PressBegan += (sender, args) => _glossBoxClose.Highlight();
            _glossBoxClose.Pressed += (sender, args) =>
                {
                    _pageCornerR.Enable();
                    EnableBoldedWords();
                    _glossBox.Visible = false;
                    AudioManager.InterruptAllAudio();
                    AudioManager.SetLastInstruction(_moveOn);
                    StateManager.GoToState(PageUserInputState);
                };
            _glossBoxClose.PressEnded += (sender, args) => _glossBoxClose.Unhighlight();
            _glossBoxClose.Enable();

            _transButton = InitializeGraphic("glossary_translate_button", _glossBox);
            _transButton.HighlightSprite = InitializeGraphic("glossary_translate_button_hi", _transButton);
            _transButton.HighlightSprite.Location = new Point(0, 0);

            // Only non-enUS learners get a working translate button. For enUS learners it is drawn
            // at 0.40 opacity with no press handlers, which matches _glossaryWordsTransAudio being
            // empty for them.
            if (Student.L1 != Language.enUS)
            {
                _transButton.PressBegan += (sender, args) => _transButton.Highlight();
                _transButton.Pressed += (sender, args) => StateManager.WaitFor(AudioManager.Play(_glossaryWordsTransAudio[_clickedGlossWord]));
                _transButton.PressEnded += (sender, args) => _transButton.Unhighlight();
            }
            else
            {
                _transButton.Opacity = 0.40;
            }

            _glossaryBoxWord = InitializeText("", 200, 60, new Point(70, 80), _glossBox, 24, 0, 0, 0);
            _glossaryBoxWord.SetHighlightColor(Colors.Orange);

            // The part of speech sits 95 past the word field's right edge. With the word at X 70
            // and width 200 it lands at 365.
            var x = _glossaryBoxWord.X + _glossaryBoxWord.Width + 95;
            _glossaryBoxPartOfSpeech = InitializeText("", 300, 60, new Point(x, 80), _glossBox, 22,
                117, 216, 181);
            _glossaryBoxPartOfSpeech.SetHighlightColor(Colors.Orange);

            _glossaryBoxDefinition = InitializeText("", 450, 120, new Point(70, 145), _glossBox, 24,
                117, 216, 181); // Definition Text
            _glossaryBoxDefinition.SetHighlightColor(Colors.Orange);

            // Pressing any of the three texts replays its own clip with a highlight.
            _glossaryBoxWord.Pressed += GlossaryBoxWordOnPressed;
            _glossaryBoxDefinition.Pressed += GlossaryBoxDefinitionOnPressed;
            _glossaryBoxPartOfSpeech.Pressed += GlossaryBoxPOSOnPressed;

            _glossaryBoxWord.Enable();
            _glossaryBoxDefinition.Enable();
            _glossaryBoxPartOfSpeech.Enable();
        }

        /// <summary>
        /// Builds the Venn screen. The three regions start ungrayed (a miss grays one), and
        /// EnableVennRegions enables only ungrayed ones.
        /// </summary>
        private void DownloadState7Objects()
        {
            _vennBackground = InitializeGraphic("MKOA_venn_background");

            _vennBack = InitializeGraphic("MKOA_venn_back", _vennBackground);

            _vennLeft = InitializeGraphic("MKOA_venn_left", _vennBackground, gray: true);
            _vennCenter = InitializeGraphic("MKOA_venn_center", _vennBackground, gray: true);
            _vennRight = InitializeGraphic("MKOA_venn_right", _vennBackground, gray: true);

            _vennArrows = InitializeGraphic("venn_arrows", _vennBackground);

            _vennLeft.HighlightSprite = InitializeGraphic("MKOA_venn_left_hi", _vennLeft);
            _vennCenter.HighlightSprite = InitializeGraphic("MKOA_venn_center_hi", _vennCenter);
            _vennRight.HighlightSprite = InitializeGraphic("MKOA_venn_right_hi", _vennRight);

            _vennLeft.GraySprite = InitializeGraphic("MKOA_venn_left_dim", _vennLeft);
            _vennCenter.GraySprite = InitializeGraphic("MKOA_venn_center_dim", _vennCenter);
            _vennRight.GraySprite = InitializeGraphic("MKOA_venn_right_dim", _vennRight);

            _vennStoryPicLeft = InitializeGraphic("LeftVenn");
            _vennStoryPicLeft2 = InitializeGraphic("LeftVenn");
            _vennStoryPicRight = InitializeGraphic("RightVenn");
            _vennStoryPicRight2 = InitializeGraphic("RightVenn");

            _instruct1 = InitializeAudio("MKOA_1", AudioType.Instruction);
            _instruct2 = InitializeAudio("MKOA_2", AudioType.Instruction);
            _instruct3 = InitializeAudio("MKOA_3", AudioType.Instruction);
            _instruct4 = InitializeAudio("MKOA_4", AudioType.Instruction);
            _instruct6 = InitializeAudio("MKOA_6", AudioType.Instruction);
            // Both use the same asset but carry different listeners. _instruct6 flashes unplaced
            // buttons, and _instruct6b flashes regions that are not grayed.
            _instruct6b = InitializeAudio("MKOA_6", AudioType.Instruction);
            _instruct7 = InitializeAudio("MKOA_7", AudioType.Instruction);
            _instruct5 = InitializeAudio("MKOA_5", AudioType.Feedback);
            _sorry = InitializeAudio("MKOA_sorry");

            _correctSfx = InitializeAudio("correct_sfx", AudioType.SoundEffect);
            _incorrectSfx = InitializeAudio("incorrect_sfx", AudioType.SoundEffect);

            _instruct6.Started += (sender, args) => FlashUnusedVennButtons();
            _instruct6.Stopped += (sender, args) => UnflashUnusedVennButtons();
            _instruct6b.Started += (sender, args) => FlashFreeVennRegions();
            _instruct6b.Stopped += (sender, args) => UnflashVennRegions();

            _feedback = new List<IAudio>();
            // For datasets other than 1, _feedback holds feedb1 to feedb3 at indexes 0 to 2. For
            // esMX learners, feedb2a and feedb2b are added at indexes 3 and 4.
            if (DataSet != 1)
            {
                // Incorrect Feedback Sounds
                for (int i = 1; i <= 3; i++)
                    _feedback.Add(InitializeAudio("MKOA_incorrect_feedb" + i, AudioType.Feedback));
                if (Student.L1 == Language.esMX)
                {
                    _feedback.Add(InitializeAudio("MKOA_incorrect_feedb2a", AudioType.Feedback));
                    _feedback.Add(InitializeAudio("MKOA_incorrect_feedb2b", AudioType.Feedback));
                }

                // Button Feedback Sounds
                _buttonFeedback = new List<IAudio>();
                // One detail-feedback clip per Venn button, in the same order as _vennButtons.
                for (int i = 1; i <= 6; i++)
                    _buttonFeedback.Add(InitializeAudio("SoundDetailFeedback" + i, AudioType.Feedback));
            }

            // Correct Feedback Sounds
            _congrats = new List<IAudio>();
            // Five congratulation clips for correct drops made without a miss.
            for (int i = 1; i <= 5; i++)
                _congrats.Add(InitializeAudio("MKOA_congrats_" + i));

            _vennButtons = new List<VennButton>();

            // Builds one button per StoryDetails entry from 0 to 5, so the dataset must supply at
            // least six details.
            for (int i = 1; i <= 6; i++)
            {
                var button_detailstring = _dataSetData.StoryDetails[i - 1].Detail;
                var audio_detail = "SoundDetail" + i;
                var audio_feedback = "SoundDetailFeedback" + i;
                var location_string = _dataSetData.StoryDetails[i - 1].Location;

                // Enum.Parse needs the data's location text to exactly match a ButtonLocation
                // name, such as Left, Center or Right. Any other text throws.
                ButtonLocation button_location = (ButtonLocation)System.Enum.Parse(typeof(ButtonLocation), location_string);

                _vennButtons.Add(new VennButton(this, "VennButton", button_detailstring, audio_detail, audio_feedback,
                    button_location));
            }


            // All buttons share the same drag handlers; PressBegan records which one was pressed.
            foreach (var button in _vennButtons)
            {
                button.Text.FontSize = 20;
                button.Graphic.PressBegan += VennButtonGraphicOnPressBegan;
                button.Graphic.PressMoved += VennButtonGraphicOnPressMoved;
                button.Graphic.PressEnded += VennButtonGraphicOnPressEnded;
            }

            // Starting drop positions for each region. They are reset each time the Venn screen is
            // built.
            _vennLeftButtonPos = new Point(75, 130);
            _vennCenterButtonPos = new Point(310, 150);
            _vennRightButtonPos = new Point(540, 130);
        }

        #endregion

        #region Place State Methods

        /// <summary>
        /// Shows the first page of the chosen story and puts the page corner at the top right.
        /// </summary>
        private void PlaceState5Objects(int story = 1)
        {
            if (story == 1)
            {
                _book.Story1Pages[0].ShowPage();
            }
            else
            {
                _book.Story2Pages[0].ShowPage();
            }

            _pageCornerR.Location = new Point(722, 7);
        }

        private void PlaceState6Objects()
        {
            // The box ends at (55, 59) at layer 30, with the close and translate buttons at their
            // own positions.
            _glossBox.Location = new Point(0, 0);
            _glossBox.ZIndex = 30;
            _glossBoxClose.Location = new Point(534, 22);
            _transButton.Location = new Point(40, 371);
            _glossBox.Location = new Point(55, 59);
            _glossBoxClose.Resize(80, 80, true, true);
            _transButton.Resize(80, 80, true, true);
        }

        private void PlaceState7Objects()
        {
            // Layer order from back to front: background 40, back region 41, the three regions 42,
            // story pictures 43, arrows 44.
            _vennBackground.Location = Point.Origin;
            _vennBackground.ZIndex = 40;

            _vennBack.Location = Point.Origin;
            _vennBack.ZIndex = 41;

            Point leftVennLocation = new Point(35, 60);
            // Centers the center region around X 410. For example, a width of 200 gives X 310.
            Point centerVennLocation = new Point(400 - _vennCenter.Width / 2 + 10, 83);
            Point rightVennLocation = new Point(405, 60);
            Point vennPicLeft = new Point(75, 5);

            Point vennPicLeft2 = new Point(330, 5);
            Point vennPicRight = new Point(418, 5);
            Point vennPicRight2 = new Point(663, 5);

            _vennLeft.Location = leftVennLocation;
            _vennLeft.ZIndex = 42;
            // Highlight sprites are offset up and left so the highlight surrounds each region.
            _vennLeft.HighlightSprite.Location = new Point(-18.5, -20);

            _vennCenter.Location = centerVennLocation;
            _vennCenter.ZIndex = 42;
            _vennCenter.HighlightSprite.Location = new Point(-19.5, -18.5);

            _vennRight.Location = rightVennLocation;
            _vennRight.ZIndex = 42;
            _vennRight.HighlightSprite.Location = new Point(-18.5, -20);

            _vennStoryPicLeft.Location = vennPicLeft;
            _vennStoryPicLeft.ZIndex = 43;

            _vennStoryPicLeft2.Location = vennPicLeft2;
            _vennStoryPicLeft2.ZIndex = 43;

            _vennStoryPicRight.Location = vennPicRight;
            _vennStoryPicRight.ZIndex = 43;

            _vennStoryPicRight2.Location = vennPicRight2;
            _vennStoryPicRight2.ZIndex = 43;

            _vennArrows.Location = Point.Origin;
            _vennArrows.ZIndex = 44;

            // Randomize Venn Buttoms
            _randVennButtonOrder.Shuffle(RandomFactory);

            // Lays the six buttons in two rows of three, 260 apart. Slots 0 to 2 are at X 20, 280
            // and 540 with Y 420, and slots 3 to 5 are at the same X values with Y 510.
            // _randVennButtonOrder picks which button fills each slot.
            var newPoint = new Point(20, 420);

            for (int i = 0; i < 6; i++)
            {
                if (i == 3)
                {
                    newPoint.Y += 90;
                    newPoint.X = 20;
                }

                // ButtonPoint stores the slot as the button's start position.
                _vennButtons[_randVennButtonOrder[i]].ButtonPoint = newPoint;
                _vennButtons[_randVennButtonOrder[i]].Graphic.Location = newPoint;

                newPoint.X += 260;
            }
        }

        #endregion

        #region Glossary Word Methods

        /// <summary>
        /// Rebuilds every glossary list for the given story. Callers pass _storyNum, so the data
        /// index and the story used for placement agree.
        /// </summary>
        private void InitGlossaryWords(int storyNum)
        {
            _glossaryWords.Clear();
            _glossaryWordsDef.Clear();
            _glossaryWordsAudio.Clear();
            _glossaryWordsDefAudio.Clear();
            _glossaryPOSAudio.Clear();
            _glossaryWordsTransAudio.Clear();

            // Layout: words 1 and 2 form a left column at X 75, and words 3 and 4 form a right
            // column at X 435. Both columns start 41 below the first page's flourish.
            var x = 75;
            int y;
            if (_storyNum == 1)
            {
                y = (int) _book.Story1Pages[0].Flourish.Y + 41;
            }
            else
            {
                y = (int)_book.Story2Pages[0].Flourish.Y + 41;
            }

            // Within a column each word takes 170 in height: the word at y, its definition at y +
            // 40, and the next word at y + 170. For a flourish at Y 100, word 1 is at 141, its
            // definition at 181 and word 2 at 311.
            for (int i = 1; i <= _dataSetData.Stories[storyNum - 1].GlossaryWords.Count; i++)
            {
                // The third word starts the second column at the same top Y as the first.
                if (i == 3)
                {
                    x = 435;
                    if (_storyNum == 1)
                    {
                        y = (int)_book.Story1Pages[0].Flourish.Y + 41;
                    }
                    else
                    {
                        y = (int)_book.Story2Pages[0].Flourish.Y + 41;
                    }
                }

                var holder = _dataSetData.Stories[storyNum - 1].GlossaryWords[i -1].Word;

                _glossaryWords.Add(InitializeText(holder, 200, 40, new Point(x, y), fontSize: 24));

                _glossaryWords[i - 1].FontFamily = FontFamily.MYRIADBOLD;
                _glossaryWords[i - 1].TextAlignment = TextAlignment.Left;
                _glossaryWords[i - 1].SetHighlightColor(Colors.Orange);

                _glossaryWords[i - 1].ZIndex = VennPlacementScreenState;
                // New words start highlighted and enabled, so they can be pressed during
                // front-load.
                _glossaryWords[i - 1].Highlight();
                _glossaryWords[i - 1].Enable();

                y += 40;

                _glossaryWordsDef.Add(InitializeText(_dataSetData.Stories[storyNum - 1].GlossaryWords[i - 1].Definition, 300, 200, new Point(x, y), fontSize: 24));
                
                _glossaryWordsDef[i - 1].FontFamily = FontFamily.MYRIADREGULAR;
                _glossaryWordsDef[i - 1].VerticalContentAlignment = VerticalContentAlignment.Top;
                _glossaryWordsDef[i - 1].TextAlignment = TextAlignment.Left;
                _glossaryWordsDef[i - 1].SetHighlightColor(Colors.Orange);
                // Definitions stay hidden until their word is clicked in GlossaryDefinitions.
                _glossaryWordsDef[i - 1].Visible = false;

                _glossaryWordsDef[i - 1].ZIndex = VennPlacementScreenState;

                _glossaryWordsAudio.Add(InitializeAudio("Story" + storyNum + "Word" + i));
                _glossaryWordsDefAudio.Add(InitializeAudio("Story" + storyNum + "Word" + i + "Def"));

                // The part-of-speech clip is chosen by the data's PartOfSpeech text.
                _glossaryPOSAudio.Add(InitializeAudio($"pos_{_dataSetData.Stories[storyNum - 1].GlossaryWords[i-1].PartOfSpeech}"));

                // Translation clips use the same name as the word clip but as Feedback audio, and
                // they are added only for non-enUS learners.
                if (Student.L1 != Language.enUS)
                    _glossaryWordsTransAudio.Add(InitializeAudio("Story" + storyNum + "Word" + i, AudioType.Feedback));

                y += 130;
            }

            _numActiveGlossWords = _glossaryWords.Count(); // The amount of words that haven't been clicked on (exhausted)

            // Throws unless the story has 1 to 4 glossary words, after the texts and audio have
            // already been created.
            SetGlossaryWordActions(_numActiveGlossWords);

            if (_storyNum == 1)
            {
                _book.Story1Pages[0].Title.Visible = true;
                _book.Story1Pages[0].Flourish.Visible = true;
            }
            else
            {
                _book.Story2Pages[0].Title.Visible = true;
                _book.Story2Pages[0].Flourish.Visible = true;
            }
        }

        /// <summary>
        /// Wires press handlers for the first count words. Counts below 1 or above 4 are logged and
        /// throw.
        /// </summary>
        private void SetGlossaryWordActions(int count)
        {
            if (count < 1)
            {
                LoggingManager.Error("Too few glossary words in data set.  There should be 1-4. You requested: " + count);
                throw new System.Exception("Incorrect Number of Glossary Words. See Log");
            }

            if (count > 4)
            {
                LoggingManager.Error("Too many few glossary words in data set.  There should be 1-4. You requested: " + count);
                throw new System.Exception("Incorrect Number of Glossary Words. See Log");
            }

            // Using a switch statement here will cause a fallthrough code block error.

            if (count >= 1)
            {
                SetActionAtIndex(0);
            }

            if (count >= 2)
            {
                SetActionAtIndex(1);
            }

            if (count >= 3)
            {
                SetActionAtIndex(2);
            }

            if (count == 4)
            {
                SetActionAtIndex(3);
            }
        }

        private void SetActionAtIndex(int indexLoc)
        {
            // indexLoc is captured by each lambda, so every handler acts on its own word.
            _glossaryWords[indexLoc].PressBegan += (sender, args) => _glossaryWords[indexLoc].Unhighlight();
            _glossaryWords[indexLoc].Pressed += (sender, args) =>
                {
                    UserInput.Disable();
                    // Marks the word used and records its index before GlossaryDefinitions reads
                    // it.
                    _numActiveGlossWords--;
                    _glossaryWords[indexLoc].Disable();

                    _clickedGlossWord = indexLoc;
                    StateManager.GoToState(GlossaryDefinitionsState);
                };
            _glossaryWords[indexLoc].PressEnded += (sender, args) => _glossaryWords[indexLoc].Highlight();
        }

        /// <summary>
        /// Rebuilds the bolded-word boxes for a page, given as a 1-based number. The first pass
        /// bolds each BoldWords entry that appears in the page's texts and records it as
        /// "word:index". The second pass lays a box over each recorded word in every text where it
        /// is bolded.
        /// </summary>
        private void BoldAndEnableGlossWords(int page)
        {
            _boldedWords.Clear();

            List<MyKindOfArt_Page> story;

            if (_storyNum == 1)
                story = _book.Story1Pages;
            else
                story = _book.Story2Pages;

            // Converts the 1-based page number to the list index.
            var pageNum = page - 1;

            var cleanUp = new List<string>();

            foreach (var text in story[pageNum].TextContent)
            {
                var curText = text;

                for (int i = 0; i < story[pageNum].BoldWords.Count; i++)
                {
                    var curWord = story[pageNum].BoldWords[i];
                    // The recorded index is the word's position in BoldWords. It later becomes
                    // _clickedGlossWord, so BoldWords must follow the order of the story's
                    // glossary words.
                    if (curText.BoldText(curWord))
                    {
                        // Word#:Index
                        // getting all instances of the same bolded word, on this page
                        cleanUp.Add(curWord + ":" + i);
                    }
                }
            }

            foreach (var text in story[pageNum].TextContent)
            {
                var curText = text;

                for (int i = 0; i < cleanUp.Count; i++)
                {
                    var curWord = cleanUp[i];
                    var instances = curWord.Split(':');
                    // The entry is split on ':' and the first two parts are used, so this relies
                    // on bold words containing no colon.
                    CreateBoxAround(curText, instances[0], int.Parse(instances[1]));
                }
            }
        }

        /// <summary>
        /// Adds an invisible press box over a bolded word or phrase in one text, and only if that
        /// text has it bolded. Pressing the box opens the glossary box for index.
        /// </summary>
        private void CreateBoxAround(IText text, string glossaryItem, int index)
        {
            if (text.IsBolded(glossaryItem))
            {
                // This method is only used for glossary items that are within a region of a text container
                // The algorithim is designed to work on one line of text at a time
                // The length is stored in an array for splitting within the sprite library.
                text.SetHighlightColor(Colors.Orange);
               
                // Multi-word phrases are measured word by word. For "oil paint", the rectangles of
                // "oil" and "paint" are collected.
                var length = glossaryItem.Split(' ');
                
                var glossaryRects = new List<Rect>();

                foreach (var word in length)
                {
                    var rects = text.GetTextRects(word);

                    glossaryRects.AddRange(rects);
                }

                // It sometimes returns 2 or 3 rects in the array
                // we know that the box around the text looks correct for this

                ISprite invisibox;

                // So find the offset of the first element
                invisibox = InitializeRectangleSprite(text);

                // The box starts at the first rectangle, spans the summed widths and takes the
                // first rectangle's height, which fits only when the phrase is on one line.
                invisibox.Location = new Point(glossaryRects[0].X, glossaryRects[0].Y);

                // Now add up the widths
                double width = glossaryRects.Sum(rect => rect.Width);
                invisibox.Width = width;
                // the height is the same since we are iterating over one line of text
                invisibox.Height = glossaryRects[0].Height;
                invisibox.SetColor(Colors.Black);
                invisibox.ZIndex = 31;
                // Zero opacity keeps the box invisible while it still receives presses.
                invisibox.Opacity = 0;
                invisibox.Enable();

                // index is copied to a local that the press handler captures.
                var glossWordIndex = index;

                invisibox.Pressed += (sender, args) =>
                    {
                        _pageCornerR.Disable();
                        DisableBoldedWords();

                        // Store section variable (1,2,3,4)
                        _clickedGlossWord = glossWordIndex;
                        // Set state to enlarged glossary holder
                        
                        StateManager.GoToState(GlossaryWordBoxState);
                    };

                _boldedWords.Add(invisibox);
            }
        }

        #endregion

        #region State Management Methods

        /// <summary>
        /// Grays every unplaced button, then ungrays the exception index so the pressed button
        /// stays visible.
        /// </summary>
        private void DimVennButtons(int exception = -1)
        {
            foreach (var button in _vennButtons)
            {
                if (!button.HasBeenPlaced)
                {
                    button.Graphic.Gray();
                    button.Text.Gray();
                }
            }

            // Enables the button that has been clicked.
            if (exception != -1)
            {
                if (exception < 0 || exception > 6)
                    throw new System.Exception("Attempted to Enable a non-existent Venn Button");
                _vennButtons[exception].Graphic.Ungray();
                _vennButtons[exception].Text.Ungray();
            }
        }

        private void DisableBoldedWords()
        {
            foreach (var word in _boldedWords)
            {
                word.Disable();
            }
        }

        /// <summary>
        /// Disables every button graphic, then re-enables the exception index when one is given.
        /// </summary>
        private void DisableVennButtons(int exception = -1)
        {
            foreach (var button in _vennButtons)
            {
                button.Graphic.Disable();
            }

            // Enables the button that has been clicked.
            if (exception != -1)
            {
                if (exception < 0 || exception > 6)
                    throw new System.Exception("Attempted to Enable a non-existent Venn Button");
                _vennButtons[exception].Graphic.Enable();
            }
        }

        private void EnableBoldedWords()
        {
            foreach (var word in _boldedWords)
            {
                word.Enable();
            }
        }

        /// <summary>
        /// Enables and ungrays only buttons not yet placed, so placed buttons stay fixed.
        /// </summary>
        private void EnableVennButtons()
        {
            foreach (var button in _vennButtons)
            {
                if (!button.HasBeenPlaced)
                {
                    button.Graphic.Enable();
                    button.Graphic.Ungray();
                    button.Text.Ungray();
                }
            }
        }

        /// <summary>
        /// Enables only regions that are not grayed.
        /// </summary>
        private void EnableVennRegions()
        {
            if (!_vennLeft.IsGrayed)
                _vennLeft.Enable();
            if (!_vennCenter.IsGrayed)
                _vennCenter.Enable();
            if (!_vennRight.IsGrayed)
                _vennRight.Enable();
        }

        /// <summary>
        /// Flashes only regions that are not grayed, when the _instruct6b prompt starts.
        /// </summary>
        private void FlashFreeVennRegions()
        {
            if (!_vennLeft.IsGrayed)
                _vennLeft.StartFlashing();
            if (!_vennCenter.IsGrayed)
                _vennCenter.StartFlashing();
            if (!_vennRight.IsGrayed)
                _vennRight.StartFlashing();
        }

        private void UnflashVennRegions()
        {
            _vennLeft.StopFlashing();
            _vennCenter.StopFlashing();
            _vennRight.StopFlashing();
        }

        /// <summary>
        /// Flashes unplaced buttons. UnflashUnusedVennButtons stops flashing on all of them.
        /// </summary>
        private void FlashUnusedVennButtons()
        {
            foreach (var button in _vennButtons)
            {
                if (!button.HasBeenPlaced)
                    button.Graphic.StartFlashing();
            }
        }

        private void UnflashUnusedVennButtons()
        {
            foreach (var button in _vennButtons)
            {
                button.Graphic.StopFlashing();
            }
        }

        /// <summary>
        /// Flashes only words that are still enabled, which are the ones not yet clicked.
        /// </summary>
        private void FlashGlossaryWords()
        {
            for (int i = 0; i < _glossaryWords.Count; i++)
            {
                if (_glossaryWords[i].IsEnabled)
                {
                    _glossaryWords[i].StartFlashing();
                }
            }
        }

        /// <summary>
        /// Stops flashing on every word and restores the resting highlight of the words still
        /// enabled.
        /// </summary>
        private void UnflashGlossaryWords()
        {
            for (int i = 0; i < _glossaryWords.Count; i++)
            {
                _glossaryWords[i].StopFlashing();

                if (_glossaryWords[i].IsEnabled)
                {
                    _glossaryWords[i].Highlight();
                }
            }
        }

        /// <summary>
        /// Shared by the three drop methods after a wrong drop. It disables the wrong region, keeps
        /// only the pressed button active and undimmed, counts the miss and picks the first-miss or
        /// repeat-miss state.
        /// </summary>
        private void GoToIncorrectState()
        {
            // Disables the region that got the wrong drop, passing true. EnableVennRegions later
            // skips it while it is grayed.
            _clickedVennRegion.Disable(true);
            DisableVennButtons(_buttonPressed);
            DimVennButtons(_buttonPressed);
            _incorrectPlacements++;

            if (_incorrectPlacements == 1)
                StateManager.GoToState(FirstIncorrectCommonState);
            else
                StateManager.GoToState(SecondIncorrectState);
        }

        /// <summary>
        /// Hides and disables every front-load glossary word and definition of the current story.
        /// </summary>
        private void HideGlossaryInfo()
        {
            foreach (var glossaryWord in _glossaryWords)
            {
                IText text = glossaryWord;
                text.Visible = false;
                text.Disable();
            }
            foreach (var glossaryWord in _glossaryWordsDef)
            {
                IText text = glossaryWord;
                text.Visible = false;
                text.Disable();
            }
        }

        /// <summary>
        /// Scales a button's graphic and fits the text to it. With scale 0.8, font size 20 becomes
        /// 16, and text at (10, 20) moves to (8, 16).
        /// </summary>
        private void Resize(VennButton button, double scale)
        {
            button.Graphic.Resize(scale);
            // The text box is sized 10 narrower and 5 shorter than the scaled graphic.
            button.Text.Resize(button.Graphic.Width - 10, button.Graphic.Height - 5);

            button.Text.FontSize = button.Text.FontSize * scale;

            button.Text.Location = new Point((button.Text.X) * scale, (button.Text.Y) * scale);
        }

        /// <summary>
        /// Shows the glossary box. The translate button is enabled only for non-enUS learners, who
        /// are the only ones with translation handlers and clips.
        /// </summary>
        private void ShowGlossBox()
        {
            _glossBox.Visible = true;

            if (Student.L1 != Language.enUS)
            {
                _transButton.Enable();
            }
        }

        /// <summary>
        /// Ungrays all three regions and clears graying left by earlier misses.
        /// </summary>
        private void UngrayVennRegions()
        {
            _vennLeft.Ungray();
            _vennCenter.Ungray();
            _vennRight.Ungray();
        }

        /// <summary>
        /// Stops flashing and clears the hover highlight on every region.
        /// </summary>
        private void UnhighlightVennRegions()
        {
            _vennLeft.StopFlashing();
            _vennLeft.Unhighlight();
            _vennCenter.StopFlashing();
            _vennCenter.Unhighlight();
            _vennRight.StopFlashing();
            _vennRight.Unhighlight();
        }
        #endregion

        #endregion

        #region Venn Screen Methods

        private void VennClicked()
        {
            UnhighlightVennRegions();
        }


        /// <summary>
        /// The three drop methods follow the same pattern. A correct drop shrinks the button, puts
        /// it at that region's next stack position and goes to CorrectState. A wrong drop returns
        /// the button to its tray slot and goes to the incorrect path with that region recorded.
        /// </summary>
        private void VennLeftDrop()
        {
            var button = _vennButtons[_buttonPressed];
            if (button.ButtonLoc == ButtonLocation.Left)
            {
                Resize(button, 0.8);
                button.Graphic.Location = _vennLeftButtonPos;
                // The next correct drop in this region lands 78 lower. For example, the left
                // region's second button goes to Y 208.
                _vennLeftButtonPos.Y += 78;
                PlaceButtonOnDiagram(button);
            }
            else
            {
                VennClicked();
                button.ReturnToStartPos();

                _clickedVennRegion = _vennLeft;
                GoToIncorrectState();
            }
        }

        private void VennCenterDrop()
        {
            var button = _vennButtons[_buttonPressed];
            if (button.ButtonLoc == ButtonLocation.Center)
            {
                Resize(button, 0.8);
                button.Graphic.Location = _vennCenterButtonPos;
                _vennCenterButtonPos.Y += 78;
                PlaceButtonOnDiagram(button);
            }
            else
            {
                VennClicked();
                button.ReturnToStartPos();

                _clickedVennRegion = _vennCenter;
                GoToIncorrectState();
            }
        }

        private void VennRightDrop()
        {
            var button = _vennButtons[_buttonPressed];
            if (button.ButtonLoc == ButtonLocation.Right)
            {
                Resize(button, 0.8);
                button.Graphic.Location = _vennRightButtonPos;
                _vennRightButtonPos.Y += 78;
                PlaceButtonOnDiagram(button);
            }
            else
            {
                VennClicked();
                button.ReturnToStartPos();

                _clickedVennRegion = _vennRight;
                GoToIncorrectState();
            }
        }

        /// <summary>
        /// Placed buttons are marked and disabled, so the enable, dim and flash helpers skip them
        /// from now on.
        /// </summary>
        private void PlaceButtonOnDiagram(VennButton button)
        {
            button.HasBeenPlaced = true;
            button.Graphic.Disable();
            StateManager.GoToState(CorrectState);
        }

        #endregion

        #region Venn Button Listeners

        /// <summary>
        /// Finds the pressed button by comparing the sender with each button's graphic. If none
        /// matches, _buttonPressed keeps its previous value.
        /// </summary>
        private void VennButtonGraphicOnPressBegan(object sender, PressEventArgs pressEventArgs)
        {
            for (int i = 0; i < _vennButtons.Count; i++)
            {
                if (sender == _vennButtons[i].Graphic)
                {
                    _buttonPressed = i;
                    break;
                }
            }
        }

        /// <summary>
        /// Only the enabled region under the pointer is highlighted. Where regions overlap, left
        /// wins over center and center wins over right.
        /// </summary>
        private void VennButtonGraphicOnPressMoved(object sender, PressEventArgs pressEventArgs)
        {
            // Add highlighting as mouse is hovering over regions during drag
            if (_vennLeft.HitTest(pressEventArgs.Point) && _vennLeft.IsEnabled)
            {
                _vennLeft.Highlight();
                _vennCenter.Unhighlight();
                _vennRight.Unhighlight();
            }
            else if (_vennCenter.HitTest(pressEventArgs.Point) && _vennCenter.IsEnabled)
            {
                _vennLeft.Unhighlight();
                _vennCenter.Highlight();
                _vennRight.Unhighlight();
            }
            else if (_vennRight.HitTest(pressEventArgs.Point) && _vennRight.IsEnabled)
            {
                _vennLeft.Unhighlight();
                _vennCenter.Unhighlight();
                _vennRight.Highlight();
            }
            else
            {
                _vennLeft.Unhighlight();
                _vennCenter.Unhighlight();
                _vennRight.Unhighlight();
            }
        }

        /// <summary>
        /// A drop is judged by the same hit order as hovering. A drop outside every enabled region
        /// just returns the button to its slot and does not count as a miss.
        /// </summary>
        private void VennButtonGraphicOnPressEnded(object sender, PressEventArgs pressEventArgs)
        {
            if (_vennLeft.HitTest(pressEventArgs.Point) && _vennLeft.IsEnabled)
            {
                VennLeftDrop();
            }
            else if (_vennCenter.HitTest(pressEventArgs.Point) && _vennCenter.IsEnabled)
            {
                VennCenterDrop();
            }
            else if (_vennRight.HitTest(pressEventArgs.Point) && _vennRight.IsEnabled)
            {
                VennRightDrop();
            }
            else
            {
                _vennButtons[_buttonPressed].ReturnToStartPos();
            }
        }
        #endregion

        #region Audio Events
        /// <summary>
        /// Flashes the glossary box's close button while the click-here prompt plays, matched by
        /// audio name, and then defers to the base handler. The stopped override below stops the
        /// flashing the same way.
        /// </summary>
        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            var name = e.Audio.AudioName;
            if (name == "MKOA_clickhere")
                _glossBoxClose.StartFlashing();

            base.AudioManager_AudioStarted(sender, e);
        }

        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            var name = e.Audio.AudioName;
            if (name == "MKOA_clickhere")
                _glossBoxClose.StopFlashing();

            base.AudioManager_AudioStopped(sender, e);
        }
        #endregion
    }
}
