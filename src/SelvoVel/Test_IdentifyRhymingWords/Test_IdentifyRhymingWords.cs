/*
 * Automates the rhyming-words activity as a test that drags from a target window to one of the
 * answer icons. Each handler checks CheckToEndActivity first, runs the base step, logs any failure
 * without stopping, then acts on the interaction number. Once per question, state 2 finds which
 * icon is correct. Depending on the test mode, it then drags to that icon or to the two wrong
 * icons first. State 3 counts wrong tries and state 4 resets the per-question fields. The
 * constructor registers the expected flow, and the verdict is posted once at interaction 16 of
 * state 4.
 */
using System;
using System.Collections.Generic;
using SelvoVel.IdentifyRhymingWords;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using QuaviTix;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.Sprites;
using Point = QuaviTix.Point;

namespace SelvoVel.Test_IdentifyRhymingWords
{
    /// <summary>
    /// Carries AutomationMode attributes for Correct and Testing, the two modes the handlers below
    /// branch on.
    /// </summary>
    [AutomationActivityTest]
    [AutomationMode(TestModes.Correct, true)]
    [AutomationMode(TestModes.Testing, true)]
    public class Test_IdentifyRhymingWords : IdentifyRhymingWords.IdentifyRhymingWords
    {
        /// <summary>
        /// Not a field of its own: reading or writing it goes straight to the automation's EndTest,
        /// so the automation sees every change.
        /// </summary>
        private bool _letsGo { get { return _automation.EndTest; } set { _automation.EndTest = value; } }

        /// <summary>
        /// Drag endpoints, set when state 2 starts a drag. While the drag runs, WalkToPoint moves
        /// _BeginPoint toward _EndPoint.
        /// </summary>
        private Point _BeginPoint;
        private Point _EndPoint;
        private readonly IAutomation _automation;
        private readonly ILogger _logger;
        private readonly IAutomationDetector _automationDetector;
        /// <summary>
        /// The two wrong icon indices for the current question, filled from the correct index
        /// (correct 0 gives {1, 2}). Starts as {0, 0} until state 2 fills it.
        /// </summary>
        private List<int> _inCorrectIconIndex = new List<int>(){0, 0};
        private int _correctIconIndex = 0;
        /// <summary>
        /// Wrong drops made on the current question. In Testing mode it picks the drop target;
        /// state 4 resets it to 0.
        /// </summary>
        private int _incorrectTries = 0;
        private int _questionNumber = 1;
        private int _currentInteraction = -1;
        /// <summary>
        /// Gates the debug logging and the grid and mouse indicator drawn in state 2.
        /// </summary>
        private bool printDebug = false;
        /// <summary>
        /// Ensures the final result is posted once; later visits to interaction 16 call
        /// AutomationLetsGo.
        /// </summary>
        bool posted = false;
        /// <summary>
        /// Cleared when state 3 appears in Correct mode; at the end it is replaced by
        /// VerifyFlowAtEnd's result.
        /// </summary>
        bool _passed = true;
        /// <summary>
        /// True at the start of each question so state 2 computes the icon indices once; state 4
        /// sets it back to true.
        /// </summary>
        bool _getIndexValues = true;

        public override bool IsPrintingEnabled
        {
            get { return true; }
        }

        public Test_IdentifyRhymingWords(ActivityDependencies dependencies, IAutomation auto,  IAutomationDetector automationDetector) : base(dependencies)
        {
            
            _automation = auto;
            _automationDetector = automationDetector;
            _logger = dependencies.Logger;
            _automation.SetupAutomation(this);
            _automation.State = 0;
            // setFlow reads TestMode, so the flow it registers follows the mode in effect when
            // this constructor runs, after SetupAutomation.
            setFlow();
        }

        #region Overridden activity states

