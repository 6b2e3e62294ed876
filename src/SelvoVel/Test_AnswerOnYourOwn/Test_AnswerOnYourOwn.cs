/*
 * Drives the AnswerOnYourOwn activity through automated test runs by subclassing it and overriding
 * its numbered states. Most state methods first ask the automation whether to end, then run the
 * matching base-activity state, then act on the interaction that was current when the tick began.
 * The constructor records in _automation.Flow which states the chosen test mode is expected to
 * reach. States add further entries as feedback pages appear and call VerifyFlow at interaction 0.
 * Clicking is done by small step machines kept in counter and switch fields, each advancing on
 * repeated calls, with ClickPic spacing clicks by waitTime milliseconds, before State80 checks,
 * logs and posts the pass flag.
 */
using System;
using SelvoVel.AnswerOnYourOwn;
using Lanvania.Automation;
using ValneRex.Attributes;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.Sprites;
using Lanvania.Automation.Interface;

namespace SelvoVel.Test_AnswerOnYourOwn
{
    /// <summary>
    /// Marked as an automation activity test that runs in AllCorrect and AllIncorrect modes; the
    /// code below also handles TestModes.Mixed, where FindAnswerToClick picks answers at random.
    /// </summary>
    [AutomationActivityTest]
    [AutomationMode(TestModes.AllCorrect, runAutomation: true)]
    [AutomationMode(TestModes.AllIncorrect, runAutomation: true)]
    public class Test_AnswerOnYourOwn : Activities.AnswerOnYourOwn.AnswerOnYourOwn
    {
        /// <summary>
        /// Start of the timeout window read by CheckLetsGo. The constructor sets it again from the
        /// injected clock, and ClickAndSubmitAnswer moves it forward each time an answer is chosen,
        /// so the timeout measures time since the last chosen answer rather than since launch.
        /// </summary>
        DateTime _started = DateTime.Now;
        /// <summary>
        /// Copy of StateManager.Interaction taken before each base state runs; -1 until the first
        /// state with a switch has run.
        /// </summary>
        private int _currentInteraction = -1;
        readonly IAutomation _automation;
        /// <summary>
        /// Overall result: starts true, is only ever set to false by the checks, and in State80 is
        /// replaced by the result of VerifyFlowAtEnd before being logged and posted.
        /// </summary>
        bool _passed = true;
        readonly ILogger _logger;
        /// <summary>
        /// TWO caps the calls spent clicking an answer, the submit button and a speaker, and is the
        /// exclusive upper bound of the Mixed coin flip.
        /// </summary>
        private const int TWO = 2;
        private const int THREE = 3;
        private const int FOUR = 4;
        /// <summary>
        /// Target of the next answer click; seeded in State12 with the first answer box so that
        /// FindIncorrect has a sprite whose MediaName it can read on its first run.
        /// </summary>
        private ISprite _spriteToClick;
        /// <summary>
        /// The audio counters record whether the event handlers were hooked up for this question;
        /// the speaker, answer and submit counters count calls into the click steps of the current
        /// speaker, answer and submit button.
        /// </summary>
        private int _counter_AudioStart = 0;
        private int _counter_AudioEnd = 0;
        private int _counter_SpeakerClick = 0;
        private int _counter_AnswerClick = 0;
        private int _counter_SubmitClick = 0;
        /// <summary>
        /// Step indexes: _switch_clickEachSpeaker selects the speaker (0 question, 1 to 3 answers,
        /// 4 done), _switch_QuestionSwitch the phase of MainActivityFlowSwitch, _switch_PageCurls
        /// the step of CloseReviewPage and _switch_ArrowsAndPages the step of ArrowsAndPages.
        /// </summary>
        private int _switch_clickEachSpeaker = 0;
        private int _switch_QuestionSwitch = 0;
        private int _switch_PageCurls = 0;
        private int _switch_ArrowsAndPages = 0;
        /// <summary>
        /// Set by the audio Started handler and cleared by the Stopped handler; ClickSpeaker only
        /// clicks while it is false.
        /// </summary>
        private bool _audioPlaying = false;
        /// <summary>
        /// False while an answer is being clicked, true while the submit button is being clicked.
        /// </summary>
        private bool _answerChosen = false;
        /// <summary>
        /// Set once the right arrow can no longer be clicked, which turns ArrowsAndPages to the
        /// left arrow for good.
        /// </summary>
        private bool _doneWithRightArrows = false;
        /// <summary>
        /// Passed to Test_TestModeCheck so an AllIncorrect run does not fail when the correct state
        /// follows a forced correct answer.
        /// </summary>
        private bool _forcedCorrect = false;
        /// <summary>
        /// Time of the last click release or review-page step. ClickPic, MainActivityFlowSwitch,
        /// ClickAndSubmitAnswer and CloseReviewPage all wait waitTime milliseconds after it. Until
        /// first set it holds DateTime's default, so the first wait passes at once.
        /// </summary>
        DateTime _startTime;
        /// <summary>
        /// Last speaker index seen by MainActivityFlowSwitch; a mismatch means the speaker has
        /// moved on.
        /// </summary>
        private int _previousInt = 0;
        readonly IDateTime _dateTime;
        readonly IAutomationDetector _automationDetector;
        /// <summary>
        /// Set after State80 has posted the final result; from then on State80 hands control back
        /// with AutomationLetsGo.
        /// </summary>
        private bool _posted = false;
        /// <summary>
        /// Minimum gap in milliseconds, measured from _startTime, before the next click step.
        /// </summary>
        private int waitTime = 500;
        /// <summary>
        /// One generator for the whole run, used only for the Mixed coin flip.
        /// </summary>
        readonly Random _randomInt = new Random();


