/*
 * Runs a card game in which the player hears a target word and picks it from three cards,
 * alongside a displayed word part. Each numbered state method is a switch over
 * StateManager.Interaction, and the states run in this order: loading and the intro, a first demo
 * whose cards are explained one by one, a second demo where only the target card is live, a scored
 * round, a redo round over missed questions, a reward video and a score board. Card presses reach
 * Base_Pressed or Base_Clicked, and both call DetermineStateForAnswer, which picks the next state
 * from the one the press arrived in. Every change of question goes through State100. Before
 * entering it, the caller must set _nextQuestion, _stateToGoTo and _interactionToGoTo; State100
 * then flips between the blue and red card sets and returns to that state and interaction.
 * ScoreQuestion collects mastery responses, and OnLetsGoButton hands them on.
 */
using System;
using System.Collections.Generic;
using SelvoVel.Framework;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Sprites;
using ValneRex.Static;
using Manager = ValneRex.Manager;
using TextAlignment = QuaviTix.TextAlignment;

namespace SelvoVel.FireBall
{
    using Sprites = ValneRex.Sprites;

    /// <summary>
    /// Cards and words are linked through Vars. ShowQuestion stores "word" and "wordAudio" on each
    /// card, "isCorrect" on each word, and "parentCard" on the target word. The press handlers and
    /// several states read these back, so a card must have received a question from ShowQuestion
    /// before it can be pressed.
    /// </summary>
    [ProductFeature(Product.Level1)]
    [ActivityVisibility(ReleaseLevel.Development, ReleaseVisibility.InternalOnly)]
    public class FireBall : Activity
    {
		// font size is hard coded because in flash, font size limited textfield to just 4 lines.  If we reduce font size, the
		// textfield grows to accommodate more lines and I thought this would be better
		private new const int FONT_SIZE = 44;
		private const int WORDPART_FONT_SIZE = 48;

		/// <summary>
		/// Passed to each EnableUserInput call that opens a question or demo card for answering.
		/// </summary>
		private const int TIMEOUT_TIME = 6000;

		// z-indexes
		// these seemed to work nicely
		private const int CARD_ZINDEX = 5;
		/// <summary>
		/// The glove sits one level under the cards. Words and home plates at 7 draw over the cards
		/// at 5, and score board texts and plates at 8 draw over the board at 7. The reward videos
		/// use 999 elsewhere to cover everything.
		/// </summary>
		private const int GLOVE_ZINDEX = 4;
		private const int QUESTION_ZINDEX = 7;
		private const int HOME_PLATES_ZINDEX = 7;
		private const int BACKGROUND_ZINDEX = 1;
		private const int SCOREBOARD_ZINDEX = 7;
		private const int SCOREBOARD_TEXT_ZINDEX = 8;

		/// <summary>
		/// Serves both as the length of each half of a card flip and as the delay before the second
		/// half starts, so a whole flip takes twice this value. The glove and card slide-ins in the
		/// first demo use it too.
		/// </summary>
		private const int CARD_FLIP_TIME = 300;

		#region ACTIVITY STATE CONSTANTS

        /// <summary>
        /// These are the state numbers registered through the State attribute. A few are also
        /// passed where an interaction number is expected: REDO_INCORRECT (12) and SCOREBOARD_STATE
        /// (16) name interactions inside State2, and CORRECT_STATE (10) is the two-digit threshold
        /// for the score board clock.
        /// </summary>
        protected const int INTRO_STATE = 1;
        protected const int DEMO_1_STATE = 2;
        protected const int DEMO_1_INCORRECT_STATE = 3;
        protected const int DEMO_1_CORRECT_STATE = 4;
        protected const int DEMO_1_REWARD_STATE = 5;
        protected const int DEMO_2_STATE = 6;
        protected const int DEMO_2_CORRECT = 7;
        protected const int CLICK_WORD_STATE = 8;
        protected const int INCORRECT_STATE = 9;
        protected const int CORRECT_STATE = 10;
        protected const int REDO_STATE = 11;
        protected const int REDO_INCORRECT = 12;
        protected const int REDO_CORRECT = 13;
        protected const int REDO_BASE_AWARDED_STATE = 14;
        protected const int REWARD_STATE = 15;
        protected const int SCOREBOARD_STATE = 16;
        /// <summary>
        /// This state is not part of the linear sequence. It is entered from several states and
        /// returns to whichever one asked for it.
        /// </summary>
        protected const int CARDS_FLIP_STATE = 100;

		#endregion

        #region FIELDS

		// data
		private readonly FireBallData _fireBallData;
		
		// images
		private Sprites.IGraphic _background;
		private Sprites.IGraphic _glove;
		private Sprites.IGraphic _scoreBoard;
	    /// <summary>
	    /// Each colour has three cards, indexed like _cardLocations. Only one colour is visible and
	    /// live at a time; the other is hidden or collapsed to zero height.
	    /// </summary>
	    private List<Sprites.IGraphic> _blueCards;
        private List<Sprites.IGraphic> _redCards;
		/// <summary>
		/// The nine home plates on the play screen each light up for a correct answer.
		/// _scoreBoardPlates is a separate set of nine, drawn smaller on the score board.
		/// </summary>
		private List<Sprites.IGraphic> _homePlates;
		private List<Sprites.IGraphic> _scoreBoardPlates;

		// audio
		private List<Sprites.IAudio> _feedBack;
        /// <summary>
        /// Keyed by instruction number. Only numbers listed in _instructionAudio are loaded, so any
        /// key read elsewhere must be in that list or the dictionary lookup throws.
        /// </summary>
        private Dictionary<uint, Sprites.IAudio> _instructions;
	    private Sprites.IAudio _incorrectFeedBack;
        private Sprites.IAudio _fbMoveonVinny;
		private Sprites.IAudio _correctSfx;
		private Sprites.IAudio _incorrectSfx;
        private Sprites.IAudio _clearPlatesSfx;
        private Sprites.IAudio _backgroundSounds;
        private Sprites.IAudio _cardFlipSfx;
        private Sprites.IAudio _wordPartAudio;

		// videos
		private Sprites.IVideo _introAnimation;
		private Sprites.IVideo _rewardAnim;
		
		// stuff
		private int _stateToGoTo;
		private int _interactionToGoTo;
		/// <summary>
		/// Zero on the first run. OnPlayAgainButton increments it, and once it is at least 1,
		/// State8 and State16 skip the first-run instructions and the one-time event wiring.
		/// </summary>
		private int _timesThrough;
		private int _demoTotalCorrect;
		/// <summary>
		/// Index into _demoQuestions. In the first demo it stays at 0 for the walked-through
		/// question, and State2 increments it before each question the player can answer.
		/// </summary>
		private int _currentDemoQuestionNum;
		/// <summary>
		/// Index into _questions. In the redo round _questions is the missed list, so this index
		/// and ScoreQuestion both address missed questions there.
		/// </summary>
		private int _currentQuestionNum;
		/// <summary>
		/// Counts first-attempt correct answers, plus one extra awarded in State14 after a redo
		/// round. It chooses which home plate lights, which reward video plays and how many numbers
		/// the score board shows.
		/// </summary>
		private int _totalCorrect;
		/// <summary>
		/// Gate read by WordPart_startFunct: the word part text lights up when its audio starts
		/// only while this is true.
		/// </summary>
		private bool _highlightWordPart;
		private bool _scoreAll;
        /// <summary>
        /// The word part from the data. It also builds the audio asset name and marks that part
        /// inside the target word during the demo explanations.
        /// </summary>
        private string _wordPartString;


        // texts text texts
        private Sprites.IText _wordPartText;
        private Sprites.IText _textToHighlight;
        /// <summary>
        /// The four digits of the score board clock: minute tens, minute units, second tens and
        /// second units. They are recreated on every ShowScoreBoardInterface call.
        /// </summary>
        private Sprites.IText _minuteFirstBox;
        private Sprites.IText _minuteSecondBox;
        private Sprites.IText _secondFirstBox;
        private Sprites.IText _secondSecondBox;

        // questions n stuff
        private FireBallQuestion _currentQuestion;
		/// <summary>
		/// The question that State100 will show next. It becomes _currentQuestion only after the
		/// flip.
		/// </summary>
		private FireBallQuestion _nextQuestion;
		private List<FireBallQuestion> _questions;
		private List<FireBallQuestion> _demoQuestions;
		/// <summary>
		/// First-attempt misses collected by State9. The redo round replaces _questions with this
		/// same list.
		/// </summary>
		private List<FireBallQuestion> _missedQuestions;

		// tracking variables
		private Sprites.IGraphic _selectedCard;
		private Sprites.IGraphic _cardToHighlight;
		/// <summary>
		/// _start is set when the first scored question is asked and _finish when the reward
		/// begins. Their difference is the time shown on the score board.
		/// </summary>
		private DateTime _start;
		private DateTime _finish;
		/// <summary>
		/// Keyed by "wba_" plus the target word text. State8 builds it with every skill Mastered,
		/// State11 sets missed words to false, and play again clears it.
		/// </summary>
		private Dictionary<string, ActivityMasteryData> _masteryScoresData;
		private List<int> _scoredDatasets; // dataset is same as lesson (not phase)
		/// <summary>
		/// Built once in State8 with zeroed counters and kept across replays.
		/// </summary>
		private Dictionary<string, ActivityPercentageData> _percentageData;

		// we use this to track base numbers
		private List<Sprites.IText> _baseNums;
		#endregion

		#region FIELD INITIALIZATION
		
		/// <summary>
		/// At the start of the first demo, the glove slides from the off-screen point to the
		/// on-screen one.
		/// </summary>
		private readonly Point _gloveOffScreen = new Point(-800, -600);
		private readonly Point _gloveOnScreen  = new Point(-12, -4);

		/// <summary>
		/// Blue cards start here in the first demo and slide to _cardLocations. That array holds
		/// the positions of the three card slots, in order of increasing y.
		/// </summary>
		private readonly Point _cardOffscreen = new Point(850, 212);
		private readonly Point[] _cardLocations = new[]
		{
			new Point(276, 75),
			new Point(276, 202),
			new Point(276, 329)
		};

		private readonly Color _questionTextColor = Colors.White;

		/// <summary>
		/// State2 centres the word part text's RegPoint, so this point is where the text's centre
		/// lands.
		/// </summary>
		private readonly Point _wordpartLocation = new Point(152, 296);
        #endregion

        /// <summary>
        /// True until the first demo opens for input. The plate-flash handlers on instructions 22
        /// and 5 act only while it holds.
        /// </summary>
        bool _firstTime = true;

