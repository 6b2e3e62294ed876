/*
 * Automated test version of the syllable activity: methods tagged with a State number wrap the
 * base class's state methods and, in the states that act, drive the mouse from the current test
 * mode and StateManager.Interaction. Most actions span several calls to the same state method. A
 * click is pressed on one call and released on a later call when IsProcessingClick is still true,
 * so fields such as _characterIndex, _movingSeparator and the mouse flags carry progress between
 * calls. SetFlow, run from the constructor, registers the expected state keys of the form "n.0" in
 * _automation.Flow, and some states add keys at run time. LetsGoState17 checks the recorded flow,
 * logs and posts the result, then leaves the activity.
 */
using System;
using System.Linq;
using SelvoVel.SyllableStory;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Factory;
using ValneRex.Framework;

namespace SelvoVel.Test_SyllableStory
{
    /// <summary>
    /// The four AutomationMode attributes name the modes set up for this class; the mode switches
    /// below also have branches for DataDrivenTests and NoGameRemainStationary.
    /// </summary>
    [AutomationActivityTest]
    [AutomationMode(TestModes.SpecialCases1To3, 1, true)]
    [AutomationMode(TestModes.CorrectAnswersFirst, true)]
    [AutomationMode(TestModes.IncorrectAnswersFirst, true)]
    [AutomationMode(TestModes.SpecialCases2To2, 1, true)]
    public class Test_SyllableStory : SyllableStory.SyllableStory
    {
        private readonly IAutomation _automation;
        private readonly IAutomationDetector _automationDetector;
        private readonly ILogger _logger;

        /// <summary>
        /// Copied from StateManager.Interaction at the start of every acting state method and then
        /// used to pick that call's action; it is -1 until the first such call.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// Position in test_characters for the vowel or consonant picking; reset to 0 at
        /// interaction 0 of SelectVowelsState7 and moved forward at most one per call.
        /// </summary>
        private int _characterIndex = 0;
        /// <summary>
        /// Phase of the separator drag in MoveSeparator: 0 computes the target point, 1 presses and
        /// walks the mouse there.
        /// </summary>
        private int _movingSeparator = 0;
        private bool _debug = false;
        /// <summary>
        /// Set once the final result has been posted; after that, interaction 4 of LetsGoState17
        /// leaves the activity instead of posting.
        /// </summary>
        private bool _posted = false;
        /// <summary>
        /// Starts as passed and is replaced by the value VerifyFlowAtEnd returns before it is
        /// logged and posted.
        /// </summary>
        private bool _passed = true;
        /// <summary>
        /// Current mouse position during the separator drag, first set from the point ClickOnSprite
        /// returns and then passed by ref to WalkToPoint.
        /// </summary>
        Point _beginPoint;
        Point _endPoint;
        /// <summary>
        /// Tracks whether the separator has been pressed, so MoveSeparator presses on one call and
        /// walks on the later ones.
        /// </summary>
        private bool _mousePressed = false;
        private bool _mouseWalkComplete = false;

        public Test_SyllableStory(ActivityDependencies dependencies, IAutomation automation, IAutomationDetector automationDetector, IAudioSyncHighlighterFactory audioSyncHighlighterFactory)
			: base(dependencies, audioSyncHighlighterFactory)
        {
            _automation = automation;
            _automationDetector = automationDetector;
            _logger = dependencies.Logger;
			
            // SetFlow reads _automation.TestMode and adds to _automation.Flow, so the automation
            // is set up first and SetFlow runs last.
            _automation.SetupAutomation(this, true);
            _automation.Verbose = false;

			// Step counter that LetsGoState17 moves from 0 to 3 while it verifies, logs and posts
			// the result; it starts at 0 here so that sequence begins at its first step.
			_automation.State = 0;
            
            SetFlow();
        }

