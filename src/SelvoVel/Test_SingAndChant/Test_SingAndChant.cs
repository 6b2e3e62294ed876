/*
 * Runs the sing-and-chant activity under automation, with three numbered states that each run the
 * activity's own step first and then a scripted action chosen by the current interaction number.
 * State 1 runs the introduction and clicks the wall screen. State 2 plays the video, notes when
 * playback started and counts the plays. State 3 checks the playback length and the play count,
 * posts the final result once Play Again is disabled, and otherwise replays. _passed is shared by
 * every check, _posted stops the result being posted twice, and the flow entries set in the
 * constructor are checked at each state's interaction 0 and again before posting.
 */
using SelvoVel.SingAndChant;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.Sprites;
using System;

namespace SelvoVel.Test_SingAndChant
{
    [AutomationActivityTest]
    public class Test_SingAndChant : SingAndChant.SingAndChant
    {
        #region Automation variables

        private readonly IAutomation _automation;
        private readonly ILogger _logger;
        /// <summary>
        /// Set in state 2 at interaction 3 and read in state 3 at interaction 2; both times come
        /// from the injected IDateTime, so the measured length follows that clock.
        /// </summary>
        private DateTime _startTime;
        private readonly IDateTime _dateTime;
        /// <summary>
        /// Milliseconds by which a playback may fall short of the video's full duration and still
        /// count as complete.
        /// </summary>
        private const double Buffer = 5000;

        #endregion

        #region Protected Properties

        private readonly IAutomationDetector _automationDetector;
        /// <summary>
        /// Starts at -1 so no switch case matches until a state handler has read
        /// StateManager.Interaction.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// Starts true and is cleared by a short playback or by too many plays; VerifyFlowAtEnd
        /// then decides the value that gets posted.
        /// </summary>
        private bool _passed = true;
        /// <summary>
        /// Set when the result is posted, so later visits to state 3 at interaction 2 still run the
        /// checks but do not post again.
        /// </summary>
        private bool _posted = false;
        /// <summary>
        /// Counted once for each playback start; CheckTimesThrough compares it against the limit.
        /// </summary>
        private int _numberOfTimesWatched = 0;

        #endregion

        #region ctor

        public Test_SingAndChant(ActivityDependencies dependencies, IAutomation auto, IDateTime dateTime, IAutomationDetector automationDetector)
            : base(dependencies)
        {
            _dateTime = dateTime;
            _automationDetector = automationDetector;
            _automation = auto;
            _logger = dependencies.Logger;
            _automation.SetupAutomation(this);

            // Flow entries are added only after SetupAutomation has been given this activity.
            SetFlow();
        }

        #endregion

