/*
 * Runs a pinball-themed syllable activity as a state machine: each method marked with a State
 * attribute handles one state, and StateManager.Interaction selects the step inside it, starting
 * from case 0. WaitFor holds a step until the given audio or animation is done, GoToInteraction
 * jumps back to repeat a loop, and GoToState moves on. The flow is the introduction, then an
 * optional vowel-bumper walkthrough, then one pinball round per word, a prize center where each
 * earned ticket is dragged onto a prize box, and a wrap-up. The rounds share the word index, the
 * ticket graphics and the prize boxes through fields. Two audio event handlers drive the flashing
 * and highlight cues by comparing the clip that started or stopped with those fields.
 */
using System;
using System.Linq;
using SelvoVel;
using SelvoVel.Extensions;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Sprites;
using ValneRex.Manager;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Media;
using SelvoVel.Framework;

namespace SelvoVel.ReboteDeSilabas
{
    /// <summary>
    /// Activity that teaches the syllables built on one target letter. Each word in the dataset
    /// gives one pinball round, one ticket and one prize box, so every per-word array in this class
    /// has the length of _data.Words.
    /// </summary>
    [ProductFeature(Product.e_Vocabulario)]
    [ActivityVisibility(ReleaseLevel.Incomplete, ReleaseVisibility.Undesignated)]
    [ActivitySequenceName("ReboteDeSílabas")]
    public class ReboteDeSilabas : Activity
    {
        #region States

        /// <summary>
        /// State ids used with GoToState and the State attributes on the handler methods below.
        /// StateManager.State is also compared with them in the audio event handlers.
        /// </summary>
        protected const int IntroductionState = 1;
        protected const int PlayIntroSequenceState = 2;
        protected const int EndIntroductionState = 3;
        protected const int PlayPinballState = 4;
        protected const int PrizeCenterState = 5;
        protected const int PrizeSelectionState = 6;
        protected const int OpenPrizeBoxState = 7;
        protected const int WrapUpState = 8;

        #endregion

        #region Constants

        /// <summary>
        /// Interaction that PlayIntroSequence_State jumps back to for each further bumper. It is
        /// case 2, not case 3, so the vowel audio is reloaded for the new bumper index before that
        /// bumper is highlighted.
        /// </summary>
        private const int HighlightBumperInteraction = 2;
        

        /// <summary>
        /// Interaction that EndIntroduction_State jumps back to for each further word. Case 2 loads
        /// that word's syllable and its audio.
        /// </summary>
        private const int SmallSyllableInteraction = 2;
               
        private const int LargeFontSize = 120;
        private const int SmallFontSize = 24;
        private const int TargetWordFontSize = 48;

        public const int VowelBoxFontSize = 120;
        public const int SyllableBoxFontSize = 48;
        
        /// <summary>
        /// Layer values from back to front. Tickets sit below the pinball layers while the machine
        /// is on screen. While a ticket is dragged it is raised to TicketZIndex + 99 so that it
        /// draws over everything placed here.
        /// </summary>
        private const int BackgroundZIndex = 0;
        private const int TicketZIndex = 1;
        
        private const int PinballBackgroundZIndex = 2;        
        
        private const int PinballMachineZIndex = 3;
        private const int PinballAnimationZIndex = 4;
        private const int SyllableZIndex = 5;

        private readonly Point TicketHighlightRegPoint = new Point(7,7);
               
        /// <summary>
        /// One point per vowel bumper, in the same a, e, i, o, u order as _bumperHiGraphics.
        /// </summary>
        private readonly Point[] BumperLocations = new Point[]
            {            
                new Point(430,265),
                new Point(290,307),
                new Point(427,372),
                new Point(294,405),
                new Point(384,488)
            };

        /// <summary>
        /// One slot per word for the small syllable list, indexed by word position. A dataset
        /// therefore can't have more than five words without going past the end of this array.
        /// </summary>
        private readonly Point[] SmallSyllableLocations = new Point[]
            {
                new Point(562,9),
                new Point(562,48),
                new Point(562,88),
                new Point(562,127),
                new Point(562,167)
            };

        /// <summary>
        /// Ticket stack positions. Entry 0 is where a new ticket starts, and entries 1 to 5 go up
        /// the side as y decreases. After round n (counting from 0), ticket i moves to entry n + 1
        /// − i. With five words, the largest entry used is 5, so six entries are needed.
        /// </summary>
        private readonly Point[] TicketDispenseLocations = new Point[]
            {
                new Point(54,380),
                new Point(54,308),
                new Point(54,228),
                new Point(54,147),
                new Point(54,66),
                new Point(54,-15)                
            };

        #endregion

        #region Variables
        /// <summary>
        /// Built once in the constructor. _data holds the target letter and the ordered word list
        /// for the current DataSet that every state reads.
        /// </summary>
        private readonly ReboteDeSilabasDataProvider _dataProvider;
        private readonly ReboteDeSilabasDatasetData _data;

        // Introduction Variables
        private IAudio _instruct1Audio;
        private IAudio _letterNameAudio;
        private IAudio _instruct2Audio;
        private IAudio _letterSoundAudio;
        private IGraphic _backgroundGraphic;
        private IGraphic _pinballBackgroundGraphic;
        private IGraphic _pinballFrameGraphic;
        private IGraphic _pinballBumpersGraphic;
        private IGraphic _iconLightsGraphic;
        private IText _targetSyllable;
        private IButtonSprite _plunger;

        // Intro Sequence Variables
        private IAudio _instruct3Audio;
        private IAudio _vowelAudio;
        /// <summary>
        /// Index of the next bumper to highlight in the intro sequence. It is post-incremented when
        /// a bumper is shown, so it runs from 0 to 5.
        /// </summary>
        private int _currentBumperIndex;
        private IGraphic[] _bumperHiGraphics;

        //EndIntro Variables
        private IAudio _instruct4Audio;        
        private IAudio _syllableAudio;
        private IAudio _instruct5Audio;
        private IAudio _instruct6Audio;
        private IAudio _instruct7Audio;

        /// <summary>
        /// Word index shared by several states. EndIntroduction uses it to loop over the small
        /// syllables, then sets it back to 0. PlayPinball then uses it as the current round and
        /// raises it by one at the end of each round.
        /// </summary>
        private int _currentSmallSyllableIndex;
        private IText[] _smallSyllables;
        
        // Play Pinball Variables

        private IAudio _bumperAudio;
        private IAudio _goalAudio;
        private IAudio _rewardSparkleAudio;
        private IAudio _ballResetAudio;
        private IAudio _wordAudio;
        private IAudio _goodJobAudio;
        private IAudio _ticketAudio;
        
