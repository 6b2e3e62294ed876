/*
 * Drives a scripted test run of the PreparacionParaLeerPractica activity. Each state handler first
 * runs the base activity's own handler for that state. It then acts on the interaction number
 * captured before that call: tapping mazels, dragging one onto the target, and checking which
 * state the activity answered with. At construction, setFlow registers the states the run must
 * visit as "state.0" keys in the automation's Flow, and some states add further keys that depend
 * on the mode or on random outcomes. The chosen answer lives in _resultIndex, set once per attempt
 * by SetResult and carried from the drags in states 3, 6 and 7 to the checks in states 4, 6 and 7;
 * state 13 verifies the flow and posts the verdict held in _passed.
 */
using System;
using System.Collections.Generic;

using Lanvania.Automation;
using Lanvania.Automation.Interface;
using QuaviTix;
using ValneRex.Sprites;


using AutomationActivityTestAttribute = ValneRex.Attributes.AutomationActivityTestAttribute;
using State = ValneRex.Attributes.StateAttribute;
using AutomationModeAttribute = ValneRex.Attributes.AutomationModeAttribute;
using TestModes = ValneRex.Attributes.TestModes;

using ILogger = ValneRex.Framework.ILogger;
using IDateTime = ValneRex.Primitives.IDateTime;
using IProgressDotsFactory = ValneRex.Factory.IProgressDotsFactory;


namespace SelvoVel.Test_PreparacionParaLeerPractica
{
    [AutomationActivityTestAttribute]
    [AutomationModeAttribute(TestModes.NoLeadTime, 2)]
    [AutomationModeAttribute(TestModes.Stress, 1)]
    [AutomationModeAttribute(TestModes.Correct, Language.Spanish)]
    [AutomationModeAttribute(TestModes.Mixed, Language.Spanish)]
    public class Test_PreparacionParaLeerPractica : PreparacionParaLeerPractica.PreparacionParaLeerPractica
    {
        /// <summary>
        /// Automation driver shared by all states: it supplies the controller for clicks and drags,
        /// the test mode, the Flow of expected states and the final-result reporting.
        /// </summary>
        readonly IAutomation _automation;
        readonly ILogger _logger;
        readonly IAutomationDetector _automationDetector;
        /// <summary>
        /// Time stamp reset after each tap advance or finished drag; state 3 waits until 850 ms
        /// have passed since it before acting.
        /// </summary>
        DateTime _startTime;
        readonly IDateTime _dateTime;

        /// <summary>
        /// Start and end of the current drag, both sprite centres; fromPoint is handed to
        /// WalkToPoint by reference, so a walk spread over many calls resumes from it.
        /// </summary>
        Point fromPoint;
        Point toPoint;

        /// <summary>
        /// Guard so SetResult is consulted at most once per drag attempt; WalkMazel clears it when
        /// a drag finishes, and state 6 clears it on entry.
        /// </summary>
        int _timesThrough_setResult;
        /// <summary>
        /// Index of the mazel to drag, 0 right and 1 or 2 wrong; it starts at 0 and SetResult
        /// derives each new value from the previous one.
        /// </summary>
        int _resultIndex;
        /// <summary>
        /// Counts finished drags for the current word; Passthrough_Test reads it and state 4 zeroes
        /// it.
        /// </summary>
        int _numberOfTries;


        /// <summary>
        /// Read before the base handler runs, so each state's switch acts on the step the activity
        /// was at when the call began.
        /// </summary>
        private int _currentInteraction = -1;

