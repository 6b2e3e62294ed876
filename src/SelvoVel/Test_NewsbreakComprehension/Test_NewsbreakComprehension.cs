/*
 * Drives the newsbreak comprehension activity automatically for testing. The class inherits the
 * activity, and each state handler first runs the activity's own handler. Then, on chosen
 * interaction numbers, it checks the expected flow or feeds simulated mouse input. Answering runs
 * through AnswerQuestions, a step machine that builds an ordered list of answer indices with
 * SetAnswersLists, clicks or drags them through MulitpleChoice, MultipleCorrect or Ordering, and
 * finally presses submit; DragScrollBar does any scrolling first. Every step does one small action
 * per call, so the handlers must be called repeatedly, and the switch counters and flags in the
 * fields carry progress from one call to the next. The test mode decides whether answers are
 * picked right, wrong or per question; SetFlow and later code register the state.interaction keys
 * that must be reached, and _passed gathers every failed check until State_LetsGo verifies the
 * flow and posts the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValneRex.Framework;
using ValneRex.Attributes;
using ValneRex.Factory;
using ValneRex.Primitives;
using ValneRex.Sprites;
using SelvoVel.NewsbreakComprehension;
using Lanvania.Automation;
using QuaviTix;

namespace SelvoVel.Test_NewsbreakComprehension
{
    /// <summary>
    /// Each State(n) handler below overrides the same-named base handler and calls it first, so the
    /// real activity keeps running while automation is layered on top; the inherited Test_ members
    /// are read to find questions, answers, sprites and attempt counts.
    /// </summary>
    [AutomationMode(TestModes.PassDefault, true)]
    [AutomationMode(TestModes.FailDefault, true)]
    [AutomationActivityTest]
    public class Test_NewsbreakComprehension : NewsbreakComprehension.NewsbreakComprehension
    {
        /// <summary>
        /// Automation service used throughout: it supplies the mouse controller, the test mode, the
        /// Flow dictionary of expected state.interaction keys, the optional script, per-question
        /// answer decisions through GetAnswer, and result posting.
        /// </summary>
        private readonly IAutomation _automation;
        /// <summary>
        /// Taken from the activity dependencies so that automation messages go to the same logger
        /// as the activity's own.
        /// </summary>
        private readonly ILogger _logger;

        /// <summary>
        /// Holds -1 until the first state handler copies StateManager.Interaction into it; each
        /// handler switches on this copy.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// Becomes true only in the final step of the result-posting sequence in State_LetsGo;
        /// after that, State_LetsGo hands control to AutomationLetsGo instead of posting again.
        /// </summary>
        private bool _posted = false;
        /// <summary>
        /// Starts true, and every failed check in this class sets it to false; nothing here sets it
        /// back to true, though VerifyFlowAtEnd receives it and its return value replaces it.
        /// </summary>
        private bool _passed = true;
        /// <summary>
        /// Fixed at false here; when set to true, the constructor draws a grid and a mouse
        /// indicator, and all the debug log blocks run, including those in the exception handlers.
        /// </summary>
        private bool _debug = false;
        /// <summary>
        /// Set by ClickSubmitButton only after the mouse is released on the submit button;
        /// AnswerQuestions reads it to know the press is finished and then clears it.
        /// </summary>
        private bool _clickedOnSubmitButton = false;
        /// <summary>
        /// Set when DragScrollBar finishes dragging to the bottom; cleared again after submit so
        /// the next question scrolls anew.
        /// </summary>
        private bool _scrolledDown = false;
        /// <summary>
        /// Set when DragScrollBar finishes dragging back to the top; State_Question only starts
        /// answering once this and _scrolledDown are both true.
        /// </summary>
        private bool _scrollUp = false;
        /// <summary>
        /// Set only in AllIncorrect mode when the first-incorrect state is reached; State_Correct
        /// fails the test if the flag is still false on arrival, and State_Correct clears it for
        /// the next question.
        /// </summary>
        private bool _passedThroughIncorrectFirst = false;
        /// <summary>
        /// True between the first-incorrect and second-incorrect states; while true,
        /// AnswerQuestions drops the answers tried on the first attempt from the rebuilt working
        /// list.
        /// </summary>
        private bool _secondIncorrectAttempt = false;
        /// <summary>
        /// Set when the second-incorrect state reaches its answering interaction; it makes
        /// SetAnswersLists, the pick count and Ordering use only correct answers. It is cleared
        /// when a question ends correct.
        /// </summary>
        private bool _forcedToAnswerCorrects = false;
        /// <summary>
        /// When true, AnswerQuestions stops selecting and moves on to the submit step.
        /// </summary>
        private bool _currentQuestionDone = false;
        private bool _mousePressedWalkToPoint = false;
        private bool _mouseWalkDone = false;

        /// <summary>
        /// Copied from the question data at the start of each question and compared against literal
        /// type strings; any value that matches none of the branches in AnswerQuestions selects
        /// nothing and goes straight to submit.
        /// </summary>
        private string _typeOfQuestion = "Not Assigned Yet";
        /// <summary>
        /// Indices into the question's AllAnswers that appear in CorrectAnswers; rebuilt for each
        /// attempt after being cleared in AnswerQuestions.
        /// </summary>
        private List<int> _correctAnswerIndex = new List<int>();
        /// <summary>
        /// The remaining AllAnswers indices, those not listed in CorrectAnswers.
        /// </summary>
        private List<int> _inCorrectAnswerIndex = new List<int>();
        /// <summary>
        /// Queue of answer indices still to click; selection always uses element 0 and removes it
        /// once the mouse is released, so its order decides which answers are chosen.
        /// </summary>
        private List<int> _workingAnswerList = new List<int>();
        private List<int> _tempOrderingList = new List<int>();
        private List<Enum> _questionType = new List<Enum>();

        /// <summary>
        /// Step of AnswerQuestions: 0 reset, 1 build lists, 2 select answers, 3 submit.
        /// </summary>
        private int _switchAnswerQuestions = 0;
        /// <summary>
        /// Step of DragScrollBar: 0 press the slider and set the path, 1 walk and release.
        /// </summary>
        private int _switchWalkToPointCounter = 0;
        /// <summary>
        /// Step of the multiple-correct sub-machine: 0 choose by mode, 1 pick the correct count, 2
        /// pick one too many, 3 deselect one, 4 pick the remaining answers. It is not reset when a
        /// question ends, so the value left behind shapes the next list build.
        /// </summary>
        private int _switchMulitpleCorrect = 0;
        /// <summary>
        /// Number of selections finished for the current attempt; for sequence questions it is also
        /// the slot currently being put in place.
        /// </summary>
        private int _selectAnswerTimesThrough = 0;
        /// <summary>
        /// Step of Ordering: 0 find where things are, 1 compute the drag points, 2 press, walk and
        /// release.
        /// </summary>
        private int _switchDragToOrder = 0;
        /// <summary>
        /// Count of slots found in their right place after a sequence pass; zeroed whenever
        /// Ordering is called, so each check after a pass counts from zero.
        /// </summary>
        private int _dragToOrderNumberCorrect = 0;
        /// <summary>
        /// Position in ResponseAnswers where the answer that belongs in the current slot now sits;
        /// it is used as the drag start when answering correctly.
        /// </summary>
        private int _dragToOrderCorrectAnswerCurrentIndexLocation;
        /// <summary>
        /// Another position in ResponseAnswers, used as the drag start when answering wrongly; the
        /// scan in Ordering leaves it at the last position that does not hold the wanted answer.
        /// </summary>
        private int _dragToOrderIncorrectAnswerCurrentIndexLocation;
        /// <summary>
        /// How many answers to select in the current attempt; recomputed on every call of the
        /// select step from the mode and list sizes.
        /// </summary>
        private int _numberOfTimesToPickChoice = 0;
        /// <summary>
        /// Set when a question starts and after each completed drag; sequence questions wait
        /// waitTimeBeforeAction milliseconds past this time before each drag.
        /// </summary>
        private DateTime _startTime;
        /// <summary>
        /// Screen Y of the answer sprite most recently targeted; it is only recorded and logged.
        /// </summary>
        private double _currentSelectedSpriteYLocation = 0;
        /// <summary>
        /// Drag start, shared by DragScrollBar and Ordering; it is passed by ref to WalkToPoint, so
        /// any change the controller makes stays in this field until the next step sets it again.
        /// </summary>
        private Point _beginPoint = new Point();
        /// <summary>
        /// Drag target, shared the same way as _beginPoint.
        /// </summary>
        private Point _endPoint = new Point();
        /// <summary>
        /// The initialiser uses the system clock, but the constructor replaces it with the injected
        /// clock's time.
        /// </summary>
        private DateTime _started = DateTime.Now;

        /// <summary>
        /// Injected clock; the sequence delay uses it rather than DateTime.Now.
        /// </summary>
        private readonly IDateTime _dateTime;

        /// <summary>
        /// Pause between drags on sequence questions, compared against the time elapsed since
        /// _startTime.
        /// </summary>
        private int waitTimeBeforeAction = 2500;  //in milliseconds

        /// <summary>
        /// Receives the automation script in State_Setup when one exists and the test type does not
        /// include Sequence; otherwise it stays null.
        /// </summary>
        Dictionary<string, object> listScriptString = null;

        public Test_NewsbreakComprehension(ActivityDependencies dependencies,
            IAutomation auto,
            IDateTime dateTime,
            IVerticalScrollPaneFactory scrollPaneFactory,
            IMultipleCorrectFactory multipleCorrectFactory,
            IDragToOrderFactory dragToOrderFactory,
            IProgressDotsFactory progressDotsFactory)
            : base(dependencies,
            scrollPaneFactory,
            multipleCorrectFactory,
            dragToOrderFactory,
            progressDotsFactory)
        {
            _automation = auto;
            _logger = dependencies.Logger;
            // Registers this activity with the automation service before anything else reads
            // _automation.Controller or Flow.
            _automation.SetupAutomation(this, true);
            _dateTime = dateTime;
            // Uses the injected clock so that times match the ones _dateTime gives later.
            _started = _dateTime.Now;

            // Adds the flag only when it is absent, so a value already present is left as it is
            // and a second Add cannot collide.
            if (!ActivitySpecific.ContainsKey("Supported"))
                ActivitySpecific.Add("Supported", "True");

            // The grid and mouse indicator are created only in debug; the SetFlow call after this
            // block needs TestMode to be set already.
            if (_debug)
            {
                _automation.Controller.CreateGrid(this);
                _automation.Controller.CreateMouseIndicator(this);
            }


            //Turn on/off various tests to execute based on Test Mode
            SetFlow();

        }

        /// <summary>
        /// Every state handler follows the same shape: if the automation says the activity should
        /// end, it calls LetsGo and skips everything else. Otherwise it records the interaction,
        /// runs the base handler in an inner try so activity exceptions are logged as activity
        /// errors without stopping automation, and then acts on the interaction.
        /// </summary>
        [State(1)]
        public void State_Setup()
        {

            // Checked before the base handler runs, so once ending is requested, no activity or
            // automation work happens in this state.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                // Read before the base handler runs, so the switch below acts on the interaction
                // that was current when the call began, even if the base advances it.
                _currentInteraction = StateManager.Interaction;
                try
                {
                    // Wrapped separately so that a failure inside the activity is told apart from
                    // a failure in the automation code below.
                    base.State_Setup();
                }
                catch (Exception ex)
                {
                    if (_debug)
                    {
                        _logger.Warning(string.Format("@@@@ Debug  Output Below @@@@ "));
                        _logger.Debug(string.Format("@@@@ DEBUG @@@@ List Counts --  _correctAnswerIndex {0} -- _inCorrectAnswerIndex {1} -- _workingAnswerList {2} -- _tempOrderingList {3}", _correctAnswerIndex.Count, _inCorrectAnswerIndex.Count, _workingAnswerList.Count, _tempOrderingList.Count));
                    }
                    // Logged with the state and interaction so the activity failure can be placed;
                    // execution then continues into the automation switch.
                    _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                }
                // Only interaction 0 does automation work in this state.
                switch (_currentInteraction)
                {
                    case 0:
                        //When you are back into the interaction that you do your automation work, stop the state manager
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);

                        // Save off DataSet script                       
                        if (_automation.Script != null && (_automation.TestType & TestTypes.Sequence) != TestTypes.Sequence)
                        {
                            // Reached only when a script exists and the TestType flags lack the
                            // Sequence bit; with Sequence set, the else branch runs and logs IS
                            // NULL even when a script is present.
                            _logger.Info("@@@@ DEBUG @@@@ - Automation.Automation.Script NOT NULL", false);
                            listScriptString = _automation.Script;
                        }
                        else
                        {
                            _logger.Info("@@@@ DEBUG @@@@ - Automation.Automation.Script IS NULL", false);
                        }

                        break;
                }
            }
            catch (Exception e)
            {
                // Catches failures from the automation code itself, for example a list access past
                // its end, and logs them without rethrowing so the next call runs normally.
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>
        /// Interaction 0 checks the flow; interaction 1 is where each question is scrolled and
        /// answered, over many calls.
        /// </summary>
        [State(2)]
        public void State_Question()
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
                    base.State_Question();
                }
                catch (Exception ex)
                {
                    _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        //When you are back into the interaction that you do your automation work, stop the state manager
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;

                    case 1:
                        // The three checks below are plain ifs rather than else-ifs, so the call
                        // that finishes the downward drag also starts the upward one, and the call
                        // that finishes the upward drag also runs the first answering step.
                        if (base.Test_questionScrollPane.IsScrollbarVisible)
                        {
                            if (!_scrolledDown)
                            {
                                // Each call advances the drag by one step; _scrolledDown turns
                                // true only when the slider has reached the bottom.
                                DragScrollBar("down");
                            }
                            if (_scrolledDown && !_scrollUp)
                            {
                                DragScrollBar("up");
                            }
                            if (_scrolledDown && _scrollUp)
                            {
                                AnswerQuestions();
                            }
                        }
                        else
                        {
                            // Without a scrollbar, the scroll checks are skipped and answering
                            // begins at once.
                            AnswerQuestions();
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                // The debug dump indexes the question list with Test_curQuestionIndex, so in debug
                // an out-of-range index throws here and escapes this handler.
                if (_debug)
                {
                    _logger.Warning(string.Format("@@@@ Debug  Output Below @@@@ "));
                    _logger.Error(string.Format("@@@@ DEBUG @@@@ List Counts --  _correctAnswerIndex {0} -- _inCorrectAnswerIndex {1} -- _workingAnswerList {2} -- _tempOrderingList {3}", _correctAnswerIndex.Count, _inCorrectAnswerIndex.Count, _workingAnswerList.Count, _tempOrderingList.Count));

                    _logger.Error(string.Format("@@@@ Debug @@@@ Question Number ({0})", Test_curQuestionIndex));
                    _logger.Error(string.Format("@@@@ Debug @@@@ Question Type ({0})", Test_questionDataList[Test_curQuestionIndex].QuestionType));
                    _logger.Error(string.Format("@@@@ Debug @@@@ Question Text ({0})", Test_questionDataList[Test_curQuestionIndex].QuestionText));
                    _logger.Error(string.Format("@@@@ Debug @@@@ Test_curQuestionAttempts ({0})", Test_curQuestionAttempts));
                }
                // Logged against the state and interaction read at the time of the failure.
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>
        /// Interaction 0 checks the flow and the AllIncorrect rule; interaction 1 clears the
        /// per-question flags before the next question.
        /// </summary>
        [State(3)]
        public void State_Correct()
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
                    base.State_Correct();
                }
                catch (Exception ex)
                {
                    _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        //When you are back into the interaction that you do your automation work, stop the state manager
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        // In AllIncorrect, reaching Correct without first passing through an
                        // incorrect state fails the test. State_FirstIncorrect sets
                        // _passedThroughIncorrectFirst for that mode.
                        if (_automation.TestMode == TestModes.AllIncorrect && _passedThroughIncorrectFirst == false)
                        {
                            _logger.Error(string.Format("Test FAILED in TestMode = {0}. The selected answer was correct and should have been selected incorrectly first. " +
                                                       "State = {1} -- QuestionNum = {2} -- Dataset = {3} -- " +
                                                        ""
                                                        , _automation.TestMode
                                                        , StateManager.State
                                                        , Test_curQuestionIndex
                                                        , DataSet));
                            // Marks the whole run failed; later states do not undo this.
                            _passed = false;
                        }
                        break;

                    case 1:
                        // Reset so the next question's type is read fresh; the answer lists are
                        // cleared separately at the start of AnswerQuestions, and
                        // _switchMulitpleCorrect is left as it is.
                        _typeOfQuestion = "Not Assigned Yet";
                        _numberOfTimesToPickChoice = 0;
                        _forcedToAnswerCorrects = false;
                        _secondIncorrectAttempt = false;
                        // Cleared so the AllIncorrect check on the next question needs a new pass
                        // through the first-incorrect state.
                        _passedThroughIncorrectFirst = false;
                        break;
                }
            }
            catch (Exception e)
            {
                if (_debug)
                {
                    _logger.Warning(string.Format("@@@@ Debug  Output Below @@@@ "));
                    _logger.Error(string.Format("@@@@ DEBUG @@@@ List Counts --  _correctAnswerIndex {0} -- _inCorrectAnswerIndex {1} -- _workingAnswerList {2} -- _tempOrderingList {3}", _correctAnswerIndex.Count, _inCorrectAnswerIndex.Count, _workingAnswerList.Count, _tempOrderingList.Count));

                    _logger.Error(string.Format("@@@@ Debug @@@@ Question Number ({0})", Test_curQuestionIndex));
                    _logger.Error(string.Format("@@@@ Debug @@@@ Question Type ({0})", Test_questionDataList[Test_curQuestionIndex].QuestionType));
                    _logger.Error(string.Format("@@@@ Debug @@@@ Question Text ({0})", Test_questionDataList[Test_curQuestionIndex].QuestionText));
                    _logger.Error(string.Format("@@@@ Debug @@@@ Test_curQuestionAttempts ({0})", Test_curQuestionAttempts));
                }
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>
        /// Interaction 0 records that the first attempt failed and checks whether that was allowed;
        /// interaction 4 answers the question again.
        /// </summary>
        [State(4)]
        public void State_FirstIncorrect()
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
                    base.State_FirstIncorrect();
                }
                catch (Exception ex)
                {
                    _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        //When you are back into the interaction that you do your automation work, stop the state manager
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        // Resets the selection state so the retry selects from scratch.
                        _currentQuestionDone = false;
                        // Tells the list build on the retry to drop the answers already tried.
                        _secondIncorrectAttempt = true;
                        _selectAnswerTimesThrough = 0;

                        if (_automation.TestMode == TestModes.AllIncorrect)
                        {
                            // Only AllIncorrect records this; State_Correct checks it in that mode
                            // alone.
                            _passedThroughIncorrectFirst = true;
                        }

                        // In PassDefault every answer is meant to be correct, so reaching this
                        // state at all fails the run.
                        if (_automation.TestMode == TestModes.PassDefault)
                        {
                            _logger.Error(string.Format("Test FAILED in TestMode = {0}. An answer selected was incorrect and should have been correct. " +
                                                       "State = {1} -- QuestionNum = {2} -- Dataset = {3} -- " +
                                                        ""
                                                        , _automation.TestMode
                                                        , StateManager.State
                                                        , Test_curQuestionIndex
                                                        , DataSet));
                            _passed = false;
                        }
                        break;
                    case 4:
                        // Retry of the same question through the answering step machine, which
                        // picks up its step counter from where it stopped.
                        AnswerQuestions();
                        break;
                }
            }
            catch (Exception e)
            {
                if (_debug)
                {
                    _logger.Warning(string.Format("@@@@ Debug  Output Below @@@@ "));
                    _logger.Error(string.Format("@@@@ DEBUG @@@@ List Counts --  _correctAnswerIndex {0} -- _inCorrectAnswerIndex {1} -- _workingAnswerList {2} -- _tempOrderingList {3}", _correctAnswerIndex.Count, _inCorrectAnswerIndex.Count, _workingAnswerList.Count, _tempOrderingList.Count));
                    _logger.Error(string.Format("@@@@ Debug @@@@ Question Number ({0})", Test_curQuestionIndex));
                    _logger.Error(string.Format("@@@@ Debug @@@@ Question Type ({0})", Test_questionDataList[Test_curQuestionIndex].QuestionType));
                    _logger.Error(string.Format("@@@@ Debug @@@@ Question Text ({0})", Test_questionDataList[Test_curQuestionIndex].QuestionText));
                    _logger.Error(string.Format("@@@@ Debug @@@@ Test_curQuestionAttempts ({0})", Test_curQuestionAttempts));
                }

                // A plain error line giving the message and the automation state is written even
                // when debug is off.
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, e.Message, _automation.State));

                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>
        /// Interaction 0 ends the retry phase; interaction 5 answers the question again, this time
        /// with correct answers only.
        /// </summary>
        [State(5)]
        public void State_SecondIncorrect()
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
                    base.State_SecondIncorrect();
                }
                catch (Exception ex)
                {
                    _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        //When you are back into the interaction that you do your automation work, stop the state manager
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        // Cleared so the next list build does not drop any leading answers.
                        _secondIncorrectAttempt = false;
                        _currentQuestionDone = false;
                        _selectAnswerTimesThrough = 0;
                        break;

                    case 5:
                        // Set before AnswerQuestions runs, because SetAnswersLists, the pick count
                        // and Ordering all read this flag to switch to correct answers.
                        _forcedToAnswerCorrects = true;
                        AnswerQuestions();
                        break;
                }
            }
            catch (Exception e)
            {
                if (_debug)
                {
                    _logger.Warning(string.Format("@@@@ Debug  Output Below @@@@ "));
                    _logger.Error(string.Format("@@@@ DEBUG @@@@ List Counts --  _correctAnswerIndex {0} -- _inCorrectAnswerIndex {1} -- _workingAnswerList {2} -- _tempOrderingList {3}", _correctAnswerIndex.Count, _inCorrectAnswerIndex.Count, _workingAnswerList.Count, _tempOrderingList.Count));
                    _logger.Error(string.Format("@@@@ Debug @@@@ Question Number ({0})", Test_curQuestionIndex));
                    _logger.Error(string.Format("@@@@ Debug @@@@ Question Type ({0})", Test_questionDataList[Test_curQuestionIndex].QuestionType));
                    _logger.Error(string.Format("@@@@ Debug @@@@ Question Text ({0})", Test_questionDataList[Test_curQuestionIndex].QuestionText));
                    _logger.Error(string.Format("@@@@ Debug @@@@ Test_curQuestionAttempts ({0})", Test_curQuestionAttempts));
                }
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>
        /// Interaction 2 re-enters the answering step machine; this is where the multiple-correct
        /// deselect and reselect steps run after too many answers were chosen.
        /// </summary>
        [State(6)]
        public void State_ChangeNumAnswers()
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
                    base.State_ChangeNumAnswers();
                }
                catch (Exception ex)
                {
                    _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        //When you are back into the interaction that you do your automation work, stop the state manager
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;

                    case 2:
                        // Continues with whichever _switchMulitpleCorrect step was left behind,
                        // usually the deselect step after picking one too many.
                        AnswerQuestions();
                        break;
                }
            }
            catch (Exception e)
            {
                if (_debug)
                {
                    _logger.Warning(string.Format("@@@@ Debug  Output Below @@@@ "));
                    _logger.Error(string.Format("@@@@ DEBUG @@@@ List Counts --  _correctAnswerIndex {0} -- _inCorrectAnswerIndex {1} -- _workingAnswerList {2} -- _tempOrderingList {3}", _correctAnswerIndex.Count, _inCorrectAnswerIndex.Count, _workingAnswerList.Count, _tempOrderingList.Count));
                    _logger.Error(string.Format("@@@@ Debug @@@@ Question Number ({0})", Test_curQuestionIndex));
                    _logger.Error(string.Format("@@@@ Debug @@@@ Question Type ({0})", Test_questionDataList[Test_curQuestionIndex].QuestionType));
                    _logger.Error(string.Format("@@@@ Debug @@@@ Question Text ({0})", Test_questionDataList[Test_curQuestionIndex].QuestionText));
                    _logger.Error(string.Format("@@@@ Debug @@@@ Test_curQuestionAttempts ({0})", Test_curQuestionAttempts));
                }
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>
        /// Interaction 3 runs the end-of-run sequence: verify, log, post, then hand over. Each step
        /// happens on a separate call, counted by the automation's State value.
        /// </summary>
        [State(7)]
        public void State_LetsGo()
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
                    base.State_LetsGo();
                }
                catch (Exception ex)
                {
                    _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        //When you are back into the interaction that you do your automation work, stop the state manager
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;

                    //When you make decision, stop the state manager
                    case 3:
                        if (_debug)
                        {
                            // Reminder in the log that debug output is still switched on.
                            _logger.Warning(string.Format("@@@@ DEBUG @@@@ TURN OFF DEBUG"));
                        }

                        //After work needs to be done for this activity, call the following to end this state
                        //This makes it generic and can be copied to other activities
                        if (!_posted)
                        {
                            // One step per call: State 0 lets VerifyFlowAtEnd revise the result, 1
                            // logs it, 2 posts it, and 3 marks it posted. Starting from State 0,
                            // the fourth call sets _posted and the fifth calls AutomationLetsGo.
                            switch (_automation.State)
                            {
                                case 0: _passed = _automation.VerifyFlowAtEnd(_passed); _automation.State += 1; break;
                                case 1: _logger.Info("Final result: " + _passed + " TestMode: " + _automation.TestMode.ToString() + " Dataset: " + DataSet, false); _automation.State += 1; break;
                                case 2: _automation.PostFinalResult(_passed); _automation.State += 1; break;
                                case 3: _posted = true; break;
                            }
                        }
                        else
                        {
                            // Reached on every call after posting; the run is handed back to the
                            // automation.
                            _automation.AutomationLetsGo(this);
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                if (_debug)
                {
                    _logger.Warning(string.Format("@@@@ Debug  Output Below @@@@ "));
                    _logger.Debug(string.Format("@@@@ DEBUG @@@@ List Counts --  _correctAnswerIndex {0} -- _inCorrectAnswerIndex {1} -- _workingAnswerList {2} -- _tempOrderingList {3}", _correctAnswerIndex.Count, _inCorrectAnswerIndex.Count, _workingAnswerList.Count, _tempOrderingList.Count));
                }
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>
        /// Reward screen state; the only automation action is to hand over to AutomationLetsGo at
        /// interaction 53, and no flow check is made here.
        /// </summary>
        [State(-9999)]
        public void RewardScreenState()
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
                    base.RewardScreenState();
                }
                catch (Exception ex)
                {
                    _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 53:
                        _automation.AutomationLetsGo(this);
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        // All activity methods called within the code must be in the code.  
        private void AnswerQuestions()
        {
            // Step machine for answering one question: each call runs exactly one step of
            // _switchAnswerQuestions, and a step may need many calls before it advances. It is
            // called from the question, first-incorrect, second-incorrect and change-answers
            // states, which share all of its fields, so a question answered across several states
            // resumes with the same counters.
            int answerCounter;

            // Steps 0 to 3 run in order, and step 3 returns to 0, so the machine is ready for the
            // next question or retry.
            switch (_switchAnswerQuestions)
            {
                case 0:
                    if (_debug)
                    {
                        _logger.Warning(string.Format("@@@@ Debug  Output Below @@@@ "));
                        _logger.Debug(string.Format("@@@@ Debug @@@@ Question Number ({0})", Test_curQuestionIndex));
                        _logger.Debug(string.Format("@@@@ Debug @@@@ Question Type ({0})", Test_questionDataList[Test_curQuestionIndex].QuestionType));
                        _logger.Debug(string.Format("@@@@ Debug @@@@ Question Text ({0})", Test_questionDataList[Test_curQuestionIndex].QuestionText));
                        _logger.Debug(string.Format("@@@@ Debug @@@@ Test_curQuestion ({0})", Test_curQuestion));
                        _logger.Debug(string.Format("@@@@ Debug @@@@ Test_curQuestionAttempts ({0})", Test_curQuestionAttempts));

                        for (answerCounter = 0; answerCounter < Test_questionDataList[Test_curQuestionIndex].Answers.Count; answerCounter++)
                        {
                            _logger.Debug(string.Format("@@@@ Debug @@@@ Answer {0} = {1}", answerCounter, Test_questionDataList[Test_curQuestionIndex].Answers[answerCounter].ToString()));
                        }
                        for (answerCounter = 0; answerCounter < Test_questionDataList[Test_curQuestionIndex].CorrectAnswers.Count; answerCounter++)
                        {
                            _logger.Debug(string.Format("@@@@ Debug @@@@ Correct answers {0} = {1}", answerCounter, Test_questionDataList[Test_curQuestionIndex].CorrectAnswers[answerCounter].ToString()));
                        }
                        for (answerCounter = 0; answerCounter < Test_questions[Test_curQuestionIndex].CorrectAnswers.Count; answerCounter++)
                        {
                            _logger.Debug(string.Format("@@@@ Debug @@@@ Correct answers index numbers {0} = {1}", answerCounter, Test_questions[Test_curQuestionIndex].CorrectAnswers));
                        }

                        _logger.Debug(string.Format("@@@@ Debug @@@@ _forcedToAnswerCorrects {0}", _forcedToAnswerCorrects));
                        _logger.Debug(string.Format("@@@@ Debug @@@@ TestMode {0}", _automation.TestMode));
                        _logger.Debug(string.Format("@@@@ Debug @@@@ Dataset {0}", DataSet));
                        _logger.Debug(string.Format("@@@@ Debug @@@@ Break Point @@@@ Debug @@@@"));
                    }

                    // Starts the timer that sequence questions wait on before their first drag.
                    _startTime = _dateTime.Now;
                    // On a later attempt, the submit button is pressed and released first, which
                    // takes two calls, and only the call after that resets the state; on a first
                    // attempt the reset happens in this same call.
                    if (Test_curQuestionAttempts > 1)
                    {
                        if (!_clickedOnSubmitButton)
                        {
                            ClickSubmitButton();
                        }
                        else
                        {
                            _clickedOnSubmitButton = false;
                            _currentQuestionDone = false;
                            _selectAnswerTimesThrough = 0;
                            // The three lists are cleared here because SetAnswersLists only
                            // appends to them.
                            _correctAnswerIndex.Clear();
                            _inCorrectAnswerIndex.Clear();
                            _workingAnswerList.Clear();
                            // Moves on to building the answer lists on the next call.
                            _switchAnswerQuestions = 1;
                        }
                    }
                    else
                    {
                        _clickedOnSubmitButton = false;
                        _currentQuestionDone = false;
                        _selectAnswerTimesThrough = 0;
                        _correctAnswerIndex.Clear();
                        _inCorrectAnswerIndex.Clear();
                        _workingAnswerList.Clear();
                        _switchAnswerQuestions = 1;
                    }
                    break;

                // Builds the answer lists for this attempt and trims answers already used,
                // according to the state left by earlier attempts.
                case 1:
                    if (_debug)
                    {
                        _logger.Debug(string.Format("@@@@ DEBUG @@@@ AnswerQuestions() -- _switchQuestions Case 1: "));
                        _logger.Debug(string.Format("@@@@ DEBUG @@@@ AnswerQuestions() -- Type of Question ({0})", Test_questionDataList[Test_curQuestionIndex].QuestionType));
                    }

                    // Get question type.
                    _typeOfQuestion = Test_questionDataList[Test_curQuestionIndex].QuestionType;
                    // Fills the lists in the order the mode needs; the trims below rely on
                    // incorrect answers being placed before correct ones in the working list.
                    SetAnswersLists(Test_curQuestionIndex);

                    // After the pick-too-many step, the list is rebuilt and trimmed so the
                    // deselect step lands on an answer clicked before. For example, with five
                    // answers and correct {1,3}, the pick-too-many pass clicked 0, 2 and 4. The
                    // rebuilt [0,2,4,1,3] loses two entries, leaving [4,1,3], so the single
                    // deselect click goes to 4.
                    if (((_typeOfQuestion == "multiple correct") || (_typeOfQuestion == "multiple supporting details")) && (_switchMulitpleCorrect == 3))
                    {
                        for (answerCounter = 0; answerCounter < _correctAnswerIndex.Count; answerCounter++)
                        {
                            _workingAnswerList.RemoveAt(0);
                        }
                    }

                    // On the retry after a first incorrect, the answers tried on the first attempt
                    // are dropped. For example, with AllIncorrect and four answers where only 2 is
                    // correct, the list [0,1,3,2] becomes [1,3,2], so the retry clicks 1 instead
                    // of 0 again.
                    if (_secondIncorrectAttempt && (_typeOfQuestion != "sequence") && (!_forcedToAnswerCorrects))
                    {
                        if ((_typeOfQuestion == "multiple correct") || (_typeOfQuestion == "multiple supporting details"))
                        {
                            for (answerCounter = 0; answerCounter < _correctAnswerIndex.Count; answerCounter++)
                            {
                                _workingAnswerList.RemoveAt(0);
                            }
                        }
                        else
                        {
                            // Removes one entry; if the list were empty, RemoveAt would throw and
                            // the calling state handler's outer catch would log it.
                            _workingAnswerList.RemoveAt(0);
                        }
                    }

                    // Moves on to the selection step on the next call.
                    _switchAnswerQuestions = 2;
                    break;

                // Works out how many answers to select, then performs one selection action per
                // call until the count is reached or the question is otherwise finished.
                case 2:
                    // AllIncorrect aims for a wrong answer: one pick for single-answer types, and
                    // for multiple-correct the correct count, capped by the list length. For
                    // example, two correct with only one entry left gives one pick.
                    if (_automation.TestMode == TestModes.AllIncorrect)
                    {
                        if (_forcedToAnswerCorrects)
                        {
                            _numberOfTimesToPickChoice = _correctAnswerIndex.Count;
                        }
                        else
                        {
                            if ((_typeOfQuestion == "multiple correct") || (_typeOfQuestion == "multiple supporting details"))
                            {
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
                    else if (_automation.TestMode == TestModes.FailQuestionAnytime)
                    {
                        // FailQuestionAnytime decides per question: when GetAnswer returns true
                        // for this question's index, it picks like PassDefault; otherwise it picks
                        // like AllIncorrect.
                        if (_automation.GetAnswer(Test_curQuestionIndex.ToString()))
                        {
                            _numberOfTimesToPickChoice = _correctAnswerIndex.Count;
                        }
                        else
                        {
                            if (_forcedToAnswerCorrects)
                            {
                                _numberOfTimesToPickChoice = _correctAnswerIndex.Count;
                            }
                            else
                            {
                                if ((_typeOfQuestion == "multiple correct") || (_typeOfQuestion == "multiple supporting details"))
                                {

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
                    }
                    else
                    {
                        // Every other mode, PassDefault included, selects exactly as many answers
                        // as are correct.
                        _numberOfTimesToPickChoice = _correctAnswerIndex.Count;
                    }

                    // Once a selection routine marks the question done, the next call switches to
                    // submit.
                    if (!_currentQuestionDone)
                    {
                        if ((_typeOfQuestion == "multiple choice") ||
                            (_typeOfQuestion == "supporting detail"))
                        {
                            // Each pick takes two calls in MulitpleChoice, a click and then a
                            // release; only the release counts the pick and removes the answer
                            // from the list.
                            if (_selectAnswerTimesThrough < _numberOfTimesToPickChoice)
                            {
                                // The index passed is always the front of the working list, which
                                // is the entry MulitpleChoice removes on release.
                                MulitpleChoice(Test_curQuestionIndex, _workingAnswerList[0]);
                            }
                            else
                            {
                                _currentQuestionDone = true;
                            }
                        }

                        if ((_typeOfQuestion == "multiple correct") ||
                            (_typeOfQuestion == "multiple supporting details"))
                        {
                            // Sub-steps for questions where several answers can be chosen; the
                            // step reached after pick-too-many is kept across attempts on purpose,
                            // so later calls deselect and reselect.
                            switch (_switchMulitpleCorrect)
                            {
                                case 0:
                                    _logger.Info(string.Format("@@@@ DEBUG @@@@ _typeOfQuestion == MultipleCorrect || Supporting_Details -- _switchMulitpleCorrect Case 0: Determine TestMode ({0})", _automation.TestMode), false);
                                    if (_debug)
                                    {
                                        _logger.Debug(string.Format("@@@@ DEBUG @@@@ _switchMulitpleCorrect -- _selectAnswerTimesThrough ({0})", _selectAnswerTimesThrough));
                                        _logger.Debug(string.Format("@@@@ DEBUG @@@@ _switchMulitpleCorrect -- _numberOfTimesToPickChoice ({0})", _numberOfTimesToPickChoice));
                                        _logger.Debug(string.Format("@@@@ DEBUG @@@@ _switchMulitpleCorrect -- _workingAnswerList.Count ({0})", _workingAnswerList.Count));
                                    }
                                    // PassDefault, and FailQuestionAnytime when this question is
                                    // to pass, go to plain selection. AllIncorrect, and
                                    // FailQuestionAnytime when it is to fail, go to pick-too-many.
                                    // In any other mode neither check matches, and the step stays
                                    // at 0.
                                    if ((_automation.TestMode == TestModes.PassDefault) ||
                                        (_automation.TestMode == TestModes.FailQuestionAnytime && _automation.GetAnswer(Test_curQuestionIndex.ToString())))
                                    {
                                        _switchMulitpleCorrect = 1;
                                    }
                                    if ((_automation.TestMode == TestModes.AllIncorrect) ||
                                        (_automation.TestMode == TestModes.FailQuestionAnytime && !_automation.GetAnswer(Test_curQuestionIndex.ToString())))
                                    {
                                        _switchMulitpleCorrect = 2;
                                    }
                                    break;

                                case 1: //AllCorrects Pick correct number
                                    _logger.Info(string.Format("@@@@ DEBUG @@@@ _typeOfQuestion == MultipleCorrect || Supporting_Details -- _switchMulitpleCorrect Case 1: AllCorrect select correct number of answers", _automation.TestMode), false);
                                    if (_debug)
                                    {
                                        _logger.Debug(string.Format("@@@@ DEBUG @@@@ _switchMulitpleCorrect -- _selectAnswerTimesThrough ({0})", _selectAnswerTimesThrough));
                                        _logger.Debug(string.Format("@@@@ DEBUG @@@@ _switchMulitpleCorrect -- _numberOfTimesToPickChoice ({0})", _numberOfTimesToPickChoice));
                                        _logger.Debug(string.Format("@@@@ DEBUG @@@@ _switchMulitpleCorrect -- _workingAnswerList.Count ({0})", _workingAnswerList.Count));
                                    }
                                    // Selects the correct count and then returns to step 0, ready
                                    // for the next question.
                                    if (_selectAnswerTimesThrough < _numberOfTimesToPickChoice)
                                    {
                                        MultipleCorrect(Test_curQuestionIndex, _workingAnswerList[0]);
                                    }
                                    else
                                    {
                                        _currentQuestionDone = true;
                                        _switchMulitpleCorrect = 0;
                                    }
                                    break;

                                case 2: //AllIncorrect and Pick Too Many
                                    _logger.Info(string.Format("@@@@ DEBUG @@@@ _typeOfQuestion == MultipleCorrect || Supporting_Details -- AllIncorrect -- _switchMulitpleCorrect Case 2: Pick one too many answers", _automation.TestMode), false);
                                    if (
                                        _debug)
                                    {
                                        _logger.Debug(string.Format("@@@@ DEBUG @@@@ _switchMulitpleCorrect -- _selectAnswerTimesThrough ({0})", _selectAnswerTimesThrough));
                                        _logger.Debug(string.Format("@@@@ DEBUG @@@@ _switchMulitpleCorrect -- _numberOfTimesToPickChoice ({0})", _numberOfTimesToPickChoice));
                                        _logger.Debug(string.Format("@@@@ DEBUG @@@@ _switchMulitpleCorrect -- _workingAnswerList.Count ({0})", _workingAnswerList.Count));
                                    }
                                    // One extra pick beyond the count. With two correct answers
                                    // and the list [0,2,4,1,3], three picks click 0, 2 and 4.
                                    if (_selectAnswerTimesThrough < (_numberOfTimesToPickChoice + 1))
                                    {
                                        MultipleCorrect(Test_curQuestionIndex, _workingAnswerList[0]);
                                    }
                                    else
                                    {
                                        _currentQuestionDone = true;
                                        _switchMulitpleCorrect = 3;
                                        // Picking too many should lead the activity into state 6,
                                        // interaction 0, so that key is added to the expected flow
                                        // the first time this happens.
                                        if (!_automation.Flow.ContainsKey($"{6}.{0}"))
                                            _automation.Flow.Add($"{6}.{0}", false);
                                    }
                                    break;

                                case 3: //AllIncorrect and Pick Too Many Deselect one
                                    _logger.Info(string.Format("@@@@ DEBUG @@@@ _typeOfQuestion == MultipleCorrect || Supporting_Details -- AllIncorrect -- _switchMulitpleCorrect Case 3: Deselect one answer", _automation.TestMode), false);
                                    if (
                                        _debug)
                                    {
                                        _logger.Debug(string.Format("@@@@ DEBUG @@@@ _switchMulitpleCorrect -- _selectAnswerTimesThrough ({0})", _selectAnswerTimesThrough));
                                        _logger.Debug(string.Format("@@@@ DEBUG @@@@ _switchMulitpleCorrect -- _numberOfTimesToPickChoice ({0})", _numberOfTimesToPickChoice));
                                        _logger.Debug(string.Format("@@@@ DEBUG @@@@ _switchMulitpleCorrect -- _workingAnswerList.Count ({0})", _workingAnswerList.Count));
                                    }
                                    // A single click on the front of the rebuilt, trimmed list,
                                    // meant to undo one earlier pick.
                                    if (_selectAnswerTimesThrough < 1)
                                    {
                                        MultipleCorrect(Test_curQuestionIndex, _workingAnswerList[0]);
                                    }
                                    else
                                    {
                                        _currentQuestionDone = true;
                                        _switchMulitpleCorrect = 4;
                                    }
                                    break;

                                case 4:  //AllIncorrect and Pick Too Many  Select Correct Number
                                    _logger.Info(string.Format("@@@@ DEBUG @@@@ _typeOfQuestion == MultipleCorrect || Supporting_Details -- AllIncorrect -- _switchMulitpleCorrect Case 4: Pick remaning answers", _automation.TestMode), false);
                                    if (
                                        _debug)
                                    {
                                        _logger.Debug(string.Format("@@@@ DEBUG @@@@ _switchMulitpleCorrect -- _selectAnswerTimesThrough ({0})", _selectAnswerTimesThrough));
                                        _logger.Debug(string.Format("@@@@ DEBUG @@@@ _switchMulitpleCorrect -- _numberOfTimesToPickChoice ({0})", _numberOfTimesToPickChoice));
                                        _logger.Debug(string.Format("@@@@ DEBUG @@@@ _switchMulitpleCorrect -- _workingAnswerList.Count ({0})", _workingAnswerList.Count));
                                    }
                                    // Reselects up to the pick count after the deselect, then
                                    // returns to step 0.
                                    if (_selectAnswerTimesThrough < _numberOfTimesToPickChoice)
                                    {
                                        MultipleCorrect(Test_curQuestionIndex, _workingAnswerList[0]);
                                    }
                                    else
                                    {
                                        _currentQuestionDone = true;
                                        _switchMulitpleCorrect = 0;
                                    }
                                    break;
                            }
                        }

                        // Sequence questions are answered by dragging answers into place one slot
                        // at a time, with a pause of waitTimeBeforeAction between drags.
                        if (_typeOfQuestion == "sequence")
                        {
                            if ((_dateTime.Now - _startTime).TotalMilliseconds > waitTimeBeforeAction)
                            {
                                // Each call works on slot _selectAnswerTimesThrough; Ordering
                                // increments it once the slot is already right or a drag has
                                // finished.
                                if (_selectAnswerTimesThrough < Test_questions[Test_curQuestionIndex].AllAnswers.Count)
                                {
                                    Ordering(Test_curQuestionIndex, _selectAnswerTimesThrough);
                                    // Zeroed on every Ordering call, so the count after a full
                                    // pass starts from zero.
                                    _dragToOrderNumberCorrect = 0;
                                }
                                else
                                {
                                    if ((_automation.TestMode == TestModes.PassDefault)
                                        || (_automation.TestMode == TestModes.FailQuestionAnytime
                                        && _automation.GetAnswer(Test_curQuestionIndex.ToString())))
                                    {
                                        // Counts the slots whose response value equals their
                                        // position. For example, ResponseAnswers [0,2,1] matches
                                        // only at slot 0, so the count is 1 out of 3.
                                        for (answerCounter = 0; answerCounter < Test_questions[Test_curQuestionIndex].ResponseAnswers.Count; answerCounter++)
                                        {
                                            if (answerCounter == Test_questions[Test_curQuestionIndex].ResponseAnswers[answerCounter])
                                            {
                                                _dragToOrderNumberCorrect++;
                                            }
                                        }
                                        // With every slot in place the question is done; otherwise
                                        // the pass restarts at slot 0 and runs again.
                                        if (_dragToOrderNumberCorrect == Test_questions[Test_curQuestionIndex].ResponseAnswers.Count)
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
                                        // In wrong-answer modes, one pass of drags ends the
                                        // question without checking the order.
                                        _currentQuestionDone = true;
                                    }
                                }

                            }
                        }

                    }
                    else
                    {
                        // Selection finished, so the next call presses submit.
                        _switchAnswerQuestions = 3;
                    }

                    break;

                // Presses and releases submit over two calls, then clears the scroll flags so the
                // next question scrolls again, and returns to step 0.
                case 3:
                    if (_debug)
                    {
                        _logger.Debug(string.Format("@@@@ DEBUG @@@@ AnswerQuestions() -- _switchQuestions Case 5: Click on ready button"));
                    }

                    if (!_clickedOnSubmitButton)
                    {
                        ClickSubmitButton();
                    }
                    else
                    {
                        _clickedOnSubmitButton = false;
                        _scrolledDown = false;
                        _scrollUp = false;
                        _switchAnswerQuestions = 0;
                    }
                    break;
            }
        }

        /// <summary>
        /// Two-call selection for single-answer questions: the first call clicks the answer sprite,
        /// and the next call, seeing the click still in progress, releases the button, removes the
        /// answer from the front of the working list and counts the pick.
        /// </summary>
        private void MulitpleChoice(int questionNumber, int indexValue)
        {
            // Recorded before the click so the log shows where the targeted sprite sits.
            _currentSelectedSpriteYLocation = Test_questions[questionNumber].AllAnswers[indexValue].ScreenLocation.Y;
            _logger.Info(string.Format("@@@@ DEBUG @@@@ selectAnswer -- MulitpleChoice -- _currentSelectedSpriteYLocation {0}", _currentSelectedSpriteYLocation), false);
            if (_automation.Controller.IsProcessingClick == true)
            {
                _automation.Controller.ReleaseMouseButton(0, true);
                // Removing the front entry moves the next answer into place for the following
                // pick.
                _workingAnswerList.RemoveAt(0);
                _selectAnswerTimesThrough++;
                _logger.Info(string.Format("@@@@ DEBUG @@@@ selectAnswer -- MulitpleChoice -- Release Mouse from answer sprite index value {0} -- TestMode ({1})", indexValue, _automation.TestMode), false);
            }
            else
            {
                _logger.Info(string.Format("@@@@ DEBUG @@@@ selectAnswer -- MulitpleChoice -- Click on answer sprite index value {0} -- TestMode ({1})", indexValue, _automation.TestMode), false);
                _automation.Controller.ClickOnSprite(Test_questions[questionNumber].AllAnswers[indexValue], true);
            }
        }

        /// <summary>
        /// Same two-call click and release as MulitpleChoice, used for questions where several
        /// answers can be chosen; the pick count and list removal happen on release.
        /// </summary>
        private void MultipleCorrect(int questionNumber, int indexValue)    
        {
            _logger.Info(string.Format("@@@@ DEBUG @@@@ selectAnswer -- MultipleCorrect -- _currentSelectedSpriteYLocation {0}", _currentSelectedSpriteYLocation), false);
            _currentSelectedSpriteYLocation = Test_questions[questionNumber].AllAnswers[indexValue].ScreenLocation.Y;
            if (_automation.Controller.IsProcessingClick == true)
            {
                if (_debug)
                {
                    _logger.Debug(string.Format("@@@@ DEBUG @@@@ selectAnswer -- MultipleCorrect -- Release Mouse from answer sprite index value {0} -- TestMode ({1})", indexValue, _automation.TestMode));
                }
                _automation.Controller.ReleaseMouseButton(0, true);
                _selectAnswerTimesThrough++;
                // The front entry is the one just clicked, because every caller passes
                // _workingAnswerList[0].
                _workingAnswerList.RemoveAt(0);
            }
            else
            {
                _logger.Info(string.Format("@@@@ DEBUG @@@@ selectAnswer -- MultipleCorrect -- Click on answer sprite index value {0} -- TestMode ({1})", indexValue, _automation.TestMode), false);
                _automation.Controller.ClickOnSprite(Test_questions[questionNumber].AllAnswers[indexValue], true);
            }
        }

        /// <summary>
        /// Moves the answer that belongs in slot indexValue into that slot with a mouse drag, over
        /// several calls. Step 0 finds where things are, step 1 computes the centres of the start
        /// and target sprites, and step 2 presses, walks and releases.
        /// </summary>
        private void Ordering(int questionNumber, int indexValue)
        {
            switch (_switchDragToOrder)
            {
                case 0:
                    _logger.Info(string.Format("@@@@ DEBUG @@@@ CASE 0 of Ordering() -- Determine if current selection is in the correct position."), false);
                    // A slot whose response value already equals its position needs no drag and is
                    // only counted.
                    if (indexValue != Test_questions[questionNumber].ResponseAnswers[indexValue])
                    {
                        // Scans every position: the one holding indexValue becomes the correct
                        // start, and every other position overwrites the incorrect start. For
                        // example, with ResponseAnswers [2,0,1] and slot 0, the correct start is 1
                        // and the incorrect start ends at 2.
                        for (int i = 0; i < Test_questions[questionNumber].ResponseAnswers.Count; i++)
                        {
                            if (indexValue == Test_questions[questionNumber].ResponseAnswers[i])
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
                            for (int i = 0; i < Test_questions[questionNumber].ResponseAnswers.Count; i++)
                            {
                                _logger.Debug(string.Format("@@@@ DEBUG @@@@ Ordering -- ResponseAnswers List Order {0}", Test_questions[questionNumber].ResponseAnswers[i]));
                            }
                            _logger.Debug(string.Format("@@@@ DEBUG @@@@ Ordering -- Working from Index Value {0} (passed from interaction 3.3). This will be the _endPoint", indexValue));
                            _logger.Debug(string.Format("@@@@ DEBUG @@@@ Ordering -- _dragToOrderCorrectIndexLocation {0}. This will be the _begin point.", _dragToOrderCorrectAnswerCurrentIndexLocation));
                            _logger.Debug(string.Format("@@@@ DEBUG @@@@ _dragToOrderIncorrectIndexLocation {0}", _dragToOrderIncorrectAnswerCurrentIndexLocation));
                        }
                        _switchDragToOrder = 1;
                    }
                    else
                    {
                        // Already in place: the drag state is reset and the slot counted, without
                        // any mouse action.
                        _mouseWalkDone = false;
                        _mousePressedWalkToPoint = false;
                        _dragToOrderCorrectAnswerCurrentIndexLocation = 0;
                        _dragToOrderIncorrectAnswerCurrentIndexLocation = 0;
                        _switchDragToOrder = 0;
                        _selectAnswerTimesThrough++;
                    }
                    break;

                case 1:
                    _logger.Info(string.Format("@@@@ Automation INFO @@@@ CASE 1 of Ordering()"), false);
                    // Correct answers drag from where the wanted answer sits. Wrong answers drag
                    // from the other scanned position into the slot, so the order stays wrong.
                    if (_automation.TestMode == TestModes.PassDefault || _forcedToAnswerCorrects)
                    {
                        // The point is the middle of the sprite: X comes from its rectangle's left
                        // edge plus half its width, and Y from its screen location plus half its
                        // height.
                        _beginPoint = new Point(Test_questions[questionNumber].AllAnswers[_dragToOrderCorrectAnswerCurrentIndexLocation].ScreenRect.X + (Test_questions[questionNumber].AllAnswers[_dragToOrderCorrectAnswerCurrentIndexLocation].ScreenRect.Width / 2),
                            Test_questions[questionNumber].AllAnswers[_dragToOrderCorrectAnswerCurrentIndexLocation].ScreenLocation.Y + (Test_questions[questionNumber].AllAnswers[_dragToOrderCorrectAnswerCurrentIndexLocation].ScreenRect.Height / 2));
                        _endPoint = new Point(Test_questions[questionNumber].AllAnswers[indexValue].ScreenRect.X + (Test_questions[questionNumber].AllAnswers[indexValue].ScreenRect.Width / 2),
                            Test_questions[questionNumber].AllAnswers[indexValue].ScreenLocation.Y + (Test_questions[questionNumber].AllAnswers[indexValue].ScreenRect.Height / 2));
                    }
                    if (_automation.TestMode == TestModes.AllIncorrect && !_forcedToAnswerCorrects)
                    {
                        _beginPoint = new Point(Test_questions[questionNumber].AllAnswers[_dragToOrderIncorrectAnswerCurrentIndexLocation].ScreenRect.X + (Test_questions[questionNumber].AllAnswers[_dragToOrderIncorrectAnswerCurrentIndexLocation].ScreenRect.Width / 2),
                            Test_questions[questionNumber].AllAnswers[_dragToOrderIncorrectAnswerCurrentIndexLocation].ScreenLocation.Y + (Test_questions[questionNumber].AllAnswers[_dragToOrderIncorrectAnswerCurrentIndexLocation].ScreenRect.Height / 2));
                        _endPoint = new Point(Test_questions[questionNumber].AllAnswers[indexValue].ScreenRect.X + (Test_questions[questionNumber].AllAnswers[indexValue].ScreenRect.Width / 2),
                            Test_questions[questionNumber].AllAnswers[indexValue].ScreenLocation.Y + (Test_questions[questionNumber].AllAnswers[indexValue].ScreenRect.Height / 2));
                    }

                    // Per-question mode: a passing question, or a forced retry, drags the correct
                    // answer; otherwise the wrong one.
                    if (_automation.TestMode == TestModes.FailQuestionAnytime)
                    {
                        if (_automation.GetAnswer(Test_curQuestionIndex.ToString()) || _forcedToAnswerCorrects)
                        {
                            _beginPoint = new Point(Test_questions[questionNumber].AllAnswers[_dragToOrderCorrectAnswerCurrentIndexLocation].ScreenRect.X + (Test_questions[questionNumber].AllAnswers[_dragToOrderCorrectAnswerCurrentIndexLocation].ScreenRect.Width / 2),
                            Test_questions[questionNumber].AllAnswers[_dragToOrderCorrectAnswerCurrentIndexLocation].ScreenLocation.Y + (Test_questions[questionNumber].AllAnswers[_dragToOrderCorrectAnswerCurrentIndexLocation].ScreenRect.Height / 2));
                            _endPoint = new Point(Test_questions[questionNumber].AllAnswers[indexValue].ScreenRect.X + (Test_questions[questionNumber].AllAnswers[indexValue].ScreenRect.Width / 2),
                                Test_questions[questionNumber].AllAnswers[indexValue].ScreenLocation.Y + (Test_questions[questionNumber].AllAnswers[indexValue].ScreenRect.Height / 2));
                        }
                        else
                        {
                            _beginPoint = new Point(Test_questions[questionNumber].AllAnswers[_dragToOrderIncorrectAnswerCurrentIndexLocation].ScreenRect.X + (Test_questions[questionNumber].AllAnswers[_dragToOrderIncorrectAnswerCurrentIndexLocation].ScreenRect.Width / 2),
                            Test_questions[questionNumber].AllAnswers[_dragToOrderIncorrectAnswerCurrentIndexLocation].ScreenLocation.Y + (Test_questions[questionNumber].AllAnswers[_dragToOrderIncorrectAnswerCurrentIndexLocation].ScreenRect.Height / 2));
                            _endPoint = new Point(Test_questions[questionNumber].AllAnswers[indexValue].ScreenRect.X + (Test_questions[questionNumber].AllAnswers[indexValue].ScreenRect.Width / 2),
                                Test_questions[questionNumber].AllAnswers[indexValue].ScreenLocation.Y + (Test_questions[questionNumber].AllAnswers[indexValue].ScreenRect.Height / 2));
                        }
                    }
                    // In a mode none of these blocks match, the points keep their values from the
                    // last drag.
                    _switchDragToOrder = 2;
                    if (_debug)
                    {
                        _logger.Debug(string.Format("@@@@ DEBUG @@@@ Ordering -- moving _beginPoint ({0}) ((AllAnswers Index {1})) to _endPoint({2}) ((AllAnswers Index {3}))", _beginPoint, indexValue, _endPoint, _dragToOrderCorrectAnswerCurrentIndexLocation));
                    }
                    break;

                case 2:
                    // The first call presses at the start point; later calls walk toward the
                    // target until WalkToPoint reports arrival.
                    if ((!_mousePressedWalkToPoint) && (!_mouseWalkDone))
                    {
                        _logger.Info(string.Format("@@@@ Automation INFO @@@@ CASE 2 of Ordering() -- Setting _beginPoint"), false);
                        _automation.Controller.ClickOnPoint(_beginPoint);
                        _mousePressedWalkToPoint = true;
                        _mouseWalkDone = false;
                    }
                    else if ((_mousePressedWalkToPoint) && (!_mouseWalkDone))
                    {
                        // The walk moves by 2 on each call; _beginPoint is passed by ref, so its
                        // progress is kept between calls.
                        if (_automation.Controller.WalkToPoint(ref _beginPoint, _endPoint, 2f, true))
                        {
                            _automation.Controller.ReleaseMouseButton(0, true);
                            _logger.Info(string.Format("@@@@ Automation INFO @@@@ CASE 2 of Ordering() -- Releasing Mouse"), false);
                            _mouseWalkDone = false;
                            _mousePressedWalkToPoint = false;
                            _dragToOrderCorrectAnswerCurrentIndexLocation = 0;
                            _dragToOrderIncorrectAnswerCurrentIndexLocation = 0;
                            _switchDragToOrder = 0;
                            // Counting the slot and restarting the timer makes AnswerQuestions
                            // wait waitTimeBeforeAction again before the next slot.
                            _selectAnswerTimesThrough++;
                            _startTime = _dateTime.Now;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Sorts every answer index of the question into correct or incorrect, then fills the
        /// working list in the order the mode should click them. It appends without clearing, so
        /// AnswerQuestions clears the three lists before calling it. For example, four answers with
        /// CorrectAnswers {2} give correct [2] and incorrect [0,1,3]; PassDefault then queues [2]
        /// and AllIncorrect queues [0,1,3,2].
        /// </summary>
        public void SetAnswersLists(int questionNumber)
        {
            if (_debug)
            {
                _logger.Debug(string.Format("@@@@ DEBUG @@@@ SetAnswersLists() -- Question ({0}) -- TestMode ({1}) -- Dataset ({2})", Test_curQuestionIndex, _automation.TestMode, DataSet));
            }

            // Indices run from zero to AllAnswers.Count minus one, and a question with no answers
            // leaves both lists empty.
            for (int i = 0; i < Test_questions[questionNumber].AllAnswers.Count; i++)
            {
                if (Test_questions[questionNumber].CorrectAnswers.Contains(i))
                {
                    _correctAnswerIndex.Add(i);
                }
                else
                {
                    _inCorrectAnswerIndex.Add(i);
                }
            }

            //Set up list for what TestMode is determining what answer setks are placed in the _workingAnswerList
            if (_automation.TestMode == TestModes.PassDefault)
            {
                for (int i = 0; i < _correctAnswerIndex.Count; i++)
                {
                    _workingAnswerList.Add(_correctAnswerIndex[i]);
                }
            }

            // Wrong-answer modes put incorrect answers first and correct ones after, so clicks
            // take wrong answers first; the trims in AnswerQuestions depend on this order.
            if (_automation.TestMode == TestModes.AllIncorrect)
            {
                if (_forcedToAnswerCorrects)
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

            // FailQuestionAnytime asks GetAnswer once per build: true queues only correct answers,
            // and false queues the wrong-first order unless the retry is forced to correct
            // answers.
            if (_automation.TestMode == TestModes.FailQuestionAnytime)
            {
                if (_automation.GetAnswer(Test_curQuestionIndex.ToString()))
                {
                    for (int i = 0; i < _correctAnswerIndex.Count; i++)
                    {
                        _workingAnswerList.Add(_correctAnswerIndex[i]);
                    }
                }
                else
                {
                    if (_forcedToAnswerCorrects)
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
                    // A failing question must pass through the first-incorrect, second-incorrect
                    // and change-answers states, so their interaction 0 keys are added; the
                    // ContainsKey checks keep repeated builds from adding them twice.
                    if (!_automation.Flow.ContainsKey(String.Format("{0}.{1}", 4, 0)))
                        _automation.Flow.Add(String.Format("{0}.{1}", 4, 0), false);
                    if (!_automation.Flow.ContainsKey(String.Format("{0}.{1}", 5, 0)))
                        _automation.Flow.Add(String.Format("{0}.{1}", 5, 0), false);
                    if (!_automation.Flow.ContainsKey(String.Format("{0}.{1}", 6, 0)))
                        _automation.Flow.Add(String.Format("{0}.{1}", 6, 0), false);
                }
            }

            // The debug listing shows the three lists after every build, which helps compare the
            // queue with the mode.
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
                _logger.Debug(string.Format("@@@@ DEBUG @@@@ Break Point"));
            }
        }

        /// <summary>
        /// Two-call press of the submit button: the first call clicks the sprite, and the next,
        /// while the click is in progress, releases it and sets _clickedOnSubmitButton for the
        /// caller to see and clear.
        /// </summary>
        public void ClickSubmitButton()
        {
            if (_automation.Controller.IsProcessingClick == true)
            {
                _automation.Controller.ReleaseMouseButton(0, true);
                _clickedOnSubmitButton = true;
                if (_debug)
                {
                    _logger.Debug(string.Format("@@@@ DEBUG @@@@ ClickSubmitButton -- Release Mouse -- "));
                }
            }
            else
            {
                _automation.Controller.ClickOnSprite(Test_submitQuestionButton, true);
                if (_debug)
                {
                    _logger.Debug(string.Format("@@@@ DEBUG @@@@ ClickSubmitButton -- Click on Sprite -- Ready Button --"));
                }
            }
        }

        /// <summary>
        /// Drags the scroll slider to one end over several calls; position must be "down" or "up",
        /// and any other text leaves the points unchanged.
        /// </summary>
        private void DragScrollBar(string position)
        {
            switch (_switchWalkToPointCounter)
            {
                case 0:
                    // The slider is pressed in the same call that sets the path; the button stays
                    // held until the walk finishes.
                    _automation.Controller.ClickOnSprite(Test_questionScrollPane.SliderButton, true);
                    if (position == "down")
                    {
                        // Down drags from the slider centre to the top-right corner of the down
                        // button; up drags to the bottom-right corner of the up button.
                        _beginPoint = Test_questionScrollPane.SliderButton.ScreenRect.Center;
                        _endPoint = Test_questionScrollPane.DownButton.ScreenRect.TopRight;
                    }
                    if (position == "up")
                    {
                        _beginPoint = Test_questionScrollPane.SliderButton.ScreenRect.Center;
                        _endPoint = Test_questionScrollPane.UpButton.ScreenRect.BottomRight;
                    }
                    _switchWalkToPointCounter = 1;
                    break;
                case 1:
                    // If the button is not yet reported pressed, the call does nothing and the
                    // step stays at 1, so the next call checks again.
                    if (_automation.Controller.IsMouseButtonPressed(0))
                    {
                        // Moves by 10 on each call and returns true on arrival.
                        if (_automation.Controller.WalkToPoint(ref _beginPoint, _endPoint, 10, true))
                        {
                            _automation.Controller.ReleaseMouseButton(0, false);
                            if (_debug)
                            {
                                _logger.Debug(string.Format("@@@@ DEBUG @@@@ DragScrollBar -- Scrolling {0} -- Final percentage ({1})", position, Test_questionScrollPane.ScrollPercentage));
                            }
                            if (position == "down")
                            {
                                // The scroll must end exactly at 1 after a downward drag and
                                // exactly at 0 after an upward one; any other value fails the run,
                                // but the flag is still set so answering goes on.
                                if (Test_questionScrollPane.ScrollPercentage != 1)
                                {
                                    _logger.Error(string.Format("@@@@ DEBUG @@@@ DragScrollBar -- Scrolling {0} -- Final percentage ({1}) and should be 1.0", position, Test_questionScrollPane.ScrollPercentage));
                                    _passed = false;
                                }
                                _scrolledDown = true;
                            }
                            if (position == "up")
                            {
                                if (Test_questionScrollPane.ScrollPercentage != 0)
                                {
                                    _logger.Error(string.Format("@@@@ DEBUG @@@@ DragScrollBar -- Scrolling {0} -- Final percentage ({1}) and should be 0.0", position, Test_questionScrollPane.ScrollPercentage));
                                    _passed = false;
                                }
                                _scrollUp = true;
                            }
                            // Back to step 0 so the next drag, in either direction, starts with a
                            // fresh press.
                            _switchWalkToPointCounter = 0;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Seeds the expected flow with state.interaction keys that must all be reached, each
        /// starting as false. For example, state 1 and interaction 0 give the key "1.0". Every mode
        /// expects states 1, 2, 3 and 7; AllIncorrect also expects 4 and 5. FailQuestionAnytime
        /// gets its extra keys later, from SetAnswersLists, when a question is chosen to fail. A
        /// mode other than these three registers nothing here.
        /// </summary>
        private void SetFlow()
        {
            if (_automation.TestMode == TestModes.PassDefault)
            {
                // Plain Add is used because this runs once, from the constructor, on the keys for
                // this mode.
                _automation.Flow.Add(String.Format("{0}.{1}", 1, 0), false);
                _automation.Flow.Add(String.Format("{0}.{1}", 2, 0), false);
                _automation.Flow.Add(String.Format("{0}.{1}", 3, 0), false);
                _automation.Flow.Add(String.Format("{0}.{1}", 7, 0), false);
            }

            if (_automation.TestMode == TestModes.AllIncorrect)
            {
                _automation.Flow.Add(String.Format("{0}.{1}", 1, 0), false);
                _automation.Flow.Add(String.Format("{0}.{1}", 2, 0), false);
                _automation.Flow.Add(String.Format("{0}.{1}", 3, 0), false);
                // The two incorrect states are expected here because every question is first
                // answered wrongly in AllIncorrect.
                _automation.Flow.Add(String.Format("{0}.{1}", 4, 0), false);
                _automation.Flow.Add(String.Format("{0}.{1}", 5, 0), false);
                _automation.Flow.Add(String.Format("{0}.{1}", 7, 0), false);
            }

            if (_automation.TestMode == TestModes.FailQuestionAnytime)
            {
                _automation.Flow.Add(String.Format("{0}.{1}", 1, 0), false);
                _automation.Flow.Add(String.Format("{0}.{1}", 2, 0), false);
                _automation.Flow.Add(String.Format("{0}.{1}", 3, 0), false);
                _automation.Flow.Add(String.Format("{0}.{1}", 7, 0), false);
            }
        }
    }
}
