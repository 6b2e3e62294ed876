/*
 * Drives the SilabasIntroduccion activity under automation by overriding all seven of its states.
 * Each override first checks whether the automation wants the activity ended, then runs the base
 * state, then acts on the interaction number read before that base call. Input comes from three
 * helpers that each do one small step per call. DragLetter places letters, ClickOnVowels serves
 * the vowel-change and letter-animation states, and SelectVowel serves the two syllable states, so
 * a gesture finishes only across repeated entries. DragLetter and SelectVowel share beginPoint and
 * endPoint as pointer position and drop target. The normal verdict is posted once, from the last
 * state, after VerifyFlowAtEnd checks the Flow table.
 */
using QuaviTix;
using ValneRex;
using ValneRex.Framework;
using ValneRex.Primitives;
using SelvoVel;
using SelvoVel.SilabasIntroduccion;
using ValneRex.Attributes;
using Lanvania.Automation.Interface;
using ValneRex.Sprites;
using Lanvania.Automation;
using System;
using UnityEngine;
using Point = QuaviTix.Point;

namespace SelvoVel.Test_SilabasIntroduccion
{
    /// <summary>
    /// Test harness for SilabasIntroduccion. Incorrect mode drops letters and vowels in wrong
    /// places before the right ones, and Alternate mode picks vowels from the end of the list.
    /// </summary>
    [AutomationActivityTest]
    [AutomationMode(TestModes.Incorrect, Language.Spanish, true)]
    [AutomationMode(TestModes.Correct, Language.Spanish, true)]
    [AutomationMode(TestModes.Alternate, false)]
    public class Test_SilabasIntroduccion : SilabasIntroduccion.SilabasIntroduccion
    {
        /// <summary>
        /// Automation service that supplies the mouse controller, the TestMode that picks correct
        /// or wrong moves, the Flow table, and the State integer that SelectVowel uses as its step
        /// counter.
        /// </summary>
        private readonly IAutomation _automation;
        private readonly IAutomationDetector _automationDetector;
        private readonly ILogger _logger;
        /// <summary>
        /// Current pointer position during a drag. It is set from the point ClickOnSprite returns
        /// when a sprite is pressed, and WalkToPoint advances it by reference toward endPoint on
        /// each call.
        /// </summary>
        private Point beginPoint;
        /// <summary>
        /// Drop target, either the center of a letter collider in DragLetter or of test_dragbox in
        /// SelectVowel, computed as location plus half the width and half the height.
        /// </summary>
        private Point endPoint;
        /// <summary>
        /// Guards the final posting in HighlightEachSyllable_State, so the flow-based verdict is
        /// posted at most once.
        /// </summary>
        private bool posted = false;
        /// <summary>
        /// Starts at -1, a value that no switch case handles.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// Passed to VerifyFlowAtEnd as the incoming verdict. This class assigns it only from that
        /// call's return value, so it enters that call as true.
        /// </summary>
        private bool _passed = true;

        /// <summary>
        /// Index into test_lettersUpRight of the letter DragLetter presses next. It rises by one
        /// after each correct drop.
        /// </summary>
        private int _letterToDrag = 0;
        /// <summary>
        /// Index into test_vowelsHiList of the vowel that ClickOnVowels presses.
        /// </summary>
        private int _currentVowelLetter = 0;
        /// <summary>
        /// Wrong drops completed in SelectVowel step 0 for the current vowel. Step 2 clears it.
        /// </summary>
        private int _incorrectCount = 0;
        /// <summary>
        /// In Incorrect mode, true once the current letter has been dropped wrong, which sends the
        /// next drag to the correct collider.
        /// </summary>
        private bool _letterDroppedWrongOnce = false;
        
        public Test_SilabasIntroduccion(ActivityDependencies dependencies, IAutomation auto, IDateTime datetime,  IAutomationDetector automationDetector) : base(dependencies)
        {
            _automation = auto;
            _automationDetector = automationDetector;
            _logger = dependencies.Logger;
            _automation.SetupAutomation(this);
            // _automation.State is used as SelectVowel's step counter (0 to 2), so it must start
            // at 0.
            _automation.State = 0;

            // Interaction 0 of each of the seven states must be reached for VerifyFlowAtEnd to
            // pass.
            _automation.Flow.Add(1 + ".0", false);
            _automation.Flow.Add(2 + ".0", false);
            _automation.Flow.Add(3 + ".0", false);
            _automation.Flow.Add(4 + ".0", false);
            _automation.Flow.Add(5 + ".0", false);
            _automation.Flow.Add(6 + ".0", false);
            _automation.Flow.Add(7 + ".0", false);
        }

