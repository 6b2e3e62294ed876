/*
 * Drives the ShowWhatYouKnow activity under automation by overriding each of its state handlers
 * and checking that the activity reaches the states the clicks should lead to. Each override first
 * lets the automation end the run early, then runs the base state, then acts only at chosen
 * interaction numbers: it clicks the video or a word sprite, counts answers, and fails the test
 * when the state reached does not match the word clicked. State1 records which word it clicked in
 * CurrentWordSelectedCorrect, and Wrong and Correct read it back. Failures accumulate in _passed,
 * which End or ActivityComplete posts once through the posted guard. SetFlow fills the expected
 * Flow entries in the constructor, and State1 adds more in one test mode.
 */
using System;
using SelvoVel.ShowWhatYouKnow;
using Lanvania.Automation;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Factory;

namespace SelvoVel.Test_ShowWhatYouKnow
{

    /// <summary>
    /// Both attributes enable the test for these two modes, yet SetFlow and State1 also handle
    /// LogicWithErrorsMultipleSets, so that mode's branches run only when the automation reports
    /// it.
    /// </summary>
    [AutomationModeAttribute(TestModes.LogicOnly, true)]
    [AutomationModeAttribute(TestModes.LogicWithErrors, true)]
    [AutomationActivityTest]
    public class Test_ShowWhatYouKnow : ShowWhatYouKnow.ShowWhatYouKnow
    {
        /// <summary>
        /// State ids used both in the StateAttribute tags below and in the "state.interaction" Flow
        /// keys, so a key such as "3.0" stands for CorrectState at interaction 0.
        /// </summary>
        private const int InteractiveState = 1;
        private const int WrongState = 2;
        private const int CorrectState = 3;
        private const int EndState = 4;
        private const int ActivityCompleteState = 5;
        private const int StateSix = 6;
        private const int ReplayVideoStateId = 11;
        /// <summary>
        /// The reward screen is tagged with this negative id rather than a small positive one like
        /// the other states.
        /// </summary>
        private const int RewardScreenStateId = -9999;

        readonly IAutomation _automation;
        readonly ValneRex.Framework.ILogger _logger;
        /// <summary>
        /// Holds the interaction number read at the start of the last handler; -1 until any handler
        /// has run.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// Set once a final result has been posted, so End and ActivityComplete post at most once
        /// between them.
        /// </summary>
        bool posted = false;
        /// <summary>
        /// Starts true and is only ever cleared by a failed check, then passed through
        /// VerifyFlowAtEnd before posting.
        /// </summary>
        bool _passed = true;
        /// <summary>
        /// Chooses which word State1 clicks at interaction 14; true clicks test_textWords[1], false
        /// clicks test_textWords[0].
        /// </summary>
        bool SelectWrongWord = true;
        /// <summary>
        /// Set when State1 or Wrong clicks a word, and read by Wrong and Correct at interaction 0
        /// to check the state matches the word clicked.
        /// </summary>
        bool CurrentWordSelectedCorrect = false;
        /// <summary>
        /// Makes State1 click the video once before any word; State11 fails the test if it is
        /// entered while this is still false.
        /// </summary>
        bool VideoReplayed = false;
        /// <summary>
        /// Counts questions that reached Correct; its text form is the key State1 passes to
        /// GetAnswer, so the first question is looked up as "0", the third as "2".
        /// </summary>
        int _questionNum = 0;
        int correctAnswerPicked = 0;
        int incorrectAnswerPicked = 0;
        /// <summary>
        /// When true, Correct does not add to correctAnswerPicked, so a question answered wrong
        /// first is not counted as correct.
        /// </summary>
        bool incorrectFirst = false;

        public Test_ShowWhatYouKnow(ActivityDependencies dependencies, IAutomation auto,
            IProgressDotsFactory progressDotsFactory)
            : base(dependencies, progressDotsFactory)
        {
            // _automation must be assigned before SetFlow runs, because SetFlow reads TestMode and
            // Flow from it.
            _automation = auto;
            _logger = dependencies.Logger;
            _automation.SetupAutomation(this, true);
            // Builds the expected Flow entries once, after SetupAutomation has been called with
            // this activity.
            SetFlow();
        }

