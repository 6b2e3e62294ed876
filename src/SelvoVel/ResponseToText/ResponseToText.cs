/*
 * Runs a timed reading-and-writing activity. The book's text scrolls on the left, and the student
 * types a response to a prompt in a text area on the right. The constructor loads the dataset and
 * book, builds empty containers and subscribes to pause events. The Intro state then builds, lays
 * out and restores the UI step by step, plays the guidance audio and finally starts three timers:
 * a per-tick countdown that can switch to the TwoMinuteWarning state, an autosave, and an end
 * timer that switches to the Timeout state. Text is kept in two dictionaries, _saveData (the
 * record for this dataset) and _finalSavedData (the top-level values), which LetsGo merges and
 * hands to SetSavedData after unhooking every handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTix;
using ValneRex.Factory;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.Enum;
using ValneRex.Framework.Book;
using ValneRex.Attributes;
using ValneRex.Static;
using ValneRex.Components;
using ValneRex.Primitives;
using ValneRex.Framework;
using ValneRex.Event;
using QuaviTix.DynamicDataPOCOs;

namespace SelvoVel.ResponseToText
{
    /// <summary>
    /// Each [State] method below is one state; StateManager.Interaction picks its current step,
    /// WaitFor hands over the audio to wait on, and the default case repeats the interaction so a
    /// state idles after its last step.
    /// </summary>
    [ActivityVisibility(ReleaseLevel.Alpha, ReleaseVisibility.Pilot)]
    [ProductFeature(Product.AC1)]
	// State				Needs				Transitions		
	// 1 Intro				Pause				Intro,2Minute
	// 2Notify				Pause				Timeout
	// 3 Timeout			ExitGame (Test)		END
	public class ResponseToText : Activity
	{
		// Constants
        private readonly Color PANE_COLOR = Colors.SteelBlue;
        /// <summary>
        /// Fill colour of the bar behind the pop-up's close button.
        /// </summary>
        private readonly Color POP_UP_ESCAPE = new Color(40,103,155);
        private const int ACTIVITY_WIDTH = 800;
        private const int ACTIVITY_HEIGHT = 600;
        private const int TITLE_MAX_SIZE = 100;
        //data batch variable names
        private string ALL_STUDENT_WRITINGS = "RTT_StudentWritings";
        /// <summary>
        /// Keys in _saveData and _finalSavedData; STUDENT_INPUT and INTERRUPTED_INPUTS get the
        /// input index appended, so the single text area is stored as StudentText0 and
        /// InterruptedWritings0.
        /// </summary>
        private string STUDENT_INPUT = "StudentText";
        private string TIME_LEFT = "TimeLeft";
        private string NUM_WORDS = "NumWords";
        private string PROMPT_TEXT = "PromptText";
        private string TIME_ELAPSED = "TimeElapsed";
        private string INTERRUPTED_INPUTS = "InterruptedWritings";
        private string BOOK_TITLE = "BookTitle";
        private string DATA_SET = "DataSet";
        private string DATE = "Date";
        /// <summary>
        /// Floor on the loaded time limit in Intro step 7: a stored TimeLeft of 200000 is raised to
        /// 300000 before the countdown starts.
        /// </summary>
        private int MINIMUM_RESUME_TIME = 300000;
        // 15 minute version
        private string ACTIVITY_TIME = "900000";
        /// <summary>
        /// Interval of the autosave timer; each tick only refreshes the in-memory dictionaries
        /// through SaveData, and they are handed to SetSavedData only in LetsGo.
        /// </summary>
        private int AUTOSAVE_INCREMENT=5000;
        // Declarative States
        protected const int IntroState = 1;
        /// <summary>
        /// State ids matched by the [State] attributes; DecrementTimeLeft and EndGame jump to them
        /// through StateManager.GoToState.
        /// </summary>
        protected const int TwoMinuteWarning = 2;
        protected const int TimeoutState = 3;

        // Constant UI text
        private string READY_TEXT = "Are you ready to send this to your teacher?";
        /// <summary>
        /// These labels are created as separate texts in Intro step 2 and reparented onto their
        /// buttons in step 3.
        /// </summary>
        private string YES_TEXT = "Yes, send to teacher";
        private string NO_TEXT = "No, keep working";
        private string DONE_TEXT = "Done";

		// Injected
        private readonly ResponseToTextDataPOCOs _data;
		/// <summary>
		/// Read only in LetsGo, to stamp the record with the short date pattern "d".
		/// </summary>
		private IDateTime _dateTime;
		/// <summary>
		/// Book chosen by the dataset's title and lexile level; the text boxes on its pages become
		/// the scroll pane's paragraphs, and its Title is saved in LetsGo.
		/// </summary>
		private IBookFrameworkModel _bookData;

		// The book background container
		private IGraphic _splashScreen;
		/// <summary>
		/// Root of the layout at ZIndex 14; DoneButtonPressed disables it while the pop-up is open,
		/// the pop-up's No and close buttons re-enable it, and LetsGo disposes it.
		/// </summary>
		private readonly IRectangleSprite _backgroundContainer;
		private IGraphic _backgroundWorksheet;
        private readonly IRectangleSprite _titleAreaContainer;

		// Title
		private IText _title;

		// Icon
		private IGraphic _bookIcon;

		// The left side of the book
		private IGraphic _leftHighlight;
		/// <summary>
		/// Left column; the scroll pane is parented to it in Intro step 2.
		/// </summary>
		private readonly IRectangleSprite _textAreaBoundingBox;

		// The pane 
		private readonly IVerticalScrollPane _scrollPane;
		private ISprite _scrollUpBtn;
		private ISprite _scrollDwnBtn;
		private IGraphic _bookTitleSymbol;
		/// <summary>
		/// One text per text box across all pages, in page order, filled in step 2 and styled and
		/// added to the pane in step 3.
		/// </summary>
		private List<IText> _bookParagraphs;
        private string _bookString;

		// Right side of the book
		private IGraphic _rightHighlight;
		/// <summary>
		/// Right column at y 103, just under the 100-tall title area; the prompt, the input
		/// rectangle and the Done bar are parented to it, so their locations are relative to it.
		/// </summary>
		private readonly IRectangleSprite _userInteractionBox;
		
		// The navbar buttons
		private IText _prompt;
        /// <summary>
        /// Kept so that SaveData can store the prompt under PromptText.
        /// </summary>
        private string _promptText;
        /// <summary>
        /// Rectangle sized in step 3 whose size and position are copied to the text area laid over
        /// it.
        /// </summary>
        private readonly IRectangleSprite _inputText;
        /// <summary>
        /// Index i of this list pairs with the key StudentText{i}; Intro step 2 adds exactly one
        /// area, and step 3 configures only index 0.
        /// </summary>
        private List<ITextArea> _userInputs = new List<ITextArea>();
        /// <summary>
        /// The record for this dataset; LetsGo stores it under the dataset key inside the
        /// RTT_StudentWritings JSON.
        /// </summary>
        private Dictionary<string, string> _saveData = new Dictionary<string, string>();
        /// <summary>
        /// Top-level values passed to SetSavedData: interrupted copies, TimeElapsed, TimeLeft and
        /// the JSON of all writings.
        /// </summary>
        private Dictionary<string, string> _finalSavedData = new Dictionary<string, string>();
        private List<IText> _supportTexts = new List<IText>();
        private int _numHelpTexts;
        /// <summary>
        /// Loop bound for key seeding and SaveEachInput; it must not exceed _userInputs.Count, or
        /// _userInputs[i] would be out of range.
        /// </summary>
        private int _numInputAreas;

		// Navbar buttons
        private readonly IRectangleSprite _doneButtonContainer;
        private IButtonSprite _doneButton;
        private IText _doneButtonText;

        // Pop up window
        private readonly IRectangleSprite _popUpEscapeContainer;
        /// <summary>
        /// Full-screen overlay at ZIndex 20, above the background (14) and title (15); its button
        /// holder and escape bar sit at 22 and 23.
        /// </summary>
        private readonly IRectangleSprite _popUp;
        private readonly IRectangleSprite _popUpButtonHolder;
        private IButtonSprite _closeButton;
        private IText _readyToSend;
        private IButtonSprite _yesButton;
        private IText _yesButtonText;
        private IButtonSprite _noButton;
        private IText _noButtonText;

        // Variable
        private string _passageType;
        private bool _typedText;
        /// <summary>
        /// 1 for grade 2 or below, otherwise 2.
        /// </summary>
        private int _readerLevel;
        /// <summary>
        /// Time limit in effect for this session after the floor is applied; together with
        /// _userTimeLeft it gives the time spent so far.
        /// </summary>
        private int _totalTime;
        /// <summary>
        /// Counts down by 1000 on each countdown tick and is saved as TimeLeft in LetsGo.
        /// </summary>
        private int _userTimeLeft;
        /// <summary>
        /// The three timers are created only in StartTimers (Intro step 7), so they are null before
        /// that step runs.
        /// </summary>
        private IActivityTimer _autoSave;
        private IActivityTimer _timer;
        private IActivityTimer _decrementTimeLeft;
        /// <summary>
        /// Set by YesButtonPressed or EndGame; once true, SaveEachInput clears the interrupted
        /// copies and the resume and exit-no handlers leave the text areas hidden.
        /// </summary>
        private bool _activityCompleted = false; 

		// Action
        public ResponseToText(ActivityDependencies dependencies, IDateTime dateTime,
            IVerticalScrollPaneFactory scrollpane, IRectangleFactory rectangleFactory, ITextAreaFactory textAreaFactory, IBookDynamicDataProvider bookData) : base(dependencies)
		{
            // The dataset is resolved first because its book title and lexile level choose which
            // book model GetBookData returns.
            var providerFactory = new ResponseToTextDataProvider(DynamicDataProvider);
            _data = providerFactory.GetDatasetData(DataSet);
			_dateTime = dateTime;
			_bookData = bookData.GetBookData(_data.BookTitle, _data.LexileLevel);

            //set up layout
            _backgroundContainer = rectangleFactory.Create(new Rect(0, 0, ACTIVITY_WIDTH, ACTIVITY_HEIGHT));
            // Containers are created empty here and parented, sized and filled in Intro steps 2
            // and 3.
            _backgroundContainer.ZIndex = 14;

            // Title strip across the full width and TITLE_MAX_SIZE tall, drawn above the
            // background at ZIndex 15.
            _titleAreaContainer = rectangleFactory.Create(new Rect(0, 0, ACTIVITY_WIDTH, TITLE_MAX_SIZE));
            _titleAreaContainer.ZIndex = 15;

            // Left column box, 435 by 555, starting at (5, 22).
            _textAreaBoundingBox = rectangleFactory.Create(new Rect(5, 22, 435, 555));
            _textAreaBoundingBox.ZIndex = 2;

            // Pane sized 428 by 478 to fit inside the left column box.
            _scrollPane = scrollpane.Create(428, 478);

            // Right column box, 324 by 474, starting at (462, 103).
            _userInteractionBox = rectangleFactory.Create(new Rect(462, 103, 324, 474));
            _userInteractionBox.ZIndex = 2;

            // Zero-sized placeholder; its real size and location are set in step 3 from the
            // prompt's position.
            _inputText = rectangleFactory.Create(new Rect(0, 0, 0, 0));
            _inputText.ZIndex = 2;

            // Zero-sized here; step 3 gives it the full box width and the Done button's height.
            _doneButtonContainer = rectangleFactory.Create(new Rect(0, 0, 0, 0));

            // Covers the whole activity so that, when visible and enabled, it sits over everything
            // beneath it.
            _popUp = rectangleFactory.Create(new Rect(0, 0, ACTIVITY_WIDTH, ACTIVITY_HEIGHT));
            _popUp.ZIndex = 20;

            // Zero-sized here; step 3 makes it 450 wide and half the pop-up's height, centred.
            _popUpButtonHolder = rectangleFactory.Create(new Rect(0, 0, 0, 0));
            _popUpButtonHolder.ZIndex = 22;

            _popUpEscapeContainer = rectangleFactory.Create(new Rect(0, 0, 0, 0));
            _popUpEscapeContainer.ZIndex = 23;

            //wire up events
            PauseManager.Paused += HandleTextAreasOnPause;
            // Pause and exit handlers stay subscribed for the activity's whole life and are
            // removed at the start of LetsGo.
            PauseManager.Resumed += HandleTextAreasOnResume;
            PauseScreen.ExitPressBegan += HandleExitPressed;
            PauseScreen.NoPressed += HandleExitNoPressed;
		}

		/// <summary>
		/// Expose the input list and pop-up buttons to subclasses such as tests.
		/// </summary>
		protected List<ITextArea> Test_UserInputs { get { return _userInputs; } }
        protected IButtonSprite Test_DoneButton { get { return _doneButton; } }
        protected IButtonSprite Test_YesButton { get { return _yesButton; } }
        protected IButtonSprite Test_NoButton { get { return _noButton; } }

		#region Intro
		[State(IntroState)]
		public void Intro_State()
		{
			// Step 2 creates the objects, step 3 lays them out, restores text and plays the
			// opening instructions, steps 4 to 6 guide the student, and step 7 starts the timed
			// writing.
			switch (StateManager.Interaction)
            {
                case 0:
                    // Only load the splash and the name audio here; step 1 shows them, so they are
                    // ready before display.
                    _splashScreen = InitializeGraphic("splash_screen");

                    // Init audio
                    _activityNameAudio = InitializeAudio("activity_name");
                    break;
                case 1:
                    _splashScreen.Width = ACTIVITY_WIDTH;
                    _splashScreen.Height = ACTIVITY_HEIGHT;
                    _splashScreen.Location = new Point(0, 0);
                    // ZIndex 1000 puts the splash above every other layer until it is disposed at
                    // the end of step 3.
                    _splashScreen.ZIndex = 1000;
                    StateManager.WaitFor(AudioManager.Play(_activityNameAudio));
                    break;
                case 2:
                    // Must match the one text area added further down in this step.
                    _numInputAreas = 1;
                    
                    // Seeds StudentText0 as empty and InterruptedWritings0 from the stored value
                    // of the same key, defaulting to empty; step 3 reads that entry to restore
                    // unfinished text.
                    for (int i = 0; i < _numInputAreas; i++)
                    {
                        if (!_saveData.ContainsKey(STUDENT_INPUT))
                            _saveData.Add(STUDENT_INPUT + i, "");
                        if (!_finalSavedData.ContainsKey(INTERRUPTED_INPUTS))
                            _finalSavedData.Add(INTERRUPTED_INPUTS + i, GetActivitySpecific(INTERRUPTED_INPUTS + i, ""));
                    }
                    // Gives the numeric fields a "0" default, so that a record exists for every
                    // field even before SaveData runs.
                    if (!_saveData.ContainsKey(NUM_WORDS))
                        _saveData.Add(NUM_WORDS, "0");
                    if (!_saveData.ContainsKey(PROMPT_TEXT))
                        _saveData.Add(PROMPT_TEXT, "");
                    if (!_saveData.ContainsKey(TIME_ELAPSED))
                        _saveData.Add(TIME_ELAPSED, "0");

                    // Example: grade 1 or 2 gives 1, and grade 3 gives 2.
                    _readerLevel = _data.GradeLevel <= 2 ? 1 : 2;

                    // Must be set before InitializeAudioFiles runs, because the think_about_ and
                    // review_ audio names end with it.
                    _passageType = _data.PassageType;

                    _backgroundWorksheet = InitializeGraphic("background");
                    _backgroundWorksheet.ChangeParentTo(_backgroundContainer);

                    _titleAreaContainer.ChangeParentTo(_backgroundContainer);
                    _title = InitializeText(_data.BookTitle, _titleAreaContainer);
                    _bookIcon = InitializeGraphic("book_icon", _titleAreaContainer);

                    _leftHighlight = InitializeGraphic("left_area_hi", _backgroundContainer);

                    _textAreaBoundingBox.ChangeParentTo(_backgroundContainer);

                    _bookTitleSymbol = InitializeGraphic("title_swirl");

                    _bookParagraphs = new List<IText>();
                    // Flattens every text box of every page into one paragraph list, preserving
                    // page order.
                    foreach (IPageFrameworkModel page in _bookData.Pages)
                    {
                        foreach (ITextBoxFrameworkModel text in page.Boxes)
                        {
                            _bookParagraphs.Add(InitializeText(text.GetText()));
                        }
                    }

                    // Created here and handed to the pane in step 3; LetsGo disposes them on their
                    // own, separately from the background container.
                    _scrollUpBtn = InitializeButtonSprite("scrollbar_arrow_up", null, "scrollbar_arrow_up");
                    _scrollDwnBtn = InitializeButtonSprite("scrollbar_arrow_down", null, "scrollbar_arrow_down");

                    _scrollPane.ChangeParentTo(_textAreaBoundingBox);

                    _rightHighlight = InitializeGraphic("right_area_hi", _backgroundContainer);

                    _userInteractionBox.ChangeParentTo(_backgroundContainer);

                    ////initialize prompt
                    _promptText = _data.PromptText;
                    _prompt = InitializeText(_promptText, _userInteractionBox);

                    _inputText.ChangeParentTo(_userInteractionBox);

                    // user input section
                    _userInputs.Add(InitializeTextArea());

                    ////initialize navbar buttons
                    _doneButtonContainer.ChangeParentTo(_userInteractionBox);
                    // The Done label is made unparented and attached to the button in step 3,
                    // after the button is resized.
                    _doneButton = InitializeButtonSprite("green_button", "green_button_highlighted", "green_button_depressed", _doneButtonContainer);
                    _doneButtonText = InitializeText(DONE_TEXT);

                    //pop up window
                    _popUp.SetColor(PANE_COLOR);

                    _popUpButtonHolder.ChangeParentTo(_popUp);
                    _popUpEscapeContainer.ChangeParentTo(_popUpButtonHolder);

                    _readyToSend = InitializeText(READY_TEXT, _popUpButtonHolder);
                    // The escape bar holds only the close button; it is parented to the button
                    // holder, so it moves with it.
                    _closeButton = InitializeButtonSprite("book_close", null, "book_close", _popUpEscapeContainer);
                    _yesButton = InitializeButtonSprite("green_button_long", "green_button_long_hi", "green_button_long_pressed", _popUpButtonHolder);
                    _yesButtonText = InitializeText(YES_TEXT);
                    _noButton = InitializeButtonSprite("red_button_long", "red_button_long_hi", "red_button_long_pressed", _popUpButtonHolder);
                    _noButtonText = InitializeText(NO_TEXT);

                    // Kept hidden and disabled until DoneButtonPressed finds words in every text
                    // area.
                    _popUp.Visible = false;
                    _popUp.Disable();

                    // Depends on _passageType, which is set a few lines above.
                    InitializeAudioFiles();
                    break;
                case 3:
                    // Buttons are scaled before any layout, because later locations are computed
                    // from their Width and Height.
                    ResizeButtons();

                    _backgroundWorksheet.Width = ACTIVITY_WIDTH;
                    _backgroundWorksheet.Height = ACTIVITY_HEIGHT;
                    _backgroundWorksheet.Location = Point.Origin;
                    _backgroundWorksheet.ZIndex = 14;

                    // Title Area
                    _bookIcon.Resize(0.7);
                    // Starts at font size 100 and fits the text to a 90-high box; if the title is
                    // then wider than 769 minus the icon width, it is narrowed and fitted again so
                    // that wrapping shrinks it further.
                    _title.FontSize = TITLE_MAX_SIZE;
                    _title.WordWrap = true;
                    _title.Height = 90;
                    _title.FitTextToHeight(90);

                    if (_title.Width > 769 - _bookIcon.Width)
                    {
                        _title.Width = 769 - _bookIcon.Width;
                    }
                    _title.FitTextToHeight(90);

                    // Centres the title and icon as a pair: a 500-wide title with a 100-wide icon
                    // gives (800 - 600) / 2 = 100, so the title sits at x 100 and the icon at x
                    // 600.
                    double titleOffset = (ACTIVITY_WIDTH - (_title.Width + _bookIcon.Width))/2;
                    _title.Location = new Point(titleOffset, 5);
                    _title.SetColor(Colors.Gold);
                    _title.BoldAllText();
                    _title.Center();

                    _bookIcon.Location = new Point(titleOffset+_title.Width, 0);

                    // Specific area
                    _leftHighlight.Location = new Point(0, 0);
                    // The highlights are full-screen overlays at ZIndex 20; they start hidden and
                    // are shown in steps 4 and 5 and by the audio callbacks.
                    _leftHighlight.Visible = false;
                    _leftHighlight.Width = ACTIVITY_WIDTH;
                    _leftHighlight.Height = ACTIVITY_HEIGHT;
                    _leftHighlight.ZIndex = 20;

                    // Scroll Pane
                    _scrollPane.SetButtonSprites(_scrollUpBtn, _scrollDwnBtn);
                    // The pane gets the buttons made in step 2 and its styling before any items
                    // are added.
                    _scrollPane.ScrollBarColor = Colors.LightGray;
                    _scrollPane.SetSliderPressedColor(Colors.Gray);
                    _scrollPane.SetSliderColor(new Color(175, 175, 175));
                    _scrollPane.SetSliderWidthOffset(10);
                    _scrollPane.Location = new Point(10, 80);
                    _scrollPane.PaneBackgroundColor = Colors.White;
                    _scrollPane.MaskColor = PANE_COLOR;
                    _scrollPane.ZIndex = 1;

                    // Title
                    IText bookTitle = InitializeText("\n" + _title.GetText());
                    // A copy of the displayed title with a leading newline, placed at the top of
                    // the pane above the swirl.
                    bookTitle.FontSize = 20;
                    bookTitle.FontFamily = FontFamily.BalooRegular;
                    bookTitle.WordWrap = true;
                    bookTitle.Center();

                    _scrollPane.AddCenteredItem(bookTitle);

                    // The swirl is scaled to 15 percent before it is centred under the title.
                    _bookTitleSymbol.Resize(.15);
                    _scrollPane.AddCenteredItem(_bookTitleSymbol);

                    // Add our text to the book
                    foreach (IText paragraph in _bookParagraphs)
                    {
                        paragraph.FontFamily = FontFamily.ComicSansRegular;
                        paragraph.FontSize = 20;
                        // Width leaves room for the scroll bar plus a 20 margin, so the wrapped
                        // text stays clear of the bar.
                        paragraph.Width = _scrollPane.Width - _scrollPane.GetScrollBarWidth() - 20;

                        _scrollPane.AddCenteredItem(paragraph);
                        // An empty text after each paragraph acts as a spacer between paragraphs.
                        _scrollPane.AddItem(InitializeText(""), 0, 0);
                    }


					// Right side
                    _rightHighlight.Location = new Point(0, 0);
                    _rightHighlight.Visible = false;
                    _rightHighlight.Width = ACTIVITY_WIDTH;
                    _rightHighlight.Height = ACTIVITY_HEIGHT;
                    _rightHighlight.ZIndex = 20;
					
					//set up user input Box
                    _userInteractionBox.SetColor(Colors.White);

                    // prompt section
                    _prompt.FontFamily = FontFamily.ComicSansRegular;
                    _prompt.FontSize = 18;
                    // The prompt is 23 narrower than the box and centred horizontally, 15 from its
                    // top.
                    _prompt.Width = _userInteractionBox.Width - 23;
                    _prompt.WordWrap = true;
                    _prompt.Location = new Point(_userInteractionBox.Width / 2 - _prompt.Width / 2, 15);

                    // input text box for user input
                    _inputText.Width = _userInteractionBox.Width - 30;
                    // The input rectangle sits 5 below the prompt, so a longer prompt pushes it
                    // down.
                    _inputText.Height = 298;
                    _inputText.Location = new Point((_userInteractionBox.Width - _inputText.Width)/2, 
                        _prompt.Y + _prompt.Height + 5);
                    _inputText.SetColor(Colors.White);

                    // user input area
                    _userInputs[0].StartText = "Click here to type";
                    // The text area is not parented to the box, so the box's X and Y are added to
                    // get absolute coordinates, plus 1 vertically.
                    _userInputs[0].Location = new Point((int)(_inputText.X + _userInteractionBox.X), (int)(_inputText.Y + _userInteractionBox.Y) + 1);
                    _userInputs[0].Width = _inputText.Width;
                    _userInputs[0].Height = _inputText.Height;
                    _userInputs[0].FontSize = 18;
                    _userInputs[0].BackgroundColor = Colors.White;
                    _userInputs[0].BorderColor = Colors.Gray;
                    _userInputs[0].ActiveTextColor = Colors.Black;
                    _userInputs[0].InactiveTextColor = Colors.Black;
                    _userInputs[0].FontFamily = FontFamily.ComicSansRegular;
                    _userInputs[0].BorderThickness = 1;
                    _userInputs[0].Capacity = 294;
                    // ZIndex 500 keeps the area above the background layers, which are at 20 or
                    // less.
                    _userInputs[0].ZIndex = 500;

                    // Restores text in two passes: first the interrupted copy, then the saved
                    // record for this dataset if one exists; when both exist, the saved record
                    // wins.
                    if (!_finalSavedData[INTERRUPTED_INPUTS + "0"].Equals(""))
                        _userInputs[0].Text = _finalSavedData[INTERRUPTED_INPUTS + "0"];

                    string allStudentData = GetActivitySpecific(ALL_STUDENT_WRITINGS, string.Empty);

                    if (allStudentData != string.Empty)
                    {
                        Dictionary<string, Dictionary<string, string>> allWritings = DynamicDataProvider.GetFromJson<Dictionary<string, Dictionary<string, string>>>(allStudentData);
                        // The record is keyed by Dataset.ToString(), the same key LetsGo writes
                        // under.
                        if(allWritings.ContainsKey(_data.Dataset.ToString()))
                        {
                            _userInputs[0].Text = allWritings[_data.Dataset.ToString()][STUDENT_INPUT + "0"];
                        }
                    }

                    //Done button
                    _doneButtonContainer.SetColor(new Color(200, 200, 200));
                    // The Done bar spans the box width at its bottom edge, as tall as the resized
                    // button.
                    _doneButtonContainer.Width = _userInteractionBox.Width;
                    _doneButtonContainer.Height = _doneButton.Height;
                    _doneButtonContainer.Location = new Point(0, _userInteractionBox.Height - _doneButtonContainer.Height);

                    // Centres the button in the bar, 2.5 from its top; its highlight and pressed
                    // images are scaled to 0.3 to match ResizeButtons.
                    _doneButton.Location = new Point(_doneButtonContainer.Width / 2 - _doneButton.Width / 2, 2.5);
                    _doneButton.ButtonDepressed.Resize(0.3);
                    _doneButton.ButtonHighlight.Resize(0.3);
                    _doneButtonText.ChangeParentTo(_doneButton);
                    _doneButtonText.FontFamily = FontFamily.ComicSansRegular;
                    _doneButtonText.FontSize = 20;
                    _doneButtonText.SetColor(Colors.White);
                    // Centres the label on the button and lifts it by 2.
                    _doneButtonText.Location = new Point(_doneButton.Width / 2 - _doneButtonText.Width / 2, _doneButton.Height/2 - _doneButtonText.Height/2 - 2);
					
                    // Attached here and removed in LetsGo.
                    _doneButton.Pressed += DoneButtonPressed;
                    _doneButton.Enable();

                    //pop up window
                    _popUp.Opacity = 0.95;
                    _popUpButtonHolder.Opacity = 1;

                    _popUpButtonHolder.SetColor(Colors.FloralWhite);
                    _popUpButtonHolder.Width = 450;
                    // Worked example: with a 600-high pop-up, the holder is 300 high at y 150, and
                    // 450 wide at x 175.
                    _popUpButtonHolder.Height = _popUp.Height * 0.5;
                    _popUpButtonHolder.Location = new Point(_popUp.Width / 2 - _popUpButtonHolder.Width / 2, _popUp.Height / 2 - _popUpButtonHolder.Height / 2);

                    _popUpEscapeContainer.Opacity = 1;
                    _popUpEscapeContainer.Width = _popUpButtonHolder.Width;
                    // The escape bar is as tall as the close button plus 2.5, and the ready text
                    // is placed 15 below it.
                    _popUpEscapeContainer.Height = _closeButton.Height + 2.5;
                    _popUpEscapeContainer.SetColor(POP_UP_ESCAPE);
                    _popUpEscapeContainer.Location = new Point(0, 0);

                    _readyToSend.FontSize = 25;
                    _readyToSend.FontFamily = FontFamily.ComicSansRegular;
                    _readyToSend.SetColor(Colors.Black);
                    _readyToSend.WordWrap = true;
                    _readyToSend.Width = 356;
                    // Centres the 356-wide text in the 450-wide holder at x 47.
                    _readyToSend.Location = new Point(_popUpButtonHolder.Width / 2 - _readyToSend.Width / 2, _popUpEscapeContainer.Height + 15);

                    _closeButton.ZIndex = 12;
                    _closeButton.Pressed += CloseButtonPressed;
                    _closeButton.Enable();
                    // Puts the close button at the top-right corner of the holder, 2 in from each
                    // edge.
                    _closeButton.Location = new Point(_popUpButtonHolder.Width - _closeButton.Width - 2, 2);

                    // The button was scaled to 0.4 by ResizeButtons and is then widened by 105;
                    // its pressed and highlight images get the same 0.4 scale and +105 width so
                    // that all three match.
                    _yesButton.Width = _yesButton.Width + 105;
                    _yesButton.ZIndex = 12;
                    _yesButton.Pressed += YesButtonPressed;
                    _yesButton.Enable();
                    _yesButton.Location = new Point(_readyToSend.X, _readyToSend.Y + _readyToSend.Height + 15);
                    _yesButton.ButtonDepressed.Resize(0.4);
                    _yesButton.ButtonDepressed.Width = _yesButton.ButtonDepressed.Width + 105;
                    _yesButton.ButtonHighlight.Resize(0.4);
                    _yesButton.ButtonHighlight.Width = _yesButton.ButtonHighlight.Width + 105;
                    _yesButtonText.ChangeParentTo(_yesButton);
                    _yesButtonText.FontFamily = FontFamily.ComicSansRegular;
                    _yesButtonText.FontSize = 25;
                    _yesButtonText.SetColor(Colors.White);
                    _yesButtonText.Location = new Point(20, _yesButton.Height / 2 - _yesButtonText.Height / 2 - 2);
                    // The labels stay hidden until DoneButtonPressed shows them along with the
                    // pop-up.
                    _yesButtonText.Visible = false;

                    _noButton.Width = _noButton.Width + 105;
                    _noButton.ZIndex = 12;
                    _noButton.Pressed += NoButtonPressed;
                    _noButton.Enable();
                    // The No button sits directly under Yes with a 5 gap, aligned to the same x.
                    _noButton.Location = new Point(_yesButton.X, _yesButton.Y + _yesButton.Height + 5);
                    _noButton.ButtonDepressed.Resize(0.4);
                    _noButton.ButtonDepressed.Width = _noButton.ButtonDepressed.Width + 105;
                    _noButton.ButtonHighlight.Resize(0.4);
                    _noButton.ButtonHighlight.Width = _noButton.ButtonHighlight.Width + 105;
                    _noButtonText.ChangeParentTo(_noButton);
                    _noButtonText.FontFamily = FontFamily.ComicSansRegular;
                    _noButtonText.FontSize = 25;
                    _noButtonText.SetColor(Colors.White);
                    _noButtonText.Location = new Point(20, _noButton.Height / 2 - _noButtonText.Height / 2 - 2);
                    _noButtonText.Visible = false;

                    // The splash was only needed until this layout finished.
                    _splashScreen.Dispose();

                    // Enable text areas right away only if they've been here before
                    if (!IsFirstTimeEver)
                    {
                        UserInput.Enable();

                        // Returning students can type during the instructions; first-time students
                        // wait for step 7.
                        foreach (ITextArea ta in _userInputs)
                        {
                            ta.Enable();
                        }
                    }


                    // Play read this together instruction
                    AudioSequence firstInstruction = InitializeAudioSequence(_thinkAboutAudio, _bookTitleAudio);
                    // The next step waits for this sequence to finish.
                    StateManager.WaitFor(AudioManager.Play(firstInstruction));

                    break;
                case 4:
                    // After the instructions are read it's time for the kids to read
                    StateManager.WaitFor(AudioManager.Play(_readInstructionsAudio));

					// Highlight bookspine
                    _rightHighlight.Visible = true;
                    // The right highlight stays up while the read instructions play and is cleared
                    // in step 5.
                    break;
                case 5:
                    // After the kids have read it's time to review
                    _rightHighlight.Visible = false;

                    // Only first-time students hear the review audio and see the left highlight.
                    if (IsFirstTimeEver)
                    {
                        StateManager.WaitFor(AudioManager.Play(_reviewBookAudio));
                        _leftHighlight.Visible = true;
                    }
                    
                    break;
                case 6:
                    // First-time students get the Done audio and a flashing button and label,
                    // which step 7 stops.
                    if (IsFirstTimeEver)
                    {
                        _leftHighlight.Visible = false;
 
                        StateManager.WaitFor(AudioManager.Play(_clickHereDoneAudio));

                        _doneButton.StartFlashing();
                        _doneButtonText.StartFlashing();
                    }

                    break;
                case 7:
                    if (IsFirstTimeEver)
                    {
                        _doneButton.StopFlashing();
                        _doneButtonText.StopFlashing();
                    }

                    // If the activity has a time limit that should be loaded. Set userTimeLeft to that value.
                    _totalTime = int.Parse(GetActivitySpecific(TIME_LEFT, ACTIVITY_TIME));
                    // A stored TimeLeft from an earlier session replaces the 900000 default and is
                    // then raised to at least MINIMUM_RESUME_TIME; int.Parse throws if the stored
                    // value is not an integer.
                    if (_totalTime < MINIMUM_RESUME_TIME)
                        _totalTime = MINIMUM_RESUME_TIME;
                    _userTimeLeft = _totalTime;

                    foreach (ITextArea ta in _userInputs)
                    {
                        ta.Enable();
                    }

                    // Timers start only after the time limit is known, because the end timer's
                    // interval is _totalTime.
                    StartTimers();
                    UserInput.Enable();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
		}
		#endregion

        #region TwoMinutes

        /// <summary>
        /// Plays the warning once at step 0 and then idles; the audio's start and stop handlers
        /// disable and re-enable the buttons.
        /// </summary>
        [State(TwoMinuteWarning)]
        public void TwoMinutes_State()
        {
            if (StateManager.Interaction == 0)
            {
                StateManager.WaitFor(AudioManager.Play(_twoMinutesAudio));
            }
            else
            {
                StateManager.RepeatInteraction();
            }
        }

        #endregion

        #region Time Over
        [State(TimeoutState)]
        public void Timeout_State()
        {
            switch (StateManager.Interaction)
            {
                // Hides the text, hides the nav bar and plays the times-up audio; the pop-up is
                // shown without its button holder, leaving just the tinted overlay.
                case 0:
                    foreach (ITextArea ta in _userInputs)
                    {
                        ta.Visible = false;
                    }

                    NavBar.DisableButton(NavBarButton.Help);
                    NavBar.LegacyHide();
                    StateManager.WaitFor(AudioManager.Play(_timesupAudio));
                    _popUp.Visible = true;
                    _popUpButtonHolder.Visible = false;
                    DisableButtons();
                    break;
                case 1:
                    // Runs after the times-up audio, ending the activity with the final save.
                    LetsGo();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

		/// <summary>
		/// Override the letsgo method to clean up.
		/// </summary>
		public override void LetsGo()
        {
            // Remove all event handlers before turning off the activity
            PauseManager.Paused -= HandleTextAreasOnPause;
            // Unsubscribes every handler added in the constructor, in Intro step 3 and in
            // InitializeAudioFiles, before teardown.
            PauseManager.Resumed -= HandleTextAreasOnResume;
            PauseScreen.ExitPressBegan -= HandleExitPressed;
            PauseScreen.NoPressed -= HandleExitNoPressed;
            _doneButton.Pressed -= DoneButtonPressed;
            _closeButton.Pressed -= CloseButtonPressed;
            _yesButton.Pressed -= YesButtonPressed;
            _noButton.Pressed -= NoButtonPressed;

            // These audio handlers were attached in InitializeAudioFiles.
            _tooFastAudio.Started -= TooFastAudioStarted;
            _tooFastAudio.Stopped -= TooFastAudioStopped;
            _moreWordsAudio.Started -= MoreWordsAudioStarted;
            _moreWordsAudio.Stopped -= MoreWordsAudioStopped;

            _twoMinutesAudio.Started -= TwoMinutesAudioStarted;
            _twoMinutesAudio.Stopped -= TwoMinutesAudioStopped;

            // Hide and disable the text areas
            foreach (ITextArea ta in _userInputs)
            {
                ta.Visible = false;
                ta.Disable();
            }

            // The timers exist only after StartTimers has run in Intro step 7.
            _autoSave.Dispose();
            _timer.Dispose();
            _decrementTimeLeft.Dispose();

            // The final SaveData refreshes the text, the word count and elapsed time, and sets the
            // interrupted copy to the text, or to empty if the activity is completed.
            SaveData();

            // Added only if absent, so a repeat call keeps the first values.
            if (!_saveData.ContainsKey(BOOK_TITLE)) _saveData.Add(BOOK_TITLE, _bookData.Title);
            if (!_saveData.ContainsKey(DATE)) _saveData.Add(DATE, _dateTime.Now.ToString("d"));

            // Read back in Intro step 7 as the next session's time limit, subject to the floor.
            if (!_finalSavedData.ContainsKey(TIME_LEFT)) _finalSavedData.Add(TIME_LEFT, _userTimeLeft.ToString());
            string allStudentData = GetActivitySpecific(ALL_STUDENT_WRITINGS, string.Empty);
            // Merges this dataset's record into the stored map: with no stored JSON a new map is
            // made; otherwise the entry is added or replaced. Example: a stored map with key "3"
            // and Dataset 5 ends up with both "3" and "5".
            if (allStudentData == string.Empty)
            {
                Dictionary<string, Dictionary<string,string>> newDataset = new Dictionary<string, Dictionary<string, string>>();
                newDataset.Add(_data.Dataset.ToString(), _saveData);
                allStudentData = DynamicDataProvider.GetJson(newDataset);

                if (!_finalSavedData.ContainsKey(ALL_STUDENT_WRITINGS)) _finalSavedData.Add(ALL_STUDENT_WRITINGS, allStudentData);
            }
            else
            {
                Dictionary<string, Dictionary<string,string>> allWritings = DynamicDataProvider.GetFromJson<Dictionary<string, Dictionary<string, string>>>(allStudentData);
                if (!allWritings.ContainsKey(_data.Dataset.ToString())) allWritings.Add(_data.Dataset.ToString(), _saveData);
                else allWritings[_data.Dataset.ToString()] = _saveData;

                allStudentData = DynamicDataProvider.GetJson(allWritings);
                if (!_finalSavedData.ContainsKey(ALL_STUDENT_WRITINGS)) _finalSavedData.Add(ALL_STUDENT_WRITINGS, allStudentData);
            }
            // Hands the merged values to SetSavedData, the point where the dictionaries leave this
            // class.
            SetSavedData(_finalSavedData);

            // Cleanup everything else
			_backgroundContainer.Dispose();

            _scrollDwnBtn.Dispose();
            _scrollUpBtn.Dispose();

			// The base LetsGo runs last, after saving and cleanup.
			base.LetsGo();
		}

        // A callback function that will save the data at every autoSave tick
        private void AutoSave(object sender, ActivityTimerEventArgs e)
        {
            // Runs every AUTOSAVE_INCREMENT until EndGame stops it or LetsGo disposes it.
            SaveData();
        }

        /// <summary>
        /// Updates the word count, prompt, elapsed time and every input in _saveData, and the
        /// elapsed time and interrupted copy in _finalSavedData.
        /// </summary>
        private void SaveData()
        {
            //how many words did the kid add
            int words = 0;
            // Split() with no arguments splits on whitespace, and empty pieces are dropped, so "
            // the cat " counts 2 words.
            foreach (ITextArea a in _userInputs)
            {
                words += a.Text.Split().Count(x => x.Length > 0);
            }

            SaveEachInput();
            _saveData[NUM_WORDS] = words.ToString();
            _saveData[PROMPT_TEXT] = _promptText;
            // Elapsed time is the stored base plus this session's use, recomputed from the stored
            // base on each call so that autosaves don't add up. Example: base 60000, total 900000
            // and 840000 left give 120000.
            _saveData[TIME_ELAPSED] = (int.Parse(GetActivitySpecific(TIME_ELAPSED, "0")) + _totalTime - _userTimeLeft).ToString();
            _finalSavedData[TIME_ELAPSED] = _saveData[TIME_ELAPSED];
        }

        /// <summary>
        /// Copies each area's text into the record; the interrupted copy mirrors the text until the
        /// activity is completed and is then emptied, so the next session doesn't restore it.
        /// </summary>
        private void SaveEachInput()
        {
            for (int i = 0; i < _numInputAreas; i++)
            {
                _saveData[STUDENT_INPUT + i] = _userInputs[i].Text;
                if (!_activityCompleted)
                {
                    _finalSavedData[INTERRUPTED_INPUTS + i] = _userInputs[i].Text;
                }
                else
                {
                    _finalSavedData[INTERRUPTED_INPUTS + i] = String.Empty;
                }
            }
        }

        //Can resize buttonSprites once we're on device, not in the editor.
        private void ResizeButtons()
        {
            // Scale factors for the buttons; the pressed and highlight images are scaled
            // separately in Intro step 3 to match.
            _noButton.Resize(0.4);
            _yesButton.Resize(0.4);
            _closeButton.Resize(0.5);
            _doneButton.Resize(0.3);
        }

        /// <summary>
        /// The countdown ticks every 1000, autosave every AUTOSAVE_INCREMENT, and the end timer
        /// fires after _totalTime.
        /// </summary>
        private void StartTimers()
        {
            _decrementTimeLeft = InitializeActivityTimer(1000, DecrementTimeLeft);
            _autoSave = InitializeActivityTimer(AUTOSAVE_INCREMENT, AutoSave);
            _timer = InitializeActivityTimer(_totalTime, EndGame, repeats: true);
            _decrementTimeLeft.Start();
            _autoSave.Start();
            _timer.Start();
        }

        private void DecrementTimeLeft(object sender, ActivityTimerEventArgs e)
        {
            _userTimeLeft -= 1000;
            // Starting from 900000, the countdown reaches 120000 after 780 ticks.
            if (_userTimeLeft == 120000)
            {
                StateManager.GoToState(TwoMinuteWarning);
            }
        }

        // A callback function for when the timer has gone off, autosaving should end also
        private void EndGame(object sender, ActivityTimerEventArgs e)
        {
            // The completed flag is set before the state changes, so later saves clear the
            // interrupted copies; autosave and countdown stop here, and all timers are disposed in
            // LetsGo.
            _activityCompleted = true;
            StateManager.GoToState(TimeoutState);
            _autoSave.Stop();
            _decrementTimeLeft.Stop();
        }

        // Methods for disabling and enabling buttons

        private void DisableButtons()
        {
            // Called while prompt audio plays, on timeout and after Yes; EnableButtons reverses it
            // when the write-more, too-fast and two-minute audio stops.
            _doneButton.Disable();
            _yesButton.Disable();
            _noButton.Disable();
            _closeButton.Disable();
        }

        private void EnableButtons()
        {
            _doneButton.Enable();
            _yesButton.Enable();
            _noButton.Enable();
            _closeButton.Enable();
        }

		#region Button Callbacks
        private void DoneButtonPressed(object sender, PressEventArgs e)
        {
            // If any area lacks words, plays the write-more audio, whose handlers lock the buttons
            // while it plays; otherwise saves, blocks the background, shows the pop-up and its
            // labels, and hides the text areas.
            bool allInputsHaveText = CheckInputsForText();

            if (allInputsHaveText == false)
            {
                AudioManager.Play(_moreWordsAudio);
            }
            else
            {
                SaveData();
                _backgroundContainer.Disable();
                _popUp.Visible = true;
                _yesButtonText.Visible = true;
                _noButtonText.Visible = true;

                foreach (ITextArea textArea in _userInputs)
                {
                    textArea.Disable();
                    textArea.Visible = false;
                }

                // The pop-up is enabled last, after the text areas under it are hidden and
                // disabled.
                _popUp.Enable();
            }
        }

        private bool CheckInputsForText()
        {
            
            // Marks an area true if it contains at least one non-empty word; the placeholder text
            // makes the check fail at once, and all areas must be marked. Whitespace-only text has
            // no words, so it returns false.
            bool[] userInputResults = new bool[_userInputs.Count];
            int userInputArrIterator = 0;
            foreach(ITextArea textArea in _userInputs)
            {
                string[] inputWordsArray = textArea.Text.Split();
                if (textArea.Text.Equals("Click here to type"))
                {
                    return false;
                }
                foreach (String userInputWord in inputWordsArray)
                {
                    if (userInputWord.Length > 0)
                    {
                        userInputResults[userInputArrIterator] = true;
                    }
                }
                userInputArrIterator++;
            }
            // All() over an empty array is true, so an empty input list would pass.
            if (userInputResults.All(x => x))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Undoes the Done pop-up: hides and disables it, then re-enables the background and text
        /// areas.
        /// </summary>
        private void NoButtonPressed(object sender, PressEventArgs e)
	    {
            _popUp.Visible = false;
            _popUp.Disable();
            _backgroundContainer.Enable();

            foreach (ITextArea textArea in _userInputs)
            {
                textArea.Enable();
                textArea.Visible = true;
            }
	    }

        private void YesButtonPressed(object sender, PressEventArgs e)
        {
            // Marking completion makes the final save clear the interrupted copy and keeps the
            // text areas hidden on resume.
            _activityCompleted = true;
            _popUpButtonHolder.Visible = false;
            // Removes the holder and locks the buttons, leaving the overlay; the nav bar's Return
            // button is enabled, flashed and shown, and the let's-go instruction plays.
            DisableButtons();
            NavBar.EnableButton(NavBarButton.Return);
            NavBar.StartFlashing(NavBarButton.Return);
            NavBar.LegacyShow();
            AudioManager.PlayInstruction(_letsgoAudio);
        }

        private void CloseButtonPressed(object sender, PressEventArgs e)
        {
            // Same result as the No button: the pop-up closes and writing can continue.
            _popUp.Visible = false;
            _popUp.Disable();
            _backgroundContainer.Enable();

            foreach (ITextArea textArea in _userInputs)
            {
                textArea.Enable();
                textArea.Visible = true;
            }
        }

		#endregion

        #region Audio Callbacks
        /// <summary>
        /// While the too-fast or write-more audio plays, the right highlight is shown and the
        /// buttons are locked; both are undone when the audio stops.
        /// </summary>
        private void TooFastAudioStarted(object sender, AudioEventArgs args)
	    {
            _rightHighlight.Visible = true;
            DisableButtons();
	    }

        private void TooFastAudioStopped(object sender, AudioEventArgs args)
        {
            _rightHighlight.Visible = false;
            EnableButtons();
        }

        private void MoreWordsAudioStarted(object sender, AudioEventArgs args)
        {
            _rightHighlight.Visible = true;
            DisableButtons();
        }

        private void MoreWordsAudioStopped(object sender, AudioEventArgs args)
        {
            _rightHighlight.Visible = false;
            EnableButtons();
        }

        private void TwoMinutesAudioStarted(object sender, AudioEventArgs e)
        {
            // Locks the buttons while the two-minute warning plays.
            DisableButtons();
        }

        private void TwoMinutesAudioStopped(object sender, AudioEventArgs e)
        {
            EnableButtons();
        }
        #endregion

        # region exit Callbacks

        private void HandleTextAreasOnPause(object sender, EventArgs e)
        {
            // Text areas are disabled during a pause so they can't be edited under the pause
            // screen.
            foreach (ITextArea ta in _userInputs)
            {
                ta.Disable();
            }
        }

        private void HandleTextAreasOnResume(object sender, EventArgs e)
        {
            // After completion, resuming leaves the text areas hidden and disabled.
            if (!_activityCompleted)
            {
                foreach (ITextArea ta in _userInputs)
                {
                    ta.Enable();
                    ta.Visible = true;
                }
            }
        }

        private void HandleExitPressed(object sender, PauseScreenClickedEventArgs e)
        {
            // Hides the text areas while the exit choice is shown on the pause screen.
            foreach (ITextArea ta in _userInputs)
            {
                ta.Disable();
                ta.Visible = false;
            }
        }

        private void HandleExitNoPressed(object sender, PauseScreenClickedEventArgs e)
        {
            // Declining to exit shows the text areas again, unless the activity is completed; this
            // handler only sets visibility.
            if (!_activityCompleted)
            {
                foreach (ITextArea ta in _userInputs)
                {
                    ta.Visible = true;
                }
            }
        }
        # endregion

        //initializes all the Audio files as variables.
        private void InitializeAudioFiles()
        {
            // Names for think_about_ and review_ depend on _passageType; the activity name audio
            // is loaded earlier, in Intro step 0.
            _thinkAboutAudio = InitializeAudio("think_about_" + _passageType);
            _bookTitleAudio = InitializeAudio("book_title");
            _readInstructionsAudio = InitializeAudio("read_instructions");
            _reviewBookAudio = InitializeAudio("review_" + _passageType);
            _clickHereDoneAudio = InitializeAudio("done_click_here");
            _letsgoAudio = InitializeAudio("letsgo");
            _tooFastAudio = InitializeAudio("time_left");
            // The Started and Stopped handlers attached here are removed in LetsGo.
            _tooFastAudio.Started += TooFastAudioStarted;
            _tooFastAudio.Stopped += TooFastAudioStopped;
            _moreWordsAudio = InitializeAudio("write_more");
            _moreWordsAudio.Started += MoreWordsAudioStarted;
            _moreWordsAudio.Stopped += MoreWordsAudioStopped;
            _timesupAudio = InitializeAudio("times_up");
            _twoMinutesAudio = InitializeAudio("two_minutes");
            _twoMinutesAudio.Started += TwoMinutesAudioStarted;
            _twoMinutesAudio.Stopped += TwoMinutesAudioStopped;
        }


        #region AudioFilesD
        /// <summary>
        /// Loaded in InitializeAudioFiles, except _activityNameAudio, which Intro step 0 loads.
        /// </summary>
        private IAudio _thinkAboutAudio;
        private IAudio _bookTitleAudio;
        private IAudio _readInstructionsAudio;
        private IAudio _reviewBookAudio;
        private IAudio _clickHereDoneAudio;
        private IAudio _letsgoAudio;
        private IAudio _tooFastAudio;
        private IAudio _moreWordsAudio;
        private IAudio _activityNameAudio;
        private IAudio _timesupAudio;
        private IAudio _twoMinutesAudio;
        #endregion
	}
}
