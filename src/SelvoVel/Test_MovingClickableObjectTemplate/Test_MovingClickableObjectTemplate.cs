/*
 * Runs an automated playthrough of the moving-clickable-object activity by subclassing it and
 * hiding each state method with a wrapper of the same name. Each wrapper first lets the base state
 * run, then acts on the interaction number that was current when the call began. It either checks
 * the registered flow or drives the mouse through the automation controller. During play, a cursor
 * walks the active objects and clicks them according to the test mode. At the end, a step counter
 * on the automation object checks the flow, logs, and posts the result once. Errors thrown by the
 * activity and by the automation are logged apart, so a failing step does not stop later ticks.
 */
using System;
using SelvoVel.MovingClickableObjectTemplate;
using Lanvania.Automation;
using ValneRex.Attributes;
using ValneRex.Components.MovingClickableObjectsComponent;
using ValneRex.Factory;
using ValneRex.Framework;

namespace SelvoVel.Test_MovingClickableObjectTemplate
{
    /// <summary>
    /// The three enabled modes are the ones PlayGame branches on to decide which objects to click.
    /// </summary>
    [AutomationActivityTest]
    [AutomationMode(TestModes.Normal_All, true)]
    [AutomationMode(TestModes.Normal_Mistake, true)]
    [AutomationMode(TestModes.Normal_Skip_Instructions_Mistake, true)]
    public class Test_MovingClickableObjectTemplate : Activities.MovingClickableObjectTemplate.MovingClickableObjectTemplate
    {
        /// <summary>
        /// Harness used for simulated input, flow checks, error logging and posting the final
        /// result.
        /// </summary>
        private readonly IAutomation _automation;
        /// <summary>
        /// Filled from dependencies.Logger in the constructor, not from the logger parameter that
        /// goes to the base class.
        /// </summary>
        private readonly ILogger _logger;

        // automation
        private int _currentInteraction = -1;
        /// <summary>
        /// Becomes true only after the four end steps have run; from then on EndActivity hands
        /// control back through AutomationLetsGo instead.
        /// </summary>
        private bool _posted = false;
        /// <summary>
        /// Starts true and is replaced by the value VerifyFlowAtEnd returns before it is logged and
        /// posted.
        /// </summary>
        private bool _passed = true;
        /// <summary>
        /// When true, the constructor adds a grid and a mouse indicator; as initialized here,
        /// neither is created.
        /// </summary>
        private bool _debug = false;
        /// <summary>
        /// Cursor into ActiveMovingClickableObjects. It moves on after each button release or
        /// skipped object, and wraps to 0 once it passes the end of the list.
        /// </summary>
        private int _spriteIndexToUse = 0;
        /// <summary>
        /// Used only in Normal_Skip_Instructions_Mistake to count wrong clicks made since the last
        /// correct one.
        /// </summary>
        private int _numSelectedIncorrect = 0;

        /// <summary>
        /// The base class receives every dependency except the automation object, which this
        /// subclass keeps for itself.
        /// </summary>
        public Test_MovingClickableObjectTemplate(ActivityDependencies dependencies, IAutomation auto, IMovingClickableObjectFactory movingClickableObjectFactory, IMovingClickableObjectsComponentFactory movingClickableObjectsComponentFactory, IMovingClickableObjectsComponentDataFactory movingClickableObjectsComponentDataFactory,IProgressComponentFactory progressFactory, ILogger logger, ICommonTemplateItemsFactory commonTemplateItemsFactory)
            : base (dependencies, movingClickableObjectFactory, movingClickableObjectsComponentFactory, movingClickableObjectsComponentDataFactory,progressFactory, logger, commonTemplateItemsFactory)
        {
            _automation = auto;
            _logger = dependencies.Logger;
            // Setup runs before the debug overlays and SetFlow, which both use the automation
            // object.
            _automation.SetupAutomation(this, true);
            if (_debug)
            {
                _automation.Controller.CreateGrid(this);
                _automation.Controller.CreateMouseIndicator(this);
            }
            SetFlow();
        }

        /// <summary>
        /// Here and in ShowBackgound, `new` hides the base state, and the base method is passed to
        /// EmptyAutomationState with no automated input of its own.
        /// </summary>
        [State(1)]
        public new void Initial_State()
        { _automation.EmptyAutomationState(base.Initial_State, StateManager.State, StateManager.Interaction); }

        [State(2)]
        public new void ShowBackgound()
        { _automation.EmptyAutomationState(base.ShowBackgound, StateManager.State, StateManager.Interaction); }

