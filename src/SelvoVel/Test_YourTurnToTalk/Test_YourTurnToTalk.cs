/*
 * Drives the YourTurnToTalk activity through an automated run by overriding its state handlers.
 * Each scripted handler first checks whether the run should end, then runs the base handler, then
 * acts on the interaction number it was entered with, pressing and releasing sprites or nav
 * buttons through the automation controller. States 2 and 5 add no input of their own. The
 * constructor seeds one flow entry per state, and Outro posts the pass or fail result once, then
 * asks the automation to leave the activity.
 */
using System;
using Lanvania.Automation;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Framework;

namespace SelvoVel.Test_YourTurnToTalk
{
    [AutomationActivityTest]
    public class Test_YourTurnToTalk : YourTurnToTalk.YourTurnToTalk
    {
        private readonly IAutomation _automation;
        private readonly ILogger _logger;
        /// <summary>
        /// Interaction index captured at the start of each scripted handler; -1 until the first one
        /// runs.
        /// </summary>
        private int _currentInteraction = -1;

        //*********************************************************************

        //  CONSTRUCTORS

        //*********************************************************************

        private int _recordCount = 0;
        /// <summary>
        /// Overall result, starting true and replaced only by VerifyFlowAtEnd just before posting
        /// in Outro.
        /// </summary>
        private bool _passed = true;
        /// <summary>
        /// Set once the result is posted, so later Outro calls go to AutomationLetsGo instead of
        /// posting again.
        /// </summary>
        private bool posted = false;
        
        public Test_YourTurnToTalk(ActivityDependencies dependencies, IAutomation auto) : base(
            dependencies)
        {
            _automation = auto;

            _logger = dependencies.Logger;

            _automation.State = 0;
            _automation.SetupAutomation(this, true);
            // Seeds one false entry per state, keyed "1.0" through "6.0", the same shape as the
            // state number and interaction 0 that the scripted handlers pass to VerifyFlow.
            _automation.Flow.Add(String.Format("{0}.0", 1), false);
            _automation.Flow.Add(String.Format("{0}.0", 2), false);
            _automation.Flow.Add(String.Format("{0}.0", 3), false);
            _automation.Flow.Add(String.Format("{0}.0", 4), false);
            _automation.Flow.Add(String.Format("{0}.0", 5), false);
            _automation.Flow.Add(String.Format("{0}.0", 6), false);
        }

        //*********************************************************************

        //  Introduction

        //*********************************************************************

        [State(1)]
        public void Introduction()
        {
            // When the automation says the run should end, leave via LetsGo without running the
            // base handler or any scripted input; every scripted state starts with this check.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
                // Read before the base handler runs, so the switch acts on the interaction this
                // call began in even if the base handler moves StateManager.Interaction on.
                _currentInteraction = StateManager.Interaction;
                // The inner try keeps a failure in the activity's own code from skipping the
                // scripted input below; those failures are logged as activity errors, while the
                // outer catch logs failures of the automation steps.
                try
                {
                    base.Introduction();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }
                
                switch (_currentInteraction)
                {
                    //*********************************************************

                    //  Init Data

                    //*********************************************************

                    case 0:

                        // Interaction 0 reports arrival in this state to the flow check, e.g.
                        // state 1 with interaction 0, matching the "1.0" key.
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);

                        break;

                    //*********************************************************

                    //  Record

                    //*********************************************************

                    case 7:
                        // Interaction 7 presses the recorder sprite and interaction 8 releases it;
                        // _recordCount only feeds the log line.
                        _automation.Controller.ClickOnSprite(test_recorder);
                        _recordCount++;
                        _logger.Info("@@@@@ DEBUG @@@@@ - 1.5: Pressing the Recorder IGraphic (" + _recordCount +
                                        ") times.");
                        break;


                    case 8:
                        // Release only if a press is still held, so arriving here with no pending
                        // click does nothing.
                        if (_automation.Controller.IsProcessingClick)
                        {
                            _automation.Controller.ReleaseMouseButton(0);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
            }
        }

        //*********************************************************************

        //  Setup Recorder

        //*********************************************************************

