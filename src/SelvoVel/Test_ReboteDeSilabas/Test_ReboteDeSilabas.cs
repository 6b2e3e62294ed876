/*
 * Drives the ReboteDeSilabas activity through an automated run by overriding each of its eight
 * numbered states. Each override first lets the activity's own state code run. It then acts on the
 * current interaction number: it verifies flow at interaction 0, and at fixed later interactions
 * it presses, drags or checks sprites. SetFlow, called from the constructor, builds the list of
 * "<state>.0" checkpoints that VerifyFlow ticks off and VerifyFlowAtEnd checks in WrapUp. Checks
 * made by this class are kept in _passed, while exceptions clear _automation.Passed and set
 * EndTest; once CheckToEndActivity reports true, every state hands off to LetsGo. Ticket dragging
 * in PrizeSelection is a small state machine in moveTicket that spans many ticks.
 */
using System;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.Static;

using SelvoVel;

namespace SelvoVel.Test_ReboteDeSilabas
{
    [AutomationActivityTest]
    [AutomationMode(TestModes.LOOP_LETS_GO, 1, true)]
    [AutomationMode(TestModes.EXPERIENCE_LETS_GO, false)]
    [AutomationMode(TestModes.EXPERIENCE_LETS_GO, Language.SPANISH, true)]
    public class Test_ReboteDeSilabas : Activities.ReboteDeSilabas.ReboteDeSilabas
    {
        readonly IAutomation _automation;                           // The automation subsystem
        readonly IAutomationDetector _automationDetector;           // For gui mode detection
        readonly ILogger _logger;
        int _currentInteraction = -1;                               // Interaction index
        /// <summary>
        /// Start of the current ticket drag. It is set to the ticket's centre and then moved in
        /// place by WalkToPoint through its ref parameter, so it has to be recomputed for each
        /// ticket.
        /// </summary>
        Point beginPoint;
        /// <summary>
        /// Target of the current drag: the centre of the open box of the prize box with the same
        /// index as the ticket.
        /// </summary>
        Point endPoint;
        /// <summary>
        /// Guards WrapUp so the final result is posted once; later ticks at that interaction call
        /// AutomationLetsGo instead.
        /// </summary>
        bool _posted = false;
        /// <summary>
        /// Holds the result of this class's own checks (image size), which is merged with the flow
        /// check and posted only in WrapUp.
        /// </summary>
        bool _passed = true;
        /// <summary>
        /// Together with _mouseWalkDone, this tracks a drag in moveTicket: pressed means the ticket
        /// was clicked and the pointer is now being walked toward the box.
        /// </summary>
        bool _mousePressed = false;
        bool _mouseWalkDone = false;
        /// <summary>
        /// Index used for both test_ticketGraphics and test_prizeBoxes; it goes up by one after
        /// each finished drag and is not reset in this class.
        /// </summary>
        int ticketIndex = 0;
        /// <summary>
        /// Phase of moveTicket: 0 computes the points, 1 presses and walks, and 2 or more does
        /// nothing until PrizeSelection interaction 1 sets it back to 0.
        /// </summary>
        int switchCount = 0;
        /// <summary>
        /// Word number used only in the image-size failure logs. It starts at 1 and is raised only
        /// by plunger presses in PlayPinball, not by the press in EndIntroduction.
        /// </summary>
        int plungerClickCount = 1;

        /// <summary>
        /// Automation is set up with this activity before SetFlow fills its Flow list. SetFlow
        /// reads DataSet here in the constructor, so the checkpoint list depends on the dataset
        /// known at construction time.
        /// </summary>
        public Test_ReboteDeSilabas(ActivityDependencies dependencies, IAutomation auto, IAutomationDetector automationDetector)
            : base(dependencies)
        {
            // Setup the automation interfaces
            _automation = auto;
            _logger = dependencies.Logger;
            _automation.SetupAutomation(this, true);
            _automationDetector = automationDetector;
            SetFlow();
        }

        #region State 1  Introduction

