/*
 * Runs a spelling game as a six-state activity. State 1 plays the intro and instructions. State 2
 * loads each word from the data set, puts eight lettered basketballs on a rack and waits for
 * touches; the basketball press handlers then move balls between the rack and five dash slots
 * until every slot the word needs is filled. GoToAppropriateState compares the attempt with the
 * word and sends control to state 3 (correct), state 4 (first miss, retry the same word) or state
 * 5 (second miss, show the answer). Each of those returns to state 2 for the next word or ends in
 * state 6, which sends the recorded scores. _spelledWord, _currentWordIndex and _timesSpelled are
 * the shared state linking the touch handlers and the states.
 */
using System.Collections.Generic;
using System.Linq;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.Static;
using System;
using ValneRex.Manager;

namespace SelvoVel.SpellBallShowdown
{
    /// <summary>
    /// SpellBallShowdown I Activity class library
    /// </summary>
    [ActivitySequenceName("SpellingReview")]
    [ActivityVisibility(ReleaseLevel.Complete, ReleaseVisibility.Hidden)]
    [ProductFeature(Product.Exhibit)]
    public class SpellBallShowdown : Activity
    {
        /// <summary>
        /// Draw order, back to front: court 0, back rim 1, front rim 3, front net 4, finished-word
        /// list 5, dashes 6, idle balls and the swish and brick animations 7, the pressed ball 8,
        /// letters 10, and the title screen 20, which covers everything until state 1 hides it.
        /// </summary>
        private const int BACKGROUND_ZINDEX = 0;
        private const int BACK_RIM_ZINDEX = 1;
        private const int FRONT_RIM_ZINDEX = 3;
        private const int FRONT_NET_ZINDEX = 4;
        private const int CORRECT_WORDS_ZINDEX = 5;
        private const int NUMBERS_ZINDEX = 6;
        private const int SHOOTING_ANIM_ZINDEX = 7;
        private const int BASKETBALL_ZINDEX = 7;
        private const int BASKETBALL_DRAGGING_ZINDEX = 8;
        private const int LETTER_ZINDEX = 10;
        private const int INTRO_ZINDEX = 20;
        /// <summary>
        /// Rack size. The balls, the letters and the rack points all use this count, and each
        /// word's Letters string is read at indices 0 to 7, so it needs at least eight characters.
        /// </summary>
        private const int NUM_BASKETBALLS = 8;
        /// <summary>
        /// Font size for the finished words listed by AddWord.
        /// </summary>
        private const int FONT_SIZE = 16;

        /// <summary>
        /// Created once and reused for every later word, so the press handlers attached on the
        /// first word stay attached.
        /// </summary>
        private IGraphic[] _basketballs;
        private IGraphic[] _dashGraphics;
        private IText[] _letters;
        /// <summary>
        /// Text objects for finished words, in order; the count picks the next slot in
        /// _correctWordPoints.
        /// </summary>
        private List<IText> _correctWords;
        private List<Point> _correctWordPoints;
        private List<Point> _ballOnRackPoints;
        private List<Point> _ballOnDashPoints;
        private List<Point> _dashPoints;
        private List<Rect> _ballOnDashRects;
        private SpellBallData[] _wordList;
        private string _currentWord;
        /// <summary>
        /// Letters for the eight balls of the current word, one character per ball.
        /// </summary>
        private string _currentLetters;
        /// <summary>
        /// The attempt under construction. During play it has one character per dash, with a space
        /// for each empty slot; for the scripted answer in state 5 it is rebuilt from empty by
        /// appending.
        /// </summary>
        private string _spelledWord;
        private int _currentWordIndex;
        /// <summary>
        /// Next slot used by PlaceBall; the touch path does not read it.
        /// </summary>
        private int _currentLetterIndex;
        /// <summary>
        /// Maps each word in lowercase plus "_spell" to whether it was spelled right on the first
        /// attempt; filled by RecordScore and sent in state 6.
        /// </summary>
        private Dictionary<string, bool> _scoringData;
        private readonly SpellBallShowdownDataProvider _dynamicDataProvider;

        private IGraphic _introScreen;
        private IGraphic _court;
        private IGraphic _frontNet;
        private IGraphic _frontRim;
        private IGraphic _backRim;
        private IAudio _introAudio;
        private IAudio _ambientSfx;
        private IAudio _instruct1;
        private IAudio _instruct5;
        private IAudio _spellAudio;
        private IAudio[] _words;
        /// <summary>
        /// Balls placed by PlaceBall so far; each new placement disables the ones already in the
        /// list.
        /// </summary>
        private List<IGraphic> _basketballsInAttemptedWord;
        /// <summary>
        /// Attempts at the current word: 0 before the first, 1 after it, 2 after the retry. It is
        /// reset at state 2 interaction 0, so it does not go above 2.
        /// </summary>
        private int _timesSpelled;
        /// <summary>
        /// Length of the word just spelled, used to pick the swish animation in state 3.
        /// </summary>
        private int _numLetters;
        /// <summary>
        /// Indexed by word length; only slots 2 to 5 are filled, so a correct word needs two to
        /// five letters for state 3 to find its animation.
        /// </summary>
        private IAnimation[] _swish;
        private IAudio _instruct6;
        private IAnimation _brick;
        private IAudio _instruct7;
        private IAudio _instruct4;
        private IAudio _instruct3;
        private IAudio _endGameBuzzer;

