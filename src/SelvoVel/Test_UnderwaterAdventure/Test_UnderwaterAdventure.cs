/*
 * Drives the UnderwaterAdventure activity as an automated test by subclassing it and wrapping each
 * state handler with checks. The game is played twice. The first pass clicks only non-target
 * bubbles and expects no treasure or correct clicks. The second pass, started by pressing play
 * again from the final state, clicks only target bubbles and expects a win with 30 treasure.
 * State1 records the dataset's distinct target letters, State2 clicks and verifies after each
 * attempt, States 3 and 4 judge the win or loss, and State5 either restarts or posts the combined
 * pass/fail result once.
 */
using System;
using System.Collections.Generic;
using SelvoVel.UnderwaterAdventure;
using SelvoVel.Framework;
using Lanvania.Automation;
using ValneRex.Attributes;
using ValneRex.Sprites;

namespace SelvoVel.Test_UnderwaterAdventure
{
    /// <summary>
    /// Activity Test to test UnderwaterAdventure Activity
    /// </summary>
    [AutomationActivityTest]
    public class Test_UnderwaterAdventure : UnderwaterAdventure.UnderwaterAdventure
    {
        /// <summary>
        /// Interaction index of the state currently being handled, copied from StateManager at the
        /// start of each state method; -1 until the first state runs.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// Overall test verdict; it starts true and any failed check sets it false, so a single
        /// failure in either pass fails the whole run.
        /// </summary>
        private bool _passed = true;
        /// <summary>
        /// Set once the final result has been posted, so later State5 calls hand control back
        /// through AutomationLetsGo instead of posting again.
        /// </summary>
        private bool _posted = false;
        /// <summary>
        /// Distinct letters whose bubbles were chosen for clicking in the current pass; cleared
        /// when the second pass starts, so State3 sees only target-letter clicks.
        /// </summary>
        List<string> _lettersClicked = new List<string>();
        /// <summary>
        /// Distinct target letters across all letter sets of the current dataset, filled in State1
        /// and compared against the clicked letters when the player wins.
        /// </summary>
        List<string> _originalTargetLetters = new List<string>();
        /// <summary>
        /// False during the first (wrong-answers-only) pass and true during the second
        /// (correct-answers-only) pass; it selects the bubble filter, the expected counters and the
        /// State4/State5 outcome.
        /// </summary>
        bool _clickTargetLetterOnly = false;
        IAutomation _automation;
        ValneRex.Framework.ILogger _logger;
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dependencies">Activity dependencies</param>
        /// <param name="auto">Automation reference</param>
        public Test_UnderwaterAdventure(ActivityDependencies dependencies, IAutomation auto)
            : base(dependencies)
        {
            _automation = auto;
            _logger = dependencies.Logger;
            // Automation must be set up before SetFlow, because SetFlow writes into
            // _automation.Flow.
            _automation.SetupAutomation(this, true);
            SetFlow();
        }

        /// <summary>
        /// Flow Definition
        /// </summary>
        private void SetFlow()
        {
            // Registers the keys "1.0" through "5.0", one per state at interaction 0, each with
            // false; VerifyFlow and VerifyFlowAtEnd later check these entries.
            _automation.Flow.Add(string.Format("{0}.0", 1), false);
            _automation.Flow.Add(string.Format("{0}.0", 2), false);
            _automation.Flow.Add(string.Format("{0}.0", 3), false);
            _automation.Flow.Add(string.Format("{0}.0", 4), false);
            _automation.Flow.Add(string.Format("{0}.0", 5), false);
        }

