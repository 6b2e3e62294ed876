/*
 * Runs a narrated lesson about chopping a long word into parts, driven by StateManager: each
 * [State] method is called again and again and switches on StateManager.Interaction, with each
 * case either setting up sprites and audio or starting media handed to StateManager.WaitFor. Play
 * opens on a four-option question; the learner presses an answer and confirms with the checkmark,
 * and option index 3 leads to RightOption while any other leads to WrongOption, which forces that
 * choice. The states that follow have the learner click where the prefix ends, then see its
 * meaning. Next the learner clicks the suffix dot and sees its meaning, and play ends on a
 * four-step summary. Sprites live in fields because objects made in one state are shown, reused or
 * disposed in later ones, so the states must run in their coded order. Press handlers move between
 * states with GoToState, and TimedOut sends the two dot-clicking steps back to replay their chop
 * video.
 */
using System;
using System.Linq;
using QuaviTix;
using QuaviTix.Effects;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Sprites;
using ValneRex.Static;


namespace SelvoVel.WordChop
{
	using UserInput = ValneRex.Static.UserInput;
	using FontFamily = QuaviTix.FontFamily;
	[ActivityVisibility(ReleaseLevel.Gamma, ReleaseVisibility.Live)]
	[ProductFeature(Product.TENV_Renewal)]
	public class WordChop : Activity
	{
		#region Constants
		private const string Question = "What do you do when you see a long word?";
		/// <summary>
		/// Index 3 is the answer AnswerCheckPressed treats as right; every other index leads to
		/// WrongOption. The array needs NumberOfMenuOptions entries because Intro_State indexes it
		/// by that count.
		/// </summary>
		private readonly string[] _answers = { "a. Ask a friend.", "b. Pass out.", "c. Ignore it.", "d. Look for word parts." };
		/// <summary>
		/// Shown one per line at the end of SuffixMeaning, each revealed alongside its narration
		/// clip.
		/// </summary>
		private readonly string[] _steps = { "1. Realize you don't know", "2. Chop it up", "3. Figure out the meaning", "4. Check the context" };
		private const int NumberOfMenuOptions = 4;
		/// <summary>
		/// Layer values for ZIndex, used for backgrounds, full-screen videos and the sprites placed
		/// over the videos.
		/// </summary>
		private const int Z_Background = 10;
		private const int Z_Video = 20;
		private const int Z_Overlay = 30;
		#endregion

		#region States
		/// <summary>
		/// State ids passed to GoToState and matched in TimedOut; the dot handler in RightOption
		/// uses the literals 5 and 4, which equal CorrectChop and WrongChop.
		/// </summary>
		protected const int Intro = 1;
		protected const int WrongOption = 2;
		protected const int RightOption = 3;
		protected const int WrongChop = 4;
		protected const int CorrectChop = 5;
		protected const int PrefixMeaning = 6;
		protected const int CorrectSuffix = 7;
		protected const int SuffixMeaning = 8;
		#endregion

		#region Repetition States
		/// <summary>
		/// Interaction numbers used by TimedOut, not state ids. 10 is the PrefixMeaning case that
		/// replays the suffix chop video; 7 below is the RightOption case that replays the prefix
		/// chop video and is never passed to GoToState despite sharing its value with
		/// CorrectSuffix.
		/// </summary>
		private const int RepeatChopItOffSuffix = 10;
		private const int RepeatChopItOff = 7;
		#endregion

		#region Persistent Sprites
		private IVideo _introAnimation;
		private IVideo _transform;
		private IVideo _wrongChopSmash;
		private IVideo _findThePrefix;
		private IVideo _chopPrefix;
		private IVideo _chopSuffix;
		private IVideo _findTheSuffix;
		private IVideo _preConclusion;

		/// <summary>
		/// Looped four times with its sound in SuffixMeaning.
		/// </summary>
		private IAnimation _fullAnimation;

		/// <summary>
		/// One clip per answer, loaded as NickAudio 5 through 8 and played as each option is read
		/// out or pressed.
		/// </summary>
		private IAudio[] _answerAudios;
		private IAudio _chooseYourStrategy;
		private IAudio _questionAudio;	
		private IAudio _thatsWhatIUsedToDo;
		private IAudio _tryThisOne;
		private IAudio _youAreBrilliant;
		private IAudio _screenClose;
		private IAudio _screenOpen;
		private IAudio _unAudio;
		private IAudio _iKnowPrefix;
		private IAudio _clickToLearnMore;
		private IAudio _unMeansNot;
		private IAudio _whenUnComesBefore;
		private IAudio _fulAudio;
		private IAudio _fulMeansALot;
		private IAudio _soNextTime;
		private IAudio _realizeDontKnow;
		private IAudio _nextIsFunPart;
		private IAudio _wordChop;
		private IAudio _figureOutWhatEachPartMeans;
		private IAudio _doAContextCheck;
		private IAudio _looksLikeYouGotIt;
		private IAudio _letsGo;
		private IAudio _fullAnimationAudio;
		
