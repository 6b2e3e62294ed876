/*
 * Drives the SortItOut activity for testing. Each [State] method runs the matching activity state
 * code, then at one fixed interaction calls ProcessPage, which advances a step counter kept in
 * _automation.State. ProcessPage marks "state.interaction" checkpoints in _automation.Flow and
 * answers the two compare prompts with Same or Different depending on the test mode. It opens and
 * closes the review dialog, then drags six icons onto Venn zones, first to a wrong zone for three
 * of them and then correcting each miss. Once the icon list runs out it waits for state 13, checks
 * the flow, posts the result and ends the activity.
 */
using System;
using System.Collections.Generic;
using SelvoVel.SortItOut;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.Sprites;
using ILogger = ValneRex.Framework.ILogger;

namespace SelvoVel.Test_SortItOut
{
    /// <summary>
    /// Runs in Normal and FailTest modes. The mode decides which compare button is clicked first
    /// and which mode-specific flow checkpoints are expected.
    /// </summary>
    [AutomationActivityTest]
    [AutomationMode(TestModes.Normal)]
    [AutomationMode(TestModes.FailTest)]
    public sealed class Test_SortItOut : SortItOut.SortItOut
    {
        private readonly IAutomation _automation;
        private readonly IAutomationDetector _automationDetector;
        private readonly ILogger _logger;
        /// <summary>
        /// _start and _end are the current drag's start and target midpoints. _start is passed by
        /// ref to WalkToPoint, so it can move between calls until it reaches _end.
        /// </summary>
        private Point _start;
        private Point _end;
        /// <summary>
        /// _icon is the icon currently being dragged, and it is also the position GetIcon advances
        /// from. _drop is that icon's target zone for the current drag.
        /// </summary>
        private IGraphic _icon;
        private IGraphic _drop;
        /// <summary>
        /// Stamped when the review dialog is opened and when it is closed; this gives the 1000 ms
        /// waits in steps 6 and 7.
        /// </summary>
        private DateTime _startTime;
        private readonly IDateTime _dateTime;
        
        /// <summary>
        /// Copied from StateManager.Interaction before the activity code runs, so each state's
        /// switch tests the interaction that was current when the method was entered.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// Starts true and is handed to VerifyFlowAtEnd in step 12; the value it returns is what
        /// step 13 posts.
        /// </summary>
        private bool _passed = true;
        /// <summary>
        /// Filled by GetIcon on its first call; the order of this list is the drag order.
        /// </summary>
        private readonly List<IGraphic> _iconList = new List<IGraphic>();
        
        public Test_SortItOut(ActivityDependencies dependencies, IAutomation auto, IAutomationDetector automationDetector, IDateTime dateTime)
            : base(dependencies)
        {
            _automation = auto;
            _automationDetector = automationDetector;
            _logger = dependencies.Logger;
            _dateTime = dateTime;
            // The step counter starts at 0, and ProcessPage's first call only moves it on to 1.
            _automation.SetupAutomation(this, true);
            _automation.State = 0;
            // Each key is "state.interaction" for the interaction at which that state's method
            // calls ProcessPage, and ProcessPage sets the key true. Starting every key at false
            // records it as a checkpoint that has not been reached yet.
            _automation.Flow["1.10"] = false;
            _automation.Flow["4.8"] = false;
            _automation.Flow["6.6"] = false;
            _automation.Flow["7.5"] = false;
            _automation.Flow["8.11"] = false;
            _automation.Flow["11.4"] = false;
            _automation.Flow["12.6"] = false;
            _automation.Flow["13.5"] = false;
            
            // Mode-specific checkpoints. Normal (Same, then Different) expects state 2. FailTest
            // (Different, then Same) expects states 3 and 5.
            if (_automation.TestMode == TestModes.Normal)
                _automation.Flow["2.0"] = false;
            if (_automation.TestMode == TestModes.FailTest)
            {
                _automation.Flow["3.0"] = false;
                _automation.Flow["5.0"] = false;
            }
        }