        /**
         * constructor
         * @param ActivityDependencies
         */
        public SpellBallShowdown(ActivityDependencies dependencies) : base(dependencies)
        {
            // Wraps the base DynamicDataProvider so the word list for a data set can be read in
            // Init.
            _dynamicDataProvider = new SpellBallShowdownDataProvider(DynamicDataProvider);
        }

        /// <summary>
        /// Initializes variables used between states.
        /// </summary>
        protected override void Init()
        {
            // Each entry supplies the Word and the Letters for one round.
            _wordList = _dynamicDataProvider.GetWordsForDataSetJson(DataSet);
            _spelledWord = "";
            // Starts at -1 because state 2 interaction 0 increments before reading, so the first
            // word read is index 0.
            _currentWordIndex = -1;
            _currentLetterIndex = 0;
            _correctWords = new List<IText>();
            _scoringData = new Dictionary<string, bool>(); 
            //Initialize Points for added words onto the upper left part of the screen
            _correctWordPoints = new List<Point>
            {
                new Point(105, 65), new Point(105, 88), new Point(105, 111), new Point(105, 134), 
                new Point(165, 65), new Point(165, 88), new Point(165, 111), new Point(165, 134), 
                new Point(225, 65), new Point(225, 88), new Point(225, 111), new Point(225, 134),
                new Point(285, 65), new Point(285, 88)
            };
            // Rack spots for balls 0 to 7, two rows of four; State2_InitializeMedia copies each
            // one into its ball's origLoc.
            _ballOnRackPoints = new List<Point>
            {
                new Point(106, 436), new Point(217, 436), new Point(325, 436), new Point(436, 436), 
                new Point(106, 551), new Point(217, 551), new Point(325, 551), new Point(436, 551)
            };
            // Centres of the five slots where a placed ball sits; slot i holds letter i of the
            // word.
            _ballOnDashPoints = new List<Point>
            {
                new Point(68, 288), new Point(186, 288), new Point(303, 288), new Point(425, 288), new Point(547, 288)
            };
            _ballOnDashRects = new List<Rect>();
            foreach (Point p in _ballOnDashPoints)
            {
                // Drop zone for each slot: a 104 by 104 square centred on the slot point, so (68,
                // 288) gives a rect from (16, 236) to (120, 340). Drag drops test the ball's
                // Location against it, and that Location is the ball centre because its RegPoint
                // is set to the middle.
                _ballOnDashRects.Add(new Rect(p.X-52, p.Y-52, 104, 104));
            }
            // Positions of the five dash graphics, drawn just below the ball slots.
            _dashPoints = new List<Point>
            {
                new Point(32, 347), new Point(152, 347), new Point(271, 347), new Point(391, 347), new Point(514, 347)
            };
        }
        /// <summary>
        /// Read-only views of internal state; the test_ members expose the attempt count and the
        /// spelled word.
        /// </summary>
        protected IAudio[] Words { get { return _words; } }

        protected IGraphic[] Basketballs { get { return _basketballs; } }
        protected IText[] Letters { get { return _letters; } }
        protected string SpelledWord { get { return _spelledWord; } }
        protected string CurrentWord { get { return _currentWord; } }
        protected int test_timesSpelled { get { return _timesSpelled; } }
        protected string test_spelledWord { get { return _spelledWord; } }
#region States

