/*
 * Drives the recording-artist activity through its seven states under automation and turns what it
 * sees into one pass or fail result. Each State method ends the activity when automation asks.
 * Otherwise it runs the matching base step and then acts on the interaction that was current on
 * entry. Clicks go through ClickPic, which spreads a press and its release over two calls.
 * Playback length is timed by storing _startTime in one interaction and checking it in a later
 * one, and repeats are counted in the last state. _passed collects every failure until it is
 * posted once.
 */
using SelvoVel.BeARecordingArtist;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.Sprites;
using System;
using System.Collections.Generic;

namespace SelvoVel.Test_BeARecordingArtist
{
    [AutomationActivityTestAttribute]
    public class Test_BeARecordingArtist : BeARecordingArtist.BeARecordingArtist
    {
        #region Variables

        readonly IAutomation _automation;
        readonly ILogger _logger;
        DateTime _startTime;
        readonly IDateTime _dateTime;
        readonly IAutomationDetector _automationDetector;
        /// <summary>
        /// Reads and writes the automation's EndTest flag instead of keeping a value of its own.
        /// </summary>
        private bool _letsGo { get { return _automation.EndTest; } set { _automation.EndTest = value; } }
        private DateTime _started = DateTime.Now;
        /// <summary>
        /// Interaction read at the start of each State method; stays -1 until the first state runs.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// Starts true and is only ever set to false, by Test_VideoLength or Test_AmountOfRepeats,
        /// so any single failed check decides the posted result.
        /// </summary>
        private bool _passed = true;
        /// <summary>
        /// Guards PostFinalResult so the last state posts only once and hands control back on later
        /// calls.
        /// </summary>
        private bool _posted = false;
        /// <summary>
        /// Number of completed record-button clicks in the last state. It is passed to
        /// Test_AmountOfRepeats before being incremented.
        /// </summary>
        private int _repeatCount = 0;
        /// <summary>
        /// Minimum playback length, in milliseconds, that Test_VideoLength accepts.
        /// </summary>
        private int waitTime = 1000;

        #endregion

        public Test_BeARecordingArtist(ActivityDependencies dependencies, IAutomation auto, IDateTime dateTime, IAutomationDetector automationDetector)
            : base(dependencies)
        {
            this._dateTime = dateTime;
            this._automationDetector = automationDetector;
            // The start time comes from the injected clock, replacing the initializer's
            // DateTime.Now, so it matches the clock used by every timing check.
            this._started = _dateTime.Now;
            this._automation = auto;
            this._logger = dependencies.Logger;

            // automation takes this activity and uses reflection to find the StateMachine
            _automation.SetupAutomation(this, true);

            _dateTime = dateTime;
            //Can pass a boolean for Extra vs Core flow.
            _automation.Flow.Add(string.Format("{0}.{1}", 1, 0), false);
            // Keys have the form "state.interaction", so "2.0" stands for state 2 at interaction
            // 0. This is the same pair each state passes to VerifyFlow in its case 0.
            _automation.Flow.Add(string.Format("{0}.{1}", 2, 0), false);
            _automation.Flow.Add(string.Format("{0}.{1}", 3, 0), false);
            _automation.Flow.Add(string.Format("{0}.{1}", 4, 0), false);
            _automation.Flow.Add(string.Format("{0}.{1}", 5, 0), false);
            _automation.Flow.Add(string.Format("{0}.{1}", 6, 0), false);
            _automation.Flow.Add(string.Format("{0}.{1}", 7, 0), false);
        }

        #region StateMachine

