/*
 * Drives the ProveThePoint activity automatically by subclassing it and overriding every state
 * handler. Each handler first lets the base activity run its own step. Then, keyed on the
 * interaction number it started in, it performs the simulated mouse actions for that step. A click
 * is spread over successive calls: one call presses on a sprite or point, and a later call finds
 * the button held and releases it; the release stamps _startTime, and the next press waits more
 * than waitTimeBeforeAction after it. Flags such as _clickOnTheCheck, _hintState and
 * _walkToPointCounter carry progress between calls and helpers and are reset at fixed
 * interactions. Expected states are registered in _automation.Flow, and the outro posts the
 * combined pass result once.
 */
using System;
using System.Collections.Generic;
using SelvoVel.ProveThePoint;
using Lanvania.Automation;
using ValneRex.Attributes;
using ValneRex.Factory;
using ValneRex.Primitives;
using Lanvania.Automation.Interface;
using QuaviTix;
using ValneRex.Framework;
using ValneRex.Sprites;
using SelvoVel;
using ValneRex;
using ValneRex.Enum;
using Point = QuaviTix.Point;

namespace SelvoVel.Test_ProveThePoint
{
    /// <summary>
    ///     Automation class for the ProveThePoint activity.
    /// </summary>
    [AutomationActivityTest]
    [AutomationMode(TestModes.DefaultDS, true)]
    [AutomationMode(TestModes.IncorrectChoices, true)]
    public class Test_ProveThePoint : ProveThePoint.ProveThePoint
    {
        /// <summary>
        /// Automation service that owns the mouse controller, the test mode, the Flow map and
        /// result posting; the other helpers reach the activity through it.
        /// </summary>
        protected readonly IAutomation _automation;
        private readonly IAutomationDetector _automationDetector;
        private ILogger _logger;
        private Point _beginPoint;
        private Point _endPoint;
        /// <summary>
        /// Has no storage of its own; reading or writing it goes straight to _automation.EndTest.
        /// </summary>
        private bool _letsGo{
            get { return _automation.EndTest; }
            set { _automation.EndTest = value; }
        }
        /// <summary>
        /// Reference time for the click helpers: a press happens only when more than
        /// waitTimeBeforeAction milliseconds have passed since this value. It is set on each
        /// release and at some interactions that start a new step.
        /// </summary>
        private DateTime _startTime;
        private readonly IDateTime _dateTime;
        /// <summary>
        /// Interaction number captured at handler entry, before the base step runs, so the switch
        /// acts on the interaction the call began in even if the base step moves StateManager on.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// Counts hint-button releases since the last reset at interaction 3 of the reason states.
        /// clickOnCheckButton treats a count of exactly 1 as the cue to use the hint once more.
        /// </summary>
        private int _clickTheHintAgain = 0;
        /// <summary>
        /// Index into Test_data for the current question; it starts at 0 and is advanced only in
        /// ReadParagraphState.
        /// </summary>
        private int _questionNumber = 0;
        /// <summary>
        /// Step of clickOnHintButton: 0 presses and releases the hint button, and 1 picks a phrase
        /// and then checks. clickOnCheckButton may set it to 2, which matches no case, so further
        /// calls do nothing until the value is reset.
        /// </summary>
        private int _hintState = 0;
        /// <summary>
        /// Step of clickOnHintButton_forReason, using the same 0 and 1 scheme as _hintState; it is
        /// reset only in the end-of-question branch of TooManyIncorrectAddReasonState.
        /// </summary>
        private int _hintState_reasons = 0;
        /// <summary>
        /// Character offset inside the chosen phrase that is clicked; clickOnKeyPhrase sets it to
        /// the phrase length minus 2.
        /// </summary>
        private int _letterOffset = 0;
        private bool printDebug = false;
        private bool posted = false;
        /// <summary>
        /// Running verdict that starts true. The correct-answer states clear it when reached in the
        /// wrong mode, and OutroState replaces it with the result of VerifyFlowAtEnd.
        /// </summary>
        private bool _passed = true;
        /// <summary>
        /// Hand-off flag: it is set when the phrase click or reason drag has been released, so the
        /// next call goes to the check button instead. It is cleared at step resets and, on the
        /// incorrect path, after the check button is released.
        /// </summary>
        private bool _clickOnTheCheck = false;
        private bool _firstQuestion = true;
        private bool _mousePressed = false;
        private bool _mouseWalkDone = false;
        private bool _useHintsForIncorrectMode = false;
        /// <summary>
        /// Set by the reason states once a question's reason work is past; ReadParagraphState reads
        /// it to advance _questionNumber once and then clears it.
        /// </summary>
        private bool _areWeDoneClickingOnReasons = false;
        /// <summary>
        /// In scripted mode this is set per question from _automation.GetAnswer. It stays true in
        /// the other modes, so DefaultDS takes the correct-answer branches without a script.
        /// </summary>
        private bool _dataDrivenAnswer = true;
        /// <summary>
        /// Copy of _automation.Script; it is only assigned in SplashState, when a script exists and
        /// the test type lacks the Sequence flag.
        /// </summary>
        Dictionary<string, Object> listScriptString = null;
        int incorrectAnswerReason = 0;
        int _walkToPointCounter = 0;
        /// <summary>
        /// Text of the last wrong reason dragged, so the next random wrong pick differs from it; it
        /// is cleared in the end-of-question branch.
        /// </summary>
        string _storeThewrongAnswer_Reason = "";
        int _answerReason = 0;
        /// <summary>
        /// Random sources for a wrong phrase index and a wrong reason index respectively.
        /// </summary>
        Random _sentenceToUse = new Random();
        Random _phraseToUse = new Random();
        /// <summary>
        /// Overwritten in the constructor with the injected clock's time.
        /// </summary>
        DateTime _started = DateTime.Now;
        /// <summary>
        /// Minimum gap in milliseconds between a release (or step start) and the next press; with
        /// 1500, a release at 10.0 s allows the next click only after 11.5 s.
        /// </summary>
        int waitTimeBeforeAction = 1500;

