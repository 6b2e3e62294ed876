/*
 * Runs a comic-strip vocabulary activity as a chain of numbered states. Each state is a switch on
 * StateManager.Interaction that does one step per interaction, moving on once whatever it passed
 * to WaitFor finishes. Init loads the dataset. FirstPanel lays out the comic, then VocabPanels and
 * Surprise alternate for each middle panel. LastPanel shrinks the comic back and builds four
 * flashcards, Review steps through them, and Goodbye ends the activity. Every state shares the
 * counter _panelNum, and only the arrow handler advances it and picks the next state from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using ValneRex.Attributes;
using ValneRex.Event;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Primitives;
using ValneRex.Sprites;
using QuaviTix;
using ValneRex.Enum;
using QuaviTix.DynamicDataPOCOs;

namespace SelvoVel.VocabularioComico
{
	[ActivityVisibility(ReleaseLevel.Beta, ReleaseVisibility.All)]
	[ProductFeature(Product.Spanish)]
	[ActivitySequenceName("VocabularioCómico")]
	public class VocabularioComico : Activity
	{
		#region Private Fields

		#region Game Constants
		/// <summary>
		/// State numbers named by the [State] attributes and passed to StateManager.GoToState.
		/// </summary>
		protected const int FirstPanelNum = 1;
		protected const int VocabPanelsNum = 2;
		protected const int SurpriseStateNum = 3;
		/// <summary>
		/// Also used as an index offset: in Review the flashcard for _panelNum is _panelNum -
		/// (LastPanelNum + 1), and its target-word panel is _panelNum - LastPanelNum.
		/// </summary>
		protected const int LastPanelNum = 4;
		protected const int ReviewNum = 5;
		protected const int GoodbyeNum = 6;

		const int TimeToMovePanels = 900;
		/// <summary>
		/// Resize and ResizeTo take scale factors. FirstPanel lays the comic out at half size, then
		/// doubles every position to zoom in, and LastPanel shrinks it back.
		/// </summary>
		const double ComicResizeFactor = 2;
		const double ComicShrinkFactor = 0.5;

		const int TimeToMoveFlashcards = 700;
		const int TimeToRotate = 500;
		/// <summary>
		/// Added to the target angle in PointTo, so each spin turns the arrow two extra full turns
		/// before settling.
		/// </summary>
		const int NumOfDegreesToRotate = 720;

		/// <summary>
		/// Flashcards wait off screen at +800 x, and the one being left slides out to -800 x.
		/// </summary>
		static readonly Point NextFlashcardLocation       = new Point(800, 0);
		static readonly Point PreviousFlashcardLocation   = new Point(-800, 0);
		static readonly Point ArrowLocation               = new Point(660, 265);
		#endregion

		#region Private Variables
		private IRectangleSprite _backgroundSprite;
		private IRectangleSprite _clickHighlightRectangle;
		private IButtonSprite _arrow;

		private IAudio _instruct1;
		private IAudio _instruct2;
		private IAudio _instruct3;
		private IAudio _instruct4;
		private IAudio _instruct5;
		private IAudio _instruct6;
		private IAudio _instruct7;

		private IAudio _targetWordAudio;
		private IAudio _instruct8;

		/// <summary>
		/// Indexed by panel number. _highlightedPanels has no entry for the first or last panel, so
		/// the overlay for panel n sits at index n - 1.
		/// </summary>
		private List<IGraphic> _panels;
		private List<IGraphic> _highlightedPanels;
		private List<IGraphic> _flashCards;

		private List<IAudio> _panelAudios;

		private VocabularioComicoDatasetData _datasetData;

		private string _narratorForAudio;

		/// <summary>
		/// Position cursor: 0 is the first panel, 1 to Count-2 are vocab panels, and Count-1 is the
		/// last panel. Values past that step through the review flashcards.
		/// </summary>
		private int _panelNum;
		/// <summary>
		/// Top-left positions of the panels in the half-size grid, recorded in FirstPanel and
		/// reused by LastPanel to shrink the comic back.
		/// </summary>
		private List<Point> _panelPoints;
		private double _xBorder;
		private double _yBorder;

		private Point _currentPanelLocation;

		private bool _isAnimatedDataset;
		private IAnimation _animation;
		private List<IAnimation> _animatedFlashCards;
		/// <summary>
		/// Left offset that would center panel 0 at full size. It is measured before the panels are
		/// shrunk.
		/// </summary>
		private double _firstPanelOffset;
		#endregion
		#endregion
		#region For Unit Testing
		/// <summary>
		/// Read-only views of private state for subclasses used in unit tests.
		/// </summary>
		protected IButtonSprite test_arrow
		{
			get { return _arrow; }
		}

		protected int test_panelNum
		{
			get { return _panelNum; }
		}

		protected IRectangleSprite test_clickHighlightRectangle
		{
			get { return _clickHighlightRectangle; }
		}
		#endregion


		public VocabularioComico(ActivityDependencies dependencies)
			: base(dependencies)
		{
		}

		protected override void Init()
		{
			_datasetData = new VocabularioComicoDataProvider(DynamicDataProvider).GetDatasetData(DataSet);

			// The narrator suffix is appended to every VC_n instruction audio name.
			_narratorForAudio = _datasetData.NarratorGender + "_esp";

			_panelNum = 0;
			_panels          = new List<IGraphic>();
			_highlightedPanels = new List<IGraphic>();
			_panelAudios     = new List<IAudio>();
			_panelPoints     = new List<Point>();

			//Specific to animated dataset
			if (DataSet == 3 || DataSet > 9)
			{
				// Datasets 3 and above 9 build looping flashcard animations, the rest use still
				// graphics. Only the matching list is created, so any code that touches a
				// flashcard list checks _isAnimatedDataset first.
				_animatedFlashCards = new List<IAnimation>();
				_isAnimatedDataset = true;
			}
			else
			{
				_flashCards       = new List<IGraphic>();
				_isAnimatedDataset = false;
			}
		}

		[State(FirstPanelNum)]
		public void FirstPanel()
		{
			switch (StateManager.Interaction)
			{
			case 0:// initialize sprites
				// A full-world white rectangle behind the comic.
				_backgroundSprite = InitializeRectangleSprite(new Rect(0, 0, LanvaniaRoot.WorldWidth, LanvaniaRoot.WorldHeight), parent: null);
				_backgroundSprite.SetColor(new Color(255, 255, 255));

				_arrow = InitializeButtonSprite("arrow", "arrow_hi", "arrow_hi", parent: null);
				_arrow.ZIndex = 10;
				// The arrow is the only way to advance through panels and flashcards; see
				// ArrowOnPressed.
				_arrow.Pressed += ArrowOnPressed;

				//Initialize panels and audios
				for (int i = 0; i < _datasetData.Panels.Count; i ++)
				{
					_panels.Add(InitializeGraphic(_datasetData.Panels[i].Graphic, parent: null));
					_panelAudios.Add(InitializeAudio(_datasetData.Panels[i].Audio, AudioType.Dialog));

					//Initialize highlighted panels for non-first and non-last panels
					if (i > 0 && i < _datasetData.Panels.Count - 1)
					{
						_highlightedPanels.Add(InitializeGraphic(_datasetData.Panels[i].Graphic + "_hi", parent: null));
						_panelAudios[i].CuePointReached += OnCuePointReached;
					}
				}

				_instruct1 = InitializeAudio("VC_1_" + _narratorForAudio, AudioType.Instruction);
				_instruct2 = InitializeAudio("VC_2_" + _narratorForAudio, AudioType.Instruction);
				_instruct2.Started += FlashArrow;
				_instruct2.Stopped += StopFlashingArrow;
				break;
				// Width is read before shrinking, so the offset centers panel 0 at its full size.
				case 1: // first panel locations
					_firstPanelOffset = ((LanvaniaRoot.WorldWidth / 2) - (_panels[0].Width / 2));

					//reseize panels down to fit into screen
					foreach (var panel in _panels)
						panel.Resize(ComicShrinkFactor);

					// Must run after the shrink, since it measures the half-size panels.
					SetPadding();

					var offset = 0.0;
					// Lays the panels out in two rows of three. Offset restarts at i = 0 and 3 and
					// otherwise grows by the previous width plus a border. Example: with 200-wide
					// panels and _xBorder 106, x comes out as 106, 412 and 718.
					for (int i = 0; i < _panels.Count(); i++)
					{
						// Convert sprites to line up
						if (i != 0 && i != 3)
							offset += _panels[i-1].Width;
						else
							offset = 0;
						double y;
						// Convert sprites to line up
						if (i > 2)
							y = _panels[i-3].Height + _yBorder ;
						else
							y = 0;

						//add border
						offset = offset + _xBorder;
						y = y + _yBorder ;

						//setting panel location
						var line_up_point = new Point(offset, y);

						_panels[i].Location = line_up_point;
					_panelPoints.Add(line_up_point);
					}
					StateManager.WaitFor(AudioManager.Play(_instruct1));
					break;
				case 2:
					for(int i = 0; i < _panels.Count; i++)
					{
						// Only ResizeTo is awaited. MoveTo runs with the same duration, so both
						// finish together.
						StateManager.WaitFor (_panels [i].ResizeTo (1, TimeToMovePanels));
						// Scales the half-size grid position by 2 and shifts it by
						// _firstPanelOffset, so the comic is zoomed in with panel 0 in view.
						_panels[i].MoveTo(new Point((_panelPoints[i].X * ComicResizeFactor) + _firstPanelOffset, _panelPoints[i].Y * ComicResizeFactor), TimeToMovePanels);
					}
					foreach (var panel in _highlightedPanels)
						panel.Resize(ComicResizeFactor);
					break;
				case 3:
					// Panel 0 stays in color as the current panel, and every later panel is grayed
					// until it is reached.
					for (int i = 1; i < _panels.Count; i++)
						_panels[i].Gray ();

					StateManager.WaitFor(AudioManager.Play(_panelAudios[_panelNum], false));
					break;
				case 4:
					_arrow.Location = ArrowLocation;
					// With _panelNum 0, SpinArrow aims at panel 1's center.
					StateManager.WaitFor(SpinArrow());
					break;
				case 5:
					// Only dataset 1 waits for the instruction before enabling the arrow; the
					// others enable it while the audio plays.
					if (DataSet == 1)
						StateManager.WaitFor(AudioManager.PlayInstruction(_instruct2));
					else
						AudioManager.PlayInstruction(_instruct2);
					_arrow.Enable ();
					break;
				case 6:
					EnableUserInput(15000);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}


		[State(VocabPanelsNum)]
		public void VocabPanels()
		{
			switch (StateManager.Interaction)
			{
				case 0: // starting state
					// Reached from ArrowOnPressed, which has already advanced _panelNum to a
					// middle panel.
					AudioManager.InterruptAudio();
					DisableUserInput();
					_arrow.Disable();
					_arrow.StopFlashing();
					_arrow.Visible = false;
					_instruct3 = InitializeAudio("VC_3_" + _narratorForAudio, AudioType.Instruction);
					// The top-left that would center the current panel on screen.
					// AnimationLocation also uses it as a fallback.
					_currentPanelLocation = GetCurrentPanelLocation();
					break;
				case 1:
					double x;
					double y;
					// Every panel moves by the same delta, so the layout keeps its shape while the
					// current panel lands in the center. Only panel 3 is also moved vertically.
					x = _currentPanelLocation.X - _panels[_panelNum].X;
					y = 0;

					if ( _panelNum == LastPanelNum - 1) //centering the neck in the last vocab panel
						y = _currentPanelLocation.Y - _panels[_panelNum].Y;

					foreach(var comicPanel in _panels)
						StateManager.WaitFor(comicPanel.MoveTo(new Point(comicPanel.X + x, comicPanel.Y + y), TimeToMovePanels));
					break;
				case 2:
					// _panelNum is at least 1 here, so the previous panel always exists.
					_panels [_panelNum-1].Gray ();
					_panels [_panelNum].Ungray();

					//Special offset for dataset 12, panel 2
					if (DataSet == 12 && _panelNum == 2)
						_highlightedPanels[_panelNum - 1].Location = new Point(_panels[_panelNum].Location.X + 5, _panels[_panelNum].Location.Y);
					else
						_highlightedPanels[_panelNum - 1].Location = _panels[_panelNum].Location;

					// Kept hidden until the panel audio reaches its cue point.
					_highlightedPanels[_panelNum - 1].Visible = false;

					// Covers the top half of the overlay. Opacity 0 makes it invisible, but it can
					// still be pressed and leads to Surprise.
					_clickHighlightRectangle = InitializeRectangleSprite(new Rect(_highlightedPanels[_panelNum - 1].X, _highlightedPanels[_panelNum - 1].Y, _highlightedPanels[_panelNum - 1].Width, _highlightedPanels[_panelNum - 1].Height / 2));
					_clickHighlightRectangle.Pressed += HighlightedPanelOnPressed;
					_clickHighlightRectangle.Opacity = 0;

					StateManager.WaitFor(AudioManager.Play(_panelAudios[_panelNum]));
					break;
				case 3:
					_highlightedPanels[_panelNum - 1].StartBlinking();

					// The instruction is played and awaited only the first time ever or on the
					// first vocab panel. Otherwise it is just registered as the last instruction.
					if (IsFirstTimeEver || _panelNum == 1)
						StateManager.WaitFor(AudioManager.PlayInstruction(_instruct3));
					else
						AudioManager.SetLastInstruction(_instruct3);

					_clickHighlightRectangle.Visible = true;
					break;
				case 4:
					_clickHighlightRectangle.Enable();
					EnableUserInput ();
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		[State(SurpriseStateNum)]
		public void Surprise()
		{
			switch (StateManager.Interaction)
			{
				case 0: // starting state
					// The click target is rebuilt for each vocab panel in VocabPanels, so it is
					// disposed once pressed.
					_clickHighlightRectangle.Dispose();
					DisableUserInput();

					_panels[_panelNum].Disable();
					// Loads the review animation and target-word audio of the same panel that was
					// just clicked.
					_animation = InitializeAnimation(_datasetData.Panels[_panelNum].ReviewAnimation);

					_instruct4 = InitializeAudio("VC_4_" + _narratorForAudio, AudioType.Instruction);
					_targetWordAudio = InitializeAudio(_datasetData.Panels[_panelNum].TargetWordAudio, AudioType.Dialog);

					break;
				case 1:
					_highlightedPanels[_panelNum - 1].StopBlinking();

					// Specific to dataset 8, panel 2
					if (DataSet == 8 && _panelNum == 2)
					{
						_animation.Width = 522;
						_animation.Height = 585;
					}

					// AnimationLocation depends on _currentPanelLocation, set when VocabPanels
					// centered this panel.
					_animation.Location = AnimationLocation();
					_animation.Seek(0, true);

					StateManager.WaitFor(Delay(750));
					break;
				case 2:
					// The word audio is not awaited. Only the animation finishing advances the
					// state.
					AudioManager.Play(_targetWordAudio);
					StateManager.WaitFor(_animation.Play(true));
					break;
				case 3: //Stop, hand to left, and last vocab panel
					_animation.Dispose();
					_highlightedPanels[_panelNum - 1].Visible = false;

					// _instruct4 is a new object each visit, so these handlers are attached once
					// per object.
					_instruct4.Started += FlashArrow;
					_instruct4.Stopped += StopFlashingArrow;
					AudioManager.SetLastInstruction(_instruct4);

					_arrow.Visible = true;
					// Here _panelNum is below the last panel, so the arrow aims at the next panel.
					StateManager.WaitFor(SpinArrow());
					break;
				case 4:
					_arrow.Enable();
					_arrow.Unhighlight();
					EnableUserInput();
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		[State(LastPanelNum)]
		public void LastPanel()
		{
			switch (StateManager.Interaction)
			{
				case 0: // starting state
					// Reached when _panelNum equals Panels.Count - 1, the last panel.
					_currentPanelLocation = GetCurrentPanelLocation();

					_panels[_panelNum-1].Disable();
					_arrow.Disable();
					_arrow.Visible = false;
					DisableUserInput ();
					_instruct5 = InitializeAudio("VC_5_" + _narratorForAudio, AudioType.Instruction);

					break;
				case 1:
					// Horizontal shift only, so the last panel is centered across the screen
					// without moving vertically.
					double x = _currentPanelLocation.X - _panels[_panelNum].X;
					foreach(var comicPanel in _panels)
						StateManager.WaitFor(comicPanel.MoveTo(new Point(comicPanel.X + x, comicPanel.Y), TimeToMovePanels));
					break;
				case 2:
					_panels[_panelNum - 1].Gray();
					_panels[_panelNum].Ungray();
					StateManager.WaitFor(AudioManager.Play(_panelAudios[_panelNum]));
					break;
				case 3:
					for(var i = 0; i < _panels.Count; i++)
					{
						_panels[i].Ungray();
						// Shrinks every panel back to half size and returns it to its recorded
						// grid position, undoing the zoom from FirstPanel.
						StateManager.WaitFor (_panels [i].ResizeTo(ComicShrinkFactor, TimeToMovePanels));
						_panels[i].MoveTo(_panelPoints[i], TimeToMovePanels);
					}
					break;
				case 4:
					StateManager.WaitFor(AudioManager.PlayInstruction(_instruct5));
					break;
				case 5:
					// Always builds four flashcards, with suffixes _flashcard1 to _flashcard4,
					// adding _anim for animated datasets. Review reads them by _panelNum -
					// (LastPanelNum + 1).
					for(var flashcardNum = 1; flashcardNum < 5; flashcardNum ++)
					{
						// animated
						if (_isAnimatedDataset)
							_animatedFlashCards.Add(InitializeAnimation(_datasetData.ComicGraphic + "_flashcard" + flashcardNum + "_anim"));
						// full page
						else
							_flashCards.Add(InitializeGraphic(_datasetData.ComicGraphic + "_flashcard" + flashcardNum));
					}

					foreach (var panel in _panels)
						StateManager.WaitFor(panel.FadeOut(TimeToMovePanels));
					break;
				case 6:
					// animated
					if (_isAnimatedDataset)
						_animatedFlashCards[0].Location = NextFlashcardLocation;
					// full page
					else
						_flashCards[0].Location = NextFlashcardLocation;

					// _panelNum is not advanced here. For a six-panel dataset Review first runs
					// with _panelNum 5, which gives card 0 and the target audio of panel 1.
					StateManager.GoToState(ReviewNum);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		[State(ReviewNum)]
		public void Review()
		{
			switch (StateManager.Interaction)
			{
				case 0: // starting state
					_arrow.Disable();
					_arrow.Visible = false;
					DisableUserInput();

					_instruct6 = InitializeAudio("VC_6_" + _narratorForAudio, AudioType.Instruction);
					_instruct6.Started += FlashArrow;
					_instruct6.Stopped += StopFlashingArrow;

					// special workaround the the target word audio is a color and goes from purple to pink for line 3
					if (DataSet == 8 && (_panelNum - LastPanelNum) == 1)
						_targetWordAudio = InitializeAudio("morado", AudioType.Dialog);
					else if (DataSet == 8 && (_panelNum - LastPanelNum) == LastPanelNum)
						_targetWordAudio = InitializeAudio("rosa", AudioType.Dialog);
					else
						_targetWordAudio = InitializeAudio(_datasetData.Panels[_panelNum - LastPanelNum].TargetWordAudio, AudioType.Dialog);
					break;
				case 1:
					// animated
					if (_isAnimatedDataset)
					{
						// Slides out the previous card, if there is one, and stages the next card
						// at the right before the current card moves to the origin. Only the
						// current card's move is awaited.
						if ((_panelNum - (LastPanelNum + 1)) > 0)
							_animatedFlashCards[_panelNum - (LastPanelNum + 2)].MoveTo(PreviousFlashcardLocation, TimeToMoveFlashcards);

						if ((_panelNum - LastPanelNum) < _animatedFlashCards.Count)
							_animatedFlashCards[_panelNum - LastPanelNum].Location = NextFlashcardLocation;

						StateManager.WaitFor(_animatedFlashCards[_panelNum - (LastPanelNum + 1)].MoveTo(Point.Origin, TimeToMoveFlashcards));
					}
					// full page
					else
					{
						if ((_panelNum - (LastPanelNum + 1)) > 0)
							_flashCards[_panelNum - (LastPanelNum + 2)].MoveTo(PreviousFlashcardLocation, TimeToMoveFlashcards);

						if ((_panelNum - LastPanelNum) < _flashCards.Count)
							_flashCards[_panelNum - LastPanelNum].Location = NextFlashcardLocation;

						StateManager.WaitFor(_flashCards[_panelNum - (LastPanelNum + 1)].MoveTo(Point.Origin, TimeToMoveFlashcards));
					}
					break;
				case 2:
					break;
				case 3:
					// animated
					if (_isAnimatedDataset)
					{
						// Animated cards loop while their word plays and are stopped by
						// ArrowOnPressed on the next press.
						_animatedFlashCards[_panelNum - (LastPanelNum + 1)].Loop = true;
						_animatedFlashCards[_panelNum - (LastPanelNum + 1)].Play(true);
					}

					StateManager.WaitFor(AudioManager.Play(_targetWordAudio));
					break;
				case 4:
					// Ends after the last card. For six panels, _panelNum 8 equals 6 + 2, which is
					// card 3, the fourth and last.
					if (_panelNum == _datasetData.Panels.Count + 2)
						StateManager.GoToState(GoodbyeNum);
					else
					{
						_arrow.Visible = true;
						StateManager.WaitFor(SpinArrow());
						// Registered after the spin starts, so the arrow flashes when this
						// instruction is replayed.
						AudioManager.SetLastInstruction(_instruct6);
					}
					break;
				case 5:
					_arrow.Enable();
					EnableUserInput();
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		[State(GoodbyeNum)]
		public void Goodbye()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					DisableUserInput();

					_instruct7 = InitializeAudio("VC_7_" + _narratorForAudio, AudioType.Instruction);
					_instruct8 = InitializeAudio("avanzar", AudioType.Instruction);
					// While _instruct8 plays, the navigation bar's Forward button is highlighted,
					// and the highlight is cleared when it stops.
					_instruct8.Started += HighlightLetsGo;
					_instruct8.Stopped += UnhighlightLetsGo;
					break;
				case 1: // Need to wait for korean instructions because the korean instructions are overlapping
					if (DataSet == 3)
						StateManager.WaitFor(Delay(3800));
					break;
				case 2:
					StateManager.WaitFor(AudioManager.Play(_instruct7));
					break;
				case 3:
					NavBar.EnableButton(NavBarButton.Forward, false);
					EnableUserInput();
					NavBar.LegacyShow(false);
					AudioManager.PlayInstruction (_instruct8);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		void UnhighlightLetsGo(object sender, AudioEventArgs audioEventArgs)
		{
			NavBar.Unhighlight(NavBarButton.Forward);
		}

		void HighlightLetsGo(object sender, AudioEventArgs audioEventArgs)
		{
			NavBar.Highlight(NavBarButton.Forward);
		}

		//Arrow Pressed Event Handlers
		private void HighlightedPanelOnPressed(object sender, PressEventArgs pressEventArgs)
		{
			StateManager.GoToState(SurpriseStateNum);
		}
		// Cue point Event handlers

		public void OnCuePointReached(object sender, CuePointReachedEventArgs cuePointReachedEventArgs)
		{
			// Shows the overlay for the current vocab panel at the cue point of its audio.
			_highlightedPanels[_panelNum - 1].Visible = true;
		}

		private void ArrowOnPressed(object sender, PressEventArgs pressEventArgs)
		{
			_arrow.Highlight();
			// Advances first, then picks the state from the new value. A middle panel goes to
			// VocabPanels, the last panel to LastPanel, and anything past it to Review.
			_panelNum++;

			// Go to state based on current panel number
			if (_panelNum < _datasetData.Panels.Count - 1)
				StateManager.GoToState(VocabPanelsNum);
			else if (_panelNum == _datasetData.Panels.Count - 1)
				StateManager.GoToState(LastPanelNum);
			else
			{
				// an animation might be playing from the surprise state if they skip through the panels
				if (_isAnimatedDataset)
				{
					// The card just left has index new _panelNum - 6. Example: going from 5 to 6
					// checks card 0.
					if(_animatedFlashCards[_panelNum - (LastPanelNum+ 2)].IsPlaying)
						_animatedFlashCards[_panelNum - (LastPanelNum+ 2)].Stop();
				}
				StateManager.GoToState(ReviewNum);
			}
		}

		private void StopFlashingArrow(object sender, AudioEventArgs audioEventArgs)
		{
			_arrow.StopFlashing();
		}

		private void FlashArrow(object sender, AudioEventArgs audioEventArgs)
		{
			_arrow.StartFlashing();
		}

		// Animation locations, each panel will have differnet animation locations
		private Point AnimationLocation()
		{
			double x;
			double y;
			// organos_line1
			if (DataSet == 1)
			{
				// first panel
				if (_panelNum == 1)
				{
					x = 145;
					y = 18;
					return new Point(x, y);
				}
				// second panel
				if (_panelNum == 2)
				{
					x = 142;
					y = 15;
					return new Point(x, y);
				}
				// third panel
				if (_panelNum == 4)
				{
					x = 141;
					y = 3;
					return new Point(x, y);
				}
			}
			//organos_line2
			if (DataSet == 2)
			{
				// first panel
				if (_panelNum == 1)
				{
					x = 136;
					y = 14;
					return new Point(x, y);
				}
				// third panel
				if (_panelNum == 4)
				{
					x = 174;
					y = 1;
					return new Point(x, y);
				}
			}

			// saludar
			if (DataSet == 3)
			{
				// second panel
				if (_panelNum == 2)
				{
					x = 209;
					y = 15;
					return new Point(x, y);
				}

				//fourth panel
				if (_panelNum == 4)
				{
					x = 85;
					y = 3;
					return new Point(x, y);
				}
			}
			//pez_resollar
			if (DataSet == 4)
			{
				// fourth panel
				if (_panelNum == 4)
				{
					x = 149;
					y = 5;
					return new Point(x, y);
				}
			}

			//mano
			if (DataSet == 5)
			{
				// first panel
				if (_panelNum == 1)
				{
					x = 155;
					y = 6;
					return new Point(x, y);
				}
				// second panel
				if (_panelNum == 2)
				{
					x = 135;
					y = 7;
					return new Point(x, y);
				}
				// fourth panel
				if (_panelNum == 4)
				{
					x = 156;
					y = 12;
					return new Point(x, y);
				}
			}
			// rueda
			if (DataSet == 6)
			{
				// third panel
				if (_panelNum == 3)
				{
					x = 93;
					y = 14;
					return new Point(x, y);
				}
			}
			//carroceria_line 1
			if (DataSet == 7)
			{
				// first panel
				if (_panelNum == 1)
				{
					x = 149;
					y = 17;
					return new Point(x, y);
				}
				// second panel
				if (_panelNum == 2)
				{
					x = 134;
					y = 18;
					return new Point(x, y);
				}
				// fourth panel
				if (_panelNum == 4)
				{
					x = 117;
					y = 13;
					return new Point(x, y);
				}
			}
			//carroceria_line2
			if (DataSet == 8)
			{
				// first panel
				if (_panelNum == 1)
				{
					x = 142;
					y = 16;
					return new Point(x, y);
				}
				//second panel
				if (_panelNum == 2)
				{
					x = 135;
					y = 9;
					return new Point(x, y);
				}
				// third panel
				if (_panelNum == 3)
				{
					x = 142;
					y = 11;
					return new Point(x, y);
				}
			}
			// carro
			if (DataSet == 10)
			{
				// first panel
				if (_panelNum == 1)
				{
					x = 116;
					y = 17;
					return new Point(x, y);
				}
				// second panel
				if (_panelNum == 2)
				{
					x = 136;
					y = 17;
					return new Point(x, y);
				}
				// fourth panel
				if (_panelNum == 4)
				{
					x = 116;
					y = 14;
					return new Point(x, y);
				}
			}
			//introducir
			if (DataSet == 11)
			{
				// first panel
				if (_panelNum == 1)
				{
					x = 217;
					y = 14;
					return new Point(x, y);
				}
				// second panel
				if (_panelNum == 2)
				{
					x = 209;
					y = 14;
					return new Point(x, y);
				}
				//third panel
				if (_panelNum == 3)
				{
					x = 204;
					y = 4;
					return new Point(x, y);
				}
				//fourth panel
				if (_panelNum == 4)
				{
					x = 78;
					y = 1;
					return new Point(x, y);
				}
			}
			//rota
			if (DataSet == 12)
			{
				// first and second panel
				if (_panelNum < 3)
				{
					x = 145;
					y = 17;
					return new Point(x, y);
				}
				// third and fourth panel
				if (_panelNum > 2)
				{
					x = 145;
					y = 13;
					return new Point(x, y);
				}

			}
			//editar
			if (DataSet == 13)
			{
				// first panel
				if (_panelNum == 1)
				{
					x = 158;
					y = 15;
					return new Point(x, y);
				}
				//second panel
				if (_panelNum == 2)
				{
					x = 129;
					y = 15;
					return new Point(x, y);
				}
				// third panel
				if (_panelNum == 3)
				{
					x = 189;
					y = 5;
					return new Point(x, y);
				}
				// fourth panel
				if (_panelNum == 4)
				{
					x = 159;
					y = 2;
					return new Point(x, y);
				}
			}
			//default animation locations on center of panels
			if (_panelNum<3)
			{
				// Using more default location
				if (DataSet > 5 && DataSet < 11)
					return new Point(_currentPanelLocation.X, _currentPanelLocation.Y + 5);
				else
					return new Point(_currentPanelLocation.X, _currentPanelLocation.Y - 4);
			}
			return _currentPanelLocation;
		}
		/// <summary>
		/// Splits leftover world space into borders. Three panels across leave four gaps, so width
		/// is divided by 4, and two rows leave three gaps, so height is divided by 3. It reads
		/// panels 0 to 3, so at least four panels must exist.
		/// </summary>
		private void SetPadding()
		{
			var totalx = _panels[0].Width;
			totalx = totalx + _panels[1].Width;
			totalx = totalx + _panels[2].Width;

			var totaly = _panels[0].Height;
			totaly = totaly + _panels[3].Height;

			var extrax = LanvaniaRoot.WorldWidth - totalx;
			var extray = LanvaniaRoot.WorldHeight - totaly;

			_xBorder = extrax / 4;
			_yBorder =  extray / 3;
		}

		private Point GetCurrentPanelLocation()
		{
			// Top-left that centers the current panel. Example: a 600×400 panel in a 1024×768
			// world gives (212, 184).
			double halfPanelWidth = _panels[_panelNum].Width / 2;
			double halfPanelHeight = _panels[_panelNum].Height / 2;

			double x = (LanvaniaRoot.WorldWidth / 2) - halfPanelWidth;
			double y = (LanvaniaRoot.WorldHeight / 2) - halfPanelHeight;

			return new Point(x, y);
		}

		/// <summary>
		/// Aims the arrow at the next panel's center while panels remain. After that it aims at the
		/// next flashcard, index _panelNum - LastPanelNum, using whichever list the dataset built.
		/// </summary>
		private WaitEvent SpinArrow()
		{
			Point nextPanelCenter;
			if (_panelNum < _panels.Count - 1)
				nextPanelCenter = new Point(_panels[_panelNum + 1].Location.X + (_panels[_panelNum + 1].Width / 2), _panels[_panelNum + 1].Location.Y + (_panels[_panelNum + 1].Height / 2));
			else
			{
				if (_isAnimatedDataset)
					nextPanelCenter = new Point(_animatedFlashCards[_panelNum - LastPanelNum].Location.X + (_animatedFlashCards[_panelNum - LastPanelNum].Width / 2), _animatedFlashCards[_panelNum - LastPanelNum].Location.Y + (_animatedFlashCards[_panelNum - LastPanelNum].Height / 2));
				else
					nextPanelCenter = new Point(_flashCards[_panelNum - LastPanelNum].Location.X + (_flashCards[_panelNum - LastPanelNum].Width / 2), _flashCards[_panelNum - LastPanelNum].Location.Y + (_flashCards[_panelNum - LastPanelNum].Height / 2));
			}

			return PointTo(nextPanelCenter);
		}

		/// <summary>
		/// Computes the angle from the arrow center to the target as 0 to 90 degrees using absolute
		/// distances, and then picks the quadrant. Example: a target 300 left and 300 up gives 45,
		/// then 225, so the arrow turns to 945.
		/// </summary>
		private WaitEvent PointTo(Point point)
		{
			// Center of arrow
			var arrowCenter = new Point(_arrow.X + (_arrow.Width / 2), _arrow.Y + _arrow.Height / 2);

			// distance to point
			var dx = Math.Abs(point.X - arrowCenter.X);
			var dy = Math.Abs(point.Y - arrowCenter.Y);

			//angle to point
			var angle = Math.Atan2(dy, dx) * 180 / Math.PI;

			//reseting arrow rotation
			_arrow.Rotate(-_arrow.Rotation);

			// rotate arrow appropriately
			if (point.X < arrowCenter.X && _panelNum < _panels.Count - 1 && _panelNum != 0) //PointsLeft
			{
				if (point.Y < arrowCenter.Y) //Points left and up
					angle = 180 + angle;
				else // Points left and down
					angle = 180 - angle;

				// The pivot is the arrow center relative to its own location, so it turns in
				// place.
				return _arrow.RotateToAroundPoint((int) angle + NumOfDegreesToRotate, 500, new Point(arrowCenter.X - _arrow.Location.X, arrowCenter.Y - _arrow.Location.Y));
			}
			else
			{
				_arrow.Location = ArrowLocation;
				return _arrow.RotateToAroundPoint(NumOfDegreesToRotate, TimeToRotate, new Point(arrowCenter.X - _arrow.Location.X, arrowCenter.Y - _arrow.Location.Y));
			}
		}
	}
}
