/*
 * Runs the PutItThere activity as an automated test. Each state hides the activity's own state
 * method: it runs that method first, then acts on the interaction number that was read before the
 * call. State 2 drags the current artifact either to the first slot or to another visible slot.
 * The target is chosen by the test mode, or by GetAnswer in Random mode, and the states that
 * placement should lead to are registered in the automation flow. States 3, 4 and 5 check that the
 * activity reacted to the placement that was attempted; _correctPlacement, helperMoviePlayed and
 * initalStartingPoint carry that context between them. State 7 posts the pass or fail result once,
 * after VerifyFlowAtEnd has combined the flow record with it.
 */
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using QuaviTix;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Framework;
using ValneRex.Sprites;
using UnityEngine;


namespace SelvoVel.Test_PutItThere
{

    /// <summary>
    /// Most state methods below share one shape. When CheckToEndActivity is true they call LetsGo
    /// and do nothing else. Otherwise the base state runs in its own try, so an activity exception
    /// is logged with LogActivityError and the automation steps still run; an exception from those
    /// steps goes to LogAutomationError. The new modifier hides the base methods, and each method
    /// carries a State attribute with the number it handles.
    /// </summary>
    [AutomationActivityTest]
    [AutomationMode(TestModes.CorrectAlways)]
    [AutomationMode(TestModes.WrongAlways)]

    public class Test_PutItThere : PutItThere.PutItThere
    {
        #region members

        /// <summary>
        /// Supplies the controller that moves the pointer, the Flow table of expected states, the
        /// sub-step counter State, and the result posting used by the states.
        /// </summary>
        private readonly IAutomation _automation;
        /// <summary>
        /// Only read in FirstIncorrect, where outside GUI mode the helper video counts as played
        /// without checking playback.
        /// </summary>
        private readonly IAutomationDetector _automationDetector;
		private readonly ILogger _logger;

        /// <summary>
        /// Pointer position of the drag in progress. It starts at the artifact's center and is
        /// passed by ref to WalkToPoint on each step.
        /// </summary>
        private Point startingPoint;
        /// <summary>
        /// Target of the current drag: the center of Slots[0] for a correct placement, or of the
        /// first visible later slot for a wrong one.
        /// </summary>
        private Point destPoint;

        /// <summary>
        /// True when the current drag is aimed at the correct slot. Correct fails the test when it
        /// is false, and FirstIncorrect fails it when it is true.
        /// </summary>
        private bool _correctPlacement;
        /// <summary>
        /// Interaction number captured before the base state runs, so each switch acts on the
        /// interaction the state was entered with, even if the base call changes
        /// StateManager.Interaction.
        /// </summary>
        private int _currentInteraction = -1;

        /// <summary>
        /// Artifact Location recorded when the first drag of an attempt starts; (-1,-1) means not
        /// yet recorded. SecondIncorrect starts its corrective drag only once the artifact is back
        /// at this position. Correct and SecondIncorrect both reset it.
        /// </summary>
        private Point initalStartingPoint = new Point(-1,-1);
        /// <summary>
        /// Overall outcome, starting true. Failed checks set it false, and only the return value of
        /// VerifyFlowAtEnd can replace it afterwards.
        /// </summary>
        private bool _passed = true;
        /// <summary>
        /// Cleared at State 2 interaction 1 and set only in FirstIncorrect; SecondIncorrect fails
        /// the test if it is still false.
        /// </summary>
        private bool helperMoviePlayed = false;
        /// <summary>
        /// Makes ActivityComplete post the final result only on its first pass through interaction
        /// 2; later passes call AutomationLetsGo instead.
        /// </summary>
        private bool _posted = false;
        #endregion

        #region constructor

        /// <summary>
        /// Registers this activity with SetupAutomation, then records the states every run is
        /// expected to reach. States that depend on the placement are added later, in State 2.
        /// </summary>
        public Test_PutItThere(ActivityDependencies dependencies, IAutomation auto, IAutomationDetector automationDetector) : base(dependencies)
        {
            _automation = auto;
            _automationDetector = automationDetector;
            _logger = dependencies.Logger;

            _automation.SetupAutomation(this, true);
            SetFlow();
        }

        #endregion

        #region states

        /// <summary>
        /// No interaction-specific checks run here. The base state is handed to
        /// EmptyAutomationState together with the current state and interaction; Finale does the
        /// same.
        /// </summary>
        [State(1)]
        public new void State1()
        {
            _automation.EmptyAutomationState(base.State1, base.StateManager.State, base.StateManager.Interaction);
        }

