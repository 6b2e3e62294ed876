/*
 * Drives the ListenToAStory activity through a scripted run and reports pass or fail. Each method
 * marked with a State attribute runs the matching base activity step inside a try block, then acts
 * on StateManager.Interaction to click, take a screenshot or press MoveOn. A second counter,
 * _automation.State, steps through the per-page walk in ProcessPageTurnsAndWordClicks, where
 * negative values are timed waits left through PreviousState. Screenshots go to
 * FirstScreenshotDone, which sends them to CompareImage, and ImageCompareDone clears _passed on a
 * failed or unknown result. The book is read once with screenshots, word clicks and hotspot
 * clicks, then replayed through MoveOn without screenshots, and after the replay's last page the
 * final result is posted once.
 */
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.UI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelvoVel.Test_ListenToAStory
{
    /// <summary>
    /// Subclasses the activity so each state handler can run the base step itself and then add
    /// automated input for the same interaction; a product exception from the base step is logged
    /// as a test failure instead of stopping the handler.
    /// </summary>
    [AutomationActivityTest]
    public class Test_ListenToAStory : ListenToAStory.ListenToAStory
    {
        /// <summary>
        /// ListenToAStory's state numbers, by the names this test gives them.
        /// </summary>
        private static class InteractionStates
        {
            public const int Initial = IntroState;
            public const int TargetWords = PresentTargetWordsState;
            public const int LookForWords = LookForWordsState;
            public const int PlayStoryAnimation = PlayStoryAnimationState;
            public const int SetupFirstPage = SetupBookState;
            public const int ReadPage = ReadPageState;
            public const int LetsGo = LetsGoState;
        }

        /// <summary>
        /// The steps of the automation's own page walk, in the order it goes through them.
        /// </summary>
        private enum AutomationState
        {
            /// <summary>
            /// Values run 0 to 6 in declaration order and the walk moves between them with += 1, so
            /// reordering them changes the walk; the same counter also holds the waits -5 to -1,
            /// and State300 writes -3 and 1 into it directly.
            /// </summary>
            StartInput,
            GatherInput,
            PerformInteraction,
            ProcessInput,
            DoNotHandle,
            TurnThePage,
            HandleResult
        }

        private readonly IAutomation _automation;
        private readonly ILogger _logger;
        /// <summary>
        /// Current pointer position of a touch page-turn drag: PageTurn sets it at the press point
        /// and WalkToPoint moves it by ref toward dropSpot on each later call.
        /// </summary>
        private Point walkingPoint;
        private Point dropSpot;
        private string workingWord;
        private DateTime _startTime;
        private readonly IDateTime _autoDateTime;
        private readonly IAutomationDetector _automationDetector;

        /// <summary>
        /// Copy of StateManager.Interaction taken before the base step runs, so the switch acts on
        /// the interaction that was current on entry; -1 until the first state runs.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// Set once the final result is posted, so HandleResult posts only once and calls
        /// AutomationLetsGo afterwards.
        /// </summary>
        private bool posted = false;
        private bool imageCompareDone = false;
        /// <summary>
        /// Starts true; exceptions and image compare results only clear it, and VerifyFlowAtEnd
        /// returns the value that is finally posted.
        /// </summary>
        private bool _passed = true;
        private string ImageBeingCompared = string.Empty;
        private string ImageName = string.Empty;
        /// <summary>
        /// Next page number for screenshot names; GatherInput post-increments it, so the first page
        /// is Page-1 and the counter then holds 2.
        /// </summary>
        private int PageNum = 1;
        /// <summary>
        /// False during the first reading and true once MoveOn was pressed on the last page; while
        /// true the cover and page screenshots are skipped and the last page leads to HandleResult.
        /// </summary>
        private bool PlayAgainDone = false;
        private bool lastPage = false;
        private bool lastPageWordClickDone = false;
        private bool letsGoAudioPlayed = false;
        /// <summary>
        /// Words of the current page, one inner list per text box that has text, rebuilt in
        /// ReadPage interaction 1.
        /// </summary>
        private List<List<string>> wordList;
        /// <summary>
        /// Milliseconds State300 waits before the cover screenshot and again before turning the
        /// page; State1 sets it to 99 outside GUI mode and 3000 in GUI mode, so 2000 applies only
        /// until interaction 0 of the first state is handled.
        /// </summary>
        private int waitTime = 2000;

        /// <summary>
        /// Set by FirstScreenshotDone, or directly by State300 on the replay; State300 starts
        /// turning the cover only once it is true.
        /// </summary>
        private bool snapshotDone = false;
        /// <summary>
        /// Position in wordList[groupIndex]; ClickOnWord advances it per word and resets it to 0
        /// when it moves to the next group, while PerformInteraction leaves it as it is.
        /// </summary>
        private int wordIndex = 0;
        private int groupIndex = 0;
        /// <summary>
        /// Lower-cased word mapped to its running count on the current page, giving each click the
        /// 1-based occurrence of that word to look up.
        /// </summary>
        Dictionary<string, int> playedWordList = new Dictionary<string, int>();
        public override bool IsPrintingEnabled { get { return true; } }
        private int previous_automationState = 0;
        /// <summary>
        /// Entry of test_page.HotSpots to click next; reset to 0 when word clicking ends and
        /// advanced after each -4 wait.
        /// </summary>
        private int hotspotIndex = 0;

        public Test_ListenToAStory(ActivityDependencies dependencies, IAutomation auto, IDateTime dateTime, IAutomationDetector automationDetector, IBookFactory bookFactory, IDynamicDataProvider ddp)
            : base(dependencies, bookFactory, ddp)
        {
            _autoDateTime = dateTime;
            _automationDetector = automationDetector;
            _automation = auto;
            _logger = dependencies.Logger;

            // Hooks this activity into the automation first; the Flow entries added next are what
            // VerifyFlow checks as each state reaches interaction 0.
            _automation.SetupAutomation(this, true);


            // Each entry is a state number followed by .0, naming interaction 0 of a state the run
            // must pass through; these four are expected for every DataSet.
            _automation.Flow.Add(string.Format("{0}.0", (int)InteractionStates.Initial));
            _automation.Flow.Add(string.Format("{0}.0", (int)InteractionStates.TargetWords));
            _automation.Flow.Add(string.Format("{0}.0", (int)InteractionStates.SetupFirstPage));
            _automation.Flow.Add(string.Format("{0}.0", (int)InteractionStates.ReadPage));

            // Optional states depend on DataSet: 24 adds both the animation and LookForWords, 12
            // adds neither, 5 adds only LookForWords.
            if (DataSet >= 22 && DataSet <= 26)
            {
                _automation.Flow.Add(string.Format("{0}.0", (int)InteractionStates.PlayStoryAnimation));
            }
            if(DataSet <= 10 || (DataSet >= 16 && DataSet <= 42))
            {
                _automation.Flow.Add(string.Format("{0}.0", (int)InteractionStates.LookForWords));
            }
        }

        [State((int)InteractionStates.Initial)]
        public void State1()
        {
            // Every state method starts the same way: once CheckToEndActivity reports true, it
            // hands off to LetsGo instead of running the current step.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                _currentInteraction = StateManager.Interaction;
                // The inner try separates product failures in the base step from script failures
                // in the switch; both mark the test failed and set EndTest, and after a product
                // exception the switch still runs for the same interaction.
                try
                {
                    Intro();
                }
                catch (Exception e)
                {
                    _logger.Error
                        (
                        "Test FAILED in State:Interaction "
                        + StateManager.State + ":" + StateManager.Interaction + " due to Product exception : "
                            + e.Message
                        );
                    _logger.Error(e.StackTrace);
                    _passed = false;
                    _automation.EndTest = true;
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        // Chooses the State300 wait: 99 ms when not in GUI mode, 3000 ms when in
                        // it.
                        if (!_automationDetector.IsGUIMode)
                        {
                            waitTime = 99;
                        }
                        else waitTime = 3000;
                        AccountForSpecialAudioFilesThatAreNotUsedYet();
                        break;
                }
            }
            catch (Exception e)
            {
                _logger.Error
                    (
                    "Script error in State:Interaction "
                    + StateManager.State + ":" + StateManager.Interaction + " : "
                        + e.Message
                    );
                _logger.Error(e.StackTrace);
                _passed = false;
                _automation.EndTest = true;
            }
        }

        /// <summary>
        /// Registers the emptyaudio background clip as required, outside GUI mode only; in this
        /// class it runs once, from interaction 0 of the first state.
        /// </summary>
        private void AccountForSpecialAudioFilesThatAreNotUsedYet()
        {
            // emptyaudio is also used in TTI beginning Set-09_Pg-178_P-CT_080_Be Quiet_Please_V3A.indd
            // need to account for it by calling it here...
            if (!_automationDetector.IsGUIMode)
            {
                InitializeAudio("emptyaudio", Interface.Enum.AudioType.Background, Interface.Enum.AudioRequirement.Required);
            }
        }

        [State((int)InteractionStates.TargetWords)]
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
                    PresentTargetWords();
                }
                catch (Exception e)
                {
                    _logger.Error
                        (
                        "Test FAILED in State:Interaction "
                        + StateManager.State + ":" + StateManager.Interaction + " due to Product exception : "
                            + e.Message
                        );
                    _logger.Error(e.StackTrace);
                    _passed = false;
                    _automation.EndTest = true;
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    // Interaction 15 disables the utility bar if it is showing and resets the
                    // sub-state to StartInput so interaction 16 can take its screenshot.
                    case 15:
                        {
                            var state = ((INavBar)UtilBar).IsShowing;
                            if (state.GetValueOrDefault() && state.HasValue)
                            {
                                if (_automation.Verbose) _logger.Info("**** DEBUG **** -- Disable the UtilBar!");
                                ((INavBar)UtilBar).Disable();
                            }
                            _automation.State = 0;
                            snapshotDone = false;
                        }
                        break;
                    case 16:
                        // Guarded by StartInput and then advanced, so the intro screenshot is
                        // requested once even if this interaction is handled on several calls;
                        // FirstScreenshotDone moves the sub-state on again.
                        if (_automation.State == (int)AutomationState.StartInput)
                        {
                            ImageName = "IntroScreen";
                            snapshotDone = false;
                            if (_automation.Verbose)
                            {
                                _logger.Info("@@@@ DEBUG @@@@ - 2.16 - automation.state = " + _automation.State + " ScreenShot - (" + ImageName + ")");
                            }
                            _automation.TakeScreenshot(FirstScreenshotDone);
                            _automation.State += 1;
                        }
                        break;
                    case 17:
                        {
                            // Once the nav bar shows, presses MoveOn and resets the sub-state to
                            // StartInput for the next state.
                            var state = NavBar.IsShowing;
                            if (state.GetValueOrDefault() && state.HasValue)
                            {
                                OnMoveOnButton();
                                _automation.State = (int)AutomationState.StartInput;
                            }
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                _logger.Error
                    (
                    "Script error in State:Interaction "
                    + StateManager.State + ":" + StateManager.Interaction + " : "
                        + e.Message
                    );
                _logger.Error(e.StackTrace);
                _passed = false;
                _automation.EndTest = true;
            }
        }

        [State((int)InteractionStates.LookForWords)]
        public void LookForWords()
        {
            // LookForWords and LetsGo have no scripted input; both pass the base step with the
            // current state and interaction to EmptyAutomationState.
            _automation.EmptyAutomationState(base.LookForWords, StateManager.State, StateManager.Interaction);
        }
        [State((int)InteractionStates.LetsGo)]
        public void LetsGo()
        {
            _automation.EmptyAutomationState(base.LetsGo, StateManager.State, StateManager.Interaction);
        }

        [State((int)InteractionStates.PlayStoryAnimation)]
        public void PlayStoryAnimation()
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
                    base.PlayStoryAnimation();
                }
                catch (Exception e)
                {
                    _logger.Error
                        (
                        "Test FAILED in State:Interaction "
                        + StateManager.State + ":" + StateManager.Interaction + " due to Product exception : "
                            + e.Message
                        );
                    _logger.Error(e.StackTrace);
                    _passed = false;
                    _automation.EndTest = true;
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    // Interaction 4 records when the animation step began; interaction 5 measures
                    // from it.
                    case 4:
                        _startTime = _autoDateTime.Now;
                        break;
                    case 5:
                        {
                            // Example: if interaction 5 is handled 600 ms after interaction 4 this
                            // breaks and the next call checks again; past 1000 ms MoveOn is
                            // pressed once it is enabled and the nav bar shows.
                            if ((_autoDateTime.Now - _startTime).TotalMilliseconds < 1000)
                            {
                                // give the movie some more time to be sure it finishes playing its final few frames
                                break;
                            }
                            if (NavBar.IsButtonEnabled(NavBarButton.MoveOn))
                            {
                                var state = NavBar.IsShowing;
                                if (state.GetValueOrDefault() && state.HasValue)
                                {
                                    _automation.State = (int)AutomationState.StartInput;
                                    OnMoveOnButton();
                                }
                            }
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                _logger.Error
                    (
                    "Script error in State:Interaction "
                    + StateManager.State + ":" + StateManager.Interaction + " : "
                        + e.Message
                    );
                _logger.Error(e.StackTrace);
                _passed = false;
                _automation.EndTest = true;
            }
        }

        [State((int)InteractionStates.SetupFirstPage)]
        public void State300()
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
                    SetupFirstPage();
                }
                catch (Exception e)
                {
                    _logger.Error
                        (
                        "Test FAILED in State:Interaction "
                        + StateManager.State + ":" + StateManager.Interaction + " due to Product exception : "
                            + e.Message
                        );
                    _logger.Error(e.StackTrace);
                    _passed = false;
                    _automation.EndTest = true;
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    // Interaction 6 hides the utility bar, starts the wait timer and parks the
                    // sub-state at -3, the value interaction 7 looks for before the cover
                    // screenshot; a mouse button still held is released.
                    case 6:
                        {
                            var state = ((INavBar)UtilBar).IsShowing;
                            if (state.GetValueOrDefault() && state.HasValue) ((INavBar)UtilBar).LegacyHide(true);
                            _startTime = _autoDateTime.Now;
                            _automation.State = -3;
                            snapshotDone = false;
                            if (_automation.Controller.IsProcessingClick) _automation.Controller.ReleaseMouseButton(0, true);
                        }
                        break;
                    case 7:
                        if (!snapshotDone)
                        {
                            if ((_autoDateTime.Now - _startTime).TotalMilliseconds > waitTime)
                            {
                                // With waitTime 3000 the cover screenshot is requested on the
                                // first call more than 3 s after interaction 6; setting the
                                // sub-state to 1 stops a second request, and the timer restarts
                                // for the page-turn wait.
                                if (_automation.State == -3 && !PlayAgainDone)
                                {
                                    ImageName = "CoverPage";
                                    if (_automation.Verbose)
                                    {
                                        _logger.Info("@@@@ DEBUG @@@@ - 300.5 - automation.state = " + _automation.State + " ScreenShot - (" + ImageName + ")");
                                    }

                                    snapshotDone = false;
                                    _automation.TakeScreenshot(FirstScreenshotDone);
                                    _startTime = _autoDateTime.Now;
                                    _automation.State = 1;
                                }
                                // On the replay no cover screenshot is taken: snapshotDone is set
                                // directly so the page-turn branch runs after one more wait.
                                if (PlayAgainDone)
                                {
                                    snapshotDone = true;
                                    _startTime = _autoDateTime.Now;
                                }
                            }
                        }
                        else
                        {
                            // PageTurn is called on every pass after the wait, because it presses
                            // on one call and releases or drags on later ones.
                            if ((_autoDateTime.Now - _startTime).TotalMilliseconds > waitTime)
                            {
                                _automation.State = 0;
                                PageTurn();
                            }
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                _logger.Error
                    (
                    "Script error in State:Interaction "
                    + StateManager.State + ":" + StateManager.Interaction + " : "
                        + e.Message
                    );
                _logger.Error(e.StackTrace);
                _passed = false;
                _automation.EndTest = true;
            }
        }

        [State((int)InteractionStates.ReadPage)]
        public void ReadPage()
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
                    base.ReadPage();
                }
                catch (Exception e)
                {
                    _logger.Error
                        (
                        "Test FAILED in State:Interaction "
                        + StateManager.State + ":" + StateManager.Interaction + " due to Product exception : "
                            + e.Message
                        );
                    _logger.Error(e.StackTrace);
                    _passed = false;
                    _automation.EndTest = true;
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    // Interaction 1 prepares a page: hides the utility bar, restarts the timer and
                    // rebuilds wordList from the page's text boxes.
                    case 1:
                        var state = ((INavBar)UtilBar).IsShowing;
                        if (state.GetValueOrDefault() && state.HasValue) ((INavBar)UtilBar).LegacyHide(true);
                        _startTime = _autoDateTime.Now;
                        snapshotDone = false;

                        // get a list of words on the page
                        wordList = new List<List<string>>();
                        foreach (var kvp in test_page.TextBoxes)
                        {
                            // Text boxes with no text object or no string are skipped and add no
                            // group.
                            if (kvp.Value == null || kvp.Value.GetText() == null || kvp.Value.GetText().GetText() == null)
                                continue;

                            var str = kvp.Value.GetText().GetText();
                            wordList.AddRange(ToListList(str));
                        }
                        // On the first reading the walk starts at StartInput and takes a page
                        // screenshot; on the replay it goes straight to word clicking.
                        _automation.State = PlayAgainDone ? (int)AutomationState.PerformInteraction : (int)AutomationState.StartInput;
                        break;
                    // Interactions 2 to 4 all drive the same per-page walk.
                    case 2:
                    case 3:
                    case 4:
                        ProcessPageTurnsAndWordClicks();
                        break;
                }
            }
            catch (Exception e)
            {
                _logger.Error
                    (
                    "Script error in State:Interaction "
                    + StateManager.State + ":" + StateManager.Interaction + " : "
                        + e.Message
                    );
                _logger.Error(e.StackTrace);
                _passed = false;
                _automation.EndTest = true;
            }
        }

        /// <summary>
        /// Advances the per-page walk by one step per call, keyed on _automation.State; each step
        /// either does its work and moves the counter on, or parks it at a negative wait value that
        /// a later call resolves. For a page the order is StartInput, GatherInput with a
        /// screenshot, PerformInteraction, ProcessInput clicking each word, DoNotHandle clicking
        /// each hotspot, TurnThePage, and after the replay's last page HandleResult.
        /// </summary>
        public void ProcessPageTurnsAndWordClicks()
        {
            switch (_automation.State)
            {
                // Wait -5 releases a held click with false and leaves through PreviousState after
                // 1000 ms.
                case -5:
                    if (_automation.Controller.IsProcessingClick)
                    {
                        _automation.Controller.ReleaseMouseButton(0, false);
                    }
                    if ((_autoDateTime.Now - _startTime).TotalMilliseconds > 1000)
                    {
                        _automation.PreviousState();
                    }
                    break;
                // Wait -4 follows a hotspot click: after 1000 ms it leaves through PreviousState
                // and advances hotspotIndex so the next hotspot click uses the following entry.
                case -4:
                    if (_automation.Controller.IsProcessingClick)
                    {
                        _automation.Controller.ReleaseMouseButton(0, true);
                    }
                    if ((_autoDateTime.Now - _startTime).TotalMilliseconds > 1000)
                    {
                        _automation.PreviousState();
                        hotspotIndex++;
                    }
                    break;
                // Wait -3 follows each word click: the button is released and after 750 ms the
                // walk leaves through PreviousState.
                case -3:
                    if (_automation.Controller.IsProcessingClick)
                    {
                        _automation.Controller.ReleaseMouseButton(0, true);
                    }
                    if ((_autoDateTime.Now - _startTime).TotalMilliseconds > 750) _automation.PreviousState();
                    break;
                // While the page is turning PageTurn is called on each step; Book_PageTurned ends
                // this wait.
                case -2:
                    PageTurn();
                    break;
                // Wait -1 follows the page screenshot; outside GUI mode it leaves at once with
                // PreviousState and one step forward, while in GUI mode it does nothing and
                // FirstScreenshotDone makes those same two calls.
                case -1:
                    if (!_automationDetector.IsGUIMode)
                    {
                        _automation.PreviousState();
                        _automation.State += 1;
                    }
                    break;
                case (int)AutomationState.StartInput: // this state is only used when we are not replaying the story per he-hm required flow
                    _automation.State += 1;
                    break;
                case (int)AutomationState.GatherInput: // take screen snapshot
                    if (_automation.Controller.IsProcessingClick) _automation.Controller.ReleaseMouseButton(0, false);
                    // Post-increment: with PageNum 3 the image is named Page-3 and PageNum becomes
                    // 4.
                    ImageName = "Page-" + PageNum++;
                    if (_automation.Verbose)
                    {
                        _logger.Info("@@@@ DEBUG @@@@ - 301.4 - automation.state = " + _automation.State + " ScreenShot - (" + ImageName + ")");
                    }
                    snapshotDone = false;
                    _automation.TakeScreenshot(FirstScreenshotDone);
                    _automation.State = -1;
                    break;
                case (int)AutomationState.PerformInteraction: // walk the words and highlight clickables
                    groupIndex = 0;
                    playedWordList.Clear();
                    // Every group seeds the per-word occurrence counters. ClickOnWord uses the size
                    // of the current group when it advances groupIndex.
                    foreach(var word in wordList.SelectMany(g => g))
                    {
                        if (!playedWordList.ContainsKey(word.ToLower())) playedWordList.Add(word.ToLower(), 0);
                    }
                    _automation.State += 1;
                    break;
                case (int)AutomationState.ProcessInput: // includes gettting the page and reading from it!
                    // Each call clicks at most one word, so a page's words are clicked one at a
                    // time, each followed by wait -3.
                    if (groupIndex < wordList.Count)
                    {
                        _startTime = _autoDateTime.Now;
                        try
                        {
                            // A failed click is logged and marks _automation.Passed false; the
                            // walk is not stopped.
                            ClickOnWord(-3);
                        }
                        catch (Exception e)
                        {
                            _logger.Error("Click on word failure. " + e.Message);
                            _automation.Passed = false;
                        }
                    }
                    else
                    {
                        // All groups done: move on to hotspot clicking, starting from the first
                        // hotspot.
                        _automation.State += 1;
                        hotspotIndex = 0;
                    }
                    break;
                case (int)AutomationState.DoNotHandle:

                    // Pages without hotspots, or whose hotspots have all been clicked, go on to
                    // TurnThePage.
                    if (test_page.HotSpots.Count > 0 )
                    {
                        if (hotspotIndex < test_page.HotSpots.Count)
                        {
                            if(_automation.Verbose)
                                _logger.Info("Click On HotSpot " + hotspotIndex + " (" + test_page.HotSpots[hotspotIndex].Audio.AudioName + ")");

                            var hp = test_page.HotSpots[hotspotIndex];          // grab the hotspot
                            _startTime = _autoDateTime.Now;
                            _automation.Controller.ClickOnSprite(hp.Graphic);   // simulate a click - animate the stuffin
                            _automation.State = -4;                             // get out of Processing state after a few...
                        }
                        else
                        {
                            _automation.State += 1;
                        }
                    }
                    else
                    {
                        _automation.State += 1;
                    }

                    _startTime = _autoDateTime.Now;
                    break;

                case (int)AutomationState.TurnThePage: // the page will not immediately turn!  be prepared ...
                    // On the last page the first reading ends by setting PlayAgainDone and
                    // pressing MoveOn, and this step repeats until MoveOn is enabled; on the
                    // replay's last page the walk moves to HandleResult.
                    if (Book.PageCount == Book.CurrentPage)
                    {
                        if (PlayAgainDone)
                        {
                             _automation.State+= 1; // we've already played the activity again...
                        }
                        else
                        {                             
                            if (NavBar.IsButtonEnabled(NavBarButton.MoveOn))
                            {
                                PlayAgainDone = true;
                                OnMoveOnButton();
                            }
                        }
                    }
                    else
                    {
                        // Subscribing before the turn lets the PageTurned event end wait -2; the
                        // handler removes itself, so one handler is attached per turn.
                        Book.PageTurned += (Book_PageTurned);
                        _automation.State = -2;
                        PageTurn();
                    }
                    break;
                case (int)AutomationState.HandleResult:
                    // posted is checked before the posting branch, so AutomationLetsGo runs from
                    // the call after the result is posted, not on the same call.
                    if (posted)
                    {
                        _automation.AutomationLetsGo(this);
                    }
                    // Posting waits until no HTTP request is in progress; VerifyFlowAtEnd receives
                    // the current outcome and its return value is what gets posted.
                    if (!posted && PlayAgainDone && !_automation.IsHTTPProcessing)
                    {
                        _passed = _automation.VerifyFlowAtEnd(_passed);
                        posted = true;
                        _logger.Info("Automation Posting Results!");
                        _automation.PostFinalResult(_passed);
                    }
                    break;
            }
        }

        /// <summary>
        /// Runs when the book reports a page turn: removes itself, releases a held click and
        /// restarts the walk at PerformInteraction, which resets the group index and the word
        /// counters.
        /// </summary>
        private void Book_PageTurned(object sender, PageTurnedEventArgs e)
        {
            Book.PageTurned -= (Book_PageTurned);
            if (_automation.Controller.IsProcessingClick)
            {
                _automation.Controller.ReleaseMouseButton(0, true);
            }
            _automation.State = (int)AutomationState.PerformInteraction;
        }

        /// <summary>
        /// Splits a text box into words and returns them as a single group. Example: a first line
        /// Sam ran—fast and a second line Stop give one list of Sam, ran, fast and Stop. Double
        /// spaces leave empty entries, which ClickOnWord skips.
        /// </summary>
        private List<List<string>> ToListList(string line)
        {            
            var list = new List<string>();
            foreach(string str in line.Split('\n'))
            {
                string s = str.Trim();
                var l = s.Split(new char[] { ' ', '—' }).ToList().Select(w => w.Trim().StripBeginningAndEndingPunctuation()).ToList();
                list.AddRange(l);
            }
            var wordLists = new List<List<string>>();
            wordLists.Add(list);
            return wordLists;
        }

        /// <summary>
        /// Handles at most one word per call and sets the sub-state to processState only after a
        /// real click; every other path returns with the sub-state unchanged, so ProcessInput calls
        /// it again. Example: for the group The, cat, saw, the, dog with counters seeded at 0, the
        /// first The gets instance 1 and the second the gets 2, because counting ignores case.
        /// </summary>
        private void ClickOnWord(int processState)
        {
            var trimChars = new char[] { ' ', '[', ':', ';', '!', '?', ',', '.', '"', ']' };
            // Past the end of the group: move to the next group and start at its first word,
            // without clicking.
            if (wordIndex > wordList[groupIndex].Count - 1 && groupIndex < wordList.Count)
            {
                groupIndex++;
                wordIndex = 0;
                return;
            }
            if (wordList[groupIndex].Count == 0)
                return;
            workingWord = wordList[groupIndex][wordIndex].Trim(trimChars);
            // When lastPage is set and letsGoAudioPlayed is not, this returns before wordIndex
            // moves, so the same word is tried again on the next call.
            if (lastPage && !letsGoAudioPlayed)
            {
                return;
            }
            if (string.IsNullOrEmpty(workingWord))
            {
                wordIndex++;
                return;
            }
            // instance stays 0 when the trimmed word has no counter, since seeding used the words
            // before the trim characters were removed.
            int instance = 0;
            if(playedWordList.ContainsKey(workingWord.ToLower()))
            {
                playedWordList[workingWord.ToLower()]++;
                instance = playedWordList[workingWord.ToLower()];
            }
            if (_automation.Verbose)
            {
                _logger.Info("Getting word: (" + workingWord + ") Index: " + wordIndex + " Instance in sentence: " + instance);
            }

            // Looks up the word's rectangles for this instance, then retries with the word in
            // single quotes; if both return none the word is skipped.
            Rect[] wordRects = test_page.GetWordRects(workingWord, instance);
            if (wordRects.Length == 0)
            {
                wordRects = test_page.GetWordRects("'" + workingWord + "'", instance);
                if (wordRects.Length == 0)
                {
                    if (_automation.Verbose)
                    {
                        _logger.Warning("Word not found: " + workingWord + " Instance: " + instance);
                    }
                    wordIndex++;
                    return;
                }
            }

            double x = wordRects[0].Center.X;
            double y = wordRects[0].Center.Y;
            Point point = new Point(x, y);
            // A center at the default point (0, 0) is treated as not found and skipped.
            if (point == new Point())
            {
                if (_automation.Verbose)
                {
                    _logger.Info("Word not found: " + workingWord + " Instance: " + instance);
                }
                wordIndex++;
                return;
            }

            if (_automation.Verbose)
            {
                _logger.Info("@@@@ DEBUG @@@@ - Trying to click on: (" + workingWord + ") "
                    + "Beginning: " + wordRects[0].TopLeft + " Ending: " + wordRects[0].TopRight + " "
                    + "Clicking at: " + point.ToString()
                );
            }

            _automation.Controller.ClickOnPoint(point);
            wordIndex++;
            // The next call of the walk sees the wait value, for example -3, which releases the
            // button and pauses before the next word.
            _automation.State = processState;
        }

        /// <summary>
        /// Performs one step of a page turn per call and returns true only on the call that
        /// releases the button. With a mouse, the first call presses on pageCurl if it is clickable
        /// and the next call releases. On a touch screen, the first call presses at (790, 300), or
        /// at (790, 150) for the two listed DataSet and page pairs, and later calls drag toward x
        /// 575 at the same height until WalkToPoint reports arrival.
        /// </summary>
        public bool PageTurn()
        {
            if (IsTouchScreen)
            {
                // placeholder while there's only one point at all times during automation playback
                if (!_automation.Controller.IsProcessingClick)
                {
                    // ideally we would walk to pageCurl, but for now we use a walk that mimics the actual human interaction                    
                    int height = 300;

                    // based on tests, these pages do not respond well to an "attempted page turn" at the top of the screen, so they have a lower input point.
                    if ((DataSet == 6 && _book.CurrentPage == 7) || (DataSet == 36 && _book.CurrentPage == 6))
                        height = 150;

                    walkingPoint = new Point(790, height);
                    dropSpot = new Point(575, walkingPoint.Y);
                    _automation.Controller.ClickOnPoint(walkingPoint);
                    return false;
                }
                // for now maintaining continous point-to-point walks until we have the ability to specify a walk path
                if (_automation.Controller.WalkToPoint(ref walkingPoint, dropSpot, 20, true))
                {
                    // on the toy, we released the mouse from the slide gesture, much like the bookshelf state machine is doing next...
                    _automation.Controller.ReleaseMouseButton(0);
                }
                else
                {
                    return false; // we don't want to mess up the page turn below, after we're done with touch page turn
                }
            }
            else
            {
                if (!_automation.Controller.IsProcessingClick)
                {

                    // click and release the mouse on the pageCurl (may or may not be here)
                    if (pageCurl.IsClickable)
                        _automation.Controller.ClickOnSprite(pageCurl);
                    return false;
                }
                // now release it, again click may or may not be here
                _automation.Controller.ReleaseMouseButton(0);
            }
            // Reached only after a release; callers in this class ignore the result and rely on
            // the PageTurned event or on calling again.
            return true;
        }

        /// <summary>
        /// Runs when a requested screenshot arrives: sends it for comparison against the baseline
        /// Test_ListenToAStory_ plus ImageName in the ListenToAStory group, marks the snapshot done
        /// and moves the walk on. Example: DataSet 7 with ImageName Page-3 is reported as
        /// 7-Page-3.png.
        /// </summary>
        private void FirstScreenshotDone(byte[] image)
        {
            imageCompareDone = false;
            if (_automation.Verbose)
                _logger.Info("Screenshot Done");

            var imageNameList = new List<string>() { "Test_ListenToAStory_" + ImageName };
            ImageBeingCompared = DataSet + "-" + ImageName + ".png";
            _automation.CompareImage(image, imageNameList, "ListenToAStory", DataSet, ImageCompareDone);
            snapshotDone = true;

            // PreviousState then one step forward continues the walk past the screenshot step;
            // ImageName must not change between the request and this callback, as the names are
            // read here.
            _automation.PreviousState();
            _automation.State += 1;
        }

        private void ImageCompareDone(string result)
        {
            if (_automation.Verbose)
                _logger.Info("Compare Image Done: " + result);
            // Results are matched lower-cased; only fail and unrecognised strings clear _passed,
            // the others just log.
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

        /// <summary>
        /// Replaces the caller's input timeout with int.MaxValue milliseconds, so timeout values
        /// passed in have no effect here.
        /// </summary>
        public override void EnableUserInput(int timeOutIntervalMs = 15000, bool showNavBarMinimized = false)
        {
            base.EnableUserInput(int.MaxValue, showNavBarMinimized);
        }
    }
}
