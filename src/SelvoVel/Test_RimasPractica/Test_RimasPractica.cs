/*
 * Drives the Spanish rhyme practice activity as an automated test by subclassing it and wrapping
 * its seven state handlers. Each handler may end the run early, runs the base handler inside its
 * own catch, and then acts on the interaction read before that call. At interaction 0, every state
 * reports to the automation's flow table. The two incorrect states and the correct state also
 * compare the state reached with _correctAnswerExpected and clear _passed on a mismatch.
 * ChooseAnswer_State's interaction 1 calls MakeSelections, a click-then-drag sequence kept in
 * _automation.State. In non-script modes it drags two distractors before the match. End_State
 * posts the verdict once, then keeps pressing LetsGo.
 */
using System;

using ValneRex.Attributes;
using ValneRex.Framework;

using Lanvania.Automation;
using Lanvania.Automation.Interface;

using QuaviTix;
using SelvoVel.RimasPractica;
using ValneRex.Primitives;

namespace SelvoVel.Test_RimasPractica
{
    /// <summary>
    /// Runs as the test version of the practice activity under the script, semi and random modes
    /// named in these attributes. The base handlers do the activity's work, and the same-named
    /// handlers below add input and checks.
    /// </summary>
    [AutomationActivityTest]
    [AutomationModeAttribute(TestModes.Script, Language.Spanish, true)]
    [AutomationModeAttribute(TestModes.Semi, Language.Spanish, true)]
    [AutomationModeAttribute(TestModes.Random, 1, false)]
    public class Test_RimasPractica : RimasPractica.RimasPractica
    {
        #region Attributes
        /// <summary>
        /// Supplies the mouse controller, test mode, flow table and result posting; its State
        /// property holds the current step of MakeSelections.
        /// </summary>
        readonly IAutomation _automation;
        readonly IAutomationDetector _automationDetector;
        readonly ILogger _logger;

        /// <summary>
        /// Start of the current drag, set by ClickOnSprite on the pressed sprite and then passed by
        /// ref to WalkToPoint on each call.
        /// </summary>
        private Point beginPoint;
        /// <summary>
        /// Drop point, recomputed as the center of test_missingRightMatchBox whenever a new drag
        /// begins.
        /// </summary>
        private Point endPoint;

        /// <summary>
        /// Set after the single PostFinalResult call, so later End_State calls press LetsGo instead
        /// of posting again.
        /// </summary>
        private bool posted = false; // for 'End' state final pass-fail correctness
        /// <summary>
        /// Interaction read before the base handler runs; stays -1 only until the first handler
        /// call.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// Cleared by any state mismatch and passed through VerifyFlowAtEnd for the final verdict.
        /// </summary>
        private bool _passed = true;
        /// <summary>
        /// Position in the non-script drag cycle: 0 drags distractor1, 1 drags distractor2, 2 drags
        /// the match and resets to 0.
        /// </summary>
        private int _distractorSelectCount = 0;
        /// <summary>
        /// Whether the drag just made uses the match. The incorrect and correct states compare it
        /// with the state the product enters.
        /// </summary>
        private bool _correctAnswerExpected = true;
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor for Automation Testing.
        /// </summary>
        public Test_RimasPractica(ActivityDependencies dependencies, IAutomation auto, IDateTime datetime, IAutomationDetector automationDetector)
            : base(dependencies)
        {
            _automation = auto;
            _automationDetector = automationDetector;
            _logger = dependencies.Logger;
            // Registers this activity with the automation before its step counter and flow table
            // are prepared.
            _automation.SetupAutomation(this);

            // Step 0 makes the first MakeSelections call click the match box.
            _automation.State = 0;

            // Flow entries for each state expected in this run, each starting false. Handlers call
            // VerifyFlow at interaction 0, and End_State passes _passed to VerifyFlowAtEnd.
            _automation.Flow.Add("1.0", false);
            _automation.Flow.Add("2.0", false);
            _automation.Flow.Add("3.0", false);
            // The incorrect states 4 and 5 are registered only in semi and random modes, because
            // script mode always drags the match.
            if (_automation.TestMode == TestModes.Semi || _automation.TestMode == TestModes.Random)
            {
                _automation.Flow.Add("4.0", false);
                _automation.Flow.Add("5.0", false);
            }
            _automation.Flow.Add("6.0", false);
            _automation.Flow.Add("8.0", false);
        }
        #endregion

