/*
 * Drives the contraction-building activity for testing by subclassing it. In each numbered state
 * it first runs the base state's own logic, then acts on the interaction number read from
 * StateManager. The constructor registers in _automation.Flow the states each test mode should
 * visit; interaction 0 of each state passes its state to VerifyFlow, and State6 posts the final
 * pass or fail result. State2 interaction 3 does one step per call and moves through completion
 * flags: it drags base letters, then contraction letters, then the apostrophe into drop spots,
 * then clicks the check box. The three Move methods share the mouse flags, the begin and end
 * points and the drop spot index, so only one drag is in progress at a time.
 */
using System;
using System.Linq;
using SelvoVel.ContractionCreation;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using ValneRex.Attributes;
using ValneRex.Sprites;
using ValneRex.Factory;

namespace SelvoVel.Test_ContractionCreation
{
    /// <summary>
    /// The ContractionCreation.
    /// </summary>
    [AutomationActivityTest]
    [AutomationMode(TestModes.PassThru, true)]
    [AutomationMode(TestModes.Failure, true)]

    public class Test_ContractionCreation : ContractionCreation.ContractionCreation
    {
        /// <summary>
        /// Automation service that supplies the test mode, the Flow table of expected states, the
        /// mouse Controller and the error and result reporting used by every state method.
        /// </summary>
        private readonly IAutomation _automation;

        /// <summary>
        /// Consulted before font sizes are reset; the letters are set to size 36 only when
        /// IsGUIMode is false.
        /// </summary>
        private readonly IAutomationDetector _automationDetector;

        /// <summary>
        /// Taken from dependencies.Logger in the constructor. It is used for the drop spot listings
        /// logged at Info level and for the Debug output, which is written only while _debug is
        /// true.
        /// </summary>
        private readonly Interface.Framework.ILogger _logger;

        /// <summary>
        /// Local variable that keeps track of what current interaction that should be tested
        /// Variable is compared in a switch statement to determine what interactions need automation testing
        /// </summary>
        private int _currentInteraction = -1;

        /// <summary>
        /// Local variable for starting point of mouse walk animation
        /// </summary>
        private Common.Point _beginPoint;

        /// <summary>
        /// Local variable for ending point of mouse walk animation
        /// </summary>
        private Common.Point _endPoint;

        /// <summary>
        /// Local variable for the DropSpot the animation is currently over
        /// </summary>
        private IGraphic _theCurrentDropSpot;

        /// <summary>
        /// Local variable to store number letters moved to drop spots
        /// </summary>
        private int _numberOfLettersMoved = 0;

        /// <summary>
        /// Local variable to store index of current base letter being moved
        /// </summary>
        private int _baseLetterIndex = 0;

        /// <summary>
        /// Local variable to store index of current contraction letter being moved
        /// </summary>
        private int _contractLetterIndex = 0;

        /// <summary>
        /// Local variable to store index of drop spot for dropping letters
        /// </summary>
        private int _dropSpotIndex = 0;

        /// <summary>
        /// Local variable to store index of apostrophe drop spot
        /// </summary>
        private int _apostropheIndex = 0;

        /// <summary>
        /// Local variable to store index of current base letter skill step to be tested
        /// </summary>
        private int _movingBaseLetter = 0;

        /// <summary>
        /// Local variable to store index of current contraction letter skill step to be tested
        /// </summary>
        private int _movingContractionLetter = 0;

        /// <summary>
        /// Local variable to store index of current apostrophe skill step to be tested
        /// </summary>
        private int _movingApostrophe = 0;

        /// <summary>
        /// Local variable for the current contraction letter being moved
        /// </summary>
        private Letter _contractionLetter = new Letter();

        /// <summary>
        /// Bool value for tracking the mouse button press
        /// </summary>
        private bool _mousePressed = false;

        /// <summary>
        /// Bool value for tracking the mouse walk completion
        /// </summary>
        private bool _mouseWalkDone = false;

        /// <summary>
        /// Bool for base moving to dropspots complete
        /// </summary>
        private bool _baseMoveComplete = false;

        /// <summary>
        /// Bool for contraction moving to dropspots complete
        /// </summary>
        private bool _contractionMoveComplete = false;

        /// <summary>
        /// Bool for apostrophe moving to dropspots complete
        /// </summary>
        private bool _apostropheMoveComplete = false;

        /// <summary>
        /// Bool to turn on off debugging
        /// </summary>
        private bool _debug = false;

        /// <summary>
        /// Bool to post final result
        /// </summary>
        private bool _posted = false;

