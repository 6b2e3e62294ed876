/*
 * Drives the MonsterBlend activity through scripted play for automated testing, wrapping each of
 * its states by the numbers in StateId. SetFlow registers the expected flow keys for the test
 * mode, and the drag states add more at run time depending on which item they drag: the target
 * first in GamplaySyncFree, a distractor first otherwise. _automation.State is shared:
 * ClickAndRelease uses it as its click, move and release step counter, RockState uses it as a
 * phase marker, and several states zero it before a new drag. _currentRockClickedIndex carries
 * across MoveMonsterState and RockState, and EndState posts the result once before handing control
 * back.
 */
using System;


using Lanvania.Automation;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.Sprites;

namespace SelvoVel.Test_MonsterBlend
{
    /// <summary>
    /// Registers this test for the GamplayAll, GamplaySyncFree and GamplaySyncBlock test modes.
    /// </summary>
    [AutomationModeAttribute(TestModes.GamplayAll, 1, true)]
    [AutomationModeAttribute(TestModes.GamplaySyncFree, true)]
    [AutomationModeAttribute(TestModes.GamplaySyncBlock, true)]
    [AutomationActivityTestAttribute]
    
    public class Test_MonsterBlend : MonsterBlend.MonsterBlend
    {
        /// <summary>
        /// MonsterBlend's state numbers, by the names this test gives them; RewardScreenState is
        /// the framework's reward screen state.
        /// </summary>
        private static class StateId
        {
            public const int CommercialState = COMMERCIAL_STATE;
            public const int SetupState = SETUP_STATE;
            public const int SetupIntroState = SETUP_INTRO_STATE;
            public const int IntroWordsState = INTRO_WORDS_STATE;
            public const int TapMonsterState = TAP_MONSTER_STATE;
            public const int DragItemState = DRAG_ITEM_STATE;
            public const int CorrectDragState = CORRECT_DRAG_STATE;
            public const int FirstIncorrectState = FIRST_INCORRECT_DRAG_STATE;
            public const int SecondIncorrectState = SECOND_INCORRECT_DRAG_STATE;
            public const int MoveMonsterState = MOVE_MONSTER_STATE;
            public const int JumpState = JUMP_STATE;
            public const int RockState = ROCK_STATE;
            public const int PlateState = PLATE_STATE;
            public const int ForceMoveMonsterState = FORCE_MOVE_MONSTER_STATE;
            public const int MoveStageState = MOVE_STAGE_STATE;
            public const int EndState = END_STATE;
            /// <summary>
            /// Used only by the attribute on RewardScreenState.
            /// </summary>
            public const int RewardScreenState = -9999;
        }

        private readonly IAutomation _automation;
        private readonly ILogger _logger;

        /// <summary>
        /// Makes EndState post the result once; later passes call AutomationLetsGo instead.
        /// </summary>
        private bool posted = false;
        /// <summary>
        /// Starts false and is set true by the rock click in MoveMonsterState, by the target drag
        /// in FirstIncorrectState under GamplayAll, and by the flow check in SecondIncorrectState;
        /// EndState hands it to VerifyFlowAtEnd.
        /// </summary>
        private bool _passed = false;
        /// <summary>
        /// Copy of StateManager.Interaction taken before each base state runs; it is -1 until then.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// Index of the next rock to click in test_CurrentStage.Rocks; MoveMonsterState and
        /// RockState advance it, and RockState resets it to 0 after clicking the right-side zone.
        /// </summary>
        private int _currentRockClickedIndex = 0;

        public Test_MonsterBlend(ActivityDependencies dependencies, IAutomation auto, IProgressDotsFactory progressDotsFactory, IRandomFactory randomFactory) : base(dependencies, progressDotsFactory, randomFactory)
        {
            _automation = auto;
            _logger = dependencies.Logger;
            
            _automation.SetupAutomation(this, true);

            // The flow keys are filled by SetFlow only after automation setup has run with this
            // activity.
            SetFlow();
        }

