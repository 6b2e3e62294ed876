/*
 * Drives an automated run of the LetrasYColores coloring activity by overriding its two state
 * methods. Each override first lets the base activity do its work, then sends scripted mouse input
 * through the automation controller. The game-loop state keeps its own step counter in
 * _automation.State, which moves from Initialize through slider dragging, swatch clicking,
 * painting a line, erasing and, for yellow only, paging the drawing graphic with the arrows, then
 * returns to Initialize for the next color. Each step spans many calls: sprite press handlers flip
 * boolean flags, and the step repeats or waits until the flag it needs is set. Twelve colors are
 * run, and any exception posts a failed result and sets _letsGo so the next state call ends the
 * activity.
 */
using System;
using System.Collections.Generic;
using Lanvania.Automation;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Sprites;

namespace SelvoVel.Test_LetrasYColores
{
	/// <summary>
	/// Registered for the default mode and language and for the blank-screen mode. The class
	/// derives from the activity itself, so it can call the base state methods and reach the
	/// activity's swatch, slider, arrow, eraser and thumbnail sprites directly.
	/// </summary>
	[AutomationActivityTest]
	[AutomationMode(TestModes.Default, Language.Default, true)]
	[AutomationMode(TestModes.BlankScreen)]
	public class Test_LetrasYColores : Activities.LetrasYColores.LetrasYColores
	{
        /// <summary>
        /// The tutorial's interaction where its flow is checked.
        /// </summary>
        private static class Test1_States
        {
            /// <summary>
            /// Interaction of state 1 at which VerifyFlow is called. Its value 1 is also written
            /// into _automation.State, where it equals Derived_Implementation_State1.Initialize, so
            /// the game loop begins at its first step.
            /// </summary>
            public const int TutorialClickCurrentImage = 1;
        }

        /// <summary>
        /// The game loop's interaction that waits for the student's input.
        /// </summary>
        private static class Implementation
        {
            /// <summary>
            /// Only interaction 2 of the game loop runs the scripted steps. Interaction 0 only
            /// verifies flow, and any other interaction falls through untouched.
            /// </summary>
            public const int PICK_A_COLOR = 2;
        }

        /// <summary>
        /// The steps of this test in the game loop, in order (the automation's State).
        /// </summary>
        private static class Derived_Implementation_State1
        {
            /// <summary>
            /// Every step advances with _automation.State++, so the numeric order here is the run
            /// order. TestFinished sets the value back to 1 to start the next color, or ends the
            /// run after the twelfth.
            /// </summary>
            public const int Initialize = 1;
            public const int ClickSliders = 2;
            public const int ClickSwatches = 3;
            public const int StartPuzzle = 4;
            public const int Eraser = 5;
            public const int DrawingGraphicUp = 6;
            public const int DrawingGraphicDown = 7;
            public const int TestFinished = 8;
        }

        private readonly IAutomation _automation;
        /// <summary>
        /// WalkSprite advances this point in place while painting, so once the walk reports arrival
        /// it sits near _endingPoint, one image width to the right of where the press began.
        /// </summary>
        private Point _startingPoint;
        private Point _endingPoint;
        /// <summary>
        /// Despite their names, these hold slider drag points. The start is the slider's own X at
        /// mid-height, and the end is the target slider value at that same height. Initialize
        /// resets both to the origin for each color.
        /// </summary>
        private Point _swatchStart;
        private Point _swatchEnd;
        private const int NUM_DATASETS = 49;

        /// <summary>
        /// Down-arrow presses needed before the thumbnail is clicked. With 1, the first press's
        /// PressEnded handler marks the arrow done.
        /// </summary>
        private const int DOWN_PRESSES = 1;
        
        private Dictionary<string, Color> _swatchColor;
        private Dictionary<string, IGraphic> _swatchGraphic;
        private bool _debug = false;
        private readonly ILogger _logger;
        /// <summary>
        /// Key into _swatchColor and _swatchGraphic. "custom" exists only in _swatchColor, and only
        /// after CreateCustomColor has run once, so the swatch lookup is skipped for it.
        /// </summary>
        private string _currentColor;
        private bool _thumbStarted;
        private bool _thumbEnded;
        private bool _arrowStarted;
        private bool _arrowDone;
        private bool _arrowUpEventsAdded;
        private bool _arrowDownEventsAdded;
        private bool _eraserDone;
        private bool _eraserStarted;
        private bool _eraserEventsAdded;
        /// <summary>
        /// Shared by the slider drag and the painting step: false means the next call presses, true
        /// means the next call walks. Initialize clears it for each color, and slider press
        /// handlers also set and clear it.
        /// </summary>
        private bool _started;
        private bool _done;
        private bool _addedSwatches;
        private bool _colorSwatchesEventsAdded;
        private double _customRed;
        private double _customGreen;
        private double _customBlue;
        /// <summary>
        /// _posted and _infoSent keep the final result and the flow check to one send each, even
        /// though TestFinished keeps being reached on later calls.
        /// </summary>
        private bool _posted;
        private bool _sliderRedDone;
        private bool _sliderGreenDone;
        private bool _sliderBlueDone;
        private Point _testPoint;
        private IGraphic _previousGraphic;
        private bool _testFinished;
        private int _currentInteraction;
        private int _numOfPresses;
        /// <summary>
        /// Starts true and is only ever cleared, by a color mismatch, an unchanged drawing graphic
        /// or the end-of-run flow check. A failed check therefore stays failed for the rest of the
        /// run.
        /// </summary>
        private bool _passed;
        private bool _infoSent;
        /// <summary>
        /// Index of the color under test: 0 before the first, then 1 to 12 as mapped by SetColor.
        /// </summary>
        private int iColor;
        private bool _moveToNextColor;
        private bool _eventClicked;
        private bool _letsGo;
        /// <summary>
        /// A float because the first line briefly uses 0.5 to offset the press point. Otherwise it
        /// counts whole lines.
        /// </summary>
        private float _numOfLinesPainted;
        