        /// <param name="dependencies">Activity dependencies.</param>
        public Test_ProveThePoint(ActivityDependencies dependencies, IAutomation auto, IAutomationDetector automationDetector, IDateTime dateTime, ISelectableTextFactory paragraphTextFactory)
            : base(dependencies, paragraphTextFactory)
        {
            // The fields are assigned before setFlow runs, because setFlow reads
            // _automation.TestMode and _automation.Flow.
            _automation = auto;
            _automationDetector = automationDetector;
            _logger = dependencies.Logger;
            // Registers this activity with the automation service and starts its state counter at
            // 0.
            _automation.SetupAutomation(this, true);
            _automation.State = 0;

            _dateTime = dateTime;
            // Uses the injected IDateTime instead of DateTime.Now, so all timing in the class
            // follows the same clock.
            _started = _dateTime.Now;
            // Registers the expected state keys last, once _automation and _logger are both set.
            setFlow();
        }


        /// <summary>
        /// Splash step: at interaction 0 it records the visit in Flow, optionally turns on the
        /// debug grid and mouse indicator, and captures the script; outside GUI mode it requires
        /// the instruction audio.
        /// </summary>
        [State((int)SPLASH_STATE)]
        public void SplashState()
        {
            // Every handler checks this first and hands off to LetsGo, skipping both the base step
            // and the automation step.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    // Errors from the base activity are logged as activity errors and swallowed,
                    // so the automation step below still runs; errors in the automation step
                    // itself go to LogAutomationError in the outer catch.
                    base.SplashState();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        if (printDebug)
                        {
                            _automation.Verbose = true;
                            _automation.Controller.CreateGrid(this);
                            _automation.Controller.CreateMouseIndicator(this);
                        }

                        // The script is used only when one exists and the Sequence bit of the
                        // TestType flags is clear; with Sequence set, listScriptString stays null.
                        if ((_automation.Script != null) && ((_automation.TestType & TestTypes.Sequence) != TestTypes.Sequence))
                        {
                            _logger.Info("@@@@ DEBUG @@@@ - Automation.Atuomation.Script NOT NULL", false);
                            listScriptString = _automation.Script;
                        }
                        else
                            _logger.Info("@@@@ DEBUG @@@@ - Automation.Atuomation.Script IS NULL", false);

                        if (_automation.TestMode == TestModes.Scripted)
                        {
                            // Scripted mode reads Count only when the copy above was made. In
                            // that case listScriptString is not null.
                            if (listScriptString != null && listScriptString.Count > 1)
                            {
                                if (printDebug)
                                {
                                    _logger.Warning("@@@@ DEBUG @@@@ - listScriptString.Count = (" + listScriptString.Count + ")");
                                    _logger.Info("@@@@ DEBUG @@@@ - testMode = (" + _automation.TestMode + ")", false);
                                }
                            }
                        }
                        else if (printDebug)
                            _logger.Warning("**** DEBUG **** listScriptString = null");
                        
                        // Outside GUI mode the instruction audio is initialized as Required.
                        if (!_automationDetector.IsGUIMode)
                        {
                            InitializeAudio("instruct11", AudioType.Instruction, AudioRequirement.Required);
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }


        /// <summary>
        /// Paragraph step: at interaction 4 it advances to the next question when the reason work
        /// is done, registers the expected states for that question in scripted mode, and presses
        /// the ready button when it is enabled.
        /// </summary>
        [State((int)READ_PARAGRAPH_STATE)]
        public void ReadParagraphState()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.ReadParagraphState();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 4:
                        // The first visit keeps question 0. Later visits advance only if the
                        // reason states raised the done flag, and clearing the flag makes repeated
                        // calls at interaction 4 advance at most once. For example, after question
                        // 0 ends, one call moves to 1 and later calls stay on 1.
                        if (_firstQuestion)
                        {
                            _firstQuestion = false;
                        }
                        else
                        {
                            if (_areWeDoneClickingOnReasons)
                            {
                                _questionNumber++;
                                _areWeDoneClickingOnReasons = false;
                            }
                        }

                        if (_automation.TestMode == TestModes.Scripted)
                        {
                            // correct reason will be dragged as from the hints

                            if (_automation.GetAnswer(_questionNumber.ToString()))
                            {
                                _dataDrivenAnswer = true;
                                // ContainsKey guards keep a key from being added twice when
                                // setFlow or an earlier question already registered it.
                                if (!_automation.Flow.ContainsKey(String.Format("{0}.{1}", 4, 0)))
                                {
                                    _automation.Flow.Add(String.Format("{0}.{1}", 4, 0), false);
                                }
                                if (!_automation.Flow.ContainsKey(String.Format("{0}.{1}", 8, 0)))
                                {
                                    _automation.Flow.Add(String.Format("{0}.{1}", 8, 0), false);
                                }
                                if (!_automation.Flow.ContainsKey(String.Format("{0}.{1}", 8, 0)))
                                {
                                    _automation.Flow.Add(String.Format("{0}.{1}", 8, 0), false);
                                }
                            }
                            // incorrect reason will be dragged as normal
                            else
                            {
                                _dataDrivenAnswer = false;
                                // State 5
                                if (!_automation.Flow.ContainsKey(String.Format("{0}.{1}", 5, 0)))
                                {
                                    _automation.Flow.Add(String.Format("{0}.{1}", 5, 0), false);
                                }
                                // State 6
                                if (!_automation.Flow.ContainsKey(String.Format("{0}.{1}", 6, 0)))
                                {
                                    _automation.Flow.Add(String.Format("{0}.{1}", 6, 0), false);
                                }
                                // State 9
                                if (!_automation.Flow.ContainsKey(String.Format("{0}.{1}", 9, 0)))
                                {
                                    _automation.Flow.Add(String.Format("{0}.{1}", 9, 0), false);
                                }
                                // State 10
                                if (!_automation.Flow.ContainsKey(String.Format("{0}.{1}", 10, 0)))
                                {
                                    _automation.Flow.Add(String.Format("{0}.{1}", 10, 0), false);
                                }
                            }
                        }
                        if (printDebug)
                        {
                            _logger.Warning(String.Format(" ----- State 2 - Call clickOnCheckButton ----- "));
                        }

                        // The ready button is pressed only while it is enabled; clickOnCheckButton
                        // itself presses on one call and releases on a later one.
                        if (Test_readyButton.IsEnabled)
                        {
                            clickOnCheckButton();
                        }

                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }



