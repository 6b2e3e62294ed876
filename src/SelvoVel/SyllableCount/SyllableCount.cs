/*
 * Runs a syllable-counting activity. For each word the child taps one of five buttons per
 * syllable, from left to right, and then submits with a checkmark button. State methods, each a
 * switch on StateManager.Interaction, carry the flow from Intro through an optional demo and the
 * prompt states for each word. The press handlers read the shared selection count and move to the
 * Correct, FirstIncorrect or SecondIncorrect state, and a second miss turns into guided tapping
 * one syllable at a time. After each correct word the question index advances, until the Final
 * state submits the scores for each skill and offers the Let's Go button.
 */
using System.Collections.Generic;
using System.Linq;
using SelvoVel.Framework;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs.English;
using QuaviTix.Extensions;
using ValneRex.Attributes;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.Framework;
using System;

namespace SelvoVel.SyllableCount
{
    /// <summary>
    /// Each syllable button is built from three parallel pieces: a normal graphic, a selected
    /// graphic drawn at the same spot, and an invisible rectangle sprite that receives presses. A
    /// button counts as selected when its normal graphic is hidden, and _numOfButtonsClicked tracks
    /// how many are selected.
    /// </summary>
    [ActivityVisibility(ReleaseLevel.Alpha, Visibility = ReleaseVisibility.All)]
    [ProductFeature(Product.PM3)]
    public class SyllableCount : Activity
    {
        /// <summary>
        /// Top-left corners of the five 115x115 press areas made in InitializeButtonRectangles,
        /// roughly 107 px apart on y 370. Index i matches _buttonList[i] and
        /// _buttonSelectedList[i].
        /// </summary>
        private readonly Point[] _rectLocations = { new Point(143, 370), new Point(250, 370), new Point(356, 370), new Point(463, 370), new Point(570, 370) };
        /// <summary>
        /// Press area for the checkmark (done) button. The checkmark graphic itself sits at
        /// _checkmarkLocation, two pixels further right.
        /// </summary>
        private readonly Point _doneButtonLocation = new Point(368, 519);
        /// <summary>
        /// Press area covering the picture window; releasing a press on it replays the current
        /// word.
        /// </summary>
        private readonly Point _windowRecLocation = new Point(120, 22);
        /// <summary>
        /// Spot for the word picture. CenterRegPoint is called after placement, so this point is
        /// not simply the picture's top-left corner.
        /// </summary>
        private readonly Point _graphicLocation = new Point(400, 185);
        private readonly Point _checkmarkLocation = new Point(370, 519);
        /// <summary>
        /// State ids used by the State attributes and by GoToState. For each word the path is
        /// SyllableState, then the demo chain or FirstTargetWord/OtherTargetWords, then
        /// CorrectState. A wrong answer goes through FirstIncorrectState, and a second wrong answer
        /// through SecondIncorrectState and SecondIncorrectInstructState, before CorrectState.
        /// FinalState ends the run.
        /// </summary>
        protected const int IntroState = 10, 
            DemoState = 11, 
            DemoFirstSyllableState = 12, 
            DemoSecondSyllableState = 13, 
            DemoFinishState = 14, 
            SyllableState = 20, 
            FirstTargetWord = 30,
            OtherTargetWords = 40,
            CorrectState = 50,
            FirstIncorrectState = 60,
            SecondIncorrectState = 70,
            SecondIncorrectInstructState = 80,
            FinalState = 90,
            AnswerState = 100;
        /// <summary>
        /// Final position of the progress dots. Intro assigns it after CenterOnScreenAtY, so this
        /// point is the one that holds.
        /// </summary>
        private readonly Point _progressDotsLocation = new Point(45, 570);
        private const int CorrectSyllableCountInt = 8;
        /// <summary>
        /// One dot per scored (non-demo) word. _timesThrough picks which dot gets colored.
        /// </summary>
        private const int NumProgressDots = 7;
        private const int GapBetweenDots = 5;
        /// <summary>
        /// Loaded once in the constructor. QuestionDatas is indexed by _questionNumber everywhere
        /// in this class.
        /// </summary>
        private readonly SyllableCountData _syllableCountData;
        private IGraphic _background, _checkmark, _illustrateHi, _transitionDoorLeft, _transitionDoorRight,
                        _windowBackground, _button1, _button2, _button3, _button4, _button5,
                        _buttonSelected1, _buttonSelected2, _buttonSelected3, _buttonSelected4, _buttonSelected5,
                        _currentWordGraphic;
        /// <summary>
        /// Parallel lists of five: normal button graphics, and the selected graphics that replace
        /// them when tapped.
        /// </summary>
        private List<IGraphic> _buttonSelectedList, _buttonList;
        private IRectangleSprite _button1Rec, _button2Rec, _button3Rec, _button4Rec, _button5Rec, 
                                  _doneButtonRec, _windowRec;
        /// <summary>
        /// Press areas in button order. The press handlers find the pressed index by comparing the
        /// sender against these entries by reference.
        /// </summary>
        private List<IRectangleSprite> _buttonRecList;
        private AssessmentWord _currentAssessmentWord;
        /// <summary>
        /// _tries counts wrong submissions for the current word (0, 1 or 2) and decides the dot
        /// color and the attempt number. _timesThrough counts scored words. _syllableCount is a
        /// cursor for the guided-tap and reveal loops. _questionIndex points into
        /// _randomizedQuestionNumbers, and _questionNumber is the QuestionDatas index read from it.
        /// </summary>
        private int _tries, _timesThrough, _numOfButtonsClicked,
                     _syllableCount, _currentWordNumOfSyllables, _questionNumber, _questionIndex;
        /// <summary>
        /// Mode flags read by the press handlers. The two demo flags route taps to the next demo
        /// step and suppress the checkmark highlight. _isInIncorrectState sends every tap to
        /// SecondIncorrectInstructState. _isInOtherTargetWordsState sends a selection to
        /// AnswerState.
        /// </summary>
        private bool _isInIncorrectState, _isInDemoFirstSyllableState, _isInDemoSecondSyllableState, _isInOtherTargetWordsState;
        private string _currentWord;
        private IText _imageText;
        private bool _showText;
        private IAudio _instruct1, _instruct3, _instruct4, _instruct5, _instruct6, _instruct7, _instruct8, _instruct9, 
            _instruct10, _instruct11, _instruct12, _instruct13, _instruct14, _instruct15, _instruct16, _instruct17, 
            _instruct18, _instruct19, _instruct20, _instruct22, _letsgoAudio, _demoWordAccented, _wordAudio, 
            _buttonClickAudioSfx, _correctSfx, _incorrectSfx, _goodJobFeedbackAudio, _doorOpenSfx, _doorCloseSfx, 
            _hasNumSyllables, _demoWordSyllable1, _demoWordSyllable2, _wordAudioAccented;
        /// <summary>
        /// _syllableAudios holds one clip per syllable of the current word, in order. It is filled
        /// by GetCurrentWordStrings and cleared at the end of CorrectState.
        /// </summary>
        private List<IAudio> _randomFeedbackAudios, _syllableAudios;
        private List<int> _randomizedQuestionNumbers;
        private IProgressDots _progressDots;
        private readonly IProgressDotsFactory _progressDotsFactory;
        private IVideo _splashScreenVideo;
        /// <summary>
        /// Score tallies keyed by skill name. PercentageData creates entries on first use, and
        /// ScoreData hands the whole map over at the end.
        /// </summary>
        private readonly Dictionary<string, ActivityPercentageData> _scoreResponses;

