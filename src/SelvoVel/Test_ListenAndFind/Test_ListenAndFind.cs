/*
 * Runs an automated pass over the drag-and-drop activity by subclassing it and supplying one
 * handler per activity state (100 to 800). The constructor registers the instance with the
 * automation object, zeroes its state and fills the automation Flow with the "state.interaction"
 * keys expected for the current TestMode. States 100, 300, 400, 500, 700 and 800 hand the base
 * handler to EmptyAutomationState. State 200 does the dragging at interaction 4, one mouse step
 * per call, choosing correct or wrong item and location moves from TestMode and the drop-location
 * cursor below. State 600 posts the final result once.
 */
using SelvoVel.ListenAndFind;
using Lanvania.Automation;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Factory;
using ValneRex.Framework;
using System.Collections.Generic;
using ValneRex.Sprites;
using System;

namespace SelvoVel.Test_ListenAndFind
{
    [AutomationModeAttribute(TestModes.FailAtAll, true)]
    [AutomationModeAttribute(TestModes.AutomationComplete, true)]
    [AutomationActivityTest]
    public class Test_ListenAndFind : ListenAndFind.ListenAndFind
    {
        #region Member Variables
        //Contains details about the automation process
        private IAutomation _automation;

        //Temporary referene to the activity Logger
        private readonly ILogger _logger;
        /// <summary>
        /// Current pointer position during a drag; it is set to the picked-up item's Location on
        /// the click tick and then passed by ref to WalkToPoint on each later tick.
        /// </summary>
        private Point _walkingPoint;

        /// <summary>
        /// Holds no state of its own: it reads and writes EndTest on the automation object.
        /// </summary>
        private bool _letsGo
        {
            get { return _automation.EndTest; }
            set { _automation.EndTest = value; }
        }
        /// <summary>
        /// Stays -1 until State2 or State6 copies StateManager.Interaction into it.
        /// </summary>
        private int _currentInteraction = -1;

        private Dictionary<string, object> listScriptString = null;
        /// <summary>
        /// Starts true and is replaced by the result of VerifyFlowAtEnd when State6 posts the final
        /// result.
        /// </summary>
        private bool _passed = true;

        /// <summary>
        /// Guards State6 so PostFinalResult runs on the first entry into interaction 2 only.
        /// </summary>
        private bool posted = false;

        /// <summary>
        /// Index into test_DropLocations that the current wrong drag is heading to; -1 means no
        /// target has been chosen yet, so the next drag asks GetNextIncorrectDropLocation for one.
        /// </summary>
        private int nextDropLocation = -1;
        /// <summary>
        /// Cursor used by GetNextIncorrectDropLocation; -1 makes the next search start at drop
        /// location 0.
        /// </summary>
        private int previouslySelectedDropLocation = -1;
        /// <summary>
        /// Next item index to pick up and release in place in the wrong-item phase; once it reaches
        /// test_ItemSprites.Count, the wrong-location drags begin.
        /// </summary>
        private int itemToSelect = 0;
        #endregion

        //CONSTRUCTOR
        public Test_ListenAndFind(ActivityDependencies dependencies, IAutomation auto, IDragAndDropFactory dragAndDropFactory)
            : base(dependencies, dragAndDropFactory)
        {
            _automation = auto;
            _logger = dependencies.Logger;
            // Registers this activity with the automation object before any state handler can run.
            _automation.SetupAutomation(this, true);

            // Resets the automation state before FlowState reads _automation.TestMode to decide
            // which flow keys to add.
            _automation.State = 0;

            //set the flow.
            FlowState();
        }

        #region States
        /////////////////////////////////////////
        // Intro
        /////////////////////////////////////////
        [State(100)]
        public void State1()
        {
            // Passes the base Intro handler with the current state and interaction to
            // EmptyAutomationState.
            _automation.EmptyAutomationState(Intro, StateManager.State, StateManager.Interaction);
        }

