/*
 * Drives the NameThatWord activity through its numbered states without a person, picking right or
 * wrong words according to the test mode and checking that the activity's score and state order
 * match what the automation predicts. Each state method runs the base activity's step for that
 * state, then acts on certain interaction numbers: it selects a word, waits, and clicks the
 * checkmark, with _timesThrough ordering those steps across repeated calls. The predicted score
 * starts at 100 points per dataset word and drops by 50, 40 and 10 as the first, second and third
 * wrong answers are reached; the finale compares it with the activity's test_score. Expected state
 * keys are put in the automation's Flow by SetFlow and, in General mode, by SetCorrectIncorrect as
 * answers are chosen. _comingFromState records which step last clicked the checkmark, so later
 * states can confirm the order.
 */
using System;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Primitives;
using ValneRex.Sprites;

namespace SelvoVel.Test_NameThatWord
{
    /// <summary>
    /// Registered for three modes: Functionality answers every word right, Calculator answers wrong
    /// until the activity forces a correct answer, and General picks at random. The mode decides
    /// the expected flow in SetFlow and the choice in SetCorrectIncorrect.
    /// </summary>
    [AutomationActivityTest]
    [AutomationMode(TestModes.Functionality, true)]
    [AutomationMode(TestModes.Calculator, true)]
    [AutomationMode(TestModes.General, true)]
    public class Test_NameThatWord : NameThatWord.NameThatWord
    {
        #region Constants
        /// <summary>
        /// Points predicted for each word; State1 multiplies this by the number of dataset words to
        /// get the starting prediction.
        /// </summary>
        private const int POINTS_PER_WORD = 100;
        /// <summary>
        /// Subtracted in State6 when a wrong first answer leads to the second clue.
        /// </summary>
        private const int FIRST_INCORRECT_LOSS = 50;
        /// <summary>
        /// Subtracted in State9 when a second wrong answer leads to the third clue.
        /// </summary>
        private const int SECOND_INCORRECT_LOSS = 40;
        /// <summary>
        /// Subtracted in State11 after a third wrong answer; 100 - 50 - 40 - 10 = 0, so a word
        /// missed three times earns nothing. This constant is also passed as an argument to every
        /// Controller.ClickOnSprite call here, so changing it changes those calls as well.
        /// </summary>
        private const int THIRD_INCORRECT_LOSS = 10;
        #endregion

        #region Instance Variables

        /// <summary>
        /// Automation harness: supplies the test mode, the Flow keys, the input controller, error
        /// logging and the final result posting.
        /// </summary>
        private readonly IAutomation _automation;
        private readonly ILogger _logger;
        /// <summary>
        /// Time of the last answer selection; CheckAnswer does nothing until waitTime milliseconds
        /// have passed since it.
        /// </summary>
        private DateTime _startTime;
        private readonly IDateTime _dateTime;
        private readonly IAutomationDetector _automationDetector;
        /// <summary>
        /// The automation's own predicted score, kept apart from the activity's test_score so the
        /// two can be compared in State13.
        /// </summary>
        private int _datasetScore;

        /// <summary>
        /// Copy of StateManager.Interaction taken at the start of each state call; -1 until the
        /// first state runs.
        /// </summary>
        private int _currentInteraction = -1;

        /// <summary>
        /// Starts true; any detected mismatch sets it false. VerifyFlowAtEnd then gets the last say
        /// before it is posted.
        /// </summary>
        private bool _passed = true;

        /// <summary>
        /// Set once the final result has been posted; after that State13 only hands control back.
        /// </summary>
        private bool _posted;

        #region Lag Variables
        /// <summary>
        /// This is the time in ms that  the test will wait before checking for an answer.
        /// </summary>
        private int waitTime = 1500;
        #endregion

        #region Assets
        /// <summary>
        /// Position of the current word inside test_words while SelectAnswer loops, used to index
        /// used.
        /// </summary>
        int _index;
        /// <summary>
        /// Random source for General mode's right-or-wrong choice.
        /// </summary>
        private readonly Random _randomInt = new Random();
        /// <summary>
        /// One flag per word button for the current question, set when that word is clicked, so
        /// repeated wrong answers pick a different word each time. ResetUsed clears it when the
        /// question advances.
        /// </summary>
        readonly bool[] used = new bool[4];
        /// <summary>
        /// Index into test_dataSetWords; starts at -1 and is raised in State3 interaction 4 before
        /// any selection, so the first question uses index 0.
        /// </summary>
        int _questionIndex = -1;
        #endregion

