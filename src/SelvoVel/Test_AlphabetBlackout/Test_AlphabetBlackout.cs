/*
 * Runs the alphabet blackout activity under automation. Each state method runs the base activity's
 * step, then acts at chosen interactions: it checks the expected flow, clicks a tile or marks a
 * failure. DefaultMode clicks the target tile and fails on the wrong-answer path at 4.5.
 * InCorrectMode clicks a distractor and fails on the win screen at 3.3. The flow entries made in
 * the constructor are checked at ActivityComplete together with _passed, and the result is posted
 * once. Before any step, each state asks the automation whether to end and, if so, calls LetsGo
 * instead.
 */
using System;
using System.Collections.Generic;
using SelvoVel.AlphabetBlackout;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Framework;
using ValneRex.Primitives;

namespace SelvoVel.Test_AlphabetBlackout
{
    [AutomationActivityTest,AutomationMode(TestModes.DefaultMode), AutomationMode(TestModes.InCorrectMode)]
    public class Test_AlphabetBlackout : AlphabetBlackout.AlphabetBlackout
    {
        private readonly IAutomation _automation;
        private readonly IAutomationDetector _automationDetector;
        private readonly ILogger _logger;

        /// <summary>
        /// Guards PostFinalResult so the result is posted only once.
        /// </summary>
        bool posted = false;

        private string _imageName;

        /// <summary>
        /// -1 until a state runs. Each state copies the interaction before the base step, so its
        /// switch acts on the interaction it entered with even if the base step moves on.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// Starts true, is set false on the wrong path for the mode, and is finally replaced by
        /// VerifyFlowAtEnd's return value.
        /// </summary>
        private bool _passed = true;
        /// <summary>
        /// Indexes of the tiles in use other than the target, rebuilt at 2.5 in InCorrectMode and
        /// read at 2.6.
        /// </summary>
        private List<int> detractorLetter{get;set;}

        public Test_AlphabetBlackout(ActivityDependencies dependencies, IAutomation auto, IDateTime datetime, IAutomationDetector automationDetector)
            : base(dependencies)
        {
            _automation = auto;
            _automationDetector = automationDetector;
            _logger = dependencies.Logger;

            _automation.SetupAutomation(this, true);
            _automation.State = 0;
            // Only for data set 2 in non-GUI DefaultMode runs, LastGameTime is set to a fixed
            // value, whether or not it already exists.
            if(DataSet == 2 && _automation.TestMode == TestModes.DefaultMode && !_automationDetector.IsGUIMode)
            {
                if(ActivitySpecific.ContainsKey("LastGameTime"))
                    ActivitySpecific["LastGameTime"] = "01,01,01";
                else
                    ActivitySpecific.Add("LastGameTime","01,01,01");
            }

            // Flow keys are "state.interaction" strings starting as false; for example,
            // string.Format("{0}.0", 2) gives "2.0". Each state calls VerifyFlow with its state at
            // interaction 0.
            detractorLetter = new List<int>();
            //Set the state in here
            _automation.Flow.Add(string.Format("{0}.0", 1), false);
            // Prompt, Start and ActivityComplete are expected in both modes. The win states and
            // the wrong-answer states are each expected in only one mode.
            _automation.Flow.Add(string.Format("{0}.0", 2), false); 
            // The completion state's key is the ActivityCompleteState constant followed by ".0".
            _automation.Flow.Add(string.Format("{0}.0", ActivityCompleteState), false); 

            // For any mode other than these two, only the three shared entries are expected.
            if (_automation.TestMode == TestModes.DefaultMode)
            {
                _automation.Flow.Add(string.Format("{0}.0", 3), false); 
                _automation.Flow.Add(string.Format("{0}.0", 5), false); 
            }

            if (_automation.TestMode == TestModes.InCorrectMode)
            {
                _automation.Flow.Add(string.Format("{0}.0", 4), false); 
                _automation.Flow.Add(string.Format("{0}.0", 6), false); 
            }
        }

