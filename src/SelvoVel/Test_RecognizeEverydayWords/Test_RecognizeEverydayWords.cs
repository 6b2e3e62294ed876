/*
 * Drives the RecognizeEverydayWords activity through an automated run by wrapping each numbered
 * state. Every wrapper first lets the automation end the activity, then runs the base state, then
 * acts on the interaction number that was current on entry: it clicks sprites or points, chooses
 * answers, or registers states that are now expected. The constructor puts the baseline expected
 * states for the chosen test mode into _automation.Flow, and State3 and the minigame states add
 * more keys as questions and minigames come up. Fields carry the run across states: answers chosen
 * in State3 build earnedTries, which State6 checks against the activity's own count. State7 then
 * folds the flow check into _passed and posts the result over several passes.
 */
namespace SelvoVel.Test_RecognizeEverydayWords
{
    using System;
    using Lanvania.Automation;
    using ValneRex.Factory;
    using ValneRex.Attributes;
    using ValneRex.Framework;

    /// <summary>
    /// Each [State(n)] method below wraps the base state of the same number by calling it, and
    /// reads StateManager.State and StateManager.Interaction to know where the activity is.
    /// </summary>
    [AutomationActivityTest]
    [AutomationMode(TestModes.Automation)]
    [AutomationMode(TestModes.AutomationAtGlance)]
    [AutomationMode(TestModes.AutomationMissedItems)]
    public class Test_RecognizeEverydayWords : RecognizeEverydayWords.RecognizeEverydayWords
    {
        /// <summary>
        /// Automation driver shared by every state. It supplies the test mode, the Flow map of
        /// '&lt;state&gt;.0' keys, the Controller used for mouse input, per-question answers
        /// through GetAnswer, and the end-of-run calls.
        /// </summary>
        private readonly IAutomation _automation;
        private readonly ILogger _logger;
        /// <summary>
        /// Interaction number copied from StateManager on entry to a state, before the base state
        /// runs; it is -1 until the first state method has run.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// Index into test_targetBoxes that the next click in State3, State4 or State5 uses. In
        /// State3, index 0 is the choice counted in earnedTries, and index 1 is used for questions
        /// meant to be missed.
        /// </summary>
        private int answerIndex = 0;
        /// <summary>
        /// Count of questions this run answered with the index that earns a try; State6 requires it
        /// to equal test_masteredWords.
        /// </summary>
        private int earnedTries = 0;

        /// <summary>
        /// Which of five bean-bag targets State11 clicks next; it cycles 0 to 4 and back to 0.
        /// </summary>
        private int beanBagTarget = 0;

        /// <summary>
        /// How many questions in AtGlance or MissedItems runs get index 0 before the rest get index
        /// 1. Only State1 sets it, only in MissedItems mode, and it derives the value from DataSet.
        /// </summary>
        private int mixedExpectedCorrect = 0;
        /// <summary>
        /// Number of those index-0 answers given so far; it is never reset here, so the quota
        /// covers the whole run.
        /// </summary>
        private int mixedCurrentCorrectCount = 0;

        /// <summary>
        /// Next entry of test_milkLocs that State41 clicks.
        /// </summary>
        private int milkBottles = 0;

        /// <summary>
        /// Overall result. It starts true, is cleared by a reward-count mismatch in State6, and is
        /// replaced by the value VerifyFlowAtEnd returns in State7.
        /// </summary>
        private bool _passed = true;
        /// <summary>
        /// Set once State7 has finished its reporting steps; after that, State7 only hands control
        /// back through AutomationLetsGo.
        /// </summary>
        private bool posted = false;
        
        /// <summary>
        /// One-based number of the current question, incremented at State3 interaction 4 and passed
        /// to GetAnswer as a string, so the first question asks GetAnswer("1").
        /// </summary>
        private int _questionNum = 0;

        public Test_RecognizeEverydayWords(ActivityDependencies dependencies, IAutomation auto,IProgressDotsFactory progressDotsFactory)
            : base(dependencies,progressDotsFactory)
        {
            _automation = auto;
            _logger = dependencies.Logger;
            // SetFlow reads _automation.TestMode and writes _automation.Flow, so it runs only
            // after _automation is assigned and SetupAutomation has been given this instance.
            _automation.SetupAutomation(this);
            SetFlow();
        }
        