        #region States

        /// <summary>
        /// When CheckToEndActivity is true, LetsGo ends the activity and the base intro handler is
        /// skipped.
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
                // A throw from the product's handler is logged as a product failure and posts
                // false, yet the switch below still runs.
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
        /// Adds only the flow report at interaction 0 to the base question setup.
        /// </summary>
        [State(2)]
        public void SetupQuestion_State()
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
                    base.SetupQuestion_State();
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
            catch (Exception e)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", base.StateManager.State, base.StateManager.Interaction, e.Message, _automation.State));
                _logger.Error(e.StackTrace);
                _automation.PostFinalResult(false);
            }
        }

        /// <summary>
        /// Wraps the base answer handler, where the drags are made.
        /// </summary>
        [State(3)]
        public void ChooseAnswer_State()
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
                    base.ChooseAnswer_State();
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
                    // MakeSelections runs one step per call while the product sits at interaction
                    // 1.
                    case 1:
                        MakeSelections();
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
        /// Wraps the base first-incorrect handler with a flow report and an answer check.
        /// </summary>
        [State(4)]
        public void FirstIncorrect_State()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
                _currentInteraction = base.StateManager.Interaction;
                try { base.FirstIncorrect_State(); }
                catch (Exception e) {
                    _logger.Error($"Test FAILED due to Product exception - State: {base.StateManager.State} Interaction: {base.StateManager.Interaction} Message: {e.Message}");
                    _logger.Error(e.StackTrace);
                    _automation.PostFinalResult(false);
                }
                switch (_currentInteraction) {
                    case 0:
                        _automation.VerifyFlow(base.StateManager.State, _currentInteraction);

                        // Entering an incorrect state right after a drag of the match marks the
                        // run failed.
                        if (_correctAnswerExpected == true)
                        {
                            _logger.Error($"**AUTOMATION TEST FAILED** - In Incorrect Answer State when Correct answer was expected.");
                            _passed = false;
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
        /// Same check as FirstIncorrect_State, for the second wrong attempt.
        /// </summary>
        [State(5)]
        public void SecondIncorrect_State()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
                _currentInteraction = base.StateManager.Interaction;
                try { base.SecondIncorrect_State(); }
                catch (Exception e) {
                    _logger.Error($"Test FAILED due to Product exception - State: {base.StateManager.State} Interaction: {base.StateManager.Interaction} Message: {e.Message}");
                    _logger.Error(e.StackTrace);
                    _automation.PostFinalResult(false);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(base.StateManager.State, _currentInteraction);

                        if (_correctAnswerExpected == true)
                        {
                            _logger.Error($"**AUTOMATION TEST FAILED** - In Incorrect Answer State when Correct answer was expected.");
                            _passed = false;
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
        /// Wraps the base correct handler with a flow report and the reverse answer check.
        /// </summary>
        [State(6)]
        public void Correct_State()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
                _currentInteraction = base.StateManager.Interaction;
                try { base.Correct_State(); }
                catch (Exception e) {
                    _logger.Error($"Test FAILED due to Product exception - State: {base.StateManager.State} Interaction: {base.StateManager.Interaction} Message: {e.Message}");
                    _logger.Error(e.StackTrace);
                    _automation.PostFinalResult(false);
                }
                switch (_currentInteraction) {
                    case 0:
                        _automation.VerifyFlow(base.StateManager.State, _currentInteraction);

                        // Entering the correct state right after a distractor drag marks the run
                        // failed.
                        if (_correctAnswerExpected == false) {
                            _logger.Error($"**AUTOMATION TEST FAILED** - In Correct Answer State when InCorrect answer was expected.");
                            _passed = false;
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
        /// Posts the verdict and then leaves the activity.
        /// </summary>
        [State(8)]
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
                try { base.End_State(); }
                catch (Exception e) {
                    _logger.Error($"Test FAILED due to Product exception - State: {base.StateManager.State} Interaction: {base.StateManager.Interaction} Message: {e.Message}");
                    _logger.Error(e.StackTrace);
                    _automation.PostFinalResult(false);
                }
                switch (_currentInteraction) {
                    case 0:
                        _automation.VerifyFlow(base.StateManager.State, _currentInteraction);
                        break;
                    case 1:
                        // The first call at interaction 1 posts the combined verdict and sets
                        // posted; every later call asks the automation to press LetsGo.
                        if (posted == false) {
                            _passed = _automation.VerifyFlowAtEnd(_passed);
                            _logger.Info($"* * * * * Pass/Fail state = {_passed} * * * * *");
                            _automation.PostFinalResult(_passed);
                            posted = true;
                        } else {
                            _automation.AutomationLetsGo(this);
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
        /// Advances one step per call, kept in _automation.State. Steps 0 to 2 click the match,
        /// distractor1 and distractor2; each is a press on one call and a release plus step
        /// increment on the next. Step 3 picks a sprite and drags it. A drop of the match returns
        /// to step 0. A distractor drop leaves the step at 3, so the next call starts another drag
        /// with the next sprite in the cycle.
        /// </summary>
        private void MakeSelections()
        {
            switch (_automation.State) {
                case 0:
                    if (_automation.Controller.IsProcessingClick) {
                        _automation.Controller.ReleaseMouseButton(0, true);
                        _automation.State += 1;
                    } else
                        _automation.Controller.ClickOnSprite(base.test_matchBox, true);
                    break;
                case 1:
                    if (_automation.Controller.IsProcessingClick) {
                        _automation.Controller.ReleaseMouseButton(0, true);
                        _automation.State += 1;
                    } else
                        _automation.Controller.ClickOnSprite(base.test_distractor1Box, true);
                    break;
                case 2:
                    if (_automation.Controller.IsProcessingClick) {
                        _automation.Controller.ReleaseMouseButton(0, true);
                        _automation.State += 1;
                    } else
                        _automation.Controller.ClickOnSprite(base.test_distractor2Box, true);
                    break;
                case 3:
                    if (!_automation.Controller.IsProcessingClick) {
                        // Drop point is the center of test_missingRightMatchBox; for example, Y 50
                        // and Height 30 give an end Y of 65.
                        endPoint.X = base.test_missingRightMatchBox.X + base.test_missingRightMatchBox.Width * 0.5;
                        endPoint.Y = base.test_missingRightMatchBox.Y + base.test_missingRightMatchBox.Height * 0.5;
                        // Script mode always drags the match, so each question takes one drag.
                        if (_automation.TestMode == TestModes.Script) { 
                            _correctAnswerExpected = true;
                            beginPoint = _automation.Controller.ClickOnSprite(base.test_matchBox, true);
                        } else {
                            // Non-script modes make three drags per question. With the count at 0,
                            // distractor1 is dragged; at 1, distractor2; at 2, the match, and the
                            // count goes back to 0 for the next question.
                            _correctAnswerExpected = false;
                            if (_distractorSelectCount == 0) {
                                _distractorSelectCount++;
                                beginPoint = _automation.Controller.ClickOnSprite(base.test_distractor1Box, true);
                            } else if (_distractorSelectCount == 1) {
                                _distractorSelectCount++;
                                beginPoint = _automation.Controller.ClickOnSprite(base.test_distractor2Box, true);
                            } else if (_distractorSelectCount == 2) {
                                _correctAnswerExpected = true;
                                _distractorSelectCount = 0;
                                beginPoint = _automation.Controller.ClickOnSprite(base.test_matchBox, true);
                            }
                        }
                    } else {
                        // WalkToPoint is called each tick with beginPoint by ref. Once it returns
                        // true, the step is reset only for a match drop, and the button is
                        // released in both cases.
                        if (_automation.Controller.WalkToPoint(ref beginPoint, endPoint, 15, true)) {
                            if (_correctAnswerExpected)
                                _automation.State = 0;  // Restart Drag Loop
                            _automation.Controller.ReleaseMouseButton(0, false);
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
