/*
 * Runs a reading-comprehension quiz as a state machine: each [State] method is called with
 * StateManager.Interaction stepping through its cases, WaitFor holds a step until the given waits
 * finish, and GoToState, called from the states and from press, timer and audio handlers, moves
 * between them. Intro builds the media and slides in a question box and three answer boxes, then
 * Question reads the question and options aloud and the player picks a box and presses Done. The
 * right answer is always Options[0], whose text and audio sit in _targetBoxes[0], so only box
 * positions are shuffled. A wrong pick leads to FirstIncorrect and a timed Review of a drop-down
 * picture book, then TryAgain; a second wrong pick leads to SecondIncorrect, Correct scores the
 * question, and Reward ends the run. _numTries, _currQuestion, _selectedAnswerIndex and _slideWait
 * carry state between handlers and states.
 */
using System;
using System.Collections.Generic;
using SelvoVel.ConectandoLaLectura;
using SelvoVel.Extensions;
using SelvoVel.Framework;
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

namespace SelvoVel.ComprendiendoLaLectura
{
    [ActivityVisibility(ReleaseLevel.Experimental, ReleaseVisibility.None)]
    [ProductFeature(Product.SpanNative)]
    public class ComprendiendoLaLectura : Activity
    {
        /// <summary>
        /// State ids, used both in the [State] attributes and in every GoToState call; each value
        /// must stay unique.
        /// </summary>
        protected const int Intro = 1;
        protected const int Question = 2;
        protected const int Correct = 3;
        protected const int FirstIncorrect = 4;
        protected const int Review = 5;
        protected const int MovePageState = 6;
        protected const int TryAgain = 7;
        protected const int SecondIncorrect = 8;
        protected const int Reward = 9;

        /// <summary>
        /// Font size of the answer-box texts only; the question text is set to 30 in SetUp.
        /// </summary>
        protected const int FontSize = 26;

        /// <summary>
        /// Duration in milliseconds of the question-box fade, the answer-box slide-in and the
        /// drop-down panel slide.
        /// </summary>
        private const int SlideInMillis = 1000;
        /// <summary>
        /// Review timer lengths in milliseconds: 60000 is one minute and 150000 is two and a half
        /// minutes; Review_State picks between them by DataSet.
        /// </summary>
        private const int ReviewTime = 60000;
        private const int LongReviewTime = 150000;

        private readonly Point _doneButtonPoint;
        private readonly Point _questionBoxPoint;
        /// <summary>
        /// Fixed left-to-right answer columns; Question_State searches these to read the options
        /// aloud in screen order, while _targetBoxPoints holds the same three points and is
        /// reshuffled in place for each question.
        /// </summary>
        private readonly Point[] _originalBoxPoints;
        private readonly Point[] _targetBoxPoints;
        /// <summary>
        /// Off-screen start points, each 800 pixels right of a column, so Intro's slide by -800
        /// lands a box exactly on a column: 830 - 800 = 30. These are shuffled too, so box 0 can
        /// land on any column.
        /// </summary>
        private readonly Point[] _targetBoxStartingPoints;
        /// <summary>
        /// Four slots for the shrunken book: a left pile off screen, the left and right pages of
        /// the open spread, and a right pile off screen.
        /// </summary>
        private readonly Point[] _minBookLocations;
        /// <summary>
        /// Three slots for the enlarged book: a left pile, the single centered page, and a right
        /// pile.
        /// </summary>
        private readonly Point[] _maxBookLocations;
        private readonly ISpanishRewardScreenFactory _rewardScreenFactory;
        private ISpanishRewardScreen _rewardScreen;
        private readonly IProgressDotsFactory _progressDotsFactory;
        private IProgressDots _progressDots;
        private readonly ConectandoLaLecturaDatasetData _datasetData;
        /// <summary>
        /// Created fresh in each Review and stopped and disposed in TryAgain.
        /// </summary>
        private IActivityTimer _reviewTimer;

        
        private IAudio _instruct1;
        private IAudio _instruct2;
        private IAudio _instruct3;
        private IAudio _questionAudio;
        private IAudio _incorrectAudio;
        private IAudio _answerAudio;
        private AudioSequence _rewardAudio;
        private AudioSequence _questionAudioSequence;
        private AudioSequence _instructAudios;

        private IGraphic _background;
        private IGraphic _dropDownBackground;
        private IButtonSprite _doneButton;
        private IButtonSprite _dimDoneButton;
        private IButtonSprite _questionBox;
        /// <summary>
        /// Box pressed last; DoneButtonOnPressed compares it with _targetBoxes[0] to judge the
        /// answer.
        /// </summary>
        private IButtonSprite _lastClickedBox;

        /// <summary>
        /// Index i of _targetBoxes, _targetText and _targetBoxAudios always refers to the same
        /// option, Options[i] of the current question.
        /// </summary>
        private List<IButtonSprite> _targetBoxes;
        private List<IText> _targetText;
        private List<IAudio> _targetBoxAudios;
        /// <summary>
        /// One sequence per book page with audio, filled in SetUpBook when _playPageAudios is set
        /// and indexed by page number.
        /// </summary>
        private List<AudioSequence> _pageAudios;
        /// <summary>
        /// Index 0 is the cover and 1.._numPages the pages, so the count is _numPages + 1.
        /// </summary>
        private List<IGraphic> _bookPages;

        private string _questionBoxName;
        private string _questionBoxHiName;
        private string _targetBoxName;
        private string _targetBoxHiName;

