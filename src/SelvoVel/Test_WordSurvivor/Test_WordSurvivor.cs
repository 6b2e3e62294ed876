/*
 * Automated test for the WordSurvivor activity. Each state method is registered with
 * StateAttribute under a base state number, runs the matching base step, and then, based on
 * StateManager.Interaction and a sub-step counter in _automation.State, drives mouse clicks and
 * drags through _automation.Controller. Flow keys expected for the test mode are registered in the
 * constructor, and more are added as answers are chosen; they are checked by VerifyFlow on each
 * interaction 0 and by VerifyFlowAtEnd before the result is posted. Audio and button handlers
 * subscribed in State4 count played words and compare the feedback sound with the answer
 * ClickAndMove chose. Every failed check clears _passed.
 */
using System;
using System.Linq;
using System.Timers;
using SelvoVel.WordSurvivor;
using Lanvania.Automation;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Primitives;
using ValneRex.Sprites;

namespace SelvoVel.Test_WordSurvivor
{
    /// <summary>
    /// The attributes list Random, ControlFail and ControlTest as modes, while SetFlow, State1 and
    /// ClickAndMove also branch on DataDriven and Normal through _automation.TestMode.
    /// </summary>
    [AutomationActivityTest]
    [AutomationMode(TestModes.Random)]
    [AutomationMode(TestModes.ControlFail)]
    [AutomationMode(TestModes.ControlTest)]
    class Test_WordSurvivor : WordSurvivor.WordSurvivor
    {
        /// <summary>
        /// WordSurvivor's state numbers, by the names this test gives them.
        /// </summary>
        private static class GameStates
        {
            /// <summary>
            /// Each name is bound to the base constant on its right, and the wording of the two
            /// often differs (TestActivityStart is GOOD_JOB_STATE). Go by the constant to see which
            /// base state a handler is attached to.
            /// </summary>
            public const int ActivityComplete = ACTIVITY_COMPLETE_STATE;
            public const int DisplayWordSurvivorActivity = INTRO_PART1_STATE;
            public const int NoCorrectAnswers = LAST_WORD_STATE;
            public const int ShowRewardsOrFinish = NO_REWARD_STATE;
            public const int ShowRewardsState = REWARD_STATE;
            public const int StartWordSurvivor = INITIALIZE_STATE;
            public const int TestActivityStart = GOOD_JOB_STATE;
            public const int WaitUntilAudioFinishs = INTRO_PART2_STATE;
            public const int WaitUntilContinueIsPressed = CORRECT_PART2_STATE;
            public const int WaitUntilCorrectAudioIsFinished = PICK_STATE;
            public const int WaitUntilSelectAudioIsFinished = INCORRECT_STATE;
            public const int WaitUntilYoureCorrectAboutThatAudioIsFinished = CORRECT_STATE;
        }

        private readonly IAutomation _automation;

        /// <summary>
        /// Reads and writes _automation.EndTest directly, so setting it in ClickHotspot changes the
        /// automation object's flag.
        /// </summary>
        private bool _letsGo { get { return _automation.EndTest; } set { _automation.EndTest = value; } }

        private readonly ILogger _logger;

        /// <summary>
        /// Lets ActivityComplete post the result on its first pass through interaction 1 and call
        /// AutomationLetsGo on every later pass.
        /// </summary>
        private bool _posted = false;

        /// <summary>
        /// Time of the last reward-hotspot click. State10 waits until 250 ms have passed since this
        /// time before it takes its next reward step.
        /// </summary>
        private DateTime _started = DateTime.Now;

        /// <summary>
        /// _currentInteraction is the interaction captured at the start of each state tick.
        /// _wordsPlayed counts word audios that stopped after State4 subscribed to them.
        /// _currentQuestion is the DataDriven answer index, and each non-forced ClickAndMove pick
        /// advances it.
        /// </summary>
        private int _currentInteraction = -1, _wordsPlayed, _currentQuestion = 0;

        /// <summary>
        /// _passed starts true and is only cleared by failed checks or replaced by VerifyFlowAtEnd.
        /// _selectedCorrectAnswer holds ClickAndMove's last pick and is read by the Correct and
        /// Incorrect sound handlers.
        /// </summary>
        private bool _passed = true, _selectedCorrectAnswer;

