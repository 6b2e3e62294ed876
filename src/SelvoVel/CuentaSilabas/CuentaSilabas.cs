using System;
using System.Collections.Generic;
using System.Linq;
using SelvoVel.CuentaSilabas;
using SelvoVel.Extensions;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Components;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.Enum;

namespace SelvoVel.CuentaSilabas
{
	[ActivityVisibility(ReleaseLevel.Spanish, ReleaseVisibility.Available)]
	[ProductFeature(Product.Galileo)]
	[ActivitySequenceName("CuentaSílabas")]
	public class CuentaSilabas : Activity
	{        
        /// <summary>
        /// State identifiers that tie each [State] method to the StateManager.GoToState calls that
        /// reach it.
        /// </summary>
        protected const int IntroState = 1;

        protected const int SyllableState = 2;

        protected const int CorrectState = 3;

        protected const int FirstIncorrectState = 4;

        protected const int SecondIncorrectState = 5;

        protected const int SecondIncorrectInstructState = 6;

        protected const int FinalState = 7;
        
        /// <summary>
        /// Built in the constructor around the base activity's DynamicDataProvider; Init reads the
        /// current DataSet through it.
        /// </summary>
        private readonly CuentasilabasDataProvider _dataProvider;

        private CuentasilabasDatasetData _data;

        /// <summary>
        /// Used not as a syllable count but as a word-count threshold: the hard list can unlock
        /// only while _timesThrough is below it, and it minus one is the offset that maps
        /// _timesThrough to a hard-list index.
        /// </summary>
        private const int CorrectSyllableCountInt = 4;
        
        /// <summary>
        /// Score threshold for unlocking the hard list: _score must exceed it, so at least three
        /// first-try answers are needed.
        /// </summary>
        private const int IncorrectSyllableCountInt = 2;

        //Graphics
        private IGraphic _background;

        private IGraphic _checkmark;

        private IGraphic _doneButton;

        private IGraphic _illustrateHi;

        private IGraphic _transitionDoor;

        private IGraphic _windowBackground;

        private IGraphic _buttonRollover1;

        private IGraphic _buttonRollover2;

        private IGraphic _buttonRollover3;

        private IGraphic _buttonRollover4;

        private IGraphic _buttonRollover5;

        private IGraphic _buttonGreen1;

        private IGraphic _buttonGreen2;

        private IGraphic _buttonGreen3;

        private IGraphic _buttonGreen4;

        private IGraphic _buttonGreen5;

        private IGraphic _buttonYellow1;

        private IGraphic _buttonYellow2;

        private IGraphic _buttonYellow3;

        private IGraphic _buttonYellow4;

        private IGraphic _buttonYellow5;

        /// <summary>
        /// The three button-graphic lists and _buttonRecList are index-aligned: entry i in each
        /// belongs to the same on-screen button, and the press handlers rely on that.
        /// </summary>
        private List<IGraphic> _buttonRolloverList;

        private List<IGraphic> _buttonGreenList;

        private List<IGraphic> _buttonYellowList;

        /// <summary>
        /// Picture for the word being counted; created per word in GetCurrentWordStrings and
        /// disposed in Correct_State before the syllable replay.
        /// </summary>
        private IGraphic _currentWordGraphic;

        /// <summary>
        /// Top-left positions of the five syllable hit areas from left to right;
        /// InitializeButtonRectangles assigns entry i to button i.
        /// </summary>
        private readonly Point[] _rectLocations =
        {
            new Point(82, 393), new Point(215, 393), new Point(345, 393), new Point(475, 393), new Point(606, 393)
        };

        private readonly Point _doneButtonLocation = new Point(700, 300);

        private readonly Point _windowRecLocation = new Point(120, 50);

        /// <summary>
        /// Door positions for OpenDoor and CloseDoor: the door slides 300 upward from the origin to
        /// reveal the scene and back to the origin to cover it.
        /// </summary>
        private readonly Point _gateup = new Point(0, -300);

        private readonly Point _gatedown = new Point(0, 0);

        private readonly Point _graphicLocation = new Point(400, 215);

        private IRectangleSprite _button1Rec;

        private IRectangleSprite _button2Rec;

        private IRectangleSprite _button3Rec;

        private IRectangleSprite _button4Rec;

        private IRectangleSprite _button5Rec;

        private IRectangleSprite _doneButtonRec;

        private IRectangleSprite _windowRec;

        /// <summary>
        /// The five syllable hit areas in left-to-right order; the handlers find the pressed button
        /// by comparing sprites against this list.
        /// </summary>
        private List<IRectangleSprite> _buttonRecList;

        //Audios
        private IAudio _instruct1;
        private IAudio _instruct2;
        private IAudio _instruct3;
        private IAudio _instruct4;
        private IAudio _instruct5;
        private IAudio _instruct6;
        private IAudio _instruct7;
        private IAudio _instruct8;
        private IAudio _instruct9;
        private IAudio _instruct10;
        private IAudio _instruct11;
        private IAudio _letsgoAudio;
        private IAudio _wordAudio;
        private IAudio _buttonClickAudioSfx;
        private IAudio _correctSfx;
        private IAudio _incorrectSfx;
        private IAudio _feedbackOneAudio;
        private IAudio _feedbackTwoAudio;
        private IAudio _feedbackThreeAudio;
        private IAudio _goodJobFeedbackAudio;
        private IAudio _doorOpenSfx;
        private IAudio _doorCloseSfx;
        /// <summary>
        /// Pool of praise clips for first-try answers; Correct_State picks one at random.
        /// </summary>
        private List<IAudio> _randomFeedbackAudios;
        /// <summary>
        /// Per-word syllable audios, appended in syllable order by GetCurrentWordStrings and
        /// cleared after each word in Correct_State, so index i is syllable i of the current word.
        /// </summary>
        private List<IAudio> _syllableAudios;