        #region States Overrides
        /// <summary>
        /// Start state. On interaction 0 it reports the state to VerifyFlow and, in MissedItems
        /// mode, works out from DataSet how many questions should be answered with index 0.
        /// </summary>
        [State(1)]
        public void State1()
        {
            // When the automation says the run is over, control goes to the activity's LetsGo, and
            // both the base state and the automation steps are skipped.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
                // The interaction is captured before the base state is called, so the switch below
                // acts on the interaction this pass was entered with, whatever the base call
                // leaves in StateManager.
                _currentInteraction = StateManager.Interaction;

                // The inner try separates failures in the activity's own state code from
                // automation failures. A base failure is logged as an activity error, and the
                // automation step below still runs.
                try
                {
                    base.State1();
                }
                catch (Exception ex)
                {
                    _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        // Each numbered state reports itself to VerifyFlow on its interaction 0,
                        // passing the same state number that this class uses to build its
                        // '<state>.0' Flow keys.
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        #region MiscTests

                        // The quota depends on the parity and range of DataSet. Odd values below 4
                        // keep their own value, 5 to 25 give 1, and 27 to 49 give 3. Even values
                        // below 5 keep their own value, 6 to 24 give 2, and 26 to 50 give 4. From
                        // 51 on, the quota is DataSet minus 50. For example, 3 gives 3, 12 gives
                        // 2, 37 gives 3, 44 gives 4 and 60 gives 10.
                        if (_automation.TestMode == TestModes.AutomationMissedItems)
                        {
                            if(DataSet < 51)
                            {
                                if(DataSet % 2 != 0)
                                {
                                    if(DataSet < 4)
                                        mixedExpectedCorrect = DataSet;
                                    else if(DataSet > 4 && DataSet < 26)
                                    {
                                        mixedExpectedCorrect = 1;
                                    }
                                    else if (DataSet > 26 && DataSet < 50)
                                    {
                                        mixedExpectedCorrect = 3;
                                    }
                                }
                                else
                                {
                                    if(DataSet < 5)
                                        mixedExpectedCorrect = DataSet;
                                    else if(DataSet > 5 && DataSet < 25)
                                    {
                                        mixedExpectedCorrect = 2;
                                    }
                                    else if(DataSet > 25 && DataSet < 51)
                                    {
                                        mixedExpectedCorrect = 4;
                                    }
                                }
                            }
                            else
                            {
                                mixedExpectedCorrect = DataSet - 50;
                            }
                        }
                        #endregion MiscTests
                        break;
                }
            }
            catch (Exception ex)
            {
                // Errors in the automation steps themselves are logged separately from activity
                // errors, and the state method then returns normally.
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
            }
        }

        [State(2)]
        public void State2()
        {
            // States with no automation work pass the base state method, together with the current
            // state and interaction, to EmptyAutomationState instead of repeating the wrapper
            // pattern.
            _automation.EmptyAutomationState(base.State2, StateManager.State, StateManager.Interaction);
        }

