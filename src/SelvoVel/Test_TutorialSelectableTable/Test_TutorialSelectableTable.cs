/*
 * Drives the table-selection tutorial activity automatically, so that a run either picks only
 * correct answers or deliberately goes through wrong answers first, and then reports whether the
 * screens seen matched that mode. Each state method hands control to the activity's own state
 * code, then acts according to the current interaction number: it checks the flow, scrolls,
 * selects answers, or presses the ready, pop-up and move-on buttons. Every click is split over two
 * calls: one call presses on a sprite, and the next call, while that click is still processing,
 * releases it and updates counters and flags. The state methods share these counters, flags and
 * answer-index lists, so the order of states and interactions decides which answer is clicked
 * next. The Outro state posts the final pass/fail result once.
 */
using System;
using System.Collections.Generic;

using SelvoVel.TutorialSelectableTable;
using Lanvania.Automation;
using ValneRex.Attributes;
using ValneRex.Factory;
using ValneRex.Framework;

namespace SelvoVel.Test_TutorialSelectableTable
{
    /// <summary>
    /// The class is registered for both the AllCorrect and AllIncorrect modes, and almost every
    /// branch below reads _automation.TestMode to choose between them.
    /// </summary>
    [AutomationActivityTest()]
    [AutomationMode(TestModes.AllCorrect, true)]
    [AutomationMode(TestModes.AllIncorrect, true)]
    public class Test_TutorialSelectableTable : TutorialSelectableTable.TutorialSelectableTable
    {
        #region Constructor
        /// <summary>
        /// Keeps the automation helper and the logger, hooks the automation to this activity, adds
        /// visual debugging aids only when _debug is set, and finally registers the expected flow
        /// of states.
        /// </summary>
        public Test_TutorialSelectableTable(ActivityDependencies dependencies,
            IAutomation auto,
            IVerticalScrollPaneFactory verticalScrollFactory,
            ISelectableTableFactory selectableTableFactory)
            : base(dependencies, verticalScrollFactory, selectableTableFactory)
        {
            _automation = auto;
            _logger = dependencies.Logger;
            // This runs before SetFlow, which reads _automation.TestMode when deciding whether the
            // Incorrect state belongs to the expected flow.
            _automation.SetupAutomation(this, true);
            if (_debug)
            {
                _automation.Controller.CreateGrid(this);
                _automation.Controller.CreateMouseIndicator(this);
            }
            SetFlow();
        }
        #endregion // Constructor


        #region Class Level Members
        private readonly IAutomation _automation;
        private readonly ILogger _logger;
        /// <summary>
        /// Holds a copy of StateManager.Interaction taken at the start of each state method; it is
        /// -1 until the first state that copies it runs.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// Guards the Outro state so the final result is posted only once; later passes through
        /// that interaction call AutomationLetsGo instead.
        /// </summary>
        private bool _posted = false;
        /// <summary>
        /// Starts true and is set to false by the Correct and Incorrect states when the answers
        /// seen do not fit the test mode.
        /// </summary>
        private bool _passed = true;
        private bool _debug = false;
        /// <summary>
        /// Becomes true after three releases of the scroll button, and gates answer selection in
        /// Color1 and Truck.
        /// </summary>
        private bool _scrollDownDone = false;
        /// <summary>
        /// Set when a pop-up button click is released; nothing here sets it back to false, so the
        /// ready-then-pop-up sequence in Truck interaction 3 runs only until the first pop-up
        /// release.
        /// </summary>
        private bool _clickedOnPopUpButton = false;
        /// <summary>
        /// Set when a ready-button click is released; the Truck and Incorrect states read it as a
        /// sign that the previous click sequence has finished, and then clear it.
        /// </summary>
        private bool _clickedOnReadyButton = false;
        /// <summary>
        /// Set when Color4 or Truck enters interaction 0, so that only the first Incorrect visit
        /// after them resets the counters for answering.
        /// </summary>
        private bool _firstTimeThroughIncorrectFromStateSix = false;
        private bool _firstTimeThroughIncorrectFromStateSeven = false;
        /// <summary>
        /// Once set in the Incorrect state, later selections there pick from a list holding only
        /// correct answers.
        /// </summary>
        private bool _forceCorrectChoice = false;
        /// <summary>
        /// Proves to the Correct state that an AllIncorrect run really went through the Incorrect
        /// state's ready handling before it reached Correct.
        /// </summary>
        private bool _passedThroughIncorrectMode = false;
        /// <summary>
        /// Set when _clickTimesFirstCorrect reaches 4, which lets the Incorrect state go on to
        /// select every remaining correct answer.
        /// </summary>
        private bool _finishAnsweringRemainingCorrect = false;

