/*
 * Drives the TimeSeekers2 activity automatically as a test by overriding its numbered states. In
 * each state the base state logic runs first, and then scripted mouse actions follow at chosen
 * interaction numbers. The constructor registers this instance with the automation service and
 * fills its Flow list with keys for the current test mode and DataSet. State 1 decides whether
 * answers should be right (Winning) or wrong (Losing). State 6 picks the answer index from that
 * choice, states 8 and 9 compare the state actually reached with it and clear _passed on a
 * mismatch, and state 10 verifies and posts the result once. The shared _startTime field spaces
 * the presses and releases made by ClickOnWatchTableAndHint.
 */
#region

using System;
using Lanvania.Automation;
using ValneRex.Attributes;
using ValneRex.Framework;
using ValneRex.Primitives;
using UnityEngine;

#endregion

namespace SelvoVel.Test_TimeSeekers2 {
    /// <summary>
    /// Both test modes are registered, so one class covers a run that answers correctly and a run
    /// that answers wrongly. _automation.TestMode, read in the constructor and in state 1, decides
    /// which of the two a given run follows.
    /// </summary>
    [AutomationActivityTest]
    [AutomationMode(TestModes.Winning, true)]
    [AutomationMode(TestModes.Losing, true)]
    public class Test_TimeSeekers2 : TimeSeekers2.TimeSeekers2 {
        /// <summary>
        /// Automation service used for flow checks, mouse control, error logging and posting the
        /// final result; assigned once in the constructor and never replaced.
        /// </summary>
        private readonly IAutomation _automation;
        private readonly ILogger _logger;
        /// <summary>
        /// Clock used for every time reading after construction, so the 500 ms gaps in
        /// ClickOnWatchTableAndHint are measured on the injected IDateTime rather than the system
        /// clock.
        /// </summary>
        private readonly IDateTime _dateTime;
        private bool _letsGo = false;
        /// <summary>
        /// Whether this run should pick the right answer. It defaults to true, is set from the test
        /// mode at interaction 0 of state 1, and is then read in states 6, 8 and 9.
        /// </summary>
        private bool answerCorrect = true;
        /// <summary>
        /// Becomes true on entering state 8 and is never cleared, so state 9 can tell a Losing run
        /// that went through the wrong-answer state from one that skipped it.
        /// </summary>
        private bool gotOneWrongAlready = false;
        /// <summary>
        /// Set on the first pass at interaction 5 of state 10 so the final check and post happen
        /// once; later passes take the other branch.
        /// </summary>
        private bool posted = false;
        /// <summary>
        /// Overall test outcome. It starts true and only becomes false in state 8, in state 9, or
        /// through the value returned by VerifyFlowAtEnd in state 10.
        /// </summary>
        private bool _passed = true;
        /// <summary>
        /// Reference time for the 500 ms spacing in ClickOnWatchTableAndHint. It is reset in the
        /// constructor, at interaction 9 of state 5, at interaction 7 of state 7, and after each
        /// mouse release in that method.
        /// </summary>
        private DateTime _startTime = DateTime.Now;
        /// <summary>
        /// Interaction number copied from StateManager at the start of each state method; it stays
        /// -1 until the first state runs.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// Index into test_answers that state 6 clicks. It equals _correctAnswer in a Winning run
        /// and is a different index in a Losing run.
        /// </summary>
        private int _answer = 0;
        /// <summary>
        /// Index of the answer marked correct, found in state 6 and kept so that state 8 can click
        /// the right answer after a wrong one was chosen.
        /// </summary>
        int _correctAnswer = 0;
        /// <summary>
        /// Number of finished press-and-release cycles on the screenshot in
        /// ClickOnWatchTableAndHint. Two cycles (border highlight, then close button) are made
        /// before the hint button is pressed.
        /// </summary>
        int clickedWatchTableCount = 0;

        /// <summary>
        /// Stores the dependencies, restarts the timer on the injected clock, hands this instance
        /// to the automation service and then builds the expected flow list.
        /// </summary>
        public Test_TimeSeekers2(ActivityDependencies dependencies, IAutomation auto, IDateTime dateTime) : base(dependencies) {
            _automation = auto;
            _logger = dependencies.Logger;
            _dateTime = dateTime;
            // Replaces the field initializer's DateTime.Now with a reading from the injected
            // clock, so every later difference uses one clock source.
            _startTime = _dateTime.Now;
            // Runs before SetFlow, which reads _automation.TestMode and adds entries to
            // _automation.Flow.
            _automation.SetupAutomation(this, true);
            // DataSet, inherited from the activity, chooses which list of flow keys is added. A
            // DataSet outside 1 to 41 adds none.
            SetFlow();
        }

