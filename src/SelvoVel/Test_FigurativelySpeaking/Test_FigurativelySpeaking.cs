/*
 * Drives the figurative-language activity automatically by shadowing its state steps: each [State]
 * method runs the base activity step and then acts only when StateManager.Interaction matches one
 * of its cases. Click targets depend on test_dataSet and on _automation.TestMode, so positive runs
 * pick the expected answers and negative runs pick other ones. Clicks alternate across repeated
 * entries: one entry presses, and a later entry releases once the controller reports a click in
 * progress. SetFlow registers "state.interaction" keys that match the VerifyFlow calls, and
 * EndState1000 posts the final result once. Shared fields carry click offsets, timing and drag
 * progress from one entry to the next.
 */
using SelvoVel.FigurativelySpeaking;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Primitives;

namespace SelvoVel.Test_FigurativelySpeaking
{
    /// <summary>
    /// The two mode attributes pair with the TestModes.Positive and TestModes.Negative branches
    /// below, and _automation.TestMode picks which branch runs. The class extends the activity, so
    /// each state method can call the base step it stands in for and then add its own clicks.
    /// </summary>
    [AutomationModeAttribute(TestModes.Positive)]
    [AutomationModeAttribute(TestModes.Negative)]
    [AutomationActivityTest]
    public class Test_FigurativelySpeaking : FigurativelySpeaking.FigurativelySpeaking
    {
        /// <summary>
        /// Starting pixel offsets added to a computed text location before clicking. ResetOffsets
        /// restores _xOffset and _yOffset to these values, and each retried text click moves the
        /// point 2 pixels further right and down.
        /// </summary>
        private const int XOffset = 1;
        private const int YOffset = 15;
        /// <summary>
        /// Longest time in milliseconds that a text click stays pressed before the retry path
        /// releases it. It is compared with the time since _startTime, so a press still held at
        /// 2001 ms is released even while the text is enabled.
        /// </summary>
        private const int WaitTimeBeforeAction = 2000;
        private readonly IAutomation _automation;
        private readonly IAutomationDetector _automationDetector;
        private readonly ILogger _logger;
        /// <summary>
        /// Interaction number captured at the start of each state step. It is -1 until the first
        /// step runs, which matches no case in any switch.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// Guards EndState1000 so that VerifyFlowAtEnd and PostFinalResult run only once; later
        /// entries at interaction 1 go to AutomationLetsGo instead.
        /// </summary>
        private bool _posted = false;
        /// <summary>
        /// Starts true and is replaced by the return value of VerifyFlowAtEnd at the end; no other
        /// code in this class assigns it.
        /// </summary>
        private bool _passed = true;
        /// <summary>
        /// Current click offsets. They grow by 2 on each released retry and return to the constants
        /// at the setup interaction of each text state. Example: after two releases a text click
        /// lands at (X + 5, Y + 19) instead of (X + 1, Y + 15).
        /// </summary>
        private int _xOffset = XOffset;
        private int _yOffset = YOffset;
        /// <summary>
        /// Text sprite that GetSentencePointToClick searches. Each text-clicking state assigns it
        /// at its setup interaction, before its click interaction reads it.
        /// </summary>
        private ValneRex.Sprites.IText _sentenceObject;
        /// <summary>
        /// _clickPoint holds the point of the chosen text's middle character, and _pointToClick
        /// holds that point shifted by the current offsets.
        /// </summary>
        private Point _clickPoint;
        private Point _pointToClick;
        /// <summary>
        /// Time of the last text click, read on later entries to decide whether the press has
        /// lasted longer than WaitTimeBeforeAction.
        /// </summary>
        private System.DateTime _startTime;
        /// <summary>
        /// Clock used for every wait measurement in this class; _startTime is also taken from it,
        /// so both sides of the subtraction come from the same source.
        /// </summary>
        private readonly IDateTime _dateTime;
        /// <summary>
        /// Drag phase for DragAnOptionToSentence: 0 means the drop point is still to be read, and 1
        /// means the source is being pressed or the mouse is walking toward the drop point.
        /// </summary>
        private int _dragOptionStep = 0;
        /// <summary>
        /// Center of the drop target, fixed in phase 0 and walked toward in phase 1.
        /// </summary>
        private Point _endPoint;
        /// <summary>
        /// True while a drag holds the mouse button in DragAnOptionToSentence. State 233 reuses the
        /// same flag to allow only one quiz answer click, so each state that uses it clears it at
        /// interaction 0.
        /// </summary>
        private bool _mousePressed = false;
        /// <summary>
        /// Current mouse position during a drag. It is first set from the point that ClickOnSprite
        /// returns and then advanced by WalkToPoint through its ref parameter.
        /// </summary>
        private Point _beginPoint;
        /// <summary>
        /// Record which image choices state 151 has already clicked, so each free entry issues the
        /// next click in left, right, check order.
        /// </summary>
        private bool _leftChoiceSelected;
        private bool _rightChoiceSelected;
        /// <summary>
        /// Sentences searched for in the passage by states 200, 212 and 213. They are set only for
        /// datasets 2 and 4, at each of those states' interaction 0.
        /// </summary>
        private string _correctSelection;
        private string _incorrectSelection;
        /// <summary>
        /// The base constructor runs first, then the automation is set up, and SetFlow runs last.
        /// SetFlow reads test_dataSet and _automation.TestMode and fills _automation.Flow, so it
        /// stays after SetupAutomation. State starts at 0, the first drag index the drag states
        /// read.
        /// </summary>
        public Test_FigurativelySpeaking(ActivityDependencies dependencies,
                                         ISelectableTextFactory paragraphTextFactory,
                                         IAudioSyncHighlighterFactory audioSyncHighlighterFactory,
                                         IAutomation automation,
                                         IAutomationDetector automationDetector,
                                         IDateTime dateTime)
            : base(dependencies, paragraphTextFactory, audioSyncHighlighterFactory)
        {
            _automation = automation;
            _automationDetector = automationDetector;
            _logger = dependencies.Logger;
            // Hands this activity to the automation object before its State and Flow are used
            // below.
            _automation.SetupAutomation(this);
            _automation.State = 0;
            _dateTime = dateTime;
            SetFlow();
        }

        /// <summary>
        /// The splash screen needs no clicks: the base SplashScreen step goes to
        /// EmptyAutomationState with the current state and interaction. Key "1.0" in SetFlow
        /// corresponds to this state.
        /// </summary>
        [State(1)]
        public void SplashScreen1()
        {
            _automation.EmptyAutomationState(SplashScreen, StateManager.State, StateManager.Interaction);
        }

