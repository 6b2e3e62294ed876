/*
 * Drives the WordWarehouse activity as an automated test by overriding its state methods. Most
 * handlers share one pattern: if the automation asks to end, call LetsGo; otherwise snapshot the
 * interaction, run the base activity step, then act on that interaction. The actions are clicking
 * a crate, typing the crate's vocabulary word one character per cycle, pressing play, picking a
 * definition answer and the checkmark, and finally posting the result. Fields such as _crateCount,
 * _letterIndex, _automation.State and the definition flags carry progress between the repeated
 * per-interaction calls. In Randomized mode the wrong definition is picked first and the incorrect
 * states are added to the expected flow.
 */
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using QuaviTix.Extensions;
using ValneRex.Attributes;
using ValneRex.Enum.Automation;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Primitives;
using ValneRex.Sprites;
using System;

namespace SelvoVel.Test_WordWarehouse
{
    /// <summary>
    /// Registers the class for the two test modes, Randomized and Correct, that setFlow and several
    /// handlers branch on.
    /// </summary>
    [AutomationModeAttribute(TestModes.Randomized, true)]
    [AutomationModeAttribute(TestModes.Correct, true)]
    [AutomationActivityTest]
    public class Test_WordWarehouse : WordWarehouse.WordWarehouse
    {
        // Common Declarations //
        private readonly IAutomation _automation;
        /// <summary>
        /// Logger taken from the activity dependencies. Debug output goes through it as warnings,
        /// the typed-key trace as info and failed checks as errors.
        /// </summary>
        private readonly ILogger _logger;
        /// <summary>
        /// Start of the current wait. Key presses at 5.2 need 600 ms since this mark, and
        /// definition clicks at 10.4 and 12.6 need 1000 ms. Each of those clicks resets it.
        /// </summary>
        private DateTime _startTime;
        /// <summary>
        /// Injected clock. All pacing reads time through it rather than from DateTime directly.
        /// </summary>
        private readonly IDateTime _dateTime;
        private readonly IAutomationDetector _automationDetector;
        // End Common Declarations //

        private IButtonSprite key;
        /// <summary>
        /// Position in word of the next character to type at 5.2. It starts at 0 and is set back to
        /// 0 at 5.1 in Randomized mode and after every checkmark click, ready for the next crate's
        /// word.
        /// </summary>
        private int _letterIndex = 0;
        /// <summary>
        /// Interaction read before the base step runs. The switch then acts on the interaction
        /// present on entry, even if the base method moves StateManager on.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// Chooses crate and word. 1 selects test_Crates1 and test_vocabWord1; any other value
        /// selects crate 2 and word 2. It is drawn at 1.0 and swapped 1↔2 at 11.0, so the next
        /// round uses the other crate.
        /// </summary>
        private int _crateCount = 0;
        /// <summary>
        /// Vocabulary text to type. It is cleared at 5.1 and re-read from the chosen vocab sprite
        /// on every 5.2 call.
        /// </summary>
        private string word = "";
        private Random _randomCrateCount = new Random();

        /// <summary>
        /// Set on the first 13.5 call so the final result is logged and posted once. Later 13.5
        /// calls go to AutomationLetsGo instead.
        /// </summary>
        private bool posted = false;
        /// <summary>
        /// Outcome of the latest definition check at 11.0 or 12.1. It is handed to VerifyFlowAtEnd
        /// at 13.5.
        /// </summary>
        private bool _passed = false;
        /// <summary>
        /// True once the checkmark has been clicked in the current definition attempt. It stops
        /// 10.4 and 12.6 from clicking again until 10.2 or 12.5 clears it.
        /// </summary>
        private bool _clickedAnswer = false;
        /// <summary>
        /// True once the held button from a definition click has been released. The next call then
        /// clicks the checkmark instead of the answer.
        /// </summary>
        private bool _clickWordDefinitionDone = false;
        /// <summary>
        /// Set when the character at _letterIndex is a space, so that call sends no key and does
        /// not advance _automation.State. It is cleared at the start of every 5.2 call.
        /// </summary>
        private bool _skipSpacesCount = false;
        /// <summary>
        /// Randomized-mode latch for 9.7. False means play is clicked first; true means the next
        /// free call moves on. It is cleared at 5.1 so every round plays once.
        /// </summary>
        private bool _moveOnNow = false;
        /// <summary>
        /// True when the wrong answer should be picked. Set at 10.3 only in Randomized mode and
        /// cleared at 10.2 and 12.5. States 11 and 12 judge the outcome against it.
        /// </summary>
        private bool _selectTheWrongExplanation = false;

