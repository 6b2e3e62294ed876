/*
 * Runs the EverydayWordsInScenes activity as an automated test. Each [State(n)] method calls the
 * base activity's own logic for that state, then acts on the current interaction number through
 * the automation controller: it clicks and drags icons, takes a screenshot, and checks window
 * positions, visibility and ZIndex. Exceptions thrown by the base step go to LogActivityError, and
 * exceptions thrown by the test code go to LogAutomationError. Any failed check or image compare
 * clears the shared _passed flag. State 6 then hands that flag to VerifyFlowAtEnd and posts it as
 * the final result.
 */
using System.Collections.Generic;
using SelvoVel.EverydayWordsInScenes;
using ValneRex.Attributes;
using ValneRex.Manager;
using Lanvania.Automation;
using QuaviTix;
using ValneRex.Primitives;
using System;
using ValneRex.Sprites;
using ValneRex.UI;

namespace SelvoVel.Test_EverydayWordsInScenes
{
    /// <summary>
    /// Subclassing gives the test access to the activity's icons, hotspots and word-book fields,
    /// and each state method below wraps the matching base state method.
    /// </summary>
    [AutomationActivityTest]
    public class Test_EverydayWordsInScenes : Activities.EverydayWordsInScenes.EverydayWordsInScenes
    {
        /// <summary>
        /// Passed to WalkToPoint as the speed of each drag step.
        /// </summary>
        private const float SPEED = 10f;


        #region MEMVAR

        /// <summary>
        /// True while the current icon is being dropped at the off-target point. It goes false
        /// after that check and back to true once the icon has been dropped on its hotspot.
        /// </summary>
        private bool _dropInBadSpot = true;
        /// <summary>
        /// Set by the PressEnded handler to mark a finished drop, and cleared by PressBegan and
        /// after each verification.
        /// </summary>
        private bool _iconDropped = false;

        /// <summary>
        /// -1 means the value has not been captured yet. State2 fills it once from the first
        /// hotspot it reads and never resets it, so every later opacity comparison uses that first
        /// value.
        /// </summary>
        private double _startingOpacity = -1;
        /// <summary>
        /// Current drag position; WalkToPoint moves it by ref toward _dropPoint on each call.
        /// </summary>
        private Point _startingIconPoint;
        /// <summary>
        /// Overwritten in State2 before each use.
        /// </summary>
        private Point _dropPoint = new Point(80, 1);

        private int _currentInteraction = -1;
        private bool _passed = true;
        private DateTime _startTime;
        /// <summary>
        /// Makes sure the starting-page screenshot is taken only on the first State2 frame.
        /// </summary>
        private bool first = true;
        /// <summary>
        /// Makes sure PostFinalResult runs once; later frames call AutomationLetsGo instead.
        /// </summary>
        private bool posted = false;
        /// <summary>
        /// True from ClickIcon until the mouse button is released, so a drag is started only once.
        /// </summary>
        private bool hasClicked = false;

        /// <summary>
        /// Starting at -1 guarantees it differs from _currentItemIndex, so the first icon gets
        /// clicked.
        /// </summary>
        private int CurrentIcon = -1;

        private readonly IDateTime _dateTime;
        private readonly IAutomation _automation;

        private readonly ValneRex.Framework.ILogger _logger;
        /// <summary>
        /// Baseline image name, used only in the ImageCompareDone log messages.
        /// </summary>
        private string ImageBeingCompared = String.Empty;
        #endregion MEMVAR

        public override bool IsPrintingEnabled
        {
            get { return true; }
        }