        [State(1)]
        public void State1()
        {
            // Each handler first asks automation whether to end the activity; if so it calls
            // LetsGo and skips the activity step and the scripted checks.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    // The interaction is read before the activity step runs, so the switch acts on
                    // the interaction the state was entered with.
                    _currentInteraction = StateManager.Interaction;
                    // The activity step runs inside its own try, so a fault there is logged as an
                    // activity error and the scripted steps still run; the outer catch logs faults
                    // in the test code itself.
                    try
                    {
                        Introduction();
                    }
                    catch (Exception err)
                    {
                        _automation.LogActivityError(err, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        // Interaction 0 is where each state ticks off its own flow entry.
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 5:
                            // In the second intro interaction the wall screen is clicked. Each
                            // call either presses or releases, so one click spans two passes.
                            ClickPic(Test_gWallscreen);
                            break;

                    }
                }
                catch (Exception err)
                {
                    _automation.LogAutomationError(err, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State(2)]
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
                    try
                    {
                        PlayVideo();
                    }
                    catch (Exception err)
                    {
                        _automation.LogActivityError(err, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 3:
                            // Marks the playback start time that the outro step uses to measure
                            // how long the video ran.
                            _startTime = _dateTime.Now;
                            _numberOfTimesWatched++;
                            _logger.Info("Number of times the video has played: " + _numberOfTimesWatched);
                            break;
                    }
                }
                catch (Exception err)
                {
                    _automation.LogAutomationError(err, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State(3)]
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
                    try
                    {
                        RepeatOrLetsGo();
                    }
                    catch (Exception err)
                    {
                        _automation.LogActivityError(err, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 2:
                            // E.g. a 60000 ms video must have been running at least 55000 ms. The
                            // check applies only in GUI mode, where playback really runs.
                            double minimumVideoPlayback = Test_vMovie.Duration.TotalMilliseconds - Buffer;
                            // This relies on state 2 having stamped _startTime for the current
                            // play; the difference is read from the same IDateTime.
                            double actualVideoPlayback = (_dateTime.Now - _startTime).TotalMilliseconds;
                            if (actualVideoPlayback < minimumVideoPlayback && _automationDetector.IsGUIMode)
                            {
                                _passed = false;
                                _logger.Error("**AUTOMATION TEST FAILED** - Video playback was too short (tested in gui mode only) - VideoTime = (" + actualVideoPlayback + "), expectedTime = (" + minimumVideoPlayback + ")");
                            }
                            // Runs on every visit, so a fourth play fails the run even while Play
                            // Again is still enabled.
                            CheckTimesThrough(_numberOfTimesWatched);
                            // Once Play Again is disabled the activity allows no more repeats, so
                            // the final result is posted here, and only once.
                            if (!NavBar.IsButtonEnabled(NavBarButton.PlayAgain))
                            {
                                if (!_posted)
                                {
                                    // The flow check is folded into _passed just before posting,
                                    // so a missed state also fails the run.
                                    _passed = _automation.VerifyFlowAtEnd(_passed);
                                    _logger.Info("Final result: "+_passed+" Dataset: "+DataSet);
                                    _posted = true;
                                    _automation.PostFinalResult(_passed);
                                }
                            }
                            break;
                        case 3:
                            // Replays while the activity still allows it; otherwise the activity
                            // moves on.
                            if (NavBar.IsButtonEnabled(NavBarButton.PlayAgain))
                                OnPlayAgainButton();
                            else
                                _automation.AutomationLetsGo(this);
                            break;
                    }
                }
                catch (Exception err)
                {
                    _automation.LogAutomationError(err, StateManager.State, StateManager.Interaction);
                }
            }
        }

        #region Support Functions

        /// <summary>
        /// The centered flag goes straight to ClickOnSprite. Nothing is returned, so callers cannot
        /// tell whether a call pressed or released.
        /// </summary>
        private void ClickPic(ISprite IGraphic, bool centered = true)
        {
            if (!_automation.Controller.IsProcessingClick)
                _automation.Controller.ClickOnSprite(IGraphic,centered);
            else
                _automation.Controller.ReleaseMouseButton();
        }

        /// <summary>
        /// Takes the count as a parameter but clears the shared _passed flag directly; the count
        /// only grows, so once past the limit every later call logs the error again.
        /// </summary>
        private void CheckTimesThrough(int timesThrough)
        {
            // More than three playbacks fail the run.
            if (timesThrough > 3)
            {
                _passed = false;
                _logger.Error("Activity was allowed to repeat more than two times");
            }
        }

        /// <summary>
        /// Each entry has the form "state.interaction" and starts as false, so every state has to
        /// be verified at its interaction 0 for VerifyFlowAtEnd to pass.
        /// </summary>
        private void SetFlow()
        {
            // The run is expected to pass through intro, video and the repeat-or-continue state in
            // that order.
            _automation.Flow.Add(string.Format("{0}.0", 1), false);
            _automation.Flow.Add(string.Format("{0}.0", 2), false);
            _automation.Flow.Add(string.Format("{0}.0", 3), false);
        }

        #endregion
    }
}