        /// <summary>
        /// Read-only protected accessors, prefixed test_, that expose private sprites and counters
        /// to derived classes.
        /// </summary>
        protected IRectangleSprite test_doneButtonRec
        {
            get { return _doneButtonRec; }
        }
        protected IRectangleSprite test_windowRec
        {
            get { return _windowRec; }
        }
        protected List<IRectangleSprite> test_buttonRecList
        {
            get { return _buttonRecList; }
        }
        protected int test_currentWordNumOfSyllables
        {
            get { return _currentWordNumOfSyllables; }
        }
        protected int test_numOfButtonsClicked
        {
            get { return _numOfButtonsClicked; }
        }
        protected string test_currentWord
        {
            get { return _currentWord; }
        }

        /// <summary>
        /// Reads this activity's dataset once, through SyllableCountDataProvider, using the DataSet
        /// and DynamicDataProvider members it inherits. Graphics and audio are not created until
        /// IntroState.
        /// </summary>
        public SyllableCount(ActivityDependencies dependencies, IProgressDotsFactory progressDotsFactory)
            : base(dependencies)
        {
            _progressDotsFactory = progressDotsFactory;
            _syllableCountData = new SyllableCountDataProvider(DynamicDataProvider).GetDatasetData(DataSet);
            _scoreResponses = new Dictionary<string, ActivityPercentageData>();
        }

        /// <summary>
        /// The syllable clip list must exist before GetCurrentWordStrings appends to it.
        /// InitRandomQuestionNumbers also sets the first _questionNumber that SyllableState will
        /// load.
        /// </summary>
        protected override void Init()
        {
            _syllableAudios = new List<IAudio>();
            InitRandomQuestionNumbers();
        }

        #region Intro and Demo States

        /// <summary>
        /// Builds the scene, plays the splash video, lays out the widgets and progress dots, and
        /// plays the opening instruction. Only after all of that are the press handlers attached,
        /// so taps made during the intro reach no handler.
        /// </summary>
        [State(IntroState)]
        public void Intro_State()
        {
            switch (StateManager.Interaction)
            {
                // Input stays off while the assets are created. The prompt states turn it back on
                // later through EnableUserInput.
                case 0:
                    DisableUserInput();
                    InitializeSceneGraphics();
                    InitializeSceneAudios();
                    InitializeButtonRectangles();
                    break;

                case 1:
                    // The video must finish downloading before case 2 positions and plays it.
                    StateManager.WaitFor(_splashScreenVideo.Download());
                    break;

                case 2:
                    _splashScreenVideo.Location = Point.Origin;
                    _splashScreenVideo.Visible = true;
                    StateManager.WaitFor(_splashScreenVideo.Play());
                    break;

                case 3:
                    StateManager.WaitFor(Delay(500, true));
                    break;

                case 4:
                    _windowBackground.Location = Point.Origin;
                    _background.Location = Point.Origin;
                    _background.ZIndex = 1;
                    // The doors start closed at x 57 and x 400, the same points CloseDoor returns
                    // them to; SyllableState opens them.
                    _transitionDoorLeft.Location = new Point(57, 0);
                    _transitionDoorRight.Location = new Point(400, 0);
                    _transitionDoorLeft.ZIndex = 1;
                    _transitionDoorRight.ZIndex = 1;
                    foreach (IGraphic button in _buttonList)
                    {
                        button.Location = Point.Origin;
                        button.ZIndex = 1;
                    }
                    // Selected graphics start hidden at the origin. EvenlyDistributeButtons then
                    // moves both lists to matching positions.
                    foreach (IGraphic button in _buttonSelectedList)
                    {
                        button.Location = Point.Origin;
                        button.ZIndex = 1;
                        button.Visible = false;
                    }
                    EvenlyDistributeButtons();

                    _checkmark.Location = _checkmarkLocation;
                    // The highlight sprite is drawn 4 px up and to the left of the checkmark,
                    // framing it.
                    _checkmark.HighlightSprite.Location = new Point(_checkmarkLocation.X - 4, _checkmarkLocation.Y - 4);
                    _checkmark.ZIndex = 1;

                    _illustrateHi.Location = Point.Origin;
                    _illustrateHi.Visible = false;
                    _illustrateHi.ZIndex = 1;

                    _imageText.ZIndex = 1;
                    // Created here, but Initialize is only called in the next case, once the
                    // download has finished. The dots stay hidden until FirstTargetWord shows
                    // them.
                    _progressDots = _progressDotsFactory.Create(NumProgressDots, GapBetweenDots);
                    StateManager.WaitFor(_progressDots.Download());
                    break;

                case 5:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct1));
                    _progressDots.Initialize();
                    _progressDots.CenterOnScreenAtY(555);
                    _progressDots.Location = _progressDotsLocation;
                    _progressDots.Hide();
                    break;

                case 6:
                    // All five press areas share the same two handlers, which work out the index
                    // from the sender.
                    foreach (var button in _buttonRecList)
                    {
                         button.PressBegan += ButtonPressBegan;
                         button.PressEnded += ButtonPressEnded;
                    }
                    _doneButtonRec.PressBegan += DoneButtonPressBegan;
                    _doneButtonRec.PressEnded += DoneButtonPressEnded;
                    _windowRec.PressBegan += WindowPressBegan;
                    _windowRec.PressEnded += WindowPressEnded;
                    break;

                case 7:
                    // The first word comes from the _questionNumber that Init chose.
                    StateManager.GoToState(SyllableState);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Demonstrates the demo word. It plays the instructions and the word, then each of its two
        /// syllables while the matching selected graphic blinks, and then hands over to the two
        /// guided demo taps. The fixed Q1 clip names are the ones GetCurrentWordStrings builds for
        /// _questionNumber 0.
        /// </summary>
        [State(DemoState)]
        public void Demo_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _demoWordSyllable1 = InitializeAudio("Q1Syllable1Audio", AudioType.VO, AudioRequirement.Mandatory);
                    _demoWordSyllable2 = InitializeAudio("Q1Syllable2Audio", AudioType.VO, AudioRequirement.Mandatory);
                    _demoWordAccented = InitializeAudio("Q1TargetWordAccented", AudioType.VO, AudioRequirement.Mandatory);

