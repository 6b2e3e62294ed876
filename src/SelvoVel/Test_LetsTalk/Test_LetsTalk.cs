/*
 * Drives the LetsTalk activity as an automated test. Each state method first runs the base
 * activity step, then acts on the interaction number it entered with. Construction registers the
 * expected flow 1.0 to 4.0 and zeroes the automation's State counter. ChooseWhatToDo uses that
 * counter as a sub-step counter to click the screen sprite, then the camera sprite, then post the
 * result and end. Watch and Practice time scene 1 and scene 2 against their video lengths through
 * the shared _startTime, and any failed check clears _passed, which is posted once. Base-step
 * exceptions and automation exceptions are caught and logged separately, so a failing base step
 * still lets the automation switch run.
 */
using System;
using SelvoVel.LetsTalk;
using ValneRex.Attributes;
using ValneRex.Sprites;
using Lanvania.Automation;
using ValneRex.Primitives;
using ValneRex.Framework;
using Lanvania.Automation.Interface;

namespace SelvoVel.Test_LetsTalk
{    
    /// <summary>
    /// The StateAttribute numbers 1 to 4 on the state methods match the "1.0" to "4.0" flow entries
    /// added in setFlow.
    /// </summary>
    public class Test_LetsTalk : LetsTalk.LetsTalk
    {

        #region fields
        /// <summary>
        /// Tolerance in milliseconds on either side of a scene's expected duration; with a 60000 ms
        /// video the accepted elapsed time is 42000 to 78000 ms.
        /// </summary>
        private const int TimeBuffer = 18000;
                

        /// <summary>
        /// Shared automation helper: holds the flow list, the click controller, the EndTest flag
        /// and the State sub-step counter used by ChooseWhatToDo.
        /// </summary>
        private readonly IAutomation _automation;

        /// <summary>
        /// Consulted only for IsGUIMode; the playtime checks run only when it reports GUI mode.
        /// </summary>
        private readonly IAutomationDetector _automationDetector;

        #endregion fields


        #region Properties

        /// <summary>
        /// Reads and writes the helper's EndTest flag directly, so this class keeps no separate
        /// copy of it.
        /// </summary>
        private bool _letsGo
        {
            get { return _automation.EndTest; }
            set
            {
                _automation.EndTest = value;
            }
        }

        #endregion Properties

        #region Constructor(s)

        /// <summary>
        /// Order matters here: _logger is set before setFlow logs through it, and _dateTime is set
        /// before _startTime is read from it.
        /// </summary>
        public Test_LetsTalk(ActivityDependencies dependencies, IAutomation auto, IDateTime datetime, IAutomationDetector automationDetector) : base(dependencies)
        {
            _automation = auto;
            _automationDetector = automationDetector;
            _logger = dependencies.Logger;
            _automation.SetupAutomation(this, true);
			// Starting at 0 makes ChooseWhatToDo begin its interaction 2 sequence with the screen
			// sprite.
			_automation.State = 0;
            _dateTime = datetime;
            // Initial timing origin; Watch and Practice reset it at their interaction 2, so this
            // value only matters if a check runs before that.
            _startTime = _dateTime.Now; 
            setFlow();
        }

        #endregion Constructor(s)

        #region State Methods

        //Intro State	
        [StateAttribute(1)]
        public void Introduction()
        {
            // State 1 has no switch of its own; the base Introduction step is handed to the helper
            // together with the current state and interaction.
            _automation.EmptyAutomationState(base.Introduction, StateManager.State, StateManager.Interaction);
        }

