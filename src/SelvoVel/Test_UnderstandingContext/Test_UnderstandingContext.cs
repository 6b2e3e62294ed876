/*
 * Drives an automated run of the context-clue activity by acting as a simulated user. Each state
 * method, tagged with a State attribute, first checks whether automation should end. It then runs
 * the base class's logic for that state and performs the user action for the current interaction:
 * pressing move-on, dragging an answer word into the paragraph blank, clicking a context clue, or
 * pressing the context button. Whether the right or wrong answer is given depends on the
 * automation test mode, the data set and per-question counters. The worker methods share
 * clickOnSpriteState as a two-step press/release machine, so each call advances one step. SetFlow
 * fills the expected flow, interaction 0 of each state reports to it, and the final states pass
 * the static _passed flag through VerifyFlowAtEnd and post the result once.
 */
using System;


using Lanvania.Automation.Interface;

using QuaviTix;

using ValneRex.Enum;
using ValneRex.Attributes;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.Sprites;
namespace SelvoVel.Test_UnderstandingContext
{
    /// <summary>
    /// The AutomationMode attributes list test modes for this activity test. The code below
    /// branches on these modes and also on TestModes.Expected, which SetFlow and the
    /// answer-choosing cases handle separately.
    /// </summary>
    [AutomationMode(TestModes.AllCorrect)]
    [AutomationMode(TestModes.AllIncorrect)]
    [AutomationActivityTest]
    [AutomationMode(TestModes.Expected_OneCorrect)]
    [AutomationMode(TestModes.CorrectPointOfConfusion)]
    [AutomationMode(TestModes.Expected_LittleData)]
    public class Test_UnderstandingContext:UnderstandingContext.UnderstandingContext
    {
        /// <summary>
        /// The mouse button this test presses.
        /// </summary>
        private static class MouseButton
        {
            /// <summary>
            /// Index 0 is passed to every press check, release and pressed query on the controller
            /// in this class.
            /// </summary>
            public const int Left = 0;
        }

        #region Public Variables

        /// <summary>
        /// The automation driver. The code reads its test mode, expected Flow dictionary and
        /// EndTest flag through it, and sends every simulated click and mouse release through its
        /// Controller.
        /// </summary>
        protected Lanvania.Automation.IAutomation _automation;
        /// <summary>
        /// Copied from the activity dependencies in the constructor, so test messages go to the
        /// same logger the activity uses.
        /// </summary>
        protected ILogger _logger;
        /// <summary>
        /// Only IsGUIMode is read from this, in State1 interaction 0, to decide whether instruction
        /// audio is initialised.
        /// </summary>
        private readonly Lanvania.Automation.Interface.IAutomationDetector _automationDetector;

        #endregion Public Variables

        #region Private Variables

        /// <summary>
        /// Has no storage of its own: reading returns _automation.EndTest and writing sets it, so
        /// this flag and the driver's end flag cannot disagree.
        /// </summary>
        private bool _letsGo
        {
            get
            {
                return _automation.EndTest;
            }
            set
            {
                _automation.EndTest = value;
            }
        }

        /// <summary>
        /// Stays -1 until the first state method runs; each state method copies
        /// StateManager.Interaction here before switching on it.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// Start of the current timed wait. It is set by State1.27, State2.45 and step 0 of
        /// MoreContextButton, and each waiting step compares the time elapsed since then with
        /// waitTime.
        /// </summary>
        private System.DateTime _startTime;
        /// <summary>
        /// Injected clock; every timing check reads _dateTime.Now, so the waits follow whatever
        /// time this source reports.
        /// </summary>
        private IDateTime _dateTime;

        /// <summary>
        /// Set true in State5.11 when a question number is seen for the first time. It is cleared
        /// right after the first MoveCorrectWord call for that question, so later calls in that
        /// branch go to MoveIncorrectWord.
        /// </summary>
        bool firstSentence = false;
        /// <summary>
        /// Static, so one value is shared by all instances of this class in the process. Every
        /// failed check only sets it false; it changes otherwise only when it is assigned the
        /// return value of VerifyFlowAtEnd.
        /// </summary>
        private static bool _passed = true;

        /// <summary>
        /// Guards the final-result branches in State6.45 and State8.5 so the result is posted only
        /// once; later calls to those branches call AutomationLetsGo instead.
        /// </summary>
        private bool posted;
        /// <summary>
        /// Initialised to false, so every logging block guarded by this flag is skipped.
        /// </summary>
        private bool printDebug = false;
        /// <summary>
        /// True from State2.0 until State5.0 clears it. SelectCorrectContextClue uses it to read
        /// clues from Test_tutData instead of Test_data.
        /// </summary>
        private bool tutorialQuestions;

        /// <summary>
        /// Text of the clue picked in SelectCorrectContextClue, searched for in the paragraph text
        /// to find the click point.
        /// </summary>
        private string correctContextClue;

        /// <summary>
        /// In milliseconds. The timed steps act only once strictly more than 2000 ms have passed
        /// since _startTime.
        /// </summary>
        private int waitTime = 2000;
        /// <summary>
        /// Step counter shared by all five worker methods: 0 starts a new press and 1 means a press
        /// is in progress and must be moved or released. Because it is shared, a worker that stops
        /// at 1 makes the next worker called, whichever it is, begin at its release step. State5.10
        /// forces it back to 0.
        /// </summary>
        private int clickOnSpriteState = 0;
        /// <summary>
        /// Press point returned by ClickOnSprite in MoveCorrectWord. WalkToPoint takes it by ref
        /// and moves it toward the blank on each call.
        /// </summary>
        private Point _BeginPoint;
        
        /// <summary>
        /// Holds the paragraph's ToString() result for SelectIncorrectContextClue, which splits it
        /// on spaces.
        /// </summary>
        private string paragraphTxt;
        /// <summary>
        /// 999 marks "not found" for this index and incorrectAnswerIndex; both are reset to 999 at
        /// the start of each word move.
        /// </summary>
        private int correctAnswerIndex;
        private int incorrectAnswerIndex;
        /// <summary>
        /// Count of wrong-answer feedback passes for the current real question. State5.11 resets it
        /// to 0 for a new question and State7.6 increments it; State7.7 moves the incorrect word
        /// only when it is exactly 2.
        /// </summary>
        private int sentenceCounterIncorrectAnswers = 0;

        /// <summary>
        /// Starts at 999 so the first question number State5.11 sees differs from it and triggers
        /// the per-question reset of firstSentence and the incorrect-answer counter.
        /// </summary>
        private int questionCounter = 999;

        #endregion Private Variables


        /// <summary>
        /// Stores the driver, logger, detector and clock, registers this activity with the driver
        /// and sets its state to 0. SetFlow runs last because it reads _automation.TestMode and
        /// DataSet and adds keys to _automation.Flow.
        /// </summary>
        public Test_UnderstandingContext(ActivityDependencies dependencies, Lanvania.Automation.IAutomation auto, IAutomationDetector automationDetector, IDateTime dateTime)
            : base(dependencies)
        {
            _automation = auto;
            _logger = dependencies.Logger;
            _automation.SetupAutomation(this, true);
            _automationDetector = automationDetector;
            _automation.State = 0;
            _dateTime = dateTime;
            SetFlow();
        }