        //Data
        private AssessmentWord _currentAssessmentWord;
        /// <summary>
        /// Words answered correctly on the first try; passed to the reward screen and used to
        /// unlock the hard list.
        /// </summary>
        private int _score;
        /// <summary>
        /// Wrong done presses for the current word, reset in Syllable_State; 0 means first try, 1
        /// leads to FirstIncorrectState, 2 or more to SecondIncorrectState.
        /// </summary>
        private int _tries;
        /// <summary>
        /// Words completed so far; it indexes the word lists and the progress dots, and ends the
        /// activity once it reaches the easy-list length.
        /// </summary>
        private int _timesThrough;
        /// <summary>
        /// How many buttons are lit right now; it rises and falls as buttons toggle and is compared
        /// with the syllable count when done is released.
        /// </summary>
        private int _numOfButtonsClicked;
        /// <summary>
        /// Cursor into the current word's syllables, reused by the correct replay, the
        /// first-incorrect replay and the guided second-incorrect walkthrough.
        /// </summary>
        private int _syllableCount;
        /// <summary>
        /// Syllable count of the current word, read from the word's NumLightButtons field.
        /// </summary>
        private int _currentWordNumOfSyllables;
        /// <summary>
        /// True while words come from the easy list; set in Intro_State and cleared in
        /// Syllable_State, and nothing sets it back.
        /// </summary>
        private bool _forceEasy;
        /// <summary>
        /// Guided mode after a second wrong answer: button releases advance
        /// SecondIncorrectInstructState instead of updating the enable chain, and the done prompt
        /// is not made the last instruction.
        /// </summary>
        private bool _isInIncorrectState;
        private string _currentWord;
        /// <summary>
        /// Ten strings: syllable texts 1 to 5 at indices 0 to 4, then syllable audio names 1 to 5
        /// at indices 5 to 9.
        /// </summary>
        private List<string> _currentWordSyllableTextAndAudio;
        private List<string> _wordDataListEasy;
        private List<string> _wordDataListHard;
        /// <summary>
        /// Maps each word's text to its fourteen data fields, in the order
        /// CreateTargetWordDictionary writes them.
        /// </summary>
        private Dictionary<string, List<string>> _wordDataDictionary;

        //Component
        private ISpanishRewardScreen _spanishRewardScreen;
        private readonly ISpanishRewardScreenFactory _spanishRewardScreenFactory;

        //ProgessDots
        private IProgressDots _progressDots;
        private readonly IProgressDotsFactory _progressDotsFactory;


        /// <summary>
        /// Stores the two factories and builds the data provider; no media is loaded here, which
        /// Init and Intro_State do.
        /// </summary>
        public CuentaSilabas(ActivityDependencies dependencies, ISpanishRewardScreenFactory spanishRewardScreenFactory, IProgressDotsFactory progressDotsFactory)
			: base(dependencies)
		{
            _progressDotsFactory = progressDotsFactory;
            _spanishRewardScreenFactory = spanishRewardScreenFactory;
            _dataProvider = new CuentasilabasDataProvider(DynamicDataProvider);
		}

        /// <summary>
        /// Read-only accessors exposing internal state to derived classes.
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
        /// Waits for the reward screen's media set, loads the dataset's words, and creates the
        /// collections that CreateTargetWordDictionary and GetCurrentWordStrings fill;
        /// _syllableAudios is made once and reused for every word.
        /// </summary>
        protected override void Init()
        {
            StateManager.WaitFor(AddMediaFromAnotherMediaSet("Component_SpanishRewardScreen", true));
            _data = _dataProvider.GetDatasetData(DataSet);
            _wordDataListEasy = new List<string>();
            _wordDataListHard = new List<string>();
            _wordDataDictionary = new Dictionary<string, List<string>>();
            _syllableAudios = new List<IAudio>();
        }