        /// <summary>
        /// Every state below follows the same pattern. If the automation layer says the run is
        /// over, LetsGo runs and the activity's state code is skipped. Otherwise the base state
        /// runs inside its own try, so a product exception is logged as a test failure, and the
        /// automation switch still runs afterwards on the same tick.
        /// </summary>
        [State(1)]
        public void Introduction_State()
        {
            if (_automation.CheckToEndActivity()){ LetsGo();return; }

            try
            {
                // Read before the base call, so the switch acts on the interaction the state was
                // entered with even if the base code moves StateManager on.
                _currentInteraction = StateManager.Interaction;  // track the current interaction
                try
                {
                    base.Introduction_State();
                }
                catch (Exception e)
                {
                    // A product exception marks the run as failed and asks for the end, but it is
                    // not rethrown.
                    _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, e.Message));
                    _logger.Error(e.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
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
                        // Outside GUI mode only, the fifteen prize graphics prize1 to prize15 are
                        // initialized by name, all with the same flags.
                        if (!_automationDetector.IsGUIMode)
                        {
                            InitializeGraphic("prize1", null, false, true);
                            InitializeGraphic("prize2", null, false, true);
                            InitializeGraphic("prize3", null, false, true);
                            InitializeGraphic("prize4", null, false, true);
                            InitializeGraphic("prize5", null, false, true);
                            InitializeGraphic("prize6", null, false, true);
                            InitializeGraphic("prize7", null, false, true);
                            InitializeGraphic("prize8", null, false, true);
                            InitializeGraphic("prize9", null, false, true);
                            InitializeGraphic("prize10", null, false, true);
                            InitializeGraphic("prize11", null, false, true);
                            InitializeGraphic("prize12", null, false, true);
                            InitializeGraphic("prize13", null, false, true);
                            InitializeGraphic("prize14", null, false, true);
                            InitializeGraphic("prize15", null, false, true);
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                // Errors in this automation code are reported apart from product errors; the
                // format puts the automation state as argument 3, after the message.
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, e.Message, _automation.State));
                _logger.Error(e.StackTrace);
                _automation.Passed = false;
                _automation.EndTest = true;
            }

        }
        #endregion

        #region State 2 PlayIntroSequence
        /// <summary>
        /// Only verifies the flow checkpoint. SetFlow lists checkpoint 2.0 only for DataSet 1, so
        /// this state is expected in that dataset alone.
        /// </summary>
        [State(2)]
        public void PlayIntroSequence_State()
        {
            if (_automation.CheckToEndActivity()) { LetsGo(); return; }

            try
            {
                _currentInteraction = StateManager.Interaction;  // track the current interaction
                try
                {
                    base.PlayIntroSequence_State();
                }
                catch (Exception e)
                {
                    _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, e.Message));
                    _logger.Error(e.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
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
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, e.Message, _automation.State));
                _logger.Error(e.StackTrace);
                _automation.Passed = false;
                _automation.EndTest = true;
            }
            }

