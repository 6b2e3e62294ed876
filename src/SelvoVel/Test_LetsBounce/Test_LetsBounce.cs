/*
 * Automates the LetsBounce activity in three test modes, Words, Sounds and Blends, each enabled by
 * an attribute. Splash, Word and Correct pass their base code to EmptyAutomationState. Sound,
 * Incorrect, Blend, Outro and Reward run the base state first and then act on the interaction read
 * before it. The counter _incorrectAnswerCount, shared by SoundState and IncorrectState, sets
 * which card is clicked: Words picks card test_soundIndex, while Sounds and Blends first click
 * other cards before that one, and BlendState resets the counter for the next round. OutroState
 * checks the flow and posts the result over several calls, and the reward screen leaves at
 * interaction 53.
 */
using System;
using SelvoVel.LetsBounce;
using ValneRex.Attributes;
using Lanvania.Automation.Interface;
using Lanvania.Automation;

namespace SelvoVel.Test_LetsBounce
{
    [AutomationActivityTest]
    [AutomationMode(TestModes.Words, true)]
    [AutomationMode(TestModes.Sounds, true)]
    [AutomationMode(TestModes.Blends, true)]
    public partial class Test_LetsBounce : Activities.LetsBounce.LetsBounce
    {
        /// <summary>
        /// The interactions of LetsBounce's states that this test acts on: each state's first, the
        /// step that enables the cards and the wait after it, the outro's wait and the reward
        /// screen's exit.
        /// </summary>
        private static class Interaction
        {
            public const int Init = 0;
            public const int Show_Sound_Buttons = 2;
            public const int Get_Response = 3;
            /// <summary>
            /// Continue shares the value 2 with Show_Sound_Buttons; only OutroState tests Continue,
            /// and only SoundState and IncorrectState test Show_Sound_Buttons.
            /// </summary>
            public const int Continue = 2;
            public const int Automation_LetsGo = 53;
        }

        /// <summary>
        /// LetsBounce's state numbers, by the names this test gives them; Reward is the
        /// framework's reward screen state.
        /// </summary>
        private static class State
        {
            /// <summary>
            /// Each state number comes from the base activity's constants, so these follow any
            /// change there.
            /// </summary>
            public const int Splash = SPLASH_STATE;
            public const int Word = WORD_STATE;
            public const int Sound = SOUND_STATE;
            public const int Correct = CORRECT_STATE;
            public const int Incorrect = INCORRECT_STATE;
            public const int Blend = BLEND_STATE;
            public const int Outro = OUTRO_STATE;
            public const int Reward = -9999;
        }

        private readonly IAutomation _automation;
        private readonly ValneRex.Framework.ILogger _logger;
        /// <summary>
        /// -1 matches no interaction case until a state method stores the current interaction.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// A step counter rather than a tally: its value picks which card the next SoundState or
        /// IncorrectState call clicks, running 0 to 6 in Sounds mode and 0 to 3 in Blends.
        /// </summary>
        private int _incorrectAnswerCount;
        /// <summary>
        /// Raised in Sounds mode at step 3 and set to 1 in Blends at step 0; BlendState reads it to
        /// decide whether to reset both counters.
        /// </summary>
        private int _anwserCount;
        private readonly IAutomationDetector _automationDetector;
        private bool _posted = false;
        private bool _passed = true;
        /// <summary>
        /// With _debug left false the constructor creates no grid or mouse indicator.
        /// </summary>
        private bool _debug = false;

        /// <summary>
        /// SetupAutomation is called before SetFlow, which reads TestMode to decide which states
        /// the flow expects.
        /// </summary>
        public Test_LetsBounce(ActivityDependencies dependencies, IAutomation auto, IAutomationDetector automationDetector) : base(dependencies)
        {
            _automation = auto;
            _logger = dependencies.Logger;
            _automation.SetupAutomation(this, true);
            _automationDetector = automationDetector;

            if (_debug)
            {
                _automation.Controller.CreateGrid(this);
                _automation.Controller.CreateMouseIndicator(this);
            }

            SetFlow();
        }

        [State((int)State.Splash)]
        public void SplashState()
        {
            _automation.EmptyAutomationState(base.SplashState, StateManager.State, StateManager.Interaction);
        }

