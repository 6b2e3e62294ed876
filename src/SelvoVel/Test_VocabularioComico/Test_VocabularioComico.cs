/*
 * Runs the VocabularioComico activity as an automated test by subclassing it, so that each
 * [State(n)] method runs the matching activity step and then sends the scripted input for that
 * step. The constructor registers the expected flow "1.0" to "6.0". At interaction 0 of every
 * state, VerifyFlow is called with the state number. In state 6 the pass flag goes through
 * VerifyFlowAtEnd and is posted once. Mouse input is split over two passes by ClickSprite: a click
 * on one pass and a release on the next. Any exception, from the activity or from the script,
 * clears Passed and sets EndTest on the automation.
 */
using System;
using SelvoVel;
using QuaviTix;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.UI;
using ValneRex.Sprites;
using Lanvania.Automation;

namespace SelvoVel.Test_VocabularioComico
{
/// <summary>
/// Common Phase script automation test for VocabularioComic
/// </summary>
    [AutomationModeAttribute(Interface.Attributes.TestModes.AllManual, Language.Spanish, true)]
    [AutomationActivityTest]
    [AutomationModeAttribute(TestModes.Mouse, Language.English, true)]
    public class Test_VocabularioComico : Activities.VocabularioComico.VocabularioComico
    {
        #region private fields
        /// Test_VocabularioComico Class provides an Automation Test for VocabularioComic

        private readonly Lanvania.Automation.IAutomation _automation;
        private readonly ILogger _logger;
        /// <summary>
        /// Snapshot of StateManager.Interaction taken before the activity step runs. The switch in
        /// each state acts on this value, not on whatever the step leaves behind. It holds -1 until
        /// the first state runs.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// Becomes true after the final result is posted in state 6, interaction 4. Later passes
        /// through that interaction call AutomationLetsGo instead of posting again.
        /// </summary>
        private bool _posted = false;
        /// <summary>
        /// Starts true and is handed to VerifyFlowAtEnd, whose return value replaces it and is what
        /// gets posted.
        /// </summary>
        private bool _passed = true;
        #endregion
        public Test_VocabularioComico(ActivityDependencies dependencies, Lanvania.Automation.IAutomation auto)
            : base(dependencies)
        {
            _automation = auto;
            _logger = dependencies.Logger;

            // Binds the automation to this activity instance before the expected flow is filled
            // in.
            _automation.SetupAutomation(this, true);
            // Each entry has the form "<state>.0". For example, String.Format("{0}.0", 3) gives
            // "3.0". The six entries cover states 1 to 6 in order, matching the interaction-0
            // VerifyFlow calls below.
            _automation.Flow.Add(String.Format("{0}.0", 1));
            _automation.Flow.Add(String.Format("{0}.0", 2));
            _automation.Flow.Add(String.Format("{0}.0", 3));
            _automation.Flow.Add(String.Format("{0}.0", 4));
            _automation.Flow.Add(String.Format("{0}.0", 5));
            _automation.Flow.Add(String.Format("{0}.0", 6));

            // Records the student's L1 language and the active test mode at the start of the run.
            _logger.Info(String.Format("             @@@@@@@@@@@@@@@  Language = ({0}), TestMode = ({1})  @@@@@@@@@@@@@@",
                                       Interface.Static.Student.L1, _automation.TestMode));
        }
        #region Script States
        [State(1)]
        public void State1()
        {
            // When the automation reports that the activity should end, LetsGo is called and
            // neither the step nor the scripted input runs.
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                // This outer try covers the test's own input code. Failures there are logged as
                // script errors rather than product failures.
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    // An exception from the activity step is logged as a product failure, but
                    // execution continues into the switch below.
                    try
                    {
                        FirstPanel();
                    }
                    catch (Exception e)
                    {
                        _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", 
                                        StateManager.State, StateManager.Interaction, e.Message));
                        _logger.Error(e.StackTrace);
                        _automation.Passed = false;
                        _automation.EndTest = true;
                    }

