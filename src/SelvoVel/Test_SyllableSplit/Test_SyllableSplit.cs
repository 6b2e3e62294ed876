/*
 * Drives the syllable-split activity automatically by subclassing it and overriding each numbered
 * state handler. Each handler first runs the activity's own step for that state. Then, keyed on
 * the interaction number current on entry, it records a flow checkpoint, drags the word's
 * separator, picks a cloud or a yes/no button, or clicks through to the end. Shared fields carry
 * the plan between calls: _attempt counts wrong tries and picks the next wrong split or
 * distractor, _intended records whether the last action was meant to be right, and _spriteToClick
 * keeps a chosen sprite for a later interaction. Presses and drags are spread over repeated calls,
 * paced by _startTime, and the verdict in _passed is posted once at the end.
 */
using System;
using Lanvania.Automation;
using ValneRex.Framework;
using ValneRex.Sprites;
using ValneRex.Attributes;
using ValneRex.Factory;
using Lanvania.Automation.Interface;
using QuaviTix;
using ValneRex.Primitives;

namespace SelvoVel.Test_SyllableSplit
{
    /// <summary>
    /// The mode attributes enable the Correct, Incorrect, Functionality and FunctionalityRandom
    /// runs. The Random branches further down act only when the automation reports that mode.
    /// </summary>
    [AutomationActivityTest]
    [AutomationMode(TestModes.Correct, true)]
    [AutomationMode(TestModes.Incorrect, true)]
    [AutomationMode(TestModes.Functionality, true)]
    [AutomationMode(TestModes.FunctionalityRandom, true)]
    public class Test_SyllableSplit: SyllableSplit.SyllableSplit
    {
        /// <summary>
        /// The reward screen's interaction this test acts on: the one the reward screen repeats once
        /// its LetsGo button is on and its time-out started (after
        /// RewardScreenInteractions.StartTimeout, 52), where the test clicks on to the next activity.
        /// </summary>
        private static class RewardScreenInteractions
        {
            public const int ClickNextActivityButton = 53;
        }

        /// <summary>
        /// The framework's state numbers this test names: EndActivity is the reward screen state.
        /// </summary>
        private static class StateMachine
        {
            public const int EndActivity = -9999;
        }

        private readonly IAutomationDetector _automationDetector;
        private readonly IAutomation _automation;
        private readonly ILogger _logger;
        /// <summary>
        /// Drag start and target for the separator. MoveSlider walks _start toward _end in place,
        /// so _start moves during a drag and is recomputed before the next press.
        /// </summary>
        private Common.Point _start, _end;
        /// <summary>
        /// Whether the last separator move or cloud choice was meant to be correct. States that
        /// stand for a correct or incorrect outcome compare it through Test_Intended.
        /// </summary>
        private bool _intended = false;
        /// <summary>
        /// Time of the last release or drag step. ClickPic and MoveSlider press only once waitTime
        /// milliseconds have passed since it. MinValue makes the first wait already over.
        /// </summary>
        private DateTime _startTime = DateTime.MinValue;
        private readonly IDateTime _dateTime;

        /// <summary>
        /// _currentInteraction is the interaction read on entry to a handler. _attempt is the count
        /// of wrong tries on the current item (0, 1 or 2). _randomNumber is a 0/1 roll used only in
        /// Random mode, where 0 takes the correct path.
        /// </summary>
        private int _currentInteraction = -1, _attempt = 0, _randomNumber = 0;
        /// <summary>
        /// _passed starts true and turns false only on an intended/actual mismatch or through
        /// VerifyFlowAtEnd. _posted limits the final post to one.
        /// </summary>
        private bool _passed = true, _posted = false, _audioPlaying = false;

        /// <summary>
        /// Fraction of a letter's width added to its left edge to aim the separator, which places
        /// it just inside that letter's right side.
        /// </summary>
        private const double EIGHTY_PERCENT = 0.8;
        private const int TWO = 2;

        /// <summary>
        /// Sprite chosen on one interaction and clicked on a later one, so the choice survives
        /// between calls. It is null when no cloud matched.
        /// </summary>
        private IButtonSprite _spriteToClick = null;
        /// <summary>
        /// Milliseconds that must pass after the last release before the next press.
        /// </summary>
        private int waitTime = 1000;