        /// <summary>
        /// Highlight step: interaction 2 resets the hand-off flag and timer, and interaction 4
        /// clicks a key phrase and then the ready button.
        /// </summary>
        [State((int)HIGHLIGHT_STATE)]
        public void HighlightState()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.HighlightState();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;

                    case 2:
                        _clickOnTheCheck = false;
                        _startTime = _dateTime.Now;
                        break;

                    case 4:
                        // These are two separate ifs, not an if and else, so when clickOnKeyPhrase
                        // releases the mouse and sets _clickOnTheCheck, clickOnCheckButton runs in
                        // the same call.
                        if (!_clickOnTheCheck )
                        {
                            clickOnKeyPhrase();
                        }
                        if (printDebug)
                        {
                            _logger.Warning(String.Format(" ----- State 3 - Call clickOnCheckButton ----- "));
                        }
                        
                        if (_clickOnTheCheck)
                        {
                            clickOnCheckButton();
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }


        /// <summary>
        /// Correct-highlight step; reaching it in IncorrectChoices mode, or when the script wanted
        /// a wrong answer, marks the test failed.
        /// </summary>
        [State((int)CORRECT_HIGHLIGHT_STATE)]
        public void CorrectHighlightState()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.CorrectHighlightState();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;

                    // In the check, _dataDrivenAnswer is false only when the scripted answer for
                    // this question was wrong, so only correct scripted answers and DefaultDS may
                    // pass through here.
                    case 1:
                        // check Datasets
                        if (_automation.TestMode == TestModes.IncorrectChoices || _dataDrivenAnswer == false)
                        {
                            _logger.Error(String.Format("Test FAILED in TestMode = {0}. State = {1}  -- Dataset = {2} -- This state should never be used in this test mode.  ", _automation.TestMode, StateManager.State, DataSet));
                            _passed = false;
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>
        /// Incorrect-highlight step: at interaction 4 it runs the hint sequence, which presses the
        /// hint button and then picks a phrase again.
        /// </summary>
        [State((int)INCORRECT_HIGHLIGHT_STATE)]
        public void IncorrectHighlightState()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.IncorrectHighlightState();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;

                    case 4:
                        clickOnHintButton();
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>
        /// Too-many-incorrect highlight step: interaction 4 restarts the timer so the ready-button
        /// press at interaction 5 waits the full gap.
        /// </summary>
        [State((int)TOO_MANY_INCORRECT_HIGHLIGHT_STATE)]
        public void TooManyIncorrectHighlightState()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.TooManyIncorrectHighlightState();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;

                    case 4:
                        _startTime = _dateTime.Now;
                        break;
                    case 5:
                        clickOnCheckButton();
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }


