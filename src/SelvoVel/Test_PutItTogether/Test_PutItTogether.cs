/*
 * Runs the PutItTogether activity as an automated test. Each state method runs the activity's own
 * state, then on set interaction numbers checks that the state was reached in the order listed for
 * the current DataSet, and presses and releases a chosen puzzle piece. _stateIndex and StateArrays
 * carry the order check across states, and _twiceThrough limits each piece interaction to two
 * entries. SetFlow registers the states each dataset should visit. EndActivity, reached from the
 * last state of every listed order, posts the result once.
 */
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Framework;
using ValneRex.Manager;

using ValneRex.Sprites;
using System;
using System.Collections.Generic;

namespace SelvoVel.Test_PutItTogether
{
    /// <summary>
    /// States are bound through State attributes using the base's state values. Each method follows
    /// one pattern: when CheckToEndActivity is true it calls LetsGo; otherwise base-state
    /// exceptions are logged as activity errors and automation exceptions as automation errors.
    /// </summary>
    [AutomationActivityTest]
    public class Test_PutItTogether : PutItTogether.PutItTogether
    {
        #region Members

        private readonly IAutomationDetector _automationDetector;
        private readonly IAutomation _automation;
        private readonly ILogger _logger;
        /// <summary>
        /// Interaction captured before the base state runs; each switch acts on it.
        /// </summary>
        private int _currentInteraction;
        /// <summary>
        /// Starts true. Failed checks clear it, and EndActivity replaces it with the result of
        /// VerifyFlowAtEnd.
        /// </summary>
        private bool _passed;
        private bool _posted;
        /// <summary>
        /// A single generator created once and used only in GUI mode to pick a piece.
        /// </summary>
        private readonly Random _randomInt;
        /// <summary>
        /// Counts entries into a piece interaction since the state's set-up interaction reset it.
        /// The first entry presses, the second releases (or presses again if no press is held), and
        /// any further entries do nothing.
        /// </summary>
        private int _twiceThrough;
        /// <summary>
        /// Piece index used in StrategyReminder: 4 for DataSet 2, and 1 for any other dataset.
        /// </summary>
        private int _puzzleIndex;
        /// <summary>
        /// Position in the current dataset's order array. It is advanced before each check, so the
        /// first check reads entry 1 and entry 0 is never compared.
        /// </summary>
        private int _stateIndex;
        /// <summary>
        /// Expected state order for each dataset, indexed by DataSet.
        /// </summary>
        private List<int[]> StateArrays;

        #endregion Members

        #region Constructors

        /// <summary>
        /// Instantiates a new instance of the <see cref="Test_PutItTogether" /> class.
        /// </summary>
        /// <param name="dependencies">The dependencies.</param>
        public Test_PutItTogether(ActivityDependencies dependencies, IAutomation auto, IAutomationDetector automationDetector)
            : base(dependencies)
        {
            _currentInteraction = -1;
            _passed = true;
            _posted = false;

            _randomInt = new Random();

            _twiceThrough = 0;

            _stateIndex = 0;
            // Entry 0 is empty, and each other entry begins with an unused 0. For DataSet 2 the
            // successive checks expect 1, then 4, then 6. For DataSet 0 or above 3, the first
            // check indexes outside the list, and the state's outer catch logs the exception.
            var StateArrays = new List<int[]> {
				new int[0],
				new int[] {0,1,2,3,5},
				new int[] {0,1,4,6},
				new int[] {0,1,4,7},
			};
            // The local list shadows the field of the same name until this line stores it.
            this.StateArrays = StateArrays;

            _automation = auto;
            _logger = dependencies.Logger;
            _automationDetector = automationDetector;

            _automation.SetupAutomation(this, true);
            // SetFlow branches on DataSet at this point, during construction.
            SetFlow();
        }

        #endregion Constructors

        #region States

