/*
 * Runs the syllable-counting activity under test automation by subclassing it and declaring
 * handlers with the same names and State attributes as the base states. Most handlers call the
 * base state, log any exception it throws, then act on specific interaction numbers: they record
 * the flow at interaction 0, set up per-word counters, or simulate syllable-button and submit
 * clicks. The counters set when a target word appears decide how many buttons are clicked before
 * submit: the word's syllable count for a correct answer, and 2 for a one-syllable word or 1
 * otherwise for an incorrect one. ClickButton and ClickSubmit press on one call and release on the
 * next, so an answer is built up over repeated calls. The constructor fills the automation Flow
 * with the state keys expected for the test mode and dataset. Correct_State and
 * First_Incorrect_State clear _passed when the state reached disagrees with the mode or answer
 * key, and Final_State posts the result once.
 */
namespace SelvoVel.Test_SyllableCount
{
    using System;

    using ValneRex.Attributes;
    using ValneRex.Factory;
    using ValneRex.Framework;

    using Lanvania.Automation;
    using Lanvania.Automation.Interface;

    [AutomationActivityTest]
    [AutomationModeAttribute(TestModes.AllCorrect, true)]
    [AutomationModeAttribute(TestModes.AllIncorrect, true)]
    public class Test_SyllableCount : SelvoVel.SyllableCount.SyllableCount
    {
        /// <summary>
        /// Copy of StateManager.Interaction taken before the base state runs, so the switch acts on
        /// the interaction number the handler was entered with even if the base call changes it; -1
        /// until a handler has run.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// Counts target words shown; incremented when each word is set up and passed as a string
        /// to GetAnswer in data-driven mode, so the first word is looked up as "1".
        /// </summary>
        private int _questionNum = 0;

        /// <summary>
        /// Syllable-button clicks that make a correct answer: the current word's syllable count,
        /// set when each word is set up.
        /// </summary>
        private int _numCorrectClicks = 0;
        /// <summary>
        /// Clicks that make a wrong answer: 2 for a one-syllable word, otherwise 1, so it differs
        /// from the correct count for any syllable count, e.g. 3 syllables gives 1 click and 1
        /// syllable gives 2.
        /// </summary>
        private int _numInCorrectClicks = 0;
        /// <summary>
        /// Completed press-release cycles in the current attempt; it also serves as the index
        /// passed to ClickButton, so buttons are clicked in list order 0, 1, 2 and so on.
        /// </summary>
        private int _numberTimesClickButton = 0;

        /// <summary>
        /// Phase of the current syllable-button click: 0 means press next, 1 means release next.
        /// </summary>
        private int _switchCountClickButton = 0;
        /// <summary>
        /// Phase of the submit click: 0 press, 1 release, 2 or more means submit is done and
        /// further calls do nothing until a word set-up or retry interaction resets it to 0.
        /// </summary>
        private int _switchCountSubmitButton = 0;

        /// <summary>
        /// _posted makes sure the final result is posted once; _passed starts true and is only ever
        /// set false by the state checks, then combined at the end by VerifyFlowAtEnd.
        /// </summary>
        private bool _posted = false, _passed = true;
        /// <summary>
        /// Set when the first incorrect state is reached, which lets Correct_State accept a correct
        /// outcome in AllIncorrect or data-driven runs afterwards; cleared when each new word is
        /// set up.
        /// </summary>
        private bool _missedOnce = false;

        private readonly IAutomation _automation;
        private readonly ILogger _logger;
        private readonly IAutomationDetector _automationDetector;

        public Test_SyllableCount(ActivityDependencies dependencies, IAutomation auto, IAutomationDetector automationDetector, IProgressDotsFactory progressDotsFactory)
            : base(dependencies, progressDotsFactory)
        {
            _automation = auto;
            _logger = dependencies.Logger;
            _automation.SetupAutomation(this, true);
            _automationDetector = automationDetector;
            // SetFlow reads _automation.TestMode and MockDownloadDemo reads _automationDetector,
            // so both run only after those fields are assigned.
            this.SetFlow();
            this.MockDownloadDemo();
        }

