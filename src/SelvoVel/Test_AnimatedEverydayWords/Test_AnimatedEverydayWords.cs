/*
 * Runs the animated everyday words activity as an automated test: each state method hidden here
 * runs the base state, then acts on the interaction number copied from StateManager before that
 * call. setFlow marks states 1 through 7 as expected in the automation's Flow map at construction,
 * and interaction 0 of most states calls VerifyFlow. States 1, 2 and 4 click icon masks through
 * the automation's controller, shifting the click point by a fraction of the mask size for certain
 * DataSet values. State 1 uses its own flags to split a click from its release, while States 2 and
 * 4 use _automation.State as a phase value for the same purpose. State 6 handles play-again cycles
 * and posts the final result, State 6 or 7 ends the activity, and LetsGo is overridden so every
 * exit goes through the automation.
 */
using System;
using SelvoVel.AnimatedEverydayWords;
using Lanvania.Automation;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Framework;

namespace SelvoVel.Test_AnimatedEverydayWords
{
    /// <summary>
    /// Carries no AutomationMode attributes; the test mode is only read for logging here.
    /// </summary>
    [AutomationActivityTest]
    public class Test_AnimatedEverydayWords : AnimatedEverydayWords.AnimatedEverydayWords
    {
        private readonly ILogger _logger;
        private readonly IAutomation _automation;
        /// <summary>
        /// StateManager.Interaction as read before the base state runs, so the switch acts on the
        /// interaction current on entry; -1 before any state runs.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// Index into _Icons for the State4 clicks, kept within 0 to 3; -1 is set after skipping a
        /// disabled icon 3 or on play again, and the next State4 interaction-2 call turns it back
        /// to 0.
        /// </summary>
        private int _iconIndex = 0;
        /// <summary>
        /// Overall result, replaced by VerifyFlowAtEnd in State6 or State7 and posted once.
        /// </summary>
        private bool _passed = true;
        /// <summary>
        /// False between the State1 click and the release that follows on the next interaction-5
        /// call.
        /// </summary>
        private bool mouseReleased = true;
        /// <summary>
        /// Limits State1 to a single click on icon 3 for the life of this instance.
        /// </summary>
        private bool initialClick = false;
        /// <summary>
        /// Shared by States 6 and 7 so the final result is posted once, and State6 interaction 4
        /// uses it to wait for posting before ending.
        /// </summary>
        private bool posted = false;

        //Debug
        private bool printDebug = false;

        /// <summary>
        /// Registers this activity with the automation, resets its phase State to 0 and fills Flow
        /// through setFlow.
        /// </summary>
        public Test_AnimatedEverydayWords(ActivityDependencies dependencies, IAutomation auto) : base(dependencies)
        {
            _automation = auto;
            _logger = dependencies.Logger;
            _automation.SetupAutomation(this);
            _automation.State = 0;

            setFlow();
        }

        [State(1)]
        new public void State1()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    // The base state runs in an inner try so its exceptions are logged as activity
                    // errors and the automation steps still run; exceptions from those steps go to
                    // the outer catch as automation errors.
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        base.State1();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;

                        case 5:

                            // With printDebug on, a grid and a mouse indicator are created on
                            // every interaction-5 call, not only on the first.
                            if (printDebug)
                            {
                                _automation.Controller.CreateGrid(this);
                                _automation.Controller.CreateMouseIndicator(this);
                            }

                            //This is so the click is released before we continue.
                            if (!mouseReleased)
                            {
                                mouseReleased = true;
                                _automation.Controller.ReleaseMouseButton(0);
                            }