        /// <summary>
        /// Instruction numbers in this list load as AudioType.Music; the rest of _instructionAudio
        /// load as AudioType.Vinny.
        /// </summary>
        readonly List<uint> _lOneAudios = new List<uint>(new uint[] { 1, 2, 22, 23, 3, 30, 32, 34, 35, 38, 39, 40, 41, 5, 6 });

        // audios we actually load inside the code
        readonly List<uint> _instructionAudio =
            new List<uint>(new uint[]
                           { 1, 2, 3, 5, 6, 8, 9, 10, 16, 19, 20, 21, 22, 23, 24, 29, 30, 31, 32, 33, 34, 35, 36, 37, 38, 39, 40, 41 });

        /// <summary>
		/// Instantiates Fire Ball and assigns all associated data
		/// </summary>
		public FireBall(ActivityDependencies dependencies) : base(dependencies)
		{
			// FireBallData receives the data set, factories and media set here. Questions, demo
			// sets and the word part are requested from it later, in State1, State5 and State8.
			var dataProvider = new FireBallDataProvider(dependencies.DynamicDataProvider);
			_fireBallData = new FireBallData(DataSet, dataProvider, Factory.AudioFactory, Factory.TextFactory, this.MediaSet);
		}

		/// <summary>
		/// Returns if the layout currently being shown is the blue or red layout
		/// </summary>
		private bool _showingBlueCards
		{
            // Height is checked as well as Visible because a flip shrinks the outgoing cards to
            // zero height without hiding them, so Visible alone would still report the old set
            // until ShowQuestion hides it. Blue card 0 stands for the whole set, and an unbuilt or
            // empty list reads as red.
            get
            {
                if (_blueCards != null && _blueCards.Count > 0)
                    return _blueCards[0].Visible && _blueCards[0].Height > 0;
                else
                    return false;
            }
		}

		/// <summary>
		/// These protected accessors return the live fields themselves, not copies, so a caller
		/// that changes the returned lists or dictionary changes the activity's state.
		/// </summary>
		protected FireBallQuestion CurrentQuestion
		{
			get { return _currentQuestion; }
		}

		protected bool ShowingBlueCards
		{
			get { return _showingBlueCards; }
		}

		protected List<Sprites.IGraphic> BlueCards
		{
			get { return _blueCards; }
		}

		protected List<Sprites.IGraphic> RedCards
		{
			get { return _redCards; }
		}

		protected List<int> Test_scoredDatasets
		{
			get { return _scoredDatasets; }
		}

		protected bool Test_scoreAll
		{
			get { return _scoreAll; }
		}

		protected Dictionary<string, ActivityMasteryData> Test_masteryScoresData
		{
			get { return _masteryScoresData; }
		}

		#region states

		#region State1 Initialize

		/// <summary>
		/// Interaction 0 loads data and builds every sprite and clip, 1 and 2 prepare and play the
		/// intro animation, and 3 wires the card presses and creates the word part. Interaction 5
		/// then hands over to the first demo.
		/// </summary>
		[State(INTRO_STATE)]
		public void State1()
		{
			switch (StateManager.Interaction)
			{
				case 0: // load stuff from the server or from the disk and initialize objects
					
					// The scored questions are fetched here and again in State8. State8 reads this
					// first list when it builds the percentage skills, before reloading.
					_questions = _fireBallData.GetQuestions();
					for (int i = 0; i < _questions.Count; i++)
						StateManager.WaitFor(_questions[i].Download());

					_demoQuestions = _fireBallData.GetFirstDemoSetQuestions();
					for (int i = 0; i < _demoQuestions.Count; i++)
						StateManager.WaitFor(_demoQuestions[i].Download());

					// OnLetsGoButton submits mastery data only when DataSet is in this list or
					// _scoreAll is true.
					_scoredDatasets = new List<int>(new[] {32, 34, 36, 38, 40, 42, 44, 46, 48, 50, 52, 54});

				    _scoreAll = false;
					_demoTotalCorrect = 0;

					_scoreBoard = InitializeGraphic("FB_Scoreboard");

					_background = InitializeGraphic("FB_background");
					_glove = InitializeGraphic("FB_glove");

					// Each card gets its own glow sprite as its HighlightSprite. ShowCardInterface
					// and ShowQuestion position each glow relative to its card.
					_blueCards = new List<Sprites.IGraphic>();
					for (int i = 0; i < 3; i++)
					{
						_blueCards.Add(InitializeGraphic("FB_cards_blue"));
						_blueCards[i].HighlightSprite = InitializeGraphic("FB_cards_blue_glow");
					}

					_redCards = new List<Sprites.IGraphic>();
					for (int i = 0; i < 3; i++)
					{
						_redCards.Add(InitializeGraphic("FB_cards_red"));
						_redCards[i].HighlightSprite = InitializeGraphic("FB_cards_red_glow");
					}

					// Home plates and score board plates are two separate sets of nine. Each dim
					// graphic carries a lit one as its highlight.
					_homePlates = new List<Sprites.IGraphic>();
					for (int i = 0; i < 9; i++)
					{
						_homePlates.Add(InitializeGraphic("FB_homeplate_dim"));
						_homePlates[i].HighlightSprite = InitializeGraphic("FB_homeplate", _homePlates[i]);
					}

					_scoreBoardPlates = new List<Sprites.IGraphic>();
					for (int i = 0; i < 9; i++)
					{
						_scoreBoardPlates.Add(InitializeGraphic("FB_homeplate_dim"));
						_scoreBoardPlates[i].HighlightSprite = InitializeGraphic("FB_homeplate", _scoreBoardPlates[i]);
					}

					_cardFlipSfx = InitializeAudio("FB_CardFlip_Sfx", AudioType.Sfx);
                    _backgroundSounds = InitializeAudio("FB_BG_ambient_sfx", AudioType.Sfx);
                    _incorrectSfx = InitializeAudio("FB_incorrect_sfx", AudioType.Sfx);
					_correctSfx = InitializeAudio("FB_correct_sfx", AudioType.Sfx);
					_incorrectFeedBack = InitializeAudio("FB_notright_vinny", AudioType.Vinny);
					_fbMoveonVinny = InitializeAudio("FB_moveon_vinny", AudioType.Vinny);
                    _clearPlatesSfx = InitializeAudio("FB_BaseClear_sfx", AudioType.Sfx);

					// Three correct-feedback clips, indexed 0 to 2, from which PlayFeedback picks
					// one at random.
					_feedBack = new List<Sprites.IAudio>();
					for (int i = 0; i < 3; i++)
						_feedBack.Add(InitializeAudio("FB_feedb" + (i+1) + "_vinny", AudioType.Music));

					_instructions = new Dictionary<uint, Sprites.IAudio>();
					// Only numbers from 1 to 41 that appear in _instructionAudio get an entry. For
					// example, 4 is not listed, so _instructions[4] does not exist, while 22 is in
					// both lists and loads as Music from "FB_22_vinny".
					for (uint i = 1; i <= 41; i++)
					{
                        if (_instructionAudio.Contains(i))
						{
							var type = _lOneAudios.Contains(i) ? AudioType.Music : AudioType.Vinny;
							_instructions.Add(i, InitializeAudio("FB_" + i + "_vinny", type));
						}
					}


					break; // state1 interaction 0
				case 1:

					_introAnimation = InitializeVideo("FB_intro_anim");
					break; // state1 interaction 1

				case 2: // play the intro animation

					// The score board plates are sized to 43 by 19 here. ShowScoreBoardInterface
					// later sets their RegPoint to (21.5, 8.5), the centre of that size.
					_introAnimation.Resize(800, 600);
					_introAnimation.Location = new Point(0, 0);
					StateManager.WaitFor(_introAnimation.Play());

					for (int i = 0; i < 9; i++)
					{
						_scoreBoardPlates[i].Resize(43, 19);
						_scoreBoardPlates[i].HighlightSprite.Resize(43, 19);
					}
					break; // state1 interaction 2

				case 3: // hook up the cards and load the word part

					// Blue cards report presses to Base_Pressed and red cards to Base_Clicked,
					// which also highlights the picked word. Both handlers end in
					// DetermineStateForAnswer.
					foreach (var card in _blueCards)
						card.Pressed += Base_Pressed;
					foreach (var card in _redCards)
						card.Pressed += Base_Clicked;

					// The intro was waited on in the previous interaction, so it is stopped,
					// hidden and disposed here.
					_introAnimation.Stop();
					_introAnimation.Visible = false;
					_introAnimation.Dispose();

					// The word part is displayed with a leading hyphen, and its audio name is
					// built from the same string. For example, a word part "ing" gives the text
					// "-ing" and the clip "WBA_wordpart_ing_vinny".
					_wordPartString = _fireBallData.GetWordPart();
					_wordPartText = InitializeText("-" + _wordPartString);
					_wordPartText.FontSize = WORDPART_FONT_SIZE;
					_wordPartAudio = InitializeAudio("WBA_wordpart_" + _wordPartString + "_vinny", AudioType.Vinny);
					// These handlers tie the word part highlight to its audio: the start handler
					// lights it only while _highlightWordPart is set, and the stop handler always
					// clears it.
					_wordPartAudio.Started += WordPart_startFunct;
					_wordPartAudio.Stopped += WordPart_stopFunct;
					_wordPartText.FontSize = WORDPART_FONT_SIZE;
					_wordPartText.Visible = true;
					break; // state1 interaction 3

				case 4:
					break; // state1 interaction 4

				case 5:

					StateManager.GoToState(DEMO_1_STATE);
					break; // state1 interaction 5

				default:

					StateManager.RepeatInteraction();
					break; // default
			}
		}

		#endregion

		#region State2 Intro