        private int _numTotalQuestions;
        /// <summary>
        /// Zero-based index of the question on screen; Correct_State increments it and sends the
        /// game to Reward once it reaches _numTotalQuestions.
        /// </summary>
        private int _currQuestion;
        /// <summary>
        /// Wrong attempts on the current question: 0 before any, 1 after FirstIncorrect, 2 after
        /// SecondIncorrect; reset in Question_State.
        /// </summary>
        private int _numTries;
        private int _numPoints;
        /// <summary>
        /// Index into _targetBoxes of the box last highlighted, set both by the read-aloud steps
        /// and by TargetBoxOnPressed.
        /// </summary>
        private int _selectedAnswerIndex;
        private readonly int _numPages;
        /// <summary>
        /// Index of the left page of the open two-page spread; the right page is always this index
        /// plus one.
        /// </summary>
        private int _currPageMinimized;
        private int _currPageMaximized;
        private readonly bool _playPageAudios;

        private bool _isMaximized;
        /// <summary>
        /// False after the first FirstIncorrect, so later wrong answers close the book via
        /// ResetBook before it is laid out again.
        /// </summary>
        private bool _firstTimeInBook;

        private IText _questionText;
        private IButtonSprite _topArrow;
        private IButtonSprite _bottomArrow;
        private IButtonSprite _leftArrow;
        private IButtonSprite _rightArrow;
        /// <summary>
        /// Where a page sat before it was enlarged; BookPageOnPressed uses it to choose the spread
        /// to return to, and page navigation clears it to Point.Origin.
        /// </summary>
        private Point _pagePrevLocation;

        
        /// <summary>
        /// Wait handle for the drop-down panel slide; it starts as an empty wait so a WaitFor on it
        /// passes at once until MoveArrowTop or MoveArrowBottom replaces it.
        /// </summary>
        private WaitEvent _slideWait;
        /// <summary>
        /// Maps each question's SkillName to whether it was answered within two tries; a later
        /// question with the same skill overwrites the earlier entry.
        /// </summary>
        private Dictionary<string, bool> _scoring;

        /// <summary>
        /// These protected getters expose private fields and counters to subclasses without letting
        /// them be reassigned.
        /// </summary>
        protected List<IButtonSprite> test_targetBoxes
        {
            get { return _targetBoxes; }
        }

        protected List<IText> test_targetText
        {
            get { return _targetText; }
        }

        protected List<IGraphic> test_bookPages
        {
            get { return _bookPages; }
        }

        protected IButtonSprite test_topArrow
        {
            get { return _topArrow; }
        }

        protected IButtonSprite test_bottomArrow
        {
            get { return _bottomArrow; }
        }

        protected IButtonSprite test_leftArrow
        {
            get { return _leftArrow; }
        }

        protected IButtonSprite test_rightArrow
        {
            get { return _rightArrow; }
        }

        protected IButtonSprite test_doneButton
        {
            get { return _doneButton; }
        }

        protected IButtonSprite test_questionBox
        {
            get { return _questionBox; }
        }

        protected bool test_isMaximized
        {
            get { return _isMaximized; }
        }

        protected int TestCurrPageMinimized
        {
            get { return _currPageMinimized; }
        }

        protected int TestCurrPageMaximized
        {
            get { return _currPageMaximized; }
        }

        protected int test_numPages
        {
            get { return _numPages; }
        }

        protected int test_numTotalQuestions
        {
            get { return _numTotalQuestions; }
        }

        protected int test_currQuestion
        {
            get { return _currQuestion; }
        }

        /// <summary>
        /// Reads the dataset's questions, page count and page-audio flag from the dynamic data
        /// provider, and makes the state manager wait for the reward-screen media set before the
        /// activity goes on.
        /// </summary>
        public ComprendiendoLaLectura(ActivityDependencies dependencies, ISpanishRewardScreenFactory spanishRewardScreen, IProgressDotsFactory progressDots)
            : base(dependencies)
        {
            _doneButtonPoint = new Point(365, 475);
            _questionBoxPoint = new Point(30, 90);
            _originalBoxPoints = new[] { new Point(30, 250), new Point(280, 250), new Point(530, 250) };
            _targetBoxPoints = new[] { new Point(30, 250), new Point(280, 250), new Point(530, 250) };
            _targetBoxStartingPoints = new[] { new Point(830, 250), new Point(1080, 250), new Point(1330, 250) };
            _minBookLocations = new[] { new Point(-290, 175), new Point(100, 175), new Point(435, 175), new Point(810, 175) };
            _maxBookLocations = new[] { new Point(-600, 50), new Point(100, 50), new Point(810, 50) };

            var provider = new ConectandoLaLecturaDataProvider(DynamicDataProvider);
            _datasetData = provider.GetDatasetData(DataSet);
            _rewardScreenFactory = spanishRewardScreen;
            _progressDotsFactory = progressDots;
            _numPages = provider.GetNumPages(DataSet);
            _playPageAudios = provider.PlayPageAudio(DataSet);

            StateManager.WaitFor(new[] { AddMediaFromAnotherMediaSet("Component_SpanishRewardScreen", true) });
        }

        /// <summary>
        /// Runs before Intro_State and leaves _currQuestion at its default 0, which the Intro loop
        /// relies on to read the first question's options.
        /// </summary>
        protected override void Init()
        {
            _numTotalQuestions = _datasetData.Questions.Count;
            _targetBoxes = new List<IButtonSprite>();
            _targetText = new List<IText>();
            _targetBoxAudios = new List<IAudio>();
            _firstTimeInBook = true;
            _scoring = new Dictionary<string, bool>();
            _slideWait = new WaitEvent.EmptyWaitEvent();
        }

