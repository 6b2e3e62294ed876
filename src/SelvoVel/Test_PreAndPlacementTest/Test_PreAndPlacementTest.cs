/*
 * Drives the pre- and placement test activity by simulated mouse input and checks the score the
 * activity reports against the score the automation expects. State1 is written so that each call
 * performs at most one input step and then returns, relying on later calls to continue.
 * Interaction 0 loads any answer script. Interaction 4 resets per-question state and works out a
 * reading delay. Interaction 5 closes a pop-up, picks and clicks answers for single-choice,
 * excerpt-text, drag-to-order or syllable-count questions, presses the check button and releases
 * the mouse. The fields _mouseReleased, _startTime and _answerFound act as a handshake between
 * calls. State2 compares the correct counts, and SetResult decides per question whether the answer
 * should be right.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using QuaviTix;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.Sprites;
using ValneRex.Static;
using ValneRex.Attributes;
using ValneRex.Enum;
using SelvoVel.PreAndPlacementTest;

namespace SelvoVel.Test_PreAndPlacementTest
{
    /// <summary>
    /// Registers the class as an automation activity test that can run in the all-correct and
    /// all-wrong no-skip modes.
    /// </summary>
    [AutomationActivityTest]
    [AutomationMode(ValneRex.Attributes.TestModes.AllCorrectNoSkipAll, true)]
    [AutomationMode(ValneRex.Attributes.TestModes.AllWrongNoSkipAll, true)]

    public class Test_PreAndPlacementTest : PreAndPlacementTest.PreAndPlacementTest
    {
        /// <summary>
        /// Button index passed to every press check and release call on the automation controller.
        /// </summary>
        private const int LeftMouseButton = 0;

        /// <summary>
        /// The value -1 marks the interaction, chosen answer and correct answer as not yet set.
        /// </summary>
        private int _currentInteraction = -1;
        private int _currentAnswer = -1;
        private int _correctAnswer = -1;
        /// <summary>
        /// Number of answers the automation expects the activity to score as correct. State2
        /// compares it with test_testResults.NumberCorrect.
        /// </summary>
        private int _answeredCorrectNum = 0;
        /// <summary>
        /// Reset to 0 for each question and raised to 1 at most once, when a single-answer question
        /// is first answered wrongly on purpose.
        /// </summary>
        private int _numOfIncorrectsAttempts;
        /// <summary>
        /// Position in the sweep over visible options or excerpt choices. ClickItem and
        /// ClickOnItemByPoint advance it only after a held press is released, and dismissing a
        /// pop-up steps it back by one.
        /// </summary>
        private int _answerOptionIndex = 0;
        /// <summary>
        /// Counts SetResult calls in mixed modes, so that the first N questions of some data sets
        /// are answered correctly.
        /// </summary>
        private int _mixedCounter = 0;
        /// <summary>
        /// Slot in the drag-to-order list that the next dragged item goes to. It is reset to 0 when
        /// the check button is clicked.
        /// </summary>
        private int _currentOrderIndex = 0;
        /// <summary>
        /// Shared timestamp for every wait in this class: pop-up reading time, the delay before
        /// answering, hold time before release and the check-button delay.
        /// </summary>
        private DateTime _startTime;
        private readonly IDateTime _dateTime;
        private readonly IAutomation _automation;
        private readonly ILogger _logger;
        private readonly IAutomationDetector _automationDetector;

        /// <summary>
        /// True while no automated press is outstanding. A new answer or check click starts only
        /// when it is true, and the release branch sets it back to true.
        /// </summary>
        private bool _mouseReleased = true;
        /// <summary>
        /// Once true, no further answer is selected for the question, so the next step is the check
        /// button.
        /// </summary>
        private bool _answerFound = false;
        /// <summary>
        /// Pop-up flags: _clearedPopUp records that the close button was pressed and released, and
        /// _doneWithPopUpWait records that the reading time after that has passed.
        /// </summary>
        private bool _doneWithPopUpWait = false;
        private bool _clearedPopUp = false;
        /// <summary>
        /// Set once the second passage button has been pressed and released, so later passes go
        /// straight to OnMoveOnButton.
        /// </summary>
        private bool _pressedButton2 = false;
        private bool _hasPassage;
        /// <summary>
        /// True when the current drag-to-order step made no press, either because the item already
        /// sits in its slot or because no drag is running, so the step leaves the mouse marked as
        /// released.
        /// </summary>
        private bool _skipDragToOrderItem = true;
        /// <summary>
        /// Marks the outstanding press as the check button, so the release branch releases it at
        /// once without walking or waiting.
        /// </summary>
        private bool _clickingCheckBox = false;
        /// <summary>
        /// _passed holds the result to post, and _posted makes sure State2 posts only once.
        /// </summary>
        private bool _passed = true;
        private bool _posted = false;
        /// <summary>
        /// Indices of options whose Vars["Correct"] is true. More than one entry selects the
        /// multi-answer path.
        /// </summary>
        private List<int> _listOfCorrectAnswers;
        /// <summary>
        /// Choices read from the excerpt text. They are indexed by _answerOptionIndex in the sweep
        /// and by _currentAnswer when answering.
        /// </summary>
        private List<string> _textExerptOptions;
        /// <summary>
        /// Answer script taken from the automation. When it is not null, SetResult asks
        /// _automation.GetAnswer for each question id instead of using the mixed-mode counters.
        /// </summary>
        private Dictionary<string, object> _listScriptString = null;
        private int _passageWordCount = 0;
        /// <summary>
        /// Milliseconds to wait after the pop-up closes, derived from the passage word count in
        /// interaction 4.
        /// </summary>
        private int _timerDuration = 0;
        /// <summary>
        /// Position in _listOfCorrectAnswers for the multi-answer path, advanced by one per answer
        /// step.
        /// </summary>
        private int _correctAnswerIndex = 0;
        /// <summary>
        /// Makes sure the correct-answer list is built only once per question, after the player
        /// options exist.
        /// </summary>
        private bool _answersCollected;
        /// <summary>
        /// Start and end of the current drag. _fromPoint is the press location returned by
        /// ClickOnSprite and is moved toward _toPoint by WalkToPoint.
        /// </summary>
        private Point _fromPoint;
        private Point _toPoint;
        /// <summary>
        /// Syllable-count state. The question takes _buttonsToPressCount presses, counted in
        /// _numberOfButtonsClicked, and _syllableCountSelected is set when they are done.
        /// </summary>
        private bool _isSyllableCountQuestion;
        private int _numberOfButtonsClicked;
        private int _buttonsToPressCount;
        private bool _syllableCountSelected;
        /// <summary>
        /// Once set for an introduction layout, State2 skips its comparison of the correct counts.
        /// </summary>
        private bool _isSyllableCountIntroduction;

        /// <summary>
        /// Passes the shared dependencies to the base activity and registers this instance with the
        /// automation. SetFlow runs last because it adds entries to _automation.Flow.
        /// </summary>
        public Test_PreAndPlacementTest(ActivityDependencies dependencies, IAutomation auto, IDateTime dateTime, IPreviousActivityData previousActivityData, IAutomationDetector automationDetector, IVerticalScrollPaneFactory scrollPaneFactory, ISelectableTextFactory selectableTextFactory, IDragToOrderFactory dragToOrderFactory)
            : base(dependencies, dateTime, previousActivityData, scrollPaneFactory, selectableTextFactory, dragToOrderFactory)
        {
            _automation = auto;
            _logger = dependencies.Logger;
            _dateTime = dateTime;
            _automation.SetupAutomation(this, true);
            _automationDetector = automationDetector;
            SetFlow();
        }

        /// <summary>
        /// Runs the activity's own step through RunTest, then the automation step for the current
        /// interaction.
        /// </summary>
        [State(1)]
        public void State1()
        {
            // When the automation asks to end the activity, control is handed over through LetsGo
            // and no input is simulated.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                // The interaction is captured before RunTest, so the switch below acts on the
                // interaction this call started in.
                _currentInteraction = StateManager.Interaction;
                try
                {
                    // Exceptions from the activity step are logged as activity errors and do not
                    // stop the automation step. Errors in the automation step are caught by the
                    // outer handler and logged as automation errors.
                    RunTest();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        // Records this state and interaction for checking the flow.
                        _automation.VerifyFlow(base.StateManager.State, _currentInteraction);
                        // Turns off the utility bar if it is showing before the test starts.
                        if (UtilBar.IsShowing == true)
                        {
                            _logger.Info("**** DEBUG **** - Disable the UtilBar!");
                            UtilBar.Disable();
                        }
                        // The script is used only when the test type lacks the Sequence flag.
                        // Otherwise _listScriptString stays null and SetResult falls back to the
                        // test mode or the counters.
                        if (_automation.Script != null && (_automation.TestType & TestTypes.Sequence) != TestTypes.Sequence)
                        {
                            _logger.Info("@@@@ DEBUG @@@@ - Automation.Atuomation.Script NOT NULL");
                            _listScriptString = _automation.Script;
                        }
                        else
                            _logger.Info("@@@@ DEBUG @@@@ - Automation.Atuomation.Script IS NULL");
 

                        if (_listScriptString != null)
                        {
                            // The script size is logged only when it has more than one entry.
                            if (_listScriptString.Count > 1)
                            {
                                _logger.Info("@@@@ DEBUG @@@@ - listScriptString.Count = (" + _listScriptString.Count() + ")");
                            }
                        }
                        else
                            _logger.Info("**** DEBUG **** listScriptString = null");

                        break;
                    // Start of a new question: clears the pop-up and answer state and restarts the
                    // timer for the following interaction-5 steps.
                    case 4:
                        _doneWithPopUpWait = false;
                        _clearedPopUp = false;
                        // Check if current question a passage question if so get the total passage text

                        if (test_currentQuestionNum < test_testQuestions.Count)
                        {
                            // A passage counts only if it exists and its text has non-whitespace
                            // characters.
                            _hasPassage = test_testQuestions[test_currentQuestionNum].TestPassage != null && !string.IsNullOrEmpty(test_testQuestions[test_currentQuestionNum].TestPassage.Text) && !string.IsNullOrEmpty(test_testQuestions[test_currentQuestionNum].TestPassage.Text.Trim());
                            // Words are counted by splitting on single spaces, so "the cat sat"
                            // gives 3 and double spaces add empty entries. In the expression for
                            // _timerDuration, the +1000 applies only to the inner choice: under 20
                            // words gives 1500 ms, 20 to 49 words gives 6000 ms, and 50 or more
                            // gives 11000 ms. When the question index is out of range, the
                            // previous values stay in place.
                            _passageWordCount = _hasPassage ? base.test_testQuestions[test_currentQuestionNum].TestPassage.Text.Split(' ').Length : 0;

                            // Account for passage word count and time needed to read the passage

                            _timerDuration = (_passageWordCount < 20 ? 1500 : (_passageWordCount < 50 ? 5000 : 10000) + 1000);
                        }

                        // Check if current question is "SyllableCount" Question

                        if (test_currentQuestionNum < test_testQuestions.Count)
                        {
                            // Any layout containing "SyllableCount", including
                            // "SyllableCountIntroduction", switches to syllable mode and zeroes
                            // its counters. Other layouts clear the mode.
                            if (test_testQuestions[test_currentQuestionNum].Layout.Contains("SyllableCount"))
                            {
                                _syllableCountSelected = false;
                                _isSyllableCountQuestion = true;
                                _numberOfButtonsClicked = 0;
                                _buttonsToPressCount = 0;
                                // An introduction layout is tracked separately because in wrong
                                // modes it still presses correct+1 buttons, and State2 skips the
                                // count check for it.
                                if (test_testQuestions[test_currentQuestionNum].Layout.Contains("SyllableCountIntroduction"))
                                {
                                    _isSyllableCountIntroduction = true;
                                }
                            }
                            else
                            {
                                _isSyllableCountQuestion = false;
                            }
                        }

                        // Per-question counters are reset so the sweep, the correct-answer walk
                        // and the single wrong attempt start over.
                        _numOfIncorrectsAttempts = 0;
                        _answerOptionIndex = 0;
                        _correctAnswerIndex = 0;

                        _answersCollected = false;
                        _answerFound = false;

                        // Sets the time base for the pop-up wait and the 1000 or 2000 ms delay
                        // before the first answer.
                        _startTime = _dateTime.Now;
                        break;
                    // Polling step: each call runs at most one branch below, chosen by the pop-up
                    // state, the move-on button, _answerFound and _mouseReleased.
                    case 5:
                        // Until the reading wait has finished, a visible pop-up blocks all other
                        // steps.
                        if (!_doneWithPopUpWait)
                        {
                            if (test_popUpClose != null)
                            {
                                if (test_popUpClose.Visible)
                                {
                                    // A press is outstanding while the pop-up is visible. This
                                    // call steps the option index back by one, but not below 0,
                                    // marks the pop-up as cleared, restarts the reading timer and
                                    // releases the press.
                                    if (_automation.Controller.IsProcessingClick)
                                    {
                                        if (_answerOptionIndex > 0) _answerOptionIndex--;
                                        _clearedPopUp = true;
                                        _startTime = _dateTime.Now;
                                        _automation.Controller.ReleaseMouseButton(LeftMouseButton, true);
                                    }
                                    else
                                    {
                                        // The close button is pressed only if the pop-up has not
                                        // yet been cleared. The next call sees the press in
                                        // progress and releases it.
                                        if (!_clearedPopUp)
                                        {
                                            _automation.Controller.ClickOnSprite(base.test_popUpClose, true);
                                        }
                                    }
                                    // Nothing else happens on a call that sees the pop-up visible.
                                    break;
                                }
                                else
                                {
                                    // After the pop-up is cleared, the wait ends once
                                    // _timerDuration has passed, for example 6000 ms for a 30-word
                                    // passage. If no pop-up was ever cleared, both conditions are
                                    // false and the step carries on.
                                    if (_clearedPopUp && (_dateTime.Now - _startTime).TotalMilliseconds > _timerDuration)
                                    {
                                        _doneWithPopUpWait = true;
                                    }
                                    // If _timerDuration has not elapsed, don't do anything, script has not read full passage
                                    else if (_clearedPopUp && (_dateTime.Now - _startTime).TotalMilliseconds < _timerDuration)
                                    {
                                        // Still reading: the call ends here until the passage
                                        // delay has elapsed.
                                        break;
                                    }
                                }
                            }
                        }

                        // Get list of options per question multiple formats supported. Excerpt Text and SelectableText.
                        if (!_answersCollected && test_currentPlayerOptions != null)
                        {
                            // Built once per question, as soon as the player options exist.
                            _listOfCorrectAnswers = GetNumberOfCorrectAnswers(test_currentPlayerOptions);
                            _answersCollected = true;
                        }

                        // Sweep path, used only for questions with at most one correct answer,
                        // while options remain and before move-on is enabled. It clicks every
                        // option in turn, one press or release per call.
                        if (ValneRex.Static.UserInput.IsEnabled && test_currentPlayerOptions != null && _listOfCorrectAnswers.Count <= 1
                            && _answerOptionIndex < test_currentPlayerOptions.Count
                            && !NavBar.IsButtonEnabled(NavBarButton.MoveOn) && !_isSyllableCountQuestion)
                        {
                            // Select list of options that are "Visible" by player and single answer.
                            if (test_theExcerptText == null)
                            {
                                // Only options shown to the player are clicked, and the index
                                // advances inside ClickItem after the hold time.
                                if (test_currentPlayerOptions[_answerOptionIndex].Visible)
                                {
                                    ClickItem(test_currentPlayerOptions[_answerOptionIndex], ref _answerOptionIndex);
                                }
                            }
                            else
                            {
                                // If Excerpt Text Options break up clickable option based on (%) character
                                _textExerptOptions = new List<string>(test_theExcerptText.GetChoices());
                                // Excerpt choices are clicked by screen point. Indices past the
                                // last choice are skipped one per call until the index reaches the
                                // option count.
                                if (_answerOptionIndex < _textExerptOptions.Count)
                                {
                                    ClickOnItemByPoint(_textExerptOptions[_answerOptionIndex], ref _answerOptionIndex);
                                }
                                else
                                {
                                    _answerOptionIndex++;
                                }
                            }
                        }

                        // Check if Passage button is available. If so have button scroll into view then click button
                        else if (ValneRex.Static.UserInput.IsEnabled && NavBar.IsButtonEnabled(NavBarButton.MoveOn) && _mouseReleased)
                        {
                            // Re-implemented little hack to get the spacing operational between the buttons to preseve play on iPad
                            if (test_passageButton2 != null && !_pressedButton2)
                            {
                                // The passage button takes two calls: the first presses it and the
                                // second releases it and records it as done. The break keeps
                                // OnMoveOnButton for a later call.
                                if (_automation.Controller.IsMouseButtonPressed(LeftMouseButton))
                                {
                                    _automation.Controller.ReleaseMouseButton(LeftMouseButton, true);
                                    _pressedButton2 = true;
                                }
                                else
                                {
                                    if (!_automationDetector.IsGUIMode)
                                    {
                                        // Outside GUI mode the button is moved to y = 50, keeping
                                        // its x, before the press.
                                        test_passageButton2.Location = new Point(test_passageButton2.Location.X, 50);
                                    }
                                    _automation.Controller.ClickOnSprite(base.test_passageButton2, true);
                                }

                                break;
                            }

                            // The move-on handler is called directly, not through a NavBar click.
                            OnMoveOnButton();
                        }

                        // Check answers
                        else if (ValneRex.Static.UserInput.IsEnabled && _mouseReleased && !_answerFound)
                        {

                            // Ensure adequate wait time
                            if (test_DragToOrderList != null)
                            {
                                // Delay before answering, measured from _startTime: 2000 ms for
                                // drag-to-order lists and 1000 ms otherwise.
                                if ((_dateTime.Now - _startTime).TotalMilliseconds < 2000)
                                {
                                    break;
                                }
                            }
                            else
                            {
                                if ((_dateTime.Now - _startTime).TotalMilliseconds < 1000)
                                {
                                    break;
                                }
                            }

                            // Multi-answer path, used when more than one option is marked correct.
                            // One correct index is taken per step, and in modes other than the
                            // ones handled below nothing is chosen.
                            if (_listOfCorrectAnswers.Count > 1 && !_isSyllableCountQuestion)
                            {
                                // All-correct mode walks every correct index. For a drag list, the
                                // item id is turned into its current position. For example, with
                                // current order [2,0,1] and answer 0, _currentAnswer becomes 1.
                                if (_automation.TestMode == TestModes.AllCorrectNoSkipAll)
                                {
                                    if (_correctAnswerIndex < _listOfCorrectAnswers.Count)
                                    {
                                        _correctAnswer = _listOfCorrectAnswers[_correctAnswerIndex];
                                        _currentAnswer = _correctAnswer;
                                        if (test_DragToOrderList != null)
                                        {
                                            List<int> currentOrder = test_DragToOrderList.ReportCurrentOrder();
                                            for (int index = 0; index < currentOrder.Count; index++)
                                            {
                                                if (currentOrder[index] == _currentAnswer)
                                                {
                                                    _currentAnswer = index;
                                                    break;
                                                }
                                            }
                                            _automation.AutomationInfo($"          @@@@   DragToOrderList  _currentAnswer = ({_currentAnswer}) @@@@");
                                        }
                                        // After the last correct index, the question is finished
                                        // and counted once as correct.
                                        _correctAnswerIndex = _correctAnswerIndex + 1;
                                        if (_correctAnswerIndex >= _listOfCorrectAnswers.Count)
                                        {
                                            _answerFound = true;
                                            _answeredCorrectNum++;
                                        }
                                    }
                                }
                                else if (_automation.TestMode == TestModes.AllWrongNoSkipAll || _automation.TestMode == TestModes.AllWrongSkipAll)
                                {
                                    // Wrong modes stop one entry short, so the last correct item
                                    // is never placed. With 3 correct answers, indices 0 and 1 are
                                    // used and the question ends after the second, without adding
                                    // to _answeredCorrectNum.
                                    if (_correctAnswerIndex < _listOfCorrectAnswers.Count - 1)
                                    {
                                        _correctAnswer = _listOfCorrectAnswers[_correctAnswerIndex];
                                        _currentAnswer = _correctAnswer;
                                        _correctAnswerIndex = _correctAnswerIndex + 1;
                                        if (_correctAnswerIndex >= _listOfCorrectAnswers.Count - 1)
                                        {
                                            _answerFound = true;
                                        }
                                    }
                                }
                            }
                            else if (!_isSyllableCountQuestion)
                            {
                                // Grab correct answer from list
                                _correctAnswer = test_currentPlayerOptions.IndexOf(
                                    test_currentPlayerOptions.Single(opt => ((bool)opt.Vars["Correct"])));
                                // Single throws unless exactly one option is marked correct. The
                                // exception is caught and logged by the outer handler.
                                _currentAnswer = _correctAnswer;
                                // Shift answer 1 down if using excerpt text due to placeholder
                                if (test_theExcerptText != null)
                                    _currentAnswer--;

                                // Set answer result
                                if (_numOfIncorrectsAttempts < 1)
                                {
                                    // Only a question with no wrong attempt yet is marked found.
                                    // After a wrong attempt is checked, later passes click the
                                    // correct option without setting _answerFound.
                                    _answerFound = true;
                                }
                                // SetResult is evaluated before the attempt check, so in mixed
                                // modes its counter advances on every pass through here.
                                if (!SetResult(_automation.TestMode, ref _mixedCounter)
                                    && _numOfIncorrectsAttempts == 0)
                                {
                                    // Set first incorrect answer
                                    _numOfIncorrectsAttempts++;
                                    // The deliberate wrong choice is option 1 when the correct one
                                    // is 0, and option 0 otherwise. For example, a correct answer
                                    // of 2 clicks option 0.
                                    _currentAnswer = (_currentAnswer == 0) ? 1 : 0;
                                }
                                else if (_numOfIncorrectsAttempts == 0)
                                {
                                    //Special Progress - correct question count management
                                    if (DataSet >= 8001 && DataSet <= 8006)
                                    {
                                        // For data sets 8001 to 8006, a correct first answer is
                                        // counted only when the question has text and an id other
                                        // than "-1". Otherwise it is counted when DataSet is below
                                        // 1000, or above 1000 with the clicked option's MediaName
                                        // not "D". DataSet 1000 itself never counts.
                                        string _testId = test_testQuestions[test_currentQuestionNum].TestQuestionId;
                                        if (test_testQuestions[test_currentQuestionNum].Text != null && _testId != "-1")
                                        {
                                            _logger.Info($"@@@@ DEBUG @@@@ - test_testQuestions[test_currentQuestionNum].Text = {test_testQuestions[test_currentQuestionNum].Text}");
                                            _answeredCorrectNum++;
                                        }
                                    }
                                    else
                                    {
                                        //QuickCheck 902-907 initial 5 screens are selected bin buttons and therefore should not be counted in correct answer count
                                        _answeredCorrectNum = (DataSet > 1000 && test_currentPlayerOptions[_currentAnswer].MediaName != "D" || DataSet < 1000) ? _answeredCorrectNum + 1 : _answeredCorrectNum;
                                    }
                                }
                            }
                            else
                            {
                                // Grab correct answer from list
                                _correctAnswer = test_currentPlayerOptions.IndexOf(
                                    test_currentPlayerOptions.Single(opt => ((bool)opt.Vars["Correct"])));
                                // Syllable path: the number of presses is fixed once per question,
                                // because _buttonsToPressCount was zeroed in interaction 4.
                                _currentAnswer = _correctAnswer;


                                if (_isSyllableCountQuestion && _buttonsToPressCount <= 0)
                                {
                                    if (_automation.TestMode == TestModes.AllCorrectNoSkipAll)
                                    {
                                        // All-correct mode presses correct+1 buttons, starting
                                        // from option 0. For example, correct index 2 presses
                                        // options 0, 1 and 2.
                                        _buttonsToPressCount = (_correctAnswer + 1);
                                        _answeredCorrectNum = _answeredCorrectNum + 1;
                                    }
                                    else
                                    {
                                        if (_isSyllableCountIntroduction)
                                        {
                                            // In wrong modes an introduction still gets correct+1
                                            // presses, while other questions get one fewer. For
                                            // example, correct index 2 presses only options 0 and
                                            // 1.
                                            _buttonsToPressCount = (_correctAnswer + 1);
                                        }
                                        else
                                        {
                                            _buttonsToPressCount = _correctAnswer;
                                        }
                                    }
                                }
                            }
                                // _answeredCorrectNum is logged minus one next to the activity's
                                // count.
                                _automation.AutomationInfo($"@@@@ QUESTIONS @@@@ - QuestionID= {test_testQuestions[test_currentQuestionNum].TestQuestionId}, currentQuestionNum= {test_currentQuestionNum}, currentAnswer= {_currentAnswer}, correctAnswer= {_correctAnswer}");
                                _automation.AutomationInfo($"@@@@  ANSWERS  @@@@ - Activity correct answer count = {test_testResults.NumberCorrect}. Automation correct answer count = {(_answeredCorrectNum-1)}");

                            // Check if answer is a single option. Legacy format for Lanvania Essentials I  Sight Word Reader type questions.

                            if (test_theExcerptText == null && test_DragToOrderList == null && !_isSyllableCountQuestion)
                            {
                                // A single-option question is answered by pressing the chosen
                                // sprite. The release happens on a later call, once _mouseReleased
                                // is false.
                                _automation.Controller.ClickOnSprite(test_currentPlayerOptions[_currentAnswer], true);
                            }
                            else if (_isSyllableCountQuestion)
                            {
                                // One syllable button is pressed per pass, in option order. When
                                // all are pressed, the selection is complete and the question is
                                // marked found.
                                if (_numberOfButtonsClicked < _buttonsToPressCount)
                                {
                                    _automation.Controller.ClickOnSprite(test_currentPlayerOptions[_numberOfButtonsClicked], true);
                                    _numberOfButtonsClicked = _numberOfButtonsClicked + 1;
                                }
                                else
                                {
                                    _syllableCountSelected = true;
                                    _answerFound = true;
                                }
                            }
                            else // Handle Excerpt Text Format Add Option for DragToOrder format
                            {
                                // The last excerpt choice is never clicked. With 4 choices, an
                                // answer of 3 makes no press. The local currentIndex absorbs the
                                // index advance so that _answerOptionIndex is not changed.
                                if (test_theExcerptText != null)
                                {
                                    // Throwaway index passed by reference, so that
                                    // ClickOnItemByPoint's advance does not touch the sweep index.
                                    int currentIndex = 0;
                                    if (!(_currentAnswer + 1 == _textExerptOptions.Count))
                                    {
                                        ClickOnItemByPoint(_textExerptOptions[_currentAnswer], ref currentIndex);
                                    }
                                }
                                else if (test_DragToOrderList != null)
                                {
                                    // The drop point is the list's horizontal centre. Its y adds
                                    // the heights of the items above the slot plus half the slot
                                    // item's height. With heights of 40 and slot 2, that is top +
                                    // 40 + 40 + 20.
                                    _skipDragToOrderItem = false;
                                    _toPoint = test_DragToOrderList.Location;
                                    _toPoint.X = _toPoint.X + (test_DragToOrderList.Width * .5);
                                    for (int dragPoint = 0; dragPoint <= _currentOrderIndex; dragPoint++)
                                    {
                                        if (dragPoint == _currentOrderIndex)
                                            _toPoint.Y = _toPoint.Y + (test_DragToOrderList.TextList()[dragPoint].test_text.Height * .5);
                                        else
                                            _toPoint.Y = _toPoint.Y + test_DragToOrderList.TextList()[dragPoint].test_text.Height;
                                    }
                                    // An item already in its target slot is left alone, except in
                                    // AllWrongNoSkipAll. The press point returned by ClickOnSprite
                                    // becomes the start of the walk.
                                    if (_currentOrderIndex != _currentAnswer || _automation.TestMode == TestModes.AllWrongNoSkipAll)
                                    {
                                        _fromPoint = _automation.Controller.ClickOnSprite(test_DragToOrderList.TextList()[_currentAnswer].test_text, true);
                                    }
                                    else
                                        _skipDragToOrderItem = true;
                                    // The slot advances even when the drag is skipped, so slots
                                    // line up with the correct-answer order.
                                    _currentOrderIndex++;
                                }
                            }

                            // When no press was made (a skipped drag, the final excerpt choice or
                            // a finished syllable count), the mouse stays released. Otherwise the
                            // release branch takes over and the timer restarts.
                            if ((test_DragToOrderList != null && _skipDragToOrderItem) || (test_theExcerptText != null && _currentAnswer + 1 == _textExerptOptions.Count)
                                || (_isSyllableCountQuestion && _syllableCountSelected))
                            {
                                _mouseReleased = true;
                            }
                            else
                            {
                                _mouseReleased = false;
                                _startTime = _dateTime.Now;
                            }
                        }
                        else if (ValneRex.Static.UserInput.IsEnabled && _mouseReleased && test_CheckButton.IsEnabled && (_dateTime.Now - _startTime).TotalMilliseconds > 1500)
                        {
                            // Click check button to "Advance" through the activity
                            _mouseReleased = false;
                            // Once an answer is done and 1500 ms have passed, the check button is
                            // pressed. This clears _answerFound and the slot index so that a
                            // further attempt starts fresh.
                            _answerFound = false;
                            _currentOrderIndex = 0;
                            _clickingCheckBox = true;
                            _automation.Controller.ClickOnSprite(base.test_CheckButton, true);

                        }
                        else if (ValneRex.Static.UserInput.IsEnabled && !_mouseReleased)
                        {
                            // Release clicks
                            if (_clickingCheckBox)
                            {
                                // A check-button press is released on the very next call, without
                                // moving the mouse.
                                _clickingCheckBox = false;
                                _mouseReleased = true;
                                _automation.Controller.ReleaseMouseButton(LeftMouseButton);
                                break;
                            }

                            if (test_DragToOrderList != null)
                            {
                                // WalkToPoint moves _fromPoint, passed by reference, toward
                                // _toPoint on each call. When it returns true, the item is dropped
                                // by releasing the button, and the timer restarts so the next drag
                                // waits 2000 ms.
                                if (_automation.Controller.WalkToPoint(ref _fromPoint, _toPoint, 2, true))
                                {
                                    _mouseReleased = true;
                                    _automation.Controller.ReleaseMouseButton(LeftMouseButton, true);
                                    _startTime = _dateTime.Now;
                                }
                            }
                            else
                            {
                                // Other presses are released only once the controller reports a
                                // click in progress.
                                if (_automation.Controller.IsProcessingClick)
                                {
                                    _mouseReleased = true;
                                    _automation.Controller.ReleaseMouseButton(LeftMouseButton);
                                }
                            }
                        }
                        break;
                }
                
            }
            catch (Exception e)
            {
                // Errors raised by the automation step itself are logged here as automation
                // errors.
                _automation.LogAutomationError(e, base.StateManager.State, base.StateManager.Interaction);
            }

        }

        /// <summary>
        /// StateManager handles all necessary delays.
        /// </summary>
        [State(2)]
        public void State2()
        {
            // Final state: State2 compares the counts and posts the test result once. The activity
            // runs its exit step through ExitTest first.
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
                    // ExitTest errors are logged as activity errors, so posting the result still
                    // goes ahead.
                    ExitTest();
                  
                }
                catch (Exception e)
                {
                   _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        // The extra assets are prepared before the result is checked.
                        AccountForSpecialAudioFilesThatAreNotUsedYet();
                        
                        // An unset count of -1 is treated as zero before the comparison.
                        if (_answeredCorrectNum == -1) _answeredCorrectNum = 0;
                        // The test fails on a mismatch of correct counts. The check is skipped for
                        // DataSet 30000, after posting, or once a syllable introduction was seen.
                        if (DataSet != 30000  && test_testResults.NumberCorrect != _answeredCorrectNum && !_posted && _isSyllableCountIntroduction == false)
                        {
                            _logger.Error("**AUTOMATION TEST FAILED** - Activity correct answers = " + test_testResults.NumberCorrect + ". Automation correct answers (answeredCorrectNum) = " + _answeredCorrectNum + ". In TestMode: " + _automation.TestMode);
                            _passed = false;
                        }
                        if (!_posted)
                        {
                            // VerifyFlowAtEnd receives the count verdict and returns the final
                            // result. It is posted once, and later calls only hand control back
                            // through AutomationLetsGo.
                            _passed = _automation.VerifyFlowAtEnd(_passed);
                            _logger.Info($"Final result: {_passed}; TestMode: {_automation.TestMode}; Dataset: {DataSet}");
                            _posted = true;
                            _logger.Info("Automation Posting Final Results");
                            _automation.PostFinalResult(_passed);
                        }
                        else
                        {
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

        /// <summary>
        /// Presses two characters into the first occurrence of the choice text, and releases after
        /// 1500 ms while advancing the caller's index. The character position is converted to a
        /// point and offset by the excerpt's location. If the text is not found, IndexOf gives -1
        /// and the point falls at character 1.
        /// </summary>
        private void ClickOnItemByPoint(string clickMe, ref int index)
        {
            Point _touchPoint = test_theExcerptText.TextObject.ConvertPositionToLocation(test_theExcerptText.TextObject.GetText().IndexOf(clickMe)+2) + test_theExcerptText.Location;
            // The point is lowered by 10% of the excerpt height, for example by 4 for a height of
            // 40.
            _touchPoint.Y += (test_theExcerptText.Height * .1);

            // The first call presses and starts the timer. Later calls wait while the click is
            // processing, then release and advance the index.
            if (!_automation.Controller.IsProcessingClick)
            {
                _startTime = _dateTime.Now;
                _automation.Controller.ClickOnPoint(_touchPoint);
            }
            else
            {
                if ((_dateTime.Now - _startTime).TotalMilliseconds > 1500)
                {
                    index++;
                    _automation.Controller.ReleaseMouseButton(LeftMouseButton, true);
                }
            }
        }

        /// <summary>
        /// Outside GUI mode, loads assets the activity does not yet use. For data sets 8001 to 8006
        /// that is a video. Below 1000 it is 29 sounds: PT_score_2 to 15, PT_score_outof_2 to 15,
        /// and PT_19.
        /// </summary>
        private void AccountForSpecialAudioFilesThatAreNotUsedYet()
        {
            if (!_automationDetector.IsGUIMode)
            {
                if (DataSet >= 8001 && DataSet <= 8006)
                {
                    InitializeVideo("LT_returning", null, true);
                }
                if (DataSet < 1000)
                {
                    // Progress activity base DataSet
                    // Initialize dynamic score sounds
                    for (int i = 2; i <= 15; i++)  InitializeAudio("PT_score_" + i);
                    for (int i = 2; i <= 15; i++) InitializeAudio("PT_score_outof_" + i);
                    InitializeAudio("PT_19");
                }
            }
        }

        /// <summary>
        /// Same press, hold and release pattern as ClickOnItemByPoint, but on a sprite with an 800
        /// ms hold. The caller's index advances only when the release happens.
        /// </summary>
        private void ClickItem(ValneRex.Sprites.ISprite currentSprite, ref int index)
        {
            if (!_automation.Controller.IsProcessingClick)
            {
                _startTime = _dateTime.Now;
                _automation.Controller.ClickOnSprite(currentSprite, true);
            }
            else
            {
                if ((_dateTime.Now - _startTime).TotalMilliseconds > 800)
                {
                    index++;
                    _automation.Controller.ReleaseMouseButton(LeftMouseButton, true);
                }
            }
        }

        /// <summary>
        /// The skip type is ignored, and the automation decides how the activity ends.
        /// </summary>
        public override void LetsGo(SkipType? skippedType = null)
        {
            _automation.AutomationLetsGo(this);
        }

        /// <summary>
        /// Decides whether the current question should be answered correctly. The two no-skip modes
        /// are fixed. Any other mode uses the script when present, otherwise a per-data-set
        /// counter, otherwise a coin flip.
        /// </summary>
        private bool SetResult(TestModes _TestMode, ref int mixedCounter)
        {
            if (_TestMode == TestModes.AllCorrectNoSkipAll)
                return true;
            else if (_TestMode == TestModes.AllWrongNoSkipAll)
                return false;
            else if (_listScriptString != null)
                return _automation.GetAnswer(test_testQuestions[test_currentQuestionNum].TestQuestionId.ToString());
            else
            {
                // The counter is raised before the comparison. So DataSet 310 gives true for calls
                // 1 to 12, 309 for 1 to 11, 308 for 1 to 9, 401 for 1 to 2 and 402 for call 1
                // only. Other data sets are true when RandomFactory.Next(2) returns 0.
                mixedCounter = mixedCounter + 1;
                //Add new case by DataSet
                if (DataSet == 310)
                {
                    return (mixedCounter < 13) ? true : false;
                }
                else if (DataSet == 309)
                {
                    return (mixedCounter < 12) ? true : false;
                }
                else if (DataSet == 308)
                {
                    return (mixedCounter < 10) ? true : false;
                }
                else if (DataSet == 401)
                {
                    return (mixedCounter < 3) ? true : false;
                }
                else if (DataSet == 402)
                {
                    return (mixedCounter < 2) ? true : false;
                }
                else
                    return RandomFactory.Next(2) == 0 ? true : false;
            }


        }

        /// <summary>
        /// Builds the expected flow in the same state.interaction form passed to VerifyFlow. Data
        /// sets 350 to 354 expect only "2.0", and all others expect "1.0" then "2.0".
        /// </summary>
        private void SetFlow()
        {
            if (DataSet < 350 || DataSet > 354)
            {
                _automation.Flow.Add($"{1}.0");
            }
            _automation.Flow.Add($"{2}.0");
        }

        /// <summary>
        /// Returns the indices of options whose Vars["Correct"] is true, in option order. The list
        /// is empty when none are marked.
        /// </summary>
        private List<int> GetNumberOfCorrectAnswers(List<ISprite> currectPlayerList)
        {
            List<int> tempList = new List<int>();
            for (int x = 0; x < currectPlayerList.Count; x++)
            {
                if ((bool)currectPlayerList[x].Vars["Correct"])
                {
                    tempList.Add(x);
                }
            }
            return tempList;
        }
    }
}
