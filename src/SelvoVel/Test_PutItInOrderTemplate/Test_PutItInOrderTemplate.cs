/*
 * Drives a put-it-in-order drag-and-drop assessment automatically through its states so it can run
 * under the Flurry and Random test modes. Play, Review, EndActivity and RewardScreenState first
 * ask the automation whether to end the activity, then run the base template's state, and log base
 * failures apart from failures in their own steps. In Play, interaction 4 runs a step counter: it
 * collects the targets, presses an option, walks the mouse to a target and releases, then clicks
 * the check mark once no target remains. EndActivity logs and posts the overall pass result over
 * four calls, then hands control back.
 */
using ValneRex.Attributes;
using SelvoVel.AssessmentTemplate;
using ValneRex.Factory.SentenceBuilderComponent;
using ValneRex.Factory.DragAndDropComponent;
using ValneRex.Factory;
using ValneRex.Factory.MultipleChoiceComponent;
using System;
using ValneRex.Sprites;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using QuaviTix;
using ValneRex.Framework;
using System.Collections.Generic;
using System.Linq;

using ValneRex.Components.CommonData;
using ValneRex.Enum;
using ValneRex.Primitives;

namespace SelvoVel.Test_PutItInOrderTemplate
{
    /// <summary>
    /// Registers the class with the automation runner for both Flurry and Random modes;
    /// GetNextDragDropTarget and Play branch on which mode is active.
    /// </summary>
    [AutomationActivityTest, AutomationMode(TestModes.Flurry, true), AutomationMode(TestModes.Random, true)]
    public class Test_PutItInOrderTemplate : AssessmentTemplate.AssessmentTemplate
    {
        #region Fields

        /// <summary>
        /// Copied from StateManager.Interaction at the start of each state call to choose the
        /// switch case; the initial -1 matches no case.
        /// </summary>
        private int _currentInteraction = -1;
        private readonly IAutomation _automation;
        private readonly ILogger _logger;
        private readonly IAutomationDetector _automationDetector;
        /// <summary>
        /// Set only when EndActivity's posting sequence reaches step 3; after that, each
        /// EndActivity call at interaction 3 calls AutomationLetsGo instead.
        /// </summary>
        private bool _posted = false;
        /// <summary>
        /// Starts true and goes through VerifyFlowAtEnd, whose return value is the result that gets
        /// logged and posted.
        /// </summary>
        private bool _passed = true;
        private bool _debug = false;
        private DateTime _started = DateTime.Now; //DateTime of Activity initialization
        private DateTime _startTime;
        private IDateTime _dateTime;
        /// <summary>
        /// Press point at the center of the current option; WalkToPoint takes it by ref, so the
        /// walked position carries over from one call to the next.
        /// </summary>
        private Point _Start = default;
        private Point _End = default;
        /// <summary>
        /// Step of the drag loop in Play interaction 4: 0 collects targets, 1 chooses a target and
        /// presses its option, 2 walks and releases.
        /// </summary>
        private int _dragCount = 0;
        private IDragAndDropOption _currentOptions;
        private IDragAndDropTarget _currentTargets;
        /// <summary>
        /// Set by GetNextDragDropTarget when it has nothing left to return; in Flurry it switches
        /// from wrong drops to correct ones, and in Play it lets step 1 submit through the check
        /// mark.
        /// </summary>
        private bool _isFinished = false;
        /// <summary>
        /// Kept in step with the UserInputEnabled and UserInputDisabled events; the drag loop
        /// advances only while it is true.
        /// </summary>
        private bool _waitForEnabled = false;
        /// <summary>
        /// Counts mouse releases; in Flurry, wrong drops stop once it reaches TargetList.Count.
        /// </summary>
        private int _boxCount = 0;
        /// <summary>
        /// Working list of target IDs in target order, refilled at step 0; GetNextDragDropTarget
        /// removes picked names and GetNextIncorrectDragDropTarget rotates it.
        /// </summary>
        public List<string> DragAndDropTargetNames;
        public List<string> DragAndDropOptionNames;
        /// <summary>
        /// Snapshot of the targets taken at step 0; only its Count is read, as the bound on
        /// Flurry's wrong drops.
        /// </summary>
        public List<IDragAndDropTarget> TargetList;
        #endregion



        #region Constructors

