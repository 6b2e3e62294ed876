/*
 * Drives the ReadingAce activity with scripted mouse input so that a run answers its questions all
 * correctly, all incorrectly or as a data script says, and then posts one pass or fail result.
 * Every state handler first runs the base state and logs that state's exceptions as activity
 * errors, then acts on StateManager.Interaction: interaction 0 checks the flow, and later
 * interactions answer, retry or move on. Answering is a step machine in AnswerQuestions driven by
 * _switchQuestions. Each helper makes one press or one release per call, alternating on
 * IsProcessingClick, and sets flags that the machine polls. Failures collect in _passed until
 * OutroState posts it.
 */
using System;
using System.Collections.Generic;
using SelvoVel.ReadingAce;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using QuaviTix;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.Sprites;

namespace SelvoVel.Test_ReadingAce
{
    /// <summary>
    /// The attributes declare AllCorrect and AllIncorrect as modes for this test. The code also has
    /// branches for TestModes.DataDriven, which are taken whenever _automation.TestMode reports
    /// that mode.
    /// </summary>
    [AutomationActivityTest]
    [AutomationMode(TestModes.AllCorrect, true)]
    [AutomationMode(TestModes.AllIncorrect, true)]
    public class Test_ReadingAce : ReadingAce.ReadingAce
    {
        /// <summary>
        /// Supplies the test mode, the Flow dictionary, the optional script, the data-driven
        /// answers and the Controller that performs every click, drag and mouse release in this
        /// class.
        /// </summary>
        private readonly IAutomation _automation;
        /// <summary>
        /// Read only in SelectableText, through IsGUIMode.
        /// </summary>
        private readonly IAutomationDetector _automationDetector;

        private readonly ILogger _logger;

        /// <summary>
        /// Copy of StateManager.Interaction taken at the start of each state handler. It stays -1
        /// until the first handler runs, and every handler's switch branches on it.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// Group number that AnswerQuestions last saw. Because it starts at 0, the first group seen
        /// differs from it. At each change of group the question index goes back to 0 and
        /// _passedThroughIncorrectFirst is cleared.
        /// </summary>
        private int _currentQuestionGroup;
        /// <summary>
        /// Position in ResponseAnswers that holds the item wanted in the current slot. Ordering
        /// step 0 finds it, and it is the drag start when the answer should be correct.
        /// </summary>
        private int _dragToOrderCorrectAnswerCurrentIndexLocation;
        /// <summary>
        /// Last position in ResponseAnswers whose item is not the wanted one, found in the same
        /// loop. It is the drag start when an Ordering question is answered wrongly. Both positions
        /// go back to 0 after each drag.
        /// </summary>
        private int _dragToOrderIncorrectAnswerCurrentIndexLocation;
        /// <summary>
        /// Key for the data-driven answer lookup, built in step 1 as "g" + group + "q" + question.
        /// For example, group 2 and question 0 give "g2q0".
        /// </summary>
        private string _dataDrivenCurrentQuestion;
        /// <summary>
        /// Time at which the current question or the last drag began. An Ordering drag waits until
        /// waitTimeBeforeAction milliseconds have passed since this time.
        /// </summary>
        private DateTime _startTime;

        private readonly IDateTime _dateTime;

        /// <summary>
        /// Guards the final post. The first Outro interaction 3 verifies and posts the result, and
        /// later calls only call AutomationLetsGo.
        /// </summary>
        private bool _posted = false;
        /// <summary>
        /// Overall result. It starts true and the Correct, Incorrect and TooManyIncorrect checks
        /// set it to false when an answer contradicts the test mode. No check in this class sets it
        /// back to true; at the end it goes through VerifyFlowAtEnd, and that method's return value
        /// is posted.
        /// </summary>
        private bool _passed = true;
        /// <summary>
        /// When true, the constructor adds a grid and a mouse indicator and the methods write
        /// detailed debug logs. It changes no answering decision.
        /// </summary>
        private bool _debug = false;
        /// <summary>
        /// Set when the question's FinishedMark shows or when the planned number of picks has been
        /// made. Step 4 then moves on to the next question.
        /// </summary>
        private bool _currentQuestionDone = false;
        /// <summary>
        /// Set only after the ready button's mouse release, so one ready click takes two calls.
        /// </summary>
        private bool _clickedOnReadyButton = false;
        /// <summary>
        /// Shared done flag of the scroll helpers. moveScrollBarWithinSpriteYLocation and
        /// moveScrollBarTopOfQuestion set it once their target is in view. Each completed selection
        /// clears it, so the position of the next choice is checked again.
        /// </summary>
        private bool _scrollToQuestionDone = false;
        /// <summary>
        /// Done flag of moveScrollBarBottomOfQuestion. Ordering step 2 reads it and Ordering step 1
        /// clears it.
        /// </summary>
        private bool _scrollToBottomOfQuestionDone = false;
        /// <summary>
        /// Set after the pop-up button is released and not cleared anywhere in this class. The
        /// ready-then-pop-up opening of group 1 therefore runs once for each instance.
        /// </summary>
        private bool _clickedOnPopUpButton = false;
        /// <summary>
        /// Press and walk phases of Ordering step 3. When both flags are false, the mouse is
        /// pressed at the start point; when the first is true and the second false, the walk toward
        /// the end point continues.
        /// </summary>
        private bool _mousePressedWalkToPoint = false;
        private bool _mouseWalkDone = false;
        /// <summary>
        /// Set at Incorrect interaction 0 and cleared by a new Question or TooManyIncorrect round.
        /// While it is set, step 1 drops the choices tried on the first attempt from the front of
        /// the working list.
        /// </summary>
        private bool _secondIncorrectAttempt = false;
        /// <summary>
        /// Set after the hint button is released. Step 3 then clears it and moves on to selection.
        /// </summary>
        private bool _clickedOnHintButton = false;
        /// <summary>
        /// True only on the TooManyIncorrect path, where the lesson must be finished with correct
        /// answers even in AllIncorrect or DataDriven mode. It is cleared on every new Question
        /// state.
        /// </summary>
        private bool _forcedToAnswerCorrects = false;
        /// <summary>
        /// Set when TooManyIncorrect is reached and cleared when the group changes. While it is
        /// set, CorrectState skips the AllIncorrect failure check, because the correct answers that
        /// follow were forced.
        /// </summary>
        private bool _passedThroughIncorrectFirst = false;

        private int _currentQuestionRunningTotal = 0;
        private int _numberOfCurrentGroup = 0;
        /// <summary>
        /// Index into test_questions of the question being answered. Step 4 advances it, and once
        /// it equals the question count step 0 sends the machine to the ready button.
        /// </summary>
        private int _questionNumberToAnswer = 0;
        /// <summary>
        /// Step of AnswerQuestions: 0 resets or routes, 1 builds the answer lists, 2 scrolls to the
        /// question, 3 clicks the hint, 4 selects answers and 5 clicks ready.
        /// </summary>
        private int _switchQuestions = 0;
        /// <summary>
        /// Number of completed selections for the current question. For Ordering it is the slot
        /// currently being placed.
        /// </summary>
        private int _selectAnswerTimesThrough = 0;
        /// <summary>
        /// Step of the Ordering drag machine. 0 finds the item, 2 scrolls to the bottom, 1 then
        /// computes the points, 3 presses, walks and releases.
        /// </summary>
        private int _switchDragToOrder = 0;
        /// <summary>
        /// Count of slots i where ResponseAnswers[i] equals i. It checks a finished Ordering
        /// question and goes back to 0 whenever another drag step runs.
        /// </summary>
        private int _dragToOrderNumberCorrect = 0;
        /// <summary>
        /// How many choices step 4 selects for the current question. Every step 4 call works it out
        /// again from the mode and the answer lists.
        /// </summary>
        private int _numberOfTimesToPickChoice = 0;

        /// <summary>
        /// Screen Y of the choice about to be selected. The scroll helper compares it with the band
        /// visible in the pane.
        /// </summary>
        private double _currentSelectedSpriteYLocation = 0.0;

        private List<Enum> _questionType = new List<Enum>();
        /// <summary>
        /// Indices into AllAnswers that appear in CorrectAnswers, filled by setAnswersLists in
        /// ascending order.
        /// </summary>
        private List<int> _correctAnswerIndex = new List<int>();
        /// <summary>
        /// Indices into AllAnswers that do not appear in CorrectAnswers, also in ascending order.
        /// </summary>
        private List<int> _inCorrectAnswerIndex = new List<int>();
        /// <summary>
        /// Queue of choices to select. Each completed selection removes its head, so every pick
        /// reads index 0.
        /// </summary>
        private List<int> _workingAnswerList = new List<int>();
        private List<int> _tempOrderingList = new List<int>();
        /// <summary>
        /// One entry per question: true when the question has exactly two choices and at least one
        /// correct answer.
        /// </summary>
        private List<bool> _numberOfChoicesWillForceCorrect = new List<bool>();

        /// <summary>
        /// Top-left corner of the word's ScreenRect, which SelectableText clicks.
        /// </summary>
        private Point _wordToClickLocation = new Point();
        /// <summary>
        /// Drag start for Ordering. WalkToPoint takes it by ref, and the drag ends when that call
        /// returns true.
        /// </summary>
        private Point _beginPoint = new Point();
        private Point _endPoint = new Point();

        /// <summary>
        /// Holds the question type name from step 1. Step 4 compares it with type strings, and the
        /// exception logs show it.
        /// </summary>
        private string _typeOfQuestion = "Not Assigned Yet";

        private DateTime _started = DateTime.Now;

        /// <summary>
        /// Milliseconds an Ordering question waits after _startTime before each drag step runs.
        /// </summary>
        private int waitTimeBeforeAction = 2500;

        /// <summary>
        /// Script taken from the automation in Splash interaction 0 when the run is not a sequence
        /// test.
        /// </summary>
        private Dictionary<string, object> listScriptString = null;