#endregion

        #region State 3 EndIntroduction
        [State(3)]
        public void EndIntroduction_State()
        {
            if (_automation.CheckToEndActivity()) { LetsGo(); return; }

            try
            {
                _currentInteraction = StateManager.Interaction;  // track the current interaction
                try
                {
                    base.EndIntroduction_State();
                }
                catch (Exception e)
                {
                    _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, e.Message));
                    _logger.Error(e.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    // At interaction 12 each tick either releases a held button or clicks the
                    // plunger, so successive ticks alternate press and release while the
                    // interaction lasts.
                    case 12:
                        if (_automation.Controller.IsProcessingClick)
                        {
                            _automation.Controller.ReleaseMouseButton(0, true);
                        }
                        else
                        {
                            _automation.Controller.ClickOnSprite(test_plunger, true);
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, e.Message, _automation.State));
                _logger.Error(e.StackTrace);
                _automation.Passed = false;
                _automation.EndTest = true;
            }

        }
        #endregion

        #region State 4 PlayPinball
        [State(4)]
        public void PlayPinball_State()
        {
            if (_automation.CheckToEndActivity()) { LetsGo(); return; }

            try
            {
                _currentInteraction = StateManager.Interaction;  // track the current interaction
                try
                {
                    base.PlayPinball_State();
                }
                catch (Exception e)
                {
                    _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, e.Message));
                    _logger.Error(e.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    // In GUI mode the target picture must be exactly 800 wide and 600 high. A
                    // mismatch only clears _passed and logs the failure, so the run goes on and
                    // the failure surfaces at WrapUp.
                    case 7:
                        if (_automationDetector.IsGUIMode)
                        {
                            if (test_targetGraphic.Height != 600)
                            {
                                _passed = false;
                                _logger.Error(string.Format("FAIL - Image Height ({0}) is not equal to 600.  For targetWord - ({1}), wordNumber - ({2}).", test_targetGraphic.Height, test_targetWordText.GetText(), plungerClickCount));
                            }
                            if (test_targetGraphic.Width != 800)
                            {
                                _passed = false;
                                _logger.Error(string.Format("FAIL - Image Width ({0}) is not equal to 800.  For targetWord - ({1}), wordNumber - ({2}).", test_targetGraphic.Width, test_targetWordText.GetText(), plungerClickCount));
                            }
                        }
                        break;
                    // Same press and release alternation as EndIntroduction interaction 12.
                    // plungerClickCount rises only on the press, so each press and release pair
                    // counts once.
                    case 17:
                        if (_automation.Controller.IsProcessingClick)
                        {
                            _automation.Controller.ReleaseMouseButton(0, true);
                        }
                        else
                        {
                            plungerClickCount++;
                            _automation.Controller.ClickOnSprite(test_plunger, true);
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, e.Message, _automation.State));
                _logger.Error(e.StackTrace);
                _automation.Passed = false;
                _automation.EndTest = true;
            }
            }
