/*
 * Drives the compound-word activity through an automation harness by wrapping each state handler
 * of the base activity with checks and simulated mouse drags. The constructor registers the
 * expected state flow. Each handler first asks the harness whether to end the run, and calls
 * LetsGo and returns if so. Otherwise it records the interaction number, runs the base handler,
 * then either verifies the flow or performs a drag, depending on that number. The drag helpers
 * keep their press and target points, their counters and the correct/incorrect flags in fields
 * between calls. This lets one drag span many handler calls, and lets the Correct/Incorrect states
 * check which answer the last drag produced. The end state posts the combined pass/fail result
 * once and afterwards only hands control back to the harness.
 */
using System;
using System.Collections.Generic;
using SelvoVel.PalabrasCompuestasIntroduccion;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using ValneRex.Framework;
using ValneRex.Attributes;
using QuaviTix;
using ValneRex.Primitives;
using UnityEngine;


namespace SelvoVel.Test_PalabrasCompuestasIntroduccion
{
    /// <summary>
    /// Runs in Exploratory, Manual and EndToEnd modes. Only EndToEnd and Exploratory make
    /// deliberate wrong drags, which the constructor and the drag helpers depend on.
    /// </summary>
    [AutomationModeAttribute(TestModes.Exploratory, 1, false)]
    [AutomationModeAttribute(TestModes.Manual, Language.English, true)]
    [AutomationModeAttribute(TestModes.EndToEnd, Language.English, true)]
    [AutomationActivityTest]
    public class
        Test_PalabrasCompuestasIntroduccion : PalabrasCompuestasIntroduccion.PalabrasCompuestasIntroduccion
    {
        /// <summary>
        /// Harness supplied by the constructor. It provides the flow table, test mode, mouse
        /// controller and result posting used by every state handler.
        /// </summary>
        private readonly IAutomation _automation;
        private readonly IAutomationDetector _automationDetector;
        private readonly ILogger _logger;

        /// <summary>
        /// Current pointer position of an ongoing drag and its drop target. Both persist between
        /// handler calls because a drag is pressed in one call and walked to the target over later
        /// calls while the button stays down.
        /// </summary>
        private Point beginPoint, endPoint;
        /// <summary>
        /// Indices into test_brokenPlanks, split by each plank's LeftSide flag in KarateKidAnim1
        /// interaction 2. DragPlank reads _leftSidePlanks, so it throws until that split has run.
        /// </summary>
        private List<int> _rightSidePlanks, _leftSidePlanks;

        /// <summary>
        /// Set once the final result is posted in End_State, so later interaction-5 calls only hand
        /// control back through AutomationLetsGo.
        /// </summary>
        private bool posted = false;
        /// <summary>
        /// Starts at -1 so no switch case matches before the first handler stores the real
        /// interaction.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// Accumulates answer-state mismatches. It starts true and is only ever set false, then
        /// combined with the end-of-flow verification in End_State.
        /// </summary>
        private bool _passed = true;
        /// <summary>
        /// Position in _leftSidePlanks of the plank to drag next. It is reset to 0 in
        /// KarateKidAnim2 interaction 0, and in DragPlank once the wrong-drag quota is reached.
        /// </summary>
        private int _currentPlankToDrag = 0;
        /// <summary>
        /// Index into both test_iconPlanks and test_largePlankTexts. It advances only after a drag
        /// expected to be correct.
        /// </summary>
        private int _currentIconToDrag = 0;
        /// <summary>
        /// Counts deliberate wrong plank drags. DragPlank stops counting them once this reaches
        /// half the plank count.
        /// </summary>
        private int _wrongPlanksDraggedCount = 0;
        /// <summary>
        /// Toggles in EndToEnd/Exploratory between a wrong drop and the corrective correct drop, so
        /// the next search picks a matching target instead of another wrong one.
        /// </summary>
        private bool _itemDroppedWrongOnce = false;
        /// <summary>
        /// What the last drag should have produced. Correct_State, Incorrect_State,
        /// IconCorrect_State, IconIncorrect_State and SetIntoPlace_State compare it with the state
        /// the activity actually entered.
        /// </summary>
        private bool _correctAnswerExpected = true;

        public Test_PalabrasCompuestasIntroduccion(ActivityDependencies dependencies, IAutomation auto,
            IDateTime datetime, IAutomationDetector automationDetector)
            : base(dependencies)
        {
            _automation = auto;
            _automationDetector = automationDetector;
            _logger = dependencies.Logger;

            // Binds the harness to this activity instance before its state and flow table are set
            // up.
            _automation.SetupAutomation(this);
            _automation.State = 0;
            // Each flow entry keys a state and interaction as "State.Interaction" paired with
            // false. Every handler passes the same pair to VerifyFlow at interaction 0, and
            // End_State checks the table through VerifyFlowAtEnd.
            _automation.Flow.Add(string.Format("{0}.{1}", SplashScreen, 0), false);

            _automation.Flow.Add(string.Format("{0}.{1}", Intro, 0), false);
            _automation.Flow.Add(string.Format("{0}.{1}", KarateKidAnim1, 0), false);
           
            _automation.Flow.Add(string.Format("{0}.{1}", Correct, 0), false);
            _automation.Flow.Add(string.Format("{0}.{1}", KarateKidAnim2, 0), false);

            _automation.Flow.Add(string.Format("{0}.{1}", PutPictures, 0), false);
            _automation.Flow.Add(string.Format("{0}.{1}", IconCorrect, 0), false);

            _automation.Flow.Add(string.Format("{0}.{1}", EndofActivity, 0), false);
            _automation.Flow.Add(string.Format("{0}.{1}", SetIntoPlace, 0), false);
            _automation.Flow.Add(string.Format("{0}.{1}", SetIconIntoPlace, 0), false);
                        
            // The incorrect-answer states are only expected in modes where the drag helpers
            // deliberately drop items on wrong targets. Manual runs only make correct drags, so
            // registering these entries there would expect states that Manual never reaches.
            if (_automation.TestMode == TestModes.EndToEnd || _automation.TestMode == TestModes.Exploratory)
            {
                _automation.Flow.Add(string.Format("{0}.{1}", Incorrect, 0), false);
                _automation.Flow.Add(string.Format("{0}.{1}", IconIncorrect, 0), false);

            }
        }

        #region SplashScreen

        [State(SplashScreen)]
        public void SplashScreen_State()
        {
            // When the harness signals the run should end, LetsGo is called and the base handler
            // is skipped for this call.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
                _currentInteraction = StateManager.Interaction;
                // The inner try separates exceptions from the base activity, which are logged as
                // product failures, from errors in this script's own switch, which the outer catch
                // logs as script errors. After a product failure is posted, execution still
                // continues into the switch.
                try
                {
                    base.SplashScreen_State();
                }
                catch (Exception e)
                {
                    _logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", e.Message,
                        StateManager.State, StateManager.Interaction));
                    _logger.Error(e.StackTrace);
                    // Posting false here does not return, so the flow check below still runs for
                    // this call.
                    _automation.PostFinalResult(false);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        // Interaction 0 is the entry into a state, so the flow is recorded there
                        // once per visit.
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;

                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                // The format arguments are out of order: the exception message is argument 2 and
                // the automation state is argument 3, so the message text appears last.
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State,
                    StateManager.Interaction, e.Message, _automation.State));
                _logger.Error(e.StackTrace);
                _automation.PostFinalResult(false);
            }
        }

        #endregion

        #region Intro

        /// <summary>
        /// Same guard, two-level exception handling and interaction-0 flow check as the splash
        /// state, with no extra actions.
        /// </summary>
        [State(Intro)]
        public void Intro_State()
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
                    base.Intro_State();
                }
                catch (Exception e)
                {
                    _logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", e.Message,
                        StateManager.State, StateManager.Interaction));
                    _logger.Error(e.StackTrace);
                    _automation.PostFinalResult(false);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;

                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State,
                    StateManager.Interaction, e.Message, _automation.State));
                _logger.Error(e.StackTrace);
                _automation.PostFinalResult(false);
            }
        }

        #endregion

        #region KarateKidAnim1

        [State(KarateKidAnim1)]
        public void KarateKidAnim1_State()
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
                    base.KarateKidAnim1_State();
                }
                catch (Exception e)
                {
                    _logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", e.Message,
                        StateManager.State, StateManager.Interaction));
                    _logger.Error(e.StackTrace);
                    _automation.PostFinalResult(false);
                }
                // Interaction 2 builds the left/right plank lists that DragPlank needs.
                // Interaction 9 starts the first plank drag, so the split must happen earlier in
                // this state.
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;

                    case 2:
                        _rightSidePlanks = new List<int>();
                        _leftSidePlanks = new List<int>();
                        // Stores plank indices, not planks. For example, with LeftSide flags
                        // [true, false, true, false] the left list is [0, 2] and the right list is
                        // [1, 3].
                        for (int i = 0; i < test_brokenPlanks.Count; i++)
                        {
                            if (test_brokenPlanks[i].LeftSide == false)
                            {
                                _rightSidePlanks.Add(i);
                            }
                            else
                            {
                                _leftSidePlanks.Add(i);
                            }
                        }
                        break;

                    case 9:
                        // Called on every handler invocation at this interaction. The first call
                        // presses on a plank, and later calls walk the held pointer toward
                        // endPoint until it is released.
                        DragPlank(test_brokenPlanks);
                        break;

                    case 1:
                        break;

                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State,
                    StateManager.Interaction, e.Message, _automation.State));
                _logger.Error(e.StackTrace);
                _automation.PostFinalResult(false);
            }
        }

        #endregion

        #region Correct

        [State(Correct)]
        public void Correct_State()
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
                    base.Correct_State();
                }
                catch (Exception e)
                {
                    _logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", e.Message,
                        StateManager.State, StateManager.Interaction));
                    _logger.Error(e.StackTrace);
                    _automation.PostFinalResult(false);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        // Reaching the correct-answer state after a drag meant to be wrong marks
                        // the run failed, but the test continues.
                        if(_correctAnswerExpected == false)
                        {
                            _passed = false;
                            _logger.Error(string.Format("FAIL - In the Correct Plank Answer State when an incorrect answer was given."));
                        }
                        break;
							
                    // Interaction 8 of the correct state starts the next plank drag, continuing
                    // through _leftSidePlanks.
                    case 8:
                        DragPlank(test_brokenPlanks);
                        break;

                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State,
                    StateManager.Interaction, e.Message, _automation.State));
                _logger.Error(e.StackTrace);
                _automation.PostFinalResult(false);
            }
        }

        #endregion

        #region Incorrect

        [State(Incorrect)]
        public void Incorrect_State()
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
                    base.Incorrect_State();
                }
                catch (Exception e)
                {
                    _logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", e.Message,
                        StateManager.State, StateManager.Interaction));
                    _logger.Error(e.StackTrace);
                    _automation.PostFinalResult(false);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        // Reaching the incorrect-answer state after a drag expected to be correct
                        // marks the run failed.
                        if (_correctAnswerExpected == true)
                        {
                            _passed = false;
                            _logger.Error(string.Format("FAIL - In the InCorrect Plank Answer State when a Correct answer was given."));
                        }
                        break;
                    case 3:
                        // After a wrong drop, DragPlank sees _itemDroppedWrongOnce and drags the
                        // same plank to a matching target.
                        DragPlank(test_brokenPlanks);
                        break;

                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State,
                    StateManager.Interaction, e.Message, _automation.State));
                _logger.Error(e.StackTrace);
                _automation.PostFinalResult(false);
            }
        }

        #endregion

        #region KarateKidAnim2

        [State(KarateKidAnim2)]
        public void KarateKidAnim2_State()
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
                    base.KarateKidAnim2_State();
                }
                catch (Exception e)
                {
                    _logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", e.Message,
                        StateManager.State, StateManager.Interaction));
                    _logger.Error(e.StackTrace);
                    _automation.PostFinalResult(false);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        // Restarts plank indexing at the first left-side plank when this state is
                        // entered.
                        _currentPlankToDrag = 0;
                        break;

                    case 11:
                        // Interaction 11 continues plank dragging from the restarted index.
                        DragPlank(test_brokenPlanks);
                        break;


                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State,
                    StateManager.Interaction, e.Message, _automation.State));
                _logger.Error(e.StackTrace);
                _automation.PostFinalResult(false);
            }
        }

        #endregion

        #region AddIcons

        [State(PutPictures)]
        public void AddIcons_State()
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
                    base.AddIcons_State();
                }
                catch (Exception e)
                {
                    _logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", e.Message,
                        StateManager.State, StateManager.Interaction));
                    _logger.Error(e.StackTrace);
                    _automation.PostFinalResult(false);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;

                    case 5:
                        // First icon drag of the picture phase. It uses test_iconPlanks and the
                        // large plank targets, not the broken planks.
                        DragIcon();
                        break;

                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State,
                    StateManager.Interaction, e.Message, _automation.State));
                _logger.Error(e.StackTrace);
                _automation.PostFinalResult(false);
            }
        }

        #endregion

        #region IconCorrect

        [State(IconCorrect)]
        public void IconCorrect_State()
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
                    base.IconCorrect_State();
                }
                catch (Exception e)
                {
                    _logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", e.Message,
                        StateManager.State, StateManager.Interaction));
                    _logger.Error(e.StackTrace);
                    _automation.PostFinalResult(false);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        // Same answer check as Correct_State, applied to icon drops.
                        if(_correctAnswerExpected == false)
                        {
                            _passed = false;
                            _logger.Error(string.Format("FAIL - In the Correct Icon Answer State when an incorrect answer was given."));
                        }
                        break;

                    case 3:
                        // Continues with the next icon after a correct drop.
                        DragIcon();
                        break;

                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State,
                    StateManager.Interaction, e.Message, _automation.State));
                _logger.Error(e.StackTrace);
                _automation.PostFinalResult(false);
            }
        }

        #endregion

        #region IconIncorrect

        [State(IconIncorrect)]
        public void IconIncorrect_State()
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
                    base.IconIncorrect_State();
                }
                catch (Exception e)
                {
                    _logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", e.Message,
                        StateManager.State, StateManager.Interaction));
                    _logger.Error(e.StackTrace);
                    _automation.PostFinalResult(false);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        // Same answer check as Incorrect_State, applied to icon drops.
                        if (_correctAnswerExpected == true)
                        {
                            _passed = false;
                            _logger.Error(string.Format("FAIL - In the InCorrect Icon Answer State when a Correct answer was given."));
                        }
                        break;

                    case 3:
                        // After a wrong icon drop _itemDroppedWrongOnce is set, so this drag
                        // repeats the same icon to its matching target.
                        DragIcon();
                        break;

                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State,
                    StateManager.Interaction, e.Message, _automation.State));
                _logger.Error(e.StackTrace);
                _automation.PostFinalResult(false);
            }
        }

        #endregion

        #region End

        [State(EndofActivity)]
        public void End_State()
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
                    base.End_State();
                }
                catch (Exception e)
                {
                    _logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", e.Message,
                        StateManager.State, StateManager.Interaction));
                    _logger.Error(e.StackTrace);
                    _automation.PostFinalResult(false);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;

                    // The first call at interaction 5 combines the accumulated answer checks with
                    // the end-of-flow verification and posts the result. Any later call at
                    // interaction 5 only hands control back to the harness, so the result is never
                    // posted twice.
                    case 5:
                        if (!posted)
                        {
                            // VerifyFlowAtEnd receives the running pass flag, and its return value
                            // becomes the final result.
                            _passed = _automation.VerifyFlowAtEnd(_passed);
                            _logger.Info("* * * * * Pass/Fail state = " + _passed + " * * * * *", false);
                            _automation.PostFinalResult(_passed);
                            posted = true;
                            break;
                        }
                        else
                        {
                            _automation.AutomationLetsGo(this);
                            break;
                        }

                }
            }
            catch (Exception e)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State,
                    StateManager.Interaction, e.Message, _automation.State));
                _logger.Error(e.StackTrace);
                _automation.PostFinalResult(false);
            }
        }

        #endregion

        #region SetIntoPlace

        [State(SetIntoPlace)]
        public void SetIntoPlace_State()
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
                    base.SetIntoPlace_State();
                }
                catch (Exception e)
                {
                    _logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", e.Message,
                        StateManager.State, StateManager.Interaction));
                    _logger.Error(e.StackTrace);
                    _automation.PostFinalResult(false);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 1:
                        // Fails when the activity reports nothing selected while a correct
                        // placement was expected. Such a case means the dragged plank did not land
                        // where the correct answer required.
                        if (_correctAnswerExpected == true && test_nothingSelected == true)
                        {
                            _passed = false;
                            _logger.Error(string.Format("FAIL - In the InCorrect Answer State when a Correct answer was given."));
                        }
                        break;
                    case 2:
                        // Interaction 2 drags the next plank once the previous one has been set
                        // into place.
                        DragPlank(test_brokenPlanks);
                        break;

                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State,
                    StateManager.Interaction, e.Message, _automation.State));
                _logger.Error(e.StackTrace);
                _automation.PostFinalResult(false);
            }
        }

        #endregion

        #region SetIconIntoPlace

        [State(SetIconIntoPlace)]
        public void SetIconIntoPlace_State()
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
                    base.SetIconIntoPlace_State();
                }
                catch (Exception e)
                {
                    _logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", e.Message,
                        StateManager.State, StateManager.Interaction));
                    _logger.Error(e.StackTrace);
                    _automation.PostFinalResult(false);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        // Only the flow is checked here. Icon drags continue from the icon answer
                        // states.
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;

                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State,
                    StateManager.Interaction, e.Message, _automation.State));
                _logger.Error(e.StackTrace);
                _automation.PostFinalResult(false);
            }
        }

        #endregion

        #region Drag Plank

        /// <summary>
        /// Performs one step of a plank drag each time it is called. With the mouse up it picks a
        /// target and presses on the plank to drag. With the mouse down it walks the pointer toward
        /// endPoint and releases on arrival. In EndToEnd/Exploratory a wrong target is chosen
        /// first, then the same plank is dragged to a match after the wrong drop. Manual only looks
        /// for matches.
        /// </summary>
        void DragPlank(List<BrokenPlank> brokenPlanks)
        {
            // Both stay 0 if the loop selects nothing, so the press and target then fall back to
            // plank 0.
            int myPlankIndex = 0;
            int myPlank = 0;

            if (_automation.Controller.IsMouseButtonPressed(0) == false)
            {
				// Scans from the last plank down. The plank being dragged is fixed by
				// _leftSidePlanks[_currentPlankToDrag], and the loop only chooses the drop target
				// index.
				for (int i = brokenPlanks.Count - 1; i >= 0; i--)
				{               
					// A target matches when its FullWord equals the dragged plank's FullWord. In
					// EndToEnd/Exploratory before a wrong drop, a match is skipped and the scan
					// continues to the next mismatch.
					if (brokenPlanks[_leftSidePlanks[(_currentPlankToDrag)]].FullWord == brokenPlanks[i].FullWord)
	                {
                        if (_automation.TestMode == TestModes.Manual || ((_automation.TestMode == TestModes.EndToEnd ||
                            _automation.TestMode == TestModes.Exploratory) && _itemDroppedWrongOnce == true))
                        {
                            _logger.Info("          @@@@@@@@@@@@@@  CORRECT PLANK DRAG  @@@@@@@@@@@@@", false);
                            // Clearing the flag means the next plank in EndToEnd/Exploratory
                            // starts again with a wrong drop.
                            _itemDroppedWrongOnce = false;
                            _correctAnswerExpected = true;

                            myPlankIndex = i;
                            myPlank = _leftSidePlanks[(_currentPlankToDrag)];
                            break;
                        }
                        
	                }
					else
				    {
                        // In Manual mode a mismatch selects nothing and the scan moves on.
                        if ((_automation.TestMode == TestModes.EndToEnd || _automation.TestMode == TestModes.Exploratory) &&
                            _itemDroppedWrongOnce == false)
				        {
				            _logger.Info("          @@@@@@@@@@@@@@  INCORRECT PLANK DRAG  @@@@@@@@@@@@@", false);
				            _correctAnswerExpected = false;

				            myPlankIndex = i;
                            myPlank = _leftSidePlanks[(_currentPlankToDrag)];
				            break;
				        } 
				    }
				}

                _logger.Info(string.Format("              @@@@@@  FullWord = ({0}), LeftSide = ({1}), RightSide = ({2})  @@@@@@", brokenPlanks[myPlankIndex].FullWord, myPlank, myPlankIndex), false);
                
                // The drop point is the left edge of the target's clickable rectangle at half its
                // height. For example, a rectangle at X 300, Y 100 with height 40 gives endPoint
                // (300, 120).
                endPoint.Y = brokenPlanks[myPlankIndex].ClickableRectangle.Y + brokenPlanks[myPlankIndex].ClickableRectangle.Height*0.5;
                endPoint.X = brokenPlanks[myPlankIndex].ClickableRectangle.X;
                
                // Wrong plank drags advance the plank index like correct ones while fewer than
                // half the planks (integer division) have been dragged wrongly. With 6 planks the
                // quota is 3.
                if ( _correctAnswerExpected == true || ((_automation.TestMode == TestModes.EndToEnd ||
                                                        _automation.TestMode == TestModes.Exploratory) && _wrongPlanksDraggedCount < brokenPlanks.Count / 2))
                {
                    if ((_automation.TestMode == TestModes.EndToEnd || _automation.TestMode == TestModes.Exploratory) &&
                        _correctAnswerExpected == false)
                        _wrongPlanksDraggedCount++;
                    // Presses on the dragged plank. The returned point is the pointer start that
                    // WalkToPoint moves on later calls.
                    beginPoint =
                        _automation.Controller.ClickOnSprite(brokenPlanks[myPlank].ClickableRectangle, true);

                    _currentPlankToDrag++;

                    // When the third wrong drag of 6 planks is made, the index is reset to 0. The
                    // next call then hits the quota, takes the else branch and flags the wrong
                    // drop, so the call after that makes correct drags through the planks again
                    // from the start.
                    if (_wrongPlanksDraggedCount == brokenPlanks.Count / 2 && _correctAnswerExpected == false)
                        _currentPlankToDrag = 0;
                }
                else // use myPlank for both because we are testing the wrong answer here
                {
                    // Marks the wrong drop so the next call searches for a matching target. The
                    // plank index is not advanced, so that call drags the same plank.
                    _itemDroppedWrongOnce = true;
                    beginPoint = _automation.Controller.ClickOnSprite(brokenPlanks[myPlank].ClickableRectangle, true);
                }              
            }
            else
            {
                // Runs on each later call while the button is held. The release happens only when
                // WalkToPoint returns true, which ends the drag, and the next call starts a new
                // one.
                if (_automation.Controller.WalkToPoint(ref beginPoint, endPoint, 15, true))
                    _automation.Controller.ReleaseMouseButton();
            }
        }

        #endregion

        #region Drag Icon

        /// <summary>
        /// Performs one step of an icon drag in the same press-then-walk pattern as DragPlank. The
        /// icon and its expected word both come from _currentIconToDrag, and the drop target is a
        /// large plank chosen by matching icon words. There is no wrong-drag quota, so in
        /// EndToEnd/Exploratory each icon gets one wrong drop followed by a correct one.
        /// </summary>
        void DragIcon()
        {
            int myIconIndex = 0;

            if (_automation.Controller.IsMouseButtonPressed(0) == false)
            {
                // Scans icons from first to last. Index i is used both for the icon whose FullWord
                // is compared and for the large plank that becomes the drop target, so the two
                // lists must line up index for index.
                for (int i = 0; i < test_iconPlanks.Count; i++)
                {
                    // Matches against the text shown on the large plank at _currentIconToDrag, not
                    // against the dragged icon's own FullWord.
                    if (test_iconPlanks[i].FullWord == test_largePlankTexts[(_currentIconToDrag)].GetText())
                    {
                        if (_automation.TestMode == TestModes.Manual || ((_automation.TestMode == TestModes.EndToEnd ||
                            _automation.TestMode == TestModes.Exploratory) && _itemDroppedWrongOnce == true))
                        {
                            _logger.Info("          @@@@@@@@@@@@@@  CORRECT ICON DRAG  @@@@@@@@@@@@@", false);
                            _itemDroppedWrongOnce = false;
                            _correctAnswerExpected = true;

                            myIconIndex = i;
                            break;
                        }   
                    }
                    else
                    {
                        if ((_automation.TestMode == TestModes.EndToEnd || _automation.TestMode == TestModes.Exploratory) &&
                            _itemDroppedWrongOnce == false)
                        {
                            _logger.Info("          @@@@@@@@@@@@@@  INCORRECT ICON DRAG  @@@@@@@@@@@@@", false);
                            _correctAnswerExpected = false;

                            myIconIndex = i;
                            break;
                        } 
                    }
                }


                // If no index was selected, this logs index 0, which is also the target used
                // below.
                _logger.Info(string.Format("              @@@@@@  FullWord = ({0}), DropTarget Index = ({1})  @@@@@@", test_iconPlanks[myIconIndex].FullWord, myIconIndex), false);

                // The drop point is the centre of the chosen large plank. For example, X 200, Y
                // 50, width 80, height 20 gives endPoint (240, 60).
                endPoint.Y = test_largePlanks[myIconIndex].Y + test_largePlanks[myIconIndex].Height*0.5;
                endPoint.X = test_largePlanks[myIconIndex].X + test_largePlanks[myIconIndex].Width*0.5;   

                // A correct drag presses on the current icon and then advances the index. A wrong
                // drag presses on the same icon without advancing, so it is dragged again after
                // the flag forces a matching target.
                if (_correctAnswerExpected == true)
                    beginPoint = _automation.Controller.ClickOnSprite(test_iconPlanks[_currentIconToDrag++].ClickableRectangle, true);
                else
                {
                    _itemDroppedWrongOnce = true;
                    beginPoint = _automation.Controller.ClickOnSprite(test_iconPlanks[_currentIconToDrag].ClickableRectangle, true);
                }
                
            }
            else
            {
                // Same held-button walk and release as the plank drag, using the endPoint computed
                // when the icon was pressed.
                if (_automation.Controller.WalkToPoint(ref beginPoint, endPoint, 15, true))
                    _automation.Controller.ReleaseMouseButton();
            }
        }

        #endregion
    }
}
