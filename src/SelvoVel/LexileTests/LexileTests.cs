using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using QuaviTix.Extensions;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Sprites;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace SelvoVel.LexileTests
{
    [ActivityVisibility(ReleaseLevel.Experimental, ReleaseVisibility.Hidden)]
    public class LexileTests : Activity
    {
        // Constants
        private const int SLIDE_TIME = 1000;
        private const int TOO_LONG_SPAN = 14;
        private const int LONG_TIMEOUT = 60000;

        /// <summary>
        /// The three PERSISTENT_ keys get the DataSet name appended, so each data set keeps its own
        /// start time and response table.
        /// </summary>
        private const string PERSISTENT_FIRST_ACCESS_KEY = "FirstAccessDS";              // Appended with data set
        private const string PERSISTENT_RECENT_ACCESS_KEY = "RecentAccessDS";            // Appended with data set
        /// <summary>
        /// The response table is stored as "question:answer" pairs joined by "|", for example
        /// "0:2|1:3|2:1". Both separators must stay single characters, because they are passed to
        /// Split as character arrays and used inside the regex character class.
        /// </summary>
        private const string PERSISTENT_QR_TABLE_KEY = "QRTableDS";                      // Appended with data set
        private const string PERSISTENT_QUESTION_SPLIT = "|";
        private const string PERSISTENT_QUESTION_PART_SPLIT = ":";

        // State numbers
        protected const int SPLASH_STATE = 1;
        protected const int FIRST_TIME_INTRO_STATE = 2;
        protected const int FIRST_TIME_FEEDBACK = 3;
        protected const int RETURNING_STATE = 4;
        protected const int TOO_LONG_STATE = 5;
        protected const int INSTRUCTIONS_STATE = 6;
        protected const int QUESTION_STATE = 7;
        protected const int OUTRO_STATE = 8;

        // Graphics
        private IGraphic _backgroundGraphic;
        private IGraphic _progressBackdropGraphic;
        private IGraphic _progressOutlineGraphic;
        private IRectangleSprite _progressFill;
        private IButtonSprite _readyButton;

        //Text
        private IText _progressSoFarText;
        private IText _progressTotalText;

        // Audio
        private IAudio _practiceInstruct1Audio;
        private IAudio _practiceInstruct2Audio;
        private IAudio _practiceInstruct3Audio;
        private IAudio _practiceFeedbackAudio;
        private IAudio _practiceFeedbackWordAudio;
        private IAudio _beginWorkingAudio;
        private IAudio _timeoutParagraphAudio;
        private IAudio _timeoutNoParagraphAudio;
        private IAudio _clickSfx;

        // Video
        private IVideo _firstTimeVideo;
        private IVideo _returningVideo;
        private IVideo _tooLongVideo;
        private IVideo _instructionVideo;
        private IVideo _outroVideo;

        // Data
        private readonly Dictionary<string, string> _persistentData = new Dictionary<string, string>();
        private readonly LexileTestsDataCollection _allData;
        private int _currentQuestionIndex;
        private LexileTestsQuestion _currentQuestion;

        // String constants
        private readonly string _persistentFirstAccessKey;
        private readonly string _persistentQrTableKey;

        // Unit test getters
        protected IButtonSprite Test_readyButton { get { return _readyButton; } }
        protected LexileTestsDataCollection Test_allData { get { return _allData; } }
        protected LexileTestsQuestion Test_currentQuestion { get { return _currentQuestion; } }
        protected int Test_currentQuestionIndex { get { return _currentQuestionIndex; } }

        // Factory for multiple correct questions, which is different because its graphics require lowercase text
        private readonly IMultipleCorrectFactory _mcFactory;

        /// <summary>
        /// Constructor. 
        /// Parameters: Activity dependencies (details with most information an activity could want -- core info, managers like AudioManager, etc.)
        /// </summary>
        public LexileTests(ActivityDependencies dependencies, IMultipleCorrectFactory mcFactory) : base(dependencies)
        {
            _mcFactory = mcFactory;

            // Initialize persistent data stuff
            var dataProvider = new LexileTestsDataProvider(dependencies.DynamicDataProvider, LoggingManager);
            _allData = dataProvider.GetDatasetData(DataSet);
            _persistentFirstAccessKey = PERSISTENT_FIRST_ACCESS_KEY + DataSet;
            _persistentQrTableKey = PERSISTENT_QR_TABLE_KEY + DataSet;
            // Both keys are created empty here so the indexer in the splash state and
            // AddResponseToPersistentData can read them without a missing-key check.
            _persistentData.Add(_persistentFirstAccessKey, "");
            _persistentData.Add(_persistentQrTableKey, "");

            _currentQuestionIndex = 0;
        }

        /// <summary>
        /// State 1 - Splash / Redirect screen
        /// - Determine whether student should be redirected to another state
        ///     - Redirect to too long state if have been practicing over two weeks
        ///     - Redirect to first time practice state if student has no recorded responses
        ///     - Redirect to returning state if student has recorded responses
        /// </summary>
        /// 
        [State(SPLASH_STATE)]
        public void SplashState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    _backgroundGraphic = _backgroundGraphic ?? InitializeGraphic("background");
                    break;

                case 1:
                    // Size screen to background
                    _backgroundGraphic.Location = new Point(0, 0);
                    _backgroundGraphic.ZIndex = -10;

                    // SFX
                    _clickSfx = _clickSfx ?? InitializeAudio("clickSFX", AudioType.SoundEffect);

                    // Load persistent data
                    if (ActivitySpecific != null && GetActivitySpecificKeys().Contains(_persistentFirstAccessKey) && GetActivitySpecificKeys().Contains(_persistentQrTableKey))
                    {
                        _persistentData[_persistentFirstAccessKey] = GetActivitySpecific(_persistentFirstAccessKey);
                        _persistentData[_persistentQrTableKey] = GetActivitySpecific(_persistentQrTableKey);

                        // The resume point is the number of saved responses. For example,
                        // "0:2|1:3" holds two entries, so the test resumes at question index 2.
                        // Empty entries are dropped, so an empty table gives 0.
                        _currentQuestionIndex = _persistentData[_persistentQrTableKey].Split(PERSISTENT_QUESTION_SPLIT.ToCharArray(), StringSplitOptions.RemoveEmptyEntries).Count();

                        // Check for valid data; if it's not then reset our data
                        DateTime firstTimeTemp;
                        // Dates are written and read with the invariant culture, so a value saved
                        // on one machine parses the same on another. An unreadable value restarts
                        // the two-week window from now instead of failing.
                        if (!DateTime.TryParse(_persistentData[_persistentFirstAccessKey], CultureInfo.InvariantCulture, DateTimeStyles.None, out firstTimeTemp))
                        {
                            LoggingManager.WarnFormat("First time access data corrupted: {0}; resetting time.", _persistentData[_persistentFirstAccessKey]);
                            _persistentData[_persistentFirstAccessKey] = DateTime.Now.ToString(CultureInfo.InvariantCulture);
                        }

                        // The table may hold only digits and the two separators. Any other
                        // character counts as corruption and clears all progress, so the student
                        // starts again at the practice question.
                        if (Regex.IsMatch(_persistentData[_persistentQrTableKey], "[^0-9" + PERSISTENT_QUESTION_SPLIT + PERSISTENT_QUESTION_PART_SPLIT + "]"))
                        {
                            LoggingManager.WarnFormat("QR table data corrupted: {0}; resetting contents.", _persistentData[_persistentQrTableKey]);
                            _persistentData[_persistentQrTableKey] = "";
                            _currentQuestionIndex = 0;
                        }
                    }
                    else
                    {                        
                        _persistentData[_persistentFirstAccessKey] = DateTime.Now.ToString(CultureInfo.InvariantCulture);
                        _persistentData[_persistentQrTableKey] = "";
                        _currentQuestionIndex = 0;
                    }

                    // The table is sent even on a first visit, so the first-access timestamp is
                    // stored right away and the two-week window starts from this visit.
                    SendActivityProgressInformation(_persistentData);
                    break;

                case 2:
                    // If student began test >2 weeks ago, just let it end
                    DateTime firstAccessTime = DateTime.Parse(_persistentData[_persistentFirstAccessKey], CultureInfo.InvariantCulture);
                    // The test closes once 14 days have passed since the first access. This check
                    // comes before the progress checks, so an expired test ends even if questions
                    // remain.
                    if (firstAccessTime.AddDays(TOO_LONG_SPAN) < DateTime.Now)
                    {
                        StateManager.GoToState(TOO_LONG_STATE);
                    }
                    // Student has not answered any questions
                    else if (_currentQuestionIndex == 0)
                    {
                        StateManager.GoToState(FIRST_TIME_INTRO_STATE);
                    }
                    // It's a returning student with progress for this test
                    else if (_currentQuestionIndex >= 1 && _currentQuestionIndex < _allData.Questions.Count)
                    {
                        StateManager.GoToState(RETURNING_STATE);
                    }
                    // She's completed all the questions, or somehow has more answers than questions -- start outro.
                    else if (_currentQuestionIndex >= _allData.Questions.Count)
                    {
                        StateManager.GoToState(OUTRO_STATE);
                    }
                    else
                    {
                        LoggingManager.Error("Redirect state didn't catch on any of the potential redirects, which shouldn't be possible.");
                    }
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// State 2 - First time intro
        /// - Instructional video
        /// - Practice question on which she should respond incorrectly
        /// </summary>
        /// 
        [State(FIRST_TIME_INTRO_STATE)]
        public void FirstTimeIntroState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    _firstTimeVideo = _firstTimeVideo ?? InitializeVideo("firstTime");
                    break;

                case 1:
                    _firstTimeVideo.Location = new Point(0, 0);
                    // The video's wait and the question download are both registered in the same
                    // interaction, so the question downloads while the video plays.
                    StateManager.WaitFor(_firstTimeVideo.Play());
                    
                    // Initialize first question. We can set it up while the video is playing.
                    var practiceQuestion = _allData.Questions[_currentQuestionIndex];
                    _currentQuestion = new LexileTestsQuestion(MediaSet, Factory, _mcFactory, practiceQuestion.Stem, practiceQuestion.GetAnswersAsArray(), practiceQuestion.PassageText);
                    _currentQuestion.AnswerSelected += OnAnswerSelected;
                    StateManager.WaitFor(_currentQuestion.Download());
                    _readyButton = _readyButton ?? InitializeButtonSprite("ready", null, "ready_hi");
                    _readyButton.ZIndex = 5;
                    _readyButton.Disable();
                    _readyButton.Gray();
                    // The ready button is reused across questions. Removing the handler before
                    // adding it keeps exactly one subscription, so a single press never advances
                    // twice.
                    _readyButton.Pressed -= OnReadyButton;
                    _readyButton.Pressed += OnReadyButton;
                    // The button stays hidden until EnableUserInput shows it, so it cannot be
                    // pressed while the question slides in.
                    _readyButton.Visible = false;

                    // Audio data
                    _practiceInstruct1Audio = _practiceInstruct1Audio ?? InitializeAudio("practiceInstruct1", AudioType.Voiceover);
                    _practiceInstruct2Audio = _practiceInstruct2Audio ?? InitializeAudio("practiceInstruct2", AudioType.Voiceover);
                    _practiceInstruct3Audio = _practiceInstruct3Audio ?? InitializeAudio("practiceInstruct3", AudioType.Voiceover);
                    _timeoutParagraphAudio = _timeoutParagraphAudio ?? InitializeAudio("timeoutParagraph", AudioType.Voiceover);
                    _timeoutNoParagraphAudio = _timeoutNoParagraphAudio ?? InitializeAudio("timeoutNoParagraph", AudioType.Voiceover);
                    break;

                case 2:
                    _firstTimeVideo.SafeDispose();
                    _readyButton.Location = new Point(368, 500);
                    SlideQuestionOn();
                    break;

                case 3:
                    WaitForAudio(new[] { _practiceInstruct1Audio, _practiceInstruct2Audio, _practiceInstruct3Audio});
                    // If the student does not answer before the input timeout, the timeout prompt
                    // matches whether the question has a passage.
                    AudioManager.SetLastInstruction(_currentQuestion.HasParagraph ? _timeoutParagraphAudio : _timeoutNoParagraphAudio);
                    break;

                case 4:
                    // The practice and scored questions use a 60-second input timeout instead of
                    // the default 15 seconds.
                    EnableUserInput(LONG_TIMEOUT);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// State 3 - First time feedback
        /// - Review student's incorrect response
        /// - Sample word audio
        /// - Transition to instruction state
        /// </summary>
        /// 
        [State(FIRST_TIME_FEEDBACK)]
        public void FirstTimeFeedbackState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    _practiceFeedbackAudio = _practiceFeedbackAudio ?? InitializeAudio("practiceFeedback", AudioType.Voiceover);
                    _practiceFeedbackWordAudio = _practiceFeedbackWordAudio ?? InitializeAudio("sampleWord", AudioType.Voiceover);
                    break;

                case 1:
                    // The practice answer is shown together with the feedback audio, before the
                    // question slides away.
                    _currentQuestion.ShowCorrectAnswer();
                    WaitForAudio(new[] { _practiceFeedbackAudio, _practiceFeedbackWordAudio});
                    break;

                case 2:
                    SlideQuestionOff();
                    break;

                case 3:
                    // The practice question is unsubscribed and disposed before the question state
                    // loads the next one. This keeps the practice question's OnAnswerSelected
                    // handler from firing later.
                    _currentQuestion.AnswerSelected -= OnAnswerSelected;
                    _currentQuestion.Dispose();
                    StateManager.GoToState(INSTRUCTIONS_STATE);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// State 4 - Returning
        /// - Encouragement for returning to the test
        /// </summary>
        /// 
        [State(RETURNING_STATE)]
        public void ReturningState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    _returningVideo = _returningVideo ?? InitializeVideo("returning");
                    break;

                case 1:
                    _returningVideo.Location = new Point(0, 0);
                    StateManager.WaitFor(_returningVideo.Play());
                    break;

                case 2:
                    _returningVideo.SafeDispose();
                    StateManager.GoToState(INSTRUCTIONS_STATE);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// State 5 - Too long state
        /// - Notification that test spans too much time
        /// </summary>
        /// 
        [State(TOO_LONG_STATE)]
        public void TooLongState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    _tooLongVideo = _tooLongVideo ?? InitializeVideo("tooLong");
                    break;

                case 1:
                    _tooLongVideo.Location = new Point(0, 0);
                    StateManager.WaitFor(_tooLongVideo.Play());
                    break;

                case 2:
                    _tooLongVideo.SafeDispose();
                    // An expired test still reports whatever responses were saved before it
                    // closed.
                    SetPercentageScoresData(ConvertPersistentDataToPercentageData());
                    LetsGo();
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        
        /// <summary>
        /// State 6 - Instructions state
        /// - Explanation of the reading comprehension questions and passage
        /// - Transition to question state
        /// </summary>
        /// 
        [State(INSTRUCTIONS_STATE)]
        public void InstructionsState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    _instructionVideo = _instructionVideo ?? InitializeVideo("instruction");
                    break;

                case 1:
                    _instructionVideo.Location = new Point(0, 0);
                    StateManager.WaitFor(_instructionVideo.Play());
                    break;

                case 2:
                    _instructionVideo.SafeDispose();
                    StateManager.GoToState(QUESTION_STATE);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// State 7 - Question state (note that we could be joining it off the instructions, off a redirect, or just looping around for the next question)
        /// [Entry point]
        /// - Show the precursor items (ready button, progress bar, etc.)
        /// - Start the timeout
        /// - Receive click event from pressing ready on one of the questions
        ///     - Update persistent data object
        ///     - Increment _currentQuestionIndex
        ///     - Along with slide question off, go to next question state
        /// </summary>
        /// 
        [State(QUESTION_STATE)] 
        public void QuestionState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    // On entry from the instructions, the practice question may already be gone or
                    // null, and SlideQuestionOff does nothing when _currentQuestion is null.
                    SlideQuestionOff();
                    break;

                case 1:
                    // Remove command to respond from last question
                    if (_currentQuestion != null)
                    {
                        // The previous question is unsubscribed before it is disposed, so it
                        // cannot call OnAnswerSelected afterwards.
                        _currentQuestion.AnswerSelected -= OnAnswerSelected;
                        _currentQuestion.Dispose();
                    }

                    // Initialize next question
                    var nextQuestion = _allData.Questions[_currentQuestionIndex];
                    _currentQuestion = new LexileTestsQuestion(MediaSet, Factory, _mcFactory, nextQuestion.Stem, nextQuestion.GetAnswersAsArray(), nextQuestion.PassageText);
                    _currentQuestion.AnswerSelected += OnAnswerSelected;
                    StateManager.WaitFor(_currentQuestion.Download());

                    // The same remove-then-add pattern as in the practice state keeps exactly one
                    // Pressed handler however many questions are shown.
                    _readyButton = _readyButton ?? InitializeButtonSprite("ready", null, "ready_hi");
                    _readyButton.ZIndex = 5; 
                    _readyButton.Disable();
                    _readyButton.Gray();
                    _readyButton.Pressed -= OnReadyButton;
                    _readyButton.Pressed += OnReadyButton;
                    _readyButton.Visible = false;

                    // Progress bar data and components
                    _progressBackdropGraphic = _progressBackdropGraphic ?? InitializeGraphic("progressBackdrop");
                    _progressOutlineGraphic = _progressOutlineGraphic ?? InitializeGraphic("progressOutline", _progressBackdropGraphic);
                    _progressFill = _progressFill ?? InitializeRectangleSprite(new Rect(10, 5, 0, 40), _progressBackdropGraphic);
                    _progressFill.SetColor(new Color(91, 155, 213));
                    // The initial text is used only when the sprite is first created. Later
                    // questions update it in interaction 2.
                    _progressSoFarText = _progressSoFarText ?? InitializeText("" + _currentQuestionIndex, _progressBackdropGraphic);
                    // The total shows Count - 1 because the practice question is not counted.
                    _progressTotalText = _progressTotalText ?? InitializeText("" + (_allData.Questions.Count - 1), _progressBackdropGraphic);
                    _progressOutlineGraphic.ZIndex = 2;
                    _progressFill.ZIndex = 1;
                    _progressSoFarText.ZIndex = 3;
                    _progressTotalText.ZIndex = 3;

                    // Audio data
                    if (_currentQuestionIndex == 1) // Question zero is practice and shouldn't include this audio
                    {
                        _beginWorkingAudio = _beginWorkingAudio ?? InitializeAudio("beginWorking", AudioType.Voiceover);
                    }
                    _timeoutParagraphAudio = _timeoutParagraphAudio ?? InitializeAudio("timeoutParagraph", AudioType.Voiceover);
                    _timeoutNoParagraphAudio = _timeoutNoParagraphAudio ?? InitializeAudio("timeoutNoParagraph", AudioType.Voiceover);
                    break;

                case 2:
                    _readyButton.Location = new Point(368, 500);
                    SlideQuestionOn();
                    _progressBackdropGraphic.Location = new Point(30, 500);
                    _progressOutlineGraphic.Location = new Point(0, 0);
                    // Question 0 is practice, so progress is measured over Count - 1 scored
                    // questions. The fill is 164 pixels scaled by that fraction, plus a 15-pixel
                    // minimum. For example, with 11 questions at index 5: 164 * 5 / 10 + 15 = 97.
                    _progressFill.Width = 164 * ((double)_currentQuestionIndex / (_allData.Questions.Count - 1)) + 15;
                    _progressSoFarText.SetText("" + _currentQuestionIndex);
                    // The "so far" label sits at the right end of the fill. It is clamped so its
                    // left edge is at least 10 and its right edge at most 179, then shifted 6
                    // pixels. For example, with fill 97 and label width 12: min(max(85, 10), 167)
                    // + 6 = 91.
                    _progressSoFarText.Location = new Point(Math.Min(Math.Max(_progressFill.Width - _progressSoFarText.Width, 10), 179 - _progressSoFarText.Width) + 6, 10);
                    _progressTotalText.Location = new Point(_progressBackdropGraphic.Width + 5, 10);
                    break;

                case 3:
                    if (_currentQuestionIndex == 1) // Question zero is practice and shouldn't include this audio
                    {
                        WaitForAudio(_beginWorkingAudio);
                    }
                    AudioManager.SetLastInstruction(_currentQuestion.HasParagraph ? _timeoutParagraphAudio : _timeoutNoParagraphAudio);
                    break;

                case 4:
                    EnableUserInput(LONG_TIMEOUT);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// State 8 - Outro state
        /// - Calculate score data and store it for access later
        /// - Play outro animation
        /// - Clean up and let activity end
        /// </summary>
        /// 
        [State(OUTRO_STATE)] 
        public void OutroState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    _outroVideo = _outroVideo ?? InitializeVideo("outro");
                    SlideQuestionOff();
                    break;

                case 1:
                    _outroVideo.Location = new Point(0, 0);
                    StateManager.WaitFor(_outroVideo.Play());

                    // Clean up the last question
                    if (_currentQuestion != null)
                    {
                        _currentQuestion.AnswerSelected -= OnAnswerSelected;
                    }
                    _currentQuestion.SafeDispose();
                    _currentQuestion = null;
                    if (_readyButton != null)
                    {
                        _readyButton.Pressed -= OnReadyButton;
                    }
                    _readyButton.SafeDispose();
                    _readyButton = null;
                    // Disposing the backdrop is expected to take the outline, fill and labels with
                    // it, since they were all created with the backdrop as their parent.
                    _progressBackdropGraphic.SafeDispose();
                    break;

                case 2:
                    // The random purple chance is set to zero, so the outro awards exactly the
                    // five purple booster bits added below.
                    RewardManager.SetPurpleBoosterBitChance(0f);
                    for (int i = 0; i < 5; i++)
                    {
                        RewardManager.AddBoosterBit(BoosterBitColor.Purple);
                    }

                    // Scores are saved before the outro video is disposed, so they are stored
                    // before LetsGo ends the activity.
                    SetPercentageScoresData(ConvertPersistentDataToPercentageData());
                    break;

                case 3:
                    _outroVideo.SafeDispose();
                    LetsGo();
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #region Events
        // When an answer is selected or deselected, respectively enable or disable the ready button graphically and verbally.
        private void OnAnswerSelected(object sender, LexileTestsQuestion.LexileTestAnswerPressedEventArgs e)
        {
            AudioManager.PlaySfx(_clickSfx, 0.5f);
            // The ready button follows the selection: enabled and ungrayed while at least one
            // answer is selected, disabled and grayed otherwise.
            if (e.AnyAnswersSelected)
            {
                _readyButton.Enable();
                _readyButton.Ungray();
            }
            else
            {
                _readyButton.Disable();
                _readyButton.Gray();
            }
        }

        // When the ready button is pressed, it will transition to the next state (by increment _currentQuestionIndex) if the question state is valid.
        private void OnReadyButton(object sender, PressEventArgs e)
        {
            AudioManager.PlaySfx(_clickSfx, 0.5f);
            // The button is enabled only after a selection, but this check still guards against
            // recording a question with no answer.
            if (_currentQuestion.IsAnswered())
            {
                AddResponseToPersistentData();
                // The increment has to come after AddResponseToPersistentData, which records the
                // current index as the question number. It also has to come before the state
                // switch below, which compares the new index with the question count.
                _currentQuestionIndex++;
                switch (StateManager.State)
                {
                    // If we're in the practice state, goto the correct/incorrect feedback state
                    case FIRST_TIME_INTRO_STATE:
                        StateManager.GoToState(FIRST_TIME_FEEDBACK);
                        break;
                    // If we're transitioning back to the question state, we're either going to the next question or (when we officially reach the end) the outro state.
                    case QUESTION_STATE:
                        // After the last question the index equals the count, so the outro plays
                        // instead of loading a question that does not exist.
                        StateManager.GoToState(_currentQuestionIndex < _allData.Questions.Count ? QUESTION_STATE : OUTRO_STATE);
                        break;
                    default:
                        // Only the practice and question states show a ready button that can raise
                        // this event.
                        throw new Exception(string.Format("OnReadyButton called from invalid state: [{0}]", StateManager.State));
                }
            }
            else
            {
                throw new Exception("Ready button pressed even though the question has not been answered.");
            }
        }
        #endregion

        #region Utilities
        // Slide the current question onscreen
        private void SlideQuestionOn()
        {
            if (_currentQuestion != null)
            {
                // The question starts offscreen at the right, so it cannot appear in its final
                // spot for a frame before the slide starts.
                _currentQuestion.ContainerSprite.Location = new Point(830, 30); // Place it offscreen so it doesn't flash if we only kind of wait
                StateManager.WaitFor(_currentQuestion.ContainerSprite.MoveTo(new Point(30, 30), SLIDE_TIME));
            }
        }

        // Slide the current question offscreen
        private void SlideQuestionOff()
        {
            if (_currentQuestion != null)
            {
                // The question slides out to the left by the same 800 pixels it slid in from the
                // right.
                StateManager.WaitFor(_currentQuestion.ContainerSprite.MoveTo(new Point(-770, 30), SLIDE_TIME));
            }
        }

        // This gets data ready to pass into the table here
        private void AddResponseToPersistentData()
        {
            if (_currentQuestion.IsAnswered())
            {
                // The question number recorded is the index before OnReadyButton increments it.
                var questionNumber = _currentQuestionIndex;
                // The stored answer number is the pre-shuffle answer index plus one.
                var answerNumber = _currentQuestion.ResponseAnswerPreShuffle + 1;
                // The "|" separator is written only before the second and later entries, so the
                // table never starts with a separator. For example, "" becomes "0:2", and then
                // "0:2|1:3".
                var useSplit = !string.IsNullOrEmpty(_persistentData[_persistentQrTableKey]);
                var formattedData = string.Format("{0}{1}{2}{3}", useSplit ? PERSISTENT_QUESTION_SPLIT : "", questionNumber, PERSISTENT_QUESTION_PART_SPLIT, answerNumber);
                _persistentData[_persistentQrTableKey] += formattedData;

                SendActivityProgressInformation(_persistentData);
            }
            else
            {
                throw new Exception("Attempting to add answer to response table, but the current question hasn't been answered yet.");
            }
        }

        // This gets persistent data from the activity and returns it in the proper form for the student dashboard
        private Dictionary<string, ActivityPercentageData> ConvertPersistentDataToPercentageData()
        {
            ActivityPercentageData scoreData = new ActivityPercentageData()
            {
                NumPossible = 0
            };

            foreach (string response in _persistentData[_persistentQrTableKey].Split(PERSISTENT_QUESTION_SPLIT.ToCharArray(), StringSplitOptions.RemoveEmptyEntries))
            {
                string[] questionInfo = response.Split(PERSISTENT_QUESTION_PART_SPLIT.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                // Parse data
                var questionIndex = Int16.Parse(questionInfo[0]);
                var responseIndex = Int16.Parse(questionInfo[1]);

                // Ignore practice question and incorrect responses
                if (questionIndex != 0)
                {
                    // Only a stored response number of 1 (pre-shuffle index 0) adds to NumCorrect.
                    scoreData.NumCorrect += (short)(responseIndex == 1 ? 1 : 0);
                    scoreData.NumPossible += 1;
                    scoreData.Responses.Add(new ActivityQuestionInfo(1, questionIndex, responseIndex));
                }
            }

            // All scored responses are reported under the single skill name of this data set.
            return new Dictionary<string, ActivityPercentageData>()
            {
                { _allData.SkillName, scoreData }
            };
        }

        // Custom let's go so we can clean up some of the events we don't need any more
        public override void LetsGo()
        {
            // Handlers are detached before the activity ends, so late presses or selections cannot
            // change state.
            if (_currentQuestion != null)
            {
                _currentQuestion.AnswerSelected -= OnAnswerSelected;
            }
            if (_readyButton != null)
            {
                _readyButton.Pressed -= OnReadyButton;
            }
            // The nav input is re-enabled with the default 15-second timeout before ending. If the
            // ready button still exists, this also makes it visible.
            EnableUserInput(15000);
            base.LetsGo();
        }

        // Enable user input with a special case for the ready button
        public override void EnableUserInput(int timeOutIntervalMs = 15000, bool showNavBarMinimized = false)
        {
            // _readyButton is null before the first question and after the outro clears it, so
            // this override must allow both.
            if (_readyButton != null)
            {
                // The ready button is hidden whenever input is disabled. This stops presses during
                // slides, videos and audio.
                _readyButton.Visible = true;
            }
            base.EnableUserInput(timeOutIntervalMs, showNavBarMinimized);
        }

        // Disable user input with a special case for the ready button
        public override void DisableUserInput(bool hideNavBar = true)
        {
            if (_readyButton != null)
            {
                _readyButton.Visible = false;
            }
            base.DisableUserInput(hideNavBar);
        }

        #endregion
    }
}
