/*
 * Drives the letter-sounds activity through its game states by simulated mouse input and checks
 * what the game shows, on top of the activity it extends. Every state handler follows one pattern:
 * it stops early when the automation asks to end, otherwise it captures the interaction number,
 * runs the game's own handler with its errors logged separately, and then acts on the captured
 * interaction. The fields hold state shared across handlers: the drag in progress, the miss count
 * checked in State6, the reward-sound index cycled in State7, and the pass flag posted once in
 * State8. setFlow registers the expected "state.interaction" flow keys at construction, and
 * ClickAndDragSpeakers may add more during a Sequence run. State2 interaction 10 must run before
 * the drag, because it sets dropSpot and questionNum, which the drag uses.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using SelvoVel.RecognizeLetterSounds;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using QuaviTix;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Framework;
using ValneRex.Sprites;
using ValneRex.UI;
using Point = QuaviTix.Point;

#endregion

namespace SelvoVel.Test_RecognizeLetterSounds
{
    /// <summary>
    /// Marks the class as an automation test that runs in Page and GUISequence modes; the Sequence
    /// branches below take effect only when the automation's TestMode reports Sequence.
    /// </summary>
    [AutomationActivityTest]
    [AutomationMode(TestModes.Page, true)]
    [AutomationMode(TestModes.GUISequence, true)]
    public class Test_RecognizeLetterSounds : RecognizeLetterSounds.RecognizeLetterSounds
    {
        #region Private Fields

        /// <summary>
        /// Holds the controller, flow dictionary, test mode and the two-step State counter used
        /// across handlers; it is configured once in the constructor.
        /// </summary>
        private readonly IAutomation _automation;
        private readonly ILogger _logger;
        /// <summary>
        /// The cursor's current position during a drag. It starts at the centre of the chosen
        /// speaker and is passed by ref, so WalkToPoint can advance it on each call.
        /// </summary>
        private Point walkingPoint;
        /// <summary>
        /// The centre of the drop target, set per question in State2 interaction 10.
        /// ClickAndDragSpeakers walks toward it.
        /// </summary>
        private Point dropSpot;
        private readonly IAutomationDetector _automationDetector;
        /// <summary>
        /// Starts at -1 until a handler first runs. Each handler sets it before calling the base,
        /// so the switch acts on the interaction the state had on entry, even if the base handler
        /// moves StateManager on.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// Incremented in State4 interaction 2, checked in State6 against the game's own count and
        /// against the disabled reward buttons, and reset to 0 before a replay.
        /// </summary>
        private int totalMissed = 0;
        /// <summary>
        /// Index into test_littleButtons, kept within 0..7 by the wrap in State7 interaction 5.
        /// </summary>
        private int playRewardSound = 0;
        /// <summary>
        /// Cleared by every failed check. Its value passes through VerifyFlowAtEnd before it is
        /// posted in State8.
        /// </summary>
        private bool _passed = true;
        /// <summary>
        /// Together with _mouseWalkDone, this selects which phase ClickAndDragSpeakers runs: press
        /// when neither is set, walk and release while only this one is set.
        /// </summary>
        private bool _mousePressed = false;
        private bool _mouseWalkDone = false;
        /// <summary>
        /// Limits the State8 replay to one attempt. It is set even when the NavBar is not showing,
        /// so that attempt is then used up without a replay.
        /// </summary>
        private bool playedTwice = false;
        /// <summary>
        /// Guards PostFinalResult so the result is posted once. Later visits to State8 interaction
        /// 4 only hand control back.
        /// </summary>
        private bool posted = false;
        /// <summary>
        /// Counts picks in the wrong-answer cycle. Values 1 and 2 choose a wrong speaker; the next
        /// pick chooses the correct one and resets the count to 0, giving two misses and then a
        /// hit.
        /// </summary>
        private int wrongSelectionCount = 0;
        /// <summary>
        /// The question counter, incremented in State2 interaction 10. Its string form is the key
        /// passed to GetAnswer in Sequence mode, so the first question asks for "1".
        /// </summary>
        private int questionNum = 0;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Keeps the injected automation and logger, registers this activity with the automation,
        /// enables the controller before any state runs, and fills the flow table for the current
        /// test mode.
        /// </summary>
        public Test_RecognizeLetterSounds(ActivityDependencies dependencies, IAutomation auto,
                                          IAutomationDetector automationDetector)
            : base(dependencies)
        {
            _automation = auto;
            _logger = dependencies.Logger;
            // Registration comes before EnableAutomation, so the controller is enabled only once
            // it is bound to this activity.
            _automation.SetupAutomation(this, true);
            _automation.Controller.EnableAutomation();

            this._automationDetector = automationDetector;

            //populate flow in case we have errors and need to output the flow
            setFlow();
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Handles the opening state. Interaction 0 verifies flow, interaction 1 hides the utility
        /// bar, and interaction 7 clicks the intro button for the current data set over two calls.
        /// </summary>
        [State(1)]
        public void State1()
        {
            // When the automation says the activity should end, LetsGo runs instead of the base
            // handler or any automated input.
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
                        // The game's own handler runs first, so the switch below reacts to the
                        // screen the base has just set up. Its exceptions are logged as activity
                        // errors so that the automated step still runs.
                        base.State1();
                    }
                    catch (Exception e)
                    {
                        //the "normal" game state1 may throw an error and we still need to continue
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            // Interaction 0 of each state reports the state to VerifyFlow; the
                            // pairs match the "state.0" keys registered by setFlow.
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // Only logging depends on this test. It is true when a script is
                            // loaded and the test type lacks the Sequence flag.
                            if (_automation.Script != null && (_automation.TestType & TestTypes.Sequence) != TestTypes.Sequence)
                            {
                                _logger.Info("@@@@ DEBUG @@@@ - Automation.Automation.Script NOT NULL");
                            }
                            else
                            {
                                _logger.Info("@@@@ DEBUG @@@@ - Automation.Automation.Script IS NULL");
                            }
                            break;

                        case 1:
                            // A null IsShowing counts as not showing, so Disable is called only
                            // when the bar is known to be visible.
                            if(UtilBar.IsShowing.GetValueOrDefault())
                            {
                                UtilBar.Disable();
                            }
                            break;

                        case 7:
                            // _automation.State acts as a two-step toggle: the first call presses
                            // on the intro button and sets it to 1, and the next call releases the
                            // button and sets it back to 0.
                            if(_automation.State == 0)
                            {
                                ++_automation.State;
                                int n;
                                // Maps the data set to one of six intro buttons, cycling 0..5:
                                // data sets 1..6 give 0..5, 7 gives 0, 9 gives 9%6-1 = 2, and 12
                                // gives 5.
                                if (DataSet <= 6) //Initial dataSets
                                    n = DataSet - 1;
                                else if (DataSet % 6 == 0)
                                    n = 5;
                                else
                                    n = (DataSet % 6) - 1;

                                _automation.Controller.ClickOnSprite(test_introButtonBkgds[n], true);
                            }
                            else if(_automation.State == 1)
                            {
                                _automation.State = 0;
                                // Releases the press started on the previous call, completing the
                                // click on the intro button.
                                _automation.Controller.ReleaseMouseButton(0);
                            }
                            break;

                        default:
                            break;
                    }
                }
                catch (Exception e)
                {
                    //if a catastrophic error happens, likely the automation will not be able to continue
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// Handles question setup and the first answer. Interaction 10 picks the drop target and
        /// counts the question, and interaction 11 drags a speaker onto that target.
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
                        base.State2();
                    }
                    catch (Exception e)
                    {
                        //the "normal" game state1 may throw an error and we still need to continue
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;

                        case 10:
                            // Even data sets drop onto the mouth sprite and odd ones onto the
                            // letter sprite, each at the sprite's centre. For example, with X 100
                            // and Width 40 the drop point is at x = 120.
                            if ((DataSet % 2) == 0)
                                dropSpot = new Point(test_dropLocationMouth.X + (test_dropLocationMouth.Width / 2d), test_dropLocationMouth.Y + (test_dropLocationMouth.Height / 2d));
                            else
                                dropSpot = new Point(test_dropLocationLetter.X + (test_dropLocationLetter.Width / 2d), test_dropLocationLetter.Y + (test_dropLocationLetter.Height / 2d));

                            questionNum++;
                            break;

                        case 11:
                            // Each call advances the drag by one phase, so the press, the walk and
                            // the release happen over successive calls.
                            ClickAndDragSpeakers();
                            break;

                        default:
                            break;
                    }
                }
                catch (Exception e)
                {
                    //if a catastrophic error happens, likely the automation will not be able to continue
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State(3)]
        public void State3()
        {
            // No interaction-specific action is needed here. The helper runs base.State3 with the
            // state and interaction for reporting.
            _automation.EmptyAutomationState(base.State3, StateManager.State, StateManager.Interaction);
        }

        /// <summary>
        /// Handles the feedback after a wrong answer. Interaction 2 records the miss and checks
        /// that the chosen speaker is grayed out, and interaction 5 drags again for a retry.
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
                        base.State4();
                    }
                    catch (Exception e)
                    {
                        //the "normal" game state1 may throw an error and we still need to continue
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;

                        case 2:
                            // This is the only place a miss is counted; State6 later compares this
                            // count with the game's own totals.
                            totalMissed++;
                            if (test_speakerClicked.IsGrayed == false)
                            {
                                _logger.Error("**AUTOMATION TEST FAILED** - Selected Incorrect Speaker button is not grayed");
                                _passed = false;
                            }
                            break;

                        case 5:
                            ClickAndDragSpeakers();
                            break;

                        // Interaction 1 falls through to default and takes no automated action.
                        case 1:
                        default:
                            break;
                    }
                }
                catch (Exception e)
                {
                    //if a catastrophic error happens, likely the automation will not be able to continue
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// Handles a second round of wrong-answer feedback. It repeats State4's grayed check and
        /// retry drag, but a miss here is not added to totalMissed.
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

                    try
                    {
                        base.State5();
                    }
                    catch (Exception e)
                    {
                        //the "normal" game state1 may throw an error and we still need to continue
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;

                        case 2:
                            if (test_speakerClicked.IsGrayed == false)
                            {
                                _logger.Error("**AUTOMATION TEST FAILED** - Selected Incorrect Speaker button is not grayed");
                                _passed = false;
                            }
                            break;

                        case 5:
                            ClickAndDragSpeakers();
                            break;

                        case 1:
                        default:
                            break;
                    }
                }
                catch (Exception e)
                {
                    //if a catastrophic error happens, likely the automation will not be able to continue
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// Handles the reward-sound screen. It checks the miss count twice, first against the
        /// game's counter at interaction 0 and then against the disabled reward buttons at
        /// interaction 3, and it presses a reward sound at interaction 7.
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
                        base.State6();
                    }
                    catch (Exception e)
                    {
                        //the "normal" game state1 may throw an error and we still need to continue
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);

                            //make sure the total missed is whats on the stack
                            if (totalMissed != test_totalMissed)
                            {
                                _logger.Error("**AUTOMATION TEST FAILED** - Automation totalMissed (" + totalMissed + ") does not match the games totalMissed = (" + test_totalMissed + ").");
                                _passed = false;
                            }

                            break;

                        case 3:
                            int countDisabled = 0;
                            // Checks indices 0..7, the same range State7 cycles through. Each miss
                            // is expected to disable one reward button, so 2 misses should leave
                            // exactly 2 buttons disabled.
                            for (int i = 0; i < 8; i++)
                            {
                                if (test_littleButtons[i].IsEnabled == false)
                                {
                                    countDisabled++;
                                }
                            }

                            if (totalMissed != countDisabled)
                            {
                                _logger.Error("**AUTOMATION TEST FAILED** - Automation totalMissed (" + totalMissed + ") does not match the games disabled rewards sounds = (" + countDisabled + ").");
                                _passed = false;
                            }

                            break;

                        case 7:
                            // Uses the index left by State7; ClickRewardSound presses or releases
                            // depending on whether a click is already in progress.
                            ClickRewardSound(playRewardSound);
                            break;

                        default:
                            break;
                    }
                }
                catch (Exception e)
                {
                    //if a catastrophic error happens, likely the automation will not be able to continue
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// Handles reward-sound playback. Interaction 5 moves to the next reward index, and
        /// interaction 6 clicks that sound.
        /// </summary>
        [State(7)]
        public void State7()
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
                        base.State7();
                    }
                    catch (Exception e)
                    {
                        //the "normal" game state1 may throw an error and we still need to continue
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;

                        case 5:
                            // Wraps to 0 when the index passes 7 or lands on a disabled button.
                            // For example, 7 becomes 8 and then 0; at index 2 with button 3
                            // disabled, the index becomes 0 rather than 4.
                            ++playRewardSound; //check next reward sound
                            // The short-circuit on > 7 keeps index 8 from being read from
                            // test_littleButtons.
                            if (playRewardSound > 7 ||
                                test_littleButtons[playRewardSound].IsEnabled == false)
                                //sound already guessed
                                playRewardSound = 0;
                            break;

                        case 6:
                            _logger.Info("@@@@ DEBUG @@@@ - RewardSound to play = (" + playRewardSound + ")");
                            ClickRewardSound(playRewardSound);
                            break;

                        default:
                            break;
                    }
                }
                catch (Exception e)
                {
                    //if a catastrophic error happens, likely the automation will not be able to continue
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// Handles the end of the activity. It releases any leftover press, replays once when the
        /// data set is a multiple of 8, and otherwise posts the final result and hands control
        /// back.
        /// </summary>
        [State(8)]
        public void State8()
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
                        base.State8();
                    }
                    catch (Exception e)
                    {
                        //the "normal" game state1 may throw an error and we still need to continue
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;

                        case 1:
                            // Releases a press left from an earlier step, so later clicks start
                            // from a released button.
                            if (_automation.Controller.IsProcessingClick)
                            {
                                _automation.Controller.ReleaseMouseButton(0);
                            }
                            break;

                        case 4:
                            {
                                _logger.Info("Entering Case 4:");
                                // Only data sets divisible by 8 (8, 16, …, 48) get one replay
                                // through the play-again button before the result is posted.
                                if (!playedTwice && DataSet % 8 == 0)
                                {
                                    playedTwice = true;
                                    if (NavBar.IsShowing.GetValueOrDefault())
                                    {
                                        //test replay - put in place so that the replay works
                                        totalMissed = 0;
                                        // Resetting the two-step counter makes State1 interaction
                                        // 7 begin again with a press during the replay.
                                        _automation.State = 0;

                                        // totalMissed is cleared just above, so the State6 checks
                                        // count only misses from the replay.
                                        base.OnPlayAgainButton();
                                    }
                                }
                                else
                                {
                                    if (!posted)
                                    {
                                        // The pass flag is combined with the end-of-flow check
                                        // before it is posted, so both failed checks and unvisited
                                        // flow keys are reflected in the posted result.
                                        _passed = _automation.VerifyFlowAtEnd(_passed);
                                        posted = true;
                                        _automation.PostFinalResult(_passed);
                                        _logger.Info("Final result: " + _passed + " TestMode: " + _automation.TestMode + " Dataset: " + DataSet);
                                    }
                                    else
                                    {
                                        // Data set 48 outside GUI mode first runs
                                        // AccountForAllRewards and then hands control back; every
                                        // other case hands control back directly.
                                        if (DataSet == 48 && !_automationDetector.IsGUIMode)
                                        {
                                            AccountForAllRewards();
                                            _automation.AutomationLetsGo(this);
                                        }
                                        else
                                        {
                                            _automation.AutomationLetsGo(this);
                                        }
                                    }
                                }
                            }
                            break;

                        default:
                            break;
                    }
                }
                catch (Exception e)
                {
                    //if a catastrophic error happens, likely the automation will not be able to continue
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// Handles the reward screen state numbered -9999. Only interaction 53 acts, handing
        /// control back through AutomationLetsGo.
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
                        base.RewardScreenState();
                    }
                    catch (Exception e)
                    {
                        //the "normal" game state1 may throw an error and we still need to continue
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 53:
                            _automation.AutomationLetsGo(this);
                            break;

                        default:
                            break;
                    }
                }
                catch (Exception e)
                {
                    //if a catastrophic error happens, likely the automation will not be able to continue
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// Initializes all the Little Rewards Sounds
        /// </summary>
        public void AccountForAllRewards()
        {
            // Each listed reward video is initialized and disposed at once, so the method keeps
            // nothing. It runs only from State8 for data set 48 outside GUI mode.
            List<string> filenames = new List<string>()
            {
                "VidM_SFX_belldesk",
                "VidM_SFX_boathorn",
                "VidM_SFX_boing",
                "VidM_SFX_bugle",
                "VidM_SFX_cat",
                "VidM_SFX_cuckoo",
                "VidM_SFX_dolphin",
                "VidM_SFX_doorbell",
                "VidM_SFX_droid",
                "VidM_SFX_elephant",
                "VidM_SFX_glass",
                "VidM_SFX_gong",
                "VidM_SFX_guitar",
                "VidM_SFX_harp",
                "VidM_SFX_lightning",
                "VidM_SFX_peawhistle",
                "VidM_SFX_policesiren",
                "VidM_SFX_rooster",
                "VidM_SFX_squeaktoy",
                "VidM_SFX_train",
                "VidM_SFX_watchalarm"
            };

            foreach (string filename in filenames)
            {
                IVideo vid = InitializeVideo(filename, null, false);
                vid.Dispose();
            }
        }

        /// <summary>
        /// Presses on the given reward button, or releases the press if a click is already in
        /// progress. Two calls therefore make one full click, and soundToChoose must be a valid
        /// index into test_littleButtons.
        /// </summary>
        public void ClickRewardSound(int soundToChoose)
        {
            if (_automation.Controller.IsProcessingClick)
            {
                _automation.Controller.ReleaseMouseButton(0, true);
            }
            else
            {
                _automation.Controller.ClickOnSprite(test_littleButtons[soundToChoose], true);
            }
        }

        /// <summary>
        /// Maps the data set to a count from 0 to 2, cycling: data sets 1, 2 and 3 give 0, 1 and 2;
        /// data set 4 gives 0; 6 gives 2; and 7 gives 0.
        /// </summary>
        public int DetermineHowManyToGetWrong()
        {
            int number = 0;

            if (DataSet <= 3) //Initial dataSets
                number = DataSet - 1;
            else if (DataSet % 3 == 0)
                number = 2;
            else
                number = (DataSet % 3) - 1;

            return number;
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Drags a speaker to dropSpot over several calls. The first call chooses a speaker,
        /// presses on its centre and sets _mousePressed; later calls walk toward dropSpot until
        /// arrival, then release and clear the flags.
        /// </summary>
        public void ClickAndDragSpeakers()
        {
            // The correct speaker's index is read from its "Index" variable. The wrong-pick
            // branches below handle only the indices 0, 1 and 2.
            int ans = (int)test_correctSpeaker.Vars["Index"];
            int whichSelected = ans;

            if (!_mousePressed && !_mouseWalkDone)
            {
                // Page mode always drags the correct speaker.
                if (_automation.TestMode == TestModes.Page)
                {
                    whichSelected = ans;
                }


                // GUISequence mode counts every pick, so the cycle is miss, miss, hit across
                // successive questions and retries.
                if (_automation.TestMode == TestModes.GUISequence)
                {
                    wrongSelectionCount++;
                    if (wrongSelectionCount == 1 || wrongSelectionCount == 2)
                    {
                        // A wrong pick uses the first other speaker that is not grayed. For
                        // example, with ans 0 and speaker 1 grayed, speaker 2 is chosen; the
                        // fallback choice is not checked for gray.
                        if (whichSelected == 0)
                        {
                            if (test_speakers[1].IsGrayed == false)
                                whichSelected = 1;
                            else
                                whichSelected = 2;
                        }
                        else if (whichSelected == 1)
                        {
                            if (test_speakers[0].IsGrayed == false)
                                whichSelected = 0;
                            else
                                whichSelected = 2;
                        }
                        else if (whichSelected == 2)
                        {
                            if (test_speakers[1].IsGrayed == false)
                                whichSelected = 1;
                            else
                                whichSelected = 0;
                        }
                    }
                    else
                    {
                        whichSelected = ans;
                        wrongSelectionCount = 0;
                    }
                }

                if (_automation.TestMode == TestModes.Sequence)
                {
                    // In Sequence mode the script's answer for this question decides the pick. A
                    // true answer drags the correct speaker without touching wrongSelectionCount.
                    if (_automation.GetAnswer(questionNum.ToString()))
                    {
                        whichSelected = ans;
                    }
                    else
                    {

                        wrongSelectionCount++;
                        // This is the same miss, miss, hit cycle as GUISequence, but it runs only
                        // for questions the script marks as wrong.
                        if (wrongSelectionCount == 1 || wrongSelectionCount == 2)
                        {
                            if (whichSelected == 0)
                            {
                                if (test_speakers[1].IsGrayed == false)
                                    whichSelected = 1;
                                else
                                    whichSelected = 2;
                            }
                            else if (whichSelected == 1)
                            {
                                if (test_speakers[0].IsGrayed == false)
                                    whichSelected = 0;
                                else
                                    whichSelected = 2;
                            }
                            else if (whichSelected == 2)
                            {
                                if (test_speakers[1].IsGrayed == false)
                                    whichSelected = 1;
                                else
                                    whichSelected = 0;
                            }
                        }
                        else
                        {
                            whichSelected = ans;
                            wrongSelectionCount = 0;
                        }

                        //this causes problems when needing to replay the exercise. adding in a replay state to handle it
                        if (!_automation.Flow.ContainsKey(string.Format("{0}.{1}", 4, 0)))
                        {
                            _automation.Flow.Add(string.Format("{0}.{1}", 4, 0), false);
                        }
                        //since we have to replay this interaction, we need to replay the interaction of resetting stuff
                        if (!_automation.Flow.ContainsKey(string.Format("{0}.{1}", 5, 0)))
                        {
                            _automation.Flow.Add(string.Format("{0}.{1}", 5, 0), false);
                        }
                    }
                }

                // The walk starts from the centre of the chosen speaker, which is the same point
                // the press is made on.
                walkingPoint = new Point(test_speakers[whichSelected].X + (test_speakers[whichSelected].Width / 2d),
                        test_speakers[whichSelected].Y + (test_speakers[whichSelected].Height / 2d));

                _automation.Controller.ClickOnSprite(test_speakers[whichSelected], true);

                _mousePressed = true;
                _mouseWalkDone = false;
            }
            else if (_mousePressed && !_mouseWalkDone)
            {
                // While WalkToPoint returns false the button stays held and walkingPoint keeps
                // moving. Once it returns true, the flags are cleared and the button is released,
                // so the next call starts a new drag.
                if (_automation.Controller.WalkToPoint(ref walkingPoint, dropSpot))
                {
                    _mouseWalkDone = false;
                    _mousePressed = false;
                    _automation.Controller.ReleaseMouseButton(0);
                }
            }
        }

        /// <summary>
        /// Registers the expected flow keys, each in the form "state.interaction" and set to false,
        /// for the current test mode. Only the block matching TestMode runs, so any other mode
        /// registers no keys.
        /// </summary>
        private void setFlow()
        {
            if (_automation.TestMode == TestModes.Page)
            {
                // Page mode leaves out 4.0 and 5.0 because it always answers correctly and never
                // enters the wrong-answer states.
                _automation.Flow.Add(string.Format("{0}.{1}", 1, 0), false); // First State
                _automation.Flow.Add(string.Format("{0}.{1}", 2, 0), false); // Second State
                _automation.Flow.Add(string.Format("{0}.{1}", 3, 0), false); // Getting Dataset
                _automation.Flow.Add(string.Format("{0}.{1}", 6, 0), false); // Reward Sound
                _automation.Flow.Add(string.Format("{0}.{1}", 7, 0), false); // Playing Reward Sound Over
                _automation.Flow.Add(string.Format("{0}.{1}", 8, 0), false);
            }

            if (_automation.TestMode == TestModes.GUISequence)
            {
                _automation.Flow.Add(string.Format("{0}.{1}", 1, 0), false); // First State
                _automation.Flow.Add(string.Format("{0}.{1}", 2, 0), false); // Second State
                _automation.Flow.Add(string.Format("{0}.{1}", 3, 0), false); // Getting Dataset
                // GUISequence always makes wrong picks, so it registers the wrong-answer states
                // 4.0 and 5.0 from the start.
                _automation.Flow.Add(string.Format("{0}.{1}", 4, 0), false);
                _automation.Flow.Add(string.Format("{0}.{1}", 5, 0), false); // since we replay the 4th interaction, we need to replay the 5th interaction
                _automation.Flow.Add(string.Format("{0}.{1}", 6, 0), false);
                _automation.Flow.Add(string.Format("{0}.{1}", 7, 0), false);
                _automation.Flow.Add(string.Format("{0}.{1}", 8, 0), false);
            }

            if (_automation.TestMode == TestModes.Sequence)
            {
                // Sequence mode starts with the same keys as Page mode; ClickAndDragSpeakers adds
                // 4.0 and 5.0 when the script calls for a wrong answer.
                _automation.Flow.Add(string.Format("{0}.{1}", 1, 0), false); // First State
                _automation.Flow.Add(string.Format("{0}.{1}", 2, 0), false); // Second State
                _automation.Flow.Add(string.Format("{0}.{1}", 3, 0), false); // Getting Dataset
                _automation.Flow.Add(string.Format("{0}.{1}", 6, 0), false); // Reward Sound
                _automation.Flow.Add(string.Format("{0}.{1}", 7, 0), false); // Playing Reward Sound Over
                _automation.Flow.Add(string.Format("{0}.{1}", 8, 0), false);
            }
        }

        #endregion Private Methods
    }
}
