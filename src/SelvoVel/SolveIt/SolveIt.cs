/*
 * A reading activity run as a state machine: each State attribute binds a method to a state id,
 * and StateManager.Interaction picks the step inside it. The flow runs from Intro (an intro video
 * or a splash screen with I1) to SetupPassage, which shows the passage. From there the listen
 * button leads to ReadPassage, which reads the text aloud with highlighting, and MoveOn leads to
 * Problem, where the learner drags the problem sentence to area one. Solution then asks for
 * solution sentences in area two, and Finish plays a conclusion and submits scores. DropLogic,
 * SetRewards and ScoreQuestion share the attempt flags, the progress-dot index and the solution
 * count. Timeout and NavBar handlers are attached in one state and detached in a later one, so the
 * order of states matters.
 */
using System;
using System.Collections.Generic;
using QuaviTix.DynamicDataPOCOs.English;
using QuaviTix.Extensions;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using System.Linq;
using SelvoVel.SolveIt.Utilities;
using QuaviTix;
using ValneRex.Attributes;

namespace SelvoVel.SolveIt
{
	[ActivityVisibility(ReleaseLevel.Alpha, ReleaseVisibility.DevUserQaManager)]
	[ProductFeature(Product.BasicReading)]
	public class SolveIt : Activity
	{
		#region States

		/// <summary>
		/// Each id is bound to one method by the State attribute and is the target of
		/// StateManager.GoToState calls.
		/// </summary>
		protected const int IntroState = 100;
		protected const int SetupThePassageState = 200;
		protected const int ReadThePassageState = 201;
		protected const int ProblemState = 300;
		protected const int SolutionState = 301;
		protected const int WaitForDownloadAfterClick = 302;
		protected const int WaitForAnimationDownload = 303;
		protected const int FinishState = 400;

		#endregion

		#region ActivityData

		private const Common.FontFamily DefalutFont = Common.FontFamily.Open_Sans_Regular;
		private const Common.FontFamily DefalutBoldFont = Common.FontFamily.Open_Sans_Bold;
		private readonly ProblemSolutionData _activityData;
		private readonly ISelectableTextFactory _selectableTextFactory;
		private readonly IAudioSyncHighlighterFactory _audioSyncHighlighterFactory;
		private readonly IProgressDotsFactory _progressDotsFactory;
		/// <summary>
		/// Holds voice-over clips under the keys "I1" to "I34", filled by InitActivityMedia.
		/// Dictionary.Add throws on a duplicate key, so that method must run only once, which
		/// Intro's first interaction ensures.
		/// </summary>
		private readonly Dictionary<string, IAudio> _activityAudio = new Dictionary<string, IAudio>();
		#endregion

		#region Sprites
		private IProgressDots _progressDots;
		private IGraphic _background;
		private IAudio _incorrectSfx;
		private IAudio _correctSfx;
		/// <summary>
		/// One question for the problem plus one for each solution; for example, 2 solutions give 3
		/// progress dots and a NumPossible of 3.
		/// </summary>
		private int _numQuestions;
		private IVideo _animation;
		private IGraphic _splashScreen;
		private IGraphic _textGraphic;
		private IButtonSprite _listenButton;
		private IText _passageText;
		private IText _passageTitle;
		private IText _passageCaption;
		private IRectangleSprite _passageContainer;
		private PassageDisplay _passageDisplayer;
		private IAudio _titleAudio;
		private IAudio _passageAudio;
		private IAudioSyncHighlighter _highlighter;
		private readonly Color HighlightColor = Colors.DarkOrange;
		/// <summary>
		/// Frown names for area one and Smile names for area two, handed to TextDragAndDrop.Create.
		/// </summary>
		private List<string> _areaOneAnimationNames;
		private List<string> _areaTwoAnimationNames;
		private TextDragAndDrop _textDragAndDrop;
		/// <summary>
		/// Counts correct area-two drops and is compared with Solutions.Count to decide when to
		/// move to FinishState.
		/// </summary>
		private int _solutionsFound;
		private IGraphic _textBackground;
		private IGraphic _areaOneBackgournd;
		private IGraphic _areaTwoBackground;
		private IGraphic _arrow;
		private AudioSequence _incorrectAudioSequence;
		private IAudio _popupOutSfx;
		private IAudio _popupInSfx;

		#endregion