        /// <summary>
        /// Every state method below follows one pattern. If CheckToEndActivity returns true, only
        /// LetsGo runs for that pass. Otherwise the interaction is recorded and the base state
        /// logic runs in its own try block, so a failure there is logged as an activity error and
        /// the scripted steps still run. An outer try logs failures in the scripted steps as
        /// automation errors.
        /// </summary>
        [State(1)]
        public void State1() {
            // When the automation service reports that the activity should end, neither the base
            // state logic nor the scripted steps run on this pass.
            if (_automation.CheckToEndActivity()) {
                LetsGo();
            }
            else {
                try {
                    // The interaction is copied before the base state runs, so the switch acts on
                    // the value at entry even if the base logic changes StateManager.Interaction
                    // during this pass.
                    _currentInteraction = StateManager.Interaction;
                    try {
                        Introduction_State();
                    }
                    catch (Exception exc) {
                        // Failures inside the game's own state logic go to LogActivityError, with
                        // the state and interaction as they stand after the failure.
                        _automation.LogActivityError(exc, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction) {
                        case 0: //New Interaction
                            // VerifyFlow receives the current state number and interaction 0. For
                            // each state in the run's flow list, SetFlow added a key made of that
                            // same state number followed by ".0".
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);

                            //This helps make testing faster, without changing game play in a real session.
                            if (UtilBar.IsShowing != null && UtilBar.IsShowing == true) {
                                // Disabling the bar only happens under automation, at the first
                                // interaction of state 1.
                                _logger.Info("**** DEBUG **** -- Disable the UtilBar!", false);
                                UtilBar.Disable();
                            }

                            // A test mode other than Winning or Losing leaves answerCorrect at its
                            // default of true.
                            if (_automation.TestMode == TestModes.Winning)
                                answerCorrect = true;
                            else if (_automation.TestMode == TestModes.Losing)
                                answerCorrect = false;

                            break;
                    }
                }
                catch (Exception exc) {
                    // Catches failures in VerifyFlow and in the scripted steps and logs them with
                    // the state and interaction current when the error occurred.
                    _automation.LogAutomationError(exc, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State(2)]
        public void State2() {
            if (_automation.CheckToEndActivity()) {
                LetsGo();
            }
            else {
                try {
                    _currentInteraction = StateManager.Interaction;
                    try {
                        // Same two-level error handling as state 1, around the base
                        // background-knowledge logic.
                        BackgroundKnowledge_State();
                    }
                    catch (Exception exc) {
                        _automation.LogActivityError(exc, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction) {
                        case 0: //New Interaction
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        // At interaction 14 the base move-on handler is called. It is called again
                        // on every pass for as long as the interaction stays at 14.
                        case 14: //FINISH
                            OnMoveOnButton();
                            break;
                    }
                }
                catch (Exception exc) {
                    _automation.LogAutomationError(exc, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// States 3, 11 and 12 have no scripted steps. The matching base state method is passed as
        /// a delegate to EmptyAutomationState together with the current state and interaction.
        /// </summary>
        [State(3)]
        public void State3() {
            //Eating up the state
            _automation.EmptyAutomationState(Table_State, StateManager.State, StateManager.Interaction);
        }

        /// <summary>
        /// Same handling as state 3, with the horizontal-table state logic as the delegate.
        /// </summary>
        [State(11)]
        public void State11() {
            //Eating up the state
            _automation.EmptyAutomationState(HorizontalTable_State, StateManager.State, StateManager.Interaction);
        }

        /// <summary>
        /// Same handling as state 3, with the vertical-table state logic as the delegate.
        /// </summary>
        [State(12)]
        public void State12() {
            //Eating up the state
            _automation.EmptyAutomationState(VerticalTable_State, StateManager.State, StateManager.Interaction);
        }

        [State(4)]
        public void State4() {
            if (_automation.CheckToEndActivity()) {
                LetsGo();
            }
            else {
                try {
                    _currentInteraction = StateManager.Interaction;
                    try {
                        // Base screenshot-state logic, wrapped like the other states so that its
                        // failures are logged as activity errors.
                        Screenshot_State();
                    }
                    catch (Exception exc) {
                        _automation.LogActivityError(exc, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction) {
                        case 0: //New Interaction
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        // Interaction 2 of state 4 calls the base move-on handler, in the same way
                        // as interaction 14 of state 2.
                        case 2: //FINISH
                            OnMoveOnButton();
                            break;
                    }
                }
                catch (Exception exc) {
                    _automation.LogAutomationError(exc, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State(5)]
        public void State5() {
            if (_automation.CheckToEndActivity()) {
                LetsGo();
            }
            else {
                try {
                    _currentInteraction = StateManager.Interaction;
                    try {
                        // Base logic for the question that offers a hint. The scripted steps below
                        // open the screenshot twice and then press the hint button.
                        AskQuestionWithHint_State();
                    }
                    catch (Exception exc) {
                        _automation.LogActivityError(exc, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction) {
                        case 0: //New Interaction
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        // Restarts the timer one interaction before the clicks, so the first
                        // screenshot press at interaction 10 waits more than 500 ms from this
                        // point.
                        case 9:
                            _startTime = _dateTime.Now;
                            break;
                        // Called on every pass while the interaction is 10. Each call advances the
                        // sequence by at most one step, based on _automation.State and the elapsed
                        // time.
                        case 10:
                            ClickOnWatchTableAndHint();
                            break;
                    }
                }
                catch (Exception exc) {
                    _automation.LogAutomationError(exc, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State(6)]
        public void State6() {
            if (_automation.CheckToEndActivity()) {
                LetsGo();
            }
            else {
                try {
                    _currentInteraction = StateManager.Interaction;
                    try {
                        Hint_State();
                    }
                    catch (Exception exc) {
                        _automation.LogActivityError(exc, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction) {
                        case 0: //New Interaction
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        // Scans every answer and keeps the last index whose IsCorrectAnswer is
                        // true. If no answer is marked, both indexes keep their previous values,
                        // which start at 0.
                        case 8: //Select Answer
                            for (int x = 0; x < test_answers.Length; x++) {
                                if (test_answers[x].IsCorrectAnswer) {
                                    _answer = x;
                                    _correctAnswer = x;
                                }
                            }
                            // A wrong choice maps index 1 to 2 and every other index to 1. For
                            // example, correct 0 gives 1, correct 1 gives 2, and correct 2 gives
                            // 1. When the correct answer is index 1, test_answers must have an
                            // element at index 2.
                            if (!answerCorrect) {
                                if (_answer == 1) _answer = 2;
                                else _answer = 1;
                            }
                            break;
                        case 9:
                            // A click takes two passes. A pass with no click in progress presses
                            // on the chosen answer box, and the next pass, seeing
                            // IsProcessingClick, releases the button.
                            if (_automation.Controller.IsProcessingClick) {
                                _automation.Controller.ReleaseMouseButton();
                            }
                            else {
                                // Uses _answer, which was fixed at interaction 8, so the run's
                                // right-or-wrong choice is what gets clicked.
                                _automation.Controller.ClickOnSprite(test_answers[_answer].AnswerBox);
                            }
                            break;
                    }
                }
                catch (Exception exc) {
                    _automation.LogAutomationError(exc, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State(13)]
        public void State13() {
            if (_automation.CheckToEndActivity()) {
                LetsGo();
            }
            else {
                try {
                    _currentInteraction = StateManager.Interaction;
                    try {
                        // Base logic of the state in which the chosen answer is confirmed with the
                        // check button.
                        SelectAnswer_State();
                    }
                    catch (Exception exc) {
                        _automation.LogActivityError(exc, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction) {
                        case 0: //New Interaction
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        // The check button is pressed and released over two passes, in the same
                        // way as the answer box in state 6.
                        case 2: //Select Answer Setp
                            if (_automation.Controller.IsProcessingClick) {
                                _automation.Controller.ReleaseMouseButton();
                            }
                            else {
                                _automation.Controller.ClickOnSprite(test_checkButton);
                            }
                            break;
                    }
                }
                catch (Exception exc) {
                    _automation.LogAutomationError(exc, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State(7)]
        public void State7() {
            if (_automation.CheckToEndActivity()) {
                LetsGo();
            }
            else {
                try {
                    _currentInteraction = StateManager.Interaction;
                    try {
                        // Base logic for the question without a hint. The timing steps at
                        // interactions 7 and 8 mirror interactions 9 and 10 of state 5.
                        AskQuestionWithoutHint_State();
                    }
                    catch (Exception exc) {
                        _automation.LogActivityError(exc, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction) {
                        case 0: //New Interaction
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 7:
                            // Restarts the timer so the first press at interaction 8 waits more
                            // than 500 ms.
                            _startTime = _dateTime.Now;
                            break;
                        case 8:
                            // Drives the same screenshot-then-hint sequence as in state 5; its
                            // progress depends on _automation.State and on clickedWatchTableCount
                            // as left from earlier calls.
                            ClickOnWatchTableAndHint();
                            break;
                    }
                }
                catch (Exception exc) {
                    _automation.LogAutomationError(exc, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State(8)]
        public void State8() {
            if (_automation.CheckToEndActivity()) {
                LetsGo();
            }
            else {
                try {
                    _currentInteraction = StateManager.Interaction;
                    try {
                        IncorrectAnswer_State();
                    }
                    catch (Exception exc) {
                        _automation.LogActivityError(exc, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction) {
                        case 0: //New Interaction
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // Set before the mode is checked, so any visit to state 8 records that
                            // a wrong answer was seen, whatever the mode.
                            gotOneWrongAlready = true;
                            // In a Winning run the wrong-answer state should not be reached, so
                            // reaching it marks the test as failed. The run continues, and the
                            // failure is carried into the posted result.
                            if (answerCorrect) {
                                _logger.Error("**AUTOMATION TEST FAILED** - In the Wrong Answer state when you should be in the Correct Answer state.");
                                _passed = false;
                            }
                            break;
                        // After the wrong answer, the index saved as _correctAnswer is clicked,
                        // using the same press-then-release passes as the first answer.
                        case 5: //Select new answer
                            if (_automation.Controller.IsProcessingClick) {
                                _automation.Controller.ReleaseMouseButton();
                            }
                            else {
                                _automation.Controller.ClickOnSprite(test_answers[_correctAnswer].AnswerBox);
                            }
                            break;
                    }
                }
                catch (Exception exc) {
                    _automation.LogAutomationError(exc, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State(9)]
        public void State9() {
            if (_automation.CheckToEndActivity()) {
                LetsGo();
            }
            else {
                try {
                    _currentInteraction = StateManager.Interaction;
                    try {
                        CorrectAnswer_State();
                    }
                    catch (Exception exc) {
                        _automation.LogActivityError(exc, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction) {
                        case 0: //New Interaction
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // Fails only when a wrong answer was wanted and state 8 was never
                            // entered. In a Winning run, or in a Losing run that passed through
                            // state 8, reaching this state is expected.
                            if (!answerCorrect && !gotOneWrongAlready) {
                                _logger.Error("**AUTOMATION TEST FAILED** - In the Correct Answer state when you should be in the Wrong Answer state.");
                                _passed = false;
                            }
                            break;
                    }
                }
                catch (Exception exc) {
                    _automation.LogAutomationError(exc, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State(10)]
        public void State10() {
            if (_automation.CheckToEndActivity()) {
                LetsGo();
            }
            else {
                try {
                    _currentInteraction = StateManager.Interaction;
                    try {
                        // Base logic of the final state; interaction 5 is where the result is
                        // handled.
                        Finale_State();
                    }
                    catch (Exception exc) {
                        _automation.LogActivityError(exc, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction) {
                        case 0: //New Interaction 
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 5: //FINISH
                            // On the first pass at interaction 5 the result is checked against the
                            // flow, logged and posted, and posted is set. Later passes at
                            // interaction 5 call AutomationLetsGo instead.
                            if (!posted) {
                                // VerifyFlowAtEnd receives the current outcome, and its return
                                // value replaces that outcome, so the posted result reflects the
                                // flow check as well as the answer-state checks.
                                _passed = _automation.VerifyFlowAtEnd(_passed);
                                posted = true;
                                // Logs outcome, test mode and DataSet together, so a run can be
                                // matched to the flow list that SetFlow built for that mode and
                                // DataSet.
                                _logger.Info("Final result: " + _passed + " TestMode: " + _automation.TestMode + " Dataset: " +DataSet, false);
                                _automation.PostFinalResult(_passed);
                            }
                            else {
                                _automation.AutomationLetsGo(this);
                            }
                            break;
                    }
                }
                catch (Exception exc) {
                    _automation.LogAutomationError(exc, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// Moves through _automation.State once per call. At 0 it opens and then closes the
        /// screenshot, at 1 it presses the hint button, and at any other value it does nothing.
        /// Each press waits until more than 500 ms have passed since _startTime. The release comes
        /// on the following call, because a press does not reset the timer.
        /// </summary>
        public void ClickOnWatchTableAndHint() {
            switch (_automation.State) {
                case 0: //Click on the WatchTable
                    // Trace from a count of 0: after 500 ms the border highlight is pressed; the
                    // next call releases it, the count becomes 1 and the timer restarts. After
                    // another 500 ms the close button is pressed; the next call releases it and
                    // the count becomes 2. The call after that sees a count of 2 and moves
                    // _automation.State to 1.
                    if (clickedWatchTableCount < 2) {
                        if ((_dateTime.Now - _startTime).TotalMilliseconds > 500) {
                            if (_automation.Controller.IsProcessingClick) {
                                _logger.Info("***** Releasing mouse button to Enlarge the WatchTable *****", false);
                                // Unlike the parameterless release used in the answer states, this
                                // release passes 0 and true.
                                _automation.Controller.ReleaseMouseButton(0, true);
                                clickedWatchTableCount++;
                                // Restarting the timer after each release makes the next press
                                // wait a further 500 ms.
                                _startTime = _dateTime.Now;
                            }
                            else {
                                // The count decides which sprite is pressed: the border highlight
                                // on the first cycle and the close button on the second.
                                if (clickedWatchTableCount == 0) {
                                    _logger.Info("***** Pressing ScreenShot BorderHighlight *****", false);
                                    _automation.Controller.ClickOnSprite(test_screenShot.BorderHighlight);
                                }
                                else {
                                    _logger.Info("***** Pressing Close Button *****", false);
                                    _automation.Controller.ClickOnSprite(test_screenShot.CloseButtonHighlight);    
                                }
                            }
                        }
                    }
                    else
                        _automation.State++;
                    break;
                case 1: //Click on Hint Button
                    // The hint press also waits more than 500 ms from the last release in case 0,
                    // or from the timer reset before this method was first called.
                    if ((_dateTime.Now - _startTime).TotalMilliseconds > 500) {
                        if (_automation.Controller.IsProcessingClick) {
                            _logger.Info("***** Releasing mouse button to Enlarge the WatchTable *****", false);
                            _automation.Controller.ReleaseMouseButton(0, true);
                            // The release moves _automation.State to 2. Neither case handles 2, so
                            // later calls at that value do nothing.
                            _automation.State++;
                            _startTime = _dateTime.Now;
                        }
                        else {
                            _logger.Info("***** Pressing Hint Button *****", false);
                            _automation.Controller.ClickOnSprite(test_hintButton);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Adds one flow key per expected state for the current TestMode and DataSet. Each key is
        /// the state number followed by ".0"; for example, String.Format("{0}.0", 6) yields "6.0".
        /// Every value added is false. The DataSet conditions within each mode do not overlap, so
        /// at most one block runs and each key is added once per run.
        /// </summary>
        private void SetFlow() {
            // No Winning list includes 8 (the wrong-answer state) or 5. State 2 appears only for
            // DataSet 5, 7, 17 to 19 and 39. State 12 replaces 11 for DataSet 11 to 15, 35 and 37.
            if (_automation.TestMode == TestModes.Winning) {
                // DataSet 1 or 2 expects 1, 3, 4, 6, 7, 9, 10, 11 and 13.
                if (DataSet == 1 || DataSet == 2) {
                    _automation.Flow.Add(String.Format("{0}.0", 1), false);
                    _automation.Flow.Add(String.Format("{0}.0", 3), false);
                    _automation.Flow.Add(String.Format("{0}.0", 4), false);
                    _automation.Flow.Add(String.Format("{0}.0", 6), false);
                    _automation.Flow.Add(String.Format("{0}.0", 7), false);
                    _automation.Flow.Add(String.Format("{0}.0", 9), false);
                    _automation.Flow.Add(String.Format("{0}.0", 10), false);
                    _automation.Flow.Add(String.Format("{0}.0", 11), false);
                    _automation.Flow.Add(String.Format("{0}.0", 13), false);

                }
                // DataSet 3 or 4 expects the same keys as DataSet 1 and 2.
                if (DataSet == 3 || DataSet == 4) {
                    _automation.Flow.Add(String.Format("{0}.0", 1), false);
                    _automation.Flow.Add(String.Format("{0}.0", 3), false);
                    _automation.Flow.Add(String.Format("{0}.0", 4), false);
                    _automation.Flow.Add(String.Format("{0}.0", 6), false);
                    _automation.Flow.Add(String.Format("{0}.0", 7), false);
                    _automation.Flow.Add(String.Format("{0}.0", 9), false);
                    _automation.Flow.Add(String.Format("{0}.0", 10), false);
                    _automation.Flow.Add(String.Format("{0}.0", 11), false);
                    _automation.Flow.Add(String.Format("{0}.0", 13), false);
                }
                // DataSet 5 adds state 2 between 1 and 3 and otherwise matches the keys of DataSet
                // 1 and 2.
                if (DataSet == 5) {
                    _automation.Flow.Add(String.Format("{0}.0", 1), false);
                    _automation.Flow.Add(String.Format("{0}.0", 2), false);
                    _automation.Flow.Add(String.Format("{0}.0", 3), false);
                    _automation.Flow.Add(String.Format("{0}.0", 4), false);
                    _automation.Flow.Add(String.Format("{0}.0", 6), false);
                    _automation.Flow.Add(String.Format("{0}.0", 7), false);
                    _automation.Flow.Add(String.Format("{0}.0", 9), false);
                    _automation.Flow.Add(String.Format("{0}.0", 10), false);
                    _automation.Flow.Add(String.Format("{0}.0", 11), false);
                    _automation.Flow.Add(String.Format("{0}.0", 13), false);
                }
                // DataSet 6 expects the same nine keys as DataSet 1 and 2.
                if (DataSet == 6) {
                    _automation.Flow.Add(String.Format("{0}.0", 1), false);
                    _automation.Flow.Add(String.Format("{0}.0", 3), false);
                    _automation.Flow.Add(String.Format("{0}.0", 4), false);
                    _automation.Flow.Add(String.Format("{0}.0", 6), false);
                    _automation.Flow.Add(String.Format("{0}.0", 7), false);
                    _automation.Flow.Add(String.Format("{0}.0", 9), false);
                    _automation.Flow.Add(String.Format("{0}.0", 10), false);
                    _automation.Flow.Add(String.Format("{0}.0", 11), false);
                    _automation.Flow.Add(String.Format("{0}.0", 13), false);
                }
                // DataSet 7 matches DataSet 5, including state 2.
                if (DataSet == 7) {
                    _automation.Flow.Add(String.Format("{0}.0", 1), false);
                    _automation.Flow.Add(String.Format("{0}.0", 2), false);
                    _automation.Flow.Add(String.Format("{0}.0", 3), false);
                    _automation.Flow.Add(String.Format("{0}.0", 4), false);
                    _automation.Flow.Add(String.Format("{0}.0", 6), false);
                    _automation.Flow.Add(String.Format("{0}.0", 7), false);
                    _automation.Flow.Add(String.Format("{0}.0", 9), false);
                    _automation.Flow.Add(String.Format("{0}.0", 10), false);
                    _automation.Flow.Add(String.Format("{0}.0", 11), false);
                    _automation.Flow.Add(String.Format("{0}.0", 13), false);
                }
                // DataSet 8 to 10 expect the nine keys of DataSet 1 and 2.
                if (DataSet >= 8 && DataSet <= 10) {
                    _automation.Flow.Add(String.Format("{0}.0", 1), false);
                    _automation.Flow.Add(String.Format("{0}.0", 3), false);
                    _automation.Flow.Add(String.Format("{0}.0", 4), false);
                    _automation.Flow.Add(String.Format("{0}.0", 6), false);
                    _automation.Flow.Add(String.Format("{0}.0", 7), false);
                    _automation.Flow.Add(String.Format("{0}.0", 9), false);
                    _automation.Flow.Add(String.Format("{0}.0", 10), false);
                    _automation.Flow.Add(String.Format("{0}.0", 11), false);
                    _automation.Flow.Add(String.Format("{0}.0", 13), false);
                }
                // DataSet 11 to 15 expect the vertical-table state 12 in place of the
                // horizontal-table state 11.
                if (DataSet >= 11 && DataSet <= 15) {
                    _automation.Flow.Add(String.Format("{0}.0", 1), false);
                    _automation.Flow.Add(String.Format("{0}.0", 3), false);
                    _automation.Flow.Add(String.Format("{0}.0", 4), false);
                    _automation.Flow.Add(String.Format("{0}.0", 6), false);
                    _automation.Flow.Add(String.Format("{0}.0", 7), false);
                    _automation.Flow.Add(String.Format("{0}.0", 9), false);
                    _automation.Flow.Add(String.Format("{0}.0", 10), false);
                    _automation.Flow.Add(String.Format("{0}.0", 12), false);
                    _automation.Flow.Add(String.Format("{0}.0", 13), false);
                }
                // DataSet 16 returns to state 11 and the nine keys of DataSet 1 and 2.
                if (DataSet == 16) {
                    _automation.Flow.Add(String.Format("{0}.0", 1), false);
                    _automation.Flow.Add(String.Format("{0}.0", 3), false);
                    _automation.Flow.Add(String.Format("{0}.0", 4), false);
                    _automation.Flow.Add(String.Format("{0}.0", 6), false);
                    _automation.Flow.Add(String.Format("{0}.0", 7), false);
                    _automation.Flow.Add(String.Format("{0}.0", 9), false);
                    _automation.Flow.Add(String.Format("{0}.0", 10), false);
                    _automation.Flow.Add(String.Format("{0}.0", 11), false);
                    _automation.Flow.Add(String.Format("{0}.0", 13), false);
                }
                // DataSet 17 to 19 include state 2, as DataSet 5 and 7 do.
                if (DataSet >= 17 && DataSet <= 19) {
                    _automation.Flow.Add(String.Format("{0}.0", 1), false);
                    _automation.Flow.Add(String.Format("{0}.0", 2), false);
                    _automation.Flow.Add(String.Format("{0}.0", 3), false);
                    _automation.Flow.Add(String.Format("{0}.0", 4), false);
                    _automation.Flow.Add(String.Format("{0}.0", 6), false);
                    _automation.Flow.Add(String.Format("{0}.0", 7), false);
                    _automation.Flow.Add(String.Format("{0}.0", 9), false);
                    _automation.Flow.Add(String.Format("{0}.0", 10), false);
                    _automation.Flow.Add(String.Format("{0}.0", 11), false);
                    _automation.Flow.Add(String.Format("{0}.0", 13), false);
                }
                // DataSet 20 to 34 expect the nine keys of DataSet 1 and 2.
                if (DataSet >= 20 && DataSet <= 34) {
                    _automation.Flow.Add(String.Format("{0}.0", 1), false);
                    _automation.Flow.Add(String.Format("{0}.0", 3), false);
                    _automation.Flow.Add(String.Format("{0}.0", 4), false);
                    _automation.Flow.Add(String.Format("{0}.0", 6), false);
                    _automation.Flow.Add(String.Format("{0}.0", 7), false);
                    _automation.Flow.Add(String.Format("{0}.0", 9), false);
                    _automation.Flow.Add(String.Format("{0}.0", 10), false);
                    _automation.Flow.Add(String.Format("{0}.0", 11), false);
                    _automation.Flow.Add(String.Format("{0}.0", 13), false);
                }
                // DataSet 35 uses state 12 instead of 11, like DataSet 11 to 15.
                if (DataSet == 35) {
                    _automation.Flow.Add(String.Format("{0}.0", 1), false);
                    _automation.Flow.Add(String.Format("{0}.0", 3), false);
                    _automation.Flow.Add(String.Format("{0}.0", 4), false);
                    _automation.Flow.Add(String.Format("{0}.0", 6), false);
                    _automation.Flow.Add(String.Format("{0}.0", 7), false);
                    _automation.Flow.Add(String.Format("{0}.0", 9), false);
                    _automation.Flow.Add(String.Format("{0}.0", 10), false);
                    _automation.Flow.Add(String.Format("{0}.0", 12), false);
                    _automation.Flow.Add(String.Format("{0}.0", 13), false);
                }
                // DataSet 36 uses state 11.
                if (DataSet == 36) {
                    _automation.Flow.Add(String.Format("{0}.0", 1), false);
                    _automation.Flow.Add(String.Format("{0}.0", 3), false);
                    _automation.Flow.Add(String.Format("{0}.0", 4), false);
                    _automation.Flow.Add(String.Format("{0}.0", 6), false);
                    _automation.Flow.Add(String.Format("{0}.0", 7), false);
                    _automation.Flow.Add(String.Format("{0}.0", 9), false);
                    _automation.Flow.Add(String.Format("{0}.0", 10), false);
                    _automation.Flow.Add(String.Format("{0}.0", 11), false);
                    _automation.Flow.Add(String.Format("{0}.0", 13), false);
                }
                // DataSet 37 uses state 12 instead of 11.
                if (DataSet == 37) {
                    _automation.Flow.Add(String.Format("{0}.0", 1), false);
                    _automation.Flow.Add(String.Format("{0}.0", 3), false);
                    _automation.Flow.Add(String.Format("{0}.0", 4), false);
                    _automation.Flow.Add(String.Format("{0}.0", 6), false);
                    _automation.Flow.Add(String.Format("{0}.0", 7), false);
                    _automation.Flow.Add(String.Format("{0}.0", 9), false);
                    _automation.Flow.Add(String.Format("{0}.0", 10), false);
                    _automation.Flow.Add(String.Format("{0}.0", 12), false);
                    _automation.Flow.Add(String.Format("{0}.0", 13), false);
                }
                // DataSet 38 uses state 11 and no state 2.
                if (DataSet == 38) {
                    _automation.Flow.Add(String.Format("{0}.0", 1), false);
                    _automation.Flow.Add(String.Format("{0}.0", 3), false);
                    _automation.Flow.Add(String.Format("{0}.0", 4), false);
                    _automation.Flow.Add(String.Format("{0}.0", 6), false);
                    _automation.Flow.Add(String.Format("{0}.0", 7), false);
                    _automation.Flow.Add(String.Format("{0}.0", 9), false);
                    _automation.Flow.Add(String.Format("{0}.0", 10), false);
                    _automation.Flow.Add(String.Format("{0}.0", 11), false);
                    _automation.Flow.Add(String.Format("{0}.0", 13), false);
                }
                // DataSet 39 includes state 2 and state 11.
                if (DataSet == 39) {
                    _automation.Flow.Add(String.Format("{0}.0", 1), false);
                    _automation.Flow.Add(String.Format("{0}.0", 2), false);
                    _automation.Flow.Add(String.Format("{0}.0", 3), false);
                    _automation.Flow.Add(String.Format("{0}.0", 4), false);
                    _automation.Flow.Add(String.Format("{0}.0", 6), false);
                    _automation.Flow.Add(String.Format("{0}.0", 7), false);
                    _automation.Flow.Add(String.Format("{0}.0", 9), false);
                    _automation.Flow.Add(String.Format("{0}.0", 10), false);
                    _automation.Flow.Add(String.Format("{0}.0", 11), false);
                    _automation.Flow.Add(String.Format("{0}.0", 13), false);
                }
                // DataSet 40 or 41 expects the nine keys of DataSet 1 and 2; no list is added for
                // higher values.
                if (DataSet == 40 || DataSet == 41) {
                    _automation.Flow.Add(String.Format("{0}.0", 1), false);
                    _automation.Flow.Add(String.Format("{0}.0", 3), false);
                    _automation.Flow.Add(String.Format("{0}.0", 4), false);
                    _automation.Flow.Add(String.Format("{0}.0", 6), false);
                    _automation.Flow.Add(String.Format("{0}.0", 7), false);
                    _automation.Flow.Add(String.Format("{0}.0", 9), false);
                    _automation.Flow.Add(String.Format("{0}.0", 10), false);
                    _automation.Flow.Add(String.Format("{0}.0", 11), false);
                    _automation.Flow.Add(String.Format("{0}.0", 13), false);
                }
            }
            // Each Losing list equals the Winning list for the same DataSet with 8 inserted after
            // 7, because in this mode state 6 clicks a wrong answer and state 8 is expected before
            // state 9.
            if (_automation.TestMode == TestModes.Losing) {
                // DataSet 1 or 2 in Losing mode: 1, 3, 4, 6, 7, 8, 9, 10, 11, 13.
                if (DataSet == 1 || DataSet == 2) {
                    _automation.Flow.Add(String.Format("{0}.0", 1), false);
                    _automation.Flow.Add(String.Format("{0}.0", 3), false);
                    _automation.Flow.Add(String.Format("{0}.0", 4), false);
                    _automation.Flow.Add(String.Format("{0}.0", 6), false);
                    _automation.Flow.Add(String.Format("{0}.0", 7), false);
                    _automation.Flow.Add(String.Format("{0}.0", 8), false);
                    _automation.Flow.Add(String.Format("{0}.0", 9), false);
                    _automation.Flow.Add(String.Format("{0}.0", 10), false);
                    _automation.Flow.Add(String.Format("{0}.0", 11), false);
                    _automation.Flow.Add(String.Format("{0}.0", 13), false);

                }
                // DataSet 3 or 4 uses the same Losing list as DataSet 1 and 2.
                if (DataSet == 3 || DataSet == 4) {
                    _automation.Flow.Add(String.Format("{0}.0", 1), false);
                    _automation.Flow.Add(String.Format("{0}.0", 3), false);
                    _automation.Flow.Add(String.Format("{0}.0", 4), false);
                    _automation.Flow.Add(String.Format("{0}.0", 6), false);
                    _automation.Flow.Add(String.Format("{0}.0", 7), false);
                    _automation.Flow.Add(String.Format("{0}.0", 8), false);
                    _automation.Flow.Add(String.Format("{0}.0", 9), false);
                    _automation.Flow.Add(String.Format("{0}.0", 10), false);
                    _automation.Flow.Add(String.Format("{0}.0", 11), false);
                    _automation.Flow.Add(String.Format("{0}.0", 13), false);
                }
                // DataSet 5 keeps state 2 and adds 8 after 7.
                if (DataSet == 5) {
                    _automation.Flow.Add(String.Format("{0}.0", 1), false);
                    _automation.Flow.Add(String.Format("{0}.0", 2), false);
                    _automation.Flow.Add(String.Format("{0}.0", 3), false);
                    _automation.Flow.Add(String.Format("{0}.0", 4), false);
                    _automation.Flow.Add(String.Format("{0}.0", 6), false);
                    _automation.Flow.Add(String.Format("{0}.0", 7), false);
                    _automation.Flow.Add(String.Format("{0}.0", 8), false);
                    _automation.Flow.Add(String.Format("{0}.0", 9), false);
                    _automation.Flow.Add(String.Format("{0}.0", 10), false);
                    _automation.Flow.Add(String.Format("{0}.0", 11), false);
                    _automation.Flow.Add(String.Format("{0}.0", 13), false);
                }
                // DataSet 6 uses the ten-key Losing list of DataSet 1 and 2.
                if (DataSet == 6) {
                    _automation.Flow.Add(String.Format("{0}.0", 1), false);
                    _automation.Flow.Add(String.Format("{0}.0", 3), false);
                    _automation.Flow.Add(String.Format("{0}.0", 4), false);
                    _automation.Flow.Add(String.Format("{0}.0", 6), false);
                    _automation.Flow.Add(String.Format("{0}.0", 7), false);
                    _automation.Flow.Add(String.Format("{0}.0", 8), false);
                    _automation.Flow.Add(String.Format("{0}.0", 9), false);
                    _automation.Flow.Add(String.Format("{0}.0", 10), false);
                    _automation.Flow.Add(String.Format("{0}.0", 11), false);
                    _automation.Flow.Add(String.Format("{0}.0", 13), false);
                }
                // DataSet 7 matches the Losing list of DataSet 5.
                if (DataSet == 7) {
                    _automation.Flow.Add(String.Format("{0}.0", 1), false);
                    _automation.Flow.Add(String.Format("{0}.0", 2), false);
                    _automation.Flow.Add(String.Format("{0}.0", 3), false);
                    _automation.Flow.Add(String.Format("{0}.0", 4), false);
                    _automation.Flow.Add(String.Format("{0}.0", 6), false);
                    _automation.Flow.Add(String.Format("{0}.0", 7), false);
                    _automation.Flow.Add(String.Format("{0}.0", 8), false);
                    _automation.Flow.Add(String.Format("{0}.0", 9), false);
                    _automation.Flow.Add(String.Format("{0}.0", 10), false);
                    _automation.Flow.Add(String.Format("{0}.0", 11), false);
                    _automation.Flow.Add(String.Format("{0}.0", 13), false);
                }
                // DataSet 8 to 10 use the ten-key Losing list of DataSet 1 and 2.
                if (DataSet >= 8 && DataSet <= 10) {
                    _automation.Flow.Add(String.Format("{0}.0", 1), false);
                    _automation.Flow.Add(String.Format("{0}.0", 3), false);
                    _automation.Flow.Add(String.Format("{0}.0", 4), false);
                    _automation.Flow.Add(String.Format("{0}.0", 6), false);
                    _automation.Flow.Add(String.Format("{0}.0", 7), false);
                    _automation.Flow.Add(String.Format("{0}.0", 8), false);
                    _automation.Flow.Add(String.Format("{0}.0", 9), false);
                    _automation.Flow.Add(String.Format("{0}.0", 10), false);
                    _automation.Flow.Add(String.Format("{0}.0", 11), false);
                    _automation.Flow.Add(String.Format("{0}.0", 13), false);
                }
                // DataSet 11 to 15 expect 12 in place of 11, with 8 after 7.
                if (DataSet >= 11 && DataSet <= 15) {
                    _automation.Flow.Add(String.Format("{0}.0", 1), false);
                    _automation.Flow.Add(String.Format("{0}.0", 3), false);
                    _automation.Flow.Add(String.Format("{0}.0", 4), false);
                    _automation.Flow.Add(String.Format("{0}.0", 6), false);
                    _automation.Flow.Add(String.Format("{0}.0", 7), false);
                    _automation.Flow.Add(String.Format("{0}.0", 8), false);
                    _automation.Flow.Add(String.Format("{0}.0", 9), false);
                    _automation.Flow.Add(String.Format("{0}.0", 10), false);
                    _automation.Flow.Add(String.Format("{0}.0", 12), false);
                    _automation.Flow.Add(String.Format("{0}.0", 13), false);
                }
                // DataSet 16 uses state 11 with 8 after 7.
                if (DataSet == 16) {
                    _automation.Flow.Add(String.Format("{0}.0", 1), false);
                    _automation.Flow.Add(String.Format("{0}.0", 3), false);
                    _automation.Flow.Add(String.Format("{0}.0", 4), false);
                    _automation.Flow.Add(String.Format("{0}.0", 6), false);
                    _automation.Flow.Add(String.Format("{0}.0", 7), false);
                    _automation.Flow.Add(String.Format("{0}.0", 8), false);
                    _automation.Flow.Add(String.Format("{0}.0", 9), false);
                    _automation.Flow.Add(String.Format("{0}.0", 10), false);
                    _automation.Flow.Add(String.Format("{0}.0", 11), false);
                    _automation.Flow.Add(String.Format("{0}.0", 13), false);
                }
                // DataSet 17 to 19 include both state 2 and state 8, eleven keys in all.
                if (DataSet >= 17 && DataSet <= 19) {
                    _automation.Flow.Add(String.Format("{0}.0", 1), false);
                    _automation.Flow.Add(String.Format("{0}.0", 2), false);
                    _automation.Flow.Add(String.Format("{0}.0", 3), false);
                    _automation.Flow.Add(String.Format("{0}.0", 4), false);
                    _automation.Flow.Add(String.Format("{0}.0", 6), false);
                    _automation.Flow.Add(String.Format("{0}.0", 7), false);
                    _automation.Flow.Add(String.Format("{0}.0", 8), false);
                    _automation.Flow.Add(String.Format("{0}.0", 9), false);
                    _automation.Flow.Add(String.Format("{0}.0", 10), false);
                    _automation.Flow.Add(String.Format("{0}.0", 11), false);
                    _automation.Flow.Add(String.Format("{0}.0", 13), false);
                }
                // DataSet 20 to 34 use the ten-key Losing list of DataSet 1 and 2.
                if (DataSet >= 20 && DataSet <= 34) {
                    _automation.Flow.Add(String.Format("{0}.0", 1), false);
                    _automation.Flow.Add(String.Format("{0}.0", 3), false);
                    _automation.Flow.Add(String.Format("{0}.0", 4), false);
                    _automation.Flow.Add(String.Format("{0}.0", 6), false);
                    _automation.Flow.Add(String.Format("{0}.0", 7), false);
                    _automation.Flow.Add(String.Format("{0}.0", 8), false);
                    _automation.Flow.Add(String.Format("{0}.0", 9), false);
                    _automation.Flow.Add(String.Format("{0}.0", 10), false);
                    _automation.Flow.Add(String.Format("{0}.0", 11), false);
                    _automation.Flow.Add(String.Format("{0}.0", 13), false);
                }
                // DataSet 35 uses state 12 instead of 11, with 8 after 7.
                if (DataSet == 35) {
                    _automation.Flow.Add(String.Format("{0}.0", 1), false);
                    _automation.Flow.Add(String.Format("{0}.0", 3), false);
                    _automation.Flow.Add(String.Format("{0}.0", 4), false);
                    _automation.Flow.Add(String.Format("{0}.0", 6), false);
                    _automation.Flow.Add(String.Format("{0}.0", 7), false);
                    _automation.Flow.Add(String.Format("{0}.0", 8), false);
                    _automation.Flow.Add(String.Format("{0}.0", 9), false);
                    _automation.Flow.Add(String.Format("{0}.0", 10), false);
                    _automation.Flow.Add(String.Format("{0}.0", 12), false);
                    _automation.Flow.Add(String.Format("{0}.0", 13), false);
                }
                // DataSet 36 uses state 11 with 8 after 7.
                if (DataSet == 36) {
                    _automation.Flow.Add(String.Format("{0}.0", 1), false);
                    _automation.Flow.Add(String.Format("{0}.0", 3), false);
                    _automation.Flow.Add(String.Format("{0}.0", 4), false);
                    _automation.Flow.Add(String.Format("{0}.0", 6), false);
                    _automation.Flow.Add(String.Format("{0}.0", 7), false);
                    _automation.Flow.Add(String.Format("{0}.0", 8), false);
                    _automation.Flow.Add(String.Format("{0}.0", 9), false);
                    _automation.Flow.Add(String.Format("{0}.0", 10), false);
                    _automation.Flow.Add(String.Format("{0}.0", 11), false);
                    _automation.Flow.Add(String.Format("{0}.0", 13), false);
                }
                // DataSet 37 uses state 12 instead of 11, with 8 after 7.
                if (DataSet == 37) {
                    _automation.Flow.Add(String.Format("{0}.0", 1), false);
                    _automation.Flow.Add(String.Format("{0}.0", 3), false);
                    _automation.Flow.Add(String.Format("{0}.0", 4), false);
                    _automation.Flow.Add(String.Format("{0}.0", 6), false);
                    _automation.Flow.Add(String.Format("{0}.0", 7), false);
                    _automation.Flow.Add(String.Format("{0}.0", 8), false);
                    _automation.Flow.Add(String.Format("{0}.0", 9), false);
                    _automation.Flow.Add(String.Format("{0}.0", 10), false);
                    _automation.Flow.Add(String.Format("{0}.0", 12), false);
                    _automation.Flow.Add(String.Format("{0}.0", 13), false);
                }
                // DataSet 38 uses state 11 with 8 after 7.
                if (DataSet == 38) {
                    _automation.Flow.Add(String.Format("{0}.0", 1), false);
                    _automation.Flow.Add(String.Format("{0}.0", 3), false);
                    _automation.Flow.Add(String.Format("{0}.0", 4), false);
                    _automation.Flow.Add(String.Format("{0}.0", 6), false);
                    _automation.Flow.Add(String.Format("{0}.0", 7), false);
                    _automation.Flow.Add(String.Format("{0}.0", 8), false);
                    _automation.Flow.Add(String.Format("{0}.0", 9), false);
                    _automation.Flow.Add(String.Format("{0}.0", 10), false);
                    _automation.Flow.Add(String.Format("{0}.0", 11), false);
                    _automation.Flow.Add(String.Format("{0}.0", 13), false);
                }
                // DataSet 39 includes state 2 and state 8, eleven keys in all.
                if (DataSet == 39) {
                    _automation.Flow.Add(String.Format("{0}.0", 1), false);
                    _automation.Flow.Add(String.Format("{0}.0", 2), false);
                    _automation.Flow.Add(String.Format("{0}.0", 3), false);
                    _automation.Flow.Add(String.Format("{0}.0", 4), false);
                    _automation.Flow.Add(String.Format("{0}.0", 6), false);
                    _automation.Flow.Add(String.Format("{0}.0", 7), false);
                    _automation.Flow.Add(String.Format("{0}.0", 8), false);
                    _automation.Flow.Add(String.Format("{0}.0", 9), false);
                    _automation.Flow.Add(String.Format("{0}.0", 10), false);
                    _automation.Flow.Add(String.Format("{0}.0", 11), false);
                    _automation.Flow.Add(String.Format("{0}.0", 13), false);
                }
                // DataSet 40 or 41 uses the ten-key Losing list; any other DataSet leaves Flow
                // unchanged in this mode.
                if (DataSet == 40 || DataSet == 41) {
                    _automation.Flow.Add(String.Format("{0}.0", 1), false);
                    _automation.Flow.Add(String.Format("{0}.0", 3), false);
                    _automation.Flow.Add(String.Format("{0}.0", 4), false);
                    _automation.Flow.Add(String.Format("{0}.0", 6), false);
                    _automation.Flow.Add(String.Format("{0}.0", 7), false);
                    _automation.Flow.Add(String.Format("{0}.0", 8), false);
                    _automation.Flow.Add(String.Format("{0}.0", 9), false);
                    _automation.Flow.Add(String.Format("{0}.0", 10), false);
                    _automation.Flow.Add(String.Format("{0}.0", 11), false);
                    _automation.Flow.Add(String.Format("{0}.0", 13), false);
                }
            }
        }
    }
}
