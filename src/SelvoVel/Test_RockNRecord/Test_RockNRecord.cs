/*
 * Drives the RockNRecord activity by overriding its numbered states: each State method runs the
 * activity's own handler for that state, then at chosen interaction steps clicks sprites, drags
 * the speed slider or picks a star through the automation controller. Clicks and drags span
 * several calls, so ClickPic and ChangeSpeed keep their progress in fields and return true only
 * once the mouse button has been released. _starIndex links State7, which clicks that star, with
 * State8, which records again until the index reaches 2 and then moves on or ends. SetFlow fills
 * _automation.Flow at construction, and EndActivity posts the final result once.
 */
using System;
using Lanvania.Automation;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Framework;
using ValneRex.Sprites;
using ValneRex.Static;

namespace SelvoVel.Test_RockNRecord
{
    [AutomationActivityTest]
    [AutomationMode(TestModes.MostlyRight, Language.Chinese)]
    [AutomationMode(TestModes.MostlyRight, Language.Indonesian)]
    [AutomationMode(TestModes.MostlyRight, Language.Thai)]
    [AutomationMode(TestModes.MostlyRight, Language.Italian)]
    [AutomationMode(TestModes.Perfect, true)]
    [AutomationMode(TestModes.MostlyRight, Language.Spanish)]
    [AutomationMode(TestModes.MostlyRight, Language.Russian)]
    [AutomationMode(TestModes.MostlyRight, Language.German)]
    [AutomationMode(TestModes.MostlyRight, Language.Japanese)]
    [AutomationMode(TestModes.MostlyRight, Language.Turkish)]
    [AutomationMode(TestModes.MostlyRight, Language.ArabicSaudiArabia)]
    [AutomationMode(TestModes.MostlyRight, Language.Korean)]
    [AutomationMode(TestModes.MostlyRight, Language.Arabic)]
    [AutomationMode(TestModes.MostlyRight, Language.Hindi)]
    [AutomationMode(TestModes.MostlyRight, Language.L2L1)]
    [AutomationMode(TestModes.MostlyRight, Language.Vietnamese)]
    public class Test_RockNRecord : RockNRecord.RockNRecord
    {
        private const int TWO = 2;
        private readonly IAutomation _automation;
        private readonly ILogger _logger;
        /// <summary>
        /// Copied from StateManager.Interaction before the base handler runs, so each switch acts
        /// on the step the handler was given even if the handler moves StateManager on; -1 until
        /// the first copy.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// Starts true and is replaced only by VerifyFlowAtEnd inside EndActivity.
        /// </summary>
        private bool _passed = true;
        /// <summary>
        /// Set once the result is posted; later EndActivity calls return control with
        /// AutomationLetsGo instead of posting again.
        /// </summary>
        private bool _posted = false;
        /// <summary>
        /// Index into Test_ListOfStars for State7; State8 raises it after each record click that
        /// reached the release, and resets it to 0 once it reaches 2, so indexes 0 to 2 get used.
        /// </summary>
        private int _starIndex = 0;
        private bool _audioSetup = false;
        /// <summary>
        /// Drag endpoints for ChangeSpeed; sliderStart is passed by ref to WalkToPoint so the walk
        /// can update it between calls.
        /// </summary>
        private Point sliderStart;
        private Point sliderEnd;
        private bool _mousePressed = false;
        private bool _mouseWalkDone = false;
        /// <summary>
        /// Within State4 step 8, false means the slider drag for the current round is still pending
        /// and true means the play button is being clicked.
        /// </summary>
        private bool _changeSpeedDone = false;
        /// <summary>
        /// Round counter for State4 step 8: rounds 0 and 1 each change speed and then press play,
        /// and round 2 clicks record.
        /// </summary>
        private int _initialVideos_Switch = 0;
        /// <summary>
        /// Direction of the next drag, flipped after each finished drag, so the first drag goes
        /// down (slow) and the second goes back up (regular).
        /// </summary>
        private bool _atBottom = false;

        /// <summary>
        /// Registers this instance through SetupAutomation and logs the student's language and test
        /// mode before SetFlow, which reads TestMode and DataSet.
        /// </summary>
        public Test_RockNRecord(ActivityDependencies dependencies, IAutomation auto)
            : base(dependencies)
        {
            _automation = auto;
            _logger = dependencies.Logger;

            _automation.SetupAutomation(this, true);
            _logger.Info(String.Format("             @@@@@@@@@@@@@@@  " +
                                       "Language = ({0}), TestMode = ({1})" +
                                       "  @@@@@@@@@@@@@@", Student.L1,
                                       _automation.TestMode));
            SetFlow();
        }

