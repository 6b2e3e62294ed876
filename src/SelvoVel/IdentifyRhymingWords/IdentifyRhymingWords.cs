/*
 * Runs a rhyming activity over five rounds. In each round the student drags a line from a shown
 * word to the one picture of three that rhymes with it. The state methods are driven one
 * interaction number at a time by StateManager: the introduction, a game round, and separate
 * feedback states for wrong and right answers. Wrong feedback returns to the middle of the game
 * round, and right feedback advances the round or, after the fifth, plays the finale and records
 * the score. Press handlers share _clickedIcon, _pressBeganPoint and _connectingLine to draw the
 * line, and OpenNextDoor and CloseNextDoor step the lock animations in line with _timesThrough.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvoVel.Extensions;
using QuaviTix;
using QuaviTix.Effects;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using UserInput = ValneRex.Static.UserInput;

namespace SelvoVel.IdentifyRhymingWords
{
	[ActivityVisibility(ReleaseLevel.Alpha, ReleaseVisibility.Phonics)]
	[ProductFeature(Product.MakingSenseOfPhonemicAwarenessJane)]
	/// <summary>
	/// Uses rhyming words to help students practice phonemic awareness.
	/// The student needs to identify a picture that has a word that
	/// rhymes with the displayed word. The activity ends when the student
	/// gets it right five times.
	/// </summary>
	public class IdentifyRhymingWords : Activity
	{
		#region Constants
		/// <summary>
		/// ZIndex values for the scene. Later layers have larger numbers, so icons sit above the
		/// lock art, which sits above the windows and the background.
		/// </summary>
		private const int BackgroundLayer = 1;
		private const int WindowLayer = 2;
		private const int TargetLayer = 3;
		private const int LockAnimLayer = 4;
		private const int IconBaseLayer = 5;
		/// <summary>
		/// Number of rounds. It also sets how many windows and reward clips are made, and it is the
		/// denominator of the saved score.
		/// </summary>
		private const int TotalTimesThrough = 5;

		/// <summary>
		/// State identifiers. They are matched by the [State] attributes below and passed to
		/// StateManager.GoToState and EndIconDrag.
		/// </summary>
		protected const int Introduction = 1;
		protected const int Game = 2;
		protected const int Incorrect = 3;
		protected const int Correct = 4;
		
		private readonly Point WheelLocation = new Point(587, 216);

		/// <summary>
		/// The grate, door and bar lists are indexed in step with _lockGrates, _lockDoors and
		/// _lockBars, so their counts (2, 5, 6) must match the loops in InitializeLocks and
		/// PlaceLocks.
		/// </summary>
		private readonly List<Point> GrateLocations = new List<Point>
		{
			new Point(361.95, 59.45),
			new Point(361.95, 415.40)
		};

		private readonly List<Point> DoorLocations = new List<Point>
		{
			new Point(202,		44),
			new Point(429.95,	72),
			new Point(433.95,	394.95),
			new Point(204,		428.95),
			new Point(252,		236)
		};

		private readonly List<Point> BarLocations = new List<Point>
		{
			new Point(374.95,	27.5),
			new Point(425.45,	232),
			new Point(400.45,	555.45),
			new Point(174,		200),
			new Point(405.95,	273),
			new Point(759.95,	208.95)
		};
		
		/// <summary>
		/// One position per round. Window i holds the target word for round i + 1.
		/// </summary>
		private readonly List<Point> WindowLocations = new List<Point>
		{
			new Point(204, 43),
			new Point(431, 73),
			new Point(432, 394),
			new Point(204, 426),
			new Point(250, 235)
		};

		/// <summary>
		/// Three slots for the answer pictures. Slot order is decided by the shuffle in Game
		/// interaction 1.
		/// </summary>
		private readonly List<Point> IconLocations = new List<Point>
		{
			new Point(85, 150),
			new Point(85, 300),
			new Point(85, 450)
		};
		#endregion

		#region Public Functions
		/// <summary>
		/// Creates new instance of activity
		/// </summary>
		public IdentifyRhymingWords(ActivityDependencies dependencies) : base(dependencies) { }
		#endregion

		#region LifeCycle
		protected override void Init()
		{
			// Rounds are counted from 1. After the last correct answer the count reaches
			// TotalTimesThrough + 1, and that value selects the finale in Correct interaction 8.
			_timesThrough = 1;
			_masteredWords = 0;
		}
		#endregion

		#region State1_Introduction
		[State(Introduction)]		
		public void State1_Introduction()
		{
			switch(StateManager.Interaction)
			{
				case 0:
					// Picks one of several background images at random. Interaction 1 positions it
					// later, so loading and layout stay in separate steps.
					_sBackground = InitializeGraphic("Background" + RandomFactory.Next(1, 6));
					InitializeLocks();

					_instruct1 = InitializeAudio("Instruct1", AudioType.Instruction);
					_instruct2 = InitializeAudio("Instruct2");
					break;

				case 1:
					_sBackground.Location = Point.Origin;
					_sBackground.ZIndex = BackgroundLayer;

					PlaceLocks();

					StateManager.WaitFor(AudioManager.PlayInstruction(_instruct1));
					break;

				case 2:
					StateManager.WaitFor(AudioManager.PlayInstruction(_instruct2));
					break;

				case 3:
					StateManager.GoToState(Game);
					break;

				default:
					StateManager.RepeatInteraction();
					break;
			}
		}
		#endregion

		#region State2_Game
		[State(Game)]
		public void State2_Game()
		{
			switch(StateManager.Interaction)
			{
				case 0:
					_sIcons = new List<IGraphic>();
					_iconAudios = new List<IAudio>();
					_audioSuffixes = new List<IAudio>();
					// Asset names are built from the round and the slot. In round 2 this loads
					// icon2.1, icon2.2 and icon2.3 with matching audio2.x and audioSuffix2.x
					// clips.
					for(var i = 1; i <= 3; i++)
					{
						_sIcons.Add(InitializeGraphic("icon" + _timesThrough + "." + i));
						// A per-iteration local is captured so that each Started and Stopped
						// handler highlights its own sprite rather than one shared through the
						// loop variable.
						var correspondingSprite = _sIcons[i - 1];
						// Slot 1 is always the rhyming answer at load time. The shuffle in
						// interaction 1 hides this from the student.
						_sIcons[i - 1].Vars["Correct"] = ((i - 1) == 0);

						_iconAudios.Add(InitializeAudio("audio" + _timesThrough + "." + i, AudioType.Instruction));
						_iconAudios[i - 1].Started += (s, e) => correspondingSprite.Highlight();
						_iconAudios[i - 1].Stopped += (s, e) => correspondingSprite.Unhighlight();

						_audioSuffixes.Add(InitializeAudio("audioSuffix" + _timesThrough + "." + i, AudioType.Instruction));
					}
					// Taken before the shuffle, so it stays the rhyming answer's suffix however
					// the icons end up ordered.
					_targetAudioSuffix = _audioSuffixes[0];

					_sWindows = new List<IGraphic>();
					for(var i = 0; i < TotalTimesThrough; i++)
					{
						_sWindows.Add(InitializeGraphic("window_back"));
						// Windows for rounds already finished are hidden. In round 3, windows 0
						// and 1 are invisible and windows 2 to 4 show.
						if((i + 1) < _timesThrough)
							_sWindows[i].Visible = false;
					}

					_sTargetIcon = InitializeGraphic("target" + _timesThrough);
					// The current round's window is the drag endpoint for the target word, and the
					// target picture is made its child.
					_sTargetWindow = _sWindows[_timesThrough - 1];
					_sTargetIcon.ChangeParentTo(_sTargetWindow);
					_targetAudio = InitializeAudio("target" + _timesThrough, AudioType.Instruction);
					_targetAudio.Started += (s, e) => _sTargetIcon.Highlight();
					_targetAudio.Stopped += (s, e) => _sTargetIcon.Unhighlight();

					// The prompt plays Instruct3, then the target word, then Instruct3b. The audio
					// handlers recognise its start and stop by the Instruct3 record name.
					_instruct3 = InitializeAudioSequence(
						InitializeAudio("Instruct3", AudioType.Default, AudioRequirement.Required),
						_targetAudio,
						InitializeAudio("Instruct3b", AudioType.Default, AudioRequirement.Required));
					_instruct4 = InitializeAudio("Instruct4");
					_instruct6 = InitializeAudio("Instruct6");
					_instruct9 = InitializeAudio("Instruct9");
					_instruct10 = InitializeAudio("Instruct10", AudioType.Instruction);
					_instruct11 = InitializeAudio("Instruct11");
					_instruct12 = InitializeAudio("Instruct12");
					_instruct13 = InitializeAudio("Instruct13");

					_open = InitializeAudio("open", AudioType.Sfx);
					_closeOpen = InitializeAudio("closeopen", AudioType.Sfx);
					_bigOpen = InitializeAudio("bigopen", AudioType.Sfx);

					_rewardAudios = new List<IAudio>();
					// One random reward clip is picked per round. Correct interaction 0 plays the
					// clip for the current round by index.
					for(var i = 0; i < TotalTimesThrough; i++)
						_rewardAudios.Add(InitializeAudio("reward" + RandomFactory.Next(1, 11), AudioType.Instruction));
					break;

				case 1:
					for(var i = 0; i < _sWindows.Count; i++)
					{
						_sWindows[i].Location = WindowLocations[i];
						_sWindows[i].ZIndex = WindowLayer;
					}

					// Storing the target audio on the window lets a press or drag over the window
					// play the word through the same Vars lookup used for icons.
					_sTargetWindow.Vars["Audio"] = _targetAudio;
					_sTargetIcon.ZIndex = TargetLayer;
					_sTargetIcon.HighlightEffect = new TintEffect { TintColor = new Color(64, 128, 255) };
					// Setting RegPoint to the picture's centre and Location to the window's centre
					// places the picture in the middle of the window.
					_sTargetIcon.RegPoint = new Point(_sTargetIcon.Width / 2, _sTargetIcon.Height / 2);
					_sTargetIcon.Location = new Point(_sTargetWindow.Width / 2, _sTargetWindow.Height / 2);
					_sTargetWindow.Enable();
					_sTargetIcon.Enable();

					// The line is built before the shuffle, so _sIcons[0] is still the rhyming
					// answer and the other two are passed as the wrong ends.
					_connectingLine = new SpriteConnectingLine(
						InitializeRectangleSprite(),
						_sTargetWindow,
						_sIcons[0], new ISprite[] { _sIcons[1], _sIcons[2] },
						7);

					// Interaction 3 pairs icons with audios and suffixes by index, so the three
					// lists have to be reordered together here.
					_sIcons.Shuffle(_iconAudios, _audioSuffixes, RandomFactory);

					break;

				case 2:
					OpenNextDoor();
					break;

				case 3:
					if(_sOldWindow != null)
						_sOldWindow.Dispose();
					for(var i = 0; i < _sIcons.Count; i++)
					{
						_sIcons[i].Vars["Audio"] = _iconAudios[i];
						_sIcons[i].Vars["AudioSuffix"] = _audioSuffixes[i];
						_sIcons[i].Location = IconLocations[i];
						_sIcons[i].ZIndex = IconBaseLayer;
						_sIcons[i].RegPoint = new Point(_sIcons[i].NaturalWidth / 2, _sIcons[i].NaturalHeight / 2);
						_sIcons[i].HighlightEffect = new TintEffect { TintColor = new Color(64, 128, 255) };
						_sIcons[i].Enable();
					}
					break;

				case 4:
					// This call is not waited on, so the next interaction enables input while the
					// prompt is still playing.
					AudioManager.PlayInstruction(_instruct3);
					break;

				case 5:
					EnableUserInput(15000, false);
					break;

				default:
					StateManager.RepeatInteraction();
					break;
			}
		}
		#endregion

		#region State3_IncorrectChoice
		[State(Incorrect)]
		public void State3_IncorrectChoice()
		{
			switch(StateManager.Interaction)
			{
				case 0:
					// A second wrong answer in the same round gives a red booster bit and blocks
					// any green or yellow bit for that round. The first wrong answer only sets the
					// flag.
					if(_incorrectResponse)
					{
						RewardManager.AddBoosterBit(BoosterBitColor.Red);
						_canAddBoosterBits = false;
					}
					else
					{
						_incorrectResponse = true;
					}
					DisableUserInput(true);
					StateManager.WaitFor(AudioManager.Play(_targetAudio));
					break;

				case 1:
					// ChosenSprite is the sprite the line was dropped on. Its stored audio replays
					// the word the student picked.
					var audio = _connectingLine.ChosenSprite.Vars["Audio"] as IAudio;
					if(audio != null)
						StateManager.WaitFor(AudioManager.Play(audio));
					break;

				case 2:
					// The wrong picture is grayed out. It then stops flashing and keeps its look
					// when UnhighlightAllIcons runs.
					var sprite = _connectingLine.ChosenSprite as IGrayable;
					if(sprite != null)
						sprite.Disable(true);

					_connectingLine.CleanUpLine();

					StateManager.WaitFor(AudioManager.PlayInstruction(_instruct4));
					break;

				case 3:
					// The feedback contrasts the target's ending with the wrong picture's ending
					// before the retry instructions.
					StateManager.WaitFor(AudioManager.Play(_targetAudioSuffix));
					break;

				case 4:
					var audioRhymingSuffix = _connectingLine.ChosenSprite.Vars["AudioSuffix"] as IAudio;
					if(audioRhymingSuffix != null)
						StateManager.WaitFor(AudioManager.Play(audioRhymingSuffix));
					break;

				case 5:
					StateManager.WaitFor(AudioManager.PlayInstruction(_instruct11));
					break;

				case 6:
					StateManager.WaitFor(AudioManager.PlayInstruction(_instruct6));
					break;

				case 7:
					// Re-entering Game at interaction 4 replays the prompt and re-enables input
					// without reloading or reshuffling the round.
					StateManager.GoToState(Game);
					StateManager.GoToInteraction(4);
					break;

				default:
					StateManager.RepeatInteraction();
					break;
			}
		}
		#endregion

		#region State4_CorrectChoice
		[State(Correct)]
		public void State4_CorrectChoice()
		{
			switch(StateManager.Interaction)
			{
				case 0:
					// A correct first try gives green and counts as mastered. A correct answer
					// after one miss gives yellow. After two misses no bit is added.
					if(_incorrectResponse == false && _canAddBoosterBits)
					{
						RewardManager.AddBoosterBit(BoosterBitColor.Green);
						_masteredWords++;
					}
					if(_incorrectResponse && _canAddBoosterBits)
					{
						RewardManager.AddBoosterBit(BoosterBitColor.Yellow);
					}
					DisableUserInput(true);
					// Uses the reward clip picked for this round in Game interaction 0.
					StateManager.WaitFor(AudioManager.Play(_rewardAudios[_timesThrough - 1]));
					break;

				case 1:
					StateManager.WaitFor(AudioManager.Play(_targetAudio));
					break;

				case 2:
					StateManager.WaitFor(AudioManager.Play((IAudio)_connectingLine.ChosenSprite.Vars["Audio"]));
					break;

				case 3:
					StateManager.WaitFor(AudioManager.PlayInstruction(_instruct12));
					break;

				case 4:
					StateManager.WaitFor(AudioManager.Play(_targetAudioSuffix));
					break;

				case 5:
					StateManager.WaitFor(AudioManager.PlayInstruction(_instruct9));
					break;

				case 6:
					_connectingLine.CleanUpLine();
					CloseNextDoor();
					break;

				case 7:
					// Once the round number is incremented, _timesThrough - 2 is the index of the
					// window just finished. For example, after round 2 it becomes 3 and window 1
					// is copied.
					_timesThrough++;
					_sIcons.ForEach(icon => icon.Dispose());
					_sIcons.Clear();
					_sIcons = null;
					_iconAudios.Clear();
					_iconAudios = null;
					_audioSuffixes.Clear();
					_audioSuffixes = null;
					// A fresh window is drawn where the finished one was, so that spot is not left
					// empty between disposing the windows and the next round's layout.
					_sOldWindow = InitializeGraphic("window_back");
					_sOldWindow.Location = _sWindows[_timesThrough - 2].Location;
					_sOldWindow.ZIndex = WindowLayer;
					_sWindows.ForEach(window => window.Dispose());
					_sWindows.Clear();
					_sWindows = null;
					_sTargetWindow.Dispose();
					// Reward clips are released only while more rounds remain. After the fifth
					// round they are kept so that interaction 12 can pick one.
					if(_timesThrough <= TotalTimesThrough)
					{
						_rewardAudios.Clear();
						_rewardAudios = null;
					}
					break;

				case 8:
					if(_sOldWindow != null)
						_sOldWindow.Dispose();
					// After the fifth correct answer the finale runs: the last door finishes, the
					// wheel turns, bar 6 moves and the open-door animation replaces the middle
					// lock art.
					if(_timesThrough > TotalTimesThrough)
					{
						_lockDoors[4].Play(true, 8, -1);
						AudioManager.PlaySfx(_bigOpen, 0.5f);
						StateManager.WaitFor(_locksWheel.Play(true));
					}
					else
					{
						// Resets the per-round reward flags before the next round loads.
						_canAddBoosterBits = true;
						_incorrectResponse = false;
						StateManager.GoToState(Game);
					}
					break;

				case 9:
					StateManager.WaitFor(_lockBars[5].Play(true));
					break;

				case 10:
					_locksDoorOpen.Visible = true;
					_locksBGMiddle.Visible = false;
					StateManager.WaitFor(_locksDoorOpen.Play(true));
					break;

				case 11:
					_locksDoorOpen.Visible = false;
					StateManager.WaitFor(AudioManager.PlayInstruction(_instruct10));
					break;
				
				case 12:
					// Replays a random reward from the clips kept after the last round.
					StateManager.WaitFor(AudioManager.Play(_rewardAudios[RandomFactory.Next(0, _rewardAudios.Count)]));
					break;

				case 13:
					_instruct14 = InitializeAudio("Instruct14");
					break;

				case 14:
					// Saves the score as first-try correct answers out of the number of rounds,
					// for example 3 of 5.
					var activityVars = new Dictionary<string, short[]>
					{
						{ "Phonemic_Rhyming", new short[] { _masteredWords, TotalTimesThrough} }
					};
					SetPercentageScoresData(activityVars);
					// The print prompt plays only when printing is enabled. Let's Go is offered either
					// way.
					if(IsPrintingEnabled)
					{
						NavBar.EnableButton(NavBarButton.Print, false);
						StateManager.WaitFor(AudioManager.PlayInstruction(_instruct13));
					}
					NavBar.EnableButton(NavBarButton.LetsGo, false);
					EnableUserInput(15000, false);
					break;

				case 15:
					StateManager.WaitFor(AudioManager.PlayInstruction(_instruct14));
					break;

				default:
					StateManager.RepeatInteraction();
					break;
			}
		}
		#endregion

		#region UserInput
		/// <summary>
		/// Accepts presses only on the three answer pictures, the target window or the picture
		/// inside it. A press on the inner picture is treated as a press on its window, which holds
		/// the audio and is the line's endpoint.
		/// </summary>
		public override void PressBegan(Point pressPoint, ISprite sprite)
		{
			if(UserInput.IsEnabled)
			{
				var icon = sprite as IGraphic;
				if(icon != null && ((_sIcons != null && _sIcons.Contains(icon)) || _sTargetWindow == icon || _sTargetIcon == icon))
				{
					if(icon == _sTargetIcon)
						icon = _sTargetWindow;

					StartedPressOnIcon(pressPoint, icon);
				}
			}
			base.PressBegan(pressPoint, sprite);
		}

		/// <summary>
		/// Records where the drag started and on which sprite, then plays that sprite's word.
		/// </summary>
		void StartedPressOnIcon(Point pressPoint, IGraphic icon)
		{
			if(icon != null)
			{
				_clickedIcon = icon;
				_pressBeganPoint = pressPoint;

				var audio = icon.Vars["Audio"] as IAudio;
				if(audio != null)
				{
					AudioManager.Play(audio);
				}
			}
		}

		/// <summary>
		/// Drag handling runs only when a press began on an accepted sprite. EndIconDrag resets
		/// _pressBeganPoint to the offscreen location to close each gesture.
		/// </summary>
		public override void PressMoved(Point pressPoint, ISprite sprite)
		{
			if(UserInput.IsEnabled)
			{
				var icon = sprite as IGraphic;
				if(_pressBeganPoint != SpriteConstants.OffscreenLocation && _clickedIcon != null)
				{
					if(icon == _sTargetIcon)
						icon = _sTargetWindow;

					DragFromIcon(pressPoint, icon);
				}
			}
			base.PressMoved(pressPoint, sprite);
		}

		/// <summary>
		/// The line starts only after the pointer moves more than 10 units. A move of (6, 8) is
		/// exactly 10 and does not start it, while (9, 9), about 12.7, does.
		/// </summary>
		void DragFromIcon(Point pressPoint, IGraphic icon)
		{
			var difference = pressPoint - _pressBeganPoint;
			var distance = Math.Sqrt(difference.X * difference.X + difference.Y * difference.Y);

			if(distance > 10)
			{
				if(_connectingLine.IsStarted == false)
				{
					_connectingLine.StartLine(_pressBeganPoint, _clickedIcon);
				}

				_connectingLine.UpdateLine(pressPoint);

				if(icon != null)
				{
					// Only a drag from the target window to a picture, or from a picture to the
					// target window, highlights the sprite under the pointer. Checking
					// IsHighlighted plays its word once per hover, not on every move.
					if((_clickedIcon == _sTargetWindow && _sIcons.Contains(icon)) || 
						(_sIcons.Contains(_clickedIcon) && icon == _sTargetWindow))
					{
						if(icon.IsHighlighted == false)
						{
							icon.Highlight();
							var audio = icon.Vars["Audio"] as IAudio;
							if(audio != null)
							{
								AudioManager.Play(audio);
							}
						}
					}
				}
				else
					UnhighlightAllIcons();
			}
		}

		public override void PressEnded(Point pressPoint, ISprite sprite)
		{
			if(UserInput.IsEnabled)
			{
				var icon = sprite as IGraphic;
				if(_pressBeganPoint != SpriteConstants.OffscreenLocation && _clickedIcon != null)
				{
					if(icon == _sTargetIcon)
						icon = _sTargetWindow;

					EndIconDrag(icon);
				}
			}
			base.PressEnded(pressPoint, sprite);
		}

		/// <summary>
		/// EndLine returns null when the drop did not end on a valid sprite. The line is then
		/// removed and input stays open. Otherwise its true or false value picks the Correct or
		/// Incorrect state.
		/// </summary>
		void EndIconDrag(IGraphic icon)
		{
			var correct = _connectingLine.EndLine(icon);

			_pressBeganPoint = SpriteConstants.OffscreenLocation;

			if(correct != null)
			{
				var state = correct.Value ? Correct : Incorrect;
				StateManager.GoToState(state);
			}
			else
			{
				_connectingLine.CleanUpLine();
			}
		}

		/// <summary>
		/// Grayed pictures are skipped so that they keep their disabled look.
		/// </summary>
		private void UnhighlightAllIcons()
		{
			_sTargetWindow.Unhighlight();
			foreach(var icon in _sIcons)
			{
				if(icon.IsGrayed == false)
					icon.Unhighlight();
			}
		}
		#endregion

		#region AudioManager Handlers
		public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
		{
			// Matched by record name because _instruct3 is a sequence. The pictures flash while
			// its first clip plays, and grayed ones are left still.
			if(e.AudioRecord.Name == "Instruct3")
			{
				foreach(var icon in _sIcons)
				{
					if(icon.IsEnabled)
						icon.StartFlashing();
				}
			}

			// The Print and Let's Go buttons are highlighted only while the prompts that mention
			// them play.
			if(e.Audio == _instruct13)
				NavBar.Highlight(NavBarButton.Print);
			if(e.Audio == _instruct14)
				NavBar.Highlight(NavBarButton.LetsGo);
		}

		public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
		{
			if(e.AudioRecord.Name == "Instruct3")
			{
				foreach(var icon in _sIcons)
				{
					if(icon.IsEnabled)
						icon.StopFlashing();
				}
			}

			if(e.Audio == _instruct13)
				NavBar.Unhighlight(NavBarButton.Print);
			if(e.Audio == _instruct14)
				NavBar.Unhighlight(NavBarButton.LetsGo);
		}
		#endregion Audio Handlers

		#region AC_Methods
		/// <summary>
		/// The bars, doors and grates are children of the middle lock art, and the wheel is a child
		/// of the top layer. Hiding _locksBGMiddle in the finale therefore hides them together.
		/// </summary>
		private void InitializeLocks()
		{
			_locksBGMiddle = InitializeGraphic("locks_bg_middle");

			_lockBars = new List<IAnimation>();
			for(int i = 1; i <= 6; i++)
				_lockBars.Add(InitializeAnimation("locks_bar" + i, _locksBGMiddle));

			_lockDoors = new List<IAnimation>();
			for(int i = 1; i <= 5; i++)
				_lockDoors.Add(InitializeAnimation("locks_door" + i, _locksBGMiddle));

			_lockGrates = new List<IAnimation>();
			for(int i = 1; i <= 2; i++)
				_lockGrates.Add(InitializeAnimation("locks_grate" + i, _locksBGMiddle));

			_locksBGTop = InitializeGraphic("locks_bg_top", _locksBGMiddle);

			_locksWheel = InitializeAnimation("locks_wheel", _locksBGTop);
			_locksDoorOpen = InitializeAnimation("locks_door_open");
		}

		private void PlaceLocks()
		{
			_locksBGMiddle.Location = new Point(0, 0);
			_locksBGMiddle.ZIndex = LockAnimLayer;

			for(int i = 0; i < 6; i++)
				_lockBars[i].Location = BarLocations[i];

			for(int i = 0; i < 5; i++)
				_lockDoors[i].Location = DoorLocations[i];

			for(int i = 0; i < 2; i++)
				_lockGrates[i].Location = GrateLocations[i];

			_locksBGTop.Location = new Point(0, 0);

			_locksWheel.Location = WheelLocation;

			_locksDoorOpen.Location = new Point(0, 0);
			_locksDoorOpen.ZIndex = LockAnimLayer;
			// The open-door animation stays hidden until Correct interaction 10 swaps it in for
			// the middle lock art.
			_locksDoorOpen.Visible = false;
		}

		/// <summary>
		/// Each door's animation is played in pieces whose bounds meet. Round 1 closes door 0 with
		/// (3, 6), and round 2 resumes it with (6, -1). Later doors close with (4, 8) and resume
		/// with (8, -1).
		/// </summary>
		private void CloseNextDoor()
		{
			if(_timesThrough == 1)
			{
				StateManager.WaitFor(_lockDoors[0].Play(true, 3, 6));
			}
			else
			{
				StateManager.WaitFor(_lockDoors[_timesThrough - 1].Play(true, 4, 8));
			}
			AudioManager.PlaySfx(_open, 0.5f);
		}

		/// <summary>
		/// Each round finishes the previous door and starts the current one. A timer set for 300
		/// then triggers that round's bar and grate animations while the door plays. Any earlier
		/// timer is disposed first so that only one is pending.
		/// </summary>
		private void OpenNextDoor()
		{
			if(_timesThrough == 1)
			{
				StateManager.WaitFor(_lockDoors[0].Play(true, 0, 3));
				if(_secondaryAction != null)
					_secondaryAction.Dispose();
				_secondaryAction = Factory.ActivityTimerFactory.Create(300, Bar1AndGrate1);
				_secondaryAction.Start();
				AudioManager.PlaySfx(_open, 0.5f);
			}

			else if(_timesThrough == 2)
			{
				StateManager.WaitFor(_lockDoors[0].Play(true, 6, -1));
				StateManager.WaitFor(_lockDoors[1].Play(true, 0, 4));
				if(_secondaryAction != null)
					_secondaryAction.Dispose();
				_secondaryAction = Factory.ActivityTimerFactory.Create(300, Bar2);
				_secondaryAction.Start();
				AudioManager.PlaySfx(_closeOpen, 0.5f);
			}

			else if(_timesThrough == 3)
			{
				StateManager.WaitFor(_lockDoors[1].Play(true, 8, -1));
				StateManager.WaitFor(_lockDoors[2].Play(true, 0, 4));
				if(_secondaryAction != null)
					_secondaryAction.Dispose();
				_secondaryAction = Factory.ActivityTimerFactory.Create(300, Bar3AndGrate2);
				_secondaryAction.Start();
				AudioManager.PlaySfx(_closeOpen, 0.5f);
			}

			else if(_timesThrough == 4)
			{
				StateManager.WaitFor(_lockDoors[2].Play(true, 8, -1));
				StateManager.WaitFor(_lockDoors[3].Play(true, 0, 4));
				if(_secondaryAction != null)
					_secondaryAction.Dispose();
				_secondaryAction = Factory.ActivityTimerFactory.Create(300, Bar4);
				_secondaryAction.Start();
				AudioManager.PlaySfx(_closeOpen, 0.5f);
			}
			
			else if(_timesThrough == 5)
			{
				StateManager.WaitFor(_lockDoors[3].Play(true, 8, -1));
				StateManager.WaitFor(_lockDoors[4].Play(true, 0, 4));
				if(_secondaryAction != null)
					_secondaryAction.Dispose();
				_secondaryAction = Factory.ActivityTimerFactory.Create(300, Bar5);
				_secondaryAction.Start();
				AudioManager.PlaySfx(_closeOpen, 0.5f);
			}
		}

		/// <summary>
		/// Timer callbacks. Each round moves the bar with the same index, and rounds 1 and 3 also
		/// move a grate.
		/// </summary>
		private void Bar1AndGrate1(object sender, ActivityTimerEventArgs e)
		{
			_lockBars[0].Play(true);
			_lockGrates[0].Play(true);
		}

		private void Bar2(object sender, ActivityTimerEventArgs e)
		{
			_lockBars[1].Play(true);
		}

		private void Bar3AndGrate2(object sender, ActivityTimerEventArgs e)
		{
			_lockBars[2].Play(true);
			_lockGrates[1].Play(true);
		}

		private void Bar4(object sender, ActivityTimerEventArgs e)
		{
			_lockBars[3].Play(true);
		}

		private void Bar5(object sender, ActivityTimerEventArgs e)
		{
			_lockBars[4].Play(true);
		}
		#endregion

		#region Variables
		// Icons
		List<IGraphic> _sIcons;
		List<IGraphic> _sWindows;

		IGraphic _sBackground;
		IGraphic _sOldWindow;
		IGraphic _sTargetWindow;
		IGraphic _sTargetIcon;
		/// <summary>
		/// Read-only access for subclasses to the target window, the answer pictures and the
		/// connecting line. _SIcons is null between Correct interaction 7 and the next round's
		/// load.
		/// </summary>
		protected IGraphic STargetWindow
		{
			get { return _sTargetWindow; }
		}
		protected List<IGraphic> _SIcons
		{
			get { return _sIcons; }
		}

		IGraphic _clickedIcon;

		SpriteConnectingLine _connectingLine;
		protected SpriteConnectingLine _ConnectingLine
		{
			get { return _connectingLine; }
		}
		List<IAudio> _iconAudios;
		List<IAudio> _audioSuffixes;
		List<IAudio> _rewardAudios;
        /// <summary>
        /// Cleared by a second wrong answer and restored when the next round starts. While it is
        /// false, Correct adds no booster bit.
        /// </summary>
        bool _canAddBoosterBits = true;

		IAudio _open;
		IAudio _closeOpen;
		IAudio _bigOpen;
		IAudio _targetAudio;
		IAudio _targetAudioSuffix;
		
		// Voiceover
		IAudio _instruct1;
		IAudio _instruct2;
		AudioSequence _instruct3;
		IAudio _instruct4;
		IAudio _instruct6;
		IAudio _instruct9;
		IAudio _instruct10;
		IAudio _instruct11;
		IAudio _instruct12;
		IAudio _instruct13;
		IAudio _instruct14;

		// Animations
		IGraphic _locksBGMiddle;
		IGraphic _locksBGTop;
		List<IAnimation> _lockBars;
		List<IAnimation> _lockDoors;
		List<IAnimation> _lockGrates;
		IAnimation _locksDoorOpen;
		IAnimation _locksWheel;
		IActivityTimer _secondaryAction;

		// Logic Variables
		short _masteredWords = 0;
		/// <summary>
		/// Set by the first wrong answer in a round and then used to choose yellow rather than
		/// green.
		/// </summary>
		bool _incorrectResponse = false;
		int _timesThrough;
		Point _pressBeganPoint;
		#endregion

		#region Dispose
		protected override void Dispose(bool disposing)
		{
			// Stops any bar or grate timer that is still pending so that it cannot fire after the
			// activity is torn down.
			if(_secondaryAction != null)
			{
				_secondaryAction.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion
	}
}
