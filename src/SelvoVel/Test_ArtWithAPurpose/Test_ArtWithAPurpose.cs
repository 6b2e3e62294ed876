/*
 * Automated test of the ArtWithAPurpose painting activity: it runs the base activity's states and
 * then drives the UI with scripted mouse input, checking what the activity draws. The constructor
 * builds a table of expected colors from slider positions and registers flow checkpoints for
 * states 1 and 2. State 1 fills the swatch lookup. State 2's interaction 2 then runs a sub-step
 * machine (_automation.State 1 to 8) once per color. Each round picks a color, sets it with the
 * sliders or a swatch, paints a stroke and checks a pixel, erases and checks again, and for black
 * also tests the arrows and thumbnail. Most progress comes from boolean fields that the sprite
 * PressBegan/PressEnded handlers set and that later passes of the same interaction poll. The
 * overall verdict gathers in _passed and is posted once after the twelfth color.
 */
using System;
using System.Collections.Generic;
using SelvoVel.ArtWithAPurpose;
using ValneRex.Attributes;
using Lanvania.Automation;
using QuaviTix;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Sprites;

namespace SelvoVel.Test_ArtWithAPurpose
{
    [AutomationActivityTest]
    public class Test_ArtWithAPurpose : ArtWithAPurpose.ArtWithAPurpose
    {
        /// <summary>
        /// Number of down-arrow presses step 7 waits for before clicking the thumbnail; the
        /// PressBegan handler in AddDownArrowEvents counts them in _numOfPresses.
        /// </summary>
        private const int DOWN_PRESSES = 2;
        /// <summary>
        /// Set once the Drawing thumbnail has been clicked, so ClickDrawingGraphicThumbNail does
        /// not attach handlers or click again; _thumbEnded is set by that thumbnail's PressEnded
        /// handler.
        /// </summary>
        private bool _thumbStarted;
        private bool _thumbEnded;
        /// <summary>
        /// _arrowStarted means an arrow press was issued; _arrowDone is set from the arrow
        /// PressEnded handlers and gates the thumbnail click in steps 6 and 7.
        /// </summary>
        private bool _arrowStarted;
        private bool _arrowDone;
        /// <summary>
        /// These guards keep the arrow and eraser handlers from being attached again on every pass,
        /// but the step 1 reset clears them for each new color.
        /// </summary>
        private bool _arrowUpEventsAdded;
        private bool _arrowDownEventsAdded;
        private bool _eraserDone;
        private bool _eraserStarted;
        private bool _eraserEventsAdded;
        /// <summary>
        /// Shared by two phases: in step 4 it means a stroke has been pressed and is being walked;
        /// in CreateCustomColor the slider handlers set and clear it to mark a drag in progress.
        /// </summary>
        private bool _started;
        /// <summary>
        /// Marks that the swatch click in step 3 (or the custom color) is complete, so step 3 can
        /// advance instead of repeating.
        /// </summary>
        private bool _done;
        private bool _addedSwatches;
        /// <summary>
        /// Despite its name, this guards the single initial swatch press in step 3; the release
        /// happens on a later pass.
        /// </summary>
        private bool _colorSwatchesEventsAdded;
        /// <summary>
        /// Set by each slider's PressEnded handler; step 2 repeats CreateCustomColor until all
        /// three are true.
        /// </summary>
        private bool _sliderRedDone;
        private bool _sliderGreenDone;
        private bool _sliderBlueDone;
        /// <summary>
        /// Set after a stroke is verified. Step 1 does not reset it, so on the next color's first
        /// visit to step 4 it is cleared and the row index is advanced before painting.
        /// </summary>
        private bool _testFinished;
        private bool _infoSent;
        private bool _letsGo ;
        /// <summary>
        /// Overall verdict. It starts true, and any failed color or image-name check sets it false;
        /// it is never set back to true afterwards.
        /// </summary>
        private bool _passed = true;
        private readonly IAutomation _automation;
        private readonly ILogger _logger;
        private Point _startingPoint;
        private Point _endingPoint;
        /// <summary>
        /// Drag start and target for the slider being moved while the custom color is built; they
        /// are reset to the origin at each new color.
        /// </summary>
        private Point _swatchStart;
        private Point _swatchEnd;
        /// <summary>
        /// Expected paint colors keyed by swatch name; CreateCustomColor adds a "custom" entry the
        /// first time it runs.
        /// </summary>
        private Dictionary<string, Color> _swatchColor; 
        private Dictionary<string, IGraphic> _swatchGraphic;
        private string _currentColor;
        /// <summary>
        /// Absolute x targets for the red, green and blue slider drags, set at each new color.
        /// </summary>
        private double _customRed;
        private double _customGreen;
        private double _customBlue;
        /// <summary>
        /// Pixel coordinate in drawing-texture space, with y flipped, read back by VerifyColor; it
        /// is computed from the stroke's start point in step 4.
        /// </summary>
        private Point _testPoint;
        private IGraphic _previousGraphic;
        private int _numOfPresses;
        /// <summary>
        /// Color round counter: 0 before the first round, then 1 to 12 as mapped by SetColor; step
        /// 8 ends the test when it is 12.
        /// </summary>
        private int iColor;
        private bool _debug = false;
        /// <summary>
        /// True when step 1 should advance to the next color and reset all per-color state; it is
        /// set by the constructor and by step 8.
        /// </summary>
        private bool _moveToNextColor;
        private bool _eventClicked;
        private bool _mouseClickedAlready;
        private bool _posted = false;
        /// <summary>
        /// Row index of the next stroke. It is a float so it can briefly hold 0.5 when the first
        /// row is placed.
        /// </summary>
        private float _numOfLinesPainted;
        private int _currentInteraction = -1;

