/*
 * Drives the activity through automated play by overriding each numbered state handler. Every
 * handler first lets the base activity run that state, then reads StateManager.Interaction and
 * issues mouse actions through the automation controller. Mouse work is spread over successive
 * calls, with _automation.State as a step counter (0 presses on a sprite, 1 releases), and certain
 * interactions reset it to 0 before the next gesture. Each planned move registers the state
 * expected next in _automation.Flow, which is verified at interaction 0 of each state and once
 * more at the end. Content checks fold into _passed, which State8 reports after one replay.
 */
#region

using System;
using System.Collections.Generic;
using SelvoVel.SuperLaboratorioDeLetras;
using Lanvania.Automation;
using QuaviTix;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Event;
using ValneRex.Framework;
using ValneRex.Sprites;
using ValneRex.Static;
using ValneRex.UI;
using Point = QuaviTix.Point;

#endregion

namespace SelvoVel.Test_SuperLaboratorioDeLetras
{
    /// <summary>
    /// The attributes declare the modes this class runs under. The handlers branch on
    /// _automation.TestMode: RandomPass, Randomization and MeasuringPerformance take the
    /// correct-answer path, while RandomFail and MeasuringPerformanceWin take the wrong-answer
    /// path.
    /// </summary>
    [AutomationMode(TestModes.RandomPass, Language.Spanish)]
    [AutomationMode(TestModes.Randomization, 1)]
    [AutomationMode(TestModes.MeasuringPerformanceWin, 1)]
    [AutomationMode(TestModes.MeasuringPerformance, false)]
    [AutomationMode(TestModes.RandomFail, Language.Spanish)]
    [AutomationActivityTest]
    public class Test_SuperLaboratorioDeLetras : SuperLaboratorioDeLetras.SuperLaboratorioDeLetras
    {
        /// <summary>
        /// Speed handed to WalkToPoint on each call while State5 drags a part.
        /// </summary>
        private const float Speed = 8f;
        /// <summary>
        /// Current drag position: set to the pressed part's location at press time, then passed by
        /// ref to WalkToPoint on each later call.
        /// </summary>
        private Point _startingIconPoint;
        /// <summary>
        /// Set once the distractor letters are chosen in State2, so the choice is kept across calls
        /// unless either chosen holder has been disposed.
        /// </summary>
        private bool _distractorSet;
        private readonly IAutomation _automation;
        private readonly ILogger _logger;
        /// <summary>
        /// Starts at -1, which matches no interaction case, until a handler copies
        /// StateManager.Interaction into it.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// Wrong letter clicked on the first attempt in State2; State3 checks that it is grayed.
        /// </summary>
        private IText _distractor1;
        /// <summary>
        /// Second wrong letter, kept distinct from _distractor1, clicked on the second attempt in
        /// State3.
        /// </summary>
        private IText _distractor2;
        private int _questionNumber = 1;
        /// <summary>
        /// Accumulates content checks; any failed check sets it to false. State8 passes it through
        /// VerifyFlowAtEnd and PostFinalResult.
        /// </summary>
        private bool _passed = true;
        private Dictionary<string, object> _listScriptString = null;
        /// <summary>
        /// Makes play-again fire only once; the second time State8 reaches interaction 3, the test
        /// finishes instead.
        /// </summary>
        private bool _playedAgain;
        /// <summary>
        /// Centre of the target hotspot, recomputed on every call of the drag step.
        /// </summary>
        private Point _dropPoint = new Point(0, 0);

        /// <summary>
        /// Registers this activity with the automation, seeds the expected flow with the entry for
        /// state 1, and logs the student's language and the test mode.
        /// </summary>
        public Test_SuperLaboratorioDeLetras(ActivityDependencies dependencies, IAutomation auto)
            : base(dependencies)
        {
            _automation = auto;
            _logger = dependencies.Logger;
            _automation.SetupAutomation(this);
            // The key format matches the one AddAutomationFlow builds, so state 1's entry is
            // "1.0".
            _automation.Flow.Add(string.Format("{0}.0", 1), false);
            _logger.Info(
                string.Format("             @@@@@@@@@@@@@@@  Language = ({0}), TestMode = ({1})  @@@@@@@@@@@@@@",
                    Student.L1,
                    _automation.TestMode),
                false);
        }

