/*
 * Runs a drag-to-answer word-recognition activity as a chain of numbered states. The player hears
 * three word choices on draggable buttons and drags one onto an answer spot under the shown word,
 * while a row of footprints tracks progress along a trail that kids sprites walk across. Each
 * state method switches on StateManager.Interaction, so its cases run as ordered steps, and press,
 * audio and timer callbacks move between states with GoToState and GoToInteraction. Shared fields
 * carry the word index, the first-try flag, the kids' position and the score counters between
 * states and handlers. After the last word the score is saved and spoken, and 80 percent or better
 * opens a clickable reward scene that a 30 second timer closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTix;
using QuaviTix.Effects;
using QuaviTix.DynamicDataPOCOs;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;


namespace SelvoVel.WordSurvivor
{
    /// <summary>
    /// The class derives from Activity. The overridden Init, audio hooks, LetsGo and Dispose plug
    /// into that base, and each [State] method is keyed by one of the state constants below.
    /// </summary>
    [ProductFeature(Product.Reading)]
    [ActivityVisibility(ReleaseLevel.Alpha, ReleaseVisibility.Internal)]
    [ActivitySequenceName("RecognizeWords")]
    public class WordSurvivor : Activity
    {
        #region InteractionEnum
        /// <summary>
        /// These are the state ids used by the [State] attributes and by GoToState. No constant
        /// here has the value 11, so GOOD_JOB_STATE is 12 and ACTIVITY_COMPLETE_STATE is 13.
        /// </summary>
        protected const int INITIALIZE_STATE = 1;
        protected const int INTRO_PART1_STATE = 2;
        protected const int INTRO_PART2_STATE = 3;
        protected const int PICK_STATE = 4;
        protected const int INCORRECT_STATE = 5;
        protected const int CORRECT_STATE = 6;
        protected const int CORRECT_PART2_STATE = 7;
        protected const int LAST_WORD_STATE = 8;
        protected const int NO_REWARD_STATE = 9;
        protected const int REWARD_STATE = 10;
        protected const int GOOD_JOB_STATE = 12;
        protected const int ACTIVITY_COMPLETE_STATE = 13;
        #endregion // InteractionEnum


        #region ZIndex
        /// <summary>
        /// Draw order from back to front is background 98, then trail, boxes and buttons 103, word
        /// 104, kids 105, reward 106, overlay 107 and the no-press veil 108. A button being dragged
        /// is lifted to 9999 in Button_PressBegan and dropped back to 103 when the press ends.
        /// </summary>
        private const int BACKGROUND_ZINDEX = 98;
        private const int MAP_HIGHLIGHT_ZINDEX = 103;
        private const int KID_ZINDEX = 105;
        private const int WORD_ZINDEX = 104;
        private const int REWARD_ZINDEX = 106;
        private const int BACKGROUND_OVERLAY_ZINDEX = 107;
        private const int HIDE_BACKGROUND_ZINDEX = 108;
        #endregion

        /// <summary>
        /// There is one correct word and two distractors. This count sizes _buttons,
        /// _firstTimeButtonsClicked, _wordAudioArray's use and the shuffle from generateIntArray.
        /// </summary>
        private const int NUM_BUTTONS = 3;
        /// <summary>
        /// ScoreActivity saves the kids' final footprint index under this key.
        /// </summary>
        private const string START_STEP_VARNAME = "CurrentKidsStep";

        // data retrieved from the XML
        private List<WordSurvivorWordData> _wordData;
        /// <summary>
        /// The main background, overlay, reward scene, trail signs and reward hotspots are read
        /// from this. Background entries 0, 1 and 2 are all indexed, so the list needs at least
        /// three.
        /// </summary>
        private WordSurvivorRewardData _rewardData;
        private List<string> _trailSigns;
        private List<string> _backgroundGraphics;

        private IGraphic _background;
        private IGraphic _backgroundOverlay;
        /// <summary>
        /// These are the three draggable choice buttons. Each one carries the Vars "index",
        /// "soundIndex", "correct" and "originalLocation", which the press handlers and state steps
        /// read.
        /// </summary>
        private IButtonSprite[] _buttons;
        /// <summary>
        /// A button's flag is set on its first press. During the intro, AudioManager_AudioStopped
        /// moves on once all three are true, and the click-to-hear cue flashes only the buttons
        /// that are still false.
        /// </summary>
        private bool[] _firstTimeButtonsClicked;
        private IGraphic _choiceBox;
        private IGraphic _answerBox;
        /// <summary>
        /// This is the drop target inside the answer box. A press that ends inside its screen
        /// bounds counts as an answer.
        /// </summary>
        private IButtonSprite _answerSpot;
        private IGraphic _rewardScene;
        private List<RewardHotSpot> _rewardHotSpots;
        
        /// <summary>
        /// There is one entry per skill name, true when that skill's word was right on the first
        /// try. A second word with the same skill name overwrites the earlier entry.
        /// </summary>
        private Dictionary<string, bool> _masteryScoresData = new Dictionary<string, bool>();

        private IGraphic _trail;
        /// <summary>
        /// There is one footprint per question, in trail order. Each is lit as correct or shown
        /// depressed when its word is answered.
        /// </summary>
        private List<IButtonSprite> _footsteps;
        private IGraphic _trailStartSign;
        private IGraphic _trailEndSign;
        private IGraphic _kids;

        private IAudio _instruct1;
        private IAudio _instruct2;
        private IAudio _instruct3;
        /// <summary>
        /// Five good-job clips are loaded on the first visit to GOOD_JOB_STATE and reused
        /// afterwards.
        /// </summary>
        private IAudio[] _instruct4GoodJob;
        private AudioSequence _scoreAudio;
        private IAudio _instruct6;
        private IAudio _instruct7;
        private IAudio _instruct8;
        private IAudio _instructClickToHear;
        private IAudio _letsGo;
        private IAudio _stretchWord;
        /// <summary>
        /// Slot 0 holds the target word's audio and slots 1 and 2 hold the distractors. Buttons
        /// reach their slot through the "soundIndex" var.
        /// </summary>
        private IAudio[] _wordAudioArray;

        private IAudio _introMusic;
        private IAudio _footstepsAudio;
        private IAudio _incorrect;
        private IAudio _correct;
        private IActivityTimer _allowedRewardTimer;
        private IActivityTimer _moveKidsTimer;

        private IText _word;
        /// <summary>
        /// This is the index into _wordData of the word being asked. CORRECT_PART2_STATE advances
        /// it.
        /// </summary>
        private int _currentWord;
        /// <summary>
        /// This is the footprint the kids are walking toward. It goes up by one each time a walking
        /// move finishes.
        /// </summary>
        private int _currentKidsStep;
        /// <summary>
        /// This becomes true after the fourth incremental tick. It stays true until the next move's
        /// first tick, which the last word's advance relies on.
        /// </summary>
        private bool _finishedIncrementalMove;
        /// <summary>
        /// Counts the ticks, 1 to 4, of the current incremental move, and resets to 0 when the move
        /// ends.
        /// </summary>
        private int _incrementalStep;
        /// <summary>
        /// Holds the button that is correct this round, taken from the first entry of the shuffled
        /// indices.
        /// </summary>
        private int _correctButtonIndex;
        /// <summary>
        /// Reset to true for each new word and cleared by any wrong drop. It decides scoring, the
        /// footprint look and whether presses stop the retry flash.
        /// </summary>
        private bool _correctOnFirstTry;
        private GameType _gameType;
        private IRandomFactory _generator;
        private bool _incremental;
        private bool _goodJobAudioUninitialized;
        /// <summary>
        /// True from a press start until the press end clears the button's highlight.
        /// </summary>
        private bool _audioPlaying;
        /// <summary>
        /// Lets the first kids move after the intro fire after 1 ms instead of 250 ms.
        /// </summary>
        private bool _firstStep;
        private int _totalQuestions;
        private int _numQuestionsAnsweredCorrectly;
        /// <summary>
        /// Counts wrong drops, not words.
        /// </summary>
        private int _numQuestionsAnseredIncorrectly;
        private IRectangleSprite _noPressArea;
        /// <summary>
        /// Holds the target words answered wrong. A word is added on each wrong drop.
        /// </summary>
        private List<string> _unmastered;
        public enum GameType
        {
            Hat,
            Lemur
        }

        /// <summary>
        /// Construct the activity.
        /// </summary>
        /// <param name="dependencies">Activity dependencies</param>
        public WordSurvivor(ActivityDependencies dependencies)
            : base(dependencies)
        {
        }

        protected override void Init()
        {
            // Loads reward and word data for the current DataSet. The question count fixes the
            // number of footprints and the last-word test, and later code reads _wordData[0] and
            // _footsteps[0], so the data needs at least one word.
            WordSurvivorRewardsDataProvider rewardsProvider = new WordSurvivorRewardsDataProvider("DynamicData/WordSurvivorRewards.json", DynamicDataProvider);
            _rewardData = rewardsProvider.GetData(DataSet);

            WordSurvivorDataProvider provider = new WordSurvivorDataProvider(DynamicDataProvider);
            _wordData = provider.GetQuestions(DataSet);

            _totalQuestions = _wordData.Count;
            _buttons = new IButtonSprite[NUM_BUTTONS];
            _firstTimeButtonsClicked = new bool[NUM_BUTTONS];
            _footsteps = new List<IButtonSprite>();
            // Every random choice here (game theme, button shuffle, good-job clip, reward sound)
            // comes from this one generator.
            _generator = RandomFactory;
            _currentWord = 0;
            _finishedIncrementalMove = false; 
            _currentKidsStep = 0;
            _incrementalStep = 0;
            _correctOnFirstTry = true;
            _goodJobAudioUninitialized = true;
            _audioPlaying = false;
            _firstStep = true;
            _unmastered = new List<string>();
        }

        /// <summary>
        /// Protected read-only views of private state for derived classes. They hand back the live
        /// objects, so for example the Buttons array's elements can still be changed through it.
        /// </summary>
        protected int CorrectButtonIndex
        {
            get { return _correctButtonIndex; }
        }

        protected IButtonSprite[] Buttons
        {
            get { return _buttons; }
        }

        protected IButtonSprite AnswerSpot
        {
            get { return _answerSpot; }
        }

        protected IAudio[] WordAudioArray
        {
            get { return _wordAudioArray; }
        }

        protected IAudio Correct
        {
            get { return _correct; }
        }

        protected IAudio Incorrect 
        {
            get { return _incorrect; }
        }

        protected IGraphic RewardScene
        {
            get { return _rewardScene; }
        }

        protected int NumQuestionsAnsweredCorrectly 
        {
            get { return _numQuestionsAnsweredCorrectly; }
        }

        protected int NumQuestionsAnsweredIncorrectly 
        {
            get { return _numQuestionsAnseredIncorrectly; }
        }

        protected List<RewardHotSpot> RewardHotSpots
        {
            get { return _rewardHotSpots; }
        }

        protected IGraphic AnswerBox
        {
            get { return _answerBox; }
        }

        protected IRectangleSprite NoPressArea
        {
            get { return _noPressArea; }
        }

        protected IActivityTimer RewardTimer
        {
            get { return _allowedRewardTimer; }
        }

        protected int TotalQuestions
        {
            get { return _totalQuestions; }
        }

        protected bool Test_correctOnFirstTry
        {
            get { return _correctOnFirstTry; }
        }

        #region States
        
        /// <summary>
        /// Initializes the activity
        /// </summary>
        [State(WordSurvivor.INITIALIZE_STATE)]
        public void State1()
        {
            // There are five setup steps, one per interaction: sound effects, the closing cue,
            // graphics and buttons, layout, and then the first word before leaving for the intro.
            switch (StateManager.Interaction)        
            {
                case 0:
                    _introMusic = InitializeAudio("intro", AudioType.SoundFx, requirement: AudioRequirement.LogicalRequired);
                    _incorrect = InitializeAudio("incorrect", AudioType.SoundFx, requirement: AudioRequirement.LogicalRequired);
                    _correct = InitializeAudio("correct", AudioType.SoundFx, requirement: AudioRequirement.LogicalRequired);
                    _footstepsAudio = InitializeAudio("footsteps", AudioType.SoundFx, requirement: AudioRequirement.LogicalRequired);
                    break;
                case 1:
                    _letsGo = InitializeAudio("RW_letsgo", AudioType.Instruction);
                    break;
                case 2:
                    _backgroundGraphics = _rewardData.Background;
                    _background = InitializeGraphic(_backgroundGraphics[0]);
                    _choiceBox = InitializeGraphic("RW_Choice_Box");
                    _trail = InitializeGraphic("RW_Map_backdrop");
                    _answerBox = InitializeGraphic("RW_Word_and_Answer_Box");
                    _trailStartSign = InitializeGraphic(_rewardData.TrailStartSign, parent:_trail);
                    _trailEndSign = InitializeGraphic(_rewardData.TrailEndSign, parent: _trail);
                    _kids = InitializeGraphic("rightkids", parent: _trail);
                    // Footprints alternate, with even indices using the right foot and odd indices
                    // the left. For example, five questions give right, left, right, left, right.
                    for (int i = 0; i < _totalQuestions; i++)
                    {
                        if (i % 2 == 0)
                        {
                            _footsteps.Add(InitializeButtonSprite("RW_Footprint_Right_Dim", "RW_Footprint_Right_Correct", "RW_Footprint_Right_Wrong", parent: _trail));
                        }
                        else
                        {
                            _footsteps.Add(InitializeButtonSprite("RW_Footprint_Left_Dim", "RW_Footprint_Left_Correct", "RW_Footprint_Left_Wrong", parent: _trail));
                        }
                    }

                    // Next(2) yields 0 or 1. A 1 picks the hat theme and a 0 the lemur theme,
                    // which decides the button art and several instruction clips.
                    int rand = _generator.Next(2);
                    _gameType = rand == 1 ? GameType.Hat : GameType.Lemur;
                    DownloadButtons(_gameType);
                    break;
                case 3:
                    // This step places objects created in step 2, including _answerSpot and the
                    // buttons from DownloadButtons, so it must follow that step.
                    _background.ZIndex = BACKGROUND_ZINDEX;
                    _background.Location = new Point(0, 0);
                    _trail.ZIndex = MAP_HIGHLIGHT_ZINDEX;
                    _trail.Location = new Point(30, 410);
                    _choiceBox.ZIndex = MAP_HIGHLIGHT_ZINDEX;
                    _choiceBox.Location = new Point(30, 25);
                    _answerBox.ZIndex = MAP_HIGHLIGHT_ZINDEX;
                    _answerBox.Location = new Point(230, 25);
                    _answerBox.Enable();
                    // Centers the answer spot horizontally inside its parent answer box, 200 units
                    // down.
                    _answerSpot.Location = new Point(_answerBox.Width / 2 - _answerSpot.Width / 2, 200);
                    _answerSpot.ZIndex = MAP_HIGHLIGHT_ZINDEX;

                    // Buttons stack down the midline of the choice box, 47 from the top, each
                    // below the last by the first button's height. With a height of 90 they sit at
                    // y 47, 137 and 227. Each start spot is saved in "originalLocation" so a drop
                    // can put the button back.
                    int buttonYOffset = 0;
                    for (int i = 0; i < NUM_BUTTONS; i++)
                    {
                        _buttons[i].ZIndex = MAP_HIGHLIGHT_ZINDEX;
                        _buttons[i].Location = new Point(30 + _choiceBox.Width / 2 - _buttons[i].Width / 2, 47 + buttonYOffset);
                        _buttons[i].Visible = false;
                        _buttons[i].Vars["originalLocation"] = _buttons[i].Location;
                        buttonYOffset += (int)_buttons[0].Height;
                    }

                    // Lays out the signs, footprints and kids' start now that the footprint count
                    // and all sizes are known.
                    SetupTrail();
                    break;
                case 4:
                    // Builds word 0 highlighted and hidden. Intro step 2 shows it.
                    InitializeWord();
                    _kids.ZIndex = KID_ZINDEX;
                    _kids.Visible = false;
                    StateManager.GoToState(INTRO_PART1_STATE);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(WordSurvivor.INTRO_PART1_STATE)]
        public void State2()
        {
            // Intro part one plays the music and the first cue, then reveals the kids, the word
            // and the buttons with dragging off. On a first-ever run it plays the click-to-hear
            // cue, whose Started and Stopped handlers flash, and then stop flashing, the buttons
            // not yet pressed.
            switch (StateManager.Interaction)    
            {
                case 0:
                    _instruct1 = InitializeAudio("RW_1", AudioType.Instruction);               
                    _instruct2 = InitializeAudio((_gameType == GameType.Hat)
                                                     ? "RW_2_hat"
                                                     : "RW_2_lemur", AudioType.Instruction);
                    // The click-to-hear clip and its flash handlers exist only on a first-ever
                    // run. Later runs go to INTRO_PART2_STATE from step 2 and never use them.
                    if (IsFirstTimeEver)
                    {
                        _instructClickToHear = InitializeAudio((_gameType == GameType.Hat) ? "RW_9" : "RW_10",
                                                               AudioType.Instruction);
                        _instructClickToHear.Started += _instructClickToHear_Started;
                        _instructClickToHear.Stopped += _instructClickToHear_Stopped;
                    }
                    break;
                case 1:
                    AudioManager.PlaySfx(_introMusic, 0.35f);

                    // The first instruction audio is a quick cue that is only played after the transition screen is gone, and we've given the music
                    // a split second to star playing.
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct1));
                    break;
                case 2:
                    _kids.Visible = true;
                    _word.Visible = true;

                    for (int i = 0; i < NUM_BUTTONS; ++i)
                    {
                        _buttons[i].Visible = true;

                        // Don't allow buttons to be dragged until we instruct them about it
                        // so they don't get confused.
                        _buttons[i].Dragging.IsEnabled = false;
                    }

                    if (IsFirstTimeEver)
                    {
                        StateManager.WaitFor(AudioManager.PlayInstruction(_instructClickToHear));
                    }
                    else
                    {
                        // Go to the third instruction straight away if it isn't the kids
                        // first time.
                        StateManager.GoToState(INTRO_PART2_STATE);
                    }
                    break;
                case 3:
                    // On the first-ever path this gives word 0's buttons their vars and press
                    // handlers, so the player can press them to hear the words. PICK_STATE skips
                    // the same call for word 0 on that path, so the handlers are attached once.
                    InitializeButtons();
                    break;
                case 4:
                    HighlightableHelperMethods.Unhighlight(_word);
                    EnableUserInput(15000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Continues after the instruction screen, allows the user to select a response.
        /// </summary>
        [State(WordSurvivor.INTRO_PART2_STATE)]
        public void State3()
        {
            // Intro part two turns dragging on and plays the second instruction. It waits for the
            // instruction, with input disabled, only on a first-ever run, then enables input and
            // moves to PICK_STATE.
            switch (StateManager.Interaction)    
            {
                case 0:
                    foreach (IButtonSprite button in _buttons)
                        button.Dragging.IsEnabled = true;

                    if (IsFirstTimeEver)
                    {
                        DisableUserInput(true);

                        // In the ideal case we would wait, to give the word text a chance to flash for the instruction audio.
                        // But the intro music isn't necessarily done when they click on a button, it might be losing volume at first.
                        StateManager.WaitFor(AudioManager.PlayInstruction(_instruct2));
                    }
                    else
                        AudioManager.PlayInstruction(_instruct2);
                    break;
                case 1:
                    EnableUserInput(15000, false);

                    // Makes the first kids move after the intro use the short timer in MoveKids.
                    _firstStep = true;
                    break;
                case 2:
                    AudioManager.InterruptSingleChannelSfx(); // stop the dopey lemur music if it's there
                    break;
                case 3:
                    StateManager.GoToState(PICK_STATE);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Waits for the user to select an item.
        /// </summary>
        [State(WordSurvivor.PICK_STATE)]
        public void State4()
        {
            // Sets up each word. Step 0 is empty, and CORRECT_PART2_STATE re-enters at step 1
            // after advancing _currentWord, so the word is rebuilt and the first-try flag is reset
            // there.
            switch (StateManager.Interaction)    
            {
                case 0:
                    break;
                case 1:
                    InitializeWord();
                    _correctOnFirstTry = true;
                    break;
                case 2:
                    HighlightableHelperMethods.Unhighlight(_word);
                    _word.Visible = true;
                    break;
                case 3:
                    // The answer spot loses the highlight set by the last correct drop. The guard
                    // below is false only for word 0 on a first-ever run, where intro step 3
                    // already prepared the buttons.
                    HighlightableHelperMethods.Unhighlight(_answerSpot);

                    // If it is the first item dont initialize the buttons
                    if(!IsFirstTimeEver || _currentWord != 0)
                        InitializeButtons();

                    // Buttons go back to their saved start spots and lose the gray left by a miss
                    // on the previous word. This includes the correct button hidden by the last
                    // drop, which InitializeButtons made visible again.
                    foreach (IButtonSprite button in _buttons)
                    {
                        button.Location = (Point) button.Vars["originalLocation"];
                        button.Ungray();
                    }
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
        /// Handles the user selecting an incorrect answer
        /// </summary>
        [State(WordSurvivor.INCORRECT_STATE)]
        public void State5()
        {
            // Handles a wrong drop. It records the miss, grays and disables both distractors and
            // plays the incorrect sound, then speaks the stretched word with the word highlighted,
            // and then plays the third instruction while the correct button flashes.
            switch (StateManager.Interaction)    
            {
                case 0:
                    _instruct3 = InitializeAudio("RW_3", AudioType.Instruction);

                    // The word is added on every wrong drop, so the same word may appear more than
                    // once.
                    _unmastered.Add(_wordData[_currentWord].TargetWord);

                    _stretchWord = InitializeAudio(_wordData[_currentWord].EnglishFilename + "_stretch",
                                                   AudioType.Instruction);

                    _correctOnFirstTry = false;
                    _numQuestionsAnseredIncorrectly++;
                    // A purple booster bit is added per wrong drop, matching the incorrect counter
                    // above.
                    RewardManager.AddBoosterBit(BoosterBitColor.Purple);
                    
                    // wait until the audio is done to enable user input
                    DisableUserInput(true);

                    // Gray out incorrect answers
                    for (int i = 0; i < NUM_BUTTONS; i++)
                    {
                        // After this loop only the correct button stays enabled for the retry.
                        if ((bool) _buttons[i].Vars["correct"] == false)
                        {
                            _buttons[i].Disable();
                            _buttons[i].Gray();
                        }
                    }

                    AudioManager.PlaySfx(_incorrect, 0.5f);
                    break;
                case 1:
                    HighlightableHelperMethods.Highlight(_word);
                    StateManager.WaitFor(AudioManager.PlayInstruction(_stretchWord));
                    break;
                case 2:
                    HighlightableHelperMethods.Unhighlight(_word);
                    EnableUserInput(15000, false);
                    // A Started handler is added on each visit, but _instruct3 is a fresh clip
                    // from step 0 each time, so it fires once per playback.
                    _instruct3.Started += Instruct3Started;
                    AudioManager.PlayInstruction(_instruct3);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Flashes the first button whose "correct" var is true, which is the one to drag on the
        /// retry. Button_PressBegan and Button_PressEnded stop the flash once any button is pressed
        /// after a miss.
        /// </summary>
        private void Instruct3Started(object sender, AudioEventArgs audioEventArgs)
        {
            for (int i = 0; i < NUM_BUTTONS; i++)
            {
                if ((bool) _buttons[i].Vars["correct"])
                {
                    HighlightableHelperMethods.StartFlashing(_buttons[i]);
                    return;
                }
            }
        }

        [State(WordSurvivor.CORRECT_STATE)]
        public void State6()
        {
            // Handles a correct drop. It scores the answer, plays the correct sound and the target
            // word, starts the looping footstep sound and walks the kids. moveKidsHandler
            // re-enters at step 3 for each walking tick and requests CORRECT_PART2_STATE when the
            // move is done.
            switch (StateManager.Interaction)    
            {
                case 0:
                    string masteryName = _wordData[_currentWord].SkillName;

                    // Only first-try answers raise the score and earn a green booster bit. A
                    // correct retry still writes false for the skill into the mastery map.
                    if (_correctOnFirstTry)
                    {
                        _numQuestionsAnsweredCorrectly++;
                        RewardManager.AddBoosterBit(BoosterBitColor.Green);
                    }

                    _masteryScoresData[masteryName] = _correctOnFirstTry;
                    // Stores _instruct2 as the last instruction before the next word begins.
                    AudioManager.SetLastInstruction(_instruct2);
                    break;
                case 1:
                    DisableUserInput(true); 
                    AudioManager.PlaySfx(_correct, 0.5f);
                    break;
                case 2:
                    HighlightableHelperMethods.Highlight(_word);
                    // Slot 0 always holds the target word, whichever button carried it.
                    StateManager.WaitFor(AudioManager.Play(_wordAudioArray[0]));
                    break;
                case 3:
                    AudioManager.PlaySfx(_footstepsAudio, 0.35f, true, true);
                    break;
                case 4:
                    // The footprint at _currentKidsStep is lit for a first-try answer and shown
                    // depressed after a miss. It is the footprint the kids are walking toward.
                    MoveKids(true);
                    if (_correctOnFirstTry)
                        HighlightableHelperMethods.Highlight(_footsteps[_currentKidsStep]);
                    else
                        _footsteps[_currentKidsStep].ShowDepressed();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(WordSurvivor.CORRECT_PART2_STATE)]
        public void State7()
        {
            // Finishes a word. It stops the footstep loop, may insert a good-job break, goes to
            // LAST_WORD_STATE on the last word, and otherwise advances to the next word.
            switch (StateManager.Interaction)    
            {
                case 0:
                    AudioManager.InterruptSingleChannelSfx(); // stop the dopey hat music if it's there
                    break;
                case 1:
                    break;
                case 2:
                    // On a first-try answer that is not the last word, a good-job break plays when
                    // the correct count ends in 3 or 8, that is at 3, 8, 13, 18 and so on. For
                    // example, an eighth correct answer gives 8 % 10 == 8 and plays one.
                    if (_currentWord != _totalQuestions - 1)
                    {
                        if (_correctOnFirstTry)
                        {
                            if (_numQuestionsAnsweredCorrectly % 10 == 3 || _numQuestionsAnsweredCorrectly % 10 == 8)
                            {
                                StateManager.GoToState(GOOD_JOB_STATE);
                            }
                        }
                    }
                    break;
                case 3:
                    // GOOD_JOB_STATE returns to this step, past the check above, so each word gets
                    // at most one break.
                    if ((_currentWord == _totalQuestions - 1))
                    {
                        StateManager.GoToState(LAST_WORD_STATE);
                    }
                    break;
                case 4:
                    // Re-enters PICK_STATE at step 1, skipping its empty step 0, to set up the
                    // next word.
                    _currentWord++;
                    StateManager.GoToState(PICK_STATE);
                    StateManager.GoToInteraction(1);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(WordSurvivor.LAST_WORD_STATE)]
        public void State8()
        {
            // Ends the game. It saves scores, hides the buttons, speaks the score, and picks the
            // reward path by the percentage correct.
            switch (StateManager.Interaction)    
            {
                case 0:
                    AudioManager.InterruptSingleChannelSfx(); // stop the audio
                    // Mastery data and the kids' step are saved before the score is spoken.
                    ScoreActivity();
                    // Build the score audio sequence.
                    string numAnsweredCorrectlyFilename = "RW_number" + _numQuestionsAnsweredCorrectly.ToString();
                    string totalQuestionsFilename = "RW_number" + _totalQuestions.ToString();

                     _scoreAudio = InitializeAudioSequence( 
                         InitializeAudio("RW_5a", AudioType.Instruction),
                         InitializeAudio(numAnsweredCorrectlyFilename, AudioType.Instruction),
                         InitializeAudio("RW_5b", AudioType.Instruction),
                         InitializeAudio(totalQuestionsFilename, AudioType.Instruction),
                         InitializeAudio("RW_5c", AudioType.Instruction));
                    break;
                case 1:
                    // Disable the buttons.
                    for (int i = 0; i < NUM_BUTTONS; i++)
                    {
                        _buttons[i].Disable();
                        _buttons[i].Visible = false;
                    }

                    StateManager.WaitFor(AudioManager.PlayInstruction(_scoreAudio));
                    break;
                case 2:
                    // The cast to double avoids integer division. 8 of 10 gives 0.8 and the
                    // reward, while 7 of 10 gives 0.7 and no reward.
                    double percentCorrect = (double)_numQuestionsAnsweredCorrectly / _totalQuestions;

                    LoggingManager.InfoFormat("The student answered {0:P2} of the questions correctly", percentCorrect);
                    if (percentCorrect >= 0.8)
                    {
                        StateManager.GoToState(REWARD_STATE);
                    }
                    else
                    {
                        StateManager.GoToState(NO_REWARD_STATE);
                    }
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(WordSurvivor.NO_REWARD_STATE)]
        public void State9()
        {
            // Plays the no-reward message to its end, then goes to the final state.
            switch (StateManager.Interaction)    
            {
                case 0:
                    _instruct7 = InitializeAudio("RW_7", AudioType.Instruction);
                    break;
                case 1:
                    // Wait to proceed until we're done all this.
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct7));
                    break;
                case 2:
                    StateManager.GoToState(ACTIVITY_COMPLETE_STATE);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
            
        
        [State(WordSurvivor.REWARD_STATE)]
        public void State10()
        {
            // Runs the reward. It loads clips and the reward scene, plays RW_6, hides the game
            // area, plays RW_8, then enables Let's Go and input and starts the 30 second reward
            // timer.
            switch (StateManager.Interaction)    
            {
                case 0:
                    _instruct6 = InitializeAudio("RW_6", AudioType.Instruction);
                    _instruct8 = InitializeAudio("RW_8", AudioType.Instruction);
                    InitializeReward();
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct6));
                    break;
                case 2:
                    HideQuestionArea();
                    break;
                case 3:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct8));
                    // Let's Go is offered during the reward scene too; otherwise the 30 s timer
                    // ends the scene.
                    NavBar.EnableButton(NavBarButton.LetsGo, false);
                    EnableUserInput(15000, false);
                    _allowedRewardTimer = InitializeActivityTimer(30000, RewardComplete, false);
                    _allowedRewardTimer.Start();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// This is the reward timer's callback. It ends the reward only when no reward screen is
        /// open: it stops all audio, veils and disables the hotspots, and moves to
        /// ACTIVITY_COMPLETE_STATE. When a reward screen is showing it does nothing.
        /// </summary>
        private void RewardComplete(object sender, ActivityTimerEventArgs e)
        {
            if (!RewardManager.RewardScreenIsShowing)
            {
                // Stop the music
                AudioManager.InterruptAllAudio();
                DisableRewardArea();
                StateManager.GoToState(ACTIVITY_COMPLETE_STATE);
            }
        }

        [State(WordSurvivor.ACTIVITY_COMPLETE_STATE)]
        public void ActivityComplete()
        {
            // The final state enables Let's Go, shows the nav bar and plays the closing cue. The
            // audio hooks highlight the Let's Go button while that cue plays.
            switch (StateManager.Interaction)    
            {
                case 0:
                    EnableUserInput(15000, false);
                    NavBar.EnableButton(NavBarButton.LetsGo, false);
                    NavBar.LegacyShow(false, false);
                    StateManager.WaitFor(AudioManager.PlayInstruction(_letsGo));
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(WordSurvivor.GOOD_JOB_STATE)]
        public void State12()
        {
            // Plays one random good-job clip, then resumes the word's finish.
            switch (StateManager.Interaction)    
            {
                case 0:
                    // Load up the goodjob audio.
                    if (_goodJobAudioUninitialized)
                    {
                        // Loaded once. Clearing the flag keeps later visits from loading the five
                        // clips again.
                        _instruct4GoodJob = new IAudio[5];
                        for (int i = 1; i <= 5; i++)
                        {
                            _instruct4GoodJob[i - 1] = InitializeAudio("RW_4_goodjob" + i, AudioType.Instruction);
                        }
                        _goodJobAudioUninitialized = false;
                    }
                    break;
                case 1:
                    // Next(5) picks 0 to 4, one index per clip.
                    int rand = _generator.Next(5);
                    StateManager.WaitFor(AudioManager.Play(_instruct4GoodJob[rand]));
                    break;
                case 2:
                    // Returns to step 3 of CORRECT_PART2_STATE, past the good-job check, so the
                    // break is not repeated.
                    StateManager.GoToState(CORRECT_PART2_STATE);
                    StateManager.GoToInteraction(3);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// On press start of a choice button, it lifts the button above everything, plays its word
        /// by "soundIndex", marks the button as pressed for the intro check and highlights it.
        /// After a miss it also stops the retry flash.
        /// </summary>
        private void Button_PressBegan(object sender, PressEventArgs e)
        {
            var button = sender as IButtonSprite;

            button.ZIndex = 9999; // To make sure it will always be on top of chains in the activity.
            _audioPlaying = true;

            if (!_correctOnFirstTry)
            {
                HighlightableHelperMethods.StopFlashing(button);
            }

            AudioManager.Play(_wordAudioArray[(int)button.Vars["soundIndex"]]);

            _firstTimeButtonsClicked[(int)button.Vars["index"]] = true;

            HighlightableHelperMethods.Highlight(_buttons[(int)button.Vars["index"]]);
        }

        /// <summary>
        /// On press end, it drops the button back to 103 and clears the press highlight, then
        /// judges the drop point. A correct button released inside the answer spot hides and
        /// requests CORRECT_STATE. A wrong one there snaps back and requests INCORRECT_STATE. A
        /// release anywhere else only snaps back.
        /// </summary>
        private void Button_PressEnded(object sender, PressEventArgs e)
        {
            var button = sender as IButtonSprite;

            button.ZIndex = MAP_HIGHLIGHT_ZINDEX; // Puts the button back below the chains

            // If the audio is still playing we turn off the highlight
            if (_audioPlaying)
            {
                HighlightableHelperMethods.Unhighlight(_buttons[(int)button.Vars["index"]]);
                _audioPlaying = false;
            }

            if (!_correctOnFirstTry)
            {
                HighlightableHelperMethods.StopFlashing(button);
            }

            if (WithinBounds(e.Point, _answerSpot))
            {
                if ((bool)button.Vars["correct"])
                {
                    button.Visible = false;
                    HighlightableHelperMethods.Highlight(_answerSpot);
                    StateManager.GoToState(CORRECT_STATE);
                }
                else
                {
                    button.Location = (Point)button.Vars["originalLocation"];
                    StateManager.GoToState(INCORRECT_STATE);
                }
            }
            else
            {
                button.Location = (Point)button.Vars["originalLocation"];
            }
        }

        /// <summary>
        /// This is an inclusive box test in screen coordinates, so a point on the edge counts. For
        /// example, a spot at ScreenX 300 with Width 100 accepts X from 300 through 400.
        /// </summary>
        private static bool WithinBounds(Point p, ISprite sprite)
        {
            return p.X >= sprite.ScreenX && p.X <= sprite.ScreenX + sprite.Width
                   && p.Y >= sprite.ScreenY && p.Y <= sprite.ScreenY + sprite.Height;
        }

        /// <summary>
        /// Flashes each button not yet pressed when the click-to-hear cue begins. The matching
        /// Stopped handler stops the flash on all three.
        /// </summary>
        private void _instructClickToHear_Started(object sender, AudioEventArgs e)
        {
            for (int i = 0; i < NUM_BUTTONS; ++i)
            {
                if (!_firstTimeButtonsClicked[i])
                {
                    HighlightableHelperMethods.StartFlashing(_buttons[i]);
                }
            }
        }

        private void _instructClickToHear_Stopped(object sender, AudioEventArgs e)
        {
            for (int i = 0; i < NUM_BUTTONS; ++i)
            {
                HighlightableHelperMethods.StopFlashing(_buttons[i]);
            }
        }
        #endregion // States
        /// <summary>
        /// The started clip's name picks the reaction. Names not listed get none.
        /// </summary>
        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            switch (e.AudioRecord.Name)
            {
                case "":
                    TimeOutManager.Stop();
                    break;

                // If this is the let's go button highlight the nav bar incase it can't be seen behind the advance button
                case "RW_letsgo":
                    NavBar.Highlight(NavBarButton.LetsGo);
                    break;
            }
        }

        /// <summary>
        /// Clears the Let's Go highlight when its cue ends. While in INTRO_PART1_STATE, the end of
        /// any clip, such as a word played by a press, checks whether all three buttons were
        /// pressed and then moves on to part two.
        /// </summary>
        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            if (e.AudioRecord.Name == "RW_letsgo")
            {
                NavBar.Unhighlight(NavBarButton.LetsGo);
            }

            // If the kid has clicked on all the items on screen, move on.
            if (StateManager.State == INTRO_PART1_STATE)
            {
                if (_firstTimeButtonsClicked.All(x => (x)))
                {
                    StateManager.GoToState(INTRO_PART2_STATE);
                }
            }
        }

        /// <summary>
        /// This is a walking tick from MoveKids' timer. A jump move centers the kids on the target
        /// footprint's middle X. An incremental move takes four ticks, each setting X to current +
        /// tick × (target − current) / 4. Going from 100 to 200, tick 1 gives 125, and tick 4 gives
        /// current + 4 × (target − current) / 4, landing on the target.
        /// </summary>
        public void moveKidsHandler(object sender, ActivityTimerEventArgs e)
        {
            _kids.Visible = false;

            int incrementKidsStep = _currentKidsStep + 1;

            // With a single question, incrementKidsStep is 1 and not below the count, so no move
            // happens. Clearing _incremental lets the code below still advance to
            // CORRECT_PART2_STATE.
            if (incrementKidsStep == 1 && _totalQuestions == 1)
            {
                _incremental = false;
            }
         
            // Only footprints before the last one are walked to. On the last word the kids stay
            // put, and the advance below then depends on _finishedIncrementalMove still being true
            // from the previous word's finished move.
            if (incrementKidsStep < _totalQuestions)
            {
                Point nextFootstep = _footsteps[_currentKidsStep].Location;
                nextFootstep = new Point(nextFootstep.X + _footsteps[_currentKidsStep].Width / 2, nextFootstep.Y);
                Point currentKidLocation = _kids.Location;

                if (_incremental)
                {
                    _incrementalStep++;
                    int steps = 4;

                    double stepSize = (nextFootstep.X - currentKidLocation.X) / steps;

                    _kids.Location = new Point(currentKidLocation.X + (_incrementalStep * stepSize), currentKidLocation.Y);

                    if (_incrementalStep >= steps)
                    {
                        // incrementalMove is finished, reset incremental step counter
                        _incrementalStep = 0;
                        _finishedIncrementalMove = true;
                    }
                    else
                    {
                        _finishedIncrementalMove = false;
                    }
                }
                else
                {
                    Point newLocation = new Point(nextFootstep.X - _kids.Width / 2, _kids.Location.Y);
                    _kids.Location = newLocation;
                }

                _kids.Visible = true;

                // Re-enters CORRECT_STATE at step 3, which restarts the footstep sound and calls
                // MoveKids again for the next tick.
                StateManager.GoToState(CORRECT_STATE);
                StateManager.GoToInteraction(3);
            }

            // A jump move, or the fourth incremental tick, ends the step. The footprint index
            // advances, and CORRECT_PART2_STATE is requested after the CORRECT_STATE request
            // above.
            if (!_incremental || _finishedIncrementalMove)
            {
                _currentKidsStep++;
                StateManager.GoToState(CORRECT_PART2_STATE);
            }
        }

        /// <summary>
        /// Disables the nav bar then goes to the next activity
        /// 
        /// </summary>
        public override void LetsGo()
        {
            // Hotspots exist only after the reward state has run. Before that the list is null and
            // the loop is skipped.
            if (_rewardHotSpots != null)
            {
                foreach (RewardHotSpot item in _rewardHotSpots)
                {
                    item.HotSpot.Disable();
                }
            }
            base.LetsGo();
        }

        /// <summary>
        /// Runs the trail layout calculations.
        /// </summary>
        private void SetupTrail()
        {
            // Default size of the byte size footprints.
            double gapSize = 1;

            // Right side of starting sign offset from the left.
            int leftSideStartSignOffset = 30;

            // Vertical center offset of the trail (aka the sidewalk).
            double verticalCenter = _trail.Height / 2;

            // Let's setup the start sign first:
            if (leftSideStartSignOffset > _trail.Width)
                leftSideStartSignOffset = 0;

            // Make sure the start sign is centered in the Y axis.
            _trailStartSign.Location = new Point(leftSideStartSignOffset, verticalCenter - (_trailStartSign.Height / 2));

            // Now the end sign.  It needs to be offset from the right side with the same distance as the left.
            double rightSideEndSignOffset = _trail.Width - (_trailEndSign.Width + leftSideStartSignOffset);

            // If the end sign plus the offset is wider than the trail, the end sign falls back to
            // an X equal to the trail width.
            if (rightSideEndSignOffset < 0)
                rightSideEndSignOffset = _trail.Width;

            // Make sure the end sign is centered in the Y axis.
            _trailEndSign.Location = new Point(rightSideEndSignOffset, verticalCenter - (_trailEndSign.Height / 2));

            // Next up we need to figure out where footprint icons will start.
            double leftSideFootprintOffset = _trail.Width - (leftSideStartSignOffset * 2);
            double startSignOffset = _trailStartSign.Width;
            double endSignOffset = _trailEndSign.Width;

            // The space for footprints is the trail width, less twice the 30 offset, less both
            // sign widths. For example, a 700-wide trail with 60-wide signs leaves 700 − 60 − 120
            // = 520.
            double trailSpaceAvailable = leftSideFootprintOffset - (startSignOffset + endSignOffset);

            // If the signs leave no room, the whole trail width is used instead.
            if (trailSpaceAvailable < 0)
            {
                trailSpaceAvailable = _trail.Width;
            }

            double totalFootprintIconWidth = 0;

            foreach (IButtonSprite footstep in _footsteps)
                totalFootprintIconWidth += footstep.Width;

            double currentX;
            double scaleRatio = 1;
            double newY;

            // Footprints too wide for the space are shrunk. With 20 footprints 40 wide, 800 > 520,
            // so the ratio is 520 / (800 + 40 + 3) ≈ 0.62, the footprints scale to about 62
            // percent and the kids to 0.75. The kids' bands are: below 0.25 gives 0.55, below 0.5
            // gives 0.65, below 0.75 gives 0.75, and otherwise the kids stay at 1.
            if (totalFootprintIconWidth > trailSpaceAvailable)
            {
                LoggingManager.DebugFormat("Trail space available is: {0}. {1} is needed for full sized footprints.", trailSpaceAvailable, totalFootprintIconWidth);
                // The shrunk row starts one unit gap past the start sign's width, and footprints
                // sit one unit apart.
                currentX = _trail.X + startSignOffset + gapSize;
                double footprintScaleRatio = trailSpaceAvailable /
                    ((totalFootprintIconWidth) + _footsteps[0].Width + (gapSize * 3));

                LoggingManager.DebugFormat("Scaling footprints to {0:P2}", footprintScaleRatio);

                if (footprintScaleRatio < .25)
                    scaleRatio = .55;
                else if (footprintScaleRatio < .5)
                    scaleRatio = .65;
                else if (footprintScaleRatio < .75)
                    scaleRatio = .75;

                LoggingManager.DebugFormat("Scaling kids to {0:P2}", scaleRatio);

                foreach (IButtonSprite _footprint in _footsteps)
                {
                    IButtonSprite newStep;
                    newStep = _footprint;
                    // This runs once per footprint with the same ratio.
                    _kids.Resize(scaleRatio);
                    newStep.Resize(footprintScaleRatio);
                    // Each footprint is centered vertically on the trail's middle line.
                    newY = verticalCenter - (newStep.Height / 2);
                    newStep.Location = new Point(currentX, newY);

                    currentX = currentX + newStep.Width + gapSize;
                }
            }
            else
            {
                // Otherwise the spare width is split into one more gap than there are footprints.
                // For example, 10 footprints 40 wide in 520 leave 120, so each gap is 120 / 11 ≈
                // 10.9, and the row starts one gap past the start sign's width.
                double remainingSpace = trailSpaceAvailable - totalFootprintIconWidth;
                gapSize = remainingSpace / (_totalQuestions + 1);
                currentX = _trail.X + startSignOffset + gapSize;

                foreach (IButtonSprite _footprint in _footsteps)
                {
                    IButtonSprite newStep;
                    newStep = _footprint;

                    newY = verticalCenter - (newStep.Height / 2);
                    newStep.Location = new Point(currentX, newY);

                    currentX = currentX + newStep.Width + gapSize;
                }
            }

            // Full-size kids start at the first footprint's X at the top of the trail. Scaled kids
            // are raised above the first footprint by its height plus half their own.
            if (scaleRatio == 1)
                _kids.Location = new Point(_footsteps[0].X, 0);
            else
                _kids.Location = new Point(_footsteps[0].X, _footsteps[0].Y - (_footsteps[0].Height + _kids.Height / 2));
        }

        /// <summary>
        /// Initializes the word in the answer box.
        /// </summary>
        public void InitializeWord()
        {
            // The previous word's text object is disposed before the next one is made from
            // _wordData[_currentWord].
            if (_word != null)
            {
                _word.Dispose();
            }

            _word = InitializeText(_wordData[_currentWord].TargetWord, parent: _answerBox);
            _word.FontFamily = FontFamily.OpenDyslexic;
            _word.FontSize = 48;

            // The word is centered horizontally in the answer box, 100 down, in OpenDyslexic at
            // 48. It starts highlighted and hidden until a state step shows it.
            _word.Location = new Point(_answerBox.Width / 2 - _word.Width / 2, 100);
            _word.SetHighlightColor(212, 133, 249);
            HighlightableHelperMethods.Highlight(_word);

            _word.ZIndex = WORD_ZINDEX;
            _word.Visible = false;
        }

        /// <summary>
        /// Initializes the buttons.
        /// </summary>
        public void InitializeButtons()
        {
            // Prepares the buttons for the current word. It refills the three audio slots,
            // shuffles which button plays which slot, marks the target's button correct, and on
            // word 0 attaches the press handlers.
            _audioPlaying = false;

            if (_wordAudioArray == null)
            {
                _wordAudioArray = new IAudio[3];
            }

            // The audio slots are refilled for each word. Slot 0 is always the target word.
            _wordAudioArray[0] = InitializeAudio(_wordData[_currentWord].EnglishFilename, AudioType.Instruction);
            _wordAudioArray[1] = InitializeAudio(_wordData[_currentWord].Distractor1AudioFilename, AudioType.Instruction);
            _wordAudioArray[2] = InitializeAudio(_wordData[_currentWord].Distractor2AudioFilename, AudioType.Instruction);

            // Gives a shuffle of 0 to 2. Button buttonIndices[i] gets soundIndex i, so the button
            // at buttonIndices[0] plays the target word and is marked correct. For example, with
            // [2, 0, 1], button 2 plays the target, button 0 the first distractor and button 1 the
            // second.
            int[] buttonIndices = generateIntArray(NUM_BUTTONS);

            for (int i = 0; i < NUM_BUTTONS; i++)
            {
                _buttons[buttonIndices[i]].Vars["index"] = buttonIndices[i];
                _buttons[buttonIndices[i]].Vars["soundIndex"] = i;
                _buttons[buttonIndices[i]].Vars["correct"] = false;
            }

            _correctButtonIndex = buttonIndices[0];
            _buttons[_correctButtonIndex].Vars["correct"] = true;

            // Press handlers are attached only while on word 0. Attaching them again for later
            // words would run each handler more than once per press.
            if (_currentWord == 0)
            {
                for (int i = 0; i < NUM_BUTTONS; ++i)
                {
                    _buttons[i].PressBegan += Button_PressBegan;
                    _buttons[i].PressEnded += Button_PressEnded;
                }
            }

            for (int i = 0; i < NUM_BUTTONS; ++i)
            {
                _buttons[i].Visible = true;
                _buttons[i].Enable();
            }
        }

        /// <summary>
        /// Downloads the correct buttons to be used.
        /// </summary>
        /// <param name="gameType"></param>
        public void DownloadButtons(GameType gameType)
        {
            // All three buttons share the theme's art, so they differ only by their word audio.
            // The answer spot is built from the outline and normal images inside the answer box.
            string normal, depressed, outline;
            if (gameType == GameType.Hat)
            {
                normal = "RW_Hat_normal";
                depressed = "RW_Hat_up";
                outline = "RW_Hat_outline";
            }
            else
            {
                normal = "RW_Lemur_normal";
                depressed = "RW_Lemur_up";
                outline = "RW_Lemur_outline";
            }

            for (int i = 1; i <= NUM_BUTTONS; i++)
            {
                _buttons[i - 1] = InitializeButtonSprite(normal, depressedName: depressed);
                _buttons[i - 1].Dragging.IsEnabled = true;
            }

            _answerSpot = InitializeButtonSprite(outline, normal, parent: _answerBox);
        }

        /// <summary>
        /// Move the kids incremantally along the road.
        /// </summary>
        /// <param name="incremental"></param>
        public void MoveKids(bool incremental)
        {
            // Stores the mode for moveKidsHandler and starts a new timer: 1 ms on the first move
            // after the intro, and 250 ms after that, so each arrival is visible before the next
            // tick.
            _incremental = incremental;

            // Execute immediately if this is the first step, pause for a bit otherwise so the user can see arrive at their destination.
            if (_firstStep)
            {
                _moveKidsTimer = InitializeActivityTimer(1, moveKidsHandler, false);
                _moveKidsTimer.Start();
                _firstStep = false;
            }
            else
            {
                _moveKidsTimer = InitializeActivityTimer(250, moveKidsHandler, false);
                _moveKidsTimer.Start();
            }
        }

        /// <summary>
        /// Generate a random int array
        /// </summary>
        /// <param name="length"></param>
        /// <returns></returns>
        private int[] generateIntArray(int length)
        {
            // Draws distinct values 1 to length by retrying repeats, then subtracts one to return
            // a shuffle of 0 to length − 1. Values start at 1 because unfilled slots hold 0, which
            // containsInt would otherwise report as taken. For example, draws of 2, 2, 3, 1 give
            // [2, 3, 1] and then [1, 2, 0].
            int[] newArray = new int[length];

            for (int i = 0; i < length; i++)
            {
                int newRandInt = _generator.Next(length) + 1;

                //If the array already has the random integer generated, regenerate
                while (containsInt(newArray, newRandInt))
                {
                    newRandInt = _generator.Next(length) + 1;
                }

                newArray[i] = newRandInt;
            }

            for (int i = 0; i < length; i++)
            {
                newArray[i] = newArray[i] - 1;
            }

            return newArray;
        }

        /// <summary>
        /// Checks if int array contains an int
        /// </summary>
        /// <param name="ints"></param>
        /// <param name="newRandInt"></param>
        /// <returns></returns>
        private bool containsInt(int[] ints, int newRandInt)
        {
            // Scans the whole array, including slots not yet filled, and returns true on any
            // match.
            bool intContained = false;

            for (int i = 0; i < ints.Length; i++)
            {
                //If the random int matches one in the array, it is already contained
                if (newRandInt == ints[i])
                {
                    intContained = true;
                }
            }

            return intContained;
        }

        /// <summary>
        /// Initializes the background scene and the hotspots.
        /// </summary>
        private void InitializeReward()
        {
            // Background entries 1 and 2 become the overlay and the reward scene. HideQuestionArea
            // places and layers them later.
            _backgroundOverlay = InitializeGraphic(_backgroundGraphics[1]);
            _rewardScene = InitializeGraphic(_backgroundGraphics[2]);
            InitializeRewardHotSpots();
        }

        /// <summary>
        /// Initalizes all the hot spots with their assets and click actions.
        /// </summary>
        private void InitializeRewardHotSpots()
        {
            // Builds one RewardHotSpot per hotspot entry, each a child of the reward scene drawn
            // at 106 plus the entry's Z.
            List<RewardHotSpotInfo> _hotSpotStructure = _rewardData.Hotspots;
            _rewardHotSpots = new List<RewardHotSpot>();

            for (int i = 0; i < _hotSpotStructure.Count; i++)
            {
                // We define a new structure called RewardHotSpot in the this file. It is used to store a hot spot and it's reward.
                var rewardHotSpot = new RewardHotSpot();

                rewardHotSpot.HotSpot = InitializeGraphic(_hotSpotStructure[i].Image, _rewardScene, true);
                rewardHotSpot.HotSpot.Location = new Point(_hotSpotStructure[i].X, _hotSpotStructure[i].Y);
                rewardHotSpot.HotSpot.ZIndex = REWARD_ZINDEX + _hotSpotStructure[i].Z;
                rewardHotSpot.HotSpot.Enable();
                rewardHotSpot.HotSpot.HighlightEffect = new GlowEffect() { GlowColor = Colors.White, GlowAmount = 0.025f };

                // We need to initializet the graphic first so we can set the lambda functions.
                rewardHotSpot.HotSpot.PressBegan += (sender, args) => HighlightableHelperMethods.Highlight(rewardHotSpot.HotSpot);
                // rewardHotSpot is declared inside the loop, so each lambda captures its own
                // hotspot.
                rewardHotSpot.HotSpot.PressEnded += (sender, args) => HighlightableHelperMethods.Unhighlight(rewardHotSpot.HotSpot);

                // Entries marked isAudio become sound effects to choose from. The others become
                // hidden animations at their X and Y, layered with the hotspot.
                foreach (RewardData rd in _hotSpotStructure[i].Rewards)
                {
                    if (rd.isAudio)
                    {
                        var audio = InitializeAudio(rd.Name,
                                                    AudioType.SoundFx);
                        rewardHotSpot.AudioRewards.Add(audio);
                    }
                    else
                    {
                        var animation = InitializeAnimation(rd.Name, _rewardScene, true);
                        animation.Location = new Point(rd.X, rd.Y);
                        animation.ZIndex = REWARD_ZINDEX + _hotSpotStructure[i].Z;
                        animation.Visible = false;
                        rewardHotSpot.AnimationRewards.Add(animation);
                    }
                }
                
                // A press plays one randomly chosen clip when the hotspot has any. If it has
                // animations, it hides the hotspot image, restarts each animation, and on
                // completion shows the image again and hides that animation.
                rewardHotSpot.HotSpot.Pressed += (sender, args) =>
                {
                    if (rewardHotSpot.AudioRewards != null && rewardHotSpot.AudioRewards.Count != 0)
                    {
                        // We only play one sound effect per press.
                        int randomSound = _generator.Next(rewardHotSpot.AudioRewards.Count);

                        AudioManager.PlaySfx(rewardHotSpot.AudioRewards[randomSound], 0.5f);
                    }

                    if (rewardHotSpot.AnimationRewards.Count >= 1)
                    {
                        var graphic = sender as IGraphic;
                        graphic.Visible = false;

                        if (rewardHotSpot.AnimationRewards != null)
                        {
                            foreach (IAnimation animation in rewardHotSpot.AnimationRewards)
                            {
                                animation.Stop();
                                animation.Visible = true;
                                animation.Play();

                                // A new Completed handler is added each time the hotspot is
                                // pressed.
                                EventHandler onComplete = null;
                                onComplete = (o, eventArgs) =>
                                    {
                                        rewardHotSpot.HotSpot.Visible = true;
                                        animation.Visible = false;
                                    };

                                animation.Completed += onComplete;

                            }
                        }
                    }
                };

                _rewardHotSpots.Add(rewardHotSpot);
            }
        }

        /// <summary>
        /// The reward is given, hide the game from viewing.
        /// </summary>
        private void HideQuestionArea()
        {
            // Hides the trail, boxes and buttons, then lays the overlay at 107 over the reward
            // scene at 106, both at the origin.
            _trail.Visible = false;
            _choiceBox.Visible = false;
            _answerBox.Visible = false;
            _answerSpot.Visible = false;

            foreach (IButtonSprite button in Buttons)
            {
                button.Visible = false;
            }

            _backgroundOverlay.ZIndex = BACKGROUND_OVERLAY_ZINDEX;
            _backgroundOverlay.Location = new Point(0, 0);
            _rewardScene.Location = new Point(0, 0);
            _rewardScene.ZIndex = REWARD_ZINDEX;
        }

        /// <summary>
        /// Hides the hot spots.
        /// </summary>
        private void DisableRewardArea()
        {
            foreach (RewardHotSpot rewardHotSpot in _rewardHotSpots)
            {
                rewardHotSpot.HotSpot.Disable();    
            }

            // An 800 by 600 white rectangle at about half alpha sits at 108, above the overlay and
            // the reward scene.
            _noPressArea = InitializeRectangleSprite();
            _noPressArea.SetColor(new Color(255, 255, 255, 127));
            _noPressArea.ZIndex = HIDE_BACKGROUND_ZINDEX;
            _noPressArea.Height = (600);
            _noPressArea.Width = (800);
            _noPressArea.Location = new Point(0, 0);
        }

        private void ScoreActivity()
        {
            // Writes the per-skill first-try map, and the kids' step count as text under
            // START_STEP_VARNAME.
            SetMasteryScoresData(_masteryScoresData);
            SetSavedData(new Dictionary<string, string>()
                {
                    { START_STEP_VARNAME, _currentKidsStep + "" }
                });
        }

        private string GetSkillName(string targetWord, string wordType)
        {
            LoggingManager.DebugFormat("GetSkillName called: targetWord: " + targetWord + "  wordType: " + wordType);
            // Turns spaces into underscores, drops apostrophes, lowercases exactly "Miss", and
            // adds a suffix for the three listed word types, while any other type gets none. For
            // example, "ice cream" with "dec" gives "ice_cream_decodable".
            string name = targetWord.Replace(" ", "_");
            name = name.Replace("'", "");

            if (name == "Miss")
                name = name.ToLower();

            switch (wordType)
            {
                case "dec":
                    name += "_decodable";
                    break;

                case "sight":
                    name += "_sight";
                    break;

                case "clue fam":
                    name += "_family";
                    break;
            }
            return name;
        }

        public override void Dispose()
        {
            // Disposes the reward timer and the most recent kids timer, when they exist, before
            // the base disposal.
            if (_allowedRewardTimer != null)
                _allowedRewardTimer.Dispose();
            if (_moveKidsTimer != null)
                _moveKidsTimer.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// Struct for holding the a hot spot and it's rewards.
        /// </summary>
        public class RewardHotSpot
        {
            public IGraphic HotSpot { get; set; }
            
            public List<IAudio> AudioRewards { get; set; }
            public List<IAnimation> AnimationRewards { get; set; }

            /// <summary>
            /// The lists are made here, so hotspot setup can Add to them right away.
            /// </summary>
            public RewardHotSpot()
            {
                AudioRewards = new List<IAudio>();
                AnimationRewards = new List<IAnimation>();
            }
        }
    }
}