        /// <summary>
        /// Interaction 0 verifies the flow, and interaction 3 clicks the instruction prompt so the
        /// instructions can end.
        /// </summary>
        [State(3)]
        public new void PlayInstructions()
        {
            // Once the harness says the activity should end, LetsGo runs and the rest of the tick
            // is skipped; the same guard opens every scripted state.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                // Captured before base runs, so the switch acts on the interaction this tick
                // started in rather than one the base state may have moved to.
                _currentInteraction = StateManager.Interaction;
                // The inner try logs activity faults separately, so the automation switch still
                // runs after the base state throws.
                try { base.PlayInstructions(); }
                catch (Exception ex) { _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }
                switch (_currentInteraction)
                {
                    case 0:
                        { _automation.VerifyFlow(StateManager.State, _currentInteraction); break; }
                    // A click spans two ticks: if a click is in progress, button 0 is released;
                    // otherwise the hitbox is clicked. Nothing happens while the instruction set,
                    // component or hitbox is null.
                    case 3: //need to click on the prompt for the instruction to end
                        {
                            if (test_instructionSet != null && test_instructionComponent != null && test_instructionComponent.Test_Hitbox != null)
                                if (_automation.Controller.IsProcessingClick)
                                    _automation.Controller.ReleaseMouseButton(0, true);
                                else _automation.Controller.ClickOnSprite(test_instructionComponent.Test_Hitbox, true);
                            break;
                        }
                }
            }
            catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
        }

