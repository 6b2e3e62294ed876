/*
 * Runs a two-part syllable activity as a state machine, with each state method doing one step per
 * case of StateManager.Interaction. In part one, each dataset word is shown with two blanks. The
 * learner drags the target letter and a vowel tile into them, and the Done button checks the
 * answer. The result is written into _scoring, and a light labelled with the word is switched on.
 * Pressing move-on starts part two, where each recording word is shown, recorded through
 * RecordingManager, played back and stored. _timeThroughFirstPart and _timeThroughSecondPart index
 * the word lists, the light graphics and the label positions in parallel.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SelvoVel.Extensions;
using SelvoVel.Framework;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.Grabasilabas
{
    /// <summary>
    /// An activity whose states are registered by number through the State attribute, so the
    /// constants below are the values passed to StateManager.GoToState.
    /// </summary>
    [ActivityVisibility(ReleaseLevel.Active, ReleaseVisibility.AdminOnline)]
    [ProductFeature(Product.EuclidsSubmarineESPPreview)]
    [ActivitySequenceName("Grabasílabas")]
    public class Grabasilabas : Activity
    {
        #region Fields

        /// <summary>
        /// State ids for part one: the intro, waiting for a placement, and the two outcomes of
        /// pressing Done.
        /// </summary>
        protected const int IntroState = 1;
        protected const int PlacementState = 2;
        protected const int CorrectSelectionState = 3;
        protected const int IncorrectSelectionState = 4;
        /// <summary>
        /// State ids for part two: setup, showing a word, recording, stopping, playback and the
        /// final scoring screen. StopRecordButtonPressEnded and RecordTimeIsOver pass 8 and
        /// StartAndPlayButtonPressEnded passes 9 as literals, so renumbering these also needs those
        /// calls changed.
        /// </summary>
        protected const int SetUpRecordingState = 5;
        protected const int RecordingAState = 6;
        protected const int RecordingBState = 7;
        protected const int ClickPlayButton = 8;
        protected const int ListenToRecording = 9;
        protected const int FinishActivity = 10;

        /// <summary>
        /// Size of the draggable letter tiles and of the word to record; the labels under the
        /// lights use 21 instead.
        /// </summary>
        public const int FontSize = 72;
        /// <summary>
        /// Length of the activity timer that ends a recording by itself if Stop is not pressed.
        /// </summary>
        private const int Timer = 3000;
        /// <summary>
        /// Pause after a wrong answer is revealed. Recording_B_State also waits IncorrectDelayTime
        /// - 1000, which is 2000, before Stop can be pressed.
        /// </summary>
        private const int IncorrectDelayTime = 3000;

        private readonly GrabasilabasDataProvider _dataProvider;
        /// <summary>
        /// Dataset rows loaded in Init; Words feeds part one and WordsToRecord feeds part two.
        /// </summary>
        private GrabasilabasDatasetData _data;
        private int _timeThroughFirstPart;
        private int _timeThroughSecondPart;
        /// <summary>
        /// Counts playbacks of the current recording word. 0 means the first playback has not yet
        /// offered move-on, and Recording_A_State resets it for each word.
        /// </summary>
        private int _timesRecorded;
        private IGraphic _background1, _background2, _background3;
        private IGraphic _wordBox;
        private IGraphic _letterBox;
        private IGraphic _microphone;
        private IGraphic _doneButtonDim, _doneButtonNormal;
        private IGraphic _background1Red, _background1Yellow, _background1Orange, _background1Blue, _background1Purple;
        private IGraphic _background2Red, _background2Yellow, _background2Orange, _background2Blue;
        private IGraphic _background3Red, _background3Yellow, _background3Blue;
        /// <summary>
        /// Lights for the current part, in the same order as the word index. A light is shown by
        /// making it visible, and the list is rebuilt with one fewer light for part two.
        /// </summary>
        private List<IGraphic> _lightGraphics;
        private IButtonSprite _startRecordingButton, _stopRecordingButton, _playRecordingButton;
        /// <summary>
        /// Invisible 80 by 80 hit areas placed over the button art. The Stop button has its own
        /// area, and one shared area works as Record or Play depending on which of those two
        /// buttons is visible.
        /// </summary>
        private IRectangleSprite _stopRecordingRec;
        private IRectangleSprite _startAndPlayRecordingRec;
        private IRectangleSprite _doneButtonRect;
        private IAudio _activityMusic;
        private IAudio _wordAudio;
        private IAudio _wordQuestioAudio;
        private IAudio _instruct1, _instruct2, _instruct3, _instruct6, _instruct7, _instruct9, _instruct10, _instruct11;
        private IAudio _instruct12, _instruct13, _instruct13_2, _instruct14, _instruct15, _instruct16, _instruct17,
            _instruct18, _instruct19, _instruct20, _instruct21;
        private IText _wordToRecordText;
        private IText _correctFirstLetter;
        private IText _correctSecondLetter;
        /// <summary>
        /// Label centres along y = 37 for the 5-light background (part one with five words).
        /// </summary>
        private readonly Point[] _lightLocsOne = new[]
            {
                new Point(115, 37), new Point(260, 37), new Point(405, 37), new Point(545, 37), new Point(690, 37)
            };
        /// <summary>
        /// Label centres for the 4-light background. It is used for part one with four words and
        /// for part two when there are four recording words.
        /// </summary>
        private readonly Point[] _lightLocsTwo = new[]
            {
                new Point(145,37), new Point(315, 37), new Point(487, 37), new Point(660, 37)
            };
        /// <summary>
        /// Label centres for the 3-light background used in part two with three recording words.
        /// </summary>
        private readonly Point[] _lightLocsThree = new[]
            {
                new Point(197, 37), new Point(400, 37), new Point(605, 37)
            };
        private List<IText> _part1LightWords;
        private List<IText> _part2LightWords;
        private List<IText> _letterList;
        /// <summary>
        /// Last result of AssessmentWord.CheckIfWordIsCorrect, one of "both", "first", "second" or
        /// "none". The incorrect state uses it to decide which letters to move out and which
        /// correct letters to animate in.
        /// </summary>
        private string _result;
        /// <summary>
        /// Part-one words in shuffled order; _timeThroughFirstPart indexes into it to pick the
        /// current key of _targetDictionary.
        /// </summary>
        private List<string> _word;
        /// <summary>
        /// The current word's row from _targetDictionary: [0] word, [1] word without target, [2]
        /// target letter, [3] correct second letter.
        /// </summary>
        private List<string> _target;
        private List<string> _recordingWordsList;
        private Dictionary<string, List<string>> _targetDictionary;
        /// <summary>
        /// Vowel tiles offered next to the target letter. FindLetters shuffles this list in place,
        /// so its order changes between runs.
        /// </summary>
        private readonly List<string> _vowels = new List<string>
            {
                "a", "e", "i", "o", "u"
            };
        private AssessmentWord _targetAssessmentBlank;
        /// <summary>
        /// Set when the result was "none": case 4 of the incorrect state animates the first letter,
        /// and case 5 then animates the second.
        /// </summary>
        private bool _moveSecond;
        /// <summary>
        /// False until move-on is pressed at the end of part one; after that, OnMoveOnButton
        /// advances the recording words instead.
        /// </summary>
        private bool _isAtSecondActivityPart;

        /// <summary>
        /// Chooses the prompt that opens the next placement. Only a correct answer sets it, and
        /// only a wrong answer with more words left clears it.
        /// </summary>
        private bool _lastWasCorrect;
        private IActivityTimer _recordWaitTimer;

        /// <summary>
        /// Mastery results keyed by syllable, for example target "m" with second letter "a" gives
        /// "ma_syllable". A repeated syllable overwrites the earlier result, and the dictionary is
        /// passed to SetMasteryScoresData at the end.
        /// </summary>
        private Dictionary<string, bool> _scoring;

        #endregion Fields

        #region Properties

        /// <summary>
        /// The test_ accessors give derived classes read access to private state without exposing
        /// setters.
        /// </summary>
        protected List<IText> test_letterList
        {
            get { return _letterList; }
        }

        protected List<string> test_target
        {
            get { return _target; }
        }

        protected IText test_correctFirstLetter
        {
            get { return _correctFirstLetter; }
        }

        protected IText test_correctSecondLetter
        {
            get { return _correctSecondLetter; }
        }

        protected AssessmentWord test_targetAssessmentBlank
        {
            get { return _targetAssessmentBlank; }
        }

        protected IRectangleSprite test_doneButtonRect
        {
            get { return _doneButtonRect; }
        }

        protected IRectangleSprite test_stopRecordingRec
        {
            get { return _stopRecordingRec; }
        }

        protected IRectangleSprite test_startAndPlayRecordingRec
        {
            get { return _startAndPlayRecordingRec; }
        }

        #endregion Properties

        #region Constructor

        public Grabasilabas(ActivityDependencies dependencies)
            : base(dependencies)
        {
            // The data provider wraps the base class's DynamicDataProvider. It is created once
            // here, while the dataset is read later in Init.
            _dataProvider = new GrabasilabasDataProvider(DynamicDataProvider);
        }

        #endregion Constructor

        #region Activity Methods

        protected override void Init()
        {
            // Loads the rows for the current DataSet and creates empty collections, before any
            // state runs and fills them.
            _data = _dataProvider.GetDatasetData(DataSet);
            _word = new List<string>();
            _target = new List<string>();
            _targetDictionary = new Dictionary<string, List<string>>();
            _part1LightWords = new List<IText>();
            _recordingWordsList = new List<string>();
            _part2LightWords = new List<IText>();
            _scoring = new Dictionary<string, bool>();
        }

        #endregion Activity Methods

        #region Activity States

        [State(IntroState)]
        public void Intro_State()
        {
            // Case 0 loads words, graphics and audio. Case 1 shows the scene and plays the first
            // instruction. Cases 2 and 3 lay out the tiles and wire events, and case 4 hands over
            // to placement.
            switch(StateManager.Interaction)
            {
            case 0:
                DisableUserInput(true);
                // The word list has to be built first, because InitializeBackground picks the
                // 5-light or 4-light set from _targetDictionary.Count.
                InitializePart1WordList(); // initialize word lists
                InitializeBackground(); // initializes background graphics
                InitializePart1Audios(); // initializes all audios
                _letterList = FindLetters();
                // The Done hit area is an 80 by 80 rectangle placed over the check button art.
                var rectangle = new Rect(0, 0, 80, 80);
                _doneButtonRect = InitializeRectangleSprite(rectangle); // initializes the done button
                _doneButtonRect.Location = new Point(641, 161);
                break;
            case 1:
                // Each light starts hidden at the origin; SetWordAndLight reveals them one at a
                // time by index.
                for(int i = 0; i < _lightGraphics.Count; i++) // make sure that all lights are hidden 
                {
                    _lightGraphics[i].Location = Point.Origin;
                    _lightGraphics[i].Visible = false;
                }
                _doneButtonDim.Location = Point.Origin; // make sure that done buttons are hidden or whatever
                _doneButtonNormal.Location = Point.Origin;
                // The dim Done button shows until both blanks are filled, and then CheckBlanks
                // swaps in the lit one.
                _doneButtonDim.Visible = true;
                _doneButtonNormal.Visible = false;
                AudioManager.PlaySfx(_activityMusic, 0.25f, true, false);
                // if 4 words to match, we need the 4 light background
                if(_targetDictionary.Count == 5)
                    _background1.Location = new Point(0, 0);
                else
                    _background2.Location = new Point(0, 0);
                // The word box and letter box are drawn at the origin, the same as the
                // backgrounds.
                _wordBox.Location = new Point(0, 0);
                _letterBox.Location = new Point(0, 0);
                StateManager.WaitFor(AudioManager.Play(_instruct1));
                break;
            case 2:
                // Tiles need their font size before EvenlyDistribute so the spacing uses their
                // final widths. Six tiles (the target letter plus five vowels) are spread from x
                // 140 to 640 at y 290.
                foreach(var text in _letterList)
                {
                    text.FontSize = FontSize;
                    text.SetColor(Colors.Black);
                }
                _letterList.EvenlyDistribute(new Point(140, 290), new Point(640, 290));
                break;
            case 3:
                // ZIndex 1 keeps dragged tiles above the boxes, and a centred reg point makes a
                // tile's Location its centre, which LetterMoveEnded's distance checks rely on.
                foreach(var text in _letterList)
                {
                    text.Enable();
                    text.Dragging.IsEnabled = true;
                    text.ZIndex = 1;
                    text.CenterRegPoint();
                }
                foreach(var letter in _letterList)
                {
                    letter.PressBegan += LetterMoveBegan;
                    letter.PressEnded += LetterMoveEnded;
                }
                _doneButtonRect.Enable();
                _doneButtonRect.PressBegan += DoneButtonPressBegan;
                _doneButtonRect.Pressed += DoneButtonPressEnded;
                break;
            case 4:
                StateManager.GoToState(PlacementState);
                break;
            default:
                StateManager.RepeatInteraction();
                break;
            }
        }

        [State(PlacementState)]
        public void Placement_State()
        {
            switch(StateManager.Interaction)
            {
            case 0:
                // The general placement instruction plays only before the first word.
                if(_timeThroughFirstPart == 0)
                    StateManager.WaitFor(AudioManager.Play(_instruct2));
                // Looks up the current shuffled word's row into _target. On a miss, TryGetValue
                // sets _target to null and this step returns without building the blanks.
                if(!_targetDictionary.TryGetValue(_word[_timeThroughFirstPart], out _target))
                    return;
                // The assessment word is built from the word without its syllable and the full
                // word, and is then centred at x 390 with its top at y 170.
                _targetAssessmentBlank = new AssessmentWord(this, _target[1], _target[0]);
                _targetAssessmentBlank.EnableFirstBlank();
                _targetAssessmentBlank.EnableSecondBlank();

                _targetAssessmentBlank.Location = new Point(390 - _targetAssessmentBlank.Width / 2, 170);
                // The light label for this word is created now but stays unplaced until
                // SetWordAndLight positions it.
                _part1LightWords.Add(InitializeText(_target[0]));

                // Pronunciation clips are looked up by the full word as "gs_<word>_esp" and
                // "gs_<word>_question_esp".
                _wordAudio = InitializeAudio("gs_" + _target[0] + "_esp", waitForDownload: true,
                                             audioType: AudioType.Pronunciation);
                _wordQuestioAudio = InitializeAudio("gs_" + _target[0] + "_question_esp",
                                                        waitForDownload: true,
                                                        audioType: AudioType.Pronunciation);
                break;
            case 1:
                // After a correct answer the next word is introduced with instruction 7, and
                // otherwise with instruction 3.
                if(_lastWasCorrect)
                    StateManager.WaitFor(AudioManager.Play(_instruct7));
                else
                    StateManager.WaitFor(AudioManager.Play(_instruct3));
                break;
            case 2:
                StateManager.WaitFor(AudioManager.Play(_wordAudio));
                // The replay prompt repeats instruction 3, the word and instruction 2.
                AudioManager.SetLastInstruction(new AudioSequence(_instruct3, _wordAudio, _instruct2));
                // Done stays disabled until CheckBlanks finds both blanks filled.
                _doneButtonRect.Disable();
                // Hidden copies of the correct tiles are made now, so the incorrect state can
                // animate them into the blanks.
                AssignFirstAndSecondCorrectLetters();
                break;
            case 3:
                EnableUserInput();
                break;
            default:
                StateManager.RepeatInteraction();
                break;
            }
        }

        [State(CorrectSelectionState)]
        public void Correct_Selection_State()
        {
            switch(StateManager.Interaction)
            {
            case 0:
                DisableUserInput(true);
                // Joins the target letter and the correct second letter, _target[2] and
                // _target[3], into the scoring key.
                var syllable = new StringBuilder();
                for(var i = 2; i < _target.Count; i++)
                    syllable.Append(_target[i]);
                _scoring[syllable + "_syllable"] = true;
                StateManager.WaitFor(AudioManager.Play(new AudioSequence(_instruct6, _wordAudio)));
                break;
            case 1:
                SetWordAndLight();
                break;
            case 2:
                _lastWasCorrect = true; // so that we know the answer was correct
                _targetAssessmentBlank.Dispose();
                // With five words, indices 0 to 4 are used, and word 4 ends part one instead of
                // returning to placement.
                if(_timeThroughFirstPart < _targetDictionary.Count - 1)
                {
                    _timeThroughFirstPart++;
                    StateManager.GoToState(PlacementState);
                }
                else
                {
                    EndofPart1();
                }
                // Runs after the state change is requested, so the copies are freed before
                // placement makes new ones.
                DisposeFirstAndSecondCorrectLetters();
                break;
            default:
                StateManager.RepeatInteraction();
                break;
            }
        }

        [State(IncorrectSelectionState)]
        public void Incorrect_Selection_State()
        {
            switch(StateManager.Interaction)
            {
            case 0:
                DisableUserInput(true);
                var syllable = new StringBuilder();
                for(var i = 2; i < _target.Count; i++)
                    syllable.Append(_target[i]);
                _scoring[syllable + "_syllable"] = false;
                StateManager.WaitFor(AudioManager.Play(new AudioSequence(_instruct10, _wordAudio)));
                break;
            case 1:
                // Slides out, then fades, the letters the learner placed. _result tells
                // AssessmentWord which blanks were wrong.
                StateManager.WaitFor(_targetAssessmentBlank.MoveLetters("out", _result));
                break;
            case 2:
                StateManager.WaitFor(_targetAssessmentBlank.FadeOutLetters(_result));
                break;
            case 3:
                // A dataset second letter "ú" has no matching tile, so for a wrong second blank
                // ("none" or "first") an "ú" copy is created over the "u" tile.
                _moveSecond = false;
                foreach(var letter in _letterList)
                {
                    if(letter.GetText() != "u" || _target[3] != "ú") continue;
                    if(_result != "none" && _result != "first") continue;
                    _correctSecondLetter = InitializeText("ú");
                    SetUpLetter(_correctSecondLetter, letter);
                }
                break;
            case 4:
                // Each target is the blank's location plus half the letter's size, since the
                // letter's reg point is its centre. "none" moves the first letter now and the
                // second in case 5. "first" (only the first right) moves the second, and "second"
                // moves the first.
                if(_result == "none")
                {
                    StateManager.WaitFor(_correctFirstLetter.MoveTo(new Point(_targetAssessmentBlank.GetFirstBlankLocation().X + _correctFirstLetter.Width / 2, _targetAssessmentBlank.GetFirstBlankLocation().Y + _correctFirstLetter.Height / 2), 500));
                    _correctFirstLetter.Highlight();
                    _moveSecond = true;
                }
                else if(_result == "first")
                {
                    StateManager.WaitFor(_correctSecondLetter.MoveTo(new Point(_targetAssessmentBlank.GetSecondBlankLocation().X + _correctSecondLetter.Width / 2, _targetAssessmentBlank.GetSecondBlankLocation().Y + _correctSecondLetter.Height / 2), 500));
                    _correctSecondLetter.Highlight();
                }
                else if(_result == "second")
                {
                    StateManager.WaitFor(_correctFirstLetter.MoveTo(new Point(_targetAssessmentBlank.GetFirstBlankLocation().X + _correctFirstLetter.Width / 2, _targetAssessmentBlank.GetFirstBlankLocation().Y + _correctFirstLetter.Height / 2), 500));
                    _correctFirstLetter.Highlight();
                }
                break;
            case 5:
                if(_moveSecond)
                {
                    StateManager.WaitFor(_correctSecondLetter.MoveTo(new Point(_targetAssessmentBlank.GetSecondBlankLocation().X + _correctSecondLetter.Width / 2, _targetAssessmentBlank.GetSecondBlankLocation().Y + _correctSecondLetter.Height/2), 500));
                    _correctSecondLetter.Highlight();
                }
                break;
            case 6:
                // Moves the blank letters back in after the correct copies have landed.
                StateManager.WaitFor(_targetAssessmentBlank.MoveLetters("in", _result));
                break;
            case 7:
                // The wrong word still gets its light and label; the pause lets the learner see
                // the corrected word.
                SetWordAndLight();
                StateManager.WaitFor(Delay(IncorrectDelayTime));
                break;
            case 8:
                // The "try the next one" prompt is skipped on the last word, because part one ends
                // right after.
                if(_timeThroughFirstPart < _targetDictionary.Count - 1)
                {
                    StateManager.WaitFor(AudioManager.Play(_instruct11));
                    _lastWasCorrect = false;
                }
                break;
            case 9:
                // Cleanup and advancing here mirror the correct state's last step.
                DisposeFirstAndSecondCorrectLetters();
                _targetAssessmentBlank.Dispose();
                if(_timeThroughFirstPart < _targetDictionary.Count - 1)
                {
                    _timeThroughFirstPart++;
                    StateManager.GoToState(PlacementState);
                }
                else
                {
                    EndofPart1();
                }
                break;
            default:
                StateManager.RepeatInteraction();
                break;
            }
        }

        [State(SetUpRecordingState)]
        public void Set_Up_Recording_State()
        {
            switch(StateManager.Interaction)
            {
            case 0:
                // The recording list is built before the part-one visuals are torn down, and it is
                // shuffled later in case 2.
                DisableUserInput(true);
                CreateRecordingWordList(); // create the final recording word list

                _letterBox.Dispose(); // get rid of the letter background
                _doneButtonRect.Dispose();
                _doneButtonDim.Dispose();
                _doneButtonNormal.Dispose();
                _doneButtonNormal.HighlightSprite.Dispose();
                foreach(var text in _part1LightWords)
                    text.Dispose();
                foreach(var text in _letterList)
                    text.Dispose();

                // Part two has one fewer light than part one: five words switch to the 4-light
                // background2 set, and four words switch to the 3-light background3 set. The new
                // lights are indexed by _timeThroughSecondPart, so the recording list should match
                // that light count.
                if(_targetDictionary.Count == 5)
                {
                    foreach(var graphic in _lightGraphics)
                        graphic.Dispose();
                    _lightGraphics = null;
                    // create new light graphics for part 2
                    _background2 = InitializeGraphic("background2");
                    _background2Red = InitializeGraphic("button1_2");
                    _background2Yellow = InitializeGraphic("button2_2");
                    _background2Orange = InitializeGraphic("button3_2");
                    _background2Blue = InitializeGraphic("button4_2");
                    _lightGraphics = new List<IGraphic>
                    {
                        _background2Red,
                        _background2Yellow,
                        _background2Orange,
                        _background2Blue
                    };
                }
                else
                {
                    foreach(var graphic in _lightGraphics)
                        graphic.Dispose();
                    _lightGraphics = null;
                    // create new light graphics for part 2
                    _background3 = InitializeGraphic("background3");
                    _background3Red = InitializeGraphic("button1_3");
                    _background3Yellow = InitializeGraphic("button2_3");
                    _background3Blue = InitializeGraphic("button3_3");
                    _lightGraphics = new List<IGraphic>
                    {
                        _background3Red,
                        _background3Yellow,
                        _background3Blue
                    };
                }
                _startRecordingButton = InitializeButtonSprite("recordbtn", "recordbtn_hi", "recordbtn_dim");
                _stopRecordingButton = InitializeButtonSprite("stopbtn", "stopbtn_hi", "stopbtn_dim");
                _playRecordingButton = InitializeButtonSprite("playbtn", "playbtn_hi", "playbtn_dim");
                // Both hit areas are 80 by 80, and case 1 places them at x 287 (Stop) and x 410
                // (Record/Play) at y 300.
                var rectangle = new Rect(0, 0, 80, 80);
                _startAndPlayRecordingRec = InitializeRectangleSprite(rectangle);
                _stopRecordingRec = InitializeRectangleSprite(rectangle);
                _microphone = InitializeGraphic("microphone");
                break;
            case 1:
                // move everything
                _stopRecordingRec.Location = new Point(287, 300);
                _startAndPlayRecordingRec.Location = new Point(410, 300);
                // The microphone starts below the scene at y 400 and slides up to the origin in
                // case 2.
                _microphone.Location = new Point(0, 400);
                _stopRecordingButton.Location = Point.Origin;
                _startRecordingButton.Location = Point.Origin;
                _playRecordingButton.Location = Point.Origin;
                foreach(var graphic in _lightGraphics)
                {
                    graphic.Location = Point.Origin;
                    graphic.Visible = false;
                }
                // The part-one background is disposed only after the part-two background is
                // positioned. In the four-word branch, this disposes the part-one background2 that
                // the new background3 replaces.
                if(_targetDictionary.Count == 5)
                {
                    _background2.Location = Point.Origin;
                    _background1.Dispose();
                }
                else
                {
                    _background3.Location = Point.Origin;
                    _background2.Dispose();
                }
                // Part two draws the word to record over the word box, so the box is raised to
                // ZIndex 1.
                _wordBox.ZIndex = 1; // so that it is in front of the blue box in the back
                InitializePart2Audios();
                break;
            case 2:
                _recordingWordsList.Shuffle(RandomFactory);
                // Pressing Stop only highlights it; StopRecordButtonPressEnded does the work when
                // the press ends.
                _stopRecordingRec.PressBegan += delegate { _stopRecordingButton.Highlight(); };
                _stopRecordingRec.PressEnded += StopRecordButtonPressEnded;
                _startAndPlayRecordingRec.PressBegan += StartPlayRecordButtonPressBegan;
                _startAndPlayRecordingRec.PressEnded += StartAndPlayButtonPressEnded;
                _microphone.MoveTo(Point.Origin, 750);
                break;
            case 3:
                StateManager.GoToState(RecordingAState);
                break;
            default:
                StateManager.RepeatInteraction();
                break;
            }
        }

        [State(RecordingAState)]
        public void Recording_A_State()
        {
            switch(StateManager.Interaction)
            {
            case 0:
                DisableUserInput(true); // can't press anything
                // Each new word starts before any playback, so the first playback offers
                // re-recording and move-on.
                _timesRecorded = 0;
                _stopRecordingRec.Disable();
                _stopRecordingButton.ShowDepressed();
                _playRecordingButton.Visible = false;
                _startRecordingButton.Visible = true;
                _startRecordingButton.ShowDepressed();
                _startAndPlayRecordingRec.Enable();
                // From the second word on, the previous word fades out here and is disposed in the
                // next step.
                if(_timeThroughSecondPart > 0)
                {
                    StateManager.WaitFor(_wordToRecordText.FadeOut(250));
                }
                if(_startRecordingButton.IsFlashing)
                {
                    _startRecordingButton.StopFlashing();
                }
                break;
            case 1:
                if(_timeThroughSecondPart > 0)
                {
                    _wordToRecordText.Dispose(); // dispose of it
                }
                break;
            case 2:
                _wordToRecordText = InitializeText(_recordingWordsList[_timeThroughSecondPart]);
                _wordToRecordText.FontSize = FontSize;
                _wordToRecordText.SetColor(Colors.Black);
                _wordToRecordText.Opacity = 0;
                // The word starts invisible at y 100 and, in case 3, slides down 110 to y 210
                // while fading in.
                _wordToRecordText.Location = new Point(390, 100);
                _wordToRecordText.CenterRegPoint(false, true, false);
                _wordToRecordText.ZIndex = 1;
                break;
            case 3:
                _wordToRecordText.MoveTo(new Point(_wordToRecordText.X, _wordToRecordText.Y+110), 750);
                _wordToRecordText.FadeIn(750);
                break;
            case 4:
                // The introductory recording prompt plays for the first word only.
                if(_timeThroughSecondPart == 0)StateManager.WaitFor(AudioManager.Play(_instruct12));
                break;
            case 5:
                // The first word teaches the buttons by flashing Record during instruction 13a and
                // then Stop during 13b. Later words play instruction 21, and the replay prompt is
                // still set to 13a.
                if(_timeThroughSecondPart == 0)
                {
                    _startRecordingButton.StartFlashing();
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct13));
                }
                else
                {
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct21));
                    AudioManager.SetLastInstruction(_instruct13);
                }
                break;
            case 6:
                if(_timeThroughSecondPart == 0)
                {
                    _startRecordingButton.StopFlashing();
                    _startRecordingButton.ShowDepressed();
                    _stopRecordingButton.StartFlashing();
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct13_2));
                    AudioManager.SetLastInstruction(_instruct13);
                }
                break;
            case 7:
                if(_stopRecordingButton.IsFlashing)
                {
                    _stopRecordingButton.StopFlashing();
                    _stopRecordingButton.ShowDepressed();
                }
                // Record flashes whenever the learner is left to act, and the press handler stops
                // it.
                _startRecordingButton.StartFlashing();
                EnableUserInput();
                break;
            default:
                StateManager.RepeatInteraction();
                break;
            }
        }

        [State(RecordingBState)]
        public void Recording_B_State()
        {
            switch(StateManager.Interaction)
            {
            case 0:
                // Move-on may still be enabled after the first playback; it is turned off so it
                // cannot advance during recording.
                if(NavBar.IsButtonEnabled(NavBarButton.move_on)) // disable next button if on
                {
                    NavBar.StopFlashing(NavBarButton.move_on);
                    NavBar.DisableButton(NavBarButton.move_on);
                }
                DisableUserInput(true);
                AudioManager.InterruptAudio();
                // Recordings are keyed by the word with accents removed; playback and
                // GetRawAudioData use the same key.
                RecordingManager.Start(RemoveAccents(_recordingWordsList[_timeThroughSecondPart])); // start recording
                _startAndPlayRecordingRec.Disable();
                _playRecordingButton.Visible = true;
                _startRecordingButton.Visible = false;
                _playRecordingButton.ShowDepressed();
                // The timer is created stopped and is started in case 1. Stop is locked for the
                // first 2000 of the recording, and then the timer can end the recording after 3000
                // more.
                _recordWaitTimer = InitializeActivityTimer(Timer, RecordTimeIsOver, false);
                StateManager.WaitFor(Delay(IncorrectDelayTime - 1000));
                break;
            case 1:
                _stopRecordingButton.ShowNormal();
                _stopRecordingRec.Enable();
                _recordWaitTimer.Start();
                EnableUserInput();
                break;
            default:
                StateManager.RepeatInteraction();
                break;
            }
        }

        [State(ClickPlayButton)]
        public void Click_Play_Button()
        {
            switch(StateManager.Interaction)
            {
            case 0:
                DisableUserInput(true);
                // Stopping here covers both a Stop press and the timer running out, since both go
                // to this state.
                RecordingManager.Stop();
                StateManager.WaitFor(AudioManager.PlayInstruction(_instruct14));
                _startAndPlayRecordingRec.Enable();
                _playRecordingButton.ShowNormal();
                _stopRecordingButton.ShowDepressed();
                _stopRecordingRec.Disable();
                break;
            case 1:
                _playRecordingButton.StartFlashing();
                break;
            case 2:
                EnableUserInput();
                break;
            default:
                StateManager.RepeatInteraction();
                break;
            }
        }

        [State(ListenToRecording)]
        public void Listen_To_Recording()
        {
            switch(StateManager.Interaction)
            {
            case 0:
                DisableUserInput(true);
                // The timer is not needed once playback starts, and a new one is created on each
                // Record press.
                _recordWaitTimer.Dispose(); // destroy the timer
                AudioManager.InterruptAudioSequence();
                // make the play button just show normal
                if(_playRecordingButton.IsFlashing)
                {
                    _playRecordingButton.StopFlashing();
                    _playRecordingButton.ShowDepressed();
                }
                StateManager.WaitFor(RecordingManager.PlayRecording(RemoveAccents(_recordingWordsList[_timeThroughSecondPart])));
                break;
            case 1:
                // The second playback of a word moves on by itself, the same way as
                // OnMoveOnButton. The first playback instead offers Record again, through
                // instruction 17, and also move-on.
                if(_timesRecorded > 0)
                {
                    if(_timeThroughSecondPart < _recordingWordsList.Count - 1)
                    {
                        // if there's an extra next button
                        NavBar.StopFlashing(NavBarButton.move_on);
                        NavBar.DisableButton(NavBarButton.move_on);
                        NavBar.LegacyHide();
                        Part2LetterLightAppear();
                        StoreAudioRecording();
                        _timeThroughSecondPart++;
                        StateManager.GoToState(RecordingAState);
                    }
                    else
                    {
                        StateManager.GoToState(FinishActivity);
                    }
                }
                else
                {
                    StateManager.WaitFor(AudioManager.Play(_instruct17));
                    _startRecordingButton.Visible = true;
                    _startRecordingButton.ShowNormal();
                    _playRecordingButton.Visible = false;
                    _startRecordingButton.StartFlashing();
                }
                break;
            case 2:
                // Happens once per word: the move-on button is offered and _timesRecorded becomes
                // 1, so the next playback moves on.
                if(_timesRecorded == 0)
                {
                    AudioManager.PlayInstruction(_instruct20);
                    _startRecordingButton.StopFlashing();
                    NavBar.EnableButton(NavBarButton.move_on, false);
                    NavBar.LegacyShow();
                    NavBar.StartFlashing(NavBarButton.move_on);
                    _timesRecorded++;
                }
                break;
            case 3:
                EnableUserInput();
                break;
            default:
                StateManager.RepeatInteraction();
                break;
            }
        }

        [State(FinishActivity)]
        public void Finish_Activity()
        {
            switch(StateManager.Interaction)
            {
            case 0:
                // The last word's light and recording are stored here, because advancing to
                // FinishActivity skips StoreAudioRecording.
                if(_startRecordingButton.IsFlashing)
                {
                    _startRecordingButton.StopFlashing();
                }
                _startRecordingButton.Visible = false;
                DisableUserInput(true);
                NavBar.StopFlashing(NavBarButton.move_on);
                NavBar.DisableButton(NavBarButton.move_on);
                Part2LetterLightAppear();
                StoreAudioRecording();
                _instruct15 = InitializeAudio("gs_15_esp", waitForDownload: true);
                _instruct16 = InitializeAudio("gs_16_esp", waitForDownload: true);
                break;
            case 1:
                _stopRecordingRec.Disable();
                _startAndPlayRecordingRec.Disable();
                _stopRecordingButton.ShowDepressed();
                _playRecordingButton.ShowDepressed();
                StateManager.WaitFor(AudioManager.Play(_instruct15));
                // Hands all syllable results from part one to the data viewer.
                SetMasteryScoresData(_scoring); // set scoring data for data viewer
                break;
            case 2:
                // The star button ends the activity; LetsGo cleans up before the base class
                // continues.
                NavBar.EnableButton(NavBarButton.star, false);
                NavBar.LegacyShow();
                NavBar.StartFlashing(NavBarButton.star);
                AudioManager.PlayInstruction(_instruct16);
                break;
            case 3:
                EnableUserInput();
                break;
            default:
                StateManager.RepeatInteraction();
                break;
            }
        }

        #endregion Activity States

        #region Event Methods

        /// <summary>
        /// Move-on has two roles. The first press leaves part one for the recording setup. Later
        /// presses store the current recording, show its light and go to the next word, or finish
        /// after the last word.
        /// </summary>
        public override void OnMoveOnButton()
        {
            if(!_isAtSecondActivityPart)
            {
                _isAtSecondActivityPart = true;
                NavBar.StopFlashing(NavBarButton.move_on);
                NavBar.DisableButton(NavBarButton.move_on);
                NavBar.LegacyHide();
                StateManager.GoToState(SetUpRecordingState);
            }
            else
            {
                if(_timeThroughSecondPart < _recordingWordsList.Count - 1)
                {
                    NavBar.StopFlashing(NavBarButton.move_on);
                    NavBar.DisableButton(NavBarButton.move_on);
                    NavBar.LegacyHide();
                    Part2LetterLightAppear();
                    StoreAudioRecording();
                    _timeThroughSecondPart++;
                    StateManager.GoToState(RecordingAState);
                }
                else
                {
                    StateManager.GoToState(FinishActivity);
                }
            }
        }

        public override void LetsGo()
        {
            // Part-two visuals are disposed before base.LetsGo, which runs the base class's
            // continuation.
            DisposeFinalElements(); // dispose of all elements at the end
            base.LetsGo();
        }

        #endregion Event Methods

        #region Callback Methods

        #region Recording Buttons

        /// <summary>
        /// The shared hit area highlights whichever of Record or Play is visible.
        /// </summary>
        private void StartPlayRecordButtonPressBegan(object sender, PressEventArgs args)
        {
            // highlight the depressed button
            if(_startRecordingButton.Visible)
            {
                _startRecordingButton.Highlight();
            }
            else if(_playRecordingButton.Visible)
            {
                _playRecordingButton.Highlight();
            }
        }

        private void StopRecordButtonPressEnded(object sender, PressEventArgs args)
        {
            _recordWaitTimer.Stop();
            _stopRecordingButton.Unhighlight();
            // 8 is ClickPlayButton: the recording stops and Play becomes available.
            StateManager.GoToState(8);
        }

        /// <summary>
        /// Fires if Stop was not pressed within the timer period and ends the recording the same
        /// way.
        /// </summary>
        private void RecordTimeIsOver(object sender, ActivityTimerEventArgs args)
        {
            StateManager.GoToState(8);
        }

        /// <summary>
        /// Record and Play share one hit area, and the visible button decides the action. Record
        /// starts RecordingBState, and Play goes to 9, ListenToRecording.
        /// </summary>
        private void StartAndPlayButtonPressEnded(object sender, PressEventArgs args)
        {
            if(_startRecordingButton.Visible)
            {
                if(_startRecordingButton.IsFlashing)
                {
                    _startRecordingButton.StopFlashing();
                }
                _startRecordingButton.Unhighlight();
                StateManager.GoToState(RecordingBState);
            }
            else if(_playRecordingButton.Visible)
            {
                _playRecordingButton.Unhighlight();
                StateManager.GoToState(9);
            }
        }

        #endregion Recording Buttons

        #region Assessment Blanks/Letters

        private void DoneButtonPressBegan(object sender, PressEventArgs args)
        {
            _doneButtonNormal.StopFlashing();
            _doneButtonNormal.Highlight();
        }

        /// <summary>
        /// The syllable is correct only when both blanks match the target letter and the second
        /// letter ("both"). Any other result goes to the incorrect state, which uses _result.
        /// </summary>
        private void DoneButtonPressEnded(object sender, PressEventArgs args)
        {
            _doneButtonNormal.Unhighlight();
            _result = _targetAssessmentBlank.CheckIfWordIsCorrect(_target[2], _target[3]);
            if(_result == "both")
            {
                StateManager.GoToState(CorrectSelectionState);
            }
            else
            {
                StateManager.GoToState(IncorrectSelectionState);
            }
        }

        /// <summary>
        /// Saves the tile's home position only on its first press, so later drags always return to
        /// the original spot in the row.
        /// </summary>
        private void LetterMoveBegan(object sender, PressEventArgs args)
        {
            var letter = sender as IText;
            if(letter == null) return;
            if(!letter.Vars.ContainsKey("location"))
                letter.Vars["location"] = letter.Location;
            letter.Highlight();
        }

        /// <summary>
        /// On a drop over either blank, the tile goes into whichever blank is nearer. The second
        /// blank is measured from its location plus its letter width, and a tie picks the second
        /// blank. The tile then jumps home, and the assessment word is re-centred, since filling a
        /// blank can change its width.
        /// </summary>
        private void LetterMoveEnded(object sender, PressEventArgs args)
        {
            var letter = sender as IText;
            if(letter == null) return;
            letter.Unhighlight();
            if(_targetAssessmentBlank.IsCollidingWithFirstBlank(letter) || _targetAssessmentBlank.IsCollidingWithSecondBlank(letter))
            {
                if(letter.Location.DistanceFrom(_targetAssessmentBlank.GetFirstBlankLocation()) >= letter.Location.DistanceFrom(new Point(_targetAssessmentBlank.GetSecondBlankLocation().X + _targetAssessmentBlank.GetSecondBlankLetterWidth(), _targetAssessmentBlank.GetSecondBlankLocation().Y)))
                {
                    // The second blank also gets the expected second letter, so AssessmentWord can
                    // compare a "u" tile with "ú".
                    _targetAssessmentBlank.SetSecondBlankWithLetter(letter, _target[3]);
                    letter.Location = (Point)letter.Vars["location"];
                    _targetAssessmentBlank.Location = new Point(390 - _targetAssessmentBlank.Width / 2, 170);
                    CheckBlanks();
                }
                else if(letter.Location.DistanceFrom(_targetAssessmentBlank.GetFirstBlankLocation()) < letter.Location.DistanceFrom(new Point(_targetAssessmentBlank.GetSecondBlankLocation().X + _targetAssessmentBlank.GetSecondBlankLetterWidth(), _targetAssessmentBlank.GetSecondBlankLocation().Y)))
                {
                    _targetAssessmentBlank.SetFirstBlankWithLetter(letter);
                    letter.Location = (Point)letter.Vars["location"];
                    _targetAssessmentBlank.Location = new Point(390 - _targetAssessmentBlank.Width / 2, 170);
                    CheckBlanks();
                }
            }
            if(!_targetAssessmentBlank.IsCollidingWithSecondBlank(letter) && !_targetAssessmentBlank.IsCollidingWithSecondBlank(letter))
            {
                // Eases the tile back over 500 with quartInOut, to the home position saved in
                // LetterMoveBegan.
                ReturnAnswerToInitialLocation(letter);
            }
        }

        #endregion Assessment Blanks/Letters

        #endregion Callback Methods

        #region Other Methods

        /// <summary>
        /// Null checks cover words where no matching tile was found, so a copy was never created.
        /// </summary>
        private void DisposeFirstAndSecondCorrectLetters()
        {
            if(_correctFirstLetter != null)
                _correctFirstLetter.Dispose();
            if(_correctSecondLetter != null)
                _correctSecondLetter.Dispose();
        }

        /// <summary>
        /// Makes invisible copies of the tiles that match the target letter and the second letter,
        /// sharing their position and style. When the second letter is "ú", the plain "u" tile
        /// stands in. A later match overwrites the field, so duplicate tiles keep only the last
        /// copy.
        /// </summary>
        private void AssignFirstAndSecondCorrectLetters()
        {
            foreach (var letter in _letterList)
            {
                if(letter.GetText() == _target[2])
                {
                    _correctFirstLetter = InitializeText(letter.GetText());
                    SetUpLetter(_correctFirstLetter, letter);
                }
                else if(letter.GetText() == _target[3])
                {
                    _correctSecondLetter = InitializeText(letter.GetText());
                    SetUpLetter(_correctSecondLetter, letter);
                }
                else if(letter.GetText() == "u" && _target[3] == "ú")
                {
                    _correctSecondLetter = InitializeText("u");
                    SetUpLetter(_correctSecondLetter, letter);
                }
            }
        }

        /// <summary>
        /// Called after every drop into a blank. Once both blanks are filled it asks the question,
        /// enables Done and flashes the lit button, and it does nothing until then.
        /// </summary>
        private void CheckBlanks()
        {
            if(_targetAssessmentBlank.BothBlanksHaveLetters())
            {
                AudioManager.Play(new AudioSequence(_instruct18, _wordQuestioAudio, _instruct19));
                AudioManager.SetLastInstruction(_instruct19);
                _doneButtonRect.Enable();
                _doneButtonDim.Visible = false;
                _doneButtonNormal.Visible = true;
                _doneButtonNormal.StartFlashing();
            }
        }

        /// <summary>
        /// Copies position, size, colour and reg point so the copy sits exactly over the tile it
        /// mirrors, and gives it a blue highlight.
        /// </summary>
        private void SetUpLetter(IText correctLetter, IText letter)
        {
            correctLetter.Location = letter.Location;
            correctLetter.FontSize = letter.FontSize;
            correctLetter.SetColor(letter.GetColor());
            correctLetter.SetHighlightColor(100, 100, 250);
            correctLetter.RegPoint = letter.RegPoint;
        }

        /// <summary>
        /// Places the current word's label under the light with the same index and shows that
        /// light. Five words use the 5-light positions, and otherwise the 4-light ones.
        /// </summary>
        private void SetWordAndLight()
        {
            _part1LightWords[_timeThroughFirstPart].FontSize = 21;
            _part1LightWords[_timeThroughFirstPart].SetColor(Colors.Black);
            _part1LightWords[_timeThroughFirstPart].Location = _targetDictionary.Count == 5
                                                                   ? _lightLocsOne[_timeThroughFirstPart]
                                                                   : _lightLocsTwo[_timeThroughFirstPart];
            _part1LightWords[_timeThroughFirstPart].CenterRegPoint(false, true, false);
            _lightGraphics[_timeThroughFirstPart].Visible = true;
        }

        /// <summary>
        /// The raw audio is read with the accent-free key, while the stored name keeps the accented
        /// word.
        /// </summary>
        private void StoreAudioRecording()
        {
            StoreRecordings(new RecordingInfo
            {
                RawAudioData = RecordingManager.GetRawAudioData(RemoveAccents(_recordingWordsList[_timeThroughSecondPart])),
                RecordingName = "Grabasílabas - " + _recordingWordsList[_timeThroughSecondPart]
            });
        }

        /// <summary>
        /// The background to dispose is chosen by the recording count: four words mean background2
        /// and any other count means background3.
        /// </summary>
        private void DisposeFinalElements()
        {
            _wordBox.Dispose();
            if(_recordingWordsList.Count == 4)
            {
                _background2.Dispose();
            }
            else
            {
                _background3.Dispose();
            }
            _wordToRecordText.Dispose();
            foreach(var graphic in _lightGraphics)
            {
                graphic.Dispose();
            }
            _playRecordingButton.Dispose();
            _stopRecordingButton.Dispose();
            _startRecordingButton.Dispose();
            _startAndPlayRecordingRec.Dispose();
            _stopRecordingRec.Dispose();
            _microphone.Dispose();
            foreach(var text in _part2LightWords)
            {
                text.Dispose();
            }
        }

        /// <summary>
        /// Shows the light for the current recording word and adds a label copied from the word on
        /// screen. Four recording words use the 4-light positions, and any other count uses the
        /// 3-light ones, so a count above four or three would overrun the arrays.
        /// </summary>
        private void Part2LetterLightAppear()
        {
            _lightGraphics[_timeThroughSecondPart].Visible = true;
            var letter = InitializeText(_wordToRecordText.GetText());
            letter.FontSize = 21;
            letter.SetColor(Colors.Black);
            letter.Location = _recordingWordsList.Count == 4 ? _lightLocsTwo[_timeThroughSecondPart] : _lightLocsThree[_timeThroughSecondPart];
            letter.CenterRegPoint(false, true, false);
            _part2LightWords.Add(letter);
        }

        /// <summary>
        /// Locks the part-one controls and offers move-on. Input is enabled again so the learner
        /// can press it, and OnMoveOnButton then starts part two.
        /// </summary>
        private void EndofPart1()
        {
            _doneButtonDim.Visible = true;
            _doneButtonNormal.Visible = false;
            _doneButtonRect.Disable();
            foreach(var text in _letterList)
            {
                text.Disable();
            }
            
            AudioManager.PlayInstruction(_instruct9);
            NavBar.EnableButton(NavBarButton.move_on, false);
            NavBar.LegacyShow();
            NavBar.StartFlashing(NavBarButton.move_on);
            EnableUserInput();
        }

        /// <summary>
        /// Rows whose word is "N/A" are placeholders and are skipped.
        /// </summary>
        private void CreateRecordingWordList()
        {
            foreach (var word in _data.WordsToRecord)
            {
                if(word.Word != "N/A")
                    _recordingWordsList.Add(word.Word);
            }
        }

        /// <summary>
        /// Each row maps to its word for lookup in the placement state. Dictionary.Add throws on a
        /// repeated word, so words must be distinct, and that includes more than one "N/A" row.
        /// Remove then drops only the first "N/A" from the word list.
        /// </summary>
        private void InitializePart1WordList()
        {
            foreach(var word in _data.Words)
            {
                _word.Add(word.Word); //all words in a random order
                var list = new List<string> {word.Word, word.WordWithoutTarget, _data.TargetLetter, word.CorrectSecondLetter};
                _targetDictionary.Add(word.Word, list);
            }
            _word.Remove("N/A");
            _targetDictionary.Remove("N/A");
            _word.Shuffle(RandomFactory);
        }

        /// <summary>
        /// Returns the target letter first, followed by the five vowels in shuffled order; the
        /// intro then spreads the tiles evenly in that order.
        /// </summary>
        private List<IText> FindLetters()
        {
            var singularOrPluralLetter = new List<IText>();

            var text = InitializeText(_data.TargetLetter);
            singularOrPluralLetter.Add(text);

            _vowels.Shuffle(RandomFactory);
            foreach(var vowel in _vowels)
            {
                var letter = InitializeText(vowel);
                singularOrPluralLetter.Add(letter);
            }
            //put em all in
            return singularOrPluralLetter;
        }

        /// <summary>
        /// Loaded when part two begins, after part one's audio is already in use.
        /// </summary>
        private void InitializePart2Audios()
        {
            _instruct12 = InitializeAudio("gs_12_esp", waitForDownload: true);
            _instruct13 = InitializeAudio("gs_13a_esp", waitForDownload: true);
            _instruct13_2 = InitializeAudio("gs_13b_esp", waitForDownload: true);
            _instruct14 = InitializeAudio("gs_14_esp", waitForDownload: true);
            _instruct17 = InitializeAudio("gs_17_esp", waitForDownload: true);
            _instruct20 = InitializeAudio("gs_20_esp", waitForDownload: true);
            _instruct21 = InitializeAudio("gs_21_esp", waitForDownload: true);
        }

        private void InitializePart1Audios()
        {
            _activityMusic = InitializeAudio("gs_intromusic_sfx", waitForDownload: true, audioType: AudioType.SoundEffects);
            _instruct1 = InitializeAudio("gs_1_esp", waitForDownload: true);
            _instruct2 = InitializeAudio("gs_2_esp", waitForDownload: true);
            _instruct3 = InitializeAudio("gs_3_esp", waitForDownload: true);
            _instruct6 = InitializeAudio("gs_6_esp", waitForDownload: true);
            _instruct7 = InitializeAudio("gs_7_esp", waitForDownload: true);
            _instruct9 = InitializeAudio("gs_9_esp", waitForDownload: true);
            _instruct10 = InitializeAudio("gs_10_esp", waitForDownload: true);
            _instruct11 = InitializeAudio("gs_11_esp", waitForDownload: true);
            _instruct18 = InitializeAudio("gs_18_esp", waitForDownload: true);
            _instruct19 = InitializeAudio("gs_19_esp", waitForDownload: true);
        }

        /// <summary>
        /// Five words load the 5-light background and lights, and any other count loads the 4-light
        /// set. InitializePart1WordList must run first so the count is known.
        /// </summary>
        private void InitializeBackground()
        {
            if(_targetDictionary.Count == 5)
            {
                _background1 = InitializeGraphic("background");
                _background1Red = InitializeGraphic("button1");
                _background1Yellow = InitializeGraphic("button2");
                _background1Orange = InitializeGraphic("button3");
                _background1Blue = InitializeGraphic("button4");
                _background1Purple = InitializeGraphic("button5");
                _lightGraphics = new List<IGraphic>
                {
                    _background1Red,
                    _background1Yellow,
                    _background1Orange,
                    _background1Blue,
                    _background1Purple
                };
            }
            else
            {
                // background set to four light words
                _background2 = InitializeGraphic("background2");
                _background2Red = InitializeGraphic("button1_2");
                _background2Yellow = InitializeGraphic("button2_2");
                _background2Orange = InitializeGraphic("button3_2");
                _background2Blue = InitializeGraphic("button4_2");

                _lightGraphics = new List<IGraphic>
                {
                    _background2Red,
                    _background2Yellow,
                    _background2Orange,
                    _background2Blue
                };
            }

            _wordBox = InitializeGraphic("wordbox");

            _letterBox = InitializeGraphic("letterbox");
            
            _doneButtonDim = InitializeGraphic("checkbtn_dim"); // done button that is dim 
 
            _doneButtonNormal = InitializeGraphic("checkbtn"); // done button that is lit
           
            _doneButtonNormal.HighlightSprite = InitializeGraphic("checkbtn_hi");
           
        }

        private void ReturnAnswerToInitialLocation(IText answer)
        {
            answer.MoveTo((Point)answer.Vars["location"], 500, EaseType.quartInOut);
        }

        /// <summary>
        /// Replaces only the first kind of mark found, checking "ñ", then "é", then "ú". A word
        /// with both "ñ" and "ú" keeps its "ú". Every recording call goes through this method, so
        /// keys stay consistent.
        /// </summary>
        private string RemoveAccents(string word)
        {
            var newWord = word;
            if(newWord.Contains("ñ"))
            {
                newWord = newWord.Replace("ñ", "n");
            }
            else if(newWord.Contains("é"))
            {
                newWord = newWord.Replace("é", "e");
            }

            else if(newWord.Contains("ú"))
            {
                newWord = newWord.Replace("ú", "u");
            }
            return newWord;
        }

        #endregion Other Methods
    }
}
