/*
 * Runs the base activity under automation by wrapping each of its state handlers. Each handler
 * first checks whether the automation wants the activity ended; otherwise it records the current
 * interaction, calls the base handler and then acts on chosen interactions. The constructor
 * registers the expected state.interaction checkpoints in the automation flow, and the handlers
 * report reaching them through VerifyFlow. During PullBack play, ClickOnAllBoxes clicks every icon
 * in turn, then PullBackAndReleaseSlingShot drags from the slingshot to a fixed point for the
 * chosen box, and the test mode decides which shots aim at the correct icon. The Correct and
 * Incorrect handlers compare each outcome with _correctAnswerExpected, and the LetsGo end
 * interaction posts the combined result once.
 */
using System;
using System.Collections.Generic;
using SelvoVel.SilabasRepaso;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using QuaviTix;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.Static;
using UnityEngine;

namespace SelvoVel.Test_SilabasRepaso
{
    /// <summary>
    /// DataCollection shoots only the correct box, while the other modes listed here mix in shots
    /// at incorrect boxes, as PullBackAndReleaseSlingShot shows.
    /// </summary>
    [AutomationActivityTest]
    [AutomationMode(TestModes.GUIScoring, Language.SPA)]
    [AutomationMode(TestModes.Soundtrack, 1, Language.EN)]
    [AutomationMode(TestModes.DataCollection, Language.SPA)]
    [AutomationMode(TestModes.GUI, Language.SPA)]
    [AutomationMode(TestModes.ScoringUser, Language.SPA)]
    public class 
    
