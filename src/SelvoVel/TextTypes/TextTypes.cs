/*
 * Runs a guided lesson as a numbered state machine. Each State method is called repeatedly, and
 * StateManager.Interaction picks which step runs, so graphics and audio loaded in one step are
 * used by later steps and later states. States 1 to 8 play videos and have the user press five
 * bookshelf items in a fixed order; each item's Pressed handler disables it and jumps to the next
 * state. After State8, Move On leads through OnMoveOnButton to State9, a two-round choice between
 * the literature and information shelves. State10 handles the pick that advances a round and
 * State11 the other pick, with _answered telling the rounds apart; the second advancing pick leads
 * to State13.
 */
using System.Collections.Generic;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.TextTypes
{
	[ActivityVisibility(ReleaseLevel.Alpha, ReleaseVisibility.Hidden)]
	[ProductFeature(Product.CoreCurriculum)]
	public class TextTypes : Activity
	{
		#region Private Vars
		/// <summary>
		/// Is 0 during the first sorting round and 1 during the second. Only State10 raises it, and
		/// State9, State10 and State11 branch on it, including inside event handlers that stay
		/// attached after their round ends.
		/// </summary>
		private int _answered;
		/// <summary>
		/// Reused across states: most states load their own video into it in step 0 and dispose it
		/// once playback has been waited on.
		/// </summary>
		private IVideo _stateVideo;
		private IGraphic _background;
		private IGraphic _litShelf;
		private IGraphic _infoShelf;
		private IGraphic _litBook1;
		private IGraphic _litBook2;
		private IGraphic _newspaper;
		private IGraphic _internet;
		private IGraphic _textbook;
		/// <summary>
		/// Collects the background, both shelves and the five items so that ShowBookshelf can
		/// reveal them together; State1 adds them already hidden.
		/// </summary>
		private List<IGraphic> _bookshelf;
		private IAudio _klak1;
		private IAudio _klak8;
		private IAudio _klak10;
		private IAudio _klak12;
		private IAudio _klak14;
		private IAudio _klak16;
		private IAudio _klak17;
		private IAudio _klak18;
		private IAudio _klak19;
		private IAudio _klak20;
		private IAudio _klak21;
		private IAudio _klak22;
		private IAudio _klak23;
		private IAudio _klak24;
		private IAudio _klak25;
		private IAudio _klak26;
		private IAudio _klak27;
		private IAudio _klak28;
		/// <summary>
		/// Pairs the round's opening clip with klak22 and is registered as the last instruction in
		/// State9.
		/// </summary>
		private AudioSequence _instruction;
		#endregion

		public TextTypes(ActivityDependencies dependencies)
			: base(dependencies)
		{
		}

		protected override void Init()
		{
		}

		/// <summary>
		/// These protected getters give read-only access to the private graphics; each returns null
		/// until State1 step 0 has run.
		/// </summary>
		protected IGraphic test_litBook1
		{
			get { return _litBook1; }
		}

		protected IGraphic test_litBook2
		{
			get { return _litBook2; }
		}

		protected IGraphic test_internet
		{
			get { return _internet; }
		}

		protected IGraphic test_newspaper
		{
			get { return _newspaper; }
		}

		protected IGraphic test_textbook
		{
			get { return _textbook; }
		}

		protected IGraphic test_litShelf
		{
			get { return _litShelf; }
		}

		protected IGraphic test_infoShelf
		{
			get { return _infoShelf; }
		}

		#region States
		[State(1)]
		public void State1()
		{
			// Each call runs one step chosen by StateManager.Interaction; a step that hands a
			// playback to WaitFor holds back the next step until it finishes. Any index past the
			// last case calls RepeatInteraction, so a state is left only through GoToState.
			switch (StateManager.Interaction)
			{
				case 0:
					//Audio
					_klak20 = InitializeAudio("klak20", AudioType.Response, AudioRequirement.OneMustExist, true);
					_klak21 = InitializeAudio("klak21", AudioType.Response, AudioRequirement.OneMustExist, true);
					_klak22 = InitializeAudio("klak22", AudioType.Response, AudioRequirement.OneMustExist, true);

					//Other
					_answered = 0;

					//Video
					_stateVideo = InitializeVideo("state1");

					//Components
					_bookshelf = new List<IGraphic>(6);
					_background = InitializeGraphic("background");
					_litShelf = InitializeGraphic("lit_button");
					_infoShelf = InitializeGraphic("info_button");
					_litBook1 = InitializeGraphic("storybook");
					// The press order is fixed here: story book to State3, literature book to
					// State4, internet to State6, newspaper to State7, textbook to State8. Each
					// handler disables its item before jumping so it cannot be pressed again.
					_litBook1.Pressed += (s, e) => { _litBook1.Disable(); StateManager.GoToState(3); };
					_litBook2 = InitializeGraphic("litBook");
					_litBook2.Pressed += (s, e) => { _litBook2.Disable(); StateManager.GoToState(4); };
					_internet = InitializeGraphic("internet");
					_internet.Pressed += (s, e) => { _internet.Disable(); StateManager.GoToState(6); };
					_newspaper = InitializeGraphic("newspaper");
					_newspaper.Pressed += (s, e) => { _newspaper.Disable(); StateManager.GoToState(7); };
					_textbook = InitializeGraphic("textbook");
					_textbook.Pressed += (s, e) => { _textbook.Disable(); StateManager.GoToState(8); };
					break;
				case 1:
					_stateVideo.Location = new Point(0, 0);
					break;
				case 2:
					StateManager.WaitFor(_stateVideo.Play());
					break;
				case 3:
					_stateVideo.Dispose();
					break;
				case 4:
					_background.Location = new Point(0, 0);
					_litShelf.Location = new Point(14, 60);
					_infoShelf.Location = new Point(22, 335);
					_litBook1.Location = new Point(116, 82);
					_litBook2.Location = new Point(413, 90);
					_internet.Location = new Point(49, 332);
					_newspaper.Location = new Point(500, 361);
					_textbook.Location = new Point(334, 341);
					// The graphics are placed but kept hidden until State2 step 1 reveals them
					// through _bookshelf.
					_background.Visible = false;
					_litShelf.Visible = false;
					_infoShelf.Visible = false;
					_litBook2.Visible = false;
					_litBook1.Visible = false;
					_newspaper.Visible = false;
					_internet.Visible = false;
					_textbook.Visible = false;

					_bookshelf.Add(_background);
					_bookshelf.Add(_litShelf);
					_bookshelf.Add(_infoShelf);
					_bookshelf.Add(_litBook2);
					_bookshelf.Add(_litBook1);
					_bookshelf.Add(_newspaper);
					_bookshelf.Add(_internet);
					_bookshelf.Add(_textbook);
					break;
				case 5:
					StateManager.GoToState(2);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// Reveals the bookshelf, highlights the literature shelf and prompts with klak1 while the
		/// story book flashes. Shelf highlight sprites are created without a parent and placed at
		/// (0,0), while item highlights take the item as second argument and small offsets.
		/// </summary>
		[State(2)]
		public void State2()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					//Lit bookshelf highlight
					_litShelf.HighlightSprite = InitializeGraphic("litShelf_hi");
					_litShelf.HighlightSprite.Location = new Point(0, 0);

					//Lit book 1 highlight
					_litBook1.HighlightSprite = InitializeGraphic("storybook_hi", _litBook1);
					_litBook1.HighlightSprite.Location = new Point(-16, -27);

					//Audio
					_klak1 = InitializeAudio("klak1", AudioType.Response, AudioRequirement.OneMustExist, true);
					break;
				case 1:
					ShowBookshelf();
					_litShelf.Highlight();
					break;
				case 2:
					//Instruction
					StateManager.WaitFor(AudioManager.PlayInstruction(_klak1));
					_litBook1.StartFlashing();
					break;
				case 3:
					// Input and the story book are enabled only after the klak1 instruction that
					// step 2 waits on; the press handler wired in State1 then leads to State3.
					EnableUserInput(15000);
					_litBook1.Enable();
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// Entered from the story book press. Step 0 silences audio and stops the flashing before
		/// the state3 video loads; the video runs with the time-out stopped and the nav bar hidden,
		/// then the time-out restarts at 15000 and klak8 prompts for the literature book, whose
		/// press leads to State4.
		/// </summary>
		[State(3)]
		public void State3()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					DisableUserInput();
					AudioManager.InterruptAllAudio();
					_litBook1.StopFlashing();
					_stateVideo = InitializeVideo("state3");
					break;
				case 1:
					_stateVideo.Location = new Point(0, 0);
					_klak8 = InitializeAudio("klak8", AudioType.Response, AudioRequirement.OneMustExist, true);
					_litBook2.HighlightSprite = InitializeGraphic("litBook_hi", _litBook2);
					_litBook2.HighlightSprite.Location = new Point(-10, -25);
					break;
				case 2:
					// The time-out is stopped across the video and started again at 15000 in step
					// 3.
					TimeOutManager.Stop();
					NavBar.LegacyHide();
					StateManager.WaitFor(_stateVideo.Play());
					break;
				case 3:
					TimeOutManager.Start(15000);
					_stateVideo.Dispose();
					break;
				case 4:
					StateManager.WaitFor(AudioManager.PlayInstruction(_klak8));
					_litBook2.StartFlashing();
					break;
				case 5:
					EnableUserInput(15000);
					_litBook2.Enable();
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// Plays the state4 video after the literature book press, clears the literature shelf
		/// highlight set in State2, and moves straight on to State5 without waiting for a press.
		/// </summary>
		[State(4)]
		public void State4()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					DisableUserInput();
					AudioManager.InterruptAllAudio();
					_litBook2.StopFlashing();
					_stateVideo = InitializeVideo("state4");
					break;
				case 1:
					_stateVideo.Location = new Point(0, 0);
					break;
				case 2:
					TimeOutManager.Stop();
					NavBar.LegacyHide();
					StateManager.WaitFor(_stateVideo.Play());
					break;
				case 3:
					TimeOutManager.Start(15000);
					_litShelf.Unhighlight();
					_stateVideo.Dispose();
					break;
				case 4:
					StateManager.GoToState(5);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// Has no DisableUserInput or audio interrupt of its own; it is reached directly from
		/// State4, whose step 0 already disabled input. After its video it highlights the
		/// information shelf and prompts with klak10 for the internet item, whose press leads to
		/// State6.
		/// </summary>
		[State(5)]
		public void State5()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					_stateVideo = InitializeVideo("state5");
					break;
				case 1:
					_stateVideo.Location = new Point(0, 0);
					_klak10 = InitializeAudio("klak10", AudioType.Response, AudioRequirement.OneMustExist, true);
					_infoShelf.HighlightSprite = InitializeGraphic("infoShelf_hi");
					_infoShelf.HighlightSprite.Location = new Point(0, 0);
					_internet.HighlightSprite = InitializeGraphic("internet_hi", _internet);
					_internet.HighlightSprite.Location = new Point(-3.9, -15);
					break;
				case 2:
					TimeOutManager.Stop();
					NavBar.LegacyHide();
					StateManager.WaitFor(_stateVideo.Play());
					break;
				case 3:
					TimeOutManager.Start(15000);
					_stateVideo.Dispose();
					_infoShelf.Highlight();
					break;
				case 4:
					StateManager.WaitFor(AudioManager.PlayInstruction(_klak10));
					_internet.StartFlashing();
					break;
				case 5:
					EnableUserInput(15000);
					_internet.Enable();
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// Follows the same sequence as State3, triggered by the internet press; klak12 prompts for
		/// the newspaper, whose press leads to State7.
		/// </summary>
		[State(6)]
		public void State6()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					DisableUserInput();
					AudioManager.InterruptAllAudio();
					_internet.StopFlashing();
					_stateVideo = InitializeVideo("state6");
					break;
				case 1:
					_stateVideo.Location = new Point(0, 0);
					_klak12 = InitializeAudio("klak12", AudioType.Response, AudioRequirement.OneMustExist, true);
					_newspaper.HighlightSprite = InitializeGraphic("newspaper_hi", _newspaper);
					_newspaper.HighlightSprite.Location = new Point(8, -12);
					break;
				case 2:
					TimeOutManager.Stop();
					NavBar.LegacyHide();
					StateManager.WaitFor(_stateVideo.Play());
					break;
				case 3:
					TimeOutManager.Start(15000);
					_stateVideo.Dispose();
					break;
				case 4:
					StateManager.WaitFor(AudioManager.PlayInstruction(_klak12));
					_newspaper.StartFlashing();
					break;
				case 5:
					EnableUserInput(15000);
					_newspaper.Enable();
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// Triggered by the newspaper press; klak14 prompts for the textbook, whose press leads to
		/// State8.
		/// </summary>
		[State(7)]
		public void State7()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					DisableUserInput();
					AudioManager.InterruptAllAudio();
					_newspaper.StopFlashing();
					_stateVideo = InitializeVideo("state7");
					break;
				case 1:
					_stateVideo.Location = new Point(0, 0);
					_klak14 = InitializeAudio("klak14", AudioType.Response, AudioRequirement.OneMustExist, true);
					_textbook.HighlightSprite = InitializeGraphic("textbook_hi", _textbook);
					_textbook.HighlightSprite.Location = new Point(-13, -16);
					break;
				case 2:
					TimeOutManager.Stop();
					NavBar.LegacyHide();
					StateManager.WaitFor(_stateVideo.Play());
					break;
				case 3:
					TimeOutManager.Start(15000);
					_stateVideo.Dispose();
					break;
				case 4:
					StateManager.WaitFor(AudioManager.PlayInstruction(_klak14));
					_textbook.StartFlashing();
					break;
				case 5:
					EnableUserInput(15000);
					_textbook.Enable();
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// After the textbook press it plays the state8 video, then narrates klak16 to klak18 while
		/// the highlight moves between the shelves, and ends by offering Move On. Unlike the
		/// earlier states, the video is disposed in step 4, after the information shelf highlight
		/// from State5 is cleared in step 3.
		/// </summary>
		[State(8)]
		public void State8()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					DisableUserInput();
					AudioManager.InterruptAllAudio();
					_textbook.StopFlashing();
					_stateVideo = InitializeVideo("state8");
					break;
				case 1:
					_stateVideo.Location = new Point(0, 0);
					_klak16 = InitializeAudio("klak16", AudioType.Response, AudioRequirement.OneMustExist, true);
					_klak17 = InitializeAudio("klak17", AudioType.Response, AudioRequirement.OneMustExist, true);
					_klak18 = InitializeAudio("klak18", AudioType.Response, AudioRequirement.OneMustExist, true);
					_klak19 = InitializeAudio("klak19", AudioType.Response, AudioRequirement.OneMustExist, true);
					break;
				case 2:
					TimeOutManager.Stop();
					NavBar.LegacyHide();
					StateManager.WaitFor(_stateVideo.Play());
					break;
				case 3:
					TimeOutManager.Start(15000);
					_infoShelf.Unhighlight();
					break;
				case 4:
					_stateVideo.Dispose();
					StateManager.WaitFor(AudioManager.Play(_klak16));
					break;
				case 5:
					StateManager.WaitFor(AudioManager.Play(_klak17));
					// The literature shelf is highlighted while klak17 plays and swapped for the
					// information shelf while klak18 plays; step 7 clears that highlight.
					_litShelf.Highlight();
					break;
				case 6:
					StateManager.WaitFor(AudioManager.Play(_klak18));
					_litShelf.Unhighlight();
					_infoShelf.Highlight();
					break;
				case 7:
					_infoShelf.Unhighlight();
					break;
				case 8:
					// This instruction is not awaited, so the Move On button becomes usable while it
					// is still playing. Pressing Move On goes through OnMoveOnButton to State9.
					AudioManager.PlayInstruction(_klak19);
					NavBar.EnableButton(NavBarButton.MoveOn, false);
					NavBar.StartFlashing(NavBarButton.MoveOn);
					EnableUserInput();
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}
		
		/// <summary>
		/// Runs once per sorting round. Step 0 builds the replayable instruction from the round's
		/// opener (klak20 in round one, klak21 in round two) plus klak22 and disables Move On;
		/// steps 1 and 2 play the same clips through the fields loaded in State1.
		/// </summary>
		[State(9)]
		public void State9()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					DisableUserInput();
					_instruction = InitializeAudioSequence(_answered == 0
																   ? InitializeAudio("klak20", AudioType.Response, AudioRequirement.OneMustExist, true)
																   : InitializeAudio("klak21", AudioType.Response, AudioRequirement.OneMustExist, true),
														   InitializeAudio("klak22", AudioType.Response, AudioRequirement.OneMustExist, true));
					NavBar.DisableButton(NavBarButton.MoveOn, true);
					break;
				case 1:
					StateManager.WaitFor(_answered == 0
											 ? AudioManager.Play(_klak20)
											 : AudioManager.Play(_klak21));
					break;
				case 2:
					StateManager.WaitFor(AudioManager.Play(_klak22));
					break;
				case 3:
					// Handlers are added on each entry and never removed, so in round two both
					// rounds' handlers are attached to each shelf. The _answered checks make only
					// the current pair act: in round one the literature shelf leads to State10 and
					// the information shelf to State11; in round two the roles swap.
					if (_answered == 0)
					{
						_litShelf.Pressed += (s, e) =>
						{
							if (_answered != 0) return;
							_infoShelf.StopFlashing();
							_litShelf.StopFlashing();
							StateManager.GoToState(10);
						};
						_infoShelf.Pressed += (s, e) =>
						{
							if (_answered != 0) return;
							_infoShelf.StopFlashing();
							_litShelf.StopFlashing();
							StateManager.GoToState(11);
						};
					}
					else
					{
						_infoShelf.Pressed += (s, e) =>
						{
							if (_answered == 0) return;
							_infoShelf.StopFlashing();
							_litShelf.StopFlashing();
							StateManager.GoToState(10);
						};
						_litShelf.Pressed += (s, e) =>
						{
							if (_answered == 0) return;
							_infoShelf.StopFlashing();
							_litShelf.StopFlashing();
							StateManager.GoToState(11);
						};
					}

					// Registering the whole sequence means a replay gives the opener followed by
					// klak22, not only the clip that played last.
					AudioManager.SetLastInstruction(_instruction);
					EnableUserInput();
					_litShelf.Enable();
					_infoShelf.Enable();
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// Handles the pick that advances the round. In round one it plays klak23 and highlights
		/// the literature shelf, then raises _answered and re-enters State9; in round two it plays
		/// klak24, highlights the information shelf and goes to State13.
		/// </summary>
		[State(10)]
		public void State10()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					DisableUserInput();
					// Both shelves are disabled at once so that no further press can start another
					// transition while the feedback plays.
					_litShelf.Disable();
					_infoShelf.Disable();
					if (_answered == 0)
					{
						_klak23 = InitializeAudio("klak23", AudioType.Response, AudioRequirement.OneMustExist, true);
					}
					else
					{
						_klak24 = InitializeAudio("klak24", AudioType.Response, AudioRequirement.OneMustExist, true);
					}
					break;
				case 1:
					if (_answered == 0)
					{
						StateManager.WaitFor(AudioManager.Play(_klak23));
						_litShelf.Highlight();
					}
					else
					{
						StateManager.WaitFor(AudioManager.Play(_klak24));
						_infoShelf.Highlight();
					}
					break;
				case 2:
					if (_answered == 0)
					{
						_litShelf.Unhighlight();
						// Example: _answered goes from 0 to 1 here, so State9 then picks klak21,
						// the round-one shelf handlers and klak28 handler stop acting, and the
						// information shelf becomes the one leading to State10.
						_answered++;
						StateManager.GoToState(9);
					}
					else
					{
						_infoShelf.Unhighlight();
						StateManager.GoToState(13);
					}
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}
		
		/// <summary>
		/// Handles the other pick. It plays klak26 with the information shelf highlighted in round
		/// one, or klak25 with the literature shelf highlighted in round two, then klak28 as an
		/// instruction. When klak28 starts, a handler moves the highlight to the advancing shelf
		/// and enables only that shelf, whose press reaches State10 through the State9 handler.
		/// </summary>
		[State(11)]
		public void State11()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					DisableUserInput();
					_litShelf.Disable();
					_infoShelf.Disable();
					// The null check loads klak25, klak26 and klak28 only on the first visit, so a
					// round-two visit reuses the same clip objects and the handlers already on
					// klak28.
					if (_klak25 == null)
					{
						_klak25 = InitializeAudio("klak25", AudioType.Response, AudioRequirement.OneMustExist, true);
						_klak26 = InitializeAudio("klak26", AudioType.Response, AudioRequirement.OneMustExist, true);
						_klak28 = InitializeAudio("klak28", AudioType.Response, AudioRequirement.OneMustExist, true);
					}
					if (_answered == 0)
					{
						// Each visit adds another Started handler; once round two begins the guard
						// makes the round-one handler return early, so only the round-two handler
						// changes the shelves.
						_klak28.Started += delegate
												{
													if (_answered != 0) return;
													_infoShelf.Unhighlight();
													_litShelf.Highlight();
													_litShelf.Enable();
												};
					}
					else
					{
						_klak28.Started += delegate
												{
													if (_answered == 0) return;
													_litShelf.Unhighlight();
													_infoShelf.Highlight();
													_infoShelf.Enable();
												};
					}
					break;
				case 1:
					if (_answered == 0)
					{
						StateManager.WaitFor(AudioManager.Play(_klak26));
						_infoShelf.Highlight();
					}
					else
					{
						StateManager.WaitFor(AudioManager.Play(_klak25));
						_litShelf.Highlight();
					}
					break;
				case 2:
					StateManager.WaitFor(AudioManager.PlayInstruction(_klak28));
					// User input is enabled only after klak28 has been waited on, while the
					// advancing shelf was already enabled when klak28 started.
					EnableUserInput();
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// Reached only from State10 after round two. It plays the closing video, loaded from the
		/// asset named state12, and loads klak27 for the final prompt.
		/// </summary>
		[State(13)]
		public void State13()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					DisableUserInput();
					_stateVideo = InitializeVideo("state12");
					break;
				case 1:
					_stateVideo.Location = new Point(0, 0);
					_klak27 = InitializeAudio("klak27", AudioType.Response, AudioRequirement.OneMustExist, true);
					break;
				case 2:
					TimeOutManager.Stop();
					NavBar.LegacyHide();
					StateManager.WaitFor(_stateVideo.Play());
					break;
				case 3:
					TimeOutManager.Start(15000);
					// After the closing video only Let's Go is left active and flashing. klak27 is
					// set as the last instruction, which a time-out replays.
					NavBar.EnableButton(NavBarButton.LetsGo, false);
					EnableUserInput();
					NavBar.StartFlashing(NavBarButton.LetsGo);
					AudioManager.SetLastInstruction(_klak27);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}
		#endregion

		#region Other Methods
		/// <summary>
		/// Sets every graphic in _bookshelf visible; before State1 step 4 fills the list, it shows
		/// nothing.
		/// </summary>
		private void ShowBookshelf()
		{
			foreach (IGraphic obj in _bookshelf)
			{
				obj.Visible = true;
			}
		}
		#endregion

		#region Non-Standard Implementations
		/// <summary>
		/// The Move On button enabled at the end of State8 leads here. It hides and disables Move On
		/// before the sorting round in State9 begins.
		/// </summary>
		public override void OnMoveOnButton()
		{
			NavBar.LegacyHide();
			NavBar.StopFlashing(NavBarButton.MoveOn);
			NavBar.DisableButton(NavBarButton.MoveOn, true);
			StateManager.GoToState(9);
		}
		#endregion
	}
}