        private IAudio _instruct8Audio;
        private IAudio _instruct12Audio;

        private IAnimation _bumperAnimation;
        private IAnimation _goalAnimation;
        private IAnimation _rewardSparkleAnimation;
        private IAnimation _ballResetAnimation;

        private IGraphic _targetGraphic;
        private IText _targetWordText;
        

        private string _vowel;
        /// <summary>
        /// Set at the end of each round when the current word is the last one. It tells the
        /// round-end steps not to preload animations for a next word.
        /// </summary>
        private bool _onLastVowel;
        /// <summary>
        /// Make sure instruction 8 and instruction 12 are each played only once across all pinball
        /// rounds.
        /// </summary>
        private bool _hasPlayedInstruct8;
        private bool _hasPlayedInstruct12;

        private IGraphic[] _ticketGraphics;

        // Prize Center Variables
        private IAudio _instruct13Audio;
        private IAudio _instruct14Audio;
        private IGraphic _prizeCenterBackgroundGraphic;

        /// <summary>
        /// _chosenPrizeBoxIndex is the box that the last dropped ticket landed on; it also picks
        /// the matching word's audio. _numberOfPrizesChosen counts opened boxes and is compared
        /// with the word count to end prize selection.
        /// </summary>
        private int _chosenPrizeBoxIndex;
        private int _numberOfPrizesChosen;

        private ReboteDeSilabasPrizeBox[] _prizeBoxes;
        private Point[] _prizeBoxLocations;
        /// <summary>
        /// The shuffled prize graphic names. The first Words.Count entries are handed to the prize
        /// boxes.
        /// </summary>
        private string[] _prizeStrings;

        //Open Prize Box Variables
        private IAudio _openBoxSfx;
        private IAudio _congratsAudio;
        private IAudio _instruct19Audio;
        private bool _hasPlayedCongrats;

        // Wrap Up Variables
        private IAudio _instruct20Audio;
        private IAudio _instruct21Audio;
        #endregion

        #region Properties

        /// <summary>
        /// Read-only access for derived classes to internal sprites and arrays. Each returns the
        /// field as it stands, so the value is null before the state that creates it has run.
        /// </summary>
        protected IButtonSprite test_plunger
        {
            get {return _plunger;}
        }

        protected Point[] test_prizeBoxLocations
        {
            get { return _prizeBoxLocations; }
        }

        protected ReboteDeSilabasPrizeBox[] test_prizeBoxes
        {
            get { return _prizeBoxes; }
        }

        protected IGraphic[] test_ticketGraphics
        {
            get { return _ticketGraphics; }
        }

        protected IGraphic test_targetGraphic
        {
            get { return _targetGraphic; }
        }

        protected IText test_targetWordText
        {
            get { return _targetWordText; }
        }


        #endregion

        #region Constructor

        /// <summary>
        /// Creates the data provider over the base class's DynamicDataProvider and loads the
        /// dataset selected by DataSet, before any state runs.
        /// </summary>
        public ReboteDeSilabas(ActivityDependencies dependencies)
            : base(dependencies)
        {
            _dataProvider = new ReboteDeSilabasDataProvider(DynamicDataProvider);
            _data = _dataProvider.GetDatasetData(DataSet);
        }

        #endregion

        #region States

        #region IntroductionState

        /// <summary>
        /// Loads the pinball scene, places it and plays the opening instructions. It then lights
        /// the icon, waits 1000 ms, replays the letter sound and branches on the dataset.
        /// </summary>
        [State(IntroductionState)]
        public void Introduction_State()
        {
            switch (StateManager.Interaction)
            {
                #region Initialization

                case 0:

                    _backgroundGraphic = InitializeGraphic("background");

                    // Picks one of the numbered pinball backgrounds at random each time the
                    // activity starts.
                    _pinballBackgroundGraphic = InitializeGraphic(String.Format("bkgd_{0}", RandomFactory.Next(1, 5)));
                    _pinballFrameGraphic = InitializeGraphic("pinball_frame");
                    _pinballBumpersGraphic = InitializeGraphic("pinball_bumpers");
                    _plunger = InitializeButtonSprite("plunger", "plunger_hi", "plunger_dim");
                    // This text object is reused throughout the pinball part. It shows the target
                    // letter, a single syllable or a vowel at different steps, and is hidden while
                    // the target word is shown.
                    _targetSyllable = InitializeText(_data.TargetLetter);

                    _iconLightsGraphic = InitializeGraphic("icon_lights");

                    _instruct1Audio = InitializeAudio("RDS_1_esp", AudioType.Instruction, AudioRequirement.Mandatory, true);
                    _letterNameAudio = InitializeAudio("letter_name", AudioType.LetterSound, AudioRequirement.Mandatory, true);
                    _instruct2Audio = InitializeAudio("RDS_2_esp", AudioType.Instruction, AudioRequirement.Mandatory, true);
                    _letterSoundAudio = InitializeAudio("letter_sound", AudioType.LetterSound, AudioRequirement.Mandatory, true);

                    break;

                #endregion

                #region Show Text

                case 1:

                    _backgroundGraphic.Location = Point.Origin;
                    _backgroundGraphic.ZIndex = BackgroundZIndex;

                    _pinballBackgroundGraphic.Location = Point.Origin;
                    _pinballBackgroundGraphic.ZIndex = PinballBackgroundZIndex;

                    _pinballFrameGraphic.Location = Point.Origin;
                    _pinballFrameGraphic.ZIndex = PinballMachineZIndex;

                    _pinballBumpersGraphic.Location = Point.Origin;
                    _pinballBumpersGraphic.ZIndex = PinballMachineZIndex;

                    _plunger.Location = new Point(708, 331);
                    _plunger.ZIndex = PinballMachineZIndex;
                    // The handler is attached once here. Every later press of the plunger starts a
                    // new pinball round through PlungerPressed, but the plunger is enabled only at
                    // the end of EndIntroduction_State.
                    _plunger.Pressed += PlungerPressed;

                    _targetSyllable.Width = 215;
                    _targetSyllable.TextAlignment = TextAlignment.Center;
                    _targetSyllable.FontSize = LargeFontSize;
                    _targetSyllable.Location = new Point(325, 15);
                    _targetSyllable.ZIndex = SyllableZIndex;

                    break;

                #endregion

                #region Play Audio

                case 2:

                    // The four clips play in order as one instruction. The AudioStopped cue for
                    // _letterNameAudio does not fire here, because it also checks for
                    // EndIntroductionState.
                    StateManager.WaitFor(AudioManager.PlayInstruction(new AudioSequence(new IAudio[]{_instruct1Audio, _letterNameAudio, _instruct2Audio, _letterSoundAudio})));

                    break;

                #endregion

                #region Show Icon and Light Up Syllable                

                case 3:

                    // The lights graphic is positioned only after the opening instruction has
                    // finished. The step then holds for one second before the letter sound is
                    // replayed.
                    _iconLightsGraphic.Location = new Point(308, 0);
                    
                    StateManager.WaitFor(Delay(1000));

                    break;

                #endregion

                #region Play Letter Sound

                case 4:

                    StateManager.WaitFor(AudioManager.Play(_letterSoundAudio));

                    break;

                #endregion

                #region Go To Next State

                case 5:

                    // Only dataset 1 gets the walkthrough of the five vowel bumpers; every other
                    // dataset goes straight to the syllable introduction.
                    StateManager.GoToState(DataSet == 1 ? PlayIntroSequenceState : EndIntroductionState);
                    break;

                #endregion

                #region Error Handling

                default:

                    StateManager.RepeatInteraction();

                    break;

                #endregion
            }
        }