		/// <summary>
		/// Two dots in RightOption, where index 0 is the correct cut; CorrectChop disposes both.
		/// </summary>
		private IGraphic[] _prefixDots;
		/// <summary>
		/// Hit areas placed above and to the left of each dot; nulled in CorrectChop and rebuilt as
		/// a one-element array in PrefixMeaning for the suffix dot.
		/// </summary>
		private IGraphic[] _dotClickAreas;
		private IGraphic _plainBackground;
		private IGraphic _screenLeft;
		private IGraphic _screenRight;
		private IGraphic _unGraphic;
		private IGraphic _unHighlight;
		private IGraphic _smile;
		private IGraphic _frown;
		private IGraphic _suffixDot;
		private IGraphic _fulGraphic;
		private IGraphic _fulHighlight;
		private IGraphic _ful2Highlight;
		/// <summary>
		/// Disposed and re-created with a different image in PrefixMeaning and again in
		/// SuffixMeaning.
		/// </summary>
		private IGraphic _nickBackground;
		private IGraphic _checkmark;
		private IGraphic _checkmarkhi;
		private IGraphic[] _answerboxes;

		private IText[] _answerTexts;
		private IText[] _stepTexts;
		private IText _questionText;
		private IText _happyText;
		#endregion

		#region Local Vars
		/// <summary>
		/// Cursor into the options during the Intro read-aloud loop, running from 0 to 4.
		/// </summary>
		private int _displayedOptions;
		/// <summary>
		/// Counter shared by two loops: the happy/unhappy toggle in PrefixMeaning and the animation
		/// repeats in SuffixMeaning, which resets it to 0 first.
		/// </summary>
		private int _happyUnHappyCount;
		#endregion

		public WordChop(ActivityDependencies dependencies) : base(dependencies) { }

		#region Properties
		/// <summary>
		/// These hand derived classes the fields as currently set, which can be null or disposed
		/// depending on the state reached.
		/// </summary>
		protected IText[] AnswerTests {
			get { return _answerTexts; }
		}

		protected IGraphic[] DotClickAreas {
			get { return _dotClickAreas; }
		}

		protected IGraphic UnGraphic {
			get { return _unGraphic; }
		}

		protected IGraphic FulGraphic {
			get { return _fulGraphic; }
		}

		protected IGraphic CheckMark {
			get { return _checkmark; }
		}
		#endregion

