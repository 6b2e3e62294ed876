/*
 * Drives a screen-builder activity with automated input and checks it, by overriding each numbered
 * state method of the base template. Every state method first asks the automation whether to end.
 * If not, it runs the base behaviour with its errors logged, then acts on the current interaction
 * number from StateManager. The play-screen state works through drag-and-drop pairs with a small
 * step counter kept across calls. The instruction states time the instruction video against its
 * expected length, and the end state verifies the recorded flow and posts one pass or fail result.
 * The shared _passed flag can be cleared by the video check and is finally replaced by the flow
 * check before posting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvoVel.ScreenBuilderTemplate;
using Lanvania.Automation;
using ValneRex.Attributes;
using ValneRex.Components.CommonData;
using Lanvania.Automation.Interface;
using ValneRex.Factory;
using ValneRex.Factory.DragAndDropComponent;
using ValneRex.Factory.MultipleChoiceComponent;
using ValneRex.Factory.SentenceBuilderComponent;
using ValneRex.Framework;
using ValneRex.Primitives;
using QuaviTix;

namespace SelvoVel.Test_ScreenBuilderTemplate
{
    [AutomationMode(TestModes.CheckLayoutTest, true)]
    [AutomationMode(TestModes.GeneralAccuracyTest, true)]
    [AutomationActivityTest()]
    public class Test_ScreenBuilderTemplate : ScreenBuilderTemplate.ScreenBuilderTemplate
    {
        private const double BUFFER = 15000; // 15 seconds in milliseconds
        private readonly IAutomation _automation;
        private readonly ILogger _logger;
        private readonly IAutomationDetector _automationDetector;
        /// <summary>
        /// Taken at interaction 0 of PlayInstructionSet when there is at least one video;
        /// EndInstructionSet subtracts it from the current time to get the measured play time.
        /// </summary>
        private DateTime _startTime;
        private IDateTime _dateTime;
        private double _videoPlayTime;
        private double _expectedVideoTime;
        private int _firstTime = 0;
        /// <summary>
        /// _Start is both the press point and the moving pointer position, because WalkToPoint
        /// advances it by reference toward _End until the drag arrives.
        /// </summary>
        private Point _Start;
        private Point _End;
        /// <summary>
        /// Drag step for interaction 1 of PlayScreen: 0 collects target IDs, 1 presses on the next
        /// option or clicks the check mark, and 2 moves the held pointer and releases it.
        /// Interaction 0 of PlayScreen resets it to 0.
        /// </summary>
        private int _dragCount = 0;

        /// <summary>
        /// Stays -1 until the first state method copies StateManager.Interaction into it; each
        /// state method refreshes it before its switch runs.
        /// </summary>
        private int _currentInteraction = -1;

        private IDragAndDropOption _currentOptions;
        private IDragAndDropTarget _currentTargets;
        /// <summary>
        /// Counts finished drags in GeneralAccuracyTest mode, from 0 through 9. Its value picks
        /// which option and target PlayScreen pairs next, and at 9 the check mark is pressed and
        /// the count returns to 0.
        /// </summary>
        private int _incorrectCount = 0;
        /// <summary>
        /// Set by the UserInputEnabled and UserInputDisabled handlers attached in
        /// PlayInstructionSet; interaction 1 there presses the instruction button only while this
        /// is true.
        /// </summary>
        private bool _waitForEnabled;
        /// <summary>
        /// Makes the verify, log and post steps in EndActivity run through once; after that, each
        /// further call hands control back with AutomationLetsGo.
        /// </summary>
        private bool _posted = false;
        /// <summary>
        /// Starts true. A video timing failure clears it, and VerifyFlowAtEnd's return value
        /// replaces it before it is logged and posted.
        /// </summary>
        private bool _passed = true;
        /// <summary>
        /// Assigned only here, so the grid, the mouse indicator and the debug log lines are not
        /// produced while it stays false.
        /// </summary>
        private bool _debug = false;

        private int _spriteIndexToUse = 0;
        private int _numSelectedIncorrect = 0;

        /// <summary>
        /// IDs of drag targets still to be visited in the current round; step 0 fills it and
        /// GetNextDragDropTarget removes them one by one.
        /// </summary>
        public List<string> DragAndDropTargetNames;

        private DateTime _started = DateTime.Now;

        /// <summary>
        /// Registers this activity with the automation. SetFlow then fills the expected flow
        /// entries that the state methods later report. _started is finally reset from the injected
        /// clock so that all times come from IDateTime.
        /// </summary>
        public Test_ScreenBuilderTemplate(ActivityDependencies dependencies,
            IAutomation auto,
            ICommonTemplateItemsFactory commonTemplateItemsFactory,
            IMultipleChoiceComponentDataFactory multipleChoiceComponentDataFactory,
            IMultipleChoiceComponentFactory multipleChoiceComponentFactory,
            IDragAndDropComponentDataFactory dragAndDropComponentDataFactory,
            IDragAndDropComponentFactory dragAndDropComponentFactory,
            ISentenceBuilderComponentDataFactory sentenceBuilderComponentDataFactory,
            ISentenceBuilderComponentFactory sentenceBuilderComponentFactory,
            IAutomationDetector automationDetector,
            IDateTime dateTime,
             ILogger logger)
            : base(dependencies, commonTemplateItemsFactory, multipleChoiceComponentDataFactory, multipleChoiceComponentFactory, dragAndDropComponentDataFactory, dragAndDropComponentFactory, sentenceBuilderComponentDataFactory, sentenceBuilderComponentFactory){
            _automation = auto;
            _logger = logger;
            _automationDetector = automationDetector;
            _automation.SetupAutomation(this, true);
            if (_debug)
            {
                _automation.Controller.CreateGrid(this);
                _automation.Controller.CreateMouseIndicator(this);
            }
            SetFlow();
            _dateTime = dateTime;
            _started = _dateTime.Now;
        }

        /// <summary>
        /// Runs no automated input of its own; the base NewScreen is passed to EmptyAutomationState
        /// together with the current state and interaction numbers.
        /// </summary>
        [State(1)]
        public void NewScreen()
        {
            _automation.EmptyAutomationState(base.NewScreen, StateManager.State, StateManager.Interaction);
        }

        /// <summary>
        /// Called again and again while state 2 is current. Drag work is spread over many calls,
        /// one step each, and _dragCount remembers where the previous call stopped.
        /// </summary>
        [State(2)]
        public void PlayScreen()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    // Errors from the base are logged as activity errors and do not skip the
                    // automation below. Errors from the automation itself reach the outer catch
                    // and are logged as automation errors.
                    try { base.PlayScreen(); }
                    catch (Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);

                            // Does anything only outside GUI mode; see
                            // ForceDownloadRarelyUsedIGraphics below.
                            ForceDownloadRarelyUsedIGraphics();

                            // Resets the drag step so that interaction 1 starts by rebuilding the
                            // target list.
                            _dragCount = 0;
                            break;
                        case 1:
                            switch (_dragCount)
                            {
                                case 0:
                                    // A new list is built each round because GetNextDragDropTarget
                                    // removes every target it returns.
                                    DragAndDropTargetNames = new List<string>();
                                    foreach (var i in Test_dragAndDropComponent.TestTargets)
                                    {
                                        DragAndDropTargetNames.Add(i.ID);
                                    }
                                    _dragCount = 1;
                                    break;
                                case 1:
                                    // Becomes null once no listed target has an enabled sprite,
                                    // which ends the round.
                                    _currentTargets = GetNextDragDropTarget();
                                    // At count 9 of the accuracy sequence the remaining targets
                                    // are ignored and the round ends with the check mark.
                                    if (_automation.TestMode == TestModes.GeneralAccuracyTest && _incorrectCount == 9)
                                        _currentTargets = null;

                                    if (_currentTargets == null)
                                    {   
                                        // If a press is still held, it is released first, and the
                                        // check-mark click waits for the next call.
                                        if (_automation.Controller.IsProcessingClick)
                                            _automation.Controller.ReleaseMouseButton(0);
                                        else
                                        {
                                            _automation.Controller.ClickOnSprite(Test_dragAndDropComponent.CheckMark, true, 0);
                                            // Back to step 0 so that the next round rebuilds the
                                            // target list; the accuracy sequence restarts only if
                                            // it had reached 9.
                                            _dragCount = 0;
                                            if (_incorrectCount == 9)
                                                _incorrectCount = 0;
                                        }
                                        
                                    }
                                    else
                                    {
                                        // Single needs exactly one option whose TargetID equals
                                        // this target's ID. Zero or several matches throw, and the
                                        // outer catch logs the error.
                                        _currentOptions = Test_dragAndDropComponent.TestOptions.Single(t => t.TargetID == _currentTargets.ID);
                                        if(_automation.TestMode == TestModes.CheckLayoutTest)
                                        {
                                            // Presses at the option's centre using integer halves:
                                            // an option at (100, 40) sized 81 by 30 gives a press
                                            // at (140, 55).
                                            _Start = new Point(_currentOptions.Location.X + (_currentOptions.Width/2), _currentOptions.Location.Y + (_currentOptions.Height/2));
                                            _automation.Controller.ClickOnPoint(_Start);
                                            // _End is the target's centre, worked out the same
                                            // way; the release happens later, in step 2.
                                            _End = new Point(_currentTargets.Location.X + (_currentTargets.Width/2), _currentTargets.Location.Y +(_currentTargets.Height/2));
                                            _dragCount = 2;
                                        } 
                                        if (_automation.TestMode == TestModes.GeneralAccuracyTest)
                                        {
                                            // Counts 0, 1, 2, 4 and 5 press a fixed option index
                                            // and aim at a fixed target index, whatever target was
                                            // just taken. For example, count 0 drags option 1 to
                                            // target 1, and count 1 drags option 0 to target 2.
                                            // These indexes need TestOptions and TestTargets to
                                            // hold at least three entries each.
                                            if (_incorrectCount == 0)
                                            {
                                                _Start = new Point(Test_dragAndDropComponent.TestOptions[1].Location.X+(Test_dragAndDropComponent.TestOptions[1].Width/2), Test_dragAndDropComponent.TestOptions[1].Location.Y+(Test_dragAndDropComponent.TestOptions[1].Height/2));
                                                _automation.Controller.ClickOnPoint(_Start);
                                                _End = new Point(Test_dragAndDropComponent.TestTargets[1].Location.X + (Test_dragAndDropComponent.TestTargets[1].Width / 2), Test_dragAndDropComponent.TestTargets[1].Location.Y + (Test_dragAndDropComponent.TestTargets[1].Height / 2));
                                                _dragCount = 2;
                                            }
                                            if (_incorrectCount == 1)
                                            {
                                                _Start = new Point(Test_dragAndDropComponent.TestOptions[0].Location.X + (Test_dragAndDropComponent.TestOptions[0].Width / 2), Test_dragAndDropComponent.TestOptions[0].Location.Y + (Test_dragAndDropComponent.TestOptions[0].Height / 2));
                                                _automation.Controller.ClickOnPoint(_Start);
                                                _End = new Point(Test_dragAndDropComponent.TestTargets[2].Location.X + (Test_dragAndDropComponent.TestTargets[2].Width / 2), Test_dragAndDropComponent.TestTargets[2].Location.Y + (Test_dragAndDropComponent.TestTargets[2].Height / 2));
                                                _dragCount = 2;
                                            }
                                            if (_incorrectCount == 2)
                                            {
                                                _Start = new Point(Test_dragAndDropComponent.TestOptions[1].Location.X + (Test_dragAndDropComponent.TestOptions[1].Width / 2), Test_dragAndDropComponent.TestOptions[1].Location.Y + (Test_dragAndDropComponent.TestOptions[1].Height / 2));
                                                _automation.Controller.ClickOnPoint(_Start);
                                                _End = new Point(Test_dragAndDropComponent.TestTargets[0].Location.X + (Test_dragAndDropComponent.TestTargets[0].Width / 2), Test_dragAndDropComponent.TestTargets[0].Location.Y + (Test_dragAndDropComponent.TestTargets[0].Height / 2));
                                                _dragCount = 2;
                                            }
                                            if (_incorrectCount == 4)
                                            {
                                                _Start = new Point(Test_dragAndDropComponent.TestOptions[0].Location.X + (Test_dragAndDropComponent.TestOptions[0].Width / 2), Test_dragAndDropComponent.TestOptions[0].Location.Y + (Test_dragAndDropComponent.TestOptions[0].Height / 2));
                                                _automation.Controller.ClickOnPoint(_Start);
                                                _End = new Point(Test_dragAndDropComponent.TestTargets[1].Location.X + (Test_dragAndDropComponent.TestTargets[1].Width / 2), Test_dragAndDropComponent.TestTargets[1].Location.Y + (Test_dragAndDropComponent.TestTargets[1].Height / 2));
                                                _dragCount = 2;
                                            }
                                            if (_incorrectCount == 5)
                                            {
                                                _Start = new Point(Test_dragAndDropComponent.TestOptions[2].Location.X + (Test_dragAndDropComponent.TestOptions[2].Width / 2), Test_dragAndDropComponent.TestOptions[2].Location.Y + (Test_dragAndDropComponent.TestOptions[2].Height / 2));
                                                _automation.Controller.ClickOnPoint(_Start);
                                                _End = new Point(Test_dragAndDropComponent.TestTargets[2].Location.X + (Test_dragAndDropComponent.TestTargets[2].Width / 2), Test_dragAndDropComponent.TestTargets[2].Location.Y + (Test_dragAndDropComponent.TestTargets[2].Height / 2));
                                                _dragCount = 2;
                                            }
                                            // These counts drag the option matched to the current
                                            // target. At count 2 both this block and the count-2
                                            // block above run, and the press point and _End set
                                            // here are the ones kept. Count 9 never reaches this
                                            // branch because _currentTargets was set to null
                                            // above.
                                            if (_incorrectCount == 2||_incorrectCount==3 || _incorrectCount == 6 || _incorrectCount == 7 || _incorrectCount == 8)
                                            {
                                                _Start = new Point(_currentOptions.Location.X + (_currentOptions.Width / 2), _currentOptions.Location.Y + (_currentOptions.Height / 2));
                                                _automation.Controller.ClickOnPoint(_Start);
                                                _End = new Point(_currentTargets.Location.X + (_currentTargets.Width / 2), _currentTargets.Location.Y + (_currentTargets.Height / 2));
                                                _dragCount = 2;
                                            }
                                        }
                                    }
                                    break;
                                case 2:
                                    // Each call moves the held pointer from _Start toward _End,
                                    // updating _Start by reference; the drag is finished only when
                                    // this returns true.
                                    if (_automation.Controller.WalkToPoint(ref _Start, _End, 10, true))
                                    {
                                        // The release happens only while a press is in progress;
                                        // otherwise _dragCount stays at 2 and the walk is tried
                                        // again on the next call.
                                        if (_automation.Controller.IsProcessingClick)
                                        {
                                            _automation.Controller.ReleaseMouseButton(0);
                                            _dragCount = 1;
                                            if (_automation.TestMode == TestModes.GeneralAccuracyTest)
                                            {
                                                // Each finished drag advances the accuracy sequence;
                                                // it returns to 0 once the check mark is pressed at 9.
                                                _incorrectCount++;
                                                // Keeps the sequence within 0 to 9 if the count
                                                // passes 9 here.
                                                if (_incorrectCount > 9)
                                                    _incorrectCount = 0;
                                            }
                                        }
                                    }
                                    break;
                            }
                            break;
                    }
                }
                catch (Exception e) { _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction); }
            }
        }

        [State(3)]
        public void PlayInstructionSet()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try { base.StatePlayInstructionSet(); }
                    catch (Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);

                            // These handlers track whether the template currently accepts user
                            // input, so that interaction 1 presses the button only after input is
                            // enabled.
                            UserInputEnabled += (sender, args) => _waitForEnabled = true;
                            UserInputDisabled += (sender, args) => _waitForEnabled = false;

                            // The timer starts only when there is at least one video;
                            // EndInstructionSet checks the same condition before it measures.
                            if (Test_currentScreenData.InstructionSet.Videos.Count >= 1)
                            {
                                _startTime = _dateTime.Now;
                                if (_debug)
                                {
                                    _logger.Info("@@@@ DEBUG @@@@ Dataset(" + DataSet + ") -- StartTime = " + _startTime, false);
                                }
                            }
                            break;
                        case 1:
                            // Called repeatedly while the interaction is 1, so the press simply
                            // waits until _waitForEnabled turns true.
                            if (_waitForEnabled)
                            {
                                Test_instructionComponent.Test_ActivateButton();
                            }
                            break;
                    }
                }
                catch (Exception e) { _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction); }
            }
        }

        [State(4)]
        public void EndInstructionSet()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    try { base.EndInstructionSet(); }
                    catch (Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 1:
                            if (Test_currentScreenData.InstructionSet.Videos.Count >= 1)
                            {
                                // Elapsed milliseconds since _startTime; both readings come from
                                // the injected IDateTime.
                                _videoPlayTime = (_dateTime.Now - _startTime).TotalMilliseconds;
                                _expectedVideoTime = Test_currentInstructionComponent.VideoDuration();

                                // The timing check applies only in GUI mode; otherwise the
                                // measured values are kept but not compared.
                                if (_automationDetector.IsGUIMode)
                                {
                                    if (_debug)
                                    {
                                        _logger.Info("@@@@ DEBUG @@@@ Dataset(" + DataSet + ") -- Actual video play time = " + (_videoPlayTime / 1000) + " seconds.", false);
                                        _logger.Info("@@@@ DEBUG @@@@ Dataset(" + DataSet + ") -- Excpected video play time = " + (_expectedVideoTime / 1000) + " seconds.", false);
                                        _logger.Info("@@@@ DEBUG @@@@ Dataset(" + DataSet + ") -- Buffer time plus or minus " + (BUFFER / 1000) + " seconds.", false);
                                    }

                                    // Fails when the play time is outside the expected time plus
                                    // or minus BUFFER. With an expected 60000 ms, a play time from
                                    // 45000 to 75000 ms inclusive passes.
                                    if (_videoPlayTime < (_expectedVideoTime - BUFFER) || _videoPlayTime > (_expectedVideoTime + BUFFER))
                                    {
                                        _logger.Error("**AUTOMATION TEST FAILED** - Video Play Time (" + (_videoPlayTime / 1000) + ") was not within the buffer of " + (BUFFER / 1000) + " seconds. Either too Short or too long then expected play time of (" + (_expectedVideoTime / 1000) + ").");
                                        // Only clears the flag; the activity keeps running, and
                                        // the failure shows up in the posted result.
                                        _passed = false;
                                    }
                                }
                            }
                            break;
                     }
                }
                catch (Exception e) { _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction); }
            }
        }

        [State(5)]
        public void EndActivity()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    try { base.EndActivity(); }
                    catch (Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        // Each call at interaction 3 does one step and advances _automation.State:
                        // verify the flow, log, post, then set _posted. The fifth call takes the
                        // else branch and hands control back with AutomationLetsGo.
                        case 3:
                            if (!_posted)
                            {
                                switch (_automation.State)
                                {
                                    case 0:
                                        // VerifyFlowAtEnd receives the current flag, and its
                                        // return value becomes the result that is later logged and
                                        // posted.
                                        _passed = _automation.VerifyFlowAtEnd(_passed);
                                        _automation.State++;
                                        break;
                                    case 1:
                                        _logger.Info("Final result: " + _passed + ", TestMode: " + _automation.TestMode + ", Dataset: " + DataSet);
                                        _automation.State++;
                                        break;
                                    case 2:
                                        _automation.PostFinalResult(_passed);
                                        _automation.State++;
                                        break;
                                    case 3:
                                        _posted = true;
                                        break;
                                }
                            }
                            else
                            {
                                _automation.AutomationLetsGo(this);
                            }
                            break;
                    }
                }
                catch (Exception e) { _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction); }
            }
        }

        /// <summary>
        /// Finds the option whose TargetID equals the given ID. A null ID, or no match in the list,
        /// gives null.
        /// </summary>
        public IDragAndDropOption GetOptionFromStringId(string stringId)
        {
            return ((stringId == null)
                        ? null
                        : Test_dragAndDropComponent.TestOptions.Find(d => d.TargetID == stringId));
        }

        /// <summary>
        /// Finds the target by its own ID. A null ID, or no match in the list, gives null.
        /// </summary>
        public IDragAndDropTarget GetTargetFromStringId(string stringId)
        {
            return ((stringId == null)
                        ? null
                        : Test_dragAndDropComponent.TestTargets.Find(d => d.ID == stringId));
        }

        /// <summary>
        /// Returns the first listed target whose sprite is enabled and removes its ID, so
        /// successive calls walk the list in order and give each target once per round. Disabled
        /// targets stay listed for later calls. Returning straight after Remove stops the foreach
        /// from going on over a changed list.
        /// </summary>
        public IDragAndDropTarget GetNextDragDropTarget()
        {
            foreach (var targetName in DragAndDropTargetNames)
            {
                IDragAndDropTarget target = GetTargetFromStringId(targetName);
                if (target.TargetSprite.IsEnabled)
                {
                    DragAndDropTargetNames.Remove(targetName);
                    return target;
                }
            }
            return null;
        }

        /// <summary>
        /// Adds the keys "1.0" to "5.0", all starting false, one for interaction 0 of each state 1
        /// to 5. States 2 to 5 report theirs with VerifyFlow at interaction 0; state 1 goes through
        /// EmptyAutomationState.
        /// </summary>
        private void SetFlow()
        {
            _automation.Flow.Add(string.Format("{0}.0", 1), false);
            _automation.Flow.Add(string.Format("{0}.0", 2), false);
            _automation.Flow.Add(string.Format("{0}.0", 3), false);
            _automation.Flow.Add(string.Format("{0}.0", 4), false);
            _automation.Flow.Add(string.Format("{0}.0", 5), false);
        }

        /// <summary>
        /// Called at interaction 0 of PlayScreen; it loads the named graphic only when not in GUI
        /// mode and does nothing in GUI mode.
        /// </summary>
        private void ForceDownloadRarelyUsedIGraphics()
        {
            if (!_automationDetector.IsGUIMode)
            {
                InitializeGraphic("fnl_targetbox_hi", null, false, true);
            }
        }
    }
}