        /// <summary>
        /// Demo state.
        /// </summary>
		[State(1)]
		public void State1()
		{
			// Steps run one interaction at a time, in order: load the media, place it, start the
			// ambient loop and wait for the intro, hide the title and wait through two
			// instructions, then start the first word.
			switch (StateManager.Interaction)
			{
				case 0 :
					State1_DownloadMedia();												//Download - Step 1.
                    break;
                case 1:
                    State1_InitializeMedia();                                            //Initialize - Step 2.
                    break;
				case 2 :
			    {
                    // The ambient loop is started without waiting; only the intro voice-over holds
                    // the step.
                    AudioManager.PlaySfx(_ambientSfx, 0.5f, true, false);              //Play music.
					StateManager.WaitFor(AudioManager.Play(_introAudio));               
			        break;
			    }
				case 3:
					// The title screen stays over the court through the intro audio and is hidden
					// only after that audio ends.
					_introScreen.Visible = false;                                  
                    StateManager.WaitFor(AudioManager.PlayInstruction( _instruct1) );    //Play instruction 1.
					break;
				case 4 :
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct5));     //Play instruction 5.
					break;
				case 5 :
                    StateManager.GoToState(2);                                          // Load activity
					break;
                default:
					StateManager.RepeatInteraction();
					break;
            }
		}

        /// <summary>
        /// enabled basketballs and listen for touches
        /// </summary>
        [State(2)]
        public void State2()
        {
            // Runs once per word, and from interaction 1 again after a first miss.
            switch (StateManager.Interaction)
            {
                case 0:
                    _timesSpelled = 0;
                    // Advances to the next word. Ball, dash, animation and word-audio media is
                    // loaded only for the first word; the same objects are reused afterwards.
                    _currentWordIndex++;
                    _currentWord = _wordList[_currentWordIndex].Word;
                    _currentLetters = _wordList[_currentWordIndex].Letters;
                    if (_currentWordIndex == 0)
                    {
                        State2_DownloadMedia();
                    }
                    break;
                case 1:
                    _currentLetterIndex = 0;
                    // Fills the attempt with one space per letter, so a three-letter word gives "
                    // ". Each space marks an empty slot, and IndexOf(' ') finds the first free
                    // one.
                    _spelledWord = "".PadLeft(_currentWord.Length);
                    // Returns all eight balls to the rack with no slot, visible and draggable.
                    State2_InitializeMedia();
                    break;
                case 2:
                    TimeOutManager.Start(15000);                                            // Wait up to 15s for the user to play the game.
                    NavBar.LegacyShow(false, false);
                    // Letters are rebuilt on every pass, including the retry, so the ball texts
                    // always come from the current word's Letters.
                    InitializeLetters();
                    ShowUnderscores();
                    break;
                case 3:
                    // Balls are enabled only after their letters are attached; WordSpelled
                    // disables them again at the end of an attempt.
                    for (int i = 0; i < NUM_BASKETBALLS; i++)
                    {
                        _basketballs[i].Enable();
                    }
                    UserInput.Enable();
                    // Plays the spell prompt followed by this word's recording, which was loaded
                    // under the word itself as its audio name.
                    StateManager.WaitFor(AudioManager.PlayInstruction(new AudioSequence(new IAudio[] { _spellAudio, _words[_currentWordIndex] })));
                    break;
                case 4:
                    // Holds the state here. Touches on the balls drive the flow until
                    // GoToAppropriateState switches state.
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Handles when words are spelled correctly.
        /// </summary>
        [State(3)]
        public void State3()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    State3_DownloadMedia();
                    break;
                case 1:
                    State3_InitializeMedia();
                    break;
                case 2:
                    // Disable basketballs and play objective complete animation.
                    UserInput.Disable();
                    // Saves the word length for the swish lookup, since _swish has entries only
                    // for lengths 2 to 5.
                    _numLetters = _currentWord.Length;
                    // The hoop parts are hidden while the full-screen animation plays and are
                    // shown again at interaction 4.
                    HideHoop();
                    for (int i=0; i < NUM_BASKETBALLS; i++)
                    {
                        _basketballs[i].Visible = false;
                        _letters[i].Visible = false;
                    }
                    break;
                case 3:
                    _swish[_numLetters].Visible = true;
                    StateManager.WaitFor(_swish[_numLetters].Play());
                    break;
                case 4:
                    // reset and go to next state.
                    ShowHoop();
                    _swish[_numLetters].Visible = false;
                    // Lists the word in light blue, the same colour as the ball letters.
                    AddWord(true);
                    // After the last word (index Length - 1) the game ends in state 6; otherwise
                    // state 2 loads the next word.
                    StateManager.GoToState(_currentWordIndex == _wordList.Length - 1 ? 6 : 2);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Handles when words are spelled incorrectly the first time.
        /// </summary>
        [State(4)]
        public void State4()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    State4_DownloadMedia();
                    break;
                case 1:
                    State4_InitializeMedia();
                    break;
                case 2:
                    UserInput.Disable();
                    HideHoop();
                    for (int i = 0; i < NUM_BASKETBALLS; i++)
                    {
                        _basketballs[i].Visible = false;
                        _letters[i].Visible = false;
                    }
                    break;
                case 3:
                    _brick.Visible = true;
                    StateManager.WaitFor(_brick.Play());
                    break;
                case 4:
                    // reset and go to next state.
                    ShowHoop();
                    _brick.Visible = false;
                    // The hoop is restored before the retry instruction plays.
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct6));
                    break;
                case 5:
                    // Re-enters state 2 at interaction 1, skipping case 0. The word index stays
                    // put and _timesSpelled keeps its value of 1, so the next attempt counts as
                    // the second.
                    StateManager.GoToState(2, 1);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Handles when words are spelled incorrectly the second time.
        /// </summary>
        [State(5)]
        public void State5()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    State5_DownloadMedia();
                    break;
                case 1:
                    // There is no media set-up step here. State 5 is reached only after state 4 on
                    // the same word, so the brick animation has already been placed by
                    // State4_InitializeMedia.
                    UserInput.Disable();
                    HideHoop();
                    for (int i = 0; i < NUM_BASKETBALLS; i++)
                    {
                        _basketballs[i].Visible = false;
                        _letters[i].Visible = false;
                    }
                    break;
                case 2:
                    _brick.Visible = true;
                    StateManager.WaitFor(_brick.Play());
                    // Empties the attempt and clears every isInWord flag, because PlaceBall
                    // appends letters to _spelledWord and uses those flags to avoid reusing a
                    // ball.
                    ResetSpelledWord();
                    break;
                case 3:
                    // reset and go to next state.
                    ShowHoop();
                    _brick.Visible = false;
                    // Puts every ball back on the rack, visible and at full opacity after the
                    // fade-out, and makes a new empty _basketballsInAttemptedWord before the
                    // answer is laid out.
                    State2_InitializeMedia();
                    // Lays the right balls on the slots and hides the rest.
                    CorrectlySpellWord();
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct7));
                    break;
                case 4:
                    // Lists the word in red as missed. No score is recorded here, because the
                    // first miss already recorded false.
                    AddWord(false);
                    // Keeps the answer on screen for two seconds before moving on.
                    StateManager.WaitFor(Delay(2000));
                    break;
                case 5:
                    StateManager.GoToState(_currentWordIndex == _wordList.Length - 1 ? 6 : 2);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }


        /// <summary>
        /// End of game.
        /// </summary>
        [State(6)]
        public void State6()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    State6_DownloadMedia();
                    break;
                case 1:
                    SendScore();                                                            // Send mastery score to system.
                    AudioManager.PlaySfx(_endGameBuzzer, 0.5f, false, false);               // Play buzzer sound effect.
                    UserInput.Disable();
                    for (int i = 0; i < NUM_BASKETBALLS; i++)
                    {
                        _basketballs[i].Disable();
                        _basketballs[i].Visible = false;
                        _letters[i].Visible = false;
                    }
                    // Hides all five dash graphics, since no word is shown at the end.
                    for (int i = 0; i < 5; i++)
                    {
                        _dashGraphics[i].Visible = false;
                    }
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct4));        //Play instruction 4.
                    break;
                case 3:
                    UserInput.Enable();
                    NavBar.EnableButton(NavBarButton.Award, false);
                    NavBar.LegacyShow(false, false);
                    break;
                case 4:
                    // SBS_3 is the clip that AudioManager_AudioStarted and
                    // AudioManager_AudioStopped watch to highlight the award button while it
                    // plays.
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct3));
                    break;
                default :
					StateManager.RepeatInteraction();
					break;
            }
        }

        /// <summary>
        /// Loads the intro and court graphics plus the opening voice-over and ambient loop; their
        /// positions and layers are set by State1_InitializeMedia at the next interaction.
        /// </summary>
        private void State1_DownloadMedia()
        {
            _introScreen = InitializeGraphic("titlescreen");
            _court = InitializeGraphic("court");
            _frontNet = InitializeGraphic("frontnet");
            _frontRim = InitializeGraphic("frontrim");
            _backRim = InitializeGraphic("backrim");
            _introAudio = InitializeAudio("SBS_intro_anim", AudioType.VO, AudioRequirement.Required);
            _instruct1 = InitializeAudio("SBS_1", AudioType.VO, AudioRequirement.Required);
            _instruct5 = InitializeAudio("SBS_5", AudioType.VO, AudioRequirement.Required);
            _ambientSfx = InitializeAudio("amb_loop", AudioType.SFX, AudioRequirement.Required);
        }

        /// <summary>
        /// Places the title screen and court at the origin and stacks the rims and net over the
        /// court using the z constants.
        /// </summary>
        private void State1_InitializeMedia()
        {
            _introScreen.Location = new Point(0, 0);
            _introScreen.ZIndex = INTRO_ZINDEX;
            _court.Location = new Point(0, 0);
            _court.ZIndex = BACKGROUND_ZINDEX;
            _frontNet.Location = new Point(563, 140);
            _frontRim.Location = new Point(6, 17);
            _backRim.Location = new Point(6, 17);
            _frontNet.ZIndex = FRONT_NET_ZINDEX;
            _frontRim.ZIndex = FRONT_RIM_ZINDEX;
            _backRim.ZIndex = BACK_RIM_ZINDEX;
        }

        /// <summary>
        /// Each block is guarded by a null check so graphics and animations are created only once.
        /// </summary>
        private void State2_DownloadMedia()
        {
            if (_basketballs == null)
            {
                _basketballs = new IGraphic[NUM_BASKETBALLS];
                for (int i = 0; i < NUM_BASKETBALLS; i++)
                {
                    // Each ball gets a skin suffix from RandomFactory.Next(4) plus one; its letter
                    // is added later by InitializeLetters.
                    int ballVariant = RandomFactory.Next(4) + 1;
                    _basketballs[i] = InitializeGraphic("basketball_" + ballVariant);
                }
            }
            if (_dashGraphics == null)
            {
                _dashGraphics = new IGraphic[5];
                // Dash graphics are named dash1 to dash5 and stored at indices 0 to 4.
                for (int i = 1; i <= 5; i++)
                { _dashGraphics[i - 1] = InitializeGraphic("dash" + i); }
            }

            // One voice clip per word in the list, named by the word and indexed like _wordList.
            _words = new IAudio[_wordList.Length];
            _spellAudio = InitializeAudio("spell", AudioType.VO, AudioRequirement.Required);
            for (int i = 0; i < _wordList.Length; i++)
            {
                _words[i] = InitializeAudio(_wordList[i].Word, AudioType.VO, AudioRequirement.Required);
            }

            if (_swish == null)
            {
                // Six entries so the array can be indexed directly by word length; indices 0 and 1
                // stay null.
                _swish = new IAnimation[6];
                _swish[2] = InitializeAnimation("SB_swish_2Balls", null, true);
                _swish[3] = InitializeAnimation("SB_swish_3Balls", null, true);
                _swish[4] = InitializeAnimation("SB_swish_4Balls", null, true);
                _swish[5] = InitializeAnimation("SB_swish_5Balls", null, true);
                _brick = InitializeAnimation("SB_brick", null, true);
            }
        }

        private void State2_InitializeMedia()
        {
            // Reset basketballs.
            _basketballsInAttemptedWord = new List<IGraphic>();
            for (int i = 0; i < NUM_BASKETBALLS; i++)
            {
                var basketball = _basketballs[i];
                // Centring the RegPoint makes Location the ball centre, which is what the rack
                // points, slot points and drop rects all use.
                basketball.RegPoint = new Point(basketball.Width / 2, basketball.Height / 2);
                basketball.Location = _ballOnRackPoints[i];
                // origLoc is where PlaceBasketballOnRack slides the ball back to.
                basketball.Vars["origLoc"] = basketball.Location;
                basketball.ZIndex = BASKETBALL_ZINDEX;
                basketball.Visible = true;
                basketball.Opacity = 1.0;
                // index ties the ball to its letter in _letters; CorrectlySpellWord and PlaceBall
                // read it.
                basketball.Vars["index"] = i;
                // Removing DashPosition marks the ball as holding no slot, so the next
                // UpdateSpelledWord call frees nothing.
                basketball.Vars.Remove("DashPosition");
                basketball.Vars["IsBallOnRack"] = true;
                basketball.Dragging.IsEnabled = true;
            }
            // True only on the very first set-up. The handlers are added with +=, so registering
            // them again on the reused balls would make each touch fire more than once.
            if (_currentWordIndex == 0 && _timesSpelled == 0)
            {
                State2_InitializeEventListeners();
                for (int i = 0; i < 5; i++)
                {
                    _dashGraphics[i].Location = _dashPoints[i];
                    _dashGraphics[i].ZIndex = NUMBERS_ZINDEX;
                    _dashGraphics[i].Visible = false;
                }
            }
            // _letters is still null during the first word's interaction 1, because
            // InitializeLetters first runs at interaction 2.
            if (_letters != null)
            {
                for (int i = 0; i < NUM_BASKETBALLS; i++)
                {
                    _letters[i].Vars["isInWord"] = false;
                }
            }
        }

        private void State3_DownloadMedia()
        {
        }

        private void State3_InitializeMedia()
        {
            // Covers exactly the four swish animations that exist, at indices 2 to 5.
            for (int i = 2; i < 6; i++)
            {
                _swish[i].ZIndex = BASKETBALL_ZINDEX;
                _swish[i].Location = new Point(0, 0);
                _swish[i].Visible = false;
            }
        }

        private void State4_DownloadMedia()
        {
            _instruct6 = InitializeAudio("SBS_6", AudioType.VO, AudioRequirement.Required);
        }

        /// <summary>
        /// The brick animation fills the screen from the origin on the ball layer and stays hidden
        /// until state 4 or 5 shows it.
        /// </summary>
        private void State4_InitializeMedia()
        {
            _brick.ZIndex = BASKETBALL_ZINDEX;
            _brick.Location = new Point(0, 0);
            _brick.Visible = false;
        }

        private void State5_DownloadMedia()
        {
            _instruct7 = InitializeAudio("SBS_7", AudioType.VO, AudioRequirement.Required);
        }

        private void State6_DownloadMedia()
        {
            _instruct4 = InitializeAudio("SBS_4", AudioType.VO, AudioRequirement.Required);
            _instruct3 = InitializeAudio("SBS_3", AudioType.VO, AudioRequirement.Required);
            _endGameBuzzer = InitializeAudio("endGame_buzzer", AudioType.SFX, AudioRequirement.Required);
        }