        public Test_PutItInOrderTemplate(ActivityDependencies dependencies, IAutomation auto, ICommonTemplateItemsFactory commonTemplateItemsFactory, IMultipleChoiceComponentDataFactory multipleChoiceComponentDataFactory,
            IMultipleChoiceComponentFactory multipleChoiceComponentFactory,
            IDragAndDropComponentDataFactory dragAndDropComponentDataFactory,
            IDragAndDropComponentFactory dragAndDropComponentFactory,
            ISentenceBuilderComponentDataFactory sentenceBuilderComponentDataFactory,
            IReviewComponentDataFactory reviewComponentDataFactory,
            ISentenceBuilderComponentFactory sentenceBuilderComponentFactory,
            IReviewComponentFactory reviewComponentFactory,
            IProgressComponentFactory progressFactory,
            IAutomationDetector automationDetector,
            IDateTime dateTime,
            ILogger logger)
            : base(dependencies, commonTemplateItemsFactory, multipleChoiceComponentDataFactory, multipleChoiceComponentFactory,
                 dragAndDropComponentDataFactory, dragAndDropComponentFactory,
                 sentenceBuilderComponentDataFactory, reviewComponentDataFactory, sentenceBuilderComponentFactory, reviewComponentFactory, progressFactory)
        {
            _automation = auto;
            _logger = logger;
            _automationDetector = automationDetector;
            // Registers this activity with the automation before SetFlow adds entries to its Flow.
            _automation.SetupAutomation(this, true);

            //Debug-Controller##############################################
            if (_debug)
            {
                // The grid and mouse indicator are created only when _debug is true.
                _automation.Controller.CreateGrid(this);
                _automation.Controller.CreateMouseIndicator(this);
            }

            //IF NEVER CALL GETDATA AND NOT CONTROL ANY INTERACTION IN TEST FILE, USE THIS FUNCTION TO SET FLOW WHICH WILL BE EMPTY OTHERWISE###########
            this.SetFlow();
            _dateTime = dateTime; //Added to provide DateTime methods which support mocking
            // Replaces the DateTime.Now value from the field initializer with the injected clock's
            // time, so tests can control the start time.
            _started = _dateTime.Now;
        }

        #endregion

        #region Intro

        /// <summary>
        /// Hands base.Intro to EmptyAutomationState; this state adds no automation steps of its
        /// own.
        /// </summary>
        [State(1)]
        public new void Intro()
        {
            _automation.EmptyAutomationState(base.Intro, StateManager.State, StateManager.Interaction);
        }

        #endregion

        #region Play

        [State(2)]
        public new void Play()
        {
            // When the automation says to end, LetsGo runs and both base Play and the steps below
            // are skipped.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
                _currentInteraction = this.StateManager.Interaction;

                // A failure in base Play is logged as an activity error and does not stop the
                // automation steps; the outer catch logs failures in those steps as automation
                // errors.
                try { base.Play(); }
                catch (Exception ex) { _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }

                switch (_currentInteraction)
                {
                    case 0:
                        {
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            _dragCount = 0;
                            // These handlers keep _waitForEnabled in step with the activity's
                            // input state, so the drag loop at interaction 4 waits while input is
                            // disabled.
                            UserInputEnabled += (object sender, EventArgs args) =>
                            {
                                _waitForEnabled = true;
                            };
                            UserInputDisabled += (object sender, EventArgs args) =>
                            {
                                _waitForEnabled = false;
                            };
                            // Runs at interaction 0, before any drag, so the optional audio is set
                            // up early.
                            ForceDownloadRarelyUsedIGraphics();
                            break;
                        }
                    case 4:
                        {
                            if (_waitForEnabled)
                            {
                                switch (_dragCount)
                                {
                                    case 0:
                                        {
                                            // Step 0 runs again after each check-mark click. In
                                            // Flurry this refills the names for the second,
                                            // correct pass after the wrong-drop pass has rotated
                                            // them.
                                            DragAndDropTargetNames = new List<string>();

                                            foreach (IDragAndDropTarget target in Test_dragAndDropComponent.TestTargets)
                                            {
                                                IDragAndDropTarget temp = target;
                                                DragAndDropTargetNames.Add(temp.ID);
                                            }
                                            TargetList = new List<IDragAndDropTarget>();

                                            foreach (IDragAndDropTarget target in Test_dragAndDropComponent.TestTargets)
                                            {
                                                IDragAndDropTarget temp = target;
                                                TargetList.Add(temp);
                                            }
                                            _dragCount = 1; break;
                                        }
                                    case 1:
                                        {
                                            _currentTargets = GetNextDragDropTarget();

                                            // Null together with finished means no drops remain. A
                                            // held button is released first; on a later call the
                                            // check mark is clicked and the loop returns to step
                                            // 0. While the check mark is grayed, the loop stays at
                                            // step 1 and tries again on the next call.
                                            if (_currentTargets == null && _isFinished)
                                            {
                                                if (_automation.Controller.IsProcessingClick)
                                                    _automation.Controller.ReleaseMouseButton();
                                                else
                                                {
                                                    if (!Test_dragAndDropComponent.CheckMark.IsGrayed)
                                                    {
                                                        _automation.Controller.ClickOnSprite(Test_dragAndDropComponent.CheckMark);
                                                        _dragCount = 0;
                                                    }
                                                }
                                            }
                                            else
                                            {

                                                // The option is the one whose TargetID is the chosen
                                                // target's ID. Single throws if zero or several
                                                // options match, and the outer catch logs that as an
                                                // automation error.
                                                _currentOptions = Test_dragAndDropComponent.TestOptions.Single(t => t.TargetID == _currentTargets.ID);
                                                // Presses at the option's center, for example
                                                // Location (100, 40) with Width 50 and Height 30
                                                // gives (125, 55).
                                                _Start = new Point(_currentOptions.Location.X + (_currentOptions.Width / 2), _currentOptions.Location.Y + (_currentOptions.Height / 2));
                                                _automation.Controller.ClickOnPoint(_Start, null);


                                                // In Flurry before finishing, the drop point moves
                                                // to a wrong target, while the pressed option still
                                                // belongs to the target chosen above.
                                                if (_automation.TestMode == TestModes.Flurry)
                                                {
                                                    if (!_isFinished)
                                                        _currentTargets = GetNextIncorrectDragDropTarget(_currentOptions);
                                                }
                                                _End = new Point(_currentTargets.Location.X + (_currentTargets.Width / 2), _currentTargets.Location.Y + (_currentTargets.Height / 2));
                                                _dragCount = 2;
                                            }
                                            break;
                                        }
                                    case 2:
                                        {
                                            // Moves the pointer from _Start toward _End with 10f
                                            // as the step argument. Only when the call returns
                                            // true and the button is still held does the release
                                            // happen, the drop get counted and the loop go back to
                                            // step 1.
                                            if (_automation.Controller.WalkToPoint(ref _Start, _End, 10f, true))
                                            {
                                                if (_automation.Controller.IsProcessingClick)
                                                {
                                                    _automation.Controller.ReleaseMouseButton();
                                                    _dragCount = 1;
                                                    _boxCount += 1;
                                                }
                                            }
                                            break;
                                        }
                                }
                            }
                            break;
                        }
                }
            }
            catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
        }
        