        #endregion

        #region Play Intro Sequence State

        /// <summary>
        /// Walks through the five vowel bumpers for dataset 1: it highlights each one in turn and
        /// plays its vowel, then hides the highlights and moves on.
        /// </summary>
        [State(PlayIntroSequenceState)]
        public void PlayIntroSequence_State()
        {
            switch (StateManager.Interaction)
            {
                #region Initialization

                case 0:

                    // The order a, e, i, o, u matches BumperLocations and the default branch of
                    // ConvertIntToVowel for indexes 0 to 4. That branch is the one used here,
                    // since this state runs only for dataset 1.
                    _bumperHiGraphics = new IGraphic[5];
                    _bumperHiGraphics[0] = InitializeGraphic("a_bumper_hi");
                    _bumperHiGraphics[1] = InitializeGraphic("e_bumper_hi");
                    _bumperHiGraphics[2] = InitializeGraphic("i_bumper_hi");
                    _bumperHiGraphics[3] = InitializeGraphic("o_bumper_hi");
                    _bumperHiGraphics[4] = InitializeGraphic("u_bumper_hi");

                    _instruct3Audio = InitializeAudio("RDS_3_esp", AudioType.Instruction, AudioRequirement.Mandatory, true);

                    _currentBumperIndex = 0;

                    break;
                
                #endregion

                #region Play Instruction

                case 1:

                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct3Audio));

                    break;

                #endregion

                #region Hide Bumper Highlights


                case 2:
                
                    // This runs once per bumper because of the loop back to case 2, so the
                    // highlights are placed and hidden again on each pass before the vowel for the
                    // current index is loaded.
                    for (int i = 0; i < _bumperHiGraphics.Length; i++)
                    {
                        _bumperHiGraphics[i].Visible = false;
                        _bumperHiGraphics[i].Location = BumperLocations[i];
                        _bumperHiGraphics[i].ZIndex = PinballMachineZIndex;

                    }
                    // Example: on the second pass _currentBumperIndex is 1, so this loads
                    // "RDS_e_esp".
                    _vowelAudio = InitializeAudio(String.Format("RDS_{0}_esp", ConvertIntToVowel(_currentBumperIndex)), AudioType.LetterSound, AudioRequirement.Mandatory, true);

                    break;

                #endregion

                #region Highlight Bumper

                case 3:

                    // Hides every highlight, then shows only the current bumper. The
                    // post-increment leaves the index pointing at the next bumper, and case 5
                    // checks that value.
                    HideBumperHighlightGraphics();                    
                    _bumperHiGraphics[_currentBumperIndex++].Visible = true;                    

                    break;

                #endregion

                #region Play Letter Sound

                case 4:

                    StateManager.WaitFor(AudioManager.Play(_vowelAudio));

                    break;

                #endregion

                #region Repeat Interaction

                case  5:
               
                    // Trace: after the fifth bumper the index is 5, so there is no jump and the
                    // state goes on to case 6. For indexes 1 to 4 it goes back to interaction 2.
                    if (_currentBumperIndex < 5)
                    {
                        StateManager.GoToInteraction(HighlightBumperInteraction);
                    }

                    break;

                #endregion

                #region Hide Highlight Graphics

                case 6:

                    HideBumperHighlightGraphics();
                    StateManager.GoToState(EndIntroductionState);

                    break;

                #endregion

                #region Error Handling

                default:

                    StateManager.RepeatInteraction();

                    break;