        public Test_LetrasYColores(ActivityDependencies dependencies, IAutomation automation)
            : base(dependencies)
        {
            _automation = automation;
            // -1 matches no case in either switch. Each state call overwrites it from StateManager
            // before it is read.
            _currentInteraction = -1;
            _logger = dependencies.Logger;
            _posted = false;
            // The automation is bound to this activity before the controller is enabled. The grid
            // and mouse indicator are created only when _debug is set.
            _automation.SetupAutomation(this, true);
            _automation.Controller.EnableAutomation();
            if (_debug)
            {
                _automation.Controller.CreateGrid(this);
                _automation.Controller.CreateMouseIndicator(this);
            }
            // Starts as passing and is changed only by the verification steps. _moveToNextColor is
            // set so the first Initialize step selects color 1.
            _passed = true;
            _moveToNextColor = true;
            //don't check the last state's interactions because they won't complete
            _automation.Flow.Add(string.Format("{0}.1", 1), false);
            _automation.Flow.Add(string.Format("{0}.0", 2), false);
            // Expected colors, built from slider positions and converted by SlidersToColors. For
            // example, with SliderMin 100 and SliderMax 300, brown uses red 200 (midpoint), green
            // 150 (one quarter) and blue 100 (minimum). SliderMin and SliderMax are read here,
            // after the base constructor has run.
            _swatchColor = new Dictionary<string, Color>() { 
                    { "black", SlidersToColors(SliderMin, SliderMin, SliderMin)}, 
                    { "blue", SlidersToColors(SliderMin, SliderMin, SliderMax)}, 
                    { "brown", SlidersToColors((SliderMax + SliderMin) / 2, ((SliderMax - SliderMin) * .25) + SliderMin, SliderMin)}, 
                    { "gray", SlidersToColors((SliderMax + SliderMin) / 2, (SliderMax + SliderMin) / 2, (SliderMax + SliderMin) / 2)}, 
                    { "green", SlidersToColors(SliderMin, SliderMax, SliderMin)}, 
                    { "orange", SlidersToColors(SliderMax, (SliderMax + SliderMin) / 2, SliderMin)}, 
                    { "pink", SlidersToColors(SliderMax, ((SliderMax - SliderMin) * .25) + SliderMin, (SliderMax + SliderMin) / 2)}, 
                    { "purple", SlidersToColors(((SliderMax - SliderMin) * .75) + SliderMin, ((SliderMax - SliderMin) * .25) + SliderMin, SliderMax)}, 
                    { "red", SlidersToColors(SliderMax, SliderMin, SliderMin)}, 
                    { "white", SlidersToColors(SliderMax, SliderMax, SliderMax)}, 
                    { "yellow", SlidersToColors(SliderMax, SliderMax, SliderMin)},
                };
            // Starts empty. AddSwatches fills it on the first state-1 call with the base
            // activity's swatch sprites.
            _swatchGraphic = new Dictionary<string, IGraphic>();
        }

        [StateAttribute(1)]
        public void State1_InitializationAndTutorial()
        {
            // After a failure has set _letsGo, each further call ends the activity and returns
            // without running the base state or any script.
            CheckLetsGo();
            if (_letsGo)
            {
                return;
            }
            try
            {
                // Read before the base state runs, so the switch below acts on the interaction as
                // it was when this call began.
                _currentInteraction = StateManager.Interaction;
                try
                {
                    // Errors thrown by the activity itself land in the inner catch and are
                    // reported as product failures. Errors from the script code after it go to the
                    // outer catch as script failures.
                    base.State1_InitializationAndTutorial();
                    if (UtilBar.IsShowing == true)
                    {
                        _logger.Info("**** DEBUG **** -- Disable the UtilBar!");
                        UtilBar.Disable();
                    }
                    
                    // Sets the game loop's step counter to 1 (Initialize) every time state 1 runs.
                    _automation.State = (int) Test1_States.TutorialClickCurrentImage;
                    // Guarded because Dictionary.Add throws on a duplicate key, and this state
                    // runs on more than one call.
                    if (_addedSwatches == false)
                    {
                        this.AddSwatches();
                    }
                }
                catch (Exception ex)
                {
                    this.FailTest(ex);
                }

                switch (_currentInteraction)
                {
                    case (int)Test1_States.TutorialClickCurrentImage:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                } 
            }
            catch (Exception ex)
            {
                // Posts a failed result and sets _letsGo, so the following call ends the activity
                // through CheckLetsGo.
                FailScriptTest(ex);
            }
        }