#endregion

        #region State 5 PrizeCenter
        [State(5)]
        public void PrizeCenter_State()
        {
            if (_automation.CheckToEndActivity()) { LetsGo(); return; }

            try
            {
                _currentInteraction = StateManager.Interaction;  // track the current interaction
                try
                {
                    base.PrizeCenter_State();
                }
                catch (Exception e)
                {
                    _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, e.Message));
                    _logger.Error(e.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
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
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, e.Message, _automation.State));
                _logger.Error(e.StackTrace);
                _automation.Passed = false;
                _automation.EndTest = true;
            }
            }
        #endregion

        #region State 6 PrizeSelection
        [State(6)]
        public void PrizeSelection_State()
        {
            if (_automation.CheckToEndActivity()) { LetsGo(); return; }

            try
            {
                _currentInteraction = StateManager.Interaction;  // track the current interction

                try
                {
                    base.PrizeSelection_State();
                }
                catch (Exception e)
                {
                    _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, e.Message));
                    _logger.Error(e.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    // Interaction 1 sets moveTicket back to phase 0, so the next ticket gets fresh
                    // start and end points.
                    case 1:
                        switchCount = 0;
                        break;
                    // moveTicket is called on every tick while the state stays at interaction 2,
                    // because one drag takes several ticks.
                    case 2:
                        moveTicket();
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, e.Message, _automation.State));
                _logger.Error(e.StackTrace);
                _automation.Passed = false;
                _automation.EndTest = true;
            }
        }

        #endregion

        #region State 7 OpenPrizeBox
        [State(7)]
        public void OpenPrizeBox_State()
        {
            if (_automation.CheckToEndActivity()) { LetsGo(); return; }

            try
            {
                _currentInteraction = StateManager.Interaction;  // track the current interaction
                try
                {
                    base.OpenPrizeBox_State();
                }
                catch (Exception e)
                {
                    _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, e.Message));
                    _logger.Error(e.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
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
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, e.Message, _automation.State));
                _logger.Error(e.StackTrace);
                _automation.Passed = false;
                _automation.EndTest = true;
            }
            }
        #endregion

        #region State 8 WrapUp
        [State(8)]
        public void WrapUp_State()
        {
            if (_automation.CheckToEndActivity()) { LetsGo(); return; }

            try
            {
                _currentInteraction = StateManager.Interaction;  // track the current interaction
                try
                {
                    base.WrapUp_State();
                }
                catch (Exception e)
                {
                    _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, e.Message));
                    _logger.Error(e.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    // VerifyFlowAtEnd combines _passed with the flow checkpoint result; that
                    // combined value is logged and posted once.
                    case 4:
                        if (!_posted)
                        {
                            _passed = _automation.VerifyFlowAtEnd(_passed);
                            _posted = true;
                            _logger.Info("Final result: " + _passed + " Dataset: " + DataSet);
                            _automation.PostFinalResult(_passed);
                        }
                        else
                        {
                            _automation.AutomationLetsGo(this);
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, e.Message, _automation.State));
                _logger.Error(e.StackTrace);
                _automation.Passed = false;
                _automation.EndTest = true;
            }
            }
        #endregion

        #region Private Methods
        /// <summary>
        /// Drags ticket ticketIndex onto its prize box over several calls. Phase 0 stores the
        /// centres with integer division: a ticket at X 100, Y 40, 61 wide and 30 high gives (130,
        /// 55). Later calls press the ticket, then call WalkToPoint with 20 on each tick until it
        /// returns true. Finally the drag releases button 0, moves to phase 2 and advances
        /// ticketIndex.
        /// </summary>
        private void moveTicket()
        {
            switch (switchCount)
            {
                case 0:
                    beginPoint = new Point(test_ticketGraphics[ticketIndex].X + test_ticketGraphics[ticketIndex].Width / 2, test_ticketGraphics[ticketIndex].Y + test_ticketGraphics[ticketIndex].Height / 2);
                    endPoint = new Point(test_prizeBoxes[ticketIndex].test_openBox.X + test_prizeBoxes[ticketIndex].test_openBox.Width / 2, test_prizeBoxes[ticketIndex].test_openBox.Y + test_prizeBoxes[ticketIndex].test_openBox.Height / 2);
                    switchCount++;
                    break;
                case 1:
                    if (!_mousePressed && !_mouseWalkDone)
                    {
                        _automation.Controller.ClickOnSprite(test_ticketGraphics[ticketIndex], true);
                        _mousePressed = true;
                        _mouseWalkDone = false;
                    }
                    else if (_mousePressed && !_mouseWalkDone)
                    {
                        // beginPoint is passed by ref and moved toward endPoint on each call; a
                        // true result ends the drag.
                        if (_automation.Controller.WalkToPoint(ref beginPoint, endPoint, 20, true))
                        {
                            _mouseWalkDone = false;
                            _mousePressed = false;
                            _automation.Controller.ReleaseMouseButton(0, false);
                            switchCount++;
                            ticketIndex++;
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Checkpoints are keyed "&lt;state&gt;.0" to match the VerifyFlow calls at interaction 0,
        /// and every entry starts as false. For example, state 4 adds "4.0", and state 2 is added
        /// only when DataSet is 1.
        /// </summary>
        private void SetFlow()
        {
            //Introduction State
            _automation.Flow.Add(string.Format("{0}.0", 1), false);
            if (DataSet == 1)
            {
                //PlayIntroSequence State
                _automation.Flow.Add(string.Format("{0}.0", 2), false);
            }
            //EndIntroduction State
            _automation.Flow.Add(string.Format("{0}.0", 3), false);
            //PlayPinball State
            _automation.Flow.Add(string.Format("{0}.0", 4), false);
            //PrizeCenter State
            _automation.Flow.Add(string.Format("{0}.0", 5), false);
            //PrizeSelection State
            _automation.Flow.Add(string.Format("{0}.0", 6), false);
            //OpenPrizeBox State
            _automation.Flow.Add(string.Format("{0}.0", 7), false);
            //WrapUp State
            _automation.Flow.Add(string.Format("{0}.0", 8), false);
        }
        #endregion
    }
}
