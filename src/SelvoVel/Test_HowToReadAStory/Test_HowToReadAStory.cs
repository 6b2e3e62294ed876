/*
 * Drives the story-reading activity as an automated test. Each state handler first calls
 * CheckLetsGo and returns early if the end flag is set. Otherwise it runs the matching base
 * activity step and then, keyed on the current interaction number, verifies the flow, clicks a
 * word or a screen point, or takes a screenshot for image comparison. The constructor registers
 * the expected flow before any handler runs: state 1, then 101 through 106. A caught error or an
 * elapsed timeout sets _autoLetsGo, which ends the run through LetsGo. The screenshot verdict
 * arrives through two callbacks that can clear _passed, and the last state posts the final result
 * once.
 */
using System;
using SelvoVel.HowToReadAStory;
using Lanvania.Automation;
using QuaviTix;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.Sprites;
using UnityEngine;
using Point = QuaviTix.Point;
using Rect = QuaviTix.Rect;
using ILogger = ValneRex.Framework.ILogger;

namespace SelvoVel.Test_HowToReadAStory
{
    /// <summary>
    /// Each handler below carries a State attribute whose number matches one of the flow entries
    /// added in the constructor.
    /// </summary>
    [AutomationActivityTest]
    public class Test_HowToReadAStory : HowToReadAStory.HowToReadAStory
    {
        /// <summary>
        /// Set when an activity or automation error is caught or the timeout passes. Handlers
        /// return early while it is set, and CheckLetsGo calls LetsGo when it sees it.
        /// </summary>
        private bool _autoLetsGo;
        /// <summary>
        /// Start time, read from the injected clock at construction; CheckLetsGo measures the
        /// timeout from here.
        /// </summary>
        private DateTime _started;
        private readonly IAutomation _automation;
        private readonly ILogger _logger;
        private readonly IDateTime _autoDateTime;

        /// <summary>
        /// File name used only in the image compare log messages; ScreenshotDone builds it from
        /// DataSet.
        /// </summary>
        private string _imageBeingCompared;
        /// <summary>
        /// Makes TakeImage request one screenshot only, even if interaction 3 of state 1 is handled
        /// more than once.
        /// </summary>
        private bool _hasTakenImage;
        /// <summary>
        /// Stays -1 until the first handler copies StateManager.Interaction into it.
        /// </summary>
        private int _currentInteraction = - 1;
        private int wordIndex = 0, elementIndex = 0;
        /// <summary>
        /// Cleared only by a failed or unrecognised image compare result, and handed to
        /// VerifyFlowAtEnd in the last state.
        /// </summary>
        private bool _passed = true;
        
        /// <summary>
        /// Makes the last state post its final result once; later visits hand off through
        /// AutomationLetsGo instead.
        /// </summary>
        bool posted = false;

        public Test_HowToReadAStory(ActivityDependencies dependencies, IAutomation auto, IDateTime dateTime,
            IBookFactory bookFactory, IDynamicDataProvider dynamicData) : base(dependencies, dateTime, bookFactory,
                dynamicData)
        {
            _autoDateTime = dateTime;
            _started = _autoDateTime.Now;
            _automation = auto;
            _logger = dependencies.Logger;

            _automation.SetupAutomation(this);
            _automation.State = 0;
            
            // Flow entries are formatted as state.interaction: 1.0, then 101.0 to 106.0, one per
            // handler below. Each handler reports its interaction 0 through VerifyFlow.
            _automation.Flow.Add($"{1}.0");
            _automation.Flow.Add($"{101}.0");
            _automation.Flow.Add($"{102}.0");
            _automation.Flow.Add($"{103}.0");
            _automation.Flow.Add($"{104}.0");
            _automation.Flow.Add($"{105}.0");
            _automation.Flow.Add($"{106}.0");
        }