        [State(Intro)]
        public void Intro_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Theme chosen from DataSet mod 3: a remainder of 1 gives "balloon", 2 gives
                    // "beach" and 0 gives "dino"; for example DataSet 28 gives 28 % 3 = 1, so
                    // "balloon". Every asset name below is prefixed with it.
                    var bg = "balloon";
                    if (DataSet % 3 == 2)
                    {
                        bg = "beach";
                    }
                    else if (DataSet % 3 == 0)
                    {
                        bg = "dino";
                    }

                    _background = InitializeGraphic(bg + "_bg");
                    _dimDoneButton = InitializeButtonSprite(bg + "_btn_done_dim", null, null);
                    _doneButton = InitializeButtonSprite((bg + "_btn_done"), (bg + "_btn_done_hi"), (bg + "_btn_done_hi"));
                    
                    _targetBoxName = bg + "_targetbox";
                    _targetBoxHiName = bg + "_targetbox_hi";
                    _questionBoxName = bg + "_questionbox";
                    _questionBoxHiName = bg + "_questionbox_hi";
                    
                    _dropDownBackground = InitializeGraphic(bg + "_bg2");
                    _bottomArrow = InitializeButtonSprite((bg + "_tabup"), (bg + "_tabup_hi"), (bg + "_tabup_hi"));
                    _topArrow = InitializeButtonSprite((bg + "_tabdown"), (bg + "_tabdown_hi"), (bg + "_tabdown_hi"));
                    _leftArrow = InitializeButtonSprite((bg + "_btn_arrow_l"), (bg + "_btn_arrow_l_hi"), (bg + "_btn_arrow_l_hi"));
                    _rightArrow = InitializeButtonSprite((bg + "_btn_arrow_r"), (bg + "_btn_arrow_r_hi"), (bg + "_btn_arrow_r_hi"));
                    _questionBox = InitializeButtonSprite(_questionBoxName, _questionBoxHiName, _questionBoxHiName);
                    _questionText = InitializeText("");

                    // Exactly three boxes and texts are made, so each question must supply at
                    // least three options.
                    for (var i = 0; i < 3; i++)
                    {
                        _targetBoxes.Add(InitializeButtonSprite(_targetBoxName, _targetBoxHiName, _targetBoxHiName));
                        _targetText.Add(InitializeText(_datasetData.Questions[_currQuestion].Options[i].OptionText));
                    }

                    _instruct1 = InitializeAudio("CDMC_line_2");
                    _instruct2 = InitializeAudio("CDMC_line_3");
                    _incorrectAudio = InitializeAudio("incorrect_sfx", AudioType.Sfx);

                    _doneButton.Pressed += DoneButtonOnPressed;

                    break;
                // UpdateText sets the question text and builds the option audios before SetUp
                // parents and lays out the texts, and the progress dots are downloaded before step
                // 4 initializes them.
                case 1:
                    UpdateText();
                    SetUp();
                    _progressDots = _progressDotsFactory.Create(_numTotalQuestions, 20);
                    StateManager.WaitFor(_progressDots.Download());
                    break;
                case 2:
                    StateManager.WaitFor(_questionBox.FadeIn(SlideInMillis));
                    break;
                case 3:
                    // All three slides start in the same step, so the boxes move in together.
                    for (var i = 0; i < _targetBoxes.Count; i++)
                    {
                        StateManager.WaitFor(_targetBoxes[i].MoveTo(new Point(_targetBoxStartingPoints[i].X - 800, _targetBoxStartingPoints[i].Y), SlideInMillis, EaseType.Out));
                    }
                    break;
                case 4:
                    // Builds the book pages and places the dots at y 555; _instruct2 is
                    // "CDMC_line_3", whose start and stop events show a flashing Done button and
                    // then hide it again.
                    SetUpBook();
                    _progressDots.Initialize();
                    _progressDots.CenterOnScreenAtY(555);
                    NavBar.LegacyShow(false, false);
                    StateManager.WaitFor(AudioManager.Play(_instruct1));
                    break;
                case 5:
                    StateManager.WaitFor(AudioManager.Play(_instruct2));
                    break;
                case 6:
                    StateManager.GoToState(Question);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(Question)]
        public void Question_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The first question keeps the layout from SetUp; later ones reshuffle
                    // columns, clear the grayed box and rebind text and audio to the new question.
                    if (_currQuestion > 0)
                    {
                        ShuffleTargetBoxes();
                        UpdateText();
                    }

                    _numTries = 0;
                    _questionAudio = InitializeAudio(_datasetData.Questions[_currQuestion].QuestionAudio);
                    // _answerAudio is always the first option's audio because option 0 is the
                    // right answer; Correct_State plays it as feedback.
                    _answerAudio = InitializeAudio(_datasetData.Questions[_currQuestion].Options[0].OptionAudio, AudioType.InstructionSequence);
                    _questionAudioSequence = InitializeAudioSequence(_questionAudio);