        /// <summary>
        /// Overall verdict; it starts true, the checks only ever set it to false, and state 13
        /// folds in the end-of-flow check before posting it.
        /// </summary>
        private bool _passed = true;
        /// <summary>
        /// Set once the ending steps of state 13 are done; after that state 13 only hands control
        /// back.
        /// </summary>
        private bool _posted = false;
        /// <summary>
        /// Copy of the automation script, left null when no script exists or when the test type
        /// carries the Error flag.
        /// </summary>
        private Dictionary<string, object> listScriptString = null;
        /// <summary>
        /// Drag phases for WalkMazel: pressed means the button went down on the mazel, walk done
        /// means the pointer reached the target and was released.
        /// </summary>
        private bool _mousePressed = false;
        private bool _mouseWalkDone = false;
        /// <summary>
        /// Next mazel to tap before dragging, from 0 to 2; a value of 3 means all three were
        /// tapped, and state 4 resets it for the next word.
        /// </summary>
        private int _clickMazelsIndex = 0;

        /// <summary>
        /// Set and cleared by the mazel audio Started and Stopped events, so TapMazel holds off
        /// while a mazel is speaking.
        /// </summary>
        private bool _audioPlaying = false;

        /// <summary>
        /// Guard for SetResult, cleared by ResetAnswerSet.
        /// </summary>
        bool answerSet = false;
        /// <summary>
        /// Source of the coin flip used by SetResult in Error mode.
        /// </summary>
        readonly System.Random _randomInt = new System.Random();

        /// <summary>
        /// The three mazels of a word by their 0-based index: the right word, then the two wrong.
        /// </summary>
        private enum ChoiceNumbers
        {
            Correct = 0,
            Incorrect1 = 1,
            Incorrect2 = 2
        }

        /// <summary>
        /// _automation and _logger are assigned before setFlow runs, since setFlow logs and fills
        /// the Flow; setFlow also reads DataSet and RequiresTutorial from the base activity.
        /// </summary>
        public Test_PreparacionParaLeerPractica(ActivityDependencies dependencies, IProgressDotsFactory progressDotsFactory, IAutomation auto, IAutomationDetector automationDetector, IDateTime dateTime)
            : base(dependencies, progressDotsFactory)
        {
            _automation = auto;
            _logger = dependencies.Logger;
            _dateTime = dateTime;

            _automation.SetupAutomation(this);
            _automationDetector = automationDetector;

            setFlow();
        }