        [StateAttribute(InteractiveState)]
        public new void State1()
        {
            // When the automation asks to end, the base state logic and all checks are skipped and
            // LetsGo is called instead; every handler below opens this way.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            // The inner try logs exceptions from the activity itself as activity errors and still
            // runs the switch; the outer try logs exceptions from the automation's own steps
            // separately.
            try
            {
                _currentInteraction = StateManager.Interaction;

                try
                {
                    base.State1();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        {
                            // Each handler passes its state and interaction 0 to VerifyFlow, the
                            // same pairs whose keys SetFlow and case 13 add to Flow.
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            if (_automation.Script != null && (_automation.TestType & TestTypes.Sequence) != TestTypes.Sequence)
                            {
                                _logger.Info("@@@@ DEBUG @@@@ - Automation.Automation.Script NOT NULL", false);
                            }
                            else
                            {
                                _logger.Info("@@@@ DEBUG @@@@ - Automation.Automation.Script IS NULL", false);
                            }
                        }
                        break;
                    // Clearing the flag here means a question left flagged by a wrong first answer
                    // is not carried into the next question's count in Correct.
                    case 12:// make sure first answer is picked first 
                        incorrectFirst = false;
                        break;
                    case 13:
                        // Each mode sets the word choice for the question: LogicOnly always picks
                        // the correct word, LogicWithErrors always picks the wrong word first and
                        // relies on Wrong to click the correct one afterwards.
                        if (_automation.TestMode == TestModes.LogicOnly) //After State1 picks the right word just to make sure Automation Log is happy
                        {
                            SelectWrongWord = false;
                        }
                        if (_automation.TestMode == TestModes.LogicWithErrors)
                        {
                            incorrectFirst = true;
                            SelectWrongWord = true;
                        }
                        // In this mode GetAnswer decides per question, keyed by _questionNum; the
                        // Correct or Wrong state key is added to Flow only here, because SetFlow
                        // leaves both out for this mode.
                        if (_automation.TestMode == TestModes.LogicWithErrorsMultipleSets)
                        {
                            if (_automation.GetAnswer(_questionNum.ToString()) == true)
                            {
                                SelectWrongWord = false;
                                // ContainsKey keeps each key from being added a second time when
                                // several questions take the same branch.
                                if (!_automation.Flow.ContainsKey(string.Format("{0}.{1}", CorrectState, 0)))
                                {
                                    _automation.Flow.Add(string.Format("{0}.{1}", CorrectState, 0), false);
                                }
                            }
                            else
                            {
                                incorrectFirst = true;
                                SelectWrongWord = true;
                                if (!_automation.Flow.ContainsKey(string.Format("{0}.{1}", WrongState, 0)))
                                {
                                    _automation.Flow.Add(string.Format("{0}.{1}", WrongState, 0), false);
                                }
                            }
                        }
                        break;

                    case 14:
                        // Clicks are driven by the _automation.State counter: a click happens only
                        // when it is 0, the next call releases the mouse and returns it to 0.
                        // Traced: the first call clicks the video and leaves State at 1, the
                        // second releases and sets 0, the third clicks a word and sets 1, the
                        // fourth releases.
                        if (VideoReplayed && _automation.State == 0)
                        {
                            if (SelectWrongWord == true)
                            {
                                if (_automation.State == 0)
                                {
                                    _logger.Info("@@@@ DEBUG @@@@ - Clicking on Wrong Word (" + test_textWords[1].Vars["word"] + ")-(" + (test_currentQuestion + 1) + " of " + test_numberOfQuestions + ")", false);
                                    CurrentWordSelectedCorrect = false;
                                    _logger.Info("@@@@ DEBUG @@@@ - Height = (" + test_textWords[1].Height + ")", false);
                                    // The last argument is minus a quarter of the sprite height,
                                    // cast to int; for a height of 80 it is -20.
                                    _automation.Controller.ClickOnSprite(test_textWords[1], true, 0, 0, (int)-(test_textWords[1].Height / 4));
                                }
                            }
                            else
                            {
                                if (_automation.State == 0)
                                {
                                    _logger.Info("@@@@ DEBUG @@@@ - Clicking on Correct Word (" + test_textWords[0].Vars["word"] + ")-(" + (test_currentQuestion + 1) + " of " + test_numberOfQuestions + ")", false);
                                    CurrentWordSelectedCorrect = true;
                                    _logger.Info("@@@@ DEBUG @@@@ - Height = (" + test_textWords[0].Height + ")", false);
                                    _automation.Controller.ClickOnSprite(test_textWords[0], true, 0, 0, (int)-(test_textWords[0].Height / 4));
                                }
                            }
                        }
                        else if (VideoReplayed == false)
                        {
                            // Set before the click so the next call goes to the word branch even
                            // though this call still steps the State counter.
                            VideoReplayed = true;
                            _logger.Info("@@@@ DEBUG @@@@ - Clicking on Video Screen to replay video.", false);
                            _automation.Controller.ClickOnSprite(test_cloze);
                        }

                        // Setting -1 and then incrementing lands on 0, so the next call can click
                        // again after the release.
                        if (_automation.State > 0)
                        {
                            _automation.State = -1;
                            _automation.Controller.ReleaseMouseButton();
                        }
                        _automation.State++;
                        break;
                };
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        [StateAttribute(WrongState)]
        public new void Wrong()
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
                    base.Wrong();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        {
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // Counts every entry into the Wrong state, including the forced wrong
                            // picks of LogicWithErrors.
                            incorrectAnswerPicked++;
                            // Reaching Wrong right after clicking the correct word means the
                            // activity judged the answer wrongly.
                            if (CurrentWordSelectedCorrect)
                            {
                                _logger.Error("**AUTOMATION TEST FAILED** - In Wrong Answer state selecting the correct word (" + test_textWords[0].Vars["word"] + ")");
                                _passed = false;
                            }
                        }
                        break;
                    // After a wrong pick, the correct word is clicked here so the question can go
                    // on to Correct, using the same click and release cycle on _automation.State
                    // as State1.
                    case 4:
                        if (_automation.State == 0)
                        {
                            _logger.Info("@@@@ DEBUG @@@@ - Clicking on Correct Word (" + test_textWords[0].Vars["word"] + ")-(" + (test_currentQuestion + 1) + " of " + test_numberOfQuestions + ")", false);
                            // Setting this before the click lets Correct's check pass for the
                            // second attempt.
                            CurrentWordSelectedCorrect = true;
                            _logger.Info("@@@@ DEBUG @@@@ - Height = (" + test_textWords[0].Height + ")", false);
                            _automation.Controller.ClickOnSprite(test_textWords[0], true, 0, 0, (int)-(test_textWords[0].Height / 4));
                        }

                        if (_automation.State > 0)
                        {
                            _automation.State = -1;
                            _automation.Controller.ReleaseMouseButton();
                        }
                        _automation.State++;
                        break;
                };
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        [StateAttribute(CorrectState)]
        public new void Correct()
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
                    base.Correct();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        {
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // Incremented before the next question's interaction 13, so GetAnswer
                            // there reads the following question's key.
                            _questionNum++;
                            if (incorrectFirst == false)
                            {
                                correctAnswerPicked++;
                            }
                            // Reaching Correct while the last click was the wrong word means the
                            // activity accepted a wrong answer.
                            if (CurrentWordSelectedCorrect == false)
                            {
                                _logger.Error("**AUTOMATION TEST FAILED** - In Correct Answer state selecting the wrong word (" + test_textWords[1] + ")");
                                _passed = false;
                            }

                        }
                        break;
                };
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        [StateAttribute(EndState)]
        public new void End()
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
                    base.End();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        {
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        }
                    case 6:
                        // All questions must have been answered by now; with 5 questions
                        // test_currentQuestion must also be 5, otherwise the test fails.
                        if (test_currentQuestion != test_numberOfQuestions)
                        {
                            _logger.Error("**AUTOMATION TEST FAILED** - Answer count (" + test_currentQuestion + ") not equal to (" + test_numberOfQuestions + ")");
                            _passed = false;
                        }

