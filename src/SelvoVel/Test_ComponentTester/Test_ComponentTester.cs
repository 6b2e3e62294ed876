/*
 * Drives each component state of the ComponentTester base class with simulated mouse input and
 * checks what the component shows. Each state method runs the base (or component) step first, then
 * reads the interaction number and takes its own action through _automation.Controller. Every
 * state method returns early through LetsGo when CheckToEndActivity reports true, and most wrap
 * the component step in an inner try, so a product exception is logged apart from an error in this
 * script; both paths post a failed result and set _letsGo. Multi-step actions keep their progress
 * in counter and flag fields that persist across calls, so a test moves forward in small steps
 * over repeated calls, and a click is usually a press on one call and a release on a later one.
 * Failed checks clear the shared _passed flag, and allDone posts it once through PostFinalResult
 * and sends later calls to LetsGo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using QuaviTix;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Factory.DragAndDropComponent;
using ValneRex.Factory.MultipleChoiceComponent;
using ValneRex.Factory.SentenceBuilderComponent;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.Sprites;

namespace SelvoVel.Test_ComponentTester
{
	/// <summary>
	/// Most fields below are step counters, flags or saved points that a state method writes on one
	/// call and reads back on a later call. Each belongs to one component test, except _startTime,
	/// _passed and _automation.State, which several tests share.
	/// </summary>
	[AutomationActivityTestAttribute]
	public class Test_ComponentTester : ComponentTester.ComponentTester
	{
		/// <summary>
		/// The mouse buttons this test presses, as the controller numbers them.
		/// </summary>
		private static class Mouse
		{
			public const int LEFT = 0;
		}

		private const int TWO = 2;

		private const int THREE = 3;

		private const int FOUR = 4;

		private const int TWENTY = 20;

		private const int MIN_Y = -100;

		private const int MAX_Y = 300;

		private const double NINETY_PERCENT = 0.9;

		private const int TimeBuffer = 8;

		private readonly IAutomation _automation;

		private readonly ILogger _logger;

		private readonly IAutomationDetector _automationDetector;

		/// <summary>
		/// Overall verdict that allDone posts. It starts true and failed checks set it false, but
		/// the audio player summary assigns it from its own four sub-test results.
		/// </summary>
		private bool _passed = true;

		/// <summary>
		/// Set by allDone on its first post, so PostFinalResult is sent from there only once; later
		/// allDone calls go to LetsGo instead.
		/// </summary>
		private bool posted = false;

		private DateTime _started = DateTime.Now;

		/// <summary>
		/// Shared start time for the waits in this class: the progress timer checkpoints, the
		/// drag-to-order delays, the falling item clicks, the word splitter, the audio timings and
		/// the drag-and-drop wait all measure from it, and many steps reset it.
		/// </summary>
		private DateTime _startTime;

		private readonly IDateTime _dateTime;

		/// <summary>
		/// Copy of StateManager.Interaction taken before the component step runs. The multiple
		/// choice, selectable table, drag-to-order, falling items, instruction and moving object
		/// states switch on this copy, so a change that the step makes to the interaction takes
		/// effect on the next call.
		/// </summary>
		private int _currentInteraction = -1;

		/// <summary>
		/// Debug switch. When true, states turn on verbose automation output, draw the controller's
		/// grid and mouse indicator, and log step-by-step warnings. It is false, so those branches
		/// stay idle.
		/// </summary>
		private bool _printDebug = false;

		/// <summary>
		/// Step of dragScrollBar: 0 presses the slider, 1 drags it to the bottom, 2 drags it back
		/// to the top, 3 is finished. It is never reset, so the drag runs once per instance.
		/// </summary>
		private int _walkToPointCounter = 0;

		/// <summary>
		/// Step of moveScrollBarByPercentage: 0 requests 50 percent, 1 checks the result and then
		/// stays at 1.
		/// </summary>
		private int _moveToPercentCounter = 0;

		/// <summary>
		/// Step of moveScrollBarByPixels: 0 requests a position, 1 checks that the location changed
		/// and then stays at 1.
		/// </summary>
		private int _moveByPixelCounter = 0;

		/// <summary>
		/// Step of moveScrollBarByTouchScreen: 0 presses near the bottom of the pane, 1 swipes up
		/// and checks, 2 is finished.
		/// </summary>
		private int _moveByTouchScreenCounter = 0;

		/// <summary>
		/// Scroll percentage read before a move. It is compared with _newScrollBarPercentage
		/// afterwards to tell whether the pane scrolled.
		/// </summary>
		private double _currentScrollBarPercentage;

		private double _newScrollBarPercentage;

		/// <summary>
		/// Scroll location read before a move. The pixel and touch tests compare it with
		/// _newScrollBarPixelCount to detect movement.
		/// </summary>
		private double _currentScrollBarPixelCount;

		private double _newScrollBarPixelCount;

		/// <summary>
		/// Current pointer position of a scroll drag. It is passed by reference to WalkToPoint on
		/// successive calls, so it has to live in a field rather than a local.
		/// </summary>
		private Point _BeginPoint;

		/// <summary>
		/// Target of the current scroll drag leg. dragScrollBar and the touch test set it again for
		/// each leg.
		/// </summary>
		private Point _EndPoint;

		/// <summary>
		/// Set when dragScrollBar finishes. The next call then releases the mouse and hands over to
		/// sub-test 3.
		/// </summary>
		private bool testComplete = false;

		/// <summary>
		/// Set once moveScroll has clicked to the bottom and back to the top, so sub-test 1 is not
		/// entered again.
		/// </summary>
		private bool clickTestComplete = false;

		/// <summary>
		/// Sub-test flags for the vertical scroll pane, run in order from 1 to 5. Each finishing
		/// sub-test clears its own flag and sets the next one, and allDone runs once all five are
		/// false.
		/// </summary>
		private bool _verticalScrollRunTest1 = true;

		private bool _verticalScrollRunTest2 = false;

		private bool _verticalScrollRunTest3 = false;

		private bool _verticalScrollRunTest4 = false;

		private bool _verticalScrollRunTest5 = false;

		/// <summary>
		/// Log gate and progress marker for the scroll tests. At 0 the arrow-test header prints and
		/// the value becomes 6; moveScroll reports the down click as passed only while it is 6 and
		/// then sets 7, the up click only while it is 7 and then sets 8; sub-test 1 finishing sets
		/// 10, which prints the drag header once and moves it to 50.
		/// </summary>
		private int _showOnce = 0;

		/// <summary>
		/// The touch scroll sub-test runs only when this is true. It starts false, so sub-test 5 is
		/// skipped unless a derived class sets it.
		/// </summary>
		protected bool Test_isTouchScreen = false;

		/// <summary>
		/// Step of SelectWord, from 0 to 14. verifyHighlight and releaseMouse advance it only when
		/// their check or release succeeds, so a step repeats until then.
		/// </summary>
		private int switchClickOnWord = 0;

		private string paragraphTxt;

		private string[] words;

		/// <summary>
		/// Choices read from the selectable text by setWordsToUse; the first two become the words
		/// that the test clicks.
		/// </summary>
		private List<string> validChoices = new List<string>();

		/// <summary>
		/// Choices the component reports as selected, refilled on each highlight check.
		/// </summary>
		private List<string> currentlyHighlighted = new List<string>();

		/// <summary>
		/// First valid choice, clicked once to select it and again to deselect it;
		/// correctSecondWord gets the same treatment afterwards.
		/// </summary>
		private string correctFirstWord;

		private string correctSecondWord;

		private bool verifyPassed;

		private int currentWord = 0;

		/// <summary>
		/// Set by clickBoxandWord after the last answer has been placed; validation runs on the
		/// same call.
		/// </summary>
		private bool isParagraphWithBoxesStateDone = false;

		/// <summary>
		/// Set after validateParagraphWithBoxes has compared every box, which lets interaction 4
		/// call allDone.
		/// </summary>
		private bool validationIsDone = false;

		/// <summary>
		/// Step of the checkbox click in selectableTableClickCheckBox(int): 0 computes the point, 1
		/// presses, 2 releases, 3 reports done, and 4 or above waits for the caller to reset it to
		/// 0.
		/// </summary>
		private int _switchSelectableTableClickCheckBox = 0;

		/// <summary>
		/// Step of the submit button click: 0 presses, 1 releases, and 2 or above does nothing
		/// until a test block resets it.
		/// </summary>
		private int _switchSelectableTableClickSubmit = 0;

		/// <summary>
		/// Next cell index for selectable table test 1, which selects cells 0 to 7.
		/// </summary>
		private int _selectableTableCheckBoxToUse_Test1 = 0;

		/// <summary>
		/// Next cell index for test 2, which clicks cells 0 to 7 again and expects them deselected.
		/// </summary>
		private int _selectableTableCheckBoxToUse_Test2 = 0;

		/// <summary>
		/// Next cell index for test 3, which selects cells 0 to 3 before submitting.
		/// </summary>
		private int _selectableTableCheckBoxToUse_Test3 = 0;

		/// <summary>
		/// Test 4 starts at cell 4, so it selects cells 4 to 7 and then expects the incorrect mark
		/// on those four.
		/// </summary>
		private int _selectableTableCheckBoxToUse_Test4 = 4;

		/// <summary>
		/// Calls counted after a test's selection is complete: call 1 presses Submit, call 2
		/// releases it, call 3 runs the graded checks.
		/// </summary>
		private int _selectableTableGameLoopCounter = 0;

		/// <summary>
		/// Raised by the checkbox click sequence once a cell has been pressed and released. The
		/// test block checks the cell on that call and moves to the next cell on the following
		/// call.
		/// </summary>
		private bool _selectableTable_doneSelectingCheckBox = false;

		/// <summary>
		/// Set when the Submit button has been released. It must be set, and the loop counter must
		/// equal 3, before a graded check runs.
		/// </summary>
		private bool _selectableTableReleaseSubmitButton = false;

		private bool _selectableTableVerifyAllCorrectDone = false;

		private bool _selectableTableVerifyAllIncorrectDone = false;

		/// <summary>
		/// Selectable table test flags, run in order 1 to 5. The blocks are separate if statements,
		/// so when one test hands over, the next one starts on the same call.
		/// </summary>
		private bool _selectableTableRun_Test1 = true;

		private bool _selectableTableRun_Test2 = false;

		private bool _selectableTableRun_Test3 = false;

		private bool _selectableTableRun_Test4 = false;

		private bool _selectableTableRun_Test5 = false;

		/// <summary>
		/// Set after test 5's checks; from then on every call at interaction 4 calls allDone.
		/// </summary>
		private bool _selectableTableLetsGo = false;

		/// <summary>
		/// Writes through to the automation's EndTest flag rather than a local field. The error
		/// handlers set it true after posting a failed result.
		/// </summary>
		private bool _letsGo
		{
			get
			{
				return _automation.EndTest;
			}
			set
			{
				_automation.EndTest = value;
			}
		}

		/// <summary>
		/// Click point for the current cell, 5 pixels right of and below its checkbox's screen
		/// location, computed one call before the press.
		/// </summary>
		private Point checkBox = default(Point);

		/// <summary>
		/// Answer boxes of the deprecated multiple choice component, fetched at interaction 5 and
		/// again at 11, 12 and 13. Interactions 9 and 10 check the list left from an earlier fetch.
		/// </summary>
		private List<ISprite> boxes;

		/// <summary>
		/// Number of calls made during interaction 5 of the multiple choice state. Nothing else
		/// advances it, so later interactions test the value left from interaction 5.
		/// </summary>
		private int count = 0;

		/// <summary>
		/// When true, the next drag in MoveBox first reads all five item positions again. It is set
		/// again after each completed drag because the items move.
		/// </summary>
		private bool _getPoint = true;

		/// <summary>
		/// Step of MoveBox: 0 picks the drag for _BoxNum and presses, 1 drags and releases.
		/// </summary>
		private int _boxCount = 0;

		/// <summary>
		/// Grab point of the first drag-to-order item, at its left edge 8 pixels below its top,
		/// captured by GetBoxPoints; the next four fields hold the other items.
		/// </summary>
		private Point _BoxOne;

		private Point _BoxTwo;

		private Point _BoxThree;

		private Point _BoxFour;

		private Point _BoxFive;

		/// <summary>
		/// Pointer position of the current drag-to-order move, passed to WalkToPoint by reference;
		/// _OrderendPoint is where the move ends.
		/// </summary>
		private Point _OrderbeginPoint;

		private Point _OrderendPoint;

		/// <summary>
		/// Delay in milliseconds from _startTime before the drag-to-order and word splitter
		/// actions.
		/// </summary>
		private int waitTimeBeforeAction = 1500;

		private const int WaitTimeBeforeAction = 59000;

		private List<Point> _LayoutOrder;

		/// <summary>
		/// Word order expected before shuffling. MoveBox rebuilds it for each drag and compares the
		/// live order with it after the last drag.
		/// </summary>
		private List<string> _LayoutWordOrder;

		/// <summary>
		/// Fixed starting word order, compared at interaction 4 with the order read from the
		/// component.
		/// </summary>
		private List<string> _PreShuffleLayoutWordOrder;

		/// <summary>
		/// Order read from the component, at interaction 4 and again at interaction 7.
		/// </summary>
		private List<string> _PostShuffleLayoutWordOrder;

		/// <summary>
		/// Order read from the component after the five scripted drags in MoveBox.
		/// </summary>
		private List<string> _NewWordOrder;

		/// <summary>
		/// Order that the check at interaction 7 expects, built at interaction 5 once its wait has
		/// passed.
		/// </summary>
		private List<string> _CorrectWordOrder;

		/// <summary>
		/// Which scripted drag MoveBox runs next: 0 to 4 drag the first item to different places, 5
		/// compares the order.
		/// </summary>
		private int _BoxNum = 0;

		private int _Order = 0;

		/// <summary>
		/// Milliseconds the falling items test waits between its own actions, measured from
		/// _startTime.
		/// </summary>
		private int WAIT_TIME = 3000;

		/// <summary>
		/// Colour the falling items have at the start. A clicked item whose colour differs from
		/// this counts as an incorrect pick.
		/// </summary>
		private QuaviTix.Color _regularColor;

		/// <summary>
		/// Falling item chosen for the current click, or null while none has been chosen.
		/// </summary>
		private IAnimation _spriteToClick;

		/// <summary>
		/// Correctly clicked falling items; the test ends when this equals TargetAmount.
		/// </summary>
		private int _correctCount = 0;

		/// <summary>
		/// Step of the falling items test: 0 chooses an item, 1 clicks it, 2 reads the outcome, 3
		/// finishes.
		/// </summary>
		private int _fallingItemsSwitcher = 0;

		/// <summary>
		/// Kind of item the test meant to click, set by ChooseCorrect or ChooseIncorrect.
		/// </summary>
		private string _intended;

		/// <summary>
		/// Kind of outcome seen after the click, compared with _intended.
		/// </summary>
		private string _actual;

		/// <summary>
		/// Kind of item to choose next. It starts as correct and turns to incorrect after every
		/// third correct click.
		/// </summary>
		private string _result = "correct";

		/// <summary>
		/// Correct clicks since the last deliberate incorrect pick. At 3 it returns to 0 and the
		/// next pick is incorrect.
		/// </summary>
		private int _incorrectTracker = 0;

		/// <summary>
		/// Step of selectBoxMultCorrect: 0 presses or releases on the answer box, 1 moves to the
		/// next box.
		/// </summary>
		private int _multipleCorrectState = 0;

		/// <summary>
		/// Index of the next multiple correct answer box to click, 0 to 4. Reaching 5 ends the
		/// selection part of a round.
		/// </summary>
		private int _boxNumber = 0;

		/// <summary>
		/// Calls counted after the answers of a round are selected. Grading, reset and show-next
		/// are timed by its values.
		/// </summary>
		private int _gameLoopCNTR = 0;

		/// <summary>
		/// True from gradeThis until the Reset button is released.
		/// </summary>
		private bool _doneGrading = false;

		/// <summary>
		/// True once Reset has been released. Together with _gameLoopCNTR above 6 it triggers the
		/// Show next button.
		/// </summary>
		private bool _resetDone = false;

		/// <summary>
		/// True once the Play Animation button was released. The next call releases any held button
		/// and calls allDone.
		/// </summary>
		private bool _playAnimationDone = false;

		/// <summary>
		/// True once the Grade button was released, so the grade click is not repeated in this
		/// round.
		/// </summary>
		private bool _releaseGradeButton = false;

		/// <summary>
		/// Step of the resizable box test: 0 clicks until the box is gray, 1 clicks until it is
		/// default, 2 reports.
		/// </summary>
		private int _resizableBoxSwitchCount = 0;

		private bool _grayDone = false;

		private bool _defaultDone = false;

		/// <summary>
		/// Drag start and end for the word splitter. _start is also the pointer position that
		/// WalkToPoint updates by reference.
		/// </summary>
		private Point _start;

		private Point _end;

		/// <summary>
		/// Step of the blur slider test: 0 presses the slider, 1 drags it, 2 compares the blur
		/// values.
		/// </summary>
		private int _switchBlurImage = 0;

		/// <summary>
		/// Blur StDev read when the slider is pressed. _blurImageNewStDev holds the latest value
		/// read during the drag.
		/// </summary>
		private int _blurImageStDev = 0;

		private int _blurImageNewStDev = 0;

		private Point _endPointBlurImage = default(Point);

		private Point _beginPointBlurImage = default(Point);

		/// <summary>
		/// True from the press until the drag reaches its end.
		/// </summary>
		private bool _mousePressedBlurImage = false;

		private bool _mouseWalkDoneBlurImage = false;

		/// <summary>
		/// One entry per progress checkpoint. Each is set the first time its window is evaluated,
		/// so a check runs once, and all are cleared before the horizontal timer starts.
		/// </summary>
		private List<bool> testsComplete = new List<bool>
		{
			false,
			false,
			false
		};

		/// <summary>
		/// Timer under test, Vertical first and Horizontal after interaction 5. It picks which bars
		/// are measured and is written into the log.
		/// </summary>
		private string testType = "Vertical";

		/// <summary>
		/// Red bar size divided by green bar size, recomputed on every call at interaction -1.
		/// </summary>
		private double _currentRedBarPercentage = 0.0;

		/// <summary>
		/// Stars expected on the reward screen in part two. It is raised at interaction 2 when part
		/// two starts and at each interaction 5.
		/// </summary>
		private int _part2RewardsTestCount = 0;

		/// <summary>
		/// Set after the reward screen count was checked, so the check does not repeat;
		/// interactions 2 and 5 clear it.
		/// </summary>
		private bool finishedTest = false;

		/// <summary>
		/// Switches the reward screen check from the part one score to the star count.
		/// </summary>
		private bool secondTestPartStarted = false;

		/// <summary>
		/// Pass flags for the four audio sub-tests; the summary fails the test if any is still
		/// false.
		/// </summary>
		private List<bool> finishAudioTests = new List<bool>
		{
			false,
			false,
			false,
			false
		};

		/// <summary>
		/// Slider click point at the middle of the slider backdrop, used in audio sub-test 2.
		/// </summary>
		private Point sliderlocation = default(Point);

		/// <summary>
		/// Slider position read just before the click in sub-test 2, compared afterwards with
		/// movedsliderlocation.
		/// </summary>
		private Point currentsliderlocation = default(Point);

		/// <summary>
		/// Slider position after the click in sub-test 2; in sub-test 4 it is the drag pointer that
		/// WalkToPoint updates by reference.
		/// </summary>
		private Point movedsliderlocation = default(Point);

		/// <summary>
		/// End of the slider drag, 20 pixels short of the right edge of the backdrop.
		/// </summary>
		private Point endOfsliderlocation = default(Point);

		/// <summary>
		/// Slider position before the first play. Sub-test 3 expects the slider back here once
		/// playback from the end has stopped.
		/// </summary>
		private Point startPositionSliderlocation = default(Point);

		/// <summary>
		/// Total time of the first audio player, read once while it plays. _audioPlayTime is the
		/// seconds from the play release until playback is found stopped.
		/// </summary>
		private double _expectedAudioTime;

		private double _audioPlayTime;

		/// <summary>
		/// One-shot flag reused by the audio steps: it reads the total time once in step 1, presses
		/// the slider once in step 4 and prints the fourth-test header once in step 6.
		/// </summary>
		private bool _showMeOnce = false;

		/// <summary>
		/// Set when a play button is released; step 5 waits for it before timing the validation.
		/// </summary>
		private bool _done1 = false;

		/// <summary>
		/// Set when a play button is released. Step 2 uses it to know playback was started, step 6
		/// to know player 2 was started.
		/// </summary>
		private bool _playDoneSkipping = false;

		/// <summary>
		/// Makes sure both players are stopped on one call before the summary runs on the next.
		/// </summary>
		private bool _stopTheAudioNOW = false;

		/// <summary>
		/// Play button releases counted in step 6: 1 after player 2 starts, 2 after player 1
		/// starts, which triggers validatePausePlayer2.
		/// </summary>
		private int _pauseAudioPlayer2 = 0;

		/// <summary>
		/// Step of the audio player test, from 0 to 9.
		/// </summary>
		private int audioSwitchCount = 0;

		/// <summary>
		/// Page count read at interaction 1. Reaching it switches the book test to turning pages
		/// backwards.
		/// </summary>
		private int _pagecount = 0;

		/// <summary>
		/// Page number the book should show after the current turn.
		/// </summary>
		private int _count = 0;

		private bool _backwards = false;

		private Point StartPoint;

		private int _timesThrough = 0;

		/// <summary>
		/// True while user input is enabled, as reported by the handlers attached at interaction 4;
		/// the train car clicks wait for it.
		/// </summary>
		private bool _click = false;

		/// <summary>
		/// Step of the train car click sequence, starting at 1. Steps 1 to 7 each move on once a
		/// click has been registered, and step 8 keeps clicking the engine.
		/// </summary>
		private int _firstClick = 1;

		/// <summary>
		/// Presses counted by Test_PressSpriteCounter.
		/// </summary>
		private int _carsClick = 0;

		/// <summary>
		/// Whether a click was in progress on the previous call, used by Test_PressSpriteCounter to
		/// detect a new press.
		/// </summary>
		private bool _wasPressingCar = false;

		/// <summary>
		/// Index into the active moving objects. It is advanced after each release or skip and
		/// wraps to 0 past the end.
		/// </summary>
		private int _spriteIndexToUse = 0;

		private int _numSelectedIncorrect = 0;

		/// <summary>
		/// Set by the moving component's Stopped event; the next check calls allDone.
		/// </summary>
		private bool _endActivity = false;

		/// <summary>
		/// Milliseconds between pressing an answer and clicking the check mark.
		/// </summary>
		private int _waitTimeBeforeNextAnswer = 4600;

		/// <summary>
		/// Step per multiple choice question: 0 presses the answer, 1 waits and clicks the check
		/// mark.
		/// </summary>
		private int _questionCount = 0;

		/// <summary>
		/// Questions handled so far. Questions 0, 1 and 2 are answered, then allDone is called.
		/// </summary>
		private int _questionsAnswered = 0;

		/// <summary>
		/// Milliseconds from interaction 2 before the drag-and-drop moves start.
		/// </summary>
		private int _waitTimeBeforeAnswer = 6600;

		/// <summary>
		/// Drag-and-drop start and end points, the centres of the option and of the target. _Start
		/// is updated by WalkToPoint by reference.
		/// </summary>
		private Point _Start;

		private Point _End;

		/// <summary>
		/// Indexes into TestOptions for the six drag-and-drop items.
		/// </summary>
		private int _apple = 0;

		private int _jungle = 1;

		private int _boy = 2;

		private int _circus = 3;

		private int _star = 4;

		private int _king = 5;

		/// <summary>
		/// Indexes into TestTargets for the three drop areas.
		/// </summary>
		private int _people = 0;

		private int _places = 1;

		private int _things = 2;

		/// <summary>
		/// Step of the drag-and-drop test: even values press an item, odd values drag and check it,
		/// 12 finishes.
		/// </summary>
		private int _itemCount = 0;

		/// <summary>
		/// Passes every factory to the base ComponentTester, keeps the automation, logger, clock
		/// and detector, and registers this activity with the automation. _automation.State starts
		/// at 0 because moveScroll and clickBoxandWord both use it as their step and begin at 0.
		/// </summary>
		public Test_ComponentTester(ActivityDependencies dependencies, IAutomation auto, IDateTime dateTime, IVerticalScrollPaneFactory scrollFactory, ISelectableTextFactory selectableTextFactory, IAutomationDetector automationDetector, IProgressTimerFactory progressTimerFactory, ISpanishRewardScreenFactory spansiRewardScreenFactory, IParagraphWithBoxesFactory boxesFactory, IMultipleChoiceFactory multipleChoiceFactory, IMediaSetFactory mediaSetFactory, ISelectableTableFactory selectableTableFactory, IDragToOrderFactory dragToOrderFactory, IFallingItemsComponentFactory fallingItemsComponentFactory, IMultipleCorrectFactory multipleCorrectFactory, IResizableBoxFactory resizableBoxFactory, IWordSplitterFactory wordSplitterFactory, ITickerTapeVisualizerFactory tickerTapeVisualizerFactory, IAudioPlayerFactory audioPlayerFactory, IGameKeyboardComponentFactory gameKeyboardComponentFactory, IBlurSliderFactory blurSliderFactory, IBookFactory bookFactory, ICommonTemplateItemsFactory commonTemplateItemsFactory, IMovingClickableObjectsComponentDataFactory movingClickableObjectsComponentDataFactory, IMovingClickableObjectFactory movingClickableObjectFactory, IMovingClickableObjectsComponentFactory movingClickableObjectsComponentFactory, IDynamicDataProvider dynamicDataProvider, IMultipleChoiceComponentDataFactory multipleChoiceComponentDataFactory, IDragAndDropComponentDataFactory dragAndDropComponentDataFactory, ISentenceBuilderComponentDataFactory sentenceBuilderComponentDataFactory, IMultipleChoiceComponentFactory multipleChoiceComponentFactory, IDragAndDropComponentFactory dragAndDropComponentFactory, ISentenceBuilderComponentFactory sentenceBuilderComponentFactory, IHiddenObjectDetectorFactory hiddenObjectDetectorFactory, IHiddenObjectFactory hiddenObjectFactory, IHiddenObjectScreenFactory hiddenObjectScreenFactory) : base(dependencies, scrollFactory, selectableTextFactory, progressTimerFactory, spansiRewardScreenFactory, boxesFactory, multipleChoiceFactory, mediaSetFactory, selectableTableFactory, dragToOrderFactory, fallingItemsComponentFactory, multipleCorrectFactory, resizableBoxFactory, wordSplitterFactory, tickerTapeVisualizerFactory, audioPlayerFactory, gameKeyboardComponentFactory, blurSliderFactory, bookFactory, commonTemplateItemsFactory, movingClickableObjectsComponentDataFactory, movingClickableObjectFactory, movingClickableObjectsComponentFactory, dynamicDataProvider, multipleChoiceComponentDataFactory, dragAndDropComponentDataFactory, sentenceBuilderComponentDataFactory, multipleChoiceComponentFactory, dragAndDropComponentFactory, sentenceBuilderComponentFactory, hiddenObjectDetectorFactory, hiddenObjectFactory, hiddenObjectScreenFactory)
		{
			_automation = auto;
			_logger = dependencies.Logger;
			_automation.SetupAutomation(this, true);
			_automation.State = 0;
			_dateTime = dateTime;
			// The clock starts at construction; states that time something reset it first.
			_startTime = _dateTime.Now;
			_automationDetector = automationDetector;
		}

		/// <summary>
		/// Vertical scroll pane test. Interaction 16 resets the arrow sub-test, 17 adds graphics,
		/// and on each call at interaction 18 the enabled sub-tests advance, each handing over by
		/// clearing its own flag and setting the next.
		/// </summary>
		[State(1)]
		public void State1_VerticalScroll()
		{
			// An end request from the automation skips the whole state, and LetsGo hands control
			// back to it.
			if (_automation.CheckToEndActivity())
			{
				LetsGo();
				return;
			}
			try
			{
				// Saved before the base step, so later checks and messages use the interaction
				// this call started with.
				_currentInteraction = base.StateManager.Interaction;
				// The inner catch handles exceptions from the component itself; the outer catch
				// handles errors in this script. Both post a failed result and set _letsGo.
				try
				{
					base.State1_VerticalScroll();
				}
				catch (Exception ex)
				{
					_logger.Error(string.Format("Vertical Scroll Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", ex.Message, base.StateManager.State, base.StateManager.Interaction));
					_logger.Error(ex.StackTrace);
					_automation.PostFinalResult(false);
					_letsGo = true;
				}
				switch (base.StateManager.Interaction)
				{
				case 0:
					_logger.Info("          @@@@  ComponentTest - VerticalScroll  @@@@");
					if (_printDebug)
					{
						_automation.Verbose = true;
						_automation.Controller.CreateGrid(this);
						_automation.Controller.CreateMouseIndicator(this);
					}
					break;
				// moveScroll keeps its step in _automation.State; resetting it here starts the
				// arrow test at its first step.
				case 16:
					_automation.State = 0;
					break;
				case 17:
					// The two graphics are added only outside GUI mode and only for data set 1.
					if (!_automationDetector.IsGUIMode && base.DataSet == 1)
					{
						InitializeGraphic("VSP_graphicSmall");
						InitializeGraphic("VSP_graphicLarge");
					}
					break;
				case 18:
					if (_printDebug)
					{
						_logger.Warning("Vertical Scroll &&&&&&&&&&&&&&& Case 18 %%%%%%%%%%%%%%%%%");
					}
					if (_verticalScrollRunTest1)
					{
						if (!clickTestComplete)
						{
							// _showOnce starts at 0, so the header prints once, and the value 6
							// tells moveScroll to report the down click as passed.
							if (_showOnce <= 5)
							{
								_logger.Info("   ---------- Test scrolling using the up and down arrows ----------");
								_showOnce = 6;
							}
							// moveScroll returns true only after the scroll has come back to the
							// top.
							if (moveScroll())
							{
								clickTestComplete = true;
								_showOnce = 10;
								_verticalScrollRunTest1 = false;
								_verticalScrollRunTest2 = true;
							}
						}
					}
					if (_verticalScrollRunTest2)
					{
						if (!testComplete)
						{
							if (_showOnce == 10)
							{
								_logger.Info("   ---------- Test scrolling by dragging the scroll bar up and down ----------");
								_showOnce = 50;
							}
							// When dragScrollBar finishes, the hand-over waits for the next call,
							// which first releases any button still held from the drag.
							if (dragScrollBar())
							{
								testComplete = true;
							}
						}
						else
						{
							if (_automation.Controller.IsMouseButtonPressed(Mouse.LEFT))
							{
								_automation.Controller.ReleaseMouseButton(Mouse.LEFT);
							}
							_verticalScrollRunTest2 = false;
							_verticalScrollRunTest3 = true;
						}
					}
					// The false branch calls moveScrollBarByPixels a second time, so two steps can
					// run in one call. Trace: the counter goes from 0 to 1 and the second call
					// already compares the locations; on the next call the comparison runs again,
					// returns true, and test 4 starts.
					if (_verticalScrollRunTest3)
					{
						if (!moveScrollBarByPixels())
						{
							moveScrollBarByPixels();
						}
						else
						{
							_verticalScrollRunTest3 = false;
							_verticalScrollRunTest4 = true;
						}
					}
					// Same pattern for the percentage test: the request for 0.5 and the first
					// comparison run in one call, and the next call compares again and hands over
					// to test 5.
					if (_verticalScrollRunTest4)
					{
						if (!moveScrollBarByPercentage())
						{
							moveScrollBarByPercentage();
						}
						else
						{
							_verticalScrollRunTest4 = false;
							_verticalScrollRunTest5 = true;
						}
					}
					// Touch scrolling is switched on for each attempt. If the pane reports it off
					// again, the sub-test ends without touching _passed. When either the flag or
					// Test_isTouchScreen is false, the else branch clears the flag.
					if (_verticalScrollRunTest5 && Test_isTouchScreen)
					{
						Test_scroll.TouchScrollEnabled = true;
						if (moveScrollBarByTouchScreen() || !Test_scroll.TouchScrollEnabled)
						{
							_verticalScrollRunTest5 = false;
						}
						else
						{
							moveScrollBarByTouchScreen();
						}
					}
					else
					{
						_verticalScrollRunTest5 = false;
					}
					// Once all five flags are false, every later call at interaction 18 calls
					// allDone; only the first one posts the result.
					if (!_verticalScrollRunTest1 && !_verticalScrollRunTest2 && !_verticalScrollRunTest3 && !_verticalScrollRunTest4 && !_verticalScrollRunTest5)
					{
						allDone();
					}
					break;
				}
			}
			catch (Exception ex2)
			{
				_logger.Error(string.Format("Vertical Scroll Script error in State: {0} Interaction: {1} Automation State {3} : {2}", base.StateManager.State, base.StateManager.Interaction, ex2.Message, _automation.State));
				_logger.Error(ex2.StackTrace);
				_automation.PostFinalResult(false);
				_letsGo = true;
			}
		}

		/// <summary>
		/// Arrow button test with its step in _automation.State. Step 0 clicks the down arrow until
		/// ScrollPercentage is exactly 1.0, step 1 clicks the up arrow until it is exactly 0.0,
		/// then the step becomes 2 and the method returns true. Each click takes two calls, because
		/// clickDown and clickUP release a held button instead of clicking.
		/// </summary>
		private bool moveScroll()
		{
			bool result = false;
			switch (_automation.State)
			{
			case 0:
				if (_printDebug)
				{
					_logger.Warning(" Vertical Scroll %%%%%%%%%-moveScroll-%%%%%%%%% Entering moveScroll %%%%%%%%%%%%%%%%%%%%%%%%%");
				}
				if (Test_scroll.ScrollPercentage != 1.0)
				{
					clickDown();
				}
				// Checked again after the click on the same call, so a click that completes the
				// scroll is noticed without waiting for another call.
				if (Test_scroll.ScrollPercentage == 1.0)
				{
					if (_printDebug)
					{
						_logger.Warning(" Vertical Scroll %%%%%%%%%-moveScroll-%%%%%%%%% Changing automation state to 1 %%%%%%%%%%%%%%%%%%%%%%%%%");
					}
					// 6 means this step started from the header in State1_VerticalScroll; the log
					// line is the only outcome, and _passed is not changed here.
					if (_showOnce == 6)
					{
						_logger.Info("   ---------- Click test down, PASS ----------");
					}
					else
					{
						_logger.Error("   ---------- Click test down, FAIL ----------");
					}
					_automation.State = 1;
					_showOnce = 7;
				}
				break;
			case 1:
				if (Test_scroll.ScrollPercentage != 0.0)
				{
					clickUP();
				}
				if (Test_scroll.ScrollPercentage == 0.0)
				{
					if (_printDebug)
					{
						_logger.Warning(" Vertical Scroll %%%%%%%%%%%%%%%%%%%%%%%%% Changing automation state to 2 %%%%%%%%%%%%%%%%%%%%%%%%%");
					}
					if (_showOnce == 7)
					{
						_logger.Info("   ---------- Click test up, PASS ----------");
					}
					else
					{
						_logger.Error("   ---------- Click test down, FAIL ----------");
					}
					_showOnce = 8;
					_automation.State = 2;
					result = true;
				}
				break;
			}
			return result;
		}

		/// <summary>
		/// Alternates between calls: if the left button is still down from the last click it is
		/// released, otherwise the up arrow is clicked.
		/// </summary>
		private void clickUP()
		{
			if (_printDebug)
			{
				_logger.Warning(string.Format("Vertical Scroll ======clickUP====== Click the up icon"));
			}
			if (_automation.Controller.IsMouseButtonPressed(Mouse.LEFT))
			{
				_automation.Controller.ReleaseMouseButton(Mouse.LEFT);
			}
			else
			{
				_automation.Controller.ClickOnSprite(Test_scroll.UpButton);
			}
		}

		/// <summary>
		/// Same press and release alternation as clickUP, on the down arrow.
		/// </summary>
		private void clickDown()
		{
			if (_printDebug)
			{
				_logger.Warning(string.Format("Vertical Scroll ======clickDown====== Click the down icon"));
			}
			if (_automation.Controller.IsMouseButtonPressed(Mouse.LEFT))
			{
				_automation.Controller.ReleaseMouseButton(Mouse.LEFT);
			}
			else
			{
				_automation.Controller.ClickOnSprite(Test_scroll.DownButton);
			}
		}

		/// <summary>
		/// Drags the slider down to the down arrow and back up to the up arrow without releasing
		/// between the two legs, then checks that the pane reached exactly 1.0 and 0.0. It returns
		/// true only on the call that finishes the upward leg; the caller releases the button
		/// afterwards.
		/// </summary>
		private bool dragScrollBar()
		{
			bool result = false;
			if (_printDebug)
			{
				_logger.Warning(" Vertical Scroll %%%%%%%%%%%%%%%%%%%%%%%%% Entering dragScrollBar %%%%%%%%%%%%%%%%%%%%%%%%%");
			}
			switch (_walkToPointCounter)
			{
			case 0:
				if (_printDebug)
				{
					_logger.Warning(" Vertical Scroll >>>> dragScrollBar: Beginning of case 0 <<<< ");
				}
				// Presses the slider and sets the first leg from its centre to the top-right
				// corner of the down arrow.
				_automation.Controller.ClickOnSprite(Test_scroll.SliderButton);
				_BeginPoint = Test_scroll.SliderButton.ScreenRect.Center;
				_EndPoint = Test_scroll.DownButton.ScreenRect.TopRight;
				_walkToPointCounter = 1;
				if (_printDebug)
				{
					_logger.Warning(string.Format(" Vertical Scroll >>>> dragScrollBar: End of case 0 <<<<<<<< "));
				}
				break;
			case 1:
				if (_printDebug)
				{
					_logger.Warning(" Vertical Scroll >>>> dragScrollBar: Start of case 1 <<<<<<<< ");
				}
				// The downward walk waits until the controller reports the button down.
				if (_automation.Controller.IsMouseButtonPressed(Mouse.LEFT))
				{
					if (_automation.Controller.WalkToPoint(ref _BeginPoint, _EndPoint, 10f))
					{
						// The next leg starts where this one ended and goes to the bottom-left
						// corner of the up arrow; the button stays pressed, so the drag continues.
						_BeginPoint = Test_scroll.DownButton.ScreenRect.TopRight;
						_EndPoint = Test_scroll.UpButton.ScreenRect.BottomLeft;
						if (Test_scroll.ScrollPercentage != 1.0)
						{
							_passed = false;
							_logger.Error(string.Format("   Vertical Scroll >>>>>  Scroll did not reach the bottom when dragging the scroll bar  <<<<<<<<< scroll percentage should be 1.0, value is: ({0})", Test_scroll.ScrollPercentage));
						}
						_walkToPointCounter = 2;
					}
					if (_printDebug)
					{
						_logger.Warning(" Vertical Scroll >>>> dragScrollBar: End of case 1 <<<<<<<< ");
					}
				}
				break;
			case 2:
				if (_printDebug)
				{
					_logger.Warning(" Vertical Scroll >>>> dragScrollBar: Start of case 2 <<<<<<<< ");
				}
				// The upward leg does not test the button state; it walks until WalkToPoint
				// reports arrival.
				if (_automation.Controller.WalkToPoint(ref _BeginPoint, _EndPoint, 10f))
				{
					if (Test_scroll.ScrollPercentage != 0.0)
					{
						_passed = false;
						_logger.Error(string.Format("   Vertical Scroll >>>>>  Scroll did not reach the top when dragging the scroll bar  <<<<<<<<< scroll percentage should be 0.0, value is: ({0})", Test_scroll.ScrollPercentage));
					}
					_walkToPointCounter = 3;
					result = true;
				}
				if (_printDebug)
				{
					_logger.Warning(" Vertical Scroll >>>> dragScrollBar: End of case 2 <<<< ");
				}
				break;
			}
			return result;
		}

		/// <summary>
		/// Moves the pane through its API rather than by input. Step 0 records the percentage and
		/// requests 0.5; step 1 checks that the percentage changed and that it equals exactly 0.5,
		/// and returns true.
		/// </summary>
		private bool moveScrollBarByPercentage()
		{
			bool result = false;
			switch (_moveToPercentCounter)
			{
			case 0:
				if (_printDebug)
				{
					_logger.Warning(" Vertical Scroll >>>> moveScrollBarByPercentage: Beginning of case 0 <<<< ");
				}
				_currentScrollBarPercentage = Test_scroll.ScrollPercentage;
				if (_printDebug)
				{
					_logger.Warning(string.Format("@@@@ DEBUG @@@@ moveScrollBarByPercentage -- Beginning ScrollBar Percentage {0}", _currentScrollBarPercentage));
				}
				Test_scroll.SetScrollPercentage(0.5);
				_moveToPercentCounter++;
				break;
			case 1:
				_newScrollBarPercentage = Test_scroll.ScrollPercentage;
				if (_printDebug)
				{
					_logger.Warning(string.Format("@@@@ DEBUG @@@@ moveScrollBarByPercentage -- New ScrollBar Percentage {0}", _newScrollBarPercentage));
				}
				if (_currentScrollBarPercentage == _newScrollBarPercentage)
				{
					_passed = false;
					_logger.Error(string.Format("   Vertical Scroll >>>>>  moveScrollBarByPercentage: Scroll did not move it remains the same as the starting percentage -- Starting Value ({0}) -- Ending Value ({1})", _currentScrollBarPercentage, _newScrollBarPercentage));
				}
				if (_newScrollBarPercentage != 0.5)
				{
					_passed = false;
					_logger.Error(string.Format("   Vertical Scroll >>>>>  moveScrollBarByPercentage: Scroll did not move to specified percentage -- Set Value ({0}) -- Ending Value ({1})", 0.5, _newScrollBarPercentage));
				}
				result = true;
				break;
			}
			return result;
		}

		/// <summary>
		/// Moves the pane by position. Step 0 records ScrollLocation and requests position 20.0;
		/// step 1 checks only that ScrollLocation changed, not that it equals 20, and returns true.
		/// </summary>
		private bool moveScrollBarByPixels()
		{
			bool result = false;
			switch (_moveByPixelCounter)
			{
			case 0:
				if (_printDebug)
				{
					_logger.Warning(" @@@@ DEBUG @@@@ Vertical Scroll >>>> moveScrollBarByPixels: Beginning of case 0 <<<< ");
				}
				_currentScrollBarPixelCount = Test_scroll.ScrollLocation;
				if (_printDebug)
				{
					_logger.Warning(string.Format("@@@@ DEBUG @@@@ moveScrollBarByPixels -- Beginning ScrollBar Pixel Count {0}", _currentScrollBarPixelCount));
				}
				Test_scroll.SetScrollByPosition(20.0);
				_moveByPixelCounter++;
				break;
			case 1:
				_newScrollBarPixelCount = Test_scroll.ScrollLocation;
				if (_printDebug)
				{
					_logger.Warning(string.Format("@@@@ DEBUG @@@@ moveScrollBarByPixels -- New ScrollBar Pixel Count {0}", _newScrollBarPixelCount));
				}
				if (_currentScrollBarPixelCount == _newScrollBarPixelCount)
				{
					_passed = false;
					_logger.Error(string.Format("@@@@ DEBUG @@@@ Vertical Scroll >>>>>  moveScrollBarByPixels: Scroll did not move it remains the same as the starting pixel count -- Starting Value ({0}) -- Ending Value ({1})", _currentScrollBarPixelCount, _newScrollBarPixelCount));
				}
				result = true;
				break;
			}
			return result;
		}

		/// <summary>
		/// Simulates a finger swipe on the pane body: press 10 pixels above the bottom centre, drag
		/// up to 10 pixels below the top centre, release, and check that ScrollLocation changed.
		/// </summary>
		private bool moveScrollBarByTouchScreen()
		{
			bool result = false;
			switch (_moveByTouchScreenCounter)
			{
			case 0:
				// Example: a pane at X 50, Y 100 with width 40 and height 300 gives a start of
				// (70, 390) after the 10 pixel lift and an end of (70, 110).
				_BeginPoint = new Point(Test_scroll.X + Test_scroll.Width / 2.0, Test_scroll.Y + Test_scroll.Height);
				_BeginPoint.Y -= 10.0;
				_EndPoint = new Point(Test_scroll.X + Test_scroll.Width / 2.0, Test_scroll.Y + 10.0);
				_currentScrollBarPercentage = Test_scroll.ScrollPercentage;
				_currentScrollBarPixelCount = Test_scroll.ScrollLocation;
				_automation.Controller.ClickOnPoint(_BeginPoint);
				_moveByTouchScreenCounter++;
				if (_printDebug)
				{
					_logger.Warning("@@@@ DEBUG @@@@ Vertical Scroll >>>> moveScrollBarByTouchScreen: Beginning of case 0 <<<< ");
					_logger.Warning("@@@@ DEBUG @@@@ ");
					_logger.Warning("@@@@ DEBUG @@@@ ");
					_logger.Warning(string.Format("@@@@ DEBUG @@@@ Vertical Scroll >>>>>  moveScrollBarByTouchScreen: Begin Point ({0}))", _BeginPoint));
					_logger.Warning(string.Format("@@@@ DEBUG @@@@ Vertical Scroll >>>>>  moveScrollBarByTouchScreen: End Point ({0}))", _EndPoint));
					_logger.Warning("@@@@ DEBUG @@@@ ");
					_logger.Warning("@@@@ DEBUG @@@@ ");
					_logger.Warning(string.Format("@@@@ DEBUG @@@@ Vertical Scroll >>>>>  moveScrollBarByTouchScreen: Starting Percentage ({0}))", _currentScrollBarPercentage));
					_logger.Warning(string.Format("@@@@ DEBUG @@@@ Vertical Scroll >>>>>  moveScrollBarByTouchScreen: Starting Pixel ({0}))", Test_scroll.ScrollLocation));
					_logger.Warning("@@@@ DEBUG @@@@ ");
					_logger.Warning("@@@@ DEBUG @@@@ ");
					_logger.Warning("@@@@ DEBUG @@@@ -------------------- Test_scroll --------------------");
					_logger.Warning(string.Format("@@@@ DEBUG @@@@ Vertical Scroll >>>>>  moveScrollBarByTouchScreen: Test_scroll.X ({0}))", Test_scroll.X));
					_logger.Warning(string.Format("@@@@ DEBUG @@@@ Vertical Scroll >>>>>  moveScrollBarByTouchScreen: Test_scroll.Width ({0}))", Test_scroll.Width));
					_logger.Warning(string.Format("@@@@ DEBUG @@@@ Vertical Scroll >>>>>  moveScrollBarByTouchScreen: Test_scroll.Y ({0}))", Test_scroll.Y));
					_logger.Warning(string.Format("@@@@ DEBUG @@@@ Vertical Scroll >>>>>  moveScrollBarByTouchScreen: Test_scroll.Height ({0}))", Test_scroll.Height));
					_logger.Warning("@@@@ DEBUG @@@@ ");
					_logger.Warning("@@@@ DEBUG @@@@ ");
				}
				break;
			case 1:
				if (_printDebug)
				{
					_logger.Warning("@@@@ DEBUG @@@@ Vertical Scroll >>>> moveScrollBarByTouchScreen: Start of case 1 <<<<<<<< ");
				}
				// The swipe waits until the press from step 0 registers.
				if (_automation.Controller.IsMouseButtonPressed(Mouse.LEFT))
				{
					if (_printDebug)
					{
						_logger.Debug(string.Format("@@@@ DEBUG @@@@ Vertical Scroll >>>>>  moveScrollBarByTouchScreen: EndPoint {0}", _EndPoint));
					}
					if (_automation.Controller.WalkToPoint(ref _BeginPoint, _EndPoint, 10f))
					{
						_automation.Controller.ReleaseMouseButton(Mouse.LEFT, false);
						_newScrollBarPercentage = Test_scroll.ScrollPercentage;
						_newScrollBarPixelCount = Test_scroll.ScrollLocation;
						// Only the pixel location decides the result; the percentages are read for
						// the debug log.
						if (_currentScrollBarPixelCount == _newScrollBarPixelCount)
						{
							_passed = false;
							_logger.Error(string.Format("@@@@ DEBUG @@@@ Vertical Scroll >>>>>  moveScrollBarByTouchScreen: Scrolling by touch did not change the pixel location of the scroll bar -- Starting Percentage ({0}) -- Ending Percentage ({1})", _currentScrollBarPixelCount, _newScrollBarPixelCount));
						}
						_moveByTouchScreenCounter++;
						result = true;
						if (_printDebug)
						{
							_logger.Warning(string.Format("@@@@ DEBUG @@@@ Vertical Scroll >>>>>  moveScrollBarByTouchScreen: Ending Percentage ({0}))", _newScrollBarPercentage));
							_logger.Warning(string.Format("@@@@ DEBUG @@@@ Vertical Scroll >>>>>  moveScrollBarByTouchScreen: Ending Pixel ({0}))", Test_scroll.ScrollLocation));
						}
					}
				}
				break;
			}
			return result;
		}

		/// <summary>
		/// Selectable text test. Interaction 5 prepares the graphic and overlays, and each call at
		/// interaction 6 advances SelectWord by at most one step.
		/// </summary>
		[State(2)]
		public void State2_SelectableText()
		{
			if (_automation.CheckToEndActivity())
			{
				LetsGo();
				return;
			}
			try
			{
				_currentInteraction = base.StateManager.Interaction;
				try
				{
					base.State2_SelectableText();
				}
				catch (Exception ex)
				{
					_logger.Error(string.Format("Selectable Text Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", ex.Message, base.StateManager.State, base.StateManager.Interaction));
					_logger.Error(ex.StackTrace);
					_automation.PostFinalResult(false);
					_letsGo = true;
				}
				switch (base.StateManager.Interaction)
				{
				case 5:
					_logger.Info("          @@@@  ComponentTest - SelectableText  @@@@");
					// graphicStub is created only outside GUI mode.
					if (!_automationDetector.IsGUIMode)
					{
						InitializeGraphic("graphicStub");
					}
					if (_printDebug)
					{
						_automation.Controller.CreateGrid(this);
						_automation.Controller.CreateMouseIndicator(this);
					}
					break;
				case 6:
					SelectWord();
					break;
				}
			}
			catch (Exception ex2)
			{
				_logger.Error(string.Format("Selectable Text Script error in State: {0} Interaction: {1} Automation State {3} : {2}", base.StateManager.State, base.StateManager.Interaction, ex2.Message, _automation.State));
				_logger.Error(ex2.StackTrace);
				_automation.PostFinalResult(false);
				_letsGo = true;
			}
		}

		/// <summary>
		/// Clicks inside a word of the selectable text. It takes the word's first occurrence in the
		/// full text through IndexOf, moves two characters in, converts that character position to
		/// a location inside the text, adds the component's location and moves down a third of the
		/// component's height. Example: in "The cat sat", "cat" starts at 4, so character 6 is
		/// converted. A word that is not found gives -1, so character 1 is used.
		/// </summary>
		private void clickOnPoint(string clickMe)
		{
			Point point = Test_selText.TextObject.ConvertPositionToLocation(Test_selText.TextObject.GetText().IndexOf(clickMe) + 2) + Test_selText.Location;
			point.Y += Test_selText.Height / 3.0;
			_automation.Controller.ClickOnPoint(point);
		}

		/// <summary>
		/// Releases only while the controller still reports the click. SelectWord's step advances
		/// on that call; otherwise the release step runs again next call.
		/// </summary>
		private void releaseMouse()
		{
			if (_automation.Controller.IsProcessingClick)
			{
				_automation.Controller.ReleaseMouseButton(Mouse.LEFT, false);
				switchClickOnWord++;
			}
		}

		/// <summary>
		/// Select and deselect sequence: check that nothing is highlighted, pick two choices, click
		/// the first and confirm it alone is highlighted, click it again and confirm nothing is,
		/// repeat for the second, then call allDone. Each click is a press step followed by a
		/// release step that waits for the click to register.
		/// </summary>
		public void SelectWord()
		{
			switch (switchClickOnWord)
			{
			case 0:
				verifyHighlight("none");
				break;
			case 1:
				setWordsToUse();
				switchClickOnWord++;
				break;
			case 2:
				clickOnPoint(correctFirstWord);
				switchClickOnWord++;
				break;
			case 3:
				releaseMouse();
				break;
			case 4:
				verifyHighlight(correctFirstWord);
				break;
			case 5:
				clickOnPoint(correctFirstWord);
				switchClickOnWord++;
				break;
			case 6:
				releaseMouse();
				break;
			case 7:
				verifyHighlight("none");
				break;
			case 8:
				clickOnPoint(correctSecondWord);
				switchClickOnWord++;
				break;
			case 9:
				releaseMouse();
				break;
			case 10:
				verifyHighlight(correctSecondWord);
				break;
			case 11:
				clickOnPoint(correctSecondWord);
				switchClickOnWord++;
				break;
			case 12:
				releaseMouse();
				break;
			case 13:
				verifyHighlight("none");
				break;
			case 14:
				allDone();
				break;
			}
		}

		/// <summary>
		/// Appends the component's choices to validChoices and takes the first two. Fewer than two
		/// choices throws, which the outer catch of State2_SelectableText turns into a failed
		/// result. It runs once, because SelectWord moves past its step.
		/// </summary>
		private void setWordsToUse()
		{
			paragraphTxt = Test_selText.TextObject.GetText();
			words = paragraphTxt.Split(' ');
			foreach (string item in Test_selText.GetChoices())
			{
				validChoices.Add(item);
			}
			correctFirstWord = validChoices[0];
			correctSecondWord = validChoices[1];
		}

		/// <summary>
		/// "none" checks that the text colour is white, which the test takes to mean nothing is
		/// highlighted; any other word must be the only selected choice. On success the SelectWord
		/// step advances; on failure _passed is cleared and allDone called while the step stays, so
		/// later calls reach LetsGo.
		/// </summary>
		private void verifyHighlight(string verifyMe)
		{
			if (verifyMe == "none")
			{
				if (Test_selText.TextColor == Colors.White)
				{
					verifyPassed = true;
					switchClickOnWord++;
				}
				else
				{
					_logger.Warning("Failed on test setup. Nothing should be highlighted and one or more words were highlighted.");
					_passed = false;
					allDone();
				}
			}
			else
			{
				currentlyHighlighted.Clear();
				foreach (string selectedChoice in Test_selText.GetSelectedChoices())
				{
					currentlyHighlighted.Add(selectedChoice);
				}
				// Two or more selections fail at once; no selection at all makes the index below
				// throw, which the outer catch reports.
				if (currentlyHighlighted.Count > 1)
				{
					_logger.Warning("To many elements in currentlyHighlighted list. Only one item should be listed.");
					_passed = false;
					allDone();
					return;
				}
				if (currentlyHighlighted[0].ToString() == verifyMe)
				{
					switchClickOnWord++;
					return;
				}
				_logger.Warning("Incorrect word highlighted. Should have been (" + verifyMe + "), but was (" + currentlyHighlighted[0].ToString() + ")");
				_passed = false;
				allDone();
			}
		}

		/// <summary>
		/// Progress timer test, first on a vertical timer and then on a horizontal one. Interaction
		/// 3 starts timing, interaction -1 samples the red bar ratio on each call and checks three
		/// time windows, 5 and 7 check that each timer shows 100 percent, 8 finishes, and
		/// RepeatInteraction is called for any interaction not listed.
		/// </summary>
		[State(3)]
		public void State3_ProgressTimer()
		{
			if (_automation.CheckToEndActivity())
			{
				LetsGo();
				return;
			}
			try
			{
				_currentInteraction = base.StateManager.Interaction;
				try
				{
					base.State3_ProgressTimer();
				}
				catch (Exception ex)
				{
					_logger.Error(string.Format("Selectable Text Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", ex.Message, base.StateManager.State, base.StateManager.Interaction));
					_logger.Error(ex.StackTrace);
					_automation.PostFinalResult(false);
					_letsGo = true;
				}
				double num;
				switch (base.StateManager.Interaction)
				{
				case -1:
					// Milliseconds since timing started at interaction 3 or 5.
					num = (_dateTime.Now - _startTime).TotalMilliseconds;
					if (testType == "Vertical")
					{
						// Ratio of red to green bar height, or width for the horizontal timer.
						// Example: a red bar 50 high on a green bar 200 high gives 0.25.
						_currentRedBarPercentage = test_verticalProgressTimer.test_RedBar.Height / test_verticalProgressTimer.test_GreenBar.Height;
					}
					else
					{
						_currentRedBarPercentage = test_horizontalProgressTimer.test_RedBar.Width / test_horizontalProgressTimer.test_GreenBar.Width;
					}
					// Each checkpoint is evaluated on the first call inside its 200 ms window; if
					// no call lands in the window, that checkpoint is never checked and nothing
					// fails. Example: at 2500 ms a ratio of 0.25 lies within 0.22 to 0.28 and
					// passes.
					if (!testsComplete[0] && num > 2400.0 && num < 2600.0)
					{
						testsComplete[0] = true;
						if (_currentRedBarPercentage < 0.22 || _currentRedBarPercentage > 0.28)
						{
							_logger.Error(string.Format("**AUTOMATION TEST FAILED** - {0} RedBar percentage ({1}) is too much higher or lower than 25%.", testType, _currentRedBarPercentage));
							_passed = false;
						}
						else
						{
							_logger.Info(string.Format("**AUTOMATION TEST PASSED** - {0} RedBar percentage ({1}) is within threshhold to 25%.", testType, _currentRedBarPercentage));
						}
					}
					// Half-way checkpoint, between 4900 and 5100 ms, accepting 0.44 to 0.55.
					if (!testsComplete[1] && num > 4900.0 && num < 5100.0)
					{
						testsComplete[1] = true;
						if (_currentRedBarPercentage < 0.44 || _currentRedBarPercentage > 0.55)
						{
							_logger.Error(string.Format("**AUTOMATION TEST FAILED** - {0} RedBar percentage ({1}) is too much higher or lower than 50%.", testType, _currentRedBarPercentage));
							_passed = false;
						}
						else
						{
							_logger.Info(string.Format("**AUTOMATION TEST PASSED** - {0} RedBar percentage ({1}) is within threshhold to 50%.", testType, _currentRedBarPercentage));
						}
					}
					// Three-quarter checkpoint, between 7400 and 7600 ms, accepting 0.68 to 0.82.
					if (!testsComplete[2] && num > 7400.0 && num < 7600.0)
					{
						testsComplete[2] = true;
						if (_currentRedBarPercentage < 0.68 || _currentRedBarPercentage > 0.82)
						{
							_logger.Error(string.Format("**AUTOMATION TEST FAILED** - {0} RedBar percentage ({1}) is too much higher or lower than 75%.", testType, _currentRedBarPercentage));
							_passed = false;
						}
						else
						{
							_logger.Info(string.Format("**AUTOMATION TEST PASSED** - {0} RedBar percentage ({1}) is within threshhold to 75%.", testType, _currentRedBarPercentage));
						}
					}
					break;
				case 0:
					_logger.Info("          @@@@  ComponentTest - ProgressTimer  @@@@");
					break;
				case 3:
					_startTime = _dateTime.Now;
					break;
				case 5:
					// The vertical timer must end with the red bar exactly as tall as the green
					// one.
					if (test_verticalProgressTimer.test_RedBar.Height != test_verticalProgressTimer.test_GreenBar.Height)
					{
						_logger.Error(string.Format("**AUTOMATION TEST FAILED** - {0} RedBar is NOT showing 100%.", testType));
						_passed = false;
					}
					else
					{
						_logger.Info(string.Format("**AUTOMATION TEST PASSED** - {0} RedBar IS showing 100%.", testType));
					}
					// The checkpoints are cleared and the clock restarted, so the same windows
					// apply to the horizontal timer.
					for (int i = 0; i < testsComplete.Count; i++)
					{
						testsComplete[i] = false;
					}
					testType = "Horizontal";
					_startTime = _dateTime.Now;
					break;
				case 7:
					if (test_horizontalProgressTimer.test_RedBar.Width != test_horizontalProgressTimer.test_GreenBar.Width)
					{
						_logger.Error(string.Format("**AUTOMATION TEST FAILED** - {0} RedBar is NOT showing 100%.", testType));
						_passed = false;
					}
					else
					{
						_logger.Info(string.Format("**AUTOMATION TEST PASSED** - {0} RedBar IS showing 100%.", testType));
					}
					break;
				case 8:
					allDone();
					break;
				// Any interaction without its own case is held by RepeatInteraction.
				default:
					base.StateManager.RepeatInteraction();
					break;
				}
			}
			catch (Exception ex2)
			{
				_logger.Error(string.Format("Selectable Text Script error in State: {0} Interaction: {1} Automation State {3} : {2}", base.StateManager.State, base.StateManager.Interaction, ex2.Message, _automation.State));
				_logger.Error(ex2.StackTrace);
				_automation.PostFinalResult(false);
				_letsGo = true;
			}
		}

		/// <summary>
		/// Spanish reward screen test in two parts. Interaction -1 checks the shown score once per
		/// screen: in part one the correct count against test_spanishRewardNumCorrectPart1, in part
		/// two the stars against _part2RewardsTestCount. Interactions 2 and 5 rearm the check and
		/// press the move-on button while the nav bar shows.
		/// </summary>
		[State(4)]
		public void State4_SpanishRewardScreen()
		{
			if (_automation.CheckToEndActivity())
			{
				LetsGo();
				return;
			}
			try
			{
				_currentInteraction = base.StateManager.Interaction;
				try
				{
					base.State4_SpanishRewardScreen();
				}
				catch (Exception ex)
				{
					_logger.Error(string.Format("Selectable Text Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", ex.Message, base.StateManager.State, base.StateManager.Interaction));
					_logger.Error(ex.StackTrace);
					_automation.PostFinalResult(false);
					_letsGo = true;
				}
				switch (base.StateManager.Interaction)
				{
				case -1:
					if (!finishedTest && !secondTestPartStarted)
					{
						if (test_spanishRewardScreen.test_pointsCorrect != test_spanishRewardNumCorrectPart1)
						{
							_logger.Error(string.Format("**AUTOMATION TEST FAILED** - Showing pointsCorrect - ({0}), not equal to exptected - ({1})", test_spanishRewardScreen.test_pointsCorrect, test_spanishRewardNumCorrectPart1));
							_passed = false;
						}
						else
						{
							_logger.Info(string.Format("**AUTOMATION TEST Passed** - Showing pointsCorrect - ({0}), is equal to exptected - ({1})", test_spanishRewardScreen.test_pointsCorrect, test_spanishRewardNumCorrectPart1));
						}
					}
					else if (!finishedTest && secondTestPartStarted)
					{
						if (test_spanishRewardScreen.test_starsShowing != _part2RewardsTestCount)
						{
							_logger.Error(string.Format("**AUTOMATION TEST FAILED** - Showing Earned Stars - ({0}), not equal to exptected - ({1})", test_spanishRewardScreen.test_starsShowing, _part2RewardsTestCount));
							_passed = false;
						}
						else
						{
							_logger.Info(string.Format("**AUTOMATION TEST Passed** - Showing Earned Stars - ({0}), is equal to exptected - ({1})", test_spanishRewardScreen.test_starsShowing, _part2RewardsTestCount));
						}
					}
					// Set after either check, so interaction -1 checks once until interaction 2 or
					// 5 clears it.
					finishedTest = true;
					break;
				case 2:
					_logger.Info("          @@@@  ComponentTest - SpanishRewardScreen  @@@@");
					finishedTest = false;
					// IsShowing is a nullable bool; GetValueOrDefault returns false for null, so a
					// missing value counts as not showing.
					if (base.NavBar.IsShowing.GetValueOrDefault() && base.NavBar.IsShowing.HasValue)
					{
						// When the part one score is 10, part two starts here and expects one
						// star.
						if (test_spanishRewardNumCorrectPart1 == 10)
						{
							secondTestPartStarted = true;
							_part2RewardsTestCount++;
						}
						OnMoveOnButton();
					}
					break;
				case 5:
					finishedTest = false;
					// Each pass through interaction 5 expects one more star.
					_part2RewardsTestCount++;
					if (base.NavBar.IsShowing.GetValueOrDefault() && base.NavBar.IsShowing.HasValue)
					{
						OnMoveOnButton();
					}
					break;
				// Interactions 6 and 7 end the test.
				case 6:
				case 7:
					allDone();
					break;
				default:
					base.StateManager.RepeatInteraction();
					break;
				}
			}
			catch (Exception ex2)
			{
				_logger.Error(string.Format("Selectable Text Script error in State: {0} Interaction: {1} Automation State {3} : {2}", base.StateManager.State, base.StateManager.Interaction, ex2.Message, _automation.State));
				_logger.Error(ex2.StackTrace);
				_automation.PostFinalResult(false);
				_letsGo = true;
			}
		}

		/// <summary>
		/// Paragraph with boxes test. Interaction 3 resets the word index; each call at interaction
		/// 4 places answers into boxes one step at a time, validates every box once the last one is
		/// placed, and then calls allDone.
		/// </summary>
		[State(5)]
		public void State5_ParagraphWithBoxes()
		{
			if (_automation.CheckToEndActivity())
			{
				LetsGo();
				return;
			}
			try
			{
				_currentInteraction = base.StateManager.Interaction;
				try
				{
					base.State5_ParagraphWithBoxes();
				}
				catch (Exception ex)
				{
					_logger.Error(string.Format("::Paragraph with boxes:: Test FAILED due to product exception - State: {1} Interaction: {2} Message: {0}", ex.Message, base.StateManager.State, base.StateManager.Interaction));
					_logger.Error(ex.StackTrace);
					_automation.PostFinalResult(false);
					_letsGo = true;
				}
				switch (base.StateManager.Interaction)
				{
				case 0:
					_logger.Info("          @@@@  ComponentTest - ParagraphWithBoxes  @@@@");
					break;
				case 3:
					if (_printDebug)
					{
						_automation.Verbose = true;
						_automation.Controller.CreateGrid(this);
						_automation.Controller.CreateMouseIndicator(this);
						_logger.Warning("::Paragraph with boxes:: &&&&&&&&&&&&&&& Case 3 %%%%%%%%%%%%%%%%%");
					}
					// clickBoxandWord starts with the first answer.
					currentWord = 0;
					break;
				case 4:
					clickBoxandWord();
					if (isParagraphWithBoxesStateDone)
					{
						validateParagraphWithBoxes();
					}
					_logger.Info("     ** Wrap up **");
					if (validationIsDone)
					{
						allDone();
					}
					break;
				}
			}
			catch (Exception ex2)
			{
				_logger.Error(string.Format("::Paragraph with boxes:: Script error in State: {0} Interaction: {1} Automation State {3} : {2}", base.StateManager.State, base.StateManager.Interaction, ex2.Message, _automation.State));
				_logger.Error(ex2.StackTrace);
				_automation.PostFinalResult(false);
				_letsGo = true;
			}
		}

		/// <summary>
		/// For each answer, step 0 clicks the box, step 1 clicks the answer sprite, and step 2
		/// moves to the next answer or sets step 3 and marks the sequence done. Each click is
		/// pressed on one call and released on the next, and the release advances the step. The
		/// step lives in _automation.State, which moveScroll also uses, and this sequence begins at
		/// 0.
		/// </summary>
		private void clickBoxandWord()
		{
			switch (_automation.State)
			{
			case 0:
				if (_printDebug)
				{
					_logger.Warning(string.Format("   %%%%%%%%%%%%%%%% currentWord value = ({0})", currentWord));
					_logger.Warning(string.Format("   %%%%%%%%%%%%%%%% Automation state value = ({0})", _automation.State));
					_logger.Warning(string.Format("   %%%%%%%%%%%%%%%% isParagraphWithBoxesStateDone value = ({0})", isParagraphWithBoxesStateDone));
				}
				if (_automation.Controller.IsMouseButtonPressed(Mouse.LEFT))
				{
					_automation.Controller.ReleaseMouseButton(Mouse.LEFT);
					_automation.State = 1;
				}
				else
				{
					_logger.Info("     ** Click on the box **");
					// Box location: the character position where hot spot currentWord starts,
					// converted to a location in the paragraph, plus the component location and a
					// 40 by 10 pixel offset. Hot spot i is paired with answer i.
					Point point = Test_pgraphWBoxes.CurrentParagraph.ConvertPositionToLocation(Test_pgraphWBoxes.HotSpots[currentWord].StartIndex) + Test_pgraphWBoxes.Location + new Point(40.0, 10.0);
					_automation.Controller.ClickOnPoint(point);
				}
				break;
			case 1:
				if (_automation.Controller.IsMouseButtonPressed(Mouse.LEFT))
				{
					_automation.Controller.ReleaseMouseButton(Mouse.LEFT);
					_automation.State = 2;
				}
				else
				{
					_logger.Info("     ** Click on the word **");
					_automation.Controller.ClickOnSprite(Test_answerList[currentWord]);
				}
				break;
			case 2:
				// Example with three answers: currentWord goes 0, 1, 2; after the third placement
				// 2 is not below 2, so step 3 is set and validation starts.
				if (currentWord < Test_answerList.Count - 1)
				{
					currentWord++;
					_automation.State = 0;
				}
				else
				{
					_automation.State = 3;
					isParagraphWithBoxesStateDone = true;
				}
				break;
			}
		}

		/// <summary>
		/// Compares the text of each answer with the value of the hot spot at the same index and
		/// clears _passed for each mismatch. HotSpots needs at least as many entries as
		/// Test_answerList.
		/// </summary>
		private void validateParagraphWithBoxes()
		{
			for (int i = 0; i <= Test_answerList.Count - 1; i++)
			{
				if (_printDebug)
				{
					_logger.Warning(string.Format("Answer = ({0}), box value = ({1})", Test_answerList[i].GetText(), Test_pgraphWBoxes.HotSpots[i].CurrentValue));
				}
				if (Test_answerList[i].GetText() != Test_pgraphWBoxes.HotSpots[i].CurrentValue)
				{
					_logger.Error("   !!!!! The value in the box is not correct !!!!!");
					_passed = false;
				}
			}
			validationIsDone = true;
		}

		/// <summary>
		/// Deprecated multiple choice test. It runs MultipleChoiceDeprecated and then checks the
		/// number of answers and their orientation. Calls at interaction 5 count up in count; the
		/// first call expects 3 answers and the second to eighth expect 4. Errors in this script go
		/// to LogAutomationError instead of posting a failed result here.
		/// </summary>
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
				_currentInteraction = base.StateManager.Interaction;
				try
				{
					// This state calls MultipleChoiceDeprecated rather than a base method named
					// after the state.
					MultipleChoiceDeprecated();
				}
				catch (Exception ex)
				{
					_logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", ex.Message, base.StateManager.State, base.StateManager.Interaction));
					_logger.Error(ex.StackTrace);
					_automation.PostFinalResult(false);
					_letsGo = true;
				}
				// Switches on the saved interaction, not the live one.
				switch (_currentInteraction)
				{
				case 0:
					_logger.Info("          @@@@  ComponentTest - MultipleChoice  @@@@");
					break;
				case 5:
					boxes = test_multipleChoice.Answers();
					count++;
					// The first call's checks only log an error; they do not clear _passed, unlike
					// the checks that follow.
					if (count == 1)
					{
						if (boxes.Count != 3)
						{
							_logger.Error("Answer Box count does not equal 3");
						}
						if (test_multipleChoice.Orientation.ToString() != "Horizontal")
						{
							_logger.Error(string.Format("Answer Box Orientation is not set to Horizontal, it is - ({0}), _currentInteraction is ({1}).", test_multipleChoice.Orientation.ToString(), _currentInteraction));
						}
					}
					// From the second to the eighth call at interaction 5, four horizontally laid
					// out answers are expected; after the eighth call nothing is checked.
					if (count >= 2 && count <= 8)
					{
						if (boxes.Count != 4)
						{
							_logger.Error("Answer Box count does not equal 4");
							_passed = false;
						}
						if (test_multipleChoice.Orientation.ToString() != "Horizontal")
						{
							_logger.Error(string.Format("Answer Box Orientation is not set to Horizontal, it is - ({0}), _currentInteraction is ({1}).", test_multipleChoice.Orientation.ToString(), _currentInteraction));
							_passed = false;
						}
					}
					break;
				case 6:
					_logger.Info(string.Format("   @@@@@@@@@@@@@  In State and Interaction 6.6 - _currentQuestionNumber = ({0}) @@@@@@@@@@@@@", _currentQuestionNumber));
					break;
				case 7:
					break;
				case 8:
					break;
				// Interactions 9 and 10 neither fetch answers again nor advance count; they check
				// the list and count left from earlier. Interaction 9 expects a vertical layout.
				case 9:
					if (count == 1)
					{
						if (boxes.Count != 3)
						{
							_logger.Error("Answer Box count does not equal 3");
							_passed = false;
						}
						if (test_multipleChoice.Orientation.ToString() != "Vertical")
						{
							_logger.Error(string.Format("Answer Box Orientation is not set to Vertical, it is - ({0}), _currentInteraction is ({1}).", test_multipleChoice.Orientation.ToString(), _currentInteraction));
							_passed = false;
						}
					}
					if (count >= 2 && count <= 8)
					{
						if (boxes.Count != 4)
						{
							_logger.Error("Answer Box count does not equal 4");
							_passed = false;
						}
						if (test_multipleChoice.Orientation.ToString() != "Vertical")
						{
							_logger.Error(string.Format("Answer Box Orientation is not set to Vertical, it is - ({0}), _currentInteraction is ({1}).", test_multipleChoice.Orientation.ToString(), _currentInteraction));
							_passed = false;
						}
					}
					break;
				case 10:
					if (count == 1)
					{
						if (boxes.Count != 3)
						{
							_logger.Error("Answer Box count does not equal 3");
							_passed = false;
						}
						if (test_multipleChoice.Orientation.ToString() != "Horizontal")
						{
							_logger.Error(string.Format("Answer Box Orientation is not set to Horizontal, it is - ({0}), _currentInteraction is ({1}).", test_multipleChoice.Orientation.ToString(), _currentInteraction));
							_passed = false;
						}
					}
					if (count >= 2 && count <= 8)
					{
						if (boxes.Count != 4)
						{
							_logger.Error("Answer Box count does not equal 4");
							_passed = false;
						}
						if (test_multipleChoice.Orientation.ToString() != "Horizontal")
						{
							_logger.Error(string.Format("Answer Box Orientation is not set to Horizontal, it is - ({0}), _currentInteraction is ({1}).", test_multipleChoice.Orientation.ToString(), _currentInteraction));
							_passed = false;
						}
					}
					break;
				// Interactions 11 to 13 fetch the answers again but still use count from
				// interaction 5; interaction 13 has only the first-call check.
				case 11:
					boxes = test_multipleChoice.Answers();
					if (count == 1)
					{
						if (boxes.Count != 3)
						{
							_logger.Error("Answer Box count does not equal 3");
							_passed = false;
						}
						if (test_multipleChoice.Orientation.ToString() != "Horizontal")
						{
							_logger.Error(string.Format("Answer Box Orientation is not set to Horizontal, it is - ({0}), _currentInteraction is ({1}).", test_multipleChoice.Orientation.ToString(), _currentInteraction));
							_passed = false;
						}
					}
					if (count >= 2 && count <= 8)
					{
						if (boxes.Count != 4)
						{
							_logger.Error("Answer Box count does not equal 4");
							_passed = false;
						}
						if (test_multipleChoice.Orientation.ToString() != "Horizontal")
						{
							_logger.Error(string.Format("Answer Box Orientation is not set to Horizontal, it is - ({0}), _currentInteraction is ({1}).", test_multipleChoice.Orientation.ToString(), _currentInteraction));
							_passed = false;
						}
					}
					break;
				case 12:
					boxes = test_multipleChoice.Answers();
					if (count == 1)
					{
						if (boxes.Count != 3)
						{
							_logger.Error("Answer Box count does not equal 3");
							_passed = false;
						}
						if (test_multipleChoice.Orientation.ToString() != "Horizontal")
						{
							_logger.Error(string.Format("Answer Box Orientation is not set to Horizontal, it is - ({0}), _currentInteraction is ({1}).", test_multipleChoice.Orientation.ToString(), _currentInteraction));
							_passed = false;
						}
					}
					if (count >= 2 && count <= 8)
					{
						if (boxes.Count != 4)
						{
							_logger.Error("Answer Box count does not equal 4");
							_passed = false;
						}
						if (test_multipleChoice.Orientation.ToString() != "Horizontal")
						{
							_logger.Error(string.Format("Answer Box Orientation is not set to Horizontal, it is - ({0}), _currentInteraction is ({1}).", test_multipleChoice.Orientation.ToString(), _currentInteraction));
							_passed = false;
						}
					}
					break;
				case 13:
					boxes = test_multipleChoice.Answers();
					if (count == 1)
					{
						if (boxes.Count != 3)
						{
							_logger.Error("Answer Box count does not equal 3");
							_passed = false;
						}
						if (test_multipleChoice.Orientation.ToString() != "Horizontal")
						{
							_logger.Error(string.Format("Answer Box Orientation is not set to Horizontal, it is - ({0}), _currentInteraction is ({1}).", test_multipleChoice.Orientation.ToString(), _currentInteraction));
							_passed = false;
						}
					}
					break;
				case 14:
					break;
				case 15:
					break;
				case 19:
					break;
				case 20:
					allDone();
					break;
				}
			}
			catch (Exception ex2)
			{
				_automation.LogAutomationError(ex2, base.StateManager.State, base.StateManager.Interaction);
			}
		}

		/// <summary>
		/// Selectable table test at interaction 4. Test 1 selects cells 0 to 7 one at a time; test
		/// 2 clicks them again and expects them deselected; test 3 selects cells 0 to 3 and
		/// submits, expecting the correct mark on them; test 4 selects 4 to 7 and submits,
		/// expecting the incorrect mark; test 5 submits again and expects 0 to 3 highlighted and 4
		/// to 7 deselected.
		/// </summary>
		[State(7)]
		public void State7()
		{
			if (_automation.CheckToEndActivity())
			{
				LetsGo();
				return;
			}
			try
			{
				_currentInteraction = base.StateManager.Interaction;
				try
				{
					SelectableTable();
				}
				catch (Exception ex)
				{
					_logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", ex.Message, base.StateManager.State, base.StateManager.Interaction));
					_logger.Error(ex.StackTrace);
					_automation.PostFinalResult(false);
					_letsGo = true;
				}
				switch (_currentInteraction)
				{
				case 0:
					_logger.Info("          @@@@  ComponentTest - SelectableTable  @@@@");
					if (_printDebug)
					{
						_automation.Verbose = true;
						_automation.Controller.CreateGrid(this);
						_automation.Controller.CreateMouseIndicator(this);
					}
					break;
				case 4:
					if (_selectableTableRun_Test1)
					{
						// A finished cell moves the index on at the start of the next call and
						// restarts the click sequence.
						if (_selectableTable_doneSelectingCheckBox)
						{
							_selectableTableCheckBoxToUse_Test1++;
							_switchSelectableTableClickCheckBox = 0;
							_selectableTable_doneSelectingCheckBox = false;
						}
						// Each cell takes at least four calls: point, press, release, then done,
						// when it is checked on that same call. Example: cell 0 is checked on the
						// fourth call, and cell 1's point is set on the fifth.
						if (_selectableTableCheckBoxToUse_Test1 < 8)
						{
							selectableTableClickCheckBox(_selectableTableCheckBoxToUse_Test1);
							if (_selectableTable_doneSelectingCheckBox)
							{
								if (test_selectableTable.SelectableCells[_selectableTableCheckBoxToUse_Test1].IsSelected())
								{
									_logger.Info(string.Format("@@@@ Test 1 SelectableTable @@@@ -- PASS -- Box Index {0} has been selected.", _selectableTableCheckBoxToUse_Test1));
								}
								else
								{
									_logger.Error(string.Format("@@@@ Test 1 SelectableTable @@@@ -- FAILED -- Box Index {0} has NOT been selected.", _selectableTableCheckBoxToUse_Test1));
									_passed = false;
								}
							}
						}
						else
						{
							// Index 8 ends test 1, and the test 2 block below starts on this same
							// call.
							_selectableTableRun_Test1 = false;
							_selectableTableRun_Test2 = true;
							_selectableTable_doneSelectingCheckBox = false;
							_switchSelectableTableClickCheckBox = 0;
						}
					}
					if (_selectableTableRun_Test2)
					{
						if (_selectableTable_doneSelectingCheckBox)
						{
							_selectableTableCheckBoxToUse_Test2++;
							_switchSelectableTableClickCheckBox = 0;
							_selectableTable_doneSelectingCheckBox = false;
						}
						if (_selectableTableCheckBoxToUse_Test2 < 8)
						{
							selectableTableClickCheckBox(_selectableTableCheckBoxToUse_Test2);
							if (_selectableTable_doneSelectingCheckBox)
							{
								if (!test_selectableTable.SelectableCells[_selectableTableCheckBoxToUse_Test2].IsSelected())
								{
									_logger.Info(string.Format("@@@@ Test 2 SelectableTable @@@@ -- PASS -- Box Index {0} has been deselected.", _selectableTableCheckBoxToUse_Test2));
								}
								else
								{
									_logger.Error(string.Format("@@@@ Test 2 SelectableTable @@@@ -- FAILED -- Box Index {0} has NOT been deselected.", _selectableTableCheckBoxToUse_Test2));
									_passed = false;
								}
							}
						}
						else
						{
							_selectableTableRun_Test2 = false;
							_selectableTableRun_Test3 = true;
							_selectableTable_doneSelectingCheckBox = false;
						}
					}
					if (_selectableTableRun_Test3)
					{
						if (_selectableTable_doneSelectingCheckBox)
						{
							_selectableTableCheckBoxToUse_Test3++;
							_switchSelectableTableClickCheckBox = 0;
							_selectableTable_doneSelectingCheckBox = false;
						}
						if (_selectableTableCheckBoxToUse_Test3 < 4)
						{
							selectableTableClickCheckBox(_selectableTableCheckBoxToUse_Test3);
							if (_selectableTable_doneSelectingCheckBox)
							{
								if (test_selectableTable.SelectableCells[_selectableTableCheckBoxToUse_Test3].IsSelected())
								{
									_logger.Info(string.Format("@@@@ Test 3 SelectableTable @@@@ -- PASS -- Box Index {0} has been selected.", _selectableTableCheckBoxToUse_Test3));
								}
								else
								{
									_logger.Error(string.Format("@@@@ Test 3 SelectableTable @@@@ -- FAILED -- Box Index {0} has NOT been selected.", _selectableTableCheckBoxToUse_Test3));
									_passed = false;
								}
							}
						}
						else
						{
							// After cells 0 to 3 are done, loop call 1 presses Submit, call 2
							// releases it and call 3 checks the correct marks.
							_selectableTableGameLoopCounter++;
							if (!_selectableTableReleaseSubmitButton)
							{
								selectableTableClickCheckBox();
							}
						}
						// _selectableTableReleaseSubmitButton is set on call 2, so when the
						// counter reaches 3 the check runs instead of another submit.
						if (_selectableTableReleaseSubmitButton && _selectableTableGameLoopCounter == 3)
						{
							for (int i = 0; i < 4; i++)
							{
								if (test_selectableTable.SelectableCells[i].IsCorrectGraphicVisible())
								{
									_logger.Info(string.Format("@@@@ Test 3 SelectableTable @@@@ -- PASS -- Box Index {0} is showing correct graphic (Check Mark).", i));
								}
								else
								{
									_logger.Error(string.Format("@@@@ Test 3 SelectableTable @@@@ -- FAILED -- Box Index {0} is NOT showing correct graphic (Check Mark).", i));
									_passed = false;
								}
							}
							_selectableTableVerifyAllCorrectDone = true;
						}
						// Every shared click and submit counter is reset before test 4, so it
						// starts from a fresh press.
						if (_selectableTableVerifyAllCorrectDone)
						{
							_selectableTableRun_Test3 = false;
							_selectableTableRun_Test4 = true;
							_selectableTable_doneSelectingCheckBox = false;
							_selectableTableReleaseSubmitButton = false;
							_switchSelectableTableClickCheckBox = 0;
							_switchSelectableTableClickSubmit = 0;
							_selectableTableGameLoopCounter = 0;
						}
					}
					if (_selectableTableRun_Test4)
					{
						if (_selectableTable_doneSelectingCheckBox)
						{
							_selectableTableCheckBoxToUse_Test4++;
							_switchSelectableTableClickCheckBox = 0;
							_selectableTable_doneSelectingCheckBox = false;
						}
						// Test 4's index starts at 4, so four cells are selected here.
						if (_selectableTableCheckBoxToUse_Test4 < 8)
						{
							selectableTableClickCheckBox(_selectableTableCheckBoxToUse_Test4);
							if (_selectableTable_doneSelectingCheckBox)
							{
								if (test_selectableTable.SelectableCells[_selectableTableCheckBoxToUse_Test4].IsSelected())
								{
									_logger.Info(string.Format("@@@@ Test 4 SelectableTable @@@@ -- PASS -- Box Index {0} has been selected.", _selectableTableCheckBoxToUse_Test4));
								}
								else
								{
									_logger.Error(string.Format("@@@@ Test 4 SelectableTable @@@@ -- FAILED -- Box Index {0} has NOT been selected.", _selectableTableCheckBoxToUse_Test4));
									_passed = false;
								}
							}
						}
						else
						{
							_selectableTableGameLoopCounter++;
							if (!_selectableTableReleaseSubmitButton)
							{
								selectableTableClickCheckBox();
							}
						}
						if (_selectableTableReleaseSubmitButton && _selectableTableGameLoopCounter == 3)
						{
							// Cells 4 to 7 are the ones selected by test 4 and must show the
							// incorrect mark.
							for (int i = 4; i < 8; i++)
							{
								if (test_selectableTable.SelectableCells[i].IsIncorrectGraphicVisible())
								{
									_logger.Info(string.Format("@@@@ Test 4 SelectableTable @@@@ -- PASS -- Box Index {0} is showing correct graphic (X Mark).", i));
								}
								else
								{
									_logger.Error(string.Format("@@@@ Test 4 SelectableTable @@@@ -- FAILED -- Box Index {0} is NOT showing correct graphic (X Mark).", i));
									_passed = false;
								}
							}
							_selectableTableVerifyAllIncorrectDone = true;
						}
						if (_selectableTableVerifyAllIncorrectDone)
						{
							_selectableTableRun_Test4 = false;
							_selectableTableRun_Test5 = true;
							_selectableTable_doneSelectingCheckBox = false;
							_selectableTableReleaseSubmitButton = false;
							_switchSelectableTableClickCheckBox = 0;
							_switchSelectableTableClickSubmit = 0;
							_selectableTableGameLoopCounter = 0;
						}
					}
					// Test 5 selects nothing; it submits again straight away and checks the result
					// on loop call 3.
					if (_selectableTableRun_Test5)
					{
						_selectableTableGameLoopCounter++;
						if (!_selectableTableReleaseSubmitButton)
						{
							selectableTableClickCheckBox();
						}
						if (_selectableTableReleaseSubmitButton && _selectableTableGameLoopCounter == 3)
						{
							for (int i = 0; i < 4; i++)
							{
								if (test_selectableTable.SelectableCells[i].IsHighlighted())
								{
									_logger.Info(string.Format("@@@@ Test 5 SelectableTable @@@@ -- PASS -- Box Index {0} is highlighted for showing correct answer.", i));
								}
								else
								{
									_logger.Error(string.Format("@@@@ Test 5 SelectableTable @@@@ -- FAILED -- Box Index {0} is NOT highlighted for showing correct answer.", i));
									_passed = false;
								}
							}
							for (int i = 4; i < 8; i++)
							{
								if (!test_selectableTable.SelectableCells[i].IsSelected())
								{
									_logger.Info(string.Format("@@@@ Test 5 SelectableTable @@@@ -- PASS -- Box Index {0} has been deselected for being incorrect.", i));
								}
								else
								{
									_logger.Error(string.Format("@@@@ Test 5 SelectableTable @@@@ -- FAILED -- Box Index {0} has NOT been deselected for being incorrect.", i));
									_passed = false;
								}
							}
							_selectableTableLetsGo = true;
						}
					}
					// The flag stays true, so every later call at interaction 4 calls allDone.
					if (_selectableTableLetsGo)
					{
						allDone();
					}
					break;
				}
			}
			catch (Exception ex2)
			{
				_automation.LogAutomationError(ex2, base.StateManager.State, base.StateManager.Interaction);
			}
		}

		/// <summary>
		/// Clicks one checkbox over several calls. Steps beyond 3 do nothing, which holds the
		/// sequence until the caller resets _switchSelectableTableClickCheckBox to 0.
		/// </summary>
		public void selectableTableClickCheckBox(int _checkBoxToUse)
		{
			switch (_switchSelectableTableClickCheckBox)
			{
			case 0:
				if (_printDebug)
				{
					_logger.Info(string.Format("@@@@ DEBUG @@@@ selectableTableClickCheckBox Case {0} -- Set Point to click on check box index {1}", 0, _checkBoxToUse));
				}
				// Example: a checkbox at screen (200, 150) is clicked at (205, 155).
				checkBox = new Point(test_selectableTable.SelectableCells[_checkBoxToUse].Checkbox.ScreenLocation.X + 5.0, test_selectableTable.SelectableCells[_checkBoxToUse].Checkbox.ScreenLocation.Y + 5.0);
				_switchSelectableTableClickCheckBox++;
				break;
			case 1:
				if (_printDebug)
				{
					_logger.Info(string.Format("@@@@ DEBUG @@@@ selectableTableClickCheckBox Case {0} -- Clicking on check box index {1} ", 1, _checkBoxToUse));
				}
				_automation.Controller.ClickOnPoint(checkBox);
				_switchSelectableTableClickCheckBox++;
				break;
			case 2:
				if (_printDebug)
				{
					_logger.Info(string.Format("@@@@ DEBUG @@@@ selectableTableClickCheckBox Case {0} -- Release Mouse from check box index {1} ", 2, _checkBoxToUse));
				}
				// The release step repeats until the controller reports the button down.
				if (_automation.Controller.IsMouseButtonPressed(Mouse.LEFT))
				{
					_automation.Controller.ReleaseMouseButton(Mouse.LEFT, false);
					_switchSelectableTableClickCheckBox++;
				}
				break;
			case 3:
				_selectableTable_doneSelectingCheckBox = true;
				_switchSelectableTableClickCheckBox++;
				break;
			}
		}

		/// <summary>
		/// Overload without a cell: it presses Submit on its first call and releases it on the
		/// second without checking the button state, then stays idle until its counter is reset.
		/// </summary>
		private void selectableTableClickCheckBox()
		{
			switch (_switchSelectableTableClickSubmit)
			{
			case 0:
				if (_printDebug)
				{
					_logger.Info(string.Format("@@@@ DEBUG @@@@ selectableTableClickCheckBox -- Clicking on Submit Button {0}", 0));
				}
				_automation.Controller.ClickOnSprite(test_submitButton);
				_switchSelectableTableClickSubmit++;
				break;
			case 1:
				if (_printDebug)
				{
					_logger.Info(string.Format("@@@@ DEBUG @@@@ selectableTableClickCheckBox -- Releasing Submit Button {0}", 0));
				}
				_automation.Controller.ReleaseMouseButton(Mouse.LEFT, false);
				_selectableTableReleaseSubmitButton = true;
				_switchSelectableTableClickSubmit++;
				break;
			}
		}

		/// <summary>
		/// Drag-to-order test. At interaction 3 five scripted drags reorder the words, each after a
		/// pause of waitTimeBeforeAction; 4 checks that the order differs from the fixed starting
		/// order; 5 checks the answer marks; 7 checks the final order; 9 ends 10 seconds after the
		/// last timer reset.
		/// </summary>
		[State(8)]
		public void State8()
		{
			// Set on every call, before the end check.
			test_setAutomation = true;
			if (_automation.CheckToEndActivity())
			{
				LetsGo();
				return;
			}
			try
			{
				_currentInteraction = base.StateManager.Interaction;
				try
				{
					DragToOrder();
				}
				catch (Exception ex)
				{
					_logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", ex.Message, base.StateManager.State, base.StateManager.Interaction));
					_logger.Error(ex.StackTrace);
					_automation.PostFinalResult(false);
					_letsGo = true;
				}
				switch (_currentInteraction)
				{
				case 0:
					_logger.Info("          @@@@  ComponentTest - DragToOrder  @@@@");
					_startTime = _dateTime.Now;
					break;
				case 2:
					// test_MoveNext is cleared here and set again at interactions 4 to 6 and by
					// MoveBox after its last drag.
					test_MoveNext = false;
					break;
				case 3:
					// MoveBox resets _startTime after each drag, so every drag waits the full
					// delay from the end of the previous one.
					if ((_dateTime.Now - _startTime).TotalMilliseconds > (double)waitTimeBeforeAction)
					{
						if (_getPoint)
						{
							GetBoxPoints();
						}
						MoveBox();
					}
					// Rebuilt on every call at interaction 3 with the same fixed order.
					_PreShuffleLayoutWordOrder = new List<string>();
					_PreShuffleLayoutWordOrder.Add("You");
					_PreShuffleLayoutWordOrder.Add("Hello");
					_PreShuffleLayoutWordOrder.Add("How");
					_PreShuffleLayoutWordOrder.Add("There");
					_PreShuffleLayoutWordOrder.Add("Are");
					break;
				case 4:
					// A matching order is only logged here; it does not clear _passed.
					if ((_dateTime.Now - _startTime).TotalMilliseconds > (double)waitTimeBeforeAction)
					{
						_PostShuffleLayoutWordOrder = new List<string>();
						_PostShuffleLayoutWordOrder.Add(test_dragToOrder.GetText(0));
						_PostShuffleLayoutWordOrder.Add(test_dragToOrder.GetText(1));
						_PostShuffleLayoutWordOrder.Add(test_dragToOrder.GetText(2));
						_PostShuffleLayoutWordOrder.Add(test_dragToOrder.GetText(3));
						_PostShuffleLayoutWordOrder.Add(test_dragToOrder.GetText(4));
						bool sameOrder = _PreShuffleLayoutWordOrder.SequenceEqual(_PostShuffleLayoutWordOrder);
						if (sameOrder)
						{
							_logger.Error("Sorted List are equal when they should not be! ");
						}
						test_MoveNext = true;
					}
					break;
				case 5:
					if ((_dateTime.Now - _startTime).TotalMilliseconds > (double)waitTimeBeforeAction)
					{
						_CorrectWordOrder = new List<string>();
						_CorrectWordOrder.Add("Hello");
						_CorrectWordOrder.Add("There");
						_CorrectWordOrder.Add("How");
						_CorrectWordOrder.Add("Are");
						_CorrectWordOrder.Add("You");
						// Logs an error for each of the five items whose correct and incorrect
						// marks are both visible.
						for (int j = 0; j < 5; j++)
						{
							if (test_dragToOrder.TextList()[j].CorrectMarkGraphic.Visible && test_dragToOrder.TextList()[j].IncorrectMarkGraphic.Visible)
							{
								_logger.Error("Check answer feed back is not showing! ");
							}
						}
					}
					// test_MoveNext is set whether or not the wait has passed.
					test_MoveNext = true;
					break;
				case 6:
					test_MoveNext = true;
					break;
				case 7:
				{
					// _CorrectWordOrder is built at interaction 5 only after its wait; if that
					// never happened it is null, SequenceEqual throws, and the outer catch logs
					// the error.
					_PostShuffleLayoutWordOrder = new List<string>();
					_PostShuffleLayoutWordOrder.Add(test_dragToOrder.GetText(0));
					_PostShuffleLayoutWordOrder.Add(test_dragToOrder.GetText(1));
					_PostShuffleLayoutWordOrder.Add(test_dragToOrder.GetText(2));
					_PostShuffleLayoutWordOrder.Add(test_dragToOrder.GetText(3));
					_PostShuffleLayoutWordOrder.Add(test_dragToOrder.GetText(4));
					bool wordsInOrder = _CorrectWordOrder.SequenceEqual(_PostShuffleLayoutWordOrder);
					if (!wordsInOrder)
					{
						_logger.Error("List is not in correct order! ");
						_passed = false;
					}
					break;
				}
				// _startTime was last reset by MoveBox or interaction 0, so this waits 10 seconds
				// from then.
				case 9:
					if ((_dateTime.Now - _startTime).TotalMilliseconds > 10000.0)
					{
						allDone();
					}
					break;
				}
			}
			catch (Exception ex2)
			{
				_automation.LogAutomationError(ex2, base.StateManager.State, base.StateManager.Interaction);
			}
		}

		/// <summary>
		/// Records a grab point for each of the five items, at its left edge 8 pixels below its
		/// top, and sets MoveBox back to its press step. TextList needs at least five items.
		/// </summary>
		private void GetBoxPoints()
		{
			_BoxOne = new Point(test_dragToOrder.TextList()[0].Location.X, test_dragToOrder.TextList()[0].Location.Y + 8.0);
			_BoxTwo = new Point(test_dragToOrder.TextList()[1].Location.X, test_dragToOrder.TextList()[1].Location.Y + 8.0);
			_BoxThree = new Point(test_dragToOrder.TextList()[2].Location.X, test_dragToOrder.TextList()[2].Location.Y + 8.0);
			_BoxFour = new Point(test_dragToOrder.TextList()[3].Location.X, test_dragToOrder.TextList()[3].Location.Y + 8.0);
			_BoxFive = new Point(test_dragToOrder.TextList()[4].Location.X, test_dragToOrder.TextList()[4].Location.Y + 8.0);
			_getPoint = false;
			_boxCount = 0;
		}

		/// <summary>
		/// One scripted drag per _BoxNum: 0 drags the first item to the fifth item's position, 1 to
		/// the fourth, 2 to the third, 3 to the second, 4 to the third again, and 5 compares the
		/// resulting order with the starting order and sets test_MoveNext. The points are read
		/// again before each drag because the items move.
		/// </summary>
		private void MoveBox()
		{
			switch (_boxCount)
			{
			case 0:
			{
				_LayoutWordOrder = new List<string>();
				_LayoutWordOrder.Add("You");
				_LayoutWordOrder.Add("Hello");
				_LayoutWordOrder.Add("How");
				_LayoutWordOrder.Add("There");
				_LayoutWordOrder.Add("Are");
				switch (_BoxNum)
				{
				case 0:
					_OrderbeginPoint = _BoxOne;
					_OrderendPoint = _BoxFive;
					_automation.Controller.ClickOnPoint(_OrderbeginPoint);
					_boxCount = 1;
					break;
				case 1:
					_OrderbeginPoint = _BoxOne;
					_OrderendPoint = _BoxFour;
					_automation.Controller.ClickOnPoint(_OrderbeginPoint);
					_boxCount = 1;
					break;
				case 2:
					_OrderbeginPoint = _BoxOne;
					_OrderendPoint = _BoxThree;
					_automation.Controller.ClickOnPoint(_OrderbeginPoint);
					_boxCount = 1;
					break;
				case 3:
					_OrderbeginPoint = _BoxOne;
					_OrderendPoint = _BoxTwo;
					_automation.Controller.ClickOnPoint(_OrderbeginPoint);
					_boxCount = 1;
					break;
				case 4:
					_OrderbeginPoint = _BoxOne;
					_OrderendPoint = _BoxThree;
					_automation.Controller.ClickOnPoint(_OrderbeginPoint);
					_boxCount = 1;
					break;
				case 5:
				{
					_NewWordOrder = new List<string>();
					_NewWordOrder.Add(test_dragToOrder.GetText(0));
					_NewWordOrder.Add(test_dragToOrder.GetText(1));
					_NewWordOrder.Add(test_dragToOrder.GetText(2));
					_NewWordOrder.Add(test_dragToOrder.GetText(3));
					_NewWordOrder.Add(test_dragToOrder.GetText(4));
					bool sameOrder = _LayoutWordOrder.SequenceEqual(_NewWordOrder);
					if (sameOrder)
					{
						_logger.Error("Sorted List are equal when they should not be! ");
					}
					_boxCount = 1;
					test_MoveNext = true;
					break;
				}
				}
				// Step 1 follows for every _BoxNum, including 5 and above.
				_boxCount = 1;
				break;
			}
			case 1:
				// Walks from the grab point towards the drop point only while the button is down,
				// and releases once it arrives.
				if (_automation.Controller.IsMouseButtonPressed(Mouse.LEFT) && _automation.Controller.WalkToPoint(ref _OrderbeginPoint, _OrderendPoint, 5f))
				{
					if (_automation.Controller.IsProcessingClick)
					{
						_automation.Controller.ReleaseMouseButton(Mouse.LEFT);
					}
					// A finished drag rearms the point capture, restarts the wait and moves to the
					// next scripted drag.
					_getPoint = true;
					_boxCount = 0;
					_startTime = _dateTime.Now;
					_BoxNum++;
				}
				break;
			}
		}

		/// <summary>
		/// Falling items test at interaction 6. After each pause it picks a visible item, correct
		/// or incorrect as _result says, clicks it and waits for the outcome; three correct clicks
		/// are followed by one deliberate incorrect one. It finishes when the correct count reaches
		/// TargetAmount.
		/// </summary>
		[State(9)]
		public void State9()
		{
			if (_automation.CheckToEndActivity())
			{
				LetsGo();
				return;
			}
			try
			{
				_currentInteraction = base.StateManager.Interaction;
				try
				{
					FallingItemsComponent();
				}
				catch (Exception ex)
				{
					_logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", ex.Message, base.StateManager.State, base.StateManager.Interaction));
					_logger.Error(ex.StackTrace);
					_automation.PostFinalResult(false);
					_letsGo = true;
				}
				switch (_currentInteraction)
				{
				case 5:
					_logger.Info("          @@@@  ComponentTest - FallingItems  @@@@");
					// The colour at interaction 5 is the reference for detecting an item whose
					// colour changed after an incorrect click.
					_regularColor = Test_FallingItems.InitialColor;
					_startTime = _dateTime.Now;
					break;
				case 6:
					switch (_fallingItemsSwitcher)
					{
					case 0:
						if ((_dateTime.Now - _startTime).TotalMilliseconds > (double)WAIT_TIME)
						{
							if (_result == "correct")
							{
								ChooseCorrect(ref _spriteToClick, ref _intended);
							}
							else if (_result == "incorrect")
							{
								ChooseIncorrect(ref _spriteToClick, ref _intended);
							}
							// With no matching item _spriteToClick stays null, so the choice is
							// tried again on the next call.
							if (_spriteToClick != null)
							{
								_fallingItemsSwitcher = 1;
							}
						}
						break;
					case 1:
						// ClickPic waits its own pause, presses on one call and releases on a
						// later one, returning true only on the release.
						if (ClickPic(_spriteToClick.Children[Test_FallingItems._clickableAreaIndex]))
						{
							_fallingItemsSwitcher = 2;
						}
						break;
					case 2:
						// Restarted on every call of this step, so the next pause counts from when
						// the outcome was seen.
						_startTime = _dateTime.Now;
						// A played item counts as correct. Trace: three correct outcomes take
						// _incorrectTracker to 1, 2 and 3, where it returns to 0 and _result turns
						// to incorrect for the next pick.
						if (_spriteToClick.PlayHasBeenCalled)
						{
							_correctCount++;
							_actual = "correct";
							IntendedGuessTest(_actual, _intended, _correctCount);
							_spriteToClick = null;
							_fallingItemsSwitcher = ((_correctCount == Test_FallingItems.TargetAmount) ? 3 : 0);
							_incorrectTracker++;
							if (_incorrectTracker == 3)
							{
								_incorrectTracker = 0;
								_result = "incorrect";
							}
						}
						else if (_spriteToClick.GetColor() != _regularColor)
						{
							// A colour change away from the starting colour counts as incorrect,
							// and the next pick goes back to correct. If neither outcome shows,
							// this step repeats on the next call.
							_actual = "incorrect";
							_result = "correct";
							IntendedGuessTest(_actual, _intended, _correctCount);
							_spriteToClick = null;
							_fallingItemsSwitcher = ((_correctCount == Test_FallingItems.TargetAmount) ? 3 : 0);
						}
						break;
					case 3:
						CorrectNumberTest(_correctCount);
						allDone();
						break;
					}
					break;
				}
			}
			catch (Exception ex2)
			{
				_automation.LogAutomationError(ex2, base.StateManager.State, base.StateManager.Interaction);
			}
		}

		/// <summary>
		/// Multiple correct test at interaction 6, repeating rounds until the Play Animation button
		/// becomes clickable: select the five answers, press Grade, check the marks, press Reset,
		/// then press Show next, which restarts the round. Once Play Animation has been clicked and
		/// released, the next call releases any held button and calls allDone.
		/// </summary>
		[State(10)]
		public void MultipleCorrect()
		{
			if (_automation.CheckToEndActivity())
			{
				LetsGo();
				return;
			}
			try
			{
				_currentInteraction = base.StateManager.Interaction;
				try
				{
					base.MultipleCorrect();
				}
				catch (Exception ex)
				{
					_logger.Error(string.Format("Selectable Text Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", ex.Message, base.StateManager.State, base.StateManager.Interaction));
					_logger.Error(ex.StackTrace);
					_automation.PostFinalResult(false);
					_letsGo = true;
				}
				switch (base.StateManager.Interaction)
				{
				case 6:
					_logger.Info("          @@@@  ComponentTest - MultipleCorrect  @@@@");
					if (Test_playTxt.IsClickable && !_playAnimationDone)
					{
						playTheVideo();
					}
					if (_playAnimationDone)
					{
						if (_automation.Controller.IsMouseButtonPressed(Mouse.LEFT))
						{
							_automation.Controller.ReleaseMouseButton(Mouse.LEFT);
						}
						allDone();
					}
					// The break skips the grading logic on calls that select a box.
					if (_boxNumber < 5 && !_playAnimationDone)
					{
						selectBoxMultCorrect();
						break;
					}
					// Trace after the fifth box: counter 1 presses Grade, 2 releases it, 3 does
					// nothing here and gradeThis sets the counter to 4; 5 presses Reset and 6
					// releases it; at 7 Show next is pressed, and at 8 it is released, which
					// zeroes the round.
					if (_doneGrading)
					{
						_gameLoopCNTR++;
						clickResetButton();
					}
					else
					{
						_gameLoopCNTR++;
						if (!_releaseGradeButton)
						{
							if (_automation.Controller.IsMouseButtonPressed(Mouse.LEFT))
							{
								if (_printDebug)
								{
									_logger.Warning(string.Format("  ------- Release mouse click - 'Grade' button ------- "));
								}
								_automation.Controller.ReleaseMouseButton(Mouse.LEFT);
								_releaseGradeButton = true;
							}
							else
							{
								if (_printDebug)
								{
									_logger.Warning(string.Format("  ------- Click on the 'Grade' button ------- "));
								}
								_automation.Controller.ClickOnSprite(Test_gradeTxt);
							}
						}
					}
					if (_gameLoopCNTR == 3)
					{
						gradeThis();
					}
					if (_resetDone && _gameLoopCNTR > 6)
					{
						clickShowNextButton();
					}
					break;
				}
			}
			catch (Exception ex2)
			{
				_logger.Error(string.Format("Selectable Text Script error in State: {0} Interaction: {1} Automation State {3} : {2}", base.StateManager.State, base.StateManager.Interaction, ex2.Message, _automation.State));
				_logger.Error(ex2.StackTrace);
				_automation.PostFinalResult(false);
				_letsGo = true;
			}
		}

		private void selectBoxMultCorrect()
		{
			switch (_multipleCorrectState)
			{
			case 0:
				if (_automation.Controller.IsMouseButtonPressed(Mouse.LEFT))
				{
					if (_printDebug)
					{
						_logger.Warning(string.Format(" ------ Release the mouse button selectBoxMultCorrect ------ "));
					}
					_automation.Controller.ReleaseMouseButton(Mouse.LEFT);
					_multipleCorrectState = 1;
				}
				else
				{
					if (_printDebug)
					{
						_logger.Warning(string.Format(" ------  Click on box number ({0}) ------ ", _boxNumber));
						_logger.Warning(string.Format(" ------ Click the mouse button selectBoxMultCorrect ------ "));
					}
					_automation.Controller.ClickOnPoint(Test_multileCorrect.Answers()[_boxNumber].ScreenRect.Center + new Point(-12.0, 12.0));
				}
				break;
			case 1:
				_boxNumber++;
				_multipleCorrectState = 0;
				break;
			}
		}

		private void gradeThis()
		{
			// Each of the five answers must show either the correct graphic or the incorrect
			// graphic. A grade failure is logged and clears _passed.
			for (int i = 0; i < 5; i++)
			{
				if (Test_multileCorrect.CorrectSprites.ElementAt(i).Visible)
				{
					_logger.Info("   ---------- validate correct sprite (green checkmark):  Grade, PASS ----------");
				}
				else if (Test_multileCorrect.IncorrectSprites.ElementAt(i).Visible)
				{
					_logger.Info("   ---------- validate incorrect sprite (red X):  Grade, PASS ----------");
				}
				else
				{
					_logger.Error("   ---------- Grade, FAIL ----------");
					_passed = false;
				}
			}
			// Counter 4 puts the next call's increment at 5, past the value 3 that triggered
			// grading.
			_doneGrading = true;
			_gameLoopCNTR = 4;
		}

		/// <summary>
		/// Press on one call, release on the next; the release marks the animation as played.
		/// </summary>
		private void playTheVideo()
		{
			if (_automation.Controller.IsMouseButtonPressed(Mouse.LEFT))
			{
				if (_printDebug)
				{
					_logger.Warning(string.Format("  ------- Release mouse click - 'Play Animation' button ------- "));
				}
				_automation.Controller.ReleaseMouseButton(Mouse.LEFT);
				_playAnimationDone = true;
			}
			else
			{
				if (_printDebug)
				{
					_logger.Warning(string.Format("  ------- Click on the 'Play Animation' button ------- "));
				}
				_automation.Controller.ClickOnSprite(Test_playTxt);
			}
		}

		/// <summary>
		/// Press, then release on the next call. The release marks reset done and ends the grading
		/// phase, so later calls go back through the Grade branch, which stays idle because Grade
		/// was already released.
		/// </summary>
		private void clickResetButton()
		{
			if (_automation.Controller.IsMouseButtonPressed(Mouse.LEFT))
			{
				if (_printDebug)
				{
					_logger.Warning(string.Format("  ------- Release mouse click - 'Reset' button ------- "));
				}
				_automation.Controller.ReleaseMouseButton(Mouse.LEFT);
				_resetDone = true;
				_doneGrading = false;
			}
			else
			{
				if (_printDebug)
				{
					_logger.Warning(string.Format("  ------- Click on the 'Reset' button : ({0}) ------- ", _dateTime.Now));
				}
				_automation.Controller.ClickOnSprite(Test_resetTxt);
			}
		}

		/// <summary>
		/// Press, then release on the next call. The release zeroes every round field, so the next
		/// call starts selecting again from box 0.
		/// </summary>
		private void clickShowNextButton()
		{
			if (_automation.Controller.IsMouseButtonPressed(Mouse.LEFT))
			{
				if (_printDebug)
				{
					_logger.Warning(string.Format("  ------- Release mouse click - 'Show next' button ------- "));
				}
				_automation.Controller.ReleaseMouseButton(Mouse.LEFT);
				_multipleCorrectState = 0;
				_boxNumber = 0;
				_resetDone = false;
				_releaseGradeButton = false;
				_doneGrading = false;
				_gameLoopCNTR = 0;
			}
			else
			{
				if (_printDebug)
				{
					_logger.Warning(string.Format("  ------- Click on the 'Show next' button ------- "));
				}
				_automation.Controller.ClickOnSprite(Test_showTxt);
			}
		}

		/// <summary>
		/// Picks the first falling item whose name is in CorrectNames, whose ScreenY is strictly
		/// between -100 and 300, that has not played, and whose colour is not the dimmed colour.
		/// With no match both ref arguments are left unchanged.
		/// </summary>
		private void ChooseCorrect(ref IAnimation spriteToClick, ref string intendedGuess)
		{
			foreach (IAnimation fallingItem in Test_FallingItems.FallingItems)
			{
				if (Test_FallingItems.CorrectNames.Contains(fallingItem.Vars["name"].ToString()) && fallingItem.ScreenY > -100.0 && fallingItem.ScreenY < 300.0 && !fallingItem.PlayHasBeenCalled && fallingItem.GetColor() != Test_FallingItems.DimmedColor)
				{
					intendedGuess = "correct";
					spriteToClick = fallingItem;
					break;
				}
			}
		}

		/// <summary>
		/// Mirror of ChooseCorrect for items whose name is not in CorrectNames.
		/// </summary>
		private void ChooseIncorrect(ref IAnimation spriteToClick, ref string intendedGuess)
		{
			foreach (IAnimation fallingItem in Test_FallingItems.FallingItems)
			{
				if (!Test_FallingItems.CorrectNames.Contains(fallingItem.Vars["name"].ToString()) && fallingItem.ScreenY > -100.0 && fallingItem.ScreenY < 300.0 && !fallingItem.PlayHasBeenCalled && fallingItem.GetColor() != Test_FallingItems.DimmedColor)
				{
					intendedGuess = "incorrect";
					spriteToClick = fallingItem;
					break;
				}
			}
		}

		/// <summary>
		/// Clears _passed when the correct count at the end differs from TargetAmount.
		/// </summary>
		private void CorrectNumberTest(int numberCorrect)
		{
			if (numberCorrect != Test_FallingItems.TargetAmount)
			{
				_passed = false;
				Error("Activity ended with " + numberCorrect + ", rather than the expected " + Test_FallingItems.TargetAmount);
			}
		}

		/// <summary>
		/// Clears _passed when the observed outcome differs from the intended one; questionNumber
		/// is the correct count at that time, used only in the message.
		/// </summary>
		private void IntendedGuessTest(string actual, string intended, int questionNumber)
		{
			if (actual != intended)
			{
				_passed = false;
				Error("Intended to get the question " + intended + ", instead clicked a(n) " + actual + " around question #" + questionNumber);
			}
		}

		private void Error(string s)
		{
			_logger.Error(s);
		}

		private void Warning(string s)
		{
			_logger.Warning(s);
		}

		private void Info(string s)
		{
			_logger.Info(s);
		}

		/// <summary>
		/// Returns true only on the call that releases. Until WAIT_TIME has passed since _startTime
		/// it does nothing; then it presses the sprite if no click is in progress, and on a later
		/// call it releases and restarts _startTime.
		/// </summary>
		private bool ClickPic(ISprite IGraphic, bool centered = true)
		{
			if ((_dateTime.Now - _startTime).TotalMilliseconds > (double)WAIT_TIME)
			{
				if (!_automation.Controller.IsProcessingClick)
				{
					_automation.Controller.ClickOnSprite(IGraphic, centered);
					return false;
				}
				_automation.Controller.ReleaseMouseButton(Mouse.LEFT);
				_startTime = _dateTime.Now;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Resizable box test at interaction 3: clicks the box until it reports gray, then until it
		/// reports default, then logs the result and calls allDone.
		/// </summary>
		[State(11)]
		public void ResizableBox()
		{
			if (_automation.CheckToEndActivity())
			{
				LetsGo();
				return;
			}
			try
			{
				_currentInteraction = base.StateManager.Interaction;
				try
				{
					base.ResizableBox();
				}
				catch (Exception ex)
				{
					_logger.Error(string.Format("Selectable Text Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", ex.Message, base.StateManager.State, base.StateManager.Interaction));
					_logger.Error(ex.StackTrace);
					_automation.PostFinalResult(false);
					_letsGo = true;
				}
				switch (base.StateManager.Interaction)
				{
				case 0:
					_logger.Info("          @@@@  ComponentTest - ResizableBox  @@@@");
					break;
				case 3:
					if (_resizableBoxSwitchCount == 0)
					{
						if (_printDebug)
						{
							_logger.Warning(string.Format(" ------ Call the resizeBoxChangerGray ------ "));
						}
						resizeBoxChangerGray();
					}
					// Not an else-if, so reaching gray moves on to the default phase on the same
					// call.
					if (_resizableBoxSwitchCount == 1)
					{
						if (_printDebug)
						{
							_logger.Warning(string.Format(" ------ Call the resizeBoxChangerDefault ------ "));
						}
						resizeBoxChangerDefault();
					}
					if (_resizableBoxSwitchCount == 2)
					{
						if (_grayDone && _defaultDone)
						{
							_logger.Info(string.Format(" ------ ResizableBox component test passed ------ "));
						}
						else
						{
							_logger.Error(string.Format(" ------ ResizableBox component test failed ------ "));
							_passed = false;
						}
						allDone();
					}
					break;
				}
			}
			catch (Exception ex2)
			{
				_logger.Error(string.Format("Selectable Text Script error in State: {0} Interaction: {1} Automation State {3} : {2}", base.StateManager.State, base.StateManager.Interaction, ex2.Message, _automation.State));
				_logger.Error(ex2.StackTrace);
				_automation.PostFinalResult(false);
				_letsGo = true;
			}
		}

		/// <summary>
		/// Checks the state first, then releases a held button, otherwise clicks the box; this
		/// press and release alternation repeats until IsGray is true.
		/// </summary>
		private void resizeBoxChangerGray()
		{
			if (test_resizableBox.IsGray())
			{
				if (_printDebug)
				{
					_logger.Warning(string.Format(" ------ Is the box gray? ({0}) ------ ", test_resizableBox.IsGray()));
				}
				_grayDone = true;
				_resizableBoxSwitchCount = 1;
			}
			else if (_automation.Controller.IsMouseButtonPressed(Mouse.LEFT))
			{
				if (_printDebug)
				{
					_logger.Warning(string.Format(" ------ Release the mouse button ResizableBox - change to gray ------ "));
				}
				_automation.Controller.ReleaseMouseButton(Mouse.LEFT);
			}
			else
			{
				if (_printDebug)
				{
					_logger.Warning(string.Format(" ------  Click number ({0}) ------ ", test_pressCounter));
					_logger.Warning(string.Format(" ------ Click the mouse button ResizableBox - change to gray ------ "));
				}
				_automation.Controller.ClickOnSprite(test_resizableBox.BaseRectGraphic);
			}
		}

		/// <summary>
		/// Same loop as resizeBoxChangerGray, ending when IsDefault is true.
		/// </summary>
		private void resizeBoxChangerDefault()
		{
			if (test_resizableBox.IsDefault())
			{
				if (_printDebug)
				{
					_logger.Warning(string.Format(" ------ Is the box default? ({0}) ------ ", test_resizableBox.IsDefault()));
				}
				_defaultDone = true;
				_resizableBoxSwitchCount = 2;
			}
			else if (_automation.Controller.IsMouseButtonPressed(Mouse.LEFT))
			{
				if (_printDebug)
				{
					_logger.Warning(string.Format(" ------ Release the mouse button ResizableBox - change to default ------ "));
				}
				_automation.Controller.ReleaseMouseButton(Mouse.LEFT);
			}
			else
			{
				if (_printDebug)
				{
					_logger.Warning(string.Format(" ------  Click number ({0}) ------ ", test_pressCounter));
					_logger.Warning(string.Format(" ------ Click the mouse button ResizableBox - change to default ------ "));
				}
				_automation.Controller.ClickOnSprite(test_resizableBox.BaseRectGraphic);
			}
		}

		/// <summary>
		/// Word splitter test. At interaction 9 it presses at the splitter's position after
		/// waitTimeBeforeAction; at 10 it drags to just past the middle of the third character and
		/// checks the splitter's X, then waits the same delay again and calls allDone.
		/// </summary>
		[State(12)]
		public void WordSplitter()
		{
			if (_automation.CheckToEndActivity())
			{
				LetsGo();
				return;
			}
			try
			{
				_currentInteraction = base.StateManager.Interaction;
				try
				{
					base.WordSplitter();
				}
				catch (Exception ex)
				{
					_logger.Error(string.Format("Selectable Text Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", ex.Message, base.StateManager.State, base.StateManager.Interaction));
					_logger.Error(ex.StackTrace);
					_automation.PostFinalResult(false);
					_letsGo = true;
				}
				switch (base.StateManager.Interaction)
				{
				case 0:
					_logger.Info("          @@@@  ComponentTest - WordSplitter  @@@@");
					_startTime = _dateTime.Now;
					break;
				case 9:
				{
					_automation.Controller.CreateMouseIndicator(this);
					// Start and end are recomputed on every call at interaction 9, so the drag
					// begins from where the splitter is when the press lands.
					_start = new Point(test_wordSplitter.X, test_wordSplitter.Y);
					// Target X is the splitter X plus the third character's X offset plus half its
					// width plus 1. Example: a splitter at 300 and a character at 40 with width 20
					// give 351. Y is fixed at 263.
					double x = test_wordSplitter.X + test_wordSplitter.Characters[2].Text.Location.X + (test_wordSplitter.Characters[2].Text.Width / 2.0 + 1.0);
					_end = new Point(x, 263.0);
					if ((_dateTime.Now - _startTime).TotalMilliseconds > (double)waitTimeBeforeAction)
					{
						_automation.Controller.ClickOnPoint(_start);
					}
					break;
				}
				case 10:
					if (_automation.Controller.IsMouseButtonPressed(Mouse.LEFT))
					{
						// Walks towards _end while the button is down; the release and check
						// happen once the walk arrives with the click still processing.
						if (_automation.Controller.WalkToPoint(ref _start, _end, 2f) && _automation.Controller.IsProcessingClick)
						{
							_automation.Controller.ReleaseMouseButton(Mouse.LEFT);
							// The accepted X lies between 272.54 and 373.0 inclusive.
							if (test_wordSplitter.X < 272.54 || test_wordSplitter.X > 373.0)
							{
								_logger.Error("Word splitter is not in the correct end locations  Expected X= 272.54" + "Actual X= " + test_wordSplitter.Location.X);
								_passed = false;
							}
						}
						// Restarting the timer while the button is down makes the final wait count
						// from the last call with the button held.
						_startTime = _dateTime.Now;
					}
					if ((_dateTime.Now - _startTime).TotalMilliseconds > (double)waitTimeBeforeAction)
					{
						allDone();
					}
					break;
				}
			}
			catch (Exception ex2)
			{
				_logger.Error(string.Format("Selectable Text Script error in State: {0} Interaction: {1} Automation State {3} : {2}", base.StateManager.State, base.StateManager.Interaction, ex2.Message, _automation.State));
				_logger.Error(ex2.StackTrace);
				_automation.PostFinalResult(false);
				_letsGo = true;
			}
		}

		/// <summary>
		/// Ticker tape test. At interaction 5 it strips commas and periods from the sentence text,
		/// splits it on spaces, tabs and newlines, and compares the first ten words with a fixed
		/// sentence, logging only a warning on a mismatch; interaction 7 calls allDone.
		/// </summary>
		[State(13)]
		public void TickerTapeVisualizer()
		{
			if (_automation.CheckToEndActivity())
			{
				LetsGo();
				return;
			}
			try
			{
				_currentInteraction = base.StateManager.Interaction;
				try
				{
					base.TickerTapeVisualizer();
				}
				catch (Exception ex)
				{
					_logger.Error(string.Format("Selectable Text Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", ex.Message, base.StateManager.State, base.StateManager.Interaction));
					_logger.Error(ex.StackTrace);
					_automation.PostFinalResult(false);
					_letsGo = true;
				}
				switch (base.StateManager.Interaction)
				{
				case 5:
				{
					_logger.Info("          @@@@  ComponentTest - TickerTapeVisualizer  @@@@");
					string textMeshText = test_sentenceText.GetTextMeshText();
					string text = textMeshText.Replace(",", "").Replace(".", "");
					// Consecutive separators yield empty entries, which stay in the list and shift
					// the indexes; fewer than ten entries make the comparison throw, which the
					// outer catch reports as a failure.
					char[] separator = new char[3] { ' ', '\t', '\n' };
					string[] array = text.Split(separator);
					List<string> list = new List<string>();
					string[] array2 = array;
					foreach (string item in array2)
					{
						list.Add(item);
					}
					List<string> list2 = list;
					list2.RemoveAll((string item) => item == null);
					if (list[0] != "The" || list[1] != "lion" || list[2] != "didn't" || list[3] != "see" || list[4] != "the" || list[5] != "net" || list[6] != "in" || list[7] != "the" || list[8] != "overgrown" || list[9] != "grass")
					{
						_logger.Warning(string.Format("Text is incorrect Expected = 'The'  Actual = '{0}' Expected = 'lion' Actual = '{1}' Expected = 'didn't' Actual = '{2}' Expected = 'see' Actual = '{3}' Expected = 'the' Actual = '{4}' Expected = 'net' Actual = '{5}' Expected = 'in' Actual = '{6}'  Expected = 'the' Actual = '{7}' Expected = 'overgrown' Actual = '{8}' Expected = 'grass' Actual = '{9}'", list[0], list[1], list[2], list[3], list[4], list[5], list[6], list[7], list[8], list[9]));
					}
					break;
				}
				case 7:
					allDone();
					break;
				}
			}
			catch (Exception ex2)
			{
				_logger.Error(string.Format("Selectable Text Script error in State: {0} Interaction: {1} Automation State {3} : {2}", base.StateManager.State, base.StateManager.Interaction, ex2.Message, _automation.State));
				_logger.Error(ex2.StackTrace);
				_automation.PostFinalResult(false);
				_letsGo = true;
			}
		}

		/// <summary>
		/// Audio player test at interaction 3, one audioSwitchCount step per call. Steps 0 and 1
		/// play player 1 and time it against TotalTime; 2 and 3 click the middle of the slider bar
		/// and check that the slider moved; 4 and 5 drag the slider near the end, play, and check
		/// it returns to its start; 6 plays player 2 then player 1 and checks player 2 is no longer
		/// playing; 7 stops both; 8 records the verdict; 9 calls allDone.
		/// </summary>
		[State(14)]
		public void AudioPlayer()
		{
			if (_automation.CheckToEndActivity())
			{
				LetsGo();
				return;
			}
			try
			{
				_currentInteraction = base.StateManager.Interaction;
				try
				{
					base.AudioPlayer();
				}
				catch (Exception ex)
				{
					_logger.Error(string.Format("Selectable Text Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", ex.Message, base.StateManager.State, base.StateManager.Interaction));
					_logger.Error(ex.StackTrace);
					_automation.PostFinalResult(false);
					_letsGo = true;
				}
				switch (base.StateManager.Interaction)
				{
				case 3:
					_logger.Info("          @@@@  ComponentTest - AudioPlayer  @@@@");
					switch (audioSwitchCount)
					{
					case 0:
						_logger.Info(string.Format("    @@@@@@ **\tFirst Test is running  @@@@@@@@@@"));
						if (_printDebug)
						{
							_logger.Warning(string.Format(" ======Click on the play button======"));
							_logger.Warning(string.Format("\tCASE1 0 "));
						}
						_logger.Info(string.Format("\t----- Play/pause button location ({2}), Play/pause button Height ({0}), Play/pause button Width ({1})", Test_audioPlayer1.PlayButton.Height, Test_audioPlayer1.PlayButton.Width, Test_audioPlayer1.PlayButton.Location));
						// Read on every call of step 0, so it holds the slider position from just
						// before playback starts.
						startPositionSliderlocation = Test_audioPlayer1.Slider.ScreenLocation;
						// Step 0 repeats until the play button is released, which also restarts
						// _startTime for the timing check.
						if (!clickAudioPlayerPlayBtn(Test_audioPlayer1.PlayButton))
						{
							audioSwitchCount = 0;
						}
						else
						{
							audioSwitchCount = 1;
						}
						break;
					case 1:
						// While the player plays, the expected duration is read once; the first
						// call that finds playback stopped runs the timing check.
						if (Test_audioPlayer1.IsPlaying)
						{
							if (!_showMeOnce)
							{
								_expectedAudioTime = Test_audioPlayer1.TotalTime;
								_logger.Info(string.Format("\t==audio player time== - ({0}) ", _expectedAudioTime));
								if (_printDebug)
								{
									_logger.Warning(string.Format("    ++++++++    Validate the result     ++++++++"));
									_logger.Warning(string.Format("\tCASE 1 "));
								}
								_showMeOnce = true;
							}
						}
						else
						{
							validateAudioPlaytime();
						}
						break;
					case 2:
						_logger.Info(string.Format("    @@@@@@ **\tSecond Test is running  @@@@@@@@@@"));
						if (_printDebug)
						{
							_logger.Warning(string.Format("    ++++++++    Click forward 1/2 way    ++++++++"));
							_logger.Warning(string.Format("\tCASE 2 "));
						}
						currentsliderlocation = Test_audioPlayer1.Slider.ScreenLocation;
						_logger.Info(string.Format("\t----- Slider bar location ({2}), Slider bar Height ({0}), Slider bar Width ({1})", Test_audioPlayer1.SliderBackdrop.Height, Test_audioPlayer1.SliderBackdrop.Width, Test_audioPlayer1.SliderBackdrop.Location));
						// _playDoneSkipping is still true from step 0's release. In GUI mode a
						// stopped player clears it, so the else branch presses play again first.
						if (_playDoneSkipping)
						{
							if (Test_audioPlayer1.IsPlaying || !_automationDetector.IsGUIMode)
							{
								_showMeOnce = false;
								if (_printDebug)
								{
									_logger.Warning(string.Format("    ++++++++    currentsliderlocation ({0})     ++++++++", currentsliderlocation));
								}
								// Click point at the horizontal middle of the slider backdrop, at
								// its top. Example: a backdrop at X 100 with width 200 gives X
								// 200.
								sliderlocation = new Point(Test_audioPlayer1.SliderBackdrop.ScreenLocation.X + Test_audioPlayer1.SliderBackdrop.Width / 2.0, Test_audioPlayer1.SliderBackdrop.ScreenLocation.Y);
								movedsliderlocation = sliderlocation;
								if (_printDebug)
								{
									_logger.Warning(string.Format("    ++++++++    sliderlocation (after click) ({0})     ++++++++", movedsliderlocation));
								}
								clickAndMoveTheSliderAround(sliderlocation);
							}
							else
							{
								_playDoneSkipping = false;
							}
						}
						else
						{
							clickAudioPlayerPlayBtn(Test_audioPlayer1.PlayButton);
						}
						break;
					case 3:
						if (_printDebug)
						{
							_logger.Warning(string.Format("    ++++++++    Validate the move after clicking     ++++++++"));
							_logger.Warning(string.Format("\tCASE 3 "));
						}
						// While player 1 plays, its play button is clicked; the slider check runs
						// once it is no longer playing.
						if (Test_audioPlayer1.IsPlaying)
						{
							clickAudioPlayerPlayBtn(Test_audioPlayer1.PlayButton);
						}
						else
						{
							if (_printDebug)
							{
								_logger.Warning(string.Format("    ++++++++   Start location ({0}), Current location ({1})   ++++++++ ", currentsliderlocation, movedsliderlocation));
							}
							validateClickAndMoveTheSliderAround();
						}
						break;
					case 4:
						_logger.Info(string.Format("    @@@@@@ **\tThird Test is starting  @@@@@@@@@@"));
						if (_printDebug)
						{
							_logger.Warning("    ++++++++    Drag the slider forward to the end and press play     ++++++++");
							_logger.Warning(string.Format("\tCASE 4 "));
						}
						walkSliderToTheEnd();
						break;
					case 5:
						if (_printDebug)
						{
							_logger.Warning(string.Format("    ++++++++    Validate the slider drag     ++++++++"));
							_logger.Warning(string.Format("\tCASE 5 "));
							_logger.Warning(string.Format("\t\t\t  &&&&&&&&&&&&&&   _done1 = ({0}) ", _done1));
						}
						// Step 5 presses play until the release sets _done1 and restarts
						// _startTime, then waits 3 seconds before the check.
						if (!_done1)
						{
							clickAudioPlayerPlayBtn(Test_audioPlayer1.PlayButton);
						}
						else
						{
							if (_printDebug)
							{
								_logger.Warning(string.Format("\t\t\t  Timer = ({0}) ", (_dateTime.Now - _startTime).TotalMilliseconds));
							}
							if ((_dateTime.Now - _startTime).TotalMilliseconds > 3000.0)
							{
								validateWalkSliderToTheEnd();
							}
						}
						break;
					case 6:
						if (!_showMeOnce)
						{
							_logger.Info(string.Format("    @@@@@@ **\tFourth Test is starting  @@@@@@@@@@"));
							_showMeOnce = true;
						}
						if (_printDebug)
						{
							_logger.Warning(string.Format("    ++++++++    Press play audioplayer2, press play audioplayer1     ++++++++"));
							_logger.Warning(string.Format("\tCASE 6 "));
							_logger.Warning(string.Format("    --------    _playDoneSkipping ({0})     --------", _playDoneSkipping));
							_logger.Warning(string.Format("    --------    _pauseAudioPlayer2 Counter ({0})     --------", _pauseAudioPlayer2));
						}
						// Releases are counted in _pauseAudioPlayer2: the first starts player 2
						// and sets _playDoneSkipping; after 10 seconds player 1's play button is
						// pressed, and its release brings the count to 2 for the check.
						if (_pauseAudioPlayer2 >= 2)
						{
							validatePausePlayer2();
						}
						else if (_playDoneSkipping)
						{
							if ((_dateTime.Now - _startTime).TotalMilliseconds > 10000.0)
							{
								clickAudioPlayerPlayBtn(Test_audioPlayer1.PlayButton);
							}
							else if (_printDebug)
							{
								_logger.Warning(string.Format("\t\t\t  Timer = ({0}) ", (_dateTime.Now - _startTime).TotalMilliseconds));
							}
						}
						else
						{
							if (_printDebug)
							{
								_logger.Warning(string.Format("    --------  Click play on the audioplayer2 to start the test  --------"));
							}
							clickAudioPlayerPlayBtn(Test_audioPlayer2.PlayButton);
						}
						break;
					case 7:
						// Both players are stopped on one call and the summary follows on the
						// next.
						if (_stopTheAudioNOW)
						{
							audioSwitchCount = 8;
							break;
						}
						_logger.Info(string.Format("    ++++++++    Stop both audio players     ++++++++"));
						Test_audioPlayer1.Stop();
						Test_audioPlayer2.Stop();
						_stopTheAudioNOW = true;
						break;
					case 8:
						if (_printDebug)
						{
							_logger.Warning(string.Format("    ++++++++    Summary     ++++++++"));
							_logger.Warning(string.Format("\tCASE 8 "));
						}
						_logger.Info(string.Format("\t#_#_#_#_#  Audio Player test complete.  Post the results #_#_#_#_# "));
						// Assigns _passed from the four audio results alone: true only when all of
						// them are true.
						if (finishAudioTests.Contains(false))
						{
							_passed = false;
							audioSwitchCount = 9;
						}
						else
						{
							_passed = true;
							audioSwitchCount = 9;
						}
						break;
					case 9:
						allDone();
						break;
					}
					break;
				}
			}
			catch (Exception ex2)
			{
				_logger.Error(string.Format("Selectable Text Script error in State: {0} Interaction: {1} Automation State {3} : {2}", base.StateManager.State, base.StateManager.Interaction, ex2.Message, _automation.State));
				_logger.Error(ex2.StackTrace);
				_automation.PostFinalResult(false);
				_letsGo = true;
			}
		}

		/// <summary>
		/// Presses the given button, or releases it if the left button is already down. The release
		/// restarts _startTime, sets _playDoneSkipping and _done1, counts itself in
		/// _pauseAudioPlayer2 and returns true; the press call returns false.
		/// </summary>
		private bool clickAudioPlayerPlayBtn(ISprite btnToClick)
		{
			if (_printDebug)
			{
				_logger.Warning(string.Format("AudioPlayer ============ Press the play button\t"));
			}
			if (_automation.Controller.IsMouseButtonPressed(Mouse.LEFT))
			{
				_automation.Controller.ReleaseMouseButton(Mouse.LEFT);
				if (_printDebug)
				{
					_logger.Warning(string.Format("AudioPlayer ============ Release the play button click\t"));
				}
				_startTime = _dateTime.Now;
				_playDoneSkipping = true;
				_done1 = true;
				_pauseAudioPlayer2++;
				return true;
			}
			_automation.Controller.ClickOnSprite(btnToClick);
			return false;
		}

		/// <summary>
		/// Accepts a measured play time within 8 seconds either side of the expected duration.
		/// Example: an expected 30 seconds accepts 22 to 38 seconds. The step moves to 2 on a pass
		/// or a failure; only a pass sets finishAudioTests[0].
		/// </summary>
		private void validateAudioPlaytime()
		{
			if (_printDebug)
			{
				_logger.Warning("AudioPlayer ============\tValidate the play time");
			}
			_audioPlayTime = (_dateTime.Now - _startTime).TotalSeconds;
			// num and num2 are built from TotalTime for the debug log only; the check uses
			// _expectedAudioTime.
			float num = Test_audioPlayer1.TotalTime - 8f;
			float num2 = Test_audioPlayer1.TotalTime + 8f;
			if (_printDebug)
			{
				_logger.Warning(string.Format("    ++++++++     Duration of the audio in seconds ({0})    ++++++++", Test_audioPlayer1.TotalTime));
				_logger.Warning(string.Format("    ++++++++     Min expected time: ({0}).  audio time: ({1}).  Max expected time: ({2})     ++++++++", num, _expectedAudioTime, num2));
			}
			if (_audioPlayTime < _expectedAudioTime - 8.0 || _audioPlayTime > _expectedAudioTime + 8.0)
			{
				_logger.Error(string.Format("    @@@@@@ **AUTOMATION TEST FAILED**  - Audio playback time was not what was expected - _expectedAudioTime = ({0}), Actual time (_audioPlayTime) = ({1})  @@@@@@@@@@", _expectedAudioTime, _audioPlayTime));
				_logger.Info(string.Format("    @@@@@@ **\tFirst Test is complete.  @@@@@@@@@@"));
				audioSwitchCount = 2;
			}
			else
			{
				_logger.Info(string.Format("    @@@@@@ **AUTOMATION TEST PASSED**  - Audio playback was correct - _expectedAudioTime = ({0}), Actual time (_audioPlayTime) = ({1})  @@@@@@@@@@", _expectedAudioTime, _audioPlayTime));
				_logger.Info(string.Format("    @@@@@@ **\tFirst Test is complete.  @@@@@@@@@@"));
				finishAudioTests[0] = true;
				audioSwitchCount = 2;
			}
		}

		/// <summary>
		/// Presses at the point on one call and releases on the next, which ends the skip phase and
		/// moves to step 3.
		/// </summary>
		private void clickAndMoveTheSliderAround(Point locationToclick)
		{
			if (_printDebug)
			{
				_logger.Warning(string.Format("AudioPlayer ============ Click to move the slider around\t"));
			}
			if (_automation.Controller.IsMouseButtonPressed(Mouse.LEFT))
			{
				_automation.Controller.ReleaseMouseButton(Mouse.LEFT);
				if (_printDebug)
				{
					_logger.Warning(string.Format("AudioPlayer ============ Release the slider click\t"));
				}
				_playDoneSkipping = false;
				audioSwitchCount = 3;
			}
			else
			{
				_automation.Controller.ClickOnPoint(locationToclick);
			}
		}

		/// <summary>
		/// The slider counts as moved when the position read before the click differs from the
		/// slider's actual position after the click.
		/// </summary>
		private void validateClickAndMoveTheSliderAround()
		{
			movedsliderlocation = Test_audioPlayer1.Slider.ScreenLocation;
			if (currentsliderlocation != movedsliderlocation)
			{
				_logger.Info(string.Format("    @@@@@@ **AUTOMATION TEST PASSED**  - The slider moved - currentsliderlocation (start location) = ({0}), movedsliderlocation = ({1})  @@@@@@@@@@", currentsliderlocation, movedsliderlocation));
				_logger.Info(string.Format("    @@@@@@ **\tSecond Test is complete.  @@@@@@@@@@"));
				finishAudioTests[1] = true;
				// Step 4 follows whether or not the slider moved; only a move sets
				// finishAudioTests[1].
				audioSwitchCount = 4;
			}
			else
			{
				_logger.Error(string.Format("    @@@@@@ **AUTOMATION TEST FAILED**  - The slider did not move like it should have. - currentsliderlocation = ({0}), movedsliderlocation = ({1})  @@@@@@@@@@", currentsliderlocation, movedsliderlocation));
				_logger.Info(string.Format("    @@@@@@ **\tSecond Test is complete.  @@@@@@@@@@"));
				audioSwitchCount = 4;
			}
		}

		/// <summary>
		/// Presses the slider once, using the point ClickOnSprite returns as the drag start, then
		/// walks towards a point 20 pixels before the right end of the backdrop while the button is
		/// down. On arrival with the click still processing it releases and moves to step 5.
		/// </summary>
		private void walkSliderToTheEnd()
		{
			if (_printDebug)
			{
				_logger.Warning(string.Format("AudioPlayer ============ Drag the slider to the end \t"));
			}
			// Example: a backdrop at X 100 with width 200 ends the drag at X 280.
			endOfsliderlocation = new Point(Test_audioPlayer1.SliderBackdrop.ScreenLocation.X + (Test_audioPlayer1.SliderBackdrop.Width - 20.0), Test_audioPlayer1.SliderBackdrop.ScreenLocation.Y);
			if (!_showMeOnce)
			{
				movedsliderlocation = _automation.Controller.ClickOnSprite(Test_audioPlayer1.Slider);
				_showMeOnce = true;
			}
			if (_printDebug)
			{
				_logger.Warning(string.Format("\t=========  @@  currentsliderlocation ({0}), movedsliderlocation ({1}), endOfsliderlocation ({2}) @@ ========= \t", currentsliderlocation, movedsliderlocation, endOfsliderlocation));
			}
			if (_automation.Controller.IsMouseButtonPressed(Mouse.LEFT) && _automation.Controller.WalkToPoint(ref movedsliderlocation, endOfsliderlocation, 2f) && _automation.Controller.IsProcessingClick)
			{
				if (_printDebug)
				{
					_logger.Warning(string.Format("AudioPlayer ============ Release the mouse after dragging the slider \t"));
				}
				_automation.Controller.ReleaseMouseButton(Mouse.LEFT);
				_showMeOnce = false;
				audioSwitchCount = 5;
				_done1 = false;
			}
		}

		/// <summary>
		/// Returns without a result while player 1 still plays, so the check runs again next call.
		/// Once playback has stopped, the slider must be back at its position from before the first
		/// play; either way the step moves to 6 with the play counters cleared.
		/// </summary>
		private void validateWalkSliderToTheEnd()
		{
			if (_printDebug)
			{
				_logger.Warning(string.Format("AudioPlayer ============ Validate the walk slider to the end \t"));
			}
			if (Test_audioPlayer1.IsPlaying)
			{
				return;
			}
			if (Test_audioPlayer1.Slider.ScreenLocation != startPositionSliderlocation)
			{
				_logger.Error(string.Format("    @@@@@@ **AUTOMATION TEST FAILED**  - Validate walking the slider to the end FAILED.  Slider start location: {0}, currentsliderlocation {1}   @@@@@@@@@@", Test_audioPlayer1.Slider.ScreenLocation, startPositionSliderlocation));
				_logger.Info(string.Format("    @@@@@@ **\tThird Test is complete  @@@@@@@@@@"));
				_playDoneSkipping = false;
				_done1 = false;
				_pauseAudioPlayer2 = 0;
				audioSwitchCount = 6;
			}
			else
			{
				_logger.Info(string.Format("    @@@@@@ **AUTOMATION TEST PASSED**  - Validate walking the slider to the end PASSED  @@@@@@@@@@"));
				_logger.Info(string.Format("    @@@@@@ **\tThird Test is complete  @@@@@@@@@@"));
				finishAudioTests[2] = true;
				_done1 = false;
				_playDoneSkipping = false;
				_pauseAudioPlayer2 = 0;
				audioSwitchCount = 6;
			}
		}

		/// <summary>
		/// Passes when player 2 is not playing after player 1 was started; either way the step
		/// moves to 7.
		/// </summary>
		private void validatePausePlayer2()
		{
			if (_printDebug)
			{
				_logger.Warning(string.Format("    %%%%% Test_audiPlayer2 playing? ({0})", Test_audioPlayer2.IsPlaying));
			}
			if (Test_audioPlayer2.IsPlaying)
			{
				_logger.Error(string.Format("    @@@@@@ **AUTOMATION TEST FAILED**  - Validate validatePausePlayer2 FAILED.  @@@@@@@@@@"));
				_logger.Info(string.Format("    @@@@@@ **\tFourth Test is complete  @@@@@@@@@@"));
				audioSwitchCount = 7;
			}
			else
			{
				_logger.Info(string.Format("    @@@@@@ **AUTOMATION TEST PASSED**  - Validate validatePausePlayer2 PASSED  @@@@@@@@@@"));
				_logger.Info(string.Format("    @@@@@@ **\tFourth Test is complete  @@@@@@@@@@"));
				finishAudioTests[3] = true;
				audioSwitchCount = 7;
			}
		}

		/// <summary>
		/// Blur slider test at interaction 3: presses the slider, drags it to the right end of the
		/// slider background while reading the blur StDev, releases, and fails if the StDev never
		/// changed from the value read at the press.
		/// </summary>
		[State(15)]
		public void BlurSlider()
		{
			if (_automation.CheckToEndActivity())
			{
				LetsGo();
				return;
			}
			try
			{
				_currentInteraction = base.StateManager.Interaction;
				try
				{
					base.BlurSlider();
				}
				catch (Exception ex)
				{
					_logger.Error(string.Format("Selectable Text Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", ex.Message, base.StateManager.State, base.StateManager.Interaction));
					_logger.Error(ex.StackTrace);
					_automation.PostFinalResult(false);
					_letsGo = true;
				}
				switch (base.StateManager.Interaction)
				{
				case 0:
					_logger.Info("          @@@@  ComponentTest - BlurSlider  @@@@");
					break;
				case 3:
					switch (_switchBlurImage)
					{
					case 0:
						// The end X is the right edge of the background; its Y is replaced below
						// with the Y of the press point, so the drag is horizontal.
						_endPointBlurImage = new Point(Test_blurSlider.SliderBackground.Location.X + Test_blurSlider.SliderBackground.Width, Test_blurSlider.SliderBackground.Location.Y);
						if (_printDebug)
						{
							_logger.Warning(string.Format("@@@@ Debug  Output Below @@@@ "));
							_logger.Debug(string.Format("@@@@ DEBUG @@@@ BlurImage _beginPointBlurImage = {0}", _beginPointBlurImage));
							_logger.Debug(string.Format("@@@@ DEBUG @@@@ BlurImage _endPointBlurImage = {0}", _endPointBlurImage));
						}
						_beginPointBlurImage = _automation.Controller.ClickOnSprite(Test_blurSlider.Slider);
						_endPointBlurImage.Y = _beginPointBlurImage.Y;
						_mousePressedBlurImage = true;
						_blurImageStDev = Test_blurSlider.StDev;
						_switchBlurImage++;
						break;
					case 1:
						if (_mousePressedBlurImage && !_mouseWalkDoneBlurImage)
						{
							if (_automation.Controller.WalkToPoint(ref _beginPointBlurImage, _endPointBlurImage, 5f))
							{
								_mouseWalkDoneBlurImage = true;
								_mousePressedBlurImage = false;
								_automation.Controller.ReleaseMouseButton(Mouse.LEFT, false);
							}
							else
							{
								// Read on every call before arrival; a walk that arrives on its
								// first call leaves _blurImageNewStDev at 0.
								_blurImageNewStDev = Test_blurSlider.StDev;
								if (_printDebug)
								{
									_logger.Warning(string.Format("@@@@ Debug  Output Below @@@@ "));
									_logger.Debug(string.Format("@@@@ DEBUG @@@@ _blurImageStDev = {0}  and _blurImageNewStDev = {1}", _blurImageStDev, _blurImageNewStDev));
								}
							}
						}
						else
						{
							// After the release the next call moves to the comparison.
							_switchBlurImage++;
						}
						break;
					case 2:
						if (_blurImageStDev == _blurImageNewStDev)
						{
							_logger.Error(string.Format("**AUTOMATION TEST FAILED** - Image blur did not change. _blurImageStDev = {0}  and _blurImageNewStDev = {1}", _blurImageStDev, _blurImageNewStDev));
							_passed = false;
						}
						allDone();
						break;
					}
					break;
				}
			}
			catch (Exception ex2)
			{
				_logger.Error(string.Format("Selectable Text Script error in State: {0} Interaction: {1} Automation State {3} : {2}", base.StateManager.State, base.StateManager.Interaction, ex2.Message, _automation.State));
				_logger.Error(ex2.StackTrace);
				_automation.PostFinalResult(false);
				_letsGo = true;
			}
		}

		/// <summary>
		/// Book test. The page-turned handler is attached on each call, and at interaction 1 the
		/// page count is read and state 161 takes over, turning pages forward to the last page and
		/// then back to 0.
		/// </summary>
		[State(16)]
		public void BookComponent()
		{
			if (_automation.CheckToEndActivity())
			{
				LetsGo();
				return;
			}
			try
			{
				_currentInteraction = base.StateManager.Interaction;
				try
				{
					base.BookComponent();
					// Removing before adding keeps one subscription of BookOnPageTurned from this
					// class, however many calls run.
					Book.PageTurned -= BookOnPageTurned;
					Book.PageTurned += BookOnPageTurned;
				}
				catch (Exception ex)
				{
					_logger.Error(string.Format("BookComponent Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", ex.Message, base.StateManager.State, base.StateManager.Interaction));
					_logger.Error(ex.StackTrace);
					_automation.PostFinalResult(false);
					_letsGo = true;
				}
				if (base.StateManager.Interaction == 1)
				{
					_pagecount = Book.PageCount;
					_logger.Info(string.Format("\tNumber of pages: {0}  ", _pagecount));
					_logger.Info("          @@@@  ComponentTest - BookComponent  @@@@");
					base.StateManager.GoToState(161);
				}
			}
			catch (Exception ex2)
			{
				_logger.Error(string.Format("BookComponent Script error in State: {0} Interaction: {1} Automation State {3} : {2}", base.StateManager.State, base.StateManager.Interaction, ex2.Message, _automation.State));
				_logger.Error(ex2.StackTrace);
				_automation.PostFinalResult(false);
				_letsGo = true;
			}
		}

		/// <summary>
		/// One page turn: interaction 0 presses the forward or back indicator and updates the
		/// expected page, 1 releases it, 2 waits, and any later interaction repeats until
		/// BookOnPageTurned reacts.
		/// </summary>
		[State(161)]
		public void BookComponent_TurnPage()
		{
			if (_automation.CheckToEndActivity())
			{
				LetsGo();
				return;
			}
			try
			{
				switch (base.StateManager.Interaction)
				{
				case 0:
					// Presses only while the button is up, so the expected page changes once per
					// press.
					if (!_automation.Controller.IsMouseButtonPressed(Mouse.LEFT))
					{
						if (_printDebug)
						{
							_logger.Warning(string.Format(" ------ Click and turn the page ------ "));
						}
						if (_backwards)
						{
							_automation.Controller.ClickOnSprite(Book.BackPageTurnIndicatorGraphic);
							_count--;
						}
						else
						{
							_automation.Controller.ClickOnSprite(Book.ForwardPageTurnIndicatorGraphic);
							_count++;
						}
					}
					break;
				case 1:
					if (_automation.Controller.IsMouseButtonPressed(Mouse.LEFT))
					{
						if (_printDebug)
						{
							_logger.Warning(string.Format(" ------ Release the mouse after page turn ------ "));
						}
						_automation.Controller.ReleaseMouseButton(Mouse.LEFT);
					}
					break;
				case 2:
					_logger.Info("Waiting for page to turn");
					break;
				default:
					base.StateManager.RepeatInteraction();
					break;
				}
			}
			catch (Exception ex)
			{
				_logger.Error(string.Format("BookComponent Script error in State: {0} Interaction: {1} Automation State {3} : {2}", base.StateManager.State, base.StateManager.Interaction, ex.Message, _automation.State));
				_logger.Error(ex.StackTrace);
				_automation.PostFinalResult(false);
				_letsGo = true;
			}
		}

		/// <summary>
		/// Checks that the book's current page equals the expected _count, turns direction at the
		/// last page and finishes at page 0, otherwise restarts state 161 for the next turn. Trace
		/// with 3 pages: expected pages 1, 2, 3, then backwards 2, 1, 0, where allDone and LetsGo
		/// run.
		/// </summary>
		private void BookOnPageTurned(object sender, PageTurnedEventArgs pageTurnedEventArgs)
		{
			_logger.Info(string.Format("\tCurrent page number: {0}  ", Book.CurrentPage));
			_logger.Info(string.Format("\tExpected page number: {0}  ", _count));
			if (Book.CurrentPage != _count)
			{
				_logger.Error(string.Format("\tExpected page number does not match the current page number  "));
				_passed = false;
			}
			if (_count == _pagecount)
			{
				_backwards = true;
			}
			if (_count == 0)
			{
				allDone();
				LetsGo();
			}
			else
			{
				base.StateManager.GoToState(161);
			}
		}

		/// <summary>
		/// Instruction component test. Interaction 4 attaches input handlers that set _click, and
		/// at interaction 5 the train cars are clicked in a fixed order while input is enabled,
		/// until the outro close button is enabled.
		/// </summary>
		[State(17)]
		public void InstructionComponent()
		{
			if (_automation.CheckToEndActivity())
			{
				LetsGo();
				return;
			}
			// Counts presses on every call, before the component step runs.
			Test_PressSpriteCounter();
			try
			{
				_currentInteraction = base.StateManager.Interaction;
				try
				{
					base.InstructionComponent();
				}
				catch (Exception ex)
				{
					_logger.Error(string.Format("Instruction Component FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", ex.Message, base.StateManager.State, base.StateManager.Interaction));
					_logger.Error(ex.StackTrace);
					_automation.PostFinalResult(false);
					_letsGo = true;
				}
				switch (_currentInteraction)
				{
				case 4:
					if (test_instructionComponent != null)
					{
						// Attached on each call made during interaction 4; the handlers only set
						// _click, so repeated ones agree.
						EventHandler specialEventHandler = delegate
						{
							_click = true;
						};
						base.UserInputEnabled += specialEventHandler;
						specialEventHandler = delegate
						{
							_click = false;
						};
						base.UserInputDisabled += specialEventHandler;
					}
					break;
				case 1:
					break;
				case 5:
					// Order: engine, blue, blue2, blue3, engine, blue, blue2, then the engine
					// again and again. Trace of one step: with no click in progress the car is
					// pressed; once the controller reports the click the step moves on, the next
					// call releases through the next car's clickOnTrainCar, and the call after
					// presses that car.
					switch (_firstClick)
					{
					case 1:
						if (_click)
						{
							clickOnTrainCar("trainEngine");
							if (_automation.Controller.IsProcessingClick)
							{
								_firstClick = 2;
							}
						}
						break;
					case 2:
						if (_click)
						{
							clickOnTrainCar("trainCartBlue");
							if (_automation.Controller.IsProcessingClick)
							{
								_firstClick = 3;
							}
						}
						break;
					case 3:
						if (_click)
						{
							clickOnTrainCar("trainCartBlue2");
							if (_automation.Controller.IsProcessingClick)
							{
								_firstClick = 4;
							}
						}
						break;
					case 4:
						if (_click)
						{
							clickOnTrainCar("trainCartBlue3");
							if (_automation.Controller.IsProcessingClick)
							{
								_firstClick = 5;
							}
						}
						break;
					case 5:
						if (_click)
						{
							clickOnTrainCar("trainEngine");
							if (_automation.Controller.IsProcessingClick)
							{
								_firstClick = 6;
							}
						}
						break;
					case 6:
						if (_click)
						{
							clickOnTrainCar("trainCartBlue");
							if (_automation.Controller.IsProcessingClick)
							{
								_firstClick = 7;
							}
						}
						break;
					case 7:
						if (_click)
						{
							clickOnTrainCar("trainCartBlue2");
							if (_automation.Controller.IsProcessingClick)
							{
								_firstClick = 8;
							}
						}
						break;
					case 8:
						if (_click)
						{
							clickOnTrainCar("trainEngine");
						}
						break;
					}
					// Checked on every call at interaction 5, whatever the click step.
					if (base.NavBar.IsButtonEnabled(NavBarButton.POPUP_OUTTRO_CLOSE))
					{
						allDone();
					}
					break;
				}
			}
			catch (Exception ex2)
			{
				_logger.Error(string.Format("Instruction Component error in State: {0} Interaction: {1} Automation State {3} : {2}", base.StateManager.State, base.StateManager.Interaction, ex2.Message, _automation.State));
				_logger.Error(ex2.StackTrace);
				_automation.PostFinalResult(false);
				_letsGo = true;
			}
		}

		/// <summary>
		/// Releases a click still in progress, otherwise presses the named graphic; the name has to
		/// be a key of Test_Graphics.
		/// </summary>
		public void clickOnTrainCar(string car)
		{
			if (_automation.Controller.IsProcessingClick)
			{
				_automation.Controller.ReleaseMouseButton(Mouse.LEFT);
			}
			else
			{
				_automation.Controller.ClickOnSprite(test_instructionComponent.Test_Graphics[car]);
			}
		}

		/// <summary>
		/// Counts the presses of the instruction scene in _carsClick: a frame with a click in
		/// progress after a frame without one is a new press.
		/// </summary>
		private void Test_PressSpriteCounter()
		{
			bool pressing = _automation.Controller.IsProcessingClick;
			if (pressing && !_wasPressingCar)
			{
				_carsClick++;
			}
			_wasPressingCar = pressing;
		}

		/// <summary>
		/// Moving clickable objects test at interaction 6. It walks through the active objects,
		/// clicking each correct and clickable one inside the X 10 to 750 and Y 10 to 450 area,
		/// skipping the rest and wrapping to the first object after the last; it calls allDone
		/// after the component raises Stopped.
		/// </summary>
		[State(18)]
		public void MovingClickableObjectsComponent()
		{
			if (_automation.CheckToEndActivity())
			{
				LetsGo();
				return;
			}
			try
			{
				_currentInteraction = base.StateManager.Interaction;
				try
				{
					base.MovingClickableObjectsComponent();
				}
				catch (Exception ex)
				{
					_logger.Error(string.Format("MovingClickableObjects Component FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", ex.Message, base.StateManager.State, base.StateManager.Interaction));
					_logger.Error(ex.StackTrace);
					_automation.PostFinalResult(false);
					_letsGo = true;
				}
				if (_currentInteraction != 6)
				{
					return;
				}
				_automation.Controller.CreateMouseIndicator(this);
				_automation.Controller.CreateGrid(this);
				// A click from the previous call is released first and counts as handling that
				// object.
				if (_automation.Controller.IsProcessingClick)
				{
					_automation.Controller.ReleaseMouseButton(Mouse.LEFT);
					_spriteIndexToUse++;
				}
				else if (_spriteIndexToUse < test_movingClickableObjectsComponent.LaunchPadManager.ActiveMovingClickableObjects.Count)
				{
					if (test_movingClickableObjectsComponent.LaunchPadManager.ActiveMovingClickableObjects[_spriteIndexToUse].Location.IsYBetween(10.0, 450.0) && test_movingClickableObjectsComponent.LaunchPadManager.ActiveMovingClickableObjects[_spriteIndexToUse].Location.IsXBetween(10.0, 750.0))
					{
						if (test_movingClickableObjectsComponent.LaunchPadManager.ActiveMovingClickableObjects[_spriteIndexToUse].IsCorrect && test_movingClickableObjectsComponent.LaunchPadManager.ActiveMovingClickableObjects[_spriteIndexToUse].HitBox.IsClickable)
						{
							_automation.Controller.ClickOnSprite(test_movingClickableObjectsComponent.LaunchPadManager.ActiveMovingClickableObjects[_spriteIndexToUse].HitBox);
						}
						else
						{
							_spriteIndexToUse++;
						}
					}
					else
					{
						_spriteIndexToUse++;
					}
				}
				else
				{
					// Past the end of the list the scan restarts at 0, so objects are visited
					// again as they move.
					_spriteIndexToUse = 0;
				}
				// A new handler is attached on every call at interaction 6; each sets the same
				// flag.
				test_movingClickableObjectsComponent.Stopped += delegate
				{
					_endActivity = true;
				};
				if (_endActivity)
				{
					allDone();
				}
			}
			catch (Exception ex2)
			{
				_logger.Error(string.Format("MovingClickableObjects Component Script error in State: {0} Interaction: {1} Automation State {3} : {2}", base.StateManager.State, base.StateManager.Interaction, ex2.Message, _automation.State));
				_logger.Error(ex2.StackTrace);
				_automation.PostFinalResult(false);
				_letsGo = true;
			}
		}

		/// <summary>
		/// Multiple choice component test at interaction 4. It answers questions 0 to 2 in turn by
		/// pressing an answer, waiting _waitTimeBeforeNextAnswer, then clicking the check mark, and
		/// calls allDone after the third.
		/// </summary>
		[State(19)]
		public void MultipleChoiceComponent()
		{
			if (_automation.CheckToEndActivity())
			{
				LetsGo();
				return;
			}
			try
			{
				_currentInteraction = base.StateManager.Interaction;
				try
				{
					base.MultipleChoiceComponent();
				}
				catch (Exception ex)
				{
					_logger.Error(string.Format("MultipleChoice Component Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", ex.Message, base.StateManager.State, base.StateManager.Interaction));
					_logger.Error(ex.StackTrace);
					_automation.PostFinalResult(false);
					_letsGo = true;
				}
				switch (base.StateManager.Interaction)
				{
				case 0:
					_automation.Controller.CreateMouseIndicator(this);
					break;
				case 4:
					if (_questionsAnswered <= 2)
					{
						switch (_questionCount)
						{
						case 0:
							_startTime = _dateTime.Now;
							// The number of questions answered so far is passed as the answer
							// index.
							test_multipleChoiceComponentForTest.PressAnswer(_questionsAnswered);
							_questionCount = 1;
							break;
						case 1:
							if ((_dateTime.Now - _startTime).TotalMilliseconds > (double)_waitTimeBeforeNextAnswer)
							{
								// A click still in progress is released first; the check mark is
								// clicked on a later call.
								if (_automation.Controller.IsProcessingClick)
								{
									_automation.Controller.ReleaseMouseButton(Mouse.LEFT);
								}
								else
								{
									_automation.Controller.ClickOnSprite(test_multipleChoiceComponentForTest.CheckMark);
									// Logs an error when the answer is grayed but not correct;
									// _passed is not changed.
									if (test_multipleChoiceComponentForTest.TestAnswers[_questionsAnswered].Text.IsGrayed && !test_multipleChoiceComponentForTest.TestAnswers[_questionsAnswered].IsCorrect)
									{
										_logger.Error("**** ERROR *** Incorrect answers was marked as correct!");
									}
									_questionCount = 0;
									_questionsAnswered++;
								}
							}
							break;
						}
					}
					else
					{
						allDone();
					}
					break;
				}
			}
			catch (Exception ex2)
			{
				_logger.Error(string.Format("MultipleChoice Component Script error in State: {0} Interaction: {1} Automation State {3} : {2}", base.StateManager.State, base.StateManager.Interaction, ex2.Message, _automation.State));
				_logger.Error(ex2.StackTrace);
				_automation.PostFinalResult(false);
				_letsGo = true;
			}
		}

		/// <summary>
		/// Drag-and-drop test. Interaction 2 starts the clock, and at interaction 4, once
		/// _waitTimeBeforeAnswer has passed, six items are dragged in turn: apple to things, jungle
		/// to places, boy to people, circus to places, star to things and king to people, each
		/// checked against a fixed drop position.
		/// </summary>
		[State(20)]
		public void DragAndDropComponent()
		{
			if (_automation.CheckToEndActivity())
			{
				LetsGo();
				return;
			}
			try
			{
				_currentInteraction = base.StateManager.Interaction;
				try
				{
					base.DragAndDropComponent();
				}
				catch (Exception ex)
				{
					_logger.Error(string.Format("BookComponent Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", ex.Message, base.StateManager.State, base.StateManager.Interaction));
					_logger.Error(ex.StackTrace);
					_automation.PostFinalResult(false);
					_letsGo = true;
				}
				switch (base.StateManager.Interaction)
				{
				case 2:
					_startTime = _dateTime.Now;
					break;
				case 4:
				{
					if (!((_dateTime.Now - _startTime).TotalMilliseconds > (double)_waitTimeBeforeAnswer))
					{
						break;
					}
					// The clock is not restarted between items, so once the wait has passed the
					// drags follow one another without pauses.
					switch (_itemCount)
					{
					case 0:
					{
						GetItemLocation(_apple, _things);
						ClickStartPoint();
						_itemCount = 1;
						break;
					}
					case 1:
						// The release and check happen on the call where the walk arrives while
						// the click is still processing.
						if (_automation.Controller.WalkToPoint(ref _Start, _End, 2f) && _automation.Controller.IsProcessingClick)
						{
							_automation.Controller.ReleaseMouseButton(Mouse.LEFT);
							_automation.Controller.UnderPoint(_End);
							Point inTarget = new Point(616.87, 212.64);
							ValidateDropLocation(_apple, inTarget, "Apple");
							_itemCount = 2;
						}
						break;
					case 2:
					{
						GetItemLocation(_jungle, _places);
						ClickStartPoint();
						_itemCount = 3;
						break;
					}
					case 3:
						if (_automation.Controller.WalkToPoint(ref _Start, _End, 2f) && _automation.Controller.IsProcessingClick)
						{
							_automation.Controller.ReleaseMouseButton(Mouse.LEFT);
							Point inTarget3 = new Point(362.4, 226.11);
							ValidateDropLocation(_jungle, inTarget3, "Jungle");
							_itemCount = 4;
						}
						break;
					case 4:
					{
						GetItemLocation(_boy, _people);
						ClickStartPoint();
						_itemCount = 5;
						break;
					}
					case 5:
						if (_automation.Controller.WalkToPoint(ref _Start, _End, 2f) && _automation.Controller.IsProcessingClick)
						{
							_automation.Controller.ReleaseMouseButton(Mouse.LEFT);
							Point inTarget4 = new Point(131.94, 212.7);
							ValidateDropLocation(_boy, inTarget4, "Boy");
							_itemCount = 6;
						}
						break;
					case 6:
					{
						GetItemLocation(_circus, _places);
						ClickStartPoint();
						_itemCount = 7;
						break;
					}
					case 7:
						// For the circus the check runs once the walk arrives, even when no click
						// is processing.
						if (_automation.Controller.WalkToPoint(ref _Start, _End, 2f))
						{
							if (_automation.Controller.IsProcessingClick)
							{
								_automation.Controller.ReleaseMouseButton(Mouse.LEFT);
							}
							Point inTarget2 = new Point(362.96, 225.97);
							ValidateDropLocation(_circus, inTarget2, "Circus");
							_itemCount = 8;
						}
						break;
					case 8:
					{
						GetItemLocation(_star, _things);
						ClickStartPoint();
						_itemCount = 9;
						break;
					}
					case 9:
						if (_automation.Controller.WalkToPoint(ref _Start, _End, 2f) && _automation.Controller.IsProcessingClick)
						{
							_automation.Controller.ReleaseMouseButton(Mouse.LEFT);
							Point inTarget5 = new Point(609.54, 225.2);
							ValidateDropLocation(_star, inTarget5, "Star");
							_itemCount = 10;
						}
						break;
					case 10:
					{
						GetItemLocation(_king, _people);
						ClickStartPoint();
						_itemCount = 11;
						break;
					}
					case 11:
						if (_automation.Controller.WalkToPoint(ref _Start, _End, 2f) && _automation.Controller.IsProcessingClick)
						{
							_automation.Controller.ReleaseMouseButton(Mouse.LEFT);
							Point inTarget6 = new Point(115.63, 224.64);
							ValidateDropLocation(_king, inTarget6, "King");
							_itemCount = 12;
						}
						break;
					case 12:
						allDone();
						break;
					}
					break;
				}
				}
			}
			catch (Exception ex2)
			{
				_logger.Error(string.Format("BookComponent Script error in State: {0} Interaction: {1} Automation State {3} : {2}", base.StateManager.State, base.StateManager.Interaction, ex2.Message, _automation.State));
				_logger.Error(ex2.StackTrace);
				_automation.PostFinalResult(false);
				_letsGo = true;
			}
		}

		/// <summary>
		/// Sets _Start to the centre of the option and _End to the centre of the target. Example:
		/// an option at (100, 200) sized 50 by 40 gives a start of (125, 220).
		/// </summary>
		public void GetItemLocation(int Item, int Circle)
		{
			_Start = new Point(test_dragAndDropComponent.TestOptions[Item].Location.X + test_dragAndDropComponent.TestOptions[Item].Width / 2.0, test_dragAndDropComponent.TestOptions[Item].Location.Y + test_dragAndDropComponent.TestOptions[Item].Height / 2.0);
			_End = new Point(test_dragAndDropComponent.TestTargets[Circle].Location.X + test_dragAndDropComponent.TestTargets[Circle].Width / 2.0, test_dragAndDropComponent.TestTargets[Circle].Location.Y + test_dragAndDropComponent.TestTargets[Circle].Height / 2.0);
		}

		/// <summary>
		/// Presses at _Start only when no click is in progress; otherwise this call only releases,
		/// and the caller still moves on to the drag step.
		/// </summary>
		public void ClickStartPoint()
		{
			if (_automation.Controller.IsProcessingClick)
			{
				_automation.Controller.ReleaseMouseButton(Mouse.LEFT);
			}
			else
			{
				_automation.Controller.ClickOnPoint(_Start);
			}
		}

		/// <summary>
		/// Rounds the option's final location to two decimals and compares it with the expected
		/// point; for example 616.8712 becomes 616.87. Any difference clears _passed.
		/// </summary>
		public void ValidateDropLocation(int Options, Point TargetEnd, string OptionName)
		{
			double x = Math.Round(test_dragAndDropComponent.TestOptions[Options].Location.X, 2);
			double y = Math.Round(test_dragAndDropComponent.TestOptions[Options].Location.Y, 2);
			Point point = new Point(x, y);
			if (point != TargetEnd)
			{
				_logger.Error("** ERROR *** " + OptionName + " was not positioned in the corret Target circle!");
				_passed = false;
			}
		}

		/// <summary>
		/// Runs the base sentence builder step with the usual error handling; this class adds no
		/// checks and does not call allDone here.
		/// </summary>
		[State(21)]
		public void SentenceBuilderComponent()
		{
			if (_automation.CheckToEndActivity())
			{
				LetsGo();
				return;
			}
			try
			{
				_currentInteraction = base.StateManager.Interaction;
				try
				{
					base.SentenceBuilderComponent();
				}
				catch (Exception ex)
				{
					_logger.Error(string.Format("BookComponent Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", ex.Message, base.StateManager.State, base.StateManager.Interaction));
					_logger.Error(ex.StackTrace);
					_automation.PostFinalResult(false);
					_letsGo = true;
				}
			}
			catch (Exception ex2)
			{
				_logger.Error(string.Format("BookComponent Script error in State: {0} Interaction: {1} Automation State {3} : {2}", base.StateManager.State, base.StateManager.Interaction, ex2.Message, _automation.State));
				_logger.Error(ex2.StackTrace);
				_automation.PostFinalResult(false);
				_letsGo = true;
			}
		}

		/// <summary>
		/// Runs the base hidden objects step with the usual error handling; this class adds no
		/// checks and does not call allDone here.
		/// </summary>
		[State(22)]
		public void HiddenObjectsComponent()
		{
			if (_automation.CheckToEndActivity())
			{
				LetsGo();
				return;
			}
			try
			{
				_currentInteraction = base.StateManager.Interaction;
				try
				{
					base.HiddenObjectsComponent();
				}
				catch (Exception ex)
				{
					_logger.Error(string.Format("BookComponent Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", ex.Message, base.StateManager.State, base.StateManager.Interaction));
					_logger.Error(ex.StackTrace);
					_automation.PostFinalResult(false);
					_letsGo = true;
				}
			}
			catch (Exception ex2)
			{
				_logger.Error(string.Format("BookComponent Script error in State: {0} Interaction: {1} Automation State {3} : {2}", base.StateManager.State, base.StateManager.Interaction, ex2.Message, _automation.State));
				_logger.Error(ex2.StackTrace);
				_automation.PostFinalResult(false);
				_letsGo = true;
			}
		}

		/// <summary>
		/// Hands control to the automation's LetsGo with this activity.
		/// </summary>
		public override void LetsGo()
		{
			_automation.LetsGo(this);
		}

		/// <summary>
		/// Finishes a test. If the automation asks to end, it goes to LetsGo; otherwise the first
		/// call logs and posts _passed, and every later call goes to LetsGo. The states keep
		/// calling this after finishing, so the first such call posts and the next one moves on.
		/// </summary>
		private void allDone()
		{
			if (_automation.CheckToEndActivity())
			{
				LetsGo();
				return;
			}
			try
			{
				if (!posted)
				{
					if (_printDebug)
					{
						_logger.Info(string.Format("<><><><><><><><><><> Final state, exiting program - State: ({0}) Interaction: ({1})", base.StateManager.State, base.StateManager.Interaction));
					}
					// Marked before posting, so a throw from PostFinalResult still stops a second
					// post from this branch.
					posted = true;
					_logger.Info(string.Format(" [*][*][*][*][*][*]  Final Result = ({0}), Dataset = ({1}), Test mode: ({2}) [*][*][*][*][*][*]", _passed, base.DataSet, _automation.TestMode.ToString()));
					_automation.PostFinalResult(_passed);
				}
				else
				{
					LetsGo();
				}
			}
			catch (Exception ex)
			{
				_logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", base.StateManager.State, base.StateManager.Interaction, ex.Message, _automation.State));
				_logger.Error(ex.StackTrace);
				_automation.PostFinalResult(false);
				_letsGo = true;
			}
		}
	}
}