        /// <summary>
        /// States 1, 2 and 5 add no clicks of their own; EmptyAutomationState gets the base handler
        /// as a lambda together with the current state and interaction.
        /// </summary>
        [State(1)]
        public void State1()
        {
            _automation.EmptyAutomationState(
                () => SetupState(),
                StateManager.State,
                StateManager.Interaction);
        }

        [State(2)]
        public void State2()
        {
            _automation.EmptyAutomationState(
                () => SliderTutorialState(),
                StateManager.State,
                StateManager.Interaction);
        }

        /// <summary>
        /// Shape shared by States 3, 4, 6, 7 and 8: stop via LetsGo once CheckToEndActivity reports
        /// the end, otherwise run the base handler in its own try so its failures are logged as
        /// activity errors, apart from errors in the automation's own clicks.
        /// </summary>
        [State(3)]
        public void State3()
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
                    IntroducePhraseState();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e,
                                                StateManager.State,
                                                StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    // Step 0 of each state reports that state to VerifyFlow.
                    case 0:
                        _automation.VerifyFlow(StateManager.State,
                                              _currentInteraction);
                        break;
                    // ClickPic runs again on each pass while the step stays 6, pressing on one
                    // call and releasing on the next.
                    case 6:
                        ClickPic(Test_PlayButton);
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex,
                                              StateManager.State,
                                              StateManager.Interaction);
            }
        }

        [State(4)]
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
                    PracticePhraseState();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e,
                                                StateManager.State,
                                                StateManager.Interaction);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State,
                                              _currentInteraction);
                        break;

                    // Resets the rounds so step 8 always starts at round 0 with a fresh slider
                    // drag.
                    case 7:
                        _changeSpeedDone = false;
                        _initialVideos_Switch = 0;
                        break;

                    // Example: round 0 calls ChangeSpeed until it returns true (slider dragged
                    // down), then ClickPic on play until it returns true, then resets the drag
                    // flag and moves to round 1, which drags the slider back up and plays again.
                    case 8:
                        switch (_initialVideos_Switch)
                        {
                            case 0:
                            case 1:
                                if (!_changeSpeedDone)
                                    _changeSpeedDone = ChangeSpeed();
                                else if (ClickPic(Test_PlayButton))
                                {
                                    _changeSpeedDone = false;
                                    _initialVideos_Switch++;
                                }
                                break;
                            // After both rounds only record is clicked, on every pass of this
                            // step.
                            case 2:
                                ClickPic(Test_RecordButton);
                                break;
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex,
                                            StateManager.State,
                                            StateManager.Interaction);
            }
        }

        [State(5)]
        public void State5()
        {
            _automation.EmptyAutomationState(
                () => RecordPhraseState(),
                StateManager.State,
                StateManager.Interaction);
        }

        [State(6)]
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
                    PromptToListenState();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e,
                                                StateManager.State,
                                                StateManager.Interaction);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State,
                                              _currentInteraction);
                        break;
                    case 4:
                        ClickPic(Test_ListenAgain);
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex,
                                              StateManager.State,
                                              StateManager.Interaction);
            }
        }

        [State(7)]
        public void State7()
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
                    ListenCompareRateState();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e,
                                                StateManager.State,
                                                StateManager.Interaction);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State,
                                              _currentInteraction);
                        break;
                    case 1:
                        ClickPic(Test_ListenAgain);
                        break;
                    // Each round clicks the star at the index State8 has reached so far, so
                    // successive rounds click successive stars.
                    case 8:
                        ClickPic(Test_ListOfStars[_starIndex]);
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex,
                                              StateManager.State,
                                              StateManager.Interaction);
            }
        }

        [State(8)]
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
                    FinishState();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e,
                                                StateManager.State,
                                                StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State,
                                              _currentInteraction);
                        break;
                    // Example: with _starIndex 0, record is clicked and the index becomes 1 once
                    // the release happens; 1 becomes 2 the same way; at 2 the index returns to 0
                    // and the activity moves on if MoveOn is enabled, else EndActivity posts the
                    // result.
                    case 3:
                        if (_starIndex < 2)
                        {
                            if (ClickPic(Test_RecordButton))
                            {
                                _starIndex++;
                            }
                        }
                        else
                        {
                            _starIndex = 0;
                            if (NavBar.IsButtonEnabled(NavBarButton.MoveOn))
                            {
                                OnMoveOnButton();
                            }
                            else
                            {
                                EndActivity();
                            }
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State,
                                              StateManager.Interaction);
            }
        }

        /// <summary>
        /// The first call checks the run with VerifyFlowAtEnd, logs the outcome with test mode and
        /// data set, and posts it; every later call only returns control through AutomationLetsGo.
        /// </summary>
        private void EndActivity()
        {
            if (!_posted)
            {
                _passed = _automation.VerifyFlowAtEnd(_passed);
                _logger.Info("Final result: " + _passed + " TestMode: " +
                            _automation.TestMode + " Dataset: " + DataSet);
                _posted = true;
                _automation.PostFinalResult(_passed);
            }
            else _automation.AutomationLetsGo(this);
        }

        /// <summary>
        /// Two-call click: with no click in progress it presses on the sprite and returns false; on
        /// the next call, with the click in progress, it releases button 0 and returns true.
        /// Callers call it on each pass and treat true as a finished click.
        /// </summary>
        private bool ClickPic(ISprite IGraphic, bool centered = true)
        {
            if (!_automation.Controller.IsProcessingClick) 
            {  
                _automation.Controller.ClickOnSprite(IGraphic, centered);
                return false;
            } 
            
            _automation.Controller.ReleaseMouseButton(0, true);
            return true;
        }

        /// <summary>
        /// Drags the slider over several calls: the first call aims from the slider centre to 50
        /// below it, or 100 above it when _atBottom, and presses on the slider; later calls
        /// continue WalkToPoint until it reports arrival, then release the button, flip _atBottom
        /// and return true. Example: ScreenY 200 and Height 40 give a centre y of 220 and an end y
        /// of 270.
        /// </summary>
        private bool ChangeSpeed()
        {
            if (!_mousePressed && !_mouseWalkDone)
            {
                sliderStart = new Point(
                    Test_Slider.ScreenX + (Test_Slider.Width / 2),
                    Test_Slider.ScreenY + (Test_Slider.Height / 2));

                if (!_atBottom)
                {
                    _logger.Info("***DEBUG*** - Changing to slow video speed");
                    sliderEnd = new Point( 
                        Test_Slider.ScreenX + (Test_Slider.Width / 2),
                        Test_Slider.ScreenY + (Test_Slider.Height / 2) + 50);
                }
                else
                {
                    _logger.Info("***DEBUG*** - Changing to regular video speed");
                    sliderEnd = new Point( 
                        Test_Slider.ScreenX + (Test_Slider.Width / 2),
                        Test_Slider.ScreenY + (Test_Slider.Height / 2) - 100);
                }

                _automation.Controller.ClickOnSprite(Test_Slider, true);
                _mousePressed = true;
                _mouseWalkDone = false;
            }
            else if (_mousePressed && !_mouseWalkDone)
            {
                if (_automation.Controller.WalkToPoint
                        (ref sliderStart, sliderEnd, 1, true))
                {
                    _mouseWalkDone = false;
                    _automation.Controller.ReleaseMouseButton(0, true);
                    _mousePressed = false;
                    _atBottom = !_atBottom;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Perfect and MostlyRight runs with data set 1, and all other test modes, expect all eight
        /// states.
        /// </summary>
        private void SetFlow()
        {
            if (_automation.TestMode == TestModes.Perfect ||
               _automation.TestMode == TestModes.MostlyRight)
            {
                if (DataSet == 1)
                {
                    _automation.Flow.Add("1.0", false);
                    _automation.Flow.Add("2.0", false);
                    _automation.Flow.Add("3.0", false);
                    _automation.Flow.Add("4.0", false);
                    _automation.Flow.Add("5.0", false);
                    _automation.Flow.Add("6.0", false);
                    _automation.Flow.Add("7.0", false);
                    _automation.Flow.Add("8.0", false);
                }
                else
                {
                    // For Perfect and MostlyRight with any data set but 1, "2.0" is left out, so
                    // state 2 is not in the expected flow.
                    _automation.Flow.Add("1.0", false);
                    _automation.Flow.Add("3.0", false);
                    _automation.Flow.Add("4.0", false);
                    _automation.Flow.Add("5.0", false);
                    _automation.Flow.Add("6.0", false);
                    _automation.Flow.Add("7.0", false);
                    _automation.Flow.Add("8.0", false);
                }
            }
            else
            {
                _automation.Flow.Add("1.0", false);
                _automation.Flow.Add("2.0", false);
                _automation.Flow.Add("3.0", false);
                _automation.Flow.Add("4.0", false);
                _automation.Flow.Add("5.0", false);
                _automation.Flow.Add("6.0", false);
                _automation.Flow.Add("7.0", false);
                _automation.Flow.Add("8.0", false);
            }
        }
    }
}
