/*
 * Runs an automated test of the activity by subclassing it and wrapping its state-1 handler. Each
 * call records the current interaction and runs the base activity logic, where a product exception
 * marks the run failed. It then applies that interaction's checks: flow checks for interactions 0
 * to 3, a video play-time check at interaction 2 timed from a stamp taken at interaction 1, and a
 * one-time final post at interaction 4. Timing failures collect in _passed, which is folded into
 * the final result, and _posted makes sure that result is posted only once.
 */
using System;
using SelvoVel;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using ValneRex.Attributes;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.UI;
using ValneRex.Static;
using QuaviTix;

namespace SelvoVel.Test_SilabasMusicales
{
    [AutomationActivityTest]
    [AutomationMode(TestMode = TestModes.Fast, WhenCondition = true, NumberOfRuns = 1)]
    [AutomationMode(TestMode = TestModes.Complete, WhenCondition = false)]
    [AutomationMode(Language = Language.L2, TestMode = TestModes.Default, WhenCondition = true)]
    public class Test_SilabasMusicales : SilabasMusicales.SilabasMusicales
    {
        /// <summary>
        /// Allowed deviation in milliseconds on either side of the video duration in GUI mode; for
        /// example, a 60000 ms video passes for measured times from 45000 to 75000.
        /// </summary>
        const double BUFFER = 15000;
        private readonly IAutomation _automation;

        private readonly ILogger _logger;
        private DateTime _startTime;
        private readonly IDateTime _dateTime;
        private readonly IAutomationDetector _automationDetector;

        /// <summary>
        /// Stays -1 until the first state call copies StateManager.Interaction.
        /// </summary>
        private int _currentInteraction = -1;
        private bool _posted = false;
        /// <summary>
        /// Starts true and is only ever set to false, so any single timing failure fails the final
        /// result.
        /// </summary>
        private bool _passed = true;

        public Test_SilabasMusicales(ActivityDependencies dependencies, IAutomation auto, IDateTime dateTime, IAutomationDetector automationDetector)
            : base(dependencies)
        {
            _automation = auto;
            _logger = dependencies.Logger;

            _automation.SetupAutomation(this, true);
            
            _dateTime = dateTime;
            _startTime = _dateTime.Now;
            _automationDetector = automationDetector;

            // Seeds flow keys "1.0" through "1.3", all false, one for each interaction 0 to 3 that
            // VerifyFlow is called with below.
            for (var i = 0; i < 4; i++)
            {
                _automation.Flow.Add(string.Format("{0}.{1}", 1, i), false);
            }

            _logger.Info(string.Format("             @@@@@@@@@@@@@@@  Language = ({0}), TestMode = ({1})  @@@@@@@@@@@@@@", Student.L1, _automation.TestMode));
        }

        [State(1)]
        public void Activity_State()
        {
            // When the automation asks to end, the base activity logic and all checks are skipped.
            if (_automation.CheckToEndActivity())
            {
                LetsGo(); // finishes the activity and doesn't call any of the functions	
            }
            else
            {
                try
                {
                    // Read before base.Activity_State runs, so the switch checks the interaction
                    // being entered rather than whatever the base call leaves in StateManager.
                    _currentInteraction = StateManager.Interaction;

                    // This inner try lets the switch still run after a product exception; the run
                    // is flagged as failed and ended, but the checks are not skipped.
                    try
                    {
                        base.Activity_State();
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
                            if (UtilBar.IsShowing == true)
                            {
                                _logger.Info("**** DEBUG **** -- Disable the UtilBar!");
                                UtilBar.Disable();
                            }

                            break;  
                        case 1:
                            // Starts the timing window for the video; it is read again at
                            // interaction 2.
                            _startTime = _dateTime.Now;
                            _automation.VerifyFlow(StateManager.State, _currentInteraction); 
                            break;
                        case 2:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // Time since interaction 1, or since construction if interaction 1
                            // never set the stamp.
                            var actualVideoPlayingTime = ( _dateTime.Now - _startTime).TotalMilliseconds;
                            var expectVideoPlayingTime = test_video.Duration.TotalMilliseconds;

                            if (!_automationDetector.IsGUIMode)
                            {
                                // Without a GUI the video time is not measured; a fixed time of 100 is expected
                                double DM_Fixed_Time = 100;
                                // Uses exact equality, so any elapsed value other than 100 sets
                                // _passed to false.
                                if (actualVideoPlayingTime != DM_Fixed_Time)
                                { _logger.Error("**AUTOMATION TEST FAILED** - Video Play Time (" + actualVideoPlayingTime + ") was either too Short or too long then expected play time of (" + DM_Fixed_Time + ").");
                                _passed = false;
                                }
                            }
                            else
                            {
                                // For example, with a 30000 ms video, the window is 15000 to 45000
                                // ms and both bounds pass.
                                if (actualVideoPlayingTime < expectVideoPlayingTime - BUFFER || actualVideoPlayingTime > expectVideoPlayingTime + BUFFER)
                                { _logger.Error("**AUTOMATION TEST FAILED** - Video Play Time (" + actualVideoPlayingTime + ") was either too Short or too long then expected play time of (" + expectVideoPlayingTime + ").");
                                _passed = false;
                                }
                            }
                            break;
                        case 3:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 4:
                            // Interaction 4 can be entered more than once. The first pass folds
                            // _passed into the end-of-flow check and posts it, and later passes
                            // call AutomationLetsGo instead.
                            if (!_posted)
                            {
                                _passed = _automation.VerifyFlowAtEnd(_passed);
                                _logger.Info("Final result posted");
                                _posted = true;
                                _automation.PostFinalResult(_passed);
                                return;
                            }
                            else
                                _automation.AutomationLetsGo(this);

                            return;
                    }
                }
                catch (Exception e)
                {
                    // Placeholders go by argument position, so {2} is the exception message and
                    // {3} is the automation state.
                    _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                        StateManager.State, StateManager.Interaction, e.Message, _automation.State));
                    _logger.Error(e.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
            }
        }

        /// <summary>
        /// Releases mouse button 0 and returns true if it is held; otherwise it clicks the sprite
        /// at zero offsets and returns false.
        /// </summary>
        private bool ClickSprite(Interface.Sprites.ISprite pic)
        {
            if (_automation.Controller.IsMouseButtonPressed(0))
            {
                _automation.Controller.ReleaseMouseButton(0);
                return true;
            }
            _automation.Controller.ClickOnSprite(pic, true, 0, 0f, 0f, 10);
            return false;
        }
    }
}