        /// <summary>
        /// Interaction 1 performs at most one mouse action per tick on the active moving objects.
        /// </summary>
        [State(4)]
        public new void PlayGame()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                _currentInteraction = StateManager.Interaction;
                try { base.PlayGame(); }
                catch (Exception ex) { _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }
                switch (_currentInteraction)
                {
                    case 0:
                        { _automation.VerifyFlow(StateManager.State, _currentInteraction); break; }
                    case 1:
                        {
                            // After a release, the cursor moves on so that the same object is not
                            // clicked twice in a row.
                            if (_automation.Controller.IsProcessingClick)
                            {
                                _automation.Controller.ReleaseMouseButton(0, true);
                                _spriteIndexToUse++;
                            }
                            else
                            {
                                // Past the end of the list, the cursor is reset to 0. With 3
                                // active objects, an index of 3 wraps back to the first object on
                                // the next tick.
                                if (_spriteIndexToUse < this.test_movingClickableObjectsComponent.LaunchPadManager.ActiveMovingClickableObjects.Count)
                                {
                                    // Only objects whose location lies within x 10–750 and y
                                    // 10–450 are candidates. For example, an object at (800, 200)
                                    // is skipped and the cursor advances.
                                    if (this.test_movingClickableObjectsComponent.LaunchPadManager.ActiveMovingClickableObjects[_spriteIndexToUse].Location.IsYBetween(10, 450) && this.test_movingClickableObjectsComponent.LaunchPadManager.ActiveMovingClickableObjects[_spriteIndexToUse].Location.IsXBetween(10, 750))
                                    {
                                        // The three mode checks are separate ifs, but only the one
                                        // matching TestMode runs. Normal_All clicks only objects
                                        // that are correct and clickable.
                                        if (_automation.TestMode == TestModes.Normal_All)
                                        {
                                            if (this.test_movingClickableObjectsComponent.LaunchPadManager.ActiveMovingClickableObjects[_spriteIndexToUse].IsCorrect && this.test_movingClickableObjectsComponent.LaunchPadManager.ActiveMovingClickableObjects[_spriteIndexToUse].HitBox.IsClickable)
                                            { _automation.Controller.ClickOnSprite(this.test_movingClickableObjectsComponent.LaunchPadManager.ActiveMovingClickableObjects[_spriteIndexToUse].HitBox, true); }
                                            else
                                                _spriteIndexToUse++;
                                        }
                                        // Normal_Mistake clicks only objects that are incorrect
                                        // and clickable.
                                        if (_automation.TestMode == TestModes.Normal_Mistake)
                                        {
                                            if (!this.test_movingClickableObjectsComponent.LaunchPadManager.ActiveMovingClickableObjects[_spriteIndexToUse].IsCorrect && this.test_movingClickableObjectsComponent.LaunchPadManager.ActiveMovingClickableObjects[_spriteIndexToUse].HitBox.IsClickable)
                                            { _automation.Controller.ClickOnSprite(this.test_movingClickableObjectsComponent.LaunchPadManager.ActiveMovingClickableObjects[_spriteIndexToUse].HitBox, true); }
                                            else
                                                _spriteIndexToUse++;
                                        }

                                        // This mode makes two wrong clicks, then one right click
                                        // that resets the count. Trace: 0 becomes 1 and then 2
                                        // after wrong clicks; a correct click returns it to 0.
                                        if (_automation.TestMode == TestModes.Normal_Skip_Instructions_Mistake)
                                        {
                                            if (_numSelectedIncorrect < 2)
                                            {
                                                if (!this.test_movingClickableObjectsComponent.LaunchPadManager.ActiveMovingClickableObjects[_spriteIndexToUse].IsCorrect && this.test_movingClickableObjectsComponent.LaunchPadManager.ActiveMovingClickableObjects[_spriteIndexToUse].HitBox.IsClickable)
                                                {
                                                    _automation.Controller.ClickOnSprite(this.test_movingClickableObjectsComponent.LaunchPadManager.ActiveMovingClickableObjects[_spriteIndexToUse].HitBox, true);
                                                    _numSelectedIncorrect++;
                                                }
                                                else _spriteIndexToUse++;
                                            }
                                            else
                                            {
                                                if (this.test_movingClickableObjectsComponent.LaunchPadManager.ActiveMovingClickableObjects[_spriteIndexToUse].IsCorrect && this.test_movingClickableObjectsComponent.LaunchPadManager.ActiveMovingClickableObjects[_spriteIndexToUse].HitBox.IsClickable)
                                                {
                                                    _automation.Controller.ClickOnSprite(this.test_movingClickableObjectsComponent.LaunchPadManager.ActiveMovingClickableObjects[_spriteIndexToUse].HitBox, true);
                                                    _numSelectedIncorrect = 0;
                                                }
                                                else
                                                    _spriteIndexToUse++;
                                            }
                                        }
                                    }
                                    else
                                        _spriteIndexToUse++;
                                }
                                else
                                    _spriteIndexToUse = 0;
                            }
                            break;
                        }
                }
            }
            catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }

        }

        /// <summary>
        /// Interaction 2 runs the closing sequence one step per tick until the result is posted.
        /// </summary>
        [State(5)]
        public new void EndActivity()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                _currentInteraction = StateManager.Interaction;
                try { base.EndActivity(); }
                catch (Exception ex) { _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }
                switch (_currentInteraction)
                {
                    case 0:
                        { _automation.VerifyFlow(StateManager.State, _currentInteraction); break; }
                    // _automation.State orders the steps 0 to 3: verify, log, post, mark as
                    // posted. Each call performs exactly one step.
                    case 2:
                        {
                            if (!_posted)
                            {
                                switch (_automation.State)
                                {
                                    case 0:
                                        {
                                            // The current _passed is passed in, and whatever
                                            // VerifyFlowAtEnd returns is taken as the final
                                            // result.
                                            _passed = _automation.VerifyFlowAtEnd(_passed);
                                            _automation.State++;
                                            break;
                                        }
                                    case 1:
                                        {
                                            _logger.Info("Final result: " + _passed + ", TestMode: " + _automation.TestMode + ", Dataset: " + DataSet, false);
                                            _automation.State++;
                                            break;
                                        }
                                    case 2:
                                        {
                                            _automation.PostFinalResult(_passed);
                                            _automation.State++;
                                            break;
                                        }
                                    case 3:
                                        {
                                            // State is not advanced here, so once _posted is set,
                                            // later ticks reach AutomationLetsGo.
                                            _posted = true;
                                            break;
                                        }
                                }
                            }
                            else { _automation.AutomationLetsGo(this); }
                            break;
                        }
                }
            }
            catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
        }

        /// <summary>
        /// Only interaction 53 of the reward screen is acted on, and it hands control back through
        /// AutomationLetsGo.
        /// </summary>
        [State(-9999)]
        public new void RewardScreenState()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                _currentInteraction = StateManager.Interaction;
                try { base.RewardScreenState(); }
                catch (Exception ex) { _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }
                switch (_currentInteraction)
                {
                    case 53:
                        { _automation.AutomationLetsGo(this); break; }
                }
            }
            catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
        }


        /// <summary>
        /// Registers five flow keys, "1.0" to "5.0", each starting false; the number is joined to
        /// ".0" as a string, so 1 + ".0" gives "1.0". These match the state.interaction form given
        /// to VerifyFlow at interaction 0.
        /// </summary>
        private void SetFlow()
        {
            _automation.Flow.Add(1 + ".0", false);
            _automation.Flow.Add(2 + ".0", false);
            _automation.Flow.Add(3 + ".0", false);
            _automation.Flow.Add(4 + ".0", false);
            _automation.Flow.Add(5 + ".0", false);
        }
    }
}
