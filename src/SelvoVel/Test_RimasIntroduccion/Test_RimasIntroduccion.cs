/*
 * Drives the Spanish rhyme introduction activity as an automated test by subclassing it and
 * wrapping its four state handlers. Each handler first lets the automation end the run early. It
 * then runs the base handler; if that throws, it logs the error and posts a failed result.
 * Afterward it acts on the interaction that was current before the base call. Interaction 0 of
 * every state reports to the automation's flow table, and the play state's interaction 5 calls
 * MakeSelections, a click-then-drag sequence whose step lives in _automation.State. The end state
 * taps a review icon until LetsGo is enabled, posts the verdict once, and then keeps pressing
 * LetsGo through the automation.
 */
using System;

using ValneRex.Attributes;
using ValneRex.Framework;
using ValneRex.Enum;

using Lanvania.Automation;
using Lanvania.Automation.Interface;

using QuaviTix;
using SelvoVel.RimasIntroduccion;
using ValneRex.Primitives;
using ValneRex.Sprites;

namespace SelvoVel.Test_RimasIntroduccion
{
    /// <summary>
    /// Runs as the test version of the introduction activity under the script, semi and random
    /// modes named in these attributes. The base handlers still do the activity's work; the
    /// same-named handlers below only add automated input and checks around them.
    /// </summary>
    [AutomationActivityTest]
    [AutomationModeAttribute(TestModes.Script, Language.Spanish, true)]
    [AutomationModeAttribute(TestModes.Semi, Language.Spanish, true)]
    [AutomationModeAttribute(TestModes.Random, 1, false)]
    public class Test_RimasIntroduccion : RimasIntroduccion.RimasIntroduccion
    {
        #region Attributes
        /// <summary>
        /// Supplies the mouse controller, test mode, flow table and result posting used by every
        /// handler; its State property also holds the current step of MakeSelections.
        /// </summary>
        readonly IAutomation _automation;
        readonly IAutomationDetector _automationDetector;
        readonly ILogger _logger;

        /// <summary>
        /// Start of the current drag. ClickOnSprite sets it when the dragged sprite is pressed, and
        /// it is then passed by ref to WalkToPoint on each call.
        /// </summary>
        private Point beginPoint;
        /// <summary>
        /// Drop point of every drag, recomputed as the center of test_rectangle each time a new
        /// drag begins.
        /// </summary>
        private Point endPoint;

        /// <summary>
        /// Set right after the single PostFinalResult call in End_State, so later calls go on to
        /// AutomationLetsGo instead of posting again.
        /// </summary>
        private bool posted = false; // for 'End' state final pass-fail correctness
        /// <summary>
        /// Interaction read before the base handler runs, so it stays -1 only until the first
        /// handler call.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// Cleared by any failed answer check and passed through VerifyFlowAtEnd to form the final
        /// verdict.
        /// </summary>
        private bool _passed = true;
        /// <summary>
        /// Counts drag attempts in non-script modes. The first attempt after a correct drop uses
        /// the distractor; the next uses the correct target and resets this to 0.
        /// </summary>
        private int _distractorSelectCount = 0;
        /// <summary>
        /// Correct drops completed; Play_State keeps calling MakeSelections at interaction 5 until
        /// this reaches the number of target graphics.
        /// </summary>
        private int _answerDoneCount = 0;
        /// <summary>
        /// Whether the drag under way uses the correct target; Play_State checks it when the
        /// product reaches interaction 4.
        /// </summary>
        private bool _correctAnswerExpected = true;
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor for Automation Testing.
        /// </summary>
        public Test_RimasIntroduccion(ActivityDependencies dependencies, IAutomation auto, IDateTime datetime, IAutomationDetector automationDetector)
            : base(dependencies)
        {
            _automation = auto;
            _automationDetector = automationDetector;
            _logger = dependencies.Logger;
            // Registers this activity with the automation before its step counter and flow table
            // are prepared.
            _automation.SetupAutomation(this);

            // Step 0 makes the first MakeSelections call click the main graphic.
            _automation.State = 0;

            // One flow entry per state handler, 1 through 4, each starting false. Handlers call
            // VerifyFlow at interaction 0, and End_State hands _passed to VerifyFlowAtEnd before
            // posting.
            _automation.Flow.Add("1.0", false);
            _automation.Flow.Add("2.0", false);
            _automation.Flow.Add("3.0", false);
            _automation.Flow.Add("4.0", false);
        }
        #endregion

        #region States