                    _doneButton.Visible = false;
                    break;
                case 1:
                    // A new sequence object is made for each question, so these handlers are
                    // attached to it each time.
                    _questionAudioSequence.Started += QuestionAudioSequenceOnStarted;
                    _questionAudioSequence.Stopped += QuestionAudioSequenceOnStopped;
                    break;
                case 2:
                    _questionBox.Highlight();
                    StateManager.WaitFor(AudioManager.PlayInstruction(_questionAudioSequence));
                    break;
                // Steps 3 to 5 look up which box sits in column 0, 1 and 2 and read its option, so
                // the options are heard left to right whatever the shuffle. For example, if box 2
                // landed at (30, 250), step 3 highlights and plays box 2.
                case 3:
                    _questionBox.Unhighlight();
                    for (var i = 0; i < _targetBoxes.Count; i++)
                    {
                        if (_targetBoxes[i].Location == _originalBoxPoints[0])
                        {
                            _selectedAnswerIndex = i;
                            break;
                        }
                    }
                    _targetBoxes[_selectedAnswerIndex].Highlight();
                    StateManager.WaitFor(AudioManager.Play(_targetBoxAudios[_selectedAnswerIndex]));
                    break;
                case 4:
                    _targetBoxes[_selectedAnswerIndex].Unhighlight();
                    for (var i = 0; i < _targetBoxes.Count; i++)
                    {
                        if (_targetBoxes[i].Location == _originalBoxPoints[1])
                        {
                            _selectedAnswerIndex = i;
                            break;
                        }
                    }
                    _targetBoxes[_selectedAnswerIndex].Highlight();
                    StateManager.WaitFor(AudioManager.Play(_targetBoxAudios[_selectedAnswerIndex]));
                    break;
                case 5:
                    _targetBoxes[_selectedAnswerIndex].Unhighlight();
                    for (var i = 0; i < _targetBoxes.Count; i++)
                    {
                        if (_targetBoxes[i].Location == _originalBoxPoints[2])
                        {
                            _selectedAnswerIndex = i;
                            break;
                        }
                    }
                    _targetBoxes[_selectedAnswerIndex].Highlight();
                    StateManager.WaitFor(AudioManager.Play(_targetBoxAudios[_selectedAnswerIndex]));
                    break;
                // Only here do boxes and the question box become pressable; from now on the press
                // handlers drive the next state change.
                case 6:
                    _targetBoxes[_selectedAnswerIndex].Unhighlight();
                    foreach (var targetBox in _targetBoxes)
                    {
                        targetBox.Enable();
                    }
                    _questionBox.Enable();
                    EnableUserInput(15000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(Correct)]
        public void Correct_State()
        {
            switch (StateManager.Interaction)
            {
                // Reached from the Done button on a correct pick, or straight from
                // TargetBoxOnPressed when the flashing right box is pressed on the third try.
                case 0:
                    DisableUserInput();
                    _questionBox.Disable();
                    // _targetBoxes[0] is the box the player just got right.
                    _targetBoxes[0].Unhighlight();
                    foreach (var targetBox in _targetBoxes)
                    {
                        targetBox.Disable();
                    }

                    // A right answer on the first or second try earns a point and a Correct dot,
                    // which replaces the Incorrect dot set on a first miss; after two misses no
                    // point is given and the skill is scored false.
                    if (_numTries == 0)
                    {
                        _numPoints++;
                        _progressDots.SetStatus(ProgressStatus.Correct, _currQuestion);
                        _rewardAudio = InitializeAudioSequence(InitializeAudio("CDMC_line_5"), _answerAudio);
                        _scoring[_datasetData.Questions[_currQuestion].SkillName] = true;
                    }
                    else if (_numTries == 1)
                    {
                        _numPoints++;
                        _progressDots.SetStatus(ProgressStatus.Correct, _currQuestion);
                        _rewardAudio = InitializeAudioSequence(InitializeAudio("CDMC_line_6"), _answerAudio);
                        _scoring[_datasetData.Questions[_currQuestion].SkillName] = true;
                    }
                    else
                    {
                        _rewardAudio = InitializeAudioSequence(_answerAudio);
                        _scoring[_datasetData.Questions[_currQuestion].SkillName] = false;
                    }

                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.Play(_rewardAudio));
                    break;
                case 2:
                    // For example, with 5 questions, finishing index 4 makes _currQuestion 5,
                    // which is not below 5, so the game goes to Reward.
                    _currQuestion++;
                    StateManager.GoToState(_currQuestion < _numTotalQuestions ? Question : Reward);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(FirstIncorrect)]
        public void FirstIncorrect_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // On any later wrong answer the book may still be enlarged or scrolled, so its
                    // flags are reset before step 1 lays it out.
                    if (!_firstTimeInBook)
                    {
                        ResetBook();
                    }

                    _doneButton.Visible = false;
                    // The dot is marked Incorrect now; a right answer on the next try turns it
                    // back to Correct.
                    _progressDots.SetStatus(ProgressStatus.Incorrect, _currQuestion);

                    _numTries++;
                    DisableUserInput();
                    foreach (var targetBox in _targetBoxes)
                    {
                        targetBox.Disable();
                    }

                    _questionBox.Disable();

                    _instruct1 = InitializeAudio("CDMC_line_7");
                    _instruct2 = InitializeAudio("CDMC_line_8");
                    _instruct3 = InitializeAudio("CDMC_line_11");

                    // Removing before adding keeps a single subscription, since this state can run
                    // once per question.
                    _topArrow.Pressed -= MoveArrowTop;
                    _topArrow.Pressed += MoveArrowTop;

                    _firstTimeInBook = false;
                    break;
                case 1:
                    // Shrinks every page, stacks them all in the off-screen right pile, then opens
                    // the spread on the cover and page 1, matching _currPageMinimized 0 from
                    // ResetBook or the initial default.
                    foreach (var page in _bookPages)
                    {
                        page.Resize(280, 210);
                        page.Location = _minBookLocations[3];
                    }
                    _bookPages[0].Location = _minBookLocations[1];
                    _bookPages[1].Location = _minBookLocations[2];