        #region States

        [State(1)]
        public void Intro_State()
        {
            // Every one of the seven states opens with this exit. When it is taken, neither the
            // base state, VerifyFlow nor any input helper runs for this call.
            if (_automation.CheckToEndActivity()) { LetsGo(); return; }
            try
            {
                // Copied before the base state runs, so the switch acts on the interaction current
                // on entry even if the base call changes StateManager.Interaction. The log lines
                // read StateManager directly instead.
                _currentInteraction = StateManager.Interaction;

                try
                {
                    // Exceptions from the base state are caught here, so the switch below still
                    // runs, including VerifyFlow for interaction 0.
                    base.Intro_State();
                }
                catch (Exception productException)
                {
                    // Unlike the other harness, a product exception posts a failed result right
                    // away. The script then still runs the interaction switch that follows.
                    _logger.Error("Test FAILED due to Product exception - State: " + StateManager.State + " Interaction: " + StateManager.Interaction + " Message: " + productException.Message);
                    _logger.Error(productException.StackTrace);
                    // This failure is posted at once, apart from the single verdict posting in
                    // HighlightEachSyllable_State.
                    _automation.PostFinalResult(false);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        // Marks this state's interaction 0 as visited in the Flow table filled in
                        // the constructor.
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                }
            }
            catch (Exception automationException)
            {
                // Arguments are ordered so that {3} is _automation.State, which in this class
                // holds SelectVowel's current step.
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, automationException.Message, _automation.State));
                _logger.Error(automationException.StackTrace);
                _automation.PostFinalResult(false);
                return;
            }

        }

        [State(2)]
        public void PlaceLetters_State()
        {
            if (_automation.CheckToEndActivity()) { LetsGo(); return; }
            try
            {
                _currentInteraction = StateManager.Interaction;

                try
                {
                    base.PlaceLetters_State();
                }
                catch (Exception productException)
                {
                    _logger.Error("Test FAILED due to Product exception - State: " + StateManager.State + " Interaction: " + StateManager.Interaction + " Message: " + productException.Message);
                    _logger.Error(productException.StackTrace);
                    _automation.PostFinalResult(false);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    // Each entry at interaction 4 makes DragLetter take one step of a drag: a
                    // press, a walk toward the target, or the release.
                    case 4:
                        DragLetter();
                        break;
                }
            }
            catch (Exception automationException)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, automationException.Message, _automation.State));
                _logger.Error(automationException.StackTrace);
                _automation.PostFinalResult(false);

                return;
            }

        }
        
        [State(3)]
        public void ChangeVowel_State()
        {
            if (_automation.CheckToEndActivity()) { LetsGo(); return; }
            try
            {
                _currentInteraction = StateManager.Interaction;

                try
                {
                    base.ChangeVowel_State();
                }
                catch (Exception productException)
                {
                    _logger.Error("Test FAILED due to Product exception - State: " + StateManager.State + " Interaction: " + StateManager.Interaction + " Message: " + productException.Message);
                    _logger.Error(productException.StackTrace);
                    _automation.PostFinalResult(false);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        // Resets the vowel index when the state starts. ClickOnVowels chooses it
                        // again from enabled sprites anyway.
                        _currentVowelLetter = 0;
                        break;
                    // ClickOnVowels releases first whenever the button is down, so a press left by
                    // the previous call is finished before a new vowel is pressed.
                    case 6:
                        ClickOnVowels();
                        break;
                }
            }
            catch (Exception automationException)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, automationException.Message, _automation.State));
                _logger.Error(automationException.StackTrace);
                _automation.PostFinalResult(false);

                return;
            }

        }

        [State(4)]
        public void LetterAnimation_State()
        {
            if (_automation.CheckToEndActivity()) { LetsGo(); return; }
            try
            {
                _currentInteraction = StateManager.Interaction;

                try
                {
                    base.LetterAnimation_State();
                }
                catch (Exception productException)
                {
                    _logger.Error("Test FAILED due to Product exception - State: " + StateManager.State + " Interaction: " + StateManager.Interaction + " Message: " + productException.Message);
                    _logger.Error(productException.StackTrace);
                    _automation.PostFinalResult(false);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    // Same helper as interaction 6 of ChangeVowel_State, with the same
                    // first-or-last choice made by TestMode.
                    case 10:
                        ClickOnVowels();
                        break;
                }
            }
            catch (Exception automationException)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, automationException.Message, _automation.State));
                _logger.Error(automationException.StackTrace);
                _automation.PostFinalResult(false);
                return;
            }
        }
        
        [State(5)]
        public void ClickOnEachSyllable_State()
        {
            if (_automation.CheckToEndActivity()) { LetsGo(); return; }
            try
            {
                _currentInteraction = StateManager.Interaction;

                try
                {
                    base.ClickOnEachSyllable_State();
                }
                catch (Exception productException)
                {
                    _logger.Error("Test FAILED due to Product exception - State: " + StateManager.State + " Interaction: " + StateManager.Interaction + " Message: " + productException.Message);
                    _logger.Error(productException.StackTrace);
                    _automation.PostFinalResult(false);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    // Interaction 5 here and in CorrectSyllableDragged_State drives SelectVowel.
                    // Both share _automation.State and _incorrectCount, so a step reached in one
                    // state carries into the other.
                    case 5:
                        SelectVowel();
                        break;
                }
            }
            catch (Exception automationException)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, automationException.Message, _automation.State));
                _logger.Error(automationException.StackTrace);
                _automation.PostFinalResult(false);

                return;
            }

        }
        
        [State(6)]
        public void CorrectSyllableDragged_State()
        {
            if (_automation.CheckToEndActivity()) { LetsGo(); return; }
            try
            {
                _currentInteraction = StateManager.Interaction;

                try
                {
                    base.CorrectSyllableDragged_State();
                }
                catch (Exception productException)
                {
                    _logger.Error("Test FAILED due to Product exception - State: " + StateManager.State + " Interaction: " + StateManager.Interaction + " Message: " + productException.Message);
                    _logger.Error(productException.StackTrace);
                    _automation.PostFinalResult(false);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 5:
                        SelectVowel();
                        break;
                }
            }
            catch (Exception automationException)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, automationException.Message, _automation.State));
                _logger.Error(automationException.StackTrace);
                _automation.PostFinalResult(false);

                return;
            }

        }
        
        [State(7)]
        public void HighlightEachSyllable_State()
        {
            if (_automation.CheckToEndActivity()) { LetsGo(); return; }
            try
            {
                _currentInteraction = StateManager.Interaction;

                try
                {
                    base.HighlightEachSyllable_State();
                }
                catch (Exception productException)
                {
                    _logger.Error("Test FAILED due to Product exception - State: " + StateManager.State + " Interaction: " + StateManager.Interaction + " Message: " + productException.Message);
                    _logger.Error(productException.StackTrace);
                    _automation.PostFinalResult(false);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 6:

                        // The result is posted only once. Later calls just let the activity
                        // continue.
                        if (!posted)
                        {
                            // Combines _passed with the Flow table that the VerifyFlow calls at
                            // interaction 0 have filled, and returns the verdict that is then
                            // posted.
                            _passed = _automation.VerifyFlowAtEnd(_passed);

                            _logger.Info("* * * * * Pass/Fail state = " + _passed + " * * * * *");
                            _automation.PostFinalResult(_passed);

                            posted = true;
                        }
                        else
                        {
                            _automation.AutomationLetsGo(this);
                        }
                        break;
                }
            }
            catch (Exception automationException)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, automationException.Message, _automation.State));
                _logger.Error(automationException.StackTrace);
                _automation.PostFinalResult(false);

                return;
            }

        }

        #endregion States
        
        /// <summary>
        /// Runs over several calls. When the mouse is up, it picks a target and presses on the next
        /// letter. When the mouse is down, it walks toward the target and releases on arrival.
        /// </summary>
        private void DragLetter()
        {
            // Mouse up means no drag is in progress, so this branch picks endPoint and presses the
            // letter. The other branch only moves and releases.
            if (!_automation.Controller.IsMouseButtonPressed(0))
            {
                // Every collider is scanned and endPoint is overwritten on each match. If nothing
                // matches, it keeps its value from the previous drag.
                for (int i = 0; i < test_letterColliders.Count; i++)
                {
                    // drag the letter to the correct position
                    if (_automation.TestMode == TestModes.Correct || _automation.TestMode == TestModes.Alternate || _letterDroppedWrongOnce)
                    {
                        // The loop keeps the last matching collider, so if more than one matches,
                        // the later one wins.
                        if (test_letterColliders[i].MediaName == test_lettersUpRight[_letterToDrag].MediaName)
                        {
                            _logger.Info("          @@@@@@@@@@@@@@  CORRECT LETTER DESTINATION  @@@@@@@@@@@@@");

                            // Collider center. With Location (100, 40), Width 60 and Height 20,
                            // the target is (130, 50).
                            endPoint.Y = test_letterColliders[i].Location.Y + test_letterColliders[i].Height *0.5;
                            endPoint.X = test_letterColliders[i].Location.X + test_letterColliders[i].Width*0.5;
                        }
                    }
                    else if (_automation.TestMode == TestModes.Incorrect)
                    {
                        // Any collider whose MediaName differs from the dragged letter qualifies,
                        // so the wrong target is the last non-matching collider in the list.
                        if (test_letterColliders[i].MediaName != test_lettersUpRight[_letterToDrag].MediaName)
                        {
                            _logger.Info("          @@@@@@@@@@@@@@  WRONG LETTER DESTINATION  @@@@@@@@@@@@@");
                            _letterDroppedWrongOnce = false;

                            endPoint.Y = test_letterColliders[i].Location.Y + test_letterColliders[i].Height * 0.5;
                            endPoint.X = test_letterColliders[i].Location.X + test_letterColliders[i].Width * 0.5;
                        }
                    }
                }
                // click on the first letter
                beginPoint = _automation.Controller.ClickOnSprite(test_lettersUpRight[_letterToDrag], true, 0, 0.0f, 0.0f, 10);
            }
            else
            {
                // Drag and drop the letter
                if (_automation.Controller.WalkToPoint(ref beginPoint, endPoint, 15f, true))
                {
                    // The letter index advances only after a correct drop, so in Incorrect mode
                    // the same letter is retried after a wrong drop.
                    if (_automation.TestMode == TestModes.Correct || _automation.TestMode == TestModes.Alternate || _letterDroppedWrongOnce)
                        _letterToDrag++;

                    // Toggled after every drop. In Incorrect mode this alternates wrong and
                    // correct drops, and in the other modes it has no effect on the target.
                    if (_letterDroppedWrongOnce)
                        _letterDroppedWrongOnce = false;
                    else
                        _letterDroppedWrongOnce = true;

                    // Release happens only on the call where WalkToPoint reports arrival. Until
                    // then the button stays down and the next call takes this branch again. In
                    // Incorrect mode letter 0 first goes to a wrong collider (index 0, flag
                    // becomes true), then to the right one (index 1, flag false), and each later
                    // letter repeats this.
                    _automation.Controller.ReleaseMouseButton();
                }
            }
        }

        /// <summary>
        /// Clicks one enabled vowel per press/release pair. Normal modes pick the first enabled
        /// vowel, and Alternate picks the last enabled one. If none is enabled, the previous index
        /// is reused.
        /// </summary>
        private void ClickOnVowels()
        {
            // The index is chosen on every call, including calls that only release, so it reflects
            // the enabled vowels at that moment.
            if (_automation.TestMode != TestModes.Alternate)
            {
                // Example: with vowels 0 and 2 enabled out of three, normal modes pick 0 and
                // Alternate picks 2.
                for (int i = 0; i < test_vowelsHiList.Count; i++)
                {
                    if (test_vowelsHiList[i].IsEnabled)
                    {
                        _currentVowelLetter = i;
                        break;
                    }
                }
            }
            else
            {
                for (int i = test_vowelsHiList.Count - 1; i >= 0; i--)
                {
                    if (test_vowelsHiList[i].IsEnabled)
                    {
                        _currentVowelLetter = i;
                        break;
                    }
                }
            }

            // Each call either releases a held button or presses a new vowel. A full click
            // therefore takes two calls.
            if (_automation.Controller.IsMouseButtonPressed(0))
                _automation.Controller.ReleaseMouseButton(0, true);
            else
            {
                _logger.Info(" @@@@@  Clicking letter (" + test_vowelsHiList[_currentVowelLetter].MediaName + ")  @@@@@");
                _automation.Controller.ClickOnSprite(test_vowelsHiList[_currentVowelLetter], true, 0, 0.0f, 0.0f, 10);
            }
        }

        /// <summary>
        /// Step machine kept in _automation.State. Step 0 makes wrong drags in Incorrect mode, step
        /// 1 drags the correct vowel to the drag box, and step 2 resets for the next vowel.
        /// </summary>
        private void SelectVowel()
        {
            // _automation.State persists across calls and states, so each call does only the work
            // of the current step. A finished step moves State forward, and the next step starts
            // on a later call.
            switch (_automation.State)
            {
                case 0:

                    // Recomputed on each step-0 call and kept for step 1, which does not set
                    // endPoint.
                    endPoint.Y = test_dragbox.Location.Y + test_dragbox.Height * 0.5;
                    endPoint.X = test_dragbox.Location.X + test_dragbox.Width * 0.5;

                    // Correct and Alternate skip the wrong drags entirely.
                    if (_automation.TestMode == TestModes.Correct || _automation.TestMode == TestModes.Alternate)
                    {
                        // Here the step-0 call only sets State to 1, so the correct vowel is
                        // pressed on the following call.
                        _automation.State = 1;
                    }
                    else if (_automation.Controller.IsMouseButtonPressed(0))
                    {
                        // A wrong vowel is being held. It is walked toward the drag box, and the
                        // drop is counted on arrival.
                        if (_automation.Controller.WalkToPoint(ref beginPoint, endPoint, 15f, true))
                        {
                            // Two wrong drops are made before moving on to the correct drag.
                            // _incorrectCount goes from 0 to 1, and the second drop advances
                            // State.
                            if (_incorrectCount == 1)
                                _automation.State += 1;
                            else
                                _incorrectCount++;

                            // Incorrect-mode trace: press a wrong vowel, walk, release with
                            // _incorrectCount 1, then press again, walk, release with State 1.
                            // _incorrectCount stays 1 until step 2 clears it.
                            _automation.Controller.ReleaseMouseButton(0, true);
                        }
                    }
                    else
                    {
                        // beginPoint is zeroed as a sentinel. If it is still (0,0) after the
                        // search, no wrong enabled vowel was found, and the correct drag starts.
                        beginPoint.X = 0;
                        beginPoint.Y = 0;

                        // Takes the first enabled vowel whose letter differs from the expected
                        // one. Disabled vowels are skipped.
                        for (int i = 0; i < test_vowelsHiList.Count; i++)
                        {
                            var test = test_vowelsHiList[i].MediaName;
                            // The vowel letter is taken as the last character of the sprite's
                            // media name, and it is compared with the expected vowel at
                            // test_numberOfVowelsPlaced.
                            var totest = test[test.Length - 1];

                            // Example: a media name ending in e gives "e". If the expected entry
                            // is "a" and the sprite is enabled, that sprite is pressed as a wrong
                            // vowel.
                            if ((totest.ToString() != test_vowelLetterList[test_numberOfVowelsPlaced]) && (test_vowelsHiList[i].IsEnabled))
                            {
                                _logger.Info("@@@@@  Dragging Incorrect letter (" + totest + ")  @@@@@");
                                // The returned press point replaces the zero sentinel and becomes
                                // the start of the walk.
                                beginPoint = _automation.Controller.ClickOnSprite(test_vowelsHiList[i], true, 0, 0.0f, 0.0f, 10);
                                break;
                            }
                        }

                        // This also advances when the expected vowel is the only enabled one, so a
                        // vowel can get fewer than two wrong drops.
                        if (beginPoint.X == 0 && beginPoint.Y == 0)
                        {
                            _automation.State += 1;
                        }
                    }

                    break;
                // Step 1 repeats the press, walk and release pattern with the matching vowel.
                // State reaches 2 only on the release at the drag box.
                case 1:

                    if (_automation.Controller.IsMouseButtonPressed(0))
                    {
                        if (_automation.Controller.WalkToPoint(ref beginPoint, endPoint, 15f, true))
                        {
                            _automation.State += 1;
                            _automation.Controller.ReleaseMouseButton(0, true);
                        }
                    }
                    else
                    {
                        // The first vowel whose last character equals the expected letter is
                        // pressed. If none matches, nothing is pressed and step 1 runs again on
                        // the next call.
                        for (int i = 0; i < test_vowelsHiList.Count; i++)
                        {
                            var test = test_vowelsHiList[i].MediaName;
                            var totest = test[test.Length - 1];

                            // Unlike the wrong-vowel search, this match does not check IsEnabled.
                            if (totest.ToString() == test_vowelLetterList[test_numberOfVowelsPlaced])
                            {
                                _logger.Info("@@@@@  Dragging correct letter (" + totest + ")  @@@@@");
                                // beginPoint restarts from the new press point, so the walk to
                                // endPoint begins at this vowel.
                                beginPoint = _automation.Controller.ClickOnSprite(test_vowelsHiList[i], true, 0, 0.0f, 0.0f, 10);
                                break;
                            }
                        }
                    }

                    break;
                // Step 2 sends no input. The call that reaches it only resets, so step 0 for the
                // next vowel begins on the call after.
                case 2:
                    // Resets to step 0 and clears the wrong-drop count, so the next vowel gets its
                    // own two wrong attempts.
                    _automation.State = 0;
                    _incorrectCount = 0;
                    break;
            }
        }
    }
}
