/*
 * Runs a drag-the-word reading comprehension activity as a state machine. Each question shows a
 * sentence with a blank and three draggable answer words, and a question is type A (a picture) or
 * type B (a story excerpt read aloud with word-by-word highlighting). Dropping a word on the
 * visible light spot fills the blank and sends control to the correct-drop or incorrect-drop
 * state. Wrong drops return to waiting, and a correct drop either loads the next question or ends
 * the activity. The states share _currentQuestion, which starts at -1 and is advanced only by
 * PrepareActivityForNextQuestion, and _numberOfIncorrects, which sets the reward colour and
 * whether prompts are replayed. At the end, the number of questions answered right on the first
 * try is stored as the data set's score.
 */
#region

using SelvoVel.Extensions;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs.English;
using ValneRex.Attributes;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Manager;
using ValneRex.Primitives;
using ValneRex.Sprites;
using System;
using System.Collections.Generic;
using System.Text;

#endregion

namespace SelvoVel.ReadAlongComprehension
{
    [ProductFeature(Product.Enjoy)]
    [ActivityVisibility(ReleaseLevel.Alpha, ReleaseVisibility.Debug)]
    public class ReadAlongComprehension : Activity
    {
        #region State Constants

        /// <summary>
        /// State ids bound to the state methods through the State attribute. The flow is intro,
        /// read question, wait for drop, then correct or incorrect drop. An incorrect drop loops
        /// back to waiting. A correct drop goes to question end, which returns to read question, or
        /// goes straight to the end state after the last question.
        /// </summary>
        protected const int INTRO_STATE = 1;
        protected const int READ_QUESTION_STATE = 2;
        protected const int WAIT_FOR_DROP_STATE = 3;
        protected const int CORRECT_DROP_STATE = 4;
        protected const int INCORRECT_DROP_STATE = 5;
        protected const int QUESTION_END_STATE = 6;
        protected const int END_STATE = 7;

        #endregion State Constants

        #region Interaction Constants

        /// <summary>
        /// The interactions of a state, in order; the later ones are named after the idle time
        /// that has passed when they run, each earlier one waiting on an audio or a delay.
        /// </summary>
        protected const int PRIMARY_USER_INTERACTION = 0;
        protected const int SECONDARY_USER_INTERACTION = 1;
        protected const int THREE_TO_FIVE_SEC_IDLE_INTERACTION = 2;
        protected const int SIX_TO_EIGHT_SEC_IDLE_INTERACTION = 3;
        protected const int EIGHT_PLUS_SEC_IDLE_INTERACTION = 4;
        /// <summary>
        /// This shares the value 4 with EIGHT_PLUS_SEC_IDLE_INTERACTION. The intro state uses that
        /// name, while WaitForDrop uses this one, so both refer to the same interaction slot.
        /// </summary>
        protected const int EIGHT_TO_TEN_SEC_IDLE_INTERACTION = 4;
        protected const int TEN_TO_TWELVE_SEC_IDLE_INTERACTION = 5;
        protected const int TWELVE_TO_FOURTEEN_SEC_IDLE_INTERACTION = 6;
        protected const int FOURTEEN_PLUS_SEC_IDLE_INTERACTION = 7;

        /// <summary>
        /// The time-out interval once input is enabled, in milliseconds.
        /// </summary>
        protected const int MINIMUM_IDLE_TIMEOUT = TimeOutManagerConstants.DEFAULT_TIMEOUT_INTERVAL_MS;

        #endregion Interaction Constants

        #region Constants

        private const int _answerTextWidth = 185;
        private const int _typeAQuestionTextWidth = 265;
        private const int _typeBQuestionTextWidth = 580;
        private const int _typeBExcerptTextWidth = 640;
        /// <summary>
        /// Estimated width of one underscore character, used by ResetQuestionText to guess how many
        /// characters of the blank run past the right edge of the question text.
        /// </summary>
        private const int _approxUnderscoreWidth = 14;

        #endregion Constants

        #region Data Variables

        /// <summary>
        /// Loaded once in the constructor. The position of a question in Questions decides its
        /// number, and asset names use that number plus one.
        /// </summary>
        private ReadAlongComprehensionDataSetData _data;

        #endregion Data Variables

        #region Audio Variables

        /// <summary>
        /// Two congratulation clips; CorrectDrop picks one at random for each correct answer.
        /// </summary>
        private readonly IAudio[] _congrats = new IAudio[2];
        private IAudio _instruct1;
        private IAudio _instruct2;
        private IAudio _instruct3;
        private IAudio _instruct4;
        private IAudio _instruct5;
        private IAudio _instruct7;
        private IAudio _letsGo;
        private IAudio _correctSfx;
        private IAudio _incorrectSfx;
        private IAudio _bgMusic;
        /// <summary>
        /// Set only for type B questions and null for type A. ReadQuestion and the excerpt box
        /// press handler check for null before playing it.
        /// </summary>
        private IAudio _currentQuestionAudio;
        private IAudio _currentQuestionExcerptAudio;
        /// <summary>
        /// Rebuilt for each question. Entry i is the audio for _answerTexts[i], and entry 0 always
        /// belongs to the correct answer.
        /// </summary>
        private List<IAudio> _answerAudios;
        private IAudio _completeAudio;

