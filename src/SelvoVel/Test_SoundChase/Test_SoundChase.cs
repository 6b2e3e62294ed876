/*
 * Automates the SoundChase activity for testing. Each [State] method runs the base activity state,
 * then acts at fixed interaction numbers: it checks flow checkpoints at interaction 0, presses and
 * releases sound buttons and the throttle, and answers right or wrong according to the test mode.
 * answerCorrect and answerIncorrect alternate on each call between pressing a sprite and releasing
 * the mouse, tracked by _isDone and _soundCount. setFlow builds the expected checkpoints for the
 * mode, and Back mode adds its checkpoints during play. State 8 verifies and posts the final
 * result once.
 */
using System;
using SelvoVel.SoundChase;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using ValneRex.Attributes;
using ValneRex.Framework;
using ValneRex.Sprites;

namespace SelvoVel.Test_SoundChase
{
    /// <summary>
    /// Runs in Normal, FailTest and CompletionParcipation modes. The answer steps also handle Back
    /// mode.
    /// </summary>
    [AutomationActivityTest]
    [AutomationMode(TestModes.Normal)]
    [AutomationMode(TestModes.FailTest)]
    [AutomationMode(TestModes.CompletionParcipation)]
    public class Test_SoundChase : SoundChase.SoundChase
    {
        private readonly IAutomation _automation;
        private readonly ILogger _logger;
        
        /// <summary>
        /// Copied before the base state runs, so each switch acts on the interaction that was
        /// current when the state method was entered.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// True once the mouse has been released and the next press is due; false while a press is
        /// outstanding.
        /// </summary>
        private bool _isDone = false;
        private bool _passed = true;
        /// <summary>
        /// Guards state 8 at interaction 24, so the flow is verified and the result posted only on
        /// the first call there.
        /// </summary>
        private bool _posted = false;
        /// <summary>
        /// Counts the sound-button releases in the current answer and indexes the next button to
        /// press. It is reset to 0 whenever the first button is pressed.
        /// </summary>
        private int _soundCount = 0;
        /// <summary>
        /// Incremented on each call that sees state 3 at interaction 1. CompletionParcipation
        /// answers correctly only while it equals 1.
        /// </summary>
        private int _questionCount = 0;

        public Test_SoundChase(ActivityDependencies dependencies, IAutomation auto) : base(dependencies)
        {
            _automation = auto;
            _logger = dependencies.Logger;
            _automation.SetupAutomation(this, true);
            // Clears any existing checkpoints and installs this mode's set.
            setFlow();
        }

        [State(1)]
        public void State1()
        {
            // States 1, 4 and 5 need no automation steps. EmptyAutomationState receives the base
            // state method along with the current state and interaction.
            _automation.EmptyAutomationState(base.State1, StateManager.State, StateManager.Interaction);
        }

        [State(2)]
        public void State2()
        {
            if(_automation.CheckToEndActivity())
                LetsGo();
            else
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.State2();
                    }
                    catch (Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }
                    
                    switch (_currentInteraction)
                    {
                        // Interaction 0 is where each state checks its flow checkpoint.
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        // Presses and holds the throttle at interaction 7, and releases it at
                        // interaction 8.
                        case 7:
                            _automation.Controller.ClickOnSprite(ThrottleCorrectHighlight, true);
                            break;
                        case 8:
                            _automation.Controller.ReleaseMouseButton(0);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
        }

        [State(3)]
        public void State3()
        {
            if(_automation.CheckToEndActivity())
                LetsGo();
            else
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.State3();
                    }
                    catch (Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }
                    