        /// <summary>
        /// Add-reason step: interaction 3 resets the drag and hint progress, interaction 5 drags a
        /// reason and then checks, and any other interaction raises the done flag that
        /// ReadParagraphState reads.
        /// </summary>
        [State((int)ADD_REASON_STATE)]
        public void AddReasonState()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.AddReasonState();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;

                    // Resetting _walkToPointCounter to 0 makes the next dragReason call pick a
                    // reason index again instead of staying past the finished drag.
                    case 3:
                        _walkToPointCounter = 0;
                        _clickOnTheCheck = false;
                        _useHintsForIncorrectMode = false;
                        _clickTheHintAgain = 0;
                        break;

                    case 5:
                        // The drag runs over many calls until it releases and sets
                        // _clickOnTheCheck; from then on each call goes to the ready button.
                        if (!_clickOnTheCheck)
                        {
                            dragReason();
                        }
                        else
                        {
                            if (printDebug)
                            {
                                _logger.Warning(String.Format(" ----- State 7 - Call clickOnCheckButton ----- "));
                            }

                            clickOnCheckButton();
                        }
                        break;
                    // The default case covers every interaction except 0, 3 and 5, including
                    // interaction 0's neighbours, so the flag is raised on many calls;
                    // ReadParagraphState reads and clears it.
                    default:
                        _areWeDoneClickingOnReasons = true;
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }


        /// <summary>
        /// Correct-reason step; like CorrectHighlightState, it fails the test if reached in
        /// IncorrectChoices mode or when the scripted answer was wrong.
        /// </summary>
        [State((int)CORRECT_ADD_REASON_STATE)]
        public void CorrectAddReasonState()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.CorrectAddReasonState();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;

                    case 1:
                        // check Datasets
                        if (_automation.TestMode == TestModes.IncorrectChoices || _dataDrivenAnswer == false)
                        {
                            _logger.Error(String.Format("Test FAILED in TestMode = {0}. State = {1}  -- Dataset = {2} -- This state should never be used in this test mode.  ", _automation.TestMode, StateManager.State, DataSet));
                            _passed = false;
                        }

                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>
        /// Incorrect-reason step: interaction 3 resets the drag and hint progress and restarts the
        /// timer, and interaction 5 presses the hint button and then drags a reason again.
        /// </summary>
        [State((int)INCORRECT_ADD_REASON_STATE)]
        public void IncorrectAddReasonState()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.IncorrectAddReasonState();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;

                    case 3:
                        _walkToPointCounter = 0;
                        _clickOnTheCheck = false;
                        _useHintsForIncorrectMode = false;
                        _clickTheHintAgain = 0;
                        _startTime = _dateTime.Now;
                        break;