        /// <summary>
        /// Stores the injected services, registers this activity with the automation and seeds the
        /// expected flow for the test mode. The five factories go straight to the base constructor.
        /// </summary>
        public Test_ReadingAce(ActivityDependencies dependencies, IAutomation auto, IAutomationDetector automationDetector, IDateTime dateTime
            , IVerticalScrollPaneFactory f1
            , IMultipleCorrectFactory f2
            , ISelectableTextFactory f3
            , IDragToOrderFactory f4
            , ISelectableTableFactory f5)
            : base(dependencies, f1, f2, f3, f4, f5)
        {
            _automation = auto;
            _logger = dependencies.Logger;
            // SetupAutomation receives this instance before any state handler can run.
            _automation.SetupAutomation(this, true);
            _automationDetector = automationDetector;
            _dateTime = dateTime;
            // Replaces the initializer's DateTime.Now with the injected clock's time.
            _started = _dateTime.Now;

            if (_debug)
            {
                _automation.Controller.CreateGrid(this);
                _automation.Controller.CreateMouseIndicator(this);
            }

            // SetFlow runs last, so the Flow keys for the mode exist before the first handler
            // calls VerifyFlow.
            SetFlow();
        }


        /// <summary>
        /// Every state handler follows the same frame. It ends the activity when CheckToEndActivity
        /// asks; otherwise it runs the base state and then acts on the interaction number.
        /// </summary>
        [State(SPLASH_STATE)]
        public void SplashState()
        {
            // When the automation asks to end, the activity moves on through LetsGo, and neither
            // the base state nor the test step runs.
            if (_automation.CheckToEndActivity())
            {
                this.LetsGo();
            }
            else
            {
                // The local only carries the caught exception to the log calls; nothing rethrows
                // it.
                Exception exception = null;
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    // The inner catch keeps a failure in the activity's own state code apart from
                    // a failure in the test code. The first is logged as an activity error and the
                    // test step still runs.
                    try
                    {
                        base.SplashState();
                    }
                    catch (Exception currentException)
                    {
                        exception = currentException;
                        _automation.LogActivityError(exception, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);

                            // Keeps the script only when one exists and the TestType flags lack
                            // the Sequence bit. The bitwise AND isolates that bit, so other flags
                            // set with it make no difference.
                            if ((_automation.Script != null) && ((_automation.TestType & TestTypes.Sequence) != TestTypes.Sequence))
                            {
                                _logger.Info("@@@@ DEBUG @@@@ - Automation.Automation.Script NOT NULL");
                                listScriptString = _automation.Script;
                            }
                            else
                            {
                                _logger.Info("@@@@ DEBUG @@@@ - Automation.Automation.Script IS NULL");
                            }
                            break;
                    }
                }
                catch (Exception e)
                {
                    // Exceptions thrown by the test step itself, including those from VerifyFlow,
                    // end up here and are logged as automation errors.
                    exception = e;
                    _automation.LogAutomationError(exception, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State(INTRO_STATE)]
        public void IntroState()
        {
            // The intro has no test step. EmptyAutomationState receives the base handler along
            // with the state and interaction.
            _automation.EmptyAutomationState(base.IntroState, StateManager.State, StateManager.Interaction);
        }

        [State(QUESTION_STATE)]
        public void QuestionState()
        {
            if (_automation.CheckToEndActivity())
            {
                this.LetsGo();
            }
            else
            {
                Exception exception = null;
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.QuestionState();
                    }
                    catch (Exception currentException)
                    {
                        exception = currentException;
                        _automation.LogActivityError(exception, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        // Interaction 0 opens a question round, and interaction 4 is where the
                        // screen gets answered.
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // A fresh question round always starts in normal mode, with no
                            // rejected choice to skip; only TooManyIncorrect turns forced-correct
                            // answering back on.
                            _forcedToAnswerCorrects = false;
                            _secondIncorrectAttempt = false;

                            break;

                        // AnswerQuestions advances one step per call, so answering one screen
                        // takes many calls of this interaction.
                        case 4:
                            AnswerQuestions();
                            break;
                    }
                }
                catch (Exception e)
                {
                    exception = e;
                    // With debug on, the answering state is logged before the error, so the
                    // failing group, question and mode can be found.
                    if (_debug)
                    {
                        _logger.Debug(string.Format("@@@@ EXCEPTION @@@@ Question Group {0}", test_currentGroupNumber));
                        _logger.Debug(string.Format("@@@@ EXCEPTION @@@@ Question Number {0}", _questionNumberToAnswer));
                        _logger.Debug(string.Format("@@@@ EXCEPTION @@@@ Question Type {0}", _typeOfQuestion));
                        _logger.Debug(string.Format("@@@@ EXCEPTION @@@@ _selectAnswerTimesThrough {0}", _selectAnswerTimesThrough));
                        _logger.Debug(string.Format("@@@@ EXCEPTION @@@@ _secondIncorrectAttempt statementhere {0}", _secondIncorrectAttempt));
                        _logger.Debug(string.Format("@@@@ EXCEPTION @@@@ _forcedToAnswerCorrects {0}", _forcedToAnswerCorrects));
                        _logger.Debug(string.Format("@@@@ EXCEPTION @@@@ TestMode {0}", _automation.TestMode));
                        _logger.Debug(string.Format("@@@@ EXCEPTION @@@@ Dataset {0}", DataSet));
                    }
                    
                    _automation.LogAutomationError(exception, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State(CORRECT_STATE)]
        public void CorrectState()
        {
            if (_automation.CheckToEndActivity())
            {
                this.LetsGo();
            }
            else
            {
                Exception exception = null;
                try
                {
                    _currentInteraction = StateManager.Interaction;                    
                    try
                    {
                        base.CorrectState();
                    }
                    catch (Exception currentException)
                    {
                        exception = currentException;
                        _automation.LogActivityError(exception, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);

                            // In AllIncorrect the Correct state counts as a failure with two
                            // exceptions. One is when every question has two choices and at least
                            // one correct answer, because then the choices left for the retry are
                            // correct ones. The other is when TooManyIncorrect already forced
                            // correct answers in this group. For example, questions with 2, 2 and
                            // 4 choices give [true, true, false], which contains false, so the run
                            // fails.
                            if (_automation.TestMode == TestModes.AllIncorrect && _passedThroughIncorrectFirst == false)
                            {
                                // Built again from the current questions each time, so questions
                                // from earlier groups leave no entries behind.
                                _numberOfChoicesWillForceCorrect.Clear();
                                for (int i = 0; i < test_questions.Count; i++)
                                {
                                    if (_debug)
                                    {
                                        _logger.Debug(string.Format("@@@@ DEBUG @@@@ Question {0} Type is {1}", i, test_questions[i].GetQuestionType().ToString()));
                                        _logger.Debug(string.Format("@@@@ DEBUG @@@@ Number of choices for question {0} -- Type {1} -- is {2}", i, test_questions[i].GetQuestionType().ToString(), test_questions[i].AllAnswers.Count));
                                        _logger.Debug(string.Format("@@@@ DEBUG @@@@ Number of correct answers for question {0} -- Type {1} -- is {2}", i, test_questions[i].GetQuestionType().ToString(), test_questions[i].CorrectAnswers.Count));
                                    }
                                    if (test_questions[i].AllAnswers.Count == 2 && test_questions[i].CorrectAnswers.Count >= 1)
                                    {
                                        _numberOfChoicesWillForceCorrect.Add(true);
                                    }
                                    else
                                    {
                                        _numberOfChoicesWillForceCorrect.Add(false);
                                    }
                                }

                                if (_numberOfChoicesWillForceCorrect.Contains(false))
                                {
                                    _logger.Error(string.Format("@@@@ DEBUG @@@@ CORRECT_STATE -- FAILED -- TestMode: {0} -- A Correct answer was picked in group {1} -- quesiton {2}", _automation.TestMode, _numberOfCurrentGroup, _questionNumberToAnswer));
                                    _passed = false;
                                }
                                else
                                {
                                    if (_debug)
                                    {
                                        _logger.Debug(string.Format("@@@@ DEBUG @@@@ CORRECT_STATE -- We should be here _numberOfChoicesWillForceCorrect"));
                                    }
                                }
                            }

                            break;

                        // Interaction 3 moves on by pressing the move-on button.
                        case 3:
                            OnMoveOnButton();
                            break;
                    }
                }
                catch (Exception e)
                {
                    exception = e;
                    if (_debug)
                    {
                        _logger.Debug(string.Format("@@@@ EXCEPTION @@@@ Question Group {0}", test_currentGroupNumber));
                        _logger.Debug(string.Format("@@@@ EXCEPTION @@@@ Question Number {0}", _questionNumberToAnswer));
                        _logger.Debug(string.Format("@@@@ EXCEPTION @@@@ Question Type {0}", _typeOfQuestion));
                        _logger.Debug(string.Format("@@@@ EXCEPTION @@@@ _selectAnswerTimesThrough {0}", _selectAnswerTimesThrough));
                        _logger.Debug(string.Format("@@@@ EXCEPTION @@@@ _secondIncorrectAttempt statementhere {0}", _secondIncorrectAttempt));
                        _logger.Debug(string.Format("@@@@ EXCEPTION @@@@ _forcedToAnswerCorrects {0}", _forcedToAnswerCorrects));
                        _logger.Debug(string.Format("@@@@ EXCEPTION @@@@ TestMode {0}", _automation.TestMode));
                        _logger.Debug(string.Format("@@@@ EXCEPTION @@@@ Dataset {0}", DataSet));
                    }

                    _automation.LogAutomationError(exception, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State(INCORRECT_STATE)]
        public void IncorrectState()
        {
            if (_automation.CheckToEndActivity())
            {
                this.LetsGo();
            }
            else
            {
                Exception exception = null;
                try
                {
                    _currentInteraction = StateManager.Interaction;                    
                    try
                    {
                        base.IncorrectState();
                    }
                    catch (Exception currentException)
                    {
                        exception = currentException;
                        _automation.LogActivityError(exception, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);

                            // In AllCorrect any visit to Incorrect means a wrong choice was made,
                            // so the run fails.
                            if (_automation.TestMode == TestModes.AllCorrect)
                            {
                                _logger.Error(string.Format("@@@@ DEBUG @@@@ TOO_MANY_INCORRECT_STATE -- FAILED -- TestMode: {0} -- An incorrect answer was picked in group {1} -- quesiton {2}", _automation.TestMode, _numberOfCurrentGroup, _questionNumberToAnswer));
                                _passed = false;
                            }
                            // Resets the answer machine to step 0 at question 0, so the whole
                            // screen is answered again. _secondIncorrectAttempt tells step 1 to
                            // skip the choices tried first.
                            _switchQuestions = 0;
                            _selectAnswerTimesThrough = 0;
                            _questionNumberToAnswer = 0;
                            _currentQuestionDone = false;
                            _clickedOnReadyButton = false;
                            _secondIncorrectAttempt = true;

                            break;

                        case 5:
                            // With the move-on button disabled the lesson expects another try on the
                            // same screen. Otherwise it is moved on with the move-on button.
                            if (!NavBar.IsButtonEnabled(NavBarButton.MoveOn))
                            {
                                AnswerQuestions();
                            }
                            else
                            {
                                OnMoveOnButton();
                            }
                            break;
                    }
                }
                catch (Exception e)
                {
                    exception = e;
                    if (_debug)
                    {
                        _logger.Debug(string.Format("@@@@ EXCEPTION @@@@ Question Group {0}", test_currentGroupNumber));
                        _logger.Debug(string.Format("@@@@ EXCEPTION @@@@ Question Number {0}", _questionNumberToAnswer));
                        _logger.Debug(string.Format("@@@@ EXCEPTION @@@@ Question Type {0}", _typeOfQuestion));
                        _logger.Debug(string.Format("@@@@ EXCEPTION @@@@ _selectAnswerTimesThrough {0}", _selectAnswerTimesThrough));
                        _logger.Debug(string.Format("@@@@ EXCEPTION @@@@ _secondIncorrectAttempt statementhere {0}", _secondIncorrectAttempt));
                        _logger.Debug(string.Format("@@@@ EXCEPTION @@@@ _forcedToAnswerCorrects {0}", _forcedToAnswerCorrects));
                        _logger.Debug(string.Format("@@@@ EXCEPTION @@@@ TestMode {0}", _automation.TestMode));
                        _logger.Debug(string.Format("@@@@ EXCEPTION @@@@ Dataset {0}", DataSet));
                    }
                    
                    _automation.LogAutomationError(exception, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State(TOO_MANY_INCORRECT_STATE)]
        public void TooManyIncorrectState()
        {
            if (_automation.CheckToEndActivity())
            {
                this.LetsGo();
            }
            else
            {
                Exception exception = null;
                try
                {
                    _currentInteraction = StateManager.Interaction;                    
                    try
                    {
                        base.TooManyIncorrectState();
                    }
                    catch (Exception currentException)
                    {
                        exception = currentException;
                        _automation.LogActivityError(exception, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {

                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);

                            // Marks the group so that the Correct state reached after the forced
                            // answers does not count as an AllIncorrect failure.
                            _passedThroughIncorrectFirst = true;

                            // An AllCorrect run should not reach this state, so reaching it fails
                            // the run.
                            if (_automation.TestMode == TestModes.AllCorrect)
                            {
                                _logger.Error(string.Format("@@@@ DEBUG @@@@ TOO_MANY_INCORRECT_STATE -- FAILED -- TestMode: {0} -- An incorrect answer was picked in group {1} -- quesiton {2}", _automation.TestMode, _numberOfCurrentGroup, _questionNumberToAnswer));
                                _passed = false;
                            }
                            // Clears the retry flag, because forced answers use a list of correct
                            // choices only, and restarts the answer machine at question 0.
                            _secondIncorrectAttempt = false;
                            _switchQuestions = 0;
                            _selectAnswerTimesThrough = 0;
                            _questionNumberToAnswer = 0;
                            _currentQuestionDone = false;
                            _clickedOnReadyButton = false;

                            break;

                        case 4:
                            // Interaction 4 of TooManyIncorrect requires the lesson to be finished
                            // correctly. The flag switches setAnswersLists and case 4 to correct
                            // answers even in AllIncorrect or DataDriven mode.
                            _forcedToAnswerCorrects = true;
                            AnswerQuestions();
                            break;
                    }
                }
                catch (Exception e)
                {
                    exception = e;
                    if (_debug)
                    {
                        _logger.Debug(string.Format("@@@@ EXCEPTION @@@@ Question Group {0}", test_currentGroupNumber));
                        _logger.Debug(string.Format("@@@@ EXCEPTION @@@@ Question Number {0}", _questionNumberToAnswer));
                        _logger.Debug(string.Format("@@@@ EXCEPTION @@@@ Question Type {0}", _typeOfQuestion));
                        _logger.Debug(string.Format("@@@@ EXCEPTION @@@@ _selectAnswerTimesThrough {0}", _selectAnswerTimesThrough));
                        _logger.Debug(string.Format("@@@@ EXCEPTION @@@@ _secondIncorrectAttempt statementhere {0}", _secondIncorrectAttempt));
                        _logger.Debug(string.Format("@@@@ EXCEPTION @@@@ _forcedToAnswerCorrects {0}", _forcedToAnswerCorrects));
                        _logger.Debug(string.Format("@@@@ EXCEPTION @@@@ TestMode {0}", _automation.TestMode));
                        _logger.Debug(string.Format("@@@@ EXCEPTION @@@@ Dataset {0}", DataSet));
                    }
                    _automation.LogAutomationError(exception, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State(OUTRO_STATE)]
        public void OutroState()
        {
            if (_automation.CheckToEndActivity())
            {
                this.LetsGo();
            }
            else
            {
                Exception exception = null;
                try
                {
                    _currentInteraction = StateManager.Interaction;                    
                    try
                    {
                        base.OutroState();
                    }
                    catch (Exception currentException)
                    {
                        exception = currentException;
                        _automation.LogActivityError(exception, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;

                        case 3:
                            if (_debug)
                            {
                                _logger.Warning("@@@@ DEBUG @@@@ TURN OFF DEBUG");
                            }

                            // The first call verifies the flow, logs and posts the result. Every
                            // later call of interaction 3 moves on through AutomationLetsGo
                            // instead, so the result is posted only once.
                            if (!_posted)
                            {
                                // VerifyFlowAtEnd receives the collected result, and its return
                                // value becomes the result that is logged and posted.
                                _passed = _automation.VerifyFlowAtEnd(_passed);

                                _logger.Info("Final result: " + _passed + " TestMode: " + _automation.TestMode + " Dataset: " + this.DataSet);
                                _logger.Info("Total number of questions: " + _currentQuestionRunningTotal);
                                _posted = true;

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
                    exception = e;
                    _automation.LogAutomationError(exception, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State(-9999)]
        public void RewardScreenState()
        {
            if (_automation.CheckToEndActivity())
            {
                this.LetsGo();
            }
            else
            {
                Exception exception = null;
                try
                {
                    _currentInteraction = StateManager.Interaction;                    
                    try
                    {
                        base.RewardScreenState();
                    }
                    catch (Exception currentException)
                    {
                        exception = currentException;
                        _automation.LogActivityError(exception, StateManager.State, StateManager.Interaction);
                    }

                    // Only interaction 53 acts here, by moving on through AutomationLetsGo. Other
                    // interactions run the base state alone.
                    switch (_currentInteraction)
                    {
                        case 53:
                            _automation.AutomationLetsGo(this);
                            break;
                    }
                }
                catch (Exception e)
                {
                    exception = e;
                    _automation.LogAutomationError(exception, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// Answers every question on the current screen, one step per call. Step 0 resets
        /// per-question state or hands off to the ready button, and step 1 builds the answer queue.
        /// Steps 2 and 3 scroll and open the hint, step 4 selects choices through the type helpers
        /// until the question is done, and step 5 presses ready. The helpers press on one call and
        /// release on the next, so each step repeats until its done flag is set.
        /// </summary>
        private void AnswerQuestions()
        {
            switch (_switchQuestions)
            {

                case 0:
                    if (_debug)
                    {
                        _logger.Debug(string.Format("@@@@ Debug @@@@ Question Group {0}", test_currentGroupNumber));
                        _logger.Debug(string.Format("@@@@ Debug @@@@ Question Number {0}", _questionNumberToAnswer));
                        _logger.Debug(string.Format("@@@@ Debug @@@@ Question Type {0}", _typeOfQuestion));
                        _logger.Debug(string.Format("@@@@ Debug @@@@ _selectAnswerTimesThrough {0}", _selectAnswerTimesThrough));
                        _logger.Debug(string.Format("@@@@ Debug @@@@ _secondIncorrectAttempt statementhere {0}", _secondIncorrectAttempt));
                        _logger.Debug(string.Format("@@@@ Debug @@@@ _forcedToAnswerCorrects {0}", _forcedToAnswerCorrects));
                        _logger.Debug(string.Format("@@@@ Debug @@@@ TestMode {0}", _automation.TestMode));
                        _logger.Debug(string.Format("@@@@ Debug @@@@ Dataset {0}", DataSet));
                    }

                    // Start time for the Ordering wait on this question.
                    _startTime = _dateTime.Now;

                    // A new group restarts numbering at question 0 and forgets that
                    // TooManyIncorrect was passed.
                    if (_currentQuestionGroup != test_currentGroupNumber)
                    {
                        _currentQuestionGroup = test_currentGroupNumber;
                        _questionNumberToAnswer = 0;
                        _passedThroughIncorrectFirst = false;
                    }

                    // In AllIncorrect, when every question has two choices and a correct one among
                    // them, the flow receives the key "4.0" if it is missing. The guard keeps a
                    // key that is already present from being added again, since this runs for
                    // every question.
                    if (_automation.TestMode == TestModes.AllIncorrect)
                    {
                        _numberOfChoicesWillForceCorrect.Clear();
                        for (int i = 0; i < test_questions.Count; i++)
                        {
                            if (test_questions[i].AllAnswers.Count == 2 && test_questions[i].CorrectAnswers.Count >= 1)
                            {
                                _numberOfChoicesWillForceCorrect.Add(true);
                            }
                            else
                            {
                                _numberOfChoicesWillForceCorrect.Add(false);
                            }
                        }

                        if (!_numberOfChoicesWillForceCorrect.Contains(false))
                        {
                            if (!_automation.Flow.ContainsKey("" + 4 + ".0"))
                            {
                                _automation.Flow.Add("" + 4 + ".0", false);
                            }
                        }
                    }
                    // On the first question of group 1 in AllCorrect, the ready button is pressed
                    // and released, then the pop-up button. After that _clickedOnPopUpButton stays
                    // true, so later calls take the else branch.
                    if (test_currentGroupNumber == 1 && _questionNumberToAnswer == 0 && _clickedOnPopUpButton == false && _automation.TestMode == TestModes.AllCorrect)
                    {
                        if (_clickedOnReadyButton == true)
                        {
                            ClickPopUpButton();
                        }
                        else
                        {
                            ClickReadyButton();
                        }                        
                    }
                    else
                    {
                        // Per-question reset. The lists must be cleared here because
                        // setAnswersLists only appends to them.
                        _selectAnswerTimesThrough = 0;
                        _currentQuestionDone = false;
                        _clickedOnReadyButton = false;
                        _scrollToQuestionDone = false;
                        _correctAnswerIndex.Clear();
                        _inCorrectAnswerIndex.Clear();
                        _workingAnswerList.Clear();



                        // For example, with 3 questions, indices 0 to 2 go to step 1 and index 3
                        // goes to step 5 to press ready.
                        if (_questionNumberToAnswer < test_questions.Count)
                        {
                            _switchQuestions = 1;
                        }
                        else
                        {
                            _switchQuestions = 5;
                        }
                    }
                    break;

                case 1:
                    if (_debug)
                    {
                        _logger.Debug(string.Format("@@@@ DEBUG @@@@ AnswerQuestions() -- _switchQuestions Case 1: "));
                    }

                    _logger.Info(string.Format("@@@@ Automation INFO @@@@ Interaction 3.3 -- _switchQuestions Case 0: -- Current Question Group ({0}) -- Question Number ({1}) -- TestMode ({2}) -- Dataset ({3})", test_currentGroupNumber, _questionNumberToAnswer, _automation.TestMode, this.DataSet));

                    // The enum's name is kept as text. Step 4 branches by comparing it with
                    // "MultipleChoice", "MultipleCorrect", "SelectableText", "Ordering" and
                    // "Table".
                    _typeOfQuestion = test_questions[_questionNumberToAnswer].GetQuestionType().ToString();
                    _dataDrivenCurrentQuestion = "g" + test_currentGroupNumber + "q" + _questionNumberToAnswer;

                    setAnswersLists(_questionNumberToAnswer);

                    // On a retry after Incorrect, the choices picked the first time are removed
                    // from the front. In AllIncorrect, choices 0 to 3 with 2 correct give [0, 1,
                    // 3, 2]; the first attempt picked 0, so the retry drops it and picks 1. For
                    // MultipleCorrect with correct {1, 3}, the queue [0, 2, 1, 3] loses two
                    // entries and leaves [1, 3]. Ordering and forced-correct runs keep the full
                    // list.
                    if (_secondIncorrectAttempt == true && _typeOfQuestion != "Ordering" && _forcedToAnswerCorrects != true)
                    {
                        if (_typeOfQuestion == "MultipleCorrect")
                        {
                            for (int i = 0; i < _correctAnswerIndex.Count; i++)
                            {
                                _workingAnswerList.RemoveAt(0);
                            }
                        }
                        else
                        {
                            _workingAnswerList.RemoveAt(0);
                        }
                    }

                    // Ordering questions and questions with an active, visible hint are scrolled
                    // into view first. Other questions go straight to selection, where the helpers
                    // scroll for each choice.
                    if (_typeOfQuestion == "Ordering" || (test_questions[_questionNumberToAnswer].IsHintActive && test_questions[_questionNumberToAnswer].HintButton.Visible))
                    {
                        _switchQuestions = 2;
                    }
                    else
                    {
                        _switchQuestions = 4;
                    }
                    break;                

                case 2:
                    if (_debug)
                    {
                        _logger.Debug(string.Format("@@@@ DEBUG @@@@ AnswerQuestions() -- _switchQuestions Case 2: "));
                    }
                    // The question's top is scrolled to the pane's top first. Afterwards the flag
                    // is cleared, so the selection helpers that share it start unscrolled.
                    if (!_scrollToQuestionDone)
                    {
                        moveScrollBarTopOfQuestion(_questionNumberToAnswer);
                    }
                    else
                    {
                        if (_debug)
                        {
                            _logger.Debug(string.Format("@@@@ DEBUG @@@@ AnswerQuestions() -- Going to _switchQuestions Case 3: "));
                        }                        

                        if (test_questions[_questionNumberToAnswer].IsHintActive && test_questions[_questionNumberToAnswer].HintButton.Visible)
                        {
                            _switchQuestions = 3;
                        }
                        else
                        {
                            _switchQuestions = 4;
                        }
                        // Clearing here matters: without it, the first selection would skip its
                        // own position check.
                        _scrollToQuestionDone = false;
                    }
                    break;

                case 3:
                    if (_debug)
                    {
                        _logger.Debug(string.Format("@@@@ DEBUG @@@@ AnswerQuestions() -- _switchQuestions Case 3: Click on hint button "));
                    }
                    // Presses the hint and then releases it; the release sets the flag that moves
                    // on to step 4.
                    if (_clickedOnHintButton == false)
                    {
                        ClickOnHint(_questionNumberToAnswer);
                    }
                    else
                    {
                        _clickedOnHintButton = false;
                        _switchQuestions = 4;
                    }
                    break;

                case 4:

                    // A visible FinishedMark ends the question at once, whatever has been picked.
                    if (test_questions[_questionNumberToAnswer].FinishedMark.Visible)
                    {
                        _currentQuestionDone = true;
                    }

                    // Picks for each mode. AllCorrect, forced answers and data-driven correct
                    // answers select every correct choice. AllIncorrect selects one choice; for
                    // MultipleCorrect it selects as many as there are correct answers, capped at
                    // the queue length. Data-driven wrong answers select one choice, which is the
                    // first incorrect one.
                    if (_automation.TestMode == TestModes.AllIncorrect)
                    {
                        if (_forcedToAnswerCorrects == true)
                        {
                            _numberOfTimesToPickChoice = _correctAnswerIndex.Count;
                        }
                        else
                        {
                            if (_typeOfQuestion == "MultipleCorrect")
                            {
                                // For example, if a retry trimmed the queue to one entry while two
                                // answers are correct, only one pick is planned.
                                if (_workingAnswerList.Count < _correctAnswerIndex.Count)
                                {
                                    _numberOfTimesToPickChoice = _workingAnswerList.Count;
                                }
                                else
                                {
                                    _numberOfTimesToPickChoice = _correctAnswerIndex.Count;
                                }
                            }
                            else
                            {
                                _numberOfTimesToPickChoice = 1;
                            }
                        }
                    }
                    else if (_automation.TestMode == TestModes.DataDriven)
                    {
                        if (_automation.GetAnswer(_dataDrivenCurrentQuestion.ToString()) == true || _forcedToAnswerCorrects == true)
                        {
                            _numberOfTimesToPickChoice = _correctAnswerIndex.Count;
                        }
                        else
                        {
                            _numberOfTimesToPickChoice = 1;
                        }
                    }
                    else
                    {
                        _numberOfTimesToPickChoice = _correctAnswerIndex.Count;
                    }

                    // Each helper makes one press or one release per call. After a release it
                    // removes the queue head and counts the pick, so this branch repeats until the
                    // count reaches _numberOfTimesToPickChoice.
                    if (_currentQuestionDone == false)
                    {
                        if (_typeOfQuestion == "MultipleChoice")
                        {
                            if (_selectAnswerTimesThrough < _numberOfTimesToPickChoice)
                            {
                                MulitpleChoice(_questionNumberToAnswer, _workingAnswerList[0]);
                            }
                            else
                            {
                                _currentQuestionDone = true;
                            }
                        }

                        if (_typeOfQuestion == "MultipleCorrect")
                        {
                            if (_selectAnswerTimesThrough < _numberOfTimesToPickChoice)
                            {
                                MultipleCorrect(_questionNumberToAnswer, _workingAnswerList[0]);
                            }
                            else
                            {
                                _currentQuestionDone = true;
                            }
                        }

                        if (_typeOfQuestion == "SelectableText")
                        {
                            if (_selectAnswerTimesThrough < _numberOfTimesToPickChoice)
                            {
                                SelectableText(_questionNumberToAnswer, _workingAnswerList[0]);
                            }
                            else
                            {
                                _currentQuestionDone = true;
                            }
                        }

                        if (_typeOfQuestion == "Ordering")
                        {
                            // Ordering waits waitTimeBeforeAction since the question or the last
                            // drag began, then places slots 0 up to the choice count in turn.
                            if ((_dateTime.Now - _startTime).TotalMilliseconds > waitTimeBeforeAction)
                            {
                                if (_selectAnswerTimesThrough < test_questions[_questionNumberToAnswer].AllAnswers.Count)
                                {
                                    Ordering(_questionNumberToAnswer, _selectAnswerTimesThrough);
                                    _dragToOrderNumberCorrect = 0;
                                }
                                else
                                {

                                    // In correct answering, every slot must hold its own index
                                    // when placement ends; otherwise placement starts again from
                                    // slot 0. For example, ResponseAnswers [0, 2, 1] counts 1 of
                                    // 3, so the slots are redone. Wrong answering ends after one
                                    // pass without this check.
                                    if (_automation.TestMode == TestModes.AllCorrect || ((_automation.TestMode == TestModes.DataDriven) && (_automation.GetAnswer(_dataDrivenCurrentQuestion.ToString()) == true)))
                                    {
                                        for (int i = 0; i < test_questions[_questionNumberToAnswer].ResponseAnswers.Count; i++)
                                        {
                                            if (i == test_questions[_questionNumberToAnswer].ResponseAnswers[i])
                                            {
                                                _dragToOrderNumberCorrect++;
                                            }
                                        }
                                        if (_dragToOrderNumberCorrect == test_questions[_questionNumberToAnswer].ResponseAnswers.Count)
                                        {
                                            _currentQuestionDone = true;
                                        }
                                        else
                                        {
                                            _selectAnswerTimesThrough = 0;
                                        }
                                    }
                                    else
                                    {
                                        _currentQuestionDone = true;
                                    }
                                }
                            }
                        }

                        if (_typeOfQuestion == "Table")
                        {
                            if (_selectAnswerTimesThrough < _numberOfTimesToPickChoice)
                            {
                                SelectableTable(_questionNumberToAnswer, _workingAnswerList[0]);
                            }
                            else
                            {
                                _currentQuestionDone = true;
                            }
                        }
                    }
                    else
                    {
                        // The question is done: the machine moves to the next question, and step 0
                        // resets per-question state or goes to ready.
                        _questionNumberToAnswer++;
                        _switchQuestions = 0;
                    }
                    break;

                // After ready is released the machine returns to step 0, which decides again from
                // the group number and the question index.
                case 5:
                    if (_debug)
                    {
                        _logger.Debug(string.Format("@@@@ DEBUG @@@@ AnswerQuestions() -- _switchQuestions Case 5: Click on ready button"));
                    }
                    if (_clickedOnReadyButton == false)
                    {
                        ClickReadyButton();
                    }
                    else
                    {
                        _clickedOnReadyButton = false;
                        _switchQuestions = 0;
                    }
                    break;
            }
        }

        /// <summary>
        /// Selects one choice by index. It scrolls until the choice's Y lies inside the pane's
        /// band, then presses on the sprite. On the next call it releases, removes the queue head
        /// and counts the pick, and the cleared scroll flag makes the next choice check its
        /// position again.
        /// </summary>
        void MulitpleChoice(int questionNumber, int indexValue)
        {
            _currentSelectedSpriteYLocation = test_questions[questionNumber].AllAnswers[indexValue].ScreenLocation.Y;

            if (_debug)
            {
                _logger.Debug(string.Format("@@@@ DEBUG @@@@ selectAnswer -- MulitpleChoice -- _currentSelectedSpriteYLocation {0}", _currentSelectedSpriteYLocation));
            }

            if (!_scrollToQuestionDone)
            {
                moveScrollBarWithinSpriteYLocation(_questionNumberToAnswer, _currentSelectedSpriteYLocation);
            }
            else
            {                
                // IsProcessingClick tells this call whether the press was already made, so press
                // and release alternate across calls.
                if (_automation.Controller.IsProcessingClick)
                {
                    _automation.Controller.ReleaseMouseButton();
                    _workingAnswerList.RemoveAt(0);
                    _selectAnswerTimesThrough++;
                    _scrollToQuestionDone = false;
                    if (_debug)
                    {
                        _logger.Debug(string.Format("@@@@ DEBUG @@@@ selectAnswer -- MulitpleChoice -- Release Mouse from answer sprite index value {0} -- TestMode ({1})", indexValue, _automation.TestMode));
                    }
                }
                else
                {
                    if (_debug)
                    {
                        _logger.Debug(string.Format("@@@@ DEBUG @@@@ selectAnswer -- MulitpleChoice -- Click on answer sprite index value {0} -- TestMode ({1})", indexValue, _automation.TestMode));
                    }
                    _automation.Controller.ClickOnSprite(test_questions[questionNumber].AllAnswers[indexValue], true);
                }
            }
        }

        /// <summary>
        /// Same press-then-release cycle as MulitpleChoice. Each step 4 call passes the new queue
        /// head, so several choices are selected in turn.
        /// </summary>
        void MultipleCorrect(int questionNumber, int indexValue)
        {
            _currentSelectedSpriteYLocation = test_questions[questionNumber].AllAnswers[indexValue].ScreenLocation.Y;

            if (_debug)
            {
                _logger.Debug(string.Format("@@@@ DEBUG @@@@ selectAnswer -- MultipleCorrect -- _currentSelectedSpriteYLocation {0}", _currentSelectedSpriteYLocation));
            }

            if (!_scrollToQuestionDone)
            {
                moveScrollBarWithinSpriteYLocation(_questionNumberToAnswer, _currentSelectedSpriteYLocation);
            }
            else
            {                
                if (_automation.Controller.IsProcessingClick)
                {
                    if (_debug)
                    {
                        _logger.Debug(string.Format("@@@@ DEBUG @@@@ selectAnswer -- MultipleCorrect -- Release Mouse from answer sprite index value {0} -- TestMode ({1})", indexValue, _automation.TestMode));
                    }
                    _automation.Controller.ReleaseMouseButton();
                    _workingAnswerList.RemoveAt(0);
                    _selectAnswerTimesThrough++;
                    _scrollToQuestionDone = false;
                }
                else
                {
                    if (_debug)
                    {
                        _logger.Debug(string.Format("@@@@ DEBUG @@@@ selectAnswer -- MultipleCorrect -- Click on answer sprite index value {0} -- TestMode ({1})", indexValue, _automation.TestMode));
                    }
                    _automation.Controller.ClickOnSprite(test_questions[questionNumber].AllAnswers[indexValue], true);
                }
            }
        }

        /// <summary>
        /// Places the item that belongs in slot indexValue, using the step machine in
        /// _switchDragToOrder. Step 0 finds where that item is, 2 scrolls, 1 turns positions into
        /// screen points, and 3 presses, walks and releases. A slot that already holds its item is
        /// counted without a drag.
        /// </summary>
        void Ordering(int questionNumber, int indexValue)
        {

            switch (_switchDragToOrder)
            {
                case 0:
                    _logger.Info(string.Format("@@@@ DEBUG @@@@ CASE 0 of Ordering() -- Determine if current selection is in the correct position."));

                    // For example, with ResponseAnswers [2, 0, 1] and slot 0, the slot holds 2.
                    // The loop finds item 0 at position 1, which becomes the correct start. The
                    // incorrect start ends as position 2, the last position that does not hold 0.
                    if (indexValue != test_questions[questionNumber].ResponseAnswers[indexValue])
                    {
                        for (int i = 0; i < test_questions[questionNumber].ResponseAnswers.Count; i++)
                        {
                            if (indexValue == test_questions[questionNumber].ResponseAnswers[i])
                            {
                                _dragToOrderCorrectAnswerCurrentIndexLocation = i;
                            }
                            else
                            {
                                _dragToOrderIncorrectAnswerCurrentIndexLocation = i;
                            }
                        }

                        if (_debug)
                        {
                            for (int i = 0; i < test_questions[questionNumber].ResponseAnswers.Count; i++)
                            {
                                _logger.Debug(string.Format("@@@@ DEBUG @@@@ Ordering -- ResponseAnswers List Order {0}", test_questions[questionNumber].ResponseAnswers[i]));
                            }

                            _logger.Debug(string.Format("@@@@ DEBUG @@@@ Ordering -- Working from Index Value {0} (passed from interaction 3.3). This will be the _endPoint", indexValue));

                            _logger.Debug(string.Format("@@@@ DEBUG @@@@ Ordering -- _dragToOrderCorrectIndexLocation {0}. This will be the _begin point.", _dragToOrderCorrectAnswerCurrentIndexLocation));
                            _logger.Debug(string.Format("@@@@ DEBUG @@@@ _dragToOrderIncorrectIndexLocation {0}", _dragToOrderIncorrectAnswerCurrentIndexLocation));
                        }

                        // Scrolling comes before the point calculation, so the points match the
                        // scrolled screen.
                        _switchDragToOrder = 2;
                    }
                    else
                    {
                        // The slot is already right: it is counted and the drag state reset, with
                        // no mouse action.
                        _mouseWalkDone = false;
                        _mousePressedWalkToPoint = false;
                        _dragToOrderCorrectAnswerCurrentIndexLocation = 0;
                        _dragToOrderIncorrectAnswerCurrentIndexLocation = 0;
                        _switchDragToOrder = 0;
                        _selectAnswerTimesThrough++;
                    }

                    break;

                case 1:
                    _logger.Info(string.Format("@@@@ Automation INFO @@@@ CASE 1 of Ordering()"));
                    // Cleared so that case 2 scrolls again for the next drag.
                    _scrollToBottomOfQuestionDone = false;
                    // Each point is the centre of an answer's rectangle: X plus half the width,
                    // and ScreenLocation.Y plus half the height. For example, X 100, width 200, Y
                    // 300 and height 40 give (200, 320). In every branch the end point is the
                    // centre of the answer at the slot's index.
                    if (_automation.TestMode == TestModes.AllCorrect || _forcedToAnswerCorrects == true)
                    {
                        _beginPoint = new Point(test_questions[questionNumber].AllAnswers[_dragToOrderCorrectAnswerCurrentIndexLocation].ScreenRect.X + test_questions[questionNumber].AllAnswers[_dragToOrderCorrectAnswerCurrentIndexLocation].ScreenRect.Width / 2,
                                                        test_questions[questionNumber].AllAnswers[_dragToOrderCorrectAnswerCurrentIndexLocation].ScreenLocation.Y + test_questions[questionNumber].AllAnswers[_dragToOrderCorrectAnswerCurrentIndexLocation].ScreenRect.Height / 2);
                        _endPoint = new Point(test_questions[questionNumber].AllAnswers[indexValue].ScreenRect.X + test_questions[questionNumber].AllAnswers[indexValue].ScreenRect.Width / 2,
                                                 test_questions[questionNumber].AllAnswers[indexValue].ScreenLocation.Y + test_questions[questionNumber].AllAnswers[indexValue].ScreenRect.Height / 2);
                    }
                    // Wrong answering starts the drag at the incorrect position found in step 0
                    // instead of the correct one.
                    if (_automation.TestMode == TestModes.AllIncorrect && _forcedToAnswerCorrects == false)
                    {
                        _beginPoint = new Point(test_questions[questionNumber].AllAnswers[_dragToOrderIncorrectAnswerCurrentIndexLocation].ScreenRect.X + test_questions[questionNumber].AllAnswers[_dragToOrderIncorrectAnswerCurrentIndexLocation].ScreenRect.Width / 2,
                                                test_questions[questionNumber].AllAnswers[_dragToOrderIncorrectAnswerCurrentIndexLocation].ScreenLocation.Y + test_questions[questionNumber].AllAnswers[_dragToOrderIncorrectAnswerCurrentIndexLocation].ScreenRect.Height / 2);
                        _endPoint = new Point(test_questions[questionNumber].AllAnswers[indexValue].ScreenRect.X + test_questions[questionNumber].AllAnswers[indexValue].ScreenRect.Width / 2,
                                                 test_questions[questionNumber].AllAnswers[indexValue].ScreenLocation.Y + test_questions[questionNumber].AllAnswers[indexValue].ScreenRect.Height / 2);
                    }
                    // Data-driven mode picks the correct or the incorrect start from the scripted
                    // answer for the current key, or the correct start when answers are forced.
                    if (_automation.TestMode == TestModes.DataDriven)
                    {
                        if (_automation.GetAnswer(_dataDrivenCurrentQuestion.ToString()) == true || _forcedToAnswerCorrects == true)
                        {
                            _beginPoint = new Point(test_questions[questionNumber].AllAnswers[_dragToOrderCorrectAnswerCurrentIndexLocation].ScreenRect.X + test_questions[questionNumber].AllAnswers[_dragToOrderCorrectAnswerCurrentIndexLocation].ScreenRect.Width / 2,
                                        test_questions[questionNumber].AllAnswers[_dragToOrderCorrectAnswerCurrentIndexLocation].ScreenLocation.Y + test_questions[questionNumber].AllAnswers[_dragToOrderCorrectAnswerCurrentIndexLocation].ScreenRect.Height / 2);
                            _endPoint = new Point(test_questions[questionNumber].AllAnswers[indexValue].ScreenRect.X + test_questions[questionNumber].AllAnswers[indexValue].ScreenRect.Width / 2,
                                                     test_questions[questionNumber].AllAnswers[indexValue].ScreenLocation.Y + test_questions[questionNumber].AllAnswers[indexValue].ScreenRect.Height / 2);
                        }
                        else
                        {
                            _beginPoint = new Point(test_questions[questionNumber].AllAnswers[_dragToOrderIncorrectAnswerCurrentIndexLocation].ScreenRect.X + test_questions[questionNumber].AllAnswers[_dragToOrderIncorrectAnswerCurrentIndexLocation].ScreenRect.Width / 2,
                                                    test_questions[questionNumber].AllAnswers[_dragToOrderIncorrectAnswerCurrentIndexLocation].ScreenLocation.Y + test_questions[questionNumber].AllAnswers[_dragToOrderIncorrectAnswerCurrentIndexLocation].ScreenRect.Height / 2);
                            _endPoint = new Point(test_questions[questionNumber].AllAnswers[indexValue].ScreenRect.X + test_questions[questionNumber].AllAnswers[indexValue].ScreenRect.Width / 2,
                                                     test_questions[questionNumber].AllAnswers[indexValue].ScreenLocation.Y + test_questions[questionNumber].AllAnswers[indexValue].ScreenRect.Height / 2);
                        }

                    }

                    _switchDragToOrder = 3;

                    if (_debug)
                    {
                        _logger.Debug(string.Format("@@@@ DEBUG @@@@ Ordering -- moving _beginPoint ({0}) ((AllAnswers Index {1})) to _endPoint({2}) ((AllAnswers Index {3}))", _beginPoint, indexValue, _endPoint, _dragToOrderCorrectAnswerCurrentIndexLocation));
                    }
                    break;

                case 2:
                    // When the pane can scroll down, it is scrolled to the bottom of the question
                    // first so both ends of the drag are on screen. The points are taken in case
                    // 1, after this scroll.
                    if (test_questionsScrollPane.DownButton.Visible)
                    {
                        if (!_scrollToBottomOfQuestionDone)
                        {
                            moveScrollBarBottomOfQuestion(_questionNumberToAnswer);
                        }
                        else
                        {
                            _switchDragToOrder = 1;
                        }
                    }
                    else
                    {
                        _switchDragToOrder = 1;
                    }
                    break;

                case 3:

                    // The first call presses at the start point. Later calls walk the pressed
                    // mouse toward the end at speed 2.0 until WalkToPoint reports arrival.
                    if (!(_mousePressedWalkToPoint) && !(_mouseWalkDone))
                    {

                        _logger.Info(string.Format("@@@@ Automation INFO @@@@ CASE 2 of Ordering() -- Setting _beginPoint"));
                        _automation.Controller.ClickOnPoint(_beginPoint);
                        _mousePressedWalkToPoint = true;
                        _mouseWalkDone = false;
                    }
                    else
                    {
                        if (_mousePressedWalkToPoint == true && _mouseWalkDone == false)
                        {
                            // _beginPoint is passed by ref, so the walk can move it between calls.
                            // Step 1 sets it again for the next drag.
                            if (_automation.Controller.WalkToPoint(ref _beginPoint, _endPoint, 2.0f, true))
                            {
                                // On arrival the mouse is released, the drag state reset and the
                                // next slot chosen. _startTime restarts, so the next drag waits
                                // waitTimeBeforeAction again.
                                _automation.Controller.ReleaseMouseButton();
                                _logger.Info(string.Format("@@@@ Automation INFO @@@@ CASE 2 of Ordering() -- Releasing Mouse"));
                                _mouseWalkDone = false;
                                _mousePressedWalkToPoint = false;
                                _dragToOrderCorrectAnswerCurrentIndexLocation = 0;
                                _dragToOrderIncorrectAnswerCurrentIndexLocation = 0;
                                _switchDragToOrder = 0;
                                _selectAnswerTimesThrough++;
                                _startTime = _dateTime.Now;
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Clicks a word at the top-left corner of its ScreenRect rather than its centre. It uses
        /// the same scroll, press and release cycle as the other selection helpers.
        /// </summary>
        void SelectableText(int questionNumber, int indexValue)
        {
            if (_automationDetector.IsGUIMode)
            {
                _wordToClickLocation = new Point(test_questions[questionNumber].AllAnswers[indexValue].ScreenRect.X, test_questions[questionNumber].AllAnswers[indexValue].ScreenRect.Y);
            }
            else
            {
                _wordToClickLocation = new Point(test_questions[questionNumber].AllAnswers[indexValue].ScreenRect.X, test_questions[questionNumber].AllAnswers[indexValue].ScreenRect.Y);
            }

            // The word's top edge is the Y that the scroll helper checks.
            _currentSelectedSpriteYLocation = _wordToClickLocation.Y;

            if (_debug)
            {
                _logger.Debug(string.Format("@@@@ DEBUG @@@@ selectAnswer -- SelectableText -- _currentSelectedSpriteYLocation {0}", _currentSelectedSpriteYLocation));
            }

            if (!_scrollToQuestionDone)
            {
                moveScrollBarWithinSpriteYLocation(_questionNumberToAnswer, _currentSelectedSpriteYLocation);
            }
            else
            {                
                if (_automation.Controller.IsProcessingClick)
                {
                    _logger.Info(string.Format("@@@@ Automation INFO @@@@ SelectableText -- Release Mouse on word location ({0})", _wordToClickLocation));
                    _automation.Controller.ReleaseMouseButton();
                    _workingAnswerList.RemoveAt(0);
                    _selectAnswerTimesThrough++;
                    _scrollToQuestionDone = false;
                    if (_debug)
                    {
                        _logger.Debug(string.Format("@@@@ DEBUG @@@@ selectAnswer -- SelectableText -- Release Mouse from answer sprite index value {0} -- TestMode ({1})", indexValue, _automation.TestMode));
                    }
                }
                else
                {
                    _logger.Info(string.Format("@@@@ Automation INFO @@@@ SelectableText -- Click on word location ({0})", _wordToClickLocation));
                    // A point click is used here instead of a sprite click, so the word's own
                    // corner is hit.
                    _automation.Controller.ClickOnPoint(_wordToClickLocation);

                    if (_debug)
                    {
                        _logger.Debug(string.Format(""));
                        _logger.Debug(string.Format(""));

                        _logger.Debug(string.Format("@@@@ DEBUG @@@@ SelectableText -- Scroll Pane Location ({0}, {1})", test_questionsScrollPane.X, test_questionsScrollPane.Y));
                        _logger.Debug(string.Format("@@@@ DEBUG @@@@ SelectableText -- Scroll Pane Location Height ({0})", test_questionsScrollPane.Height));
                        _logger.Debug(string.Format("@@@@ DEBUG @@@@ SelectableText -- Scroll Pane Location Width ({0})", test_questionsScrollPane.Width));

                        _logger.Debug(string.Format(""));
                        _logger.Debug(string.Format(""));

                        _logger.Debug(string.Format("@@@@ DEBUG @@@@ SelectableText -- Question Screen Location ({0}, {1})", test_questions[questionNumber].ContainerSprite.ScreenLocation.X, test_questions[questionNumber].ContainerSprite.ScreenLocation.Y));
                        _logger.Debug(string.Format("@@@@ DEBUG @@@@ SelectableText -- Question Screen Location Height ({0})", test_questions[questionNumber].ContainerSprite.Height));
                        _logger.Debug(string.Format("@@@@ DEBUG @@@@ SelectableText -- Question Screen Location Width ({0})", test_questions[questionNumber].ContainerSprite.Width));

                        _logger.Debug(string.Format(""));
                        _logger.Debug(string.Format(""));

                        _logger.Debug(string.Format("@@@@ DEBUG @@@@ selectAnswer -- Underlying sprite index value {0} -- location ({1},{2})-- TestMode ({3})", indexValue, _wordToClickLocation.X, _wordToClickLocation.Y, _automation.TestMode));
                    }
                }
            }
        }

        /// <summary>
        /// Selects a table cell sprite with the same scroll, press and release cycle as
        /// MulitpleChoice.
        /// </summary>
        void SelectableTable(int questionNumber, int indexValue)
        {
            _currentSelectedSpriteYLocation = test_questions[questionNumber].AllAnswers[indexValue].ScreenLocation.Y;

            if (_debug)
            {
                _logger.Debug(string.Format("@@@@ DEBUG @@@@ selectAnswer -- SelectableTable -- _currentSelectedSpriteYLocation {0}", _currentSelectedSpriteYLocation));
            }

            if (!_scrollToQuestionDone)
            {
                moveScrollBarWithinSpriteYLocation(_questionNumberToAnswer, _currentSelectedSpriteYLocation);
            }
            else
            {                
                if (_automation.Controller.IsProcessingClick)
                {
                    _automation.Controller.ReleaseMouseButton();
                    _workingAnswerList.RemoveAt(0);
                    _selectAnswerTimesThrough++;
                    _scrollToQuestionDone = false;
                    if (_debug)
                    {
                        _logger.Debug(string.Format("@@@@ DEBUG @@@@ selectAnswer -- SelectableTable -- Release Mouse from answer sprite index value {0} -- TestMode ({1})", indexValue, _automation.TestMode));
                    }
                }
                else
                {
                    _automation.Controller.ClickOnSprite(test_questions[questionNumber].AllAnswers[indexValue], true);
                    if (_debug)
                    {
                        _logger.Debug(string.Format("@@@@ DEBUG @@@@ selectAnswer -- SelectableTable -- Click on answer sprite index value {0} -- TestMode ({1})", indexValue, _automation.TestMode));
                    }
                }
            }
        }

        /// <summary>
        /// Moves the pane one button click at a time until spriteYLocation lies at least 15 inside
        /// the pane's top and bottom edges. A pending press from the last scroll click is released
        /// first, so each click spans two calls. For example, pane Y 100 and height 400 give the
        /// band 115 to 485: Y 90 clicks Up, Y 500 clicks Down and Y 300 sets the done flag.
        /// </summary>
        public void moveScrollBarWithinSpriteYLocation(int questionNumber, double spriteYLocation)
        {
            if (_debug)
            {
                _logger.Debug(string.Format("@@@@ DEBUG @@@@ moveScrollBar() -- Group ({0}) -- Question ({1}) -- TestMode ({2}) -- Dataset ({3})", test_currentGroupNumber, _questionNumberToAnswer, _automation.TestMode, DataSet));
            }
            if (_automation.Controller.IsProcessingClick)
            {
                _automation.Controller.ReleaseMouseButton();
            }
            else
            {
                if (_debug)
                {
                    _logger.Debug(string.Format("@@@@ DEBUG @@@@ moveScrollBar -- Question Selected Sprite should be between the top and bottom Y locations"));
                    _logger.Debug(string.Format("@@@@ DEBUG @@@@ moveScrollBar -- Question {0} scroll panel TOP Y coordinate is ({1})", questionNumber, test_questionsScrollPane.Y));
                    _logger.Debug(string.Format("@@@@ DEBUG @@@@ moveScrollBar -- Question {0} scroll panel TOP Y coordinate + 10 is ({1})", questionNumber, (test_questionsScrollPane.Y + 15)));
                    _logger.Debug(string.Format("@@@@ DEBUG @@@@ moveScrollBar -- Question {0} currently selected sprite Y location is ({1})", questionNumber, spriteYLocation));
                    _logger.Debug(string.Format("@@@@ DEBUG @@@@ moveScrollBar -- Question {0} scroll panel BOTTOM Y coordinate is ({1})", questionNumber, (test_questionsScrollPane.Y + test_questionsScrollPane.Height)));
                    _logger.Debug(string.Format("@@@@ DEBUG @@@@ moveScrollBar -- Question {0} scroll panel BOTTOM Y coordinate - 10 is ({1})", questionNumber, (test_questionsScrollPane.Y + (test_questionsScrollPane.Height - 15))));
                }

                if (spriteYLocation < (test_questionsScrollPane.Y + 15))
                {
                    _automation.Controller.ClickOnSprite(test_questionsScrollPane.UpButton, true);
                }
                else if (spriteYLocation > (test_questionsScrollPane.Y + (test_questionsScrollPane.Height - 15)))
                {
                    _automation.Controller.ClickOnSprite(test_questionsScrollPane.DownButton, true);
                }
                else
                {
                    _scrollToQuestionDone = true;
                }
            }
        }

        /// <summary>
        /// Scrolls until the top of the question's container is within 25 of the pane's top. It
        /// clicks Down while the container is below that edge and Up while it is above. For
        /// example, container Y 180 and pane Y 100 give 80, so Down is clicked; a pending press is
        /// released first.
        /// </summary>
        public void moveScrollBarTopOfQuestion(int questionNumber)
        {
            if (_automation.Controller.IsProcessingClick)
            {
                _automation.Controller.ReleaseMouseButton();
            }
            else
            {
                if (_debug)
                {
                    _logger.Debug(string.Format("@@@@ DEBUG @@@@ moveScrollBarTopOfQuestion -- Question {0} screen location y is ({1})", questionNumber, test_questions[questionNumber].ContainerSprite.ScreenLocation.Y));
                    _logger.Debug(string.Format("@@@@ DEBUG @@@@ moveScrollBarTopOfQuestion -- Question {0} scroll panel y is ({1})", questionNumber, test_questionsScrollPane.Y));
                    _logger.Debug(string.Format("@@@@ DEBUG @@@@ moveScrollBarTopOfQuestion -- Question {0} screen location y is within ({1})", questionNumber, (test_questions[questionNumber].ContainerSprite.ScreenLocation.Y - test_questionsScrollPane.Y)));
                    _logger.Debug(string.Format("@@@@ DEBUG @@@@ moveScrollBarTopOfQuestion -- Question {0} scroll panel percentage is ({1})", questionNumber, test_questionsScrollPane.ScrollPercentage));
                }
                
                if (((test_questions[questionNumber].ContainerSprite.ScreenLocation.Y - test_questionsScrollPane.Y) <= 25) && ((test_questions[questionNumber].ContainerSprite.ScreenLocation.Y - test_questionsScrollPane.Y) >= -25))
                {
                    _scrollToQuestionDone = true;
                }
                else if (questionNumber == 0 && test_questionsScrollPane.ScrollPercentage == 0)
                {
                    _scrollToQuestionDone = true;
                }
                else if (questionNumber == (test_questions.Count - 1) && test_questionsScrollPane.ScrollPercentage == 1)
                {
                    _scrollToQuestionDone = true;
                }
                else
                {
                    if ((test_questions[questionNumber].ContainerSprite.ScreenLocation.Y - test_questionsScrollPane.Y) > 0)
                    {
                        _automation.Controller.ClickOnSprite(test_questionsScrollPane.DownButton, true);
                    }
                    else
                    {
                        _automation.Controller.ClickOnSprite(test_questionsScrollPane.UpButton, true);
                    }
                }
            }
        }

        /// <summary>
        /// Scrolls until the container's bottom edge (Y plus Height) is within 25 of the pane's
        /// top, or ScrollPercentage reaches 1. Unlike the top helper, it runs the done check only
        /// right after a scroll click is released, so at least one click is made before it reports
        /// done.
        /// </summary>
        public void moveScrollBarBottomOfQuestion(int questionNumber)
        {
            if (_automation.Controller.IsProcessingClick)
            {
                _automation.Controller.ReleaseMouseButton();

                if (_debug)
                {
                    _logger.Debug(string.Format("@@@@ DEBUG @@@@ moveScrollBarBottomOfQuestion -- Question {0} screen location y + Height is ({1})", questionNumber, (test_questions[questionNumber].ContainerSprite.ScreenLocation.Y + test_questions[questionNumber].ContainerSprite.Height)));
                    _logger.Debug(string.Format("@@@@ DEBUG @@@@ moveScrollBarBottomOfQuestion -- Question {0} scroll panel y is ({1})", questionNumber, test_questionsScrollPane.Y));
                    _logger.Debug(string.Format("@@@@ DEBUG @@@@ moveScrollBarBottomOfQuestion -- Question {0} screen location y is within ({1})", questionNumber, ((test_questions[questionNumber].ContainerSprite.ScreenLocation.Y + test_questions[questionNumber].ContainerSprite.Height) - test_questionsScrollPane.Y)));
                    _logger.Debug(string.Format("@@@@ DEBUG @@@@ moveScrollBarBottomOfQuestion -- Question {0} scroll panel percentage is ({1})", questionNumber, test_questionsScrollPane.ScrollPercentage));
                }
                // For example, container Y 90 and Height 30 with pane Y 100 give 20, inside the
                // range of 25, so scrolling is done.
                if ((((test_questions[questionNumber].ContainerSprite.ScreenLocation.Y + test_questions[questionNumber].ContainerSprite.Height) - test_questionsScrollPane.Y) <= 25 && ((test_questions[questionNumber].ContainerSprite.ScreenLocation.Y + test_questions[questionNumber].ContainerSprite.Height) - test_questionsScrollPane.Y >= -25)) || (test_questionsScrollPane.ScrollPercentage == 1))
                {
                    _scrollToBottomOfQuestionDone = true;
                }
            }
            else
            {
                // A bottom edge below the pane's top clicks Down, and any other position clicks
                // Up.
                if ((test_questions[questionNumber].ContainerSprite.ScreenLocation.Y + test_questions[questionNumber].ContainerSprite.Height) - test_questionsScrollPane.Y > 0)
                {
                    _automation.Controller.ClickOnSprite(test_questionsScrollPane.DownButton, true);
                    
                }
                else
                {
                    _automation.Controller.ClickOnSprite(test_questionsScrollPane.UpButton, true);
                }
            }
        }

        /// <summary>
        /// Splits the question's choice indices into correct and incorrect lists and appends the
        /// queue that the mode needs. It only appends, so the caller clears all three lists first.
        /// For example, 4 choices with CorrectAnswers {2} give correct [2] and incorrect [0, 1, 3].
        /// </summary>
        public void setAnswersLists(int questionNumber)
        {
            if (_debug)
            {
                _logger.Debug(string.Format("@@@@ DEBUG @@@@ setAnswersLists() -- Group Number ({0}) -- Question ({1}) -- TestMode ({2}) -- Dataset ({3})", test_currentGroupNumber, _questionNumberToAnswer, _automation.TestMode, DataSet));
                _logger.Debug(string.Format("@@@@ DEBUG @@@@ setAnswersLists() -- DataDriven question number ({0})", _dataDrivenCurrentQuestion));
            }
            
            for (int i = 0; i < test_questions[questionNumber].AllAnswers.Count; i++)
            {
                if (test_questions[questionNumber].CorrectAnswers.Contains(i))
                {
                    _correctAnswerIndex.Add(i);
                }
                else
                {
                    _inCorrectAnswerIndex.Add(i);
                }
            }
            // AllCorrect queues only the correct choices, e.g. [2].
            if (_automation.TestMode == TestModes.AllCorrect)
            {
                for (int i = 0; i < _correctAnswerIndex.Count; i++)
                {
                    _workingAnswerList.Add(_correctAnswerIndex[i]);
                }
            }
            // Wrong answering queues the incorrect choices first and the correct ones last, e.g.
            // [0, 1, 3, 2]. Picks therefore start with wrong choices, and a retry that drops the
            // head moves on through the queue.
            if (_automation.TestMode == TestModes.AllIncorrect)
            {
                if (_forcedToAnswerCorrects == true)
                {
                    for (int i = 0; i < _correctAnswerIndex.Count; i++)
                    {
                        _workingAnswerList.Add(_correctAnswerIndex[i]);
                    }
                }
                else
                {
                    for (int i = 0; i < _inCorrectAnswerIndex.Count; i++)
                    {
                        _workingAnswerList.Add(_inCorrectAnswerIndex[i]);
                    }
                    for (int i = 0; i < _correctAnswerIndex.Count; i++)
                    {
                        _workingAnswerList.Add(_correctAnswerIndex[i]);
                    }
                }
            }
            // Data-driven mode reads the scripted answer for the key in
            // _dataDrivenCurrentQuestion. A correct answer adds the flow key "4.0", and a wrong
            // one adds "5.0" and "6.0". Each key is added only if missing, since this runs for
            // every question.
            if (_automation.TestMode == TestModes.DataDriven)
            {
                if (_automation.GetAnswer(_dataDrivenCurrentQuestion.ToString()) == true || _forcedToAnswerCorrects == true)
                {
                    for (int i = 0; i < _correctAnswerIndex.Count; i++)
                    {
                        _workingAnswerList.Add(_correctAnswerIndex[i]);
                    }

                    if (!_automation.Flow.ContainsKey("" + 4 + ".0"))
                    {
                        _automation.Flow.Add("" + 4 + ".0", false);
                    }
                }
                else
                {
                    for (int i = 0; i < _inCorrectAnswerIndex.Count; i++)
                    {
                        _workingAnswerList.Add(_inCorrectAnswerIndex[i]);
                    }
                    for (int i = 0; i < _correctAnswerIndex.Count; i++)
                    {
                        _workingAnswerList.Add(_correctAnswerIndex[i]);
                    }

                    if (!_automation.Flow.ContainsKey("" + 5 + ".0"))
                    {
                        _automation.Flow.Add("" + 5 + ".0", false);
                    }
                    if (!_automation.Flow.ContainsKey("" + 6 + ".0"))
                    {
                        _automation.Flow.Add("" + 6 + ".0", false);
                    }
                }
            }

            if (_debug)
            {
                for (int i = 0; i < _correctAnswerIndex.Count; i++)
                {
                    _logger.Debug(string.Format("@@@@ DEBUG @@@@ _correctAnswerIndex list value = {0} --> Used in TestMode AllCorrect.", _correctAnswerIndex[i]));
                }
                for (int i = 0; i < _inCorrectAnswerIndex.Count; i++)
                {
                    _logger.Debug(string.Format("@@@@ DEBUG @@@@ _inCorrectAnswerIndex list value = {0} --> Used in TestMode AllIncorrect.", _inCorrectAnswerIndex[i]));
                }
                for (int i = 0; i < _workingAnswerList.Count; i++)
                {
                    _logger.Debug(string.Format("@@@@ DEBUG @@@@ _workingAnswerList list value = {0} --> This should match the list from the running TestMode. ({1})", _workingAnswerList[i], _automation.TestMode));
                }
                _logger.Debug(string.Format("@@@@ DEBUG @@@@ Number of Correct Answers = {0}", _correctAnswerIndex.Count));
                _logger.Debug(string.Format("@@@@ DEBUG @@@@ Number of Incorrect Answers = {0}", _inCorrectAnswerIndex.Count));
            }
        }

        /// <summary>
        /// Presses the hint on one call and releases it on the next; only the release sets
        /// _clickedOnHintButton.
        /// </summary>
        private void ClickOnHint(int questionNumber)
        {
            if (_automation.Controller.IsProcessingClick)
            {
                _automation.Controller.ReleaseMouseButton();
                _clickedOnHintButton = true;
                if (_debug)
                {
                    _logger.Debug(string.Format("@@@@ DEBUG @@@@ selectAnswer -- ClickOnHint Button -- Release Mouse from Group {0} -- Question ({1}) -- QuestionType ({2}) -- TestMode ({3})", test_currentGroupNumber, questionNumber, _typeOfQuestion, _automation.TestMode));
                }
            }
            else
            {
                _automation.Controller.ClickOnSprite(test_questions[questionNumber].HintButton, true);
                if (_debug)
                {
                    _logger.Debug(string.Format("@@@@ DEBUG @@@@ selectAnswer -- ClickOnHint Button -- from Group {0} -- Question ({1}) -- QuestionType ({2}) -- TestMode ({3})", test_currentGroupNumber, questionNumber, _typeOfQuestion, _automation.TestMode));
                }
            }
        }

        /// <summary>
        /// Same press-then-release pattern on test_readyButton. The release sets
        /// _clickedOnReadyButton, which step 0 and step 5 wait for.
        /// </summary>
        public void ClickReadyButton()
        {
            if (_automation.Controller.IsProcessingClick)
            {
                _automation.Controller.ReleaseMouseButton();
                _clickedOnReadyButton = true;
                if (_debug)
                {
                    _logger.Debug(string.Format("@@@@ DEBUG @@@@ clickReadyButton -- Release Mouse -- "));
                }
            }
            else
            {
                _automation.Controller.ClickOnSprite(test_readyButton, true);
                if (_debug)
                {
                    _logger.Debug(string.Format("@@@@ DEBUG @@@@ clickReadyButton -- Click on Sprite -- Ready Button --"));
                }
            }
        }

        /// <summary>
        /// Same pattern on test_popUpButton. The release sets the flag that ends the opening
        /// sequence of group 1.
        /// </summary>
        public void ClickPopUpButton()
        {
            if (_automation.Controller.IsProcessingClick)
            {
                _automation.Controller.ReleaseMouseButton();
                _clickedOnPopUpButton = true;
                if (_debug)
                {
                    _logger.Debug(string.Format("@@@@ DEBUG @@@@ clickPopUpButton -- Release Mouse -- Popup Button -- "));
                }
            }
            else
            {
                _automation.Controller.ClickOnSprite(test_popUpButton, true);
                if (_debug)
                {
                    _logger.Debug(string.Format("@@@@ DEBUG @@@@ clickPopUpButton -- Click on Sprite -- Popup Button -- "));
                }
            }
        }

        /// <summary>
        /// Seeds the Flow dictionary with keys whose values are false, built by concatenation so
        /// that "" + 1 + ".0" gives "1.0". AllCorrect gets "1.0" to "4.0" and "7.0", and
        /// AllIncorrect gets "1.0" to "7.0". DataDriven gets "1.0" to "3.0" and "7.0", and
        /// setAnswersLists adds its other keys question by question. Other modes get no keys.
        /// </summary>
        private void SetFlow()
        {
            if (_debug)
            {
                _logger.Debug(string.Format("@@@@ DEBUG @@@@ SetFlow()"));
            }

            if (_automation.TestMode == TestModes.AllCorrect)
            {
                _automation.Flow.Add("" + 1 + ".0", false);
                _automation.Flow.Add("" + 2 + ".0", false);
                _automation.Flow.Add("" + 3 + ".0", false);
                _automation.Flow.Add("" + 4 + ".0", false);
                _automation.Flow.Add("" + 7 + ".0", false);
            }

            if (_automation.TestMode == TestModes.AllIncorrect)
            {
                _automation.Flow.Add("" + 1 + ".0", false);
                _automation.Flow.Add("" + 2 + ".0", false);
                _automation.Flow.Add("" + 3 + ".0", false);
                _automation.Flow.Add("" + 4 + ".0", false);
                _automation.Flow.Add("" + 5 + ".0", false);
                _automation.Flow.Add("" + 6 + ".0", false);
                _automation.Flow.Add("" + 7 + ".0", false);
            }

            if (_automation.TestMode == TestModes.DataDriven)
            {
                _automation.Flow.Add("" + 1 + ".0", false);
                _automation.Flow.Add("" + 2 + ".0", false);
                _automation.Flow.Add("" + 3 + ".0", false);
                _automation.Flow.Add("" + 7 + ".0", false);
            }

        }
    }
}