                    switch (_currentInteraction)
                    {
                        // Interaction 0 is where the state is entered. VerifyFlow gets the state
                        // and 0, pairing with the "n.0" entries added in the constructor. State 1
                        // also calls UtilBar.LegacyHide(true) here.
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            UtilBar.LegacyHide(true);
                            break;
                        // At interaction 7, ClickSprite targets test_arrow. Because a click is a
                        // press on one pass and a release on the next, this case must be reached
                        // twice to complete it.
                        case 7:
                            ClickSprite(test_arrow);
                            break;
                    }
                }
                catch (Exception e)
                {
                    // The format string places the automation state ({3}) before the message
                    // ({2}), although the arguments are passed in the opposite order.
                    _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", 
                        StateManager.State, StateManager.Interaction, e.Message, _automation.State));
                    _logger.Error(e.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
            }
        }
        [State(2)]
        public void State2()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        VocabPanels();
                    }
                    catch (Exception e)
                    {
                        _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", 
                                        StateManager.State, StateManager.Interaction, e.Message));
                        _logger.Error(e.StackTrace);
                        _automation.Passed = false;
                        _automation.EndTest = true;
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        // ClickSprite returns true only on the release pass, so the selection is
                        // logged once per click. The number shown is test_panelNum minus 1; for
                        // example, a test_panelNum of 3 logs "Selected Panel# (2)".
                        case 5:
                            if (ClickSprite(test_clickHighlightRectangle))
                                _logger.Info("             ##############  Selected Panel# (" + (test_panelNum - 1) + ")  ##################");
                            break;
                    }
                }
                catch (Exception e)
                {
                    _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", 
                        StateManager.State, StateManager.Interaction, e.Message, _automation.State));
                    _logger.Error(e.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
            }
        }
        [State(3)]
        public void State3()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        Surprise();
                    }
                    catch (Exception e)
                    {
                        _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", 
                                        StateManager.State, StateManager.Interaction, e.Message));
                        _logger.Error(e.StackTrace);
                        _automation.Passed = false;
                        _automation.EndTest = true;
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        // State 3 advances with the same two-pass arrow click, here at interaction
                        // 5.
                        case 5:
                            ClickSprite(test_arrow);
                            break;
                    }
                }
                catch (Exception e)
                {
                    _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", 
                        StateManager.State, StateManager.Interaction, e.Message, _automation.State));
                    _logger.Error(e.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
            }
        }
        [State(4)]
        public void State4()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        LastPanel();
                    }
                    catch (Exception e)
                    {
                        _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", 
                                        StateManager.State, StateManager.Interaction, e.Message));
                        _logger.Error(e.StackTrace);
                        _automation.Passed = false;
                        _automation.EndTest = true;
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                    }
                }
                catch (Exception e)
                {
                    _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", 
                        StateManager.State, StateManager.Interaction, e.Message, _automation.State));
                    _logger.Error(e.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
            }
        }
        [State(5)]
        public void State5()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        Review();
                    }
                    catch (Exception e)
                    {
                        _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", 
                                        StateManager.State, StateManager.Interaction, e.Message));
                        _logger.Error(e.StackTrace);
                        _automation.Passed = false;
                        _automation.EndTest = true;
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        // State 5 uses the arrow click at interaction 6.
                        case 6:
                            ClickSprite(test_arrow);
                            break;
                    }
                }
                catch (Exception e)
                {
                    _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", 
                        StateManager.State, StateManager.Interaction, e.Message, _automation.State));
                    _logger.Error(e.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
            }
        }
        [State(6)]
        public void State6()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        Goodbye();
                    }
                    catch (Exception e)
                    {
                        _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", 
                                        StateManager.State, StateManager.Interaction, e.Message));
                        _logger.Error(e.StackTrace);
                        _automation.Passed = false;
                        _automation.EndTest = true;
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        // Interaction 4 of the last state posts the final result on the first pass
                        // only. Any later pass with this interaction hands control back through
                        // AutomationLetsGo.
                        case 4:
                            if (!_posted)
                            {
                                // VerifyFlowAtEnd receives the running pass flag, and its return
                                // value is what PostFinalResult receives.
                                _passed = _automation.VerifyFlowAtEnd(_passed);
                                _logger.Info("Final result posted");
                                // The flag is set before posting, so a repeat visit takes the else
                                // branch even if PostFinalResult re-enters this state.
                                _posted = true;
                                _automation.PostFinalResult(_passed);
                            }
                            else
                                _automation.AutomationLetsGo(this);
                            break;
                    }
                }
                catch (Exception e)
                {
                    _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", 
                        StateManager.State, StateManager.Interaction, e.Message, _automation.State));
                    _logger.Error(e.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
            }
        }
        #endregion

        #region Private functions
        /// <summary>
        /// Performs a click in two calls. If mouse button 0 is already down, the call releases it
        /// and returns true. Otherwise it calls ClickOnSprite on the given sprite and returns
        /// false. Callers use the true result to act once per completed click.
        /// </summary>
        private bool ClickSprite(ISprite pic)
        {
            if (_automation.Controller.IsMouseButtonPressed(0))
            {
                _automation.Controller.ReleaseMouseButton(0, true);
                return true;
            }
            _automation.Controller.ClickOnSprite(pic, true);
            return false;
        }
        #endregion
    }
}
