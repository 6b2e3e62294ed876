/*
 * Drives a cloze-passage activity automatically through its states to test it. Each State method
 * runs the base activity step and then, keyed on the current interaction number, performs
 * simulated clicks and checks. While boxes are being filled, clickBoxandWord runs its own
 * sub-state machine on _automation.State, working from the last box to the first: press a box,
 * click an option chosen by setTheWord for the test mode, release it, scroll back up, and repeat.
 * Before filling starts, initialAnswerCheck requires every box to be empty and scrollToBottom
 * drags the pane down; after the answer check, checkAnswerBoxes clears _passed if the counts don't
 * fit the mode. Mouse actions span frames: one call presses, and a later call sees the button held
 * and releases it.
 */
using System;
using System.Collections.Generic;
using SelvoVel.ClozePassage;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Sprites;
using ValneRex.Static;
using UnityEngine;

namespace SelvoVel.Test_ClozePassage
{
    /// <summary>
    /// Test_ClozePassage class
    /// </summary>
    [AutomationMode(TestModes.INCORRECT, true)]
    [AutomationActivityTest]
    [AutomationMode(TestModes.CORRECT, true)]
    public class Test_ClozePassage : ClozePassage.ClozePassage
    {
        /// <summary>
        /// Create an instance of Lanvania.Automation.IAutomation interface, class Automation
        /// </summary>
        protected readonly IAutomation _automation;
        /// <summary>
        /// Create an instance of Lanvania.Automation.Interface.IAutomationDetector interface, class AutomationDetector
        /// </summary>
        private readonly IAutomationDetector _automationDetector;

        /// <summary>
        /// Create an instance of ValneRex.Framework.ILogger interface
        /// </summary>
        private ILogger _logger;

        /// <summary>
        /// Drag start for scrollToBottom; it is reset to the slider's center on each call and moved
        /// through ref by WalkToPoint.
        /// </summary>
        private Point _BeginPoint;

        /// <summary>
        /// Drag target for scrollToBottom, which is the top-right corner of the scroll pane's down
        /// button.
        /// </summary>
        private Point _EndPoint;

        /// <summary>
        /// Interaction number read from StateManager at the start of each State method, before the
        /// base state runs; it is -1 until the first state runs.
        /// </summary>
        private int _currentInteraction = -1;

        /// <summary>
        /// Stays 0 until scrollToBottom releases the slider at the bottom and sets it to 7; State5
        /// and clickBoxandWord only test zero versus nonzero, so any nonzero value means the pane
        /// has been scrolled down.
        /// </summary>
        private int _returnValue = 0;

        /// <summary>
        /// Index into Test_options returned by setTheWord, from 0 to 3.
        /// </summary>
        private int _wordToUse;

        /// <summary>
        /// Overall result; it starts true and is only ever cleared, by initialAnswerCheck or
        /// checkAnswerBoxes, then passed through VerifyFlowAtEnd and posted in State4.
        /// </summary>
        private bool _passed = true;

        /// <summary>
        /// Set once the final result has been posted, so State4 posts only once and later frames
        /// hand over to AutomationLetsGo.
        /// </summary>
        private bool posted = false;

        /// <summary>
        /// Set by checkAnswerBoxes after it runs; it is read only in that method's debug log.
        /// </summary>
        private bool allBoxesEmpty = false;

        /// <summary>
        /// Becomes true after initialAnswerCheck has run; until then, sub-state 0 of
        /// clickBoxandWord keeps working the check button instead of scrolling and filling boxes.
        /// </summary>
        private bool initialAnswerCheck_validation = false;

        /// <summary>
        /// Index of the next box to press; it counts down from NumBoxes - 1 (set in State1 at
        /// interaction 5) and stops at 0.
        /// </summary>
        private int _boxCount = 0;

        /// <summary>
        /// Up-button clicks made in the current scroll-up pass; it is reset to 0 in sub-state 4.
        /// </summary>
        private int _clickCount = 0;