        [State(1)] //This is IntroState, Interaction 0
        public void State1()
        {
            // Every state first asks the automation whether to stop; if so it calls LetsGo and
            // skips both the base step and the checks.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {

                    // Captured before the base step runs, so the switch below acts on the
                    // interaction current on entry even if the step moves it on.
                    _currentInteraction = StateManager.Interaction;
                    // An exception from the activity's own step is logged as an activity error and
                    // the checks still run. Errors in the checks themselves reach the outer catch
                    // and are logged as automation errors.
                    try { InitializeState(); }
                    catch (Exception exc)
                    {
                        _automation.LogActivityError(exc, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction) /* these are all for debugging/info only */
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 7:
                            // Through ClickPic, one call at interaction 7 presses the karaoke
                            // screen and a later call at the same interaction releases it.
                            ClickPic(Test_KaraokeScreen);
                            break;
                        default:
                            break;
                    }

                }
                catch (Exception exc)
                {
                    _automation.LogAutomationError(exc, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State(2)] //This is RecordSongState, Interaction 0
        public void State2()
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
                    try { PlaySong(); }
                    catch (Exception exc)
                    {
                        _automation.LogActivityError(exc, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction) /* these are all for debugging/info only */
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 2:
                            // Starts timing the song playback; Test_VideoLength at interaction 7
                            // measures from here.
                            _startTime = _dateTime.Now;
                            break;
                        case 7:
                            // In GUI mode, marks the run failed if less than waitTime has passed
                            // since interaction 2 stored _startTime.
                            Test_VideoLength();
                            break;
                        case 1:
                            break;
                        default:
                            break;
                    }

                }
                catch (Exception exc)
                {
                    _automation.LogAutomationError(exc, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State(3)] //This is SignVideoState, Interaction 3
        public void State3()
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
                    try { PrepareToRecord(); }
                    catch (Exception exc)
                    {
                        _automation.LogActivityError(exc, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction) /* these are all for debugging/info only */
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 3:
                            // Presses the record button; ClickPic releases the press on a later
                            // call.
                            ClickPic(Test_RecordButton);
                            break;
                        default:
                            break;
                    }

                }
                catch (Exception exc)
                {
                    _automation.LogAutomationError(exc, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State(4)] //This is RecordState, Interaction 1
        public void State4()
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
                    try { Record(); }
                    catch (Exception exc)
                    {
                        _automation.LogActivityError(exc, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction) /* these are all for debugging/info only */
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 1:
                            // Recording timing starts here and is checked at interaction 4 of this
                            // state.
                            _startTime = _dateTime.Now;
                            break;
                        case 4:
                            Test_VideoLength();
                            break;
                        default:
                            break;
                    }

                }
                catch (Exception exc)
                {
                    _automation.LogAutomationError(exc, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State(5)] //This is RecordEndedState, Interaction 2
        public void State5()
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
                    try { EndRecord(); }
                    catch (Exception exc)
                    {
                        _automation.LogActivityError(exc, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction) /* these are all for debugging/info only */
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 2:
                            // Presses the play button so the recorded clip plays in the next
                            // state.
                            ClickPic(Test_PlayButton);
                            break;
                        default:
                            break;
                    }

                }
                catch (Exception exc)
                {
                    _automation.LogAutomationError(exc, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State(6)] //This is PlayRecordingState, Interaction 3
        public void State6()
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
                    try { RecordingPlays(); }
                    catch (Exception exc)
                    {
                        _automation.LogActivityError(exc, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction) /* these are all for debugging/info only */
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 3:
                            // Playback timing of the recording starts at interaction 3 and is
                            // checked at interaction 4.
                            _startTime = _dateTime.Now;
                            break;
                        case 4:
                            Test_VideoLength();
                            break;
                        default:
                            break;
                    }

                }
                catch (Exception exc)
                {
                    _automation.LogAutomationError(exc, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State(7)] //This is the last state, Interaction 0
        public void State7()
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
                    try { Reward(); }
                    catch (Exception exc)
                    {
                        _automation.LogActivityError(exc, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction) /* these are all for debugging/info only */
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 3:
                            // At interaction 3, outside GUI mode, all ten reward sounds are
                            // initialised.
                            AccountForRewardAudioFilesThatAreNotAlwaysUsed();
                            break;
                        case 4:
                            // While the record button is clickable, the test keeps re-recording.
                            // Once it is not, the test posts the result and then leaves.
                            if (Test_RecordButton.IsClickable)
                            {
                                // ClickPic returns true only on the call that releases the press,
                                // so each press-and-release pair counts as one repeat.
                                if (ClickPic(Test_RecordButton))
                                {
                                    // The count is checked before it is incremented. Calls with 0
                                    // to 3 pass, and the fifth completed click checks 4 and marks
                                    // the run failed.
                                    Test_AmountOfRepeats(_repeatCount);
                                    _repeatCount++;
                                }
                            }
                            else
                            {
                                if (!_posted)
                                {
                                    // VerifyFlowAtEnd receives the result so far, and its return
                                    // value becomes the posted result.
                                    _passed = _automation.VerifyFlowAtEnd(_passed);
                                    _logger.Info("Final result posted. Results = " + _passed, false);
                                    _posted = true;
                                    _automation.PostFinalResult(_passed);
                                }
                                else
                                {
                                    // Calls after posting hand control back through
                                    // AutomationLetsGo instead of posting again.
                                    _automation.AutomationLetsGo(this);
                                }
                            }
                            break;
                        default:
                            break;
                    }

                }
                catch (Exception exc)
                {
                    _automation.LogAutomationError(exc, StateManager.State, StateManager.Interaction);
                }
            }
        }

        #endregion

        #region Functions

        #region Click Sprite Helpers

        /// <summary>
        /// Splits a click over two calls. With no click in progress, it starts one on the sprite
        /// and returns false. With one in progress, it releases the mouse and returns true. Callers
        /// that need a finished click act only on the true return.
        /// </summary>
        private bool ClickPic(ISprite IGraphic, bool centered = true)
        {
            if (!_automation.Controller.IsProcessingClick)
            {
                _automation.Controller.ClickOnSprite(IGraphic, centered);
                return false;
            }
            else
            {
                _automation.Controller.ReleaseMouseButton();
                return true;
            }
        }

        #endregion

        #region Test Methods

        /// <summary>
        /// Compares the time since _startTime with waitTime. For example, a start at 0 ms checked
        /// at 800 ms gives 800 &lt; 1000 and marks the run failed. Outside GUI mode nothing is
        /// checked.
        /// </summary>
        private void Test_VideoLength()
        {
            if (_automationDetector.IsGUIMode)
            {
                var result = _dateTime.Now - _startTime;
                if (result.TotalMilliseconds < waitTime) //IGraphic video recording is too short
                {
                    _passed = false;
                    _logger.Error("Video did not play properly. Should have lasted longer than 10 seconds minimum.");
                }
            }
        }

        /// <summary>
        /// Fails the run only when the count exceeds three; a count of exactly 3 still passes.
        /// </summary>
        private void Test_AmountOfRepeats(int repeats)
        {
            if (repeats > 3)
            {
                _passed = false;
                _logger.Error("Activity was allowed to re-record more than the allotted 3 times (" + repeats + " times)");
            }
        }

        //Not all Reward Audio Files are used each time, so it may throw a missing file error if not used more than once.
        private void AccountForRewardAudioFilesThatAreNotAlwaysUsed()
        {
            // Runs only outside GUI mode. Initialises each of reward1 through reward10 as a sound
            // effect with requirement Good.
            if (!_automationDetector.IsGUIMode)
            {
                var rewardList = new List<string>() { "reward1", "reward2", "reward3", "reward4", "reward5", "reward6", "reward7", "reward8", "reward9", "reward10" };
                for (var x = 0; x < rewardList.Count; x++)
                {
                    this.InitializeAudio(rewardList[x], AudioType.Sfx, AudioRequirement.Good, true);
                }
            }
        }

        #endregion

        #endregion
    }
}