                    case 5:
                        clickOnHintButton_forReason();
                        break;
                    case 4:
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }


        /// <summary>
        /// Too-many-incorrect reason step: interaction 6 restarts the timer, interaction 7 presses
        /// the ready button, and every other interaction resets the per-question state.
        /// </summary>
        [State((int)TOO_MANY_INCORRECT_ADD_REASON_STATE)]
        public void TooManyIncorrectAddReasonState()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.TooManyIncorrectAddReasonState();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;

                    case 6:
                        _startTime = _dateTime.Now;
                        break;

                    case 7:
                        clickOnCheckButton();
                        break;
                        

                    // Handle End Routine
					default:
						// End-of-question reset: it clears the hint steps, drag progress, mouse
						// flags and the remembered wrong reason so the next question starts clean,
						// and raises the done flag so ReadParagraphState advances _questionNumber.
						_hintState = 0;
						_hintState_reasons = 0;
						_letterOffset = 0;
						_clickOnTheCheck = false;
						_firstQuestion = false;
						_mousePressed  = false;
						_mouseWalkDone = false;
						_useHintsForIncorrectMode = false;
						incorrectAnswerReason = 0;
						_walkToPointCounter = 0;
						_storeThewrongAnswer_Reason = "";
						_answerReason = 0;
						_areWeDoneClickingOnReasons = true;
						break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }


        /// <summary>
        /// Outro step: at interaction 3 it combines the run verdict with the Flow check, logs it
        /// and posts it once.
        /// </summary>
        [State((int)OUTRO_STATE)]
        public void OutroState()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.OutroState();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;

                    case 3:
                        // The posted flag makes the result post only on the first call at
                        // interaction 3; later calls go to AutomationLetsGo instead.
                        if (!posted)
                        {
                            _passed = _automation.VerifyFlowAtEnd(_passed);
                            posted = true;

                            if (printDebug)
                                _logger.Info(String.Format("<><><><><><><><><><> Final state, exiting program - State: ({0}) Interaction: ({1})", StateManager.State, StateManager.Interaction), false);

                            _logger.Info(String.Format(" [*][*][*][*][*][*]  Final Result = ({0}), Dataset = ({1}), Test mode: ({2}) [*][*][*][*][*][*]", _passed, DataSet, _automation.TestMode.ToString()), false);

                            _automation.PostFinalResult(_passed);
                        }
                        else
                        {
                            _automation.AutomationLetsGo(this);
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        #region Functions


        /// <summary>
        /// Registers the state keys, formatted "state.interaction" such as "7.0", that every run is
        /// expected to reach, plus the mode-specific ones. A mode other than DefaultDS or
        /// IncorrectChoices gets only the common five keys here.
        /// </summary>
        private void setFlow()
        {
            _logger.Info(String.Format(">>>>>>>>>>>>>>>>>>>>>>>> Set Flow, Dataset: ({0}), Mode: ({1}) <<<<<<<<<<<<<<<<<<<<<<<<<<", DataSet, _automation.TestMode.ToString()), false);
            _automation.Flow.Add(String.Format("{0}.{1}", 1, 0), false);
            _automation.Flow.Add(String.Format("{0}.{1}", 2, 0), false);
            _automation.Flow.Add(String.Format("{0}.{1}", 3, 0), false);
            _automation.Flow.Add(String.Format("{0}.{1}", 7, 0), false);
            _automation.Flow.Add(String.Format("{0}.{1}", 11, 0), false);

            if (_automation.TestMode == TestModes.DefaultDS)
            {
                _automation.Flow.Add(String.Format("{0}.{1}", 4, 0), false);
                _automation.Flow.Add(String.Format("{0}.{1}", 8, 0), false);
            }

            if (_automation.TestMode == TestModes.IncorrectChoices)
            {
                _automation.Flow.Add(String.Format("{0}.{1}", 5, 0), false);
                _automation.Flow.Add(String.Format("{0}.{1}", 6, 0), false);
                _automation.Flow.Add(String.Format("{0}.{1}", 9, 0), false);
                _automation.Flow.Add(String.Format("{0}.{1}", 10, 0), false);
            }
        }

        /// <summary>
        /// Presses or releases the ready button depending on whether the mouse is held. After a
        /// release on the incorrect path, it routes the hint sequence either back to the hint
        /// button or to its idle step.
        /// </summary>
        private void clickOnCheckButton()
        {
            if (printDebug)
            {
                _logger.Warning(String.Format(" ======clickOnCheckButton====== "));                
            }
            // A held button means the previous call pressed the ready button, so this call
            // finishes the click and restarts the timer.
            if (_automation.Controller.IsMouseButtonPressed())
            {
                if (printDebug)
                {
                    _logger.Warning(String.Format(" ------  ==clickOnCheckButton== Release the mouse button------ "));
                }
                _automation.Controller.ReleaseMouseButton();
                _startTime = _dateTime.Now;

                // Click on the incorrect ready button after walking towards the correct one during usehint method
                if (_automation.TestMode == TestModes.IncorrectChoices || _dataDrivenAnswer == false)
                {
                    _clickOnTheCheck = false;
                    if (_useHintsForIncorrectMode)
                    {
                        if (_clickTheHintAgain == 1)
                        {
                            _hintState = 0;
                        }
                        else
                        {
                            _hintState = 2;
                        }
                    }
                }
            }
            else
            {
                if (printDebug)
                {
                    _logger.Warning(String.Format(" ------  ==clickOnCheckButton== ------ Click on the ready button sprite ------ "));
                }
                
                // A new press waits until more than waitTimeBeforeAction milliseconds have passed
                // since _startTime; earlier calls do nothing.
                if ((_dateTime.Now - _startTime).TotalMilliseconds > waitTimeBeforeAction)
                {
                    _automation.Controller.ClickOnSprite(Test_readyButton);
                }
            }
        }

        /// <summary>
        /// Hint sequence for the highlight task, driven by _hintState across calls: step 0 presses
        /// and then releases the hint button, and step 1 clicks a phrase and then the ready button.
        /// </summary>
        private void clickOnHintButton()
        {
            if (printDebug)
            {
                _logger.Warning(String.Format(" ======clickOnHintButton====== "));
            }
            switch (_hintState)
            {
                #region case 0
                case 0:
                    // Marks that hints are in use, so clickOnCheckButton later decides whether to
                    // repeat the hint.
                    _useHintsForIncorrectMode = true;
                    if (_automation.Controller.IsMouseButtonPressed())
                    {
                        if (printDebug)
                        {
                            _logger.Warning(String.Format(" clickOnHintButton @@@@@@-----  ==clickOnHintButton== Release the mouse button------ "));
                        }
                        _automation.Controller.ReleaseMouseButton();
                        _startTime = _dateTime.Now;
                        // Moving to step 1 after the release also counts this hint use, which
                        // clickOnCheckButton reads.
                        _hintState = 1;

                        _clickTheHintAgain = _clickTheHintAgain + 1;
                    }
                    else
                    {
                        if ((_dateTime.Now - _startTime).TotalMilliseconds > waitTimeBeforeAction)
                        {
                            _automation.Controller.ClickOnSprite(Test_hintButton);
                        }
                    }
                    break;
                #endregion
                #region case 1
                case 1:
                    if (printDebug)
                    {
                        _logger.Warning(String.Format(" clickOnHintButton @@@@@@----- Call clickOnKeyPhrase -----Test mode:({0})) ", _automation.TestMode));
                    }
                    // As in HighlightState, these are two ifs so the ready-button step can follow
                    // the phrase release in the same call.
                    if (!_clickOnTheCheck)
                    {
                        clickOnKeyPhrase();
                    }
                    if (_clickOnTheCheck)
                    {
                        if (printDebug)
                        {
                            _logger.Warning(String.Format(" ----- Method clickOnKeyPhrase - Call clickOnCheckButton ----- "));
                        }
                        clickOnCheckButton();
                    }
                    break;
                #endregion
            }
        }


        /// <summary>
        /// Hint sequence for the reason task, driven by _hintState_reasons: step 0 presses and then
        /// releases the hint button, and step 1 drags a reason and then presses the ready button.
        /// </summary>
        private void clickOnHintButton_forReason()
        {
            if (printDebug)
            {
                _logger.Warning(String.Format(" ======clickOnHintButton_forReason====== "));
            }
            switch (_hintState_reasons)
            {
                #region case 0
                case 0:
                    if (_automation.Controller.IsMouseButtonPressed())
                    {
                        if (printDebug)
                        {
                            _logger.Warning(String.Format(" clickOnHintButton_forReason @@@@@@-----  Release the mouse button------ "));
                        }
                        _automation.Controller.ReleaseMouseButton();
                        _hintState_reasons = 1;
                        _startTime = _dateTime.Now;
                    }
                    else
                    {
                        if ((_dateTime.Now - _startTime).TotalMilliseconds > waitTimeBeforeAction)
                        {
                            _automation.Controller.ClickOnSprite(Test_hintButton);
                        }
                    }
                    break;
                #endregion
                #region case 1
                case 1:
                    if (printDebug)
                    {
                        _logger.Warning(String.Format(" clickOnHintButton_forReason @@@@@@----- Call dragReason -----Test mode:({0}) ", _automation.TestMode));
                    }
                    if (!_clickOnTheCheck)
                    {
                        // The drag is also held back until the wait after the hint release has
                        // passed; after that the gate stays open, because _startTime is not reset
                        // again until a release.
                        if ((_dateTime.Now - _startTime).TotalMilliseconds > waitTimeBeforeAction)
                        {
                            dragReason();
                        }
                    }
                    else
                    {
                        if (printDebug)
                        {
                            _logger.Warning(String.Format(" ----- Method clickOnHintButton_forReason - Call clickOnCheckButton ----- "));
                        }
                        clickOnCheckButton();
                    }
                    break;
                #endregion
            }
        }

        /// <summary>
        /// Picks a phrase (correct, or a random wrong one) and clicks inside it within the
        /// paragraph text. A later call finds the button held, releases it, and sets
        /// _clickOnTheCheck so the caller moves on to the ready button.
        /// </summary>
        private void clickOnKeyPhrase()
        {
            string choice = Test_paragraphText.TextObject.GetText();
            string answerPhrase = Test_data[_questionNumber].CorrectChoice;
            string _choiceToClickOn = "";
            int _choice = 0;

            string _myChoice = "";
            Point targetPoint;

            
            // In IncorrectChoices mode without a script, _dataDrivenAnswer is still true, so this
            // branch runs first and the branch below then overwrites the choice with a wrong one.
            if (_automation.TestMode == TestModes.DefaultDS || _dataDrivenAnswer)
            {
                _choiceToClickOn = answerPhrase;
                if (printDebug)
                {
                    _logger.Warning(String.Format(" ------ ==clickOnKeyPhrase== Number of sentence/phrase choices: ({0}) for test mode ({1})------ ", Test_data[_questionNumber].Choices.Count, _automation.TestMode));
                    _logger.Warning(String.Format(" ------ ==clickOnKeyPhrase==   Correct answer key phrase: ({0}) for test mode ({1})------ ", answerPhrase, _automation.TestMode));
                }
            }
            if (_automation.TestMode == TestModes.IncorrectChoices || _dataDrivenAnswer == false)
            {
                // Draws random choice indexes until one whose text differs from the correct phrase
                // turns up, and uses that.
                do
                {
                    _choice = _sentenceToUse.Next(0, Test_data[_questionNumber].Choices.Count);
                    if (answerPhrase.ToString() != Test_data[_questionNumber].Choices[_choice].ToString())
                    {
                        _choiceToClickOn = Test_data[_questionNumber].Choices[_choice].ToString();
                        break;
                    }
                } while (true);
            }
            if (printDebug)
            {
                _logger.Warning(String.Format(" ======clickOnKeyPhrase====== "));
                _logger.Warning(String.Format(" ------ ==clickOnKeyPhrase== Number of sentence/phrase choices: ({0}) for test mode ({1})------ ", Test_data[_questionNumber].Choices.Count, _automation.TestMode));
            }

            // The click lands on the second-to-last character of the phrase; for example, a
            // 10-character phrase gives offset 8, the ninth character.
            _letterOffset = _choiceToClickOn.Length - 2;

            _myChoice = _choiceToClickOn[_choiceToClickOn.Length - 2].ToString();

            // The phrase's start index in the paragraph plus the offset is converted to a position
            // inside the text object, then shifted by the paragraph's own location into screen
            // space.
            Point theStartLocation = Test_paragraphText.TextObject.ConvertPositionToLocation(Test_paragraphText.TextObject.GetText().IndexOf(_choiceToClickOn) + _letterOffset) + Test_paragraphText.Location;

            // The Y value is moved down 12 from the converted position, so the click falls inside
            // the line instead of on the position the conversion returns.
            targetPoint = new Point(theStartLocation.X, theStartLocation.Y + 12);


            // A held button means the previous call clicked the phrase, so this call releases it,
            // hands off to the ready button and restarts the timer.
            if (_automation.Controller.IsMouseButtonPressed())
            {
                if (printDebug)
                {
                    _logger.Warning(String.Format(" ------  == clickOnKeyPhrase == Release the mouse button------ "));
                }
                _automation.Controller.ReleaseMouseButton();

                _clickOnTheCheck = true;
                _startTime = _dateTime.Now;
            }
            else
            {

                if ((_dateTime.Now - _startTime).TotalMilliseconds > waitTimeBeforeAction)
                {
                    if (printDebug)
                    {
                        _logger.Warning(String.Format(" ------ ==clickOnKeyPhrase== Number of letters in the phrase: ({0}) ## Letter to click on = ({2}) ## _answerPhrase (++ {1} ++) ------ ", _letterOffset, _choiceToClickOn, _myChoice));
                    }
                    _automation.Controller.ClickOnPoint(targetPoint);

                }
            }
        }

        /// <summary>
        /// Drags a reason sprite onto the centre of the drop zone over several calls, with
        /// _walkToPointCounter as its step: 0 picks the index, 1 presses and walks the mouse, and 2
        /// matches no case, so the method does nothing further until interaction 3 resets it to 0.
        /// </summary>
        private void dragReason()
        {
            string reasonToUse = Test_data[_questionNumber].CorrectReason;

            // The target is the drop zone's centre; for example, X 100 and width 200 give 200,
            // with integer division on odd sizes.
            _endPoint = new Point(Test_reasonDropZone.X + Test_reasonDropZone.Width / 2, Test_reasonDropZone.Y + Test_reasonDropZone.Height / 2);
            if (printDebug)
            {
                _logger.Warning(" ======dragReason======");
                _logger.Warning(String.Format(" ------  ==dragReason== Number of reasons : ({0}) ------ ", Test_reasonTexts.Count.ToString()));
            }
            switch (_walkToPointCounter)
            {
                case 0:
                    if (printDebug)
                    {
                        _logger.Warning(" ------  ==dragReason== Case 0  ------");
                        _logger.Warning(String.Format(" ------  ==dragReason== Pick the answer ------ "));
                    }

                    if (_automation.TestMode == TestModes.DefaultDS || _dataDrivenAnswer)
                    {

                        // Scans every reason; the last one whose text equals the correct reason
                        // wins. If none match, _answerReason keeps its previous value.
                        for (int i = 0; i < Test_reasonTexts.Count; i++)
                        {
                            if (reasonToUse.ToString() == Test_reasonTexts[i].GetText().ToString())
                            {
                                _answerReason = i;
                            }
                        }
                    }

                    if (_automation.TestMode == TestModes.IncorrectChoices || _dataDrivenAnswer == false)
                    {
                        // Draws random indexes until it finds a reason that is neither the correct
                        // one nor the wrong one dragged last time, so two wrong attempts in a row
                        // use different reasons.
                        do
                        {
                            incorrectAnswerReason = _phraseToUse.Next(0, Test_reasonTexts.Count);

                            if (reasonToUse.ToString() != Test_reasonTexts[incorrectAnswerReason].GetText().ToString() && _storeThewrongAnswer_Reason != Test_reasonTexts[incorrectAnswerReason].GetText().ToString())
                            {
                                _answerReason = incorrectAnswerReason;
                                _storeThewrongAnswer_Reason = Test_reasonTexts[_answerReason].GetText().ToString();
                                if (printDebug)
                                {
                                    _logger.Warning(String.Format(" ------  Wrong answer index: ('{0}') ------ ", _answerReason));
                                }
                                break;
                            }
                        } while (true);
                    }
                    _walkToPointCounter = 1;
                    break;
                case 1:
                    if (printDebug)
                    {
                        _logger.Warning(" ------  ==dragReason== Case 1  ------");
                    }

                    // The first call in step 1 presses on the chosen reason; ClickOnSprite's
                    // return value becomes the start point of the walk.
                    if (_mousePressed == false && _mouseWalkDone == false)
                    {
                        _beginPoint = _automation.Controller.ClickOnSprite(Test_reasonTexts[_answerReason]);
                        if (printDebug)
                        {
                            _logger.Warning(String.Format(" ------  ==dragReason== Clicked on the reason ------ "));
                        }
                        _mousePressed = true;
                        _mouseWalkDone = false;
                    }
                    else if (_mousePressed == true && _mouseWalkDone == false)
                    {
                        // WalkToPoint is called with 40 on each call and moves _beginPoint through
                        // the ref argument; a true result is taken as arrival, after which the
                        // button is released over the drop zone and control passes to the ready
                        // button.
                        if (_automation.Controller.WalkToPoint(ref _beginPoint, _endPoint, 40))
                        {
                            _mouseWalkDone = false;
                            _mousePressed = false;
                            _automation.Controller.ReleaseMouseButton();
                            _clickOnTheCheck = true;

                            if (printDebug)
                            {
                                _logger.Warning(String.Format(" ------  ==dragReason== Released the mouse after walk-to-point is finished ------ "));
                            }
                            _walkToPointCounter = 2;
                        }
                    }
                    break;
            }            
        }
        #endregion
    }
}
