/*
 * Runs a guided tutorial for table-style reading questions as a state machine: each [State] method
 * switches on StateManager.Interaction, does one step per interaction, and falls to
 * RepeatInteraction after its last case. Splash and intro videos lead into a color question. The
 * learner is walked through three cells one at a time, with OnColorCellPressed advancing COLOR_1
 * to COLOR_4, then fills in the rest freely and submits with the ready button. OnReadyPressed
 * grades into CORRECT_STATE or INCORRECT_STATE, Move On retries from INCORRECT_STATE, and a
 * correct grade leads from the color question to the truck question and then to the outro. The
 * states share _question, _table, _paragraphText and _attempts, and the paragraph text is what
 * tells the two questions apart.
 */
using SelvoVel.ReadingAce.QuestionManagers;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Manager;
using ValneRex.Sprites;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelvoVel.TutorialSelectableTable
{
	[ActivityVisibility(ReleaseLevel.CurrentBriefsCore, ReleaseVisibility.Live)]
	public class TutorialSelectableTable : Activity
	{
		#region Constants
		/// <summary>
		/// Number of graded attempts up to which feedback still changes. Attempt 1 gets
		/// explanations and a Move On retry. Attempt 2 and later get the correct answers forced in.
		/// A correct grade after attempt 2 hides the finished mark and earns a red booster instead
		/// of blue or green.
		/// </summary>
		private const int MAX_ATTEMPTS = 2;
		/// <summary>
		/// In seconds; EnableUserInput multiplies these by 1000, giving 25 000 ms in COLOR_4_STATE
		/// and 60 000 ms in TRUCK_STATE.
		/// </summary>
		private const int MEDIUM_TIMEOUT = 25;
		private const int LONG_TIMEOUT = 60;

		/// <summary>
		/// IsOnColorQuestion compares the shown paragraph with this exact string to know the color
		/// question is active.
		/// </summary>
		private const string COLOR_TEXT     = "The primary colors are red, yellow, and blue.\n\nWarm colors are red, yellow, and orange.\n\nCool colors are blue, purple, and green.";
		private const string COLOR_QUESTION = "Click the boxes next to each color to show which kind of color it is. A color may be of more than one kind.";
		/// <summary>
		/// IsOnTruckQuestion compares the shown paragraph with this exact string, and TruckState
		/// shows it, which is what switches the activity over to the truck question.
		/// </summary>
		private const string TRUCK_TEXT     = "Trucks\n\nTrucks carry people and things. While some trucks can carry anything, other trucks are made to do one specific job.\n\nA moving truck helps people move to a new home. It carries boxes, clothes, and furniture. Some moving trucks help people move across the country. Other moving trucks help people move in the same town.\n\nA tow truck moves cars when they get stuck. It moves cars that are out of gas. It carries cars that have been damaged in an accident. It can take these broken cars to a repair shop.\n\nA fire truck carries firefighters to a fire. It has a loud siren to tell other cars and trucks to get out of its way. It carries ladders and hoses. It might even carry water to fight the fire.\n\nThese are not the only kinds of trucks. Trucks also move other things. They bring food to the store. They take mail from the post office. They take things to trains or airplanes. Look around where you live. What trucks do you see?";
		private const string TRUCK_QUESTION = "Complete the chart to show which kind of truck is described by each statement. Click the boxes next to each statement that matches the trucks in the top row.";

		/// <summary>
		/// State ids shared by the [State] attributes, every GoToState call, and the switches in
		/// OnReadyPressed, OnColorCellPressed, OnMoveOnButton and EnableUserInput.
		/// </summary>
		protected const int SPLASH_STATE                  = 1;
		protected const int INTRO_STATE                   = 2;
		protected const int COLOR_1_STATE                 = 3;
		protected const int COLOR_2_STATE                 = 4;
		protected const int COLOR_3_STATE                 = 5;
		protected const int COLOR_4_STATE                 = 6;
		protected const int TRUCK_STATE                   = 7;
		protected const int CORRECT_STATE                 = 8;
		protected const int INCORRECT_STATE               = 9;
		protected const int OUTRO_STATE                   = 10;
		#endregion Constants

		#region Sprites
		/// <summary>
		/// _popUp is the parent of _popUpText, _popUpButton and _popUpBlocker, all built in
		/// InitializePopUp; toggling _popUp.Visible shows or hides the whole reminder at once.
		/// </summary>
		private IRectangleSprite _popUp;
		private IRectangleSprite _popUpBlocker;
		private IText _paragraphText;
		private IText _popUpText;
		private IGraphic _scrollOverlay;
		private IButtonSprite _readyButton;
		private IButtonSprite _popUpButton;
		#endregion Sprites

		#region Components
		private IVerticalScrollPane _paragraphScrollPane;
		private IVerticalScrollPane _questionsScrollPane;
		#endregion Components

		#region Audios
		/// <summary>
		/// Twelve voice-over clips loaded as tableTutorial1 to tableTutorial12 in Color1State, so
		/// index i holds clip i+1; they are played in order across the COLOR_1 to COLOR_4 states,
		/// and every index is used.
		/// </summary>
		private readonly IAudio[] _tableTutorialAudios = new IAudio[12];
		private IAudio _chooseTheseAudio;
		private IAudio _clickCheckAudio;
		private IAudio _clickLetsGoAudio;
		private IAudio _clickMoveOnTryAgainAudio;
		private IAudio _explainChooseAllCorrectAudio;
		private IAudio _explainMarksAudio;
		private IAudio _explainScrollAudio;
		private IAudio _followDirectionsAudio;
		private IAudio _goodJobAudio;
		private IAudio _greatAudio;
		private IAudio _greatJobAudio;
		private IAudio _notQuiteCorrectAudio;
		private IAudio _notQuiteCorrectStillAudio;
		private IAudio _practiceAudio;
		private IAudio _practiceTimeoutAudio;
		private IAudio _rereadAndTryAgainAudio;
		private IAudio _thatsRightAudio;
		private IAudio _tableTutorialTimeoutAudio;

		private IAudio _clickSfx;
		private IAudio _correctSfx;
		private IAudio _incorrectSfx;
		#endregion Audios

		#region Animations
		private IAnimation _bannerAnim;
		#endregion Animations

		#region Videos
		private IVideo _splashVideo;
		private IVideo _introVideo;
		#endregion Videos

		#region Question and Helper Classes
		private ReadingAceQuestion _question;
		private ISelectableTable _table;
		/// <summary>
		/// Each explanation in IncorrectState plays at most once per run. These flags are never
		/// reset, so an explanation given during the color question is not repeated for the truck
		/// question.
		/// </summary>
		private bool _haveExplainedMark;
		private bool _haveExplainedScrolling;
		private bool _haveExplainedNotEnoughCorrects;
		/// <summary>
		/// Graded ready presses on the current question. Reset to 0 when free answering starts in
		/// COLOR_4_STATE and TRUCK_STATE. Incremented in OnReadyPressed before grading. Read by
		/// CorrectState, IncorrectState and the booster choice.
		/// </summary>
		private int _attempts;
		#endregion Question and Helper Classes

		#region Colors
		/// <summary>
		/// The color states switch cells between the neutral and highlight colors to point at parts
		/// of the table; PANE_COLOR is the background of every scroll pane.
		/// </summary>
		private static readonly Color CELL_NEUTRAL_COLOR = Colors.LightGray;
		private static readonly Color CELL_HIGHLIGHT_COLOR = new Color(255, 174, 127);
		private static readonly Color PANE_COLOR = new Color(211, 233, 240);
		#endregion Colors

		#region Factories
		private readonly IVerticalScrollPaneFactory _scrollFactory;
		private readonly ISelectableTableFactory _tableFactory;
		#endregion Factories

		/// <summary>
		/// The scroll factory is used by GetNewScrollPane, and the table factory is passed to the
		/// RAQ_Table questions built in IntroState and TruckState.
		/// </summary>
		public TutorialSelectableTable(ActivityDependencies dependencies, IVerticalScrollPaneFactory f1, ISelectableTableFactory f2) : base(dependencies)
		{
			_scrollFactory = f1;
			_tableFactory = f2;
		}

		#region Tests
		/// <summary>
		/// Read-only accessors that let a subclass inspect the panes, buttons and current question.
		/// </summary>
		protected IVerticalScrollPane test_paragraphScrollPane
		{
			get { return _paragraphScrollPane; }
		}

		protected IVerticalScrollPane test_questionsScrollPane
		{
			get { return _questionsScrollPane; }
		}

		protected IButtonSprite test_readyButton
		{
			get { return _readyButton; }
		}

		protected IButtonSprite test_popUpButton
		{
			get { return _popUpButton; }
		}

		protected ReadingAceQuestion test_question
		{
			get { return _question; }
		}
		#endregion Tests

		#region Questions
		/// <summary>
		/// Rows and columns of the color table; COLOR_ANSWERS is read row by row against these.
		/// </summary>
		private static readonly string[] COLOR_ROW_HEADERS = { "Red", "Purple", "Green", "Yellow", "Orange", "Blue" };
		private static readonly string[] COLOR_COL_HEADERS =
		{
		    "Primary",
		    "Warm",
		    "Cool"
		};

		/// <summary>
		/// Eighteen values, six rows of three in COLOR_COL_HEADERS order, laid out row by row as
		/// the truck table below shows. For example, the first row (true, true, false) marks Red as
		/// primary and warm, matching COLOR_TEXT.
		/// </summary>
		private static readonly bool[] COLOR_ANSWERS = { true, true, false, false, false, true, false, false, true, true, true, false, false, true, false, true, false, true };

		private static readonly string[] TRUCK_ROW_HEADERS = { "Takes cars to repair shop", "Has a loud siren", "Carries people and things", "Takes things to a new home" };
		private static readonly string[] TRUCK_COL_HEADERS = { "Moving Truck", "Tow Truck", "Fire Truck" };

		// 				Moving Truck	Tow Truck		Fire Truck
		// Takes cars	False			True			False
		// Siren		False			False			True
		// Everything	True			True			True
		// New home		True			False			False
		private static readonly bool[] TRUCK_ANSWERS = { false, true, false, false, false, true, true, true, true, true, false, false };
		#endregion Questions
		
		#region State Overrides
		/// <summary>
		/// Case 0 creates the splash video only if it does not exist yet. Case 1 plays it and loads
		/// the three sound effects used later by the button handlers and result states. Case 2
		/// moves on to the intro.
		/// </summary>
		[State(SPLASH_STATE)]
		public void SplashState()
		{
			switch (StateManager.Interaction)
			{
				// Initialization
				case 0:
				{
					DisableUserInput(true);
					_splashVideo = _splashVideo ?? InitializeVideo("splash", null, true);
					break;
				}
				// Play splash video
				case 1:
				{
					_splashVideo.Location = new Point(0, 0);
					StateManager.WaitFor(_splashVideo.Play());
					_clickSfx = InitializeAudio("clickSFX", AudioType.SFX, AudioRequirement.Required);
					_correctSfx = InitializeAudio("correctSFX", AudioType.SFX, AudioRequirement.Required);
					_incorrectSfx = InitializeAudio("incorrectSFX", AudioType.SFX, AudioRequirement.Required);
					break;
				}
				// Go to intro state
				case 2:
				{
					StateManager.GoToState(INTRO_STATE);
					break;
				}
				default:
				{
					StateManager.RepeatInteraction();
					break;
				}
			}
		}

		/// <summary>
		/// Disposes the splash video and plays the intro, then builds the color question: fresh
		/// scroll panes, the paragraph on the left and the question's container on the right.
		/// Positioning and Layout happen in case 3, in the interaction after the WaitFor on the
		/// question's Download.
		/// </summary>
		[State(INTRO_STATE)]
		public void IntroState()
		{
			switch (StateManager.Interaction)
			{
				// Initialization
				case 0:
				{
					DisableUserInput(true);
					_splashVideo.SafeDispose();
					_splashVideo = null;
					_introVideo = _introVideo ?? InitializeVideo("intro", null, true);
					break;
				}
				// Play intro video
				case 1:
				{
					_introVideo.Location = new Point(0, 0);
					StateManager.WaitFor(_introVideo.Play());
					break;
				}
				// Initialize scroll panes, question, and answers
				case 2:
				{
					// GetNewScrollPane disposes the pane passed in, so assigning the result back
					// replaces the earlier pane.
					_paragraphScrollPane = GetNewScrollPane(350, 450, _paragraphScrollPane);
					_questionsScrollPane = GetNewScrollPane(350, 450, _questionsScrollPane);
					//ScrollOverlay mostly acts to block clicks from going to the question while its on the screen
					_scrollOverlay = _scrollOverlay ?? InitializeGraphic("scroll_overlay", hide: true);

					_question = new RAQ_Table(MediaSet, Factory, _tableFactory, COLOR_QUESTION, COLOR_ROW_HEADERS, COLOR_COL_HEADERS, COLOR_ANSWERS, 36);
					StateManager.WaitFor(_question.Download());
					_paragraphText = _paragraphText ?? InitializeText(COLOR_TEXT);
					_paragraphText.PassthroughEvents = true;
					_paragraphText.FontFamily = FontFamily.LatoRegular;
					_paragraphText.FontSize = 20;
					AddItemToPane(_paragraphScrollPane, _paragraphText, 5, 40);
					AddItemToPane(_questionsScrollPane, _question.ContainerSprite, 5, 5);

					// The color states index _table directly; GetCurrentTable returns null if
					// _question is not a RAQ_Table.
					_table = GetCurrentTable();

					_readyButton = _readyButton ?? InitializeButtonSprite("ready", null, "ready_highlight");
					// Removing the handler before adding it keeps a re-entered intro from
					// subscribing OnReadyPressed twice.
					_readyButton.Pressed -= OnReadyPressed;
					_readyButton.Pressed += OnReadyPressed;
					_readyButton.Enable();

					InitializePopUp();
					break;
				}
				// Position elements on screen
				case 3:
				{
					_introVideo.Visible = false;
					_paragraphScrollPane.Location = new Point(30, 51);
					_questionsScrollPane.Location = new Point(419, 51);
					_question.Layout();
					_scrollOverlay.Location = new Point(0, 0);
					_readyButton.Location = new Point(375, 500);
					_readyButton.Resize(50, 50);
					// The ready button stays hidden through the guided steps and is shown in
					// Color4State.
					_readyButton.Visible = false;
					break;
				}
				// Go to first state
				case 4:
				{
					StateManager.GoToState(COLOR_1_STATE);
					break;
				}
				default:
				{
					StateManager.RepeatInteraction();
					break;
				}
			}
		}

		/// <summary>
		/// Narrates the table's parts by recoloring them in turn: all selectable cells, then the
		/// row labels except RowLabels[0], then the column labels, then RowLabels[1]. The last case
		/// leaves only SelectableCells[0] enabled and hooked to OnColorCellPressed. The state
		/// advances only when that cell is pressed.
		/// </summary>
		[State(COLOR_1_STATE)]
		public void Color1State()
		{
			switch (StateManager.Interaction)
			{
				// Initialization
				case 0:
				{
					DisableUserInput(true);
					// All twelve clips are loaded here so the later color states can play them by
					// index without loading anything.
					for (int i = 0; i < _tableTutorialAudios.Length; ++i)
					{
						_tableTutorialAudios[i] = InitializeAudio("tableTutorial" + (i+1), AudioType.VO, AudioRequirement.Required);
					}
					break;
				}
				// Audio 1 and 2
				case 1:
				{
					WaitForAudio(_tableTutorialAudios[0], _tableTutorialAudios[1]);
					break;
				}
				// Audio 3
				case 2:
				{
					_table.SelectableCells.ForEach(x => x.SetCellColor(CELL_HIGHLIGHT_COLOR));
					WaitForAudio(_tableTutorialAudios[2]);
					break;
				}
				// Audio 4
				case 3:
				{
					_table.SelectableCells.ForEach(x => x.SetCellColor(CELL_NEUTRAL_COLOR));
					_table.RowLabels.ForEach(x => x.SetCellColor(CELL_HIGHLIGHT_COLOR));
					_table.RowLabels[0].SetCellColor(CELL_NEUTRAL_COLOR);
					WaitForAudio(_tableTutorialAudios[3]);
					break;
				}
				// Highlight column labels
				case 4:
				{
					_table.RowLabels.ForEach(x => x.SetCellColor(CELL_NEUTRAL_COLOR));
					_table.ColumnLabels.ForEach(x => x.SetCellColor(CELL_HIGHLIGHT_COLOR));
					StateManager.WaitFor(Delay(1500));
					break;
				}
				// Audio 5
				case 5:
				{
					_table.ColumnLabels.ForEach(x => x.SetCellColor(CELL_NEUTRAL_COLOR));
					WaitForAudio(_tableTutorialAudios[4]);
					break;
				}
				// Audio 6
				case 6:
				{
					WaitForAudio(_tableTutorialAudios[5]);
					break;
				}
				// Audio 7
				case 7:
				{
					_table.RowLabels[1].SetCellColor(CELL_HIGHLIGHT_COLOR);
					WaitForInstruction(_tableTutorialAudios[6]);
					break;
				}
				// Enable red primary cell
				case 8:
				{
					// Disabling every cell first makes the highlighted cell the only one the
					// learner can press.
					_table.DisableSelectableCells();
					_table.SelectableCells[0].SetCellColor(CELL_HIGHLIGHT_COLOR);
					_table.SelectableCells[0].Enable(false);
					// OnColorCellPressed unsubscribes itself from the sender, so each guided cell
					// advances the state only once.
					_table.SelectableCells[0].CellPressed += OnColorCellPressed;
					EnableUserInput();
					break;
				}
				// fail
				default:
				{
					StateManager.RepeatInteraction();
					break;
				}
			}
		}

		/// <summary>
		/// Runs after SelectableCells[0] was pressed. It praises the learner, plays clip 8, and
		/// repeats the single-cell pattern with SelectableCells[1]. RowLabels[1], highlighted in
		/// COLOR_1_STATE, stays highlighted until Color3State.
		/// </summary>
		[State(COLOR_2_STATE)]
		public void Color2State()
		{
			switch (StateManager.Interaction)
			{
				// Red primary was pressed
				case 0:
				{
					DisableUserInput(true);
					_greatAudio = _greatAudio ?? InitializeAudio("great", AudioType.VO, AudioRequirement.Required);
					_table.SelectableCells[0].SetCellColor(CELL_NEUTRAL_COLOR);
					break;
				}
				// Wait for great
				case 1:
				{
					WaitForAudio(_greatAudio);
					break;
				}
				// Wait for next instruction
				case 2:
				{
					WaitForInstruction(_tableTutorialAudios[7]);
					break;
				}
				// Enable warm primary cell
				case 3:
				{
					_table.DisableSelectableCells();
					_table.SelectableCells[1].SetCellColor(CELL_HIGHLIGHT_COLOR);
					_table.SelectableCells[1].Enable(false);
					_table.SelectableCells[1].CellPressed += OnColorCellPressed;
					EnableUserInput();
					break;
				}
				default:
				{
					StateManager.RepeatInteraction();
					break;
				}
			}
		}

		/// <summary>
		/// Clears the previous cell's highlight and moves the row highlight from RowLabels[1] to
		/// RowLabels[2]. It then opens only SelectableCells[5] for the third guided press.
		/// </summary>
		[State(COLOR_3_STATE)]
		public void Color3State()
		{
			switch (StateManager.Interaction)
			{
				// Warm primary was pressed
				case 0:
				{
					DisableUserInput(true);
					_table.SelectableCells[1].SetCellColor(CELL_NEUTRAL_COLOR);
					break;
				}
				// Wait for next instruction
				case 1:
				{
					WaitForAudio(_tableTutorialAudios[8]);
					break;
				}
				// Wait for next instruction
				case 2:
				{
					_table.RowLabels[1].SetCellColor(CELL_NEUTRAL_COLOR);
					_table.RowLabels[2].SetCellColor(CELL_HIGHLIGHT_COLOR);
					WaitForInstruction(_tableTutorialAudios[9]);
					break;
				}
				// Enable blue primary cell
				case 3:
				{
					_table.DisableSelectableCells();
					_table.SelectableCells[5].SetCellColor(CELL_HIGHLIGHT_COLOR);
					_table.SelectableCells[5].Enable(false);
					_table.SelectableCells[5].CellPressed += OnColorCellPressed;
					EnableUserInput();
					break;
				}
				// fail
				default:
				{
					StateManager.RepeatInteraction();
					break;
				}
			}
		}

		/// <summary>
		/// Ends the guided part. The timeout and follow-directions clips are loaded here because,
		/// from this state on, OnReadyPressed and OnMoveOnButton may play or register them.
		/// </summary>
		[State(COLOR_4_STATE)]
		public void Color4State()
		{
			switch (StateManager.Interaction)
			{
				// Blue primary was pressed
				case 0:
				{
					DisableUserInput(true);
					_tableTutorialTimeoutAudio = _tableTutorialTimeoutAudio ?? InitializeAudio("tableTutorialTimeout", AudioType.VO, AudioRequirement.Required);
					_followDirectionsAudio = _followDirectionsAudio ?? InitializeAudio("followDirections", AudioType.VO, AudioRequirement.Required);
					_table.RowLabels[2].SetCellColor(CELL_NEUTRAL_COLOR);
					_table.SelectableCells[5].SetCellColor(CELL_NEUTRAL_COLOR);
					break;
				}
				// Do more good color tutorial
				case 1:
				{
					_attempts = 0;
					_readyButton.Visible = true;
					_table.DisableSelectableCells();
					// Only unselected cells are enabled, so the three cells chosen during the
					// guided steps stay fixed while the learner fills in the rest.
					_table.SelectableCells.Where(x => !x.IsSelected()).ToList().ForEach(x => x.Enable(false));
					EnableUserInput();
					WaitForAudio(_tableTutorialAudios[10], _tableTutorialAudios[11]);
					// Registers the timeout clip as the current instruction; OnMoveOnButton
					// registers the same clip when the color question is retried.
					AudioManager.SetLastInstruction(_tableTutorialTimeoutAudio);
					break;
				}
				default:
				{
					StateManager.RepeatInteraction();
					break;
				}
			}
		}

		/// <summary>
		/// Builds the truck question the way IntroState built the color one and resets _attempts.
		/// _paragraphText is created anew rather than reused, which makes IsOnTruckQuestion true
		/// from here on. The ready button stays hidden until the practice prompt has been waited
		/// for, and is shown in case 2.
		/// </summary>
		[State(TRUCK_STATE)]
		public void TruckState()
		{
			switch (StateManager.Interaction)
			{
				// Initialization
				case 0:
				{
					DisableUserInput(true);
					_attempts = 0;

					_paragraphScrollPane = GetNewScrollPane(350, 450, _paragraphScrollPane);
					_questionsScrollPane = GetNewScrollPane(350, 450, _questionsScrollPane);

					_question = new RAQ_Table(MediaSet, Factory, _tableFactory, TRUCK_QUESTION, TRUCK_ROW_HEADERS, TRUCK_COL_HEADERS, TRUCK_ANSWERS, 75);
					StateManager.WaitFor(_question.Download());
					_paragraphText = InitializeText(TRUCK_TEXT);
					_paragraphText.PassthroughEvents = true;
					_paragraphText.FontFamily = FontFamily.LatoRegular;
					_paragraphText.FontSize = 20;
					AddItemToPane(_paragraphScrollPane, _paragraphText, 5, 40);
					// The default padding of 40 is used here, while IntroState passes 5 for the
					// color question's container.
					AddItemToPane(_questionsScrollPane, _question.ContainerSprite);

					_table = GetCurrentTable();

					_practiceAudio = _practiceAudio ?? InitializeAudio("practice", AudioType.VO, AudioRequirement.Required);
					_practiceTimeoutAudio = _practiceTimeoutAudio ?? InitializeAudio("practiceTimeout", AudioType.VO, AudioRequirement.Required);
					_readyButton.Visible = false;
					HideMoveOn();
					break;
				}
				// Position elements and set timeout
				case 1:
				{
					_paragraphScrollPane.Location = new Point(30, 51);
					_questionsScrollPane.Location = new Point(419, 51);
					_question.Layout();
					WaitForAudio(_practiceAudio);
					AudioManager.SetLastInstruction(_practiceTimeoutAudio);
					break;
				}
				//Make ready button visible once prompts are done
				case 2:
				{
					_readyButton.Visible = true;
					EnableUserInput();
					break;
				}
				default:
				{
					StateManager.RepeatInteraction();
					break;
				}
			}
		}

		/// <summary>
		/// The praise depends on _attempts. On 1, the banner plays at triple speed with the
		/// great-job clip. On 2, the good-job clip plays. Any other count gets the thats-right
		/// clip. For example, a correct grade on attempt 3, after the answers were forced, takes
		/// the default branch and also hides FinishedMark. Case 2 picks the next state from the
		/// paragraph text and throws if the text matches neither question.
		/// </summary>
		[State(CORRECT_STATE)]
		public void CorrectState()
		{
			int attempt = StateManager.Interaction;
			switch (attempt)
			{
				// Initialization
				case 0:
				{
					DisableUserInput(true);
					_greatJobAudio = _greatJobAudio ?? InitializeAudio("greatJob", AudioType.VO, AudioRequirement.Required);
					_goodJobAudio = _goodJobAudio ?? InitializeAudio("goodJob", AudioType.VO, AudioRequirement.Required);
					_thatsRightAudio = _thatsRightAudio ?? InitializeAudio("thatsRight", AudioType.VO, AudioRequirement.Required);
					_bannerAnim = _bannerAnim ?? InitializeAnimation("plane_banner");
					_readyButton.Visible = false;
					HideMoveOn();
					break;
				}
				// Reward player, show correct answer
				case 1:
				{
					switch (_attempts)
					{
						case 1:
						{
							_bannerAnim.Location = new Point(0, 0);
							_bannerAnim.SpeedRatio = 3;
							StateManager.WaitFor(_bannerAnim.Play(true));
							WaitForAudio(_greatJobAudio);
							break;
						}
						case 2:
						{
							WaitForAudio(_goodJobAudio);
							break;
						}
						default:
						{
							WaitForAudio(_thatsRightAudio);
							break;
						}
					}
					AudioManager.PlaySfx(_correctSfx);
					_question.ShowCorrectAnswers();
					//Don't give more than one check mark for each question
					if (_attempts > MAX_ATTEMPTS)
					{
						_question.FinishedMark.Visible = false;
					}
					break;
				}
				// Go to the next question, or to the outro after the last one
				case 2:
				{
					// The color question always leads to the truck question, and the truck
					// question to the outro.
					if (IsOnColorQuestion())
					{
						StateManager.GoToState(TRUCK_STATE);
					}
					else if (IsOnTruckQuestion())
					{
						StateManager.GoToState(OUTRO_STATE);
					}
					else { throw new Exception("Reached the correct state on neither the color question nor the truck question, which should be impossible"); }
					break;
				}
				default:
				{
					StateManager.RepeatInteraction();
					break;
				}
			}
		}

		/// <summary>
		/// Below MAX_ATTEMPTS, it plays whichever explanations are still due, then offers Move On,
		/// whose handler keeps the state here and re-enables the question. At MAX_ATTEMPTS or more,
		/// it narrates and forces the correct answers, then re-enables the question and the ready
		/// button, so the next ready press is graded again from this state.
		/// </summary>
		[State(INCORRECT_STATE)]
		public void IncorrectState()
		{
			switch (StateManager.Interaction)
			{
				// Initialization
				case 0:
				{
					DisableUserInput(true);
					_notQuiteCorrectAudio = _notQuiteCorrectAudio ?? InitializeAudio("notQuiteCorrect", AudioType.VO, AudioRequirement.Required);
					_notQuiteCorrectStillAudio = _notQuiteCorrectStillAudio ?? InitializeAudio("notQuiteCorrectStill", AudioType.VO, AudioRequirement.Required);
					_explainMarksAudio = _explainMarksAudio ?? InitializeAudio("explainMarks", AudioType.VO, AudioRequirement.Required);
					_explainScrollAudio = _explainScrollAudio ?? InitializeAudio("explainScroll", AudioType.VO, AudioRequirement.Required);
					_explainChooseAllCorrectAudio = _explainChooseAllCorrectAudio ?? InitializeAudio("explainChooseAllCorrect", AudioType.VO, AudioRequirement.Required);
					_chooseTheseAudio = _chooseTheseAudio ?? InitializeAudio("chooseThese", AudioType.VO, AudioRequirement.Required);
					_clickCheckAudio = _clickCheckAudio ?? InitializeAudio("clickCheck", AudioType.VO, AudioRequirement.Required);
					_rereadAndTryAgainAudio = _rereadAndTryAgainAudio ?? InitializeAudio("rereadAndTryAgain", AudioType.VO, AudioRequirement.Required);
					_rereadAndTryAgainAudio = _rereadAndTryAgainAudio ?? InitializeAudio("rereadAndTryAgain", AudioType.VO, AudioRequirement.Required);
					_clickMoveOnTryAgainAudio = _clickMoveOnTryAgainAudio ?? InitializeAudio("clickMoveOnTryAgain", AudioType.VO, AudioRequirement.Required);
					_readyButton.Visible = false;
					HideMoveOn();
					break;
				}
				// Play NotQuiteCorrect
				case 1:
				{
					// Attempt 1 gets the first not-quite-correct clip; every later wrong attempt
					// gets the still-not-correct one.
					WaitForAudio(_attempts == 1 ? _notQuiteCorrectAudio : _notQuiteCorrectStillAudio);
					AudioManager.PlaySfx(_incorrectSfx);
					_question.Disable(); // Prevent the user from moving anything around while we hide
					break;
				}
				// On the first attempt, prompt the user
				// On later attempts, check all correct answers
				case 2:
				{
					if (_attempts < MAX_ATTEMPTS)
					{
						List<IAudio> instructions = new List<IAudio>();

						// Each explanation is added only while its flag is false, and the flag is
						// set as soon as the clip is queued.
						if (!_haveExplainedMark)
						{
							instructions.Add(_explainMarksAudio);
							_haveExplainedMark = true;
						}

						// The scroll explanation is due only when the question pane shows a
						// scrollbar. Otherwise its flag stays false, so the clip can still play on
						// a later wrong attempt or on the truck question.
						if (!_haveExplainedScrolling && _questionsScrollPane.IsScrollbarVisible)
						{
							instructions.Add(_explainScrollAudio);
							_haveExplainedScrolling = true;
						}

						if (!_haveExplainedNotEnoughCorrects && _question.HasOnlyButNotEnoughCorrect())
						{
							instructions.Add(_explainChooseAllCorrectAudio);
							_haveExplainedNotEnoughCorrects = true;
						}
						
						WaitForAudio(instructions.ToArray());
						EnableUserInput();
					}
					else
					{
						// From attempt 2 on, the learner is not asked to retry; the correct
						// answers are filled in while the clips play.
						WaitForInstruction(_chooseTheseAudio, _clickCheckAudio);
						_question.ForceCorrectAnswers();
					}
					break;
				}
				// On the first attempt, show the move on button and allow user input/timeout
				// On later attempts, let the user review the answers and press ready
				case 3:
				{
					if (_attempts < MAX_ATTEMPTS)
					{
						WaitForInstruction(_clickMoveOnTryAgainAudio);
						ShowMoveOn();
					}
					// Allow the user to look around at the information we gave them
					else
					{
						_question.Enable();
						_readyButton.Visible = true;
					}
					// Both branches end with the default timeout, because EnableUserInput
					// lengthens it only in TRUCK_STATE and COLOR_4_STATE.
					EnableUserInput();
					break;
				}
				default:
				{
					StateManager.RepeatInteraction();
					break;
				}
			}
		}

		/// <summary>
		/// Locks the question, hides the ready and Move On controls, and enables the Lets Go
		/// button, whose override disposes the question and detaches the ready handler.
		/// </summary>
		[State(OUTRO_STATE)]
		public void OutroState()
		{
			switch(StateManager.Interaction)
			{
				// Initialization
				case 0:
				{
					DisableUserInput(true);
					_clickLetsGoAudio = _clickLetsGoAudio ?? InitializeAudio("clickLetsGo", AudioType.VO, AudioRequirement.Required);
					_question.Disable();
					_readyButton.Visible = false;
					HideMoveOn();
					break;
				}
				// Instructions
				case 1:
				{
					WaitForInstruction(_clickLetsGoAudio);
					NavBar.EnableButton(NavBarButton.LetsGo);
					NavBar.LegacyShow();
					break;
				}
				case 2:
				{
					EnableUserInput();
					break;
				}
				default:
				{
					StateManager.RepeatInteraction();
					break;
				}
			}
		}
		#endregion State Overrides

		#region Main Button Logic
		/// <summary>
		/// Only COLOR_4_STATE, TRUCK_STATE and INCORRECT_STATE accept a ready press; any other
		/// state only logs an error. An answer that is neither answered nor Finished shows the
		/// popup instead of grading. When HasAllAnswersSelected is true, the follow-directions clip
		/// plays and the selections are cleared without counting an attempt. Otherwise _attempts is
		/// incremented, and a correct, unfinished response earns a booster: Blue on press 1, Green
		/// on press 2, Red on press 3 or later.
		/// </summary>
		private void OnReadyPressed (object sender, PressEventArgs e)
		{
			AudioManager.PlaySfx(_clickSfx);
			switch (StateManager.State)
			{
				case TRUCK_STATE:
				case COLOR_4_STATE:
				case INCORRECT_STATE:
				{
					if (_question.IsAnswered() || _question.Finished)
					{
						// We didn't have enough corrects or incorrects selected, and we want to let them try again
						if (_question.HasAllAnswersSelected())
						{
							AudioManager.Play(_followDirectionsAudio);
							_question.ResetSelections();
						}
						else
						{
							// We reached this point, the user pressed the button, and we're willing to let them try
							// Count an attempt
							++_attempts;

							// Give them booster hats if they got it right
							if (_question.IsResponseCorrect() && !_question.Finished)
							{
								// First time correct, give a blue
								// Second time correct, give a green
								// Third time correct, give a red
								RewardManager.AddBoosterBit( _attempts == 1 ? BoosterBitColor.Blue :
									_attempts <= MAX_ATTEMPTS ? BoosterBitColor.Green :
									BoosterBitColor.Red);
							}

							// Grading runs after the attempt is counted, so the result states see
							// the new count. For example, a correct second press reaches
							// CORRECT_STATE with _attempts at 2, plays the good-job clip, and has
							// already earned a green booster.
							StateManager.GoToState(_question.GradeAndReport() ? CORRECT_STATE : INCORRECT_STATE);
						}
					}
					else
					{
						// If the user is AFK, they'll press the pop up, and the popup will check error
						_popUp.Visible = true;
					}
					break;
				}
				default:
				{
					LoggingManager.Error("Ready button pressed from invalid state");
					break;
				}
			}
		}

		/// <summary>
		/// TimedOut also calls this directly, so a timeout closes the popup and plays the same
		/// click sound a press would.
		/// </summary>
		private void OnPopUpPressed (object sender, PressEventArgs e)
		{
			AudioManager.PlaySfx(_clickSfx);
			_popUp.Visible = false;
		}

		/// <summary>
		/// Advances the guided color steps one state per press, from COLOR_1 through COLOR_4. A
		/// sender that is not a SelectableCell, or a press in any other state, only logs an error
		/// and leaves the state unchanged.
		/// </summary>
		private void OnColorCellPressed (object sender, PressEventArgs e)
		{
			SelectableCell cell = sender as SelectableCell;
			if (cell != null)
			{
				cell.CellPressed -= OnColorCellPressed;
				switch (StateManager.State)
				{
					// User pressed RedPrimary, go to WarmPrimary tutorial
					case COLOR_1_STATE:	    StateManager.GoToState(COLOR_2_STATE); break;
					// User pressed WarmPrimary, go to BluePrimary tutorial
					case COLOR_2_STATE:	    StateManager.GoToState(COLOR_3_STATE);  break;
					// User pressed BluePrimary, go to truth revealer
					case COLOR_3_STATE:	    StateManager.GoToState(COLOR_4_STATE); break;
					default:			    { LoggingManager.Error("OnColorCellPressed from invalid state"); break; }
				}
			}
			else
			{
				LoggingManager.Error("OnRedPrimaryPressed event sent from non-SelectableCell element, which should be impossible");
			}
		}
		#endregion Main Button Logic

		#region Scroll pane
		/// <summary>
		/// Disposes oldPane, then builds a new pane from four freshly loaded hidden scroll
		/// graphics. The pane gets PANE_COLOR, all three scroll buttons enabled, a scroll step of
		/// 50 and ZIndex -1, below the popup's 200.
		/// </summary>
		private IVerticalScrollPane GetNewScrollPane(int width, int height, IDisposable oldPane = null)
		{
			oldPane.SafeDispose();
			IVerticalScrollPane temp = _scrollFactory.Create(width, height,
				InitializeGraphic("scroll_up", hide: true),
				InitializeGraphic("scroll_down", hide: true),
				InitializeGraphic("scroll_slider", hide: true),
				InitializeGraphic("scroll_backplate", hide: true));
			temp.PaneBackgroundColor = PANE_COLOR;
			temp.UpButton.Enable();
			temp.DownButton.Enable();
			temp.SliderButton.Enable();
			temp.ScrollIncrement = 50;
			temp.ZIndex = -1;
			return temp;
		}

		/// <summary>
		/// Adds the item at xOffset, then adds a zero-width rectangle paddingHeight tall with
		/// AddItem(…, 0, 0).
		/// </summary>
		private void AddItemToPane(IVerticalScrollPane pane, IVisibleComponent item, int xOffset = 5, int paddingHeight = 40)
		{
			pane.AddItem(item, new Point(xOffset, 0));
			pane.AddItem(InitializeRectangleSprite(new Rect(0, 0, 0, paddingHeight)), 0, 0);
		}
		#endregion Scroll pane

		#region PopUp
		/// <summary>
		/// Builds each popup part only if it does not exist yet, and re-applies layout and handlers
		/// on every call. Traced with the 600×400 rect: the text's top-left is (300, 200) minus
		/// half its size, which centers it, and the button sits at x = 300 − half its width, y =
		/// 200 + half the text height, just below the text. The blocker is a child placed at (-100,
		/// -100), 800×600, half-transparent, with ZIndex -1, and it does not pass events through.
		/// </summary>
		private void InitializePopUp(bool show = false)
		{
			_popUp = _popUp ?? InitializeRectangleSprite(new Rect(100, 100, 600, 400));
			_popUp.SetColor(Colors.White);
			_popUp.ZIndex = 200;

			_popUpText = _popUpText ?? InitializeText("You must answer all questions on the page before moving on. You may have to scroll down to see all questions.", _popUp);
			_popUpText.Width = 400;
			_popUpText.Center();
			// Center is called before the location is set, and the location uses the text's
			// current height, so the text must keep its width of 400 for this math to hold.
			_popUpText.Location = new Point(_popUp.Width / 2, _popUp.Height / 2) - new Point(_popUpText.Width / 2, _popUpText.Height / 2);

			_popUpButton = _popUpButton ?? InitializeButtonSprite("ready", null, "ready_highlight", _popUp);
			_popUpButton.Enable();
			_popUpButton.Pressed -= OnPopUpPressed;
			_popUpButton.Pressed += OnPopUpPressed;
			_popUpButton.Location = new Point(_popUp.Width / 2 - _popUpButton.Width / 2, _popUp.Height / 2 + _popUpText.Height / 2);

			_popUpBlocker = _popUpBlocker ?? InitializeRectangleSprite(new Rect(-_popUp.X, -_popUp.Y, 800, 600), _popUp);
			_popUpBlocker.SetColor(Colors.White);
			_popUpBlocker.Opacity = 0.5;
			_popUpBlocker.Enable();
			_popUpBlocker.PassthroughEvents = false;
			_popUpBlocker.ZIndex = -1;
			_popUp.Visible = show;
		}
		#endregion PopUp

		#region Question selection
		/// <summary>
		/// The active question is identified by the paragraph text, not by the question object, so
		/// _paragraphText must be set whenever _question is non-null.
		/// </summary>
		bool IsOnColorQuestion()
		{
			return _question != null && _paragraphText.GetText() == COLOR_TEXT;
		}

		bool IsOnTruckQuestion()
		{
			return _question != null && _paragraphText.GetText() == TRUCK_TEXT;

		}

		/// <summary>
		/// Returns null for any question that is not a RAQ_Table.
		/// </summary>
		ISelectableTable GetCurrentTable()
		{
			return _question is RAQ_Table ? (_question as RAQ_Table).GetTable() : null;
		}
		#endregion Question selection

		#region Handle MoveOn
		/// <summary>
		/// Called only from IncorrectState on an attempt below MAX_ATTEMPTS; OnMoveOnButton relies
		/// on the state still being INCORRECT_STATE when the button is pressed.
		/// </summary>
		private void ShowMoveOn()
		{
			NavBar.EnableButton(NavBarButton.MoveOn);
			NavBar.LegacyShow();
		}

		private void HideMoveOn()
		{
			NavBar.DisableButton(NavBarButton.MoveOn);
		}
		#endregion Handle MoveOn

		#region Overrides
		/// <summary>
		/// Disposes the current question and detaches the ready handler before the base handling;
		/// the null checks cover the case where IntroState never built them.
		/// </summary>
		public override void OnLetsGoButton()
		{
			if (_question != null)
			{
				_question.Dispose();
			}
			if (_readyButton != null)
			{
				_readyButton.Pressed -= OnReadyPressed;
			}
			base.OnLetsGoButton();
		}

		/// <summary>
		/// Only INCORRECT_STATE accepts Move On, and the state does not change. The question is
		/// prepared for another try and the ready button shown, so the next ready press is again
		/// handled from INCORRECT_STATE. The timeout instruction is chosen by IsOnColorQuestion, so
		/// each question keeps its own timeout clip.
		/// </summary>
		public override void OnMoveOnButton()
		{
			AudioManager.PlaySfx(_clickSfx);
			switch (StateManager.State)
			{
				// Let them try the question again
				case INCORRECT_STATE:
				{
					_question.PrepareForNextAttempt();
					_question.Enable();
					_readyButton.Visible = true;
					HideMoveOn();
					NavBar.LegacyShow();
					AudioManager.Play(_rereadAndTryAgainAudio);
					AudioManager.SetLastInstruction(IsOnColorQuestion() ? _tableTutorialTimeoutAudio : _practiceTimeoutAudio);
					break;
				}
				// fail
				default:
				{
					LoggingManager.Error("Move On button pressed from invalid state");
					break;
				}
			}
		}

		/// <summary>
		/// Replaces the requested timeout with 60 000 ms in TRUCK_STATE and 25 000 ms in
		/// COLOR_4_STATE. Other states, including INCORRECT_STATE, keep timeOutIntervalMs, 15 000
		/// by default. The state is read at call time, so only calls made while one of those two
		/// states is active get the longer values.
		/// </summary>
		public override void EnableUserInput(int timeOutIntervalMs = 15000, bool showNavBarMinimized = false)
		{
			int timeout;
			switch(StateManager.State)
			{
				// Truck practice question
				case TRUCK_STATE:
				{
					timeout = LONG_TIMEOUT*1000;
					break;
				}
				// Color tutorial question
				case COLOR_4_STATE:
				{
					timeout = MEDIUM_TIMEOUT*1000;
					break;
				}
				// All other states use the requested timeout
				default:
				{
					timeout = timeOutIntervalMs;
					break;
				}
			}
			base.EnableUserInput(timeout, showNavBarMinimized);
		}

		/// <summary>
		/// Closes any open popup, with its click sound, before the base timeout handling runs.
		/// </summary>
		public override void TimedOut (int timedOutTimes)
		{
			OnPopUpPressed (_popUpButton, new PressEventArgs ());

			base.TimedOut(timedOutTimes);
		}
		#endregion Overrides
	}
}