        /// <summary>
        /// Stores the injected services, restarts the timeout clock from the injected clock and
        /// registers the flow expected for the chosen TestMode.
        /// </summary>
        public Test_AnswerOnYourOwn(ActivityDependencies dependencies, IAutomation auto, IDateTime dateTime, IAutomationDetector automationDetector) : base(dependencies)
        {
            _dateTime = dateTime;
            _automationDetector = automationDetector;
            _started = _dateTime.Now;
            _automation = auto;
            _logger = dependencies.Logger;

            _automation.SetupAutomation(this, true);
            
            // Each Flow key is a state number followed by .0, so state 1 gives 1.0. Entries start
            // false and are the states this run is expected to reach; the states call VerifyFlow
            // at interaction 0.
            _automation.Flow.Add(String.Format("{0}.0", 1), false);

            _automation.Flow.Add(String.Format("{0}.0", 10), false);
            _automation.Flow.Add(String.Format("{0}.0", 12), false);
            _automation.Flow.Add(String.Format("{0}.0", 13), false);
            _automation.Flow.Add(String.Format("{0}.0", 20), false);
            _automation.Flow.Add(String.Format("{0}.0", 80), false);
            // State 11 is expected only for data sets below 1001.
            if (DataSet < 1001) _automation.Flow.Add(String.Format("{0}.0", 11), false);
            // An AllIncorrect run is expected to pass through both incorrect-answer states and the
            // sentence feedback states 50 and 51.
            if (_automation.TestMode == (TestModes.AllIncorrect))
            {
                _automation.Flow.Add(String.Format("{0}.0", 30), false);
                _automation.Flow.Add(String.Format("{0}.0", 31), false);
                _automation.Flow.Add(String.Format("{0}.0", 40), false);
                _automation.Flow.Add(String.Format("{0}.0", 50), false);
                _automation.Flow.Add(String.Format("{0}.0", 51), false);
            }
            // Mixed mode registers only 51, with the value true, and none of the incorrect-answer
            // states.
            if (_automation.TestMode == TestModes.Mixed)
            {
                _automation.Flow.Add(String.Format("{0}.0", 51), true);
            }
        }

        /// <summary>
        /// Reads and writes the automation's EndTest flag, so setting it in CheckLetsGo is seen by
        /// the automation as well.
        /// </summary>
        private bool _letsGo { get { return _automation.EndTest; } set { _automation.EndTest = value; } }

        #region States
        [StateAttribute(1)]
        public void State1()
        {
            // EmptyAutomationState is handed the base state together with the current state and
            // interaction; states 10, 11, 51, 54, 61, 71 and 90 use the same pattern.
            _automation.EmptyAutomationState(base.State1, StateManager.State, StateManager.Interaction);
        }

        [StateAttribute(10)]
        public void State10()
        {
            // State numbers differ from the base method names: state 10 runs State2, 11 runs
            // State3, 12 runs State4, 13 runs State5 and 80 runs State8.
            _automation.EmptyAutomationState(this.State2, StateManager.State, StateManager.Interaction);
        }

        [StateAttribute(11)]
        public void State11()
        {
            _automation.EmptyAutomationState(this.State3, StateManager.State, StateManager.Interaction);
        }

        [StateAttribute(12)]
        public void State12()
        {
            // When the automation says the activity should end, LetsGo runs instead of the state;
            // the other full state methods open the same way.
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
                try
                {
                    // The interaction is read before the base state runs, so the switch below acts
                    // on the step that was current at the start of this tick even if the base
                    // state moves it on.
                    _currentInteraction = StateManager.Interaction;

                    // Errors from the activity itself are logged here as activity errors, apart
                    // from errors in the automation steps, which the outer catch logs as
                    // automation errors.
                    try { base.State4(); }
                    catch (Exception ex) { _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            VerifyVennDiagramHasShade();
                            // If this answer box is neither distractor, FindIncorrect picks
                            // distractor 1 on its first run.
                            _spriteToClick = Test_AnswerBoxes[0];
                            break;
                    }
                }
                catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
        }

