/*
 * Runs the base video activity under automation by wrapping its single state handler. The
 * constructor registers the seven expected Task interactions in the automation flow. The handler
 * calls the base handler and then checks the interaction it reached: it hides the utility bar
 * while waiting for the video, times playback between the start and playing interactions, and at
 * Done either requests one replay for data set 1 or posts the final result. The Victory and Done
 * interactions share replayVideoDone and videoReallyPlayedAgain to confirm the replay. Failed
 * checks clear _passed, while product or script exceptions mark the automation failed and ended.
 */
using System;
using SelvoVel.SilabasYAplausos;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Primitives;
using ValneRex.Sprites;
using ValneRex.Static;
using UnityEngine;
using SystemPoint = System.Drawing.Point;

namespace SelvoVel.Test_SilabasYAplausos
{
    [AutomationMode(TestModes.DataCollection, Language.SPA)]
    [AutomationMode(TestModes.GUIScoring, 1)]
    [AutomationActivityTest]
    public class Test_SilabasYAplausos
        :
        SilabasYAplausos.SilabasYAplausos
    {
        /// <summary>
        /// The tolerance in milliseconds on either side of the video duration when playback is
        /// timed in GUI mode; for example, a 30000 ms video passes with 20000 to 40000 ms elapsed.
        /// </summary>
        private const double Buffer = 10000.0;
        private readonly IAutomation _automation;
        private readonly ValneRex.Framework.ILogger _logger;
        private DateTime _startTime;
        private readonly IDateTime _dateTime;
        /// <summary>
        /// The video duration in milliseconds, taken at the start interaction.
        /// </summary>
        private double _expectedVideoTime;
        private int _currentInteraction = -1;
        private int Interaction10_Count = 0;
        private bool _posted = false;
        private bool _passed = true;
        private readonly IAutomationDetector _automationDetector;
        /// <summary>
        /// Set at the first Done in data set 1, when the replay is requested.
        /// </summary>
        private bool replayVideoDone = false;
        /// <summary>
        /// Set by a Victory interaction seen after the replay request, and checked at the final
        /// Done in data set 1.
        /// </summary>
        private bool videoReallyPlayedAgain = false;

        // The activity's one state, and the interactions of it that the checks below act on: its
        // start, the buttons disabled, the video made (Play), played, ended, the instructions and
        // the wait for the child.
        private enum States
        {
            /// <summary>
            /// The single state takes the base activity's ActivityState value.
            /// </summary>
            Task = ActivityState
        }

        private enum TaskState
        {
            WaitForVideo = 0,
            ReplayVideoReady = 1,
            Victory = 10,
            VerifyVideo1_Start = 11,
            VerifyVideo2_Playing = 12,
            VerifyVideo3_End = 13,
            Done = 14
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="Test_SilabasYAplausos" /> class.
        /// </summary>
        public Test_SilabasYAplausos(ActivityDependencies dependencies, IAutomation auto, IDateTime dateTime,
                                     IAutomationDetector automationDetector)
            : base(dependencies)
        {
            _automation = auto;
            _logger = dependencies.Logger;
            _automation.SetupAutomation(this, true);
            _dateTime = dateTime;
            _startTime = _dateTime.Now;
            _automationDetector = automationDetector;
            _automation.Flow.Add(string.Format("{0}.{1}", (int)States.Task, (int)TaskState.WaitForVideo), false);
            _automation.Flow.Add(string.Format("{0}.{1}", (int)States.Task, (int)TaskState.ReplayVideoReady), false);
            _automation.Flow.Add(string.Format("{0}.{1}", (int)States.Task, (int)TaskState.Victory), false);
            _automation.Flow.Add(string.Format("{0}.{1}", (int)States.Task, (int)TaskState.VerifyVideo1_Start), false);
            _automation.Flow.Add(string.Format("{0}.{1}", (int)States.Task, (int)TaskState.VerifyVideo2_Playing), false);
            _automation.Flow.Add(string.Format("{0}.{1}", (int)States.Task, (int)TaskState.VerifyVideo3_End), false);
            _automation.Flow.Add(string.Format("{0}.{1}", (int)States.Task, (int)TaskState.Done), false);

                _logger.Info(string.Format("             @@@@@@@@@@@@@@@  Language = ({0}), TestMode = ({1})  @@@@@@@@@@@@@@", Student.L1, _automation.TestMode), false);
        }

        #region States

        /// <summary>
        /// Play video state.
        /// </summary>
        [State((int)States.Task)]
        public void State_PlayVideo()
        {
            // When the automation asks to end the activity, LetsGo replaces the whole handler,
            // including the base call.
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
                        base.State_PlayVideo();
                
                    }
                    catch (Exception oE)
                    {
                        // A product exception marks the automation failed and ended rather than
                        // posting a result, and the switch below still runs for the captured
                        // interaction.
                        _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",  StateManager.State, StateManager.Interaction ,oE.Message));
                        _logger.Error(oE.StackTrace);
                        _automation.Passed = false;
                        _automation.EndTest = true;
                    }

                    switch (_currentInteraction)
                    {
                        case (int)TaskState.WaitForVideo:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);

                            if (UtilBar.IsShowing == true)
                            {
                                _logger.Info("**** DEBUG **** -- Disable the UtilBar!", false);
                                UtilBar.Disable();
                            }
                            break;

                        case (int)TaskState.ReplayVideoReady:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;

                        case (int)TaskState.Victory:
                            // A Victory after the replay request shows that the video played a
                            // second time.
                            if (replayVideoDone)
                                videoReallyPlayedAgain = true;
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            Interaction10_Count++;
                            break;

                        case (int)TaskState.VerifyVideo1_Start:
                            // The start time and the expected duration are captured together, so
                            // the Playing check measures elapsed time from this interaction.
                            _startTime = _dateTime.Now;
                            _expectedVideoTime = test_video.Duration.TotalMilliseconds;
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;

                        case (int)TaskState.VerifyVideo2_Playing:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            double actualVideoTime = (_dateTime.Now - _startTime).TotalMilliseconds;

                            // Outside GUI mode, the elapsed time must equal exactly 100 ms and any
                            // other value fails; in GUI mode, it must lie within Buffer of the
                            // video duration.
                            if (!_automationDetector.IsGUIMode)
                            {
                                double expectedVideoTime = 100;
                                if (actualVideoTime != expectedVideoTime)
                                {
                                    _logger.Error("**AUTOMATION TEST FAILED** - Video Play Time (" + actualVideoTime + ") was either too Short or too long then expected play time of (" +
                                        expectedVideoTime + ").");
                                    _passed = false;
                                }
                            }
                            else
                            {
                                if (actualVideoTime < _expectedVideoTime - Buffer ||
                                    actualVideoTime > _expectedVideoTime + Buffer)
                                {
                                    _logger.Error("**AUTOMATION TEST FAILED** - Video Play Time (" + actualVideoTime + ") was either too Short or too long then expected play time of (" +
                                        _expectedVideoTime + ").");
                                    _passed = false;
                                }
                                else
                                {
                                    _logger.Info("**AUTOMATION TEST Passed** - Actual Play Time (" + actualVideoTime + ") - Expected Play Time (" +
                                        _expectedVideoTime + ")", false);
                                }
                            }
                            break;

                        case (int)TaskState.VerifyVideo3_End:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        
                        case (int)TaskState.Done:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // In data set 1 the first Done does not finish the test: it requests a
                            // replay through OnPlayAgainButton when the nav bar is showing. The
                            // flag is set either way, so the next Done takes the finishing branch.
                            // Other data sets finish on the first Done.
                            if ( DataSet == 1 && !replayVideoDone)
                            {
                                replayVideoDone = true;

                                if (NavBar.IsShowing == true)
                                    OnPlayAgainButton();
                            }
                            else
                            {
                                if (DataSet == 1 && replayVideoDone)
                                {
                                    // A replay was requested, but no Victory followed it.
                                    if (!videoReallyPlayedAgain)
                                    {
                                        _logger.Error("**AUTOMATION TEST FAILED** - RePlaying Video did not happen for some reason for Dataset 1.");
                                        _passed = false;
                                    }
                                }

                                // Posts the result on the first finishing Done only; later calls
                                // hand control to AutomationLetsGo.
                                if (!_posted)
                                {
                                    _passed = _automation.VerifyFlowAtEnd(_passed);
                                    _logger.Info("Final result posted", false);
                                    _posted = true;
                                    _automation.PostFinalResult(_passed);
                                }
                                else
                                    _automation.AutomationLetsGo(this);
                            }
                            break;
                    }
                }
                catch (Exception oE)
                {
                    _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, oE.Message, _automation.State));
                    _logger.Error(oE.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
            }
        }
        #endregion


        /// <summary>
        /// A two-call click: when button 0 is already down, it is released and true is returned;
        /// otherwise the sprite is pressed and false is returned, so a caller polls until it gets
        /// true.
        /// </summary>
        private bool ClickSprite(ISprite pic)
        {
            //  Has mouse pad been pressed, has big spirit been clicked.
            //  If mouse is pressed, release the mouse pad, continue on.
            if (_automation.Controller.IsMouseButtonPressed(0))
            {
                _automation.Controller.ReleaseMouseButton(0);
                return true;
            }

            //  Else, click on big pirit.
            _automation.Controller.ClickOnSprite(pic, true);
            return false;
        }
    }
}
