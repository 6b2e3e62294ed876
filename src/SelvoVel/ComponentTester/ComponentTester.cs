/*
 * Holds the shared setup for a test activity that builds many UI components, each in its own scene
 * with a numeric state id. The constructor receives the component factories by injection and keeps
 * them in readonly fields. Each scene's live objects, wait events and progress flags sit in
 * mutable fields next to its factory. Init's only work is to hand the loading of media from the
 * "Component_ProgressTimer" set to StateManager.WaitFor. The protected Test_ properties give
 * derived classes read-only access to some private fields and constants.
 */
using System;
using System.Collections.Generic;

using ValneRex.Attributes;
using ValneRex.Event;
using ValneRex.Framework;
using static ValneRex.Framework.CommonTemplateActivityData;
using ValneRex.Sprites;
using ValneRex.Components;
using ValneRex.Factory;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;

using ValneRex.Components.CommonData;
using ValneRex.Components.HiddenObjectsComponent;
using ValneRex.Media;
using ValneRex.Components.MovingClickableObjectsComponent;
using ValneRex.Components.MultipleChoiceComponent;
using ValneRex.Components.DragAndDropComponent;
using MultipleChoiceComponent = ValneRex.Factory.MultipleChoiceComponent;
using DragAndDropComponent = ValneRex.Factory.DragAndDropComponent;
using SentenceBuilderComponent = ValneRex.Factory.SentenceBuilderComponent;

namespace SelvoVel.ComponentTester
{
	[AutomationActivityTestAttribute]
	public partial class ComponentTester : Activity
	{
		/// <summary>
		/// State ids for the scenes, one per component, running from 1 to 22 with no gaps or
		/// repeats.
		/// </summary>
		protected const int VerticalScrollState = 1;
		protected const int SelectableTextState = 2;
		protected const int ProgressTimerState = 3;
		protected const int SpanishRewardScreenState = 4;
		protected const int ParagraphWithBoxesState = 5;
		protected const int MultipleChoiceDeprecatedState = 6;
		protected const int SelectableTableState = 7;
		protected const int DragToOrderState = 8;
		protected const int FallingItemsComponentState = 9;
		protected const int MultipleCorrectState = 10;
		protected const int ResizableBoxState = 11;
		protected const int WordSplitterState = 12;
		protected const int TickerTapeVisualizerState = 13;
		protected const int AudioPlayerState = 14;
		protected const int BlurSliderState = 15;
		protected const int BookComponentState = 16;
		/// <summary>
		/// A second state for the book scene, used for turning a page. At 161 it lies outside the
		/// 1–22 run, so it cannot clash with any other id here.
		/// </summary>
		protected const int BookComponent_TurnPageState = 161;
		protected const int InstructionComponentState = 17;
		protected const int MovingClickableObjectsComponentState = 18;
		protected const int MultipleChoiceComponentState = 19;
		protected const int DragAndDropComponentState = 20;
		protected const int SentenceBuilderComponentState = 21;
		protected const int HiddenObjectsComponentState = 22;

		/// <summary>
		/// Long filler paragraph, so text content is longer than one line.
		/// </summary>
		private const string loremipsum1 =
			"Lorem ipsum dolor sit amet, consectetur adipiscing elit. Etiam odio mauris, posuere eu viverra vitae, imperdiet vitae massa. Vestibulum tempus finibus porta. Sed euismod nisl sit amet quam molestie, quis fringilla erat eleifend. Nullam eu tellus auctor, hendrerit dolor sed, mattis dui. Mauris libero mi, cursus eu mollis at, venenatis quis elit. Quisque accumsan, ex nec fermentum sodales, turpis urna venenatis enim, a posuere neque erat eget magna. Maecenas sollicitudin porta ipsum, in interdum arcu hendrerit sed. Proin sit amet hendrerit sapien, at molestie nibh. Donec et volutpat mauris. Proin ac nunc in nulla euismod dignissim sed nec velit. Lorem ipsum dolor sit amet, consectetur adipiscing elit. Proin tristique fermentum lacinia. Cras dictum tortor et magna placerat, eu sagittis felis feugiat. Quisque imperdiet maximus bibendum. Phasellus lectus odio, imperdiet in metus vel, iaculis placerat erat. Suspendisse tempus bibendum risus, id euismod lorem condimentum id.";

