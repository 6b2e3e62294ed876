/*
 * Drives the spelling activity automatically for tests by subclassing it and overriding each
 * numbered state handler. Each override first runs the inherited state so the real activity
 * behaves as usual. It then switches on the interaction number from the state manager to record
 * that a state was reached, reset per-word bookkeeping, or press one sticky note or the push pin.
 * Clicks are spread over successive calls: a call with no click in progress presses a sprite, and
 * the next call releases the mouse button and moves the counters on. SetFlow fills the
 * automation's Flow table with the expected state keys at construction, and state 13 checks that
 * table once and posts the final result. The test mode decides whether each word is spelled right
 * or wrong.
 */
using System;
using System.Collections.Generic;
using SelvoVel.ReadyToSpell;
using ValneRex.Attributes;
using Lanvania.Data;
using ValneRex.Sprites;
using UnityEngine;
using ValneRex.Manager;
using Int = System.Int32;
using Lanvania.Automation;
using ValneRex.Framework;
using ValneRex.Primitives;

namespace SelvoVel.Test_ReadyToSpell
{
    /// <summary>
    /// The two mode attributes name SPELLING_PASS and SPELLING_FAIL, the modes in which
    /// SetCorrectIncorrect answers true or false without asking the automation about the word.
    /// </summary>
    [AutomationActivityTest]
    [AutomationModeAttribute(TestModes.SPELLING_PASS, true)]
    [AutomationModeAttribute(TestModes.SPELLING_FAIL, true)]
    public class Test_ReadyToSpell : ReadyToSpell.ReadyToSpell
    {
        private readonly IAutomation _automation; //the automation module that will be spelling out most of the activity for us
        private readonly ILogger _logger;
        private string _spell;
        /// <summary>
        /// Set to "root" in state 9 and to "derived" in state 12. It chooses which speller states
        /// 10 and 11 use, and whether SetupForNextWord builds a blanked word. It stays null until
        /// state 9 sets it.
        /// </summary>
        private string questionType;
        /// <summary>
        /// Restarted by SetupForNextWord and after every release. States that have clicked the push
        /// pin compare the time elapsed since then against waitTime.
        /// </summary>
        private DateTime _startTime;
        private readonly IDateTime _dateTime;

        /// <summary>
        /// Stays -1 until the first state handler runs, then holds the interaction captured at the
        /// start of the latest handler call.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// One flag per letter tile, indexed like test_currentLetters and test_stickyNotes, so a
        /// tile already clicked for this word is not picked twice. Its eight slots bound the tile
        /// positions the spellers can mark.
        /// </summary>
        private readonly bool[] used = new bool[8];
        /// <summary>
        /// This index and currentWordIndex are used only while SetupForNextWord builds
        /// wordWithBlanks, and they are reset to 0 there for each word.
        /// </summary>
        private int wordFamilyIndex = 0;
        private int currentWordIndex = 0;
        /// <summary>
        /// For derived words, a copy of test_currentWord in which the letters matched to the word
        /// family are kept and every other letter is replaced by '*'.
        /// </summary>
        private string wordWithBlanks = "";
        /// <summary>
        /// The tile letters left after one occurrence of each word-family letter is removed.
        /// SpellDerivedWord searches this string when it has to fill a '*'.
        /// </summary>
        private string newCurrentLetters = "";
        /// <summary>
        /// _letterIndex is the tile position reached in the current search, _blanksIndex is the
        /// position in wordWithBlanks, and _wordIndex is the position in test_currentWord.
        /// </summary>
        private int _letterIndex = 0, _blanksIndex = 0, _wordIndex = 0;
        /// <summary>
        /// Makes state 13 post the final result once; every later visit to that interaction hands
        /// control back through AutomationLetsGo instead.
        /// </summary>
        private bool posted = false;
        /// <summary>
        /// We have this variable here so we can track the flow while it is running and accurately report
        /// the status of the run at the end (using this instead of returning the _automation.Flow so
        /// that we don't accidentally return the pass/fail flag as we're going through the test
        /// </summary>
        private bool _passed = true;
        /// <summary>
        /// The spelling direction for the current word, taken from SetCorrectIncorrect each time
        /// SetupForNextWord runs.
        /// </summary>
        private bool correct = true;
        /// <summary>
        /// Set when the push pin is clicked. While it is true, every speller call takes the release
        /// branch, until SetupForNextWord clears it for the next word.
        /// </summary>
        private bool answerChecked = false;
        /// <summary>
        /// Set by CheckAnswer and cleared by the next release. While it is true, the spelling
        /// states wait waitTime before calling the speller again.
        /// </summary>
        private bool clickingPushPin = false;
        /// <summary>
        /// Milliseconds that must pass after a push-pin click before the spelling states continue,
        /// for example 1500 ms.
        /// </summary>
        private Int waitTime = 1500;

