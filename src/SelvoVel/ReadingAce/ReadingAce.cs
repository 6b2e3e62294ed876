/*
 * Runs a reading-comprehension activity as a chain of numbered states: splash video, intro video,
 * then one page of questions per group in the loaded data, and finally an outro that reports
 * scores. Each state method branches on the state manager's current interaction number, and its
 * final case either moves to another state or falls to the default that repeats the interaction.
 * Question objects are built from pipe-delimited answer strings by the CreateQuestion family and
 * shown in a scroll pane beside the passage. The ready button handler grades them and chooses the
 * next state. Attempt counters, first-attempt scores per skill and one-time explanation flags are
 * fields shared by all of these methods.
 */
using SelvoVel.ReadingAce.QuestionManagers;
using ValneRex.Attributes;
using ValneRex.Components;
using ValneRex.Factory;
using ValneRex.Sprites;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using QuaviTix.Extensions;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Manager;

namespace SelvoVel.ReadingAce
{
    /// <summary>
    /// Activity whose states are the methods below, each registered under its number through
    /// StateAttribute.
    /// </summary>
    [ActivityVisibility(ReleaseLevel.Release, ReleaseVisibility.Visible)]
    public class ReadingAce : Activity
    {
        #region Our private static readonly and less readonly members
        /// <summary>
        /// Background colour given to both scroll panes in GetNewScrollPane.
        /// </summary>
        private static readonly Color PANE_COLOR = new Color(211, 233, 240);

        /// <summary>
        /// Default horizontal inset of each item added to a pane.
        /// </summary>
        private const int DEFAULT_X_OFFSET = 5;
        /// <summary>
        /// Height of the empty spacer rectangle that AddItemToPane puts after every item.
        /// </summary>
        private const int DEFAULT_PADDING_HEIGHT = 40;

        /// <summary>
        /// Graded presses before the answers are shown: the first wrong one leads to
        /// INCORRECT_STATE, the second to TOO_MANY_INCORRECT_STATE.
        /// </summary>
        private const int MAX_ATTEMPTS = 2;
        /// <summary>
        /// How many times per group the "choose the right number of answers" prompt can stand in
        /// for grading.
        /// </summary>
        private const int MAX_RIGHT_NUMBER_ATTEMPTS = 1;
        /// <summary>
        /// Idle timeout in seconds for later pages; EnableUserInput multiplies it by 1000.
        /// </summary>
        private const int DEFAULT_TIMEOUT = 25;
        /// <summary>
        /// Idle timeout in seconds for the first question page only.
        /// </summary>
        private const int LONG_TIMEOUT = 240;
        #endregion Our private static readonly and less readonly members

        #region The consts for the state numbers
        /// <summary>
        /// State numbers passed to StateAttribute and GoToState; OnReadyPressed and OnMoveOnButton
        /// also compare them with StateManager.State to decide what a press does.
        /// </summary>
        protected const int SPLASH_STATE = 1;
        protected const int INTRO_STATE = 2;
        protected const int QUESTION_STATE = 3;
        protected const int CORRECT_STATE = 4;
        protected const int INCORRECT_STATE = 5;
        protected const int TOO_MANY_INCORRECT_STATE = 6;
        protected const int OUTRO_STATE = 7;
        #endregion The consts for the state numbers

        #region Our exposing and less exposing member declarations
        /// <summary>
        /// Questions on the current page, rebuilt at the start of each group. The order matches the
        /// data list for the group, so index i in both refers to the same question.
        /// </summary>
        private readonly List<ReadingAceQuestion> _questions = new List<ReadingAceQuestion>();
        /// <summary>
        /// Skill name mapped to a pair: [0] counts first-attempt correct answers and [1] counts
        /// questions graded, both summed across all groups.
        /// </summary>
        private readonly Dictionary<string, short[]> _scoring = new Dictionary<string, short[]>();

        private IRectangleSprite _popUp;
        private IRectangleSprite _popUpBlocker;
        private IText _paragraphText;
        private IText _popUpText;
        private IGraphic _scrollOverlay;

        private IButtonSprite _readyButton;
        private IButtonSprite _popUpButton;

        private IVerticalScrollPane _paragraphScrollPane;
        private IVerticalScrollPane _questionsScrollPane;

        // Audio
        private IAudio _start1Audio, _start2Audio, _start3Audio;
        private IAudio _timeoutAudio, _timeoutSingularAudio;
        private IAudio _explainHintAudio;
        private IAudio _followDirections1Audio, _followDirections2Audio, _followDirections3Audio;
        private IAudio _greatJobAudio, _goodJobAudio, _thatsRightAudio;
        private IAudio _notQuiteCorrectAudio, _notQuiteCorrectStillAudio;
        private IAudio _chooseTheseThisAudio;
        private IAudio _chooseTheseAudio, _chooseThisAudio, _theseAreCorrectAudio;
        private IAudio _explainMarksAudio, _explainScrollAudio, _explainChooseAllCorrectAudio;
        private IAudio _rereadAndTryAgainAudio, _orderAudio;
        private IAudio _clickMoveOnTryAgainAudio, _clickLetsGoAudio;

        // Sfx
        private IAudio _clickSfx;
        private IAudio _correctSfx, _incorrectSfx;

        // Animations
        private IAnimation _bannerAnim;

        // Videos
        private IVideo _splashVideo, _introVideo;