        #endregion

        #region Review 

        [State(3)]
        public new void Review()
        {
            // As in Play, ending the activity skips base Review and the flow check.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
               
                _currentInteraction = this.StateManager.Interaction;
                try { base.Review(); }
                catch (Exception ex) { _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }

                switch (_currentInteraction)
                {
                    // Review adds only the flow check at interaction 0.
                    case 0: { _automation.VerifyFlow(StateManager.State, _currentInteraction); break; }
                }
            }

            catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
        }

        #endregion

        #region Reward

        [State(4)]
        public new void Reward()
        {
            // Hands base.Reward to EmptyAutomationState with no steps of its own.
            _automation.EmptyAutomationState(base.Reward, StateManager.State, StateManager.Interaction);
        }

        #endregion

        #region EndActivity

        [State(5)]
        public new void EndActivity()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
                _currentInteraction = this.StateManager.Interaction;
                
                try { base.EndActivity(); }
                catch (Exception ex) { _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }

                switch (_currentInteraction)
                {
                    case 0: { _automation.VerifyFlow(StateManager.State, _currentInteraction); break; }

                    case 3:
                        {
                            // Does one step per call and advances _automation.State each time:
                            // verify the flow at 0, log at 1, post at 2, then set _posted at 3 so
                            // later calls hand control back.
                            if (!_posted)
                            {
                                switch (_automation.State)
                                {
                                    case 0:
                                        {
                                            _passed = _automation.VerifyFlowAtEnd(_passed);
                                            _automation.State++;
                                            break;
                                        }
                                    case 1:
                                        {
                                            // Logs the result with the test mode and DataSet,
                                            // after the flow check and before posting.
                                            _logger.Info("Final result: " + _passed + ", TestMode: " + _automation.TestMode + ", Dataset: " + DataSet);
                                            _automation.State++;
                                            break;
                                        }
                                    case 2:
                                        {
                                            _automation.PostFinalResult(_passed);
                                            _automation.State++;
                                            break;
                                        }
                                    case 3:
                                        {
                                            _posted = true;
                                            break;
                                        }
                                }

                            }
                            else _automation.AutomationLetsGo(this);
                            break;
                        }
                }
            }

            catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
        }

        #endregion

        #region RewardScreenState  
        
        [State(-9999)]
        public new void RewardScreenState()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
                _currentInteraction = this.StateManager.Interaction;

                
                try { base.RewardScreenState(); }
                catch (Exception ex) { _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }

                switch (_currentInteraction)
                {
                    // Hands control back to the automation when the reward screen reaches
                    // interaction 53.
                    case 53: { _automation.AutomationLetsGo(this); break; }
                }
            }
            catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
        }
        #endregion

        #region Custom Methods

        /// <summary>
        /// Returns the next target to drag to, or null after setting _isFinished. In Random and in
        /// Flurry's second pass it takes the first enabled target and removes its name. In Flurry's
        /// first pass it returns the first name without removing it.
        /// </summary>
        public IDragAndDropTarget GetNextDragDropTarget()
        {
          
            if(_automation.TestMode == TestModes.Random)
            {
                // The name is removed and the method returns at once, which avoids continuing a
                // foreach over the list it has just changed. If no target is enabled, control
                // falls to the else branch below and sets _isFinished.
                foreach(string t in DragAndDropTargetNames)
                {
                    string targetIdString = t;
                   
                    IDragAndDropTarget target = GetTargetFromStringId(targetIdString);
                   
                    if (target.TargetSprite.IsEnabled)
                    {
                        DragAndDropTargetNames.Remove(targetIdString);
                        return target;
                    }
                }
            }

            // Second Flurry pass: the same enabled-target pick as Random, so each option now goes
            // to its own target.
            if(_isFinished && _automation.TestMode == TestModes.Flurry)
            {
                foreach(string t in DragAndDropTargetNames)
                {
                    string targetIdString = t;

                    IDragAndDropTarget target = GetTargetFromStringId(targetIdString);
                  
                    if (target.TargetSprite.IsEnabled)
                    {
                        DragAndDropTargetNames.Remove(targetIdString);
                        return target;
                    }
                }
            }

            // First Flurry pass: the front name is returned while _boxCount is below
            // TargetList.Count. If the names list is empty, the loop returns nothing and null
            // comes back without setting _isFinished.
            if(_boxCount < TargetList.Count && _automation.TestMode == TestModes.Flurry)
            {
                foreach (string t in DragAndDropTargetNames)
                {
                    string targetIdString = t;

                    return GetTargetFromStringId(targetIdString);
                }
            }
            else
            {
                // Reached in Random once no target is enabled, and in Flurry once _boxCount
                // reaches TargetList.Count.
                _isFinished = true;
            }
            return null;
        }

        /// <summary>
        /// Returns a target other than the option's own by rotating the name list. With names [A,
        /// B, C] and A's option, A moves to the end and B is returned. The next calls drop B's
        /// option on C and C's option on A, so after three drops the names are back to [A, B, C].
        /// </summary>
        public IDragAndDropTarget GetNextIncorrectDragDropTarget(IDragAndDropOption currentOption)
        {
            if(_automation.TestMode == TestModes.Flurry)
            {
              
                if (DragAndDropTargetNames[0] != currentOption.TargetID)
                {
                   
                    return GetTargetFromStringId(DragAndDropTargetNames[0]);
                    
                }
                else if (DragAndDropTargetNames[0] == currentOption.TargetID)
                {
                    // When only one name exists, rotating puts the same name back in front, so the
                    // option goes to its own target.
                    String temp = DragAndDropTargetNames[0];
                    DragAndDropTargetNames.Remove(temp);
                    DragAndDropTargetNames.Add(temp);
                    return GetTargetFromStringId(DragAndDropTargetNames[0]);
                }
            }
            // Outside Flurry no wrong target is picked.
            return null;
        }

        /// <summary>
        /// Matches options by TargetID, so a target's ID finds the option that belongs to that
        /// target; a null ID, or no match from List.Find, gives null.
        /// </summary>
        public IDragAndDropOption GetOptionFromStringId(string stringId)
        {
            if (stringId == null) return null;

            return Test_dragAndDropComponent.TestOptions.Find(d => d.TargetID == stringId);
        }

        public IDragAndDropTarget GetTargetFromStringId(string stringId)
        {
            if (stringId == null) return null;

            // Looks up a target by its ID; a null ID or no match from List.Find gives null.
            return Test_dragAndDropComponent.TestTargets.Find(d => d.ID == stringId);
        }

        /// <summary>
        /// Skipped in GUI mode; otherwise sets up three audio clips as optional effects.
        /// </summary>
        private void ForceDownloadRarelyUsedIGraphics()
        {
            if (_automationDetector.IsGUIMode)
                return;

            InitializeAudio("piio_instruct3", AudioType.Effect, AudioRequirement.Optional);
            InitializeAudio("piio_instruct4", AudioType.Effect, AudioRequirement.Optional);
            InitializeAudio("piio_outro1", AudioType.Effect, AudioRequirement.Optional);
        }

        private void SetFlow()
        {
            // One entry for each State number from 1 to 5, each added as false; VerifyFlow and
            // VerifyFlowAtEnd work against this Flow.
            _automation.Flow.Add(@"1.0", false);
            _automation.Flow.Add(@"2.0", false);
            _automation.Flow.Add(@"3.0", false);
            _automation.Flow.Add(@"4.0", false);
            _automation.Flow.Add(@"5.0", false);
        }

        #endregion
    }
}