		/// <summary>
		/// A second, shorter filler paragraph, giving two texts of different lengths.
		/// </summary>
		private const string loremipsum2 =
			"Sed non tellus at velit luctus porttitor. Praesent vitae neque at arcu efficitur efficitur sit amet cursus leo. Curabitur ante mi, pharetra pretium libero nec, sollicitudin suscipit ante. Vestibulum ante velit, lobortis sit amet libero et, placerat fermentum mi. Cras sit amet neque tellus. Quisque vehicula ex augue, vel facilisis justo ultrices non. Nunc mollis diam sed ornare accumsan. Sed suscipit semper nibh vitae rutrum. Etiam vitae tortor sed nibh consequat dapibus imperdiet tristique risus. Nunc tempor leo eget arcu auctor, quis molestie orci fringilla. Ut vestibulum lectus nec dolor posuere, in varius ipsum finibus.";

		/// <summary>
		/// Sizes set against the 200-wide scroll pane: the small graphic is 49 wide, or ends at 74
		/// with the 25 offset, and the large one at 800 is four times the pane's width.
		/// </summary>
		private const double SMALL_GRAPHIC_WIDTH = 49;
		private const double LARGE_GRAPHIC_WIDTH = 800;
		private const double SCROLL_PANE_WIDTH = 200;
		private const double GRAPHIC_X_OFFSET = 25;
		/// <summary>
		/// Duration handed to the progress-timer scene. It is protected, so derived classes can use
		/// the same value.
		/// </summary>
		protected const int PROGRESSTIMERTIME = 10000;
		/// <summary>
		/// With split index 3, the word divides as "tug" and "boat", in the way Substring(0, 3) and
		/// Substring(3) would cut it.
		/// </summary>
		private const string _wordToSplit = "tugboat";
		private const int _correctSplitIndex = 3;
		/// <summary>
		/// Sentence shown by the ticker-tape scene. It includes an apostrophe and ends with a full
		/// stop.
		/// </summary>
		private const string _sentence = "The lion didn't see the net in the overgrown grass.";

		/// <summary>
		/// Where the progress-timer scene puts its timers: the vertical one at the right edge, the
		/// horizontal one along the bottom.
		/// </summary>
		private const double X_COORD = 700;
		private const double Y_COORD = 100;
		private const double X_COORD_2 = 100;
		private const double Y_COORD_2 = 500;
		/// <summary>
		/// Font size of the answers in the deprecated multiple-choice scene.
		/// </summary>
		private const uint TEST_ANIMAL_FONT_SIZE = 30;
		/// <summary>
		/// The deprecated multiple-choice scene goes here after its last question: the interaction
		/// that shows the Let's Go arrow.
		/// </summary>
		private const int DummyInteraction = Interactions.Interaction19;
		/// <summary>
		/// The selectable-table scene's cells (width, height, font size) and its submit button,
		/// drawn with the correct-answer mark.
		/// </summary>
		private const double TABLE_WIDTH = 200;
		private const double TABLE_HEIGHT = 65;
		private const double TABLE_FONT_SIZE = 24;
		private const string _correctGraphicName = "CorrectMark";
		private const double SUBMITBUTTON_WIDTH = 100;
		private const double SUBMITBUTTON_HEIGHT = 50;
		/// <summary>
		/// Width and font size of the drag-to-order words.
		/// </summary>
		private const double DRAG_TO_ORDER_WIDTH = 600;
		private const double DRAG_TO_ORDER_FONT_SIZE = 30;

		/// <summary>
		/// Depth values for the layers: UI 50, detector 40, top of the hidden-object screen 30,
		/// hidden objects 20, bottom of the screen 10. The hidden objects sit between the two
		/// screen layers.
		/// </summary>
		protected const int Z_UI = 50;
		protected const int Z_DETECTOR = 40;
		protected const int Z_HOBJ = 20;
		protected const int Z_HSCREEN_TOP = 30;
		protected const int Z_HSCREEN_BTM = 10;