                    // The done button stays off so the child cannot submit during the demo;
                    // DemoFinishState turns it back on.
                    _doneButtonRec.Disable();
                    StateManager.WaitFor(AudioManager.Play(_instruct4));
                    break;

                case 1:
                    StateManager.WaitFor(Delay(250, true));
                    break;

                case 2:
                    StateManager.WaitFor(AudioManager.Play(_instruct7));
                    break;

                case 3:
                    StateManager.WaitFor(Delay(250, true));
                    break;

                case 4:
                    StateManager.WaitFor(AudioManager.Play(_wordAudio));
                    break;

                case 5:
                    StateManager.WaitFor(Delay(250, true));
                    break;

                case 6:
                    StateManager.WaitFor(AudioManager.Play("Q1Syllable1Audio", AudioType.VO));
                    _buttonSelectedList[0].StartBlinking();
                    break;

                case 7:
                    StateManager.WaitFor(Delay(250, true));
                    break;

                case 8:
                    // Each blink is stopped and hidden before the next one starts, so only one
                    // highlight shows at a time.
                    _buttonSelectedList[0].StopBlinking();
                    _buttonSelectedList[0].Visible = false;
                    StateManager.WaitFor(AudioManager.Play("Q1Syllable2Audio", AudioType.VO));
                    _buttonSelectedList[1].StartBlinking();
                    break;

                case 9:
                    StateManager.WaitFor(Delay(250, true));
                    break;

                case 10:
                    _buttonSelectedList[1].StopBlinking();
                    _buttonSelectedList[1].Visible = false;
                    StateManager.GoToState(DemoFirstSyllableState);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// With this flag set, the next button release moves to DemoSecondSyllableState, and the
        /// press handler does not highlight the checkmark.
        /// </summary>
        [State(DemoFirstSyllableState)]
        public void DemoFirstSyllable_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _isInDemoFirstSyllableState = true;
                    StateManager.WaitFor(AudioManager.PlayInstruction
                        (new AudioSequence(_instruct15, _demoWordAccented)));
                    _buttonSelectedList[0].StartBlinking();
                    break;

                case 1:
                    EnableUserInput(15000);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Switches the flags so the next release goes to DemoFinishState, then replays the first
        /// syllable as feedback.
        /// </summary>
        [State(DemoSecondSyllableState)]
        public void DemoSecondSyllable_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    _isInDemoFirstSyllableState = false;
                    _isInDemoSecondSyllableState = true;
                    StateManager.WaitFor(AudioManager.Play(_demoWordSyllable1));
                    break;

                case 1:
                    StateManager.WaitFor(Delay(250, true));
                    break;

                case 2:
                    // ButtonPressEnded already enabled button 1 after the first tap. Disabling
                    // button 0 here keeps that first tap from being undone.
                    _buttonRecList[0].Disable();
                    StateManager.WaitFor(AudioManager.PlayInstruction
                        (new AudioSequence(_instruct16, _demoWordAccented)));
                    _buttonSelectedList[1].StartBlinking();
                    break;

                case 3:
                    EnableUserInput(15000);
                    break;
                
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Clears both demo flags, replays the second syllable, and then leaves only the checkmark
        /// active for the demo submission.
        /// </summary>
        [State(DemoFinishState)]
        public void DemoFinish_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    _isInDemoFirstSyllableState = false;
                    _isInDemoSecondSyllableState = false;
                    StateManager.WaitFor(AudioManager.Play(_demoWordSyllable2));
                    break;

                case 1:
                    StateManager.WaitFor(Delay(250, true));
                    break;

                case 2:
                    _doneButtonRec.Enable();
                    EnableUserInput(15000);
                    // Instruct5 is not awaited. Its start and stop events make the checkmark flash
                    // in the audio handlers while the state sits idle.
                    AudioManager.PlayInstruction(_instruct5);
                    DisableButtons();
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        #region Syllable State

        /// <summary>
        /// Prepares one word behind the closed doors, opens them, and then picks a prompt state. It
        /// runs again for every word.
        /// </summary>
        [State(SyllableState)]
        public void Syllable_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Must run before case 1, because the AssessmentWord and the audio lookups
                    // depend on the word data it loads.
                    GetCurrentWordStrings();
                    // Only the leftmost button accepts the first tap; ButtonPressEnded then opens
                    // the buttons up one at a time.
                    SetFirstButtonToEnable();
                    _doneButtonRec.Enable();
                    _windowRec.Enable();
                    // Resets the state for each word. _tries must start at 0 so that
                    // DoneButtonPressEnded counts misses for this word alone.
                    _isInIncorrectState = false;
                    _numOfButtonsClicked = 0;
                    _tries = 0;
                    break;

                case 1:
                    _currentAssessmentWord =
                        new AssessmentWord(this, _syllableCountData.QuestionDatas[_questionNumber].SyllableTexts,
                                           _currentWordNumOfSyllables);
                    // Centers the word horizontally on x 400. For example, a width of 300 gives x
                    // 250.
                    _currentAssessmentWord.Location =
                        new Point(400 - (_currentAssessmentWord.Width / 2), 150);
                    // Kept hidden until the reveal in CorrectState.
                    _currentAssessmentWord.MakeInvisible();
                    ResizeGraphic(_currentWordGraphic);
                    _currentWordGraphic.Location = _graphicLocation;
                    // Places the text 10 px below half the picture's height. For example, if the
                    // resized height is 200, the text lands at y 185 + 100 + 10 = 295.
                    if (_showText)
                        _imageText.Location = new Point(_currentWordGraphic.Location.X,
                            _currentWordGraphic.Location.Y + (_currentWordGraphic.Height / 2) + 10);
                    _currentWordGraphic.CenterRegPoint(false, true);
                    _imageText.CenterRegPoint(false, true);
                    // Clip names are 1-based, so _questionNumber 3 loads "Q4WordAudio".
                    _wordAudio = InitializeAudio("Q" + (_questionNumber + 1) + "WordAudio", AudioType.VO);
                    _wordAudioAccented = InitializeAudio("Q" + (_questionNumber + 1) + "TargetWordAccented",
                        AudioType.VO);
                    break;

                case 2:
                    OpenDoor();
                    break;

