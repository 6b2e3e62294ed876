using System;
using System.Collections.Generic;
using System.Linq;
using SelvoVel;
using SelvoVel.FreeTheAliens;
using Lanvania.Automation;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Sprites;
using UnityEngine;

namespace SelvoVel.Test_FreeTheAliens
{
    [AutomationActivityTest]
    public class Test_FreeTheAliens : FreeTheAliens.FreeTheAliens
    {
        #region Fields

        private readonly IAutomation _automation;
        private readonly ILogger _logger;

        private bool _endPlayed = false;
        private Dictionary<int, int> _datasetCorrect = new Dictionary<int, int>();
        private bool _automationLetsGo = false;
        private int _automationTally = 0; // trying to match activity tally

        // maintains a hashset of free'd letters.
        private HashSet<string> _freedAliens = new HashSet<string>();

        bool posted = false; // To combat the cycle testing calling the last interaction step.
        bool _passed = true;

        private int _currentInteraction = -1; // Used for CallMethod throw in try catch

        bool nextClickCorrect = false; // Set after searching and finding the correct letter

        #endregion

        public Test_FreeTheAliens(ActivityDependencies dependencies, IAutomation automation)
            : base(dependencies)
        {
            _automation = automation;       // Main test framework component. Handles much of the automation
            _automation.SetupAutomation(this, true); // Sets up default events/delegates
            _automation.Controller.EnableAutomation(); // Enables clicking and dragging

            _logger = dependencies.Logger;  // Logging service instance for saving and customizing logging output

            // Fills a table for datasets 0 to 52: datasets 0-33 expect their own number of correct
            // clicks, and 34-52 wrap around to 0-18. Example: dataset 40 expects 40 - 34 = 6.
            for (int i = 0; i < 53; i++)
            {
                if (i < 34)
                    _datasetCorrect.Add(i, i);
                else
                    _datasetCorrect.Add(i, i - 34); // Dataset number (0-52) to expected number of correct clicks (0-33)
            }

            // Expected flow entries in "state.interaction" format, which VerifyFlow compares
            // against as the states run.
            _automation.Flow.Add(string.Format("{0}.0", 1), false);
            _automation.Flow.Add(string.Format("{0}.0", 2), false);
            _automation.Flow.Add(string.Format("{0}.0", 3), false); // Finish

        }

