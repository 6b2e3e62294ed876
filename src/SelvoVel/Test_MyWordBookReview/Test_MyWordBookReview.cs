/*
 * Plays the word-review activity automatically by overriding its three state methods, running each
 * base handler first and then acting on the current interaction. In the game state it picks a
 * clickable falling object on screen, a correct or a wrong one depending on the test mode, and
 * fires a press on its bubble. A handler attached to that object counts the presses on correct
 * objects. At the end-report interaction it compares the game's points with the count the mode
 * expects and posts the result once.
 */
using System;
using Automation = Lanvania.Automation;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.Sprites;
using ValneRex.Manager;
using ValneRex.UI;
using SelvoVel.MyWordBookReview;
using Point=QuaviTix.Point;
using ValneRex.Attributes;


namespace SelvoVel.Test_MyWordBookReview
{
    #region Test_MyWordBookReview
    [AutomationActivityTest]
    [AutomationMode(TestModes.Quick, true)]
    [AutomationMode(TestModes.Attract, true)]
    public sealed class Test_MyWordBookReview : global::SelvoVel.MyWordBookReview.MyWordBookReview
    {
        #region Lanvania
        private readonly IDateTime _dateTime;
        /// <summary>
        /// Restarted after each simulated press in the game state.
        /// </summary>
        private readonly ITimeOutManager _timeOutManager;
        #endregion Lanvania

        #region Local
        private readonly Automation.IAutomation _automation;
        private readonly ILogger _logger;
        private int _currentInteraction = -1;

        /// <summary>
        /// Incremented by clickObject_Pressed for each pressed object that is correct; it appears
        /// only in log messages, not in the pass decision.
        /// </summary>
        private int _automationCorrectCount = 0;
        /// <summary>
        /// Points the game should end with: 20 in Quick mode and 0 otherwise; EndGame_State
        /// compares it with test_points.
        /// </summary>
        private int _expectedCorrectCount = 0;

        private bool _passed = true;
        private bool _posted = false;

        /// <summary>
        /// True aims presses at correct objects and false at wrong ones; Attract mode sets false,
        /// and any other mode keeps the initial true.
        /// </summary>
        private bool _answerCorrect = true;
        /// <summary>
        /// Counts mouse releases in the game state and appears only in the failure log.
        /// </summary>
        private int _clickCount = 0;
        #endregion Local
        #region Local Properties
        /// <summary>
        /// This initial value is replaced in the constructor by the injected clock, which all later
        /// elapsed-time checks use.
        /// </summary>
        private DateTime _startTime = DateTime.Now;
        #endregion Local Properties

        public Test_MyWordBookReview(ActivityDependencies dependencies, Automation.IAutomation auto, IDateTime dateTime, ITimeOutManager timeOutManager) : base(dependencies)
        {
            _automation = auto;
            _logger = dependencies.Logger;
            _dateTime = dateTime;
            _timeOutManager = timeOutManager;

            _startTime = _dateTime.Now;

            _automation.SetupAutomation(this, true);

            SetFlow();
        }

        #region Automation
        #region State Methods
        /// <summary>
        /// Runs the base intro, then at interaction 0 verifies the flow, disables the utility bar
        /// if it is showing, and sets the target count and the answer choice from the test mode.
        /// </summary>
        [State(1)]
        public void Intro_State()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    #region Intro_State()
                    try
                    {
                        base.Intro_State();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }
                    #endregion Intro_State()