        /// <summary>
        /// Recomputed on every pick in ClickAndMove. State9 and State10 compare it with the state
        /// the game actually entered.
        /// </summary>
        private bool _showRewardsScreen;

        /// <summary>
        /// Correct and incorrect counts cover only non-forced picks, so the forced correct pick in
        /// State5 is not counted. _rewardIndex cycles through RewardHotSpots in State10.
        /// </summary>
        private int _correctCount, _incorrectCount, _rewardIndex;

        //Used for datadriven (for setting the correct flow)
        private int _dataDrivenCorrectCount;

        private readonly IDateTime _datetime;

        /// <summary>
        /// Current pointer position during a drag. WalkToPoint moves it by ref from the chosen
        /// button's centre toward the answer spot.
        /// </summary>
        private Point _startingPoint;


        /// <summary>
        /// The fields are assigned first, then the automation is set up with this activity, and
        /// SetFlow runs last because it reads _automation.TestMode and Flow.
        /// </summary>
        public Test_WordSurvivor(ActivityDependencies dependencies, IAutomation auto, IDateTime datetime)
            : base(dependencies)
        {
            _automation = auto;
            _logger = dependencies.Logger;
            _datetime = datetime;
            _automation.SetupAutomation(this, true);
            SetFlow();
        }

        //Starting the activity
        [StateAttribute((int) GameStates.StartWordSurvivor)]
        public void State1()
        {
            // Every driven state begins with this check. When the automation asks to end, LetsGo
            // runs and neither the base step nor the automation step runs.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            // The outer catch logs automation errors. The inner try around the base call logs a
            // base failure as an activity error and lets the automation step below still run.
            try
            {
                // Captured before the base call, so the switch acts on the interaction this tick
                // started with, even if the base step moves StateManager.Interaction on.
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.State1();
                }
                catch (Exception ex) { _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }
                if (_currentInteraction == 0)
                {
                    _automation.VerifyFlow(StateManager.State, _currentInteraction);

                    // In DataDriven mode the expected answers are read once, from GetAnswer("0")
                    // up to TotalQuestions-1. The count then decides which result flow keys are
                    // expected.
                    if (_automation.TestMode == TestModes.DataDriven)
                    {
                        for (int i = 0; i < TotalQuestions; i++)
                        {
                            if (_automation.GetAnswer(i.ToString())) _dataDrivenCorrectCount++;
                        }

                        // "12.0" is expected only when every answer is correct on data set 1. Keys
                        // are added only when absent, so any entry SetFlow already made is kept.
                        if (_dataDrivenCorrectCount == TotalQuestions && DataSet == 1)
                        {
                            if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 12)))
                                _automation.Flow.Add(string.Format("{0}.0", 12), false); 
                        }

