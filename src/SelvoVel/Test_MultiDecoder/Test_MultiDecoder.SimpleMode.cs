/*
 * Runs the MultiDecoder activity automatically as a test, by taking over its state methods: each
 * handler checks whether the run should end, runs the base state, and then acts on the interaction
 * it started on. During that step it may verify the flow, tap the choices, or drag one choice onto
 * the target. The fields tie the states together. SetResult picks _resultIndex, WalkMazel counts
 * completed drags in _numberOfTries, and SetupForNextWalk and ResetAnswerSet re-arm those steps
 * for the next word. When the correct or incorrect states are reached, Result_Test and
 * Passthrough_Test compare the state against the intended choice and clear _passed on a mismatch.
 * setFlow fills _automation.Flow with "N.0" keys for the states the run is expected to reach, some
 * states add keys at runtime, and the LetsGo state checks the flow and posts _passed at the end.
 */
using System;
using System.Collections.Generic;
using SelvoVel.MegaMazels;
using Lanvania.Automation;
using ValneRex.Attributes;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Primitives;
using QuaviTix;

namespace SelvoVel.Test_MultiDecoder
{
    /// <summary>
    /// Registers the class with the automation framework; each AutomationModeAttribute below names
    /// one TestModes value this test can run under.
    /// </summary>
    [AutomationActivityTestAttribute]
    //the normal Decoder test/tutorial
    [AutomationModeAttribute(TestModes.Base, true)]
    //Decoder with incorrect choices
    [AutomationModeAttribute(TestModes.Simple_Chosen_Mazel_Is_Incorrect, true)]
    public class Test_MultiDecoder : MultiDecoder.MultiDecoder
    {
        /// <summary>
        /// The state numbers of MultiDecoder (its MegaMazels states), by the names this test gives
        /// them; RewardScreen is the framework's reward screen state.
        /// </summary>
        private static class StateTitles
        {
            /// <summary>
            /// Each constant copies a base state number, so it can serve as the State attribute
            /// argument, which C# requires to be a compile-time constant.
            /// </summary>
            public const int Intro = IntroductionState;
            public const int Blending = BlendingState;
            public const int SelectionMazels = ChooseTheMazelState;
            public const int TutorialWordSelectMazel = FullTutorialState;
            public const int PartialTutorialWordSelectMazel = PartialTutorialState;
            public const int TutorialSyllableSelection = HighlightSyllablesState;
            public const int TutorialNubResponse = IncorrectHighlightSyllableState;
            public const int CorrectResponse = CorrectState;
            public const int WrapUpQuestion = WrapUpQuestionState;
            public const int IncorrectResponse1 = FirstIncorrectState;
            public const int IncorrectResponse2 = SecondIncorrectState;
            public const int ReviewWords = ReviewWordsState;
            public const int Translation = TranslationButtonState;
            public const int MazelShelf = MazelShelfState;
            public const int MazelScroll = AnimateNewMazelsState;
            public const int LevelQuestion = LevelUpState;
            public const int LetsGo = LetsGoState;
            public const int RewardScreen = -9999;
        }

        private readonly IAutomation _automation;
        private readonly ILogger _logger;
        /// <summary>
        /// Restarted when state 3 begins and whenever a tap or drag finishes; state 3 waits 850 ms
        /// after it before its next action.
        /// </summary>
        DateTime _startTime;
        private DateTime _started = DateTime.Now;
        /// <summary>
        /// Copied from StateManager.Interaction before the base state method runs, so the switch
        /// acts on the interaction the step began with even if the base call changes it.
        /// </summary>
        int _currentInteraction = -1;
        /// <summary>
        /// Starts true and is only ever set false by the checks, until VerifyFlowAtEnd returns the
        /// final value in the LetsGo state.
        /// </summary>
        bool _passed = true;
        private readonly IDateTime _dateTime;
        bool _posted = false;
        /// <summary>
        /// Filled from _automation.Script in the intro state; afterwards it is only read for
        /// logging.
        /// </summary>
        Dictionary<string, object> listScriptString = null;
        /// <summary>
        /// Drag start and end points; fromPoint is passed by ref to WalkToPoint on every frame, so
        /// whatever that call does to it carries over to the next frame.
        /// </summary>
        Point fromPoint;
        Point toPoint;
        /// <summary>
        /// Limits SetResult to one call per drag; it is reset to 0 when a drag completes and when
        /// state 33 begins.
        /// </summary>
        int _timesThrough_setResult;
        /// <summary>
        /// Index into Test_MazelChoices of the choice to drag; Result_Test treats 0 as the correct
        /// choice.
        /// </summary>
        int _resultIndex;
        /// <summary>
        /// Counts completed drags for the current word; it is reset to 0 in the correct-response
        /// state, after Passthrough_Test has read it.
        /// </summary>
        int _numberOfTries;
        /// <summary>
        /// Reads and writes _automation.EndTest directly, so it holds no value of its own.
        /// </summary>
        bool _letsGo
        {
            get { return _automation.EndTest; }
            set { _automation.EndTest = value; }
        }