        /// <summary>
        /// When true, turns on the verbose mode, grid, mouse indicator and warning-level trace
        /// logs. It is false by default, so none of those branches run.
        /// </summary>
        private bool printDebug = false;

        /// <summary>
        /// Stores the injected services, attaches this activity to the automation, sets the
        /// automation sub-step counter to 0 and builds the expected flow.
        /// </summary>
        public Test_WordWarehouse(ActivityDependencies dependencies, IAutomation auto, IDateTime dateTime, IAutomationDetector automationDetector)
            : base(dependencies)
        {
            _dateTime = dateTime;
            _automation = auto;
            _automationDetector = automationDetector;
            _logger = dependencies.Logger;
            // Must come before setFlow, which reads _automation.TestMode and fills
            // _automation.Flow on the automation set up here.
            _automation.SetupAutomation(this, true);
            // _automation.State is the sub-step counter for the 5.2 typing cycle: 0 types a
            // character, 1 advances and releases.
            _automation.State = 0;
            setFlow();
        }
        #region //////////// State -1, Interaction - 0 Automated State 
        /// <summary>
        /// Fills the expected-flow map with "state.0" keys, all false. An int plus a string
        /// concatenates, so 1 + ".0" becomes "1.0". The keys match the (state, 0) pairs that the
        /// handlers pass to VerifyFlow. States 7 and 12, the incorrect-letter and
        /// incorrect-definition states, are only expected in Randomized mode. State 6 is expected
        /// in both modes.
        /// </summary>
        private void setFlow()
        {
            _automation.Flow.Add(1 + ".0", false);
            _automation.Flow.Add(2 + ".0", false);
            _automation.Flow.Add(3 + ".0", false);
            _automation.Flow.Add(4 + ".0", false);
            _automation.Flow.Add(5 + ".0", false);
            _automation.Flow.Add(6 + ".0", false);
            _automation.Flow.Add(8 + ".0", false);
            _automation.Flow.Add(9 + ".0", false);
            _automation.Flow.Add(10 + ".0", false);
            _automation.Flow.Add(11 + ".0", false);
            _automation.Flow.Add(13 + ".0", false);
            // Only Randomized mode picks the wrong definition at 10.3, so only there are these
            // incorrect states part of the expected path.
            if (_automation.TestMode == TestModes.Randomized)
            {
                _automation.Flow.Add(7 + ".0", false);
                _automation.Flow.Add(12 + ".0", false);
            }
        }
        #endregion