		#region States
		/// <summary>
		/// Loads the question screen, plays the intro video, reads the question, then reads each
		/// option in turn before handing control to the learner.
		/// </summary>
		[State(Intro)]
		public void Intro_State()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					_introAnimation = InitializeVideo("WC_intro");
					_answerboxes = new IGraphic[NumberOfMenuOptions];
					_plainBackground = InitializeGraphic("WC_plainback");
					_checkmark = InitializeGraphic("WC_check_button");
					_checkmarkhi = InitializeGraphic("WC_check_button_hi");
					_checkmark.HighlightSprite = _checkmarkhi;
					for (var i = 0; i < NumberOfMenuOptions; i++)
					{
						_answerboxes[i] = InitializeGraphic("WC_answerbox");
						_answerboxes[i].HighlightSprite = InitializeGraphic("WC_answerbox_hi");
					}
					_questionText = InitializeText();
					_answerTexts = new IText[NumberOfMenuOptions];
					for (var i = 0; i < NumberOfMenuOptions; i++)
						_answerTexts[i] = InitializeText();
					_answerAudios = new IAudio[NumberOfMenuOptions];
					for (var i = 0; i < NumberOfMenuOptions; i++)
						_answerAudios[i] = NickAudio(i + 5);
					break;
				case 1:
					_checkmark.GraySprite = InitializeGraphic("WC_check_button_dim");
					DisableUserInput(true);
					_introAnimation.Location = new Point(0,0);
					StateManager.WaitFor(_introAnimation.Play());
					break;
				case 2:
					_introAnimation.Dispose();
					_introAnimation = null;
					_questionAudio = NickAudio(3);
					_chooseYourStrategy = NickAudio(4);
					break;
				case 3:
					_questionText.SetText(Question);
					StyleQuestionText(_questionText);
					_plainBackground.Location = new Point(0, 0);
					StateManager.WaitFor(AudioManager.Play(_questionAudio));
					break;
				case 4:
					// The instruction is waited on while the options are laid out in the same
					// pass.
					StateManager.WaitFor(AudioManager.PlayInstruction(_chooseYourStrategy));
					for (var i = 0; i < NumberOfMenuOptions; i++)
					{
						PlaceButtons(_answerboxes[i], i);
						StyleAnswerText(_answerTexts[i], i);
						_answerTexts[i].SetText(_answers[i]);
						_answerTexts[i].Visible = true;
					}
					// Reset so that interactions 5 and 6 walk options 0 through 3.
					_displayedOptions = 0;
					_checkmark.Location = new Point(650,300);
					_checkmark.Visible = true;
					_checkmark.Gray();
					// Confirms whichever box is highlighted; the button stays grayed until an
					// answer text is pressed.
					_checkmark.Pressed += (sender, args) => AnswerCheckPressed();
					break;
				case 5:
					// Interactions 5 and 6 form a loop: 5 lights the next box alone and plays its
					// clip, and 6 returns to 5 until all four are read. With _displayedOptions at
					// 3, this pass reads option d and leaves the cursor at 4, so 6 takes its else
					// branch.
					if (_displayedOptions < NumberOfMenuOptions)
					{
						for (var i = 0; i < NumberOfMenuOptions; i++)
							_answerboxes[i].Unhighlight();
						_answerboxes[_displayedOptions].Highlight();
						StateManager.WaitFor(AudioManager.Play(_answerAudios[_displayedOptions]));
						_displayedOptions++;
					}
					break;
				case 6:
					if (_displayedOptions < NumberOfMenuOptions)
						StateManager.GoToInteraction(5);
					else
					{
						// Only the last box is still lit after the loop.
						_answerboxes[3].Unhighlight();
						// TimedOut has no case for this state, so a timeout here goes to the base
						// class.
						EnableUserInput(15000, false);
						foreach (var text in _answerTexts)
							text.Enable();
					}
					break;
				// Past the last case the interaction repeats, which holds every state idle until a
				// press handler calls GoToState.
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// Reached when a wrong box was confirmed: grays options a to c, flashes d and removes the
		/// checkmark, so pressing d's text is the only way on.
		/// </summary>
		[State(WrongOption)]
		public void WrongOption_State()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					DisableUserInput(true);
					_thatsWhatIUsedToDo = NickAudio(9);
					_tryThisOne = NickAudio(10);
					break;
				case 1:
					_checkmark.Unhighlight();
					StateManager.WaitFor(AudioManager.Play(_thatsWhatIUsedToDo));
					break;
				case 2:
					// The loop stops before index 3, leaving only the right answer active.
					for (var i = 0; i < NumberOfMenuOptions - 1; i++)
					{
						_answerTexts[i].Gray();
						_answerTexts[i].Disable();
						_answerboxes[i].Unhighlight();
						_answerboxes[i].Disable(true);
					}
					_answerboxes[3].StartFlashing();
					// With the checkmark gone and box 1 disabled, the handler in StyleAnswerText
					// sends a text press straight to RightOption.
					_checkmark.Dispose();
					break;
				case 3:
					StateManager.WaitFor(AudioManager.PlayInstruction(_tryThisOne));
					break;
				case 4:
					EnableUserInput(15000, false);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// Clears the question screen, plays the transform and find-prefix videos, then places two
		/// flashing dots for the learner to choose where to cut.
		/// </summary>
		[State(RightOption)]
		public void RightOption_State()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					DisableUserInput(true);
					_youAreBrilliant = NickAudio(11);
					_nickBackground = InitializeGraphic("WC_findpreBackground");
					_transform = InitializeVideo("WC_transform");
					break;
				case 1:
					_questionText.Visible = false;
					for (var i = 0; i < NumberOfMenuOptions; i++)
					{
						_answerTexts[i].Dispose();
						_answerboxes[i].Dispose();
					}
					_checkmark.Dispose();
					_questionText.Dispose();
					break;
				case 2:
					StateManager.WaitFor(AudioManager.Play(_youAreBrilliant));
					break;
				case 3:
					_plainBackground.Visible = false;
					DisableUserInput(true);
					_transform.Location = new Point(0, 0); _transform.ZIndex = Z_Video;
					_nickBackground.Location = new Point(0,0); _nickBackground.ZIndex = 10; _nickBackground.Visible = true;
					StateManager.WaitFor(_transform.Play());
					break;
				case 4:
					_transform.Dispose();
					_findThePrefix = InitializeVideo("WC_findprefix");
					break;
				case 5:
					_findThePrefix.Location = new Point(0,0); _findThePrefix.ZIndex = Z_Video;
					StateManager.WaitFor(_findThePrefix.Play());
					break;
				case 6:
					_findThePrefix.Dispose();
					// Each video is disposed once its interaction ends, and the next one is loaded
					// a pass before it plays.
					_chopPrefix = InitializeVideo("WC_chopitoff");
					_prefixDots = new IGraphic[2];
					_prefixDots[0] = InitializeGraphic("WC_dot_hilite");
					_prefixDots[1] = InitializeGraphic("WC_dot_hilite");
					_dotClickAreas = new IGraphic[2];
					_dotClickAreas[0] = InitializeGraphic("WC_dot_clickarea");
					_dotClickAreas[1] = InitializeGraphic("WC_dot_clickarea");
					break;
				case 7:
					// Input stays off while the chop video plays; a timeout restarts from here
					// after TimedOut has re-enabled it.
					UserInput.Disable();
					_chopPrefix.Location = new Point(0, 0);
					_chopPrefix.ZIndex = Z_Video;
					StateManager.WaitFor(_chopPrefix.Play());
					break;
				case 8:
					EnableUserInput(15000, false);
					break;
				case 9:
					// Setup runs only while the first dot is still at
					// SpriteConstants.OffscreenLocation; once placed, later passes through this
					// case after a timeout skip it and attach no second Pressed handler.
					if (_prefixDots[0].Location == SpriteConstants.OffscreenLocation)
					{
						_prefixDots[0].Location = new Point(296, 481);
						_prefixDots[1].Location = new Point(410, 481);
						_prefixDots[0].ZIndex = Z_Overlay;
						_prefixDots[1].ZIndex = Z_Overlay;
						for (var i = 0; i < 2; i++)
						{
							// The first dot ends up at (289, 474) and the second at (463, 474).
							_prefixDots[i].Location = new Point(i == 0 ? 289 : 463, 474);
							_prefixDots[i].HighlightEffect = new TintEffect { TintColor = new Color(0, 0, 0, 0) };
							_prefixDots[i].SetColor(Colors.Black);
							_prefixDots[i].StartFlashing();
							// Index is stored so the two sprites can be told apart; the press
							// handler reads it from the click area.
							_prefixDots[i].Vars["Index"] = i;
							_prefixDots[i].Height = 30;
							_prefixDots[i].Width = 30;
							// The click area sits 15 left of its dot and 30 above it: for dot 0 at
							// (289, 474) it is at (274, 444).
							_dotClickAreas[i].Location = new Point(_prefixDots[i].Location.X - 15, _prefixDots[i].Location.Y - 30);
							_dotClickAreas[i].ZIndex = Z_Overlay;
							_dotClickAreas[i].Vars["Index"] = i;
							_dotClickAreas[i].Enable();
							// Both dots are highlighted before leaving. Index 0 goes to
							// CorrectChop (5), and any other index goes to WrongChop (4).
							_dotClickAreas[i].Pressed += (s, e) =>
							{
								DisableUserInput(true);
								_prefixDots[0].Highlight();
								_prefixDots[1].Highlight();
								var index = (int)((IGraphic)s).Vars["Index"];
								StateManager.GoToState(index == 0 ? 5 : 4);
							};
						}
					}
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// Plays the smash video for a wrong cut, then shows only the first dot. Click area 1 is
		/// disabled, so click area 0 remains, and its RightOption handler still leads to
		/// CorrectChop.
		/// </summary>
		[State(WrongChop)]
		public void WrongChop_State()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					DisableUserInput(true);
					_chopPrefix.Dispose();
					_wrongChopSmash = InitializeVideo("WC_smash");
					break;
				case 1:
					_dotClickAreas[1].Disable();
					_prefixDots[1].Visible = false;
					_prefixDots[0].Visible = false;
					_wrongChopSmash.Location = new Point(0, 0);
					_wrongChopSmash.ZIndex = Z_Video;
					StateManager.WaitFor(_wrongChopSmash.Play());
					break;
				case 2:
					_wrongChopSmash.Dispose();
					_wrongChopSmash = null;
					_prefixDots[0].Visible = true;
					_prefixDots[0].StartFlashing();
					EnableUserInput(15000, false);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// Entered from a click on dot 0: releases both dots, plays the prefix chop video, enlarges
		/// the cut piece and closes the screens behind it, then waits for a press on the piece.
		/// </summary>
		[State(CorrectChop)]
		public void CorrectChop_State()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					DisableUserInput(true);
					_dotClickAreas[0].Dispose();
					_dotClickAreas[1].Dispose();
					// Nulled so that PrefixMeaning builds a fresh one-element array.
					_dotClickAreas = null;
					_prefixDots[0].Dispose();
					_prefixDots[1].Dispose();
					_prefixDots = null;
					_chopPrefix.Dispose();
					// The field now holds a different video.
					_chopPrefix = InitializeVideo("WC_chopPrefix");
					_screenClose = InitializeAudio("WC_door_close", AudioType.Sfx);
					_screenOpen = InitializeAudio("WC_door_open", AudioType.Sfx);
					_unAudio = NickAudio(17);
					_iKnowPrefix = NickAudio(18);
					_clickToLearnMore = NickAudio(19);
					_screenLeft = InitializeGraphic("WC_screen_blossom_left");
					_screenRight = InitializeGraphic("WC_screen_blossom_right");
					_unGraphic = InitializeGraphic("WC_un");
					_unHighlight = InitializeGraphic("WC_un_hilite");
					break;
				case 1:
					_chopPrefix.Location = new Point(0, 0);
					_chopPrefix.ZIndex = Z_Video;
					StateManager.WaitFor(_chopPrefix.Play());
					break;
				case 2:
					// The piece grows from 66x30 at (164, 476) to 154x75 at (321, 388), with both
					// changes lasting 416, while the screens slide shut.
					_unGraphic.Resize(66, 30);
					_unGraphic.Location = new Point(164, 476);
					_unGraphic.ZIndex = Z_Overlay;
					StateManager.WaitFor(_unGraphic.ResizeTo(154, 75, 416));
					StateManager.WaitFor(_unGraphic.MoveTo(new Point(321, 388), duration: 416));
					_screenLeft.ZIndex = Z_Overlay;
					_screenRight.ZIndex = Z_Overlay;
					CloseScreens();
					break;
				case 3:
					StateManager.WaitFor(AudioManager.Play(InitializeAudioSequence(_unAudio, _iKnowPrefix)));
					_unGraphic.HighlightSprite = _unHighlight;
					break;
				case 4:
					// Not waited on, so input opens while the instruction is still playing.
					AudioManager.PlayInstruction(_clickToLearnMore);
					EnableUserInput(15000, false);
					_unGraphic.StartFlashing();
					_unGraphic.Enable();
					_unGraphic.Pressed += (s, e) =>
					{
						DisableUserInput(true);
						StateManager.GoToState(PrefixMeaning);
					};
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// Shows what the prefix does by toggling happy and unhappy, then opens the screens, plays
		/// the find-suffix video and places a single dot to click.
		/// </summary>
		[State(PrefixMeaning)]
		public void PrefixMeaning_State()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					DisableUserInput(true);
					_chopPrefix.Dispose();
					_unMeansNot = NickAudio(20);
					_whenUnComesBefore = NickAudio(21);
					_smile = InitializeGraphic("WC_smile");
					_frown = InitializeGraphic("WC_frown");
					_dotClickAreas = new IGraphic[1];
					_dotClickAreas[0] = InitializeGraphic("WC_dot_clickarea");
					_happyText = InitializeText("WC_dot_hilite");
					_nickBackground.Dispose();
					break;
				case 1:
					_nickBackground = InitializeGraphic("WC_findsufBackground");
					_unGraphic.StopFlashing();
					StateManager.WaitFor(AudioManager.Play(_unMeansNot));
					break;
				case 2:
					_nickBackground.Location = Point.Origin;
					_nickBackground.ZIndex = Z_Background;
					_nickBackground.Visible = true;
					_smile.Location = new Point(254, 60);
					_smile.ZIndex = Z_Overlay;
					_frown.Location = new Point(278, 83);
					_frown.ZIndex = Z_Overlay;
					_frown.Visible = false;
					_smile.HighlightSprite = _frown;
					_happyText.Location = new Point(300,26);
					_happyText.ZIndex = Z_Overlay;
					_happyText.SetText("happy");
					_happyText.Height = 50;
					_happyText.Width = 200;
					_happyText.TextAlignment = TextAlignment.Center;
					_happyText.FontFamily = FontFamily.NickFont;
					_happyText.FontSize = (float)36;
					break;
				case 3:
					StateManager.WaitFor(AudioManager.Play(_whenUnComesBefore));
					break;
				case 4:
					// With interactions 5 and 6 this runs seven times for counts 0 to 6: even
					// counts show the smile and "happy", odd counts the frown and "unhappy", so
					// the sequence ends on happy. A count of 7 jumps to interaction 7.
					if (_happyUnHappyCount < 7)
					{
						if (_happyUnHappyCount % 2 == 1)
						{
							_smile.Visible = false;
							_frown.Visible = true;
							_happyText.SetText("unhappy");
						}
						else
						{
							_smile.Visible = true;
							_frown.Visible = false;
							_happyText.SetText("happy");
						}
						_happyUnHappyCount++;
					}
					else
						StateManager.GoToInteraction(7);
					break;
				case 5:
					// Holds each face for 1200 before interaction 6 sends the flow back to 4.
					StateManager.WaitFor(Delay(1200, true));
					break;
				case 6:
					StateManager.GoToInteraction(4);
					break;
				case 7:
					_smile.Visible = false;
					_frown.Visible = false;
					_happyText.Visible = false;
					_unGraphic.Visible = false;
					_findTheSuffix = InitializeVideo("WC_findsuff");
					// Slides the screens off so the suffix video can be seen.
					OpenScreens();
					break;
				case 8:
					_findTheSuffix.Location = new Point(0, 0); _findTheSuffix.ZIndex = Z_Video;
					StateManager.WaitFor(_findTheSuffix.Play());
					break;
				case 9:
					_findTheSuffix.Dispose();
					_chopSuffix = InitializeVideo("WC_chopitoff_2");
					_suffixDot = InitializeGraphic("WC_dot_hilite");
					// A timeout goes back to interaction 10, so the press handler is attached here, once.
					_dotClickAreas[0].Pressed += (s, e) =>
					{
						DisableUserInput(true);
						_suffixDot.Visible = false;
						_suffixDot.Disable();
						StateManager.GoToState(CorrectSuffix);
					};
					break;
				case 10:
					// A timeout lands here through RepeatChopItOffSuffix, and the video plays
					// again.
					UserInput.Disable();
					_chopSuffix.Location = new Point(0, 0);
					_chopSuffix.ZIndex = Z_Video;
					StateManager.WaitFor(_chopSuffix.Play());
					break;
				case 11:
					_suffixDot.Location = new Point(485, 474);
					_suffixDot.ZIndex = Z_Overlay;
					_suffixDot.HighlightEffect = new TintEffect { TintColor = new Color(0, 0, 0, 0) };
					_suffixDot.SetColor(Colors.Black);
					_suffixDot.StartFlashing();
					_suffixDot.Height = 30;
					_suffixDot.Width = 30;
					// Same offset as in RightOption: the dot at (485, 474) gives a click area at
					// (470, 444).
					_dotClickAreas[0].Location = new Point(_suffixDot.Location.X - 15, _suffixDot.Location.Y - 30);
					_dotClickAreas[0].ZIndex = Z_Overlay;
					break;
				case 12:
					EnableUserInput(15000, false);
					_dotClickAreas[0].Enable();
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// Plays the suffix chop video, brings new screens in and grows the cut piece, then waits
		/// for a press on it.
		/// </summary>
		[State(CorrectSuffix)]
		public void CorrectSuffix_State()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					DisableUserInput(true);
					_suffixDot.Dispose();
					_chopSuffix.Dispose();
					_chopSuffix = InitializeVideo("WC_chopSuffix");
					_fulAudio = NickAudio(23);
					break;
				case 1:
					_chopSuffix.Location = new Point(0, 0);
					_chopSuffix.ZIndex = Z_Video;
					StateManager.WaitFor(_chopSuffix.Play());
					break;
				case 2:
					_chopSuffix.Dispose();
					// Creates fresh screen sprites and slides them shut behind the piece.
					PushScreens();
					_fulGraphic = InitializeGraphic("WC_ful");
					_fulHighlight = InitializeGraphic("WC_ful_hilite");
					_fulGraphic.Location = new Point(501, 462);
					_fulGraphic.ZIndex = Z_Overlay;
					_fulGraphic.Resize(70, 46);
					// The piece grows from 70x46 at (501, 462) to 165x104 at (308, 361), with both
					// changes lasting 416.
					StateManager.WaitFor(_fulGraphic.ResizeTo(165, 104, 416));
					StateManager.WaitFor(_fulGraphic.MoveTo(new Point(308, 361), duration: 416));
					break;
				case 3:
					StateManager.WaitFor(AudioManager.Play(_fulAudio));
					break;
				case 4:
					// Reuses the clip loaded in CorrectChop.
					StateManager.WaitFor(AudioManager.PlayInstruction(_clickToLearnMore));
					break;
				case 5:
					EnableUserInput(15000, false);
					_fulGraphic.HighlightSprite = _fulHighlight;
					_fulGraphic.StartFlashing();
					_fulGraphic.Enable();
					_fulGraphic.Pressed += (s, e) =>
					{ 
						_fulGraphic.StopFlashing();
						DisableUserInput(true);
						StateManager.GoToState(SuffixMeaning);
					};
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// Loops the animation four times to show the suffix, opens and releases the screens, plays
		/// the closing video, then reads the four steps and ends on the nav bar.
		/// </summary>
		[State(SuffixMeaning)]
		public void SuffixMeaning_State()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					_fullAnimation = InitializeAnimation("WC_full");
					_fullAnimationAudio = InitializeAudio("WC_full_sfx", AudioType.Effect);
					_letsGo = InitializeAudio("WC_LetsGo_nick", AudioType.Nick);
					_fulMeansALot = NickAudio(24);
					_soNextTime = NickAudio(33);
					_realizeDontKnow = NickAudio(34);
					_nextIsFunPart = NickAudio(35);
					_wordChop = NickAudio(12);
					_figureOutWhatEachPartMeans = NickAudio(36);
					_doAContextCheck = NickAudio(37);
					_looksLikeYouGotIt = NickAudio(38);
					_ful2Highlight = InitializeGraphic("WC_ful2_hilite");
					// Reset because PrefixMeaning left the counter at 7.
					_happyUnHappyCount = 0;
					_nickBackground.Dispose();
					break;
				case 1:
					StateManager.WaitFor(AudioManager.Play(_fulMeansALot));
					_nickBackground = InitializeGraphic("WC_combineBackground");
					break;
				case 2:
					_nickBackground.Location = Point.Origin;
					_nickBackground.ZIndex = Z_Background;
					_nickBackground.Visible = true;
					_fullAnimation.Location = new Point(400,215);
					_fullAnimation.ZIndex = Z_Overlay;
					_fullAnimation.RegPoint = new Point(_fullAnimation.Width / 2, _fullAnimation.Height / 2);
					break;
				case 3:
					// Counts 0 to 3 play the animation four times through the loop back from
					// interaction 4; a count of 4 jumps to 5.
					if (_happyUnHappyCount < 4)
					{
						// The sound is not waited on; only the animation holds the interaction.
						AudioManager.Play(_fullAnimationAudio);
						StateManager.WaitFor(_fullAnimation.Play(true));
						_happyUnHappyCount++;
					}
					else
						StateManager.GoToInteraction(5);
					break;
				case 4:
					StateManager.GoToInteraction(3);
					break;
				case 5:
					_fulGraphic.Visible = false;
					_fullAnimation.Visible = false;
					OpenScreens();
					break;
				case 6:
					// The screens were slid away in the previous pass and are not used again here.
					_screenLeft.Dispose();
					_screenLeft = null;
					_screenRight.Dispose();
					_screenRight = null;
					_preConclusion = InitializeVideo("WC_preConclusion");
					break;
				case 7:
					_ful2Highlight.Visible = false;
					_plainBackground.Dispose();
					_preConclusion.Location = new Point(0, 0);
					_preConclusion.ZIndex = Z_Video;
					StateManager.WaitFor(_preConclusion.Play());
					break;
				case 8:
					_preConclusion.Dispose();
					_plainBackground = InitializeGraphic("WC_plainback");
					_plainBackground.Location = new Point(0, 0);
					_plainBackground.ZIndex = Z_Background;
					StateManager.WaitFor(AudioManager.Play(_soNextTime));
					break;
				case 9:
					_stepTexts = new IText[NumberOfMenuOptions];
					// Steps stack 94 apart from y 143, landing at 143, 237, 331 and 425, and stay
					// hidden until their narration.
					for (var i = 0; i < NumberOfMenuOptions; i++)
					{
						_stepTexts[i] = InitializeText(_steps[i]);
						SetCommonTextStyle(_stepTexts[i]);
						_stepTexts[i].Width = 589;
						_stepTexts[i].Height = 72;
						_stepTexts[i].Location = new Point(155, 143 + 94 * i);
						_stepTexts[i].ZIndex = Z_Overlay;
						_stepTexts[i].Visible = false;
					}
					_stepTexts[0].Visible = true;
					_stepTexts[0].Highlight();
					StateManager.WaitFor(AudioManager.Play(_realizeDontKnow));
					break;
				// Cases 10 to 12 each move the highlight on to the next step and reveal it while
				// its clip plays.
				case 10:
					_stepTexts[0].Unhighlight();
					StateManager.WaitFor(AudioManager.Play(InitializeAudioSequence(_nextIsFunPart, _wordChop)));
					_stepTexts[1].Highlight();
					_stepTexts[1].Visible = true;
					break;
				case 11:
					_stepTexts[1].Unhighlight();
					StateManager.WaitFor(AudioManager.Play(_figureOutWhatEachPartMeans));
					_stepTexts[2].Highlight();
					_stepTexts[2].Visible = true;
					break;
				case 12:
					_stepTexts[2].Unhighlight();
					StateManager.WaitFor(AudioManager.Play(_doAContextCheck));
					_stepTexts[3].Highlight();
					_stepTexts[3].Visible = true;
					break;
				case 13:
					_stepTexts[3].Unhighlight();
					StateManager.WaitFor(AudioManager.Play(_looksLikeYouGotIt));
					break;
				case 14:
					NavBar.EnableButton(NavBarButton.Exit, false);
					NavBar.LegacyShow(false, false);
					StateManager.WaitFor(AudioManager.PlayInstruction(_letsGo));
					break;
				case 15:
					EnableUserInput(15000,false);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}
		#endregion