        [State(1)]
        public void IntroState1()
        {
            // The base Introduction_State is handed to EmptyAutomationState with the current state
            // and interaction; this class takes no mouse action in this state.
            _automation.EmptyAutomationState(Introduction_State, StateManager.State, StateManager.Interaction);
        }

        [State(2)]
        public void BookSceneState2()
        {
            _automation.EmptyAutomationState(BookScene_State, StateManager.State, StateManager.Interaction);
        }

        [State(3)]
        public void MultipleChoiceState3()
        {
            // When the automation asks to end the activity, LetsGo is called and the base state
            // logic is skipped for this call.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            // The outer try logs errors thrown by the interaction actions below, such as a null
            // answer box or a bad index, so one failing call does not stop later calls.
            try
            {
                _currentInteraction = StateManager.Interaction;
                // automates the state
                try
                {
                    // The inner try lets the interaction switch below still run when the base
                    // state method throws.
                    MultipleChoice_State();
                }
                catch (Exception ex)
                {
                    _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                }

                // what to do for each interaction
                switch (_currentInteraction)
                {
                    case 0: // Check the flow as this interaction gets repeated
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    // Interaction 8 can be handled over several calls: if a click from an earlier
                    // call is still in progress, this call only releases it, and the answer is
                    // clicked on a later call.
                    case 8: // answermode
						if(_automation.Controller.IsProcessingClick)
						{
							_automation.Controller.ReleaseMouseButton(0, true);
							break;
						}

                        switch (_automation.TestMode)
                        {
                            case TestModes.CorrectAnswersFirst:
                                _logger.Info(@"@@@@@@@@ INFO @@@@@@@@ - All Correct: Select question d) Break it into syllables.", false);
                                _automation.Controller.ClickOnSprite(test_correctAnswer.AnswerButton, true);
                                break;
                            case TestModes.IncorrectAnswersFirst:
                            case TestModes.SpecialCases1To3:
                            case TestModes.SpecialCases2To2:
                                // The same TestMode is switched on again to choose the wrong
                                // answer: SpecialCases1To3 picks "Ignore it.", SpecialCases2To2
                                // picks "Guess the word.", and IncorrectAnswersFirst reaches the
                                // default and picks "Ask a friend.".
                                switch (_automation.TestMode)
                                {
                                    case TestModes.SpecialCases1To3:
                                        _logger.Info(@"@@@@@@@@ INFO @@@@@@@@ - Special Case 1: Select question c) Ignore It.", false);
                                        {
                                            // click on answer box c), 
                                            var answerBox = FindAnswer(test_answerBoxes, @"Ignore it.");
                                            // If no answer box contains the text, FindAnswer
                                            // returns null, and reading AnswerButton throws; the
                                            // outer catch logs that.
                                            _automation.Controller.ClickOnSprite(answerBox.AnswerButton, true);
                                            break;
                                        }
                                    case TestModes.SpecialCases2To2:
                                        _logger.Info(@"@@@@@@@@ INFO @@@@@@@@ - Special Case 2: Select question b) Guess the word.", false);
                                        {
                                            // click on answer box b), 
                                            var answerBox = FindAnswer(test_answerBoxes, @"Guess the word.");
                                            _automation.Controller.ClickOnSprite(answerBox.AnswerButton, true);
                                            break;
                                        }
                                    default:
                                        _logger.Info(@"@@@@@@@@ INFO @@@@@@@@ - All Incorrect: Select question a) Ask a friend.", false);
                                        {
                                            // click on answer box a), 
                                            var answerBox = FindAnswer(test_answerBoxes, @"Ask a friend."); 
                                            _automation.Controller.ClickOnSprite(answerBox.AnswerButton, true);
                                            break;
                                        }
                                }
                                break;
                            case TestModes.DataDrivenTests:
                                // In data-driven mode, GetAnswer for the current DataSet decides
                                // whether this run answers correctly or picks a wrong answer box.
                                if (_automation.GetAnswer(DataSet.ToString()))
                                {
                                    _logger.Info(@"@@@@@@@@ INFO @@@@@@@@ - Data Driven: Select question d) Break it into syllables.", false);
                                    _automation.Controller.ClickOnSprite(test_correctAnswer.AnswerButton, true);
                                }
                                else
                                {
                                    switch (_automation.TestMode)
                                    {
                                        case TestModes.SpecialCases1To3:
                                            _logger.Info(@"@@@@@@@@ INFO @@@@@@@@ - Data Driven/Special Case 1: Select question c) Ignore It.", false);
                                            var answerBox1 = FindAnswer(test_answerBoxes, @"Ignore it.");
                                            _automation.Controller.ClickOnSprite(answerBox1.AnswerButton, true);
                                            break;
                                        case TestModes.SpecialCases2To2:
                                            _logger.Info(@"@@@@@@@@ INFO @@@@@@@@ - Data Driven/Special Case 2: Select question b) Guess the word.", false);
                                            // click on answer box b), 
                                            var answerBox2 = FindAnswer(test_answerBoxes, @"Guess the word.");
                                            _automation.Controller.ClickOnSprite(answerBox2.AnswerButton, true);
                                            break;
                                            
                                        default:
                                            _logger.Info(@"@@@@@@@@ INFO @@@@@@@@ - Data Driven/All Incorrect: Select question a) Ask a friend.", false);
                                            // click on answer box a), 
                                            var answerBox3 = FindAnswer(test_answerBoxes, @"Ask a friend.");
                                            _automation.Controller.ClickOnSprite(answerBox3.AnswerButton, true);
                                            break;
                                    }
                                }
                                break;
                            case TestModes.NoGameRemainStationary:
                                // do nothing
                                break;
                        }
                        break;
					// Interaction 9 releases the mouse button on every call, which ends any answer
					// click still held from interaction 8.
					case 9: // Result mode
						_automation.Controller.ReleaseMouseButton(0, true);
						break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
            }
        }
        /// <summary>
        /// Returns the first box whose displayed text contains the given string (an ordinal,
        /// case-sensitive substring match), or null when no box matches.
        /// </summary>
        private AnswerBox FindAnswer(AnswerBox[] answerBoxes, string answer)
        {
            return answerBoxes.FirstOrDefault(answerBox => answerBox.AnswerText.GetText().Contains(answer));
        }

        /// <summary>
        /// Confirms the chosen answer by pressing the checkmark button at interaction 4 and
        /// releasing it on a following call.
        /// </summary>
        [State(4)]
        public void AnswerChosenState4()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
                _currentInteraction = StateManager.Interaction;
                // automates the state
                try
                {
                    AnswerChosen_State();
                }
                catch (Exception ex)
                {
                    _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                }

                // what to do for each interaction
                switch (_currentInteraction)
                {
                    case 0: // Check the flow as this interaction gets repeated
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
					case 4:
						// A held click is released first, and break stops this call there, so the
						// checkmark is pressed again only on a call where no click is in progress.
						if(_automation.Controller.IsProcessingClick)
						{
							_automation.Controller.ReleaseMouseButton(0, true);
							break;
						}
						
						_automation.Controller.ClickOnSprite(test_checkmarkButton, true);
						break;
				}           

            }
            catch (Exception ex)
            {
                _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
            }
        }

