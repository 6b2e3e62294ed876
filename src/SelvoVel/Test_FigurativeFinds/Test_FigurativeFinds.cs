/*
 * Drives the figurative-finds activity by subclassing it. Each method tagged with a State
 * attribute first runs the activity's own logic for that state. It then acts on the current
 * StateManager.Interaction number by releasing or pressing the mouse, picking sentences, meanings,
 * picture pieces and arrows according to the automation test mode. A state method is entered again
 * for each interaction, so fields carry progress between calls: selection flags stop repeat
 * choices, and _xOffset/_yOffset shift a click point after each release that did not take. SetFlow
 * runs from the constructor and registers keys of the form "State.0", matching the VerifyFlow
 * calls made at interaction 0.
 */
namespace SelvoVel.Test_FigurativeFinds
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Lanvania.Automation;
    using Lanvania.Automation.Interface;
    using Common;
    using FigurativeFinds;
    using Interface.Attributes;
    using Interface.Factory;
    using Interface.Framework;
    using Interface.Primitives;
    using Interface.Sprites;
    using Point = Common.Point;

    /// <summary>
    /// Marks the class as an automation test and enables it for three test modes; the state methods
    /// read the active mode from _automation.TestMode.
    /// </summary>
    [AutomationActivityTest]
    [AutomationMode(TestModes.FirstAttempt, allowed: true)]
    [AutomationMode(TestModes.SharedAttempt, allowed: true)]
    [AutomationMode(TestModes.FirstCorrectSecondRandom, allowed: true)]
    public class Test_FigurativeFinds : FigurativeFinds
    {
        /// <summary>
        /// Milliseconds a held click may wait for the activity to react before it is released
        /// anyway. It is compared with the time since _startTime in the sentence, incorrect and
        /// picture states.
        /// </summary>
        const int WaitTimeBeforeAction = 1000;
        private readonly IAutomation _automation;
        private readonly IAutomationDetector _automationDetector;
        private readonly ILogger _logger;
        /// <summary>
        /// Stays -1 until the first state call copies StateManager.Interaction into it; each state
        /// method refreshes it before its switch.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// When true, enables the extra Info log lines guarded by it; a few log lines are written
        /// regardless.
        /// </summary>
        private bool _debug = false;
        private IText _incorrectMeaning;
        private string _incorrectSentence;
        /// <summary>
        /// _posted makes the final result go out once. _passed starts true and is threaded through
        /// VerifyFlowAtEnd in the finish state.
        /// </summary>
        private bool _posted = false;
        private bool _passed = true;
        private bool _sentenceSelected;
        private bool _meaningSelected;
        private bool _passageRead;
        private bool _picSelected;
        /// <summary>
        /// Number of picture pieces seen at RevealPicState interaction 0. A lower count later means
        /// a piece was taken away, which is read as a successful click.
        /// </summary>
        private int _picCount;
        /// <summary>
        /// _clickPoint is the raw target computed from the passage text; _pointToClick is that
        /// target plus the current offsets and is what is actually clicked.
        /// </summary>
        private Point _clickPoint, _pointToClick;
        /// <summary>
        /// Offsets are set by ResetOffsets and grow after each timed-out or finished press.
        /// _arrowPressedCount counts arrow clicks in the finish state.
        /// </summary>
        private int _xOffset, _yOffset, _arrowPressedCount;
        private bool _pressingArrowsCompleted;
        private IText _sentenceObject;
        /// <summary>
        /// Incorrect sentences already used, so SelectIncorrectSentence never returns the same
        /// wrong sentence twice within a run; cleared at intro interaction 0.
        /// </summary>
        private List<string> _selectedChoices = new List<string>();
        /// <summary>
        /// Holds the automation script when one exists and the test type lacks the Sequence flag.
        /// </summary>
        private Dictionary<string, object> listScriptString = null;
        /// <summary>
        /// Set just after a press, through the injected clock _dateTime rather than the system
        /// clock, to time the wait against WaitTimeBeforeAction.
        /// </summary>
        private DateTime _startTime;
        private readonly IDateTime _dateTime;

        public Test_FigurativeFinds(ActivityDependencies dependencies, ISelectableTextFactory paragraphTextFactory,
            IProgressDotsFactory progressDotsFactory, IAutomation automation, IAutomationDetector automationDetector, IDateTime dateTime) : base(
            dependencies, paragraphTextFactory, progressDotsFactory)
        {
            _automation = automation;
            _automationDetector = automationDetector;
            _logger = dependencies.Logger;
            // Registers this activity instance with the automation before SetFlow runs. SetFlow
            // needs _automation and its TestMode, so the field must be assigned first.
            _automation.SetupAutomation(this, true);
            _dateTime = dateTime;
            SetFlow();
        }

        [State(States.IntroState1)]
        public void IntroState1()
        {
            // When the automation asks to end the activity, the state skips its own logic and
            // automation steps and calls LetsGo instead.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    // Captured before the real state call, so the switch below acts on the
                    // interaction this call was entered for, even if the activity code advances
                    // StateManager.
                    _currentInteraction = StateManager.Interaction;
                    //Automation: Real Method Call
                    try
                    {
                        // The activity's own state logic runs first, so the sprites it sets up for
                        // this interaction exist before automation touches them. Its exceptions
                        // are logged as activity errors and do not skip the automation switch.
                        Intro_State1();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // The script is stored only when one exists and the Sequence bit is
                            // clear in the TestType flags.
                            if (_automation.Script != null && (_automation.TestType & TestTypes.Sequence) != TestTypes.Sequence)
                            {
                                _logger.Info("@@@@ DEBUG @@@@ - Automation.Automation.Script NOT NULL");
                                listScriptString = _automation.Script;
                            }
                            else
                            {
                                _logger.Info("@@@@ DEBUG @@@@ - Automation.Automation.Script IS NULL");
                            }
                            // Starts each pass through the activity with no incorrect sentences
                            // used.
                            _selectedChoices.Clear();
                            break;
                        case 2:
                            ResetOffsets();
                            _passageRead = false;
                            if (!_automationDetector.IsGUIMode)
                            {
                                // Outside GUI mode the passage background is given a fixed 800 by
                                // 390 size.
                                test_passageBackground.Height = 390;
                                test_passageBackground.Width = 800;
                            }
                            break;
                        case 9:
                            // Each call does only half a click. If the button is still down from
                            // the previous interaction it is released; otherwise a new click is
                            // made. The same pattern repeats in the other states.
                            if (_automation.Controller.IsProcessingClick)
                            {
                                _automation.Controller.ReleaseMouseButton();
                            }
                            else if (!_passageRead && test_readToMe.IsEnabled && _automation.TestMode == TestModes.FirstAttempt)
                            {
                                _automation.Controller.ClickOnSprite(test_readToMe);
                                _passageRead = true;
                            }
                            break;
                        case 11:
                            if (_automation.Controller.IsProcessingClick)
                            {
                                _automation.Controller.ReleaseMouseButton();
                            }
                            else
                            {
                                _automation.Controller.ClickOnSprite(test_check);
                            }
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }
        
        [State(States.FindSentenceState)]
        public void FindSentenceState2()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    //Automation: Real Method Call
                    try
                    {
                        Sentence_State2();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            _sentenceSelected = false;
                            ResetOffsets();
                            // Kept for later sentence clicks, including those in IncorrectState5,
                            // which reuses this object rather than fetching it again.
                            _sentenceObject = test_thePassage.TextObject;
                            break;
                        case 3:
                            // A press on the passage is held until the check button enables,
                            // meaning a sentence was picked, or until 1000 ms pass. After release
                            // the offsets move so a retry lands on a nearby pixel: in GUI mode by
                            // 5 on each axis, from (1,15) to (6,20), otherwise by 1.
                            if (_automation.Controller.IsProcessingClick)
                            {
                                if (test_check.IsEnabled || (_dateTime.Now - _startTime).TotalMilliseconds > WaitTimeBeforeAction)
                                {
                                    if (_debug)
                                    {
                                        _logger.Info("@@@@@@@@ INFO @@@@@@@@ - Release Mouse Button");
                                    }
                                    _automation.Controller.ReleaseMouseButton();
                                    if (_automationDetector.IsGUIMode)
                                    {
                                        _xOffset = _xOffset + 5;
                                        _yOffset = _yOffset + 5;
                                    }
                                    else
                                    {
                                        _xOffset++;
                                        _yOffset++;
                                    }
                                }
                                // Returning here keeps a release and a new press from happening in
                                // the same call.
                                return;
                            }
                            // A new sentence click is made only while nothing is selected yet,
                            // which is shown by the check button being disabled, and while the
                            // passage accepts input.
                            if (!test_check.IsEnabled && test_thePassage.IsEnabled)
                            {
                                switch (_automation.TestMode)
                                {
                                    case TestModes.FirstAttempt:
                                        _clickPoint = GetSentencePointToClick(_sentenceObject, test_correctSentence);
                                        if (_debug)
                                        {
                                            _logger.Info($"@@@@@@@@ INFO @@@@@@@@ - Selecting the CORRECT sentence: {test_correctSentence}");
                                        }
                                        break;
                                    case TestModes.SharedAttempt:
                                        // SharedAttempt picks the next wrong sentence not used
                                        // before in this run, so repeated attempts try different
                                        // wrong answers.
                                        _incorrectSentence = SelectIncorrectSentence(test_leData[test_timeThru].Choices);
                                        if (_debug)
                                        {
                                            _logger.Info($"@@@@@@@@ INFO @@@@@@@@ - Selecting the INCORRECT sentence: {_incorrectSentence}");
                                        }
                                        _clickPoint = GetSentencePointToClick(_sentenceObject, _incorrectSentence);
                                        break;
                                    case TestModes.FirstCorrectSecondIncorrect:
                                        // The per-pass answer is looked up by the pass number
                                        // test_timeThru as a string key. True selects the correct
                                        // sentence and false selects an unused wrong one.
                                        if (_automation.GetAnswer(test_timeThru.ToString()))
                                        {
                                            _clickPoint = GetSentencePointToClick(_sentenceObject, test_correctSentence);
                                        }
                                        else
                                        {
                                            _incorrectSentence = SelectIncorrectSentence(test_leData[test_timeThru].Choices);
                                            _clickPoint = GetSentencePointToClick(_sentenceObject, _incorrectSentence);
                                        }
                                        break;
                                    case TestModes.FirstCorrectSecondRandom:
                                        string sentenSelected = test_correctSentence;
                                        // Picks a wrong sentence while test_timesIncorrect is
                                        // below 1, so the first try is incorrect; once one miss is
                                        // recorded the correct sentence is chosen.
                                        if (test_timesIncorrect < 1)
                                        {
                                            sentenSelected = SelectIncorrectSentence(test_leData[test_timeThru].Choices);
                                        }
                                        _clickPoint = GetSentencePointToClick(_sentenceObject, sentenSelected);
                                        break;
                                }
                                if (_debug)
                                {
                                    _logger.Info($"@@@@@@@@ INFO @@@@@@@@ - Click Point: ({Math.Round(_clickPoint.X, 2)},{Math.Round(_clickPoint.Y, 2)})");
                                }
                                // The offsets are added after the text position is converted to
                                // screen space, so they move the click within the chosen sentence.
                                _pointToClick = new Point(_clickPoint.X + _xOffset, _clickPoint.Y + _yOffset);
                                if (_debug)
                                {
                                    _logger.Info($"@@@@@@@@ INFO @@@@@@@@ - Point to Click: ({Math.Round(_pointToClick.X, 2)},{Math.Round(_pointToClick.Y, 2)})");
                                }
                                _automation.Controller.ClickOnPoint(_pointToClick);
                                // Starts the 1000 ms window checked on the next call while the
                                // press is held.
                                _startTime = _dateTime.Now;
                            }
                            else
                            {
                                // Once a sentence is selected and the check button is enabled,
                                // pressing it submits the choice.
                                if (test_check.IsEnabled)
                                {
                                    if (_debug)
                                    {
                                        _logger.Info("@@@@@@@@ INFO @@@@@@@@ - Click on CHECK MARK");
                                    }
                                    _automation.Controller.ClickOnSprite(test_check);
                                }
                            }
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }
        
        [State(States.SelectMeaningState)]
        public void SelectMeaningState3()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    //Automation: Real Method Call
                    try
                    {
                        Meaning_State3();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // Cleared on entry so one meaning is chosen per visit to this state;
                            // set again after a click to move on to the check button.
                            _meaningSelected = false;
                            break;
                        case 5:
                            if (_automation.Controller.IsProcessingClick)
                            {
                                _automation.Controller.ReleaseMouseButton();
                            }
                            else if (!_meaningSelected)
                            {
                                switch (_automation.TestMode)
                                {
                                    case TestModes.FirstAttempt:
                                        // Clicks every meaning sprite whose text equals the
                                        // correct meaning, normally one.
                                        foreach (var meaning in test_theMeanings.Where(meaning => meaning.GetText().Equals(test_correctMeaning)))
                                        {
                                            // Even pass numbers click the meaning sprite itself
                                            // and odd ones its first child, so both targets get
                                            // used across passes.
                                            if (test_timeThru % 2 == 0)
                                            {
                                                _automation.Controller.ClickOnSprite(meaning);
                                            }
                                            else
                                            {
                                                _automation.Controller.ClickOnSprite(meaning.Children[0]);
                                            }
                                            if (_debug)
                                            {
                                                _logger.Info($"@@@@@@@@ INFO @@@@@@@@ - Selecting the CORRECT meaning: {test_correctMeaning}");
                                            }
                                            _meaningSelected = true;
                                        }
                                        break;
                                    case TestModes.SharedAttempt:
                                        // Takes the first enabled meaning that is not correct; its
                                        // text is logged only in debug mode.
                                        _incorrectMeaning = GetNextIncorrectAnswer();
                                        _automation.Controller.ClickOnSprite(_incorrectMeaning);
                                        if (_debug)
                                        {
                                            _logger.Info($"@@@@@@@@ INFO @@@@@@@@ - Selecting the INCORRECT meaning: {_incorrectMeaning.GetText()}");
                                        }
                                        _meaningSelected = true;
                                        break;
                                    case TestModes.FirstCorrectSecondIncorrect:
                                        if (_automation.GetAnswer(test_timeThru.ToString()))
                                        {
                                            foreach (var meaning in test_theMeanings.Where(meaning => meaning.GetText().Equals(test_correctMeaning)))
                                            {
                                                _automation.Controller.ClickOnSprite(meaning);
                                                _meaningSelected = true;
                                            }
                                        }
                                        else
                                        {
                                            _incorrectMeaning = GetNextIncorrectAnswer();
                                            _automation.Controller.ClickOnSprite(_incorrectMeaning);
                                            _meaningSelected = true;
                                        }
                                        break;
                                    case TestModes.FirstCorrectSecondRandom:
                                        // Same rule as for sentences: wrong while no miss is
                                        // recorded yet, correct afterwards.
                                        if (test_timesIncorrect < 1)
                                        {
                                            _incorrectMeaning = GetNextIncorrectAnswer();
                                            _automation.Controller.ClickOnSprite(_incorrectMeaning);
                                            _meaningSelected = true;
                                        }
                                        else
                                        {
                                            foreach (var meaning in test_theMeanings.Where(meaning => meaning.GetText().Equals(test_correctMeaning)))
                                            {
                                                _automation.Controller.ClickOnSprite(meaning);
                                                _meaningSelected = true;
                                            }
                                        }
                                        break;
                                }
                            }
                            else
                            {
                                // After a meaning is chosen, later calls press the check button
                                // once it is enabled.
                                if (test_check.IsEnabled)
                                {
                                    _automation.Controller.ClickOnSprite(test_check);
                                }
                            }
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }
        
        [State(States.CorrectState)]
        public void CorrectState4()
        {
            // No automation actions are needed here; the helper only wraps the activity's own
            // Correct_State4 for this state and interaction.
            _automation.EmptyAutomationState(Correct_State4, StateManager.State, StateManager.Interaction);
        }
        
        [State(States.IncorrectState)]
        public void IncorrectState5()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    //Automation: Real Method Call
                    try
                    {
                        Incorrect_State5();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // Offsets and both selection flags are reset, so the retry after a
                            // wrong answer starts from fresh click positions.
                            ResetOffsets();
                            _sentenceSelected = false;
                            _meaningSelected = false;
                            break;
                        case 3:
                            // Same hold-then-release rule as FindSentenceState2. Here the y offset
                            // grows by 1 even in GUI mode, and _sentenceSelected is cleared so the
                            // sentence can be clicked again if the press did not register.
                            if (_automation.Controller.IsProcessingClick)
                            {
                                if (test_check.IsEnabled || (_dateTime.Now - _startTime).TotalMilliseconds > WaitTimeBeforeAction)
                                {
                                    if (_debug)
                                    {
                                        _logger.Info("@@@@@@@@ INFO @@@@@@@@ - Release Mouse Button");
                                    }
                                    _automation.Controller.ReleaseMouseButton();
                                    _sentenceSelected = false;
                                    if (_automationDetector.IsGUIMode)
                                    {
                                        _xOffset = _xOffset + 5;
                                        _yOffset++;
                                    }
                                    else
                                    {
                                        _xOffset++;
                                        _yOffset++;
                                    }
                                }
                                return;
                            }
                            // test_selectingSentence tells whether the activity is asking for the
                            // sentence or for the meaning on this retry.
                            if (test_selectingSentence)
                            {
                                // The correct sentence is supplied only once test_timesIncorrect
                                // exceeds 1. With a count of 0 or 1 no sentence is clicked here
                                // and the call does nothing.
                                if (!_sentenceSelected && test_timesIncorrect > 1)
                                {
                                    // Relies on _sentenceObject having been set at
                                    // FindSentenceState interaction 0 earlier in the run.
                                    _clickPoint = GetSentencePointToClick(_sentenceObject, test_correctSentence);
                                    if (_debug)
                                    {
                                        _logger.Info($"@@@@@@@@ INFO @@@@@@@@ - Selecting the CORRECT sentence: {test_correctSentence}");
                                    }
                                    _pointToClick = new Point(_clickPoint.X + _xOffset, _clickPoint.Y + _yOffset);
                                    _automation.Controller.ClickOnPoint(_pointToClick);
                                    _startTime = _dateTime.Now;
                                    _sentenceSelected = true;
                                }
                            }
                            else if (!_meaningSelected && test_timesIncorrect > 1)
                            {
                                // The correct meaning likewise waits for more than one miss. This
                                // log line is not guarded by _debug.
                                foreach (var meaning in test_theMeanings.Where(meaning => meaning.GetText().Equals(test_correctMeaning)))
                                {
                                    _automation.Controller.ClickOnSprite(meaning);
                                    _logger.Info($"@@@@@@@@ INFO @@@@@@@@ - Selecting the CORRECT meaning: {meaning.GetText()}");
                                    _meaningSelected = true;
                                }
                            }
                            else
                            {
                                // Once a selection is made, or no automated pick applies, the
                                // check button is pressed when enabled.
                                if (test_check.IsEnabled)
                                {
                                    if (_debug)
                                    {
                                        _logger.Info("@@@@@@@@ INFO @@@@@@@@ - Click on CHECK MARK");
                                    }
                                    _automation.Controller.ClickOnSprite(test_check);
                                }
                            }
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State(States.RevealPicState)]
        public void RevealPicState6()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    //Automation: Real Method Call
                    try
                    {
                        Reveal_State6();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            ResetOffsets();
                            _picSelected = false;
                            // The piece count snapshot lets interaction 3 detect a piece being
                            // removed.
                            _picCount = test_picPieces.Count;
                            if (!_automationDetector.IsGUIMode)
                            {
                                // Outside GUI mode the first piece is moved to a fixed position,
                                // (10,10), before any click.
                                test_picPieces[0].X = 10;
                                test_picPieces[0].Y = 10;
                            }
                            break;

                        case 3:
                            if (_automation.Controller.IsProcessingClick)
                            {
                                // A held press on a piece is released as soon as the piece count
                                // drops or after 1000 ms. The offsets then grow, by 10 in GUI mode
                                // and by 2 otherwise, so a retry lands elsewhere on the next piece
                                // or the same one.
                                if (test_picPieces.Count < _picCount || (_dateTime.Now - _startTime).TotalMilliseconds > WaitTimeBeforeAction)
                                {
                                    _automation.Controller.ReleaseMouseButton();
                                    if (_automationDetector.IsGUIMode)
                                    {
                                        _xOffset = _xOffset + 10;
                                        _yOffset = _yOffset + 10;
                                    }
                                    else
                                    {
                                        _xOffset = _xOffset + 2;
                                        _yOffset = _yOffset + 2;
                                    }
                                    // Cleared after release so the next call can press the current
                                    // first piece, which is a new piece if the last one was
                                    // removed.
                                    _picSelected = false;
                                }
                            }
                            else
                            {
                                // Always targets index 0 of test_picPieces, so a removed piece
                                // brings the next one into that slot.
                                if (test_picPieces[0].IsClickable && !_picSelected)
                                {
                                    // The current offsets are passed into the click call so the
                                    // press point shifts between retries.
                                    _automation.Controller.ClickOnSprite(test_picPieces[0],true, 0, _xOffset, _yOffset);
                                    _picSelected = true;
                                    _startTime = _dateTime.Now;
                                }
                            }
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }
        
        [State(States.FinishState)]
        public void FinishState7()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    //Automation: Real Method Call
                    try
                    {
                        Fin_State7();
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
                        case 4:
                            // With individualized passages the arrow step is skipped; otherwise
                            // the counter is reset for interaction 5.
                            if (test_individualizedPassages)
                            {
                                _pressingArrowsCompleted = true;
                            }
                            else
                            {
                                _arrowPressedCount = 0;
                                _pressingArrowsCompleted = false;
                            }
                            break;
                        case 5:
                            if (_automation.Controller.IsProcessingClick)
                            {
                                _automation.Controller.ReleaseMouseButton();
                            }
                            else if (!_pressingArrowsCompleted)
                            {
                                // One arrow press per call. Counts 0 and 1 press right, and counts
                                // 2 and 3 press left, so after four presses (two right, two left)
                                // the sequence is complete.
                                if (_arrowPressedCount < 2)
                                {
                                    _automation.Controller.ClickOnSprite(test_rightArrow);
                                    _arrowPressedCount++;
                                }
                                else
                                {
                                    _automation.Controller.ClickOnSprite(test_leftArrow);
                                    _arrowPressedCount++;
                                }
                                if (_arrowPressedCount >= 4)
                                {
                                    _pressingArrowsCompleted = true;
                                }
                            }
                            else if (!_posted && _pressingArrowsCompleted)
                            {
                                // After the arrows, the flow check runs and its result is posted
                                // once. Later calls fall through to AutomationLetsGo.
                                _passed = _automation.VerifyFlowAtEnd(_passed);
                                _posted = true;
                                _logger.Info($"Final result: {_passed} TestMode: {_automation.TestMode} Dataset: {DataSet}");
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
        }

      
        [State(States.ReadPassageState)]
        public void ReadPassageState8()
        {
            // Another state with no automation actions; only the activity's Read_State8 runs
            // through the helper.
            _automation.EmptyAutomationState(Read_State8, StateManager.State, StateManager.Interaction);
        }
        
        [State(States.RewardScreen)]
        public void RewardScreenState()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    //Automation: Real Method Call
                    try
                    {
                        // Runs the base activity's reward screen logic, which this method replaces
                        // for the RewardScreen state.
                        base.RewardScreenState();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        // At interaction 53 of the reward screen the automation moves the activity
                        // on.
                        case 53:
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
        /// Filters out the correct sentence and any sentence already used, then takes the first
        /// remaining one and records it. For choices [A, B, C] with B correct, the first call
        /// returns A and the second C. Once all are used it returns string.Empty.
        /// </summary>
        private string SelectIncorrectSentence(List<string> sentenceChoices)
        {
            string sentenceSelected = string.Empty;
            foreach (string t in from t in sentenceChoices where !t.Equals(test_correctSentence) where !HasSentenceAlreadyBeenSelected(t) select t)
            {
                _selectedChoices.Add(t);
                sentenceSelected = t;
                break;
            }
            return sentenceSelected;
        }

        /// <summary>
        /// Uses string.Equals, so the match is exact and case-sensitive.
        /// </summary>
        private bool HasSentenceAlreadyBeenSelected(string choice)
        {
            if (_selectedChoices.Any(sentence => sentence.Equals(choice)))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Finds the first occurrence of the choice in the passage text, converts that character
        /// index to a location inside the text object, then adds the passage's own location to get
        /// the click point.
        /// </summary>
        private Point GetSentencePointToClick(IText sentenceObject, string choice)
        {
            return sentenceObject.ConvertPositionToLocation(sentenceObject.GetText().IndexOf(choice)) + test_thePassage.Location;
        }

        /// <summary>
        /// Scans test_theMeanings in order and returns the first enabled meaning whose text differs
        /// from the correct one, or null if there is none. Callers hand the result straight to
        /// ClickOnSprite.
        /// </summary>
        private IText GetNextIncorrectAnswer()
        {
            IText answer = null;
            for (int i = 0; i < test_theMeanings.Length; i++)
            {
                if (test_theMeanings[i].GetText() != test_correctMeaning && test_theMeanings[i].IsEnabled)
                {
                    answer = test_theMeanings[i];
                    break;
                }
            }
            return answer;
        }

        /// <summary>
        /// Starting offsets are (1,15) in GUI mode and (1,1) otherwise. The states then grow them
        /// after each release, so this is called on entering each clicking state.
        /// </summary>
        private void ResetOffsets()
        {
            if (_automationDetector.IsGUIMode)
            {
                _xOffset = 1;
                _yOffset = 15;
            }
            else
            {
                _xOffset = 1;
                _yOffset = 1;
            }
        }

        /// <summary>
        /// Registers the six states every run should reach at interaction 0, all initially false.
        /// One more is added by mode: ReadPassageState for FirstAttempt, and IncorrectState for the
        /// modes that answer wrongly at some point.
        /// </summary>
        private void SetFlow()
        {
            _automation.Flow.Add($"{States.IntroState1}.0", false);
            _automation.Flow.Add($"{States.FindSentenceState}.0", false);
            _automation.Flow.Add($"{States.SelectMeaningState}.0", false);
            _automation.Flow.Add($"{States.CorrectState}.0", false);
            _automation.Flow.Add($"{States.RevealPicState}.0", false);
            _automation.Flow.Add($"{States.FinishState}.0", false);
            switch (_automation.TestMode)
            {
                case TestModes.FirstAttempt:
                    _automation.Flow.Add($"{States.ReadPassageState}.0", false);
                    break;
                case TestModes.SharedAttempt:
                case TestModes.FirstCorrectSecondRandom:
                case TestModes.FirstCorrectSecondIncorrect:
                    _automation.Flow.Add($"{States.IncorrectState}.0", false);
                    break;
            }
        }
    }
}