        #region hack variables
        /// <summary>
        /// Step counter within a single interaction; reset by the interaction before answering and
        /// raised each time the answering case runs.
        /// </summary>
        int _timesThrough;
        /// <summary>
        /// Value passed to the last CheckAnswer call that got past its wait; State6, State9 and
        /// State11 compare it with 2, 4 and 5.
        /// </summary>
        int _comingFromState;
        /// <summary>
        /// Wrong answers chosen in General mode for the current word; reset in State2 and used to
        /// decide which later-clue Flow keys to add.
        /// </summary>
        int _wrongAnswerCount;
        #endregion

        #endregion

        /// <summary>
        /// SetFlow reads _automation.TestMode and writes to _automation.Flow, so it runs only after
        /// _automation is assigned and SetupAutomation has been called.
        /// </summary>
        public Test_NameThatWord(ActivityDependencies dependencies, IAutomation auto, IDateTime dateTime, IAutomationDetector automationDetector)
            : base(dependencies)
        {
            _dateTime = dateTime;
            _automationDetector = automationDetector;
            _automation = auto;
            _logger = dependencies.Logger;
            _automation.SetupAutomation(this, true);
            SetFlow();
        }

        #region States

        /// <summary>
        /// Wraps the intro step. Every input state here follows the same pattern: an early exit
        /// when the harness ends the activity, an inner try for the base step and an outer try for
        /// the automation's own work.
        /// </summary>
        [State(1)]
        public void State1()
        {
            // When the harness reports that the activity should end, LetsGo is called and the rest
            // of the state is skipped.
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
                    // Errors from the base step are logged as activity errors and swallowed, so
                    // the automation switch below still runs.
                    Intro();
                }
                catch (Exception ex){ _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }
                switch(_currentInteraction)
                {
                    // Interaction 0 of each state records the visit through VerifyFlow, which is
                    // later matched against the Flow keys.
                    case 0:
                    {
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    }
                    case 1:
                    {
                        // For example, 5 dataset words give 5 * 100 = 500; wrong answers lower
                        // this value later.
                        _datasetScore = test_dataSetWords.Length * POINTS_PER_WORD;
                        _logger.Info("***DEBUG*** - Total points possible for this dataset: " + _datasetScore);
                        // Runs once, at interaction 1 of the intro.
                        ForceDownloadRarelyUsedIGraphics();
                        break;
                    }
                }
            }
            catch (Exception ex){ _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
        }

