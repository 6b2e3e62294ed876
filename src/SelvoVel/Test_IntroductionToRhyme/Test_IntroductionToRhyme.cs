/*
 * Runs the rhyme activity automatically by subclassing it: each numbered state calls the base
 * activity's state method, records a flow check at interaction 0 and acts on particular
 * interactions. States 3 and 4 capture two screen regions. FirstScreenshotDone sends each capture
 * to image comparison under a name built from DataSet and _activityHalf, and ImageCompareDone
 * folds the result into _passed and sets imageCompareDone. State 5 presses each rollover in turn
 * and goes around twice; on the second pass it waits for the comparison, then verifies the flow
 * and posts the result once.
 */
using System;
using System.Collections.Generic;
using SelvoVel.IntroductionToRhyme;
using Lanvania.Automation;
using ValneRex.Attributes;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.Manager;
using ValneRex.Sprites;
using UnityEngine;

namespace SelvoVel.Test_IntroductionToRhyme
{
    [AutomationActivityTest]
    public class Test_IntroductionToRhyme : Activities.IntroductionToRhyme.IntroductionToRhyme
    {
        private readonly IAutomation _automation;
        private readonly ILogger _logger;
        private readonly IDateTime _dateTime;

        private bool _letsGo
        {
            get { return _automation.EndTest; }
            set { _automation.EndTest = value; }
        }

        private DateTime _started = DateTime.Now;
        /// <summary>
        /// Holds -1 until a state reads StateManager.Interaction; each switch then works on that
        /// value, read before the base method ran.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// Cleared by a failed or unrecognised image comparison, by running out of press attempts
        /// in state 5, or by the return value of VerifyFlowAtEnd.
        /// </summary>
        private bool _passed = true;
        private bool _posted = false;
        /// <summary>
        /// False while a comparison is pending; state 5's final interaction posts nothing until
        /// ImageCompareDone sets it back to true.
        /// </summary>
        private bool imageCompareDone = false;
        private string ImageBeingCompared = string.Empty;
        /// <summary>
        /// Starts as the full 800x600 area, and states 3 and 4 overwrite its fields before each
        /// capture; because it is a field, setting .x and the others changes the stored Rect in
        /// place.
        /// </summary>
        private Rect ScreenShotCoordinates = new Rect(0, 0, 800, 600);

        /// <summary>
        /// False on the first pass through state 5, when interaction 9 moves on; true on the second
        /// pass, when interaction 9 finishes the test.
        /// </summary>
        private bool _onceThrough = false;
        /// <summary>
        /// Counts presses at interaction 2 and is reset only at interaction 1, so the 50-attempt
        /// limit covers all the rollovers of a round, not each one separately.
        /// </summary>
        private int _timesThrough = 0;
        /// <summary>
        /// Index into test_sRollovers; it is reset at interaction 1 and advanced at interaction 4.
        /// </summary>
        private int _picIndex = 0;
        /// <summary>
        /// 0 at the start, 1 after state 3's capture and 2 after state 4's, which gives the
        /// baseline suffixes _1 and _2.
        /// </summary>
        private int _activityHalf = 0;
        private double _question = 0;