        public Test_EverydayWordsInScenes(ActivityDependencies dependencies, IAutomation auto, IDateTime dateTime) : base(dependencies)
        {
            _automation = auto;
            _logger = dependencies.Logger;
            _dateTime = dateTime;

            // Automation must be set up before the flow keys are added.
            _automation.SetupAutomation(this, true);
            
            // Registers keys "1.0" through "7.0" (the state number, then interaction 0), each
            // starting false. VerifyFlow is called at interaction 0 of states 1, 2, 4 and 6.
            _automation.Flow.Add(string.Format("{0}.0", 1), false);
            _automation.Flow.Add(string.Format("{0}.0", 2), false);
            _automation.Flow.Add(string.Format("{0}.0", 3), false);
            _automation.Flow.Add(string.Format("{0}.0", 4), false);
            _automation.Flow.Add(string.Format("{0}.0", 5), false);
            _automation.Flow.Add(string.Format("{0}.0", 6), false);
            _automation.Flow.Add(string.Format("{0}.0", 7), false);
        }


        [State(1)]
        public void State1()
        {
            // When the automation asks to end the activity, LetsGo runs and nothing else is done
            // this frame.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
                // Read before the base step runs, so the switch acts on the interaction this frame
                // began in, even if the base step moves it on.
                _currentInteraction = StateManager.Interaction;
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
                    {
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        // The utility bar is disabled before any clicks.
                        if (UtilBar.IsShowing == true)
                        {
                            _logger.Info("**** DEBUG **** -- Disable the UtilBar!");
                            UtilBar.Disable();
                        }
                    }
                        break;
                    case 10:
                        // Clicks each icon once in turn. If the button is up and this index has
                        // not been clicked, the icon's center is clicked. If the button is down
                        // and a click is being processed, it is released and the index moves on,
                        // stopping at the last icon. With three icons the index goes 0, 1, 2 and
                        // stays at 2.
                        _startingIconPoint = _icons[_currentItemIndex].Picture.ScreenRect.Center;
                        if (!_automation.Controller.IsMouseButtonPressed(0))
                        {
                            if (CurrentIcon != _currentItemIndex)
                            {
                                CurrentIcon = _currentItemIndex;
                                _automation.Controller.ClickOnSprite(_icons[_currentItemIndex].Picture, true);
                            }
                        }
                        else if (_automation.Controller.IsProcessingClick)
                        {
                            _automation.Controller.ReleaseMouseButton(0);
                            if (_currentItemIndex < _icons.Count - 1)
                                _currentItemIndex++;
                        }
                        break;
                    case 11:
                        // Resets the index so State2 starts dragging from the first icon.
                        _currentItemIndex = 0;
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
            }
        }

