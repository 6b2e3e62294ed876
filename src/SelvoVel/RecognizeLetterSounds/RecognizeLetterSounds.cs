/*
 * Runs a letter-sound matching activity as a numbered state machine. State1 lets the child pick
 * one of six characters. State2 shows that character's head and three draggable speakers for each
 * dataset question. States 3 to 5 handle a correct drop, a first wrong drop and a repeated wrong
 * drop. States 6 to 8 show a reward screen of eight mouth buttons and the closing navigation. Each
 * State method switches on StateManager.Interaction, while press, timer and audio handlers move
 * control with StateManager.GoToState. Shared fields carry the question index, the pass count,
 * miss counts and mastery lists from the matching rounds into the reward and scoring steps, and
 * each *_DownloadMedia method must run before its matching *_InitializeMedia method.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using ValneRex;
using ValneRex.Sprites;
using ValneRex.Event;
using ValneRex.Enum;
using ValneRex.Manager;
using System.Diagnostics;
using ValneRex.Attributes;
using ValneRex.Framework;
using ValneRex.Factory;
using ValneRex.Media;
using QuaviTix.DynamicDataPOCOs;
using QuaviTix;

namespace SelvoVel.RecognizeLetterSounds
{
	/// <summary>
	/// ResetGame clears most per-run fields and re-enters State1, but _timesThrough keeps counting.
	/// Because of that, many loading and instruction branches below run only when _timesThrough is
	/// 1, the first pass.
	/// </summary>
	[ActivityVisibility(ReleaseLevel.QA)]
	[ProductFeature(Product.FORWORDSK)]
	public class RecognizeLetterSounds : Activity
	{	
		// Depth Index Constants
		private const int BACKGROUND_INDEX = 99;
		/// <summary>
		/// Drawing order runs from the background at 99 up to the speakers at 105. Several layers
		/// share a value: buttons and green boxes at 101, eyes and green highlights at 102,
		/// eyebrows and button overlays at 103. These numbers alone do not order layers that share
		/// a value.
		/// </summary>
		private const int MOVING_MOUTH_INDEX = 100;
		private const int BUTTON_INDEX = 101;
		private const int GREEN_BOXES_INDEX = 101;
		private const int GREEN_HILITE_INDEX = 102;
		private const int BUTTON_OVERLAY_INDEX = 103;
		private const int TEXT_OVERLAY_INDEX = 104;
		private const int EYES_MOUTH_INDEX = 102;
		private const int EYEBROW_INDEX = 103;
		private const int SPEAKER_INDEX = 105;
		// Constants
		private const int NUM_SPEAKERS = 3;
		/// <summary>
		/// Eight reward buttons are drawn from the 21 names in SfxNames. NUM_SOUND_EFFECTS must
		/// equal SfxNames.Count, because the shuffled indexes 0 to 20 index that list directly.
		/// </summary>
		private const int NUM_LITTLE_BUTTONS = 8;
		private const int NUM_SOUND_EFFECTS = 21;
		private const int NUM_EYEBROWS = 3;
		private const int NUM_EYES = 5;
		private const int NUM_CHARACTERS = 6;
		private const int NUM_TIMERS = 6;
		private const int LETTER_SIZE = 72;
		/// <summary>
		/// These are positions in _characterTypes and BackgroundNames. _eyebrows has NUM_CHARACTERS
		/// - 1 rows (indexes 0 to 4), which works because the luchador at index 5 never loads or
		/// reads eyebrows. The alien loads only its first eye image.
		/// </summary>
		private const int ALIEN = 1;
		private const int LUCHADOR = 5; // ALIEN AND LUCHADOR ARE INDEXES OF BACKGROUND THAT DO NOT UTILIZE EYEBROWS
		
		/// <summary>
		/// Delays in milliseconds. A blink waits MIN_TIME_BLINK plus Random.Next(RAND_BLINK_TIME),
		/// so 2800 to 5799. Eyebrow and eye changes wait 900 plus Next(1200), so 900 to 2099.
		/// </summary>
		private const int MIN_TIME_BLINK = 2800;
		private const int MIN_TIME_TRANSITION = 900;
		private const int RAND_BLINK_TIME = 3000;
		private const int RAND_TRANSITION_TIME = 1200;
		private const float SFX_VOLUME = 0.35f;

		/// <summary>
		/// Built in the constructor from the base DynamicDataProvider; Init asks it for the
		/// question list of the current DataSet.
		/// </summary>
		private readonly RecognizeLetterSoundsDataProvider _dynamicDataProvider;
		private readonly Color _highlightColor = new Color(240, 103, 21, 255);
		
		// Dynamic Data
		private List<RLSQuestion> _datasetData;
		
		// Timers
		private IActivityTimer _eyebrowTimer;
		/// <summary>
		/// Each animation timer fires once, and its callback creates the next timer. Every timer
		/// made is appended to _timers so OnLetsGoButton can dispose of them all, so the list grows
		/// as long as the animations run.
		/// </summary>
		private IActivityTimer _blinkTimer;
		private IActivityTimer _eyeTimer;
		private IActivityTimer _playEyebrowsTimer;
		private IActivityTimer _playBlinkTimer;
		private IActivityTimer _playEyesTimer;
		private List<IActivityTimer> _timers;
		/// <summary>
		/// Started in State6 with 30500 ms. When it fires, PlayAgainOrGo sets _rewardTimerExpired,
		/// which State6's default branch checks before moving to State8.
		/// </summary>
		private IActivityTimer _wait30Sec;
		private bool _rewardTimerExpired;
		
		// Audio
		private IAudio _instructCurrentLetter;
		/// <summary>
		/// Clips are loaded on demand in the download methods, most of them only on the first pass.
		/// AudioManager_AudioStarted and AudioManager_AudioStopped recognise clips by the same name
		/// strings, so a renamed clip must be renamed in both places.
		/// </summary>
		private IAudio _instruct1;
		private IAudio _instruct2;
		private IAudio _instruct3;
		private IAudio[] _instruct4Intro1;
		private IAudio[] _instruct4Intro2;
		private IAudio _instruct5;
		private IAudio _instruct27;
		private IAudio _instruct8;
		private IAudio _instruct9;
		private IAudio _instruct28;
		private IAudio _instruct29;
		private IAudio[] _instruct11Correct;
		private IAudio _instruct12Letter;
		private IAudio _instruct12Letters;
		private IAudio[] _instruct13Sound;
		private IAudio _instruct14;
		private IAudio _instruct30;
		private IAudio _instruct31;
		private IAudio _instruct32;
		private IAudio[] _instruct18Sounds;
		private IAudio _instruct19;
		private IAudio _instruct20;
		private IAudio[] _instruct21GoodJob;
		private IAudio _instruct22;
		private IAudio _instruct23;
		private IAudio _backgroundMusic;
		
		// Graphics
		private IGraphic[] _introButtonBkgds;
		private IGraphic[] _headGraphics;
		/// <summary>
		/// Indexed first by character, then by expression position, which matches the order of
		/// _eyebrowTypes.
		/// </summary>
		private IGraphic[][] _eyebrows;
		private IGraphic[][] _eyes;
		private IGraphic _letterBox;
		private IGraphic _bigGreenBoxes;
		private IGraphic _littleGreenBoxes;
		private IGraphic[] _bigHighlights;
		private IGraphic[] _littleButtonHilites;
		private IGraphic[] _littleButtons;
		private IGraphic _background;
		private IGraphic _underlayMouthStill;
		/// <summary>
		/// Set by IconClicked_Pressed; State7 reads its Index to hide that button's highlight after
		/// the video.
		/// </summary>
		private IGraphic _lastButtonClicked;
		
		// Buttons
		private IButtonSprite[] _speakers;
		/// <summary>
		/// Reassigned for each question by SetUpSpeakers to the speaker that holds the target
		/// sound. Its Vars["Index"] selects the matching entry of _bigHighlights.
		/// </summary>
		private IButtonSprite _correctSpeaker;
		/// <summary>
		/// Set by SpeakerPressEnded; States 4 and 5 disable and gray this speaker after a wrong
		/// drop.
		/// </summary>
		private IButtonSprite _speakerClicked;
		
		// Animation
		private IAnimation _eyeBlinkAnimation;
		
		// Video
		private IVideo _playVideo;
		
		// Assertion Mappings
		protected IButtonSprite[] test_speakers {get{return _speakers;}}
		/// <summary>
		/// Protected getters that return the private fields as they are, for inspection from
		/// subclasses.
		/// </summary>
		protected IButtonSprite test_correctSpeaker {get{return _correctSpeaker;}}
		protected IButtonSprite test_speakerClicked {get{return _speakerClicked;}}
		protected Rect test_dropLocationMouth {get{return _dropLocationMouth;}}
		protected Rect test_dropLocationLetter {get{return _dropLocationLetter;}}
		protected int test_totalMissed {get{return _totalMissed;}}
		
		// Points
		private Point[] _introButtonPoints;
		private Point[] _eyePoints;
		private Point[] _eyeAnimationPoints;
		private Point[][] _eyebrowPoints;
		private Point[] _mouthOverlayPoints;
		private Point[] _mouthStillHilitePoints;
		private Point[] _littleButtonOverlayPoints;
		private Point[] _littleButtonHilitePoints;
		private Point[] _underlayMouthStillPoints;
		private Point _videoMouthPoint;
		private Point _bigHeadPoint;
		private Point _bigGreenBoxesPoint;
		private Point _littleGreenBoxesPoint;
		private Point _letterBoxPoint;
		private Point _centerLetterPoint;
		/// <summary>
		/// A speaker counts as dropped when its Location lies in either rectangle (see
		/// InDropLocation). Both rectangles are set in Init.
		/// </summary>
		private Rect _dropLocationMouth; // formerly destinationMouth
		private Rect _dropLocationLetter; // formerly destinationLetter
		/// <summary>
		/// One Random is shared by shuffling, feedback clip choice and animation timing.
		/// </summary>
		private Random _generator;
		private string[] _eyebrowTypes;
		private string[] _characterTypes;
		private string[] _littleButtonMouths;
		/// <summary>
		/// Holds one array of video names per question. SetUpSpeakers writes only slot 0, the
		/// correct clip name, and only on the first pass; later passes reuse it.
		/// </summary>
		private string[][] _tempVideoNames;
		/// <summary>
		/// Indexed by speaker position. SetUpSpeakers fills it, and SpeakerPressEnded reads the
		/// entry of the dropped speaker.
		/// </summary>
		private string[] _mouthVideoNames;
		/// <summary>
		/// Indexed by question. State7_InitializeMedia copies these names onto the letter buttons
		/// so pressing one replays that question's video.
		/// </summary>
		private string[] _correctVideoNames;
		/// <summary>
		/// Keeps the sound effect names that State7_InitializeMedia overwrites, so ResetGame can
		/// put them back.
		/// </summary>
		private string[] _previousLittleButtonMouths;
		private string _playVideoName;
		
		// Variables
		private List<string> _currentSounds;
		private IText _currentLetterText;
		/// <summary>
		/// Counts character selections: 1 on the first pass, 2 after one play again, and so on.
		/// Many branches compare it to 1 or 2.
		/// </summary>
		private int _timesThrough;
		private int _selectedBackground;
		/// <summary>
		/// Index into _datasetData and _currentSounds. A correct drop increments it, so it equals
		/// Count once every question is answered.
		/// </summary>
		private int _currentLetter;
		/// <summary>
		/// Wrong drops on the current question. Reset in State3 after the booster bit is chosen.
		/// </summary>
		private int _incorrect;
		/// <summary>
		/// Number of questions missed at least once. State6 consumes it while graying reward
		/// buttons, so it is zero afterwards.
		/// </summary>
		private int _totalMissed;
		private int _numLetters;
		/// <summary>
		/// Flipped by every eye change in PlayEyes: when true the next change shows an expression,
		/// when false it hides them.
		/// </summary>
		private bool _eyesNormal;
		private bool _singleLetter;
		/// <summary>
		/// Animation callbacks return early once _stopAnimation is set by OnPlayAgainButton, or
		/// while _playing is false. HideIntro clears _stopAnimation and StartAnimations sets
		/// _playing for the next pass.
		/// </summary>
		private bool _playing;
		private bool _stopAnimation;
		/// <summary>
		/// Stays true until a wrong drop on the current question; State3 reads it to decide
		/// mastery, then resets it.
		/// </summary>
		private bool _correctFirstTry;
		/// <summary>
		/// Both lists hold skill names from GetSkillName. ScoreActivity adds them all to one
		/// dictionary, so a name must not appear twice across the two lists.
		/// </summary>
		private List<string> _mastered;
		private List<string> _unmastered;
		
		public RecognizeLetterSounds(ActivityDependencies dependencies) : base(dependencies)
		{
			_dynamicDataProvider = new RecognizeLetterSoundsDataProvider(DynamicDataProvider);
		}
		
		protected override void Init()
		{
			// Resets per-run fields and sizes the arrays. Arrays that follow the question list
			// take their length from _currentSounds.Count. State7_DownloadMedia indexes the eight
			// little buttons by question, so the dataset can hold at most NUM_LITTLE_BUTTONS
			// questions.
			_datasetData = _dynamicDataProvider.GetDatasetData(DataSet);
			
			_timesThrough = 0;
			_selectedBackground = 0;
			_currentLetter = 0;
			_incorrect = 0;
			_totalMissed = 0;
			_correctFirstTry = true;
			_playing = false;
			_eyesNormal = true;
			_stopAnimation = false;
			_generator = new Random();
			
			// Module Specific
			_introButtonBkgds = new IGraphic[NUM_CHARACTERS];
			_headGraphics = new IGraphic[NUM_CHARACTERS];
			_eyeBlinkAnimation = null;
			// One row fewer than the characters, because the luchador at the last index has no
			// eyebrows.
			_eyebrows = new IGraphic[NUM_CHARACTERS - 1][];
			_eyes = new IGraphic[NUM_CHARACTERS][];
			_littleButtonHilites = new IGraphic[NUM_LITTLE_BUTTONS];
			_littleButtons = new IGraphic[NUM_LITTLE_BUTTONS];
			_speakers = new IButtonSprite[NUM_SPEAKERS];
			_bigHighlights = new IGraphic[NUM_SPEAKERS];
			_littleButtonMouths = new string[NUM_LITTLE_BUTTONS];
			_previousLittleButtonMouths = new string[NUM_LITTLE_BUTTONS];
			_mouthVideoNames = new string[3];
			
			_eyebrowTypes = new[] {"", "_down", "_up"};
			// Order must match BackgroundNames and the ALIEN and LUCHADOR constants. Asset names
			// are built as a prefix plus "_" plus the type.
			_characterTypes = new[] {"monster", "alien", "kitty", "robot", "elf", "luchador"};
			
			_dropLocationMouth = new Rect(330, 200, 370, 300);
			_dropLocationLetter = new Rect(35, 20, 215, 130);
			_playVideoName = String.Empty;
			
			// Points
			InitializePoints();
			
			// Misc. Variables
			_mastered = new List<string>();
			_unmastered = new List<string>();
			
			// Each question's Letters string is the text shown in the letter box;
			// SetUpCurrentLetter reads it by _currentLetter.
			_currentSounds = _datasetData.Select(q => q.Letters).ToList();
			
			_numLetters = _currentSounds.Count;
			
			_tempVideoNames = new string[_numLetters][];
			_correctVideoNames = new string[_currentSounds.Count];
			_timers = new List<IActivityTimer>(NUM_TIMERS);
		}
		
		// Test Mappings
		protected IGraphic[] test_introButtonBkgds {get{return _introButtonBkgds;}}

		#region Game State Methods

		[State(1)]
		public void State1()
		{
			// Intro sequence. Interactions 0 and 1 load and place the six character choices, 2 to
			// 5 play intro audio, and 6 enables input and wires the press handlers. Only
			// IntroBackground_PressedHandler leaves this state, by calling GoToState(2).
			switch(StateManager.Interaction)
			{
			case 0:
				State1_DownloadMedia();
				break;
				
			case 1:
				State1_InitializeMedia();
				break;
				
			// The three opening clips are loaded in State1_DownloadMedia under the same
			// IsFirstTimeEver and first-pass condition, so they exist whenever this branch plays
			// them.
			case 2:
				// Initial instructions.
				if(IsFirstTimeEver && _timesThrough == 0)
				{
					StateManager.WaitFor(AudioManager.Play(new AudioSequence(_instruct1, _instruct2, _instruct3)));
				}
				break;
				
			case 3:
				// That was easy game intro 1
				int instruct4Intro1Num = _generator.Next(2);
				// Next(2) yields 0 or 1, one for each element of _instruct4Intro1; case 4 likewise
				// uses Next(3) for the three-element _instruct4Intro2.
				StateManager.WaitFor(AudioManager.Play(_instruct4Intro1[instruct4Intro1Num]));
				break;
				
			case 4:
				// That was easy game intro 2
				int instruct4Intro2Num = _generator.Next(3);
				StateManager.WaitFor(AudioManager.Play(_instruct4Intro2[instruct4Intro2Num]));
				break;
				
			case 5:
				// What is this man trying to say?
				StateManager.WaitFor(AudioManager.PlayInstruction(_instruct5));
				break;
				
			case 6:
				// Choose one of the backgrounds.
				EnableUserInput(15000);
				
				for(var i = 0; i < NUM_CHARACTERS; ++i)
				{
					// Stores the button's position so the shared handlers can tell which of the
					// six buttons raised the event.
					_introButtonBkgds[i].Vars["index"] = i;
					_introButtonBkgds[i].PressBegan += IntroBackground_PressedBeganHandler;
					_introButtonBkgds[i].PressEnded += IntroBackground_PressedEndHandler;
					_introButtonBkgds[i].Pressed += IntroBackground_PressedHandler;
				}
				break;
				
			default:
				// Later interactions keep repeating, so the state waits here until a press handler
				// jumps away.
				StateManager.RepeatInteraction();
				break;
			}
		}

		private void IntroBackground_PressedBeganHandler(object s, PressEventArgs e)
		{
			_introButtonBkgds[(int)(s as IGraphic).Vars["index"]].Highlight();
		}

		private void IntroBackground_PressedEndHandler(object s, PressEventArgs e)
		{
			_introButtonBkgds[(int)(s as IGraphic).Vars["index"]].Unhighlight();
		}

		private void IntroBackground_PressedHandler(object s, PressEventArgs e)
		{
			// The first selection raises _timesThrough to 1, and a selection after play again
			// raises it to 2 or more. The chosen index then picks the head, eyes and eyebrows
			// loaded in State2. All three handlers are removed from every button so a second press
			// cannot select again.
			_timesThrough++;
			
			_selectedBackground = (int)(s as IGraphic).Vars["index"];
			
			(s as IGraphic).Unhighlight();
			
			foreach(var bkgd in _introButtonBkgds)
			{
				bkgd.PressBegan -= IntroBackground_PressedBeganHandler;
				bkgd.PressEnded -= IntroBackground_PressedEndHandler;
				bkgd.Pressed -= IntroBackground_PressedHandler;
			}
			
			StateManager.GoToState(2);
		}
		
		[State(2)]
		public void State2()
		{
			// Question loop. Interactions 3 and 4 set up the letter and speakers, 5 chooses which
			// instructions play, and 9 and 10 wire and enable the speakers. SpeakerPressEnded
			// leaves this state for State3, 4 or 5, and State3 returns to interaction 3 for the
			// next question.
			switch(StateManager.Interaction)
			{
			case 0:
				HideIntro();
				NavBar.LegacyHide(false);
				State2_DownloadMedia();
				break;
				
			case 1:
				State2_InitializeMedia();
				break;
				
			case 2:
				// Start animations.
				StartAnimations();
				break;
				
			case 3:
				// Set up spoken dialog for the current letter.
				SetUpCurrentLetter();
				break;
				
			case 4:
				// Set up speakers.
				SetUpSpeakers();
				break;
				
			// Later questions jump to 8 and skip both explanations. For the first question,
			// _timesThrough 2 jumps to 7, and any other count (such as 1 on the first pass) goes
			// on into 6 because no jump is made.
			case 5:
				// Select one of the sounds of the letter.
				// Decision State
				if(_currentLetter != 0)
				{
					StateManager.GoToState(2, 8);
				}
				else if(_timesThrough == 2)
				{
					StateManager.GoToState(2, 7);
				}
				break;
				
			case 6:
				DisableUserInput();
				
				if(IsFirstTimeEver)
				{
					StateManager.WaitFor(AudioManager.Play(new AudioSequence(_instruct27, _instruct8)));
				}
				break;
				
			case 7:
				// Hey - this guy doesn't even have a mouth!
				StateManager.WaitFor(AudioManager.Play(_instruct9));
				break;
				
			// On the first pass the sentence is awaited as an instruction. On later passes it
			// plays without waiting and is only recorded as the last instruction. _singleLetter
			// from SetUpCurrentLetter picks the one-letter or multi-letter clip.
			case 8:
				// Hmm... I don't think _ matches up too well.
				if(_timesThrough < 2)            StateManager.WaitFor(_singleLetter ? AudioManager.PlayInstruction(_instruct28) : AudioManager.PlayInstruction(_instruct29));
				else { AudioManager.Play(_singleLetter ? _instruct28 : _instruct29); AudioManager.SetLastInstruction(_singleLetter ? _instruct28 : _instruct29); }
				break;
				
			case 9:
				// Set up speaker event handlers.
				SetUpSpeakerEvents();
				break;
				
			case 10:
				// Waiting for user input (activity states)
				EnableUserInput(15000);
				break;
				
			default:
				StateManager.RepeatInteraction();
				break;
			}
		}
		
		#region Sound/Letter Match State Methods

		[State(3)]
		public void State3()
		{
			// Correct drop. SpeakerPressEnded has already incremented _currentLetter, so the Count
			// checks in interactions 8 and 9 decide whether another question remains.
			var interaction = StateManager.Interaction;
			
			switch(interaction)
			{
			case 0:
				DisableUserInput();
				
				// Hides the hint highlight that State5 may have shown on the correct speaker.
				_bigHighlights[(int)_correctSpeaker.Vars["Index"]].Visible = false;
				
				// Mastery is recorded only when no wrong drop came before this correct one; the
				// flag is then reset for the next question.
				if(_correctFirstTry) _mastered.Add(GetSkillName(_currentLetterText.GetText()));
				
				_correctFirstTry = true;
				
				// Disposes any video left from an earlier question before interaction 1 creates a
				// new one from _playVideoName.
				if(_playVideo != null) _playVideo.Dispose();
				break;
				
			case 1:
				var feedbackNum = _generator.Next(4);
				StateManager.WaitFor(AudioManager.Play(_instruct11Correct[feedbackNum]));
				
				// Booster bits are given only on the first pass: green with 0 misses on this
				// question, yellow with 1, clear with 2 or more. _incorrect is reset right after.
				if(_timesThrough == 1)
				{
					switch(_incorrect)
					{
					case 0:
						RewardManager.AddBoosterBit(BoosterBitColor.GREEN);
						break;
					case 1:
						RewardManager.AddBoosterBit(BoosterBitColor.YELLOW);
						break;
					default:
						RewardManager.AddBoosterBit(BoosterBitColor.CLEAR);
						break;
					}
				}
				
				_incorrect = 0;
				
				// _playVideoName was set to the correct speaker's mouth video name in
				// SpeakerPressEnded.
				_playVideo = InitializeVideo(_playVideoName, null, true);
				break;
				
			case 2:
				// {Say Target Letter}
				_currentLetterText.StartFlashing();
				StateManager.WaitFor(_singleLetter ? AudioManager.Play(_instruct12Letter) : AudioManager.Play(_instruct12Letters));
				break;
				
			case 3:
				// {Say Target Letter Sound part 1}
				StateManager.WaitFor(AudioManager.Play(_instructCurrentLetter));
				break;
				
			case 4:
				// Stop text flashing.
				_currentLetterText.StopFlashing();
				
				AudioManager.InterruptAllAudio();
				
				// Sizes, places and hides the new video before interaction 5 plays it.
				InitializePlayVideoLocation();
				break;
				
			case 5:
				// Play a video of the sound. 
				StateManager.WaitFor(_playVideo.Play());
				break;
				
			case 6:
				break;
				
			case 7:
				// Stop text flashing.
	            _currentLetterText.StopFlashing();
				_currentLetterText.Visible = false;
				_playVideo.Dispose();
				break;
				
			case 8:
				// Destroy video.
				_playVideo = null;
				
				// Enable the chosen mouth for dropping.
				for(var i = 0; i < NUM_SPEAKERS; ++i)
				{
					// Ungrays all three speakers, undoing the Gray calls from States 4 and 5,
					// ready for the next question.
					_speakers[i].Ungray();
				}
				
				// Try again.
				if(_currentLetter < _currentSounds.Count)
				{
					// The try-another clip plays only while questions remain; after the last
					// question control goes on to interaction 9 and then to State6.
					var tryAgainNum = _generator.Next(3);
					StateManager.WaitFor(AudioManager.Play(_instruct13Sound[tryAgainNum]));
				}
				break;
				
			case 9:
				// Decision State
				if(_currentLetter < _currentSounds.Count)
				{
					StateManager.GoToState(2, 3);
				}
				else
				{
					StateManager.GoToState(6);
				}
				break;
				
			default:
				StateManager.RepeatInteraction();
				break;
			}
		}

		[State(4)]
		public void State4()
		{
			// First wrong drop on this question, so the target skill is logged as unmastered only
			// once; later misses go to State5 instead. The dropped speaker is disabled and grayed
			// and the target letter flashes during the hint. Input is enabled again at interaction
			// 4, where a new drop can leave the state.
			switch(StateManager.Interaction)
			{
			// Gray out chosen speaker and add correct letter sound to unmastered/needs-practice list.
			case 0:
				_unmastered.Add(GetSkillName(_currentLetterText.GetText()));
				
				AudioManager.InterruptAllAudio();
				break;
				
			case 1:
				_speakerClicked.Disable();
				_speakerClicked.Gray();
				AudioManager.Play(_instruct14);
				break;
				
			case 2:
				_currentLetterText.StartFlashing();
				break;
				
			case 3:
				// Play sentence containing the target sounds.
				AudioManager.Play(_singleLetter ? _instruct28 : _instruct29);
				break;
				
			case 4:
				_currentLetterText.StopFlashing();
				
				// Decision State
				EnableUserInput(15000);
				break;
				
			case 5:
				StateManager.RepeatInteraction();
				break;
				
			default:
				StateManager.RepeatInteraction();
				break;
			}
		}
		
		[State(5)]
		public void State5()
		{
			// Second or later wrong drop. Unlike State4, it shows the correct speaker's highlight
			// and plays a different hint. During the RLS_32 clip, the audio handlers make that
			// highlight blink and then hide it.
			switch(StateManager.Interaction)
			{
			// Gray out chosen speaker and highlight the correct speaker.
			case 0:
				AudioManager.InterruptAllAudio();
				break;
				
			case 1:
				_speakerClicked.Disable();
				_speakerClicked.Gray();
				AudioManager.Play(_instruct14);
				
				_currentLetterText.StartFlashing();
				
				_bigHighlights[(int)_correctSpeaker.Vars["Index"]].Visible = true;
				break;
				
			case 2:
				// Play sentence containing the target sounds.
				AudioManager.Play(_singleLetter ? _instruct30 : _instruct31);
				break;
				
			case 3:
				_currentLetterText.StopFlashing();
				break;
				
			case 4:
				// Let the user try again.
				AudioManager.PlayInstruction(_instruct32);
				
				// Decision State
				EnableUserInput(15000);
				break;
				
			case 5:
				StateManager.RepeatInteraction();
				break;
				
			default:
				StateManager.RepeatInteraction();
				break;
			}
		}

		#endregion
		
		#region Mouth Sound State Methods

		protected IGraphic[] test_littleButtons {get{return _littleButtons;}}
		
		[State(6)]
		public void State6()
		{
			// Reward screen. It loads the eight little buttons, grays one for each missed
			// question, scores the run and starts the music and the 30-second timer. It then waits
			// for presses, which go to State7, until the timer flag sends control to State8.
			switch(StateManager.Interaction)
			{
			case 0:
				HideLetterState();
				State7_DownloadMedia();
				break;
				
			case 1:
				State7_InitializeMedia();
				break;
				
			case 2:
				for(var i = 0; i != NUM_LITTLE_BUTTONS; ++i)
				{
					_littleButtons[i].Enable();
				}
				// Grays buttons from index 7 downward, one for each missed question, consuming
				// _totalMissed. For example, _totalMissed 2 grays indexes 7 and 6 and leaves 0.
				// The loop stops before index 0, so at most seven buttons are grayed. Grayed
				// buttons are skipped by the RLS_19 highlight loops.
				var j = 7;
				while(j > 0)
				{
					if(_totalMissed != 0)
					{
						_littleButtons[j].Gray();
						_littleButtons[j].Opacity = 0.5;
						_littleButtons[j].Disable();
						_totalMissed--;
					}
					else
					{
						break;
					}
					j--;
				}
				break;
				
			case 3:
				ScoreActivity();
				AudioManager.PlaySfx(_backgroundMusic, SFX_VOLUME, false, false);
				_wait30Sec = InitializeActivityTimer(30500, PlayAgainOrGo);
				_wait30Sec.Start(); // wait 30 seconds to go to next activity or play-again with no reward
				AudioManager.SetLastInstruction(_instruct19);
				
				// On later passes the music clips and good-job instructions are skipped by jumping
				// to interaction 6, and the expiry flag is cleared.
				if(_timesThrough > 1)
				{
					StateManager.GoToState(6, 6);
					_rewardTimerExpired = false;
				}
				break;
				
			case 4:
				// Make a selection on the tool tray.	
				int cool_music_num = _generator.Next(3);
				StateManager.WaitFor(AudioManager.Play(_instruct18Sounds[cool_music_num]));
				break;
				
			case 5:
				// Good job instructions.
				if(IsFirstTimeEver == false)
				{
					// A returning player gets input at once while the clips play. On the very
					// first run the clips go to WaitFor instead, and input is enabled only at
					// interaction 6.
					EnableUserInput(15000);
					AudioManager.Play(new AudioSequence(_instruct19, _instruct20));
				}
				else
				{
					StateManager.WaitFor(AudioManager.Play(new AudioSequence(_instruct19, _instruct20)));
				}
				break;
				
			case 6:
				EnableUserInput(15000);
				break;
				
			default:
				// A little-button press jumps to State7, which returns to interaction 6. Every
				// other tick lands here until PlayAgainOrGo sets the flag.
				if(_rewardTimerExpired)
				{
					StateManager.GoToState(8);
				}
				else
				{
					StateManager.RepeatInteraction();
				}
				break;
			}
		}
		
		[State(7)]
		public void State7()
		{
			// Plays the video named by IconClicked_Pressed for the last pressed little button. It
			// then disposes of the video, hides that button's highlight and returns to State6
			// interaction 6 for more presses.
			switch(StateManager.Interaction)
			{
			case 0:
				DisableUserInput();
				_playVideo = InitializeVideo(_playVideoName, null, true);
				break;
				
			case 1:
				InitializePlayVideoLocation();
				break;
				
			case 2:
				break;
				
			case 3:
				StateManager.WaitFor(_playVideo.Play());
				break;
				
			case 4:
				_playVideo.Dispose();
				_littleButtonHilites[(int)_lastButtonClicked.Vars["Index"]].Visible = false;
				break;
				
			case 5:
				// Destroy video.
				_playVideo = null;
				StateManager.GoToState(6, 6);
				break;
				
			default:
				StateManager.RepeatInteraction();
				break;
			}
		}
		
		[State(8)]
		public void State8()
		{
			// Closing sequence. It hides and disables the little buttons, plays a random good-job
			// clip, then sets up Play Again and Next. AudioManager_AudioStarted highlights those
			// buttons while RLS_22 and RLS_23 play.
			switch(StateManager.Interaction)
			{
			case 0:
				DisableUserInput();
				foreach(var g in _littleButtonHilites) g.Visible = false;
				for(var i = 0; i != NUM_LITTLE_BUTTONS; ++i)
				{
					_littleButtons[i].Disable();
				}
				break;
				
			case 1:
				var goodJobNum = _generator.Next(3);
				StateManager.WaitFor(AudioManager.Play(_instruct21GoodJob[goodJobNum]));
				break;
				
			case 2:
				// Play Again is enabled only after the first pass; on later passes it is disabled.
				if(_timesThrough == 1)
				{
					NavBar.EnableButton(NavBarButton.PLAY_AGAIN, false);
				}
				else
				{
					NavBar.DisableButton(NavBarButton.PLAY_AGAIN, true);
				}
				NavBar.EnableButton(NavBarButton.NEXT, false);
				NavBar.LegacyShow(false, false);
				break;
				
			case 3:
				if(_timesThrough == 1)
				{
					AudioManager.PlayInstruction(new AudioSequence(_instruct22, _instruct23));
				}
				else
				{
					AudioManager.PlayInstruction(_instruct23);
				}
				EnableUserInput(15000);
				break;

			default:
				StateManager.RepeatInteraction();
				break;
			}
		}
		
		#endregion
		
		#endregion
		
		#region Initialize/Set-Up

		/// <summary>
		/// The instruction clips load only on the first pass, and the first three only for a
		/// first-time player. The six intro buttons load on every pass because HideIntro disposes
		/// of them.
		/// </summary>
		public void State1_DownloadMedia()
		{
			if(_timesThrough == 0)
			{
				// Instructions.
				if(IsFirstTimeEver)
				{
					_instruct1 = InitializeAudio("RLS_1_alex");
					_instruct2 = InitializeAudio("RLS_2_alex");
					_instruct3 = InitializeAudio("RLS_3_alex");
				}
				_instruct4Intro1 = new IAudio[2];
				_instruct4Intro1[0] = InitializeAudio("RLS_4_intro1a_alex");
				_instruct4Intro1[1] = InitializeAudio("RLS_4_intro1b_alex");
				_instruct4Intro2 = new IAudio[3];
				_instruct4Intro2[0] = InitializeAudio("RLS_4_intro2a_alex");
				_instruct4Intro2[1] = InitializeAudio("RLS_4_intro2b_alex");
				_instruct4Intro2[2] = InitializeAudio("RLS_4_intro2c_alex");
				_instruct5 = InitializeAudio("RLS_5_alex");
			}
			
			for(var i = 0; i < NUM_CHARACTERS; ++i)
			{
				// Each button gets a separate highlight sprite named with a _hilite suffix, which
				// the press handlers show and hide.
				var bkgdStr = BackgroundNames[i];
				var bkgd = InitializeGraphic(bkgdStr);
				bkgd.HighlightSprite = InitializeGraphic(bkgdStr + "_hilite");
				_introButtonBkgds[i] = bkgd;
			}
			
			_background = InitializeGraphic("background1");
		}

		public void State1_InitializeMedia()
		{
			_background.Location = new Point(0, 0);
			_background.ZIndex = BACKGROUND_INDEX;
			_background.Visible = true;
			
			for(var i = 0; i < NUM_CHARACTERS; ++i)
			{
				_introButtonBkgds[i].Location = _introButtonPoints[i];
				_introButtonBkgds[i].ZIndex = 101;
				_introButtonBkgds[i].Enable();
				_introButtonBkgds[i].Visible = true;
			}
		}

		/// <summary>
		/// On the first pass this creates the green boxes, letter box, three speakers and all
		/// matching-round clips, which later passes reuse. Every pass picks eight new distinct
		/// sound effect names for the reward buttons.
		/// </summary>
		public void State2_DownloadMedia()
		{
			_background = InitializeGraphic("background2");
			
			if(_timesThrough == 1)
			{
				_bigGreenBoxes = InitializeGraphic("big_green_boxes");
				_letterBox = InitializeGraphic("letter_box");
				
				for(var i = 0; i != NUM_SPEAKERS; ++i)
				{
					_speakers[i] = InitializeButtonSprite("speaker", "speaker_hi", "speaker_down", null, true);
				}
				
				_underlayMouthStill = InitializeGraphic("underlay_mouth_still");
				
				// Initialize audio.
				_instruct27 = InitializeAudio("RLS_27_alex");
				_instruct8 = InitializeAudio("RLS_8_alex");
				_instruct9 = InitializeAudio("RLS_9_alex");
				_instruct28 = InitializeAudio("RLS_28_alex");
				_instruct29 = InitializeAudio("RLS_29_alex");			
				_instruct11Correct = new IAudio[4];
				_instruct11Correct[0] = InitializeAudio("RLS_11_correct_1_alex");
				_instruct11Correct[1] = InitializeAudio("RLS_11_correct_2_alex");
				_instruct11Correct[2] = InitializeAudio("RLS_11_correct_3_alex");
				_instruct11Correct[3] = InitializeAudio("RLS_11_correct_4_alex");
				_instruct12Letter = InitializeAudio("RLS_12_letter_alex");
				_instruct12Letters = InitializeAudio("RLS_12_letters_alex");
				_instruct13Sound = new IAudio[3];
				_instruct13Sound[0] = InitializeAudio("RLS_13_try_another1_alex");
				_instruct13Sound[1] = InitializeAudio("RLS_13_try_another2_alex");
				_instruct13Sound[2] = InitializeAudio("RLS_13_try_another3_alex");
				_instruct14 = InitializeAudio("RLS_14_alex");	
				_instruct30 = InitializeAudio("RLS_30_alex");
				_instruct31 = InitializeAudio("RLS_31_alex");
				_instruct32 = InitializeAudio("RLS_32_alex");
			}
			
			else
			{
				for(var i = 0; i < NUM_LITTLE_BUTTONS; i++)
				{
					_littleButtonMouths[i] = string.Empty;
				}
			}
			
			// ShuffleArray(8, 21) returns eight distinct indexes in 0 to 20, each mapped to a name
			// in SfxNames.
			var shuffle = ShuffleArray(NUM_LITTLE_BUTTONS, NUM_SOUND_EFFECTS);
			for(var i = 0; i < NUM_LITTLE_BUTTONS; ++i)
			{
				_littleButtonMouths[i] = SfxNames[shuffle[i]];
			}
			
			if(_eyeBlinkAnimation == null) // only do this once - Blink Animation won't properly reinitialize after a game reset.
			{
				// ResetGame disposes of the blink animation and sets it to null, so this block
				// loads the head, eyes and eyebrows again for whichever character the next pass
				// selects.
				_headGraphics[_selectedBackground] = InitializeGraphic("big_head_" + _characterTypes[_selectedBackground]);
				_eyeBlinkAnimation = InitializeAnimation("blinking_" + _characterTypes[_selectedBackground]);
				
				if(_selectedBackground != LUCHADOR)
				{
					_eyebrows[_selectedBackground] = new IGraphic[NUM_EYEBROWS];
					for(var i = 0; i < NUM_EYEBROWS; ++i)
					{
						_eyebrows[_selectedBackground][i] = InitializeGraphic("eyebrows" + _eyebrowTypes[i] + "_" + _characterTypes[_selectedBackground]);
						_eyebrows[_selectedBackground][i].Location = _eyebrowPoints[_selectedBackground][i];
						_eyebrows[_selectedBackground][i].ZIndex = EYEBROW_INDEX;
						_eyebrows[_selectedBackground][i].Visible = false;
					}
				}
				
				_eyes[_selectedBackground] = new IGraphic[NUM_EYES];
				// The alien fills only slot 0 of its five-element eye array; PlayEyes and
				// ResetGame touch only that slot for the alien.
				if(_selectedBackground == ALIEN)
				{
					_eyes[_selectedBackground][0] = InitializeGraphic("eyes_1_" + _characterTypes[_selectedBackground]);
					// only need to intialize one location now because alien will only ever have one open eye - the others are blank
					_eyes[_selectedBackground][0].Location = _eyePoints[_selectedBackground];
					_eyes[_selectedBackground][0].ZIndex = EYES_MOUTH_INDEX;
					_eyes[_selectedBackground][0].Visible = false;
				}
				else
				{
					for(var i = 1; i <= 5; ++i)
					{
						_eyes[_selectedBackground][i - 1] = InitializeGraphic("eyes_" + i + "_" + _characterTypes[_selectedBackground]);
						_eyes[_selectedBackground][i - 1].Location = _eyePoints[_selectedBackground];
						_eyes[_selectedBackground][i - 1].ZIndex = EYES_MOUTH_INDEX;
						_eyes[_selectedBackground][i - 1].Visible = false;
					}
				}
			}
		}

		/// <summary>
		/// Needs State2_DownloadMedia to have run earlier in the same state. It places the
		/// background, mouth underlay, boxes, head and blink animation for the chosen character.
		/// </summary>
		public void State2_InitializeMedia()
		{
			_eyeBlinkAnimation.Location = _eyeAnimationPoints[_selectedBackground];
			_eyeBlinkAnimation.Visible = false;
			
			_background.Location = new Point(0, 0);
			_background.ZIndex = BACKGROUND_INDEX;
			_background.Visible = true;
			
			_underlayMouthStill.Location = _underlayMouthStillPoints[_selectedBackground];
			_underlayMouthStill.ZIndex = MOVING_MOUTH_INDEX;
			_underlayMouthStill.Visible = true;
			
			_letterBox.Location = _letterBoxPoint;
			_letterBox.ZIndex = GREEN_BOXES_INDEX;
			_letterBox.Visible = true;
			
			_bigGreenBoxes.Location = _bigGreenBoxesPoint;
			_bigGreenBoxes.ZIndex = GREEN_BOXES_INDEX;
			_bigGreenBoxes.Visible = true;
			
			// The three big highlights are recreated on every pass, while the speakers are
			// positioned only on the first. Vars["origLoc"] records each speaker's home so
			// ResetSpeaker can send it back.
			for(var i = 1; i <= NUM_SPEAKERS; ++i)
			{
				if(_timesThrough == 1)
				{
					// Only animate and position the mouths if this is the first cycle.
					_speakers[i - 1].Location = _mouthOverlayPoints[i - 1];
					_speakers[i - 1].Resize(0.5);
					_speakers[i - 1].CenterRegPoint();
					
					_speakers[i - 1].Vars["origLoc"] = _speakers[i - 1].Location;
					_speakers[i - 1].Dragging.IsEnabled = true;
					_speakers[i - 1].Visible = true;
				}
				
				_bigHighlights[i - 1] = InitializeGraphic("big_hilite" + i);
				_bigHighlights[i - 1].Location = _mouthStillHilitePoints[i - 1];
				_bigHighlights[i - 1].ZIndex = GREEN_HILITE_INDEX;
				_bigHighlights[i - 1].Visible = false;
				_bigHighlights[i - 1].SetDefaultBlinkAction();
			}
			_headGraphics[_selectedBackground].Location = _bigHeadPoint;
			_headGraphics[_selectedBackground].ZIndex = BUTTON_INDEX;
			_headGraphics[_selectedBackground].Visible = true;
			_eyeBlinkAnimation.ZIndex = GREEN_HILITE_INDEX;
			_eyeBlinkAnimation.Visible = false;
		}
	
		/// <summary>
		/// ShuffleArray(3, 3) gives a permutation of 0, 1, 2. Trace with {2, 0, 1} on question 0:
		/// speaker 2 gets the target letters and clip q1_correct, speaker 0 the first distractor
		/// and speaker 1 the second. Each speaker's Index equals its own position,
		/// _mouthVideoNames[2] gets q1_correct, and speaker 2 becomes _correctSpeaker.
		/// </summary>
		private void SetUpSpeakers()
		{
			if(_timesThrough == 1)
			{
				_tempVideoNames[_currentLetter] = new string[NUM_SPEAKERS];
				_tempVideoNames[_currentLetter][0] = "q" + (_currentLetter + 1) + "_correct";
			}
			
			var shuffle = ShuffleArray(NUM_SPEAKERS, NUM_SPEAKERS); // Randomizes the order of the speakers and their corresponding sound clips
			_speakers[shuffle[0]].Vars["Letter"] = _datasetData[_currentLetter].Target.Letters;
			_speakers[shuffle[1]].Vars["Letter"] = _datasetData[_currentLetter].Distractor1.Letters;
			_speakers[shuffle[2]].Vars["Letter"] = _datasetData[_currentLetter].Distractor2.Letters;

			_speakers[shuffle[0]].Vars["IAudio"] = InitializeAudio("q" + (_currentLetter + 1) + "_correct");
			_speakers[shuffle[1]].Vars["IAudio"] = InitializeAudio("q" + (_currentLetter + 1) + "_distractor1");
			_speakers[shuffle[2]].Vars["IAudio"] = InitializeAudio("q" + (_currentLetter + 1) + "_distractor2");
			for(var i = 0; i < NUM_SPEAKERS; ++i)
			{
				_speakers[shuffle[i]].Vars["Index"] = shuffle[i];
				_speakers[i].ZIndex = SPEAKER_INDEX;
				_mouthVideoNames[shuffle[i]] = _tempVideoNames[_currentLetter][i];
			}
			_correctVideoNames[_currentLetter] = _tempVideoNames[_currentLetter][0];
			_correctSpeaker = _speakers[shuffle[0]];
		}

		private void InitializePlayVideoLocation()
		{
			// Does nothing when no video exists. Otherwise it sizes the video to 250 by 192, puts
			// it at _videoMouthPoint at the moving-mouth depth, and leaves it hidden.
			if(_playVideo != null)
			{
				_playVideo.Resize(250, 192);
				_playVideo.Location = _videoMouthPoint;
				_playVideo.ZIndex = MOVING_MOUTH_INDEX;
				_playVideo.Visible = false;
			}
		}

		/// <summary>
		/// The first Count buttons become blank icons that State7_InitializeMedia overlays with
		/// question letters, and the rest get icons from _littleButtonMouths. For example, with 5
		/// questions buttons 0 to 4 are blank and 5 to 7 show sound effect icons. The reward clips
		/// and music load only on the first pass.
		/// </summary>
		private void State7_DownloadMedia()
		{
			if(_timesThrough == 1)
			{
				// Initialize instruction audio.
				_instruct18Sounds = new IAudio[3];
				_instruct18Sounds[0] = InitializeAudio("RLS_18_cool_music_1_alex");
				_instruct18Sounds[1] = InitializeAudio("RLS_18_cool_music_2_alex");
				_instruct18Sounds[2] = InitializeAudio("RLS_18_cool_music_3_alex");
				_instruct19 = InitializeAudio("RLS_19_alex");
				_instruct20 = InitializeAudio("RLS_20_alex");
				_instruct21GoodJob = new IAudio[4];
				_instruct21GoodJob[0] = InitializeAudio("RLS_21_good_job1_alex");
				_instruct21GoodJob[1] = InitializeAudio("RLS_21_good_job2_alex");
				_instruct21GoodJob[2] = InitializeAudio("RLS_21_good_job3_alex");
				_instruct21GoodJob[3] = InitializeAudio("RLS_21_good_job4_alex");
				_instruct22 = InitializeAudio("RLS_22_alex");
				_instruct23 = InitializeAudio("RLS_23_alex");
				_backgroundMusic = InitializeAudio("RLS_beat", AudioType.SFX);
				
			}
			
			// initialize graphics
			for(var i = _currentSounds.Count; i < NUM_LITTLE_BUTTONS; ++i)
			{
				_littleButtons[i] = InitializeGraphic("icon_" + _littleButtonMouths[i]);
				_littleButtons[i].Vars["Name"] = _littleButtonMouths[i];
				_littleButtons[i].Vars["Index"] = i;
				_littleButtons[i].Visible = true;
			}
			
			_littleGreenBoxes = InitializeGraphic("little_green_boxes");
			
			for(var i = 0; i < _currentSounds.Count; ++i)
			{
				_littleButtons[i] = InitializeGraphic("icon_blank");
			}
			for(var i = 1; i <= 8; ++i)
			{
				_littleButtonHilites[i - 1] = InitializeGraphic("little_hilite" + i + string.Empty);
			}
		}

		private void State7_InitializeMedia()
		{
			_littleGreenBoxes.Location = _littleGreenBoxesPoint;
			_littleGreenBoxes.ZIndex = GREEN_BOXES_INDEX;
			_littleGreenBoxes.Visible = true;
			
			for(var i = 0; i < _currentSounds.Count; ++i)
			{
				var soundTxt = _datasetData[i].Target.Letters;

				var fontSize = 40;
				// Longer letter strings get smaller fonts: 40 for one character, 36 for two, 24
				// for three or more.
				switch (soundTxt.Length)
				{
					case 1:
						fontSize = 40;
						break;
					case 2:
						fontSize = 36;
						break;
					case 3:
						fontSize = 24;
						break;
					default:
						fontSize = 24;
						break;
				}

				var soundText = InitializeText(soundTxt, fontSize);
				_littleButtons[i].Vars["IText"] = soundText;
				soundText.ZIndex = TEXT_OVERLAY_INDEX;
				soundText.SetText(soundTxt);
				soundText.Height +=5;
				// Centers the text on its button and raises it 5 pixels. Example: a button 60 wide
				// at X 65 with text 20 wide places the text at 65 + 30 - 10 = 85.
				soundText.Location = new Point(
					_littleButtonOverlayPoints[i].X + _littleButtons[i].NaturalWidth/2 - soundText.NaturalWidth/2,
					_littleButtonOverlayPoints[i].Y + _littleButtons[i].NaturalHeight/2 - soundText.NaturalHeight/2 - 5);
				// Saves the sound effect name, then replaces it with the question's correct video
				// name, so pressing a letter button replays that question's mouth video. ResetGame
				// restores the saved name.
				_previousLittleButtonMouths[i] = _littleButtonMouths[i];
				_littleButtonMouths[i] = _correctVideoNames[i];

			}
			
			// Initialize other sprites.
			for(var i = 0; i < NUM_LITTLE_BUTTONS; ++i)
			{
				_littleButtonHilites[i].Location = _littleButtonHilitePoints[i];
				_littleButtonHilites[i].ZIndex = GREEN_HILITE_INDEX;
				_littleButtonHilites[i].Visible = false;
				
				_littleButtons[i].Location = _littleButtonOverlayPoints[i];
				_littleButtons[i].ZIndex = BUTTON_OVERLAY_INDEX;
				_littleButtons[i].Visible = true;
				_littleButtons[i].Vars["Index"] = i;
			}
			
			// Add buttons to their respective little mouths.
			for(var i = 0; i < NUM_LITTLE_BUTTONS; ++i)
			{
				// Handlers are added on each pass and removed again in ResetGame or
				// OnLetsGoButton.
				_littleButtons[i].Pressed += IconClicked_Pressed;
				_littleButtons[i].PressBegan += Icon_PressBegan;
				_littleButtons[i].PressEnded += Icon_PressEnded;
			}
		}
	
		/// <summary>
		/// Disposes of the six intro buttons and their highlight sprites; State1_DownloadMedia
		/// creates them again on the next pass. Clearing _stopAnimation lets the new pass's
		/// animation timers run.
		/// </summary>
		private void HideIntro()
		{
			DisableUserInput();
			
			_stopAnimation = false;
			
			_background.Visible = false;
			
			for(var i = 0; i < NUM_CHARACTERS; i++)
			{
				_introButtonBkgds[i].HighlightSprite.Disable();
				_introButtonBkgds[i].HighlightSprite.Visible = false;
				_introButtonBkgds[i].HighlightSprite.Dispose();
				
				_introButtonBkgds[i].Disable();
				_introButtonBkgds[i].Visible = false;
				_introButtonBkgds[i].Dispose();
			}
		}
	
		private void HideLetterState()
		{
			_bigGreenBoxes.Visible = false;
			for(var i = 0; i != NUM_SPEAKERS; ++i)
			{
				_speakers[i].Visible = false;
				_bigHighlights[i].Visible = false;
			}
			_letterBox.Visible = false;
		}

		/// <summary>
		/// Disposes of the previous question's text, centers the new text on _centerLetterPoint,
		/// and sets _singleLetter to pick one-letter or multi-letter clip variants in States 2 to
		/// 5. For example, "sh" has length 2, so _singleLetter is false. _instructCurrentLetter
		/// uses the same q-number clip as the correct speaker.
		/// </summary>
		private void SetUpCurrentLetter()
		{
			if(_currentLetterText != null) _currentLetterText.Dispose();
			// set up the dialog to be spoken for each individual sound in the letter from the StateManager
			_currentLetterText = InitializeText(_currentSounds[_currentLetter], LETTER_SIZE); 
            _currentLetterText.SetText(_currentSounds[_currentLetter]);
			_currentLetterText.SetHighlightColor(_highlightColor);
			_currentLetterText.Location = new Point(_centerLetterPoint.X - _currentLetterText.NaturalWidth/2, _centerLetterPoint.Y - _currentLetterText.NaturalHeight/2);
			_currentLetterText.ZIndex = BUTTON_OVERLAY_INDEX;
			_singleLetter = _currentLetterText.GetText().Length == 1;
			_instructCurrentLetter = InitializeAudio("q"+(_currentLetter + 1) + "_correct");
			
	        foreach (var speaker in _speakers)
	        {
	            // if we don't do this, the speakers remain hidden.
	            speaker.Visible = true;
	        }
		}

		/// <summary>
		/// Handlers are attached only on the first question of the first pass, because the speakers
		/// are created once and survive later questions and passes. Attaching them again would run
		/// each handler several times per press.
		/// </summary>
		private void SetUpSpeakerEvents()
		{	
			if(_currentLetter == 0 && _timesThrough == 1)
			{
				foreach (var speaker in _speakers)
				{
					// Each speaker's three lambdas capture their own isMoved. A press resets it
					// and plays the speaker's clip, any movement sets it, and release passes it
					// on, so a tap only plays sound while a drag is judged as a drop.
					var isMoved = false;
					speaker.PressBegan += (s, e) =>
					{
						AudioManager.Play(speaker.Vars["IAudio"] as IAudio);
						isMoved = false;
					};
					
					speaker.PressMoved += (s, e) =>
					{
						isMoved = true;
					};
					
					speaker.PressEnded += (s, e) =>
					{
						SpeakerPressEnded(speaker, isMoved);
					};
				}
			}
			
			for(var i = 0; i != NUM_SPEAKERS; ++i)
			{
				_speakers[i].Enable();
			}
		}
		#endregion

		#region Game Logic

		/// <summary>
		/// Arrays indexed by character follow _characterTypes order, except _eyebrowPoints, which
		/// has no luchador row. Button and speaker arrays have NUM_LITTLE_BUTTONS or NUM_SPEAKERS
		/// entries.
		/// </summary>
		private void InitializePoints()
		{
			#region Welcome States
			_introButtonPoints = new[]
			{
				new Point(53, 43), new Point(298, 52), new Point(538, 52), 
				new Point(56, 306), new Point(294, 309), new Point(541, 311)
			};
			#endregion
			
			#region Sound/Letter Sounds
			_eyePoints = new[]
			{
				new Point(380, 171), new Point(314, 143), new Point(325, 202),
				new Point(300, 189), new Point(0, 0), new Point(351, 207)
			};
			
			_eyeAnimationPoints = new[]
			{
				new Point(380, 171), new Point(314, 143), new Point(325, 202),
				new Point(300, 189), new Point(287, 122), new Point(351, 207)
			};
			
			_eyebrowPoints = new[]
			{
				new[] {new Point(382, 167), new Point(387, 163), new Point(374, 132)},
				new[] {new Point(336, 84), new Point(336, 84), new Point(336, 84)},
				new[] {new Point(369, 162), new Point(369, 162), new Point(369, 162)},
				new[] {new Point(326, 119), new Point(326, 119), new Point(326, 119)},
				new[] {new Point(0, -0.5), new Point(0, -0.5), new Point(0, -0.5)}
			};
			
			_mouthOverlayPoints = new[]
			{
				new Point(103, 169), new Point(103, 308), new Point(103, 446)
			};
			
			_mouthStillHilitePoints = new[]
			{
				new Point(42, 153), new Point(38, 279), new Point(35, 424)
			};
			#endregion
			
			#region Mouth Sounds
			_littleButtonOverlayPoints = new[]
			{
				new Point(65, 86), new Point(162, 86), new Point(63, 199), new Point(167, 199),
				new Point(64, 316), new Point(172, 317), new Point(65, 434), new Point(173, 436)
			};
			
			_littleButtonHilitePoints = new[]
			{
				new Point(54, 75), new Point(149, 74), new Point(49, 191), new Point(153, 187),
				new Point(51, 302), new Point(161, 304), new Point(52, 426), new Point(160, 428)
			};
			
			_underlayMouthStillPoints = new[]
			{
				new Point(408, 277), new Point(411, 277), new Point(411, 277), new Point(405, 277),
				new Point(411, 277), new Point(411, 277)
			};
			_videoMouthPoint = new Point(400, 296);
			#endregion
			
			#region Misc
			_bigHeadPoint = new Point(272, 29);
			_bigGreenBoxesPoint = new Point(11, 151);
			_littleGreenBoxesPoint = new Point(42, 73);
			_letterBoxPoint = new Point(48, 35);
			_centerLetterPoint = new Point(143, 88);
			#endregion
		}

		// Helps with shuffling that out wanted speaker/sound correspondences
		private bool containsInt(IEnumerable<int> ints, int newRandInt)
		{
			// Linear scan that returns true if newRandInt appears anywhere in ints; it keeps
			// scanning after a match.
			var inList = false;
			foreach (var randint in ints)
			{
				if (newRandInt == randint)
				{
					inList = true;
				}
			}
			return inList;
		}

		// Shuffles out wanted speaker/sound correspondences.
		private int[] ShuffleArray(int shuffleSize, int maxShuffleNum)
		{
			// Draws values from 1 to maxShuffleNum, retries until a value is unused, then
			// subtracts 1 from each. The offset is needed because the new array starts full of
			// zeros, so a drawn 0 would always look taken. Example ShuffleArray(3, 3): draws 2, 2
			// (rejected), 3, 1 give {2, 3, 1}, returned as {1, 2, 0}. shuffleSize must not exceed
			// maxShuffleNum, or the retry loop cannot finish.
			var shuffledInts = new int[shuffleSize];
			// shuffle the button positions when the animation first starts
			for (var i = 0; i < shuffleSize; ++i)
			{
				var assigned = false;
				while (assigned == false)
				{
					var newRand = _generator.Next(maxShuffleNum) + 1;
					if (!containsInt(shuffledInts, newRand))
					{
						shuffledInts[i] = newRand;
						assigned = true;
					}
				}
			}
			for (var i = 0; i < shuffleSize; ++i)
			{
				shuffledInts[i] = shuffledInts[i] - 1;
			}
			return shuffledInts;
		}

		// Use to reset the game.
		private void ResetGame()
		{
			// Called from OnPlayAgainButton. It clears per-run progress but not _timesThrough,
			// hides and disposes of this pass's sprites, and restarts at State1 with character 0
			// selected until the child chooses again.
			_currentLetter = 0;
			_incorrect = 0;
			_totalMissed = 0;
			_eyesNormal = true;
			_playing = false;
			
			_mastered = new List<string>();
			_unmastered = new List<string>();
			
			_underlayMouthStill.Visible = false;
			_headGraphics[_selectedBackground].Visible = false;
			_background.Visible = false;
			
			_eyeBlinkAnimation.Stop();
			_eyeBlinkAnimation.Visible = false;
			_eyeBlinkAnimation.Dispose();
			_eyeBlinkAnimation = null; // need to allow animation to be destroyed and removed, so it can be remade when it's needed again.
			
			// the luchador has no eyebrows
			if(_selectedBackground != LUCHADOR)
			{
				for(var i = 0; i < NUM_EYEBROWS; ++i)
				{
					_eyebrows[_selectedBackground][i].Visible = false;
				}
			}
			if(_selectedBackground == ALIEN)
			{
				_eyes[_selectedBackground][0].Visible = false;
			}
			else
			{
				for(var i = 0; i < NUM_EYES; ++i)
				{
					_eyes[_selectedBackground][i].Visible = false;
				}
			}

			// Only the letter buttons carry an IText in Vars, so this loop covers the first Count
			// buttons.
			for(var i = 0; i < _currentSounds.Count; ++i)
			{
				((IText)_littleButtons[i].Vars["IText"]).Visible = false;
			}
			
			for(var i = 0; i < NUM_LITTLE_BUTTONS; ++i)
			{
				_littleButtons[i].Visible = false;
				_littleButtonHilites[i].Visible = false;
				_littleButtonHilites[i].Dispose();
				// Restores names overwritten in State7_InitializeMedia. Slots that were never
				// saved are null in _previousLittleButtonMouths and keep their current name.
				_littleButtonMouths[i] = _previousLittleButtonMouths[i] ?? _littleButtonMouths[i];

				_littleButtons[i].Pressed -= IconClicked_Pressed;
				_littleButtons[i].PressBegan -= Icon_PressBegan;
				_littleButtons[i].PressEnded -= Icon_PressEnded;
				_littleButtons[i].Dispose();
			}
			
			_littleGreenBoxes.Visible = false;
			_littleGreenBoxes.Dispose();
			
			_selectedBackground = 0;
			StateManager.GoToState(1);
		}
		
		/// <summary>
		/// Its 21 entries must match NUM_SOUND_EFFECTS. IconClicked_Pressed checks membership here
		/// to tell sound effect buttons from letter buttons.
		/// </summary>
		public static List<string> SfxNames = new List<string>
		{
			"belldesk", "boathorn", "boing", "bugle", "cat", "cuckoo", "dolphin", "doorbell", "droid",
			"elephant", "glass", "gong", "guitar", "harp", "lightning", "peawhistle", "policesiren",
			"rooster", "squeaktoy", "train", "watchalarm"
		};
		
		/// <summary>
		/// Asset names for the six intro buttons, in the same order as _characterTypes.
		/// </summary>
		public static List<string> BackgroundNames = new List<string>
		{
			"bg1_monster", "bg1_alien", "bg1_kitty", "bg1_robot", "bg1_elf", "bg1_luchador"
		};
		
		/// <summary>
		/// Maps a shown letter string to a skill name, with a few dataset-specific overrides.
		/// Examples: "y" in DataSet 25 gives "long_i_sound", "y" elsewhere gives "y_sound", and "o"
		/// in DataSet 30 gives "oh_sound".
		/// </summary>
		private string GetSkillName(string letter)
		{
			switch(letter)
			{
			case "y":
				if(this.DataSet == 25 || this.DataSet == 28) letter = "long_i";
				break;
				
			case "ow":
				if(this.DataSet == 30) letter = "ow_long_o";
				break;
				
			case "o":
				if(this.DataSet == 30) letter = "oh";
				break;
			}
			
			return letter + "_sound";
		}

		/// <summary>
		/// Mastered names score true and unmastered names score false. Dictionary.Add throws
		/// ArgumentException on a key that is already present, so each skill name may appear only
		/// once across both lists.
		/// </summary>
		private void ScoreActivity()
		{
			var scores = new Dictionary<string, bool>();
			for(var i = 0; i < _mastered.Count(); ++i)
			{
				scores.Add(_mastered[i], true);
			}
			
			for(var i = 0; i < _unmastered.Count(); ++i)
			{
				scores.Add(_unmastered[i], false);
			}
			SetMasteryScoresData(scores);
		}

		/// <summary>
		/// Starts self-rescheduling chains for blinks and eyes, plus eyebrows except for the
		/// luchador. The first eyebrow image is shown at once.
		/// </summary>
		private void StartAnimations()
		{
			_playing = true;
			
			if(_selectedBackground != LUCHADOR)
			{
				_eyebrows[_selectedBackground][0].Visible = true;
				_eyebrowTimer = InitializeActivityTimer(
					MIN_TIME_TRANSITION + _generator.Next(RAND_TRANSITION_TIME), PlayEyebrows, false);
				_timers.Add(_eyebrowTimer);
				_eyebrowTimer.Start();
			}
			
			_blinkTimer = InitializeActivityTimer(MIN_TIME_BLINK + _generator.Next(RAND_BLINK_TIME), PlayBlink, false);
			_timers.Add(_blinkTimer);
			_blinkTimer.Start();
			
			_eyeTimer = InitializeActivityTimer(
				MIN_TIME_TRANSITION + _generator.Next(RAND_TRANSITION_TIME), PlayEyes, false);
			_timers.Add(_eyeTimer);
			_eyeTimer.Start();
		}

		/// <summary>
		/// Hides all three eyebrow images, shows one at random, and schedules itself again 900 to
		/// 2099 ms later.
		/// </summary>
		private void PlayEyebrows(object sender, ActivityTimerEventArgs e)
		{
			if(_stopAnimation)
			{
				return;
			}
			if(_playing)
			{
				// turn off all expressions
				for(var i = 0; i < NUM_EYEBROWS; ++i)
				{
					_eyebrows[_selectedBackground][i].Visible = false;
				}
				
				var changeExpr = _generator.Next(NUM_EYEBROWS); // which expression will the eyebrows make?
				_eyebrows[_selectedBackground][changeExpr].Visible = true;
				
				var wait = MIN_TIME_TRANSITION + _generator.Next(RAND_TRANSITION_TIME);
				_playEyebrowsTimer = InitializeActivityTimer(wait, PlayEyebrows, false);
				_timers.Add(_playEyebrowsTimer);
				_playEyebrowsTimer.Start();
			}
		}
		
		/// <summary>
		/// Shows and plays the blink animation, then schedules the next blink 2800 to 5799 ms
		/// later; EyeAnimation_CompletedHandler hides the animation when it completes.
		/// </summary>
		private void PlayBlink(object sender, ActivityTimerEventArgs e)
		{
			if(_stopAnimation)
			{
				return;
			}
			if(_playing)
			{
				_eyeBlinkAnimation.Visible = true;
				_eyeBlinkAnimation.Play(true, -1, -1);
				_eyeBlinkAnimation.Completed += EyeAnimation_CompletedHandler;
				
				var wait = MIN_TIME_BLINK + _generator.Next(RAND_BLINK_TIME);
				_playBlinkTimer = InitializeActivityTimer(wait, PlayBlink, false);
				_timers.Add(_playBlinkTimer);
				_playBlinkTimer.Start();
			}
		}
		
		private void EyeAnimation_CompletedHandler(object s, EventArgs e)
		{
			_eyeBlinkAnimation.Stop();
			_eyeBlinkAnimation.Visible = false;
		}
		
		/// <summary>
		/// Alternates between showing one random eye image and hiding them all, flipping
		/// _eyesNormal each time. While a blink is playing it changes nothing but still
		/// reschedules, so only _stopAnimation or _playing ends the chain. The alien only toggles
		/// eye 0.
		/// </summary>
		private void PlayEyes(object sender, ActivityTimerEventArgs e)
		{
			if(_stopAnimation || _playing == false)
			{
				return;
			}
			if(_eyeBlinkAnimation.IsPlaying)
			{
				// do nothing
			}
			else
			{
				_eyeBlinkAnimation.Visible = false; // invalidate the animation so that it will not run concomitantly with the expression
				if(_selectedBackground != ALIEN)
				{
					if(_eyesNormal)
					{
						var changeExpr = _generator.Next(NUM_EYES);
						_eyes[_selectedBackground][changeExpr].Visible = true;
					}
					else
					{
						for(var i = 0; i < NUM_EYES; ++i)
						{
							_eyes[_selectedBackground][i].Visible = false;
						}
					}
				}
				else //nothing random because only eye for alien is eye 1
				{
					_eyes[_selectedBackground][0].Visible = _eyesNormal;
				}
				
				_eyesNormal = !_eyesNormal;
			}
			
			// timer for this function after if statement so that animations will run concomitantly with initial expression
			var wait = MIN_TIME_TRANSITION + _generator.Next(RAND_TRANSITION_TIME);
			_playEyesTimer = InitializeActivityTimer(wait, PlayEyes, false);
			_timers.Add(_playEyesTimer);
			_playEyesTimer.Start();
		}

		/// <summary>
		/// A drop counts if the point is inside either the mouth rectangle or the letter rectangle.
		/// </summary>
		private bool InDropLocation(Point location)
		{
			return _dropLocationMouth.Contains(location) || _dropLocationLetter.Contains(location);
		}
		/// <summary>
		/// Slides the speaker back to Vars["origLoc"] with a duration of 500, or 1 when slide is
		/// false, and returns the slide's WaitEvent.
		/// </summary>
		private WaitEvent ResetSpeaker(IButtonSprite speaker, bool slide = true)
		{
			return speaker.SlideTo((Point)speaker.Vars["origLoc"], slide ? 500 : 1);
		}
        #endregion
        
        /// <summary>
        /// Detaches and disposes of the little buttons, the blink animation, any video and every
        /// timer gathered in _timers before the base handling runs.
        /// </summary>
        public override void OnLetsGoButton()
        {
        	// Dispose of variables.
        	foreach(var littleButton in _littleButtons)
			{
				littleButton.Pressed -= IconClicked_Pressed;
				littleButton.PressBegan -= Icon_PressBegan;
				littleButton.PressEnded -= Icon_PressEnded;
				littleButton.Dispose();
			}
        	
        	_eyeBlinkAnimation.Completed -= EyeAnimation_CompletedHandler;
			_eyeBlinkAnimation.Dispose();
			
			if(_playVideo != null)
			{
				_playVideo.Dispose();
			}
			
			foreach(var timer in _timers)
			{
				timer.Dispose();
			}
        	
        	base.OnLetsGoButton();
        }
        
        /// <summary>
        /// Reacts by clip name. RLS_27 makes all speaker highlights blink, the listed clips stop
        /// TimeOutManager, and RLS_28 or RLS_29 flash the letter. RLS_32 blinks the correct
        /// speaker's highlight, RLS_19 blinks the highlights of ungrayed little buttons, and RLS_22
        /// and RLS_23 highlight Play Again and Next.
        /// </summary>
        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
			if(e.AudioRecord.Name == "RLS_27_alex")
			{
				// Highlight all the speakers.
				for(var i = 0; i < NUM_SPEAKERS; ++i)
				{
					_bigHighlights[i].Visible = true;
					_bigHighlights[i].StartBlinking();
				}
			}
			
			if(e.AudioRecord.Name == "RLS_4_intro1a_alex" || e.AudioRecord.Name == "RLS_4_intro1b_alex" || e.AudioRecord.Name == "RLS_27_alex" ||
			   e.AudioRecord.Name == "RLS_9_alex" || e.AudioRecord.Name == "RLS_11_correct_1_alex" || e.AudioRecord.Name == "RLS_11_correct_2_alex" ||
			   e.AudioRecord.Name == "RLS_11_correct_3_alex" || e.AudioRecord.Name == "RLS_11_correct_4_alex" || e.AudioRecord.Name == "RLS_14_alex" ||
			   e.AudioRecord.Name == "RLS_18_cool_music_1_alex" || e.AudioRecord.Name == "RLS_18_cool_music_2_alex" || e.AudioRecord.Name == "RLS_18_cool_music_3_alex")
			{
				TimeOutManager.Stop();
			}
			
			if(e.AudioRecord.Name == "RLS_28_alex" || e.AudioRecord.Name == "RLS_29_alex")
			{
				_currentLetterText.StartFlashing();
			}
			
			if(e.AudioRecord.Name == "RLS_32_alex")
			{
				_bigHighlights[(int)_correctSpeaker.Vars["Index"]].StartBlinking();
			}
			
			if(e.AudioRecord.Name == "RLS_19_alex")
			{
				for(var i = 0; i < NUM_LITTLE_BUTTONS; ++i)
				{
					if(_littleButtons[i].IsGrayed == false)
					{
						_littleButtonHilites[i].Visible = true;
						_littleButtonHilites[i].SetDefaultBlinkAction();
						_littleButtonHilites[i].StartBlinking();
					}
				}
			}
			
			if(e.AudioRecord.Name == "RLS_22_alex")
			{
				NavBar.Highlight(NavBarButton.PLAY_AGAIN);
			}
			
			if(e.AudioRecord.Name == "RLS_23_alex")
			{
				NavBar.Highlight(NavBarButton.NEXT);
			}
        }
        
        /// <summary>
        /// Undoes the matching effects of AudioManager_AudioStarted. After RLS_5, RLS_28, RLS_29 or
        /// RLS_32 it starts a 15000 timeout and shows the nav bar, but only when TimeOutManager is
        /// not already running.
        /// </summary>
        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
        	if(e.AudioRecord.Name == "RLS_28_alex" || e.AudioRecord.Name == "RLS_29_alex")
			{
				_currentLetterText.StopFlashing();
			}
        	
			if(e.AudioRecord.Name == "RLS_5_alex" ||
            	e.AudioRecord.Name == "RLS_28_alex" ||
					e.AudioRecord.Name == "RLS_29_alex" ||
					e.AudioRecord.Name == "RLS_32_alex")
				{
					if(!TimeOutManager.IsStarted())
					{
						TimeOutManager.Start(15000);
						NavBar.LegacyShow(false, false);
					}
        	}
			
			if(e.AudioRecord.Name == "RLS_27_alex")
			{
				for(var i = 0; i < NUM_SPEAKERS; ++i)
				{
					_bigHighlights[i].StopBlinking();
					_bigHighlights[i].Visible = false;
				}
			}
			
			if(e.AudioRecord.Name == "RLS_32_alex")
			{
				_bigHighlights[(int)_correctSpeaker.Vars["Index"]].StopBlinking();
				_bigHighlights[(int)_correctSpeaker.Vars["Index"]].Visible = false;
			}
			
			if(e.AudioRecord.Name == "RLS_19_alex")
			{
				for(var i = 0; i < NUM_LITTLE_BUTTONS; ++i)
				{
					if(_littleButtons[i].IsGrayed == false)
					{
						_littleButtonHilites[i].StopBlinking();
						_littleButtonHilites[i].Visible = false;
					}
				}
			}
			
			if(e.AudioRecord.Name == "RLS_22_alex")
			{
				NavBar.Unhighlight(NavBarButton.PLAY_AGAIN);
			}

			if(e.AudioRecord.Name == "RLS_23_alex")
			{
				NavBar.Unhighlight(NavBarButton.NEXT);
			}
        }
        
		/// <summary>
		/// Sets _stopAnimation before ResetGame so pending animation callbacks return early;
		/// HideIntro clears it on the next pass.
		/// </summary>
		public override void OnPlayAgainButton()
		{
			_stopAnimation = true;
			_eyeBlinkAnimation.Completed -= EyeAnimation_CompletedHandler;

			NavBar.DisableButton(NavBarButton.PLAY_AGAIN, true);
			NavBar.DisableButton(NavBarButton.NEXT, true);
			NavBar.LegacyHide(false);

			ResetGame();
		}
		
		#region Event Handlers
		
		// Called when the reward timer runs out.
		public void PlayAgainOrGo(object sender, ActivityTimerEventArgs e)
		{
			// Only sets a flag; State6's default branch moves to State8 the next time it repeats.
			_rewardTimerExpired = true;
		}
		
		/// <summary>
		/// Picks the video for the pressed button. A sound effect name such as "gong" becomes
		/// "VidM_SFX_gong", while a letter button's stored video name such as "q1_correct" is used
		/// unchanged. State7 then plays it.
		/// </summary>
		private void IconClicked_Pressed(object sender, PressEventArgs e)
		{
			AudioManager.InterruptAudioSequence(); // may allow player to hear sounds more than once
			
			var icon = sender as IGraphic;
			if(icon != null) _littleButtonHilites[(int)icon.Vars["Index"]].Visible = true;
			_lastButtonClicked = sender as IGraphic;
			
			var spriteIndex = (int)_lastButtonClicked.Vars["Index"];
			_playVideoName = SfxNames.Contains(_littleButtonMouths[spriteIndex]) ? "VidM_SFX_" + _littleButtonMouths[spriteIndex] : _littleButtonMouths[spriteIndex];
			StateManager.GoToState(7);
		}

		/// <summary>
		/// Stops the RLS_19 blinking on all ungrayed buttons, then shows only the pressed button's
		/// highlight; Icon_PressEnded hides it again.
		/// </summary>
		private void Icon_PressBegan(object sender, PressEventArgs e)
		{
			for(var i = 0; i < NUM_LITTLE_BUTTONS; ++i)
			{
				if(_littleButtons[i].IsGrayed == false)
				{
					_littleButtonHilites[i].StopBlinking();
					_littleButtonHilites[i].Visible = false;
				}
			}
			
			var icon = sender as IGraphic;
			if(icon != null) _littleButtonHilites[(int)icon.Vars["Index"]].Visible = true;
		}

		private void Icon_PressEnded(object sender, PressEventArgs e)
		{
			var icon = sender as IGraphic;
			if(icon != null) _littleButtonHilites[(int)icon.Vars["Index"]].Visible = false;
		}

		/// <summary>
		/// A release without movement only re-enables input. A drag released outside both drop
		/// areas slides the speaker home. A drop on the correct speaker hides it, snaps it home,
		/// advances the question and goes to State3. A wrong drop goes to State4 or State5.
		/// </summary>
		private void SpeakerPressEnded(IButtonSprite speakerClicked, bool moved)
		{
			_speakerClicked = speakerClicked;

			if(speakerClicked == null) return;
			
			// Disable interaction with sprite during any movement or audio.
			DisableUserInput(false);
			
			if(moved)
			{
				// Dropped within area.
				if (InDropLocation(_speakerClicked.Location))
				{
					// Mouth sound corresponds to the letter it's being dragged into.
					if (speakerClicked.Equals(_correctSpeaker))
					{
						_playVideoName = _mouthVideoNames[(int)speakerClicked.Vars["Index"]];
						_speakerClicked.Visible = false;
						ResetSpeaker(_speakerClicked, false);
						_currentLetter++;
						StateManager.GoToState(3);
					}
					// Mouth sound doesn't match.
					else
					{	
						_speakerClicked.Visible = false;
						ResetSpeaker(_speakerClicked, false);
						_correctFirstTry = false;
						_incorrect++;
						// The first miss on a question goes to State4 and adds to _totalMissed.
						// Later misses go to State5 without adding, so _totalMissed counts missed
						// questions, not misses.
						if(_incorrect == 1)
						{
							_totalMissed++;
							StateManager.GoToState(4);
						}
						else
						{
							StateManager.GoToState(5);
						}
					}
				}
				else // Dropped off the match the sound area.
				{
					ResetSpeaker(_speakerClicked);
				}
			}
			// Input is enabled again on every path, including right after a GoToState call.
			EnableUserInput(15000);
		}
		
		/// <summary>
		/// Disposes of the 30-second reward timer if State6 created it, then runs the base
		/// disposal.
		/// </summary>
		public override void Dispose()
		{
			if(_wait30Sec != null)
			{
				_wait30Sec.Dispose();
			}
			base.Dispose();
		}
        #endregion
    }
}