        /// <summary>
        /// Counts completed (released) answer selections; the caps compared against it (1, 2, 3,
        /// the number of correct answers) decide when to stop selecting and press ready.
        /// </summary>
        private int _selectAnswerTimesThrough = 0;
        /// <summary>
        /// Incremented each time Truck interaction 2 starts a new question; it is used only in log
        /// messages.
        /// </summary>
        private int _questionNumPractice = 0;
        /// <summary>
        /// Counts released scroll clicks; it is reset with _scrollDownDone at each new Truck
        /// question.
        /// </summary>
        private int _scrollDownClickCount = 0;
        /// <summary>
        /// In the Incorrect state this rises on every call, press or release alike, so two calls
        /// equal one completed correct selection, and 4 means the ready button after it has been
        /// pressed and released.
        /// </summary>
        private int _clickTimesFirstCorrect = 0;

        /// <summary>
        /// Indices into test_question.AllAnswers, split by whether test_question.CorrectAnswers
        /// contains them.
        /// </summary>
        private List<int> _correctAnswerIndex = new List<int>();
        private List<int> _inCorrectAnswerIndex = new List<int>();
        /// <summary>
        /// The queue of answer indices still to click: callers always pass element 0, and a
        /// released selection removes that value, so answers are clicked in list order.
        /// </summary>
        private List<int> _workingAnswerList = new List<int>();
        /// <summary>
        /// Answer indices that have been clicked at least once, split into correct and incorrect;
        /// the Contains checks in selectAnswer keep them free of duplicates.
        /// </summary>
        private List<int> _verifyCurrentlySelectedCorrects = new List<int>();
        private List<int> _verifyCurrentlySelectedIncorrects = new List<int>();
        #endregion // Class Level Members


        #region States
        #region Splash
        /// <summary>
        /// Splash and Intro do no automation work of their own; EmptyAutomationState is handed the
        /// activity's state method along with the current state and interaction.
        /// </summary>
        [State(1)]
        public void SplashState()
        {
            _automation.EmptyAutomationState(base.SplashState, base.StateManager.State, base.StateManager.Interaction);
        }
        #endregion Splash


        #region Intro
        [State(2)]
        public void IntroState()
        {
            _automation.EmptyAutomationState(base.IntroState, base.StateManager.State, base.StateManager.Interaction);
        }
        #endregion Intro

