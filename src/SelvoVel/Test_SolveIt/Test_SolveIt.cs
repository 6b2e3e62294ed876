/*
 * Drives the SolveIt activity automatically through simulated mouse input so that a run can be
 * checked and its result posted. Each public state method first runs the base state of the same
 * name. It then branches on the interaction number captured just before that call, and issues
 * clicks, releases or drags through the automation controller. The field _problemSolution carries
 * the current target from state to state ("Problem", "Solution", "Distractor", "Solution1" or
 * "DistractorAfterCorrectSolution"). _listenButtonCount, _startTime and the pixel offsets pace and
 * adjust the clicks. SetFlow registers the expected states, and Finish and RewardScreenState step
 * _automation.State through verify, log and post before handing control back.
 */
using System;
using Automation = Lanvania.Automation;
using SelvoVel.SolveIt;
using SelvoVel.SolveIt.Utilities;
using Lanvania.Automation.Interface;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.Sprites;

namespace SelvoVel.Test_SolveIt
{
    /// <summary>
    /// The class is marked as an automation activity test, with Practice and Test both named as
    /// automation modes.
    /// </summary>
    [AutomationActivityTest]
    [AutomationMode(TestModes.Practice, true)]
    [AutomationMode(TestModes.Test, true)]
    public class Test_SolveIt : SolveIt.SolveIt
    {
        /// <summary>
        /// Time in milliseconds that a click may stay held, measured from _startTime. After that,
        /// the Setup*Click methods release it and shift the offsets by one pixel before trying
        /// again.
        /// </summary>
        private const int WaitTimeBeforeAction = 2000;

        /// <summary>
        /// The automation object is used for every click, release, flow check, log entry and result
        /// post, and for the test mode.
        /// </summary>
        private readonly Automation.IAutomation _automation;
        private readonly ILogger _logger;
        /// <summary>
        /// Its IsGUIMode flag decides whether sprite sizes are forced to fixed values, which
        /// animations get preloaded and which divisor is used for the sentence click point.
        /// </summary>
        private readonly IAutomationDetector _automationDetector;

        /// <summary>
        /// _boxLocation starts at the centre of the dragged popup and is then moved by WalkToPoint,
        /// which takes it by ref, so the drag keeps its progress across ticks. The other two points
        /// are the centres of the drop areas.
        /// </summary>
        private Point _boxLocation;
        private Point _problemBoxLocation;
        private Point _solutionBoxLocation;
        /// <summary>
        /// Chooses the branch in DownloadAfterClick. The click and walk helpers and the animation
        /// handler set it, and so do the Problem and Solution states.
        /// </summary>
        private string _problemSolution;

        /// <summary>
        /// _clickPoint is the raw screen point inside a sentence, and _pointToClick is that point
        /// plus _xOffset and _yOffset.
        /// </summary>
        private Point _clickPoint;
        private Point _pointToClick;

        /// <summary>
        /// Reset when DownloadAfterClick starts and after every sentence click. It is the reference
        /// point for the WaitTimeBeforeAction timeout.
        /// </summary>
        private DateTime _startTime;
        private readonly IDateTime _dateTime;

        
        /// <summary>
        /// Starts at -1 so that no switch case matches until a state has captured a real
        /// interaction.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// Index into the passage's Solutions list. It is incremented once per finished drop
        /// animation, so each correct solution that is dropped moves the next click to the next
        /// solution.
        /// </summary>
        private int _solutionIndex;
        /// <summary>
        /// A two-phase counter for the listen step. At 0 a state clicks the hint button (Practice)
        /// and sets it to 1. At 1 every later tick performs the sentence click. Solution resets it
        /// to 0 at its start.
        /// </summary>
        private int _listenButtonCount;

        /// <summary>
        /// _posted turns true only after the post stage has run; after that, the next tick hands
        /// control back with AutomationLetsGo. _passed starts true and is replaced by the result of
        /// VerifyFlowAtEnd.
        /// </summary>
        private bool _posted = false;
        private bool _passed = true;