        [State(1)]
        public void State1_Introduction()
        {
            // Once automation has stopped, every state hands control back to the game and returns
            // before doing any test work.
            CheckLetsGo();
            if (_automationLetsGo) return;

            try // WRAP PRODUCT METHOD
            {
                _currentInteraction = StateManager.Interaction; // Used in WRAP PRODUCT METHOD

                #region Try WRAP PRODUCT METHOD
                // A product exception is logged and posted as a fail. The interaction switch below
                // still runs for this tick, and every later state call returns early.
                try { base.State1_Introduction(); }
                catch (Exception ex)
                {
                    _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, ex.Message));
                    _logger.Error("StackTrace: " + ex.StackTrace);
                    _automation.PostFinalResult(false);
                    _automationLetsGo = true;
                }
                #endregion

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction); // Verifies duration and flow of interaction. 
                        break;
                    case 5:
                        // Subscribes once per door when interaction 5 starts. Entering this
                        // interaction again would subscribe the handler a second time and count
                        // each press twice.
                        Doors.ForEach(SubscribeAlienPressed);
                        break;
                    default:
                        break;
                }

            }
            catch (Exception ex)
            {
                // Any error in the test code itself stops further state handling, but a result is
                // not posted here.
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                _automationLetsGo = true;
            }

        }
        
        private void AlienOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            // Number of aliens "pressed" + 1, add the media name to a hashset, uniq.
            if (nextClickCorrect)
            {
                _automationTally += 1;
                // The hashset keeps each media name once, so repeated presses on the same letter
                // are not counted twice here, although the tally still counts them.
                _freedAliens.Add(((ISprite)sender).MediaName);
            }
        }

        [State(2)]
        public void State2_GameLoop()
        {
            CheckLetsGo();
            if (_automationLetsGo) return;

            try // WRAP PRODUCT METHOD
            {
                _currentInteraction = StateManager.Interaction; // Used in WRAP PRODUCT METHOD

                #region Try WRAP PRODUCT METHOD
                try { base.State2_GameLoop(); }
                catch (Exception ex)
                {
                    _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, ex.Message));
                    _logger.Error("StackTrace: " + ex.StackTrace);
                    _automation.PostFinalResult(false);
                    _automationLetsGo = true;
                }
                #endregion

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction); // Verifies duration and flow of interaction. 
                        // A click is made on one tick and the button is released on the next, so
                        // every click covers two passes through interaction 0.
                        if (!_automation.Controller.IsMouseButtonPressed(0))
                        {
                            if (_automation.Verbose) _logger.Debug("Searching for : " + CorrectLetter);
                            // Stops at the first door that matches. A tick with no matching
                            // clickable alien clicks nothing and tries again on the next pass.
                            foreach (var d in Doors)
                            {
                                if (d.Alien.IsClickable) // Only aliens that can still be clicked
                                {
                                    int index = d.Index;
                                    string letter = Doors[index].GetText();
                                    // Correct aliens are clicked while the tally is at or below
                                    // the dataset's expected count, so one correct click beyond it
                                    // can happen before switching to wrong ones. Example: dataset
                                    // 40 expects 6, so the tally can reach 7.
                                    if (_automationTally <= _datasetCorrect[DataSet])
                                        // Replicate that we're going to stop clicking once we've got them all.
                                    {
                                        if (letter == CorrectLetter)
                                        {
                                            _logger.Info("Click on correct alien, door: " + d.Index);
                                            nextClickCorrect = true;
                                            _automation.Controller.ClickOnSprite(d.Alien);
                                            break; // foreach loop for doors
                                        }
                                    }
                                    else
                                    {
                                        if (letter != CorrectLetter)
                                        {
                                            _logger.Info("Click on WRONG alien");
                                            nextClickCorrect = false;
                                            _automation.Controller.ClickOnSprite(d.Alien);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            _automation.Controller.ReleaseMouseButton(0);
                        }
                        break;

                    case 1:
                        // Restart game on timer finish.
                        StateManager.GoToInteraction(0);
                        break;

                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Script Error in State 2: " + ex.Message);
                _logger.Error("StackTrace: " + ex.StackTrace);
                _automation.PostFinalResult(false);
                _automationLetsGo = true;
            }
        }

        [State(3)]
        public void State3_End()
        {
            CheckLetsGo();
            if (_automationLetsGo) return;

            _currentInteraction = StateManager.Interaction; // Used in WRAP PRODUCT METHOD

            try // WRAP PRODUCT METHOD
            {
                // Goes back to interaction 0 only on the first entry, so the end sequence plays
                // from its start and is not reset on later calls.
                if (!_endPlayed)
                {
                    StateManager.GoToInteraction(0); // Clear all to play end.
                    _endPlayed = true;
                }

                #region Try WRAP PRODUCT METHOD
                base.State3_End();
                #endregion

            }
            catch (Exception ex)
            {
                _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, ex.Message));
                _logger.Error("StackTrace: " + ex.StackTrace);
                _automation.PostFinalResult(false);
                _automationLetsGo = true;
                posted = true;
            }

            // This switch runs even after a product exception in the end state, so the last
            // interaction can still release automation.
            switch (_currentInteraction)
            {

                case 0:
                    _automation.VerifyFlow(StateManager.State, _currentInteraction); // Verifies duration and flow of interaction. 
                    break;
                case 9:  // Idle - the last interaction.
                    // The last interaction can run again during cycle testing. This flag makes
                    // sure the result is posted only once, and the later runs release automation
                    // instead.
                    if (!posted)
                    {
                        posted = true;
                        // Determining the test is dependent on number of clicks that were expected before generating the pass
                        // Tally = # of aliens freed // automationTally = # of correct aliens clicked.
                        if (_automationTally > Tally - 5 && _automationTally < Tally + 5)
                            _logger.Info(string.Format("PASS - Number of aliens saved {0} is within a (5 count threshhold) to the number clicked {1}", Tally , _automationTally));
                        else
                        {
                            _passed = false;
                            _logger.Error(string.Format("FAIL - Number of aliens saved {0} not equal to the number clicked {1}", Tally, _automationTally));
                        }

                        // The flow check can still turn a passing count into a fail. It receives
                        // the count result so that it can combine the two.
                        _passed = _automation.VerifyFlowAtEnd(_passed); // Compares the total flow clicks to an error threshhold to determine pass or fail.
                        _automation.PostFinalResult(_passed); // Post final result to Logger
                    }
                    else
                    {
                        _automation.AutomationLetsGo(this); // automation flag is used to stop execution of further states, interactions.
                    }

                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Required to allow for the Next clicks on arrows when automation ended
        /// </summary>
        public void CheckLetsGo()
        {
            if (_automationLetsGo)
                LetsGo();
        }

        void SubscribeAlienPressed(DoorWithAlien d)
        {
            d.Alien.Pressed += AlienOnPressed;
        }
    }
}
