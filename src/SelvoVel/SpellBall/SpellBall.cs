/*
 * Runs a basketball-themed spelling activity as a state machine. Each [State] method handles the
 * step given by StateManager.Interaction. WaitFor holds a step until audio, an animation or a
 * delay finishes, and GoToState jumps to another state. Intro loads assets and then runs either
 * the tutorial (states 2 to 5, which always spell "dad") or ShowLetters, which advances
 * _currentWordIndex, deals the word's letters onto eight rack balls and enables input. The press
 * handlers move balls between the rack and the dashes and keep _spelledWord, a space-padded string
 * as long as the word, in step. Once that string has no spaces, WordSpelled picks Swoosh or Miss;
 * Miss replays the word until the third miss leads to ForceCorrect, and EndOfWord sends play to
 * GameOver after the last word.
 */
using System.Collections.Generic;
using System.Linq;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.Static;

namespace SelvoVel.SpellBall
{
	[ActivityVisibility(ReleaseLevel.Testing, ReleaseVisibility.Customer)]
	[ProductFeature(Product.SpeechLanguageTherapy)]
	[ActivitySequenceName("SpellingPractice")]
	public class SpellBall : Activity
	{
		#region Class-Level Declarations

		/// <summary>
		/// State numbers used by GoToState and [State]. The tutorial states 2 to 5 use bare
		/// literals rather than constants, and ForceCorrect is 12 even though it sits outside the 1
		/// to 10 sequence.
		/// </summary>
		protected const int IntroState = 1;
		protected const int ShowLettersState = 6;
		protected const int SwooshState = 7;
		protected const int MissState = 8;
		protected const int GameOverState = 9;
		protected const int ActivityCompleteState = 10;
		protected const int ForceCorrect = 12;

		private const int BACKGROUND_ZINDEX = 0; // Court
		private const int SCOREBOARD_WORDS_ZINDEX = 2; // Words at top of scoreboard
		private const int BACK_RIM_ZINDEX = 1; // Back half of rim
		private const int FRONT_NET_ZINDEX = 4; // Net in front of ball
		private const int FRONT_RIM_ZINDEX = 3; // Front half of rim
		private const int NUMBERS_ZINDEX = 3; // Numbers on scoreboard
		private const int BASKETBALL_ZINDEX = 4; // Ball on ball rack
		private const int HIGHLIGHT_ZINDEX = 5; // Highlight over ball on rack
		private const int SHOOTING_ANIM_ZINDEX = 5; // Swoosh/brick animation
		/// <summary>
		/// The dragged ball gets the highest z-index so it draws above every other ball, the
		/// highlights and the hoop while it moves; PressEnded puts it back to BASKETBALL_ZINDEX.
		/// </summary>
		private const int BASKETBALL_DRAGGING_ZINDEX = 11; // Ball being dragged next to hand
		private const int LETTER_ZINDEX = 6; // Letter on ball

		/// <summary>
		/// Must match _ballOnRackPoints (eight entries) and the letters ShowLetters reads from
		/// _currentLetters, which therefore needs at least eight characters.
		/// </summary>
		private const int NUM_BASKETBALLS = 8; // Number of balls on a rack
		/// <summary>
		/// Caps word length: _dashPoints and _ballOnDashPoints have five entries, and _swish is
		/// sized 6 so that it can be indexed by a length of up to 5.
		/// </summary>
		private const int NUM_DASHES = 5; // Max number of dashes that may appear on screen

		private const int FONT_SIZE = 16;

		#endregion

		#region Handle Data from CMS

      /// <summary>
      /// Fourteen slots in four columns on the scoreboard. AddWord fills them in order, and
      /// EndOfWord ends the game once the word index reaches the last slot.
      /// </summary>
      private List<Point> _correctWordPoints; // List of where to put words after a round.
      private List<IText> _correctWords;

		/// <summary>
		/// Word list loaded once in Init. Its index is _currentWordIndex, which also indexes the
		/// parallel _words audio array.
		/// </summary>
		private SpellBallData[] _datas;
		private int _timesThrough;
		private int _currentWordIndex;

      /// <summary>
      /// The one ball the tutorial allows the player to click. It is switched from "d" to "a" to
      /// the second "d" across states 2 to 4, and it flashes while SB_6 plays.
      /// </summary>
      private Basketball _tutorialBallToClick;
      /// <summary>
      /// While true, PlaceBasketballOnDash accepts only the first empty dash and moves to the next
      /// tutorial state instead of checking the word.
      /// </summary>
      private bool _inTutorial;
      private IAudio _tutorialSpellAudio,
                     _instruct12,
                     _instruct5,
                     _instruct6;

      /// <summary>
      /// Used twice: to reject shuffled rack rows that spell a blocked word, and to send back a
      /// ball whose placement makes the partly spelled word contain one.
      /// </summary>
      private BlacklistChecker _blacklist;

		private readonly SpellBallDataProvider _dynamicDataProvider;

      private IGraphicalCounter _score;
      private IGraphic _frontRim, _backRim, _net, _court, _scoreboardWords;

      private IAudio _introAudio,
                     _introAmbientSfx,
                     _instruct14,
                     _spellAudio;

      private IAudio[] _words;

      /// <summary>
      /// Misses on the current word. 0, 1 or 2+ decides the booster colour and points per letter; 2
      /// or more turns on highlighting; the third miss forces the answer. EndOfWord resets it.
      /// </summary>
      private int _incorrectCount;

      private IGraphic[] _dashGraphics;

      private Basketball[] _bballs;

      private IAnimation[] _swish;

      private IAnimation _brick;

      /// <summary>
      /// _spelledWord always has the current word's length, with a space for each empty dash; for
      /// example, "d a" means the middle dash of a three-letter word is still empty.
      /// </summary>
      private string _currentWord,
                     _currentLetters,
                     _spelledWord;

		private int _currentWordLength;


      // ball rack points

      private List<Point> _ballOnRackPoints,
                          _ballOnDashPoints,
                          _dashPoints;
      /// <summary>
      /// Hit areas for drag drops: 104-pixel squares centred on each _ballOnDashPoints entry, built
      /// in Init.
      /// </summary>
      private List<Rect> _ballOnDashRects;

      private IAudio _instruct15, _endGameBuzzer, _instruct2, _instruct11, _instruct13, _instruct8, _instruct9, _instruct10;

		#region Properties