        /////////////////////////////////////////
        // Play Question & click on correct answer
        /////////////////////////////////////////
        [State(200)]
        public void State2()
        {
            // When the automation says the activity should end, LetsGo runs instead of any
            // interaction.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    // Snapshot of the interaction taken before PlayQuestion, so the switch acts on
                    // the interaction that was current on entry, even if PlayQuestion moves
                    // StateManager on.
                    _currentInteraction = StateManager.Interaction;

                    // Inner try keeps activity faults (LogActivityError) apart from automation
                    // faults (outer catch, LogAutomationError) and lets the automation step below
                    // still run after PlayQuestion throws.
                    try
                    {
                        PlayQuestion();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            // Passes state 200 and interaction 0, which matches the "200.0" key
                            // that FlowState adds in every mode.
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;

                        // Each call does one mouse step: click the item if no click is in
                        // progress, otherwise walk toward the target and release once WalkToPoint
                        // returns true.
                        case 4:
                            // FailAtAll always answers correctly: the item and the drop location
                            // share the index test_CurrentQuestionIndex.
                            if (_automation.TestMode == TestModes.FailAtAll)
                            {
                                if (!_automation.Controller.IsProcessingClick)
                                {
                                    //Choose the correct item for the specified location:
                                    _walkingPoint = test_ItemSprites[test_CurrentQuestionIndex].Location;
                                    _automation.Controller.ClickOnSprite(test_ItemSprites[test_CurrentQuestionIndex]);
                                }
                                else if (_automation.Controller.WalkToPoint(ref _walkingPoint, test_DropLocations[test_CurrentQuestionIndex], 2))
                                    _automation.Controller.ReleaseMouseButton();
                            }
                            else if (_automation.TestMode == TestModes.AutomationComplete)
                            {
                                //incorrect item for the specific location
                                if (itemToSelect < test_ItemSprites.Count)
                                {
                                    // Wrong-item phase: each item from itemToSelect upward is
                                    // clicked on one call and released in place on the next. For
                                    // example, with 3 items and itemToSelect 0, six calls pick up
                                    // and drop items 0, 1 and 2.
                                    ISprite itemSprite = test_ItemSprites[itemToSelect];
                                    if (!_automation.Controller.IsProcessingClick)
                                        _automation.Controller.ClickOnSprite(itemSprite);
                                    else
                                    {
                                        _automation.Controller.ReleaseMouseButton();
                                        itemToSelect++;
                                    }
                                    // Ends this call here so no drag to a drop location starts
                                    // until every remaining item has been picked up.
                                    break;
                                }

                                //incorrect item for a wrong location - select any incorrect drop location & item:
                                if (nextDropLocation == -1)
                                    nextDropLocation = GetNextIncorrectDropLocation();

                                // Wrong-location phase: the correct item is always picked up but
                                // carried to nextDropLocation, which walks through the wrong
                                // locations and finally reaches the correct one.
                                if (!_automation.Controller.IsProcessingClick)
                                {
                                    //Choose the correct item for the specified location:
                                    _walkingPoint = test_ItemSprites[test_CurrentQuestionIndex].Location;
                                    _automation.Controller.ClickOnSprite(test_ItemSprites[test_CurrentQuestionIndex]);
                                }
                                else if (_automation.Controller.WalkToPoint(ref _walkingPoint, test_DropLocations[nextDropLocation], 2))
                                {
                                    // Arriving at the correct location ends the sequence.
                                    // nextDropLocation is cleared and itemToSelect moves past the
                                    // current question, so a later wrong-item phase starts at the
                                    // following item instead of 0.
                                    if (nextDropLocation == test_CurrentQuestionIndex)
                                    {
                                        nextDropLocation = -1;
                                        itemToSelect = test_CurrentQuestionIndex + 1;
                                    }
                                    else
                                        nextDropLocation = GetNextIncorrectDropLocation();

                                    // Released after the next target is chosen, so the following
                                    // click tick drags toward the updated location.
                                    _automation.Controller.ReleaseMouseButton();
                                }
                            }
                            // GetAnswer is asked with a key built from the question index, for
                            // example "a2" for question 2. When it returns true, the correct drag
                            // is made; otherwise the same two wrong phases as AutomationComplete
                            // run.
                            if (_automation.TestMode == TestModes.FailOnFirstQuestion)
                            {
                                if (_automation.GetAnswer("a" + test_CurrentQuestionIndex))
                                {
                                    if (!_automation.Controller.IsProcessingClick)
                                    {
                                        //Choose the correct item for the specified location:
                                        _walkingPoint = test_ItemSprites[test_CurrentQuestionIndex].Location;
                                        _automation.Controller.ClickOnSprite(test_ItemSprites[test_CurrentQuestionIndex]);
                                    }
                                    else if (_automation.Controller.WalkToPoint(ref _walkingPoint, test_DropLocations[test_CurrentQuestionIndex], 2))
                                    {
                                        // Resets the wrong-answer counters after a correct drop,
                                        // so a later question answered wrongly starts with a fresh
                                        // target and the item after this one.
                                        nextDropLocation = -1;
                                        itemToSelect = test_CurrentQuestionIndex + 1;
                                        _automation.Controller.ReleaseMouseButton();
                                    }
                                }
                                else
                                {
                                    //incorrect item for the specific location
                                    if (itemToSelect < test_ItemSprites.Count)
                                    {
                                        // Same wrong-item phase as AutomationComplete, written in
                                        // an else branch rather than with a break.
                                        ISprite itemSprite = test_ItemSprites[itemToSelect];
                                        if (!_automation.Controller.IsProcessingClick)
                                            _automation.Controller.ClickOnSprite(itemSprite);
                                        else
                                        {
                                            _automation.Controller.ReleaseMouseButton();
                                            itemToSelect++;
                                        }
                                    }
                                    else
                                    {
                                        //incorrect item for a wrong location - select any incorrect drop location & item:
                                        if (nextDropLocation == -1)
                                            nextDropLocation = GetNextIncorrectDropLocation();

                                        // Same wrong-location walk as AutomationComplete, driven
                                        // by GetNextIncorrectDropLocation.
                                        if (!_automation.Controller.IsProcessingClick)
                                        {
                                            //Choose the correct item for the specified location:
                                            _walkingPoint = test_ItemSprites[test_CurrentQuestionIndex].Location;
                                            _automation.Controller.ClickOnSprite(test_ItemSprites[test_CurrentQuestionIndex]);
                                        }
                                        else if (_automation.Controller.WalkToPoint(ref _walkingPoint, test_DropLocations[nextDropLocation], 2))
                                        {
                                            if (nextDropLocation == test_CurrentQuestionIndex)
                                            {
                                                nextDropLocation = -1;
                                                itemToSelect = test_CurrentQuestionIndex + 1;
                                            }
                                            else
                                                nextDropLocation = GetNextIncorrectDropLocation();

                                            _automation.Controller.ReleaseMouseButton();
                                        }
                                    }
                                }
                            }
                            break;
                    }
                }
                catch (Exception e)
                {
                    // Catches anything thrown by the automation steps themselves and logs it
                    // against the current state and interaction.
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /////////////////////////////////////////
        // Correct Answer
        /////////////////////////////////////////
        [State(300)]
        public void State3()
        {
            // Passes the base CorrectAnswer handler to EmptyAutomationState.
            _automation.EmptyAutomationState(CorrectAnswer, StateManager.State, StateManager.Interaction);
        }

        /////////////////////////////////////////
        // Incorrect Answer
        /////////////////////////////////////////
        [State(400)]
        public void State4()
        {
            // Passes the base IncorrectAnswer handler to EmptyAutomationState.
            _automation.EmptyAutomationState(IncorrectAnswer, StateManager.State, StateManager.Interaction);
        }

        /////////////////////////////////////////
        // Incorrect PickUp
        /////////////////////////////////////////
        [State(500)]
        public void State5()
        {
            // Passes the base IncorrectItemPickedUp handler to EmptyAutomationState.
            _automation.EmptyAutomationState(IncorrectItemPickedUp, StateManager.State, StateManager.Interaction);
        }

        /////////////////////////////////////////
        // Activity Complete
        /////////////////////////////////////////
        [State(600)]
        public void State6()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    // Snapshot taken before ActivityComplete runs, for the same reason as in
                    // State2.
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        ActivityComplete();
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

                        case 2:
                            // We need to make sure that we only post result once because Success is called
                            // a second time after audio completes
                            if (!posted)
                            {
                                // VerifyFlowAtEnd receives the running result and its return value
                                // replaces it. The final value is then logged with the base
                                // DataSet and posted.
                                _passed = _automation.VerifyFlowAtEnd(_passed);
                                posted = true;

                                _logger.Info("Final result: " + _passed + " Dataset: " + DataSet, false);
                                _automation.PostFinalResult(_passed);
                            }
                            else
                                _automation.AutomationLetsGo(this);

                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /////////////////////////////////////////
        // Highlight correct Item
        /////////////////////////////////////////
        [State(700)]
        public void State7()
        {
            // Passes the base HilightCorrectItem handler to EmptyAutomationState.
            _automation.EmptyAutomationState(HilightCorrectItem, StateManager.State, StateManager.Interaction);
        }

        /////////////////////////////////////////
        // Highlight correct drop location
        /////////////////////////////////////////
        [State(800)]
        public void State8()
        {
            // Passes the base HilightCorrectLocation handler to EmptyAutomationState.
            _automation.EmptyAutomationState(HilightCorrectLocation, StateManager.State, StateManager.Interaction);
        }

        #endregion

        #region Helper Methods
        /// <summary>
        /// Builds the expected flow as "state.interaction" keys, each added with false and always
        /// with interaction 0. States 100, 200 and 600 are added in every mode. FailAtAll adds only
        /// 300, because it never answers wrongly. AutomationComplete and FailOnFirstQuestion also
        /// add 400, 500, 700 and 800.
        /// </summary>
        public void FlowState()
        {
            _automation.Flow.Add(string.Format("{0}.{1}", 100, 0), false);
            _automation.Flow.Add(string.Format("{0}.{1}", 200, 0), false);
            _automation.Flow.Add(string.Format("{0}.{1}", 600, 0), false);

            //now check the mode:
            if (_automation.TestMode == TestModes.FailAtAll)
            {
                _automation.Flow.Add(string.Format("{0}.{1}", 300, 0), false);
            }
            if (_automation.TestMode == TestModes.AutomationComplete)
            {
                _automation.Flow.Add(string.Format("{0}.{1}", 300, 0), false);
                _automation.Flow.Add(string.Format("{0}.{1}", 400, 0), false);
                _automation.Flow.Add(string.Format("{0}.{1}", 500, 0), false);
                _automation.Flow.Add(string.Format("{0}.{1}", 700, 0), false);
                _automation.Flow.Add(string.Format("{0}.{1}", 800, 0), false);
            }
            if (_automation.TestMode == TestModes.FailOnFirstQuestion)
            {
                _automation.Flow.Add(string.Format("{0}.{1}", 300, 0), false);
                _automation.Flow.Add(string.Format("{0}.{1}", 400, 0), false);
                _automation.Flow.Add(string.Format("{0}.{1}", 500, 0), false);
                _automation.Flow.Add(string.Format("{0}.{1}", 700, 0), false);
                _automation.Flow.Add(string.Format("{0}.{1}", 800, 0), false);
            }
        }
        
        /// <summary>
        /// Returns wrong drop-location indexes in ascending order, skipping the current question's
        /// index, and then returns the correct index once they run out. For example, with 3
        /// locations, question 1 and the cursor at -1, successive calls return 0, then 2, then 1.
        /// The last call resets the cursor, and State2 treats that return as the end of the
        /// sequence.
        /// </summary>
        private int GetNextIncorrectDropLocation()
        {
            // This local hides the field of the same name; callers assign the returned value to
            // the field themselves.
            int nextDropLocation = previouslySelectedDropLocation + 1;
            // Skips the correct index only when it comes next, so it is never returned as a wrong
            // target.
            if (nextDropLocation == test_CurrentQuestionIndex)
                nextDropLocation += 1;

            // Running past the end returns the correct index. With a single drop location and
            // question 0, the first call returns 0 straight away.
            if (nextDropLocation >= test_DropLocations.Count)
            {
                //all drop locations have been tested once
                nextDropLocation = test_CurrentQuestionIndex;
                // Restarting the cursor lets the next question cycle through the wrong locations
                // from index 0 again.
                previouslySelectedDropLocation = -1;
                return nextDropLocation;
            }
            else
            {
                // Stores the returned index so the next call continues after it.
                previouslySelectedDropLocation = nextDropLocation;
                return nextDropLocation;
            }
        }
        #endregion
    }
}