        [State(IntroState)]
        public void Intro_State()
        {

            switch (StateManager.Interaction)
            {
                // Input stays off through setup, and the easy list is forced for the first words;
                // graphics and hit areas must exist here because case 1 positions them.
                case 0:
                    DisableUserInput(true);
                    _forceEasy = true;
                    InitializeSceneGraphics();
                    InitializeButtonRectangles();
                    // Depends on _data having been loaded in Init.
                    CreateTargetWordDictionary();
                    break;
                case 1:
                    // All scene art is placed at the origin, so each image carries its own layout;
                    // rollovers and the picture highlight start hidden.
                    _windowBackground.Location = Point.Origin;
                    _background.Location = Point.Origin;
                    _background.ZIndex = 1;
                    _transitionDoor.Location = Point.Origin;
                    _transitionDoor.ZIndex = 1;

                    foreach (var graphic in _buttonYellowList)
                    {
                        graphic.Location = Point.Origin;
                        graphic.ZIndex = 1;
                    }

                    foreach (var graphic in _buttonGreenList)
                    {
                        graphic.Location = Point.Origin;
                        graphic.ZIndex = 1;
                    }

                    foreach (var graphic in _buttonRolloverList)
                    {
                        graphic.Location = Point.Origin;
                        graphic.Visible = false;
                        graphic.ZIndex = 1;
                    }

                    _checkmark.Location = Point.Origin;
                    _checkmark.ZIndex = 1;

                    _doneButton.Location = Point.Origin;
                    _doneButton.ZIndex = 1;

                    _illustrateHi.Location = Point.Origin;
                    _illustrateHi.Visible = false;
                    _illustrateHi.ZIndex = 1;
                        
                    InitializeSceneAudios();
                    // The dots download here and the next case waits for it before initializing
                    // them.
                    _progressDots = _progressDotsFactory.Create(5, 20);
                    StateManager.WaitFor(_progressDots.Download());
                    break;
                case 2:
                    // The progress dots are initialized while the intro plays and centered along y
                    // = 555.
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct1, false));
                    _progressDots.Initialize();
                    _progressDots.CenterOnScreenAtY(555);
                    NavBar.LegacyShow(false, false);
                    break;

                case 3:
                    _progressDots.Show();
                    // Handlers are attached once for the whole activity; attaching them in a case
                    // reached again would make each press fire twice.
                    foreach (var rec in _buttonRecList)                                          
                    {
                        rec.PressBegan += ButtonPressBegan;
                        rec.PressEnded += ButtonPressEnded;
                    }
                    _doneButtonRec.PressBegan += DoneButtonPressBegan;
                    _doneButtonRec.PressEnded += DoneButtonPressEnded;
                    _windowRec.PressBegan += WindowPressBegan;
                    _windowRec.PressEnded += WindowPressEnded;
                    break;