		/// <summary>
		/// Component factories. The constructor sets them once, and they stay the same for the
		/// activity's life.
		/// </summary>
		readonly IVerticalScrollPaneFactory _scrollFactory;
		readonly ISelectableTextFactory _selectableTextFactory;
		readonly IProgressTimerFactory _progressTimerFactory;
		readonly ISpanishRewardScreenFactory _spanishRewardScreenFactory;
		readonly IParagraphWithBoxesFactory _boxesFactory;
		readonly IMultipleChoiceFactory _multipleChoiceFactory;
		readonly IMultipleCorrectFactory _multipleCorrectFactory;
		readonly IMediaSetFactory _mediaSetFactory;
		readonly ISelectableTableFactory _selectableTableFactory;
		readonly IDragToOrderFactory _dragToOrderFactory;
		readonly IFallingItemsComponentFactory _fallingItemsComponentFactory;
		readonly IResizableBoxFactory _resizableBoxFactory;
		readonly IWordSplitterFactory _wordSplitterFactory;
		readonly ITickerTapeVisualizerFactory _tickerTapeVisualizerFactory;
		readonly IAudioPlayerFactory _audioPlayerFactory;
		readonly IBlurSliderFactory _blurSliderFactory;
		readonly IBookFactory _bookFactory;

		/// <summary>
		/// The moving-clickable-objects scene needs three factories: one for its data, one for each
		/// object, and one for the component that holds them.
		/// </summary>
		readonly IMovingClickableObjectsComponentDataFactory _movingClickableObjectsComponentDataFactory;
		readonly IMovingClickableObjectFactory _movingClickableObjectFactory;
		readonly IMovingClickableObjectsComponentFactory _movingClickableObjectsComponentFactory;

		/// <summary>
		/// The MultipleChoiceComponent, DragAndDropComponent and SentenceBuilderComponent prefixes
		/// are the using aliases for names under ValneRex.Factory. They are not the component
		/// namespaces imported above. IMultipleChoiceComponentFactory on the line after these needs
		/// no prefix.
		/// </summary>
		readonly MultipleChoiceComponent.IMultipleChoiceComponentDataFactory _multipleChoiceComponentDataFactory;
		readonly DragAndDropComponent.IDragAndDropComponentDataFactory _dragAndDropComponentDataFactory;
		readonly SentenceBuilderComponent.ISentenceBuilderComponentDataFactory _sentenceBuilderComponentDataFactory;
		readonly IMultipleChoiceComponentFactory _multipleChoiceComponentFactory;
		readonly DragAndDropComponent.IDragAndDropComponentFactory _dragAndDropComponentFactory;
		readonly SentenceBuilderComponent.ISentenceBuilderComponentFactory _sentenceBuilderComponentFactory;

		/// <summary>
		/// Factories for the hidden-objects scene: the detector, each hidden object, and the screen
		/// that covers them.
		/// </summary>
		readonly IHiddenObjectDetectorFactory _hiddenObjectDetectorFactory;
		readonly IHiddenObjectFactory _hiddenObjectFactory;
		readonly IHiddenObjectScreenFactory _hiddenObjectScreenFactory;


		/// <summary>
		/// State of the vertical-scroll scene: the pane plus the two texts and two graphics that go
		/// in it.
		/// </summary>
		IVerticalScrollPane _scroll;
		IText _scrollTxt1;
		IText _scrollTxt2;
		IGraphic _scrollGraphic1;
		IGraphic _scrollGraphic2;

		double VISIBLE_PANE_WIDTH;
		/// <summary>
		/// Top-left corner of the scroll pane. It is the same point as _tableLocation.
		/// </summary>
		readonly Point PANE_LOC = new Point(100, 100);

		/// <summary>
		/// The selectable-text scene's component and the answer last picked in it.
		/// Test_selectedAnswer reads the answer.
		/// </summary>
		ISelectableText _selText;
		Answer _selectedAnswer;

		/// <summary>
		/// Timers of the progress-timer scene, placed at the X_COORD/Y_COORD pairs.
		/// </summary>
		IProgressTimer _verticalProgressTimer;
		IProgressTimer _horizontalProgressTimer;

		ISpanishRewardScreen _spanishRewardScreen;
		/// <summary>
		/// Correct-answer counts for the two parts of the reward screen. Part 1 starts at 0 and
		/// part 2 at 1.
		/// </summary>
		int _spanishRewardNumCorrectPart1;
		int _spanishRewardNumCorrectPart2 = 1;