      /// <summary>
      /// True only on the very first word with no misses yet. It gates the SB_14 instruction and
      /// the one-time listener and dash setup in State6_Initialize.
      /// </summary>
      private bool IsFirstTime
      {
         get { return (_currentWordIndex == 0 && _incorrectCount == 0 && _timesThrough == 0); }
      }

		protected IAudio[] Words
		{
			get { return _words; }
		}

      protected IGraphicalCounter Score
      {
         get { return _score; }
      }

      protected IGraphic[] Basketballs
      {
         // Each read projects a new array from _bballs, so changes to the returned array do not
         // reach the balls.
         get { return _bballs.Select(b => b.BallGraphic).ToArray(); }
      }

      protected IText[] Letters
      {
         get { return _bballs.Select(b => b.LetterText).ToArray(); }
      }

      protected Basketball[] BBalls
      {
         get { return _bballs; }
      }

      protected string SpelledWord
		{
			get { return _spelledWord; }
		}

      protected string CurrentWord
		{
			get { return _currentWord; }
		}

      /// <summary>
      /// Throws if read before the tutorial assigns _tutorialBallToClick.
      /// </summary>
      protected IGraphic TutorialBallToClick
      {
         get { return _tutorialBallToClick.BallGraphic; }
      }

		#endregion

		#endregion

		public SpellBall(ActivityDependencies dependencies) : base(dependencies)
		{
			// Wraps the base DynamicDataProvider so Init can load this activity's word list for
			// DataSet.
			_dynamicDataProvider = new SpellBallDataProvider(DynamicDataProvider);
		}

		#region States

		#region Shared Initialization

      /// <summary>
      /// Resets per-run state and builds the fixed screen layouts. _currentWordIndex starts at -1
      /// because both State2 and ShowLetters increment it before use, which makes the first real
      /// word index 0.
      /// </summary>
      protected override void Init()
      {
         _blacklist = new BlacklistChecker(true);

         _correctWords = new List<IText>();
         
         _correctWordPoints = new List<Point>
                                 {
                                    new Point(105, 65),
                                    new Point(105, 88),
                                    new Point(105, 111),
                                    new Point(105, 134),
                                    new Point(165, 65),
                                    new Point(165, 88),
                                    new Point(165, 111),
                                    new Point(165, 134),
                                    new Point(225, 65),
                                    new Point(225, 88),
                                    new Point(225, 111),
                                    new Point(225, 134),
                                    new Point(285, 65),
                                    new Point(285, 88),
                                 };

			// Each entry supplies Word (the correct spelling, also used as its audio name) and
			// Letters (the characters dealt onto the balls).
			_datas = _dynamicDataProvider.GetWordsForDataSetJson(DataSet);

         _spelledWord = "";

         _incorrectCount = 0;

			_timesThrough = 0;

			_currentWordIndex = -1;

         _ballOnRackPoints = new List<Point>
                                {
                                   new Point(106, 436),
                                   new Point(217, 436),
                                   new Point(325, 436),
                                   new Point(436, 436),
                                   new Point(106, 551),
                                   new Point(217, 551),
                                   new Point(325, 551),
                                   new Point(436, 551)
                                };

         _ballOnDashPoints = new List<Point>
                                {
                                   new Point(68, 288),
                                   new Point(186, 288),
                                   new Point(303, 288),
                                   new Point(425, 288),
                                   new Point(547, 288)
                                };

         _ballOnDashRects = new List<Rect>();

         // For example, the first dash point (68, 288) gives Rect(16, 236, 104, 104).
         foreach (Point p in _ballOnDashPoints)
            _ballOnDashRects.Add(new Rect(p.X - 52, p.Y - 52, 52 * 2, 52 * 2));

         _dashPoints = new List<Point>
                          {
                             new Point(32, 347),
                             new Point(152, 347),
                             new Point(271, 347),
                             new Point(391, 347),
                             new Point(514, 347)
                          };
      }

      #endregion


      #region Intro

      [State(IntroState)]
      public void Intro()
      {
         // Case 0 loads state 1 and state 6 assets together, so the word audio, balls and
         // animations exist before either the tutorial or the first word uses them.
         switch (StateManager.Interaction)
         {
            case 0: // Download Graphics

               State1_Download();

               State6_Download();

               break;


            case 1: // Show Intro

               State1_Initialize();

               break;
            case 2: // Show Demo

               // Starts the looping ambient sound at half volume and waits only on the intro
               // voice.
               AudioManager.PlaySfx(_introAmbientSfx, 0.5f, true, false);

               StateManager.WaitFor(AudioManager.Play(_introAudio, false));

               break;

            case 3:

               // A first-ever run goes to the tutorial (state 2); otherwise play starts at the
               // first word.
               StateManager.GoToState(IsFirstTimeEver ? 2 : 6);

               break;

            default:

               StateManager.RepeatInteraction();

               break;
         }
      }

      #endregion

      #region Show Letters
      /// <summary>
      /// State 6 plays instruction (on first word) and shows letters on balls.
      /// </summary>

      [State(ShowLettersState)]
      public void ShowLetters()
      {
         switch (StateManager.Interaction)
         {
            case 0:
               _inTutorial = false;

               // Moves to the next word. Miss and State5 decrement the index first, so this
               // increment brings back the same word or the first word.
               _currentWordIndex++;

               break;

            case 1: // Initialize word

               // Clamps the index into the data range. A value past the end repeats the last word
               // rather than throwing, and an empty _datas still fails on the index below.
               if (_currentWordIndex < 0)
                  _currentWordIndex = 0;

               if (_currentWordIndex >= _datas.Length)
                  _currentWordIndex = _datas.Length - 1;

               InitializeWord(_datas[_currentWordIndex].Word, _datas[_currentWordIndex].Letters);

               // SetupScoring has an empty body here, so this step only initializes the word.
               SetupScoring();

               break;

            case 2: // Show Letters

               State6_Initialize();

               break;

            case 3:

               if (IsFirstTime)
               {
                  // Only the first word of a run gets the SB_14 instruction; later words skip
                  // straight on.
                  StateManager.WaitFor(AudioManager.PlayInstruction(_instruct14, false));
               }
               
               break;

            case 4: // Player Turn

               TimeOutManager.Start(15000);

               NavBar.LegacyShow(false, false);

               // Reshuffles on every visit, including a retry after a miss, so the rack layout
               // changes between attempts.
               ShowLetters(randomize: true);

               ShowUnderscores();

               // Does nothing until the second miss on this word; see ShowHighlights.
               ShowHighlights();

               break;

            case 5:

               for (int i = 0; i < NUM_BASKETBALLS; i++)
                  _bballs[i].BallGraphic.Enable();
               UserInput.Enable();
					
				// Plays "spell" followed by the current word's recording as one instruction,
				// without waiting, so the player can start moving balls while it plays.
				AudioManager.PlayInstruction(new AudioSequence(_spellAudio, _words[_currentWordIndex]), false);

               break;

            default:

               StateManager.RepeatInteraction();

               break;
         }
      }