        /// <summary>
        /// Every handler has the same shape. If the end flag is set after CheckLetsGo, it returns.
        /// Otherwise it runs the base step, catches activity errors separately from automation
        /// errors, and then acts on the interaction. Here interaction 3 takes the screenshot, 5
        /// clicks the first occurrence of we're, and 4 does nothing.
        /// </summary>
        [State(1)]
        public void State1()
        {
            CheckLetsGo();
            if (_autoLetsGo) return; 
            try
            {
                // Read before the base step, so the switch acts on the interaction that was
                // current when the handler was entered, even if Intro moves it on.
                _currentInteraction = StateManager.Interaction;
                try { base.Intro(); }
                catch (Exception e)
                {
                    // An activity failure sets the end flag, but the switch below still runs in
                    // this call; the early return only takes effect on the next call.
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    _autoLetsGo = true;
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 3:
                        TakeImage();
                        break;
                        
                    case 5:
                    {
                        ClickOnWord("we're");
                        break;
                    }    
                    case 4:
                        break;
                }
            }
            catch (Exception e)
            {
                // Failures in the automation steps land here, such as ClickOnWord getting no
                // rectangle back for its word. They are logged as automation errors and also end
                // the run.
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                _autoLetsGo = true;
            }
        }

        /// <summary>
        /// Runs ReadWord1; at interaction 3 it clicks the first occurrence of moving.
        /// </summary>
        [State(101)]
        public void ReadWord1State()
        {
            CheckLetsGo();
            if (_autoLetsGo) return;
            try
            {
                _currentInteraction = StateManager.Interaction;

                try { base.ReadWord1(); }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    _autoLetsGo = true;
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 3:
                        ClickOnWord("moving");
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                _autoLetsGo = true;
            }
        }

        /// <summary>
        /// Runs ReadWord2; at interaction 3 it clicks the first occurrence of today.
        /// </summary>
        [State(102)]
        public void ReadWord2State()
        {
            CheckLetsGo();
            if (_autoLetsGo) return;
            try
            {
                _currentInteraction = StateManager.Interaction;

                try { base.ReadWord2(); }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    _autoLetsGo = true;
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 3:
                        ClickOnWord("today");
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                _autoLetsGo = true;
            }
        }

        /// <summary>
        /// From here on, interaction 3 clicks fixed screen coordinates rather than a looked-up
        /// word, so these clicks rely on the layout staying where it is.
        /// </summary>
        [State(103)]
        public void ReadWord3State()
        {
            CheckLetsGo();
            if (_autoLetsGo) return;
            try
            {
                _currentInteraction = StateManager.Interaction;
                try { base.ReadWord3(); }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    _autoLetsGo = true;
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 3:
                        ClickOnPoint(new Point(200, 110));
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                _autoLetsGo = true;
            }
        }

        [State(104)]
        public void Hotspot1State()
        {
            CheckLetsGo();
            if (_autoLetsGo) return;
            try
            {
                _currentInteraction = StateManager.Interaction;
                try { base.Hotspot1(); }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    _autoLetsGo = true;
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 3:
                        ClickOnPoint(new Point(415, 210));
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                _autoLetsGo = true;
            }
        }

        [State(105)]
        public void Hotspot2State()
        {
            CheckLetsGo();
            if (_autoLetsGo) return;
            try
            {
                _currentInteraction = StateManager.Interaction;
                try { base.Hotspot2(); }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    _autoLetsGo = true;
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 3:
                        ClickOnPoint(new Point(120, 430));
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                _autoLetsGo = true;
            }
        }