        /// <summary>
        /// When true, the constructor adds a grid and a mouse indicator, and the helpers write
        /// "@@@@ DEBUG @@@@" info lines.
        /// </summary>
        private bool _debug = false;
        /// <summary>
        /// Each timed-out click adds 1 to both offsets, so 7,10 becomes 8,11 and the retry lands
        /// one pixel further right and down. The "DistractorAfterCorrectSolution" branch sets them
        /// back to 5,8.
        /// </summary>
        private int _xOffset = 7; //There are sometimes pixel differences, so this is
        private int _yOffset = 10; //used to account for these differences

        /// <summary>
        /// SetupAutomation is called with this instance before any automation feature is used.
        /// SetFlow runs last, and it reads TestMode to decide whether state 201 is expected.
        /// </summary>
        public Test_SolveIt(ActivityDependencies dependencies, Automation.IAutomation auto, IDateTime datetime, ISelectableTextFactory selectableTextFactory, IAudioSyncHighlighterFactory audioSyncHighlighterFactory, IProgressDotsFactory progressDotsFactory, IAutomationDetector automationDetector)
            : base(dependencies, selectableTextFactory, audioSyncHighlighterFactory, progressDotsFactory)
        {
            _automation = auto;
            _logger = dependencies.Logger;
            _automation.SetupAutomation(this, true);
            _automationDetector = automationDetector;

            if (_debug)
            {
                _automation.Controller.CreateGrid(this);
                _automation.Controller.CreateMouseIndicator(this);
            }
                
            _dateTime = datetime;
            SetFlow();
        }

        /// <summary>
        /// Passes the base Intro as a delegate to EmptyAutomationState, together with the current
        /// state and interaction, instead of calling it directly.
        /// </summary>
        [State(100)]
        public void Intro()
        {
            _automation.EmptyAutomationState(base.Intro, StateManager.State, StateManager.Interaction);
        }

