/*
 * Drives the FireBall activity automatically under test. Each overridden state runs the activity's
 * own state code, then acts on the interaction step it was entered at: it finds the target and
 * distractor cards by their word, presses on one, and releases the mouse on a later step. The card
 * to press comes from the test mode (Correct, Incorrect or Alternating) or, when a script was
 * supplied, from the script's answer for the target word. SetFlow seeds the automation's Flow
 * table with the "N.0" keys expected for the mode. State16 checks that table, combines it with the
 * graying checks from States 11 and 12, and posts one final result. The card references, the
 * pressed-mouse flag and the question counter are fields shared across states, so a clicking step
 * depends on an earlier step having found the cards.
 */
namespace SelvoVel.Test_FireBall
{
    using FireBall;

    using System;
    using System.Collections.Generic;
    using Lanvania.Automation;
    using Lanvania.Automation.Interface;
    using ValneRex;
    using ValneRex.Framework;
    using ValneRex.Attributes;
    using ValneRex.Sprites;

    /// <summary>
    /// Registers the class as an automation test and declares the modes it can run in: Incorrect,
    /// Alternating with an argument of 2, and Correct.
    /// </summary>
    [AutomationActivityTest]
    [AutomationModeAttribute(TestModes.Incorrect, true)]
    [AutomationModeAttribute(TestModes.Alternating, 2, true)]
    [AutomationModeAttribute(TestModes.Correct, true)]
    public class Test_FireBall : FireBall
    {
        /// <summary>
        /// Card showing the current question's target word; set in the card-finding steps of States
        /// 2, 6, 8, 11 and 12 and pressed in the steps that follow them.
        /// </summary>
        IGraphic _correctCard;
        /// <summary>
        /// Card showing the first distractor word; found in States 2 and 8 and pressed there when a
        /// wrong answer is wanted.
        /// </summary>
        IGraphic _distractor1;
        /// <summary>
        /// Card showing the second distractor word; found in State 11, where it must still be
        /// active, and pressed there for a wrong answer.
        /// </summary>
        IGraphic _distractor2;
        readonly IAutomation _automation;
        readonly ILogger _logger;
        readonly IAutomationDetector _automationDetector;
        /// <summary>
        /// Interaction number read from StateManager before the base state runs; it is -1 until the
        /// first tracked state is entered.
        /// </summary>
        int _currentInteraction = -1;
        /// <summary>
        /// One-based count of answered questions, raised on each release in States 8, 11 and 12;
        /// Alternating mode answers correctly while it is at most 4, so from the fifth question on
        /// it picks a distractor.
        /// </summary>
        int _questionNumber = 1;
        /// <summary>
        /// Answer chosen in State8 step 10 and used by the press in step 11, since the choice and
        /// the press happen on different calls.
        /// </summary>
        bool _correctClick = true;

        /// <summary>
        /// Set on the first entry into State16 step 5 so the final result is posted only once;
        /// later entries just continue the run.
        /// </summary>
        bool posted = false;
        /// <summary>
        /// Overall pass flag: cleared by any failed gray check in States 11 and 12, then combined
        /// with the flow check in State16.
        /// </summary>
        bool _passed = true;
        /// <summary>
        /// True when no simulated press is outstanding; pressing steps act only while it is true
        /// and releasing steps only while it is false, which keeps press and release paired across
        /// calls.
        /// </summary>
        bool _mouseReleased = true;

        /// <summary>
        /// Script from the automation; it is non-null only when a script exists and the test type
        /// lacks the Sequence flag, and then it drives the pressing steps whenever none of the
        /// three test modes matched.
        /// </summary>
        Dictionary<string, object> listScriptString = null;

        /// <summary>
        /// Order matters: the automation is bound to this activity and its state reset to 0 before
        /// the script is read and the expected flow is built.
        /// </summary>
        public Test_FireBall(ActivityDependencies dependencies, IAutomation auto, IAutomationDetector automationDetector)
            : base(dependencies)
        {
            this._automation = auto;
            this._logger = dependencies.Logger;
            this._automation.SetupAutomation(this, true);
            this._automationDetector = automationDetector;
            this._automation.State = 0;
            SetupScripting();
            SetFlow();
        }

