/*
 * Drives the MonitorYourProgress activity through scripted play for automated testing, by
 * subclassing the activity and wrapping each numbered state. The constructor registers the
 * expected flow keys for the current DataSet, and each key starts as false. Every interactive
 * wrapper first checks whether the activity should end, then runs the base state, then acts on the
 * interaction it captured: interaction 0 verifies the flow, and a later interaction clicks a
 * sprite or presses print. In state 8 the print press jumps to state 9 through the OnPrinterButton
 * override, and state 9 posts the final result once and then hands control back with
 * AutomationLetsGo.
 */
using System;


using Lanvania.Automation;
using Lanvania.Automation.Interface;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.Sprites;


namespace SelvoVel.Test_MonitorYourProgress
{
    /// <summary>
    /// Registers this test for the GamplayAll and GamplayAllSyncBlock test modes.
    /// </summary>
    [AutomationModeAttribute(TestModes.GamplayAll, true)]
    [AutomationModeAttribute(TestModes.GamplayAllSyncBlock, true)]
    [AutomationActivityTestAttribute]
    public class Test_MonitorYourProgress : MonitorYourProgress.MonitorYourProgress
    {
        private readonly IAutomation _automation;
        private readonly ILogger _logger;
        /// <summary>
        /// Starts as default(DateTime), so the first ClickPic call finds far more than waitTime
        /// elapsed and clicks at once; after that it holds the moment of the last mouse release.
        /// </summary>
        private DateTime _startTime;
        private readonly IDateTime _dateTime;
        private readonly IAutomationDetector _automationDetector;

        /// <summary>This property returns the IsPrintingEnabled value.</summary>
        public override bool IsPrintingEnabled { get { return true; } }

        /// <summary>
        /// Copy of StateManager.Interaction taken before the base state runs; it is -1 until a
        /// state first runs.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// Starts true and is passed through VerifyFlowAtEnd when state 9 posts the result; nothing
        /// in this class sets it to false.
        /// </summary>
        private bool _passed = true;
        /// <summary>
        /// Makes the result post happen once: the first pass through interaction 5 of state 9
        /// posts, and each later pass calls AutomationLetsGo instead.
        /// </summary>
        private bool _posted = false;
        /// <summary>
        /// Milliseconds ClickPic waits after a release before it may click again.
        /// </summary>
        private int waitTime = 1000;
        public Test_MonitorYourProgress(ActivityDependencies dependencies, IAutomation auto, IDateTime dateTime, IAutomationDetector automationDetector) : base(dependencies)
        {
            _dateTime = dateTime;
            _automationDetector = automationDetector;
            _automation = auto;
            _logger = dependencies.Logger;

            _automation.SetupAutomation(this, true);

            // Each flow key is the state number followed by ".0", so state 1 gives "1.0"; states
            // 1, 2, 3 and 9 are expected for every DataSet.
            _automation.Flow.Add(string.Format("{0}.0", 1), false);

            _automation.Flow.Add(string.Format("{0}.0", 2), false);

            _automation.Flow.Add(string.Format("{0}.0", 3), false);

            _automation.Flow.Add(string.Format("{0}.0", 9), false);


            // DataSet is read here, after the base constructor has run. States 6 and 7 are
            // expected for DataSets 1, 2, 3, 4, 7 and 8; for example, DataSet 1 ends with keys for
            // states 1, 2, 3, 9, 6 and 7.
            if (DataSet == 1 || DataSet == 2 || DataSet == 3 || DataSet == 4 || DataSet == 7 || DataSet == 8)
            {
                _automation.Flow.Add(string.Format("{0}.0", 6), false);

                _automation.Flow.Add(string.Format("{0}.0", 7), false);
            }

            // States 4 and 5 are added for DataSets 3, 5 and 6, and state 8 for DataSets 3 through
            // 6. So DataSet 3 expects all nine states, DataSet 4 expects 1, 2, 3, 9, 6, 7 and 8,
            // and DataSet 5 expects 1, 2, 3, 9, 4, 5 and 8.
            if (DataSet == 3 || DataSet == 4 || DataSet == 5 || DataSet == 6)
            {
                if (DataSet != 4)
                {
                    _automation.Flow.Add(string.Format("{0}.0", 4), false);

                    _automation.Flow.Add(string.Format("{0}.0", 5), false);
                }

                _automation.Flow.Add(string.Format("{0}.0", 8), false);
            }
        }

        #region States
        [StateAttribute(1)]
        public void State1()
        {
            // State 1 gets no scripted input: the base Introduction_State is handed to
            // EmptyAutomationState together with the current state and interaction.
            _automation.EmptyAutomationState(Introduction_State, StateManager.State, StateManager.Interaction);
        }