        #region ExtraInfoUsedForFlow
        /// <summary>
        /// The fixed seed gives the same sequence of numbers on every run.
        /// </summary>
        readonly System.Random _randGen = new System.Random(12345);
        /// <summary>
        /// Counted up on each push-pin release and written into the final result log line.
        /// </summary>
        Int _questionNumber = 0;
        #endregion
        /// <summary>
        /// Initiate the activity with the needed information and create the delegates/prepare the needed
        /// objects.
        /// </summary>
        /// <param name="dependencies">Dependencies the active splash screen has</param>
        /// <param name="auto">The automation module controlling the test</param>
        /// <param name="dateTime">The DateTime object of the test process (doesn't include unity info)</param>
        public Test_ReadyToSpell(ActivityDependencies dependencies, IAutomation auto, IDateTime dateTime)
            : base(dependencies)
        {
            // The injected clock supplies every timing check, so tests can control elapsed time.
            _dateTime = dateTime;
            _automation = auto;
            _logger = dependencies.Logger;
            // Registers this activity with the automation module before the Flow table and
            // ActivitySpecific are touched below.
            _automation.SetupAutomation(this, true);

            // DataSet 5, 10, 15 and so on, outside sequence mode, force the activity into its
            // first-time path by setting IsFirstTimeEver to "true", updating the key if it is
            // already present. SetFlow uses the same test to expect the tutorial states 2 to 8.
            if (DataSet % 5 == 0 && !_automation.IsSequenceMode)
            {
                if (ActivitySpecific.ContainsKey("IsFirstTimeEver"))
                    ActivitySpecific["IsFirstTimeEver"] = "true";
                else
                    ActivitySpecific.Add("IsFirstTimeEver", "true");
            }
            // Fills the expected flow only after the automation is set up, because it writes into
            // _automation.Flow.
            SetFlow();
        }

        [State(1)]
        public new void State1()
        {
            // State 1 needs no clicks, so the automation runs the inherited State1 and records the
            // state and interaction.
            _automation.EmptyAutomationState(base.State1, StateManager.State, StateManager.Interaction);
        }

        #region SpellingStates