        #region States
        /// <summary>This is the logic for the CommercialState state.</summary>
        [StateAttribute(StateId.CommercialState)]
        public void CommercialState()
        {
            // Non-interactive states pass their base method to EmptyAutomationState with the
            // current state and interaction, adding no scripted input.
            _automation.EmptyAutomationState(base.CommercialState, StateManager.State, StateManager.Interaction);
        }

        /// <summary>This is the logic for the SetupIntroState state.</summary>
        [StateAttribute(StateId.SetupIntroState)]
        public void SetupIntroState()
        {
            _automation.EmptyAutomationState(base.SetupIntroState, StateManager.State, StateManager.Interaction);
        }

        /// <summary>This is the logic for the IntroWordsState state.</summary>
        [StateAttribute(StateId.IntroWordsState)]
        public void IntroWordsState()
        {
            _automation.EmptyAutomationState(base.IntroWordsState, StateManager.State, StateManager.Interaction);
        }

        /// <summary>This is the logic for the SetupState state.</summary>
        [StateAttribute(StateId.SetupState)]
        public void SetupState()
        {
            _automation.EmptyAutomationState(base.SetupState, StateManager.State, StateManager.Interaction);
        }

        /// <summary>This is the logic for the TapMonsterState state.</summary>
        [StateAttribute(StateId.TapMonsterState)]
        public void TapMonsterState()
        {
            // If the automation says to end, LetsGo runs and the base state is skipped for this
            // call.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();

                return;
            }
            try
            {
                // Saved before the base state runs, so the switch acts on the interaction the
                // state started with even if the base call moves it on.
                _currentInteraction = StateManager.Interaction;

                try
                {
                    base.TapMonsterState();
                }
                catch (Exception ex)
                {
                    // Activity exceptions are logged here and the scripted input below still runs;
                    // automation failures go to the outer catch.
                    _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 3:
                        // _automation.State is the step counter that ClickAndRelease reads, so
                        // zeroing it here means the next drag starts at its click step unless
                        // another state changes it first.
                        _automation.State = 0;
                        // Each pass alternates: a held button is released, otherwise the monster's
                        // ParentRect is clicked.
                        if (_automation.Controller.IsMouseButtonPressed(0))
                        {
                            _automation.Controller.ReleaseMouseButton(0);
                        }
                        else
                        {
                            _automation.Controller.ClickOnSprite(test_Monster.ParentRect);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>This is the logic for the DragItemState state.</summary>
        [StateAttribute(StateId.DragItemState)]
        public void DragItemState()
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
                    base.DragItemState();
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
                    case 5:
                        // In GamplaySyncFree the correct item is dragged, so the keys that SetFlow
                        // adds up front for GamplayAll are added here instead; the ContainsKey
                        // check keeps repeated passes from adding them twice.
                        if (_automation.TestMode == TestModes.GamplaySyncFree)
                        {
                            if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 5)))
                            {
                                _automation.Flow.Add(string.Format("{0}.0", 5), false);

                                _automation.Flow.Add(string.Format("{0}.0", 6), false);

                                _automation.Flow.Add(string.Format("{0}.0", 7), false);

                                _automation.Flow.Add(string.Format("{0}.0", 9), false);

                                _automation.Flow.Add(string.Format("{0}.0", 10), false);
                            }

                            // Called on every pass of interaction 5, ClickAndRelease takes one
                            // step per call: click the target, move to the plate's centre, then
                            // release.
                            ClickAndRelease(test_CurrentStage.TargetIcon, test_CurrentStage.Plate);
                        }
                        else
                        {
                            // In GamplayAll and GamplaySyncBlock the first distractor is dragged
                            // and key "11.0" is expected, added only once.
                            if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 11)))
                            {
                                _automation.Flow.Add(string.Format("{0}.0", 11), false);
                            }

                            ClickAndRelease(test_CurrentStage.DistractorIcon1, test_CurrentStage.Plate);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>This is the logic for the MoveMonsterState state.</summary>
        [StateAttribute(StateId.MoveMonsterState)]
        public void MoveMonsterState()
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
                    base.MoveMonsterState();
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
                    case 2:
                        // A click still in progress is released; otherwise the rock at the current
                        // index is clicked, the index moves past it, and the run is marked passed.
                        if (_automation.Controller.IsProcessingClick)
                        {
                            _automation.Controller.ReleaseMouseButton();
                        }
                        else
                        {
                            _automation.Controller.ClickOnSprite(test_CurrentStage.Rocks[_currentRockClickedIndex++]);
                            _passed = true;
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>This is the logic for the JumpState state.</summary>
        [StateAttribute(StateId.JumpState)]
        public void JumpState()
        {
            _automation.EmptyAutomationState(base.JumpState, StateManager.State, StateManager.Interaction);
        }

        /// <summary>This is the logic for the RockState state.</summary>
        [StateAttribute(StateId.RockState)]
        public void RockState()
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
                    base.RockState();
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
                        // As in MoveMonsterState, a pass with a click in progress only releases
                        // button 0.
                        if (_automation.Controller.IsProcessingClick)
                        {
                            _automation.Controller.ReleaseMouseButton(0);
                        }
                        else
                        {
                                // State 4 marks that the rocks are done: the right-side zone is
                                // clicked and the rock index goes back to 0.
                                if (_automation.State == 4)
                                {
                                    _automation.Controller.ClickOnSprite(test_CurrentStage.RightSideClickZone); 
                                    _currentRockClickedIndex = 0;
                                }
                                else
                                {
                                    // Example: with three rocks and the index at 1 after
                                    // MoveMonsterState, two clicks here take it to 3, equal to
                                    // Rocks.Length, and State is incremented. If ClickAndRelease
                                    // had left State at 3, it becomes 4, and the next pass with no
                                    // click in progress clicks the right-side zone.
                                    _automation.Controller.ClickOnSprite(test_CurrentStage.Rocks[_currentRockClickedIndex++]);

                                    // This if has no braces and governs only the increment of
                                    // State.
                                    if (_currentRockClickedIndex == test_CurrentStage.Rocks.Length)

                                        _automation.State++;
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

        /// <summary>This is the logic for the PlateState state.</summary>
        [StateAttribute(StateId.PlateState)]
        public void PlateState()
        {
            _automation.EmptyAutomationState(base.PlateState, StateManager.State, StateManager.Interaction);
        }

        /// <summary>This is the logic for the CorrectDragState state.</summary>
        [StateAttribute(StateId.CorrectDragState)]
        public void CorrectDragState()
        {
            _automation.EmptyAutomationState(base.CorrectDragState, StateManager.State, StateManager.Interaction);
        }

        /// <summary>This is the logic for the FirstIncorrectState state.</summary>
        [StateAttribute(StateId.FirstIncorrectState)]
        public void FirstIncorrectState()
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
                    base.FirstIncorrectState();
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
                    case 2:
                        // Interaction 2 zeroes the ClickAndRelease step counter, so the drag in
                        // interactions 3 and 4 starts with a click.
                        _automation.State = 0;
                        break;
                    case 3:
                    case 4:
                        // GamplayAll now drags the target and marks the run passed; the other
                        // modes drag the second distractor and expect keys "12.0" and "13.0",
                        // added once.
                        if (_automation.TestMode == TestModes.GamplayAll)
                        {
                            ClickAndRelease(test_CurrentStage.TargetIcon, test_CurrentStage.Plate);

                            _passed = true;
                        }
                        else
                        {
                            if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 12)))
                            {
                                _automation.Flow.Add(string.Format("{0}.0", 12), false);

                                _automation.Flow.Add(string.Format("{0}.0", 13), false);
                            }
                            ClickAndRelease(test_CurrentStage.DistractorIcon2, test_CurrentStage.Plate);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>This is the logic for the SecondIncorrectState state.</summary>
        [StateAttribute(StateId.SecondIncorrectState)]
        public void SecondIncorrectState()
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
                    base.SecondIncorrectState();
                }
                catch (Exception ex)
                {
                    _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        // Reaching this state and verifying its flow at interaction 0 counts as a
                        // pass.
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);

                        _passed = true;
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>This is the logic for the ForceMoveMonsterState state.</summary>
        [StateAttribute(StateId.ForceMoveMonsterState)]
        public void ForceMoveMonsterState()
        {
            _automation.EmptyAutomationState(base.ForceMoveMonsterState, StateManager.State, StateManager.Interaction);
        }

        /// <summary>This is the logic for the MoveStageState state.</summary>
        [StateAttribute(StateId.MoveStageState)]
        public void MoveStageState()
        {
            _automation.EmptyAutomationState(base.MoveStageState, StateManager.State, StateManager.Interaction);
        }

        /// <summary>This is the logic for the EndState state.</summary>
        [StateAttribute(StateId.EndState)]
        public void EndState()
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
                    base.EndState();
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
                        // The first pass verifies the whole flow, posts the result and breaks out
                        // of the switch; later passes call AutomationLetsGo.
                        if (!posted)
                        {
                            _passed = _automation.VerifyFlowAtEnd(_passed);

                            posted = true;

                            _automation.PostFinalResult(_passed);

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

        /// <summary>This is the logic for the RewardScreenState state.</summary>
        [StateAttribute(StateId.RewardScreenState)]
        public void RewardScreenState()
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
                    base.RewardScreenState();
                }
                catch (Exception ex)
                {
                    _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    // The reward screen has no flow check; interaction 53 hands control back with
                    // AutomationLetsGo.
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
        #endregion

        #region Helpers

        /// <summary>
        /// Performs a drag one step per call, chosen by _automation.State: 0 clicks clickMeItem, 1
        /// moves the pointer to the centre of clickMeDest, and 2 releases button 0. Each step
        /// increments State, so from 3 on the call does nothing until a state sets it back to 0.
        /// </summary>
        public void ClickAndRelease(ISprite clickMeItem, ISprite clickMeDest)
        {
            switch (_automation.State)
            {
                case 0:
                    _automation.Controller.ClickOnSprite(clickMeItem);
                    _automation.State++;
                    break;
                case 1:
                    // The centre uses double division: ScreenX 100 with Width 51 gives x = 125.5,
                    // and the same rule applies to y with ScreenY and Height.
                    _automation.Controller.SetMousePosition(new Point((clickMeDest.ScreenX + clickMeDest.Width / 2d), (clickMeDest.ScreenY + clickMeDest.Height / 2d)));
                    _automation.State++;
                    break;
                case 2:
                    _automation.State++;
                    _automation.Controller.ReleaseMouseButton(0);

                    break;
            }
        }

        /// <summary>
        /// Registers the flow keys ("n.0") expected in every mode: 1, 2, 17, 16, 3, 4, 14 and 15.
        /// GamplayAll also expects 5, 6, 7, 9 and 10 from the start, which GamplaySyncFree adds
        /// only when DragItemState drags the target.
        /// </summary>
        private void SetFlow()
        {
            // Logs the DataSet and test mode the flow is built for.
            _logger.Info(string.Format(">>>>>>>>>>>>>>>>>>>>>>>> Set Flow, Dataset: ({0}), Mode: ({1}) <<<<<<<<<<<<<<<<<<<<<<<<<<", DataSet, _automation.TestMode), false);

            _automation.Flow.Add(string.Format("{0}.0", 1), false);

            _automation.Flow.Add(string.Format("{0}.0", 2), false);

            _automation.Flow.Add(string.Format("{0}.0", 17), false);

            _automation.Flow.Add(string.Format("{0}.0", 16), false);

            _automation.Flow.Add(string.Format("{0}.0", 3), false);

            _automation.Flow.Add(string.Format("{0}.0", 4), false);

            _automation.Flow.Add(string.Format("{0}.0", 14), false);

            _automation.Flow.Add(string.Format("{0}.0", 15), false);

            if (_automation.TestMode == TestModes.GamplayAll)
            {
                _automation.Flow.Add(string.Format("{0}.0", 5), false);

                _automation.Flow.Add(string.Format("{0}.0", 6), false);

                _automation.Flow.Add(string.Format("{0}.0", 7), false);

                _automation.Flow.Add(string.Format("{0}.0", 9), false);

                _automation.Flow.Add(string.Format("{0}.0", 10), false);
            }
        }
        #endregion
    }
}