                        // Whichever of End and ActivityComplete reaches its interaction first
                        // posts the result; a later call goes to AutomationLetsGo instead of
                        // posting again.
                        if (posted == false)
                        {
                            // The flow check gets the current _passed and its return value
                            // replaces it, so a missed Flow entry can still fail a run whose other
                            // checks passed.
                            _passed = _automation.VerifyFlowAtEnd(_passed);
                            _logger.Info("Final result: " + _passed + " TestMode: " + _automation.TestMode.ToString() + " Dataset: " + DataSet, false);
                            posted = true;
                            _automation.PostFinalResult(_passed);
                            // The per-dataset counts are logged only in this mode, where GetAnswer
                            // makes them vary between questions.
                            if (_automation.TestMode == TestModes.LogicWithErrorsMultipleSets)
                            {
                                _logger.Info("Dataset = " + DataSet + " -- Question Count = " + _questionNum + " -- Correct answer = " + correctAnswerPicked + " --- Incorrect answer = " + incorrectAnswerPicked, false);
                            }
                        }
                        else
                        {
                            _automation.AutomationLetsGo(this);
                        }
                        break;
                };
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        [StateAttribute(ActivityCompleteState)]
        public new void ActivityComplete()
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
                    base.ActivityComplete();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        {
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        }