        public Test_ArtWithAPurpose(ActivityDependencies dependencies, IAutomation automation): base(dependencies)
        {
            _automation = automation;
            // Registers this activity with the automation object before the logger is taken and
            // before any controller use below.
            _automation.SetupAutomation(this, true);
            _logger = dependencies.Logger;

            // With _debug on, a grid and a mouse-position indicator are drawn to help follow the
            // scripted input.
            if (_debug)
            {
                _automation.Controller.CreateGrid(this);
                _automation.Controller.CreateMouseIndicator(this);
            }

            _passed = true;
            _moveToNextColor = true;
            // Expected colors are given as slider positions and converted by the same mapping the
            // activity uses. For example, gray sets every channel to the slider midpoint, and
            // brown sets green to the quarter point; with SliderMin 0 and SliderMax 200, those
            // positions are 100 and 50.
            _swatchColor = new Dictionary<string, Color>
            {
                {"black", SlidersToColors(SliderMin, SliderMin, SliderMin)},
                {"blue", SlidersToColors(SliderMin, SliderMin, SliderMax)},
                {"brown", SlidersToColors((SliderMax + SliderMin)/2, (SliderMax - SliderMin)*0.25 + SliderMin, SliderMin)}, 
                {"gray", SlidersToColors((SliderMax + SliderMin)/2, (SliderMax + SliderMin)/2, (SliderMax + SliderMin)/2)},
                {"green", SlidersToColors(SliderMin, SliderMax, SliderMin)},
                {"orange", SlidersToColors(SliderMax, (SliderMax + SliderMin)/2, SliderMin)},
                {"pink", SlidersToColors(SliderMax, (SliderMax - SliderMin)*0.25 + SliderMin, (SliderMax + SliderMin)/2)},
                {"purple", SlidersToColors((SliderMax - SliderMin)*0.75 + SliderMin, (SliderMax - SliderMin)*0.25 + SliderMin, SliderMax)}, 
                {"red", SlidersToColors(SliderMax, SliderMin, SliderMin)},
                {"white", SlidersToColors(SliderMax, SliderMax, SliderMax)},
                {"yellow", SlidersToColors(SliderMax, SliderMax, SliderMin)} 
            };
            _swatchGraphic = new Dictionary<string, IGraphic>();
            // string.Format yields the keys "1.0" and "2.0", one for interaction 0 of each state,
            // where VerifyFlow is called. Both start false, and VerifyFlowAtEnd reads the flow in
            // step 8.
            _automation.Flow.Add(string.Format("{0}.0", 1), false);
            _automation.Flow.Add(string.Format("{0}.0", 2), false);
        }