        /// <summary>
        /// Last state in the flow: interaction 4 posts the overall result on the first visit and
        /// calls AutomationLetsGo on every later visit.
        /// </summary>
        [State(106)]
        public void Hotspot3State()
        {
            CheckLetsGo();
            if (_autoLetsGo) return;
            try
            {
                _currentInteraction = StateManager.Interaction;
                try { base.Hotspot3(); }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    _autoLetsGo = true;
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 4:
                        if (!posted)
                        {
                            _logger.Info("**** DEBUG **** -- Automation Post Final Results!");
                            posted = true;
                            // VerifyFlowAtEnd receives the image compare outcome held in _passed,
                            // and its return value is what gets posted.
                            _automation.PostFinalResult(_automation.VerifyFlowAtEnd(_passed));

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
                _autoLetsGo = true;
            }
        }

       
        /// <summary>
        /// Each call does one half of a click. If mouse button 0 is held, it only releases it;
        /// otherwise it sends a click at the point. A button left pressed is therefore released on
        /// the next call, before any new click.
        /// </summary>
        public void ClickOnPoint(Point point)
        {
     
                 if (_automation.Controller.IsMouseButtonPressed(0))
                  {
                      _automation.Controller.ReleaseMouseButton();
                  }
                  else
                      _automation.Controller.ClickOnPoint(point); 
                 
        } 
        
        /// <summary>
        /// Same press/release alternation as ClickOnPoint, with occurrence defaulting to 1. The
        /// target is the centre of the first rectangle GetWordRects returns for the word on the
        /// current page. An empty result throws on index 0, and the calling handler catches that as
        /// an automation error.
        /// </summary>
        public void ClickOnWord(string word, int occurrence = 1)
        {
            if (_automation.Controller.IsMouseButtonPressed(0))
            {
                _automation.Controller.ReleaseMouseButton();
            }

            else
            {
                Rect[] wordLocations = Book.Pages[Book.CurrentPage].GetWordRects(word, occurrence);
                
                 double x = wordLocations[0].Center.X;
                 double y = wordLocations[0].Center.Y;
                 Point p = new Point(x ,y);
                _automation.Controller.ClickOnPoint(p); 
                
            }
        } 
        
        /// <summary>
        /// Two separate checks. A flag that is already set calls LetsGo now. A timeout only sets
        /// the flag, so the calling handler returns at once and LetsGo follows on the next call.
        /// </summary>
        public void CheckLetsGo()
        {
            if (_autoLetsGo) LetsGo();
            // With ActivityTimeout at 10, this trips once the current time reaches _started plus
            // 10 minutes; the cast below truncates, so 10.7 elapsed minutes logs as 10.
            if (_started.AddMinutes(_automation.ActivityTimeout) <= DateTime.Now)
            {
                int min = (int)(DateTime.Now - _started).TotalMinutes;
                _logger.Error("Activity has been running for " + min + " minutes.  Timed Out.");
                _autoLetsGo = true;
            }
        }
        /// <summary>
        /// The guard is set before the request goes out, so calls made while the screenshot is
        /// pending do not request another.
        /// </summary>
        private void TakeImage()
        {
            if (!_hasTakenImage)
            {
                _hasTakenImage = true;
                _automation.TakeScreenshot(ScreenshotDone);
            }
        }

        /// <summary>
        /// Callback for TakeScreenshot. It passes the captured bytes to CompareImage with the
        /// listed image name, the activity name and DataSet, and ImageCompareDone receives the
        /// verdict.
        /// </summary>
        private void ScreenshotDone(byte[] image)
        {
            if (_automation.Controller.Verbose)
              _logger.Info("Screenshot Done");

            var imageNames = new System.Collections.Generic.List<string> { "Test_HowToReadAStory_Page-1" };
            _imageBeingCompared = DataSet + "-Page-1.png";
            _automation.CompareImage(image, imageNames, "HowToReadAStory", DataSet, ImageCompareDone);
        }

        /// <summary>
        /// Matching is case-insensitive through ToLower. Only fail and any unrecognised string
        /// clear _passed; pass, a newly saved image, disabled screenshots and no server connection
        /// all leave it set.
        /// </summary>
        private void ImageCompareDone(string result)
        {
            if (_automation.Controller.Verbose)
                _logger.Info("Compare Image Done: " + result);
            switch (result.ToLower())
            {
                case "pass":
                    _logger.Info("Image compare passed for (" + _imageBeingCompared + ")!");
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
    }
}