        /// <summary>
        /// Bool for return value
        /// </summary>
        private bool _passed = true;

        /// <summary>
        /// Receives the base activity's dependencies plus the automation services; the base
        /// constructor runs first, before any automation setup.
        /// </summary>
        public Test_ContractionCreation(ActivityDependencies dependencies, IProgressDotsFactory progressDotsFactory,
            IAutomation automation, IAutomationDetector automationDetector)
            : base(dependencies, progressDotsFactory)
        {
            _automation = automation;
            _automationDetector = automationDetector;
            _logger = dependencies.Logger;
            _automation.SetupAutomation(this, true);
            _automation.Verbose = false;
            // SetFlow runs last because it reads _automation.TestMode and adds keys to
            // _automation.Flow, both of which need _automation to be assigned already.
            SetFlow();
        }

        /// <summary>
        /// Intros the state1.
        /// </summary>
        [State(1)]
        public void State1()
        {
            // Every state method starts this way: when the automation says the activity should
            // end, LetsGo is called instead, and neither the base state logic nor any test step
            // runs.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    // The interaction number is read before Intro_State1 runs, so the switch acts
                    // on the interaction that was current on entry even if the base call changes
                    // StateManager.Interaction.
                    _currentInteraction = StateManager.Interaction;
                    // Errors from the activity's own state logic are logged as activity errors
                    // here, so the test actions in the switch still run; anything thrown by the
                    // test actions falls to the outer catch and is logged as an automation error.
                    try
                    {
                        Intro_State1();
                    }
                    catch (Exception exception) { _automation.LogActivityError(exception, StateManager.State, StateManager.Interaction); }

                    switch (_currentInteraction)
                    {
                        // Interaction 0 passes the current state and interaction to VerifyFlow so
                        // they can be checked against the Flow keys that SetFlow added.
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 5: // State1_Interaction5
                            // Outside GUI mode, ChangeLetterFontSize sets both the base word
                            // letters and the contraction word letters to font size 36.
                            if (!_automationDetector.IsGUIMode)
                            {
                                ChangeLetterFontSize(test_basewordLetters);
                                ChangeLetterFontSize(test_contractWordLetters);
                            }
                            break;

                    }
                }
                catch (Exception e)
                { _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction); }
            }
        }

        /// <summary>
        /// Plays the state2.
        /// </summary>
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
                        Play_State2(); // do not put anything in front of this
                    }
                    catch (Exception exception) { _automation.LogActivityError(exception, StateManager.State, StateManager.Interaction); }

                    switch (_currentInteraction)
                    {
                        case 0: // State2_Interaction0
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;

                        case 1: // State2_Interaction1

                            // Interaction 1 resets the drag bookkeeping for a new attempt: the
                            // moved count, the base letter index and the base and contraction
                            // two-step machines go back to their first step, while the test mode
                            // decides where dropping starts.
                            _numberOfLettersMoved = 0;
                            _baseLetterIndex = 0;
                            _movingBaseLetter = 0;
                            _movingContractionLetter = 0;

                            // Passthru sequential else Error random
                            if (_automation.TestMode == TestModes.PassThru)
                            {
                                // PassThru always starts over at drop spot 0 with the base letters
                                // still to be moved.
                                _baseMoveComplete = false;
                                _dropSpotIndex = 0;
                            }
                            // Failure mode cycles contraction letters from the first one whose
                            // CorrectIndex is 0 or less. On the first attempt (test_timesIncorrect
                            // is 0), dropping restarts at spot 0 with the base letters to move.
                            // After an incorrect answer it resumes at the first unoccupied drop
                            // spot, and _baseMoveComplete keeps its value.
                            if (_automation.TestMode == TestModes.Failure)                          
                            {
                                _contractLetterIndex = GetInvalidContractionLetterIndex(test_contractWordLetters);

                                if (test_timesIncorrect >= 1)
                                {
                                    _dropSpotIndex = GetFirstEmptySpot();
                                }
                                else
                                {
                                    _dropSpotIndex = 0;
                                    _baseMoveComplete = false;
                                }
                            }                           
                            // RandomPath asks GetAnswer, keyed by test_timesThru, which path to
                            // take: true repeats the PassThru setup and adds the key 4.0 to Flow,
                            // false repeats the Failure setup and adds 5.0.
                            if (_automation.TestMode == TestModes.RandomPath)
                            {
                                if (_automation.GetAnswer(test_timesThru.ToString()) == true)
                                {
                                    _baseMoveComplete = false;
                                    _dropSpotIndex = 0;
                                    // SetFlow leaves 4.0 and 5.0 out in this mode, and the
                                    // ContainsKey check keeps a later pass with the same outcome
                                    // from adding the key a second time.
                                    if(! _automation.Flow.ContainsKey("4.0")) _automation.Flow.Add("4.0", false);
                                }
                                else
                                {
                                    _contractLetterIndex = GetInvalidContractionLetterIndex(test_contractWordLetters);

                                    if (test_timesIncorrect >= 1)
                                    {
                                        _dropSpotIndex = GetFirstEmptySpot();
                                    }
                                    else
                                    {
                                        _dropSpotIndex = 0;
                                        _baseMoveComplete = false;
                                    }
                                    if(! _automation.Flow.ContainsKey("5.0")) _automation.Flow.Add("5.0", false);
                                }
                            }

                            // Contraction and apostrophe drags always start over. The apostrophe's
                            // reserved spot is the position of "*" in test_targetOrder;
                            // Array.IndexOf gives -1 when no "*" is present.
                            _contractionMoveComplete = false;
                            _apostropheMoveComplete = false;
                            _apostropheIndex = Array.IndexOf(test_targetOrder, "*");

                            break;

                        // Interaction 3 does one step of work per call, in a fixed priority:
                        // finish the base letters, then the contraction letters, then the
                        // apostrophe, then press the check box. On a following call it releases
                        // the button while the box is still clickable.
                        case 3: // State2_Interaction3

                            if (!_baseMoveComplete)
                            {
                                MoveBaseLetters();
                            }
                            else if (!_contractionMoveComplete)
                            {
                                MoveContractionLetters();
                            }
                            else if (!_apostropheMoveComplete)
                            {
                                MoveApostrophe();
                            }
                            else if (test_checkBox.IsClickable && !_mousePressed)
                            {
                                CheckTheAnswer();
                            }
                            else if (test_checkBox.IsClickable && _mousePressed)
                            {
                                _automation.Controller.ReleaseMouseButton(0, true);
                                _mousePressed = false;
                            }
                            break;
                    }
                }
                catch (Exception e)
                { _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction); }
            }
        }

        /// <summary>
        /// Mediates the state3.
        /// </summary>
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
                        Check_State3();
                    }
                    catch (Exception exception) { _automation.LogActivityError(exception, StateManager.State, StateManager.Interaction); }

                    switch (_currentInteraction)
                    {
                        case 0: // State3_Interaction0
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;

                        // Debug-only dump of test_currentOrder; each entry is shown with the
                        // location of test_dropSpots at the same index.
                        case 1: // State3_Interaction1
                            if (_debug)
                            {
                                _logger.Debug("@@@@ DEBUG @@@@ - Current order of letters in DropSpot");
                                for(int i = 0; i < test_currentOrder.Length; i++)
                                {
                                    _logger.Debug($"@@@@ DEBUG @@@@ - Letter in DropSpot: {test_currentOrder[i]}  Location: {test_dropSpots[i].TonePad.Location.X}, {test_dropSpots[i].TonePad.Location.Y}");
                                }
                            }
                            break;
                    }
                }
                catch (Exception e)
                { _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction); }
            }
        }

        /// <summary>
        /// States the correct4.
        /// </summary>
        [State(4)]
        public void State4()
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
                        Correct_State4();
                    }
                    catch (Exception exception) { _automation.LogActivityError(exception, StateManager.State, StateManager.Interaction); }

                    switch (_currentInteraction)
                    {
                        case 0: // State4_Interaction0
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;

                        // After a correct answer, outside GUI mode, the letters get the same font
                        // size 36 reset done in State1 interaction 5.
                        case 3: // State4_Interaction3 - reset the letters
                            if (!_automationDetector.IsGUIMode)
                            {
                                ChangeLetterFontSize(test_basewordLetters);
                                ChangeLetterFontSize(test_contractWordLetters);
                            }
                            break;
                    }
                }
                catch (Exception e)
                { _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction); }
            }
        }

        /// <summary>
        /// States the incorrect5.
        /// </summary>
        [State(5)]
        public void State5()
        {
            // State5 has no test actions of its own; EmptyAutomationState receives
            // Incorrect_State5 with the current state and interaction instead of the end check and
            // try blocks the other states write out.
            _automation.EmptyAutomationState(Incorrect_State5, StateManager.State, StateManager.Interaction);
        }

        /// <summary>
        /// States the end6.
        /// </summary>
        [State(6)]
        public void State6()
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
                        Fin_State6(); // do not put anything in front of this
                    }
                    catch (Exception exception) { _automation.LogActivityError(exception, StateManager.State, StateManager.Interaction); }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;

                        case 4: // State6_Interaction4
                            // The result is posted once, guarded by _posted. VerifyFlowAtEnd
                            // receives _passed, which starts true, and its return value becomes
                            // the result that is logged with the test mode and DataSet and then
                            // posted. If interaction 4 runs again after posting, the automation
                            // moves on to the next activity instead.
                            if (!_posted)
                            {
                                _passed = _automation.VerifyFlowAtEnd(_passed);
                                _posted = true;
                                _logger.Info($"Final result: {_passed} TestMode: {_automation.TestMode} Dataset: " + DataSet, false);
                                _automation.PostFinalResult(_passed);
                            }
                            else
                            {
                                // If our results were posted go to the next activity...
                                _automation.AutomationLetsGo(this);
                            }
                            break;
                    }
                }
                catch (Exception e)
                { _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction); }
            }
        }

        /// <summary>
        /// States the conclude7.
        /// </summary>
        [State(-9999)]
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
                        // The base. prefix is required because this method has the same name as
                        // the base reward screen method; without it the call would recurse into
                        // this method.
                        base.RewardScreenState(); // do not put anything in front of this
                    }
                    catch (Exception exception) { _automation.LogActivityError(exception, StateManager.State, StateManager.Interaction); }

                    switch (_currentInteraction)
                    {
                        // The reward screen is state -9999; at its interaction 53 the automation
                        // advances to the next activity.
                        case 53: // RewardScreenState_Interaction53
                            _automation.AutomationLetsGo(this);
                            break;
                    }
                }
                catch (Exception e)
                { _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction); }
            }
        }

        /// <summary>
        /// Drags base letters into drop spots one step per call. Step 0 fixes the target at the
        /// centre of drop spot _dropSpotIndex. Step 1 presses on base letter _baseLetterIndex, then
        /// walks the pointer on later calls until the drop. In PassThru both indexes start at 0 and
        /// advance together, so base letter k goes into spot k.
        /// </summary>
        private void MoveBaseLetters()
        {
            switch (_movingBaseLetter) // State2_Interaction3 - Drop base letters into drop spots
            {
                // The drop spot listing is logged at Info level before each base drag, whether or
                // not _debug is set.
                case 0:
                    _logger.Info("@@@@@@@ INFO @@@@@@@ - Current order of letters in DropSpot",false);
                    for (int i = 0; i < test_currentOrder.Length; i++)
                    {
                        _logger.Info($"@@@@@@@ INFO @@@@@@@ - Letter in DropSpot: {test_currentOrder[i]}  Location: {test_dropSpots[i].TonePad.Location.X}, {test_dropSpots[i].TonePad.Location.Y}",false);
                    }

                    if (_debug)
                    {
                        _logger.Debug(" ");
                        _logger.Debug($"@@@@ DEBUG @@@@ - Current size of Base Drop Spot");
                        _logger.Debug($"@@@@ DEBUG @@@@ - Drop Spot #{_dropSpotIndex}");
                        _logger.Debug($"@@@@ DEBUG @@@@ - Top Left: {test_dropSpots[_dropSpotIndex].TonePad.ScreenRect.TopLeft}");
                        _logger.Debug($"@@@@ DEBUG @@@@ - Top Right: {test_dropSpots[_dropSpotIndex].TonePad.ScreenRect.TopRight}");
                        _logger.Debug($"@@@@ DEBUG @@@@ - Bottom Left: {test_dropSpots[_dropSpotIndex].TonePad.ScreenRect.BottomLeft}");
                        _logger.Debug($"@@@@ DEBUG @@@@ - Bottom Right: {test_dropSpots[_dropSpotIndex].TonePad.ScreenRect.BottomRight}");
                        _logger.Debug(" ");
                    }

                    // The target is chosen once here and kept in _theCurrentDropSpot and _endPoint
                    // for every walking call in step 1.
                    _theCurrentDropSpot = test_dropSpots[_dropSpotIndex].TonePad;
                    _endPoint = _automation.Controller.GetCenterPoint(_theCurrentDropSpot);

                    _movingBaseLetter = 1;
                    break;

                case 1:
                    if (_debug)
                    {
                        _logger.Debug($"@@@@ DEBUG @@@@ - Base Letter Font Size: {test_basewordLetters[_dropSpotIndex].TheLetter.FontSize}");
                        _logger.Debug($"@@@@ DEBUG @@@@ - Base Letter: {test_basewordLetters[_dropSpotIndex].TheLetter.GetText()} at Current Location: X = {test_basewordLetters[_dropSpotIndex].TheLetter.Location.X}, Y = {test_basewordLetters[_dropSpotIndex].TheLetter.Location.Y}");
                        _logger.Debug($"@@@@ DEBUG @@@@ - Base Letter Top Left: {test_basewordLetters[_dropSpotIndex].TheLetter.ScreenRect.TopLeft}");
                        _logger.Debug($"@@@@ DEBUG @@@@ - Base Letter Top Right: {test_basewordLetters[_dropSpotIndex].TheLetter.ScreenRect.TopRight}");
                        _logger.Debug($"@@@@ DEBUG @@@@ - Base Letter Bottom Left: {test_basewordLetters[_dropSpotIndex].TheLetter.ScreenRect.BottomLeft}");
                        _logger.Debug($"@@@@ DEBUG @@@@ - Base Letter Bottom Right: {test_basewordLetters[_dropSpotIndex].TheLetter.ScreenRect.BottomRight}");
                    }

                    // The first call of step 1 presses on the letter, and ClickOnSprite's return
                    // value becomes the walk's starting point.
                    if (!_mousePressed && !_mouseWalkDone)
                    {
                        _beginPoint = _automation.Controller.ClickOnSprite(test_basewordLetters[_baseLetterIndex].TheLetter);
                        _mousePressed = true;
                        _mouseWalkDone = false;
                    }
                    else if (_mousePressed && !_mouseWalkDone)
                    {
                        // _beginPoint is passed by reference, so the pointer position carries over
                        // between calls. The letter is released when WalkToPoint returns true or
                        // when the target spot is already highlighted, whichever comes first.
                        if (_automation.Controller.WalkToPoint(ref _beginPoint, _endPoint) || _theCurrentDropSpot.IsHighlighted)
                        {
                            _mouseWalkDone = false;
                            _automation.Controller.ReleaseMouseButton(0, true);
                            _mousePressed = false;
                            _logger.Info($"@@@@@@@ INFO @@@@@@@ - Base letter ({test_basewordLetters[_dropSpotIndex].TheLetter.GetText()}) has been placed in drop spot",false);

                            // _baseLetterIndex stops at the last base letter instead of running
                            // past the array; the moved count decides completion.
                            if (_baseLetterIndex < test_basewordLetters.Length - 1)
                            {
                                _baseLetterIndex++;
                            }

                            _numberOfLettersMoved++;

                            // The phase completes once every base letter has been dropped: with 3
                            // base letters, the third drop makes _numberOfLettersMoved 3, which is
                            // greater than 2. _baseLetterIndex then returns to 0, and
                            // _dropSpotIndex ends one past the last base spot, where the
                            // contraction letters continue.
                            if (_numberOfLettersMoved > test_basewordLetters.Length - 1)
                            {
                                _baseMoveComplete = true;
                                _baseLetterIndex = 0;
                            }

                            _movingBaseLetter = 0;
                            _dropSpotIndex++;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Drags contraction letters into the drop spots after the base letters, in the same two
        /// steps per letter as MoveBaseLetters. The test mode chooses the letter, and the
        /// apostrophe's spot is skipped.
        /// </summary>
        private void MoveContractionLetters()
        {
            // The apostrophe spot is kept for MoveApostrophe, so when the base letters end just
            // before it, the contraction letters start one spot later. Example: with two base
            // letters and "*" at position 2, _dropSpotIndex arrives as 2 and becomes 3.
            if (_dropSpotIndex == _apostropheIndex) _dropSpotIndex++;

            switch (_movingContractionLetter) // State2_Interaction3 - Drop contraction letters into drop spots
            {
                case 0:
                    _logger.Info("@@@@@@@ INFO @@@@@@@ - Current order of letters in DropSpot",false);
                    for (int j = 0; j < test_currentOrder.Length; j++)
                    {
                        _logger.Info($"@@@@@@@ INFO @@@@@@@ - Letter in DropSpot: {test_currentOrder[j]}  Location: {test_dropSpots[j].TonePad.Location.X}, {test_dropSpots[j].TonePad.Location.Y}",false);
                    }

                    // Passthru get any letter from the dataset, Error get any remaining letter, RandomPath randomize passthru and error cases to get letters from the dataset
                    if (_automation.TestMode == TestModes.PassThru)
                    {
                        // PassThru takes the letter whose CorrectIndex equals the target spot;
                        // GetValidContractionLetter falls back to the first letter when none
                        // matches.
                        _contractionLetter = GetValidContractionLetter(test_contractWordLetters, _dropSpotIndex);
                    }
                    // Failure takes letters in a cycle, starting from the index chosen in State2
                    // interaction 1 and wrapping to 0 after the last letter, so the letter does
                    // not depend on the target spot.
                    if (_automation.TestMode == TestModes.Failure)
                    {
                        _contractionLetter = test_contractWordLetters[_contractLetterIndex];
                        _contractLetterIndex++;
                        if (_contractLetterIndex >= test_contractWordLetters.Length) _contractLetterIndex = 0;
                    }
                    // RandomPath calls GetAnswer again for each letter and takes either the
                    // PassThru or the Failure way of choosing it.
                    if (_automation.TestMode == TestModes.RandomPath)
                    {
                        if (_automation.GetAnswer(test_timesThru.ToString()) == true)
                        {
                            _contractionLetter = GetValidContractionLetter(test_contractWordLetters, _dropSpotIndex);
                        }
                        else
                        {
                            _contractionLetter = test_contractWordLetters[_contractLetterIndex];
                            _contractLetterIndex++;
                            if (_contractLetterIndex >= test_contractWordLetters.Length) _contractLetterIndex = 0;
                        }
                    }

                    // Set the destination to one of the empty blacked out drop spots unless failure mode
                    if (test_dropSpots[_dropSpotIndex].Occupied)
                    {
                        // When the target spot is already occupied, the end point is the letter's
                        // own centre rather than the spot. In Failure mode the cycle index steps
                        // back, so the same letter is taken again on the next try.
                        _endPoint = _automation.Controller.GetCenterPoint(_contractionLetter.TheLetter);
                        if (_automation.TestMode == TestModes.Failure)
                        {
                            _contractLetterIndex--;
                            // Stepping back below 0 wraps to the last letter, undoing the earlier
                            // wrap. Example: with 4 letters, taking letter 3 moves the index to 4,
                            // wraps it to 0, and the step back gives -1, which becomes 3.
                            if (_contractLetterIndex < 0) _contractLetterIndex = test_contractWordLetters.Length - 1;
                        }
                        // In RandomPath the step back happens only when a fresh GetAnswer call
                        // returns true.
                        if (_automation.TestMode == TestModes.RandomPath && _automation.GetAnswer(test_timesThru.ToString()) == true)
                        {
                            _contractLetterIndex--;
                            if (_contractLetterIndex < 0) _contractLetterIndex = test_contractWordLetters.Length - 1;
                        }
                    }
                    else
                    {
                        if (_debug)
                        {
                            _logger.Debug(" ");
                            _logger.Debug($"@@@@ DEBUG @@@@ - Current size of Drop Spots");
                            _logger.Debug($"@@@@ DEBUG @@@@ - Drop Spot #{_dropSpotIndex}");
                            _logger.Debug($"@@@@ DEBUG @@@@ - Top Left: {test_dropSpots[_dropSpotIndex].TonePad.ScreenRect.TopLeft}");
                            _logger.Debug($"@@@@ DEBUG @@@@ - Top Right: {test_dropSpots[_dropSpotIndex].TonePad.ScreenRect.TopRight}");
                            _logger.Debug($"@@@@ DEBUG @@@@ - Bottom Left: {test_dropSpots[_dropSpotIndex].TonePad.ScreenRect.BottomLeft}");
                            _logger.Debug($"@@@@ DEBUG @@@@ - Bottom Right: {test_dropSpots[_dropSpotIndex].TonePad.ScreenRect.BottomRight}");
                            _logger.Debug(" ");
                        }
                        _theCurrentDropSpot = test_dropSpots[_dropSpotIndex].TonePad;
                        // An empty spot becomes the target; GetCenterPoint is given the extra
                        // arguments 0 and -5 here, unlike the base letter and apostrophe targets.
                        _endPoint = _automation.Controller.GetCenterPoint(_theCurrentDropSpot, 0, -5);
                    }

                    if (_debug)
                    {
                        _logger.Debug($"@@@@ DEBUG @@@@ - Contraction Destination: X = {_endPoint.X}, Y = {_endPoint.Y}");
                    }

                    _movingContractionLetter = 1;
                    break;

                case 1:
                    if (_debug)
                    {
                        _logger.Debug($"@@@@ DEBUG @@@@ - Contraction Letter: {_contractionLetter.TheLetter.GetText()} at Current Location: X = {_contractionLetter.TheLetter.Location.X}, Y = {_contractionLetter.TheLetter.Location.Y}");
                        _logger.Debug($"@@@@ DEBUG @@@@ - Contraction Letter Top Left: {_contractionLetter.TheLetter.ScreenRect.TopLeft}");
                        _logger.Debug($"@@@@ DEBUG @@@@ - Contraction Letter Top Right: {_contractionLetter.TheLetter.ScreenRect.TopRight}");
                        _logger.Debug($"@@@@ DEBUG @@@@ - Contraction Letter Bottom Left: {_contractionLetter.TheLetter.ScreenRect.BottomLeft}");
                        _logger.Debug($"@@@@ DEBUG @@@@ - Contraction Letter Bottom Right: {_contractionLetter.TheLetter.ScreenRect.BottomRight}");
                    }

                    if (!_mousePressed && !_mouseWalkDone)
                    {
                        // The contraction letter is pressed with the extra arguments true, 0, 0f
                        // and 5f, which the base letter and apostrophe presses do not pass.
                        _beginPoint = _automation.Controller.ClickOnSprite(_contractionLetter.TheLetter, true, 0, 0f, 5f);
                        _mousePressed = true;
                        _mouseWalkDone = false;
                    }
                    else if (_mousePressed && !_mouseWalkDone)
                    {
                        if (_automation.Controller.WalkToPoint(ref _beginPoint, _endPoint) || _theCurrentDropSpot.IsHighlighted)
                        {
                            _mouseWalkDone = false;
                            _automation.Controller.ReleaseMouseButton(0, true);
                            _mousePressed = false;
                            _logger.Info($"@@@@@@@ INFO @@@@@@@ - Contraction letter ({_contractionLetter.TheLetter.GetText()}) has been placed in drop spot",false);

                            _movingContractionLetter = 0;

                            // After a drop, the next spot is chosen, jumping over the apostrophe's
                            // spot. If that spot is already occupied, the apostrophe phase is
                            // marked done and MoveApostrophe is skipped. A drop into the last spot
                            // ends the contraction phase. Example: with 5 spots and the apostrophe
                            // at 2, letters go into 3 and then 4, and the drop into 4 sets
                            // _contractionMoveComplete.
                            if (_dropSpotIndex < test_dropSpots.Length - 1)
                            {
                                _dropSpotIndex++;
                                if (_dropSpotIndex == _apostropheIndex)
                                {
                                    _dropSpotIndex++;
                                    if (test_dropSpots[_apostropheIndex].Occupied)
                                    {
                                        _apostropheMoveComplete = true;
                                    }
                                }
                            }
                            else
                            {
                                _contractionMoveComplete = true;
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Drags test_apostrophe into its reserved drop spot in the same two steps as the other
        /// drags; a single drop completes the phase.
        /// </summary>
        private void MoveApostrophe()
        {
            switch (_movingApostrophe) // State2_Interaction3 - Drop apostrophe into drop spot
            {
                case 0:
                    _logger.Info("@@@@@@@ INFO @@@@@@@ - Current order of letters in DropSpot",false);
                    for (int i = 0; i < test_currentOrder.Length; i++)
                    {
                        _logger.Info($"@@@@@@@ INFO @@@@@@@ - Letter in DropSpot: {test_currentOrder[i]}  Location: {test_dropSpots[i].TonePad.Location.X}, {test_dropSpots[i].TonePad.Location.Y}",false);
                    }

                    // _apostropheIndex, set in State2 interaction 1, is used instead of
                    // _dropSpotIndex, so the apostrophe goes to its reserved spot whichever spot
                    // the contraction letters reached.
                    _theCurrentDropSpot = test_dropSpots[_apostropheIndex].TonePad;
                    _endPoint = _automation.Controller.GetCenterPoint(_theCurrentDropSpot);

                    _movingApostrophe = 1;
                    break;

                case 1:
                    if (_debug)
                    {
                        _logger.Debug($"@@@@ DEBUG @@@@ - Apostrophe Current Location: X = {test_apostrophe.Location.X}, Y = {test_apostrophe.Location.Y}");
                        _logger.Debug($"@@@@ DEBUG @@@@ - Apostrophe Top Left: {test_apostrophe.ScreenRect.TopLeft}");
                        _logger.Debug($"@@@@ DEBUG @@@@ - Apostrophe Top Right: {test_apostrophe.ScreenRect.TopRight}");
                        _logger.Debug($"@@@@ DEBUG @@@@ - Apostrophe Bottom Left: {test_apostrophe.ScreenRect.BottomLeft}");
                        _logger.Debug($"@@@@ DEBUG @@@@ - Apostrophe Bottom Right: {test_apostrophe.ScreenRect.BottomRight}");
                    }

                    if (!_mousePressed && !_mouseWalkDone)
                    {
                        _beginPoint = _automation.Controller.ClickOnSprite(test_apostrophe);
                        _mousePressed = true;
                        _mouseWalkDone = false;
                    }
                    else if (_mousePressed && !_mouseWalkDone)
                    {
                        if (_automation.Controller.WalkToPoint(ref _beginPoint, _endPoint) || _theCurrentDropSpot.IsHighlighted)
                        {
                            _mouseWalkDone = false;
                            _automation.Controller.ReleaseMouseButton(0, true);
                            _mousePressed = false;
                            _logger.Info("@@@@@@@ INFO @@@@@@@ - Apostrophe (*) has been placed in drop spot",false);

                            _movingApostrophe = 0;
                            // Once this flag is set, State2 interaction 3 moves on to the check
                            // box.
                            _apostropheMoveComplete = true;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns the index of the first drop spot whose Occupied is false. It also returns 0 when
        /// every spot is occupied, the same as when spot 0 is empty. Example: occupied, occupied,
        /// empty gives 2.
        /// </summary>
        private int GetFirstEmptySpot()
        {
            int i = 0;

            for (int j = 0; j < test_dropSpots.Length; j++)
            {
                if (!test_dropSpots[j].Occupied)
                {
                    i = j;
                    break;
                }
            }

            return i;
        }

        /// <summary>
        /// Presses on the check box and records the press, so the next call of State2 interaction 3
        /// releases the button while the box is still clickable.
        /// </summary>
        private void CheckTheAnswer()
        {
            _automation.Controller.ClickOnSprite(test_checkBox);
            _mousePressed = true;
        }

        /// <summary>
        /// Returns the first letter in array order whose CorrectIndex equals dropSpotIndex, or the
        /// first letter when none matches; with an empty array the fallback throws
        /// IndexOutOfRangeException.
        /// </summary>
        Letter GetValidContractionLetter(Letter[] contractWordLetters, int dropSpotIndex)
        {
            foreach (var letter in contractWordLetters.Where(letter => letter.CorrectIndex == dropSpotIndex))
            {
                return letter;
            }

            return contractWordLetters[0];
        }

        /// <summary>
        /// Returns the index of the first letter whose CorrectIndex is 0 or less, or 0 when no
        /// letter qualifies. Example: CorrectIndex values 3, 4, 0 give 2.
        /// </summary>
        private int GetInvalidContractionLetterIndex(Letter[] contractWordLetters)
        {
            int j = 0;

            for (int i = 0; i < contractWordLetters.Length; i++)
            {
                if (contractWordLetters[i].CorrectIndex <= 0)
                {
                    j = i;
                    break;
                }
            }

            return j;
        }

        /// <summary>
        /// Sets every letter in the given array to font size 36; it is called for both letter sets
        /// outside GUI mode.
        /// </summary>
        private void ChangeLetterFontSize(Letter[] _theLetters)
        {
            foreach (var letter in _theLetters)
            {
                letter.TheLetter.FontSize = 36d;
            }
        }

        /// <summary>
        /// Registers, as Flow keys such as "1.0" each starting false, the states each mode must
        /// pass through: PassThru expects the correct state 4, Failure the incorrect state 5.
        /// RandomPath registers only the states common to both and leaves 4.0 or 5.0 to State2
        /// interaction 1 once the path is chosen.
        /// </summary>
        private void SetFlow()
        {
            // define the flow for Passthru mode TestModes.PassThru, TestModes.Failure, TestModes.RandomPath
            if (_automation.TestMode == TestModes.PassThru)
            {
                _automation.Flow.Add("1.0", false);
                _automation.Flow.Add("2.0", false);
                _automation.Flow.Add("3.0", false);
                _automation.Flow.Add("4.0", false);
                _automation.Flow.Add("6.0", false);
            }
            if (_automation.TestMode == TestModes.Failure)
            {
                _automation.Flow.Add("1.0", false);
                _automation.Flow.Add("2.0", false);
                _automation.Flow.Add("3.0", false);
                _automation.Flow.Add("5.0", false);
                _automation.Flow.Add("6.0", false);
            }
            if (_automation.TestMode == TestModes.RandomPath)
            {
                _automation.Flow.Add("1.0", false);
                _automation.Flow.Add("2.0", false);
                _automation.Flow.Add("3.0", false);
                _automation.Flow.Add("6.0", false);
            }
        }
    }
}
