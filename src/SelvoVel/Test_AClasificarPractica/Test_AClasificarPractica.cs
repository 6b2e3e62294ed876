/*
 * Runs an automated play-through of the inherited activity. Each state handler first lets the base
 * class run its own logic for that state. It then acts on the interaction number that was current
 * on entry: it checks the visited state against an expected flow, or it injects mouse input. The
 * constructor registers that flow. During Play the test waits until every ball sprite lies inside
 * an 800x600 area, then drags one ball at a time onto a hoop, and the Correct and Incorrect
 * handlers compare the state reached with the expected outcome. The end state posts the combined
 * pass/fail result once.
 */
using System;
using SelvoVel.AClasificarPractica;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.Sprites;

namespace SelvoVel.Test_AClasificarPractica
{
    [AutomationMode(TestModes.Back, Language.Spanish, true)]
    [AutomationActivityTest]
    [AutomationMode(TestModes.Forward, false)]
    [AutomationMode(TestModes.Automation, Language.Spanish, true)]
    public class Test_AClasificarPractica : AClasificarPractica.AClasificarPractica
    {
        private readonly IAutomation _automation;
        private readonly IAutomationDetector _automationDetector;
        private readonly ILogger _logger;
        /// <summary>
        /// Guards the end state so the final result is posted on the first arrival at interaction
        /// 14; later ticks only hand control back through AutomationLetsGo.
        /// </summary>
        private bool posted = false;
        /// <summary>
        /// Set by SelectBalls before each drop and read by the Correct and Incorrect handlers to
        /// decide whether the state reached was the one the drop aimed for.
        /// </summary>
        private bool _correctAnswerExpected = true;
        /// <summary>
        /// Latched to true the first time AllBallsOnScreen succeeds, so the position check is not
        /// repeated and later Play ticks go straight to dragging.
        /// </summary>
        private bool _ballsAreAllOnScreen = false;

        /// <summary>
        /// Holds -1 until the first handler runs. Each handler copies StateManager.Interaction here
        /// before calling the base handler, so its switch acts on the interaction seen on entry
        /// even if the base call moves it on.
        /// </summary>
        private int _currentInteraction = -1;

        /// <summary>
        /// Index into test_allBalls of the ball being sorted. Intro sets it to the last index and
        /// each Correct visit decrements it, so balls are handled from the highest index down.
        /// </summary>
        private int _currentBall = 0;

        /// <summary>
        /// Current cursor position of a drag: it starts as the point returned by ClickOnSprite and
        /// WalkToPoint advances it by reference toward _endPoint, the centre of the target hoop.
        /// </summary>
        private Point _beginPoint;
        private Point _endPoint;
        /// <summary>
        /// Starts true and is cleared by any mismatch between the expected and the reached answer
        /// state; End_State passes it to VerifyFlowAtEnd.
        /// </summary>
        private bool _passed = true;

        public Test_AClasificarPractica(ActivityDependencies dependencies, IAutomation auto, IDateTime datetime, IAutomationDetector automationDetector)
                : base(dependencies)
        {
            _automation = auto;
            _automationDetector = automationDetector;
            _logger = dependencies.Logger;

            // The automation state counter is reset to 0 after setup and appears in every
            // script-error log line.
            _automation.SetupAutomation(this, true);
            _automation.State = 0;

            // Registers the expected order of states, each keyed as "state.0" to match the
            // VerifyFlow call that every handler makes at interaction 0.
            _automation.Flow.Add(string.Format("{0}.0", SplashScreen), false);
            _automation.Flow.Add(string.Format("{0}.0", Introduction), false);
            _automation.Flow.Add(string.Format("{0}.0", Play), false);

            // Incorrect is expected only in Back and Forward modes. In those modes SelectBalls
            // aims the first drop of each ball at the wrong hoop, while in Automation mode it
            // always aims at the right one.
            if (_automation.TestMode == TestModes.Back || _automation.TestMode == TestModes.Forward)
                _automation.Flow.Add(string.Format("{0}.0", Incorrect), false);

            _automation.Flow.Add(string.Format("{0}.0", Correct), false);
            _automation.Flow.Add(string.Format("{0}.0", EndOfActivity), false);

        }


