/*
 * Runs a multiple-choice reading check as a state machine: the Intro, Question, Correct,
 * FirstIncorrect, SecondIncorrect and Reward methods each take one step per value of
 * StateManager.Interaction, and they hand control to each other through GoToState. Each question
 * has three option boxes. Options[0] is always the right answer and always sits in
 * _targetBoxes[0]; only the on-screen positions are shuffled. Press handlers record the chosen
 * box, and the done handler routes to Correct or to one of the incorrect states depending on
 * _numTries. Per-skill results go into _scoring and are submitted from the Reward state.
 */
using System;
using System.Collections.Generic;
using SelvoVel;
using SelvoVel.Extensions;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Attributes;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.ConectandoLaLectura
{
    /// <summary>
    /// The correct answer lives in box 0 at every question, so all answer checks compare against
    /// index 0 rather than a stored key.
    /// </summary>
    [ProductFeature(Product.TLE800)]
    [ActivityVisibility(ReleaseLevel.Internal, ReleaseVisibility.Visible)]
    [ActivitySequenceName("EvaluaciónOpciónMúltiple")]
    public class ConectandoLaLectura : Activity
    {
        #region States

        /// <summary>
        /// State identifiers passed to the State attribute and to StateManager.GoToState; each must
        /// stay unique.
        /// </summary>
        protected const int Intro = 1;
        protected const int Question = 2;
        protected const int Correct = 3;
        protected const int FirstIncorrect = 4;
        protected const int SecondIncorrect = 5;
        protected const int Reward = 6;

        #endregion

        #region Prototype Defaults

        /// <summary>
        /// Font size applied to both the question text and the three option texts.
        /// </summary>
        protected const int FontSize = 35;

        #endregion

        #region Fields

        /// <summary>
        /// The done button and its dim variant are both placed at this point.
        /// </summary>
        private readonly Point _doneButtonPoint;
        private readonly Point _questionBoxPoint;
        /// <summary>
        /// Final resting positions of the three option boxes. They are shuffled again for every
        /// question after the first.
        /// </summary>
        private readonly Point[] _targetBoxPoints;
        /// <summary>
        /// Off-screen start positions for the intro slide-in; each is exactly 800 pixels to the
        /// right of the matching entry in _targetBoxPoints.
        /// </summary>
        private readonly Point[] _targetBoxStartingPoints;

        private readonly ISpanishRewardScreenFactory _rewardScreenFactory;
        private ISpanishRewardScreen _rewardScreen;

        private readonly IProgressDotsFactory _progressDotsFactory;
        private IProgressDots _progressDots;

        /// <summary>
        /// Loaded once in the constructor and read-only afterwards; Init and every state index its
        /// Questions list by _currQuestion.
        /// </summary>
        private readonly ConectandoLaLecturaDatasetData _datasetData;
        private ConectandoLaLecturaDataProvider _dataProvider;

        private IAudio _instruct1;
        private IAudio _instruct2;
        private IAudio _questionAudio;
        private IAudio _incorrectAudio;
        private IAudio _answerAudio;
        private IAudio _soundAudio;

        /// <summary>
        /// Rebuilt in Correct_State for each question, because its content depends on the number of
        /// tries and on RepeatTargetWord.
        /// </summary>
        private AudioSequence _rewardAudio;
        private AudioSequence _questionAudioSequence;

        private IGraphic _background;

        private IButtonSprite _doneButton;
        private IButtonSprite _dimDoneButton;
        private IButtonSprite _questionBox;

        // Used because if you click done before any targetbox is selected, it will respond now.
        private IButtonSprite _lastClickedBox;

        /// <summary>
        /// Parallel lists: _targetText[i] is parented to _targetBoxes[i], and index 0 of both holds
        /// the correct option.
        /// </summary>
        private List<IButtonSprite> _targetBoxes;
        private List<IText> _targetText;

        private string _questionBoxName;
        private string _questionBoxHiName;

        private string _targetBoxName;
        private string _targetBoxHiName;

        /// <summary>
        /// _currQuestion is the zero-based question index. _numTries counts wrong submissions on
        /// the current question (0, 1 or 2). _numPoints counts questions answered right on the
        /// first try.
        /// </summary>
        private int _numTotalQuestions;
        private int _currQuestion;
        private int _numTries;
        private int _numPoints;

        /// <summary>
        /// Index into _targetBoxes of the most recently pressed box; it is left unchanged if a
        /// press comes from a sender not in the list.
        /// </summary>
        private int _selectedAnswerIndex;

        private IText _questionText;

        /// <summary>
        /// Skill name mapped to first-try success; two questions that share a SkillName leave only
        /// the later result.
        /// </summary>
        private Dictionary<string, bool> _scoring;

        #endregion

        #region Test Properties

        /// <summary>
        /// Read-only accessors that let subclasses inspect internal state.
        /// </summary>
        protected IButtonSprite test_doneButton
        {
            get { return _doneButton; }
        }

        protected IButtonSprite test_questionBox
        {
            get { return _questionBox; }
        }

        protected List<IButtonSprite> test_targetBoxes
        {
            get { return _targetBoxes; }
        }

        protected List<IText> test_targetText
        {
            get { return _targetText; }
        }

        protected int test_numTotalQuestions
        {
            get { return _numTotalQuestions; }
        }

        protected int test_currQuestion
        {
            get { return _currQuestion; }
        }

        #endregion

        /// <summary>
        /// Dataset data is loaded here rather than in Init, because Init reads
        /// _datasetData.Questions.Count.
        /// </summary>
        public ConectandoLaLectura(ActivityDependencies dependencies, ISpanishRewardScreenFactory spanishRewardScreen,
            IProgressDotsFactory progressDots)
            : base(dependencies)
        {
            _doneButtonPoint = new Point(365, 475);

            _questionBoxPoint = new Point(30, 90);

            _targetBoxPoints = new[]
            {
                new Point(30, 250),
                new Point(280, 250),
                new Point(530, 250)
            };

            _targetBoxStartingPoints = new[]
            {
                new Point(830, 250),
                new Point(1080, 250),
                new Point(1330, 250)
            };

            // DataSet selects which question set is loaded.
            _dataProvider = new ConectandoLaLecturaDataProvider(DynamicDataProvider);
            _datasetData = _dataProvider.GetDatasetData(DataSet);

            _rewardScreenFactory = spanishRewardScreen;

            _progressDotsFactory = progressDots;

            // The step waits until the reward screen's media set has been added, so the Reward
            // state can use it later.
            StateManager.WaitFor(AddMediaFromAnotherMediaSet("Component_SpanishRewardScreen", true));
        }

        /// <summary>
        /// Only counts and empty containers are set up here; the sprites are created in Intro step
        /// 0.
        /// </summary>
        protected override void Init()
        {
            _numTotalQuestions = _datasetData.Questions.Count;
            _targetBoxes = new List<IButtonSprite>();
            _targetText = new List<IText>();

            _scoring = new Dictionary<string, bool>();
        }

        #region States

        /// <summary>
        /// Steps 0–5 build the screen, slide the boxes in and play the two instruction lines. Step
        /// 6 then moves on to the first question.
        /// </summary>
        [State(Intro)]
        public void Intro_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    string color = "balloon";
                    // Picks the theme from DataSet modulo 3: a remainder of 1 gives balloon, 2
                    // gives beach and 0 gives dino. For example, DataSet 5 gives 5 % 3 = 2, so
                    // "beach".
                    if (DataSet % 3 == 2)
                    {
                        color = "beach";
                    }
                    else if (DataSet % 3 == 0)
                    {
                        color = "dino";
                    }

                    _background = InitializeGraphic(color + "_bg");
                    _dimDoneButton = InitializeButtonSprite(color + "_btn_done_dim");
                    // The same highlighted image is used for both of the last two sprite
                    // arguments.
                    _doneButton = InitializeButtonSprite(color + "_btn_done", color + "_btn_done_hi",
                        color + "_btn_done_hi");

                    // Stored so that later code can reuse the themed names; every asset name is
                    // the theme prefix plus a fixed suffix.
                    _targetBoxName = color + "_targetbox";
                    _targetBoxHiName = color + "_targetbox_hi";
                    _questionBoxName = color + "_questionbox";
                    _questionBoxHiName = color + "_questionbox_hi";

                    _questionBox = InitializeButtonSprite(_questionBoxName, _questionBoxHiName, _questionBoxHiName);
                    _questionText = InitializeText("");

                    // Exactly three boxes are created, filled with the first question's options.
                    // UpdateText later overwrites these texts for each question.
                    for (int i = 0; i < 3; i++)
                    {
                        _targetBoxes.Add(InitializeButtonSprite(_targetBoxName, _targetBoxHiName, _targetBoxHiName));
                        _targetText.Add(
                            InitializeText(_datasetData.Questions[_currQuestion].Options[i].OptionText));
                    }


                    // _instruct1 and _instruct2 are reused by later states to hold other lines, so
                    // each state reassigns them before playing.
                    _instruct1 = InitializeAudio("CDMC_line_1", requirement: AudioRequirement.Required);
                    _instruct2 = InitializeAudio("CDMC_line_3", requirement: AudioRequirement.Required);

                    _incorrectAudio = InitializeAudio("incorrect_sfx", AudioType.Sfx,
                        AudioRequirement.Required);

                    // Subscribed once for the whole activity; the handler reads _lastClickedBox
                    // and _numTries to decide where to go.
                    _doneButton.Pressed += DoneButtonOnPressed;
                    break;

                case 1:
                    // Runs after the texts exist but before they are re-parented and centred.
                    UpdateText();

                    _background.Location = Point.Origin;
                    _doneButton.Location = _doneButtonPoint;
                    _dimDoneButton.Location = _doneButtonPoint;
                    _doneButton.Visible = false;

                    _questionBox.Location = _questionBoxPoint;
                    _questionBox.Pressed += QuestionBoxOnPressBegan;
                    // The box starts invisible and is faded in at step 2.
                    _questionBox.Opacity = 0;
                    _questionText.Opacity = 0;
                    _questionText.ChangeParentTo(_questionBox);
                    _questionText.FontSize = FontSize;
                    _questionText.CenterOnParent();

                    // Randomises which start slot each box gets; box 0 can therefore arrive at any
                    // of the three final positions.
                    _targetBoxStartingPoints.Shuffle(RandomFactory);

                    // Press handlers are attached once here and remain for all questions.
                    for (int i = 0; i < _targetBoxes.Count; i++)
                    {
                        _targetBoxes[i].Location = _targetBoxStartingPoints[i];
                        _targetBoxes[i].Pressed += TargetBoxOnPressed;
                    }

                    for (int i = 0; i < _targetText.Count; i++)
                    {
                        _targetText[i].FontSize = FontSize;
                        _targetText[i].ChangeParentTo(_targetBoxes[i]);
                        _targetText[i].CenterOnParent();
                    }

                    // One dot per question. Step 4 then initialises the dots and positions them at
                    // y 555.
                    _progressDots = _progressDotsFactory.Create(_numTotalQuestions, 20);
                    StateManager.WaitFor(_progressDots.Download());
                    break;

                case 2:
                    StateManager.WaitFor(_questionBox.FadeIn(1000, 0)); // Fade in question box
                    break;

                case 3:
                    // Each box slides 800 pixels left. For example, a box starting at (1080, 250)
                    // ends at (280, 250), one of the _targetBoxPoints.
                    for (int i = 0; i < _targetBoxes.Count; i++)
                    {
                        StateManager.WaitFor(_targetBoxes[i].MoveTo(
                            new Point(_targetBoxStartingPoints[i].X - 800, _targetBoxStartingPoints[i].Y), 1000,
                            EaseType.EaseInOutSmooth, 0));
                    }
                    break;

                case 4:
                    _progressDots.Initialize();
                    _progressDots.CenterOnScreenAtY(555);
                    NavBar.LegacyShow(false, false);

                    StateManager.WaitFor(AudioManager.Play(_instruct1));
                    break;

                case 5:
                    StateManager.WaitFor(AudioManager.Play(_instruct2));
                    break;

                // Step 6 moves on to the first question.
                case 6:
                    StateManager.GoToState(Question);
                    break;

                // Any interaction past the last case repeats instead of advancing.
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Sets up audio for the current question, plays it, then enables the boxes and waits for a
        /// choice.
        /// </summary>
        [State(Question)]
        public void Question_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Shuffle target text and boxes and update question if not first question

                    if (_currQuestion > 0)
                    {
                        ShuffleTargetBoxes();
                        UpdateText();
                    }

                    // Resets the try counter that the done and box handlers check.
                    _numTries = 0;
                    _questionAudio =
                        InitializeAudio(_datasetData.Questions[_currQuestion].QuestionAudio, AudioType.Dialog);
                    _answerAudio = InitializeAudio(_datasetData.Questions[_currQuestion].Options[0].OptionAudio,
                        AudioType.StandardWord);
                    // The sound clip is numbered from 1. For example, question index 2 loads
                    // "sound3".
                    _soundAudio = InitializeAudio("sound" + (_currQuestion + 1), AudioType.StandardWord);
                    // Plays the question audio and then its sound clip; the same sequence is
                    // replayed by a question-box press and by FirstIncorrect.
                    _questionAudioSequence = InitializeAudioSequence(_questionAudio, _soundAudio);
                    _doneButton.Visible = false;
                    break;

                case 1:
                    // A new sequence is built for each question, so its start and stop handlers
                    // must be attached each time.
                    _questionAudioSequence.Started += QuestionAudioSequenceOnStarted;
                    _questionAudioSequence.Stopped += QuestionAudioSequenceOnStopped;
                    break;

                case 2:
                    _questionBox.Highlight();
                    StateManager.WaitFor(AudioManager.PlayInstruction(_questionAudioSequence));
                    break;

                // The boxes are enabled only after the instruction finishes. This also re-enables
                // any box that a previous question disabled as a wrong answer.
                case 3:
                    _questionBox.Unhighlight();

                    foreach (var targetBox in _targetBoxes)
                    {
                        targetBox.Enable();
                    }
                    _questionBox.Enable();

                    EnableUserInput(15000);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Builds feedback audio from the try count. A first-try success plays CDMC_line_5 and
        /// scores true; a second-try success plays CDMC_line_6; after two misses only the sound
        /// plays. The last two cases score false.
        /// </summary>
        [State(Correct)]
        public void Correct_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    _questionBox.Disable();

                    _targetBoxes[0].Unhighlight(); // In case the correct answer was the only answer checked.

                    // Necessary to avoid doublepress
                    foreach (var targetBox in _targetBoxes)
                    {
                        targetBox.Disable();
                    }

                    // This state will be called once per question
                    // Make review audio sequence based on how many tries
                    if (_numTries == 0)
                    {
                        // Only first-try answers earn a point and a Correct dot.
                        _numPoints++;
                        _progressDots.SetStatus(ProgressStatus.Correct, _currQuestion);

                        // The question number passed here is 1-based; when it returns true the
                        // option audio is appended to the sequence.
                        if (_dataProvider.RepeatTargetWord(DataSet, _currQuestion + 1))
                        {
                            _rewardAudio = InitializeAudioSequence(
                                InitializeAudio("CDMC_line_5", requirement: AudioRequirement.Required),
                                _soundAudio, _answerAudio);
                        }
                        else
                        {
                            _rewardAudio = InitializeAudioSequence(
                                InitializeAudio("CDMC_line_5", requirement: AudioRequirement.Required),
                                _soundAudio);
                        }

                        // Keyed by skill, so the Reward step submits one value per distinct skill
                        // name.
                        _scoring[_datasetData.Questions[_currQuestion].SkillName] = true;
                    }
                    else if (_numTries == 1)
                    {
                        if (_dataProvider.RepeatTargetWord(DataSet, _currQuestion + 1))
                        {
                            _rewardAudio = InitializeAudioSequence(
                                InitializeAudio("CDMC_line_6", requirement: AudioRequirement.Required),
                                _soundAudio, _answerAudio);
                        }
                        else
                        {
                            _rewardAudio = InitializeAudioSequence(
                                InitializeAudio("CDMC_line_6", requirement: AudioRequirement.Required),
                                _soundAudio);
                        }

                        _scoring[_datasetData.Questions[_currQuestion].SkillName] = false;
                    }
                    else
                    {
                        if (_dataProvider.RepeatTargetWord(DataSet, _currQuestion + 1))
                        {
                            _rewardAudio = InitializeAudioSequence(_soundAudio, _answerAudio);
                        }
                        else
                        {
                            _rewardAudio = InitializeAudioSequence(_soundAudio);
                        }

                        _scoring[_datasetData.Questions[_currQuestion].SkillName] = false;
                    }
                    break;

                case 1:
                    StateManager.WaitFor(AudioManager.Play(_rewardAudio));
                    break;

                case 2:
                    // Advances and picks the next state. For example, with 5 questions, finishing
                    // index 4 makes _currQuestion 5, which is not less than 5, so Reward follows.
                    _currQuestion++;
                    StateManager.GoToState(_currQuestion < _numTotalQuestions ? Question : Reward);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Entered after the first wrong submission. It marks the dot as attempted, then plays
        /// CDMC_line_7 and the question again.
        /// </summary>
        [State(FirstIncorrect)]
        public void FirstIncorrect_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _doneButton.Visible = false;
                    _progressDots.SetStatus(ProgressStatus.Attempted, _currQuestion);
                    // Raises _numTries to 1, so the next wrong submission goes to SecondIncorrect.
                    _numTries++;
                    DisableUserInput();
                    _questionBox.Disable();

                    _instruct1 = InitializeAudio("CDMC_line_7", requirement: AudioRequirement.Required);
                    break;

                case 1:
                    StateManager.WaitFor(AudioManager.Play(_instruct1));
                    break;

                case 2:
                    // Replays the current question sequence, built in Question_State.
                    StateManager.WaitFor(AudioManager.PlayInstruction(_questionAudioSequence));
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
        /// Entered after the second wrong submission. It flashes box 0; from now on, pressing that
        /// box alone is enough to reach Correct.
        /// </summary>
        [State(SecondIncorrect)]
        public void SecondIncorrect_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _doneButton.Visible = false;
                    // Submission is turned off here, because TargetBoxOnPressed handles box 0
                    // directly once _numTries is 2.
                    _doneButton.Disable();
                    // Brings _numTries to 2, the value TargetBoxOnPressed checks.
                    _numTries++;
                    DisableUserInput();

                    _instruct1 = InitializeAudio("CDMC_line_9", requirement: AudioRequirement.Required);
                    _instruct2 = InitializeAudio("CDMC_line_10", requirement: AudioRequirement.Required);
                    break;

                case 1:
                    _targetBoxes[0].StartFlashing(); // Outline the correct answer.
                    StateManager.WaitFor(AudioManager.Play(_instruct1));
                    break;

                case 2:
                    // Unlike the other steps, this step is not handed to WaitFor.
                    AudioManager.PlayInstruction(_instruct2);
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
        /// Shows the reward screen scored as _numPoints out of _numTotalQuestions, plays the
        /// closing lines and submits the skill results.
        /// </summary>
        [State(Reward)]
        public void Reward_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();

                    _instruct1 = InitializeAudio("CDMC_line_14", requirement: AudioRequirement.Required);
                    _instruct2 = InitializeAudio("CDMC_line_17", requirement: AudioRequirement.Required);

                    // This Download is what step 0 waits on; Show is called only at step 2.
                    _rewardScreen = _rewardScreenFactory.Create(MediaSet, _numPoints, _numTotalQuestions, true);
                    StateManager.WaitFor(_rewardScreen.Download());
                    break;

                case 1:
                    StateManager.WaitFor(AudioManager.Play(_instruct1));
                    break;

                case 2:
                    _rewardScreen.Show();
                    // Moves the dots from y 555 to 475.
                    _progressDots.CenterOnScreenAtY(475); // Puts below reward screen
                    NavBar.LegacyShow(false, false);
                    StateManager.WaitFor(AudioManager.Play(_rewardScreen.PlayAudio()));
                    break;

                case 3:
                    NavBar.EnableButton(NavBarButton.LetsGo);
                    NavBar.LegacyShow(false, false);
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct2));

                    // Submits the per-skill first-try results gathered in Correct_State.
                    SetMasteryScoresData(_scoring);

                    break;

                case 4:
                    EnableUserInput(15000);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        #region Events



        /// <summary>
        /// Highlights only the pressed box and reveals the done button. If _numTries is 2 and the
        /// pressed box is box 0, the answer is accepted without pressing done.
        /// </summary>
        private void TargetBoxOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            // i follows the foreach position, so it matches the index of the pressed box in
            // _targetBoxes.
            int i = 0; // Loop through all boxes, highlight the one pressed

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

            // This check uses the updated _selectedAnswerIndex. For example, after two misses,
            // pressing box 0 gives index 0 with _numTries 2, which goes straight to Correct.
            if (_selectedAnswerIndex == 0 && _numTries == 2)
            {
                _doneButton.Visible = false;
                _doneButton.Disable();
                StateManager.GoToState(Correct);
            }
        }

        /// <summary>
        /// Pairs with QuestionAudioSequenceOnStarted, so the box stays lit only while the sequence
        /// plays.
        /// </summary>
        private void QuestionAudioSequenceOnStopped(object sender, AudioSequenceEventArgs audioSequenceEventArgs)
        {
            _questionBox.Unhighlight();
        }

        private void QuestionAudioSequenceOnStarted(object sender, AudioSequenceEventArgs audioSequenceEventArgs)
        {
            _questionBox.Highlight(); // Will highlight every time audio started.
        }

        /// <summary>
        /// Any press replays the question and sound, in any state after Intro step 1, while the box
        /// is enabled.
        /// </summary>
        private void QuestionBoxOnPressBegan(object sender, PressEventArgs pressEventArgs)
        {
            _questionBox.Highlight(); // Will highlight whenever the button is pressed

            AudioManager.Play(_questionAudioSequence);
        }

        /// <summary>
        /// Compares the last pressed box with box 0. On a miss, the chosen box is disabled and
        /// grayed, a sound effect plays, and the state becomes FirstIncorrect when _numTries is 0
        /// or SecondIncorrect when it is 1.
        /// </summary>
        private void DoneButtonOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            // Correct answer always at zero index
            if (_targetBoxes[0] == _lastClickedBox)
            {
                StateManager.GoToState(Correct);
            }
            else // Incorrect answer
            {
                // Graying and disabling stop the same wrong option from being picked again for
                // this question; ShuffleTargetBoxes undoes the gray.
                _targetBoxes[_selectedAnswerIndex].Disable();
                _targetBoxes[_selectedAnswerIndex].Gray();
                AudioManager.PlaySfx(_incorrectAudio, 0.5f);

                // _numTries is raised inside the target state, so it still holds its old value
                // here.
                StateManager.GoToState(_numTries == 1 ? SecondIncorrect : FirstIncorrect);
            }
        }

        #endregion

        #region AudioEvents

        /// <summary>
        /// Reacts to specific clips by name: the done button is shown and flashing while
        /// CDMC_line_3 plays, and the LetsGo button flashes during CDMC_line_17.
        /// </summary>
        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            switch (e.Audio.AudioName)
            {
                case "CDMC_line_3":
                    _doneButton.Visible = true;
                    _doneButton.StartFlashing();
                    break;

                case "CDMC_line_17":
                    NavBar.StartFlashing(NavBarButton.LetsGo);
                    break;
            }
        }

        /// <summary>
        /// Undoes what AudioManager_AudioStarted did for the same clip names.
        /// </summary>
        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            switch (e.Audio.AudioName)
            {
                case "CDMC_line_3":
                    _doneButton.StopFlashing();
                    _doneButton.Visible = false;
                    break;

                case "CDMC_line_17":
                    NavBar.StopFlashing(NavBarButton.LetsGo);
                    break;
            }
        }

        #endregion

        /// <summary>
        /// Sets the question and option texts for _currQuestion. The question text is cut at its
        /// last '('. For example, "abc (x)" finds '(' at 4 and shows "abc ". Text with no '(' is
        /// kept whole.
        /// </summary>
        private void UpdateText()
        {
            var q = _datasetData.Questions[_currQuestion].QuestionText;
            int startOfGrammarSkill = q.LastIndexOf('(');
            // Without this, Substring would be called with -1 and would throw.
            if (startOfGrammarSkill < 0) startOfGrammarSkill = q.Length;
            string newQuestionText = q.Substring(0, startOfGrammarSkill); // Remove grammar skill in parentheses

            _questionText.SetText(newQuestionText);

            // Assumes every question has at least three options.
            for (int i = 0; i < 3; i++)
            {
                _targetText[i].SetText(_datasetData.Questions[_currQuestion].Options[i].OptionText);
            }
        }

        /// <summary>
        /// Relies on Shuffle reordering the array itself, since its result is not stored; box 0
        /// then lands at a random slot.
        /// </summary>
        private void ShuffleTargetBoxes()
        {
            _targetBoxPoints.Shuffle(RandomFactory);

            for (int i = 0; i < _targetBoxes.Count; i++)
            {
                _targetBoxes[i].Location = _targetBoxPoints[i];
                // Clears the gray left on wrong answers from the previous question.
                _targetBoxes[i].Ungray();
            }
        }
    }
}
