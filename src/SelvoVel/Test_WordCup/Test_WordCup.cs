/*
 * Drives the WordCup activity through an automated test run by hiding each of its state handlers
 * behind one that first calls the base handler and then acts for the simulated user. The
 * constructor fills the automation's Flow table with the "state.0" keys the run is expected to
 * reach for the chosen TestMode, and interaction 0 of each handled state is passed to VerifyFlow.
 * At the answer interactions the class finds the target soccer ball and drags one ball onto the
 * question blank, choosing a right or wrong ball by TestMode. State 13 then checks the shown
 * trophy against the mode, posts the result and hands control back to the automation.
 */
using System;
using Lanvania.Automation;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Sprites;
using ValneRex.Framework;
using ValneRex.Static;
using QuaviTix.Extensions;

namespace  SelvoVel.Test_WordCup
{

    /// <summary>
    /// The mode attributes tag the class with the five TestModes that setFlow, SelectAnswer, State9
    /// and State13 branch on; the last attribute marks it as an activity test.
    /// </summary>
    [AutomationModeAttribute(TestModes.AlwaysIncorrect , true)
    ,AutomationModeAttribute(TestModes.AlwaysSecond    , 1, true)
    ,AutomationModeAttribute(TestModes.AlwaysThird     , 2, true)
    ,AutomationModeAttribute(TestModes.AlwaysTimeout   , 3, true)
    ,AutomationModeAttribute(TestModes.Accurate        , true)
    ,AutomationActivityTestAttribute()]
    public class Test_WordCup : Activities.WordCup.WordCup
    {
        #region Properties
        /// <summary>
        /// Mouse position returned by ClickOnSprite when a drag starts; WalkToPoint moves it by
        /// reference toward the drop point on each later call, so it carries the drag from one call
        /// to the next.
        /// </summary>
        private Point _BeginPoint;
        private readonly IAutomation _automation;
        private readonly ILogger _logger;
        /// <summary>
        /// Index of the target ball from the latest scan; if several balls are targets the last one
        /// wins. 999 is only the value before the first scan.
        /// </summary>
        private int _correctIconIndex   = 999;
        /// <summary>
        /// Index of the last non-target ball from the latest scan, used whenever a mode needs a
        /// wrong answer.
        /// </summary>
        private int _inCorrectIconIndex = 999;
        /// <summary>
        /// Counts wrong answers in AlwaysThird mode: it starts at 1 and SelectAnswer answers
        /// wrongly while it is at most 2, so exactly two wrong answers are given before the rest
        /// are right.
        /// </summary>
        int bronzeAnswerCnt = 1;
        /// <summary>
        /// Set once State13 has stepped through all its result stages; from then on interaction 14
        /// only hands control back.
        /// </summary>
        bool posted = false;
        /// <summary>
        /// Result carried through State13: it starts true, VerifyFlowAtEnd may replace it, and the
        /// trophy check replaces it again for every mode except ActivityTest.
        /// </summary>
        bool _passed = true;
        /// <summary>
        /// In AlwaysSecond mode the first SelectAnswer click takes a wrong ball and clears this
        /// flag, so every later answer is right.
        /// </summary>
        bool pickIncorrectAnswer = true;
        /// <summary>
        /// Interaction read at the start of a state call; each switch uses this copy rather than
        /// StateManager.Interaction.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// When true, each answer scan logs the target ball's index and text as a warning.
        /// </summary>
        private bool printDebug = false;
        #endregion Properties

        #region Constructor
        public Test_WordCup(ActivityDependencies dependencies, IAutomation auto) : base(dependencies)
        {
            _automation = auto;
            _logger = dependencies.Logger;
            // State13 steps through its result stages by counting _automation.State up from 0, so
            // it starts at 0 here.
            _automation.State = 0;
            _automation.SetupAutomation(this, true);
            // setFlow reads TestMode, so it runs after SetupAutomation rather than before.
            setFlow();
        }
        #endregion Constructor
        #region States
        #region State1
        [State(1)]
        new public void State1()
        {
            // States 1, 3, 7, 8, 12 and 100 need no simulated input; the base handler is passed to
            // EmptyAutomationState together with the current state and interaction.
            _automation.EmptyAutomationState(base.State1, StateManager.State, StateManager.Interaction);
        }