        /// <summary>
        /// Question loop. Interaction 4 counts the question and registers the minigame states
        /// expected next, interaction 5 picks the answer box, and interaction 6 clicks it.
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
                    base.State3();
                }
                catch (Exception ex)
                {
                    _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 4:
                        // Each pass through interaction 4 starts a new question, so _questionNum
                        // is 1 on the first question.
                        _questionNum++;
                        #region MiscTests
                        // test_gameSelector picks which minigame pair is registered: selector s
                        // adds keys for states 10*(s+1)+1 and 10*(s+1). So selector 0 adds '11.0'
                        // and '10.0', and selector 2 adds '31.0' and '30.0'. Nothing is registered
                        // in AtGlance mode or for selectors outside 0 to 4.
                        if (test_gameSelector == 0)
                        {
                            if (_automation.TestMode != TestModes.AutomationAtGlance)
                            {
                                // For selector 0, AllItems registers the pair only when GetAnswer
                                // reports true for this question number.
                                if (_automation.TestMode == TestModes.AutomationAllItems)
                                {
                                    if (_automation.GetAnswer(_questionNum.ToString()))
                                    {
                                        // The ContainsKey guards let every later question reach
                                        // this point without adding a key that is already present.
                                        if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 11)))
                                        {
                                            _automation.Flow.Add(string.Format("{0}.0", 11), false);
                                        }
                                        if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 10)))
                                        {
                                            _automation.Flow.Add(string.Format("{0}.0", 10), false);
                                        }
                                    }
                                }
                                else
                                {
                                    // Automation and MissedItems runs reach this branch, since
                                    // AtGlance is excluded above and AllItems took the branch
                                    // before.
                                    if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 11)))
                                    {
                                        _automation.Flow.Add(string.Format("{0}.0", 11), false);
                                    }
                                    if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 10)))
                                    {
                                        _automation.Flow.Add(string.Format("{0}.0", 10), false);
                                    }
                                }
                            }
                        }
                        else if (test_gameSelector == 1)
                        {
                            // Selectors 1 to 4 follow the same rule as selector 0, written as
                            // three separate mode checks: Automation and MissedItems register
                            // unconditionally, AllItems only on a true GetAnswer, and AtGlance not
                            // at all.
                            if (_automation.TestMode == TestModes.Automation)
                            {
                                if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 21)))
                                {
                                    _automation.Flow.Add(string.Format("{0}.0", 21), false);
                                }
                                if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 20)))
                                {
                                    _automation.Flow.Add(string.Format("{0}.0", 20), false);
                                }
                            }
                            if (_automation.TestMode == TestModes.AutomationAllItems)
                            {
                                if (_automation.GetAnswer(_questionNum.ToString()))
                                {
                                    if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 21)))
                                    {
                                        _automation.Flow.Add(string.Format("{0}.0", 21), false);
                                    }
                                    if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 20)))
                                    {
                                        _automation.Flow.Add(string.Format("{0}.0", 20), false);
                                    }
                                }
                            }
                            if (_automation.TestMode == TestModes.AutomationMissedItems)
                            {
                                if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 21)))
                                {
                                    _automation.Flow.Add(string.Format("{0}.0", 21), false);
                                }
                                if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 20)))
                                {
                                    _automation.Flow.Add(string.Format("{0}.0", 20), false);
                                }
                            }
                        }
                        else if (test_gameSelector == 2)
                        {
                            // Selector 2 pairs with states 31 and 30.
                            if (_automation.TestMode == TestModes.Automation)
                            {
                                if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 31)))
                                {
                                    _automation.Flow.Add(string.Format("{0}.0", 31), false);
                                }
                                if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 30)))
                                {
                                    _automation.Flow.Add(string.Format("{0}.0", 30), false);
                                }
                            }
                            if (_automation.TestMode == TestModes.AutomationAllItems)
                            {
                                if (_automation.GetAnswer(_questionNum.ToString()))
                                {
                                    //Balloon Pop Tests
                                    if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 31)))
                                    {
                                        _automation.Flow.Add(string.Format("{0}.0", 31), false);
                                    }
                                    if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 30)))
                                    {
                                        _automation.Flow.Add(string.Format("{0}.0", 30), false);
                                    }
                                }
                            }
                            if (_automation.TestMode == TestModes.AutomationMissedItems)
                            {
                                //Balloon Pop Tests
                                if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 31)))
                                {
                                    _automation.Flow.Add(string.Format("{0}.0", 31), false);
                                }
                                if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 30)))
                                {
                                    _automation.Flow.Add(string.Format("{0}.0", 30), false);
                                }
                            }
                        }
                        else if (test_gameSelector == 3)
                        {
                            // Selector 3 pairs with states 41 and 40.
                            if (_automation.TestMode == TestModes.Automation)
                            {
                                if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 41)))
                                {
                                    _automation.Flow.Add(string.Format("{0}.0", 41), false);
                                }
                                if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 40)))
                                {
                                    _automation.Flow.Add(string.Format("{0}.0", 40), false);
                                }
                            }
                            if (_automation.TestMode == TestModes.AutomationAllItems)
                            {
                                if (_automation.GetAnswer(_questionNum.ToString()))
                                {
                                    if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 41)))
                                    {
                                        _automation.Flow.Add(string.Format("{0}.0", 41), false);
                                    }
                                    if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 40)))
                                    {
                                        _automation.Flow.Add(string.Format("{0}.0", 40), false);
                                    }
                                }
                            }
                            if (_automation.TestMode == TestModes.AutomationMissedItems)
                            {
                                if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 41)))
                                {
                                    _automation.Flow.Add(string.Format("{0}.0", 41), false);
                                }
                                if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 40)))
                                {
                                    _automation.Flow.Add(string.Format("{0}.0", 40), false);
                                }
                            }
                        }
                        else if (test_gameSelector == 4)
                        {
                            // Selector 4 pairs with states 51 and 50.
                            if (_automation.TestMode == TestModes.Automation)
                            {
                                if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 51)))
                                {
                                    _automation.Flow.Add(string.Format("{0}.0", 51), false);
                                }
                                if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 50)))
                                {
                                    _automation.Flow.Add(string.Format("{0}.0", 50), false);
                                }
                            }
                            if (_automation.TestMode == TestModes.AutomationAllItems)
                            {
                                if (_automation.GetAnswer(_questionNum.ToString()))
                                {
                                    if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 51)))
                                    {
                                        _automation.Flow.Add(string.Format("{0}.0", 51), false);
                                    }
                                    if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 50)))
                                    {
                                        _automation.Flow.Add(string.Format("{0}.0", 50), false);
                                    }
                                }
                            }
                            if (_automation.TestMode == TestModes.AutomationMissedItems)
                            {
                                if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 51)))
                                {
                                    _automation.Flow.Add(string.Format("{0}.0", 51), false);
                                }
                                if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 50)))
                                {
                                    _automation.Flow.Add(string.Format("{0}.0", 50), false);
                                }
                            }
                        }
                        #endregion MiscTests
                        break;

                    case 5:
                        #region MiscTests
                        // Automation mode answers every question with index 0 and counts each as
                        // an earned try, so earnedTries ends equal to the number of questions
                        // asked.
                        if (_automation.TestMode == TestModes.Automation)
                        {
                            answerIndex = 0;
                            earnedTries++;
                        }
                        else if (_automation.TestMode == TestModes.AutomationAtGlance || _automation.TestMode == TestModes.AutomationMissedItems)
                        {
                            //click on ANY wrong answers
                            answerIndex = 1;
                            // The first mixedExpectedCorrect questions take index 0 and count as
                            // earned tries; later ones keep index 1. With a quota of 2, questions
                            // 1 and 2 earn tries and every later question is missed, so
                            // earnedTries ends at 2. In AtGlance mode the quota stays 0, so every
                            // question takes index 1.
                            if(mixedCurrentCorrectCount < mixedExpectedCorrect)
                            {
                                answerIndex = 0;
                                mixedCurrentCorrectCount++;
                                earnedTries++;
                            }
                        }
                        else if (_automation.TestMode == TestModes.AutomationAllItems)
                        {
                            // AllItems mode takes the answer for this question number from
                            // GetAnswer: true means index 0 and an earned try.
                            if (_automation.GetAnswer(_questionNum.ToString()))
                            {
                                answerIndex = 0;
                                earnedTries++;
                            }
                            else
                            {
                                // A false answer chooses index 1, though the quota can still turn
                                // it into index 0 while the quota lasts.
                                answerIndex = 1;
                                if (mixedCurrentCorrectCount < mixedExpectedCorrect)
                                {
                                    answerIndex = 0;
                                    mixedCurrentCorrectCount++;
                                    earnedTries++;
                                }
                                // A missed question in AllItems mode also makes states 4 and 5
                                // expected, which SetFlow does not register for this mode.
                                if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 4)))
                                {
                                    _automation.Flow.Add(string.Format("{0}.0", 4), false);
                                }
                                if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 5)))
                                {
                                    _automation.Flow.Add(string.Format("{0}.0", 5), false);
                                }
                            }
                        }
                        #endregion MiscTests

                        break;

                    case 6:
                        // A click is split across passes. If the left button is still down from
                        // the previous click, this pass only releases it, and the answer box is
                        // clicked on a later pass.
                        if (_automation.Controller.IsMouseButtonPressed(0))
                        {
                            _automation.Controller.ReleaseMouseButton(0);
                            break;
                        }
                        // Records the chosen box and the activity's current test_masteredWords
                        // before each answer click.
                        _logger.Info("@@@@ DEBUG @@@@ - answerIndex = (" + answerIndex + "), test_masterdWords = (" + test_masteredWords + "), State 3" , false);
                        // Clicks the box chosen at interaction 5; answerIndex must be a valid
                        // index into test_targetBoxes.
                        _automation.Controller.ClickOnSprite(test_targetBoxes[answerIndex]);
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>
        /// Expected in Flow for AtGlance and MissedItems runs (MissedItems only when DataSet is not
        /// 60), and for AllItems runs after a missed question. Interaction 2 picks the box and
        /// interaction 3 clicks it.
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
                    base.State4();
                }
                catch (Exception ex)
                {
                    _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 2:
                        // MissedItems mode clicks box 0 here and every other mode clicks box 2,
                        // reusing answerIndex and test_targetBoxes from the question screen.
                        if (_automation.TestMode == TestModes.AutomationMissedItems)
                            answerIndex = 0;//Game over, point towards replay button
                        else
                            answerIndex = 2;
                        break;

                    case 3:
                        // The same press-then-release split as State3: a held button is released
                        // and the click waits for a later pass.
                        if (_automation.Controller.IsMouseButtonPressed(0))
                        {
                            _automation.Controller.ReleaseMouseButton(0);
                            break;
                        }
                        _logger.Info("@@@@ DEBUG @@@@ - answerIndex = (" + answerIndex + "), test_masterdWords = (" + test_masteredWords + "), State 4" , false);
                        _automation.Controller.ClickOnSprite(test_targetBoxes[answerIndex]);

                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>
        /// Interaction 4 resets answerIndex to 0, whatever State3 or State4 left there, and
        /// interaction 5 clicks that box.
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
                    base.State5();
                }
                catch (Exception ex)
                {
                    _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 4:
                        answerIndex = 0;
                        break;
                    case 5:
                        // Each pass either releases a held button or clicks, never both.
                        if (_automation.Controller.IsMouseButtonPressed(0)) _automation.Controller.ReleaseMouseButton(0);
                        else
                        {
                            _logger.Info("@@@@ DEBUG @@@@ - answerIndex = (" + answerIndex + "), test_masterdWords = (" + test_masteredWords + "), State 5" , false);
                            _automation.Controller.ClickOnSprite(test_targetBoxes[answerIndex]);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>
        /// Interaction 6 compares the earned tries predicted from the answers given with the count
        /// the activity itself reports.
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
                    base.State6();
                }
                catch (Exception ex)
                {
                    _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 6:

                        #region MiscTests
                        // Both counts are logged before the comparison, whether or not they match.
                        _logger.Info("@@@@ DEBUG @@@@ - Expected Earn Reward Tries - (" + earnedTries + "), actual Game Reward Tries - (" + test_masteredWords + ").", false);
                        // For example, an Automation run with 8 questions predicts 8. A
                        // MissedItems run with DataSet 44 predicts 4 if at least 4 questions were
                        // asked, and otherwise the number of questions asked.
                        if (earnedTries != test_masteredWords)
                        {
                            _logger.Error("**AUTOMATION TEST FAILED** - Expected Earn Reward Tries - (" + earnedTries + "), NOT equal to actual Game Reward Tries - (" + test_masteredWords + ").");
                            // A mismatch marks the run as failed but does not stop it; the result
                            // is reported in State7.
                            _passed = false;
                        }
                        #endregion MiscTests
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
            }
        }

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
                    base.State7();
                }
                catch (Exception ex)
                {
                    _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 2:
                        // Reporting is spread over several passes of interaction 2, one step per
                        // pass, with _automation.State as the step counter: 0 checks the whole
                        // flow, 1 logs the result, 2 posts it, 3 marks it posted. All four steps
                        // run only if _automation.State is 0 the first time this is reached;
                        // values outside 0 to 3 skip every step.
                        if (!posted)
                        {
                            switch (_automation.State)
                            {
                                case 0:
                                    // VerifyFlowAtEnd receives the current result, so a failure
                                    // recorded in State6 is passed in along with the flow check.
                                    _passed = _automation.VerifyFlowAtEnd(_passed);
                                    _automation.State++;
                                    break;
                                case 1:
                                    // The logged _questionNum is the number of questions asked
                                    // during the run.
                                    _logger.Info("Final result: " + _passed + ", TestMode: " +
                                                 _automation.TestMode + ", Dataset: " + DataSet + ", Ending Question Number = " + _questionNum, false);
                                    _automation.State++;
                                    break;
                                case 2:
                                    _automation.PostFinalResult(_passed);
                                    _automation.State++;
                                    break;
                                case 3:
                                    posted = true;
                                    break;
                            }
                        }
                        else
                        {
                            // Once the result is posted, each further pass hands control back to
                            // the automation.
                            _automation.AutomationLetsGo(this);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
            }
        }

        [State(10)]
        public void State10()
        {
            _automation.EmptyAutomationState(base.State10, StateManager.State, StateManager.Interaction);
        }

        /// <summary>
        /// Bean-bag minigame; interaction 2 clicks one target per clicking pass.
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
                    base.State11();
                }
                catch (Exception ex)
                {
                    _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 2:
                        if (_automation.Controller.IsMouseButtonPressed(0))
                        {
                            _automation.Controller.ReleaseMouseButton(0);
                            break;
                        }

                        // Targets are clicked in the order upper left, upper right, bottom right,
                        // bottom left, then nose. After the nose the counter is set to -1, so the
                        // increment below brings it back to 0. The counter moves only on passes
                        // that click, not on release passes.
                        switch (beanBagTarget)
                        {
                            case 0:
                                _automation.Controller.ClickOnSprite(test_beanUpperLeftStarMask);
                                break;
                            case 1:
                                _automation.Controller.ClickOnSprite(test_beanUpperRightStarMask);
                                break;
                            case 2:
                                _automation.Controller.ClickOnSprite(test_beanBottomRightStarMask);
                                break;
                            case 3:
                                _automation.Controller.ClickOnSprite(test_beanBottomLeftStarMask);
                                break;
                            case 4:
                                _automation.Controller.ClickOnSprite(test_beanNoseMask);
                                beanBagTarget = -1;
                                break;
                        }
                        beanBagTarget++;
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
            }
        }

        [State(20)]
        public void State20()
        {
            _automation.EmptyAutomationState(base.State20, StateManager.State, StateManager.Interaction);
        }

        /// <summary>
        /// Crane minigame; interaction 2 clicks an item, and interaction 9 decides whether state 22
        /// becomes expected.
        /// </summary>
        [State(21)]
        public void State21()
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
                    base.State21();
                }
                catch (Exception ex)
                {
                    _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 2:
                        if (_automation.Controller.IsMouseButtonPressed(0))
                        {
                            _automation.Controller.ReleaseMouseButton(0);
                            break;
                        }
                        // Clicks the first crane item, in this fixed order, whose X is above 0,
                        // one item per pass; if none qualifies, the pass does nothing.
                        if (test_craneBee.X > 0)
                        {
                            _automation.Controller.ClickOnSprite(test_craneBee);
                            break;
                        }
                        if (test_craneCar.X > 0)
                        {
                            _automation.Controller.ClickOnSprite(test_craneCar);
                            break;
                        }
                        if (test_craneGreenGuy.X > 0)
                        {
                            _automation.Controller.ClickOnSprite(test_craneGreenGuy);
                            break;
                        }
                        if (test_cranePurpleGuy.X > 0)
                        {
                            _automation.Controller.ClickOnSprite(test_cranePurpleGuy);
                            break;
                        }
                        if (test_craneRocket.X > 0)
                        {
                            _automation.Controller.ClickOnSprite(test_craneRocket);
                            break;
                        }
                        break;
                    case 9:
                        //Check if game should exit
                        if(test_itemsHit >= 5 && test_numTries < test_masteredWords)
                        {
                            if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 22)))
                            {
                                _automation.Flow.Add(string.Format("{0}.0", 22), false);
                            }
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
            }
        }

        [State(22)]
        public void State22()
        {
            _automation.EmptyAutomationState(base.State22, StateManager.State, StateManager.Interaction);
        }

        [State(30)]
        public void State30()
        {
            _automation.EmptyAutomationState(base.State30, StateManager.State, StateManager.Interaction);
        }

        /// <summary>
        /// Balloon minigame; interaction 2 clicks a balloon, and interaction 8 decides whether
        /// state 32 becomes expected.
        /// </summary>
        [State(31)]
        public void State31()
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
                    base.State31();
                }
                catch (Exception ex)
                {
                    _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 2:
                        if (_automation.Controller.IsMouseButtonPressed(0))
                        {
                            _automation.Controller.ReleaseMouseButton(0);
                            break;
                        }
                        // Picks the first balloon still visible in blue, yellow, violet, green,
                        // red order, one per clicking pass.
                        if (test_blueBalloonPic.Visible)
                        {
                            _automation.Controller.ClickOnSprite(test_blueBalloonPic);
                            break;
                        }
                        if (test_yellowBalloonPic.Visible)
                        {
                            _automation.Controller.ClickOnSprite(test_yellowBalloonPic);
                            break;
                        }
                        if (test_violetBalloonPic.Visible)
                        {
                            _automation.Controller.ClickOnSprite(test_violetBalloonPic);
                            break;
                        }
                        if (test_greenBalloonPic.Visible)
                        {
                            _automation.Controller.ClickOnSprite(test_greenBalloonPic);
                            break;
                        }
                        if (test_redBalloonPic.Visible)
                        {
                            _automation.Controller.ClickOnSprite(test_redBalloonPic);
                            break;
                        }
                        break;
                    // Same completion test as the crane game (at least 5 hits, fewer tries than
                    // mastered words), registering state 32.
                    case 8:
                        //Check for game completion
                        if (test_itemsHit >= 5 && test_numTries < test_masteredWords)
                        {
                            //Balloon Pop Tests
                            if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 32)))
                            {
                                _automation.Flow.Add(string.Format("{0}.0", 32), false);
                            }
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
            }
        }

        [State(32)]
        public void State32()
        {
            _automation.EmptyAutomationState(base.State32, StateManager.State, StateManager.Interaction);
        }
        
        [State(40)]
        public void State40()
        {
            _automation.EmptyAutomationState(base.State40, StateManager.State, StateManager.Interaction);
        }

        /// <summary>
        /// Milk-bottle minigame; interaction 2 clicks the stored points in turn, and interaction 5
        /// decides whether state 42 becomes expected.
        /// </summary>
        [State(41)]
        public void State41()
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
                    base.State41();
                }
                catch (Exception ex)
                {
                    _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 2:
                        if (_automation.Controller.IsMouseButtonPressed(0))
                        {
                            _automation.Controller.ReleaseMouseButton(0);
                            break;
                        }

                        // Walks test_milkLocs one point per clicking pass. After the last point,
                        // one pass only resets the index, so with three points the order is 0, 1,
                        // 2, reset, 0.
                        if (milkBottles < test_milkLocs.Length)
                        {
                            _automation.Controller.ClickOnPoint(test_milkLocs[milkBottles]);
                            milkBottles++;
                        }
                        else
                            milkBottles = 0;

                        break;
                    // Same completion test as the other minigames, registering state 42.
                    case 5:
                        //Check for game completion
                        if (test_itemsHit >= 5 && test_numTries < test_masteredWords)
                        {
                            if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 42)))
                            {
                                _automation.Flow.Add(string.Format("{0}.0", 42), false);
                            }
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
            }
        }

        [State(42)]
        public void State42()
        {
            _automation.EmptyAutomationState(base.State42, StateManager.State, StateManager.Interaction);
        }

        [State(50)]
        public void State50()
        {
            _automation.EmptyAutomationState(base.State50, StateManager.State, StateManager.Interaction);
        }

        /// <summary>
        /// Hammer minigame; every clicking pass at interaction 2 targets the same hammer sprite.
        /// </summary>
        [State(51)]
        public void State51()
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
                    base.State51();
                }
                catch (Exception ex)
                {
                    _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 2:
                        if (_automation.Controller.IsMouseButtonPressed(0))
                        {
                            _automation.Controller.ReleaseMouseButton(0);
                            break;
                        }

                        _automation.Controller.ClickOnSprite(test_hammerMask);
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>
        /// Declared with new, so it hides the base RewardScreenState rather than overriding it; the
        /// base version still runs through base.RewardScreenState() below. Its state number, -9999,
        /// keeps it apart from the numbered activity states.
        /// </summary>
        [State(-9999)]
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
                    base.RewardScreenState();
                }
                catch (Exception ex)
                {
                    _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    // Interaction 50 of the reward screen returns control to the automation, as
                    // State7 does after posting.
                    case 50:
                        _automation.AutomationLetsGo(this);
                        break;
                    
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
            }
        }
        #endregion
        /// <summary>
        /// Registers the baseline expected states for the test mode, each with value false. Every
        /// mode expects states 1, 2, 6, 3 and 7; AtGlance adds 4 and 5, and MissedItems adds 4
        /// unless DataSet is 60. Plain Add is used here, so Flow must not already hold these keys
        /// when the constructor runs; the additions made later in the states are guarded by
        /// ContainsKey.
        /// </summary>
        private void SetFlow()
        {
            if (_automation.TestMode == TestModes.Automation)
            {
                _automation.Flow.Add(string.Format("{0}.0", 1), false);
                _automation.Flow.Add(string.Format("{0}.0", 2), false);
                _automation.Flow.Add(string.Format("{0}.0", 6), false);
                _automation.Flow.Add(string.Format("{0}.0", 3), false);
                _automation.Flow.Add(string.Format("{0}.0", 7), false);
            }

            if (_automation.TestMode == TestModes.AutomationAtGlance)
            {
                _automation.Flow.Add(string.Format("{0}.0", 1), false);
                _automation.Flow.Add(string.Format("{0}.0", 2), false);
                _automation.Flow.Add(string.Format("{0}.0", 6), false);
                _automation.Flow.Add(string.Format("{0}.0", 4), false);
                _automation.Flow.Add(string.Format("{0}.0", 5), false);
                _automation.Flow.Add(string.Format("{0}.0", 3), false);
                _automation.Flow.Add(string.Format("{0}.0", 7), false);
            }

            if(_automation.TestMode == TestModes.AutomationMissedItems)
            {
                _automation.Flow.Add(string.Format("{0}.0", 1), false);
                _automation.Flow.Add(string.Format("{0}.0", 2), false);
                _automation.Flow.Add(string.Format("{0}.0", 6), false);
                // DataSet 60 leaves state 4 out of the MissedItems flow; State1 gives that dataset
                // a quota of 10.
                if(DataSet != 60)
                {
                    _automation.Flow.Add(string.Format("{0}.0", 4), false);
                }
                _automation.Flow.Add(string.Format("{0}.0", 3), false);
                _automation.Flow.Add(string.Format("{0}.0", 7), false);
            }

            // AllItems starts with the same keys as Automation. State3 adds 4, 5 and the minigame
            // keys as GetAnswer results come in.
            if (_automation.TestMode == TestModes.AutomationAllItems)
            {
                //FOR AUTOMATION ALL ITEMS selected!!!!!!!
                _automation.Flow.Add(string.Format("{0}.0", 1), false);
                _automation.Flow.Add(string.Format("{0}.0", 2), false);
                _automation.Flow.Add(string.Format("{0}.0", 6), false);
                _automation.Flow.Add(string.Format("{0}.0", 3), false);
                _automation.Flow.Add(string.Format("{0}.0", 7), false);
            }
        }
    }
}