        [State((int)State.Word)]
        public void WordState()
        {
            _automation.EmptyAutomationState(base.WordState, StateManager.State, StateManager.Interaction);
        }

        [State((int)State.Sound)]
        public void SoundState()
        {
            // When the automation asks to end the activity, LetsGo runs in place of both the base
            // state and the test step.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    // Activity errors are logged and the test step below still runs; errors in the
                    // test step go to the outer catch as automation errors.
                    try
                    {
                        base.SoundState();
                    }
                    catch (Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }

                    switch (_currentInteraction)
                    {
                        case (int)Interaction.Init:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case (int)Interaction.Show_Sound_Buttons:
                        {
                            // Words mode clicks the card at test_soundIndex on every pass and
                            // leaves both counters unused.
                            if (_automation.TestMode == TestModes.Words)
                            {
                                _automation.Controller.ClickOnSprite(test_bouncers[test_soundIndex].Card);
                            }

                            // Sounds mode spreads its clicks over SoundState and IncorrectState by
                            // the counter. Here 0 clicks test_soundIndex + 1 and becomes 1.
                            // IncorrectState then goes 1 → 2 (index + 2) and 2 → 3 (index). Back
                            // here, 3 clicks index - 1, counts an answer and becomes 4.
                            // IncorrectState goes 4 → 5 (index + 1) and 5 → 6 (index), and here 6
                            // clicks index with no further change.
                            if (_automation.TestMode == TestModes.Sounds)
                            {
                                // These ifs are not chained with else, but each value they set (1
                                // or 4) matches no later check, so one call clicks at most one
                                // card. Across both states test_soundIndex - 1 and + 2 must be
                                // valid indices into test_bouncers; an out-of-range index ends in
                                // the outer catch.
                                if (_incorrectAnswerCount == 0)
                                {
                                    _automation.Controller.ClickOnSprite(test_bouncers[test_soundIndex + 1].Card);
                                    _incorrectAnswerCount = 1;
                                }

                                if (_incorrectAnswerCount == 3)
                                {
                                    _automation.Controller.ClickOnSprite(test_bouncers[test_soundIndex - 1].Card);
                                    _anwserCount++;
                                    _incorrectAnswerCount = 4;
                                }

                                if (_incorrectAnswerCount == 6)
                                {
                                    _automation.Controller.ClickOnSprite(test_bouncers[test_soundIndex].Card);
                                }
                            }

                            // Step 0 clicks test_soundIndex + 1, sets the counter to 1 and
                            // _anwserCount to 1 so BlendState later resets both; step 2 clicks
                            // test_soundIndex, and other values such as 1 or 3 click nothing here.
                            if (_automation.TestMode == TestModes.Blends)
                            {
                                if (_incorrectAnswerCount == 0)
                                {
                                    _automation.Controller.ClickOnSprite(test_bouncers[test_soundIndex + 1].Card);
                                    _incorrectAnswerCount = 1;
                                    _anwserCount = 1;
                                }

                                if (_incorrectAnswerCount == 2)
                                {
                                    _automation.Controller.ClickOnSprite(test_bouncers[test_soundIndex].Card);
                                }
                            }
                            break;
                        }
                        case (int)Interaction.Get_Response:
                        {
                            // Need to release mouse button if we end test gracefully - normally
                            // this will be automatically done with the click handler but we don't
                            // want automation framework to depend on such a strict order to release
                            // the mouse button
                            if (_automation.Controller.IsProcessingClick)
                            {
                                _automation.Controller.ReleaseMouseButton(0, true);
                            }
                            break;
                        }
                    }
                }
                catch (Exception e) { _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction); }
            }
        }

        [State((int)State.Correct)]
        public void CorrectState()
        {
            _automation.EmptyAutomationState(base.CorrectState, StateManager.State, StateManager.Interaction);
        }

        [State((int)State.Incorrect)]
        public void IncorrectState()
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
                        base.IncorrectState();
                    }
                    catch (Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }

                    switch (_currentInteraction)
                    {
                        case (int)Interaction.Init:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case (int)Interaction.Show_Sound_Buttons:
                        {
                            // Each branch clicks one card and moves the counter one step; values
                            // with no branch here (0, 3, 6) click nothing.
                            if (_automation.TestMode == TestModes.Sounds)
                            {
                                if (_incorrectAnswerCount == 1)
                                {
                                    _automation.Controller.ClickOnSprite(test_bouncers[test_soundIndex + 2].Card);
                                    _incorrectAnswerCount = 2;
                                }
                                else if (_incorrectAnswerCount == 2)
                                {
                                    _automation.Controller.ClickOnSprite(test_bouncers[test_soundIndex].Card);
                                    _incorrectAnswerCount = 3;
                                }
                                else if (_incorrectAnswerCount == 4)
                                {
                                    _automation.Controller.ClickOnSprite(test_bouncers[test_soundIndex + 1].Card);
                                    _incorrectAnswerCount = 5;
                                }
                                else if (_incorrectAnswerCount == 5)
                                {
                                    _automation.Controller.ClickOnSprite(test_bouncers[test_soundIndex].Card);
                                    _incorrectAnswerCount = 6;
                                }
                            }

                            // At step 1 and again at step 2 the card at test_soundIndex is
                            // clicked, moving the counter to 2 and then 3. SoundState clicks only
                            // at 0 and 2, so a counter of 3 clicks nowhere until BlendState resets
                            // it.
                            if (_automation.TestMode == TestModes.Blends)
                            {
                                if (_incorrectAnswerCount == 1)
                                {
                                    _automation.Controller.ClickOnSprite(test_bouncers[test_soundIndex].Card);
                                    _incorrectAnswerCount = 2;
                                }
                                else if (_incorrectAnswerCount == 2)
                                {
                                    _automation.Controller.ClickOnSprite(test_bouncers[test_soundIndex].Card);
                                    _incorrectAnswerCount = 3;
                                }
                            }
                            break;
                        }
                        case (int)Interaction.Get_Response:
                        {
                            // Need to release mouse button if we end test gracefully - normally
                            // this will be automatically done with the click handler but we don't
                            // want automation framework to depend on such a strict order to release
                            // the mouse button
                            if (_automation.Controller.IsProcessingClick)
                            {
                                _automation.Controller.ReleaseMouseButton(0, true);
                            }
                            break;
                        }
                    }
                }
                catch (Exception e) { _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction); }
            }
        }

        [State((int)State.Blend)]
        public void BlendState()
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
                        base.BlendState();
                    }
                    catch (Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }

                    switch (_currentInteraction)
                    {
                        case (int)Interaction.Init:
                        {
                            // VerifyFlow runs first, then the counters are reset for the next
                            // round: in Sounds when _anwserCount is 3 or less, in Blends only when
                            // it is exactly 1. Example: a Sounds round that passed step 3 leaves
                            // _anwserCount at 1, so both go back to 0 and the next SoundState
                            // clicks test_soundIndex + 1 again.
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            if ((_automation.TestMode == TestModes.Sounds) && (_anwserCount <= 3))
                            {
                                _incorrectAnswerCount = 0;
                                _anwserCount = 0;
                            }
                            if ((_automation.TestMode == TestModes.Blends) && (_anwserCount == 1))
                            {
                                _incorrectAnswerCount = 0;
                                _anwserCount = 0;
                            }
                            break;
                        }
                    }
                }
                catch (Exception e) { _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction); }
            }
        }

        [State((int)State.Outro)]
        public void OutroState()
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
                        base.OutroState();
                    }
                    catch (Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }

                    switch (_currentInteraction)
                    {
                        case (int)Interaction.Init:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // The Continue steps below use _automation.State as their stage
                            // counter, and this constructor does not set it itself, so this reset
                            // at Outro's first interaction starts them at stage 0.
                            _automation.State = 0;
                            // Runs at Outro's first interaction, so any animation setup happens
                            // once the activity reaches its outro.
                            AccountForRandomAnimations();
                            break;
                        case (int)Interaction.Continue:
                        {
                            // Each call at Continue does one stage and advances _automation.State:
                            // 0 folds the flow check into _passed, 1 logs the result and data set,
                            // 2 posts it, 3 sets _posted. AutomationLetsGo runs only on the call
                            // after that, so leaving takes at least five calls at this
                            // interaction.
                            if (!_posted)
                            {
                                switch (_automation.State)
                                {
                                    case 0:
                                        _passed = _automation.VerifyFlowAtEnd(_passed);
                                        _automation.State++;
                                        break;
                                    case 1:
                                        _logger.Info("Final result: " + _passed + " Dataset: " + DataSet, false);
                                        _automation.State++;
                                        break;
                                    case 2:
                                        _automation.PostFinalResult(_passed);
                                        _automation.State++;
                                        break;
                                    case 3:
                                        _posted = true;
                                        break;
                                }
                            }
                            else
                                _automation.AutomationLetsGo(this);
                            break;
                        }
                    }
                }
                catch (Exception e) { _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction); }
            }
        }

        [State((int)State.Reward)]
        public void RewardScreenState()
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
                        base.RewardScreenState();
                    }
                    catch (Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }

                    switch (_currentInteraction)
                    {
                        // The test acts on the reward screen only at interaction 53, where it
                        // leaves the activity; other interactions run just the base state.
                        case (int)Interaction.Automation_LetsGo:
                            _automation.AutomationLetsGo(this);
                            break;
                    }
                }
                catch (Exception e) { _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction); }
            }
        }

        /// <summary>
        /// Keys are "state.0" for each expected state, all starting false. Incorrect is added only
        /// in Sounds and Blends, the modes whose SoundState clicks a card other than
        /// test_soundIndex; Words clicks only that card.
        /// </summary>
        private void SetFlow()
        {
            _automation.Flow.Add(string.Format("{0}.0", State.Splash), false);
            _automation.Flow.Add(string.Format("{0}.0", State.Word), false);
            _automation.Flow.Add(string.Format("{0}.0", State.Sound), false);
            _automation.Flow.Add(string.Format("{0}.0", State.Correct), false);
            _automation.Flow.Add(string.Format("{0}.0", State.Blend), false);
            _automation.Flow.Add(string.Format("{0}.0", State.Outro), false);

            if ((_automation.TestMode == TestModes.Sounds) || (_automation.TestMode == TestModes.Blends))
            {
                _automation.Flow.Add(string.Format("{0}.0", State.Incorrect), false);
            }
        }
        /// <summary>
        /// Outside GUI mode this sets up 24 animations, bounce_1_1 to bounce_6_3 and sad_1 to
        /// sad_6, each disposed as soon as it is created since every using block is empty; in GUI
        /// mode it does nothing.
        /// </summary>
        private void AccountForRandomAnimations()
        {
            if (!_automationDetector.IsGUIMode)
            {
                using(InitializeAnimation("bounce_1_1", null, true))
                {
                }
                using(InitializeAnimation("bounce_1_2", null, true))
                {
                }
                using(InitializeAnimation("bounce_1_3", null, true))
                {
                }
                using(InitializeAnimation("bounce_2_1", null, true))
                {
                }
                using(InitializeAnimation("bounce_2_2", null, true))
                {
                }
                using(InitializeAnimation("bounce_2_3", null, true))
                {
                }
                using(InitializeAnimation("bounce_3_1", null, true))
                {
                }
                using(InitializeAnimation("bounce_3_2", null, true))
                {
                }
                using(InitializeAnimation("bounce_3_3", null, true))
                {
                }
                using(InitializeAnimation("bounce_4_1", null, true))
                {
                }
                using(InitializeAnimation("bounce_4_2", null, true))
                {
                }
                using(InitializeAnimation("bounce_4_3", null, true))
                {
                }
                using(InitializeAnimation("bounce_5_1", null, true))
                {
                }
                using(InitializeAnimation("bounce_5_2", null, true))
                {
                }
                using(InitializeAnimation("bounce_5_3", null, true))
                {
                }
                using(InitializeAnimation("bounce_6_1", null, true))
                {
                }
                using(InitializeAnimation("bounce_6_2", null, true))
                {
                }
                using(InitializeAnimation("bounce_6_3", null, true))
                {
                }
                using(InitializeAnimation("sad_1", null, true))
                {
                }
                using(InitializeAnimation("sad_2", null, true))
                {
                }
                using(InitializeAnimation("sad_3", null, true))
                {
                }
                using(InitializeAnimation("sad_4", null, true))
                {
                }
                using(InitializeAnimation("sad_5", null, true))
                {
                }
                using(InitializeAnimation("sad_6", null, true))
                {
                }
            }
        }
    }
}