        /// <summary>
        /// Wraps the setup of the first clue, which begins each word.
        /// </summary>
        [State(2)]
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
                    Clue1Setup();
                }
                catch (Exception ex){ _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }
                switch (_currentInteraction)
                {
                    case 0:
                        {
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // Resets the wrong count for the new word, so General mode's extra
                            // Flow keys depend only on this word's answers.
                            _wrongAnswerCount = 0;
                            break;
                        }
                }
            }
            catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
        }

        /// <summary>
        /// Wraps the first clue question, where each word's first answer is given.
        /// </summary>
        [State(3)]
        public void State3()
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
                    Clue1Question();
                }
                catch (Exception ex){ _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    // Interaction 4 starts a new question: clears the used flags and advances
                    // _questionIndex. This must come before SelectAnswer, which reads
                    // test_dataSetWords[_questionIndex].
                    case 4:
                        ResetUsed();
                        _questionIndex++;
                        _timesThrough = 0;
                        break;
                    // Runs again on each call while interaction 5 lasts. Calculator mode presses
                    // the first clue button, then selects, then checks; the other modes select on
                    // the first call and check on later ones.
                    case 5:
                        if(_automation.TestMode == TestModes.Calculator)
                        {
                            switch(_timesThrough)
                            {
                                case 0:
                                {
                                    // A button still held from an earlier click is released first,
                                    // and only that release advances the counter; otherwise the
                                    // clue button is clicked and this case repeats.
                                    if (_automation.Controller.IsMouseButtonPressed())
                                    {
                                        _automation.Controller.ReleaseMouseButton();
                                        _timesThrough++;
                                    }
                                    else
                                        _automation.Controller.ClickOnSprite(test_clueButton1, true, 0, 0, 0, THIRD_INCORRECT_LOSS, null);
                                    break;
                                }
                                case 1:
                                {
                                    _logger.Info("***DEBUG*** - Selecting answer (1st Clue)");
                                    SelectAnswer(SetCorrectIncorrect());
                                    _timesThrough++;
                                    break;
                                }
                                case 2:
                                {
                                    _logger.Info("***DEBUG*** - Checking answer (1st Clue)");
                                    CheckAnswer(2);
                                    _timesThrough++;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // After the first call, each call goes to CheckAnswer, which does
                            // nothing until waitTime has passed, so the repeated calls act as a
                            // poll.
                            if (_timesThrough == 0)
                            {
                                _logger.Info("***DEBUG*** - Selecting answer (1st Clue)");
                                SelectAnswer(SetCorrectIncorrect());
                            }
                            else
                            {
                                _logger.Info("***DEBUG*** - Checking answer (1st Clue)");
                                // The value 2 is what State6 expects in _comingFromState after a
                                // wrong first answer.
                                CheckAnswer(2);
                            }
                            _timesThrough++;
                        }
                        break;
                }
            }
            catch (Exception ex){ _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
        }

        /// <summary>
        /// Wraps the state after the first clue button is pressed; interaction 3 resets the counter
        /// and interaction 4 selects and then checks.
        /// </summary>
        [State(4)]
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
                    Clue1Pressed();
                }
                catch (Exception ex){ _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }
                switch(_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 3:
                        _timesThrough = 0;
                        break;
                    case 4:
                        if (_timesThrough == 0)
                        {
                            _logger.Info("***DEBUG*** - Selecting answer (1st Clue)");
                            SelectAnswer(SetCorrectIncorrect());
                        }
                        else
                        {
                            _logger.Info("***DEBUG*** - Checking answer (1st Clue)");
                            CheckAnswer(2);
                        }
                        _timesThrough++;
                        break;
                }
            }
            catch (Exception ex){ _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
        }

        /// <summary>
        /// The correct-answer state needs no input, so the base CorrectState runs through
        /// EmptyAutomationState.
        /// </summary>
        [State(5)]
        public void State5()
        {
            _automation.EmptyAutomationState(CorrectState, StateManager.State, StateManager.Interaction);
        }

        /// <summary>
        /// Wraps the second clue, reached after a wrong first answer.
        /// </summary>
        [State(6)]
        public void State6()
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
                    Clue2();
                }
                catch (Exception ex){ _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }
                switch(_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 8:
                        // A wrong previous checker logs an error and fails the run, but the
                        // deduction still happens, so the score check keeps going.
                        if (_comingFromState != 2) { _logger.Error("State accessed in wrong order. Should have come from State 2. Instead, came from State " + _comingFromState); _passed = false; }
                        // For example, 100 predicted points for the word become 50.
                        DecrementTotalScore(FIRST_INCORRECT_LOSS);
                        _startTime = _dateTime.Now;
                        _timesThrough = 0;
                        break;
                    // Interaction 9 follows the same steps as State3's interaction 5, using the
                    // second clue button in Calculator mode.
                    case 9:
                        if(_automation.TestMode == TestModes.Calculator)
                        {
                            switch(_timesThrough)
                            {
                                case 0:
                                {
                                    if (_automation.Controller.IsMouseButtonPressed())
                                    {
                                        _automation.Controller.ReleaseMouseButton();
                                        _timesThrough++;
                                    }
                                    else
                                        _automation.Controller.ClickOnSprite(test_clueButton2, true, 0, 0, 0, THIRD_INCORRECT_LOSS, null);
                                    break;
                                }
                                case 1:
                                {
                                    _logger.Info("***DEBUG*** - Selecting answer (2nd Clue)");
                                    SelectAnswer(SetCorrectIncorrect());
                                    _timesThrough++;
                                    break;
                                }
                                case 2:
                                {
                                    _logger.Info("***DEBUG*** - Checking answer (2nd Clue)");
                                    CheckAnswer(2);
                                    _timesThrough++;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            if (_timesThrough == 0)
                            {
                                _logger.Info("***DEBUG*** - Selecting answer (2nd Clue)");
                                SelectAnswer(SetCorrectIncorrect());
                            }
                            else
                            {
                                _logger.Info("***DEBUG*** - Checking answer (2nd Clue)");
                                // The value 4 is what State9 expects after a wrong second answer.
                                CheckAnswer(4);
                            }
                            _timesThrough++;
                        }
                        break;
                }
            }
            catch (Exception ex){ _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
        }

        /// <summary>
        /// Wraps the state after the second clue button is pressed; interaction 6 resets the
        /// counter and interaction 7 selects and then checks.
        /// </summary>
        [State(7)]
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
                    Clue2Pressed();
                }
                catch (Exception ex){ _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }
                switch(_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 6:
                        _timesThrough = 0;
                        break;
                    case 7:
                        if (_timesThrough == 0)
                        {
                            _logger.Info("***DEBUG*** - Selecting answer (2nd Clue)");
                            SelectAnswer(SetCorrectIncorrect());
                        }
                        else
                        {
                            _logger.Info("***DEBUG*** - Checking answer (2nd Clue)");
                            CheckAnswer(4);
                        }
                        _timesThrough++;
                        break;
                }
            }
            catch (Exception ex){ _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
        }

        /// <summary>
        /// The third clue setup needs no input, so the base Clue3Setup runs through
        /// EmptyAutomationState.
        /// </summary>
        [State(8)]
        public void State8()
        {
            _automation.EmptyAutomationState(Clue3Setup, StateManager.State, StateManager.Interaction);
        }

        /// <summary>
        /// Wraps the third clue, reached after a second wrong answer.
        /// </summary>
        [State(9)]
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
                    Clue3Question();
                }
                catch (Exception ex){ _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 3:
                        // Confirms the last checkmark click came from the second clue (value 4),
                        // failing the run otherwise.
                        if (_comingFromState != 4) { _logger.Error("State accessed in wrong order. Should have come from State 4. Instead, came from State " + _comingFromState); _passed = false; }
                        // For example, a word at 50 drops to 10.
                        DecrementTotalScore(SECOND_INCORRECT_LOSS);
                        _timesThrough = 0;
                        break;
                    // Interaction 4 follows the same steps as State3's interaction 5, using the
                    // third clue button in Calculator mode.
                    case 4:
                        if(_automation.TestMode == TestModes.Calculator)
                        {
                            switch(_timesThrough)
                            {
                                case 0:
                                {
                                    if (_automation.Controller.IsMouseButtonPressed())
                                    {
                                        _automation.Controller.ReleaseMouseButton();
                                        _timesThrough++;
                                    }
                                    else
                                        _automation.Controller.ClickOnSprite(test_clueButton3, true, 0, 0, 0, THIRD_INCORRECT_LOSS, null);
                                    break;
                                }
                                case 1:
                                {
                                    _logger.Info("***DEBUG*** - Selecting answer (3rd Clue)");
                                    SelectAnswer(SetCorrectIncorrect());
                                    _timesThrough++;
                                    break;
                                }
                                case 2:
                                {
                                    _logger.Info("***DEBUG*** - Checking answer (3rd Clue)");
                                    CheckAnswer(2);
                                    _timesThrough++;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            if (_timesThrough == 0)
                            {
                                _logger.Info("***DEBUG*** - Selecting answer (3rd Clue)");
                                SelectAnswer(SetCorrectIncorrect());
                            }
                            else
                            {
                                _logger.Info("***DEBUG*** - Checking answer (3rd Clue)");
                                // The value 5 is what State11 expects after a wrong third answer.
                                CheckAnswer(5);
                            }
                            _timesThrough++;
                        }
                        break;
                }
            }
            catch (Exception ex){ _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
        }

        /// <summary>
        /// Wraps the state after the third clue button is pressed; interaction 3 resets the counter
        /// and interaction 4 selects and then checks.
        /// </summary>
        [State(10)]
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
                    Clue3Pressed();
                }
                catch (Exception ex){ _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 3:
                        _timesThrough = 0;
                        break;
                    case 4:
                        if (_timesThrough == 0)
                        {
                            _logger.Info("***DEBUG*** - Selecting answer (3rd Clue)");
                            SelectAnswer(SetCorrectIncorrect());
                        }
                        else
                        {
                            _logger.Info("***DEBUG*** - Checking answer (3rd Clue)");
                            CheckAnswer(5);
                        }
                        _timesThrough++;
                        break;
                }
            }
            catch (Exception ex){ _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
        }

        /// <summary>
        /// Wraps the state after a third wrong answer, where a correct answer is forced.
        /// </summary>
        [State(11)]
        public void State11()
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
                    ThirdIncorrect();
                }
                catch (Exception ex){ _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }
                switch(_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 3:
                        if (_comingFromState != 5) { _logger.Error("State accessed in wrong order. Should have come from State 5. Instead, came from State " + _comingFromState); _passed = false; }
                        // For example, a word at 10 drops to 0.
                        DecrementTotalScore(THIRD_INCORRECT_LOSS);
                        _startTime = _dateTime.Now;
                        _timesThrough = 0;
                        break;
                    case 4:
                        if (_timesThrough == 0)
                        {
                            _logger.Info("***DEBUG*** - Selecting answer (Forced Correct)");
                            // Chooses the target word whatever the mode, so the word ends here.
                            SelectAnswer(true);
                        }
                        else
                        {
                            _logger.Info("***DEBUG*** - Checking answer (Forced Correct)");
                            CheckAnswer(6);
                        }
                        _timesThrough++;
                        break;
                }
            }
            catch (Exception ex){ _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
        }

        /// <summary>
        /// The forced-correct state needs no input, so the base ForcedCorrect runs through
        /// EmptyAutomationState.
        /// </summary>
        [State(12)]
        public void State12()
        {
            _automation.EmptyAutomationState(ForcedCorrect, StateManager.State, StateManager.Interaction);
        }

        /// <summary>
        /// Wraps the finale, where the score is checked and the result is posted.
        /// </summary>
        [State(13)]
        public void State13()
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
                    Finale();
                }
                catch (Exception ex){ _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 8:
                        _logger.Info("***DEBUG*** - Activity Score: " + test_score);
                        _logger.Info("***DEBUG*** - Automation Score: " + _datasetScore);
                        // Compares the activity's score with the prediction built from the dataset
                        // size minus every deduction taken.
                        if (test_score != _datasetScore) { _logger.Error("Activity did not score correctly! Activity Score: " + test_score + ". Automation score: " + _datasetScore); _passed = false; }
                        if(_automation.TestMode == TestModes.Functionality)
                        {
                            if(_datasetScore != test_score)
                            {
                                _logger.Error("Should have answered all questions correct. Didn't earn all possible points.");
                                _passed = false;
                            }
                        }
                        // Calculator mode answers each word wrong three times, so each word falls
                        // to 100 - 50 - 40 - 10 = 0 and the total must be 0.
                        if(_automation.TestMode == TestModes.Calculator)
                        {
                            if(_datasetScore != 0)
                            {
                                _logger.Error("Should have answered all questions incorrect. Some points were earned.");
                                _passed = false;
                            }
                        }
                        break;
                    // Interaction 11 moves _automation.State one step per call: verify the flow,
                    // log, post, then mark as posted; later calls hand control back with
                    // AutomationLetsGo.
                    case 11:
                        if (!_posted)
                        {
                            switch (_automation.State)
                            {
                                case 0:
                                    // VerifyFlowAtEnd gets the current verdict and its return
                                    // value replaces it.
                                    _passed = _automation.VerifyFlowAtEnd(_passed);
                                    _automation.State++;
                                    break;
                                case 1:
                                    _logger.Info("Final result: " + _passed + " TestMode: " + _automation.TestMode + ", Dataset: " + DataSet);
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
                            _automation.AutomationLetsGo(this);
                        break;
                }
            }
            catch (Exception ex){ _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
        }

        /// <summary>
        /// Runs the base reward screen step and, at interaction 53, hands control back to the
        /// harness.
        /// </summary>
        [State(-9999)]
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
                }catch(Exception ex){ _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }
                if (_currentInteraction == 53)
                    _automation.AutomationLetsGo(this);
            }
            catch (Exception ex){ _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
        }

        #endregion
        #region Functions
        #region Click and cancel methods
        /// <summary>
        /// Attaches logging handlers that remove themselves, then clicks the sprite through the
        /// controller, at its center unless center is false.
        /// </summary>
        void ClickOnSprite(ISprite sprite, bool center = true)
        {
            sprite.PressBegan += sprite_PressBegan;
            sprite.PressEnded += sprite_PressEnded;
            _automation.Controller.ClickOnSprite(sprite, center, 0, 0, 0, THIRD_INCORRECT_LOSS, null);
        }
        /// <summary>
        /// Removes itself on the first PressEnded, so later clicks on the same sprite do not stack
        /// handlers.
        /// </summary>
        void sprite_PressEnded(object sender, PressEventArgs e)
        {
            if(_automation.Verbose) _logger.Debug("Click Ended");
            var s = (ISprite) sender;
            s.PressEnded -= sprite_PressEnded;
        }

        /// <summary>
        /// Removes itself on the first PressBegan for the same reason.
        /// </summary>
        void sprite_PressBegan(object sender, PressEventArgs e)
        {
            if (_automation.Verbose) _logger.Debug("Click Began");
            var s = (ISprite)sender;
            s.PressBegan -= sprite_PressBegan;
        }
        #endregion

        #region Helpers

        /// <summary>
        /// Clears every used flag so the next question can choose from all word buttons.
        /// </summary>
        void ResetUsed()
        {
            for(int i = 0; i < used.Length; i++)
            {
                used[i] = false;
            }
        }

        /// <summary>
        /// Decides whether the next selection is right or wrong. In General mode it also adds the
        /// Flow keys for the states that choice will lead to.
        /// </summary>
        bool SetCorrectIncorrect()
        {
            switch (_automation.TestMode)
            {
                case TestModes.Functionality:
                    return true;
                case TestModes.Calculator:
                    return false;
                case TestModes.General:
                    // RandomHelper returns 0 to 9, so 5 to 9 (half the values) give a wrong
                    // answer.
                    if (RandomHelper(_randomInt) > 4)
                    {
                        _wrongAnswerCount++;
                        // The ContainsKey checks keep keys added for earlier words from being
                        // added again.
                        if (!_automation.Flow.ContainsKey("6.0")) _automation.Flow.Add("6.0", false);
                        // A second wrong answer leads to the third clue states 8 and 9; a third
                        // leads to the forced-correct states 11 and 12.
                        if (_wrongAnswerCount == 2)
                        {
                            if (!_automation.Flow.ContainsKey("8.0")) _automation.Flow.Add("8.0", false);
                            if (!_automation.Flow.ContainsKey("9.0")) _automation.Flow.Add("9.0", false);
                        }
                        if(_wrongAnswerCount == 3)
                        {
                            if (!_automation.Flow.ContainsKey("11.0")) _automation.Flow.Add("11.0", false);
                            if (!_automation.Flow.ContainsKey("12.0")) _automation.Flow.Add("12.0", false);
                        }
                        return false;
                    }
                    // A correct answer leads to the correct-answer state 5.
                    if (!_automation.Flow.ContainsKey("5.0")) _automation.Flow.Add("5.0", false);
                    return true;
            }
            // Any other mode answers wrong.
            return false;
        }

        /// <summary>
        /// Returns a value from 0 to 9 inclusive.
        /// </summary>
        int RandomHelper(Random rng)
        {
            return rng.Next(10);
        }

        /// <summary>
        /// Clicks a word for the current question and restarts the wait timer that CheckAnswer
        /// uses. It scans test_words in order, skipping words already used for this question.
        /// </summary>
        void SelectAnswer(bool correct)
        {
            _startTime = _dateTime.Now;
            _index = 0;
            // While the controller is still handling a click, it only releases the button; the
            // calling case still advances _timesThrough, so no word is picked on that call.
            if (!_automation.Controller.IsProcessingClick)
            {
                ISprite sprite;
                if (correct)
                {
                    foreach (var s in test_words)
                    {
                        sprite = s;
                        // Chooses the first unused word whose text equals the dataset target.
                        if(s.GetText() == test_dataSetWords[_questionIndex].Target && !used[_index])
                        {
                            _logger.Info("***DEBUG*** - Answering CORRECT");
                            used[_index] = true;
                            ClickOnSprite(sprite);
                            break;
                        }
                        _index++;
                    }
                }
                else
                {
                    foreach (var s in test_words)
                    {
                        sprite = s;
                        // Chooses the first unused word that is not the target. With words [A, B,
                        // target, C], three wrong answers pick A, then B, then C.
                        if (s.GetText() != test_dataSetWords[_questionIndex].Target && !used[_index])
                        {
                            _logger.Info("***DEBUG*** - Answering INCORRECT");
                            used[_index] = true;
                            ClickOnSprite(sprite);
                            break;
                        }
                        _index++;
                    }
                }
            }
            else
                _automation.Controller.ReleaseMouseButton(0, true);
        }

        /// <summary>
        /// Once waitTime has passed since the last selection, it records the given value in
        /// _comingFromState and clicks the center of the checkmark. Called on every poll until
        /// then.
        /// </summary>
        void CheckAnswer(int comingFromState)
        {
            if((_dateTime.Now - _startTime).TotalMilliseconds > waitTime)
            {
                _comingFromState = comingFromState;
                if (!_automation.Controller.IsProcessingClick)
                {
                    // Center point: for ScreenX 200 and Width 80 the x is 200 + 40 = 240; y is
                    // found the same way.
                    var pt = new Point(test_Checkmark.ScreenX + test_Checkmark.Width / 2, test_Checkmark.ScreenY + test_Checkmark.Height / 2);
                    _automation.Controller.ClickOnPoint(pt);
                }
                else
                    _automation.Controller.ReleaseMouseButton(0, true);
            }
        }

        /// <summary>
        /// Lowers the predicted score by loss and logs the old and new values.
        /// </summary>
        void DecrementTotalScore(int loss)
        {
            _logger.Info("***DEBUG*** - Subtracting " + loss + " from the total score. Old score: " + _datasetScore + ". New score: " + (_datasetScore - loss));
            _datasetScore = _datasetScore - loss;
        }

        /// <summary>
        /// Outside GUI mode, calls InitializeGraphic for the three named graphics during the intro.
        /// </summary>
        void ForceDownloadRarelyUsedIGraphics()
        {
            if (!_automationDetector.IsGUIMode)
            {
                InitializeGraphic("score_7");
                InitializeGraphic("score_8");
                InitializeGraphic("score_9");
            }
        }

        /// <summary>
        /// Puts in Flow the "state.0" keys expected for the mode. Functionality sees each word
        /// right first time (1, 2, 3, 5, 13). Calculator visits every state but 5, including the
        /// clue-button states 4, 7 and 10. General starts with the common states, and
        /// SetCorrectIncorrect adds the rest.
        /// </summary>
        void SetFlow()
        {
            if (_automation.TestMode == TestModes.Functionality)
            {
                _automation.Flow.Add("1.0", false);
                _automation.Flow.Add("2.0", false);
                _automation.Flow.Add("3.0", false);
                _automation.Flow.Add("5.0", false);
                _automation.Flow.Add("13.0", false);
            }
            if (_automation.TestMode == TestModes.Calculator)
            {
                _automation.Flow.Add("1.0", false);
                _automation.Flow.Add("2.0", false);
                _automation.Flow.Add("3.0", false);
                _automation.Flow.Add("4.0", false);
                _automation.Flow.Add("6.0", false);
                _automation.Flow.Add("7.0", false);
                _automation.Flow.Add("8.0", false);
                _automation.Flow.Add("9.0", false);
                _automation.Flow.Add("10.0", false);
                _automation.Flow.Add("11.0", false);
                _automation.Flow.Add("12.0", false);
                _automation.Flow.Add("13.0", false);
            }
            if (_automation.TestMode == TestModes.General)
            {
                _automation.Flow.Add("1.0", false);
                _automation.Flow.Add("2.0", false);
                _automation.Flow.Add("3.0", false);
                _automation.Flow.Add("13.0", false);
            }
        }
        #endregion

        #endregion
    }
}
