/*
 * Drives the WhatsYourEvidence activity as an automated test in Passing or Failing mode. Each of
 * the activity's state methods is hidden by one here that runs the base state first and then acts
 * on the state and interaction. Clicks take two calls. The first call presses on a sprite or
 * point. A later call, made while the controller still reports a click in progress, releases the
 * button and advances _evidenceCounter, and that counter picks the next target across the
 * find-evidence, feedback and incorrect-click states. setFlow lists the states expected to be
 * visited, and each interaction 0 reports its state through VerifyFlow. The last state checks that
 * all three evidence items were pressed and then posts one final result.
 */
using System;
using System.Collections.Generic;
using ValneRex.Attributes;
using UnityEngine;
using System.Diagnostics;
using QuaviTix;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Primitives;
using ValneRex.Sprites;
using Debug = UnityEngine.Debug;
using ILogger = ValneRex.Framework.ILogger;

namespace SelvoVel.Test_WhatsYourEvidence
{
    /// <summary>
    /// Passing mode clicks the three evidence sprites in order; Failing mode makes three off-target
    /// clicks first, then clicks the three sprites.
    /// </summary>
    [AutomationActivityTest()]
    [AutomationMode(TestModes.Passing)]
    [AutomationMode(TestModes.Failing)]
    public class Test_WhatsYourEvidence : WhatsYourEvidence.WhatsYourEvidence
    {
        protected readonly IAutomation _automation;
        private readonly IAutomationDetector _automationDetector;
        private ILogger _logger;
        
        /// <summary>
        /// Has no backing field: it reads and writes the automation's EndTest flag directly.
        /// </summary>
        private bool  _letsGo
        {
            get { return _automation.EndTest; }
            set { _automation.EndTest = value; }
        }

        /// <summary>
        /// Set once the final result is posted in state 60, so later calls at that interaction call
        /// AutomationLetsGo instead of posting again.
        /// </summary>
        private bool posted = false;
        /// <summary>
        /// Starts true and is only set false here by a visit to state 42 in Passing mode or by a
        /// missing evidence press in state 60; VerifyFlowAtEnd then returns the value that is
        /// posted.
        /// </summary>
        private bool _passed = true;

        /// <summary>
        /// Becomes true only when the hint button press is released; until then, state 40
        /// interaction 6 keeps working on the hint.
        /// </summary>
        private bool _wasItClicked = false;
        private int _currentInteraction = -1;
        /// <summary>
        /// Counts released clicks and starts at 1 after the hint. In Passing mode, 1, 2 and 3
        /// select evidence rectangles 1, 2 and 3. In Failing mode, 1, 2 and 3 are wrong clicks and
        /// 4, 5 and 6 select rectangles 1, 2 and 3. Each release adds one.
        /// </summary>
        private int _evidenceCounter = 0;

        /// <summary>
        /// Sprite the next evidence click aims at, assigned from the base's Test_evidenceRect
        /// fields when _evidenceCounter selects one; it keeps its last value between calls.
        /// </summary>
        private IRectangleSprite _pickThis = null;
        private Point _pickThisWrong;
        /// <summary>
        /// When true, it turns on verbose automation, a grid and a mouse indicator in state 10,
        /// plus the extra warning logs throughout.
        /// </summary>
        private bool printDebug = false;

        /// <summary>
        /// Holds the automation script only when one exists and the test type lacks the Sequence
        /// flag; otherwise it stays null.
        /// </summary>
        private Dictionary<string, object> listScriptString = null;

        /// <summary>
        /// Registers this activity with the automation, sets its state to 0 and fills the expected
        /// flow before any state runs; setFlow reads TestMode, so the mode on the automation passed
        /// in decides whether state 42 is expected.
        /// </summary>
        public Test_WhatsYourEvidence(ActivityDependencies dependencies, IAutomation auto, IAutomationDetector automationDetector) : base(dependencies)
        {
            _automation = auto;
            _automationDetector = automationDetector;
            _logger = dependencies.Logger;

            _automation.SetupAutomation(this, true);
            _automation.State = 0;

            setFlow();
        } //Constructor

