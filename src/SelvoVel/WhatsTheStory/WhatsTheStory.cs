/*
 * Runs a guided reading activity as a state machine: an intro video and story-map introduction, a
 * book whose title page lists glossary words, narrated page reading with word highlighting, and a
 * drag-and-drop quiz that fills in the four parts of a story map. Each [State] method is
 * re-entered once per interaction, and the switch on StateManager.Interaction picks the step.
 * Event handlers move control between states with GoToState, for example glossary presses,
 * page-curl presses, drag drops and the MoveOn button. Fields carry data between states:
 * _numTimesVisitedState6 selects the quiz part, and _previousState and _previousInteraction let
 * the glossary box return to where it was opened. InitializeBook must run, in IntroductionState
 * interaction 13, before the reading and quiz states, which use _book, _dictWords and
 * _wordInstances.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using SelvoVel.Extensions;
using SelvoVel.Passage;
using QuaviTix;
using QuaviTix.Effects;
using ValneRex.Attributes;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Sprites;
using ValneRex.Static;

namespace SelvoVel.WhatsTheStory
{
    /// <summary>
    /// Activity whose flow is split into twelve numbered states. Dataset parity picks between two
    /// story-map layouts and two finales. Dataset 9 adds hand-placed click boxes, and dataset 4
    /// leaves two pages without illustrations.
    /// </summary>
    [ProductFeature(Interface.Enum.Product.Basic)]
    [ActivityVisibility(Interface.Enum.ReleaseLevel.Production, Interface.Enum.ReleaseVisibility.Visible)]
    public class WhatsTheStory : Activity
    {
        #region Constants
        /// <summary>
        /// State ids bound to the methods through [State] attributes and passed to
        /// StateManager.GoToState. Each value identifies exactly one state method below.
        /// </summary>
        protected const int INTRODUCTION_STATE         = 1;
        protected const int GLOSSARY_WORDS_STATE       = 2;
        protected const int READ_BOOK_STATE            = 3;
        protected const int END_BOOK_STATE             = 4;
        protected const int SHOW_GLOSSARY_BOX_STATE    = 5;
        protected const int STORYMAP_STATE             = 6;
        protected const int MULTIPLE_CHOICE_STATE      = 7;
        protected const int FIRST_INCORRECT_STATE      = 8;
        protected const int SECOND_INCORRECT_STATE     = 9;
        protected const int CORRECT_CHOICE_STATE       = 10;
        protected const int ODD_DATASET_FINALE_STATE   = 11;
        protected const int EVEN_DATASET_FINALE_STATE  = 12;

        /// <summary>
        /// All three highlight colours are the same orange. The multiple-choice colour becomes the
        /// glow on the close_* detail graphics, the glossary colour is used for glossary words,
        /// definitions and answer texts, and the page colour is used for narrated page text.
        /// </summary>
        private readonly Color MULTIPLE_CHOICE_BOX_HIGHLIGHT_COLOR = Colors.DarkOrange;
        private readonly Color GLOSSARY_TEXT_HIGHLIGHT_COLOR       = Colors.DarkOrange;
        private readonly Color PAGE_TEXT_HIGHLIGHT_COLOR           = Colors.DarkOrange;
        /// <summary>
        /// Top-left screen position, used for full-screen graphics such as the background, the
        /// story maps and the intro video.
        /// </summary>
        private readonly Point ORIGIN                              = new Point(0, 0);

        /// <summary>
        /// Shared ZIndex for book text, illustrations, dataset 9 click boxes and the large
        /// correct-answer text, so they draw above the story map and the gray overlay.
        /// </summary>
        private const int TEXT_AND_GRAPHICS_ZINDEX                 = 10;
        #endregion

        #region Audio Members
        /// <summary>
        /// Audio fields are created in the state that first needs them and stay null until then.
        /// _final2 is loaded only by EvenDatasetFinaleState. _letsGo is loaded in
        /// OddDatasetFinaleState interaction 0, which even datasets also pass through before the
        /// even finale.
        /// </summary>
        private IAudio _final2;
        private IAudio _letsGo;

        /// <summary>
        /// _introAudio holds "intro_second" in even datasets and "intro_already" in odd ones. The
        /// four part intros and _introPractice are loaded only for odd datasets, because only
        /// interactions 5–9 play them.
        /// </summary>
        private IAudio _introAudio;
        private IAudio _introSet;
        private IAudio _introChar;
        private IAudio _introProb;
        private IAudio _introSol;
        private IAudio _introPractice;

        /// <summary>
        /// Played in IntroductionState interactions 15 and 16. The start and stop of "glos_click"
        /// also make the unclicked glossary words flash and then highlight again, through the
        /// AudioManager handlers.
        /// </summary>
        private IAudio _glosIntro;
        private IAudio _glosClick;

        /// <summary>
        /// _moveon is loaded in ReadBookState, _clickBold in IntroductionState, and _clickHere in
        /// the first StoryMapState visit.
        /// </summary>
        private IAudio _moveon;
        private IAudio _clickBold;
        private IAudio _clickHere;

        /// <summary>
        /// Quiz audio. _question is replaced per part from _storyMapDetailAudios, _timeout
        /// ("drag_answer") is re-created for each question, _feedback is picked per part on a first
        /// wrong drop, and _congrats holds a random congrats clip and later the "final1" clip.
        /// </summary>
        private IAudio _smReady;
        private IAudio _question;
        private IAudio _timeout;
        private IAudio _feedback;
        private IAudio _congrats;

        /// <summary>
        /// "clickX" prompts the user to close the glossary box. Its start and stop flash and stop
        /// flashing the close button.
        /// </summary>
        private IAudio _clickX;

        private IAudio _correctAudio;
        private IAudio _incorrectAudio;

        /// <summary>
        /// Sequence of "sorry" then "try_this_one". The second clip's start and stop flash and stop
        /// flashing the box that holds the correct answer.
        /// </summary>
        private AudioSequence _sorry;

        /// <summary>
        /// Last instruction saved when the glossary box opens. CloseGlossaryButtonPressed restores
        /// it so a replay instruction repeats the prompt that was current before the box.
        /// </summary>
        private AudioSequence _lastInstructionAudio;
        #endregion

        #region Graphics Members
        /// <summary>
        /// Full-screen background. In odd datasets it is the parent of the map parts and arrows,
        /// while in even datasets the parts have no parent.
        /// </summary>
        private IGraphic _background;

        /// <summary>
        /// Story-map background and its four regions. The regions are quizzed in the order setting,
        /// characters, problem, solution through _storyMapParts.
        /// </summary>
        private IGraphic _storymapBg;
        private IGraphic _setGraphic;
        private IGraphic _charGraphic;
        private IGraphic _probGraphic;
        private IGraphic _solGraphic;

        /// <summary>
        /// _flourish, _titlepage and _openBook feed the book graphics. _pageButton is the page curl
        /// with its highlight child. _arrows exists only in odd datasets. _currentRegion is the map
        /// part being quizzed on the current StoryMapState visit.
        /// </summary>
        private IGraphic _flourish;
        private IGraphic _titlepage;
        private IGraphic _openBook;
        private IGraphic _currentRegion;
        private IGraphic _pageButton;
        private IGraphic _arrows;

        /// <summary>
        /// _detailBg is built on the first quiz question and stays non-null afterwards, so
        /// MultipleChoiceState uses it as a created-once flag. _detailGraphic is the close_*
        /// graphic for the current part and the drop target.
        /// </summary>
        private IGraphic _detailBg;
        private IGraphic _detailGraphic;

        /// <summary>
        /// Three draggable answer buttons shared by all four questions. Their event handlers are
        /// attached once, on the first question.
        /// </summary>
        private IGraphic _button1;
        private IGraphic _button2;
        private IGraphic _button3;
        #endregion

        #region Text Members
        /// <summary>
        /// _title shows the book title on the quiz map. The *Complete texts are the even-dataset
        /// example map, filled from the completed-map data.
        /// </summary>
        private IText _title;
        private IText _titleComplete;

        private IText _setComplete;
        private IText _charComplete;
        private IText _probComplete;
        private IText _solComplete;

        /// <summary>
        /// _currentTextBox is the text of the button being dragged, set on press. _correctTextBox
        /// is the box whose text equals _correct, which flashes during "try_this_one".
        /// </summary>
        private IText _currentTextBox;
        private IText _correctTextBox;

        /// <summary>
        /// Answer texts written onto the map after each correct answer, one per part. _correctText
        /// is the large answer display shown after a correct drop.
        /// </summary>
        private IText _setText;
        private IText _charText;
        private IText _probText;
        private IText _solText;
        private IText _correctText;

        /// <summary>
        /// Texts on the three answer buttons. They are created again for every question as children
        /// of the buttons.
        /// </summary>
        private IText _text1;
        private IText _text2;
        private IText _text3;
        #endregion

        #region Video Members
        /// <summary>
        /// Intro video. It is played in IntroductionState interaction 2 and disposed in interaction
        /// 3.
        /// </summary>
        private IVideo _intro;
        #endregion

        #region Other Members
        /// <summary>
        /// Location of the dragged button when the press began. Drops outside the target and graded
        /// drops move the button back here.
        /// </summary>
        private Point _lastBoxPoint;

        /// <summary>
        /// Glossary word last pressed on the title page. GlossaryWordsState reads its word and
        /// definition audio.
        /// </summary>
        private GlossaryWord _clicked;

        /// <summary>
        /// Black 800 × 600 overlay at 65% opacity that dims the map during a question. _detailBg
        /// and the buttons are its children.
        /// </summary>
        private IRectangleSprite _grayBackground;

        /// <summary>
        /// Answer button most recently pressed. The correct and incorrect states gray it, lock it
        /// and move it back.
        /// </summary>
        private StoryMapButton _clickedButton;

        private SimplePassageBook _book;

        private SmallPassageGlossary _glossaryBox;

        /// <summary>
        /// Glossary entries keyed by the glossary word text from the data. Filled in
        /// InitializeTitlePage and looked up by GlossaryWordPressed and ClickBoxPressed.
        /// </summary>
        private Dictionary<string, GlossaryWord> _dictWords;
        /// <summary>
        /// Choice audio keyed by the choice text, so the lookup still works after _texts is
        /// shuffled.
        /// </summary>
        private Dictionary<string, IAudio> _choiceAudio;
        /// <summary>
        /// Count of how many times each cue word has been spoken so far. Page narration and
        /// definition narration share it and reset it at their boundaries.
        /// </summary>
        private Dictionary<string, int> _wordInstances;
        /// <summary>
        /// Maps each word of a multi-word clickable phrase to the whole phrase.
        /// </summary>
        private Dictionary<string, string> _wordToPhrase;
        /// <summary>
        /// Dataset 9 only: maps each click box to the clickable word it covers.
        /// </summary>
        private Dictionary<IRectangleSprite, string> _clickBoxToWord;

        /// <summary>
        /// Per-question and per-part lists. _storyMapParts, _storyMapDetailGraphics,
        /// _storyMapDetailAudios and _storyMapText are all indexed by part, from 0 for the setting
        /// to 3 for the solution.
        /// </summary>
        private List<StoryMapButton> _buttons;
        private List<IGraphic> _storyMapParts;
        private List<IGraphic> _storyMapDetailGraphics;
        private List<IAudio> _storyMapDetailAudios;
        private List<IText> _storyMapText;
        /// <summary>
        /// Sprites shown and hidden together. It grows over time: the completed texts are added in
        /// IntroductionState interaction 11 and _title on the first StoryMapState visit.
        /// </summary>
        private List<ISprite> _storyMap;
        private List<IRectangleSprite> _clickBoxes;
        /// <summary>
        /// The current question's three choice texts in shuffled display order. Index i is shown on
        /// button i + 1.
        /// </summary>
        private List<string> _texts;

        /// <summary>
        /// _state3Visited is set when reading starts and guards the page-curl branch in the
        /// "moveon" stop handler. _isMoveOnButtonEnabled records the MoveOn state while the
        /// glossary box is open.
        /// </summary>
        private bool _evenDataset;
        private bool _state3Visited;
        private bool _isMoveOnButtonEnabled;

        /// <summary>
        /// _pageNumber is the current 1-based data page (one book spread) and _numPages is the data
        /// page count. _numTimesVisitedState6 counts StoryMapState visits and runs from 1 to 4
        /// during the quiz. _clickedIncorrect counts wrong drops on the current question.
        /// _wordIndex counts cue points in the current page narration.
        /// </summary>
        private int _numPages;
        private int _pageNumber;
        private int _numTimesVisitedState6;
        private int _clickedIncorrect;
        private int _previousState;
        private int _previousInteraction;
        private int _wordIndex;

        /// <summary>
        /// _prefix supplies the audio name prefix per part. _correct is the correct choice text of
        /// the current question, and grading and display compare against it.
        /// </summary>
        private string[] _prefix;
        private string _correct;

        /// <summary>
        /// Dataset content (book text, glossary, map answers) for the current DataSet.
        /// </summary>
        private readonly WhatsTheStoryDatasetData _data;
        #endregion

        #region Constructor
        /// <summary>
        /// Wraps the framework's dynamic data provider and binds it to the current DataSet. Every
        /// _data getter reads from this pair.
        /// </summary>
        public WhatsTheStory(ActivityDependencies dependencies) : base(dependencies)
        {
            var provider = new WhatsTheStoryDataProvider(DynamicDataProvider);
            _data = new WhatsTheStoryDatasetData(provider, DataSet);
        }
        #endregion

        #region Test Accessors
        /// <summary>
        /// Test accessors expose internal fields to subclasses only, for inspecting state. They
        /// return the live objects, which may be null before the state that creates them has run.
        /// </summary>
        protected WhatsTheStoryDatasetData Test_Data
        {
            get { return _data; }
        }

        protected IGraphic Test_SettingGraphic
        {
            get { return _setGraphic; }
        }

        protected IGraphic Test_CharactersGraphic
        {
            get { return _charGraphic; }
        }

        protected IGraphic Test_ProblemGraphic
        {
            get { return _probGraphic; }
        }

        protected IGraphic Test_SolutionGraphic
        {
            get { return _solGraphic; }
        }

        protected Dictionary<string, GlossaryWord> Test_DictionaryOfWords
        {
            get { return _dictWords; }
        }

        protected IGraphic Test_PageCurl
        {
            get { return _pageButton; }
        }

        protected SimplePassageBook Test_Book
        {
            get { return _book; }
        }

        protected ISprite Test_StoryMapBig
        {
            get { return _storymapBg; }
        }

        protected List<StoryMapButton> Test_Buttons
        {
            get { return _buttons; }
        }

        protected List<IRectangleSprite> Test_ClickBoxes
        {
            get { return _clickBoxes; }
        }

        protected List<IGraphic> Test_StoryMapDetailGraphics
        {
            get { return _storyMapDetailGraphics; }
        }

        protected SmallPassageGlossary Test_GlossaryBox
        {
            get { return _glossaryBox; }
        }

        protected int Test_numbPages
        {
            get { return _numPages; }
        }

        protected int Test_pageNumber
        {
            get { return _pageNumber; }
        }
        #endregion

        /// <summary>
        /// Runs from setup to glossary practice. Interaction 0 builds map, book and intro assets.
        /// Interactions 2–3 play the intro video. Odd datasets narrate each map part in 4–10, while
        /// even datasets jump to 11 to show a completed example map. Both meet at 12, build the
        /// book in 13, read the title in 14, show the glossary words in 15–17, then wait at 18 for
        /// a glossary click.
        /// </summary>
        [State(INTRODUCTION_STATE)]
        public void IntroductionState()
        {
            switch (StateManager.Interaction)
            {
                // Builds everything the intro and the book title page need. All graphics start
                // hidden so later interactions choose when to show them.
                case 0:
                    // Intro
                    _evenDataset = DataSet%2 == 0;
                    _state3Visited = false;

                    _intro = InitializeVideo("intro");

                    _data.GetNumberOfWords();
                    // Created per run here. Both branches below append to it in drawing order,
                    // background first.
                    _storyMap = new List<ISprite>();

                    // Storymap section
                    _background = InitializeGraphic("background", null, false);
                    _background.Location = ORIGIN;
                    _background.Visible = false;
                    _storyMap.Add(_background);

                    // Loaded here, although GlossaryWordsState and ShowGlossaryBoxState are the
                    // ones that play them.
                    _clickBold = InitializeAudio("clickBold", Interface.Enum.AudioType.Stereo, Interface.Enum.AudioRequirement.Automatic, true);
                    _clickX = InitializeAudio("clickX", Interface.Enum.AudioType.Video, Interface.Enum.AudioRequirement.Automatic, true);

                    // Even layout: the quiz texts are centred between x = 502 and 669.5 and the
                    // completed texts between 133 and 302.5. The empty quiz map therefore sits on
                    // the right half and the completed example on the left.
                    if (_evenDataset)
                    {
                        // Unlike the odd branch, the even map graphics get no parent, so each is
                        // shown and hidden only through _storyMap.
                        _storymapBg = InitializeGraphic("two_storymaps", null, false);
                        _storymapBg.Location = ORIGIN;
                        _storymapBg.Visible = false;

                        _setGraphic = InitializeGraphic("sm2_set", null, false);
                        _setGraphic.Location = new Point(598, 89);
                        // Highlight sprites are created without a parent. Highlight and
                        // StartFlashing on the part use them during narration and the quiz.
                        _setGraphic.HighlightSprite = InitializeGraphic("sm2_set_hi", null, false);
                        _setGraphic.Visible = false;

                        _charGraphic = InitializeGraphic("sm2_char", null, false);
                        _charGraphic.Location = new Point(429, 89);
                        _charGraphic.HighlightSprite = InitializeGraphic("sm2_char_hi", null, false);
                        _charGraphic.Visible = false;

                        _probGraphic = InitializeGraphic("sm2_prob", null, false);
                        _probGraphic.Location = new Point(429, 240);
                        _probGraphic.HighlightSprite = InitializeGraphic("sm2_prob_hi", null, false);
                        _probGraphic.Visible = false;

                        _solGraphic = InitializeGraphic("sm2_sol", null, false);
                        _solGraphic.Location = new Point(429, 414);
                        _solGraphic.HighlightSprite = InitializeGraphic("sm2_sol_hi", null, false);
                        _solGraphic.Visible = false;

                        _storyMap.Add(_storymapBg);
                        _storyMap.Add(_setGraphic);
                        _storyMap.Add(_charGraphic);
                        _storyMap.Add(_probGraphic);
                        _storyMap.Add(_solGraphic);

                        // A missing completed-map field shows as blank text instead of passing
                        // null to SetText.
                        var title = _data.GetCompletedStoryMapTitle() ?? "";
                        var setting = _data.GetCompletedStoryMapSetting() ?? "";
                        var character = _data.GetCompletedStoryMapCharacter() ?? "";
                        var problem = _data.GetCompletedStoryMapProblem() ?? "";
                        var solution = _data.GetCompletedStoryMapSolution() ?? "";

                        _titleComplete = InitializeText();
                        _titleComplete.VerticalContentAlignment = VerticalContentAlignment.Center;
                        _titleComplete.FontSize = 18;
                        _titleComplete.Width = 258;
                        _titleComplete.Height = 49;
                        _titleComplete.SetText(title);
                        // Centres the text on x = 218 by shifting it left by half its natural
                        // width. The other completed-map texts use the same pattern.
                        _titleComplete.Location = new Point(218 - _titleComplete.NaturalWidth/2, 16.5);

                        _setComplete = InitializeText();
                        _setComplete.VerticalContentAlignment = VerticalContentAlignment.Center;
                        _setComplete.FontSize = 18;
                        _setComplete.Width = 117;
                        _setComplete.Height = 85;
                        _setComplete.SetText(setting);
                        _setComplete.Location = new Point(302.5 - _setComplete.NaturalWidth/2, 111);

                        _charComplete = InitializeText();
                        _charComplete.VerticalContentAlignment = VerticalContentAlignment.Center;
                        _charComplete.FontSize = 18;
                        _charComplete.Width = 118;
                        _charComplete.Height = 85;
                        _charComplete.SetText(character);
                        _charComplete.Location = new Point(133 - _charComplete.NaturalWidth/2, 111);

                        _probComplete = InitializeText();
                        _probComplete.VerticalContentAlignment = VerticalContentAlignment.Center;
                        _probComplete.FontSize = 18;
                        _probComplete.Width = 286;
                        _probComplete.Height = 111;
                        _probComplete.SetText(problem);
                        _probComplete.Location = new Point(217 - _probComplete.NaturalWidth/2, 263);

                        _solComplete = InitializeText();
                        _solComplete.VerticalContentAlignment = VerticalContentAlignment.Center;
                        _solComplete.FontSize = 18;
                        _solComplete.Width = 286;
                        _solComplete.Height = 110;
                        _solComplete.SetText(solution);
                        _solComplete.Location = new Point(218 - _solComplete.NaturalWidth/2, 439);

                        _titleComplete.Visible = false;
                        _setComplete.Visible = false;
                        _charComplete.Visible = false;
                        _probComplete.Visible = false;
                        _solComplete.Visible = false;

                        // Even datasets have a single intro clip for the example map and no
                        // per-part narration.
                        _introAudio = InitializeAudio("intro_second", Interface.Enum.AudioType.Audio, Interface.Enum.AudioRequirement.Automatic, true);
                    }
                    else
                    {
                        // In odd datasets, the map parts are children of _background, so they move
                        // and show together with it.
                        _storymapBg = InitializeGraphic("storymap_bg", _background, false);
                        _storymapBg.Location = ORIGIN;
                        _storymapBg.Visible = false;

                        _setGraphic = InitializeGraphic("sm_set", _background, false);
                        _setGraphic.Location = new Point(421,93);
                        _setGraphic.HighlightSprite = InitializeGraphic("sm_set_hi", null, false);
                        _setGraphic.Visible = false;

                        _charGraphic = InitializeGraphic("sm_char", _background, false);
                        _charGraphic.Location = new Point(129,93);
                        _charGraphic.HighlightSprite = InitializeGraphic("sm_char_hi", null, false);
                        _charGraphic.Visible = false;

                        _probGraphic = InitializeGraphic("sm_prob", _background, false);
                        _probGraphic.Location = new Point(68,233);
                        _probGraphic.HighlightSprite = InitializeGraphic("sm_prob_hi", null, false);
                        _probGraphic.Visible = false;

                        _solGraphic = InitializeGraphic("sm_sol", _background, false);
                        _solGraphic.Location = new Point(68,399);
                        _solGraphic.HighlightSprite = InitializeGraphic("sm_sol_hi", null, false);
                        _solGraphic.Visible = false;

                        // The arrows graphic exists only in the odd layout and is added to
                        // _storyMap right after the map background.
                        _arrows = InitializeGraphic("arrows", _background, false);
                        _arrows.Location = ORIGIN;
                        _arrows.Visible = false;

                        _storyMap.Add(_storymapBg);
                        _storyMap.Add(_arrows);
                        _storyMap.Add(_setGraphic);
                        _storyMap.Add(_charGraphic);
                        _storyMap.Add(_probGraphic);
                        _storyMap.Add(_solGraphic);

                        // Narration for odd-dataset interactions 4–9: a general intro, then one
                        // clip for each part, then one for practice.
                        _introAudio = InitializeAudio("intro_already", Interface.Enum.AudioType.Audio, Interface.Enum.AudioRequirement.Automatic, true);
                        _introSet = InitializeAudio("intro_set", Interface.Enum.AudioType.Audio, Interface.Enum.AudioRequirement.Automatic, true);
                        _introChar = InitializeAudio("intro_char", Interface.Enum.AudioType.Audio, Interface.Enum.AudioRequirement.Automatic, true);
                        _introProb = InitializeAudio("intro_prob", Interface.Enum.AudioType.Audio, Interface.Enum.AudioRequirement.Automatic, true);
                        _introSol = InitializeAudio("intro_sol", Interface.Enum.AudioType.Audio, Interface.Enum.AudioRequirement.Automatic, true);
                        _introPractice = InitializeAudio("intro_practice", Interface.Enum.AudioType.Audio, Interface.Enum.AudioRequirement.Automatic, true);
                    }

                    // Book section
                    _flourish = InitializeGraphic("flourish");
                    // The flourish separates the title from the glossary list on the title page.
                    // InitializeTitlePage uses its Height for the layout.
                    _titlepage = InitializeGraphic("titlepage");

                    _glosIntro = InitializeAudio("glos_intro", Interface.Enum.AudioType.Audio, Interface.Enum.AudioRequirement.Automatic, true);
                    _glosClick = InitializeAudio("glos_click", Interface.Enum.AudioType.Audio, Interface.Enum.AudioRequirement.Automatic, true);

                    // The open-book spread and page curl are handed to SimplePassageGraphics in
                    // InitializeBookContents. The curl highlight is its own child, so it moves
                    // with the curl.
                    _openBook = InitializeGraphic("openbook");
                    _pageButton = InitializeGraphic("pagecurl");
                    _pageButton.HighlightSprite = InitializeGraphic("pagecurl_hi", _pageButton);
                    // Created empty here and filled by InitializeTitlePage in interaction 13, so
                    // it must exist before InitializeBook runs.
                    _dictWords = new Dictionary<string, GlossaryWord>();
                    break;

                // Keeps the page curl and its highlight hidden during the intro and map. The book
                // shows them later.
                case 1:
                    _pageButton.Visible = false;
                    _pageButton.HighlightSprite.Visible = false;
                    break;

                // The video is positioned full screen, and the interaction waits on its play
                // event.
                case 2:
                    _intro.Location = ORIGIN;
                    StateManager.WaitFor(_intro.Play());     // Play Intro Video
                    break;

                // The video is no longer needed once it has played.
                case 3:
                    _intro.Dispose();
                    // Even datasets jump to interaction 11, the completed-map walkthrough,
                    // skipping the odd-only narration in 4–10. ODD_DATASET_FINALE_STATE is used
                    // here only as the number 11.
                    if (_evenDataset)
                        StateManager.GoToInteraction(ODD_DATASET_FINALE_STATE);
                    break;

                // Odd path: show the whole map and play the general intro before the part-by-part
                // narration.
                case 4:
                    foreach (var sprite in _storyMap)
                        sprite.Visible = true;

                    StateManager.WaitFor(AudioManager.Play(_introAudio));
                    break;

                // Each part flashes while its narration plays and stops at the start of the next
                // interaction, so only one part flashes at a time.
                case 5:
                    StateManager.WaitFor(AudioManager.Play(_introSet));
                    _setGraphic.StartFlashing();
                    break;

                case 6:
                    _setGraphic.StopFlashing();
                    StateManager.WaitFor(AudioManager.Play(_introChar));
                    _charGraphic.StartFlashing();
                    break;

                case 7:
                    _charGraphic.StopFlashing();
                    StateManager.WaitFor(AudioManager.Play(_introProb));
                    _probGraphic.StartFlashing();
                    break;

                case 8:
                    _probGraphic.StopFlashing();
                    StateManager.WaitFor(AudioManager.Play(_introSol));
                    _solGraphic.StartFlashing();
                    break;

                case 9:
                    _solGraphic.StopFlashing();
                    // Last odd narration clip. No part flashes during it.
                    StateManager.WaitFor(AudioManager.Play(_introPractice));
                    break;

                case 10:
                    // Odd datasets skip to interaction 12, past the even-only completed map.
                    // EVEN_DATASET_FINALE_STATE is used here only as the number 12.
                    StateManager.GoToInteraction(EVEN_DATASET_FINALE_STATE);
                    break;

                // Even path: show the map together with the completed example texts while the even
                // intro clip plays.
                case 11:
                    foreach (var sprite in _storyMap)
                        sprite.Visible = true;

                    // Adds the completed texts to _storyMap so that interaction 12 hides them
                    // along with the map.
                    _storyMap.Add(_titleComplete);
                    _storyMap.Add(_setComplete);
                    _storyMap.Add(_charComplete);
                    _storyMap.Add(_probComplete);
                    _storyMap.Add(_solComplete);

                    _titleComplete.Visible = true;
                    _setComplete.Visible = true;
                    _charComplete.Visible = true;
                    _probComplete.Visible = true;
                    _solComplete.Visible = true;

                    StateManager.WaitFor(AudioManager.Play(_introAudio));
                    break;

                // Both paths hide the map here. In even datasets the list now also hides the
                // completed example texts.
                case 12:
                    foreach (var sprite in _storyMap)
                        sprite.Visible = false;
                    break;

                // Builds the glossary dictionaries, glossary box, title page, pages and glossary
                // word events in that order.
                case 13:
                    InitializeBook();
                    break;

                // Plays the title narration if the book provides one. A null result moves straight
                // on without waiting.
                case 14:
                    AudioWaitEvent audio = _book.PlayTitleAudio();
                    if (audio != null)
                    {
                        StateManager.WaitFor(audio);
                    }
                    break;

                // The glossary words were hidden by SetupGlossaryWordEvents and are revealed here,
                // one text per _dictWords entry.
                case 15:
                    foreach (GlossaryWord word in _dictWords.Values)
                    {
                        word.Word.Visible = true;
                    }
                    StateManager.WaitFor(AudioManager.Play(_glosIntro));
                    break;

                // Played as an instruction so it can be replayed. Its start and stop flash and
                // highlight the unclicked words in the audio handlers.
                case 16:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_glosClick));
                    break;

                // Enables input and the glossary words, then interaction 18 waits for a word's
                // Pressed handler to switch to GlossaryWordsState.
                case 17:
                    EnableUserInput();
                    EnableGlossaryWords();
                    break;

                default:
                    // Interaction 18 lands here and repeats, waiting for glossary clicks.
                    // GlossaryWordsState returns to it while words remain unclicked.
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Entered from a glossary word's Pressed handler with _clicked set. Plays the word and its
        /// definition, and the definition's cue points highlight the text. It then returns to the
        /// intro's waiting interaction, or moves to reading once every word has been clicked.
        /// </summary>
        [State(GLOSSARY_WORDS_STATE)]
        public void GlossaryWordsState()
        {
            switch (StateManager.Interaction)
            {
                case 0:     // Disable user input and glossary words and play glossary word's definition
                    // Stops any prompt still playing, such as "glos_click", before the definition
                    // starts.
                    AudioManager.InterruptAllAudio();

                    DisableUserInput(true);
                    DisableGlossaryWords();
                    // The sequence plays the word clip, then the definition clip. The definition's
                    // Started and CuePointReached handlers from SetupGlossaryWordEvents reset and
                    // advance the highlight.
                    StateManager.WaitFor(AudioManager.Play(InitializeAudioSequence(_clicked.WordAudio, _clicked.DefinitionAudio)));
                    break;

                case 1:     // If all glossary words have been clicked, tell user to click on bold words
                    if (AllGlossaryWordsClicked()) 
                    {
                        StateManager.WaitFor(AudioManager.Play(_clickBold));
                    }
                    break;

                case 2:     // Re-enable user input and glossary words
                    EnableGlossaryWords();
                    EnableUserInput();

                    // The reading stage starts only once every glossary word has been clicked at
                    // least once.
                    if (AllGlossaryWordsClicked()) 
                    {
                        StateManager.GoToState(READ_BOOK_STATE);
                    } 
                    else 
                    {
                        // Interaction 18 of IntroductionState is its default case, which repeats
                        // while it waits for the next word.
                        StateManager.GoToState(INTRODUCTION_STATE, 18);
                    }
                    break;


                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Runs one book spread per pass through interactions 1–5. The page-curl handler raises
        /// _pageNumber and jumps back to interaction 1, so interactions 1–5 repeat for each spread.
        /// On the last spread interaction 5 goes to EndBookState. Dataset 9 adds click boxes over
        /// words on some pages.
        /// </summary>
        [State(READ_BOOK_STATE)]
        public void ReadBookState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput(true);

                    // Page numbering starts at 1 for the first data page. The title page is not
                    // counted.
                    _pageNumber = 1;
                    // One data page is one spread (left and right book pages), so _pageNumber is
                    // compared against this count and not against book page numbers.
                    _numPages = _data.GetNumberOfPages();
                    // Only dataset 9 gets invisible click boxes. In all other datasets _clickBoxes
                    // stays null, and every use of it checks for null first.
                    if (DataSet == 9)
                    {
                        _clickBoxes = new List<IRectangleSprite>();
                        _clickBoxToWord = new Dictionary<IRectangleSprite, string>();
                    }

                    // The handler is attached once, in interaction 0. It ignores presses while a
                    // page turn (interaction 1) is in progress. It removes the previous page's
                    // click boxes before advancing.
                    _pageButton.Pressed += delegate(object s, PressEventArgs e)
                                           {
                                               if (StateManager.Interaction == 1)
                                               {
                                                   return;
                                               }
                                               if (_clickBoxes != null)
                                               {
                                                   foreach (IRectangleSprite clickBox in _clickBoxes)
                                                   {
                                                       clickBox.Dispose();
                                                   }
                                                   _clickBoxes.Clear();
                                                   _clickBoxToWord.Clear();
                                               }
                                               // Advancing stops at the last page. From there, the
                                               // MoveOn button leads on through EndBookState and
                                               // OnMoveOnButton.
                                               if (_pageNumber < _numPages)
                                               {
                                                   _pageNumber++;
                                                   StateManager.GoToInteraction(1);
                                               }
                                           };

                    _state3Visited = true;
                    // Resets the quiz counter so the first StoryMapState visit builds the quiz
                    // resources.
                    _numTimesVisitedState6 = 0;
                    // Loaded once for every page. It plays after the narration on non-last pages
                    // and again in EndBookState.
                    _moveon = InitializeAudio("moveon", Interface.Enum.AudioType.Video, Interface.Enum.AudioRequirement.Automatic, true);
                    break;

                // Turns to the next spread. The page-curl handler ignores presses while this
                // interaction is current.
                case 1:
                    _book.PageTurn(true);
                    break;

                // Input stays off while the paragraphs are narrated. A null event, for a page
                // without audio, skips the wait.
                case 2:
                    DisableUserInput(true);
                    AudioWaitEvent audio = _book.PlayParagraphs();
                    if (audio != null)
                    {
                        StateManager.WaitFor(audio);
                    }
                    break;

                case 3:
                    // The move-on prompt plays on every page except the last. EndBookState plays
                    // it for the last page.
                    if (_pageNumber != _numPages) 
                    {
                        AudioManager.PlayInstruction(_moveon);
                    }
                    // Boxes are built once the page narration is done. The page-curl handler
                    // disposes them when the user leaves the page.
                    if (DataSet == 9) 
                    {
                        List<string> clickableWords = _data.GetClickableWords();
                        // Click boxes are placed by hand for dataset 9 on specific left pages. The
                        // coordinates are screen positions over the bold words. clickableWords
                        // indexes must match the data order.
                        switch (_book.CurrentLeftPage)
                        {
                            // Left page 7 is book page 2i + 1 with i = 3, so data page 4. Its box
                            // covers clickableWords[0].
                            case 7:
                                IRectangleSprite forkClickBox = InitializeRectangleSprite();
                                forkClickBox.Width = 75;
                                forkClickBox.Height = 30;
                                forkClickBox.ZIndex = TEXT_AND_GRAPHICS_ZINDEX;
                                forkClickBox.Location = new Point(178, 381);
                                forkClickBox.Pressed += ClickBoxPressed;
                                forkClickBox.Enable();
                                _clickBoxes.Add(forkClickBox);
                                _clickBoxToWord.Add(forkClickBox, clickableWords[0]);
                                break;
                            // Left page 9 is data page 5, and its box also maps to
                            // clickableWords[0].
                            case 9:
                                IRectangleSprite milClickBox = InitializeRectangleSprite();
                                milClickBox.Width = 75;
                                milClickBox.Height = 30;
                                milClickBox.ZIndex = TEXT_AND_GRAPHICS_ZINDEX;
                                milClickBox.Location = new Point(127, 266);
                                milClickBox.Pressed += ClickBoxPressed;
                                milClickBox.Enable();
                                _clickBoxes.Add(milClickBox);
                                _clickBoxToWord.Add(milClickBox, clickableWords[0]);
                                break;
                            // Left page 11 is data page 6. Two boxes share y = 195: the first maps
                            // to clickableWords[2] and the second to clickableWords[1].
                            case 11:
                                IRectangleSprite libClickBox = InitializeRectangleSprite();
                                libClickBox.Width = 70;
                                libClickBox.Height = 25;
                                libClickBox.ZIndex = TEXT_AND_GRAPHICS_ZINDEX;
                                libClickBox.Location = new Point(107, 195);
                                libClickBox.Pressed += ClickBoxPressed;
                                libClickBox.Enable();
                                _clickBoxes.Add(libClickBox);
                                _clickBoxToWord.Add(libClickBox, clickableWords[2]);
                                IRectangleSprite conClickBox = InitializeRectangleSprite();
                                conClickBox.Width = 55;
                                conClickBox.Height = 25;
                                conClickBox.ZIndex = TEXT_AND_GRAPHICS_ZINDEX;
                                conClickBox.Location = new Point(227, 195);
                                conClickBox.Pressed += ClickBoxPressed;
                                conClickBox.Enable();
                                _clickBoxes.Add(conClickBox);
                                _clickBoxToWord.Add(conClickBox, clickableWords[1]);
                                break;
                        }
                    }
                    break;

                // Input returns only after narration and box setup, so the page curl and bold
                // words respond from here on.
                case 4:
                    _book.Enable();

                    EnableUserInput();
                    break;

                // On earlier pages interaction 5 ends and the default case repeats until the page
                // curl is pressed.
                case 5:
                    // On the last page, the flow moves to the end-of-book state. On earlier pages,
                    // the interaction repeats and waits for the page curl press.
                    if (_pageNumber == _numPages)
                    {
                        StateManager.GoToState(END_BOOK_STATE);
                    }
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Runs after the last spread: it enables and shows the MoveOn button, plays "moveon",
        /// whose start handler flashes MoveOn on the last page, and waits. OnMoveOnButton then
        /// starts the quiz.
        /// </summary>
        [State(END_BOOK_STATE)]
        public void EndBookState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput(true);
                    break;

                case 1:
                    NavBar.EnableButton(Interface.Enum.NavBarButton.MoveOn, false);
                    NavBar.LegacyShow(false);
                    break;

                case 2:
                    // Played as an instruction so it can be replayed. On the last page its start
                    // handler flashes the MoveOn button and not the page curl.
                    StateManager.WaitFor(AudioManager.PlayInstruction(_moveon));
                    break;

                case 3:
                    EnableUserInput();
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Opens the glossary box over the book. It hides the nav bar, dims input and the book, and
        /// attaches the close handler. It then highlights and plays the word, then the definition,
        /// prompts the user to close the box, and waits. CloseGlossaryButtonPressed returns to the
        /// state that opened the box.
        /// </summary>
        [State(SHOW_GLOSSARY_BOX_STATE)]
        public void ShowGlossaryBoxState()
        {
            switch (StateManager.Interaction)
            {
                case 0:     // Hide Navbar, disable user input, and dim book
                    NavBar.LegacyHide(false);
                    // Records whether MoveOn was enabled so that closing the box restores it the
                    // same way.
                    _isMoveOnButtonEnabled = NavBar.IsButtonEnabled(Interface.Enum.NavBarButton.MoveOn);
                    if (_isMoveOnButtonEnabled)
                    {
                        NavBar.DisableButton(Interface.Enum.NavBarButton.MoveOn, true);
                    }
                    DisableUserInput(true);
                    _book.Disable();
                    break;

                case 1:     // Listen for close glossary button event
                    // Attached on every opening and removed by CloseGlossaryButtonPressed, so
                    // exactly one handler is attached while the box is open.
                    _glossaryBox.GlossaryGraphics.CloseGlossaryButton.Pressed += CloseGlossaryButtonPressed;
                    break;

                case 2:     // Play glossary box contents
                    // The word is highlighted while its audio plays. Interaction 3 moves the
                    // highlight to the definition.
                    _glossaryBox.HighlightWord();
                    _glossaryBox.PlayWord();
                    break;

                case 3:     // Dehighlight word and highlight definition
                    _glossaryBox.UnhighlightWord();
                    _glossaryBox.HighlightDefinition();
                    _glossaryBox.PlayDefinition();
                    break;

                case 4:     // Dehighlight definition
                    _glossaryBox.UnhighlightDefinition();
                    break;

                case 5:     // Tell user they must close the glossary box (play clickX)
                    // The start of "clickX" makes the close button flash, and its stop ends the
                    // flashing.
                    StateManager.WaitFor(AudioManager.PlayInstruction(_clickX));
                    break;

                case 6:     // Enable user input
                    EnableUserInput();
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Handles the close press: it restores MoveOn as it was, re-enables input, the book and
        /// any dataset 9 click boxes, restores the saved instruction, and returns to the saved
        /// state and interaction. For example, a bold word pressed while ReadBookState was at
        /// interaction 5 returns there on close.
        /// </summary>
        public void CloseGlossaryButtonPressed(object sender, PressEventArgs args)
        {
            IButtonSprite button = sender as IButtonSprite;
            if (button == null)
                return;
            // Restores the MoveOn button only if it was enabled when the glossary box opened.
            if (_isMoveOnButtonEnabled)
            {
                NavBar.EnableButton(Interface.Enum.NavBarButton.MoveOn, false);
            }

            EnableUserInput();
            _book.Enable();

            // ClickBoxPressed disabled every box when the box opened. They are enabled again here,
            // skipping null entries.
            if (_clickBoxes != null)
            {
                foreach (IRectangleSprite clickBox in _clickBoxes.Where(otherBox => otherBox != null))
                {
                    clickBox.Enable();
                }
            }

            AudioManager.SetLastInstruction(_lastInstructionAudio);

            // Returns to the state and interaction saved when the glossary was opened, either from
            // GlossaryWordPressed or from ClickBoxPressed.
            StateManager.GoToState(_previousState, _previousInteraction);

            // Detaches the handler because ShowGlossaryBoxState attaches it again on every
            // opening. Without this, one close press would run it several times.
            button.Pressed -= CloseGlossaryButtonPressed;
        }

        /// <summary>
        /// Runs one quiz part per visit. The first visit disposes the book and builds the map
        /// texts, detail graphics and audio. Each visit then advances _numTimesVisitedState6, shows
        /// the map, and makes the current region pressable. Pressing it goes to
        /// MultipleChoiceState. CorrectChoiceState brings control back here for the next part.
        /// </summary>
        [State(STORYMAP_STATE)]
        public void StoryMapState()
        {
            switch (StateManager.Interaction)
            {
                case 0:     // Disable user input and move on button
                {
                    
                    NavBar.DisableButton(Interface.Enum.NavBarButton.MoveOn, true);
                    DisableUserInput(true);
                        
                    // Visit 1 builds the quiz resources once. Later visits reuse them, and the
                    // counter selects which part (set, char, prob, sol) is quizzed.
                    if (_numTimesVisitedState6 == 0) 
                    {
                        // Reading is over, so the book's sprites are released before the quiz
                        // layout is built.
                        _book.Dispose();

                        _clickHere = InitializeAudio("click_here", Interface.Enum.AudioType.Video, Interface.Enum.AudioRequirement.Automatic, true);
                        _smReady = InitializeAudio("ready", Interface.Enum.AudioType.Video, Interface.Enum.AudioRequirement.Automatic, true);

                        // Audio name prefix per part. For example, visit 2 builds "char1", "char2"
                        // and "char3", since a string plus an int concatenates.
                        _prefix = new[] {"set", "char", "prob", "sol"};

                        // The title is centred on the map. Its x centre depends on the layout
                        // chosen below.
                        _title = InitializeText();
                        _title.VerticalContentAlignment = VerticalContentAlignment.Center;
                        _title.Height = 49;
                        _title.FontSize = 18;
                        _title.SetText(_data.GetBookTitle());
                        _setText = InitializeText();
                        _charText = InitializeText();
                        _probText = InitializeText();
                        _solText = InitializeText();
                        _setText.VerticalContentAlignment = VerticalContentAlignment.Center;
                        _charText.VerticalContentAlignment = VerticalContentAlignment.Center;
                        _probText.VerticalContentAlignment = VerticalContentAlignment.Center;
                        _solText.VerticalContentAlignment = VerticalContentAlignment.Center;

                        // Even layout: the answers go on the right-hand map, centred between x =
                        // 502 and 669.5, with font size 18.
                        if (_evenDataset)
                        {
                            _title.Width = 258;
                            _title.Location = new Point(585 - _title.NaturalWidth/2, 16.5);

                            _setText.FontSize = 18;
                            _setText.Width = 117;
                            _setText.Height = 85;
                            _setText.SetText(_data.GetSettingCorrectText());
                            _setText.Location = new Point(669.5 - _setText.NaturalWidth/2, 111);

                            _charText.FontSize = 18;
                            _charText.Width = 118;
                            _charText.Height = 85;
                            _charText.SetText(_data.GetCharacterCorrectText());
                            _charText.Location = new Point(502 - _charText.NaturalWidth/2, 111);

                            _probText.FontSize = 18;
                            _probText.Width = 286;
                            _probText.Height = 111;
                            _probText.SetText(_data.GetProblemCorrectText());
                            _probText.Location = new Point(586 - _probText.NaturalWidth/2, 263);

                            _solText.FontSize = 18;
                            _solText.Width = 286;
                            _solText.Height = 110;
                            _solText.SetText(_data.GetSolutionCorrectText());
                            _solText.Location = new Point(586 - _solText.NaturalWidth/2, 439);
                        }
                        else
                        {
                            _title.Width = 389;
                            _title.Location = new Point(394.5 - _title.NaturalWidth/2, 16);

                            _setText.FontSize = 20;
                            _setText.Width = 223;
                            _setText.Height = 87;
                            _setText.SetText(_data.GetSettingCorrectText());
                            _setText.Location = new Point(541.5 - _setText.NaturalWidth/2, 115);

                            _charText.FontSize = 20;
                            _charText.Width = 223;
                            _charText.Height = 87;
                            _charText.SetText(_data.GetCharacterCorrectText());
                            _charText.Location = new Point(249.5 - _charText.NaturalWidth/2, 115);

                            _probText.FontSize = 20;
                            _probText.Width = 632;
                            _probText.Height = 110;
                            _probText.SetText(_data.GetProblemCorrectText());
                            _probText.Location = new Point(394 - _probText.NaturalWidth/2, 259);

                            _solText.FontSize = 20;
                            _solText.Width = 632;
                            _solText.Height = 110;
                            _solText.SetText(_data.GetSolutionCorrectText());
                            _solText.Location = new Point(394 - _solText.NaturalWidth/2, 425);
                        }

                        // Added to the shared list so interaction 1 shows the title with the map.
                        _storyMap.Add(_title);

                        // Close-up graphics for each part, used as drop targets. The glow colour
                        // shows when a dragged button hovers over one.
                        var closeSet = InitializeGraphic("close_set");
                        closeSet.HighlightEffect = new GlowEffect { GlowColor = MULTIPLE_CHOICE_BOX_HIGHLIGHT_COLOR };
                        closeSet.Visible = false;

                        var closeChar = InitializeGraphic("close_char");
                        closeChar.HighlightEffect = new GlowEffect { GlowColor = MULTIPLE_CHOICE_BOX_HIGHLIGHT_COLOR };
                        closeChar.Visible = false;

                        var closeProb = InitializeGraphic("close_prob");
                        closeProb.HighlightEffect = new GlowEffect { GlowColor = MULTIPLE_CHOICE_BOX_HIGHLIGHT_COLOR };
                        closeProb.Visible = false;

                        var closeSol = InitializeGraphic("close_sol");
                        closeSol.HighlightEffect = new GlowEffect { GlowColor = MULTIPLE_CHOICE_BOX_HIGHLIGHT_COLOR };
                        closeSol.Visible = false;

                        // These four lists, _prefix and _storyMapText all use the same part order,
                        // and each is indexed by visit − 1.
                        _storyMapParts = new List<IGraphic>() { _setGraphic, _charGraphic, _probGraphic, _solGraphic };
                        _storyMapDetailGraphics = new List<IGraphic>() { closeSet, closeChar, closeProb, closeSol };

                        _storyMapDetailAudios = new List<IAudio>()
                            { 
                                InitializeAudio("map_setting", Interface.Enum.AudioType.Stereo, Interface.Enum.AudioRequirement.Automatic, true),
                                InitializeAudio("map_character", Interface.Enum.AudioType.Stereo, Interface.Enum.AudioRequirement.Automatic, true),
                                InitializeAudio("map_problem", Interface.Enum.AudioType.Stereo, Interface.Enum.AudioRequirement.Automatic, true),
                                InitializeAudio("map_solution", Interface.Enum.AudioType.Stereo, Interface.Enum.AudioRequirement.Automatic, true),
                            };

                        _storyMapText = new List<IText>()
                            {
                                _setText,
                                _charText,
                                _probText,
                                _solText
                            };

                        foreach (var txt in _storyMapText)
                        {
                            txt.Visible = false;
                        }
                    }
                    _numTimesVisitedState6++;
                    // Visits 1–4 map to setting, characters, problem and solution. A fifth visit
                    // would be out of range, and CorrectChoiceState goes to the finale after visit
                    // 4 to prevent it.
                    _currentRegion = _storyMapParts.ElementAt(_numTimesVisitedState6 - 1);
                }
                break;

                case 1:     // Display everything
                    // In even datasets this also shows the completed example texts added in
                    // IntroductionState interaction 11, so the example stays beside the map being
                    // filled.
                    foreach (var sprite in _storyMap)
                        sprite.Visible = true;
                    break;

                // The "ready" clip plays only before the first part.
                case 2:     // Wait for ready audio
                    if (_numTimesVisitedState6 == 1) 
                    {
                        StateManager.WaitFor(AudioManager.Play(_smReady));
                    }
                    break;

                // Its start flashes _currentRegion, and its stop ends the flashing and highlights
                // the region again.
                case 3:     // Wait for click here audio
                    StateManager.WaitFor(AudioManager.PlayInstruction(_clickHere));
                    break;

                case 4:     // Create event handlers for click events for the current region
                    // Handlers are added on each visit to a new region. Earlier regions keep their
                    // handlers but were disabled in MultipleChoiceState.
                    _currentRegion.PressBegan += (s, e) => _currentRegion.Unhighlight();

                    _currentRegion.PressEnded += (s, e) => _currentRegion.Highlight();

                    // Pressing the highlighted region opens the three-choice question for this
                    // part.
                    _currentRegion.Pressed += (s, e) =>
                                              {
                                                  _currentRegion.Unhighlight();
                                                  StateManager.GoToState(MULTIPLE_CHOICE_STATE);
                                              };

                    // Highlight the current region and enable it
                    _currentRegion.Highlight();
                    _currentRegion.Enable();
                    EnableUserInput();
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Shows one three-choice question for the current part. Interaction 0 builds or reuses the
        /// overlay and buttons and loads the correct text, distractors and audio. Interaction 1
        /// shows them and plays the question. Interaction 2 wires dragging on the first question
        /// only. Drops on the detail graphic go to CorrectChoiceState, FirstIncorrectState or
        /// SecondIncorrectState.
        /// </summary>
        [State(MULTIPLE_CHOICE_STATE)]
        public void MultipleChoiceState()
        {
            switch (StateManager.Interaction)
            {
                case 0:     // Configure state and disable currentregion
                    DisableUserInput(true);
                    // The region is disabled so it cannot be pressed again while its question is
                    // open.
                    _currentRegion.Disable();

                    // _detailBg works as a created-once flag. The gray overlay and the three drag
                    // buttons are built on the first quiz only and reused for later questions.
                    if (_detailBg == null)
                    {
                        // Built once. CorrectChoiceState hides it, and the next question shows it
                        // again.
                        _grayBackground = InitializeRectangleSprite();
                        _grayBackground.SetColor(Colors.Black);
                        _grayBackground.Opacity = 0.65;
                        _grayBackground.Width = 800;
                        _grayBackground.Height = 600;
                        _grayBackground.Location = new Point(0, 0);
                        _grayBackground.Visible = false;

                        // The detail background reuses the "storymap_bg" graphic as a child of the
                        // overlay.
                        _detailBg = InitializeGraphic("storymap_bg", _grayBackground);
                        _detailBg.Location = ORIGIN;

                        _buttons = new List<StoryMapButton>(3);

                        // The buttons sit in one row at x = 40, 278 and 515 and are draggable.
                        // ZIndex 1 keeps them above the detail graphic, which is set to 0.
                        _button1 = InitializeGraphic("sm_button", _detailBg, true);
                        _button1.ZIndex = 1;
                        _button1.Location = new Point(40, 387);
                        _button1.HighlightSprite = InitializeGraphic("sm_button_hi", _button1);
                        _button1.Dragging.IsEnabled = true;

                        _button2 = InitializeGraphic("sm_button", _detailBg, true);
                        _button2.ZIndex = 1;
                        _button2.Location = new Point(278, 387);
                        _button2.HighlightSprite = InitializeGraphic("sm_button_hi", _button2);
                        _button2.Dragging.IsEnabled = true;

                        _button3 = InitializeGraphic("sm_button", _detailBg, true);
                        _button3.ZIndex = 1;
                        _button3.Location = new Point(515, 387);
                        _button3.HighlightSprite = InitializeGraphic("sm_button_hi", _button3);
                        _button3.Dragging.IsEnabled = true;
                    }
                    // Each question starts with no wrong drops, so the first wrong drop always
                    // gives topic feedback.
                    _clickedIncorrect = 0;

                    _grayBackground.Visible = true;
                    _detailGraphic = _storyMapDetailGraphics[_numTimesVisitedState6 - 1];
                    _detailGraphic.ChangeParentTo(_detailBg, false);   //make sure it is on top of gray filler graphic so it shows, through semitransparent background
                    _detailGraphic.ZIndex = 0; //make sure semi-transparent background can fill everything behind it
                    _question = _storyMapDetailAudios[_numTimesVisitedState6 - 1];
                    // Re-created for each question. Its start and stop flash and stop flashing the
                    // detail graphic.
                    _timeout = InitializeAudio("drag_answer", Interface.Enum.AudioType.Video, Interface.Enum.AudioRequirement.Automatic, true);

                    _choiceAudio = new Dictionary<string, IAudio>(3);
                    // Each case loads the part's correct text, two distractors and their audio. If
                    // two of the three texts are equal, the dictionary initializer throws for the
                    // duplicate key.
                    switch (_numTimesVisitedState6)
                    {
                        case 1:
                            // The correct text is kept for grading by text and for the large
                            // display in CorrectChoiceState.
                            _correct = _data.GetSettingCorrectText();
                            _texts = new List<string> {_data.GetSettingCorrectText(), _data.GetSettingDistractor1(), _data.GetSettingDistractor2()};
                            _choiceAudio = new Dictionary<string, IAudio>
                                           {
                                               {_data.GetSettingCorrectText(), InitializeAudio(_prefix[_numTimesVisitedState6 - 1] + 1, Interface.Enum.AudioType.Video, Interface.Enum.AudioRequirement.Automatic, true)},
                                               {_data.GetSettingDistractor1(), InitializeAudio(_prefix[_numTimesVisitedState6 - 1] + 2, Interface.Enum.AudioType.Video, Interface.Enum.AudioRequirement.Automatic, true)},
                                               {_data.GetSettingDistractor2(), InitializeAudio(_prefix[_numTimesVisitedState6 - 1] + 3, Interface.Enum.AudioType.Video, Interface.Enum.AudioRequirement.Automatic, true)}
                                           };
                            break;
                        case 2:
                            _correct = _data.GetCharacterCorrectText();
                            _texts = new List<string> {_data.GetCharacterCorrectText(), _data.GetCharacterDistractor1(), _data.GetCharacterDistractor2()};
                            _choiceAudio = new Dictionary<string, IAudio>
                                           {
                                               {_data.GetCharacterCorrectText(), InitializeAudio(_prefix[_numTimesVisitedState6 - 1] + 1, Interface.Enum.AudioType.Video, Interface.Enum.AudioRequirement.Automatic, true)},
                                               {_data.GetCharacterDistractor1(), InitializeAudio(_prefix[_numTimesVisitedState6 - 1] + 2, Interface.Enum.AudioType.Video, Interface.Enum.AudioRequirement.Automatic, true)},
                                               {_data.GetCharacterDistractor2(), InitializeAudio(_prefix[_numTimesVisitedState6 - 1] + 3, Interface.Enum.AudioType.Video, Interface.Enum.AudioRequirement.Automatic, true)}
                                           };
                            break;
                        case 3:
                            _correct = _data.GetProblemCorrectText();
                            _texts = new List<string> {_data.GetProblemCorrectText(), _data.GetProblemDistractor1(), _data.GetProblemDistractor2()};
                            _choiceAudio = new Dictionary<string, IAudio>
                                           {
                                               {_data.GetProblemCorrectText(), InitializeAudio(_prefix[_numTimesVisitedState6 - 1] + 1, Interface.Enum.AudioType.Video, Interface.Enum.AudioRequirement.Automatic, true)},
                                               {_data.GetProblemDistractor1(), InitializeAudio(_prefix[_numTimesVisitedState6 - 1] + 2, Interface.Enum.AudioType.Video, Interface.Enum.AudioRequirement.Automatic, true)},
                                               {_data.GetProblemDistractor2(), InitializeAudio(_prefix[_numTimesVisitedState6 - 1] + 3, Interface.Enum.AudioType.Video, Interface.Enum.AudioRequirement.Automatic, true)}
                                           };
                            break;
                        case 4:
                            _correct = _data.GetSolutionCorrectText();
                            _texts = new List<string> {_data.GetSolutionCorrectText(), _data.GetSolutionDistractor1(), _data.GetSolutionDistractor2()};
                            _choiceAudio = new Dictionary<string, IAudio>
                                           {
                                               {_data.GetSolutionCorrectText(), InitializeAudio(_prefix[_numTimesVisitedState6 - 1] + 1, Interface.Enum.AudioType.Video, Interface.Enum.AudioRequirement.Automatic, true)},
                                               {_data.GetSolutionDistractor1(), InitializeAudio(_prefix[_numTimesVisitedState6 - 1] + 2, Interface.Enum.AudioType.Video, Interface.Enum.AudioRequirement.Automatic, true)},
                                               {_data.GetSolutionDistractor2(), InitializeAudio(_prefix[_numTimesVisitedState6 - 1] + 3, Interface.Enum.AudioType.Video, Interface.Enum.AudioRequirement.Automatic, true)}
                                           };
                            break;
                    }

                    // Shuffles only the display order. Audio and correctness are looked up by
                    // text, so they stay matched after the shuffle.
                    _texts.Shuffle(RandomFactory);

                    // New texts for every question, parented to the reused buttons. The width 197
                    // and the x centre 121.5 place the text inside the button graphic.
                    _text1 = InitializeText(string.Empty, _button1);
                    _text1.SetHighlightColor(GLOSSARY_TEXT_HIGHLIGHT_COLOR);
                    _text1.VerticalContentAlignment = VerticalContentAlignment.Center;
                    _text1.Width = 197;
                    _text1.Height = 123;
                    _text1.SetText(_texts[0]);
                    // Centres each answer text on x = 121.5 within its button.
                    _text1.Location = new Point(121.5 - _text1.NaturalWidth/2, 9.5);

                    _text2 = InitializeText(string.Empty, _button2);
                    _text2.SetHighlightColor(GLOSSARY_TEXT_HIGHLIGHT_COLOR);
                    _text2.VerticalContentAlignment = VerticalContentAlignment.Center;
                    _text2.Width = 197;
                    _text2.Height = 123;
                    _text2.SetText(_texts[1]);
                    _text2.Location = new Point(121.5 - _text2.NaturalWidth/2, 9.5);

                    _text3 = InitializeText(string.Empty, _button3);
                    _text3.SetHighlightColor(GLOSSARY_TEXT_HIGHLIGHT_COLOR);
                    _text3.VerticalContentAlignment = VerticalContentAlignment.Center;
                    _text3.Width = 197;
                    _text3.Height = 123;
                    _text3.SetText(_texts[2]);
                    _text3.Location = new Point(121.5 - _text3.NaturalWidth/2, 9.5);

                    // New StoryMapButton objects for each question. Locked therefore starts false
                    // again, while the graphics stay the same three objects.
                    _buttons.Clear();
                    _buttons.Add(new StoryMapButton(_button1, _text1, _choiceAudio[_texts[0]]));
                    _buttons.Add(new StoryMapButton(_button2, _text2, _choiceAudio[_texts[1]]));
                    _buttons.Add(new StoryMapButton(_button3, _text3, _choiceAudio[_texts[2]]));
                    break;

                case 1:     // Display DetailView and buttons, only allow close icon to be clicked
                    _detailBg.Visible = true;
                    // The detail graphic is placed at (81, 52) on the overlay each time it is
                    // shown.
                    _detailGraphic.Location = new Point(81, 52);
                    _detailGraphic.Visible = true;
                    foreach (StoryMapButton button in _buttons)
                    {
                        // Remembers which box holds the correct answer so that "try_this_one" can
                        // flash it after a second miss.
                        if (button.IText.GetText() == _correct)
                        {
                            _correctTextBox = button.IText;
                        }
                        button.Visible(true);
                    }

                    // The interaction waits on the part's question audio before the buttons become
                    // draggable.
                    StateManager.WaitFor(AudioManager.Play(_question));
                    break;

                // Handlers are attached only on the first question. Later questions only re-enable
                // the graphics, because the graphics and their handlers carry over.
                case 2:     // Create the event handlers for specific region
                    foreach (StoryMapButton storyMapButton in _buttons)
                    {
                        // Copies the loop variable so that each lambda captures its own button.
                        var button = storyMapButton; //entrapment
                        // The same three graphics are reused for every question, so their handlers
                        // are attached once and look up the current choice by its index.
                        var index = _buttons.IndexOf(storyMapButton);
                        // Questions 2–4 take this branch, so every button is enabled without
                        // adding a second set of handlers.
                        if (_numTimesVisitedState6 > 1)
                        {
                            button.Button.Enable();
                            continue;
                        }
                        button.Button.PressBegan += (s, e) =>
                                                  {
                                                      // The lookup goes through index into the live
                                                      // _buttons list, so it finds the current question's
                                                      // button even though the handler was attached on
                                                      // question 1.
                                                      _clickedButton = _buttons[index];
                                                      button.Button.ZIndex = 100;   //make sure button is above translucent background
                                                      // While dragging, the button is moved to the root so
                                                      // it draws above the overlay. On release it goes
                                                      // back under _detailBg.
                                                      button.Button.ChangeParentTo(null, true);
                                                      button.Button.Highlight();
                                                      // The start point is recorded at press start. Drops
                                                      // outside the target and graded drops put the button
                                                      // back here.
                                                      _lastBoxPoint = button.Button.Location;
                                                      _currentTextBox = _clickedButton.IText;
                                                  };

                        button.Button.PressEnded += (s, e) =>
                                                  {
                                                      button.Button.ZIndex = 1;  //put button on top of translucent background
                                                      button.Button.ChangeParentTo(_detailBg, true);
                                                      button.Button.Unhighlight();
                                                      // A drop counts only when the shrunken button
                                                      // rectangle overlaps the shrunken detail graphic.
                                                      if (IsButtonCollidingWithDetailGraphic(button.Button))
                                                      {
                                                          _detailGraphic.Unhighlight();
                                                          // Grading compares the dragged text with _correct,
                                                          // so it is independent of the shuffled position.
                                                          if (_currentTextBox.GetText() == _correct)
                                                          {
                                                              StateManager.GoToState(CORRECT_CHOICE_STATE);
                                                          }
                                                          else
                                                          {
                                                              // Only the first wrong drop gives topic feedback.
                                                              // Later wrong drops lead to "sorry, try this one".
                                                              if (_clickedIncorrect == 0) 
                                                              {
                                                                  StateManager.GoToState(FIRST_INCORRECT_STATE);
                                                              }
                                                              else 
                                                              {
                                                                  StateManager.GoToState(SECOND_INCORRECT_STATE);
                                                              }
                                                          }
                                                      }
                                                      else
                                                      {
                                                          // A drop outside the target snaps the button back to
                                                          // where the drag began.
                                                          button.Button.Location = _lastBoxPoint;
                                                      }
                                                  };

                        // The target glows while an overlapping button is dragged over it and
                        // stops glowing when the button leaves.
                        button.Button.PressMoved += (s, e) =>
                                                {
                                                    if (IsButtonCollidingWithDetailGraphic(button.Button))
                                                    {
                                                        _detailGraphic.Highlight();
                                                    }
                                                    else if (_detailGraphic.IsHighlighted)
                                                    {
                                                        _detailGraphic.Unhighlight();
                                                    }
                                                };

                        // A press plays the audio of the current question's choice at this
                        // position, again looked up through index.
                        button.Button.Pressed +=
                            (s, e) => AudioManager.Play(_buttons[index].IAudio);

                        button.Button.Enable();
                    }
                    // Input is enabled only after the "drag_answer" instruction, whose start makes
                    // the target flash.
                    StateManager.WaitFor(AudioManager.PlayInstruction(_timeout));

                    EnableUserInput();
                    break;                    

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Returns true when a shrunken copy of the button overlaps a shrunken copy of the detail
        /// graphic. For a 240 × 140 button at (40, 387), the test rectangle is (60, 407, 201.6,
        /// 103.6). The margins avoid hits from a bare touch at the edges.
        /// </summary>
        private bool IsButtonCollidingWithDetailGraphic(ISprite button)
        {
            //button's rect will be smaller than the actual button sprite
            var rectBtn = new Rect(button.ScreenRect.X + 20, button.ScreenRect.Y + 20, button.ScreenRect.Width*.84,
                                   button.ScreenRect.Height*.74);
            //detailRect will be smaller than the actual detail graphic
            var rectDet = new Rect(_detailGraphic.ScreenRect.X + 10, _detailGraphic.ScreenRect.Y + 10, _detailGraphic.ScreenRect.Width * 0.97,
                                   _detailGraphic.ScreenRect.Height * 0.94);

            // Both rectangles are in screen coordinates, so parenting does not affect the test.
            return rectDet.IntersectsWith(rectBtn);
        }


        /// <summary>
        /// Handles the first wrong drop of a question: it plays the error sound, grays and locks
        /// the chosen button, plays feedback for the current part, then re-enables the unlocked
        /// buttons.
        /// </summary>
        [State(FIRST_INCORRECT_STATE)]
        public void FirstIncorrectState()
        {
            switch (StateManager.Interaction)
            {
                case 0:     // Disable all inputs, increment clickedIncorrect
                    DisableUserInput(true);
                    // After this, a second wrong drop on the same question goes to
                    // SecondIncorrectState.
                    _clickedIncorrect++;

                    _incorrectAudio = InitializeAudio("incorrect_sfx", Interface.Enum.AudioType.Sfx, Interface.Enum.AudioRequirement.Automatic, true);

                    // Feedback depends only on the part (visit 1–4), not on which distractor was
                    // chosen.
                    switch (_numTimesVisitedState6)
                    {
                        case 1:     // Setting
                            _feedback = InitializeAudio("feedb_setting", Interface.Enum.AudioType.Video, Interface.Enum.AudioRequirement.Automatic, true);
                            break;
                        case 2:     // Character
                            _feedback = InitializeAudio("feedb_character", Interface.Enum.AudioType.Video, Interface.Enum.AudioRequirement.Automatic, true);
                            break;
                        case 3:     // Problem
                            _feedback = InitializeAudio("feedb_problem", Interface.Enum.AudioType.Video, Interface.Enum.AudioRequirement.Automatic, true);
                            break;
                        case 4:     // Solution
                            _feedback = InitializeAudio("feedb_solution", Interface.Enum.AudioType.Video, Interface.Enum.AudioRequirement.Automatic, true);
                            break;
                    }
                    break;

                case 1:     // Play incorrect sfx, wait for 600 ms
                    AudioManager.PlaySfx(_incorrectAudio);
                    StateManager.WaitFor(Delay(600));

                    // Locking keeps this button out of the re-enable loops that follow.
                    _clickedButton.Button.Gray();
                    _clickedButton.Button.Opacity = 0.5;
                    _clickedButton.IText.Gray();
                    _clickedButton.Locked = true;
                    _clickedButton.Button.Disable();
                    _clickedButton.Button.Location = _lastBoxPoint;         // move incorrect textbox back to origin
                    break;

                case 2:     // Play feedback audio 
                    StateManager.WaitFor(AudioManager.Play(_feedback));
                    // Makes "drag_answer" the last instruction again, so a replay repeats the drag
                    // prompt and not the feedback.
                    AudioManager.SetLastInstruction(_timeout);
                    break;

                case 3:     // Enable all inputs
                    EnableUserInput();

                    // Only choices not yet locked are enabled again.
                    foreach (StoryMapButton v in _buttons.Where(v => !v.Locked))
                    {
                        v.Button.Enable();
                    }
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Handles every later wrong drop: it grays and locks the chosen button and plays "sorry"
        /// then "try_this_one". The start of "try_this_one" flashes the box with the correct
        /// answer. With three choices, two wrong drops leave only the correct button unlocked.
        /// </summary>
        [State(SECOND_INCORRECT_STATE)]
        public void SecondIncorrectState()
        {
            switch (StateManager.Interaction)
            {
                case 0:     // Disable all inputs
                    DisableUserInput(true);

                    _incorrectAudio = InitializeAudio("incorrect_sfx", Interface.Enum.AudioType.Sfx, Interface.Enum.AudioRequirement.Automatic, true);
                    _sorry = InitializeAudioSequence(
                        InitializeAudio("sorry", Interface.Enum.AudioType.Video, Interface.Enum.AudioRequirement.Automatic, true),
                        InitializeAudio("try_this_one", Interface.Enum.AudioType.Video, Interface.Enum.AudioRequirement.Automatic, true)
                        );
                    break;

                case 1:     // Play incorrect sfx and wait for 600 ms
                    AudioManager.PlaySfx(_incorrectAudio);
                    StateManager.WaitFor(Delay(600));

                    _clickedButton.Button.Gray();
                    _clickedButton.Button.Opacity = 0.5;
                    _clickedButton.IText.Gray();
                    _clickedButton.Locked = true;
                    _clickedButton.Button.Disable();
                    _clickedButton.Button.Location = _lastBoxPoint;         // move incorrect textbox back to origin
                    break;

                case 2:     // Play sorry and try this one audio
                    StateManager.WaitFor(AudioManager.PlayInstruction(_sorry));
                    AudioManager.SetLastInstruction(_timeout);

                    // The unlocked buttons are enabled while the sorry sequence plays, before user
                    // input comes back in interaction 3.
                    foreach (StoryMapButton v in _buttons.Where(v => !v.Locked))
                    {
                        v.Button.Enable();
                    }
                    break;

                case 3:     // Re-enable user input
                    EnableUserInput();
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Shows the correct answer large, grays and locks the dropped button, plays a random
        /// congrats clip, then hides the question. It writes the answer onto the map and moves on
        /// to the next part, or to the finale after part 4.
        /// </summary>
        [State(CORRECT_CHOICE_STATE)]
        public void CorrectChoiceState()
        {
            switch (StateManager.Interaction)
            {
                case 0:     // Disable everything
                    DisableUserInput(true);
                    var random = new Random();

                    // The large answer text is created on the first correct answer and only given
                    // new text after that.
                    if (_correctText == null)
                    {
                        _correctText = InitializeText();
                        _correctText.VerticalContentAlignment = VerticalContentAlignment.Center;
                        _correctText.FontSize = 48;
                        _correctText.Width = 557;
                        _correctText.Height = 247;
                        _correctText.SetText(_correct);
                    } 
                    else 
                    {
                        _correctText.SetText(_correct);
                    }                    
                    
                    // The text is centred on x = 399.5 of the 800 px screen, using the width
                    // measured after SetText.
                    _correctText.Location = new Point(399.5 - _correctText.NaturalWidth/2, 105);

                    // Random.Next's upper bound is exclusive, so this picks one of congrats1
                    // through congrats7.
                    _congrats = InitializeAudio("congrats" + random.Next(1, 8), Interface.Enum.AudioType.Video, Interface.Enum.AudioRequirement.Automatic, true);
                    _correctAudio = InitializeAudio("correct_sfx", Interface.Enum.AudioType.Sfx, Interface.Enum.AudioRequirement.Automatic, true);
                    break;

                case 1:     // Play correct sfx
                    AudioManager.PlaySfx(_correctAudio);

                    // wait
                    StateManager.WaitFor(Delay(600));
                    // The answer appears after the 600 ms delay starts. The ZIndex keeps it above
                    // the overlay.
                    _correctText.Visible = true;
                    _correctText.ZIndex = TEXT_AND_GRAPHICS_ZINDEX;   // make sure correct answer display text is above translucent background and story map parts

                    // The correct box's text is cleared and _correctText shows the answer large
                    // instead. The text is filled in again when the next question sets it.
                    _clickedButton.IText.SetText("");
                    _clickedButton.Button.Gray();
                    _clickedButton.Button.Opacity = 0.5;
                    _clickedButton.IText.Gray();

                    // The correct button is locked like a wrong one, so nothing can be dragged
                    // while the congrats clip plays.
                    _clickedButton.Locked = true;
                    _clickedButton.Button.Disable();
                    _clickedButton.Button.Location = _lastBoxPoint;         // move clicked textbox back to origin

                    break;

                case 2:     // Play congratulations
                    StateManager.WaitFor(AudioManager.Play(_congrats));
                    break;

                case 3:     // Delay before continuing
                    StateManager.WaitFor(Delay(750));
                    break;

                case 4:     // Dispose of DetailView, multiple choice buttons and current detail graphic. Display next textbox to story map
                    _detailBg.Visible = false;
                    // Each part's detail graphic is used once, so it is disposed after its
                    // question.
                    _detailGraphic.Dispose();
                    _correctText.Visible = false;

                    // The buttons are ungrayed and reset for the next question. The next question
                    // also replaces their texts and StoryMapButton wrappers.
                    foreach (StoryMapButton v in _buttons)
                    {
                        v.Visible(false);

                        // un-gray the button and the text
                        v.Button.Ungray();
                        v.Button.Opacity = 1;
                        v.IText.Ungray();
                    }
                    // Shows the answered text on the story map for the current part. Index = visit
                    // − 1.
                    _storyMapText[_numTimesVisitedState6 - 1].Visible = true;
                    _grayBackground.Visible = false;
                    // After the fourth part, the flow goes to the odd finale. For even datasets,
                    // that state then continues into the even finale.
                    StateManager.GoToState(_numTimesVisitedState6 != 4 ? STORYMAP_STATE : ODD_DATASET_FINALE_STATE);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Plays "final1", then hands even datasets to EvenDatasetFinaleState. Odd datasets enable
        /// the Complete button, play "letsgo" and wait.
        /// </summary>
        [State(ODD_DATASET_FINALE_STATE)]
        public void OddDatasetFinaleState()
        {
            switch (StateManager.Interaction)
            {
                case 0:     // Disable user input
                    DisableUserInput(true);

                    // The _congrats field is reused for the first closing clip. The random
                    // congrats clip has already played.
                    _congrats = InitializeAudio("final1", Interface.Enum.AudioType.Video, Interface.Enum.AudioRequirement.Automatic, true);
                    _letsGo = InitializeAudio("letsgo", Interface.Enum.AudioType.Video, Interface.Enum.AudioRequirement.Automatic, true);
                    break;

                case 1:     // Play congratulatory audio
                    StateManager.WaitFor(AudioManager.Play(_congrats));
                    break;

                case 2:     //Go to even dataset finale state if this is an even dataset
                    // Even datasets end with final1, then final2 and letsgo in the even finale.
                    // Odd datasets get letsgo here.
                    if (_evenDataset)
                        StateManager.GoToState(EVEN_DATASET_FINALE_STATE);
                    break;

                // Only odd datasets reach this interaction. Even datasets enable Complete in
                // EvenDatasetFinaleState.
                case 3:     // Enable Complete button
                    NavBar.EnableButton(Interface.Enum.NavBarButton.Complete, false);
                    break;

                case 4:     // Play let's go audio
                    // Its start flashes the Complete button, and its stop ends the flashing.
                    StateManager.WaitFor(AudioManager.PlayInstruction(_letsGo));

                    NavBar.LegacyShow(false);
                    break;

                case 5:     // Enable user input 
                    EnableUserInput();
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Even-only closing: plays "final2", enables Complete, then plays "letsgo", which was
        /// loaded by OddDatasetFinaleState.
        /// </summary>
        [State(EVEN_DATASET_FINALE_STATE)]
        public void EvenDatasetFinaleState()
        {
            switch (StateManager.Interaction)
            {
                case 0:     // Disable user input
                    DisableUserInput(true);

                    _final2 = InitializeAudio("final2", Interface.Enum.AudioType.Video, Interface.Enum.AudioRequirement.Automatic, true);
                    break;

                case 1:     // Play second congratulatory audio
                    StateManager.WaitFor(AudioManager.Play(_final2));
                    break;

                case 2:     // Enable Complete button
                    NavBar.EnableButton(Interface.Enum.NavBarButton.Complete, false);
                    break;

                case 3:     // Play let's go audio
                    StateManager.WaitFor(AudioManager.PlayInstruction(_letsGo));
                    NavBar.LegacyShow(false);
                    break;

                case 4:     // Enable user input
                    EnableUserInput();
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #region Helper Methods
        /// <summary>
        /// The dictionaries must exist before the pages are built, because page narration handlers
        /// use _wordInstances.
        /// </summary>
        private void InitializeBook()
        {
            // SetupGlossaryWordEvents must come after InitializeBookContents, because the title
            // page fills _dictWords there.
            InitializeClickableWordDictionaries();
            InitializeGlossaryBox();
            InitializeBookContents();
            SetupGlossaryWordEvents();
        }

        /// <summary>
        /// Builds an empty word-instance counter and a word-to-phrase map from the clickable words.
        /// For the phrase "red hat", both "red" and "hat" map to "red hat". Single words get no
        /// entry and are looked up as they are.
        /// </summary>
        private void InitializeClickableWordDictionaries()
        {
            // Created here so page narration can count cue words. Replacing it drops any earlier
            // counts.
            _wordInstances = new Dictionary<string, int>();
            _wordToPhrase = new Dictionary<string, string>();

            foreach (var clickableWord in _data.GetClickableWords())
            {
                // Only multi-word clickable phrases are mapped. Each of their words points back to
                // the whole phrase, so clicking any part of it opens the phrase's glossary entry.
                if (!clickableWord.Contains(" "))
                    continue;

                // RemoveEmptyEntries keeps repeated spaces from producing empty keys.
                foreach (var subword in clickableWord.Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries))
                {
                    // Add throws if the same word appears in two phrases or twice in one phrase,
                    // so clickable phrases must not share words.
                    _wordToPhrase.Add(subword, clickableWord);
                }
            }
        }

        /// <summary>
        /// Builds the small glossary box at (55, 58.5) with close and translate buttons as
        /// children, then initializes it and sets up its events. ShowGlossaryBoxState attaches the
        /// close handler later.
        /// </summary>
        private void InitializeGlossaryBox()
        {
            var glossaryBox = InitializeGraphic("glossary_box");
            glossaryBox.Location = new Point(55, 58.5);

            var closeBoxButton = InitializeButtonSprite("close_box", "close_box_hi", "close_box_depressed", glossaryBox);
            closeBoxButton.Location = new Point(529, 8);

            var translate = InitializeButtonSprite("tButton", "tButton_hi", "tButton_depressed", glossaryBox);
            translate.Location = new Point(36, 368);

            var graphics = new SmallGlossaryBoxPassageGraphics
            {
                Glossary = glossaryBox,
                CloseGlossaryButton = closeBoxButton,
                TranslateGlossaryButton = translate
            };

            // The activity is passed in, and the graphics are set before Initialize.
            _glossaryBox = new SmallPassageGlossary(this) { GlossaryGraphics = graphics };
            _glossaryBox.Initialize();
            _glossaryBox.SetUpEvents();
        }

        /// <summary>
        /// Collects the title page and all spread pages, with an audio list index-aligned to them,
        /// and builds the SimplePassageBook with the title audio and book graphics.
        /// </summary>
        private void InitializeBookContents()
        {
            var bookGraphics = new SimplePassageGraphics
            {
                FirstPageBkgd = _titlepage,
                TwoPageBkgd = _openBook,
                RightCornerCurl = _pageButton,
                RightCornerHighlight = (IGraphic)_pageButton.HighlightSprite
            };

            var pageAudios = new List<IAudio>();

            var passagePages = new List<PassagePage>();

            // One shared PassageData, with the title shown, is used by every page.
            var data = new PassageData
            {
                OmitTitle = false
            };

            // The title page is added first, so it is page 0 and its null audio is entry 0.
            InitializeTitlePage(passagePages, pageAudios, data);
            InitializeBookPages(passagePages, pageAudios, data);

            _book = new SimplePassageBook(this, _data.GetBookTitle(), passagePages, InitializeAudio("title", Interface.Enum.AudioType.Video, Interface.Enum.AudioRequirement.Automatic, true), pageAudios, bookGraphics);

            _book.Initialize();
            _book.SetUpEvents();
        }

        private void InitializeTitlePage(ICollection<PassagePage> pages, ICollection<IAudio> pageAudios, PassageData data)
        {
            // Page number 0 marks the title page.
            var passagePage = new PassagePage(this, data, _data.GetBookTitle(), 0, true, false, true, string.Empty, TEXT_AND_GRAPHICS_ZINDEX);
            var titles = new List<IText>();
            var textboxes = new List<IText>();

            // Initialize title
            var title = InitializeText();
            title.Width = 334;
            title.ZIndex = TEXT_AND_GRAPHICS_ZINDEX;
            title.SetText(_data.GetBookTitle());
            // The title is centred on x = 587, on the right half of the title spread.
            title.Location = new Point(587 - title.NaturalWidth/2, 50);  
            titles.Add(title);

            passagePage.TitleBoxes = titles;
            passagePage.TextBoxes = textboxes;
            passagePage.Flourish = _flourish;

            // Initialize words under flourish
            int numberOfWords = _data.GetNumberOfWords();      
            // Glossary words are stacked down from below the title and flourish. Each word adds
            // its own height, and each definition adds its height plus 20 px of spacing.
            double nextWordBelow = 80 + title.NaturalHeight + _flourish.Height; // 80 is for arbitrary amount of space below titlebox
            
            // Worked layout: with a 30 px title and a 20 px flourish, the first word sits at y =
            // 130. With a 24 px word, its definition starts at 154. With a 40 px definition, the
            // next word starts at 214.
            for (int i = 0; i < numberOfWords; ++i)
            {
                // Initialize and store the glossary words
                string glossaryWord = _data.GetGlossaryWords()[i];
                var text = InitializeText();
                text.SetHighlightColor(GLOSSARY_TEXT_HIGHLIGHT_COLOR);
                text.FontSize = 20;
                text.Location = new Point(420, nextWordBelow);
                text.ZIndex = TEXT_AND_GRAPHICS_ZINDEX;     // make sure text is above translucent background
                text.SetText(glossaryWord);
                nextWordBelow += text.NaturalHeight;

                // Initialize and store the glossary word definitions
                var definition = InitializeText();
                definition.SetHighlightColor(GLOSSARY_TEXT_HIGHLIGHT_COLOR);
                definition.FontFamily = FontFamily.Arial;
                definition.FontSize = 18;
                definition.ZIndex = TEXT_AND_GRAPHICS_ZINDEX;   // make sure text is above translucent background
                definition.Width = 334;
                definition.Location = new Point(420, nextWordBelow);
                definition.SetText(_data.GetGlossaryWordDefinition(glossaryWord));
                nextWordBelow += definition.NaturalHeight + 20;    //20 is for arbitrary amount of space between glossary words

                // Store the glossary word, definition, and audio information
                var wordName = string.Format("word{0}", i + 1);
                IAudio translatedAudio = null;
                // Translated word audio is loaded only when the student's two languages differ.
                // Otherwise TranslatedAudio stays null.
                if (Student.L1 != Student.L2)
                {
                    translatedAudio = InitializeAudio(wordName, Interface.Enum.AudioType.Stereo, Interface.Enum.AudioRequirement.Automatic, true);
                }

                var glossaryWordHelper = new GlossaryWord(text,
                                                          InitializeAudio(wordName, Interface.Enum.AudioType.Video, Interface.Enum.AudioRequirement.Automatic, true),
                                                          translatedAudio,
                                                          definition,
                                                          InitializeAudio(string.Format("word{0}_def", i + 1), Interface.Enum.AudioType.Video, Interface.Enum.AudioRequirement.Automatic, true)
                                                         );

                // Add throws if two glossary words have the same text.
                _dictWords.Add(glossaryWord, glossaryWordHelper);

                // Words and definitions go in the title page's text boxes in word, definition
                // order.
                textboxes.Add(text);
                textboxes.Add(definition);
            }

            pages.Add(passagePage);
            // Keeps pageAudios aligned with pages. The title page has no narration.
            pageAudios.Add(null);
        }

        /// <summary>
        /// Creates two book pages per data page, with narration audio, an optional illustration,
        /// and text that can be bolded and clicked. Cue points on the narration highlight each
        /// spoken word on the left or right page.
        /// </summary>
        private void InitializeBookPages(ICollection<PassagePage> pages, ICollection<IAudio> pageAudios, PassageData data)
        {
            for (int i = 0; i < _data.GetNumberOfPages(); ++i)
            {
                // Intialize the two passage pages for both left and right
                IAudio audio = InitializeAudio(string.Format("page{0}", i + 1), Interface.Enum.AudioType.Video, Interface.Enum.AudioRequirement.Automatic, true);
                // Each book spread takes two slots in pageAudios, the narration for the left page
                // and null for the right. This keeps the audio list index-aligned with the pages
                // list, where the title page also has a null entry.
                pageAudios.Add(audio);
                // Null in the right-page slot keeps pageAudios the same length as pages.
                pageAudios.Add(null);

                // Page numbers are 1-based and paired. Data page i gives book pages 2i+1 and 2i+2,
                // for example i = 2 gives pages 5 and 6.
                int leftPageNumber = i * 2 + 1;
                int rightPageNumber = leftPageNumber + 1;

                // The text-present flag is true only when the data text for that side is
                // non-empty.
                var leftPage = new PassagePage(this, data, _data.GetBookTitle(), leftPageNumber, false, true, !String.IsNullOrEmpty(_data.GetPageLeftSideText(i + 1)), string.Empty, TEXT_AND_GRAPHICS_ZINDEX);
                var rightPage = new PassagePage(this, data, _data.GetBookTitle(), rightPageNumber, false, false, !String.IsNullOrEmpty(_data.GetPageRightSideText(i + 1)), string.Empty, TEXT_AND_GRAPHICS_ZINDEX);

                // Stays null for the dataset 4 exceptions below.
                IGraphic illustration = null;

                // Pages 2 and 6 of dataset 4 have no illustration, and the left page gets a null
                // Illustration. Any new exception like this has to be added to this condition.
                if (!(DataSet == 4 && (i + 1 == 2 || i + 1 == 6)))
                {
                    // The illustration name is "page" plus the 1-based data page, and it starts
                    // hidden.
                    illustration = InitializeGraphic(string.Format("page{0}", i + 1));
                    illustration.Location = _data.GetPageIllustrationLocation(i + 1);
                    illustration.ZIndex = TEXT_AND_GRAPHICS_ZINDEX;
                    illustration.Visible = false;
                }

                // Left side text sprite
                var leftPageText = InitializeText();
                leftPageText.SetHighlightColor(PAGE_TEXT_HIGHLIGHT_COLOR);
                leftPageText.FontFamily = FontFamily.Arial;
                leftPageText.FontSize = 18;
                leftPageText.Location = _data.GetPageLeftSideTextLocation(i + 1);
                leftPageText.ZIndex = TEXT_AND_GRAPHICS_ZINDEX;     // make sure text is above translucent background
                leftPageText.Width = 324;   // max of 10 lines per page
                // Every press on page text goes to GlossaryWordPressed, which ignores presses on
                // non-bold text.
                leftPageText.Pressed += GlossaryWordPressed;
                leftPageText.SetText(_data.GetPageLeftSideText(i + 1));
                // Bolding runs after SetText because it marks words in the current text.
                BoldGlossaryWords(leftPageText, i + 1);
                leftPageText.Enable();

                // Right side text sprite
                var rightPageText = InitializeText();
                rightPageText.SetHighlightColor(PAGE_TEXT_HIGHLIGHT_COLOR);
                rightPageText.FontFamily = FontFamily.Arial;
                rightPageText.FontSize = 18;
                rightPageText.Location = _data.GetPageRightSideTextLocation(i + 1);
                rightPageText.ZIndex = TEXT_AND_GRAPHICS_ZINDEX;     // make sure text is above translucent background
                rightPageText.Width = 324; // max of 10 lines per page
                rightPageText.Pressed += GlossaryWordPressed;
                rightPageText.SetText(_data.GetPageRightSideText(i + 1));
                BoldGlossaryWords(rightPageText, i + 1);
                rightPageText.Enable();

                // Counting matches of [\w'-]+. For example, "Don't stop-now, Sam." counts 3 words,
                // and this count decides where cue points switch to the right page.
                int leftPageWordCount = 0;

                // Count the number of spoken words on the left page
                Match matches = Regex.Match(leftPageText.GetText(), @"[\w'-]+");
                for (; matches.Success; matches = matches.NextMatch())
                {
                    ++leftPageWordCount;  
                }
                
                // Each cue point counts as one word. The narration covers the left page first,
                // then the right.
                audio.CuePointReached += delegate(object s, CuePointReachedEventArgs e)
                                         {
                                             // The index is the 1-based position of the spoken
                                             // word across both pages.
                                             _wordIndex++;
                                             leftPageText.UnHighlightAllText();
                                             rightPageText.UnHighlightAllText();
                                             // Cue text is lowered, so _wordInstances keys are
                                             // case-insensitive for page narration. Definition
                                             // narration does not lower its keys.
                                             var currentWord = e.Text.ToLowerInvariant();

                                             int instances = 0;
                                             if (_wordInstances.ContainsKey(currentWord))
                                             {
                                                 instances = _wordInstances[currentWord];
                                             }

                                             // Counts repeated words so the n-th spoken "the"
                                             // highlights the n-th "the" in the text, not always
                                             // the first one.
                                             _wordInstances[currentWord] = ++instances;

                                             // Words past the left page's count belong to the
                                             // right page. Example: with a 40-word left page, cue
                                             // point 41 highlights on the right text box.
                                             if (_wordIndex > leftPageWordCount)    // instance of highlighted phrase is passing over from one page to another
                                             {
                                                 rightPageText.HighlightText(currentWord, instances, true, true, true);
                                             }
                                             else
                                             {
                                                 leftPageText.HighlightText(currentWord, instances, true, true, true);
                                             }

                                             // Instance counts restart at the page boundary, so
                                             // the first right-page occurrence of a word that also
                                             // appeared on the left is highlighted as instance 1
                                             // of the right text box, not instance N.
                                             if (_wordIndex == leftPageWordCount)     // if the last word for the left page has been read then reset the word instances
                                             {
                                                 _wordInstances.Clear();
                                             }
                                         };

                // Every page audio resets the counters when it starts. Replaying a page restarts
                // highlighting from the first word.
                audio.Started += delegate
                                 {
                                     _wordIndex = 0;
                                     _wordInstances.Clear();
                                 };

                // Clears any leftover highlight when narration stops or is interrupted.
                audio.Stopped += delegate
                                 {
                                     leftPageText.UnHighlightAllText();
                                     rightPageText.UnHighlightAllText();
                                 };

                // The illustration goes only on the left page, and each page holds one text box.
                var leftTextBoxes = new List<IText> { leftPageText };
                leftPage.Illustration = illustration;
                leftPage.TextBoxes = leftTextBoxes;
                pages.Add(leftPage);

                var rightTextBoxes = new List<IText> { rightPageText };
                rightPage.TextBoxes = rightTextBoxes;
                pages.Add(rightPage);
            }
        }

        /// <summary>
        /// Hides every glossary word and definition. It wires each word's press to open
        /// GlossaryWordsState and each definition's audio to highlight the spoken words. The
        /// closure variables keep each handler bound to its own word.
        /// </summary>
        private void SetupGlossaryWordEvents()
        {
            foreach(GlossaryWord glossaryWord in _dictWords.Values)
            {
                var glossaryWordClosure = glossaryWord;
                var glossaryWordTextClosure = glossaryWordClosure.Word;
                var glossaryWordDefinitionClosure = glossaryWord.Definition;

                // The words stay hidden until IntroductionState interaction 15. Each definition
                // stays hidden until its word is pressed.
                glossaryWordClosure.Word.Visible = false;

                glossaryWordClosure.Definition.Visible = false;

                // Definition narration shares _wordInstances with page narration, so it clears the
                // counts first. Stale page counts would otherwise skip occurrences in the
                // definition.
                glossaryWordClosure.DefinitionAudio.Started += delegate { _wordInstances.Clear(); };

                glossaryWordClosure.DefinitionAudio.Stopped += delegate { glossaryWordDefinitionClosure.UnHighlightAllText(); }; // Un-bolden on stop of definition audio

                // A press marks the word clicked and no longer flashing, shows its definition and
                // disables the word until EnableGlossaryWords runs again.
                glossaryWordClosure.Word.Pressed += (s, e) =>
                                                    {
                                                        _clicked = glossaryWordClosure;
                                                        glossaryWordClosure.NotLocked = false;
                                                        glossaryWordClosure.HasBeenClicked = true;
                                                        glossaryWordTextClosure.Unhighlight();
                                                        glossaryWordClosure.Definition.Visible = true;
                                                        glossaryWordTextClosure.Disable();
                                                        StateManager.GoToState(GLOSSARY_WORDS_STATE);
                                                    };

                // Each cue word is counted so that its n-th occurrence in the definition is
                // highlighted. Unlike page narration, the text is not lowered.
                glossaryWordClosure.DefinitionAudio.CuePointReached += delegate(object s, CuePointReachedEventArgs e)
                                                                       {
                                                                           glossaryWordDefinitionClosure.UnHighlightAllText();

                                                                           var currentWord = e.Text;

                                                                           int instances = 0;
                                                                           if (_wordInstances.ContainsKey(currentWord))
                                                                           {
                                                                               instances = _wordInstances[currentWord];
                                                                           }

                                                                           _wordInstances[currentWord] = ++instances;

                                                                           glossaryWordDefinitionClosure.HighlightText(currentWord, instances, true, true, true);
                                                                       };
            }
        }

        /// <summary>
        /// Enables every word, including words already clicked, so a definition can be heard again.
        /// Only words not yet clicked get the highlight.
        /// </summary>
        private void EnableGlossaryWords()
        {
            foreach (var glossaryWord in _dictWords.Values)
            {
                glossaryWord.Word.Enable();

                if (glossaryWord.NotLocked)
                    glossaryWord.Word.Highlight();
            }
        }

        /// <summary>
        /// Stops flashing, clears the highlight and disables every glossary word while a definition
        /// plays.
        /// </summary>
        private void DisableGlossaryWords()
        {
            foreach (var glossaryWord in _dictWords.Values)
            {
                glossaryWord.Word.StopFlashing();
                glossaryWord.Word.Unhighlight();
                glossaryWord.Word.Disable();
            }
        }

        /// <summary>
        /// Handles a press on page text: it finds the word at the press point and ignores it unless
        /// it is bold. It maps a word to its phrase, fills the glossary box from the data and saved
        /// audio, saves where to return, and opens ShowGlossaryBoxState.
        /// </summary>
        private void GlossaryWordPressed(object sender, PressEventArgs args)
        {
            IText text = sender as IText;
            if (text == null)
            {
                return;
            }
            // The book is disabled at once so a second press cannot start while this one is
            // handled.
            _book.Disable();

            // WholeInstance makes the bold check match the whole word or phrase at the press
            // point.
            var textInstance = text.GetTextInstanceAtPoint(args.Point);
            var textPressed = textInstance.Text;

            // Presses on non-bold text re-enable the book and are ignored. Only glossary words
            // open the box.
            if (!text.IsBolded(textPressed, textInstance.WholeInstance))
            {
                _book.Enable();
                return;
            }

            // A bolded single word that belongs to a phrase is replaced by the full phrase before
            // the glossary lookup.
            if (_wordToPhrase.ContainsKey(textPressed)) //check to see if this is part of a phrase
                textPressed = _wordToPhrase[textPressed];

            // The clickable text, which may be an inflected form or a phrase, is mapped to its
            // glossary headword.
            string glossaryWordPressed = _data.GetGlossaryWordFromClickableWord(textPressed);
            // Throws if the clickable word's glossary word is not among those loaded from
            // GetGlossaryWords.
            var glossIt = _dictWords[glossaryWordPressed];

            _glossaryBox.GlossaryWord = new PassageGlossaryWord
                                        {
                                            Word = glossaryWordPressed,
                                            Definition = _data.GetGlossaryWordDefinition(glossaryWordPressed),
                                            PartOfSpeech = _data.GetGlossaryWordPartOfSpeech(glossaryWordPressed),
                                            WordAudio = glossIt.WordAudio,
                                            DefinitionAudio = glossIt.DefinitionAudio,
                                            TranslatedAudio = glossIt.TranslatedAudio
                                        };

            // Saves the current state, interaction and last instruction so that closing the
            // glossary box can return exactly here.
            _previousState = StateManager.State;
            _previousInteraction = StateManager.Interaction;
            _lastInstructionAudio = AudioManager.GetLastInstruction();
            _glossaryBox.Open();
            StateManager.GoToState(SHOW_GLOSSARY_BOX_STATE);
        }

        /// <summary>
        /// Dataset 9 counterpart of GlossaryWordPressed. The pressed box is matched to its word
        /// through _clickBoxToWord instead of by hit-testing text, and the glossary box is filled
        /// and opened the same way.
        /// </summary>
        private void ClickBoxPressed(object sender, PressEventArgs args)
        {
            IRectangleSprite clickBox = sender as IRectangleSprite;
            if (clickBox == null)
            {
                return;
            }

            // Disables every click box so that no second glossary opens while this one is shown.
            // CloseGlossaryButtonPressed re-enables them.
            foreach (var otherBox in _clickBoxes.Where(otherBox => otherBox != null))
            {
                otherBox.Disable();
            }

            // Throws if the box was not registered in _clickBoxToWord. Every box is added there
            // when it is created in ReadBookState.
            var textPressed = _clickBoxToWord[clickBox];

            // From here the lookup matches GlossaryWordPressed: headword, then saved audio, then
            // box content.
            var glossaryWordPressed = _data.GetGlossaryWordFromClickableWord(textPressed);
            var glossIt = _dictWords[glossaryWordPressed];

            _glossaryBox.GlossaryWord = new PassageGlossaryWord
                                        {
                                            Word = glossaryWordPressed,
                                            Definition = _data.GetGlossaryWordDefinition(glossaryWordPressed),
                                            PartOfSpeech = _data.GetGlossaryWordPartOfSpeech(glossaryWordPressed),
                                            WordAudio = glossIt.WordAudio,
                                            DefinitionAudio = glossIt.DefinitionAudio,
                                            TranslatedAudio = glossIt.TranslatedAudio
                                        };

            // Saves the current position and instruction for CloseGlossaryButtonPressed, as
            // GlossaryWordPressed does.
            _previousState = StateManager.State;
            _previousInteraction = StateManager.Interaction;
            _lastInstructionAudio = AudioManager.GetLastInstruction();
            _glossaryBox.Open();
            StateManager.GoToState(SHOW_GLOSSARY_BOX_STATE);
        }

        /// <summary>
        /// Bolds every clickable word listed for a data page in the given text box. Left and right
        /// texts of a spread get the same list, and a null list leaves the text unbolded.
        /// </summary>
        private void BoldGlossaryWords(IText text, int pageNumber)
        {
            var clickableWords = _data.GetPageClickableWords(pageNumber);
            if (clickableWords == null)
            {
                return;
            }

            foreach (var clickableWord in clickableWords)
            {
                text.BoldText(clickableWord);
            }
        }

        /// <summary>
        /// Returns true when no glossary words exist, because the empty loop never clears the flag.
        /// </summary>
        private bool AllGlossaryWordsClicked()
        {
            // Starts true and ANDs in each word's clicked flag, so one unclicked word makes the
            // result false.
            bool flag = true;
            foreach (var glossaryWord in _dictWords.Values)
            {
                flag = flag && glossaryWord.HasBeenClicked;
            }

            return flag;
        }

        /// <summary>
        /// Starts the visual cue that matches a clip, by its record name. Clips not listed here
        /// cause no visual change.
        /// </summary>
        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            switch (e.AudioRecord.Name)
            {
                case "glos_click":      // Highlight glossary words
                    // Only words not yet clicked flash during the glossary prompt.
                    foreach(var glossaryWord in _dictWords.Values.Where(word => word.NotLocked))
                        glossaryWord.Word.StartFlashing();
                    break;
                case "drag_answer":     // flash current Detail Graphic
                    _detailGraphic.StartFlashing();
                    break;
                case "try_this_one":    // Flash textbox showing matching definition to user's answer
                    _correctTextBox.StartFlashing();
                    break;
                case "moveon":          // Flash MoveOn Button
                    // Before the last page the prompt points at the page curl, and on the last
                    // page at the MoveOn button.
                    if (_pageNumber != _numPages)
                        _book.StartFlashingRightCorner();
                    else
                        NavBar.StartFlashing(Interface.Enum.NavBarButton.MoveOn);
                    break;
                case "clickX":          //Flash the close glossary button so that they click it
                    _glossaryBox.StartFlashingClose();
                    break;
                case "click_here":      // Highlight and flash current region
                    _currentRegion.StartFlashing();
                    break;
                case "letsgo"://"Let's Go" audio, so flash nav bar next button
                        NavBar.StartFlashing(Interface.Enum.NavBarButton.Complete);
                    break;
            }
        }

        /// <summary>
        /// Ends the visual cue started for the same clip name in AudioManager_AudioStarted.
        /// </summary>
        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            switch (e.AudioRecord.Name)
            {
                case "glos_click":      // Stop highlighting glossary words
                    // The unclicked words stop flashing and keep a static highlight as a hint.
                    var names = _dictWords.Values.Where(word => word.NotLocked);
                    foreach (var glossaryWord in names)
                    {
                        glossaryWord.Word.StopFlashing();
                        glossaryWord.Word.Highlight();
                    }
                    break;
                case "drag_answer":     // stop flashing and un-highlight detail graphic
                    _detailGraphic.StopFlashing();
                    break;
                case "try_this_one":    // stop flashing correct textbox
                    _correctTextBox.StopFlashing();
                    break;
                case "moveon":          // stop flashing moveon button/page curl
                    // While still reading pages, the page curl was flashing. On the last page
                    // after reading, it was the MoveOn button.
                    var moveon = _pageNumber != _numPages || !_state3Visited;
                    // On page 3 of 5, moveon is true and the page curl stops flashing. On page 5
                    // of 5 after reading, moveon is false and the MoveOn flash stops.
                    if (!moveon)
                        NavBar.StopFlashing(Interface.Enum.NavBarButton.MoveOn);
                    else if (_state3Visited)
                        _book.StopFlashingRightCorner();
                    
                    break;
                case "clickX":          //Stop flashing the close glossary button
                    _glossaryBox.StopFlashingClose();
                    break;
                case "click_here":      // Dehighlight and stop flashing current region
                    _currentRegion.StopFlashing();
                    // After flashing, the region stays highlighted until the user presses it.
                    _currentRegion.Highlight();
                    break;
                case "letsgo"://"Let's Go" audio, so stop flashing next button
                        NavBar.StopFlashing(Interface.Enum.NavBarButton.Complete);
                    break;
            }
        }

        /// <summary>
        /// Stops the MoveOn flash, hides the nav bar and starts the first quiz part in
        /// StoryMapState.
        /// </summary>
        public override void OnMoveOnButton()
        {
            NavBar.StopFlashing(Interface.Enum.NavBarButton.MoveOn);
            NavBar.LegacyHide(false);
            StateManager.GoToState(STORYMAP_STATE);
        }
        #endregion

        #region Helper Classes
        /// <summary>
        /// Holds a glossary word's text, definition and audio. NotLocked controls highlight and
        /// flashing. HasBeenClicked is used in the all-clicked check.
        /// </summary>
        protected class GlossaryWord
        {
            /// <summary>
            /// Word and definition audio are loaded for every word. The translated audio is null
            /// unless the student's L1 and L2 differ.
            /// </summary>
            public IAudio WordAudio { get; private set; }
            public IAudio DefinitionAudio { get; private set; }
            public IAudio TranslatedAudio { get; private set; }
            public IText Word { get; private set; }
            public IText Definition { get; private set; }
            /// <summary>
            /// NotLocked starts true and is cleared on the first press, which ends the word's
            /// flashing and highlighting. HasBeenClicked starts false and is set by the same press.
            /// </summary>
            public Boolean NotLocked { get; set; }
            public Boolean HasBeenClicked { get; set; }

            /// <summary>
            /// The word itself starts without highlight and without the press handler that opens
            /// the definition. SetupGlossaryWordEvents adds that handler.
            /// </summary>
            public GlossaryWord(IText word, IAudio wordAudio, IAudio translatedAudio, IText definition,  IAudio definitionAudio)
            {
                Word = word;
                WordAudio = wordAudio;
                DefinitionAudio = definitionAudio;
                Definition = definition;
                TranslatedAudio = translatedAudio;
                NotLocked = true;
                HasBeenClicked = false;

                // Removes the highlight while the word is pressed and restores it on release,
                // giving visual feedback.
                Word.PressBegan += (s, e) => Word.Unhighlight();

                Word.PressEnded += (s, e) => Word.Highlight();

            }
        }

        /// <summary>
        /// A draggable answer choice. Locked marks a wrong choice that must not be re-enabled.
        /// </summary>
        protected class StoryMapButton
        {
            public IGraphic Button { get; private set; }
            public IText IText { get; private set; }
            public IAudio IAudio { get; private set; }
            /// <summary>
            /// A locked choice is skipped by every re-enable loop for the rest of its question.
            /// </summary>
            public bool Locked { get; set; }

            public StoryMapButton(IGraphic button, IText text, IAudio audio)
            {
                Button = button;
                IText = text;
                IAudio = audio;
                Locked = false;
            }

            /// <summary>
            /// Sets the button graphic and its text to the same visibility.
            /// </summary>
            public void Visible(bool visibility)
            {
                if (visibility)
                {
                    Button.Visible = true;
                    IText.Visible = true;
                }
                else
                {
                    Button.Visible = false;
                    IText.Visible = false;
                }
            }
        }
        #endregion
    }
}