      #endregion

      #region Swoosh

      [State(SwooshState)]
      public void Swoosh()
      {
         switch (StateManager.Interaction)
         {
            case 0: // Play Swoosh for Correct Answer

               // Booster colour depends on how many misses preceded this correct spelling: none
               // gives Two, one gives One, two gives Red.
               if (_incorrectCount == 0)
                  RewardManager.AddBoosterBit(BoosterBitColor.Two);

               else if (_incorrectCount == 1)
                  RewardManager.AddBoosterBit(BoosterBitColor.One);
					
					else
						RewardManager.AddBoosterBit(BoosterBitColor.Red);

               UserInput.Disable();

               HideBalls();

               HideHoop();

               // _swish is indexed by word length, so a three-letter word plays SB_swish_3Balls.
               // State6_Download only loaded the lengths present in the data.
               _swish[_currentWordLength].Visible = true;

               StateManager.WaitFor(_swish[_currentWordLength].Play());
               
               break;


            case 1: // Increment Score

               ShowHoop();

               _swish[_currentWordLength].Visible = false;

               // Points are per letter: a five-letter word earns 15 with no misses, 10 after one
               // miss and 5 after two.
               if (_incorrectCount == 0)
                  IncrementScore(_currentWordLength, 3);

               else if (_incorrectCount == 1)
                  IncrementScore(_currentWordLength, 2);

               else
                  IncrementScore(_currentWordLength, 1);

               AddWord(true);

               ScoreResponse(true);

               // Resets the miss count and may send play to GameOver before case 2 runs.
               EndOfWord();

               break;

            case 2: // Go next word

               StateManager.GoToState(ShowLettersState);
               
               break;

            default:

               StateManager.RepeatInteraction();

               break;
         }
      }

      #endregion

      #region Miss

      [State(MissState)]
      public void Miss()
      {
         switch (StateManager.Interaction)
         {
            case 0:

               UserInput.Disable();

               HideHoop();

               HideBalls();

               _brick.Visible = true;

               StateManager.WaitFor(_brick.Play());

               // ScoreResponse has an empty body here, so only the brick animation affects this
               // step.
               ScoreResponse(response: false);

               break;

            case 1:

               ShowHoop();

               _brick.Visible = false;

					// With the count after this increment, 1 or 2 replays the word and 3 forces
					// the answer. The second replay is the one where ShowHighlights marks the
					// needed balls.
					_incorrectCount++;
					if (_incorrectCount > 2) {// Finished practice games on a word
						StateManager.GoToState(ForceCorrect);
					}

					else {
						// Undoes the increment that ShowLetters does in interaction 0, so the same
						// word is dealt again.
						_currentWordIndex--;

						StateManager.GoToState(ShowLettersState);
					}

               break;

            default:

               StateManager.RepeatInteraction();

               break;
         }
      }
      #endregion

      #region ForceCorrect
      /// <summary>
      /// State 12 Forced correct answer after the three guess limit.
      /// </summary>
      [State(ForceCorrect)] 
      public void StateForceCorrect()
      {
         switch (StateManager.Interaction)
         {
            case 0:
					// SB_15 is loaded on the first forced answer and reused afterwards.
					if (_instruct15 == null)
                  _instruct15 = InitializeAudio("SB_15", audioType: AudioType.Instruction);

               RewardManager.AddBoosterBit(BoosterBitColor.Red);

               break;

            case 1:
               // Returns all eight balls to the rack first, because CorrectlySpellWord only takes
               // balls whose IsOnRack is true.
               ResetBasketballs();

               CorrectlySpellWord();

               StateManager.WaitFor(AudioManager.PlayInstruction(_instruct15, false));

               break;

            case 2:
               // Records the word in red on the scoreboard; the word index is not decremented
               // here, so ShowLetters moves on to the next word.
               AddWord(false);

               StateManager.WaitFor(Delay(2000));
               
               break;

            case 3: // Next >
               EndOfWord();

               break;

            case 4:

               StateManager.GoToState(ShowLettersState);   

               break;

            default:

               StateManager.RepeatInteraction();

               break;
         }
      }
      #endregion
      
      #region GameOver
      /// <summary>
      /// State 9 Game ended after the last word.
      /// </summary>
      [State(GameOverState)]
      public void GameOver()
      {
         switch (StateManager.Interaction)
         {
            case 0:

               // The buzzer is played as a one-shot at half volume, and the game hides every ball,
               // letter and dash before the summary audio.
               AudioManager.PlaySfx(_endGameBuzzer, 0.5f, false, false);

               UserInput.Disable();

               for (int i = 0; i < NUM_BASKETBALLS; i++)
               {
                  _bballs[i].BallGraphic.Disable();
                  _bballs[i].BallGraphic.Visible = false;
                  _bballs[i].LetterText.Visible = false;
               }

               for (int i = 0; i < NUM_DASHES; i++)
                  _dashGraphics[i].Visible = false;

               break;


            case 1:

               // Loads SB_2 and SB_11 only now, since they are used only at the end. SendScore has
               // an empty body here.
               State9_Download();

               SendScore();

               break;

            case 2:

               // The score flashes while SB_2 plays, and case 3 stops it.
               _score.FlashHighlight();

               StateManager.WaitFor(AudioManager.PlayInstruction(_instruct2, false));

               break;

            case 3:

               _score.FlashHighlightStop();

               break;

            case 4:

               StateManager.GoToState(ActivityCompleteState);

               break;

            default:

               StateManager.RepeatInteraction();

               break;
         }
      }
      #endregion

      #region ActivityComplete

      [State(ActivityCompleteState)]
      public void ActivityComplete()
      {
         switch (StateManager.Interaction)
         {
            case 0:
					NavBar.EnableButton(NavBarButton.Finish, false);
               NavBar.LegacyShow(false, false);
               UserInput.Enable();

               break;

            case 1:

               // Playing SB_11 also highlights the Finish button through
               // AudioManager_AudioStarted, and the highlight is removed when it stops.
               AudioManager.PlayInstruction(_instruct11, false);

               break;

            default:

               StateManager.RepeatInteraction();

               break;
         }
      }