                            if (!initialClick)
                            {
                                if (printDebug)
                                {
                                    _logger.Warning($"     ***************** Click on the fish , automation.state ({_automation.State}), State.interation ({StateManager.State}.{StateManager.Interaction}) ***************** ");
                                }

                                initialClick = true;

                                // These handlers only log when printDebug is set; they are
                                // attached once here because initialClick keeps this branch from
                                // running again.
                                _Icons[3].Mask.PressBegan += Test_AnimateEverydayWords_PressBegan;
                                _Icons[3].Mask.PressEnded += Test_AnimateEverydayWords_PressEnded;
                                _Icons[3].Mask.Pressed += Test_AnimateEverydayWords_Pressed;

                                float offsetY;
                                
                                // DataSet 17 moves the click down the mask by a quarter of its
                                // height, e.g. 40 for a 160-high mask; DataSet 12 moves it by a
                                // tenth of both width and height and passes false rather than true
                                // as the second argument.
                                if (DataSet == 17)
                                {
                                    offsetY = (float)(_Icons[3].Mask.Height * 0.25);
                                    _automation.Controller.ClickOnSprite(_Icons[3].Mask, true, yoffset: offsetY);
                                }
                                //Click on the upper left of the hotspot for the grape.
                                else if (DataSet == 12)
                                {
                                    float offsetX = (float)(_Icons[3].Mask.Width * 0.1);
                                    offsetY = (float)(_Icons[3].Mask.Height * 0.1);
                                    _automation.Controller.ClickOnSprite(_Icons[3].Mask, false, xoffset: offsetX, yoffset: offsetY);
                                }
                                else
                                    _automation.Controller.ClickOnSprite(_Icons[3].Mask, true);

                                // Makes the next interaction-5 call release the button.
                                mouseReleased = false;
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

        [State(2)]
        new public void State2()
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
                        base.State2();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        //Click on the dog
                        case 13:

                            if (printDebug)
                            {
                                _logger.Warning($"     ***************** Click on the dog , automation.state ({_automation.State}), State.interation ({StateManager.State}.{StateManager.Interaction}) ***************** ");
                            }

                            // _automation.State acts as a phase here: while it is not 1, icon 1 is
                            // clicked and the phase set to 1; every later call at interaction 13
                            // only releases the left button.
                            if (_automation.State == 1)
                            {
                                _automation.Controller.ReleaseMouseButton(0);
                            }
                            else
                            {
                                _Icons[1].Mask.PressBegan += Test_AnimateEverydayWords_PressBegan;
                                _Icons[1].Mask.PressEnded += Test_AnimateEverydayWords_PressEnded;
                                _Icons[1].Mask.Pressed += Test_AnimateEverydayWords_Pressed;

                                float y;
                                // For DataSet 7 the click point moves by a quarter of the mask
                                // height, e.g. 30 for a 120-high mask.
                                if (DataSet == 7)
                                {
                                    y = (float)(_Icons[1].Mask.Height * 0.25);
                                    _automation.Controller.ClickOnSprite(_Icons[1].Mask, true, yoffset: y);
                                }
                                else
                                    _automation.Controller.ClickOnSprite(_Icons[1].Mask, true);

                                _automation.State = 1;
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

        /// <summary>
        /// No automation actions in this state; the base state runs through EmptyAutomationState.
        /// </summary>
        [State(3)]
        new public void State3()
        {
            _automation.EmptyAutomationState((Action)base.State3, StateManager.State, StateManager.Interaction);
        }

        /// <summary>AnimatedSprite state.</summary>
        [State(4)]
        new public void State4()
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
                        base.State4();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 2:

                            if (printDebug)
                            {
                                _logger.Warning($"     ***************** _iconIndex ({_iconIndex}) , automation.state ({_automation.State}), State.interation ({StateManager.State}.{StateManager.Interaction}) ***************** ");
                            }

                            //This is for crayon dataset 17, it has 4 icons to click on, however the first icon is a dummy, just to highlight the object on the screen.
                            if (_iconIndex == -1)
                                _iconIndex = 0;

                            // Phase 2 means a click was attempted on the previous call, so this
                            // call advances the index and releases the button; any other phase
                            // clicks the current icon and sets the phase to 2, alternating click
                            // and advance on successive interaction-2 calls.
                            if (_automation.State == 2)
                            {
                                // After the first pass the index steps 0, 1, 2, 3 and wraps; while
                                // test_timesThrough is 0, any index below 3 becomes 2, e.g. after
                                // clicking icon 0 the next target is icon 2 and it stays 2.
                                if (test_timesThrough > 0)
                                {
                                    _iconIndex += 1;
                                }
                                else
                                {
                                    //Skipping the green box for the object, the first icon is a highlight for the object.
                                    if (_iconIndex < 3)
                                    {
                                        _iconIndex = 2;
                                    }
                                }

                                // Wraps after the last icon: 3 + 1 = 4 becomes 0.
                                if (_iconIndex > 3)
                                    _iconIndex = 0;

                                //Released mouse to make sure we don't get a stuck mouse button
                                if(_automation.Controller.IsMouseButtonPressed())
                                {
                                    _automation.Controller.ReleaseMouseButton(0);
                                }

                                // Phase 1 makes the next interaction-2 call click again.
                                _automation.State = 1;
                            }
                            else
                            {
                                if (printDebug)
                                {
                                    _logger.Warning($"     ***************** _iconIndex ({_iconIndex}) , automation.state ({_automation.State}), State.interation ({StateManager.State}.{StateManager.Interaction}) ***************** ");
                                }

                                // Handlers are added on every click call, so a mask clicked more
                                // than once carries several copies; they only log under
                                // printDebug.
                                _Icons[_iconIndex].Mask.PressBegan += Test_AnimateEverydayWords_PressBegan;
                                _Icons[_iconIndex].Mask.PressEnded += Test_AnimateEverydayWords_PressEnded;
                                _Icons[_iconIndex].Mask.Pressed += Test_AnimateEverydayWords_Pressed;

                                // A disabled mask is not clicked, but the phase still moves to 2,
                                // so the next call advances past it.
                                if (_Icons[_iconIndex].Mask.IsEnabled)
                                {
                                    // DataSet 7, 14 and 17 move the click by a fifth of the mask
                                    // height (30 for a 150-high mask), with 0 for icon 1 of
                                    // DataSet 17; DataSet 19 icon 2 moves a fifth the other way,
                                    // DataSet 25 icon 0 moves left by a quarter of the width, and
                                    // DataSet 12 and 24 pass false as the second argument.
                                    if (DataSet == 7 || DataSet == 14 || DataSet == 17)
                                    {
                                        var y = (float)(_Icons[_iconIndex].Mask.Height * 0.2);
                                        if (DataSet == 17 && _iconIndex == 1)
                                            y = 0f;

                                        _automation.Controller.ClickOnSprite(_Icons[_iconIndex].Mask, true, yoffset: y);
                                    }
                                    else if (DataSet == 19 && _iconIndex == 2)
                                    {
                                        var negativeY = (float)(_Icons[_iconIndex].Mask.Height * 0.2 * -1);
                                        _automation.Controller.ClickOnSprite(_Icons[_iconIndex].Mask, true, yoffset: negativeY);
                                    }
                                    else if (DataSet == 25 && _iconIndex == 0)
                                    {
                                        var negativeX = (float)(_Icons[_iconIndex].Mask.Width * 0.25 * -1);
                                        _automation.Controller.ClickOnSprite(_Icons[_iconIndex].Mask, true, xoffset: negativeX);
                                    }
                                    else if (DataSet == 12 || DataSet == 24)
                                    {
                                        _automation.Controller.ClickOnSprite(_Icons[_iconIndex].Mask, false);
                                    }
                                    else
                                        _automation.Controller.ClickOnSprite(_Icons[_iconIndex].Mask, true);
                                }
                                else
                                {
                                    //I don't have a way to verify the play at this point, so I'm skipping crayon index 3 for the first interaction.
                                    if (_iconIndex == 3)
                                        _iconIndex = -1;
                                }

                                // Set whether or not a click was made, so the next call always
                                // takes the advance branch.
                                _automation.State = 2;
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

        [State(5)]
        new public void State5()
        {
            _automation.EmptyAutomationState((Action)base.State5, StateManager.State, StateManager.Interaction);
        }

        [State(6)]
        new public void State6()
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
                        base.State6();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 3:
                            //This is for the 4 run English/Spanish test cases
                            if (DataSet % 4 == 0 && test_timesThrough <= 3)
                            {
                                if (NavBar.IsButtonEnabled(NavBarButton.PlayAgain))
                                {
                                    _logger.Info("                    #################  PLAY AGAIN  ################", false);

                                    _iconIndex = -1;
                                    OnPlayAgainButton();
                                    return;
                                }
                                else
                                {
                                    if (printDebug)
                                    {
                                        _logger.Warning($"     ***************** Validate flow.  State.interation ({StateManager.State}.{StateManager.Interaction}) ***************** ");
                                    }

                                    _passed = _automation.VerifyFlowAtEnd(_passed);
                                }
                            }

                            //We wait till finish to post so the final automation.result is already set appropriately
                            if (!posted)
                            {
                                // Set before posting, so a repeat call at this interaction cannot
                                // post a second time.
                                posted = true;

                                if (printDebug)
                                    _logger.Info($"<><><><><><><><><><> Final state, exiting program - State: ({StateManager.State}) Interaction: ({StateManager.Interaction})", false);

                                _logger.Info(" [*][*][*][*][*][*]  Final Result = (" + _passed + "), Dataset = (" + DataSet + "), Test mode: (" + _automation.TestMode + ") [*][*][*][*][*][*]", false);

                                _automation.PostFinalResult(_passed);
                            }
                            break;
                        case 4:
                            //Wait for post then close the program down.
                            if (posted)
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

        [State(7)]
        new public void State7()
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
                        base.State7();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 1:
                            if (printDebug)
                            {
                                _logger.Warning($"     ***************** Validate flow.  State.interation ({StateManager.State}.{StateManager.Interaction}) ***************** ");
                            }

                            // Feeds the accumulated _passed into the end-of-run flow check;
                            // interaction 2 posts the returned value.
                            _passed = _automation.VerifyFlowAtEnd(_passed);
                            break;
                        case 2:

                            // Posts only if State6 has not already done so, then ends the activity
                            // on every interaction-2 call, whether or not it posted here.
                            if (!posted)
                            {
                                posted = true;

                                if (printDebug)
                                    _logger.Info($"<><><><><><><><><><> Final state, exiting program - State: ({StateManager.State}) Interaction: ({StateManager.Interaction})", false);

                                _logger.Info(" [*][*][*][*][*][*]  Final Result = (" + _passed + "), Dataset = (" + DataSet + "), Test mode: (" + _automation.TestMode + ") [*][*][*][*][*][*]", false);

                                _automation.PostFinalResult(_passed);
                            }

                            _automation.AutomationLetsGo(this);
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// Logs the DataSet and test mode, then adds keys "1.0" to "7.0", each false, so all seven
        /// states are expected in every run of this test.
        /// </summary>
        private void setFlow()
        {
            _logger.Info($">>>>>>>>>>>>>>>>>>>>>>>> Set Flow, Dataset: ({DataSet}), Mode: ({_automation.TestMode.ToString()}) <<<<<<<<<<<<<<<<<<<<<<<<<<", false);

            _automation.Flow.Add(string.Format("{0}.0", 1), false);
            _automation.Flow.Add(string.Format("{0}.0", 2), false);
            _automation.Flow.Add(string.Format("{0}.0", 3), false);
            _automation.Flow.Add(string.Format("{0}.0", 4), false);
            _automation.Flow.Add(string.Format("{0}.0", 5), false);
            _automation.Flow.Add(string.Format("{0}.0", 6), false);
            _automation.Flow.Add(string.Format("{0}.0", 7), false);
        }

        private void Test_AnimateEverydayWords_PressEnded(object sender, Interface.Manager.PressEventArgs e)
        {
            if (printDebug)
            {
                _logger.Info("@@@@ Debug @@@@ - press ended", false);
            }
        }

        private void Test_AnimateEverydayWords_Pressed(object sender, Interface.Manager.PressEventArgs e)
        {
            if (printDebug)
            {
                _logger.Info("@@@@ Debug @@@@ - pressed", false);
            }
        }

        /// <summary>
        /// Attached to icon masks in States 1, 2 and 4; like the two handlers above, it only writes
        /// a log line when printDebug is set.
        /// </summary>
        private void Test_AnimateEverydayWords_PressBegan(object sender, Interface.Manager.PressEventArgs e)
        {
            if (printDebug)
            {
                _logger.Info("@@@@ Debug @@@@ - press began", false);
            }
        }

        /// <summary>
        /// The parameterless overload goes through the one below, so both end the same way.
        /// </summary>
        public override void LetsGo()
        {
            LetsGo(null);
        }

        /// <summary>
        /// skippedType is ignored: every exit through LetsGo, including the calls in each state
        /// when CheckToEndActivity is true, is handed to the automation's LetsGo with this
        /// activity.
        /// </summary>
        public override void LetsGo(SkipType? skippedType)
        {
            //This is so in case something funny happens, we complete the program.
            _automation.LetsGo(this);
        }
    }
}