                    switch (_currentInteraction)
                    {
                        case 0:
                            _logger.Debug("@@@ Scripting @@@ Current Question Word: " + CurrentSoundChaseQuestion.Word);
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 1:
                            _questionCount++;
                            break;
                        // Starts an answer by pressing the first sound button; answerCorrect or
                        // answerIncorrect later releases it.
                        case 5:
                            _soundCount = 0;
                            _automation.Controller.ClickOnSprite(Buttons[0].CurrentlyShowingButton, true);
                            _isDone = false;
                            break;
                        // FailTest always answers wrong, Normal always right, and
                        // CompletionParcipation right only on the first question. Back asks
                        // GetAnswer for the word and registers the checkpoint its outcome should
                        // reach: 5.0 for correct, 6.0 for wrong.
                        case 6:
                            if(_automation.TestMode == TestModes.FailTest)
                            {
                                answerIncorrect();
                            }
                            else if(_automation.TestMode == TestModes.Normal)
                            {
                                answerCorrect();
                            }
                            else if(_automation.TestMode == TestModes.CompletionParcipation)
                            {
                                if(_questionCount == 1)
                                {
                                    answerCorrect();
                                }
                                else
                                {
                                    answerIncorrect();
                                }
                            }
                            else if (_automation.TestMode == TestModes.Back)
                            {
                                if (_automation.GetAnswer(CurrentSoundChaseQuestion.Word))
                                {
                                    // Checked first, so a repeated question does not add the key a
                                    // second time.
                                    if (!_automation.Flow.ContainsKey(string.Format("{0}.{1}", 5, 0)))
                                        _automation.Flow.Add(string.Format("{0}.{1}", 5, 0), false);
                                    answerCorrect();
                                }
                                else
                                {
                                    if (!_automation.Flow.ContainsKey(string.Format("{0}.{1}", 6, 0)))
                                        _automation.Flow.Add(string.Format("{0}.{1}", 6, 0), false);
                                    answerIncorrect();
                                }
                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
        }
        
        [State(4)]
        public void State4()
        {
            _automation.EmptyAutomationState(base.State4, StateManager.State, StateManager.Interaction);
        }

        [State(5)]
        public void State5()
        {
            _automation.EmptyAutomationState(base.State5, StateManager.State, StateManager.Interaction);
        }

        [State(6)]
        public void State6()
        {
            if(_automation.CheckToEndActivity())
                LetsGo();
            else
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.State6();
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
                        // If a click is still being processed, release it and mark the answer
                        // ready for the next press. Otherwise start a fresh answer with the first
                        // sound button.
                        case 7:
                            if (_automation.Controller.IsProcessingClick)
                            {
                                _automation.Controller.ReleaseMouseButton(0);
                                _isDone = true;
                            }
                            else
                            {
                                _soundCount = 0;
                                _automation.Controller.ClickOnSprite(Buttons[0].CurrentlyShowingButton, true);
                                _isDone = false;
                            }
                            break;
                        // FailTest and CompletionParcipation answer wrong here. Back uses
                        // GetAnswer and registers 5.0 or 7.0. Normal has no branch here, and its
                        // flow has no 6.0 checkpoint.
                        case 8:
                            if(_automation.TestMode == TestModes.FailTest)
                            {
                                answerIncorrect();
                            }
                            else if(_automation.TestMode == TestModes.CompletionParcipation)
                            {
                                answerIncorrect();
                            }
                            else if(_automation.TestMode == TestModes.Back)
                            {
                                if (_automation.GetAnswer(CurrentSoundChaseQuestion.Word))
                                {
                                    if (!_automation.Flow.ContainsKey(string.Format("{0}.{1}", 5, 0)))
                                        _automation.Flow.Add(string.Format("{0}.{1}", 5, 0), false);
                                    answerCorrect();
                                }
                                else
                                {
                                    if (!_automation.Flow.ContainsKey(string.Format("{0}.{1}", 7, 0)))
                                        _automation.Flow.Add(string.Format("{0}.{1}", 7, 0), false);
                                    answerIncorrect();
                                }
                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
        }

        [State(7)]
        public void State7()
        {
            if(_automation.CheckToEndActivity())
                LetsGo();
            else
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.State7();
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
                        // Starts the answer with the first sound button. Interaction 7 then
                        // answers correctly whatever the mode.
                        case 6:
                            _soundCount = 0;
                            _automation.Controller.ClickOnSprite(Buttons[0].CurrentlyShowingButton, true);
                            _isDone = false;
                            break;
                        case 7:
                            answerCorrect();
                            break;
                    }
                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
        }

        [State(8)]
        public void State8()
        {
            if(_automation.CheckToEndActivity())
                LetsGo();
            else
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.State8();
                    }
                    catch (Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }
                    
                    switch (_currentInteraction)
                    {
                        // CompletionParcipation skips the check here and checks at interaction 7
                        // instead (key 8.7). Back registers 8.0 after the check, if the key is not
                        // already present.
                        case 0:
                            if(_automation.TestMode != TestModes.CompletionParcipation)
                                _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            if (_automation.TestMode == TestModes.Back)
                            {
                                if (!_automation.Flow.ContainsKey(string.Format("{0}.{1}", 8, 0)))
                                    _automation.Flow.Add(string.Format("{0}.{1}", 8, 0), false);
                            }
                            break;

                        case 7:
                            if (_automation.TestMode == TestModes.CompletionParcipation)
                                _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        // The first call here verifies the whole flow and posts the result; any
                        // later call at this interaction ends the activity.
                        case 24:
                            if (!_posted)
                            {
                                _posted = true;
                                _passed = _automation.VerifyFlowAtEnd(_passed);
                                _logger.Info("Final result: " + _passed + " TestMode: " + _automation.TestMode + " Dataset: " + DataSet);
                                _automation.PostFinalResult(_passed);
                            }
                            else
                                _automation.AutomationLetsGo(this);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
        }
        /// <summary>
        /// Reward screen: at interaction 53 the activity is ended.
        /// </summary>
        [State(-9999)]
        public void RewardScreenState()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.RewardScreenState();
                    }
                    catch (Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case 53:
                            _automation.AutomationLetsGo(this);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
        }