      #endregion
      #endregion

      #region Graphics

      #region State 1 (Intro)
      /// <summary>
      /// State 1 Introduction.
      /// </summary>
      private void State1_Download()
      {
         // Loads the court, hoop parts, scoreboard counter and intro audio. State1_Initialize
         // positions them after this.
         _court = InitializeGraphic("court");

         _frontRim = InitializeGraphic("frontrim");
         _backRim = InitializeGraphic("backrim");

         _net = InitializeGraphic("Net");
         _scoreboardWords = InitializeGraphic("scoreboard_words");

         _score = InitializeGraphicalCounter("score_", new Point(345, 88), 0, 40, 2);

         _introAudio = InitializeAudio("SB_intro_anim_alex", audioType: AudioType.Instruction);
         _introAmbientSfx = InitializeAudio("amb_intro", audioType: AudioType.Sfx);
         _endGameBuzzer = InitializeAudio("endGame_buzzer", audioType: AudioType.Sfx);

      }

      #endregion

      #region (Initialize)
      /// <summary>
      /// The front and back rim share one location and differ only in z-index, so the ball
      /// animations can appear between them.
      /// </summary>
      private void State1_Initialize()
      {
         _court.Location = new Point(0, 0);
         _court.ZIndex = BACKGROUND_ZINDEX;

         _scoreboardWords.Location = new Point(134, 34);
         _scoreboardWords.ZIndex = SCOREBOARD_WORDS_ZINDEX;

         _frontRim.Location = new Point(6, 17);
         _backRim.Location = new Point(6, 17);
         _net.Location = new Point(563, 140);

         _frontRim.ZIndex = FRONT_RIM_ZINDEX;
         _backRim.ZIndex = BACK_RIM_ZINDEX;
         _net.ZIndex = FRONT_NET_ZINDEX;
         _score.ZIndex = SCOREBOARD_WORDS_ZINDEX;
      }
      #endregion


      #region State 6 (Show Letters)
      /// <summary>
      /// State 6 loads the word audio, basketballs, dashes and shot animations.
      /// </summary>
      private void State6_Download()
      {
         // Loads everything a word needs. The balls, dashes, swish set and brick are created only
         // if they are not already present, so a repeated call leaves them in place.
         _instruct14 = InitializeAudio("SB_14", audioType: AudioType.Instruction);
			_endGameBuzzer = InitializeAudio("endGame_buzzer", audioType: AudioType.Sfx);

         // One audio clip per data entry, found by the word text itself, so _words[i] matches
         // _datas[i].
         _words = new IAudio[_datas.Length];

			_spellAudio = InitializeAudio("spell", audioType: AudioType.Instruction);

         for (int i = 0; i < _datas.Length; i++)
            _words[i] = InitializeAudio(_datas[i].Word, audioType: AudioType.Instruction);

			InitializeBasketballs();

         // Underscores
         if (_dashGraphics == null)
         {
            _dashGraphics = new IGraphic[NUM_DASHES];

            for (int i = 1; i <= NUM_DASHES; i++)
               _dashGraphics[i - 1] = InitializeGraphic("dash" + i);
         }


			// Find all of the animations that are needed before hand
			// and download them.
			List<int> animationIndexRequired = new List<int>();
			// Collects each distinct word length so that only the swish animations those lengths
			// need are loaded.
			foreach (SpellBallData data in _datas) {
				if (!animationIndexRequired.Contains(data.Word.Length))
					animationIndexRequired.Add(data.Word.Length);
			}

			// The tutorial always uses "dad", so a first-ever run also needs the three-ball swish
			// even if no data word has three letters.
			if (IsFirstTimeEver && !animationIndexRequired.Contains(3)) {
				animationIndexRequired.Add(3);
			}
			
         // Swishes
         if (_swish == null)
         {
            // Index is word length. A word of six or more letters would fall outside this array,
            // and slots for lengths not in the data stay null.
            _swish = new IAnimation[6];

            foreach (int i in animationIndexRequired)
					_swish[i] = InitializeAnimation("SB_swish_" + i + "Balls");
         }

         if (_brick == null)
            _brick = InitializeAnimation("SB_brick");
      }

      /// <summary>
      /// Builds the eight balls once. State5 disposes them and sets the field to null so that this
      /// call can rebuild them.
      /// </summary>
      private void InitializeBasketballs() {
			if (_bballs != null)
				return;

			_bballs = new Basketball[NUM_BASKETBALLS];

			for (int i = 0; i < NUM_BASKETBALLS; i++) {
				// Picks one of the numbered ball sprite variants for each ball independently, so
				// the rack shows a mix of looks.
				int animNum = RandomFactory.Next(4) + 1;
				IGraphic ball = InitializeGraphic("basketball_" + animNum); 

				// The highlight is created as a child of the ball, which is why ResetBasketballs
				// positions it with a small offset relative to the ball.
				ball.HighlightSprite = InitializeGraphic("basketball_hi", ball);

				_bballs[i] = new Basketball(i, ball);
			}
		}

      /// <summary>
      /// Prepares the play area for a word: every ball goes back to the rack, and on the first word
      /// the drag listeners and dash graphics are also set up.
      /// </summary>
      private void State6_Initialize()
      {
			ResetBasketballs();

         // Set up listeners and dashes only the first time.
         if (IsFirstTime)
         {
            State6_InitializeEventListeners();

            for (int i = 0; i < NUM_DASHES; i++)
            {
               _dashGraphics[i].Location = _dashPoints[i];
               _dashGraphics[i].ZIndex = 3;
               _dashGraphics[i].Visible = false;
            }
         }

         // Starts at 2 and skips null slots, since only the lengths loaded in State6_Download have
         // animations.
         for (int i = 2; i < _swish.Length; i++)
			{
				if (_swish[i] != null){
					_swish[i].ZIndex = SHOOTING_ANIM_ZINDEX;
					_swish[i].Location = new Point(0,0);
					_swish[i].Visible = false;
				}
			}

         _brick.ZIndex = SHOOTING_ANIM_ZINDEX;
         _brick.Location = new Point(0, 0);
         _brick.Visible = false;
      }