		/// <summary>
		/// Starts each panel just off its side, left at -400 and right at 800, and slides them over
		/// 500 to meet at 0 and 397. The close sound plays at half volume, and both slides go to
		/// WaitFor.
		/// </summary>
		private void CloseScreens()
		{
			_screenLeft.Location = new Point(-400, 0);
			_screenRight.Location = new Point(800, 0);
			_screenLeft.ZIndex = Z_Overlay;
			_screenRight.ZIndex = Z_Overlay;
			StateManager.WaitFor(_screenLeft.SlideTo(new Point(0, 0), (float)500));
			StateManager.WaitFor(_screenRight.SlideTo(new Point(397, 0), (float)500));
			AudioManager.PlaySfx(_screenClose, volume: .5f);
		}

		/// <summary>
		/// Reverse of CloseScreens: the panels start closed and slide back out to -400 and 800,
		/// with the open sound.
		/// </summary>
		private void OpenScreens()
		{
			_screenLeft.Location = new Point(0, 0);
			_screenRight.Location = new Point(397, 0);
			StateManager.WaitFor(_screenLeft.SlideTo(new Point(-400, 0), (float)500));
			StateManager.WaitFor(_screenRight.SlideTo(new Point(800, 0), (float)500));
			AudioManager.PlaySfx(_screenOpen, volume: .5f);
		}