        [State(1)]
        public void State1()
        {
            // States 1, 5 and 6 take no automation action; EmptyAutomationState receives the base
            // step together with the current state and interaction.
            _automation.EmptyAutomationState(base.State1, StateManager.State, StateManager.Interaction);
        }
        [State(2)]
        public void State2()
        {
            // When the automation says to end, the base step is skipped and LetsGo runs instead.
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
                        // The inner catch logs the activity's own failure as an activity error and
                        // lets the switch below still run.
                        base.State2();
                    }
                    catch(Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                            #region Step 2

                        case 0:
                            // Interaction 0 is the entry of the state, which is checked against
                            // the expected flow.
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 1: //wordholder
                            break;
                        case 2://Show the correct letters
                            break;
                        case 3: //Show the incorrect letters
                            break;
                        case 4: //Start dimming the graphic
                            break;

                        case 5: //Letter Graphics
                            // The distractors are rebuilt every round as every tile in use other
                            // than the target. In InCorrectMode, detractorLetter[0] is the tile
                            // clicked at 2.6, so at least one distractor must exist.
                            if(_automation.TestMode == TestModes.InCorrectMode)
                            {
                                detractorLetter.Clear();
                                // For example, tiles in use {2, 5, 7} with target 5 give
                                // detractorLetter [2, 7], and tile 2 is then clicked.
                                foreach (int index in test_gameBoard.test_currentlyUsingIndexes)
                                {
                                    if (index != test_gameBoard.test_CurrentTargetIndex)
                                    {
                                        detractorLetter.Add(index);
                                    }
                                }
                            }
                            break;

                        case 6: //Click the letter for the picture
                            if(_automation.TestMode == TestModes.DefaultMode)
                            {
                                // While a click is still being processed, this pass only releases
                                // the button; otherwise the target tile is clicked.
                                if(_automation.Controller.IsProcessingClick)
                                {
                                    _automation.Controller.ReleaseMouseButton(0);
                                }
                                else
                                {
                                    _logger.Info(@"---********---- State 2.6 Click the correct tile ---********---- " + test_gameBoard.Tiles[test_gameBoard.test_CurrentTargetIndex].TileText);
                                    // The tile's TileWithTarget sprite is clicked, and the tile's
                                    // text is logged so the run can be followed.
                                    _automation.Controller.ClickOnSprite(test_gameBoard.Tiles[test_gameBoard.test_CurrentTargetIndex].TileWithTarget, true, 0);
                                }
                            }
                            else
                            {
                                // Same release-or-click handling as the DefaultMode branch, but
                                // aimed at the first distractor.
                                if(_automation.Controller.IsProcessingClick)
                                {
                                    _automation.Controller.ReleaseMouseButton(0);
                                }
                                else
                                {
                                    _logger.Info(@"---********---- State 2.6 The correct tile is: " + test_gameBoard.Tiles[test_gameBoard.test_CurrentTargetIndex].TileText);
                                    // Uses the first index collected at 2.5.
                                    _logger.Info(@"---********---- State 2.6 Click the incorrect tile ---********---- " + test_gameBoard.Tiles[detractorLetter[0]].TileText);
                                    _automation.Controller.ClickOnSprite(test_gameBoard.Tiles[detractorLetter[0]].TileWithTarget, true, 0);
                                }
                            }
                            break;

                            #endregion
                    }
                }
                catch (Exception e)
                {
                    // Failures in the automation code itself are logged as automation errors,
                    // separate from the activity's errors.
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State(3)]
        public void State3()
        {
                // Same pattern as State2: end check, base step in its own try, then the switch on
                // the entry interaction.
                if(_automation.CheckToEndActivity())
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
                            base.State3();
                        }
                        catch(Exception e)
                        {
                            _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                        }

                        switch (_currentInteraction)
                        {
                            case 0:
                                _automation.VerifyFlow(StateManager.State, _currentInteraction);
                                break;
                            case 1: //End of round
                                break;
                            case 2: //Setup the win screen (if reward)
                                break;
                            case 3: //Play the win screen
                                // Reaching the win screen in InCorrectMode means a correct tile
                                // was chosen, so the run fails.
                                if (_automation.TestMode == TestModes.InCorrectMode)
                                {
                            _logger.Error(@"********** In state 3.3 **********");
                            _logger.Error(@"********** This failure is because the test mode is set to incorrect but the test selected the correct answer. **********");
                                    _passed = false;
                                }
                                break;
                    }
                }
                    catch(Exception e)
                    {
                        _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                    }
                }
        }

        [State(4)]
        public void State4()
        {
            // Same pattern as State2, for the wrong-answer path.
            if(_automation.CheckToEndActivity())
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

                    switch(_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 1: //userSelectsWrongAnswer
                            break;
                        case 2: //increaseWrongCounter
                            break;
                        case 3: //resetCorrectCounter
                            break;
                        case 4: //checkRow
                            break;
                        case 5:
                //Activity went to an incorrect CHOP
                            if(_automation.TestMode == TestModes.DefaultMode)
                            {
                            _logger.Error(@"********** In state 4.5 **********");
                            _logger.Error(@"********** This failure is because the test mode is set to 'correct' and the incorrect answer was selected. **********");
                                _passed = false;
                        }
                                break;
                }
            }
                catch(Exception e)
            {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State(5)]
        public void State5()
        {
            _automation.EmptyAutomationState(base.State5, StateManager.State, StateManager.Interaction);
        }

        [State(6)]
        public void State6()
        {
            _automation.EmptyAutomationState(base.State6, StateManager.State, StateManager.Interaction);
        }

        [State(-9999)]
        public void RewardScreenState()
        {
            // Same pattern as the other states, around the reward screen.
            if(_automation.CheckToEndActivity())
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
                    catch(Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch(_currentInteraction)
                    {
                        // At interaction 53 the reward screen is skipped by handing control back
                        // to the automation.
                        case 53: //SetupWinScreenState
                            _automation.AutomationLetsGo(this);
                            break;
                    }
                }
                catch(Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State(ActivityCompleteState)]
        public void ActivityComplete()
        {
            // Same pattern as the other states, around the base activity's completion.
            if(_automation.CheckToEndActivity())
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
                        base.ActivityComplete();
                    }
                    catch(Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }
                    switch(_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;

                        case 1:
                            _logger.Info(@"Validation");
                            // Hands the current result to the flow check; its return value becomes
                            // the result posted at interaction 3.
                            _passed = _automation.VerifyFlowAtEnd(_passed);
                            break;

                        // The result is posted once at interaction 3. Later calls at 3 continue
                        // the run instead of posting again.
                        case 3:
                        if(!posted)
                        {
                            _logger.Info(@"* * * * * Pass/Fail state = " + _passed + @" * * * * *");
                            // Logs and posts the combined pass or fail result, then sets the flag
                            // so a later pass at this interaction hands control back instead.
                            _automation.PostFinalResult(_passed);
                            posted = true;
                        }
                        else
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
    }
}