        #region demo
        [State(10)]
        public new void Intro_State()
        {
            // No simulated input is needed here; EmptyAutomationState receives the base call along
            // with the current state and interaction.
            _automation.EmptyAutomationState(() => base.Intro_State(), this.StateManager.State, this.StateManager.Interaction);
        }

        [State(11)]
        public new void Demo_State()
        {
            _automation.EmptyAutomationState(() => base.Demo_State(), this.StateManager.State, this.StateManager.Interaction);
        }
        
        [State(12)]
        public new void DemoFirstSyllable_State()
        {
            // When the automation asks to end the activity, LetsGo is called and the base state is
            // skipped entirely.
            if (_automation.CheckToEndActivity())
            {
                this.LetsGo();
                return;
            }
            try
            {
                _currentInteraction = this.StateManager.Interaction;
                try
                {
                    // The inner try logs failures in the activity's own code separately, so the
                    // simulated action below still runs even if the base state throws.
                    base.DemoFirstSyllable_State();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, this.StateManager.State, this.StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        // Interaction 0 is the entry point of each state, where the visit is
                        // reported to the flow check.
                        _automation.VerifyFlow(this.StateManager.State, _currentInteraction);
                        break;
                    case 1:
                        // Presses the first syllable button at interaction 1 and releases it at
                        // interaction 2, directly rather than through ClickButton, so the per-word
                        // counters are not touched.
                        _automation.Controller.ClickOnSprite(test_buttonRecList[0]);
                        break;
                    case 2:
                        _automation.Controller.ReleaseMouseButton();
                        break;
                    default:
                        //do nothing
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, this.StateManager.State, this.StateManager.Interaction);
            }
        }
        
        [State(13)]
        public new void DemoSecondSyllable_State()
        {
            if (_automation.CheckToEndActivity())
            {
                this.LetsGo();
                return;
            }
            try
            {
                _currentInteraction = this.StateManager.Interaction;
                try
                {
                    base.DemoSecondSyllable_State();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, this.StateManager.State, this.StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(this.StateManager.State, _currentInteraction);
                        break;
                    case 3:
                        // Same press-release pattern for the second syllable button, at
                        // interactions 3 and 4.
                        _automation.Controller.ClickOnSprite(test_buttonRecList[1]);
                        break;
                    case 4:
                        _automation.Controller.ReleaseMouseButton();
                        break;
                    default:
                        //do nothing
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, this.StateManager.State, this.StateManager.Interaction);
            }
        }
        