		private void PushScreens()
		{
			// Redefine every time to fix a z-depth issue
			_screenLeft = InitializeGraphic("WC_screen_blossom_left");
			_screenRight = InitializeGraphic("WC_screen_blossom_right");
			CloseScreens();
		}

		/// <summary>
		/// In RightOption and PrefixMeaning, while timedOutTimes is below 3, jumps back to the
		/// interaction that replays the chop video and re-enables input so the flow continues.
		/// After that, and in every other state, the base class handles the timeout.
		/// </summary>
		public override void TimedOut(int timedOutTimes)
		{
			switch (StateManager.State)
			{
				case RightOption:
					if (timedOutTimes < 3)
					{
						StateManager.GoToInteraction(RepeatChopItOff);
						ValneRex.Static.UserInput.Enable();
					}
					else
					{
						{
							base.TimedOut(timedOutTimes);
						}
					}
					break;
				case PrefixMeaning:
					if (timedOutTimes < 3)
					{
						StateManager.GoToInteraction(RepeatChopItOffSuffix);
						ValneRex.Static.UserInput.Enable();
					}
					else
					{
						{
							base.TimedOut(timedOutTimes);
						}
					}
					break;
				default:
					{
						base.TimedOut(timedOutTimes);
					}
					break;
			}
		}