        public Test_MultiDecoder(
            ActivityDependencies dependencies,
            IProgressDotsFactory progressDotsFactory,
            IAutomation auto, IDateTime dateTime)
            : base(dependencies, progressDotsFactory)
        {
            _automation = auto;
            _logger = dependencies.Logger;
            _dateTime = dateTime;
            // Replaces the field initializer's value with the injected clock's time.
            _started = _dateTime.Now;
            _automation.SetupAutomation(this, true);
            // setFlow logs through _logger and writes to _automation.Flow, so it must run after
            // both are assigned above.
            setFlow();
        }

        #region States
        [State(StateTitles.Intro)]
        public void State1()
        {
            // Once the automation says the activity should end, no scripted input is sent and the
            // state leaves through LetsGo.
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                // The outer try logs faults in the test's own steps as automation errors. The
                // inner try logs faults in the base state as activity errors, so a failing base
                // step does not skip the scripted part.
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        State1_Introduction();
                    }
                    catch (Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }

                    // Interaction 0 is the first frame of the state, so it is used for one-time
                    // setup and flow checks.
                    switch (_currentInteraction)
                    {
                        case 0:
                            {
                                #region Update Flow
                                _automation.VerifyFlow(StateManager.State, _currentInteraction);
                                #endregion

                                #region Get Script
                                // The script is taken only when TestType lacks the Sequence flag;
                                // with that flag set, listScriptString keeps its earlier value,
                                // which is null on the first word.
                                if (_automation.Script != null && (_automation.TestType & TestTypes.Sequence) != TestTypes.Sequence)
                                {
                                    _logger.Info("@@@@ DEBUG @@@@ - Automation.Atuomation.Script NOT NULL", false);
                                    listScriptString = _automation.Script;
                                }
                                else
                                    _logger.Info("@@@@ DEBUG @@@@ - Automation.Atuomation.Script IS NULL", false);

                                // Nothing below uses the script; it is only logged.
                                if (listScriptString != null)
                                {
                                    if (listScriptString.Count > 1)
                                    {
                                        _logger.Info("@@@@ DEBUG @@@@ - listScriptString.Count = (" + listScriptString.Count + ")", false);
                                    }
                                }
                                else
                                    _logger.Info("**** DEBUG **** listScriptString = null", false);

                                #endregion
                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }

        }

        [State(StateTitles.Blending)]
        public void State2()
        {
            // States that need no scripted input go through EmptyAutomationState, which is handed
            // the base state method to run.
            _automation.EmptyAutomationState(State2_Blending, StateManager.State, StateManager.Interaction);
        }