    Test_SilabasRepaso
        :
        SilabasRepaso.SilabasRepaso
    {
        /// <summary>
        /// The _automation
        /// </summary>
        private readonly IAutomation _automation;
        private readonly IAutomationDetector _automationDetector;
        private readonly ValneRex.Framework.ILogger _logger;
        private DateTime _startTime;
        private readonly IDateTime _dateTime;
        /// <summary>
        /// Set after the final result is posted, so the End interaction posts only once; later
        /// calls hand control to AutomationLetsGo instead.
        /// </summary>
        private bool posted = false;
        /// <summary>
        /// Holds what the current shot should produce. It is set when a box is chosen in
        /// PullBackAndReleaseSlingShot or when the correct icon is clicked in Incorrect.Playing,
        /// and it is checked in the Correct and Incorrect firework interactions.
        /// </summary>
        private bool _correctAnswerExpected = true;
        /// <summary>
        /// Starts at the point ClickOnSprite returns for the slingshot, and WalkToPoint moves it
        /// through its ref parameter until it reaches _endPoint.
        /// </summary>
        private Point _beginPoint;
        private Point _endPoint;
        private int _currentInteraction = -1;
        /// <summary>
        /// Counts the shots finished in the current round. It picks which incorrect box to aim at
        /// next and, in GUIScoring and ScoringUser, when to switch to the correct one;
        /// Correct.Firework resets it to zero.
        /// </summary>
        private int _boxHitCount = 0;
        /// <summary>
        /// Counts the icons clicked so far in the round; ClickOnAllBoxes is done once this equals
        /// test_iconRecs.Count.
        /// </summary>
        private int _boxClickCount = 0;
        /// <summary>
        /// The y coordinate shared by every drag end point in _listBoxPoint.
        /// </summary>
        private int yPullBackValue = 580;
        /// <summary>
        /// Drag end points indexed by box number, so boxToShoot must stay below the four entries
        /// added in the constructor.
        /// </summary>
        private List<Point> _listBoxPoint = new List<Point>();
        /// <summary>
        /// A scratch list of every icon index except test_correctIndex; it is rebuilt for each shot
        /// and cleared once the target is picked.
        /// </summary>
        private List<int> _listIncorrectBoxes = new List<int>();
        private int boxToShoot = 0;
        /// <summary>
        /// Cleared when a firework contradicts _correctAnswerExpected, and handed to
        /// VerifyFlowAtEnd at the end.
        /// </summary>
        private bool _passed = true;

        // The interactions of each state that the checks below act on: the step where each state
        // is entered, the slingshot round's start and play, the re-instruction after misses, and
        // the end state's wait for Let's Go.
        private enum IntroState
        {
            Wait = 0
        }

        private enum PullBackState
        {
            Wait = 0,
            All_Incorrect = 4,
            Start = 5,
            Playing = 6
        }

        private enum FiredState
        {
            SlingShotDisabled = 0
        }

        private enum CorrectState
        {
            Firework = 0
        }

        private enum IncorrectState
        {
            Firework = 0,
            Playing = 2
        }

        private enum LetsGoState
        {
            AutomationStop = 0,
            End = 2
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Test_SilabasRepaso" /> class.
        /// </summary>
        public Test_SilabasRepaso(ActivityDependencies dependencies, ICameras cameras, IAutomation auto, IDateTime datetime, IAutomationDetector automationDetector, IDateTime dateTime)
            : base(dependencies, cameras)
        {
            _automation = auto;
            _automationDetector = automationDetector;
            _logger = dependencies.Logger;
            _dateTime = dateTime;
            _startTime = _dateTime.Now;

            // Box 0 maps to x 520, box 1 to 420, box 2 to 380 and box 3 to 340, all at y 580.
            _listBoxPoint.Add(new Point(520, yPullBackValue));
            _listBoxPoint.Add(new Point(420, yPullBackValue));
            _listBoxPoint.Add(new Point(380, yPullBackValue));
            _listBoxPoint.Add(new Point(340, yPullBackValue));

            _automation.SetupAutomation(this, true);
            _automation.State = 0;

            // Each key joins the state number and the interaction number with a dot, in the same
            // form as the State and Interaction pairs that the handlers pass to VerifyFlow; every
            // key is added with the value false.
            _automation.Flow.Add(string.Format("{0}.{1}", (int)States.Intro, (int)IntroState.Wait), false);
            _automation.Flow.Add(string.Format("{0}.{1}", (int)States.PullBack, (int)PullBackState.Wait), false);
            _automation.Flow.Add(string.Format("{0}.{1}", (int)States.Fired, (int)FiredState.SlingShotDisabled), false);
            _automation.Flow.Add(string.Format("{0}.{1}", (int)States.Correct, (int)CorrectState.Firework), false);

            // Incorrect.Firework is registered only for modes that aim at an incorrect box at some
            // point; DataCollection shoots the correct box on every shot, so it never reaches that
            // checkpoint.
            if (_automation.TestMode == TestModes.GUI || _automation.TestMode == TestModes.GUIScoring ||
                _automation.TestMode == TestModes.ScoringUser || _automation.TestMode == TestModes.Soundtrack)
                _automation.Flow.Add(string.Format("{0}.{1}", (int)States.Incorrect, (int)IncorrectState.Firework), false);

            _automation.Flow.Add(string.Format("{0}.{1}", (int)States.LetsGo, (int)LetsGoState.AutomationStop), false);
        }

        #region States

        /// <summary>
        /// Intros ready state.
        /// </summary>
        [State((int)States.Intro)]
        public void Intro_State1()
        {
            // When the automation asks to end the activity, LetsGo replaces all normal handling,
            // including the call to the base handler; every state handler here follows this
            // pattern.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    // Captured before the base handler runs, so the switch below acts on the
                    // interaction the handler was entered with, even if the base handler changes
                    // StateManager.Interaction.
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        // A product exception posts a failing result but does not skip the switch
                        // below, which still runs for the captured interaction.
                        base.Intro_State1();
                    }
                    catch (Exception oE)
                    {
                        _logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", oE.Message, StateManager.State, StateManager.Interaction));
                        _logger.Error(oE.StackTrace);
                        _automation.PostFinalResult(false);
                    }

                    switch (_currentInteraction)
                    {
                        case (int)IntroState.Wait:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                    }
                }
                catch (Exception oE)
                {
                    // Errors from the test's own steps land here and also post a failing result,
                    // with the automation state added to the log.
                    _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                                                StateManager.State, StateManager.Interaction, oE.Message, _automation.State));
                    _logger.Error(oE.StackTrace);
                    _automation.PostFinalResult(false);
                }
            }
        }

        /// <summary>
        /// Pull Back
        /// </summary>
        [State((int)States.PullBack)]
        public void PullBack_State()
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
                        base.PullBack_State();
                    }
                    catch (Exception oE)
                    {
                        _logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", oE.Message, StateManager.State, StateManager.Interaction));
                        _logger.Error(oE.StackTrace);
                        _automation.PostFinalResult(false);
                    }

                    switch (_currentInteraction)
                    {
                        case (int)PullBackState.Wait:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;

                        case (int)PullBackState.Start:
                            // Restarts the timer that ClickOnAllBoxes uses to space its clicks, so
                            // the first click waits more than 250 ms after the round starts.
                            _startTime = _dateTime.Now;
                            break;

                        case (int)PullBackState.Playing:
                            // Both helpers advance one step per call of this handler; the drag
                            // starts only after ClickOnAllBoxes reports that every icon has been
                            // clicked.
                            if (ClickOnAllBoxes())
                                PullBackAndReleaseSlingShot();
                            break;

                        case (int)PullBackState.All_Incorrect:
                            break;
                    }
                }
                catch (Exception oE)
                {
                    _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                                                StateManager.State, StateManager.Interaction, oE.Message, _automation.State));
                    _logger.Error(oE.StackTrace);
                    _automation.PostFinalResult(false);
                }
            }
        }

        /// <summary>
        /// Fired state.
        /// </summary>
        [State((int)States.Fired)]
        public void Fired_State()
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
                        base.Fired_State();
                    }
                    catch (Exception oE)
                    {
                        _logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", oE.Message, StateManager.State, StateManager.Interaction));
                        _logger.Error(oE.StackTrace);
                        _automation.PostFinalResult(false);
                    }

                    switch (_currentInteraction)
                    {
                        case (int)FiredState.SlingShotDisabled:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                    }
                }
                catch (Exception oE)
                {
                    _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                                                StateManager.State, StateManager.Interaction, oE.Message, _automation.State));
                    _logger.Error(oE.StackTrace);
                    _automation.PostFinalResult(false);
                }
            }
        }

        /// <summary>
        /// Correct Ready state
        /// </summary>
        [State((int)States.Correct)]
        public void Correct_State()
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
                    catch (Exception oE)
                    {
                        _logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", oE.Message, StateManager.State, StateManager.Interaction));
                        _logger.Error(oE.StackTrace);
                        _automation.PostFinalResult(false);
                    }

                    switch (_currentInteraction)
                    {
                        case (int)CorrectState.Firework:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            
                            // Reaching Correct while an incorrect shot was aimed fails the test;
                            // the log names the aimed box and the correct index.
                            if (!_correctAnswerExpected)
                            {
                                _logger.Error(string.Format("**AUTOMATION TEST FAILED** - InCorrect answser ({0}) was expected, but answer ({1}) was given!",
                                            boxToShoot, test_correctIndex));
                                _passed = false;
                            }
                            // Zeroing both counters makes the next round start with a fresh
                            // ClickOnAllBoxes pass and with the first box choice in
                            // PullBackAndReleaseSlingShot.
                            _boxClickCount = 0;
                            _boxHitCount = 0;
                            break;
                    }
                }
                catch (Exception oE)
                {
                    _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                                                StateManager.State, StateManager.Interaction, oE.Message, _automation.State));
                    _logger.Error(oE.StackTrace);
                    _automation.PostFinalResult(false);
                }
            }
        }

        /// <summary>
        /// Incorrect state.
        /// </summary>
        [State((int)States.Incorrect)]
        public void Incorrect_State()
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
                    catch (Exception oE)
                    {
                        _logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", oE.Message, StateManager.State, StateManager.Interaction));
                        _logger.Error(oE.StackTrace);
                        _automation.PostFinalResult(false);
                    }

                    switch (_currentInteraction)
                    {
                        case (int)IncorrectState.Firework:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);

                            // Reaching Incorrect while the correct box was aimed fails the test.
                            if (_correctAnswerExpected)
                            {
                                _logger.Error(string.Format("**AUTOMATION TEST FAILED** - Correct answser ({0}) was expected, but answer ({1}) was given!",
                                            test_correctIndex, boxToShoot));
                                _passed = false;
                            }
                            break;

                        case (int)IncorrectState.Playing:
                            // This is a two-call click: the first call presses on the correct icon
                            // and marks a correct answer as expected, so the following Correct
                            // firework passes; a later call, while the press is still being
                            // processed, releases button 0.
                            if (!_automation.Controller.IsProcessingClick)
                            {
                                _logger.Info(string.Format("     @@@@@@@@@@  _Clicking on Correct Box ({0}), after all Incorrect answers.  @@@@@@@@@", test_correctIndex), false);
                                _correctAnswerExpected = true;
                                _automation.Controller.ClickOnSprite(test_iconRecs[test_correctIndex], true);
                            }
                            else
                            {
                                _automation.Controller.ReleaseMouseButton(0);
                            }
                            break;
                    }
                }
                catch (Exception oE)
                {
                    _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                                                StateManager.State, StateManager.Interaction, oE.Message, _automation.State));
                    _logger.Error(oE.StackTrace);
                    _automation.PostFinalResult(false);
                }
            }
        }

        /// <summary>
        /// End State
        /// </summary>
        [State((int)States.LetsGo)]
        public void LetsGo_State()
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
                        base.LetsGo_State();
                    }
                    catch (Exception oE)
                    {
                        _logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", oE.Message, StateManager.State, StateManager.Interaction));
                        _logger.Error(oE.StackTrace);
                        _automation.PostFinalResult(false);
                    }

                    switch (_currentInteraction)
                    {
                        case (int)LetsGoState.AutomationStop:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;

                        case (int)LetsGoState.End:
                            // On the first pass through End, VerifyFlowAtEnd combines _passed with
                            // the flow checks and the result is posted; every later call only
                            // hands control to AutomationLetsGo.
                            if (!posted)
                            {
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
                catch (Exception oE)
                {
                    _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                                                StateManager.State, StateManager.Interaction, oE.Message, _automation.State));
                    _logger.Error(oE.StackTrace);
                    _automation.PostFinalResult(false);
                }
            }

        }

        #endregion

        /// <summary>
        /// Returns true once every icon has been clicked; otherwise it advances the click sequence
        /// by one step per call. With no click in progress, it presses on icon _boxClickCount, but
        /// only after more than 250 ms since _startTime. On the next call the press is in progress,
        /// so it counts the icon, restarts the timer and releases button 0. With three icons the
        /// calls go: press 0, release (count 1), press 1, release (count 2), press 2, release
        /// (count 3), then true.
        /// </summary>
        public bool ClickOnAllBoxes()
        {

            // An empty test_iconRecs gives true straight away.
            if (_boxClickCount == test_iconRecs.Count)
            {
                return true; 
            }
            else
            {
                if (!_automation.Controller.IsProcessingClick)
                {
                    if ((_dateTime.Now - _startTime).TotalMilliseconds > 250)
                    {
                        _logger.Info(string.Format("     @@@@@@@@@@  _Clicking Box = ({0})  @@@@@@@@@", _boxClickCount), false);
                        _automation.Controller.ClickOnSprite(test_iconRecs[_boxClickCount], true);
                    }
                    
                }
                else
                {
                    _startTime = _dateTime.Now;
                    _boxClickCount++;
                    _automation.Controller.ReleaseMouseButton(0);
                }
                return false;
            }
        }

        /// <summary>
        /// Runs one shot over several calls. With no click in progress and input enabled, it picks
        /// the target box and presses on the slingshot sprite, keeping the press point as
        /// _beginPoint. While the press is in progress, it walks the pointer toward _endPoint with
        /// WalkToPoint's step argument of 2. When WalkToPoint reports arrival, it counts the shot
        /// and releases button 0. With input disabled and no click in progress, a call does
        /// nothing.
        /// </summary>
        public void PullBackAndReleaseSlingShot()
        {
            if (!_automation.Controller.IsProcessingClick)
            {
                if (UserInput.IsEnabled)
                {
                    // Collects the indices other than test_correctIndex in ascending order; for
                    // example, four icons with correct index 2 give [0, 1, 3].
                    for (int i = 0; i < test_iconRecs.Count; i++)
                    {
                        if (i != test_correctIndex)
                        {
                            _listIncorrectBoxes.Add(i);
                        }
                    }

                    // DataCollection aims at the correct box on every shot, GUIScoring on its
                    // second shot (_boxHitCount 1) and ScoringUser on its third (_boxHitCount 2).
                    // All other shots, and every shot in GUI and Soundtrack, take the incorrect
                    // box at position _boxHitCount. In GUIScoring with correct index 2, shot 0
                    // aims at box 0 and expects a miss, and shot 1 aims at box 2 and expects a
                    // hit.
                    if (_automation.TestMode == TestModes.DataCollection ||
                         (_automation.TestMode == TestModes.GUIScoring && _boxHitCount == 1) ||
                         ((_automation.TestMode == TestModes.ScoringUser) && _boxHitCount == 2))
                    {
                        boxToShoot = test_correctIndex;
                        _correctAnswerExpected = true;
                    }
                    else
                    {
                        boxToShoot = _listIncorrectBoxes[_boxHitCount];
                        _correctAnswerExpected = false;
                    }

                    // Maps the chosen box to its fixed drag target; for example, box 2 gives (380,
                    // 580).
                    _endPoint = _listBoxPoint[boxToShoot];
                    _listIncorrectBoxes.Clear();
                    _logger.Info(string.Format("     @@@@@@@@@@  Shooting box = ({0})  @@@@@@@@@", boxToShoot), false);
                    _beginPoint = _automation.Controller.ClickOnSprite(test_rect, true);
                }
            }
            else
            {
                //  When begin and end points are set, proceed.
                if (_automation.Controller.WalkToPoint(ref _beginPoint, _endPoint, 2))
                {
                    // The count rises only after the walk ends, so the next shot's choice treats
                    // this one as done.
                    _boxHitCount++;
                    _automation.Controller.ReleaseMouseButton(0);
                }
            }
        }
    }
}