		/// <summary>
		/// Paragraph-with-boxes scene: the component, the answer words as strings, and their text
		/// sprites.
		/// </summary>
		IParagraphWithBoxes _pgraphWBoxes;
		List<string> _answerStrings;
		List<IText> _answerList;

		IRectangleSprite _bg;

		/// <summary>
		/// Deprecated multiple-choice scene: the component and the wait event that signals when it
		/// is created.
		/// </summary>
		IMultipleChoice _multipleChoice;
		TaskWaitEvent<IMultipleChoice> _multipleChoiceWaitEvent;
		/// <summary>
		/// Answer sets for the four questions. The first set has three answers and the others have
		/// four. In each set only the first answer is marked true.
		/// </summary>
		readonly List<List<Answer>> _answers = new List<List<Answer>>()
		{
			new List<Answer>()
			{
				new Answer(true, "a"),
				new Answer(false, "o"),
				new Answer(false, "i")
			},
			new List<Answer>()
			{
				new Answer(true, "band"),
				new Answer(false, "rake"),
				new Answer(false, "gate"),
				new Answer(false, "face")
			},
			new List<Answer>()
			{
				new Answer(true, "skate"),
				new Answer(false, "park"),
				new Answer(false, "said"),
				new Answer(false, "want")
			},
			new List<Answer>()
			{
				new Answer(true, "pill"),
				new Answer(false, "pile"),
				new Answer(false, "ride"),
				new Answer(false, "ice")
			}
		};

		/// <summary>
		/// Question counter for the deprecated multiple-choice scene, starting at 0. _answers and
		/// _questionNames both have four entries in matching order.
		/// </summary>
		protected int _currentQuestionNumber = 0;
		int _questionsTotal;
		IMediaSet _mediaSet;
		/// <summary>
		/// The first media set of the deprecated multiple-choice scene, kept while the second loads.
		/// </summary>
		IMediaSet _dummyMediaSet;
		/// <summary>
		/// Names of the four questions, in the same order as the sets in _answers.
		/// </summary>
		readonly List<string> _questionNames = new List<string>()
			{
				"Question1",
				"Question2",
				"Question3",
				"Question4"
			};
		bool _usingQuestionParts;
		IAnimation _animation42;
		readonly List<MediaRecord> _mediaRecords = new List<MediaRecord>();

		/// <summary>
		/// Selectable-table scene: its four row labels and two column labels.
		/// </summary>
		ISelectableTable _selectableTable;
		readonly List<string> _rowLabels = new List<string>()
			{
				"was happy",
				"was sad",
				"went running",
				"what if I have a really long one?"
			};

		readonly List<string> _columnLabels = new List<string>()
			{
				"before",
				"after"
			};

		/// <summary>
		/// One flag per cell, eight in all, for 4 rows × 2 columns. The first four are true and the
		/// last four false.
		/// </summary>
		readonly List<bool> _correctAnswers = new List<bool>()
			{
				true,
				true,
				true,
				true,
				false,
				false,
				false,
				false
			};
		readonly Point _tableLocation = new Point(100, 100);
		/// <summary>
		/// The table's submit button and a count kept with it.
		/// </summary>
		IGraphic _submitButton;
		int _submitButtonCounter;

		/// <summary>
		/// Components for the drag-to-order scene and the falling-items scene.
		/// </summary>
		IDragToOrder _dragToOrder;
		IFallingItemsComponent _fallingItems;

		/// <summary>
		/// Wait events that signal when a media set and the selectable table are ready.
		/// </summary>
		TaskWaitEvent<IMediaSet> _mediaSetWaitEvent;
		TaskWaitEvent<ISelectableTable> _selectableTableWaitEvent;

		/// <summary>
		/// Multiple-correct scene: the component, a background rectangle, four text labels (show,
		/// play, grade, reset), a question number, and wait events for two media sets and the
		/// component.
		/// </summary>
		IMultipleCorrect _multipleCorrect;
		IRectangleSprite _bgRect;
		IText _showTxt;
		IText _playTxt;
		IText _gradeTxt;
		IText _resetTxt;
		int _qnum;
		TaskWaitEvent<IMediaSet> _veMediaWaitEvent;
		TaskWaitEvent<IMediaSet> _wmmMediaWaitEvent;
		TaskWaitEvent<IMultipleCorrect> _multipleCorrectWaitEvent;