        [State(StateTitles.SelectionMazels)]
        public void State3()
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
                        State3_ChooseTheMazel();
                    }
                    catch (Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            {
                                #region Update Flow
                                _automation.VerifyFlow(StateManager.State, _currentInteraction);
                                #endregion

                                #region Update Flow
                                // Re-arms the word: answerSet is cleared so SetResult picks a new
                                // index, the drag flags are cleared, and the 850 ms timer starts.
                                ResetAnswerSet();
                                SetupForNextWalk(ref _mousePressed, ref _mouseWalkDone);
                                _startTime = _dateTime.Now;
                                #endregion

                            }
                            break;
                        case 1:
                            {
                                // TapMazel and WalkMazel both restart _startTime, so consecutive
                                // actions here are at least 850 ms apart.
                                if ((_dateTime.Now - _startTime).TotalMilliseconds > 850)
                                {
                                    // Taps choices 0 to 3 in order first, since TapMazel advances
                                    // _clickMazelsIndex after each press; only then does it move
                                    // on to the drag.
                                    if (_clickMazelsIndex < 4)
                                    {
                                        TapMazel(Test_MazelChoices[_clickMazelsIndex], ref _clickMazelsIndex);
                                    }
                                    else
                                    {
                                        // Without this guard SetResult would run on every frame,
                                        // but its own answerSet flag already keeps the index from
                                        // changing more than once per word.
                                        if (_timesThrough_setResult < 1)
                                        {
                                            _timesThrough_setResult++;
                                            SetResult(ref _resultIndex);
                                        }

                                        // In this mode GetAnswer decides per target word and
                                        // overrides SetResult: true drags choice 0 (correct),
                                        // false drags choice 1.
                                        if (_automation.TestMode == TestModes.Simple_Incorrect_Answers)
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

                                        // Called on every frame; WalkMazel moves through press,
                                        // walk and release across successive calls.
                                        WalkMazel(Test_MazelChoices[_resultIndex], Test_Target, ref _resultIndex, ref _numberOfTries, ref _mousePressed, ref _mouseWalkDone);
                                    }
                                }
                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State(StateTitles.TutorialWordSelectMazel)]
        public void State30()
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
                        State30_FullTutorialForChoosingTheMazel();
                    }
                    catch (Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {

                        case 0:
                            {
                                #region Update Flow
                                _automation.VerifyFlow(StateManager.State, _currentInteraction);
                                #endregion
                            }
                            break;
                        // The tutorial taps only choices 0 to 2, and without the 850 ms spacing
                        // used in state 3.
                        case 4:
                            {
                                if (_clickMazelsIndex < 3)
                                {
                                    TapMazel(Test_MazelChoices[_clickMazelsIndex], ref _clickMazelsIndex);
                                }
                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State(StateTitles.PartialTutorialWordSelectMazel)]
        public void State31()
        {
            _automation.EmptyAutomationState(State31_PartialTutorialForChoosingTheMazel, StateManager.State, StateManager.Interaction);
        }

        //You're Saying HighlightSyllables
        [State(StateTitles.TutorialSyllableSelection)]
        public void State32()
        {
            _automation.EmptyAutomationState(State32_HighlightSyllables, StateManager.State, StateManager.Interaction);
        }

        //You're Saying IncorrectHighlightSyllable
        [State(StateTitles.TutorialNubResponse)]
        public void State33()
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
                        State33_IncorrectHighlightSyllable();
                    }
                    catch (Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            {
                                #region Update Flow
                                _automation.VerifyFlow(StateManager.State, _currentInteraction);
                                _logger.Info("@@@@ DEBUG @@@@ - (" + StateManager.State + "," + _resultIndex + "," + _passed + ").", false);
                                ResetAnswerSet();

                                // Reaching this state means the last drag was judged wrong, so
                                // Result_Test fails if index 0 was dragged; in Base mode
                                // Passthrough_Test fails on reaching this state at all.
                                Result_Test(StateManager.State, _resultIndex, ref _passed);
                                Passthrough_Test(StateManager.State, _automation.TestMode, ref _passed, _numberOfTries);

                                // Lets SetResult run again and re-arms the drag so interaction 4
                                // can try another choice.
                                _timesThrough_setResult = 0;
                                SetupForNextWalk(ref _mousePressed, ref _mouseWalkDone);
                                #endregion
                            }
                            break;
                        case 4:
                            {
                                if (_timesThrough_setResult < 1)
                                {
                                    _timesThrough_setResult++;
                                    SetResult(ref _resultIndex);
                                }

                                // Same override as in state 3, except that a false answer drags
                                // choice 2 here instead of 1.
                                if (_automation.TestMode == TestModes.Simple_Incorrect_Answers)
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
                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State(StateTitles.CorrectResponse)]
        public void State4()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    #region before
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        State4_Correct();
                    }
                    catch (Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }
                    #endregion
                    switch (_currentInteraction)
                    {
                        case 0:
                            {
                                #region Update Flow
                                _automation.VerifyFlow(StateManager.State, _currentInteraction);
                                #endregion
                            }
                            break;
                        case 1:
                            {
                                _logger.Info("@@@@ DEBUG @@@@ - (" + StateManager.State + "," + _resultIndex + "," + _passed + ").", false);
                                // Checks the choice that led here, then clears the try count and
                                // tap index so the next word starts again from choice 0 and
                                // attempt 0.
                                Result_Test(StateManager.State, _resultIndex, ref _passed);
                                Passthrough_Test(StateManager.State, _automation.TestMode, ref _passed, _numberOfTries);
                                _numberOfTries = 0;
                                _clickMazelsIndex = 0;
                            }
                            break;
                    }

                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State(StateTitles.WrapUpQuestion)]
        public void State5_WrapUpQuestion()
        {
            // Calls base.State5_WrapUpQuestion explicitly, because this method hides the base
            // method of the same name.
            _automation.EmptyAutomationState(base.State5_WrapUpQuestion, StateManager.State, StateManager.Interaction);
        }

