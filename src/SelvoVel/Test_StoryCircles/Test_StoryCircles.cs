/*
 * Runs the StoryCircles activity as an automated test by overriding its states. Each override runs
 * the base state. On the state's first interaction it checks the expected flow, and on the
 * interaction where the activity waits for input it calls ProcessPage. ProcessPage is a step
 * machine kept in the single number _automation.State, shared by every activity state, so a run
 * carries on in whichever state the activity is in. In Normal mode the run opens the tray and
 * takes a screenshot, closes the tray and plays each story button's audio. In both modes it then
 * drags each story button onto a Venn region and finally checks the flow and posts the result.
 * Every two-second wait measures from one timestamp, _started, and image comparison results arrive
 * later through callbacks that can clear _passed.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using SelvoVel.StoryCircles;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using ValneRex.Attributes;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.Sprites;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;

namespace SelvoVel.Test_StoryCircles
{
    /// <summary>
    /// The test runs in Normal and VideoPlay modes, and SetFlow and ProcessPage branch on exactly
    /// these two.
    /// </summary>
    [AutomationModeAttribute(TestModes.Normal, true)]
    [AutomationModeAttribute(TestModes.VideoPlay, true)]
    [AutomationActivityTestAttribute ]
    public class Test_StoryCircles : global::SelvoVel.StoryCircles.StoryCircles
    {
        /// <summary>
        /// The shared steps of the test's drag-and-drop (the automation state), apart from
        /// AutomationStates' values: drag, wait for the screenshot and wait for the sound to stop.
        /// START is the first of AutomationStates.
        /// </summary>
        private static class FASTState
        {
            /// <summary>
            /// Equal to AutomationStates.PLAY_YOUTUBE, so the constructor's START puts ProcessPage
            /// at its first step.
            /// </summary>
            public const int START = 0;
            /// <summary>
            /// Kept at 100 and above so these steps never share a value with AutomationStates 0 to
            /// 13, since both live in the same _automation.State number.
            /// </summary>
            public const int DRAG = 100;
            /// <summary>
            /// In Normal mode the run leaves this step only when ScreenshotDone runs.
            /// </summary>
            public const int WAITING = 101;
            /// <summary>
            /// Entered after each click on the tray or a story button. On the next call it releases
            /// the mouse, calls PreviousState and steps forward by one.
            /// </summary>
            public const int SOUND_STOP = 102;
        }

        /// <summary>
        /// The interactions of the other states this test acts on: the first (the flow check), and
        /// the one each state repeats while it waits for input, where the test places a picture
        /// (PlaceVennObjects 1, SecondIncorrect and Finish 4, Correct 5).
        /// </summary>
        private static class InteractionsDoinStoryCircle
        {
            /// <summary>
            /// LOOK_AT_THIS_GRID and WELL_DONE are both 0: the first interaction is named one way
            /// in PlaceVennObjects and the other way in the feedback states.
            /// </summary>
            public const int LOOK_AT_THIS_GRID = 0;
            public const int WELL_DONE = 0;
            public const int CAN_YOU_PLACE_A_PICTURE = 1;
            /// <summary>
            /// DONT_WORRY and BETTER_START share 4, and each is used only in its own state's
            /// switch.
            /// </summary>
            public const int DONT_WORRY = 4;
            public const int BETTER_START = 4;
            public const int YOU_PLACED_ALL = 5;
        }

        /// <summary>
        /// The interactions of the tutorial state this test acts on: the first (the flow check), and
        /// the one the tutorial repeats once it takes input, where the test places a picture.
        /// </summary>
        private static class TutorialInteractionsDoinFunKidStoryCircle
        {
            public const int LOOK_AT_THIS_GRID = 0;
            /// <summary>
            /// The tutorial waits for input on interaction 8, while PlaceVennObjects waits on 1.
            /// </summary>
            public const int CAN_YOU_PLACE_A_PICTURE = 8;
        }

        /// <summary>
        /// StoryCircles's state numbers, by the names this test gives them.
        /// </summary>
        private static class StoryCirclesStates
        {
            /// <summary>
            /// Each constant copies the base class's state number, so the [State] attributes below
            /// bind to the numbers StoryCircles itself uses.
            /// </summary>
            public const int CORRECT = Correct;
            public const int FINISH = Finish;
            public const int FIRST_INCORRECT = FirstIncorrect;
            public const int INTRODUCTION = Introduction;
            public const int PLACE_VENN_OBJECTS = PlaceVennObjects;
            public const int SECOND_INCORRECT = SecondIncorrect;
            public const int TUTORIAL = Tutorial;
        }

        /// <summary>
        /// Steps of ProcessPage in run order. Code moves between them with += 1 and -= 1, so
        /// renumbering or reordering them changes the flow. VideoPlay jumps from PLAY_YOUTUBE
        /// straight to REVIEW, so CLICK_TO_TRAY to AUDIO_WAIT run only in Normal mode.
        /// </summary>
        private enum AutomationStates
        {
            PLAY_YOUTUBE = 0,
            CLICK_TO_TRAY = 1,
            SCREEN_SHOT = 2,
            CLICK_TO_TRAY_CLOSE = 3,
            WAIT = 4,
            PLAY_AUDIO = 5,
            /// <summary>
            /// Returns to PLAY_AUDIO with -1, so it must stay directly after it.
            /// </summary>
            AUDIO_WAIT = 6,
            /// <summary>
            /// Must stay directly before CLICK: a wrong drop in VideoPlay steps back by one from
            /// CLICK and lands here.
            /// </summary>
            REVIEW = 7,
            CLICK = 8,
            /// <summary>
            /// Returns to CLICK with -1, so it must stay directly after it.
            /// </summary>
            WAITING = 9,
            NEXT = 10,
            FINAL = 11,
            FINISH = 12,
            END = 13
        }

        private readonly IAutomation _automation;
        private readonly ILogger _logger;
        private readonly IDateTime _dateTime;
        /// <summary>
        /// Tells REVIEW whether the run has a GUI.
        /// </summary>
        private readonly IAutomationDetector _automationDetector;

        /// <summary>
        /// Suffix of the expected baseline name, set in SCREEN_SHOT before the screenshot and read
        /// in ScreenshotDone.
        /// </summary>
        private string _imageName;
        /// <summary>
        /// Region background chosen in CLICK for the current button; its midpoint becomes
        /// _dropPoint.
        /// </summary>
        private IGraphic _dropRegion;
        /// <summary>
        /// Where the button was clicked. WalkToPoint moves it by reference toward _dropPoint, so
        /// during the drag it holds the current cursor position.
        /// </summary>
        private Point _startPoint;
        private Point _dropPoint;
        /// <summary>
        /// One timestamp for every two-second wait, reset after each tray click, audio click and
        /// drop. Its first value comes from DateTime.Now rather than _dateTime, so in VideoPlay the
        /// first REVIEW wait is measured from construction.
        /// </summary>
        private DateTime _started = DateTime.Now;
        /// <summary>
        /// Stays -1 until the first acting state override runs.
        /// </summary>
        private int _currentInteraction = -1;
        private string _imageBeingCompared = string.Empty;
        /// <summary>
        /// Starts true. Only a failed or unrecognised image compare, or the value returned by
        /// VerifyFlowAtEnd, changes it before PostFinalResult sends it.
        /// </summary>
        private bool _passed = true;
        /// <summary>
        /// Shared by the audio loop over _storyButtons and the drag loop over
        /// StoryButtons.ButtonsList. WAIT and the end of PLAY_AUDIO reset it to 0, so each loop
        /// starts at the first button.
        /// </summary>
        private int _index = 0;
        /// <summary>
        /// Button graphics copied once in PLAY_YOUTUBE and read only by PLAY_AUDIO.
        /// </summary>
        private List<IGraphic> _storyButtons = new List<IGraphic>();
        /// <summary>
        /// Counts the wrong drops made for the current button, from 0 to 2. In VideoPlay a button
        /// is dropped correctly only once this reaches 2, and WAITING resets it for the next
        /// button.
        /// </summary>
        private int _dropPass = 0;

        /// <summary>
        /// Starts the step machine at START (PLAY_YOUTUBE) and fills the expected flow once, for
        /// the test mode in force at construction.
        /// </summary>
        public Test_StoryCircles(ActivityDependencies dependencies, IAutomation auto, IDateTime datetime, IAutomationDetector automationDetector)
            : base(dependencies)
        {
            _automation = auto;
            _logger = dependencies.Logger;
            _automation.SetupAutomation(this);
            _automation.State = (int)FASTState.START;
            _dateTime = datetime;
            _automationDetector = automationDetector;
            SetFlow();
        }

        /// <summary>
        /// Introduction and FirstIncorrect are handed whole to EmptyAutomationState, and this test
        /// takes no step of its own in them.
        /// </summary>
        [State((int)StoryCirclesStates.INTRODUCTION)]
        public new void Introduction_State()
        {
			_automation.EmptyAutomationState(base.Introduction_State, StateManager.State, StateManager.Interaction);
        }

        /// <summary>
        /// The five acting overrides share one pattern. If CheckToEndActivity says so, LetsGo is
        /// called instead of the base state. Otherwise the base state runs, and its exceptions are
        /// logged as activity errors so that the automation step below still runs.
        /// </summary>
        [State((int)StoryCirclesStates.TUTORIAL)]
        public new void Tutorial_State()
        {
            if (_automation.CheckToEndActivity())
                 LetsGo();
            else
            {
                try
                {
                    // Read before the base runs, so the switch acts on the interaction the state
                    // was entered with, even if the base moves StateManager on.
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        base.Tutorial_State();
                    }
                    catch (Exception exception)
                    {
                        _automation.LogActivityError(exception, StateManager.State, StateManager.Interaction);
                    }

                    // Interaction 0 checks the flow against the entries SetFlow added. Each call
                    // on the input interaction runs one ProcessPage step, and other interactions
                    // do nothing here.
                    switch (_currentInteraction)
                    {

                        case (int)TutorialInteractionsDoinFunKidStoryCircle.LOOK_AT_THIS_GRID:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case (int)TutorialInteractionsDoinFunKidStoryCircle.CAN_YOU_PLACE_A_PICTURE:

                            ProcessPage();

                            break;
                    }
                }
                catch (Exception exception)
                {

                    // Exceptions from the automation code are logged as automation errors, apart
                    // from activity errors, and later calls still run.
                    _automation.LogAutomationError(exception, StateManager.State, StateManager.Interaction);

                }
            }
        }

        /// <summary>
        /// Same pattern as Tutorial_State, with the input interaction at 1.
        /// </summary>
        [State((int)StoryCirclesStates.PLACE_VENN_OBJECTS)]
        public new void PlaceVennObjects_State()
        {
            if (_automation.CheckToEndActivity())
                 LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        base.PlaceVennObjects_State();
                    }
                    catch (Exception exception)
                    {
                        _automation.LogActivityError(exception, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case (int)InteractionsDoinStoryCircle.LOOK_AT_THIS_GRID:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case (int)InteractionsDoinStoryCircle.CAN_YOU_PLACE_A_PICTURE:

                            ProcessPage();

                            break;
                    }
                }
                catch (Exception exception)
                {

                    _automation.LogAutomationError(exception, StateManager.State, StateManager.Interaction);

                }
            }
        }

        /// <summary>
        /// SetFlow expects this state only in VideoPlay mode.
        /// </summary>
        [State((int)StoryCirclesStates.FIRST_INCORRECT)]
        public new void FirstIncorrect_State()
        {
			_automation.EmptyAutomationState(base.FirstIncorrect_State, StateManager.State, StateManager.Interaction);
        }

        /// <summary>
        /// ProcessPage keeps its step across states, so a drag begun in one state can carry on here
        /// at interaction 4.
        /// </summary>
        [State((int)StoryCirclesStates.SECOND_INCORRECT)]
        public new void SecondIncorrect_State()
        {
            if (_automation.CheckToEndActivity())
                 LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        base.SecondIncorrect_State();
                    }
                    catch (Exception exception)
                    {
                        _automation.LogActivityError(exception, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case (int)InteractionsDoinStoryCircle.WELL_DONE:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case (int)InteractionsDoinStoryCircle.DONT_WORRY:

                            ProcessPage();

                            break;
                    }
                }
                catch (Exception exception)
                {

                    _automation.LogAutomationError(exception, StateManager.State, StateManager.Interaction);

                }
            }
        }

        /// <summary>
        /// Same pattern as Tutorial_State, with the input interaction at 5.
        /// </summary>
        [State((int)StoryCirclesStates.CORRECT)]
        public new void Correct_State()
        {
            if (_automation.CheckToEndActivity())
                 LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        base.Correct_State();
                    }
                    catch (Exception exception)
                    {
                        _automation.LogActivityError(exception, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case (int)InteractionsDoinStoryCircle.WELL_DONE:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case (int)InteractionsDoinStoryCircle.YOU_PLACED_ALL:

                            ProcessPage();

                            break;
                    }
                }
                catch (Exception exception)
                {

                    _automation.LogAutomationError(exception, StateManager.State, StateManager.Interaction);

                }
            }
        }

        /// <summary>
        /// NEXT only moves on while this is the current state, so the end of a run always happens
        /// here at interaction 4.
        /// </summary>
        [State((int)StoryCirclesStates.FINISH)]
        public new void Finish_State()
        {
            if (_automation.CheckToEndActivity())
                 LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        base.Finish_State();
                    }
                    catch (Exception exception)
                    {
                        _automation.LogActivityError(exception, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case (int)InteractionsDoinStoryCircle.WELL_DONE:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case (int)InteractionsDoinStoryCircle.BETTER_START:

                            ProcessPage();

                            break;
                    }
                }
                catch (Exception exception)
                {

                    _automation.LogAutomationError(exception, StateManager.State, StateManager.Interaction);

                }
            }
        }


        /// <summary>
        /// Callback for TakeScreenshot in SCREEN_SHOT, run while the step sits at WAITING. It sends
        /// the image for comparison and moves the step on without waiting for the comparison, whose
        /// result comes later through ImageCompareDone.
        /// </summary>
        private void ScreenshotDone(byte[] image)
        {
            if (_automation.Verbose) _logger.Info("Screenshot Done", false);
            // The expected image name is the last piece of this split of ToString(), followed by
            // _imageName.
            string[] array = Regex.Split(ToString(), ".");
            List<string> temp;
            temp = new List<string> { array[array.Length - 1] + _imageName };

            // Colour tolerance 15 and pixel tolerance 0.5 are passed through as they are.
            _automation.CompareImage(image, temp, "StoryCircles", dataset: DataSet, customProcessor: ImageCompareDone, coloertolerance: 15, pixeltolerance: 0.5f);
            // In Normal mode this is the only place the run leaves WAITING, which does nothing on
            // its own.
            _automation.PreviousState();
            _automation.State += 1;

        }

        /// <summary>
        /// Matches the result without regard to case. Only "fail" and an unrecognised result clear
        /// _passed; a new baseline, disabled screenshots or no server connection leave it
        /// unchanged.
        /// </summary>
        private void ImageCompareDone(string result)
        {
            if (_automation.Verbose) _logger.Info("Compare Image Done: " + result, false);
            switch (result.ToLower())
            {
                case "pass":
                    _logger.Info("Image compare passed for (" + _imageBeingCompared + ")!", false);
                    break;
                case "fail":
                    _logger.Error("Image compare failed for (" + _imageBeingCompared + ")!");
                    _passed = false;
                    break;
                case "pass - new image saved":
                    _logger.Warning("New baseline image saved.");
                    break;
                case "disabled":
                case "screenshots disabled":
                    _logger.Info("Image compare disabled.", false);
                    break;
                case "not connected to automation server":
                    _logger.Info("Not Connected to Automation Server.", false);
                    break;
                // Any other text, including a differently worded pass, counts as a failure.
                default:
                    _logger.Error("Unknown result returned from ImageCompare: " + result);
                    _passed = false;
                    break;
            }


        }

        /// <summary>
        /// Runs one step of the test per call, chosen by _automation.State. Timed steps check
        /// _started on each call and move on only after 2000 ms, so the calling state method must
        /// keep being called for the run to progress.
        /// </summary>
        private void ProcessPage()
        {
            switch (_automation.State)
            {

                #region Drag Drop Animation
                //Actual G_Drag from current position in sceen to a desired position.
                case (int)FASTState.DRAG:
                    // WalkToPoint moves _startPoint toward _dropPoint with a step of 10 on each
                    // call, and the drop happens on the call where it returns true.
                    if (_automation.Controller.WalkToPoint(ref _startPoint, _dropPoint, 10))
                    {
                        _started = _dateTime.Now;
                        // Releasing the button ends the drag begun by the click in CLICK.
                        _automation.Controller.ReleaseMouseButton();
                        _automation.PreviousState();
                        // Normal mode drops once, into the correct region, and goes on to WAITING.
                        // In VideoPlay, counted from CLICK, -1 lands on REVIEW, which waits two
                        // seconds and then returns to CLICK for the same button. For example,
                        // _dropPass 0 gives a wrong drop, 1 gives a wrong drop and 2 gives the
                        // correct drop, after which the run goes on to WAITING.
                        if (_automation.TestMode == TestModes.Normal || _dropPass >= 2)
                        {
                            _automation.State += 1;
                        }
                        else
                        {
                            _automation.State -= 1;
                            _dropPass++;
                        }
                    }
                    break;
                #endregion


                case (int)FASTState.WAITING:
                    //Waiting for the animation to the specified pixel.    
                    break;
                // The mouse release and the step forward happen on the very next call; the waiting
                // itself is done by the timed step that follows.
                case (int)FASTState.SOUND_STOP:
                    _automation.Controller.ReleaseMouseButton();
                    _automation.PreviousState();
                    _automation.State += 1;
                    break;


                #region Play YouTube
                // The step is advanced first so this step runs only once. The buttons collected
                // here feed the audio loop, and VideoPlay skips the tray, screenshot and audio
                // steps.
                case (int)AutomationStates.PLAY_YOUTUBE:
                    _automation.State += 1;
                    foreach (var item in StoryButtons.ButtonsList)
                    {
                        _storyButtons.Add(item.ButtonGraphic);
                    }

                    if (_automation.TestMode == TestModes.VideoPlay)
                    {
                        _automation.State = (int)AutomationStates.REVIEW;
                    }
                    break;
                // The click opens the tray. After SOUND_STOP, SCREEN_SHOT measures its wait from
                // the _started set here.
                case (int)AutomationStates.CLICK_TO_TRAY:
                    _logger.Info(string.Format("Click on {0} to open tray", reveiwTray.Tray.MediaName), false);
                    _automation.Controller.ClickOnSprite(reveiwTray.Tray);
                    _automation.State = (int)FASTState.SOUND_STOP;
                    _started = _dateTime.Now;
                    break;
                case (int)AutomationStates.SCREEN_SHOT:
                    // Waits 2000 ms after the tray click before capturing. The step is set to
                    // WAITING before TakeScreenshot so that no second screenshot is taken while
                    // the callback is pending.
                    if ((_dateTime.Now - _started).TotalMilliseconds > 2000)
                    {
                        _logger.Info("Taking Screenshot", false);
                        _automation.State = (int)FASTState.WAITING;

                        // Only the area from (0,0), 695 wide and 600 high, is captured and
                        // compared.
                        UnityEngine.Rect view = new UnityEngine.Rect(0, 0, 695, 600);
                        _imageName = "StoryDiagram";

                        if (_automation.TestMode == TestModes.Normal)
                            _automation.TakeScreenshot(ScreenshotDone, view);
                        else
                        {
                            // Outside Normal mode no screenshot is taken, and the step moves on at
                            // once, the same way ScreenshotDone moves it.
                            _automation.PreviousState();
                            _automation.State += 1;
                        }
                    }

                    break;

                // A second click on the tray closes it, and WAIT then counts its two seconds from
                // here.
                case (int)AutomationStates.CLICK_TO_TRAY_CLOSE:
                    _logger.Info(string.Format("Click on {0} to close tray", reveiwTray.Tray.MediaName),false);
                    _automation.Controller.ClickOnSprite(reveiwTray.Tray);
                    _automation.State = (int)FASTState.SOUND_STOP;
                    _started = _dateTime.Now;
                    break;
                case (int)AutomationStates.WAIT:
                    if ((_dateTime.Now - _started).TotalMilliseconds > 2000)
                    {
                        _logger.Info("Waited 2 seconds", false);
                        _automation.State += 1;
                    }
                    // The reset runs on every call here, so PLAY_AUDIO always starts at the first
                    // button.
                    _index = 0;
                    break;
                case (int)AutomationStates.PLAY_AUDIO:
                    // With 3 buttons, indexes 0, 1 and 2 are played and index 3 goes to REVIEW. An
                    // empty list goes to REVIEW at once.
                    if (_index >= _storyButtons.Count)
                    {
                        _automation.State = (int)AutomationStates.REVIEW;
                        _index = 0;
                    }
                    else
                    {
                        _logger.Info(string.Format("Click on {0} to play audio", _storyButtons[_index].MediaName), false);
                        _automation.Controller.ClickOnSprite(_storyButtons[_index]);
                        _automation.State = (int)FASTState.SOUND_STOP;
                        _started = _dateTime.Now;
                    }
                    break;
                // After two seconds of playback, -1 returns to PLAY_AUDIO with the next index.
                case (int)AutomationStates.AUDIO_WAIT:
                    if ((_dateTime.Now - _started).TotalMilliseconds > 2000)
                    {
                        _logger.Info("Waited 2 seconds", false);
                        _automation.State -= 1;
                        _index += 1;
                    }
                    break;
                // Entered after the audio loop in Normal mode, straight from PLAY_YOUTUBE in
                // VideoPlay, and after each wrong drop in VideoPlay. Each time it waits 2000 ms
                // from _started before going on to CLICK.
                case (int)AutomationStates.REVIEW:
                    if ((_dateTime.Now - _started).TotalMilliseconds > 2000)
                    {
                        _logger.Info("Waited 2 seconds", false);
                        _automation.State += 1;
                        // Without a GUI, the tray's click area is disabled so that the left region
                        // is visible, as the log line says. The IsEnabled check keeps later passes
                        // from disabling it again.
                        if (!_automationDetector.IsGUIMode)
                        {
                            if (reveiwTray.TrayClickArea.IsEnabled)
                            {
                                _logger.Info("Diable the tray so  leftVenn is visiable.  ONLY CLI MODE!!!", false);
                                reveiwTray.TrayClickArea.Disable();
                            }
                        }
                    }
                    break;

#endregion
                /*    
                 * Basic flow through the story circles.  For each tile we
                 * select it, and then put it into the correct area.  If run in
                 * automation test mode the first time we put in incorrect and check
                 * that we get it wrong then put it in correctly.
                 */
                case (int)AutomationStates.CLICK:
                    // Once every button has been dropped, the run moves to NEXT and waits there
                    // for the Finish state.
                    if (_index >= StoryButtons.ButtonsList.Count)
                    {
                        _automation.State = (int)AutomationStates.NEXT;
                    }
                    else
                    {
                        _logger.Info(string.Format("Clicking on: {0} Index: {1}", StoryButtons.ButtonsList[_index].ButtonGraphic.MediaName, _index), false);
                        // The click point becomes the drag's start point.
                        _startPoint = _automation.Controller.ClickOnSprite(StoryButtons.ButtonsList[_index].ButtonGraphic);
                        // Correct drop: Right goes to the right region, Left to the left region,
                        // and anything else to the center.
                        if (_automation.TestMode == TestModes.Normal || _dropPass >= 2)
                        {
                            switch(StoryButtons.ButtonsList[_index].CorrectRegion)
                            {
                                case RegionLocation.Right:
                                    _dropRegion = vennDiagram.rightRegion.Background;
                                    break;
                                case RegionLocation.Left:
                                    _dropRegion = vennDiagram.leftRegion.Background;
                                    break;
                                default:
                                    _dropRegion = vennDiagram.centerRegion.Background;
                                    break;
                            }
                        }
                        else
                        {
                            // The first wrong pass shifts each answer one way (Right to center,
                            // Left to right, other to left). The second pass shifts it the other
                            // way (Right to left, Left to center, other to right). Over the two
                            // passes every button visits both wrong regions.
                            if (_dropPass == 0)
                                switch (StoryButtons.ButtonsList[_index].CorrectRegion)
                                {
                                    case RegionLocation.Right:
                                        _dropRegion = vennDiagram.centerRegion.Background;
                                        break;
                                    case RegionLocation.Left:
                                        _dropRegion = vennDiagram.rightRegion.Background;
                                        break;
                                    default:
                                        _dropRegion = vennDiagram.leftRegion.Background;
                                        break;
                                }
                            else
                            {
                                switch (StoryButtons.ButtonsList[_index].CorrectRegion)
                                {
                                    case RegionLocation.Right:
                                        _dropRegion = vennDiagram.leftRegion.Background;
                                        break;
                                    case RegionLocation.Left:
                                        _dropRegion = vennDiagram.centerRegion.Background;
                                        break;
                                    default:
                                        _dropRegion = vennDiagram.rightRegion.Background;
                                        break;
                                }
                            }
                        }
                        _logger.Info(string.Format("Drop on: {0}", _dropRegion.MediaName), false);
                        // The drag aims at the middle of the chosen region's background.
                        _dropPoint = _dropRegion.GetMidPoint();
                        _automation.State = (int)FASTState.DRAG;
                    }
                    break;
                // Two seconds after the drop, -1 returns to CLICK for the next button. _dropPass
                // is reset so that VideoPlay repeats the two wrong drops for that button.
                case (int)AutomationStates.WAITING:
                    if ((_dateTime.Now - _started).TotalMilliseconds > 2000)
                    {
                        _logger.Info("Waited 2 seconds", false);
                        _automation.State -= 1;
                        _index += 1;
                        _dropPass = 0;
                    }
                    break;
                // The run stays here, doing nothing, until the activity reaches its Finish state.
                // The final flow check may then change _passed.
                case (int)AutomationStates.NEXT:
                    if (StateManager.State == (int)StoryCirclesStates.FINISH)
                    {
                        _passed = _automation.VerifyFlowAtEnd(_passed);
                        _automation.State += 1;
                    }
                    break;
                case (int)AutomationStates.FINAL:
                    _logger.Info("Final result: " + _passed + " TestMode: " + _automation.TestMode.ToString() + " Dataset: " + DataSet, false);
                    _automation.State += 1;
                    break;
                // PostFinalResult receives _passed as the image compares and the final flow check
                // left it.
                case (int)AutomationStates.FINISH:
                    
                    _automation.PostFinalResult(_passed);
                    _automation.State += 1;
                    break;



                // Nothing moves the step past END, so AutomationLetsGo is called on every later
                // call.
                case (int)AutomationStates.END:
                    _automation.AutomationLetsGo(this);
                    break;
            }
        }


        /// <summary>
        /// Each entry is "state.0", the state number with interaction 0, matching the VerifyFlow
        /// calls made at interaction 0 in the overrides. A mode other than Normal or VideoPlay adds
        /// no entries.
        /// </summary>
        private void SetFlow()
        {
            if (_automation.TestMode == TestModes.Normal)
            {
                _automation.Flow.Add(string.Format("{0}.0", (int)StoryCirclesStates.INTRODUCTION), false);
                _automation.Flow.Add(string.Format("{0}.0", (int)StoryCirclesStates.TUTORIAL), false);
                _automation.Flow.Add(string.Format("{0}.0", (int)StoryCirclesStates.PLACE_VENN_OBJECTS), false);
                _automation.Flow.Add(string.Format("{0}.0", (int)StoryCirclesStates.CORRECT), false);
                _automation.Flow.Add(string.Format("{0}.0", (int)StoryCirclesStates.FINISH), false);


            }

            //Flow for an automation run.
            if (_automation.TestMode == TestModes.VideoPlay)
            {
                // Besides the Normal list, VideoPlay expects FirstIncorrect and SecondIncorrect
                // after PlaceVennObjects, which fits the two wrong drops ProcessPage makes for
                // each button.
                _automation.Flow.Add(string.Format("{0}.0", (int)StoryCirclesStates.INTRODUCTION), false);
                _automation.Flow.Add(string.Format("{0}.0", (int)StoryCirclesStates.TUTORIAL), false);
                _automation.Flow.Add(string.Format("{0}.0", (int)StoryCirclesStates.PLACE_VENN_OBJECTS), false);
                _automation.Flow.Add(string.Format("{0}.0", (int)StoryCirclesStates.FIRST_INCORRECT), false);
                _automation.Flow.Add(string.Format("{0}.0", (int)StoryCirclesStates.SECOND_INCORRECT), false);
                _automation.Flow.Add(string.Format("{0}.0", (int)StoryCirclesStates.CORRECT), false);
                _automation.Flow.Add(string.Format("{0}.0", (int)StoryCirclesStates.FINISH), false);
            }
        }
    }
}