        /// <summary>
        /// Introduction state: interaction 0 reports arrival and loads the script. As in every full
        /// handler here, a true CheckToEndActivity skips all of this and calls LetsGo instead.
        /// </summary>
        [State(1)]
        public void State1()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    // Errors from the base handler are logged as activity errors and swallowed, so
                    // the automation switch below still runs; its own errors go to the outer
                    // catch.
                    try { State1_Introduction(); }
                    catch (Exception ex) { _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }
                    switch (_currentInteraction)
                    {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        // Read in the script
                        if ((_automation.Script != null)
                            && ((_automation.TestType & TestTypes.Error) != TestTypes.Error))
                        {
                            _logger.Info("@@@@ DEBUG @@@@ - Automation.Atuomation.Script NOT NULL", false);
                            listScriptString = _automation.Script;
                        }
                        else
                        {
                            _logger.Info("@@@@ DEBUG @@@@ - Automation.Atuomation.Script IS NULL", false);
                        }

                    #region Logger to debug Script for Spanish version
                        // The entry count is logged only when the script holds more than one
                        // entry; a null script is logged on its own.
                        if (listScriptString != null)
                        {
                            if (listScriptString.Count > 1)
                            {
                                _logger.Info("@@@@ DEBUG @@@@ - listScriptString.Count = (" + listScriptString.Count + ")", false);
                            }
                        }
                        else { _logger.Info("**** DEBUG **** listScriptString = null", false); }
                    #endregion Logger to debug Script for Spanish version

                        break;
                    default:
                        break;
                    }
                }
                catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
            }

        }

        /// <summary>
        /// The blending state needs no input; EmptyAutomationState is handed the base handler with
        /// the current state and interaction.
        /// </summary>
        [State(2)]
        public void State2()
        {
            _automation.EmptyAutomationState(State2_SpanishBlending, StateManager.State, StateManager.Interaction);
        }

        /// <summary>
        /// Choosing state, where each word's first answer is given: interaction 0 prepares the
        /// attempt, and interaction 1 taps the three mazels and then drags the chosen one.
        /// </summary>
        [State(3)]
        public void State3()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try { State3_ChooseTheMazel(); }
                    catch (Exception ex) { _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }

                    switch (_currentInteraction)
                    {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);

                        // A new word starts: SetResult may choose again, both drag phases are
                        // cleared and the wait timer starts.
                        ResetAnswerSet();
                        SetupForNextWalk(ref _mousePressed, ref _mouseWalkDone);
                        _startTime = _dateTime.Now;
                        break;
                    case 1:
                        if ((_dateTime.Now - _startTime).TotalMilliseconds > 850)// Wait a bit first
                        {
                            // Each call presses the current mazel when no click is in progress,
                            // and once one is, releases it and advances _clickMazelsIndex; the
                            // timer restart on advance gives each mazel its own 850 ms wait.
                            if (_clickMazelsIndex < 3)
                            {
                                TapMazel(Test_MazelChoices[_clickMazelsIndex], ref _clickMazelsIndex);
                            }
                            else
                            {
                                // Interaction 1 is handled on many passes while the drag runs, so
                                // the answer is picked only on the first one.
                                if (_timesThrough_setResult < 1)
                                {
                                    _timesThrough_setResult++; // This should only be set once per attempt
                                    _resultIndex = SetResult(_resultIndex);
                                }
                                // Real mode replaces the choice with the automation's own answer
                                // for the target word: true gives the right mazel, otherwise the
                                // first wrong one.
                                if (_automation.TestMode == TestModes.Real)
                                {
                                    if (_automation.GetAnswer(Test_CurrentWordData.TargetWord))
                                    {
                                        _resultIndex = 0;
                                    }
                                    else
                                    {
                                        _resultIndex = 1;
                                    }
                                }
                                // Called on every pass; WalkMazel itself moves from press to walk
                                // to release across passes.
                                WalkMazel(Test_MazelChoices[_resultIndex], Test_Target, ref _resultIndex, ref _numberOfTries, ref _mousePressed, ref _mouseWalkDone);
                            }
                        }

                        break;
                    default:
                        break;
                    }
                }
                catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
            }
        }

        /// <summary>
        /// Full tutorial state; at interaction 6 the three mazels are tapped in turn, with no timed
        /// wait between them as state 3 has.
        /// </summary>
        [State(30)]
        public void State30()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try { State30_SpanishFullTutorialState(); }
                    catch (Exception ex) { _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }
                    switch (_currentInteraction)
                    {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 6:
                        if (_clickMazelsIndex < 3)
                        {
                            TapMazel(Test_MazelChoices[_clickMazelsIndex], ref _clickMazelsIndex);
                        }
                        break;
                    default:
                        break;
                    }
                }
                catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
            }
        }

        /// <summary>
        /// The partial tutorial needs no input and is handed over as is.
        /// </summary>
        [State(31)]
        public void State31()
        {
            _automation.EmptyAutomationState(State31_SpanishPartialTutorialState, StateManager.State, StateManager.Interaction);
        }

        /// <summary>
        /// Correct-answer state: interaction 1 checks that the drag was meant to be right and, in
        /// Stress or Mixed mode, that it came on the third try.
        /// </summary>
        [State(4)]
        public void State4()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try { State4_Correct(); }
                    catch (Exception ex) { _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }
                    switch (_currentInteraction)
                    {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 1:
                        _logger.Info("@@@@ DEBUG @@@@ - (" + StateManager.State + "," + _resultIndex + "," + _passed + ").", false);
                        //NOTE!!!This result index is a 0 based index of the three items, R, W, WW
                        Result_Test(StateManager.State, _resultIndex, ref _passed);
                        Passthrough_Test(StateManager.State, _automation.TestMode, ref _passed, _numberOfTries);
                        // Both counters start over for the next word.
                        _numberOfTries = 0;
                        _clickMazelsIndex = 0;
                        break;
                    default:
                        break;
                    }
                }
                catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
            }
        }

        [State(5)]
        public void State5_WrapUpQuestion()
        {
            // The base wrap-up handler is named through base because this method has the same
            // name.
            _automation.EmptyAutomationState(base.State5_WrapUpQuestion, StateManager.State, StateManager.Interaction);
        }

        /// <summary>
        /// First incorrect state: interaction 0 checks the failed attempt and readies a second one,
        /// and interaction 4 makes that second drag.
        /// </summary>
        [State(6)]
        public void State6()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try { State6_Spanish1stIncorrect(); }
                    catch (Exception ex) { _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }
                    switch (_currentInteraction)
                    {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        _logger.Info("@@@@ DEBUG @@@@ - (" + StateManager.State + "," + _resultIndex + "," + _passed + ").", false);
                        //NOTE!!!This result index is a 0 based index of the three items, R, W, WW
                        ResetAnswerSet();
                        Result_Test(StateManager.State, _resultIndex, ref _passed);
                        Passthrough_Test(StateManager.State, _automation.TestMode, ref _passed, _numberOfTries);
                        // Both guards are cleared before interaction 4, so its first pass picks a
                        // new answer and begins with a fresh press.
                        _timesThrough_setResult = 0;
                        SetupForNextWalk(ref _mousePressed, ref _mouseWalkDone);
                        break;
                    case 4:
                        if (_timesThrough_setResult < 1)
                        {
                            _timesThrough_setResult++; // This should only be set once per attempt
                            _resultIndex = SetResult(_resultIndex);
                        }
                        // Real mode overrides with the automation's answer; a wrong answer here
                        // drags mazel 2, while state 3 uses 1.
                        if (_automation.TestMode == TestModes.Real)
                        {
                            if (_automation.GetAnswer(Test_CurrentWordData.TargetWord))
                            {
                                _resultIndex = 0;
                            }
                            else
                            {
                                _resultIndex = 2;
                            }
                        }
                        WalkMazel(Test_MazelChoices[_resultIndex], Test_Target, ref _resultIndex, ref _numberOfTries, ref _mousePressed, ref _mouseWalkDone);
                        break;

                    default:
                        break;
                    }
                }
                catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
            }
        }

        /// <summary>
        /// Second incorrect state: interaction 3 checks the previous attempt and readies the last
        /// drag, and interaction 4 makes it.
        /// </summary>
        [State(7)]
        public void State7()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try { State7_SpanishSecondIncorrect(); }
                    catch (Exception ex) { _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }
                    switch (_currentInteraction)
                    {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 3:
                        _logger.Info("@@@@ DEBUG @@@@ - (" + StateManager.State + "," + _resultIndex + "," + _passed + ").", false);
                        //NOTE!!!This result index is a 0 based index of the three items, R, W, WW
                        ResetAnswerSet();
                        // Result_Test and Passthrough_Test act only on states 4, 5 and 6, so for
                        // this state they leave _passed as it is.
                        Result_Test(StateManager.State, _resultIndex, ref _passed);
                        Passthrough_Test(StateManager.State, _automation.TestMode, ref _passed, _numberOfTries);
                        SetupForNextWalk(ref _mousePressed, ref _mouseWalkDone);
                        break;
                    case 4:
                        if (_automation.TestMode == TestModes.Real)
                        {
                            if (_automation.GetAnswer(Test_CurrentWordData.TargetWord))
                            {
                                _resultIndex = 0;
                            }
                            else
                            {
                                _resultIndex = 1;
                            }
                        }
                        // Whatever the Real-mode branch chose, the drag here always uses index 0,
                        // so in Stress or Mixed mode the third drag is the right one, as
                        // Passthrough_Test expects when state 4 follows.
                        _resultIndex = 0;
                        WalkMazel(Test_MazelChoices[_resultIndex], Test_Target, ref _resultIndex, ref _numberOfTries, ref _mousePressed, ref _mouseWalkDone);
                        break;
                    default:
                        break;
                    }
                }
                catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
            }
        }

        [State(8)]
        public void State8()
        {
            // The review state needs no input and is handed over as is.
            _automation.EmptyAutomationState(State8_ReviewWords, StateManager.State, StateManager.Interaction);
        }

        [State(9)]
        public void State9()
        {
            // The translation state needs no input and is handed over as is.
            _automation.EmptyAutomationState(State9_Translation, StateManager.State, StateManager.Interaction);
        }

        /// <summary>
        /// Mazel shelf state. At interaction 3, in Error mode with fewer than two wrong answers
        /// overall, state 11 joins the expected Flow, since setFlow registers it only for Correct
        /// and NoLeadTime.
        /// </summary>
        [State(10)]
        public void State10()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try { State10_MazelShelf(); }
                    catch (Exception ex) { _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }
                    switch (_currentInteraction)
                    {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 3:
                        if (Test_overallIncorrectCount < 2)
                        {
                            if (_automation.TestMode == TestModes.Error)
                            {
                                // The ContainsKey check keeps repeated passes from adding the same
                                // key twice.
                                if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 11)))
                                {
                                    _automation.Flow.Add(string.Format("{0}.0", 11), false);
                                }
                            }
                        }
                        break;
                    default:
                        break;
                    }
                }
                catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
            }
        }

        [State(11)]
        public void State11()
        {
            // Animating new mazels needs no input and is handed over as is.
            _automation.EmptyAutomationState(State11_SpanishAnimateNewMazels, StateManager.State, StateManager.Interaction);
        }

        /// <summary>
        /// Level-up state: it is expected, and its arrival verified, only when Test_mazelsEared is
        /// at least 22 and Test_megaMazelsEarned is below 7; otherwise interaction 0 does nothing.
        /// </summary>
        [State(12)]
        public void State12()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try { State12_LevelUp(); }
                    catch (Exception ex) { _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }
                    switch (_currentInteraction)
                    {
                    case 0:
                        if ((Test_mazelsEared >= 22) && (Test_megaMazelsEarned < 7))
                        {
                            if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 12)))
                            {
                                _automation.Flow.Add(string.Format("{0}.0", 12), false);
                            }
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        }
                        break;
                    default:
                        break;
                    }
                }
                catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
            }
        }

        [State(13)]
        public void State13()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try { State13_SpanishLetsGo(); }
                    catch (Exception ex) { _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }
                    switch (_currentInteraction)
                    {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        // Outside GUI mode the two listed graphics are initialized here.
                        if (!_automationDetector.IsGUIMode)
                        {
                            AccountForSpecialAudioFilesThatAreNotUsedYet();
                        }
                        break;
                    case 3:
                        // The ending is spread over successive calls, one step each, with
                        // _automation.State as the step counter: 0 folds the end-of-flow check
                        // into _passed, 1 logs the verdict, 2 posts it, 3 marks it posted. Only a
                        // later call reaches AutomationLetsGo.
                        if (!_posted)
                        {
                            switch (_automation.State)
                            {
                            case 0:
                                _passed = _automation.VerifyFlowAtEnd(_passed);
                                _automation.State += 1;
                                break;
                            case 1:
                                _logger.Info("Final result: " + _passed + " TestMode: " + _automation.TestMode + " Dataset: " + DataSet, false);
                                _automation.State += 1;
                                break;
                            case 2:
                                _automation.PostFinalResult(_passed);
                                _automation.State += 1;
                                break;
                            case 3:
                                _posted = true;
                                break;
                            }
                        }
                        else
                            _automation.AutomationLetsGo(this);
                        break;

                    default:
                        break;
                    }
                }
                catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
            }
        }

        /// <summary>
        /// Hides the base reward-screen handler so the same wrapping applies; at interaction 43
        /// control is handed back to the automation.
        /// </summary>
        [State(-9999)]
        public new void RewardScreenState()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try { base.RewardScreenState(); }
                    catch (Exception ex) { _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }
                    switch (_currentInteraction)
                    {
                    case 43: _automation.AutomationLetsGo(this); break;
                    default: break;
                    }
                }
                catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
            }
        }


        /// <summary>
        /// Picks the mazel index for a drag from the previous index and the mode, but only once
        /// between ResetAnswerSet calls; later calls return index unchanged. Correct and NoLeadTime
        /// give 0. Stress and Mixed step 0 to 1, 1 to 2 and 2 back to 1, so a word starting at 0
        /// drags 1 in state 3 and 2 in state 6, and state 7 then forces 0. Any other mode, Real
        /// among them, keeps index.
        /// </summary>
        int SetResult(int index)
        {
            if (!answerSet)
            {
                answerSet = true;
                switch (_automation.TestMode)
                {
                case TestModes.NoLeadTime:
                case TestModes.Correct:
                    index = (int)ChoiceNumbers.Correct;
                    break;
                case TestModes.Stress:
                case TestModes.Mixed:
                    if (index == (int)ChoiceNumbers.Correct)
                        index = (int)ChoiceNumbers.Incorrect1;
                    else if (index == (int)ChoiceNumbers.Incorrect1)
                        index = (int)ChoiceNumbers.Incorrect2;
                    else if (index == (int)ChoiceNumbers.Incorrect2)
                        index = (int)ChoiceNumbers.Incorrect1;
                    break;
                case TestModes.Error:
                    // RandomHelper(_randomInt, 2) yields 0 or 1, so the right mazel is chosen
                    // about half the time, and otherwise the same step as in Stress.
                    if (RandomHelper(_randomInt, 2) == 0)
                    {
                        index = (int)ChoiceNumbers.Correct;
                    }
                    else
                    {
                        if (index == (int)ChoiceNumbers.Correct)
                        {
                            index = (int)ChoiceNumbers.Incorrect1;
                        }
                        else if (index == (int)ChoiceNumbers.Incorrect1)
                            index = (int)ChoiceNumbers.Incorrect2;
                        else if (index == (int)ChoiceNumbers.Incorrect2)
                            index = (int)ChoiceNumbers.Incorrect1;
                    }
                    break;
                }
            }
            return index;
        }

        /// <summary>
        /// Random.Next takes min as inclusive and max as exclusive, so a max of 2 gives 0 or 1.
        /// </summary>
        int RandomHelper(System.Random range, int max, int min = 0)
        {
            return range.Next(min, max);
        }

        /// <summary>
        /// Fills the Flow with the states the run must reach, as "state.0" keys valued false: eight
        /// in every mode, 11 for Correct and NoLeadTime, 31 for DataSet 1 and 30 for any other
        /// DataSet, and 6 and 7 for Stress, Mixed and Real. In Error mode 6, 7 and 11 are added
        /// later by WalkMazel and state 10, and state 12 adds its own key when its thresholds are
        /// met.
        /// </summary>
        void setFlow()
        {
            _logger.Info(">>>>>>>>>>>>>>>>>>>>>>>> Set Flow <<<<<<<<<<<<<<<<<<<<<<<<<<", false);

            // The only default modes are TestModes.Correct or TestModes.NoLeadTime
            _automation.Flow.Add(string.Format("{0}.0", 1), false);
            _automation.Flow.Add(string.Format("{0}.0", 2), false);
            _automation.Flow.Add(string.Format("{0}.0", 3), false);
            _automation.Flow.Add(string.Format("{0}.0", 4), false);
            _automation.Flow.Add(string.Format("{0}.0", 5), false);
            _automation.Flow.Add(string.Format("{0}.0", 8), false);
            _automation.Flow.Add(string.Format("{0}.0", 10), false);
            _automation.Flow.Add(string.Format("{0}.0", 13), false);

            if ((_automation.TestMode == TestModes.Correct) || (_automation.TestMode == TestModes.NoLeadTime))
                _automation.Flow.Add(string.Format("{0}.0", 11), false);


            // RequiresTutorial is false whenever DataSet is 1, so this branch always adds state
            // 31.
            if (DataSet == 1)
            {
                if (!RequiresTutorial)
                {
                    _logger.Info(string.Format("               ##########   Adding State 31 to Flow Test   #########"), false);
                    _automation.Flow.Add(string.Format("{0}.0", 31), false);//This skips state30
                }
            }
            else
                _automation.Flow.Add(string.Format("{0}.0", 30), false);

            // TestModes.Stress, TestModes.Mixed
            if ((_automation.TestMode == TestModes.Stress) || ((_automation.TestMode == TestModes.Mixed)))
            {
                _automation.Flow.Add(string.Format("{0}.0", 6), false);//Second Incorrect
                _automation.Flow.Add(string.Format("{0}.0", 7), false);//Second Correct
            }

            // TestModes.Real
            if (_automation.TestMode == TestModes.Real)
            {
                _automation.Flow.Add(string.Format("{0}.0", 6), false);//Second Incorrect
                _automation.Flow.Add(string.Format("{0}.0", 7), false);//Second Correct
            }
        }

        /// <summary>
        /// Audio handlers that track whether a mazel is speaking, read by TapMazel.
        /// </summary>
        void a_Stopped(object sender, AudioEventArgs e) { _audioPlaying = false; }
        void a_Started(object sender, AudioEventArgs e) { _audioPlaying = true; }

        /// <summary>
        /// Taps one mazel over calls: when no click is in progress it clicks the mazel's button
        /// sprite, and when one is, it releases the button, advances index for the caller and
        /// restarts _startTime. While the mazel's audio plays it does nothing, so the caller keeps
        /// calling until it stops.
        /// </summary>
        void TapMazel(SelvoVel.MegaMazels.Mazel mazel, ref int index)
        {
            mazel.Audio.Stopped += new AudioEventHandler(a_Stopped);
            mazel.Audio.Started += new AudioEventHandler(a_Started);

            //Wait for the audio to finish before anything else happens
            if (!_audioPlaying)
            {

                // Apparently having the controller pause
                // while a mazel talks causes major problems, but only in
                // here, and thus the if check should be here
                if (!_automation.Controller.IsProcessingClick)
                {
                    var mazelCenter = new Point(mazel.X + (mazel.Width / 2d), mazel.Y + (mazel.Height / 2d));
                    _automation.Controller.ClickOnSprite(mazel.ButtonSprite, true, 0);
                }
                else
                {
                    index++;
                    _startTime = _dateTime.Now;
                    _automation.Controller.ReleaseMouseButton(0, true);
                }
            }


        }

        /// <summary>
        /// Drags a mazel onto the drop zone in phases across calls, kept in mousePressed and
        /// mouseWalkDone: a press on the mazel, then walking toward the drop-zone centre, then
        /// release. Once both flags are true it does nothing until SetupForNextWalk clears them.
        /// </summary>
        void WalkMazel(
            SelvoVel.MegaMazels.Mazel mazel, ISprite dropZone, ref int index,
            ref int numberOfTries, ref bool mousePressed, ref bool mouseWalkDone) // LeftButton
        {
            #region Cleaning Up For Second Incorrect
            // In Error mode states 6 and 7 are not registered by setFlow; dragging wrong mazel 1
            // adds state 6 and wrong mazel 2 adds state 7, each key only once.
            if (index == (int)ChoiceNumbers.Incorrect1 && _automation.TestMode == TestModes.Error)
            {
                if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 6)))
                {
                    _automation.Flow.Add(string.Format("{0}.0", 6), false);
                }
            }
            #endregion
            #region Cleaning Up For Second Correct
            if (index == (int)ChoiceNumbers.Incorrect2 && _automation.TestMode == TestModes.Error)
            {
                if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 7)))
                {
                    _automation.Flow.Add(string.Format("{0}.0", 7), false);
                }
            }
            #endregion
            if (!mousePressed && !mouseWalkDone)
            {
                // A click still held from the taps is released before the new press.
                if (_automation.Controller.IsProcessingClick)
                {
                    _automation.Controller.ReleaseMouseButton(0, false); // LeftButton 
                }

                // Both points are sprite centres; for example a mazel at X 100 with Width 40 gives
                // an x of 100 + 20 = 120.
                fromPoint = new Point(mazel.X + (mazel.Width / 2d), mazel.Y + (mazel.Height / 2d));
                toPoint = new Point(dropZone.X + (dropZone.Width / 2d), dropZone.Y + (dropZone.Height / 2d));

                _automation.Controller.ClickOnSprite(mazel, true, 0);
                mousePressed = true;
            }
            else if (mousePressed && !mouseWalkDone)
            {
                // A true result ends the walk; until then each call goes on from the by-reference
                // fromPoint.
                if (_automation.Controller.WalkToPoint(ref fromPoint, toPoint, 10, true))
                {
                    mouseWalkDone = true;
                    _startTime = _dateTime.Now;
                    _automation.Controller.ReleaseMouseButton(0, true);                   // LeftButton
                    // The finished drag counts as one try, and clearing the guard lets the next
                    // attempt pick a new answer.
                    numberOfTries++;
                    _timesThrough_setResult = 0;
                }
            }
        }

        /// <summary>
        /// Clears both drag phases so the next WalkMazel call begins with a fresh press.
        /// </summary>
        void SetupForNextWalk(ref bool mousePressed, ref bool mouseWalkDone)
        {
            mousePressed = false;
            mouseWalkDone = false;
        }

        void ResetAnswerSet()
        {
            // Lets SetResult choose once more.
            answerSet = false;
        }

        /// <summary>
        /// Checks that the state reached fits the mode. In Correct or NoLeadTime, reaching 5 or 6
        /// fails the run. In Mixed or Stress, reaching 4 fails unless attemptNumber is 3; a right
        /// answer on the second drag gives 2 and fails. Other modes and states leave passed as it
        /// is.
        /// </summary>
        void Passthrough_Test(int currentState, TestModes mode, ref bool passed, int attemptNumber)
        {
            if (mode == TestModes.Correct || _automation.TestMode == TestModes.NoLeadTime)
            {
                if ((currentState == 5) ||
                    (currentState == 6))
                {
                    _logger.Error("Chose an incorrect answer on an \"all correct\" passthrough.");
                    passed = false;
                }
            }
            else if (mode == TestModes.Mixed || _automation.TestMode == TestModes.Stress)
            {
                if (attemptNumber != 3)
                {
                    if (currentState == 4)
                    {
                        _logger.Error("Should only get correct answer on third try, but instead got it on attempt #" + attemptNumber);
                        passed = false;
                    }
                }
            }
        }

        /// <summary>
        /// Checks that the state reached fits the intended index: state 4 needs index 0, and states
        /// 5 or 6 need a nonzero index. A mismatch sets passed to false; any other state is not
        /// checked.
        /// </summary>
        void Result_Test(int currentState, int index, ref bool passed)
        {
            if (currentState == 4)
            {
                if (index != 0)
                {
                    _logger.Error("Intended to click on incorrect answer, but went to correct state");
                    passed = false;
                }
            }
            else if ((currentState == 5) ||
                    (currentState == 6))
            {
                if (index == 0)
                {
                    _logger.Error("Intended to click on correct answer, but went to incorrect state");
                    passed = false;
                }
            }
        }

        /// <summary>
        /// Initializes each of the two listed graphics through InitializeGraphic, one call per
        /// name.
        /// </summary>
        void AccountForSpecialAudioFilesThatAreNotUsedYet()
        {
            var soundFilesPresent = new List<string>
            {
                "translate_button",
                "translate_button_clicked",
            };
            for (var i = 0; i < soundFilesPresent.Count; i++)
            {
                InitializeGraphic(soundFilesPresent[i], null, false, true);
            }
        }

        /// <summary>
        /// The tutorial is required only for DataSet above 1; setFlow reads this for DataSet 1,
        /// where it is always false.
        /// </summary>
        protected override bool RequiresTutorial
        {
            get { return DataSet > 1; }
        }
    }

}