        //ChooseWhatToDo State	
        [StateAttribute(2)]
        public void ChooseWhatToDo()
        {
            // When the helper reports that the activity should end, the base step and the switch
            // are skipped and the activity leaves through LetsGo.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    // Captured before the base step runs, so the switch acts on the interaction
                    // this tick entered with, even if base.ChooseWhatToDo moves on.
                    _currentInteraction = StateManager.Interaction;
                    // The inner catch keeps a base-step failure from skipping the automation
                    // switch; it is logged as an activity error, while failures in the switch
                    // reach the outer catch as automation errors.
                    try
                    {
                        base.ChooseWhatToDo();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case 0:  //Do when entering interaction.0
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;

                        case 2:  //Now click at center of backdrop for Scene1 - Playback - Watch
                            // Sub-steps 0 and 1 each run one click-then-release cycle on the
                            // screen sprite. A tick with no click in progress clicks, and a later
                            // tick that sees the click in progress releases it and advances State,
                            // so State reaches 2 after two such cycles.
                            if ((_automation.State == 0) || (_automation.State == 1))
                            {
                                if (printDebug)
                                {
                                    _logger.Info($"    ++++++++     State: ({StateManager.State}.{StateManager.Interaction}), " +
                                                 $"automation.state: ({_automation.State})     ++++++++");
                                }
                                if (_automation.Controller.IsProcessingClick)
                                {
                                    _automation.Controller.ReleaseMouseButton(0, false);
                                    _automation.State += 1;  
                                    // Breaking right after the advance stops this tick from
                                    // falling into the next sub-step's block; that block runs on a
                                    // later tick.
                                    break;
                                }
                                else
                                {
                                    _automation.Controller.ClickOnSprite(Test_Screen);
                                }
                            }

                            //Now click on camera button 
                            if ((_automation.State == 2) || (_automation.State == 3))
                            {
                                if (printDebug)
                                {
                                    _logger.Info($"    ++++++++     State: ({StateManager.State}.{StateManager.Interaction}), " +
                                                 $"automation.state: ({_automation.State})     ++++++++");
                                }
                                // Clearing this makes Watch skip its scene 1 playtime check at
                                // interaction 4.
                                _validateScene1 = false;
                                
                                if (_automation.Controller.IsProcessingClick)
                                {
                                    _automation.Controller.ReleaseMouseButton(0, false);
                                    _automation.State += 1;
                                    break;
                                }
                                else
                                {
                                    _automation.Controller.ClickOnSprite(Test_Camera);
                                }

                            }

                            if (_automation.State == 4)
                            {
								_validateScene1 = false;

                                // posted makes the final result go out only once, even if this
                                // block is reached again.
                                if (!posted)
                                {
                                    // VerifyFlowAtEnd receives the running pass flag, so any
                                    // earlier failed playtime check is carried into the posted
                                    // result.
                                    _passed = _automation.VerifyFlowAtEnd(_passed);
                                    posted = true;

                                    if (printDebug)
                                        _logger.Info(
                                            $"<><><><><><><><><><> Final state, exiting program - State: ({StateManager.State}) Interaction: ({StateManager.Interaction})");

                                    _logger.Info($" [*][*][*][*][*][*]  Final Result = ({_passed}), Dataset = ({DataSet}), Test mode: ({_automation.TestMode.ToString()}) [*][*][*][*][*][*]");
                       
                                    _automation.PostFinalResult(_passed);
                                }

								// Advancing to 5 without a break lets the block below end the
								// activity on this same tick.
								_automation.State += 1;
							}

                            if (_automation.State == 5)
                            {
                                _automation.AutomationLetsGo(this);
                            }
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

        //Watch State 
        [StateAttribute(3)]
        public void Watch()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.Watch();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }
                    // Interactions 2, 3 and 4 are expected in that order: 2 starts the clock, 3
                    // reads the expected length, and 4 compares the two.
                    switch (_currentInteraction)
                    {
                        case 0:  //Do when entering interaction.0
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;

                        //1.1							
                        case 1:  //Do when interaction.1 complete to validate next interaction									
                            if (printDebug)
                            {
                                _logger.Info($"    ///\\\\/// Play scene 1 intro (no timer) ///\\\\///");
                            }
                            break;

                        //1.2
                        case 2:
                            if (printDebug)
                            {
                                _logger.Info($"    ///\\\\/// SET SCENE1 TIMER HERE ///\\\\///");
                            }
                            //set timer
                            _startTime = _dateTime.Now;
                            break;

                        //1.3
                        case 3:
                            //get scene1 length
                            _expectedScene1Duration = Test_Scene1.Duration.TotalMilliseconds;
                            break;

                        //1.4
                        case 4:
                            if (printDebug)
                            {
                                _logger.Info($"    ++++++++     State: ({StateManager.State}.{StateManager.Interaction})     ++++++++");
                            }
                            // Skipped once ChooseWhatToDo has clicked the camera, and whenever the
                            // detector does not report GUI mode.
                            if (_validateScene1 && _automationDetector.IsGUIMode)
                            {
                                validatePlaytimeScene1();
                            }
                            break;

                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

        //Practice State	
        [StateAttribute(4)]
        public void Practice()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.Practice();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }
                    // Mirrors Watch for scene 2 and shares the same _startTime, so interaction 2
                    // here overwrites the scene 1 timing origin.
                    switch (_currentInteraction)
                    {
                        case 0:  //Do when entering interaction.0
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;

                        //2.1							
                        case 1:  //Do when interaction.1 complete to validate next interaction
                            if (printDebug)
                            {
                                _logger.Info($"    ///\\\\/// Play scene 2 intro (no timer) ///\\\\///");
                            }
                            break;

                        //2.2
                        case 2:
                            if (printDebug)
                            {
                                _logger.Info($"    ///\\\\/// SET SCENE2 TIMER HERE ///\\\\///");
                            }
                            //set timer
                            _startTime = _dateTime.Now;

                            break;

                        //2.3
                        case 3:
                            //get scene2 length
                            _expectedScene2Duration = Test_Scene2.Duration.TotalMilliseconds;
                            break;

                        //2.4
                        case 4:
                            if (printDebug)
                            {
                                _logger.Info($"    ++++++++     State: ({StateManager.State}.{StateManager.Interaction})     ++++++++");
                            }

                            // Scene 2 playtime is measured from the _startTime reset at Practice
                            // interaction 2.
                            if (_validateScene2 && _automationDetector.IsGUIMode)
                            {
                                validatePlaytimeScene2();
                            }
                            break;

                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }


        #endregion State Methods

        #region Private Methods

        /// <summary>
        /// Fails the test when the time since _startTime falls outside the expected scene 1 length
        /// plus or minus TimeBuffer; it can only clear _passed, never set it back. Example: an
        /// expected 30000 ms gives a window of 12000 to 48000 ms, so an elapsed 50000 ms logs "too
        /// long".
        /// </summary>
        private void validatePlaytimeScene1()
        {
            if (printDebug)
            {
                _logger.Info("          ++++++++++ Verify Video Play Time scene 1 ++++++++++");
            }

            var minPlayTime = _expectedScene1Duration - TimeBuffer;
            var maxPlayTime = _expectedScene1Duration + TimeBuffer;
            // Elapsed time from the injected clock, in milliseconds like the expected duration, so
            // the two compare directly.
            var elapsedPlayTime = (_dateTime.Now - _startTime).TotalMilliseconds;

            if (printDebug)
            {
                _logger.Info($"    ++++++++     Duration of the Scene1 video in milisesonds ({_expectedScene1Duration})    ++++++++");
                _logger.Info($"    ++++++++     Min expected time: ({minPlayTime}).  Actual time: ({elapsedPlayTime}).  Max expected time: ({maxPlayTime})     ++++++++");
            }

            // Both comparisons are strict, so an elapsed time exactly equal to the minimum or
            // maximum passes.
            if (elapsedPlayTime < minPlayTime)
            {
                _passed = false;
                _logger.Error($"    @@@@@@ **AUTOMATION TEST FAILED**  - Video playback was too short (GUI mode) - VideoTime = ({elapsedPlayTime}), expected time = ({minPlayTime})  @@@@@@@@@@");
            }

            if (elapsedPlayTime > maxPlayTime)
            {
                _passed = false;
                _logger.Error($"    @@@@@@ **AUTOMATION TEST FAILED**  - Video playback was too long (GUI mode) - VideoTime = ({elapsedPlayTime}), expected time = ({maxPlayTime})  @@@@@@@@@@");
            }
        }


        /// <summary>
        /// Same window check as validatePlaytimeScene1, using the scene 2 length read at Practice
        /// interaction 3.
        /// </summary>
        private void validatePlaytimeScene2()
        {
            if (printDebug)
            {
                _logger.Info("          ++++++++++ Verify Video Play Time scene2 ++++++++++");
            }

            var minPlayTime = _expectedScene2Duration - TimeBuffer;
            var maxPlayTime = _expectedScene2Duration + TimeBuffer;
            var elapsedPlayTime = (_dateTime.Now - _startTime).TotalMilliseconds;

            if (printDebug)
            {
                _logger.Info($"    ++++++++     Duration of the Scene2 video in milisesonds ({_expectedScene2Duration})    ++++++++");
                _logger.Info($"    ++++++++     Min expected time: ({minPlayTime}).  Actual time: ({elapsedPlayTime}).  Max expected time: ({maxPlayTime})     ++++++++");
            }

            if (elapsedPlayTime < minPlayTime)
            {
                _passed = false;
                _logger.Error($"    @@@@@@ **AUTOMATION TEST FAILED**  - Video playback was too short (GUI mode) - VideoTime = ({elapsedPlayTime}), expected time = ({minPlayTime})  @@@@@@@@@@");
            }

            if (elapsedPlayTime > maxPlayTime)
            {
                _passed = false;
                _logger.Error($"    @@@@@@ **AUTOMATION TEST FAILED**  - Video playback was too long (GUI mode) - VideoTime = ({elapsedPlayTime}), expected time = ({maxPlayTime})  @@@@@@@@@@");
            }
        }


        /// <summary>
		/// SetFlow -> 
		/// </summary>
		private void setFlow()
        {
            _logger.Info(">>>>>>>>>>>>>>>>>>>>>>>> Set Flow <<<<<<<<<<<<<<<<<<<<<<<<<<");
            // One expected entry point per state method, added in the order 1.0 to 4.0; the
            // interpolation yields strings such as "3.0".
            _automation.Flow.Add($"{1}.{0}");
            _automation.Flow.Add($"{2}.{0}");
            _automation.Flow.Add($"{3}.{0}");
            _automation.Flow.Add($"{4}.{0}");
        }

        #endregion Private Methods


		#region Fields

        private readonly ILogger _logger;

        /// <summary>
        /// Every timing read in this class goes through this injected clock rather than
        /// DateTime.Now.
        /// </summary>
        private IDateTime _dateTime;

        /// <summary>
        /// Timing origin shared by both scenes.
        /// </summary>
        private DateTime _startTime;


        /// <summary>
        /// These stay 0 until the matching interaction 3 reads the scene video length; a check run
        /// before that would use a window of -18000 to 18000 ms.
        /// </summary>
        private double _expectedScene1Duration = 0;
        private double _expectedScene2Duration = 0;
	
        /// <summary>
        /// Stays -1 until the first state method with a switch runs.
        /// </summary>
        private int _currentInteraction = -1;

		/// <summary>
		/// Starts true and is only set false by failed checks, except that VerifyFlowAtEnd's return
		/// value replaces it before posting.
		/// </summary>
		private bool _passed = true;

        private bool posted = false;

        /// <summary>
        /// Per-scene switches for the playtime checks; ChooseWhatToDo clears the scene 1 switch.
        /// </summary>
        private bool _validateScene1 = true;
        private bool _validateScene2 = true;
        /// <summary>
        /// Gates all of the verbose progress logging; failures are logged regardless of it.
        /// </summary>
        private bool printDebug = false;

        #endregion Fields

    }
}
