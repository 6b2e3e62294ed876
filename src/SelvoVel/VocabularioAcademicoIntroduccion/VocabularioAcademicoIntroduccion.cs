/*
 * Runs one vocabulary activity as a numbered state machine: each method tagged with State is
 * called again and again by StateManager with a rising Interaction count, and each switch case
 * does one step, often handing an audio, fade or delay to WaitFor before the next. The first pass
 * runs Setup, Intro and MainMenu, then one view state per pressed picture button, then
 * FindQuestionMark, SetupToRecordWord, RecordWord and ThinkAboutQuestion. Control then returns
 * once to Setup, which jumps to EndOrGoAgain, repeats the views and recording, and ends in
 * EndState. The states share the layout picked at construction, the dataset strings and audio
 * loaded in Setup, the per-button clicked flags, and _viewIndex, which decides which view a press
 * opens. Press handlers on the buttons and the question mark, and audio start and stop handlers,
 * move the machine between states and switch flashing and highlighting.
 */
using System;
using System.Collections.Generic;
using SelvoVel;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Attributes;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.Static;
using QuaviTix.Extensions;
using FontFamily = QuaviTix.FontFamily;
using TextAlignment = QuaviTix.TextAlignment;

namespace SelvoVel.VocabularioAcademicoIntroduccion
{
    /// <summary>
    /// Every public method tagged with State handles one id from the constants below. StateManager,
    /// AudioManager, NavBar, UserInput, RecordingManager, DataSet and Student are used throughout
    /// without being declared in this class.
    /// </summary>
    [ProductFeature(Product.Vai2014)]
    [ActivityVisibility(ReleaseLevel.Production, ReleaseVisibility.ALL)]
    public class VocabularioAcademicoIntroduccion : Activity
    {
        #region State Constants

        /// <summary>
        /// State ids used in the State attributes and in StateManager.GoToState, so each value must
        /// differ from the others. Setup is entered again once after the first ThinkAboutQuestion.
        /// EndOrGoAgain is reached only from that second Setup pass, and EndState only from the
        /// second ThinkAboutQuestion.
        /// </summary>
        protected const int Setup = 1;
        protected const int Intro = 2;
        protected const int MainMenu = 3;
        protected const int HearSeeWord = 4;
        protected const int HearSeeDef = 5;
        protected const int HearSeeSent = 6;
        protected const int FindQuestionMark = 7;
        protected const int SetupToRecordWord = 8;
        protected const int RecordWord = 9;
        protected const int ThinkAboutQuestion = 10;
        protected const int EndOrGoAgain = 11;
        protected const int EndState = 12;

        #endregion State Constants

        #region Private class members

        private IRandomFactory _randomFactory;

        /// <summary>
        /// Two screen layouts, one of which the constructor picks for the whole activity. A
        /// layout's position in this list also names its assets: InitBasicActivityGraphics turns
        /// index 0 into suffix A and index 1 into suffix B, so a third entry would need assets such
        /// as Background_C and RandomIcon1_C. Button*Location places each picture button,
        /// Button*AnimLocation places the animation played when that button is pressed, and
        /// QuestionMarkLocations lists candidate spots for the question mark with its text and
        /// highlight colours.
        /// </summary>
        private static readonly List<RandomMediaData> RANDOM_MEDIA_DATA = new List<RandomMediaData>()
        {
            new RandomMediaData()
            {
                Button1Location = new Point(581, 214),
                Button2Location = new Point(162, 183),
                Button3Location = new Point(423, 85),
                Button1AnimLocation = new Point(583, 186),
                Button2AnimLocation = new Point(164, 186),
                Button3AnimLocation = new Point(469, 90),
                QuestionMarkLocations = new List<RandomMediaData.QuestionMarkData>()
                {
                    new RandomMediaData.QuestionMarkData()
                    {
                        // Five candidate spots for this layout, all with the same colours.
                        // InitQuestionMark picks one of them at random on each pass, so every spot
                        // has to suit this layout's background.
                        Location = new Point(18, 91),
                        Color = new Color(000, 000, 000),
                        Highlight = new Color(003, 190, 245)
                    },
                    new RandomMediaData.QuestionMarkData()
                    {
                        Location = new Point(352, 145),
                        Color = new Color(000, 000, 000),
                        Highlight = new Color(003, 190, 245)
                    },
                    new RandomMediaData.QuestionMarkData()
                    {
                        Location = new Point(628, 16),
                        Color = new Color(000, 000, 000),
                        Highlight = new Color(003, 190, 245)
                    },
                    new RandomMediaData.QuestionMarkData()
                    {
                        Location = new Point(181, 459),
                        Color = new Color(000, 000, 000),
                        Highlight = new Color(003, 190, 245)
                    },
                    new RandomMediaData.QuestionMarkData()
                    {
                        Location = new Point(528, 415),
                        Color = new Color(000, 000, 000),
                        Highlight = new Color(003, 190, 245)
                    },
                },
            },
            new RandomMediaData()
            {
                Button1Location = new Point(616, 75),
                Button2Location = new Point(21, 295),
                Button3Location = new Point(244, 245),
                Button1AnimLocation = new Point(565, 307),
                Button2AnimLocation = new Point(000, 204),
                Button3AnimLocation = new Point(63, 000),
                QuestionMarkLocations = new List<RandomMediaData.QuestionMarkData>()
                {
                    new RandomMediaData.QuestionMarkData()
                    {
                        // Spots for the second layout, which uses the B assets; same shape as the
                        // first layout but with its own highlight colour.
                        Location = new Point(114, 57),
                        Color = new Color(000, 000, 000),
                        Highlight = new Color(248, 196, 048)
                    },
                    new RandomMediaData.QuestionMarkData()
                    {
                        Location = new Point(202, 276),
                        Color = new Color(000, 000, 000),
                        Highlight = new Color(248, 196, 048)
                    },
                    new RandomMediaData.QuestionMarkData()
                    {
                        Location = new Point(518, 140),
                        Color = new Color(000, 000, 000),
                        Highlight = new Color(248, 196, 048)
                    },
                    new RandomMediaData.QuestionMarkData()
                    {
                        Location = new Point(726, 181),
                        Color = new Color(000, 000, 000),
                        Highlight = new Color(248, 196, 048)
                    },
                    new RandomMediaData.QuestionMarkData()
                    {
                        Location = new Point(251, 463),
                        Color = new Color(000, 000, 000),
                        Highlight = new Color(248, 196, 048)
                    },
                },
            },
        };

        /// <summary>
        /// Loaded once in the constructor for the current DataSet. Every read in this class uses
        /// only the first entry, Data[0], for the word, its article form, the phrase flag, the
        /// definition, the sentence and the question.
        /// </summary>
        private VocabularioAcademicoIntroduccionDatasetData _data;
        private IAudioSyncHighlighterFactory _audioSyncHighlighterFactory;