        /// <summary>
        /// Runs the base state 1, then on interaction 0 records the flow checkpoint, starts the
        /// color script at sub-step 1 and fills the swatch lookup. When the automation signals the
        /// end, it calls LetsGo instead. Errors from the base activity and from the automation code
        /// are logged separately, so a failure in the base does not skip the scripted part.
        /// </summary>
        [State(1)]
        public new void State1_InitializationAndTutorial()
        {
            if (_automation.CheckToEndActivity()) LetsGo();
            else
            {
                try
                {
                    // The interaction is read before the base runs, so the switch acts on the
                    // interaction this call began in even if the base moves StateManager on.
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.State1_InitializationAndTutorial();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            _automation.State = 1;
                            // Dictionary.Add throws on a duplicate key, so the swatches are
                            // registered only on the first pass through this case.
                            if (!_addedSwatches) AddSwatches(); 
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
        /// Runs the base state 2, then on interaction 2 advances the per-color script one slice at
        /// a time. Each slice either increments _automation.State or waits for a flag that a sprite
        /// event handler will set. Base and automation exceptions are logged separately, as in
        /// state 1.
        /// </summary>
        [State(2)]
        public new void State2_GameLoop()
        {
            if (_automation.CheckToEndActivity()) LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.State2_GameLoop();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        // Sub-steps: 1 picks and resets a color, 2 builds the custom color, 3
                        // clicks the swatch, 4 paints and verifies a stroke, 5 erases and
                        // verifies, 6 and 7 test the arrows (black only), and 8 finishes or loops
                        // back to 1.
                        case 2:
                            switch (_automation.State)
                            {
                                case 1:
                                    _logger.Info("Derived 2 interaction 1");
                                    // The reset block runs only when step 8 (or the constructor)
                                    // has asked for the next color, and iColor never goes past 12.
                                    if (iColor <= 12) // Set color of the paint brush
                                    {
                                        if (_moveToNextColor)
                                        {
                                            iColor++;
                                            SetColor();
                                            _logger.Info("Color set to " + _currentColor);
                                            _started = false;
                                            _done = false;
                                            _numOfLinesPainted = 0;
                                            _numOfPresses = 0;
                                            _swatchStart = new Point(0, 0);
                                            _swatchEnd = new Point(0, 0);
                                            // Custom slider targets sit at 15%, 60% and 85% of the
                                            // slider range. With SliderMin 0 and SliderMax 100,
                                            // they are x = 15, 60 and 85.
                                            _customRed = (SliderMax - SliderMin) * 0.15 + SliderMin;
                                            _customGreen = (SliderMax - SliderMin) * 0.6 + SliderMin;
                                            _customBlue = (SliderMax - SliderMin) * 0.85 + SliderMin;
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
                                            _mouseClickedAlready = false;
                                            _sliderRedDone = false;
                                            _sliderGreenDone = false;
                                            _sliderBlueDone = false;
                                        }
                                    }
                                    _automation.State++;
                                    break;
                                case 2:
                                    _logger.Info("Derived 2 interaction 2");
                                    // The custom color has no swatch; it is built here by dragging
                                    // the three sliders, and every other color skips this step.
                                    if (_currentColor != "custom") _automation.State++; // Custom color = create the color in this state
                                    else
                                    {
                                        if (!_sliderBlueDone || !_sliderGreenDone || !_sliderRedDone)
                                        {
                                            CreateCustomColor();
                                            // The interaction is re-entered so CreateCustomColor
                                            // can continue the drag until all three slider
                                            // handlers have fired.
                                            StateManager.RepeatInteraction();
                                        }
                                        else _automation.State++;
                                    }
                                    break;
                                case 3:
                                    _logger.Info("Derived 2 interaction 3");
                                    if (_currentColor != "custom")
                                    {
                                        _logger.Info("@@@@ DEBUG @@@@ - Before Clicking Swatch _colorSwatchesEventsAdded = (" + _colorSwatchesEventsAdded +
                                            ")   " + DateTime.Now.Millisecond);
                                        // The indexer throws if state 1 has not filled the swatch
                                        // lookup; the outer catch logs that as an automation
                                        // error.
                                        var graphic = _swatchGraphic[_currentColor];
                                        // The swatch click takes two phases. First, while no click
                                        // is in progress, the swatch is pressed once; on a later
                                        // pass, while the controller still reports the click as in
                                        // progress, the button is released and the step marked
                                        // done.
                                        if (!_automation.Controller.IsProcessingClick)
                                        {
                                            if (!_colorSwatchesEventsAdded) 
                                            {
                                                    _colorSwatchesEventsAdded = true;
                                                    _logger.Info("@@@@ DEBUG @@@@ - Initial Clicking Swatch " + DateTime.Now.Millisecond);
                                                    _automation.Controller.ClickOnSprite(graphic);
                                            }
                                        }
                                        else
                                        {
                                            _logger.Info("@@@@ DEBUG @@@@ - Releasing Mouse " + DateTime.Now.Millisecond);
                                            _logger.Info("@@@@ DEBUG @@@@ - Releasing Mouse CASE 3 (Derived from 2.2)");
                                            _automation.Controller.ReleaseMouseButton();
                                            _done = true;
                                        }
                                    }
                                    else _done = true;
                                    if (!_done) StateManager.RepeatInteraction();
                                    else _automation.State++;
                                    break;
                                case 4:
                                    _logger.Info("Derived 2 interaction 4");
                                    // Rows are spaced by brush diameter; for example, a height of
                                    // 300 with a radius of 10 gives 15. The row index is allowed
                                    // up to and including this count, and one row is painted per
                                    // visit.
                                    var numOfLines = Math.Round(CurrentImage.Height / (CurrentImage.BrushRadius * 2));
                                    if (_numOfLinesPainted <= numOfLines)
                                    {
                                        if (!_testFinished)
                                        {
                                            if (!_started)
                                            {
                                                // Row 0 would put the press on the image's top
                                                // offset line, so 0.5 is used for the y calculation
                                                // only and then put back. With radius 10, the offset
                                                // is 0.5 × (20 − 5) = 7.5.
                                                if (_numOfLinesPainted == 0) _numOfLinesPainted = 0.5f;
                                                // The image is pressed at 3% of its width and at the
                                                // row's y offset, and the returned screen point
                                                // becomes the stroke start; the button stays down
                                                // until the walk below ends.
                                                _startingPoint =_automation.Controller.ClickOnSprite(CurrentImage, false, 0,
                                                    Convert.ToSingle(CurrentImage.Width * 0.03), _numOfLinesPainted * (CurrentImage.BrushRadius * 2 - CurrentImage.BrushRadius/2));
                                                if (_numOfLinesPainted == 0.5f) _numOfLinesPainted = 0;
                                                _started = true;
                                                _logger.Info("Starting point is " + _startingPoint);
                                                // The stroke target is one full image width to the
                                                // right of the start, on the same row.
                                                _endingPoint = _startingPoint.Add(new Point(CurrentImage.Width ,0));
                                                // The screen point is converted to texture space: x
                                                // is taken relative to the image, and y is flipped
                                                // and shifted by the gap between texture and display
                                                // height. For example, with the image at Y 100,
                                                // height 300 and texture 512, the offset is 212, so
                                                // Y 107.5 gives 300 − 7.5 + 212 = 504.5, which
                                                // Math.Round takes to 504.
                                                var offset = CurrentImage.DrawingTextureHeight - (int)CurrentImage.Height;
                                                _testPoint = new Point(Math.Round(_startingPoint.X - CurrentImage.X),
                                                    Math.Round(CurrentImage.Height - (_startingPoint.Y - CurrentImage.Y) + offset));
                                                ShowPointInfo(offset, CurrentImage);
                                                if (_debug)
                                                {
                                                    _logger.Info(string.Format("@@@@ DEBUG @@@@ CurrentImage Point: {0}", CurrentImage.Location));
                                                     _logger.Info(string.Format("@@@@ DEBUG @@@@ Starting Point: {0}", _startingPoint));
                                                    _logger.Info(string.Format("@@@@ DEBUG @@@@ Ending Point: {0}", _endingPoint));
                                                    _logger.Info(string.Format("@@@@ DEBUG @@@@ Test Point: {0}", _testPoint));
                                                }
                                            }
                                            else
                                            {
                                                // Each pass moves the pointer 10 units toward the
                                                // end point through the ref argument. When the walk
                                                // reports arrival, the stroke is released and the
                                                // pixel under its start point is checked.
                                                if (WalkSprite(ref _startingPoint, _endingPoint, 10))
                                                {
                                                _logger.Info("@@@@ DEBUG @@@@ - Releasing Mouse at end of walking sprite - draw line");
                                                    _automation.Controller.ReleaseMouseButton();
                                                    VerifyColor(_swatchColor[_currentColor]);
                                                    _testFinished = true;
                                                    _automation.State++;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // A previous stroke was finished, so the state is
                                            // reset and the next row is selected; the next visit
                                            // paints that row.
                                            _testFinished = false;
                                            _started = false;
                                            _numOfLinesPainted++;
                                        }
                                    }
                                    else _automation.State++;
                                    break;
                                case 5:
                                    _logger.Info("Derived 2 interaction 5");
                                    // The eraser is pressed once per color, and the step waits
                                    // until its PressEnded handler sets _eraserDone.
                                    if (!_eraserStarted)
                                    {
                                        AddEraserEvents();
                                        _automation.Controller.ClickOnSprite(Eraser);
                                        _eraserStarted = true;
                                    }
                                    if (_eraserDone)
                                    {
                                        // After erasing, the test pixel must be transparent (alpha
                                        // 0), within the ±4 per-channel tolerance of
                                        // ColorsAreNearlyEqual.
                                        VerifyColor(new Color(255, 255, 255, 0));
                                        _automation.State++;
                                    }
                                    break;
                                case 6:
                                    _logger.Info("Derived 2 interaction 6");
                                    // The arrow and thumbnail checks run only in the black round,
                                    // which is round 2 in SetColor.
                                    if (_currentColor != "black") _automation.State++;
                                    else 
                                    {
                                        AddUpArrowEvents();
                                        if (!_arrowStarted)
                                        {
                                            // The current image is kept so VerifyCurrentImageName
                                            // can confirm that the arrow changed it.
                                            _previousGraphic = CurrentImage;
                                            _automation.Controller.ClickOnSprite(ArrowUpGraphic);
                                            _arrowStarted = true;
                                        }
                                        if (_arrowDone)
                                        {
                                            // The Drawing thumbnail is clicked only once the arrow
                                            // press has ended. The name check happens after the
                                            // thumbnail's PressEnded handler fires, and the arrow
                                            // flags are then cleared so step 7 starts fresh.
                                            ClickDrawingGraphicThumbNail();
                                            _mouseClickedAlready = false;
                                            if (_thumbEnded)
                                            {
                                                VerifyCurrentImageName();
                                                _arrowDone = false;
                                                _arrowStarted = false;
                                                _thumbEnded = false;
                                                _thumbStarted = false;
                                                _automation.State++;
                                            }
                                        }
                                    }
                                    break;
                                case 7:
                                    _logger.Info("Derived 2 interaction 7");
                                    if (_currentColor != "black") _automation.State++;
                                    else
                                    {
                                        if (!_arrowStarted)
                                        {
                                            AddDownArrowEvents();
                                            // The down arrow is pressed again until the count
                                            // reaches DOWN_PRESSES. The PressEnded handler clears
                                            // _arrowStarted after each earlier press so that this
                                            // branch fires again.
                                            if (_numOfPresses < DOWN_PRESSES)
                                            {
                                                _previousGraphic = CurrentImage;
                                                _automation.Controller.ClickOnSprite(ArrowDownGraphic);
                                                _arrowStarted = true;
                                            }
                                        }
                                        if (_arrowDone && _numOfPresses == DOWN_PRESSES)
                                        {
                                            ClickDrawingGraphicThumbNail();
                                            _mouseClickedAlready = false;
                                            if (_thumbEnded)
                                            {
                                                VerifyCurrentImageName();
                                                _automation.State++;
                                            }
                                        }
                                    }
                                    break;
                                case 8:
                                    // Round 12 (red) is the last one: the flow is verified, the
                                    // result is logged and posted once, and the automation is told
                                    // to proceed. Any other round returns to step 1 with a request
                                    // for the next color.
                                    if (iColor == 12)
                                    {
                                        if (!_infoSent)
                                        {
                                            _passed = _automation.VerifyFlowAtEnd(_passed);
                                            _logger.Info("Derived 2 interaction 8");
                                            _logger.Info("<<<<<<<<<<<<<<Test ends with as a " + _passed);
                                            _infoSent = true;

                                        }
                                        if (!_posted)
                                        {
                                            // Step 8 can run more than once, so _posted keeps the
                                            // final result from being posted twice.
                                            _automation.PostFinalResult(_passed);
                                            _posted = true;
                                        }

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
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// Maps the round number to a color name, with custom first and black second, so the slider
        /// and arrow paths are covered early. Values outside 1 to 12 leave _currentColor unchanged.
        /// </summary>
        private void SetColor()
        {
            if (iColor == 1) _currentColor = "custom";
            else if (iColor == 2) _currentColor = "black";
            else if (iColor == 3) _currentColor = "gray";
            else if (iColor == 4) _currentColor = "white";
            else if (iColor == 5) _currentColor = "brown";
            else if (iColor == 6) _currentColor = "purple";
            else if (iColor == 7) _currentColor = "blue";
            else if (iColor == 8) _currentColor = "green";
            else if (iColor == 9) _currentColor = "yellow";
            else if (iColor == 10) _currentColor = "orange";
            else if (iColor == 11) _currentColor = "pink";
            else if (iColor == 12) _currentColor = "red";
        }

        /// <summary>
        /// Links each swatch name to its sprite using the same keys as _swatchColor, except
        /// "custom", so step 3 can look up the sprite to click.
        /// </summary>
        private void AddSwatches()
        {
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
        /// Fails the test when the image after the arrow and thumbnail clicks has the same
        /// MediaName as the one saved before the arrow press.
        /// </summary>
        private void VerifyCurrentImageName()
        {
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
        /// While no thumbnail click is pending, this finds each thumbnail whose Position var is 0
        /// (the drawing), attaches press handlers and clicks it. The PressBegan handler releases
        /// the mouse so the click completes. _mouseClickedAlready limits that release to one per
        /// pass, since steps 6 and 7 clear it after every call. The PressEnded handler sets
        /// _thumbEnded, which the caller polls.
        /// </summary>
        private void ClickDrawingGraphicThumbNail()
        {
            if (!_thumbStarted)
            {
                foreach (var graphic in Thumbnails)
                {
                    var position = (int) graphic.Vars["Position"];
                    if (position == 0) //Drawing
                    {
                        graphic.PressBegan += (param0, param1) =>
                        {
                            _logger.Info("@@@@ DEBUG @@@@ - Releasing Mouse in ClickDrawingGraphicThumbNail");
                            if (!_mouseClickedAlready)
                            {
                                _automation.Controller.ReleaseMouseButton();
                            }
                            _mouseClickedAlready = true;
                        };
                        graphic.PressEnded += (param0, param1) =>
                        {
                            _thumbEnded = true;
                        };
                        _automation.Controller.ClickOnSprite(graphic);
                        _thumbStarted = true;
                    }
                }
            }
        }

        /// <summary>
        /// Attaches down-arrow handlers once per color. A press counts itself and releases the
        /// mouse. On release, the step is re-armed while the count is below DOWN_PRESSES. For
        /// example, press 1 gives a count of 1 and clears _arrowStarted, and press 2 gives a count
        /// of 2 and sets _arrowDone.
        /// </summary>
        private void AddDownArrowEvents()
        {
            if (!_arrowDownEventsAdded)
            {
                ArrowDownGraphic.PressBegan += (param0, param1) =>
                {
                    _numOfPresses += 1;
                    _logger.Info("@@@@ DEBUG @@@@ - Releasing Mouse in AddDownArrowEvents");
                     _automation.Controller.ReleaseMouseButton();
                };
                ArrowDownGraphic.PressEnded += (param0, param1) =>
                {
                    if (_numOfPresses < DOWN_PRESSES)
                    {
                        _arrowStarted = false;
                        _arrowDone = false;

                    }
                    else _arrowDone = true;
                };

                _arrowDownEventsAdded = true;
            }
        }

        /// <summary>
        /// Attaches up-arrow handlers once per color: the press releases the mouse so the click
        /// completes, and the release marks the arrow step done.
        /// </summary>
        private void AddUpArrowEvents()
        {
            if (!_arrowUpEventsAdded)
            {
                ArrowUpGraphic.PressBegan += (param0, param1) =>
                {
                    _logger.Info("@@@@ DEBUG @@@@ - Releasing Mouse in AddUpArrowEvents");
                    _automation.Controller.ReleaseMouseButton();
                };

                ArrowUpGraphic.PressEnded += (param0, param1) =>
                {
                    _arrowDone = true;
                };
                _arrowUpEventsAdded = true;
            }
        }

        /// <summary>
        /// Attaches eraser handlers once per color. The first press of the round releases the
        /// mouse, and the release sets _eraserDone for step 5.
        /// </summary>
        private void AddEraserEvents()
        {
            if (!_eraserEventsAdded)
            {
                Eraser.PressEnded += (param0, param1) =>
                {
                    _eraserDone = true;
                };
                Eraser.PressBegan += (param0, param1) =>
                {
                    if (!_eventClicked) 
                    {
                        _logger.Info("@@@@ DEBUG @@@@ - Releasing Mouse in AddEraserEvents");
                        _automation.Controller.ReleaseMouseButton();
                    }
                    _eventClicked = true;
                };
                _eraserEventsAdded = true;
            }
        }

        /// <summary>
        /// Reads the drawn pixel at _testPoint, which step 4 computed, and compares it with the
        /// expected color within tolerance. A mismatch logs both colors and sets _passed to false.
        /// </summary>
        private void VerifyColor(Color expectedColor)
        {   
            Color colorInvalidCacheLocation = CurrentImage.GetDrawableSurfacePixel(_testPoint);
            ShowPointInfo(CurrentImage.DrawingTextureHeight - (int) CurrentImage.Height, CurrentImage);
            if (ColorsAreNearlyEqual(colorInvalidCacheLocation, expectedColor))
            {
                _logger.Info("******* Automation passed - color on image verified *******");
                _logger.Info("Current color of image is R " + colorInvalidCacheLocation.R + " G " + colorInvalidCacheLocation.G + " B " +
                          colorInvalidCacheLocation.B);
                _logger.Info("Current color of image is R " + expectedColor.R + " G " + expectedColor.G + " B " +
                          expectedColor.B);
            }
            else
            {
                _logger.Info("Color expected is R " + expectedColor.R + " G " + expectedColor.G + " B " +
                expectedColor.B);
                _logger.Info("Actual color is R " + colorInvalidCacheLocation.R + " G " + colorInvalidCacheLocation.G + " B " +
                          colorInvalidCacheLocation.B);
                _logger.Error("******* Automation failed - color on image not verified *******");
                _passed = false;
            }
        }

        /// <summary>
        /// Logs the stroke points, image size and location, the texture offset and the brush radius
        /// for diagnosing a wrong test pixel.
        /// </summary>
        private void ShowPointInfo(int offset, IDrawableGraphic drawableGraphic)
        {
            _logger.Info("Ending point is " + _endingPoint);
            _logger.Info("TestPoint is " + _testPoint);
            _logger.Info("CurrentImage height " + CurrentImage.Height + " Width " + CurrentImage.Width + " Location " +
            CurrentImage.Location);
            _logger.Info("Drawing Texture height " + drawableGraphic.Height + " Width " + drawableGraphic.Width);
            _logger.Info("Offset is " + offset);
            _logger.Info("Brush radius is " + CurrentImage.BrushRadius);
        }

        /// <summary>
        /// Drives one slider drag per call sequence. With no drag active, it takes the first
        /// unfinished slider in red, green, blue order, sets its target, attaches handlers and
        /// presses it; PressBegan sets _started. Later calls walk the pointer 2 units at a time
        /// toward the target and release on arrival, after which PressEnded marks that slider done
        /// and clears _started. Handlers are attached again on each new press.
        /// </summary>
        private void CreateCustomColor()
        {
            if (!_started)
            {
                IGraphic slider;
                if (!_sliderRedDone)
                {
                    slider = SliderRed;
                    // The target x is the absolute _customRed value, at the slider's vertical
                    // center, on the same line as the drag start.
                    _swatchEnd = new Point(_customRed, slider.Y + slider.Height / 2);
                     slider.PressEnded += (param0, param1) =>
                     {
                         _sliderRedDone = true;
                     };
                }
                else if (!_sliderGreenDone && _sliderRedDone)
                {
                    slider = SliderGreen;
                    _swatchEnd = new Point(_customGreen, slider.Y + slider.Height / 2);
                     slider.PressEnded += (param0, param1) =>
                     {
                         _sliderGreenDone = true;
                     };
                }
                else if (!_sliderBlueDone && _sliderGreenDone)
                {
                    slider = SliderBlue;
                    _swatchEnd = new Point(_customBlue, slider.Y + slider.Height / 2);
                     slider.PressEnded += (param0, param1) =>
                     {
                         _sliderBlueDone = true;
                     };
                }
                else slider = SliderBlue;
                slider.PressEnded += (param0, param1) =>
                {
                    _started = false;
                };
                slider.PressBegan += (param0, param1) =>
                {
                    _started = true;
                };
                _swatchStart = new Point(slider.Location.X, slider.Y + slider.Height / 2);
                // The expected custom color is computed only on the first call, while the current
                // slider is red. Each target is shifted left by half that slider's width and then
                // converted like the named colors.
                if (!_swatchColor.ContainsKey("custom")) _swatchColor.Add("custom", SlidersToColors(_customRed - slider.Width / 2, _customGreen - slider.Width / 2,
                    _customBlue - slider.Width / 2));
                _automation.Controller.ClickOnSprite(slider);
            }
            else
            {
                // A step of 2 units moves the slider in small increments; the release happens only
                // after WalkSprite reports arrival.
                if (WalkSprite(ref _swatchStart, _swatchEnd, 2)) // Custom Swatch Color coordinates
                {
                 _logger.Info("@@@@ DEBUG @@@@ - Releasing Mouse in CreateCustomColor after walking sprites");
                    _automation.Controller.ReleaseMouseButton();
                }
            }
        }

        /// <summary>
        /// Each channel, alpha included, may differ by at most 4. For example, 251 against 255
        /// passes, but 250 against 255 fails.
        /// </summary>
        private static bool ColorsAreNearlyEqual(Color c1, Color c2)
        {
            if (Math.Abs(c1.R - c2.R) > 4) return false;
            if (Math.Abs(c1.G - c2.G) > 4) return false;
            if (Math.Abs(c1.B - c2.B) > 4) return false;
            if (Math.Abs(c1.A - c2.A) > 4) return false;
            return true;
        }

        /// <summary>
        /// Forwards to the controller; begin is advanced in place, so the caller's stored point
        /// tracks the pointer between passes.
        /// </summary>
        private bool WalkSprite(ref Point begin, Point end, float step=2)
        {
            return _automation.Controller.WalkToPoint(ref begin, end, step);
        }

        public void CheckLetsGo()
        {
            if (_letsGo) LetsGo();
        }

        /// <summary>
        /// Converts three slider positions with the activity's ConvertSliderPositionToRGB and
        /// rounds them with Convert.ToInt32, which rounds a .5 result to the even integer.
        /// </summary>
        private Color SlidersToColors(double r, double g, double b)
        {
            return new Color(Convert.ToInt32(ConvertSliderPositionToRGB(r)), Convert.ToInt32(ConvertSliderPositionToRGB(g)),
                Convert.ToInt32(ConvertSliderPositionToRGB(b)));
        }
    }
}