        [StateAttribute(2)]
        public void State2_GameLoop()
        {
            // Same early exit as state 1: once a failure has been posted, the activity is ended
            // instead of scripted.
            CheckLetsGo();
            if (_letsGo)
            {
                return;
            }
            try
            {
                // Captured before base.State2_GameLoop so the scripted steps follow the
                // interaction that was current on entry.
                _currentInteraction = this.StateManager.Interaction;

                try
                {
                    base.State2_GameLoop();
                }
                catch (Exception ex)
                {
                    FailTest(ex);
                }
                IGraphic currentSwatch;
                switch (_currentInteraction)
                {
                    // Interaction 0 only records flow for the "2.0" entry added in the
                    // constructor.
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case (int)Implementation.PICK_A_COLOR:
                        switch (_automation.State)
                        {
                            case (int) Derived_Implementation_State1.Initialize:
                                _logger.Info("Derived 2 interaction 1");
                                // The index is incremented before SetColor, so the first pass
                                // picks 1 ("custom"). When _moveToNextColor is false, the
                                // per-color state is kept and the step only advances.
                                if (iColor <= 12)
                                {
                                    if (_moveToNextColor)
                                    {
                                        iColor++;
                                        this.SetColor();
                                        _logger.Info("Color set to " + _currentColor);
                                        _started = false;
                                        _done = false;
                                        _numOfLinesPainted = 0;
                                        _numOfPresses = 0;
                                        _swatchStart = new Point(0, 0);
                                        _swatchEnd = new Point(0, 0);
                                        // Target slider positions for the custom color, as
                                        // fractions of the slider range. With SliderMin 100 and
                                        // SliderMax 300 they are red 130, green 220 and blue 270.
                                        _customRed = ((SliderMax - SliderMin) * 0.15) + SliderMin;
                                        _customGreen = ((SliderMax - SliderMin) * 0.6) + SliderMin;
                                        _customBlue = ((SliderMax - SliderMin) * 0.85) + SliderMin;
                                        _moveToNextColor = false;
                                        _thumbStarted = false;
                                        _thumbEnded = false;
                                        _arrowStarted = false;
                                        _arrowDone = false;
                                        _arrowUpEventsAdded = false;
                                        _arrowDownEventsAdded = false;
                                        _eraserDone = false;
                                        _eraserStarted = false;
                                        _eraserEventsAdded = false;
                                        _colorSwatchesEventsAdded = false;
                                        _eventClicked = false;
                                        _sliderRedDone = false;
                                        _sliderGreenDone = false;
                                        _sliderBlueDone = false;
                                    }
                                }
                                // Advances whether or not a new color was set up, so Initialize
                                // always takes exactly one call.
                                _automation.State++;
                                break;
                            case (int)Derived_Implementation_State1.ClickSliders:
                                _logger.Info("Derived 2 interaction 2");
                                // Only the custom color uses the sliders. The step repeats until
                                // all three PressEnded handlers have set their done flags, with
                                // one drag in progress per call.
                                if (_currentColor == "custom")
                                {
                                    if (!_sliderBlueDone || !_sliderGreenDone || !_sliderRedDone)
                                    {
                                        this.CreateCustomColor();
                                        // RepeatInteraction keeps the activity on interaction 2,
                                        // so this same step runs again on the next call.
                                        StateManager.RepeatInteraction();
                                        break;
                                    }
                                }
                                _automation.State++;
                                break;
                            case (int)Derived_Implementation_State1.ClickSwatches:
                                //click the swatch of the current color
                                _logger.Info("Derived 2 interaction 3");
                                // Two-phase click. The first call presses on the swatch and holds,
                                // and a later call that finds a click in progress releases it and
                                // sets _done. The custom color has no swatch, so it is done at
                                // once.
                                if (_currentColor != "custom")
                                {
                                    _logger.Info("@@@@ DEBUG @@@@ - Before Clicking Swatch _colorSwatchesEventsAdded = (" + _colorSwatchesEventsAdded + ")   " + DateTime.Now.Millisecond);
                                    // This lookup throws for any key not added by AddSwatches. The
                                    // check above keeps "custom" away from it.
                                    currentSwatch = _swatchGraphic[_currentColor];

                                    if (!_automation.Controller.IsProcessingClick)
                                    {
                                        if (!_colorSwatchesEventsAdded)
                                        {
                                            _colorSwatchesEventsAdded = true;
                                            _logger.Info("@@@@ DEBUG @@@@ - Initial Clicking Swatch " + DateTime.Now.Millisecond);
                                            _automation.Controller.ClickOnSprite(currentSwatch, true);
                                        }
                                    }
                                    else
                                    {
                                        _logger.Info("@@@@ DEBUG @@@@ - Releasing Mouse " + DateTime.Now.Millisecond);
                                        _automation.Controller.ReleaseMouseButton(0, false);
                                        _done = true;
                                    }
                                }
                                else
                                {
                                    _done = true;
                                }
                                // Repeats until the release has happened. Without the repeat, the
                                // next call would move on to painting with the button still held.
                                if (!_done)
                                {
                                    StateManager.RepeatInteraction();
                                    break;
                                }
                                _automation.State++;
                                break;
                            case (int)Derived_Implementation_State1.StartPuzzle:
                                //click starting point and paint a line until it reaches the ending point
                                _logger.Info("Derived 2 interaction 4");
                                // Number of brush-wide lines that fit the image height. For
                                // example, a height of 400 and a brush radius of 10 give 400 / 20
                                // = 20.
                                double lines = Math.Round((CurrentImage.Height / (CurrentImage.BrushRadius * 2)));

                                // The counter runs from 0 up to and including the line count. Past
                                // that, painting is skipped and the step advances.
                                if (_numOfLinesPainted <= lines)
                                {
                                    if (!_testFinished)
                                    {
                                        if (!_started)
                                        {
                                            // For the first line, the counter is set to 0.5 only
                                            // while the press point is computed, which moves it
                                            // down by half a line spacing, and then restored to 0.
                                            // With radius 10 the spacing is 2*10 - 10/2 = 15, so
                                            // the first press is 7.5 units in.
                                            if (_numOfLinesPainted == 0)
                                            {
                                                _numOfLinesPainted = 0.5f;
                                            }
                                            // A second press offset of 3% of the image width, for
                                            // example 15 for a width of 500.
                                            float offsety = Convert.ToSingle(CurrentImage.Width * .03);
                                            _startingPoint = _automation.Controller.ClickOnSprite(CurrentImage, false, 0, offsety, _numOfLinesPainted * (CurrentImage.BrushRadius * 2 - CurrentImage.BrushRadius/2));
                                            if (_numOfLinesPainted == 0.5f)
                                            {
                                                _numOfLinesPainted = 0;
                                            }
                                            _started = true;
                                            _logger.Info("Starting point is " + _startingPoint);
                                            // The stroke runs horizontally for one full image
                                            // width from the press point.
                                            _endingPoint = _startingPoint.Add(new Point(CurrentImage.Width, 0));
                                            int offset = CurrentImage.DrawingTextureHeight - (int)CurrentImage.Height;
                                            // Converts the press point to drawing-texture pixels:
                                            // X relative to the image, and Y flipped to count from
                                            // the bottom, plus the texture's extra height. With
                                            // height 400, texture height 512 (offset 112) and a
                                            // press 7.5 below the image's Y, Y = 400 - 7.5 + 112 =
                                            // 504.5, rounded to 504.
                                            _testPoint = new Point(Math.Round(_startingPoint.X - CurrentImage.X), Math.Round((CurrentImage.Height - (_startingPoint.Y - CurrentImage.Y)) + offset));
                                            ShowPointInfo(offset, CurrentImage);
                                            if (_debug)
                                            {
                                                _logger.Info("@@@@ DEBUG @@@@ CurrentImage Point: " + CurrentImage.Location);
                                                _logger.Info("@@@@ DEBUG @@@@ Starting Point: " + _startingPoint);
                                                _logger.Info("@@@@ DEBUG @@@@ Ending Point: " + _endingPoint);
                                                _logger.Info("@@@@ DEBUG @@@@ Test Point: " + _testPoint);
                                            }
                                        }
                                        else
                                        {
                                            // Each call moves the held press 10 units toward the
                                            // end point. Only on arrival is the button released
                                            // and the painted pixel checked.
                                            if (this.WalkSprite(ref _startingPoint, _endingPoint, 10))
                                            {
                                                _automation.Controller.ReleaseMouseButton(0, false);
                                                // Compares the pixel at _testPoint, where the stroke
                                                // began, with the expected color for _currentColor,
                                                // then moves on to the eraser step.
                                                this.VerifyColor(_swatchColor[_currentColor]);
                                                _testFinished = true;
                                                _automation.State++;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Reached only when painting is re-entered with
                                        // _testFinished still set. It clears the flags and counts
                                        // one more line, so the next call presses a new stroke
                                        // lower down.
                                        _testFinished = false;
                                        _started = false;
                                        _numOfLinesPainted++;
                                    } 
                                }
                                else
                                {
                                    _automation.State++;
                                }
                                break;
                            case (int)Derived_Implementation_State1.Eraser:
                                //click eraser to clear canvas click anywhere on canvas to release
                                _logger.Info("Derived 2 interaction 5");
                                // The eraser is pressed once per color. Its PressBegan handler
                                // releases the button, and PressEnded sets _eraserDone, which this
                                // step polls on later calls.
                                if (!_eraserStarted)
                                {
                                    this.AddEraserEvents();
                                    _automation.Controller.ClickOnSprite(Eraser, true);
                                    _eraserStarted = true;
                                }
                                if (_eraserDone)
                                {
                                    // After erasing, the test point is expected to be fully
                                    // transparent white (alpha 0).
                                    this.VerifyColor(new Color(255, 255, 255, 0));
                                    _automation.State++;
                                }
                                break;
                            case (int)Derived_Implementation_State1.DrawingGraphicUp:
                                //click up arrow for the yellow color
                                _logger.Info("Derived 2 interaction 6");
                                // Drawing-graphic paging is only exercised while yellow is the
                                // current color. Every other color skips both arrow steps.
                                if (_currentColor == "yellow")
                                {
                                    this.AddUpArrowEvents();
                                    if (!_arrowStarted)
                                    {
                                        // Remembers the image before the arrow press so
                                        // VerifyCurrentImageName can check that the arrow replaced
                                        // it.
                                        _previousGraphic = CurrentImage;
                                        _automation.Controller.ClickOnSprite(ArrowUpGraphic, true);
                                        _arrowStarted = true;
                                    }
                                    if (_arrowDone)
                                    {
                                        // Once the arrow press has ended, the thumbnail at
                                        // position 0 is clicked. The image name is checked after
                                        // that thumbnail's own press ends.
                                        this.ClickDrawingGraphicThumbNail();
                                        if (_thumbEnded)
                                        {
                                            this.VerifyCurrentImageName();
                                            // Clears the arrow and thumbnail flags so the
                                            // down-arrow step starts from a fresh press.
                                            _arrowDone = false;
                                            _arrowStarted = false;
                                            _thumbEnded = false;
                                            _thumbStarted = false;
                                            _automation.State++;
                                        }
                                    }
                                }
                                else
                                {
                                    _automation.State++;
                                }
                                break;
                            case (int)Derived_Implementation_State1.DrawingGraphicDown:
                                //click down arrow for the yellow color
                                _logger.Info("Derived 2 interaction 7");
                                if (_currentColor == "yellow")
                                {
                                    if (!_arrowStarted)
                                    {
                                        this.AddDownArrowEvents();
                                        // Presses the down arrow only while fewer than
                                        // DOWN_PRESSES presses have begun. The PressEnded handler
                                        // clears _arrowStarted when more presses are still needed.
                                        if (_numOfPresses < DOWN_PRESSES)
                                        {
                                            _previousGraphic = CurrentImage;
                                            _automation.Controller.ClickOnSprite(ArrowDownGraphic, true);
                                            _arrowStarted = true;
                                        }
                                    }
                                    // Both conditions are required: the last press must have ended
                                    // and the press count must have reached DOWN_PRESSES.
                                    if (_arrowDone && _numOfPresses == DOWN_PRESSES)
                                    {
                                        this.ClickDrawingGraphicThumbNail();
                                        if (_thumbEnded)
                                        {
                                            this.VerifyCurrentImageName();
                                            _automation.State++;
                                        }
                                    }
                                }
                                else
                                {
                                    _automation.State++;
                                }
                                break;
                            case (int)Derived_Implementation_State1.TestFinished:
                                // After the twelfth color, the run is finalized. Otherwise the
                                // step counter returns to Initialize with _moveToNextColor set, so
                                // the next color is chosen.
                                if (iColor == 12)
                                {
                                    //send the verification information so we only send it once
                                    if (!_infoSent)
                                    {
                                        // The end-of-run flow check can clear _passed even if
                                        // every color check passed.
                                        _passed = _automation.VerifyFlowAtEnd(_passed);
                                        _logger.Info("Derived 2 interaction 8");
                                        _logger.Info("<<<<<<<<<<<<<<Test ends with as a " + _passed);
                                        _infoSent = true;
                                    }
                                    if (!_posted)
                                    {
                                        _automation.PostFinalResult(_passed);    
                                        _posted = true;
                                    }
                                    // Runs on every call that reaches this branch. The flags above
                                    // keep the verification and posting to one time each.
                                    _automation.AutomationLetsGo(this);
                                }
                                else
                                {
                                    _automation.State = 1;
                                    _moveToNextColor = true;
                                }
                                break;
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                FailScriptTest(ex);
            }
        }

        private void SetColor()
        {
            // Fixed run order: 1 is the slider-made custom color, and 2 to 12 are the eleven
            // swatch names used as keys in both dictionaries. An index outside 1 to 12 leaves
            // _currentColor unchanged.
            if (iColor == 1)
            {
                _currentColor = "custom";
            }
            else if (iColor == 2)
            {
                _currentColor = "black";
            }
            else if (iColor == 3)
            {
                _currentColor = "gray";
            }
            else if (iColor == 4)
            {
                _currentColor = "white";
            }
            else if (iColor == 5)
            {
                _currentColor = "brown";
            }
            else if (iColor == 6)
            {
                _currentColor = "purple";
            }
            else if (iColor == 7)
            {
                _currentColor = "blue";
            }
            else if (iColor == 8)
            {
                _currentColor = "green";
            }
            else if (iColor == 9)
            {
                _currentColor = "yellow";
            }
            else if (iColor == 10)
            {
                _currentColor = "orange";
            }
            else if (iColor == 11)
            {
                _currentColor = "pink";
            }
            else if (iColor == 12)
            {
                _currentColor = "red";
            }

        }

        private void FailTest(Exception ex)
        {
            // Logs the state and interaction of the failing call, then posts a failed result.
            // _letsGo makes the next state call end the activity.
            _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, ex.Message));
            _logger.Error(ex.StackTrace);
            _automation.PostFinalResult(false);
            _letsGo = true;
        }

        private void FailScriptTest(Exception ex)
        {
            // The placeholders are out of order on purpose: {3} takes the automation step and {2}
            // the exception message, matching the argument order below.
            _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                             StateManager.State, StateManager.Interaction, ex.Message, _automation.State));
            _logger.Error(ex.StackTrace);
            _automation.PostFinalResult(false);
            _letsGo = true;
        }