        [State(1)]
        public void State1_Introduction()
        {
            // When the automation says the activity should end, LetsGo runs and this call skips
            // the base step; every handler below does the same.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
                _currentInteraction = StateManager.Interaction;
                try { base.State1_Introduction(); }
                catch (Exception e)
                {
                    // Unlike automation errors, an activity error is only logged here: the switch
                    // below still runs and nothing flags the test to stop.
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        // The five backgrounds are initialised here only when the detector reports
                        // that GUI mode is off.
                        if (!_automationDetector.IsGUIMode)
                        {
                            InitializeGraphic("Background1", null, false, true);
                            InitializeGraphic("Background2", null, false, true);
                            InitializeGraphic("Background3", null, false, true);
                            InitializeGraphic("Background4", null, false, true);
                            InitializeGraphic("Background5", null, false, true);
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
        /// Drives the answer drag. Interaction 5 may draw debug overlays. On each call, interaction
        /// 6 computes the answer indices when needed and then either continues a drag in progress
        /// or starts a new one.
        /// </summary>
        [State(2)]
        public void State2_Game()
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
                    base.State2_Game();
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
                    
                    case 5: //--  Draw grid
                        if (printDebug)
                        {
                            _automation.Controller.CreateGrid(this);
                            _automation.Controller.CreateMouseIndicator(this);
                        }
                        break;

                    case 6: //-- Set Index values

                        #region Get Index Values
                        // Scans _SIcons for the sprite the connecting line holds as correct; the
                        // wrong indices are the other two of 0, 1 and 2 (correct at 1 gives {0,
                        // 2}). A correct index above 2 updates only _correctIconIndex. If no icon
                        // matches, both keep the previous question's values.
                        if (_getIndexValues) //only run once per question
                        {
                            if (printDebug)
                            {
                                _logger.Warning("@@@@ DEBUG @@@@ - Set the index values for the answers ");
                            }
                            for (int i = 0; i < _SIcons.Count; i++)
                            {
                                if (_SIcons[i] == _ConnectingLine._CorrectSprite)
                                {
                                    _correctIconIndex = i;
                                    if (i == 0)
                                    {
                                        _inCorrectIconIndex[0] = 1;
                                        _inCorrectIconIndex[1] = 2;
                                    }
                                    else if (i == 1)
                                    {
                                        _inCorrectIconIndex[0] = 0;
                                        _inCorrectIconIndex[1] = 2;
                                    }
                                    else if (i == 2)
                                    {
                                        _inCorrectIconIndex[0] = 0;
                                        _inCorrectIconIndex[1] = 1;
                                    }
                                }
                                // Cleared inside the loop, so it ends false whenever _SIcons holds
                                // at least one icon; with no icons it stays true and the scan
                                // repeats on the next call.
                                _getIndexValues = false;
                            }
                        }
                        #endregion
                        #region Mouse ICON
                        // While a click is being processed, WalkToPoint advances _BeginPoint
                        // toward _EndPoint through the ref. Once it returns true the button is
                        // released, ending the drag at the icon.
                        if (_automation.Controller.IsProcessingClick)
                        {
                            if (_automation.Controller.WalkToPoint(ref _BeginPoint, _EndPoint))
                            {
                                _automation.Controller.ReleaseMouseButton(0, true);
                            }
                        }
                        #endregion
                        #region Test Mode
                        else
                        {
                            if (printDebug)
                            {
                                _logger.Warning("@@@@ DEBUG @@@@ - _questionNumber =  (" + _questionNumber + ")");
                                _logger.Warning("@@@@ DEBUG @@@@ - _incorrectTries =  (" + _incorrectTries + ")");
                            }

                            #region Correct Mode
                            // Correct mode always targets the correct icon, so reaching state 3
                            // counts as a failure in that mode.
                            if (_automation.TestMode == TestModes.Correct)
                            {
                                if (printDebug)
                                {
                                    _logger.Warning("@@@@ DEBUG @@@@ - Pick the right answer ");
                                }
                                _BeginPoint = STargetWindow.Location;
                                // Whatever point ClickOnSprite returns after pressing on the
                                // target window becomes the drag start; the end is the centre of
                                // the chosen icon.
                                _BeginPoint = _automation.Controller.ClickOnSprite(STargetWindow);
                                _EndPoint = _automation.Controller.GetCenterPoint(_SIcons[_correctIconIndex]);
                            }
                            #endregion
                            #region Testing Mode
                            // Testing mode tries both wrong answers before the right one. Try 0
                            // targets _inCorrectIconIndex[0], try 1 targets
                            // _inCorrectIconIndex[1], and try 2 or more targets the correct icon.
                            // With the correct icon at 2, the drops go to 0, then 1, then 2.
                            if (_automation.TestMode == TestModes.Testing)
                            {
                                if (_incorrectTries == 0)
                                {
                                    if (printDebug)
                                    {
                                        _logger.Warning("   +++++++++ First attempt, index value (" + _inCorrectIconIndex[0] + ")+++++++++");
                                    }
                                    _BeginPoint = STargetWindow.Location;
                                    _BeginPoint = _automation.Controller.ClickOnSprite(STargetWindow);
                                    _EndPoint = _automation.Controller.GetCenterPoint(_SIcons[_inCorrectIconIndex[0]]);

                                }
                                else if (_incorrectTries == 1)
                                {
                                    if (printDebug)
                                    {
                                        _logger.Warning("   +++++++++ Second attemptindex value (" + _inCorrectIconIndex[1] + ")+++++++++");
                                    }
                                    _BeginPoint = STargetWindow.Location;
                                    _BeginPoint = _automation.Controller.ClickOnSprite(STargetWindow);
                                    _EndPoint = _automation.Controller.GetCenterPoint(_SIcons[_inCorrectIconIndex[1]]);

                                }
                                else
                                {
                                    if (printDebug)
                                    {
                                        _logger.Warning("   +++++++++ Final attempt - pick the right answer,index value (" + _correctIconIndex + ")+++++++++");
                                    }

                                    _BeginPoint = STargetWindow.Location;
                                    _BeginPoint = _automation.Controller.ClickOnSprite(STargetWindow);
                                    _EndPoint = _automation.Controller.GetCenterPoint(_SIcons[_correctIconIndex]);
                                }

                            }
                            #endregion
 
                        }
                        #endregion
                        break;

                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }


        }

        /// <summary>
        /// Entered after a wrong drop. Interaction 0 counts the try, which moves the next
        /// Testing-mode drag on to the next target; in Correct mode it also fails the test.
        /// </summary>
        [State(3)]
        public void State3_IncorrectChoice()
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
                    base.State3_IncorrectChoice();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);