		#region Logic Properties
		/// <summary>
		/// True for a new question: it is set again on entering SolutionState and after each
		/// correct solution. DropLogic clears it on the first wrong drop, and SetRewards reads it
		/// to choose the dot status.
		/// </summary>
		private bool _isFirstAttempt = true;
		/// <summary>
		/// Set on a second wrong drop while the correct answer is being shown. Timeouts and the
		/// listen button then replay I29, and SetRewards marks the dot as Incorrect.
		/// </summary>
		private bool _isBeingGivenAnswer;
		/// <summary>
		/// Makes the I13/I14 help in DownloadAfterClick play only once.
		/// </summary>
		private bool _hasHeardHelp;
		/// <summary>
		/// Index of the dot for the current question: 0 for the problem, advanced only by a correct
		/// drop.
		/// </summary>
		private int _progressDotsIndex;
		private int _questionNumber;
		private int _attemptNumber;
		private int _selectedSentenceIndex;
		/// <summary>
		/// Score entries keyed by skill name, created on first use by SkillsScores.
		/// </summary>
		private readonly Dictionary<string, ActivityPercentageData> _scoreResponses = new Dictionary<string, ActivityPercentageData>();
		#endregion

		#region Test Properties
		/// <summary>
		/// Read-only accessors that expose private state to subclasses.
		/// </summary>
		protected ProblemSolutionData test_activityData
		{
			get { return _activityData; }
		}
		protected IGraphic test_textBackground
		{
			get { return _textBackground; }
		}
		protected IGraphic test_areaOneBackground
		{
			get { return _areaOneBackgournd; }
		}
		protected IGraphic test_areaTwoBackground
		{
			get { return _areaTwoBackground; }
		}
		protected int test_solutionsFound
		{
			get { return _solutionsFound; }
		}
		protected IButtonSprite test_listenButton
		{
			get { return _listenButton; }
		}
		protected bool test_isBeingGivenAnswer
		{
			get { return _isBeingGivenAnswer; }
		}
		protected TextDragAndDrop test_textDragAndDrop
		{
			get { return _textDragAndDrop; }
		}
		#endregion

		public SolveIt(ActivityDependencies dependencies, ISelectableTextFactory selectableTextFactory, IAudioSyncHighlighterFactory audioSyncHighlighterFactory, IProgressDotsFactory progressDotsFactory)
			: base(dependencies)
		{
			// Loads the data for the current DataSet; every later use reads only Passages[0].
			_activityData = new SolveItDataProvider(DynamicDataProvider).GetDatasetData(DataSet);
			_audioSyncHighlighterFactory = audioSyncHighlighterFactory;
			_selectableTextFactory = selectableTextFactory;
			_progressDotsFactory = progressDotsFactory;
		}

		/// <summary>
		/// Registers the 34 voice-over clips and the correct and incorrect sound effects, all as
		/// mandatory.
		/// </summary>
		private void InitActivityMedia()
		{

			for (var i = 1; i <= 34; i++)
			{
				_activityAudio.Add("I" + i, InitializeAudio("I" + i, AudioType.VO, AudioRequirement.Mandatory, true));
			}

			_correctSfx = InitializeAudio("CorrectSfx", AudioType.SFX, AudioRequirement.Mandatory, true);
			_incorrectSfx = InitializeAudio("IncorrectSfx", AudioType.SFX, AudioRequirement.Mandatory, true);
		}

