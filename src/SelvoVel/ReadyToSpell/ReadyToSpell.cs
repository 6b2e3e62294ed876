/*
 * Runs a word-family spelling activity. The learner taps or drags lettered sticky notes onto a row
 * of dashes to build a spoken target word, then presses a push pin to have it checked. Methods
 * tagged with State attributes drive the flow: an intro, an optional first-time tutorial (States
 * 2–8, each advancing to the next state number), word setup, incorrect and very-incorrect
 * responses (the second turns on auto-help), a correct-word step that moves _currentWordIndex
 * through _wordData, and an end step that submits mastery scores. The dashes, notes and pin are
 * built once in State1_Initialize. GetData has to load the data before ShowNextLetterSet lays out
 * a word, and SetEventHandlers routes note presses into PlaceSticky and pin presses into
 * Pushpin_Pressed. Shared fields such as _inTutorial and _inAutoHelp change how PlaceSticky,
 * EnableStickys and EnableCheckMark behave.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValneRex;
using ValneRex.Sprites;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Attributes;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Enum;

namespace SelvoVel.ReadyToSpell
{
    /// <summary>
    /// Each state method branches on StateManager.Interaction and performs one step per value.
    /// Steps that play audio hand it to StateManager.WaitFor, and the default branch calls
    /// RepeatInteraction once the listed steps are used up.
    /// </summary>
    [ProductFeature(Product.LITERACY_LAUNCHER)]
    [ActivitySequenceName("WordFamilySpelling")]
    [ActivityVisibility(ReleaseLevel.BETA, ReleaseVisibility.DEVELOPER_ONLY)]
    public class ReadyToSpell : Activity
    {
        #region Constants
        private const int TEXT_SIZE = 60;
        /// <summary>
        /// Used both for TimeOutManager.Start and for EnableUserInput after each prompt. Its value
        /// comes from the framework constant, whatever the name says.
        /// </summary>
        private const int DEFAULT_USER_TIMEOUT_15_SECONDS = TimeOutManagerConstants.DEFAULT_TIMEOUT_INTERVAL_MS;
        private const int CORRECT_TEXT_SIZE = 40;
        /// <summary>
        /// Sticky note indices 0–7 are home slots along the bottom. SetLetters takes word-family
        /// notes from index 7 downward and gives the remaining letters indices from 0 upward.
        /// </summary>
        private const int NUM_STICKYNOTES = 8;
        /// <summary>
        /// Dash i holds letter i of the word, so a TargetWord longer than six letters would index
        /// past _dashSpots in ShowDashes, UnhighlightDashes and EnableCheckMark.
        /// </summary>
        private const int NUM_DASHES = 6;
        #endregion

        #region ZIndex Constants
        private const int BACKGROUND_ZINDEX = 0;
        private const int TITLE_ZINDEX = BACKGROUND_ZINDEX + 1;
        private const int LETTER_ZINDEX = 3;
        private const int PUSH_PIN_ZINDEX = 2;
        private const int STICKY_NOTE_ZINDEX = 3;
        private const int CURSOR_LETTER_ZINDEX = 11;
        /// <summary>
        /// Set in PressBegan so the dragged note draws above the dashes, the pin and the other
        /// notes. PlaceSticky restores STICKY_NOTE_ZINDEX on release.
        /// </summary>
        private const int MOVING_STICKY_ZINDEX = 15;
        #endregion

        #region Variables
        // Data     
        private readonly ReadyToSpellDataProvider _dataProvider;
        /// <summary>
        /// Filled by GetData. _currentWordIndex indexes this list together with _targetWords and
        /// _stretchTargetWords.
        /// </summary>
        private List<ReadyToSpellData> _wordData;
        /// <summary>
        /// Maps each word's SkillName to true. State10 flips it to false for the current word, and
        /// State13 submits it through SetMasteryScoresData.
        /// </summary>
        private Dictionary<string, bool> _scoringData;

        private IGraphic _backgroundIntro, _background;
        private IGraphic _rtsTitle, _goodWork;
        private IButtonSprite _pushPin;
        /// <summary>
        /// Created once in State1_Initialize and reused for every word. The dash at index i always
        /// shows position i of the current word.
        /// </summary>
        private DashSpot[] _dashSpots;
        private StickyNote[] _stickyNotes;

        private IAudio _clickSfx, _introAudio, _reminderAudio, _feedbackAudio;
        private IAudio _instruct9, _instruct51, _instruct12, _instruct13, _instruct14, _instruct15, _instruct16;
        private IAudio _instruct20, _instruct21, _instruct22, _instruct23;
        /// <summary>
        /// _targetWords and _stretchTargetWords are sized to the word count in GetData and filled
        /// one slot at a time by State9_DownloadAudios. _instructGood holds the three praise clips
        /// chosen at random in State12.
        /// </summary>
        private IAudio[] _instructGood, _targetWords, _stretchTargetWords;
        /// <summary>
        /// The last prompt played for the current word. When the word is not yet complete,
        /// EnableCheckMark hands it back to AudioManager as the last instruction.
        /// </summary>
        private AudioSequence _currentInstruction;
        /// <summary>
        /// One text per completed word, placed at _correctWordPoints in order of completion and
        /// highlighted while RTS_22 plays.
        /// </summary>
        private List<IText> _correctWordTexts;

        // Tutorial audio
        private IAudio _instruct1, _instruct49, _instruct2, _instruct3;
        private IAudio _instruct4, _instruct5, _instruct6, _instruct7, _instruct8;
        private IAudio _instruct11, _instruct50;

        // Changes throughout exercise
        private string _currentLetters, _currentWord;
        /// <summary>
        /// Empty when the data gives "na", in which case SetLetters places no family letters.
        /// </summary>
        private string _wordFamily;

        /// <summary>
        /// _correctWordPoints has nine slots, three columns of three rows. _dashPoints and
        /// _dashStickyPoints are paired by index for each DashSpot.
        /// </summary>
        private Point[] _correctWordPoints, _dashPoints, _dashStickyPoints;
        /// <summary>
        /// Home positions of the eight sticky notes; note i uses point i.
        /// </summary>
        private Point[] _bottomStickyPoints;

        private Random _generator;
        /// <summary>
        /// Starts at 0. Only State12 changes it, incrementing it after each correct word.
        /// </summary>
        private int _currentWordIndex;
        /// <summary>
        /// Counts push-pin presses for the current word. State12 uses it to pick the booster colour
        /// and then resets it.
        /// </summary>
        private int _attempt;
        /// <summary>
        /// The dash the tutorial works on: 0 in State2, 1 in State3, 2 in State4, unchanged in
        /// States 5–6.
        /// </summary>
        private int _tutorialLetterIndex;

        private string _selectedStickyLetter;
        private IText _selectedStickyText;
        /// <summary>
        /// _isClueWord decides how State12 introduces the next word. _wordFamSuffix decides whether
        /// family letters fill the dashes from the end or from the start.
        /// </summary>
        private bool _wordFamSuffix, _hasReminder, _hasFeedback, _isClueWord;
        /// <summary>
        /// _firstIncorrect alternates wrong checks between INCORRECT_RESPONSE and
        /// VERY_INCORRECT_RESPONSE. _inAutoHelp is set by State11 and cleared by State12 or State9.
        /// </summary>
        private bool _firstIncorrect, _inAutoHelp;
        /// <summary>
        /// True from State1's first-time branch until State9 case 0. It sends PlaceSticky down its
        /// tutorial branch and turns EnableStickys and EnableCheckMark into no-ops.
        /// </summary>
        private bool _inTutorial;
        #endregion

        #region Constructor and Init
        public ReadyToSpell(ActivityDependencies dependencies) : base(dependencies)
        {
            // Built over the framework's DynamicDataProvider and queried only in GetData.
            _dataProvider = new ReadyToSpellDataProvider(DynamicDataProvider);
        }

        /// <summary>
        /// Sets first-run flags and the layout tables. State1_Initialize reads _dashPoints,
        /// _dashStickyPoints and _bottomStickyPoints, so this must run before it.
        /// </summary>
        protected override void Init()
        {
            // First Run Init
            _isClueWord = true;
            // Starting true means the first wrong check for a word goes to INCORRECT_RESPONSE
            // rather than straight to auto-help.
            _firstIncorrect = true;
            _inAutoHelp = false;

            // Initialize sprites to use over and over
            _selectedStickyLetter = " ";
            _selectedStickyText = InitializeText(_selectedStickyLetter, TEXT_SIZE);
            _selectedStickyText.ZIndex = CURSOR_LETTER_ZINDEX;

            _generator = new Random();
            _attempt = 0;

            // Initialize points
            _correctWordPoints = new Point[] { new Point(60,25), new Point(60,80), new Point(60,135),
                                               new Point(210,25), new Point(210,80), new Point(210,135),
                                               new Point(360,25), new Point(360,80), new Point(360,135)};

            // Six dashes spaced 100 px apart horizontally. The matching _dashStickyPoints entry is
            // where a note sits above that dash.
            _dashPoints = new Point[] { new Point(102,350), new Point(202,350), new Point(302,350),
                                        new Point(402,350), new Point(502,350), new Point(602,350)};

            _dashStickyPoints = new Point[] { new Point(60,237), new Point(160,237), new Point(260,237),
                                              new Point(360,237), new Point(460,237), new Point(560,237)};

            _bottomStickyPoints = new Point[] { new Point(64,466), new Point(160,466), new Point(256,466), new Point(351,466),
                                                new Point(448,466), new Point(546,466), new Point(646,466), new Point(743,466)};
        }
        #endregion

        #region Protected Properties, used for testing only
        protected IButtonSprite test_pushPin { get { return _pushPin; } }
        protected StickyNote[] test_stickyNotes { get { return _stickyNotes; } }
        protected Point[] test_dashStickyPoints { get { return _dashStickyPoints; } }
        protected DashSpot[] test_dashSpots { get { return _dashSpots; } }
        protected string test_currentLetters { get { return _currentLetters; } }
        protected string test_wordFamily { get { return _wordFamily; } }
        protected string test_currentWord { get { return _currentWord; } }
        #endregion

        #region State 1 = Intro
        /// <summary>
        /// Case 0 loads the intro media and builds the board, case 1 waits on the intro audio, and
        /// case 2 chooses between the tutorial and the real words.
        /// </summary>
        [State(State.INTRO)]
        public void State1()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    State1_Initialize();                    
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_introAudio));
                    break;
                case 2:
                    if (IsFirstTimeEver)
                    {
                        // Set before the jump so PlaceSticky and Pushpin_Pressed apply the
                        // tutorial rules from State2 on.
                        _inTutorial = true; StateManager.GoToState(State.FIRST_TIME_FRAMEWORK); 
                    }
                    else
                    {
                        StateManager.GoToState(State.SET_UP_WORD_DISPLAY);
                    }
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion
                
        #region State 9 = Set Up Word Display
        /// <summary>
        /// Entered from the intro, from the tutorial's move-on button, and, part way in at
        /// interaction 3, from State12 for clue words.
        /// </summary>
        [State(State.SET_UP_WORD_DISPLAY)]
        public void State9()
        {
            switch (StateManager.Interaction)
            {
                case 0:

                    // Reset variables to correct values
                    _inTutorial = false; _inAutoHelp = false; _attempt = 0;
                    
                    // Replaces the tutorial's dataset 0 with the activity's DataSet and rebuilds
                    // the scoring and audio arrays. It must run before ShowNextLetterSet in case
                    // 2. _currentWordIndex is not touched here.
                    GetData(DataSet);
                    TimeOutManager.Stop();

                    break;
                case 1:
                    // The intro graphics are dropped here, and the whiteboard background hidden in
                    // State1_Initialize is shown instead.
                    _rtsTitle.Dispose();
                    _backgroundIntro.Dispose();

                    _background.Visible = true;
                    break;
                case 2:
                    // Audio for the current word has to be loaded before cases 3 and 4 play it.
                    State9_DownloadAudios();

                    ShowNextLetterSet();
                    // On the tutorial path, State2 already attached the handlers. Attaching them
                    // again would make every press fire twice, so this happens only when the
                    // tutorial was skipped, and only for the first word.
                    if (_currentWordIndex == 0 && !IsFirstTimeEver)
                    {
                        SetEventHandlers();
                    }
                    break; 
                case 3:
                    DisableUserInput();

                    // State12 jumps back in here for clue words, so the reminder and word prompt
                    // also play when a clue word follows a completed word.
                    if (_hasReminder)
                    {
                        _currentInstruction = new AudioSequence(_instruct51, _reminderAudio);
                        StateManager.WaitFor(AudioManager.PlayInstruction(_currentInstruction));
                    }
                    break;
                case 4:
                    EnableCheckMark();

                    // An exact string match picks _instruct13. Any other value, including
                    // "RTS_12_alex", uses _instruct12.
                    if (_wordData[_currentWordIndex].FirstWordInstruction == "RTS_13_alex")
                    {
                        _currentInstruction = new AudioSequence(_instruct13, _targetWords[_currentWordIndex]);
                        StateManager.WaitFor(AudioManager.PlayInstruction(_currentInstruction));
                    }
                    else
                    {
                        _currentInstruction = new AudioSequence(_instruct12, _targetWords[_currentWordIndex]);
                        StateManager.WaitFor(AudioManager.PlayInstruction(_currentInstruction));
                    }
                    break;
                case 5:
                    // The nav bar is shown only for the first word. Later words reach this case
                    // through State12 with the bar already up.
                    TimeOutManager.Start(DEFAULT_USER_TIMEOUT_15_SECONDS);

                    if (_currentWordIndex == 0)
                    {
                        NavBar.LegacyShow();                        
                    }

                    // EnableEmptyDashes first disables all six dashes, then opens only the empty
                    // non-family ones inside the word.
                    EnableEmptyDashes();
                    EnableStickys();
                    EnableUserInput(DEFAULT_USER_TIMEOUT_15_SECONDS);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        #region State 10 = Incorrect Response
        /// <summary>
        /// Handles the first wrong check of a word: it marks the skill as missed, removes wrong
        /// letters, replays the reminder and the stretched word, then reopens input.
        /// </summary>
        [State(State.INCORRECT_RESPONSE)]
        public void State10()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    _pushPin.Disable();

                    TimeOutManager.Stop();
                    // Once false, a skill stays false for the session, because only SetupScoring
                    // sets entries to true.
                    _scoringData[_wordData[_currentWordIndex].SkillName] = false;

                    State10_DownloadAudios();
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct14));
                    // Runs while _instruct14 is playing. Notes that match their position in
                    // _currentWord stay on their dashes.
                    ReturnIncorrectLetters();
                    break;
                case 2:
                    if (_hasReminder)
                    {
                        StateManager.WaitFor(AudioManager.PlayInstruction(new AudioSequence(_instruct51, _reminderAudio)));
                    }
                    break;
                case 3:
                    _currentInstruction = new AudioSequence(_instruct15, _stretchTargetWords[_currentWordIndex]);
                    StateManager.WaitFor(AudioManager.PlayInstruction(_currentInstruction));
                    break; 
                case 4:
                    // EnableAllDashes enables only word-family dashes.
                    // DisableDashesWithDisabledStickies has to run after EnableStickys so dashes
                    // holding locked notes end up disabled.
                    EnableAllDashes();
                    EnableStickys();
                    DisableDashesWithDisabledStickies();
                    TimeOutManager.Start(DEFAULT_USER_TIMEOUT_15_SECONDS);
                    EnableUserInput(DEFAULT_USER_TIMEOUT_15_SECONDS);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        #region State 11 = Very Incorrect Response, autohelp
        /// <summary>
        /// Handles the second wrong check of a word. It switches on auto-help so later drops are
        /// snapped to a correct dash by ForceCorrect.
        /// </summary>
        [State(State.VERY_INCORRECT_RESPONSE)]
        public void State11()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    _pushPin.Disable();

                    TimeOutManager.Stop();
                    // While this is true, PlaceSticky routes drops through ForceCorrect and
                    // EnableStickys enables and highlights only notes whose letter occurs in the
                    // word.
                    _inAutoHelp = true;

                    State11_DownloadAudios();
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct16));
                    ReturnIncorrectLetters();
                    break;
                case 2:
                    _currentInstruction = new AudioSequence(_instruct15, _stretchTargetWords[_currentWordIndex]);
                    StateManager.WaitFor(AudioManager.PlayInstruction(_currentInstruction));
                    break;
                case 3:
                    // DisableStickys with its default -1 disables all eight notes, since their IDs
                    // are 1–8. EnableStickys then re-enables only the notes that auto-help allows.
                    DisableStickys();
                    EnableStickys();
                    break;
                case 4:
                    TimeOutManager.Start(DEFAULT_USER_TIMEOUT_15_SECONDS);
                    EnableUserInput(DEFAULT_USER_TIMEOUT_15_SECONDS);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        #region State 12 = Word Completed
        /// <summary>
        /// Praises the finished word, awards a booster bit, records the word in the list, then
        /// either ends the activity or sets up and introduces the next word.
        /// </summary>
        [State(State.CORRECT_WORD)]
        public void State12()
        {
            int i;
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    _pushPin.Disable();
                    
                    TimeOutManager.Stop();
                    _inAutoHelp = false;
                    State12_DownloadAudios();
                    break;
                case 1:
                    // Highlight the correct word
                    for (i = 0; i < _currentWord.Length; i++)
                    {
                        _dashSpots[i].StickyNote.Highlight();
                    }

                    // Next(3) yields 0, 1 or 2, one for each of the clips RTS_17, RTS_18 and
                    // RTS_19 loaded by State12_DownloadAudios.
                    var a = _generator.Next(3);
                    StateManager.WaitFor(AudioManager.PlayInstruction(new AudioSequence(_instructGood[a], _targetWords[_currentWordIndex])));

                    // Add booster bit based on attempt
                    switch (_attempt)
                    {
                        // _attempt counts pin presses. Correct on the first press gives 1 and
                        // BLUE, on the second press 2 and YELLOW_2, and any later press NONE.
                        case 1:
                            RewardManager.AddBoosterBit(BoosterBitColor.BLUE);
                            break;
                        case 2:
                            RewardManager.AddBoosterBit(BoosterBitColor.YELLOW_2);
                            break;
                        default:
                            RewardManager.AddBoosterBit(BoosterBitColor.NONE);
                            break;
                    }
                    _attempt = 0;
                    break;
                case 2:
                    // Take away highlight
                    for (i = 0; i < _currentWord.Length; i++)
                    {
                        _dashSpots[i].StickyNote.Unhighlight();
                    }

                    // Display correct word
                    _correctWordTexts.Add(InitializeText(_currentWord, CORRECT_TEXT_SIZE, _background));
                    // After the add, the list holds k texts, so the word goes to slot k−1. The
                    // ninth word fills the last of the nine slots.
                    _correctWordTexts[_correctWordTexts.Count - 1].Location = _correctWordPoints[_correctWordTexts.Count - 1];

                    // Audio feedback
                    if (_hasFeedback)
                    {
                        StateManager.WaitFor(AudioManager.PlayInstruction(_feedbackAudio));
                    }
                    break;
                case 3:
                    // With five words, finishing the fifth makes the index 5, equal to Count, so
                    // the state goes to END. Otherwise cases 4–7 prepare the next word.
                    _currentWordIndex++;
                    // When the state changes here, the following cases use the next word's data
                    // only if more words remain, since the index is checked first.
                    if (_currentWordIndex == _wordData.Count)
                    {
                        StateManager.GoToState(State.END);
                    }
                    break;
                case 4:
                    State9_DownloadAudios();
                    ShowNextLetterSet();
                    break;
                case 5:
                    // Clue words re-enter State9 at interaction 3 to play the reminder and the
                    // word prompt. Other words fall through to case 6, which links them to the
                    // previous word.
                    if (_isClueWord)
                    {
                        StateManager.GoToState(State.SET_UP_WORD_DISPLAY);
                        StateManager.GoToInteraction(3);
                    }
                    break;
                case 6:
                    // The index was already incremented in case 3, so index − 1 is the word just
                    // completed and index is the new one.
                    _currentInstruction = new AudioSequence(_instruct20, _targetWords[_currentWordIndex - 1], _instruct21, _targetWords[_currentWordIndex]);
                    StateManager.WaitFor(AudioManager.PlayInstruction(_currentInstruction));
                    break;
                case 7:
                    EnableStickys();
                    EnableEmptyDashes();
                    TimeOutManager.Start(DEFAULT_USER_TIMEOUT_15_SECONDS);
                    EnableUserInput(DEFAULT_USER_TIMEOUT_15_SECONDS);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        #region State 13 = End
        /// <summary>
        /// Submits scores, hides the board, shows the good-work graphic, then plays two closing
        /// prompts whose start and stop events highlight the words and flash the activity-guide
        /// button.
        /// </summary>
        [State(State.END)]
        public void State13()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    TimeOutManager.Stop();
                    DisableUserInput();
                    // Scores are sent before any closing media, from the dictionary built in
                    // GetData and updated by State10.
                    SetMasteryScoresData(_scoringData);

                    State13_DownloadMedia();

                    ShowStickys(false);
                    ShowDashes(false);
                    _pushPin.Visible = false;
                    _pushPin.Disable();
                    break;
                case 1:
                    State13_InitializeMedia();
                    // While RTS_22 plays, AudioManager_AudioStarted highlights every text in
                    // _correctWordTexts and AudioManager_AudioStopped clears the highlight.
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct22)); 
                    break;
                case 2:
                    NavBar.EnableButton(NavBarButton.ACTIVITY_GUIDE, false);
                    NavBar.LegacyShow();
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct23));
                    break;
                case 3:
                    EnableUserInput();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        #region State Helper Methods

        #region State 1
        /// <summary>
        /// Loads the intro media and builds the board objects. The null checks mean a repeat call
        /// reuses the existing dashes, pin and notes instead of making new ones.
        /// </summary>
        private void State1_Initialize()
        {
            _introAudio = InitializeAudio("RTS_intro_anim", AudioType.AMERICAN, AudioRequirement.REQUIRED);
            _clickSfx = InitializeAudio("click_sfx", AudioType.SFX);

            _backgroundIntro = InitializeGraphic("corkboard");
            _background = InitializeGraphic("corkboard_whiteboard");
            _rtsTitle = InitializeGraphic("title");
            _background.Location = new Point(0, 0);
            _background.ZIndex = BACKGROUND_ZINDEX;
            _background.Visible = false;

            _backgroundIntro.Location = new Point(0, 0);
            _backgroundIntro.ZIndex = BACKGROUND_ZINDEX;

            _rtsTitle.Location = new Point(136, 125);
            _rtsTitle.ZIndex = TITLE_ZINDEX;

            if (_dashSpots == null)
            {
                _dashSpots = new DashSpot[NUM_DASHES];
                for (int i = 0; i < NUM_DASHES; i++)
                {
                    // Dash i gets the position pair at index i and DashIndex i. Code elsewhere
                    // relies on that DashIndex to look up the letter in _currentWord.
                    _dashSpots[i] = new DashSpot(this, _background, _dashPoints[i], _dashStickyPoints[i], i);
                }
            }

            if (_pushPin == null)
            {
                // The pin stays hidden until ShowNextLetterSet, and disabled until EnableCheckMark
                // finds every dash in the word filled.
                _pushPin = InitializeButtonSprite("checkmark", "checkmark_hi", "checkmark_depressed", _background);
                _pushPin.Location = new Point(650, 245);
                _pushPin.ButtonHighlight.Location = new Point(-12, -13);
                _pushPin.ButtonDepressed.Location = new Point(-1, 6);
                _pushPin.Visible = false;
                _pushPin.ZIndex = PUSH_PIN_ZINDEX;
            }

            if (_stickyNotes == null)
            {
                _stickyNotes = new StickyNote[NUM_STICKYNOTES];
                for (int i = 0; i < NUM_STICKYNOTES; i++)
                {
                    // IDs run 1–8, one more than the array index. DisableStickys compares against
                    // ID, so its default of -1 matches no note.
                    _stickyNotes[i] = new StickyNote(this, _background, _bottomStickyPoints[i], i + 1);
                }
            }
        }

        #endregion

        #region State 9
        /// <summary>
        /// Loads the audio for the word at _currentWordIndex. It is called from State9 case 2 and
        /// State12 case 4, before ShowNextLetterSet.
        /// </summary>
        private void State9_DownloadAudios()
        {
            // In the tutorial, State7 has already loaded RTS_9, so it is loaded here only when
            // that did not happen.
            if (_instruct9 == null)
            {
                _instruct9 = InitializeAudio("RTS_9", AudioType.INSTRUCTION);
            }
            _instruct51 = InitializeAudio("RTS_51");

            _instruct12 = InitializeAudio("RTS_12");
            _instruct13 = InitializeAudio("RTS_13");

            // Fills only the current word's slot in the arrays sized by GetData.
            _targetWords[_currentWordIndex] = InitializeAudio(_wordData[_currentWordIndex].TargetAudio);
            _stretchTargetWords[_currentWordIndex] = InitializeAudio(_wordData[_currentWordIndex].StretchAudio);

            // Reminder and Feedback
            _hasReminder = _wordData[_currentWordIndex].ReminderAudio != "na";
            // "na" marks a word without that clip. The flags are recomputed in ShowNextLetterSet
            // from the same data.
            _hasFeedback = _wordData[_currentWordIndex].FeedbackAudio != "na";

            // Cleared first so a word without a reminder never keeps the previous word's clip.
            _reminderAudio = null;
            if (_hasReminder)
            {
                _reminderAudio = InitializeAudio(_wordData[_currentWordIndex].ReminderAudio);
            }

            _feedbackAudio = null;
            if (_hasFeedback)
            {
                _feedbackAudio = InitializeAudio(_wordData[_currentWordIndex].FeedbackAudio);
            }
        }

        #endregion

        #region State 10
        private void State10_DownloadAudios()
        {
            _instruct14 = InitializeAudio("RTS_14");
            _instruct15 = InitializeAudio("RTS_15");
        }

        #endregion

        #region State 11
        private void State11_DownloadAudios()
        {
            _instruct16 = InitializeAudio("RTS_16");
        }

        #endregion

        #region State 12
        private void State12_DownloadAudios()
        {
            // Builds the three praise clips named RTS_17, RTS_18 and RTS_19, chosen at random in
            // State12 case 1.
            _instructGood = new IAudio[3];
            for (int i = 0; i < 3; i++)
            {
                int num = i + 17;
                _instructGood[i] =  InitializeAudio("RTS_" + num);
            }

            _instruct20 = InitializeAudio("RTS_20");
            _instruct21 = InitializeAudio("RTS_21");
        }

        #endregion

        #region State 13
        private void State13_DownloadMedia()
        {
            _instruct22 = InitializeAudio("RTS_22");
            _instruct23 = InitializeAudio("RTS_23");

            _goodWork = InitializeGraphic("good_work");
        }

        #region State 13 Helper
        /// <summary>
        /// Places the graphic loaded by State13_DownloadMedia. It runs one interaction later, so it
        /// depends on that download having happened first.
        /// </summary>
        private void State13_InitializeMedia()
        {
            _goodWork.Location = new Point(181, 260);
            _goodWork.ZIndex = LETTER_ZINDEX;
        }

        #endregion

        #endregion

        #region Helper Methods

        #region ShowNextLetterSet
        /// <summary>
        /// Lays out the word at _currentWordIndex. It clears the board, shows one dash per letter,
        /// puts word-family letters on fixed notes and deals the remaining letters onto the bottom
        /// notes. GetData must have filled _wordData first.
        /// </summary>
        private void ShowNextLetterSet()
        {
            _pushPin.Visible = true;

            // Initialize current word and letters
            _currentWord = _wordData[_currentWordIndex].TargetWord;
            _currentLetters = _wordData[_currentWordIndex].Letters;
            
            // Either of the two first-word instruction values marks a clue word. State12 case 5
            // uses the flag to choose how the next word is introduced.
            _isClueWord = _wordData[_currentWordIndex].FirstWordInstruction == "RTS_13_alex" || _wordData[_currentWordIndex].FirstWordInstruction == "RTS_12_alex";
            _hasReminder = _wordData[_currentWordIndex].ReminderAudio != "na";
            _hasFeedback = _wordData[_currentWordIndex].FeedbackAudio != "na";

            _wordFamSuffix = _wordData[_currentWordIndex].WordFamilyPrefixOrSuffix == "suffix";

            // Set up new word
            ResetStickyNotes();

            ShowDashes();

            // "na" becomes an empty family, so SetLetters places only free letters.
            _wordFamily = _wordData[_currentWordIndex].WordFamily != "na" ? _wordData[_currentWordIndex].WordFamily : "";
            SetLetters(_wordFamily, _currentLetters, _currentWord.Length, _wordFamSuffix);

            ShowStickys(true);
        }

        #region SetLetters
        // Sets up the wordfamily and letters
        private void SetLetters(string wordFamily, string currentLetters, int wordLength, bool suffix)
        {
            // Family letters go onto notes 7, 6, … and are fixed on disabled dashes with a white
            // background. Example: word "cat", family "at", suffix, letters "catm". Reversed, 't'
            // goes to dash 2 on note 7 and 'a' to dash 1 on note 6, leaving "cm", so note 0 gets
            // 'c' and note 1 gets 'm'.
            int i; int j; char letter;

            // suffix = true if word family is a suffix
            if (suffix)
            {
                // For a suffix, the loop walks the family backwards from the last dash of the
                // word, so the family ends exactly at the end of the word.
                i = 7;
                j = wordLength - 1;
                foreach (char subletter in wordFamily.Reverse())
                {
                    letter = subletter;
                    _dashSpots[j].SetStickyNote(_stickyNotes[i]);
                    _dashSpots[j].Disable();
                    _dashSpots[j].StickyNote.Letter = letter + "";
                    _dashSpots[j].StickyNote.SetWhiteBkgd();
                    _dashSpots[j].IsInWordFamily = true;
                    // Each family letter is removed once from the pool so it isn't dealt again. If
                    // the pool lacks that letter, LastIndexOf returns -1 and Remove throws
                    // ArgumentOutOfRangeException.
                    currentLetters = currentLetters.Remove(currentLetters.LastIndexOf(letter), 1);
                    i--; j--;
                }
            }
            // prefix
            else
            {
                // For a prefix, the family fills dashes from 0 upward, again using notes from
                // index 7 downward.
                i = 7;
                j = 0;
                foreach (char subletter in wordFamily)
                {
                    letter = subletter;
                    _dashSpots[j].SetStickyNote(_stickyNotes[i]);
                    _dashSpots[j].Disable();
                    _dashSpots[j].StickyNote.Letter = letter + "";
                    _dashSpots[j].StickyNote.SetWhiteBkgd();
                    _dashSpots[j].IsInWordFamily = true;
                    currentLetters = currentLetters.Remove(currentLetters.LastIndexOf(letter), 1);
                    i--; j++;
                }
            }

            // Setting letters
            i = 0;
            // The remaining letters fill notes from index 0. This stays clear of the family notes
            // only while family length plus remaining letters is at most eight.
            foreach (char subletter in currentLetters)
            {
                letter = subletter;
                _stickyNotes[i++].Letter = letter + "";
            }
        }

        #endregion
        #endregion

        #region PlaceSticky
        // Triggered when a sticky note is let go
        private void PlaceSticky(StickyNote stickyNote, Point location, bool moved)
        {
            // Handles a note being released. A tap, meaning a press that moved 10 px or less,
            // targets the first empty enabled dash. A drag targets the enabled dash under the
            // pointer. The branch taken depends on tutorial and auto-help mode.
            if (stickyNote == null) return;

            DisableUserInput();  // Timeout feature makes sure a sticky note that is not placed properly by the user will return to the bottom

            UnhighlightDashes();
            // Both lookups return -1 when there is no suitable dash.
            var index = moved ? OverDashSpot(location) : GetNextEmptyIndex();

            StickyNote prevStickyNote;
            DashSpot clickedSpot;
            if (!_inTutorial)
            {
                // Covers taps and drops off every dash. In normal mode, a note already on a dash
                // goes back home, a bottom note that is tapped fills the next empty dash, and
                // anything else returns home.
                if (!moved || index < 0)
                {
                    if (_inAutoHelp)
                    {
                        // In auto-help, ForceCorrect places the note on a dash matching its
                        // letter, whatever the tap or drop position.
                        ForceCorrect(GetNextEmptyIndex(), stickyNote);
                    }
                    else if (stickyNote.OnDash)
                    {
                        // Tapping or dragging away a note that sits on a dash empties that dash
                        // and sends the note home.
                        prevStickyNote = _dashSpots[stickyNote.DashIndex].RemoveStickyNote();
                        ReturnStickyToBottom(prevStickyNote);
                    }
                    else if (index >= 0)
                    {
                        _dashSpots[index].SetStickyNote(stickyNote);
                    }
                    else
                    {
                        ReturnStickyToBottom(stickyNote);
                    }
                }
                else
                {
                    // A drop onto an enabled dash. An occupied dash swaps notes, and an empty one
                    // takes the note directly.
                    clickedSpot = _dashSpots[index];
                    clickedSpot.Unhighlight();

                    if (!_inAutoHelp)
                    {
                        if (clickedSpot.HasSticky)
                        {
                            SwapSticky(clickedSpot, stickyNote);
                        }
                        else
                        {
                            if (stickyNote.OnDash)
                            {
                                _dashSpots[stickyNote.DashIndex].RemoveStickyNote();   // We don't want to return it to bottom because it graphically jumps to bottom then straight back up
                            }

                            clickedSpot.SetStickyNote(stickyNote);
                        }
                    }
                    else
                    {
                        // In auto-help, a drop on a dash is accepted only where its letter
                        // belongs. ForceCorrect otherwise moves it to the first matching dash.
                        ForceCorrect(index, stickyNote);
                    }
                }
            }
            else
            {
                // Tutorial rules. Removing the note from the current tutorial dash, or dropping
                // the note on a dash, completes the step and moves to the next state.
                if (index < 0 || stickyNote.OnDash)
                {
                    if (_dashSpots[_tutorialLetterIndex].StickyNote != null)
                    {
                        prevStickyNote = _dashSpots[_tutorialLetterIndex].RemoveStickyNote();
                        ReturnStickyToBottom(prevStickyNote);

                        // This moves to the state whose value is one higher, so the tutorial order
                        // depends on the State values of States 2–8 being consecutive.
                        int state = StateManager.State;
                        StateManager.GoToState(state + 1);
                    }
                    else
                    {
                        ReturnStickyToBottom(stickyNote);
                    }
                }
                else
                {
                    clickedSpot = _dashSpots[index];
                    clickedSpot.Unhighlight();

                    clickedSpot.SetStickyNote(stickyNote);

                    int state = StateManager.State;
                    StateManager.GoToState(state + 1);
                }
            }

            // Whatever branch ran, the note drops back to its normal layer and input, notes and
            // the pin are re-evaluated. EnableStickys and EnableCheckMark do nothing in the
            // tutorial.
            stickyNote.ZIndex = STICKY_NOTE_ZINDEX;
            EnableCheckMark();
            EnableStickys();
            EnableUserInput();
        }
        // Swaps the two stickynotes
        private void SwapSticky(DashSpot spotClicked, StickyNote stickyNote)
        {
            // When the dragged note came from another dash, the two notes trade dashes. When it
            // came from the bottom, the displaced note goes home.
            if (stickyNote.OnDash)
            {
                // if Sticky note is on a spot in the dash, switches them
                var index = stickyNote.DashIndex;
                StickyNote prevStickyNote = spotClicked.RemoveStickyNote();
                _dashSpots[index].SetStickyNote(prevStickyNote);
            }
            else
            {
                StickyNote prevStickyNote = spotClicked.RemoveStickyNote();
                ReturnStickyToBottom(prevStickyNote);
            }

            // The dragged note takes the target dash last, after the previous occupant has been
            // removed.
            spotClicked.SetStickyNote(stickyNote);
        }

        #endregion

        #region ReturnSticky
        // Returns the stickynote to the bottom
        private void ReturnStickyToBottom(StickyNote stickynote) { stickynote.Background.Location = stickynote.OrigLocation; }
        // Return all incorrect letters to the bottom
        private void ReturnIncorrectLetters()
        {
            // Leaves correct letters in place after a wrong check, so only mismatched notes return
            // to the bottom.
            foreach (DashSpot subspot in _dashSpots)
            {
                DashSpot spot = subspot;
                if (!spot.HasSticky) continue;
                // The comparison is case-sensitive against the word's character at the dash
                // position. Convert.ToChar(string) throws unless Letter is exactly one character.
                if (_currentWord[spot.DashIndex] != Convert.ToChar(spot.Letter))
                {
                    var sticky = spot.RemoveStickyNote();
                    ReturnStickyToBottom(sticky);
                }
            }
        }
        #endregion

        #region Enable/Disable Stickys/Dashes
        // Sets all spaces empty and returns all stickynotes to the bottom
        private void ResetStickyNotes()
        {
            // First empties every occupied dash, restoring its note's blank letter and yellow
            // background. Then every note is unhighlighted, cleared and moved to its home
            // position.
            foreach (DashSpot subspot in _dashSpots)
            {
                DashSpot spot = subspot;
                if (spot.HasSticky)
                {
                    spot.StickyNote.ClearLetter();
                    spot.StickyNote.SetYellowBkgd();
                    var sticky = spot.RemoveStickyNote();
                    ReturnStickyToBottom(sticky);
                }
            }

            foreach (StickyNote stickyNote in _stickyNotes)
            {
                StickyNote sticky = stickyNote;
                sticky.Unhighlight();
                sticky.ClearLetter();
                sticky.Location = sticky.OrigLocation;
            }
        }
        // Enables stickyNotes
        private void EnableStickys()
        {
            // In the tutorial, notes are enabled one at a time by the tutorial states, so nothing
            // happens here.
            if (!_inTutorial)
            {
                if (!_inAutoHelp)
                {
                    foreach (var sticky in _stickyNotes)
                    {
                        // Locked notes stay disabled in normal play.
                        if (!sticky.Locked) sticky.Enable();
                    }
                }
                else
                {
                    foreach (var sticky in _stickyNotes)
                    {
                        // In auto-help, only notes whose letter occurs in the word, compared
                        // case-insensitively, are touched. Others keep whatever state they had.
                        if (_currentWord.ToLower().Contains(sticky.Letter.ToLower()))
                        {
                            // A fitting note already on a dash has its dash disabled so it stays
                            // put. A fitting note at the bottom is enabled, and both kinds are
                            // highlighted.
                            if (sticky.OnDash) _dashSpots[sticky.DashIndex].Disable();
                            else sticky.Enable();
                            
                            sticky.Highlight();
                        }
                    }
                }
            }
        }

        // In autotutor, disables any dashspots with disabled stickys
        private void DisableDashesWithDisabledStickies()
        {
            // Used after a wrong check so dashes holding locked notes stay closed once
            // EnableAllDashes has opened the family dashes.
            foreach (DashSpot spot in _dashSpots.Where(d => d.HasSticky && d.StickyNote.Locked))
            {
                spot.Disable();
            }
        }

        // Disables stickys, all except the specified one
        private void DisableStickys(int exceptionIndex = -1)
        {
            foreach (var sticky in _stickyNotes)
            {
                // PressBegan passes the pressed note's ID so only that note stays draggable while
                // it is held.
                if (sticky.ID != exceptionIndex)
                {
                    sticky.Disable();
                }
            }
        }

        // Sets stickys visible or invisible
        private void ShowStickys(bool visible)
        {
            foreach (var sticky in _stickyNotes)
            {
                sticky.Visible = visible;
            }
        }
        #endregion

        #region ForceCorrect - Used for tutor
        /// <summary>
        /// Places the note only on a dash whose word letter matches. It tries the given index
        /// first, then the first enabled dash for that letter. If neither fits, the note is not
        /// placed by this method. Example: for "cat", dropping 'c' on empty dash 0 places it at
        /// once.
        /// </summary>
        private void ForceCorrect(int dashspotIndex, StickyNote stickyNote)
        {
            if (dashspotIndex >= 0 && dashspotIndex < _currentWord.Length)
            {
                var spot = _dashSpots[dashspotIndex];
                // This first check is case-insensitive, while GetNextCorrectIndex compares
                // case-sensitively.
                if (!spot.HasSticky && _currentWord[spot.DashIndex].ToString().ToLower() == stickyNote.Letter.ToLower())
                {
                    spot.SetStickyNote(stickyNote);
                }
                else
                {
                    // GetNextCorrectIndex ignores whether the dash is occupied. It returns the
                    // first enabled dash whose word letter equals the note's letter.
                    var i = GetNextCorrectIndex(stickyNote.Letter);
                    if (i >= 0 && i < _currentWord.Length)
                    {
                        _dashSpots[GetNextCorrectIndex(stickyNote.Letter)].SetStickyNote(stickyNote);
                    }
                }
            }
            else
            {
                // A negative index arrives here when no empty dash was found.
                var i = GetNextCorrectIndex(stickyNote.Letter); 
                if (i >= 0 && i < _currentWord.Length)
                {
                    _dashSpots[i].SetStickyNote(stickyNote);
                }
            }
        }
        #endregion        

        #region Dashspot helper methods

        // Returns the index of the first empty dashspot
        private int GetNextEmptyIndex()
        {
            foreach (var spot in _dashSpots)
            {
                // Dashes that are disabled, such as word-family dashes, are skipped even when
                // their Letter is empty.
                if (spot.IsEnabled && spot.Letter == string.Empty)
                {
                    return spot.DashIndex;
                }
            }
            return -1;
        }

        // Currently used only in ForceCorrect to help autotutor
        private int GetNextCorrectIndex(string letter)
        {
            foreach (var spot in _dashSpots)
            {
                // The comparison is exact and case-sensitive, and only enabled dashes are
                // considered.
                if (spot.IsEnabled && _currentWord[spot.DashIndex] + "" == letter)
                {
                    return spot.DashIndex;
                }
            }
            return -1;
        }

        // Returns index of DashSpot that the point lies over
        private int OverDashSpot(Point location)
        {
            var index = -1;
            foreach (var spot in _dashSpots)
            {
               // The loop does not stop at the first hit, so if enabled dashes overlap at the
               // point, the highest index wins. It returns -1 when no dash contains the point.
               if (spot.IsEnabled && spot.Contains(location)) index = spot.DashIndex;
            }
            return index;
        }

        // Makes dashes visible based on the word
        private void ShowDashes(bool visible = true)
        {
            for (var i = 0; i < NUM_DASHES; i++)
            {
                // Dashes beyond the word length are always hidden. For a four-letter word, dashes
                // 0–3 follow the visible argument and dashes 4–5 are hidden.
                _dashSpots[i].Visible = i >= _currentWord.Length ? false : visible;
            }
        }

        // Enables all dashes in the word family
        private void EnableAllDashes()
        {
            // Despite the name, this enables only dashes marked as word-family letters.
            foreach (var dash in _dashSpots.Where(d => d.IsInWordFamily)) dash.Enable();
        }

        // Enables empty dashes in the word
        private void EnableEmptyDashes()
        {
            // Every dash is disabled first, so dashes left over from a longer previous word are
            // closed too.
            for (var i = 0; i < _dashSpots.Length; i++)
            {
                _dashSpots[i].Disable();
            }
            // Within the word, only empty dashes that are not family letters are opened for the
            // learner.
            for (var i = 0; i < _currentWord.Length; i++)
            {
                if (_dashSpots[i].Letter == "" && !_dashSpots[i].IsInWordFamily)
                {
                    _dashSpots[i].Enable();
                }
            }
        }

        // Turns the highlights off on the dashes
        private void UnhighlightDashes()
        {
            // Clears highlights only within the current word's length.
            for (int i = 0; i < _currentWord.Length; i++)
            {
                _dashSpots[i].Unhighlight();
            }
        }
        #endregion

        #region Check Mark
        /// <summary>
        /// Outside the tutorial, the pin is enabled and flashing only when every dash of the word
        /// holds a note. Family dashes count, since they always hold one.
        /// </summary>
        private void EnableCheckMark()
        {
            if (!_inTutorial)
            {
                var check = true;
                for (var i = 0; i < _currentWord.Length; i++)
                {
                    if (!_dashSpots[i].HasSticky) check = false;
                }
                
                if (check)
                {
                    // With the word complete, the pin instruction becomes the last instruction.
                    // Otherwise the word's own prompt is restored.
                    AudioManager.SetLastInstruction(_instruct9);
                    _pushPin.StartFlashing();
                    _pushPin.Enable();
                }
                else
                {
                    AudioManager.SetLastInstruction(_currentInstruction);
                    _pushPin.StopFlashing();
                    _pushPin.Disable();
                }
            } 
        }
        private void Pushpin_Pressed(object sender, PressEventArgs e)
        {
            // Every press counts, including wrong ones. State12 turns the count into the booster
            // colour.
            _attempt++;
            _pushPin.StopFlashing();
            _pushPin.Unhighlight();

            AudioManager.PlaySfx(_clickSfx);

            // In the tutorial, the pin only advances from State7 to State8.
            if (_inTutorial)
            {
                int state = StateManager.State;
                StateManager.GoToState(state + 1);
            }
            else
            {
                string current = "";
                // Builds the spelled word from the dashes inside the word length. The comparison
                // below ignores case.
                for (int i = 0; i < _currentWord.Length; i++)
                {
                    current += _dashSpots[i].Letter;
                }

                if (_currentWord.ToLower() == current.ToLower())
                {
                    _firstIncorrect = true;
                    StateManager.GoToState(State.CORRECT_WORD);
                }
                else
                {
                    // Wrong checks alternate. The first goes to INCORRECT_RESPONSE, the second to
                    // VERY_INCORRECT_RESPONSE and resets the flag, and a third goes to
                    // INCORRECT_RESPONSE again.
                    if (_firstIncorrect)
                    {
                        _firstIncorrect = false;
                        StateManager.GoToState(State.INCORRECT_RESPONSE);
                    }
                    else
                    {
                        _firstIncorrect = true;
                        StateManager.GoToState(State.VERY_INCORRECT_RESPONSE);
                    }
                }
            }
        }

        #endregion

        #region Data Provider
        /// <summary>
        /// Loads the word list for a dataset and rebuilds everything sized by it. It is called with
        /// 0 for the tutorial and with DataSet in State9. _currentWordIndex keeps its value.
        /// </summary>
        private void GetData(int dataset)
        {
            _wordData = _dataProvider.GetWordsForDataSet(dataset);

            _scoringData = new Dictionary<string, bool>();
            SetupScoring();

            // Sized to the word count but empty. State9_DownloadAudios fills each slot when its
            // word comes up.
            _targetWords = new IAudio[_wordData.Count];
            _stretchTargetWords = new IAudio[_wordData.Count];
            _correctWordTexts = new List<IText>();
        }

        private void SetupScoring()
        {
            // Every skill starts as passed. Dictionary.Add throws ArgumentException if two words
            // share a SkillName.
            for (int i = 0; i < _wordData.Count(); i++) _scoringData.Add(_wordData[i].SkillName, true);
        }

        #endregion

        #region Set Event Handlers
        /// <summary>
        /// Wires the pin and all eight notes. It must run only once per activity, because each call
        /// adds another copy of every handler.
        /// </summary>
        private void SetEventHandlers()
        {
            _pushPin.Pressed += new EventHandler<PressEventArgs>(Pushpin_Pressed);

            for (var i = 0; i < NUM_STICKYNOTES; i++)
            {
                var stickyNote = _stickyNotes[i];
                // startLoc and isMoved are declared inside the loop, so each note's three handlers
                // share their own copies of the drag state.
                Point startLoc = new Point(0, 0);
                var isMoved = false;

                stickyNote.Background.PressBegan += (s, e) =>
                {
                    // Keeps only the pressed note enabled while it is held, and raises it above
                    // everything else.
                    DisableStickys(stickyNote.ID);
                    if (!_inAutoHelp) stickyNote.StopBlinking();
                    stickyNote.ZIndex = MOVING_STICKY_ZINDEX;
                    startLoc = e.Point;
                    isMoved = false;
                };

                stickyNote.Background.PressMoved += (s, e) =>
                {
                    Point location = e.Point;
                    // A move of more than 10 px from the press point turns the press into a drag
                    // for the rest of the gesture. Smaller jitter still counts as a tap.
                    if (!isMoved && startLoc.DistanceFrom(location) > 10)
                    {
                        isMoved = true;
                    }
                    // The dash under the pointer is highlighted while dragging, and all dashes are
                    // cleared when the pointer is over none.
                    var dashIndex = OverDashSpot(location);

                    // Highlight
                    if (dashIndex >= 0)
                    {
                        UnhighlightDashes();
                        _dashSpots[dashIndex].Highlight();
                    }
                    if (dashIndex < 0) UnhighlightDashes();
                };

                // On release, PlaceSticky decides between tap and drag behaviour using isMoved.
                stickyNote.Background.PressEnded += (s, e) => PlaceSticky(stickyNote, e.Point, isMoved);
            }
        }

        #endregion
        #endregion

        #endregion

        #region States 2-8, Tutorial
        #region State 2
        /// <summary>
        /// The first tutorial step uses dataset 0. It enables one note and the first dash, and
        /// plays the prompts whose start events make them blink.
        /// </summary>
        [State(State.FIRST_TIME_FRAMEWORK)]
        public void State2()
        {
            switch(StateManager.Interaction)
            {
                case 0:
                    // Tutorial data comes from dataset 0. State9 later reloads the real dataset,
                    // and _tutorialLetterIndex starts at the first dash.
                    GetData(0); _tutorialLetterIndex = 0;
                    State2_DownloadAudios();
                    break;
                case 1:
                    _rtsTitle.Dispose();
                    _backgroundIntro.Dispose();

                    _background.Visible = true;
                    break;
                case 2:
                    ShowNextLetterSet(); 
                    // Handlers are attached here on the tutorial path, which is why State9 skips
                    // attaching them when IsFirstTimeEver holds.
                    SetEventHandlers();
                    break;
                case 3:                    
                    // Each tutorial step first disables every dash and note, then enables the
                    // single pair the learner should use.
                    DisableStickiesDashes();
                    _stickyNotes[4].Enable();   // 'to'
                    _dashSpots[_tutorialLetterIndex].Enable();  // First spot
                    break;
                case 4:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct1));
                    break;
                case 5:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct49));
                    break;
                case 6:
                    // RTS_2 starting makes note 4 blink and RTS_3 makes the current tutorial dash
                    // blink, through AudioManager_AudioStarted.
                    StateManager.WaitFor(AudioManager.PlayInstruction(new AudioSequence(_instruct2, _instruct49, _instruct3)));
                    break;
                case 7:
                    EnableUserInput();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        private void State2_DownloadAudios()
        {
            _instruct1 = InitializeAudio("RTS_1", AudioType.INSTRUCTION);
            _instruct49 = InitializeAudio("RTS_49");
            _instruct2 = InitializeAudio("RTS_2", AudioType.INSTRUCTION);
            _instruct3 = InitializeAudio("RTS_3", AudioType.INSTRUCTION);
        }

        #endregion

        #region State 3
        /// <summary>
        /// The second tutorial placement. It advances _tutorialLetterIndex to dash 1 and enables
        /// note 1 for it.
        /// </summary>
        [State(State.FIRST_TIME_STICKYNOTE)]
        public void State3()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();

                    DisableStickiesDashes();
                    // Incremented before the dash is enabled, so the dash enabled below is the
                    // next one.
                    _tutorialLetterIndex++;

                    State3_DownloadAudios();
                    _stickyNotes[1].Enable();   // 'be'
                    _dashSpots[_tutorialLetterIndex].Enable();
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.PlayInstruction(new AudioSequence(_instruct4, _instruct49, _instruct3)));
                    break;
                case 2:
                    EnableUserInput();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        private void State3_DownloadAudios()
        {
            _instruct4 = InitializeAudio("RTS_4", AudioType.INSTRUCTION);
        }

        #endregion

        #region State 4
        [State(State.FIRST_TIME_ENDING)]
        public void State4()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The third placement targets dash 2 using note 7, after incrementing
                    // _tutorialLetterIndex.
                    _tutorialLetterIndex++;

                    DisableUserInput();
                    State4_DownloadAudios();

                    DisableStickiesDashes();
                    _stickyNotes[7].Enable();   // 't'
                    _dashSpots[_tutorialLetterIndex].Enable();    // last spot   
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.PlayInstruction(new AudioSequence(_instruct5, _instruct49, _instruct3)));
                    break;
                case 2:
                    EnableUserInput();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        private void State4_DownloadAudios()
        {
            _instruct5 = InitializeAudio("RTS_5", AudioType.INSTRUCTION);
        }

        #endregion

        #region State 5
        [State(State.FIRST_TIME_FINISH)]
        public void State5()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    State5_DownloadAudios();

                    DisableStickiesDashes();
                    // Only the note now on the last tutorial dash is enabled. Removing it triggers
                    // PlaceSticky's tutorial branch, which sends the note home and advances to
                    // State6.
                    _dashSpots[_tutorialLetterIndex].StickyNote.Enable();    // still 't' but what's on the last spot
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct6));
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct7));
                    EnableUserInput();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        private void State5_DownloadAudios()
        {
            _instruct6 = InitializeAudio("RTS_6", AudioType.INSTRUCTION);
            _instruct7 = InitializeAudio("RTS_7", AudioType.INSTRUCTION);
        }

        #endregion

        #region State 6
        [State(State.FIRST_TIME_FINAL_INSTRUCT)]
        public void State6()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    State6_DownloadAudios();
                    DisableStickiesDashes();
                    // Note 7 and the same dash are re-enabled so the learner puts the removed
                    // letter back, which advances to State7.
                    _stickyNotes[7].Enable();   // 't'
                    _dashSpots[_tutorialLetterIndex].Enable();

                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct8));
                    EnableUserInput();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        private void State6_DownloadAudios()
        {
            _instruct8 = InitializeAudio("RTS_8", AudioType.INSTRUCTION);
        }

        #endregion

        #region State 7
        [State(State.FIRST_TIME_PUSHPIN)]
        public void State7()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    // Loaded here as well so State9_DownloadAudios can skip reloading it. RTS_9
                    // starting makes the pin flash.
                    _instruct9 = InitializeAudio("RTS_9", AudioType.INSTRUCTION);
                    
                    DisableStickiesDashes();
                    // With every note and dash disabled, the pin is the only active control.
                    // Pressing it advances to State8 through Pushpin_Pressed.
                    _pushPin.Enable();
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct9));
                    break;
                case 2:                    
                    EnableUserInput();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        #region State 8
        [State(State.FIRST_TIME_GOOD_JOB)]
        public void State8()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    State8_DownloadAudios();
                    DisableStickiesDashes();
                    _pushPin.Disable();
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct50));
                    break;
                case 2:
                    // Shows the nav bar with the move-on button. RTS_11 makes it flash, and
                    // OnMoveOnButton leaves the tutorial for the real words.
                    NavBar.EnableButton(NavBarButton.MoveOn, false);
                    NavBar.LegacyShow();
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct11));
                    EnableUserInput();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        private void State8_DownloadAudios()
        {
            _instruct50 = InitializeAudio("RTS_50");
            _instruct11 = InitializeAudio("RTS_11", AudioType.INSTRUCTION);
        }

        #endregion

        #endregion

        #region Replay
        /// <summary>
        /// Clears the board and sends the activity to SET_UP_WORD_DISPLAY before the base handler
        /// runs. State9 then reloads the dataset and resets the tutorial flags.
        /// </summary>
        public override void OnMoveOnButton()
        {
            NavBar.DisableButton(NavBarButton.MoveOn,true);
            NavBar.LegacyShow();
            ShowStickys(false);
            ResetStickyNotes();
            StateManager.GoToState(State.SET_UP_WORD_DISPLAY);
            base.OnMoveOnButton();
        }
        #endregion

        #region Blinking Animations

        #region AudioEvent Handlers
        /// <summary>
        /// Drives blinking and highlighting from audio names. Each name must match the name passed
        /// to InitializeAudio. Several of these blinks have no stop here; they end when
        /// DisableStickiesDashes or PressBegan stops them.
        /// </summary>
        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            if (e.AudioRecord.Name == "RTS_2")
            {
                _stickyNotes[4].StartBlinking();
            }
            if (e.AudioRecord.Name == "RTS_3")
            {
                // Uses the current _tutorialLetterIndex, so the dash that blinks follows the
                // tutorial step that played RTS_3.
                _dashSpots[_tutorialLetterIndex].StartBlinking();
            }
            if (e.AudioRecord.Name == "RTS_4")
            {
                _stickyNotes[1].StartBlinking();
            }
            if (e.AudioRecord.Name == "RTS_5")
            {
                _stickyNotes[7].StartBlinking();
            }
            if (e.AudioRecord.Name == "RTS_7")
            {
                _stickyNotes[7].StartBlinking();
            }
            if (e.AudioRecord.Name == "RTS_8")
            {
                _stickyNotes[7].StartBlinking();
            }
            // The same clip plays in the tutorial and, after a word is complete, as the repeatable
            // last instruction, so the pin flashes in both cases.
            if (e.AudioRecord.Name == "RTS_9")
            {
                _pushPin.StartFlashing();
            }
            if (e.AudioRecord.Name == "RTS_11")
            {
                NavBar.StartFlashing(NavBarButton.MoveOn);
            }
            if (e.AudioRecord.Name == "RTS_22")
            {
                foreach (var word in _correctWordTexts)
                {
                    // Every completed word is highlighted in one fixed colour while the closing
                    // praise plays.
                    word.SetHighlightColor(new Color(35, 128, 254, 255));
                    word.Highlight();
                }
            }
            if (e.AudioRecord.Name == "RTS_23")
            {
                NavBar.StartFlashing(NavBarButton.ACTIVITY_GUIDE);
            }
            // RTS_50 plays in State8, when the three tutorial dashes all hold notes, so their
            // StickyNote references are set.
            if (e.AudioRecord.Name == "RTS_50")
            {
                for (int i = 0; i < 3; i++)
                {
                    _dashSpots[i].StickyNote.StartBlinking();
                }
            }
        }
        /// <summary>
        /// Undoes only the effects that should end with their clip: the tutorial dash blink, the
        /// nav-bar flashes and the word highlight.
        /// </summary>
        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            if (e.AudioRecord.Name == "RTS_3")
            {
                _dashSpots[_tutorialLetterIndex].StopBlinking();
            }
            if (e.AudioRecord.Name == "RTS_11")
            {
                NavBar.StopFlashing(NavBarButton.MoveOn);
            }
            if (e.AudioRecord.Name == "RTS_22")
            {
                foreach (var word in _correctWordTexts)
                {
                    word.Unhighlight();
                }
            }
            if (e.AudioRecord.Name == "RTS_23")
            {
                NavBar.StopFlashing(NavBarButton.ACTIVITY_GUIDE);
            }
            if (e.AudioRecord.Name == "RTS_50")
            {
                for (int i = 0; i < 3; i++)
                {
                    _dashSpots[i].StickyNote.StopBlinking();
                }
            }
        }

        #endregion

        #region Sticky Note Enable/Disable for First Time
        /// <summary>
        /// Used at the start of each tutorial step to stop any blinking left over from the previous
        /// prompt and to lock every dash and note before one pair is re-enabled.
        /// </summary>
        private void DisableStickiesDashes()
        {
            for (int i = 0; i < NUM_DASHES; i++)
            {
                _dashSpots[i].StopBlinking();
                _dashSpots[i].Disable();
            }
            for (int i = 0; i < NUM_STICKYNOTES; i++)
            {
                _stickyNotes[i].StopBlinking();
                _stickyNotes[i].Disable();
            }
        }

        #endregion

        #endregion
    }
}
