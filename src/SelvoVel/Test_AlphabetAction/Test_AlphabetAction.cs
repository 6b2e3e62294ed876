/*
 * Drives the alphabet activity automatically and checks that it takes the expected path. It
 * subclasses the activity and overrides each state handler. Each handler first runs the activity's
 * own code, then acts on the current interaction number, such as pressing or releasing the mouse
 * on sprites or tracing a drawn line. DefaultMode always picks correct answers; InCorrectMode
 * picks wrong ones first. Several state handlers share fields for selection flags, letter indexes
 * and drawing points, and the result in _passed is posted once at the end.
 */
using System;
using System.Collections.Generic;
using SelvoVel.AlphabetAction;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using QuaviTix;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Framework;
using ValneRex.Primitives;

namespace SelvoVel.Test_AlphabetAction
{
    /// <summary>
    /// The class is tagged for both DefaultMode and InCorrectMode, and the code below reads
    /// _automation.TestMode to decide between correct and wrong answers.
    /// </summary>
    [AutomationActivityTest, AutomationMode(TestModes.DefaultMode)]
    [AutomationMode(TestModes.InCorrectMode)]
    public class Test_AlphabetAction : AlphabetAction.AlphabetAction
    {
        private readonly IAutomation _automation;
        private readonly ILogger _logger;

        /// <summary>
        /// State5 interaction 7 fills these from test_wordLetters, and later clicks read them.
        /// correctLetterIndexNumber is the last index whose text equals test_currletter. It keeps
        /// its previous value, or 0 at first, if no letter matches.
        /// </summary>
        int correctLetterIndexNumber,
            inCorrectLetterIndexNumber;

        /// <summary>
        /// incorrectSelection is set when a wrong tile is picked in InCorrectMode, or on the State1
        /// letter click. State2 clears it again after a correct pick. posted makes State8 post the
        /// result only once.
        /// </summary>
        bool posted = false,
            incorrectSelection = false,
            incorrectLetterIdentified = false,
            _clickedOnTargetGraphic = false;

        /// <summary>
        /// Holds the interaction read at the start of each handler, so the switch acts on the value
        /// from before the base state runs. It stays -1 until a handler has run.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// Starts true and is only cleared by a mode mismatch in State2 or State3. State8 then
        /// passes it through VerifyFlowAtEnd and posts it.
        /// </summary>
        private bool _passed = true;
        /// <summary>
        /// Passed by ref to WalkToPoint, which moves it toward _endingPoint. It is reset each time
        /// a drag begins.
        /// </summary>
        private Point _startingPoint;
        private Point _endingPoint;
        /// <summary>
        /// Indexes of the letters that do not match test_currletter, in ascending order.
        /// Wrong-answer clicks always use element 0 and remove it once the button is released, so
        /// each wrong letter is tried once, in order.
        /// </summary>
        List<int> _incorrectIndexes = new List<int>();

        /// <summary>
        /// Hands this activity to the automation and sets its sub-state to 0. It then records one
        /// expected flow entry per state, keyed "state.0"; a state value of 3 gives "3.0". Each
        /// entry starts as false.
        /// </summary>
        public Test_AlphabetAction(ActivityDependencies dependencies, IAutomation auto)
            : base(dependencies)
        {
            _automation = auto;
            _logger = dependencies.Logger;

            // SetupAutomation must run before State and Flow are used, because it is given this
            // activity instance.
            _automation.SetupAutomation(this, true);
            _automation.State = 0;
            //Set the state in here
            _automation.Flow.Add(string.Format("{0}.0", (int) STATE_INTRO), false);
            _automation.Flow.Add(string.Format("{0}.0", (int) STATE_CORRECT), false);
            _automation.Flow.Add(string.Format("{0}.0", (int) STATE_CLICKARROW), false);
            _automation.Flow.Add(string.Format("{0}.0", (int) STATE_FINDLETTERS), false);
            _automation.Flow.Add(string.Format("{0}.0", (int) STATE_TRACELETTER), false);
            _automation.Flow.Add(string.Format("{0}.0", (int) STATE_VIEWLETTER), false);
            _automation.Flow.Add(string.Format("{0}.0", (int) STATE_FINISH), false);

            // The wrong-answer state is only expected in InCorrectMode, so a DefaultMode run does
            // not list it in the flow that VerifyFlowAtEnd checks.
            if (_automation.TestMode == TestModes.InCorrectMode)
                _automation.Flow.Add(string.Format("{0}.0", (int)STATE_INCORRECT), false); 
        }