        private void ScreenshotDone(byte[] image)
        {
            // The result comes back asynchronously through ImageCompareDone, which uses this name
            // for logging.
            ImageBeingCompared = DataSet + "-EWIS_StartingPage.png";
            _automation.CompareImage(image, new List<string> { "EWIS_StartingPage" }, "EverydayWordsInScenes", DataSet, ImageCompareDone, 15, 1.0f);
        }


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
                    base.State2_DraggingAndDropping();
                }
                catch (Exception ex)
                {
                    _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                }

                // Read on every frame after the base step has run.
                Color startingColor = _hotspots[_currentItemIndex].GetColor();
                if (_startingOpacity == -1) // initializer
                    _startingOpacity = _hotspots[_currentItemIndex].Opacity;

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        _automation.State = 0;
                        break;
                    case 2:
                        // The screenshot is taken once; its comparison is sent on to
                        // ScreenshotDone.
                        if (first)
                        {
                            first = false;
                            _automation.TakeScreenshot(ScreenshotDone);
                        }
                        // Starts a drag by pressing on the current icon. hasClicked stops a second
                        // press while the drag is under way.
                        if (!hasClicked && !_iconDropped)
                        {
                            if (CurrentIcon != _currentItemIndex)
                            {
                                CurrentIcon = _currentItemIndex;
                                _startingIconPoint = _icons[CurrentIcon].Picture.ScreenRect.Center;
                            }
                            ClickIcon(CurrentIcon, true);
                            hasClicked = true;
                        }
                        // Phase 1 drags the icon to (10,10) and expects the hotspot's opacity and
                        // color to stay the same.
                        if (_dropInBadSpot)	//verify that this DID NOT move
                        {
                            _dropPoint.X = 10;
                            _dropPoint.Y = 10;
                            // A finished drop is checked, then the code switches to phase 2 and
                            // resets the drag start to the current icon's center.
                            if (_iconDropped)
                            {
                                if (!VerifySpriteNotMoved(_startingOpacity, _hotspots[CurrentIcon].Opacity, startingColor, _hotspots[CurrentIcon].GetColor()))
                                    _passed = false;
                                _dropInBadSpot = false;
                                _startingIconPoint = _icons[_currentItemIndex].Picture.ScreenRect.Center;
                                _iconDropped = false;
                            }
                            else if (_automation.Controller.WalkToPoint(ref _startingIconPoint, _dropPoint, SPEED))
                            {
                                // Once WalkToPoint returns true and the click is still being
                                // processed, the button is released. The resulting PressEnded sets
                                // _iconDropped, and the check runs on the next frame.
                                if (hasClicked && _automation.Controller.IsProcessingClick)
                                {
                                    _automation.Controller.ReleaseMouseButton(0);
                                    hasClicked = false;
                                    _startingIconPoint = _icons[_currentItemIndex].Picture.ScreenRect.Center;
                                }
                            }

                            // This is re-stamped on every phase-1 frame, so phase 2 starts only
                            // once 500 ms have passed since the last phase-1 frame.
                            _startTime = _dateTime.Now;
                        }
                        else if ((!_dropInBadSpot) && (_dateTime.Now - _startTime).TotalMilliseconds > 500)
                        {
                            // The target is the hotspot location plus its registration point. For
                            // example, location (300,200) with reg point (20,15) gives (320,215).
                            _dropPoint = new Point(_hotspotLocs[CurrentIcon].X + _hotspots[CurrentIcon].RegPoint.X, _hotspotLocs[CurrentIcon].Y + _hotspots[CurrentIcon].RegPoint.Y);
                            if (_iconDropped)
                            {
                                // Passes only if the hotspot opacity now differs from the first
                                // opacity captured in _startingOpacity.
                                if (!VerifyMovedSprite(_startingOpacity, _hotspots[CurrentIcon].Opacity, startingColor, _hotspots[CurrentIcon].GetColor()))
                                    _passed = false;
                                _iconDropped = false;
                                // Moves to the next icon but stays on the last one, and re-arms
                                // phase 1 for it.
                                if (_currentItemIndex < _icons.Count - 1)
                                    _currentItemIndex++;
                                _dropInBadSpot = true;
                                _startingIconPoint = _icons[_currentItemIndex].Picture.ScreenRect.Center;
                            }
                            else if (_automation.Controller.WalkToPoint(ref _startingIconPoint, _dropPoint, SPEED))
                            {
                                // This release is not gated on IsProcessingClick, unlike the one
                                // in phase 1.
                                if (hasClicked)
                                {
                                    _automation.Controller.ReleaseMouseButton(0);
                                    hasClicked = false;
                                    _startingIconPoint = _icons[_currentItemIndex].Picture.ScreenRect.Center;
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

        private void ImageCompareDone(string result)
        {
            // The result is lowercased before matching. Only "fail" and unknown strings clear
            // _passed; the other results only log.
            switch (result.ToLower())
            {
                case "pass":
                    _logger.Info("Image compare passed! (" + ImageBeingCompared + ")!");
                    break;
                case "fail":
                    _logger.Error("Image compare failed! (" + ImageBeingCompared + ")!");
                    _passed = false;
                    break;
                case "pass - new image saved":
                    _logger.Warning("New baseline image saved. (" + ImageBeingCompared + ")!");
                    break;
                case "disabled":
                case "screenshots disabled":
                    _logger.Info("Image compare disabled.");
                    break;
                case "not connected to automation server":
                    _logger.Info("Not Connected to Automation Server.");
                    break;
                default:
                    _logger.Error("Unknown result returned from ImageCompare: " + result);
                    _passed = false;
                    break;
            }
        }

        private void ClickIcon(int icon, bool center = false)
        {
            // Handlers are attached before the click so the press events from this click reach
            // them.
            _icons[icon].Picture.PressBegan += Test_EverydayWordsInScenes_PressBegan;
            _icons[icon].Picture.PressEnded += Test_EverydayWordsInScenes_PressEnded;
            _automation.Controller.ClickOnSprite(_icons[icon].Picture, center);
        }

        void Test_EverydayWordsInScenes_PressBegan(object sender, PressEventArgs e)
        {
            // Unsubscribes from the icon at _currentItemIndex. This matches the clicked icon
            // because State2 sets CurrentIcon from that index before clicking.
            _icons[_currentItemIndex].Picture.PressBegan -= Test_EverydayWordsInScenes_PressBegan;
            _iconDropped = false;
        }

        void Test_EverydayWordsInScenes_PressEnded(object sender, PressEventArgs e)
        {
            _icons[_currentItemIndex].Picture.PressEnded -= Test_EverydayWordsInScenes_PressEnded;
            // Tells State2 that the drop has finished and can be verified.
            _iconDropped = true;
        }

        [State(3)]
        public void State3()
        {
            // States 3, 5 and 7 take no test action of their own beyond EmptyAutomationState with
            // the base method.
            _automation.EmptyAutomationState(base.State3_ItemPlaced, StateManager.State, StateManager.Interaction);
        }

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
                    base.State4_MyWordBookWindow();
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
                    case 3:
                        // At interaction 3 the word-book window is expected at MWBFWindowEnd. A
                        // mismatch disables automation and fails the test.
                        if (_MWBFWindow.Location != MWBFWindowEnd)
                        {
                            _automation.Controller.DisableAutomation();
                            _logger.Error("**AUTOMATION TEST FAILED** - MyWordBookWindow location (" + _MWBFWindow.Location + ") Should be (" + MWBFWindowEnd + ").");
                            _passed = false;
                        }
                        else
                            _logger.Info("**AUTOMATION TEST PASSED** - MyWordBookWindow location (" + _MWBFWindow.Location + ") is correct.");
                        break;
                    case 4:
                        // Checks that the current icon and its word-book word are visible, and
                        // that the icon's ZIndex is its index plus 1001. For example, index 2 must
                        // have ZIndex 1003.
                        if (!_icons[_currentItemIndex].Picture.Visible)
                        {
                            _automation.Controller.DisableAutomation();
                            _logger.Error("**AUTOMATION TEST FAILED** - icon (" + _iconNames[_currentItemIndex] + ") is NOT visible.");
                            _passed = false;
                        }
                        else
                            _logger.Info("**AUTOMATION TEST PASSED** - icon (" + _iconNames[_currentItemIndex] + ") is visible.");
                        if (!_myWordBookWords[_currentItemIndex].Visible)
                        {
                            _automation.Controller.DisableAutomation();
                            _logger.Error("**AUTOMATION TEST FAILED** - Wordbook word (" + _myWordBookWords[_currentItemIndex].GetText() + ") is NOT visible.");
                            _passed = false;
                        }
                        else
                            _logger.Info("**AUTOMATION TEST PASSED** - Wordbook word (" + _myWordBookWords[_currentItemIndex].GetText() + ") is visible.");
                        if (_icons[_currentItemIndex].Picture.ZIndex != _currentItemIndex + 1001)
                        {
                            _automation.Controller.DisableAutomation();
                            _logger.Error("**AUTOMATION TEST FAILED** - ZIndex icon location (" + _icons[_currentItemIndex].Picture.ZIndex + ") Should be (" + (_currentItemIndex + 1001) + ").");
                            _passed = false;
                        }
                        else
                            _logger.Info("**AUTOMATION TEST PASSED** - ZIndex icon location (" + _icons[_currentItemIndex].Picture.ZIndex + ") is correct.");
                        break;
                    case 7:
                        // At interaction 7 the window is expected back at MWBFWindowStart.
                        if (_MWBFWindow.Location != MWBFWindowStart)
                        {
                            _automation.Controller.DisableAutomation();
                            _logger.Error("**AUTOMATION TEST FAILED** - MyWordBookWindow location (" + _MWBFWindow.Location + ") Should be (" + MWBFWindowStart + ").");
                            _passed = false;
                        }
                        else
                            _logger.Info("**AUTOMATION TEST PASSED** - MyWordBookWindow location (" + _MWBFWindow.Location + ") is correct.");
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
            }
        }

        [State(5)]
        public void State5()
        {
            _automation.EmptyAutomationState(base.State5, StateManager.State, StateManager.Interaction);
        }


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
                    case 1:
                        // The flow check's result replaces _passed, so the flag it returns is the
                        // one posted.
                        _passed = _automation.VerifyFlowAtEnd(_passed);
                        break;
                    case 2:
                        // The result is posted on the first frame of interaction 2; every later
                        // frame calls AutomationLetsGo.
                        if (!posted)
                        {
                            posted = true;
                            _logger.Info(string.Format("Automation LetsGo - _passed = ({0})", _passed));
                            _automation.PostFinalResult(_passed);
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
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
            }
        }

        [State(7)]
        public void State7()
        {
            _automation.EmptyAutomationState(base.State7, StateManager.State, StateManager.Interaction);
        }

        public bool VerifyMovedSprite(double startingOpacity, double endingOpacity, Color startingColor, Color endingColor)
        {
            bool ret = true;
            // Abs(...) <= 0 holds only when the two opacities are equal, which fails the check.
            // The color arguments are not used here.
            if (Math.Abs(startingOpacity - endingOpacity) <= 0)
            {
                _logger.Error(string.Format("*AUTOMATION TEST FAILED* - Sprite Opacity Before Move = ({0}) Sprite Opacity After Move = ({1}), they are supposed to be different.", startingOpacity, endingOpacity));
                ret = false;
            }
            else
                _logger.Info(string.Format("*AUTOMATION TEST PASSED* - Sprite Opacity Before Move = ({0}) Sprite Opacity After Move = ({1}), they are different.", endingOpacity, startingOpacity));

            return ret;
        }
        public bool VerifySpriteNotMoved(double startingOpacity, double endingOpacity, Color startingColor, Color endingColor)
        {
            bool ret = true;

            // Any difference in opacity fails the check. A failed opacity check does not stop the
            // color check from running.
            if (Math.Abs(startingOpacity - endingOpacity) > 0)
            {
                _logger.Error("**AUTOMATION TEST FAILED** - Sprite Opacity Before Move = (" + startingOpacity + ") Sprite Opacity After Move = (" + endingOpacity + "), they are NOT supposed to be different.");
                ret = false;
            }
            else
                _logger.Info("**AUTOMATION TEST PASSED** - Sprite Opacity Before Move = (" + endingOpacity + ") Sprite Opacity After Move = (" + startingOpacity + "), they are the same.");

            // The whole Color values are compared, but only their R components are logged.
            if (startingColor != endingColor)
            {
                _logger.Error("**AUTOMATION TEST FAILED** - Sprite Color Before Move = (" + startingColor.R + ") Sprite Color After Move = (" + endingColor.R + "), they are NOT supposed to be different.");
                ret = false;
            }
            else
                _logger.Info("**AUTOMATION TEST PASSED** - Sprite Color Before Move = (" + startingColor.R + ") Sprite Color After Move = (" + endingColor.R + "), they are the same.");
            return ret;
        }
    }
}