        #region switch_States

        /// <summary>
        /// Intro state. Interaction 0 reports the flow and may set up audio. Interactions 11, 27
        /// and 28 press move-on, 28 only after the wait that 27 starts. Interactions 18 and 23
        /// drive the context button.
        /// </summary>
        [State(10)]
        public void State1()
        {
            // Every state method begins this way: when the driver says the activity should end, it
            // calls LetsGo and skips both the base state and the automation step.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                _currentInteraction = StateManager.Interaction;
                // The base state runs in its own try, so an exception from activity code is logged
                // with LogActivityError and the automation switch below still runs. Exceptions
                // from the switch go to the outer catch and LogAutomationError.
                try { base.State1(); } catch (Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }
                switch (_currentInteraction)
                {
                    #region Case 0 - Verify Flow

                    // Begin:
                    case 0:		    // Verify flow
                        // Turns on verbose driver output at the start of the run.
                        _automation.Verbose = true;
                        if (printDebug)
                        {
                            _logger.Info("------------------------------------------------------------------------------------------------------------------", false);
                            _logger.Info("<>><><><><><><><><><> State 1.0 -- Question Number " + Test_questionNum + " TestMode = " + _automation.TestMode.ToString() + " on Dataset = " + DataSet + "<>><><><><><><><><><>", false);
                            _logger.Info("<>><><><><><><><><><> State 1.0 if _automation.TestMode = TestModes.AllIncorrect <>><><><><><><><><><>", false);
                            _logger.Info("<>><><><><><><><><><> State 1.0 if " + _automation.TestMode.ToString() + " = " + TestModes.CorrectPointOfConfusion.ToString() + " <>><><><><><><><><><>", false);
                        }
                        // Called at interaction 0 of each state. SetFlow's keys have the form
                        // state.0, for example "10.0" for this state, and VerifyFlowAtEnd later
                        // judges the run against that Flow dictionary.
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        // The DataSet check is the body of this GUI-mode check. Instruction audio
                        // is initialised only outside GUI mode and only when DataSet is above 2;
                        // for DataSet 1 or 2, nothing is set up here.
                        if (!_automationDetector.IsGUIMode)
                            if (DataSet > 2)
                            {
                                InitializeAudio("instruct1", AudioType.Speech, AudioRequirement.AudioRequired,true);
                                InitializeAudio("instruct2", AudioType.Speech, AudioRequirement.AudioRequired,true);
                                InitializeAudio("instruct3", AudioType.Speech, AudioRequirement.AudioRequired,true);
                                InitializeAudio("instruct4", AudioType.Speech, AudioRequirement.AudioRequired,true);
                                InitializeAudio("instruct5", AudioType.Speech, AudioRequirement.AudioRequired,true);
                                InitializeAudio("instruct6", AudioType.Speech, AudioRequirement.AudioRequired,true);
                                InitializeAudio("instruct7", AudioType.Speech, AudioRequirement.AudioRequired, true);
                                InitializeAudio("instruct8", AudioType.Speech, AudioRequirement.AudioRequired, true);
                                InitializeAudio("instruct9", AudioType.Speech, AudioRequirement.AudioRequired, true);
    InitializeAudio("instruct12", AudioType.Speech, AudioRequirement.AudioRequired,true);
    InitializeAudio("instruct14", AudioType.Speech, AudioRequirement.AudioRequired,true);
    InitializeAudio("instruct15", AudioType.Speech, AudioRequirement.AudioRequired,true);
    InitializeAudio("instruct16", AudioType.Speech, AudioRequirement.AudioRequired,true);
    InitializeAudio("instruct17", AudioType.Speech, AudioRequirement.AudioRequired,true);
    InitializeAudio("instruct19", AudioType.Speech, AudioRequirement.AudioRequired,true);
                            }
                        break;

                    #endregion Case 0

                    #region Case 11/OnMoveOn Button

                    // Presses move-on only while the Skip nav button is enabled; when it is
                    // disabled, this call does nothing.
                    case 11:	    // On Moveon user must hit OnMoveOnButton
                        if (printDebug)
                        {
                            _logger.Info("<>><><><><><><><><><> State 1.11 ----- Click OnMoveOnButton <>><><><><><><><><><>", false);
                        }
                        if (NavBar.IsButtonEnabled(NavBarButton.Skip))
                            OnMoveOnButton();
                        break;

                    #endregion Case 11

                    #region Case 18

                    // MoreContextButton is advanced only while contextBtn is enabled. Its first
                    // call starts a timer, and the press and release happen on later calls after
                    // waitTime.
                    case 18:	    // Click on MoreContextButton
                        if (printDebug)
                        {
                            _logger.Info("<>><><><><><><><><><> State 1.18 ----- Click MoreContextButton <>><><><><><><><><><>", false);
                        }
                        if (Test_graphics["contextBtn"].IsEnabled)
                        {
                            if (printDebug)
                            {
                                _logger.Info("<>><><><><><><><><><> State 1.18 ----- MoreContextButton is enabled <>><><><><><><><><><>", false);
                            }
                            if (Test_graphics["contextBtn"].IsEnabled == true)
                            {
                                if (printDebug)
                                {
                                    _logger.Info("<>><><><><><><><><><> State 1.18 ----- Calling MoreContextButton helper method <>><><><><><><><><><>", false);
                                }
                                MoreContextButton();
                            }
                        }
                        break;

                    #endregion Case 18

                    #region Case 23

                    // Same action as case 18: advances the context-button sequence one step while
                    // contextBtn is enabled.
                    case 23:	    // Click MoreContextIcon
                        if (printDebug)
                        {
                            _logger.Info("<>><><><><><><><><><> State 1.23 ----- Going to click MoreContextButton <>><><><><><><><><><>", false);
                        }
                        if (Test_graphics["contextBtn"].IsEnabled)
                        {
                            if (printDebug)
                            {
                                _logger.Info("<>><><><><><><><><><> State 1.23 ----- Calling MoreContextButton helper method <>><><><><><><><><><>", false);
                            }
                            MoreContextButton();
                        }
                        break;

                    #endregion Case 23

                    #region Case 27/Turn On Timer

                    // Only records the start time; case 28 uses it to wait before pressing
                    // move-on.
                    case 27:	    // Turn on Time for OnMoveOn Button Click
                        if (printDebug)
                        {
                            _logger.Info("<>><><><><><><><><><> State 1.27 --- Initialize Timer for OnMoveOnButton Click <>><><><><><><><><><>", false);
                        }
                        _startTime = _dateTime.Now;
                        break;

                    #endregion Case 27/Turn On Timer

                    #region Case 28/Timer then click on button

                    case 28:	    // Wait until timer has expired then click OnMoveOnButton
                        if (printDebug)
                        {
                            _logger.Info("<>><><><><><><><><><> State 1.28 ----- Going to click OnMoveOnButton <>><><><><><><><><><>", false);
                        }
                        // A strict comparison: with waitTime 2000, an elapsed 2000.0 ms does not
                        // yet press, but 2000.5 ms does. The Skip button must also be enabled.
                        if (((_dateTime.Now - _startTime).TotalMilliseconds) > waitTime)
                        {
                            if (NavBar.IsButtonEnabled(NavBarButton.Skip))
                                OnMoveOnButton();
                        }
                        break;

                    #endregion Case 28/Timer then click on button

                    default:
                        break;     // break default
                }
            }
            catch (Exception e)
            { _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction); }          // Close Try/Catch for all State 1 Interactions
        }

        /// <summary>
        /// Tutorial question state. It marks tutorial mode, drags an answer word (correct or
        /// incorrect by test mode), selects a context clue and checks the clue outcome, then
        /// presses move-on after a timed wait.
        /// </summary>
        [State(20)]
        public void State2()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                _currentInteraction = StateManager.Interaction;
                try { base.State2(); } catch (Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }
                switch (_currentInteraction)
                {
                    #region Case 0 - Verify Flow/Tutorial

                    // Begin
                    case 0:				// Verify flow
                        
						if (printDebug)
						{
							_logger.Info("<>><><><><><><><><><> State 2.0 -- Question Number " + Test_questionNum + "<>><><><><><><><><><>", false);
						}
						_automation.VerifyFlow(StateManager.State, _currentInteraction);
						// Makes SelectCorrectContextClue read clues from the tutorial data until
						// State5.0 clears this flag.
						tutorialQuestions = true;
						break;

                    #endregion Case 0

                    #region Case 5 - Tutorial question reading with space

                    // The first tutorial pass always drags the correct word, whatever the test
                    // mode.
                    case 5:			    // Tutorial, reading with space, so move the correct word
                        if (printDebug)
                        {
                            _logger.Info("<>><><><><><><><><><> State 2.5 ----- Tutorial question move the correct word <>><><><><><><><><><>", false);
                        }
                        MoveCorrectWord();
                        break;

                    #endregion Case 5

                    #region Case 14 - Tutorial Question

                    // Picks the word for the tutorial answer. In Expected mode, GetAnswer with the
                    // question number as a string decides: true drags the correct word. False
                    // drags the incorrect word and first adds the flow keys that a wrong answer
                    // leads to. AllCorrect and CorrectPointOfConfusion drag the correct word;
                    // every other mode drags the incorrect one.
                    case 14:		    // How did they do for tutorial question
                        if (printDebug)
                        {
                            _logger.Info("<>><><><><><><><><><> State 2.14 ----- Tutorial question move the correct or incorrect word based off test mode <>><><><><><><><><><>", false);
                        }
                        if (_automation.TestMode == TestModes.Expected)
                        {
                            if (_automation.GetAnswer(Test_questionNum.ToString()))
                            {
                                MoveCorrectWord();
                            }
                            else
                            {
                                // "40.0" is expected only for DataSet 1 or 2 and question 0;
                                // "70.0" is expected for every wrong answer in Expected mode. For
                                // example, DataSet 1, question 0 adds both, while DataSet 3 adds
                                // only "70.0".
                                if (DataSet <= 2 && Test_questionNum == 0)
                                {
                                    // The ContainsKey check keeps a key from being added a second
                                    // time when this branch runs again for a later pass or
                                    // question.
                                    if (!_automation.Flow.ContainsKey(string.Format("{0}.0",40))) _automation.Flow.Add(string.Format("{0}.0",40),false);
                                }
                                if (!_automation.Flow.ContainsKey(string.Format("{0}.0",70))) _automation.Flow.Add(string.Format("{0}.0",70),false);
                                MoveIncorrectWord();
                            }
                        }
                        else if (_automation.TestMode == TestModes.AllCorrect || _automation.TestMode == TestModes.CorrectPointOfConfusion)
                        {
                            if (printDebug)
                            {
                                _logger.Info("<>><><><><><><><><><> State 2.14 ----- Moving Correct Word ----- Test Mode = " + _automation.TestMode.ToString() + " <>><><><><><><><><><>", false);
                            }
                            MoveCorrectWord();
                        }
                        else
                        {
                            if (printDebug)
                            {
                                _logger.Info("<>><><><><><><><><><> State 2.14 ----- Moving Incorrect Word ----- Test Mode = " + _automation.TestMode.ToString() + " <>><><><><><><><><><>", false);
                            }
                            MoveIncorrectWord();
                        }
                        break;

                    #endregion Case 14

                    #region Case 24 - Second Pass Tutorial question

                    // Second tutorial pass, with the same decision as case 14; the debug text in
                    // this branch still carries the 2.14 label.
                    case 24:	            // Second Pass Tutorial question
                        if (printDebug)
                        {
                            _logger.Info("<>><><><><><><><><><> State 2.24 ----- Tutorial question move the correct or incorrect word based off test mode ----- Test Mode = " + _automation.TestMode.ToString() + " <>><><><><><><><><><>", false);

                        }
                        if (_automation.TestMode == TestModes.Expected)
                        {
                            if (_automation.GetAnswer(Test_questionNum.ToString()))
                            {
                                MoveCorrectWord();
                            }
                            else
                            {
                                if (DataSet <= 2 && Test_questionNum == 0)
                                {
                                    if (!_automation.Flow.ContainsKey(String.Format("{0}.0",40))) _automation.Flow.Add(String.Format("{0}.0",40),false);
                                }
                                if (!_automation.Flow.ContainsKey(String.Format("{0}.0",70))) _automation.Flow.Add(String.Format("{0}.0",70),false);
                                MoveIncorrectWord();
                            }
                        }
                        else if (_automation.TestMode == TestModes.AllCorrect || _automation.TestMode == TestModes.CorrectPointOfConfusion)
                        {
                            if (printDebug)
                            {
                                _logger.Info("<>><><><><><><><><><> State 2.14 ----- Moving Correct Word ----- Test Mode = " + _automation.TestMode.ToString() + " <>><><><><><><><><><>", false);
                            }
                            MoveCorrectWord();
                        }
                        else
                        {
                            if (printDebug)
                            {
                                _logger.Info("<>><><><><><><><><><> State 2.14 ----- Moving Incorrect Word ----- Test Mode = " + _automation.TestMode.ToString() + " <>><><><><><><><><><>", false);
                            }
                            MoveIncorrectWord();
                        }
                        break;
                        
                    #endregion Case 24

                    #region Case 33 - Select Context Clue

                    // Under CorrectPointOfConfusion it deliberately clicks the wrong clue; in
                    // every other mode it clicks the correct clue.
                    case 33:		//Select Context Clue
                        if (printDebug)
                        {
                            _logger.Info("<>><><><><><><><><><> State 2.33 ----- If special case 1 select incorrect context clue, else click correct context clue <>><><><><><><><><><>", false);
                        }
                        if (_automation.TestMode == TestModes.CorrectPointOfConfusion)
                        {
                            SelectIncorrectContextClue();
                        }
                        else
                        {
                            SelectCorrectContextClue();
                        }
                        break;

                    #endregion Case 33

                    #region Case 42 - Verify we selected correct context clue

                    // Test_correct being true under CorrectPointOfConfusion means the clue was
                    // accepted although the wrong clue was clicked, so the run is marked failed.
                    // Other modes are not checked here.
                    case 42:		    // If tutorial question then better be the correct context clue else the incorrect one
                        if (printDebug)
                        {
                            _logger.Info("<>><><><><><><><><><> State 2.42 ----- Verifying if correct context clue was selected or not <>><><><><><><><><><>", false);
                        }
                        if (_automation.TestMode == TestModes.CorrectPointOfConfusion && Test_correct == true)
                        {
                            _logger.Error("Running SpecialCase1. The context clue clicked on should be incorrect, but was the correct context clue." +
                                            "Test Question Number = " + Test_questionNum + " Dataset Number = " + DataSet);
                            _passed = false;
                        }
                        break;

                    #endregion Case 42

                    #region Case 45/ On MoveOn button timer

                    // Starts the wait that case 46 checks before pressing move-on.
                    case 45:			// Timer On for OnMoveOn Button
                        if (printDebug)
                        {
                            _logger.Info("<>><><><><><><><><><> State 2.45 ----- Initialize timer for OnMoveOnButton <>><><><><><><><><><>", false);
                        }
                        _startTime = _dateTime.Now;
                        break;

                    #endregion Case 45/ On MoveOn button timer

                    #region Case 46 - On MoveOn Button

                    case 46:                // Once _dateTime + waitTime is equal to now then click on OnMoveOnButton
                        if (printDebug)
                        {
                            _logger.Info("<>><><><><><><><><><> State 2.46 ----- Going to click OnMoveOnButton <>><><><><><><><><><>", false);

                        }
                        // Same strict check as State1.28: move-on is pressed only after more than
                        // waitTime ms and only while Skip is enabled. In state 2, OnMoveOnButton
                        // then jumps to state 5.
                        if (((_dateTime.Now - _startTime).TotalMilliseconds) > waitTime)
                        {
                            if (NavBar.IsButtonEnabled(NavBarButton.Skip))
                                OnMoveOnButton();
                        }
                        break;
                        #endregion Case 46
                }
            }
            catch (Exception e)
            { _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction); }
        }

        /// <summary>
        /// Context-clue state. Only interaction 8 acts, advancing the context-button sequence while
        /// contextBtn is enabled.
        /// </summary>
        [State(30)]
        public void State3()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                _currentInteraction = StateManager.Interaction;
                try { base.State3(); } catch (Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }
                switch (_currentInteraction)
                {
                    #region Case 0 - Verify Flow

                    case 0:			//Verify flow
                        if (printDebug)
                        {
                            _logger.Info("<>><><><><><><><><><> State 3.0 -- Question Number " + Test_questionNum + "<>><><><><><><><><><>", false);
                        }
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;

                    #endregion Case 0

                    #region Case 8 - Click MoreContextButton

                    case 8:			// Click for sound for Context Clues
                        if (printDebug)
                        {
                            _logger.Info("<>><><><><><><><><><> State 3.8 ----- Going to click MoreContextButton <>><><><><><><><><><>", false);

                        }
                        if (Test_graphics["contextBtn"].IsEnabled == true)
                        {
                            if (printDebug)
                            {
                                _logger.Info("<>><><><><><><><><><> State 3.8 ----- Calling MoreContextButton helper method <>><><><><><><><><><>", false);
                            }
                            MoreContextButton();
                        }
                        break;
                    #endregion Case 8
                }
            }
            catch (Exception e)
            { _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction); }
        }

        /// <summary>
        /// Per its own log text, this state is reached after a wrong tutorial answer. Reaching
        /// interaction 4 fails the run under AllCorrect and CorrectPointOfConfusion, but the
        /// correct word is dragged in every mode so the activity can continue.
        /// </summary>
        [State(40)]
        public void State4()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                _currentInteraction = StateManager.Interaction;
                try { base.State4(); } catch (Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }
                switch (_currentInteraction)
                {
                    #region Case 0 - Verify Flow

                    // Begin
                    case 0:					//Verify flow
                        if (printDebug)
                        {
                            _logger.Info("<>><><><><><><><><><> State 4.0 -- Question Number " + Test_questionNum + "<>><><><><><><><><><>", false);

                        }
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;

                    #endregion Case 0

                    #region Case 4

                    case 4:		// Move the correct word always since this is the tutorial question
                        if (printDebug)
                        {
                            _logger.Info("<>><><><><><><><><><> State 4.4 ----- Move the correct word <>><><><><><><><><><>", false);
                        }
                        if (_automation.TestMode == TestModes.AllCorrect || _automation.TestMode == TestModes.CorrectPointOfConfusion)
                        {
                            _logger.Info("Test mode is set to all corrects, but we went to state 4.4 which is when you get an answer incorrect. This state is only for the tutorial questions.", false);
                            _passed = false;
                        }
                        MoveCorrectWord();
                        break;

                    #endregion Case 4
                }
            }
            catch (Exception e)
            { _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction); }
        }

        /// <summary>
        /// First real-question state. It leaves tutorial mode, resets the worker step counter, and
        /// chooses the answer word by test mode and per-question counters.
        /// </summary>
        [State(50)]
        public void State5()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                _currentInteraction = StateManager.Interaction;
                try { base.State5(); } catch (Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }
                switch (_currentInteraction)
                {
                    #region Case 0 - Verify Flow

                    //Begin
                    case 0:			//Verify flow
                        if (printDebug)
                        {
                            _logger.Info("<>><><><><><><><><><> State 5.0 -- Question Number " + Test_questionNum + "<>><><><><><><><><><>", false);
                        }
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        // From here on, SelectCorrectContextClue reads clues from Test_data
                        // instead of the tutorial data.
                        tutorialQuestions = false;
                        break;

                    #endregion Case 0

                    #region Case 10

                    // Clears any press step left at 1 by earlier states, so the first worker call
                    // for a real question starts from a fresh press.
                    case 10:		    // Reset click on sprite state variable
                        if (printDebug)
                        {
                            _logger.Info("<>><><><><><><><><><> State 5.10 ----- Resetting variable clickOnSpriteState <>><><><><><><><><><>", false);
                        }
                        clickOnSpriteState = 0;
                        break;

                    #endregion Case 10

                    #region Case 11

                    // Chooses the word for each real-question attempt. Expected mode follows
                    // GetAnswer, and when that returns false it drags the correct word on the
                    // first call for a new question, then the incorrect word after adding flow
                    // keys. AllCorrect and CorrectPointOfConfusion always drag the correct word.
                    // Expected_LittleData on question 0 and AllIncorrect on questions 0 and 1 also
                    // drag the correct word. Other cases use the first-call-correct pattern
                    // without touching the flow.
                    case 11:				// First pass always move correct word and then second pass move incorrect word
                        if (printDebug)
                        {
                            _logger.Info("<>><><><><><><><><><> State 5.11 ----- Depending on test mode move correct word <>><><><><><><><><><>", false);
                        }
                        if (_automation.TestMode == TestModes.Expected)
                        {
                            if (_automation.GetAnswer(Test_questionNum.ToString()))
                            {
                                MoveCorrectWord();
                            }
                            else
                            {
                                // A question number differing from questionCounter marks a new
                                // question. For example, with questionCounter at 999 and question
                                // 0, the counter becomes 0, firstSentence becomes true and the
                                // incorrect-answer count is reset.
                                if (questionCounter != Test_questionNum)
                                {
                                    questionCounter = Test_questionNum;
                                    firstSentence = true;
                                    sentenceCounterIncorrectAnswers = 0;
                                }
                                // firstSentence is cleared right after the first MoveCorrectWord
                                // call for the question, so the next call for the same question
                                // takes the incorrect branch.
                                if (firstSentence)
                                {
                                    MoveCorrectWord();
                                    firstSentence = false;
                                }
                                else
                                {
                                    // Same flow-key rule as the tutorial cases: "40.0" only for
                                    // DataSet 1 or 2 on question 0, and "70.0" for every incorrect
                                    // drag here.
                                    if (DataSet <= 2 && Test_questionNum == 0)
                                    {
                                        if (!_automation.Flow.ContainsKey(String.Format("{0}.0",40))) _automation.Flow.Add(String.Format("{0}.0",40), false);
                                    }
                                    if (!_automation.Flow.ContainsKey(String.Format("{0}.0",70))) _automation.Flow.Add(String.Format("{0}.0",70), false);
                                    MoveIncorrectWord();
                                }
                            }
                        }
                        else if (_automation.TestMode == TestModes.AllCorrect || _automation.TestMode == TestModes.CorrectPointOfConfusion)
                        {
                            MoveCorrectWord();
                        }
                        else if (TestModes.Expected_LittleData == _automation.TestMode && Test_questionNum == 0)
                        {
                            // Under Expected_LittleData, only question 0 is answered correctly
                            // unconditionally.
                            MoveCorrectWord();
                        }
                        else if (TestModes.AllIncorrect == _automation.TestMode && Test_questionNum <= 1)
                        {
                            // Under AllIncorrect, questions 0 and 1 are answered correctly; from
                            // question 2 onward the per-question pattern below applies.
                            MoveCorrectWord();
                        }
                        else
                        {
                            // Same per-question reset as the Expected branch, but no flow keys are
                            // added, because SetFlow already expects "70.0" (and "40.0" where
                            // DataSet is at most 2) in these modes.
                            if (questionCounter != Test_questionNum)
                            {
                                questionCounter = Test_questionNum;
                                firstSentence = true;
                                sentenceCounterIncorrectAnswers = 0;
                            }
                            if (firstSentence)
                            {
                                MoveCorrectWord();
                                firstSentence = false;
                            }
                            else
                            {
                                MoveIncorrectWord();
                            }
                        }
                        break;

                    #endregion Case 11
                }
            }
            catch (Exception e)
            { _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction); }
        }

        /// <summary>
        /// Context-clue and end state for real questions. It drives the context button, selects a
        /// clue (deliberately wrong under CorrectPointOfConfusion), checks the clue outcome and
        /// posts the final result at interaction 45.
        /// </summary>
        [State(60)]
        public void State6()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                _currentInteraction = StateManager.Interaction;
                try { base.State6(); } catch (Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }
                switch (_currentInteraction)
                {
                    #region Case 0

                    case 0:         // Verify Flow
                        if (printDebug)
                        {
                            _logger.Info("<>><><><><><><><><><> State 6.0 -- Question Number " + Test_questionNum + "<>><><><><><><><><><>", false);
                        }
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;

                    #endregion Case 0

                    #region Case 5

                    case 5:			// Click for sound for Context Clues
                        if (printDebug)
                        {
                            _logger.Info("<>><><><><><><><><><> State 6.5 ----- Going to click MoreContextButton <>><><><><><><><><><>", false);
                        }
                        // The context-button sequence advances only while contextBtn is enabled.
                        if (Test_graphics["contextBtn"].IsEnabled == true)
                        {
                            if (printDebug)
                            {
                                _logger.Info("<>><><><><><><><><><> State 6.5 ----- Calling MoreContextButton helper method <>><><><><><><><><><>", false);
                            }
                            MoreContextButton();
                        }
                        break;

                    #endregion Case 5

                    #region Case 12

                    case 12:		//Select Context Clue
                        if (printDebug)
                        {
                            _logger.Info("<>><><><><><><><><><> State 6.12 ----- Select the correct context clue unless special case 1 then select the incorrect context clue <>><><><><><><><><><>", false);
                        }
                        // Same clue choice as State2.33: CorrectPointOfConfusion clicks the wrong
                        // clue, and every other mode clicks the correct one.
                        if (_automation.TestMode == TestModes.CorrectPointOfConfusion)
                        {
                            SelectIncorrectContextClue();
                        }
                        else
                        {
                            SelectCorrectContextClue();
                        }
                        break;

                    #endregion Case 12

                    #region Case 22

                    case 22:		    // If tutorial question then better be the correct context clue else the incorrect one
                        if (printDebug)
                        {
                            _logger.Info("<>><><><><><><><><><> State 6.22 ----- Verifying that we are not hitting this state if special case 1 <>><><><><><><><><><>", false);
                        }
                        // Same check as State2.42: a clue accepted as correct under
                        // CorrectPointOfConfusion fails the run.
                        if (_automation.TestMode == TestModes.CorrectPointOfConfusion && Test_correct == true)
                        {
                            _logger.Error("Running SpecialCase1. The context clue clicked on should be incorrect, but was the correct context clue." +
                                              "Test Question Number = " + Test_questionNum + " Dataset Number = " + DataSet);
                            _passed = false;
                        }
                        break;

                    #endregion Case 22

                    // Final posting: runs once, guarded by posted; later calls to this interaction
                    // call AutomationLetsGo.
                    case 45:
                        if (!posted)
                        {
                            if (printDebug)
                            {
                                _logger.Info("<>><><><><><><><><><> State 6.44 ----- Final state exiting program <>><><><><><><><><><>", false);

                            }
                            // A drag left unfinished keeps the left button down, so it is released
                            // before the result is computed.
                            if (_automation.Controller.IsMouseButtonPressed(MouseButton.Left) == true)
                                _automation.Controller.ReleaseMouseButton(MouseButton.Left, true);
                            // VerifyFlowAtEnd receives the current result and its return replaces
                            // it, so a flow mismatch can turn a passing run into a failure.
                            _passed = _automation.VerifyFlowAtEnd(_passed);
                            posted = true;
                            _logger.Info("Final Result = " + _passed, false);
                            if (!_passed)
                            {
                                _logger.Info("TestMode = " + _automation.TestMode.ToString() + ", Dataset = " + DataSet, false);
                            }
                            // The result is posted once; posted was set above, so the next call
                            // goes to the else branch.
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
            { _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction); }
        }

        /// <summary>
        /// Feedback state after a wrong real-question answer. It counts passes at interaction 6 and
        /// picks the next word at interaction 7.
        /// </summary>
        [State(70)]
        public void State7()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                _currentInteraction = StateManager.Interaction;
				try { base.State7(); } catch (Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }
                switch (_currentInteraction)
                {
                    #region Case 0

                    case 0:         // Verify Flow
                        if (printDebug)
                        {
                            _logger.Info("<>><><><><><><><><><> State 7.0 -- Question Number " + Test_questionNum + "<>><><><><><><><><><>", false);
                        }
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;

                    #endregion Case 0

                    #region Case 6

                    case 6:		        // Increment sentenceCounterIncorrectAnswers variable
                        if (printDebug)
                        {
                            _logger.Info("<>><><><><><><><><><> State 7.6 ----- Incrementing sentenceCounterIncorrectAnswers variable <>><><><><><><><><><>", false);
                        }
                        // Counts wrong-answer passes for the current question; State5.11 resets
                        // this count when a new question number appears.
                        sentenceCounterIncorrectAnswers++;
                        break;

                    #endregion Case 6

                    #region Case 7

                    case 7:		        // If sentence counter incorrect keeps track 
                        if (printDebug)
                        {
                            _logger.Info("<>><><><><><><><><><> State 7.7 ----- Moving correct or incorrect word depending on test mode <>><><><><><><><><><>", false);

                        }
                        // In the all-correct modes, reaching 7.7 means a real answer was judged
                        // wrong, so the run is marked failed. A word is still moved below.
                        if (_automation.TestMode == TestModes.AllCorrect || _automation.TestMode == TestModes.CorrectPointOfConfusion)
                        {
                            _logger.Info("Test mode is set to all corrects, but we went to state 7.7 which is when you get an answer incorrect. This state is used for the real questions.", false);
                            _passed = false;
                        }
                        // Only the second pass drags the incorrect word: a count of 1 drags the
                        // correct word, 2 drags the incorrect one, and 3 or more drags the correct
                        // one again.
                        if (sentenceCounterIncorrectAnswers == 2)
                        {
                            MoveIncorrectWord();
                        }
                        else
                        {
                            MoveCorrectWord();
                        }
                        break;

                    #endregion Case 7
                }
            }
            catch (Exception e)
            { _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction); }
        }

        /// <summary>
        /// Reward state. Interaction 5 posts the final result once, as State6.45 does but without
        /// releasing the mouse first. After posting, interaction 5 and any interaction without a
        /// case call AutomationLetsGo.
        /// </summary>
        [State(80)] //Reward
        public void State8()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                _currentInteraction = StateManager.Interaction;
                try { base.State8(); } catch (Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }
                switch (_currentInteraction)
                {
                    #region Case 0 - Verify Flow

                    // Begin
                    case 0:		// Verify Flow

						if (printDebug)
						{
							_logger.Info("<>><><><><><><><><><> State 8.0 <>><><><><><><><><><>", false);
						}
						_automation.VerifyFlow(StateManager.State, _currentInteraction);

						break;

                    #endregion Case 0

                    #region Case 5

                    case 5:			// Final state exiting program
                        if (!posted)
                        {
                            if (printDebug)
                            {
                                _logger.Info("<>><><><><><><><><><> State 8.5 ----- Final state exiting program <>><><><><><><><><><>", false);

                            }
                            // The result passed in may already be false from earlier checks;
                            // VerifyFlowAtEnd's return becomes the posted result.
                            _passed = _automation.VerifyFlowAtEnd(_passed);
                            posted = true;
                            _logger.Info("Final Result = " + _passed, false);
                            if (!_passed)
                            {
                                _logger.Info("TestMode = " + _automation.TestMode.ToString(), false);
                                _logger.Info("Dataset = " + DataSet, false);
                            }
                            _logger.Info("Automation LetsGo", false);
                            _automation.PostFinalResult(_passed);
                        }
                        else
                        {
                            _automation.AutomationLetsGo(this);
                        }
                        break;
                    #endregion Case 5

                    default:
                        // Before posting, interactions without a case do nothing; after posting,
                        // each one hands control back to the driver.
                        if (posted == true)
                            _automation.AutomationLetsGo(this);
                        break;
                }
            }
            catch (Exception e)
            { _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction); }
        }

        /// <summary>
        /// Reward screen state, registered under -9999. Only interaction 53 acts, by calling
        /// AutomationLetsGo.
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
                try { base.RewardScreenState(); } catch (Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }
                switch (_currentInteraction)
                {
                    // Begin
                    #region Case 53

                    case 53:	        // Automation LetsGo
                        _automation.AutomationLetsGo(this);
                        break;

                    #endregion Case 53

                    default:
                        break;
                }
            }
            catch (Exception e)
            { _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction); }
        }

        #endregion switch_States

        /// <summary>
        /// Overrides move-on navigation. In state 1 it jumps to state 2 once Test_introDone is
        /// true, otherwise it steps to the next interaction; in state 2 it jumps to state 5. In
        /// every state, Skip is disabled and user input is turned off before the base handler runs.
        /// </summary>
        public override void OnMoveOnButton()
        {
            if (StateManager.State == 1)
            {
                if (Test_introDone == true)
                {
                    StateManager.GoToState(2);
                }
                else
                {
                    StateManager.GoToNextInteraction();
                }
            }
            else if (StateManager.State == 2)
                StateManager.GoToState(5);

            // Runs for every state, including those with no jump above, so repeated Skip presses
            // are blocked until something enables the button again.
            NavBar.DisableButton(NavBarButton.Skip, true);
            DisableUserInput(true);
            base.OnMoveOnButton();
        }

        #region WorkerMethods

        /// <summary>
        /// Drags the correct answer word into the paragraph blank across calls. Step 0 finds the
        /// correct answer sprite and presses on it. Step 1 walks the pointer toward the blank and
        /// releases on arrival, returning the step to 0. Step 1 does nothing while no click is
        /// being processed.
        /// </summary>
        public void MoveCorrectWord()
        {
            switch (clickOnSpriteState)
            {
                case 0:
                    if (printDebug)
                    {
                        _logger.Info("<>><><><><><><><><><> WorkerMethod MoveCorrectWord -- Question Number " + Test_questionNum + "<>><><><><><><><><><>", false);
                    }
                    correctAnswerIndex = 999;
                    incorrectAnswerIndex = 999;
                    // When several answer sprites hold a correct text, the last matching index
                    // wins.
                    for (int i = 0; i < Test_answerTxts.Count; i++)
                    {
                        if (Test_correctAnswers.Contains(Test_answerTxts[i].GetText()))
                        {
                            correctAnswerIndex = i;
                        }
                    }
                    // With no correct text among the answers, the index stays 999, a warning is
                    // logged and the run is marked failed before the sprite lookup below.
                    if (correctAnswerIndex == 999)
                    {
                        _logger.Warning("The correct answer index in MoveIncorrectWord() was never set. No correct answers in Test_correctAnswer list.");
                        _passed = false;
                    }

                    if (printDebug)
                    {
                        _logger.Info("<>><><><><><><><><><> WorkerMethod MoveCorrectWord ----- Clicking on sprite <>><><><><><><><><><>", false);

                    }
                    // Keeps the press point so step 1 can walk from it toward the blank.
                    _BeginPoint = _automation.Controller.ClickOnSprite(Test_answerTxts[correctAnswerIndex]);
                    clickOnSpriteState = 1;
                    break;

                case 1:
                    // The target is the paragraph position two characters past the first
                    // underscore, converted to a location and offset by the paragraph's own
                    // Location. For example, text "I _ it" has "_" at index 2, so position 4 is
                    // used; with no underscore, IndexOf gives -1 and position 1 is used.
                    var location = Test_pgraphTxt.ConvertPositionToLocation(Test_pgraphTxt.GetText().IndexOf("_") + 2) + Test_pgraphTxt.Location;
                    if (_automation.Controller.IsProcessingClick)
                    {
                        // WalkToPoint moves _BeginPoint toward the target at 40 and returns true
                        // on arrival; until then, the step stays at 1 and the next call continues
                        // the walk.
                        if (_automation.Controller.WalkToPoint(ref _BeginPoint, location, 40f, true))
                        {
                            if (printDebug)
                            {
                                _logger.Info("<>><><><><><><><><><> WorkerMethod MoveCorrectWord ----- Releasing mouse <>><><><><><><><><><>", false);

                            }
                            // Releasing on arrival drops the word on the blank and lets the next
                            // worker call start a new press.
                            _automation.Controller.ReleaseMouseButton(MouseButton.Left, false);
                            clickOnSpriteState = 0;
                        }
                        else
                        {
                            // Continue with X and Y movement by returning;
                            return;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Picks a wrong answer and presses and releases on it across two calls, without walking it
        /// to the blank as MoveCorrectWord does.
        /// </summary>
        public void MoveIncorrectWord()
        {
            switch (clickOnSpriteState)
            {
                case 0:
                    if (printDebug)
                    {
                        _logger.Info("<>><><><><><><><><><> WorkerMethod MoveIncorrectWord -- Question Number " + Test_questionNum + "<>><><><><><><><><><>", false);
                    }

                    correctAnswerIndex = 999;
                    incorrectAnswerIndex = 999;
                    // Each answer whose text is not in Test_correctAnswers and whose sprite is
                    // enabled becomes a candidate, and the last one wins. The correct index is
                    // also recorded here but only the incorrect index is used.
                    for (int i = 0; i < Test_answerTxts.Count; i++)
                    {
                        if (Test_correctAnswers.Contains(Test_answerTxts[i].GetText()))
                        {
                            correctAnswerIndex = i;
                        }
                        else
                        {
                            if (Test_answerTxts[i].IsEnabled == true)
                            {
                                incorrectAnswerIndex = i;
                            }
                        }
                    }
                    // With no enabled wrong answer, the index stays 999, a warning is logged and
                    // the run is marked failed.
                    if (incorrectAnswerIndex == 999)
                    {
                        _logger.Warning("The incorrect answer index in MoveIncorrectWord() was never set. Check logic in 7.7 only on the second pass through 7.7 should we be selecting an incorrect answer.");
                        _passed = false;
                    }

                    if (printDebug)
                    {
                        _logger.Info("<>><><><><><><><><><> WorkerMethod MoveIncorrectWord ----- Clicking on sprite <>><><><><><><><><><>", false);
                    }
                    _automation.Controller.ClickOnSprite(Test_answerTxts[incorrectAnswerIndex]);
                    clickOnSpriteState = 1;
                    break;

                case 1:
                    // The release happens only on a call where a click is being processed;
                    // otherwise the step stays at 1.
                    if (_automation.Controller.IsProcessingClick)
                    {
                        _automation.Controller.ReleaseMouseButton(MouseButton.Left, false);
                        clickOnSpriteState = 0;
                    }
                    break;

            }	// Close switch(clickOnSpriteState)

        }

        /// <summary>
        /// Clicks inside the correct clue in the paragraph and releases on a later call.
        /// </summary>
        public void SelectCorrectContextClue()
        {
            switch (clickOnSpriteState)
            {
                case 0:
                    if (printDebug)
                    {
                        _logger.Info("<>><><><><><><><><><> WorkerMethod SelectCorrectContextClue -- Question Number " + Test_questionNum + "<>><><><><><><><><><>", false);

                    }
                    // The tutorial flag chooses the clue source. Test_contextNum is used
                    // one-based: context 1 reads clue set 0 for the current question, and the
                    // first clue in that set is taken.
                    if (tutorialQuestions)
                    {
                        correctContextClue = Test_tutData.GetClues(Test_questionNum, Test_contextNum - 1)[0].ToString();
                    }
                    else
                    {
                        correctContextClue = Test_data.GetClues(Test_questionNum, Test_contextNum - 1)[0].ToString();
                    }

                    // The click point is three characters into the clue's first occurrence in the
                    // paragraph text, converted to a location and offset by the paragraph's
                    // Location. For example, a clue starting at index 10 uses position 13.
                    var endpoint2 = (Test_pgraphTxt.ConvertPositionToLocation(Test_pgraphTxt.GetText().IndexOf(correctContextClue) + 3) + Test_pgraphTxt.Location);
                    // Shifts the point down by a tenth of the paragraph height; for example, a
                    // height of 200 moves it 20 down.
                    endpoint2.Y += (Test_pgraphTxt.Height / 10.0);
                    if (printDebug)
                    {
                        _logger.Info("<>><><><><><><><><><> WorkerMethod SelectCorrectContextClue ----- Clicking on endpoint <>><><><><><><><><><>", false);
                    }
                    
                    _automation.Controller.ClickOnPoint(endpoint2);
                    clickOnSpriteState = 1;
                    break;

                case 1:
                    // As in the other workers, the release happens only on a call where a click is
                    // being processed, and then the step returns to 0.
                    if (_automation.Controller.IsProcessingClick)
                    {
                        if (printDebug)
                        {
                            _logger.Info("<>><><><><><><><><><> WorkerMethod SelectCorrectContextClue ----- Release Mouse <>><><><><><><><><><>", false);
                        }
                        _automation.Controller.ReleaseMouseButton(MouseButton.Left, false);
                        clickOnSpriteState = 0;
                    }
                    break;
            }   // Close switch(clickOnSpriteState)
        }

        /// <summary>
        /// Clicks near the start of the paragraph instead of on the correct clue, and releases on a
        /// later call. It is used under CorrectPointOfConfusion to give a wrong clue.
        /// </summary>
        public void SelectIncorrectContextClue()
        {
            switch (clickOnSpriteState)
            {
                case 0:
                    if (printDebug)
                    {
                        _logger.Info("<>><><><><><><><><><> WorkerMethod SelectIncorrectContextClue -- Question Number " + Test_questionNum + "<>><><><><><><><><><>", false);
                    }

                    paragraphTxt = Test_pgraphTxt.ToString();
                    // parts[0] is the text before the first space of the paragraph's ToString()
                    // result; with no space, it is the whole string.
                    var parts = paragraphTxt.Split(' ');

                    // That first word is then looked up in GetText() and the click goes two
                    // characters into it, with the same downward shift as the correct-clue click.
                    var endpoint2 = (Test_pgraphTxt.ConvertPositionToLocation(Test_pgraphTxt.GetText().IndexOf(parts[0].ToString()) + 2) + Test_pgraphTxt.Location);
                    endpoint2.Y += (Test_pgraphTxt.Height / 10.0);
                    if (printDebug)
                    {
                        _logger.Info("<>><><><><><><><><><> WorkerMethod SelectIncorrectContextClue ----- Clicking on endpoint <>><><><><><><><><><>", false);
                    }
                    _automation.Controller.ClickOnPoint(endpoint2);
                    clickOnSpriteState = 1;
                    break;

                case 1:
                    if (_automation.Controller.IsProcessingClick)
                    {
                        if (printDebug)
                        {
                            _logger.Info("<>><><><><><><><><><> WorkerMethod SelectIncorrectContextClue ----- Release Mouse <>><><><><><><><><><>", false);
                        }
                        _automation.Controller.ReleaseMouseButton(MouseButton.Left,false);
                        clickOnSpriteState = 0;
                    }
                    break;

            }	// Close switch(clickOnSpriteState)
        }

        /// <summary>
        /// Presses and releases contextBtn after a delay. Step 0 only starts the timer. Step 1
        /// waits more than waitTime, then presses the sprite when no click is being processed, and
        /// releases it on a later call when a click is being processed, returning the step to 0.
        /// </summary>
        public void MoreContextButton()
        {
            switch (clickOnSpriteState)
            {
                case 0:
                    if (printDebug)
                    {
                        _logger.Info("<>><><><><><><><><><> WorkerMethod MoreContextButton Initalize Timer -- Question Number " + Test_questionNum + " <>><><><><><><><><><>", false);
                    }
                    _startTime = _dateTime.Now;
                    clickOnSpriteState = 1;
                    break;

                case 1:
                    // Until more than waitTime ms have passed, step 1 does nothing and the step
                    // stays at 1.
                    if (((_dateTime.Now - _startTime).TotalMilliseconds) > waitTime)
                    {
                        if (_automation.Controller.IsProcessingClick)
                        {
                            if (printDebug)
                            {
                                _logger.Info("===== WorkerMethod MoreContextButton ----- Release contextBtn sprite =====", false);
                            }
                            // The release passes true here, unlike the other workers, which pass
                            // false.
                            _automation.Controller.ReleaseMouseButton(MouseButton.Left,true);
                            clickOnSpriteState = 0;
                            return;
                        }
                        else
                        {
                            if (printDebug)
                            {
                                _logger.Info("===== WorkerMethod MoreContextButton ----- Click on contextBtn sprite =====", false);
                            }
                            // After the press, the step stays at 1, so the next call past the wait
                            // takes the release branch above.
                            _automation.Controller.ClickOnSprite(Test_graphics["contextBtn"]);
                        }
                    }
                    break;
            }
        }

        #endregion

        #region SetFlow

        /// <summary>
        /// Fills _automation.Flow with the state keys expected for the current test mode, each
        /// added with the value false. Expected, AllCorrect and CorrectPointOfConfusion add 10, 20,
        /// 50 and 60, plus 30 when DataSet is 1 or 2. Expected_LittleData, AllIncorrect and
        /// Expected_OneCorrect also add 70, and add 40 together with 30 for DataSet 1 or 2. Any
        /// other mode adds nothing.
        /// </summary>
        public void SetFlow()
        {
            // In Expected mode, "40.0" and "70.0" are left out because the answer cases add them
            // only when an incorrect word is dragged; for example, Expected with DataSet 3 starts
            // with "10.0", "20.0", "50.0" and "60.0".
            if (_automation.TestMode == TestModes.Expected)
            {
                _automation.Flow.Add(String.Format("{0}.0",10),false);                                      // 10 - The fun starts here...
                _automation.Flow.Add(String.Format("{0}.0",20),false);                                      // 20 - Tutorial Question
                if (DataSet <= 2) _automation.Flow.Add(String.Format("{0}.0",30), false);                   // 30 - Context Clues
                _automation.Flow.Add(String.Format("{0}.0",50),false);                                      // 50 - Ready to start real questions
                _automation.Flow.Add(String.Format("{0}.0",60),false);                                      // 60 - Reward - Correct Answer
                                                                                                            // 70 is optional and may or may not appear based on dataset or the answers that were input. 
            }
            else if (TestModes.Expected_LittleData == _automation.TestMode || TestModes.AllIncorrect == _automation.TestMode)
            {
                _automation.Flow.Add(String.Format("{0}.0",10),false);                                    // 10 - The fun starts here...
                _automation.Flow.Add(String.Format("{0}.0",20),false);                                    // 20 - Tutorial Question
                // For DataSet 1 or 2, both "30.0" and "40.0" are expected; for higher data sets,
                // neither is.
                if (DataSet <= 2)
                {
                    _automation.Flow.Add(String.Format("{0}.0",30), false);                               // 30 - Context Clues
                    _automation.Flow.Add(String.Format("{0}.0",40), false);                               // 40 - optional, only added algorithmically for answering tutorial question incorrect
                }
                _automation.Flow.Add(String.Format("{0}.0",50),false);                                    // 50 - Ready to start real questions
                _automation.Flow.Add(String.Format("{0}.0",60),false);                                    // 60 - Reward - Correct Answer
                // Added up front in these modes, which is why the State5.11 fallback branch drags
                // incorrect words without adding flow keys.
                _automation.Flow.Add(String.Format("{0}.0",70),false);                                    // 70 - Reward - Incorrect Answer - only appears in these test modes
            }
            else if (_automation.TestMode == TestModes.Expected_OneCorrect)
            {
                _automation.Flow.Add(String.Format("{0}.0",10),false);                                    // 10 - The fun starts here...
                _automation.Flow.Add(String.Format("{0}.0",20),false);                                    // 20 - Tutorial Question
                if (DataSet <= 2)
                {
                    _automation.Flow.Add(String.Format("{0}.0",30), false);                               // 30 - Context Clues
                    _automation.Flow.Add(String.Format("{0}.0",40), false);                               // 40 - optional, only added algorithmically for answering tutorial question incorrect
                }
                _automation.Flow.Add(String.Format("{0}.0",50),false);                                    // 50 - Ready to start real questions
                _automation.Flow.Add(String.Format("{0}.0",60),false);                                    // 60 - Reward - Correct Answer
                _automation.Flow.Add(String.Format("{0}.0",70),false);                                    // 70 - Reward - Incorrect Answer - only appears in these test modes
            }
            else if (_automation.TestMode == TestModes.AllCorrect)
            {
                // AllCorrect expects no wrong-answer states; State4.4 and State7.7 mark the run
                // failed if they are reached in this mode.
                _automation.Flow.Add(String.Format("{0}.0",10),false);                                      // 10 - The fun starts here...
                _automation.Flow.Add(String.Format("{0}.0",20),false);                                      // 20 - Tutorial Question
                if (DataSet <= 2) _automation.Flow.Add(String.Format("{0}.0",30), false);                   // 30 - Context Clues
                _automation.Flow.Add(String.Format("{0}.0",50),false);                                      // 50 - Ready to start real questions
                _automation.Flow.Add(String.Format("{0}.0",60),false);                                      // 60 - Reward - Correct Answer
            }
            else if (_automation.TestMode == TestModes.CorrectPointOfConfusion)
            {
                // Same keys as AllCorrect: the wrong clue is clicked in this mode, but the answer
                // words are always correct.
                _automation.Flow.Add(String.Format("{0}.0",10),false);                                      // 10 - The fun starts here...
                _automation.Flow.Add(String.Format("{0}.0",20),false);                                      // 20 - Tutorial Question
                if (DataSet <= 2) _automation.Flow.Add(String.Format("{0}.0",30), false);                   // 30 - Context Clues
                _automation.Flow.Add(String.Format("{0}.0",50),false);                                      // 50 - Ready to start real questions
                _automation.Flow.Add(String.Format("{0}.0",60),false);                                      // 60 - Reward - Correct Answer
            }
        }

        #endregion SetFlow
    }

}
