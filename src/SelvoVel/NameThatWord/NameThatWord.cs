/*
 * Runs a four-choice vocabulary quiz in a game-show scene: each round shows the target word and
 * three distractors in shuffled boxes, offers up to three clues, and scores 100, 50 or 10 points
 * depending on how many wrong picks came first. Each [State] method switches on
 * StateManager.Interaction, so its cases run as successive steps, and a step that hands audio or
 * motion to StateManager.WaitFor makes the next step wait for it. Round data lives in shared
 * fields: _timesThrough selects the entry, _incorrectGuesses routes wrong picks through the clue
 * states, and _score drives the digit sprites and the final rank. Word box, clue button and
 * checkmark handlers are wired once during the intro, and they trigger most transitions. The audio
 * start and stop overrides animate the host sprites, and the finale ranks the score and saves it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using SelvoVel.Extensions;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using QuaviTix.Extensions;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.NameThatWord
{
	[ActivityVisibility(ReleaseLevel.AlphaPlus, ReleaseVisibility.Standard)]
	[ProductFeature(Product.Standard)]
	[ActivitySequenceName("VocabularyReview")]
	public class NameThatWord : Activity
	{
		/// <summary>
		/// State ids that tie each [State] method to its GoToState calls. The flow is INTRO to
		/// CLUE1_SETUP to CLUE1_QUESTION. A wrong pick leads to CLUE2, then CLUE3_SETUP and
		/// CLUE3_QUESTION, then THIRD_ANSWER_INCORRECT. A right pick leads to CORRECT, or to
		/// FORCED_CORRECT after three misses, and either one returns to CLUE1_SETUP or ends in
		/// FINALE. The *_PRESSED states replay a clue on demand.
		/// </summary>
		protected const int INTRO_STATE = 1;
		protected const int CLUE1_SETUP_STATE = 2;
		protected const int CLUE1_QUESTION_STATE = 3;
		protected const int CLUE1_PRESSED_STATE = 4;
		protected const int CORRECT_STATE = 5;
		protected const int CLUE2_STATE = 6;
		protected const int CLUE2_PRESSED_STATE = 7;
		protected const int CLUE3_SETUP_STATE = 8;
		protected const int CLUE3_QUESTION_STATE = 9;
		protected const int CLUE3_PRESSED_STATE = 10;
		protected const int THIRD_ANSWER_INCORRECT_STATE = 11;
		protected const int FORCED_CORRECT_STATE = 12;
		protected const int FINALE_STATE = 13;

        #region Saved Per-Student Data
        /// <summary>
        /// Keys of the per-student saved data: Init reads the consecutive-perfect count back with a
        /// default of "0", and Finale writes both values.
        /// </summary>
        private const string CONSECUTIVE_PERFECTS_TAG = "ConsecutivePerfects";
		private const string LAST_RANK_TAG = "Rank";
		#endregion

		#region Static Sprite Size/Location Data
		/// <summary>
		/// Host audio for each final rank, indexed by rank - 1, so rank 1 plays the first entry and
		/// rank 5 the last; the length also feeds CalculateRank's maxRank.
		/// </summary>
		private readonly string[] _rankAudioNames = {
			"NTW_rank_1_host",
			"NTW_rank_2_host",
			"NTW_rank_3_host",
			"NTW_rank_4_host",
			"NTW_rank_5_host"
		};

		/// <summary>
		/// The word text is first shrunk to fit 81.2% of a box's width; its layout area is then
		/// stretched to the full box and centered, which leaves a margin on each side.
		/// </summary>
		private const int WordFontSize = 24;
		private const double WordBoxWidthProportion = .812;

		/// <summary>
		/// Console positions of the hundreds, tens and units score digits, 26 pixels apart.
		/// </summary>
		private readonly Point[] _scoreDigitLocations = {
			new Point(538, 541),
			new Point(564, 541),
			new Point(590, 541)
		};

		/// <summary>
		/// Maps on-screen slot to data index and is reshuffled every round in Clue1Setup. Index 0
		/// is the target and 1 to 3 are the distractors (see GetWordByIndex), so after a shuffle to
		/// {2, 0, 3, 1} the target sits in the second box.
		/// </summary>
		private readonly List<int> _randomOrder = new List<int> { 0, 1, 2, 3 };
		/// <summary>
		/// Console celebration animations; CorrectState picks one of the two at random each time.
		/// </summary>
		private readonly string[] _consoleBlinkAnimNames = { "console_green_2", "console_orange" };

		/// <summary>
		/// Top-left positions of the four word boxes from top to bottom, given relative to the
		/// screen graphic they are created under.
		/// </summary>
		private readonly Point[] WordBoxLocations = {
			new Point(50, 84),
			new Point(50, 168),
			new Point(50, 251),
			new Point(50, 336)
		};

		/// <summary>
		/// Arrow position for each rank, indexed by rank - 1; the y value falls from 428 to 95 as
		/// the rank rises.
		/// </summary>
		private readonly Point[] RankArrowLocations = {
			new Point(656, 428),
			new Point(653, 347),
			new Point(656, 260),
			new Point(656, 175),
			new Point(658, 95)
		};

		/// <summary>
		/// Brow sprite name and position for each brow, looked up by that same name in Intro; the
		/// three y values differ (289, 295, 290).
		/// </summary>
		private readonly Dictionary<string, GraphicInfo> _freddyBrowData =
			new Dictionary<string, GraphicInfo>
			{
				{ "guy_brow_left", new GraphicInfo { Name="guy_brow_left", Location=new Point(60, 289) } },
				{ "guy_brow_neutral", new GraphicInfo { Name="guy_brow_neutral", Location=new Point(60, 295) } },
				{ "guy_brow_right", new GraphicInfo { Name="guy_brow_right", Location=new Point(60, 290) } }
			};

		private readonly Point FreddyHeadLocation = new Point(31, 267);
		private readonly Point FreddyEyeLocation = new Point(67, 304);

		/// <summary>
		/// Drawing order, lowest first: background, screen, word boxes, word highlight, word text,
		/// console. The movie shares the screen's layer, and the host sits between the highlight
		/// layer and the text layer.
		/// </summary>
		private const int BackgroundZIndex = 0;
		private const int ScreenZIndex = 50;
		private const int WordBoxZIndex = 60;
		private const int WordHighlightZIndex = 70;
		private const int WordZIndex = 80;
		private const int ConsoleZIndex = 100;

		private const int MovieZIndex = 50;
		private const int FreddyZIndex = 75;
		#endregion

		#region Dynamic Data
		/// <summary>
		/// Turns the activity's DataSet into NameThatWordData entries, and also decides per data
		/// set whether the preposition media (the picture box and the animation clue) is used.
		/// </summary>
		private readonly NameThatWordDataProvider _dynamicDataProvider;
		/// <summary>
		/// One entry per round, selected by _timesThrough; its Target is the answer and Distractor1
		/// to 3 are the wrong options.
		/// </summary>
		private NameThatWordData[] _dataSetWords;
		/// <summary>
		/// Index of the current round into _dataSetWords. Only CorrectState and ForcedCorrect
		/// advance it, and reaching the entry count ends the game.
		/// </summary>
		private int _timesThrough;
		/// <summary>
		/// Wrong picks in the current round, reset by InitWord; its value chooses the next clue
		/// state and the points awarded.
		/// </summary>
		private int _incorrectGuesses;

		/// <summary>
		/// The test_ properties expose private state read-only to derived classes.
		/// </summary>
		protected NameThatWordData[] test_dataSetWords { get { return _dataSetWords; } }
		#endregion

		#region Misc Supporting Variables
		/// <summary>
		/// Audio for each on-screen slot, built from that slot's word in Clue1Setup, so it follows
		/// the same shuffled order as _words and _wordBoxes.
		/// </summary>
		private IAudio[] _wordAudios;
		/// <summary>
		/// Rank from CalculateRank, between 1 and 6 before Clamp; the finale uses rank - 1 to index
		/// the arrows and the rank audio.
		/// </summary>
		private int _newRank;
		/// <summary>
		/// Running total that grows by 100, 50 or 10 per won round; three digit sprites display it.
		/// </summary>
		private int _score;
		private IAudio _rankAudio;
		/// <summary>
		/// Count of perfect games in a row, carried across plays through saved data; ten or more
		/// lifts a perfect game's rank by one.
		/// </summary>
		private int _consecutivePerfects;
		#endregion

		#region Game Objects
		private IGraphic _gameshowBackground;
		private IGraphic _console;
		private IGraphic _freddyStill;
		private IAnimation _spotlights; 
		private IGraphic _titleName;
		private IGraphic _titleThat;
		private IGraphic _titleWord;
		private IAudio _itsTimeToPlay;
		private IAudio _groupName;
		private IAudio _groupThat;
		private IAudio _groupWord;
		private IAudio _andHeresYourHost;
		private IAudio _hostIntro1;
		private IAudio _hostIntro2;
		private IAudio _groupCheers;

		private IAudio _for100Points;
		private IAudio _for50Points;
		private IAudio _for10Points;
		private IAudio _youGot100Points;
		private IAudio _youGot50Points;
		private IAudio _youGot10Points;
		/// <summary>
		/// Sprites for the hundreds, tens and units digits; CorrectState replaces them with
		/// _newScoreDigits after each award.
		/// </summary>
		private IGraphic[] _scoreDigits;

		private IAudio _whichIsMysteryWord;
		private IAudio _tryToGetItRight;
		private IAudio _clue1;
		private IAudio _hearClueAgain;
		private IAudio _chooseTheMysteryWord;
		private IAudio _doYouKnowWordYet;
		private IAudio _haveYouFiguredItOut;
		private IAudio _soWhatsTheMysteryWord;
		private IAudio _checkYourAnswer;
		private IGraphic _pictureBoxStill;
		private IGraphic _clue1Graphic;
		private IButtonSprite _clueButton1;
		private IButtonSprite _clueButton2;
		private IButtonSprite _clueButton3;

		/// <summary>
		/// Slot set by a word box's Pressed handler and read through .Value by the checkmark's
		/// Pressed handler.
		/// </summary>
		private int? _wordPressedIndex;
		/// <summary>
		/// Created in ThirdIncorrect to end the correct-word blink after 3000 ms; Dispose releases
		/// it.
		/// </summary>
		private IActivityTimer _clickHereTimer;
		private IAudio _mysteryWordWas;
		private IAudio _solutionSentence;
		private IAudio _solutionWord;
		private IAnimation _consoleBlink;
		/// <summary>
		/// Digit sprites for the new score, built in CorrectState step 0 and swapped in at step 5.
		/// </summary>
		private IGraphic[] _newScoreDigits;
		
		private IAudio _groupGroans;
		private IVideo _clue2Video;
		private IGraphic _movieStill;
		private IAudio _clue3;
		private IAudio _sorryWordWas;
		private IAudio _clickHere;
		private IAnimation _rateBoxBlink;
		private IAudio _heresYourScore;
		private IAudio _youreRank;
		private IAudio _letsGo;
		/// <summary>
		/// Rank arrows in rank order; during the finale ShowRandomArrow cycles them, using
		/// _arrowFrameCount as its call counter.
		/// </summary>
		private List<IGraphic> _arrows;
		private int _arrowFrameCount;
		/// <summary>
		/// Frame of _rateBoxBlink that Finale seeks to for the computed rank.
		/// </summary>
		private int _frame;
		private IGraphic _screenStill;
		private IGraphic _screenHighlight;
		private List<IGraphic> _wordBoxes;
		private IAnimation _correctWordBlink;
		private IGraphic _screen10;
		private IGraphic _screen50;
		private IGraphic _screen100;
		private IButtonSprite _checkmark;
		private IGraphic _checkmarkOff;
		/// <summary>
		/// Word text for each slot, created under the matching word box; a pick is judged by
		/// comparing this text with Target.
		/// </summary>
		private IText[] _words;

		/// <summary>
		/// Eye and brow sprites for the host; while the host speaks, one entry of each dictionary
		/// is visible at a time.
		/// </summary>
		private Dictionary<EyePosition, IGraphic> _freddyEyes;
		private Dictionary<BrowPosition, IGraphic> _freddyBrows;
		/// <summary>
		/// Set to RandomFactory in Init and used only for the facial expression picks.
		/// </summary>
		private IRandomFactory _generator;
		private IAnimation _freddyTalk;
		private IAnimation _freddyCards;
		#endregion

		public NameThatWord(ActivityDependencies dependencies) : base(dependencies)
		{
            // The provider wraps the base class's DynamicDataProvider; the DataSet itself is
            // passed in later, in Init.
            _dynamicDataProvider = new NameThatWordDataProvider(DynamicDataProvider);
        }

		/// <summary>
		/// Read-only views of private fields for derived classes, in the same manner as
		/// test_dataSetWords.
		/// </summary>
		protected IText[] test_words { get { return _words; } }
		protected IButtonSprite test_clueButton1 { get { return _clueButton1; } }
		protected IButtonSprite test_clueButton2 { get { return _clueButton2; } }
		protected IButtonSprite test_clueButton3 { get { return _clueButton3; } }
		protected IButtonSprite test_Checkmark { get { return _checkmark; } }
		protected int test_score { get { return _score; } }

		/// <summary>
		/// Restores the consecutive-perfect count, resets the score and round, and loads the word
		/// entries for DataSet. Convert.ToInt32 throws a FormatException if the saved value is not
		/// an integer string.
		/// </summary>
		protected override void Init()
		{
			_consecutivePerfects = Convert.ToInt32(GetActivitySpecific(CONSECUTIVE_PERFECTS_TAG, "0"));
			_score = 0;
			_timesThrough = 0;
			_generator = RandomFactory;
			_dataSetWords = _dynamicDataProvider.GetWordsForDataSetJson(DataSet);
		}

		/// <summary>
		/// Called at the start of each round from Clue1Setup.
		/// </summary>
		private void InitWord()
		{
			_incorrectGuesses = 0;
		}

		/// <summary>
		/// Maps data index 0 to Target and 1 to 3 to the distractors of round timesThrough; any
		/// other index yields null. Clue1Setup passes _randomOrder[i], so the slot order is random
		/// but each option appears exactly once.
		/// </summary>
		protected string GetWordByIndex(int timesThrough, int index)
		{
			switch (index)
			{
				case 0:
					return _dataSetWords[timesThrough].Target;
				case 1:
					return _dataSetWords[timesThrough].Distractor1;
				case 2:
					return _dataSetWords[timesThrough].Distractor2;
				case 3:
					return _dataSetWords[timesThrough].Distractor3;
				default:
					return null;
			}
		}
		
		//INTRO
		[State(INTRO_STATE)]
		public void Intro()
		{
			// Builds all the persistent sprites and handlers, then plays the title sequence. Step
			// 0 loads media, step 1 wires the word box and checkmark handlers and places the
			// background, and steps 2 to 4 show the three title graphics, each with its group
			// audio. The later steps bring in the host and drop the screen from y -600 to 0.
			switch (StateManager.Interaction)
			{
				case 0:
					_gameshowBackground = InitializeGraphic("gameshow_bkgd");
					_console =							InitializeGraphic("console");
					_freddyStill =						InitializeGraphic("guy_still");
					_freddyEyes = new Dictionary<EyePosition, IGraphic>();
					_freddyEyes[EyePosition.Neutral] = InitializeGraphic("guy_eyes_neutral");
					_freddyEyes[EyePosition.Blink] =	InitializeGraphic("guy_eyes_blink");
					_freddyBrows = new Dictionary<BrowPosition, IGraphic>();
					_freddyBrows[BrowPosition.Left] =	InitializeGraphic(_freddyBrowData["guy_brow_left"].Name);
					_freddyBrows[BrowPosition.Left].Location = _freddyBrowData["guy_brow_left"].Location;
					_freddyBrows[BrowPosition.Left].Visible = false;
					_freddyBrows[BrowPosition.Neutral] = InitializeGraphic(_freddyBrowData["guy_brow_neutral"].Name);
					_freddyBrows[BrowPosition.Neutral].Location = _freddyBrowData["guy_brow_neutral"].Location;
					_freddyBrows[BrowPosition.Neutral].Visible = false;
					_freddyBrows[BrowPosition.Right] =	InitializeGraphic(_freddyBrowData["guy_brow_right"].Name);
					_freddyBrows[BrowPosition.Right].Location = _freddyBrowData["guy_brow_right"].Location;
					_freddyBrows[BrowPosition.Right].Visible = false;
					_freddyTalk =						InitializeAnimation("guy_mouth");
					_freddyCards =						InitializeAnimation("guy_card", null, true);
					_spotlights =						InitializeAnimation("spotlights");
					_titleName =						InitializeGraphic("title_name_still");
					_titleThat =						InitializeGraphic("title_that_still");
					_titleWord =						InitializeGraphic("title_word_still");
					_itsTimeToPlay =					InitializeAudio("NTW_1_mel");
					_groupName =						InitializeAudio("NTW_1_name");
					_groupThat =						InitializeAudio("NTW_1_that");
					_groupWord =						InitializeAudio("NTW_1_word");
					_andHeresYourHost =					InitializeAudio("NTW_2_mel");
					_hostIntro1 =						InitializeAudio("NTW_1_host");
					_hostIntro2 =						InitializeAudio("NTW_2_host");
					_groupCheers =						InitializeAudio("NTW_2_group");
					_groupGroans =						InitializeAudio("NTW_3_group");
					// With _score still 0, all three digits load score_0. The names are hundreds,
					// tens and units, so a score of 160 would give score_1, score_6 and score_0.
					_scoreDigits =						new IGraphic[3];
					_scoreDigits[0] =					InitializeGraphic("score_" + (_score / 100));
					_scoreDigits[1] =					InitializeGraphic("score_" + ((_score % 100) / 10));
					_scoreDigits[2] =					InitializeGraphic("score_" + (_score % 10));
					_movieStill =						InitializeGraphic("movie_still");						
					_screenStill =						InitializeGraphic("screen_still");
					_screenHighlight =					InitializeGraphic(
							"screen_highlight", _screenStill);
					_screenStill.HighlightSprite =		_screenHighlight;
					_clueButton1 =						InitializeButtonSprite("button_1",
							"button_1_hlt", "button_1_pressed", _console);
					_clueButton2 =						InitializeButtonSprite("button_2",
							"button_2_hlt", "button_2_pressed", _console);
					_clueButton3 = InitializeButtonSprite("button_3",
							"button_3_hlt", "button_3_pressed", _console);
					_clueButton1.Visible =				false;
					_clueButton2.Visible =				false;
					_clueButton3.Visible =				false;
					// The clue buttons' handlers are added here, once, so a single press calls
					// GoToState once.
					_clueButton1.PressBegan += (s, e) => _clueButton1.Highlight();
					_clueButton1.Pressed += (sender, args) => StateManager.GoToState(CLUE1_PRESSED_STATE);
					_clueButton1.PressEnded += (s, e) => _clueButton1.Unhighlight();
					_clueButton2.PressBegan += (s, e) => _clueButton2.Highlight();
					_clueButton2.Pressed += (sender, args) => StateManager.GoToState(CLUE2_PRESSED_STATE);
					_clueButton2.PressEnded += (s, e) => _clueButton2.Unhighlight();
					_clueButton3.PressBegan += (s, e) => _clueButton3.Highlight();
					_clueButton3.Pressed += (sender, args) => StateManager.GoToState(CLUE3_PRESSED_STATE);
					_clueButton3.PressEnded += (s, e) => _clueButton3.Unhighlight();
					_checkmark =						InitializeButtonSprite("checkmark_off",
							"checkmark_hi", "checkmark_pressed", _screenStill);
					_checkmarkOff =						InitializeGraphic("checkmark_off",
							_screenStill);
					break;
				case 1:
					// The four boxes are created once here and reused every round; Clue1Setup only
					// moves, labels and enables them.
					_wordBoxes = new List<IGraphic>();
					for (int i = 0; i < 4; i++)
					{
						_wordBoxes.Add(InitializeGraphic("word_box", _screenStill));
						_wordBoxes[i].HighlightSprite =
								InitializeGraphic("word_selection", _wordBoxes[i]);
						_wordBoxes[i].Visible = false;
						// PressBegan lets the player preview a choice. It clears the other
						// highlights, enables the checkmark and plays the word, adding the
						// check-your-answer prompt on round 0 only.
						_wordBoxes[i].PressBegan += (sender, e) =>
						{
							// clear all highlights
							foreach (IGraphic g in _wordBoxes)
							{
								g.Unhighlight();
							}
							
							// enable checkmark
							_checkmarkOff.Visible = false;
							_checkmark.StopFlashing();
							_checkmark.Enable();
							_checkmark.Highlight();
							
							// highlight selected word
							int index = (int)((IGraphic)sender).Vars["Index"];
							// The slot read from Vars["Index"] is the one Clue1Setup stored, so it
							// matches the entries in _words and _wordAudios.
							_wordBoxes[index].Highlight();
							
							AudioManager.Play(_wordAudios[index]);

							var checkAudio = InitializeAudioSequence();
							checkAudio.Audios.Add(_wordAudios[index]);
							if (_timesThrough == 0)
							{
								checkAudio.Audios.Add(_checkYourAnswer);
							}
							AudioManager.Play(checkAudio);
						};
						// PressEnded undoes the preview: it removes the highlight, shows the
						// dimmed checkmark again and disables the live one.
						_wordBoxes[i].PressEnded += (sender, e) =>
						{
							int index = (int)((IGraphic)sender).Vars["Index"];
							_wordBoxes[index].Unhighlight();
							
							// checkmark off
							_checkmarkOff.Visible = true;
							_checkmark.Disable();
							_checkmark.Unhighlight();
						};
						// Pressed keeps the box highlighted, enables a flashing checkmark and
						// stores the slot in _wordPressedIndex for the checkmark handler.
						_wordBoxes[i].Pressed += (sender, e) =>
						{
							// select underlighting
							_checkmarkOff.Visible = false;
							_checkmark.StartFlashing();
							_checkmark.Enable();

							int index = (int)((IGraphic)sender).Vars["Index"];
							_wordBoxes[index].Highlight();
							_wordPressedIndex = index;
						};
					}
					
					//set locations
					_gameshowBackground.ZIndex = BackgroundZIndex;
					_gameshowBackground.Location = new Point(0, 0);
					_gameshowBackground.Visible = true;
					
					_spotlights.ZIndex = 1;
					_spotlights.Location = new Point(0, 0);
					_spotlights.Loop = true;
					_spotlights.Play(true, -1, -1);

					_console.ZIndex = ConsoleZIndex;
					_console.Location = new Point(18, 486);
					_console.Visible = true;

					_checkmark.Location = _checkmarkOff.Location = new Point(405, 330);

					// The checkmark starts disabled, so no answer can be confirmed before a word
					// box has been pressed.
					_checkmark.Disable();
					_checkmark.PressBegan += (sender, args) =>
					{
						_checkmark.StopFlashing();
						_checkmark.ShowDepressed();
					};
					// Judges the pick by comparing the pressed slot's text with Target. A right
					// pick goes to CORRECT_STATE, or to FORCED_CORRECT_STATE once three misses are
					// already counted. A wrong pick disables that box and grays its text so it
					// cannot be chosen again, and GoToIncorrectState then routes by the new miss
					// count. After three misses only the target's box is still enabled, since each
					// miss disables one of the three distractors.
					_checkmark.Pressed += (sender, args) =>
					{
						_checkmark.StopFlashing();
						_checkmark.Unhighlight();
						DisableUserInput(true);

						foreach (IGraphic g in _wordBoxes)
						{
							g.Unhighlight();
						}

						IText pressedText = _words[_wordPressedIndex.Value];
						if (pressedText.GetText() == _dataSetWords[_timesThrough].Target)
						{
							int nextState = _incorrectGuesses < 3 ? CORRECT_STATE : FORCED_CORRECT_STATE;
							StateManager.GoToState(nextState);
						}
						else
						{
							_wordBoxes[_wordPressedIndex.Value].Disable();
							pressedText.Gray();
							_incorrectGuesses++;

							GoToIncorrectState();
						}

						_checkmark.Disable();
					};
					_checkmark.PressEnded += (sender, args) => _checkmark.StartFlashing();
					
					StateManager.WaitFor(AudioManager.Play(_itsTimeToPlay));
					break;
				case 2:
					_titleName.Location = new Point(142, 31);
					_titleName.ZIndex = 2;
					StateManager.WaitFor(AudioManager.Play(_groupName));
					break;
				case 3:
					_titleThat.Location = new Point(381, 137);
					_titleThat.ZIndex = 2;
					StateManager.WaitFor(AudioManager.Play(_groupThat));
					break;
				case 4:
					_titleWord.Location = new Point(207, 211);
					_titleWord.ZIndex = 2;
					StateManager.WaitFor(AudioManager.Play(_groupWord));
					break;
				case 5:
					StateManager.WaitFor(Delay(2000));
					break;
				case 6:
					// The title sequence is over, so the spotlights stop and the title graphics
					// are disposed and nulled. The spotlights sprite is kept because Finale shows
					// and plays it again.
					_spotlights.Stop();
					_spotlights.Loop = false;
					_spotlights.Visible = false;
					_titleName.Dispose();
					_titleThat.Dispose();
					_titleWord.Dispose();
					_titleName = null;
					_titleThat = null;
					_titleWord = null;
					// Score digits go on the console, above the clue buttons at ConsoleZIndex + 1.
					for (int i = 0; i < 3; i++)
					{
						_scoreDigits[i].Location = _scoreDigitLocations[i];
						_scoreDigits[i].ZIndex = ConsoleZIndex + 2;
					}
					break;
				case 7:
					StateManager.WaitFor(AudioManager.Play(_andHeresYourHost));
					break;
				case 8:
					// Host layers: the still body at FreddyZIndex, the mouth animation above it,
					// then the eyes and brows. All face parts start hidden, and the audio handlers
					// show them.
					_freddyStill.ZIndex = FreddyZIndex;
					_freddyTalk.Loop = true;
					_freddyTalk.ZIndex = FreddyZIndex + 1;
					_freddyTalk.Location = FreddyHeadLocation;
					_freddyTalk.Visible = false;
					foreach (IGraphic g in _freddyEyes.Values)
					{
						g.ZIndex = FreddyZIndex + 2;
						g.Location = FreddyEyeLocation;
						g.Visible = false;
					}
					foreach (IGraphic g in _freddyBrows.Values)
					{
						g.ZIndex = FreddyZIndex + 2;
						g.Visible = false;
					}

					// The host slides in from off screen to the left, reaching x 14 over 1000 ms.
					_freddyStill.Location = new Point(-300, 267);
					_freddyStill.Visible = true;
					StateManager.WaitFor(_freddyStill.AccelerateTo(new Point(14, 267), 1000));
					break;
				case 9:
					StateManager.WaitFor(AudioManager.Play(_hostIntro1));
					break;
				case 10:
					StateManager.WaitFor(AudioManager.Play(_hostIntro2));
					break;
				case 11:
					StateManager.WaitFor(AudioManager.Play(_groupCheers));
					_checkmark.ZIndex = _checkmarkOff.ZIndex = ScreenZIndex + 1;

					// The screen starts 600 above its resting y of 0, and ShowScreen and
					// HideScreen later move it by that same 600.
					_screenStill.Location = new Point(181, -600);
					_screenStill.Visible = true;
					_screenStill.ZIndex = ScreenZIndex;

					StateManager.WaitFor(_screenStill.MoveTo(new Point(181, 0), 500));
					_screenStill.StartFlashing();
					break;
				case 12:
					_screenStill.StopFlashing();
					StateManager.GoToState(CLUE1_SETUP_STATE);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}
		
		//CLUE 1 SETUP
		[State(CLUE1_SETUP_STATE)]
		public void Clue1Setup()
		{
			// Prepares a round: loads the round's audio and clue media, shuffles and labels the
			// four word boxes, shows the 100-point sign, then enables the boxes.
			switch (StateManager.Interaction)
			{
				case 0:
					// Clue buttons from the previous round are hidden and disabled; each one
					// appears again only when its clue is reached.
					HideClueButtons();
					// The 100-point sign and its audio are built once, on the first round, and
					// then reused.
					if (_screen100 == null)
					{
						_screen100 = InitializeGraphic("screen_100", _screenStill);
						_screen100.Visible = false;
						_for100Points =	InitializeAudio("NTW_8_host");
						_youGot100Points = InitializeAudio("NTW_14_host");
					}
					InitWord();
					_whichIsMysteryWord =	InitializeAudio("NTW_6_host");

					// Only round 0 needs this prompt, and step 3 plays it under the same
					// condition.
					if (_timesThrough == 0)
					{
						_tryToGetItRight =	InitializeAudio("NTW_7_host");
					}
					_clue1 =				GetAudioClue1();
					_hearClueAgain =		InitializeAudio("NTW_11_host");
					_chooseTheMysteryWord =	InitializeAudio("NTW_28_host");
					_doYouKnowWordYet =		InitializeAudio("NTW_19_host");
					_haveYouFiguredItOut =	InitializeAudio("NTW_20_host");
					_soWhatsTheMysteryWord =InitializeAudio("NTW_21_host");
					_checkYourAnswer =		InitializeAudio("NTW_29_host");

					// Preposition data sets also get a picture clue, which is shown with clue 1
					// and clue 3.
					if (_dynamicDataProvider.IsPrepositionDataSet(DataSet))
					{
						_pictureBoxStill =	InitializeGraphic("picture_box_still");
						_clue1Graphic =		GetGraphicClue1();
					}
					break;
				case 1:
					_screenStill.Location = new Point(181, 0);
					_screenStill.StartFlashing();
					break;
				case 2:
					StateManager.WaitFor(AudioManager.Play(_whichIsMysteryWord));
					// A fresh shuffle every round, so the target's slot changes between rounds.
					_randomOrder.Shuffle(RandomFactory);

					_words = new IText[4];
					_wordAudios = new IAudio[4];
					for (int i = 0; i < 4; ++i)
					{
						_wordAudios[i] = GetWordAudio(GetWordByIndex(_timesThrough, _randomOrder[i]));
						
						_wordBoxes[i].Location = WordBoxLocations[i];
						_wordBoxes[i].ZIndex = WordBoxZIndex;
						// Vars["Index"] holds the slot, so the shared box handlers know which box
						// fired.
						_wordBoxes[i].Vars["Index"] = i;
						_wordBoxes[i].Visible = true;
						
						_words[i] = InitializeText(GetWordByIndex(_timesThrough, _randomOrder[i]), _wordBoxes[i]);
						_words[i].FontSize = WordFontSize;
						_words[i].Location = Point.Origin;
						// Shrinks the text to 81.2% of the box width; the next lines then stretch
						// the text area over the whole box, so centering puts the text in the
						// middle.
						_words[i].FitTextToWidth(_wordBoxes[i].Width * WordBoxWidthProportion);
						_words[i].Width = _wordBoxes[i].Width;
						_words[i].Height = _wordBoxes[i].Height;
						_words[i].TextAlignment = TextAlignment.Center;
						_words[i].VerticalContentAlignment = VerticalContentAlignment.Center;
						_words[i].FontFamily = FontFamily.FreddyLight;
						_words[i].ZIndex = WordZIndex;
						_words[i].Visible = true;
					}
					break;
				case 3:
					_screenStill.StopFlashing();
					// On round 0 the sequence is the try-to-get-it-right prompt followed by the
					// 100-point line; later rounds play only the 100-point line.
					var seq = InitializeAudioSequence();
					if (_timesThrough == 0)
					{
						seq.Audios.Add(_tryToGetItRight);
					}
					seq.Audios.Add(_for100Points);
					
					_screen100.Visible = true;
					_screen100.Location = new Point(365, 185);
					_screen100.ZIndex = ScreenZIndex + 1;
					
					// The other signs are hidden if they exist; each one is created only once its
					// clue has been reached in some round.
					if (_screen10 != null) _screen10.Visible = false;
					if (_screen50 != null) _screen50.Visible = false;
					
					StateManager.WaitFor(AudioManager.Play(seq));
					break;
				case 4:
					// Enabling the boxes here also re-enables any box that a wrong pick disabled
					// in the previous round.
					for (int i = 0; i < 4; ++i)
					{
						_wordBoxes[i].Enable();
					}
					break;
				case 5: 
					StateManager.GoToState(CLUE1_QUESTION_STATE);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}
		
		//CLUE 1 QUESTION
		[State(CLUE1_QUESTION_STATE)]
		public void Clue1Question()
		{
			// Plays clue 1, with the picture box for preposition sets, then shows clue button 1 so
			// the clue can be replayed through CLUE1_PRESSED_STATE.
			switch (StateManager.Interaction)
			{
				case 0:
					if (_dynamicDataProvider.IsPrepositionDataSet(DataSet)) ShowPictureBox();
					break;
				case 1:
					StateManager.WaitFor(AudioManager.Play(_clue1));
					break;
				case 2:
					if (_dynamicDataProvider.IsPrepositionDataSet(DataSet)) HidePictureBox();
					break;
				case 3:
					_clueButton1.Location = new Point(326, 47);
					_clueButton1.ZIndex = ConsoleZIndex + 1;
					_clueButton1.Visible = true;
					
					_clueButton1.Enable();
					
					// On round 0 the hear-it-again hint flashes button 1 while it plays. The
					// handlers are added only in that round, so they are attached just once.
					if (_timesThrough == 0)
					{
						_hearClueAgain.Started += (s, e) => _clueButton1.StartFlashing();
						_hearClueAgain.Stopped += (s, e) => _clueButton1.StopFlashing();
						StateManager.WaitFor(AudioManager.Play(_hearClueAgain));
					}

                    // Registered as the AudioManager's last instruction; on round 0 it is also
                    // played at once in step 4.
                    AudioManager.SetLastInstruction(_chooseTheMysteryWord);
					break;
                case 4:
                    EnableUserInput(15000, false);

					if (_timesThrough == 0)
					{
						AudioManager.Play(_chooseTheMysteryWord);
					}
					break;
				default: 
					StateManager.RepeatInteraction();
					break;
			}
		}
		
		//CLUE 1 PRESSED
		[State(CLUE1_PRESSED_STATE)]
		public void Clue1Pressed()
		{
			// Replays clue 1 after button 1 is pressed. Current audio is cut and input is locked
			// while the clue plays, then the do-you-know prompt plays with input back on. The
			// state never returns to CLUE1_QUESTION; word and checkmark presses still lead on from
			// here.
			switch (StateManager.Interaction)
			{
				case 0:
					DisableUserInput(true);
					AudioManager.InterruptAllAudio();

					if (_dynamicDataProvider.IsPrepositionDataSet(DataSet)) ShowPictureBox();
					break;
				case 1: 
					StateManager.WaitFor(AudioManager.Play(_clue1));
					break;
				case 2:
					if (_dynamicDataProvider.IsPrepositionDataSet(DataSet)) HidePictureBox();
					break;
				case 3:
					EnableUserInput(15000, false);
					AudioManager.Play(_doYouKnowWordYet);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}
		
		//CORRECT STATE
		[State(CORRECT_STATE)]
		public void CorrectState()
		{
			// Awards the round, plays the solution, updates the score display and moves on. Step 0
			// picks the points from _incorrectGuesses: 0 misses give 100 points and a green
			// booster bit, 1 miss gives 50 and yellow, and 2 misses give 10 and red. For example,
			// 160 plus 50 becomes 210, shown as score_2, score_1 and score_0.
			switch (StateManager.Interaction)
			{
				case 0:
					_solutionSentence = InitializeAudio(GetCorrectMediaName());
					_mysteryWordWas =	InitializeAudio("NTW_13_host");
					_solutionSentence =	GetAnswer();
					_solutionWord =		GetCorrectWordAudio();

					int index = RandomFactory.Next(_consoleBlinkAnimNames.Length);
					_consoleBlink =		InitializeAnimation(_consoleBlinkAnimNames[index]);

					SetupCorrectWordBlink();
					
					_newScoreDigits = new IGraphic[3];
					switch (_incorrectGuesses)
					{
						case 0:
							RewardManager.AddBoosterBit(BoosterBitColor.Green);
							_score += 100;
							break;
						case 1:
							RewardManager.AddBoosterBit(BoosterBitColor.Yellow);
							_score += 50;
							break;
						default:
							RewardManager.AddBoosterBit(BoosterBitColor.Red);
							_score += 10;
							break;
					}
					_newScoreDigits[0] = InitializeGraphic("score_" + (_score / 100));
					_newScoreDigits[1] = InitializeGraphic("score_" + ((_score % 100) / 10));
					_newScoreDigits[2] = InitializeGraphic("score_" + (_score % 10));
					break;
				case 1:
					TimeOutManager.Stop();
					_correctWordBlink.Play(true, -1, -1);
					StateManager.WaitFor(AudioManager.Play(_groupCheers));
					break;
				case 2:
					_correctWordBlink.Stop();
					_correctWordBlink.Visible = false;
					StateManager.WaitFor(AudioManager.Play(
							InitializeAudioSequence(_mysteryWordWas, _solutionWord)));
					break;
				case 3:
					StateManager.WaitFor(Delay(500));
					break;
				case 4:
					StateManager.WaitFor(AudioManager.Play(_solutionSentence));
					break;
				case 5:
					// The you-got line matches the points added in step 0 because it uses the same
					// switch on _incorrectGuesses. Each of these audios was loaded by the clue
					// state that the miss count implies.
					IAudio y100;
					switch (_incorrectGuesses)
					{
						case 0:
							y100 =		_youGot100Points;
							break;
						case 1:
							y100 =		_youGot50Points;
							break;
						default:
							y100 =		_youGot10Points;
							break;
					}
					
					StateManager.WaitFor(AudioManager.Play(y100));

					_consoleBlink.Location = new Point(0, 0);
					_consoleBlink.ZIndex = ConsoleZIndex + 1;
					_consoleBlink.Loop = true;
					_consoleBlink.Play(true, -1, -1);
					
					// The new digits take the old digits' position and layer, then the old sprites
					// are disposed.
					for (int i = 0; i < 3; i++)
					{
						IGraphic tmp =	_scoreDigits[i];
						_scoreDigits[i] = _newScoreDigits[i];
						_scoreDigits[i].Location = tmp.Location;
						_scoreDigits[i].ZIndex = tmp.ZIndex;

						tmp.Dispose();
					}
					break;
				case 6:
					_consoleBlink.Stop();
					_consoleBlink.Dispose();
					_consoleBlink = null;
					_correctWordBlink.Visible = false;
					
					// The round's word sprites are disposed so Clue1Setup can build new ones; the
					// box sprites stay.
					for (int i = 0; i < 4; ++i)
					{
						_words[i].Dispose();
						_words[i] = null;
						_wordAudios[i] = null;
					}

					// Once every entry has been played the finale follows; otherwise the next
					// round starts.
					_timesThrough++;
					
					if (_timesThrough >= _dataSetWords.Count())
					{
						StateManager.GoToState(FINALE_STATE);
					}
					else
					{
						StateManager.GoToState(CLUE1_SETUP_STATE);
					}
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// Marks the target: finds the slot whose text equals Target, hides the other three words
		/// and lifts the target text to ZIndex 999 so it stays above the blink. A single blink
		/// animation is moved under that slot's box, and it is created on first use.
		/// </summary>
		private void SetupCorrectWordBlink()
		{
			int index = _words.IndexOf(s => s.GetText() == _dataSetWords[_timesThrough].Target);
			if (_correctWordBlink == null)
			{
				_correctWordBlink = InitializeAnimation("correct_word_blink",
						_wordBoxes[index]);
			}
			else
			{
				_correctWordBlink.ChangeParentTo(_wordBoxes[index]);
			}
			for (int i = 0; i < _words.Length; i++)
			{
				if (index == i)
				{
					_words[i].ZIndex = 999;
				}
				else
				{
					_words[i].Visible = false;
				}
			}
			_correctWordBlink.Visible =		true;
			_correctWordBlink.Loop =		true;
			_correctWordBlink.Location =	new Point(2, 2);
			_correctWordBlink.ZIndex =		ScreenZIndex + 1;
		}

		//CLUE 2
		[State(CLUE2_STATE)]
		public void Clue2()
		{
			// Entered after the first miss. Swaps in the 50-point sign, slides the screen up and
			// the movie frame in, and plays clue 2. It then brings the screen back and shows clue
			// button 2 for replays.
			switch (StateManager.Interaction)
			{
				case 0:
					DisableUserInput(true);

					// Built once, on the first miss in any round.
					if (_screen50 == null)
					{
						_screen50 =			InitializeGraphic("screen_50", _screenStill);
						_screen50.Visible =	false;
						_for50Points =		InitializeAudio("NTW_9_host");
						_youGot50Points =	InitializeAudio("NTW_15_host");
					}
					
					// The clue is rebuilt every time because DeleteVideo disposes and nulls it
					// after playback.
					_clue2Video = _dynamicDataProvider.IsPrepositionDataSet(DataSet)
							? GetAnimationClue2()
							: GetVideoClue2();
					break;
				case 1:
					StateManager.WaitFor(AudioManager.Play(_groupGroans));
					break;
				case 2:
					StateManager.WaitFor(AudioManager.Play(_for50Points));

					_screen50.Visible = true;
					_screen50.Location = new Point(394, 185);
					_screen50.ZIndex = ScreenZIndex + 1;
					
					_screen100.Visible = false;
					if (_screen10 != null) _screen10.Visible = false;
					
					// Both start off to the left. ShowMovieScreen moves the video 800 right, so x
					// -336 becomes 464, and bounces the frame to the fixed x 130 from -800.
					_movieStill.Location = new Point(-800, 0);
					_movieStill.ZIndex = MovieZIndex;
					
					_clue2Video.Resize(483, 271);
					_clue2Video.Location = new Point(-336, 274);
					_clue2Video.RegPoint = new Point(_clue2Video.Width / 2,
							_clue2Video.Height / 2);
					_clue2Video.ZIndex = MovieZIndex + 5;
					_clue2Video.Visible = false;
					break;
				case 3:
					// HideScreen and ShowScreen move the screen by -600 and +600 from wherever it
					// is, so they must come in pairs for it to return to y 0.
					HideScreen();
					break;
				case 4:
					ShowMovieScreen();
					break;
				case 5:
					StateManager.WaitFor(_clue2Video.Play());
					break;
				case 6:
					HideMovieScreen();
					break;
				case 7:
					DeleteVideo();
					ShowScreen();
					break;
				case 8:
					EnableUserInput(15000, false);
					AudioManager.Play(_chooseTheMysteryWord);
					
					_clueButton2.Visible = true;
					_clueButton2.Location = new Point(382, 47);
					_clueButton2.ZIndex = ConsoleZIndex + 1;
					
					_clueButton2.Enable();
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}
		
		//CLUE 2 PRESSED
		[State(CLUE2_PRESSED_STATE)]
		public void Clue2Pressed()
		{
			// Replays clue 2 after button 2 is pressed. It uses the same video setup and screen
			// moves as Clue2, without the sign and group audio, and ends with the
			// have-you-figured-it-out prompt.
			switch (StateManager.Interaction)
			{
				case 0:
					DisableUserInput(true);
					AudioManager.InterruptAllAudio();
					
					_clue2Video = _dynamicDataProvider.IsPrepositionDataSet(DataSet)
							? GetAnimationClue2()
							: GetVideoClue2();
					
					HideScreen();
					break;
				case 1:
					_clue2Video.Resize(483, 271);
					_clue2Video.Location = new Point(-336, 274);
					_clue2Video.RegPoint = new Point(_clue2Video.Width / 2,
							_clue2Video.Height / 2);
					_clue2Video.ZIndex = MovieZIndex + 5;
					break;
				case 2:
					ShowMovieScreen();
					break;
				case 3:
					StateManager.WaitFor(_clue2Video.Play());
					break;
				case 4:
					HideMovieScreen();
					break;
				case 5:
					DeleteVideo();
					ShowScreen();
					break;
				case 6:
					EnableUserInput(15000, false);
					AudioManager.Play(_haveYouFiguredItOut);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}
		
		//CLUE 3 SETUP
		[State(CLUE3_SETUP_STATE)]
		public void Clue3Setup()
		{
			// Entered after the second miss. Builds the 10-point sign and audio once, loads clue 3
			// for this round, and swaps the signs before moving to the question state.
			switch (StateManager.Interaction)
			{
				case 0:
					DisableUserInput(true);
					
					if (_screen10 == null)
					{
						_for10Points =		InitializeAudio("NTW_10_host");
						_youGot10Points =	InitializeAudio("NTW_16_host");
						_screen10 =			InitializeGraphic("screen_10", _screenStill);
						_screen10.Visible =	false;
					}
					
					_clue3 =				GetAudioClue3();
					break;
				case 1:
					StateManager.WaitFor(AudioManager.Play(_groupGroans));
					break;
				case 2:
					StateManager.WaitFor(AudioManager.Play(_for10Points));
					
					_screen10.Visible = true;
					_screen10.ZIndex = ScreenZIndex + 1;
					_screen10.Location = new Point(430, 185);
					
					_screen50.Visible = false;
					_screen100.Visible = false;
					break;
				case 3:
					StateManager.GoToState(CLUE3_QUESTION_STATE);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		//CLUE 3 QUESTION
		[State(CLUE3_QUESTION_STATE)]
		public void Clue3Question()
		{
			// Plays clue 3 the same way Clue1Question plays clue 1, then shows button 3; pressing
			// it goes to CLUE3_PRESSED_STATE for a replay.
			switch (StateManager.Interaction)
			{
				case 0:
					if (_dynamicDataProvider.IsPrepositionDataSet(DataSet)) ShowPictureBox();
					break;
				case 1:
					StateManager.WaitFor(AudioManager.Play(_clue3));
					break;
				case 2:
					if (_dynamicDataProvider.IsPrepositionDataSet(DataSet)) HidePictureBox();
					break;
				case 3:
					EnableUserInput(15000, false);

					_clueButton3.Visible = true;
					_clueButton3.Location = new Point(438, 47);
					_clueButton3.ZIndex = ConsoleZIndex + 1;
					
					_clueButton3.Enable();
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}
		
		//CLUE 3 PRESSED
		[State(CLUE3_PRESSED_STATE)]
		public void Clue3Pressed()
		{
			// Replays clue 3 after button 3 is pressed, cutting current audio first, then prompts
			// for the answer.
			switch (StateManager.Interaction)
			{
				case 0:
					DisableUserInput(true);
					AudioManager.InterruptAllAudio();

					if (_dynamicDataProvider.IsPrepositionDataSet(DataSet)) ShowPictureBox();
					break;
				case 1:
					StateManager.WaitFor(AudioManager.Play(_clue3));
					break;
				case 2:
					if (_dynamicDataProvider.IsPrepositionDataSet(DataSet)) HidePictureBox();
					break;
				case 3:
					EnableUserInput(15000, false);
					StateManager.WaitFor(AudioManager.Play(_soWhatsTheMysteryWord));
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}
		
		//THIRD ANSWER INCORRECT
		[State(THIRD_ANSWER_INCORRECT_STATE)]
		public void ThirdIncorrect()
		{
			// Entered after the third miss. Adds a red booster bit, says the answer, grays the
			// clue buttons and blinks the target. No points are added; the player must still pick
			// the one enabled box and confirm, which the checkmark handler sends to
			// FORCED_CORRECT_STATE.
			switch (StateManager.Interaction)
			{
				case 0:
					RewardManager.AddBoosterBit(BoosterBitColor.Red);
					DisableUserInput(true);

					_sorryWordWas =		InitializeAudio("NTW_17_host");
					_solutionWord =		GetCorrectWordAudio();
					_clickHere =		InitializeAudio("NTW_18_host");
					break;
				case 1:
					StateManager.WaitFor(AudioManager.Play(
							new AudioSequence(_groupGroans, _sorryWordWas,
									_solutionWord)));
					break;
				case 2:
					EnableUserInput(15000, false);

					AudioManager.Play(_clickHere);
					DisableAndGrayClueButtons();

					SetupCorrectWordBlink();
					break;
				case 3:
					_correctWordBlink.Play(true, -1, -1);
					// A new timer each time this state runs; ClickHereTimerComplete stops the
					// blink after 3000 ms.
					_clickHereTimer = InitializeActivityTimer(3000, ClickHereTimerComplete);
					_clickHereTimer.Start();
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		private void ClickHereTimerComplete(object sender, ActivityTimerEventArgs e)
		{
			_correctWordBlink.Stop();
			_correctWordBlink.Visible = false;
		}

		//FORCE CORRECT
		[State(FORCED_CORRECT_STATE)]
		public void ForcedCorrect()
		{
			// Closes a round lost after three misses. Plays the solution sentence, hides the words
			// and moves on the way CorrectState does, then ungrays the clue buttons that
			// ThirdIncorrect grayed.
			switch (StateManager.Interaction)
			{
				case 0:
					_solutionSentence =		GetAnswer();
					break;
				case 1:
					StateManager.WaitFor(AudioManager.Play(_solutionSentence));
					foreach (IGraphic g in _wordBoxes)
					{
						g.Unhighlight();
					}
					break;
				case 2:
					for (int i = 0; i < 4; ++i)
					{
						_words[i].Visible = false;
						_words[i] = null;
					}

					_timesThrough++;

					if (_timesThrough == _dataSetWords.Count())
					{
						StateManager.GoToState(FINALE_STATE);
					}
					else
					{
						StateManager.GoToState(CLUE1_SETUP_STATE);
					}
					
					_clueButton1.Ungray();
					_clueButton2.Ungray();
					_clueButton3.Ungray();

					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}
		
		//FINALE
		[State(FINALE_STATE)]
		public void Finale()
		{
			// Shows the rating box and cycles the arrows at random while the score audio plays. It
			// then settles on the arrow and box frame for the computed rank and saves the results.
			switch (StateManager.Interaction)
			{
				case 0:
					_rateBoxBlink = InitializeAnimation("ratebox_blink");
					_arrows = new List<IGraphic>();
					for (int i = 0; i < 5; i++)
					{
						_arrows.Add(InitializeGraphic("arrow_" + (i + 1)));
					}
					_heresYourScore = InitializeAudio("NTW_22_host");
					_youreRank = InitializeAudio("NTW_23a_host");

					// Computed first, so _consecutivePerfects is already updated when step 8 saves
					// it.
					_newRank = CalculateRank();
					break;
				case 1:
					DisableUserInput(true);
					HideScreen();
					HideClueButtons();
					
					// The rating box starts 1000 to the right and slides to 0 over 500 ms in step
					// 2.
					_rateBoxBlink.Location = new Point(1000, 0);
					_rateBoxBlink.Loop = true;
					_rateBoxBlink.ZIndex = ConsoleZIndex;
					
					for (int i = 0; i < 5; i++)
					{
						_arrows[i].Location = RankArrowLocations[i];
						_arrows[i].ZIndex = ConsoleZIndex + 3;
						_arrows[i].Visible = false;
					}
					break;
				case 2:
					StateManager.WaitFor(_rateBoxBlink.MoveTo(new Point(0, 0), 500));
					break;
				case 3:
					_rateBoxBlink.Play(true, -1, -1);
					// ShowRandomArrow stays registered with the StateManager until step 6 removes
					// it.
					StateManager.RegisterAction(ShowRandomArrow);
					break;
				case 4:
					StateManager.WaitFor(Delay(1000));
					break;
				case 5:
					StateManager.WaitFor(AudioManager.Play(_heresYourScore));
					_rateBoxBlink.Stop();
					break;
				case 6:
					StateManager.UnRegisterAction(ShowRandomArrow);
					foreach (IGraphic g in _arrows)
					{
						g.Visible = false;
					}
					StateManager.WaitFor(AudioManager.Play(_youreRank));
					_rankAudio = InitializeAudio(_rankAudioNames[_newRank - 1]);
					break;
				case 7:
					StateManager.WaitFor(AudioManager.Play(_rankAudio));

					// Maps the rank to a frame of the rating box. Ranks 1 to 4 go to frames 2 to
					// 5, ranks 5 and 6 go to frame 6, and anything else goes to 2. For example,
					// rank 3 seeks frame 4.
					switch (_newRank)
					{
						case 1:
						case 2:
						case 3:
						case 4:
							_frame = _newRank + 1;
							break;
						case 5:
						case 6:
							_frame = 6;
							break;
						default:
							_frame = 2;
							break;
					}
					// _newRank - 1 turns the 1-based rank into an index into _arrows.
					_arrows[_newRank - 1].StartFlashing();
					_arrows[_newRank - 1].Visible = true;
					LoggingManager.DebugFormat("New rank: {0} Seek to frame: {1}", _newRank, _frame);
					_rateBoxBlink.Seek(_frame, true);
					_rateBoxBlink.Pause();
					break;
				case 8:
					_arrows[_newRank - 1].StopFlashing();
					_spotlights.Visible = true;
					StateManager.WaitFor(_spotlights.Play(true, -1, -1));
					// Init reads the saved perfect count back on the next play.
					var saveData = new Dictionary<string, string>
					{
						{LAST_RANK_TAG, $"{_newRank}"}, {CONSECUTIVE_PERFECTS_TAG,$"{_consecutivePerfects}"}
					};
					SetSavedData(saveData);
					_letsGo = InitializeAudio("letsgo");
					break;
				case 9:
					EnableUserInput(15000, false);
					NavBar.EnableButton(NavBarButton.BoosterContinue, false);
					NavBar.LegacyShow(false, false);
					break;
				case 10:
					// Played as an instruction; the audio handlers flash the BoosterContinue
					// button when it starts and stop the flashing when it ends.
					AudioManager.PlayInstruction(_letsGo);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// Called once per registered action tick; on every 20th call it moves the single visible
		/// arrow to another one chosen at random. The loop draws until it finds a hidden arrow, so
		/// the first switch can land on any of the five and later switches on any of the other
		/// four.
		/// </summary>
		private void ShowRandomArrow()
		{
			_arrowFrameCount++;

			if (_arrowFrameCount%20 == 0)
			{
				int index;
				do
				{
					index = RandomFactory.Next(_arrows.Count);
				} while (_arrows[index].Visible);
				foreach (IGraphic g in _arrows)
				{
					g.Visible = false;
				}
				_arrows[index].Visible = true;
			}
		}

		private int CalculateRank()
		{
			// Turns the score into a rank: the fraction of the maximum (100 per entry), counted in
			// quarter steps, plus one. With 4 entries, 260 points give 0.65, floor(2.6) = 2, so
			// rank 3; a perfect 400 gives floor(4) = 4, so rank 5. Only a perfect score reaches
			// rank 5, and it increments the consecutive-perfect count; any other rank resets the
			// count to 0.
			double percentage = ((double)_score / (_dataSetWords.Count() * 100));

			// should be 1 to 5, could be a 6
			int rank = (int)Math.Floor((percentage / .25)) + 1;
			
			// if this is a perfect score, up the consecutive perfects
			// otherwise, reset the counter
			if (rank == 5)
			{
				_consecutivePerfects++;
			}
			else
			{
				_consecutivePerfects = 0;
			}

			// Since any non-perfect rank resets the count, only rank 5 is lifted here: from the
			// tenth perfect game in a row, a perfect game becomes rank 6.
			if (_consecutivePerfects >= 10)
			{
				rank++;
			}

			// clamp the possible ranks to an appropriate range (up to either 5 or number of arrows, whichever is more)
			int maxRank = Math.Max(_rankAudioNames.Length, _arrows.Count);
			// maxRank is 5, the larger of the five rank audios and the five arrows.
			return rank.Clamp(0, maxRank);
		}
		
		//clue movement functions
		private void ShowPictureBox()
		{
			// Bounces the picture box in from x -400 and moves the clue graphic into it at (70,
			// 50); both motions are handed to WaitFor.
			_pictureBoxStill.Location = new Point(-400, 0);
			_pictureBoxStill.ZIndex = FreddyZIndex;
			StateManager.WaitFor(_pictureBoxStill.BounceTo(new Point(0, 0), 500));
			_clue1Graphic.ChangeParentTo(_pictureBoxStill);
			_clue1Graphic.Location = new Point(70, 50);
			_clue1Graphic.ZIndex = _pictureBoxStill.ZIndex + 1;
			StateManager.WaitFor(_clue1Graphic.BounceTo(new Point(70, 50), 500));
		}
		
		/// <summary>
		/// Slides the box back to -400 and the graphic off to the left, in 250 ms against the 500
		/// ms used to bring them in.
		/// </summary>
		private void HidePictureBox()
		{
			StateManager.WaitFor(_pictureBoxStill.MoveTo(new Point(-400, 0), 250));
			StateManager.WaitFor(_clue1Graphic.MoveTo(new Point(-330, 50), 250));
		}
		
		/// <summary>
		/// The move is relative to the current position, so a screen at y -600 returns to 0.
		/// </summary>
		private void ShowScreen()
		{
			StateManager.WaitFor(_screenStill.MoveTo(
					new Point(_screenStill.X, _screenStill.Y + 600), 250));
		}
		
		private void HideScreen()
		{
			StateManager.WaitFor(_screenStill.MoveTo(
					new Point(_screenStill.X, _screenStill.Y - 600), 250));
		}
		
		/// <summary>
		/// Makes the video visible before bouncing it 800 to the right, then brings the frame in.
		/// </summary>
		private void ShowMovieScreen()
		{
			_clue2Video.Visible = true;
			Point p = new Point(_clue2Video.X + 800, _clue2Video.Y);
			StateManager.WaitFor(_clue2Video.BounceTo(p, 500));
			StateManager.WaitFor(_movieStill.BounceTo(new Point(130, 0), 500));
		}
		
		private void HideMovieScreen()
		{
			Point p = new Point(_clue2Video.X - 800, _clue2Video.Y);
			StateManager.WaitFor(_clue2Video.MoveTo(p, 250));
			StateManager.WaitFor(_movieStill.MoveTo(new Point(-800, 0), 250));
		}
		
		/// <summary>
		/// After this _clue2Video is null, so every play of clue 2 must build a new one first.
		/// </summary>
		private void DeleteVideo()
		{
			_clue2Video.Visible = false;
			_clue2Video.Stop();
			_clue2Video.Dispose();
			_clue2Video = null;
		}
		
		/// <summary>
		/// Routes by the miss count after it has been incremented: 1 goes to clue 2, 2 to clue 3
		/// and 3 to the answer reveal. Any other count makes no transition.
		/// </summary>
		private void GoToIncorrectState()
		{
			switch (_incorrectGuesses)
			{
				case 1:
					StateManager.GoToState(CLUE2_STATE);
					break;
				case 2:
					StateManager.GoToState(CLUE3_SETUP_STATE);
					break;
				case 3:
					StateManager.GoToState(THIRD_ANSWER_INCORRECT_STATE);
					break;
			}
		}

		//modularity functions
		private void HideClueButtons()
		{
			// Hides and disables all three buttons, whereas DisableAndGrayClueButtons leaves them
			// visible but grayed.
			_clueButton1.Visible = false;
			_clueButton1.Disable();
			_clueButton2.Visible = false;
			_clueButton2.Disable();
			_clueButton3.Visible = false;
			_clueButton3.Disable();
		}
		
		private void DisableAndGrayClueButtons()
		{
			_clueButton1.Disable();
			_clueButton1.Gray();
			_clueButton2.Disable();
			_clueButton2.Gray();
			_clueButton3.Disable();
			_clueButton3.Gray();
		}

		/// <summary>
		/// Picks the eye and brow poses at random. The ranges come from the enum name counts, 2 for
		/// the eyes and 3 for the brows, and each index maps to one value. Everything is hidden
		/// first, so only the chosen pair shows.
		/// </summary>
		private void ShowRandomFacialExpressions()
		{
			int index = _generator.Next((Enum.GetNames(typeof(EyePosition))).Length);
			EyePosition expression = EyePosition.Neutral;
			switch (index)
			{
				case 0:
					expression = EyePosition.Neutral;
					break;
				case 1:
					expression = EyePosition.Blink;
					break;
			}
			HideAllFacialExpressions();
			index = _generator.Next((Enum.GetNames(typeof(BrowPosition))).Length);
			BrowPosition brows = BrowPosition.Neutral;
			switch (index)
			{
				case 0:
					brows = BrowPosition.Left;
					break;
				case 1:
					brows = BrowPosition.Neutral;
					break;
				case 2:
					brows = BrowPosition.Right;
					break;
			}
			_freddyEyes[expression].Visible = true;
			_freddyBrows[brows].Visible = true;
		}

		/// <summary>
		/// The resting face shown after each host line.
		/// </summary>
		private void NormalFacialExpressions()
		{
			HideAllFacialExpressions();
			_freddyEyes[EyePosition.Neutral].Visible = true;
			_freddyBrows[BrowPosition.Neutral].Visible = true;
		}

		private void HideAllFacialExpressions()
		{
			foreach (IGraphic g in _freddyEyes.Values)
			{
				g.Visible = false;
			}
			foreach (IGraphic g in _freddyBrows.Values)
			{
				g.Visible = false;
			}
		}

		#region Freddy Visuals
		/// <summary>
		/// When host speech starts (names that begin with NTW_ and end with _host), shows a random
		/// face and the talking mouth. For the three point-value prompts it also swaps the still
		/// body for the card animation. The letsgo audio flashes the nav bar's continue button.
		/// </summary>
		public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
		{
			if (IsFreddyAudio(e.Audio.AudioName))
			{
				ShowRandomFacialExpressions();
				_freddyTalk.Visible = true;
				_freddyTalk.Play(true, -1, -1);
				if (IsClueAudio(e.Audio.AudioName))
				{
					_freddyStill.Visible = false;
					_freddyCards.Visible = true;
					_freddyCards.Location = new Point(0, 0);
					_freddyCards.ZIndex = FreddyZIndex;
					_freddyCards.Play(true, -1, -1);
				}
			}
            switch (e.Audio.AudioName)
            {
                case "letsgo":
                {
                    NavBar.StartFlashing(NavBarButton.BoosterContinue);
                    break;
                }
            }
        }

		/// <summary>
		/// Undoes AudioManager_AudioStarted for the same names: neutral face, mouth stopped, and
		/// the still body back in place of the cards.
		/// </summary>
		public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
		{
			if (IsFreddyAudio(e.Audio.AudioName))
			{
				NormalFacialExpressions();
				_freddyTalk.Stop();
				_freddyTalk.Visible = false;
				if (IsClueAudio(e.Audio.AudioName))
				{
					_freddyCards.Stop();
					_freddyCards.Visible = false;
					_freddyStill.Visible = true;
				}
			}
		    switch (e.Audio.AudioName)
			{
				case "letsgo":
				{
					NavBar.StopFlashing(NavBarButton.BoosterContinue);
					break;
				}
			}
		}

		//name has format of "NTW_#_host"
		private bool IsFreddyAudio(string name)
		{
			// For example, NTW_14_host matches, while NTW_1_mel and NTW_2_group do not, so music
			// and group audio leave the face still.
			return name.StartsWith("NTW_") && name.EndsWith("_host");
		}

		/// <summary>
		/// These are the names loaded as _for100Points, _for50Points and _for10Points.
		/// </summary>
		private bool IsClueAudio(string name)
		{
			return (new[] {"NTW_8_host", "NTW_9_host", "NTW_10_host"}.Contains(name));
		}
		#endregion

		/// <summary>
		/// Only the timer is disposed here; it stays null if no round reached the answer reveal.
		/// </summary>
		public override void Dispose()
		{
			if (_clickHereTimer != null)
			{
				_clickHereTimer.Dispose();
			}

			base.Dispose();
		}

		#region Utilities
		internal class GraphicInfo
		{
			public string Name { get; set; }
			public Point Location { get; set; }
		}

		/// <summary>
		/// These values match the indexes drawn in ShowRandomFacialExpressions, whose range is the
		/// number of names in this enum.
		/// </summary>
		private enum BrowPosition
		{
			Left = 0,
			Neutral = 1,
			Right = 2
		}

		private enum EyePosition
		{
			Neutral = 0,
			Blink = 1
		}

		/// <summary>
		/// Media names come from the target with non-alphanumeric characters stripped. For example,
		/// a target of "in front of" gives infrontof_cloze here and infrontof_cloze_b from
		/// GetCorrectMediaName.
		/// </summary>
		private string GetMediaName()
		{
			return $"{RemoveSpaces(_dataSetWords[_timesThrough].Target)}_cloze";
		}
		
		private string GetCorrectMediaName()
		{
			return $"{RemoveSpaces(_dataSetWords[_timesThrough].Target)}_cloze_b";
		}
		
		private IAudio GetAudioClue1()
		{
			string mediaName = GetMediaName();
			return InitializeAudio(mediaName);
		}
		
		private IGraphic GetGraphicClue1()
		{
			string mediaName = GetMediaName() + "_graphic";
			return InitializeGraphic(mediaName);
		}
		
		/// <summary>
		/// Preposition sets use the _cloze_flash clip and the others use the _cloze_video clip;
		/// both are loaded and played as IVideo.
		/// </summary>
		private IVideo GetAnimationClue2()
		{
			string mediaName = $"{RemoveSpaces(_dataSetWords[_timesThrough].Target)}_cloze_flash";
			return InitializeVideo(mediaName);
		}
		
		private IVideo GetVideoClue2()
		{
			string mediaName = $"{RemoveSpaces(_dataSetWords[_timesThrough].Target)}_cloze_video";
			return InitializeVideo(mediaName);
		}
		
		/// <summary>
		/// Both branches load Native-type audio with an _l1 suffix. The preposition name builds on
		/// the _cloze_b name, such as infrontof_cloze_b_l1, and the other name builds on the bare
		/// target, such as infrontof_l1.
		/// </summary>
		private IAudio GetAudioClue3()
		{
			if (_dynamicDataProvider.IsPrepositionDataSet(DataSet))
			{
				string mediaName = $"{GetCorrectMediaName()}_l1";
				return InitializeAudio(mediaName, AudioType.Native);
			}
			else
			{
				string mediaName = $"{RemoveSpaces(_dataSetWords[_timesThrough].Target)}_l1";
				return InitializeAudio(mediaName, AudioType.Native);
			}
		}
		
		/// <summary>
		/// The _cloze_b audio that plays as the solution sentence in CorrectState and
		/// ForcedCorrect.
		/// </summary>
		private IAudio GetAnswer()
		{
			string mediaName = GetCorrectMediaName();
			return InitializeAudio(mediaName);
		}
		
		/// <summary>
		/// Audio named after the target alone, used when the answer is announced.
		/// </summary>
		private IAudio GetCorrectWordAudio()
		{
			string mediaName = RemoveSpaces(_dataSetWords[_timesThrough].Target);
			return InitializeAudio(mediaName);
		}

		private IAudio GetWordAudio(string word)
		{
			string mediaName = RemoveSpaces(word);
			return InitializeAudio(mediaName);
		}

		/// <summary>
		/// Removes every character other than ASCII letters and digits, not only spaces, so
		/// "ice-cream bar" becomes "icecreambar".
		/// </summary>
		private string RemoveSpaces(string word)
		{
			var reg = new Regex("[^a-zA-Z0-9]");
			return reg.Replace(word, "");
		}
		#endregion
	}
}