        [State(StateTitles.IncorrectResponse1)]
        public void State6()
        {
            _automation.EmptyAutomationState(State6_1stIncorrect, StateManager.State, StateManager.Interaction);
        }

        [State(StateTitles.IncorrectResponse2)]
        public void State7()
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
                        State7_2ndIncorrect();
                    }
                    catch (Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            {
                                #region Update Flow
                                _automation.VerifyFlow(StateManager.State, _currentInteraction);
                                #endregion
                            }
                            break;
                        case 3:
                            {
                                _logger.Info("@@@@ DEBUG @@@@ - (" + StateManager.State + "," + _resultIndex + "," + _passed + ").", false);
                                ResetAnswerSet();

                                // At interaction 3 the drag that produced the second incorrect
                                // answer is checked, and the drag flags are cleared for the walk
                                // at interaction 4.
                                Result_Test(StateManager.State, _resultIndex, ref _passed);
                                Passthrough_Test(StateManager.State, _automation.TestMode, ref _passed, _numberOfTries);

                                SetupForNextWalk(ref _mousePressed, ref _mouseWalkDone);
                            }
                            break;
                        case 4:
                            {
                                if (_automation.TestMode == TestModes.Simple_Incorrect_Answers)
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

                                _resultIndex = 0;
                                // Drags Test_MazelChoices[0], the index Result_Test treats as
                                // correct, onto the target.
                                WalkMazel(Test_MazelChoices[_resultIndex], Test_Target, ref _resultIndex, ref _numberOfTries, ref _mousePressed, ref _mouseWalkDone);
                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }

        }

        [State(StateTitles.ReviewWords)]
        public void State8()
        {
            _automation.EmptyAutomationState(State8_ReviewWords, StateManager.State, StateManager.Interaction);
        }

        [State(StateTitles.Translation)]
        public void State9()
        {
            _automation.EmptyAutomationState(State9_Translation, StateManager.State, StateManager.Interaction);
        }



        [State(StateTitles.MazelShelf)]
        public void State10()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    #region before
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        State10_MazelShelf();
                    }
                    catch (Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }
                    #endregion

                    switch (_currentInteraction)
                    {
                        case 0:
                            {
                                #region Update Flow
                                _automation.VerifyFlow(StateManager.State, _currentInteraction);
                                #endregion
                            }
                            break;
                        case 4:
                            {
                                // In the mixed mode, fewer than 2 overall incorrect answers means
                                // the run should reach MazelScroll, so that state's key is added
                                // to the expected flow.
                                if (Test_overallIncorrectCount < 2 && _automation.TestMode == TestModes.Simple_Chosen_Mazel_SomedCorrect_SomedIncorrect)
                                {
                                    // The ContainsKey check keeps the key from being added a
                                    // second time when this interaction runs again.
                                    if (!_automation.Flow.ContainsKey(string.Format("{0}.0", (int)StateTitles.MazelScroll)))
                                    {
                                        _automation.Flow.Add(string.Format("{0}.0", (int)StateTitles.MazelScroll), false);
                                    }
                                }
                            }
                            break;
                    }

                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State(StateTitles.MazelScroll)]
        public void State11()
        {
            _automation.EmptyAutomationState(State11_AnimateNewMazels, StateManager.State, StateManager.Interaction);
        }

        [State(StateTitles.LevelQuestion)]
        public void State12()
        {
            _automation.EmptyAutomationState(State12_LevelUp, StateManager.State, StateManager.Interaction);

            // LetsGo is called after every level-up step, whatever the base state did.
            LetsGo();
        }

        [State(StateTitles.LetsGo)]
        public void State13()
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
                        State13_LetsGo();
                    }
                    catch (Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            {
                                #region Update Flow
                                _automation.VerifyFlow(StateManager.State, _currentInteraction);
                                #endregion
                            }
                            break;
                        case 3:
                            {
                                // Each frame with _posted false does one step and advances
                                // _automation.State. Starting from 0, the frames run the flow
                                // check, the log line, PostFinalResult and finally set _posted;
                                // later frames call AutomationLetsGo.
                                if (!_posted)
                                {
                                    switch (_automation.State)
                                    {
                                        case 0:
                                            {
                                                // Folds the flow check into the result, so a state
                                                // missing from the flow can turn _passed false.
                                                _passed = _automation.VerifyFlowAtEnd(_passed);

                                                _automation.State++;
                                            }
                                            break;
                                        case 1:
                                            {
                                                _logger.Info("Final result: " + _passed + " TestMode: " + _automation.TestMode + " Dataset: " + DataSet);

                                                _automation.State++;
                                            }
                                            break;
                                        case 2:
                                            {
                                                _automation.PostFinalResult(_passed);

                                                _automation.State++;
                                            }
                                            break;
                                        case 3:
                                            {
                                                _posted = true;
                                            }
                                            break;
                                    }
                                }
                                else
                                    _automation.AutomationLetsGo(this);
                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State(StateTitles.RewardScreen)]
        public void RewardScreenState()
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
                        base.RewardScreenState();
                    }
                    catch (Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        // Control is handed back only when the reward screen reaches interaction
                        // 53; earlier interactions only run the base state.
                        case 53:
                            {
                                _automation.AutomationLetsGo(this);
                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }
        #endregion

        #region Utilities

        /// <summary>
        /// Sets index at most once per word: answerSet blocks later calls until ResetAnswerSet
        /// clears it. Base always gives 0. Simple_Chosen_Mazel_Is_Incorrect steps 0→1→2→3→1, so
        /// starting from 0, three words give 1, 2, 3. Modes not listed below still set answerSet
        /// and leave index as it is.
        /// </summary>
        private void SetResult(ref int index)
        {
            if (!answerSet)
            {
                answerSet = true;
                switch (_automation.TestMode)
                {
                    case TestModes.Base:
                        {
                            index = 0;
                        }
                        break;
                    case TestModes.Simple_Chosen_Mazel_Is_Incorrect:
                        {
                            // Indexes outside 0 to 3 fall through every branch and stay unchanged.
                            if (index == 0)
                                index = 1;
                            else if (index == 1)
                                index = 2;
                            else if (index == 2)
                                index = 3;
                            else if (index == 3)
                                index = 1;
                        }
                        break;
                    case TestModes.Simple_Chosen_Mazel_SomedCorrect_SomedIncorrect:
                        {
                            // RandomHelper returns 0 or 1 here, so about half the words drag the
                            // correct choice 0 and the rest step the index as in the mode above.
                            if (RandomHelper(_randomInt, 2) == 0)
                            {
                                index = 0;
                            }
                            else
                            {
                                if (index == 0)
                                {
                                    index = 1;
                                }
                                else if (index == 1)
                                    index = 2;
                                else if (index == 2)
                                    index = 3;
                                else if (index == 3)
                                    index = 1;
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Random.Next treats min as inclusive and max as exclusive, so RandomHelper(r, 2) returns
        /// 0 or 1.
        /// </summary>
        private int RandomHelper(Random range, int max, int min=0)
        {
            return range.Next(min, max);
        }

        /// <summary>
        /// Adds one "N.0" key, with value false, for each state the run is expected to reach; Base
        /// mode adds eight keys. The incorrect modes add the response states as well, because their
        /// answers lead through them.
        /// </summary>
        private void setFlow()
        {
            _logger.Info(">>>>>>>>>>>>>>>>>>>>>>>> Set Flow <<<<<<<<<<<<<<<<<<<<<<<<<<");
            //state                   // State Title                     
            //1.0,                    //Introduction (audio)
            //2.0,                    //Blending
            //3.0,                    //Select Mazel
            //4.0,                    //Correct Response
            //5.0,                    //Wrap Up
            //8.0,                    //Review Words
            //13.0,                   //Let's Go
            //31.0                    //Tutorial

            _automation.Flow.Add(string.Format("{0}.0", (int)StateTitles.Intro), false);        //1
            // All keys use the same "{state}.0" format; StateTitles.MazelScroll and the incorrect
            // states are added in this same form later, so they match these keys.
            _automation.Flow.Add(string.Format("{0}.0", (int)StateTitles.Blending), false);                  //2
            _automation.Flow.Add(string.Format("{0}.0", (int)StateTitles.SelectionMazels), false);           //3
            _automation.Flow.Add(string.Format("{0}.0", (int)StateTitles.CorrectResponse), false);     //4
            _automation.Flow.Add(string.Format("{0}.0", (int)StateTitles.WrapUpQuestion), false);            //5
            _automation.Flow.Add(string.Format("{0}.0", (int)StateTitles.ReviewWords), false);            //8
            _automation.Flow.Add(string.Format("{0}.0", (int)StateTitles.LetsGo), false);              //13
            _automation.Flow.Add(string.Format("{0}.0", (int)StateTitles.PartialTutorialWordSelectMazel), false);            //31
            // Only this mode expects the tutorial syllable states 32 and 33 on top of both
            // incorrect responses.
            if (_automation.TestMode == TestModes.Simple_Chosen_Mazel_Is_Incorrect)
            {
                _automation.Flow.Add(string.Format("{0}.0", (int)StateTitles.IncorrectResponse1), false); //6
                _automation.Flow.Add(string.Format("{0}.0", (int)StateTitles.IncorrectResponse2), false); //7
                _automation.Flow.Add(string.Format("{0}.0", (int)StateTitles.TutorialSyllableSelection), false);               //32
                _automation.Flow.Add(string.Format("{0}.0", (int)StateTitles.TutorialNubResponse), false);          //33
            }
            if (_automation.TestMode == TestModes.Simple_Incorrect_Answers)
            {
                _automation.Flow.Add(string.Format("{0}.0", (int)StateTitles.IncorrectResponse1), false); //6
                _automation.Flow.Add(string.Format("{0}.0", (int)StateTitles.IncorrectResponse2), false); //7
            }
        }

        /// <summary>
        /// Clears the flag that TapMazel checks, allowing the next tap once a choice's audio has
        /// stopped.
        /// </summary>
        void a_Stopped(object sender, Interface.Sprites.AudioEventArgs e)
        {
            _audioPlaying = false;
        }

        void a_Started(object sender, Interface.Sprites.AudioEventArgs e)
        {
            _audioPlaying = true;
        }
        #endregion

        #region Automation Helpers
        bool _mousePressed = false;
        bool _mouseWalkDone = false;
        int _clickMazelsIndex = 0;
        bool _audioPlaying = false;
        bool answerSet = false;
        private readonly Random _randomInt = new Random();
        int waitTime = 500;

        /// <summary>
        /// Each tap takes two calls. If no click is in progress, the sprite is clicked. On a later
        /// call that finds the click still in progress, index advances, the 850 ms timer restarts
        /// and the button is released. Nothing happens while choice audio is playing.
        /// </summary>
        private void TapMazel(Mazel mazel, ref int index)
        {
            mazel.Audio.Stopped +=
                new Interface.Sprites.AudioEventHandler(a_Stopped);
            mazel.Audio.Started +=
                new Interface.Sprites.AudioEventHandler(a_Started);
            if (!_audioPlaying)
            {
                if (!_automation.Controller.IsProcessingClick)
                {
                    Point fromPoint = new Point(mazel.X + mazel.Width / 2, mazel.Y + mazel.Height / 2);
                    _automation.Controller.ClickOnSprite(mazel.ButtonSprite, true);
                }
                else
                {
                    index++;
                    _startTime = _dateTime.Now;
                    _automation.Controller.ReleaseMouseButton();
                }
            }
        }

        /// <summary>
        /// Runs as three phases across frames. First it presses on the choice's centre, then it
        /// calls WalkToPoint each frame with step 10 until it returns true, then it releases and
        /// counts the try. After that it does nothing except the flow keys until SetupForNextWalk
        /// clears both flags.
        /// </summary>
        private void WalkMazel(Mazel mazel, Interface.Sprites.ISprite dropZone, ref int index, ref int numberOfTries, ref bool mousePressed, ref bool mouseWalkDone)
        {
            //setting flow for two incorrect answers
            if (index == 1 && _automation.TestMode == TestModes.Simple_Chosen_Mazel_SomedCorrect_SomedIncorrect)
            {
                if (!_automation.Flow.ContainsKey(string.Format("{0}.0", (int)StateTitles.IncorrectResponse1)))
                {
                    _automation.Flow.Add(string.Format("{0}.0", (int)StateTitles.IncorrectResponse1), false);
                }
            }
            if (index == 2 && _automation.TestMode == TestModes.Simple_Chosen_Mazel_SomedCorrect_SomedIncorrect)
            {
                if (!_automation.Flow.ContainsKey(string.Format("{0}.0", (int)StateTitles.IncorrectResponse2)))
                {
                    _automation.Flow.Add(string.Format("{0}.0", (int)StateTitles.IncorrectResponse2), false);
                }
            }
            if (!mousePressed && !mouseWalkDone)
            {
                // Releases any click still held from tapping, before the drag press starts.
                if (_automation.Controller.IsProcessingClick)
                {
                    _automation.Controller.ReleaseMouseButton(0, false);
                }
                // Centres use integer division: a choice at X = 100 with Width = 61 gives a start
                // x of 100 + 30 = 130.
                fromPoint = new Point(mazel.X + mazel.Width / 2, mazel.Y + mazel.Height / 2);
                toPoint = new Point(((Interface.Sprites.ISprite)dropZone).X + dropZone.Width / 2, ((Interface.Sprites.ISprite)dropZone).Y + dropZone.Height / 2);
                _automation.Controller.ClickOnSprite(mazel, true);
                mousePressed = true;
            }
            else if (mousePressed && !mouseWalkDone)
            {
                if (_automation.Controller.WalkToPoint(ref fromPoint, toPoint, 10))
                {
                    mouseWalkDone = true;
                    _startTime = _dateTime.Now;
                    _automation.Controller.ReleaseMouseButton();
                    // The try is counted only when the walk completes, and _timesThrough_setResult
                    // is cleared so SetResult may run for the next drag.
                    numberOfTries++;
                    _timesThrough_setResult = 0;
                }
            }
        }

        /// <summary>
        /// Must be called before each new drag; while mouseWalkDone is true, WalkMazel sends no
        /// input.
        /// </summary>
        private void SetupForNextWalk(ref bool mousePressed, ref bool mouseWalkDone)
        {
            mousePressed = false;
            mouseWalkDone = false;
        }

        private void ResetAnswerSet()
        {
            answerSet = false;
        }

        /// <summary>
        /// Mode-level checks made when an answer state is reached. In Base mode, reaching
        /// IncorrectResponse2 or TutorialNubResponse fails the run. In
        /// Simple_Chosen_Mazel_Is_Incorrect, reaching CorrectResponse after any number of completed
        /// drags except 3 fails: reaching it with _numberOfTries = 2 clears passed.
        /// </summary>
        private void Passthrough_Test(int currentState, TestModes mode, ref bool passed, int attemptNumber)
        {
            if (mode == TestModes.Base)
            {
                if (currentState == (int)StateTitles.IncorrectResponse2 || currentState == (int)StateTitles.TutorialNubResponse)
                {
                    _logger.Error("Chose an incorrect answer on an \"all correct\" passthrough.");
                    passed = false;
                }
            }
            else if (mode == TestModes.Simple_Chosen_Mazel_Is_Incorrect)
            {
                if (attemptNumber != 3 && currentState == (int)StateTitles.CorrectResponse)
                {
                    _logger.Error("Should only get correct answer on third try, but instead got it on attempt #" + attemptNumber);
                    passed = false;
                }
            }
        }

        /// <summary>
        /// Checks the reached state against the intended choice. At CorrectResponse any index other
        /// than 0 fails. At IncorrectResponse2 or TutorialNubResponse index 0 fails. Any other
        /// state passes unchecked.
        /// </summary>
        private void Result_Test(int currentState, int index, ref bool passed)
        {
            if (currentState == (int)StateTitles.CorrectResponse)//correct
            {
                if (index != 0)
                {
                    _logger.Error("Intended to click on incorrect answer, but went to correct state");
                    passed = false;
                }
            }
            else if (currentState == (int)StateTitles.IncorrectResponse2 || currentState == (int)StateTitles.TutorialNubResponse)
            {
                if (index == 0)
                {
                    _logger.Error("Intended to click on correct answer, but went to incorrect state");
                    passed = false;
                }
            }
        }

        #endregion
    }
}