        /// <summary>
        /// Index into Test_targets for the box being filled; it counts down from NumBoxes - 1, and
        /// when it is already 0 after a release the sub-state moves to 666, which no case handles,
        /// so filling stops.
        /// </summary>
        private int _targetCount = 0;

        /// <summary>
        /// Number of up-button clicks for one scroll-up pass; sub-state 3 chooses it from GUI mode
        /// and DataSet, and it is compared with _clickCount as an int.
        /// </summary>
        private double _scrollValue = 0;

        /// <summary>
        /// Script copied from the automation in State1 at interaction 0 when one exists and the
        /// test type lacks the Sequence flag; otherwise it stays null.
        /// </summary>
        Dictionary<string, object> listScriptString = null;

        private Dictionary<int, bool> wrongAnswers = new Dictionary<int, bool>();

        /// <summary>
        /// Constant false here; when true it turns on verbose automation, the debug grid and mouse
        /// indicator, and the extra log lines.
        /// </summary>
        private bool printDebug = false;

        /// <summary>
        /// Reads and writes EndTest on the automation object directly and holds no state of its
        /// own.
        /// </summary>
        private bool _letsGo {
            get {
                return _automation.EndTest;
            }
            set
            {
                _automation.EndTest = value;
            }
        }

        /// <summary>
        /// Test_ClozePassage constructor
        /// </summary>
        /// <param name="dependencies">is the ActivityDependencies</param>
        /// <param name="scrollPaneFactory">is the VerticalScrollPaneFactory</param>
        /// <param name="paragraphFactory">is the ParagraphWithBoxesFactory</param>
        public Test_ClozePassage( ActivityDependencies dependencies,
                                 IAutomation auto, 
                                 IVerticalScrollPaneFactory scrollPaneFactory,
                                 IParagraphWithBoxesFactory paragraphFactory,
                                 IAutomationDetector automationDetector)
            : base(dependencies, scrollPaneFactory, paragraphFactory)
        {
            // Keeps the injected automation and detector; the logger comes from the activity
            // dependencies.
            _automation = auto;
            _automationDetector = automationDetector;

            _logger = dependencies.Logger;

            if (printDebug)
            {
                _automation.Verbose = true;
            }

            // Registers this activity with the automation before any state runs.
            _automation.SetupAutomation(this, true);

            // Sub-state 0 starts clickBoxandWord at the check-button step; setFlow runs after
            // this, so the flow keys exist before any State method calls VerifyFlow.
            _automation.State = 0;

            //set the flow
            setFlow();
        }