        /// <summary>
        /// Alternates presses and releases. When _isDone is set, it presses the next sound button
        /// until SoundCount sounds have been released, then presses the throttle if it is enabled.
        /// Otherwise it releases the mouse and counts one sound. Example with SoundCount 2, after
        /// button 0 is pressed: release (count 1), press button 1, release (count 2), press
        /// throttle, release (count 3).
        /// </summary>
        private void answerCorrect()
        {
            if (_isDone)
            {
                if (_soundCount < CurrentSoundChaseQuestion.SoundCount)
                {
                    _automation.Controller.ClickOnSprite(Buttons[_soundCount].CurrentlyShowingButton, true);
                    _isDone = false;
                }
                else
                {
                    // If the throttle is disabled, nothing is pressed and _isDone stays true, so
                    // the next call checks again.
                    if (ThrottleCorrectHighlight.IsEnabled)
                    {
                        _automation.Controller.ClickOnSprite(ThrottleCorrectHighlight, true);
                        _isDone = false;
                    }
                }
            }
            else
            {
                _automation.Controller.ReleaseMouseButton(0);
                _isDone = true;
                _soundCount++;
            }
        }

        /// <summary>
        /// After the first sound is released, it presses the throttle at once, with no IsEnabled
        /// check. The answer is therefore submitted after one sound, whatever SoundCount is.
        /// </summary>
        private void answerIncorrect()
        {
            if (_isDone)
            {
                _automation.Controller.ClickOnSprite(ThrottleCorrectHighlight, true);
                _isDone = false;
            }
            else
            {
                _automation.Controller.ReleaseMouseButton(0);
                _isDone = true;
                _soundCount++;
            }
        }

        /// <summary>
        /// Rebuilds the expected checkpoints as "state.interaction" keys set to false. Every mode
        /// expects 1.0, 2.0, 3.0 and 5.0. CompletionParcipation adds 6.0, 7.0 and 8.7; Normal adds
        /// 8.0; FailTest adds 6.0 and 7.0. Back adds none here and registers its keys while
        /// answering.
        /// </summary>
        private void setFlow()
        {
            _automation.Flow.Clear();
            _automation.Flow.Add(string.Format("{0}.{1}", 1, 0), false);
            _automation.Flow.Add(string.Format("{0}.{1}", 2, 0), false);
            _automation.Flow.Add(string.Format("{0}.{1}", 3, 0), false);
            _automation.Flow.Add(string.Format("{0}.{1}", 5, 0), false);
            
            if(_automation.TestMode == TestModes.CompletionParcipation)
            {
                _automation.Flow.Add(string.Format("{0}.{1}", 6, 0), false);
                _automation.Flow.Add(string.Format("{0}.{1}", 7, 0), false);
                _automation.Flow.Add(string.Format("{0}.{1}", 8, 7), false);
            }

            if (_automation.TestMode == TestModes.Normal)
            {
                _automation.Flow.Add(string.Format("{0}.{1}", 8, 0), false);
            }
            else if(_automation.TestMode == TestModes.FailTest)
            {
                _automation.Flow.Add(string.Format("{0}.{1}", 6, 0), false);
                _automation.Flow.Add(string.Format("{0}.{1}", 7, 0), false);
            }
        }
    }
}