        #endregion Audio Variables

        #region Graphic Variables

        private IGraphic _background;
        private List<IGraphic> _answerHolders;
        private IGraphic _questionGraphicBorder;
        private IGraphic _questionGraphicLightSpot;
        private IGraphic _questionTextLightSpot;
        private IGraphic _textExcerptBox;
        private IGraphic _currentQuestionGraphic;

        #endregion Graphic Variables

        #region Text Variables

        /// <summary>
        /// Offset added to a holder's location to place an answer word inside it. It is reused
        /// whenever a word snaps back into a holder.
        /// </summary>
        private readonly Point _answerTextLocation = new Point(111, 48);
        private List<IText> _answerTexts;
        private IText _currentQuestionExcerptText;
        private IText _currentQuestionText;

        #endregion Text Variables

        #region Location Variables

        /// <summary>
        /// One screen position per answer holder, from left to right. The count of three matches
        /// the fixed loops of three that build the answers.
        /// </summary>
        private readonly List<Point> _answerHolderLocations = new List<Point>
        {
                    new Point(60, 420),
                    new Point(300, 420),
                    new Point(540, 420)
        };
        private readonly Point _typeAQuestionLocation = new Point(105, 70);
        private readonly Point _typeAQuestionLightSpotLocation = new Point(37, 21);
        private readonly Point _typeAGraphicLocation = new Point(417, 63);
        private readonly Point _typeAGraphicBorderLocation = new Point(409, 58);
        private readonly Point _typeBQuestionLocation = new Point(105, 250);
        private readonly Point _typeBQuestionLightSpotLocation = new Point(37, 205);
        private readonly Point _typeBExceprtLocation = new Point(45, 45);
        private readonly Point _typeBExcerptBoxLocation = new Point(43, 44);
        /// <summary>
        /// These protected read-only properties expose the private fields listed here to derived
        /// activities.
        /// </summary>
        protected int GnumberOfIncorrects => _numberOfIncorrects;

        protected List<IGraphic> GanswerHolders => _answerHolders;

        protected List<Point> GanswerHolderLocations => _answerHolderLocations;

        protected List<IText> GanswerTexts => _answerTexts;

        protected int GcurrentQuestion => _currentQuestion;

        protected ReadAlongComprehensionDataSetData Gdata => _data;

        protected Point GanswerTextLocation => _answerTextLocation;

        protected IGraphic GquestionGraphicLightSpot => _questionGraphicLightSpot;

        protected IGraphic GquestionTextLightSpot => _questionTextLightSpot;

        protected IText GcurrentQuestionExcerptText => _currentQuestionExcerptText;

        protected IText GcurrentQuestionText => _currentQuestionText;

        #endregion Location Variables

        #region Question Variables

        /// <summary>
        /// Index into _data.Questions; -1 means no question has been prepared yet.
        /// </summary>
        private int _currentQuestion;
        /// <summary>
        /// Wrong drops on the current question. It is reset to 0 when the next question is
        /// prepared.
        /// </summary>
        private int _numberOfIncorrects;
        private List<TextWithAudio> _currentAnswerChoices;
        /// <summary>
        /// The run of underscores shown in place of the '_' in the question text. It is as long as
        /// the longest answer and may get spaces inserted so the line can wrap.
        /// </summary>
        private string _currentQuestionUnderline;
        /// <summary>
        /// Counts how many times each lowercase word has been cued during the current excerpt
        /// playback, so that the nth cue of a word highlights the nth occurrence.
        /// </summary>
        private readonly Dictionary<string, int> _wordInstances;
        private short _numCorrectOnFirstTry;
        private IProgressDots _progressDots;
        private readonly IProgressDotsFactory _progressDotsFactory;

        #endregion Question Variables

        /// <summary>
        /// Creates a new instance of a ReadAlongComprehension Activity
        /// </summary>
        public ReadAlongComprehension(ActivityDependencies dependencies, IProgressDotsFactory progressDotsFactory)
            : base(dependencies)
        {
            _wordInstances = new Dictionary<string, int>();
            // Questions are fetched for the base activity's DataSet at construction time, before
            // any state runs.
            _data = new ReadAlongComprehensionDataProvider(DynamicDataProvider).GetQuestionsForDataSet(DataSet);
            _progressDotsFactory = progressDotsFactory;
        }