		#region Utility Functions
		private void StyleQuestionText(IText text)
		{
			SetCommonTextStyle(text);
			text.Width = 409;
			text.Height = 80;
			text.Location = new Point(130, 110);
		}

		/// <summary>
		/// Stacks boxes 46 apart from y 230, so indices 0 to 3 land at 230, 276, 322 and 368. The
		/// highlight sprite is sized to the same 400x40.
		/// </summary>
		private void PlaceButtons(IGraphic graphic, int index)
		{
			graphic.Location = new Point(210, 230 + (index * 46));
			graphic.Height = 40;
			graphic.Width = 400;
			graphic.HighlightSprite.Height = 40;
			graphic.HighlightSprite.Width = 400;
			graphic.Visible = true;
			graphic.Vars["Index"] = index;
			graphic.Enable();
		}

		/// <summary>
		/// Text sits 30 right of its box at the same y. While box 1 is enabled, a press lights only
		/// that option's box and readies the checkmark. Once WrongOption has disabled box 1, a
		/// press, with only d's text still enabled, goes straight to RightOption.
		/// </summary>
		private void StyleAnswerText(IText text, int index)
		{
			SetCommonTextStyle(text);
			text.Width = 400;
			text.Height = 45;
			text.Location = new Point(240, 230 + (index * 46));
			text.Vars["Index"] = index;
			text.Pressed += (sender, args) =>
			{
				if (_answerboxes[1].IsEnabled)
				{
					PlayGraphicSoundAndBlinkCheckbox(index);
					foreach (var graphic in _answerboxes)
						graphic.Unhighlight();
					_answerboxes[index].Highlight();
				}
				else
					StateManager.GoToState(RightOption);
			};
		}

