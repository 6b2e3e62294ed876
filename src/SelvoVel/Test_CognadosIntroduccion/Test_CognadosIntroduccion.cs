/*
 * Runs the cognate card-matching activity automatically by wrapping each state handler of the base
 * activity. Each handler first asks the automation whether to end. If not, it runs the base
 * handler and then acts on the interaction number it saw on entry. Interaction 0 of every state
 * reports the visit through VerifyFlow, checked against the expected sequence that SetFlow builds
 * in the constructor. During play, the flip routines press or release one card per call, with
 * _automation.State as the step counter and _startTime as the pacing clock; the end-of-activity
 * word clicking and result posting later reuse both. Product exceptions and script exceptions are
 * caught separately, and either one marks the run failed and asks it to end.
 */
using SelvoVel.CognadosIntroduccion;

using Lanvania.Automation;
using Lanvania.Automation.Interface;

using QuaviTix;

using ValneRex.Attributes;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.Sprites;

using System;
using System.Collections.Generic;

namespace SelvoVel.Test_CognadosIntroduccion
{
    /// <summary>
    /// Automation subclass of the cognate card-matching introduction. It flips card pairs as either
    /// matches or mismatches, checks that the Correct or Incorrect state agrees with what it
    /// expected, clicks every review word at the end, and posts one result.
    /// </summary>
    [AutomationActivityTest]
    [AutomationMode(TestModes.Multi, Language.SPANISH)]
    [AutomationMode(TestModes.MinMulti, Language.SPANISH)]
    [AutomationMode(TestModes.Human)]
    [AutomationMode(TestModes.Minimum)]
    public class Test_CognadosIntroduccion : SelvoVel.CognadosIntroduccion.CognadosIntroduccion
    {
        /// <summary>
        /// Milliseconds to wait after the last click or release before the next card press, so the
        /// previous flip can finish first.
        /// </summary>
        private const int CARDFLIPDELAY = 750;

        /// <summary>
        /// Automation service passed to the constructor. Its State property is the one step counter
        /// shared by card flips, review-word clicks and the posting steps, so any code that changes
        /// State affects all three. Its Passed and EndTest flags are set whenever a handler catches
        /// an exception.
        /// </summary>
        private readonly IAutomation _automation;
        private readonly ILogger _logger;
        private readonly IAutomationDetector _automationDetector;
        /// <summary>
        /// Time of the last release or timer restart, always read from the injected _dateTime.
        /// Every press waits until _dateTime.Now minus this value exceeds the delay for that
        /// routine.
        /// </summary>
        private DateTime _startTime;
        private readonly IDateTime _dateTime;

        /// <summary>
        /// Interaction number copied from StateManager before the base handler runs. The switch
        /// after the base call reads this copy, so it acts on the interaction current at entry even
        /// if the base handler changes StateManager.Interaction. It stays -1 until the first state
        /// handler runs.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// Turns true once the final result has been posted. From then on, both end handlers only
        /// call AutomationLetsGo.
        /// </summary>
        private bool _posted = false;
        /// <summary>
        /// Running verdict of the test. Only Correct_State and Incorrect_State set it to false. At
        /// the end, VerifyFlowAtEnd takes it and returns the value that is posted.
        /// </summary>
        private bool _passed = true;
        /// <summary>
        /// Set by whichever flip routine ran last. Correct_State and Incorrect_State compare
        /// against it to catch a wrong outcome.
        /// </summary>
        private bool _correctAnswerExpected = true;
        /// <summary>
        /// Minimum modes first flip mismatched pairs. This turns true after one full mismatch
        /// cycle, which switches those modes to matching pairs.
        /// </summary>
        bool _enoughWrongDone = false;
        /// <summary>
        /// Set once ClickOnAllWordsAtEnd reports that the last review word was released. In both
        /// end handlers, it switches the next interactions from clicking words to posting the
        /// result.
        /// </summary>
        bool _clickedOnAllWordsAtEnd = false;

        /// <summary>
        /// Receives _automation.Script in Intro_State interaction 0. It stays null when there is no
        /// script or when the test type has the Sequence flag.
        /// </summary>
        private Dictionary<string, object> listScriptString = null;