		/// <summary>
		/// instructions about fireball game and a one card practice with the player
		/// </summary>
		[State(DEMO_1_STATE)]
		public void State2()
		{
			// First demo. The glove and blue cards slide in, and the word part and the question at
			// index 0 are explained card by card. State100 then flips to question 1 for the player
			// to answer. After each demo answer, State3 or State4 returns here at interaction 12
			// if another demo question remains.
			switch (StateManager.Interaction)
			{
				case 0: // start background sounds and set up the card interface

					AudioManager.PlaySfx(_backgroundSounds, 1.0f, true, false);
                    // Centring the RegPoint makes _wordpartLocation the text's centre.
                    _wordPartText.RegPoint = new Point(_wordPartText.Width / 2, _wordPartText.Height / 2);
                    _wordPartText.Location = _wordpartLocation;
                    _wordPartText.ZIndex = QUESTION_ZINDEX;
                    _wordPartText.SetColor(Colors.White);
					// ShowCardInterface hides the blue cards and collapses the red ones. The loop
					// below makes the blue cards visible again, parked off screen so they can
					// slide in.
					ShowCardInterface();
					ShowPlates(3);
				    _currentQuestion = _demoQuestions[_currentDemoQuestionNum];
				    SetupQuestion(_currentQuestion);
				    // These handlers flash the first home plate from the start of instruction 22
				    // until instruction 5 stops; both play in the sequence at interaction 11.
				    // Because _firstTime turns false at interaction 18, later plays of these clips
				    // leave the plate alone.
				    _instructions[22].Started += (s, e) =>
                        {
                            if (_firstTime)
                                _homePlates[0].StartFlashing();
                        };
                    _instructions[5].Stopped += (s, e) =>
                        {
                            if (_firstTime)
                                _homePlates[0].StopFlashing();
                        };
					_glove.Location = _gloveOffScreen;
					_glove.ZIndex = GLOVE_ZINDEX;
					for (int i = 0; i < _blueCards.Count; i++)
					{
						_blueCards[i].Location = _cardOffscreen;
						_blueCards[i].ZIndex = CARD_ZINDEX;
						_blueCards[i].Visible = true;
					}

					StateManager.WaitFor(_glove.MoveTo(_gloveOnScreen, CARD_FLIP_TIME));
					break; // State2 interaction 0

				case 1: // move the cards in

					_glove.Location = _gloveOnScreen;

					for (int i = 0; i < _blueCards.Count; i++)
						StateManager.WaitFor(_blueCards[i].MoveTo(_cardLocations[i], CARD_FLIP_TIME));

                    break; // state 2 interaction 1

				case 2: // show word part and question

                    _wordPartText.Visible = true;
					// ShowQuestion puts the target and distractors on random cards, so which card
					// holds which word changes between runs.
					ShowQuestion(_currentQuestion, _showingBlueCards);
					break; // state 2 interaction 2

                case 3:

                    // While this is true, the word part text lights up each time _wordPartAudio
                    // starts within the sequences below.
                    _highlightWordPart = true;
                    StateManager.WaitFor(AudioManager.Play(InitializeAudioSequence(_instructions[1], _wordPartAudio)));
                    break; // state 2 interaction 3

                case 4:

                    StateManager.WaitFor(AudioManager.Play(InitializeAudioSequence(_instructions[2], _wordPartAudio, _instructions[3])));
                    break; // state2 interaction 4

				case 5: // discuss three possible answers
					_highlightWordPart = false;
					// The three cards are introduced in slot order. Each is highlighted with its
					// word while that word's audio plays, with a pause before the next.
					StateManager.WaitFor(AudioManager.Play((Sprites.IAudio)_blueCards[0].Vars["wordAudio"]));
					_blueCards[0].Highlight();
					_textToHighlight = (Sprites.IText)_blueCards[0].Vars["word"];
					_textToHighlight.Highlight();
					break; // State2 interaction 5
				
				case 6:
					StateManager.WaitFor(Delay(1000));
					break; // state2 interaction 6

				case 7: // unhighlight first card
					_blueCards[0].Unhighlight();
					_textToHighlight.Unhighlight();
					StateManager.WaitFor(AudioManager.Play((Sprites.IAudio)_blueCards[1].Vars["wordAudio"]));
					_blueCards[1].Highlight();
					_textToHighlight = (Sprites.IText)_blueCards[1].Vars["word"];
					_textToHighlight.Highlight();
					break; // state2 interaction 7

				case 8:
					StateManager.WaitFor(Delay(1000));
					break; // state2 interaction 8

				case 9: // unhighlight second card
					_blueCards[1].Unhighlight();
					_textToHighlight.Unhighlight();
					StateManager.WaitFor(AudioManager.Play((Sprites.IAudio)_blueCards[2].Vars["wordAudio"]));
					_blueCards[2].Highlight();
					_textToHighlight = (Sprites.IText)_blueCards[2].Vars["word"];
					_textToHighlight.Highlight();
					break; // state2 interaction 9

				case 10:
					StateManager.WaitFor(Delay(1000));
					break; // state2 interaction 10

				case 11: // unhighlight third card
					_blueCards[2].Unhighlight();
					_textToHighlight.Unhighlight();
					StateManager.WaitFor(AudioManager.PlayInstruction(InitializeAudioSequence(_instructions[22], _instructions[5], _instructions[23])));
					break; // state2 interaction 11

                case 12:
                    StateManager.WaitFor(AudioManager.Play(_wordPartAudio));
                    break; // state2 interaction 12

                case 13: // determine last state

                    // Moves from the walked-through question 0 to question 1. SetupQuestion styles
                    // it before State100 shows it. On later visits through interaction 12, this
                    // moves on to question 2, and so on.
                    _currentDemoQuestionNum++;
                    _nextQuestion = _demoQuestions[_currentDemoQuestionNum];
                    SetupQuestion(_nextQuestion);
	
                    _stateToGoTo = StateManager.State;
                    // SCOREBOARD_STATE holds 16 and is used here only as the interaction to return
                    // to. Interaction 16 of this state is empty, so flow continues into 17.
                    _interactionToGoTo = SCOREBOARD_STATE;
	                StateManager.GoToState(CARDS_FLIP_STATE);
	                break; // state2 interaction 13

				case SCOREBOARD_STATE:
					break; // state2 interaction 16

				case 17:
					// Enables whichever colour is now showing; after the first flip this is the
					// red set.
					foreach (var card in _showingBlueCards ? _blueCards : _redCards)
						card.Enable();

                    AudioManager.SetLastInstruction(InitializeAudioSequence(_instructions[31], _wordPartAudio));
                    break; // state2 interaction 17

				case 18:

					_firstTime = false;
					EnableUserInput(TIMEOUT_TIME);
					break;

				default:

					StateManager.RepeatInteraction();
					break; // default
			}
		}

		#endregion

		#region State3 Incorrect

		/// <summary>
		/// feedback and discussion after incorrect answer
		/// </summary>
		[State(DEMO_1_INCORRECT_STATE)]
		public void State3()
		{
			// Wrong pick in the first demo. After the feedback, the target word's card is lit and
			// the word part is marked inside the target word while it is explained. Play then
			// returns to State2 for the next demo question, or goes to the reward after the last
			// one.
			switch (StateManager.Interaction)
			{
				case 0:
					DisableUserInput();
                    break; // state3 interaction 0

                case 1: // incorrect feedback

					PlayFeedback(false);
					break; // state3 interaction 1

				case 2: // scribble correct word

					StateManager.WaitFor(AudioManager.Play(_currentQuestion.TargetWordAudio));
					_cardToHighlight = (Sprites.IGraphic) _currentQuestion.TargetWord.Vars["parentCard"];
					_cardToHighlight.Highlight();
					break; // state3 interaction 2

                case 3:

                    _highlightWordPart = true;
                    _wordPartText.Highlight();
                    _currentQuestion.TargetWord.Unhighlight();
                    _currentQuestion.TargetWord.HighlightText(_wordPartString, 1, true);
                    StateManager.WaitFor(AudioManager.Play(InitializeAudioSequence(_instructions[6], _wordPartAudio)));
                    break; // state3 interaction 3
                
                case 4: // unhighlight the incorrect base

                    _currentQuestion.TargetWord.UnHighlightText(_wordPartString, 1);
                    _highlightWordPart = false;
					_wordPartText.Unhighlight();
					_cardToHighlight.Unhighlight();
				
					// Instruction 24 plays only when another demo question follows. For example,
					// with three demo questions and index 1 current, 2 is less than 3, so it
					// plays.
					if (_currentDemoQuestionNum + 1 < _demoQuestions.Count)
						StateManager.WaitFor(AudioManager.Play(_instructions[24]));
					break; // state3 interaction 4

				case 5:

                    // REDO_INCORRECT holds 12 and names interaction 12 of State2 here, which
                    // replays the word part and flips to the next demo question.
                    if (_currentDemoQuestionNum + 1 < _demoQuestions.Count)
	                    StateManager.GoToState(DEMO_1_STATE, REDO_INCORRECT);
	                else
		                StateManager.GoToState(DEMO_1_REWARD_STATE);
                    break; // state3 interaction 5

				default:

					StateManager.RepeatInteraction();
					break; // default
			}
		}

		#endregion

		#region State4 Correct

		/// <summary>
		/// feedback and discussion after correct answer
		/// </summary>
		[State(DEMO_1_CORRECT_STATE)]
		public void State4()
		{
			// Correct pick in the first demo. It mirrors State3, but also lights a home plate and
			// counts the answer toward the demo reward.
			switch (StateManager.Interaction)
			{
				case 0:
					DisableUserInput();
                    break; // state4 interaction 0

                case 1: // correct feedback

					PlayFeedback(true);
					break; // state4 interaction 1

				case 2: // play wordSound of correct answer

					StateManager.WaitFor(AudioManager.Play(_currentQuestion.TargetWordAudio));
					_cardToHighlight = (Sprites.IGraphic)_currentQuestion.TargetWord.Vars["parentCard"];
					_cardToHighlight.Highlight();
					break; // state4 interaction 2
					
				case 3:

                    _highlightWordPart = true;
                    _wordPartText.Highlight();
                    _currentQuestion.TargetWord.Unhighlight();
                    _currentQuestion.TargetWord.HighlightText(_wordPartString, 1, true);
                    StateManager.WaitFor(AudioManager.Play(InitializeAudioSequence(_instructions[6], _wordPartAudio)));
                    break; // state4 interaction 3

                case 4: // unhighlight base

                    _currentQuestion.TargetWord.UnHighlightText(_wordPartString, 1);
                    _highlightWordPart = false;
					_wordPartText.Unhighlight();
					_cardToHighlight.Unhighlight();
					break; // state4 interaction 4

				case 5:

					// _currentDemoQuestionNum is at least 1 here, because State2 increments it
					// before any demo question can be answered. Question 1 therefore lights plate
					// 0, and question 2 lights plate 1.
					_homePlates[_currentDemoQuestionNum - 1].Highlight();
					_demoTotalCorrect++;
					break; // state4 interaction 5

				case 6: // move on

					if (_currentDemoQuestionNum + 1 < _demoQuestions.Count)
						StateManager.WaitFor(AudioManager.Play(_instructions[24]));
					break; // state4 interaction 6

				case 7:
					if (_currentDemoQuestionNum + 1 < _demoQuestions.Count)
						StateManager.GoToState(DEMO_1_STATE, REDO_INCORRECT);
					else
						StateManager.GoToState(DEMO_1_REWARD_STATE);
					break; // state4 interaction 7

				default:

					StateManager.RepeatInteraction();
					break; // default
			}
		}