                case 4:
                    StateManager.GoToState(SyllableState);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(SyllableState)]
		public void Syllable_State ()
		{
		    switch (StateManager.Interaction)
		    {
                case 0:
		            // Unlocks the hard list only when the first three words were all right first
		            // time: _score can exceed 2 only once _timesThrough is at least 3, and
		            // _timesThrough must be under 4, so the switch happens only at _timesThrough 3
		            // with _score 3.
		            if (_score > IncorrectSyllableCountInt && _timesThrough < CorrectSyllableCountInt)
		            {
		                _forceEasy = false;
		            }
		            // Loads the next word and its syllable audios; the rest of this case resets
		            // per-word state so only the first button, done and window accept presses.
		            GetCurrentWordStrings();
                    SetFirstButtonToEnable();
                    _doneButtonRec.Enable();
                    _windowRec.Enable();
                    _isInIncorrectState = false;
                    _numOfButtonsClicked = 0;
                    _tries = 0;
		            break;

                case 1:
                    // The assessment word is built hidden from the syllable text and audio list
                    // and shown only during the correct replay.
                    _currentAssessmentWord = new AssessmentWord(this, _currentWordSyllableTextAndAudio, _currentWordNumOfSyllables);
		            // Centers the word horizontally on x = 400; for example a width of 300 places
		            // it at x = 250.
		            _currentAssessmentWord.Location = new Point(400 - _currentAssessmentWord.Width/2, 150);
		            _currentAssessmentWord.MakeInvisible();
                    ResizeGraphic(_currentWordGraphic);
		            _currentWordGraphic.Location = _graphicLocation;
		            _currentWordGraphic.CenterRegPoint(false, true);
                    // The whole-word voiceover is loaded by a name built from the word text.
                    _wordAudio = InitializeAudio("CS_" + _currentWord + "_esp", AudioType.DynamicVoiceover, AudioRequirement.Required, true);
                    break;

                case 2:
		            OpenDoor();
                    break;

                case 3:
		            // The two introductory prompts play only for the first word.
		            if (_timesThrough == 0)
		            {
		                StateManager.WaitFor(
		                    AudioManager.Play(new AudioSequence(new[] {_instruct2, _instruct3}), false));
		            }
		            break;

                case 4:
                    // The word audio plays three times, separated by _instruct4 and _instruct5.
                    StateManager.WaitFor(
                        AudioManager.Play(
                            new AudioSequence(new[] {_wordAudio, _instruct4, _wordAudio, _instruct5, _wordAudio}), false));
                    break;

                case 5:
                    // The picture highlight appears for every word but flashes with _instruct6
                    // only for the first word; case 6 stops the flashing.
                    _illustrateHi.Visible = true;
                    if (_timesThrough == 0)
                    {
                        StateManager.WaitFor(AudioManager.Play(_instruct6, false));
                        _illustrateHi.StartFlashing();
                    }
                    break;

                case 6:
                    _illustrateHi.StopFlashing();
                    if (_timesThrough == 0)
                    {
                        StateManager.WaitFor(AudioManager.Play(_instruct7, false));
                    }
                    // Replay will repeat _instruct5 followed by the word, until a lit button swaps
                    // in _instruct7.
                    AudioManager.SetLastInstruction(new AudioSequence(new[] { _instruct5, _wordAudio }));
		            break;

                case 7:
		            // Input opens only after every prompt for this word has played.
		            EnableUserInput();
		            break;

                default:
		            StateManager.RepeatInteraction();
		            break;
            }
		}
        [State(CorrectState)]
		public void Correct_State ()
		{
		    switch (StateManager.Interaction)
		    {
                case 0:
                    // Input stays off through the replay; every yellow graphic is shown again so
                    // the next word starts with all buttons unlit.
                    DisableUserInput(true);
		            foreach (var graphic in _buttonYellowList)
		            {
		                graphic.Visible = true;
		            }

                    // The correct sound plays only on a first-try answer.
                    if (_tries == 0)
                    {
                        StateManager.WaitFor(AudioManager.PlaySfx(_correctSfx, 1.5f, false, false));
                    }
                    break;

                case 1:
		            if (_tries == 0)
		            {
		                // First-try answers get one of the three praise clips at random; later
		                // answers get _goodJobFeedbackAudio.
		                var index = RandomFactory.Next(_randomFeedbackAudios.Count);
                        StateManager.WaitFor(AudioManager.Play(_randomFeedbackAudios[index], false));
		            }
		            else
		            {
		                StateManager.WaitFor(AudioManager.Play(_goodJobFeedbackAudio, false));
		            }
		            break;

                case 2:
		            // The door closes while the dot for this word is marked; only first-try
		            // answers add to _score, and _timesThrough advances for every word, moving to
		            // the next dot and the next list index.
		            CloseDoor();
		            if (_tries > 0)
		            {
                        
                        _progressDots.SetStatus(ProgressStatus.SecondTry, _timesThrough);
		            }
		            else
		            {
                        _progressDots.SetStatus(ProgressStatus.FirstTry, _timesThrough);
                        _score++;
		            }
		            _timesThrough++;
		            break;

                case 3:
		            // With the picture released, the door reopens on the assessment word for a
		            // syllable replay starting at syllable 0.
		            _currentWordGraphic.Dispose();
		            OpenDoor();
		            _currentAssessmentWord.MakeVisible();
		            _syllableCount = 0;
		            break;
    

                case 4:
		            // Cases 4 and 5 loop: highlight and voice syllable _syllableCount, then jump
		            // back to 4 until the last syllable is reached.
		            _currentAssessmentWord.HighlightSyllable(_syllableCount);
                    StateManager.WaitFor(AudioManager.Play(_syllableAudios[_syllableCount], false));
		            break;

                case 5:
		            // For a three-syllable word this runs syllables 0, 1 and 2; at 2 the highlight
		            // clears and the whole word plays, while a one-syllable word gets a 500 delay
		            // instead of repeating itself.
		            if (_syllableCount != _currentWordNumOfSyllables - 1)
		            {
		                _syllableCount++;
		                StateManager.GoToInteraction(4);
		            }
		            else
		            {
		                _currentAssessmentWord.UnhighlightSyllable();
		                if (_syllableCount > 0)
		                {
                            StateManager.WaitFor(AudioManager.Play(_wordAudio, false));
		                }
		                else
		                {
		                    StateManager.WaitFor(Delay(500));
		                }
		            }
		            break;

                case 6:
		            CloseDoor();
		            break;

                case 7:
		            // Per-word objects are released before the next word loads; clearing
		            // _syllableAudios keeps index 0 on the next word's first syllable.
		            _currentAssessmentWord.Dispose();
		            _syllableAudios.Clear();
					// Moves on once _timesThrough reaches the easy-list length; with ten dataset
					// words the easy list holds eight, so FinalState follows when _timesThrough
					// reaches 8.
					if (_timesThrough > _wordDataListEasy.Count - 1)
					{
                        StateManager.GoToState(FinalState);
					}
					else
					{
                        StateManager.GoToState(SyllableState);
					}
		            break;

				default:
		            StateManager.RepeatInteraction();
		            break;
		    }
        }
        [State(FirstIncorrectState)]
		public void First_Incorrect_State ()
		{
		    switch (StateManager.Interaction)
		    {
                case 0:
                    // The count starts over: every button unlit, only the first enabled and
                    // _numOfButtonsClicked back to 0.
                    DisableUserInput(true);
		            SetFirstButtonToEnable();
		            _numOfButtonsClicked = 0;
                    StateManager.WaitFor(AudioManager.PlaySfx(_incorrectSfx, 1.5f, false, false));
		            foreach (var graphic in _buttonYellowList)
		            {
		                graphic.Visible = true;
		            }
		            break;

                case 1:
                    // Prepares a replay of each syllable audio starting from syllable 0.
                    StateManager.WaitFor(AudioManager.Play(_instruct8, false));
		            _illustrateHi.Visible = true;
		            _syllableCount = 0;
		            break;

                case 2:
                    StateManager.WaitFor(AudioManager.Play(_syllableAudios[_syllableCount], false));
                    break;

                case 3:
                    StateManager.WaitFor(Delay(250));
                    break;

                case 4:
		            // Cases 2 to 4 loop over the syllables with a 250 gap; for two syllables: play
		            // 0, pause, advance, play 1, pause, then flash the picture highlight with
		            // _instruct6.
		            if (_syllableCount != _currentWordNumOfSyllables - 1)
		            {
		                _syllableCount++;
		                StateManager.GoToInteraction(2);
		            }
		            else
		            {
		                _illustrateHi.StartFlashing();
                        StateManager.WaitFor(AudioManager.Play(_instruct6, false));
		            }
		            break;

                case 5:
		            _illustrateHi.StopFlashing();
		            _illustrateHi.Visible = true;
		            break;

                case 6:
		            // _tries stays at 1, so the next wrong done release goes to
		            // SecondIncorrectState.
		            EnableUserInput();
                    break;

				default:
		            StateManager.RepeatInteraction();
		            break;
            }
        }
		[State(SecondIncorrectState)]
		public void Second_IncorrectState ()
		{
            switch (StateManager.Interaction)
            {
                case 0:
                    // Every button becomes unlit again, and _isInIncorrectState switches the
                    // button handlers into guided mode.
                    DisableUserInput(true);
		            StateManager.WaitFor(AudioManager.PlaySfx(_incorrectSfx, 1.5f, false, false));
                    foreach (var graphic in _buttonYellowList)
                    {
                        graphic.Visible = true;
                    }
		            _isInIncorrectState = true;
		            break;

                case 1:
                    // _syllableCount is reset because SecondIncorrectInstructState uses it as the
                    // index of the button the child must press next.
                    StateManager.WaitFor(AudioManager.Play(new AudioSequence(new[] {_instruct9, _instruct10, _wordAudio}), false));
		            _illustrateHi.Visible = true;
		            _syllableCount = 0;
		            break;

                case 2:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct11, false));
		            // Guides the child to the first button: it blinks and is the only enabled
		            // button, and the window and done areas are disabled so only syllable presses
		            // count.
		            _buttonYellowList[0].StartBlinking();
                    _windowRec.Disable();
                    SetFirstButtonToEnable();
                    _doneButtonRec.Disable();
		            break;