        /// <summary>
        /// This state displays an introduction to the simulation.
        /// </summary>
        [State(INTRO_STATE)]
        public void SetupAndIntro()
        {
            switch (StateManager.Interaction)
            {
                //Load activity resources
                case PRIMARY_USER_INTERACTION:
                    // Sets _currentQuestion to -1 so the first PrepareActivityForNextQuestion call
                    // moves it to question 0.
                    SetUpQuestions();
                    // One progress dot per question.
                    _progressDots = _progressDotsFactory.Create(_data.Questions.Count, 5);
                    StateManager.WaitFor(_progressDots.Download());

                    _instruct1 = InitializeAudio("Instruct1");
                    _instruct2 = InitializeAudio("Instruct2");
                    _instruct3 = InitializeAudio("Instruct3");
                    _instruct4 = InitializeAudio("Instruct4");
                    _instruct5 = InitializeAudio("Instruct5");
                    _instruct7 = InitializeAudio("Instruct7");
                    _congrats[0] = InitializeAudio("Congrats1");
                    _congrats[1] = InitializeAudio("Congrats2");
                    _letsGo = InitializeAudio("LetsGo");
                    // The Let's Go button flashes only while this clip is playing.
                    _letsGo.Started += (s, e) =>
                    {
                        NavBar.StartFlashing(NavBarButton.LetsGo);
                    };
                    _letsGo.Stopped += (s, e) =>
                    {
                        NavBar.StopFlashing(NavBarButton.LetsGo);
                    };
                    _correctSfx = InitializeAudio("CorrectSFX", AudioType.Sfx);
                    _incorrectSfx = InitializeAudio("IncorrectSFX", AudioType.Sfx);
                    _bgMusic = InitializeAudio("BGMusic", AudioType.Sfx);

                    _background = InitializeGraphic("Background");
                    _background.Location = new Point(0, 0);
                    _questionGraphicLightSpot = InitializeGraphic("QuestionGraphicLightSpot");
                    _questionGraphicBorder = InitializeGraphic("QuestionGraphicBorder");
                    _questionTextLightSpot = InitializeGraphic("QuestionTextLightSpot");
                    _textExcerptBox = InitializeGraphic("TextExcerptBox");
                    _textExcerptBox.Pressed += _textExcerptBox_Pressed;

                    _currentAnswerChoices = new List<TextWithAudio>();
                    _answerAudios = new List<IAudio>();
                    _answerHolders = new List<IGraphic>();
                    _answerTexts = new List<IText>();
                    // The three answer slots are created once and reused for every question.
                    // Vars["Index"] stays fixed and picks the slot's audio, while the holder a
                    // slot sits in changes with each shuffle.
                    for (var i = 0; i < 3; i++)
                    {
                        var answerHolder = InitializeGraphic("SelectionBox");
                        answerHolder.Location = _answerHolderLocations[i];

                        var answerText = InitializeText("");
                        answerText.FontSize = 24;
                        answerText.SetHighlightColor(255, 255, 255);
                        answerText.Width = _answerTextWidth;
                        answerText.TextAlignment = Common.TextAlignment.Center;
                        answerText.CenterRegPoint(false, true);
                        answerText.Location = answerHolder.Location + _answerTextLocation;
                        answerText.Dragging.IsEnabled = true;
                        answerText.Vars["Index"] = i;
                        answerText.PressBegan += answer_PressBegan;
                        answerText.PressEnded += answer_PressEnded;

                        _answerHolders.Add(answerHolder);
                        _answerTexts.Add(answerText);
                    }

                    _currentQuestionExcerptText = InitializeText("", _textExcerptBox);
                    _currentQuestionExcerptText.Width = _typeBExcerptTextWidth;
                    _currentQuestionExcerptText.SetHighlightColor(255, 255, 255);

                    _currentQuestionText = InitializeText("");
                    _currentQuestionText.FontFamily = FontFamily.DejaVuSans;
                    _currentQuestionText.FontSize = 28;
                    _currentQuestionText.Pressed += _currentQuestionText_Pressed;
                    break;
                case SECONDARY_USER_INTERACTION:
                    _progressDots.Initialize();
                    _progressDots.CenterOnScreenAtY(555);
                    NavBar.LegacyShow(false);
                    _progressDots.Show();
                    // Prepares question 0 here, so the question is already on screen before the
                    // instructions play.
                    PrepareActivityForNextQuestion();

                    break;
                case THREE_TO_FIVE_SEC_IDLE_INTERACTION:
                    // Background music is started looping before the first instruction.
                    AudioManager.PlaySfx(_bgMusic, 1, true);
                    StateManager.WaitFor(AudioManager.Play(_instruct1));
                    break;
                case SIX_TO_EIGHT_SEC_IDLE_INTERACTION:
                    StateManager.WaitFor(AudioManager.Play(_instruct2));
                    break;
                case EIGHT_PLUS_SEC_IDLE_INTERACTION:
                    // Reaches the same interaction value that WaitForDrop names
                    // EIGHT_TO_TEN_SEC_IDLE_INTERACTION.
                    StateManager.GoToState(READ_QUESTION_STATE);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// This state reads the question to the user
        /// </summary>
        [State(READ_QUESTION_STATE)]
        public void ReadQuestion()
        {
            switch (StateManager.Interaction)
            {
                case PRIMARY_USER_INTERACTION:
                    // Input stays off while the excerpt and question are read. WaitForDrop turns
                    // it back on after reading the answers.
                    DisableUserInput();
                    // Type A questions have no excerpt audio, so this interaction has nothing to
                    // wait on and the question audio comes next.
                    if (_currentQuestionExcerptAudio != null)
                        StateManager.WaitFor(AudioManager.Play(_currentQuestionExcerptAudio));
                    break;
                case SECONDARY_USER_INTERACTION:
                    StateManager.WaitFor(AudioManager.Play(_currentQuestionAudio));
                    break;
                case THREE_TO_FIVE_SEC_IDLE_INTERACTION:
                    StateManager.GoToState(WAIT_FOR_DROP_STATE);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// This state waits for a selection to be dropped onto the blank in the question
        /// </summary>
        [State(WAIT_FOR_DROP_STATE)]
        public void WaitForDrop()
        {
            switch (StateManager.Interaction)
            {
                case PRIMARY_USER_INTERACTION:
                    // The instruction and the reading of the answers happen only on a first
                    // attempt. After a wrong drop, only the 1000 ms delays run, so the later steps
                    // come quickly.
                    if (_numberOfIncorrects == 0)
                    {
                        AudioManager.SetLastInstruction(_instruct3);
                        StateManager.WaitFor(Delay(1000));
                    }
                    break;
                case SECONDARY_USER_INTERACTION:
                    if (_numberOfIncorrects == 0)
                        StateManager.WaitFor(AudioManager.Play(_currentAnswerChoices[0].IAudio));
                    break;
                case THREE_TO_FIVE_SEC_IDLE_INTERACTION:
                    StateManager.WaitFor(Delay(1000));
                    break;
                case SIX_TO_EIGHT_SEC_IDLE_INTERACTION:
                    if (_numberOfIncorrects == 0)
                        StateManager.WaitFor(AudioManager.Play(_currentAnswerChoices[1].IAudio));
                    break;
                case EIGHT_TO_TEN_SEC_IDLE_INTERACTION:
                    StateManager.WaitFor(Delay(1000));
                    break;
                case TEN_TO_TWELVE_SEC_IDLE_INTERACTION:
                    if (_numberOfIncorrects == 0)
                        StateManager.WaitFor(AudioManager.Play(_currentAnswerChoices[2].IAudio));
                    break;
                case TWELVE_TO_FOURTEEN_SEC_IDLE_INTERACTION:
                    StateManager.WaitFor(Delay(1000));
                    break;
                case FOURTEEN_PLUS_SEC_IDLE_INTERACTION:
                    // On a first attempt, input is not enabled until all three answers have been
                    // read.
                    EnableUserInput(MINIMUM_IDLE_TIMEOUT);
                    if (_numberOfIncorrects == 0)
                        AudioManager.PlayInstruction(_instruct3);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// This state deals with a correct drop onto the blank.
        /// </summary>
        [State(CORRECT_DROP_STATE)]
        public void CorrectDrop()
        {
            switch (StateManager.Interaction)
            {
                //Give positive feedback
                case PRIMARY_USER_INTERACTION:
                    // The reward depends on wrong drops before the correct one: none gives green
                    // and Correct, one gives yellow and Repeat, and two or more give red and
                    // Incorrect. Only the first case counts toward the score.
                    if (_numberOfIncorrects == 0)
                    {
                        _numCorrectOnFirstTry++;
                        RewardManager.AddBoosterBit(BoosterBitColor.Green);
                        _progressDots.SetStatus(ProgressStatus.Correct, _currentQuestion);
                    }
                    else if (_numberOfIncorrects == 1)
                    {
                        RewardManager.AddBoosterBit(BoosterBitColor.Yellow);
                        _progressDots.SetStatus(ProgressStatus.Repeat, _currentQuestion);
                    }
                    else
                    {
                        RewardManager.AddBoosterBit(BoosterBitColor.Red);
                        _progressDots.SetStatus(ProgressStatus.Incorrect, _currentQuestion);
                    }
                    DisableUserInput();
                    // Plays the correct sound and then one of the two congratulation clips, and
                    // waits for the whole sequence.
                    StateManager.WaitFor(AudioManager.Play(InitializeAudioSequence(_correctSfx, _congrats[RandomFactory.Next(_congrats.Length)])));
                    // Ungraying restores any wrong choices that were grayed out, and disabling all
                    // answers stops further drags during feedback.
                    foreach (IText text in _answerTexts)
                    {
                        text.Disable();
                        text.Ungray();
                    }
                    _currentQuestionText.Disable();
                    _textExcerptBox.Disable();
                    break;
                case SECONDARY_USER_INTERACTION:
                    StateManager.WaitFor(AudioManager.Play(_completeAudio));
                    break;
                case THREE_TO_FIVE_SEC_IDLE_INTERACTION:
                    // With 5 questions, indexes 0 to 3 go to QUESTION_END_STATE, and index 4 (the
                    // last question) goes to END_STATE.
                    StateManager.GoToState(_currentQuestion < _data.Questions.Count - 1 ? QUESTION_END_STATE : END_STATE);
                    break;
                case SIX_TO_EIGHT_SEC_IDLE_INTERACTION:
                    EnableUserInput(MINIMUM_IDLE_TIMEOUT);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// This state deals with an incorrect drop onto the blank.
        /// </summary>
        [State(INCORRECT_DROP_STATE)]
        public void IncorrectDrop()
        {
            switch (StateManager.Interaction)
            {
                case PRIMARY_USER_INTERACTION:
                    // This count drives the retry behaviour in WaitForDrop and the reward colour
                    // in CorrectDrop.
                    _numberOfIncorrects = _numberOfIncorrects + 1;
                    StateManager.WaitFor(AudioManager.Play(InitializeAudioSequence(_incorrectSfx, _instruct4)));

                    // The dot is marked Incorrect at once. A later correct drop overwrites it with
                    // Repeat or Incorrect, depending on the count.
                    _progressDots.SetStatus(ProgressStatus.Incorrect, _currentQuestion);
                    break;
                case SECONDARY_USER_INTERACTION:
                    EnableUserInput(MINIMUM_IDLE_TIMEOUT);
                    AudioManager.PlayInstruction(_instruct5);
                    // Puts the blank back in place of the wrong word that ReplaceBlankWithWord
                    // inserted. The wrong answer stays grayed and disabled, so it cannot be
                    // dropped again.
                    ResetQuestionText();
                    break;
                case THREE_TO_FIVE_SEC_IDLE_INTERACTION:
                    StateManager.GoToState(WAIT_FOR_DROP_STATE);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// This state deals with cleaning up a question.
        /// </summary>
        [State(QUESTION_END_STATE)]
        public void QuestionEnd()
        {
            switch (StateManager.Interaction)
            {
                case PRIMARY_USER_INTERACTION:
                    NavBar.StopFlashing(NavBarButton.NextActivity);
                    NavBar.DisableButton(NavBarButton.NextActivity, true);
                    AudioManager.InterruptAudio();
                    break;
                case SECONDARY_USER_INTERACTION:
                    // Advances _currentQuestion and lays out the next question. Past the last
                    // question, it changes nothing, and the next interaction sends control to
                    // END_STATE.
                    PrepareActivityForNextQuestion();
                    break;
                case THREE_TO_FIVE_SEC_IDLE_INTERACTION:
                    // The check uses the index after it was advanced. CorrectDrop sends control
                    // here only when more questions remain, so this normally goes to
                    // READ_QUESTION_STATE.
                    if (_currentQuestion < _data.Questions.Count)
                    {
                        StateManager.GoToState(READ_QUESTION_STATE);
                    }
                    else
                    {
                        StateManager.GoToState(END_STATE);
                    }
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// This state handles the end game experience.
        /// </summary>
        [State(END_STATE)]
        public void EndState()
        {
            switch (StateManager.Interaction)
            {
                case PRIMARY_USER_INTERACTION:
                    break;
                case SECONDARY_USER_INTERACTION:
                    NavBar.EnableButton(NavBarButton.LetsGo, false);
                    NavBar.LegacyShow(false);

                    StateManager.WaitFor(AudioManager.Play(_instruct7));

                    // The score is recorded in the same interaction that starts the closing audio,
                    // not after that audio finishes.
                    ScoreDataset();
                    break;
                case THREE_TO_FIVE_SEC_IDLE_INTERACTION:
                    AudioManager.PlayInstruction(_letsGo);
                    EnableUserInput(MINIMUM_IDLE_TIMEOUT);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Handles the end of a drag on an answer word. A drop on the visible light spot is judged,
        /// and any other drop snaps the word back to its holder.
        /// </summary>
        private void answer_PressEnded(object sender, PressEventArgs e)
        {
            var answerText = sender as IText;
            if (answerText != null)
            {
                // && binds tighter than ||, so a hit counts only on a visible spot. Type A
                // questions show the picture spot and type B questions show the text spot, never
                // both.
                if (_questionGraphicLightSpot.Visible && _questionGraphicLightSpot.HitTest(e.Point) ||
                    _questionTextLightSpot.Visible && _questionTextLightSpot.HitTest(e.Point))
                {
                    DisableUserInput();
                    var word = answerText.GetText();

                    ReplaceBlankWithWord(word);

                    answerText.Visible = true;
                    answerText.Gray();
                    answerText.Disable();
                    // After being judged, the grayed word goes back into the holder of the choice
                    // whose text matches it.
                    for (var i = 0; i < _currentAnswerChoices.Count; i++)
                        if (_currentAnswerChoices[i].IText.GetText() == answerText.GetText())
                            answerText.Location = _currentAnswerChoices[i].Holder.Location + _answerTextLocation;

                    // The answer is judged by exact string equality with the question's
                    // AnswerText.
                    if (word == _data.Questions[_currentQuestion].AnswerText)
                    {
                        StateManager.GoToState(CORRECT_DROP_STATE);
                    }
                    else
                    {
                        StateManager.GoToState(INCORRECT_DROP_STATE);
                    }
                }
                else
                {
                    // LocationIndex is the holder slot assigned at the last shuffle.
                    var i = (int)answerText.Vars["LocationIndex"];
                    var location = _currentAnswerChoices[i].Holder;
                    answerText.Location = location.Location + _answerTextLocation;
                }
            }
        }

        /// <summary>
        /// The audio is chosen by the fixed Index, not the holder slot. Audio and text were both
        /// built for the same index, so they always match after a shuffle.
        /// </summary>
        private void answer_PressBegan(object sender, PressEventArgs e)
        {
            var answerText = sender as IText;
            var index = (int)answerText.Vars["Index"];
            AudioManager.Play(_answerAudios[index]);
        }

        private void _textExcerptBox_Pressed(object sender, PressEventArgs e)
        {
            if (_currentQuestionExcerptAudio != null)
            {
                AudioManager.Play(_currentQuestionExcerptAudio);
            }
        }

        private void _currentQuestionText_Pressed(object sender, PressEventArgs e)
        {
            if (_currentQuestionAudio != null)
            {
                AudioManager.Play(_currentQuestionAudio);
            }
        }

        /// <summary>
        /// Cleared at the start of each excerpt playback, so a replay highlights words from their
        /// first occurrence again.
        /// </summary>
        private void _currentQuestionExcerptAudio_Started(object sender, AudioEventArgs e)
        {
            _wordInstances.Clear();
        }

        private void _currentQuestionExcerptAudio_Stopped(object sender, AudioEventArgs e)
        {
            _currentQuestionExcerptText.UnHighlightAllText();
        }

        /// <summary>
        /// Tracks the cued word by occurrence. For the excerpt "the cat saw the dog", the second
        /// "the" cue raises the count to 2, which highlights the second "the".
        /// </summary>
        private void _currentQuestionExcerptAudio_CuePointReached(object sender, CuePointReachedEventArgs e)
        {
            _currentQuestionExcerptText.UnHighlightAllText();

            string lowerCaseWord = e.Text.ToLower();
            if (_wordInstances.ContainsKey(lowerCaseWord))
            {
                _wordInstances[lowerCaseWord]++;
            }
            else
            {
                _wordInstances.Add(lowerCaseWord, 1);
            }

            _currentQuestionExcerptText.HighlightText(lowerCaseWord, _wordInstances[lowerCaseWord], true, true, true, 0);
        }

        /// <summary>
        /// Fills the blank using the raw question text. For "The _ ran." and the word "cat", the
        /// underscore index is 4, removal gives "The  ran.", and inserting at 4 gives "The cat
        /// ran.". The inserted word is then underlined.
        /// </summary>
        private void ReplaceBlankWithWord(string word)
        {
            var questionText = _data.Questions[_currentQuestion].QuestionText;
            var idxOfUnderscore = questionText.IndexOf('_');
            questionText = questionText.Replace("_", "");
            questionText = questionText.Insert(idxOfUnderscore, word);
            _currentQuestionText.SetText(questionText);

            _currentQuestionText.UnderlineText(word, 1, Colors.White);
        }

        /// <summary>
        /// Restores the blank as _currentQuestionUnderline. If the last underscore lands within 30
        /// units of the text's right edge, or past it, the blank is split with spaces so it can
        /// wrap, then the text is measured again. The width must already be set for the current
        /// question type.
        /// </summary>
        private void ResetQuestionText()
        {
            var questionText = _data.Questions[_currentQuestion].QuestionText.Replace("_", _currentQuestionUnderline);
            _currentQuestionText.SetText(questionText);

            var lastUnderscoreLocation = _currentQuestionText.ConvertPositionToLocation(questionText.LastIndexOf('_'));
            double rightMargin = 30;
            double remainingSpace = _currentQuestionText.Width - lastUnderscoreLocation.X - rightMargin;

            while (remainingSpace < 0)
            {
                // For example, a remainingSpace of -20 gives ceil(-1.43) = -1, which becomes 1 and
                // is raised to the minimum of 3. For a 10-character blank, the space then goes in
                // at index 6.
                var overflowingUnderscores = -1 * (int)Math.Ceiling(remainingSpace / _approxUnderscoreWidth);
                if (overflowingUnderscores < 3)
                    overflowingUnderscores = 3;
                var indexOfModification = _currentQuestionUnderline.Length - (overflowingUnderscores + 1);

                // When the blank is too short for that index, the space goes at position 4, or
                // before the last character when the blank is 4 characters or shorter.
                indexOfModification = indexOfModification > 0 ? indexOfModification : Math.Max(0, Math.Min(4, _currentQuestionUnderline.Length - 1));
                // Each pass adds one space and lays out the text again, until the last underscore
                // fits.
                _currentQuestionUnderline =
                    _currentQuestionUnderline.Insert(indexOfModification, " ");
                questionText =
                    _data.Questions[_currentQuestion].QuestionText.Replace("_", _currentQuestionUnderline);

                _currentQuestionText.SetText(questionText);

                lastUnderscoreLocation = _currentQuestionText.ConvertPositionToLocation(questionText.LastIndexOf('_'));
                remainingSpace = _currentQuestionText.Width - lastUnderscoreLocation.X - rightMargin;
            }

            _currentQuestionText.SetHighlightColor(255, 255, 255);
            // Highlights the first occurrence of the blank, including any spaces inserted above.
            _currentQuestionText.HighlightText(_currentQuestionUnderline, 1, false, true, true, 0);
        }

        /// <summary>
        /// Order matters here. Old sprites are cleared before the new assets load, and the answers
        /// are shuffled before holders are assigned. The type-specific layout sets the question
        /// text width, which must happen before ResetQuestionText measures against it.
        /// </summary>
        private void PrepareActivityForNextQuestion()
        {
            _numberOfIncorrects = 0;
            _currentQuestion++;
            if (_currentQuestion < _data.Questions.Count)
            {
                ResetQuestionSprites();

                var question = _data.Questions[_currentQuestion];
                SetUpQuestionAudiosAndTexts(question);

                _currentAnswerChoices.Clear();
                for (var i = 0; i < _answerTexts.Count; i++)
                {
                    _currentAnswerChoices.Add(new TextWithAudio(_answerTexts[i], _answerAudios[i]));
                }
                // Text and audio are shuffled as pairs, so each word keeps its own audio.
                _currentAnswerChoices.Shuffle(RandomFactory);

                for (var i = 0; i < _currentAnswerChoices.Count; i++)
                {
                    // Holder i gets whichever choice the shuffle put at i. LocationIndex records
                    // this slot for PressEnded.
                    _currentAnswerChoices[i].Holder = _answerHolders[i];
                    _currentAnswerChoices[i].IText.Vars["LocationIndex"] = i;
                    _currentAnswerChoices[i].IText.Location = _currentAnswerChoices[i].Holder.Location + _answerTextLocation;
                }

                SetUpQuestionTypeSpecificSprites(question);
                ResetQuestionText();

                _currentQuestionText.Enable();
                _textExcerptBox.Enable();
            }
        }

        private void SetUpQuestionTypeSpecificSprites(ReadAlongComprehensionQuestion question)
        {
            // Type A shows a picture with its own light spot. Type B hides the picture and shows
            // the story excerpt box with its read-along audio. The question text's location and
            // width differ between the two types.
            if (question is ReadAlongComprehensionQuestionTypeA)
            {
                _questionGraphicLightSpot.Visible = true;
                _questionTextLightSpot.Visible = false;
                _questionGraphicBorder.Visible = true;
                _textExcerptBox.Visible = false;
                _questionGraphicLightSpot.Location = _typeAQuestionLightSpotLocation;

                _currentQuestionText.Location = _typeAQuestionLocation;
                _currentQuestionText.Width = _typeAQuestionTextWidth;

                // Asset names are numbered from 1, so question index 0 loads "Question1Graphic".
                // ResetQuestionSprites disposes this graphic when the next question is prepared.
                _currentQuestionGraphic = InitializeDrawableGraphic(
                    "Question" + (_currentQuestion + 1) + "Graphic");
                _currentQuestionGraphic.Location = _typeAGraphicLocation;
                _questionGraphicBorder.Location = _typeAGraphicBorderLocation;
                _questionGraphicBorder.ZIndex = 10;

                // Null switches off excerpt playback in ReadQuestion and in the excerpt box press
                // handler.
                _currentQuestionExcerptAudio = null;
            }
            else if (question is ReadAlongComprehensionQuestionTypeB)
            {
                _questionGraphicLightSpot.Visible = false;
                _questionGraphicBorder.Visible = false;
                _questionTextLightSpot.Visible = true;
                _textExcerptBox.Visible = true;
                _questionTextLightSpot.Location = _typeBQuestionLightSpotLocation;

                var question2 = question as ReadAlongComprehensionQuestionTypeB;

                _currentQuestionText.Location = _typeBQuestionLocation;
                _currentQuestionText.Width = _typeBQuestionTextWidth;
                _textExcerptBox.Location = _typeBExcerptBoxLocation;
                _currentQuestionExcerptText.SetText(question2.StoryText);
                _currentQuestionExcerptText.Location = _typeBExceprtLocation;
                _currentQuestionExcerptText.Visible = true;

                // A new audio object is made for each type B question, and the highlight handlers
                // are attached to it.
                _currentQuestionExcerptAudio = InitializeAudio("Question" + (_currentQuestion + 1) +
                    "Excerpt");
                _currentQuestionExcerptAudio.Started += _currentQuestionExcerptAudio_Started;
                _currentQuestionExcerptAudio.CuePointReached += _currentQuestionExcerptAudio_CuePointReached;
                _currentQuestionExcerptAudio.Stopped += _currentQuestionExcerptAudio_Stopped;
            }
        }

        /// <summary>
        /// Loads the audio for question index n under names numbered n+1, such as "Question3",
        /// "Question3FullAnswer" and "Question3AnswerA" to "Question3AnswerC". A is the correct
        /// answer and B and C are the distractors, matching the text slots 0 to 2.
        /// </summary>
        private void SetUpQuestionAudiosAndTexts(ReadAlongComprehensionQuestion question)
        {
            _currentQuestionAudio = InitializeAudio("Question" + (_currentQuestion + 1));
            _currentQuestionAudio.Started += (s, e) => { _currentQuestionText.Highlight(); };
            _currentQuestionAudio.Stopped += (s, e) => { _currentQuestionText.Unhighlight(); };

            _completeAudio = InitializeAudio("Question" + (_currentQuestion + 1) + "FullAnswer");
            _completeAudio.Started += (s, e) => { _currentQuestionText.Highlight(); };
            _completeAudio.Stopped += (s, e) => { _currentQuestionText.Unhighlight(); };

            _answerAudios.Clear();
            var charValues = new[] { 'A', 'B', 'C' };
            int maxLength = 0;
            for (int i = 0; i < 3; i++)
            {
                IAudio answerAudio = InitializeAudio("Question" + (_currentQuestion + 1) + "Answer" + charValues[i]);
                var correspondingText = _answerTexts[i];
                // correspondingText is declared inside the loop, so each closure highlights its
                // own answer slot.
                answerAudio.Started += (s, e) => { correspondingText.Highlight(); };
                answerAudio.Stopped += (s, e) => { correspondingText.Unhighlight(); };

                _answerAudios.Add(answerAudio);

                string text = "";
                switch (i)
                {
                    case 0:
                        text = question.AnswerText;
                        break;
                    case 1:
                        text = question.Distractor1Text;
                        break;
                    case 2:
                        text = question.Distractor2Text;
                        break;
                }

                _answerTexts[i].SetText(text);

                // Keeps the longest answer length. For "cat", "horse" and "dog", it is 5, which
                // gives a blank of "_____".
                maxLength = text.Length > maxLength ? text.Length : maxLength;

                _answerTexts[i].CenterRegPoint(false, true);
                _answerTexts[i].ZIndex = 100;
                correspondingText.Visible = true;
                correspondingText.Unhighlight();
                correspondingText.Enable();
            }
            // The loop bound is the builder's Capacity, which was requested as maxLength. This
            // gives one underscore per character of the longest answer.
            StringBuilder sb = new StringBuilder(maxLength);
            for (int i = 0; i < sb.Capacity; i++)
            {
                sb.Append("_");
            }
            _currentQuestionUnderline = sb.ToString();
        }

        /// <summary>
        /// Clears the previous question's texts and excerpt audio reference and disposes its
        /// picture, if there is one.
        /// </summary>
        private void ResetQuestionSprites()
        {
            _currentQuestionText.SetText("");
            _currentQuestionExcerptText.SetText("");
            _currentQuestionExcerptAudio = null;
            _currentQuestionExcerptText.Visible = false;
            if (_currentQuestionGraphic != null)
            {
                _currentQuestionGraphic.Dispose();
                _currentQuestionGraphic = null;
            }
        }

        private void SetUpQuestions()
        {
            _currentQuestion = -1;
        }

        /// <summary>
        /// Pairs an answer word with its audio so they shuffle together. Holder is assigned after
        /// each shuffle.
        /// </summary>
        private class TextWithAudio
        {
            public IText IText { get; private set; }

            public IAudio IAudio { get; private set; }

            public IGraphic Holder { get; set; }

            public TextWithAudio(IText text, IAudio audio, IGraphic holder = null)
            {
                IText = text;
                IAudio = audio;
                Holder = holder;
            }
        }

        #region Rewards / Metrics

        /// <summary>
        /// Stores one entry under "Book_" plus the data set: the number of first-try correct
        /// answers, then the question count. For example, 4 of 5 answered right first time gives
        /// {4, 5}.
        /// </summary>
        private void ScoreDataset()
        {
            var metricKey = "Book_" + DataSet;
            var scoreByDataSet = new Dictionary<String, Int16[]>();
            scoreByDataSet.Add(metricKey, new short[] { _numCorrectOnFirstTry, (Int16)_data.Questions.Count });
            SetPercentageScoresData(scoreByDataSet);
        }

        #endregion Rewards / Metrics
    }
}