                        // Example: 8 of 10 true gives 0.8, so "10.0" is expected; 7 of 10 gives
                        // 0.7, so "9.0" is expected. With TotalQuestions 0 the division is 0/0,
                        // which is NaN, the comparison is false, and "9.0" is expected.
                        var percentCorrect = (double)_dataDrivenCorrectCount / (double) TotalQuestions;
                        if (percentCorrect >= .8)
                        {
                            if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 10)))
                                _automation.Flow.Add(string.Format("{0}.0", 10), false);
                        }
                        else
                        {
                            if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 9)))
                                _automation.Flow.Add(string.Format("{0}.0", 9), false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
        }

        //clicking on play button on pose screen
        [StateAttribute((int) GameStates.DisplayWordSurvivorActivity)]
        public void State2()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            
            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.State2();
                }
                catch (Exception ex) { _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }

                // Interaction 5 loops over the first three buttons. It presses Buttons[State] once
                // the audio has finished, and on the next tick, with the click in progress, it
                // releases and advances. Indexes 0 to 2 are used, so fewer than three buttons
                // throws into the outer catch.
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 5:
                        switch (_automation.State)
                        {
                            // -1 makes no click in this state.
                            case -1:
                                break;
                            case 0:
                            case 1:
                            case 2:
                                if (base.AudioManager.IsFinished)
                                {
                                    if (!_automation.Controller.IsProcessingClick)
                                    {
                                        _logger.Info(string.Format("Clicking on button: {0}", _automation.State));
                                        var index = _automation.State;
                                        _automation.Controller.ClickOnSprite(Buttons[index], true);
                                    }
                                    else
                                    {
                                        _automation.Controller.ReleaseMouseButton();
                                        _automation.State++;
                                    }
                                }
                                break;
                            // After the third button, any held click is released and State returns
                            // to 0, so the three-button cycle repeats for as long as the game
                            // stays in interaction 5.
                            case 3:
                                if (_automation.Controller.IsProcessingClick)
                                {
                                    _automation.Controller.ReleaseMouseButton();
                                }
                                else
                                {
                                    _automation.State = 0;
                                }
                                break;
                        }
                       break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); ;
            }
        }

        [StateAttribute((int) GameStates.WaitUntilAudioFinishs)]
        public void State3()
        {
            // No automation steps here. EmptyAutomationState is handed the base step together with
            // the current state and interaction.
            _automation.EmptyAutomationState(base.State3, StateManager.State, StateManager.Interaction);
        }

        [StateAttribute((int) GameStates.WaitUntilCorrectAudioIsFinished)]
        public void State4()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.State4();
                }
                catch (Exception ex) { _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    // Subscribes one-shot handlers: each one removes itself on its first call.
                    // a_Stopped counts played words. Correct_Stopped and Incorrect_Stopped check
                    // the feedback sound against the pick. State and _wordsPlayed restart at 0 for
                    // the click loop in interaction 5.
                    case 3:
                       _logger.Info("Setting up events");
                       foreach (IButtonSprite button in Buttons)
                       {
                           button.PressBegan += (b_PressBegan);
                       }
                       foreach (IAudio wordAudio in WordAudioArray)
                       {
                           wordAudio.Started += a_Started;
                           wordAudio.Stopped += a_Stopped;
                       }

                       Incorrect.Stopped += Incorrect_Stopped;
                       Correct.Stopped += Correct_Stopped;
                       _automation.State = 0;
                       _wordsPlayed = 0;
                       break;
                    case 5:
                       switch (_automation.State)
                       {
                            case -1:
                                break;
                            // State is parked at -1 before the click, so no further button is
                            // pressed while its word plays. a_Stopped is the only code that moves
                            // State on from there, by calling PreviousState and then incrementing.
                            case 0:
                            case 1:
                            case 2:
                                if (!_automation.Controller.IsProcessingClick)
                                {
                                    _logger.Info(string.Format("Clicking on button: {0}", _automation.State));
                                    var index = _automation.State;
                                    _automation.State = -1;
                                    _automation.Controller.ClickOnSprite(Buttons[index], true);
                                }
                                else
                                {
                                    _automation.Controller.ReleaseMouseButton();
                                }
                                break;
                            // Once all three clicks are done, every button must have produced a
                            // stopped word audio. Example: with 3 buttons, _wordsPlayed must be 3,
                            // and a count of 2 clears _passed.
                            case 3:
                                if (_automation.Controller.IsProcessingClick)
                                {
                                    _automation.Controller.ReleaseMouseButton();
                                }
                                else
                                {
                                    if (_wordsPlayed != Buttons.Length)
                                    {
                                        _logger.Error(string.Format("Failure: Audio did not play when button was clicked.  Played {0} should of played {1}", _wordsPlayed, Buttons.Length));
                                        _passed = false;
                                    }
                                    else
                                    {
                                        _logger.Info("All audio played");
                                    }
                                    _automation.State++;
                                }
                                break;
                            // Each tick calls ClickAndMove: the first press picks the button, and
                            // later ticks drag it to the answer spot until it is released.
                            case 4:
                                ClickAndMove(false);
                                break;
                       }
                       break;
                    case 4:
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); ;
            }
        }

        [StateAttribute((int) GameStates.WaitUntilSelectAudioIsFinished)]
        public void State5()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.State5();
                }
                catch (Exception ex) { _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }
               switch (_currentInteraction)
                {
                    // Resets the sub-step so that interaction 3 starts with the gray-out check.
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        _automation.State = 0;
                        break;
                    case 3:

                       switch (_automation.State)
                       {
                           // Every button except CorrectButtonIndex must be grayed. Each button
                           // logs once, and the info message shows the button count, not the
                           // index.
                           case 0:
                               for (int i = 0; i < Buttons.Length; i++)
                               {
                                   if (i != CorrectButtonIndex && !Buttons[i].IsGrayed)
                                   {
                                       //automation failure
                                       _passed = false;
                                       _logger.Error("Button not Grayed out when it should be");
                                   }
                                   else
                                   {
                                       _logger.Info("Button grayed out correctly - " + Buttons.Length);
                                   }
                               }

                               _automation.State++;
                               break;
                           // A forced correct drag. It does not change the correct or incorrect
                           // counts, the reward decision or _currentQuestion.
                           case 1:
                               ClickAndMove(true);
                               break;
                       }
                       break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); ;
            }
        }

        [StateAttribute((int) GameStates.WaitUntilYoureCorrectAboutThatAudioIsFinished)]
        public void State6()
        {
            _automation.EmptyAutomationState(base.State6, StateManager.State, StateManager.Interaction);
        }

        [StateAttribute((int) GameStates.WaitUntilContinueIsPressed)]
        public void State7()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.State7();
                }
                catch (Exception ex) { _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 2:
                        // From data set 2 on, a first-try correct answer whose running correct
                        // total ends in 3 or 8 (3, 8, 13, 18 ...) adds "12.0" to the expected
                        // flow.
                        if (DataSet > 1)
                        {
                            if (Test_correctOnFirstTry)
                            {
                                if (NumQuestionsAnsweredCorrectly%10 == 3 || NumQuestionsAnsweredCorrectly%10 == 8)
                                {
                                    if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 12)))
                                        _automation.Flow.Add(string.Format("{0}.0", 12), false);
                                }
                            }
                        }
                        break;
                }

            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); ;
            }
        }

        [StateAttribute((int) GameStates.NoCorrectAnswers)]
        public void State8()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.State8();

                }
                catch (Exception ex) { _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 2:
                        // Outside DataDriven mode (which decided this in State1), "10.0" is
                        // expected when the game's own counters reach 80%, for example 8 correct
                        // out of 10 questions.
                        if (_automation.TestMode != TestModes.DataDriven)
                        {
                            var percentCorrect = (double) NumQuestionsAnsweredCorrectly/(double) TotalQuestions;
                            if (percentCorrect >= .8)
                            {
                                if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 10)))
                                    _automation.Flow.Add(string.Format("{0}.0", 10), false);
                            }
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); ;
            }
        }

        [StateAttribute((int) GameStates.ShowRewardsOrFinish)]
        public void State9()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.State9();
                }
                catch (Exception ex) { _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    // Reaching this state while ClickAndMove's ratio called for rewards is a
                    // failure. The counts are logged to show why.
                    case 1:
                        if (_showRewardsScreen)
                        {
                            _passed = false;
                            _logger.Error(string.Format("We SKIPPED rewards page when we should of seen it.  Correct: {0} - Incorrect: {1}", _correctCount, _incorrectCount));
                        }
                        break;   
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); ;
            }
        }

        [StateAttribute((int) GameStates.ShowRewardsState)]
        public void State10()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.State10();
                }
                catch (Exception ex) { _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        // This is the mirror of State9's check: entering rewards is a failure
                        // unless ClickAndMove's ratio reached 80%.
                        if (!_showRewardsScreen)
                        {
                            _passed = false;
                            _logger.Error(string.Format("We made it into the rewards pages when we should NOT of.  Correct: {0} - Incorrect: {1}", _correctCount, _incorrectCount));
                        }
                        _automation.State = 0;
                        break;
                    case 2:
                        _rewardIndex = 0;
                        break;
                    case 3:
                        // The reward timer is watched only when rewards were expected. Its handler
                        // moves the reward loop to step 100.
                        if (_showRewardsScreen) RewardTimer.ActivityTimerEventHandler += RewardTimer_ActivityTimerEventHandler;
                        break;
                    case 4:
                        // Every sub-step, including the 100–103 finish sequence, waits until 250
                        // ms after the last hotspot click or release.
                        if ((_datetime.Now - _started).TotalMilliseconds < 250)
                        {// do not do work yet
                            break;
                        }
                        switch (_automation.State)
                        {
                            // -1 is set by ClickHotspot after a click. Here the click is released,
                            // the 250 ms wait restarts, and the loop moves to the next hotspot.
                            case -1:
                                _automation.Controller.ReleaseMouseButton();
                                _started = _datetime.Now;
                                _automation.State = 1;
                                break;
                            case 0:
                                if (RewardHotSpots[_rewardIndex].HotSpot.IsClickable)
                                {
                                    ClickHotspot(_rewardIndex);
                                    _started = _datetime.Now;
                                }
                                else
                                {
                                    _logger.Info(string.Format("Hotspot {0} not ciickable.. skipping", _rewardIndex));
                                    _automation.State++;
                                }
                                break;
                            // The index wraps around. Example: with 3 hotspots it goes 0, 1, 2, 0,
                            // so clicking continues until the timer sets step 100.
                            case 1:
                                if (_rewardIndex < RewardHotSpots.Count - 1) _rewardIndex++;
                                else _rewardIndex = 0;
                                _automation.State = 0;
                                break;
                            // Steps 100 to 103 run on successive ticks: release any held button
                            // and verify the flow, log the totals, post the result, and then call
                            // AutomationLetsGo on every later tick.
                            case 100://this is the automation only state.  this state only wait until the reward screen is over
                                if (_automation.Controller.IsMouseButtonPressed(0))
                                {
                                    _automation.Controller.ReleaseMouseButton();
                                }
                                _passed = _automation.VerifyFlowAtEnd(_passed);
                                _automation.State++;
                                break;
                            case 101:
                                _logger.Info(string.Format("Final Result: {0} Dataset: {1} TestMode: {2}", _passed, DataSet, _automation.TestMode.ToString()));
                                _logger.Info(string.Format("Total Question Count = {0}, Total Correct = {1}, Total Incorrect = {2}", TotalQuestions, NumQuestionsAnsweredCorrectly, NumQuestionsAnsweredIncorrectly));
                                _automation.State++;
                                break;
                            case 102:
                                _automation.PostFinalResult(_passed);
                                _automation.State++;
                                break;
                            case 103:
                                _automation.AutomationLetsGo(this);
                                break;
                        }
                        break;
                    case 5:
                        LetsGo();
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); ;
            }
        }


        [StateAttribute((int) GameStates.TestActivityStart)]
        public void State12()
        {
            _automation.EmptyAutomationState(base.State12, StateManager.State, StateManager.Interaction);
        }

        [StateAttribute((int) GameStates.ActivityComplete)]
        public void ActivityComplete()
        {
            // call automation to end
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.ActivityComplete();
                }
                catch (Exception ex) { _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    // Posting happens once, guarded by _posted. Ticks after that only call
                    // AutomationLetsGo.
                    case 1:
                        if (!_posted)
                        {
                            _posted = true;
                            _passed = _automation.VerifyFlowAtEnd(_passed);
                            _logger.Info(string.Format("Final Result: {0} Dataset: {1} TestMode: {2}", _passed, DataSet, _automation.TestMode.ToString()));
                            _logger.Info(string.Format("Total Question Count = {0}, Total Correct = {1}, Total Incorrect = {2}", TotalQuestions, NumQuestionsAnsweredCorrectly, NumQuestionsAnsweredIncorrectly));
                            _automation.PostFinalResult(_passed);
                        }
                        else
                            _automation.AutomationLetsGo(this);
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); ;
            }
        }

        /// <summary>
        /// Bound to state -9999. The only automation step is AutomationLetsGo at interaction 53.
        /// </summary>
        [StateAttribute(-9999)]
        public void RewardScreenState()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.RewardScreenState();
                }
                catch (Exception ex) { _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }
                switch (_currentInteraction)
                {
                    case 53:
                       _automation.AutomationLetsGo(this);
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); ;
            }
        }

        /// <summary>
        /// Called from State10 at step 0 with the current reward index. It leaves State at -1 after
        /// a click, or moves it on when there is nothing to click.
        /// </summary>
        private void ClickHotspot(int index)
        {
            // A missing list, a missing entry, or a hotspot with neither audio nor animation
            // rewards is skipped by advancing the step.
            if (RewardHotSpots == null || RewardHotSpots[index] == null || (RewardHotSpots[index].AudioRewards == null && RewardHotSpots[index].AnimationRewards == null))
            {
                _automation.State++;
                _logger.Info("Audio and IGraphic are null");
                return;
            }

            // After the check above, this is reached only when exactly one of the two reward lists
            // is null. The test then fails and sets EndTest, but it still goes on to click below.
            if (RewardHotSpots == null || RewardHotSpots[index] == null || RewardHotSpots[index].AudioRewards == null || RewardHotSpots[index].AnimationRewards == null)
            {
                _passed = false;
                _letsGo = true;
                _logger.Info("Audio OR IGraphic is null.  Values in both are required.");
                // Adds up AudioRewards.Count over every hotspot that has audio, for the error
                // condition and message below.
                var sum = 0;
                for (var i = 0; i < RewardHotSpots.Count; i++)
                {
                    RewardHotSpot hotSpot = RewardHotSpots[i];
                    if (hotSpot.AudioRewards != null)
                    {
                        sum += hotSpot.AudioRewards.Count;
                    }
                }
                if (RewardHotSpots[index] != null && RewardHotSpots[index].AudioRewards != null && RewardHotSpots.Count == sum)
                {//it is a failure.  at least one audio needs to be set
                    _logger.Error(string.Format("The number of reward audios is not at least the amount of reward hotspots. {1} != {0}", RewardHotSpots.Count, sum));
                }
            }


            //click hotspot and on next state, wait until audio is finished
            RewardHotSpot hotSpotToClick = RewardHotSpots[index];
            if (hotSpotToClick != null)
            {
                _logger.Info(string.Format("Click hotspot at : {0}  AutomationState: {1} MediaName: {2}", hotSpotToClick.HotSpot.Location, _automation.State, hotSpotToClick.HotSpot.MediaName));
                // -1 tells State10 to release the click on its next step. When the hotspot is
                // disabled, the increment brings the step back to 0 instead.
                _automation.State = -1;
                if (hotSpotToClick.HotSpot.IsClickable)
                    _automation.Controller.ClickOnSprite(hotSpotToClick.HotSpot, false);
                else
                {
                    _logger.Info("Hotspot disabled.  Skipping");
                    _automation.State++;
                }
            }
        }

        /// <summary>
        /// Works over several ticks. With no click in progress it picks and presses a button. After
        /// that, each call moves the pointer toward the answer spot and releases the button when
        /// WalkToPoint reports arrival. With forceCorrect the correct button is always used and
        /// nothing is counted.
        /// </summary>
        private void ClickAndMove(bool forceCorrect=false)
        {
            if (!_automation.Controller.IsProcessingClick)
            {
                var buttonIndex = CorrectButtonIndex;
                _selectedCorrectAnswer = true;

                if (!forceCorrect)
                {
                    switch (_automation.TestMode)
                    {
                        case TestModes.ControlFail:
                            _selectedCorrectAnswer = false;
                            break;
                        case TestModes.ControlTest:
                            _selectedCorrectAnswer = true;
                            break;
                        // Wrong whenever DataSet % 23 equals the correct count so far. Only
                        // correct picks raise that count, so once it matches, every later pick is
                        // wrong. Example: DataSet 25 gives 2, so the picks go correct, correct,
                        // then wrong from then on. DataSet 0, 23 or 46 gives all wrong.
                        case TestModes.Random:
                            _selectedCorrectAnswer = (DataSet%23 == _correctCount) ? false : true;
                            break;
                        case TestModes.DataDriven:
                            // Each non-forced pick reads the next answer by question index. A
                            // wrong answer adds "5.0" to the expected flow.
                            if (_automation.GetAnswer(_currentQuestion.ToString()))
                            {
                                //correct answer
                                _selectedCorrectAnswer = true;
                                _currentQuestion++;
                            }
                            else
                            {
                                _selectedCorrectAnswer = false;
                                if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 5)))
                                {
                                    _automation.Flow.Add(string.Format("{0}.0", 5), false);
                                }
                                _currentQuestion++;
                            }
                            break;
                        case TestModes.Normal:
                            break;
                    }
                }

                // A wrong pick takes the neighbouring button: index 0 moves to 1, and any other
                // index moves to the one below it.
                if (!_selectedCorrectAnswer && !forceCorrect)
                {
                    if (CorrectButtonIndex == 0)
                        buttonIndex++;
                    else
                        buttonIndex--;
                }

                if (!forceCorrect)
                {
                    if (_selectedCorrectAnswer)
                        _correctCount++;
                    else
                        _incorrectCount++;
                }

                // Rewards are expected at 80% or more of counted picks. Example: 4 of 5 gives 0.8,
                // which is true; 3 of 4 gives 0.75, which is false. With no counted picks the
                // division is skipped and the result is false.
                var totalclicks = _correctCount+_incorrectCount;
                if (totalclicks > 0 && (((float)_correctCount / (float)totalclicks) >= .8f))
                {
                    _showRewardsScreen = true;
                }
                else
                {
                    _showRewardsScreen = false;
                }

                // The drag starts at the centre of the chosen button. The ClickOnSprite call puts
                // the controller into IsProcessingClick, so later calls take the walking branch.
                _startingPoint = new Point(Buttons[buttonIndex].ScreenX + Buttons[buttonIndex].Width / 2d,
                                          Buttons[buttonIndex].ScreenY + Buttons[buttonIndex].Height / 2d);
                _automation.Controller.ClickOnSprite(Buttons[buttonIndex], true);
            }
            else
            {
                if (_automation.Controller.WalkToPoint(ref _startingPoint,
                                                       new Point(AnswerSpot.ScreenX + AnswerSpot.Width / 2d,
                                                                 AnswerSpot.ScreenY + AnswerSpot.Height / 2d)))
                {
                    _automation.Controller.ReleaseMouseButton();
                }
            }
        }

        /// <summary>
        /// Moves State10's reward loop to the finish sequence at step 100, then unsubscribes so it
        /// fires only once.
        /// </summary>
        private void RewardTimer_ActivityTimerEventHandler(object sender, ActivityTimerEventArgs e)
        {
            _automation.State = 100;
            RewardTimer.ActivityTimerEventHandler -= RewardTimer_ActivityTimerEventHandler;
        }

        /// <summary>
        /// Set the flow for all our test modes.
        /// </summary>
        private void SetFlow()
        {
            // Keys registered here are added without a presence check. Keys added later go through
            // ContainsKey, so they never collide with these.
            _automation.Flow.Add(string.Format("{0}.0", 1), false);//BuildGameState
            _automation.Flow.Add(string.Format("{0}.0", 2), false);//AnimateGroundStateComplete
            _automation.Flow.Add(string.Format("{0}.0", 3), false);//AllWordsPlayedState
            _automation.Flow.Add(string.Format("{0}.0", 4), false);//ResetWaitYouAreCorrectAssurance
            _automation.Flow.Add(string.Format("{0}.0", 13), false);//ResetWaitYouAreNotCorrectAssurance

            if (_automation.TestMode == TestModes.DataDriven)
            {
                _automation.Flow.Add(string.Format("{0}.0", 6), false); //SelectedCorrectAnswerState
                _automation.Flow.Add(string.Format("{0}.0", 7), false); //ContinueState
                _automation.Flow.Add(string.Format("{0}.0", 8), false); //ShowCorrectAnswer
            }

            if (_automation.TestMode == TestModes.ControlTest)//testactivity
            {
                _automation.Flow.Add(string.Format("{0}.0", 6), false); //SelectedCorrectAnswerState
                _automation.Flow.Add(string.Format("{0}.0", 7), false); //ContinueState
                _automation.Flow.Add(string.Format("{0}.0", 8), false); //ShowCorrectAnswer
                _automation.Flow.Add(string.Format("{0}.0", 12), false);//Result == CorrectAnswer, 
            }

            if (_automation.TestMode == TestModes.ControlFail)//testactivity2
            {
                _automation.Flow.Add(string.Format("{0}.0", 5), false); // SelectedIncorrectAnswerState
                _automation.Flow.Add(string.Format("{0}.0", 6), false); //SelectedCorrectAnswerState
                _automation.Flow.Add(string.Format("{0}.0", 7), false); //ContinueState
                _automation.Flow.Add(string.Format("{0}.0", 8), false); //ShowCorrectAnswer
                _automation.Flow.Add(string.Format("{0}.0", 9), false); //NoCorrectAnswers : Result > CorrectAnswer, 80% Sillhoette does not change
            }

            if (_automation.TestMode == TestModes.Random)//randomactivity
            {
                _automation.Flow.Add(string.Format("{0}.0", 6), false); //SelectedCorrectAnswerState
                _automation.Flow.Add(string.Format("{0}.0", 7), false); //ContinueState
                _automation.Flow.Add(string.Format("{0}.0", 8), false); //ShowCorrectAnswer
                // In Random mode the data set decides whether wrong picks, and below 80%, a
                // no-reward ending are expected, matching the DataSet % 23 rule in ClickAndMove.
                if (DataSet <= 6 || DataSet == 13 || (DataSet >= 23 && DataSet <= 35) || DataSet == 38 || DataSet == 39 || DataSet == 46)
                {
                    _automation.Flow.Add(string.Format("{0}.0", 5), false); // SelectedIncorrectAnswerState
                    _automation.Flow.Add(string.Format("{0}.0", 9), false); //NoCorrectAnswers : Result > CorrectAnswer, 80% Sillhoette does not change
                }
                if (DataSet == 7 || DataSet == 8 || DataSet == 10 || DataSet == 11 || DataSet == 15 || DataSet == 17 ||
                    DataSet == 18 || DataSet == 21 || DataSet == 36 || DataSet == 37 || DataSet == 40)
                {
                    _automation.Flow.Add(string.Format("{0}.0", 5), false); // SelectedIncorrectAnswerState
                }
            }
        }

        /// <summary>
        /// Counts one played word and removes itself. Together with the State increment, this is
        /// what moves State4's click loop past a parked -1 onto the next button.
        /// </summary>
        void a_Stopped(object sender, AudioEventArgs e)
        {
            e.Audio.Stopped -= a_Stopped;
            _wordsPlayed++;
            _automation.PreviousState();
           _automation.State++;
            if (_automation.Verbose)
            _logger.Info(string.Format("Automation State: {1}  Audio Played: {0}", e.Audio.AudioName, _automation.State));
        }

        /// <summary>
        /// Only removes itself, and does not count anything.
        /// </summary>
        void a_Started(object sender, AudioEventArgs e)
        {
            e.Audio.Started -= a_Started;
        }

        /// <summary>
        /// Only removes itself from the pressed button. Senders that are not IButtonSprite are
        /// ignored.
        /// </summary>
        void b_PressBegan(object sender, PressEventArgs e)
        {
            var button = sender as IButtonSprite;
            if (button != null)
                button.PressBegan -= b_PressBegan;
        }

        /// <summary>
        /// The correct-feedback sound must follow a correct pick. Because the handler removes
        /// itself, one playback is checked per subscription.
        /// </summary>
        void Correct_Stopped(object sender, AudioEventArgs e)
        {
            e.Audio.Stopped -= Correct_Stopped;
            if (!_selectedCorrectAnswer)
            {
                _logger.Error("Wrong sound played.  The correct sound played for the incorrect answer");
                _passed = false;
            }
            else
            {
                _logger.Info("Correct sound played for the correct answer");
            }

        }

        /// <summary>
        /// The incorrect-feedback sound must follow a wrong pick. Because the handler removes
        /// itself, one playback is checked per subscription.
        /// </summary>
        void Incorrect_Stopped(object sender, AudioEventArgs e)
        {
            e.Audio.Stopped -= Incorrect_Stopped;
            if (_selectedCorrectAnswer)
            {
                _logger.Error("Wrong sound played.  The incorrect sound played for the correct answer");
                _passed = false;
            }
            else
            {
                _logger.Info("Incorrect sound played for the incorrect answer");
            }
            
        }
    }
}