        /// <summary>
        /// Checks that the current question's Venn flag and shaded region agree, where -1 means no
        /// region. A diagram with -1, or no diagram with a region of 0 or more, is logged as an
        /// error. It only logs and leaves _passed as it is.
        /// </summary>
        private void VerifyVennDiagramHasShade()
        {
            if (Test_QuestionBoxes[Test_CurrentQuestion].HasVennDiagram && Test_QuestionBoxes[Test_CurrentQuestion].ShadedVennRegion == -1)
                _logger.Error("Question " + Test_CurrentQuestion + " has a venn diagram, but no portion is shaded.");
            else if (!Test_QuestionBoxes[Test_CurrentQuestion].HasVennDiagram && Test_QuestionBoxes[Test_CurrentQuestion].ShadedVennRegion > -1)
                _logger.Error("Question " + Test_CurrentQuestion + " does not have a venn diagram, but is reporting a shaded portion.");

        }

        /// <summary>
        /// Runs base.State5; from interaction 2 to 5 it calls MainActivityFlowSwitch once per tick,
        /// which pages through the book, plays the speakers and answers the question.
        /// </summary>
        [StateAttribute(13)]
        public void State13()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
                try
                {
                    
                    _currentInteraction = StateManager.Interaction;

                    try { base.State5(); }
                    catch (Exception ex) { _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 2:
                            // Once the book shows feedback, the sentence feedback states 52 to 54
                            // become expected; the ContainsKey check keeps later ticks from adding
                            // the same keys again.
                            if (Test_Book.IsInFeedbackMode && !_automation.Flow.ContainsKey(String.Format("{0}.0", 52)))
                            {
                                _automation.Flow.Add(String.Format("{0}.0", 52), false);
                                _automation.Flow.Add(String.Format("{0}.0", 53), false);
                                _automation.Flow.Add(String.Format("{0}.0", 54), false);
                            }
                            MainActivityFlowSwitch();
                            break;
                        case 3:
                            MainActivityFlowSwitch();
                            break;
                        case 4:
                            MainActivityFlowSwitch();
                            break;
                        case 5:
                            MainActivityFlowSwitch();
                            break;
                    }


                }
                catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
        }