#endregion

        /// <summary>
        /// Initializes the letters for each basketball.
        /// </summary>
        private void InitializeLetters()
        {
            // Old texts are disposed before new ones replace them, once per pass through state 2.
            if (_letters != null)
            {
                for (int i = 0; i < NUM_BASKETBALLS; i++)
                {
                    _letters[i].Dispose();
                }
            }

            _letters = new IText[NUM_BASKETBALLS];

            for (int i = 0; i < NUM_BASKETBALLS; i++)
            {
                int k = i;

                // Ball i gets character i of the word's Letters string. The same character is
                // stored on the ball for UpdateSpelledWord and PlaceBasketballOnRack.
                string currentLetter = _currentLetters[i].ToString();
                _basketballs[i].Vars["letter"] = currentLetter;
                // The text is created with the ball as its parent and placed at the ball's centre.
                _letters[k] = Factory.TextFactory.Create(currentLetter, _basketballs[i]);
                _letters[k].FontSize = 82;
                _letters[k].Vars["isInWord"] = false;
                _letters[k].SetColor(193, 231, 255, 255);
                _letters[k].TextAlignment = TextAlignment.Center;
                _letters[k].RegPoint = new Point(_letters[k].NaturalWidth / 2, _letters[k].NaturalHeight / 2);
                _letters[k].Location = new Point(_basketballs[i].Width / 2, _basketballs[i].Height / 2);
                _letters[k].ZIndex = LETTER_ZINDEX;
            }
        }

        /// <summary>
        /// Reset the spelled word and the letters.
        /// </summary>
        private void ResetSpelledWord()
        {
            // Used only before the scripted answer. Unlike state 2 interaction 1, it leaves
            // _spelledWord empty rather than padded, because PlaceBall builds the word by
            // appending.
            for (int i = 0; i < NUM_BASKETBALLS; i++)
            {
                _letters[i].Vars["isInWord"] = false;
            }
            _currentLetterIndex = 0;
            _spelledWord = "";
        }

        /// <summary>
        /// Show the underscores based on how many letters are in the current word.
        /// </summary>
        private void ShowUnderscores()
        {
            // Shows dashes 0 to length - 1 and hides the rest up to index 4; with five dashes,
            // words of one to five letters fit.
            for (int i = 0; i < _currentWord.Length; i++)
            { _dashGraphics[i].Visible = true; }
            for (int i = _currentWord.Length; i < 5; i++)
            { _dashGraphics[i].Visible = false; }
        }

        /// <summary>
        /// Places the basketballs correctly and makes sure the other basketballs are hidden.
        /// </summary>
        private void CorrectlySpellWord()
        {
            // For each character of the lowercase word, the first ball whose letter text matches
            // and is not yet in the word is placed. Because PlaceBall sets isInWord, repeated
            // letters take different balls: in "book" the second o skips the ball used for the
            // first. The match is an exact string compare, so ball letters must be lowercase to
            // match.
            string word = _currentWord.ToLower();
            for (int i = 0; i < word.Length; i++)
            {
                for (int j = 0; j < _basketballs.Length; j++)
                {
                    int index = (int)_basketballs[j].Vars["index"];
                    if(word.Substring(i, 1) == _letters[index].GetText() &&
                        !(bool)_letters[index].Vars["isInWord"]) {
                        PlaceBall(_basketballs[j]);
                        break;
                    }
                }
            }
            // Balls whose letter was not used are hidden, leaving only the answer on screen.
            for (int i = 0; i < _letters.Length; i++)
            {
                if ((bool)_letters[i].Vars["isInWord"])
                    continue;
                _letters[i].Visible = false;
                _basketballs[i].Visible = false;
            }
        }

        /// <summary>
        /// Adds a word to the list of spelled words
        /// </summary>
        /// <param name="isCorrect">Is the word spelled correctly?</param>
        private void AddWord(bool isCorrect)
        {
            // Slot n of _correctWordPoints holds the n-th finished word. The 14 points run four
            // per column, top to bottom, in columns from left to right.
            IText newWord = InitializeText(_currentWord, FONT_SIZE);
            // Light blue marks a word spelled right; red marks a missed word.
            if (isCorrect) { newWord.SetColor(193, 231, 255, 255); }
            else { newWord.SetColor(255, 0, 0, 255); }
            newWord.Location = _correctWordPoints[_correctWords.Count];
            newWord.ZIndex = CORRECT_WORDS_ZINDEX;
            _correctWords.Add(newWord);
        }

        /// <summary>
        /// Records a word's spelled status to the score data.
        /// </summary>
        /// <param name="response">Was it first time correct?</param>
        private void RecordScore(bool response)
        {
            // The key is the word in lowercase plus "_spell". Dictionary.Add throws on an existing
            // key, so a word listed twice would throw here. Otherwise each word records once, on
            // its first attempt.
            _scoringData.Add(_wordList[_currentWordIndex].Word.ToLower() + "_spell", response);
        }
    
        /// <summary>
        /// Sends the mastery scores to the system piece.
        /// </summary>
        private void SendScore()
        {
            SetMasteryScoresData(_scoringData);
        }

        /// <summary>
        /// Hides the basketball goals.
        /// </summary>
        private void HideHoop()
        {
            // Hides the rim and net layers so the swish or brick animation is seen alone.
            _frontRim.Visible = false;
            _backRim.Visible = false;
            _frontNet.Visible = false;
        }

        private void ShowHoop()
        {
            _frontRim.Visible = true;
            _backRim.Visible = true;
            _frontNet.Visible = true;
        }

        /// <summary>
        /// Initializes the event listeners for each basketball
        /// </summary>
        private void State2_InitializeEventListeners()
        {
            // startLoc and isMoved are declared inside the loop, so each ball's lambdas capture
            // their own copies, as they do with basketball.
            for (int i = 0; i < NUM_BASKETBALLS; i++)
            {
                Point startLoc = new Point(0, 0);
                bool isMoved = false;
                var basketball = _basketballs[i];
                basketball.PressBegan += (s, e) =>
                {
                    // Drops every ball back to the idle layer, then lifts the pressed ball to 8 so
                    // it draws over the others while dragged.
                    foreach (IGraphic b in _basketballs) b.ZIndex = BASKETBALL_ZINDEX;
                    basketball.ZIndex = BASKETBALL_DRAGGING_ZINDEX;
                    startLoc = e.Point;
                    isMoved = false;
                };
                basketball.PressMoved += (s, e) =>
                {
                    // Movement of more than 10 pixels from the press point turns the press into a
                    // drag; anything shorter counts as a tap.
                    if (startLoc.DistanceFrom(e.Point) > 10) isMoved = true;
                };
                basketball.PressEnded += (s, e) =>
                {
                    // A tap on a rack ball sends it to the first empty slot, the first space in
                    // _spelledWord. A tap on a placed ball returns it to the rack. If no slot is
                    // free, IndexOf gives -1 and PlaceBasketballOnDash ignores the tap.
                    if (!isMoved)
                    {
                        if ((bool)basketball.Vars["IsBallOnRack"])
                        { PlaceBasketballOnDash(basketball, _spelledWord.IndexOf(' ')); }
                        else
                        { PlaceBasketballOnRack(basketball); }
                    }
                    else
                    {
                        // A drag drops the ball into the first slot within the word's length that
                        // is empty and whose rect holds the ball centre; slots past the word
                        // length are never tested. If none matches, including a drop on an
                        // occupied slot, the ball goes back to the rack.
                        for (int j = 0; j < _currentWord.Length; j++)
                        {
                            if (_spelledWord[j].Equals(' ') && _ballOnDashRects[j].Contains(basketball.Location))
                            {
                                PlaceBasketballOnDash(basketball, j);
                                return;
                            }
                        }
                        PlaceBasketballOnRack(basketball);
                    }
                };
            }
        }
        /// <summary>
        /// Called once all the letters of the word have been placed.
        /// </summary>
        private void WordSpelled()
        {
            // Disables and fades every ball so no further touch can change the attempt, then
            // judges it.
            for (int i = 0; i < NUM_BASKETBALLS; i++)
            {
                _basketballs[i].Disable();
                _basketballs[i].FadeOut(200, 0);
            }
            _basketballsInAttemptedWord.Clear();
            GoToAppropriateState();
        }
        /// <summary>
        /// Update the spelled word.
        /// </summary>
        /// <param name="basketball">The basketball whose letter will be added.</param>
        /// <param name="position">The position where the basketball will be placed.</param>
        private void UpdateSpelledWord(IGraphic basketball, int position)
        {
            // Frees the slot the ball held, if any, then writes the ball's letter at the new slot.
            // With "cat", "   " plus the a ball at slot 1 gives " a "; moving that ball to slot 0
            // first restores "   " and then gives "a  ". A position of -1 only frees the old slot.
            int prevPos = basketball.Vars.ContainsKey("DashPosition") ? (int)basketball.Vars["DashPosition"] : -1;
            if(prevPos >= 0)
            {
                _spelledWord = _spelledWord.Substring(0, prevPos) + " " + _spelledWord.Substring(prevPos + 1);
                basketball.Vars.Remove("DashPosition");
            }
            if(position >= 0)
            {
                _spelledWord = _spelledWord.Substring(0, position) + (string)basketball.Vars["letter"] + _spelledWord.Substring(position + 1);
                basketball.Vars["DashPosition"] = position;
            }
            LoggingManager.Debug("Spelled word: " + _spelledWord);
        }

        private void PlaceBasketballOnDash(IGraphic basketball, int x)
        {
            // x is -1 when a tap finds no free slot; nothing moves then.
            if (x < 0) { return; }
            Point point = _ballOnDashPoints[x];
            basketball.SlideTo(point, 200, easingTime: 0);
            // Clearing IsBallOnRack makes the next tap on this ball send it back to the rack.
            basketball.Vars["IsBallOnRack"] = false;
            UpdateSpelledWord(basketball, x);
            // Filling the last slot judges the attempt straight away, with no separate submit
            // step.
            if (_spelledWord.IndexOf(' ') < 0) { WordSpelled(); }    //all the letters have been spelled
        }

        private void PlaceBasketballOnRack(IGraphic basketball)
        {
            // Slides the ball back to the rack spot saved in State2_InitializeMedia and frees its
            // slot.
            Point origLoc = (Point)basketball.Vars["origLoc"];
            basketball.SlideTo(origLoc, 200, easingTime: 0);
            basketball.Vars["IsBallOnRack"] = true;
            UpdateSpelledWord(basketball, -1);
            string letter = (string)basketball.Vars["letter"];
            // Highlights the ball when its letter occurs in the word as stored, using a
            // case-sensitive Contains.
            if (_currentWord.Contains(letter))
            {
                basketball.Highlight();
            }
        }
        /// <summary>
        /// Places the appropriate ball and letter as the spelled word.
        /// </summary>
        /// <param name="basketball">The basketball.</param>
        private void PlaceBall(IGraphic basketball)
        {
            // Scripted placement for state 5. It appends the letter instead of writing it at a
            // slot, and sets the ball's Location straight to the slot chosen by
            // _currentLetterIndex, with no slide.
            basketball.Vars["IsBallOnRack"] = false;
            int index = (int)basketball.Vars["index"];
            _spelledWord += _letters[index].GetText();
            _letters[index].Vars["isInWord"] = true;
            basketball.Location = _ballOnDashPoints[_currentLetterIndex];
            _letters[index].Location = new Point(basketball.Width / 2, basketball.Height / 2);
            _currentLetterIndex++;
            // Each new placement disables the balls placed before it.
            foreach (IGraphic b in _basketballsInAttemptedWord) 
                b.Disable();
            _basketballsInAttemptedWord.Add(basketball);

            _letters[index].Visible = true;
        }

        /// <summary>
        /// Starts the appropriate state when a word has been spelled.
        /// </summary>
        private void GoToAppropriateState()
        {
            // Counts this attempt first, so 1 means the first attempt and 2 the retry.
            _timesSpelled++;

            for (int i = 0; i < NUM_BASKETBALLS; i++)
            {
                _basketballs[i].FadeOut(200, 0);
                _basketballs[i].Disable();
            }

            for (int i = 0; i < NUM_BASKETBALLS; i++)
            {
                // Only letters flagged isInWord stay visible.
                if (!(bool)_letters[i].Vars["isInWord"])
                {
                    _letters[i].Visible = false;
                }
            }

            // The attempt is compared with the lowercase word. A first-try match records true,
            // adds a green bit and goes to state 3; a match on the retry adds a yellow bit and
            // goes to state 3, with the score already recorded as false.
            if (_spelledWord == _currentWord.ToLower())
            {
                //correctly spelled word
                if (_timesSpelled == 1)
                {
                    RecordScore(true);
                    RewardManager.AddBoosterBit(BoosterBitColor.Green);
                }
                else
                {
                    RewardManager.AddBoosterBit(BoosterBitColor.Yellow);
                }
                StateManager.GoToState(3);
            }
            else
            {
                // A first-try miss records false and goes to state 4 for one retry; a miss on the
                // retry adds a red bit and goes to state 5 to show the answer.
                if (_timesSpelled == 1)
                {
                    RecordScore(false);
                    StateManager.GoToState(4);
                }
                else
                {
                    RewardManager.AddBoosterBit(BoosterBitColor.Red);
                    StateManager.GoToState(5);
                }
                
            }
        }

        /// <summary>
        /// Highlights the award button while the SBS_3 clip plays at the end of state 6;
        /// AudioManager_AudioStopped removes the highlight when that clip stops. Other clips are
        /// ignored.
        /// </summary>
        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            if (e.AudioRecord.Name == "SBS_3")
            {
                NavBar.Highlight(NavBarButton.Award);
            }
        }

        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            if (e.AudioRecord.Name == "SBS_3")
            {
                NavBar.Unhighlight(NavBarButton.Award);
            }
        }
    }


}