		/// <summary>
		/// Undims and flashes the checkmark and plays the answer's clip without waiting for it.
		/// </summary>
		private void PlayGraphicSoundAndBlinkCheckbox(int index)
		{
			_checkmark.Ungray();
			_checkmark.Enable();
			_checkmark.StartFlashing();
			AudioManager.Play(_answerAudios[index]);
		}

		/// <summary>
		/// Each text press unhighlights the other boxes, so at most one box is lit and at most one
		/// GoToState runs; if none is lit, nothing happens. Box index 3 leads to RightOption.
		/// </summary>
		private void AnswerCheckPressed()
		{
			_checkmark.StopFlashing();
			foreach (var graphic in _answerboxes.Where(graphic => graphic.IsHighlighted))
			{
				StateManager.GoToState((int)graphic.Vars["Index"] == 3 ? RightOption : WrongOption);
				_checkmark.Highlight();
			}
		}

		private void SetCommonTextStyle(IText text, int fontSize = Z_Overlay)
		{
			text.SetHighlightColor(255, 132, 0);
			text.FontFamily = FontFamily.StandardFont;
			text.FontSize = fontSize;
			text.TextAlignment = TextAlignment.Left;
		}
		#endregion

		#region Nick
		/// <summary>
		/// Loads a numbered clip of type Nick; for example, 20 becomes "WC_nick_20".
		/// </summary>
		public IAudio NickAudio(int i)
		{
			return InitializeAudio(String.Format("WC_nick_{0}", i), AudioType.Nick);
		}
		#endregion
	}
}