        /// <summary>
        /// Selects a word in the intro sentence. At interaction 3 it checks the flow key "100.3"
        /// and prepares the text and offsets. At interaction 9 it alternates between clicking the
        /// middle of "white" and releasing that click.
        /// </summary>
        [State(100)]
        public void IntroSimile100()
        {
            // When CheckToEndActivity reports true, control goes to LetsGo, and neither the base
            // step nor any click runs on this entry.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    // The interaction is captured before the base step runs, so the switch acts on
                    // the value at entry even if IntroSimile changes StateManager.Interaction.
                    _currentInteraction = StateManager.Interaction;
                    // do the action that only needs to be done the first time through, unless this is a repeat state
                    try
                    {
                        // A failure in the activity step is logged as an activity error and does
                        // not skip the click logic below. A failure in the click logic reaches the
                        // outer catch and is logged as an automation error.
                        IntroSimile();
                    }
                    catch (System.Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }
                    // perform click action at current interaction
                    switch (_currentInteraction)
                    {
                        case 3:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // Offsets go back to 1 and 15 before this state's first click, so
                            // retries from an earlier state do not shift it.
                            ResetOffsets();
                            _sentenceObject = test_maryHadALambText.TextObject;
                            break;
                        case 9:
                            // A press is still in progress. It is released once the text turns
                            // disabled or the press has lasted more than 2000 ms. The offsets then
                            // grow by 2, so a repeat click lands on a slightly different point.
                            if (_automation.Controller.IsProcessingClick)
                            {
                                if (!test_maryHadALambText.IsEnabled || (_dateTime.Now - _startTime).TotalMilliseconds > WaitTimeBeforeAction)
                                {
                                    _automation.Controller.ReleaseMouseButton();
                                    _xOffset += 2;
                                    _yOffset += 2;
                                }
                            }
                            else
                            {
                                if (test_maryHadALambText.IsEnabled)
                                {
                                    // Only an enabled text is clicked. The point is the middle
                                    // character of "white" plus the offsets, and the click time is
                                    // stored for the release check above.
                                    _clickPoint = GetSentencePointToClick(test_maryHadALambText, _sentenceObject, "white");
                                    _pointToClick = new Point(_clickPoint.X + _xOffset, _clickPoint.Y + _yOffset);
                                    _automation.Controller.ClickOnPoint(_pointToClick);
                                    _startTime = _dateTime.Now;
                                }
                            }
                            break;
                    }
                }
                catch (System.Exception ex)
                {
                    // An error in the click logic ends this entry, but it is logged with the state
                    // and interaction at which it happened.
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// Uses the same click-and-release pattern as state 100, aimed at the middle of "simile".
        /// The flow check happens at interaction 3 and the clicks at interaction 5, and SetFlow
        /// registers the matching key "121.3".
        /// </summary>
        [State(121)]
        public void SelectedSimileExampleState121()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    // do the action that only needs to be done the first time through, unless this is a repeat state
                    try
                    {
                        SelectedSimileExample();
                    }
                    catch (System.Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }
                    // perform click action at current interaction
                    switch (_currentInteraction)
                    {
                        case 3:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // Here the text object is set before ResetOffsets. Both steps only
                            // need to happen before interaction 5 reads them, so their order does
                            // not matter.
                            _sentenceObject = test_simileSelectText.TextObject;
                            ResetOffsets();
                            break;
                        case 5:
                            if (_automation.Controller.IsProcessingClick)
                            {
                                // Example: a press made at 0 ms and still held at 2100 ms is
                                // released. The next click then moves from offset (1, 15) to (3,
                                // 17).
                                if (!test_simileSelectText.IsEnabled || (_dateTime.Now - _startTime).TotalMilliseconds > WaitTimeBeforeAction)
                                {
                                    _automation.Controller.ReleaseMouseButton();
                                    _xOffset += 2;
                                    _yOffset += 2;
                                }
                            }
                            else
                            {
                                if (test_simileSelectText.IsEnabled)
                                {
                                    // Clicks the middle character of the first "simile" found in
                                    // the text, shifted by the current offsets.
                                    _clickPoint = GetSentencePointToClick(test_simileSelectText, _sentenceObject, "simile");
                                    _pointToClick = new Point(_clickPoint.X + _xOffset, _clickPoint.Y + _yOffset);
                                    _automation.Controller.ClickOnPoint(_pointToClick);
                                    _startTime = _dateTime.Now;
                                }
                            }
                            break;
                    }
                }
                catch (System.Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// Picks a word in the prompt sentence at interaction 10: positive runs click "like" and
        /// negative runs click "was". Setup and the flow check happen at interaction 7, which
        /// matches key "131.7".
        /// </summary>
        [State(131)]
        public void SimileTextSelectedState131()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    // do the action that only needs to be done the first time through, unless this is a repeat state
                    try
                    {
                        SimileTextSelected();
                    }
                    catch (System.Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }
                    // perform click action at current interaction
                    switch (_currentInteraction)
                    {
                        case 7:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            _sentenceObject = test_selectWhatWordText.TextObject;
                            ResetOffsets();
                            break;
                        case 10:
                            if (_automation.Controller.IsProcessingClick)
                            {
                                if (!test_selectWhatWordText.IsEnabled || (_dateTime.Now - _startTime).TotalMilliseconds > WaitTimeBeforeAction)
                                {
                                    _automation.Controller.ReleaseMouseButton();
                                    _xOffset += 2;
                                    _yOffset += 2;
                                }
                            }
                            else
                            {
                                if (test_selectWhatWordText.IsEnabled)
                                {
                                    // If TestMode is neither value, _clickPoint keeps the point
                                    // from the previous click, and that point is clicked again
                                    // with the current offsets.
                                    switch (_automation.TestMode)
                                    {
                                        case TestModes.Positive:
                                            _clickPoint = GetSentencePointToClick(test_selectWhatWordText, _sentenceObject, "like");
                                            break;
                                        case TestModes.Negative:
                                            _clickPoint = GetSentencePointToClick(test_selectWhatWordText, _sentenceObject, "was");
                                            break;
                                    }
                                    _pointToClick = new Point(_clickPoint.X + _xOffset, _clickPoint.Y + _yOffset);
                                    _automation.Controller.ClickOnPoint(_pointToClick);
                                    _startTime = _dateTime.Now;
                                }
                            }
                            break;
                    }
                }
                catch (System.Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// Drags options into blanks at interaction 5, one drag for each _automation.State value.
        /// Each finished drag in DragAnOptionToSentence adds 1 to State, so the next entry picks
        /// the next drag in the list.
        /// </summary>
        [State(141)]
        public void DragWordsState141()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    // do the action that only needs to be done the first time through, unless this is a repeat state
                    try
                    {
                        DragWords();
                    }
                    catch (System.Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }
                    // perform click action at current interaction
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // Clearing the press flag, drag index and drag phase at interaction 0
                            // makes the drags start from the first case, even after an earlier
                            // drag state left them set.
                            _mousePressed = false;
                            _automation.State = 0;
                            _dragOptionStep = 0;
                            break;
                        case 5:
                            switch (_automation.TestMode)
                            {
                                // Positive runs fill the three blanks once each. Datasets other
                                // than 1 use options Two and Four instead of One and Three, and
                                // option Five goes to blank three in every dataset.
                                case TestModes.Positive:
                                    // Once State passes the last case, no drag matches, and later
                                    // entries at this interaction do nothing.
                                    switch (_automation.State)
                                    {
                                        case 0:
                                            DragAnOptionToSentence(test_dataSet == 1 ? test_dragOptionOneText : test_dragOptionTwoText, test_blankSpaceOne);
                                            break;
                                        case 1:
                                            DragAnOptionToSentence(test_dataSet == 1 ? test_dragOptionThreeText : test_dragOptionFourText, test_blankSpaceTwo);
                                            break;
                                        case 2:
                                            DragAnOptionToSentence(test_dragOptionFiveText, test_blankSpaceThree);
                                            break;
                                    }
                                    break;
                                // Negative runs make three drags into blank one before filling the
                                // rest. For dataset 1 these are options Two, Four, then One,
                                // followed by Three to blank two and Five to blank three, which is
                                // five drags in all.
                                case TestModes.Negative:
                                    switch (_automation.State)
                                    {
                                        case 0:
                                            DragAnOptionToSentence(test_dataSet == 1 ? test_dragOptionTwoText : test_dragOptionOneText, test_blankSpaceOne);
                                            break;
                                        case 1:
                                            DragAnOptionToSentence(test_dataSet == 1 ? test_dragOptionFourText : test_dragOptionThreeText, test_blankSpaceOne);
                                            break;
                                        case 2:
                                            DragAnOptionToSentence(test_dataSet == 1 ? test_dragOptionOneText : test_dragOptionTwoText, test_blankSpaceOne);
                                            break;
                                        case 3:
                                            DragAnOptionToSentence(test_dataSet == 1 ? test_dragOptionThreeText : test_dragOptionFourText, test_blankSpaceTwo);
                                            break;
                                        case 4:
                                            DragAnOptionToSentence(test_dragOptionFiveText, test_blankSpaceThree);
                                            break;
                                    }
                                    break;
                            }
                            break;
                    }
                }
                catch (System.Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// Clicks two image choices and then the check button at interaction 6. Only datasets 1 and
        /// 3 have clicks here, and both test modes click the same sprites.
        /// </summary>
        [State(151)]
        public void SimileCreateAPictureState151()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    // do the action that only needs to be done the first time through, unless this is a repeat state
                    try
                    {
                        CreateAPicture();
                    }
                    catch (System.Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }
                    // perform click action at current interaction
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // The choice flags are cleared at interaction 0, so the left, right,
                            // check sequence restarts each time this state is entered.
                            _leftChoiceSelected = false;
                            _rightChoiceSelected = false;
                            break;
                        case 6:
                            if (test_dataSet == 1)
                            {
                                // Each entry does one thing: it releases a press in progress or
                                // makes the next click in the sequence. Dataset 1 clicks left
                                // choice 3, then right choice 1, then the check button on every
                                // later free entry.
                                if (_automation.Controller.IsProcessingClick)
                                {
                                    _automation.Controller.ReleaseMouseButton();
                                }
                                else
                                {
                                    if (!_leftChoiceSelected)
                                    {
                                        _automation.Controller.ClickOnSprite(test_leftChoice3Graphic);
                                        _leftChoiceSelected = true;
                                    }
                                    else
                                    {
                                        if (!_rightChoiceSelected)
                                        {
                                            _automation.Controller.ClickOnSprite(test_rightChoice1Graphic);
                                            _rightChoiceSelected = true;
                                        }
                                        else
                                        {
                                            _automation.Controller.ClickOnSprite(test_checkButton);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Dataset 3 follows the same sequence but uses right choice 3. Any
                                // other dataset makes no click here.
                                if (test_dataSet == 3)
                                {
                                    if (_automation.Controller.IsProcessingClick)
                                    {
                                        _automation.Controller.ReleaseMouseButton();
                                    }
                                    else
                                    {
                                        if (!_leftChoiceSelected)
                                        {
                                            _automation.Controller.ClickOnSprite(test_leftChoice3Graphic);
                                            _leftChoiceSelected = true;
                                        }
                                        else
                                        {
                                            if (!_rightChoiceSelected)
                                            {
                                                _automation.Controller.ClickOnSprite(test_rightChoice3Graphic);
                                                _rightChoiceSelected = true;
                                            }
                                            else
                                            {
                                                _automation.Controller.ClickOnSprite(test_checkButton);
                                            }
                                        }
                                    }
                                }
                            }
                            break;
                    }
                }
                catch (System.Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// This state needs no clicks: the base DoneCreateAPicture step goes to
        /// EmptyAutomationState. SetFlow registers key "162.0" for datasets 1 and 3.
        /// </summary>
        [State(162)]
        public void DoneCreateSimilePictureState162()
        {
            _automation.EmptyAutomationState(DoneCreateAPicture, StateManager.State, StateManager.Interaction);
        }

        /// <summary>
        /// At interaction 5 it alternates between releasing a press and clicking a sentence sprite:
        /// test_correctSimile in positive runs and test_incorrectSimile in negative runs.
        /// </summary>
        [State(170)]
        public void WhichSentenceIsSimile1State1_170()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    // do the action that only needs to be done the first time through, unless this is a repeat state
                    try
                    {
                        WhichSentenceIsSimile1();
                    }
                    catch (System.Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }
                    // perform click action at current interaction
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 5:
                            // IsProcessingClick is checked first, so a new click is issued only on
                            // an entry where no earlier press is still held.
                            if (_automation.Controller.IsProcessingClick)
                            {
                                _automation.Controller.ReleaseMouseButton();
                            }
                            else
                            {
                                switch (_automation.TestMode)
                                {
                                    case TestModes.Positive:
                                        _automation.Controller.ClickOnSprite(test_correctSimile);
                                        break;
                                    case TestModes.Negative:
                                        _automation.Controller.ClickOnSprite(test_incorrectSimile);
                                        break;
                                }
                            }
                            break;
                    }
                }
                catch (System.Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// Repeats the sentence choice of state 170 at interaction 9, with the flow check at
        /// interaction 0 matching key "171.0".
        /// </summary>
        [State(171)]
        public void WhichSentenceIsSimile1Results171()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    // do the action that only needs to be done the first time through, unless this is a repeat state
                    try
                    {
                        WhichSentenceIsSimile1Results();
                    }
                    catch (System.Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }
                    // perform click action at current interaction
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 9:
                            if (_automation.Controller.IsProcessingClick)
                            {
                                _automation.Controller.ReleaseMouseButton();
                            }
                            else
                            {
                                switch (_automation.TestMode)
                                {
                                    case TestModes.Positive:
                                        _automation.Controller.ClickOnSprite(test_correctSimile);
                                        break;
                                    case TestModes.Negative:
                                        _automation.Controller.ClickOnSprite(test_incorrectSimile);
                                        break;
                                }
                            }
                            break;
                    }
                }
                catch (System.Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// This step needs no clicks. SetFlow registers key "174.0" for datasets 1 and 3.
        /// </summary>
        [State(174)]
        public void WhichSentence2Results174()
        {
            _automation.EmptyAutomationState(WhichSentence2Results, StateManager.State, StateManager.Interaction);
        }

        /// <summary>
        /// Selects a sentence in the reading passage and then presses the check button, both at
        /// interaction 4. The sentences to look for are chosen by dataset at interaction 0.
        /// </summary>
        [State(200)]
        public void SimileMetaphorActivity200()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    // do the action that only needs to be done the first time through, unless this is a repeat state
                    try
                    {
                        SimileMetaphorActivity();
                    }
                    catch (System.Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }
                    // perform click action at current interaction
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            ResetOffsets();
                            _sentenceObject = test_readPassageText.TextObject;
                            // Only datasets 2 and 4 set the sentences. With any other dataset the
                            // fields keep whatever values they already held.
                            if (test_dataSet == 2)
                            {
                                _correctSelection = "She looked as gentle as a lamb.";
                                _incorrectSelection = "My dog was lying on the floor.";
                            }
                            else
                            {
                                if (test_dataSet == 4)
                                {
                                    _correctSelection = "\"Our classroom is a freezer.\"";
                                    _incorrectSelection = "The heater was broken";
                                }
                            }
                            break;
                        case 4:
                            if (_automation.Controller.IsProcessingClick)
                            {
                                // Here the press is released once the check button is enabled or
                                // after 2000 ms. The word states instead wait for the text to turn
                                // disabled. The offsets then grow by 2 for any retry.
                                if (test_checkButton.IsEnabled || (_dateTime.Now - _startTime).TotalMilliseconds > WaitTimeBeforeAction)
                                {
                                    _automation.Controller.ReleaseMouseButton();
                                    _xOffset += 2;
                                    _yOffset += 2;
                                }
                            }
                            else
                            {
                                // While the check button is still disabled and the passage is
                                // enabled, the chosen sentence is clicked at its middle character
                                // plus the offsets. Once the button is enabled, a later free entry
                                // clicks it instead.
                                if (!test_checkButton.IsEnabled && test_readPassageText.IsEnabled)
                                {
                                    // Positive runs click _correctSelection and negative runs
                                    // click _incorrectSelection. That choice decides which result
                                    // states follow in the flow SetFlow registers.
                                    switch (_automation.TestMode)
                                    {
                                        case TestModes.Positive:
                                            _clickPoint = GetSentencePointToClick(test_readPassageText, _sentenceObject, _correctSelection);
                                            break;
                                        case TestModes.Negative:
                                            _clickPoint = GetSentencePointToClick(test_readPassageText, _sentenceObject, _incorrectSelection);
                                            break;
                                    }
                                    _pointToClick = new Point(_clickPoint.X + _xOffset, _clickPoint.Y + _yOffset);
                                    _automation.Controller.ClickOnPoint(_pointToClick);
                                    _startTime = _dateTime.Now;
                                }
                                else
                                {
                                    // If both the check button and the passage are disabled, this
                                    // entry makes no click.
                                    if (test_checkButton.IsEnabled)
                                    {
                                        _automation.Controller.ClickOnSprite(test_checkButton);
                                    }
                                }
                            }
                            break;
                    }
                }
                catch (System.Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// This state needs no clicks after a correct answer. SetFlow registers key "211.0" only
        /// for positive runs.
        /// </summary>
        [State(211)]
        public void SimileMetaphorActivityCorrect211()
        {
            _automation.EmptyAutomationState(SimileMetaphorActivityCorrect, StateManager.State, StateManager.Interaction);
        }

        /// <summary>
        /// After the first wrong answer in a negative run, it clicks another sentence from the
        /// passage and then the check button, at interaction 2.
        /// </summary>
        [State(212)]
        public void SimileMetaphorActivityIncorrect1_212()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    // do the action that only needs to be done the first time through, unless this is a repeat state
                    try
                    {
                        SimileMetaphorActivityIncorrect1();
                    }
                    catch (System.Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }
                    // perform click action at current interaction
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // Offsets and the text object are reset here because the retries in
                            // state 200 may have moved the offsets.
                            ResetOffsets();
                            _sentenceObject = test_readPassageText.TextObject;
                            if (test_dataSet == 2)
                            {
                                _incorrectSelection = "Then someone knocked on the door,";
                            }
                            else
                            {
                                if (test_dataSet == 4)
                                {
                                    _incorrectSelection = "This morning, my teacher said";
                                }
                            }
                            break;
                        case 2:
                            if (_automation.Controller.IsProcessingClick)
                            {
                                // Same release rule as state 200: release once the check button is
                                // enabled or the press has lasted more than 2000 ms.
                                if (test_checkButton.IsEnabled || (_dateTime.Now - _startTime).TotalMilliseconds > WaitTimeBeforeAction)
                                {
                                    _automation.Controller.ReleaseMouseButton();
                                    _xOffset += 2;
                                    _yOffset += 2;
                                }
                            }
                            else
                            {
                                if (!test_checkButton.IsEnabled && test_readPassageText.IsEnabled)
                                {
                                    _clickPoint = GetSentencePointToClick(test_readPassageText, _sentenceObject, _incorrectSelection);
                                    _pointToClick = new Point(_clickPoint.X + _xOffset, _clickPoint.Y + _yOffset);
                                    _automation.Controller.ClickOnPoint(_pointToClick);
                                    _startTime = _dateTime.Now;
                                }
                                else
                                {
                                    if (test_checkButton.IsEnabled)
                                    {
                                        _automation.Controller.ClickOnSprite(test_checkButton);
                                    }
                                }
                            }
                            break;
                    }
                }
                catch (System.Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// Second retry in a negative run: it clicks _correctSelection and then the check button,
        /// at interaction 4.
        /// </summary>
        [State(213)]
        public void SimileMetaphorActivityIncorrect2_213()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    // do the action that only needs to be done the first time through, unless this is a repeat state
                    try
                    {
                        SimileMetaphorActivityIncorrect2();
                    }
                    catch (System.Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }
                    // perform click action at current interaction
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // Only the offsets and _correctSelection are set here. _sentenceObject
                            // keeps the value from the state that last assigned it.
                            ResetOffsets();
                            if (test_dataSet == 2)
                            {
                                _correctSelection = "She looked as gentle as a lamb.";
                            }
                            else
                            {
                                if (test_dataSet == 4)
                                {
                                    _correctSelection = "\"Our classroom is a freezer.\"";
                                }
                            }
                            break;
                        case 4:
                            if (_automation.Controller.IsProcessingClick)
                            {
                                if (test_checkButton.IsEnabled || (_dateTime.Now - _startTime).TotalMilliseconds > WaitTimeBeforeAction)
                                {
                                    _automation.Controller.ReleaseMouseButton();
                                    _xOffset += 2;
                                    _yOffset += 2;
                                }
                            }
                            else
                            {
                                // This branch clicks the correct sentence until the check button
                                // enables, and then presses the check button on a later tick.
                                if (!test_checkButton.IsEnabled && test_readPassageText.IsEnabled)
                                {
                                    _clickPoint = GetSentencePointToClick(test_readPassageText, _sentenceObject, _correctSelection);
                                    _pointToClick = new Point(_clickPoint.X + _xOffset, _clickPoint.Y + _yOffset);
                                    _automation.Controller.ClickOnPoint(_pointToClick);
                                    _startTime = _dateTime.Now;
                                }
                                else
                                {
                                    if (test_checkButton.IsEnabled)
                                    {
                                        _automation.Controller.ClickOnSprite(test_checkButton);
                                    }
                                }
                            }
                            break;
                    }
                }
                catch (System.Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// At interaction 4 it picks one quiz answer while the check button is disabled, and clicks
        /// the check button once it is enabled. Positive runs pick A for dataset 2 and B otherwise;
        /// negative runs pick the other one.
        /// </summary>
        [State(220)]
        public void Quiz220()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    // do the action that only needs to be done the first time through, unless this is a repeat state
                    try
                    {
                        Quiz();
                    }
                    catch (System.Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }
                    // perform click action at current interaction
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 4:
                            if (_automation.Controller.IsProcessingClick)
                            {
                                _automation.Controller.ReleaseMouseButton();
                            }
                            else
                            {
                                // Answer clicks repeat on free entries until the check button
                                // turns enabled. After that, each free entry clicks the button.
                                if (!test_checkButton.IsEnabled)
                                {
                                    switch (_automation.TestMode)
                                    {
                                        case TestModes.Positive:
                                            _automation.Controller.ClickOnSprite(test_dataSet == 2 ? test_quizAText : test_quizBText);
                                            break;
                                        case TestModes.Negative:
                                            _automation.Controller.ClickOnSprite(test_dataSet == 2 ? test_quizBText : test_quizAText);
                                            break;
                                    }
                                }
                                else
                                {
                                    _automation.Controller.ClickOnSprite(test_checkButton);
                                }
                            }
                            break;
                    }
                }
                catch (System.Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// This state needs no clicks after a correct quiz answer. SetFlow registers key "231.0"
        /// only for positive runs.
        /// </summary>
        [State(231)]
        public void QuizCorrectState231()
        {
            _automation.EmptyAutomationState(QuizCorrect, StateManager.State, StateManager.Interaction);
        }

        /// <summary>
        /// Negative-run retry: it clicks quiz answer C until the check button is enabled, then
        /// clicks the check button.
        /// </summary>
        [State(232)]
        public void QuizIncorrect1_232()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    // do the action that only needs to be done the first time through, unless this is a repeat state
                    try
                    {
                        QuizIncorrect1();
                    }
                    catch (System.Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }
                    // perform click action at current interaction
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 4:
                            if (_automation.Controller.IsProcessingClick)
                            {
                                _automation.Controller.ReleaseMouseButton();
                            }
                            else
                            {
                                if (!test_checkButton.IsEnabled)
                                {
                                    _automation.Controller.ClickOnSprite(test_quizCText);
                                }
                                else
                                {
                                    if (test_checkButton.IsEnabled)
                                    {
                                        _automation.Controller.ClickOnSprite(test_checkButton);
                                    }
                                }
                            }
                            break;
                    }
                }
                catch (System.Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// Final quiz retry at interaction 3: it clicks the highlighted answer once (A for dataset
        /// 2, B for dataset 4) and then the check button.
        /// </summary>
        [State(233)]
        public void QuizIncorrect2_233()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    // do the action that only needs to be done the first time through, unless this is a repeat state
                    try
                    {
                        QuizIncorrect2();
                    }
                    catch (System.Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }
                    // perform click action at current interaction
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // The flag is cleared on entry, so the single answer click below is
                            // allowed once per visit.
                            _mousePressed = false;
                            break;
                        case 3:
                            if (_automation.Controller.IsProcessingClick)
                            {
                                _automation.Controller.ReleaseMouseButton();
                            }
                            else
                            {
                                // Once _mousePressed is set, or when the expected sprite is not
                                // highlighted, the entry falls through to the check button. This
                                // stops the answer from being clicked a second time.
                                if (test_dataSet == 2 && test_quizAText.IsHighlighted && !_mousePressed)
                                {
                                    _automation.Controller.ClickOnSprite(test_quizAText);
                                    _mousePressed = true;
                                }
                                else
                                {
                                    if (test_dataSet == 4 && test_quizBText.IsHighlighted && !_mousePressed)
                                    {
                                        _automation.Controller.ClickOnSprite(test_quizBText);
                                        _mousePressed = true;
                                    }
                                    else
                                    {
                                        if (test_checkButton.IsEnabled)
                                        {
                                            _automation.Controller.ClickOnSprite(test_checkButton);
                                        }
                                    }
                                }
                            }
                            break;
                    }
                }
                catch (System.Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// The wrap-up step needs no clicks. SetFlow registers key "240.0" for datasets 2 and 4 in
        /// both modes.
        /// </summary>
        [State(240)]
        public void SimileMetaphorWrapUp240()
        {
            _automation.EmptyAutomationState(SimileMetaphorWrapUp, StateManager.State, StateManager.Interaction);
        }

        /// <summary>
        /// Clicks test_metaphorText at interaction 5 on each entry with no press in progress. The
        /// same sprite is used in both test modes.
        /// </summary>
        [State(300)]
        public void IntroMetaphor300()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    // do the action that only needs to be done the first time through, unless this is a repeat state
                    try
                    {
                        IntroMetaphor();
                    }
                    catch (System.Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }
                    // perform click action at current interaction
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 5:
                            if (_automation.Controller.IsProcessingClick)
                            {
                                _automation.Controller.ReleaseMouseButton();
                            }
                            else
                            {
                                _automation.Controller.ClickOnSprite(test_metaphorText);
                            }
                            break;
                    }
                }
                catch (System.Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// Metaphor word selection at interaction 3: positive runs click "clown" and negative runs
        /// click "is". Setup and the flow check happen at interaction 1, which matches key "310.1".
        /// </summary>
        [State(310)]
        public void MetaphorUseIs310()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    // do the action that only needs to be done the first time through, unless this is a repeat state
                    try
                    {
                        MetaphorUseIs();
                    }
                    catch (System.Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }
                    // perform click action at current interaction
                    switch (_currentInteraction)
                    {
                        case 1:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            _sentenceObject = test_selectWhatWordText.TextObject;
                            ResetOffsets();
                            break;
                        case 3:
                            if (_automation.Controller.IsProcessingClick)
                            {
                                // Same release rule as the other word states: release once the
                                // text is disabled or the press has lasted more than 2000 ms, then
                                // widen the offsets by 2.
                                if (!test_selectWhatWordText.IsEnabled || (_dateTime.Now - _startTime).TotalMilliseconds > WaitTimeBeforeAction)
                                {
                                    _automation.Controller.ReleaseMouseButton();
                                    _xOffset += 2;
                                    _yOffset += 2;
                                }
                            }
                            else
                            {
                                if (test_selectWhatWordText.IsEnabled)
                                {
                                    switch (_automation.TestMode)
                                    {
                                        case TestModes.Positive:
                                            _clickPoint = GetSentencePointToClick(test_selectWhatWordText, _sentenceObject, "clown");
                                            break;
                                        case TestModes.Negative:
                                            _clickPoint = GetSentencePointToClick(test_selectWhatWordText, _sentenceObject, "is");
                                            break;
                                    }
                                    _pointToClick = new Point(_clickPoint.X + _xOffset, _clickPoint.Y + _yOffset);
                                    _automation.Controller.ClickOnPoint(_pointToClick);
                                    _startTime = _dateTime.Now;
                                }
                            }
                            break;
                    }
                }
                catch (System.Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// Interaction 5 moves test_scrollGraphic to 0,0 when not in GUI mode. Interaction 6 clicks
        /// the correct or incorrect sentence sprite according to the test mode.
        /// </summary>
        [State(360)]
        public void WhichSentenceIsMetaphor1_360()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    // do the action that only needs to be done the first time through, unless this is a repeat state
                    try
                    {
                        WhichSentenceIsMetaphor1();
                    }
                    catch (System.Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }
                    // perform click action at current interaction
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 5:
                            // Only a run outside GUI mode changes the scroll graphic's position;
                            // in GUI mode the position is left as it is.
                            if (!_automationDetector.IsGUIMode)
                            {
                                test_scrollGraphic.X = 0;
                                test_scrollGraphic.Y = 0;
                            }
                            break;
                        case 6:
                            if (_automation.Controller.IsProcessingClick)
                            {
                                _automation.Controller.ReleaseMouseButton();
                            }
                            else
                            {
                                switch (_automation.TestMode)
                                {
                                    case TestModes.Positive:
                                        _automation.Controller.ClickOnSprite(test_correctSimile);
                                        break;
                                    case TestModes.Negative:
                                        _automation.Controller.ClickOnSprite(test_incorrectSimile);
                                        break;
                                }
                            }
                            break;
                    }
                }
                catch (System.Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// Repeats the sentence choice of state 360 at interaction 7, with the flow check at
        /// interaction 0 matching key "361.0".
        /// </summary>
        [State(361)]
        public void WhichSentenceIsMetaphorResults361()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    // do the action that only needs to be done the first time through, unless this is a repeat state
                    try
                    {
                        WhichSentenceIsMetaphorResults();
                    }
                    catch (System.Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }
                    // perform click action at current interaction
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 7:
                            if (_automation.Controller.IsProcessingClick)
                            {
                                _automation.Controller.ReleaseMouseButton();
                            }
                            else
                            {
                                switch (_automation.TestMode)
                                {
                                    case TestModes.Positive:
                                        _automation.Controller.ClickOnSprite(test_correctSimile);
                                        break;
                                    case TestModes.Negative:
                                        _automation.Controller.ClickOnSprite(test_incorrectSimile);
                                        break;
                                }
                            }
                            break;
                    }
                }
                catch (System.Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// Clicks test_metaphorText at interaction 7, only while it is enabled, in both test modes.
        /// The flow check at interaction 0 matches key "450.0", which only dataset 4 registers.
        /// </summary>
        [State(450)]
        public void TwoKindsOfFigurativeLanguage450()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    // do the action that only needs to be done the first time through, unless this is a repeat state
                    try
                    {
                        TwoKindsOfFigurativeLanguage();
                    }
                    catch (System.Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }
                    // perform click action at current interaction
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 7:
                            if (_automation.Controller.IsProcessingClick)
                            {
                                _automation.Controller.ReleaseMouseButton();
                            }
                            else
                            {
                                if (test_metaphorText.IsEnabled)
                                {
                                    _automation.Controller.ClickOnSprite(test_metaphorText);
                                }
                            }
                            break;
                    }
                }
                catch (System.Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// This step needs no clicks. Key "460.0" is registered only for dataset 4.
        /// </summary>
        [State(460)]
        public void MetaphorsOtherForms460()
        {
            _automation.EmptyAutomationState(MetaphorsOtherForms, StateManager.State, StateManager.Interaction);
        }

        /// <summary>
        /// Drags one option onto test_recDragAreaSprite across interactions 9 to 11. The three
        /// cases share one body, so a drag in progress carries on under whichever of them is
        /// current.
        /// </summary>
        [State(500)]
        public void IntroMetaphorAndSimile500()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    // do the action that only needs to be done the first time through, unless this is a repeat state
                    try
                    {
                        IntroMetaphorAndSimile();
                    }
                    catch (System.Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }
                    // perform click action at current interaction
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // Drag state is reset at interaction 0, so the first drag below starts
                            // from phase 0 with State 0.
                            _mousePressed = false;
                            _dragOptionStep = 0;
                            _automation.State = 0;
                            break;
                        case 9:
                        case 10:
                        case 11:
                            switch (_automation.TestMode)
                            {
                                // Positive runs drag option Two every time. Because this branch
                                // ignores State, the same drag repeats as long as these
                                // interactions last.
                                case TestModes.Positive:
                                    DragAnOptionToSentence(test_dragOptionTwoText, test_recDragAreaSprite);
                                    break;
                                case TestModes.Negative:
                                    // Negative runs drag options Three and Four before Two, one
                                    // for each State value 0, 1 and 2. At State 3 or above nothing
                                    // happens.
                                    switch (_automation.State)
                                    {
                                        case 0:
                                            DragAnOptionToSentence(test_dragOptionThreeText, test_recDragAreaSprite);
                                            break;
                                        case 1:
                                            DragAnOptionToSentence(test_dragOptionFourText, test_recDragAreaSprite);
                                            break;
                                        case 2:
                                            DragAnOptionToSentence(test_dragOptionTwoText, test_recDragAreaSprite);
                                            break;
                                    }
                                    break;
                            }
                            break;
                    }
                }
                catch (System.Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// Same drag pattern as state 500, at interactions 8 to 10. Positive runs drag option One;
        /// negative runs drag Two, Five, then One.
        /// </summary>
        [State(510)]
        public void MetaphorDragAndDropState330()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    // do the action that only needs to be done the first time through, unless this is a repeat state
                    try
                    {
                        MetaphorDragAndDrop();
                    }
                    catch (System.Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }
                    // perform click action at current interaction
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            _mousePressed = false;
                            _dragOptionStep = 0;
                            _automation.State = 0;
                            break;
                        case 8:
                        case 9:
                        case 10:
                            switch (_automation.TestMode)
                            {
                                case TestModes.Positive:
                                    DragAnOptionToSentence(test_dragOptionOneText, test_recDragAreaSprite);
                                    break;
                                case TestModes.Negative:
                                    switch (_automation.State)
                                    {
                                        case 0:
                                            DragAnOptionToSentence(test_dragOptionTwoText, test_recDragAreaSprite);
                                            break;
                                        case 1:
                                            DragAnOptionToSentence(test_dragOptionFiveText, test_recDragAreaSprite);
                                            break;
                                        case 2:
                                            DragAnOptionToSentence(test_dragOptionOneText, test_recDragAreaSprite);
                                            break;
                                    }
                                    break;
                            }
                            break;
                    }
                }
                catch (System.Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// This step needs no clicks. Key "520.0" is registered only for dataset 5.
        /// </summary>
        [State(520)]
        public void MetaphorDragAndDropEnd520()
        {
            _automation.EmptyAutomationState(MetaphorDragAndDropEnd, StateManager.State, StateManager.Interaction);
        }

        /// <summary>
        /// Checks the recorded flow and posts the result once at interaction 1. Later entries at
        /// that interaction call AutomationLetsGo.
        /// </summary>
        [State(1000)]
        public void EndState1000()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    // do the action that only needs to be done the first time through, unless this is a repeat state
                    try
                    {
                        End();
                    }
                    catch (System.Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }
                    // perform click action at current interaction
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 1:
                            // On the first entry at interaction 1, VerifyFlowAtEnd receives the
                            // running result and its return becomes the final result. That result
                            // is logged with the test mode and DataSet and then posted.
                            if (!_posted)
                            {
                                _passed = _automation.VerifyFlowAtEnd(_passed);
                                _posted = true;
                                _logger.Info("Final result: " + _passed + " TestMode: " + _automation.TestMode + " Dataset: " + DataSet, false);
                                _automation.PostFinalResult(_passed);
                            }
                            else
                            {
                                // The result is already posted, so later entries only call
                                // AutomationLetsGo.
                                _automation.AutomationLetsGo(this);
                            }
                            break;
                    }
                }
                catch (System.Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// Runs the base reward step and calls AutomationLetsGo at interaction 53. The state number
        /// -9999 is not among the flow keys that SetFlow adds.
        /// </summary>
        [State(-9999)]
        public void RewardScreenState()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    // do the action that only needs to be done the first time through, unless this is a repeat state
                    try
                    {
                        // The base. prefix is needed because this method has the same name as the
                        // base step; a plain call would call this method again.
                        base.RewardScreenState();
                    }
                    catch (System.Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }
                    // perform click action at current interaction
                    switch (_currentInteraction)
                    {
                        case 53:
                            _automation.AutomationLetsGo(this);
                            break;
                    }
                }
                catch (System.Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }
        
        /// <summary>
        /// Drags selectedText to the center of dropSpot over several entries. Phase 0 stores the
        /// target point, the next entry presses on the source sprite, and later entries walk the
        /// mouse until WalkToPoint returns true. Then the button is released, the phase goes back
        /// to 0, and _automation.State rises by 1, which makes the caller choose its next drag.
        /// Callers reset _mousePressed, _dragOptionStep and State together before the first drag.
        /// </summary>
        private void DragAnOptionToSentence(ValneRex.Sprites.ISprite selectedText,
                                            ValneRex.Sprites.ISprite dropSpot)
        {
            switch (_dragOptionStep)
            {
                case 0:
                    // The target is read once, so it stays fixed for the whole walk even if
                    // dropSpot moves during the drag.
                    _endPoint = _automation.Controller.GetCenterPoint(dropSpot);
                    _dragOptionStep = 1;
                    break;
                case 1:
                    if (!_mousePressed)
                    {
                        // The press position returned by ClickOnSprite becomes the starting point
                        // of the walk.
                        _beginPoint = _automation.Controller.ClickOnSprite(selectedText);
                        _mousePressed = true;
                    }
                    else
                    {
                        if (_mousePressed)
                        {
                            // WalkToPoint moves _beginPoint toward _endPoint through its ref
                            // parameter. A false result keeps the button held until the next
                            // entry.
                            if (_automation.Controller.WalkToPoint(ref _beginPoint, _endPoint))
                            {
                                _mousePressed = false;
                                _automation.Controller.ReleaseMouseButton();
                                _dragOptionStep = 0;
                                // Example: in a negative run of state 141 with State 2 and dataset
                                // 1, finishing the drag of option One sets State to 3. The next
                                // entry then starts dragging option Three to blank two.
                                _automation.State += 1;
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Maps a word or sentence in sentenceObject to the point of its middle character. The
        /// index of the first match is moved forward by half the choice length, converted to a
        /// location within the text, and then shifted by the passage location. Example: "white"
        /// found at index 10 gives 10 + 5 / 2 = 12, the third of its five letters.
        /// </summary>
        private Point GetSentencePointToClick(ValneRex.Components.ISelectableText thePassage, ValneRex.Sprites.IText sentenceObject, string choice)
        {
            // IndexOf matches the first occurrence anywhere in the text, including inside a longer
            // word, and returns -1 when choice is absent. In that case the index becomes
            // choice.Length / 2 - 1.
            int index = sentenceObject.GetText().IndexOf(choice);
            // Integer division: a four-letter choice at index 0 gives index 2, its third letter.
            index += choice.Length / 2;
            // The position inside the text is shifted by the passage location here; the caller
            // then adds the click offsets.
            return sentenceObject.ConvertPositionToLocation(index) + thePassage.Location;
        }

        /// <summary>
        /// Restores the click offsets to 1 and 15, so each text-clicking state starts from the same
        /// point relative to its text.
        /// </summary>
        private void ResetOffsets()
        {
            _xOffset = XOffset;
            _yOffset = YOffset;
        }

        /// <summary>
        /// Registers the "state.interaction" keys that this run is expected to check, built from
        /// test_dataSet and the test mode. Each key matches a VerifyFlow call: for example, state
        /// 100 checks at interaction 3, so its key is "100.3". Every entry is added with the value
        /// false.
        /// </summary>
        private void SetFlow()
        {  
            // The splash and end states are added for every dataset. An unlisted dataset gets only
            // these two keys.
            _automation.Flow.Add(string.Format("{0}.0", 1), false);
            _automation.Flow.Add(string.Format("{0}.0", 1000), false);
            switch (test_dataSet)
            {
                case 1:
                    // Dataset 1 follows the simile path. Keys 100.3, 121.3 and 131.7 use nonzero
                    // interactions because those states check the flow at those points.
                    _automation.Flow.Add(string.Format("{0}.3", 100), false); 
                    _automation.Flow.Add(string.Format("{0}.3", 121), false); 
                    _automation.Flow.Add(string.Format("{0}.7", 131), false); 
                    _automation.Flow.Add(string.Format("{0}.0", 141), false); 
                    _automation.Flow.Add(string.Format("{0}.0", 151), false); 
                    _automation.Flow.Add(string.Format("{0}.0", 162), false); 
                    _automation.Flow.Add(string.Format("{0}.0", 170), false); 
                    _automation.Flow.Add(string.Format("{0}.0", 171), false); 
                    _automation.Flow.Add(string.Format("{0}.0", 174), false); 
                    break;
                case 3:
                    // Dataset 3 takes the metaphor path and then shares states 141, 151, 162 and
                    // 174 with dataset 1. Key 310.1 matches the check at interaction 1.
                    _automation.Flow.Add(string.Format("{0}.0", 300), false); 
                    _automation.Flow.Add(string.Format("{0}.1", 310), false); 
                    _automation.Flow.Add(string.Format("{0}.0", 360), false); 
                    _automation.Flow.Add(string.Format("{0}.0", 361), false); 
                    _automation.Flow.Add(string.Format("{0}.0", 141), false); 
                    _automation.Flow.Add(string.Format("{0}.0", 151), false); 
                    _automation.Flow.Add(string.Format("{0}.0", 162), false); 
                    _automation.Flow.Add(string.Format("{0}.0", 174), false); 
                    break;
                case 2:
                case 4:
                    // Datasets 2 and 4 share the passage and quiz path. Which answer states follow
                    // depends on the test mode.
                    _automation.Flow.Add(string.Format("{0}.0", 200), false); 
                    _automation.Flow.Add(string.Format("{0}.0", 220), false); 
                    // Positive runs expect the correct-answer states 211 and 231. Negative runs
                    // expect the two passage retries and the two quiz retries. A mode that is
                    // neither adds none of these.
                    if (_automation.TestMode == TestModes.Positive)
                    {
                        _automation.Flow.Add(string.Format("{0}.0", 211), false); 
                        _automation.Flow.Add(string.Format("{0}.0", 231), false); 
                    }
                    else
                    {
                        if (_automation.TestMode == TestModes.Negative)
                        {
                            _automation.Flow.Add(string.Format("{0}.0", 212), false); 
                            _automation.Flow.Add(string.Format("{0}.0", 213), false); 
                            _automation.Flow.Add(string.Format("{0}.0", 232), false); 
                            _automation.Flow.Add(string.Format("{0}.0", 233), false); 
                        }
                    }
                    _automation.Flow.Add(string.Format("{0}.0", 240), false); 
                    // Only dataset 4 adds the two extra metaphor states 450 and 460 after the
                    // wrap-up.
                    if (test_dataSet == 4)
                    {
                        _automation.Flow.Add(string.Format("{0}.0", 450), false); 
                        _automation.Flow.Add(string.Format("{0}.0", 460), false); 
                    }
                    break;
                case 5:
                    // Dataset 5 runs only the two drag states and their end state.
                    _automation.Flow.Add(string.Format("{0}.0", 500), false); 
                    _automation.Flow.Add(string.Format("{0}.0", 510), false); 
                    _automation.Flow.Add(string.Format("{0}.0", 520), false); 
                    break;
                default:
                    break;
            }
        }
    }
}