        [State(5)]
        public void CorrectAnswerChosenState5()
        {
            _automation.EmptyAutomationState(CorrectAnswerChosen_State, StateManager.State, StateManager.Interaction);
        }

        /// <summary>
        /// After a wrong pick, interaction 4 clicks the correct answer's button and releases the
        /// click on a later call.
        /// </summary>
        [State(6)]
        public void IncorrectAnswerChosenState6()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
                _currentInteraction = StateManager.Interaction;
                // automates the state
                try
                {
                    IncorrectAnswerChosen_State();
                }
                catch (Exception ex)
                {
                    _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                }

                // what to do for each interaction
                switch (_currentInteraction)
                {
                    case 0: // Check the flow as this interaction gets repeated
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 4: 
						if(_automation.Controller.IsProcessingClick)
						{
							_automation.Controller.ReleaseMouseButton(0, true);
							break;
						}
						
						_automation.Controller.ClickOnSprite(test_correctAnswer.AnswerButton, true);
						break;
				}           
            }
            catch (Exception ex)
            {
                _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
            }
        }

        [State(7)]
        public void SelectVowelsState7()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
                _currentInteraction = StateManager.Interaction;
                // automates the state
                try
                {
                    SelectVowels_State();
                }
                catch (Exception ex)
                {
                    _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                }

                // what to do for each interaction
                switch (_currentInteraction)
                {
                    case 0: // Check the flow as this interaction gets repeated
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        // Resetting here makes each pass through this state start picking from the
                        // first character.
                        _characterIndex = 0;
                        break;
                    // Each call at interaction 4 handles at most one character, so the picking
                    // spreads over as many calls as it takes to walk through test_characters.
                    case 4: // test mode
                        switch (_automation.TestMode)
                        {
                            case TestModes.CorrectAnswersFirst:
                                SelectTheVowels();
                                break;
                            case TestModes.IncorrectAnswersFirst:
                            case TestModes.SpecialCases1To3:
                            case TestModes.SpecialCases2To2:
                                SelectTheConsonants();
                                break;
                            case TestModes.DataDrivenTests:
                                // In data-driven mode a correct answer picks the vowels and a
                                // wrong one picks the consonants, the same split as the fixed
                                // modes above.
                                if (_automation.GetAnswer(DataSet.ToString()))
                                {
                                    SelectTheVowels();
                                }
                                else
                                {
                                    SelectTheConsonants();
                                }
                                break;
                            case TestModes.NoGameRemainStationary:
                                // do nothing
                                break;
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
            }
        }


        /// <summary>
        /// One step per call. For characters "b", "a", "t": call 1 skips "b" (index 1); call 2
        /// presses "a"; call 3 finds the click held, releases it and moves to index 2; call 4 skips
        /// "t" (index 3).
        /// </summary>
        private void SelectTheVowels()
        {
            if (IsVowel(test_characters[_characterIndex].Text.GetText()))
            {
                if (_automation.Controller.IsProcessingClick)
                {
                    // The index moves on only after the release, so the same character is not
                    // clicked twice.
                    _automation.Controller.ReleaseMouseButton(0, false);
                    _characterIndex++;
                }
                else
                {
                    _automation.Controller.ClickOnSprite(test_characters[_characterIndex].Text, true);
                }
            }
            else
            {
                _characterIndex++;
            }
        }

        /// <summary>
        /// Works like SelectTheVowels, but it presses the characters IsConsonant accepts and steps
        /// over the rest.
        /// </summary>
        private void SelectTheConsonants()
        {
            if (IsConsonant(test_characters[_characterIndex].Text.GetText()))
            {
                if (_automation.Controller.IsProcessingClick)
                {
                    _automation.Controller.ReleaseMouseButton(0, false);
                    _characterIndex++;
                }
                else
                {
                    _automation.Controller.ClickOnSprite(test_characters[_characterIndex].Text, true);
                }
            }
            else
            {
                _characterIndex++;
            }
        }

        [State(8)]
        public void ForcePickVowelsState8()
        {
            _automation.EmptyAutomationState(ForcePickVowels_State, StateManager.State, StateManager.Interaction);
        }
        [State(9)]
        public void AllVowelsSelectedState9()
        {
            _automation.EmptyAutomationState(AllVowelsSelected_State, StateManager.State, StateManager.Interaction);
        }
        [State(10)]
        public void DivideSyllablesState10()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
                _currentInteraction = StateManager.Interaction;
                // automates the state
                try
                {
                    DivideSyllables_State();
                }
                catch (Exception ex)
                {
                    _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                }

                // what to do for each interaction
                switch (_currentInteraction)
                {
                    case 0: // Check the flow as this interaction gets repeated
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    // Interaction 1 clears the drag flags, releases any held button and sets the
                    // phase back to 0, so the next separator drag at interaction 4 starts from
                    // scratch.
                    case 1:
                        _mouseWalkComplete = false;
                        _mousePressed = false;
						
						if(_automation.Controller.IsProcessingClick)
						{
							_automation.Controller.ReleaseMouseButton(0, true);
						}
						
                        _movingSeparator = 0;
                        break;
                    // MoveSeparator is called on every interaction-4 call and keeps its progress
                    // in _movingSeparator and the mouse flags.
                    case 4: // move the seperator
                        MoveSeparator();
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>
        /// A two-phase drag of test_separator spread over several calls: phase 0 chooses the target
        /// character's position, phase 1 presses the separator and then walks the mouse toward the
        /// target until WalkToPoint reports arrival.
        /// </summary>
        private void MoveSeparator()
        {
            switch (_movingSeparator)
            {
                case 0:
                    // test_timesThroughBookScene is used as a 1-based count here: on the first
                    // pass, entry 0 supplies the first syllable.
                    var syllable = test_data.Entries[test_timesThroughBookScene - 1].FirstSyllable;
                    if (_automation.TestMode == TestModes.CorrectAnswersFirst)
                    {
                        // The target is the character at the first syllable's length plus one; for
                        // a first syllable of length 3 that is test_characters[4].
                        _endPoint = new Point(test_characters[syllable.Length + 1].Text.X, test_characters[syllable.Length + 1].Text.Y);
                    }
                    else if (_automation.TestMode == TestModes.IncorrectAnswersFirst || _automation.TestMode == TestModes.SpecialCases1To3 || _automation.TestMode == TestModes.SpecialCases2To2)
                    {
                        // The wrong-answer modes always drop the separator at test_characters[1].
                        _endPoint = new Point(test_characters[1].Text.X, test_characters[1].Text.Y);
                    }
                    else if (_automation.TestMode == TestModes.DataDrivenTests)
                    {
                        _endPoint = _automation.GetAnswer(DataSet.ToString())
                            ? new Point(test_characters[syllable.Length + 1].Text.X, test_characters[syllable.Length + 1].Text.Y)
                            : new Point(test_characters[1].Text.X, test_characters[1].Text.Y);
                    }
                    // Phase 1 follows on the next call, in every test mode.
                    _movingSeparator = 1;
                    break;
                case 1:
			
                    if (!_mousePressed && !_mouseWalkComplete)
                    {
                        // The first call of phase 1 presses the separator and keeps the returned
                        // point as the start of the walk.
                        _beginPoint = _automation.Controller.ClickOnSprite(test_separator, true);
                        _mousePressed = true;
                    }
                    else if (_mousePressed && !_mouseWalkComplete)
                    {
                        // WalkToPoint receives _beginPoint by ref, so the position can carry over
                        // from one call to the next; the branch runs once it returns true.
                        if (_automation.Controller.WalkToPoint(ref _beginPoint, _endPoint, 5.0f, true))
                        {
                            _mouseWalkComplete = false;
                            _mousePressed = false;
							
							if(_automation.Controller.IsProcessingClick)
							{
								_automation.Controller.ReleaseMouseButton(0, true);
							}
							
                            // Going back to phase 0 means a later interaction-4 call recomputes
                            // the target and drags again.
                            _movingSeparator = 0;
                        }
                    }
                    break;
            }
        }

        [State(11)]
        public void CombineSyllablesState11()
        {
            _automation.EmptyAutomationState(CombineSyllables_State, StateManager.State, StateManager.Interaction);
        }

        [State(12)]
        public void SplitSyllablesState12()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
                _currentInteraction = StateManager.Interaction;
                // automates the state
                try
                {
                    SplitSyllables_State();
                }
                catch (Exception ex)
                {
                    _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                }

                // what to do for each interaction
                switch (_currentInteraction)
                {
                    case 0: // Check the flow as this interaction gets repeated
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        // A drag left unfinished from an earlier state is released here, and the
                        // drag state is reset so MoveSeparator starts at phase 0.
                        if (_automation.Controller.IsProcessingClick)
                        {
							_mouseWalkComplete = false;
                            _automation.Controller.ReleaseMouseButton(0, true);
                            _mousePressed = false;
                            _movingSeparator = 0;
                        }
                        break;
                    // Outside the special-case modes, interaction 6 registers the key "12.0" (from
                    // String.Format with 12) as expected; the ContainsKey check keeps it from
                    // being added twice when SetFlow has already added it for DataSet 1.
                    case 6:
                        if (_automation.TestMode != TestModes.SpecialCases1To3 && _automation.TestMode != TestModes.SpecialCases2To2)
                        {
                            if (!_automation.Flow.ContainsKey(String.Format("{0}.0", 12)))
                            {
                                _automation.Flow.Add(String.Format("{0}.0", 12), false);
                            }
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
            }
        }

        [State(13)]
        public void PlayAnimationState13()
        {
            _automation.EmptyAutomationState(PlayAnimation_State, StateManager.State, StateManager.Interaction);
        }

        [State(14)]
        public void BookSceneWithButtonsState14()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
                _currentInteraction = StateManager.Interaction;
                // automates the state
                try
                {
                    BookSceneWithButtons_State();
                }
                catch (Exception ex)
                {
                    _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                }

                // what to do for each interaction
                switch (_currentInteraction)
                {
                    case 0: // Check the flow as this interaction gets repeated
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    // At interaction 7 the correct mode answers Yes and the wrong-answer modes
                    // answer No, each pressed on one call and released on a later call.
                    case 7: // clickable region
                        if (_automation.TestMode == TestModes.CorrectAnswersFirst)
                        {
                            ClickAndReleaseYesButton();
                        }
                        else if (_automation.TestMode == TestModes.IncorrectAnswersFirst || _automation.TestMode == TestModes.SpecialCases1To3 || _automation.TestMode == TestModes.SpecialCases2To2)
                        {
                            ClickAndReleaseNoButton();
                        }
                        else if (_automation.TestMode == TestModes.DataDrivenTests)
                        {
                            // Data-driven mode has no Yes or No state in SetFlow, so the key of
                            // the state that matches the answer, "15.0" for Yes or "16.0" for No,
                            // is registered here.
                            if (_automation.GetAnswer(DataSet.ToString()))
                            {
                                ClickAndReleaseYesButton();
                                if (!_automation.Flow.ContainsKey(String.Format("{0}.0", 15)))
                                {
                                    _automation.Flow.Add(String.Format("{0}.0", 15), false);
                                }
                            }
                            else
                            {
                                ClickAndReleaseNoButton();
                                if (!_automation.Flow.ContainsKey(String.Format("{0}.0", 16)))
                                {
                                    _automation.Flow.Add(String.Format("{0}.0", 16), false);
                                }
                            }
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>
        /// Toggles by call: if a click is in progress it is released; otherwise the No button is
        /// pressed, so a full click takes two calls.
        /// </summary>
        private void ClickAndReleaseNoButton()
        {
            if (_automation.Controller.IsProcessingClick)
            {
                _automation.Controller.ReleaseMouseButton(0, true);
            }
            else
            {
                _automation.Controller.ClickOnSprite(test_noButton, true);
            }
        }

        /// <summary>
        /// Same two-call press and release as ClickAndReleaseNoButton, aimed at the Yes button.
        /// </summary>
        private void ClickAndReleaseYesButton()
        {
            if (_automation.Controller.IsProcessingClick)
            {
                _automation.Controller.ReleaseMouseButton(0, true);
            }
            else
            {
                _automation.Controller.ClickOnSprite(test_yesButton, true);
            }
        }

        [State(15)]
        public void YesChosenState15()
        {
            _automation.EmptyAutomationState(YesChosen_State, StateManager.State, StateManager.Interaction);
        }

        [State(16)]
        public void NoChosenState16()
        {
            _automation.EmptyAutomationState(NoChosen_State, StateManager.State, StateManager.Interaction);
        }

        [State(17)]
        public void LetsGoState17()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
                _currentInteraction = StateManager.Interaction;
                // automates the state
                try
                {
                    LetsGo_State();
                }
                catch (Exception ex)
                {
                    _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                }

                // what to do for each interaction
                switch (_currentInteraction)
                {
                    case 0: // Check the flow as this interaction gets repeated
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    // Each call at interaction 4 does one step. With State starting at 0, calls 1
                    // to 4 check the flow, log, post the result and set _posted; calls after that
                    // release a held click or leave the activity.
                    case 4: // Post Intentional Result
                        if (!_posted)
                        {
                            switch (_automation.State)
                            {
                                case 0:
                                    // The flow check gets the current _passed value, and its
                                    // result replaces _passed before it is logged and posted.
                                    _passed = _automation.VerifyFlowAtEnd(_passed);
                                    _automation.State++;
                                    break;
                                case 1:
                                    _logger.Info(@"Final result: " + _passed + @", TestMode: " + _automation.TestMode + @", Dataset: " + DataSet, false);
                                    _automation.State++;
                                    break;
                                case 2:
                                    _automation.PostFinalResult(_passed);
                                    _automation.State++;
                                    break;
                                case 3:
                                    _posted = true;
                                    break;
                            }
                        }
                        else
                        {
                           // Any held click is released on one call before AutomationLetsGo is
                           // called on a later call.
                           if(_automation.Controller.IsProcessingClick)
						   {
								_automation.Controller.ReleaseMouseButton(0, true);
								break;
							}
							
							_automation.AutomationLetsGo(this);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>
        /// The normal flow for this activity is rather complicated.  This method will look
        /// at the selected data set to add to the flow container.
        /// </summary>
        private void SetFlow()
        {
			//For trained (correct) test mode, the flow is: 
			if(_automation.TestMode == TestModes.CorrectAnswersFirst)
			{
				//IntroState1, BookSceneState2
				_automation.Flow.Add(String.Format("{0}.0", 1), false);
				// Keys have the form "state.0", so state 1 gives "1.0"; each is added with the
				// value false. The three mode branches are exclusive, so only one of them fills
				// Flow.
				_automation.Flow.Add(String.Format("{0}.0", 2), false);

				//Special flow if dataset = 1
				if (DataSet == 1)
				{
					//MultipleChoiceState3, AnswerChosenState4, CorrectAnswerChosenState5
					_automation.Flow.Add(String.Format("{0}.0", 3), false);
					// Only DataSet 1 expects states 3, 4, 5 and 12 from the start; for other
					// datasets in this mode, SplitSyllablesState12 adds "12.0" itself at
					// interaction 6.
					_automation.Flow.Add(String.Format("{0}.0", 4), false);
					_automation.Flow.Add(String.Format("{0}.0", 5), false);

					//SplitSyllablesState12
					_automation.Flow.Add(String.Format("{0}.0", 12), false);
				}
				//SelectVowelsState7, AllVowelsSelectedState9, DivideSyllablesState10, CombineSyllablesState11, PlayAnimationState13
				_automation.Flow.Add(String.Format("{0}.0", 7), false);
				// The correct path lists 9 right after 7; unlike the wrong-answer branch below, 8
				// is not listed.
				_automation.Flow.Add(String.Format("{0}.0", 9), false);
				_automation.Flow.Add(String.Format("{0}.0", 10), false);
				_automation.Flow.Add(String.Format("{0}.0", 11), false);
				_automation.Flow.Add(String.Format("{0}.0", 13), false);

          		
				//BookSceneWithButtonsState14, YesChosenState15, 
				_automation.Flow.Add(String.Format("{0}.0", 14), false);
				// In this mode BookSceneWithButtonsState14 clicks Yes, which matches the expected
				// 15 here.
				_automation.Flow.Add(String.Format("{0}.0", 15), false);
				
				//LetsGoState17
				_automation.Flow.Add(String.Format("{0}.0", 17), false);
				
			}
			
			//For incorrect, special cases, flow is:
			if(_automation.TestMode == TestModes.IncorrectAnswersFirst || _automation.TestMode == TestModes.SpecialCases1To3 || _automation.TestMode == TestModes.SpecialCases2To2)
			{
				//IntroState1, BookSceneState2
				_automation.Flow.Add(String.Format("{0}.0", 1), false);
				_automation.Flow.Add(String.Format("{0}.0", 2), false);

				//Special flow if dataset = 1
				if (DataSet == 1)
				{
					//MultipleChoiceState3, AnswerChosenState4, CorrectAnswerChosenState5, IncorrectAnswerChosenState6, 
					_automation.Flow.Add(String.Format("{0}.0", 3), false);
					_automation.Flow.Add(String.Format("{0}.0", 4), false);
					_automation.Flow.Add(String.Format("{0}.0", 5), false);
					// On top of the correct path's 3 to 5, the wrong-answer path with DataSet 1
					// also expects 6.
					_automation.Flow.Add(String.Format("{0}.0", 6), false);
					
					//SplitSyllablesState12
					_automation.Flow.Add(String.Format("{0}.0", 12), false);
				}
				//SelectVowelsState7, ForcePickVowelsState8, AllVowelsSelectedState9
				_automation.Flow.Add(String.Format("{0}.0", 7), false);
				// Wrong-answer runs pick consonants in state 7, and this path expects state 8
				// after it, before 9.
				_automation.Flow.Add(String.Format("{0}.0", 8), false);
				_automation.Flow.Add(String.Format("{0}.0", 9), false);

				//DivideSyllablesState10, CombineSyllablesState11, PlayAnimationState13
				_automation.Flow.Add(String.Format("{0}.0", 10), false);
				_automation.Flow.Add(String.Format("{0}.0", 11), false);
				_automation.Flow.Add(String.Format("{0}.0", 13), false);
				
				//BookSceneWithButtonsState14, NoChosenState16
				_automation.Flow.Add(String.Format("{0}.0", 14), false);
				// No is clicked in state 14 for these modes, so 16 is expected here instead of 15.
				_automation.Flow.Add(String.Format("{0}.0", 16), false);
				//LetsGoState17
				_automation.Flow.Add(String.Format("{0}.0", 17), false);
			}
			
			//if data driven is used....
			if (this._automation.TestMode == TestModes.DataDrivenTests)
			{
				//IntroState1, BookSceneState2
				_automation.Flow.Add(String.Format("{0}.0", 1), false);
				_automation.Flow.Add(String.Format("{0}.0", 2), false);

				//IncorrectAnswerChosenState6, SelectVowelsState7, ForcePickVowelsState8, AllVowelsSelectedState9
				_automation.Flow.Add(String.Format("{0}.0", 6), false);
				_automation.Flow.Add(String.Format("{0}.0", 7), false);
				_automation.Flow.Add(String.Format("{0}.0", 8), false);
				_automation.Flow.Add(String.Format("{0}.0", 9), false);

				//DivideSyllablesState10, CombineSyllablesState11, PlayAnimationState13
				_automation.Flow.Add(String.Format("{0}.0", 10), false);
				_automation.Flow.Add(String.Format("{0}.0", 11), false);
				_automation.Flow.Add(String.Format("{0}.0", 13), false);

				//BookSceneWithButtonsState14, LetsGoState17
				_automation.Flow.Add(String.Format("{0}.0", 14), false);
				_automation.Flow.Add(String.Format("{0}.0", 17), false);
			}
        }
    }
}