		/// <summary>
		/// Resizable-box scene: the box is placed at the origin, and a counter is kept alongside
		/// it.
		/// </summary>
		IResizableBox _resizableBox;
		readonly Point _boxLocation = new Point(0, 0);
		int _pressedCounter;

		/// <summary>
		/// Word-splitter scene component and the wait event that signals when it is created.
		/// </summary>
		IWordSplitter _wordSplitter;
		TaskWaitEvent<IWordSplitter> _wordSplitterWaitEvent;

		/// <summary>
		/// Ticker-tape scene: the visualizer, the text and cloud graphic that go with it, the audio
		/// sequence for _sentence, and the visualizer's wait event.
		/// </summary>
		ITickerTapeVisualizer _tickerTapeVisualizer;
		IText _sentenceText;
		IGraphic _cloudGraphic;
		AudioSequence _sentenceAudioSequence;
		TaskWaitEvent<ITickerTapeVisualizer> _tickerTapeVisualizerWaitEvent;

		/// <summary>
		/// The audio-player scene uses two separate players.
		/// </summary>
		IAudioPlayer _audioPlayer1;
		IAudioPlayer _audioPlayer2;

		IBlurSlider _blurSlider;
		/// <summary>
		/// The page-turn flag goes with Book and the separate page-turn state 161.
		/// </summary>
		bool _hasPageTurned;
		protected IBook Book;
		readonly ICommonTemplateItemsFactory _commonTemplateItemsFactory;
		/// <summary>
		/// Instruction scene. The type is fixed to Literal. The two counts are readonly, so only a
		/// constructor can change them, and the one shown here leaves them at 0.
		/// </summary>
		IInstructionComponent _instructionComponent;
		InstructionSet _instructionSet;
		readonly InstructionType _instructionType = InstructionType.Literal;
		readonly int _correctCount = 0;
		readonly int _incorrectCount = 0;
		int _currentInstructionTypeIndex = 0;
		/// <summary>
		/// Handlers for when user input becomes enabled or disabled.
		/// </summary>
		EventHandler _userInputEnabled;
		EventHandler _userInputDisabled;

		/// <summary>
		/// Moving-clickable-objects scene: the component, its data provider and activity data, and
		/// the objects created. It also keeps the object last clicked (null until a click) and one
		/// flag for each kind of event received.
		/// </summary>
		IMovingClickableObjectsComponent _movingClickableObjectsComponent;
		MovingClickableObjectTemplate.MovingClickableObjectDataProvider _movingClickableObjectDataProvider;
		MovingClickableObjectActivityData _movingClickableObjectActivityData;
		readonly List<IMovingClickableObject> _objectCollection = new List<IMovingClickableObject>();
		IMovingClickableObject _movingClickableObjectClicked = null;
		bool _movingClickableObjectsComponentOnObjectClicked;
		bool _movingClickableObjectsComponentOnCompleted;
		bool _movingClickableObjectsComponentOnActionsCompleted;

		/// <summary>
		/// The assessment component that is currently active.
		/// </summary>
		IAssessmentComponent _currentAssessmentComponent;

		/// <summary>
		/// Flags for the multiple-choice component, each recording one stage (answer selected,
		/// finished, answers submitted), plus the component under test.
		/// </summary>
		bool _multipleChoiceAnswerSelected;
		bool _multipleChoiceComponentFinished;
		bool _multipleChoiceAnswersSubmitted;
		IMultipleChoiceComponent _multipleChoiceComponentForTest;

		/// <summary>
		/// The drag-and-drop scene keeps the same three stage flags, along with its component and
		/// assessment item.
		/// </summary>
		bool _dragAndDropAnswerSelected;
		bool _dragAndDropComponentFinished;
		bool _dragAndDropAnswersSubmitted;
		IDragAndDropComponent _dragAndDropComponent;
		IAssessmentItem _assessmentItem;

		/// <summary>
		/// Stage flags for the sentence builder, following the same pattern. No component field is
		/// kept for it.
		/// </summary>
		bool _sentenceBuilderAnswerSelected;
		bool _sentenceBuilderComponentFinished;
		bool _sentenceBuilderAnswersSubmitted;