        [State(SplashScreen)]
        public  void SplashScreen_State()
        {
            // Every handler checks this first; when it is true, LetsGo runs and nothing else in
            // the handler does.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                _currentInteraction = StateManager.Interaction;

                // Exceptions from the product's own handler are logged as a product failure and
                // post a false result, but execution continues into the switch below.
                try
                {
                    base.SplashScreen_State();
                }
                catch (Exception ex)
                {
                    // Placeholder 0 is the message, so the state and interaction come first in the
                    // text and the message comes last.
                    _logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}",
                           ex.Message, StateManager.State, StateManager.Interaction));
                    _logger.Error(ex.StackTrace);
                    _automation.PostFinalResult(false);
                }

                switch (_currentInteraction)
                {
                    case 0:

                        _automation.VerifyFlow(StateManager.State, _currentInteraction);

                        break;


                }
            }
            catch (Exception ex)
            {
                // The outer catch covers errors in the test's own steps, such as indexing or
                // controller calls, and logs them as script errors rather than product failures.
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                    StateManager.State, StateManager.Interaction, ex.Message, _automation.State));
                _logger.Error(ex.StackTrace);
                _automation.PostFinalResult(false);
            }



        }

        [State(Introduction)]
        public  void Intro_State()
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

                    base.Intro_State();
                }
                catch (Exception ex)
                {
                    _logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}",
                           ex.Message, StateManager.State, StateManager.Interaction));
                    _logger.Error(ex.StackTrace);
                    _automation.PostFinalResult(false);
                }


                switch (_currentInteraction)
                {
                    case 0:

                        _automation.VerifyFlow(StateManager.State, _currentInteraction);

                        break;


                    case 8:
                        // Intro interaction 8 picks the starting ball: with five balls this is
                        // index 4.
                        _currentBall = test_allBalls.Count - 1;

                        break;


                }
            }
            catch (Exception ex)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                    StateManager.State, StateManager.Interaction, ex.Message, _automation.State));
                _logger.Error(ex.StackTrace);
                _automation.PostFinalResult(false);
            }
        }

        [State(Play)]
        public  void Play_State()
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
                    base.Play_State();
                }
                catch (Exception ex)
                {

                    _logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}",
                            ex.Message, StateManager.State, StateManager.Interaction));
                    _logger.Error(ex.StackTrace);
                    _automation.PostFinalResult(false);
                }


                switch (_currentInteraction)
                {
                    case 0:

                        _automation.VerifyFlow(StateManager.State, _currentInteraction);


                        // Play stays at interaction 0 across many ticks: the first ticks only poll
                        // ball positions, and once all balls are inside the area, each tick calls
                        // SelectBalls, which either starts a drag or advances one.
                        if (!_ballsAreAllOnScreen)
                        {
                            if (AllBallsOnScreen())
                                _ballsAreAllOnScreen = true;
                        }
                        else
                        {
                            SelectBalls();
                        }
                        break;


                }
            }
            catch (Exception ex)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                    StateManager.State, StateManager.Interaction, ex.Message, _automation.State));
                _logger.Error(ex.StackTrace);
                _automation.PostFinalResult(false);
            }

        }

        [State(Incorrect)]
        public  void Incorrect_State()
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
                    base.Incorrect_State();
                }
                catch (Exception ex)
                {
                    _logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}",
                           ex.Message, StateManager.State, StateManager.Interaction));
                    _logger.Error(ex.StackTrace);
                    _automation.PostFinalResult(false);
                }


                switch (_currentInteraction)
                {
                    case 0:

                        _automation.VerifyFlow(StateManager.State, _currentInteraction);

                        // Reaching Incorrect while a correct drop was expected marks the run
                        // failed, naming the ball index and its text.
                        if (_correctAnswerExpected)
                        {
                            _logger.Error(string.Format("**AUTOMATION TEST FAILED** - In Wrong Answer State when Correct answer was expected for Ball #({0}), ({1})",
                                _currentBall, test_allBalls[_currentBall].Text.GetText()));
                            _passed = false;
                        }

                        break;


                    case 8:
                        // Retries the same ball. Because the state is now Incorrect, SelectBalls
                        // aims at the matching hoop and expects a correct answer.
                        SelectBalls();

                        break;


                }
            }
            catch (Exception ex)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                    StateManager.State, StateManager.Interaction, ex.Message, _automation.State));
                _logger.Error(ex.StackTrace);
                _automation.PostFinalResult(false);
            }
        }

        [State(Correct)]
        public  void Correct_State()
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
                catch (Exception ex)
                {
                    _logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}",
                           ex.Message, StateManager.State, StateManager.Interaction));
                    _logger.Error(ex.StackTrace);
                    _automation.PostFinalResult(false);
                }


                switch (_currentInteraction)
                {
                    case 0:
                        // Runs once per Correct visit. After the check, _currentBall is
                        // decremented so the next Play drop targets the previous index.
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);

                        if (!_correctAnswerExpected)
                        {
                            _logger.Error(string.Format("**AUTOMATION TEST FAILED** - In Correct Answer State when Incorrect answer was expected for Ball #({0}), ({1})",
                                _currentBall, test_allBalls[_currentBall].Text.GetText()));
                            _passed = false;
                        }

                        //move to next ball
                        _currentBall--;

                        break;


                }
            }
            catch (Exception ex)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                    StateManager.State, StateManager.Interaction, ex.Message, _automation.State));
                _logger.Error(ex.StackTrace);
                _automation.PostFinalResult(false);
            }
        }

        [State(EndOfActivity)]
        public  void End_State()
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
                    base.End_State();
                }
                catch (Exception ex)
                {
                    _logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}",
                           ex.Message, StateManager.State, StateManager.Interaction));
                    _logger.Error(ex.StackTrace);
                    _automation.PostFinalResult(false);
                }


                switch (_currentInteraction)
                {
                    case 0:

                        _automation.VerifyFlow(StateManager.State, _currentInteraction);

                        break;

                    case 14:
                        // On the first tick at interaction 14 the result is posted; any later tick
                        // at that interaction lets the automation continue instead.
                        if (!posted)
                        {
                            // The return value of VerifyFlowAtEnd replaces _passed, so the posted
                            // result is what that call gives back for the accumulated ball checks.
                            _passed = _automation.VerifyFlowAtEnd(_passed);
                            _logger.Info("* * * * * Pass/Fail state = " + _passed + " * * * * *", false);
                            _automation.PostFinalResult(_passed);
                            posted = true;
                        }
                        else
                        {
                            _automation.AutomationLetsGo(this);
                        }

                        break;
                }

            }
            catch (Exception ex)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                    StateManager.State, StateManager.Interaction, ex.Message, _automation.State));
                _logger.Error(ex.StackTrace);
                _automation.PostFinalResult(false);
            }

        }

        /// <summary>
        /// Returns false as soon as any ball's location lies outside 0..800 by 0..600, bounds
        /// included. For example, a ball at X = -40 makes it false, and an empty list yields true.
        /// </summary>
        public bool AllBallsOnScreen()
        {
            Point p;

            for (int i = 0; i < test_allBalls.Count; ++i)
            {
                p = test_allBalls[i].GetLocation();
                if (p.X < 0 || p.X > 800 || p.Y < 0 || p.Y > 600)
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Works in two phases chosen by whether the controller is mid-click: with no click in
        /// progress it picks a target hoop and presses on the ball; otherwise it steps the drag and
        /// drops on arrival.
        /// </summary>
        public void SelectBalls()
        {
            if (!_automation.Controller.IsProcessingClick)
            {
                // The left hoop is chosen only when the ball's category equals the left hoop's
                // text; any other category is treated as belonging to the right hoop.
                if (test_allBalls[_currentBall].Category == test_leftHoopText.GetText())
                {
                    // Automation mode, or a retry from the Incorrect state, aims at the matching
                    // hoop. Otherwise (a first try in Back or Forward mode) it aims at the other
                    // hoop and expects Incorrect.
                    if (_automation.TestMode == TestModes.Automation || StateManager.State == Incorrect)
                    {
                        _endPoint = test_leftHoop.Location;
                        _correctAnswerExpected = true;
                    }
                    else
                    {
                        _endPoint = test_rightHoop.Location;
                        _correctAnswerExpected = false;
                    }
                }
                else
                {
                    if (_automation.TestMode == TestModes.Automation || StateManager.State == Incorrect)
                    {
                        _endPoint = test_rightHoop.Location;
                        _correctAnswerExpected = true;
                    }
                    else
                    {
                        _endPoint = test_leftHoop.Location;
                        _correctAnswerExpected = false;
                    }
                }

                // Offsets to the hoop's centre using the left hoop's size for either hoop. For
                // example, a hoop at (500,300) that is 120 by 80 gives a target of (560,340).
                _endPoint.Y += test_leftHoop.Height * 0.5;
                _endPoint.X += test_leftHoop.Width * 0.5;

                // Presses on the ball's colliding rectangle; the point returned becomes the drag's
                // starting position.
                _beginPoint = _automation.Controller.ClickOnSprite(test_allBalls[_currentBall].CollidingRect, true, 0, 0, 0, 10);
            }
            else
            {
                // Each call advances _beginPoint toward _endPoint with a step argument of 12. When
                // WalkToPoint returns true, the button is released, dropping the ball on the hoop.
                if (_automation.Controller.WalkToPoint(ref _beginPoint, _endPoint, 12, true))
                {
                    _automation.Controller.ReleaseMouseButton();
                }
            }
        }
    }
}