        [State((int)Intro)]
        public void State1_Intro()
        {
            // When CheckToEndActivity is true, LetsGo is called and neither the base state nor any
            // check runs.
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {

                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        // Wrapped separately so that an exception in the activity's own state is
                        // logged and this state's automation steps still run.
                        base.Intro_State();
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
			            // Records the state in _automation.State, advances _stateIndex, and
			            // compares against the dataset's order. For DataSet 1 this first
			            // comparison reads StateArrays[1][1], which is 1.
			            case 1:
                            _automation.State = ((int)Intro);
                            _stateIndex++;
                            if (StateArrays[DataSet][_stateIndex] != _automation.State)
                            {
                                _logger.Error("Dataset executed in the wrong order. Shouldn't be in State " + _automation.State + " right now. Should be in State " + StateArrays[DataSet][_stateIndex]);
                                _passed = false;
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

        [State((int)ScrambledPuzzle)]
        public void State2_ScrambledPuzzle()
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
                        base.ScrambledPuzzle_State();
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
                        // Same order check for this state. _twiceThrough is reset so that
                        // interaction 4 gets its two entries.
                        case 3:
                            _automation.State = ((int)ScrambledPuzzle);
                            _stateIndex++;
                            if (StateArrays[DataSet][_stateIndex] != _automation.State)
                            {
                                _logger.Error("Dataset executed in the wrong order. Shouldn't be in State " + _automation.State + " right now. Should be in State " + StateArrays[DataSet][_stateIndex]);
                                _passed = false;
                            }
                            _twiceThrough = 0;
                            break;

                        // The first entry presses piece 4, or in GUI mode a random piece from 0 to
                        // 4; the second entry releases if that press is still held. For example,
                        // with IsGUIMode false the first entry presses TestDinoPuzzlePieces[4].
                        case 4:
                            if (_twiceThrough < 2)
                            {
                                _twiceThrough++;
                                if (!_automation.Controller.IsProcessingClick) // not started dragging yet
                                {
                                    var destIndex = 4;
                                    if (_automationDetector.IsGUIMode)
                                       destIndex = randomPuzzlePiece();
							
                                    ClickOnSprite(this.TestDinoPuzzlePieces[destIndex]);
                                }
                                else
                                    // already started dragging, release mouse button
                                    _automation.Controller.ReleaseMouseButton();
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

        [State((int)TeachStrategy)]
        public void State3_TeachStrategy()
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
                        base.TeachStrategy_State();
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
                        // Order check for this state, with _twiceThrough reset for interaction 12,
                        // which presses and then releases TestWordPuzzlePieces[2] over two
                        // entries.
                        case 11:
                            _automation.State = ((int)TeachStrategy);
                            _stateIndex++;
                            if (StateArrays[DataSet][_stateIndex] != _automation.State)
                            {
                                _logger.Error("Dataset executed in the wrong order. Shouldn't be in State " + _automation.State + " right now. Should be in State " + StateArrays[DataSet][_stateIndex]);
                                _passed = false;
                            }
                            _twiceThrough = 0;
                            break;
                        case 12:
                            if(_twiceThrough < 2)
                            {
                                _twiceThrough ++;
                                if (!_automation.Controller.IsProcessingClick) // not started dragging yet
                                    ClickOnSprite(TestWordPuzzlePieces[2]);
                                else
                                    _automation.Controller.ReleaseMouseButton(); // already started dragging, release mouse button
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

        [State((int)StrategyReminder)]
        public void State4_StrategyReminder()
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
                        base.StrategyReminder_State();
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
                        case 9:
                            _automation.State = ((int)StrategyReminder);
                            _stateIndex++;
                            if (StateArrays[DataSet][_stateIndex] != _automation.State)
                            {
                                _logger.Error("Dataset executed in the wrong order. Shouldn't be in State " + _automation.State + " right now. Should be in State " + StateArrays[DataSet][_stateIndex]);
                                _passed = false;
                            }
                            _twiceThrough = 0;
                            break;

                        // Presses TestWordPuzzlePieces[4] when DataSet is 2 and
                        // TestWordPuzzlePieces[1] otherwise, then releases on the next entry;
                        // _puzzleIndex is set again on both entries.
                        case 10:
                            if (_twiceThrough < 2)
                            {
                                if (DataSet == 2)
                                    _puzzleIndex = 4;
                                else
                                    _puzzleIndex = 1;

                                _twiceThrough++;

                                if (!_automation.Controller.IsProcessingClick) // not started dragging yet
                                    ClickOnSprite(TestWordPuzzlePieces[_puzzleIndex]);
                                else
                                    _automation.Controller.ReleaseMouseButton(); // already started dragging, release mouse button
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

        [State((int)ImportantPiecesNouns)]
        public void State5_ImportantPiecesNouns()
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
                        base.ImportantPiecesNouns_State();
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
                        // Besides the order check, reaching this state under any dataset other
                        // than 1 fails the test; both errors can be logged for one entry.
                        case 6:
                            _automation.State = ((int)ImportantPiecesNouns);
                            _stateIndex++;
                            if (DataSet!=1)
                            {
                                _logger.Error("State 5 should only ever be accessed by Dataset 1. It is currently being accessed by Dataset " + DataSet);
                                _passed = false;
                            }
                            if (StateArrays[DataSet][_stateIndex] != _automation.State)
                            {
                                _logger.Error("Dataset executed in the wrong order. Shouldn't be in State " + _automation.State + " right now. Should be in State " + StateArrays[DataSet][_stateIndex]);
                                _passed = false;
                            }
                            break;
                        // Interaction 7 ends the run through EndActivity, as it does in the two
                        // states that follow.
                        case 7:
                            EndActivity();
                            break;
                    }
                }
                catch (System.Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State((int)ImportantPiecesVerbs)]
        public void State6_ImportantPiecesVerbs()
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
                        base.ImportantPiecesVerbs_State();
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
                        // As in the nouns state, but only DataSet 2 may reach this state.
                        case 6:
                            _automation.State = ((int)ImportantPiecesVerbs);
                            _stateIndex++;
                            if (DataSet!=2)
                            {
                                _logger.Error("State 6 should only ever be accessed by Dataset 2. It is currently being accessed by Dataset " + DataSet);
                                _passed = false;
                            }
                            if (StateArrays[DataSet][_stateIndex] != _automation.State)
                            {
                                _logger.Error("Dataset executed in the wrong order. Shouldn't be in State " + _automation.State + " right now. Should be in State " + StateArrays[DataSet][_stateIndex]);
                                _passed = false;
                            }
                            break;
                        case 7:
                            EndActivity();
                            break;
                    }
                }
                catch (System.Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State((int)ImportantPiecesAdjectives)]
        public void State7_ImportantPiecesAdjectives()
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
                        base.ImportantPiecesAdjectives_State();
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
                        // As in the nouns state, but only DataSet 3 may reach this state.
                        case 6:
                            _automation.State = ((int)ImportantPiecesAdjectives);
                            _stateIndex++;
                            if (DataSet!=3)
                            {
                                _logger.Error("State 7 should only ever be accessed by Dataset 3. It is currently being accessed by Dataset " + DataSet);
                                _passed = false;
                            }
                            if (StateArrays[DataSet][_stateIndex] != _automation.State)
                            {
                                _logger.Error("Dataset executed in the wrong order. Shouldn't be in State " + _automation.State + " right now. Should be in State " + StateArrays[DataSet][_stateIndex]);
                                _passed = false;
                            }
                            break;
                        case 7:
                            EndActivity();
                            break;
                    }
                }
                catch (System.Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

        #endregion States

        #region PrivateMethods

        /// <summary>
        /// Clicks on sprite.
        /// </summary>
        /// <param name="sprite">The sprite.</param>
        /// <param name="center">if set to <c>true</c> [center].</param>
        private void ClickOnSprite(ISprite sprite, bool center = false)
        {
            // Both handlers are attached before the click is issued, so they are in place for any
            // press events it raises. Each handler detaches itself on its first call, so one
            // subscription logs at most one begin and one end.
            sprite.PressBegan += sprite_PressBegan;
            sprite.PressEnded += sprite_PressEnded;
            _automation.Controller.ClickOnSprite(sprite, center);
        }

        /// <summary>
        /// Handles the PressEnded event of the sprite control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="PressEventArgs" /> instance containing the event data.</param>
        private void sprite_PressEnded(object sender, PressEventArgs e)
        {
            if (_automation.Verbose) _logger.Debug("Click Ended");
            // Detaching through sender removes the handler from the same sprite ClickOnSprite
            // attached it to.
            var sprite = (ISprite) sender;
            sprite.PressEnded -= sprite_PressEnded;
        }

        /// <summary>
        /// Handles the PressBegan event of the sprite control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="PressEventArgs" /> instance containing the event data.</param>
        private void sprite_PressBegan(object sender, PressEventArgs e)
        {
            if (_automation.Verbose) _logger.Debug("Click Began");
            var sprite = (ISprite) sender;
            sprite.PressBegan -= sprite_PressBegan;
        }

        /// <summary>
        /// Picks a random wordbox puzzle piece to move to center spot.
        /// </summary>
        /// <returns>Random index.</returns>
        private int randomPuzzlePiece()
        {
            return RandomHelper(_randomInt);
        }

        /// <summary>Random helper method.</summary>
        /// <param name="rng">The input rng.</param>
        /// <returns>rng(0-5) [0,5).</returns>
        private int RandomHelper(Random rng)
        {
            // Next(5) yields 0 to 4. TestDinoPuzzlePieces therefore needs at least five entries,
            // the same bound the fixed index 4 needs.
            return rng.Next(5);
        }

        /// <summary>
        /// The first call merges the flow verdict into _passed through VerifyFlowAtEnd, then logs
        /// and posts it and sets _posted. Later calls only call AutomationLetsGo, so the result is
        /// posted at most once.
        /// </summary>
        private void EndActivity()
        {
            if (!_posted)
            {
                _passed = _automation.VerifyFlowAtEnd(_passed);
                _logger.Info("Final result: " + _passed + " Dataset: " + DataSet);
                _posted = true;
                _automation.PostFinalResult(_passed);
            }
            else
            {
                _automation.AutomationLetsGo(this);
            }
        }

        /// <summary>
        /// Adds "n.0" keys matching the non-zero entries of the dataset's order. DataSet 1 gets 1,
        /// 2, 3 and 5; DataSet 2 gets 1, 4 and 6; DataSet 3 and above get 1, 4 and 7; DataSet 0 or
        /// below adds nothing.
        /// </summary>
        private void SetFlow()
        {
            if (DataSet == 1)
            {
                _automation.Flow.Add(string.Format("{0}.0", 1), false);
                _automation.Flow.Add(string.Format("{0}.0", 2), false);
                _automation.Flow.Add(string.Format("{0}.0", 3), false);
                _automation.Flow.Add(string.Format("{0}.0", 5), false);
            }
            if (DataSet == 2)
            {
                _automation.Flow.Add(string.Format("{0}.0", 1), false);
                _automation.Flow.Add(string.Format("{0}.0", 4), false);
                _automation.Flow.Add(string.Format("{0}.0", 6), false);
            }
            if(DataSet >= 3)
            {
                _automation.Flow.Add(string.Format("{0}.0", 1), false);
                _automation.Flow.Add(string.Format("{0}.0", 4), false);
                _automation.Flow.Add(string.Format("{0}.0", 7), false);
            }
        }
        #endregion
    }
}