        /// <summary>
        /// Put all Swatches sprites into a dictionary.
        /// </summary>
        private void AddSwatches()
        {
            // These keys must match the _swatchColor keys and the names SetColor produces, because
            // the swatch step looks up sprites by _currentColor.
            _swatchGraphic.Add("black", SwatchBlack);
            _swatchGraphic.Add("blue", SwatchBlue);
            _swatchGraphic.Add("brown", SwatchBrown);
            _swatchGraphic.Add("gray", SwatchGray);
            _swatchGraphic.Add("green", SwatchGreen);
            _swatchGraphic.Add("orange", SwatchOrange);
            _swatchGraphic.Add("pink", SwatchPink);
            _swatchGraphic.Add("purple", SwatchPurple);
            _swatchGraphic.Add("red", SwatchRed);
            _swatchGraphic.Add("white", SwatchWhite);
            _swatchGraphic.Add("yellow", SwatchYellow);

            _addedSwatches = true;
        }

        /// <summary>
        /// Verify the current image name has changed.
        /// </summary>
        private void VerifyCurrentImageName()
        {
            // Compares media names rather than object references, so the check fails whenever the
            // shown graphic's name is unchanged after the arrow and thumbnail presses.
            if (CurrentImage.MediaName == _previousGraphic.MediaName)
            {
                _logger.Error("Arrow didn't change current graphic from " + _previousGraphic.MediaName + ".");
                _passed = false;
            }
            else
            {
                _logger.Info("Graphic changed from " + _previousGraphic.MediaName + " to " + CurrentImage.MediaName);
            }
        }

