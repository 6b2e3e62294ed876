/*
 * Drives the JazzChants activity as an automated test. Each state method with a State attribute
 * first lets the base activity run, then acts on the interaction number it read before that call.
 * Setup clicks the play button. PlayChant counts how often the chant reaches interaction 3 and,
 * from the third time on, checks how long it played. AgainOrLetsGo either clicks play again for
 * four data sets or posts the result once and then leaves. _passed, _posted, _startTime and
 * _numberOfTimesWatched carry state between these calls; a failed check only clears _passed, which
 * is folded into the final flow check and posted.
 */
using System;
using SelvoVel.JazzChants;
using ValneRex.Attributes;
using ValneRex.Primitives;
using Lanvania.Automation.Interface;
using Lanvania.Automation;

namespace SelvoVel.Test_JazzChants
{
    [AutomationActivityTest]
    public partial class Test_JazzChants : JazzChants.JazzChants
    {
        /// <summary>
        /// The interactions of JazzChants' states that this test acts on: each state's first, the
        /// setup's wait for the play button, the chant's end and the replay-or-go wait.
        /// </summary>
        private static class Interaction
        {
            public const int Init = 0;
            public const int Click_Think_Button = 8;
            /// <summary>
            /// Enable_Listen_Again_Button and Show_Play_Again_Or_LetsGo_Buttons are both 3; they
            /// never clash because only PlayChant tests the first and only AgainOrLetsGo tests the
            /// second.
            /// </summary>
            public const int Enable_Listen_Again_Button = 3;
            public const int Show_Play_Again_Or_LetsGo_Buttons = 3;
        }

        /// <summary>
        /// JazzChants' state numbers, by the names this test gives them.
        /// </summary>
        private static class State
        {
            public const int Setup = 1;
            public const int Play_Chant = 2;
            public const int Again_Or_LetsGo = 3;
            public const int Standalone = 10;
        }

        /// <summary>
        /// Tolerance in milliseconds on either side of the chant's duration in
        /// VideoPlayTimeVerification; with a 60000 ms chant the accepted run is 48000 to 72000 ms.
        /// </summary>
        private const int TimeBuffer = 12000;
        private readonly IAutomation _automation;
        private readonly ValneRex.Framework.ILogger _logger;
        private IDateTime _dateTime;
        private readonly IAutomationDetector _automationDetector;
        private DateTime _startTime;
        /// <summary>
        /// Has no storage of its own: it reads and writes EndTest on the shared automation object.
        /// </summary>
        private bool _letsGo
        {
            get { return _automation.EndTest; }
            set { _automation.EndTest = value; }
        }
        /// <summary>
        /// Makes the final result go out once; later passes through an end branch call
        /// AutomationLetsGo instead.
        /// </summary>
        private bool _posted = false;
        private bool _passed = true;
        /// <summary>
        /// -1 matches no interaction case, so nothing acts before a state call stores
        /// StateManager.Interaction.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// Incremented each time PlayChant handles interaction 3; PlayChant reads it to delay the
        /// timing check, and AgainOrLetsGo reads it to fail runs that went through more than three
        /// times.
        /// </summary>
        private int _numberOfTimesWatched = 0;

        /// <summary>
        /// The automation object is bound to this activity and its State reset to 0. _startTime is
        /// taken here, so the first timing window runs from construction until a play-again click
        /// resets it.
        /// </summary>
        public Test_JazzChants(ActivityDependencies dependencies, IAutomation auto, IDateTime datetime, IAutomationDetector automationDetector) : base(dependencies)
        {
            _automation = auto;
            _logger = dependencies.Logger;
            _automation.SetupAutomation(this, true);
            _automation.State = 0;
            _dateTime = datetime;
            _startTime = _dateTime.Now;
            _automationDetector = automationDetector;

            // Each flow key joins a state number and interaction 0 as "state.0", for example "1.0"
            // for Setup, matching what each state method passes to VerifyFlow at its first
            // interaction; all three start as false.
            _automation.Flow.Add(string.Format("{0}.0", State.Setup), false);
            _automation.Flow.Add(string.Format("{0}.0", State.Play_Chant), false);
            _automation.Flow.Add(string.Format("{0}.0", State.Again_Or_LetsGo), false);
        }

