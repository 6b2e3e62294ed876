/*
 * Drives the word-book activity automatically as a subclass of it: each numbered state method
 * first runs the base activity's own handler for that state, then takes one automation step chosen
 * by the current interaction. The run has three phases that share flag fields. First it clicks the
 * tab and icon of every entry in the active dataset, then it clicks enabled tabs in turn for a
 * limited time, and last it posts the final result. State1 at interaction 10 picks the phase from
 * the two flags, while State4 sets the first flag and starts the exploratory timer. The
 * constructor fills the flow map, and entries for states 4 and 5 may be added as the run goes on.
 */
using System;
using Automation = Lanvania.Automation;
using ValneRex.Sprites;
using ValneRex.Manager;
using ValneRex.Primitives;
using ValneRex.Attributes;
using QuaviTix.DynamicDataPOCOs;
using SelvoVel.MyWordBook;
using Icon=SelvoVel.MyWordBook.Icon;


namespace SelvoVel.Test_MyWordBook
{
    #region Test_MyWordBook
    [AutomationActivityTest]
    [AutomationMode(TestModes.Quick, true)]
    public class Test_MyWordBook : global::SelvoVel.MyWordBook.MyWordBook
    {
        private const int TWO = 2;
        private const int THREE = 3;
        private const int SEVENTEEN = 17; // Limit number of tabs to 17 to fit in same screen.
        /// <summary>
        /// Length of the exploratory phase in milliseconds, since it is compared with elapsed
        /// TotalMilliseconds; 55000 is 55 seconds counted from _exploratoryStartTime.
        /// </summary>
        private const int EXPLORATORY_TIMER = 55000;

        private readonly Automation.IAutomation _automation;
        private readonly Interface.Framework.ILogger _logger;

        // ---------------------------------------------------
        // Automation Timers
        // ---------------------------------------------------
        private DateTime _startTime;
        /// <summary>
        /// Set when State4 reaches interaction 0; ExploratoryClicking measures its time limit from
        /// this moment.
        /// </summary>
        private DateTime _exploratoryStartTime;

        // ---------------------------------------------------
        // Primitives
        // ---------------------------------------------------
        private readonly IDateTime _dateTime;

        // ---------------------------------------------------
        // Automation primitives
        // ---------------------------------------------------
        private int _currentInteraction = -1;
        /// <summary>
        /// Overwritten by each VerifyFlow call; EndActivity passes the latest value to
        /// VerifyFlowAtEnd.
        /// </summary>
        private bool _passed = true;
        /// <summary>
        /// Set once the final result is posted, so EndActivity posts only once and afterwards hands
        /// control back through AutomationLetsGo.
        /// </summary>
        private bool _posted = false;

        /// <summary>
        /// Step counters for the two click sequences: FindAndClickNewIcons cycles 0 to 3 and
        /// ExploratoryClicking cycles 0 to 1, one step per call, because a click takes two calls to
        /// press and release.
        /// </summary>
        private int _clickNewIcons_switch = 0;
        private int _exploratoryClicking_switch = 0;
        /// <summary>
        /// Position in the active dataset's word list; it advances only after both the tab and the
        /// icon of the current entry have been clicked.
        /// </summary>
        private int _datasetNewWords_Index = 0;
        /// <summary>
        /// Position in the full Test_TabsList for exploratory clicking, running up to
        /// _numOfEnabledTabs - 1.
        /// </summary>
        private int _exploratoryClicking_index = 0;

        /// <summary>
        /// Count of non-grayed tabs, capped at SEVENTEEN and filled by CheckEnabledTabs; it bounds
        /// the exploratory index, and while it is 0 the first exploratory click ends that phase
        /// because 0 &lt; -1 is false.
        /// </summary>
        private int _numOfEnabledTabs = 0;

        /// <summary>
        /// Phase flags read by State1 at interaction 10: with neither set it clicks dataset words,
        /// with only the first set it does exploratory clicking, and any other combination ends the
        /// activity.
        /// </summary>
        private bool _newWordsClicked = false;
        private bool _exploratoryTabsClicked = false;

        /// <summary>
        /// Guards CheckEnabledTabs so the tabs are counted only once, however often interaction 9
        /// is reached.
        /// </summary>
        private bool onceThrough = false;

        // ---------------------------------------------------
        // Automation Variables
        // ---------------------------------------------------
        private MyWordBookDatasetData _datasetNewWords = null;
        /// <summary>
        /// Sprite chosen by a search step and clicked by the following click step; it keeps its
        /// previous value when a search finds no match.
        /// </summary>
        private ISprite _picToClick = null;

