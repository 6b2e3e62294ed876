/*
 * Drives the RockNTalk activity: each of the four State methods runs the activity's own handler,
 * checks the flow at interaction 0, and at one later interaction per state hands control to
 * ProcessPage. ProcessPage is a step machine kept in _automation.State, which carries over between
 * the four states: after one-second waits it clicks the intro still and then the phase still,
 * loops back to the phase-still step on each page, and on the final screen verifies the flow,
 * posts the result and ends. The flow keys added in the constructor match the state and
 * interaction pairs that reach VerifyFlow, such as "1.8" for InitialState's step 8.
 */
using System;
using SelvoVel.RockNTalk;
using Lanvania.Automation;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.Sprites;

namespace SelvoVel.Test_RockNTalk
{
    [AutomationActivityTest]
    public class Test_RockNTalk : RockNTalk.RockNTalk
    {
        private readonly IAutomation _automation;
        private readonly ILogger _logger;
        /// <summary>
        /// Clock for the one-second waits in ProcessPage, supplied through the constructor.
        /// </summary>
        private IDateTime _dateTime;
        /// <summary>
        /// Time of the last click in ProcessPage, which each wait step compares with _dateTime.Now.
        /// </summary>
        private DateTime _started = DateTime.Now;
        /// <summary>
        /// Reads and writes the automation's EndTest flag directly, so no separate copy is kept.
        /// </summary>
        private bool _letsGo 
        { 
            get { return _automation.EndTest; } 
            set { _automation.EndTest = value; }
        } 
        private int _currentInteraction = -1;
        private bool _passed = true;

        /// <summary>
        /// _automation.State is set to 0 so ProcessPage starts at its intro-still click; the flow
        /// list holds the interaction 0 entry and the ProcessPage entry for each of the four
        /// states.
        /// </summary>
        public Test_RockNTalk(ActivityDependencies dependencies, IAutomation auto,
                             IDateTime dateTime)
            : base(dependencies)
        {
            _automation = auto;
            _logger = dependencies.Logger;
            _automation.SetupAutomation(this, true);
            _automation.State = 0;
            _dateTime = dateTime;

            _automation.Flow.Add("1.0", false);
            _automation.Flow.Add("1.8", false);
            _automation.Flow.Add("2.0", false);
            _automation.Flow.Add("2.5", false);
            _automation.Flow.Add("3.0", false);
            _automation.Flow.Add("3.7", false);
            _automation.Flow.Add("4.0", false);
            _automation.Flow.Add("4.6", false);
        }

        /// <summary>
        /// Shape shared by all four states: stop via LetsGo once CheckToEndActivity reports the
        /// end, otherwise run the base handler in its own try so its failures are logged as
        /// activity errors, then act on the interaction read before that handler ran.
        /// </summary>
        [State(1)]
        public void InitialState()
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
                    base.InitialState();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e,
                                                StateManager.State,
                                                StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State,
                                              _currentInteraction);
                        break;
                    // ProcessPage runs on every pass while the interaction stays 8; the other
                    // states do the same at steps 5, 7 and 6.
                    case 8:
                        ProcessPage(StateManager.State, _currentInteraction);
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State,
                                               StateManager.Interaction);
            }
        }

        [State(2)]
        public void IntroState()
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
                    base.IntroState();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e,
                                                StateManager.State,
                                                StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State,
                                              _currentInteraction);
                        break;
                    case 5:
                        ProcessPage(StateManager.State, _currentInteraction);
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State,
                                               StateManager.Interaction);
            }
        }

        [State(3)]
        public void PhrasesState()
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
                    base.PhrasesState();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e,
                                                StateManager.State,
                                                StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State,
                                              _currentInteraction);
                        break;
                    case 7:
                        ProcessPage(StateManager.State, _currentInteraction);
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State,
                                               StateManager.Interaction);
            }
        }

        [State(4)]
        public void FinalState()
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
                    base.FinalState();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e,
                                                StateManager.State,
                                                StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State,
                                              _currentInteraction);
                        break;
                    case 6:
                        ProcessPage(StateManager.State, _currentInteraction);
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State,
                                               StateManager.Interaction);
            }
        }

        /// <summary>
        /// Advances at most one step per call, so it relies on being called again while the
        /// interaction stays put; it also calls VerifyFlow on every call, not only once.
        /// </summary>
        private void ProcessPage(int state, int interaction)
        {
            _automation.VerifyFlow(state, interaction);

            switch (_automation.State)
            {
                // Step -1 follows a click: it releases button 0, hands the step back through
                // PreviousState and then increments _automation.State.
                case -1:
                    _automation.Controller.ReleaseMouseButton(0, false);
                    _automation.PreviousState();
                    _automation.State++;
                    break;
                // Example: after a click at 0 ms, a call at 600 ms breaks out, and a call at 1000
                // ms or later clicks, sets the step to -1 and restarts the timer.
                case 0:
                    // Sometimes the Still doesn't get loaded, so initial clicking just 
                    // messes everything up, so check and wait.
                    if ((_dateTime.Now - _started).TotalMilliseconds < 1000) break;
                    {
                        _logger.Info(
                            String.Format("Clicking on: {0}", IntroVideoStill.MediaName));
                        _automation.Controller.ClickOnSprite(IntroVideoStill, true);
                        _automation.State = -1;
                        _started = _dateTime.Now;
                    }
                    break;
                case 1:
                    if ((_dateTime.Now - _started).TotalMilliseconds < 1000) break;
                    {
                        _logger.Info(
                            String.Format(
                                "Clicking on: {0}", PhaseVidStill.MediaName));
                        _automation.Controller.ClickOnSprite(PhaseVidStill, true);
                        _automation.State = -1;
                        _started = _dateTime.Now;
                    }
                    break;
                // After the wait, any page but the final screen (state 4) returns to step 1 to
                // click that page's phase still; the final screen jumps to 100.
                case 2:
                    if ((_dateTime.Now - _started).TotalMilliseconds < 1000) break;
                    {
                        if (state != 4) // Final Screen
                        {
                            _automation.State = 1;
                        }
                        else _automation.State = 100;
                    }
                    break;
                // Steps 100 to 102 run one per call, so verifying, posting and returning control
                // take three separate passes; step 102 repeats AutomationLetsGo on any later call.
                case 100:
                    _passed = _automation.VerifyFlowAtEnd(_passed);
                    _automation.State++;
                    break;
                case 101:
                    _logger.Info("PostFinalResult");
                    _automation.PostFinalResult(_passed);
                    _automation.State++;
                    break;
                case 102:
                    _automation.AutomationLetsGo(this);
                    break;
            }
        }
    }
}