                    StateManager.WaitFor(AudioManager.Play(_instruct1));
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.Play(_instruct2));
                    break;
                // Not passed to WaitFor, so the top arrow is enabled in the next step while
                // "CDMC_line_11" plays and flashes it.
                case 3:
                    AudioManager.PlayInstruction(_instruct3);
                    break;
                case 4:
                    _topArrow.Enable();
                    EnableUserInput(15000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(Review)]
        public void Review_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _instruct1 = InitializeAudio("CDMC_line_12");
                    _instruct2 = InitializeAudio("CDMC_line_13");
                    _instructAudios = InitializeAudioSequence(_instruct1, _instruct2);

                    // DataSets 28, 41 and 44 get 150000 ms, DataSet 11 gets 60000 + 15000 = 75000
                    // ms, and all others get 60000 ms.
                    var reviewTime = ReviewTime;
                    if (DataSet == 28 || DataSet == 41 || DataSet == 44)
                    {
                        reviewTime = LongReviewTime;
                    }
                    else if (DataSet == 11)
                    {
                        reviewTime += 15000;
                    }

                    // When the timer fires, FinishReview closes the panel and goes to TryAgain
                    // even if the player never pressed the bottom arrow.
                    _reviewTimer = InitializeActivityTimer(reviewTime, FinishReview);
                    TimeOutManager.ChangeInterval(15000);
                    break;
                case 1:
                    // Waits for the panel slide begun by MoveArrowTop before any review audio
                    // plays.
                    StateManager.WaitFor(_slideWait);
                    break;
                case 2:
                    // DataSets below 6 play both review lines aloud; the rest only register them
                    // as the last instruction without playing them now.
                    if (DataSet < 6)
                    {
                        StateManager.WaitFor(AudioManager.Play(_instruct1));
                    }
                    else
                    {
                        AudioManager.SetLastInstruction(_instructAudios);
                    }
                    break;
                case 3:
                    if (DataSet < 6)
                    {
                        AudioManager.PlayInstruction(_instruct2);
                    }
                    break;
                // The timer starts only after the instructions, so the review time counts from
                // when the pages become pressable.
                case 4:
                    _leftArrow.Enable();
                    _rightArrow.Enable();
                    foreach (var page in _bookPages)
                    {
                        page.Enable();
                    }
                    _reviewTimer.Start();
                    _bottomArrow.Enable();
                    EnableUserInput(15000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Entered after each page turn from PreviousPage or NextPage, which disable input and
        /// start 200 ms moves.
        /// </summary>
        [State(MovePageState)]
        public void MovePage_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Matches the 200 ms page moves, so input comes back only after the pages
                    // settle.
                    StateManager.WaitFor(Delay(200));
                    break;
                case 1:
                    _leftArrow.ShowNormal();
                    _rightArrow.ShowNormal();
                    UserInput.Enable();

                    // Page audio is replayed only in the enlarged view; turning a spread of small
                    // pages stays silent.
                    if (_playPageAudios)
                    {
                        if (_isMaximized)
                        {
                            if (DataSet != 1 || _currPageMaximized != 11) // no audio for page 11 q 2
                            {
                                AudioManager.Play(_pageAudios[_currPageMaximized]);
                            }
                        }
                    }
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(TryAgain)]
        public void TryAgain_State()
        {
            switch (StateManager.Interaction)
            {
                // Entered from the bottom arrow or from the review timer running out; the timer is
                // stopped and disposed in both cases.
                case 0:
                    AudioManager.InterruptAllAudio();
                    _reviewTimer.Stop();
                    _reviewTimer.Dispose();
                    foreach (var targetBox in _targetBoxes)
                    {
                        // The box grayed by DoneButtonOnPressed stays disabled, so only the
                        // untried options can be picked.
                        if (!targetBox.IsGrayed)
                        {
                            targetBox.Enable();
                        }
                    }
                    _topArrow.Disable();
                    // Waits for whatever slide _slideWait holds; when MoveArrowBottom led here
                    // that is the panel sliding back up.
                    StateManager.WaitFor(_slideWait);
                    break;
                case 1:
                    AudioManager.PlayInstruction(_questionAudioSequence);
                    break;
                case 2:
                    EnableUserInput(15000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(SecondIncorrect)]
        public void SecondIncorrect_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _doneButton.Visible = false;
                    _doneButton.Disable();
                    // _numTries becomes 2, which TargetBoxOnPressed reads to send a press on box 0
                    // straight to Correct.
                    _numTries++;
                    DisableUserInput();

                    _instruct1 = InitializeAudio("CDMC_line_9");
                    _instruct2 = InitializeAudio("CDMC_line_10");
                    break;
                case 1:
                    // Flashes the right answer, which always lives in _targetBoxes[0].
                    _targetBoxes[0].StartFlashing();
                    StateManager.WaitFor(AudioManager.Play(_instruct1));
                    break;
                case 2:
                    AudioManager.PlayInstruction(_instruct2);
                    break;
                case 3:
                    EnableUserInput(15000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(Reward)]
        public void Reward_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    // Detached so a Done press during the reward screen cannot reach Correct
                    // again.
                    _doneButton.Pressed -= DoneButtonOnPressed;
                    _instruct1 = InitializeAudio("CDMC_line_14");
                    _instruct2 = InitializeAudio("CDMC_line_17");
                    // Passes the points earned, one per question answered within two tries, and
                    // the question count to the reward screen.
                    _rewardScreen = _rewardScreenFactory.Create(MediaSet, _numPoints, _numTotalQuestions, true);
                    StateManager.WaitFor(_rewardScreen.Download());
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.Play(_instruct1));
                    break;
                case 2:
                    _topArrow.Visible = false;
                    _rewardScreen.Show();
                    _progressDots.CenterOnScreenAtY(475);
                    NavBar.LegacyShow(false, false);
                    StateManager.WaitFor(AudioManager.Play(_rewardScreen.PlayAudio()));
                    break;
                case 3:
                    NavBar.EnableButton(NavBarButton.LetsGo, false);
                    NavBar.LegacyShow(false, false);
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct2));
                    // Scores are sent once, as the last instruction starts, and hold one entry per
                    // distinct skill name.
                    SetMasteryScoresData(_scoring);
                    break;
                case 4:
                    EnableUserInput(15000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// The top arrow parents the bottom arrow (y -49), which parents the drop-down background
        /// (y -550); moving the top arrow to y 599 puts the bottom arrow at 550 and the background
        /// at 0, so the book panel fills the screen.
        /// </summary>
        private void MoveArrowTop(object sender, PressEventArgs pressEventArgs)
        {
            AudioManager.InterruptAudioSequence();
            _slideWait = _topArrow.MoveTo(new Point(0, 599), SlideInMillis);
            StateManager.GoToState(Review);
        }

        /// <summary>
        /// Slides the panel back so the background returns to y -599, off the top of the screen;
        /// the slide is stored so TryAgain can wait for it.
        /// </summary>
        private void MoveArrowBottom(object sender, PressEventArgs pressEventArgs)
        {
            AudioManager.InterruptAudioSequence();
            _slideWait = _topArrow.MoveTo(Point.Origin, SlideInMillis);
            StateManager.GoToState(TryAgain);
        }

        private void TargetBoxOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            // Unhighlights every box and highlights only the pressed one, recording its index and
            // showing Done; if no box matches, _selectedAnswerIndex keeps its earlier value.
            var i = 0;
            foreach (var targetBox in _targetBoxes)
            {
                targetBox.Unhighlight();
                if (sender == targetBox)
                {
                    if (targetBox.IsFlashing) targetBox.StopFlashing();
                    targetBox.Highlight();
                    _selectedAnswerIndex = i;
                    _doneButton.Visible = true;
                    _doneButton.Enable();
                    _lastClickedBox = targetBox;
                }
                i++;
            }

            // On the third try the flashing right box ends the question at once; any other press
            // only plays that option's audio.
            if (_selectedAnswerIndex == 0 && _numTries == 2)
            {
                _doneButton.Visible = false;
                _doneButton.Disable();
                StateManager.GoToState(Correct);
            }
            else
            {
                AudioManager.Play(_targetBoxAudios[_selectedAnswerIndex]);
            }
        }

        private void QuestionAudioSequenceOnStopped(object sender, AudioSequenceEventArgs audioSequenceEventArgs)
        {
            _questionBox.Unhighlight();
        }

        private void QuestionAudioSequenceOnStarted(object sender, AudioSequenceEventArgs audioSequenceEventArgs)
        {
            _questionBox.Highlight();
        }

        /// <summary>
        /// Lets the player replay the question at any time once the box is enabled; the sequence's
        /// Stopped handler removes the highlight.
        /// </summary>
        private void QuestionBoxOnPressBegan(object sender, PressEventArgs pressEventArgs)
        {
            _questionBox.Highlight();
            AudioManager.Play(_questionAudioSequence);
        }

        private void DoneButtonOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            // Judges by the last box pressed, not by position, since shuffling moves boxes but
            // never changes which one holds option 0.
            if (_targetBoxes[0] == _lastClickedBox)
            {
                StateManager.GoToState(Correct);
            }
            else
            {
                _targetBoxes[_selectedAnswerIndex].Disable();
                _targetBoxes[_selectedAnswerIndex].Gray();
                AudioManager.PlaySfx(_incorrectAudio, 0.5f);
                // The miss count is raised inside the target state, so the first miss (tries 0)
                // goes to FirstIncorrect and the second (tries 1) to SecondIncorrect.
                StateManager.GoToState(_numTries == 1 ? SecondIncorrect : FirstIncorrect);
            }
        }

        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            // Each instruction name listed here starts flashing the control it talks about, and
            // the stop handler below must list the same names to end the flashing.
            var sound = e.Audio.AudioName;

            if (sound == "CDMC_line_3")
            {
                _doneButton.Visible = true;
                _doneButton.StartFlashing();
            }
            else if (sound == "CDMC_line_11")
                _topArrow.StartFlashing();
            else if (sound == "CDMC_line_13")
                _bottomArrow.StartFlashing();
            else if (sound == "CDMC_line_12")
            {
                _rightArrow.StartFlashing();
                _leftArrow.StartFlashing();
            }
            else if (sound == "CDMC_line_17")
                NavBar.StartFlashing(NavBarButton.LetsGo);
        }

        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            var sound = e.Audio.AudioName;

            // Done is hidden again when "CDMC_line_3" ends, since it is shown in Intro only as a
            // demonstration.
            if (sound == "CDMC_line_3")
            {
                _doneButton.StopFlashing();
                _doneButton.Visible = false;
            }
            else if (sound == "CDMC_line_11")
                _topArrow.StopFlashing();
            else if (sound == "CDMC_line_13")
                _bottomArrow.StopFlashing();
            else if (sound == "CDMC_line_12")
            {
                _rightArrow.StopFlashing();
                _leftArrow.StopFlashing();
            }
            else if (sound == "CDMC_line_17")
                NavBar.StopFlashing(NavBarButton.LetsGo);
        }

        /// <summary>
        /// Toggles between the two-page spread and a single enlarged page; the pressed page's index
        /// comes from its position in _bookPages and defaults to 0.
        /// </summary>
        private void BookPageOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            if (_bottomArrow.IsFlashing) _bottomArrow.StopFlashing();
            AudioManager.InterruptAllAudio();
            var newPage = 0;
            for (var i = 0; i < _bookPages.Count; i++)
            {
                if (sender == _bookPages[i])
                {
                    newPage = i;
                    break;
                }
            }

            if (_isMaximized)
            {
                // On closing, a page that was opened from the right slot, or the last page,
                // returns as the right page of the spread; otherwise it becomes the left page. For
                // example, with pages 3 and 4 open, pressing 4 enlarges it from the right slot,
                // and pressing again restores 3 and 4. The last-page case keeps index + 1 inside
                // the list.
                if (_pagePrevLocation == _minBookLocations[2] || _currPageMaximized == _bookPages.Count-1)
                {
                    _currPageMinimized = _currPageMaximized - 1;
                }
                else
                {
                    _currPageMinimized = _currPageMaximized;
                }

                _isMaximized = false;
                foreach (var page in _bookPages)
                {
                    page.Resize(280, 210);
                }

                _bookPages[_currPageMinimized].Location = _minBookLocations[1];
                _bookPages[_currPageMinimized+1].Location = _minBookLocations[2];

                // Pages before the spread go to the left pile and pages after it to the right
                // pile.
                for (var j = 0; j < _currPageMinimized; j++)
                {
                    _bookPages[j].Location = _minBookLocations[0];
                }

                for (var j = _currPageMinimized + 2; j < _bookPages.Count; j++)
                {
                    _bookPages[j].Location = _minBookLocations[3];
                }
            }
            else
            {
                _isMaximized = true;
                foreach (var page in _bookPages)
                {
                    page.Resize(600, 450);
                }

                // Records where the page was taken from before moving it to the center.
                _pagePrevLocation = _bookPages[newPage].Location;
                _bookPages[newPage].Location = _maxBookLocations[1];
                _currPageMaximized = newPage;
                for (var j = 0; j < newPage; j++)
                {
                    _bookPages[j].Location = _maxBookLocations[0];
                }

                for (var j = newPage + 1; j < _bookPages.Count; j++)
                {
                    _bookPages[j].Location = _maxBookLocations[2];
                }

                if (_playPageAudios)
                {
                    if (DataSet != 1 || newPage != 11) // no audio for page 11 q 2
                    {
                        AudioManager.Play(_pageAudios[newPage]);
                    }
                }
            }
        }

        /// <summary>
        /// Clearing _pagePrevLocation means a page reached by turning is treated as a left page
        /// when the book is closed.
        /// </summary>
        private void PreviousPage(object sender, PressEventArgs pressEventArgs)
        {
            _pagePrevLocation = Point.Origin;
            if (!_isMaximized)
            {
                if (_currPageMinimized > 0)
                {
                    AudioManager.InterruptAllAudio();
                    UserInput.Disable();

                    // Shifts the spread back one page: the old left page becomes the right page
                    // and the old right page goes to the right pile.
                    _bookPages[_currPageMinimized - 1].MoveTo(_minBookLocations[1], 200);
                    _bookPages[_currPageMinimized].MoveTo(_minBookLocations[2], 200);
                    _bookPages[_currPageMinimized + 1].MoveTo(_minBookLocations[3], 200);

                    _currPageMinimized--;
                    StateManager.GoToState(MovePageState);
                }
            }
            else
            {
                
                if (_currPageMaximized > 0)
                {
                    AudioManager.InterruptAllAudio();
                    UserInput.Disable();

                    _bookPages[_currPageMaximized - 1].MoveTo(_maxBookLocations[1], 200);
                    _bookPages[_currPageMaximized].MoveTo(_maxBookLocations[2], 200);

                    _currPageMaximized--;
                    StateManager.GoToState(MovePageState);
                }
            }
        }

        private void NextPage(object sender, PressEventArgs pressEventArgs)
        {
            _pagePrevLocation = Point.Origin;
            if (_bottomArrow.IsFlashing) _bottomArrow.StopFlashing();
            if (!_isMaximized)
            {
                // A forward turn needs a page after the current right page; for example, with a
                // cover and 4 pages (count 5), the spread can start at most at index 3.
                if (_currPageMinimized + 2 < _bookPages.Count)
                {
                    AudioManager.InterruptAllAudio();
                    UserInput.Disable();

                    _bookPages[_currPageMinimized].MoveTo(_minBookLocations[0], 200);
                    _bookPages[_currPageMinimized + 1].MoveTo(_minBookLocations[1], 200);
                    _bookPages[_currPageMinimized + 2].MoveTo(_minBookLocations[2], 200);

                    _currPageMinimized++;
                    StateManager.GoToState(MovePageState);
                }
            }
            else
            {
                
                if (_currPageMaximized + 1 < _bookPages.Count)
                {
                    AudioManager.InterruptAllAudio();
                    UserInput.Disable();

                    _bookPages[_currPageMaximized].MoveTo(_maxBookLocations[0], 200);
                    _bookPages[_currPageMaximized + 1].MoveTo(_maxBookLocations[1], 200);

                    _currPageMaximized++;
                    StateManager.GoToState(MovePageState);
                }
            }
        }

        /// <summary>
        /// Ends review time by sliding the panel up and going to TryAgain.
        /// </summary>
        private void FinishReview(object sender, ActivityTimerEventArgs activityTimerEventArgs)
        {
            _topArrow.MoveTo(Point.Origin, SlideInMillis);
            StateManager.GoToState(TryAgain);
        }

        private void UpdateText()
        {
            // Rebuilt for each question so _targetBoxAudios[i] always matches the text in box i.
            _targetBoxAudios = new List<IAudio>();
            _questionText.SetText(_datasetData.Questions[_currQuestion].QuestionText);
            for (var i = 0; i < 3; i++)
            {
                _targetText[i].SetText(_datasetData.Questions[_currQuestion].Options[i].OptionText);
                _targetBoxAudios.Add(InitializeAudio(_datasetData.Questions[_currQuestion].Options[i].OptionAudio, AudioType.InstructionSequence));
            }
        }

        private void ShuffleTargetBoxes()
        {
            // Shuffles _targetBoxPoints in place; each call starts from the previous order, and
            // the boxes are then moved there and ungrayed.
            _targetBoxPoints.Shuffle(RandomFactory);
            for (var i = 0; i < _targetBoxes.Count; i++)
            {
                _targetBoxes[i].Location = _targetBoxPoints[i];
                _targetBoxes[i].Ungray();
            }
        }

        /// <summary>
        /// Must run after Intro step 0 creates the sprites and before the slide-in and fade; the
        /// press handlers attached here stay for the whole activity.
        /// </summary>
        private void SetUp()
        {
            _background.Location = Point.Origin;
            _topArrow.Location = Point.Origin;
            _topArrow.ZIndex = 101;

            // Parent chain top arrow, bottom arrow, drop-down background, then the page arrows and
            // book pages, so moving the top arrow moves the whole book panel.
            _bottomArrow.ChangeParentTo(_topArrow);
            _dropDownBackground.ChangeParentTo(_bottomArrow);
            _rightArrow.ChangeParentTo(_dropDownBackground);
            _leftArrow.ChangeParentTo(_dropDownBackground);

            _rightArrow.ZIndex = 2;
            _leftArrow.ZIndex = 2;

            _rightArrow.Location = new Point(725, 255);
            _leftArrow.Location = new Point(25, 255);

            _bottomArrow.Location = new Point(0, -49);

            _dropDownBackground.Location = new Point(0, -550);

            _doneButton.Location = _doneButtonPoint;
            _dimDoneButton.Location = _doneButtonPoint;
            _doneButton.Visible = false;
            _questionBox.Location = _questionBoxPoint;

            _questionBox.Pressed += QuestionBoxOnPressBegan;
            // Starts invisible so the FadeIn in Intro step 2 brings the question box in.
            _questionBox.Opacity = 0;
            _questionText.Opacity = 0;
            _questionText.ChangeParentTo(_questionBox);
            _questionText.FontSize = 30;
            _questionText.CenterOnParent();

            _targetBoxStartingPoints.Shuffle(RandomFactory);
            for (var i = 0; i < _targetBoxes.Count; i++)
            {
                _targetBoxes[i].Location = _targetBoxStartingPoints[i];
                _targetBoxes[i].Pressed += TargetBoxOnPressed;
            }

            for (var i = 0; i < _targetText.Count; i++)
            {
                _targetText[i].FontSize = FontSize;
                _targetText[i].ChangeParentTo(_targetBoxes[i]);
                _targetText[i].WordWrap = true;
                // Centers a 220-pixel-wide text box in its parent; for example a box 240 wide
                // gives x = (240 - 220) / 2 = 10.
                _targetText[i].Location = new Point((_targetBoxes[i].Width - 220) / 2, 0);
                _targetText[i].Height = _targetText[i].ParentSprite.Height;
                _targetText[i].Width = 220;
                _targetText[i].TextAlignment = TextAlignment.Center;
                _targetText[i].VerticalContentAlignment = VerticalContentAlignment.Middle;
            }

            _bottomArrow.Pressed += MoveArrowBottom;
            _rightArrow.PressBegan += NextPage;
            _leftArrow.PressBegan += PreviousPage;
        }

        /// <summary>
        /// Creates the cover and pages 1.._numPages as children of the drop-down background, so
        /// they slide with the panel and each press opens or closes a page.
        /// </summary>
        private void SetUpBook()
        {
            _bookPages = new List<IGraphic>();
            _pageAudios = new List<AudioSequence>();
            
            var page = InitializeGraphic("cover");
            page.ChangeParentTo(_dropDownBackground);
            page.PressBegan += BookPageOnPressed;
            _bookPages.Add(page);
            AudioSequence pageSequence;
            if (_playPageAudios)
            {
                pageSequence = InitializeAudioSequence(InitializeAudio("coverAudio", AudioType.InstructionSequence), 
                                                        InitializeAudio("authorAudio", AudioType.InstructionSequence));
                _pageAudios.Add(pageSequence);
            }

            for (var i = 1; i <= _numPages; i++)
            {
                page = InitializeGraphic("page" + i);
                page.ChangeParentTo(_dropDownBackground);
                page.PressBegan += BookPageOnPressed;
                _bookPages.Add(page);
                if (_playPageAudios)
                {
                    if (DataSet != 1 || i != 11) // no audio for page 11 q 2
                    {
                        pageSequence = InitializeAudioSequence("page" + i + "Audio", AudioType.InstructionSequence);
                        _pageAudios.Add(pageSequence);
                    }
                }
            }
        }

        
        /// <summary>
        /// Resets only the view flags; FirstIncorrect step 1 then resizes and repositions the pages
        /// to match.
        /// </summary>
        private void ResetBook()
        {
            _isMaximized = false;
            _currPageMinimized = 0;
        }
    }
}