        /// <summary>
        /// Minimum milliseconds between steps of FindAndClickNewIcons; at 0 any positive elapsed
        /// time lets the next step run.
        /// </summary>
        private int waitTime = 0;

        /// <summary>
        /// Registers this activity with the automation and then fills the flow map; SetFlow reads
        /// DataSet, so the flow map depends on the value available once the base constructor has
        /// run.
        /// </summary>
        public Test_MyWordBook(ActivityDependencies dependencies, Automation.IAutomation auto, IDateTime dateTime)
            : base(dependencies)
        {
            _dateTime = dateTime;

            _automation = auto;
            _logger = dependencies.Logger;
            _automation.SetupAutomation(this, true);

            SetFlow();
        }

        #region Automation
        #region State Methods
        /// <summary>
        /// Handles the intro state: when the automation says to end, LetsGo is called instead;
        /// otherwise Intro runs first, its exceptions logged as activity errors apart from
        /// automation errors, and then the interaction picks the step: 1 loads the dataset, 9
        /// counts tabs and 10 runs whichever phase the flags select.
        /// </summary>
        [State(1)]
        public void State1()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    // Captured before Intro runs, so the switch acts on the interaction in effect
                    // at entry even if Intro changes StateManager.Interaction.
                    _currentInteraction = StateManager.Interaction;

                    #region Intro()
                    try
                    {
                        Intro();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }
                    #endregion Intro()