        #region States
        /// <summary>
        /// The base state runs inside its own try, so an exception there is logged as an activity
        /// error and the test step below still runs; errors in the test step go to
        /// LogAutomationError instead.
        /// </summary>
        [State(10)]
        public new void Intro_State()
        {
            // Once the automation reports that the activity should end, LetsGo is called and
            // nothing else in this state runs.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
                // Captured before the base state runs, so the switch acts on the interaction at
                // entry even if the base moves it on.
                _currentInteraction = StateManager.Interaction; 

                try
                {
                    base.Intro_State();

                } catch (Exception error) { _automation.LogActivityError(error, StateManager.State, StateManager.Interaction); }
                
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        
                        if (!_automationDetector.IsGUIMode)
                        {
                            // Outside GUI mode, the splash video is created and disposed at once
                            // by the empty using block.
                            using (var video = InitializeVideo("Splash"))
                            { }
                        }

                        if (printDebug)
                        {
                            _automation.Verbose = true;
                            _automation.Controller.CreateGrid(this);
                            _automation.Controller.CreateMouseIndicator(this);
                        }

                        // The bitwise test checks for the Sequence flag inside TestType; the
                        // script is copied only when that flag is absent.
                        if (_automation.Script != null && ((_automation.TestType & TestTypes.Sequence) != TestTypes.Sequence))
                        {
                            _logger.Info("@@@@ DEBUG @@@@ - Automation.Atuomation.Script NOT NULL");
                            listScriptString = _automation.Script;
                        }
                        else
                            _logger.Info("@@@@ DEBUG @@@@ - Automation.Atuomation.Script IS NULL");

                        
                        // In Sequence mode the script count is only logged, and only when
                        // printDebug is set and there is more than one entry.
                        if (_automation.TestMode == TestModes.Sequence)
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
                        else
                            if (printDebug)
                                _logger.Warning("**** DEBUG **** listScriptString = null");
                        
                        
                        
                        break;
                }    
            }
            catch (Exception error) { _automation.LogAutomationError(error, StateManager.State, StateManager.Interaction); }
        }

        [State(20)]
        public new void GoToDad_State()
        {
            // No test actions in this state: the base state is handed to EmptyAutomationState
            // together with the state and interaction.
            _automation.EmptyAutomationState(base.GoToDad_State, StateManager.State, StateManager.Interaction);
        }

        [State(30)]
        public new void Tablet_State()
        {
            _automation.EmptyAutomationState(base.Tablet_State, StateManager.State, StateManager.Interaction);
        }

        [State(40)]
        public new void FindEvidence_State()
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
                    base.FindEvidence_State();
                }
                catch (Exception error) { _automation.LogActivityError(error, StateManager.State, StateManager.Interaction); }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;

                    // Interaction 6 is where clicks happen; the press-then-release pattern needs
                    // more than one call at this interaction to finish a click.
                    case 6:
                        
                        if (printDebug)
                        {
                            _logger.Warning(string.Format(@"   %%%%%%%%%%%%%%%%%%%% State ({0}.{1}) %%%%%%%%%%%%%%%%%%%%", StateManager.State, StateManager.Interaction));
                        }

                        // The hint button comes first in both modes; evidence clicks begin only
                        // after its release sets _evidenceCounter to 1.
                        if (!_wasItClicked)
                        {
                            clickTheHint();
                        }   //end if wasHintButtonPressed
                        else
                        {
                            if (_automation.TestMode == TestModes.Passing)
                            { 
                                
                                // Only counter 1 picks a rectangle here; Passing counters 2 and 3
                                // are handled in state 41.
                                if (_evidenceCounter == 1)
                                {
                                    _pickThis = base.Test_evidenceRect1;
                                }

                                clickOnEvidence(ref _pickThis);
                            }   //end if passing


                            if (_automation.TestMode == TestModes.Failing)
                            {
                                if (_evidenceCounter == 1)
                                {
                                    if (printDebug)
                                    {
                                        _logger.Warning(@"   -=-=-=-=-=-=-=-= click random location 1 -=-=-=-=-=-=-=-=");
                                    }
                                    // The target is 10 units in from Test_dirtyKitchenSmall's X
                                    // and Y; for example, X=300 and Y=120 give the point (310,
                                    // 130).
                                    _pickThisWrong = new Point(0 + 10 + Test_dirtyKitchenSmall.X, 0 + 10 + Test_dirtyKitchenSmall.Y);
                                    
                                    clickOnWrongEvidence(ref _pickThisWrong);
                                }
                                else if (_evidenceCounter == 2)
                                {
                                    // Counters 2 to 4 are also handled in state 42, so the Failing
                                    // sequence carries on in whichever of the two states the
                                    // activity is in.
                                    _pickThisWrong = new Point(0 + 10 + Test_dirtyKitchenSmall.X, 0 + 10 + Test_dirtyKitchenSmall.Y);

                                    clickOnWrongEvidence(ref _pickThisWrong);
                                }
                                else if (_evidenceCounter == 3)
                                {
                                    _pickThisWrong = new Point(0 + 10 + Test_dirtyKitchenSmall.X, 0 + 10 + Test_dirtyKitchenSmall.Y);

                                    clickOnWrongEvidence(ref _pickThisWrong);
                                }
                                else if (_evidenceCounter == 4)
                                {
                                    _pickThis = base.Test_evidenceRect1;

                                    clickOnEvidence(ref _pickThis);
                                }
                            }   //end if failing

                        }   //end else: if wasHintButtonPressed

                        break;

                }//end switch

            }
            catch (Exception error) { _automation.LogAutomationError(error, StateManager.State, StateManager.Interaction); }
        }

        [State(41)]
        public new void EvidenceFoundFeedbackAudio_State()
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
                    base.EvidenceFoundFeedbackAudio_State();
                }
                catch (Exception error) { _automation.LogActivityError(error, StateManager.State, StateManager.Interaction); }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;

                    // Interaction 3 is where the remaining evidence clicks are made after a
                    // correct find.
                    case 3:
                        
                        if (printDebug)
                        {
                            _logger.Warning(string.Format(@"   %%%%%%%%%%%%%%%%%%%% State ({0}.{1}) %%%%%%%%%%%%%%%%%%%%", StateManager.State, StateManager.Interaction));
                        }

                        // Passing mode picks rectangle 2 on counter 2 and rectangle 3 on counter
                        // 3.
                        if (_automation.TestMode == TestModes.Passing)
                        {
                            if (_evidenceCounter == 2)
                            {
                                _pickThis = base.Test_evidenceRect2;
                            }
                            else if (_evidenceCounter == 3)
                            {
                                _pickThis = base.Test_evidenceRect3;
                            }

                            clickOnEvidence(ref _pickThis);

                        }//end if passing

                        
                        // This check runs in both modes: counter 5 picks rectangle 2 and counter 6
                        // picks rectangle 3, the Failing order after rectangle 1 at counter 4.
                        if (_evidenceCounter == 5)
                        {
                            _pickThis = base.Test_evidenceRect2;

                            clickOnEvidence(ref _pickThis);
                        }
                        else if (_evidenceCounter == 6)
                        {
                            _pickThis = base.Test_evidenceRect3;

                            clickOnEvidence(ref _pickThis);
                        }

                        break;

                }//end switch

            }
            catch (Exception error) { _automation.LogAutomationError(error, StateManager.State, StateManager.Interaction); }
        }

        [State(42)]
        public new void IncorrectClick_State()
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
                    base.IncorrectClick_State();
                }
                catch (Exception error) { _automation.LogActivityError(error, StateManager.State, StateManager.Interaction); }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;

                    case 2:
                        if (printDebug)
                        {
                            _logger.Warning(string.Format(@"   %%%%%%%%%%%%%%%%%%%% State ({0}.{1}) %%%%%%%%%%%%%%%%%%%%", StateManager.State, StateManager.Interaction));
                        }

                        // Passing mode clicks only on evidence, so reaching this interaction in
                        // that mode marks the run failed.
                        if (_automation.TestMode == TestModes.Passing)
                        {
                            _passed = false;
                            _logger.Error(string.Format("Test failed: Test mode ({0}) should not be in this state ({1}.{2}) ", _automation.TestMode
                                                                                           , StateManager.State
                                                                                           , StateManager.Interaction));
                        }

                        // Counters 2 and 3 repeat the off-target click and counter 4 switches to
                        // rectangle 1, the same choices as the Failing branch of state 40.
                        if (_evidenceCounter == 2)
                        {
                            if (printDebug)
                            {
                                _logger.Warning(@"   -=-=-=-=-=-=-=-= click random location 2 -=-=-=-=-=-=-=-=");
                            }
                            
                            _pickThisWrong = new Point(0 + 10 + Test_dirtyKitchenSmall.X, 0 + 10 + Test_dirtyKitchenSmall.Y);

                            clickOnWrongEvidence(ref _pickThisWrong);
                        }
                        else if (_evidenceCounter == 3)
                        {
                            if (printDebug)
                            {
                                _logger.Warning(@"   -=-=-=-=-=-=-=-= click random location 3 -=-=-=-=-=-=-=-=");
                            }
                            
                            _pickThisWrong = new Point(0 + 10 + Test_dirtyKitchenSmall.X, 0 + 10 + Test_dirtyKitchenSmall.Y);

                            clickOnWrongEvidence(ref _pickThisWrong);
                        }
                        else if (_evidenceCounter == 4)
                        {
                            _pickThis = base.Test_evidenceRect1;

                            clickOnEvidence(ref _pickThis);
                        }
                        
                        break;

                }//end switch

            }
            catch (Exception error) { _automation.LogAutomationError(error, StateManager.State, StateManager.Interaction); }
        }   

        [State(50)]
        public new void FindEvidenceEnd_State()
        {    
          _automation.EmptyAutomationState(base.FindEvidenceEnd_State, StateManager.State, StateManager.Interaction);
        }

        [State(60)]
        public new void TakeEvidenceToDadState_State()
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
                    base.TakeEvidenceToDadState_State();

                }
                catch (Exception error) { _automation.LogActivityError(error, StateManager.State, StateManager.Interaction); }
                
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);

                        break;

                    
                    case 4:
                        

                        if (printDebug)
                        {
                            _logger.Warning(string.Format(@" -=-=-=-=-=-=-=-=-=- Evidence1pressed ({0}), Evidence2pressed ({1}), Evidence3pressed ({2}) -=-=-=-=-=-=-=-=-=-"
                                                                                                                                                               ,Test_evidence1Pressed
                                                                                                                                                               ,Test_evidence2Pressed
                                                                                                                                                               ,Test_evidence3Pressed));
                        }

                        // The base exposes whether each evidence item was pressed; any one missing
                        // fails the run in either mode.
                        if (!Test_evidence1Pressed || !Test_evidence2Pressed || !Test_evidence3Pressed)
                        {
                            _passed = false;
                        }
                        break;


                    case 5:

                        // The first call posts the result; later calls at interaction 5 call
                        // AutomationLetsGo instead.
                        if (!posted)
                        {
                            // VerifyFlowAtEnd receives the running result and returns the value
                            // that is then logged and posted.
                            _passed = _automation.VerifyFlowAtEnd(_passed);
                            posted = true;
                            
                            if(printDebug)
                                _logger.Info(string.Format("<><><><><><><><><><> Final state, exiting program - State: ({0}) Interaction: ({1})", StateManager.State, StateManager.Interaction));

                            _logger.Info(string.Format(" [*][*][*][*][*][*]  Final Result = ({0}), Dataset = ({1}), Test mode: ({2}) [*][*][*][*][*][*]", _passed, DataSet, _automation.TestMode.ToString()));
                            
                            _automation.PostFinalResult(_passed);
                        }
                        else
                        {
                            _automation.AutomationLetsGo(this);
                        }
                        
                        break;

                }//end switch
                
            }
            catch (Exception error) { _automation.LogAutomationError(error, StateManager.State, StateManager.Interaction); }
        }
        #endregion

        private void setFlow()
        {

            _logger.Info(string.Format(@">>>>>>>>>>>>>>>>>>>>>>>> Set Flow, Dataset: ({0}), Mode: ({1}) <<<<<<<<<<<<<<<<<<<<<<<<<<", DataSet, _automation.TestMode.ToString()));

            // Failing mode also expects the incorrect-click state 42, which Passing mode must
            // never reach.
            if (_automation.TestMode == TestModes.Failing)
            {
                // Each key is the state number followed by ".0"; for example, 42 gives "42.0".
                // Each key is added with false.
                _automation.Flow.Add(string.Format("{0}{1}", 42, ".0"), false);
            }

            _automation.Flow.Add(string.Format("{0}{1}", 10, ".0"), false);

            _automation.Flow.Add(string.Format("{0}{1}", 20, ".0"), false);
            _automation.Flow.Add(string.Format("{0}{1}", 30, ".0"), false);

            _automation.Flow.Add(string.Format("{0}{1}", 40, ".0"), false);
            _automation.Flow.Add(string.Format("{0}{1}", 41, ".0"), false);
            _automation.Flow.Add(string.Format("{0}{1}", 50, ".0"), false);

            _automation.Flow.Add(string.Format("{0}{1}", 60, ".0"), false);
        }   //end setFlow

        /// <summary>
        /// Two-step click: with no click in progress it presses on the sprite. On a later call,
        /// while the press is still being processed, it releases button 0 and advances
        /// _evidenceCounter, so the counter moves once per completed click.
        /// </summary>
        private void clickOnEvidence(ref IRectangleSprite _pickThis)
        {
            if (printDebug)
            {
                _logger.Warning(@"   ^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^ Click on the evidence ^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^");
            }

            if (_automation.Controller.IsProcessingClick)
            {
                _automation.Controller.ReleaseMouseButton(0, true);
                _evidenceCounter++;
            }
            else
            {
                _automation.Controller.ClickOnSprite(_pickThis);
            }
        }

        /// <summary>
        /// Same press-then-release pattern as clickOnEvidence, but aimed at a point, for the
        /// Failing mode's off-target clicks.
        /// </summary>
        private void clickOnWrongEvidence(ref Point _pickThisWrong)
        {
            if (printDebug)
            {
                _logger.Warning(@"   ^^-----^^^^^^-----^^^^^^-----^^ Click on the wrong evidence ^^-----^^^^^^-----^^^^^^-----^^");
            }

            if (_automation.Controller.IsProcessingClick)
            {
                _automation.Controller.ReleaseMouseButton(0, true);
                _evidenceCounter++;
            }
            else
            {
                _automation.Controller.ClickOnPoint(_pickThisWrong);
            }
        }

        /// <summary>
        /// Same two-step click, on the base's hint button; the release sets _evidenceCounter to 1
        /// and _wasItClicked, which lets state 40 move on to evidence clicks.
        /// </summary>
        private void clickTheHint()
        {
            if (_automation.Controller.IsProcessingClick)
            {
                if (printDebug)
                {
                    _logger.Warning(@" ^^^^^^############^^^^^^^ Release the button ^^^^^^^^############^^^^^^^^ ");
                }

                _automation.Controller.ReleaseMouseButton(0, true);

                _evidenceCounter = 1;
                _wasItClicked = true;
            }
            else
            {
                if (printDebug)
                {
                    _logger.Warning(@" ^^^^^^^^^-----------^^^^^^^^^ Click the button ^^^^^^^^^-----------^^^^^^^^^ ");
                }

                _automation.Controller.ClickOnSprite(base.Test_hintButton);
            }
        }   //end clickTheHint
    }
}