        #endregion State1
        #region State2
        [State(2)]
        new public void State2()
        {
            // When the automation reports the activity should end, the activity's LetsGo runs and
            // neither the base handler nor the automation step runs in this call.
            if (_automation.CheckToEndActivity()) LetsGo();
            else
            {
                try
                {
                    // Captured before the base handler runs, so if base.State2 advances
                    // StateManager.Interaction the switch below still acts on the interaction this
                    // call began in.
                    _currentInteraction = StateManager.Interaction;
                    // Errors thrown by the activity itself are logged as activity errors and do
                    // not stop the automation step that follows.
                    try
                    {
                        base.State2();
                    }
                    catch (Exception ex1)
                    {
                        _automation.LogActivityError(ex1, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            // Interaction 0 is the state's entry; VerifyFlow is given the state
                            // and interaction 0, matching the "state.0" keys added in setFlow.
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 7:
                            // A drag only starts or continues while the activity accepts input.
                            if (UserInput.IsEnabled)
                            {
                                // Scans every ball: a target index goes to _correctIconIndex and
                                // any other index to _inCorrectIconIndex; for balls 0, 1, 2 with
                                // ball 1 the target, correct becomes 1 and incorrect 2.
                                for (int i = 0; i < SoccerBalls.Count; i++)
                                {
                                    if (SoccerBalls[i].IsTarget)
                                    {
                                        if (printDebug)
                                        {
                                            _logger.Warning(String.Format("    ***************** Index value for correct selection (index value:soccerball) - ({2}:{3}) - State: ({0}.{1})", StateManager.State, StateManager.Interaction, i, SoccerBalls[i].BallText.GetText()));
                                        }
                                        _correctIconIndex = i;
                                    }
                                    else
                                    {
                                        _inCorrectIconIndex = i;
                                    }
                                }

                                // The ball is dropped onto the blank of the current question.
                                Rect iconRect = CurrentQuestion.GetBlankRect();
                                // 26 / 2 is integer division giving 13, so with the 13 margin the
                                // drop point sits 26 below the top of the blank and centred across
                                // it; a blank at X 100, Y 200, width 80 gives (140, 226).
                                const double buttonHalfHeight = 26 / 2;
                                const double buttonMargin = 13f;
                                Point _EndPoint = new Point(iconRect.X + iconRect.Width / 2, iconRect.Y + (buttonHalfHeight + buttonMargin));
                                // A drag takes several calls: the first presses on a ball through
                                // ClickOnSprite, and while the controller reports the click in
                                // progress each later call moves _BeginPoint toward the drop point
                                // and releases the button once WalkToPoint returns true.
                                if (_automation.Controller.IsProcessingClick)
                                {
                                    if (_automation.Controller.WalkToPoint(ref _BeginPoint, _EndPoint, 25f, true))
                                    {
                                        _automation.Controller.ReleaseMouseButton();
                                    }
                                }
                                else
                                {
                                    // State2 always drags the target ball, whatever the TestMode.
                                    _BeginPoint =
                                        _automation.Controller.ClickOnSprite(SoccerBalls[_correctIconIndex].Ball);
                                }
                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Anything thrown by the automation step itself, such as from the scan or the
                    // controller, is caught here and logged with state and interaction.
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }

        #endregion State2
        #region State3
        [State(3)]
        new public void State3()
        {
            _automation.EmptyAutomationState(base.State3, StateManager.State, StateManager.Interaction);
        }

        #endregion State3
        #region State5
        [State(5)]
        new public void State5()
        {
            if (_automation.CheckToEndActivity()) LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.State5();
                    }
                    catch (Exception ex1)
                    {
                        _automation.LogActivityError(ex1, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;

                        // Interaction 9 of state 5 is answered by SelectAnswer, which chooses a
                        // right or wrong ball by TestMode.
                        case 9:
                            if (UserInput.IsEnabled)
                            {
                                SelectAnswer();
                            }

                            break;

                    }

                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }
        #endregion State5
        #region State7
        [State(7)]
        new public void State7()
        {
            _automation.EmptyAutomationState(base.State7, StateManager.State, StateManager.Interaction);
        }
        #endregion State7
        #region State8
        [State(8)]
        new public void State8()
        {
            _automation.EmptyAutomationState(base.State8, StateManager.State, StateManager.Interaction);
        }
        #endregion State8
        #region State9
        [State(9)]
        new public void State9()
        {
            if (_automation.CheckToEndActivity()) LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.State9();
                    }
                    catch (Exception ex1)
                    {
                        _automation.LogActivityError(ex1, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 9:
                            if (UserInput.IsEnabled)
                            {
                                for (int i = 0; i < SoccerBalls.Count; i++)
                                {
                                    if (SoccerBalls[i].IsTarget)
                                    {
                                        if (printDebug)
                                        {
                                            _logger.Warning(String.Format("    ***************** Index value for correct selection (index value:soccerball) - ({2}:{3}) - State: ({0}.{1})", StateManager.State, StateManager.Interaction, i, SoccerBalls[i].BallText.GetText()));
                                        }
                                        _correctIconIndex = i;
                                    }
                                    else
                                    {
                                        _inCorrectIconIndex = i;
                                    }
                                }

                                Rect iconRect = CurrentQuestion.GetBlankRect();
                                const double buttonHalfHeight = 26 / 2;
                                const double buttonMargin = 13f;
                                Point _EndPoint = new Point(iconRect.X + iconRect.Width / 2, iconRect.Y + (buttonHalfHeight + buttonMargin));
                                if (_automation.Controller.IsProcessingClick)
                                {
                                    if (_automation.Controller.WalkToPoint(ref _BeginPoint, _EndPoint, 25f, true))
                                    {
                                        _automation.Controller.ReleaseMouseButton();
                                    }
                                }
                                else
                                {
                                    // Only AlwaysTimeout drags a wrong ball here; every other
                                    // mode, ActivityTest included, drags the target.
                                    if (_automation.TestMode != TestModes.AlwaysTimeout)
                                    {
                                        _BeginPoint =
                                            _automation.Controller.ClickOnSprite(SoccerBalls[_correctIconIndex].Ball);
                                    }
                                    else
                                    {
                                        _BeginPoint =
                                            _automation.Controller.ClickOnSprite(SoccerBalls[_inCorrectIconIndex].Ball);
                                    }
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
        }
        #endregion State9
        #region State11
        [State(11)]
        new public void State11()
        {
            if (_automation.CheckToEndActivity()) LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.State11();
                    }
                    catch (Exception ex1)
                    {
                        _automation.LogActivityError(ex1, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        // Interaction 12 repeats the State2 drag and always uses the target ball.
                        case 12:
                            if (UserInput.IsEnabled)
                            {
                                for (int i = 0; i < SoccerBalls.Count; i++)
                                {
                                    if (SoccerBalls[i].IsTarget)
                                    {
                                        if (printDebug)
                                        {
                                            _logger.Warning(String.Format("    ***************** Index value for correct selection (index value:soccerball) - ({2}:{3}) - State: ({0}.{1})", StateManager.State, StateManager.Interaction, i, SoccerBalls[i].BallText.GetText()));
                                        }
                                        _correctIconIndex = i;
                                    }
                                    else
                                    {
                                        _inCorrectIconIndex = i;
                                    }
                                }

                                Rect iconRect = CurrentQuestion.GetBlankRect();
                                const double buttonHalfHeight = 26 / 2;
                                const double buttonMargin = 13f;
                                Point _EndPoint = new Point(iconRect.X + iconRect.Width / 2, iconRect.Y + (buttonHalfHeight + buttonMargin));
                                if (_automation.Controller.IsProcessingClick)
                                {
                                    if (_automation.Controller.WalkToPoint(ref _BeginPoint, _EndPoint, 25f, true))
                                    {
                                        _automation.Controller.ReleaseMouseButton();
                                    }
                                }
                                else
                                {
                                    _BeginPoint =
                                        _automation.Controller.ClickOnSprite(SoccerBalls[_correctIconIndex].Ball);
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
        }
        #endregion State11
        #region State12
        [State(12)]
        new public void State12()
        {
            _automation.EmptyAutomationState(base.State12, StateManager.State, StateManager.Interaction);
        }
        #endregion State12
        #region State13
        [State(13)]
        new public void State13()
        {
            if (_automation.CheckToEndActivity()) LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.State13();
                    }
                    catch (Exception ex1)
                    {
                        _automation.LogActivityError(ex1, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 14:
                            // Interaction 14 ends the run: one stage runs per call, keyed on
                            // _automation.State, so stages 0 to 3 take four calls, stage 4 sets
                            // posted on the fifth, and the sixth reaches AutomationLetsGo.
                            if (!posted)
                            {
                                switch (_automation.State)
                                {
                                    case 0:
                                        // VerifyFlowAtEnd is given the result so far and its
                                        // return replaces it.
                                        _passed = _automation.VerifyFlowAtEnd(_passed);
                                        _automation.State++;
                                        break;
                                    case 1:
                                        // Logs the flow result with mode and data set before the
                                        // trophy check can change it.
                                        _logger.Info(String.Format("Final result: {0}, TestMode: {1}, Dataset: {2}", _passed, _automation.TestMode.ToString(),  DataSet));
                                        _automation.State++;
                                        break;
                                    case 2:
                                        // Each mode expects one trophy media name: Accurate first
                                        // place, AlwaysSecond second, AlwaysThird third, and
                                        // AlwaysTimeout or AlwaysIncorrect none. A match sets
                                        // _passed true and a mismatch false, overriding
                                        // VerifyFlowAtEnd; modes not listed, such as ActivityTest,
                                        // keep the earlier value.
                                        if (_automation.TestMode == TestModes.Accurate)
                                        {
                                            if (((ISprite)RewardGraphic).MediaName == "WC_Trophies1stplace") _passed = true;
                                            else _passed = false;
                                        }

                                        if (_automation.TestMode == TestModes.AlwaysSecond)
                                        {
                                            if (((ISprite)RewardGraphic).MediaName == "WC_Trophies2ndplace") _passed = true;
                                            else _passed = false;
                                        }

                                        if (_automation.TestMode == TestModes.AlwaysThird)
                                        {
                                            if (((ISprite)RewardGraphic).MediaName == "WC_Trophies3rdplace") _passed = true;
                                            else _passed = false;
                                        }

                                        if (_automation.TestMode == TestModes.AlwaysTimeout || _automation.TestMode == TestModes.AlwaysIncorrect)
                                        {
                                            if (((ISprite)RewardGraphic).MediaName == "WC_TrophiesNone") _passed = true;
                                            else _passed = false;
                                        }

                                        _automation.State++;
                                        break;
                                    case 3:
                                        // Posts whatever _passed holds after the trophy check.
                                        _automation.PostFinalResult(_passed);
                                        _automation.State++;
                                        break;
                                    case 4:
                                        // State is left at 4, so only posted changes and the next
                                        // call takes the else branch.
                                        posted = true;
                                        break;
                                }
                            }
                            else
                            {
                                // After posting, every further call at interaction 14 hands the
                                // activity to AutomationLetsGo.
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
        }
        #endregion State13
        #region State100
        [State(100)]
        new public void State100()
        {
            _automation.EmptyAutomationState(base.State100, StateManager.State, StateManager.Interaction);
        }
        #endregion State100
        #region RewardScreenState
        [State(-9999)]
        new public void RewardScreenState()
        {
            if (_automation.CheckToEndActivity()) LetsGo();
            else
            {
                try
                {
                    // Follows the same pattern as the answer states, but its switch only acts at
                    // interaction 53.
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.RewardScreenState();
                    }
                    catch (Exception ex1)
                    {
                        _automation.LogActivityError(ex1, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        // The reward screen, registered as state -9999, hands control back to the
                        // automation at interaction 53.
                        case 53:
                            _automation.AutomationLetsGo(this);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }
        #endregion RewardScreenState
        #endregion States

        #region Logic
        /// <summary>
        /// Performs one step of the same drag the answer states use, but picks the ball by
        /// TestMode; State5 calls it at interaction 9 while input is enabled.
        /// </summary>
        public void SelectAnswer()
        {
            for (int i = 0; i < SoccerBalls.Count; i++)
            {
                if (SoccerBalls[i].IsTarget)
                {
                    if (printDebug)
                    {
                        _logger.Warning(String.Format("    ***************** Index value for correct selection (index value:soccerball) - ({2}:{3}) - State: ({0}.{1})", StateManager.State, StateManager.Interaction, i, SoccerBalls[i].BallText.GetText()));
                    }
                    _correctIconIndex = i;
                }
                else
                {
                    _inCorrectIconIndex = i;
                }
            }

            Rect iconRect = CurrentQuestion.GetBlankRect();
            const double buttonHalfHeight = 26 / 2;
            const double buttonMargin = 13f;
            Point EndPoint = new Point(iconRect.X + iconRect.Width / 2, iconRect.Y + (buttonHalfHeight + buttonMargin));
            if (_automation.Controller.IsProcessingClick)
            {
                if (_automation.Controller.WalkToPoint(ref _BeginPoint, EndPoint, 25f, true))
                {
                    _automation.Controller.ReleaseMouseButton();
                }
            }
            else
            {
                // The mode checks below are separate ifs, but each TestMode matches at most one of
                // them, so at most one ClickOnSprite is made per call.
                if (_automation.TestMode == TestModes.ActivityTest)
                {
                    // In ActivityTest mode GetAnswer, given the target ball's text, decides: true
                    // drags the target and adds the 8.0 key, false drags a wrong ball and adds
                    // 7.0, 9.0 and 12.0.
                    if (_automation.GetAnswer(SoccerBalls[_correctIconIndex].BallText.GetText()))
                    {
                        if (!_automation.Flow.ContainsKey(String.Format("{0}.0", 8))) _automation.Flow.Add(String.Format("{0}.0", 8), false);
                        _BeginPoint = _automation.Controller.ClickOnSprite(SoccerBalls[_correctIconIndex].Ball);
                    }
                    else
                    {
                        // The one ContainsKey check on 7.0 guards all three adds, since this
                        // branch adds them only together.
                        if (!_automation.Flow.ContainsKey(String.Format("{0}.0", 7)))
                        {
                            _automation.Flow.Add(String.Format("{0}.0", 7), false);
                            _automation.Flow.Add(String.Format("{0}.0", 9), false);
                            _automation.Flow.Add(String.Format("{0}.0", 12), false);
                        }
                        _BeginPoint = _automation.Controller.ClickOnSprite(SoccerBalls[_inCorrectIconIndex].Ball); 
                    }
                    
                }
                if (_automation.TestMode == TestModes.Accurate)
                {
                    _BeginPoint = _automation.Controller.ClickOnSprite(SoccerBalls[_correctIconIndex].Ball);
                }

                // AlwaysSecond gives one wrong answer, then right ones.
                if (_automation.TestMode == TestModes.AlwaysSecond)
                {
                    if (pickIncorrectAnswer)
                    {
                        _BeginPoint = _automation.Controller.ClickOnSprite(SoccerBalls[_inCorrectIconIndex].Ball);
                        pickIncorrectAnswer = false;
                    }
                    else
                    {
                        _BeginPoint = _automation.Controller.ClickOnSprite(SoccerBalls[_correctIconIndex].Ball);
                    }
                }

                if (_automation.TestMode == TestModes.AlwaysThird)
                {
                    // With bronzeAnswerCnt at 1 and then 2 a wrong ball is taken, raising it to 3,
                    // after which the target is taken: two wrong answers in total.
                    if (bronzeAnswerCnt <= 2)
                    {
                        _BeginPoint = _automation.Controller.ClickOnSprite(SoccerBalls[_inCorrectIconIndex].Ball);
                        bronzeAnswerCnt ++;
                    }
                    else
                    {
                        _BeginPoint = _automation.Controller.ClickOnSprite(SoccerBalls[_correctIconIndex].Ball);
                    }
                }

                // Both modes always drag a wrong ball here; AlwaysTimeout differs only in State9
                // and in its extra 11.0 key.
                if (_automation.TestMode == TestModes.AlwaysIncorrect || _automation.TestMode == TestModes.AlwaysTimeout)
                {
                    _BeginPoint = _automation.Controller.ClickOnSprite(SoccerBalls[_inCorrectIconIndex].Ball);
                }
            }
        }

        /// <summary>
        /// Builds the expected Flow keys, each "state.0" with value false, for the current
        /// TestMode; keys for states 1, 2, 3, 5, 13 and 100 are added in every mode.
        /// </summary>
        private void setFlow()
        {
            _logger.Info(">>>>>>>>>>>>>>>>>>>>>>>> Set Flow <<<<<<<<<<<<<<<<<<<<<<<<<<");

            _automation.Flow.Add(String.Format("{0}.0", 1), false);
            _automation.Flow.Add(String.Format("{0}.0", 2), false);
            _automation.Flow.Add(String.Format("{0}.0", 3), false);
            _automation.Flow.Add(String.Format("{0}.0", 5), false);
            _automation.Flow.Add(String.Format("{0}.0", 13), false);
            _automation.Flow.Add(String.Format("{0}.0", 100), false);

            // Modes that answer some questions right expect state 8. ActivityTest gets neither
            // group here; SelectAnswer adds its keys as answers are given.
            if (_automation.TestMode == TestModes.Accurate || _automation.TestMode == TestModes.AlwaysSecond || _automation.TestMode == TestModes.AlwaysThird) _automation.Flow.Add(String.Format("{0}.0", 8), false);

            // Modes that give at least one wrong answer expect states 7, 9 and 12, and
            // AlwaysTimeout also expects state 11.
            if (_automation.TestMode == TestModes.AlwaysIncorrect || _automation.TestMode == TestModes.AlwaysSecond || _automation.TestMode == TestModes.AlwaysThird || _automation.TestMode == TestModes.AlwaysTimeout)
            {
                _automation.Flow.Add(String.Format("{0}.0", 7), false);
                _automation.Flow.Add(String.Format("{0}.0", 9), false);
                _automation.Flow.Add(String.Format("{0}.0", 12), false);

                if (_automation.TestMode == TestModes.AlwaysTimeout) _automation.Flow.Add(String.Format("{0}.0", 11), false);
            }
        }
        #endregion Logic
    }
}