        #region //////////// State 1, Interaction - 0 Automated State
        /// <summary>
        /// State 1. At 1.0 it records the flow, optionally turns on debug visuals, and draws the
        /// crate number for the first round.
        /// </summary>
        [State(1)]
        public void IntroVideo()
        {
            // When the automation reports the activity should end, LetsGo runs instead of this
            // state's steps, and the base method is skipped.
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                // The outer catch logs automation faults. The inner catch around the base call
                // logs activity faults separately, so a failing base step still lets the switch
                // below run.
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try { base.IntroVideo(); }
                    catch (Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }
                    switch (_currentInteraction)
                    {
                        case 0:
                            // Records arrival at "1.0" against the map built by setFlow.
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            if (printDebug)
                            {
                                _automation.Verbose = true;
                                _automation.Controller.CreateGrid(this);
                                _automation.Controller.CreateMouseIndicator(this);
                            }
                            //this part is important because we are randomly choosing 1 or 2
                            _crateCount = _randomCrateCount.Next(1, 3);
                            // _crateCount is now 1 or 2, because Random.Next excludes its upper
                            // bound of 3. It decides the crate clicked at 3.3/3.4 and the word
                            // typed at 5.2.
                            if (printDebug)
                            {
                                _logger.Warning("   " + new string('%', 20) + " State (" + StateManager.State + "." + StateManager.Interaction + ") " + new string('%', 20));
                                _logger.Warning("   " + new string('-', 11) + " Starting crate count (" + _crateCount + ") " + new string('-', 11));
                            }
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }
        #endregion

        #region //////////// State 2, Interaction - 0 Automated State
        /// <summary>
        /// State 2 takes no automated input. The base step is handed to EmptyAutomationState with
        /// the current state and interaction.
        /// </summary>
        [State(2)]
        public void MoveCrates()
        {
            _automation.EmptyAutomationState(base.MoveCrates, StateManager.State, StateManager.Interaction);
        }
        #endregion

        #region //////////// State 3, Interaction - 0 Automated State
        /// <summary>
        /// State 3. It records the flow at 3.0, then at 3.3 and 3.4 clicks the crate chosen by
        /// _crateCount.
        /// </summary>
        [State(3)]
        public void StartActivity()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try { base.StartActivity(); }
                    catch (Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            if (printDebug)
                            {
                                _logger.Warning("   " + new string('%', 20) + " State (" + StateManager.State + "." + StateManager.Interaction + ") " + new string('%', 20));
                            }
                            break;

                        #region StateInteraction 3,3/4

                        // 3.3 and 3.4 share one action. While either is current, calls alternate
                        // between releasing and clicking.
                        case 3:
                        case 4:

                            // Each call either releases a held left button or clicks the crate,
                            // never both. The press and its release therefore land on separate
                            // calls: a click on one call, the release on the next.
                            if (_automation.Controller.IsMouseButtonPressed(0)) _automation.Controller.ReleaseMouseButton(0);
                            else
                            {
                                // Only the value 1 selects crate 1. Both 2 and any unexpected
                                // value fall through to crate 2.
                                if (_crateCount == 1)
                                {
                                    if (printDebug)
                                        _logger.Warning("   " + new string('-', 9) + " Select crate 1 ");
                                    _automation.Controller.ClickOnSprite(test_Crates1, true, 0, 0f, 0f, 10, null);
                                }
                                else
                                {
                                    if (printDebug)
                                        _logger.Warning("   " + new string('-', 9) + " Select crate 2 ");
                                    _automation.Controller.ClickOnSprite(test_Crates2, true, 0, 0f, 0f, 10, null);
                                }
                            }
                            break;

                            #endregion StateInteraction 3,3/4
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }
        #endregion

        #region //////////// State 4, Interaction - 0 Automated State
        /// <summary>
        /// State 4 needs only the flow record at 4.0. Every other interaction just runs the base
        /// step.
        /// </summary>
        [State(4)]
        public void UnlockTheCrateSetup()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try { base.UnlockTheCrateSetup(); }
                    catch (Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }
        #endregion

        #region //////////// State 5, Interaction - 0 Automated State

        /// <summary>
        /// State 5. At 5.1 it prepares a typing run; at 5.2, which is called repeatedly, it types
        /// the chosen word one character per two-call cycle.
        /// </summary>
        [State(5)]
        public void UnlockTheCrate()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try { base.UnlockTheCrate(); }
                    catch (Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;

                        #region StateInteraction 5,1

                        case 1:
                            // Restarting the sub-step at 0 and clearing word and _moveOnNow makes
                            // each round start typing fresh and play once at 9.7.
                            _automation.State = 0;
                            word = "";
                            _moveOnNow = false;

                            if (printDebug)
                            {
                                _logger.Warning("   " + new string('%', 20) + " State (" + StateManager.State + "." + StateManager.Interaction + ") " + new string('%', 20));
                            }

                            // In Correct mode the index is not reset here. It relies on its start
                            // value of 0 and on the checkmark clicks setting it back to 0 before
                            // the next round.
                            if (_automation.TestMode == TestModes.Randomized)
                            {
                                _letterIndex = 0;
                            }
                            // Starts the first 600 ms wait, so the first key goes out no sooner
                            // than 600 ms after 5.1.
                            _startTime = _dateTime.Now;
                            break;

                        #endregion StateInteraction 5,1

                        #region StateInteraction 5,2

                        case 2:
                            // Cleared on every call, so a space skipped on the previous call does
                            // not suppress typing on this one.
                            _skipSpacesCount = false;

                            // The word is re-read on every call from the sprite matching
                            // _crateCount. Crate 1 reads vocab word 1; otherwise word 2 is read.
                            if (_crateCount == 1)
                            {
                                word = test_vocabWord1.GetText();

                            }
                            else
                            {
                                word = test_vocabWord2.GetText();
                            }

                            if (printDebug)
                            {
                                _logger.Warning("   INFO: " + new string('%', 6) + " Crate count (" + _crateCount + ") " + new string('%', 6));
                                _logger.Warning("   word 1 (" + test_vocabWord1.GetText() + ")");
                                _logger.Warning("   word 2 (" + test_vocabWord2.GetText() + ")");
                            }

                            // Two-step cycle per character. Sub-step 0 waits for 600 ms and then
                            // sends the key. Sub-step 1 advances the index, releases the button
                            // and restarts the timer.
                            switch (_automation.State)
                            {
                                #region StateInteraction 5,2,0

                                case 0:
                                    // Trace for word "ab". Once 600 ms pass, 'a' is sent and State
                                    // becomes 1. The next call moves the index to 1, releases the
                                    // button, resets the timer and sets State to 0. After another
                                    // 600 ms 'b' is sent and the index moves to 2. After that,
                                    // index 2 equals the length, so every call breaks here without
                                    // typing.
                                    if ((_dateTime.Now - _startTime).TotalMilliseconds > 600)
                                    {

                                        //stop once every letter of the word has been typed
                                        if (word.Length == _letterIndex) break;

                                        //check character to be a space - we don't want to use keyboard for a space character
                                        if (word[_letterIndex].ToString() != " ")
                                        {
                                            //if IsTouchScreen or not in GUI mode the activity keyboard is used
                                            if (IsTouchScreen || !_automationDetector.IsGUIMode)
                                            {
                                                //Make sure that keyboard is in the correct spot
                                                test_keyboard.X = 0;
                                                // The on-screen keyboard is moved to the origin
                                                // before its key is looked up and clicked. This
                                                // happens only when that keyboard is used: on a
                                                // touch screen or outside GUI mode.
                                                test_keyboard.Y = 0;
                                            }

                                            if (printDebug)
                                            {
                                                _logger.Warning("   INFO: " + new string('%', 6) + " word.length (" + word.Length + ") " + new string('%', 6) + " ");
                                                _logger.Warning("   INFO: " + new string('%', 6) + " letter index is: (" + _letterIndex + ") " + new string('%', 6) + " ");
                                                _logger.Warning("   INFO: " + new string('%', 6) + " letter is: (" + word[_letterIndex].ToLanvaniaKeyCode() + ") " + new string('%', 6) + " ");
                                                _logger.Warning("   INFO: " + new string('%', 6) + " keyboard location: (" + test_keyboard.Location + "), (W,H)=(" + test_keyboard.Width + "," + test_keyboard.Height + ") " + new string('%', 6) + " ");
                                            }
                                            // The key sprite is looked up for every non-space
                                            // character, but only the touch or non-GUI branch
                                            // below clicks it. It stays in the key field until the
                                            // next lookup.
                                            key = test_keyboard.GetKeyButton(word[_letterIndex].ToLanvaniaKeyCode());
                                        }
                                        else
                                        {
                                            if (printDebug)
                                            {
                                                _logger.Warning("   INFO: " + new string('%', 6) + " skip space... (" + word.Length + ") " + new string('%', 6) + " ");
                                            }
                                            // A space is stepped over with no key press, and State
                                            // stays 0. Because _startTime is not reset, the next
                                            // call types the following character at once. For "a
                                            // b" the call that skips the space is followed
                                            // straight away by 'b'.
                                            _letterIndex++;
                                            _skipSpacesCount = true;
                                        }

                                        //check character to be a space - we don't want to use keyboard for a space character
                                        if (!_skipSpacesCount)
                                        {
                                            if (printDebug)
                                            {
                                                _logger.Warning("   INFO: " + new string('%', 6) + " word.length (" + word.Length + ") " + new string('%', 6) + " ");
                                            }
                                            //if IsTouchScreen or not in GUI Mode use the activity keyboard
                                            if (IsTouchScreen || !_automationDetector.IsGUIMode)
                                            {
                                                // Logged at info level regardless of printDebug, so
                                                // every typed key shows in the log.
                                                _logger.Info("              @@@@@@@@@@   TouchScreen Keyboard key - (" + word[_letterIndex].ToLanvaniaKeyCode() + ")  @@@@@@@@");
                                                // Uses ClickOnKey, which hooks one-shot press
                                                // handlers before clicking the key sprite.
                                                ClickOnKey(key);
                                            }
                                            else
                                            {
                                                // In GUI mode the key is sent through the controller
                                                // instead. The key code's text is lower-cased and
                                                // only its first character is sent.
                                                string keyCodeText = word[_letterIndex].ToLanvaniaKeyCode().ToString();
                                                char letter = keyCodeText.ToLower()[0];
                                                _logger.Info("              @@@@@@@@@@   SendKey - (" + letter + ")  @@@@@@@@");
                                                _automation.Controller.SendKey(letter, KeyboardEvent.Changed);
                                            }
                                            // Moves to sub-step 1. The next call advances the
                                            // index and releases the button pressed by this click.
                                            _automation.State += 1;
                                        }
                                    }
                                    break;

                                #endregion StateInteraction 5,2,0

                                #region StateInteraction 5,2,1

                                // Advancing the index here, not in sub-step 0, keeps the index on
                                // the character just typed until its press has been released.
                                case 1:
                                    _letterIndex++;
                                    _automation.State = 0;
                                    if (!_skipSpacesCount)
                                    {
                                        // Releases the left button held from the key click. The
                                        // timer restarts, so the next character waits a further
                                        // 600 ms.
                                        _automation.Controller.ReleaseMouseButton(0);
                                        _startTime = _dateTime.Now;
                                    }
                                    _skipSpacesCount = false;
                                    break;

                                #endregion StateInteraction 5,2,1
                            }
                            break;

                        #endregion StateInteraction 5,2
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }
        #endregion

        #region //////////// State 6, Interaction - 0 Automated State
        /// <summary>
        /// State 6 is a pass-through. The base step is handed to EmptyAutomationState with no
        /// automated input.
        /// </summary>
        [State(6)]
        public void CorrectLetterSelected()
        {
            //Put all the code you wish to execute in the activity method "CorrectLetterSelected" and not here
            _automation.EmptyAutomationState(base.CorrectLetterSelected, StateManager.State, StateManager.Interaction);
        }
        #endregion

        #region //////////// State 7, Interaction - 0 Automated State
        /// <summary>
        /// State 7 is a pass-through like state 6. It is only listed in the expected flow in
        /// Randomized mode.
        /// </summary>
        [State(7)]
        public void IncorrectLetterSelected()
        {
            //Put all the code you wish to execute in the activity method "IncorrectLetterSelected" and not here
            _automation.EmptyAutomationState(base.IncorrectLetterSelected, StateManager.State, StateManager.Interaction);
        }
        #endregion

        #region //////////// State 8, Interaction - 0 Automated State
        /// <summary>
        /// State 8. It records the flow at 8.0 and clicks play at 8.6 and 8.7, alternating click
        /// and release.
        /// </summary>
        [State(8)]
        public void OpenTheCrate()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try { base.OpenTheCrate(); }
                    catch (Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            if (printDebug)
                            {
                                _logger.Warning("   " + new string('%', 20) + " State (" + StateManager.State + "." + StateManager.Interaction + ") " + new string('%', 20));
                            }
                            break;

                        #region StateInteraction 8,6/7

                        case 6:
                        case 7:

                            // A held left button is released first, so the play click on the next
                            // call starts from a released button.
                            if (_automation.Controller.IsMouseButtonPressed(0)) _automation.Controller.ReleaseMouseButton(0, false);
                            else
                            {
                                if (printDebug)
                                {
                                    _logger.Warning("   INFO: " + new string('=', 6) + " Click Play " + new string('=', 6) + " State (" + StateManager.State + "." + StateManager.Interaction + ")");
                                }
                                _automation.Controller.ClickOnSprite(test_playButton, true, 0, 0f, 0f, 10, null);
                            }
                            break;

                            #endregion StateInteraction 8,6/7
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }
        #endregion

        #region //////////// State 9, Interaction - 0 Automated State
        /// <summary>
        /// Handles state 9, as its attribute declares. At 9.7 it moves on: in Correct mode at once,
        /// and in Randomized mode only after one play click.
        /// </summary>
        [State(9)]
        public void State8()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try { base.State8(); }
                    catch (Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            if (printDebug)
                            {
                                _logger.Warning("   " + new string('%', 20) + " State (" + StateManager.State + "." + StateManager.Interaction + ") " + new string('%', 20));
                            }
                            break;

                        #region StateInteraction 9,7

                        case 7:

                            if (_automation.Controller.IsMouseButtonPressed(0)) _automation.Controller.ReleaseMouseButton(0, false);
                            else
                            {
                                // Randomized trace with the button up: the first call clicks play
                                // and sets _moveOnNow. The next call releases the held button, and
                                // the call after that calls OnMoveOnButton.
                                if (_automation.TestMode == TestModes.Randomized)
                                {
                                    if (_automation.Controller.IsMouseButtonPressed(0)) _automation.Controller.ReleaseMouseButton(0, false);
                                    else
                                    {
                                        //go on to the next state
                                        if (_moveOnNow)
                                        {
                                            base.OnMoveOnButton();
                                        }
                                        else
                                        {
                                            if (printDebug)
                                            {
                                                _logger.Warning("   INFO: " + new string('=', 6) + " Click Play " + new string('=', 6) + " State (" + StateManager.State + "." + StateManager.Interaction + ")");
                                            }
                                            _automation.Controller.ClickOnSprite(test_playButton, true, 0, 0f, 0f, 10, null);
                                            _moveOnNow = true;
                                        }
                                    }
                                }
                                else
                                {
                                    // Correct mode skips replaying and moves on as soon as the
                                    // button is up.
                                    base.OnMoveOnButton();
                                }
                            }
                            break;

                            #endregion StateInteraction 9,7
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }
        #endregion

        #region //////////// State 10, Interaction - 0 Automated State
        /// <summary>
        /// State 10. At 10.2 it resets the answer flags and timer, at 10.3 it opts for the wrong
        /// answer in Randomized mode, and at 10.4 it clicks an answer and then the checkmark.
        /// </summary>
        [State(10)]
        public void SelectDefinition()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try { base.SelectDefinition(); }
                    catch (Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;

                        #region StateInteraction 10,2

                        case 2:
                            // Starts the 1000 ms wait before the first answer click at 10.4.
                            _startTime = _dateTime.Now;
                            _clickWordDefinitionDone = false;
                            _clickedAnswer = false;
                            _selectTheWrongExplanation = false;
                            if (printDebug)
                            {
                                _logger.Warning("   " + new string('%', 20) + " State (" + StateManager.State + "." + StateManager.Interaction + ") " + new string('%', 20));
                            }
                            break;

                        #endregion StateInteraction 10,2

                        #region StateInteraction 10,3

                        case 3:
                            if (_automation.TestMode == TestModes.Randomized)
                            {
                                // In Correct mode the flag stays false from 10.2, so 10.4 takes
                                // the branch that clicks answer button 0.
                                _selectTheWrongExplanation = true;
                            }
                            break;

                        #endregion StateInteraction 10,3

                        #region StateInteraction 10,4

                        case 4:
                            // The branch the code treats as correct clicks test_answerButtons[0];
                            // the wrong branch clicks test_answerButtons[1]. Apart from that and
                            // the checkmark call, the two branches have the same steps.
                            if (!_selectTheWrongExplanation) //select the correct explanation
                            {
                                if (!_clickWordDefinitionDone)
                                {
                                    // Sequence: after 1000 ms the answer is clicked and the timer
                                    // restarts. A later call finds the button held, releases it
                                    // and marks the definition done. The next call clicks the
                                    // checkmark.
                                    if (_automation.Controller.IsMouseButtonPressed(0))
                                    {
                                        _automation.Controller.ReleaseMouseButton(0, false);
                                        _clickWordDefinitionDone = true;
                                    }
                                    else
                                    {
                                        // If the button is up but no release has been recorded,
                                        // the answer is clicked again every 1000 ms until a held
                                        // button is seen.
                                        if ((_dateTime.Now - _startTime).TotalMilliseconds > 1000)
                                        {
                                            if (printDebug)
                                            {
                                                _logger.Warning("   INFO: " + new string('=', 6) + " Click on the definition " + new string('=', 6) + " State (" + StateManager.State + "." + StateManager.Interaction + ")");
                                            }
                                            _startTime = _dateTime.Now;                                   
                                            _automation.Controller.ClickOnSprite(test_answerButtons[0], true, 0, 0f, 0f, 10, null);
                                        }
                                    }
                                }
                                else if (!_clickedAnswer)
                                {
                                    if (printDebug)
                                    {
                                        _logger.Warning("   INFO: " + new string('=', 6) + " Click on the checkmark " + new string('=', 6) + " State (" + StateManager.State + "." + StateManager.Interaction + ")");
                                    }
                                    _automation.Controller.ClickOnSprite(test_checkmark, true, 0, 0f, 0f, 10, null);
                                    // If the checkmark click leaves the button held, the next call
                                    // releases it through the first branch and sets the done flag
                                    // again. With both flags true, this case then does nothing
                                    // more.
                                    _clickWordDefinitionDone = false;
                                    _clickedAnswer = true;
                                    // Readies typing of the next crate's word from its first
                                    // character.
                                    _letterIndex = 0;
                                }
                            }
                            else //select the wrong explanation
                            {
                                if (!_clickWordDefinitionDone)
                                {
                                    if (_automation.Controller.IsMouseButtonPressed(0))
                                    {
                                        _automation.Controller.ReleaseMouseButton(0, false);
                                        _clickWordDefinitionDone = true;
                                    }
                                    else
                                    {
                                        // Same 1000 ms pacing as the correct branch, but it clicks
                                        // the second answer button.
                                        if ((_dateTime.Now - _startTime).TotalMilliseconds > 1000)
                                        {
                                            if (printDebug)
                                            {
                                                _logger.Warning("   INFO: " + new string('=', 6) + " Click on the wrong definition " + new string('=', 6) + " State (" + StateManager.State + "." + StateManager.Interaction + ")");
                                            }
                                            _startTime = _dateTime.Now;
                                            _automation.Controller.ClickOnSprite(test_answerButtons[1], true, 0, 0f, 0f, 10, null);
                                        }
                                    }
                                }
                                else if (!_clickedAnswer)
                                {

                                    if (printDebug)
                                    {
                                        _logger.Warning("   INFO: " + new string('=', 6) + " Click on the checkmark " + new string('=', 6) + " State (" + StateManager.State + "." + StateManager.Interaction + ")");
                                    }
                                    // Goes through ClickOnKey, which hooks the one-shot press
                                    // handlers before the same ClickOnSprite call used in the
                                    // correct branch.
                                    ClickOnKey(test_checkmark);
                                    _clickWordDefinitionDone = false;
                                    _clickedAnswer = true;
                                    _letterIndex = 0;
                                }
                            }
                            break;

                        #endregion StateInteraction 10,4
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }
        #endregion

        #region //////////// State 11, Interaction - 0 Automated State
        /// <summary>
        /// State 11. At 11.0 it swaps the crate for the next round and marks pass or fail according
        /// to whether the wrong answer was being chosen.
        /// </summary>
        [State(11)]
        public void CorrectDefinitionSelected()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try { base.CorrectDefinitionSelected(); }
                    catch (Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // Alternates 1→2 and 2→1. An unexpected value becomes 1.
                            if (_crateCount == 1)
                            {
                                _crateCount = 2;
                            }
                            else
                            {
                                _crateCount = 1;
                            }

                            //if the wrong explanation was selected at state 10, reaching this state is a failure
                            if (_selectTheWrongExplanation)
                            {
                                // In Randomized mode 12.5 clears the flag before the correct
                                // retry. If that clear happened, arriving here afterwards still
                                // counts as a pass.
                                _logger.Error("FAILED - expected the explanation to be correct");
                                _passed = false;
                            }
                            else _passed = true;

                            if (printDebug)
                            {
                                _logger.Warning("   " + new string('%', 20) + " State (" + StateManager.State + "." + StateManager.Interaction + ") " + new string('%', 20));
                            }
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }
        #endregion

        #region //////////// State 12, Interaction - 0 Automated State
        /// <summary>
        /// State 12. At 12.1 it checks that the wrong answer was expected, at 12.5 it resets for a
        /// retry, and at 12.6 it clicks answer button 0 and then the checkmark.
        /// </summary>
        [State(12)]
        public void IncorrectDefinitionSelected()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try { base.IncorrectDefinitionSelected(); }
                    catch (Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            if (printDebug)
                            {
                                _logger.Warning("   " + new string('%', 20) + " State (" + StateManager.State + "." + StateManager.Interaction + ") " + new string('%', 20));
                            }
                            break;

                        #region StateInteraction 12,1

                        case 1:
                            // Reaching this state when the wrong answer was not chosen is logged
                            // as a failure.
                            if (!_selectTheWrongExplanation)
                            {
                                _logger.Error("FAILED - expected the explanation to be incorrect");
                                _passed = false;
                            }
                            //we want to set it to true, if we selected the wrong explanation
                            else _passed = true;
                            break;

                        #endregion StateInteraction 12,1

                        #region StateInteraction 12,5

                        case 5:
                            // Clearing the wrong-answer flag is what lets 12.6 act, since 12.6
                            // only runs its branch while the flag is false. It also restarts the
                            // 1000 ms wait.
                            _startTime = _dateTime.Now;
                            _clickWordDefinitionDone = false;
                            _clickedAnswer = false;
                            _selectTheWrongExplanation = false;

                            break;

                        #endregion StateInteraction 12,5

                        #region StateInteraction 12,6

                        case 6:
                            // Same click, release and checkmark sequence as the correct branch of
                            // 10.4, using test_answerButtons[0].
                            if (!_selectTheWrongExplanation)
                            {
                                if (!_clickWordDefinitionDone)
                                {
                                    if (_automation.Controller.IsMouseButtonPressed(0))
                                    {
                                        _automation.Controller.ReleaseMouseButton(0, false);
                                        _clickWordDefinitionDone = true;
                                    }
                                    else
                                    {
                                        if ((_dateTime.Now - _startTime).TotalMilliseconds > 1000)
                                        {
                                            if (printDebug)
                                            {
                                                _logger.Warning("   INFO: " + new string('=', 6) + " Click on the correct explanation (after selecting incorrect) " + new string('=', 6) + " State (" + StateManager.State + "." + StateManager.Interaction + ")");
                                            }       
                                            _startTime = _dateTime.Now;
                                            _automation.Controller.ClickOnSprite(test_answerButtons[0], true, 0, 0f, 0f, 10, null);
                                        }
                                    }
                                }
                                else if (!_clickedAnswer)
                                {
                                    if (printDebug)
                                    {
                                        _logger.Warning("   INFO: " + new string('=', 6) + " Click on the checkmark " + new string('=', 6) + " State (" + StateManager.State + "." + StateManager.Interaction + ")");
                                    }
                                    _automation.Controller.ClickOnSprite(test_checkmark, true, 0, 0f, 0f, 10, null);
                                    _clickWordDefinitionDone = false;
                                    _clickedAnswer = true;
                                    // Resets the typing index for the next crate's word, as 10.4
                                    // does.
                                    _letterIndex = 0;
                                }
                            }
                            break;

                            #endregion StateInteraction 12,6
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }
        #endregion

        #region //////////// State 13, Interaction - 0 Automated State
        /// <summary>
        /// State 13. At 13.5 the first call settles and posts the final result; later calls hand
        /// control back through AutomationLetsGo.
        /// </summary>
        [State(13)]
        public void FinishActivity()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try { base.FinishActivity(); }
                    catch (Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            if (printDebug)
                            {
                                _logger.Warning("   " + new string('%', 20) + " State (" + StateManager.State + "." + StateManager.Interaction + ") " + new string('%', 20));
                            }
                            break;

                        #region StateInteraction 13,5

                        case 5:
                            if (!posted)
                            {
                                // VerifyFlowAtEnd receives the latest _passed from 11.0 or 12.1,
                                // and its return value is the result that is logged and posted.
                                _passed = _automation.VerifyFlowAtEnd(_passed);
                                posted = true;
                                if (printDebug) _logger.Info("<><><><><><><><><><> Final state, exiting program - State: (" + StateManager.State + ") Interaction: (" + StateManager.Interaction + ")");
                                // Logged at info level regardless of printDebug, together with the
                                // data set and test mode.
                                _logger.Info(" [*][*][*][*][*][*]  Final Result = (" + _passed + "), Dataset = (" + DataSet + "), Test mode: (" + _automation.TestMode + ") [*][*][*][*][*][*]");
                                _automation.PostFinalResult(_passed);
                            }
                            else
                            {
                                _automation.AutomationLetsGo(this);
                            }
                            break;

                            #endregion StateInteraction 13,5
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }
        #endregion

        /// <summary>
        /// Clicks a sprite with press handlers attached. Each handler removes itself when it first
        /// fires, so one ClickOnKey call's subscription lasts for a single press.
        /// </summary>
        private void ClickOnKey(ISprite skey)
        {
            if (printDebug)
            {
                _logger.Warning("   INFO: ClickOnKey Method");
            }
            skey.PressBegan += key_PressBegan;
            skey.PressEnded += key_PressEnded;
            _automation.Controller.ClickOnSprite(skey, true, 0, 0f, 0f, 10, null);
        }

        /// <summary>
        /// Detaches itself from the sprite that raised the event. The cast throws
        /// InvalidCastException if sender is not an ISprite.
        /// </summary>
        private void key_PressEnded(object sender, PressEventArgs e)
        {
            if (printDebug)
            {
                _logger.Warning("   INFO: key_PressEnded Method   ");
            }
            var spr = (ISprite)sender;
            spr.PressEnded -= key_PressEnded;
        }

        /// <summary>
        /// Mirror of key_PressEnded for the press start. Apart from debug logging, it only detaches
        /// itself from the sender.
        /// </summary>
        private void key_PressBegan(object sender, PressEventArgs e)
        {
            if (printDebug)
            {
                _logger.Warning("   INFO: key_PressBegan Method   ");
            }
            var spr = (ISprite)sender;
            spr.PressBegan -= key_PressBegan;
        }
    }
}
