/*
 * Runs a reading lesson on problem-and-solution text structure as a chain of states: an intro
 * video with a yes/no question, clicking the Problem and Solution labels, six signal-word boxes, a
 * read-along passage, dragging sentences into problem and solution areas, a round of three
 * alternative solutions, and an outro. Each [State] method switches on StateManager.Interaction
 * and does one step per case: it loads or places sprites, passes an animation or audio to WaitFor,
 * or moves on with GoToState. Sprites, audio and flags are kept in fields, so a later state
 * disposes or reuses what an earlier one created. Timeout and listen handlers attached for one
 * round are detached when the next round starts. The counters _boxesPressed and _smilesClicked
 * decide when the click rounds end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvoVel.SolveIt.Utilities;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs.English;
using QuaviTix.Extensions;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Media;
using ValneRex.Sprites;
#pragma warning disable 169

namespace SelvoVel.WhatsTheProblem
{
    [ProductFeature(Product.Lanvania)]
    [ActivityVisibility(ReleaseLevel.Beta, ReleaseVisibility.Visible)]

    public class WhatsTheProblem : Activity
    {
        #region Constants

        /// <summary>
        /// State ids are grouped by hundreds: 1xx intro, 2xx problem, solution and signal words,
        /// 3xx first passage, 4xx more than one solution, 500 wrap-up. They must stay distinct,
        /// because TimedOut and OnListenButton use them as switch case labels.
        /// </summary>
        protected const int IntroState = 100;                 // This is the start state for this activity.
        protected const int AboutProblemsAndSolutionsState = 101;     // Video shows definition of problems and solutions and the idea that the author of a text will present both.
        protected const int ClickProblemState = 200;                  // Problem box is presented and the user is to click on it.
        protected const int ClickSolutionState = 201;                 // Solution box is presented and the user is asked to click it.
        protected const int SignalWordsState = 202;                   // Video introduces signal words.
        protected const int PlayWordAudioState = 203;                 // In this state the user clicks on words to learn about signal words and then clicks the box they want to find out more about.
        protected const int NotAlwaysProblemsSoltuionState = 204;     // I am an author video.
        protected const int FirstPassageState = 300;                      // This state explains what is going to happen.
        protected const int FirstPassageProblemState = 301;               // Student is asked to find the problem.
        protected const int FirstPassageSolutionState = 302;              // Student is asked to find the solution.
        protected const int FirstPassageFinalState = 303;                 // Combined state where text is presented and player is asked to select solution.
        protected const int ReadThePassageState = 304;                    // This state reads the passage with highlighted text.
        /// <summary>
        /// Entered from TextDragAndDropOnSelectSentence after a sentence is clicked. It holds input
        /// off until _textDragAndDrop.Downloads has been waited on.
        /// </summary>
        protected const int WaitForDownloadAfterClick = 305;              // This states just waits for a popup window to finish downloading in the DOM.
        protected const int MoreThanOneSolutionState = 400;               // This video show's that there can be more than one solution.
        protected const int MoreThanOneSolutionClickState = 401;          // This state allows the user to click between different solutions.
        protected const int WrapUpState = 500;                            // This states congratulates the student for completing the activity.
        #endregion

        #region Members

        /// <summary>
        /// The stage size used for centering. For example, a 600-wide SmallBackground gets x = (800
        /// - 600) / 2 = 100.
        /// </summary>
        private const int ActivityWidth = 800;
        private const int ActivityHeight = 600;
        private const int DefaultFontSize = 24;
        /// <summary>
        /// PlayWordAudio leaves the signal-word round once _boxesPressed reaches this value. It
        /// matches the six CreateTextbox calls in SignalWords.
        /// </summary>
        public const int TotalNumberOfBoxes = 6;
        /// <summary>
        /// Filled once in the constructor. Passages[0] supplies the first passage's text, its
        /// caption and the isProblem/isDistractor checks used by ItemDropped.
        /// </summary>
        private readonly ProblemSolutionData _activityData;

        private readonly IAudioSyncHighlighterFactory _audioSyncHighlighterFactory;
        private readonly ISelectableTextFactory _selectableTextFactory;

        private IVideo _introAnimation;
        private IButtonSprite _yesButton;
        private IButtonSprite _noButton;
        private IAudio _selectYesOrNoAudio;
        /// <summary>
        /// Set by the Yes or No handler in Intro. It picks the spoken reply at the start of
        /// AboutProblemsAndSolutionsState: "06_Actually" after Yes, "05_Right" after No.
        /// </summary>
        private bool _selectedYes;
        private IVideo _problemIntroAnim;
        private IAudio _buttonResponseAudio;

        private IGraphic _background;
        /// <summary>
        /// Shared by the read-along highlighter on _passageText and by TextDragAndDrop.Create, so
        /// both passages highlight in the same color.
        /// </summary>
        private readonly Color HighlightColor = Colors.DarkOrange;
        private readonly FontFamily DefaultFontFamily = FontFamily.PredefinedSansSerif;
        private readonly FontFamily DefaultBoldFontFamily = FontFamily.PredefinedSansSerifBold;

        private IGraphic _smallBackground;
        private IGraphic _arrow;
        private IGraphic _largeFrown;
        private IGraphic _largeSmile;
        private IText _problemText;

        private IText _solutionText;
        /// <summary>
        /// Only the Yes button uses this point. The No button is placed to its right at the same
        /// height.
        /// </summary>
        private readonly Point YesButtonLocation = new Point(90, 500);

        private IAudio _bounce1Sfx;
        private IAudio _bounce2Sfx;

        private IAudio _aProblemIsSomethingBad;
        private IAudio _clickProblem;
        private IAudio _clickWordProblem;
        private IAudio _aSolutionIsHowSolve;
        private IAudio _clickSolution;
        private IAudio _clickWordSolution;

        /// <summary>
        /// These targets are computed twice. In ClickProblem they are relative to _smallBackground.
        /// In SignalWords they are reassigned relative to the stage for the new top-level face
        /// graphics.
        /// </summary>
        private Point _largeFrownFinalLocation;
        private Point _largeSmileFinalLocation;

        private IVideo _passageAnimation;

        // SignalWords
        private IText _problemSolutionText;
        /// <summary>
        /// The six signal-word boxes are built by CreateTextbox. The first three are red problem
        /// words and the last three are green solution words, and each plays its own narration when
        /// pressed.
        /// </summary>
        private ISprite _problemTextbox;
        private ISprite _challengeTextbox;
        private ISprite _difficultyTextbox;
        private ISprite _solutionTextbox;
        private ISprite _fixTextbox;
        private ISprite _resolveTextbox;
        private IGraphic _smallTextBackground;

        private IAudio _sometimesAnAuthor;
        private IAudio _signalWordsCanBe;
        private IAudio _clickOnTheIcons;

        private IAudio _theProblemIs;
        private IAudio _challengeAudio;
        private IAudio _difficutyAudio;
        private IAudio _solutionAudio;
        private IAudio _fixAudo;
        private IAudio _resolveAudio;
        /// <summary>
        /// Reloaded in MoreThanOneSolution with a different clip. TimedOut and OnListenButton play
        /// whichever clip the field holds at that moment.
        /// </summary>
        private IAudio _timeOutAudio;


        /// <summary>
        /// Shared by the signal-word boxes and the three smile buttons. A press handler stores its
        /// clip here before switching to PlayWordAudioState or MoreThanOneSolutionClickState, which
        /// then plays it.
        /// </summary>
        private IAudio _audioToPlayWhenClicked;
        private IAudio _anAutorMayNotAlways;

        /// <summary>
        /// Each box disables itself in its press handler, so a box adds at most one to this count.
        /// </summary>
        private int _boxesPressed;

        private Point _problemboxFinalLocation;
        private Point _challengeboxFinalLocation;
        private Point _difficultyboxFinalLocation;
        private Point _solutionboxFinalLocaiton;
        private Point _fixboxFinalLocation;
        private Point _resolveboxFinalLocation;

        private IVideo _frownAndSmileAnimtaion;

        private PassageDisplay _passageDisplayer;
        private IGraphic _textBackground;
        private IGraphic _textGraphic;
        private IRectangleSprite _passageContainer;
        private IButtonSprite _listenButton;
        private IText _passageText;
        private IText _passageCaption;
        private IAudio _letsTryIt;
        private IAudio _passageAudio;

        /// <summary>
        /// Set only by FirstPassage before its automatic read. ReadThePassage then moves on to
        /// FirstPassageProblemState and clears the flag. A read started later from the listen
        /// button ends with input re-enabled and no state change.
        /// </summary>
        private bool _shouldGoToProblemState;

        private IGraphic _areaOneBackgournd;
        private IGraphic _areaTwoBackground;

        /// <summary>
        /// These name lists are handed to TextDragAndDrop.Create for the problem and solution
        /// areas.
        /// </summary>
        private List<string> _areaOneAnimationNames;
        private List<string> _areaTwoAnimationNames;

        private IAudio _didYouFindTheProblem;
        private IAudio _selectSentenceProblem;
        private IAudio _isThatTheAnswerYouWant;
        private IAudio _isAnswerDrag;
        private IAudio _correctSfx;
        private IAudio _tryAgain1;
        private IAudio _tryAgain2;
        private IAudio _actuallyThis;
        private IAudio _selectThisAnswerDrag;
        private IAudio _incorrectSfx;

        /// <summary>
        /// Both flags are reset at the start of each drop round. A first wrong drop gives a
        /// try-again line and clears _isFirstAttempt. Any wrong drop after that sets
        /// _isBeingGivenAnswer and shows the answer.
        /// </summary>
        private bool _isBeingGivenAnswer;
        private bool _isFirstAttempt;

        private IAudio _ifReadToYou;
        private IAudio _youFound;

        /// <summary>
        /// Stays null until FirstPassageProblemState case 1. ReadThePassage and the timeout setters
        /// test for null to tell the plain passage view from the drag-and-drop view.
        /// </summary>
        private TextDragAndDrop _textDragAndDrop;

        /// <summary>
        /// The first popup after a sentence click plays the "is that the answer" question. Later
        /// popups play only the popup sound, because this flag is never cleared.
        /// </summary>
        private bool _hasHeardHelpAudio;

        private IAudio _popupOutSfx;
        private IAudio _popupInSfx;

        private IAudio _greatNowLetsLook;
        private IAudio _selectSentneceSolution;

        /// <summary>
        /// A new highlighter is created for each read in ReadThePassage and disposed once the
        /// passage audio has finished.
        /// </summary>
        private IAudioSyncHighlighter _highlighter;
        /// <summary>
        /// Built on a repeated wrong drop and played by SfxStopped after the incorrect sound stops.
        /// </summary>
        private AudioSequence _incorrectAudioSequence;

        private IGraphic _largeProblembox;
        private IGraphic _largeSolutionbox;

        private IAudio _mySisterWont;
        private IAudio _askHerAgain;
        private IAudio _setupASchedule;
        private IAudio _figureOutAWay;

        private IText _mySisterWontText;
        private IText _askHerAgainText;
        private IText _setupAScheduleText;
        private IText _figureOutAWayText;
        private IButtonSprite _smallSmile;
        private IButtonSprite _smallSmile3;
        private IButtonSprite _smallSmile2;
        private IRectangleSprite _container;
        /// <summary>
        /// Each smile disables itself when pressed, so the count climbs 1, 2, 3 and
        /// MoreThanOneSolutionClick ends the round at exactly 3.
        /// </summary>
        private int _smilesClicked;

        private IVideo _finalAnimation;
        private IAudio _letsGo;

        #endregion

        // Force the DynamicDataProvider to load the baked audio and timestamps to speed up fly throughs.
        protected ProblemSolutionData test_activityData { get { return _activityData; } }

        /// <summary>
        /// Loads the dataset for DataSet through the provider during construction, so every state
        /// can read _activityData. The two factories are kept for building the drag-and-drop text
        /// and the read-along highlighters later.
        /// </summary>
        public WhatsTheProblem(ActivityDependencies dependencies, ISelectableTextFactory selectableTextFactory, IAudioSyncHighlighterFactory audioSyncHighlighterFactory) : base(dependencies)
        {
            _activityData = new WhatsTheProblemDataProvider(DynamicDataProvider).GetDatasetData(DataSet);
            _audioSyncHighlighterFactory = audioSyncHighlighterFactory;
            _selectableTextFactory = selectableTextFactory;
        }

        protected IButtonSprite test_yesButton
        {
            get { return _yesButton; }
        }

        protected IButtonSprite test_noButton
        {
            get { return _noButton; }
        }

        /// <summary>
        /// Case 0 loads the intro video. Case 1 loads the buttons and prompt, then plays the video
        /// and waits for it. Case 2 adds a pause. Case 3 starts the yes/no prompt and wires both
        /// buttons. Either button leads to the same next state; they differ only in _selectedYes.
        /// </summary>
        [State(IntroState)]
        public void Intro()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _introAnimation = InitializeVideo("IntroAnim");

                    break;
                case 1:
                    _yesButton = InitializeButtonSprite("YesButton");
                    _noButton = InitializeButtonSprite("NoButton");
                    _selectYesOrNoAudio = InitializeAudio("04_SelectYesOrNo", AudioType.Vo);
                    // The video is positioned in the same interaction that plays it. Loading and
                    // playing are split across cases 0 and 1.
                    _introAnimation.Location = Point.Origin;
                    StateManager.WaitFor(_introAnimation.Play());

                    break;
                case 2:
                    StateManager.WaitFor(Delay(WrapUpState));
                    break;
                case 3:
                    // The buttons are placed, wired and enabled in the same interaction that
                    // starts the prompt.
                    StateManager.WaitFor(AudioManager.PlayInstruction(_selectYesOrNoAudio));

                    _yesButton.Location = YesButtonLocation;
                    // The No button sits to the right of Yes by its own width plus 10. With Yes at
                    // (90, 500) and a No button 150 wide, No lands at (250, 500).
                    _noButton.Location = new Point(_yesButton.X + _noButton.Width + 10, _yesButton.Y);

                    // Each handler records the answer and turns input off before calling
                    // GoToState, so no further press is accepted during the change.
                    _yesButton.Pressed += (sender, args) =>
                    {
                        _selectedYes = true;
                        DisableUserInput();
                        StateManager.GoToState(AboutProblemsAndSolutionsState);
                    };

                    _noButton.Pressed += (sender, args) =>
                    {
                        _selectedYes = false;
                        DisableUserInput();
                        StateManager.GoToState(AboutProblemsAndSolutionsState);
                    };

                    _yesButton.Enable();
                    _noButton.Enable();
                    EnableUserInput();

                    break;
                default:
                    // Once the last case has run, the state keeps repeating this branch and waits
                    // here until a handler calls GoToState.
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// In this state show the video that explains what a problem and a solution are.
        /// </summary>
        [State(AboutProblemsAndSolutionsState)]
        public void ATaleOfProblemsAndSolutions()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Chosen in case 0 and played in case 2, after the intro sprites have been
                    // released.
                    _buttonResponseAudio = _selectedYes ? InitializeAudio("06_Actually", AudioType.Vo) : InitializeAudio("05_Right", AudioType.Vo);

                    break;
                case 1:
                    // The intro video and yes/no buttons are disposed here; no later state reads
                    // them.
                    _introAnimation.Dispose();
                    _yesButton.Dispose();
                    _noButton.Dispose();
                    _problemIntroAnim = InitializeVideo("ProblemsIntroAnim");
                    break;
                case 2:
                    // PlayInstruction is not passed to WaitFor, so the next interaction starts the
                    // video without waiting for the reply audio to end.
                    AudioManager.PlayInstruction(_buttonResponseAudio);

                    _problemIntroAnim.Location = Point.Origin;
                    break;
                case 3:
                    StateManager.WaitFor(_problemIntroAnim.Play());
                    break;
                case 4:
                    // The video is disposed after WaitFor in case 3 has let the interaction
                    // advance, then control moves to the problem click.
                    _problemIntroAnim.Dispose();
                    StateManager.GoToState(ClickProblemState);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        protected IText test_problemText
        {
            get { return _problemText; }
        }

        protected IText test_solutionText
        {
            get { return _solutionText; }
        }

        /// <summary>
        /// This state allows the player to click on the problem box.
        /// </summary>
        [State(ClickProblemState)]
        public void ClickProblem()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Initialize Graphics
                    _background = InitializeGraphic("Background");
                    _smallBackground = InitializeGraphic("SmallBackground");
                    _arrow = InitializeGraphic("LargeArrow", _smallBackground);
                    _largeFrown = InitializeGraphic("LargeFrown", _smallBackground);
                    _largeSmile = InitializeGraphic("LargeSmile", _smallBackground);

                    _problemText = InitializeText("Problem", _smallBackground);
                    _solutionText = InitializeText("Solution", _smallBackground);
                    _problemText.FontSize = 34;
                    _solutionText.FontSize = 34;
                    _problemText.FontFamily = DefaultBoldFontFamily;
                    _solutionText.FontFamily = DefaultBoldFontFamily;

                    _aProblemIsSomethingBad = InitializeAudio("10_AProblemIsSomethingBad", AudioType.Vo);
                    _clickProblem = InitializeAudio("11_ClickProblem", AudioType.Vo);
                    _clickWordProblem = InitializeAudio("12_ClickOnTheWordProblem", AudioType.Vo);
                    _aSolutionIsHowSolve = InitializeAudio("13_ASolutionIsHowWeSolve", AudioType.Vo);
                    _clickSolution = InitializeAudio("14_ClickSolution", AudioType.Vo);
                    _clickWordSolution = InitializeAudio("15_ClickOnTheWordSolution", AudioType.Vo);

                    _bounce1Sfx = InitializeAudio("Bounce1", AudioType.Sfx);
                    _bounce2Sfx = InitializeAudio("Bounce2", AudioType.Sfx);
                    break;
                case 1:
                    _background.Location = Point.Origin;

                    // Centers the box on the stage. A 600x400 box gives (100, 100).
                    _smallBackground.Location = new Point((ActivityWidth - _smallBackground.Width) / 2, (ActivityHeight - _smallBackground.Height) / 2);
                    // The Problem label sits a quarter of the way across the free width and the
                    // Solution label three quarters. With a box 600 wide and labels 200 wide, the
                    // free width is 400, so Problem lands at x 100 and Solution at 200 + 100 =
                    // 300.
                    _problemText.Location = new Point((_smallBackground.Width - _problemText.Width) / 4, 15);
                    _solutionText.Location = new Point((_smallBackground.Width - _solutionText.Width) / 2 + (_smallBackground.Width - _solutionText.Width) / 4, 15);

                    // Each face is centered under its label and sits 15 below the box's vertical
                    // middle. These points are the targets for the bounces in the next two states.
                    _largeFrownFinalLocation = new Point((_problemText.Width / 2 + _problemText.X) - _largeFrown.Width / 2, (_smallBackground.Height - _largeFrown.Height) / 2 + 15);
                    _largeSmileFinalLocation = new Point((_solutionText.Width / 2 + _solutionText.X) - _largeSmile.Width / 2, (_smallBackground.Height - _largeSmile.Height) / 2 + 15);
                    _arrow.Location = new Point((_smallBackground.Width - _arrow.Width) / 2, (_smallBackground.Height - _arrow.Height) / 2);

                    // The labels and arrow start transparent and fade in on narration cue points.
                    _problemText.Opacity = 0;
                    _solutionText.Opacity = 0;
                    _arrow.Opacity = 0;

                    // Both faces start at y -500, above the visible box. They drop in with
                    // BounceTo once the matching label has been clicked.
                    _largeFrown.Location = new Point(_largeFrownFinalLocation.X, -500);
                    _largeSmile.Location = new Point(_largeSmileFinalLocation.X, -500);
                    break;
                case 2:
                    // The Problem label fades to full opacity at the narration's cue point, not at
                    // the start of the clip.
                    _aProblemIsSomethingBad.CuePointReached += (sender, args) =>
                    {
                        _problemText.FadeTo(1000, 1);
                    };
                    StateManager.WaitFor(AudioManager.PlayInstruction(_aProblemIsSomethingBad));
                    break;
                case 3:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_clickProblem));
                    EnableUserInput();
                    // The label is enabled and its handler attached in the same interaction as the
                    // prompt. ClickSolutionState disables the label again first thing.
                    _problemText.Enable();
                    _problemText.Pressed += (sender, args) =>
                    {
                        StateManager.GoToState(ClickSolutionState);
                    };
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// In this state the player must click the solution box to proceed.
        /// </summary>
        [State(ClickSolutionState)]
        public void ClickProbState()
        {
            switch (StateManager.Interaction)
            {
                // The bounce sound and the frown bounce are both passed to WaitFor, so case 1
                // starts only after both finish.
                case 0:
                    _problemText.Disable();
                    DisableUserInput();
                    StateManager.WaitFor(AudioManager.PlaySfx(_bounce1Sfx, 0.5f));

                    StateManager.WaitFor(_largeFrown.BounceTo(_largeFrownFinalLocation, 2000));
                    break;
                case 1:
                    // The Solution label fades in at the first clip's cue. The arrow fade and the
                    // two-clip sequence are both waited on before input opens.
                    _aSolutionIsHowSolve.CuePointReached += (sender, args) =>
                    {
                        _solutionText.FadeTo(1000, 1);
                    };
                    StateManager.WaitFor(_arrow.FadeTo(1000, 1));
                    var audioSequence = new AudioSequence(_aSolutionIsHowSolve, _clickSolution);
                    StateManager.WaitFor(AudioManager.PlayInstruction(audioSequence));
                    break;
                case 2:
                    EnableUserInput();
                    // Pressing the Solution label moves to SignalWordsState, which disables the
                    // label before anything else.
                    _solutionText.Enable();
                    _solutionText.Pressed += (sender, args) =>
                    {
                        StateManager.GoToState(SignalWordsState);
                    };
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        
        protected ISprite test_problemTextbox
        {
            get { return _problemTextbox; }
        }

        protected ISprite test_challengeTextbox
        {
            get { return _challengeTextbox; }
        }

        protected ISprite test_difficultyTextbox
        {
            get { return _difficultyTextbox; }
        }

        protected ISprite test_solutionTextbox
        {
            get { return _solutionTextbox; }
        }

        protected ISprite test_fixTextbox
        {
            get { return _fixTextbox; }
        }

        protected ISprite test_resolveTextbox
        {
            get { return _resolveTextbox; }
        }

        /// <summary>
        /// In this state the file introduces the signal words.
        /// </summary>
        [State(SignalWordsState)]
        public void SignalWords()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _solutionText.Disable();
                    DisableUserInput();
                    // Same bounce pattern as the frown: the sound and the smile's BounceTo are
                    // both waited on.
                    StateManager.WaitFor(AudioManager.PlaySfx(_bounce2Sfx, 0.5f));

                    StateManager.WaitFor(_largeSmile.BounceTo(_largeSmileFinalLocation, 2000));

                    break;
                case 1:
                    // The paragraph video is loaded here and played in case 2, with a one-second
                    // pause in between.
                    _passageAnimation = InitializeVideo("ParagraphAnim");

                    StateManager.WaitFor(Delay(1000));

                    break;
                case 2:
                    // The first-round sprites are released and the background is hidden while the
                    // video plays. It is shown again in case 3.
                    _background.Visible = false;
                    _arrow.Dispose();
                    _problemText.Dispose();
                    _solutionText.Dispose();
                    _smallBackground.Dispose();

                    _sometimesAnAuthor = InitializeAudio("19_SometimesAuthorUsesSignal", AudioType.Vo);
                    _signalWordsCanBe = InitializeAudio("20_SignalWordsCanBeHints", AudioType.Vo);
                    _clickOnTheIcons = InitializeAudio("21_ClickOnTheIcons", AudioType.Vo);

                    _theProblemIs = InitializeAudio("22_TheProblemIs", AudioType.Vo);
                    _challengeAudio = InitializeAudio("23_Challenge", AudioType.Vo);
                    _difficutyAudio = InitializeAudio("24_Difficulty", AudioType.Vo);
                    _solutionAudio = InitializeAudio("25_OneSolutionIs", AudioType.Vo);
                    _fixAudo = InitializeAudio("26_Fix", AudioType.Vo);
                    _resolveAudio = InitializeAudio("27_Resolve", AudioType.Vo);
                    _timeOutAudio = InitializeAudio("28_ClickOnTheIcons", AudioType.Vo);
                    _anAutorMayNotAlways = InitializeAudio("29_AnAuthorMayNot", AudioType.Vo);

                    // The face fields are reassigned to new graphics created without a parent,
                    // replacing the children of the disposed _smallBackground.
                    _largeFrown = InitializeGraphic("LargeFrown");
                    _largeSmile = InitializeGraphic("LargeSmile");

                    _smallTextBackground = InitializeGraphic("SmallProblemBox");

                    _problemSolutionText = InitializeText("Problem and Solution \n signal words and phrases", _smallTextBackground);
                    _problemSolutionText.FontFamily = DefaultFontFamily;
                    _problemSolutionText.FontSize = DefaultFontSize;

                    // Red boxes (isGreen false) hold problem words and green boxes hold solution
                    // words. Each box is paired with the clip it plays when pressed.
                    _problemTextbox = CreateTextbox("the problem is...\u000B", false, _theProblemIs);
                    _challengeTextbox = CreateTextbox("challenge", false, _challengeAudio);
                    _difficultyTextbox = CreateTextbox("difficulty", false, _difficutyAudio);
                    _solutionTextbox = CreateTextbox("one solution is...", true, _solutionAudio);
                    _fixTextbox = CreateTextbox("fix", true, _fixAudo);
                    _resolveTextbox = CreateTextbox("resolve", true, _resolveAudio);

                    // The frown sits at x 2, three quarters down the free height. The smile's x is
                    // two thirds of the free width, computed from the frown's width. With a
                    // 200x200 frown: y = (600 - 200) * 3 / 4 = 300 and x = (800 - 200) * 2 / 3 =
                    // 400. The multiplication happens before the integer division.
                    _largeFrownFinalLocation = new Point(2, (ActivityHeight - _largeFrown.Height) * 3/4);
                    _largeSmileFinalLocation = new Point((ActivityWidth - _largeFrown.Width) * 2/3, _largeFrownFinalLocation.Y);

                    // Each column of three boxes starts 20 left of the face's right edge and 20
                    // above it. The middle box is indented by 20, and each box sits 20 below the
                    // one above. A frown at (2, 300) with width 200 puts the first box at (182,
                    // 280).
                    _problemboxFinalLocation = new Point(_largeFrown.Width + _largeFrownFinalLocation.X - 20, _largeFrownFinalLocation.Y - 20);
                    _challengeboxFinalLocation = new Point(_problemboxFinalLocation.X + 20, _problemboxFinalLocation.Y + _problemTextbox.Height + 20);
                    _difficultyboxFinalLocation = new Point(_problemboxFinalLocation.X, _challengeboxFinalLocation.Y + _challengeTextbox.Height + 20);
                    _solutionboxFinalLocaiton = new Point(_largeSmile.Width + _largeSmileFinalLocation.X - 20, _largeSmileFinalLocation.Y - 20);
                    _fixboxFinalLocation = new Point(_solutionboxFinalLocaiton.X + 20, _solutionboxFinalLocaiton.Y + _solutionTextbox.Height + 20);
                    _resolveboxFinalLocation = new Point(_solutionboxFinalLocaiton.X, _fixboxFinalLocation.Y + _fixTextbox.Height + 20);

                    // The boxes already exist at their off-screen start points (red at y 1500,
                    // green at y -500) while this video plays.
                    _passageAnimation.Location = Point.Origin;
                    StateManager.WaitFor(_passageAnimation.Play());

                    break;
                case 3:
                    _passageAnimation.Dispose();

                    _background.Visible = true;

                    _smallTextBackground.Location = new Point((ActivityWidth - _smallTextBackground.Width) / 2, (ActivityHeight - _smallTextBackground.Height) * 1/8);

                    _problemSolutionText.CenterOnParent();

                    StateManager.WaitFor(AudioManager.PlayInstruction(_sometimesAnAuthor));

                    break;
                case 4:

                    // All eight slides and the narration start in this one interaction, and each
                    // is passed to WaitFor before the click prompt in case 5.
                    const float animationTime = 2000;
                    StateManager.WaitFor(AudioManager.PlayInstruction(_signalWordsCanBe));
                    StateManager.WaitFor(_largeFrown.SlideTo(_largeFrownFinalLocation, animationTime));
                    StateManager.WaitFor(_largeSmile.SlideTo(_largeSmileFinalLocation, animationTime));

                    StateManager.WaitFor(_problemTextbox.SlideTo(_problemboxFinalLocation, animationTime));
                    StateManager.WaitFor(_challengeTextbox.SlideTo(_challengeboxFinalLocation, animationTime));
                    StateManager.WaitFor(_difficultyTextbox.SlideTo(_difficultyboxFinalLocation, animationTime));

                    StateManager.WaitFor(_solutionTextbox.SlideTo(_solutionboxFinalLocaiton, animationTime));
                    StateManager.WaitFor(_fixTextbox.SlideTo(_fixboxFinalLocation, animationTime));
                    StateManager.WaitFor(_resolveTextbox.SlideTo(_resolveboxFinalLocation, animationTime));

                    break;
                case 5:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_clickOnTheIcons));
                    break;
                case 6:
                    // The boxes were enabled in CreateTextbox, so once input is on, a press goes
                    // straight to that box's handler. The state then repeats idly.
                    EnableUserInput();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Reached from a box's press handler. The stored clip plays with input off, and the round
        /// then continues or ends depending on how many boxes have been pressed.
        /// </summary>
        [State(PlayWordAudioState)]
        public void PlayWordAudio()
        {   
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    StateManager.WaitFor(AudioManager.Play(_audioToPlayWhenClicked));
                    break;
                case 1:
                    // After the fifth press _boxesPressed is 5, which is less than 6, so input is
                    // re-enabled. The sixth press makes it 6 and leads on to the author video.
                    if (_boxesPressed >= TotalNumberOfBoxes)
                    {
                        StateManager.GoToState(NotAlwaysProblemsSoltuionState);
                    }
                    else
                    {
                        EnableUserInput();
                    }
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Builds a red or green box graphic with a centered text child and parks it off-screen for
        /// SignalWords to slide in. With isTextVisible left at its default of true, the word stays
        /// hidden until the box is pressed.
        /// </summary>
        private ISprite CreateTextbox(string text, bool isGreen, IAudio audioToPlayWhenClicked, bool isTextVisible = true)
        {
            var box = isGreen ? InitializeGraphic("GreenBox") : InitializeGraphic("RedBox");
            box.Location = isGreen ? new Point(300, -500) : new Point(300, 1500);

            var textForBox = InitializeText(text, box);
            textForBox.FontFamily = DefaultFontFamily;
            textForBox.FontSize = 18;
            textForBox.Vars.Add("childName", "TextForBox");
            // Centers the word inside its box. A 200x60 box with 120x20 text gives (40, 20).
            textForBox.Location = new Point((box.Width - textForBox.Width) / 2, (box.Height - textForBox.Height) / 2);
            if(isTextVisible) textForBox.Visible = false;

            box.Enable();
            // The handler disables the box so it counts only once, reveals its word, stores its
            // clip for PlayWordAudio and switches state.
            box.Pressed += (sender, args) =>
            {
                box.Disable();

                ++_boxesPressed;

                textForBox.Visible = true;
                _audioToPlayWhenClicked = audioToPlayWhenClicked;
                StateManager.GoToState(PlayWordAudioState);
            };
            return box;
        }

        [State(NotAlwaysProblemsSoltuionState)]
        public void NotAlwaysProblemsSoltuions()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Input goes off as soon as the sixth box's clip has finished, followed by a
                    // one-second pause.
                    DisableUserInput();
                    StateManager.WaitFor(Delay(1000));

                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_anAutorMayNotAlways));
                    // The video loads while the author narration plays. It is placed and played in
                    // case 2, after all signal-word sprites have been disposed.
                    _frownAndSmileAnimtaion = InitializeVideo("FrownAndSmileAnim");
                    break;
                case 2:
                    _smallTextBackground.Dispose();
                    _largeFrown.Dispose();
                    _largeSmile.Dispose();
                    _problemTextbox.Dispose();
                    _challengeTextbox.Dispose();
                    _difficultyTextbox.Dispose();
                    _solutionTextbox.Dispose();
                    _fixTextbox.Dispose();
                    _resolveTextbox.Dispose();

                    _frownAndSmileAnimtaion.Location = Point.Origin;
                    StateManager.WaitFor(_frownAndSmileAnimtaion.Play());
                    break;
                case 3:
                    // Once the video has been waited on, it is disposed and the first passage
                    // begins.
                    _frownAndSmileAnimtaion.Dispose();
                    StateManager.GoToState(FirstPassageState);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        protected IGraphic test_textBackground
        {
            get { return _textBackground; }
        }

        protected IButtonSprite test_listenButton
        {
            get { return _listenButton; }
        }

        [State(FirstPassageState)]
        public void FirstPassage()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Assets for the passage view. The listen button's handler only starts a read,
                    // which ends without moving on because _shouldGoToProblemState is false for
                    // it.
                    _textBackground = InitializeGraphic("LargeTextBackground");
                    _textGraphic = InitializeGraphic("Passage1Image");
                    _passageContainer = InitializeRectangleSprite();
                    _listenButton = InitializeButtonSprite("ListenButton", "ListenButtonHi", "ListenButtonDown");
                    _letsTryIt = InitializeAudio("34_LetsTryItReadAlong", AudioType.Vo);
                    _passageAudio = InitializeAudio("35_LincolnPassageFullText", AudioType.Vo);

                    _listenButton.Pressed += (sender, args) =>
                    {
                        StateManager.GoToState(ReadThePassageState);
                    };
                    _listenButton.Enable();

                    // The passage text and caption both come from the dataset's first passage.
                    _passageText = InitializeText(_activityData.Passages[0].FullText);
                    _passageCaption = InitializeText(_activityData.Passages[0].ImageCaption);
                    break;
                case 1:
                    // PassageDisplay takes the shared background, text background, image, listen
                    // button, container, a null argument, the text and the caption. Layout
                    // positions them before the first read.
                    _passageDisplayer = new PassageDisplay(_background, _textBackground, _textGraphic, _listenButton, _passageContainer, null, _passageText, _passageCaption);
                    _passageDisplayer.Layout();

                    // The listen button is hidden for the introductory read.
                    // FirstPassageProblemState case 1 shows it again.
                    _listenButton.Visible = false;
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_letsTryIt));
                    break;
                case 3:
                    // The flag must be set before GoToState so that ReadThePassage's last case
                    // continues into problem practice.
                    _shouldGoToProblemState = true;
                    StateManager.GoToState(ReadThePassageState);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        protected IGraphic test_areaOneBackground
        {
            get { return _areaOneBackgournd; }
        }

        protected IGraphic test_areaTwoBackground
        {
            get { return _areaTwoBackground; }
        }

        protected bool test_isBeingGivenAnswer
        {
            get { return _isBeingGivenAnswer; }
        }

        #region FirstPassagePractice

        /// <summary>
        /// Replaces the passage view with the drag-and-drop exercise and asks for the problem
        /// sentence. Case 3 attaches the selection, popup, drop and timeout handlers that stay live
        /// until FirstPassageSolutionState swaps the timeout and listen handlers.
        /// </summary>
        [State(FirstPassageProblemState)]
        public void FirstPassagePractice()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The plain passage view is released here; the passage is shown again through
                    // TextDragAndDrop.
                    _passageDisplayer.Dispose();
                    _isFirstAttempt = true;
                    _isBeingGivenAnswer = false;
                    _textBackground = InitializeGraphic("SmallTextBackground");
                    _arrow = InitializeGraphic("Arrow");

                    _areaOneBackgournd = InitializeGraphic("ProblemBox");
                    // Each drop area gets a highlight sprite. FirstPassageFinal later moves the
                    // areas' children onto these sprites before highlighting them.
                    _areaOneBackgournd.HighlightSprite = InitializeGraphic("ProblemBoxHi");
                    _areaTwoBackground = InitializeGraphic("SolutionBox");
                    _areaTwoBackground.HighlightSprite = InitializeGraphic("SolutionBoxHi");

                    _areaOneAnimationNames = new List<string> { "Frown1", "Frown2", "Frown3", "Frown4", "Frown6" ,"Frown7" };
                    _areaTwoAnimationNames = new List<string> { "Smile1", "Smile2", "Smile3", "Smile4", "Smile5", "Smile6", "Smile7" };

                    _didYouFindTheProblem = InitializeAudio("36_DidYouFindTheProblem", AudioType.Vo);
                    _selectSentenceProblem = InitializeAudio("37_SelectSentenceStatesProblem", AudioType.Vo);
                    _isThatTheAnswerYouWant = InitializeAudio("38_IsAnswerIfSoIfNot", AudioType.Vo);
                    _isAnswerDrag = InitializeAudio("39_IfAnswerDragToBox", AudioType.Vo);
                    _correctSfx = InitializeAudio("CorrectSfx", AudioType.Vo);
                    _tryAgain1 = InitializeAudio("40_TryAgainLookForSomethingProblem", AudioType.Vo);
                    _tryAgain2 = InitializeAudio("41_TryAgainLookForSentenceProblem", AudioType.Vo);
                    _actuallyThis = InitializeAudio("42_ActuallyThisIsProblem", AudioType.Vo);
                    _selectThisAnswerDrag = InitializeAudio("43_SelectThisAnswerAndDrag", AudioType.Vo);
                    _incorrectSfx = InitializeAudio("IncorrectSfx", AudioType.Vo);
                    _ifReadToYou = InitializeAudio("86_IfReadClickHere", AudioType.Vo);

                    _popupOutSfx = InitializeAudio("PopupOut", AudioType.Sfx);
                    _popupInSfx = InitializeAudio("PopupIn", AudioType.Sfx);

                    // The listen button flashes from the clip's cue point until the clip stops.
                    // DownloadAfterClick also stops the flashing on later popups.
                    _ifReadToYou.CuePointReached += (sender, args) =>
                    {
                        HighlightableHelperMethods.StartFlashing(_listenButton);
                    };

                    _ifReadToYou.Stopped += (sender, args) =>
                    {
                       HighlightableHelperMethods.StopFlashing(_listenButton); 
                    };

                    break;
                case 1:
                    // The drag-and-drop exercise is built from the activity's managers and
                    // factories. Create receives both areas, the arrow, the listen button, the
                    // popup and exit asset names, both animation lists, the first passage, the
                    // highlight color and the font.
                    _textDragAndDrop = new TextDragAndDrop(StateManager, AudioManager, LoggingManager, _selectableTextFactory, Factory, RandomFactory, MediaSet);
                    _listenButton.Visible = true;
                    _textDragAndDrop.Create(_textBackground, _areaOneBackgournd, _areaTwoBackground, _arrow, _listenButton, "Popup", "ExitButton", _areaOneAnimationNames, _areaTwoAnimationNames, _activityData.Passages[0], HighlightColor, DefaultFontFamily);                  
                    break;
                case 2:
                    var audioSequence = new AudioSequence(_didYouFindTheProblem, _selectSentenceProblem);

                    StateManager.WaitFor(AudioManager.Play(audioSequence));
                    break;
                case 3:
                    // Selection, popup and area-one drop handlers are attached once here. Only
                    // area one is enabled as a drop target in this round.
                    _textDragAndDrop.SelectSentence += TextDragAndDropOnSelectSentence;
                    _textDragAndDrop.PopupRemoved += TextDragAndDropOnPopupRemoved;
                    _textDragAndDrop.DropOnAreaOne += DropAreaOne;
                    _textDragAndDrop.EnableDropAreaOne();
                    _textDragAndDrop.EnableClickOnText();
                    // The timeout and nav-bar listen handlers go through SetProblemTimeout first,
                    // so the repeated instruction matches where the learner is.
                    TimeOutManager.TimedOut += ProblemTimeout;
                    NavBar.ListenButtonPressed += ProblemStateListenButtonPressed;
                    EnableUserInput();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(WaitForDownloadAfterClick)]
        public void DownloadAfterClick()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The next interaction waits for the popup's Downloads. The first popup gets
                    // the "is that the answer" question and sets _hasHeardHelpAudio. Later popups
                    // get only the popup sound and stop any listen-button flashing.
                    StateManager.WaitFor(_textDragAndDrop.Downloads);
                    if (!_hasHeardHelpAudio)
                    {
                        var audioSequence = new AudioSequence(_popupInSfx, _isThatTheAnswerYouWant);
                        AudioManager.Play(audioSequence);
                        _hasHeardHelpAudio = true;
                    }
                    else
                    {
                        if(_listenButton != null) HighlightableHelperMethods.StopFlashing(_listenButton);
                        AudioManager.Play(_popupInSfx);
                    }
                    break;
                case 1:
                    EnableUserInput();
                    // Input comes back only after the popup wait has finished.
                    _textDragAndDrop.Downloads = null;
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Sets the instruction before the override runs. OnListenButton has no case for the
        /// passage states, so the instruction chosen here is still in place when
        /// base.OnListenButton runs.
        /// </summary>
        private void ProblemStateListenButtonPressed(object sender, EventArgs e)
        {
            SetProblemTimeout();
            OnListenButton();
        }

        /// <summary>
        /// Same ordering as the listen handler: the round-specific instruction is set first, then
        /// TimedOut gets the timeout count.
        /// </summary>
        private void ProblemTimeout(object sender, Interface.Manager.TimedOutEventArgs timedOutEventArgs)
        {
            SetProblemTimeout();

            TimedOut(timedOutEventArgs.Times);
        }

        /// <summary>
        /// Picks what to repeat by progress. While the answer is being given, it repeats "select
        /// this answer and drag". Once a sentence is selected, it repeats the drag prompt.
        /// Otherwise it repeats the select-sentence prompt followed by the listen-button hint.
        /// Nothing is set while _textDragAndDrop is null.
        /// </summary>
        private void SetProblemTimeout()
        {
            if (_textDragAndDrop != null)
            {
                if (_isBeingGivenAnswer)
                {
                    AudioManager.SetLastInstruction(_selectThisAnswerDrag);
                }
                else if (_textDragAndDrop.HasSelectedSentence)
                {
                    AudioManager.SetLastInstruction(_isAnswerDrag);
                }
                else
                {
                    var audioSequence = new AudioSequence(_selectSentenceProblem, _ifReadToYou);
                    AudioManager.SetLastInstruction(audioSequence);
                }
            }
        }

        /// <summary>
        /// Selecting a sentence turns input off. WaitForDownloadAfterClick turns it back on after
        /// the popup has been waited on.
        /// </summary>
        private void TextDragAndDropOnSelectSentence(object sender, SentenceSelectedArgs args)
        {
            DisableUserInput();
            StateManager.GoToState(WaitForDownloadAfterClick);
        }

        private void TextDragAndDropOnPopupRemoved(object sender, PopupRemovedArgs args)
        {
            AudioManager.Play(_popupOutSfx);
        }
        private void DropAreaOne(ITextDragAndDrop sender, DropOnAreaArgs args)
        {
            ItemDropped(args.TextDropped, true);
        }

        /// <summary>
        /// Judges a drop. A problem-area drop is correct when the passage marks the text as the
        /// problem. A solution-area drop is correct when the text is neither the problem nor a
        /// distractor. For example, a distractor dropped on either area falls to the wrong branch.
        /// A correct drop plays the correct sound, places the popup and queues the next state for
        /// when the animation ends.
        /// </summary>
        private void ItemDropped(string textDropped, bool isProblem)
        {
            DisableUserInput();
            
            var passage = _activityData.Passages[0];

            if (isProblem && passage.isProblem(textDropped))
            {
                _textDragAndDrop.GoToStateWhenAnimationFinished(FirstPassageSolutionState);
                AudioManager.PlayInstruction(_correctSfx);
                _textDragAndDrop.PopupPlaced();
            }
            else if (!isProblem && !passage.isProblem(textDropped) && !passage.isDistractor(textDropped))
            {
                AudioManager.PlayInstruction(_correctSfx);
                _textDragAndDrop.GoToStateWhenAnimationFinished(FirstPassageFinalState);
                _textDragAndDrop.PopupPlaced();
            }
            else 
            {
                // On the first wrong drop, a distractor gets _tryAgain2 and any other text gets
                // _tryAgain1. AudioStopped then removes the popup once the sequence stops.
                if (_isFirstAttempt)
                {
                    if (passage.isDistractor(textDropped))
                    {
                        var audioSequence = new AudioSequence(_incorrectSfx, _tryAgain2);
                        AudioManager.PlayInstruction(audioSequence);
                    }
                    else
                    {
                        var audioSequence = new AudioSequence(_incorrectSfx, _tryAgain1);
                        AudioManager.PlayInstruction(audioSequence);
                    }
                    AudioManager.AudioSequenceStopped += AudioStopped;
                    _isFirstAttempt = false;
                }
                else
                {
                    // On any later wrong drop, the listen button is disabled and only the
                    // incorrect sound plays. SfxStopped, subscribed just before it, then shows the
                    // answer and plays _incorrectAudioSequence.
                    _isBeingGivenAnswer = true;
                    _listenButton.Disable();
                    _incorrectAudioSequence = new AudioSequence(_actuallyThis, _selectThisAnswerDrag);
                    AudioManager.AudioSequenceStopped += SfxStopped;
                    AudioManager.PlayInstruction(_incorrectSfx);
                }
            }
        }

        /// <summary>
        /// Unsubscribes itself so it runs once per answer-giving drop. The correct answer is shown
        /// before the explanatory sequence starts.
        /// </summary>
        private void SfxStopped(object sender, AudioSequenceEventArgs e)
        {
            EnableUserInput();
            AudioManager.AudioSequenceStopped -= SfxStopped;
            _textDragAndDrop.ShowCorrectAnswer();
            AudioManager.PlayInstruction(_incorrectAudioSequence);
        }

        /// <summary>
        /// Removes the popup so the learner can pick another sentence, then detaches itself.
        /// </summary>
        private void AudioStopped(object sender, AudioSequenceEventArgs e)
        {
            EnableUserInput();
            _textDragAndDrop.RemovePopup();
            AudioManager.AudioSequenceStopped -= AudioStopped;
        }

        #endregion

        #region FirstPassageSolution

        /// <summary>
        /// Starts the solution round on the same drag-and-drop exercise. It swaps the round's audio
        /// and handlers, resets the attempt flags, enables area two and plays the intro, then
        /// attaches the area-two drop handler.
        /// </summary>
        [State(FirstPassageSolutionState)]
        public void FirstPassageSolution()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();

                    // These fields are overwritten with solution-round clips, so the shared
                    // ItemDropped and the solution timeout setter speak solution lines. _tryAgain2
                    // is set to _tryAgain1, so distractor and other wrong drops hear the same
                    // line.
                    _greatNowLetsLook = InitializeAudio("45_GreatNowLetsLookSolution", AudioType.Vo);
                    _selectSentneceSolution = InitializeAudio("46_SelectSentenceClearlyStatesSolution", AudioType.Vo);
                    _selectThisAnswerDrag = InitializeAudio("51_SelectThisAnswerAndDrag", AudioType.Vo);
                    _tryAgain1 = InitializeAudio("49_TryAgainLookForSolution", AudioType.Vo);
                    _tryAgain2 = _tryAgain1;
                    _actuallyThis = InitializeAudio("50_ActuallyThisIsSolution", AudioType.Vo);
                    _youFound = InitializeAudio("84_YouFound", AudioType.Vo);

                    // The problem-round handlers are detached before the solution ones are
                    // attached, so a timeout or listen press runs one setter.
                    NavBar.ListenButtonPressed -= ProblemStateListenButtonPressed;
                    TimeOutManager.TimedOut -= ProblemTimeout;

                    TimeOutManager.TimedOut += SolutionTimeout;
                    NavBar.ListenButtonPressed += SoluitonStateListenButtonPressed;

                    // Re-enabled because a repeated wrong drop in the problem round disables the
                    // listen button.
                    _listenButton.Enable();
                    _isFirstAttempt = true;
                    _isBeingGivenAnswer = false;

                    _textDragAndDrop.EnableDropAreaTwo();

                    var audioSequence = InitializeAudioSequence(_greatNowLetsLook, _selectSentneceSolution);
                    StateManager.WaitFor(AudioManager.PlayInstruction(audioSequence));
                    break;
                case 1:
                    // Area two is enabled in case 0, but its drop handler is attached only after
                    // the intro audio has been waited on.
                    _textDragAndDrop.DropOnAreaTwo += DropOnAreaTwo;
                    EnableUserInput();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        private void SolutionTimeout(object sender, Interface.Manager.TimedOutEventArgs e)
        {
            SetSolutionTimeout();
            TimedOut(e.Times);
        }

        private void SoluitonStateListenButtonPressed(object sender, EventArgs e)
        {
            SetSolutionTimeout();
            OnListenButton();
        }

        /// <summary>
        /// Mirrors SetProblemTimeout, with the solution select-sentence prompt in the no-selection
        /// case.
        /// </summary>
        private void SetSolutionTimeout()
        {
            if (_textDragAndDrop != null)
            {
                if (_isBeingGivenAnswer)
                {
                    AudioManager.SetLastInstruction(_selectThisAnswerDrag);
                }
                else if (_textDragAndDrop.HasSelectedSentence)
                {
                    AudioManager.SetLastInstruction(_isAnswerDrag);
                }
                else
                {
                    var audioSequence = new AudioSequence(_selectSentneceSolution, _ifReadToYou);
                    AudioManager.SetLastInstruction(audioSequence);
                }
            }
        }

        private void DropOnAreaTwo(ITextDragAndDrop sender, DropOnAreaArgs args)
        {
            ItemDropped(args.TextDropped, false);
        }

        #endregion

        #region FirstPassageFinal

        [State(FirstPassageFinalState)]
        public void FirstPassageFinal()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // A local counter captured by the cue handler. The first cue highlights the
                    // problem area and the second highlights the solution area; any later cue
                    // matches no case.
                    var cuesReached = 0;
                    _youFound.CuePointReached += (sender, args) =>
                    {
                        switch (cuesReached)
                        {
                            case 0:
                                // Each area's children are moved onto its highlight sprite before
                                // highlighting. The loop walks a copy because reparenting changes
                                // the collection being walked.
                                foreach (var child in _areaOneBackgournd.Children.ToList())
                                {
                                    child.ChangeParentTo(_areaOneBackgournd.HighlightSprite, false);
                                }
                                HighlightableHelperMethods.Highlight(_areaOneBackgournd);
                                cuesReached++;
                                break;
                            case 1:
                                cuesReached++;
                                foreach (var child in _areaTwoBackground.Children.ToList())
                                {
                                    child.ChangeParentTo(_areaTwoBackground.HighlightSprite, false);
                                }
                                HighlightableHelperMethods.Highlight(_areaTwoBackground);
                                break;
                        }
                    };
                    StateManager.WaitFor(AudioManager.PlayInstruction(_youFound));
                    break;
                case 1:
                    // Reached once the "you found" clip has been waited on in case 0.
                    StateManager.GoToState(MoreThanOneSolutionState);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        protected TextDragAndDrop test_textDragAndDrop
        {
            get { return _textDragAndDrop; }
        }
        #endregion

        /// <summary>
        /// Plays the passage audio with synced highlighting. It is entered automatically from
        /// FirstPassage and whenever the listen button is pressed.
        /// </summary>
        [State(ReadThePassageState)]
        public void ReadThePassage()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    break;
                case 1:
                    // Before the drag-and-drop exists, _passageText is highlighted in
                    // HighlightColor. After that, the drag-and-drop's own passage text is
                    // highlighted instead.
                    if (_textDragAndDrop == null)
                    {
                        _highlighter = _audioSyncHighlighterFactory.Create(_passageAudio, _passageText, true);
                        _passageText.SetHighlightColor(HighlightColor);
                    }
                    else
                    {
                        _highlighter = _audioSyncHighlighterFactory.Create(_passageAudio, _textDragAndDrop.Passage, true);
                    }
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.Play(_passageAudio));
                    break;
                case 3:
                    // The highlighter is released once the audio has been waited on, and clicking
                    // on the text is turned back on when the drag-and-drop exists.
                    _highlighter.SafeDispose();
                    EnableUserInput();
                    if(_textDragAndDrop != null) _textDragAndDrop.EnableClickOnText();
                    break;
                case 4:
                    // Only the introductory read leaves this state. Other reads stay here with
                    // input enabled until a handler changes the state.
                    if (_shouldGoToProblemState)
                    {
                        StateManager.GoToState(FirstPassageProblemState);
                        _shouldGoToProblemState = false;
                    }
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        protected IButtonSprite test_smallSmile
        {
            get { return _smallSmile; }
        }

        protected IButtonSprite test_smallSmile2
        {
            get { return _smallSmile2; }
        }

        protected IButtonSprite test_smallSmile3
        {
            get { return _smallSmile3; }
        }

        [State(MoreThanOneSolutionState)]
        public void MoreThanOneSolution()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The practice round's highlight sprites and drag-and-drop are released, and
                    // the solution-round timeout and listen handlers are detached.
                    _areaOneBackgournd.HighlightSprite.Dispose();
                    _areaTwoBackground.HighlightSprite.Dispose();
                    _textDragAndDrop.Dispose();
                    TimeOutManager.TimedOut -= SolutionTimeout;
                    NavBar.ListenButtonPressed -= SoluitonStateListenButtonPressed;

                    _largeProblembox = InitializeGraphic("LargeProblemBox");
                    _largeProblembox.HighlightSprite = InitializeGraphic("LargeProblemBoxHi");
                    _largeSolutionbox = InitializeGraphic("LargeSolutionBox");

                    // A text column inside the solution box, 235 wide, whose height is the box
                    // height minus the 68.8 top offset minus 18. A 400-high box gives 313.2.
                    _container = InitializeRectangleSprite(new Rect(0d, 0d, 235d, _largeSolutionbox.Height - 68.8 - 18), _largeSolutionbox);
                    _smallSmile = InitializeButtonSprite("TinySmile", null, "TinySmileDown");
                    _smallSmile2 = InitializeButtonSprite("TinySmile", null, "TinySmileDown");
                    _smallSmile3 = InitializeButtonSprite("TinySmile", null, "TinySmileDown");

                    // The smiles become children of the solution box, so their locations in case 1
                    // are relative to it.
                    _smallSmile.ChangeParentTo(_largeSolutionbox, false);
                    _smallSmile2.ChangeParentTo(_largeSolutionbox, false);
                    _smallSmile3.ChangeParentTo(_largeSolutionbox, false);

                    _arrow = InitializeGraphic("Arrow");

                    _sometimesAnAuthor = InitializeAudio("72_SometimesAnAuthor", AudioType.Vo);
                    _clickOnTheIcons = InitializeAudio("73_ClickTheIconsToSee", AudioType.Vo);
                    _mySisterWont = InitializeAudio("74_MySisterWont", AudioType.Vo);
                    _askHerAgain = InitializeAudio("75_AskHerAgain", AudioType.Vo);
                    _setupASchedule = InitializeAudio("76_SetUpASchedule", AudioType.Vo);
                    _figureOutAWay = InitializeAudio("77_FigureOutAWay", AudioType.Vo);
                    _timeOutAudio = InitializeAudio("78_ClickOnTheSolution", AudioType.Vo);

                    _mySisterWontText = InitializeText("My sister won't let me use the video game system.", _largeProblembox);
                    _mySisterWontText.FontSize = 30;
                    _askHerAgainText = InitializeText("Ask her again, nicely.", _container);
                    _setupAScheduleText = InitializeText("Set up a schedule and take turns.", _container);
                    _figureOutAWayText = InitializeText("Figure out a way to play together.", _container);
                    break;
                case 1:
                    const double offset = 68.8;
                    const int padding = 20;
                    const int spacing = 10;
                    const int edgeMargin = 40;

                    // Both boxes keep a 40-pixel margin from the stage edges and share one y. A
                    // 300x300 problem box gets (40, 150), and a 300-wide solution box gets x = 800
                    // - 40 - 300 = 460.
                    _largeProblembox.Location = new Point(edgeMargin, (ActivityHeight - _largeProblembox.Height) / 2);
                    _largeSolutionbox.Location = new Point(ActivityWidth-edgeMargin-_largeSolutionbox.Width, _largeProblembox.Y);
                    _arrow.Location = new Point((ActivityWidth - _arrow.Width) / 2, (ActivityHeight - _arrow.Height) / 2);

                    // The smiles stack at x 20 from y 68.8, 10 apart, and the container starts one
                    // smile width plus 10 in. With 40-pixel smiles, they sit at y 68.8, 118.8 and
                    // 168.8, and the container is at x 50.
                    _smallSmile.Location = new Point(padding, offset);
                    _smallSmile2.Location = new Point(padding, _smallSmile.Y + _smallSmile.Height + spacing);
                    _smallSmile3.Location = new Point(padding, _smallSmile2.Y + _smallSmile2.Height + spacing);
                    _container.Location = new Point(_smallSmile.Width + spacing, offset);

                    // After centering, the first answer's Y is set to minus one row (smile height
                    // plus spacing) and the last answer's Y to plus one row, with the middle
                    // answer left centered. With 40-pixel smiles, that is -50 and 50. The first
                    // answer is also aligned to the last answer's x.
                    _mySisterWontText.CenterAndLeftJustifyOnParent(15);
                    _askHerAgainText.CenterAndLeftJustifyOnParent(10);
                    _setupAScheduleText.CenterAndLeftJustifyOnParent(10);
                    _figureOutAWayText.CenterAndLeftJustifyOnParent(10);

                    _askHerAgainText.Y = -1*(_smallSmile.Height + spacing);
                    _askHerAgainText.X = _figureOutAWayText.X;
                    _figureOutAWayText.Y = _smallSmile.Height + spacing;

                    // Each answer stays hidden until its smile is pressed.
                    _askHerAgainText.Visible = false;
                    _setupAScheduleText.Visible = false;
                    _figureOutAWayText.Visible = false;

                    // Each smile handler disables that smile, reveals its answer, counts the
                    // press, stores its clip and switches to the click state.
                    _smallSmile.Pressed += (sender, args) =>
                    {
                        _smallSmile.Disable();
                        _askHerAgainText.Visible = true;
                        _smilesClicked++;
                        _audioToPlayWhenClicked = _askHerAgain;
                        StateManager.GoToState(MoreThanOneSolutionClickState);
                    };
                    _smallSmile2.Pressed += (sender, args) =>
                    {
                        _smallSmile2.Disable();
                        _setupAScheduleText.Visible = true;
                        _smilesClicked++;
                        _audioToPlayWhenClicked = _setupASchedule;
                        StateManager.GoToState(MoreThanOneSolutionClickState);
                    };
                    _smallSmile3.Pressed += (sender, args) =>
                    {
                        _smallSmile3.Disable();
                        _figureOutAWayText.Visible = true;
                        _smilesClicked++;
                        _audioToPlayWhenClicked = _figureOutAWay;
                        StateManager.GoToState(MoreThanOneSolutionClickState);
                    };
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_sometimesAnAuthor));
                    break;
                case 3:
                    var audioSequence = new AudioSequence(_clickOnTheIcons, _mySisterWont);
                    StateManager.WaitFor(AudioManager.PlayInstruction(audioSequence));

                    // The handler is attached after the sequence is handed to WaitFor. At the cue,
                    // the problem text moves onto the highlight sprite and the box lights up.
                    _clickOnTheIcons.CuePointReached += (sender, args) =>
                    {
                        _mySisterWontText.ChangeParentTo(_largeProblembox.HighlightSprite, false);
                        HighlightableHelperMethods.Highlight(_largeProblembox);
                    };
                    break;
                case 4:
                    // The problem text is returned to its box and the highlight is removed before
                    // the smiles and input are enabled.
                    _mySisterWontText.ChangeParentTo(_largeProblembox, false);
                    HighlightableHelperMethods.Unhighlight(_largeProblembox);
                    _smallSmile.Enable();
                    _smallSmile2.Enable();
                    _smallSmile3.Enable();
                    EnableUserInput();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(MoreThanOneSolutionClickState)]
        public void MoreThanOneSolutionClick()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    StateManager.WaitFor(AudioManager.Play(_audioToPlayWhenClicked));
                    break;
                case 1:
                    // Exactly three presses end the round. Fewer re-enable input so the remaining
                    // smiles can be pressed.
                    if (_smilesClicked == 3)
                        StateManager.GoToState(WrapUpState);
                    else
                        EnableUserInput();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        protected IVideo test_finalAnimation
        {
            get { return _finalAnimation; }
        }

        [State(WrapUpState)]
        public void WrapUp()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _letsGo = InitializeAudio("LetsGo", AudioType.Vo);
                    // The right arrow on the nav bar is highlighted only while the closing clip
                    // plays.
                    _letsGo.Started += (sender, args) => NavBar.Highlight(NavBarButton.RightArrow);
                    _letsGo.Stopped += (sender, args) => NavBar.Unhighlight(NavBarButton.RightArrow);

                    // The last round's boxes and arrow are released before the outro loads.
                    _largeProblembox.Dispose();
                    _largeSolutionbox.Dispose();
                    _arrow.Dispose();

                    _finalAnimation = InitializeVideo("Outro");
                    break;
                case 1:
                    _finalAnimation.Location = Point.Origin;
                    StateManager.WaitFor(_finalAnimation.Play());
                    break;
                case 2:
                    // These nav-bar calls and input run after the outro has been waited on. The
                    // closing clip follows in case 3 without a wait, and the state then repeats
                    // idly.
                    NavBar.EnableButton(NavBarButton.RightArrow, false);
                    NavBar.LegacyShow(false, false);
                    EnableUserInput();
                    break;
                case 3:
                    AudioManager.PlayInstruction(_letsGo);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// The outro video is disposed first if it has not already been disposed, then the base
        /// handling runs.
        /// </summary>
        public override void LetsGo()
        {
            if (!_finalAnimation.IsDisposed)
            {
                _finalAnimation.Dispose();
            }
            
            base.LetsGo();
        }

        /// <summary>
        /// Sets the instruction to repeat for the click states. The passage states match no case,
        /// so they keep what SetProblemTimeout or SetSolutionTimeout chose. _timeOutAudio is
        /// "28_ClickOnTheIcons" in the signal-word states and "78_ClickOnTheSolution" once
        /// MoreThanOneSolution reloads it.
        /// </summary>
        public override void TimedOut(int timedOutTimes)
        {
            switch (StateManager.State)
            {
                case ClickProblemState:
                    AudioManager.SetLastInstruction(_clickWordProblem);
                    break;
                case ClickSolutionState:
                    AudioManager.SetLastInstruction(_clickWordSolution);
                    break;
                case SignalWordsState:
                case PlayWordAudioState:
                case MoreThanOneSolutionState:
                case MoreThanOneSolutionClickState:
                    AudioManager.SetLastInstruction(_timeOutAudio);
                    break;
            }

            base.TimedOut(timedOutTimes);
        }

        /// <summary>
        /// Uses the same state-to-instruction mapping as TimedOut, so both lists have to change
        /// together when a state is added.
        /// </summary>
        public override void OnListenButton()
        {
            switch (StateManager.State)
            {
                case ClickProblemState:
                    AudioManager.SetLastInstruction(_clickWordProblem);
                    break;
                case ClickSolutionState:
                    AudioManager.SetLastInstruction(_clickWordSolution);
                    break;
                case SignalWordsState:
                case PlayWordAudioState:
                case MoreThanOneSolutionState:
                case MoreThanOneSolutionClickState:
                    AudioManager.SetLastInstruction(_timeOutAudio);
                    break;
            }

            base.OnListenButton();
        }
    }
}