                        if (_automation.TestMode == TestModes.Correct)
                        {
                            _passed = false;
                            _logger.Error("Test FAILED because the testmode is (" + _automation.TestMode + ") and this state should not appear in this mode.  State.interaction (" + StateManager.State + "." + StateManager.Interaction + ")");
                        }
                        _incorrectTries = _incorrectTries + 1;

                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>
        /// Interaction 0 closes a question: it resets the try count and the index flag for the next
        /// one and sets the automation's State back to 0. Interaction 16 ends the test.
        /// </summary>
        [State(4)]
        public void State4_CorrectChoice()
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
                    base.State4_CorrectChoice();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        _questionNumber++;
                        _getIndexValues = true;
                        _automation.State = 0;
                        _incorrectTries = 0;
                        break;

                    case 16:
                        if (!posted)
                        {
                            // _passed becomes VerifyFlowAtEnd's result for the current verdict, so
                            // the logged final result and the posted value are the same.
                            _passed = _automation.VerifyFlowAtEnd(_passed);
                            posted = true;
                            if (printDebug)
                                _logger.Info("<><><><><><><><><><> Final state, exiting program - State: (" + StateManager.State + ") Interaction: (" + StateManager.Interaction + ")");
                            _logger.Info(" [*][*][*][*][*][*]  Final Result = (" + _passed + "), Dataset = (" + DataSet + "), Test mode: (" + _automation.TestMode.ToString() + ") [*][*][*][*][*][*]");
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

        /// <summary>
        /// Reward screen handler; its only action is handing off through AutomationLetsGo when
        /// interaction 53 is reached.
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
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 53:// 53 is where the activity exits.
                        _automation.AutomationLetsGo(this);
                        break;

                }
            }
            catch (Exception e)
            {   
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }
        #endregion

        #region Helpers


        /// <summary>
        /// Calls LetsGo when the automation's EndTest flag, read through _letsGo, is set.
        /// </summary>
        public void CheckLetsGo()
        {
            if (_letsGo) LetsGo();
        }

        /// <summary>
        /// Every question passes through 1.0, 2.0 and 4.0. The wrong-choice state 3.0 is expected
        /// only in Testing mode, where wrong answers are dropped on purpose.
        /// </summary>
        private void setFlow()
        {
            _logger.Info(">>>>>>>>>>>>>>>>>>>>>>>> Set Flow, Dataset: (" + DataSet + "), Mode: (" + _automation.TestMode.ToString() + ") <<<<<<<<<<<<<<<<<<<<<<<<<<");
            
            _automation.Flow.Add($"{1}.0", false);
            _automation.Flow.Add($"{2}.0", false);
            _automation.Flow.Add($"{4}.0", false);
            if (_automation.TestMode == TestModes.Testing)
            {
                _automation.Flow.Add($"{3}.0", false);
            }
        }

        #endregion
    }
}