        /// <summary>
        /// Lets the base initialization run, then at interaction 5 gathers the target letters
        /// expected to be asked for. When CheckToEndActivity returns true, LetsGo runs instead of
        /// any of this.
        /// </summary>
        [State(1)]
        public void State1()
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
                    // Errors from the game's own state code are logged as activity errors and
                    // caught here, so the test checks in the switch still run.
                    try { base.State1Initialize(); }
                    catch(Exception ex) { _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        // Duplicates are skipped, so a dataset whose sets target "b", "a", "b"
                        // yields the list b, a.
                        case 5:
                            _originalTargetLetters.Clear();
                            foreach (Common.DynamicDataPOCOs.UnderwaterAdventureLetterSetData set in CurrDataset.LetterSets)
                            {
                                if(!_originalTargetLetters.Contains(set.TargetLetter))
                                    _originalTargetLetters.Add(set.TargetLetter);
                            }
                            break;
                            
                    }
                }
                catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
            }
        }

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
                    try { base.State2GameLoop(); }
                    catch (Exception ex) { _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // Automation State -1 means a click was just issued; any other value
                            // means a new bubble may be clicked.
                            switch (_automation.State)
                            {
                                case -1:
                                    // Releasing the held button and stepping back to the previous
                                    // automation state completes the click and lets the next frame
                                    // pick another bubble.
                                    if (_automation.Controller.IsMouseButtonPressed(0))
                                    {
                                        _automation.Controller.ReleaseMouseButton(0);
                                        _automation.PreviousState();
                                    }
                                    break;
                                default:

                                    // The bubble is looked up every frame; null means no bubble
                                    // currently fits the pass's filter, so no click is made this
                                    // frame.
                                    IGraphic bubbleToClick = FindBubbleToClickOn(_clickTargetLetterOnly);
                                    if (bubbleToClick != null && bubbleToClick.ElementVisible)
                                    {
                                        // Marked -1 before clicking, so the next frame releases
                                        // the mouse instead of starting a second click.
                                        _automation.State = -1;
                                        _automation.Controller.ClickOnSprite(bubbleToClick);
                                    }
                                    // Runs every frame of interaction 0, whether or not a click
                                    // happened, so the counters are checked continuously against
                                    // what the pass expects.
                                    VerifyAfterClick();
                            
                                    break;
                            }
                            break;
                    }

                }
                catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
            }
        }

        /// <summary>
        /// Returns the first visible creature bubble matching the pass's rule. When clickCorrect is
        /// true, that is a bubble whose text equals the current target letter. Otherwise it is a
        /// non-target bubble that is not grayed, chosen only after the audio has finished. The
        /// chosen letter is recorded before any click happens.
        /// </summary>
        private IGraphic FindBubbleToClickOn(bool clickCorrect)
        {
            IGraphic bubble = null;
            foreach (Creature creature in SCreatures)
            {
                if (creature.BubbleGraphic.ElementVisible)
                {
                    
                    string bubbleText = creature.BubbleText.GetText();
                    if ((clickCorrect && bubbleText == CurrLetterSet.TargetLetter)
                            || (!clickCorrect && bubbleText != CurrLetterSet.TargetLetter
                                && !creature.BubbleText.IsGrayed
                                && IsAudioFinishedPlaying))
                    {
                        // Recorded at selection time, so a letter counts as asked for even if the
                        // caller then skips the click because the bubble is not visible.
                        RecordLetterClicked(bubbleText);
                        bubble = creature.BubbleGraphic;
                        break;
                    }
                }
            }
            return bubble;
        }

        /// <summary>
        /// Keeps _lettersClicked free of duplicates, which the string comparison in State3 relies
        /// on.
        /// </summary>
        private void RecordLetterClicked(string letter)
        {
            if (!_lettersClicked.Contains(letter))
            {
                _lettersClicked.Add(letter);
            }
        }

        /// <summary>
        /// Checks score invariants after each frame of the game loop. In the target-only pass,
        /// every correct click must add exactly one treasure, so the two counts must stay equal. In
        /// the wrong-only pass, both counts must stay at zero.
        /// </summary>
        private void VerifyAfterClick()
        {
            if (_clickTargetLetterOnly)
            {
                if (STreasure._posCorrect != CorrectClicks)
                {
                    _logger.Error("**AUTOMATION TEST FAILED** - Treasure Count = (" + STreasure._posCorrect + "), CorrectClick Count = (" + CorrectClicks + "), They should be equal!");
                    _passed = false;
                }
            }
            else
            {
                if (STreasure._posCorrect != 0)
                {
                    _logger.Error("**AUTOMATION TEST FAILED** - Treasure Count increased and it was not supposed to.  Count = (" + STreasure._posCorrect + ")");
                    _passed = false;
                }
                if (CorrectClicks != 0)
                {
                    _logger.Error("**AUTOMATION TEST FAILED** - Correct Clicks Count increased and it was not supposed to.  Count = (" + CorrectClicks + ")");
                    _passed = false;
                }
            }
        }
        
       
        
       
        
        /// <summary>
        /// Winning state: requires exactly 30 treasure and that the set of letters clicked equals
        /// the set of target letters in the dataset.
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
                    
                    // State3PlayerWonCall
                    try { base.State3PlayerWon(); }
                    catch (Exception ex) { _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }
                                   
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);

                            if(STreasure._posCorrect != 30)
                            {
                                _logger.Error("**AUTOMATION TEST FAILED** - Treasure Count = (" + STreasure._posCorrect + "), It should be (" + 30 + ")");
                                _passed = false;
                            }
                            else
                                _logger.Info("**AUTOMATION TEST PASSED** - Treasure Count = (" + STreasure._posCorrect + "), It should be (" + 30 + ")");

                            // Both lists are sorted so order does not matter; each is then
                            // rendered as "(" plus each item with a trailing comma plus ")", e.g.
                            // a and b give "(a,b,)".
                            _originalTargetLetters.Sort();
                            _lettersClicked.Sort();
                            
                            string origLetters = "(";
                            string clickedLetters = "(";
                            for (int i = 0; i < _lettersClicked.Count; i++)
                            {
                                clickedLetters += _lettersClicked[i] + ",";
                            }
                            clickedLetters += ")";

                            for (int i = 0; i < _originalTargetLetters.Count; i++)
                            {
                                origLetters += _originalTargetLetters[i] + ",";
                            }
                            origLetters += ")";

                            if (clickedLetters != origLetters)
                            {
                                _logger.Error("**AUTOMATION TEST FAILED** - Letters asked for " + clickedLetters + ", It should be " + origLetters);
                                _passed = false;
                            }
                            else
                                _logger.Info("**AUTOMATION TEST PASSED** - Letters asked for " + clickedLetters + ", It should be " + origLetters);
                            
                            break;
                    }
                }
                catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
            }
        }

        /// <summary>
        /// Losing state: expected only in the first pass, where no treasure may have been earned;
        /// losing during the target-only pass is a failure.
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
                    // State4 PlayerLost Call
                    try { base.State4_PlayerLost(); }
                    catch (Exception ex) { _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            
                            if (_clickTargetLetterOnly)
                            {
                                _logger.Error("**AUTOMATION TEST FAILED** - Expected to win when clicking target letters only, but lost (Scored " + STreasure._posCorrect + ")");
                                _passed = false;
                            }
                            else
                            {
                                if (STreasure._posCorrect != 0)
                                {
                                    _logger.Error("**AUTOMATION TEST FAILED** - Treasure Count = (" + STreasure._posCorrect + "), It should be (0)");
                                    _passed = false;
                                }
                                else
                                    _logger.Info("**AUTOMATION TEST PASSED** - Treasure Count = (" + STreasure._posCorrect + "), It should be (0)");
                            }
                            break;
                            
                    }
                }
                catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
            }
        }
        
        /// <summary>
        /// Final state: interaction 0 clears any held mouse button, and interaction 2 either starts
        /// the second pass or finishes the test.
        /// </summary>
        [State(5)]
        public void State5()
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
                    
                    // Final State Call
                    try { base.State5Final(); }
                    catch (Exception ex) { _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }
                                   
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            
                            if (_automation.Controller.IsMouseButtonPressed(0))
                            {
                                _automation.Controller.ReleaseMouseButton(0);
                            }                            
                            break;
                            
                        case 2:
                            // Reaching this point in the first pass switches to target-only
                            // clicking; _lettersClicked is cleared so State3 compares only
                            // second-pass clicks, and the automation State is reset to 0 so State2
                            // starts clicking again.
                            if (!_clickTargetLetterOnly)
                            {
                                //Restart the activity
                                _clickTargetLetterOnly = true;
                                _lettersClicked.Clear();
                                _automation.State = 0;
                                OnPlayAgainButton();
                            }
                            else
                            {
                                // Reached at the end of the second pass; VerifyFlowAtEnd can turn
                                // the verdict false before it is logged and posted exactly once.
                                if (!_posted)
                                {
                                    _passed = _automation.VerifyFlowAtEnd(_passed);
                                    _posted = true;
                                    _logger.Info("Final result: " + _passed + " Dataset: " + this.DataSet);
                                    _automation.PostFinalResult(_passed);
                                }
                                else
                                {
                                    // Any later State5 call after posting returns control to the
                                    // automation instead of posting a second result.
                                    _automation.AutomationLetsGo(this);
                                }
                            }
                            break;
                    }
                }
                catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
            }
        }
    }
}