                    case 2:
                        // Same end checks and single posting as End at interaction 6, reached here
                        // at interaction 2.
                        if (test_currentQuestion != test_numberOfQuestions)
                        {
                            _logger.Error("**AUTOMATION TEST FAILED** - Answer count (" + test_currentQuestion + ") not equal to (" + test_numberOfQuestions + ")");
                            _passed = false;
                        }

                        if (posted == false)
                        {
                            _passed = _automation.VerifyFlowAtEnd(_passed);
                            // Both lines are written only on the first post; later calls skip them
                            // and go to AutomationLetsGo.
                            _logger.Info("Final result posted", false);
                            _logger.Info("Final result: " + _passed + " TestMode: " + _automation.TestMode.ToString() + " Dataset: " + DataSet, false);
                            posted = true;
                            _automation.PostFinalResult(_passed);
                            if (_automation.TestMode == TestModes.LogicWithErrorsMultipleSets)
                            {
                                _logger.Info("Dataset = " + DataSet + " -- Question Count = " + _questionNum + " -- Correct answer = " + correctAnswerPicked + " --- Incorrect answer = " + incorrectAnswerPicked, false);
                            }
                        }
                        else
                        {
                            _automation.AutomationLetsGo(this);
                        }
                        break;
                };
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        [StateAttribute(ReplayVideoStateId)]
        public new void State11()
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
                    base.State11();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        {
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // Being in the replay state is valid only after State1 has clicked the
                            // video at interaction 14.
                            if (VideoReplayed == false)
                            {
                                _logger.Error("**AUTOMATION TEST FAILED** - In Replay Video State and shouldn't be!");
                                _passed = false;
                            }
                        }
                        break;
                };
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        [StateAttribute(RewardScreenStateId)]
        public new void RewardScreenState()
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
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    // Interaction 53 of the reward screen hands control back through
                    // AutomationLetsGo; all other interactions do nothing here.
                    case 53:
                        _automation.AutomationLetsGo(this);
                        break;
                    default:
                        break;
                };
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>
        /// Adds one "state.0" key with value false for each state the run is expected to enter,
        /// chosen by TestMode; with any other mode Flow gets no entries here.
        /// </summary>
        private void SetFlow()
        {
            // LogicOnly leaves out WrongState, since every pick is correct.
            if (_automation.TestMode == TestModes.LogicOnly)
            {
                _automation.Flow.Add(string.Format("{0}.{1}", InteractiveState, 0), false);
                _automation.Flow.Add(string.Format("{0}.{1}", CorrectState, 0), false);
                _automation.Flow.Add(string.Format("{0}.{1}", EndState, 0), false);
                _automation.Flow.Add(string.Format("{0}.{1}", ActivityCompleteState, 0), false);
                _automation.Flow.Add(string.Format("{0}.{1}", ReplayVideoStateId, 0), false);
            }
            // LogicWithErrors adds WrongState as well, since every question is answered wrong
            // first.
            if (_automation.TestMode == TestModes.LogicWithErrors)
            {
                _automation.Flow.Add(string.Format("{0}.{1}", InteractiveState, 0), false);
                _automation.Flow.Add(string.Format("{0}.{1}", WrongState, 0), false);
                _automation.Flow.Add(string.Format("{0}.{1}", CorrectState, 0), false);
                _automation.Flow.Add(string.Format("{0}.{1}", EndState, 0), false);
                _automation.Flow.Add(string.Format("{0}.{1}", ActivityCompleteState, 0), false);
                _automation.Flow.Add(string.Format("{0}.{1}", ReplayVideoStateId, 0), false);
            }
            // This mode adds StateSix and leaves out Correct and Wrong; State1 adds those two per
            // question at interaction 13.
            if (_automation.TestMode == TestModes.LogicWithErrorsMultipleSets)
            {
                _automation.Flow.Add(string.Format("{0}.{1}", InteractiveState, 0), false);
                _automation.Flow.Add(string.Format("{0}.{1}", EndState, 0), false);
                _automation.Flow.Add(string.Format("{0}.{1}", ActivityCompleteState, 0), false);
                _automation.Flow.Add(string.Format("{0}.{1}", StateSix, 0), false);
                _automation.Flow.Add(string.Format("{0}.{1}", ReplayVideoStateId, 0), false);
            }

        }
    }
}