                    switch (_currentInteraction)
                    {
                        case 0: // Intro_State()
                            _automation.VerifyFlow(this.StateManager.State, _currentInteraction);

                            if (UtilBar.IsShowing == true)
                            {
                                _logger.Info("**** DEBUG **** -- Disable the UtilBar!", false);
                                UtilBar.Disable();
                            }

                            if (_automation.TestMode == TestModes.Quick)
                            {
                                // Quick mode aims at correct objects and expects the game to reach
                                // 20 points.
                                _expectedCorrectCount = 20;
                                _answerCorrect = true;
                            }
                            else if (_automation.TestMode == TestModes.Attract)
                            {
                                _answerCorrect = false;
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

        /// <summary>
        /// Interaction 4 restarts the pacing timer. Interaction 5 acts only once 250 ms have
        /// passed: it releases a held mouse button, or else it simulates a press on one suitable
        /// falling object.
        /// </summary>
        [State(2)]
        public void Game_State()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    #region Game_State()
                    try
                    {
                        base.Game_State();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }
                    #endregion Game_State()

                    switch (_currentInteraction)
                    {
                        case 0: // Game_State
                            _automation.VerifyFlow(this.StateManager.State, _currentInteraction);
                            break;
                        case 4: // StartLevelTwo_State
                            _startTime = _dateTime.Now;
                            break;
                        case 5: // MonitorResults_State
                            // The timer is reset only when a held button is released, so once 250
                            // ms have passed without a release, each call may press another
                            // object.
                            if ((_dateTime.Now - _startTime).TotalMilliseconds > 250)
                            {
                                if (_automation.Controller.IsProcessingClick)
                                {
                                    _automation.Controller.ReleaseMouseButton();
                                    _clickCount++;
                                    _startTime = _dateTime.Now;
                                }
                                else
                                {
                                    FallingObject correctObject = null;

                                    for (int i = 0; i < test_fallingObjects.Count; i++)
                                    {
                                        if (!IsOnScreen(test_fallingObjects[i]))
                                            continue;

                                        // Picks the first on-screen clickable object whose
                                        // correctness matches _answerCorrect: correct ones in
                                        // Quick mode, wrong ones in Attract mode.
                                        if ((test_fallingObjects[i].Correct && _answerCorrect && test_fallingObjects[i].IsClickable) ||
                                            (!test_fallingObjects[i].Correct && test_fallingObjects[i].IsClickable && !_answerCorrect))
                                        {
                                            correctObject = test_fallingObjects[i];
                                            break;
                                        }
                                    }

                                    if (correctObject != null)
                                    {
                                        // The handler detaches itself after one press, so each
                                        // subscription counts a single press.
                                        correctObject.Pressed += clickObject_Pressed;

                                        Point centerPoint = correctObject.CenterPoint;
                                        // Aims 10 pixels above the bubble's bottom edge and keeps
                                        // the center X; for a bubble at Y 100 with height 60, the
                                        // point is at Y 150.
                                        centerPoint.Y = correctObject.Bubble.Location.Y + correctObject.Bubble.Height - 10;

                                        _logger.Info($"####### CLICK OBJECT _currentAnswer = ({correctObject.Correct}:{correctObject.MediaName}) ####### {centerPoint}", false);

                                        // The press is raised directly on the bubble with that
                                        // point, with the bubble as the only sprite under it,
                                        // rather than through the mouse controller.
                                        correctObject.Bubble.FirePressed(correctObject, new PressEventArgs() { Point = centerPoint, SpritesUnderPoint = new SpritesUnderPoint(new ISprite[] { correctObject.Bubble }) });

                                        _timeOutManager.Restart();
                                    }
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

        /// <summary>
        /// At interaction 2 it checks the points and posts the result once; later calls hand
        /// control back through AutomationLetsGo.
        /// </summary>
        [State(3)]
        public void EndGame_State()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    #region EndGame_State()
                    try
                    {
                        base.EndGame_State();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }
                    #endregion EndGame_State()

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(this.StateManager.State, _currentInteraction);
                            break;
                        case 2: // EndReport_State
                            if (!_posted)
                            {
                                // _passed starts from the end-of-flow verification, and the points
                                // check below can only turn it false.
                                _passed = _automation.VerifyFlowAtEnd(_passed);

                                // Equal counts pass. Otherwise, with an expected count of 0 up to
                                // 2 points is tolerated and 3 or more fails. Any mismatch with a
                                // non-zero expectation fails, such as 19 of 20 in Quick mode, even
                                // though the within-range message is logged first.
                                if (_expectedCorrectCount == test_points)
                                {
                                    _logger.Info($"**AUTOMATION TEST VERIFICATION PASSED** - game correct count is ({test_points}) _automationCorrectCount is ({_automationCorrectCount}) _expectedCorrectCount is ({_expectedCorrectCount}).  They should be equal.");
                                }
                                else
                                {
                                    if (_expectedCorrectCount == 0 && test_points > 2) // Probably changed the dataset for testing, as Quick mode.
                                        _passed = false;
                                    else
                                        _logger.Info($"**AUTOMATION TEST VERIFICATION PASSED WITHIN RANGE** - game correct count is ({test_points}) _automationCorrectCount is ({_automationCorrectCount}) _expectedCorrectCount is ({_expectedCorrectCount}).  They should be equal.");

                                    if (_expectedCorrectCount != 0)
                                        _passed = false;

                                    if (!_passed)
                                    {
                                        _logger.Error($"**AUTOMATION TEST FAILED** - game correct count is ({test_points}) _automationCorrectCount is ({_automationCorrectCount}) _expectedCorrectCount is ({_expectedCorrectCount}).  They should be equal.  Number of click: {_clickCount}");
                                    }
                                }

                                _logger.Info("Final result: " + _passed + " TestMode: " + _automation.TestMode.ToString() + " Dataset: " + DataSet);
                                _posted = true;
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
        #endregion State Methods

        #region Helper Methods
        /// <summary>
        /// True when the object's center lies between 10 and 795 horizontally and between 30 and
        /// 595 vertically, so objects near the edges are skipped.
        /// </summary>
        bool IsOnScreen(FallingObject obj)
        {
            return obj.CenterPoint.IsXBetween(10, 795) &&
                obj.CenterPoint.IsYBetween(30, 595);
        }

        /// <summary>
        /// Counts presses on correct objects only, then removes itself; a sender that is not a
        /// FallingObject is ignored and leaves the subscription in place.
        /// </summary>
        private void clickObject_Pressed(object sender, PressEventArgs e)
        {
            FallingObject correctObject = sender as FallingObject;
            if (correctObject != null)
            {
                if (correctObject.Correct)
                {
                    _automationCorrectCount++;
                }
                correctObject.Pressed -= clickObject_Pressed;
            }
        }

        // Set the flow states and test transitions here.
        private void SetFlow()
        {
            // Intro
            _automation.Flow.Add(String.Format("{0}.0", 1), false);

            // Game
            _automation.Flow.Add(String.Format("{0}.0", 2), false);

            // EndGame
            _automation.Flow.Add(String.Format("{0}.0", 3), false);
        }
        #endregion Helper Methods
        #endregion Automation
    }
    #endregion Test_MyWordBookReview
}