        /// <summary>
        /// Every stepped state follows this pattern. End the activity if automation asks for it.
        /// Otherwise run the activity state in its own try, so an activity error is logged but
        /// ProcessPage still runs; here it runs only at interaction 10.
        /// </summary>
        [State(1)]
        public void State1()
        {
            if(_automation.CheckToEndActivity())
                LetsGo();
            else
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        IntroToCompare_State();
                    }
                    catch (Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case 10:
                            ProcessPage();
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Errors thrown by the automation steps are logged apart from activity errors.
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
        }

        /// <summary>
        /// States 2, 3 and 5 have no automation steps. EmptyAutomationState is given the activity's
        /// state method along with the current state and interaction.
        /// </summary>
        [State(2)]
        public void State2()
        {
            _automation.EmptyAutomationState(CompareOrContrastCorrect_State, StateManager.State, StateManager.Interaction);
        }

        [State(3)]
        public void State3()
        {
            _automation.EmptyAutomationState(CompareIncorrect_State, StateManager.State, StateManager.Interaction);
        }

        /// <summary>
        /// Intro to contrast. ProcessPage runs at interaction 8, which matches flow key "4.8".
        /// </summary>
        [State(4)]
        public void State4()
        {
            if(_automation.CheckToEndActivity())
                LetsGo();
            else
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        IntroToContrast_State();
                    }
                    catch (Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case 8:
                            ProcessPage();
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
            _automation.EmptyAutomationState(ContrastIncorrect_State, StateManager.State, StateManager.Interaction);
        }

        /// <summary>
        /// First story page. ProcessPage runs at interaction 6, key "6.6".
        /// </summary>
        [State(6)]
        public void State6()
        {
            if(_automation.CheckToEndActivity())
                LetsGo();
            else
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        ListenToAStory1_State();
                    }
                    catch (Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case 6:
                            ProcessPage();
                            break;
                    }
                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
        }