        /// <summary>
        /// Passage text and question groups for the current data set; _allData.Questions[g][i]
        /// describes question i of group g.
        /// </summary>
        private readonly ReadingAceDataCollection _allData;
        /// <summary>
        /// Index of the group being shown; CorrectState advances it and the outro starts once it
        /// reaches the group count.
        /// </summary>
        private int _currentGroupNumber;
        /// <summary>
        /// Graded ready presses in the current group; it drives scoring, booster colour, feedback
        /// audio and the next state.
        /// </summary>
        private int _attempts;
        /// <summary>
        /// Times the count prompt has been played in this group, capped by
        /// MAX_RIGHT_NUMBER_ATTEMPTS.
        /// </summary>
        private int _getRightNumberAttempts;

        /// <summary>
        /// These flags are set once and never reset, so each explanation plays at most once across
        /// all groups.
        /// </summary>
        private bool _haveExplainedHints;
        private bool _haveExplainedMark;
        private bool _haveExplainedScrolling;
        private bool _haveExplainedNotEnoughCorrects;

        private readonly IVerticalScrollPaneFactory _scrollFactory;
        private readonly IMultipleCorrectFactory _multipleCorrectFactory;
        private readonly ISelectableTextFactory _selectableTextFactory;
        private readonly IDragToOrderFactory _dragToOrderFactory;
        private readonly ISelectableTableFactory _tableFactory;
        #endregion Our exposing and less exposing member declarations

        /// <summary>
        /// The five factories are only stored here; the CreateQuestion methods pass them on to the
        /// matching question types.
        /// </summary>
        public ReadingAce(ActivityDependencies dependencies,
            IVerticalScrollPaneFactory f1, IMultipleCorrectFactory f2,
            ISelectableTextFactory f3, IDragToOrderFactory f4, ISelectableTableFactory f5)
            : base(dependencies)
        {
            // Loads the data for the current DataSet at construction time, so the passage and
            // groups are fixed before any state runs.
            var readingAceData = new ReadingAceDataProvider(dependencies.DynamicDataProvider, LoggingManager);
            _allData = readingAceData.GetDatasetData(DataSet);

            _scrollFactory = f1;
            _multipleCorrectFactory = f2;
            _selectableTextFactory = f3;
            _dragToOrderFactory = f4;
            _tableFactory = f5;
        }

        #region Our test properties
        /// <summary>
        /// Protected accessors that expose the ready button, pop-up button, question pane, question
        /// list and group index to subclasses.
        /// </summary>
        protected IButtonSprite test_readyButton
        {
            get { return _readyButton; }
        }
        protected IButtonSprite test_popUpButton
        {
            get { return _popUpButton; }
        }
        protected IVerticalScrollPane test_questionsScrollPane
        {
            get { return _questionsScrollPane; }
        }
        protected List<ReadingAceQuestion> test_questions
        {
            get { return _questions; }
        }
        protected int test_currentGroupNumber
        {
            get { return _currentGroupNumber; }
        }
        #endregion Our test properties

        #region Our game state methods
        /// <summary>
        /// First state: it prepares the splash video, plays it, loads the shared sound effects and
        /// then hands over to the intro.
        /// </summary>
        [StateAttribute(SPLASH_STATE)]
        public void SplashState()
        {
            // Case 0 prepares, case 1 plays and waits, case 2 moves on, and any later number
            // repeats.
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput(true);

                    // The ?? keeps an existing video, so a second pass through this state does not
                    // load it again.
                    _splashVideo = _splashVideo ?? InitializeVideo("splash");

                    break;
                case 1:
                    // The sound effects are loaded here, while the splash plays, because
                    // OnReadyPressed, OnPopUpPressed and the feedback states all use them later.
                    _splashVideo.Location = new Point(0, 0);
                    StateManager.WaitFor(_splashVideo.Play());

                    _clickSfx = InitializeAudio("clickSFX", audioType: AudioType.Sfx);
                    _correctSfx = InitializeAudio("correctSFX", audioType: AudioType.Sfx);
                    _incorrectSfx = InitializeAudio("incorrectSFX", audioType: AudioType.Sfx);

                    break;
                case 2:
                    StateManager.GoToState(INTRO_STATE);

                    break;
                default:
                    StateManager.RepeatInteraction();

                    break;
            }
        }

        /// <summary>
        /// Releases the splash video, plays the intro and then starts the first question page.
        /// </summary>
        [StateAttribute(INTRO_STATE)]
        public void IntroState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput(true);
                    // The field is cleared after disposal, so no later code reaches the disposed
                    // video and SplashState would load a new one.
                    _splashVideo.SafeDispose();
                    _splashVideo = null;

                    _introVideo = _introVideo ?? InitializeVideo("intro");

                    break;
                case 1:
                    _introVideo.Location = new Point(0, 0);
                    StateManager.WaitFor(_introVideo.Play());

                    break;
                case 2:
                    StateManager.GoToState(QUESTION_STATE);

                    break;
                default:
                    StateManager.RepeatInteraction();