		/// <summary>
		/// Puts every ball back on the rack, fully opaque, draggable and without its highlight.
		/// </summary>
		private void ResetBasketballs() {
			// move back to rack
			for (int i = 0; i < NUM_BASKETBALLS; i++) {
				IGraphic basketball = _bballs[i].BallGraphic;

				((ISprite) basketball).RegPoint = new Point(((ISprite) basketball).Width / 2, ((ISprite) basketball).Height / 2);

				((IVisibleComponent) basketball).Location = _ballOnRackPoints[i];
				// Saved so PlaceBasketballOnRack can slide the ball home to this exact spot.
				_bballs[i].OriginalRackLocation = ((IVisibleComponent) basketball).Location;
				((IVisibleComponent) basketball).ZIndex = BASKETBALL_ZINDEX;
				((IVisibleComponent) basketball).Visible = true;
				((ISprite) basketball).Opacity = 1;

				_bballs[i].IsOnRack = true;

				((ISprite) basketball).Dragging.IsEnabled = true;

				// The highlight is positioned relative to its parent ball and hidden until
				// Highlight is called.
				ISprite basketballHighlight = basketball.HighlightSprite;
				((IVisibleComponent) basketballHighlight).Location = new Point(-5, -6);
				((IVisibleComponent) basketballHighlight).ZIndex = HIGHLIGHT_ZINDEX;
				((IVisibleComponent) basketballHighlight).Visible = false;
			}
		}

      /// <summary>
      /// Wires press, move and release on every ball. A release either treats the press as a click
      /// (toggle between rack and first empty dash) or as a drag (drop onto the dash under the
      /// ball).
      /// </summary>
      private void State6_InitializeEventListeners()
      {
			for (int i = 0; i < NUM_BASKETBALLS; i++)
			{
				IGraphic basketball = _bballs[i].BallGraphic;
				_bballs[i].StartDragPoint = Point.Origin;
				_bballs[i].HasMoved = false;

				((ISprite) basketball).PressBegan +=
					(sender, args) => {
						IGraphic bball = sender as IGraphic;
						if (bball == null)
							return;

						// The ball's position in _bballs comes from its Vars entry, so one shared
						// handler serves all eight balls.
						int index = (int) bball.Vars["index"];
						bball.StopFlashing();

						// Resets every ball's depth before raising this one, so only one ball is
						// ever on top.
						foreach (Basketball b in _bballs)
							((IVisibleComponent) b.BallGraphic).ZIndex = BASKETBALL_ZINDEX;

						((IVisibleComponent) bball).ZIndex = BASKETBALL_DRAGGING_ZINDEX;

						_bballs[index].StartDragPoint = args.Point;
						_bballs[index].HasMoved = false;
					};

				((ISprite) basketball).PressMoved +=
					(sender, args) => {
						IGraphic bball = sender as IGraphic;
						if (bball == null)
							return;
						int index = (int) bball.Vars["index"];

						// A press counts as a drag once the pointer moves more than 10 units from
						// where it started; smaller wobbles still count as a click.
						if (_bballs[index].StartDragPoint.DistanceFrom(args.Point) > 10)
							_bballs[index].HasMoved = true;
					};

				((ISprite) basketball).PressEnded +=
					(sender, args) => {
						IGraphic bball = sender as IGraphic;
						if (bball == null)
							return;

						int index = (int) bball.Vars["index"];

						// reset all basketball z-indexes
						foreach (Basketball b in _bballs)
							((IVisibleComponent) b.BallGraphic).ZIndex = BASKETBALL_ZINDEX;

						if (!_bballs[index].HasMoved) {
							if (_bballs[index].IsOnRack) {
								// this means we clicked it off the rack, so we move it to 
								// the first spot it can go
								PlaceBasketballOnDash(bball, _spelledWord.IndexOf(' '));
							}
							else {
								// this means we clicked it off the dash, so we move it back to
								// the rack
								PlaceBasketballOnRack(bball);
							}
						}
						else {
							// this means we dragged it somewhere and we can try to put it
							// where we dragged it to
							int newPosition;
							// Scans only the current word's dashes, so the fourth and fifth hit
							// areas are ignored for a three-letter word.
							for (newPosition = 0; newPosition < _currentWordLength; ++newPosition)
							{
								// Skips a dash that already holds a letter or whose hit square
								// does not contain the ball's location.
								if (!_spelledWord[newPosition].Equals(' ') || !_ballOnDashRects[newPosition].Contains(bball.Location))
									continue;

								PlaceBasketballOnDash(bball, newPosition);
								return;
							}

							// Dropped outside any free dash, so the ball goes back to its rack
							// spot.
							PlaceBasketballOnRack(bball);
						}
					};
			}
      }

      /// <summary>
      /// Runs on the replay after the second miss. It clears all highlights, then highlights one
      /// ball per letter of the word.
      /// </summary>
      private void ShowHighlights()
      {
         // after two misses on this word, highlight the balls that the user can pick
			if (_incorrectCount >= 2) {
				foreach (Basketball ball in _bballs)
            {
               ball.BallGraphic.Unhighlight();
            }

				string s = _currentWord;
				for (int i = 0; i < s.Length; ++i) {
					char letter = s[i];
					// Excludes balls already highlighted, so a repeated letter claims a different
					// ball each time. For "dad", both "d" balls and the "a" ball are lit.
					Basketball newBall = _bballs.FirstOrDefault(x => x.Letter == letter.ToString().ToLower()
					                                            && !x.BallGraphic.IsHighlighted);
					if (newBall != null)
						newBall.BallGraphic.Highlight();
					else
						LoggingManager.ErrorFormat(
							"Letter \"{0}\" in current word \"{1}\" not found on any unhighlighted basketball.",
							letter, _currentWord);
				}
         }
      }

		/// <summary>
		/// Keeps _spelledWord in step with ball moves. It first blanks the ball's old dash, if any,
		/// then writes its letter at the new one; -1 only removes. For example, moving "d" from
		/// dash 0 to dash 2 in "d  " gives "  d".
		/// </summary>
		private void UpdateSpelledWord(IGraphic basketball, int position) {
			int i = (int) basketball.Vars["index"];

			// First, remove the character in the word wherever this ball was.
			int removePosition = _bballs[i].DashPosition;

			if (removePosition >= 0) {
				_spelledWord = _spelledWord.Substring(0, removePosition)
					+ " "
					+ _spelledWord.Substring(removePosition + 1);
				_bballs[i].DashPosition = -1;
			}

			// Next, replace the character in the word wherever this ball goes.
			if (position >= 0) {
				_spelledWord = _spelledWord.Substring(0, position)
					+ _bballs[i].Letter
					+ _spelledWord.Substring(position + 1);
				_bballs[i].DashPosition = position;
			}

			LoggingManager.Debug("Spelled word: "+_spelledWord);
		}