        /// <summary>
        /// Runs the correct-answer state and, at interaction 0, checks that reaching it fits the
        /// test mode.
        /// </summary>
        [StateAttribute(20)]
        public void State20()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
                try
                {
                    _currentInteraction = StateManager.Interaction;


                    try { base.CorrectAnswer(); }
                    catch (Exception ex) { _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // false marks this as not an incorrect state, so an AllIncorrect run
                            // fails here unless _forcedCorrect is still true.
                            Test_TestModeCheck(false, _forcedCorrect);
                            break;
                    }

                }
                catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
        }

        [StateAttribute(30)]
        public void State30()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    try { base.FirstIncorrectAnswer(); }
                    catch (Exception ex) { _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }

                    switch (_currentInteraction)
                    {
                        case 0:
                            // Mixed mode registers none of the incorrect-answer states in Flow, so
                            // their visit is checked only in the other modes.
                            if (_automation.TestMode != TestModes.Mixed)
                                _automation.VerifyFlow(StateManager.State, _currentInteraction);

                            // Set once the first wrong answer lands. From then on
                            // FindAnswerToClick picks the correct answer, and AllIncorrect accepts
                            // the later correct state. SetupBetweenQuestions resets it for the next
                            // question.
                            _forcedCorrect = true;
                            // true reports an incorrect state, which fails an AllCorrect run.
                            Test_TestModeCheck(true, _forcedCorrect);
                            break;
                        case 2:
                            // The feedback type decides which feedback states become expected:
                            // words adds 60 and 61, graphic adds 70 and 71, and any other value
                            // adds none.
                            string fbType = Test_QuestionBoxes[Test_CurrentQuestion].Data.FeedbackType;
                            if (Test_Book.IsInFeedbackMode && fbType == "words" && !_automation.Flow.ContainsKey(String.Format("{0}.0", 60)))
                            {
                                _automation.Flow.Add(String.Format("{0}.0", 60), false);
                                _automation.Flow.Add(String.Format("{0}.0", 61), false);
                            }
                            else if (Test_Book.IsInFeedbackMode && fbType == "graphic" && !_automation.Flow.ContainsKey(String.Format("{0}.0", 70)))
                            {
                                _automation.Flow.Add(String.Format("{0}.0", 70), false);
                                _automation.Flow.Add(String.Format("{0}.0", 71), false);
                            }
                            break;
                    }

                }
                catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
        }

        /// <summary>
        /// Runs the end of the first incorrect answer and, from interaction 2, submits another
        /// answer chosen by the test mode.
        /// </summary>
        [StateAttribute(31)]
        public void State31()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    try { base.FirstIncorrectAnswerEnd(); }
                    catch (Exception ex) { _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }


                    switch (_currentInteraction)
                    {
                        case 0:
                            if (_automation.TestMode != TestModes.Mixed)
                                _automation.VerifyFlow(StateManager.State, _currentInteraction);
                                break;
                        case 2:
                            // forcedCorrect false lets the mode choose: AllIncorrect picks the
                            // distractor other than the one in _spriteToClick, and Mixed flips a
                            // coin. After the submit, only the answer and submit counters are
                            // reset, so a later state can click again.
                            if (ClickAndSubmitAnswer(false))
                                SetupBetweenIncorrects();
                            break;
                    }
                }
                catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
        }

        [StateAttribute(40)]
        public void State40()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    try { base.SecondIncorrectAnswer(); }
                    catch (Exception ex) { _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }

                    switch (_currentInteraction)
                    {
                        case 0:
                            if (_automation.TestMode != TestModes.Mixed)
                                _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 4:
                            // Reaching the second incorrect state fails an AllCorrect run; this
                            // check runs on every tick at interaction 4.
                            Test_TestModeCheck(true, _forcedCorrect);
                            // forcedCorrect true makes FindAnswerToClick pick the correct answer
                            // in every mode.
                            if (ClickAndSubmitAnswer(true))
                                SetupBetweenIncorrects();
                            break;
                    }
                }
                catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
        }

        /// <summary>
        /// Runs the sentence feedback state and, from interaction 4, closes the review page one
        /// step per tick.
        /// </summary>
        [StateAttribute(50)]
        public void State50()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
                try
                {
                    _currentInteraction = StateManager.Interaction;


                    try { base.SentenceFeedbackState(); }
                    catch (Exception ex) { _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }

                    switch (_currentInteraction)
                    {
                        case 0:
                            if (_automation.TestMode != TestModes.Mixed)
                                _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 4:
                            CloseReviewPage();
                            break;
                    }
                }
                catch (Exception e) { _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction); }
        }

        [StateAttribute(51)]
        public void State51()
        {
            _automation.EmptyAutomationState(this.SentenceCloseOneFeedbackState, StateManager.State, StateManager.Interaction);
        }

        /// <summary>
        /// If this state is entered in feedback mode before 52 to 54 are registered, it registers
        /// them itself before running the base state. The registration sits inside the activity
        /// try, so a failure there is logged as an activity error.
        /// </summary>
        [StateAttribute(52)]
        public void State52()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    try { 
                        if (Test_Book.IsInFeedbackMode && !_automation.Flow.ContainsKey(String.Format("{0}.0", 52)))
                        {
                            _automation.Flow.Add(String.Format("{0}.0", 52), false);
                            _automation.Flow.Add(String.Format("{0}.0", 53), false);
                            _automation.Flow.Add(String.Format("{0}.0", 54), false);
                        }
                        base.TurnToSecondSentenceFeedbackState(); }
                    catch (Exception ex) { _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;

                        // From interaction 2, each tick lets CloseReviewPage take at most one
                        // step.
                        case 2:
                            CloseReviewPage();
                            break;


                    }
                }
                catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
        }

        [StateAttribute(53)]
        public void State53()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    // Runs the turn back to the first sentence and, from interaction 1, closes the
                    // review page.
                    try { base.TurnBackToFirstSentenceState(); }
                    catch (Exception ex) { _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;

                        case 1:
                            CloseReviewPage();
                            break;
                    }
                }
                catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
        }

        [StateAttribute(54)]
        public void State54()
        {
            _automation.EmptyAutomationState(this.CloseTwoFeedbacksState, StateManager.State, StateManager.Interaction);
        }

        /// <summary>
        /// Word feedback, expected after State30 registered 60 and 61; the review page is closed
        /// from interaction 11.
        /// </summary>
        [StateAttribute(60)]
        public void State60()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
                try
                {
                    // The state number is kept before the base state runs, so VerifyFlow is given
                    // the state this tick started in.
                    int stateCheck = StateManager.State;
                    _currentInteraction = StateManager.Interaction;

                    try { base.WordFeedbackState(); }
                    catch (Exception ex) { _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }


                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(stateCheck, _currentInteraction);
                            break;
                        case 11:
                            CloseReviewPage();
                            break;
                    }
                }
                catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
        }

        [StateAttribute(61)]
        public void State61()
        {
            _automation.EmptyAutomationState(this.WordFeedbackEndState, StateManager.State, StateManager.Interaction);

        }

        /// <summary>
        /// Graphic feedback, expected after State30 registered 70 and 71; the review page is closed
        /// from interaction 6.
        /// </summary>
        [StateAttribute(70)]
        public void State70()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
                try
                {
                    int stateCheck = StateManager.State;
                    _currentInteraction = StateManager.Interaction;

                    try { base.GraphicFeedbackState(); }
                    catch (Exception ex) { _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }


                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(stateCheck, _currentInteraction);
                            break;
                        case 6:
                            CloseReviewPage();
                            break;
                    }
                }
                catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
        }

        [StateAttribute(71)]
        public void State71()
        {
            _automation.EmptyAutomationState(this.GraphicFeedbackEndState, StateManager.State, StateManager.Interaction);

        }

        [StateAttribute(80)]
        public void State80()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    try { base.State8(); }
                    catch (Exception ex) { _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        // Interaction 4 finishes the run over several ticks, one step per tick,
                        // counted in _automation.State: 0 checks the whole flow and folds the
                        // result into _passed, 1 logs the result, 2 posts it, and 3 sets _posted.
                        // Every later tick calls AutomationLetsGo.
                        case 4:
                            if (!_posted)
                            {
                                switch (_automation.State)
                                {
                                    case 0:
                                        _passed = _automation.VerifyFlowAtEnd(_passed);
                                        _automation.State++;
                                        break;
                                    case 1:
                                        _logger.Info("Final result: " + _passed + ", TestMode: " + _automation.TestMode + ", Dataset: " + DataSet);
                                        _automation.State++;
                                        break;
                                    case 2:
                                        _automation.PostFinalResult(_passed);
                                        _automation.State++;
                                        break;
                                    case 3:
                                        _posted = true;
                                        break;
                                }
                            }
                            else
                                _automation.AutomationLetsGo(this);
                            break;
                    }
                }
                catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
        }

        [StateAttribute(90)]
        public void State90()
        {
            _automation.EmptyAutomationState(this.State9, StateManager.State, StateManager.Interaction);
        }

        /// <summary>
        /// The reward screen is registered as state -9999; at interaction 53 it hands control back
        /// with AutomationLetsGo.
        /// </summary>
        [StateAttribute(-9999)]
        public void RewardScreenState()
        {
            if (_automation.CheckToEndActivity()) LetsGo();
            else
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try { base.RewardScreenState(); }
                    catch (Exception ex) { _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }

                    switch (_currentInteraction)
                    {
                        case 53:
                            _automation.AutomationLetsGo(this);
                            break;
                    }
                }
                catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
        }

        /// <summary>
        /// Calls LetsGo when the end flag is set, then checks the timeout. Once ActivityTimeout
        /// minutes have passed since _started, it logs the running time and sets the flag, so the
        /// next call ends the activity. With a timeout of 10 and 10.7 minutes elapsed, the cast
        /// truncates and the log says 10 minutes.
        /// </summary>
        public void CheckLetsGo()
        {
            if (_letsGo)
                LetsGo();
            if (_started.AddMinutes(_automation.ActivityTimeout) <= DateTime.Now)
            {
                var minutesRunning = (int)(DateTime.Now - _started).TotalMinutes;
                _logger.Error("Activity has been running for " + minutesRunning + " minutes.  Timed Out.");
                _letsGo = true;
            }
        }
        #endregion

        #region Helpers
        /// <summary>
        /// One click takes two calls that each get past the waitTime gate. The first starts a click
        /// on the sprite and returns false. A later call that finds the controller processing the
        /// click releases the button, restarts _startTime and returns true. Calls inside the gate
        /// do nothing and return false, so callers poll until they see true.
        /// </summary>
        private bool ClickPic(ISprite IGraphic, bool centered = true)
        {
            if ((_dateTime.Now - _startTime).TotalMilliseconds > (waitTime))
            {
                if (!_automation.Controller.IsProcessingClick)
                {
                    _automation.Controller.ClickOnSprite(IGraphic, centered);
                    return false;
                }
                _automation.Controller.ReleaseMouseButton();
                _startTime = _dateTime.Now;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Random.Next excludes max, so RandomHelper(r, TWO) yields 0 or 1.
        /// </summary>
        private int RandomHelper(Random range, int max, int min = 0)
        {
            return range.Next(min, max);
        }

        /// <summary>
        /// Per-question phase machine, run on each State13 tick. Phase 0 pages through the book
        /// with ArrowsAndPages, phase 1 plays every speaker, and phase 2 checks where the answer
        /// texts sit and submits an answer, then everything is reset for the next question.
        /// </summary>
        private void MainActivityFlowSwitch()
        {
            switch (_switch_QuestionSwitch)
            {
                case 0:
                    if (ArrowsAndPages())
                        if (DataSet < 1000) _switch_QuestionSwitch = 1;
                        else _switch_QuestionSwitch = 2;
                    break;

                case 1:
                    // When a click or a Stopped handler has moved the speaker index, the speaker
                    // click counter and the wait timer restart before the new speaker is clicked.
                    if (_previousInt != _switch_clickEachSpeaker)
                    {
                        _previousInt = _switch_clickEachSpeaker;
                        _counter_SpeakerClick = 0;
                        _startTime = _dateTime.Now;
                    }
                    else if ((_dateTime.Now - _startTime).TotalMilliseconds > waitTime)
                    {
                        // After the last speaker the index goes back to 0, so the next question
                        // starts again at the question speaker.
                        if (ClickEachSpeaker())
                        {
                            _switch_QuestionSwitch++;
                            _switch_clickEachSpeaker = 0;
                        }
                    }
                    break;

                case 2:
                    // The position check runs on each call in this phase, so a misplaced text is
                    // logged once per call.
                    Test_TextBoxOverlapCheck();
                    if (ClickAndSubmitAnswer(false))
                    {
                        // SetupBetweenQuestions leaves _switch_ArrowsAndPages at 4 and
                        // _doneWithRightArrows true, so for later questions phase 0 ends on its
                        // first call.
                        SetupBetweenQuestions();
                        _switch_QuestionSwitch = 0;
                    }
                    break;

            }

        }

        /// <summary>
        /// Without a GUI, a completed click alone advances the speaker index. With a GUI, the index
        /// advances only through Speaker_AudioStopped, so this step waits for the audio to start
        /// and stop.
        /// </summary>
        private void ClickSpeaker(IButtonSprite speakerToClick)
        {
            if (!_automationDetector.IsGUIMode)
            {
                if (ClickPic(speakerToClick))
                    _switch_clickEachSpeaker++;
            }
            else
            {
                if (!_audioPlaying)
                {
                    // Two calls are what ClickPic needs for one press and release; the caller has
                    // already waited out waitTime, so both get past its gate. The counter is reset
                    // when the speaker index changes.
                    if (_counter_SpeakerClick < TWO)
                    {
                        _counter_SpeakerClick++;
                        ClickPic(speakerToClick);
                    }

                    // Started handlers are attached once per question, because
                    // SetupBetweenQuestions resets the counter; any extra Started subscription
                    // only sets the same flag again.
                    if (_counter_AudioStart < 1)
                    {
                        _counter_AudioStart++;
                        Test_Question.Started += Speaker_AudioStarted;
                        Test_Answers[0].Started += Speaker_AudioStarted;
                        Test_Answers[1].Started += Speaker_AudioStarted;
                        Test_Answers[2].Started += Speaker_AudioStarted;
                    }
                }
                else
                {
                    // Stopped handlers are removed before being added, so each event holds at most
                    // one of them from this code; a second one would advance the speaker index
                    // twice for one stop.
                    if (_counter_AudioEnd < 1)
                    {
                        _counter_AudioEnd++;
                        Test_Question.Stopped -= Speaker_AudioStopped;
                        Test_Answers[0].Stopped -= Speaker_AudioStopped;
                        Test_Answers[1].Stopped -= Speaker_AudioStopped;
                        Test_Answers[2].Stopped -= Speaker_AudioStopped;
                        Test_Question.Stopped += Speaker_AudioStopped;
                        Test_Answers[0].Stopped += Speaker_AudioStopped;
                        Test_Answers[1].Stopped += Speaker_AudioStopped;
                        Test_Answers[2].Stopped += Speaker_AudioStopped;
                    }

                }
            }
        }

        /// <summary>
        /// Two-stage poll that returns true once, after the submit button has been pressed and
        /// released. While choosing, the first two calls go to ClickPic on the target and a third
        /// marks the answer chosen. After the waitTime gate, two calls go to ClickPic on the submit
        /// button and the next returns true and clears _answerChosen. Callers reset the counters
        /// before the next answer.
        /// </summary>
        private bool ClickAndSubmitAnswer(bool forcedCorrect = false)
        {
            if (!_answerChosen)
            {
                // The target is looked up again on each call, so in Mixed mode each call flips a
                // new coin, and in AllIncorrect FindIncorrect switches distractor on each call.
                FindAnswerToClick(ref _spriteToClick, forcedCorrect);

                if (_counter_AnswerClick < TWO)
                {
                    _counter_AnswerClick++;
                    if (_spriteToClick != null) ClickPic(_spriteToClick);
                    return false;
                }
                else
                {
                    if (_counter_AnswerClick == TWO)
                    {
                        // Restarting _started here makes CheckLetsGo measure the timeout from the
                        // last chosen answer.
                        _started = _dateTime.Now;
                        _answerChosen = true;
                        return false;
                    }
                    else
                    {
                        return false;
                    }
                }

            }
            else
            {
                if ((_dateTime.Now - _startTime).TotalMilliseconds > waitTime)
                {
                    if (_counter_SubmitClick < TWO)
                    {
                        _counter_SubmitClick++;
                        ClickPic(Test_SubmitButton);
                        return false;
                    }
                    else
                    {
                        _answerChosen = false;
                        return true;
                    }

                }
                else
                {
                    return false;
                }
            }
        }


        /// <summary>
        /// Chooses the target by mode. The _forcedCorrect parameter, not the field of the same
        /// name, decides forcing here. AllCorrect or forcing picks the correct answer, AllIncorrect
        /// a distractor, and Mixed either one with even odds; any other mode leaves the target
        /// unchanged.
        /// </summary>
        private void FindAnswerToClick(ref ISprite spriteToClick, bool _forcedCorrect = false)
        {
            if (_automation.TestMode == TestModes.AllCorrect || _forcedCorrect)
            {
                FindCorrect(ref spriteToClick);
            }
            else if (_automation.TestMode == TestModes.AllIncorrect)
            {
                FindIncorrect(ref spriteToClick);
            }
            else if (_automation.TestMode == TestModes.Mixed)
            {
                if (RandomHelper(_randomInt, TWO) == 0)
                    FindCorrect(ref spriteToClick);
                else
                    FindIncorrect(ref spriteToClick);
            }
        }

        /// <summary>
        /// Searches the children of every answer box for the media name of the correct answer. The
        /// break only leaves the inner loop, so if several children match, the last one found wins.
        /// With no match, the sprite is left unchanged.
        /// </summary>
        private void FindCorrect(ref ISprite sprite_to_click)
        {
            var _correctMediaName = Test_QuestionBoxes[Test_CurrentQuestion].Data.CorrectAnswer;

            foreach (var box in Test_AnswerBoxes)
            {
                foreach (var photo in box.Children)
                {
                    if (photo.MediaName == _correctMediaName)
                    {
                        sprite_to_click = photo;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Picks the distractor other than the one the current target shows, or distractor 1 when
        /// it shows neither. With distractors a and b, a target showing a gives b, b gives a, and
        /// anything else gives a. The current target's MediaName is read first, so the target must
        /// be set.
        /// </summary>
        private void FindIncorrect(ref ISprite sprite_to_click)
        {
            var mediaName_1 = Test_QuestionBoxes[Test_CurrentQuestion].Data.Distractor1;
            var mediaName_2 = Test_QuestionBoxes[Test_CurrentQuestion].Data.Distractor2;
            var _wrongMediaName = sprite_to_click.MediaName;
            if (sprite_to_click.MediaName == mediaName_1)
                _wrongMediaName = mediaName_2;
            else if (sprite_to_click.MediaName == mediaName_2)
                _wrongMediaName = mediaName_1;
            else
                _wrongMediaName = mediaName_1;

            foreach (var box in Test_AnswerBoxes)
            {
                foreach (var photo in box.Children)
                {
                    if (photo.MediaName == _wrongMediaName)
                    {
                        // Writes the field directly; callers pass _spriteToClick by ref, so this
                        // is the same variable. As in FindCorrect, the last matching child wins.
                        _spriteToClick = photo;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Index 0 is the question speaker, 1 to 3 the answer speakers, each skipped when hidden,
        /// and 4 means all are done. The index itself moves in ClickSpeaker or
        /// Speaker_AudioStopped, and any value above 4 returns false.
        /// </summary>
        private bool ClickEachSpeaker()
        {
            switch (_switch_clickEachSpeaker)
            {
                case 0:
                    ClickSpeaker(Test_QuestionSpeaker);
                    return false;

                case 1:
                    if (Test_AnswerSpeakers[0].Visible) ClickSpeaker(Test_AnswerSpeakers[0]);
                    else _switch_clickEachSpeaker++;

                    return false;

                case 2:
                    if (Test_AnswerSpeakers[1].Visible) ClickSpeaker(Test_AnswerSpeakers[1]);
                    else _switch_clickEachSpeaker++;

                    return false;

                case 3:
                    if (Test_AnswerSpeakers[2].Visible) ClickSpeaker(Test_AnswerSpeakers[2]);
                    else _switch_clickEachSpeaker++;

                    return false;

                case 4:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Every waitTime milliseconds takes one step: clicks the right page curl while it can be
        /// clicked, then the left curl, then the close button on each later step. The timer
        /// restarts after every step, including a press, so a press and its release land waitTime
        /// apart. _switch_PageCurls is reset only between questions.
        /// </summary>
        private void CloseReviewPage()
        {
            if ((_dateTime.Now - _startTime).TotalMilliseconds > waitTime)
            {
                switch (_switch_PageCurls)
                {
                    case 0:
                        if (Test_Book._graphics.RightCurl.IsClickable)
                            ClickPic(Test_Book._graphics.RightCurl);
                        else
                            _switch_PageCurls++;
                        break;

                    case 1:
                        if (Test_Book._graphics.LeftCurl.IsClickable)
                            ClickPic(Test_Book._graphics.LeftCurl);
                        else
                            _switch_PageCurls++;
                        break;

                    case 2:
                        ClickPic(Test_Book._graphics.CloseButton);
                        break;
                }
                _startTime = _dateTime.Now;
            }
        }

        /// <summary>
        /// Pages through the book. While the right arrow can be clicked, each completed click on it
        /// is followed by a click on the two-page background and one on the close button, then back
        /// to step 0. Then the same cycle runs with the left arrow, and once that cannot be clicked
        /// either, step 4 returns true.
        /// </summary>
        private bool ArrowsAndPages()
        {
            switch (_switch_ArrowsAndPages)
            {
                case 0:
                    // _doneWithRightArrows keeps step 0 from going back to the right arrow once
                    // the left-arrow pass has begun; returning from step 3 to 0 then drops
                    // straight through to step 1.
                    if (Test_Book._graphics.RightArrow.IsClickable && !_doneWithRightArrows)
                    {
                        if (ClickPic(Test_Book._graphics.RightArrow))
                        {
                            _switch_ArrowsAndPages = 2;
                        }
                    }
                    else
                    {
                        _switch_ArrowsAndPages = 1;
                        _doneWithRightArrows = true;
                    }
                    return false;

                case 1:
                    if (Test_Book._graphics.LeftArrow.IsClickable && _doneWithRightArrows)
                    {
                        if (ClickPic(Test_Book._graphics.LeftArrow))
                        {
                            _switch_ArrowsAndPages = 2;
                        }
                    }
                    else
                    {
                        _switch_ArrowsAndPages = 4;
                    }
                    return false;

                case 2:
                    if (ClickPic(Test_Book._graphics.TwoPageBkgd))
                    {
                        _switch_ArrowsAndPages = 3;
                    }
                    return false;

                case 3:
                    if (ClickPic(Test_Book._graphics.CloseButton))
                    {
                        _switch_ArrowsAndPages = 0;
                    }
                    return false;

                case 4:
                    return true;

                default:
                    return false;

            }
        }

        /// <summary>
        /// Resets the per-question counters and switches after a submitted answer. The speaker
        /// index is reset by MainActivityFlowSwitch, while the ArrowsAndPages state and
        /// _previousInt are not reset.
        /// </summary>
        private void SetupBetweenQuestions()
        {
            _counter_AudioStart = 0;
            _counter_AudioEnd = 0;
            _forcedCorrect = false;
            _counter_AnswerClick = 0;
            _counter_SubmitClick = 0;
            _switch_QuestionSwitch = 0;
            _switch_PageCurls = 0;
        }

        /// <summary>
        /// Resets only the click counters, so a further answer can be clicked and submitted within
        /// the same question.
        /// </summary>
        private void SetupBetweenIncorrects()
        {
            _counter_AnswerClick = 0;
            _counter_SubmitClick = 0;
        }

        /// <summary>
        /// Clears _passed when the state reached contradicts the mode. AllCorrect fails on any
        /// incorrect state; AllIncorrect fails on the correct state unless the answer was forced.
        /// Mixed and any other mode are not checked.
        /// </summary>
        private void Test_TestModeCheck(bool _beenToIncorrectState, bool forcedCorrect)
        {
            if (_automation.TestMode == TestModes.AllCorrect)
            {
                if (_beenToIncorrectState)
                {
                    _logger.Error("Went to incorrect state on an all correct passthrough");
                    _passed = false;
                }
            }
            else if (_automation.TestMode == TestModes.AllIncorrect)
            {
                if (!_beenToIncorrectState && !forcedCorrect)
                {
                    _logger.Error("Should have gone through incorrect states, but didn't");
                    _passed = false;
                }
            }
        }

        /// <summary>
        /// In GUI mode only, checks each answer-box child that shows one of the question's three
        /// answers and whose media name does not contain answerBox. It fails the run when the child
        /// starts left of the box, starts below it, or ends above its top; the right edge is not
        /// compared. For example, a box at ScreenY 100 with height 50 ends at 150, so a text at 120
        /// with height 40, ending at 160, is reported.
        /// </summary>
        private void Test_TextBoxOverlapCheck()
        {
            var media1 = Test_QuestionBoxes[Test_CurrentQuestion].Data.Distractor1;
            var media2 = Test_QuestionBoxes[Test_CurrentQuestion].Data.Distractor2;
            var media3 = Test_QuestionBoxes[Test_CurrentQuestion].Data.CorrectAnswer;

            if (_automationDetector.IsGUIMode)
            {
                foreach (var box in Test_AnswerBoxes)
                {
                    foreach (var obj in box.Children)
                    {
                        if ((obj.MediaName == media1 || obj.MediaName == media2 || obj.MediaName == media3) && !obj.MediaName.Contains("answerBox"))
                        {
                            if (box.ScreenX > obj.ScreenX || // left
                                box.ScreenY > obj.ScreenY || // bottom
                                (box.ScreenY + box.Height) < (obj.ScreenY + obj.Height)) // top
                            {
                                _passed = false;
                                _logger.Error("The following text was outside of its answerbox: (" + obj.MediaName + ")");
                            }

                        }

                    }
                }
            }
        }

        /// <summary>
        /// Started pauses further speaker clicks; Stopped resumes them and advances the speaker
        /// index, which MainActivityFlowSwitch then notices.
        /// </summary>
        private void Speaker_AudioStarted(object sender, AudioEventArgs e)
        {
            _audioPlaying = true;
        }
        private void Speaker_AudioStopped(object sender, AudioEventArgs e)
        {
            _audioPlaying = false;
            _switch_clickEachSpeaker++;
        }
        #endregion
    }
}