                    break;
            }
        }

        /// <summary>
        /// Builds, lays out and presents one group of questions. QuestionState runs again for every
        /// group, so case 0 first tears down the previous page.
        /// </summary>
        [StateAttribute(QUESTION_STATE)]
        public void QuestionState()
        {
            switch (StateManager.Interaction)
            {
                case 0: // Create
                    DisableUserInput(true);

                    // The questions from the last group are disposed and removed before the new
                    // group is created.
                    _questions.ForEach(x => x.SafeDispose());
                    _questions.Clear();

                    // Both counters apply per group; without this reset a new page would start as
                    // if already attempted.
                    _attempts = 0;
                    _getRightNumberAttempts = 0;

                    // Both panes are rebuilt for every group and the old pane is handed in for
                    // disposal. Each is 350 by 450.
                    _paragraphScrollPane = GetNewScrollPane(350, 450, _paragraphScrollPane);
                    _questionsScrollPane = GetNewScrollPane(350, 450, _questionsScrollPane);

                    // The overlay graphic is reused between groups, while the panes under it are
                    // replaced.
                    _scrollOverlay = _scrollOverlay ?? InitializeGraphic("scroll_overlay");

                    // The same MainText is shown for every group; only the questions change.
                    _paragraphText = InitializeText(_allData.MainText);
                    _paragraphText.PassthroughEvents = true;
                    _paragraphText.FontFamily = FontFamily.OpenSans;
                    _paragraphText.FontSize = 20;
                    AddItemToPane(_paragraphScrollPane, _paragraphText, DEFAULT_X_OFFSET, DEFAULT_PADDING_HEIGHT);

                    // AddRange enumerates the lazy Select from CreateAllQuestions, so every
                    // question object exists before the loop adds its container sprite to the
                    // pane.
                    _questions.AddRange(CreateAllQuestions(_allData, _currentGroupNumber));
                    foreach (var newQuestion in _questions)
                    {
                        AddItemToPane(_questionsScrollPane, newQuestion.ContainerSprite, DEFAULT_X_OFFSET, DEFAULT_PADDING_HEIGHT);
                    }

                    // The state waits for every task returned by each question's Download before
                    // the next interaction.
                    StateManager.WaitFor(_questions.SelectMany(q => q.Download()).ToArray());

                    // The button is created once and reused. Removing the handler before adding it
                    // keeps it from being attached twice, because this runs for every group.
                    _readyButton = _readyButton ?? InitializeButtonSprite("ready", highlightName: "ready_highlight");
                    _readyButton.Enable();
                    _readyButton.Pressed -= OnReadyPressed;
                    _readyButton.Pressed += OnReadyPressed;

                    // The pop-up is rebuilt or re-styled for every page and starts hidden.
                    InitializePopUp();

                    // Audio
                    _start1Audio = _start1Audio ?? InitializeAudio("start1");
                    _start2Audio = _start2Audio ?? InitializeAudio("start2");
                    _start3Audio = _start3Audio ?? InitializeAudio("start3");
                    _timeoutAudio = _timeoutAudio ?? InitializeAudio("timeout");
                    _timeoutSingularAudio = _timeoutSingularAudio ?? InitializeAudio("timeoutSingular");

                    _explainHintAudio = _explainHintAudio ?? InitializeAudio("explainHint");
                    _followDirections1Audio = _followDirections1Audio ?? InitializeAudio("followDirections1");
                    _followDirections2Audio = _followDirections2Audio ?? InitializeAudio("followDirections2");
                    _followDirections3Audio = _followDirections3Audio ?? InitializeAudio("followDirections3");
                    break;
                case 1: // Layout
                    // The intro video stays on screen until the new page has been laid out.
                    _introVideo.Visible = false;

                    _paragraphScrollPane.Location = new Point(30, 51);
                    _questionsScrollPane.Location = new Point(419, 51);

                    // Each question computes its own size here, before the pane measures its
                    // scroll range in the next call.
                    _questions.ForEach(q => q.Layout());
                    // The questions have their sizes now: the pane places them one below the other
                    // and measures how far it scrolls.
                    _questionsScrollPane.UpdateMaxScrollLoc();

                    _scrollOverlay.Location = new Point(0, 0);

                    _readyButton.Location = new Point(375, 525);
                    _readyButton.Resize(50, 50);

                    HideButtons();

                    break;
                case 2: // Show controls
                    _readyButton.Visible = true;

                    EnableUserInput();
                    // On the first page the three start clips play and the timeout prompt is only
                    // registered as the last instruction. On later pages the timeout prompt is
                    // played as the instruction itself.
                    if (_currentGroupNumber == 0) // the first time
                    {
                        WaitForAudio(_start1Audio, _start2Audio, _start3Audio);
                        // The plural or singular prompt is picked from the question count: two or
                        // more questions use _timeoutAudio, one uses _timeoutSingularAudio.
                        AudioManager.SetLastInstruction(_questions.Count > 1 ? _timeoutAudio : _timeoutSingularAudio);
                    }
                    else
                    {
                        WaitForInstruction(_questions.Count > 1 ? _timeoutAudio : _timeoutSingularAudio);
                    }
                    break;
                case 3: // Instructions
                    // The hint explanation plays only if some question on this page has an active
                    // hint, and only the first time that happens.
                    if ((!_haveExplainedHints) && (_questions.Any(q => q.IsHintActive)))
                    {
                        WaitForAudio(_explainHintAudio);
                        _haveExplainedHints = true;
                    }

                    break;
                default:
                    StateManager.RepeatInteraction();

                    break;
            }
        }

        /// <summary>
        /// Feedback for a fully correct page: it plays audio based on the attempt number, reveals
        /// the answers and advances to the next group or to the outro.
        /// </summary>
        [StateAttribute(CORRECT_STATE)]
        public void CorrectState()
        {
            switch (StateManager.Interaction)
            {
                case 0:// Show correct feedback
                    DisableUserInput(true);

                    _greatJobAudio = _greatJobAudio ?? InitializeAudio("greatJob");
                    _goodJobAudio = _goodJobAudio ?? InitializeAudio("goodJob");
                    _thatsRightAudio = _thatsRightAudio ?? InitializeAudio("thatsRight");

                    _bannerAnim = _bannerAnim ?? InitializeAnimation("plane_banner");

                    break;
                case 1: // Show correct answers
                    // With one attempt the banner animation plays at triple speed with "great
                    // job"; two attempts give "good job". Any other count, such as the third press
                    // after TOO_MANY_INCORRECT_STATE, gives "that's right".
                    switch (_attempts)
                    {
                        case 1:
                            _bannerAnim.Location = new Point(0, 0);
                            _bannerAnim.SpeedRatio = 3;

                            StateManager.WaitFor(_bannerAnim.Play());

                            WaitForAudio(_greatJobAudio);

                            break;
                        case 2:
                            WaitForAudio(_goodJobAudio);

                            break;
                        default:
                            WaitForAudio(_thatsRightAudio);

                            break;
                    }

                    // The correct sound effect plays at half volume on every path.
                    AudioManager.PlaySfx(_correctSfx, 0.5f);

                    _questions.ForEach(q => q.ShowCorrectAnswers());

                    // Only a page reached after more than two graded presses hides the finished
                    // marks, for example with _attempts = 3 after the answers were forced.
                    if (_attempts > MAX_ATTEMPTS)
                    {
                        _questions.ForEach(q => q.FinishedMark.Visible = false);
                    }

                    break;
                case 2:
                    // For example, with 3 groups, finishing group index 2 sets the counter to 3,
                    // and since 3 < 3 is false the outro follows.
                    _currentGroupNumber++;

                    StateManager.GoToState(_currentGroupNumber < _allData.Questions.Count ? QUESTION_STATE : OUTRO_STATE);

                    break;
                default:
                    StateManager.RepeatInteraction();

                    break;
            }
        }

        /// <summary>
        /// Feedback after the first wrong grading: it marks the answers, explains the marks once,
        /// and waits for Move On, which OnMoveOnButton handles only in this state.
        /// </summary>
        [StateAttribute(INCORRECT_STATE)]
        public void IncorrectState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput(true);

                    _notQuiteCorrectAudio = _notQuiteCorrectAudio ?? InitializeAudio("notQuiteCorrect");
                    _explainMarksAudio = _explainMarksAudio ?? InitializeAudio("explainMarks");
                    _explainScrollAudio = _explainScrollAudio ?? InitializeAudio("explainScroll");
                    _explainChooseAllCorrectAudio = _explainChooseAllCorrectAudio ?? InitializeAudio("explainChooseAllCorrect");
                    _rereadAndTryAgainAudio = _rereadAndTryAgainAudio ?? InitializeAudio("rereadAndTryAgain");
                    _clickMoveOnTryAgainAudio = _clickMoveOnTryAgainAudio ?? InitializeAudio("clickMoveOnTryAgain");

                    break;
                case 1:
                    WaitForAudio(_notQuiteCorrectAudio);

                    AudioManager.PlaySfx(_incorrectSfx, 0.5f);

                    // All questions are graded and then disabled, so the player cannot change
                    // answers until OnMoveOnButton enables them again.
                    _questions.ForEach(q => q.GradeAndReport());

                    _questions.ForEach(q => q.Disable());

                    break;
                case 2:
                    EnableUserInput();

                    break;
                case 3:// Instructions
                    // Each explanation is added only once across the activity, and all that apply
                    // are joined into one audio sequence.
                    var audios = new List<IAudio>();
                    if (!_haveExplainedMark)
                    {
                        audios.Add(_explainMarksAudio);
                        _haveExplainedMark = true;
                    }
                    // The scrolling explanation is held back until a page actually shows the
                    // question pane's scrollbar.
                    if (!_haveExplainedScrolling && _questionsScrollPane.IsScrollbarVisible)
                    {
                        audios.Add(_explainScrollAudio);
                        _haveExplainedScrolling = true;
                    }
                    // The explanation about choosing all correct answers plays when any question
                    // has HasOnlyButNotEnoughCorrect set.
                    if ((!_haveExplainedNotEnoughCorrects) && (_questions.Any(x => x.HasOnlyButNotEnoughCorrect())))
                    {
                        audios.Add(_explainChooseAllCorrectAudio);
                        _haveExplainedNotEnoughCorrects = true;
                    }

                    // The list can be empty when every explanation has already been given.
                    WaitForAudio(audios.ToArray());

                    break;
                case 4:
                    // The Move On button is shown after the "move on or try again" instruction has
                    // been queued.
                    WaitForInstruction(_clickMoveOnTryAgainAudio);

                    ShowMoveOn();
                    break;
                default:
                    StateManager.RepeatInteraction();

                    break;
            }
        }

        /// <summary>
        /// Runs after the second wrong grading. It picks a prompt from how many correct answers
        /// were missed, grades, forces the correct answers in, and waits for another ready press.
        /// </summary>
        [StateAttribute(TOO_MANY_INCORRECT_STATE)]
        public void TooManyIncorrectState()
        {
            switch (StateManager.Interaction)
            {
                case 0:// Show show correct answers and go next
                    DisableUserInput(true);

                    _notQuiteCorrectStillAudio = _notQuiteCorrectStillAudio ?? InitializeAudio("notQuiteCorrectStill");

                    // Create these audios depending on how many correct answers exist
                    if (_questions.SelectMany(q => q.CorrectAnswers.Where(a => !q.ResponseAnswers.Contains(a))).Count() > 1)
                    {
                        // The count is the number of correct answers not among the responses,
                        // summed over all questions. For example, if one question needs {a, b} and
                        // got {a} and another needs {c} and got nothing, b and c are missed, so
                        // the count is 2 and "choose these" is used. A count of 1 gives "choose
                        // this", and 0 gives "these are correct".
                        _chooseTheseAudio = _chooseTheseAudio ?? InitializeAudio("chooseThese");

                        _chooseTheseThisAudio = _chooseTheseAudio;
                    }
                    else if (_questions.SelectMany(q => q.CorrectAnswers.Where(a => !q.ResponseAnswers.Contains(a))).Count() == 1)
                    {
                        _chooseThisAudio = _chooseThisAudio ?? InitializeAudio("chooseThis");

                        _chooseTheseThisAudio = _chooseThisAudio;
                    }
                    else
                    {
                        _theseAreCorrectAudio = _theseAreCorrectAudio ?? InitializeAudio("theseAreCorrect");

                        _chooseTheseThisAudio = _theseAreCorrectAudio;
                    }

                    // Create this audio for the case of a RAQ_Ordering question
                    _orderAudio = _orderAudio ?? InitializeAudio("order");

                    break;
                case 1:
                    WaitForAudio(_notQuiteCorrectStillAudio);

                    AudioManager.PlaySfx(_incorrectSfx, 0.5f);

                    _questions.ForEach(q => q.GradeAndReport());

                    _questions.ForEach(q => q.Disable());

                    break;
                case 2:
                    // A page with any ordering question always uses the ordering prompt, whatever
                    // the missed-answer count was.
                    WaitForInstruction(_questions.Any(q => q.GetQuestionType() == ReadingAceQuestionType.Ordering) ? _orderAudio : _chooseTheseThisAudio);

                    // After the forced answers are in, the next ready press counts as a third
                    // attempt. That press can lead to CorrectState; if the page is still not all
                    // correct, it returns to this state.
                    _questions.ForEach(q => q.ForceCorrectAnswers());

                    break;
                case 3:
                    // The ready button was hidden by DisableUserInput in case 0, so it is shown
                    // again for the confirming press.
                    _readyButton.Visible = true;

                    _questions.ForEach(q => q.Enable());

                    EnableUserInput();

                    break;
                default:
                    StateManager.RepeatInteraction();

                    break;
            }
        }

        /// <summary>
        /// Final state: it stores the percentage scores and offers the Let's Go button.
        /// </summary>
        [StateAttribute(OUTRO_STATE)]
        public void OutroState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput(true);

                    _clickLetsGoAudio = _clickLetsGoAudio ?? InitializeAudio("clickLetsGo");

                    // The scores come only from first attempts, because _scoring is filled only
                    // when _attempts is 1.
                    SetPercentageScoresData(_scoring);

                    break;
                case 1:
                    // Let's Go is enabled here, and OnLetsGoButton handles its press.
                    NavBar.EnableButton(NavBarButton.LetsGo, false);

                    NavBar.LegacyShow(false);

                    StateManager.WaitFor(AudioManager.PlayInstruction(_clickLetsGoAudio, false));

                    break;
                case 2:
                    EnableUserInput();

                    break;
                default:
                    StateManager.RepeatInteraction();

                    break;
            }
        }
        #endregion Our game state methods

        #region Our private methods
        /// <summary>
        /// Handles ready presses in the three answering states. Three checks come before grading:
        /// an unanswered question, a wrong number of chosen answers, or every option selected. Each
        /// of these returns without using up an attempt.
        /// </summary>
        private void OnReadyPressed(object sender, PressEventArgs e)
        {
            AudioManager.PlaySfx(_clickSfx, 0.5f);

            switch (StateManager.State)
            {
                case QUESTION_STATE:
                case INCORRECT_STATE:
                case TOO_MANY_INCORRECT_STATE:
                    // If any question is unanswered, the pop-up is shown instead of grading.
                    if (_questions.Any(x => !(x.IsAnswered())))
                    {
                        // show message
                        _popUp.Visible = true;
                    }
                    else if (_getRightNumberAttempts < MAX_RIGHT_NUMBER_ATTEMPTS && ShouldTriggerCountScaffolding())
                    {
                        // The count prompt can replace grading at most once per group, because
                        // QuestionState resets this counter.
                        _getRightNumberAttempts++;

                        // One question uses the first follow-directions clip, and more than one
                        // uses the second.
                        AudioManager.Play(_questions.Count == 1 ? _followDirections1Audio : _followDirections2Audio);
                    }
                    else if (_questions.Any(x => x.HasAllAnswersSelected()))
                    {
                        AudioManager.Play(_followDirections3Audio);

                        // Only the questions with every option selected are cleared; the others
                        // keep their answers.
                        _questions.Where(x => x.HasAllAnswersSelected()).ToList().ForEach(x => x.ResetSelections());
                    }
                    else
                    {
                        // Past the three checks, each press counts as a graded attempt.
                        _attempts++;
                        // Scores are recorded on the first grading only, so retries do not change
                        // a skill's totals.
                        if (_attempts == 1)
                        {
                            for (var i = 0; i < _questions.Count; i++)
                            {
                                // The question at index i pairs with entry i of the current
                                // group's data, which supplies the skill name.
                                var correct = (short) (_questions[i].IsResponseCorrect() ? 1 : 0);
                                var skill = _allData.Questions[_currentGroupNumber][i].SkillName;
                                if (!_scoring.ContainsKey(skill))
                                {
                                    // A new skill starts at {0, 0}. For example, two questions
                                    // sharing a skill with one correct leave it at {1, 2}.
                                    _scoring.Add(skill, new short[2]);
                                }
                                // The first slot gets one for a correct answer and the second slot
                                // counts every graded question.
                                _scoring[skill][0] += correct;
                                _scoring[skill][1]++;
                            }
                        }

                        // Only give boosters if its further on or correct
                        foreach (var x in _questions.Where(q => q.IsResponseCorrect() && !q.Finished))
                        {
                            // A booster is given for each correct question not yet marked
                            // finished. Its colour is green on the first attempt, amber on the
                            // second, and red on the third or later.
                            RewardManager.AddBoosterBit(_attempts == 1 ? BoosterBitColor.Green : _attempts <= MAX_ATTEMPTS ? BoosterBitColor.Amber : BoosterBitColor.Red);
                        }

                        // All correct goes to CorrectState. Otherwise the first attempt leads to
                        // INCORRECT_STATE, and the second and later attempts lead to
                        // TOO_MANY_INCORRECT_STATE.
                        var allCorrect = _questions.All(x => x.IsResponseCorrect());
                        StateManager.GoToState(allCorrect ? CORRECT_STATE : _attempts < MAX_ATTEMPTS ? INCORRECT_STATE : TOO_MANY_INCORRECT_STATE);
                    }
                    break;
                default:
                    LoggingManager.Error("Ready button pressed from invalid state");
                    break;
            }
        }

        /// <summary>
        /// Closes the "answer all questions" pop-up. TimedOut calls it as well, which also plays
        /// the click.
        /// </summary>
        private void OnPopUpPressed(object sender, PressEventArgs e)
        {
            AudioManager.PlaySfx(_clickSfx, 0.5f);

            _popUp.Visible = false;
        }

        /// <summary>
        /// Builds a new vertical scroll pane with the shared scroll graphics. The previous pane is
        /// given to SafeDispose first, so a page never keeps two panes for one role.
        /// </summary>
        private IVerticalScrollPane GetNewScrollPane(int width, int height, IDisposable oldPane = null)
        {
            oldPane.SafeDispose();

            var newPane = _scrollFactory.Create(width, height,
                InitializeGraphic("scroll_up"), InitializeGraphic("scroll_down"),
                InitializeGraphic("scroll_slider"), InitializeGraphic("scroll_backplate"));
            newPane.PaneBackgroundColor = PANE_COLOR;
            newPane.UpButton.Enable();
            newPane.DownButton.Enable();
            newPane.SliderButton.Enable();
            newPane.ScrollIncrement = 50;
            // A negative ZIndex keeps the panes underneath the scroll overlay and the buttons.
            newPane.ZIndex = -1;

            return newPane;
        }

        /// <summary>
        /// Adds an item and then a spacer. Because the pane stacks items vertically, the empty
        /// rectangle leaves a gap of paddingHeight before the next item.
        /// </summary>
        private void AddItemToPane(IVerticalScrollPane pane, IVisibleComponent item, int xOffset = DEFAULT_X_OFFSET, int paddingHeight = DEFAULT_PADDING_HEIGHT)
        {
            pane.AddItem(item, new Point(xOffset, 0));
            // The spacer has zero width and only its height matters.
            pane.AddItem(InitializeRectangleSprite(new Rect(0, 0, 0, paddingHeight)), 0, 0);
        }

        /// <summary>
        /// Creates the pop-up pieces once, then re-applies their layout and the button handler on
        /// every call; QuestionState calls it for every page.
        /// </summary>
        private void InitializePopUp(bool show = false)
        {
            _popUp = _popUp ?? InitializeRectangleSprite(new Rect(100, 100, 600, 400));
            _popUp.SetColor(Colors.White);
            _popUp.ZIndex = 200;

            _popUpText = _popUpText ?? InitializeText("You must answer all questions on the page before moving on. You may have to scroll down to see all questions.", _popUp);
            _popUpText.Width = 400;
            _popUpText.Center();
            // The text is centred inside the 600 by 400 pop-up: x is 300 minus half the text
            // width, which gives 100 for 400-wide text, and y is 200 minus half its height.
            _popUpText.Location = new Point(_popUp.Width/2, _popUp.Height/2) - new Point(_popUpText.Width/2, _popUpText.Height/2);

            _popUpButton = _popUpButton ?? InitializeButtonSprite("ready", highlightName: "ready_highlight", parent: _popUp);
            _popUpButton.Enable();
            // The handler is removed before it is added, so repeated calls still leave a single
            // subscription.
            _popUpButton.Pressed -= OnPopUpPressed;
            _popUpButton.Pressed += OnPopUpPressed;
            // The button is centred horizontally and placed just below the text's lower edge.
            _popUpButton.Location = new Point(_popUp.Width/2 - _popUpButton.Width/2, _popUp.Height/2 + _popUpText.Height/2);

            // The blocker is a child of the pop-up, and its rectangle starts at minus the pop-up's
            // position (-100, -100 here). The 800 by 600 sheet therefore starts at the origin
            // instead of the pop-up corner.
            _popUpBlocker = _popUpBlocker ?? InitializeRectangleSprite(new Rect(-_popUp.X, -_popUp.Y, 800, 600), _popUp);
            _popUpBlocker.SetColor(Colors.White);
            _popUpBlocker.Opacity = 0.5;
            _popUpBlocker.Enable();
            // The blocker takes pointer events so that controls behind the pop-up cannot be
            // pressed while it is open, and ZIndex -1 keeps it under the pop-up's own text and
            // button.
            _popUpBlocker.PassthroughEvents = false;
            _popUpBlocker.ZIndex = -1;

            _popUp.Visible = show;
        }

        /// <summary>
        /// Called from the DisableUserInput override, which SplashState runs before the ready
        /// button exists; that is why the null check is needed.
        /// </summary>
        private void HideButtons()
        {
            if (_readyButton != null) { _readyButton.Visible = false; }
            HideMoveOn();
        }

        /// <summary>
        /// Shows the nav bar with Move On enabled; OnMoveOnButton then handles the press.
        /// </summary>
        private void ShowMoveOn()
        {
            NavBar.EnableButton(NavBarButton.MoveOn, false);

            NavBar.LegacyShow(false);
        }

        private void HideMoveOn()
        {
            NavBar.DisableButton(NavBarButton.MoveOn);
        }

        /// <summary>
        /// Returns true when any question flagged UseCountScaffolding has a number of chosen
        /// answers that differs from its number of correct answers. For example, picking 2 when 3
        /// are correct returns true. _questions[i] must match data entry i of the current group.
        /// </summary>
        private bool ShouldTriggerCountScaffolding()
        {
            for (var i = 0; i < _allData.Questions[_currentGroupNumber].Count; i++)
            {
                if (_allData.Questions[_currentGroupNumber][i].UseCountScaffolding && _questions[i].ResponseAnswers.Count != _questions[i].CorrectAnswers.Count){
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns a lazy sequence of questions for one group; the caller's AddRange forces it.
        /// </summary>
        private IEnumerable<ReadingAceQuestion> CreateAllQuestions(ReadingAceDataCollection allData, int groupNumber)
        {
            // A group index outside 0 to count-1 throws instead of returning an empty page.
            if (0 <= groupNumber && groupNumber < allData.Questions.Count)
            {
                return allData.Questions[groupNumber].Select(CreateQuestion);
            }

            throw new ArgumentException(string.Format("Could not find group number [{0}] out of [{1}]", groupNumber, allData.Questions.Count));
        }

        /// <summary>
        /// Turns the QuestionType string into the enum and dispatches to the matching builder. A
        /// name the enum does not define throws the second exception, and a defined value with no
        /// case here throws the first.
        /// </summary>
        private ReadingAceQuestion CreateQuestion(ReadingAceDataCollection.ReadingAceQuestionData data)
        {
            if (Enum.IsDefined(typeof (ReadingAceQuestionType), data.QuestionType))
            {
                switch ((ReadingAceQuestionType)Enum.Parse(typeof (ReadingAceQuestionType), data.QuestionType))
                {
                    case ReadingAceQuestionType.MultipleCorrect:
                        return CreateQuestionMultipleCorrect(data);

                    case ReadingAceQuestionType.MultipleChoice:
                        return CreateQuestionMultipleChoice(data);

                    case ReadingAceQuestionType.SelectableText:
                        return CreateQuestionSelectableText(data);

                    case ReadingAceQuestionType.Ordering:
                        return CreateQuestionOrdering(data);

                    case ReadingAceQuestionType.Table:
                        return CreateQuestionTable(data);

                    default:
                        throw new ArgumentException(string.Format("Question type [{0}] was deemed valid but could not be used to create a question", data.QuestionType));
                }
            }

            throw new ArgumentException(string.Format("Unable to recognize question type [{0}]", data.QuestionType));
        }

        /// <summary>
        /// AnswerText looks like "right1|right2||wrong1|wrong2". The part before "||" lists the
        /// correct answers, and all options are shown with the correct ones first.
        /// </summary>
        private RAQ_MultipleCorrect CreateQuestionMultipleCorrect(ReadingAceDataCollection.ReadingAceQuestionData data)
        {
            var answerText = new List<string>();
            var correctResponses = new List<string>();

            // RemoveEmptyEntries drops empty sections. If fewer than two sections remain,
            // options[1] throws IndexOutOfRangeException.
            var options = data.AnswerText.Split(new[] {"||"}, StringSplitOptions.RemoveEmptyEntries);
            answerText.AddRange(options[0].Split('|'));
            answerText.AddRange(options[1].Split('|'));

            // Only the first section is marked correct.
            correctResponses.AddRange(options[0].Split('|'));

            return new RAQ_MultipleCorrect(MediaSet, Factory, _multipleCorrectFactory, data.QuestionText, answerText, correctResponses, data.ShowTypeHint ? AudioManager : null);
        }

        /// <summary>
        /// AnswerText looks like "right||wrong1|wrong2". This gives the choices [right, wrong1,
        /// wrong2], and the whole first section is the single correct choice.
        /// </summary>
        private RAQ_MultipleChoice CreateQuestionMultipleChoice(ReadingAceDataCollection.ReadingAceQuestionData data)
        {
            var choices = new List<string>();
            var options = data.AnswerText.Split(new[] { "||" }, StringSplitOptions.RemoveEmptyEntries);
            choices.Add(options[0]);
            choices.AddRange(options[1].Split('|'));

            return new RAQ_MultipleChoice(MediaSet, Factory, _multipleCorrectFactory, data.QuestionText, choices, options[0], data.ShowTypeHint ? AudioManager : null);
        }

        /// <summary>
        /// AnswerText marks selectable words with braces and correct ones with "{*word}". The
        /// displayed text drops these marks, while two lists record which occurrence of each word
        /// is meant: every braced word goes into options, and only starred ones go into indices.
        /// </summary>
        private RAQ_SelectableText CreateQuestionSelectableText(ReadingAceDataCollection.ReadingAceQuestionData data)
        {
            // Each run of |, *, { or } becomes one space, and the next replacements remove the
            // space this leaves before . ! ? and a double quote.
            var text = Regex.Replace(data.AnswerText, @"[\|\*\{\}]+", " ");
            text = Regex.Replace(text, @" \.", ".");
            text = Regex.Replace(text, @" \!", "!");
            text = Regex.Replace(text, @" \?", "?");
            text = Regex.Replace(text, @" \""", "\"");
            text = text.Trim();

            var options = new List<WordOccurrence>();
            var indices = new List<WordOccurrence>();
            // Opening and closing braces are paired by position in their lists, so the i-th "{"
            // ends at the i-th "}".
            var braceOpenings = data.AnswerText.GetAllIndicesOf('{', true);
            var braceClosings = data.AnswerText.GetAllIndicesOf('}', true);

            if (braceOpenings.Count != braceClosings.Count)
            {
                throw new ArgumentException(string.Format("Answer text has unmatched braces: [{0}]", data.AnswerText));
            }

            // For each pair, the text between the braces is the covered word. Its occurrence
            // number is the 1-based position, in the list of that word's matches, of the match
            // starting just inside the brace.
            for (var i = 0; i < braceOpenings.Count; i++)
            {
                var coveredOption = data.AnswerText.Substring(braceOpenings[i] + 1, braceClosings[i] - braceOpenings[i]-1);

                if (coveredOption.StartsWith("*"))
                {
                    coveredOption = coveredOption.Substring(1);

                    // The lookup uses the brace index plus 2 to step past "{*". For example, in "a
                    // cat and {*cat}" the brace is at 10, so the match at 12 is looked up. If 12
                    // is second in the list, the occurrence number is 2. A position missing from
                    // the list gives -1+1 = 0.
                    var occurrances = data.AnswerText.GetAllIndicesOf(coveredOption);

                    // + 2 accounts for `*` option
                    var occurrenceIndex = occurrances.IndexOf(braceOpenings[i] + 2)+1;

                    // Starred words are added to both lists, so indices always forms a subset of
                    // options.
                    options.Add(new WordOccurrence(coveredOption, occurrenceIndex));
                    indices.Add(new WordOccurrence(coveredOption, occurrenceIndex));
                }
                else
                {
                    var occurrances = data.AnswerText.GetAllIndicesOf(coveredOption);
                    // Plain braced words start one character after the brace.
                    var occurrenceIndex = occurrances.IndexOf(braceOpenings[i] + 1)+1;

                    options.Add(new WordOccurrence(coveredOption, occurrenceIndex));
                }
            }

            return new RAQ_SelectableText(MediaSet, Factory, _selectableTextFactory, data.QuestionText, text, options, indices, data.ShowTypeHint ? AudioManager : null);
        }

        /// <summary>
        /// Answer options are split on "|" and passed on in the order written.
        /// </summary>
        private RAQ_Ordering CreateQuestionOrdering(ReadingAceDataCollection.ReadingAceQuestionData data)
        {
            return new RAQ_Ordering(MediaSet, Factory, _dragToOrderFactory, data.QuestionText, data.AnswerText.Split('|'), data.ShowTypeHint ? AudioManager : null);
        }

        /// <summary>
        /// AnswerText holds three "||" sections: headers, row labels, and row strings of T and F
        /// separated by "|".
        /// </summary>
        private RAQ_Table CreateQuestionTable(ReadingAceDataCollection.ReadingAceQuestionData data)
        {
            var options = data.AnswerText.Split(new[] {"||"}, StringSplitOptions.RemoveEmptyEntries);
            var headers = options[0].Split('|');
            var labels = options[1].Split('|');
            // Each row string is read character by character and flattened into one sequence,
            // where only "T" is true; for example "TF|FT" gives true, false, false, true.
            var cells = options[2].Split('|').SelectMany(row => row, (row, cell) => cell == 'T');

            return new RAQ_Table(MediaSet, Factory, _tableFactory, data.QuestionText, headers, labels, cells, 75, data.ShowTypeHint ? AudioManager : null);
        }
        #endregion Our private methods

        #region Our public overriden methods
        /// <summary>
        /// Clears the question list and detaches both button handlers before the base handling of
        /// Let's Go.
        /// </summary>
        public override void OnLetsGoButton()
        {
            if (_questions != null)
            {
                _questions.Clear();
            }

            if (_readyButton != null)
            {
                // ReSharper disable once DelegateSubtraction
                _readyButton.Pressed -= OnReadyPressed;
            }

            if (_popUpButton != null)
            {
                // ReSharper disable once DelegateSubtraction
                _popUpButton.Pressed -= OnPopUpPressed;
            }

            base.OnLetsGoButton();
        }

        // ReSharper disable once OptionalParameterHierarchyMismatch
        public override void DisableUserInput(bool hideNavBar = true)
        {
            // Every input lock also hides the ready button and disables Move On, so each state
            // that calls this starts with those controls off.
            HideButtons();

            base.DisableUserInput(hideNavBar);
        }

        /// <summary>
        /// Move On matters only after the first wrong grading. It restores the page for another try
        /// without creating the questions again.
        /// </summary>
        public override void OnMoveOnButton()
        {
            AudioManager.PlaySfx(_clickSfx, 0.5f);

            switch (StateManager.State)
            {
                case INCORRECT_STATE:
                    // call prepareforanotherattempt on each question that is not marked as finished
                    _questions.Where(x => !x.Finished).ToList().ForEach(x => x.PrepareForNextAttempt());

                    // Questions marked finished keep their answers, while every question is
                    // re-enabled.
                    _questions.ForEach(q => q.Enable());

                    _readyButton.Visible = true;

                    AudioManager.Play(_rereadAndTryAgainAudio);
                    // The timeout prompt is registered again with the same plural or singular
                    // choice as in QuestionState.
                    AudioManager.SetLastInstruction(_questions.Count > 1 ? _timeoutAudio : _timeoutSingularAudio);

                    // Move On is disabled again so it cannot be pressed twice for the same
                    // attempt.
                    HideMoveOn();

                    NavBar.LegacyShow(false);

                    break;
                default:
                    LoggingManager.Error("Move On button pressed from invalid state");

                    break;
            }
        }

        // ReSharper disable once OptionalParameterHierarchyMismatch
        public override void EnableUserInput(int timeOutIntervalMs = 15000, bool showNavBarMinimized = false)
        {
            // The passed interval is replaced: the first group's question state gets 240 s (240000
            // ms), and every other call gets 25 s (25000 ms).
            var isFirstQuestion = StateManager.State == QUESTION_STATE && _currentGroupNumber == 0;

            base.EnableUserInput((isFirstQuestion ? LONG_TIMEOUT : DEFAULT_TIMEOUT) * 1000, showNavBarMinimized);
        }

        public override void TimedOut(int timedOutTimes)
        {
            // A timeout closes the pop-up, using the same handler as the pop-up button, before the
            // base class handles the timeout.
            OnPopUpPressed(_popUpButton, new PressEventArgs());
            base.TimedOut(timedOutTimes);
        }
        #endregion Our public overriden methods
    }
}