		#endregion

		#region State5 reward
		
		[State(DEMO_1_REWARD_STATE)]
		public void State5()
		{
			// Plays a reward video for the first demo, loads the second demo set, and flips to its
			// first question before handing over to State6.
			switch (StateManager.Interaction)
			{
				case 0:

					AudioManager.InterruptSfxChannel();
					DisableUserInput(true);
					break; // state5 interaction 0

				case 1:

					// With three demo questions, two correct answers reach count minus one and
					// choose rewardVideo1; fewer choose rewardVideo2.
					if (_demoTotalCorrect >= _demoQuestions.Count - 1)
						_rewardAnim = InitializeVideo("rewardVideo1");
					else
						_rewardAnim = InitializeVideo("rewardVideo2");
					break; // state5 interaction 1

				case 2:

					_rewardAnim.Location = new Point(0, 0);
					// A ZIndex of 999 keeps the video above every other sprite.
					_rewardAnim.ZIndex = 999;
					_rewardAnim.Visible = true;

					StateManager.WaitFor(_rewardAnim.Play());
					break; // state5 interaction 2

				case 3:

					_rewardAnim.Location = SpriteConstants.OffscreenLocation;
					_rewardAnim.Dispose();
					_rewardAnim = null;
                    // Interactions 4 to 19 have no case, so the jump goes straight to 20.
                    StateManager.GoToInteraction(20);
                    break; // state5 interaction 3

				case 20:

					AudioManager.PlaySfx(_backgroundSounds, 1.0f, true, false);
					// ShowPlates(0) hides every home plate for the second demo.
					ShowPlates(0);
					_demoQuestions = _fireBallData.GetSecondDemoSetQuestions();
					for (int i = 0; i < _demoQuestions.Count; i++)
						StateManager.WaitFor(_demoQuestions[i].Download());
                    
					_demoTotalCorrect = 0;
                    // Unlike the first set, index 0 of the second set is the question the player
                    // answers.
                    _currentDemoQuestionNum = 0;
                    _nextQuestion = _demoQuestions[_currentDemoQuestionNum];
                    SetupQuestion(_nextQuestion);
                    break; // state5 interaction 20

				case 21:

                    _stateToGoTo = StateManager.State;
                    _interactionToGoTo = 24;   // Just skip the rest and show the final question - 24
					StateManager.GoToState(CARDS_FLIP_STATE);
					break; // state5 interaction 21

				case 24: // final question intro

					break; // state5 interaction 24

				case 25:
					StateManager.GoToState(DEMO_2_STATE);
					break;
				default:

					StateManager.RepeatInteraction();
					break; // default
			}
		}

		#endregion

		#region State6 Second Demo

		/// <summary>
		/// final question, red card layout, distractorWords at end, explain targetWord, let user click to select it
		/// </summary>
		[State(DEMO_2_STATE)]
		public void State6()
		{
			// Second demo. Every card is disabled while the word part and target word are
			// explained. Then only the target card is enabled and flashing, so the single live
			// choice is the correct one.
			switch (StateManager.Interaction)
			{
				case 0: // disable question
					
					DisableCurrentQuestion();
					break; // state6 interaction 0

				case 1:

                    StateManager.WaitFor(AudioManager.Play(_instructions[34]));
                    break; // state6 interaction 1

				case 2: // highlight and play the word part

                    _wordPartText.Highlight();
                    StateManager.WaitFor(AudioManager.Play(_wordPartAudio));
					break; // state6 interaction 2

				case 3:
                    _wordPartText.Unhighlight();
                    break; // state6 interaction 3

				case 4: // vinny instruction and action to point out the target word
                    // Cached here for interaction 8 and for State7, which stops the flashing and
                    // disables the card again.
                    _cardToHighlight = (Sprites.IGraphic) _currentQuestion.TargetWord.Vars["parentCard"];
				    // These handlers light the Listen button for as long as instruction 41 plays.
				    // OnListenButton replays the target word in this state.
				    _instructions[41].Started += _audio_startFunct_support;
				    _instructions[41].Stopped += _audio_stopFunct_support;

                    break; // state 6 interaction 4

				case 5:
				    StateManager.WaitFor(AudioManager.PlayInstruction(InitializeAudioSequence(_instructions[35], _instructions[41])));
					NavBar.LegacyShow(false);
					break; // state 6 interaction 5
                
                case 6:
                    StateManager.WaitFor(Delay(250));
                    break; // state6 interaction 6
                
                case 7: // vinny instruction, ask them to click target word
					StateManager.WaitFor(AudioManager.PlayInstruction(InitializeAudioSequence(_instructions[9], _currentQuestion.TargetWordAudio)));
					break; // state6 interaction 7

				case 8:
					// The stored sequence repeats the whole explanation, followed by the target
					// word.
					AudioManager.SetLastInstruction(InitializeAudioSequence(_instructions[35], _instructions[41], _instructions[9], _currentQuestion.TargetWordAudio));
					_cardToHighlight.StartFlashing();
					_cardToHighlight.Enable();
					EnableUserInput(TIMEOUT_TIME);
					break; // state 6 interaction 8

				default:

					StateManager.RepeatInteraction();
					break; // default
			}
		}

		#endregion

		#region State7 Correct

		/// <summary>
		/// student selects correct answer on second question
		/// </summary>
		[State(DEMO_2_CORRECT)]
		public void State7()
		{
			// After the correct pick, the flashing target is switched off and the scored round
			// begins at State8 interaction 0.
			switch (StateManager.Interaction)
			{
				case 0:

					DisableUserInput();
					PlayFeedback(true);
					break; // state7 interaction 0

				case 1: // return to state 8

					_cardToHighlight.Disable();
					_cardToHighlight.StopFlashing();
					_currentQuestion.TargetWord.StopFlashing();
					StateManager.GoToState(CLICK_WORD_STATE);
					break; // State 7 interaction 1

				default:

					StateManager.RepeatInteraction();
					break; // default
			}
		}

		#endregion

		#region State8 Initialize Real Activity

        /// <summary>
        /// repetitions, red card layout
        /// </summary>
        [State(CLICK_WORD_STATE)]
        public void State8()
        {
            // Scored round. Interaction 0 resets the round data and fetches questions, and 1 picks
            // the next question and flips to it. Interactions 6 to 9 explain the round, but only
            // for question 0 on the first run. Interaction 10 asks for the target word, and 11
            // opens input. State9 and State10 return to interaction 1 for each following question.
            switch (StateManager.Interaction)
            {
                case 0: // get stuff together

                    // Built only once, from the _questions loaded in State1, because it runs
                    // before the reload below. Play again does not reset it.
                    if (_percentageData == null)
                    {
                        _percentageData = GetPercentageSkills();
                    }
                    // On replays all nine plates appear at once. On the first run they appear in
                    // interaction 8 with the clear sound.
                    if (_timesThrough >= 1)
                    {
                        ShowPlates(9);
                    }
                    DisableUserInput();

                    // A fresh missed list each round. OnPlayAgainButton sets it to null, so this
                    // must run before State9 adds to it.
                    _missedQuestions = new List<FireBallQuestion>();
                    _questions = _fireBallData.GetQuestions();
                    // Null on the first run and after play again, so the mastery data is rebuilt
                    // from the reloaded questions on every run.
                    if (_masteryScoresData == null)
                    {
                        _masteryScoresData = GetMasterySkills();
                    }
                    for (int i = 0; i < _questions.Count; i++)
                        StateManager.WaitFor(_questions[i].Download());
                    _currentQuestionNum = 0;
                    _totalCorrect = 0;
                    break; // state 8 interaction 0

                case 1:

                    // Each scored question is styled by SetupQuestion before the flip; the redo
                    // round reuses that styling.
                    _nextQuestion = _questions[_currentQuestionNum];
                    SetupQuestion(_nextQuestion);
                    
                    _stateToGoTo = StateManager.State;
                    _interactionToGoTo = 5;   // After cards flip, play your next question - 5
                    StateManager.GoToState(CARDS_FLIP_STATE);
                    break; // state8 interaction 1

				case 5:

					break; // State 8 interaction 5

                case 6:

                    // Question 0 on the first run plays instruction 8 and walks through
                    // interactions 7 to 10. Any later question, and every replay, jumps straight
                    // to 10.
                    if (_currentQuestionNum < 1 && _timesThrough < 1)
                        StateManager.WaitFor(AudioManager.Play(_instructions[8]));
                    else
                        StateManager.GoToInteraction(10);
                    break; // state8 interaction 6

                case 7:
                    StateManager.WaitFor(AudioManager.Play(_instructions[36]));
	                break; // state8 interaction 7

                case 8:

                    // Shows one plate per question and hides the rest, playing the clear sound
                    // first.
                    ShowPlates(_questions.Count, true);
                    break; // state8 interaction 8

                case 9:
                    StateManager.WaitFor(AudioManager.Play(_instructions[37]));
                    break; // state8 interaction 9
                    
                case 10: // instruction to click target word

                    // The clock starts when question 0 is asked, so each replay restarts it. Later
                    // questions play only the target word but store the full sequence as the last
                    // instruction.
                    if (_currentQuestionNum < 1)
                    {
                        _start = DateTime.Now;
                        StateManager.WaitFor(AudioManager.PlayInstruction(InitializeAudioSequence(_instructions[38], _currentQuestion.TargetWordAudio)));
                    }
                    else
                    {
                        StateManager.WaitFor(AudioManager.PlayInstruction(_currentQuestion.TargetWordAudio));
                        AudioManager.SetLastInstruction(InitializeAudioSequence(_instructions[38], _currentQuestion.TargetWordAudio));
                    }
	                break; // state8 interaction 10

                case 11:
                    
                    EnableCurrentQuestion();
                    EnableUserInput(TIMEOUT_TIME);
                    break; // state8 interaction 11

				default:

					StateManager.RepeatInteraction();
					break; // default
			}
		}

		#endregion

		#region State9 First Incorrect