        [StateAttribute(2)]
        public void State2()
        {
            // When the automation says to end, LetsGo runs and the base state is skipped for this
            // call.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                
                return;
            }
            try
            {
                // The interaction is saved before GraphTypeOne_State runs, so the switch below
                // acts on the value the state began with even if the base call moves
                // StateManager.Interaction on.
                _currentInteraction = StateManager.Interaction;

                try
                {
                    GraphTypeOne_State();
                }
                catch (Exception ex)
                {
                    // An exception from the activity itself is logged as an activity error and the
                    // scripted switch still runs; only failures in the automation steps reach the
                    // outer catch.
                    _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        // Interaction 0 checks this state against the expected flow.
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 5:
                        // ClickPic is called on each pass through interaction 5; it clicks, then
                        // releases on a later pass, with the waitTime gap between a release and
                        // the next click.
                        ClickPic(Test_SBarGraph1, true);
                        break;
                }
            }
            catch (Exception ex)
            {
                // Errors from the scripted input are logged apart from activity errors.
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
            }
        }

        [StateAttribute(3)]
        public void State3()
        {
            _automation.EmptyAutomationState(FillGraphTypeOne_State, StateManager.State, StateManager.Interaction);
        }

        [StateAttribute(4)]
        public void State4()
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
                    GraphTypeTwo_State();
                }
                catch (Exception ex)
                {
                    _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 4:
                        // Interaction 4 of state 4 clicks the number frame mask with the same
                        // timed click cycle.
                        ClickPic(Test_SNumberFrame2Mask, true);
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
            }
        }

        [StateAttribute(5)]
        public void State5()
        {
            _automation.EmptyAutomationState(FillGraphTypeTwo_State, StateManager.State, StateManager.Interaction);
        }

        [StateAttribute(6)]
        public void State6()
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
                    GraphTypeThree_State();
                }
                catch (Exception ex)
                {
                    _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 6:
                        // Interaction 6 of state 6 clicks the current bar backing with the timed
                        // click cycle.
                        ClickPic(Test_SBarGraph3BarBackingCurrent, true);
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
            }
        }

        [StateAttribute(7)]
        public void State7()
        {
            _automation.EmptyAutomationState(FillGraphTypeThree_State, StateManager.State, StateManager.Interaction);
        }

        [StateAttribute(8)]
        public void State8()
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
                    Print_State();
                }
                catch (Exception ex)
                {
                    _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 6:
                        // The print press happens only if the nav bar enables the button; the
                        // OnPrinterButton override below then moves the activity to state 9.
                        if (NavBar.IsButtonEnabled(NavBarButton.Print)) { OnPrinterButton(); }
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
            }
        }

        [StateAttribute(9)]
        public void State9()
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
                    Final_State();
                }
                catch (Exception ex)
                {
                    _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 3:
                        // Interaction 3 registers the extra audio and graphic in
                        // ForceDownloadRarelyUsedMedia.
                        ForceDownloadRarelyUsedMedia();                                        
                        break;
                    case 5:
                        // The first pass posts the result and breaks out of the switch; every
                        // later pass skips the post and calls AutomationLetsGo.
                        if (!_posted)
                        {
                            // The posted result is whatever VerifyFlowAtEnd returns when given
                            // _passed.
                            _passed = _automation.VerifyFlowAtEnd(_passed);
                            _logger.Info("Final result posted", false);
                            _posted = true;
                            _automation.PostFinalResult(_passed);
                            if (_automation.TestMode == TestModes.GamplayAll)
                            {
                                // These activity-specific values are set only in GamplayAll mode,
                                // after the result is posted.
                                _automation.SetActivitySpecificData("StrandComplete", "2");
                                _automation.SetActivitySpecificData("GT2_New", "1");
                                _automation.SetActivitySpecificData("GT3_Scores", "list(100, 50)");
                            }

                            break;
                        }

                        _automation.AutomationLetsGo(this);

                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
            }
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Replaces the base print action without calling it, so pressing print jumps straight to
        /// state 9.
        /// </summary>
        public override void OnPrinterButton()
        {
            StateManager.GoToState(9);
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Runs one step of a timed click cycle and returns true only on the step that releases the
        /// button. Once more than waitTime ms have passed since _startTime, a call with no click in
        /// progress clicks IGraphic and returns false; the next call, with the click still in
        /// progress, releases button 0, restarts the timer and returns true. Example: after a
        /// release at time t, calls before t plus 1000 ms do nothing, and the first call after that
        /// clicks again.
        /// </summary>
        private bool ClickPic(ISprite IGraphic, bool centered = true)
        {
            if ((_dateTime.Now - _startTime).TotalMilliseconds > waitTime)
            {
                if (!_automation.Controller.IsProcessingClick)
                {
                    _automation.Controller.ClickOnSprite(IGraphic, centered);
                    return false;
                }

                _automation.Controller.ReleaseMouseButton(0, true);
                _startTime = _dateTime.Now;
                return true;

            }
            return false;
        }

        /// <summary>
        /// Outside GUI mode, registers each numbered clip as a required sound effect and then
        /// registers one bar graph graphic; in GUI mode it does nothing.
        /// </summary>
        void ForceDownloadRarelyUsedMedia()
        {
            if (!_automationDetector.IsGUIMode)
            {
                InitializeAudio("num_0", AudioType.SoundEffect, AudioRequirement.REQUIRED);

                InitializeAudio("num_1", AudioType.SoundEffect, AudioRequirement.REQUIRED);

                InitializeAudio("num_10", AudioType.SoundEffect, AudioRequirement.REQUIRED);

                InitializeAudio("num_100", AudioType.SoundEffect, AudioRequirement.REQUIRED);

                InitializeAudio("num_1000", AudioType.SoundEffect, AudioRequirement.REQUIRED);

                InitializeAudio("num_11", AudioType.SoundEffect, AudioRequirement.REQUIRED);

                InitializeAudio("num_12", AudioType.SoundEffect, AudioRequirement.REQUIRED);

                InitializeAudio("num_13", AudioType.SoundEffect, AudioRequirement.REQUIRED);

                InitializeAudio("num_14", AudioType.SoundEffect, AudioRequirement.REQUIRED);

                InitializeAudio("num_15", AudioType.SoundEffect, AudioRequirement.REQUIRED);

                InitializeAudio("num_16", AudioType.SoundEffect, AudioRequirement.REQUIRED);

                InitializeAudio("num_17", AudioType.SoundEffect, AudioRequirement.REQUIRED);

                InitializeAudio("num_18", AudioType.SoundEffect, AudioRequirement.REQUIRED);

                InitializeAudio("num_19", AudioType.SoundEffect, AudioRequirement.REQUIRED);

                InitializeAudio("num_20", AudioType.SoundEffect, AudioRequirement.REQUIRED);

                InitializeAudio("num_2", AudioType.SoundEffect, AudioRequirement.REQUIRED);

                InitializeAudio("num_200", AudioType.SoundEffect, AudioRequirement.REQUIRED);

                InitializeAudio("num_3", AudioType.SoundEffect, AudioRequirement.REQUIRED);

                InitializeAudio("num_30", AudioType.SoundEffect, AudioRequirement.REQUIRED);

                InitializeAudio("num_300", AudioType.SoundEffect, AudioRequirement.REQUIRED);

                InitializeAudio("num_4", AudioType.SoundEffect, AudioRequirement.REQUIRED);

                InitializeAudio("num_40", AudioType.SoundEffect, AudioRequirement.REQUIRED);

                InitializeAudio("num_400", AudioType.SoundEffect, AudioRequirement.REQUIRED);

                InitializeAudio("num_5", AudioType.SoundEffect, AudioRequirement.REQUIRED);

                InitializeAudio("num_50", AudioType.SoundEffect, AudioRequirement.REQUIRED);

                InitializeAudio("num_500", AudioType.SoundEffect, AudioRequirement.REQUIRED);

                InitializeAudio("num_6", AudioType.SoundEffect, AudioRequirement.REQUIRED);

                InitializeAudio("num_60", AudioType.SoundEffect, AudioRequirement.REQUIRED);

                InitializeAudio("num_600", AudioType.SoundEffect, AudioRequirement.REQUIRED);

                InitializeAudio("num_7", AudioType.SoundEffect, AudioRequirement.REQUIRED);

                InitializeAudio("num_70", AudioType.SoundEffect, AudioRequirement.REQUIRED);

                InitializeAudio("num_700", AudioType.SoundEffect, AudioRequirement.REQUIRED);

                InitializeAudio("num_8", AudioType.SoundEffect, AudioRequirement.REQUIRED);

                InitializeAudio("num_80", AudioType.SoundEffect, AudioRequirement.REQUIRED);

                InitializeAudio("num_800", AudioType.SoundEffect, AudioRequirement.REQUIRED);

                InitializeAudio("num_9", AudioType.SoundEffect,
                    AudioRequirement.REQUIRED);

                InitializeAudio("num_90", AudioType.SoundEffect, AudioRequirement.REQUIRED);

                InitializeAudio("num_900", AudioType.SoundEffect, AudioRequirement.REQUIRED);
                // This unbraced if covers only the next call; DataSets 3, 5 and 6 are the ones
                // whose flow includes states 4 and 5. InitializeGraphic below runs for every
                // DataSet outside GUI mode.
                if(DataSet == 3 || DataSet == 5 || DataSet == 6)
                InitializeAudio("MYP_9", AudioType.SoundEffect, AudioRequirement.REQUIRED);

                InitializeGraphic("BarGraph_Bar_3a");                
                }
        }
        #endregion
    }
}