        [State(2)]
        public new void State2()
        {
            // Once the automation decides the run is over, the activity leaves at once and neither
            // the inherited state nor the switch runs.
            if (_automation.CheckToEndActivity()) { LetsGo(); return; }

            try
            {
                // Captured before the inherited handler runs, so the switch below acts on the
                // interaction this call started with, even if the base call moves the state
                // manager on.
                _currentInteraction = StateManager.Interaction;

                #region DefaultStateHandling
                //do the default activity stuff
                try { base.State2(); }
                catch (Exception e)
                {
                    // An exception in the real activity is logged as an activity error and
                    // swallowed, so the automation steps below still run for this interaction.
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }
                #endregion

                // Interaction 0 reports that the state was reached, interaction 7 prepares the
                // word, and interaction 8 presses the tile for the word's first letter in the
                // tutorial.
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 7:
                        SetupForNextWord();
                        break;
                    case 8:
                        // Tutorial letters are chosen by fixed position: here index 0, then 1, 2,
                        // 2 and 3 in states 3, 4, 6 and 7.
                        TutorialSpelling(0);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e) //catch anything the automationController misses
            {
                // Catches exceptions from the automation steps themselves, so a failed click is
                // logged rather than stopping the state handler.
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        [State(3)]
        public new void State3()
        {
            if (_automation.CheckToEndActivity()) { LetsGo(); return; }

            try
            {
                _currentInteraction = StateManager.Interaction;

                #region DefaultStateHandling
                //do the default activity stuff
                try { base.State3(); }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }
                #endregion

                switch (_currentInteraction)
                {
                    case 0:
                        // Same pattern as state 2: interaction 1 resets the word state and
                        // interaction 3 handles the tutorial letter at index 1.
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 1:
                        SetupForNextWord();
                        break;
                    case 3:
                        // Presses or releases the tile for the word's second letter; each repeat
                        // of this interaction alternates between press and release.
                        TutorialSpelling(1);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e) //catch anything the automationController misses
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        [State(4)]
        public new void State4()
        {
            if (_automation.CheckToEndActivity()) { LetsGo(); return; }

            try
            {
                _currentInteraction = StateManager.Interaction;

                #region DefaultStateHandling
                //do the default activity stuff
                try { base.State4(); }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }
                #endregion

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 1:
                        SetupForNextWord();
                        break;
                    case 3:
                        // Handles the third letter, index 2, of the tutorial word.
                        TutorialSpelling(2);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e) //catch anything the automationController misses
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        [State(5)]
        public new void State5()
        {
            if (_automation.CheckToEndActivity()) { LetsGo(); return; }

            try
            {
                _currentInteraction = StateManager.Interaction;

                #region DefaultStateHandling
                //do the default activity stuff
                try { base.State5(); }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }
                #endregion

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 3:
                        // Clicks tile 7 again and marks it unused, so the tutorial removal step
                        // has a letter to take off.
                        RemoveLetter(7);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e) //catch anything the automationController misses
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        [State(6)]
        public new void State6()
        {
            if (_automation.CheckToEndActivity()) { LetsGo(); return; }

            try
            {
                _currentInteraction = StateManager.Interaction;

                #region DefaultStateHandling
                //do the default activity stuff
                try { base.State6(); }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }
                #endregion

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 1:
                        SetupForNextWord();
                        break;
                    case 2:
                        // Spells index 2 again, as state 4 did, after state 5 took tile 7 back off
                        // the board.
                        TutorialSpelling(2);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e) //catch anything the automationController misses
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        [State(7)]
        public new void State7()
        {
            if (_automation.CheckToEndActivity()) { LetsGo(); return; }

            try
            {
                _currentInteraction = StateManager.Interaction;

                #region DefaultStateHandling
                //do the default activity stuff
                try { base.State7(); }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }
                #endregion

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 3:
                        // Handles the fourth letter, index 3, of the tutorial word.
                        TutorialSpelling(3);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e) //catch anything the automationController misses
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        [State(8)]
        public new void State8()
        {
            if (_automation.CheckToEndActivity()) { LetsGo(); return; }

            try
            {
                _currentInteraction = StateManager.Interaction;

                #region DefaultStateHandling
                //do the default activity stuff
                try { base.State8(); }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }
                #endregion

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 3:
                        // Calls the inherited OnMoveOnButton handler for interaction 3.
                        OnMoveOnButton();
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e) //catch anything the automationController misses
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        [State(9)]
        public new void State9()
        {
            if (_automation.CheckToEndActivity()) { LetsGo(); return; }

            try
            {
                _currentInteraction = StateManager.Interaction;

                #region DefaultStateHandling
                //do the default activity stuff
                try { base.State9(); }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }
                #endregion

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    #region Spelling states
                    case 5:
                        // The question type is set before SetupForNextWord so that it resets the
                        // used flags and builds no blanked word for a root word.
                        questionType = "root";
                        SetupForNextWord();
                        break;
                    case 6:
                        // After the push pin is clicked, the interaction repeats until waitTime
                        // has passed. For example, 900 ms after the pin it repeats, and at 1600 ms
                        // SpellRootWord runs and takes its release branch.
                        if (clickingPushPin)
                        {
                            if ((_dateTime.Now - _startTime).TotalMilliseconds > waitTime)
                            {
                                SpellRootWord(correct);
                            }
                            else
                            {
                                StateManager.RepeatInteraction();
                            }
                        }
                        else
                            SpellRootWord(correct);
                        break;
                    #endregion
                    default:
                        break;
                }
            }
            catch (Exception e) //catch anything the automationController misses
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        [State(10)]
        public new void State10()
        {
            if (_automation.CheckToEndActivity()) { LetsGo(); return; }

            try
            {
                _currentInteraction = StateManager.Interaction;

                #region DefaultStateHandling
                //do the default activity stuff
                try { base.State10(); }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }
                #endregion
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    #region Spelling states
                    case 4:
                        // Clears the tile flags before preparing the retry word; SetupForNextWord
                        // clears them again when questionType is set.
                        ResetUsed();
                        SetupForNextWord();
                        // When the word was spelled wrong, the activity is expected to reach state
                        // 11, so "11.0" is added to the Flow table unless it is already there.
                        if (!correct)
                        {
                            if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 11)))
                                _automation.Flow.Add(string.Format("{0}.0", 11), false);
                            
                        }
                        break;
                    case 5:
                        // Uses the same wait after a push-pin click as state 9. Without a pending
                        // pin, it continues with whichever speller matches the question type.
                        if (clickingPushPin)
                        {
                            if ((_dateTime.Now - _startTime).TotalMilliseconds > waitTime)
                            {
                                if (questionType == "root")
                                {
                                    SpellDerivedWord(correct);
                                }
                                else
                                {
                                    SpellDerivedWord(correct);
                                }
                            }
                            else
                            {
                                StateManager.RepeatInteraction();
                            }
                        }
                        else
                            if (questionType == "root")
                        {
                            SpellRootWord(correct);
                        }
                        else
                        {
                            SpellDerivedWord(correct);
                        }
                        break;
                    #endregion
                    default:
                        break;
                }
            }
            catch (Exception e) //catch anything the automationController misses
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        [State(11)]
        public new void State11()
        {
            if (_automation.CheckToEndActivity()) { LetsGo(); return; }

            try
            {
                _currentInteraction = StateManager.Interaction;

                #region DefaultStateHandling
                //do the default activity stuff
                try { base.State11(); }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }
                #endregion

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    #region Spelling states
                    case 4:
                        ResetUsed();
                        SetupForNextWord();
                        break;
                    case 5:
                        // This state always spells correctly by passing true. After a pin click, a
                        // call made before waitTime has passed does nothing and does not repeat
                        // the interaction.
                        if (clickingPushPin)
                        {
                            if ((_dateTime.Now - _startTime).TotalMilliseconds > waitTime)
                            {
                                if (questionType == "root")
                                {
                                    SpellRootWord(true);
                                }
                                else
                                {
                                    SpellDerivedWord(true);
                                }
                            }
                        }
                        else
                            if (questionType == "root")
                        {
                            SpellRootWord(true);
                        }
                        else
                        {
                            SpellDerivedWord(true);
                        }
                        break;
                    #endregion
                    default:
                        break;
                }
            }
            catch (Exception e) //catch anything the automationController misses
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        [State(12)]
        public new void State12()
        {
            if (_automation.CheckToEndActivity()) { LetsGo(); return; }

            try
            {
                _currentInteraction = StateManager.Interaction;

                #region DefaultStateHandling
                //do the default activity stuff
                try { base.State12(); }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }
                #endregion
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    #region Spelling states
                    case 7:
                        // Setting "derived" before setup makes SetupForNextWord build
                        // wordWithBlanks and newCurrentLetters for this word.
                        questionType = "derived";
                        SetupForNextWord();
                        break;
                    case 8:
                        // Uses the same pin wait as state 9, but drives the derived speller.
                        if (clickingPushPin)
                        {
                            if ((_dateTime.Now - _startTime).TotalMilliseconds > waitTime)
                            {
                                SpellDerivedWord(correct);
                            }
                            else
                            {
                                StateManager.RepeatInteraction();
                            }
                        }
                        else
                            SpellDerivedWord(correct);
                        break;
                    #endregion
                    default:
                        break;
                }
            }
            catch (Exception e) //catch anything the automationController misses
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        [State(13)]
        public new void State13()
        {
            if (_automation.CheckToEndActivity()) { LetsGo(); return; }

            try
            {
                _currentInteraction = StateManager.Interaction;

                #region DefaultStateHandling
                //do the default activity stuff
                try { base.State13(); }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }
                #endregion

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 4:
                        // On the first visit the accumulated Flow table is checked and the result
                        // is logged and posted. Any later visit returns control to the automation
                        // instead.
                        if (!posted)
                        {
                            // Passes in the pass flag kept during the run, and the automation
                            // returns the verdict that is then posted.
                            _passed = _automation.VerifyFlowAtEnd(_passed);

                            _logger.Info("<>><><><><><><><><><> Final result: (" + _passed + "), Ending Question Number " + _questionNumber + " in Dataset " + DataSet + " <>><><><><><><><><><>", false);
                            posted = true;
                            _automation.PostFinalResult(_passed);
                        }
                        else
                        {
                            _automation.AutomationLetsGo(this);
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e) //catch anything the automationController misses
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        [State(-9999)]
        public new void RewardScreenState()
        {
            if (_automation.CheckToEndActivity()) { LetsGo(); return; }

            try
            {
                _currentInteraction = StateManager.Interaction;

                #region DefaultStateHandling
                //do the default activity stuff
                try { base.RewardScreenState(); }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }
                #endregion

                switch (_currentInteraction)
                {
                    // Interaction 53 of the reward screen is where the automation hands control
                    // back.
                    case 53:
                        _automation.AutomationLetsGo(this);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e) //catch anything the automationController misses
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        #endregion

        #region Test Methods

        /// <summary>
        /// Attaches one-shot press handlers, which detach themselves when they fire, so each click
        /// logs its begin and end only once.
        /// </summary>
        private void ClickOnSticky(ISprite note, bool center = true)
        {
            note.PressBegan += note_PressBegan;
            note.PressEnded += note_PressEnded;

            _automation.Controller.ClickOnSprite(note);
        }

        void note_PressEnded(object sender, PressEventArgs e)
        {
            if (_automation.Verbose) _logger.Debug("Click Ended");
            ISprite sprite = (ISprite)sender;
            sprite.PressEnded -= note_PressEnded;
        }

        void note_PressBegan(object sender, PressEventArgs e)
        {
            if (_automation.Verbose) _logger.Debug("Click Began");
            ISprite sprite = (ISprite)sender;
            sprite.PressBegan -= note_PressBegan;
        }

        /// <summary>
        /// The flags are set before the click so that the next speller call sees answerChecked and
        /// releases the mouse. The spelling states also use them to wait waitTime after the pin.
        /// </summary>
        private void CheckAnswer(ISprite pushPin, bool center = false)
        {
            _logger.Info("***DEBUG*** - Checking Answer", false);
            pushPin.PressBegan += pin_PressBegan;
            pushPin.PressEnded += pin_PressEnded;
            clickingPushPin = true;
            answerChecked = true;
            _automation.Controller.ClickOnSprite(pushPin);
        }

        void pin_PressEnded(object sender, PressEventArgs e)
        {
            if (_automation.Verbose) _logger.Debug("***DEBUG*** - Click Ended");
            ISprite sprite = (ISprite)sender;
            sprite.PressEnded -= pin_PressEnded;
            // One question is counted per push-pin release, which is the value shown in the final
            // log line.
            _questionNumber++;
        }

        void pin_PressBegan(object sender, PressEventArgs e)
        {
            if (_automation.Verbose) _logger.Debug("***DEBUG*** - Click Began");
            ISprite sprite = (ISprite)sender;
            sprite.PressBegan -= pin_PressBegan;
        }

        #region Spelling States Functions

        /// <summary>
        /// Sets the correct and incorrect if the test mode is set appropriately
        /// </summary>
        private bool SetCorrectIncorrect()
        {
            // In SPELLING_FAIL every word is spelled wrong, so the activity is expected to reach
            // state 10, and "10.0" is added once to the Flow table.
            if (_automation.TestMode == TestModes.SPELLING_FAIL)
            {
                _logger.Info("***DEBUG*** - Spelling " + test_currentWord + " INCORRECT " + DateTime.Now.Millisecond, false);
                if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 10)))
                {
                    _automation.Flow.Add(string.Format("{0}.0", 10), false);
                }
                return false;
            }
            else if (_automation.TestMode == TestModes.SPELLING_PASS)
            {
                _logger.Info("***DEBUG*** - Spelling " + test_currentWord + " CORRECT " + DateTime.Now.Millisecond, false);
                return true;
            }
            else if(_automation.TestMode == TestModes.STAGING)
            {
                // In STAGING the automation decides per word, and a wrong answer adds the same
                // "10.0" expectation as the fail mode.
                if (_automation.GetAnswer(test_currentWord))
                {
                    _logger.Info("***DEBUG*** - Spelling " + test_currentWord + " CORRECT " + DateTime.Now.Millisecond, false);
                    return true;
                }
                else
                {
                    _logger.Info("***DEBUG*** - Spelling " + test_currentWord + " INCORRECT " + DateTime.Now.Millisecond, false);
                    if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 10)))
                    {
                        _automation.Flow.Add(string.Format("{0}.0", 10), false);
                    }
                    return false;
                }
            }
            // Any other test mode spells correctly.
            return true;
        }

        /// <summary>
        /// Marks every tile as unclicked so the next word can use any of them.
        /// </summary>
        void ResetUsed()
        {
            for (int i = 0; i < used.Length; i++)
            {
                used[i] = false;
            }
        }

        /// <summary>
        /// Resets the information needed to move to the next word
        /// </summary>
        void SetupForNextWord()
        {
            answerChecked = false; //this was not setup and was messing up the test if doing the FAIL FIRST flow
            _letterIndex = 0;
            _wordIndex = 0;
            _blanksIndex = 0;
            wordFamilyIndex = 0;
            currentWordIndex = 0;
            wordWithBlanks = "";
            // Starts the wait timer for the new word.
            _startTime = _dateTime.Now;
            // Runs once per word, so in fail modes the "10.0" key is added on the first word that
            // is spelled wrong.
            correct = SetCorrectIncorrect();
            if (questionType == "root" || questionType == "derived")
                ResetUsed();
            //for FAIL FIRST this creates the modified wordWithBlanks and newCurrentLetters
            if (questionType == "derived")
            {
                // Walks the word and keeps each letter that equals the next unmatched family
                // letter, in order and case-sensitive. For example, word "jumping" with family
                // "jump" keeps j, u, m, p, and once the family is used up the rest become '*',
                // giving "jump***".
                foreach (char c in test_currentWord)
                {
                    if (wordFamilyIndex < test_wordFamily.Length && c == test_wordFamily[wordFamilyIndex])
                    {
                        wordWithBlanks += test_currentWord[currentWordIndex];
                        wordFamilyIndex++;
                    }
                    else
                    {
                        wordWithBlanks += "*";
                    }
                    currentWordIndex++;
                }
                // Removes the last occurrence of each family letter from the tile letters. For
                // example, tiles "gjunimpe" with family "jump" lose j, u, m and p, leaving "gnie".
                // A family letter with no tile is skipped.
                newCurrentLetters = test_currentLetters;
                for (int i = 0; i < test_wordFamily.Length; i++)
                {
                    int index = newCurrentLetters.LastIndexOf(test_wordFamily[i]);
                    if (index != -1)
                    {
                        newCurrentLetters = newCurrentLetters.Remove(index, 1);
                    }
                }
            }
        }

        /// <summary>
        /// Goes through the word to spell and clicks on the correct sticky in order
        /// </summary>
        void SpellRootWord(bool correctSpelling)
        {
            // With no click pending and the pin not yet clicked, this call searches for and
            // presses a tile. Otherwise it releases the mouse and advances to the next letter.
            if (!_automation.Controller.IsProcessingClick && !answerChecked)
            {
                // After every letter has been handled, the push pin is clicked to submit the word.
                if (_wordIndex < test_currentWord.Length)
                {
                    char letter = test_currentWord[_wordIndex];
                    _letterIndex = 0;
                    foreach (char c in test_currentLetters)
                    {
                        // Correct mode presses the first unused tile with the same letter,
                        // ignoring case, and fail mode presses the first unused tile with a
                        // different letter. For word "cat" and tiles "tac…", the letter 'c'
                        // presses tile 2 in correct mode and tile 0 in fail mode.
                        if (correctSpelling)
                        {
                            if (char.ToLower(letter) == char.ToLower(c) && !used[_letterIndex])
                            {
                                _spell = "correct";
                                used[_letterIndex] = true;
                                ClickOnSticky(test_stickyNotes[_letterIndex].Background);
                                break;
                            }
                            _letterIndex++;
                        }
                        else
                        {
                            if (char.ToLower(letter) != char.ToLower(c) && !used[_letterIndex])
                            {
                                _spell = "incorrect";
                                used[_letterIndex] = true;
                                ClickOnSticky(test_stickyNotes[_letterIndex].Background);
                                break;
                            }
                            _letterIndex++;
                        }
                    }
                    // A search that found no tile clicks nothing, so no release follows: the
                    // letter is skipped here.
                    if (_letterIndex == test_currentLetters.Length)
                    {
                        _wordIndex++;
                    }
                }
                else
                {
                    // Resets the tile position before the pin click. The release that follows the
                    // pin also takes the branch below.
                    _letterIndex = 0;
                    CheckAnswer(test_pushPin);
                }
            }
            else
            {
                // _wordIndex advances only on the release call after a click.
                _wordIndex++;
                // Clearing the flag and restarting the timer here is what makes the spelling
                // states wait again before the next call.
                clickingPushPin = false;
                _automation.Controller.ReleaseMouseButton(0, false);
                _startTime = _dateTime.Now;
            }
        }

        /// <summary>
        /// Goes through the word to spell and clicks on the correct sticky in order
        /// </summary>
        void SpellDerivedWord(bool correctSpelling)
        {
            // Works like SpellRootWord, but walks wordWithBlanks and presses tiles only for the
            // '*' positions.
            if (!_automation.Controller.IsProcessingClick && !answerChecked)
            {
                // The word is submitted once any of the three positions runs off the end of its
                // string.
                if (_letterIndex < wordWithBlanks.Length && _wordIndex < test_currentWord.Length && _blanksIndex < wordWithBlanks.Length)
                {
                    _logger.Info("***DEBUG*** - Character in index " + _blanksIndex + " of wordWithBlanks is " + wordWithBlanks[_blanksIndex], false);
                    // Positions that hold a family letter need no click, so both indexes just move
                    // on. For "jump***", the first four calls click nothing, and the fifth
                    // searches newCurrentLetters for 'i'.
                    if (wordWithBlanks[_blanksIndex] == '*')
                    {
                        char letter = test_currentWord[_wordIndex];
                        // _letterIndex is not reset before this search; it returns to 0 only in
                        // the release branch below, so each search starts from 0 after a click has
                        // been released.
                        foreach (char c in newCurrentLetters)
                        {
                            _logger.Info("***DEBUG*** - Looking for letter: " + letter, false);
                            _logger.Info("***DEBUG*** - Letter at index " + _letterIndex + ": " + c + ". Used already: " + used[_letterIndex] + " " + DateTime.Now.Millisecond, false);
                            if (correctSpelling)
                            {
                                if (char.ToLower(letter) == char.ToLower(c) && !used[_letterIndex])
                                {
                                    _spell = "correct";
                                    used[_letterIndex] = true;
                                    ClickOnSticky(test_stickyNotes[_letterIndex].Background);
                                    _logger.Info("***DEBUG*** - Clicked letter: " + c + " " + DateTime.Now.Millisecond, false);
                                    break;
                                }
                                _letterIndex++;
                            }
                            else
                            {
                                if (char.ToLower(letter) != char.ToLower(c) && !used[_letterIndex])
                                {
                                    _spell = "incorrect";
                                    used[_letterIndex] = true;
                                    ClickOnSticky(test_stickyNotes[_letterIndex].Background);
                                    _logger.Info("***DEBUG*** - Clicked letter: " + c + " (" + _spell + ") " + DateTime.Now.Millisecond, false);
                                    break;
                                }
                                _letterIndex++;
                            }
                        }
                        // The blank counts as handled after one search; _wordIndex is advanced by
                        // the release call that follows the click.
                        _blanksIndex++;
                    }
                    else
                    {
                        _blanksIndex++;
                        _wordIndex++;
                    }
                }
                else
                {
                    // Rewinds the blank position before the push pin is pressed.
                    _blanksIndex = 0;
                    CheckAnswer(test_pushPin);
                }
            }
            else
            {
                // The release resets the tile position for the next search and moves to the next
                // letter of the word.
                _letterIndex = 0;
                _wordIndex++;
                clickingPushPin = false;
                _logger.Info("***DEBUG*** - Released mouse button", false);
                _automation.Controller.ReleaseMouseButton(0, false);
                _startTime = _dateTime.Now;
            }
        }

        #endregion

        #region Tutorial States Functions

        /// <summary>
        /// The state passes in the letter position, so each tutorial interaction spells one fixed
        /// letter. Matching here is case-sensitive, unlike the spellers.
        /// </summary>
        void TutorialSpelling(int index)
        {
            if (!_automation.Controller.IsProcessingClick && !answerChecked)
            {
                if (index < test_currentWord.Length)
                {
                    char letter = test_currentWord[index];
                    foreach (char c in test_currentLetters)
                    {
                        // The search continues from the current _letterIndex, which the release
                        // branch below resets to 0 after each click.
                        if (letter == c && !used[_letterIndex])
                        {
                            _spell = "correct";
                            used[_letterIndex] = true;
                            ClickOnSticky(test_stickyNotes[_letterIndex].Background);
                            break;
                        }
                        _letterIndex++;
                    }
                }
                else
                    CheckAnswer(test_pushPin);
            }
            else
            {
                _letterIndex = 0;
                _automation.Controller.ReleaseMouseButton(0, false);
            }
        }

        #endregion

        /// <summary>
        /// Frees the tile's used flag so it can be chosen again, then presses it; the next call
        /// releases the button.
        /// </summary>
        void RemoveLetter(int index)
        {
            if (!_automation.Controller.IsProcessingClick)
            {
                used[index] = false;
                _automation.Controller.ClickOnSprite(test_stickyNotes[index].Background);
            }
            else
            {
                _automation.Controller.ReleaseMouseButton(0, false);
            }
        }

        #endregion

        #region Setup

        /// <summary>
        /// DataSet 1, and every fifth DataSet outside sequence mode, expect the tutorial states 2
        /// to 8 as well as 1, 9, 12 and 13; all other datasets expect only 1, 9, 12 and 13. Keys
        /// have the form "N.0", for example "9.0", and each starts out false. States 10 and 11 are
        /// added later, only when a word is spelled wrong.
        /// </summary>
        private void SetFlow()
        {
            if ((DataSet % 5 == 0 && !_automation.IsSequenceMode) || DataSet == 1)
            {
                _automation.Flow.Add(string.Format("{0}.0", 1), false);
                _automation.Flow.Add(string.Format("{0}.0", 2), false);
                _automation.Flow.Add(string.Format("{0}.0", 3), false);
                _automation.Flow.Add(string.Format("{0}.0", 4), false);
                _automation.Flow.Add(string.Format("{0}.0", 5), false);
                _automation.Flow.Add(string.Format("{0}.0", 6), false);
                _automation.Flow.Add(string.Format("{0}.0", 7), false);
                _automation.Flow.Add(string.Format("{0}.0", 8), false);
                _automation.Flow.Add(string.Format("{0}.0", 9), false);
                _automation.Flow.Add(string.Format("{0}.0", 12), false);
                _automation.Flow.Add(string.Format("{0}.0", 13), false);
            }
            else
            {
                _automation.Flow.Add(string.Format("{0}.0", 1), false);
                _automation.Flow.Add(string.Format("{0}.0", 9), false);
                _automation.Flow.Add(string.Format("{0}.0", 12), false);
                _automation.Flow.Add(string.Format("{0}.0", 13), false);
            }
        }

        #endregion
    }
}
