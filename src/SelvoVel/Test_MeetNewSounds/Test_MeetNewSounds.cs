/*
 * Drives the MeetNewSounds activity through an automated run, wrapping each base state the same
 * way: the base state runs first, then a step chosen by the interaction number it was entered
 * with. Instruction graphics and exploration answers are clicked through ClickPic, which presses
 * on one call and releases on the next. In Exploration the items are split into lists of correct
 * and wrong indices, and ClickAnswers picks from them, recording in correctAnswerExpected which
 * feedback state should follow. The Correct and Incorrect states fail the run when entered against
 * that expectation, and the reward state verifies the flow and posts the result over several
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Lanvania.Automation;
using SelvoVel.MeetNewSounds;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Framework;
using ValneRex.Static;
using ValneRex.Primitives;
using SelvoVel;
using ValneRex.UI;

namespace SelvoVel.Test_MeetNewSounds
{
    [AutomationModeAttribute(TestModes.Correct, true)]
    [AutomationActivityTest]
    [AutomationModeAttribute(TestModes.Incorrect, true)]
    class Test_MeetNewSounds : SelvoVel.MeetNewSounds.MeetNewSounds
    {
        protected readonly IAutomation _automation;
        private ILogger _logger;

        /// <summary>
        /// Indices into test_ExplorationItems, split by IsCorrect at Exploration interaction 200;
        /// they stay null until then.
        /// </summary>
        private List<int> _correctItems;
        private List<int> _inCorrectItems;
        private readonly IDateTime _dateTime;

        /// <summary>
        /// Cleared when a feedback state is entered against expectation, then passed through
        /// VerifyFlowAtEnd and posted at the reward state.
        /// </summary>
        private bool _passed = true;
        private bool _posted = false;
        /// <summary>
        /// Set at Intro from the test mode. When it is false, ClickAnswers submits every wrong item
        /// before any correct one.
        /// </summary>
        private bool answerCorrect = true;
        /// <summary>
        /// Which feedback state the last submitted answer should lead to. ClickAnswers sets it when
        /// a check press completes, and the Correct and Incorrect states compare it at interaction
        /// 0.
        /// </summary>
        private bool correctAnswerExpected = true;
        /// <summary>
        /// True between a completed press on an item and the completed press on the check button.
        /// </summary>
        private bool _pressedSelection = false;

        private int _currentInteraction = -1;
        /// <summary>
        /// Next instruction graphic to click.
        /// </summary>
        private int _currentItemIndex = 0;
        /// <summary>
        /// Positions in _correctItems and _inCorrectItems of the next answers to submit.
        /// </summary>
        private int _correctAnswerIndex = 0;
        private int _inCorrectAnswerIndex = 0;
        /// <summary>
        /// Time of the last completed step, used for the 750 ms waits.
        /// </summary>
        private DateTime _started = System.DateTime.Now;

        public Test_MeetNewSounds(ActivityDependencies dependencies, IAutomation auto, IDateTime dateTime) : base(dependencies)
        {
            _automation = auto;
            _logger = dependencies.Logger;
            _dateTime = dateTime;
            _started = _dateTime.Now;
            // Registers this instance before the flow keys are added. Each key is the state number
            // followed by ".0", and all start as false.
            _automation.SetupAutomation(this, true);


            // add these to the flow
            _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.Intro), false);
            _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.Instruction), false);
            _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.HearAgain), false);
            _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.SayItWithMe), false);
            _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.Exploration), false);
            _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.Correct), false);
            _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.RewardScreen), false);
            // The Incorrect feedback state is expected only in Incorrect mode, the one mode that
            // sets answerCorrect to false and so submits wrong items.
            if (_automation.TestMode == TestModes.Incorrect)
            {
                _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.Incorrect), false);
            }
            // set the number of correct answers required for a pass
            _automation.ScoringLimiter = AutomationScoring.AnswersHalf;
        }

        // Initial Instructions
        [State(ActivityState.Intro)]
        public new void State1_Introduction()
        {
            // LetsGo replaces the automation step when CheckToEndActivity reports that the run
            // should end.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    // Captured before the base call so the switch uses the interaction the state
                    // was entered with.
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        // Base errors are logged as activity errors here, so the step below still
                        // runs; the outer catch logs automation errors.
                        base.State1_Introduction();
                    }
                    catch (Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            if (UtilBar.IsShowing == true)
                            {
                                _logger.Info("**** DEBUG **** -- Disable the UtilBar!");
                                UtilBar.Disable();
                            }
                            // Other modes keep the default of true.
                            if (_automation.TestMode == TestModes.Correct)
                                answerCorrect = true;
                            else if (_automation.TestMode == TestModes.Incorrect)
                                answerCorrect = false;
                            break;
                    }

                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State(ActivityState.Instruction)]
        public new void State2_Instruction()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.State2_Instruction();
                    }
                    catch (Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;

                        case 204:
                            // Starts the 750 ms wait before the first instruction graphic is
                            // pressed.
                            _started = _dateTime.Now;
                            break;

                        case 205:
                            // ClickPic returns true only on the call that releases, so the index
                            // advances after a full press and release, and the next press waits
                            // 750 ms. Example with two graphics: press 0, release 0, wait, press
                            // 1, release 1, then nothing more.
                            if ((_dateTime.Now - _started).TotalMilliseconds > 750)
                            {
                                if (_currentItemIndex < test_InstructionGraphics.Count)
                                {
                                    if (ClickPic(test_InstructionGraphics[_currentItemIndex]))
                                    {
                                        _started = _dateTime.Now;
                                        _currentItemIndex += 1;
                                    }
                                }
                            }
                            break;
                    }

                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State(ActivityState.HearAgain)]
        public new void State3_HearAgain()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.State3_HearAgain();
                    }
                    catch (Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // Resets the instruction graphic index to the first graphic.
                            _currentItemIndex = 0;
                            break;
                    }

                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State(ActivityState.SayItWithMe)]
        public new void State4_SayItWithMe()
        {
            // Hands the base state to EmptyAutomationState; this class adds no steps here.
            _automation.EmptyAutomationState(base.State4_SayItWithMe, StateManager.State, StateManager.Interaction);
        }

        [State(ActivityState.Exploration)]
        public new void State5_Exploration()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.State5_Exploration();
                    }
                    catch (Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;

                        case 200:
                            // Example: items correct, wrong, wrong give _correctItems {0} and
                            // _inCorrectItems {1, 2}. Both lists are rebuilt here, so the counters
                            // below restart with them.
                            _correctItems = new List<int>();
                            _inCorrectItems = new List<int>();

                            for (int i = 0; i < test_ExplorationItems.Count; i++)
                            {
                                if (test_ExplorationItems[i].IsCorrect)
                                    _correctItems.Add(i);
                                else
                                    _inCorrectItems.Add(i);
                            }
                            _correctAnswerIndex = 0;
                            _inCorrectAnswerIndex = 0;
                            // Starts the 750 ms wait before the first answer is picked.
                            _started = _dateTime.Now;
                            break;

                        case 201:
                            ClickAnswers();
                            break;
                    }

                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State(ActivityState.Correct)]
        public new void State6_Correct()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.State6_Correct();
                    }
                    catch (Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // Entering this state after a wrong submission fails the run.
                            if (!correctAnswerExpected)
                            {
                                _logger.Error("**AUTOMATION TEST FAILED** - In CorrectAnswer State when Incorrect answer was given!");
                                _passed = false;
                            }
                            break;

                        case 4:
                            // While MoveOn is disabled, more answers are submitted; once it is
                            // enabled, the MoveOn handler is called directly.
                            if (!NavBar.IsButtonEnabled(NavBarButton.MoveOn))
                                ClickAnswers();
                            else
                                OnMoveOnButton();
                            break;
                    }
                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State(ActivityState.Incorrect)]
        public new void State7_Incorrect()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.State7_Incorrect();
                    }
                    catch (Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            
                            // Entering this state after a correct submission fails the run.
                            if (correctAnswerExpected)
                            {
                                _logger.Error("**AUTOMATION TEST FAILED** - In InCorrectAnswer State when correct answer was given!");
                                _passed = false;
                            }
                            break;

                        case 2:
                            // Wrong-answer feedback keeps submitting through ClickAnswers, which
                            // moves on to correct items once the wrong ones run out.
                            ClickAnswers();
                            break;
                    }

                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State(ActivityState.RewardScreen)]
        public new void State8_Reward()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.State8_Reward();
                    }
                    catch (Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;

                        case 3:
                            // Each call runs the step named by _automation.State and advances it.
                            // Step 0 folds the flow check into _passed, 1 logs, 2 posts and 3 sets
                            // _posted; only calls after that hand control back through
                            // AutomationLetsGo.
                            if (!_posted)
                            {
                                switch (_automation.State)
                                {
                                    case 0:
                                        _passed = _automation.VerifyFlowAtEnd(_passed);
                                        _automation.State += 1;
                                        break;

                                    case 1:
                                        _logger.Info("Final result: " + _passed + ", TestMode: " + _automation.TestMode.ToString() + ", Dataset: " + DataSet);
                                        _automation.State += 1;
                                        break;

                                    case 2:
                                        _automation.PostFinalResult(_passed);
                                        _automation.State += 1;
                                        break;

                                    case 3:
                                        _posted = true;
                                        break;
                                }
                            }
                            else
                            {
                                _automation.AutomationLetsGo(this);
                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// Submits one answer at a time as pick-then-check, doing one press or release per call.
        /// Wrong items are used while answerCorrect is false and some remain; otherwise correct
        /// items are used. A pick waits 750 ms after the last check, and the check follows without
        /// a wait. Example in Incorrect mode with wrong {1, 2} and correct {0}: item 1 and check,
        /// item 2 and check, then item 0 and check. When both lists are used up it does nothing,
        /// and it always returns true.
        /// </summary>
        bool ClickAnswers()
        {
            if (answerCorrect || _inCorrectAnswerIndex >= _inCorrectItems.Count)
            {
                if (_correctAnswerIndex < _correctItems.Count)
                {
                    if (!_pressedSelection)
                    {
                        if ((_dateTime.Now - _started).TotalMilliseconds > 750)
                        {
                            if (ClickPic(test_ExplorationItems[_correctItems[_correctAnswerIndex]].IGraphic))
                                _pressedSelection = true;
                        }
                    }
                    else
                    {
                        // The check press starts on the call after the item's release completes.
                        // When its own release completes, the answer is recorded and the 750 ms
                        // wait restarts.
                        if (ClickPic(test_Check))
                        {
                            correctAnswerExpected = true;
                            _correctAnswerIndex++;
                            _pressedSelection = false;
                            _started = _dateTime.Now;
                        }
                    }
                }
            }
            else
            {
                if (_inCorrectAnswerIndex < _inCorrectItems.Count)
                {
                    if (!_pressedSelection)
                    {
                        if ((_dateTime.Now - _started).TotalMilliseconds > 750)
                        {
                            if (ClickPic(test_ExplorationItems[_inCorrectItems[_inCorrectAnswerIndex]].IGraphic))
                                _pressedSelection = true;
                        }
                    }
                    else
                    {
                        if (ClickPic(test_Check))
                        {
                            // A wrong item's completed check marks the Incorrect feedback state as
                            // expected.
                            correctAnswerExpected = false;
                            _inCorrectAnswerIndex++;
                            _pressedSelection = false;
                            _started = _dateTime.Now;
                        }
                    }
                }
            }
            return true;
        }


        /// <summary>
        /// Press-or-release toggle. With no click in progress it presses IGraphic and returns
        /// false; otherwise it releases mouse button 0, whichever sprite was pressed, and returns
        /// true. Callers advance only on true, that is, after a full press and release.
        /// </summary>
        bool ClickPic(ValneRex.Sprites.ISprite IGraphic, bool centered = true)
        {
            if (!_automation.Controller.IsProcessingClick)
            {
                _automation.Controller.ClickOnSprite(IGraphic, centered);
                return false;
            }
            else
            {
                _automation.Controller.ReleaseMouseButton(0);
                return true;
            }
        }
    }
}