        //Audio
        private IAudio _splashScreenAudio;
        /// <summary>
        /// Loaded in InitActivityInstructionAudio on every Setup pass. _instruct12 and _instruct13
        /// load the same way for every student, while _instruct14 stays null unless the student's
        /// L1 is English.
        /// </summary>
        private IAudio _instruct1, _instruct2, _instruct3, _instruct4, _instruct5, _instruct6, _instruct7,
            _instruct8, _instruct9, _instruct10, _instruct11, _instruct12, _instruct13, _instruct14;
        private IAudio _instruct15;
        private IAudio _instruct18;
        private IAudio _instruct19;
        /// <summary>
        /// _wordEng is loaded only when the student's L1 is English, and every sequence that plays
        /// it first checks that same condition, so it is never added to a sequence while null.
        /// </summary>
        private IAudio _wordEsp, _wordEng;
        /// <summary>
        /// Stays null when the dataset entry has no NounWithArticle. GetWordSequence,
        /// GetInstruct6AudioSequence and GetInstruct8AudioSequence test it and then leave it out or
        /// fall back to _wordEsp.
        /// </summary>
        private IAudio _articleEsp;
        private IAudio _defEsp;
        private IAudio _sentEsp, _sentEng;
        private IAudio _questEsp, _questEng;

        //Graphics
        private IGraphic _Background, _GrayBackground, _wordGraphic, _textBoxGraphic, _recordingBackground,
            _wordTextBoxGraphic, _SplashScreen;
        /// <summary>
        /// Whichever picture button is pressed first opens the word view, the second opens the
        /// definition view and the third the sentence view, whatever button it is. _recordingButton
        /// exists only from SetupToRecordWord until ThinkAboutQuestion disposes it.
        /// </summary>
        private IButtonSprite _button1, _button2, _button3, _recordingButton;
        /// <summary>
        /// _recentButtonAnimation is set by the press handler just before GoToState, so the view
        /// state that follows plays the animation of the button that was pressed. The view states
        /// throw if it is still null.
        /// </summary>
        private IAnimation _button1Animation, _button2Animation, _button3Animation, _recentButtonAnimation;
        /// <summary>
        /// Read-only access for derived classes to the private buttons and the question mark text.
        /// </summary>
        protected IButtonSprite test_button1 { get { return _button1; } }
        protected IButtonSprite test_button2 { get { return _button2; } }
        protected IButtonSprite test_button3 { get { return _button3; } }
        protected IButtonSprite test_recordingButton { get { return _recordingButton; } }

        //Text
        private string _targetWordEsp, _targetWordEng, _definition, _contextSentenceEsp, _contextSentenceEng,
            _personalQuestionEsp, _personalQuestionEng;
        /// <summary>
        /// Created and disposed as the states need them. _wordText lasts a whole pass and is
        /// recreated in Setup, while the others exist only inside their own view or question state.
        /// </summary>
        private IText _defText, _sentText, _questionMarkText, _questionText, _wordText;

        //Highlighting
        private IAudioSyncHighlighter _highlighter;

        //Control
        private bool _justPlayedIntro = true;
        /// <summary>
        /// Set by the three press handlers and cleared in Setup case 0. MainMenu leaves for
        /// FindQuestionMark only when all three are true, and FlashRemainingButtons flashes only
        /// the buttons whose flag is still false.
        /// </summary>
        private bool _button1Clicked = false, _button2Clicked = false, _button3Clicked = false;
        /// <summary>
        /// Counts passes through Setup case 0: 1 on the first pass and 2 on the second.
        /// ThinkAboutQuestion sends control back to Setup only while it is 1, so the count never
        /// goes above 2.
        /// </summary>
        private int _numOfTimesThroughActivity = 0;

        /// <summary>
        /// Chosen once, so both passes reuse the same backgrounds, button positions, animation
        /// positions and question mark spots.
        /// </summary>
        private RandomMediaData _selectedMediaData;
        protected IText test_questionMarkText { get { return _questionMarkText; } }

        /// <summary>
        /// Maps press order to a view state, and _viewIndex counts presses since the last Setup.
        /// Each handler reads _viewOrder[_viewIndex++]: pressing button3, then button1, then
        /// button2 opens HearSeeWord, then HearSeeDef, then HearSeeSent. A button is disabled after
        /// its own press and Setup resets the index to 0, so one pass reads slots 0, 1 and 2.
        /// </summary>
        private int[] _viewOrder = { HearSeeWord, HearSeeDef, HearSeeSent };
        private int _viewIndex = 0;

        #endregion Private class members

        #region Constructor

        public VocabularioAcademicoIntroduccion(ActivityDependencies dependencies, IRandomFactory randomFactory, IAudioSyncHighlighterFactory audioSyncHighlighterFactory)
            : base(dependencies)
        {
            _randomFactory = randomFactory;
            _audioSyncHighlighterFactory = audioSyncHighlighterFactory;
            // The dataset is read once here for the current DataSet. Setup only copies fields out
            // of _data.
            _data = new VocabularioAcademicoIntroduccionDataProvider(DynamicDataProvider).GetDatasetData(DataSet);
            // Random's result is used directly as a list index, so it has to fall within 0 to
            // Count minus 1, which is 0 or 1 with two layouts.
            _selectedMediaData = RANDOM_MEDIA_DATA[Random(RANDOM_MEDIA_DATA.Count)];
        }

        #endregion Constructor

        #region States

        #region Setup

        /*
         * DataSetSpecificData: ContextSentenceEsp, Definition, PersonalQuestionEsp, TargetWordEng, TargetWordEsp
         * Additional Data: DataSetSpecificAudio, DefText, SentText, QuestionMarkText, QuestionText, WordGraphic, WordTextBoxGraphic, WordText
         * Responsibility (State Handles): Setup Graphics, Setup Audio, Setup Ability to Find Question Mark
         * Delegated Responsibilities: All user input (Buttons and Question Mark)
         */
        [State(Setup)]
        public void ActivitySetup_State()
        {
            // Each call runs the case for the current Interaction. Counts past the last case fall
            // to the default branch, which calls RepeatInteraction.
            switch (StateManager.Interaction)
            {
                case 0:
                    // Counted first, because case 1, case 3 and ThinkAboutQuestion use this value
                    // to tell the first pass from the second.
                    _numOfTimesThroughActivity += 1;
                    _viewIndex = 0;
                    // Has to run before case 1, since CreateTextForWord builds the word text from
                    // _targetWordEsp, which is set here.
                    PopulateData();

                    // Graphics and audio are created again on every pass, so the press handlers
                    // attached in case 2 and the article audio hooks apply to new objects each
                    // time.
                    InitBasicActivityGraphics();
                    InitActivityInstructionAudio();
                    InitDatasetSpecificAudio();
                    // Clearing the flags lets MainMenu require all three buttons again on the
                    // second pass.
                    _button1Clicked = false;
                    _button2Clicked = false;
                    _button3Clicked = false;
                    break;

                case 1:
                    // On the second pass the question screen from the first ThinkAboutQuestion is
                    // still showing and is disposed here. On the first pass the splash screen goes
                    // to the origin at ZIndex 8, above every other layer in this class; the word
                    // text sits next at 7.
                    if (_numOfTimesThroughActivity > 1)
                    {
                        ClearThinkAboutQuestion();
                    }
                    else
                    {
                        _SplashScreen.Location = Point.Origin;
                        _SplashScreen.ZIndex = 8;
                    }

                    SetupBasicActivityGraphics();
                    // Recreates the word text at the top of the screen for this pass.
                    CreateTextForWord();
                    break;

                case 2:
                    // Press handlers are attached once per pass. On the first pass the learner
                    // reaches them through Intro and MainMenu, and on the second through
                    // EndOrGoAgain.
                    EnableAllButtons();
                    ClickOnWordButton();
                    ClickOnDefButton();
                    ClickOnSentButton();
                    break;

                case 3:
                    // On the first pass the splash audio plays, then the delay and splash disposal
                    // follow and control goes to Intro. On the second pass the splash and Intro
                    // are skipped and control goes straight to EndOrGoAgain, which uses the button
                    // handlers attached in case 2.
                    if (_numOfTimesThroughActivity == 1)
                    {
                        StateManager.WaitFor(AudioManager.Play(_splashScreenAudio, false));
                    }
                    else
                    {
                        StateManager.GoToState(EndOrGoAgain);
                    }
                    break;

                case 4:
                    // Keeps the splash up for a short pause after its audio ends.
                    StateManager.WaitFor(Delay(1500));
                    break;

                case 5:
                    // Reached only on the first pass, because on the second pass case 3 has
                    // already left this state.
                    _SplashScreen.Dispose();
                    StateManager.GoToState(Intro);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /*
         * DataSetSpecificData: (No specifics)
         * Responsibility (State Handles): Basic instructions
         * Delegated Responsibilities: Sets up highlighting
         */
        [State(Intro)]
        public void ActivityIntro_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Starts with instruct15 when the dataset entry is a phrase and with instruct1
                    // otherwise, followed in both cases by the target word audio.
                    StateManager.WaitFor(AudioManager.Play(GetInstruct1AudioSequence(), false));
                    break;

                case 1:
                    // The three buttons flash while instruct2 plays and input is enabled. A press
                    // stops all the flashing through StopFlashingAllButtons and goes straight to a
                    // view state.
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct2, false));