                case 3:
                    // The demo runs only for a question the data marks as a demo, and only on the
                    // first run ever. Otherwise the first scored word gets the longer
                    // FirstTargetWord prompts and later words get the shorter ones.
                    if (_syllableCountData.QuestionDatas[_questionNumber].IsDemo && IsFirstTimeEver)
                    {
                        StateManager.GoToState(DemoState);
                    }
                    else
                    {
                        StateManager.GoToState(_timesThrough == 0 ? FirstTargetWord : OtherTargetWords);
                    }
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Shows the progress dots and plays the fuller set of prompts. Instruct9 makes the buttons
        /// blink and instruct6 flashes the picture highlight. Input is enabled only at the very
        /// end.
        /// </summary>
        [State(FirstTargetWord)]
        public void FirstTargetWordState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _progressDots.Show();
                    StateManager.WaitFor(AudioManager.Play(new AudioSequence(_instruct22, _wordAudio)));
                    break;

                case 1:
                    StateManager.WaitFor(Delay(1500, true));
                    break;

                case 2:
                    StateManager.WaitFor(AudioManager.Play(_wordAudio));
                    break;

                case 3:
                    StateManager.WaitFor(Delay(250, true));
                    break;

                case 4:
                    StateManager.WaitFor(AudioManager.PlayInstruction(new AudioSequence(_instruct9, _wordAudio)));
                    break;

                case 5:
                    StateManager.WaitFor(Delay(500, true));
                    break;

                case 6:
                    StateManager.WaitFor(AudioManager.Play(_instruct6));
                    break;

                case 7:
                    StateManager.WaitFor(Delay(250, true));
                    break;

                case 8:
                    EnableUserInput(15000);
                    // Not awaited, so the state goes idle in its default branch while the press
                    // handlers take over.
                    AudioManager.Play(_instruct5);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Input is enabled right after the first prompt, so the child can answer while the
        /// remaining prompts play. Any selection moves on to AnswerState.
        /// </summary>
        [State(OtherTargetWords)]
        public void OtherTargetWordsState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _isInOtherTargetWordsState = true;
                    StateManager.WaitFor(AudioManager.Play(new AudioSequence(_instruct22, _wordAudio)));
                    break;

                case 1:
                    EnableUserInput(15000);
                    StateManager.WaitFor(Delay(1500, true));
                    break;

                case 2:
                    StateManager.WaitFor(AudioManager.Play(_wordAudio));
                    break;

                case 3:
                    StateManager.WaitFor(Delay(250, true));
                    break;

                case 4:
                    StateManager.WaitFor(AudioManager.PlayInstruction(new AudioSequence(_instruct8, _wordAudio)));
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        #region Answer State

        /// <summary>
        /// Sets the prompt the player repeats to instruct8 followed by the word, then idles until
        /// the done button handler changes state.
        /// </summary>
        [State(AnswerState)]
        public void Answer_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    AudioManager.SetLastInstruction(new AudioSequence(_instruct8, _wordAudio));
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        #region Correct State

        /// <summary>
        /// Scores the word and plays feedback. It then closes the doors, reveals the written word
        /// syllable by syllable, and moves to the next word or to FinalState.
        /// </summary>
        [State(CorrectState)]
        public void Correct_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    // Clears every selection from view, matching what DoneButtonPressEnded does;
                    // the guided path reaches this state without that reset.
                    foreach (var button in _buttonList)
                    {
                        button.Visible = true;
                    }
                    foreach (var button in _buttonSelectedList)
                    {
                        button.Visible = false;
                    }
                    StateManager.WaitFor(AudioManager.PlaySfx(_correctSfx, 1.5f, false));

                    // Demo words are neither scored nor counted in _timesThrough. For scored
                    // words: 0 misses gives blue and a first-attempt correct, 1 miss gives green,
                    // and 2 misses (the guided path) gives yellow.
                    if (!_syllableCountData.QuestionDatas[_questionNumber].IsDemo)
                    {
                        if (_tries > 0)
                        {
                            if (_tries == 1)
                            {
                                _progressDots.SetStatus(ProgressStatus.Green, _timesThrough);
                                RewardManager.AddBoosterBit(BoosterBitColor.Green);
                            }
                            else
                            {
                                _progressDots.SetStatus(ProgressStatus.Yellow, _timesThrough);
                                RewardManager.AddBoosterBit(BoosterBitColor.Yellow);
                            }
                            ScoreQuestion(true, false);
                        }
                        else
                        {
                            _progressDots.SetStatus(ProgressStatus.Blue, _timesThrough);
                            RewardManager.AddBoosterBit(BoosterBitColor.Blue);
                            ScoreQuestion(true, true);
                        }
                        // The first scored word colors dot 0, the second colors dot 1, and so on.
                        _timesThrough++;
                    }
                    break;

                case 1:
                    // Praise picked at random is used only for a first-try success. Later
                    // successes always use _goodJobFeedbackAudio.
                    if (_tries == 0)
                    {
                        int count = RandomFactory.Next(_randomFeedbackAudios.Count);
                        StateManager.WaitFor(AudioManager.Play(_randomFeedbackAudios[count]));
                    }
                    else
                    {
                        StateManager.WaitFor(AudioManager.Play(_goodJobFeedbackAudio));
                    }
                    break;

                case 2:
                    StateManager.WaitFor(Delay(250, true));
                    break;

                case 3:
                    // Says the word with stress, then the "has N syllables" clip chosen by
                    // AssignHasNumSyllablesAudio.
                    StateManager.WaitFor(AudioManager.Play(new AudioSequence(_wordAudioAccented, _hasNumSyllables)));
                    break;

                case 4:
                    StateManager.WaitFor(Delay(250, true));
                    break;