        /// <summary>
        /// Second story page. ProcessPage runs at interaction 5, key "7.5".
        /// </summary>
        [State(7)]
        public void State7()
        {
            if(_automation.CheckToEndActivity())
                LetsGo();
            else
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        ListenToAStory2_State();
                    }
                    catch (Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case 5:
                            ProcessPage();
                            break;
                    }
                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
        }

        /// <summary>
        /// Sorting page. ProcessPage runs at interaction 11, key "8.11".
        /// </summary>
        [State(8)]
        public void State8()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        SortObjects_State();
                    }
                    catch (Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case 11:
                            ProcessPage();
                            break;
                    }
                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
        }

        /// <summary>
        /// ProcessPage runs at interaction 4, key "11.4".
        /// </summary>
        [State(11)]
        public void State11()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        CorrectPlacement_State();
                    }
                    catch (Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case 4:
                            ProcessPage();
                            break;
                    }
                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
        }

        /// <summary>
        /// ProcessPage runs at interaction 6, key "12.6".
        /// </summary>
        [State(12)]
        public void State12()
        {
            if(_automation.CheckToEndActivity())
                LetsGo();
            else
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        IncorrectPlacement_State();
                    }
                    catch (Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case 6:
                            ProcessPage();
                            break;
                    }
                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
        }

        /// <summary>
        /// Final state. Step 12 of ProcessPage waits for StateManager.State to be 13 before it
        /// verifies the flow.
        /// </summary>
        [State(13)]
        public void State13()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        Finish_State();
                    }
                    catch (Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case 5:
                            ProcessPage();
                            break;
                    }
                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
        }

        /// <summary>
        /// This one step machine serves every state. The step number in _automation.State carries
        /// over across activity states, so each call does only the action for the current step. A
        /// positive step starts an action and sets a negative step. The negative step finishes that
        /// action by releasing the mouse, or by waiting for the drag to arrive. It then calls
        /// PreviousState followed by State++ to move on.
        /// </summary>
        private void ProcessPage()
        {
            // Marks the current state.interaction checkpoint as reached. Keys the constructor did
            // not set up are left alone.
            if (_automation.Flow.ContainsKey(string.Format("{0}.{1}", StateManager.State, StateManager.Interaction)))
                _automation.Flow[string.Format("{0}.{1}", StateManager.State, StateManager.Interaction)] = true;
            switch (_automation.State)
            {
                // Runs again on each call while dragging. Once WalkToPoint reports that _start has
                // reached _end (step size 5), the held button is released and the icon is dropped.
                case -7:
                    if (_automation.Controller.WalkToPoint(ref _start, _end, 5, true))
                    {
                        _logger.Info(string.Format("Dropping {0} onto {1}", _icon.MediaName, _drop.MediaName));
                        _automation.Controller.ReleaseMouseButton(0);
                        _automation.PreviousState();
                        _automation.State++;
                    }
                    break;
                case -2:
                    _automation.PreviousState();
                    _automation.State++;
                    break;
                // Finishes a click started by a positive step by releasing the left button.
                case -1:
                    _automation.Controller.ReleaseMouseButton(0);
                    _automation.PreviousState();
                    _automation.State++;
                    break;
                case 0:
                    _automation.State++;
                    break;
                // Steps 1 and 2 answer the two compare prompts. Normal clicks Same and then
                // Different; FailTest clicks them in the reverse order. This sends each mode down
                // the states its flow keys expect.
                case 1:
                    _automation.State = -1;
                    _automation.Controller.ClickOnSprite(_automation.TestMode == TestModes.Normal ? Same : Different);
                    break;
                case 2:
                    _automation.State = -1;
                    _automation.Controller.ClickOnSprite(_automation.TestMode == TestModes.Normal ? Different : Same);
                    break;
                // Steps 3 and 4 press the move-on button. Step -2 then advances without a mouse
                // release.
                case 3:
                    OnMoveOnButton();
                    _automation.State = -2;
                    break;
                case 4:
                    OnMoveOnButton();
                    _automation.State = -2;
                    break;
                // Steps 5 and 6 open the review dialog and close it once more than 1000 ms have
                // passed.
                case 5:
                    if (_automation.Verbose)
                        _logger.Info("Open Review Dialog");
                    _automation.State = -1;
                    _startTime = _dateTime.Now;
                    _automation.Controller.ClickOnSprite(ReviewOpen, true);
                    break;
                case 6:
                    if ((_dateTime.Now - _startTime).TotalMilliseconds > 1000)
                    {
                        if (_automation.Verbose)
                            _logger.Info("Close Review Dialog");
                        _automation.State = -1;
                        _startTime = _dateTime.Now;
                        _automation.Controller.ClickOnSprite(ReviewClose, true);
                    }
                    break;
                // Waits at least 1000 ms after the dialog was closed. Steps 9 and 11 also return
                // here, once for each following icon.
                case 7:
                    if ((_dateTime.Now - _startTime).TotalMilliseconds < 1000)
                        return;
                    // Outside GUI mode the review-open sprite is shrunk to 5 by 5. This repeats on
                    // every pass through this step.
                    if(!_automationDetector.IsGUIMode)
                    {
                        ReviewOpen.Width = 5;
                        ReviewOpen.Height = 5;
                    }
                    // A null icon means the last icon has been placed, so the machine jumps to the
                    // final check in step 12. Otherwise the first drag targets GetDrop with
                    // correct set to false, which is a wrong zone for three of the icons.
                    _icon = GetIcon();
                    if (_icon == null)
                        _automation.State = 12;
                    else
                    {
                        _drop = GetDrop(_icon, false);
                        _start = _icon.GetMidPoint();
                        _end = _drop.GetMidPoint();
                        _automation.State++;
                    }
                    break;
                // Presses on the icon and holds it; step -7 then walks the pointer to _end and
                // drops the icon.
                case 8:
                    _logger.Info(string.Format("Moving icon {0} to {1}", _icon.MediaName, _drop.MediaName));
                    _automation.Controller.ClickOnSprite(_icon, true);
                    _automation.State = -7;
                    break;
                // After the first drop, icons whose first target was wrong get a second drag to
                // their correct zone, through steps 10, -7 and 11. The other icons go straight
                // back to step 7. Example: FlashLight is first dropped on Green, then retargeted
                // to Middle.
                case 9:
                    if (CorrectDropped(_icon))
                    {
                        _logger.Info(string.Format("{0} Dropped onto correct venn ({1}) getting next icon.",
                            _icon.MediaName, _drop.MediaName));
                        _automation.State = 7;
                    }
                    else
                    {
                        var newDrop = GetDrop(_icon, true);
                        _logger.Info(string.Format("{0} dropped onto wrong venn ({1}), getting next correct venn {2}",
                            _icon.MediaName, _drop.MediaName, newDrop.MediaName));
                        _drop = newDrop;
                        _start = _icon.GetMidPoint();
                        _end = _drop.GetMidPoint();
                        _automation.State++;
                    }
                    break;
                case 10:
                        _logger.Info(string.Format("Moving icon {0} to {1}", _icon.MediaName, _drop.MediaName));
                    _automation.Controller.ClickOnSprite(_icon, true);
                    _automation.State = -7;
                    break;
                // After the corrective drop, the machine returns to step 7 for the next icon.
                case 11:
                    _automation.State = 7;
                    break;
                // Holds here until the activity reaches state 13, so that the flow check covers
                // every checkpoint up to that point.
                case 12:
                    if(StateManager.State != 13)
                        return;
                    _passed = _automation.VerifyFlowAtEnd(_passed);
                    _automation.State++;
                    break;
                // Posts the result once; step 14 then hands control back on every later call.
                case 13:
                    _logger.Info(string.Format("Posting Final - {0}", _passed));
                    _automation.PostFinalResult(_passed);
                    _automation.State++;
                    break;
                case 14:
                    _automation.AutomationLetsGo(this);
                    break;
            }
        }

        /// <summary>
        /// Judges by the icon's identity only. These are exactly the three icons GetDrop redirects
        /// when correct is false, so the result tells whether the first drop went to the right
        /// zone.
        /// </summary>
        private bool CorrectDropped(IGraphic icon)
        {
            return icon != BlueDoor && icon != FlashLight && icon != Monster;
        }

        /// <summary>
        /// Maps each icon to its zone: BlueDoor and Present to Blue, FlashLight and Shirt to
        /// Middle, GreenDoor and Monster to Green. With correct set to false, FlashLight goes to
        /// Green, BlueDoor to Middle and Monster to Blue. The other three keep their correct zone,
        /// and an unlisted icon gives null.
        /// </summary>
        private IGraphic GetDrop(IGraphic icon, bool correct)
        {
            IGraphic ret = null;
            if (icon == BlueDoor || icon == Present)
            {
                ret = Blue;
            }
            else if (icon == FlashLight || icon == Shirt)
            {
                ret = Middle;
            }
            else if (icon == GreenDoor || icon == Monster)
            {
                ret = Green;
            }

            if (!correct)
            {
                if (icon == FlashLight)
                {
                    ret = Green;
                }
                if (icon == BlueDoor)
                {
                    ret = Middle;
                }
                if (icon == Monster)
                {
                    ret = Blue;
                }
            }
            return ret;
        }


        /// <summary>
        /// Returns the icon after _icon in list order: the first icon when _icon is null, and null
        /// after the last. Example: with _icon as Shirt, FindIndex gives 2, so FlashLight is
        /// returned; with _icon as Monster, the result is null.
        /// </summary>
        private IGraphic GetIcon()
        {
            if (_iconList.Count == 0)
            {
                _iconList.Add(BlueDoor);
                _iconList.Add(GreenDoor);
                _iconList.Add(Shirt);
                _iconList.Add(FlashLight);
                _iconList.Add(Present);
                _iconList.Add(Monster);
            }
            if (_icon == null)
                return _iconList[0];
            // An _icon that is not in the list makes FindIndex return -1, so the next line returns
            // the first icon.
            if (_icon == _iconList[_iconList.Count - 1])
                return null;
            var index = _iconList.FindIndex(gfx => gfx == _icon);
            return _iconList[index + 1];
        }
    }
}