        /// <summary>
        /// Puzzle state. Presents the child with the puzzle and any input elements such as sliders or buttons.
        /// </summary>
        [State(2)]
        public new void State2()
        {
            // When the automation asks to end the activity, LetsGo is called and the base state is
            // skipped entirely.
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {

                try
                {
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        // Wrapped separately so that an exception inside the activity is logged as
                        // an activity error and the automation switch below still runs for this
                        // interaction.
                        base.State2();
                    }
                    catch (System.Exception e)
                    {
                        _automation.LogActivityError(e, this.StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            // VerifyFlow is given the state and interaction 0, the same pair the
                            // "state.0" keys in Flow are built from.
                            _automation.VerifyFlow(base.StateManager.State, _currentInteraction);
                            break;
                        case 1:
                            // Interaction 1 resets the per-attempt context: no correct placement
                            // chosen, no helper video seen, and the sub-step counter back to 0 so
                            // interaction 11 starts with its check.
                            _correctPlacement = false;
                            helperMoviePlayed = false;

                            _logger.Info("Use correct placements? " + _correctPlacement);
                            _automation.State = 0;
                            break;

                        // Interaction 11 runs as sub-steps kept in _automation.State. Step 0
                        // checks the board once and moves to step 1. Step 1 is re-entered, and
                        // each entry either starts a drag or advances the one in progress.
                        case 11:
                            switch (_automation.State)
                            {
                                case 0:
                                    //verify stuff
                                    if (CorrectArtifacts[CurrentArtifactIndex].Visible)
                                    {
                                        _logger.Error("An Icon that should be grayed is NOT");
                                        _passed = false;
                                        _automation.TakeAndUploadFailureScreenshot();
                                    }
                                    _automation.State += 1;
                                    break;
                                case 1:
                                    // While a press is held, WalkToPoint moves startingPoint
                                    // toward destPoint on each entry. Once it returns true, the
                                    // mouse button is released.
                                    if (_automation.Controller.IsProcessingClick) // already started dragging, continue with current drag
                                    {
                                        if (_automation.Controller.WalkToPoint(ref startingPoint, destPoint, 10f, true)) // done dragging, request mouse release
                                            _automation.Controller.ReleaseMouseButton();
                                    }
                                    else    // start dragging
                                    {

                                        // With no press active, a new drag is prepared for the
                                        // test mode. The start is the artifact's center, a target
                                        // is chosen, expected states are added to Flow, and
                                        // ClickOnSprite presses on the artifact so later entries
                                        // can continue the drag.
                                        if (_automation.TestMode == TestModes.CorrectAlways)
                                        {

                                            // Records the artifact's Location, not its center,
                                            // only for the first drag of an attempt; the sentinel
                                            // check keeps later drags from overwriting it.
                                            if (initalStartingPoint == new Point(-1, -1))
                                                initalStartingPoint = Artifacts[CurrentArtifactIndex].Location;

                                            startingPoint = _automation.Controller.GetCenterPoint(Artifacts[CurrentArtifactIndex]);
							                _correctPlacement = true;

                                            destPoint = GetLocation();
                                            _logger.Info("Moving to correct point" + destPoint);
                                            // A correct placement should lead to state 3. The
                                            // ContainsKey guard stops a second Add of the same key
                                            // when this branch runs again.
                                            if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 3)))
                                            {
                                                _automation.Flow.Add(string.Format("{0}.0", 3), false);
                                            }

                                            _automation.Controller.ClickOnSprite(Artifacts[CurrentArtifactIndex]);
                                        }

                                        if (_automation.TestMode == TestModes.WrongAlways)
                                        {

                                            if (initalStartingPoint == new Point(-1, -1))
                                                initalStartingPoint = Artifacts[CurrentArtifactIndex].Location;

                                            startingPoint = _automation.Controller.GetCenterPoint(Artifacts[CurrentArtifactIndex]);

                                            // A wrong placement is expected to pass through states
                                            // 4 and 5 and still reach state 3, because
                                            // SecondIncorrect then drags the artifact to the
                                            // correct slot. _correctPlacement stays false, as
                                            // interaction 1 left it.
                                            destPoint = GetWrongLocation();
                                            _logger.Info("Moving to wrong point" + destPoint);
                                            if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 4)))
                                            {
                                                _automation.Flow.Add(string.Format("{0}.0", 4), false);
                                            }
                                            if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 5)))
                                            {
                                                _automation.Flow.Add(string.Format("{0}.0", 5), false);
                                            }
                                            if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 3)))
                                            {
                                                _automation.Flow.Add(string.Format("{0}.0", 3), false);
                                            }
                                            _automation.Controller.ClickOnSprite(Artifacts[CurrentArtifactIndex]);
                                        }

                                        if (_automation.TestMode == TestModes.Random)
                                        {

                                            if (initalStartingPoint == new Point(-1, -1))
                                                initalStartingPoint = Artifacts[CurrentArtifactIndex].Location;

                                            startingPoint = _automation.Controller.GetCenterPoint(Artifacts[CurrentArtifactIndex]);
                                            // GetAnswer, keyed by the artifact index as a string
                                            // (index 2 asks for "2"), picks correct or wrong. A
                                            // false answer follows the WrongAlways path and
                                            // registers states 4, 5 and 3.
                                            if (_automation.GetAnswer(CurrentArtifactIndex.ToString()))
                                            {
							                    _correctPlacement = true;
                                                destPoint = GetLocation();
                                                _logger.Info("Moving to correct point" + destPoint);
                                                if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 3)))
                                                {
                                                    _automation.Flow.Add(string.Format("{0}.0", 3), false);
                                                }
                                            }
                                            else
                                            {
                                                destPoint = GetWrongLocation();
                                                _logger.Info("Moving to wrong point" + destPoint);
                                                if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 4)))
                                                {
                                                    _automation.Flow.Add(string.Format("{0}.0", 4), false);
                                                }
                                                if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 5)))
                                                {
                                                    _automation.Flow.Add(string.Format("{0}.0", 5), false);
                                                }
                                                if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 3)))
                                                {
                                                    _automation.Flow.Add(string.Format("{0}.0", 3), false);
                                                }
                                            }

                                            _automation.Controller.ClickOnSprite(Artifacts[CurrentArtifactIndex]);
                                        }
                                    }
                                    break;
                            }
                            break;

                    }
                }
                catch (System.Exception e)
                {
                    // Exceptions from the automation steps above are logged with the current state
                    // and interaction instead of propagating.
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }

        }

        /// <summary>
        /// Reaching state 3 means the activity accepted the placement. At interaction 0 the test
        /// fails if the drag was aimed at a wrong slot, and initalStartingPoint is cleared so the
        /// next first drag records a fresh start.
        /// </summary>
        [State(3)]
        public new void Correct()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {

                try
                {
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        base.Correct();
                    }
                    catch (System.Exception e)
                    {
                        _automation.LogActivityError(e, this.StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(base.StateManager.State, _currentInteraction);

                            if (!_correctPlacement)
                            {
                                _logger.Error("Object placed on correct spot when trying to be placed on the incorrect spot");
                                _passed = false;
                            }

                            initalStartingPoint = new Point(-1, -1);

                            break;
                    }
                }
                catch (System.Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// First incorrect action given to user.
        /// </summary>
        [State(4)]
        public new void FirstIncorrect()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {

                try
                {
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        base.FirstIncorrect();
                    }
                    catch (System.Exception e)
                    {
                        _automation.LogActivityError(e, this.StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(base.StateManager.State, _currentInteraction);
                            break;
                        // Interaction 2 of state 4 means the activity judged the placement wrong,
                        // so a drag aimed at the correct slot fails the test.
                        case 2:
                            {
                                if (_correctPlacement)
                                {
                                    _logger.Error("Object placed on wrong spot when trying to be placed on the correct spot");
                                    _passed = false;
                                }
                            }
                            break;
                        case -1:
                            {
                                if (HelperVideo != null)
                                {
                                    // Because && binds tighter than ||, this reads (IsPlaying and
                                    // not yet flagged) or not GUI mode. Outside GUI mode the flag
                                    // is therefore set whenever HelperVideo exists, whether it
                                    // plays or not.
                                    if (HelperVideo.IsPlaying && !helperMoviePlayed || !_automationDetector.IsGUIMode)
                                    {
                                        helperMoviePlayed = true;
                                        _logger.Info("Playing Video");
                                    }
                                }
                            }
                            break;

                    }
                }
                catch (System.Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }

        }

        /// <summary>
        /// State 5 completes a wrong attempt. Interaction 2 resets the sub-step counter, and
        /// interactions 3 and 7 share one sequence: check the board, then drag the artifact to the
        /// correct slot.
        /// </summary>
        [State(5)]
        public new void SecondIncorrect()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {

                try
                {
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        base.SecondIncorrect();
                    }
                    catch (System.Exception e)
                    {
                        _automation.LogActivityError(e, this.StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(base.StateManager.State, _currentInteraction);
                            break;
                        case 2:
                            _automation.State = 0;
                            break;
                        case 3:
                        case 7:
                            switch (_automation.State)
                            {
                                case 0:
                                    //verify stuff
                                    if (CorrectArtifacts[CurrentArtifactIndex].Visible)
                                    {
                                        _logger.Error("An Icon that should be grayed is NOT");
                                        _passed = false;
                                        _automation.TakeAndUploadFailureScreenshot();
                                    }
                                    // The helper video flag is set only in FirstIncorrect, so a
                                    // false value here fails the test.
                                    if (!helperMoviePlayed)
                                    {
                                        _logger.Error("The \"Incorrect answer\" movie never played");
                                        _passed = false;
                                    }
                                    // The drag that follows targets Slots[0], so the Correct state
                                    // that comes next must see _correctPlacement as true.
                                    _correctPlacement = true;
                                    _automation.State += 1;
                                    break;
                                // Every sub-step after 0 lands here, so the counter does not need
                                // to stop at 1.
                                default:
                                    if (_automation.Controller.IsProcessingClick) // already started dragging, continue with current drag
                                    {
                                        if (_automation.Controller.WalkToPoint(ref startingPoint, destPoint, 10f, true)) // done dragging, request mouse release
                                        {
                                            _automation.Controller.ReleaseMouseButton();
                                            // Clearing the recorded start once the drag completes
                                            // lets the next first drag record a fresh position.
                                            initalStartingPoint = new Point(-1, -1);
                                        }
                                    }
                                    else    // start dragging
                                    {
                                        // A drag begins only when the artifact is back at the
                                        // Location recorded before the wrong drag. For example,
                                        // with a recorded start of (120,40), entries do nothing
                                        // while the artifact sits anywhere else.
                                        if (initalStartingPoint == Artifacts[CurrentArtifactIndex].Location)
                                        {

                                            startingPoint = _automation.Controller.GetCenterPoint(Artifacts[CurrentArtifactIndex]);

                                            destPoint = GetLocation();

                                            _automation.Controller.ClickOnSprite(Artifacts[CurrentArtifactIndex]);
                                        }
                                    }
                                    break;
                            }
                            break;
                    }
                }
                catch (System.Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }

        }

        [State(6)]
        public new void Finale()
        {
            _automation.EmptyAutomationState(base.Finale, base.StateManager.State, base.StateManager.Interaction);
        }

        /// <summary>
        /// On its first pass through interaction 2, VerifyFlowAtEnd merges the flow record into
        /// _passed, that result is posted, and _posted is set. Any later pass at interaction 2 only
        /// calls AutomationLetsGo.
        /// </summary>
        [State(7)]
        public new void ActivityComplete()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {

                try
                {
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        base.ActivityComplete();
                    }
                    catch (System.Exception e)
                    {
                        _automation.LogActivityError(e, this.StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(base.StateManager.State, _currentInteraction);
                            break;
                        case 2:
                            if (!_posted)
                            {
                                _passed = _automation.VerifyFlowAtEnd(_passed);
                                _posted = true;
                                _logger.Info("Final result: " + _passed + " TestMode: " + _automation.TestMode + " Dataset: " + DataSet);
                                _automation.PostFinalResult(_passed);
                            }
                            else
                            {
                                _automation.AutomationLetsGo(this);
                            }
                            break;

                    }
                }
                catch (System.Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }

        }

        /// <summary>
        /// end the state 
        /// </summary>
        [State(-9999)]
        public new void RewardScreenState()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();

            else
            {

                try
                {
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        base.RewardScreenState();
                    }
                    catch (System.Exception e)
                    {
                        _automation.LogActivityError(e, this.StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {

                        // Only interaction 53 adds an automation step, calling AutomationLetsGo;
                        // other interactions run the base reward state alone.
                        case 53:
                            _automation.AutomationLetsGo(this);
                            break;

                    }
                }
                catch (System.Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }

        }



        #endregion

        #region helper method

        /// <summary>
        /// The code treats Slots[0] as the correct slot and targets its center.
        /// </summary>
        private Point GetLocation()
        {
            return _automation.Controller.GetCenterPoint(Slots[0]); //this is the correct spot.
        }

        /// <summary>
        /// Scans from index 1 and returns the center of the first visible slot. With three slots
        /// where Slots[1] is hidden and Slots[2] is visible, the result is Slots[2]'s center. With
        /// no visible slot after index 0, it returns (0,0).
        /// </summary>
        private Point GetWrongLocation()
        {

            for (var i = 1; i < Slots.Count; i++)
            {
                if (Slots[i].Visible)
                {
                    return _automation.Controller.GetCenterPoint(Slots[i]);
                }
            }
            return new Point(0, 0);
        }
        #endregion

        /// <summary>
        /// Adds keys for states 1, 2, 6 and 7, each as "n.0" with value false; for example,
        /// string.Format turns 6 into "6.0". It runs once from the constructor; keys 3, 4 and 5
        /// depend on the placement and are added in State 2.
        /// </summary>
        private void SetFlow()
        {
            _automation.Flow.Add(string.Format("{0}.0", 1), false);
            _automation.Flow.Add(string.Format("{0}.0", 2), false);
            _automation.Flow.Add(string.Format("{0}.0", 6), false);
            _automation.Flow.Add(string.Format("{0}.0", 7), false);
        }
    }
}