        public Test_IntroductionToRhyme(ActivityDependencies dependencies, IAutomation auto, IDateTime dateTime)
            : base(dependencies)
        {
            _dateTime = dateTime;
            _started = _dateTime.Now;
            _automation = auto;
            _logger = dependencies.Logger;
            _automation.SetupAutomation(this, true);

            // Keys "1.0" through "5.0" are registered, so each of the five states is expected to
            // pass its check at interaction 0.
            _automation.Flow.Add(string.Format("{0}.{1}", 1, 0), false);
            _automation.Flow.Add(string.Format("{0}.{1}", 2, 0), false);
            _automation.Flow.Add(string.Format("{0}.{1}", 3, 0), false);
            _automation.Flow.Add(string.Format("{0}.{1}", 4, 0), false);
            _automation.Flow.Add(string.Format("{0}.{1}", 5, 0), false);
        }
        #region State1
        [StateAttribute(1)]
        public void State1()
        {
            _automation.EmptyAutomationState(State1_Introduction, StateManager.State, StateManager.Interaction);
        }
        #endregion
        #region State2
        [StateAttribute(2)]
        public void State2()
        {
            // Checked first, so an ended run hands over to LetsGo before the base state method
            // runs; states 3 to 5 start the same way.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                _currentInteraction = StateManager.Interaction;
                // The inner try logs an exception from the base state method as an activity error
                // and still lets the switch run; the outer catch logs automation errors.
                try
                {
                    State2_OneFrame();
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
                    default:
                        _question = DataSet;
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
            }
        }
        #endregion
        #region State3
        [StateAttribute(3)]
        public void State3()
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
                    State3_ThreeFrames();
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
                    // First capture: a 700x225 region with its top-left corner at (50, 100).
                    // Incrementing _activityHalf first makes FirstScreenshotDone name it with
                    // suffix _1, so DataSet 3 gives 3_ITR-WordGroup_1.png.
                    case 6:
                        _activityHalf++;
                        ScreenShotCoordinates.x = 50;
                        ScreenShotCoordinates.y = 100;
                        ScreenShotCoordinates.width = 700;
                        ScreenShotCoordinates.height = 225;
                        _automation.TakeScreenshot(FirstScreenshotDone, ScreenShotCoordinates);
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
            }
        }
        #endregion
        #region State4
        [StateAttribute(4)]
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
                    State4_Rollovers();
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
                    // The second capture takes the top 800x525 of the screen. _activityHalf is
                    // bumped here so the baseline name ends in _2.
                    case 5:
                        _activityHalf++;
                        ScreenShotCoordinates.x = 0;
                        ScreenShotCoordinates.y = 0;
                        ScreenShotCoordinates.width = 800;
                        ScreenShotCoordinates.height = 525;
                        _automation.TakeScreenshot(FirstScreenshotDone, ScreenShotCoordinates);
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
            }
            
        }
        #endregion

        #region State5
        [StateAttribute(5)]
        public void State5()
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
                    State5_ClickRollovers();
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
                    // Interaction 1 starts a round: the attempt count and the rollover index both
                    // go back to 0.
                    case 1:
                        _timesThrough = 0;
                        _picIndex = 0;
                        if (!_onceThrough)
                            _question += 0.11D;
                        else
                            _question += 0.21D;
                        break;
                    // Fires the press event directly on the current rollover at its midpoint, with
                    // that rollover as the only sprite under the point, instead of clicking
                    // through the controller. After 50 attempts in a round it marks the run
                    // failed, posts the result and leaves.
                    case 2:
                        if (_timesThrough < 50)
                        {
                            _timesThrough++;
                            test_sRollovers[_picIndex].FirePressed(test_sRollovers[_picIndex], new PressEventArgs { Point = test_sRollovers[_picIndex].GetMidPoint ( ),
                                SpritesUnderPoint = new SpritesUnderPoint(new[] { test_sRollovers[_picIndex]})});
                        }
                        else
                        {
                            _passed = false;
                            _logger.Error("Could not find valid spot to click. Leaving activity");
                           _automation.PostFinalResult(_passed);
                           _automation.AutomationLetsGo(this);
                        }
                        break;
                    // Moves on to the next rollover, so the next interaction 2 presses the
                    // following entry; if this runs past the end of test_sRollovers, the outer
                    // catch logs the index error.
                    case 4:
                        _question += 0.01D;
                        _picIndex++;
                        break;
                    // The first arrival marks the pass and moves on. Later arrivals do nothing
                    // until the image comparison has reported, then post once and afterwards hand
                    // control to AutomationLetsGo.
                    case 9:
                        if (!_onceThrough)
                        {
                            _onceThrough = true;
                            OnMoveOnButton();
                        }
                        else
                        {
                            if (imageCompareDone)
                            {
                                if (!_posted)
                                {
                                    _passed = _automation.VerifyFlowAtEnd(_passed);
                                    _posted = true;
                                    _automation.PostFinalResult(_passed);
                                }
                                else
                                    _automation.AutomationLetsGo(this);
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
        #endregion

        #region ClickOnSprite
        private void ClickOnSprite(ISprite s, bool center, int buttonid = 0, float xoffset = 0, float yoffset = 0, int maxFindSteps = 10)
        {
            s.PressBegan += button_PressBegan;
            s.PressEnded += button_PressEnded;
            _automation.Controller.ClickOnSprite(s, center, buttonid, xoffset, yoffset, maxFindSteps);
        }
        private void button_PressEnded(object sender, PressEventArgs e)
        {
            if (_automation.Verbose)
                _logger.Debug("Click Ended");
            ISprite s = (ISprite)sender;
            s.PressEnded -= button_PressEnded;
        }
        private void button_PressBegan(object sender, PressEventArgs e)
        {
            if (_automation.Verbose)
                _logger.Debug("Click Began");
            ISprite s = (ISprite)sender;
            s.PressBegan -= button_PressBegan;
        }
        #endregion
        #region Image Screenshot Methods

        /// <summary>
        /// Callback for both captures. It clears imageCompareDone so that state 5 waits for this
        /// comparison, then compares the image under the sub-item "ITR-WordGroup_" plus
        /// _activityHalf, for the IntroductionToRhyme activity and the current DataSet.
        /// </summary>
        private void FirstScreenshotDone(byte[] image)
        {
            imageCompareDone = false;
            List<string> subItems = new List<string> { "ITR-WordGroup_" + _activityHalf };
            ImageBeingCompared = DataSet + "_ITR-WordGroup_" + _activityHalf + ".png";
            _automation.CompareImage(image, subItems, "IntroductionToRhyme", DataSet, ImageCompareDone, 15, 1.0f);
        }

        /// <summary>
        /// Matches the lower-cased result: only "fail" or an unrecognised string clears _passed,
        /// while pass, a newly saved baseline, disabled screenshots and no server connection leave
        /// it unchanged. imageCompareDone is set in every case, which lets state 5's final step go
        /// ahead.
        /// </summary>
        private void ImageCompareDone(string result)
        {
            switch (result.ToLower())
            {
                case "pass":
                    _logger.Info("Image compare passed for (" + ImageBeingCompared + ")!");
                    break;
                case "fail":
                    _logger.Error("Image compare failed for (" + ImageBeingCompared + ")!");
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
            imageCompareDone = true;
        }
        #endregion
    }
}