        /// <summary>
        /// Every handler but State7 follows the same pattern. If CheckToEndActivity says to end, it
        /// calls LetsGo. Otherwise it runs the base state, logging any exception as an activity
        /// error so the simulated input still runs. Errors thrown by the test's own input go to the
        /// outer catch as automation errors.
        /// </summary>
        [State((int) STATE_INTRO)]
        public void State1()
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
                        base.State1();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                            #region Step 1

                        // Interaction 0 of each state reports that the state was entered, through
                        // VerifyFlow.
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;

                        // A click takes two calls. The first finds no click in progress and
                        // presses on the sprite; a later call, with the click still processing,
                        // releases button 0.
                        case 26: //Click on the letter that matches the letter in the circle
                            if (_automation.Controller.IsProcessingClick)
                            {
                                _automation.Controller.ReleaseMouseButton(0);
                            }
                            else
                            {
                                _automation.Controller.ClickOnSprite(test_wordLetters[0], true, 0);
                                // In InCorrectMode this marks the intro click as a wrong
                                // selection, so the next correct tile seen in State2 does not fail
                                // the run.
                                if (_automation.TestMode == TestModes.InCorrectMode)
                                    incorrectSelection = true;
                            }
                            break;

                            #endregion
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State((int) STATE_CORRECT)]
        public void State2()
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
                        base.State2();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                            #region Step 2

                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;

                        // A correct answer is only allowed in InCorrectMode if a wrong one was
                        // picked just before it. The flag is then cleared, so the next correct
                        // answer again needs a wrong pick first.
                        case 7: //Correct tile selected
                            if (_automation.TestMode == TestModes.InCorrectMode && !incorrectSelection)
                            {
                                _logger.Error(
                                    "********** In state 2.7 (correct answer selected). The test mode is incorrect and we will hit this state if the second selection is a correct answer which is expected. **********");
                                _logger.Error(
                                    "********** This failure is because the test mode is incorrect and we have selected a correct answer without first selecting the incorrect answer. **********");
                                _passed = false;
                            }
                            else
                                incorrectSelection = false;
                            break;

                            #endregion
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// Reacts when the activity reports a wrong tile. It fails DefaultMode runs and keeps
        /// clicking letters from the wrong-index list.
        /// </summary>
        [State((int) STATE_INCORRECT)]
        public void State3()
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
                        base.State3();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                            #region Step 3

                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;

                        case 5: //Incorrect tile selected
                            // A wrong pick in DefaultMode sets _passed to false. In InCorrectMode
                            // it is expected and sets incorrectSelection for the State2 check.
                            if (_automation.TestMode == TestModes.DefaultMode)
                            {
                                _logger.Error(
                                    "********** In state 3.4 (incorrect answer selected). The test mode is correct and we have selected an incorrect answer. **********");
                                _passed = false;
                            }
                            else
                                incorrectSelection = true;

                            // On release, the wrong index just clicked is dropped. The Count check
                            // keeps RemoveAt from throwing when the list is already empty.
                            if (_automation.Controller.IsProcessingClick)
                            {
                                _automation.Controller.ReleaseMouseButton(0);
                                if (_incorrectIndexes.Count > 0)
                                {
                                    _incorrectIndexes.RemoveAt(0);
                                }
                            }
                            else
                            {
                                // The next wrong letter is clicked while any remain. Once the list
                                // is empty, the correct letter is clicked instead, which moves the
                                // activity on.
                                if(_incorrectIndexes.Count > 0)
                                {
                                    _automation.Controller.ClickOnSprite(test_wordLetters[_incorrectIndexes[0]], true, 0);
                                }
                                else
                                {
                                    _automation.Controller.ClickOnSprite(test_wordLetters[correctLetterIndexNumber], true, 0);
                                }
                            }
                            break;

                            #endregion
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// Presses and then releases the arrow button at interaction 6 to move the activity
        /// forward.
        /// </summary>
        [State((int) STATE_CLICKARROW)]
        public void State4()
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
                        base.State4();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                            #region Step 4

                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;