		#region Intro
		[State(IntroState)]
		public void Intro()
		{
			const int initialProgressDotsState = 0;
			const int initialSplashScreen = 1;
			const int finalState = 2;
			switch (StateManager.Interaction)
			{
				case initialProgressDotsState:
					InitActivityMedia();
					// The count is used both for the dot count and for NumPossible in
					// SkillsScores.
					_numQuestions = _activityData.Passages[0].Solutions.Count + 1;
					_progressDots = _progressDotsFactory.Create(_numQuestions, 5);
					StateManager.WaitFor(_progressDots.Download());
					// The same ShouldShowIntro test is repeated in the next two interactions, so
					// they play and dispose the same object that was created here.
					if (_activityData.Passages[0].ShouldShowIntro)
					{
						_animation = InitializeVideo("IntroAnim", waitForDownload: true);
					}
					else
					{
						_splashScreen = InitializeGraphic("SplashScreen");
					}
					break;
				case initialSplashScreen:
					//Display Intro Screen to the user
					if (_activityData.Passages[0].ShouldShowIntro)
					{
						_animation.Location = Point.Origin;
						StateManager.WaitFor(_animation.Play());
					}
					else
					{
						_splashScreen.Location = Point.Origin;
						// With no intro video, the splash screen stays up while I1 plays.
						StateManager.WaitFor(AudioManager.Play(_activityAudio["I1"]));
					}
					break;
				case finalState:
					//Dispose of splash screen Media or move to next state
					if (_activityData.Passages[0].ShouldShowIntro)
					{
						_animation.Dispose();
					}
					else
					{
						_splashScreen.Dispose();
					}
					//Calls the next State
					StateManager.GoToState(SetupThePassageState);
					break;
				// Interaction numbers without a case fall through to RepeatInteraction, here and
				// in every other state method.
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}
		#endregion

		#region Setup Passage
		[State(SetupThePassageState)]
		public void SetupPassage()
		{
			const int backgroundState = 0;
			const int titleAndImageState = 1;
			const int instructionState = 2;
			const int secondInstructionState = 3;
			const int thirdInstructionState = 4;
			switch (StateManager.Interaction)
			{
				case backgroundState:
					_background = InitializeGraphic("Background");
					_textBackground = InitializeGraphic("TextBackgroundLarge");
					_textGraphic = InitializeGraphic("PassageGraphic1");

					_passageContainer = InitializeRectangleSprite();


					_listenButton = InitializeButtonSprite("ListenButton", "ListenButtonHi", "ListenButtonDown");
					// This handler stays attached, so ReadThePassageState can be entered again
					// after Problem; that is why ReadPassage tests _textDragAndDrop for null.
					_listenButton.Pressed += (sender, args) => StateManager.GoToState(ReadThePassageState);
					_listenButton.Enable();

					
					_passageTitle = InitializeText(_activityData.Passages[0].Title);

					_passageText = InitializeText(_activityData.Passages[0].FullText);

					_passageCaption = InitializeText(_activityData.Passages[0].ImageCaption);

					break;
				case titleAndImageState:
					// Built only after interaction 0 has created every sprite it receives; Layout
					// then positions them.
					_passageDisplayer = new PassageDisplay(_background, _textBackground, _textGraphic, _listenButton, _passageContainer, _passageTitle, _passageText, _passageCaption);

					_passageDisplayer.Layout();
					break;
				case instructionState:
					StateManager.WaitFor(AudioManager.PlayInstruction(_activityAudio["I33"]));
					break;
				case secondInstructionState:
					// Removed again in OnMoveOnButton.
					NavBar.ListenButtonPressed += NavBarOnListenButtonPressed;
					_activityAudio["I8"].Started += (sender, args) => NavBar.Highlight(NavBarButton.MoveOn);
					_activityAudio["I8"].Stopped += (sender, args) => NavBar.Unhighlight(NavBarButton.MoveOn);
					// PassageTimeout stays subscribed until OnMoveOnButton removes it.
					TimeOutManager.TimedOut += PassageTimeout;
					EnableUserInput(15000);
					NavBar.EnableButton(NavBarButton.MoveOn, false);
					NavBar.LegacyShow(false);

					StateManager.WaitFor(AudioManager.Play(_activityAudio["I8"]));

					break;
				case thirdInstructionState:

					_activityAudio["I9"].Started += (sender, args) => _listenButton.Highlight();
					_activityAudio["I9"].Stopped += (sender, args) => _listenButton.Unhighlight();

					// I9 plays only for dataset 1 and is not passed to WaitFor; its handlers
					// highlight the listen button while it plays.
					if (DataSet == 1) AudioManager.Play(_activityAudio["I9"]);
					// Switches to a longer interval than the 15000 used elsewhere and restarts it,
					// so the longer wait counts from this point.
					TimeOutManager.ChangeInterval(45000);
					TimeOutManager.Restart();
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		private void NavBarOnListenButtonPressed(object sender, EventArgs eventArgs)
		{
			// Records I10 as the last instruction before the base listen handler runs.
			AudioManager.SetLastInstruction(_activityAudio["I10"]);
			OnListenButton();
		}

		/// <summary>
		/// Leaves the passage screen. It disposes the passage text sprites, detaches the passage
		/// timeout and NavBar listen handlers, and switches to ProblemState.
		/// </summary>
		public override void OnMoveOnButton()
		{
			_textBackground.Dispose();

			_passageTitle.Dispose();

			_passageText.Dispose();
			_textGraphic.Dispose();
			// Hidden rather than disposed, because Problem passes the same button to
			// TextDragAndDrop.Create and Finish disposes it.
			_listenButton.Visible = false;
			TimeOutManager.TimedOut -= PassageTimeout;
			NavBar.DisableButton(NavBarButton.MoveOn);
			NavBar.StopFlashing(NavBarButton.MoveOn);
			NavBar.ListenButtonPressed -= NavBarOnListenButtonPressed;
			DisableUserInput(true);
			StateManager.GoToState(ProblemState);
			base.OnMoveOnButton();
		}

		/// <summary>
		/// Sets I8 as the last instruction on every timeout and then passes the timeout count on to
		/// the base TimedOut.
		/// </summary>
		private void PassageTimeout(object sender, TimedOutEventArgs timedOutEventArgs)
		{
			// The first timeout only highlights MoveOn while I8 plays. Later timeouts make it flash.
			if (timedOutEventArgs.Times <= 1)
			{
				AudioManager.SetLastInstruction(_activityAudio["I8"]);
				_activityAudio["I8"].Started += (send, args) => NavBar.Highlight(NavBarButton.MoveOn);
				_activityAudio["I8"].Stopped += (send, args) => NavBar.Unhighlight(NavBarButton.MoveOn);
			}
			else
			{
				AudioManager.SetLastInstruction(_activityAudio["I8"]);
				_activityAudio["I8"].Started += (send, args) => NavBar.StartFlashing(NavBarButton.MoveOn);
				_activityAudio["I8"].Stopped += (send, args) => NavBar.StopFlashing(NavBarButton.MoveOn);
			}

			TimedOut(timedOutEventArgs.Times);
		}

		#endregion

		#region Read Passage

		/// <summary>
		/// Reads the title and then the passage aloud with synchronized highlighting. Before
		/// Problem has built _textDragAndDrop, it reads the title and highlights _passageText;
		/// after that it skips the title and highlights _textDragAndDrop.Passage.
		/// </summary>
		[State(ReadThePassageState)]
		public void ReadPassage()
		{
			const int disableImputListener = 0;
			const int titleState = 1;
			const int highlightTitle = 2;
			const int disableHighlighter = 3;
			const int passageState = 4;
			const int highlightPassage = 5;
			const int readPassageState = 6;
			const int disableHighlighterState = 7;
			switch (StateManager.Interaction)
			{
				case disableImputListener:
					DisableUserInput(true);
					// Title audio is loaded only while the passage screen is still up.
					if (_textDragAndDrop == null) _titleAudio = InitializeAudio("PassageTitleAudio1", AudioType.VO, AudioRequirement.Mandatory, true);
					break;
				case titleState:
					if (_textDragAndDrop == null)
						_highlighter = _audioSyncHighlighterFactory.Create(_titleAudio, _passageTitle);
					break;
				case highlightTitle:
					if (_textDragAndDrop == null)
					{
						_passageTitle.SetHighlightColor(HighlightColor);
						StateManager.WaitFor(AudioManager.Play(_titleAudio));
					}
					break;
				case disableHighlighter:
					// Runs on every visit, even when the title steps were skipped; it then
					// receives the highlighter left from the previous reading.
					_highlighter.SafeDispose();
					break;
				case passageState:
					// Passage audio is initialized again on every visit.
					_passageAudio = InitializeAudio("PassageAudio1", AudioType.VO, AudioRequirement.Mandatory, true);
					break;
				case highlightPassage:
					if (_textDragAndDrop == null)
					{
						_highlighter = _audioSyncHighlighterFactory.Create(_passageAudio, _passageText);
						_passageText.SetHighlightColor(HighlightColor);
					}
					else
					{
						_highlighter = _audioSyncHighlighterFactory.Create(_passageAudio, _textDragAndDrop.Passage);
					}
					break;
				case readPassageState:
					if (_textDragAndDrop != null)
					{
						// Sentence clicks on the drag-and-drop are switched off while the passage
						// plays and switched back on when it stops.
						_passageAudio.Started += (sender, args) => _textDragAndDrop.DisableClickOnText();
						_passageAudio.Stopped += (sender, args) => _textDragAndDrop.EnableClickOnText();
					}
					StateManager.WaitFor(AudioManager.Play(_passageAudio));
					break;
				case disableHighlighterState:
					_highlighter.SafeDispose();
					EnableUserInput(15000);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		#endregion

		#region Problem
		/// <summary>
		/// Builds the problem screen. Interaction 0 loads sounds and graphics, 1 builds the
		/// drag-and-drop, 2 shows the progress dots and plays I11, and 4 wires the input events.
		/// </summary>
		[State(ProblemState)]
		public void Problem()
		{
			const int InitializeGraphics = 0;
			const int HandleInput = 1;
			const int InitialProgressDots = 2;
			const int FirstInstructions = 3;
			const int SecondInstructions = 4;

			switch (StateManager.Interaction)
			{
				case InitializeGraphics:
					// Returns the interval to 15000 after the 45000 set in SetupPassage.
					TimeOutManager.ChangeInterval(15000);
					TimeOutManager.Restart();

					_popupOutSfx = InitializeAudio("PopupOut", AudioType.SFX, AudioRequirement.Mandatory, true);
					_popupInSfx = InitializeAudio("PopupIn", AudioType.SFX, AudioRequirement.Mandatory, true);

					//Draw body/areaOne/areaTwo
					_textBackground = InitializeGraphic("TextBackground");
					_areaOneBackgournd = InitializeGraphic("ProblemBox");
					_areaTwoBackground = InitializeGraphic("SolutionBox");
					_arrow = InitializeGraphic("Arrow");


					_areaOneAnimationNames = new List<string>
                    {
                        "Frown1",
                        "Frown2",
                        "Frown3",
                        "Frown4",
                        "Frown6",
                        "Frown7",
                    };

					_areaTwoAnimationNames = new List<string>
                    {
                        "Smile1",
                        "Smile2",
                        "Smile3",
                        "Smile4",
                        "Smile5",
                        "Smile6",
                        "Smile7",
                    };


					break;

				case HandleInput:
					// The drag-and-drop gets the activity's managers and factories here; Create
					// then receives the sprites, the popup and exit button names, both animation
					// lists and the passage.
					_textDragAndDrop = new TextDragAndDrop(StateManager, AudioManager, LoggingManager,
						_selectableTextFactory, Factory, RandomFactory, MediaSet);

					_textDragAndDrop.Create(_textBackground, _areaOneBackgournd, _areaTwoBackground, _arrow,
						_listenButton, "Popup","ExitButton",
						_areaOneAnimationNames, _areaTwoAnimationNames, _activityData.Passages[0],
						HighlightColor, DefalutFont);


					break;

				case InitialProgressDots:
					_progressDots.Initialize();
					_progressDots.CenterOnScreenAtY(555);
					NavBar.LegacyShow(false);
					_progressDots.Show();
					StateManager.WaitFor(AudioManager.PlayInstruction(_activityAudio["I11"]));
					break;

				case FirstInstructions:
					// Unlike I11, I12 is not passed to WaitFor.
					AudioManager.PlayInstruction(_activityAudio["I12"]);

					break;

				case SecondInstructions:
					// Selecting a sentence moves to WaitForDownloadAfterClick, and removing a
					// popup plays the pop-out sound.
					_textDragAndDrop.SelectSentence += TextDragAndDropOnSelectSentence;
					_textDragAndDrop.PopupRemoved += TextDragAndDropOnPopupRemoved;
					//handle text input

					//this is the point where the A and D sides are defined. to be repeated when dragging to area 2
					_textDragAndDrop.DropOnAreaOne += DropAreaOne;
					// Only area one accepts drops for now; area two is enabled on entry to
					// SolutionState.
					_textDragAndDrop.EnableDropAreaOne();
					_textDragAndDrop.EnableClickOnText();
					// Both handlers are swapped for their solution counterparts in Solution's
					// first interaction.
					TimeOutManager.TimedOut += ProblemTimeout;
					NavBar.ListenButtonPressed += ProblemStateListenButtonPressed;
					EnableUserInput(15000);
					break;

				default:
					StateManager.RepeatInteraction();
					break;
			}
		}
		#endregion

		#region Solution

		[State(SolutionState)]
		public void Solution()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					// Swaps the problem-phase timeout and listen handlers for the solution-phase
					// ones, so replays pick I30 instead of I34.
					DisableUserInput(true);
					NavBar.ListenButtonPressed -= ProblemStateListenButtonPressed;
					TimeOutManager.TimedOut -= ProblemTimeout;
					TimeOutManager.TimedOut += SolutionTimeout;
					NavBar.ListenButtonPressed += SoluitonStateListenButtonPressed;
					_listenButton.Enable();
					// Resets the per-question flags before the first solution drop.
					_isFirstAttempt = true;
					_isBeingGivenAnswer = false;
					_textDragAndDrop.EnableDropAreaTwo();

					//Sound File
					AudioSequence audioSequence;
					// A single solution plays I20/I21 and several solutions play I23/I24.
					if (_activityData.Passages[0].Solutions.Count == 1)
					{
						audioSequence = InitializeAudioSequence(_activityAudio["I20"], _activityAudio["I21"]);
					}
					else
					{
						audioSequence = InitializeAudioSequence(_activityAudio["I23"], _activityAudio["I24"]);
					}
					AudioManager.PlayInstruction(audioSequence);
					break;
				case 1:
					// DropAreaOne stays subscribed as well.
					_textDragAndDrop.DropOnAreaTwo += DropOnAreaTwo;
					EnableUserInput(15000);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// Entered when a sentence is selected. It waits for the drag-and-drop's downloads, clears
		/// them, then plays the popup-in sound; on dataset 1 the first visit also plays the I13/I14
		/// help.
		/// </summary>
		[State(WaitForDownloadAfterClick)]
		public void DownloadAfterClick()
		{
			const int downloadState = 0;
			const int showPopUpState = 1;

			switch (StateManager.Interaction)
			{
				case downloadState:
					StateManager.WaitFor(_textDragAndDrop.Downloads);
					break;
				case showPopUpState:
					EnableUserInput(15000);
					_textDragAndDrop.Downloads = null;
					if (DataSet == 1 && !_hasHeardHelp)
					{
						var sequence = InitializeAudioSequence(_popupInSfx, _activityAudio["I13"], _activityAudio["I14"]);
						AudioManager.PlayInstruction(sequence);
						_hasHeardHelp = true;
					}
					else
					{
						AudioManager.Play(_popupInSfx);
					}
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		private void ProblemTimeout(object sender, TimedOutEventArgs timedOutEventArgs)
		{
			SetProblemTimeout();
			TimedOut(timedOutEventArgs.Times);
		}

		private void ProblemStateListenButtonPressed(object sender, EventArgs eventArgs)
		{
			SetProblemTimeout();
			OnListenButton();
		}

		private void SolutionTimeout(object sender, TimedOutEventArgs timedOutEventArgs)
		{
			SetSolutionTimeout();
			TimedOut(timedOutEventArgs.Times);
		}

		private void SoluitonStateListenButtonPressed(object sender, EventArgs eventArgs)
		{
			SetSolutionTimeout();
			OnListenButton();
		}

		/// <summary>
		/// Chooses the clip a timeout or listen press replays: I29 while the answer is being shown,
		/// I15 once a sentence is selected, otherwise I34. SetSolutionTimeout below does the same
		/// but ends with I30. Neither does anything before _textDragAndDrop exists.
		/// </summary>
		private void SetProblemTimeout()
		{
			if (_textDragAndDrop != null)
			{
				if (_isBeingGivenAnswer)
				{
					AudioManager.SetLastInstruction(_activityAudio["I29"]);
				}
				else if (_textDragAndDrop.HasSelectedSentence)
				{
					AudioManager.SetLastInstruction(_activityAudio["I15"]);
				}
				else
				{
					AudioManager.SetLastInstruction(_activityAudio["I34"]);
				}
			}
		}

		private void SetSolutionTimeout()
		{
			if (_textDragAndDrop != null)
			{
				if (_isBeingGivenAnswer)
				{
					AudioManager.SetLastInstruction(_activityAudio["I29"]);
				}
				else if (_textDragAndDrop.HasSelectedSentence)
				{
					AudioManager.SetLastInstruction(_activityAudio["I15"]);
				}
				else
				{
					AudioManager.SetLastInstruction(_activityAudio["I30"]);
				}
			}
		}

		private void DropAreaOne(ITextDragAndDrop sender, DropOnAreaArgs args)
		{
			// Order matters to DropLogic: [0] follows a first wrong drop of a distractor, [1] any
			// other first wrong drop, and [2] then [3] the second wrong drop.
			var audioList = new List<IAudio>
            {
                _activityAudio["I17"],
                _activityAudio["I16"],
                _activityAudio["I18"],
                _activityAudio["I19"]
            };
			DropLogic(audioList, args.TextDropped, true);
		}

		private void DropOnAreaTwo(ITextDragAndDrop sender, DropOnAreaArgs args)
		{
			// Same order as area one, plus [4], which plays after a correct solution when more
			// remain.
			var audioList = new List<IAudio>
            {
                _activityAudio["I27"],
                _activityAudio["I26"],
                _activityAudio["I32"],
                _activityAudio["I30"],
                _activityAudio["I25"]
            };

			DropLogic(audioList, args.TextDropped, false);
		}

		/// <summary>
		/// Judges a drop, updates the progress dots and rewards, and picks the feedback audio and
		/// next state.
		/// </summary>
		private void DropLogic(List<IAudio> audioList, string textDropped, bool isProblem)
		{
			// Input is disabled on every drop. It comes back through AudioStopped, SfxStopped, the
			// more-solutions branch, or the next state's EnableUserInput.
			DisableUserInput(true);

			// Both callers pass at least four clips; with fewer, the method returns and input
			// stays disabled.
			if (audioList.Count < 4) return;

			var passage = _activityData.Passages[0];

			if (isProblem && passage.isProblem(textDropped))
			{
				// SetRewards runs before the index is advanced, so it marks the dot of the
				// question just answered, using that question's attempt flags.
				SetRewards(true);
				_progressDotsIndex++;
				_textDragAndDrop.GoToStateWhenAnimationFinished(SolutionState);
				AudioManager.PlayInstruction(_correctSfx);
				_textDragAndDrop.PopupPlaced();
			}
			else if (!isProblem && !passage.isProblem(textDropped) && !passage.isDistractor(textDropped))
			{
				SetRewards(true);
				_progressDotsIndex++;
				_solutionsFound++;
				_isBeingGivenAnswer = false;
				_isFirstAttempt = true;
				// With 2 solutions, the first correct drop makes the count 1, plays the correct
				// sound then [4], and re-enables input; the second makes it 2, which equals the
				// count, so the activity goes to FinishState.
				if (_activityData.Passages[0].Solutions.Count == _solutionsFound)
				{
					AudioManager.PlayInstruction(_correctSfx);
					_textDragAndDrop.GoToStateWhenAnimationFinished(FinishState);
				}
				else
				{
					var audioSequence = new AudioSequence(_correctSfx, audioList[4]);
					AudioManager.PlayInstruction(audioSequence);
					EnableUserInput(15000);
				}
				_textDragAndDrop.PopupPlaced();
			}
			else
			{
				// _isFirstAttempt is cleared before SetRewards(false), so a first wrong drop
				// already records its dot as CorrectAfterTwoTries with attempt number 2.
				if (_isFirstAttempt)
				{
					if (passage.isDistractor(textDropped))
					{
						var distractorSequence = new AudioSequence(_incorrectSfx, audioList[0]);
						AudioManager.PlayInstruction(distractorSequence);
					}
					else
					{
						var selectedSequence = new AudioSequence(_incorrectSfx, audioList[1]);
						AudioManager.PlayInstruction(selectedSequence);
					}
					AudioManager.AudioSequenceStopped += AudioStopped;
					_isFirstAttempt = false;
					SetRewards(false);
				}
				else
				{
					// Setting this flag before SetRewards sends a second wrong drop into the
					// Incorrect branch.
					_isBeingGivenAnswer = true;
					SetRewards(false);
					_listenButton.Disable();
					// The incorrect sound plays first; SfxStopped then shows the correct answer
					// and plays this stored pair.
					_incorrectAudioSequence = new AudioSequence(audioList[2], audioList[3]);
					AudioManager.AudioSequenceStopped += SfxStopped;
					AudioManager.PlayInstruction(_incorrectSfx);
				}
			}
		}

		/// <summary>
		/// Picks the dot status from the attempt flags: Correct on a first try,
		/// CorrectAfterTwoTries on a later try, otherwise Incorrect. A booster bit of the matching
		/// colour is added only when shouldAddBoosterBits is true. Only the first two branches
		/// record a scored response, with the question number set to the dot index plus 1.
		/// </summary>
		private void SetRewards(bool shouldAddBoosterBits)
		{
			if (_isFirstAttempt)
			{
				_progressDots.SetStatus(ProgressStatus.Correct, _progressDotsIndex);
				if (shouldAddBoosterBits) RewardManager.AddBoosterBit(BoosterBitColor.Green);
				_selectedSentenceIndex = _textDragAndDrop.SelectedSentenceIndex;
				_attemptNumber = 1;
				_questionNumber = _progressDotsIndex + 1;
				// Only this call adds to NumCorrect; the second branch passes false, false and
				// just records the response.
				ScoreQuestion(true, true);
			}
			else if (!_isFirstAttempt && !_isBeingGivenAnswer)
			{
				_progressDots.SetStatus(ProgressStatus.CorrectAfterTwoTries, _progressDotsIndex);
				if (shouldAddBoosterBits) RewardManager.AddBoosterBit(BoosterBitColor.Yellow);
				_selectedSentenceIndex = _textDragAndDrop.SelectedSentenceIndex;
				_attemptNumber = 2;
				_questionNumber = _progressDotsIndex + 1;
				ScoreQuestion(false, false);
			}
			else
			{
				_progressDots.SetStatus(ProgressStatus.Incorrect, _progressDotsIndex);
				if (shouldAddBoosterBits) RewardManager.AddBoosterBit(BoosterBitColor.Red);
			}
		}

		private void AudioStopped(object sender, AudioSequenceEventArgs e)
		{
			EnableUserInput(15000);
			_textDragAndDrop.RemovePopup();
			// Detaches itself so that later sequence stops do not remove the popup again.
			AudioManager.AudioSequenceStopped -= AudioStopped;
		}

		private void SfxStopped(object sender, AudioSequenceEventArgs audioSequenceEventArgs)
		{
			EnableUserInput(15000);
			// Detaching before _incorrectAudioSequence starts keeps that sequence's stop from
			// running this handler again.
			AudioManager.AudioSequenceStopped -= SfxStopped;
			_textDragAndDrop.ShowCorrectAnswer();
			AudioManager.PlayInstruction(_incorrectAudioSequence);
		}


		private void TextDragAndDropOnSelectSentence(object sender, SentenceSelectedArgs args)
		{
			DisableUserInput(true);
			StateManager.GoToState(WaitForDownloadAfterClick);
		}

		private void TextDragAndDropOnPopupRemoved(object sender, PopupRemovedArgs args)
		{
			AudioManager.Play(_popupOutSfx);
		}

		#endregion

		#region Finish

		/// <summary>
		/// Interaction 0 stops all audio, waits on a 2000 delay and submits scores. Interaction 1
		/// disposes the activity's objects and loads the conclusion video, and 3 and 4 play it,
		/// dispose it and call LetsGo.
		/// </summary>
		[State(FinishState)]
		public void Finish()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					AudioManager.InterruptAllAudio();
					StateManager.WaitFor(Delay(2000, true));
					ScoreData();
					break;
				case 1:
					// The timeout and NavBar listen handlers of SolutionState are removed here,
					// with the drag-and-drop they read.
					_textDragAndDrop.Dispose();
					TimeOutManager.TimedOut -= SolutionTimeout;
					NavBar.ListenButtonPressed -= SoluitonStateListenButtonPressed;
					_listenButton.Dispose();
					_progressDots.Dispose();

					_animation = InitializeVideo("Conclusion", waitForDownload: true);
					break;
				case 2:
					_animation.Location = Point.Origin;
					break;
				case 3:
					StateManager.WaitFor(_animation.Play());
					break;
				case 4:
					_animation.Dispose();
					LetsGo();
					break;

				default:
					StateManager.RepeatInteraction();
					break;
			}
		}
		/// <summary>
		/// Returns the entry for the passage's skill, creating one with NumPossible set to
		/// _numQuestions on first access; because only Passages[0] is read, all responses share one
		/// key.
		/// </summary>
		private ActivityPercentageData SkillsScores
		{
			get
			{
				var key = _activityData.Passages[0].Skillname;
				if (!_scoreResponses.ContainsKey(key))
				{
					_scoreResponses[key] = new ActivityPercentageData
					{
						NumCorrect = 0,
						NumPossible = (short)_numQuestions
					};
				}
				return _scoreResponses[key];
			}
		}

		/// <summary>
		/// Builds a response from the fields SetRewards just set. Convert.ToInt16 throws
		/// OverflowException outside the short range. For example, a first-try problem drop gives
		/// QuestionNumber 1, AttemptNumber 1 and adds 1 to NumCorrect.
		/// </summary>
		private void ScoreQuestion(bool isCorrect, bool isFirstAttempt)
		{
			var response = new ActivityQuestionInfo
			{
				Response = Convert.ToInt16(_selectedSentenceIndex),
				AttemptNumber = Convert.ToInt16(_attemptNumber),
				QuestionNumber = Convert.ToInt16(_questionNumber)
			};

			SkillsScores.Responses.Add(response);

			if (isFirstAttempt && isCorrect)
			{
				SkillsScores.NumCorrect += 1;
			}
			LoggingManager.DebugFormat("Score: QuestionNumber:{0} AttemptNumber:{1} SelectedSentence:{2} IsCorrect:{3} IsFirstAttempt:{4}", _questionNumber, _attemptNumber, _selectedSentenceIndex, isCorrect, isFirstAttempt);
		}
		private void ScoreData()
		{
			// Hands every collected skill entry to the base class in one call.
			SetPercentageScoresData(_scoreResponses);
		}

		#endregion
	}
}