		/// <summary>
		/// incorrect card clicked, scribble player
		/// </summary>
		[State(INCORRECT_STATE)]
		public void State9()
		{
			// First-attempt miss. The question joins the missed list with the wrong word stored
			// for the redo round, the attempt is scored, and play moves to the next question or to
			// the redo round.
			switch (StateManager.Interaction)
			{
				case 0:

					DisableUserInput();
					_missedQuestions.Add(_questions[_currentQuestionNum]);
					_currentQuestion.IncorrectWordSelected = (Sprites.IText)_selectedCard.Vars["word"];

					break; // state9 interaction 0

				case 1: // say incorrect feedback

					StateManager.WaitFor(AudioManager.Play(_incorrectSfx));
					break; // state9 interaction 1

				case 2: // instruction to remember the name

					StateManager.WaitFor(AudioManager.Play(_instructions[29]));
					break; // state9 interaction 2

				case 3:

					// Scored before the index advances, because ScoreQuestion reads
					// _questions[_currentQuestionNum].
					ScoreQuestion(false, true);
					_currentQuestionNum++;
					
					// After the last question this branch always leads to the redo round, since
					// the missed list holds at least this question.
					if (_currentQuestionNum < _questions.Count)
                        StateManager.GoToState(CLICK_WORD_STATE, 1);
					else
						StateManager.GoToState(REDO_STATE);
					break; // state9 interaction 3

				default:

					StateManager.RepeatInteraction();
					break; // default
			}
		}

		#endregion

		#region State10 - First Correct

		/// <summary>
		/// first column and second column
		/// </summary>
		[State(CORRECT_STATE)]
		public void State10()
		{
			// First-attempt hit. DetermineStateForAnswer has already incremented _totalCorrect, so
			// the plate at _totalCorrect minus 1 is the one just earned. For example, the third
			// correct answer lights plate 2.
			switch (StateManager.Interaction)
			{
				case 0:

					DisableUserInput();
					break; // state10 interaction 0

				case 1: // play correct feedback

					PlayFeedback(true);
					break; // state10 interaction 1
								
				case 2: // highlight the home plate
					_homePlates[_totalCorrect - 1].Highlight();
					break; // state10 interaction 2

				case 3: // wait

					break; // state 10 interaction 3

				case 4: // continue correct behaviour, flow-through variables

					ScoreQuestion(true, true);
					_currentQuestionNum++;
					
					// After the last question, the redo round runs only if something was missed;
					// otherwise the reward follows directly.
					if (_currentQuestionNum < _questions.Count)
						StateManager.GoToState(CLICK_WORD_STATE, 1);
					else
					{
						if (_missedQuestions.Count > 0)
							StateManager.GoToState(REDO_STATE);
						else
							StateManager.GoToState(REWARD_STATE);
					}
					break; // state 10 interaction 4

				default:

					StateManager.RepeatInteraction();
					break; // default
			}
		}

		#endregion

		#region State11 - Redo

		[State(REDO_STATE)]
		public void State11()
		{
			// Redo round over the missed questions. Mastery is cleared for each missed word, then
			// each question is shown again with the card holding the previous wrong pick grayed
			// and disabled.
			switch (StateManager.Interaction)
			{
				case 0: // Disable and reset base clues and lists			

					foreach (FireBallQuestion question in _missedQuestions)
					{
						// Skills without a key are skipped, so a word missing from the mastery
						// data changes nothing.
						string skillkey = "wba_" + question.TargetWord.GetText();
						if (_masteryScoresData.ContainsKey(skillkey))
							_masteryScoresData[skillkey].Mastered = false;
					}

					DisableUserInput();
					_currentQuestionNum = 0;
					// From here on, _questions is the missed list itself, so _currentQuestionNum
					// and ScoreQuestion address missed questions.
					_questions = _missedQuestions;
					break; // state11 interaction 0

				case 1: // flip to the next missed question
					
					// No SetupQuestion call here: these questions were styled when first shown in
					// State8.
					_nextQuestion = _questions[_currentQuestionNum];
                    
					_stateToGoTo = StateManager.State;
                    _interactionToGoTo = 5;
                    StateManager.GoToState(CARDS_FLIP_STATE);
					break; // state 11 interaction 1

                case 5:
                    break; // state 11 interaction 5

				case 6: // enable columns

					EnableCurrentQuestion();

					foreach (Sprites.IGraphic card in _showingBlueCards ? _blueCards : _redCards)
					{
						// Cards are matched by text, so the grayed card is whichever one now holds
						// the previous wrong word, even though ShowQuestion has shuffled the slots
						// again.
						if (((Sprites.IText)card.Vars["word"]).GetText().Equals(_currentQuestion.IncorrectWordSelected.GetText()))
						{
							card.Gray();
							_currentQuestion.IncorrectWordSelected.Gray();
							card.Disable();
							_currentQuestion.IncorrectWordSelected.Disable();
						}
						else
						{
							card.Ungray();
						}
					}
					break; // state 11 interaction 6

                case 7: // INSTRUCTION: find/remember the card

                    // Instruction 32 plays only before the first missed question.
                    if(_currentQuestionNum < 1)
					    StateManager.WaitFor(AudioManager.Play(_instructions[32]));
					break; // state 11 interaction 7

				case 8:

                    StateManager.WaitFor(AudioManager.Play(_currentQuestion.TargetWordAudio));
                    break; // state 11 interaction 8

				case 9: // Enable correct base target words

					EnableUserInput(TIMEOUT_TIME);
					break; // state 11 interaction 9

				case 10:

                    AudioManager.SetLastInstruction(InitializeAudioSequence(_instructions[19], _currentQuestion.TargetWordAudio));
                    break; // state 11 interaction 10

				default:

					StateManager.RepeatInteraction();
					break; // default
			}
		}

		#endregion

		#region State12 - Incorrect

		/// <summary>
		/// card wrong, show target word, play it, and asked user to click
		/// </summary>
		[State(REDO_INCORRECT)]
		public void State12()
		{
			// Second miss on a redo question. The attempt is scored and the wrong card is named
			// and grayed; then the target card and word are lit, set flashing, and input reopens.
			// Only a press on the correct card leaves this state, through REDO_CORRECT.
			switch (StateManager.Interaction)
			{
				case 0:

					// Scored straight away, while _selectedCard still holds the wrong card
					// ScoreQuestion needs for the response number.
					ScoreQuestion(false, false);
					DisableUserInput();
					break; // state12 interaction 0

				case 1: // incorrect feedback
					PlayFeedback(false);
					break; // state12 interaction 1


				case 2:  // vinny: Remember the name.

					StateManager.WaitFor(AudioManager.Play(_instructions[20]));
					break; // state12 interaction 2

				case 3:  // play the incorrect word target
					StateManager.WaitFor(AudioManager.Play((Sprites.IAudio)_selectedCard.Vars["wordAudio"]));
					break; // state12 interaction 3

				case 4: // gray the selected card

                    _selectedCard.Gray();
					_selectedCard.Disable();
					_textToHighlight = (Sprites.IText)_selectedCard.Vars["word"];
                    _textToHighlight.Gray();
					break; // state12 interaction 4

				case 5:

					StateManager.WaitFor(AudioManager.Play(_instructions[21]));
					break; // state12 interaction 5

				case 6: // highlight and play the card and the word

					_cardToHighlight = (Sprites.IGraphic)_currentQuestion.TargetWord.Vars["parentCard"];
					_cardToHighlight.Highlight();
					_currentQuestion.TargetWord.Highlight();
					StateManager.WaitFor(AudioManager.Play(_currentQuestion.TargetWordAudio));
					break; // state12 interaction 6

				case 7: // flash the card and the word

					_cardToHighlight.StartFlashing();
					_currentQuestion.TargetWord.StartFlashing();
					break; // state12 interaction 7

				case 8: // repeat instructions, and enable state

					EnableUserInput(TIMEOUT_TIME);
					AudioManager.PlayInstruction(_instructions[10]);
					break; // state12 interaction 8

				default:

					StateManager.RepeatInteraction();
					break; // default
			}
		}

		#endregion

		#region State13 - CorrectReVal

		[State(REDO_CORRECT)]
		public void State13()
		{
			// Correct answer in the redo round. It is reached either from State11 on the second
			// attempt, or from State12 after further tries.
			switch (StateManager.Interaction)
			{
				case 0:

					// Stops the flashing that State12 starts on the target card and its word.
					_cardToHighlight.StopFlashing();
					_currentQuestion.TargetWord.StopFlashing();

					DisableUserInput();
					PlayFeedback(true);
					break; // state 13 interaction 0

				case 1:

					StateManager.WaitFor(AudioManager.Play(_instructions[20]));
					break;
                    
				case 2: // play the correct word
					_cardToHighlight = (Sprites.IGraphic)_currentQuestion.TargetWord.Vars["parentCard"];
					_cardToHighlight.Highlight();
					_currentQuestion.TargetWord.Highlight();
					StateManager.WaitFor(AudioManager.Play(_currentQuestion.TargetWordAudio));
					break; // state 13 interaction 2

				case 3: // unhighlight word and card

					_cardToHighlight.Unhighlight();
					_currentQuestion.TargetWord.Unhighlight();
                    break; // state 13 interaction 3

				case 4: // wait, then determine the current state

					// Passing isFirstAttempt as false makes ScoreQuestion reuse the question
					// number stored on the first attempt.
					ScoreQuestion(true, false);
					
                    _currentQuestionNum++;
                    // Compared with _missedQuestions.Count, which is the same list as _questions
                    // in this round.
                    if (_currentQuestionNum < _missedQuestions.Count)
                        StateManager.GoToState(REDO_STATE, 1);
                    else
                        StateManager.GoToState(REDO_BASE_AWARDED_STATE);
					break; // state13 interaction 4

				default:

					StateManager.RepeatInteraction();
					break; // default
			}
		}

		#endregion

		#region State14 - RevalBaseAwarded

		[State(REDO_BASE_AWARDED_STATE)]
		public void State14()
		{
			switch (StateManager.Interaction)
			{
				// One extra plate is awarded for finishing the redo round; for example, six
				// first-attempt hits become seven.
				case 0:

					_totalCorrect++;
					_homePlates[_totalCorrect - 1].StartFlashing();
					StateManager.WaitFor(AudioManager.Play(_instructions[33]));
					break; // state14 interaction 0

				case 1:

					_homePlates[_totalCorrect - 1].StopFlashing();
					break; // state 14 interaction 1
                    
				case 2: // Determine reward screen state
					StateManager.GoToState(REWARD_STATE);
					break; // state14 interaction 2

                default:

                    StateManager.RepeatInteraction();
                    break; // default
            }
        }

		#endregion

		#region State15 - Reward
		