        /// <summary>
        /// Add an event to the thumb nail to make sure it was clicked, then click it.
        /// </summary>
        private void ClickDrawingGraphicThumbNail()
        {
            // Runs once per press, guarded by _thumbStarted. It attaches handlers to every
            // thumbnail whose "Position" variable is 0, then presses and holds on it.
            if (!_thumbStarted)
            {
                foreach (IGraphic grap in Thumbnails)
                {
                    int pos = (int)grap.Vars["Position"];
                    if (pos == 0)
                    {
                        // Releases the held button as soon as the press registers, so PressEnded
                        // can fire.
                        grap.PressBegan += (param0, param1) => 
                        {
                            if (_automation.Controller.IsProcessingClick)
                            {
                                _automation.Controller.ReleaseMouseButton();
                            }    
                        };
                        grap.PressEnded += (param0, param1) => _thumbEnded = true;
                        _automation.Controller.ClickOnSprite(grap, true);
                        _thumbStarted = true;
                    }
                }
            }
        }

        /// <summary>
        /// Add Verification events to the Down Arrow button when it is clicked.
        /// 1. Verify that the arrow was pressed.
        /// 2. Verify that it's done.
        /// </summary>
        private void AddDownArrowEvents()
        {
            // Attached once per color. PressBegan counts presses and releases the held button, and
            // PressEnded decides whether another press is needed.
            if (!_arrowDownEventsAdded)
            {
                ArrowDownGraphic.PressBegan += (param0, param1) => 
                    { 
                        _numOfPresses++; 
                        if (_automation.Controller.IsProcessingClick)
                        {
                            _automation.Controller.ReleaseMouseButton();                                
                        } 
                    };
                ArrowDownGraphic.PressEnded += (param0, param1) =>
                    { 
                        // With DOWN_PRESSES at 1, the first press already reaches the limit, so
                        // this branch marks the arrow done.
                        if (_numOfPresses < DOWN_PRESSES)
                        {
                            _arrowStarted = false;
                            _arrowDone = false;
                        }
                        else
                        {
                            _arrowDone = true;
                        }
                    };
                _arrowDownEventsAdded = true;
            }
        }

