/*
 * Drives the Spanish cognates practice activity as an automated test by subclassing it and
 * overriding each state handler. Every handler first runs the activity's own handler for the
 * current state, then acts on the interaction number it saw on entry: it flips answer cards, drags
 * a chosen option card onto the missing-card target, or clicks the review-word rectangles, all
 * through the automation controller. Shared fields record which card to flip next, which card to
 * drag and whether the activity should land in a correct or incorrect state, so the answer states
 * can check the outcome. The end sequence verifies the recorded flow, logs, posts the result and
 * then hands control back to the automation. Exceptions from the activity are logged as product
 * failures and exceptions from the test steps as script errors, and both set Passed to false and
 * EndTest to true.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Primitives;
using ValneRex.Sprites;
using SelvoVel;

namespace SelvoVel.Test_CognadosPractica
{
    /// <summary>
    /// Each AutomationMode attribute registers one test mode for this class; three of the five also
    /// pass Language.Spanish.
    /// </summary>
    [AutomationActivityTest]
    [AutomationMode(TestModes.Normal, Language.Spanish, true)]
    [AutomationMode(TestModes.NormalIncorrect, Language.Spanish, true)]
    [AutomationMode(TestModes.AllCorrect, true)]
    [AutomationMode(TestModes.SecondIncorrect, true)]
    [AutomationMode(TestModes.FirstIncorrect, Language.Spanish, true)]
    public class Test_CognadosPractica : CognadosPractica.CognadosPractica
    {
        #region Fields

        /// <summary>
        /// Shared automation object: its State counter is the sub-step index used by
        /// ClickAndDragCard and ClickOnAllWordsAtEnd, Flow holds the expected state keys, and
        /// Passed and EndTest stop the run after an exception.
        /// </summary>
        private readonly IAutomation _automation;
        private readonly ValneRex.Framework.ILogger _logger;
        private readonly IAutomationDetector _automationDetector;
        /// <summary>
        /// Start of a 1000 ms wait: set here, reset by ClickOnAllWordsAtEnd after each released
        /// click and by each step of the end sequence in PlayEndCardAudio_State.
        /// </summary>
        private DateTime _startTime;
        private readonly IDateTime _dateTime;

        /// <summary>
        /// Current and target points of a drag; the current point is passed by ref to WalkToPoint,
        /// which can move it on each call until the target is reached.
        /// </summary>
        private Point _startingPoint;
        private Point _endingPoint;
        /// <summary>
        /// Interaction seen on entry to the current handler; -1 until the first handler runs.
        /// </summary>
        private int _currentInteraction = -1;

        /// <summary>
        /// Index into test_optionCardsBack of the next card to flip; set back to 0 at interaction 0
        /// of Correct_State and SecondIncorrect_State, before the next question.
        /// </summary>
        private int _flippedCardIndex = 0;
        /// <summary>
        /// Index into test_optionCards of the card the drag steps move; chosen in
        /// FlipCardState_State, FirstIncorrect_State or SecondIncorrect_State.
        /// </summary>
        private int _selectedCardToDrag = 0;

        /// <summary>
        /// Which step of the end sequence runs next: 0 verify flow, 1 log, 2 post result, 3 set
        /// _posted.
        /// </summary>
        int _endStateCount = 0;
        bool _posted = false;
        bool _passed = true;
        /// <summary>
        /// What the test expects the next drag to produce; the answer states compare it with the
        /// state the activity actually entered and clear _passed on a mismatch.
        /// </summary>
        private bool _correctAnswerExpected = true;
        /// <summary>
        /// Becomes true once every review rectangle has been clicked, which unlocks the end
        /// sequence in both end handlers.
        /// </summary>
        bool _clickedOnAllWordsAtEnd = false;

        /// <summary>
        /// Gets the automation script dictionary at splash interaction 0 when one exists and the
        /// run is not a sequence run; otherwise stays null.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, object> listScriptString = null;
        #endregion

        #region Constructors

        /// <summary>
        /// Stores the dependencies, registers this instance with the automation, starts the wait
        /// timer and seeds the expected flow.
        /// </summary>
        public Test_CognadosPractica(ActivityDependencies dependencies, IAutomation auto,
            IAutomationDetector automationDetector, IDateTime dateTime)
            : base(dependencies)
        {
            _automation = auto;
            _logger = dependencies.Logger;
            // The automation gets this instance before SetFlow writes into its Flow dictionary.
            _automation.SetupAutomation(this, true);
            _automationDetector = automationDetector;
            _dateTime = dateTime;
            _startTime = _dateTime.Now;
            // Must come after _automation is assigned, since SetFlow writes straight into
            // _automation.Flow.
            SetFlow();
        }
        #endregion

        #region State logic

        /////////////////////////////////////////////////////////////////////////////////////////////////
        [State(1)]
        public void ASplashScreen_State()
        {
            // Each handler first asks the automation whether to end; if so it calls LetsGo and
            // skips both the activity's handler and the test steps.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
                // Captured before the activity's handler runs, so the switch below acts on the
                // interaction at entry even if that handler advances StateManager.Interaction; the
                // error messages read StateManager live and can show the later value.
                _currentInteraction = StateManager.Interaction;
                try
                {
                    // Inner try separates exceptions from the activity from errors in the test
                    // steps; it does not rethrow, so the switch below still runs after a product
                    // failure.
                    base.SplashScreen_State();
                }
                catch (Exception e)
                {
                    _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                        StateManager.State, StateManager.Interaction, e.Message));
                    _logger.Error(e.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }

                // Interaction 0 is the first call in a state; here it checks the state against the
                // flow and records the script.
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);

                        // A recorded script is kept only outside sequence runs.
                        if (_automation.Script != null && (((_automation.TestType & TestTypes.Sequence) != TestTypes.Sequence)))
                        {
                            _logger.Info("@@@@ DEBUG @@@@ - Automation.Automation.Script NOT NULL");
                            listScriptString = _automation.Script;
                        }

                        else
                        {
                            _logger.Info("@@@@ DEBUG @@@@ - Automation.Automation.Script IS NULL");
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                // The format places the automation State as argument {3} before the message {2};
                // the outer catch covers the switch and anything the inner catch lets through.
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                    StateManager.State, StateManager.Interaction, e.Message, _automation.State));
                _logger.Error(e.StackTrace);
                _automation.Passed = false;
                _automation.EndTest = true;
            }
        }

        /////////////////////////////////////////////////////////////////////////////////////////////////
        [State(2)]
        public void FirstQuestion_State()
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
                    base.FirstQuestion_State();
                }
                catch (Exception e)
                {
                    _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                        StateManager.State, StateManager.Interaction, e.Message));
                    _logger.Error(e.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    // At interaction 10 each call does at most one half of a card click; FlipCard
                    // returns true only on the call that releases the mouse, so the index moves on
                    // once per full click. With two back cards the calls go press, release (index
                    // 1), press, release (index 2), then nothing more.
                    case 10:
                        if (_flippedCardIndex < test_optionCardsBack.Count)
                        {
                            if (FlipCard())
                                _flippedCardIndex++;
                        }

                        break;
                }
            }
            catch (Exception e)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                    StateManager.State, StateManager.Interaction, e.Message, _automation.State));
                _logger.Error(e.StackTrace);
                _automation.Passed = false;
                _automation.EndTest = true;
            }
        }

        /////////////////////////////////////////////////////////////////////////////////////////////////
        [State(3)]
        public void AdditionalQuestions_State()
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
                    base.AdditionalQuestions_State();
                }
                catch (Exception e)
                {
                    _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                        StateManager.State, StateManager.Interaction, e.Message));
                    _logger.Error(e.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    // The same one-step card flipping as in FirstQuestion_State, here at
                    // interaction 9.
                    case 9:
                        if (_flippedCardIndex < test_optionCardsBack.Count)
                        {
                            if (FlipCard())
                                _flippedCardIndex++;
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                    StateManager.State, StateManager.Interaction, e.Message, _automation.State));
                _logger.Error(e.StackTrace);
                _automation.Passed = false;
                _automation.EndTest = true;
            }
        }

        /////////////////////////////////////////////////////////////////////////////////////////////////
        [State(4)]
        public void FirstIncorrect_State()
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
                    base.FirstIncorrect_State();
                }
                catch (Exception e)
                {
                    _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                        StateManager.State, StateManager.Interaction, e.Message));
                    _logger.Error(e.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        // Entering the wrong-answer state while a correct answer was expected
                        // fails the test, though the run carries on.
                        if (_correctAnswerExpected)
                        {
                            _logger.Error(string.Format("**AUTOMATION TEST FAILED** - In Wrong Answer State when Correct answer was expected for Question #({0})", test_currQuestionNum));
                            _passed = false;
                        }
                        break;
                    // After the first wrong answer, FirstIncorrect mode drags the correct card.
                    // Other modes pick the lowest option index that is neither correct nor the
                    // card already dragged, e.g. correct 1 and dragged 0 with three options gives
                    // 2. With only two options no index qualifies, so both fields keep their
                    // values.
                    case 5:
                        if (_automation.TestMode == TestModes.FirstIncorrect)
                        {
                            _selectedCardToDrag = test_correctOptionIndex;
                            _correctAnswerExpected = true;
                        }
                        else
                        {
                            //pick first option not correct....
                            for (int optCardIndex = 0; optCardIndex < test_optionCards.Count; optCardIndex++)
                            {
                                if (test_correctOptionIndex != optCardIndex &&
                                    _selectedCardToDrag != optCardIndex)
                                {
                                    _selectedCardToDrag = optCardIndex;
                                    _correctAnswerExpected = false;
                                    // State 5 is not seeded by SetFlow, so it is added to the
                                    // expected flow only when a second wrong answer is planned.
                                    if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 5)))
                                    {
                                        _automation.Flow.Add(string.Format("{0}.0", 5), false);
                                    }
                                    break;
                                }
                            }
                        }
                        break;
                    case 6:
                         // The drag spans many calls at this interaction, advanced one step per
                         // call by the automation State counter.
                         ClickAndDragCard( test_optionCards[_selectedCardToDrag] );
                        break;
                }
            }
            catch (Exception e)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                    StateManager.State, StateManager.Interaction, e.Message, _automation.State));
                _logger.Error(e.StackTrace);
                _automation.Passed = false;
                _automation.EndTest = true;
            }
        }

        /////////////////////////////////////////////////////////////////////////////////////////////////
        [State(5)]
        public void SecondIncorrect_State()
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
                    base.SecondIncorrect_State();
                }
                catch (Exception e)
                {
                    _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                        StateManager.State, StateManager.Interaction, e.Message));
                    _logger.Error(e.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        if (_correctAnswerExpected)
                        {
                            _logger.Error(string.Format("**AUTOMATION TEST FAILED** - In Wrong Answer State when Correct answer was expected for Question #({0})", test_currQuestionNum));
                            _passed = false;
                        }
                        // Clears the drag and flip indexes so the next question starts from card
                        // 0.
                        _selectedCardToDrag = 0;
                        _flippedCardIndex = 0;
                        break;
                    case 5:
                        // After a second wrong answer the test always drags the correct card and
                        // expects the correct state.
                        _selectedCardToDrag = test_correctOptionIndex;
                        _correctAnswerExpected = true;
                        break;
                    case 6:
                        ClickAndDragCard( test_optionCards[_selectedCardToDrag] );
                        break;
                }
            }
            catch (Exception e)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                    StateManager.State, StateManager.Interaction, e.Message, _automation.State));
                _logger.Error(e.StackTrace);
                _automation.Passed = false;
                _automation.EndTest = true;
            }
        }

        /////////////////////////////////////////////////////////////////////////////////////////////////
        [State(6)]
        public void Correct_State()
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
                    base.Correct_State();
                }
                catch (Exception e)
                {
                    _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                        StateManager.State, StateManager.Interaction, e.Message));
                    _logger.Error(e.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        // Resets flipping so the next question's back cards are flipped from index
                        // 0.
                        _flippedCardIndex = 0;
                        // Reaching the correct state when a wrong answer was planned fails the
                        // test.
                        if (!_correctAnswerExpected)
                        {
                            _logger.Error(string.Format("**AUTOMATION TEST FAILED** - In Correct Answer State when InCorrect answer was expected for Question #({0})", test_currQuestionNum));
                            _passed = false;
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                    StateManager.State, StateManager.Interaction, e.Message, _automation.State));
                _logger.Error(e.StackTrace);
                _automation.Passed = false;
                _automation.EndTest = true;
            }
        }

        /////////////////////////////////////////////////////////////////////////////////////////////////
        [State(7)]
        public void EndofActivity_State()
        {
            //End State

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
                    base.End_State();
                }
                catch (Exception e)
                {
                    _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                        StateManager.State, StateManager.Interaction, e.Message));
                    _logger.Error(e.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    // At interaction 3 the calls first click every review rectangle, then run one
                    // end step per call: verify the flow, log, post, then set _posted; after that
                    // each call hands control to AutomationLetsGo. Its state fields are shared
                    // with PlayEndCardAudio_State, so steps done there are not repeated here.
                    case 3: //Start Review Words sub-state 
                        if (!_clickedOnAllWordsAtEnd)
                        {
                            _clickedOnAllWordsAtEnd = ClickOnAllWordsAtEnd();
                        }
                        else
                        {
                            if (!_posted)
                            {
                                switch (_endStateCount)
                                {
                                    case 0:
                                        // VerifyFlowAtEnd receives the result gathered so far and
                                        // its return value replaces it.
                                        _passed = _automation.VerifyFlowAtEnd(_passed);
                                        _endStateCount++;
                                        break;
                                    case 1:
                                        _logger.Info("Final result: " + _passed +
                                                     " TestMode: " + _automation.TestMode.ToString() +
                                                     " Dataset: " + this.DataSet);
                                        _endStateCount++;
                                        break;
                                    case 2:
                                        // Posts the value that VerifyFlowAtEnd returned in step 0.
                                        _automation.PostFinalResult(_passed);
                                        _endStateCount++;
                                        break;
                                    case 3:
                                        _posted = true;
                                        break;
                                }
                            }
                            else
                            {
                                _automation.AutomationLetsGo(this);
                            }
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                    StateManager.State, StateManager.Interaction, e.Message, _automation.State));
                _logger.Error(e.StackTrace);
                _automation.Passed = false;
                _automation.EndTest = true;
            }
        }

        #region FlipCard State
        /////////////////////////////////////////////////////////////////////////////////////////////////
        [State(100)]
        public void FlipCardState_State()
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
                    base.FlipCard_State();
                }
                catch (Exception e)
                {
                    _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                        StateManager.State, StateManager.Interaction, e.Message));
                    _logger.Error(e.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    // Interaction 2 first flips every back card, one full click per two calls;
                    // once all are flipped, each call chooses the card and moves the drag one
                    // step. The choice is rerun on every call and gives the same card while the
                    // mode and answer stay the same.
                    case 2:
                        if (_flippedCardIndex < test_optionCardsBack.Count)
                        {
                            if (FlipCard())
                                _flippedCardIndex++;
                        }
                        else
                        {
                            // Normal and AllCorrect modes, and SpecificAnswers when the answer for
                            // this question number is true, drag the correct card; every other
                            // mode plans a wrong answer.
                            if (_automation.TestMode == TestModes.Normal ||
                                _automation.TestMode == TestModes.AllCorrect ||
                                (_automation.TestMode == TestModes.SpecificAnswers &&
                                 _automation.GetAnswer(test_currQuestionNum.ToString())))
                            {
                                _selectedCardToDrag = test_correctOptionIndex;
                                _correctAnswerExpected = true;
                            }
                            else
                            {
                                // The first wrong answer leads to state 4, which SetFlow does not
                                // seed, so it is added to the expected flow here.
                                if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 4)))
                                {
                                    _automation.Flow.Add(string.Format("{0}.0", 4), false);
                                }

                                // A wrong card is index 0 unless the correct card is 0, then index
                                // 1; e.g. correct index 0 gives 1 and correct index 2 gives 0.
                                if (test_correctOptionIndex == 0)
                                    _selectedCardToDrag = 1;
                                else
                                    _selectedCardToDrag = 0;
                                _correctAnswerExpected = false;
                            }

                            ClickAndDragCard(test_optionCards[_selectedCardToDrag]);
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                    StateManager.State, StateManager.Interaction, e.Message, _automation.State));
                _logger.Error(e.StackTrace);
                _automation.Passed = false;
                _automation.EndTest = true;
            }
        }
        #endregion FlipCard State

        #region StartBlinking State
        /////////////////////////////////////////////////////////////////////////////////////////////////
        [State(101)]
        public void StartBlinkingState_State()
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
                    base.StartBlinking_State();
                }
                catch (Exception e)
                {
                    _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                        StateManager.State, StateManager.Interaction, e.Message));
                    _logger.Error(e.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 2:
                        // Moves the drag of the already chosen card forward one step per call.
                        ClickAndDragCard( test_optionCards[_selectedCardToDrag] );
                        break;
                }
            }
            catch (Exception e)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                    StateManager.State, StateManager.Interaction, e.Message, _automation.State));
                _logger.Error(e.StackTrace);
                _automation.Passed = false;
                _automation.EndTest = true;
            }
        }
        #endregion StartBlinking State

        #region StartEndCardAudio State
        
        /////////////////////////////////////////////////////////////////////////////////////////////////
        [State(102)]
        public void PlayEndCardAudio_State()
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
                    base.PlayCardAudio_State();
                }
                catch (Exception e)
                {
                    _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                        StateManager.State, StateManager.Interaction, e.Message));
                    _logger.Error(e.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 3: //Start Review Words sub-state 
                        if (!_clickedOnAllWordsAtEnd)
                        {
                            _clickedOnAllWordsAtEnd = ClickOnAllWordsAtEnd();
                        }
                        else
                        {
                            if (!_posted)
                            {
                                if ((_dateTime.Now - _startTime).TotalMilliseconds > 1000)
                                {
                                    switch (_endStateCount)
                                    {
                                        case 0:
                                            _passed = _automation.VerifyFlowAtEnd(_passed);
                                            _startTime = _dateTime.Now;
                                            _endStateCount++;
                                            // Same end sequence as EndofActivity_State, but each
                                            // step waits until more than 1000 ms have passed since
                                            // _startTime and then resets it. Steps 1, 2 and 3 each
                                            // wait over a second, so _posted is set at least three
                                            // seconds after the flow check.
                                            break;
                                        case 1:
                                            _logger.Info("Final result: " + _passed +
                                                         " TestMode: " + _automation.TestMode.ToString() +
                                                         " Dataset: " + this.DataSet);
                                            _startTime = _dateTime.Now;
                                            _endStateCount++;
                                            break;
                                        case 2:
                                            _automation.PostFinalResult(_passed);
                                            _startTime = _dateTime.Now;
                                            _endStateCount++;
                                            break;
                                        case 3:
                                            _startTime = _dateTime.Now;
                                            _posted = true;
                                            break;
                                    }
                                }
                            }
                            else
                            {
                                _automation.AutomationLetsGo(this);
                            }
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                    StateManager.State, StateManager.Interaction, e.Message, _automation.State));
                _logger.Error(e.StackTrace);
                _automation.Passed = false;
                _automation.EndTest = true;
            }
        }
        #endregion StartEndCardAudio State

        #region TestUtils

        /////////////////////////////////////////////////////////////////////////////////////////////////
        private bool FlipCard()
        {
            // Flips over two calls: the first presses on the back card at _flippedCardIndex, and
            // the next call, while that click is still processing, releases it and reports true.
            // Callers check that the index is below the card count.
            if (!_automation.Controller.IsProcessingClick)
                _automation.Controller.ClickOnSprite((ISprite) test_optionCardsBack[_flippedCardIndex]);
            else
            {
                _automation.Controller.ReleaseMouseButton();
                return true;
            }

            return false;
        }

        /////////////////////////////////////////////////////////////////////////////////////////////////
        private bool ClickAndDragCard( ValneRex.Sprites.IGraphic SelectedCard )
        {
            // Both drag legs pass this value as the third argument to WalkToPoint.
            float pSeconds = 10.0f;
            // Each call runs one step chosen by the automation State: 0 press on the card, 1 walk
            // and release, 2 press again and aim at the target, 3 walk, release and return to 0.
            // The method always returns false, and callers ignore the result.
            switch(_automation.State)
            {
                case 0:
                    _startingPoint = _automation.Controller.ClickOnSprite((ISprite) SelectedCard);
                    // The first leg's target is the card's own location, so the first press and
                    // release happen on the card in place.
                    _endingPoint = SelectedCard.Location;
                    _automation.State++;
                    break;
                case 1:
                    // Waits without moving while no click is being processed; the step advances
                    // only when WalkToPoint reports the target reached.
                    if (_automation.Controller.IsProcessingClick)
                    {
                        if( _automation.Controller.WalkToPoint( ref _startingPoint, _endingPoint, pSeconds ) )
                        {
                            _automation.Controller.ReleaseMouseButton();
                            _automation.State++;
                        }
                    }
                    break;
                case 2:
                    _startingPoint = _automation.Controller.ClickOnSprite((ISprite) SelectedCard);
                    _endingPoint = test_missingCardHi.Location;
                    // Aims at the centre of the missing-card target, i.e. its location plus half
                    // its width and height; a target at (100, 200) sized 80 by 40 gives (140,
                    // 220).
                    _endingPoint.X = _endingPoint.X + ( ( (ISprite) test_missingCardHi).Width * 0.5);
                    _endingPoint.Y = _endingPoint.Y + ( ( (ISprite) test_missingCardHi).Height * 0.5);
                    _automation.State++;
                    break;
                case 3:
                    if(_automation.Controller.IsProcessingClick)
                    {
                        if( _automation.Controller.WalkToPoint( ref _startingPoint, _endingPoint, pSeconds ) )
                        {
                            _automation.Controller.ReleaseMouseButton();
                            // Setting State back to 0 lets the next drag, or the review clicks
                            // that use the same counter as an index, start from the beginning.
                            _automation.State = 0;
                        }
                    }
                    break;
            }
            return false;
        }

        /////////////////////////////////////////////////////////////////////////////////////////////////
        private bool ClickOnAllWordsAtEnd()
        {
            // A click still being processed is released, and the automation State, used as the
            // rectangle index, moves forward. Reaching the rectangle count returns true; otherwise
            // the timer restarts so the next click waits over 1000 ms. With three rectangles,
            // State goes 1, 2, 3 and the third release returns true.
            if (_automation.Controller.IsProcessingClick)
            {
                _automation.Controller.ReleaseMouseButton();
                if (_automation.State < test_clickableRectangles.Count)
                {
                    _automation.State++;
                    _logger.Info("     ##########  Clicked on Review Words #-(" + _automation.State + ")  #########");
                    if (_automation.State == test_clickableRectangles.Count)
                        return true;
                    _startTime = _dateTime.Now;
                    return false;
                }
            }

            // A new click is sent only after more than 1000 ms, on the rectangle at the current
            // State index; on calls before that the method does nothing.
            if ((_dateTime.Now - _startTime).TotalMilliseconds > 1000)
            {
                _automation.Controller.ClickOnSprite((ISprite) test_clickableRectangles[_automation.State]);
            }

            return false;
        }

        //////////////////////////////////////////////////////////////////////////////////
        private void SetFlow()
        {
            // Seeds the expected flow with a state-number key ending in ".0", each set to false,
            // for states 1, 2, 3, 6, 7, 100, 101 and 102. States 4 and 5 are added only when a
            // wrong answer is planned.
            _automation.Flow.Add(string.Format("{0}.0", 1), false);
            _automation.Flow.Add(string.Format("{0}.0", 2), false);
            _automation.Flow.Add(string.Format("{0}.0", 3), false);
            _automation.Flow.Add(string.Format("{0}.0", 6), false);
            _automation.Flow.Add(string.Format("{0}.0", 7), false);
            _automation.Flow.Add(string.Format("{0}.0", 100), false);
            _automation.Flow.Add(string.Format("{0}.0", 101), false);
            _automation.Flow.Add(string.Format("{0}.0", 102), false);
        }

        #endregion TestUtils
        #endregion State logic
    }
}