        [State((int)State.Setup)]
        public void Setup()
        {
            // When the automation asks to end the activity, LetsGo runs instead, so neither the
            // base state nor the test step runs on that call.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    // The interaction is read before base.Setup runs, so the switch acts on the
                    // step this call began in even if the base code moves StateManager on.
                    _currentInteraction = StateManager.Interaction;
                    // Errors thrown by the activity are logged as activity errors and do not stop
                    // the test step below; errors from the test step reach the outer catch and are
                    // logged as automation errors.
                    try
                    {
                        base.Setup();
                    }
                    catch (Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }

                    switch (_currentInteraction)
                    {
                        case (int)Interaction.Init:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case (int)Interaction.Click_Think_Button:
                            ClickOnTheButton(test_play);
                            break;
                    }
                }
                catch (Exception e) { _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction); }
            }
        }

        [State((int)State.Play_Chant)]
        public void PlayChant()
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
                        base.PlayChant();
                    }
                    catch (Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }

                    switch (_currentInteraction)
                    {
                        case (int)Interaction.Init:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case (int)Interaction.Enable_Listen_Again_Button:
                        {
                            // Counter values 0 and 1 only count; from 2 on, each pass is timed
                            // against _startTime. Trace: first pass 0 → 1, second 1 → 2, third
                            // sees 2 and verifies.
                            if(_numberOfTimesWatched >= 2)
                            {
                                _logger.Info("=============================== Call VideoPlayTimerVerification", false);
                                VideoPlayTimeVerification();
                            }
                            _numberOfTimesWatched++;
                            break;
                        }
                    }
                }
                catch (Exception e) { _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction); }
            }
        }

        [State((int)State.Again_Or_LetsGo)]
        public void AgainOrLetsGo()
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
                        base.AgainOrLetsGo();
                    }
                    catch (Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }

                    switch (_currentInteraction)
                    {
                        case (int)Interaction.Init:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case (int)Interaction.Show_Play_Again_Or_LetsGo_Buttons:
                        {
                            // Fails the run if PlayChant handled interaction 3 more than three
                            // times.
                            CheckTimesThrough(_numberOfTimesWatched);

                            // With the play button disabled the run ends: the first call verifies
                            // and posts the result, later calls leave through AutomationLetsGo.
                            if (!test_play.IsEnabled)
                            {
                                if (!_posted)
                                {
                                    _passed = _automation.VerifyFlowAtEnd(_passed);
                                    _logger.Info("*** === DEBUG === *** - Final result posted" + _passed, false);
                                    _posted = true;
                                    _automation.PostFinalResult(_passed);
                                }
                                else
                                    _automation.AutomationLetsGo(this);
                            }
                            else 
                            {
                                // Only data sets 3, 6, 10 and 12 replay the chant; any other data
                                // set ends the run here even with play enabled. The start time is
                                // reset just before the click, so the next timing window measures
                                // the replay.
                                if (DataSet == 3 || DataSet == 6 || DataSet == 10 || DataSet == 12)
                                {
                                    _startTime = _dateTime.Now;
                                    _logger.Info("%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%% state 3.3 Call to click on Play again ", false);
                                    ClickOnTheButton(test_play);
                                }
                                else
                                {
                                    if (!_posted)
                                    {
                                        _passed = _automation.VerifyFlowAtEnd(_passed);
                                        _logger.Info("*** === DEBUG === *** - Final result posted" + _passed, false);
                                        _posted = true;
                                        _automation.PostFinalResult(_passed);
                                    }
                                    else
                                        _automation.AutomationLetsGo(this);
                                }
                            }
                            break;
                        }
                    }
                }
                catch (Exception e) { _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction); }
            }
        }

        [State((int)State.Standalone)]
        public void StandAlone()
        {
            // The base StandAlone state is handed to EmptyAutomationState with the current state
            // and interaction; this test adds no step of its own there.
            _automation.EmptyAutomationState(base.StandAlone, StateManager.State, StateManager.Interaction);        
        }

        #region Automation

        /// <summary>
        /// If mouse button 0 is still held, this call only releases it and clicks nothing, so a
        /// click after a held button takes a second call.
        /// </summary>
        private void ClickOnTheButton(ValneRex.Sprites.ISprite whatToclick)
        {
            if (_automation.Controller.IsMouseButtonPressed(0))
            {
                _automation.Controller.ReleaseMouseButton(0);
            }
            else
                _automation.Controller.ClickOnSprite(whatToclick);
        }
        private void CheckTimesThrough(int timesThrough)
        {
            // A count of 4 or more fails, and exactly 3 still passes. Only _passed is cleared, so
            // the run goes on and the failure shows in the posted result.
            if (timesThrough > 3)
            {
                // if get here is Error
                _passed = false;
                _logger.Error("%%%%ERROR%%%% Activity was allowed to repeat more than three times %%%%ERROR%%%%");
            }
        }

        #region Video Time Verification
        private void VideoPlayTimeVerification()
        {
            _logger.Info("                              @@@@@@@@@@@ Verify Video Play Time @@@@@@@@@@@@", false);
            // For a 60000 ms chant the window is 48000 to 72000 ms; a chant shorter than
            // TimeBuffer gives a negative minimum, so the too-short check can never fire.
            double minTime = test_chant.Duration.TotalMilliseconds - TimeBuffer;
            double maxTime = test_chant.Duration.TotalMilliseconds + TimeBuffer;
            // Elapsed time since _startTime, which the constructor or the last play-again click
            // set.
            double actualTime = (_dateTime.Now - _startTime).TotalMilliseconds;
            _logger.Info("@@@@@@@@@@@ - Min Expected Time = " + minTime + " < Actual = " + actualTime + " < Max Expected Time = " + maxTime + " @@@@@@@@@@@@", false);

            //only check GUI as the TestFrameWork assumes playback is instanteous
            if (actualTime < minTime && _automationDetector.IsGUIMode)
            {
                _passed = false;
                _logger.Error("**AUTOMATION TEST FAILED** - Video playback was too short (tested in gui mode only) - VideoTime = (" + actualTime + "), expectedTime = (" + minTime + ")");
            }

            if (actualTime > maxTime && _automationDetector.IsGUIMode)
            {
                _passed = false;
                _logger.Error("**AUTOMATION TEST FAILED** - Video playback was too long (tested in gui mode only) - VideoTime = (" + actualTime + "), expectedTime = (" + maxTime + ")");
            }
        }
        #endregion
        #endregion
    }
}