        /// <summary>
        /// Shows the pattern every later state follows. If the automation asks to end, it calls
        /// LetsGo. Otherwise the base step runs in an inner try, so its errors are logged as
        /// activity errors and the automation switch still runs. The outer catch logs errors from
        /// the automation actions.
        /// </summary>
        [State(200)]
        public void SetupPassage()
        {
            if (_automation.CheckToEndActivity()) LetsGo();
            else
            {
                Exception exception;
                try
                {
                    // Captured before the base call because the base step may move
                    // StateManager.Interaction on. The switch has to act on the interaction that
                    // was just processed.
                    _currentInteraction = StateManager.Interaction; //set current interaction to interaction before StateSignal
                    try
                    {
                        base.SetupPassage();
                    }
                    catch (Exception e)
                    {
                        exception = e;
                        _automation.LogActivityError(exception, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        // Marks this state's flow entry "200.0" (state number plus interaction 0),
                        // which SetFlow registered as false.
                        case 0: // StateStart
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        // Practice presses the nav bar Hint button and Test presses the activity's
                        // listen button. Both use ClickOnSprite with the flag true.
                        case 4: // ListenToSentencesFromButton
                            if (_automation.TestMode == TestModes.Practice)
                                _automation.Controller.ClickOnSprite(NavBar.GetButtonSprite(NavBarButton.Hint), true);

                            if (_automation.TestMode == TestModes.Test)
                                _automation.Controller.ClickOnSprite(test_listenButton, true);

                            break;
                        // A click still held from the listen step is released on this tick. Only
                        // on a later tick, once nothing is held, is the move-on button pressed.
                        case 5: // AllowPlayerToProceedToTextScreen
                            if (_automation.Controller.IsProcessingClick)
                                _automation.Controller.ReleaseMouseButton();
                            else
                                OnMoveOnButton();
                            break;
                    }
                }
                catch (Exception exception1)
                {
                    exception = exception1;
                    _automation.LogAutomationError(exception, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// Its flow entry "201.0" is registered only in Test mode. Interaction 7 presses move-on,
        /// and interaction 8 releases any click that press left held.
        /// </summary>
        [State(201)]
        public void ReadPassage()
        {
            if (_automation.CheckToEndActivity()) LetsGo();
            else
            {
                Exception exception;
                try
                {
                    _currentInteraction = StateManager.Interaction; //set current interaction to interaction before StateSignal
                    try
                    {
                        base.ReadPassage();
                    }
                    catch (Exception e)
                    {
                        exception = e;
                        _automation.LogActivityError(exception, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case 0: // StateStart
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 7: //AllowPlayerToProceed
                            OnMoveOnButton();
                            break;
                        case 8: //LetsGo
                            if (_automation.Controller.IsProcessingClick) _automation.Controller.ReleaseMouseButton();
                            break;
                    }
                }
                catch (Exception exception1)
                {
                    exception = exception1;
                    _automation.LogAutomationError(exception, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// Sets up the first sentence click, the one on the problem sentence. The drag itself
        /// happens later in DownloadAfterClick, which reads the _problemSolution set here.
        /// </summary>
        [State(300)]
        public void Problem()
        {
            if (_automation.CheckToEndActivity()) LetsGo();
            else
            {
                Exception exception;
                try
                {
                    _currentInteraction = StateManager.Interaction; //set current interaction to interaction before StateSignal
                    try
                    {
                        base.Problem();
                    }
                    catch (Exception e)
                    {
                        exception = e;
                        _automation.LogActivityError(exception, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0: // StateStart
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);

                            // Outside GUI mode the background sprites get fixed widths and
                            // heights. The centre points in ProblemLocation and SolutionLocation,
                            // and the text offset in GetSentencePointToClick, are computed from
                            // these sprites.
                            if (!_automationDetector.IsGUIMode)
                            {
                                test_textBackground.Width = 715;
                                test_textBackground.Height = 315;
                                test_areaOneBackground.Width = 323;
                                test_areaOneBackground.Height = 206;
                                test_areaTwoBackground.Width = 323;
                                test_areaTwoBackground.Height = 206;
                            }
                            break;
                        // Phase 0 runs once: it presses Hint in Practice, releases anything held
                        // and moves to phase 1. Phase 1 repeats every tick. In Practice it clicks
                        // the problem sentence; in Test it clicks the first distractor and points
                        // the target at "Problem".
                        case 5: // ListenToSentencesFromButton
                            switch (_listenButtonCount)
                            {
                                case 0: //Click on the listen button
                                    if (_automation.TestMode == TestModes.Practice)
                                        _automation.Controller.ClickOnSprite(NavBar.GetButtonSprite(NavBarButton.Hint), true);
                                    if (_automation.Controller.IsProcessingClick) _automation.Controller.ReleaseMouseButton();

                                    _listenButtonCount = 1;
                                    break;
                                case 1: //Problem setup
                                    if (_automation.TestMode == TestModes.Practice)
                                        SetupProblemClick();

                                    if (_automation.TestMode == TestModes.Test)
                                    {
                                        SetupDistractorClick(0);
                                        // The target is set here in Test mode because
                                        // SetupDistractorClick leaves _problemSolution alone, and
                                        // DownloadAfterClick then needs to know which area to drag
                                        // to.
                                        _problemSolution = "Problem";
                                    }
                                    break;
                            }
                            break;
                    }
                }
                catch (Exception exception1)
                {
                    exception = exception1;
                    _automation.LogAutomationError(exception, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// Mirrors Problem for the solution sentence, using _solutionIndex to pick which solution
        /// to click.
        /// </summary>
        [State(301)]
        public void Solution()
        {
            if (_automation.CheckToEndActivity()) LetsGo();
            else
            {
                Exception exception;
                try
                {
                    _currentInteraction = StateManager.Interaction; //set current interaction to interaction before StateSignal
                    try
                    {
                        base.Solution();
                    }
                    catch (Exception e)
                    {
                        exception = e;
                        _automation.LogActivityError(exception, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        // The held click is released first. Resetting _listenButtonCount
                        // afterwards makes interaction 2 start again at the hint-button phase, not
                        // at the sentence click left over from Problem.
                        case 0: // StateStart
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);

                            //Ensure mouse is released, or else it will hang here
                            if (_automation.Controller.IsProcessingClick) _automation.Controller.ReleaseMouseButton();

                            _listenButtonCount = 0;
                            break;
                        case 2: // Listening
                            switch (_listenButtonCount)
                            {
                                case 0: //Click on the listen button
                                    if (_automation.TestMode == TestModes.Practice)
                                        _automation.Controller.ClickOnSprite(NavBar.GetButtonSprite(NavBarButton.Hint), true);
                                    if (_automation.Controller.IsProcessingClick) _automation.Controller.ReleaseMouseButton();

                                    _listenButtonCount = 1;
                                    break;
                                // Practice clicks Solutions[_solutionIndex]. That method also sets
                                // "Solution", so setting it again here changes nothing. Test
                                // clicks the first distractor, just as Problem does.
                                case 1: //Solution setup for test/test practice, and pupil view debugging
                                    if (_automation.TestMode == TestModes.Practice)
                                    {
                                        SetupSolutionClick(_solutionIndex);
                                        _problemSolution = "Solution";
                                    }

                                    if (_automation.TestMode == TestModes.Test)
                                    {
                                        SetupDistractorClick(0);
                                        _problemSolution = "Solution";
                                    }
                                    break;
                            }
                            break;
                    }
                }
                catch (Exception exception1)
                {
                    exception = exception1;
                    _automation.LogAutomationError(exception, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// Performs the drag in two interactions. Interaction 1 records the popup and target
        /// centres and presses on the popup. Interaction 2 walks the held press to the target and
        /// drops it, and after the drop it starts the next sentence click.
        /// </summary>
        [State(302)]
        public void DownloadAfterClick()
        {
            if (_automation.CheckToEndActivity()) LetsGo();
            else
            {
                Exception exception;
                try
                {
                    _currentInteraction = StateManager.Interaction; //set current interaction to interaction before StateSignal
                    try
                    {
                        base.DownloadAfterClick();
                    }
                    catch (Exception e)
                    {
                        exception = e;
                        _automation.LogActivityError(exception, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0: // StateStart
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // Restarts the timeout clock for the clicks made from interaction 2
                            // onward.
                            _startTime = _dateTime.Now;

                            if (_automation.Controller.IsProcessingClick) _automation.Controller.ReleaseMouseButton();

                            // Outside GUI mode the popup is given a fixed size, so that its
                            // centre, which ProblemLocation and SolutionLocation compute from X
                            // plus half the Width, is predictable.
                            if (!_automationDetector.IsGUIMode)
                            {
                                test_textDragAndDrop.CurrentPopup.Width = 300;
                                test_textDragAndDrop.CurrentPopup.Height = 153;
                            }
                            break;
                        case 1: //Setup click on current sentence
                            switch (_problemSolution)
                            {
                                case "Problem":
                                    if (_automation.TestMode == TestModes.Practice || _automation.TestMode == TestModes.Test)
                                    {
                                        if (_debug) _logger.Info(string.Format("@@@@ DEBUG @@@@ Entered Problem case"));
                                        ProblemLocation();
                                    }
                                    break;
                                case "Solution":
                                    if (_automation.TestMode == TestModes.Practice || _automation.TestMode == TestModes.Test)
                                    {
                                        if (_debug) _logger.Info(string.Format("@@@@ DEBUG @@@@ Entered solution case"));
                                        SolutionLocation();
                                    }
                                    break;
                                // Picks the area that the activity has enabled. "Distractor" is
                                // replaced by "Problem" when area one is enabled and by "Solution"
                                // otherwise, so interaction 2 walks to the matching box.
                                case "Distractor":
                                    if (_debug) _logger.Info(String.Format("@@@@ DEBUG @@@@ Entered Distractor case"));
                                    if (test_textDragAndDrop.AreaOneEnabled)
                                    {
                                        _problemSolution = "Problem";
                                        ProblemLocation();
                                    }
                                    else
                                    {
                                        _problemSolution = "Solution";
                                        SolutionLocation();
                                    }
                                    break;
                                // Always treated as a solution drag, and the offsets are reset to
                                // 5,8. This drops any increments that earlier timeouts added.
                                case "DistractorAfterCorrectSolution": //This is when the user goes on a cascades below
                                    _problemSolution = "Solution";
                                    SolutionLocation();
                                    _xOffset = 5;
                                    _yOffset = 8;
                                    break;
                            }
                            break;
                        case 2: //Move to problem or solution
                            switch (_problemSolution)
                            {
                                case "Problem":
                                    WalkToProblem();
                                    break;
                                case "Solution":
                                    WalkToSolution();
                                    break;
                                // Waits until the previous popup is disposed before clicking
                                // again. If the activity is giving the answer, the correct
                                // sentence for the enabled area is clicked; otherwise the first
                                // distractor is clicked again.
                                case "Distractor":
                                    if (test_textDragAndDrop.CurrentPopup.IsDisposed)
                                    {
                                        if (test_textDragAndDrop.AreaOneEnabled)
                                        {
                                            if (test_isBeingGivenAnswer) SetupProblemClick();
                                            else SetupDistractorClick(0);
                                        }
                                        else
                                        {
                                            if (test_isBeingGivenAnswer) SetupSolutionClick(_solutionIndex);
                                            else SetupDistractorClick(0);
                                        }
                                    }
                                    break;
                                // Set by the animation handler after a solution has been dropped.
                                // Clicking Solutions[_solutionIndex] here moves to the next
                                // solution, because the handler has already incremented the index.
                                case "Solution1":
                                    SetupSolutionClick(_solutionIndex);
                                    break;
                                case "DistractorAfterCorrectSolution":
                                    SetupDistractorClick(0);
                                    break;
                            }
                            break;
                    }
                }
                catch (Exception exception1)
                {
                    exception = exception1;
                    _automation.LogAutomationError(exception, StateManager.State, StateManager.Interaction);
                }
            }
        }
        /// <summary>
        /// At the reward interaction, each tick runs AccountForRandomAnimations and then takes one
        /// step of the result sequence. For example, State 0 verifies, 1 logs, 2 posts and 3 sets
        /// _posted. The tick after that calls AutomationLetsGo.
        /// </summary>
        [State(400)]
        public void Finish()
        {
            if (_automation.CheckToEndActivity()) LetsGo();
            else
            {
                Exception exception;
                try
                {
                    _currentInteraction = StateManager.Interaction; //set current interaction to interaction before StateSignal
                    try
                    {
                        base.Finish();
                    }
                    catch (Exception e)
                    {
                        exception = e;
                        _automation.LogActivityError(exception, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0: // StateStart
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 4: //RewardSpriteType.PressListenButton
                            AccountForRandomAnimations();
                            if (!_posted)
                            {
                                switch (_automation.State)
                                {
                                    case 0: // Verify all flow
                                        // _passed goes in and comes back from the flow check, so a
                                        // false result from earlier stays part of the outcome.
                                        _passed = _automation.VerifyFlowAtEnd(_passed);
                                        _automation.State++;
                                        break;
                                    case 1: // Log to file
                                        _automation.AutomationInfo("Final result: " + _passed + ", TestMode: " + _automation.TestMode + ", Dataset: " + DataSet);
                                        _automation.State++;
                                        break;
                                    case 2: // Post result to server
                                        _automation.PostFinalResult(_passed);
                                        _automation.State++;
                                        break;
                                    case 3: // Automation has been posted
                                        _posted = true;
                                        break;
                                }
                            }
                            else _automation.AutomationLetsGo(this);
                            break;
                    }

                }
                catch (Exception exception1)
                {
                    exception = exception1;
                    _automation.LogAutomationError(exception, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// Runs the same log, post and hand-back sequence at reward interaction 53. It has no
        /// verification stage, so it only advances once _automation.State is 1 or more.
        /// </summary>
        [State(-9999)]
        public void RewardScreenState()
        {
            if (_automation.CheckToEndActivity()) LetsGo();
            else
            {
                Exception exception;
                try
                {
                    _currentInteraction = StateManager.Interaction; //set current interaction to interaction before StateSignal
                    try
                    {
                        base.RewardScreenState();
                    }
                    catch (Exception e)
                    {
                        exception = e;
                        _automation.LogActivityError(exception, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 53: //Reward Screen
                            if (!_posted)
                            {
                                switch (_automation.State)
                                {
                                    case 1: // Log to file
                                        _automation.AutomationInfo("Final result: " + _passed + ", TestMode: " + _automation.TestMode + ", Dataset: " + DataSet);
                                        _automation.State++;
                                        break;
                                    case 2: // Post result to server
                                        _automation.PostFinalResult(_passed);
                                        _automation.State++;
                                        break;
                                    case 3: // Automation has been posted
                                        _posted = true;
                                        break;
                                }
                            }
                            else _automation.AutomationLetsGo(this);
                            break;
                    }

                }
                catch (Exception exception1)
                {
                    exception = exception1;
                    _automation.LogAutomationError(exception, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// Unsubscribes itself first, so each subscription made in WalkToSolution causes exactly
        /// one increment. After that it points the next drag at the next solution (Practice) or at
        /// a distractor (Test).
        /// </summary>
        private void TestTextDragAndDropOnOnAnimationFinished(object sender, AnimationFinishedArgs args)
        {
            test_textDragAndDrop.OnAnimationFinished -= TestTextDragAndDropOnOnAnimationFinished;
            _solutionIndex++;
            if (_automation.TestMode == TestModes.Practice)
                _problemSolution = "Solution1";
            else
                _problemSolution = "DistractorAfterCorrectSolution";
            
        }

        /// <summary>
        /// Uses the shared click pattern. If a click is still held, it waits until more than
        /// WaitTimeBeforeAction ms have passed since _startTime, then releases and bumps the
        /// offsets. Otherwise it clicks a new point and restarts the clock. For example, a sentence
        /// point of (200,150) with offsets 7,10 is clicked at (207,160). After one timeout the
        /// retry is clicked at (208,161).
        /// </summary>
        private void SetupSolutionClick(int index)
        {
            if (_automation.Controller.IsProcessingClick)
            {
                if ((_dateTime.Now - _startTime).TotalMilliseconds > WaitTimeBeforeAction)
                {
                    _automation.Controller.ReleaseMouseButton();
                    _xOffset++;
                    _yOffset++;
                }
            }
            else
            {
                // Only the first passage is used. An index past the end of Solutions throws, and
                // the state's outer catch logs that throw as an automation error.
                _clickPoint = GetSentencePointToClick(test_activityData.Passages[0].Solutions[index]);
                _pointToClick = new Point(_clickPoint.X + _xOffset, _clickPoint.Y + _yOffset);
                _automation.Controller.ClickOnPoint(_pointToClick);
                if (_debug) _logger.Info(string.Format("@@@@ DEBUG @@@@ Click Solution sentence"));
                _startTime = _dateTime.Now;
                _problemSolution = "Solution";
            }
        }

        /// <summary>
        /// Works like SetupSolutionClick but targets the passage's Problem text and sets the target
        /// to "Problem" after clicking.
        /// </summary>
        private void SetupProblemClick()
        {
            if (_automation.Controller.IsProcessingClick)
            {
                if ((_dateTime.Now - _startTime).TotalMilliseconds > WaitTimeBeforeAction)
                {
                    _automation.Controller.ReleaseMouseButton();
                    _xOffset++;
                    _yOffset++;
                }
            }
            else
            {
                _clickPoint = GetSentencePointToClick(test_activityData.Passages[0].Problem);
                _pointToClick = new Point(_clickPoint.X + _xOffset, _clickPoint.Y + _yOffset);
                _automation.Controller.ClickOnPoint(_pointToClick);
                if (_debug) _logger.Info(string.Format("@@@@ DEBUG @@@@ Click Problem sentence"));
                _startTime = _dateTime.Now;
                _problemSolution = "Problem";
            }
        }

        /// <summary>
        /// Clicks Distractors[index] in the first passage with the same timeout and offset logic.
        /// It does not touch _problemSolution; the callers set the target themselves.
        /// </summary>
        private void SetupDistractorClick(int index)
        {
            if (_automation.Controller.IsProcessingClick)
            {
                if ((_dateTime.Now - _startTime).TotalMilliseconds > WaitTimeBeforeAction)
                {
                    _automation.Controller.ReleaseMouseButton();
                    _xOffset++;
                    _yOffset++;
                }
            }
            else
            {
                _clickPoint = GetSentencePointToClick(test_activityData.Passages[0].Distractors[index]);
                _pointToClick = new Point(_clickPoint.X + _xOffset, _clickPoint.Y + _yOffset);
                _automation.Controller.ClickOnPoint(_pointToClick);
                _startTime = _dateTime.Now;
            }
        }

        /// <summary>
        /// Needs two ticks if a click is still held: the first call only releases it. A later call
        /// records both centres using integer halves and presses on the popup. For example, a popup
        /// at X=100 with Width=300 gives a centre X of 250, and Y=50 with Height=153 gives
        /// 50+76=126.
        /// </summary>
        private void ProblemLocation()
        {
            if (_automation.Controller.IsProcessingClick)
            {
                _automation.Controller.ReleaseMouseButton();
            }
            else
            {
                _boxLocation = new Point(test_textDragAndDrop.CurrentPopup.X + test_textDragAndDrop.CurrentPopup.Width / 2,
                                    test_textDragAndDrop.CurrentPopup.Y + test_textDragAndDrop.CurrentPopup.Height / 2);

                _problemBoxLocation = new Point(test_areaOneBackground.X + test_areaOneBackground.Width / 2,
                                test_areaOneBackground.Y + test_areaOneBackground.Height / 2);

                _automation.Controller.ClickOnSprite(test_textDragAndDrop.CurrentPopup, true);
                if (_debug) _logger.Info(string.Format("@@@@ DEBUG @@@@ setup problem popup and problem box locations click popup"));
            }
        }

        /// <summary>
        /// If the mouse is up, it presses on the popup again. While the button is held and the
        /// popup is enabled, WalkToPoint moves _boxLocation toward the problem box. When
        /// WalkToPoint returns true, the press is released to drop the popup. In Test mode the
        /// target then becomes "Distractor", while Practice keeps "Problem".
        /// </summary>
        private void WalkToProblem()
        {
            if (_automation.Controller.IsMouseButtonPressed())
            {
                if (test_textDragAndDrop.CurrentPopup.IsEnabled)
                {
                    if (_automation.Controller.WalkToPoint(ref _boxLocation, _problemBoxLocation, 2, true))
                    {
                        if (_debug) _logger.Info(string.Format("@@@@ DEBUG @@@@ Click problem start walk to point"));
                        if (_debug) _logger.Info(string.Format("@@@@ DEBUG @@@@ Problem box location {0}", _problemBoxLocation));

                        if (_automation.Controller.IsProcessingClick)
                        {
                            _automation.Controller.ReleaseMouseButton();
                            if (_automation.TestMode == TestModes.Test)
                            {
                                _problemSolution = "Distractor";
                            }
                        }
                    }
                }
            }
            else
            {
                _automation.Controller.ClickOnSprite(test_textDragAndDrop.CurrentPopup, true);
            }
        }

        /// <summary>
        /// Same two-step capture as ProblemLocation, but the drop target is the centre of area two.
        /// </summary>
        private void SolutionLocation()
        {
            if (_automation.Controller.IsProcessingClick)
            {
                _automation.Controller.ReleaseMouseButton();
            }
            else
            {
                _boxLocation = new Point(test_textDragAndDrop.CurrentPopup.X + test_textDragAndDrop.CurrentPopup.Width / 2,
                    test_textDragAndDrop.CurrentPopup.Y + test_textDragAndDrop.CurrentPopup.Height / 2);

                _solutionBoxLocation = new Point(test_areaTwoBackground.X + test_areaTwoBackground.Width / 2,
                    test_areaTwoBackground.Y + test_areaTwoBackground.Height / 2);

                _automation.Controller.ClickOnSprite(test_textDragAndDrop.CurrentPopup, true);
                if (_debug) _logger.Info(string.Format("@@@@ DEBUG @@@@ setup Solution popup and solution box locations and click popup"));
            }
        }

        /// <summary>
        /// After the drop, Practice, or a run in which the activity is giving the answer, stays on
        /// "Solution". In that case it also subscribes the one-shot animation handler while
        /// test_solutionsFound differs from the number of solutions. Otherwise the target becomes
        /// "Distractor".
        /// </summary>
        private void WalkToSolution()
        {
            if (_automation.Controller.IsMouseButtonPressed())
            {
                if (test_textDragAndDrop.CurrentPopup.IsEnabled)
                {
                    if (_automation.Controller.WalkToPoint(ref _boxLocation, _solutionBoxLocation, 2, true))
                    {
                        if (_debug) _logger.Info(string.Format("@@@@ DEBUG @@@@ Click Solution start walk to point"));

                        if (_automation.Controller.IsProcessingClick)
                        {
                            _automation.Controller.ReleaseMouseButton();
                            if (_automation.TestMode == TestModes.Practice || test_isBeingGivenAnswer)
                            {
                                if (test_solutionsFound != test_activityData.Passages[0].Solutions.Count)
                                    test_textDragAndDrop.OnAnimationFinished += TestTextDragAndDropOnOnAnimationFinished;
                                _problemSolution = "Solution";
                            }
                            else
                            {
                                _problemSolution = "Distractor";
                            }
                        }
                    }
                }
            }
            else
            {
                _automation.Controller.ClickOnSprite(test_textDragAndDrop.CurrentPopup, true);
            }
        }

        /// <summary>
        /// Turns a sentence's text into a screen point by locating it in the passage text and
        /// converting that character index to a location.
        /// </summary>
        private Point GetSentencePointToClick(string choice)
        {
            // The divisor for the length fraction is 2 only in GUI mode with DataSet 3, and 3
            // otherwise. If choice is absent, IndexOf gives -1, so the index is one less than the
            // length fraction.
            int textPos;

            //Tablet
            if (_automationDetector.IsGUIMode && DataSet == 3)
            {
                textPos = 2;
            }
            else textPos = 3;
            
            // The click lands inside the sentence: its start index plus a fraction of its length.
            // For example, a sentence at index 40 with length 90 gives 40 + 90/3 = 70, or 40 +
            // 90/2 = 85 with divisor 2. Integer division drops remainders, and the text location
            // is shifted by the passage's place in the background and the background's origin.
            return test_textDragAndDrop.Passage.ConvertPositionToLocation(test_textDragAndDrop.Passage.GetText().IndexOf(choice) + choice.Length / textPos) +
                   test_textDragAndDrop.Passage.Location + test_textBackground.Location;
        }

        /// <summary>
        /// Each key is "{state}.0", for example "302.0", which matches the state and interaction 0
        /// that the states pass to VerifyFlow. All entries start as false. Finish later checks them
        /// through VerifyFlowAtEnd.
        /// </summary>
        private void SetFlow()
        {
            _automation.Flow.Add(string.Format("{0}.0", 100), false); //Intro
            _automation.Flow.Add(string.Format("{0}.0", 200), false); //Setup
            _automation.Flow.Add(string.Format("{0}.0", 300), false); //Answer problem
            _automation.Flow.Add(string.Format("{0}.0", 301), false); //Answer solution
            _automation.Flow.Add(string.Format("{0}.0", 302), false); //Drag answers
            _automation.Flow.Add(string.Format("{0}.0", 400), false); //Finish
            
            // Only Test mode expects the ReadPassage state, so only Test mode adds its entry.
            if (_automation.TestMode == TestModes.Test)
            {
                _automation.Flow.Add(string.Format("{0}.0", 201), false); //Read passage
            }
        }

        /// <summary>
        /// Called on every tick of Finish's reward interaction. Outside GUI mode, each named Frown
        /// and Smile video is initialized with null and true, then disposed at once, so none of the
        /// returned objects is kept.
        /// </summary>
        private void AccountForRandomAnimations()
        {
            if (!_automationDetector.IsGUIMode)
            {
                InitializeVideo("Frown1", null, true).Dispose();
                InitializeVideo("Frown2", null, true).Dispose();
                InitializeVideo("Frown3", null, true).Dispose();
                InitializeVideo("Frown4", null, true).Dispose();
                InitializeVideo("Frown6", null, true).Dispose();
                InitializeVideo("Frown7", null, true).Dispose();

                InitializeVideo("Smile1", null, true).Dispose();
                InitializeVideo("Smile2", null, true).Dispose();
                InitializeVideo("Smile3", null, true).Dispose();
                InitializeVideo("Smile4", null, true).Dispose();
                InitializeVideo("Smile5", null, true).Dispose();
                InitializeVideo("Smile6", null, true).Dispose();
                InitializeVideo("Smile7", null, true).Dispose();
            }
        }
    }
}