                case 5:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_wordAudio));
                    break;

                case 6:
                    // The doors close so that case 7 can swap the picture for the written word out
                    // of view.
                    CloseDoor();
                    break;

                case 7:
                    // The picture is disposed here because GetCurrentWordStrings creates a new one
                    // for every word.
                    _imageText.SetText("");
                    _currentWordGraphic.Dispose();
                    OpenDoor();
                    _currentAssessmentWord.MakeVisible();
                    _syllableCount = 0;
                    break;

                case 8:
                    // Loops with case 9. For a 3-syllable word it highlights and plays syllables
                    // 0, 1 and 2, then plays the whole word.
                    _currentAssessmentWord.HighlightSyllable(_syllableCount);
                    StateManager.WaitFor(AudioManager.Play(_syllableAudios[_syllableCount]));
                    break;

                case 9:
                    if (_syllableCount != _currentWordNumOfSyllables - 1)
                    {
                        _syllableCount++;
                        StateManager.GoToInteraction(8);
                    }
                    else
                    {
                        _currentAssessmentWord.UnhighlightSyllable();
                        // For a one-syllable word the whole word would repeat the only syllable
                        // just played, so a short pause is used instead.
                        if (_syllableCount > 0)
                        {
                            StateManager.WaitFor(AudioManager.Play(_wordAudio));
                        }
                        else
                        {
                            StateManager.WaitFor(Delay(250, true));
                        }
                    }
                    break;

                case 10:
                    CloseDoor();
                    break;

                case 11:
                    // The clips must be cleared before the next GetCurrentWordStrings appends, or
                    // the indexes into _syllableAudios would shift.
                    _currentAssessmentWord.Dispose();
                    _syllableAudios.Clear();
                    
                    // With 8 questions in the data, the run ends once 7 words have been scored. On
                    // a first run the demo word at index 0 does not add to _timesThrough.
                    if (_timesThrough >= _syllableCountData.QuestionDatas.Count - 1)
                    {
                        StateManager.GoToState(FinalState);
                    }
                    else
                    {
                        _questionIndex++;
                        _questionNumber = _randomizedQuestionNumbers[_questionIndex];
                        StateManager.GoToState(SyllableState);
                    }
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        #region Incorrect States

        /// <summary>
        /// Handles the first miss. It records the miss as a first attempt, marks the dot yellow for
        /// now, and replays the prompts for a second try. CorrectState later overwrites the dot,
        /// with green if the next submission is right.
        /// </summary>
        [State(FirstIncorrectState)]
        public void First_Incorrect_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    _progressDots.SetStatus(ProgressStatus.Yellow, _timesThrough);
                    // ScoreQuestion records _numOfButtonsClicked as the response, so it has to run
                    // before the count is reset two lines below.
                    ScoreQuestion(false, true);
                    SetFirstButtonToEnable();
                    _numOfButtonsClicked = 0;
                    StateManager.WaitFor(AudioManager.PlaySfx(_incorrectSfx, 1.5f, false));
                    foreach (var button in _buttonList)
                    {
                        button.Visible = true;
                    }
                    break;

                case 1:
                    StateManager.WaitFor(AudioManager.Play(new AudioSequence(_instruct22, _wordAudio)));
                    _syllableCount = 0;
                    break;

                case 2:
                    EnableUserInput(15000);
                    StateManager.WaitFor(Delay(1000, true));
                    break;

                case 3:
                    StateManager.WaitFor(AudioManager.Play(_wordAudioAccented));
                    break;

                case 4:
                    StateManager.WaitFor(Delay(250, true));
                    break;

                case 5:
                    // With the count reset to 0, FlashButtons blinks all five selected graphics
                    // while instruct9 plays. Case 6 then stops and hides them.
                    FlashButtons();
                    StateManager.WaitFor(AudioManager.PlayInstruction(new AudioSequence(_instruct9, _wordAudio)));
                    break;

                case 6:
                    StopFlashingButtons();
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Handles the second miss. It records the response as attempt 2 and switches to guided
        /// mode, in which the child taps one blinking button per syllable.
        /// </summary>
        [State(SecondIncorrectState)]
        public void Second_IncorrectState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    ScoreQuestion(false, false);
                    StateManager.WaitFor(AudioManager.PlaySfx(_incorrectSfx, 1.5f, false));
                    foreach (var button in _buttonList)
                    {
                        button.Visible = true;
                    }
                    _isInIncorrectState = true;
                    break;

                case 1:
                    StateManager.WaitFor(AudioManager.Play(new AudioSequence(_instruct10, _instruct11)));
                    AudioManager.SetLastInstruction(_instruct11);
                    _syllableCount = 0;
                    break;

                case 2:
                    _buttonSelectedList[0].StartBlinking();
                    // The window and done button are turned off, so the only thing that can be
                    // pressed is the blinking first button.
                    _windowRec.Disable();
                    SetFirstButtonToEnable();
                    _doneButtonRec.Disable();
                    break;

                case 3:
                    EnableUserInput(15000);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Runs once per guided tap. It locks the tapped button, plays that button's syllable, and
        /// then either cues the next button or finishes.
        /// </summary>
        [State(SecondIncorrectInstructState)]
        public void Second_Incorrect_Instruct_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    // The pressed button is disabled so the tap cannot be undone, and its normal
                    // graphic is shown again.
                    _buttonRecList[_syllableCount].Disable();
                    _buttonList[_syllableCount].Visible = true;
                    _buttonSelectedList[_syllableCount].StopBlinking();
                    StateManager.WaitFor(AudioManager.Play(_syllableAudios[_syllableCount]));
                    // Advanced after the clip for the current index has started, so case 1 works
                    // with the next index.
                    _syllableCount++;
                    break;

                case 1:
                    // For a 3-syllable word, taps on buttons 0, 1 and 2 bring the count to 3,
                    // which sends the child to CorrectState with _tries still 2.
                    if (_syllableCount != _currentWordNumOfSyllables)
                    {
                        _buttonSelectedList[_syllableCount].StartBlinking();
                        _buttonRecList[_syllableCount].Enable();
                        EnableUserInput(15000);
                    }
                    else
                    {
                        StateManager.GoToState(CorrectState);
                    }
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        #region Final State

        /// <summary>
        /// Releases the activity graphics, submits the scores, and then offers the Let's Go button.
        /// </summary>
        [State(FinalState)]
        public void Final_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The progress dots are not disposed here; OnLetsGoButton handles them.
                    DisposeActivityGraphics();
                    ScoreData();
                    break;

                case 1:
                    AudioManager.PlayInstruction(_letsgoAudio);
                    NavBar.EnableButton(NavBarButton.LetsGo);
                    NavBar.StartFlashing(NavBarButton.LetsGo);
                    NavBar.LegacyShow();
                    break;

                case 2:
                    EnableUserInput(15000);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        #region override method for audio manager to flash hightlightable graphics

        /// <summary>
        /// Disposes the progress dots, which DisposeActivityGraphics leaves alive, before the base
        /// class handles Let's Go.
        /// </summary>
        public override void OnLetsGoButton()
        {
            _progressDots.Dispose();
            base.OnLetsGoButton();
        }

        /// <summary>
        /// Ties particular clips to visual cues while they play. Instruct5 flashes the checkmark,
        /// instruct3, 4, 8 and 9 blink the unselected buttons, and instruct6 flashes the picture
        /// highlight.
        /// </summary>
        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            if (e.Audio == _instruct5)
            {
                _checkmark.StartFlashing();
            }
            else if (e.Audio == _instruct3 || e.Audio == _instruct4 ||
                     e.Audio == _instruct8 || e.Audio == _instruct9)
            {
                FlashButtons();
            }
            else if (e.Audio == _instruct6)
            {
                _illustrateHi.Visible = true;
                _illustrateHi.StartFlashing();
            }
            base.AudioManager_AudioStarted(sender, e);
        }

        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            if (e.Audio == _instruct5)
            {
                _checkmark.StopFlashing();
                // When instruct5 ends, the checkmark stays highlighted if anything is selected,
                // ready to be pressed.
                if (_buttonSelectedList.Any(b => b.Visible))
                {
                    _checkmark.Highlight();
                }
            } 
            else if (e.Audio == _instruct3 || e.Audio == _instruct4 ||
                     e.Audio == _instruct8 || e.Audio == _instruct9)
            {
                StopFlashingButtons();
            }
            else if (e.Audio == _instruct6)
            {
                _illustrateHi.Visible = false;
                _illustrateHi.StopFlashing();
            }
            base.AudioManager_AudioStopped(sender, e);
        }

        #endregion

        #region Button Events

        /// <summary>
        /// The picture highlight shows only while the window is held; releasing it replays the
        /// word.
        /// </summary>
        private void WindowPressEnded(object sender, PressEventArgs e)
        {
            _illustrateHi.Visible = false;
            AudioManager.Play(_wordAudio);
        }

        private void WindowPressBegan(object sender, PressEventArgs e)
        {
            _illustrateHi.Visible = true;
        }

        /// <summary>
        /// Ignored while nothing is selected. The visuals are reset before the comparison, but the
        /// count is not; the incorrect states and SyllableState reset it.
        /// </summary>
        private void DoneButtonPressEnded(object sender, PressEventArgs e)
        {
            if (_numOfButtonsClicked > 0)
            {
                _checkmark.Unhighlight();
                for (int i = 0; i < _buttonList.Count; i++)
                {
                    _buttonList[i].Visible = true;
                    _buttonSelectedList[i].Visible = false;
                }

                // Example for a 3-syllable word: 3 selections goes to Correct. 2 selections sets
                // _tries to 1 and goes to FirstIncorrectState, and another miss sets it to 2 and
                // goes to SecondIncorrectState.
                if (_numOfButtonsClicked == _currentWordNumOfSyllables)
                {
                    StateManager.GoToState(CorrectState);
                }
                else
                {
                    _tries++;
                    StateManager.GoToState(_tries == 1 ? FirstIncorrectState : SecondIncorrectState);   
                }  
            }
        }

        private void DoneButtonPressBegan(object sender, PressEventArgs e)
        {
            if (_numOfButtonsClicked > 0)
            {
                _checkmark.Highlight();
            }
        }

        /// <summary>
        /// Runs after ButtonPressBegan has toggled the visuals, so a hidden normal graphic means
        /// the button was just selected. Outside guided mode it keeps selections contiguous from
        /// the left: only the button after the last selected one can be selected, and only the last
        /// selected one can be undone.
        /// </summary>
        private void ButtonPressEnded(object sender, PressEventArgs e)
        {
            var button = sender as IRectangleSprite;
            
            if (button == null) return;
            
            for (int i = 0; i < _buttonRecList.Count; i++)
            {
                if (_buttonRecList[i] == button)
                {
                    // Example: selecting button 1 enables button 2 and disables button 0.
                    // Deselecting button 1 then disables button 2 and enables button 0 again.
                    if (!_isInIncorrectState && !_buttonList[i].Visible && i < _buttonRecList.Count - 1)
                    {
                        _buttonRecList[i + 1].Enable();
                        if (i != 0)
                        {
                            _buttonRecList[i - 1].Disable();
                        }
                    } 
                    else if (!_isInIncorrectState && _buttonList[i].Visible && i < _buttonRecList.Count - 1)
                    {
                        _buttonRecList[i + 1].Disable();
                        if (i != 0)
                        {
                            _buttonRecList[i - 1].Enable();
                        }
                    }
                    else if (!_isInIncorrectState && i == _buttonRecList.Count - 1)
                    {
                        if (_buttonList[i].Visible)
                        {
                            _buttonRecList[i - 1].Enable();
                        }
                        else
                        {
                            _buttonRecList[i - 1].Disable();
                        }
                    }
                    else if (_isInIncorrectState)
                    {
                        StateManager.GoToState(SecondIncorrectInstructState);
                    }

                    // Demo routing runs in addition to the enabling above. It follows the flags
                    // set by the demo states.
                    if (_syllableCountData.QuestionDatas[_questionNumber].IsDemo)
                    {
                        if (_isInDemoFirstSyllableState)
                        {
                            StateManager.GoToState(DemoSecondSyllableState);
                        }
                        else if (_isInDemoSecondSyllableState)
                        {
                            StateManager.GoToState(DemoFinishState);
                        }
                        else
                        {
                            StateManager.GoToState(DemoState);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Toggles the tapped button between normal and selected and keeps _numOfButtonsClicked in
        /// step. It then picks the prompt that replays on request.
        /// </summary>
        private void ButtonPressBegan(object sender, PressEventArgs e)
        {
            AudioManager.Play(_buttonClickAudioSfx);
            var button = sender as IRectangleSprite;

            if (button == null) return;
            
            for (int i = 0; i < _buttonRecList.Count; i++)
            {
                if (_buttonRecList[i] == button)
                {
                    if (_buttonList[i].Visible)
                    {
                        _buttonList[i].Visible = false;
                        _buttonSelectedList[i].Visible = true;
                        _numOfButtonsClicked++;
                        // In the demo and in guided mode the checkmark highlight is skipped,
                        // because submitting is not the next step there.
                        if (!_isInDemoFirstSyllableState && !_isInDemoSecondSyllableState && !_isInIncorrectState)    
                            _checkmark.Highlight();

                        if (_syllableCountData.QuestionDatas[_questionNumber].IsDemo)
                        {
                            _buttonSelectedList[i].StopBlinking();
                        }

                        if (_isInOtherTargetWordsState)
                        {
                            StateManager.GoToState(AnswerState);
                        }
                    }
                    else
                    {
                        _buttonList[i].Visible = true;
                        _buttonSelectedList[i].Visible = false;
                        // The checkmark highlight is removed only when the last selection is
                        // undone.
                        _numOfButtonsClicked--;
                        if (_numOfButtonsClicked == 0)
                            _checkmark.Unhighlight();
                    }
                }
            }
            
            // If any selected graphic is shown steadily rather than blinking, the replay prompt
            // becomes instruct5 (about the checkmark); otherwise it becomes instruct9 with the
            // word.
            var unclickedButton = _buttonSelectedList.Any(b => b.Visible && !b.IsBlinking);
            if (unclickedButton)
                AudioManager.SetLastInstruction(_instruct5);
            else
                AudioManager.SetLastInstruction(new AudioSequence(_instruct9, _wordAudio));
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Blinks the selected graphics from the last index down to _numOfButtonsClicked. With 2
        /// selections it blinks indexes 4, 3 and 2, which relies on selections being contiguous
        /// from the left.
        /// </summary>
        private void FlashButtons()
        {
            for (int i = _buttonSelectedList.Count; i > _numOfButtonsClicked; i--)
            {
                _buttonSelectedList[i - 1].StartBlinking();   
            }
        }

        /// <summary>
        /// Stops and hides the same range FlashButtons started, leaving indexes below
        /// _numOfButtonsClicked untouched.
        /// </summary>
        private void StopFlashingButtons()
        {
            for (int i = _buttonSelectedList.Count; i > _numOfButtonsClicked; i--)
            {
                _buttonSelectedList[i - 1].StopBlinking();
                _buttonSelectedList[i - 1].Visible = false;
            }
        }

        /// <summary>
        /// Spreads the normal graphics between x 131 and x 677 on y 370, then moves each selected
        /// graphic onto its partner.
        /// </summary>
        private void EvenlyDistributeButtons()
        {
            _buttonList.EvenlyDistribute(new Point(131, 370), new Point(677, 370));
            for (int element = 0; element < _buttonSelectedList.Count; element++)
            {
                _buttonSelectedList[element].Location = _buttonList[element].Location;
            }
        }

        /// <summary>
        /// The list holds question indexes in ascending order. Index 0 is included only on a first
        /// run ever, giving 8 entries instead of 7. Because _questionIndex is still 0 here, the
        /// first word is index 0 or index 1.
        /// </summary>
        private void InitRandomQuestionNumbers()
        {
            _randomizedQuestionNumbers = IsFirstTimeEver ? new List<int> { 0, 1, 2, 3, 4, 5, 6, 7 } 
                                                         : new List<int> { 1, 2, 3, 4, 5, 6, 7 };
            _questionNumber = _randomizedQuestionNumbers[_questionIndex];
        }

        /// <summary>
        /// Leaves only the leftmost press area enabled; the rest are disabled.
        /// </summary>
        private void SetFirstButtonToEnable()
        {
            foreach (var button in _buttonRecList)
            {
                if (button == _buttonRecList[0])
                {
                    button.Enable();
                }
                else
                {
                    button.Disable();
                }
            }
        }

        private void DisableButtons()
        {
            foreach (var button in _buttonRecList)
            {
                button.Disable();
            }
        }

        /// <summary>
        /// Releases the scene graphics and press areas when the run ends. The progress dots are
        /// left for OnLetsGoButton.
        /// </summary>
        private void DisposeActivityGraphics()
        {
            _windowBackground.Dispose();
            _splashScreenVideo.Dispose();
            foreach (IGraphic buttonSelect in _buttonSelectedList)
            {
                buttonSelect.Dispose();
            }
            foreach(IRectangleSprite buttonRec in _buttonRecList)
            {
                buttonRec.Dispose();
            }
            foreach (IGraphic button in _buttonList)
            {
                button.Dispose();
            }
            _checkmark.Dispose();
            _illustrateHi.Dispose();
            _doneButtonRec.Dispose();
            _windowRec.Dispose();
        }

        #endregion

        #region Initialize Methods

        private void InitializeSceneGraphics()
        {
            _splashScreenVideo = InitializeVideo("SplashScreenMov", null, true);
            _windowBackground = InitializeGraphic("WindowBackground", isHidden: true);
            _imageText = InitializeText("");
            _imageText.FontSize = 40;
            _transitionDoorRight = InitializeGraphic("RightDoor", isHidden: true);
            _transitionDoorLeft = InitializeGraphic("LeftDoor", isHidden: true);

            _background = InitializeGraphic("Background", isHidden: true);
            // The same asset name is loaded five times to get one graphic per button. The
            // highlight graphics below are loaded the same way.
            _button1 = InitializeGraphic("Button", isHidden: true);
            _button2 = InitializeGraphic("Button", isHidden: true);
            _button3 = InitializeGraphic("Button", isHidden: true);
            _button4 = InitializeGraphic("Button", isHidden: true);
            _button5 = InitializeGraphic("Button", isHidden: true);
            _buttonList = new List<IGraphic> { _button1, _button2, _button3, _button4, _button5 };
            _buttonSelected1 = InitializeGraphic("ButtonHighlight", isHidden: true);
            _buttonSelected2 = InitializeGraphic("ButtonHighlight", isHidden: true);
            _buttonSelected3 = InitializeGraphic("ButtonHighlight", isHidden: true);
            _buttonSelected4 = InitializeGraphic("ButtonHighlight", isHidden: true);
            _buttonSelected5 = InitializeGraphic("ButtonHighlight", isHidden: true);
            _buttonSelectedList = new List<IGraphic> 
	            { _buttonSelected1, _buttonSelected2, _buttonSelected3, _buttonSelected4, _buttonSelected5 };

            _checkmark = InitializeGraphic("Checkmark", isHidden: true);
            // Attached to the checkmark so that Highlight and Unhighlight in the handlers have a
            // sprite to show.
            _checkmark.HighlightSprite = InitializeGraphic("CheckmarkHighlight", isHidden: true);
            _illustrateHi = InitializeGraphic("IllustrateHighlight", isHidden: true);
        }

        private void InitializeSceneAudios()
        {
            _doorOpenSfx = InitializeAudio("DoorOpenSfx", AudioType.Sfx);
            _doorCloseSfx = InitializeAudio("DoorCloseSfx", AudioType.Sfx);

            _instruct1 = InitializeAudio("Instruct1", AudioType.VO);
            _instruct3 = InitializeAudio("Instruct3", AudioType.VO);
            _instruct4 = InitializeAudio("Instruct4");
            _instruct5 = InitializeAudio("Instruct5");
            _instruct6 = InitializeAudio("Instruct6");
            _instruct7 = InitializeAudio("Instruct7");
            _instruct8 = InitializeAudio("Instruct8");
            _instruct9 = InitializeAudio("Instruct9");
            _instruct10 = InitializeAudio("Instruct10");
            _instruct11 = InitializeAudio("Instruct11");
            _instruct12 = InitializeAudio("Instruct12", AudioType.VO);
            _instruct13 = InitializeAudio("Instruct13", AudioType.VO);
            _instruct14 = InitializeAudio("Instruct14", AudioType.VO);
            _instruct15 = InitializeAudio("Instruct15");
            _instruct16 = InitializeAudio("Instruct16");
            _instruct17 = InitializeAudio("Instruct17");
            _instruct18 = InitializeAudio("Instruct18");
            _instruct19 = InitializeAudio("Instruct19");
            _instruct20 = InitializeAudio("Instruct20");
            _instruct22 = InitializeAudio("Instruct22", AudioType.VO);
            
            _buttonClickAudioSfx = InitializeAudio("ButtonSfx", AudioType.Sfx);
            _correctSfx = InitializeAudio("CorrectSfx", AudioType.Sfx);
            _incorrectSfx = InitializeAudio("IncorrectSfx", AudioType.Sfx);
            _letsgoAudio = InitializeAudio("LetsGo", AudioType.VO);

            // Praise for a first-try success is drawn from these three clips, while any later
            // success always uses instruct13.
            _randomFeedbackAudios = new List<IAudio> { _instruct12, _instruct13, _instruct14 };
            _goodJobFeedbackAudio = _instruct13;
        }

        private void InitializeButtonRectangles()
        {
            // Each button's press area is a fixed 115x115 square at _rectLocations. These areas
            // are placed separately from the graphics that EvenlyDistributeButtons lays out.
            var buttonSpriteRectangle = new Rect(0, 0, 115, 115);

            _button1Rec = InitializeRectangleSprite(buttonSpriteRectangle);
            _button2Rec = InitializeRectangleSprite(buttonSpriteRectangle);
            _button3Rec = InitializeRectangleSprite(buttonSpriteRectangle);
            _button4Rec = InitializeRectangleSprite(buttonSpriteRectangle);
            _button5Rec = InitializeRectangleSprite(buttonSpriteRectangle);
            _buttonRecList = new List<IRectangleSprite> 
                { _button1Rec, _button2Rec, _button3Rec, _button4Rec, _button5Rec };
            
            for (int i = 0; i < _buttonRecList.Count; i++)
            {
                _buttonRecList[i].Location = _rectLocations[i];
                _buttonRecList[i].ZIndex = 1;
            }

            var doneSpriteRectangle = new Rect(0, 0, 85, 80);
            _doneButtonRec = InitializeRectangleSprite(doneSpriteRectangle);
            _doneButtonRec.Location = _doneButtonLocation;
            _doneButtonRec.ZIndex = 1;

            var windowSpriteRectangle = new Rect(0, 0, 560, 320);
            _windowRec = InitializeRectangleSprite(windowSpriteRectangle);
            _windowRec.Location = _windowRecLocation;
            _windowRec.ZIndex = 1;
        }

        #endregion

        #region Animation Methods

        /// <summary>
        /// Plays the sound and slides both doors outward over 2000 units, to x -250 and x 650. Both
        /// slides start in the same interaction.
        /// </summary>
        private void OpenDoor()
        {
            AudioManager.Play(_doorOpenSfx);
            StateManager.WaitFor(_transitionDoorLeft.SlideTo(new Point(-250, 0), 2000, 0));
            StateManager.WaitFor(_transitionDoorRight.SlideTo(new Point(650, 0), 2000, 0));
        }

        /// <summary>
        /// Plays the sound and slides both doors back to their closed points (57 and 400), matching
        /// the start positions set in Intro.
        /// </summary>
        private void CloseDoor()
        {
            AudioManager.Play(_doorCloseSfx);
            StateManager.WaitFor(_transitionDoorLeft.SlideTo(new Point(57, 0), 2000, 0));
            StateManager.WaitFor(_transitionDoorRight.SlideTo(new Point(400, 0), 2000, 0));
        }

        #endregion

        #region Get Current Word Methods

        /// <summary>
        /// Loads the word, its syllable count, its picture and its clips. The count is set before
        /// AssignHasNumSyllablesAudio reads it. For question index 2 with 3 syllables, it loads
        /// Q3Syllable1Audio through Q3Syllable3Audio.
        /// </summary>
        private void GetCurrentWordStrings()
        {
            _currentWord = _syllableCountData.QuestionDatas[_questionNumber].Word;
            _currentWordNumOfSyllables = _syllableCountData.QuestionDatas[_questionNumber].CorectAnswer;
            _currentWordGraphic = InitializeGraphic("Q" + (_questionNumber + 1) + "WordGraphic", isHidden: true);
            _showText = _syllableCountData.QuestionDatas[_questionNumber].ShowText;
            AssignHasNumSyllablesAudio();

            if(_showText)
                _imageText.SetText(_currentWord);

            for (int i = 0; i < _currentWordNumOfSyllables; i++)
            {
                var audio = InitializeAudio("Q" + (_questionNumber + 1) + "Syllable" + 
                    (i + 1) + "Audio", AudioType.VO);
                _syllableAudios.Add(audio);
            }
        }

        /// <summary>
        /// Maps syllable counts 1 to 4 onto instruct17 to instruct20. Any other count leaves the
        /// clip picked for an earlier word.
        /// </summary>
        private void AssignHasNumSyllablesAudio()
        {
            switch (_currentWordNumOfSyllables)
            {
                case 1:
                    _hasNumSyllables = _instruct17;
                    break;

                case 2:
                    _hasNumSyllables = _instruct18;
                    break;

                case 3:
                    _hasNumSyllables = _instruct19;
                    break;

                case 4:
                    _hasNumSyllables = _instruct20;
                    break;
            }
        }

        private void ResizeGraphic(IGraphic icon)
        {
            // Fits the picture within 200x200 while keeping its aspect ratio, so one side may come
            // out shorter than 200.
            icon.Resize(200, 200, sizeKeepingAspectRatio: true);
        }
        #endregion

        #region Score

        /// <summary>
        /// Returns the tally for the current question's skill, creating a zeroed entry the first
        /// time. Questions that share a skill add to the same tally.
        /// </summary>
        private ActivityPercentageData PercentageData
        {
            get
            {
                var skillName = _syllableCountData.QuestionDatas[_questionNumber].SkillName;
                if (!_scoreResponses.ContainsKey(skillName))
                {
                    _scoreResponses[skillName] = new ActivityPercentageData
                    {
                        NumCorrect = 0,
                        NumPossible = 0
                    };
                }
                return _scoreResponses[skillName];
            }
        }

        /// <summary>
        /// Records one response for the current question. A miss records how many buttons were
        /// selected, and a success records 0.
        /// </summary>
        private void ScoreQuestion(bool isCorrect, bool isFirstAttempt)
        {
            var response = 0;

            if (!isCorrect)
            {
                response = _numOfButtonsClicked;
            }
            else
            {
                // NumPossible rises only on correct calls. Each scored word reaches CorrectState
                // once, so this adds one per word.
                PercentageData.NumPossible++;
            }

            // Examples: a first miss is attempt 1. Correct after one miss (_tries 1) is attempt 2.
            // The second miss (_tries 2) is attempt 2, and correct after guided tapping is attempt
            // 3.
            var attemptNumber = isFirstAttempt ? 1 : isCorrect ? _tries + 1 : _tries;
            var questionInfo = new ActivityQuestionInfo()
            {
                Response = Convert.ToInt16(isCorrect ? 0 : response),
                AttemptNumber = Convert.ToInt16(attemptNumber),
                QuestionNumber = Convert.ToInt16(_questionNumber)
            };

            PercentageData.Responses.Add(questionInfo);

            // Only a success on the first submission counts toward NumCorrect.
            if (isFirstAttempt && isCorrect)
                PercentageData.NumCorrect++;
        }

        /// <summary>
        /// Hands every skill's tally to the base class in a single call from FinalState.
        /// </summary>
        private void ScoreData()
        {
            SetPercentageScoresData(_scoreResponses);
        }

        #endregion
    }
}