                #endregion
            }
        }

        private void HideBumperHighlightGraphics()
        {
            for (int i = 0; i < _bumperHiGraphics.Length; i++)
            {
                _bumperHiGraphics[i].Visible = false;
            }
        }

        /// <summary>
        /// Turns a position index into a vowel letter for audio names. For datasets 10 and 11, 1
        /// maps to "o", 2 to "u" and any other value to "a". For all other datasets, 0 to 4 map to
        /// a, e, i, o, u and anything else to "a". Callers pass a bumper index, a word index or a
        /// prize box index, so the result depends on position, not on the word's stored Vowel.
        /// </summary>
        private string ConvertIntToVowel(int input)
        {
            switch (DataSet) 
            {
                case 10:
                case 11:
                    switch (input)
                    {
                        case 1:
                            return "o";
                        case 2:
                            return "u";
                        default:
                            return "a";
                    }
                default:
                    switch (input)
                    {
                        case 1:
                            return "e";
                        case 2:
                            return "i";
                        case 3:
                            return "o";
                        case 4:
                            return "u";
                        default:
                            return "a";
                    }
            }
        }

        #endregion

        #region EndIntroduction State

        /// <summary>
        /// Introduces each word's syllable in turn and lists it in the small column. It then builds
        /// the shared pinball assets (sparkle, ball reset, target word text and tickets), plays the
        /// play instructions and enables the plunger.
        /// </summary>
        [State(EndIntroductionState)]
        public void EndIntroduction_State()
        {
            switch (StateManager.Interaction)
            {                
                #region Initialization

                case 0:

                    _instruct4Audio = InitializeAudio("RDS_4_esp", AudioType.Instruction, AudioRequirement.Mandatory, true);

                    _instruct5Audio = InitializeAudio("RDS_5_esp", AudioType.Instruction, AudioRequirement.Mandatory, true);
                    _instruct6Audio = InitializeAudio("RDS_6_esp", AudioType.Instruction, AudioRequirement.Mandatory, true);
                    _instruct7Audio = InitializeAudio("RDS_7_esp", AudioType.Instruction, AudioRequirement.Mandatory, true);
                    _instruct12Audio = InitializeAudio("RDS_12_esp", AudioType.Instruction, AudioRequirement.Mandatory, true);



                    // Instruction 8 is loaded only on the very first run. PlayPinball_State checks
                    // IsFirstTimeEver again before playing it, so the field is not used when it
                    // was not loaded.
                    if (IsFirstTimeEver)
                    {
                        _instruct8Audio = InitializeAudio("RDS_8_esp", AudioType.Instruction, AudioRequirement.Mandatory, true);                        
                    }                     

                    // One small text per word, all hidden until their syllable is introduced. Each
                    // takes its location from SmallSyllableLocations by the same index.
                    _smallSyllables = new IText[_data.Words.Count];
                    
                    for (int i = 0; i < _smallSyllables.Length; i++)
                    {
                        _smallSyllables[i] = InitializeText(_data.Words[i].Syllable);
                        _smallSyllables[i].FontSize = SmallFontSize;
                        _smallSyllables[i].Location = SmallSyllableLocations[i];                        
                        _smallSyllables[i].ZIndex = SyllableZIndex;
                        _smallSyllables[i].Visible = false;
                    }

                    _currentSmallSyllableIndex = 0;


                    break;

                #endregion

                #region Play Instruction 4

                case 1:

                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct4Audio));

                    break;

                #endregion

                #region Show Syllable

                case 2:
                    
                    // The large text briefly shows the current syllable. Audio names count from 1,
                    // so word index 0 plays "syllable1".
                    _targetSyllable.SetText(_data.Words[_currentSmallSyllableIndex].Syllable);
                    _syllableAudio = InitializeAudio(String.Format("syllable{0}",_currentSmallSyllableIndex + 1), AudioType.LetterSound, AudioRequirement.Mandatory, true);

                    break;

                #endregion

                #region Play Syllable Sound

                case 3:

                    StateManager.WaitFor(AudioManager.Play(_syllableAudio));

                    break;

                #endregion

                #region Show Small Syllable

                case 4:
                    
                    // Puts the large text back to the letter and adds this syllable to the visible
                    // list.
                    _targetSyllable.SetText(_data.TargetLetter);
                    _smallSyllables[_currentSmallSyllableIndex].Visible = true;

                    break;

                #endregion

                #region Delay

                case 5:
                    StateManager.WaitFor(Delay(1000));

                    break;

                #endregion

                #region Loop

                case 6:

                    // The pre-increment moves to the next word before the test. With three words,
                    // index 2 becomes 3, which fails the test, so the loop ends and case 7 runs.
                    if (++_currentSmallSyllableIndex < _smallSyllables.Length)
                    {  
                        StateManager.GoToInteraction(SmallSyllableInteraction);
                    }

                    break;
                #endregion

                #region Delay

                case 7:
                    StateManager.WaitFor(Delay(1000));

                    break;

                #endregion

                #region Create Sparkle and Targetword

                case 8:

                    // The index is reset so that the first pinball round uses word 0.
                    _currentSmallSyllableIndex = 0;

                    _rewardSparkleAnimation = InitializeAnimation("rewardSparkle");
                    _ballResetAnimation = InitializeAnimation("ballReset");

                    // The target word text is created empty and hidden. Each round sets its text
                    // in PlayPinball case 0 and shows it with the syllable highlighted in red in
                    // case 7.
                    _targetWordText = InitializeText("");
                    _targetWordText.SetHighlightColor(Colors.Red);
                    _targetWordText.Width = 300;
                    _targetWordText.TextAlignment = TextAlignment.Center;
                    _targetWordText.ZIndex = SyllableZIndex;
                    _targetWordText.Location = new Point(285 , 138);
                    _targetWordText.FontSize = TargetWordFontSize;
                    _targetWordText.Visible = false;

                    // One ticket per word. Every ticket starts hidden at the dispense point, with
                    // a highlight sprite attached as a child at a fixed offset. PlayPinball shows
                    // them one per round.
                    _ticketGraphics = new IGraphic[_data.Words.Count];

                    for (int i = 0; i < _data.Words.Count; i++)
                    {
                        var ticketGraphic = InitializeGraphic("ticket");
                        var ticketHiGraphic = InitializeGraphic("ticket_hi", ticketGraphic);
                        ticketGraphic.HighlightSprite = ticketHiGraphic;
                        ticketGraphic.HighlightSprite.RegPoint = TicketHighlightRegPoint;

                        ticketGraphic.Location = TicketDispenseLocations[0];
                        ticketGraphic.ZIndex = TicketZIndex;
                        ticketGraphic.Visible = false;

                        _ticketGraphics[i] = ticketGraphic;
                    }

                    // The small syllables are hidden again here; the pinball rounds reveal them
                    // one by one as each syllable is earned.
                    HideSmallSyllables();

                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct5Audio));

                    break;

                #endregion

                #region Show Instruction


                case 9:

                    StateManager.WaitFor(AudioManager.PlayInstruction(new AudioSequence(new IAudio[] {_instruct6Audio, _letterNameAudio})));

                    // The bumper animation for the first word is created here because
                    // PlayPinball_State only rewinds and plays it. Later words get theirs at the
                    // end of the previous round.
                    _bumperAnimation = InitializeAnimation(String.Format("{0}Bumper",_data.Words[_currentSmallSyllableIndex].Vowel)); 

                    break;

                #endregion

                #region Show Instruction 2

                case 10:

                    // Flashing starts before instruction 7. When instruction 6 starts,
                    // AudioStarted turns this into a steady highlight, and when _letterNameAudio
                    // stops in this state, AudioStopped starts flashing again.
                    _plunger.StartFlashing();
                    StateManager.WaitFor(AudioManager.Play(_instruct7Audio));

                    // The goal animation for the first word is preloaded for the same reason as
                    // the bumper animation above.
                    _goalAnimation = InitializeAnimation(String.Format("{0}Goal", _data.Words[_currentSmallSyllableIndex].Vowel)); 

                    break;

                #endregion

                #region Enable Input

                case 11:

                    _plunger.Enable();

                    EnableUserInput(15000, false);

                    break;

                #endregion

                #region Error Handling

                default:

                    StateManager.RepeatInteraction();                    

                    break;

                #endregion
            }

        }

        
        
        private void HideSmallSyllables()
        {
            for (int i = 0; i < _smallSyllables.Length; i++)
            {
                _smallSyllables[i].Visible = false;
            }
        }

        /// <summary>
        /// Stops the plunger cue and enters the pinball state, which then starts from its
        /// initialization step. The word index is left alone here; PlayPinball_State advances it at
        /// the end of each round.
        /// </summary>
        private void PlungerPressed(object sender, PressEventArgs args)
        {
            _plunger.StopFlashing();
            _plunger.Unhighlight();

            StateManager.GoToState(PlayPinballState);
        }


        #endregion


        #region PlayPinball State

        /// <summary>
        /// Plays one round for the current word: bumper and goal animations, vowel and syllable,
        /// sparkle, target word and a dispensed ticket. It then either prompts for the next plunger
        /// press or, after the last word, moves to the prize center.
        /// </summary>
        [State(PlayPinballState)]
        public void PlayPinball_State()
        {
            switch (StateManager.Interaction)
            {
                #region Initialization

                case 0:

                    // Input is blocked and any instruction still playing is cut off, so the
                    // round's sounds don't overlap the prompt that came before.
                    DisableUserInput(true);

                    AudioManager.InterruptAllAudio();

                    _vowel = _data.Words[_currentSmallSyllableIndex].Vowel;
                    _targetGraphic = InitializeGraphic(String.Format("targetword{0}", _currentSmallSyllableIndex + 1));

                    _bumperAudio = InitializeAudio(String.Format("{0}BumperSfx", _vowel), AudioType.Sfx, AudioRequirement.Mandatory, true);
                    _goalAudio = InitializeAudio(String.Format("{0}GoalSfx", _vowel), AudioType.Sfx, AudioRequirement.Mandatory, true);
                    _rewardSparkleAudio = InitializeAudio("rewardSparkleSfx", AudioType.Sfx, AudioRequirement.Mandatory, true);
                    _ballResetAudio = InitializeAudio("ballResetSfx", AudioType.Sfx, AudioRequirement.Mandatory, true);
                    // Per-round audio is loaded again for the current word index. Syllable and
                    // word clip names count from 1, so index 2 loads "syllable3" and
                    // "targetword3".
                    _vowelAudio = InitializeAudio(String.Format("RDS_{0}_esp", ConvertIntToVowel(_currentSmallSyllableIndex)), AudioType.LetterSound, AudioRequirement.Mandatory, true);
                    _syllableAudio = InitializeAudio(String.Format("syllable{0}",_currentSmallSyllableIndex + 1), AudioType.LetterSound, AudioRequirement.Mandatory, true);
                    _wordAudio = InitializeAudio(String.Format("targetword{0}", _currentSmallSyllableIndex + 1), AudioType.LetterSound, AudioRequirement.Mandatory, true);

                    // Picks one of the numbered encouragement clips at random; case 14 plays it
                    // before every round except the first.
                    _goodJobAudio = InitializeAudio(String.Format("RDS_{0}_esp", RandomFactory.Next(9, 12)), AudioType.Instruction, AudioRequirement.Mandatory, true);

                    _ticketAudio = InitializeAudio("ticketSfx", AudioType.Sfx, AudioRequirement.Mandatory, true);

                    

                    _targetWordText.SetText(_data.Words[_currentSmallSyllableIndex].TargetWord);                    

                    break;

                #endregion

                #region Set Bumper and Goal Locations

                case 1:

                    // Rewinds both preloaded animations and puts them on the animation layer. The
                    // goal animation stays hidden until the bumper animation has finished.
                    _bumperAnimation.Seek(0);
                    _goalAnimation.Seek(0);

                    _bumperAnimation.Location = Point.Origin;
                    _bumperAnimation.ZIndex = PinballAnimationZIndex;

                    _goalAnimation.Location = Point.Origin;
                    _goalAnimation.ZIndex = PinballAnimationZIndex;
                    _goalAnimation.Visible = false;

                    break;

                #endregion

					#region Play Bumper Animation

                case 2:

					// The static bumpers and the plunger are hidden while the animations play;
					// case 11 shows them again.
					_pinballBumpersGraphic.Visible = false;		
					_plunger.Visible = false;		

                    // The step waits for both the bumper animation and its sound effect, played at
                    // half volume.
                    StateManager.WaitFor(_bumperAnimation.Play(), AudioManager.PlaySfx(_bumperAudio, .5f));
						
					break;
				#endregion

				#region Play Goal Animation

                case 3:

					// The vowel audio is not waited on, so it plays together with the goal
					// animation. The large text shows the vowel now and switches to the full
					// syllable in case 4.
					AudioManager.Play(_vowelAudio);

                    _targetSyllable.SetText(_data.Words[_currentSmallSyllableIndex].Vowel);

                    _goalAnimation.Visible = true;
                    _bumperAnimation.Visible = false;                                        

                    StateManager.WaitFor(_goalAnimation.Play(), AudioManager.PlaySfx(_goalAudio, .5f));

					break;

				#endregion

				#region Play Sound

                case 4:

                	_targetSyllable.SetText(_data.Words[_currentSmallSyllableIndex].Syllable);
                	StateManager.WaitFor(AudioManager.Play(_syllableAudio));

					break;

				#endregion

				#region Show Syllable
                case 5:                    

                    // The bumper animation for this word is no longer needed. Case 10 creates the
                    // next word's animation in its place, so this dispose must come first.
                    _bumperAnimation.Dispose();
                    	
                    _smallSyllables[_currentSmallSyllableIndex].Visible = true;

                    _rewardSparkleAnimation.Seek(0);
                    _rewardSparkleAnimation.Location = Point.Origin;
                    _rewardSparkleAnimation.ZIndex = PinballAnimationZIndex;
                    _rewardSparkleAnimation.Visible = true;

                    

                    StateManager.WaitFor(_rewardSparkleAnimation.Play(), AudioManager.PlaySfx(_rewardSparkleAudio, .5f));



                	break;

				#endregion

				#region Delay

                case 6:

                    StateManager.WaitFor(Delay(750));
					
					break;

				#endregion

				#region Show Target Word

                case 7:

                    _targetSyllable.Visible = false;
                    // Shows the whole word in place of the large syllable text, with this round's
                    // syllable marked in the red highlight color set when the text was created.
                    _targetWordText.HighlightText(_data.Words[_currentSmallSyllableIndex].Syllable, 1, true, false, true, 0);
                    _targetWordText.Visible = true;

                    _targetGraphic.Location = Point.Origin;
                    _targetGraphic.ZIndex = SyllableZIndex;
                    
                    StateManager.WaitFor(AudioManager.Play(_wordAudio));
                    
					break;

				#endregion

				#region Play Sparkle Animation

                case 8:

                    _rewardSparkleAnimation.Seek(0);

                    StateManager.WaitFor(_rewardSparkleAnimation.Play(), AudioManager.PlaySfx(_rewardSparkleAudio, .5f));

					break;

				#endregion

				#region Play Reset Animation

                case 9:

                    _ballResetAnimation.Seek(0);
                    _ballResetAnimation.Location = Point.Origin;
                    _ballResetAnimation.ZIndex = PinballAnimationZIndex;
                    _ballResetAnimation.Visible = true;

                    StateManager.WaitFor(_ballResetAnimation.Play(), AudioManager.PlaySfx(_ballResetAudio, .5f));

					break;

				#endregion

				#region Ticket Animation

                case 10:
										
					// Example: with four words, round index 3 sets this flag, so neither case 10
					// nor case 13 loads animations for a word that does not exist.
					_onLastVowel = _currentSmallSyllableIndex == _data.Words.Count - 1;

					if (!_onLastVowel)
					{
                        _bumperAnimation = InitializeAnimation(String.Format("{0}Bumper", _data.Words[_currentSmallSyllableIndex + 1].Vowel));
					}		

                    // Shows this round's ticket at the dispense point, then moves every dispensed
                    // ticket one slot up the stack over 500 ms. Round 2 sends ticket 0 to entry 3,
                    // ticket 1 to entry 2 and ticket 2 to entry 1.
                    _ticketGraphics[_currentSmallSyllableIndex].Visible = true;

					for (int i = 0; i < _currentSmallSyllableIndex + 1; i++)
					{
                        StateManager.WaitFor(_ticketGraphics[i].MoveTo(TicketDispenseLocations[_currentSmallSyllableIndex + 1 - i], 500, EaseType.Linear));
					}
					
                    StateManager.WaitFor(AudioManager.PlaySfx(_ticketAudio, .5f));
                    
					break;

				#endregion

				#region Restore Pinball Machine


                case 11:

                	_pinballBumpersGraphic.Visible = true;                	
                	_plunger.Visible = true;
                	
                	_ballResetAnimation.Visible = false;
                	_rewardSparkleAnimation.Visible = false;
                	
                	break;

				#endregion

				#region Instruction 8

                case 12:

                	// The goal animation has finished its use for this round; case 13 creates the
                	// next word's goal animation once this one is disposed.
                	_goalAnimation.Dispose();

                	// Instruction 8 plays only on a first run, and only after the first round.
                	if (IsFirstTimeEver && !_hasPlayedInstruct8)
					{
						_hasPlayedInstruct8 = true;
						
						StateManager.WaitFor(AudioManager.Play(_instruct8Audio));
                    }
					
					break;
				#endregion

				#region Display Target Syllable 

                case 13:

                    // Switches back from the target word to the target letter for the next round.
                    // The target graphic is disposed because case 0 creates a new one for each
                    // word.
                    _targetSyllable.SetText(_data.TargetLetter);
                    _targetSyllable.Visible = true;

                    _targetWordText.Visible = false;

                    _targetGraphic.Dispose();

                    if (!_onLastVowel)
					{
                        _goalAnimation = InitializeAnimation(String.Format("{0}Goal", _data.Words[_currentSmallSyllableIndex + 1].Vowel));
					}
					
					break;
				#endregion

				#region Test For Last Syllable

                case 14:
				
				// Advances to the next word. If one remains, the encouragement clip plays and the
				// round waits for another plunger press. After the last word it goes to the prize
				// center. With three words, index 2 becomes 3 and the state changes.
				if (++_currentSmallSyllableIndex < _data.Words.Count)
				{
                    StateManager.WaitFor(AudioManager.Play(_goodJobAudio));					
				}
				else
				{
                    StateManager.GoToState(PrizeCenterState);					
				}
				break;

				#endregion

				#region Instruction 12

                case 15:					

                	// The first time, instruction 12 is played. In later rounds it is only
                	// registered as the last instruction, without playing it.
                	if (!_hasPlayedInstruct12)
					{
						_hasPlayedInstruct12 = true;
						
                    	AudioManager.PlayInstruction(_instruct12Audio);
                    }
                    else 
                    {
                    	AudioManager.SetLastInstruction(_instruct12Audio);
                    }
					
                    _plunger.StartFlashing();

					break;
				#endregion

				#region Enable Input

                case 16:
				
                    // Waits for the plunger. PlungerPressed restarts this state from case 0 with
                    // the index already advanced.
                    EnableUserInput(15000, false);
				break;

				#endregion

				#region Error Handling

                default:

                    StateManager.RepeatInteraction();

                    break;

                #endregion
            }
        }
        #endregion

        #region Prize Center State

        /// <summary>
        /// Clears the pinball scene, builds one prize box per word and makes each ticket draggable.
        /// After instruction 14 it hands over to prize selection.
        /// </summary>
        [State(PrizeCenterState)]
        public void PrizeCenter_State()
        {
            switch (StateManager.Interaction)
            {
                #region Initialize

                case 0:

                    DisableUserInput(true);

                    _instruct13Audio = InitializeAudio("RDS_13_esp", AudioType.Instruction, AudioRequirement.Mandatory, true);
                    _instruct14Audio = InitializeAudio("RDS_14_esp", AudioType.Instruction, AudioRequirement.Mandatory, true);

                    break;

                #endregion

                #region Instruction 13

                case 1:
                	StateManager.WaitFor(AudioManager.Play(_instruct13Audio));

                    break;

                #endregion

                #region Create Boxes

                case 2:

                    // Disposes the pinball sprites and texts. From here on none of those fields
                    // may be used.
                    CleanupPinballMachine();

                    // Box positions come from the data provider for this dataset. The array must
                    // have at least Words.Count entries, because it is indexed up to that count
                    // both here and in case 3.
                    _prizeBoxLocations = _dataProvider.GetPrizeBoxLocations(DataSet);
                    _prizeCenterBackgroundGraphic = InitializeGraphic("prize_center_background");

                    // Fifteen prize names are shuffled, and box i takes entry i, so the boxes get
                    // different prizes in a random order. This also limits the word count to
                    // fifteen.
                    _prizeStrings = new string[15];
                    for (int i = 0; i < _prizeStrings.Length; i++)
                    {
                        _prizeStrings[i] = String.Format("prize{0}", i + 1);
                    }

                    _prizeStrings.Shuffle(RandomFactory);                    

                    _prizeBoxes = new ReboteDeSilabasPrizeBox[_data.Words.Count];
                    

                    for (int i = 0; i < _prizeBoxes.Length; i++)
                	{
                        // Box i shows word i's vowel and keeps its syllable for when it opens.
                        // That is why OpenPrizeBox_State picks audio by the box index.
                        _prizeBoxes[i] = new ReboteDeSilabasPrizeBox(this)
                        {
                                Location = _prizeBoxLocations[i],
                                Prize = InitializeGraphic(_prizeStrings[i]),
                                Vowel = InitializeText(_data.Words[i].Vowel),
                                Syllable = InitializeText(_data.Words[i].Syllable)
                        };
                        
                        // Ticket i is wired here only because both arrays have one entry per word.
                        // Any ticket can be dropped on any box.
                        _ticketGraphics[i].PressBegan += TicketPressBegan;
                        _ticketGraphics[i].PressMoved += TicketPressMoved;
                        _ticketGraphics[i].PressEnded += TicketPressEnded;
                        _ticketGraphics[i].Dragging.IsEnabled = true;
                        _ticketGraphics[i].Enable();
                	}

                    // Spreads the earned tickets in a row across the bottom of the screen, between
                    // x 0 and 800 at y 505.
                    _ticketGraphics.EvenlyDistribute(new Point(0,505), new Point(800,505));

                    break;

                #endregion

                #region Position Components

                case 3:

                    _prizeCenterBackgroundGraphic.Location = Point.Origin;

                    for (int i = 0; i < _prizeBoxes.Length; i++)
                    {
                        _prizeBoxes[i].Location = _prizeBoxLocations[i];
                    }

                    // Both counters start at zero before the first selection.
                    _chosenPrizeBoxIndex = 0;
                    _numberOfPrizesChosen = 0;
                    
                    break;

                #endregion

                #region Play Instruction
                
                case 4:

                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct14Audio));

                    break;

                #endregion

                #region Next Interaction

                case 5:

                    StateManager.GoToState(PrizeSelectionState);

                    break;

                #endregion

                #region Error Handling

                default:

                    StateManager.RepeatInteraction();

                    break;

                #endregion
            }
        }

        #region Helper Functions

        private void CleanupPinballMachine()
        {
            _backgroundGraphic.Dispose();

            _pinballBackgroundGraphic.Dispose();
            _pinballFrameGraphic.Dispose();
            _pinballBumpersGraphic.Dispose();

            _plunger.Dispose();
            _iconLightsGraphic.Dispose();
            _rewardSparkleAnimation.Dispose();
            _ballResetAnimation.Dispose();
            _targetSyllable.Dispose();
            _targetWordText.Dispose();

            for (int i = 0; i < _smallSyllables.Length; i++)
            {
                _smallSyllables[i].Dispose();
            }
        }

        /// <summary>
        /// Clears every ticket cue, stores the start point in the ticket's Vars for the snap-back
        /// in TicketPressEnded, raises the ticket above the other layers and plays the letter
        /// sound. Ignores senders that are not graphics.
        /// </summary>
        private void TicketPressBegan(object sender, PressEventArgs args)
        {
            IGraphic ticketGraphic = sender as IGraphic;
            if (ticketGraphic == null) { return; }

            for (int i = 0; i < _ticketGraphics.Length; i++)
            {
                _ticketGraphics[i].StopFlashing();
                _ticketGraphics[i].Unhighlight();
            }

            ticketGraphic.Vars["location"] = ticketGraphic.Location;
            ticketGraphic.ZIndex = TicketZIndex + 99;

            AudioManager.Play(_letterSoundAudio);
        }

        /// <summary>
        /// Updates box highlights while dragging. Every box that collides with the ticket is
        /// highlighted and the rest are unhighlighted, so overlapping boxes can light up together.
        /// </summary>
        private void TicketPressMoved(object sender, PressEventArgs args)
        {
            IGraphic grab = sender as IGraphic;
            if (grab == null) { return; }

            for (int i = 0; i < _prizeBoxes.Length; i++)
            {
                if (_prizeBoxes[i].IsCollidingWithTicket(grab))
                {
                    _prizeBoxes[i].Highlight();
                }
                else
                {
                    _prizeBoxes[i].Unhighlight();
                }
            }
        }

        /// <summary>
        /// On release, the first colliding box in index order is chosen. The ticket is hidden as
        /// spent and OpenPrizeBox_State takes over. If no box collides, the ticket returns to the
        /// layer value it had at the start and slides back to the point saved in TicketPressBegan
        /// over 500 ms.
        /// </summary>
        private void TicketPressEnded(object sender, PressEventArgs args)
        {
            IGraphic grab = sender as IGraphic;
            if (grab == null) { return; }

            for (int i = 0; i < _prizeBoxes.Length; i++)
            {
                if (_prizeBoxes[i].IsCollidingWithTicket(grab))
                {
                    _chosenPrizeBoxIndex = i;
                    _prizeBoxes[i].Unhighlight();
                    grab.Visible = false;
                    StateManager.GoToState(OpenPrizeBoxState);
                    return;
                }
            }
            
            grab.ZIndex = TicketZIndex;
            grab.MoveTo((Point)grab.Vars["location"], 500, EaseType.EaseOutSine);

        }

        #endregion

        #endregion

        #region Prize Selection State

        /// <summary>
        /// Entered from the prize center and again after each opened box. If every box has been
        /// opened it goes to the wrap-up; otherwise it enables input and waits for a ticket drop.
        /// With three words, the third opening brings the count to 3 and 3 &gt;= 3 ends selection.
        /// </summary>
        [State(PrizeSelectionState)]
        public void PrizeSelection_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:

                    if (_numberOfPrizesChosen >= _data.Words.Count)
                    {
                        StateManager.GoToState(WrapUpState);
                    }

                    break;

                case 1:

                    EnableUserInput(15000,false);
                    
                    break;

                #region Error Handling

                default:

                    StateManager.RepeatInteraction();

                    break;

                #endregion
            }
            
        }
        #endregion

        #region Open Prize Box State

        /// <summary>
        /// Plays the chosen box's vowel, swaps the vowel text for the syllable while the lid opens,
        /// and plays the syllable. It adds a congratulation the first time and returns to prize
        /// selection.
        /// </summary>
        [State(OpenPrizeBoxState)]
        public void OpenPrizeBox_State()
        {
            switch (StateManager.Interaction)
            {
                #region Initialize

                case 0:

                    DisableUserInput(true);

                    // Audio is chosen by box index, which equals the word index because box i was
                    // built from word i. Box 1 loads "syllable2".
                    _vowelAudio = InitializeAudio(String.Format("RDS_{0}_esp", ConvertIntToVowel(_chosenPrizeBoxIndex)), AudioType.LetterSound, AudioRequirement.Mandatory, true);

                    _syllableAudio = InitializeAudio(String.Format("syllable{0}", _chosenPrizeBoxIndex + 1), AudioType.LetterSound, AudioRequirement.Mandatory, true);                    

                    _congratsAudio = InitializeAudio(String.Format("RDS_{0}_esp", RandomFactory.Next(16,19)), AudioType.Instruction, AudioRequirement.Mandatory, true);
                    _instruct19Audio = InitializeAudio("RDS_19_esp", AudioType.Instruction, AudioRequirement.Mandatory, true);
                    
                    _openBoxSfx = InitializeAudio("openBoxSfx", AudioType.Sfx, AudioRequirement.Mandatory, true);

                    break;

                #endregion

                #region Play Vowel Sound

                case 1:
                    
                    // The count goes up here, before both case 5 and PrizeSelection case 0 test it
                    // against the word count.
                    _numberOfPrizesChosen++;                    
                    StateManager.WaitFor(AudioManager.Play(_vowelAudio));
   
                    break;

                #endregion

                #region Open Box and Play SFX

                case 2:

                    _prizeBoxes[_chosenPrizeBoxIndex].Vowel.Visible = false;
                    _prizeBoxes[_chosenPrizeBoxIndex].Syllable.Visible = true;

                    StateManager.WaitFor(_prizeBoxes[_chosenPrizeBoxIndex].Lid.Play(), AudioManager.PlaySfx(_openBoxSfx, .5f));

                    break;

                #endregion

                #region PlaySyllable Sound

                case 3:

                    StateManager.WaitFor(AudioManager.Play(_syllableAudio));

                    break;

                #endregion

                #region Play Congrat Message

                case 4:

                    // Only the first opened box gets the random congratulation clip.
                    if (!_hasPlayedCongrats)
                    {
                        _hasPlayedCongrats = true;
                        StateManager.WaitFor(AudioManager.Play(_congratsAudio));
                    }

                    break;

                #endregion

                #region Play Instr 19

                case 5:

                    // Instruction 19, which brings back the ticket cues through the audio
                    // handlers, plays only while unopened boxes remain. It is not waited on.
                    if (_numberOfPrizesChosen < _data.Words.Count)
                    {
                        AudioManager.PlayInstruction(_instruct19Audio);

                    }

                    break;

                #endregion

                #region Go To Next State

                case 6:

                    StateManager.GoToState(PrizeSelectionState);                 

                    break;  

                #endregion

                #region Error Handling

                default:

                    StateManager.RepeatInteraction();

                    break;

                #endregion
            }
        }

        #endregion

        #region Wrap Up State

        /// <summary>
        /// Plays the closing instructions, sets up the navigation bar for the Let's Go button and
        /// enables input for the final press.
        /// </summary>
        [State(WrapUpState)]
        public void WrapUp_State()
        {
            switch (StateManager.Interaction)
            {
                #region Initialization

                case 0:

                    DisableUserInput(true);

                    _instruct20Audio = InitializeAudio("RDS_20_esp", AudioType.Instruction, AudioRequirement.Mandatory, true);
                    _instruct21Audio = InitializeAudio("RDS_21_esp", AudioType.Instruction, AudioRequirement.Mandatory, true);

                    break;

                #endregion

                #region Play Instruction 20

                case 1:

                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct20Audio));
                    break;

                #endregion

                #region Disable Return Icon

                case 2:
                    // The Let's Go button is enabled and then highlighted when instruction 21
                    // starts. The highlight serves as the cue to end the activity.
                    NavBar.EnableButton(NavBarButton.LetsGo, false);
                    NavBar.LegacyShow(false,false);
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct21Audio));

                    break;

                #endregion

                #region Enable Input

                case 3:

                    EnableUserInput(15000, false);

                    break;

                #endregion

                #region Error Handling

                default:

                    StateManager.RepeatInteraction();

                    break;

                #endregion
            }
        }

        #endregion

        #endregion

        #region Event Listeners

        /// <summary>
        /// Runs when any clip starts and matches it against the fields by reference. Instruction 6
        /// changes the plunger from flashing to a steady highlight. Instructions 14 and 19 switch
        /// every ticket to a steady highlight if it is still visible. The letter sound during prize
        /// selection clears the ticket cues while a ticket is held. Instruction 21 highlights Let's
        /// Go.
        /// </summary>
        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            // The tests run in order and at most one branch runs for a clip. A field that has not
            // been loaded yet is null and does not match a started clip.
            if (e.Audio == _instruct6Audio)
            {
                _plunger.StopFlashing();
                _plunger.Highlight();
            }
            else if (e.Audio == _instruct14Audio || e.Audio == _instruct19Audio)
            {
                for (int i = 0; i < _ticketGraphics.Length; i++)
                {
                    _ticketGraphics[i].StopFlashing();
                    _ticketGraphics[i].Unhighlight();

                    if (_ticketGraphics[i].Visible)
                    {
                        _ticketGraphics[i].Highlight();
                    }
                }
            }
            else if (e.Audio == _letterSoundAudio && StateManager.State == PrizeSelectionState)
            {
                for (int i = 0; i < _ticketGraphics.Length; i++)
                {
                    _ticketGraphics[i].StopFlashing();
                    _ticketGraphics[i].Unhighlight();
                }
            }
            else if (e.Audio == _instruct21Audio)
            {
                NavBar.Highlight(NavBarButton.LetsGo);
            }
        }


        /// <summary>
        /// The stop counterpart of AudioManager_AudioStarted. When the letter name ends during the
        /// syllable introduction, the plunger goes back to flashing. When instructions 14 or 19
        /// end, every visible ticket starts flashing. When instruction 21 ends, the Let's Go
        /// highlight is removed.
        /// </summary>
        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {            
            if (e.Audio == _letterNameAudio && StateManager.State == EndIntroductionState)
            {
                // The plunger is checked for null here before use.
                if (_plunger != null)
                {
                    _plunger.Unhighlight();
                    _plunger.StartFlashing();
                }
            }
            else if (e.Audio == _instruct14Audio || e.Audio == _instruct19Audio)
            {
                for (int i = 0; i < _ticketGraphics.Length; i++)
                {
                    _ticketGraphics[i].StopFlashing();
                    _ticketGraphics[i].Unhighlight();

                    if (_ticketGraphics[i].Visible)
                    {
                        _ticketGraphics[i].StartFlashing();
                    }
                }
            }
            else if (e.Audio == _instruct21Audio)
            {
                NavBar.Unhighlight(NavBarButton.LetsGo);
            }
        }

        #endregion
    }
}