        [State(2)]
        public void SetupRecorder()
        {
            // No scripted input: the base handler is passed as a delegate with the current state
            // and interaction.
            _automation.EmptyAutomationState(base.SetupRecorder, StateManager.State, StateManager.Interaction);
        }

        //*********************************************************************

        //  Wait for Record

        //*********************************************************************

        [State(3)]
        public void WaitForRecord()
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
                    base.WaitForRecord();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    //*********************************************************

                    //  Init Data

                    //*********************************************************

                    case 0:

                        _automation.VerifyFlow(StateManager.State, _currentInteraction);

                        break;


                    case 3:
                        // Successive calls in interaction 3 alternate between releasing a held
                        // press and pressing the record button, so one full click takes two calls.
                        if (_automation.Controller.IsProcessingClick)
                        {
                            _automation.Controller.ReleaseMouseButton(0);
                        }
                        else
                        {
                            _logger.Info("@@@@@ DEBUG @@@@@ - Pressing the Record Button");
                            _automation.Controller.ClickOnSprite(test_recordButton);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
            }
        }

        //*********************************************************************

        //  Record

        //*********************************************************************

        [State(4)]
        public void Record()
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
                    base.Record();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    //*********************************************************

                    //  Init Data

                    //*********************************************************

                    case 0:

                        _automation.VerifyFlow(StateManager.State, _currentInteraction);

                        break;


                    case 6:
                        // Same press-then-release alternation as WaitForRecord, aimed at the stop
                        // button.
                        if (_automation.Controller.IsProcessingClick)
                        {
                            _automation.Controller.ReleaseMouseButton(0);
                        }
                        else
                        {
                            _logger.Info("@@@@@ DEBUG @@@@@ - Clicking on Stop button.");
                            _automation.Controller.ClickOnSprite(test_stopButton);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
            }
        }

        //*********************************************************************

        //  Playback

        //*********************************************************************

        [State(5)]
        public void Playback()
        {
            // Like SetupRecorder, this state hands over its base handler without adding input.
            _automation.EmptyAutomationState(base.Playback, StateManager.State, StateManager.Interaction);
        }

        //*********************************************************************

        //  Outro

        //*********************************************************************

        [State(6)]
        public void Outro()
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
                    base.Outro();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    //*********************************************************

                    //  Init Data

                    //*********************************************************

                    case 0:

                        _automation.VerifyFlow(StateManager.State, _currentInteraction);

                        break;

                    //*********************************************************

                    //  Record Playback

                    //*********************************************************

                    case 5:
                        // Branches are tried in order, one action per call: release a held press;
                        // press the recorder again while it is enabled; once it is disabled, use
                        // MoveOn if that nav button is enabled, otherwise finish through LetsGo.
                        if (_automation.Controller.IsProcessingClick)
                        {
                            _automation.Controller.ReleaseMouseButton(0);
                        }
                        else if (test_recorder.IsEnabled)
                        {
                            _automation.Controller.ClickOnSprite(test_recorder);
                            _recordCount++;
                            _logger.Info("@@@@@ DEBUG @@@@@ - 6.4: Pressing the Recorder IGraphic again (" + _recordCount +
                                         ") times.");
                        }
                        else if (!test_recorder.IsEnabled && NavBar.IsButtonEnabled(NavBarButton.MoveOn))
                        {
                            _logger.Info("@@@@@ DEBUG @@@@@ - 6.4: OnMoveOnButton");
                            OnMoveOnButton();
                        }
                        else if (!test_recorder.IsEnabled && NavBar.IsButtonEnabled(NavBarButton.LetsGo))
                        {
                            // The first call with LetsGo enabled folds the flow check into _passed
                            // and posts the result; later calls, with posted now true, only ask
                            // the automation to leave.
                            if (!posted)
                            {
                                _passed = _automation.VerifyFlowAtEnd(_passed);
                                posted = true;
                                _logger.Info("Automation PostFinalResult - _passed = (" + _passed + ")");
                                _automation.PostFinalResult(_passed);
                            }
                            else
                            {
                                _automation.AutomationLetsGo(this);
                            }
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // Logged against the state and interaction current at logging time, which can
                // differ from _currentInteraction if the base handler advanced it.
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
            }
        }
    }
}