      /// <summary>
      /// Slides a ball onto dash x and records its letter. It may then return the ball to the rack,
      /// advance the tutorial, or judge the word.
      /// </summary>
      private void PlaceBasketballOnDash(IGraphic basketball, int x) {
			if (x < 0)
				return;

			// The tutorial accepts only the leftmost empty dash, so any other drop is sent back to
			// the rack.
			if (_inTutorial && x != _spelledWord.IndexOf(' ')) {
				// this move is not allowed in the tutorial
				PlaceBasketballOnRack(basketball);
				return;
			}

			Point newLocation = _ballOnDashPoints[x];

			((ISprite) basketball).SlideTo(newLocation, 200, 0);
         _bballs[(int) ((ISprite) basketball).Vars["index"]].IsOnRack = false;

			UpdateSpelledWord(basketball, x);

			// check if the word we have on the board right now is blacklisted
			// if it is, kick the ball back
			if (_blacklist.StringContainsBlacklistedWord(_spelledWord, false)) {
				PlaceBasketballOnRack(basketball);
				return;
			}

			// In the tutorial, each accepted ball moves on to the next tutorial state, and the
			// word is never judged.
			if (_inTutorial)
				// if we just placed a ball, kick you to the next state so they
				// can't mess it up
				StateManager.GoToNextState();
			else if (_spelledWord.IndexOf(' ') < 0)
				WordSpelled();
      }

      /// <summary>
      /// Slides the ball home and clears its letter from _spelledWord. From the second miss onward,
      /// the ball is re-highlighted if its letter is in the word.
      /// </summary>
      private void PlaceBasketballOnRack(IGraphic basketball)
      {
			Point newLocation = _bballs[(int) ((ISprite) basketball).Vars["index"]].OriginalRackLocation;

			((ISprite) basketball).SlideTo(newLocation, 200, 0);
         UpdateSpelledWord(basketball, -1);
         _bballs[(int) ((ISprite) basketball).Vars["index"]].IsOnRack = true;
			
			// if we're on our 3rd try, logic is: highlight the ball we picked up
			if (_incorrectCount < 2)
				return;

			//if the letter exists in the word, keep it highlighted!
			string letter = _bballs[(int) ((ISprite) basketball).Vars["index"]].Letter;
			// The ball gets its highlight back after being returned, since it is one the player
			// still needs.
			if (_currentWord.Contains(letter))
			{
				basketball.Highlight();
			}
      }

      /// <summary>
      /// Called once every dash is filled. It locks and fades all balls, then compares the attempt
      /// with the answer ignoring case: a match goes to Swoosh, anything else to Miss.
      /// </summary>
      private void WordSpelled()
      {
         foreach (Basketball ball in _bballs)
         {
            ball.BallGraphic.Unhighlight();
				ball.BallGraphic.Disable();
				ball.BallGraphic.FadeOut(200);
         }

         StateManager.GoToState(_spelledWord.ToLower().Equals(_currentWord.ToLower()) ? 7 : 8);
      }

      #endregion
      
      #region State 9 (Game Over)
      /// <summary>
      /// State 9 Graphics.
      /// </summary>
      private void State9_Download()
      {
         _endGameBuzzer = InitializeAudio("endGame_buzzer", audioType: AudioType.Sfx);

         _instruct2 = InitializeAudio("SB_2", audioType: AudioType.Instruction);
         _instruct11 = InitializeAudio("SB_11", audioType: AudioType.Instruction);
      }
      #endregion
      #endregion


      #region Helper Methods

      private void InitializeWord(string word, string letters)
      {
         // note that currentWord = the correct spelling of the current word, so
         // "DAD" may have _currentLetters = "MDAKD"
			_currentWord = word;
         _currentWordLength = _currentWord.Length;
         _currentLetters = letters;

         // For example, "dad" starts as three spaces, one per empty dash.
         _spelledWord = "".PadLeft(_currentWordLength);
      }

      /// <summary>
      /// Ends the game after the last data word or once the fourteenth scoreboard slot has been
      /// used; otherwise the caller's transition back to ShowLetters applies.
      /// </summary>
      private void EndOfWord()
      {
         // Reset incorrect count.
         _incorrectCount = 0;

         if (_currentWordIndex == (_datas.Length - 1))
            StateManager.GoToState(GameOverState);
			
			else if (_currentWordIndex >= _correctWordPoints.Count - 1)
				StateManager.GoToState(GameOverState);
      }

      /// <summary>
      /// Rebuilds _spelledWord from scratch. For each letter of the answer, it moves the first
      /// matching rack ball onto the next dash, then hides the balls left on the rack.
      /// </summary>
      private void CorrectlySpellWord()
      {
         // Place the balls that spell the current word.
         string currentLetters = _currentWord;
			int j = 0;

			_spelledWord = "";

			for (int i = 0; i < currentLetters.Length; i++)
         {
				for (int k = 0; k < _bballs.Length; k++) {

					// Compares the answer's lower-cased letter with the ball's letter and skips
					// balls already placed, so a repeated letter uses a second ball.
					if (currentLetters.Substring(i, 1).ToLower() != _bballs[k].Letter
					    || !_bballs[k].IsOnRack) continue;

					// j counts only letters that found a ball, so if a letter has no matching
					// ball, later letters shift left and the dashes stay packed.
					PlaceBall(ballNum: k, letter: j++);
					break;
				}
         }

			foreach (Basketball ball in _bballs)
				ball.BallGraphic.Visible = !ball.IsOnRack;
      }

		/// <summary>
		/// Appends the ball's letter, places the ball on the given dash, and disables it so it
		/// cannot be dragged away from the shown answer.
		/// </summary>
		private void PlaceBall(int ballNum, int letter) {
			Basketball ball = _bballs[ballNum];
			ball.IsOnRack = false;
			_spelledWord += ball.Letter;

			ball.BallGraphic.Location = _ballOnDashPoints[letter];
			ball.BallGraphic.Disable();
         ball.LetterText.Visible = true;
		}