        #region Automation State Methods

        /// <summary>
        /// States with nothing to automate pass the base implementation, together with the current
        /// state and interaction, to EmptyAutomationState.
        /// </summary>
        [State(1)]
        public new void State1()
        {
            _automation.EmptyAutomationState(base.State1,
                                    StateManager.State,
                                    StateManager.Interaction);
        }
        
        /// <summary>
        /// Answers the first kind of question: step 17 finds the target and first-distractor cards,
        /// step 18 presses on one of them, and step 19 releases.
        /// </summary>
        [State(2)]
        public new void State2()
        {
            // When the automation reports that the run should end, the activity moves on and the
            // base state is skipped.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
                // Read before the base call so the switch keys on the step this call was entered
                // at, not on anything the base state leaves in StateManager.
                _currentInteraction = StateManager.Interaction;
                // A failure in the activity's own state code is logged as an activity error, and
                // the automation steps below still run; failures in the automation code go to the
                // outer handler.
                try
                {
                    base.State2();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        // Step 0 of every tracked state reports the state with interaction 0 to
                        // VerifyFlow, which matches the "N.0" form of the keys put in Flow.
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 17:
                        // Only the card set now showing is searched; each card's Vars dictionary
                        // holds its word under "word", compared with the target and the first
                        // distractor, and a card matching neither leaves the fields unchanged.
                        foreach (IGraphic card in (ShowingBlueCards ? BlueCards : RedCards))
                        {
                            string word = ((IText)((Dictionary<string, object>)card.Vars)["word"]).GetText();
                            if (word.Equals(CurrentQuestion.TargetWord.GetText()))
                                _correctCard = card;
                            else if (((IText)((Dictionary<string, object>)card.Vars)["word"]).GetText().Equals(CurrentQuestion.DistractorWords[0].GetText()))
                                _distractor1 = card;
                        }
                        break;
                    case 18:
                        // Pressing only while no press is outstanding keeps a repeated step 18
                        // from pressing twice.
                        if (_mouseReleased)
                        {
                            if (_automation.TestMode == TestModes.Correct)
                                _automation.Controller.ClickOnSprite(_correctCard);
                            else if (_automation.TestMode == TestModes.Incorrect)
                                _automation.Controller.ClickOnSprite(_distractor1);
                            else if (_automation.TestMode == TestModes.Alternating)
                            {
                                // Example: _questionNumber is 1 to 4 for the first four questions,
                                // so those get the target card; once it reaches 5 the distractor
                                // is pressed.
                                if (_questionNumber <= 4)
                                    _automation.Controller.ClickOnSprite(_correctCard);
                                else
                                    _automation.Controller.ClickOnSprite(_distractor1);
                            }
                            else if (listScriptString != null)
                            {
                                // Scripted run: GetAnswer on the target word decides whether this
                                // question is answered right; a right answer adds "4.0" to Flow
                                // and a wrong one "3.0", each only if it is missing, so a repeat
                                // of the question adds no key twice.
                                if (_automation.GetAnswer(CurrentQuestion.TargetWord.GetText()))
                                {
                                    if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 4)))
                                        _automation.Flow.Add(string.Format("{0}.0", 4), false);
                                    _automation.Controller.ClickOnSprite(_correctCard);
                                }
                                else
                                {
                                    if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 3)))
                                        _automation.Flow.Add(string.Format("{0}.0", 3), false);
                                    _automation.Controller.ClickOnSprite(_distractor1);
                                }
                            }
                            // The flag is cleared even when no branch pressed, so step 19 still
                            // calls ReleaseMouseButton in that case.
                            _mouseReleased = false;
                        }
                        break;
                    case 19:
                        // Releases only a press made in step 18 and readies the flag for the next
                        // question; _questionNumber is not raised in this state.
                        if (!_mouseReleased)
                        {
                            _automation.Controller.ReleaseMouseButton();
                            _mouseReleased = true;
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }
        

        [State(3)]
        public new void State3()
        {
            _automation.EmptyAutomationState(base.State3,
                                    StateManager.State,
                                    StateManager.Interaction);
        }

        [State(4)]
        public new void State4()
        {
            _automation.EmptyAutomationState(base.State4,
                                    StateManager.State,
                                    StateManager.Interaction);
        }

        [State(5)]
        public new void State5()
        {
            _automation.EmptyAutomationState(base.State5,
                                    StateManager.State,
                                    StateManager.Interaction);
        }

        /// <summary>
        /// Answers a question where only the target card is pressed: step 8 finds it, and step 9
        /// presses on one call and releases on the next, whatever the test mode.
        /// </summary>
        [State(6)]
        public new void State6()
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
                    base.State6();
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
                    case 8:
                        foreach (IGraphic card in (ShowingBlueCards ? BlueCards : RedCards))
                        {
                            string word = ((IText)((Dictionary<string, object>)card.Vars)["word"]).GetText();
                            if (word.Equals(CurrentQuestion.TargetWord.GetText()))
                                _correctCard = card;
                        }
                        break;
                    case 9:
                        // Step 9 toggles: a call with no press outstanding presses the target, and
                        // the next call releases it.
                        if (_mouseReleased)
                        {
                            _automation.Controller.ClickOnSprite(_correctCard);
                            _mouseReleased = false;
                        }
                        else
                        {
                            // This debug line is written only when the automation is verbose.
                            if (_automation.Verbose)
                                _logger.Debug("in mouse release");
                            _automation.Controller.ReleaseMouseButton();
                            _mouseReleased = true;
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        [State(7)]
        public new void State7()
        {
            _automation.EmptyAutomationState(base.State7,
                                    StateManager.State,
                                    StateManager.Interaction);
        }

        /// <summary>
        /// Chooses the answer and presses in separate steps: step 10 finds the cards and sets
        /// _correctCard and _correctClick, step 11 presses or releases, and step 12 releases a
        /// press still outstanding; each release raises _questionNumber.
        /// </summary>
        [State(8)]
        public new void State8()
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
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 10:
                        foreach (IGraphic card in (ShowingBlueCards ? BlueCards : RedCards))
                        {
                            string word = ((IText)((Dictionary<string, object>)card.Vars)["word"]).GetText();
                            if (word.Equals(CurrentQuestion.TargetWord.GetText()))
                                _correctCard = card;
                            else if (word.Equals(CurrentQuestion.DistractorWords[0].GetText()))
                                _distractor1 = card;
                        }
                        // Same mode rules as State2: Correct is always right, Incorrect always
                        // wrong, and Alternating right for questions 1 to 4.
                        if (_automation.TestMode == TestModes.Correct)
                            _correctClick = true;
                        else if (_automation.TestMode == TestModes.Incorrect)
                            _correctClick = false;
                        else if (_automation.TestMode == TestModes.Alternating)
                        {
                            if (_questionNumber <= 4)
                                _correctClick = true;
                            else
                                _correctClick = false;
                        }
                        else if (listScriptString != null)
                        {
                            // Scripted answers record the flow they lead to: a right answer adds
                            // "10.0"; a wrong one adds "9.0", "11.0", "12.0", "13.0" and "14.0"
                            // together, guarded by the check on "9.0" alone.
                            if (_automation.GetAnswer(CurrentQuestion.TargetWord.GetText()))
                            {
                                _correctClick = true;
                                if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 10)))
                                    _automation.Flow.Add(string.Format("{0}.0", 10), false);
                            }
                            else
                            {
                                _correctClick = false;
                                if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 9)))
                                {
                                    _automation.Flow.Add(string.Format("{0}.0", 9), false);
                                    _automation.Flow.Add(string.Format("{0}.0", 11), false);
                                    _automation.Flow.Add(string.Format("{0}.0", 12), false);
                                    _automation.Flow.Add(string.Format("{0}.0", 13), false);
                                    _automation.Flow.Add(string.Format("{0}.0", 14), false);
                                }
                            }
                        }
                        break;
                    case 11:
                        if (_mouseReleased)
                        {
                            if (_correctClick)
                                _automation.Controller.ClickOnSprite(_correctCard);
                            else
                                _automation.Controller.ClickOnSprite(_distractor1);
                            _mouseReleased = false;
                        }
                        else
                        {
                            _automation.Controller.ReleaseMouseButton();
                            _mouseReleased = true;
                            // Counting on release rather than on press means a question counts
                            // only once its press has completed.
                            _questionNumber++;
                        }
                        break;
                    // Handles a press from step 11 that is still down when step 12 comes, so the
                    // release and the count still happen exactly once.
                    case 12:
                        if (!_mouseReleased)
                        {
                            _automation.Controller.ReleaseMouseButton();
                            _mouseReleased = true;
                            _questionNumber++;
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        [State(9)]
        public new void State9()
        {
            _automation.EmptyAutomationState(base.State9,
                                    StateManager.State,
                                    StateManager.Interaction);
        }

        [State(10)]
        public new void State10()
        {
            _automation.EmptyAutomationState(base.State10,
                                    StateManager.State,
                                    StateManager.Interaction);
        }

        /// <summary>
        /// After a wrong answer, checks which cards are grayed and presses again: step 10 expects
        /// the first distractor grayed and the second still active, step 11 presses or releases,
        /// and step 12 releases if a press is still outstanding.
        /// </summary>
        [State(11)]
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
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 10:
                        foreach (IGraphic card in (ShowingBlueCards ? BlueCards : RedCards))
                        {
                            string word = ((IText)((Dictionary<string, object>)card.Vars)["word"]).GetText();
                            // The question's words are read again for each card, and the indexes 0
                            // and 1 need at least two distractor words.
                            string targetWord = this.CurrentQuestion.TargetWord.GetText();
                            string distWord1 = this.CurrentQuestion.DistractorWords[0].GetText();
                            string distWord2 = this.CurrentQuestion.DistractorWords[1].GetText();
                            if (word.Equals(targetWord))
                            {
                                _correctCard = card;
                            }
                            else if (word.Equals(distWord1))
                            {
                                // A failed check logs an error and clears _passed but does not
                                // stop the run; the result shows up in State16.
                                if (!card.IsGrayed)
                                {
                                    _logger.Error("Test FAILED 11.10.1 - (" + word + ") word should be grayed and wasn't.");
                                    _passed = false;
                                }
                            }
                            else if (word.Equals(distWord2))
                            {
                                if (card.IsGrayed)
                                {
                                    _logger.Error("Test FAILED 11.10.1 - (" + word + ") word should not be grayed and is.");
                                    _passed = false;
                                }
                                _distractor2 = card;
                            }
                        }
                        break;
                    case 11:
                        if (_mouseReleased)
                        {
                            // Wrong answers here press the second distractor, since the first is
                            // expected to be grayed.
                            if (_automation.TestMode == TestModes.Correct)
                                _automation.Controller.ClickOnSprite(_correctCard);
                            else if (_automation.TestMode == TestModes.Incorrect)
                                _automation.Controller.ClickOnSprite(_distractor2);
                            else if (_automation.TestMode == TestModes.Alternating)
                            {
                                if (_questionNumber <= 4)
                                    _automation.Controller.ClickOnSprite(_correctCard);
                                else
                                    _automation.Controller.ClickOnSprite(_distractor2);
                            }
                            else if (listScriptString != null)
                            {
                                if (_automation.GetAnswer(CurrentQuestion.TargetWord.GetText()))
                                {
                                    _automation.Controller.ClickOnSprite(_correctCard);
                                }
                                else
                                {
                                    // A scripted wrong answer adds "12.0" to Flow if it is
                                    // missing; a right one adds nothing here.
                                    if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 12)))
                                        _automation.Flow.Add(string.Format("{0}.0", 12), false);
                                    _automation.Controller.ClickOnSprite(_distractor2);
                                }
                            }
                            _mouseReleased = false;
                        }
                        else
                        {
                            _automation.Controller.ReleaseMouseButton();
                            _mouseReleased = true;
                            _questionNumber++;
                        }
                        break;
                    case 12:
                        if (!_mouseReleased)
                        {
                            _automation.Controller.ReleaseMouseButton();
                            _mouseReleased = true;
                            _questionNumber++;
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>
        /// Checks that both distractors are grayed, leaving only the target active, then presses
        /// and releases the target in step 9 whatever the mode; step 10 releases a press still
        /// outstanding.
        /// </summary>
        [State(12)]
        public new void State12()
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
                    base.State12();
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
                    case 8:
                        foreach (IGraphic card in (ShowingBlueCards ? BlueCards : RedCards))
                        {
                            string word = ((IText)((Dictionary<string, object>)card.Vars)["word"]).GetText();
                            string targetWord = this.CurrentQuestion.TargetWord.GetText();
                            string distWord1 = this.CurrentQuestion.DistractorWords[0].GetText();
                            string distWord2 = this.CurrentQuestion.DistractorWords[1].GetText();
                            if (word.Equals(targetWord))
                            {
                                _correctCard = card;
                            }
                            else
                            {
                                // Both distractor tests run on each card that is not the target,
                                // and each logs its own failure code.
                                if (word.Equals(distWord1))
                                {
                                    if (!card.IsGrayed)
                                    {
                                        _logger.Error("Test FAILED 12.8.1 - (" + ((IText)((Dictionary<string, object>)card.Vars)["word"]).GetText() + ") word should be grayed and wasn't.");
                                        _passed = false;
                                    }
                                }
                                if (word.Equals(distWord2))
                                {
                                    if (!card.IsGrayed)
                                    {
                                        _logger.Error("Test FAILED 12.8.2 -(" + ((IText)((Dictionary<string, object>)card.Vars)["word"]).GetText() + ") word should be grayed and wasn't.");
                                        _passed = false;
                                    }
                                }
                            }
                        }
                        break;
                    case 9:
                        if (_mouseReleased)
                        {
                            _automation.Controller.ClickOnSprite(_correctCard);
                            _mouseReleased = false;
                        }
                        else
                        {
                            _automation.Controller.ReleaseMouseButton();
                            _mouseReleased = true;
                            _questionNumber++;
                        }
                        break;
                    case 10:
                        if (!_mouseReleased)
                        {
                            _automation.Controller.ReleaseMouseButton();
                            _mouseReleased = true;
                            _questionNumber++;
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        [State(13)]
        public new void State13()
        {
            _automation.EmptyAutomationState(base.State13,
                                    StateManager.State,
                                    StateManager.Interaction);
        }

        [State(14)]
        public new void State14()
        {
            _automation.EmptyAutomationState(base.State14,
                                    StateManager.State,
                                    StateManager.Interaction);
        }

        [State(15)]
        public new void State15()
        {
            _automation.EmptyAutomationState(base.State15,
                                    StateManager.State,
                                    StateManager.Interaction);
        }

        /// <summary>
        /// Ends the run at step 5; the other steps only run the base state and the step-0 flow
        /// report.
        /// </summary>
        [State(16)]
        public new void State16()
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
                    base.State16();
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
                        // On first entry, VerifyFlowAtEnd takes the gray-check result and returns
                        // the final pass flag, which is logged with the mode and dataset and then
                        // posted.
                        if (!posted)
                        {
                            posted = true;

                            _passed = _automation.VerifyFlowAtEnd(_passed);
                            _logger.Info("Final result: " + _passed + " TestMode: " + _automation.TestMode + " Dataset: " + DataSet, false);
                            _automation.PostFinalResult(_passed);

                            // Mastery score data is set only outside GUI mode, and only for a
                            // dataset listed in Test_scoredDatasets or when Test_scoreAll is set.
                            if (!_automationDetector.IsGUIMode)
                            {
                                if (Test_scoredDatasets.Contains(DataSet) || Test_scoreAll)
                                {
                                    SetMasteryScoresData(Test_masteryScoresData);
                                }
                            }
                        }
                        else
                        {
                            // Any later entry into step 5 only asks the automation to advance the
                            // activity.
                            _automation.AutomationLetsGo(this);
                        }

                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }




        [State(100)]
        public new void State100()
        {
            _automation.EmptyAutomationState(base.State100,
                                    StateManager.State,
                                    StateManager.Interaction);
        }
        #endregion

        #region Setup Automation Methods

        /// <summary>
        /// Takes the automation's script only for test types without the Sequence flag; otherwise
        /// listScriptString stays null and the pressing steps never use scripted answers.
        /// </summary>
        private void SetupScripting()
        {

            // The bitwise test isolates the Sequence flag, so a test type that combines Sequence
            // with other flags also skips the script.
            if (_automation.Script != null && (_automation.TestType & TestTypes.Sequence) != TestTypes.Sequence)
            {
                _logger.Info("@@@@ DEBUG @@@@ - Automation.Atuomation.Script NOT NULL", false);
                listScriptString = _automation.Script;
            }
            else
                _logger.Info("@@@@ DEBUG @@@@ - Automation.Atuomation.Script IS NULL", false);

            if (listScriptString != null)
            {
                // The count is logged only when above 1; an empty or single-entry script is still
                // kept and used.
                if (listScriptString.Count > 1)
                {
                    _logger.Info("@@@@ DEBUG @@@@ - listScriptString.Count = (" + listScriptString.Count + ")", false);
                }
            }
            else
            {
                _logger.Info("**** DEBUG **** listScriptString = null", false);
            }
        }

        /// <summary>
        /// Builds the expected flow as "N.0" keys, e.g. 4 gives "4.0", each added with false.
        /// States 1, 2, 5 to 8, 15, 16 and 100 are added in every mode; Incorrect adds 3, 9 and 11
        /// to 14, Correct adds 4 and 10, and Alternating adds 4, 9 and 10 to 14. A scripted run
        /// matches none of these modes and gets its extra keys as answers are chosen.
        /// </summary>
        private void SetFlow()
        {
            // Clearing first drops any keys left from before, so the Add calls after it start from
            // an empty table.
            _automation.Flow.Clear();
            _automation.Flow.Add(string.Format("{0}.0", 1), false);
            _automation.Flow.Add(string.Format("{0}.0", 2), false);
            _automation.Flow.Add(string.Format("{0}.0", 5), false);
            _automation.Flow.Add(string.Format("{0}.0", 6), false);
            _automation.Flow.Add(string.Format("{0}.0", 7), false);
            _automation.Flow.Add(string.Format("{0}.0", 8), false);

            _logger.Info("@@@ DEBUG @@@ Mode: " + _automation.TestMode, false);

            if (_automation.TestMode == TestModes.Incorrect)
            {
                _logger.Info("@@@ DEBUG @@@ Adding States 3, 9, and 11-14 to Flow", false);
                _automation.Flow.Add(string.Format("{0}.0", 3), false);
                _automation.Flow.Add(string.Format("{0}.0", 9), false);
                _automation.Flow.Add(string.Format("{0}.0", 11), false);
                _automation.Flow.Add(string.Format("{0}.0", 12), false);
                _automation.Flow.Add(string.Format("{0}.0", 13), false);
                _automation.Flow.Add(string.Format("{0}.0", 14), false);
            }
            else if (_automation.TestMode == TestModes.Correct)
            {
                _logger.Info("@@@ DEBUG @@@ Adding States 4 and 10 to Flow", false);
                _automation.Flow.Add(string.Format("{0}.0", 4), false);
                _automation.Flow.Add(string.Format("{0}.0", 10), false);
            }
            else if (_automation.TestMode == TestModes.Alternating)
            {
                _automation.Flow.Add(string.Format("{0}.0", 4), false);
                _automation.Flow.Add(string.Format("{0}.0", 9), false);
                _automation.Flow.Add(string.Format("{0}.0", 10), false);
                _automation.Flow.Add(string.Format("{0}.0", 11), false);
                _automation.Flow.Add(string.Format("{0}.0", 12), false);
                _automation.Flow.Add(string.Format("{0}.0", 13), false);
                _automation.Flow.Add(string.Format("{0}.0", 14), false);
            }

            _automation.Flow.Add(string.Format("{0}.0", 15), false);
            _automation.Flow.Add(string.Format("{0}.0", 16), false);
            _automation.Flow.Add(string.Format("{0}.0", 100), false);
        }

        #endregion
    }
}