		/// <summary>
		/// present the reward and verbally congratulate
		/// </summary>
		[State(REWARD_STATE)]
		public void State15()
		{
			// Reward tiers: a _totalCorrect of 7 is below 8 but at least 6, so rewardVideo2 plays,
			// while 3 or fewer gives rewardVideo4. The score board is then shown and a closing
			// instruction plays.
			switch (StateManager.Interaction)
			{
				case 0:

					DisableUserInput(true);
					// _finish is taken as the reward starts, closing the span shown on the score
					// board clock.
					_finish = DateTime.Now;
					if (_totalCorrect >= 8)
						_rewardAnim = InitializeVideo("rewardVideo1");
					else if (_totalCorrect >= 6)
						_rewardAnim = InitializeVideo("rewardVideo2");
					else if (_totalCorrect >= 4)
						_rewardAnim = InitializeVideo("rewardVideo3");
					else
						_rewardAnim = InitializeVideo("rewardVideo4");
					break; // state15 interaction 0

				case 1:

					_rewardAnim.Location = new Point(0, 0);
					_rewardAnim.ZIndex = 999;
					_rewardAnim.Visible = true;

					StateManager.WaitFor(_rewardAnim.Play());
					break; // state15 interaction 1
                    
				case 2:

					_rewardAnim.Dispose();
					_rewardAnim = null;
					// The board is shown here and again in State16, which is why
					// ShowScoreBoardInterface disposes the clock digits before recreating them.
					ShowScoreBoardInterface();
					break; // state15 interaction 2

				case 3:
                    StateManager.WaitFor(AudioManager.Play(_instructions[16]));
                    break; // state15 interaction 3

                case 4: // determine next state

                    StateManager.GoToState(SCOREBOARD_STATE);
                    break; // state15 interaction 4

                default:

                    StateManager.RepeatInteraction();
                    break; // default
            }
        }


		#endregion
		#region State16 - score board

		[State(SCOREBOARD_STATE)]
		public void State16()
		{
			// Score board. The plates flash during instruction 39 and the clock digits during
			// instruction 40. The Play Again and Next buttons are highlighted while their prompts
			// play, and then a timeout starts and input opens.
			switch (StateManager.Interaction)
			{
				case 0: // initialize stuff

					ShowScoreBoardInterface();
					NavBar.LegacyShow(false);
					NavBar.EnableButton(NavBarButton.NextOnly, false);
					// The handlers are attached only on the first run; after play again
					// _timesThrough is at least 1, so each handler stays attached once.
					if (_timesThrough < 1)
					{
						_instructions[30].Started += _audio_startFunct_playAgain;
						_instructions[30].Stopped += _audio_stopFunct_playAgain;
						_fbMoveonVinny.Started += _audio_startFunct_moveOn;
						_fbMoveonVinny.Stopped += _audio_stopFunct_moveOn;
						_instructions[39].Started += _audio_startFunct_step4_run2;
						_instructions[39].Stopped += _audio_stopFunct_step4_run2;
						_instructions[40].Started += _audio_startFunct_step5_run2;
						_instructions[40].Stopped += _audio_stopFunct_step5_run2;
					}
					break; // State16 interaction 0

				case 1:

					StateManager.WaitFor(AudioManager.Play(_instructions[39]));
					break; // State16 interaction 1

                case 2: // Vinny says your time was...

					StateManager.WaitFor(AudioManager.Play(_instructions[40]));
                    break; // State16 interaction 2
				
				case 3:

                    // The play-again prompt is offered only on the first run; replays hear only
                    // the move-on clip.
                    if (_timesThrough < 1)
                    {
						NavBar.EnableButton(NavBarButton.PlayAgain, false);
						StateManager.WaitFor(AudioManager.PlayInstruction(InitializeAudioSequence(_instructions[30], _fbMoveonVinny)));
                    }
                    else
                    {
						StateManager.WaitFor(AudioManager.PlayInstruction(_fbMoveonVinny));
                    }
                    NavBar.LegacyShow(false);
					
					break; // State16 interaction 3

				case 4:
					TimeOutManager.Start(15000);
					UserInput.Enable();
					break; // State16 interaction 4

				default:

					StateManager.RepeatInteraction();
					break; // default
			}
		}

		#endregion

		#region TRANSITION STATE

		[State(CARDS_FLIP_STATE)]
		public void State100()
		{
			// Card transition. The current words fade out and the cards flip to the other colour.
			// The next question is then laid on the newly shown cards with its words hidden, the
			// words fade in, and control returns to _stateToGoTo at _interactionToGoTo.
			switch (StateManager.Interaction)
			{
				case 0:

					StateManager.WaitFor(_currentQuestion.FadeOut(300));
					break; // state100 interaction 0

				case 1:

					StateManager.WaitFor(FlipCards());
					break; // state100 interaction 1

				case 2:

					// _showingBlueCards is read after the flip, so it already names the colour
					// just revealed, because the outgoing cards now have zero height.
					ShowQuestion(_nextQuestion, _showingBlueCards, false);
					// _currentQuestion is replaced only after the new layout is built, so the fade
					// that follows acts on the new question.
					_currentQuestion = _nextQuestion;
					_currentQuestion.Visible = true;
					break; // state100 interaction 2

				case 3:

					StateManager.WaitFor(_currentQuestion.FadeIn(300));
					break; // state100 interaction 3

				case 4: // go back to where the flip was requested from
                    
					StateManager.GoToState(_stateToGoTo, _interactionToGoTo);
					break; // state100 interaction 4

				default:

					StateManager.RepeatInteraction();
					break; // default
			}
		}

		/// <summary>
		/// Builds the waits for flipping all three slots. Each outgoing card shrinks to zero height
		/// while moving to its vertical middle. After a delay of CARD_FLIP_TIME, the matching card
		/// of the other colour grows from that middle back to full height at the old position. For
		/// example, a slot at (276, 75) with a natural height of 120 collapses toward (276, 135),
		/// and the new card opens out from there. The flip sound is included, so the caller waits
		/// on everything together.
		/// </summary>
		private WaitEvent[] FlipCards()
		{
			var waits = new List<WaitEvent>();

			for (int i = 0; i < 3; i++)
			{
				Sprites.IGraphic surface = null;
				Sprites.IGraphic toReveal = null;

				// The surface is whichever colour is showing now; the card of the other colour in
				// the same slot is revealed.
				if (_showingBlueCards)
				{
					surface = _blueCards[i];
					toReveal = _redCards[i];
				}
				else
				{
					surface = _redCards[i];
					toReveal = _blueCards[i];
				}

				waits.Add(surface.ResizeTo(surface.Width, 0, CARD_FLIP_TIME, EaseType.Linear));

				Point p = surface.Location;
				Point q = p + new Point(0, surface.NaturalHeight / 2);

				waits.Add(surface.MoveTo(q, CARD_FLIP_TIME));
				toReveal.Location = q;
				
				// Ungray and Enable clear any gray or disabled state left on the incoming card by
				// the redo round.
				toReveal.Ungray();
				toReveal.Height = 0;
				toReveal.Visible = true;
				toReveal.Enable();

				waits.Add(toReveal.ResizeTo(toReveal.Width, toReveal.NaturalHeight, CARD_FLIP_TIME, EaseType.Linear, CARD_FLIP_TIME));
				waits.Add(toReveal.MoveTo(p, CARD_FLIP_TIME, EaseType.Linear, CARD_FLIP_TIME));
			}

			waits.Add(AudioManager.PlaySfx(_cardFlipSfx));

			return waits.ToArray();
		}

		#endregion

		#endregion
		
		#region GAME FUNCTIONS

		/// <summary>
		/// Creates and Initializes the tracking objects
		/// </summary>
		/// <returns>List containing the initialized ActivityMasteryData components</returns>
		Dictionary<string, ActivityMasteryData> GetMasterySkills()
		{
			// Every skill starts as Mastered, and State11 sets missed words to false. Keys are
			// "wba_" plus the target word text, so two questions with the same target word text
			// would make Add throw.
			var skillData = new Dictionary<string, ActivityMasteryData>(_questions.Count);
			foreach (FireBallQuestion question in _questions)
            {
                skillData.Add(("wba_" + question.TargetWord.GetText()), new ActivityMasteryData() { Mastered = true });
			}
			return skillData;
		}

		/// <summary>
		/// Creates and Initializes the percentage stats objects
		/// </summary>
		/// <returns>List containing the initialized ActivityPercentageData components</returns>
		Dictionary<string, ActivityPercentageData> GetPercentageSkills()
		{
			// Uses the same keys as the mastery data, with both counters starting at zero.
			var skillData = new Dictionary<string, ActivityPercentageData>(_questions.Count);
			foreach (FireBallQuestion question in _questions)
            {
                skillData.Add(("wba_" + question.TargetWord.GetText()), new ActivityPercentageData() { NumCorrect = 0, NumPossible = 0 });
			}
			return skillData;
		}



		/// <summary>
		/// Function that takes a given bool to mark answer either correct or incorrect, and another bool for attempt number
		/// </summary>
		/// <param name="isCorrect"></param>
		/// <param name="isFirstAttempt"></param>
		private void ScoreQuestion(bool isCorrect, bool isFirstAttempt)
		{
			// Appends one response to the current question's skill record, and does nothing if
			// that skill has no key. Response is 0 for a correct answer; otherwise it is the
			// chosen distractor's position plus one, so the second distractor gives 2.
			// AttemptNumber is one more than the number of responses already stored.
			int responseNum = 0;
			short questionNum = (short)_currentQuestionNum;
			var skillKey = "wba_" + _questions[_currentQuestionNum].TargetWord.GetText();
			if (_masteryScoresData.ContainsKey(skillKey))
			{
				var data = _masteryScoresData[skillKey];
				if (!isCorrect)
				{
					// The comparison is by reference, so the selected card's word must be one of this
					// question's distractor objects.
					var pickedWord = (Sprites.IText)_selectedCard.Vars["word"];
					// FindIndex returns -1 when no distractor matches, and the increment turns
					// that into 0.
					responseNum = _currentQuestion.DistractorWords.FindIndex(item => item == pickedWord);
					responseNum++;
				}
				// Later attempts reuse the number from the first stored response, relying on
				// State9 having scored the first attempt. A question first answered at index 3 is
				// stored as QuestionNumber 4 on every attempt.
				if (!isFirstAttempt)
					questionNum = (short)(data.Responses[0].QuestionNumber - 1);
				var skillInfo = new ActivityQuestionInfo()
				{
					Response = (short)responseNum,
					AttemptNumber = Convert.ToInt16(data.Responses.Count + 1),
					QuestionNumber = Convert.ToInt16(questionNum + 1)
				};
				data.Responses.Add(skillInfo);
			}
		}