      /// <summary>
      /// Deals the first eight characters of _currentLetters onto the balls, in order or in a
      /// random order. When random, it deals again until neither rack row contains a blocked word.
      /// </summary>
      private void ShowLetters(bool randomize) {
		   string firstHalf = "";
		   string secondHalf = "";
		   int loopLimit = 0;

		   // Note: If a Word on the blacklist occurs with REASONABLE frequency in the practice wordsets, we should make it an edge-case exception for the filter
		   _blacklist.AddWord(_currentWord);
		   do {
			   List<int> indexes = null;

			   if (randomize) {
				   indexes = new List<int>();

				   for (int i = 0; i < _bballs.Length; i++)
					   indexes.Add(i);
			   }

			   for (int i = 0; i < _bballs.Length; i++) {
				   int index = i;

				   if (randomize) {
					   // Picks from the indices not yet used, giving a permutation: each letter
					   // from _currentLetters goes to exactly one ball.
					   int index2 = RandomFactory.Next(indexes.Count);
					   index = indexes[index2];
					   indexes.RemoveAt(index2);
				   }

				   string letter = _currentLetters[index].ToString();
				   // The first deal creates each ball's text; later deals only change the letter
				   // on the existing text.
				   if ((object) _bballs[i].LetterText == null) {
					   _bballs[i].NewLetter(Factory.TextFactory, letter, LETTER_ZINDEX);
				   }
				   else {
					   _bballs[i].Letter = letter;
				   }
				   _bballs[i].LetterText.Visible = true;
			   }

			   if (randomize) {
				   // Balls 0 to 3 are the top rack row and 4 to 7 the bottom row, per
				   // _ballOnRackPoints, so each row is checked as it reads on screen.
				   firstHalf = _bballs[0].Letter + _bballs[1].Letter + _bballs[2].Letter + _bballs[3].Letter;
				   secondHalf = _bballs[4].Letter + _bballs[5].Letter + _bballs[6].Letter + _bballs[7].Letter;
			   }

			   // Provide a fail-safe so that we're not stuck in a loop
			   if (++loopLimit > 1000) {
				   LoggingManager.Warning("Warning: in random loop longer than expected; exiting loop. Check letter combination against blacklist.");
				   break;
			   }
		   } while (randomize && (_blacklist.StringContainsBlacklistedWord(firstHalf, caseSensitive: false) ||
		                         _blacklist.StringContainsBlacklistedWord(secondHalf, caseSensitive: false)));
		   _blacklist.RemoveWord(_currentWord);
	   }
      /// <summary>
      /// Shows one dash per letter and hides the rest; a word longer than NUM_DASHES would index
      /// past the dash array.
      /// </summary>
      private void ShowUnderscores()
      {
         for (int i = 0; i < _currentWordLength; i++)
            _dashGraphics[i].Visible = true;

         for (int i = _currentWordLength; i < NUM_DASHES; i++)
           _dashGraphics[i].Visible = false;
      }

      private void IncrementScore(int numLetters, int pointsPerWord)
      {
         // Adds points per letter; for example, "dad" on the first try adds 3 × 3 = 9.
         _score.Number = _score.Number + pointsPerWord * numLetters;
      }

      private void SetupScoring()
      {
      }

	   private void ScoreResponse(bool response)
	   {
	   }

      private void SendScore()
      {
      }

	   /// <summary>
	   /// Writes the finished word into the next scoreboard slot: light blue if spelled by the
	   /// player, red if forced. More than fourteen words would overrun _correctWordPoints.
	   /// </summary>
	   private void AddWord(bool isCorrect)
	   {
		   IText newWord = InitializeText(_currentWord, FONT_SIZE);
		   if (isCorrect)
		   {
            newWord.SetColor(193, 231, 255, 255);
		   }
		   else
         {
            newWord.SetColor(255, 0, 0, 255);
         }
		   newWord.Location = _correctWordPoints[_correctWords.Count];
		   newWord.ZIndex = 2;
		   _correctWords.Add(newWord);
	   }

      #endregion

      #region Custom Hit Events

      private void HideHoop()
      {
         _frontRim.Visible = false;
         _backRim.Visible = false;
         _net.Visible = false;
      }

      private void ShowHoop()
      {
         _frontRim.Visible = true;
         _backRim.Visible = true;
         _net.Visible = true;
      }

      private void HideBalls()
      {
         foreach (Basketball ball in _bballs)
         {
            ball.BallGraphic.Visible = false;
         }
      }

      #endregion

      public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
      {
         // Ties visual cues to audio by name: the tutorial ball flashes during SB_6, and Finish is
         // highlighted during SB_11.
         if (e.AudioRecord.Name == "SB_6")
            _tutorialBallToClick.BallGraphic.StartFlashing();

         if (e.AudioRecord.Name == "SB_11")
            NavBar.Highlight(NavBarButton.Finish);
      }

      public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
      {
			if (e.AudioRecord.Name == "SB_6")
            _tutorialBallToClick.BallGraphic.StopFlashing();

         if (e.AudioRecord.Name == "SB_11")
            NavBar.Unhighlight(NavBarButton.Finish);
      }


		#region Tutorial

		private void State2_DownloadAudio()
		{
			// Tutorial voice lines are loaded only when the tutorial actually runs.
			_instruct12 = InitializeAudio("SB_12", audioType: AudioType.Dialog);
			_instruct5 = InitializeAudio("SB_5", audioType: AudioType.Dialog);
			_instruct6 = InitializeAudio("SB_6", audioType: AudioType.Dialog);
			_instruct13 = InitializeAudio("SB_13", audioType: AudioType.Dialog);
			_instruct8 = InitializeAudio("SB_8", audioType: AudioType.Dialog);
			_instruct9 = InitializeAudio("SB_9", audioType: AudioType.Dialog);
			_instruct10 = InitializeAudio("SB_10", audioType: AudioType.Instruction);
			_tutorialSpellAudio = InitializeAudio("tutorial", audioType: AudioType.Instruction);
		} 
		#region State 2 (Tutorial)
		/// <summary>
		/// State 2 Basic tutorial for ball rack and scoring.
		/// </summary>
		[State(2)]
		public void State2()
		{
			switch (StateManager.Interaction)
			{
				case 0: // tutorial
					_inTutorial = true;
					// Moves the index from -1 to 0 for the tutorial. State5 sets it back to -1 so
					// that ShowLetters lands on word 0.
					_currentWordIndex++;
					State2_DownloadAudio();


					break;

				case 1:

					// Runs while the index is 0 and there are no misses, so IsFirstTime is true
					// and the listeners and dashes are set up here.
					State6_Initialize();

					InitializeWord("dad", "atdlsdpe"); // Note: does not use _datas

					// With no shuffle, ball i gets letter i of "atdlsdpe": ball 0 "a", ball 2 "d",
					// ball 5 "d". States 2 to 4 rely on this fixed layout.
					ShowLetters(randomize: false);

					ShowUnderscores();

					// All balls are locked; case 5 unlocks only the one the player is told to
					// click.
					foreach (Basketball b in _bballs)
						b.BallGraphic.Disable();
					
					break;

				case 2:

					StateManager.WaitFor(AudioManager.PlayInstruction(_instruct12, false));

					break;

				case 3:

					StateManager.WaitFor(AudioManager.PlayInstruction(_tutorialSpellAudio,
					                                                        false));
					
					break;

				case 4:
                
					StateManager.WaitFor(AudioManager.PlayInstruction(_instruct5, false));

					break;

				case 5:

					TimeOutManager.Start(15000);

               NavBar.LegacyShow(false, false);

					// The first "d" is ball 2; placing it on dash 0 moves play to state 3.
					_tutorialBallToClick = _bballs.First(b => b.Letter == "d");

               _tutorialBallToClick.BallGraphic.Enable();

					UserInput.Enable();

               AudioManager.PlayInstruction(_instruct6, false);

					break;

				default:

					StateManager.RepeatInteraction();

					break;
			}
		}
		#endregion
		
