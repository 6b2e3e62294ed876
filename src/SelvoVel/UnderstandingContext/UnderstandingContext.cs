/*
 * Runs a word-in-the-blank activity as a state machine, where the state manager calls each [State]
 * method, which switches on StateManager.Interaction and moves on through waits, GoToInteraction
 * or GoToState jumps, or user events. The flow is: an intro with a zoom animation and a "Context"
 * screen (which can be skipped), then a fixed tutorial question, then a loop over the dataset's
 * questions. Each question shows a sentence with a blank and three word buttons, then appends up
 * to two context clues, and each correct step takes one word out of the accepted list.
 * Word_Dropped checks a dropped word against _correctAnswers and routes to a correct or incorrect
 * feedback state; after the last clue the learner clicks the sentence to find the clue text.
 * Fields such as _currText, _contextNum, _questionNum, _correct and _correctAnswers carry progress
 * between states, and Init must run first because it loads the data and the score entry.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using SelvoVel.Extensions;
using QuaviTix;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.UnderstandingContext
{
    [ProductFeature(Product.Craft1)]
    [ActivityVisibilityAttribute(ReleaseLevel.Trial, ReleaseVisibility.Hidden)]
    public class UnderstandingContext : Activity
    {
        /// <summary>
        /// Each value ties a state method to its State attribute. OnMoveOnButton uses the literal
        /// 20, which has to stay equal to STATE_TUTORIAL.
        /// </summary>
        protected const int STATE_INTRO = 10;
        protected const int STATE_TUTORIAL = 20;
        protected const int STATE_TUT_CORRECT = 30;
        protected const int STATE_TUT_INCORRECT = 40;
        protected const int STATE_QUESTION = 50;
        protected const int STATE_CORRECT = 60;
        protected const int STATE_INCORRECT = 70;
        protected const int STATE_OUTRO = 80;

        private const int TUTORIAL_1 = 10;
        private const int TUTORIAL_2 = 20;
        private const int TUTORIAL_3 = 30;
        private const int TUTORIAL_4 = 40;
        
        /// <summary>
        /// Interaction numbers that are reused across states. QUESTION_CLUE and CORRECT_CLUE are
        /// the first and second clue blocks inside STATE_TUTORIAL, and QUESTION_CLUE is also the
        /// prompt in STATE_QUESTION. NEW_QUESTION and NEW_CONTEXT are STATE_QUESTION steps.
        /// QUESTION_END is a target in both STATE_TUTORIAL and STATE_CORRECT. Plain literals
        /// elsewhere, such as GoToState(STATE_QUESTION, 3) in State6, do not follow a change to
        /// these values.
        /// </summary>
        private const int QUESTION_CLUE = 10;
        private const int NEW_QUESTION = 2;
        private const int NEW_CONTEXT = 3;
        private const int CORRECT_CLUE = 20;
        private const int QUESTION_END = 30;

        /// <summary>
        /// Intro interactions used when the intro is skipped: 14 plays the short context narration
        /// and 27 shows the MoveOn prompt.
        /// </summary>
        private const int SKIPTO_CONTEXTSCREEN = 14;
        private const int SKIPTO_ENDINTRO = 27;
        
        /// <summary>
        /// Draw order from back to front: background art, reward boxes, buttons and progress dots,
        /// then all text on top.
        /// </summary>
        private const int Z_BG = 10;
        private const int Z_BOX = 20;
        private const int Z_BUTTON = 30;
        private const int Z_TEXT = 40;
        
        /// <summary>
        /// Every run of underscores in a sentence is rewritten to exactly this string, so
        /// Word_Dropped can fill the blank with a plain Replace.
        /// </summary>
        private const string BLANK = "_____";
        /// <summary>
        /// Vars key where PlaceAnswers stores each word's home position. It is read back when a
        /// word slides home after an outside drop or a wrong answer.
        /// </summary>
        private const string KEY_BASELOC = "BaseLocation";

        private const int FONT_SIZE = 30;
        private const int LINE_HEIGHT = 37;
        /// <summary>
        /// Milliseconds used both for word slides and for several pauses between steps.
        /// </summary>
        private const int SLIDE_MS = 1000;
        

        /// <summary>
        /// Created once in the constructor. Init reads dataset 0 from it for the tutorial and
        /// DataSet for the questions.
        /// </summary>
        private readonly UnderstandingContextDataProvider _dynamicDataProvider;
        private UnderstandingContextData _data;
        /// <summary>
        /// Loaded only when the intro is not skipped, and read only on the non-skip tutorial paths.
        /// </summary>
        private UnderstandingContextData _tutData;

        private ISpriteAssetManager<IGraphic> _graphics;
        private IAudioAssetManager _audio;
        private IText _pgraphTxt;
        private readonly Point PGRAPH_LOC = new Point(50, 40);
        /// <summary>
        /// The three draggable word texts. Index i pairs with the graphic named "textBtn{i+1}", and
        /// EnableWords, DisableWords, PlaceAnswers, ResetAfterIncorrect and the tutorial graying
        /// all build that name from the index.
        /// </summary>
        private List<IText> _answerTxts;
        private IText _contextTxt;

        /// <summary>
        /// Created in the tutorial only when the intro is not skipped, so every use of it sits on
        /// tutorial paths.
        /// </summary>
        private SyncHighlighter _syncHi;
        /// <summary>
        /// Question dots, one per question in _data; the outro copies their results into
        /// _splashProgress.
        /// </summary>
        private ProgressBar _progress;
        private ProgressBar _splashProgress;
        /// <summary>
        /// Outro reward texts: the balance before this run, the bits earned, and the sum of the
        /// two.
        /// </summary>
        private IText _priorBalance;
        private IText _earned;
        private IText _postBalance;

        /// <summary>
        /// Holds a single entry, "context_strategies_understanding", which PercentageData returns
        /// and ScoreData reports.
        /// </summary>
        private Dictionary<string, ActivityPercentageData> _scoreResponses;

        /// <summary>
        /// The current sentence with BLANK still in it, plus each context clue appended so far
        /// after two spaces. Drops display a copy with the word filled in, and ResetAfterIncorrect
        /// puts this version back.
        /// </summary>
        private string _currText;
        private string _currWord;
        private IText _lastClicked;
        /// <summary>
        /// Words that still count as right for the current clue. Before any clue it holds all of
        /// the question's words; each correct step removes one. With three words, only one is left
        /// at the last clue.
        /// </summary>
        private List<string> _correctAnswers;
        /// <summary>
        /// Zero-based index into _data; ScoreQuestion reports it as _questionNum + 1.
        /// </summary>
        private int _questionNum;
        /// <summary>
        /// Counts drops made once both clues are shown; it is reset per question, so the first
        /// scored attempt is 1.
        /// </summary>
        private int _attemptNum;
        /// <summary>
        /// How many context clues have been appended: 0 before any, up to 2. Several branches test
        /// for exactly 0, 1 or 2.
        /// </summary>
        private int _contextNum;
        /// <summary>
        /// Stays true while the learner has made no mistake on the current clue or sentence click.
        /// STATE_QUESTION resets it at each new clue, and a wrong drop or a missed sentence click
        /// clears it.
        /// </summary>
        private bool _correct;
        /// <summary>
        /// Questions answered right on the final clue without a mistake since that clue appeared.
        /// It drives the feedback level and the bits shown on the outro.
        /// </summary>
        private int _numCorrect;
        /// <summary>
        /// Set when the intro narration is finished. OnMoveOnButton then goes to the tutorial
        /// instead of the next intro step, and instruct18 stopping records ActivityPlace "3"
        /// instead of "2".
        /// </summary>
        private bool _introDone;
        private bool _skipIntro;
        private Rect _dropRect;
        /// <summary>
        /// Booster balance read in Init; the outro shows it as the prior balance and adds the bits
        /// earned.
        /// </summary>
        private int _bbBalance;
        private readonly Point ORIGIN = new Point(0, 0);

        public UnderstandingContext(ActivityDependencies dependencies)
            : base(dependencies)
        {
            // Wraps the base activity's data provider so the tutorial and question sets can be
            // read by dataset number.
            _dynamicDataProvider = new UnderstandingContextDataProvider(DynamicDataProvider);
        }

        /// <summary>
        /// Uses the dictionary indexer, so it throws KeyNotFoundException if read before Init
        /// creates the entry.
        /// </summary>
        private ActivityPercentageData PercentageData
        {
            get { return _scoreResponses["context_strategies_understanding"]; }
        }

        #region General Init
        protected override void Init()
        {
            // && binds tighter than ||. ActivityPlace "3" is written by AudioManager_AudioStopped
            // once the intro is done and is reset to "1" by OnLetsGoButton, so a stored "3" always
            // skips. Otherwise only a returning learner on DataSet 3 or higher skips; for example,
            // a first-time learner on DataSet 5 with place "1" sees the full intro.
            if (!IsFirstTimeEver && DataSet > 2 || GetActivitySpecific("ActivityPlace", "1") == "3")
                _skipIntro = true;
            else
                _skipIntro = false;

            // Tutorial data is only needed when the tutorial question will be played.
            if (!_skipIntro)
                _tutData = _dynamicDataProvider.GetDatasetData(0);
            _data = _dynamicDataProvider.GetDatasetData(DataSet);
            _graphics = Factory.AssetManagerFactory.CreateSpriteManager<IGraphic>(MediaSet);
            _audio = Factory.AssetManagerFactory.CreateAudioManager(MediaSet);
            _answerTxts = new List<IText>();
            _correctAnswers = new List<string>();
            _questionNum = 0;
            _contextNum = 0;
            _numCorrect = 0;

            // Taken before this run adds any bits, so the outro's prior balance excludes them.
            _bbBalance = RewardManager.BoosterBitCount;

            _scoreResponses = new Dictionary<string, ActivityPercentageData>();
            _scoreResponses["context_strategies_understanding"] = new ActivityPercentageData();
        }

        /// <summary>
        /// Read-only protected views of private state, for derived classes to inspect progress.
        /// </summary>
        protected bool Test_introDone
        {
            get { return _introDone; }
        }
        protected List<IText> Test_answerTxts { get { return _answerTxts; } }
        protected ISpriteAssetManager<IGraphic> Test_graphics { get { return _graphics; } }
        protected IText Test_pgraphTxt { get { return _pgraphTxt; } }
        protected Point Test_PGRAPH_LOC { get { return PGRAPH_LOC; } }
        protected List<string> Test_correctAnswers { get { return _correctAnswers; } }
        protected UnderstandingContextData Test_data { get { return _data; } }
        protected UnderstandingContextData Test_tutData { get { return _tutData; } }
        protected int Test_questionNum { get { return _questionNum; } }
        protected int Test_contextNum { get { return _contextNum; } }
        protected bool Test_correct { get { return _correct; } }
        #endregion

        #region Intro States
        [State(STATE_INTRO)]
        public void State1()
        {
            // Cases that call RepeatInteraction hold the flow in place until an event handler,
            // such as _contextBtn_Pressed or OnMoveOnButton, jumps ahead.
            switch (StateManager.Interaction)
            {
                case 0:
                    break;
                case 1:
                    // Assets used on both the full and the skipped path; the intro-only narration
                    // and shark art load below.
                    _audio.Add("p250", true);
                    // intro
                    _audio.Add("instruct13", AudioType.Sound, true);
                    _audio.Add("instruct10", AudioType.Sound, true);
                    _audio.Add("instruct11", AudioType.Sound, true);
                    _audio.Add("instruct18", AudioType.Sound, true);
                    _audio.Add("instruct36", true);
                    //background
                    _graphics.Add("contextBg");
                    
                    //context button
                    _graphics.Add("contextBtn");
                    // Gives the context button the art that its Gray, Ungray, Highlight and
                    // Unhighlight calls switch to.
                    _graphics["contextBtn"].GraySprite = InitializeGraphic("contextBtn_dim", null, false);
                    _graphics["contextBtn"].HighlightSprite = InitializeGraphic("contextBtn_hi", null, false);

                    if (!_skipIntro)
                    {
                        _audio.Add("instruct1", AudioType.Sound, true);
                        _audio.Add("instruct2", AudioType.Sound, true);
                        _audio.Add("instruct3", AudioType.Sound, true);
                        _audio.Add("instruct4", AudioType.Sound, true);
                        _audio.Add("instruct5", AudioType.Sound, true);
                        _audio.Add("instruct6", AudioType.Sound, true);
                        _audio.Add("instruct7", AudioType.Sound, true);
                        _audio.Add("instruct8", AudioType.Sound, true);
                        _audio.Add("instruct9", AudioType.Sound, true);
                        _audio.Add("instruct12", AudioType.Sound, true);
                        _audio.Add("instruct14", AudioType.Sound, true);
                        _audio.Add("instruct15", AudioType.Sound, true);
                        _audio.Add("instruct16", AudioType.Sound, true);
                        _audio.Add("instruct17", AudioType.Sound, true);
                        _audio.Add("instruct18", AudioType.Sound, true);
                        
                        _graphics.Add("sharkZoom");
                        _graphics.Add("sharkEyeZoom");
                    }
                    break;
                case 2:
                    //context button
                    _graphics["contextBtn"].Location = new Point(585, 385);
                    _graphics["contextBtn"].ZIndex = Z_BUTTON;
                    _graphics["contextBtn"].Visible = false;
                    _graphics["contextBtn"].PressBegan += Btn_PressBegan;
                    _graphics["contextBtn"].PressEnded += Btn_PressEnded;
                    _graphics["contextBtn"].Pressed += _contextBtn_Pressed;

                    if (!_skipIntro)
                    {
                        // ActivityPlace "2" means an earlier run already reached the context
                        // screen, so the shark art stays hidden. 16 is the starting zoom that case
                        // 5 animates down to 2.
                        _graphics["sharkZoom"].Visible = GetActivitySpecific("ActivityPlace", "1") != "2";
                        _graphics["sharkZoom"].Location = new Point(-10500, -15000);
                        _graphics["sharkZoom"].Resize(16); 
                        _graphics["sharkZoom"].ZIndex = Z_BG;

                        if (GetActivitySpecific("ActivityPlace", "1") == "2")
                        {
                            _graphics["sharkEyeZoom"].Visible = false;
                        }
                        _graphics["sharkEyeZoom"].ZIndex = Z_BG + 1;
                        _graphics["sharkEyeZoom"].Location = new Point(-200, -201);
                        
                    }
                    else
                        SetupContextScreen();

                    // Must be set before any word can be dropped, because Word_Dropped tests drops
                    // against this rectangle.
                    SetDropRect();

                    break;
                case 3:
                    // Three routes: skipped intro goes to the short narration at 14, place "2"
                    // resumes at 12, and the full intro plays the opening audio.
                    if (_skipIntro == true)
                    {
                        StateManager.GoToInteraction(SKIPTO_CONTEXTSCREEN);
                    }
                    else
                    {
                        if (GetActivitySpecific("ActivityPlace", "1") != "2")
                        {
                            WaitForAudio(_audio, "instruct1", "instruct2");
                        }
                        else
                        {
                            // Case 12 builds the context screen itself for place "2", since case
                            // 10, which would have made it, is passed over.
                            StateManager.GoToState(STATE_INTRO, 12);
                        }
                    }
                    break;
                case 4:
                    StateManager.WaitFor(Delay(3000));
                    break;
                case 5:
                    //// sharkZoom: 16x --> 2x, @ -10500, -15000 --> -1066, -1629  
                    //// eye size: 0.125 x 0.125 (when fully visible) --- 9 --> 1
                    StateManager.WaitFor(_graphics["sharkZoom"].MoveTo(new Point(-1066, -1629), 2000f));
                    // The shark art shrinks from 16 to 2 while the eye shrinks and fades, all over
                    // 2000 ms, matching the reverse zoom in case 19.
                    StateManager.WaitFor(_graphics["sharkZoom"].ResizeTo(2, 2000, EaseType.EaseInOutSine, 0, true));
                    StateManager.WaitFor(_graphics["sharkEyeZoom"].MoveTo(new Point(221, 221), 2000f));
                    StateManager.WaitFor(_graphics["sharkEyeZoom"].ResizeTo(0.125, 2000, EaseType.EaseInOutSine, 0, true));
                    StateManager.WaitFor(_graphics["sharkEyeZoom"].FadeOut(2000f));
                    break;
                case 6:
                    WaitForAudio(_audio, "instruct3", "instruct4", "instruct5");
                    break;
                case 7:
                    StateManager.WaitFor(Delay(3000));
                    break;
                case 8:
                    //// sharkZoom: 2x --> 0.5 --> 300, 698 reg point --> 0,0
                    //// eye size: 1 -- 64px (w/ border) --> 0.015625, hot sot at 290, 290 -- > 329.25, 464.75
                    StateManager.WaitFor(_graphics["sharkZoom"].MoveTo(ORIGIN, 2000f, EaseType.EaseInOutQuart));
                    StateManager.WaitFor(_graphics["sharkZoom"].ResizeTo(.5, 2000, EaseType.EaseInOutQuart, 0, true));

                    // The eye is placed and sized at once, with no animation, ready to fade back
                    // in at case 15.
                    _graphics["sharkEyeZoom"].Location = new Point(329.25, 464.75);
                    _graphics["sharkEyeZoom"].Resize(.015625);
                    break;
                case 9:
                    WaitForAudio(_audio, "instruct6", "instruct7");
                    break;
                case 10:
                    // MoveOn is offered here. OnMoveOnButton sees _introDone false and steps on to
                    // case 12, while instruct18 stopping records ActivityPlace "2".
                    NavBar.EnableButton(NavBarButton.MoveOn, false);
                    NavBar.LegacyShow(false, false);
                    SetupContextScreen();
                    AudioManager.PlayInstruction(_audio["instruct18"], false);
                    EnableUserInput(15000, false);
                    break;
                case 11:
                    // Holds until MoveOn is pressed.
                    StateManager.RepeatInteraction();
                    break;
                case 12:
                    DisableUserInput(true);
                    // Place "2" had no shark art visible, so only the context screen is built; the
                    // full intro instead fades the shark out to uncover the context screen set up
                    // in case 10.
                    if (GetActivitySpecific("ActivityPlace", "1") == "2")
                    {
                        SetupContextScreen();
                    }
                    else
                    {
                        // shark screen fade out if this is the full intro
                        StateManager.WaitFor(_graphics["sharkZoom"].FadeOut(2000f));
                    }
                    NavBar.LegacyHide(true);
                    break;
                case 13:
                    // reset for skipping ahead
                    _graphics["sharkZoom"].Visible = false;
                    // Returns the shark art to the start values from case 2. Cases 19 and 24 then
                    // replay the same animation targets as cases 5 and 8.
                    _graphics["sharkZoom"].Opacity = 1.0;
                    _graphics["sharkZoom"].Resize(16); 
                    _graphics["sharkZoom"].Location = new Point(-10500, -15000);
                    _graphics["sharkEyeZoom"].Resize(1); 
                    _graphics["sharkEyeZoom"].Location = new Point(-200, -201);
                    break;
                case 14:
                    if (_skipIntro)
                    {
                        // The skipped path marks the intro finished here, because case 15 jumps
                        // straight to the MoveOn prompt at 27.
                        WaitForAudio(_audio, "instruct13", "instruct10", "p250", "p250", "instruct10", "instruct11", "instruct36");
                        _introDone = true;
                    }
                    else
                        WaitForAudio(_audio, "instruct9", "instruct10", "p250", "p250", "instruct10", "instruct11");
                    break;
                case 15:
                    if (_skipIntro == true)
                        StateManager.GoToInteraction(SKIPTO_ENDINTRO);
                    else
                        StateManager.WaitFor(_graphics["sharkEyeZoom"].FadeIn(2000f));
                    break;
                case 16:
                    // The context screen is removed before the shark art reappears over the area
                    // it covered.
                    _graphics["contextBg"].Dispose();
                    if (_contextTxt != null)
                        _contextTxt.Dispose();

                    // shark screen fades back in
                    _graphics["sharkZoom"].Visible = true;

                    // play found clue next
                    WaitForAudio(_audio, "instruct12");
                    AudioManager.SetLastInstruction(_audio["instruct14"]);
                    // From here the context button is live; pressing it goes through
                    // _contextBtn_Pressed to the next interaction, past the hold in case 18.
                    _graphics["contextBtn"].Visible = true;
                    _graphics["contextBtn"].Enable();
                    break;
                case 17:
                    AudioManager.PlayInstruction(_audio["instruct14"], false);
                    EnableUserInput(15000, false);
                    break;
                case 18:
                    StateManager.RepeatInteraction();
                    break;
                case 19:
                    // Reached by the context button press; it restores the button's normal art and
                    // hides it before the zoom replays.
                    _graphics["contextBtn"].Ungray();
                    _graphics["contextBtn"].Visible = false;
                    DisableUserInput(true);
                    // zoom out, everything in reverse
                    StateManager.WaitFor(_graphics["sharkZoom"].MoveTo(new Point(-1066, -1629), 2000f));
                    StateManager.WaitFor(_graphics["sharkZoom"].ResizeTo(2, 2000, EaseType.EaseInOutSine, 0, true));
                    StateManager.WaitFor(_graphics["sharkEyeZoom"].MoveTo(new Point(221, 221), 2000f));
                    StateManager.WaitFor(_graphics["sharkEyeZoom"].ResizeTo(0.125, 2000, EaseType.EaseInOutSine, 0, true));
                    StateManager.WaitFor(_graphics["sharkEyeZoom"].FadeOut(2000f));
                    break;
                case 20:
                    WaitForAudio(_audio, "instruct15");
                    break;
                case 21:
                    // Shows and enables the button again without flashing; the instruct14 prompt
                    // that follows starts the flashing through AudioManager_AudioStarted.
                    EnableContextButton();
                    break;
                case 22:
                    AudioManager.PlayInstruction(_audio["instruct14"], false);
                    EnableUserInput(15000, false);
                    break;
                case 23:
                    StateManager.RepeatInteraction();
                    break;
                case 24:
                    DisableUserInput(true);
                    _graphics["contextBtn"].Ungray();
                    _graphics["contextBtn"].Visible = false;
                    // Reached by the second button press; it replays the zoom to origin from case
                    // 8.
                    StateManager.WaitFor(_graphics["sharkZoom"].MoveTo(ORIGIN, 2000f, EaseType.EaseInOutQuart));
                    StateManager.WaitFor(_graphics["sharkZoom"].ResizeTo(.5, 2000, EaseType.EaseInOutQuart, 0, true));
                    break;
                case 25:
                    WaitForAudio(_audio, "instruct16", "instruct17");
                    break;
                case 26:
                    StateManager.WaitFor(Delay(SLIDE_MS));
                    // From now on MoveOn leads to STATE_TUTORIAL.
                    _introDone = true;
                    break;
                case 27:
                    // Final intro prompt. OnMoveOnButton goes to the tutorial because _introDone
                    // is true, and instruct18 stopping records ActivityPlace "3".
                    AudioManager.PlayInstruction(_audio["instruct18"], false);
                    EnableUserInput(15000, false);
                    NavBar.EnableButton(NavBarButton.MoveOn, false);
                    NavBar.LegacyShow(false, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Places the context background at Z 8 and its title at Z 9, both below Z_BG, so the shark
        /// art at Z_BG covers them until faded or disposed. The title is centred on an 800-pixel
        /// width: a 300-pixel-wide title lands at x 250.
        /// </summary>
        private void SetupContextScreen()
        {
            _graphics["contextBg"].Location = ORIGIN;
            _graphics["contextBg"].Visible = true;
            _graphics["contextBg"].ZIndex = 8;

            _contextTxt = InitializeText("Context", 96, null);
            _contextTxt.Location = new Point(400 - (_contextTxt.Width / 2), 180);
            _contextTxt.ZIndex = 9;
        }
        #endregion

        #region Tutorial Question States
        [State(STATE_TUTORIAL)]
        public void State2()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // intro, questions
                    _audio.Add("instruct20", AudioType.Sound, true);
                    _audio.Add("instruct35", true);
                    // clues
                    _audio.Add("instruct37", AudioType.Sound, true);
                    _audio.Add("instruct38", AudioType.Sound, true);
                    _audio.Add("instruct39", AudioType.Sound, true);
                    _audio.Add("instruct42", AudioType.Sound, true);

                    _graphics.Add("background");
                    // Each button gets its own normal, dim and highlight sprites, keyed with
                    // suffixes 1 to 3, so one button can be grayed while another is not.
                    _graphics.Add("textBtn1", "textBtn", null, null, false);
                    _graphics.Add("textBtn_dim1", "textBtn_dim", null, null, false);
                    _graphics.Add("textBtn_hi1", "textBtn_hi", null, null, false);
                    _graphics.Add("textBtn2", "textBtn", null, null, false);
                    _graphics.Add("textBtn_dim2", "textBtn_dim", null, null, false);
                    _graphics.Add("textBtn_hi2", "textBtn_hi", null, null, false);
                    _graphics.Add("textBtn3", "textBtn", null, null, false);
                    _graphics.Add("textBtn_dim3", "textBtn_dim", null, null, false);
                    _graphics.Add("textBtn_hi3", "textBtn_hi", null, null, false);
                    // Created empty. The tutorial branch fills them here, and STATE_QUESTION fills
                    // them at NEW_QUESTION.
                    _pgraphTxt = InitializeText("", FONT_SIZE, null);
                    _answerTxts.Add(InitializeText("", FONT_SIZE, null));
                    _answerTxts.Add(InitializeText("", FONT_SIZE, null));
                    _answerTxts.Add(InitializeText("", FONT_SIZE, null));

                    if (!_skipIntro)
                    {
                        _audio.Add("instruct19", AudioType.Sound, true);
                        _audio.Add("instruct21", AudioType.Sound, true);
                        _audio.Add("instruct22", AudioType.Sound, true);
                        _audio.Add("instruct23", AudioType.Sound, true);
                        _audio.Add("instruct24", AudioType.Sound, true);
                        _audio.Add("instruct25", AudioType.Sound, true);
                        _audio.Add("instruct26", AudioType.Sound, true);
                        _audio.Add("instruct27", AudioType.Sound, true);
                        _audio.Add("instruct28", AudioType.Sound, true);
                        _audio.Add("instruct29", AudioType.Sound, true);
                        _audio.Add("instruct30", AudioType.Sound, true);
                        _audio.Add("instruct31", AudioType.Sound, true);
                        _audio.Add("instruct32", AudioType.Sound, true);
                        _audio.Add("instruct33", AudioType.Sound, true);
                        _audio.Add("instruct34", AudioType.Sound, true);
                        //// this guy shouldn't be added for skipped intro because it's spoken in the preceding state
                        _audio.Add("instruct36", true);
                        // tutorial
                        _audio.Add("tutorial1", true);
                        _audio.Add("tutorial1a", true);
                        _audio.Add("tutorial1b", true);
                        _audio.Add("tutorial2", true);
                        _audio.Add("tutorial3", true);
                        // answer words
                        _audio.Add("word_ball", "tutorial4", AudioType.Dialog, null, true);
                        _audio.Add("word_dress", "tutorial5", AudioType.Dialog, null, true);
                        _audio.Add("word_ring", "tutorial6", AudioType.Dialog, null, true);

                        //tutorial text
                        _currText = _tutData.GetSentence(0);
                        _currText = Regex.Replace(_currText, @"_+",
                            BLANK);
                        _pgraphTxt.SetText(_currText);
                        // Unlike the questions, the tutorial words keep dataset order and are not
                        // shuffled.
                        _answerTxts[0].SetText(_tutData.GetWord(0, 0));
                        _answerTxts[1].SetText(_tutData.GetWord(0, 1));
                        _answerTxts[2].SetText(_tutData.GetWord(0, 2));
                    }
                    break;
                case 1:
                    //background
                    _graphics["background"].Location = ORIGIN;
                    _graphics["background"].ZIndex = Z_BG;
                    _graphics["background"].Visible = true;

                    // text buttons
                    _graphics["textBtn_dim1"].RegPoint = new Point(-15, -17);
                    _graphics["textBtn_dim2"].RegPoint = new Point(-15, -17);
                    _graphics["textBtn_dim3"].RegPoint = new Point(-15, -17);

                    _graphics["textBtn1"].HighlightSprite = _graphics["textBtn_hi1"];
                    _graphics["textBtn1"].GraySprite = _graphics["textBtn_dim1"];
                    _graphics["textBtn2"].HighlightSprite = _graphics["textBtn_hi2"];
                    _graphics["textBtn2"].GraySprite = _graphics["textBtn_dim2"];
                    _graphics["textBtn3"].HighlightSprite = _graphics["textBtn_hi3"];
                    _graphics["textBtn3"].GraySprite = _graphics["textBtn_dim3"];

                    // Buttons stack 80 pixels apart, and PlaceAnswers centres each word on the
                    // button with the same number.
                    _graphics["textBtn1"].Location = new Point(70, 345);
                    _graphics["textBtn1"].ZIndex = Z_BUTTON;
                    _graphics["textBtn1"].Visible = true;

                    _graphics["textBtn2"].Location = new Point(70, 425);
                    _graphics["textBtn2"].ZIndex = Z_BUTTON;
                    _graphics["textBtn2"].Visible = true;

                    _graphics["textBtn3"].Location = new Point(70, 505);
                    _graphics["textBtn3"].ZIndex = Z_BUTTON;
                    _graphics["textBtn3"].Visible = true;

                    // Text buttons use TxtBtn_PressBegan, which highlights only when more than one
                    // sprite is under the press point.
                    _graphics["textBtn1"].PressBegan += TxtBtn_PressBegan;
                    _graphics["textBtn1"].PressEnded += Btn_PressEnded;
                    _graphics["textBtn1"].Enable();

                    _graphics["textBtn2"].PressBegan += TxtBtn_PressBegan;
                    _graphics["textBtn2"].PressEnded += Btn_PressEnded;
                    _graphics["textBtn2"].Enable();

                    _graphics["textBtn3"].PressBegan += TxtBtn_PressBegan;
                    _graphics["textBtn3"].PressEnded += Btn_PressEnded;
                    _graphics["textBtn3"].Enable();

                    // set up larger text sentence
                    _pgraphTxt.Location = PGRAPH_LOC;
                    _pgraphTxt.ZIndex = Z_TEXT;
                    _pgraphTxt.Visible = true;
                    _pgraphTxt.Width = 710;

                    _pgraphTxt.SetHighlightColor(new Color(50, 160, 190));
                    // The sentence ignores clicks until it is enabled, in tutorial case 31 or
                    // STATE_CORRECT case 11.
                    _pgraphTxt.Pressed += Sentence_Pressed;

                    // set up draggable words
                    PlaceAnswers();
 
                    for (int i = 0; i < _answerTxts.Count; i++)
                    {
                        IText word = _answerTxts[i];
                        word.Dragging.IsEnabled = true;
                        word.Enable();
                        word.PressEnded += Word_Dropped;
                        // The gray color set here is what ResetAfterIncorrect and tutorial case 21
                        // show for a ruled-out word.
                        word.PassthroughEvents = true;
                        word.SetGrayColor(new Color(186, 183, 176));
                    }

                    //context button
                    _graphics["contextBtn"].Visible = true;
                    // Shown but grayed and disabled; EnableContextButton turns it on only after a
                    // correct answer.
                    _graphics["contextBtn"].Disable();
                    _graphics["contextBtn"].Gray();
                    
                    // set up syncing
                    if (!_skipIntro)
                    {
                        _syncHi = new SyncHighlighter(_pgraphTxt,
                        _audio["tutorial1"], _audio["tutorial1a"], _audio["tutorial1b"], _audio["tutorial2"], _audio["tutorial3"],
                        _audio["word_ball"], _audio["word_dress"], _audio["word_ring"]);
                        _introDone = false;
                    }
                    break;
                case 2:
                    if (_skipIntro)
                    {
                        // skip intro that preceded this activity and go directly to question sentence
                        StateManager.GoToState(STATE_QUESTION);
                    }
                    else
                    {
                        //// we need to get rid of the following assets once they aren't used anymore
                        //// normally that would be in an interaction, but this is the only instance
                        //// and it's before we play working memory clue instructions
                        _graphics["sharkZoom"].Dispose();
                        _graphics["sharkEyeZoom"].Dispose();

                        _graphics["contextBg"].Dispose();
                        if (_contextTxt != null)
                            _contextTxt.Dispose();

                        // Before the first clue every tutorial word is accepted, so the first drop
                        // always leads to STATE_TUT_CORRECT.
                        _contextNum = 0;
                        _correctAnswers.Add(_tutData.GetWord(0, 0));
                        _correctAnswers.Add(_tutData.GetWord(0, 1));
                        _correctAnswers.Add(_tutData.GetWord(0, 2));
                        _syncHi.Reset();
                        WaitForAudio(_audio, "instruct19");
                    }
                    break;
                case 3:
                    // highlight
                    _correct = true;
                    WaitForAudio(_audio, "tutorial1");
                    break;
                case 4:
                    AudioManager.PlayInstruction(_audio["instruct20"], false);
                    // Waits for a drop. Word_Dropped sees STATE_TUTORIAL and routes to State3 or
                    // State4.
                    EnableWords();
                    EnableUserInput(15000, false);
                    break;
                #region Tutorial Clue 1
                case 10:
                    //// should only do this stuff right after the question that uses it, otherwise can be problematic for repeating question but moving on through the clues
                    _contextNum++;
                    // highlight first tutorial context clue
                    _currText = _currText + "  " + _tutData.GetContext(0, 0);

                    // Re-placing the words also makes visible again the word hidden by the last
                    // drop.
                    _pgraphTxt.SetText(_currText);
                    PlaceAnswers();

                    // The first clue rules out tutorial word 0; dropping it now leads to
                    // STATE_TUT_INCORRECT.
                    _correctAnswers.Remove(_tutData.GetWord(0, 0));

                    StateManager.GoToInteraction(11);
                    break;
                case 11:
                    _syncHi.Reset();
                    WaitForAudio(_audio, "instruct30");
                    break;
                case 12:
                    // tutorial answer
                    _correct = true;
                    WaitForAudio(_audio, "tutorial1", "tutorial2", "instruct23");
                    break;
                case 13:
                    AudioManager.PlayInstruction(_audio["instruct20"], false);
                    EnableWords();
                    EnableUserInput(15000, false);
                    break;
                #endregion
                #region Tutorial Clue 2
                case 20:
                    //// should only do this stuff right after the question that uses it, otherwise can be problematic for repeating question but moving on through the clues
                    _contextNum++;
                    // highlight second tutorial context clue
                    _currText = _currText + "  " + _tutData.GetContext(0, 1);
                    _pgraphTxt.SetText(_currText);
                    PlaceAnswers();

                    // The second clue also rules out word 1, leaving word 2 as the only accepted
                    // word.
                    _correctAnswers.Remove(_tutData.GetWord(0, 1));

                    StateManager.GoToInteraction(21);
                    break;
                case 21:
                    _syncHi.Reset();
                    EnableWords();

                    // EnableWords has just re-enabled every button, so the word already ruled out
                    // by the first clue is grayed again, together with its button.
                    foreach (IText ans in _answerTxts)
                    {
                        if (ans.GetText() == _tutData.GetWord(0, 0))
                        {
                            ans.Gray();
                            ans.Disable();
                            string textBtnNameToDisable = string.Format("textBtn{0}", _answerTxts.IndexOf(ans) + 1);
                            _graphics[textBtnNameToDisable].Disable();
                            _graphics[textBtnNameToDisable].Gray();
                        }
                    }

                    WaitForAudio(_audio, "instruct30");
                    break;
                case 22:
                    // tutorial answer (final)
                    _correct = true;
                    WaitForAudio(_audio, "tutorial1", "tutorial2", "tutorial3");
                    break;
                case 23:
                    AudioManager.PlayInstruction(new AudioSequence(_audio["instruct23"], _audio["instruct20"]), false);
                    EnableUserInput(15000, false);
                    break;
                #endregion
                // Reached from State3 once both clues are done; it leads on to the sentence-click
                // step.
                case 30:
                    StateManager.GoToInteraction(31);
                    break;
                case 31:
                    // A click now runs Sentence_Pressed, which sets _correct and jumps to
                    // interaction 40.
                    _pgraphTxt.Enable();
                    break;
                case 32:
                    AudioManager.PlayInstruction(_audio["instruct34"], false);
                    EnableUserInput(15000, false);
                    break;
                case 40:
                    StateManager.GoToInteraction(41);
                    break;
                case 41:
                    // Stops further clicks; a miss gets the extra instruct39 line before the clue
                    // is shown.
                    _pgraphTxt.Disable();
                    if (!_correct)
                        WaitForAudio(_audio, "instruct39");
                    break;
                case 42:
                    // Highlights every entry of clue set 1 for the tutorial question, whichever
                    // result the click had.
                    foreach (string clue in _tutData.GetClues(0, 1))
                        _pgraphTxt.HighlightText(clue, 1, false, true, true);

                    if (_correct)
                    {
                        WaitForAudio(_audio, "instruct35");
                    }
                    else
                    {
                        WaitForAudio(_audio, "instruct42");
                    }
                    break;
                case 43:
                    StateManager.WaitFor(Delay(SLIDE_MS));
                    break;
                case 44:
                    WaitForAudio(_audio, "instruct36");
                    break;
                case 45:
                    AudioManager.PlayInstruction(_audio["instruct18"], false);
                    // MoveOn from here goes to STATE_QUESTION through OnMoveOnButton.
                    NavBar.EnableButton(NavBarButton.MoveOn, false);
                    NavBar.LegacyShow(false, false);
                    EnableUserInput(15000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        #region On The Way To Context States
        [State(STATE_TUT_CORRECT)]
        public void State3()
        {
            string audioContextClueName;
            switch (StateManager.Interaction)
            {
                case 0:
                    break;
                case 1:
                    break;
                case 2:
                    _syncHi.Reset();
                    DisableUserInput(true);
                    DisableWords();

                    // play correct answer
                    audioContextClueName = "word_" + _currWord;
                    WaitForAudio(_audio, "instruct38", "p250", "tutorial1a", audioContextClueName, "tutorial1b");
                    break;
                case 3:
                    // Replays the sentence parts already appended: tutorial2 once one clue has
                    // been added, and tutorial3 as well once both have.
                    if (_contextNum >= 1)
                            WaitForAudio(_audio, "tutorial2");
                    break;
                    //// this only runs if we're on second clue (1), then we play last audio part of first tut question
                    //// third tut question has no clues
                case 4:
                    if (_contextNum >= 2)
                        WaitForAudio(_audio, "tutorial3");
                    break;
                case 5:
                    _syncHi.Disable();
                    break;
                case 6:
                    //// _contextNum starts at 0
                    if (_contextNum == 0)
                    {
                        WaitForAudio(_audio, "instruct21", "instruct22");
                    }
                    else if (_contextNum == 1)
                    {
                        // Narration names the words still in play: two after the first clue, one
                        // after the second.
                        WaitForAudio(_audio, "word_dress", "p250", "p250", "word_ring", "p250", "p250", "instruct24");
                    }
                    else
                    {
                        WaitForAudio(_audio, "word_ring", "p250", "p250", "instruct25");
                    }
                    break;
                case 7:
                    _syncHi.Enable();

                    // After the second clue the tutorial goes to the sentence-click step;
                    // otherwise the learner must press the flashing context button, and case 8
                    // holds until they do.
                    if (_contextNum > 1)
                        StateManager.GoToState(STATE_TUTORIAL, QUESTION_END);
                    else
                    {
                        AudioManager.PlayInstruction(_audio["instruct14"], false);
                        EnableContextButton(true);
                        EnableUserInput(15000, false);
                    }
                    break;
                case 8:
                    StateManager.RepeatInteraction();
                    break;
                case 9:
                    DisableUserInput(true);
                    // Reached by the context button press. _contextNum 0 leads to the first clue
                    // block and 1 to the second; each block increments _contextNum.
                    if (_contextNum == 0)
                    {
                        StateManager.GoToState(STATE_TUTORIAL, QUESTION_CLUE);
                    }
                    else if (_contextNum == 1)
                    {
                        StateManager.GoToState(STATE_TUTORIAL, CORRECT_CLUE);
                    }
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        #region On The Way To Highlighting Continued States
        [State(STATE_TUT_INCORRECT)]
        public void State4()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    break;
                case 1:
                    break;
                case 2:
                    DisableUserInput(true);
                    //// highlight what the correct clue is and move on
                    if (_contextNum == 1)
                    {
                        // Before the first clue every tutorial word is accepted, so this state
                        // only runs with _contextNum 1 or 2. Each branch highlights a fixed phrase
                        // instead of reading clues from _tutData.
                        _pgraphTxt.HighlightText("fit me", 1, false, true, true);
                        WaitForAudio(_audio, "instruct39", "p250", "instruct26", "p250", "p250", "instruct27", "instruct28");
                    }
                    if (_contextNum == 2)
                    {
                        _pgraphTxt.HighlightText("It falls off my finger", 1, false, true, true);
                        WaitForAudio(_audio, "instruct39", "p250", "instruct31", "p250", "p250", "instruct32", "instruct33");
                    }
                    break;
                case 3:
                    // The flow stays in this state. Word_Dropped counts STATE_TUT_INCORRECT as
                    // tutorial, so the next drop routes to State3 or back here.
                    ResetAfterIncorrect();
                    WaitForInstruction(_audio, "instruct20");
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        #region On The Way To Correct Answer Clicked States
        [State(STATE_QUESTION)]
        public void State5()
        {
            switch (StateManager.Interaction)
            {
                #region Question Setup
                case 0:
                    //instructions
                    _audio.Add("instruct40", true);
                    _audio.Add("instruct41", AudioType.Sound, true);
                    _audio.Add("instruct43", AudioType.Sound, true);
                    _audio.Add("instruct44", AudioType.Sound, true);
                    //dots
                    _progress = new ProgressBar(this, _data.Count, "dotGray", "dotGreen", "dotRed");
                    break;
                case 1:
                    _contextNum = 0;
                    _attemptNum = 0;
                    // GoToInteraction is an ordinary call, so the progress setup below still runs
                    // in this call.
                    StateManager.GoToInteraction(NEW_QUESTION);

                    _progress.Buffer = 5;
                    _progress.Visible = true;
                    // Centres the dots on an 800-pixel width: a bar 200 pixels wide gets X 300.
                    _progress.X = (800 - _progress.Width) / 2;
                    _progress.Y = 305;
                    _progress.ZIndex = Z_BUTTON;
                    break;
                case NEW_QUESTION:  //2
                    _currText = Regex.Replace(_data.GetSentence(_questionNum), @"_+",
                        BLANK);
                    // The list is shuffled and fills the three texts in the new order. GetWords
                    // must return at least as many words as there are texts, or the indexing below
                    // throws.
                    _correctAnswers = _data.GetWords(_questionNum);
                    _correctAnswers.Shuffle(RandomFactory);
                    for (int i = 0; i < _answerTxts.Count; i++)
                    {
                        _answerTxts[i].SetText(_correctAnswers[i]);
                    }
                    StateManager.GoToInteraction(NEW_CONTEXT);
                    break;
                #endregion
                case NEW_CONTEXT:   //3
                    // Reset for each new clue, so _correct only reflects mistakes made since the
                    // current clue appeared.
                    _correct = true;

                    // highlight next context clue
                    if (_contextNum > 0)
                    {
                        _currText = _currText + "  " + _data.GetContext(_questionNum, _contextNum - 1);
                    }
                    _pgraphTxt.SetText(_currText);
                    // Re-placing also shows, enables and ungrays every word, so a word grayed
                    // after a wrong drop on the previous clue is back in play.
                    PlaceAnswers();

                    StateManager.GoToInteraction(QUESTION_CLUE);
                    break;
                case QUESTION_CLUE: //10
                    AudioManager.PlayInstruction(_audio["instruct20"], false);
                    // Waits for a drop, which Word_Dropped routes to STATE_CORRECT or
                    // STATE_INCORRECT.
                    EnableWords();
                    EnableUserInput(15000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        #region Word Not Gray, Awaiting New Clue States
        [State(STATE_CORRECT)]
        public void State6()
        {
            int feedbackLevel;
            switch (StateManager.Interaction)
            {
                case 0:
                    break;
                case 1:
                    break;
                case 2:
                    DisableUserInput(true);
                    DisableWords();
                    WaitForAudio(_audio, "instruct38");
                    // A dot is marked only on the final clue, and only if STATE_INCORRECT has not
                    // already marked it red for this question.
                    if (_contextNum >= 2 && _progress.IsUnanswered(_questionNum))
                    {
                        _progress.MarkCorrect(_questionNum);
                    }
                    break;
                case 3:
                    // remove words from array if they are correct and have been used
                    if (_contextNum < 2)
                    {
                        // After a correct drop on clue k (0 or 1), the word at index k of the
                        // question's GetWords list stops counting as right.
                        _correctAnswers.Remove(_data.GetWords(_questionNum)[_contextNum]);
                    }
                    break;
                case 4:
                    //go to new context clue
                    if (_contextNum < 2)
                    {
                        AudioManager.PlayInstruction(new AudioSequence(_audio["instruct40"], _audio["instruct37"]), false);
                        EnableContextButton(true);
                        EnableUserInput(15000, false);
                    }
                    else if (_correct)
                    {
                        //go to second highlight
                        StateManager.GoToInteraction(10);
                    }
                    else
                    {
                        StateManager.GoToInteraction(30);
                    }
                    break;
                case 5:
                    StateManager.RepeatInteraction();
                    break;
                case 6:
                    // Reached by the context button press; it returns to NEW_CONTEXT in
                    // STATE_QUESTION with one more clue.
                    _contextNum++;
                    StateManager.GoToState(STATE_QUESTION, 3);
                    break;
                #region New Context Clues - last context
                case 10:
                    StateManager.GoToInteraction(11);
                    break;
                case 11:
                    AudioManager.PlayInstruction(_audio["instruct41"], false);
                    EnableUserInput(15000, false);
                    // Clicking the sentence now runs Sentence_Pressed, which sets _correct and
                    // jumps to interaction 20 here.
                    _pgraphTxt.Enable();
                    break;
                #endregion
                case 20:
                    StateManager.GoToInteraction(21);
                    break;
                case 21:
                    _pgraphTxt.Disable();
                    DisableUserInput(true);
                    if (!_correct)
                        WaitForAudio(_audio, "instruct39");
                    break;
                case 22:
                    // Always highlights clue set 1, the one Sentence_Pressed tested against.
                    foreach (string clue in _data.GetClues(_questionNum, 1))
                    {
                        _pgraphTxt.HighlightText(clue, 1, false, true, true);
                    }

                    if (_correct)
                    {
                        WaitForAudio(_audio, "instruct35");
                    }
                    else
                    {
                        // With _contextNum at 2, PlayClueInstruction reads clue set 1, the same
                        // set highlighted above.
                        PlayClueInstruction();
                    }
                    break;
                case 23:
                    StateManager.GoToInteraction(QUESTION_END);
                    break;
                case QUESTION_END:  //30
                    // Moves to the next question and clears the per-question counters before
                    // deciding whether any questions remain.
                    _questionNum++;
                    _contextNum = 0;
                    _attemptNum = 0;
                    StateManager.GoToInteraction(31);
                    break;
                case 31:
                    if (_questionNum < _data.Count)
                    {
                        WaitForAudio(_audio, "instruct44");
                    }
                    break;
                case 32:
                    if (_questionNum < _data.Count)
                    {
                        StateManager.GoToState(STATE_QUESTION, NEW_QUESTION);
                    }
                    else
                    {
                        StateManager.GoToInteraction(40);
                    }
                    break;
                case 40:
                    // For example, _numCorrect 3 or more gives level 3, 2 gives level 2, and 0 or
                    // 1 gives level 1, loading "reward_feedback1".
                    if (_numCorrect >= 3)
                        feedbackLevel = 3;
                    else if (_numCorrect >= 2)
                        feedbackLevel = 2;
                    else
                        feedbackLevel = 1;
                    // Loaded under the fixed key "reward_feedback", so case 41 plays whichever
                    // level was chosen.
                    _audio.Add("reward_feedback", string.Format("reward_feedback{0}", feedbackLevel), AudioType.Dialog, null, true);
                    _audio.Add("instr_trans", true);
                    break;
                case 41:
                    WaitForAudio(_audio, "reward_feedback", "instr_trans");
                    break;
                case 42:
                    // Writes the totals, so the score is reported before the LetsGo prompt.
                    ScoreData();
                    break;
                case 43:
                    _audio.Add("instr_letsgo", true);
                    break;
                case 44:
                    WaitForInstruction(_audio, "instr_letsgo");
                    // The LetsGo button is what OnLetsGoButton handles, resetting ActivityPlace to
                    // "1".
                    NavBar.EnableButton(NavBarButton.LetsGo, false);
                    NavBar.LegacyShow(false, false);
                    EnableUserInput(15000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        #region Word Gray, Awaiting Clue Click States
        [State(STATE_INCORRECT)]
        public void State7()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    break;
                case 1:
                    break;
                case 2:
                    // Only a wrong drop on the final clue marks the dot red; the first such drop
                    // decides it, since STATE_CORRECT then sees the dot as answered.
                    if (_contextNum >= 2)
                    {
                        _progress.MarkIncorrect(_questionNum);
                    }

                    DisableUserInput(true);
                    WaitForAudio(_audio, "instruct39");
                    break;
                case 3:
                    // At clue 0 every shown word is still accepted, so this state is reached with
                    // _contextNum 1 or 2. It highlights the clues of the most recently appended
                    // context and loads their audio. For example, question index 0 at _contextNum
                    // 1 with two clues loads "clue1_1_1" and "clue1_1_2".
                    for (int j = 0; j < _data.GetClues(_questionNum, _contextNum - 1).Count; j++)
                    {
                        string clue = _data.GetClues(_questionNum, _contextNum - 1)[j];
                        _pgraphTxt.HighlightText(clue, 1, false, true, true);
                        _audio.TryAdd(string.Format("clue{0}_{1}_{2}", _questionNum + 1, _contextNum, j + 1), AudioType.Dialog, true);
                    }
                    PlayClueInstruction();
                    break;
                case 4:

                    // Plays each clue recording loaded above, each followed by "p250".
                    AudioSequence wordSeq = InitializeAudioSequence();
                    for (int j = 0; j < _data.GetClues(_questionNum, _contextNum - 1).Count; j++)
                    {
                        wordSeq.Audios.Add(_audio[string.Format("clue{0}_{1}_{2}", _questionNum + 1, _contextNum, j + 1)]);
                        wordSeq.Audios.Add(_audio["p250"]);
                    }
                    WaitForAudio(wordSeq);
                    break;
                case 5:
                    StateManager.WaitFor(Delay(SLIDE_MS));
                    break;
                case 6:
                    // The flow stays here awaiting another drop; Word_Dropped routes the next try
                    // again.
                    ResetAfterIncorrect();
                    AudioManager.PlayInstruction(_audio["instruct20"], false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Undoes a wrong drop. It restores the blank sentence, shows the hidden word again grayed
        /// and disabled, disables and grays its button so that word cannot be retried on this clue,
        /// slides it to its stored home, and clears the clue highlights.
        /// </summary>
        private void ResetAfterIncorrect()
        {
            _pgraphTxt.SetText(_currText);
            _lastClicked.Visible = true;

            _lastClicked.Gray();
            _lastClicked.Disable();
            string textBtnNameToDisable = string.Format("textBtn{0}", _answerTxts.IndexOf(_lastClicked) + 1);
            _graphics[textBtnNameToDisable].Disable();
            _graphics[textBtnNameToDisable].Gray();

            // The home position comes from Vars, which PlaceAnswers must have set, or the cast
            // fails.
            _lastClicked.SlideTo((Point)_lastClicked.Vars[KEY_BASELOC], SLIDE_MS, 0);

            EnableUserInput(15000, false);
            _pgraphTxt.UnHighlightAllText();
        }
        #endregion

        #region Outro Screen States
        [State(STATE_OUTRO)]
        public void State8()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    //get score responses
                    ScoreData();

                    // gotta dispose of assets that were used in that other screen
                    _pgraphTxt.Dispose();
                    foreach (var text in _answerTxts)
                        text.Dispose();
                    _graphics["textBtn1"].Dispose();
                    _graphics["textBtn2"].Dispose();
                    _graphics["textBtn3"].Dispose();
                    _graphics["contextBtn"].Dispose();
                    _progress.Visible = false;
                    // The outro always shows at least one bit earned, matching Word_Dropped, which
                    // awards a bit on the last question when none were earned. For example, a
                    // balance of 12 with no correct answers shows 12, 1 and 13.
                    _numCorrect = Math.Max(_numCorrect, 1);

                    _audio.Add("reward_howyoudid", true);
                    _audio.Add("reward_total", true);
                    _audio.Add("reward_earned", true);
                    _audio.Add("reward_staytuned", true);
                    _audio.Add("instr_letsgo", true);

                    _graphics.Add("progressBox");
                    _graphics.Add("progressBox_hi");
                    _graphics.Add("rewardScreen");
                    _graphics.Add("rewardBooster");
                    _graphics.Add("plusSign");

                    _splashProgress = new ProgressBar(this, _data.Count, "splashdotGray", "splashdotGreen", "splashdotRed");
                    _priorBalance = InitializeText(_bbBalance.ToString(), 72, null);
                    _earned = InitializeText(_numCorrect.ToString(), 72, null);
                    _bbBalance += _numCorrect;
                    _postBalance = InitializeText(_bbBalance.ToString(), 72, null);
                    
                    break;
                case 1:
                    //show progress box
                    _graphics["rewardScreen"].Visible = true;
                    _graphics["rewardScreen"].ZIndex = Z_BG;
                    _graphics["rewardScreen"].Location = ORIGIN;
                    
                    _graphics["progressBox"].Visible = true;
                    _graphics["progressBox"].ZIndex = Z_BOX;
                    // Centres the box as if it were 8 pixels narrower: a 608-pixel box gets X 100.
                    _graphics["progressBox"].X = (800 - (_graphics["progressBox"].Width - 8)) / 2;
                    _graphics["progressBox"].Y = 70;
                    _graphics["progressBox_hi"].RegPoint = new Point(4, 3);
                    _graphics["progressBox"].HighlightSprite = _graphics["progressBox_hi"];


                    _graphics["rewardBooster"].Visible = true;
                    _graphics["rewardBooster"].ZIndex = Z_BOX + 1;
                    _graphics["rewardBooster"].Location = new Point(30, 180);

                    _splashProgress.Visible = true;
                    _splashProgress.ZIndex = Z_BUTTON;
                    _splashProgress.Width = _graphics["progressBox"].Width - 60;
                    _splashProgress.X = (800 - _splashProgress.Width) / 2;
                    _splashProgress.Y = 115;
                    // Any question not marked correct on the question dots, including one never
                    // answered, is shown as incorrect here.
                    for (int i = 0; i < _progress.Count; i++)
                    {
                        if (_progress.IsCorrect(i))
                            _splashProgress.MarkCorrect(i);
                        else
                            _splashProgress.MarkIncorrect(i);
                    }

                    _priorBalance.Width = 200;
                    _priorBalance.TextAlignment = TextAlignment.Right;
                    _priorBalance.Visible = true;
                    _priorBalance.ZIndex = Z_TEXT;
                    _priorBalance.Location = new Point(420, 240);
                    _priorBalance.SetHighlightColor(Colors.Orange);

                    _earned.Width = 200;
                    _earned.TextAlignment = TextAlignment.Right;
                    _earned.Visible = true;
                    _earned.ZIndex = Z_TEXT;
                    _earned.Location = new Point(420, 310);
                    _earned.SetHighlightColor(Colors.Orange);

                    _postBalance.Width = 200;
                    _postBalance.TextAlignment = TextAlignment.Right;
                    _postBalance.Visible = true;
                    _postBalance.ZIndex = Z_TEXT;
                    _postBalance.Location = new Point(420, 395);
                    _postBalance.SetHighlightColor(Colors.Orange);

                    _graphics["plusSign"].Visible = true;
                    _graphics["plusSign"].ZIndex = Z_TEXT;
                    _graphics["plusSign"].Location = new Point(420, 340);

                    break;
                case 2:
                    break;
                case 3:
                    //social proof
                    WaitForAudio(_audio, "reward_howyoudid", "p250", "p250", 
                        "reward_earned", 
                        "reward_total");
                    break;
                case 4:
                    WaitForAudio(_audio, "reward_staytuned");
                    break;
                case 5:
                    WaitForInstruction(_audio, "instr_letsgo");
                    NavBar.EnableButton(NavBarButton.LetsGo, false);
                    NavBar.LegacyShow(false, false);
                    EnableUserInput(15000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion
        #region Event Handlers

        /// <summary>
        /// Shared by the intro, tutorial and STATE_CORRECT waits. It stops the button and jumps
        /// past the RepeatInteraction hold that follows each prompt.
        /// </summary>
        private void _contextBtn_Pressed(object sender, PressEventArgs e)
        {
            IGraphic btn = sender as IGraphic;

            btn.StopFlashing();
            btn.Unhighlight();
            btn.Gray();
            btn.Disable();

            StateManager.GoToNextInteraction();
        }

        private void Btn_PressEnded(object sender, PressEventArgs e)
        {
            IGraphic btn = sender as IGraphic;

            btn.Unhighlight();
        }

        /// <summary>
        /// Highlights only when more than one sprite is under the press, which is the case when the
        /// press lands on a word sitting on its button.
        /// </summary>
        private void TxtBtn_PressBegan(object sender, PressEventArgs e)
        {
            if (e.SpritesUnderPoint.AllSprites.Length > 1) // ignore if someone is touching drag button at same time as text button
            {
                IGraphic btn = sender as IGraphic;
                btn.Highlight();
            }
        }

        private void Btn_PressBegan(object sender, PressEventArgs e)
        {
            IGraphic btn = sender as IGraphic;

            btn.Highlight();
        }

        private void Word_Dropped(object sender, PressEventArgs e)
        {
            IText word = sender as IText;

            // Only a long drag that ends outside _dropRect is rejected. A tap or short drag, or
            // any drop inside the rectangle, counts as choosing that word.
            if (word.Dragging.WasDraggedTooFarToFirePressedEvent && !_dropRect.Contains(e.Point))
            {
                word.SlideTo((Point)word.Vars[KEY_BASELOC], SLIDE_MS, 0);
            }
            else
            {
                _lastClicked = word;
                _currWord = word.GetText();

                string text = _currText.Replace(BLANK, _currWord);
                // Capitalises the first character, so a sentence that starts with the blank reads
                // properly: "_____ bounced away" with "ball" shows "Ball bounced away".
                text = text[0].ToString().ToUpper() + text.Substring(1);
                _pgraphTxt.SetText(text);

                // STATE_TUT_INCORRECT counts as tutorial, so a retry after a wrong tutorial drop
                // returns to the tutorial feedback states.
                bool duringTutorial = StateManager.State == STATE_TUTORIAL || StateManager.State == STATE_TUT_INCORRECT;

                // Each drop made once both question clues are shown is logged, with _attemptNum
                // incremented first so the first try is attempt 1.
                if (!duringTutorial && _contextNum >= 2)
                {
                    _attemptNum++;
                    ScoreQuestion();
                }

                if (_correctAnswers.Contains(word.GetText()))
                {
                    if (_contextNum == 2 && StateManager.State != STATE_TUTORIAL)
                    { 
                        if (_correct)
                            _numCorrect++;
                        // A blue bit goes to every mistake-free final answer. On the last question
                        // it is also awarded when the learner has none so far; for example, wrong
                        // first tries on all four of four questions still earn one bit on the
                        // fourth.
                        if (_correct || (_questionNum == _data.Count - 1 && _numCorrect == 0))
                            RewardManager.AddBoosterBit(BoosterBitColor.Blue);  // right answer
                    }
                    // show clicked word and remove from list of possible ones to click
                    word.Visible = false;
                    // The word hides while feedback plays; PlaceAnswers or ResetAfterIncorrect
                    // shows it again.
                    StateManager.GoToState(duringTutorial ? STATE_TUT_CORRECT : STATE_CORRECT);
                }
                else
                {
                    _correct = false;
                    word.Visible = false;
                    StateManager.GoToState(duringTutorial ? STATE_TUT_INCORRECT : STATE_INCORRECT);
                }
            }
        }

        private void Sentence_Pressed(object sender, PressEventArgs e)
        {
            // Converts the press to a character index within the displayed text, measured from the
            // text's own location.
            int loc = _pgraphTxt.ConvertLocationToCharacterPosition(e.Point - _pgraphTxt.Location);

            if (StateManager.State == STATE_TUTORIAL || StateManager.State == STATE_TUT_INCORRECT)
            {
                // In the tutorial a hit is any position from the first clue's start through six
                // characters after it, inclusive.
                int start = _pgraphTxt.GetText().IndexOf(_tutData.GetClues(0, 1)[0]);
                int end = start + 6;

                if (loc >= start && loc <= end)
                {
                    _correct = true;
                }
                else
                {
                    _correct = false;
                }

                StateManager.GoToState(STATE_TUTORIAL, 40);
            }
            else
            {
                _correct = false;
                // A hit is any position from a clue's start through its length after it. For
                // example, a clue of 5 characters found at index 11 accepts positions 11 to 16.
                foreach (string clue in _data.GetClues(_questionNum, 1))
                {
                    int start = _pgraphTxt.GetText().IndexOf(clue);
                    int end = start + clue.Length;

                    if (loc >= start && loc <= end)
                    {
                        _correct = true;
                        break;
                    }
                }
                StateManager.GoToInteraction(20);
            }
        }

        #endregion
        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            string audio = e.Audio.AudioName;
            // Flashing follows the audio: each control flashes while the prompt that names it
            // plays, and stops in AudioManager_AudioStopped.
            if (audio == "instruct18")
            {
                NavBar.StartFlashing(NavBarButton.MoveOn);
            }
            if (audio == "instruct14" || audio == "instruct37")
            {
                _graphics["contextBtn"].StartFlashing();
            }
            if (audio == "instruct8")
            {
                NavBar.StartFlashing(NavBarButton.MoveOn);
            }
            if (audio == "instr_letsgo")
            {
                NavBar.StartFlashing(NavBarButton.LetsGo);
            }
            if (audio == "reward_howyoudid")
            {
                _graphics["progressBox"].StartFlashing();
            }
            if (audio == "reward_earned")
            {
                _earned.StartFlashing();
            }
            if (audio == "reward_total")
            {
                _postBalance.StartFlashing();
            }

            base.AudioManager_AudioStarted(sender, e);
        }
        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            string audio = e.Audio.AudioName;
            if (audio == "instruct18")
            {
                NavBar.StopFlashing(NavBarButton.MoveOn);
                // Records intro progress for Init to read next time: "3" skips the intro, while
                // "2" resumes the intro at the context screen.
                if (StateManager.State == STATE_INTRO)
                {
                    if (_introDone)
                        SendActivityProgressInformation(new Dictionary<string, string> { { "ActivityPlace", "3" } });
                    else
                        SendActivityProgressInformation(new Dictionary<string, string> { { "ActivityPlace", "2" } });
                }
            }
            if (audio == "instruct14" || audio == "instruct37")
            {
                _graphics["contextBtn"].StopFlashing();
            }
            if (audio == "instruct8")
            {
                NavBar.StopFlashing(NavBarButton.MoveOn);
            }
            if (audio == "instr_letsgo")
            {
                NavBar.StopFlashing(NavBarButton.LetsGo);
            }
            if (audio == "reward_howyoudid")
            {
                _graphics["progressBox"].StopFlashing();
            }
            if (audio == "reward_earned")
            {
                _earned.StopFlashing();
            }
            if (audio == "reward_total")
            {
                _postBalance.StopFlashing();
            }
            base.AudioManager_AudioStopped(sender, e);
        }
        public override void OnMoveOnButton()
        {
            // In the intro, MoveOn goes to STATE_TUTORIAL once _introDone is set and otherwise
            // steps past the hold at case 11. In the tutorial it starts the questions.
            if (StateManager.State == STATE_INTRO)
            {
                if (_introDone)
                    StateManager.GoToState(20);
                else
                    StateManager.GoToNextInteraction();
            }
            else if (StateManager.State == STATE_TUTORIAL)
                StateManager.GoToState(STATE_QUESTION);
            // Runs in every state, so the button and input are off until the next state turns them
            // on.
            NavBar.DisableButton(NavBarButton.MoveOn, true);
            DisableUserInput(true);
            base.OnMoveOnButton();
        }

        public override void OnLetsGoButton()
        {
            // Resets ActivityPlace, so the next run's skip choice falls back to the first-time and
            // DataSet check in Init.
            SendActivityProgressInformation(new Dictionary<string, string> { { "ActivityPlace", "1" } });
            base.OnLetsGoButton();
        }

        #region Private Helper Methods
        private void SetDropRect()
        {
            _dropRect = new Rect(30, 25, 745, 310); //don't accept answer when it's over the arrows
        }

        /// <summary>
        /// Re-enables every word and ungrays its button. Words are ungrayed separately by
        /// PlaceAnswers, so a word grayed by ResetAfterIncorrect stays gray until the next clue.
        /// </summary>
        private void EnableWords()
        {
            for (int i = 0; i < _answerTxts.Count; i++)
            {
                IText word = _answerTxts[i];
                word.Enable();
                string textBtnName = string.Format("textBtn{0}", i + 1);
                _graphics[textBtnName].Enable();
                _graphics[textBtnName].Ungray();
            }
        }
        private void DisableWords()
        {
            for (int i = 0; i < _answerTxts.Count; i++)
            {
                IText word = _answerTxts[i];
                word.Disable();
                _graphics[string.Format("textBtn{0}", i + 1)].Enable(); // leave text buttons enabled
            }
        }

        /// <summary>
        /// Flashing is off by default, because prompts such as instruct14 and instruct37 start it
        /// through AudioManager_AudioStarted.
        /// </summary>
        private void EnableContextButton(bool flash = false)
        {
            _graphics["contextBtn"].Visible = true;
            _graphics["contextBtn"].Ungray();
            if (flash)
                _graphics["contextBtn"].StartFlashing();
            _graphics["contextBtn"].Enable();
        }

        /// <summary>
        /// Centres each word on its button and stores that spot as its home. For example, a button
        /// at X 70 and 300 pixels wide with a 100-pixel word puts the word at X 170.
        /// </summary>
        private void PlaceAnswers()
        {
            for (int i = 0; i < _answerTxts.Count; i++)
            {
                IText word = _answerTxts[i];
                IGraphic btn = _graphics[string.Format("textBtn{0}", i + 1)];
                word.X = btn.X + (btn.Width - word.Width) / 2;
                word.Y = btn.Y + (btn.Height - word.Height) / 2;
                word.ZIndex = Z_TEXT;
                word.Visible = true;

                word.Enable();
                word.Ungray();

                word.Vars[KEY_BASELOC] = word.Location;
            }
        }

        private void PlayClueInstruction()
        {
            // Picks the singular or plural clue prompt from the count of clues for the current
            // context.
            if (_data.GetClues(_questionNum, _contextNum - 1).Count == 1)
            {
                WaitForAudio(_audio, "instruct42", "p250", "p250");
            }
            else
            {
                WaitForAudio(_audio, "instruct43", "p250", "p250");
            }
        }

        private void ScoreQuestion()
        {
            // Response is the dropped word's index in the question's GetWords list, or -1 if it is
            // not found; Convert.ToInt16 throws for values outside the short range.
            PercentageData.Responses.Add(new ActivityQuestionInfo { 
                Response = Convert.ToInt16(_data.GetWords(_questionNum).IndexOf(_currWord)),
                AttemptNumber = Convert.ToInt16(_attemptNum),
                QuestionNumber = Convert.ToInt16(_questionNum + 1)});
        }

        private void ScoreData()
        {
            // Reported as NumCorrect out of the question count; PercentageData requires Init to
            // have run.
            PercentageData.NumCorrect = Convert.ToInt16(_numCorrect);
            PercentageData.NumPossible = Convert.ToInt16(_data.Count);
            SetPercentageScoresData(_scoreResponses);
        }


        #endregion
    }
}