        [State(14)]
        public new void DemoFinish_State()
        {
            if (_automation.CheckToEndActivity())
            {
                this.LetsGo();
                return;
            }
            try
            {
                _currentInteraction = this.StateManager.Interaction;
                try
                {
                    base.DemoFinish_State();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, this.StateManager.State, this.StateManager.Interaction);
                }
                
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(this.StateManager.State, _currentInteraction);
                        break;
                    case 3:
                        // Submits the demo at interaction 3; ClickSubmit needs one call to press
                        // and another to release, and its phase starts at 0 because no word has
                        // been set up yet.
                        this.ClickSubmit();
                        break;
                    default:
                        //do nothing
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, this.StateManager.State, this.StateManager.Interaction);
            }
        }
        #endregion

        #region play
        [State(20)]
        public new void Syllable_State()
        {
            // No simulated input for this state; only the base call is wrapped.
            _automation.EmptyAutomationState(() => base.Syllable_State(), this.StateManager.State, this.StateManager.Interaction);
        }
        
        [State(30)]
        public new void FirstTargetWordState()
        {
            if (_automation.CheckToEndActivity())
            {
                this.LetsGo();
                return;
            }
            try
            {
                _currentInteraction = this.StateManager.Interaction;
                try
                {
                    base.FirstTargetWordState();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, this.StateManager.State, this.StateManager.Interaction);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(this.StateManager.State, _currentInteraction);
                        break;
                    case 8:
                        // Interaction 8 sets up a new word: bump the question number, clear both
                        // click phases and the click count, clear the missed flag, and derive the
                        // correct and incorrect click targets from the word's syllable count.
                        _questionNum++;

                        _switchCountClickButton = 0;
                        _switchCountSubmitButton = 0;
                        _numberTimesClickButton = 0;

                        _missedOnce = false;
                        _numCorrectClicks = test_currentWordNumOfSyllables;
                        
                        if (test_currentWordNumOfSyllables == 1)
                            _numInCorrectClicks = 2;
                        else
                            _numInCorrectClicks = 1;
                        break;
                    case 9:
                        // Interaction 9 answers one step per call. Example: a 3-syllable word in
                        // AllCorrect mode presses button 0, releases it (count 1), repeats for
                        // buttons 1 and 2 (count 3), then presses and releases submit; in
                        // AllIncorrect mode the same word gets one button click then submit.
                        if (_automation.TestMode == TestModes.AllCorrect)
                        {
                            if (_numberTimesClickButton < _numCorrectClicks)
                            {
                                this.ClickButton(_numberTimesClickButton);
                            }
                            else
                            {
                                this.ClickSubmit();
                            }
                        }
                        if (_automation.TestMode == TestModes.AllIncorrect)
                        {
                            if (_numberTimesClickButton < _numInCorrectClicks)
                            {
                                this.ClickButton(_numberTimesClickButton);
                            }
                            else
                            {
                                this.ClickSubmit();
                            }
                        }
                        if (_automation.TestMode == TestModes.DataDrivenTest)
                        {
                            // In data-driven mode the answer key for _questionNum decides whether
                            // to answer correctly or incorrectly.
                            ClickDataDrivenAnswer();
                        }
                        break;
                    default:
                        //do nothing
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, this.StateManager.State, this.StateManager.Interaction);
            }

        }

        [State(40)]
        public new void OtherTargetWordsState()
        {
            if (_automation.CheckToEndActivity())
            {
                this.LetsGo();
                return;
            }
            try
            {
                _currentInteraction = this.StateManager.Interaction;
                try
                {
                    base.OtherTargetWordsState();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, this.StateManager.State, this.StateManager.Interaction);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(this.StateManager.State, _currentInteraction);
                        break;
                    // Same per-word set-up as the first word, but for later words it happens at
                    // interaction 4 and the clicking at interaction 5.
                    case 4:
                        _questionNum++;

                        _switchCountClickButton = 0;
                        _switchCountSubmitButton = 0;
                        _numberTimesClickButton = 0;

                        _missedOnce = false;
                        _numCorrectClicks = test_currentWordNumOfSyllables;

                        if (test_currentWordNumOfSyllables == 1)
                            _numInCorrectClicks = 2;
                        else
                            _numInCorrectClicks = 1;

                        break;
                    case 5:
                        if (_automation.TestMode == TestModes.AllCorrect)
                        {
                            if (_numberTimesClickButton < _numCorrectClicks)
                            {
                                this.ClickButton(_numberTimesClickButton);
                            }
                            else
                            {
                                this.ClickSubmit();
                            }

                        }
                        if (_automation.TestMode == TestModes.AllIncorrect)
                        {
                            if (_numberTimesClickButton < _numInCorrectClicks)
                            {
                                this.ClickButton(_numberTimesClickButton);
                            }
                            else
                            {
                                this.ClickSubmit();
                            }

                        }
                        if(_automation.TestMode == TestModes.DataDrivenTest)
                        {
                            ClickDataDrivenAnswer();
                        }
                        break;
                    default:
                        //do nothing
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, this.StateManager.State, this.StateManager.Interaction);
            }
        }
        #endregion

        #region answer
        [State(50)]
        public new void Correct_State()
        {
            if (_automation.CheckToEndActivity())
            {
                this.LetsGo();
                return;
            }
            try
            {
                _currentInteraction = this.StateManager.Interaction;
                try
                {
                    base.Correct_State();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, this.StateManager.State, this.StateManager.Interaction);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(this.StateManager.State, _currentInteraction);
                        // Reaching a correct outcome in AllIncorrect mode is an error unless a
                        // miss was already recorded for this word, except when DataSet is 1, which
                        // is exempt from this check.
                        if (_automation.TestMode == TestModes.AllIncorrect && !_missedOnce && DataSet != 1)
                        {
                            _logger.Error(string.Format("Test should not be in State 3 (Correct_State) unless missing the question at least one time. TestMode is: {0} -- Dataset is: {1} -- Test Word is: {2}", _automation.TestMode, DataSet, test_currentWord));
                            _passed = false;
                        }
                        // In data-driven mode a false key means the word should be answered
                        // wrongly, so reaching Correct_State without a prior miss fails the run.
                        if(_automation.TestMode == TestModes.DataDrivenTest)
                        {
                            if(!_automation.GetAnswer(_questionNum.ToString()) && !_missedOnce)
                            {
                                _logger.Error(string.Format("Test should not be in State 3 (Correct_State) unless missing the question at least one time. TestMode is: {0} -- Dataset is: {1} -- Test Word is: {2}", _automation.TestMode, DataSet, test_currentWord));
                                _passed = false;
                            }
                        }
                        break;
                    default:
                        //do nothing
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, this.StateManager.State, this.StateManager.Interaction);
            }
        }
        
        [State(60)]
        public new void First_Incorrect_State()
        {
            if (_automation.CheckToEndActivity())
            {
                this.LetsGo();
                return;
            }
            try
            {
                _currentInteraction = this.StateManager.Interaction;
                try
                {
                    base.First_Incorrect_State();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, this.StateManager.State, this.StateManager.Interaction);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(this.StateManager.State, _currentInteraction);
                        // AllCorrect mode should never produce a first incorrect outcome, so
                        // arriving here fails the run.
                        if (_automation.TestMode == TestModes.AllCorrect)
                        {
                            _logger.Error(string.Format("Should not be in State 4 (First_Incorrect_State. We are in the AllCorrect test mode and missed a question. TestMode is: {0} -- Dataset is: {1} -- Test Word is: {2}", _automation.TestMode, DataSet, test_currentWord));
                            _passed = false;
                        }
                        else if(_automation.TestMode == TestModes.DataDrivenTest)
                        {
                            // A true key means the word was meant to be answered correctly, so an
                            // incorrect outcome fails the run; otherwise the miss is expected and
                            // recorded.
                            if(_automation.GetAnswer(_questionNum.ToString()))
                            {
                                _logger.Error(string.Format("Should not be in State 4 (First_Incorrect_State). In DataDriven TestMode and the answer key for the question was set to true. TestMode is: {0} -- Dataset is: {1} -- Test Word is: {2}", _automation.TestMode, DataSet, test_currentWord));
                                _passed = false;
                            }
                            else
                                _missedOnce = true;
                        }
                        else
                        {
                            // Any other mode, including AllIncorrect, just records the miss.
                            _missedOnce = true;
                        }
                        break;
                    case 6:
                        // Interaction 6 prepares the retry by clearing the click count and submit
                        // phase; the button phase is left as is.
                        _numberTimesClickButton = 0;
                        _switchCountSubmitButton = 0;
                        break;
                    case 7:
                        // The retry at interaction 7 always uses the incorrect click count,
                        // whatever the mode, e.g. a one-syllable word gets two button clicks then
                        // submit.
                        if (_numberTimesClickButton < _numInCorrectClicks)
                        {
                            this.ClickButton(_numberTimesClickButton);
                        }
                        else
                        {
                            this.ClickSubmit();
                        }
                        break;
                    default:
                        //do nothing
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, this.StateManager.State, this.StateManager.Interaction);
            }
        }

        [State(70)]
        public new void Second_IncorrectState()
        {
            if (_automation.CheckToEndActivity())
            {
                this.LetsGo();
                return;
            }
            try
            {
                _currentInteraction = this.StateManager.Interaction;
                try
                {
                    base.Second_IncorrectState();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, this.StateManager.State, this.StateManager.Interaction);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(this.StateManager.State, _currentInteraction);
                        break;
                    case 3:
                        // Interaction 3 clears the click count and submit phase again before the
                        // next attempt.
                        _numberTimesClickButton = 0;
                        _switchCountSubmitButton = 0;
                        break;
                    case 4:
                        // This attempt uses the correct click count, e.g. a 2-syllable word gets
                        // buttons 0 and 1 clicked and then submit.
                        if (_numberTimesClickButton < _numCorrectClicks)
                        {
                            this.ClickButton(_numberTimesClickButton);
                        }
                        else
                        {
                            this.ClickSubmit();
                        }
                        break;
                    default:
                        //do nothing
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, this.StateManager.State, this.StateManager.Interaction);
            }
        }

        [State(80)]
        public new void Second_Incorrect_Instruct_State()
        {
            if (_automation.CheckToEndActivity())
            {
                this.LetsGo();
                return;
            }
            try
            {
                _currentInteraction = this.StateManager.Interaction;
                try
                {
                    base.Second_Incorrect_Instruct_State();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, this.StateManager.State, this.StateManager.Interaction);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(this.StateManager.State, _currentInteraction);
                        break;
                    case 2:
                        // No reset is done in this state, so clicking continues from the count and
                        // submit phase left by the previous state toward the correct click count.
                        if (_numberTimesClickButton < _numCorrectClicks)
                        {
                            this.ClickButton(_numberTimesClickButton);
                        }
                        else
                        {
                            this.ClickSubmit();
                        }
                        break;
                    default:
                        //do nothing
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, this.StateManager.State, this.StateManager.Interaction);
            }
        }

        [State(90)]
        public new void Final_State()
        {
            if (_automation.CheckToEndActivity())
            {
                this.LetsGo();
                return;
            }
            try
            {
                _currentInteraction = this.StateManager.Interaction;
                try
                {
                    base.Final_State();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, this.StateManager.State, this.StateManager.Interaction);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(this.StateManager.State, _currentInteraction);
                        break;
                    case 3:
                        // The first call at interaction 3 combines _passed with VerifyFlowAtEnd,
                        // logs and posts the result, and sets _posted; any later call at
                        // interaction 3 calls AutomationLetsGo instead of posting again.
                        if (!_posted)
                        {
                            _passed = _automation.VerifyFlowAtEnd(_passed);
                            _posted = true;

                            _logger.Info(string.Concat("Final result: ", _passed, " TestMode: ", _automation.TestMode, " Dataset: ", this.DataSet), false);
                            _automation.PostFinalResult(_passed);
                        }
                        else
                        {
                            _automation.AutomationLetsGo(this);
                        }
                        break;
                    default:
                        //do nothing
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, this.StateManager.State, this.StateManager.Interaction);
            }
        }

        [State(100)]
        public new void Answer_State()
        {
            if (_automation.CheckToEndActivity())
            {
                this.LetsGo();
                return;
            }
            try
            {
                _currentInteraction = this.StateManager.Interaction;
                try
                {
                    base.Answer_State();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, this.StateManager.State, this.StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(this.StateManager.State, _currentInteraction);
                        break;
                    case 1:
                        // Interaction 1 repeats the answering logic inline: the correct count in
                        // AllCorrect mode, the incorrect count in AllIncorrect mode, and in
                        // data-driven mode the count chosen by the answer key.
                        if (_automation.TestMode == TestModes.AllCorrect)
                        {
                            if (_numberTimesClickButton < _numCorrectClicks)
                            {
                                this.ClickButton(_numberTimesClickButton);
                            }
                            else
                            {
                                this.ClickSubmit();
                            }
                        }
                        if (_automation.TestMode == TestModes.AllIncorrect)
                        {
                            if (_numberTimesClickButton < _numInCorrectClicks)
                            {
                                this.ClickButton(_numberTimesClickButton);
                            }
                            else
                            {
                                this.ClickSubmit();
                            }
                        }
                        if (_automation.TestMode == TestModes.DataDrivenTest)
                        {
                            if (_automation.GetAnswer(_questionNum.ToString()))
                            {
                                if (_numberTimesClickButton < _numCorrectClicks)
                                {
                                    this.ClickButton(_numberTimesClickButton);
                                }
                                else
                                {
                                    this.ClickSubmit();
                                }
                            }
                            else
                            {
                                if (_numberTimesClickButton < _numInCorrectClicks)
                                {
                                    this.ClickButton(_numberTimesClickButton);
                                }
                                else
                                {
                                    this.ClickSubmit();
                                }

                                // A wrong data-driven answer adds the incorrect-path states to the
                                // expected flow; the ContainsKey checks keep repeated calls or
                                // later words from adding the same key twice.
                                if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 60)))
                                    _automation.Flow.Add(string.Format("{0}.0", 60), false);

                                if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 70)))
                                    _automation.Flow.Add(string.Format("{0}.0", 70), false);

                                if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 80)))
                                    _automation.Flow.Add(string.Format("{0}.0", 80), false);
                            }
                        }
                        break;
                    default:
                        //do nothing
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, this.StateManager.State, this.StateManager.Interaction);
            }
        }

        /// <summary>
        /// The reward screen is not listed in the expected flow, and nothing is reported for it;
        /// only interaction 53 acts, calling AutomationLetsGo.
        /// </summary>
        [State(-9999)]
        public new void RewardScreenState()
        {
            if (_automation.CheckToEndActivity())
            {
                this.LetsGo();
                return;
            }
            try
            {
                _currentInteraction = this.StateManager.Interaction;
                try
                {
                    base.RewardScreenState();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, this.StateManager.State, this.StateManager.Interaction);
                }
                switch (_currentInteraction)
                {
                    case 53:
                        _automation.AutomationLetsGo(this);
                        break;
                    default:
                        //do nothing
                        break;
                }

            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, this.StateManager.State, this.StateManager.Interaction);
            }
        }
        #endregion

        #region methods

        /// <summary>
        /// Picks the click target from the answer key for the current question: the correct count
        /// when the key is true, otherwise the incorrect count.
        /// </summary>
        private void ClickDataDrivenAnswer()
        {
            if(_automation.GetAnswer(_questionNum.ToString()))
            {
                if (_numberTimesClickButton < _numCorrectClicks)
                {
                    this.ClickButton(_numberTimesClickButton);
                }
                else
                {
                    this.ClickSubmit();
                }
            }
            else
            {
                if (_numberTimesClickButton < _numInCorrectClicks)
                {
                    this.ClickButton(_numberTimesClickButton);
                }
                else
                {
                    this.ClickSubmit();
                }

                // A false key means the run should pass through the incorrect states, so keys
                // 60.0, 70.0 and 80.0 are added to the flow if absent; SetFlow does not add them
                // in data-driven mode.
                if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 60)))
                    _automation.Flow.Add(string.Format("{0}.0", 60), false);

                if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 70)))
                    _automation.Flow.Add(string.Format("{0}.0", 70), false);

                if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 80)))
                    _automation.Flow.Add(string.Format("{0}.0", 80), false);
            }
        }

        /// <summary>
        /// Clicks the syllable button at buttonIndex in two calls. Example: with the count at 0,
        /// call 1 presses button 0, call 2 releases it and raises the count to 1, and call 3
        /// presses button 1.
        /// </summary>
        private void ClickButton(int buttonIndex)
        {
            switch (_switchCountClickButton)
            {
                case 0:
                    // If the controller is still busy with an earlier click, the mouse is released
                    // and the phase stays 0, so the press is tried again on the next call.
                    if (!_automation.Controller.IsProcessingClick)
                    {
                        _automation.Controller.ClickOnSprite(test_buttonRecList[buttonIndex]);
                        _switchCountClickButton = 1;
                    }
                    else
                        _automation.Controller.ReleaseMouseButton();
                    break;
                case 1:
                    _automation.Controller.ReleaseMouseButton();
                    _switchCountClickButton = 0;
                    // The count rises only after the release, so a press that has not been
                    // released yet does not count toward the target.
                    _numberTimesClickButton += 1;
                    break;

            }
        }
        
        /// <summary>
        /// Same press-release pattern for the done button, except the phase keeps increasing past
        /// 1, so submit is pressed only once per attempt until a reset sets the phase back to 0.
        /// </summary>
        private void ClickSubmit()
        {
            switch (_switchCountSubmitButton)
            {
                case 0:
                    if (!_automation.Controller.IsProcessingClick)
                    {
                        _automation.Controller.ClickOnSprite(test_doneButtonRec);
                        _switchCountSubmitButton += 1;
                    }
                    else
                        _automation.Controller.ReleaseMouseButton();
                    break;
                case 1:
                    _automation.Controller.ReleaseMouseButton();
                    _switchCountSubmitButton += 1;
                    break;
            }
        }

        /// <summary>
        /// Registers the "&lt;state&gt;.0" keys the run is expected to reach, each starting false.
        /// Demo states 11 to 14 are expected only when DataSet is 1. AllCorrect omits the incorrect
        /// states 60 to 80, AllIncorrect includes them, and data-driven mode omits them and 100,
        /// adding the incorrect states later when a key is false.
        /// </summary>
        private void SetFlow()
        {
            if (_automation.TestMode == TestModes.AllCorrect && DataSet == 1)
            {
                _automation.Flow.Add(string.Format("{0}.0", 11), false);
                _automation.Flow.Add(string.Format("{0}.0", 12), false);
                _automation.Flow.Add(string.Format("{0}.0", 13), false);
                _automation.Flow.Add(string.Format("{0}.0", 14), false);
            }
            if (_automation.TestMode == TestModes.AllCorrect)
            {
                _automation.Flow.Add(string.Format("{0}.0", 10), false);

                _automation.Flow.Add(string.Format("{0}.0", 20), false);
                
                _automation.Flow.Add(string.Format("{0}.0", 30), false);
                _automation.Flow.Add(string.Format("{0}.0", 40), false);
                _automation.Flow.Add(string.Format("{0}.0", 50), false);

                _automation.Flow.Add(string.Format("{0}.0", 90), false);
                _automation.Flow.Add(string.Format("{0}.0", 100), false);
            }
            if (_automation.TestMode == TestModes.AllIncorrect && DataSet == 1)
            {
                _automation.Flow.Add(string.Format("{0}.0", 11), false);
                _automation.Flow.Add(string.Format("{0}.0", 12), false);
                _automation.Flow.Add(string.Format("{0}.0", 13), false);
                _automation.Flow.Add(string.Format("{0}.0", 14), false);
            }
            if (_automation.TestMode == TestModes.AllIncorrect)
            {
                _automation.Flow.Add(string.Format("{0}.0", 10), false);

                _automation.Flow.Add(string.Format("{0}.0", 20), false);
                
                _automation.Flow.Add(string.Format("{0}.0", 30), false);
                _automation.Flow.Add(string.Format("{0}.0", 40), false);
                _automation.Flow.Add(string.Format("{0}.0", 50), false);
                _automation.Flow.Add(string.Format("{0}.0", 60), false);
                _automation.Flow.Add(string.Format("{0}.0", 70), false);
                _automation.Flow.Add(string.Format("{0}.0", 80), false);

                _automation.Flow.Add(string.Format("{0}.0", 90), false);
                _automation.Flow.Add(string.Format("{0}.0", 100), false);
            }
            if (_automation.TestMode == TestModes.DataDrivenTest)
            {
                _automation.Flow.Add(string.Format("{0}.0", 10), false);

                _automation.Flow.Add(string.Format("{0}.0", 20), false);

                _automation.Flow.Add(string.Format("{0}.0", 30), false);
                _automation.Flow.Add(string.Format("{0}.0", 40), false);
                _automation.Flow.Add(string.Format("{0}.0", 50), false);

                _automation.Flow.Add(string.Format("{0}.0", 90), false);
            }
        }

        /// <summary>
        /// Outside GUI mode, and only when DataSet is not 1, registers the question-one word
        /// graphic and four question-one audio clips through the base initializers. DataSet 1 is
        /// also the only case in which SetFlow expects the demo states.
        /// </summary>
        private void MockDownloadDemo()
        {
            if (!_automationDetector.IsGUIMode)
            {
                if (DataSet != 1)
                {
                    this.InitializeGraphic("Q1WordGraphic", null);
                    this.InitializeAudio("Q1Syllable1Audio", Interface.Enum.AudioType.Story);
                    this.InitializeAudio("Q1Syllable2Audio", Interface.Enum.AudioType.Story);
                    this.InitializeAudio("Q1TargetWordAccented", Interface.Enum.AudioType.Story);
                    this.InitializeAudio("Q1WordAudio", Interface.Enum.AudioType.Story);
                }
            }
        }
        #endregion
    }
}