        #region State 1

        /// <summary>
        /// Handles state 1. At interaction 0 it verifies the flow and prepares the run; at
        /// interaction 6 it presses and releases on one of two sprites, then expects state 2.
        /// </summary>
        [State(1)]
        public void State1()
        {
            // When the automation says the activity should end, LetsGo is called and the base
            // state is skipped entirely.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
                _currentInteraction = StateManager.Interaction;

                // Product exceptions are caught on their own, so they fail and end the test while
                // the automation switch below still runs on this call. Errors in the automation
                // code itself go to the outer catch.
                try
                {
                    //Product execute current state
                    base.State1();
                }
                catch (Exception productException)
                {
                    _logger.Error(
                        string.Format(
                            "Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                            StateManager.State,
                            StateManager.Interaction,
                            productException.Message));
                    _logger.Error(productException.StackTrace);

                    // Every failure path in this class sets both flags together.
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }

                switch (_currentInteraction)
                {
                    case 0:
                        // Each handler checks the recorded flow once, at interaction 0 of its
                        // state.
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);

                        // A script is used only outside sequence runs. The bitwise check allows
                        // TestType to carry several flags at once.
                        if (_automation.Script != null && (_automation.TestType & TestTypes.Sequence) != TestTypes.Sequence)
                        {
                            _logger.Info("@@@@ DEBUG @@@@ - Automation.Automation.Script NOT NULL");
                            // Script answers are kept only when one exists and the run is not a
                            // sequence run.
                            _listScriptString = _automation.Script;
                        }
                        else
                        {
                            _logger.Info("@@@@ DEBUG @@@@ - Automation.Automation.Script IS NULL");
                        }

                        // IsShowing is nullable; null counts as not showing, so Disable runs only
                        // on an explicit true.
                        if (UtilBar.IsShowing ?? false)
                        {
                            _logger.Info("**** DEBUG **** -- Disable the UtilBar!");
                            UtilBar.Disable();
                        }

                        break;

                    // Interaction 6 is where this state acts; other interactions after 0 match no
                    // case and do nothing here.
                    case 6:
                        switch (_automation.State)
                        {
                            case 0:
                                // An even DataSet picks Monster and an odd one picks Robot. For
                                // example, DataSet 3 gives 3 % 2 = 1, so Robot is clicked.
                                ISprite iconImage = (DataSet % 2 == 0) ? Monster : Robot;
                                _automation.Controller.ClickOnSprite(iconImage);
                                // Step 0 presses and moves to step 1. On later calls step 1
                                // releases, and State stays at 1, so the release repeats until a
                                // later state resets the counter to 0.
                                _automation.State++;
                                break;
                            case 1:
                                _automation.Controller.ReleaseMouseButton();
                                break;
                        }

                        // Registers state 2 as expected next. AddAutomationFlow skips keys already
                        // present, so repeating this on every call adds nothing.
                        AddAutomationFlow(2);
                        break;
                }
            }
            catch (Exception e)
            {
                // The placeholders are out of order: {3} is the automation step and {2} is the
                // exception message.
                _logger.Error(
                    string.Format(
                        "Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                        StateManager.State,
                        StateManager.Interaction,
                        e.Message,
                        _automation.State));
                _logger.Error(e.StackTrace);
                _automation.Passed = false;
                _automation.EndTest = true;
            }
        }

        #endregion

        #region State 2

        /// <summary>
        /// Handles state 2, the first answer attempt. It picks two distractor letters, then, by
        /// test mode or script answer, clicks the correct letter (expecting state 5) or
        /// _distractor1 (expecting state 3).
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
                    //Product execute current state
                    base.State2();
                }
                catch (Exception productException)
                {
                    _logger.Error(
                        string.Format(
                            "Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                            StateManager.State,
                            StateManager.Interaction,
                            productException.Message));
                    _logger.Error(productException.StackTrace);

                    _automation.Passed = false;
                    _automation.EndTest = true;
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;

                    case 5:
                        // Clears the step counter so the click at interaction 6 starts with a
                        // press.
                        _automation.State = 0;
                        break;

                    case 6:
                        // Distractors are chosen on the first pass, and chosen again whenever
                        // either stored holder has been disposed.
                        if (!_distractorSet || _distractor1.IsDisposed || _distractor2.IsDisposed)
                        {
                            // Trace with holders B, A, C, D and correct letter A: B becomes
                            // _distractor1, A is skipped, then C and D each overwrite
                            // _distractor2, leaving B and D. So _distractor1 takes the first wrong
                            // letter, and _distractor2 takes the last wrong letter that differs
                            // from it.
                            for (var i = 0; i < LetterHolders.Length; i++)
                            {
                                IText letterHolder = LetterHolders[i];

                                // The comparison with _distractor2 keeps the two picks apart when
                                // _distractor1 is chosen again while an older _distractor2 is
                                // still set.
                                if ((_distractor1 == null || _distractor1.IsDisposed) &&
                                    letterHolder.GetText() != CorrectLetter && letterHolder != _distractor2)
                                    _distractor1 = letterHolder;

                                if (letterHolder.GetText() != CorrectLetter && letterHolder != _distractor1)
                                    _distractor2 = letterHolder;
                            }

                            _distractorSet = true;
                        }

                        // Only a holder showing CorrectLetter triggers an action. TestMode is
                        // compared with ==, so the mode checks below are mutually exclusive even
                        // though they are separate ifs.
                        for (var i = 0; i < LetterHolders.Length; i++)
                        {
                            IText letterHolder = LetterHolders[i];

                            if (letterHolder.GetText() == CorrectLetter)
                            {
                                // Passing modes click the correct letter and register state 5 as
                                // expected next.
                                if (_automation.TestMode == TestModes.RandomPass ||
                                    _automation.TestMode == TestModes.Randomization ||
                                    _automation.TestMode == TestModes.MeasuringPerformance)
                                {
                                    switch (_automation.State)
                                    {
                                        case 0:
                                            _automation.Controller.ClickOnSprite(letterHolder);
                                            _automation.State++;
                                            break;
                                        case 1:
                                            _automation.Controller.ReleaseMouseButton();
                                            break;
                                    }

                                    AddAutomationFlow(5);
                                }

                                // Failing modes click _distractor1 instead and expect state 3, the
                                // second attempt.
                                if (_automation.TestMode == TestModes.RandomFail ||
                                    _automation.TestMode == TestModes.MeasuringPerformanceWin)
                                {
                                    switch (_automation.State)
                                    {
                                        case 0:
                                            _automation.Controller.ClickOnSprite(_distractor1);
                                            _automation.State++;
                                            break;
                                        case 1:
                                            _automation.Controller.ReleaseMouseButton();
                                            break;
                                    }

                                    AddAutomationFlow(3);
                                }

                                // In Script mode, GetAnswer, given the correct letter's text,
                                // decides whether this question is answered right or wrong.
                                if (_automation.TestMode == TestModes.Script)
                                {
                                    if (_automation.GetAnswer(letterHolder.GetText()))
                                    {
                                        switch (_automation.State)
                                        {
                                            case 0:
                                                _automation.Controller.ClickOnSprite(letterHolder);
                                                _automation.State++;
                                                break;
                                            case 1:
                                                _automation.Controller.ReleaseMouseButton();
                                                break;
                                        }

                                        AddAutomationFlow(5);
                                    }
                                    else
                                    {
                                        switch (_automation.State)
                                        {
                                            case 0:
                                                _automation.Controller.ClickOnSprite(_distractor1);
                                                _automation.State++;
                                                break;
                                            case 1:
                                                _automation.Controller.ReleaseMouseButton();
                                                break;
                                        }

                                        AddAutomationFlow(3);
                                    }
                                }
                            }
                        }

                        break;
                }
            }
            catch (Exception e)
            {
                _logger.Error(
                    string.Format(
                        "Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                        StateManager.State,
                        StateManager.Interaction,
                        e.Message,
                        _automation.State));
                _logger.Error(e.StackTrace);
                _automation.Passed = false;
                _automation.EndTest = true;
            }
        }

        #endregion

        #region State 3

        /// <summary>
        /// Handles state 3, the second attempt after a wrong answer. It waits, checks that
        /// _distractor1 was grayed out, then clicks the correct letter (expecting state 5) or
        /// _distractor2 (expecting state 4).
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
                    //Product execute current state
                    base.State3();
                }
                catch (Exception productException)
                {
                    _logger.Error(
                        string.Format(
                            "Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                            StateManager.State,
                            StateManager.Interaction,
                            productException.Message));
                    _logger.Error(productException.StackTrace);

                    _automation.Passed = false;
                    _automation.EndTest = true;
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;

                    case 2:
                        // Waits on Delay(4000) through the state manager, then clears the step
                        // counter for the next click.
                        StateManager.WaitFor(Delay(4000));
                        _automation.State = 0;
                        break;

                    case 3:
                        // The letter picked wrongly in State2 must now be grayed. A miss is logged
                        // and recorded in _passed, but the run continues.
                        if (!_distractor1.IsGrayed)
                        {
                            _logger.Error("Distractor letter " + _distractor1.GetText() + " is not grayed out");
                            _passed = false;
                        }

                        for (var i = 0; i < LetterHolders.Length; i++)
                        {
                            IText letterHolder = LetterHolders[i];

                            if (letterHolder.GetText() == CorrectLetter)
                            {
                                if (_automation.TestMode == TestModes.RandomPass ||
                                    _automation.TestMode == TestModes.Randomization ||
                                    _automation.TestMode == TestModes.MeasuringPerformance)
                                {
                                    switch (_automation.State)
                                    {
                                        case 0:
                                            _automation.Controller.ClickOnSprite(letterHolder);
                                            _automation.State++;
                                            break;
                                        case 1:
                                            _automation.Controller.ReleaseMouseButton();
                                            break;
                                    }

                                    AddAutomationFlow(5);
                                }
                                else if (_automation.TestMode == TestModes.RandomFail ||
                                         _automation.TestMode == TestModes.MeasuringPerformanceWin)
                                {
                                    switch (_automation.State)
                                    {
                                        case 0:
                                            // The second wrong pick uses _distractor2, a different
                                            // holder from the one already checked for graying.
                                            _automation.Controller.ClickOnSprite(_distractor2);
                                            _automation.State++;
                                            break;
                                        case 1:
                                            _automation.Controller.ReleaseMouseButton();
                                            break;
                                    }

                                    AddAutomationFlow(4);
                                }
                                else
                                {
                                    // Here the final else covers every other mode, Script
                                    // included, and GetAnswer decides as in State2.
                                    if (_automation.GetAnswer(letterHolder.GetText()))
                                    {
                                        switch (_automation.State)
                                        {
                                            case 0:
                                                _automation.Controller.ClickOnSprite(letterHolder);
                                                _automation.State++;
                                                break;
                                            case 1:
                                                _automation.Controller.ReleaseMouseButton();
                                                break;
                                        }

                                        AddAutomationFlow(5);
                                    }
                                    else
                                    {
                                        switch (_automation.State)
                                        {
                                            case 0:
                                                _automation.Controller.ClickOnSprite(_distractor2);
                                                _automation.State++;
                                                break;
                                            case 1:
                                                _automation.Controller.ReleaseMouseButton();
                                                break;
                                        }

                                        AddAutomationFlow(4);
                                    }
                                }
                            }
                        }

                        break;
                }
            }
            catch (Exception e)
            {
                _logger.Error(
                    string.Format(
                        "Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                        StateManager.State,
                        StateManager.Interaction,
                        e.Message,
                        _automation.State));
                _logger.Error(e.StackTrace);
                _automation.Passed = false;
                _automation.EndTest = true;
            }
        }

        #endregion

        #region State 4

        /// <summary>
        /// Handles state 4, the state expected after two wrong picks. It checks that every wrong
        /// letter is grayed and the correct one is not, then clicks the correct letter in every
        /// mode and expects state 5.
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
                    //Product execute current state
                    base.State4();
                }
                catch (Exception productException)
                {
                    _logger.Error(
                        string.Format(
                            "Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                            StateManager.State,
                            StateManager.Interaction,
                            productException.Message));
                    _logger.Error(productException.StackTrace);

                    _automation.Passed = false;
                    _automation.EndTest = true;
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;

                    case 3:
                        // Clears the step counter so the click at interaction 4 starts with a
                        // press.
                        _automation.State = 0;
                        break;

                    case 4:
                        // Grading pass: each holder is checked against CorrectLetter, and each
                        // failing letter is logged on its own and recorded in _passed.
                        for (var i = 0; i < LetterHolders.Length; i++)
                        {
                            IText letterHolder = LetterHolders[i];

                            if (letterHolder.GetText() != CorrectLetter)
                            {
                                if (!letterHolder.IsGrayed)
                                {
                                    _logger.Error("Distractor letter " + letterHolder.GetText() +
                                                  " is not grayed out");
                                    _passed = false;
                                }
                            }
                            else
                            {
                                if (letterHolder.IsGrayed)
                                {
                                    _logger.Error("Target letter " + letterHolder.GetText() + " is grayed out");
                                    _passed = false;
                                }
                            }
                        }

                        // No mode branching here: every mode clicks the correct letter.
                        for (var i = 0; i < LetterHolders.Length; i++)
                        {
                            IText letterHolder = LetterHolders[i];

                            if (letterHolder.GetText() == CorrectLetter)
                            {
                                switch (_automation.State)
                                {
                                    case 0:
                                        _automation.Controller.ClickOnSprite(letterHolder);
                                        _automation.State++;
                                        break;
                                    case 1:
                                        _automation.Controller.ReleaseMouseButton();
                                        break;
                                }

                                AddAutomationFlow(5);
                            }
                        }

                        break;
                }
            }
            catch (Exception e)
            {
                _logger.Error(
                    string.Format(
                        "Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                        StateManager.State,
                        StateManager.Interaction,
                        e.Message,
                        _automation.State));
                _logger.Error(e.StackTrace);
                _automation.Passed = false;
                _automation.EndTest = true;
            }
        }

        #endregion

        #region State 5

        /// <summary>
        /// Handles state 5, the drag step. After a wait it picks a part by DataSet, presses on it,
        /// checks that its hotspot became visible, and drags it to the hotspot centre, expecting
        /// state 8.
        /// </summary>
        [State(5)]
        public void State5()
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
                    //Product execute current state
                    base.State5();
                }
                catch (Exception productException)
                {
                    _logger.Error(
                        string.Format(
                            "Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                            StateManager.State,
                            StateManager.Interaction,
                            productException.Message));
                    _logger.Error(productException.StackTrace);

                    _automation.Passed = false;
                    _automation.EndTest = true;
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;

                    case 2:
                        // Waits on Delay(6000) before the drag begins, then clears the step
                        // counter.
                        StateManager.WaitFor(Delay(6000));
                        _automation.State = 0;
                        break;

                    case 3:
                        // Maps the last decimal digit of DataSet to a part index in pairs: 1-2
                        // give 0, 3-4 give 1, 5-6 give 2, 7-8 give 3, and 0 or 9 give 4. For
                        // example, DataSet 17 gives 7 and index 3. A negative DataSet gives a
                        // negative remainder that matches no case, leaving index 0.
                        var newDataSet = (DataSet % 10);
                        var newLetterIndex = 0;
                        switch (newDataSet)
                        {
                            case 1:
                            case 2:
                                newLetterIndex = 0;
                                break;
                            case 3:
                            case 4:
                                newLetterIndex = 1;
                                break;
                            case 5:
                            case 6:
                                newLetterIndex = 2;
                                break;
                            case 7:
                            case 8:
                                newLetterIndex = 3;
                                break;
                            case 0:
                            case 9:
                                newLetterIndex = 4;
                                break;
                        }

                        switch (_automation.State)
                        {
                            case 0:
                                _automation.Controller.ClickOnSprite(PartHolders[newLetterIndex]);
                                // The drag starts from the part's location at the moment it is
                                // pressed.
                                _startingIconPoint = PartHolders[newLetterIndex].Location;
                                _automation.State++;
                                break;
                            case 1:
                                // This check runs on every call of step 1 while the drag
                                // continues, so a hidden hotspot can be logged more than once.
                                if (!PartHolderHotSpots[newLetterIndex].Visible)
                                {
                                    _logger.Error("Hotspot not visible after clicking body part");
                                    _passed = false;
                                }

                                // The drop target is the hotspot centre; for example, a hotspot at
                                // (100, 40) sized 60 by 30 gives (130, 55). The cast to ISprite
                                // supplies Width and Height.
                                _dropPoint = new Point(
                                    PartHolderHotSpots[newLetterIndex].X + ((ISprite) PartHolderHotSpots[newLetterIndex]).Width/2,
                                    PartHolderHotSpots[newLetterIndex].Y + ((ISprite) PartHolderHotSpots[newLetterIndex]).Height/2);

                                // _startingIconPoint is passed by ref, so its updated value
                                // carries to the next call. The release and the question count
                                // happen only on the call where WalkToPoint returns true.
                                if (_automation.Controller.WalkToPoint(ref _startingIconPoint, _dropPoint, Speed))
                                {
                                    _automation.Controller.ReleaseMouseButton();
                                    _questionNumber++;
                                }

                                // Registers state 8 on every call of step 1, whether or not the
                                // drag has finished.
                                AddAutomationFlow(8);
                                break;
                        }

                        break;
                }
            }
            catch (Exception e)
            {
                _logger.Error(
                    string.Format(
                        "Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                        StateManager.State,
                        StateManager.Interaction,
                        e.Message,
                        _automation.State));
                _logger.Error(e.StackTrace);
                _automation.Passed = false;
                _automation.EndTest = true;
            }
        }

        #endregion

        #region State 8

        /// <summary>
        /// Handles state 8, the end of a round. The first time it presses play again to run the
        /// activity once more; the second time it finalises and reports the result over several
        /// calls.
        /// </summary>
        [State(8)]
        public void State8()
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
                    //Product execute current state
                    base.State8();
                }
                catch (Exception productException)
                {
                    _logger.Error(
                        string.Format(
                            "Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                            StateManager.State,
                            StateManager.Interaction,
                            productException.Message));
                    _logger.Error(productException.StackTrace);

                    _automation.Passed = false;
                    _automation.EndTest = true;
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;

                    case 2:
                        // Clears the step counter so the finishing sequence at interaction 3
                        // starts from step 0.
                        _automation.State = 0;
                        break;

                    case 3:
                        // After the replay, steps run one per call: step 0 only advances, step 1
                        // combines _passed with the end-of-run flow check, and step 2 posts the
                        // result. Step 3 then calls AutomationLetsGo on every further call.
                        if (_playedAgain)
                        {
                            switch (_automation.State)
                            {
                                case 0:
                                    _automation.State++;
                                    break;
                                case 1:
                                    _passed = _automation.VerifyFlowAtEnd(_passed);
                                    _automation.State++;
                                    break;
                                case 2:
                                    _automation.PostFinalResult(_passed);
                                    _automation.State++;
                                    break;
                                case 3:
                                    _automation.AutomationLetsGo(this);
                                    break;
                            }
                        }
                        else
                        {
                            // The flag is set before OnPlayAgainButton, so the replay's own visit
                            // here takes the finishing branch.
                            _playedAgain = true;
                            OnPlayAgainButton();
                        }

                        break;
                }
            }
            catch (Exception e)
            {
                _logger.Error(
                    string.Format(
                        "Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                        StateManager.State,
                        StateManager.Interaction,
                        e.Message,
                        _automation.State));
                _logger.Error(e.StackTrace);
                _automation.Passed = false;
                _automation.EndTest = true;
            }
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Adds the key "N.0" for the given state with a false value; for example, state 5 gives
        /// "5.0". The ContainsKey guard lets handlers call this on every pass without adding the
        /// same key twice.
        /// </summary>
        private void AddAutomationFlow(int state)
        {
            if (!_automation.Flow.ContainsKey(string.Format("{0}.0", state)))
            {
                _automation.Flow.Add(string.Format("{0}.0", state), false);
            }
        }

        #endregion
    }
}