		/// <summary>
		/// Plays the correct or incorrect feedback, choosing a random correct feedback
		/// </summary>
		public void PlayFeedback(bool isCorrect)
		{
			// A correct pick plays the correct sound and then one of the three feedback clips,
			// chosen with RandomFactory.Next(3). A wrong pick plays the incorrect sound and then
			// the not-right clip. The wait is registered on the calling interaction.
			StateManager.WaitFor(
				AudioManager.Play(isCorrect ? InitializeAudioSequence(_correctSfx, _feedBack[RandomFactory.Next(3)])
											: InitializeAudioSequence(_incorrectSfx, _incorrectFeedBack)));
		}

		/// <summary>
		/// Resets the play layout. Blue cards go to their slots but stay hidden. Red cards are
		/// collapsed to zero height at each slot's vertical middle, ready to flip in. The home
		/// plates are placed in two rows and unlit.
		/// </summary>
		public void ShowCardInterface()
		{
			_background.Location = new Point(0, 0);
			_background.ZIndex = BACKGROUND_ZINDEX;

			for (int i = 0; i < 3; i++)
			{
				Point p = _cardLocations[i];

				_blueCards[i].Location = p;
				_blueCards[i].ZIndex = CARD_ZINDEX;
				_blueCards[i].Visible = false;
				// Glow sprites are offset up and to the left of their card, with different offsets
				// for each colour.
				_blueCards[i].HighlightSprite.Location = p - new Point(29, 37);
				_blueCards[i].HighlightSprite.Visible = false;

				_redCards[i].Location = p + new Point(0, _redCards[i].NaturalHeight / 2);
				_redCards[i].ZIndex = CARD_ZINDEX;
				_redCards[i].Height = 0;
				_redCards[i].HighlightSprite.Location = p - new Point(31, 31);
				_redCards[i].HighlightSprite.Visible = false;
			}

			// pattern to space plates
			var numsToSpace = 0;
			var yLoc = 505;
			for (int i = 0; i < _homePlates.Count; i++)
			{
				if (i < 5)
					numsToSpace = i;
				else
				{
					numsToSpace++;
				}
				_homePlates[i].Location = new Point(15 + (_homePlates[i].Width + 5) * numsToSpace, yLoc);
				_homePlates[i].ZIndex = HOME_PLATES_ZINDEX;
				_homePlates[i].HighlightSprite.Visible = false;
				_homePlates[i].Unhighlight();
				if (i == 4)
				{
					numsToSpace = -1;
					yLoc = 550;
				}
			}
		}

		/// <summary>
		/// Shows the End of Game AKA Score Board Interface
		/// </summary>
		public void ShowScoreBoardInterface()
		{
			// Hides the play screen, then draws the board: the numbers 1 to _totalCorrect, the
			// elapsed time as four digits, and one lit plate per correct answer. It can be called
			// more than once: _baseNums is built only on the first call, and the clock digits are
			// replaced each time.
			foreach (var plate in _homePlates)
			{
				plate.Ungray();
				plate.Unhighlight();
				plate.Visible = false;
			}
			HideCurrentQuestion();

			_scoreBoard.Location = new Point(0, 0);
			_scoreBoard.ZIndex = SCOREBOARD_ZINDEX;
			_scoreBoard.Visible = true;

			if (_baseNums == null)
			{
				// create the 9 text objects
				_baseNums = new List<Sprites.IText>();
				for (var i = 1; i <= 9; i++)
				{
					Sprites.IText text = InitializeText(i.ToString());
					text.Width = 51;
					text.Height = 67;
					text.FontSize = 50;
					text.Visible = false;
					text.ZIndex = SCOREBOARD_TEXT_ZINDEX;
					// let's change the text alignment so it's centered around the point [since we're about to space the texts]
					text.TextAlignment = TextAlignment.Middle;
					_baseNums.Add(text);
				}
				// space it out according to Vinny's requirements
				_baseNums.Space(new Point(137, 113), new Point(10, 0));
			}

			// With a _totalCorrect of 5, the numbers 1 to 5 are shown.
			for (var i = 0; i < _totalCorrect; i++)
			{
				_baseNums[i].Visible = true;
			}

			// make the wordpart text dissappear
			_wordPartText.Visible = false;

			// The elapsed ticks are read as a DateTime, so Minute and Second give the parts of the
			// span; for example, 75 seconds give 1 and 15.
			System.DateTime difference = new System.DateTime(_finish.Ticks - _start.Ticks);
			int minutes = difference.Minute;
			int seconds = difference.Second;

			// The previous digits are disposed first so that a second call does not leave two sets
			// on screen.
			if (_minuteFirstBox != null)
				_minuteFirstBox.Dispose();
			if (_minuteSecondBox != null)
				_minuteSecondBox.Dispose();
			if (_secondFirstBox != null)
				_secondFirstBox.Dispose();
			if (_secondSecondBox != null)
				_secondSecondBox.Dispose();

			// CORRECT_STATE holds 10, so values of 10 or more are split into two digits and
			// smaller ones get a leading "0". For example, 15 seconds give "1" and "5", and 7
			// seconds give "0" and "7".
			if (minutes >= CORRECT_STATE)
			{
                _minuteFirstBox = InitializeText(minutes.ToString()[0].ToString(), 50, 100, new Point(305, 247), fontSize: 70);
                _minuteSecondBox = InitializeText(minutes.ToString()[1].ToString(), 50, 100, new Point(365, 247), fontSize: 70);
			}
			else
			{
                _minuteFirstBox = InitializeText("0", 50, 100, new Point(305, 247), fontSize: 70);
                _minuteSecondBox = InitializeText(minutes.ToString()[0].ToString(), 50, 100, new Point(365, 247), fontSize: 70);
			}
			if (seconds >= CORRECT_STATE)
			{
				_secondFirstBox = InitializeText(seconds.ToString()[0].ToString(), 50, 100, new Point(450, 247), fontSize: 70);
				_secondSecondBox = InitializeText(seconds.ToString()[1].ToString(), 50, 100, new Point(510, 247), fontSize: 70);
			}
			else
			{
				_secondFirstBox = InitializeText("0", 50, 100, new Point(450, 247), fontSize: 70);
				_secondSecondBox = InitializeText(seconds.ToString()[0].ToString(), 50, 100, new Point(510, 247), fontSize: 70);
			}

			// A RegPoint of (25, 50) is the centre of the 50 by 100 boxes, so each location above
			// marks a digit's centre.
			_minuteFirstBox.RegPoint = new Point(25, 50);
			_minuteSecondBox.RegPoint = new Point(25, 50);
			_secondFirstBox.RegPoint = new Point(25, 50);
			_secondSecondBox.RegPoint = new Point(25, 50);

			_minuteFirstBox.ZIndex = SCOREBOARD_TEXT_ZINDEX;
			_minuteSecondBox.ZIndex = SCOREBOARD_TEXT_ZINDEX;
			_secondFirstBox.ZIndex = SCOREBOARD_TEXT_ZINDEX;
			_secondSecondBox.ZIndex = SCOREBOARD_TEXT_ZINDEX;

			// Board plates are centred on their RegPoint and spaced 60.5 apart starting at x 163,
			// so plate 2 sits at 284. Plates beyond _totalCorrect stay hidden.
			for (var i = 0; i < _scoreBoardPlates.Count; i++)
			{

				if (i < _totalCorrect)
				{
					_scoreBoardPlates[i].Visible = true;
					_scoreBoardPlates[i].ZIndex = SCOREBOARD_TEXT_ZINDEX;
					_scoreBoardPlates[i].RegPoint = new Point(21.5, 8.5);
					_scoreBoardPlates[i].Location = new Point(163 + 60.5 * i, 176);
				}
				else _scoreBoardPlates[i].Visible = false;
			}
		}

		/// <summary>
		/// Reverses ShowScoreBoardInterface and restores the word part and home plates. It reads
		/// _baseNums and the clock digits without null checks, so the board must have been shown
		/// first, as it is before play again.
		/// </summary>
		public void HideScoreBoardInterface()
		{
			_scoreBoard.Visible = false;

			foreach (Sprites.IGraphic plate in _scoreBoardPlates)
				plate.Visible = false;

			_wordPartText.Visible = true;
			foreach (Sprites.IText num in _baseNums)
				num.Visible = false;

			
			_minuteFirstBox.Visible = false;
			_minuteSecondBox.Visible = false;
			_secondFirstBox.Visible = false;
			_secondSecondBox.Visible = false;

			foreach (Sprites.IGraphic plate in _homePlates)
				plate.Visible = true;
		}

		/// <summary>
		/// Applies the same font size and colour to the target and to every distractor; placement
		/// is left to ShowQuestion.
		/// </summary>
		public void SetupQuestion(FireBallQuestion question)
		{
			question.TargetWord.FontSize = FONT_SIZE;
			question.TargetWord.SetColor(_questionTextColor);


			foreach (Sprites.IText word in question.DistractorWords)
			{
				word.FontSize = FONT_SIZE;
				word.SetColor(_questionTextColor);
			}
		}