        #region Color1
        [State(3)]
        public void Color1State()
        {
            // Every state below follows the same pattern: if the automation says the activity
            // should end, it calls LetsGo; otherwise it runs the activity's code and then acts on
            // the interaction.
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    // Stores the interaction before the activity's state code runs, so the switch
                    // acts on the interaction this call was entered with.
                    _currentInteraction = StateManager.Interaction;

                    #region Controller Log wrapper
                    // Exceptions from the activity's own code are logged as activity errors and do
                    // not stop the automation steps that follow; errors in the automation steps
                    // fall to the outer catch.
                    try
                    {
                        base.Color1State();
                    }
                    catch (Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }
                    #endregion Controller Log wrapper


                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        // The answer lists are built here, before any selection in interaction 9
                        // reads them; in this state the lists are filled without being cleared
                        // first.
                        case 6:
                            setAnswersLists();
                            break;
                        // Calls to this interaction first finish three scroll-down clicks, then
                        // select one answer; each call does only one press or one release.
                        case 9:
                            if (!_scrollDownDone)
                                moveScrollBar("down");
                            else
                            {
                                // In AllIncorrect mode, Color1 to Color3 click the correct answers
                                // by their position (0, 1, 2), and the release removes each one
                                // from _workingAnswerList, so the incorrect answers stay at the
                                // front of the queue for Color4.
                                if (_selectAnswerTimesThrough < 1)
                                {
                                    if (_automation.TestMode == TestModes.AllCorrect)
                                        selectAnswer(_workingAnswerList[0]);
                                    else
                                        selectAnswer(_correctAnswerIndex[0]);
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



        #endregion Color1


        #region Color2
        /// <summary>
        /// Same as Color1, but it selects at interaction 4 and stops after the second completed
        /// selection overall.
        /// </summary>
        [State(4)]
        public void Color2State()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    #region Controller Log wrapper
                    try
                    {
                        base.Color2State();
                    }
                    catch (Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }
                    #endregion Controller Log wrapper


                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 4:
                            // Because the counter carries over from Color1, this cap of 2 allows
                            // exactly one more selection here.
                            if (_selectAnswerTimesThrough < 2)
                            {
                                if (_automation.TestMode == TestModes.AllCorrect)
                                    selectAnswer(_workingAnswerList[0]);
                                else
                                    selectAnswer(_correctAnswerIndex[1]);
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
        #endregion Color2

        #region Color3
        [State(5)]
        public void Color3State()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    #region Controller Log wrapper
                    try
                    {
                        base.Color3State();
                    }
                    catch (Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }
                    #endregion Controller Log wrapper


                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 4:
                            // The cap of 3 allows a third selection, which in AllIncorrect mode
                            // uses _correctAnswerIndex[2], so the question is expected to have at
                            // least three correct answers.
                            if (_selectAnswerTimesThrough < 3)
                            {
                                if (_automation.TestMode == TestModes.AllCorrect)
                                    selectAnswer(_workingAnswerList[0]);
                                else
                                    selectAnswer(_correctAnswerIndex[2]);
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
        #endregion Color3


        #region Color4
        /// <summary>
        /// Finishes the first question: in AllCorrect mode it selects the remaining correct
        /// answers, and in AllIncorrect mode it selects two queued answers, then presses ready.
        /// </summary>
        [State(6)]
        public void Color4State()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    #region Controller Log wrapper
                    try
                    {
                        base.Color4State();
                    }
                    catch (Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }
                    #endregion Controller Log wrapper


                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            _firstTimeThroughIncorrectFromStateSix = true;
                            // The AllIncorrect counter goes back to 0 so that the cap of 2 below
                            // counts only the answers picked in this state.
                            if (_automation.TestMode == TestModes.AllIncorrect)
                                _selectAnswerTimesThrough = 0;
                            break;
                        case 2:
                            if (_automation.TestMode == TestModes.AllCorrect)
                            {
                                // For example, with four correct answers and three already
                                // selected, one more selection brings the counter to 4, and the
                                // next calls press and release ready.
                                if (_selectAnswerTimesThrough < _correctAnswerIndex.Count)
                                    selectAnswer(_workingAnswerList[0]);
                                else
                                    clickReadyButton();
                            }
                            if (_automation.TestMode == TestModes.AllIncorrect)
                            {
                                if (_selectAnswerTimesThrough < 2)
                                    selectAnswer(_workingAnswerList[0]);
                                else
                                    clickReadyButton();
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
        #endregion Color4


        #region Truck
        /// <summary>
        /// Runs the practice question: it resets the per-question state, presses ready and then the
        /// pop-up button, scrolls down, selects answers according to the mode, and presses ready
        /// again.
        /// </summary>
        [State(7)]
        public void TruckState()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    #region Controller Log wrapper
                    try
                    {
                        base.TruckState();
                    }
                    catch (Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }
                    #endregion Controller Log wrapper


                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            _firstTimeThroughIncorrectFromStateSeven = true;
                            break;
                        // Starts a new practice question: clears every per-question flag, counter
                        // and list, then rebuilds the lists from the current test_question;
                        // _clickedOnPopUpButton is left as it is.
                        case 2:
                            _questionNumPractice++;
                            _clickedOnReadyButton = false;
                            _scrollDownDone = false;
                            _forceCorrectChoice = false;
                            _passedThroughIncorrectMode = false;
                            _scrollDownClickCount = 0;
                            _selectAnswerTimesThrough = 0;
                            _workingAnswerList.Clear();
                            _correctAnswerIndex.Clear();
                            _inCorrectAnswerIndex.Clear();
                            _verifyCurrentlySelectedCorrects.Clear();
                            _verifyCurrentlySelectedIncorrects.Clear();

                            setAnswersLists();
                            break;
                        // Until the pop-up click has been released, calls alternate between
                        // pressing and releasing ready, then pressing and releasing the pop-up
                        // button; after that they scroll and select.
                        case 3:
                            if (_clickedOnPopUpButton)
                            {
                                if (!_scrollDownDone)
                                    moveScrollBar("down");
                                else
                                {
                                    if (_automation.TestMode == TestModes.AllCorrect)
                                    {
                                        if (_selectAnswerTimesThrough < _correctAnswerIndex.Count)
                                            selectAnswer(_workingAnswerList[0]);
                                        else
                                            clickReadyButton();
                                    }
                                    if (_automation.TestMode == TestModes.AllIncorrect)
                                    {
                                        // The ready release that came before the pop-up leaves
                                        // _clickedOnReadyButton true, so the first selection call
                                        // here resets the counter and two new answers are picked
                                        // before ready is pressed.
                                        if (_clickedOnReadyButton)
                                        {
                                            _selectAnswerTimesThrough = 0;
                                            _clickedOnReadyButton = false;
                                        }
                                        if (_selectAnswerTimesThrough < 2)
                                            selectAnswer(_workingAnswerList[0]);
                                        else
                                            clickReadyButton();
                                    }
                                }
                            }
                            else
                            {
                                if (_clickedOnReadyButton)
                                    clickPopUpButton();
                                else
                                    clickReadyButton();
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
        #endregion Truck



        #region Correct
        /// <summary>
        /// Checks that an AllIncorrect run passed through the Incorrect state before it reached
        /// this screen, then presses move-on at interaction 3.
        /// </summary>
        [State(8)]
        public void CorrectState()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    #region Controller Log wrapper
                    try
                    {
                        base.CorrectState();
                    }
                    catch (Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }
                    #endregion Controller Log wrapper


                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // In AllIncorrect mode, arriving here without
                            // _passedThroughIncorrectMode means the run answered correctly without
                            // any wrong attempt, so the run is marked as failed.
                            if (_automation.TestMode == TestModes.AllIncorrect && !_passedThroughIncorrectMode)
                            {
                                _logger.Error(string.Format("TestMode is AllIncorrect and we selected all correct answers without choosing any incorrect answers. Dataset {0} -- Question {1}", DataSet, _questionNumPractice));
                                _passed = false;
                            }

                            if (_debug)
                                _logger.Info(string.Format("@@@@ DEBUG @@@@ In state 8.0 verifying from 6.3 tutorial"), false);
                            break;
                        case 3:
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
        #endregion Correct


        #region Incorrect
        /// <summary>
        /// Reached after a wrong submission: AllCorrect runs are marked failed, and then
        /// interaction 4 retries with correct answers until move-on is enabled.
        /// </summary>
        [State(9)]
        public void IncorrectState()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    #region Controller Log wrapper
                    try
                    {
                        base.IncorrectState();
                    }
                    catch (Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }
                    #endregion Controller Log wrapper


                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            if (_automation.TestMode == TestModes.AllCorrect)
                            {
                                _logger.Error(string.Format("TestMode is AllCorrect and we selected an incorrect answer. Dataset {0} -- Question {1}", DataSet, _questionNumPractice));
                                _passed = false;
                            }

                            // The reset happens only on the first Incorrect visit after Color4 or
                            // Truck entered interaction 0; later visits keep their counters so a
                            // retry sequence can continue.
                            if (_firstTimeThroughIncorrectFromStateSix || _firstTimeThroughIncorrectFromStateSeven)
                            {
                                _clickedOnReadyButton = false;
                                _finishAnsweringRemainingCorrect = false;
                                _selectAnswerTimesThrough = 0;
                                _clickTimesFirstCorrect = 0;
                                if (_firstTimeThroughIncorrectFromStateSix)
                                    _firstTimeThroughIncorrectFromStateSix = false;
                                if (_firstTimeThroughIncorrectFromStateSeven)
                                    _firstTimeThroughIncorrectFromStateSeven = false;
                            }
                            break;
                        case 4:
                            // Once the activity enables move-on, the retry is over and no more
                            // answers are clicked.
                            if (NavBar.IsButtonEnabled(ValneRex.Enum.NavBarButton.MoveOn))
                            {
                                OnMoveOnButton();
                            }
                            else
                            {
                                // A released ready click means the last attempt was submitted; the
                                // lists are rebuilt with only correct answers while fewer than two
                                // retry calls have happened, and force mode is switched on.
                                if (_clickedOnReadyButton)
                                {
                                    _passedThroughIncorrectMode = true;

                                    if (_clickTimesFirstCorrect < 2)
                                    {
                                        _selectAnswerTimesThrough = 0;
                                        _workingAnswerList.Clear();
                                        _correctAnswerIndex.Clear();
                                        _inCorrectAnswerIndex.Clear();

                                        // Same partition as setAnswersLists, but the working queue
                                        // gets only the correct indices, whatever the test mode.
                                        for (int i = 0; i < test_question.AllAnswers.Count; i++)
                                        {
                                            if (test_question.CorrectAnswers.Contains(i))
                                                _correctAnswerIndex.Add(i);
                                            else
                                                _inCorrectAnswerIndex.Add(i);
                                        }
                                        for (int i = 0; i < _correctAnswerIndex.Count; i++)
                                            _workingAnswerList.Add(_correctAnswerIndex[i]);
                                    }

                                    // Trace: two selectAnswer calls take the count from 0 to 2
                                    // (one correct answer clicked), two ready calls take it to 4,
                                    // and this ready handling then sets the finish flag.
                                    if (_clickTimesFirstCorrect == 4)
                                        _finishAnsweringRemainingCorrect = true;

                                    _forceCorrectChoice = true;
                                    _clickedOnReadyButton = false;
                                }
                                else
                                {
                                    if (_forceCorrectChoice)
                                    {
                                        if (_clickTimesFirstCorrect < 2)
                                        {
                                            // The count rises on both the press call and the
                                            // release call, so this branch clicks exactly one
                                            // correct answer.
                                            selectAnswer(_workingAnswerList[0]);
                                            _clickTimesFirstCorrect++;
                                        }
                                        else if (_finishAnsweringRemainingCorrect && _selectAnswerTimesThrough < test_question.CorrectAnswers.Count)
                                        {
                                            // _selectAnswerTimesThrough was reset to 0 when the
                                            // lists were rebuilt and counts the first correct
                                            // answer as well, so this goes on until every correct
                                            // answer has been selected once.
                                            selectAnswer(_workingAnswerList[0]);
                                        }
                                        else
                                        {
                                            clickReadyButton();
                                            _clickTimesFirstCorrect++;
                                        }
                                    }
                                    else
                                    {
                                        // This is the first wrong attempt: two answers are taken
                                        // from the front of the queue, which in AllIncorrect mode
                                        // starts with incorrect indices, and then ready is
                                        // pressed.
                                        if (_selectAnswerTimesThrough < 2)
                                            selectAnswer(_workingAnswerList[0]);
                                        else
                                        {
                                            clickReadyButton();
                                        }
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
        #endregion Incorrect

        #region Outro
        /// <summary>
        /// Checks the flow at interaction 0, then at interaction 3 posts the final result once and
        /// after that lets the activity go on.
        /// </summary>
        [State(10)]
        public void OutroState()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    #region Controller Log wrapper
                    try
                    {
                        base.OutroState();
                    }
                    catch (Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }
                    #endregion Controller Log wrapper

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);

                            if (_debug)
                                _logger.Info(string.Format("@@@@ DEBUG @@@@ In state 10 verifying before clicking LetsGo"), false);

                            break;
                        case 3:
                            if (_debug)
                                _logger.Warning(string.Format("@@@@ DEBUG @@@@ TURN OFF DEBUG"));

                            if (!_posted)
                            {
                                // VerifyFlowAtEnd is given the pass flag built up so far, and its
                                // result is both logged and posted.
                                _passed = _automation.VerifyFlowAtEnd(_passed);
                                _posted = true;
                                _logger.Info("Final result: " + _passed + " TestMode: " + _automation.TestMode + " Dataset: " + DataSet, false);
                                _automation.PostFinalResult(_passed);
                            }
                            else
                                _automation.AutomationLetsGo(this);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }
        #endregion Outro

        #region RewardScreen
        /// <summary>
        /// The reward screen only lets the activity go on once it reaches interaction 53.
        /// </summary>
        [State(-9999)]
        public void RewardScreenState()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    #region Controller Log wrapper
                    try
                    {
                        base.RewardScreenState();
                    }
                    catch (Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }
                    #endregion Controller Log wrapper


                    switch (_currentInteraction)
                    {
                        case 53:
                            _automation.AutomationLetsGo(this);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }
        #endregion RewardScreen
        #endregion States


        #region Helper Methods
        /// <summary>
        /// On a press call it presses the down or up button of the questions scroll pane; on the
        /// release call it counts the click, whichever direction it went, and marks scrolling done
        /// at the third release.
        /// </summary>
        public void moveScrollBar(string direction)
        {
            if (_automation.Controller.IsProcessingClick)
            {
                _automation.Controller.ReleaseMouseButton(0);
                _scrollDownClickCount++;
                if (_debug)
                    _logger.Info(string.Format("@@@@ DEBUG @@@@ moveScrollBar --> Number of times clicked down = {0}", _scrollDownClickCount.ToString()), false);
                if (_scrollDownClickCount == 3)
                    _scrollDownDone = true;
            }
            else
            {
                if (direction == "down")
                    _automation.Controller.ClickOnSprite(test_questionsScrollPane.DownButton, true, 0);
                else
                    _automation.Controller.ClickOnSprite(test_questionsScrollPane.UpButton, true, 0);
            }
        }
        /// <summary>
        /// Presses the ready button on one call and releases it on the next, setting
        /// _clickedOnReadyButton only on the release.
        /// </summary>
        public void clickReadyButton()
        {
            if (_automation.Controller.IsProcessingClick)
            {
                _automation.Controller.ReleaseMouseButton();
                _clickedOnReadyButton = true;
                if (_debug)
                    _logger.Info(string.Format("@@@@ DEBUG @@@@ clickReadyButton -- Release Mouse -- Ready Button for question ({0}) -- TestMode ({1})", _questionNumPractice, _automation.TestMode), false);
            }
            else
            {
                _automation.Controller.ClickOnSprite(test_readyButton, true, 0);
                if (_debug)
                    _logger.Info(string.Format("@@@@ DEBUG @@@@ clickReadyButton -- Click on Sprite -- Ready Button for question ({0}) -- TestMode ({1})", _questionNumPractice, _automation.TestMode), false);
            }
        }
        /// <summary>
        /// Works in two calls like clickReadyButton; the pop-up flag is set only when the release
        /// happens.
        /// </summary>
        public void clickPopUpButton()
        {
            if (_automation.Controller.IsProcessingClick)
            {
                _automation.Controller.ReleaseMouseButton();
                _clickedOnPopUpButton = true;
                if (_debug)
                    _logger.Info(string.Format("@@@@ DEBUG @@@@ clickPopUpButton -- Release Mouse -- Popup Button -- TestMode ({0})", _automation.TestMode), false);
            }
            else
            {
                _automation.Controller.ClickOnSprite(test_popUpButton, true, 0);
                if (_debug)
                    _logger.Info(string.Format("@@@@ DEBUG @@@@ clickPopUpButton -- Click on Sprite -- Popup Button -- TestMode ({0})", _automation.TestMode), false);
            }
        }
        /// <summary>
        /// Clicks the answer sprite at indexValue in two calls; the counter and the queue change
        /// only on the release call, while the index is recorded in the verification lists on both
        /// calls.
        /// </summary>
        public void selectAnswer(int indexValue)
        {
            // An index found in neither answer list is not recorded, but it is still clicked.
            if (_correctAnswerIndex.Contains(indexValue))
            {
                if (!_verifyCurrentlySelectedCorrects.Contains(indexValue))
                {
                    _verifyCurrentlySelectedCorrects.Add(indexValue);
                }
            }
            if (_inCorrectAnswerIndex.Contains(indexValue))
            {
                if (!_verifyCurrentlySelectedIncorrects.Contains(indexValue))
                {
                    _verifyCurrentlySelectedIncorrects.Add(indexValue);
                }
            }
            if (_automation.Controller.IsProcessingClick)
            {
                _automation.Controller.ReleaseMouseButton();
                // Removes the released value from the queue, so that the next call with
                // _workingAnswerList[0] moves on to the next answer; if the value is not in the
                // queue, the queue is left unchanged.
                _workingAnswerList.Remove(indexValue);
                _selectAnswerTimesThrough++;
                if (_debug)
                    _logger.Info(string.Format("@@@@ DEBUG @@@@ selectAnswer -- Release Mouse from answer sprite index value {0} -- TestMode ({1})", indexValue, _automation.TestMode), false);
            }
            else
            {
                _automation.Controller.ClickOnSprite(test_question.AllAnswers[indexValue], true, 0);
                if (_debug)
                    _logger.Info(string.Format("@@@@ DEBUG @@@@ selectAnswer -- Click on answer sprite index value {0} -- TestMode ({1})", indexValue, _automation.TestMode), false);
            }
        }
        /// <summary>
        /// Splits the answer indices into correct and incorrect, then fills the working queue for
        /// the current mode; it appends to the lists, so a fresh question needs them cleared first,
        /// as Truck interaction 2 does.
        /// </summary>
        public void setAnswersLists()
        {
            for (int i = 0; i < test_question.AllAnswers.Count; i++)
            {
                if (test_question.CorrectAnswers.Contains(i))
                    _correctAnswerIndex.Add(i);
                else
                    _inCorrectAnswerIndex.Add(i);
            }

            if (_automation.TestMode == TestModes.AllCorrect)
            {
                for (int i = 0; i < _correctAnswerIndex.Count; i++)
                    _workingAnswerList.Add(_correctAnswerIndex[i]);
            }
            // Example: four answers with CorrectAnswers {1, 3} give correct [1, 3] and incorrect
            // [0, 2], so AllCorrect queues [1, 3] and AllIncorrect queues [0, 2, 1, 3].
            if (_automation.TestMode == TestModes.AllIncorrect)
            {
                for (int i = 0; i < _inCorrectAnswerIndex.Count; i++)
                    _workingAnswerList.Add(_inCorrectAnswerIndex[i]);
                for (int i = 0; i < _correctAnswerIndex.Count; i++)
                    _workingAnswerList.Add(_correctAnswerIndex[i]);
            }


            if (_debug)
            {
                for (int i = 0; i < _correctAnswerIndex.Count; i++)
                    _logger.Info(string.Format("@@@@ DEBUG @@@@ _correctAnswerIndex list value = {0} --> Used in TestMode AllCorrect.", _correctAnswerIndex[i]), false);
                for (int i = 0; i < _inCorrectAnswerIndex.Count; i++)
                    _logger.Info(string.Format("@@@@ DEBUG @@@@ _inCorrectAnswerIndex list value = {0} --> Used in TestMode AllIncorrect.", _inCorrectAnswerIndex[i]), false);
                for (int i = 0; i < _workingAnswerList.Count; i++)
                    _logger.Info(string.Format("@@@@ DEBUG @@@@ _workingAnswerList list value = {0} --> This should match the list from the running TestMode. ({1})", _workingAnswerList[i], _automation.TestMode), false );
                _logger.Info(string.Format("@@@@ DEBUG @@@@ Number of Correct Answers = {0}", _correctAnswerIndex.Count), false);
                _logger.Info(string.Format("@@@@ DEBUG @@@@ Number of Incorrect Answers = {0}", _inCorrectAnswerIndex.Count), false);
                _logger.Info(string.Format("@@@@ DEBUG @@@@ _correctAnswerIndex list Break Point"), false);
            }
        }
        #endregion Helper Methods


        /// <summary>
        /// Registers each state the run is expected to visit, keyed as "state.0", which matches
        /// interaction 0, where each state method calls VerifyFlow.
        /// </summary>
        private void SetFlow()
        {
            _automation.Flow.Add(string.Format("{0}.0", 1), false); // Splash
            _automation.Flow.Add(string.Format("{0}.0", 2), false); // intro
            _automation.Flow.Add(string.Format("{0}.0", 3), false); // color1
            _automation.Flow.Add(string.Format("{0}.0", 4), false); // color2
            _automation.Flow.Add(string.Format("{0}.0", 5), false); // color3
            _automation.Flow.Add(string.Format("{0}.0", 6), false); // color4
            _automation.Flow.Add(string.Format("{0}.0", 7), false); // truck
            _automation.Flow.Add(string.Format("{0}.0", 8), false); // true
            _automation.Flow.Add(string.Format("{0}.0", 10), false); // outro
            // The Incorrect state (9) is expected only in AllIncorrect runs, since in AllCorrect
            // mode reaching it marks the run as failed.
            if (_automation.TestMode == TestModes.AllIncorrect)
                _automation.Flow.Add(string.Format("{0}.0", 9), false); // false

        }
    }
}
