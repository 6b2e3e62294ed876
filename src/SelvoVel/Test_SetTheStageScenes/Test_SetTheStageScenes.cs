/*
 * Runs the set-the-stage scenes activity under automation and checks how long it plays. State1
 * runs the base state and then acts on the interaction number. At 0 it verifies the flow and
 * disables the utility bar, and at 1 it restarts the clock if a stage is set. At 2 it compares the
 * elapsed time with an allowed window and posts a single pass or fail result.
 */
using System;
using SelvoVel.SetTheStageScenes;
using Lanvania.Automation;
using ValneRex.Attributes;
using Lanvania.Automation.Interface;
using ValneRex.Primitives;
using ValneRex.Framework;

namespace SelvoVel.Test_SetTheStageScenes
{
    [AutomationActivityTest()]
    public class Test_SetTheStageScenes : SetTheStageScenes.SetTheStageScenes
    {
        private readonly IDateTime _dateTime;
        private readonly IAutomationDetector _automationDetector;
        private readonly IAutomation _automation;
        private readonly ILogger _logger;
        private int _currentInteraction = -1;

        private int _minTime = 1000;    // min 1 second (in milliseconds) 
        private int _maxTime = 30000;   // max 30 seconds (in milliseconds)
        private double timerAdjustment = 1.0; //allows us to shorten things in headless mode -- Will be 10% of original timing.

        /// <summary>
        /// Reset at interaction 1 when a stage is set; interaction 2 measures the play time from
        /// it.
        /// </summary>
        private DateTime _started = DateTime.Now;

        private bool _passed = true;
        private bool _posted = false;


        /// <summary>
        /// Sets up automation on this activity, then SetFlow adds the single expected flow entry.
        /// </summary>
        public Test_SetTheStageScenes(ActivityDependencies dependencies,
            IAutomation auto, IDateTime dateTime, IAutomationDetector automationDetector) : base(dependencies)
        {
            _automation = auto;
            _logger = dependencies.Logger;
            _dateTime = dateTime;
            _automationDetector = automationDetector;
            _started = _dateTime.Now;
            _automation.SetupAutomation(this, true);
            SetFlow();
        }

        [State(1)]
        public void State1()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    try { base.State1(); }
                    catch (Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            if (UtilBar.IsShowing == true) 
                            {
                                _logger.Info("**** DEBUG **** -- Disable the UtilBar!");
                                UtilBar.Disable();
                            } 
                            break;
                        case 1:
                            // If no stage is set, the clock keeps its constructor time, so the
                            // measured time also includes what came before.
                            if (test_stageToPlay != null) 
                                _started = _dateTime.Now;
                            break;
                        case 2:
                            double time_taken = (_dateTime.Now - _started).TotalMilliseconds;
                            _logger.Info("           #################  Activity Played Time = (" + time_taken + ")  ###############");

                            // Outside GUI mode the allowed window becomes 100 to 3000 ms; in GUI
                            // mode it stays 1000 to 30000 ms.
                            if (!_automationDetector.IsGUIMode)
                            {
                                timerAdjustment = 0.1;
                            }

                            // For example, 2500 ms passes in headless mode, while 500 ms fails in
                            // GUI mode.
                            if (time_taken < _minTime*timerAdjustment || time_taken > _maxTime*timerAdjustment)
                            {
                                _logger.Error("**AUTOMATION TEST FAILED** - Activity Played Time - (" + time_taken +
                                              "), was either shorter than (" + _minTime*timerAdjustment + "), or longer than (" +
                                              _maxTime * timerAdjustment + ").");
                                _passed = false;
                            }

                            // _posted lets the verify, post and hand-off steps happen only on the
                            // first call at interaction 2.
                            if (!_posted)
                            {
                                _passed = _automation.VerifyFlowAtEnd(_passed);
                                _posted = true;

                                _logger.Info("Final result: " + _passed + " Dataset: " + DataSet);
                                _automation.PostFinalResult(_passed);
                                _automation.AutomationLetsGo(this);
                            }
                            break;
                    }
                }
                catch (Exception e) { _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction); }
            }
        }

        /// <summary>
        /// Adds only the key "1.0", starting false, because this activity has one state; VerifyFlow
        /// reports it at interaction 0.
        /// </summary>
        private void SetFlow()
        {
            _automation.Flow.Add(string.Format("{0}.0", 1), false);
        }
    }
}
