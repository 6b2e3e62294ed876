/*
 * Drives the StopTheTimeBugs activity through a full run by itself. It subclasses the activity and
 * hides each state handler with one that first runs the base state and then, on chosen interaction
 * numbers, presses and releases sprites through _automation.Controller. The constructor builds the
 * expected list of states in _automation.Flow once, from the test mode and the DataSet number.
 * Each driven handler checks its state against that list on interaction 0, and LetsGoState checks
 * the whole list at the end and posts the result. BeginNewQuestion answers every question right in
 * Teach mode and wrong in Entertain mode, while the review handlers walk word lists through
 * ClickReviewWords. The handlers share _started, _reviewWordsIndex and _passed, so a walk begun in
 * one state continues in the next, and any failed check anywhere clears the single pass flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvoVel.StopTheTimeBugs;
using Lanvania.Automation;
using ValneRex.Attributes;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.Sprites;
using UnityEngine;


namespace SelvoVel.Test_StopTheTimeBugs
{
    /// <summary>
    /// Only Teach and Entertain are listed. They are also the only modes for which SetFlow fills
    /// Flow and for which BeginNewQuestion picks an answer box, so another mode would run with an
    /// empty expected list and with no answer box chosen.
    /// </summary>
    [AutomationModeAttribute(TestModes.Teach, true)]
    [AutomationModeAttribute(TestModes.Entertain, true)]
    [AutomationActivityTestAttribute]
    public class Test_StopTheTimeBugs : StopTheTimeBugs.StopTheTimeBugs
    {
        /// <summary>
        /// StopTheTimeBugs's state numbers, by the names this test gives them; RewardScreenState
        /// is the framework's reward screen state.
        /// </summary>
        private static class ActivityState
        {
            /// <summary>
            /// These are const so they can be used as State attribute arguments, which must be
            /// compile-time constants. Each one only takes the value of the base activity's own
            /// state constant, so these numbers follow any change made there.
            /// </summary>
            public const int Intro = Intro_State;
            public const int AnswerQuestions = AnswerQuestions_State;
            public const int BeginNewQuestion = BeginNewQuestion_State;
            public const int CorrectGeneral = CorrectAnswerGeneral_State;
            /// <summary>
            /// CorrectMode1 to CorrectMode3 are the three correct-answer states. In Teach mode,
            /// SetFlow chooses one of them for each DataSet band, and it always places the choice
            /// right after CorrectGeneral.
            /// </summary>
            public const int CorrectMode1 = CorrectAnswerMode1_State;
            public const int CorrectMode2 = CorrectAnswerMode2_State;
            public const int CorrectMode3 = CorrectAnswerMode3_State;
            public const int CorrectEndState = CorrectAnswerGeneralEnd_State;
            public const int Incorrect = IncorrectAnswerGeneral_State;
            /// <summary>
            /// IncorrectReviewGeneral comes just before the mode-specific review state in every
            /// Entertain list that SetFlow builds.
            /// </summary>
            public const int IncorrectReviewGeneral = ReviewOfIncorrectsGeneral_State;
            public const int IncorrectReviewMode1 = ReviewOfIncorrectsMode1_State;
            /// <summary>
            /// The four column states appear only in the Mode1 bands of Entertain mode. Their
            /// handlers walk test_leftColumnTexts and then test_rightColumnTexts.
            /// </summary>
            public const int LeftColumnEnabled = LeftColumnEnabledMode1_State;
            public const int LeftColumnClicked = LeftColumnClickedMode1_State;
            public const int RightColumnEnabled = RightColumnEnabledMode1_State;
            public const int RightColumnClicked = RightColumnClickedMode1_State;
            /// <summary>
            /// The Mode2 and Mode3 review states both walk test_oneColumnTexts. They differ only in
            /// the interaction numbers at which the walk starts and goes on.
            /// </summary>
            public const int IncorrectReviewMode2 = ReviewOfIncorrectsMode2_State;
            public const int ListItemClickedMode2 = ListItemClickedMode2_State;
            public const int IncorrectReviewMode3 = ReviewOfIncorrectsMode3_State;
            public const int ListItemClickedMode3 = ListItemClickedMode3_State;
            public const int CorrectFeedback = CorrectFeedback_State;
            /// <summary>
            /// LetsGoState is the last entry of every expected list, in both modes and in every
            /// band.
            /// </summary>
            public const int LetsGoState = LetsGo_State;
            /// <summary>
            /// This value is used only as the State attribute key of RewardScreenState. No list
            /// built by SetFlow contains it, and its handler never calls VerifyFlow.
            /// </summary>
            public const int RewardScreenState = -9999;
        }

        #region class fields
        /// <summary>
        /// The moment from which the current 300 ms gap in ClickReviewWords is measured. It is set
        /// at construction and restamped at LeftColumnEnabled interaction 2 and after every review
        /// release, which is why it is not readonly.
        /// </summary>
        DateTime _started;
        /// <summary>
        /// Every time reading in this class goes through this clock and none through DateTime.Now
        /// directly. The supplied clock therefore decides when review clicks are allowed.
        /// </summary>
        private readonly IDateTime _dateTime;
        /// <summary>
        /// The automation object holds the step counter State, the mouse Controller, the expected
        /// Flow and the TestMode that this class reads. It is assigned once, in the constructor.
        /// </summary>
        private readonly IAutomation _automation;
        /// <summary>
        /// Taken from the same dependencies object that is passed to the base constructor. Every
        /// failed check is written here as an error, and progress notes are written as info.
        /// </summary>
        private readonly ILogger _logger;
        /// <summary>
        /// The answer box pressed in step 2 of BeginNewQuestion. It is kept across calls, so a mode
        /// that picks no box presses the box from the last pick again.
        /// </summary>
        private IGraphic _currentAnswer;
        /// <summary>
        /// -1 until a state handler runs. After that it holds the StateManager.Interaction value
        /// read at the start of the current handler.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// The position in the review list currently being walked. It is shared by every column and
        /// list, and reset to 0 only when a walk finishes.
        /// </summary>
        private int _reviewWordsIndex = 0;
        /// <summary>
        /// Counts answers this driver clicked as correct in Teach mode. It is compared with the
        /// activity's own correct counter.
        /// </summary>
        private int automationCorrectCount = 0;
        /// <summary>
        /// Counts answers clicked as wrong in Entertain mode. It is capped at the dataset's
        /// NumberOfQuestions and compared with the number of second-round questions.
        /// </summary>
        private int automationIncorrectCount = 0;
        /// <summary>
        /// Starts true and is only ever set to false. Any one failed check fails the whole run.
        /// </summary>
        private bool _passed = true;
        /// <summary>
        /// Guards LetsGoState so that the final result is posted once. Later interactions in that
        /// state only go on to AutomationLetsGo.
        /// </summary>
        private bool posted = false;
        #endregion

        /// <summary>
        /// Sets the clock that ClickReviewWords measures its gaps from. Automation must be set up
        /// before SetFlow, because SetFlow reads TestMode and fills Flow. SetFlow also reads
        /// DataSet, so DataSet must already be set by the base constructor.
        /// </summary>
        public Test_StopTheTimeBugs(ActivityDependencies dependencies, IAutomation auto, IDateTime dateTime)
            : base(dependencies)
        {
            _automation = auto;
            _logger = dependencies.Logger;
            _dateTime = dateTime;
            // This first stamp means a review walk that starts before any restamp measures its 300
            // ms gap from construction.
            _started = _dateTime.Now;
            _automation.Verbose = true;
            // SetupAutomation receives this instance. The same instance is later passed to
            // AutomationLetsGo from LetsGoState and RewardScreenState.
            _automation.SetupAutomation(this);
            // SetFlow only appends to Flow, and it is called only here, so each instance builds
            // its expected list exactly once.
            SetFlow();
        }

        /// <summary>
        /// States with nothing to click hand the base method, as a delegate, to
        /// EmptyAutomationState together with the current state and interaction. Each such method
        /// hides the base one with new and carries the same state number in its State attribute.
        /// </summary>
        [State(ActivityState.Intro)]
        public new void Intro()
        {
            _automation.EmptyAutomationState(base.Intro, StateManager.State, StateManager.Interaction);
        }

        /// <summary>
        /// AnswerQuestions gets no clicks from this class. Pressing sprites for a question begins
        /// in BeginNewQuestion.
        /// </summary>
        [State(ActivityState.AnswerQuestions)]
        public new void AnswerQuestions()
        {
            _automation.EmptyAutomationState(base.AnswerQuestions, StateManager.State, StateManager.Interaction);
        }

        /// <summary>
        /// Drives a question as a small step machine on _automation.State, one step per call while
        /// the interaction is 2. Step 0 checks the counts, step 1 clicks the question, step 2
        /// clicks an answer, and step 3 clicks submit and goes back to 0. A step moves on only
        /// after its mouse button has been released.
        /// </summary>
        [State(ActivityState.BeginNewQuestion)]
        public new void BeginNewQuestion()
        {
            // Once automation reports that the activity should end, the handler skips all further
            // driving and goes to LetsGo.
            if (_automation.CheckToEndActivity())
            {
                // LetsGo is called in place of the base handler. The return means that neither the
                // base state nor any click step runs on this call.
                LetsGo();
                return;
            }

            // The outer try catches failures in this class's own steps, such as the count checks
            // and the clicks, and logs them as automation errors. Activity errors are caught by
            // the inner try.
            try
            {                
                // _currentInteraction is overwritten at the start of every driven handler, so it
                // always reflects the handler that is running now.
                _currentInteraction = StateManager.Interaction;
                try
                {
                    // An exception in the activity is logged as an activity error, separate from
                    // errors in this driver. The step machine below still runs after it.
                    base.BeginNewQuestion();
                }
                catch (Exception e)
                {
                    // Both catches log the StateManager values read when the exception is caught,
                    // which may differ from _currentInteraction if the base call changed them.
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }

                // The interaction value is captured before base.BeginNewQuestion runs. The switch
                // therefore acts on the interaction the state was entered with, even if the base
                // call changes it.
                switch (_currentInteraction)
                {
                    // Each driven handler calls VerifyFlow on interaction 0 only, so each entry
                    // into the state is checked once against Flow.
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;

                    // Interaction 2 is the only one that runs the step machine. On interaction 1
                    // or any value above 2, only the base state runs on that call.
                    case 2:
                        // _automation.State is the automation object's own step counter, not
                        // StateManager.State. It keeps its value between calls and across
                        // questions, and only step 3 sets it back to 0. A question therefore takes
                        // at least seven calls, for example: A checks the counts, B presses the
                        // question, C releases it, D presses an answer, E releases it, F presses
                        // submit and G releases it.
                        switch (_automation.State)
                        {
                            case 0:
                                // The counts are compared at the start of each question, before
                                // this question's answer is clicked. A mismatch here means the
                                // previous answer was not recorded the way the driver clicked it.
                                if (automationCorrectCount != test_correctCounter)
                                {
                                    // test_correctCounter is the activity's own count of correct
                                    // answers. The two are expected to match exactly at the start
                                    // of every question, including the first, when both should be
                                    // 0.
                                    _logger.Error("**AUTOMATION TEST FAILED** - automationCorrectCount (" + automationCorrectCount + "), is NOT equal to _correctCounter (" + test_correctCounter + ").");
                                    _passed = false;
                                }
                                // In Teach mode automationIncorrectCount never changes from 0, so
                                // this check passes there only while the activity's second-round
                                // list is empty. In Entertain mode the list is expected to grow by
                                // one for each wrong answer the driver counted.
                                if (automationIncorrectCount != test_secondRoundQuestions.Count)
                                {
                                    _logger.Error("**AUTOMATION TEST FAILED** - automationIncorrectCount (" + automationIncorrectCount + "), is NOT equal to test_secondRoundQuestions.Count (" + test_secondRoundQuestions.Count + ").");
                                    _passed = false;
                                }
                                // The step moves on straight away, without waiting for any click,
                                // so the count check takes exactly one call per question.
                                _automation.State++;
                                break;

                            case 1:
                                // IsProcessingClick is true while a press from an earlier call is
                                // still held. Releasing it is what moves the step on, so the press
                                // and the release always happen in separate calls.
                                if (_automation.Controller.IsProcessingClick)
                                {
                                    _logger.Info("***** Releasing mouse button for question box Click *****", false);
                                    // Every release in this class uses button 0, the same button
                                    // that ClickOnSprite is expected to have pressed.
                                    _automation.Controller.ReleaseMouseButton(0);
                                    _automation.State++;
                                }
                                else { _automation.Controller.ClickOnSprite(test_question); }
                                // The press and the step advance happen on different calls. If
                                // IsProcessingClick is still false on the next call, this step
                                // presses the question again rather than moving on.
                                break;

                            case 2:
                                // This follows the same pattern as step 1: a held click is
                                // released and the step advances, and otherwise an answer box is
                                // chosen and pressed.
                                if (_automation.Controller.IsProcessingClick)
                                {
                                    _logger.Info("***** Releasing mouse button for answer Click *****", false);
                                    _automation.Controller.ReleaseMouseButton(0);
                                    _automation.State++;
                                }
                                else
                                {
                                    if (_automation.TestMode == TestModes.Teach)
                                    {
                                        // The correct box is stored as 1 or 2. Teach mode picks
                                        // the matching box, and any value other than 1 selects box
                                        // 2.
                                        if (test_correctBox == 1) _currentAnswer = test_ansBox1; else _currentAnswer = test_ansBox2;
                                        // The correct count goes up when the answer is pressed,
                                        // before submit. The next question's step 0 is therefore
                                        // the first point at which it is compared with
                                        // test_correctCounter.
                                        automationCorrectCount++;
                                    }
                                    else if (_automation.TestMode == TestModes.Entertain)
                                    {
                                        // Entertain mode picks the other box, so every answer is
                                        // wrong. The count stops at NumberOfQuestions, because
                                        // wrong answers can come up again in a later round.
                                        if (test_correctBox == 1) _currentAnswer = test_ansBox2; else _currentAnswer = test_ansBox1;
                                        // For example, with NumberOfQuestions at 10, the eleventh
                                        // and every later wrong answer leave
                                        // automationIncorrectCount at 10. This matches a
                                        // second-round list that holds each question at most once.
                                        if (automationIncorrectCount < test_datasetData.NumberOfQuestions) automationIncorrectCount++;
                                    }
                                    // Neither box is picked when the mode is neither Teach nor
                                    // Entertain. _currentAnswer then keeps its last value, which
                                    // is null before the first pick.
                                    _automation.Controller.ClickOnSprite(_currentAnswer);
                                }
                                // Once the answer is pressed, the next call finds
                                // IsProcessingClick true, releases the button and moves to step 3.
                                break;

                            case 3:
                                // Submit is the last step. After its release, State returns to 0,
                                // so the next question runs the count check again first.
                                if (_automation.Controller.IsProcessingClick)
                                {
                                    _logger.Info("***** Releasing mouse button for Submit Click *****", false);
                                    // This release also ends the question's cycle. The following
                                    // interaction-2 call starts again at step 0.
                                    _automation.Controller.ReleaseMouseButton(0);
                                    // Reset State
                                    _automation.State = 0;
                                }
                                else { _automation.Controller.ClickOnSprite(test_check); }
                                // The first call in step 3 presses submit, and the next call
                                // releases it. Until that release, State stays at 3.
                                break;
                        }
                        // Only interaction 2 reaches the step machine. The break ends that case of
                        // the outer switch.
                        break;
                }
            }
            catch (Exception e)
            {
                // Driver errors do not stop the run or clear _passed here. The exception is only
                // logged, and the next call carries on from the current step.
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        [State(ActivityState.CorrectGeneral)]
        public new void CorrectGeneral()
        {
            // The correct-answer states get no clicks from this class. They appear in the Teach
            // lists between BeginNewQuestion and CorrectFeedback.
            _automation.EmptyAutomationState(base.CorrectGeneral, StateManager.State, StateManager.Interaction);
        }

        [State(ActivityState.CorrectMode1)]
        public new void CorrectMode1()
        {
            // CorrectMode1 is expected in Teach mode only for the bands that SetFlow assigns to
            // Mode1.
            _automation.EmptyAutomationState(base.CorrectMode1, StateManager.State, StateManager.Interaction);
        }

        [State(ActivityState.CorrectMode2)]
        public new void CorrectMode2()
        {
            // CorrectMode2 is expected in Teach mode only for the bands that SetFlow assigns to
            // Mode2.
            _automation.EmptyAutomationState(base.CorrectMode2, StateManager.State, StateManager.Interaction);
        }

        [State(ActivityState.CorrectMode3)]
        public new void CorrectMode3()
        {
            // CorrectMode3 is expected in Teach mode only for the bands that SetFlow assigns to
            // Mode3.
            _automation.EmptyAutomationState(base.CorrectMode3, StateManager.State, StateManager.Interaction);
        }

        [State(ActivityState.CorrectEndState)]
        public new void CorrectEndState()
        {
            // CorrectEndState follows the mode-specific correct state in every Teach list.
            _automation.EmptyAutomationState(base.CorrectEndState, StateManager.State, StateManager.Interaction);
        }

        [State(ActivityState.Incorrect)]
        public new void Incorrect()
        {
            // In Entertain mode this state comes straight after BeginNewQuestion in the expected
            // list. The driver adds no clicks here, because the wrong answer has already been
            // submitted.
            _automation.EmptyAutomationState(base.Incorrect, StateManager.State, StateManager.Interaction);
        }

        [State(ActivityState.IncorrectReviewGeneral)]
        public new void IncorrectReviewGeneral()
        {
            // IncorrectReviewGeneral leads into one of the three mode-specific review states. The
            // choice is fixed by the DataSet band in SetFlow.
            _automation.EmptyAutomationState(base.IncorrectReviewGeneral, StateManager.State, StateManager.Interaction);
        }

        [State(ActivityState.IncorrectReviewMode1)]
        public new void IncorrectReviewMode1()
        {
            // In Mode1 bands this state comes just before LeftColumnEnabled, where the driver
            // begins clicking review words.
            _automation.EmptyAutomationState(base.IncorrectReviewMode1, StateManager.State, StateManager.Interaction);
        }

        [State(ActivityState.LeftColumnEnabled)]
        public new void LeftColumnEnabled()
        {
            // Every driven handler begins with this end check. Once it reports true, no base state
            // and no clicks run in any of them.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                // The value read here decides which case below runs, even if
                // base.LeftColumnEnabled changes the interaction.
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.LeftColumnEnabled();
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

                    // Marks the time the left column became enabled. The first review click
                    // therefore waits the 300 ms gap counted from this moment.
                    case 2:
                        // This is the only place outside ClickReviewWords that restamps _started.
                        _started = _dateTime.Now;
                        break;

                    case 3:
                        // Interaction 3 starts the walk of the left column. ClickReviewWords makes
                        // at most one press or one release per call, so a whole walk needs many
                        // calls to this handler.
                        ClickReviewWords(test_leftColumnTexts);
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        [State(ActivityState.LeftColumnClicked)]
        public new void LeftColumnClicked()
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
                    base.LeftColumnClicked();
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
                        // This goes on with the same walk of test_leftColumnTexts that
                        // LeftColumnEnabled began. _reviewWordsIndex is not reset between the two
                        // states, only after the last word's release.
                        ClickReviewWords(test_leftColumnTexts);
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        [State(ActivityState.RightColumnEnabled)]
        public new void RightColumnEnabled()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
                // As in the left-column handlers, the interaction is captured before the base call
                // so the switch acts on the value the handler started with.
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.RightColumnEnabled();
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
                        // No interaction in the right-column states restamps _started. The first
                        // right word therefore waits 300 ms from the last release of the left
                        // walk, which also set the index back to 0.
                        ClickReviewWords(test_rightColumnTexts);
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        [State(ActivityState.RightColumnClicked)]
        public new void RightColumnClicked()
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
                    base.RightColumnClicked();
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
                        // Interaction 4 goes on with the right-column walk at the index where
                        // RightColumnEnabled left it.
                        ClickReviewWords(test_rightColumnTexts);
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        [State(ActivityState.IncorrectReviewMode2)]
        public new void IncorrectReviewMode2()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
                // From here on the Mode2 handlers follow the same order: end check, capture the
                // interaction, base call, then act on the captured value.
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.IncorrectReviewMode2();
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

                    case 7:
                        // Interaction 7 starts the Mode2 walk of test_oneColumnTexts. The walk
                        // goes on in ListItemClickedMode2 with the same index.
                        ClickReviewWords(test_oneColumnTexts);
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        [State(ActivityState.ListItemClickedMode2)]
        public new void ListItemClickedMode2()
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
                    base.ListItemClickedMode2();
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

                    // Both interactions 5 and 6 continue the same walk of the one-column list.
                    case 5:
                    case 6:
                        // Both interactions call the walker, which does at most one press or
                        // release per call. A click pressed on interaction 5 can therefore be
                        // released on interaction 6.
                        ClickReviewWords(test_oneColumnTexts);
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        [State(ActivityState.IncorrectReviewMode3)]
        public new void IncorrectReviewMode3()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
                // The Mode3 handlers capture the interaction the same way as the other driven
                // handlers.
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.IncorrectReviewMode3();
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

                    case 7:
                        // Interaction 7 starts the Mode3 walk of test_oneColumnTexts, the same
                        // list that the Mode2 review uses.
                        ClickReviewWords(test_oneColumnTexts);
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        [State(ActivityState.ListItemClickedMode3)]
        public new void ListItemClickedMode3()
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
                    base.ListItemClickedMode3();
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
                        // In Mode3, the walk goes on at interaction 4 of the clicked state, where
                        // Mode2 uses interactions 5 and 6.
                        ClickReviewWords(test_oneColumnTexts);
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        [State(ActivityState.CorrectFeedback)]
        public new void CorrectFeedback()
        {
            // CorrectFeedback gets no clicks from this class. It is the second-to-last entry of
            // every Teach list.
            _automation.EmptyAutomationState(base.CorrectFeedback, StateManager.State, StateManager.Interaction);
        }

        [State(ActivityState.LetsGoState)]
        public new void LetsGoState()
        {
            if (_automation.CheckToEndActivity())
            {
                // Even in LetsGoState, an end report skips the posting below. If it is true before
                // the first post, no final result is posted from this handler.
                LetsGo();

                return;
            }

            try
            {
                // The captured interaction decides between the flow check, the one-time post and
                // the later AutomationLetsGo calls.
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.LetsGoState();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }

                // Interaction 0 checks the flow. Interactions 1–5 post the final result the first
                // time through, and after that only call AutomationLetsGo.
                switch (_currentInteraction)
                {
                    // This is the last VerifyFlow call in a normal run, because LetsGoState is the
                    // final entry of every expected list.
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;

                    case 1:
                    case 2:
                    case 3:
                    case 4:
                    case 5:
                        // Whichever of interactions 1 to 5 comes first does the post. Interaction
                        // 0 never posts.
                        if (!posted)
                        {
                            // The flow check at the end can only keep or clear the pass flag. It
                            // runs once, before posting.
                            _passed = _automation.VerifyFlowAtEnd(_passed);
                            // posted is set before the log and the post. If PostFinalResult
                            // throws, the outer catch logs the error, and later interactions still
                            // go only to AutomationLetsGo.
                            posted = true;
                            // The logged line records the pass flag, the test mode and the DataSet
                            // number, which together fix the expected list that was checked.
                            _logger.Info("Final result: " + _passed + " TestMode: " + _automation.TestMode + " Dataset: " + DataSet, false);
                            _automation.PostFinalResult(_passed);
                        }
                        else
                        {
                            // Every interaction from 1 to 5 after the post reaches this call, so
                            // AutomationLetsGo can be called several times in one visit to the
                            // state.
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

        [State(ActivityState.RewardScreenState)]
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
                    // The reward screen state runs its base handler on every call. This class adds
                    // only the single move below.
                    base.RewardScreenState();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    // Only interaction 53 moves on from the reward screen. Every other interaction
                    // lets the base state run by itself.
                    case 53:
                        // AutomationLetsGo is given this instance, as in LetsGoState. Nothing is
                        // checked or posted here.
                        _automation.AutomationLetsGo(this);
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>
        /// Walks wordList one word per press. Each call does at most one thing: it presses the next
        /// enabled word or releases the press made before. For example, with three words the calls
        /// are: press word 0, release, press word 1 after checking that word 0 went disabled,
        /// release, press word 2, then a call with the index at 3 takes the else branch, releases
        /// and resets the index. That is at least six acting calls, with waiting calls in between.
        /// </summary>
        private void ClickReviewWords(List<IText> wordList)
        {
            // If the index has passed the end of the list, the walk is finished. The last click is
            // released in the else branch, and the index is reset there so the next column or list
            // starts again from 0.
            if (_reviewWordsIndex < wordList.Count)
            {
                // Time since the last release, or since the column was entered when
                // LeftColumnEnabled reached interaction 2. It spaces the clicks apart.
                var ts = _dateTime.Now - _started;

                // No click is issued until more than 300 ms have passed since _started. For
                // example, a release stamped at t=1000 ms lets the next word be clicked on the
                // first call after t=1300 ms. Each release restamps _started, so every word waits
                // out its own gap.
                if (ts.TotalMilliseconds > 300)
                {
                    // A word that is not enabled is neither clicked nor skipped. The walk waits
                    // here on every call until that word becomes enabled.
                    if (wordList[_reviewWordsIndex].IsEnabled)
                    {
                        // This is the second half of a click issued on an earlier call. The
                        // release restarts the 300 ms gap before the next word.
                        if (_automation.Controller.IsProcessingClick)
                        {
                            // A release is reached only through the two checks above. It too waits
                            // until more than 300 ms have passed since _started and until the word
                            // at the current index, the next one to press, is enabled.
                            _logger.Info("***** Releasing mouse button for Review words Click *****", false);
                            _automation.Controller.ReleaseMouseButton(0);
                            // This restamp starts the gap for the next press. The check of whether
                            // the word just released went disabled is left for that next press.
                            _started = _dateTime.Now;
                        }
                        else
                        {
                            // Check that last word didn't get disabled.
                            if (_reviewWordsIndex != 0)
                            {
                                // The word clicked just before should have become disabled by now.
                                // If it is still enabled, the run fails, but the walk goes on with
                                // the next word. Index 0 has no earlier word, so it skips this
                                // check.
                                if (wordList[_reviewWordsIndex - 1].IsEnabled)
                                {
                                    // The message names the earlier word by its text. The walk
                                    // still moves on, so one stuck word adds one error per pass.
                                    _logger.Error("**AUTOMATION TEST FAILED** - Word (" + wordList[_reviewWordsIndex - 1].GetText() + "), is still Enabled and shouldn't be.");
                                    _passed = false;
                                }
                            }
                            // The log shows the word's text and its index before the
                            // post-increment.
                            _logger.Info("              @@@@@@@@@@@@@@@@@@@@@  Clicking Word - (" + wordList[_reviewWordsIndex].GetText() + "), WordIndex = (" + _reviewWordsIndex + ")  @@@@@@@@@@@@@@@@@@@@@@@", false);
                            // The post-increment moves to the next word in the same statement that
                            // clicks the current one, so each word is clicked once per pass.
                            _automation.Controller.ClickOnSprite(wordList[_reviewWordsIndex++]);
                        }
                    }
                }
            }
            else
            {
                // The click on the last word is released here. Because the index is reset only
                // inside this branch, a list whose last click was never issued, or a list that is
                // empty, keeps calling this with nothing to release.
                if (_automation.Controller.IsProcessingClick)
                {
                    _logger.Info("***** Releasing mouse button for Review words Click *****", false);
                    // Unlike the releases inside the walk, this final release does not wait for
                    // the 300 ms gap or for any word to be enabled.
                    _automation.Controller.ReleaseMouseButton(0);
                    // After this reset, a later call with a list starts a new pass from word 0.
                    // This is how the right column and the one-column lists begin at their first
                    // word.
                    _reviewWordsIndex = 0;
                    // Restamping here gives the walk that follows, such as the right column after
                    // the left, its own 300 ms gap before its first press.
                    _started = _dateTime.Now;
                }
            }
        }

        /// <summary>
        /// Builds the expected sequence of "state.0" entries that VerifyFlow and VerifyFlowAtEnd
        /// compare against. The entries depend only on the test mode and the DataSet number. Each
        /// DataSet band adds its list once; bands are disjoint, so at most one list is added. A
        /// DataSet outside 1–80 adds nothing.
        /// </summary>
        private void SetFlow()
        {
            // In Teach mode every question is answered right, so no review states are expected.
            // Each band differs only in which CorrectModeN follows CorrectGeneral.
            if (_automation.TestMode == TestModes.Teach)
            {
                // Dataset group flow Individual List or Random
                if (DataSet >= 1 && DataSet <= 20)
                {
                    // Each entry is the integer value of the state followed by ".0", the
                    // interaction index that VerifyFlow is called with on interaction 0. For
                    // example, a state whose value is 5 is written as "5.0".
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.Intro), false);
                    // Every Teach band lists the same eight states in the same order. Only the
                    // fifth entry, the mode-specific correct state, changes from band to band.
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.AnswerQuestions), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.BeginNewQuestion), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.CorrectGeneral), false);
                    // Mode1 is chosen for datasets 1–20, 45–46, 51–52, 59–62, 65–66, 69–72 and
                    // 75–76. Mode2 is chosen for 31–42, 47–50, 53–54, 63–64, 67–68 and 77–80, and
                    // Mode3 for 21–30, 43–44, 55–58 and 73–74.
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.CorrectMode1), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.CorrectEndState), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.CorrectFeedback), false);
                    // LetsGoState closes the list. It is the state in which VerifyFlowAtEnd checks
                    // the list and the result is posted.
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.LetsGoState), false);
                }
                // Dataset group flow Individual List or Random
                if (DataSet >= 21 && DataSet <= 30)
                {
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.Intro), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.AnswerQuestions), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.BeginNewQuestion), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.CorrectGeneral), false);
                    // Datasets 21–30 expect CorrectMode3 after CorrectGeneral in Teach mode.
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.CorrectMode3), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.CorrectEndState), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.CorrectFeedback), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.LetsGoState), false);
                }

                // Dataset group flow Individual List or Random
                if (DataSet >= 31 && DataSet <= 42)
                {
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.Intro), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.AnswerQuestions), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.BeginNewQuestion), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.CorrectGeneral), false);
                    // Datasets 31–42 expect CorrectMode2 after CorrectGeneral in Teach mode.
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.CorrectMode2), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.CorrectEndState), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.CorrectFeedback), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.LetsGoState), false);
                }

                // Dataset group flow Individual List or Random
                if (DataSet >= 43 && DataSet <= 44)
                {
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.Intro), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.AnswerQuestions), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.BeginNewQuestion), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.CorrectGeneral), false);
                    // Datasets 43–44 expect CorrectMode3, the same as 21–30.
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.CorrectMode3), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.CorrectEndState), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.CorrectFeedback), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.LetsGoState), false);
                }

                // Dataset group flow Individual List or Random
                if (DataSet >= 45 && DataSet <= 46)
                {
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.Intro), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.AnswerQuestions), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.BeginNewQuestion), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.CorrectGeneral), false);
                    // Datasets 45–46 expect CorrectMode1, the same as 1–20.
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.CorrectMode1), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.CorrectEndState), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.CorrectFeedback), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.LetsGoState), false);
                }

                // Dataset group flow Individual List or Random
                if (DataSet >= 47 && DataSet <= 50)
                {
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.Intro), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.AnswerQuestions), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.BeginNewQuestion), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.CorrectGeneral), false);
                    // Datasets 47–50 expect CorrectMode2, the same as 31–42.
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.CorrectMode2), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.CorrectEndState), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.CorrectFeedback), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.LetsGoState), false);
                }

                // Dataset group flow Individual List or Random
                if (DataSet >= 51 && DataSet <= 52)
                {
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.Intro), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.AnswerQuestions), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.BeginNewQuestion), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.CorrectGeneral), false);
                    // Datasets 51–52 expect CorrectMode1.
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.CorrectMode1), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.CorrectEndState), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.CorrectFeedback), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.LetsGoState), false);
                }

                // Dataset group flow Individual List or Random
                if (DataSet >= 53 && DataSet <= 54)
                {
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.Intro), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.AnswerQuestions), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.BeginNewQuestion), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.CorrectGeneral), false);
                    // Datasets 53–54 expect CorrectMode2.
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.CorrectMode2), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.CorrectEndState), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.CorrectFeedback), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.LetsGoState), false);
                }

                // Dataset group flow Individual List or Random
                if (DataSet >= 55 && DataSet <= 58)
                {
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.Intro), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.AnswerQuestions), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.BeginNewQuestion), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.CorrectGeneral), false);
                    // Datasets 55–58 expect CorrectMode3.
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.CorrectMode3), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.CorrectEndState), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.CorrectFeedback), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.LetsGoState), false);
                }

                // Dataset group flow Individual List or Random
                if (DataSet >= 59 && DataSet <= 62)
                {
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.Intro), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.AnswerQuestions), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.BeginNewQuestion), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.CorrectGeneral), false);
                    // Datasets 59–62 expect CorrectMode1.
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.CorrectMode1), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.CorrectEndState), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.CorrectFeedback), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.LetsGoState), false);
                }

                // Dataset group flow Individual List or Random
                if (DataSet >= 63 && DataSet <= 64)
                {
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.Intro), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.AnswerQuestions), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.BeginNewQuestion), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.CorrectGeneral), false);
                    // Datasets 63–64 expect CorrectMode2.
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.CorrectMode2), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.CorrectEndState), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.CorrectFeedback), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.LetsGoState), false);
                }

                // Dataset group flow Individual List or Random
                if (DataSet >= 65 && DataSet <= 66)
                {
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.Intro), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.AnswerQuestions), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.BeginNewQuestion), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.CorrectGeneral), false);
                    // Datasets 65–66 expect CorrectMode1.
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.CorrectMode1), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.CorrectEndState), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.CorrectFeedback), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.LetsGoState), false);
                }

                // Dataset group flow Individual List or Random
                if (DataSet >= 67 && DataSet <= 68)
                {
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.Intro), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.AnswerQuestions), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.BeginNewQuestion), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.CorrectGeneral), false);
                    // Datasets 67–68 expect CorrectMode2.
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.CorrectMode2), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.CorrectEndState), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.CorrectFeedback), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.LetsGoState), false);
                }

                // Dataset group flow Individual List or Random
                if (DataSet >= 69 && DataSet <= 72)
                {
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.Intro), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.AnswerQuestions), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.BeginNewQuestion), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.CorrectGeneral), false);
                    // Datasets 69–72 expect CorrectMode1.
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.CorrectMode1), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.CorrectEndState), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.CorrectFeedback), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.LetsGoState), false);
                }

                // Dataset group flow Individual List or Random
                if (DataSet >= 73 && DataSet <= 74)
                {
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.Intro), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.AnswerQuestions), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.BeginNewQuestion), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.CorrectGeneral), false);
                    // Datasets 73–74 expect CorrectMode3.
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.CorrectMode3), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.CorrectEndState), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.CorrectFeedback), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.LetsGoState), false);
                }

                // Dataset group flow Individual List or Random
                if (DataSet >= 75 && DataSet <= 76)
                {
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.Intro), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.AnswerQuestions), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.BeginNewQuestion), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.CorrectGeneral), false);
                    // Datasets 75–76 expect CorrectMode1.
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.CorrectMode1), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.CorrectEndState), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.CorrectFeedback), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.LetsGoState), false);
                }

                // Dataset group flow Individual List or Random
                if (DataSet >= 77 && DataSet <= 80)
                {
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.Intro), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.AnswerQuestions), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.BeginNewQuestion), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.CorrectGeneral), false);
                    // Datasets 77–80, the last Teach band, expect CorrectMode2. A DataSet above 80
                    // gets no Teach entries at all.
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.CorrectMode2), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.CorrectEndState), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.CorrectFeedback), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.LetsGoState), false);
                }
            }

            ///entertain mode

            if (_automation.TestMode == TestModes.Entertain)
            {
                // Dataset group flow Individual List or Random
                if (DataSet >= 1 && DataSet <= 20)
                {

                    // In Entertain mode every question is answered wrong. Mode1 bands expect the
                    // two-column review (left then right column), while Mode2 and Mode3 bands
                    // expect a single list followed by its clicked state.
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.Intro), false);
                    // Every Entertain band uses the same dataset-to-mode mapping as the Teach band
                    // with the same range. A change to one band's mode must therefore be made in
                    // both blocks.
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.AnswerQuestions), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.BeginNewQuestion), false);
                    // Incorrect takes the place of CorrectGeneral from the Teach lists, because
                    // every answer pressed in Entertain mode is the wrong box.
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.Incorrect), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.IncorrectReviewGeneral), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.IncorrectReviewMode1), false);
                    // These four entries match the handlers that walk test_leftColumnTexts at
                    // LeftColumnEnabled interaction 3 and LeftColumnClicked interaction 4, and
                    // then test_rightColumnTexts at RightColumnEnabled interaction 3 and
                    // RightColumnClicked interaction 4.
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.LeftColumnEnabled), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.LeftColumnClicked), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.RightColumnEnabled), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.RightColumnClicked), false);
                    // Entertain lists have no CorrectFeedback entry. The last review state is
                    // followed directly by LetsGoState.
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.LetsGoState), false);
                }

                // Dataset group flow Individual List or Random
                if (DataSet >= 21 && DataSet <= 30)
                {

                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.Intro), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.AnswerQuestions), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.BeginNewQuestion), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.Incorrect), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.IncorrectReviewGeneral), false);
                    // Datasets 21–30 expect the Mode3 review. Its walk of test_oneColumnTexts
                    // starts at IncorrectReviewMode3 interaction 7 and goes on at
                    // ListItemClickedMode3 interaction 4.
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.IncorrectReviewMode3), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.ListItemClickedMode3), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.LetsGoState), false);
                }

                // Dataset group flow Individual List or Random
                if (DataSet >= 31 && DataSet <= 42)
                {

                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.Intro), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.AnswerQuestions), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.BeginNewQuestion), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.Incorrect), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.IncorrectReviewGeneral), false);
                    // Datasets 31–42 expect the Mode2 review. Its walk starts at
                    // IncorrectReviewMode2 interaction 7 and goes on at ListItemClickedMode2
                    // interactions 5 and 6.
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.IncorrectReviewMode2), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.ListItemClickedMode2), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.LetsGoState), false);
                }

                // Dataset group flow Individual List or Random
                if (DataSet >= 43 && DataSet <= 44)
                {

                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.Intro), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.AnswerQuestions), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.BeginNewQuestion), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.Incorrect), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.IncorrectReviewGeneral), false);
                    // Datasets 43–44 expect the Mode3 review, the same as 21–30.
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.IncorrectReviewMode3), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.ListItemClickedMode3), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.LetsGoState), false);
                }

                // Dataset group flow Individual List or Random
                if (DataSet >= 45 && DataSet <= 46)
                {

                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.Intro), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.AnswerQuestions), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.BeginNewQuestion), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.Incorrect), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.IncorrectReviewGeneral), false);
                    // Datasets 45–46 expect the two-column Mode1 review, the same as 1–20.
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.IncorrectReviewMode1), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.LeftColumnEnabled), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.LeftColumnClicked), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.RightColumnEnabled), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.RightColumnClicked), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.LetsGoState), false);
                }

                // Dataset group flow Individual List or Random
                if (DataSet >= 47 && DataSet <= 50)
                {

                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.Intro), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.AnswerQuestions), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.BeginNewQuestion), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.Incorrect), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.IncorrectReviewGeneral), false);
                    // Datasets 47–50 expect the Mode2 review, the same as 31–42.
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.IncorrectReviewMode2), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.ListItemClickedMode2), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.LetsGoState), false);
                }

                // Dataset group flow Individual List or Random
                if (DataSet >= 51 && DataSet <= 52)
                {

                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.Intro), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.AnswerQuestions), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.BeginNewQuestion), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.Incorrect), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.IncorrectReviewGeneral), false);
                    // Datasets 51–52 expect the two-column Mode1 review.
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.IncorrectReviewMode1), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.LeftColumnEnabled), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.LeftColumnClicked), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.RightColumnEnabled), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.RightColumnClicked), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.LetsGoState), false);
                }

                // Dataset group flow Individual List or Random
                if (DataSet >= 53 && DataSet <= 54)
                {

                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.Intro), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.AnswerQuestions), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.BeginNewQuestion), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.Incorrect), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.IncorrectReviewGeneral), false);
                    // Datasets 53–54 expect the Mode2 review.
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.IncorrectReviewMode2), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.ListItemClickedMode2), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.LetsGoState), false);
                }

                // Dataset group flow Individual List or Random
                if (DataSet >= 55 && DataSet <= 58)
                {

                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.Intro), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.AnswerQuestions), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.BeginNewQuestion), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.Incorrect), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.IncorrectReviewGeneral), false);
                    // Datasets 55–58 expect the Mode3 review.
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.IncorrectReviewMode3), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.ListItemClickedMode3), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.LetsGoState), false);
                }

                // Dataset group flow Individual List or Random
                if (DataSet >= 59 && DataSet <= 62)
                {

                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.Intro), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.AnswerQuestions), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.BeginNewQuestion), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.Incorrect), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.IncorrectReviewGeneral), false);
                    // Datasets 59–62 expect the two-column Mode1 review.
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.IncorrectReviewMode1), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.LeftColumnEnabled), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.LeftColumnClicked), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.RightColumnEnabled), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.RightColumnClicked), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.LetsGoState), false);
                }

                // Dataset group flow Individual List or Random
                if (DataSet >= 63 && DataSet <= 64)
                {

                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.Intro), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.AnswerQuestions), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.BeginNewQuestion), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.Incorrect), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.IncorrectReviewGeneral), false);
                    // Datasets 63–64 expect the Mode2 review.
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.IncorrectReviewMode2), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.ListItemClickedMode2), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.LetsGoState), false);
                }

                // Dataset group flow Individual List or Random
                if (DataSet >= 65 && DataSet <= 66)
                {

                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.Intro), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.AnswerQuestions), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.BeginNewQuestion), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.Incorrect), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.IncorrectReviewGeneral), false);
                    // Datasets 65–66 expect the two-column Mode1 review.
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.IncorrectReviewMode1), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.LeftColumnEnabled), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.LeftColumnClicked), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.RightColumnEnabled), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.RightColumnClicked), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.LetsGoState), false);
                }

                // Dataset group flow Individual List or Random
                if (DataSet >= 67 && DataSet <= 68)
                {
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.Intro), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.AnswerQuestions), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.BeginNewQuestion), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.Incorrect), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.IncorrectReviewGeneral), false);
                    // Datasets 67–68 expect the Mode2 review.
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.IncorrectReviewMode2), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.ListItemClickedMode2), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.LetsGoState), false);
                }

                // Dataset group flow Individual List or Random
                if (DataSet >= 69 && DataSet <= 72)
                {
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.Intro), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.AnswerQuestions), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.BeginNewQuestion), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.Incorrect), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.IncorrectReviewGeneral), false);
                    // Datasets 69–72 expect the two-column Mode1 review.
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.IncorrectReviewMode1), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.LeftColumnEnabled), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.LeftColumnClicked), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.RightColumnEnabled), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.RightColumnClicked), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.LetsGoState), false);
                }

                // Dataset group flow Individual List or Random
                if (DataSet >= 73 && DataSet <= 74)
                {
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.Intro), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.AnswerQuestions), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.BeginNewQuestion), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.Incorrect), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.IncorrectReviewGeneral), false);
                    // Datasets 73–74 expect the Mode3 review.
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.IncorrectReviewMode3), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.ListItemClickedMode3), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.LetsGoState), false);
                }

                // Dataset group flow Individual List or Random
                if (DataSet >= 75 && DataSet <= 76)
                {

                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.Intro), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.AnswerQuestions), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.BeginNewQuestion), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.Incorrect), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.IncorrectReviewGeneral), false);
                    // Datasets 75–76 expect the two-column Mode1 review.
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.IncorrectReviewMode1), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.LeftColumnEnabled), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.LeftColumnClicked), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.RightColumnEnabled), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.RightColumnClicked), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.LetsGoState), false);
                }

                // Dataset group flow Individual List or Random
                if (DataSet >= 77 && DataSet <= 80)
                {
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.Intro), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.AnswerQuestions), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.BeginNewQuestion), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.Incorrect), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.IncorrectReviewGeneral), false);
                    // Datasets 77–80, the last Entertain band, expect the Mode2 review. A DataSet
                    // outside 1–80 leaves the Entertain list empty, just as it leaves the Teach
                    // list empty.
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.IncorrectReviewMode2), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.ListItemClickedMode2), false);
                    _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.LetsGoState), false);
                }
            }
        }
    }
}