		/// <summary>
		/// Places a question on one colour of card. The other colour is hidden and disabled, the
		/// chosen cards are enabled and their glows moved, and the words go to random, distinct
		/// slots. The target is marked isCorrect true and linked both ways with its card, while
		/// distractors are marked false. With showWords false the words are placed but stay hidden,
		/// which is how State100 prepares them before the fade-in.
		/// </summary>
		public void ShowQuestion(FireBallQuestion question, bool tieToBlueCards, bool showWords = true)
		{
			
			List<Sprites.IGraphic> card = tieToBlueCards ? _blueCards : _redCards;
			List<Sprites.IGraphic> otherCards = tieToBlueCards ? _redCards : _blueCards;

			foreach (Sprites.IGraphic other in otherCards)
			{
				other.Visible = false;
				other.Disable();
			}

			foreach (Sprites.IGraphic c in card)
			{
				c.Enable();
				c.HighlightSprite.Location = c.Location - (tieToBlueCards ? new Point(29, 37) : new Point(33, 31));
			}

			bool[] usedCards = new[] {false, false, false};

			// Draws until a free slot comes up; the target takes the first draw because all three
			// slots start free.
			int i = RandomFactory.Next(3);
			while (usedCards[i])
				i = RandomFactory.Next(3);
			usedCards[i] = true;
			
			question.TargetWord.ZIndex =QUESTION_ZINDEX;
			question.TargetWord.Vars["isCorrect"] = true;
			question.TargetWord.Visible = showWords;
			card[i].Vars["word"] = question.TargetWord;
			card[i].Vars["wordAudio"] = question.TargetWordAudio;
			question.TargetWord.Vars["parentCard"] = card[i];
			// A centred RegPoint, combined with a location at the card's centre, puts each word in
			// the middle of its card.
			question.TargetWord.RegPoint = new Point((question.TargetWord.Width / 2), (question.TargetWord.Height / 2));
			question.TargetWord.Location = new Point(card[i].X + (card[i].Width / 2), card[i].Y + (card[i].Height / 2));

			int j;
			// A question may have at most two distractors: there are three slots, and the
			// free-slot search has no other way out.
			for (j = 0; j < question.DistractorWords.Count; j++)
			{
				// find an unused base index
				while (usedCards[i])
					i = RandomFactory.Next(3);
				usedCards[i] = true;

				question.DistractorWords[j].ZIndex = QUESTION_ZINDEX;
				question.DistractorWords[j].Vars["isCorrect"] = false;
				question.DistractorWords[j].Visible = showWords;
				card[i].Vars["word"] = question.DistractorWords[j];
				card[i].Vars["wordAudio"] = question.DistractorWordAudios[j];
				question.DistractorWords[j].RegPoint = new Point((question.DistractorWords[j].Width / 2), (question.DistractorWords[j].Height / 2));
				question.DistractorWords[j].Location = new Point(card[i].X + (card[i].Width / 2), card[i].Y + (card[i].Height / 2));
			}
		}

		/// <summary>
		/// Shows the first numPlatesToShow plates unlit and hides the rest; with playClearSound,
		/// the clear sound's wait is registered first. A value of 3 shows plates 0 to 2, and 0
		/// hides them all.
		/// </summary>
		public void ShowPlates(int numPlatesToShow, bool playClearSound = false)
		{
			if (playClearSound)
				StateManager.WaitFor(AudioManager.PlaySfx(_clearPlatesSfx));

            for (int i = 0; i < _homePlates.Count; i++)
			{
                if (i < numPlatesToShow)
                {
                    _homePlates[i].Visible = true;
                    _homePlates[i].Unhighlight();
                }
                else
                {
                    _homePlates[i].Visible = false;		
                }
			}
		}

		/// <summary>
		/// Disables the cards of the showing colour, then hides the current question's words.
		/// </summary>
		public void HideCurrentQuestion()
		{
			DisableCurrentQuestion();
			_currentQuestion.Visible = false;
		}

		public void DisableCurrentQuestion()
		{
			// Acts only on the colour currently showing; ShowQuestion has already disabled the
			// other set.
			foreach (Sprites.IGraphic card in _showingBlueCards ? _blueCards : _redCards)
				card.Disable();
		}

		public void EnableCurrentQuestion()
		{
			foreach (Sprites.IGraphic card in _showingBlueCards ? _blueCards : _redCards)
				card.Enable();
		}

		/// <summary>
		/// Updates the flow of the program when the user selects an answer
		/// </summary>
		/// <param name="answeredCorrectly"></param>
		public void DetermineStateForAnswer(bool answeredCorrectly)
		{
			// The next state depends on the state the press arrived in. Only CLICK_WORD_STATE adds
			// to _totalCorrect, so hits in the demos and in the redo round add nothing here. A
			// wrong pick in DEMO_2_STATE or REDO_INCORRECT has no case, so it only grays the word
			// and play stays where it is.
			if (answeredCorrectly)
			{
				((Sprites.IText)_selectedCard.Vars["word"]).Highlight();
				switch (StateManager.State)
				{
					case DEMO_1_STATE:
						StateManager.GoToState(DEMO_1_CORRECT_STATE);
						break;
					case DEMO_2_STATE:
						StateManager.GoToState(DEMO_2_CORRECT);
						break;
					case CLICK_WORD_STATE:
                        _totalCorrect++;
						StateManager.GoToState(CORRECT_STATE);
						break;
					case REDO_STATE:
						StateManager.GoToState(REDO_CORRECT);
						break;
					case REDO_INCORRECT:
						StateManager.GoToState(REDO_CORRECT);
						break;
				}
			}
			else
			{
				((Sprites.IText)_selectedCard.Vars["word"]).Gray();
				switch (StateManager.State)
				{
					case DEMO_1_STATE:
						StateManager.GoToState(DEMO_1_INCORRECT_STATE);
						break;
					case CLICK_WORD_STATE:
						StateManager.GoToState(INCORRECT_STATE);
						break;
					case REDO_STATE:
						StateManager.GoToState(REDO_INCORRECT);
						break;
				}
			}
		}

		#endregion

		#region BUTTON ACTION OVERRIDES

		public override void OnLetsGoButton()
		{
			// Mastery data is submitted only for data sets in _scoredDatasets or when _scoreAll is
			// set; the base handler runs either way.
			if (_scoredDatasets.Contains(DataSet) || _scoreAll)
			{
				SetMasteryScoresData(_masteryScoresData);
			}

			base.OnLetsGoButton();
		}

		public override void OnListenButton()
		{
			// During the second demo the button replays the target word, when a question and its
			// audio exist; everywhere else the base behaviour applies.
			if (StateManager.State == DEMO_2_STATE && _currentQuestion != null && _currentQuestion.TargetWordAudio != null)
			{
				AudioManager.Play(_currentQuestion.TargetWordAudio);
			}
			else
			{
				base.OnListenButton();
			}
		}

		public override void OnPlayAgainButton()
		{
            // Incrementing _timesThrough makes State8 show all plates at once and skip the
            // first-run walkthrough, and makes State16 skip rewiring its handlers. Nulling the
            // missed list and the mastery data makes State8 rebuild both; _percentageData is kept.
            _timesThrough++;
			HideScoreBoardInterface();

			// Disable Buttons
			NavBar.DisableButton(NavBarButton.PlayAgain, true);
			NavBar.DisableButton(NavBarButton.NextOnly, true);
			NavBar.LegacyHide(false);

			// reset lists
			_missedQuestions = null;
			// Wrong picks stored by the last round are cleared from every question.
			foreach (FireBallQuestion question in _questions)
			{
				question.IncorrectWordSelected = null;
				question.IncorrectWordAudio = null;
			}
			
			// ungray cards
			foreach (Sprites.IGraphic card in _redCards)
				card.Ungray();
			foreach (Sprites.IGraphic card in _blueCards)
				card.Ungray();

			_masteryScoresData = null;
			StateManager.GoToState(CLICK_WORD_STATE);
		}

		#endregion

		#region actions

	    private void Base_Pressed(object sender, Manager.PressEventArgs e)
		{
			// Presses from anything that is not a graphic are ignored. Otherwise the card's word
			// decides the answer, through the isCorrect flag that ShowQuestion set.
			_selectedCard = sender as Sprites.IGraphic;

			if (_selectedCard != null)
			{
				var word = (Sprites.IText) _selectedCard.Vars["word"];
				DetermineStateForAnswer((bool) word.Vars["isCorrect"]);
			}
		}

		private void Base_Clicked(object sender, Manager.PressEventArgs e)
		{
			// Works like Base_Pressed for the red cards, except that the word is highlighted
			// before the state changes.
			_selectedCard = sender as Sprites.IGraphic;

			if (_selectedCard != null)
			{
				var word = (Sprites.IText) _selectedCard.Vars["word"];
				word.Highlight();
				DetermineStateForAnswer((bool) word.Vars["isCorrect"]);
			}
		}

		private void WordPart_startFunct(object sender, Sprites.AudioEventArgs e)
		{
			// Lights the word part only while _highlightWordPart is set, so plain replays of the
			// word part audio leave it unlit.
			if (_highlightWordPart)
				_wordPartText.Highlight();
		}

		private void WordPart_stopFunct(object sender, Sprites.AudioEventArgs e)
		{
			// Clears the highlight on every stop, whatever _highlightWordPart holds.
			_wordPartText.Unhighlight();
		}

        #region instructions

		private void _audio_startFunct_support(object sender, Sprites.AudioEventArgs e)
		{
			// Wired to instruction 41 in State6, so the Listen button is lit while that clip
			// plays.
			NavBar.Highlight(NavBarButton.Listen);
		}

		private void _audio_stopFunct_support(object sender, Sprites.AudioEventArgs e)
		{
			NavBar.Unhighlight(NavBarButton.Listen);
		}

		private void _audio_startFunct_playAgain(object sender, Sprites.AudioEventArgs e)
		{
			// This pair and the move-on pair below are wired in State16 on the first run: Play
			// Again follows instruction 30, and Next follows the move-on clip.
			NavBar.Highlight(NavBarButton.PlayAgain);
		}

		private void _audio_stopFunct_playAgain(object sender, Sprites.AudioEventArgs e)
		{
			NavBar.Unhighlight(NavBarButton.PlayAgain);
		}

		private void _audio_startFunct_moveOn(object sender, Sprites.AudioEventArgs e)
		{
			NavBar.Highlight(NavBarButton.NextOnly);
		}

		private void _audio_stopFunct_moveOn(object sender, Sprites.AudioEventArgs e)
		{
			NavBar.Unhighlight(NavBarButton.NextOnly);
		}

		private void _audio_startFunct_step4_run2(object sender, Sprites.AudioEventArgs e)
		{
			// Only the plates ShowScoreBoardInterface made visible flash, one per correct answer;
			// stopping acts on all nine.
			foreach (Sprites.IGraphic plate in _scoreBoardPlates)
			{
				if (plate.Visible)
					plate.StartFlashing();
			}
		}

		private void _audio_stopFunct_step4_run2(object sender, Sprites.AudioEventArgs e)
		{
			foreach (Sprites.IGraphic plate in _scoreBoardPlates)
				plate.StopFlashing();
		}

		private void _audio_startFunct_step5_run2(object sender, Sprites.AudioEventArgs e)
		{
			// the whole thing should flash
			_minuteFirstBox.StartFlashing();
			_minuteSecondBox.StartFlashing();
			_secondFirstBox.StartFlashing();
			_secondSecondBox.StartFlashing();
		}

		private void _audio_stopFunct_step5_run2(object sender, Sprites.AudioEventArgs e)
		{
			// Wired to instruction 40, which State16 plays after the board has created the digits
			// these handlers use.
			_minuteFirstBox.StopFlashing();
			_minuteSecondBox.StopFlashing();
			_secondFirstBox.StopFlashing();
			_secondSecondBox.StopFlashing();
		}

		#endregion

		#endregion
	}





}