		#region State 3
		/// <summary>
		/// State 3 Tutorial: the second letter.
		/// </summary>
		[State(3)]
		public void State3()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					
   					_tutorialBallToClick.BallGraphic.Disable();
					
					// The first "a" is ball 0. Only it is enabled, and placing it moves play to
					// state 4.
					_tutorialBallToClick = _bballs.First(b => b.Letter == "a");
					
					_tutorialBallToClick.BallGraphic.Enable();

					UserInput.Enable();

               AudioManager.PlayInstruction(_instruct6, false);

					
					break;

				default:

					StateManager.RepeatInteraction();

					break;
			}
		}
		#endregion


		#region State 4
		/// <summary>
		/// State 4 Tutorial: the third letter.
		/// </summary>
		[State(4)]
		public void State4()
		{
			switch (StateManager.Interaction)
			{
				case 0:

					_tutorialBallToClick.BallGraphic.Disable();

					// Skips the first "d" (ball 2, already placed) to pick the second one, ball 5.
					bool first = true;

					foreach (Basketball ball in _bballs)
					{
						if (ball.Letter != "d") continue;
						
						if (first)
						{
							first = false;
							continue;
						}

						_tutorialBallToClick = ball;
						
						break;
					}

					_tutorialBallToClick.BallGraphic.Enable();

					UserInput.Enable();

               AudioManager.PlayInstruction(_instruct6, false);

					break;

				default:

					StateManager.RepeatInteraction();

					break;
			}
		}
		#endregion
		
		#region State 5
		/// <summary>
		/// State 5 Tutorial: shows a swoosh, a brick and the scoring.
		/// </summary>
		[State(5)]
		public void State5()
		{
			switch (StateManager.Interaction)
			{
				case 0:
                  
					UserInput.Disable();

               TimeOutManager.Stop();

               StateManager.WaitFor(AudioManager.PlayInstruction(_instruct13, false));

					break;

				case 1:

					HideHoop();
					foreach (Basketball ball in _bballs)
					{
						ball.BallGraphic.Visible = false;
						ball.BallGraphic.Disable();
					}
					
					// "dad" has three letters, so this is the three-ball swish that
					// State6_Download always loads on a first-ever run.
					_swish[_currentWordLength].Visible = true;

               StateManager.WaitFor(_swish[_currentWordLength].Play());

					break;

				case 2:

					ShowHoop();

				_swish[_currentWordLength].Visible = false;

               // Shows scoring on the tutorial word: 3 points × 3 letters = 9.
               IncrementScore(_currentWordLength, 3);

					_score.FlashHighlight();

               StateManager.WaitFor(Delay(1000));

					break;

				case 3:
					
               _score.FlashHighlightStop();

					// Stages a wrong answer for the brick demo: ball 1 ("t") takes dash 2 and ball
					// 5 ("d") is hidden, so the dashes read "dat".
					_bballs[1].BallGraphic.Location = _ballOnDashPoints[2];
					_bballs[5].BallGraphic.Visible = false;
               _bballs[0].BallGraphic.Visible = true;
               _bballs[1].BallGraphic.Visible = true;
               _bballs[2].BallGraphic.Visible = true;

               _score.Number = 0;

               StateManager.WaitFor(AudioManager.PlayInstruction(_instruct8, false));

					break;

				case 4:

					HideHoop();

					foreach (Basketball ball in _bballs)
					{
						ball.BallGraphic.Visible = false;
						ball.BallGraphic.Disable();
					}

					break;

				case 5:
					
					_brick.Visible = true;

               StateManager.WaitFor(_brick.Play());

					break;

				case 6:

					ShowHoop();

					_brick.Visible = false;
					
					_bballs[0].BallGraphic.Visible = false;
               _bballs[1].BallGraphic.Visible = false;
               _bballs[2].BallGraphic.Visible = false;
					
					_dashGraphics[0].Visible = false;
               _dashGraphics[1].Visible = false;
               _dashGraphics[2].Visible = false;

               StateManager.WaitFor(AudioManager.PlayInstruction(_instruct9, false));
					
					break;

				case 7:

					break;

				case 8: // end

					// Jumps ahead to interaction 100, where the closing sequence starts.
					StateManager.GoToInteraction(100);
               
               break;

				case 100:

               StateManager.WaitFor(AudioManager.PlaySfx(_endGameBuzzer, 0.5f, false, false));

					break;

				case 101:
					
					StateManager.WaitFor(AudioManager.PlayInstruction(_instruct10, false));
					
					break;

				case 102:

					// Returns the index to -1 so ShowLetters' increment starts the real game at
					// word 0.
					_currentWordIndex--;
               _score.Number = 0;

					// Replaces the tutorial balls with new ones. The new balls have no letter text
					// yet, and the next State6_Initialize attaches listeners to them because
					// IsFirstTime is still true.
					foreach (Basketball ball in _bballs)
						ball.Dispose();

					_bballs = null;

					InitializeBasketballs();

					break;

				case 103:

					StateManager.GoToState(ShowLettersState);

					break;

				default:

					StateManager.RepeatInteraction();

					break;
			}
		}
		#endregion

		#endregion
	}
}