                    HighlightableHelperMethods.StartFlashing(_button1);
                    HighlightableHelperMethods.StartFlashing(_button2);
                    HighlightableHelperMethods.StartFlashing(_button3);

                    EnableUserInput(15000);
                    break;

                case 2:
                    // If no button has been pressed by this step, the menu state takes over and
                    // prompts again.
                    StateManager.GoToState(MainMenu);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(MainMenu)]
        public void ActivityMainMenu_State()
        {
            switch (StateManager.Interaction)
            {
                // Checked each time control comes back from a view. After the third view this
                // leaves for FindQuestionMark before the menu prompts again.
                case 0:
                    //when one of the buttons are pressed, it goes to one of the hear and see states and flags a button as read
                    //when all the buttons are flagged as read, player goes to find the question mark
                    if (MoveOnToRecordWord())
                        StateManager.GoToState(FindQuestionMark);
                    break;

                case 1:
                    // Sets the instruction to replay: instruct3 with the word, and the English
                    // word too under full English support. Once _viewIndex is 2, meaning two views
                    // are done and one button remains, instruct19 on its own replaces it.
                    AudioManager.SetLastInstruction(GetInstruct3AudioSequence());
                    if (_viewIndex == 2)
                        AudioManager.SetLastInstruction(_instruct19);
                    // Only buttons not yet pressed flash, which shows the learner what is left.
                    FlashRemainingButtons();
                    break;

                case 2:
                    EnableUserInput(15000);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion Setup

        #region Views

        /*
         * Responsibility (State Handles): Show Word Text and U2V
         * Delegated Responsibilities: Flag as read
         */
        [State(HearSeeWord)]
        public void HearAndSeeWord_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The navigation button is disabled and the nav bar shown while a view runs.
                    // EndOrGoAgain and EndState enable navigation again.
                    NavBar.DisableButton(NavBarButton.Navigation, true);
                    NavBar.LegacyShow(true, false);
                    // The gray overlay is reset to invisible at the origin with ZIndex 3, just
                    // above the picture buttons at 2, before it fades in.
                    SetupGrayBackground();
                    _wordGraphic = InitializeGraphic("Icon");
                    // Stops any menu instruction still playing before this view's own audio
                    // starts.
                    AudioManager.InterruptAllAudio();
                    break;

                case 1:
                    if (_recentButtonAnimation == null)
                    {
                        throw new Exception("Animation of most recently pressed button still null, should be impossible");
                    }
                    // Plays the pressed button's animation before the view appears.
                    StateManager.WaitFor(_recentButtonAnimation.Play());
                    break;

                case 2:
                    // Uses the larger, unresized placement at (225,100), because the word view
                    // shows no text box.
                    SetupWordGraphic();
                    break;

                case 3:
                    // Only the overlay fade is passed to WaitFor; the graphic fades in with the
                    // same 400 at the same time.
                    StateManager.WaitFor(_GrayBackground.FadeIn(400));
                    _wordGraphic.FadeIn(400);
                    break;

                case 4:
                    StateManager.WaitFor(AudioManager.Play(GetWordSequence(), false));
                    // Rewound once the word audio has started, so the animation is back at its
                    // start when the view closes.
                    _recentButtonAnimation.Rewind();
                    break;

                case 5:
                    StateManager.WaitFor(Delay(1500));
                    break;

                case 6:
                    // The graphic is disposed while the overlay fades out; a later view creates a
                    // new one.
                    _wordGraphic.Dispose();
                    StateManager.WaitFor(_GrayBackground.FadeOut(400));
                    break;

                case 7:
                    // The overlay is moved off screen to (-1000,-1000) and not disposed, because
                    // InitBasicActivityGraphics creates it once per pass and every view reuses it.
                    // SetupGrayBackground moves it back to the origin.
                    _GrayBackground.Location = new Point(-1000,-1000);
                    StateManager.GoToState(MainMenu);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /*
         * Responsibility (State Handles): Show Definition and U2V
         * Delegated Responsibilities: Flag as read
         */
        [State(HearSeeDef)]
        public void HearAndSeeDef_State()
        {
            switch (StateManager.Interaction)
            {
                //Initialize graphics and audio
                case 0:
                    //Useful graphics
                    SetupGrayBackground();
                    // The definition text, the text box and the Icon graphic are created for each
                    // visit and disposed in case 5.
                    CreateTextForDefinition();
                    InitTextBox();
                    
                    AudioManager.InterruptAllAudio();

                    _wordGraphic = InitializeGraphic("Icon");
                    break;

                //Play animation of pressing button
                case 1:
                    if (_recentButtonAnimation == null)
                    {
                        throw new Exception("Animation of most recently pressed button still null, should be impossible");
                    }
                    StateManager.WaitFor(_recentButtonAnimation.Play());
                    break;

                //Setup graphics
                case 2:
                    // Uses the smaller 210x210 placement at (296,113), which keeps the picture
                    // above the text at y 430.
                    SetupWordGraphicWithSentence();
                    SetupTextBox();

                    break;

                //Fade in graphics
                case 3:
                    // Only the overlay fade is waited on; the text, box and picture fade in
                    // alongside it.
                    StateManager.WaitFor(_GrayBackground.FadeIn(400));

                    _defText.FadeIn(400);
                    _textBoxGraphic.FadeIn(400);
                    _wordGraphic.FadeIn(400);
                    break;

                case 4:
                    // Links the definition audio to _defText so its words highlight as the audio
                    // plays. It is created before the sequence starts so it is ready when _defEsp
                    // plays, after the word audio.
                    _highlighter = _audioSyncHighlighterFactory.Create(_defEsp, _defText, false);
                    // Plays the word, then the definition, then the English word when the
                    // student's L1 is English.
                    StateManager.WaitFor(AudioManager.Play(GetDefSequence(), false));
                    _recentButtonAnimation.Rewind();
                    break;

                //Fade out graphics
                case 5:
                    // Every object created in case 0 is disposed here, so the next view starts
                    // clean.
                    _defText.Dispose();
                    _textBoxGraphic.Dispose();
                    _wordGraphic.Dispose();
                    StateManager.WaitFor(_GrayBackground.FadeOut(400));
                    break;

                //Go back to main menu
                case 6:
                    // Same off-screen parking of the overlay as in the word view.
                    _GrayBackground.Location = new Point(-1000, -1000);
                    StateManager.GoToState(MainMenu);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /*
         * Responsibility (State Handles): Show Sentence and U2V
         * Delegated Responsibilities: Flag as read
         */
        [State(HearSeeSent)]
        public void HearAndSeeSent_State()
        {
            switch (StateManager.Interaction)
            {
                //Initialize graphics and audio
                case 0:
                    //Useful graphics
                    SetupGrayBackground();
                    // Same build as the definition view, but with the context sentence text and
                    // the ContextIcon graphic.
                    CreateTextForSentence();
                    InitTextBox();

                    AudioManager.InterruptAllAudio();

                    _wordGraphic = InitializeGraphic("ContextIcon");
                    break;

                //Show button press
                case 1:
                    if (_recentButtonAnimation == null)
                        throw new Exception("Animation of most recently pressed button still null, should be impossible");
                    StateManager.WaitFor(_recentButtonAnimation.Play());
                    break;

                //Setup graphics
                case 2:
                    SetupWordGraphicWithSentence();
                    SetupTextBox();
                    break;

                //Fade in graphics
                case 3:
                    StateManager.WaitFor(_GrayBackground.FadeIn(400));

                    _sentText.FadeIn(400);
                    _textBoxGraphic.FadeIn(400);
                    _wordGraphic.FadeIn(400);
                    break;

                case 4:
                    // Highlighting here follows the sentence audio, which comes first in the
                    // sequence, before the word.
                    _highlighter = _audioSyncHighlighterFactory.Create(_sentEsp, _sentText, false);
                    StateManager.WaitFor(AudioManager.Play(GetSentSequence(), false));
                    _recentButtonAnimation.Rewind();
                    break;

                //Fade out graphics
                case 5:
                    // Every object created in case 0 is disposed before returning to the menu.
                    _sentText.Dispose();
                    _wordGraphic.Dispose();
                    _textBoxGraphic.Dispose();
                    StateManager.WaitFor(_GrayBackground.FadeOut(400));
                    break;

                //Go back to main menu
                case 6:
                    // Same off-screen parking of the overlay as in the other views.
                    _GrayBackground.Location = new Point(-1000, -1000);
                    StateManager.GoToState(MainMenu);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion Views

        #region Personal Question

        /*
         * Responsibility (State Handles): Clearing the buttons, placing the question mark, instructions to find it
         * Delegated Responsibilities: Go to the Set Up To Record Word state
         */
        [State(FindQuestionMark)]
        public void FindQuestionMark_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The picture buttons are no longer needed on this pass; the second pass
                    // creates new ones in Setup.
                    ClearButtons();
                    // Creates the question mark at a random candidate spot of the chosen layout.
                    InitQuestionMark();
                    AudioManager.InterruptAllAudio();
                    break;

                case 1:
                    // instruct4 is not passed to WaitFor, so the handler is attached and input
                    // enabled while it plays. instruct5 becomes the instruction to replay, and
                    // AudioManager_AudioStarted flashes the question mark whenever instruct5
                    // starts.
                    AudioManager.Play(_instruct4, false);
                    AudioManager.SetLastInstruction(_instruct5);
                    ClickOnQuestionMark();
                    EnableUserInput(15000);
                    break;

                case 2:
                    // This step does nothing itself; leaving the state is left to the question
                    // mark's press handler.
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion Personal Question

        #region Record word state

        /*
         * Responsibility (State Handles): Sets up graphics for recording state, U2V word, send instructions for recording, matching
         * Delegated Responsibilities: Calls next state
         */
        [State(SetupToRecordWord)]
        public void SetupToRecordWord_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Audio is interrupted and the Icon graphic created in the same step as the
                    // delay handed to WaitFor.
                    StateManager.WaitFor(Delay(500));
                    AudioManager.InterruptAllAudio();
                    _wordGraphic = InitializeGraphic("Icon");
                    break;

                case 1:
                    // Creates the record screen and places the word graphic in its small layout.
                    InitRecordingGraphics();
                    SetupWordGraphicWithSentence();
                    AudioManager.InterruptAllAudio();
                    break;

                case 2:
                    SetupRecordingGraphics();
                    // The question mark is disposed only now, once the record screen is in place.
                    DisposeOldToRecord();
                    // When the entry has a NounWithArticle, the word text shows that form during
                    // recording. ThinkAboutQuestion case 0 sets it back to TargetWordEsp.
                    if (!String.IsNullOrEmpty(_data.Data[0].NounWithArticle))
                        _wordText.SetText(_data.Data[0].NounWithArticle);
                    StateManager.WaitFor(_wordGraphic.FadeIn(400));
                    StateManager.WaitFor(Delay(500));
                    break;

                case 3:
                    // instruct6 and instruct7 wrap the article audio, or the plain word audio when
                    // there is no article. instruct8 with the same choice becomes the instruction
                    // to replay.
                    StateManager.WaitFor(AudioManager.Play(GetInstruct6AudioSequence(), false));
                    AudioManager.SetLastInstruction(GetInstruct8AudioSequence());
                    break;

                case 4:
                    // The record button flashes and gets its handler, which stops the flashing and
                    // moves to RecordWord.
                    HighlightableHelperMethods.StartFlashing(_recordingButton);
                    ClickOnRecordButton();
                    EnableUserInput(15000);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /*
         * Responsibility (State Handles): Records noun and [article], shows recording buttons
         */
        [State(RecordWord)]
        public void RecordWord_State()
        {
            String audioName;
            switch (StateManager.Interaction)
            {
                //record for 4 seconds
                case 0:
                    // The recording name joins vai_, the English target word and the DataSet
                    // number; for example, the word house in DataSet 3 gives vai_house3. Case 2
                    // builds the same string to find the recording, so both places must stay the
                    // same.
                    RecordingManager.Start("vai_" + _targetWordEng + DataSet);
                    // Recording continues until case 1 runs after this delay.
                    StateManager.WaitFor(Delay(4000)); 
                    break;

                //stop recording
                case 1:
                    RecordingManager.Stop();
                    // instruct18 plays once recording has stopped and before playback.
                    StateManager.WaitFor(AudioManager.Play(_instruct18, false));
                    break;

                //play back recording
                case 2:
                    audioName = "vai_" + _targetWordEng + DataSet;

                    // If no recording is found under that name, playback is skipped and case 3
                    // still moves on to ThinkAboutQuestion.
                    if (RecordingManager.Contains(audioName))
                    {
                        StateManager.WaitFor(RecordingManager.PlayRecording(audioName));
                    }
                    break;

                //think about your own words
                case 3:
                    StateManager.GoToState(ThinkAboutQuestion);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion Record word state

        #region Question state

        /*
         * Responsibility (State Handles): Show palabra objetivo Espanol in U2V, show question, high Answer, Play title and answer, see instructions for END Story components
         * Delegated Responsibilities: Calls next state
         */
        [State(ThinkAboutQuestion)]
        public void ThinkAboutQuestion_State()
        {
            switch (StateManager.Interaction)
            {
                //Initialize question
                case 0:
                    //Restore the word text
                    _wordText.SetText(_data.Data[0].TargetWordEsp);

                    //Tidy up
                    _wordGraphic.Dispose();
                    // Removes the record background and button; the word graphic from the record
                    // screen was disposed just before.
                    DisposeOfRecordingStuff();
                    break;

                //Initialize graphics
                case 1:
                    // A new text box and Icon graphic are needed because every earlier state
                    // disposed its own.
                    InitTextBox();
                    _wordGraphic = InitializeGraphic("Icon");
                    break;

                case 2:
                    SetupWordGraphicWithSentence();
                    SetupTextBox();
                    // The question text is created at opacity 0, and its fade is the one passed to
                    // WaitFor.
                    CreateTextForQuestion();
                    StateManager.WaitFor(_questionText.FadeIn(400));
                    _textBoxGraphic.FadeIn(400);
                    _wordGraphic.FadeIn(400);

                    break;

                case 3:
                    // Links the question audio to _questionText for word highlighting during the
                    // sequence.
                    _highlighter = _audioSyncHighlighterFactory.Create(_questEsp, _questionText, false);
                    // Plays instruct9 and then the question audio.
                    StateManager.WaitFor(AudioManager.Play(new AudioSequence(_instruct9, _questEsp), false));
                    break;

                case 4:
                    if (UseFullEnglishSupport())
                    {
                    }
                    break;

                case 5:
                    if (UseFullEnglishSupport())
                    {
                    }
                    break;

                //Delay before continuing the activity
                case 6:
                    StateManager.WaitFor(Delay(2000));
                    break;

                case 7:
                    // After the first pass control returns to Setup for a second round, which
                    // skips the splash and Intro. After the second pass it ends in EndState.
                    if (_numOfTimesThroughActivity == 1)
                    {
                        StateManager.GoToState(Setup);
                    }
                    else
                    {                    
                        StateManager.GoToState(EndState);
                    }
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion Question state

        #region End

        /*
         * Responsibility (State Handles): Instructs user to click on any of the graphics to go again, enables user input
         */
        [State(EndOrGoAgain)]
        public void EndOrGoAgain_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Plays instruct10, the word, instruct11, instruct12 and instruct13 in one
                    // sequence. While instruct11 plays, OnClickTheseStarted and
                    // OnClickTheseStopped flash the buttons.
                    StateManager.WaitFor(AudioManager.PlayInstruction(new AudioSequence(_instruct10, _wordEsp, _instruct11, _instruct12, _instruct13), false));
                    break;
                case 1:
                    // The buttons flash again and navigation is enabled. A button press starts the
                    // second pass's views from _viewOrder slot 0, because Setup reset _viewIndex.
                    HighlightableHelperMethods.StartFlashing(_button1);
                    HighlightableHelperMethods.StartFlashing(_button2);
                    HighlightableHelperMethods.StartFlashing(_button3);
                    NavBar.EnableButton(NavBarButton.Navigation, false);
                    NavBar.LegacyShow(false, false);
                    EnableUserInput(15000);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /*
         * Responsibility (State Handles): Instructs user to continue, enables user input
         */
        [State(EndState)]
        public void End_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Only instruct13 plays here, not the fuller prompt of EndOrGoAgain.
                    StateManager.WaitFor(AudioManager.PlayInstruction(new AudioSequence(_instruct13), false));
                    break;

                case 1:
                    // Navigation is enabled again, since the view states disabled it on this pass.
                    NavBar.EnableButton(NavBarButton.Navigation, false);
                    NavBar.LegacyShow(false, false);
                    EnableUserInput(15000);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion End

        #endregion States

        #region Methods

        /// <summary>
        /// Disposes what ThinkAboutQuestion left on screen. It is called only at the start of the
        /// second pass, on objects from the first.
        /// </summary>
        private void ClearThinkAboutQuestion()
        {
            _textBoxGraphic.Dispose();
            _questionText.Dispose();
            _wordGraphic.Dispose();
        }

        /// <summary>
        /// Called from ThinkAboutQuestion once recording is finished.
        /// </summary>
        private void DisposeOfRecordingStuff()
        {
            _recordingBackground.Dispose();
            _recordingButton.Dispose();
        }

        /// <summary>
        /// Removes the question mark once the record screen has replaced it.
        /// </summary>
        private void DisposeOldToRecord()
        {
            _questionMarkText.Dispose();
        }

        /// <summary>
        /// Disposes the three picture buttons in FindQuestionMark; Setup creates new ones on the
        /// second pass.
        /// </summary>
        private void ClearButtons()
        {
            _button1.Dispose();
            _button2.Dispose();
            _button3.Dispose();
        }

        /// <summary>
        /// Besides the base handling, this flashes the navigation button when audio named
        /// vai_instruct13 starts, and flashes the question mark whenever _instruct5 starts. Setup
        /// case 0 loads _instruct5 before any audio in this class plays.
        /// </summary>
        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            base.AudioManager_AudioStarted(sender, e);
            if (e.Audio.AudioName.Equals("vai_instruct13"))
            {
                NavBar.StartFlashing(NavBarButton.Navigation);
            }
            if (e.Audio.AudioName.Equals(_instruct5.AudioName))//instraussction 5 is find the question mark
            {
                HighlightableHelperMethods.StartFlashing(_questionMarkText);
            }
        }

        /// <summary>
        /// Stops the navigation flashing that started with the same audio.
        /// </summary>
        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            base.AudioManager_AudioStopped(sender, e);
            if (e.Audio.AudioName.Equals("vai_instruct13"))
            {
                NavBar.StopFlashing(NavBarButton.Navigation);
            }
        }

        /// <summary>
        /// True only when all three picture buttons have been pressed on this pass.
        /// </summary>
        private bool MoveOnToRecordWord()
        {
            if (_button1Clicked && _button2Clicked && _button3Clicked)
                return true;

            return false;
        }

        /// <summary>
        /// Used by the menu to show which buttons have not been pressed yet.
        /// </summary>
        private void FlashRemainingButtons()
        {
            if (!_button1Clicked)
                HighlightableHelperMethods.StartFlashing(_button1);
            if (!_button2Clicked)
                HighlightableHelperMethods.StartFlashing(_button2);
            if (!_button3Clicked)
                HighlightableHelperMethods.StartFlashing(_button3);
        }

        /// <summary>
        /// Every button handler calls this, so no button keeps flashing during a view.
        /// </summary>
        private void StopFlashingAllButtons()
        {
            HighlightableHelperMethods.StopFlashing(_button1);
            HighlightableHelperMethods.StopFlashing(_button2);
            HighlightableHelperMethods.StopFlashing(_button3);
        }

        /// <summary>
        /// Picks the opening line from the dataset's phrase flag, followed by the word audio.
        /// </summary>
        private AudioSequence GetInstruct1AudioSequence()
        {
            if (_data.Data[0].IsPhrase)
            {
                return new AudioSequence(_instruct15, _wordEsp);
            }
            else
            {
                return new AudioSequence(_instruct1, _wordEsp);
            }
        }

        /// <summary>
        /// The sentence first, then the word, then the English word when the student's L1 is
        /// English.
        /// </summary>
        private AudioSequence GetSentSequence()
        {
            if (UseSomeEnglishSupport())
            {
                return new AudioSequence(_sentEsp, _wordEsp, _wordEng);
            }
            else
            {
                return new AudioSequence(_sentEsp, _wordEsp);
            }
        }

        /// <summary>
        /// The word first, then the definition, then the English word when the student's L1 is
        /// English.
        /// </summary>
        private AudioSequence GetDefSequence()
        {
            if (UseSomeEnglishSupport())
            {
                return new AudioSequence(_wordEsp, _defEsp, _wordEng);
            }
            else
            {
                return new AudioSequence(_wordEsp, _defEsp);
            }
        }

        /// <summary>
        /// Begins with the word and adds the article audio when there is one. For English-L1
        /// students it then adds instruct14 and the English word; instruct14 is loaded under
        /// exactly that condition, so no null is added.
        /// </summary>
        private AudioSequence GetWordSequence()
        {
            AudioSequence tempSeq = new AudioSequence(_wordEsp);
            if (_articleEsp != null)
            {
                tempSeq.Audios.Add(_articleEsp);
            }
            if (UseSomeEnglishSupport())
            {
                tempSeq.Audios.Add(_instruct14);
                tempSeq.Audios.Add(_wordEng);
            }
            return tempSeq;
        }

        /// <summary>
        /// Full support adds the English word after the target word.
        /// </summary>
        private AudioSequence GetInstruct3AudioSequence()
        {
            if (UseFullEnglishSupport())
            {
                return new AudioSequence(_instruct3, _wordEsp, _wordEng);
            }
            else
            {
                return new AudioSequence(_instruct3, _wordEsp);
            }
        }

        /// <summary>
        /// The article audio takes the place of the plain word whenever one was loaded.
        /// </summary>
        private AudioSequence GetInstruct6AudioSequence()
        {
            if (_articleEsp != null)
            {
                return new AudioSequence(_instruct6, _articleEsp, _instruct7);
            }
            else
            {
                return new AudioSequence(_instruct6, _wordEsp, _instruct7);
            }
        }

        /// <summary>
        /// Same article-or-word choice as GetInstruct6AudioSequence, used as the instruction to
        /// replay on the record screen.
        /// </summary>
        private AudioSequence GetInstruct8AudioSequence()
        {
            if (_articleEsp != null)
            {
                return new AudioSequence(_instruct8, _articleEsp);
            }
            else
            {
                return new AudioSequence(_instruct8, _wordEsp);
            }
        }

        /// <summary>
        /// Needs L1 English and DataSet at most 4. For example, an English-L1 student gets full
        /// support on DataSet 4, but on DataSet 5 only the partial support of
        /// UseSomeEnglishSupport.
        /// </summary>
        private Boolean UseFullEnglishSupport()
        {
            if (Student.L1 == Common.Language.English && DataSet <= 4)
                return true;

            return false;
        }

        /// <summary>
        /// True for English-L1 students whatever the DataSet, so it covers every case where full
        /// support is true.
        /// </summary>
        private Boolean UseSomeEnglishSupport()
        {
            if (Student.L1 == Common.Language.English)
                return true;

            return false;
        }

        /// <summary>
        /// The handler disables input, stops the flashing, shows the button's depressed graphic and
        /// moves to RecordWord.
        /// </summary>
        private void ClickOnRecordButton()
        {
            _recordingButton.Enable();

            _recordingButton.Pressed += delegate(object sender, PressEventArgs args)
            {
                UserInput.Disable();
                HighlightableHelperMethods.StopFlashing(_recordingButton);
                _recordingButton.ButtonDepressed.Visible = true;
                StateManager.GoToState(RecordWord);
            };
        }

        /// <summary>
        /// The handler highlights the question mark, disables input and moves to SetupToRecordWord.
        /// </summary>
        private void ClickOnQuestionMark()
        {
            _questionMarkText.Enable();

            _questionMarkText.Pressed += delegate(object sender, PressEventArgs args)
            {
                _questionMarkText.HighlightAllText();
                UserInput.Disable();
                StateManager.GoToState(SetupToRecordWord);
            };
        }

        /// <summary>
        /// All three button handlers follow the same pattern. Each stops all flashing, disables
        /// input and its own button, sets its flag, records its animation for the view, and goes to
        /// the next view in _viewOrder.
        /// </summary>
        private void ClickOnWordButton()
        {
            //button one
            _button1.Pressed += delegate(object sender, PressEventArgs args)
            {
                StopFlashingAllButtons();
                UserInput.Disable();
                _button1.Disable();
                _button1Clicked = true;
                _recentButtonAnimation = _button1Animation;
                // The post-increment reads the current slot before moving on, so the first press
                // reads slot 0.
                StateManager.GoToState(_viewOrder[_viewIndex++]);
            };
        }

        private void ClickOnDefButton()
        {
            //button two
            _button2.Pressed += delegate(object sender, PressEventArgs args)
            {
                StopFlashingAllButtons();
                UserInput.Disable();
                _button2.Disable();
                _button2Clicked = true;
                _recentButtonAnimation = _button2Animation;
                StateManager.GoToState(_viewOrder[_viewIndex++]);
            };
        }

        private void ClickOnSentButton()
        {
            //button three
            _button3.Pressed += delegate(object sender, PressEventArgs args)
            {
                StopFlashingAllButtons();
                UserInput.Disable();
                _button3.Disable();
                _button3Clicked = true;
                _recentButtonAnimation = _button3Animation;
                StateManager.GoToState(_viewOrder[_viewIndex++]);
            };
        }

        /// <summary>
        /// The record button sits at (348,380), resized to 108x108. Its highlight and depressed
        /// children are placed at the button's origin and hidden until pressed.
        /// </summary>
        private void SetupRecordingGraphics()
        {
            _recordingBackground.Location = Point.Origin;
            _recordingButton.Location = new Point(348, 380);
            _recordingButton.Resize(108, 108);
            _recordingButton.ButtonHighlight.Location = Point.Origin;
            _recordingButton.ButtonDepressed.Location = Point.Origin;
            _recordingButton.ButtonHighlight.Visible = false;
            _recordingButton.ButtonDepressed.Visible = false;
        }

        /// <summary>
        /// Creates the record screen graphics and makes the highlight and depressed images children
        /// of the record button. SetupRecordingGraphics must run after this and before they are
        /// shown.
        /// </summary>
        private void InitRecordingGraphics()
        {
            _recordingBackground = InitializeGraphic("RecordingBackground");
            _recordingButton = InitializeButtonSprite("record_button");
            _recordingButton.ButtonHighlight = InitializeGraphic("record_button_hi");
            _recordingButton.ButtonDepressed = InitializeGraphic("record_button_dim");
            _recordingButton.ButtonHighlight.ChangeParentTo(_recordingButton, false);
            _recordingButton.ButtonDepressed.ChangeParentTo(_recordingButton, false);
        }

        /// <summary>
        /// Picks one of the chosen layout's spots at random; for example, index 2 in the first
        /// layout puts the question mark at (628,16).
        /// </summary>
        private void InitQuestionMark()
        {
            var locationData = _selectedMediaData
                .QuestionMarkLocations[Random(_selectedMediaData.QuestionMarkLocations.Count)];
            _questionMarkText = InitializeText("?", 65);
            _questionMarkText.FontFamily = FontFamily.Arial;
            _questionMarkText.SetColor(locationData.Color);
            _questionMarkText.SetHighlightColor(locationData.Highlight);
            _questionMarkText.Location = locationData.Location;
        }

        private void InitTextBox()
        {
            _textBoxGraphic = InitializeGraphic("TextBox");
        }

        /// <summary>
        /// The box starts at opacity 0 at the origin with ZIndex 4, under the texts at 5; the
        /// calling state fades it in.
        /// </summary>
        private void SetupTextBox()
        {
            _textBoxGraphic.Opacity = 0;
            _textBoxGraphic.Location = new Point(0, 0);
            _textBoxGraphic.ZIndex = 4;
        }

        /// <summary>
        /// Replaces the word text from any earlier pass before creating the new one.
        /// </summary>
        private void CreateTextForWord()
        {
            _wordText.SafeDispose();

            _wordText = InitializeText(_targetWordEsp, 43);
            _wordText.FontFamily = FontFamily.Arial;
            _wordText.FontSize = 36;
            // Centres the text on its x so that location (400,40) puts it in the middle of the
            // top.
            _wordText.CenterRegPoint(false, true, false);
            _wordText.Location = new Point(400, 40);
            _wordText.SetHighlightColor(new Color(000, 214, 255));
            _wordText.ZIndex = 7;
            _wordText.TextAlignment = TextAlignment.Center;
        }

        /// <summary>
        /// The question, definition and sentence texts share one style: 600 wide, centred at
        /// (400,430), ZIndex 5 above the text box, hidden at opacity 0 until faded in, with a
        /// magenta highlight for the linked audio.
        /// </summary>
        private void CreateTextForQuestion()
        {
            _questionText = InitializeText(_personalQuestionEsp, 50);
            _questionText.FontFamily = FontFamily.Arial;
            _questionText.FontSize = 36;
            _questionText.Width = 600;
            _questionText.CenterRegPoint(false, true, false);
            _questionText.Opacity = 0;
            _questionText.Location = new Point(400, 430);
            _questionText.ZIndex = 5;
            _questionText.TextAlignment = TextAlignment.Center;
            _questionText.SetHighlightColor(Colors.Magenta);
        }

        private void CreateTextForDefinition()
        {
            _defText = InitializeText(_definition, 50);
            _defText.FontFamily = FontFamily.Arial;
            _defText.FontSize = 36;
            _defText.Width = 600;
            _defText.CenterRegPoint(false, true, false);
            _defText.Opacity = 0;
            _defText.Location = new Point(400, 430);
            _defText.ZIndex = 5;
            _defText.TextAlignment = TextAlignment.Center;
            _defText.SetHighlightColor(Colors.Magenta);
        }

        private void CreateTextForSentence()
        {
            _sentText = InitializeText(_contextSentenceEsp, 50);
            _sentText.FontFamily = FontFamily.Arial;
            _sentText.FontSize = 36;
            _sentText.Width = 600;
            // Only the sentence text is also fitted to a height of 120.
            _sentText.FitTextToHeight(120);
            _sentText.CenterRegPoint(false, true, false);
            _sentText.Opacity = 0;
            _sentText.Location = new Point(400, 430);
            _sentText.ZIndex = 5;
            _sentText.TextAlignment = TextAlignment.Center;
            _sentText.SetHighlightColor(Colors.Magenta);
        }

        /// <summary>
        /// Resets the overlay on each view before it fades in, undoing the off-screen parking from
        /// the previous view.
        /// </summary>
        private void SetupGrayBackground()
        {
            _GrayBackground.Opacity = 0;
            _GrayBackground.Location = Point.Origin;
            _GrayBackground.ZIndex = 3;
        }

        /// <summary>
        /// Full-size placement, used only by the word view.
        /// </summary>
        private void SetupWordGraphic()
        {
            _wordGraphic.Opacity = 0;
            _wordGraphic.Location = new Point(225, 100);
            _wordGraphic.ZIndex = 4;
        }

        /// <summary>
        /// Smaller placement used when text or the record screen shares the screen.
        /// </summary>
        private void SetupWordGraphicWithSentence()
        {
            _wordGraphic.Opacity = 0;
            _wordGraphic.Location = new Point(296, 113);
            _wordGraphic.ZIndex = 4;
            _wordGraphic.Resize(210, 210);
        }

        /// <summary>
        /// English audio loads only for English-L1 students. The word audio highlights the word
        /// text while it plays.
        /// </summary>
        private void InitDatasetSpecificAudio()
        {
            if (UseSomeEnglishSupport())
            {
                _wordEng = InitializeAudio("target_word_eng", AudioType.Text);
                _sentEng = InitializeAudio("target_sent_eng", AudioType.Text);
                _questEng = InitializeAudio("target_ques_eng", AudioType.Text);
            }

            _wordEsp = InitializeAudio("target_word_esp", AudioType.Voice);
            _wordEsp.Started += OnWordStarted;
            _wordEsp.Stopped += OnWordStopped;

            _defEsp = InitializeAudio("target_def_esp");
            _sentEsp = InitializeAudio("target_sent_esp");
            _questEsp = InitializeAudio("target_ques_esp");

            // The article audio gets the same highlight hooks as the word, plus the handlers that
            // swap in the article form of the text.
            if (!String.IsNullOrEmpty(_data.Data[0].NounWithArticle))
            {
                _articleEsp = InitializeAudio("target_article_esp");

                _articleEsp.Started += OnWordStarted;
                _articleEsp.Stopped += OnWordStopped;

                _articleEsp.Started += OnArticleAudioStarted;
                _articleEsp.Stopped += OnArticleAudioStopped;
            }
        }

        private void OnWordStarted(object sender, AudioEventArgs e)
        {
            _wordText.HighlightAllText();
        }

        private void OnWordStopped(object sender, AudioEventArgs e)
        {
            _wordText.UnHighlightAllText();
        }

        /// <summary>
        /// Shows NounWithArticle while the article audio plays and then removes itself, so only the
        /// first play of this audio object swaps the text; later plays only highlight through
        /// OnWordStarted.
        /// </summary>
        private void OnArticleAudioStarted(object sender, AudioEventArgs e)
        {
            _wordText.SetText(_data.Data[0].NounWithArticle);
            _wordText.HighlightAllText();
            _articleEsp.Started -= OnArticleAudioStarted;
        }

        /// <summary>
        /// Puts the plain word back when the article audio stops, also only once per audio object.
        /// </summary>
        private void OnArticleAudioStopped(object sender, AudioEventArgs e)
        {
            _wordText.SetText(_data.Data[0].TargetWordEsp);
            _wordText.UnHighlightAllText();
            _articleEsp.Stopped -= OnArticleAudioStopped;
        }

        /// <summary>
        /// With full English support every instruction loads as AudioType.Text. Otherwise most load
        /// with no type given, instruct6 to instruct8 choose Text or Voice by L1, and instruct14 is
        /// null for students whose L1 is not English.
        /// </summary>
        private void InitActivityInstructionAudio()
        {
            if (UseFullEnglishSupport())
            {
                _instruct1 = InitializeAudio("instruct1", AudioType.Text);
                _instruct2 = InitializeAudio("instruct2", AudioType.Text);
                _instruct3 = InitializeAudio("instruct3", AudioType.Text);
                _instruct4 = InitializeAudio("instruct4", AudioType.Text);
                _instruct5 = InitializeAudio("instruct5", AudioType.Text);
                _instruct6 = InitializeAudio("instruct6", AudioType.Text);
                _instruct7 = InitializeAudio("instruct7", AudioType.Text);
                _instruct8 = InitializeAudio("instruct8", AudioType.Text);
                _instruct9 = InitializeAudio("instruct9", AudioType.Text);
                _instruct10 = InitializeAudio("instruct10", AudioType.Text);
                _instruct11 = InitializeAudio("instruct11", AudioType.Text);
                _instruct14 = InitializeAudio("instruct14", AudioType.Text);
                _instruct15 = InitializeAudio("instruct15", AudioType.Text);
                _instruct18 = InitializeAudio("instruct18", AudioType.Text);
                _instruct19 = InitializeAudio("instruct19", AudioType.Text);
            }
            else
            {
                _instruct1 = InitializeAudio("instruct1");
                _instruct2 = InitializeAudio("instruct2");
                _instruct3 = InitializeAudio("instruct3");
                _instruct4 = InitializeAudio("instruct4");
                _instruct5 = InitializeAudio("instruct5");
                _instruct9 = InitializeAudio("instruct9");
                _instruct10 = InitializeAudio("instruct10");
                _instruct11 = InitializeAudio("instruct11");
                _instruct15 = InitializeAudio("instruct15");
                _instruct18 = InitializeAudio("instruct18");
                _instruct19 = InitializeAudio("instruct19");

                _instruct6 = InitializeAudio("instruct6", UseSomeEnglishSupport() ? AudioType.Text : AudioType.Voice);
                _instruct7 = InitializeAudio("instruct7", UseSomeEnglishSupport() ? AudioType.Text : AudioType.Voice);
                _instruct8 = InitializeAudio("instruct8", UseSomeEnglishSupport() ? AudioType.Text : AudioType.Voice);
                _instruct14 = UseSomeEnglishSupport() ? InitializeAudio("instruct14", AudioType.Text) : null;
            }

            // While instruct11 plays, the three buttons flash; it plays in EndOrGoAgain.
            _instruct11.Started += OnClickTheseStarted;
            _instruct11.Stopped += OnClickTheseStopped;
            _instruct12 = InitializeAudio("instruct12");
            _instruct13 = InitializeAudio("instruct13");
            _splashScreenAudio = InitializeAudio("splashScreen");
        }

        private void OnClickTheseStarted(object sender, AudioEventArgs e)
        {
            HighlightableHelperMethods.StartFlashing(_button1);
            HighlightableHelperMethods.StartFlashing(_button2);
            HighlightableHelperMethods.StartFlashing(_button3);
        }

        private void OnClickTheseStopped(object sender, AudioEventArgs e)
        {
            HighlightableHelperMethods.StopFlashing(_button1);
            HighlightableHelperMethods.StopFlashing(_button2);
            HighlightableHelperMethods.StopFlashing(_button3);
        }

        /// <summary>
        /// Copies the strings used to build texts and the recording name out of the single dataset
        /// entry.
        /// </summary>
        private void PopulateData()
        {
            _targetWordEng = _data.Data[0].TargetWordEng;
            _targetWordEsp = _data.Data[0].TargetWordEsp;
            _definition = _data.Data[0].Definition;
            _contextSentenceEsp = _data.Data[0].ContextSentenceEsp;
            _personalQuestionEsp = _data.Data[0].PersonalQuestionEsp;
        }

        /// <summary>
        /// Turns the layout's list index into an asset suffix: index 0 gives A, so the background
        /// is Background_A, and index 1 gives B. The layout object itself is found in the list by
        /// IndexOf.
        /// </summary>
        private void InitBasicActivityGraphics()
        {
            char selectedValue = (char)('A' + RANDOM_MEDIA_DATA.IndexOf(_selectedMediaData));

            _Background = InitializeGraphic("Background_" + selectedValue);
            _GrayBackground = InitializeGraphic("BackgroundGray_" + selectedValue);
            _wordTextBoxGraphic = InitializeGraphic("WordBoxIcon");
            _SplashScreen = InitializeGraphic("SplashScreen");

            _button1 = InitializeButtonSprite("RandomIcon1_" + selectedValue);
            _button2 = InitializeButtonSprite("RandomIcon2_" + selectedValue);
            _button3 = InitializeButtonSprite("RandomIcon3_" + selectedValue);

            _button1.ButtonHighlight = InitializeGraphic("RandomIcon1_" + selectedValue + "_hi");
            _button2.ButtonHighlight = InitializeGraphic("RandomIcon2_" + selectedValue + "_hi");
            _button3.ButtonHighlight = InitializeGraphic("RandomIcon3_" + selectedValue + "_hi");

            _button1.ButtonDepressed = InitializeGraphic("RandomIcon1_" + selectedValue + "_hi");
            _button2.ButtonDepressed = InitializeGraphic("RandomIcon2_" + selectedValue + "_hi");
            _button3.ButtonDepressed = InitializeGraphic("RandomIcon3_" + selectedValue + "_hi");

            _button1Animation = InitializeAnimation("RandomAnim1_" + selectedValue);
            _button2Animation = InitializeAnimation("RandomAnim2_" + selectedValue);
            _button3Animation = InitializeAnimation("RandomAnim3_" + selectedValue);
        }

        /// <summary>
        /// Must run after InitBasicActivityGraphics on the same pass. It places the buttons and
        /// their animations from the chosen layout, with the buttons at ZIndex 2 and the word box
        /// at 6.
        /// </summary>
        private void SetupBasicActivityGraphics()
        {
            _Background.Location = Point.Origin;

            _button1.Location = _selectedMediaData.Button1Location;
            _button2.Location = _selectedMediaData.Button2Location;
            _button3.Location = _selectedMediaData.Button3Location;
            _button1.ZIndex = 2;
            _button2.ZIndex = 2;
            _button3.ZIndex = 2;

            _wordTextBoxGraphic.Location = new Point(0, 0);
            _wordTextBoxGraphic.ZIndex = 6;

            // The highlight and depressed images become children of their buttons, sit at the
            // button's origin and start hidden.
            _button1.ButtonDepressed.ChangeParentTo(_button1);
            _button1.ButtonHighlight.ChangeParentTo(_button1);
            _button2.ButtonDepressed.ChangeParentTo(_button2);
            _button2.ButtonHighlight.ChangeParentTo(_button2);
            _button3.ButtonDepressed.ChangeParentTo(_button3);
            _button3.ButtonHighlight.ChangeParentTo(_button3);
            _button1.ButtonHighlight.Location = Point.Origin;
            _button1.ButtonDepressed.Location = Point.Origin;
            _button2.ButtonHighlight.Location = Point.Origin;
            _button2.ButtonDepressed.Location = Point.Origin;
            _button3.ButtonHighlight.Location = Point.Origin;
            _button3.ButtonDepressed.Location = Point.Origin;

            _button1.ButtonHighlight.Visible = false;
            _button2.ButtonHighlight.Visible = false;
            _button3.ButtonHighlight.Visible = false;
            _button1.ButtonDepressed.Visible = false;
            _button2.ButtonDepressed.Visible = false;
            _button3.ButtonDepressed.Visible = false;

            _button1Animation.Location = _selectedMediaData.Button1AnimLocation;
            _button2Animation.Location = _selectedMediaData.Button2AnimLocation;
            _button3Animation.Location = _selectedMediaData.Button3AnimLocation;
        }

        /// <summary>
        /// Called in Setup case 2 before the press handlers are attached; each handler disables its
        /// own button again.
        /// </summary>
        private void EnableAllButtons()
        {
            _button1.Enable();
            _button2.Enable();
            _button3.Enable();
        }

        /// <summary>
        /// One screen layout: where the three picture buttons and their animations go, and where
        /// the question mark may appear.
        /// </summary>
        private class RandomMediaData
        {
            public Point Button1Location;
            public Point Button1AnimLocation;
            public Point Button2Location;
            public Point Button2AnimLocation;
            public Point Button3Location;
            public Point Button3AnimLocation;
            public List<QuestionMarkData> QuestionMarkLocations;

            public class QuestionMarkData
            {
                public Point Location;
                public Color Color;
                public Color Highlight;
            }
        }

        #endregion Methods
    }
}