        /// <summary>
        /// RewardScreenState method
        /// </summary>
        [State(-9999)]
        public new void RewardScreenState()
        {
            // End test without completing the activity
            if (_automation.CheckToEndActivity())
            {
                // When the automation asks to end early, LetsGo runs instead and the activity step
                // is skipped entirely; every State method except State6 starts this way.
                LetsGo();
            }
            else
            {
                try
                {
                    // The interaction is captured before the base step runs, so the switch acts on
                    // the interaction that was current when this frame began, even if the base
                    // step advances it.
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        // The inner catch logs a failure in the activity itself separately, so the
                        // automation steps below still run; the outer catch logs failures in the
                        // automation code.
                        base.RewardScreenState();
                    }
                    catch (Exception exc)
                    {
                        _automation.LogActivityError(exc, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        // Reward Fade In
                        case 53:
                            // At interaction 53, the reward fade-in, control is handed to
                            // AutomationLetsGo.
                            _automation.AutomationLetsGo(this);
                            break;
                        default:
                            break;
                    }
                }
                catch (Exception exc)
                {
                    _automation.LogAutomationError(exc, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// State1 method
        /// </summary>
        [State(1)]
        public void State1()
        {
            // End test without completing the activity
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
                        base.State1();
                    }
                    catch (Exception exc)
                    {
                        _automation.LogActivityError(exc, StateManager.State, StateManager.Interaction);
                    }
                    
                    // Before reach the final state, we can disable interaction
                    switch (_currentInteraction)
                    {
                        // Tutorial
                        case 0:
                            //Ensure that state start with interaction 0
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            //get ScriptString
                            if (_automation.Script != null && (_automation.TestType & TestTypes.Sequence) != TestTypes.Sequence)
                            {
                                _logger.Info("@@@@ DEBUG @@@@ - Automation.Atuomation.Script NOT NULL");
                                // Script entries are kept only when the test type is not a
                                // Sequence.
                                listScriptString = _automation.Script;
                            }
                            else
                                _logger.Info("@@@@ DEBUG @@@@ - Automation.Atuomation.Script IS NULL");

                            // In RANDOM mode this reads listScriptString.Count, so it relies on
                            // the script having been copied above; the branch only logs, and only
                            // when printDebug is on.
                            if (_automation.TestMode == TestModes.RANDOM)
                            {
                                if (listScriptString.Count > 1)
                                {
                                    if (printDebug)
                                    {
                                        _logger.Warning("@@@@ DEBUG @@@@ - listScriptString.Count = (" + listScriptString.Count + ")");
                                        _logger.Info("@@@@ DEBUG @@@@ - testMode = (" + _automation.TestMode + ")");
                                    }
                                }
                            }
                            else if (printDebug)
                                _logger.Warning("**** DEBUG **** listScriptString = null");
                            break;
                        // Fade In
                        case 1:
                            //create the grid
                            if (printDebug)
                            {
                                // The debug grid and mouse indicator are created only when
                                // printDebug is on.
                                _automation.Controller.CreateGrid(this);

                                //create mouse indicator
                                _automation.Controller.CreateMouseIndicator(this);
                            }
                            break;
                        case 5:
                            // Both counters start at the last index, so boxes are filled from the
                            // end of the passage back to the first; for example, with 4 boxes both
                            // counters start at 3.
                            _boxCount = (Test_passage.NumBoxes) - 1;

                            _targetCount = (Test_passage.NumBoxes) - 1;

                            _logger.Info(" %%%%%%  Dataset (" + DataSet + "), Number of questions ("
                                         + Test_passage.NumBoxes +
                                         "), mode (" +
                                         _automation.TestMode
                                         .ToString() +
                                         ") %%%%%% ");
                            break;


                        // Choose Word
                        case 6:
                            // Interaction 6 is where the boxes get filled; this runs once per
                            // frame, and each call advances clickBoxandWord by one sub-step.
                            clickBoxandWord();
                            break;               
                    }
                }
                catch (Exception exc)
                {
                    _automation.LogAutomationError(exc, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// State2 method
        /// </summary>
        [State(2)]
        public void State2()
        {
            // End test without completing the activity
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
                        base.State2();
                    }
                    catch (Exception exc)
                    {
                        _automation.LogActivityError(exc, StateManager.State, StateManager.Interaction);
                    }

                    // Before reach the final state, we can disable interaction
                    switch (_currentInteraction)
                    {
                        // Fade In
                        case 0:
                            //Ensure that state start with interaction 0
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        // Initial Check
                        case 5:
                            // The check button is clicked only while Test_finishedReg is enabled;
                            // clickOnCheckButton presses it on one frame and releases it on the
                            // next.
                            if (Test_finishedReg.IsEnabled)
                            {
                                clickOnCheckButton();
                            }
                            break;
                    }
                }
                catch (Exception exc)
                {
                    _automation.LogAutomationError(exc, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// State3 method
        /// </summary>
        [State(3)]
        public void State3()
        {
            // End test without completing the activity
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
                        base.State3();
                    }
                    catch (Exception exc)
                    {
                        _automation.LogActivityError(exc, StateManager.State, StateManager.Interaction);
                    }

                    // Before reach the final state, we can disable interaction
                    switch (_currentInteraction)
                    {
                        // Tutorial, initial dissapear
                        case 0:
                            //Ensure that state start with interaction 0
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        // Choose word
                        case 6:
                            if (printDebug)
                            {
                                _logger.Warning("     %% Number of correctly filled boxes = (" + Test_passage.NumCorrectlyFilledBoxes + ") %% ");
                            }

                            // At interaction 6 the filled boxes are judged against the test mode.
                            checkAnswerBoxes();
                            
                            break;
                        default:
                            // Any other interaction moves on through OnMoveOnButton, but only
                            // while user input is on and the nav bar's CHECK button is enabled.
                            if (UserInput.IsEnabled && NavBar.IsButtonEnabled(NavBarButton.CHECK))
                            {
                                OnMoveOnButton();
                            }
                            break;
                    }
                }
                catch (Exception exc)
                {
                    _automation.LogAutomationError(exc, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// State4 method
        /// </summary>
        [State(4)]
        public void State4()
        {
            // End test without completing the activity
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
                        base.State4();
                    }
                    catch (Exception exc)
                    {
                        _automation.LogActivityError(exc, StateManager.State, StateManager.Interaction);
                    }

                    // Final animation
                    switch (_currentInteraction)
                    {
                        case 0:
                            //Ensure that state start with interaction 0
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 5:
                            // On the first frame at interaction 5, VerifyFlowAtEnd checks the flow
                            // and combines it with _passed, and the result is posted; posted stops
                            // this from running twice.
                            if (posted == false)
                            {
                                if (printDebug)
                                    _logger.Info("<><><><><><><><><><> Final state, exiting program - State: ("
                                        + StateManager.State + ") Interaction: (" + StateManager.Interaction + ")");

                                _passed = _automation.VerifyFlowAtEnd(_passed);
                                posted = true;
                                _logger.Info(" [*][*][*][*][*][*]  Final Result = (" + _passed + "), Dataset = (" + DataSet + ")" + ", Test mode: (" + _automation.TestMode.ToString() + ") [*][*][*][*][*][*]");
                                _automation.PostFinalResult(_passed);
                            }
                            else
                            {
                                // Later frames at interaction 5 hand control to AutomationLetsGo.
                                _automation.AutomationLetsGo(this);
                            }
                            break;
                    }
                }
                catch (Exception exc)
                {
                    _automation.LogAutomationError(exc, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// State5 method
        /// </summary>
        [State(5)]
        public void State5()
        {
            // End test without completing the activity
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
                        base.State5();
                    }
                    catch (Exception exc)
                    {
                        _automation.LogActivityError(exc, StateManager.State, StateManager.Interaction);
                    }

                    // Before reach the final state, we can disable interaction
                    switch (_currentInteraction)
                    {
                        // Fade In
                        case 0:
                            //Ensure that state start with interaction 0
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;

                        // Interaction 4 takes no automation action.
                        case 4:
                            // scroll pane fade in
                            break;

                        // Activity (state 5)
                        case 5:
                            // The pane is dragged to the bottom first; once _returnValue is
                            // nonzero, each frame goes to clickBoxandWord instead.
                            if (_returnValue == 0)
                            {
                                scrollToBottom();
                            }
                            else
                            {
                                clickBoxandWord();
                            }
                            break;
                    }
                }
                catch (Exception exc)
                {
                    _automation.LogAutomationError(exc, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// State6 method
        /// </summary>
        [State(6)]
        public void State6()
        {
            // State 6 has no automation steps of its own; EmptyAutomationState is given
            // base.State6 along with the current state and interaction to run it.
            _automation.EmptyAutomationState(base.State6, StateManager.State, StateManager.Interaction);
        }

        /// <summary>
        /// Click on:
        /// 1) box
        /// 2) scroll up icon
        /// 3) send word
        /// 4) clear
        /// </summary>
        private void clickBoxandWord()
        {
            if (printDebug)
            {
                _logger.Warning(" ======clickBoxandWord====== ");
            }

            // Sub-states are: 0 for the empty check and scrolling down, 1 to press a box, 2 to
            // choose a word, 3 to scroll up, and 4 to reset to 0; 666 matches no case, so once it
            // is set nothing more happens here.
            switch (_automation.State)
            {
                case 0:

                    // Until initialAnswerCheck has run, this step clicks Test_finishedDim; the
                    // next frame finds the button held, releases it and checks that every box is
                    // empty.
                    if (initialAnswerCheck_validation == false)
                    {
                        if (printDebug)
                        {
                            _logger.Warning(" %%%%%% ====== Click the check button first. Test mode (" +
                                            _automation.TestMode + ")====== %%%%%% ");
                            _logger.Warning(" %%%%%% ====== UserInput.IsEnabled =  (" + UserInput.IsEnabled + ")====== %%%%%% ");
                        }
                        if (UserInput.IsEnabled)
                        {
                            if (_automation.Controller.IsMouseButtonPressed(0))
                            {
                                _automation.Controller.ReleaseMouseButton(0, true);
                                initialAnswerCheck();
                            }
                            else
                            {
                                _automation.Controller.ClickOnSprite(Test_finishedDim);
                            }
                        }
                           
                    }
                    else
                    {
                        // After the empty check, the pane is dragged to the bottom before filling
                        // starts; once _returnValue is nonzero, each pass through 0 moves straight
                        // to 1.
                        if (_returnValue == 0)
                        {
                            scrollToBottom();
                        }
                        else
                        {
                            _automation.State = 1;    
                        }
                    }
                    break;

                /* State 1 - Clicking the word box */
                case 1:
                    if (printDebug)
                    {
                        _logger.Warning("     ** Click on the box **");
                        _logger.Warning("     && box = (" + (_boxCount + 1) + ") / (" + Test_passage.NumBoxes + ") &&");

                    }
                    // A clickable box gets a synthetic press at the center of its screen rect,
                    // with itself as the only sprite under the point; a box that is not clickable
                    // is skipped to the scroll-up step without changing either counter.
                    if (Test_passage.GetWordBoxAtIndex(_boxCount).IsClickable)
                    {
                        (Test_passage.GetWordBoxAtIndex(_boxCount)).FirePressed(Test_passage.GetWordBoxAtIndex(_boxCount), new Interface.Manager.PressEventArgs
                        {
                            Point = Test_passage.GetWordBoxAtIndex(_boxCount).ScreenRect.Center,
                            SpritesUnderPoint = new Interface.Manager.SpritesUnderPoint(new[] { Test_passage.GetWordBoxAtIndex(_boxCount) })
                        });
                        _automation.State = 2;
                    }
                    else
                    {
                        _automation.State = 3;
                    }
                    break;

                /* State 2 - Clicking the word to put into the box */
                case 2:
                    // This step takes two frames: the first clicks an option and lowers _boxCount,
                    // and the next sees the mouse held and releases it.
                    if (_automation.Controller.IsMouseButtonPressed(0))
                    {
                        _automation.Controller.ReleaseMouseButton(0, true);
                        _automation.State = 3;

                        // Worked trace with 3 boxes: target counts 2, 1 and 0 are used for boxes
                        // 2, 1 and 0; after the release for target 0, _targetCount - 1 is -1, so
                        // the state becomes 666 instead of 3.
                        if (_targetCount - 1 != -1)
                        {
                            _targetCount--;
                        }
                        else
                        {
                            _automation.State = 666;
                        }

                    }
                    else
                    {
                        // setTheWord reads Test_targets at _targetCount, which has not yet been
                        // lowered for this box.
                        _wordToUse = setTheWord();
                        if (printDebug)
                        {
                            _logger.Warning("     ** Click on the word **");
                        }
                        _automation.Controller.ClickOnSprite(Test_options[_wordToUse]);
                        
                        // _boxCount stops at 0 and never goes negative.
                        if (_boxCount - 1 != -1)
                        {
                            _boxCount--;
                        }
                    }
                    break;

                /* State 3 - scroll up icon to move the screen up */
                case 3:

                    // Outside GUI mode, four up-clicks are used; in GUI mode the count depends on
                    // DataSet and is 5 unless the dataset is one of those listed.
                    if (_automationDetector.IsGUIMode == false)
                    {
                        _scrollValue = 4;
                    }
                    else
                    {
                        if ((DataSet == 17) || (DataSet == 22))
                        {
                            _scrollValue = 6;
                        }
                        else if (DataSet == 12)
                        {
                            _scrollValue = 7;
                        }
                        else if ((DataSet == 102) || (DataSet == 103) || (DataSet == 105) || (DataSet == 106)
                                 || (DataSet == 108) || (DataSet == 109))
                        {
                            _scrollValue = 8;
                        }
                        else
                        {
                            _scrollValue = 5;
                        }
                    }

                    if (printDebug)
                    {
                        _logger.Warning(" ====== scroll up ====== Click the up icon (" + _scrollValue + ") times" );
                    }
                    // Each up-click also spans two frames; after each release the count is
                    // compared, and the pass ends when it equals _scrollValue exactly.
                    if (_automation.Controller.IsMouseButtonPressed(0))
                    {
                        _automation.Controller.ReleaseMouseButton(0, true);

                        if (_clickCount == (int)_scrollValue)
                        {
                            _automation.State = 4;
                        }
                    }
                    else
                    {
                        // Clicking stops early once the pane is already at the top, that is, when
                        // ScrollPercentage is 0.
                        if (Test_scrollPane.ScrollPercentage != 0)
                        {
                            _automation.Controller.ClickOnSprite(Test_scrollPane.UpButton);
                            _clickCount++;
                        }
                        else
                        {
                            _automation.State = 4;
                        }
                    }
                    break;


                // Resets for the next box; sub-state 0, with the empty check done and _returnValue
                // already nonzero, goes straight to 1.
                case 4:
                    _automation.State = 0;
                    _clickCount = 0;
                    break;
            }

        }

        /// <summary>
        /// Scroll to the bottom of the screen
        /// </summary>
        private void scrollToBottom()
        {
            if (printDebug)
            {
                _logger.Warning(" ======scrollToBottom====== ");
            }
            // Both points are recomputed from the current sprite positions on every call.
            _BeginPoint = Test_scrollPane.SliderButton.ScreenRect.Center;

            _EndPoint = Test_scrollPane.DownButton.ScreenRect.TopRight;

            // While a click is being processed the slider is held, so the drag continues toward
            // the down button through WalkToPoint, passing 10, until ScrollPercentage reaches 1.
            if (_automation.Controller.IsProcessingClick)
            {
                if (Test_scrollPane.ScrollPercentage != 1)
                {
                    _automation.Controller.WalkToPoint(ref _BeginPoint, _EndPoint, 10);
                }
                else
                {
                    if (printDebug)
                    {
                        _logger.Warning(" **** scrollToBottom ****  ------Release mouse-------- ");
                    }
                    // At the bottom the mouse is released and _returnValue is set nonzero, which
                    // both callers read as done.
                    _automation.Controller.ReleaseMouseButton(0, true);
                    _returnValue = 7;

                }
            }
            else
            {
                if (printDebug)
                {
                    _logger.Warning(" **** scrollToBottom ****  ------ Click on the slider -------- ");
                }
                // With no click in progress, the slider is pressed to start the drag.
                _automation.Controller.ClickOnSprite(Test_scrollPane.SliderButton);
            }
        }


        /// <summary>
        ///
        /// 
        ///  TESTMODES
        ///     ------- CORRECT ----------
        ///     CORRECT, all boxes are filled with the correct answer
        ///     
        ///     ------- INCORRECT --------
        ///     INCORRECT, Some of the boxes are filled with the correct answer,
        ///     some with the incorrect answer 
        ///
        /// /// </summary>
        /// <returns>
        /// which word to use to fill the box
        /// </returns>
        private int setTheWord()
        {
            if (printDebug)
            {
                _logger.Warning(" ======setTheWord====== ");
                _logger.Warning(" ====== target count (" + _targetCount + ")====== ");
            }

            // Defaults to 0 when no branch picks an option, for example when no option matches the
            // target in CORRECT mode.
            int wordToUse = 0;

            // Options 1 to 4 map to indices 0 to 3 of Test_options; CORRECT picks the first option
            // whose text equals the target's string.
            if (_automation.TestMode == TestModes.CORRECT)
            {
                if ((Test_targets[_targetCount]).ToString() == Test_currentOption1)
                { wordToUse = 0; }
                else if ((Test_targets[_targetCount]).ToString() == Test_currentOption2)
                { wordToUse = 1; }
                else if ((Test_targets[_targetCount]).ToString() == Test_currentOption3)
                { wordToUse = 2; }
                else if ((Test_targets[_targetCount]).ToString() == Test_currentOption4)
                { wordToUse = 3; }
            }

            // INCORRECT picks the first option that differs from the target; for example, if
            // option 1 is the answer, index 1 is used.
            if (_automation.TestMode == TestModes.INCORRECT)
            {
                if ((Test_targets[_targetCount]).ToString() != Test_currentOption1)
                { wordToUse = 0; }
                else if ((Test_targets[_targetCount]).ToString() != Test_currentOption2)
                { wordToUse = 1; }
                else if ((Test_targets[_targetCount]).ToString() != Test_currentOption3)
                { wordToUse = 2; }
                else if ((Test_targets[_targetCount]).ToString() != Test_currentOption4)
                { wordToUse = 3; }
            }

            // RANDOM asks the automation about each target, keyed by _targetCount as a string;
            // true gives the matching option and false gives the first option that doesn't match.
            if (_automation.TestMode == TestModes.RANDOM)
            {
                

                if (_automation.GetAnswer(_targetCount.ToString()) == true)
                {
                    if ((Test_targets[_targetCount]).ToString() == Test_currentOption1)
                    {
                        wordToUse = 0;
                    }
                    else if ((Test_targets[_targetCount]).ToString() == Test_currentOption2)
                    {
                        wordToUse = 1;
                    }
                    else if ((Test_targets[_targetCount]).ToString() == Test_currentOption3)
                    {
                        wordToUse = 2;
                    }
                    else if ((Test_targets[_targetCount]).ToString() == Test_currentOption4)
                    {
                        wordToUse = 3;
                    }
                }
                else
                {
                    if ((Test_targets[_targetCount]).ToString() != Test_currentOption1)
                    {
                        wordToUse = 0;
                    }
                    else if ((Test_targets[_targetCount]).ToString() != Test_currentOption2)
                    {
                        wordToUse = 1;
                    }
                    else if ((Test_targets[_targetCount]).ToString() != Test_currentOption3)
                    {
                        wordToUse = 2;
                    }
                    else if ((Test_targets[_targetCount]).ToString() != Test_currentOption4)
                    {
                        wordToUse = 3;
                    }
                }
            }
            

            if (printDebug)
            {
                _logger.Warning(" %%%%%% ====== wordToUse: (" + wordToUse + "), Test mode (" + _automation.TestMode + ")====== %%%%%% ");
            }

            return wordToUse;
        }


        /// <summary>
        /// Click on the check button to see if the activity is finished
        /// </summary>
        private void clickOnCheckButton()
        {
            if (printDebug)
            {
                _logger.Warning(" ======clickOnCheckButton====== ");
            }
            // Press and release span two calls: if the button is held it is released, otherwise
            // Test_finishedReg is clicked.
            if (_automation.Controller.IsMouseButtonPressed(0))
            {
                _automation.Controller.ReleaseMouseButton(0, true);
            }
            else
            {
                _automation.Controller.ClickOnSprite(Test_finishedReg);
            }
        }

        /// <summary>
        /// Check to see if any boxes are empty after finished button has been clicked
        /// </summary>
        private void checkAnswerBoxes()
        {
            if (printDebug)
            {
                _logger.Warning(" ======checkAnswerBoxes====== ");

                _logger.Warning(" ====== allBoxesEmpty: (" + allBoxesEmpty
                                + ") NumberEmptyBoxes: (" + Test_passage.NumEmptyBoxes
                                + "), NumBoxes: (" + Test_passage.NumBoxes
                                + ") ====== ");
            }


            // The logged incorrect count is NumBoxes minus the correctly filled boxes, so empty
            // boxes are counted as incorrect.
            _logger.Info("^^^^^^^^^^  Total number of boxes (" + Test_passage.NumBoxes +
                ")"
                + ", Number of correctly filled boxes (" + Test_passage.NumCorrectlyFilledBoxes + ")"
                + ", Number of incorrect boxes (" + (Test_passage.NumBoxes - Test_passage.NumCorrectlyFilledBoxes) + ")"
                + ", Number of empty boxes (" + Test_passage.NumEmptyBoxes + ")"
                + "  ^^^^^^^^^^");

            // CORRECT passes only if every box is correctly filled.
            if (_automation.TestMode == TestModes.CORRECT)
            {
                if (Test_passage.NumCorrectlyFilledBoxes != Test_passage.NumBoxes)
                {
                    _passed = false;
                    _logger.Error(" ====== NumberEmptyBoxes: (" + Test_passage.NumEmptyBoxes
                                  + "): Number of correctly filled boxes (" +
                                  Test_passage.NumCorrectlyFilledBoxes +
                                  "), NumBoxes: (" + Test_passage.NumBoxes + ") , _passed set to ("
                                  + _passed + ") ====== ");
                }
            }

            // INCORRECT passes only if no box is correctly filled; RANDOM mode gets no count check
            // here.
            if (_automation.TestMode == TestModes.INCORRECT)
            {
                if (Test_passage.NumCorrectlyFilledBoxes != 0)
                {
                    _passed = false;
                    _logger.Error(" ======  NumberEmptyBoxes: (" + Test_passage.NumEmptyBoxes
                                  + "): NumBoxes: (" + Test_passage.NumBoxes +
                                  "), _passed set to (" + _passed + "), Number of boxes with wrong answers ("
                                  + (Test_passage.NumBoxes - Test_passage.NumCorrectlyFilledBoxes) +
                                  ")  ====== ");
                }
            }
           
            allBoxesEmpty = true;

        }

        /// <summary>
        /// Check to see if all boxes are empty after the reset button has been hit
        /// </summary>
        private void initialAnswerCheck()
        {
            if (printDebug)
            {
                _logger.Warning(" ======initialAnswerCheck====== ");
            }

            // Every box must be empty at this point; any filled box clears _passed.
            if (Test_passage.NumEmptyBoxes != Test_passage.NumBoxes)
            {
                _passed = false;
                _logger.Error(" ==initialAnswerCheck==== NumberEmptyBoxes: (" + Test_passage.NumEmptyBoxes +
                              "), NumBoxes: (" + Test_passage.NumBoxes + ") , _passed set to (" + _passed +
                              ")====== All boxes should be empty");
            }
            // Set whether or not the check failed, so clickBoxandWord moves on to scrolling and
            // filling either way.
            initialAnswerCheck_validation = true;

        }


        /// <summary>
        /// Set the flow for the random mode verification
        /// </summary>
        private void setFlow()
        {
            _logger.Info(">>>>>>>>>>>>>>>>>>>>>>>> Set Flow, Dataset: (" + DataSet + "), Mode: (" + _automation.TestMode.ToString() + ") <<<<<<<<<<<<<<<<<<<<<<<<<<");

            // Each key is the state number, a dot and 0, for example "1.0", and each starts false;
            // there is one key for each of states 1 to 5, paired with the VerifyFlow(state, 0)
            // calls at interaction 0 in State1 to State5.
            _automation.Flow.Add((1 + "." + 0).ToString(), false);
            _automation.Flow.Add((2 + "." + 0).ToString(), false);
            _automation.Flow.Add((3 + "." + 0).ToString(), false);
            _automation.Flow.Add((4 + "." + 0).ToString(), false);
            _automation.Flow.Add((5 + "." + 0).ToString(), false);
        }
    }
}