                    switch (_currentInteraction)
                    {
                        case 0: // WaitingForTap_State
                            _passed = _automation.VerifyFlow(this.StateManager.State, _currentInteraction);
                            break;
                        case 1: // ExitInstructions_State
                            GrabDatasetInfo();
                            break;
                        case 9:
                            CheckEnabledTabs();
                            break;
                        case 10:
                            // New words come first, exploratory clicking follows once State4 has
                            // set _newWordsClicked, and every other flag combination goes to
                            // EndActivity.
                            if (!_newWordsClicked && !_exploratoryTabsClicked)
                                FindAndClickNewIcons();
                            else if (_newWordsClicked && !_exploratoryTabsClicked)
                                ExploratoryClicking();
                            else
                                EndActivity();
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
        /// Handles the item-clicked state: interaction 3 continues the dataset click sequence, and
        /// interaction 2 registers state 4 in the flow map once every item to click has been
        /// clicked.
        /// </summary>
        [State(2)]
        public void State2()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    #region ItemClicked()
                    try
                    {
                        ItemClicked();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }
                    #endregion ItemClicked()

                    switch (_currentInteraction)
                    {
                        case 0: // UpdateDisplay_State
                            _passed = _automation.VerifyFlow(this.StateManager.State, _currentInteraction);
                            break;
                        case 2:
                            // The ContainsKey check keeps the state 4 key from being added twice,
                            // since State3 can add the same key.
                            if (test_itemsClickedCount == test_NumItemsToClick)
                            {
                                if (!_automation.Flow.ContainsKey(String.Format("{0}.0", 4)))
                                {
                                    _automation.Flow.Add(String.Format("{0}.0", 4), false);
                                }
                            }
                            break;
                        case 3:
                            FindAndClickNewIcons();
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
        /// Same pattern for the animation state: interaction 4 may register states 4 and 5,
        /// interaction 5 does nothing extra, and interaction 6 resumes the dataset click sequence.
        /// </summary>
        [State(3)]
        public void State3()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    #region AnimationItemClicked()
                    try
                    {
                        AnimationItemClicked();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }
                    #endregion AnimationItemClicked()

                    switch (_currentInteraction)
                    {
                        case 0:
                            _passed = _automation.VerifyFlow(this.StateManager.State, _currentInteraction);
                            break;
                        case 4:
                            if (test_itemsClickedCount == test_NumItemsToClick)
                            {
                                if (!_automation.Flow.ContainsKey(String.Format("{0}.0", 4)))
                                {
                                    _automation.Flow.Add(String.Format("{0}.0", 4), false);
                                }
                            }

                            // When the base activity reports it is over, the flow map also gets an
                            // entry for state 5.
                            if (test_activityOver)
                            {
                                if (!_automation.Flow.ContainsKey(String.Format("{0}.0", 5)))
                                {
                                    _automation.Flow.Add(String.Format("{0}.0", 5), false);
                                }
                            }
                            break;
                        case 5:
                            break;
                        case 6:
                            FindAndClickNewIcons();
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
        /// Interaction 0 ends the new-words phase and starts the exploratory timer; interaction 1
        /// runs exploratory clicking until the timer or the tab count runs out.
        /// </summary>
        [State(4)]
        public void State4()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    #region ReviewMoreWords()
                    try
                    {
                        ReviewMoreWords();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }
                    #endregion ReviewMoreWords()

                    switch (_currentInteraction)
                    {
                        case 0: // UpdateDisplay_State
                            _passed = _automation.VerifyFlow(this.StateManager.State, _currentInteraction);
                            // Setting this flag switches State1's interaction-10 dispatch over to
                            // ExploratoryClicking.
                            _newWordsClicked = true;
                            _exploratoryStartTime = _dateTime.Now;
                            break;
                        case 1:
                            ExploratoryClicking();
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
        /// Interaction 0 registers state 5 if the activity is over and then verifies the flow;
        /// interaction 1 posts the result through EndActivity.
        /// </summary>
        [State(5)]
        public void State5()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    #region ActivityOver()
                    try
                    {
                        ActivityOver();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }
                    #endregion ActivityOver()

                    switch (_currentInteraction)
                    {
                        case 0:
                            // Added here as well, before VerifyFlow, in case State3 did not add
                            // it.
                            if (test_activityOver)
                            {
                                if (!_automation.Flow.ContainsKey(String.Format("{0}.0", 5)))
                                {
                                    _automation.Flow.Add(String.Format("{0}.0", 5), false);
                                }
                            }

                            _passed = _automation.VerifyFlow(this.StateManager.State, _currentInteraction);
                            break;
                        case 1:
                            EndActivity();
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }
        #endregion State Methods

        #region Helper Methods
        /// <summary>
        /// Performs a click over two calls. When no click is in progress it presses on the sprite
        /// and returns false, and on a later call, with the click still being processed, it
        /// releases the button and returns true. Callers advance their step only on true.
        /// </summary>
        private bool ClickPic(ISprite IGraphic, bool centered = true)
        {
            if (!_automation.Controller.IsProcessingClick)
            {
                _automation.Controller.ClickOnSprite(IGraphic, centered, 0, 0, 0, 10);
                return false;
            }
            else
            {
                _automation.Controller.ReleaseMouseButton();
                return true;
            }
        }

        /// <summary>
        /// Loads the word entries of the active dataset, which FindAndClickNewIcons walks by index;
        /// it then requests data for every dataset from 1 through DataSet and keeps none of those
        /// results.
        /// </summary>
        private void GrabDatasetInfo()
        {
            // Grab data for active dataset.
            _datasetNewWords = Test_DynamicDataProvider.GetDatasetData(DataSet);

            for (int i = 1; i <= DataSet; i++)
            {
                Test_DynamicDataProvider.GetDatasetData(i);
            }
        }

        /// <summary>
        /// Counts non-grayed tabs on the first call only and caps the count; for example, 20
        /// enabled tabs give 17, so exploratory clicking visits indices 0 to 16.
        /// </summary>
        private void CheckEnabledTabs()
        {
            if (!onceThrough)
            {                
                foreach (Tab tab in Test_TabsList)
                {
                    // Only consider enabled Tabs.
                    if (!tab.Image.IsGrayed)
                    {
                        _numOfEnabledTabs++;
                    }
                }

                if (_numOfEnabledTabs > SEVENTEEN)
                {
                    _numOfEnabledTabs = SEVENTEEN;
                }
            }

            // Set after the check, so a call that found no enabled tabs is not repeated either.
            onceThrough = true;
        }

        /// <summary>
        /// Walks the active dataset's entries one step per call. Step 0 finds the tab whose media
        /// name contains the entry's category, step 1 clicks it, step 2 finds the icon with the
        /// entry's icon name in the selected tab, and step 3 clicks that icon and moves to the next
        /// entry. A search that finds nothing leaves the step unchanged, so it is retried on the
        /// next call.
        /// </summary>
        private void FindAndClickNewIcons()
        {
            string datasetCategoryName = String.Empty;
            string datasetIconName = String.Empty;

            // Steps run only after waitTime milliseconds since the last step; _startTime starts at
            // its default value, so the first call always passes.
            if ((_dateTime.Now - _startTime).TotalMilliseconds > waitTime)
            {
                switch (_clickNewIcons_switch)
                {
                    case 0:
                        // Throws if the dataset has not been loaded or has no entries; the calling
                        // state method catches this as an automation error.
                        datasetCategoryName = _datasetNewWords.MyWordBookDatas[_datasetNewWords_Index].Category;

                        foreach (Tab tab in Test_TabsList)
                        {
                            if (tab.Image.MediaName.Contains(datasetCategoryName))
                            {
                                _picToClick = tab.Image;

                                _clickNewIcons_switch = 1;
                                break;
                            }
                        }

                        break;
                    case 1:
                        if (ClickPic(_picToClick, true))
                            _clickNewIcons_switch = 2;

                        break;
                    case 2:
                        datasetIconName = _datasetNewWords.MyWordBookDatas[_datasetNewWords_Index].IconName;

                        foreach (Icon icon in Test_SelectedTab.Icons)
                        {
                            if (icon.Name == datasetIconName)
                            {
                                _picToClick = icon.BackgroundGraphic;

                                _clickNewIcons_switch = 3;
                                break;
                            }
                        }
                        break;
                    case 3:
                        if (ClickPic(_picToClick, true))
                        {
                            // On the last entry neither the index nor the step changes, so this
                            // step repeats on later calls.
                            if (_datasetNewWords_Index < _datasetNewWords.MyWordBookDatas.Count - 1)
                            {
                                _datasetNewWords_Index++;
                                _clickNewIcons_switch = 0;
                            }
                        }
                        break;
                }

                // Reset after every step, including a search that found nothing, so the wait
                // applies between all steps.
                _startTime = _dateTime.Now;
            }
        }

        /// <summary>
        /// Until EXPLORATORY_TIMER runs out, clicks enabled tabs by index. Once the time is up it
        /// stops clicking and sets _exploratoryTabsClicked.
        /// </summary>
        private void ExploratoryClicking()
        {
            string tabName = String.Empty;

            if ((_dateTime.Now - _exploratoryStartTime).TotalMilliseconds < EXPLORATORY_TIMER)
            {
                switch (_exploratoryClicking_switch)
                {
                    case 0:
                        // The name comes from the tab at the current index of the full list, which
                        // may be grayed; the loop below then picks the first non-grayed tab whose
                        // media name contains it.
                        tabName = Test_TabsList[_exploratoryClicking_index].Category.Name;

                        foreach (Tab tab in Test_TabsList)
                        {
                            if (!tab.Image.IsGrayed)
                            {
                                if (tab.Image.MediaName.Contains(tabName))
                                {
                                    _picToClick = tab.Image;
                                    break;
                                }
                            }
                        }

                        // Moves to the click step even when no tab matched, in which case
                        // _picToClick still holds the last sprite chosen.
                        _exploratoryClicking_switch = 1;
                        break;
                    case 1:
                        if (ClickPic(_picToClick, true))
                        {
                            // The index goes up to _numOfEnabledTabs - 1, and the click at that index
                            // sets the done flag.
                            if (_exploratoryClicking_index < _numOfEnabledTabs - 1)
                            { 
                                _exploratoryClicking_index++;
                            }
                            else
                            { 
                                _exploratoryTabsClicked = true;
                            }

                            _exploratoryClicking_switch = 0;
                        }
                        break;
                }
            }
            else
            {
                // The time-out ends the phase even if not every enabled tab was clicked.
                _exploratoryTabsClicked = true;
            }
        }

        /// <summary>
        /// On the first call it verifies the whole flow, logs the outcome and posts the result; any
        /// later call only hands control back through AutomationLetsGo, so the result is posted
        /// once.
        /// </summary>
        private void EndActivity()
        {
            if (!_posted)
            {
                _passed = _automation.VerifyFlowAtEnd(_passed);

                _logger.Info("Final result: " + _passed + " TestMode: " + _automation.TestMode.ToString() + " Dataset: " + DataSet);
                _posted = true;
                _automation.PostFinalResult(_passed);
            }
            else
                _automation.AutomationLetsGo(this);
        }

        // Set the flow states and test transitions here.
        private void SetFlow()
        {
            // WaitingForTap_State
            _automation.Flow.Add(String.Format("{0}.0", 1), false);

            // Datasets 1 - 20 check FlowMap2
            if (DataSet < 21)
            {
                // Exactly one of state 2 or state 3 is registered for any DataSet; values below
                // 21, including 0 or negative ones, fall here.
                _automation.Flow.Add(String.Format("{0}.0", 2), false);
            }

            // Datasets 21 - 40 check FlowMap3
            if (DataSet > 20 && DataSet < 41)
            {
                _automation.Flow.Add(String.Format("{0}.0", 3), false);
            }

            // Datasets above 40 alternate between both flow maps
            if (DataSet > 40)
            {
                // Even Datasets check FlowMap3
                if (DataSet % 2 == 0)
                {
                    // For example, dataset 42 registers state 3 and dataset 43 registers state 2.
                    _automation.Flow.Add(String.Format("{0}.0", 3), false);
                }
                else // Odd DataSets check FlowMap2
                {
                    _automation.Flow.Add(String.Format("{0}.0", 2), false);
                }
            }
        }
        #endregion Helper Methods
        #endregion Automation
    }
    #endregion Test_MyWordBook
}