        /// <summary>
        /// Add Verification events to the Up Arrow button when it is clicked.
        /// 1. Verify that the arrow was pressed.
        /// 2. Verify that it's done.
        /// </summary>
        private void AddUpArrowEvents()
        {
            if (!_arrowUpEventsAdded)
            {
                // PressBegan releases the held button only if a scripted click is in progress.
                // PressEnded is what the up-arrow step polls through _arrowDone.
                ArrowUpGraphic.PressBegan += (param0, param1) => 
                { 
                    if (_automation.Controller.IsProcessingClick)
                    {
                        _automation.Controller.ReleaseMouseButton(); 
                    }
                };
                ArrowUpGraphic.PressEnded += (param0, param1) => _arrowDone = true;
                _arrowUpEventsAdded = true;
            }
        }

        /// <summary>
        /// Add Verification events to the Eraser button when it is clicked.
        /// 1. Verify that the eraser was pressed.
        /// 2. Verify that it's done.
        /// </summary>
        private void AddEraserEvents()
        {
            if (!_eraserEventsAdded)
            {
                Eraser.PressEnded += (param0, param1) => _eraserDone = true;
                // The button is released only on the first press of the current color.
                // _eventClicked is reset in Initialize, so each color's eraser press is released
                // once.
                Eraser.PressBegan += (param0, param1) => { if (!_eventClicked) { _automation.Controller.ReleaseMouseButton(); } _eventClicked = true; };
                _eraserEventsAdded = true;
            }
        }