		/// <summary>
		/// Hidden-objects scene: the data provider, activity and dataset data, the detector, the
		/// screen, and the objects created. _correctObjects maps each object to a bool. Adding an
		/// object already in the map with Dictionary.Add throws, while setting it through the
		/// indexer replaces the old value.
		/// </summary>
		HiddenObjectsTemplate.HiddenObjectsDataProvider _hiddenObjectsDataProvider;
		HiddenObjectsTemplate.HiddenObjectsActivityData _hiddenObjectsActivityData;
		HiddenObjectsTemplate.HiddenObjectDatasetData _hiddenObjectDatasetData;
		IHiddenObjectDetector _detector;
		IHiddenObjectScreen _screen;
		readonly List<IHiddenObject> _hiddenObjects = new List<IHiddenObject>();
		readonly Dictionary<IHiddenObject, bool> _correctObjects = new Dictionary<IHiddenObject, bool>();

		/// <summary>
		/// Passes dependencies to the Activity base and saves the factories into the readonly
		/// fields.
		/// </summary>
		public ComponentTester(ActivityDependencies dependencies, IVerticalScrollPaneFactory scrollFactory, ISelectableTextFactory selectableTextFactory, IProgressTimerFactory progressTimerFactory, ISpanishRewardScreenFactory spanishRewardScreenFactory, IParagraphWithBoxesFactory boxesFactory, IMultipleChoiceFactory multipleChoiceFactory, IMediaSetFactory mediaSetFactory, ISelectableTableFactory selectableTableFactory, IDragToOrderFactory dragToOrderFactory, IFallingItemsComponentFactory fallingItemsComponentFactory, IMultipleCorrectFactory multipleCorrectFactory, IResizableBoxFactory resizableBoxFactory, IWordSplitterFactory wordSplitterFactory, ITickerTapeVisualizerFactory tickerTapeVisualizerFactory, IAudioPlayerFactory audioPlayerFactory, IGameKeyboardComponentFactory gameKeyboardComponentFactory, IBlurSliderFactory blurSliderFactory, IBookFactory bookFactory, ICommonTemplateItemsFactory commonTemplateItemsFactory, IMovingClickableObjectsComponentDataFactory movingClickableObjectsComponentDataFactory, IMovingClickableObjectFactory movingClickableObjectFactory, IMovingClickableObjectsComponentFactory movingClickableObjectsComponentFactory, IDynamicDataProvider dynamicDataProvider, MultipleChoiceComponent.IMultipleChoiceComponentDataFactory multipleChoiceComponentDataFactory, DragAndDropComponent.IDragAndDropComponentDataFactory dragAndDropComponentDataFactory, SentenceBuilderComponent.ISentenceBuilderComponentDataFactory sentenceBuilderComponentDataFactory, IMultipleChoiceComponentFactory multipleChoiceComponentFactory, DragAndDropComponent.IDragAndDropComponentFactory dragAndDropComponentFactory, SentenceBuilderComponent.ISentenceBuilderComponentFactory sentenceBuilderComponentFactory, IHiddenObjectDetectorFactory hiddenObjectDetectorFactory, IHiddenObjectFactory hiddenObjectFactory, IHiddenObjectScreenFactory hiddenObjectScreenFactory)
			: base(dependencies)
		{
			_scrollFactory = scrollFactory;
			_selectableTextFactory = selectableTextFactory;
			_progressTimerFactory = progressTimerFactory;
			_spanishRewardScreenFactory = spanishRewardScreenFactory;
			_boxesFactory = boxesFactory;
			_multipleChoiceFactory = multipleChoiceFactory;
			_mediaSetFactory = mediaSetFactory;
			_selectableTableFactory = selectableTableFactory;
			_dragToOrderFactory = dragToOrderFactory;
			_fallingItemsComponentFactory = fallingItemsComponentFactory;
			_multipleCorrectFactory = multipleCorrectFactory;
			_resizableBoxFactory = resizableBoxFactory;
			_wordSplitterFactory = wordSplitterFactory;
			_tickerTapeVisualizerFactory = tickerTapeVisualizerFactory;
			_audioPlayerFactory = audioPlayerFactory;
			_blurSliderFactory = blurSliderFactory;
			_bookFactory = bookFactory;
			_commonTemplateItemsFactory = commonTemplateItemsFactory;
			_movingClickableObjectsComponentDataFactory = movingClickableObjectsComponentDataFactory;
			_movingClickableObjectFactory = movingClickableObjectFactory;
			_movingClickableObjectsComponentFactory = movingClickableObjectsComponentFactory;
			_multipleChoiceComponentDataFactory = multipleChoiceComponentDataFactory;
			_dragAndDropComponentDataFactory = dragAndDropComponentDataFactory;
			_sentenceBuilderComponentDataFactory = sentenceBuilderComponentDataFactory;
			_multipleChoiceComponentFactory = multipleChoiceComponentFactory;
			_dragAndDropComponentFactory = dragAndDropComponentFactory;
			_sentenceBuilderComponentFactory = sentenceBuilderComponentFactory;
			_hiddenObjectDetectorFactory = hiddenObjectDetectorFactory;
			_hiddenObjectFactory = hiddenObjectFactory;
			_hiddenObjectScreenFactory = hiddenObjectScreenFactory;
		}

