/*
 * Checks the timing of ThemeSong's intro video under automation. A single hidden state runs the
 * base intro video state, then, by interaction, records when the video starts, measures its play
 * time when it finishes and posts a pass or fail once. The flow list holds only this state,
 * checked at interaction 0.
 */
using System;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using ValneRex.Attributes;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.UI;

namespace SelvoVel.Test_ThemeSong
{
    [AutomationActivityTest]
    public class Test_ThemeSong : ThemeSong.ThemeSong
    {
        /// <summary>
        /// The interactions of the intro video state this test acts on: the flow check, the video's
        /// start (timing begins), its end (the result is posted) and the next, where the test ends
        /// the activity.
        /// </summary>
        private static class InteractionEnum
        {
            public const int VerifyFlow = 0;
            public const int StateExp_1 = 2;
            public const int Passed = 3;
            public const int End = 4;
        }

        /// <summary>
        /// ThemeSong's state numbers, by the names this test gives them.
        /// </summary>
        private static class StateEnum
        {
            /// <summary>
            /// Takes the base activity's IntroVideo value, so the state attribute and the flow key
            /// follow whatever number the activity uses.
            /// </summary>
            public const int IntroVideo_State = IntroVideo;
        }

        private readonly IAutomation _automation;
        private readonly ILogger _logger;
        /// <summary>
        /// Both the start time and the measured play time are read from this clock.
        /// </summary>
        private readonly IDateTime _autoDateTime;
        /// <summary>
        /// Its IsGUIMode decides whether the play-time range is enforced at all.
        /// </summary>
        private readonly IAutomationDetector _automationDetector;
        private bool posted = false;
        private bool _passed = true;
        /// <summary>
        /// Replaced at interaction 2; if that interaction never runs, the play time is measured
        /// from construction.
        /// </summary>
        DateTime _started = DateTime.Now;
        int _currentInteraction = -1;
        /// <summary>
        /// Accepted play time in milliseconds; values from 55000 to 75000 inclusive pass.
        /// </summary>
        int BeginVideoRange = 55000;
        int EndVideoRange = 75000;

        #region .ctor

        ///
        /// Constructor for the visual activity.
        public Test_ThemeSong(ActivityDependencies dependencies, IAutomation auto, IDateTime dateTime, IAutomationDetector automationDetector) : base( dependencies )
        {
            _autoDateTime = dateTime;
            _automationDetector = automationDetector;
            _automation = auto;
            _logger = dependencies.Logger;
            _automation.SetupAutomation(this);
            SetFlow();
        }
        #endregion

        #region Activity States

        /// <summary>
        /// Automation States
        /// </summary>

        [State((int)StateEnum.IntroVideo_State)]
        public new void IntroVideo_State()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    // Read before the base call so the switch acts on the interaction this call
                    // began with.
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.IntroVideo_State();
                    }
                    catch (Exception ie)
                    {
                        _automation.LogActivityError(ie, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case (int)InteractionEnum.VerifyFlow:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // During the flow check, the bar is disabled if it is showing, before
                            // the video interactions run.
                            if (UtilBar.IsShowing == true)
                            {
                                _logger.Info("**** DEBUG **** -- Disable the UtilBar!", false);
                                UtilBar.Disable();
                            }
                            break;
                        case (int)InteractionEnum.StateExp_1:
                            _started = _autoDateTime.Now;
                            break;
                        case (int)InteractionEnum.Passed:
                            // Example: a start at 0 and this interaction 80000 ms later gives
                            // 80000, above 75000, which fails in GUI mode; outside GUI mode the
                            // range is skipped and only VerifyFlowAtEnd decides.
                            double actualPlayTime = (_autoDateTime.Now - _started).TotalMilliseconds;
                            if (((actualPlayTime < BeginVideoRange) || (actualPlayTime > EndVideoRange))
                                && _automationDetector.IsGUIMode)
                            {
                                _logger.Error(@"**AUTOMATION TEST FAILED** - Vidio play time was expected to be between (" + BeginVideoRange +
                                    ") and (" + EndVideoRange + "), Actual play time was (" + actualPlayTime + ").");
                                _passed = false;
                            }
                            // Posts only once, even if this interaction runs again.
                            if (!posted)
                            {
                                _passed = _automation.VerifyFlowAtEnd(_passed);
                                posted = true;
                                _logger.Info("    #########  Automation PostFinalResult - _passed = (" + _passed + ")", false);
                                _automation.PostFinalResult(_passed);
                            }
                            break;
                        // Interactions not listed here, 1 included, only run the base state.
                        case (int)InteractionEnum.End:
                            _automation.AutomationLetsGo(this);
                            break;

                    }
                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }
        private void SetFlow()
        {
            _automation.Flow.Add(string.Format("{0}.0", (int)StateEnum.IntroVideo_State), false);
        }

        #endregion
    }
}