                case 3:
		            EnableUserInput();
                    break;

				default:
		            StateManager.RepeatInteraction();
		            break;
		    }
		}

		[State(SecondIncorrectInstructState)]
		public void Second_Incorrect_Instruct_State ()
		{
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput(true);
		            // Reached from ButtonPressEnded in guided mode: the pressed button is locked
		            // lit with its yellow graphic hidden, its syllable is voiced, and the cursor
		            // moves on.
		            _buttonRecList[_syllableCount].Disable();
		            _buttonYellowList[_syllableCount].StopBlinking();
		            _buttonYellowList[_syllableCount].Visible = false;
                    StateManager.WaitFor(AudioManager.Play(_syllableAudios[_syllableCount], false));
		            _syllableCount++;
		            break;

                case 1:
		            // If syllables remain, only the next button blinks and is enabled; after the
		            // last, the word goes to CorrectState with _tries at 2, so it is marked
		            // SecondTry and adds no score; for three syllables, buttons 0, 1 and 2 are
		            // pressed in turn.
		            if (_syllableCount != _currentWordNumOfSyllables)
		            {
		                _buttonYellowList[_syllableCount].StartBlinking();
		                _buttonRecList[_syllableCount].Enable();
		                EnableUserInput();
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

        [State(FinalState)]
		public void Final_State ()
		{
            switch (StateManager.Interaction)
            {
                case 0:
		            // Activity graphics are released before the reward screen, which receives the
		            // first-try score and the number of words completed.
		            DisposeActivityGraphics();
					_spanishRewardScreen = _spanishRewardScreenFactory.Create(MediaSet, _score, _timesThrough, true);
                    StateManager.WaitFor(_spanishRewardScreen.Download());
                    break;

                case 1:
					_spanishRewardScreen.Show();
		            // The progress dots move from y = 555 up to y = 475.
		            _progressDots.CenterOnScreenAtY(475);
                    NavBar.LegacyShow(false, false);
                    break;
                


                case 2:
                    StateManager.WaitFor(AudioManager.Play(_spanishRewardScreen.PlayAudio(), false));
		            // The closing voiceover loads while the reward audio plays, ready for case 3.
		            _letsgoAudio = InitializeAudio("vanessa_letsgo_esp", AudioType.Voiceover, AudioRequirement.Required, true);
                    break;

                case 3:
                    // The Activity nav button is enabled and set flashing while the closing
                    // voiceover plays.
                    AudioManager.PlayInstruction(_letsgoAudio, false);
                    NavBar.EnableButton(NavBarButton.Activity, false);
                    NavBar.StartFlashing(NavBarButton.Activity);
                    NavBar.LegacyShow(false, false);
                    break;

                case 4:
                    EnableUserInput();
                    break;

				default:
		            StateManager.RepeatInteraction();
		            break;
            }
        }

        /// <summary>
        /// Releases the reward screen and progress dots, which DisposeActivityGraphics does not
        /// cover, before the base handling.
        /// </summary>
        public override void OnLetsGoButton()
        {
            _spanishRewardScreen.Dispose();
			_progressDots.Dispose();
            base.OnLetsGoButton();
        }
        /// <summary>
        /// The done button flashes for as long as _instruct7 plays, whether as the first-word
        /// prompt or as a replay after buttons are lit; the base handlers still run.
        /// </summary>
        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            if (e.Audio == _instruct7)
            {
                _doneButton.StartFlashing();
            }
            base.AudioManager_AudioStarted(sender, e);
        }

        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            if (e.Audio == _instruct7)
            {
                _doneButton.StopFlashing();
            }
            base.AudioManager_AudioStopped(sender, e);
        }

        /// <summary>
        /// Releasing the picture window hides its highlight and replays the word audio.
        /// </summary>
        private void WindowPressEnded(object sender, PressEventArgs e)
        {
            _illustrateHi.Visible = false;
            AudioManager.Play(_wordAudio, false);
        }

        /// <summary>
        /// Pressing the picture window shows its highlight until the press ends.
        /// </summary>
        private void WindowPressBegan(object sender, PressEventArgs e)
        {
            _illustrateHi.Visible = true;
        }

        /// <summary>
        /// Ignored while no button is lit; for a three-syllable word, two lit buttons are wrong:
        /// the first miss raises _tries to 1 and goes to FirstIncorrectState, any later miss to
        /// SecondIncorrectState.
        /// </summary>
        private void DoneButtonPressEnded(object sender, PressEventArgs e)
        {
            if (_numOfButtonsClicked >  0)
            {
				_doneButton.Unhighlight();
                if (_numOfButtonsClicked == _currentWordNumOfSyllables)
                {
                    StateManager.GoToState(CorrectState);
                }
                else
                {
                    _tries++;
                    if (_tries == 1)
                    {
                        StateManager.GoToState(FirstIncorrectState);
                    }
                    else
                    {
                        StateManager.GoToState(SecondIncorrectState);
                    }
                }
            }
        }

        /// <summary>
        /// The done highlight appears only when a release would be acted on.
        /// </summary>
        private void DoneButtonPressBegan(object sender, PressEventArgs e)
        {
            if (_numOfButtonsClicked > 0)
            {
				_doneButton.Highlight();
            }
        }

        /// <summary>
        /// Enforces left-to-right counting: after a press, only the newest lit button and the next
        /// unlit one stay enabled; lighting button 2 enables button 3 and disables button 1, and
        /// unlighting it disables 3 and re-enables 1.
        /// </summary>
        private void ButtonPressEnded(object sender, PressEventArgs e)
        {
            var rec = (IRectangleSprite)sender;
            if (rec == null) return;
            // Finds the pressed button's index; the rollover shown on press is hidden on release.
            for (var i = 0; i < _buttonRecList.Count; i++)
            {
                if (_buttonRecList[i] != rec) continue;
                _buttonRolloverList[i].Visible = false;
                // A button counts as lit when its yellow graphic is hidden.
                if (!_isInIncorrectState && !_buttonYellowList[i].Visible && (i < _buttonRecList.Count - 1))
                {
                    _buttonRecList[i + 1].Enable();
                    if (i != 0)
                    {
                        _buttonRecList[i - 1].Disable();
                    }
                }
                else if (!_isInIncorrectState && _buttonYellowList[i].Visible && i < _buttonRolloverList.Count - 1)
                {
                    _buttonRecList[i + 1].Disable();
                    if (i != 0)
                    {
                        _buttonRecList[i - 1].Enable();
                    }
                }
                else if (!_isInIncorrectState && i == _buttonRecList.Count - 1)
                {
                    // The last button has no right neighbour, so only the one to its left changes:
                    // disabled while the last is lit, enabled once it is unlit.
                    if (_buttonYellowList[i].Visible)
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
                    // In guided mode every release just advances the walkthrough.
                    StateManager.GoToState(SecondIncorrectInstructState);
                }
            }
        }

        /// <summary>
        /// Toggles the pressed button: a visible yellow graphic means unlit, so hiding it lights
        /// the button and adds one to _numOfButtonsClicked, while showing it again subtracts one;
        /// the rollover shows during the press either way.
        /// </summary>
        private void ButtonPressBegan(object sender, PressEventArgs e)
        {
            AudioManager.Play(_buttonClickAudioSfx, false);
            var rec = (IRectangleSprite)sender;
            if (rec == null) return;
            for (var i = 0; i < _buttonRecList.Count; i++)
            {
                if (_buttonRecList[i] != rec) continue;
                if (_buttonYellowList[i].Visible)
                {
                    _buttonYellowList[i].Visible = false;
                    _buttonRolloverList[i].Visible = true;
                    _numOfButtonsClicked++;
                }
                else
                {
                    _buttonYellowList[i].Visible = true;
                    _buttonRolloverList[i].Visible = true;
                    _numOfButtonsClicked--;
                }
            }
            // Once a button is lit, replay switches to the done prompt, which also makes the done
            // button flash; skipped in guided mode and when _instruct7 is already the last
            // instruction.
            if (_numOfButtonsClicked > 0)
            {
                if (!AudioManager.GetLastInstruction().Audios.Contains(_instruct7) && !_isInIncorrectState)
                {
                    AudioManager.SetLastInstruction(_instruct7);
                }
            }
                
        }

        /// <summary>
        /// Enables only the first syllable hit area and disables the other four, the starting point
        /// of the left-to-right chain.
        /// </summary>
        private void SetFirstButtonToEnable()
        {
            foreach (var rec in _buttonRecList)
            {
                if (rec == _buttonRecList[0])
                {
                    rec.Enable();
                }
                else
                {
                    rec.Disable();
                }
            }
        }

        /// <summary>
        /// Releases the scene art and hit areas before the reward screen; the done highlight sprite
        /// is released along with its owner.
        /// </summary>
        private void DisposeActivityGraphics()
        {
            _windowBackground.Dispose();
            _transitionDoor.Dispose();
            _background.Dispose();
            foreach (var graphics in _buttonGreenList)
            {
                graphics.Dispose();
            }
            foreach (var rec in _buttonRecList)
            {
                rec.Dispose();
            }
            foreach (var graphics in _buttonRolloverList)
            {
                graphics.Dispose();
            }
            foreach (var graphics in _buttonYellowList)
            {
                graphics.Dispose();
            }
            _doneButton.HighlightSprite.Dispose();
            _doneButton.Dispose();
            _checkmark.Dispose();
            _illustrateHi.Dispose();
            _doneButtonRec.Dispose();
            _windowRec.Dispose();
        }

        /// <summary>
        /// Loads all scene art; each list holds buttons 1 to 5 in order so a list index matches the
        /// hit-area index.
        /// </summary>
        private void InitializeSceneGraphics()
        {
            _windowBackground = InitializeGraphic("CS_window_background");
            _transitionDoor = InitializeGraphic("CS_transitiondoor");
            _background = InitializeGraphic("background");
            //Green Buttons
            _buttonGreen1 = InitializeGraphic("Button_green1");
            _buttonGreen2 = InitializeGraphic("Button_green2");
            _buttonGreen3 = InitializeGraphic("Button_green3");
            _buttonGreen4 = InitializeGraphic("Button_green4");
            _buttonGreen5 = InitializeGraphic("Button_green5");
            _buttonGreenList = new List<IGraphic>
            {
                _buttonGreen1, _buttonGreen2, _buttonGreen3, _buttonGreen4, _buttonGreen5
            };
            //Yellow Buttons
            _buttonYellow1 = InitializeGraphic("Button_yellow1");
            _buttonYellow2 = InitializeGraphic("Button_yellow2");
            _buttonYellow3 = InitializeGraphic("Button_yellow3");
            _buttonYellow4 = InitializeGraphic("Button_yellow4");
            _buttonYellow5 = InitializeGraphic("Button_yellow5");
            _buttonYellowList = new List<IGraphic>
            {
                _buttonYellow1, _buttonYellow2, _buttonYellow3, _buttonYellow4, _buttonYellow5
            };
            //Button Rollovers
            _buttonRollover1 = InitializeGraphic("Button_rollover1");
            _buttonRollover2 = InitializeGraphic("Button_rollover2");
            _buttonRollover3 = InitializeGraphic("Button_rollover3");
            _buttonRollover4 = InitializeGraphic("Button_rollover4");
            _buttonRollover5 = InitializeGraphic("Button_rollover5");
            _buttonRolloverList = new List<IGraphic>
            {
                _buttonRollover1, _buttonRollover2, _buttonRollover3, _buttonRollover4, _buttonRollover5
            };
            //Done Button + Highlight
            _doneButton = InitializeGraphic("CS_donebutton");
            _doneButton.HighlightSprite = InitializeGraphic("CS_donebutton_highlight");
            _checkmark = InitializeGraphic("CS_checkmark");
            _illustrateHi = InitializeGraphic("CS_illustrate_highlight");

        }

        /// <summary>
        /// Loads the shared sound effects and voiceovers once; per-word audio is loaded in
        /// Syllable_State and GetCurrentWordStrings.
        /// </summary>
        private void InitializeSceneAudios()
        {
            //Sound Effects
            _doorOpenSfx = InitializeAudio("doorOpenSfx", AudioType.SpriteSfx);
            _doorCloseSfx = InitializeAudio("doorCloseSfx", AudioType.SpriteSfx);
            _instruct1 = InitializeAudio("CS_intro_esp", AudioType.Voiceover);
            _instruct2 = InitializeAudio("CS_click_esp", AudioType.Voiceover);
            _instruct3 = InitializeAudio("CS_start_esp", AudioType.Voiceover);
            _instruct4 = InitializeAudio("CS_say_esp", AudioType.Voiceover);
            _instruct5 = InitializeAudio("CS_howmany_esp", AudioType.Voiceover);
            _instruct6 = InitializeAudio("CS_again_esp", AudioType.Voiceover);
            _instruct7 = InitializeAudio("CS_done_esp", AudioType.Voiceover);
            _instruct8 = InitializeAudio("CS_incorrect1_esp", AudioType.Voiceover);
            _instruct9 = InitializeAudio("CS_incorrect2_esp", AudioType.Voiceover);
            _instruct10 = InitializeAudio("CS_incorrect3_esp", AudioType.Voiceover);
            _instruct11 = InitializeAudio("CS_incorrect4_esp", AudioType.Voiceover);
            _buttonClickAudioSfx = InitializeAudio("buttonSfx", AudioType.SpriteSfx);
            _correctSfx = InitializeAudio("correctSfx", AudioType.SpriteSfx);
            _incorrectSfx = InitializeAudio("incorrectSfx", AudioType.SpriteSfx);
            _feedbackOneAudio = InitializeAudio("CS_reward1_esp", AudioType.Voiceover);
            _feedbackTwoAudio = InitializeAudio("CS_reward2_esp", AudioType.Voiceover);
            _feedbackThreeAudio = InitializeAudio("CS_reward3_esp", AudioType.Voiceover);
            _randomFeedbackAudios = new List<IAudio>{_feedbackOneAudio, _feedbackTwoAudio, _feedbackThreeAudio};
            _goodJobFeedbackAudio = InitializeAudio("CS_bienhecho_esp", AudioType.Voiceover);
        }

        /// <summary>
        /// Creates five equal 115 by 115 hit areas placed from _rectLocations, plus the done and
        /// window areas; all sit at ZIndex 1 like the scene art.
        /// </summary>
        private void InitializeButtonRectangles()
        {
            var recSize = new Rect(0, 0, 115, 115);
            _button1Rec = InitializeRectangleSprite(recSize);
            _button2Rec = InitializeRectangleSprite(recSize);
            _button3Rec = InitializeRectangleSprite(recSize);
            _button4Rec = InitializeRectangleSprite(recSize);
            _button5Rec = InitializeRectangleSprite(recSize);
            _buttonRecList = new List<IRectangleSprite>
            {
                _button1Rec, _button2Rec, _button3Rec, _button4Rec, _button5Rec 
            };
            for (var i = 0; i < _buttonRecList.Count; i++)
            {
                _buttonRecList[i].Location = _rectLocations[i];
                _buttonRecList[i].ZIndex = 1;
            }
            var doneButtonSize = new Rect(0, 0, 85, 80);
            _doneButtonRec = InitializeRectangleSprite(doneButtonSize);
            _doneButtonRec.Location = _doneButtonLocation;
            _doneButtonRec.ZIndex = 1;

            var windowSize = new Rect(0, 0, 560, 320);
            _windowRec = InitializeRectangleSprite(windowSize);
            _windowRec.Location = _windowRecLocation;
            _windowRec.ZIndex = 1;
        }

        /// <summary>
        /// Plays the door sound without waiting, and makes the current interaction wait for the
        /// 1500-long slide upward.
        /// </summary>
        private void OpenDoor()
        {
            AudioManager.Play(_doorOpenSfx, false);
            StateManager.WaitFor(_transitionDoor.SlideTo(_gateup, 1500));
        }

        /// <summary>
        /// Same as OpenDoor but slides the door back to the origin, covering the scene.
        /// </summary>
        private void CloseDoor()
        {
            AudioManager.Play(_doorCloseSfx, false);
            StateManager.WaitFor(_transitionDoor.SlideTo(_gatedown, 1500));
        }


        /// <summary>
        /// Stores each dataset word as a fourteen-field list keyed by its text, with syllable text
        /// and audio alternating from index 4; a repeated word text makes Dictionary.Add throw.
        /// </summary>
        private void CreateTargetWordDictionary()
        {
            foreach (var word in _data.Words)
            {
                var dataList = new List<string>();
                dataList.Add(word.Word);
                dataList.Add(word.WordGraphic);
                dataList.Add(word.DifficultyLevel.ToString());
                dataList.Add(word.NumLightButtons.ToString());
                dataList.Add(word.SyllableText1);
                dataList.Add(word.SyllableAudio1);
                dataList.Add(word.SyllableText2);
                dataList.Add(word.SyllableAudio2);
                dataList.Add(word.SyllableText3);
                dataList.Add(word.SyllableAudio3);
                dataList.Add(word.SyllableText4);
                dataList.Add(word.SyllableAudio4);
                dataList.Add(word.SyllableText5);
                dataList.Add(word.SyllableAudio5);
                _wordDataListEasy.Add(word.Word);
                _wordDataDictionary.Add(word.Word, dataList);
            }
            // Moves the words at positions 6 and 5 into the hard list, so the dataset needs at
            // least seven words; removing 6 before 5 keeps index 5 on the intended word, and with
            // ten words easy keeps eight and hard holds two, each list shuffled separately.
            _wordDataListHard.Add(_wordDataListEasy[6]);
            _wordDataListHard.Add(_wordDataListEasy[5]);
            _wordDataListEasy.RemoveAt(6);
            _wordDataListEasy.RemoveAt(5);
            _wordDataListEasy.Shuffle(RandomFactory);
		    _wordDataListHard.Shuffle(RandomFactory);
        }
        

        /// <summary>
        /// Picks the word for the current _timesThrough: from the easy list at the same index, or
        /// from the hard list offset by 3, so _timesThrough 3 reads hard entry 0 and 4 reads entry
        /// 1; if the word is missing from the dictionary, the previous word's fields remain.
        /// </summary>
        private void GetCurrentWordStrings()
        {
            List<string> dataList;
            if (_forceEasy)
            {
                if(!_wordDataDictionary.TryGetValue(_wordDataListEasy[_timesThrough], out dataList)) return;
            }
            else
            {
                if(!_wordDataDictionary.TryGetValue(_wordDataListHard[_timesThrough-(CorrectSyllableCountInt - 1)], out dataList)) return;
            }
            _currentWord = dataList[0];
            _currentWordGraphic = InitializeGraphic(dataList[1]);
            _currentWordNumOfSyllables = Convert.ToInt32(dataList[3]);
            // Regroups the fields into five texts followed by five audio names, so syllable i's
            // audio name sits at i + 5.
            _currentWordSyllableTextAndAudio = new List<string>
            {
                dataList[4], dataList[6], dataList[8], dataList[10], dataList[12], 
                dataList[5], dataList[7], dataList[9], dataList[11], dataList[13]
            };
            // Only the first _currentWordNumOfSyllables audios are loaded, appended to the list
            // Correct_State cleared after the last word.
            for (var i = 0; i < _currentWordNumOfSyllables; i++)
            {
                var audio = InitializeAudio(_currentWordSyllableTextAndAudio[i + 5], AudioType.DynamicVoiceover);
                _syllableAudios.Add(audio);
            }
        }

        /// <summary>
        /// Fits the word picture to 200 by 200 before Syllable_State places it.
        /// </summary>
        private void ResizeGraphic(IGraphic icon)
        {
            icon.Resize(200, 200, true, true);
        }
    }
}
