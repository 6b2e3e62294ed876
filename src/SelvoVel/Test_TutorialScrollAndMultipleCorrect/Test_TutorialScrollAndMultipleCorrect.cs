/*
 * Drives the scroll and multiple-correct tutorial activity with scripted mouse input and checks
 * that it visits the expected states for its test mode. Each state method lets the base activity
 * run first, then switches on the interaction number captured beforehand and issues presses or
 * releases through the automation controller. Shared flags and counters carry progress between
 * calls: the helpers press on one call and release on the next, and the release records what
 * finished. CleanFlow queues only correct answers, while Incorrect queues incorrect answers first,
 * and each mode marks the run failed if it reaches a result state it should not. The outro state
 * posts the final result once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvoVel.TutorialScrollAndMultipleCorrect;
using Lanvania.Automation;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Framework;
using ValneRex.Sprites;
using ValneRex.Factory;
using ValneRex.Enum;

// ReSharper disable InconsistentNaming
// ReSharper disable CheckNamespace

namespace SelvoVel.Test_TutorialScrollAndMultipleCorrect
{
    /// <summary>
    /// Two test modes are enabled here. The code below branches on TestModes.CleanFlow and
    /// TestModes.Incorrect, and SetFlow expects one extra state in Incorrect mode.
    /// </summary>
    [AutomationModeAttribute(TestModes.Incorrect, true),]
    [AutomationActivityTestAttribute(),]
    [AutomationModeAttribute(TestModes.CleanFlow, true),]
    public class Test_TutorialScrollAndMultipleCorrect : SelvoVel.TutorialScrollAndMultipleCorrect.TutorialScrollAndMultipleCorrect
    {
        /// <summary>
        /// The mouse button this test presses.
        /// </summary>
        private static class MouseButtons
        {
            /// <summary>
            /// Button index passed to ReleaseMouseButton whenever a helper finishes a press. Every
            /// helper here uses only this one.
            /// </summary>
            public const int Left = 0;
        }

        /// <summary>
        /// The interaction numbers the test switches on, by name.
        /// </summary>
        private static class INTERACTION
        {
            /// <summary>
            /// Only these interaction numbers get scripted input. For any other interaction, only
            /// the base state runs. Interaction 0 is where most states call VerifyFlow.
            /// </summary>
            public const int INTERACTION0 = 0;
            public const int INTERACTION2 = 2;
            public const int INTERACTION3 = 3;
            public const int INTERACTION4 = 4;
            public const int INTERACTION5 = 5;
            public const int INTERACTION7 = 7;
        }

        /// <summary>
        /// TutorialScrollAndMultipleCorrect's state numbers, by the names this test gives them.
        /// </summary>
        private static class STATE
        {
            /// <summary>
            /// Each name aliases an inherited state constant, so the State attributes and the
            /// SetFlow keys use the same numbers. The names differ from the inherited ones; for
            /// example, the correct state is called the shoulder-button-live state here.
            /// </summary>
            public const int STATE_DIRECTIONS_SHOULDER_BUTTON_INCORRECT = INCORRECT_STATE;
            public const int STATE_DIRECTIONS_SHOULDER_BUTTON_LIVE = CORRECT_STATE;
            public const int STATE_INTRO = INTRO_STATE;
            public const int STATE_MULTIPLE_CORRECT_PRACTICE_1 = MULTIPLE_CORRECT_PRACTICE_1_STATE;
            public const int STATE_MULTIPLE_CORRECT_PRACTICE_2 = MULTIPLE_CORRECT_PRACTICE_2_STATE;
            public const int STATE_MULTIPLE_CORRECT_TUTORIAL_1 = MULTIPLE_CORRECT_TUTORIAL_1_STATE;
            public const int STATE_OUTRO_SHOULDER_BUTTON_LIVE = OUTRO_STATE;
            public const int STATE_SCROLL_TUTORIAL_1 = SCROLL_TUTORIAL_1_STATE;
            public const int STATE_SCROLL_TUTORIAL_2 = SCROLL_TUTORIAL_2_STATE;
            public const int STATE_SCROLL_TUTORIAL_3 = SCROLL_TUTORIAL_3_STATE;
            public const int STATE_SPLASH = SPLASH_STATE;
            /// <summary>
            /// Unlike the others, this value is a literal of this class rather than an inherited
            /// constant. SetFlow adds no flow key for it.
            /// </summary>
            public const int STATE_REWARD_SCREEN = -9999;
        }

        //************************************
        //*********v AUTOMATION v*************
        //************************************

        private readonly IAutomation _automation;
        /// <summary>
        /// Taken from the activity dependencies in the constructor. It is used for the pass/fail
        /// errors and, when _debug is set, for trace output.
        /// </summary>
        private readonly ILogger _logger;

        /// <summary>
        /// Copy of StateManager.Interaction, taken at the start of each scripted state call before
        /// the base state runs. It stays -1 until the first such call.
        /// </summary>
        private int _currentInteraction = -1;

        /// <summary>
        /// _posted keeps OutroState from posting more than once. _passed starts true, is set false
        /// by the mode checks in CorrectState and IncorrectState, and is passed through
        /// VerifyFlowAtEnd before posting.
        /// </summary>
        private bool _posted = false;
        private bool _passed = true;
        /// <summary>
        /// When set, _debug enables the grid and mouse indicator in the constructor and all the
        /// trace logging.
        /// </summary>
        private bool _debug = false;

        /// <summary>
        /// Progress flags for the scroll tutorials. Each scroll flag is set once the pane reaches
        /// its end. _clickOnWordDone is set on releasing the word click and cleared on the
        /// following call, so the next scroll state starts with it false.
        /// </summary>
        private bool _scrollDownInstructionDone = false;
        private bool _scrollUpInstructionDone = false;
        private bool _clickOnWordDone = false;
        /// <summary>
        /// The ready and popup flags are set on the release half of their clicks and decide which
        /// button the practice states press next. _firstTimeIncorrect lets IncorrectState reset its
        /// counters only on its first entry per question. _passedThroughIncorrectMode records that
        /// entry for the check in CorrectState.
        /// </summary>
        private bool _clickedOnPopUpButton = false;
        private bool _clickedOnReadyButton = false;
        private bool _firstTimeIncorrect = true;
        private bool _passedThroughIncorrectMode = false;

        /// <summary>
        /// _selectAnswerTimesThrough counts released answer clicks and is compared with the number
        /// of correct answers. _clickedReadyButtonTimesThrough counts ready-button calls inside
        /// IncorrectState. _questionNumPractice is 0 in the tutorial and 1 or 2 in the practice
        /// screens, and it changes when clickReadyButton resets the answer counter.
        /// </summary>
        private int _selectAnswerTimesThrough = 0;
        private int _clickedReadyButtonTimesThrough = 0;
        private int _questionNumPractice = 0;

        /// <summary>
        /// Words handed to clickBoldWord: the bottom word in the first scroll tutorial after
        /// scrolling down, and the top word in the second after scrolling up. paragraphTxt is
        /// overwritten with the paragraph text on each word-click press.
        /// </summary>
        private string _wordOnBottom = "Real";
        private string _wordOnTop = "people";
        private string paragraphTxt = "";

        /// <summary>
        /// Answer indices of test_question. The correct and incorrect lists split 0 to
        /// AllAnswers.Count-1 between them. The working list is the queue still to click; it is
        /// consumed from the front as each selectAnswer release removes the head value.
        /// </summary>
        private List<int> _correctAnswerIndex = new List<int>();
        private List<int> _inCorrectAnswerIndex = new List<int>();
        private List<int> _workingAnswerList = new List<int>();

        /// <summary>Test_TutorialScrollAndMultipleCorrect constructor</summary>
        /// <param name="auto">automation dependency</param>
        /// <param name="dependencies">the activity dependencies</param>
        public Test_TutorialScrollAndMultipleCorrect(ActivityDependencies dependencies, IAutomation auto, IVerticalScrollPaneFactory verticalScrollFactory, IMultipleCorrectFactory mulitpleCorrectFactory) : base(dependencies, verticalScrollFactory, mulitpleCorrectFactory)
        {
            // Both dependencies are stored before SetupAutomation and SetFlow use _automation.
            _automation = auto;
            _logger = dependencies.Logger;
            _automation.SetupAutomation(this);  //<-- This call sets up all required delegates

            // _debug is false as initialised, so the grid and mouse indicator are created only if
            // that default is changed.
            if (_debug)
            {
                _automation.Controller.CreateGrid(this);
                _automation.Controller.CreateMouseIndicator(this);
            }

            // Runs after the automation is assigned because it reads TestMode. The Incorrect-only
            // key therefore depends on the mode in effect when the constructor runs.
            SetFlow();
        }

            //************************************
            //*********^ AUTOMATION ^*************
            //************************************




        //************************************
        //*********v STATES v*****************
        //************************************

        [State((int)STATE.STATE_SPLASH)]
        public void SplashState()
        {
            // Splash and intro need no input, so the base state is handed to EmptyAutomationState
            // along with the current state and interaction.
            _automation.EmptyAutomationState(base.SplashState, StateManager.State, StateManager.Interaction); // END STATE SplashState
        }

        [State((int)STATE.STATE_INTRO)]
        public void IntroState()
        {
            _automation.EmptyAutomationState(base.IntroState, StateManager.State, StateManager.Interaction); // END STATE IntroState
        }

        [State((int)STATE.STATE_SCROLL_TUTORIAL_1)]
        public void ScrollTutorial1State()
        {
            // When the automation asks to end, the state hands off to LetsGo and skips both the
            // base state and the scripted input.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
                // Captured before the base state runs, so the switch acts on the interaction this
                // call entered with, even if the base call moves StateManager on.
                _currentInteraction = StateManager.Interaction;

                // A failure in the base state is logged as an activity error and does not stop the
                // scripted input below. Failures in the scripted input reach the outer catch
                // instead.
                try
                {
                    base.ScrollTutorial1State();
                }
                catch (Exception ae)
                {
                    // Activity exception    
                    _automation.LogActivityError(ae, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case (int)INTERACTION.INTERACTION0:
                        // Reports the state at interaction 0, matching the state.0 keys that
                        // SetFlow registers.
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;

                    case (int)INTERACTION.INTERACTION7:  //(7) Step 2 Click at middle of bold text in bottom paragraph; if(5.2) is before (6.0) in the output
                        // Across successive calls: scroll presses and releases until the pane
                        // reports the bottom, then a press and a release on the bold word. One
                        // more call then clears _clickOnWordDone so the second scroll tutorial
                        // starts from false.
                        if (_scrollDownInstructionDone == false)   
                        {
                            moveScrollBar("down"); 
                        }
                        else if (_clickOnWordDone == false)
                        {
                            clickBoldWord(_wordOnBottom);
                        }
                        else
                        {
                            _clickOnWordDone = false;
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                // Errors from the scripted input are logged with the state and interaction, and
                // the call ends. Flags set before the failure are kept.
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        } // END STATE Scroll_tutorial_1_state


        [State((int)STATE.STATE_SCROLL_TUTORIAL_2)]
        public void ScrollTutorial2State()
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
                    base.ScrollTutorial2State();
                }
                catch (Exception ae)
                {
                    // Activity exception    
                    _automation.LogActivityError(ae, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case (int)INTERACTION.INTERACTION0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;

                    case (int)INTERACTION.INTERACTION5:  //(5) Step 2 Click at middle of bold text in top paragraph; if(3.2) is before (4.0) in the output
                        // Mirrors the first scroll tutorial: scroll up until ScrollPercentage is
                        // 0, click the top paragraph's word, then clear the word flag on the next
                        // call.
                        if (_scrollUpInstructionDone == false)
                        {
                            moveScrollBar("up");
                        }
                        else if (_clickOnWordDone == false)
                        {
                            clickBoldWord(_wordOnTop);
                        }
                        else
                        {
                            _clickOnWordDone = false;
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        } // END STATE Scroll_tutorial_2_state


        [State((int)STATE.STATE_SCROLL_TUTORIAL_3)]
        public void ScrollTutorial3State()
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
                    base.ScrollTutorial3State();
                }
                catch (Exception ae)
                {
                    // Activity exception    
                    _automation.LogActivityError(ae, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case (int)INTERACTION.INTERACTION0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;

                    case (int)INTERACTION.INTERACTION3:
                        // Interaction 3 calls OnMoveOnButton directly rather than clicking a
                        // sprite through the controller.
                        OnMoveOnButton();
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        } // END STATE Scroll_tutorial_3_state

        [State((int)STATE.STATE_MULTIPLE_CORRECT_TUTORIAL_1)]
        public void MultipleCorrectTutorial1State()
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
                    base.MultipleCorrectTutorial1State();
                }
                catch (Exception ae)
                {
                    // Activity exception    
                    _automation.LogActivityError(ae, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case (int)INTERACTION.INTERACTION0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        // Builds the answer lists for the tutorial question. These lists are not
                        // cleared first here, whereas the practice entries clear them before
                        // making the same call.
                        setAnswersLists();
                        break;

                    case (int)INTERACTION.INTERACTION7:    // <-- ANSWER TAPE

                        // Both modes run the same steps; only the contents of _workingAnswerList
                        // differ. Example with correct answers {1,3} among five: CleanFlow clicks
                        // 1 then 3, and Incorrect clicks 0 then 2. After two releases the counter
                        // equals the correct count, so the ready button is pressed, and its
                        // release resets the counter because _questionNumPractice is still 0.
                        if (_automation.TestMode == TestModes.CleanFlow)
                        {
                            if (_selectAnswerTimesThrough < _correctAnswerIndex.Count)
                            {
                                selectAnswer(_workingAnswerList[0]);
                            }
                            else
                            {
                                clickReadyButton();
                            }
                        }

                        if (_automation.TestMode == TestModes.Incorrect)
                        {
                            if (_selectAnswerTimesThrough < _correctAnswerIndex.Count)
                            {
                                selectAnswer(_workingAnswerList[0]);
                            }
                            else
                            {
                                clickReadyButton();
                            }
                        }
                        
                        break;  // INTERACTION.INTERACTION7
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        } // END STATE MultipleCorrectState



        [State((int)STATE.STATE_MULTIPLE_CORRECT_PRACTICE_1)]
        public void MultipleCorrectPractice1State()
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
                    base.MultipleCorrectPractice1State();
                }
                catch (Exception ae)
                {
                    // Activity exception    
                    _automation.LogActivityError(ae, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case (int)INTERACTION.INTERACTION0:                                    //State_Num0 Enter State and Run Common Commands !!DO NOT REMOVE!!
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        // Marks which practice question is active; clickReadyButton and
                        // IncorrectState branch on it. Clearing _passedThroughIncorrectMode makes
                        // the Incorrect-mode check in CorrectState apply to this question alone.
                        _questionNumPractice = 1;
                        _passedThroughIncorrectMode = false;
                        break;

                    case (int)INTERACTION.INTERACTION3:                                                //State_Num3 Enter Practice Question
                        // Entering the question resets the per-question flags and rebuilds the
                        // lists from scratch, because setAnswersLists only appends.
                        _clickedOnReadyButton = false;             // <-- MUST HAVE !!DO NOT REMOVE!!
                        _firstTimeIncorrect = true;                // <-- MUST HAVE !!DO NOT REMOVE!!
                        _workingAnswerList.Clear();
                        _correctAnswerIndex.Clear();
                        _inCorrectAnswerIndex.Clear();
                        setAnswersLists();                                 // <-- MUST HAVE !!DO NOT REMOVE!!
                        break;

                    case (int)INTERACTION.INTERACTION4:            // Answer Tap Interactions
                        // Answers are clicked only after the popup has been dismissed. Before
                        // that, the ready button is pressed and released, then the popup button,
                        // whose release sets _clickedOnPopUpButton and clears
                        // _clickedOnReadyButton.
                        if (_clickedOnPopUpButton) // <-- ANSWER TAPE POPUP
                        {
                            if (_automation.TestMode == TestModes.CleanFlow)
                            {
                                if (_selectAnswerTimesThrough < _correctAnswerIndex.Count)
                                {
                                    // With test_havePlayedNowGet2 false, CleanFlow presses ready
                                    // after a single released answer instead of all the correct
                                    // ones. In practice 1 with that flag false, the ready release
                                    // leaves the counter at 1.
                                    if (!test_havePlayedNowGet2 && _selectAnswerTimesThrough == 1)
                                     {
                                         clickReadyButton();
                                     }
                                    else
                                    {
                                        selectAnswer(_workingAnswerList[0]);
                                    }
                                }
                                else
                                {
                                    clickReadyButton();
                                }
                            }

                            if (_automation.TestMode == TestModes.Incorrect)
                            {
                                // In Incorrect mode, an empty working list also leads to the ready
                                // button, so this branch never reads the head of an empty list.
                                if (_workingAnswerList.Count == 0)
                                {
                                    clickReadyButton();
                                }
                                else if (_selectAnswerTimesThrough < _correctAnswerIndex.Count)
                                {
                                    selectAnswer(_workingAnswerList[0]);
                                }
                                else
                                {
                                    clickReadyButton();
                                }
                            }
                        }   // <-- END ANSWER TAPE POPUP
                        else // <-- ANSWER READY POPUP
                        {
                            // _clickedOnReadyButton is set by the ready release and cleared by the
                            // popup release, so the calls run ready press, ready release, popup
                            // press, popup release.
                            if (_clickedOnReadyButton)   // <-- POPUP BUTTON CLICKED
                            {
                                clickPopUpButton();
                            }
                            else  // <-- READY BUTTON CLICKED
                            {
                                 clickReadyButton();
                            }
                        }      // <-- END ANSWER READY POPUP
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        } // END STATE MultipleCorrectState



        /// <summary>
        /// The State attribute, not the method name, binds this method to the second practice
        /// state, and it runs the base MultipleCorrectPractice2State.
        /// </summary>
        [State((int)STATE.STATE_MULTIPLE_CORRECT_PRACTICE_2)]      // <-- Practice screen 2
        public void MultipleCorrectTutorial3State()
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
                    base.MultipleCorrectPractice2State();
                }
                catch (Exception ae)
                {
                    // Activity exception    
                    _automation.LogActivityError(ae, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case (int)INTERACTION.INTERACTION0:                                    //State_NumX Enter State and Run Common Commands !!DO NOT REMOVE!!
                        // Same entry as practice 1 but for question 2. This makes clickReadyButton
                        // always reset the answer counter on release, and makes IncorrectState
                        // stop one answer short.
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        _passedThroughIncorrectMode = false;
                        _questionNumPractice = 2;
                        break;

                    case (int)INTERACTION.INTERACTION2:                                                //State_NumX Enter Practice Question
                        // Unlike practice 1, this entry also clears _clickedOnPopUpButton, so each
                        // question here starts with the ready and popup presses before any answer.
                        _clickedOnReadyButton = false;             // <-- MUST HAVE !!DO NOT REMOVE!!
                        _clickedOnPopUpButton = false;             // <-- MUST HAVE !!DO NOT REMOVE!!
                        _firstTimeIncorrect = true;                // <-- MUST HAVE !!DO NOT REMOVE!!
                        _workingAnswerList.Clear();
                        _correctAnswerIndex.Clear();
                        _inCorrectAnswerIndex.Clear();
                        setAnswersLists();                                 // <-- MUST HAVE !!DO NOT REMOVE!!
                        break;
                        
                    case (int)INTERACTION.INTERACTION3:            // Answer Tap Interactions
                        // Same answer-or-ready choice as practice 1, but without the single-answer
                        // ready shortcut in CleanFlow.
                        if (_clickedOnPopUpButton)
                        {
                            if (_automation.TestMode == TestModes.CleanFlow)
                            {
                                if (_selectAnswerTimesThrough < _correctAnswerIndex.Count)
                                {
                                    selectAnswer(_workingAnswerList[0]);
                                }
                                else
                                {
                                    clickReadyButton();
                                }
                            }

                            if (_automation.TestMode == TestModes.Incorrect)
                            {
                                if (_automation.TestMode == TestModes.Incorrect)
                                {
                                    if (_workingAnswerList.Count == 0)
                                    {
                                        clickReadyButton();
                                    }
                                    else if (_selectAnswerTimesThrough < _correctAnswerIndex.Count)
                                    {
                                        selectAnswer(_workingAnswerList[0]);
                                    }
                                    else
                                    {
                                        clickReadyButton();
                                    }
                                }
                            }
                        }
                        else 
                        {
                            if (_clickedOnReadyButton)
                            {
                                clickPopUpButton();
                            }
                            else  
                            {
                                 clickReadyButton();
                            }
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        } // END STATE MultipleCorrectTutorial3State


        [State((int)STATE.STATE_DIRECTIONS_SHOULDER_BUTTON_LIVE)]
        public void CorrectState()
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
                    base.CorrectState();
                }
                catch (Exception ae)
                {
                    // Activity exception    
                    _automation.LogActivityError(ae, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case (int)INTERACTION.INTERACTION0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);

                        // Incorrect mode must reach this state only after IncorrectState has run
                        // for the current question. Otherwise the error names the question number
                        // and the run is marked failed, while the state still continues.
                        if ((_automation.TestMode == TestModes.Incorrect) && !_passedThroughIncorrectMode)
                        {
                            _logger.Error(string.Format("@@@@ DEBUG @@@@ CORRECT_STATE -- FAILED -- TestMode: {0} -- An incorrect answer was not picked in quesiton {1} before coming to the correct state."
                                , _automation.TestMode, _questionNumPractice));
                            _passed = false;
                        }
                        break;

                    case (int)INTERACTION.INTERACTION3:
                        OnMoveOnButton();
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        } // END STATE CORRECT STATE


        [State((int)STATE.STATE_DIRECTIONS_SHOULDER_BUTTON_INCORRECT)]
        public void IncorrectState()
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
                    base.IncorrectState();
                }
                catch (Exception ae)
                {
                    // Activity exception    
                    _automation.LogActivityError(ae, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case (int)INTERACTION.INTERACTION0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);

                        // Counters and the ready flag are reset only on the first entry into this
                        // state per question, since the practice entries set _firstTimeIncorrect
                        // back to true. Later entries keep the counts.
                        if (_firstTimeIncorrect)
                        {
                            _selectAnswerTimesThrough = 0;
                            _selectAnswerTimesThrough = 0;
                            _clickedReadyButtonTimesThrough = 0;
                            _clickedOnReadyButton = false;
                            _firstTimeIncorrect = false;
                            _passedThroughIncorrectMode = true;
                        }

                        // Any visit here in CleanFlow means a wrong answer was submitted, so the
                        // run is marked failed, but the scripted input still continues.
                        if (_automation.TestMode == TestModes.CleanFlow)
                        {
                            _logger.Error(string.Format("@@@@ DEBUG @@@@ INCORRECT_STATE -- FAILED -- TestMode: {0} -- An incorrect answer was picked in quesiton {1}"
                                , _automation.TestMode, _questionNumPractice));
                            _passed = false;
                        }
                        break;

                    case (int)INTERACTION.INTERACTION4:  //If picked correct answers, then press 'move on' button to continue

                        if (_debug)
                        {
                            _logger.Debug(string.Format("@@@@ DEBUG @@@@ Current Question: {0}", _questionNumPractice));
                        }

                        // Once move-on is enabled, the test presses it and does nothing else on
                        // this call.
                        if (NavBar.IsButtonEnabled(NavBarButton.MoveOn))
                        {
                            OnMoveOnButton();
                        }
                        else
                        {
                            // When the ready count is 2 or 3, another ready click is issued and
                            // counted before the checks below run in the same call.
                            if (_clickedReadyButtonTimesThrough == 2 || _clickedReadyButtonTimesThrough == 3)
                            {
                                clickReadyButton();
                                _clickedReadyButtonTimesThrough++;
                            }

                            // Once a ready release has set _clickedOnReadyButton and the count has
                            // reached 4, the lists are rebuilt from test_question. Only correct
                            // indices are queued, in either mode, so the following calls select
                            // correct answers.
                            if (_clickedOnReadyButton && _clickedReadyButtonTimesThrough == 4)
                            {
                                _selectAnswerTimesThrough = 0;
                                _clickedOnReadyButton = false;
                                _workingAnswerList.Clear();
                                _correctAnswerIndex.Clear();
                                _inCorrectAnswerIndex.Clear();

                                // Same split as setAnswersLists, but the working list gets only
                                // the correct indices, whatever the mode.
                                for (int i = 0; i < test_question.AllAnswers.Count; i++)
                                {
                                    if (test_question.CorrectAnswers.Contains(i))
                                    {
                                        _correctAnswerIndex.Add(i);
                                    }
                                    else
                                    {
                                        _inCorrectAnswerIndex.Add(i);
                                    }
                                }

                                for (int j = 0; j < _correctAnswerIndex.Count; j++)
                                {
                                    _workingAnswerList.Add(_correctAnswerIndex[j]);
                                }
                            }
                            else
                            {
                                // Question 2 stops selecting one answer short of the correct count
                                // before pressing ready, while question 1 selects the full count.
                                // Each call that reaches clickReadyButton here adds to the ready
                                // count, so a press and its release add two.
                                if (_questionNumPractice == 2)
                                {
                                    if (_selectAnswerTimesThrough < _correctAnswerIndex.Count - 1)
                                    {
                                        selectAnswer(_workingAnswerList[0]);
                                        
                                    }
                                    else
                                    {
                                        clickReadyButton();
                                        _clickedReadyButtonTimesThrough++;
                                    }
                                }
                                else
                                {
                                    if (_selectAnswerTimesThrough < _correctAnswerIndex.Count)
                                    {
                                        selectAnswer(_workingAnswerList[0]);
                                        
                                    }
                                    else
                                    {
                                        clickReadyButton();
                                        _clickedReadyButtonTimesThrough++;
                                    }
                                }
                            }
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        } // END STATE INCORRECT_STATE

        [State((int)STATE.STATE_OUTRO_SHOULDER_BUTTON_LIVE)]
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
                catch (Exception ae)
                {
                    // Activity exception    
                    _automation.LogActivityError(ae, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case (int)INTERACTION.INTERACTION0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;

                    case (int)INTERACTION.INTERACTION3:
                        if (_debug)
                        {
                            _logger.Warning((string.Format("@@@@ DEBUG @@@@ TURN OFF DEBUG")));
                        }

                        // The first call at interaction 3 combines _passed with the end-of-flow
                        // check, logs it with the mode and dataset, and posts it once. Later calls
                        // hand control to AutomationLetsGo.
                        if (!_posted)
                        {
                            _passed = _automation.VerifyFlowAtEnd(_passed);
                            _posted = true;
                            _logger.Info("Final result: " + _passed + " TestMode: " + _automation.TestMode + " Dataset: " + DataSet);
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
        } // END STATE Outro



        [State((int)STATE.STATE_REWARD_SCREEN)]
        public void RewardScreenState()
        {

            // The reward screen has no flow key and no interaction-0 check. Its only scripted step
            // is AutomationLetsGo at interaction 53.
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
                catch (Exception ae)
                {
                    // Activity exception    
                    _automation.LogActivityError(ae, StateManager.State, StateManager.Interaction);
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


        } // END STATE RewardScreenState




        /// <summary>
        /// Alternates a press on the pane's down or up button with its release, one half per call.
        /// Any direction other than "down" uses the up button. After either half it checks
        /// ScrollPercentage and sets the matching done flag only at exactly 1 for down or 0 for up,
        /// so callers keep invoking it until the pane reaches its end.
        /// </summary>
        public void moveScrollBar(string direction)
        {
            if (_debug)
            {
                _logger.Info(string.Format("@@@@ DEBUG @@@@ moveScrollBar --> Current Percentage = {0}", test_paragraphScrollPane.ScrollPercentage.ToString()));
            }

            if (_automation.Controller.IsProcessingClick)
            {
                _automation.Controller.ReleaseMouseButton(MouseButtons.Left);
            }
            else
            {
                if (direction == "down")
                {
                    _automation.Controller.ClickOnSprite(test_paragraphScrollPane.DownButton);
                }
                else
                {
                    _automation.Controller.ClickOnSprite(test_paragraphScrollPane.UpButton);
                }
            }

            if (direction == "down")
            {
                if (test_paragraphScrollPane.ScrollPercentage == 1)
                {
                    _scrollDownInstructionDone = true;
                }
            }
            else
            {
                if (test_paragraphScrollPane.ScrollPercentage == 0)
                {
                    _scrollUpInstructionDone = true;
                }
            }
        }


        /// <summary>
        /// Presses at a point inside the first occurrence of the word in the paragraph's text mesh,
        /// then releases on the next call and sets _clickOnWordDone. Example: if the word starts at
        /// character 40, the point is the location of character 42 with 7 added to Y. If the word
        /// is absent, IndexOf returns -1, so character 1 is used.
        /// </summary>
        public void clickBoldWord(string wordToClick)
        {
            if (_automation.Controller.IsProcessingClick)
            {
                if (_debug)
                {
                    _logger.Info(string.Format("@@@@ DEBUG @@@@ clickBoldWord -- Releasing Mouse from word ({0}) -- TestMode ({1})", wordToClick, _automation.TestMode));
                }
                _automation.Controller.ReleaseMouseButton(MouseButtons.Left);
                _clickOnWordDone = true;
            }
            else
            {
                if (_debug)
                {
                    _logger.Info(string.Format("@@@@ DEBUG @@@@ clickBoldWord -- Word to click on = ({0}) -- TestMode ({1})", wordToClick, _automation.TestMode));
                }

                // paragraphTxt holds the paragraph's string form, while the click position is
                // computed from GetTextMeshText instead.
                paragraphTxt = test_paragraphText.ToString();

                string[] words = paragraphTxt.Split(' ');

                // The sprite's ScreenLocation is added to the location that
                // ConvertPositionToLocation returns, forming the point passed to ClickOnPoint.
                Point index = (test_paragraphText.ConvertPositionToLocation(test_paragraphText.GetTextMeshText().IndexOf(wordToClick)+2) + ((ISprite)test_paragraphText).ScreenLocation);
                index.Y += 7;

                _automation.Controller.ClickOnPoint(index);
            }
        }


        /// <summary>
        /// Presses the ready button sprite, or releases it when a click is in progress. The release
        /// sets _clickedOnReadyButton and resets the answer counter in the tutorial (question 0),
        /// in practice 2, and in practice 1 only when test_havePlayedNowGet2 is true; otherwise the
        /// counter keeps its value.
        /// </summary>
        public void clickReadyButton()
        {
            if (_automation.Controller.IsProcessingClick)
            {
                _automation.Controller.ReleaseMouseButton(MouseButtons.Left);
                _clickedOnReadyButton = true;

                if (_questionNumPractice == 0)
                {
                    _selectAnswerTimesThrough = 0;
                }

                if (_questionNumPractice == 1 && test_havePlayedNowGet2)
                {
                    _selectAnswerTimesThrough = 0;
                }

                if (_questionNumPractice == 2)
                {
                    _selectAnswerTimesThrough = 0;
                }

                if (_debug)
                {
                    _logger.Info(string.Format("@@@@ DEBUG @@@@ clickReadyButton -- Release Mouse -- Ready Button for question ({0}) -- TestMode ({1})", _questionNumPractice, _automation.TestMode));
                }
            }
            else
            {
                _automation.Controller.ClickOnSprite(test_readyButton);
                if (_debug)
                {
                    _logger.Info(string.Format("@@@@ DEBUG @@@@ clickReadyButton -- Click on Sprite -- Ready Button for question ({0}) -- TestMode ({1})", _questionNumPractice, _automation.TestMode));
                }
            }
        }

        /// <summary>
        /// Presses the popup sprite, or on release marks the popup done and clears the ready flag.
        /// That moves the practice states from the ready/popup sequence to answer selection.
        /// </summary>
        public void clickPopUpButton()
        {
            if (_automation.Controller.IsProcessingClick)
            {
                _automation.Controller.ReleaseMouseButton(MouseButtons.Left);
                _clickedOnReadyButton = false;
                _clickedOnPopUpButton = true;
                _clickedOnReadyButton = false;
                if (_debug)
                {
                    _logger.Info(string.Format("@@@@ DEBUG @@@@ clickPopUpButton -- Release Mouse -- Popup Button -- TestMode ({0})", _automation.TestMode));
                }
            }
            else
            {
                _automation.Controller.ClickOnSprite(test_popUpButton);
                if (_debug)
                {
                    _logger.Info(string.Format("@@@@ DEBUG @@@@ clickPopUpButton -- Click on Sprite -- Popup Button -- TestMode ({0})", _automation.TestMode));
                }
            }
        }


        /// <summary>
        /// A press clicks the answer sprite at indexValue. The release removes that value from
        /// _workingAnswerList and counts it, so on the next call _workingAnswerList[0] is the
        /// following queued index. Callers pass the list's head on both halves, so the released
        /// value is the one that was pressed.
        /// </summary>
        public void selectAnswer(int indexValue)
        {
            if (_automation.Controller.IsProcessingClick)
            {
                _automation.Controller.ReleaseMouseButton(MouseButtons.Left);
                _workingAnswerList.Remove(indexValue);
                _selectAnswerTimesThrough++;
                if (_debug)
                {
                    _logger.Info(string.Format("@@@@ DEBUG @@@@ selectAnswer -- Release Mouse from answer sprite index value {0} -- TestMode ({1})", indexValue, _automation.TestMode));
                }
            }
            else
            {
                _automation.Controller.ClickOnSprite(test_question.AllAnswers[indexValue]);
                if (_debug)
                {
                    _logger.Info(string.Format("@@@@ DEBUG @@@@ selectAnswer -- Click on answer sprite index value {0} -- TestMode ({1})", indexValue, _automation.TestMode));
                }
            }
        }

        /// <summary>
        /// Splits test_question's answer indices by whether CorrectAnswers contains them, then
        /// appends the queue for the current mode. In any other mode the working list gets nothing.
        /// Example: five answers with correct {1,3} give correct [1,3] and incorrect [0,2,4], with
        /// a working list of [1,3] in CleanFlow or [0,2,4,1,3] in Incorrect.
        /// </summary>
        public void setAnswersLists()
        {
            for (int i = 0; i < test_question.AllAnswers.Count; i++)
            {
                if (test_question.CorrectAnswers.Contains(i))
                {
                    _correctAnswerIndex.Add(i);
                }
                else
                {
                    _inCorrectAnswerIndex.Add(i);
                }
            }

            // CleanFlow queues only correct indices, in ascending order.
            if (_automation.TestMode == TestModes.CleanFlow)
            {
                for (int i = 0; i < _correctAnswerIndex.Count; i++)
                {
                    _workingAnswerList.Add(_correctAnswerIndex[i]);
                }
            }

            // Incorrect mode queues every incorrect index ahead of the correct ones. Callers
            // select only as many as the correct count, so the first picks are wrong answers.
            if (_automation.TestMode == TestModes.Incorrect)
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

            // Traces all three lists, but only when _debug is set.
            if (_debug)
            {
                for (int i = 0; i < _correctAnswerIndex.Count; i++)
                {
                    _logger.Info(string.Format("@@@@ DEBUG @@@@ _correctAnswerIndex list value = {0} --> Used in TestMode AllCorrect.", _correctAnswerIndex[i]));
                }
                for (int i = 0; i < _inCorrectAnswerIndex.Count; i++)
                {
                    _logger.Info(string.Format("@@@@ DEBUG @@@@ _inCorrectAnswerIndex list value = {0} --> Used in TestMode AllIncorrect.", _inCorrectAnswerIndex[i]));
                }
                for (int i = 0; i < _workingAnswerList.Count; i++)
                {
                    _logger.Info(string.Format("@@@@ DEBUG @@@@ _workingAnswerList list value = {0} --> This should match the list from the running TestMode. ({1})", _workingAnswerList[i], _automation.TestMode));
                }
            }
        }



        //************************************
        //*********^ STATES ^*****************
        //************************************




        //Sets up the flow for the test. works by adding string refernces to a list.
        private void SetFlow()
        {
            // Each key is the state number followed by .0, matching the interaction-0 VerifyFlow
            // call that the state makes.
            _automation.Flow.Add(String.Format("{0}.0", (int)STATE.STATE_SPLASH), false);
            _automation.Flow.Add(String.Format("{0}.0", (int)STATE.STATE_INTRO), false);
            _automation.Flow.Add(String.Format("{0}.0", (int)STATE.STATE_SCROLL_TUTORIAL_1), false);
            _automation.Flow.Add(String.Format("{0}.0", (int)STATE.STATE_SCROLL_TUTORIAL_2), false);
            _automation.Flow.Add(String.Format("{0}.0", (int)STATE.STATE_SCROLL_TUTORIAL_3), false);
            _automation.Flow.Add(String.Format("{0}.0", (int)STATE.STATE_MULTIPLE_CORRECT_TUTORIAL_1), false);
            _automation.Flow.Add(String.Format("{0}.0", (int)STATE.STATE_MULTIPLE_CORRECT_PRACTICE_1), false);
            _automation.Flow.Add(String.Format("{0}.0", (int)STATE.STATE_MULTIPLE_CORRECT_PRACTICE_2), false);
            _automation.Flow.Add(String.Format("{0}.0", (int)STATE.STATE_DIRECTIONS_SHOULDER_BUTTON_LIVE), false);
            _automation.Flow.Add(String.Format("{0}.0", (int)STATE.STATE_OUTRO_SHOULDER_BUTTON_LIVE), false);
            // The incorrect state is expected only in Incorrect mode. In CleanFlow, reaching it
            // marks the run failed inside IncorrectState.
            if (_automation.TestMode == TestModes.Incorrect)
            {
                _automation.Flow.Add(String.Format("{0}.0", (int)STATE.STATE_DIRECTIONS_SHOULDER_BUTTON_INCORRECT), false);
            }
        }
    }
}