        public Test_SyllableSplit(ActivityDependencies dependencies, IAutomation auto, IDateTime dateTime,
            IRandomFactory randomFactory, IProgressDotsFactory progressDotsFactory, IWordSplitterFactory wordSplitterFactory, IAutomationDetector automationDetector)
            : base(dependencies, progressDotsFactory, wordSplitterFactory)
        {
            _dateTime = dateTime;
            _automation = auto;
            _logger = dependencies.Logger;
            _automationDetector = automationDetector;

            _automation.SetupAutomation(this, true);

            // Must follow the assignment of _automation, since setFlow reads its TestMode and
            // fills its Flow table.
            setFlow();
            setupScripting();
        }

        [State(1)]
        public void State1()
        {
            // The intro needs no action from the test, so EmptyAutomationState runs Intro for the
            // current state and interaction.
            _automation.EmptyAutomationState(Intro, StateManager.State, StateManager.Interaction);
        }

        [State(2)]
        public void State2()
        {
            // Every handler opens the same way: once the automation asks to end, it calls LetsGo
            // instead of running the step.
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    // Read before the base step runs, so the switch acts on the interaction
                    // current on entry even if the step moves StateManager on.
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        QuestionSetup();
                    }
                    catch (Exception e)
                    {
                        // Activity errors are logged here and do not stop the test's action below.
                        // The outer catch logs the test's own failures as automation errors.
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        // First interaction of a new item: report the checkpoint and reset the
                        // wrong-try count to 0.
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            _attempt = 0;
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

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
                    try
                    {
                        SplitWord();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        // _attempt 0 makes Incorrect runs drag to one letter past the correct
                        // split. MoveSlider does one step per call, so repeated calls on this
                        // interaction press, walk and release.
                        case 4:
                            _attempt = 0;
                            MoveSlider(_attempt);
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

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
                    try
                    {
                        LightningBolt();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // The test treats this state as the correct split outcome, so the
                            // intention recorded by MoveSlider must have been correct. The count
                            // resets for the next part.
                            Test_Intended(_intended, true);
                            _attempt = 0;
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State(5)]
        public void State5()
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
                        SplitFirstIncorrect();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // Treated as the first wrong split, so the recorded intention must
                            // have been incorrect.
                            Test_Intended(_intended, false);

                            break;
                        // Second try: _attempt 1 makes Incorrect runs aim one letter before the
                        // correct split.
                        case 6:
                            _attempt = 1;
                            MoveSlider(_attempt);
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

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
                    try
                    {
                        SplitSecondIncorrect();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case 0:
                            // Treated as the second wrong split; the recorded intention must again
                            // have been incorrect.
                            Test_Intended(_intended, false);
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 4:
                            // _attempt 2 makes MoveSlider aim at the correct split in every mode,
                            // ending the wrong tries.
                            _attempt = 2;
                            MoveSlider(_attempt);
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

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
                    try
                    {
                        SelectCloud();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 3:
                            // Random mode rolls one interaction before the choice, so interaction
                            // 4 reads a settled value.
                            if (_automation.TestMode == TestModes.Random)
                            {
                                _randomNumber = RandomFactory.Next(2);
                            }
                            break;
                        case 4:
                            // Correct and Functionality runs, and any run with two wrong tries,
                            // take the target-word cloud. For example, an Incorrect run with
                            // _attempt 2 lands here, because ClickIncorrectCloud has no distractor
                            // for attempt 2 and would leave _spriteToClick null.
                            if (_automation.TestMode == TestModes.Correct || _automation.TestMode == TestModes.Functionality || _attempt == 2)
                            {
                                ClickCorrectCloud(ref _spriteToClick, ref _intended);
                            }
                            else if (_automation.TestMode == TestModes.Incorrect || _automation.TestMode == TestModes.FunctionalityRandom)
                            {
                                ClickIncorrectCloud(ref _spriteToClick, ref _attempt, ref _intended);
                            }
                            else if (_automation.TestMode == TestModes.Random)
                            {
                                if (_randomNumber == 0)
                                {
                                    ClickCorrectCloud(ref _spriteToClick, ref _intended);
                                }
                                else
                                {
                                    ClickIncorrectCloud(ref _spriteToClick, ref _attempt, ref _intended);
                                }
                            }
                            break;
                        case 5:
                            // Clicks the cloud chosen at interaction 4. ClickPic presses on one
                            // call and releases on a later one.
                            ClickPic(_spriteToClick);
                            break;
                    }
                }
                catch (Exception e)
                {
                   _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State(8)]
        public void State8()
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
                        SelectCloudForceCorrect();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        // Same sequence as State7 on earlier interactions: roll at 0, choose at 1,
                        // click at 2, with _attempt 2 again forcing the target cloud.
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            if (_automation.TestMode == TestModes.Random)
                            {
                                _randomNumber = RandomFactory.Next(2);
                            }

                            break;
                        case 1:
                            if (_automation.TestMode == TestModes.Correct || _automation.TestMode == TestModes.Functionality || _attempt == 2)
                            {
                                ClickCorrectCloud(ref _spriteToClick, ref _intended);
                            }
                            else if (_automation.TestMode == TestModes.Incorrect || _automation.TestMode == TestModes.FunctionalityRandom)
                            {
                                ClickIncorrectCloud(ref _spriteToClick, ref _attempt, ref _intended);
                            }
                            else if (_automation.TestMode == TestModes.Random)
                            {
                                if (_randomNumber == 0)
                                {
                                    ClickCorrectCloud(ref _spriteToClick, ref _intended);
                                }
                                else
                                {
                                    ClickIncorrectCloud(ref _spriteToClick, ref _attempt, ref _intended);
                                }
                            }
                            break;
                        case 2:
                            ClickPic(_spriteToClick);
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State(9)]
        public void State9()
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
                        IdentifySentence();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 5:
                            if (_automation.TestMode == TestModes.Random)
                            {
                                _randomNumber = RandomFactory.Next(2);
                            }
                            break;
                        case 6:
                            // Correct and Incorrect runs answer Yes and both Functionality runs
                            // answer No. Random uses the roll made at interaction 5, where 0 means
                            // Yes.
                            if (_automation.TestMode == TestModes.Correct || _automation.TestMode == TestModes.Incorrect)
                            {
                                _spriteToClick = Test_YesButton;
                            }
                            else if (_automation.TestMode == TestModes.Functionality || _automation.TestMode == TestModes.FunctionalityRandom)
                            {
                                _spriteToClick = Test_NoButton;
                            }
                            else if (_automation.TestMode == TestModes.Random)
                            {
                                if (_randomNumber == 0)
                                {
                                    _spriteToClick = Test_YesButton;
                                }
                                else
                                {
                                    _spriteToClick = Test_NoButton;
                                }
                            }
                            break;
                        case 8:
                            ClickPic(_spriteToClick);
                            break;
                        // No action here; the chosen button is clicked at interaction 8.
                        case 7:
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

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
                    try
                    {
                        CorrectWordSelected();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // Treated as the outcome of a correct cloud choice, so the intention
                            // must have been correct. The count resets.
                            Test_Intended(_intended, true);
                            _attempt = 0;
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }
        [State(11)]
        public void State11()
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
                        IncorrectWordSelected();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            Test_Intended(_intended, false);
                            // Treated as a wrong cloud choice: one more wrong try. After 0 → 1 →
                            // 2, State7 and State8 take the target cloud.
                            _attempt++;
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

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
                    try
                    {
                        AnswerSelected();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 2:
                            // At interaction 2 the test clicks the check mark, again over press
                            // and release calls.
                            ClickPic(Test_CheckMark);
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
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
                    try
                    {
                        ClickLetsGo();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        // Interaction 1 posts the result on the first pass and moves on
                        // afterwards; see EndActivity.
                        case 1:
                            EndActivity();
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// Runs the base reward-screen behaviour, then at ClickNextActivityButton asks the
        /// automation to go on to the next activity.
        /// </summary>
        [State((int)StateMachine.EndActivity)]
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
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case (int)RewardScreenInteractions.ClickNextActivityButton:
                            _automation.AutomationLetsGo(this);
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// Clicks a sprite over two calls. Once waitTime has passed since the last release and no
        /// audio flag is set, a call with no click in progress presses on the sprite (centred by
        /// default) and returns false. A later call, seeing the click in progress, releases button
        /// 0, restarts the timer and returns true. Before the delay it returns false without
        /// acting. The shown callers discard the result and call again on later ticks.
        /// </summary>
        private bool ClickPic(ISprite IGraphic, bool centered = true)
        {
            if ((_dateTime.Now - _startTime).TotalMilliseconds > waitTime && !_audioPlaying)
            {
                if (!_automation.Controller.IsProcessingClick)
                {
                    _automation.Controller.ClickOnSprite(IGraphic, centered);
                    return false;
                }
                else
                {
                    _automation.Controller.ReleaseMouseButton(0);
                    _startTime = _dateTime.Now;
                    return true;
                }
            }
            else { return false; }
        }

        /// <summary>
        /// Registers the state.interaction checkpoints the run must reach, each marked false; 1 +
        /// ".0" concatenates to the key "1.0". Handlers report checkpoints through VerifyFlow at
        /// interaction 0, and VerifyFlowAtEnd folds the table into the verdict. States 5, 6, 8 and
        /// 11 follow wrong answers, so they are expected only in Incorrect and FunctionalityRandom
        /// runs.
        /// </summary>
        private void setFlow()
        {
            _automation.Flow.Add(1 + ".0", false);
            _automation.Flow.Add(2 + ".0", false);
            _automation.Flow.Add(3 + ".0", false);
            _automation.Flow.Add(4 + ".0", false);
            _automation.Flow.Add(7 + ".0", false);
            _automation.Flow.Add(9 + ".0", false);
            _automation.Flow.Add(10 + ".0", false);
            _automation.Flow.Add(12 + ".0", false);
            _automation.Flow.Add(13 + ".0", false);
            if (_automation.TestMode == TestModes.Incorrect || _automation.TestMode == TestModes.FunctionalityRandom)
            {
                _automation.Flow.Add(5 + ".0", false);
                _automation.Flow.Add(6 + ".0", false);
                _automation.Flow.Add(8 + ".0", false);
                _automation.Flow.Add(11 + ".0", false);
            }
        }

        private void setupScripting()
        { }

        /// <summary>
        /// Posts the verdict once. The first call lets VerifyFlowAtEnd combine the flow table with
        /// _passed, logs, sets _posted and posts the result. Every later call asks the automation
        /// to go on to the next activity instead.
        /// </summary>
        private void EndActivity()
        {

            if (!_posted)
            {
                _passed = _automation.VerifyFlowAtEnd(_passed);
                _logger.Info("Final result posted", false);
                _posted = true;
                _automation.PostFinalResult(_passed);
            }
            else
                _automation.AutomationLetsGo(this);

        }

        /// <summary>
        /// Logging wrappers. Test_Intended reports mismatches through Error and matches through
        /// Info.
        /// </summary>
        private void Error(string error)
        {
            _logger.Error(error);
        }

        private void Warning(string warning)
        {
            _logger.Warning(warning);
        }

        private void Info(string info)
        {
            _logger.Info(info);
        }

        /// <summary>
        /// Drags the word's separator over several calls. While no button is held, it sets the
        /// start at the separator's centre, picks the target X for the mode and presses at the
        /// start once waitTime has passed. While the button is held, it walks _start toward _end
        /// with a step of 2. When WalkToPoint returns true and the click is still in progress, it
        /// releases button 0. Otherwise it restarts the timer.
        /// </summary>
        private void MoveSlider(int attempt)
        {
            if (!_automation.Controller.IsMouseButtonPressed(0))
            {
                if (!_automationDetector.IsGUIMode)
                {
                    // Outside GUI mode the word object is moved to x = 10, keeping its Y, before
                    // the positions below are read.
                    Test_WordSplitObject.Location = new Common.Point(10, Test_WordSplitObject.Location.Y);
                }
                _start = new Common.Point(Test_WordSplitObject.SeparatorLocation.X + (Test_WordSplitObject.SeparatorWidth / 2),
                   Test_WordSplitObject.SeparatorLocation.Y + (Test_WordSplitObject.SeparatorHeight / 2));
                // The split belongs right after the first syllable, so that syllable's length is
                // the number of letters left of the separator. For example, a three-letter
                // Syllable1 gives 3.
                int correctIndex = test_syllableSplitData.QuestionDatas[test_currentQuestionIndex].Syllable1.Length;
                double correctLocation = 0;
                // The mode check reads the field _attempt, while GetIncorrectLocation takes the
                // parameter. The shown callers set the field and pass the same value. With 2,
                // every mode aims correct.
                if (_automation.TestMode == TestModes.Correct || _automation.TestMode == TestModes.Functionality || _attempt == 2)
                {
                    correctLocation = GetCorrectLocation(correctIndex, ref _intended);
                }
                else if (_automation.TestMode == TestModes.Incorrect || _automation.TestMode == TestModes.FunctionalityRandom)
                {
                    correctLocation = GetIncorrectLocation(correctIndex, attempt, ref _intended);
                }
                else if (_automation.TestMode == TestModes.Random)
                {
                    // Random mode rolls again on each call made before the press. The roll taken
                    // on the call that presses decides _end and _intended.
                    _randomNumber = RandomFactory.Next(2);
                    if (_randomNumber == 0)
                    {
                        correctLocation = GetCorrectLocation(correctIndex, ref _intended);
                    }
                    else
                    {
                        correctLocation = GetIncorrectLocation(correctIndex, attempt, ref _intended);
                    }
                }
                _end = new Common.Point(correctLocation, Test_WordSplitObject.SeparatorLocation.Y + (Test_WordSplitObject.SeparatorHeight / 2));
                // _end is refreshed on every call, but the press waits until waitTime has passed
                // since the last release or drag step.
                if ((_dateTime.Now - _startTime).TotalMilliseconds > waitTime)
                {
                    _automation.Controller.ClickOnPoint(_start);
                }
            }
            else
            {
                if (_automation.Controller.WalkToPoint(ref _start, _end, 2, true))
                {
                    if (_automation.Controller.IsProcessingClick)
                    {
                        _automation.Controller.ReleaseMouseButton(0, true);
                    }
                }
                else
                {
                    // Restarting the timer on each walk step makes the next press wait a full
                    // waitTime after the drag ends.
                    _startTime = _dateTime.Now;
                }
            }
        }

        /// <summary>
        /// Aims inside the last letter of the first syllable and marks the move as intended
        /// correct. The target is Characters[correctPositionToDivideAt - 1] at its left edge plus
        /// 80% of its width. For example, length 3 reads Characters[2]; with ScreenX 100 and width
        /// 20 the target is 100 + 16 = 116.
        /// </summary>
        private double GetCorrectLocation(int correctPositionToDivideAt, ref bool intended)
        {
            intended = true;
            return Test_WordSplitObject.Characters[correctPositionToDivideAt - 1].Text.ScreenX + (Test_WordSplitObject.Characters[correctPositionToDivideAt - 1].Text.Width * EIGHTY_PERCENT);
        }

        /// <summary>
        /// Aims one letter off and marks the move as intended incorrect. Attempt 0 reads
        /// Characters[correctPositionToDivideAt], one letter past the correct split. Attempt 1
        /// reads Characters[correctPositionToDivideAt - 2], one letter before it. Both aim at 80%
        /// of the letter's width, and any other attempt returns 0. For example, with length 3,
        /// attempt 0 splits after the fourth letter and attempt 1 after the second.
        /// </summary>
        private double GetIncorrectLocation(int correctPositionToDivideAt, int attempt, ref bool intended)
        {
            intended = false;
            if (attempt == 0) return Test_WordSplitObject.Characters[correctPositionToDivideAt].Text.ScreenX + (Test_WordSplitObject.Characters[correctPositionToDivideAt].Text.Width * EIGHTY_PERCENT);
            else if (attempt == 1) return Test_WordSplitObject.Characters[correctPositionToDivideAt - 2].Text.ScreenX + (Test_WordSplitObject.Characters[correctPositionToDivideAt - 2].Text.Width * EIGHTY_PERCENT);
            return 0;
        }

        /// <summary>
        /// Picks the cloud whose audio is the target word's and marks the choice as intended
        /// correct. == on IAudio interface values compares references. If several clouds match, the
        /// last one enumerated wins; if none match, the result is null.
        /// </summary>
        private void ClickCorrectCloud(ref IButtonSprite spriteToClick, ref bool intended)
        {
            intended = true;
            spriteToClick = null;
            foreach (var sprite in Test_CloudButtons.Keys)
            {
                IAudio audio = Test_CloudButtons[sprite].Audio;
                if (audio == Test_TargetWordAudio)
                    spriteToClick = sprite;
            }
        }

        /// <summary>
        /// Marks the choice as intended incorrect. Attempt 0 picks the first distractor's cloud and
        /// attempt 1 the second's. Any other attempt matches nothing and leaves null. attempt is
        /// passed by ref but not changed here.
        /// </summary>
        private void ClickIncorrectCloud(ref IButtonSprite spriteToClick, ref int attempt, ref bool intended)
        {
            intended = false;
            spriteToClick = null;
            foreach (var sprite in Test_CloudButtons.Keys)
            {
                IAudio audio = Test_CloudButtons[sprite].Audio;
                if (attempt == 0)
                {
                    if (audio == Test_Distractor1Audio)
                        spriteToClick = sprite;
                }
                else if (attempt == 1)
                {
                    if (audio == Test_Distractor2Audio)
                        spriteToClick = sprite;
                }
            }
        }

        /// <summary>
        /// Compares the intention recorded before an action with the outcome the current state
        /// stands for. A mismatch clears _passed for the rest of the run and logs both. For
        /// example, intended true reaching State5 logs that the test intended correct but got
        /// incorrect.
        /// </summary>
        private void Test_Intended(bool intended, bool actual)
        {
            if (intended != actual)
            {
                _passed = false;
                string inequality = "", actuality = "";
                if (intended)
                    inequality = "correct";
                else
                    inequality = "incorrect";
                if (!actual)
                    actuality = "incorrect";
                else
                    actuality = "correct";
                Error("I intended to get the question " + inequality + ", but actually got it " + actuality);
            }
            else
            {
                Info("Intended/Actual test was successful");
            }
        }
    }
}