		/// <summary>
		/// The only step here is to give StateManager.WaitFor the media load from the
		/// "Component_ProgressTimer" set, so that media is brought in under a different media set
		/// from this activity.
		/// </summary>
		protected override void Init()
		{
			StateManager.WaitFor(AddMediaFromAnotherMediaSet("Component_ProgressTimer"));
		}

		/// <summary>
		/// Test_ properties return the current field value without a setter. Derived classes can
		/// read each field but cannot replace it, and they see whatever the field holds at that
		/// moment, including null.
		/// </summary>
		protected IGraphic Test_scrollGraphic1
		{
			get
			{
				return _scrollGraphic1;
			}
		}

		protected IGraphic Test_scrollGraphic2
		{
			get
			{
				return _scrollGraphic2;
			}
		}

		/// <summary>
		/// These expose the private sizing constants, so derived classes see the same values the
		/// scroll scene uses.
		/// </summary>
		protected double Test_SMALL_GRAPHIC_WIDTH
		{
			get
			{
				return SMALL_GRAPHIC_WIDTH;
			}
		}

		protected double Test_LARGE_GRAPHIC_WIDTH
		{
			get
			{
				return LARGE_GRAPHIC_WIDTH;
			}
		}

		protected double Test_SCROLL_PANE_WIDTH
		{
			get
			{
				return SCROLL_PANE_WIDTH;
			}
		}

		protected IVerticalScrollPane Test_scroll
		{
			get
			{
				return _scroll;
			}
		}

		protected ISelectableText Test_selText
		{
			get
			{
				return _selText;
			}
		}

		protected IParagraphWithBoxes Test_pgraphWBoxes
		{
			get
			{
				return _pgraphWBoxes;
			}
		}

		protected List<string> Test_answerStrings
		{
			get
			{
				return _answerStrings;
			}
		}

		protected List<IText> Test_answerList
		{
			get
			{
				return _answerList;
			}
		}

		protected IRectangleSprite Test_bg
		{
			get
			{
				return _bg;
			}
		}

		protected Answer Test_selectedAnswer
		{
			get
			{
				return _selectedAnswer;
			}
		}

		/// <summary>
		/// Multiple-correct scene members, exposed read-only in the same way as the others.
		/// </summary>
		protected IMultipleCorrect Test_multileCorrect {
			get {
				return _multipleCorrect;
			}
		}
		protected IRectangleSprite Test_bgRect {
			get {
				return _bgRect;
			}
		}
		protected IText Test_showTxt {
			get {
				return _showTxt;
			}
		}
		protected IText Test_playTxt {
			get {
				return _playTxt;
			}
		}
		protected IText Test_gradeTxt {
			get {
				return _gradeTxt;
			}
		}
		protected IText Test_resetTxt {
			get {
				return _resetTxt;
			}
		}
		/// <summary>
		/// The current question number of the multiple-correct scene.
		/// </summary>
		protected int Test_qnum {
			get {
				return _qnum;
			}
		}
		/// <summary>
		/// The blur-slider component, or null until it is set.
		/// </summary>
		protected IBlurSlider Test_blurSlider{
			get{
				return _blurSlider;
			}
		}
	}
}