        /// <summary>
        /// Verify the color is correct at the current test point.
        /// </summary>
        /// <param name="expectedColor">the expected color</param>
        private void VerifyColor(Color expectedColor)
        {
            // Reads the drawable surface at the texture coordinates stored in _testPoint, computed
            // when the current stroke began.
            Color value = CurrentImage.GetDrawableSurfacePixel(_testPoint);
            int offset = (CurrentImage.DrawingTextureHeight - (int)CurrentImage.Height);
            this.ShowPointInfo(offset, CurrentImage);
            // A mismatch only logs and clears _passed. The run continues, and the result is
            // reported at the end.
            if (ColorsAreNearlyEqual(value, expectedColor))
            {
                //Valid color found
                _logger.Info("******* Automation passed - color on image verified *******");
                _logger.Info("******* Current color of image is R " + value.R + " G " + value.G + " B " + value.B);
                _logger.Info("******* Current color of image is R " + expectedColor.R + " G " + expectedColor.G + " B " + expectedColor.B);
            }
            else
            {
                _logger.Info("******* Color expected is R " + expectedColor.R + " G " + expectedColor.G + " B " + expectedColor.B);
                _logger.Info("******* Actual color is R " + value.R + " G " + value.G + " B " + value.B);
                _logger.Error("******* Automation failed - color on image not verified for color: " + _currentColor + " *******");
                _passed = false;
            }
        }

        private void ShowPointInfo(int offset, IDrawableGraphic drawableGraphic)
        {
            // Logs the points and image measurements used to derive _testPoint, for tracing a
            // color mismatch back to its coordinates.
            _logger.Info("Ending point is " + _endingPoint);
            _logger.Info("TestPoint is " + _testPoint);
            _logger.Info("CurrentImage height " + CurrentImage.Height + " Width " + CurrentImage.Width + " Location " + CurrentImage.Location);
            _logger.Info("Drawing Texture height " + drawableGraphic.Height + " Width " + drawableGraphic.Width);
            _logger.Info("Offset is " + offset);
            _logger.Info("Brush radius is " + CurrentImage.BrushRadius);   
        }