        /// <summary>
        /// When CheckToEndActivity is true, LetsGo ends the activity and the base intro handler is
        /// skipped for this call.
        /// </summary>
        [State(1)]
        public void Intro_State()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
                // Captured before the base call so the switch acts on the interaction this call
                // ran, even if the base handler moves StateManager on.
                _currentInteraction = base.StateManager.Interaction;
                // A throw from the product's own handler is logged as a product failure and posts
                // false, but the switch below still runs afterward.
                try {
                    base.Intro_State();
                }
                catch (Exception e) {
                    _logger.Error($"Test FAILED due to Product exception - State: {base.StateManager.State} Interaction: {base.StateManager.Interaction} Message: {e.Message}");
                    _logger.Error(e.StackTrace);
                    _automation.PostFinalResult(false);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        // Reports reaching this state at its first interaction to the flow table.
                        _automation.VerifyFlow(base.StateManager.State, _currentInteraction);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                // Throws from the test's own steps land here and are logged with the automation
                // step before a failed result is posted.
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", base.StateManager.State, base.StateManager.Interaction, e.Message, _automation.State));
                _logger.Error(e.StackTrace);
                _automation.PostFinalResult(false);
            }
        }

        /// <summary>
        /// Wraps the base play handler; the drag sequence and the answer check happen here.
        /// </summary>
        [State(2)]
        public void Play_State()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
                _currentInteraction = base.StateManager.Interaction;
                try {
                    base.Play_State();
                }
                catch (Exception e) {
                    _logger.Error($"Test FAILED due to Product exception - State: {base.StateManager.State} Interaction: {base.StateManager.Interaction} Message: {e.Message}");
                    _logger.Error(e.StackTrace);
                    _automation.PostFinalResult(false);
                }
                switch (_currentInteraction) {
                    case 0:
                        _automation.VerifyFlow(base.StateManager.State, _currentInteraction);
                        break;
                    // Reaching interaction 4 while _correctAnswerExpected is false, right after a
                    // distractor drag, marks the run failed.
                    case 4:
                        _logger.Info($"              ############  Total Targets to drag = ({base.test_targetGraphics.Count}), test_index = ({base.test_index})  ###########");
                        if (_correctAnswerExpected == false)
                        {
                            _logger.Error("**AUTOMATION TEST FAILED** - Correct answer was selected when the wrong answer was expected!");
                            _passed = false;
                        }
                        break;
                    case 5:
                        // Drives one step of the drag sequence per call until every target graphic
                        // has a correct drop. For example, with 3 targets it stops once
                        // _answerDoneCount reaches 3.
                        if (_answerDoneCount < base.test_targetGraphics.Count)
                        {
                            MakeSelections();
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e) {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", base.StateManager.State, base.StateManager.Interaction, e.Message, _automation.State));
                _logger.Error(e.StackTrace);
                _automation.PostFinalResult(false);
            }
        }