        /// <summary>
        /// The base constructor runs first. The body then links this instance to the automation,
        /// saves the services and starts the pacing clock. SetFlow comes last because it adds to
        /// _automation.Flow and reads _automation.TestMode, both of which need the automation to be
        /// set up.
        /// </summary>
        public Test_CognadosIntroduccion(ActivityDependencies dependencies,
            IAutomation auto,
            IAutomationDetector automationDetector,
            IDateTime dateTime) : base(dependencies)
        {
            _automation = auto;
            _logger = dependencies.Logger;
            // SetupAutomation is given this instance before the detector and clock fields are
            // assigned, so whatever it does cannot use them through this object.
            _automation.SetupAutomation(this);
            _automationDetector = automationDetector;
            _dateTime = dateTime;
            // Starting the clock at construction means the first timed check measures from here,
            // unless Play_State interaction 2 restarts it first.
            _startTime = _dateTime.Now;

            // Builds the list of state visits that the run is expected to report, before any state
            // handler can call VerifyFlow.
            SetFlow();


        }

        /// <summary>
        /// Every state handler below has the same shape. When CheckToEndActivity returns true, it
        /// calls LetsGo and does nothing else. Otherwise it records the interaction and runs the
        /// base handler inside an inner try, so a product exception is logged as a product failure
        /// while the test's own switch still runs. An exception from the switch falls to the outer
        /// try and is logged as a script error.
        /// </summary>
        [State(1)]
        public new void Intro_State()
        {
            // Checked before the base handler, so once the automation decides to end, no base
            // state logic or test step runs again.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    // Taken before the base call so the switch below acts on the interaction at
                    // entry.
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        // A throw here is caught just below. Execution then continues into the
                        // switch, so the flow check for this visit is still made.
                        base.Intro_State();
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                            StateManager.State, StateManager.Interaction, ex.Message));
                        _logger.Error(ex.StackTrace);
                        // Both flags are set together, so the run is both failed and asked to
                        // stop. The next handler's CheckToEndActivity call is where that stop can
                        // take effect.
                        _automation.Passed = false;
                        _automation.EndTest = true;
                    }

                    // Only interaction 0 has test work in the intro. Any other interaction does
                    // nothing here beyond the base handler.
                    switch (_currentInteraction)
                    {
                        case 0:
                            // Reports state 1, interaction 0. SetFlow adds 1.0 for every data set
                            // and mode.
                            _automation.VerifyFlow(this.StateManager.State, _currentInteraction);
                            // The script is taken only when one exists and the test type lacks the
                            // Sequence flag.
                            if ((_automation.Script != null) && ((_automation.TestType & TestTypes.Sequence) != TestTypes.Sequence))
                            { 
                                _logger.Info("@@@@ DEBUG @@@@ - Automation.Automation.Script NOT NULL",false); 
                                // Takes a reference to the automation's script dictionary. The
                                // dictionary itself is not copied here.
                                listScriptString = _automation.Script;
                            }
                            else
                            {
                                _logger.Info("@@@@ DEBUG @@@@ - Automation.Automation.Script IS NULL", false);
                            }
                            break;


                    }

                }
                catch (Exception ex)
                {

                    // Placeholder {3} is filled by _automation.State and {2} by the message, so
                    // the argument order differs from the placeholder order in the text.
                    _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                        StateManager.State, StateManager.Interaction, ex.Message, _automation.State));
                    _logger.Error(ex.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
            }
        }

        /// <summary>
        /// Demo handler. It only reports interaction 0. SetFlow expects 2.0 only for data set 1.
        /// </summary>
        [State(2)]
        public new void Demo_State()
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
                    try
                    {
                        base.Demo_State();
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                            StateManager.State, StateManager.Interaction, ex.Message));
                        _logger.Error(ex.StackTrace);
                        _automation.Passed = false;
                        _automation.EndTest = true;
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            // Reports state 2, interaction 0, for comparison with the expected
                            // flow.
                            _automation.VerifyFlow(this.StateManager.State, _currentInteraction);
                            break;


                    }

                }
                catch (Exception ex)
                {

                    _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                        StateManager.State, StateManager.Interaction, ex.Message, _automation.State));
                    _logger.Error(ex.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
            }
        }


        /// <summary>
        /// Play handler. Besides reporting the visit, it restarts the pacing clock at interaction 2
        /// and steps a flip routine at interaction 3.
        /// </summary>
        [State(3)]
        public new void Play_State()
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
                    try
                    {
                        base.Play_State();
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                            StateManager.State, StateManager.Interaction, ex.Message));
                        _logger.Error(ex.StackTrace);
                        _automation.Passed = false;
                        _automation.EndTest = true;
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            // Reports state 3, interaction 0. SetFlow expects it in every mode.
                            _automation.VerifyFlow(this.StateManager.State, _currentInteraction);
                            break;

                        // Restarts the flip delay timer at interaction 2, so the first card press
                        // waits CARDFLIPDELAY from this point.
                        case 2:
                            _startTime = _dateTime.Now;
                            break;
                        case 3:
                            // Human and Multi modes only flip matching pairs. Other modes flip
                            // mismatches until _enoughWrongDone is set.
                            if (_automation.TestMode == TestModes.Human || _automation.TestMode == TestModes.Multi || _enoughWrongDone)
                                FlipCorrectCards();
                            else
                                FlipWrongCards();
                            // At most one flip step runs per call. Each step either presses one
                            // card, releases the held one, or does nothing while waiting for the
                            // delay.
                            break;


                    }

                }
                catch (Exception ex)
                {

                    _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                        StateManager.State, StateManager.Interaction, ex.Message, _automation.State));
                    _logger.Error(ex.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
            }
        }


        /// <summary>
        /// Flipped-card handler. Interaction 4 continues the same flip sequence with the same mode
        /// test as Play_State interaction 3, so the sequence moves on whichever of the two states
        /// is active.
        /// </summary>
        [State(4)]
        public new void FlippedCard_State()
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
                    try
                    {
                        base.FlippedCard_State();
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                            StateManager.State, StateManager.Interaction, ex.Message));
                        _logger.Error(ex.StackTrace);
                        _automation.Passed = false;
                        _automation.EndTest = true;
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            // Reports state 4, interaction 0.
                            _automation.VerifyFlow(this.StateManager.State, _currentInteraction);
                            break;

                        // Flipping continues from FlippedCard_State at interaction 4 as well as
                        // from Play_State at interaction 3, because the flip routines step once
                        // per call.
                        case 4:
                            // The mode test must stay the same as in Play_State. Otherwise the two
                            // states could step different routines over the shared
                            // _automation.State counter.
                            if (_automation.TestMode == TestModes.Human || _automation.TestMode == TestModes.Multi || _enoughWrongDone)
                                FlipCorrectCards();
                            else
                                FlipWrongCards();
                            break;


                    }

                }
                catch (Exception ex)
                {

                    _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                        StateManager.State, StateManager.Interaction, ex.Message, _automation.State));
                    _logger.Error(ex.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
            }
        }



        /// <summary>
        /// Correct handler. At interaction 0 it checks the outcome against the expectation set by
        /// the last flip routine that ran.
        /// </summary>
        [State(5)]
        public new void Correct_State()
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
                    try
                    {
                        base.Correct_State();
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                            StateManager.State, StateManager.Interaction, ex.Message));
                        _logger.Error(ex.StackTrace);
                        _automation.Passed = false;
                        _automation.EndTest = true;
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            // The visit is reported before the outcome check, so it counts toward
                            // the flow whether or not the outcome was expected.
                            _automation.VerifyFlow(this.StateManager.State, _currentInteraction);
                            // A Correct outcome right after a deliberate mismatch fails the test.
                            // The flag is recorded in _passed, and the run is not ended.
                            if (!_correctAnswerExpected)
                            {
                                _logger.Error(string.Format("**AUTOMATION TEST FAILED** - In Correct Answer State when InCorrect answer was expected."));
                                // Only the local verdict changes. EndTest is not set, so the run
                                // goes on through its remaining flips and the failure shows when
                                // the result is posted.
                                _passed = false;
                            }


                            break;


                    }

                }
                catch (Exception ex)
                {

                    _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                        StateManager.State, StateManager.Interaction, ex.Message, _automation.State));
                    _logger.Error(ex.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
            }
        }

        /// <summary>
        /// Incorrect handler. It mirrors Correct_State with the expectation reversed.
        /// </summary>
        [State(6)]
        public new void Incorrect_State()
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
                    try
                    {
                        base.Incorrect_State();
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                            StateManager.State, StateManager.Interaction, ex.Message));
                        _logger.Error(ex.StackTrace);
                        _automation.Passed = false;
                        _automation.EndTest = true;
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            // Reports state 6, interaction 0. SetFlow expects 6.0 only in the
                            // MinMulti and Minimum modes.
                            _automation.VerifyFlow(this.StateManager.State, _currentInteraction);
                            // In Human and Multi modes only FlipCorrectCards runs, so
                            // _correctAnswerExpected stays true and any visit here fails the run.
                            if (_correctAnswerExpected)
                            {
                                _logger.Error(string.Format("**AUTOMATION TEST FAILED** - In Wrong Answer State when Correct answer was expected"));
                                // As in Correct_State, the failure is recorded without stopping
                                // the run.
                                _passed = false;
                            }
                            break;


                    }

                }
                catch (Exception ex)
                {

                    _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                        StateManager.State, StateManager.Interaction, ex.Message, _automation.State));
                    _logger.Error(ex.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
            }
        }

        /// <summary>
        /// Shuffle handler. It only reports interaction 0, expected in every mode.
        /// </summary>
        [State(7)]
        public new void Shuffle_State()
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
                    try
                    {
                        base.Shuffle_State();
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                            StateManager.State, StateManager.Interaction, ex.Message));
                        _logger.Error(ex.StackTrace);
                        _automation.Passed = false;
                        _automation.EndTest = true;
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            // Reports state 7, interaction 0.
                            _automation.VerifyFlow(this.StateManager.State, _currentInteraction);
                            break;


                    }

                }
                catch (Exception ex)
                {

                    _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                        StateManager.State, StateManager.Interaction, ex.Message, _automation.State));
                    _logger.Error(ex.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
            }
        }

        /// <summary>
        /// Transition handler. It only reports interaction 0, expected in every mode.
        /// </summary>
        [State(8)]
        public new void Transition_State()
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
                    try
                    {
                        base.Transition_State();
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                            StateManager.State, StateManager.Interaction, ex.Message));
                        _logger.Error(ex.StackTrace);
                        _automation.Passed = false;
                        _automation.EndTest = true;
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            // Reports state 8, interaction 0.
                            _automation.VerifyFlow(this.StateManager.State, _currentInteraction);
                            break;


                    }

                }
                catch (Exception ex)
                {

                    _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                        StateManager.State, StateManager.Interaction, ex.Message, _automation.State));
                    _logger.Error(ex.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
            }
        }

        /// <summary>
        /// Review handler. It only reports interaction 0. SetFlow expects 9.0 only for data set 1.
        /// </summary>
        [State(9)]
        public new void Review_State()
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
                    try
                    {
                        base.Review_State();
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                            StateManager.State, StateManager.Interaction, ex.Message));
                        _logger.Error(ex.StackTrace);
                        _automation.Passed = false;
                        _automation.EndTest = true;
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            // Reports state 9, interaction 0.
                            _automation.VerifyFlow(this.StateManager.State, _currentInteraction);
                            break;


                    }

                }
                catch (Exception ex)
                {

                    _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                        StateManager.State, StateManager.Interaction, ex.Message, _automation.State));
                    _logger.Error(ex.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
            }
        }

        /// <summary>
        /// End handler. Interaction 0 prepares the counter and the clock. Interaction 4 first
        /// clicks every review word, then posts the result over four calls, then keeps moving the
        /// activity on.
        /// </summary>
        [State(10)]
        public new void End_State()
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
                    try
                    {
                        base.End_State();
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                            StateManager.State, StateManager.Interaction, ex.Message));
                        _logger.Error(ex.StackTrace);
                        _automation.Passed = false;
                        _automation.EndTest = true;
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            // Reports state 10, interaction 0, before the counter is reset.
                            _automation.VerifyFlow(this.StateManager.State, _currentInteraction);
                            // _automation.State is reset to 0 here so it can be reused as the word
                            // index in ClickOnAllWordsAtEnd and then as the posting step counter.
                            // The card-flip count from play must not carry over into it.
                            _automation.State = 0;
                            // Restarts the timer so the first review-word click waits its full
                            // delay.
                            _startTime = _dateTime.Now;
                            break;

                        // Example with five review words: ClickOnAllWordsAtEnd moves State from 0
                        // to 5, one word per press and release, and returns true on the fifth
                        // release. State is then reset to 0, so the posting switch below starts at
                        // verification on the next call.
                        case 4:
                            if (!_clickedOnAllWordsAtEnd)
                            {
                                _clickedOnAllWordsAtEnd = ClickOnAllWordsAtEnd();
                                // The reset is made only on the call that finishes the words, so
                                // it is never made while words are still being clicked.
                                if (_clickedOnAllWordsAtEnd)
                                    _automation.State = 0;
                            }
                            else
                            {
                                // Once the words are done, the same interaction alternates between
                                // two roles: posting until _posted is true, then calling
                                // AutomationLetsGo on each later call.
                                if (!_posted)
                                {
                                    // Verification, logging and posting each take their own call,
                                    // in that order. State 3 then sets _posted, and every later
                                    // call moves the activity on.
                                    switch (_automation.State)
                                    {
                                        case 0:
                                            // The verdict gathered during play goes in, and
                                            // VerifyFlowAtEnd returns the verdict that is logged
                                            // and posted in the next two steps.
                                            _passed = _automation.VerifyFlowAtEnd(_passed);
                                            _automation.State++;
                                            break;
                                        case 1:
                                            // Logs the verdict with the mode and DataSet, one call
                                            // before it is posted.
                                            _logger.Info("Final result: ("+_passed+"),  TestMode: ("+_automation.TestMode.ToString()+"),  Dataset: ("+ DataSet + ")");
                                            _automation.State++;
                                            break;
                                        case 2:
                                            // Posts the verdict once. State then moves to 3, and
                                            // the next call only sets _posted.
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
                                    // Called on every later call of interaction 4 after posting.
                                    _automation.AutomationLetsGo(this);
                                }
                            }                            
                            break;

                    }


                }
                catch (Exception ex)
                {
                    _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                        StateManager.State, StateManager.Interaction, ex.Message, _automation.State));
                    _logger.Error(ex.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
            }
        }

        /// <summary>
        /// End-card audio handler. At interaction 3 it also runs the review-word clicks and the
        /// posting. Unlike End_State, it verifies, posts and logs in a single call rather than one
        /// step per call.
        /// </summary>
        [State(11)]
        public new void PlayEndCardAudio_State()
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
                    try
                    {
                        // This state is handled by the base PlayCardAudio_State handler, not by a
                        // handler of its own name.
                        base.PlayCardAudio_State();
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                            StateManager.State, StateManager.Interaction, ex.Message));
                        _logger.Error(ex.StackTrace);
                        _automation.Passed = false;
                        _automation.EndTest = true;
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            // Reports state 11, interaction 0. SetFlow expects it in every mode.
                            _automation.VerifyFlow(this.StateManager.State, _currentInteraction);
                            break;

                        case 3:
                            // This flag is shared with End_State, so if End_State already finished
                            // the words, this handler goes straight to posting.
                            if (!_clickedOnAllWordsAtEnd)
                            {
                                // State is not reset to 0 here when the words finish, because the
                                // posting below does not read State.
                                _clickedOnAllWordsAtEnd = ClickOnAllWordsAtEnd();
                            }
                            else
                            {
                                // The shared _posted flag means whichever of End_State or this
                                // handler posts first is the only one that posts.
                                if (!_posted)
                                {
                                    //Verify
                                    _passed = _automation.VerifyFlowAtEnd(_passed);
                                    //Post
                                    _posted = true;
                                    _logger.Info("Automation LetsGo");
                                    // _posted is already true when this runs, so if the post
                                    // throws, the outer catch fails the run and no later call
                                    // retries the post.
                                    _automation.PostFinalResult(_passed);
                                    //result
                                    _logger.Info("Final result: (" + _passed + "),  TestMode: (" + _automation.TestMode.ToString() + "),  Dataset: (" + DataSet + ")");
                                    
                                }
                                else
                                {
                                    // After posting, each later call of interaction 3 only moves
                                    // the activity on.
                                    _automation.AutomationLetsGo(this);
                                }
                            }
                            break;

                    }


                }
                catch (Exception ex)
                {
                    _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                        StateManager.State, StateManager.Interaction, ex.Message, _automation.State));
                    _logger.Error(ex.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
            }
        }





        /// <summary>
        /// Presses A1, A2, B1, B2, C1, C2, D1, D2 in order, one step per call, so each consecutive
        /// pair is a match. Returns true only on a call that releases. After the eighth release
        /// (State 7), the state resets to 0 and the mismatch cycle is enabled again.
        /// </summary>
        private bool FlipCorrectCards()
        {
            // Set on every call, including release calls, so whichever routine ran last decides
            // what Correct_State and Incorrect_State expect.
            _correctAnswerExpected = true;
            // A pending press is released before any new press, so at most one press is ever in
            // progress.
            if (_automation.Controller.IsProcessingClick)
            {
                // Restarting the clock on release means the next press waits the full
                // CARDFLIPDELAY, 750 ms, after this release.
                _startTime = _dateTime.Now;
                // Releasing takes a call of its own. The same call never presses a new card.
                _automation.Controller.ReleaseMouseButton(0, true);
                // Trace: State 0 presses A1, the next call releases it and moves State to 1; State
                // 1 presses A2 and its release moves State to 2, finishing one matching pair. At
                // State 7, the D2 release resets State to 0 instead of moving it to 8.
                if (_automation.State < 7)
                    _automation.State++;
                else
                {
                    // In the minimum modes this sends the next flips back to FlipWrongCards, so
                    // mismatch and match cycles alternate as long as flipping continues.
                    _enoughWrongDone = false;
                    _automation.State = 0;
                }
                // Returns true only on a release call. A press, or a call that is still waiting on
                // the delay, returns false.
                return true;
            }

            // No press is made until CARDFLIPDELAY has passed since the last release.
            if ((_dateTime.Now - _startTime).TotalMilliseconds > CARDFLIPDELAY)
            {
                // A State value outside 0 to 7 matches no case, so nothing is pressed and the call
                // returns false.
                switch (_automation.State)
                {
                    case 0:
                        // Each case presses the card's CardBack sprite and leaves the press held.
                        // The next call sees IsProcessingClick and releases it.
                        _automation.Controller.ClickOnSprite(test_cardA1.CardBack, true);
                        break;

                    case 1:
                        _automation.Controller.ClickOnSprite(test_cardA2.CardBack, true);
                        break;

                    case 2:
                        _automation.Controller.ClickOnSprite(test_cardB1.CardBack, true);
                        break;

                    case 3:
                        _automation.Controller.ClickOnSprite(test_cardB2.CardBack, true);
                        break;

                    case 4:
                        _automation.Controller.ClickOnSprite(test_cardC1.CardBack, true);
                        break;

                    case 5:
                        _automation.Controller.ClickOnSprite(test_cardC2.CardBack, true);
                        break;

                    case 6:
                        _automation.Controller.ClickOnSprite(test_cardD1.CardBack, true);
                        break;

                    case 7:
                        _automation.Controller.ClickOnSprite(test_cardD2.CardBack, true);
                        break;
                }
            }

            return false;
        }

        /// <summary>
        /// Pairs A1 with B1, B2, C1, C2, D1 and D2 in turn, over 12 steps, to get six mismatches.
        /// After the twelfth release (State 11), _enoughWrongDone is set so the next calls flip
        /// matching pairs.
        /// </summary>
        private bool FlipWrongCards()
        {
            // Every call sets the expectation to a mismatch, so any Correct outcome reached during
            // this cycle fails the test.
            _correctAnswerExpected = false;
            if (_automation.Controller.IsProcessingClick)
            {
                // Releases before restarting the clock, the reverse of the order in
                // FlipCorrectCards. Both use the same _dateTime clock.
                _automation.Controller.ReleaseMouseButton(0, true);
                _startTime = _dateTime.Now;
                // Trace: even States press A1 and odd States press the second card. So States 0
                // and 1 pair A1 with B1, and States 10 and 11 pair A1 with D2. The release at
                // State 11 ends the cycle after six pairs.
                if (_automation.State < 11)
                    _automation.State++;
                else
                {
                    // From here, the mode test in Play_State and FlippedCard_State picks
                    // FlipCorrectCards until that routine clears the flag again.
                    _enoughWrongDone = true;
                    _automation.State = 0;
                } 
                return true;
            }

            // Uses the same 750 ms CARDFLIPDELAY as the matching routine.
            if ((_dateTime.Now - _startTime).TotalMilliseconds > CARDFLIPDELAY)
            {
                switch (_automation.State)
                {
                    case 0:
                        // A1 is pressed at the start of every mismatch pair, so each pair starts
                        // from the same card.
                        _automation.Controller.ClickOnSprite(test_cardA1.CardBack, true);
                        break;

                    case 1:
                        _automation.Controller.ClickOnSprite(test_cardB1.CardBack, true);
                        break;

                    case 2:
                        _automation.Controller.ClickOnSprite(test_cardA1.CardBack, true);
                        break;

                    case 3:
                        _automation.Controller.ClickOnSprite(test_cardB2.CardBack, true);
                        break;

                    case 4:
                        _automation.Controller.ClickOnSprite(test_cardA1.CardBack, true);
                        break;

                    case 5:
                        _automation.Controller.ClickOnSprite(test_cardC1.CardBack, true);
                        break;

                    case 6:
                        _automation.Controller.ClickOnSprite(test_cardA1.CardBack, true);
                        break;

                    case 7:
                        _automation.Controller.ClickOnSprite(test_cardC2.CardBack, true);
                        break;

                    case 8:
                        _automation.Controller.ClickOnSprite(test_cardA1.CardBack, true);
                        break;

                    case 9:
                        _automation.Controller.ClickOnSprite(test_cardD1.CardBack, true);
                        break;

                    case 10:
                        _automation.Controller.ClickOnSprite(test_cardA1.CardBack, true);
                        break;

                    case 11:
                        _automation.Controller.ClickOnSprite(test_cardD2.CardBack, true);
                        break;
                }
            }

            return false;
        }

        /// <summary>
        /// Clicks each entry of test_clickableRectangles once, in order, with State as the index.
        /// Returns true on the release of the last word.
        /// </summary>
        bool ClickOnAllWordsAtEnd()
        {
            // A held press is released before anything else. So each word takes at least two
            // calls, a press and then a release.
            if (_automation.Controller.IsProcessingClick)
            {
                _automation.Controller.ReleaseMouseButton(0, true);
                // When State has already reached Count, the release skips the increment. State
                // stays within range for the indexer, apart from an empty list, where index 0 is
                // read.
                if (_automation.State < test_clickableRectangles.Count)
                {
                    _automation.State++;
                    // Logs the count of words released so far, which is the State value just after
                    // the increment.
                    _logger.Info(string.Format("     ##########  Clicked on Review Words #-({0})  #########",_automation.State));
                    // Returns true right after the last release. The clock is not restarted, since
                    // no further word is pressed.
                    if (_automation.State == test_clickableRectangles.Count)
                        return true;
                    // Restarts the 1000 ms gap before the next word's press.
                    _startTime = _dateTime.Now;
                    return false;
                }
            }

            // Review words use a fixed 1000 ms gap, not CARDFLIPDELAY.
            if ((_dateTime.Now - _startTime).TotalMilliseconds > 1000)
            {
                // Presses the word at index State and leaves it held for the next call to release.
                _automation.Controller.ClickOnSprite(test_clickableRectangles[_automation.State], true);
            }

            return false;
        }

        /// <summary>
        /// Fills _automation.Flow with keys such as "3.0", each made of a state number and
        /// interaction 0 and added with false. Each key corresponds to one of the VerifyFlow calls
        /// made at interaction 0 of the state handlers above.
        /// </summary>
        private void SetFlow()
        {
            // The intro visit, state 1, is expected for every data set and mode.
            _automation.Flow.Add(string.Format("{0}.{1}", 1, 0),false);
            // Only data set 1 expects the Demo state (2) and Review state (9) to be reached.
            if (DataSet == 1)
            {
                _automation.Flow.Add(string.Format("{0}.{1}", 2, 0), false);
                _automation.Flow.Add(string.Format("{0}.{1}", 9, 0), false);
            }
            _automation.Flow.Add(string.Format("{0}.{1}", 3, 0), false);
            _automation.Flow.Add(string.Format("{0}.{1}", 4, 0), false);
            _automation.Flow.Add(string.Format("{0}.{1}", 5, 0), false);
            // The Incorrect state (6) is expected only in the minimum modes, because only they
            // flip mismatched pairs.
            if (_automation.TestMode == TestModes.MinMulti || _automation.TestMode == TestModes.Minimum )
                _automation.Flow.Add(string.Format("{0}.{1}", 6, 0), false);
            // Shuffle, transition, end and end-card audio, states 7, 8, 10 and 11, are expected
            // for every data set and mode.
            _automation.Flow.Add(string.Format("{0}.{1}", 7, 0), false);
            _automation.Flow.Add(string.Format("{0}.{1}", 8, 0), false);
            _automation.Flow.Add(string.Format("{0}.{1}", 10, 0), false);
            _automation.Flow.Add(string.Format("{0}.{1}", 11, 0), false);
        }
    }
}