        /// <summary>
        /// Create a Color from the Sliders and drag it onto the Swatches menu.
        /// </summary>
        private void CreateCustomColor()
        {
            IGraphic slider;
            // Each call either starts one slider drag or continues it. The slider's PressBegan and
            // PressEnded handlers switch _started, which selects the branch on the next call.
            if (!_started)
            {
                // Sliders are dragged strictly in red, green, blue order. Each target is the
                // custom value at the slider's mid-height, and each slider gets a handler that
                // sets its done flag when released.
                if (!_sliderRedDone)
                {
                    slider = SliderRed;
                    _swatchEnd = new Point(_customRed, slider.Y + (slider.Height / 2));
                    slider.PressEnded += (param0, param1) => _sliderRedDone = true;
                }
                else if (!_sliderGreenDone && _sliderRedDone)
                {
                    slider = SliderGreen;
                    _swatchEnd = new Point(_customGreen, slider.Y + (slider.Height / 2));
                    slider.PressEnded += (param0, param1) => _sliderGreenDone = true;
                }
                else if (!_sliderBlueDone && _sliderGreenDone)
                {
                    slider = SliderBlue;
                    _swatchEnd = new Point(_customBlue, slider.Y + (slider.Height / 2));
                    slider.PressEnded += (param0, param1) => _sliderBlueDone = true;
                }
                else
                {
                    // Fallback when all three sliders are done; ClickSliders stops calling this
                    // method before that point is reached.
                    slider = SliderBlue;
                }
                slider.PressEnded += (param0, param1) => _started = false;
                slider.PressBegan += (param0, param1) => _started = true;
                // The drag starts at the slider sprite's own X and walks horizontally toward the
                // target value.
                _swatchStart = new Point(slider.Location.X, slider.Y + (slider.Height / 2));
                // Added only once, on the first call, while the red slider is selected. The
                // expected custom color subtracts half that slider's width from each target value
                // before conversion.
                if (!_swatchColor.ContainsKey("custom"))
                    _swatchColor.Add("custom", SlidersToColors(_customRed - (slider.Width / 2), _customGreen - (slider.Width / 2), _customBlue - (slider.Width / 2)));

                _automation.Controller.ClickOnSprite(slider, true);
            }
            else
            {
                // Moves the held press 2 units per call. Once it arrives, the release fires
                // PressEnded, which marks the slider done and clears _started.
                if (this.WalkSprite(ref _swatchStart, _swatchEnd, 2))
                {
                    _automation.Controller.ReleaseMouseButton(0, false);
                }
            }
        }

        /// <summary>
        /// Make sure all the colors given are within a certain threshold of each other and then return true.
        /// </summary>
        /// <param name="c1">First color</param>
        /// <param name="c2">Second color</param>
        /// <returns>Whether the two colors colors are close enough in value to be considered equal</returns>
        private static bool ColorsAreNearlyEqual(Color c1, Color c2)
        {
            // Each channel, alpha included, may differ by at most 4. For example, (200,100,50,255)
            // against (203,96,50,255) passes with differences 3 and 4, while a difference of 5 in
            // any channel fails.
            if (Math.Abs(c1.R - c2.R) > 4) return false;
            if (Math.Abs(c1.G - c2.G) > 4) return false;
            if (Math.Abs(c1.B - c2.B) > 4) return false;
            if (Math.Abs(c1.A - c2.A) > 4) return false;
            return true;
        }

        /// <summary>
        /// Verify pressend on the current interaction.
        /// </summary>
        /// <param name="sender">Sprite</param>
        /// <param name="pressEventArgs">PressEvent started</param>
        private void GraphicOnPressEnded(object sender, PressEventArgs pressEventArgs)
        {
            ((IGraphic)sender).PressEnded -= GraphicOnPressEnded;
            _done = true;
        }

        /// <summary>
        /// Verify that the sprite got clicked.
        /// </summary>
        /// <param name="sender">Sprite</param>
        /// <param name="pressEventArgs">PressEvent ended</param>
        private void GraphicOnPressBegan(object sender, PressEventArgs pressEventArgs)
        {
            ((IGraphic)sender).PressBegan -= GraphicOnPressBegan;
            if (_automation.Controller.IsProcessingClick)
            {
                _automation.Controller.ReleaseMouseButton();
            }
        }

        /// <summary>
        /// Takes the sprite from one point to the end point and returns true when it gets there.
        /// </summary>
        /// <param name="begin">starting point</param>
        /// <param name="end">ending point</param>
        /// <param name="step">number of steps/points taken in a given dirrection</param>
        /// <returns>true if within a certain threshold of the end point</returns>
        private bool WalkSprite(ref Point begin, Point end, float step = 2)
        {
            // Passes the point by reference so the controller's progress is stored back into the
            // caller's field, letting the next call resume from there.
            return _automation.Controller.WalkToPoint(ref begin, end, step, true);
        }

        public void CheckLetsGo()
        {
            // Public entry that ends the activity once a failure has set _letsGo; both state
            // methods call it first.
            if (_letsGo) LetsGo();
        }

        /// <summary>
        /// Converts slider values to colors.
        /// </summary>
        /// <param name="r">red value</param>
        /// <param name="g">green value</param>
        /// <param name="b">blue value</param>
        /// <returns></returns>
        private Color SlidersToColors(double r, double g, double b)
        {
            // Each slider value goes through the base activity's ConvertSliderPositionToRGB, then
            // Convert.ToInt32, which rounds halves to even, before building an opaque
            // three-channel Color.
            return new Color((Convert.ToInt32(ConvertSliderPositionToRGB(r))),
                                            (Convert.ToInt32(ConvertSliderPositionToRGB(g))),
                                            (Convert.ToInt32(ConvertSliderPositionToRGB(b))));
        }
    }
}