                        case 6:
                            if (_automation.Controller.IsProcessingClick)
                            {
                                _automation.Controller.ReleaseMouseButton(0);
                            }
                            else
                            {
                                _automation.Controller.ClickOnSprite(test_arrowBtn, true, 0);
                            }
                            break;

                            #endregion
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }


        [State((int) STATE_FINDLETTERS)]
        public void State5()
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
                        base.State5();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                            #region Step 5

                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;


                        // Resets the flags and sorts each letter into the correct or wrong list
                        // before the clicks in interaction 8. For example, letters "b","a","c"
                        // with current letter "a" give correctLetterIndexNumber 1,
                        // _incorrectIndexes [0,2] and inCorrectLetterIndexNumber 2.
                        case 7:
                            _clickedOnTargetGraphic = false;
                            incorrectLetterIdentified = false;
                            _incorrectIndexes.Clear();
                            for (int i = 0; i < test_wordLetters.Count; i++)
                            {
                                // The comparison uses string equality on GetText, so it is
                                // case-sensitive. If several letters match, the last one wins.
                                if (test_wordLetters[i].GetText() == test_currletter)
                                {
                                    correctLetterIndexNumber = i;
                                }
                                else
                                {
                                    _incorrectIndexes.Add(i);
                                    inCorrectLetterIndexNumber = i;
                                }
                            }
                            break;

                        // First a full press and release on the graphic for test_currword. Only
                        // after the release is _clickedOnTargetGraphic set, and the later calls
                        // then pick letters.
                        case 8: //Click on the graphic that goes with the letter in the sequence
                            if (!_clickedOnTargetGraphic)
                            {
                                if (_automation.Controller.IsProcessingClick)
                                {
                                    _automation.Controller.ReleaseMouseButton(0);
                                    _clickedOnTargetGraphic = true;
                                }
                                else
                                    _automation.Controller.ClickOnSprite(test_graphics[test_currword], true, 0);
                            }
                            else
                            {
                                // DefaultMode clicks the correct letter on each cycle without
                                // removing anything.
                                if (_automation.TestMode == TestModes.DefaultMode)
                                {
                                    if (_automation.Controller.IsProcessingClick)
                                    {
                                        _automation.Controller.ReleaseMouseButton(0);
                                    }
                                    else
                                        _automation.Controller.ClickOnSprite(test_wordLetters[correctLetterIndexNumber],
                                                                             true, 0);
                                }
                                else
                                {
                                    // InCorrectMode clicks the first wrong index and removes it on
                                    // release. If the list is empty, the _incorrectIndexes[0]
                                    // lookup throws, and the outer catch logs it as an automation
                                    // error.
                                    if (_automation.Controller.IsProcessingClick)
                                    {
                                        _automation.Controller.ReleaseMouseButton(0);
                                        _incorrectIndexes.RemoveAt(0);
                                    }
                                    else
                                        _automation.Controller.ClickOnSprite(test_wordLetters[_incorrectIndexes[0]], true, 0);
                                }
                            }
                            break;
                            #endregion
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// Traces the practice letter. Interaction 17 presses on the shape, interactions -1 and 100
        /// drag it, and 101 confirms with the check button, or in InCorrectMode goes through cancel
        /// and redraw.
        /// </summary>
        [State((int) STATE_TRACELETTER)]
        public void State6()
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
                        base.State6();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                            #region Step 6

                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;

                        // Presses on the draw shape and keeps the button down. The point from
                        // ClickOnSprite becomes the drag start, and the shape's Location becomes
                        // the target.
                        case 17: //Drawing the practice letter
                            startDrawingPoint();
                            break;

                        // Both values drive the same drag step, which only moves while the press
                        // from interaction 17 is still being processed.
                        case -1:
                        case 100:
                            drawingLetters();
                            break;


                        case 101:
                            if (_automation.TestMode == TestModes.DefaultMode)
                            {
                                if (_automation.Controller.IsProcessingClick)
                                {
                                    _automation.Controller.ReleaseMouseButton(0);
                                    // Setting State to 1 here is only read by cancelRedrawLine,
                                    // which this DefaultMode branch does not call.
                                    _automation.State=1;
                                }
                                else
                                    _automation.Controller.ClickOnSprite(test_checkBtn, true, 0);
                            }
                            else
                                cancelRedrawLine();
                            // After cancelRedrawLine reaches 4, the sub-state goes back to 0, so a
                            // later pass through interaction 101 starts again at the cancel click.
                            if(_automation.State == 4)
                                _automation.State=0;
                            break;

                            #endregion
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// The viewing state simulates no input; EmptyAutomationState is given base.State7 and the
        /// current state and interaction.
        /// </summary>
        [State((int) STATE_VIEWLETTER)]
        public void State7()
        {
            _automation.EmptyAutomationState(base.State7, StateManager.State, StateManager.Interaction);
        }

        /// <summary>
        /// Checks the flow and posts the result, then hands control back to the automation.
        /// </summary>
        [State((int) STATE_FINISH)]
        public void State8()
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
                        base.State8();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                            #region Step 8

                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;

                        // VerifyFlowAtEnd is given the current _passed, and its result replaces
                        // it. This happens before interaction 4 posts it.
                        case 3:
                            _logger.Info(@"Validation");
                            _passed = _automation.VerifyFlowAtEnd(_passed);
                            break;

                        case 4:
                            // The first call posts the final result once. Every later call at this
                            // interaction calls AutomationLetsGo instead of posting again.
                            if (!posted)
                            {
                                _logger.Info(@"************************************** Posting Final " + _passed +
                                              " **************************************");
                                _automation.PostFinalResult(_passed);
                                posted = true;
                            }
                            else
                                _automation.AutomationLetsGo(this);
                            break;

                            #endregion
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// Overridden so that ending the activity, including from CheckToEndActivity in each
        /// handler, goes through the automation with this instance.
        /// </summary>
        public override void LetsGo()
        {
            _automation.LetsGo(this);
        }

        /// <summary>
        /// Needs to run before drawingLetters. It sets both ends of the drag and leaves the mouse
        /// pressed.
        /// </summary>
        public void startDrawingPoint()
        {
            _startingPoint = _automation.Controller.ClickOnSprite(test_drawShape, true, 0);
            _endingPoint = test_drawShape.Location;
        }

        /// <summary>
        /// Does nothing unless a click is in progress. Each call moves _startingPoint by
        /// WalkToPoint with step 10, and the button is released once WalkToPoint returns true.
        /// </summary>
        public void drawingLetters()
        {
            if (_automation.Controller.IsProcessingClick)
            {
                if (_automation.Controller.WalkToPoint(ref _startingPoint, _endingPoint, 10))
                {
                    _automation.Controller.ReleaseMouseButton(0);
                }
            }
        }

        /// <summary>
        /// A sub-state machine kept in _automation.State. It goes 0 cancel click, 1 press on the
        /// shape, 2 drag, 3 check click and 4 done. Each step moves on only after its release or
        /// arrival, so it takes several calls.
        /// </summary>
        public void cancelRedrawLine()
        {
            switch (_automation.State)
            {
                case 0: //Click the cancel button
                    if (_automation.Controller.IsProcessingClick)
                    {
                        _automation.Controller.ReleaseMouseButton(0);
                        _automation.State = 1;
                    }
                    else
                        _automation.Controller.ClickOnSprite(test_cancelBtn, true, 0);
                    break;

                // Presses on the shape through the ClickOnSprite overload with 149 and 210, and
                // aims the drag at the shape's centre point. It moves on to 2 straight away,
                // without waiting for a release.
                case 1: //Mouse down on the draw line
                    _startingPoint = _automation.Controller.ClickOnSprite(test_drawShape, false, 0, 149, 210);
                    _endingPoint = _automation.Controller.GetCenterPoint(test_drawShape);
                    _automation.State = 2;
                    break;

                // Stays in 2 until WalkToPoint returns true, then releases the button and moves to
                // the check click.
                case 2: //Walk to the new point
                    if (_automation.Controller.WalkToPoint(ref _startingPoint, _endingPoint, 10))
                    {
                        _automation.Controller.ReleaseMouseButton(0);
                        _automation.State = 3;
                    }
                    break;

                case 3: //Click the check button
                    if (_automation.Controller.IsProcessingClick)
                    {
                        _automation.Controller.ReleaseMouseButton(0);
                        // State 4 is not handled in this switch. State6 sees it after this call
                        // and resets it to 0.
                        _automation.State = 4;
                    }
                    else
                        _automation.Controller.ClickOnSprite(test_checkBtn, true, 0);
                    break;
            }
        }
    }
}