        /// <summary>
        /// Adds only the flow report at interaction 0 to the base video handler.
        /// </summary>
        [State(3)]
        public void Part2Video_State()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
                _currentInteraction = base.StateManager.Interaction;
                try {
                    base.Part2Video_State();
                }
                catch (Exception e) {
                    _logger.Error($"Test FAILED due to Product exception - State: {base.StateManager.State} Interaction: {base.StateManager.Interaction} Message: {e.Message}");
                    _logger.Error(e.StackTrace);
                    _automation.PostFinalResult(false);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(base.StateManager.State, _currentInteraction);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e) {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", base.StateManager.State, base.StateManager.Interaction, e.Message, _automation.State));
                _logger.Error(e.StackTrace);
                _automation.PostFinalResult(false);
            }
        }

        /// <summary>
        /// Wraps the base end handler: it taps review icons, then posts the verdict and moves on.
        /// </summary>
        [State(4)]
        public void End_State()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
                _currentInteraction = base.StateManager.Interaction;
                try {
                    base.End_State();
                }
                catch (Exception e) {
                    _logger.Error($"Test FAILED due to Product exception - State: {base.StateManager.State} Interaction: {base.StateManager.Interaction} Message: {e.Message}");
                    _logger.Error(e.StackTrace);
                    _automation.PostFinalResult(false);
                }
                switch (_currentInteraction) {
                    case 0:
                        _automation.VerifyFlow(base.StateManager.State, _currentInteraction);
                        break;
                    case 6:
                        // need to wait for asset review icons to be created, then tap one, if available
                        if (!base.NavBar.IsButtonEnabled(NavBarButton.LetsGo)) {
                            if (_automation.Controller.IsProcessingClick) {
                                _automation.Controller.ReleaseMouseButton(0, true);
                            } else {
                                _logger.Info($"              ############  Current Selection Index is ({base.test_index})  ###########");
                                _automation.Controller.ClickOnSprite(base.test_endIcons[base.test_index].Box, true);
                            }
                        } else {
                            // Once LetsGo is enabled, the first call posts the combined verdict
                            // and sets posted; every later call asks the automation to press
                            // LetsGo.
                            if (posted == false) {
                                _passed = _automation.VerifyFlowAtEnd(_passed);
                                _logger.Info($"* * * * * Pass/Fail state = {_passed} * * * * *");
                                _automation.PostFinalResult(_passed);
                                posted = true;
                            } else {
                                _automation.AutomationLetsGo(this);
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e) {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", base.StateManager.State, base.StateManager.Interaction, e.Message, _automation.State));
                _logger.Error(e.StackTrace);
                _automation.PostFinalResult(false);
            }
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Advances one step per call, kept in _automation.State. Steps 0 to 2 click the main
        /// graphic, the correct target and the distractor at test_index; each click is a press on
        /// one call and a release plus step increment on the next. Step 3 runs the drag. A correct
        /// drop returns to step 0 and counts the answer, while a distractor drop stays at step 3 so
        /// the next call drags again.
        /// </summary>
        private void MakeSelections()
        {
            switch (_automation.State) {
                case 0:
                    if (_automation.Controller.IsProcessingClick) {
                        _logger.Info($"              ############  Just clicking Main Graphic item for index ({base.test_index})  ###########");
                        _automation.Controller.ReleaseMouseButton(0, true);
                        _automation.State += 1;
                    } else
                        _automation.Controller.ClickOnSprite(base.test_mainGraphics[base.test_index].Box, true);
                    break;
                case 1:
                    if (_automation.Controller.IsProcessingClick) {
                        _logger.Info($"              ############  Just clicking Correct item for index ({base.test_index})  ###########");
                        _automation.Controller.ReleaseMouseButton(0, true);
                        _automation.State += 1;
                    } else
                        _automation.Controller.ClickOnSprite(base.test_targetGraphics[base.test_index].Box, true);
                    break;
                case 2:
                    if (_automation.Controller.IsProcessingClick) {
                        _logger.Info($"              ############  Just clicking Distractor item for index ({base.test_index})  ###########");
                        _automation.Controller.ReleaseMouseButton(0, true);
                        _automation.State += 1;
                    } else
                        _automation.Controller.ClickOnSprite(base.test_distractorGraphics[base.test_index].Box, true);
                    break;
                case 3:
                    if (!_automation.Controller.IsProcessingClick) {
                        // Drop point is the center of test_rectangle; for example, X 100 and Width
                        // 40 give an end X of 120.
                        endPoint.X = base.test_rectangle.X + base.test_rectangle.Width * 0.5;
                        endPoint.Y = base.test_rectangle.Y + base.test_rectangle.Height * 0.5;
                        // Script mode drags only the correct target, so each item takes one drag.
                        if (_automation.TestMode == TestModes.Script) {
                            _correctAnswerExpected = true;
                            _logger.Info($"              ############  Click Correct Answer to drag ({base.test_index})  ###########");
                            beginPoint = _automation.Controller.ClickOnSprite(base.test_targetGraphics[base.test_index].Box, true);
                        } else {
                            // Other modes alternate. The count becomes 1 for a distractor drag,
                            // then 2, which triggers the correct drag and resets it to 0.
                            ++_distractorSelectCount;
                            if (_distractorSelectCount > 1)
                            {
                                if (_correctAnswerExpected == true)
                                {
                                    _logger.Error("**AUTOMATION TEST FAILED** - Wrong answer was selected when the correct answer was expected!");
                                    _passed = false;
                                }
                                _distractorSelectCount = 0;
                                _correctAnswerExpected = true;
                                _logger.Info($"              ############  Click Correct Answer to drag ({base.test_index})  ###########");
                                beginPoint = _automation.Controller.ClickOnSprite(base.test_targetGraphics[base.test_index].Box, true);
                            } else {
                                _correctAnswerExpected = false;                            
                                _logger.Info($"              ############  Click InCorrect Answer to drag ({base.test_index})  ###########");
                                beginPoint = _automation.Controller.ClickOnSprite(base.test_distractorGraphics[base.test_index].Box, true);
                            }
                        }
                    } else {
                        // WalkToPoint is called each tick with beginPoint by ref while the button
                        // is held. Once it returns true, the next step is chosen and the button is
                        // released.
                        if (_automation.Controller.WalkToPoint(ref beginPoint, endPoint, 15, true)) {
                            if (_correctAnswerExpected)
                            {
                                ++_answerDoneCount;
                                _automation.State = 0;
                            } else
                                _automation.State = 3;  // Restart Drag Loop
                            _automation.Controller.ReleaseMouseButton(0, true);
                        }
                    }
                    break;
                default:
                    break;
            }
        }
        #endregion
    }
}
