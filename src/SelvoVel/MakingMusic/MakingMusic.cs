using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.Static;
using ValneRex.Factory;
namespace SelvoVel.MakingMusic
{
    /// <summary>
    /// Each public method marked with a State number below holds one screen of the lesson, and
    /// StateManager.Interaction picks its switch case. The default case calls RepeatInteraction
    /// once the listed cases run out, so leaving a state is up to a press handler, an audio event,
    /// a timeout or an explicit GoToState in a case.
    /// </summary>
    [ActivitySequenceName("MeetThePhoneme")]
    [ProductFeature(Product.MathAdventures)]
    [ActivityVisibility(ReleaseLevel.Full, ReleaseVisibility.All)]
    public class MakingMusic : Activity
    {
        #region Fields for testability
        /// <summary>
        /// These protected getters expose private fields read-only, so a subclass can inspect the
        /// decisions, the graphics holders, the current scene and the per-entry results without
        /// being able to replace them.
        /// </summary>
        protected Decision test_chooseMusicType { get { return _chooseMusicType; } }
        protected Decision test_chooseCorrectSound { get { return _chooseCorrectSound; } }
        protected IButtonSprite test_styleButton { get { return _styleButton; } }
        protected MiscGraphics test_miscGraphics { get { return _miscGraphics; } }
        protected InstrumentGraphic test_mainInstrument { get { return _mainInstrument; } }
        protected PlaybackGraphics test_playbackGraphics { get { return _playbackGraphics; } }
        protected Scene test_currentScene { get { return _currentScene; } }
        protected bool[] test_correctlyChosen { get { return _correctlyChosen; } }
        #endregion

        #region Constants
        /// <summary>
        /// Number of picture choices per entry: one target and two distractors. It matches the
        /// three speaker buttons, the three overlays and the three ICON_FRAME_LOCS and
        /// SPEAKER_BUTTON_LOCS points built for each entry in State3.
        /// </summary>
        private const int ICON_FRAME_COUNT = 3;
        /// <summary>
        /// Sizes _correctlyChosen, _targetLetters, the chant clips and the chant pictures. The
        /// State10 chant loop runs this many times and reads _data.Entries at each index below it,
        /// so a data set with fewer entries would make those reads fail.
        /// </summary>
        private const int TARGET_LETTER_COUNT = 4;
        /// <summary>
        /// One slot per Instrument enum value. It sizes the instrument icon holders and the
        /// instrument track clips, and matches the four slots of _trackSelections.
        /// </summary>
        private const int INSTRUMENT_CHOICE_COUNT = 4;
        /// <summary>
        /// Pause used twice at the end of State10: once after the music stops and once before the
        /// nav bar appears.
        /// </summary>
        private const int COMPLETION_DELAY = 250;
        /// <summary>
        /// Z index for buttons, icons and chant letters that must sit above the backgrounds. The
        /// equalizer bars use five times this value, 100, so they draw above everything at 20.
        /// </summary>
        private const int BUTTON_LAYER = 20;
        /// <summary>
        /// Tint for the translucent overlays that act as the highlight of a picture choice in
        /// State3.
        /// </summary>
        private readonly Color BLUE = new Color(0, 0, 255);

        /// <summary>
        /// One slot per Instrument, indexed like the data set entries. The value -1 means that
        /// instrument was not earned; any other value is the track number picked in State8.
        /// OnPlayAgainButton replaces the whole array with a new one rather than clearing it.
        /// </summary>
        private int[] _trackSelections = new[] { -1, -1, -1, -1 };
        #endregion

        #region Fields
        #region Graphics and Audio
        private BackgroundGraphics _backgroundGraphics;
        private MiscGraphics _miscGraphics;
        private IButtonSprite _styleButton;
        private StyleGraphics _stageGraphics;
        private StyleGraphics _drumsetGraphics;
        private StyleGraphics _keyboardGraphics;
        private PlaybackGraphics _playbackGraphics;
        private InstrumentGraphics _instrumentGraphics;
        /// <summary>
        /// Large picture of the instrument earned for the current entry. State8 gives it a new
        /// graphic for each earned entry and State12 disposes that graphic after the preview.
        /// </summary>
        private InstrumentGraphic _mainInstrument;
        /// <summary>
        /// Chant pictures, one per entry, loaded in State10 and shown one at a time inside the
        /// playback icon box.
        /// </summary>
        private IconGraphics _iconGraphics;

        private StyleBeatLoopAudio _styleBeatLoopAudio;
        /// <summary>
        /// The beat loop that State13 is previewing. It is kept so ChooseMusicTypeOnOnDecisionMade
        /// can detach the Stopped handler from the exact clip it was attached to.
        /// </summary>
        private IAudio _currBeatAudio;
        private StyleInstrumentAudio _styleInstrumentAudio;
        private LilyInstructionAudios _lilyInstructionAudios;
        private BoosterInstructionAudios _boosterInstructionAudios;
        private ChantAudios _chantAudios;
        /// <summary>
        /// Letter-name clips keyed by character, filled in State4 for the letters of the current
        /// entry.
        /// </summary>
        private LetterAudios _letterAudios;
        /// <summary>
        /// Played in State11 only when the last pick was wrong.
        /// </summary>
        private IAudio _incorrectSfxAudio;

        /// <summary>
        /// Reward screen parts, built the first time State8 runs in a run and disposed in State9.
        /// </summary>
        private MusicSelection _musicSelection;
        /// <summary>
        /// Media for the current entry's picture choice: the example, target and distractor
        /// pictures, their word clips, the letter sound, the speaker buttons and the overlays.
        /// State5 disposes it, and State3 interaction 1 fills it again for the next entry.
        /// </summary>
        private Scene _currentScene;
        /// <summary>
        /// Mouth video for the current entry. State4 creates it, State14 replays it, and State5
        /// disposes it.
        /// </summary>
        private TargetVideo _targetVideo;
        /// <summary>
        /// Text of the current entry's letter. The same object is also stored in _targetLetters, so
        /// hiding it here also hides the copy that State10 uses later.
        /// </summary>
        private IText _targetLetter;
        private TargetLettersText _targetLetters;
        /// <summary>
        /// Sequence of letter-name clips that plays while the picture frame and letter are
        /// highlighted at the start of State4.
        /// </summary>
        private AudioSequence _letterNames;
        #endregion

        #region Variables
        /// <summary>
        /// Only OnPlayAgainButton sets this. Together with IsFirstTimeEver it limits the intro
        /// clips to the first run, and it also stops State10 from saving mastery on a replay.
        /// </summary>
        private bool _afterFirstTime;
        /// <summary>
        /// One-shot flags, so each first-time prompt plays at most once. Of these, only
        /// _hasClickedOnMouth is cleared again by OnPlayAgainButton.
        /// </summary>
        private bool _canAddInstrumentHeard;
        private bool _heresHowItWorksHeard;
        private bool _hasClickedOnMouth;
        private bool _mouthHeard;
        /// <summary>
        /// Written by the picture decision handler and read by State11 interaction 0 to decide
        /// whether to play the wrong-answer sound.
        /// </summary>
        private bool _clickedCorrect;

        /// <summary>
        /// Set once the music screen or the instrument icons exist, so State8 builds them only once
        /// per run. State9 clears _musicSelectionLoaded and OnPlayAgainButton clears
        /// _instrumentIconsLoaded.
        /// </summary>
        private bool _musicSelectionLoaded;
        private bool _instrumentIconsLoaded;
        private bool _speakersSuggested;
        /// <summary>
        /// Index of the last picked option. State3 interaction 0 sets it to -1, and State11 treats
        /// -1 as no pick.
        /// </summary>
        private int _iconPressed;
        /// <summary>
        /// Counts chants played in State10 and indexes the letter, picture and chant for the
        /// current pass. Only OnPlayAgainButton sets it back to 0.
        /// </summary>
        private int _chantsPlayed;
        /// <summary>
        /// Number of replays. State5 awards booster bits only while it is still 0.
        /// </summary>
        private int _timesPlayed;
        /// <summary>
        /// True at an entry index when that entry was answered on the first attempt. State1
        /// interaction 0 creates a new array for each run.
        /// </summary>
        private bool[] _correctlyChosen;
        #endregion

        #region Data Sets
        /// <summary>
        /// Static so the nested MeetThePhonemeDataSet class can read it without a reference to the
        /// activity. Each activity constructor replaces it.
        /// </summary>
        private static MakingMusicDataProvider _dataProvider;
        private MeetThePhonemeDataSet _data;
        /// <summary>
        /// Maps a phoneme key to whether it was answered on the first attempt. State5 fills it, and
        /// State10 saves it at the end of a first run.
        /// </summary>
        private Dictionary<string, bool> _masteryData;


        /// <summary>
        /// Loads every entry of one data set when it is built, then moves through them with a
        /// forward-only cursor. Callers check HasMoreEntries before AdvanceEntry, as State5 and
        /// State12 do, and Reset rewinds the cursor for a replay.
        /// </summary>
        private class MeetThePhonemeDataSet
        {
            private readonly int _dataSetNumber;

            /// <summary>
            /// Its length is the provider's entry count for this data set. With zero entries,
            /// CurrentEntry would index past the end, because the cursor starts at 0.
            /// </summary>
            public Entry[] Entries;

            public Entry CurrentEntry { get { return Entries[CurrentEntryIndex]; } }
            public int CurrentEntryIndex { get; private set; }

            /// <summary>
            /// The provider calls happen here, when Init builds the data set, so later states only
            /// read the Entries array.
            /// </summary>
            public MeetThePhonemeDataSet(int dataSetNumber)
            {
                _dataSetNumber = dataSetNumber;
                LoadDataSetEntries();
            }

            /// <summary>
            /// Moves the cursor one step with no bounds check of its own, which is why callers test
            /// HasMoreEntries first.
            /// </summary>
            public void AdvanceEntry()
            {
                CurrentEntryIndex += 1;
            }
            public bool HasMoreEntries()
            {
                // True while another entry follows the current one, for example index 2 of 4
                // entries.
                return CurrentEntryIndex + 1 < Entries.Length;
            }
            /// <summary>
            /// Rewinds to the first entry for a replay. The loaded entries are kept and not read
            /// from the provider again.
            /// </summary>
            public void Reset()
            {
                CurrentEntryIndex = 0;
            }

            private void LoadDataSetEntries()
            {
                // The entries are read from the static provider that the activity constructor
                // sets, so the activity must be built before any data set.
                Entries = new Entry[_dataProvider.GetEntryCountForDataSet(_dataSetNumber)];
                // For each index i, all eight fields of entry i are read from the provider. The
                // Entry constructor then fixes the letter case of each field.
                for (int i = 0; i < Entries.Length; i++)
                {
                    string target = _dataProvider.GetTarget(_dataSetNumber, i);
                    string targetLetterToDisplay = _dataProvider.GetTargetLetterToDisplay(_dataSetNumber, i);
                    string targetSound = _dataProvider.GetTargetSound(_dataSetNumber, i);
                    string distractor1IconFilename = _dataProvider.GetDistractor1IconFilename(_dataSetNumber, i);
                    string distractor2IconFilename = _dataProvider.GetDistractor2IconFilename(_dataSetNumber, i);
                    string exampleIconFilename = _dataProvider.GetExampleIconFilename(_dataSetNumber, i);
                    string exampleForBubble = _dataProvider.GetExampleForBubble(_dataSetNumber, i);
                    string chantName = _dataProvider.GetChantName(_dataSetNumber, i);

                    Entry entry = new Entry(target, targetLetterToDisplay, targetSound,
                        distractor1IconFilename, distractor2IconFilename, exampleIconFilename, exampleForBubble,
                        chantName);
                    Entries[i] = entry;
                }
            }
        }

        /// <summary>
        /// Immutable strings for one entry, with asset names built from them. Most audio names add
        /// the Lily_ prefix to a base name: for example a target of cat is stored as Cat, so its
        /// clip is Lily_Cat and its picture is Cat.
        /// </summary>
        private class Entry
        {
            private readonly string _chantName;
            private readonly string _exampleIconFilename;
            private readonly string _exampleForBubble;
            private readonly string _target;
            private readonly string _targetSound;
            private readonly string _targetLetterToDisplay;
            private readonly string _distractor1IconFilename;
            private readonly string _distractor2IconFilename;

            /// <summary>
            /// The chant picture uses the capitalized base name as it is. State10 loads it for the
            /// picture in the playback box.
            /// </summary>
            public string ChantImageFilename { get { return _chantName; } }
            /// <summary>
            /// Chant image and chant audio share one base name, with "_Chant" added for the audio.
            /// </summary>
            public string ChantAudioFilename { get { return _chantName + "_Chant"; } }
            public string ExampleIconFilename { get { return _exampleIconFilename; } }
            public string TargetLetterToDisplay { get { return _targetLetterToDisplay; } }
            /// <summary>
            /// Uses the upper-cased sound, so a sound of sh becomes the clip Lily_SH.
            /// </summary>
            public string TargetSoundAudioFilename { get { return "Lily_" + _targetSound; } }
            public string TargetSound { get { return _targetSound; } }
            public string TargetIconFilename { get { return _target; } }
            public string LilyTargetAudioFilename { get { return "Lily_" + _target; } }
            public string Distractor1IconFilename { get { return _distractor1IconFilename; } }
            public string Distractor1AudioFilename { get { return "Lily_" + _distractor1IconFilename; } }
            public string Distractor2IconFilename { get { return _distractor2IconFilename; } }
            public string Distractor2AudioFilename { get { return "Lily_" + _distractor2IconFilename; } }
            /// <summary>
            /// The video name joins the sound and the example word, for example "S_Sun".
            /// </summary>
            public string PhonemeVideoName { get { return _targetSound + "_" + _exampleForBubble; } }
            /// <summary>
            /// State6 replaces the Lily_ prefix with Booster_ to get the booster copy of the same
            /// word, for example Lily_Sun becomes Booster_Sun.
            /// </summary>
            public string ExampleSoundFilename { get { return "Lily_" + _exampleForBubble; } }

            public Entry(string target, string targetLetterToDisplay, string targetSound,
                string distractor1IconFilename, string distractor2IconFilename, string exampleIconFilename,
                string exampleForBubble, string chantName)
            {
                // Only the first character of a file name part is raised and the rest is kept as
                // given: ship becomes Ship and xRay becomes XRay.
                _exampleIconFilename = Capitalize(exampleIconFilename);
                _exampleForBubble = Capitalize(exampleForBubble);
                _target = Capitalize(target);
                // Sounds and display letters are fully upper-cased; every file name part only has
                // its first character upper-cased. Capitalize requires a non-empty string.
                _targetSound = targetSound.ToUpper();
                _targetLetterToDisplay = targetLetterToDisplay.ToUpper();
                _distractor1IconFilename = Capitalize(distractor1IconFilename);
                _distractor2IconFilename = Capitalize(distractor2IconFilename);
                _chantName = Capitalize(chantName);
            }

            /// <summary>
            /// ToUpper without a culture argument uses the current culture. The rest of the string
            /// is added back with no change.
            /// </summary>
            private static string Capitalize(string str)
            {
                return str.Substring(0, 1).ToUpper() + str.Substring(1);
            }
        }

        #endregion

        #region Style Selection
        /// <summary>
        /// Set from the picked option index in ChooseMusicTypeOnOnDecisionMade. Its enum name
        /// starts every instrument track file name built in State8 and State10.
        /// </summary>
        private Style _style;
        #endregion

        #region Decisions
        /// <summary>
        /// The three-way style choice built in State1. AudioManager_AudioStopped enables it only
        /// after the Lily_4 or Lily_6_Tablet prompt ends.
        /// </summary>
        private Decision _chooseMusicType;
        /// <summary>
        /// The picture choice for the current entry, built again in State3 interaction 2 for each
        /// entry. Its Attempts count decides the booster bit, the mastery result, whether an
        /// instrument is earned, and which wrong-answer state runs.
        /// </summary>
        private Decision _chooseCorrectSound;
        #endregion

        #region Classes
        #region Activity Pausing
        /// <summary>
        /// Replaced in State1 and State10, and disposed in OnPlayAgainButton. The timer callback
        /// reads this field on each tick, so it always drives the current equalizer.
        /// </summary>
        private Equalizer _eq;
        /// <summary>
        /// Started by State10 and State12 while audio plays, and stopped when that audio is done.
        /// </summary>
        private IActivityTimer _equalizerTimer;
        /// <summary>
        /// Arms StartTimeOut. RestartTimeOut sets it, and StartTimeOut clears it when it starts the
        /// countdown.
        /// </summary>
        private bool _startTimeOut;
        /// <summary>
        /// The state and interaction that a Listen press, a time-in or an early timeout return to.
        /// Every StartTimeOut call writes both.
        /// </summary>
        private int _stateToRepeat;
        private int _interactionToRepeat;
        #endregion

        #endregion
        #endregion

        #region Initialization
        /// <summary>
        /// This replaces the shared static provider. The activity built last therefore decides what
        /// every later data set reads.
        /// </summary>
        public MakingMusic(ActivityDependencies dependencies) : base(dependencies)
        {
            _dataProvider = new MakingMusicDataProvider(DynamicDataProvider);
        }

        /// <summary>
        /// Creates empty holders. The media are loaded later by the states that use them. The data
        /// set is built here, after the constructor has set the provider it reads.
        /// </summary>
        protected override void Init()
        {
            _backgroundGraphics = new BackgroundGraphics();
            _miscGraphics = new MiscGraphics();
            _stageGraphics = new StyleGraphics();
            _drumsetGraphics = new StyleGraphics();
            _keyboardGraphics = new StyleGraphics();
            _instrumentGraphics = new InstrumentGraphics();
            _mainInstrument = new InstrumentGraphic();
            _playbackGraphics = new PlaybackGraphics();
            _iconGraphics = new IconGraphics();

            _styleBeatLoopAudio = new StyleBeatLoopAudio();
            _styleInstrumentAudio = new StyleInstrumentAudio();
            _lilyInstructionAudios = new LilyInstructionAudios();
            _boosterInstructionAudios = new BoosterInstructionAudios();
            _chantAudios = new ChantAudios();
            _letterAudios = new LetterAudios();

            _targetVideo = new TargetVideo();
            _currentScene = new Scene();
            _targetLetters = new TargetLettersText();

            _masteryData = new Dictionary<string, bool>();

            _data = new MeetThePhonemeDataSet(DataSet);

            // Fires every 100 ms and sets a random bar count, which also makes the equalizer
            // visible. _eq is read when the timer fires rather than captured here, so this timer
            // keeps working after _eq is replaced in State1 or State10.
            _equalizerTimer = InitializeActivityTimer(100, (sender, args) => _eq.BarsToShow = RandomFactory.Next(0, 15), true);
            // Blocks input and arms the timeout before State1 starts, so State1's first
            // StartTimeOut call starts a countdown.
            RestartTimeOut();

            _timesPlayed = 0;
        }
        #endregion

        #region States

        #region Selecting Style

        /// <summary>
        /// Style screen. Interaction 0 loads media, 1 places the background and style button, 2
        /// builds the style decision, 3 and 4 play the intro prompts, and 5 saves interaction 4 as
        /// the return point.
        /// </summary>
        [State(1)]
        public void State1()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // A new equalizer is built each time State1 starts, including on a replay
                    // after OnPlayAgainButton has disposed the old one.
                    _eq = new Equalizer(this, EQUALIZER_LOC);

                    // A new all-false array for each run, one flag per entry.
                    _correctlyChosen = new bool[TARGET_LETTER_COUNT];

                    _backgroundGraphics.StylesBackground = InitializeGraphic("stylesbackground");
                    _styleButton = InitializeButtonSprite("stylesbutton_dim", "stylesbutton", "stylesbutton_depressed");

                    // Each style has three images. The _ro image is given to the Option when it is
                    // built, and the _depressed image replaces the option's highlight sprite once
                    // that option is selected.
                    _stageGraphics.StyleButton = InitializeGraphic("style1");
                    _stageGraphics.PressedStyleButton = InitializeGraphic("style1_depressed");
                    _stageGraphics.HighlightedStyleButton = InitializeGraphic("style1_ro");

                    _drumsetGraphics.StyleButton = InitializeGraphic("style2");
                    _drumsetGraphics.PressedStyleButton = InitializeGraphic("style2_depressed");
                    _drumsetGraphics.HighlightedStyleButton = InitializeGraphic("style2_ro");

                    _keyboardGraphics.StyleButton = InitializeGraphic("style3");
                    _keyboardGraphics.PressedStyleButton = InitializeGraphic("style3_depressed");
                    _keyboardGraphics.HighlightedStyleButton = InitializeGraphic("style3_ro");

                    // The first-time intro clips are loaded only when they will be played in
                    // interaction 3.
                    if (IsFirstTimeEver && !_afterFirstTime)
                    {
                        _lilyInstructionAudios.Instruction1 = InitializeAudio("Lily_1");
                        _lilyInstructionAudios.Instruction2 = InitializeAudio("Lily_2");
                        _lilyInstructionAudios.Instruction3 = InitializeAudio("Lily_3");
                        _lilyInstructionAudios.Instruction4 = InitializeAudio("Lily_4");
                    }
                    // These two are loaded on every run because interaction 4 and State13 play
                    // them even when the intro clips are skipped.
                    _lilyInstructionAudios.Instruction6 = InitializeAudio("Lily_6_Tablet");
                    _lilyInstructionAudios.Instruction18 = InitializeAudio("Lily_18");

                    // All three loops are loaded here, so picking a style only has to point
                    // CurrentBeatLoop at one of them.
                    _styleBeatLoopAudio.ClubBeatLoop = InitializeAudio("club_beat", AudioType.Sfx);
                    _styleBeatLoopAudio.RockBeatLoop = InitializeAudio("rock_beat", AudioType.Sfx);
                    _styleBeatLoopAudio.UrbanBeatLoop = InitializeAudio("urban_beat", AudioType.Sfx);

                    break;

                case 1:
                    // Only places media loaded in interaction 0. Nothing is played yet.
                    _backgroundGraphics.StylesBackground.Location = ORIGIN;
                    _styleButton.Location = STYLE_BUTTON_LOC;

                    break;

                case 2:
                    // Each option is placed at the STYLE_BUTTON_LOCS point with the same index.
                    // Its OnSelected handler below sets the matching beat loop, so the option
                    // order must stay Club, Rock, Urban.
                    _chooseMusicType = new Decision(new[]
                    {
                        new Option(this, _stageGraphics.StyleButton, STYLE_BUTTON_LOCS[0],
                           _stageGraphics.HighlightedStyleButton),
                        new Option(this, _drumsetGraphics.StyleButton, STYLE_BUTTON_LOCS[1],
                            _drumsetGraphics.HighlightedStyleButton),
                        new Option(this, _keyboardGraphics.StyleButton, STYLE_BUTTON_LOCS[2],
                            _keyboardGraphics.HighlightedStyleButton)
                    }, RandomFactory);

                    // The button only reacts while it is flashing, which State13 interaction 10
                    // sets. Presses before a style has been previewed are ignored.
                    _styleButton.Pressed += (sender, args) =>
                    {
                        if (_styleButton.IsFlashing)
                        {
                            _styleButton.StopFlashing();
                            AudioManager.InterruptAllAudio();
                            // Any beat still playing is stopped before moving to State2, so the
                            // preview does not sound under the praise prompt.
                            StateManager.GoToState(2);
                        }
                    };
                    // Each option swaps its highlight sprite for the pressed image and
                    // un-highlights the other two, so only one style looks selected. The beat loop
                    // is set even when sender is not an Option.
                    _chooseMusicType.Options[0].OnSelected += (sender, args) =>
                    {
                        var select = sender as Option;
                        if (select != null)
                        {
                            ((IGraphic)select.Media).HighlightSprite = _stageGraphics.PressedStyleButton;
                            _chooseMusicType.StopFlashing();
                            _chooseMusicType.Options[1].Unhighlight();
                            _chooseMusicType.Options[2].Unhighlight();
                            select.Highlight();
                        }
                        // This is the loop that State13 previews and that State10 plays under
                        // every chant.
                        _styleBeatLoopAudio.CurrentBeatLoop = _styleBeatLoopAudio.ClubBeatLoop;
                    };
                    _chooseMusicType.Options[1].OnSelected += (sender, args) =>
                    {
                        var select = sender as Option;
                        if (select != null)
                        {
                            ((IGraphic)select.Media).HighlightSprite = _drumsetGraphics.PressedStyleButton;
                            _chooseMusicType.StopFlashing();
                            _chooseMusicType.Options[0].Unhighlight();
                            _chooseMusicType.Options[2].Unhighlight();
                            select.Highlight();
                        }
                        _styleBeatLoopAudio.CurrentBeatLoop = _styleBeatLoopAudio.RockBeatLoop;
                    };
                    _chooseMusicType.Options[2].OnSelected += (sender, args) =>
                    {
                        var select = sender as Option;
                        if (select != null)
                        {
                            ((IGraphic)select.Media).HighlightSprite = _keyboardGraphics.PressedStyleButton;
                            _chooseMusicType.StopFlashing();
                            _chooseMusicType.Options[0].Unhighlight();
                            _chooseMusicType.Options[1].Unhighlight();
                            select.Highlight();
                        }
                        _styleBeatLoopAudio.CurrentBeatLoop = _styleBeatLoopAudio.UrbanBeatLoop;
                    };

                    // The decision handler stores the style and moves to State13, which previews
                    // the chosen beat.
                    _chooseMusicType.OnDecisionMade += ChooseMusicTypeOnOnDecisionMade;

                    _chooseMusicType.Show();
                    break;

                case 3:
                    if (IsFirstTimeEver && !_afterFirstTime)
                    {
                        // The three intro clips play as one sequence, and the state waits for the
                        // whole sequence before interaction 4.
                        AudioSequence seq = InitializeAudioSequence(_lilyInstructionAudios.Instruction1,
                            _lilyInstructionAudios.Instruction2, _lilyInstructionAudios.Instruction3);
                        StateManager.WaitFor(AudioManager.PlayInstruction(seq));
                    }
                    break;

                case 4:
                    // The first play uses Instruction4; any later play uses the shorter
                    // Instruction6.
                    AudioManager.PlayInstruction(!IsFirstTimeEver || _afterFirstTime ?
                        _lilyInstructionAudios.Instruction6 : _lilyInstructionAudios.Instruction4);
                    break;

                case 5:
                    // Interaction 4 is saved as the return point, so a timeout or the Listen
                    // button replays the style prompt.
                    StartTimeOut(4);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Praises the pick, explains instruments once, disposes the style screen and moves to
        /// State3.
        /// </summary>
        [State(2)]
        public void State2()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    RestartTimeOut();

                    // The clip number comes from RandomFactory, so the praise can vary between
                    // runs.
                    _lilyInstructionAudios.GoodChoice =
                        InitializeAudio("Lily_GoodChoice" + RandomFactory.Next(1, 3));
                    _lilyInstructionAudios.Instruction7 = InitializeAudio("Lily_7");
                    break;

                case 1:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_lilyInstructionAudios.GoodChoice));
                    break;

                case 2:
                    // _canAddInstrumentHeard is never cleared, so within one activity this prompt
                    // plays at most once, even across replays.
                    if (IsFirstTimeEver && !_canAddInstrumentHeard)
                    {
                        StateManager.WaitFor(AudioManager.PlayInstruction(_lilyInstructionAudios.Instruction7));
                        _canAddInstrumentHeard = true;
                    }
                    break;

                case 3:
                    // The style screen is no longer needed. Each Dispose nulls its fields, so
                    // State3 can load TargetPictureBackground into the same holder.
                    _backgroundGraphics.Dispose();
                    _stageGraphics.Dispose();
                    _drumsetGraphics.Dispose();
                    _keyboardGraphics.Dispose();
                    _styleButton.Dispose();

                    break;

                case 4:
                    StateManager.GoToState(3);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        #region Music Choice
        /// <summary>
        /// Picture-choice screen for one entry. Interaction 0 loads the shared assets once per run.
        /// Later entries come back at interaction 1, which loads that entry's words and pictures.
        /// Interaction 2 wires the handlers and builds the decision, and interactions 3 to 5 prompt
        /// and then wait for a mouth press.
        /// </summary>
        [State(3)]
        public void State3()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _lilyInstructionAudios.Instruction8 = InitializeAudio("Lily_8");
                    _lilyInstructionAudios.Instruction9 = InitializeAudio("Lily_9");

                    _backgroundGraphics.TargetPictureBackground = InitializeGraphic("targetpicturebackground");
                    _miscGraphics.MouthStill = InitializeGraphic("Mouth");
                    _miscGraphics.MouthFrame = InitializeGraphic("videomouth");
                    _miscGraphics.IconFrame = InitializeGraphic("targetpictureiconbox");

                    // Reset only here. The picture decision handler writes the picked index later.
                    _iconPressed = -1;
                    break;

                case 1:
                    // Loaded again for every entry, because later entries re-enter at this
                    // interaction.
                    _incorrectSfxAudio = InitializeAudio("Incorrect_SFX", AudioType.Sfx);
                    _currentScene.ExampleWord = InitializeAudio(
                        _data.CurrentEntry.ExampleSoundFilename);
                    _currentScene.TargetWord = InitializeAudio(
                        _data.CurrentEntry.LilyTargetAudioFilename);
                    _currentScene.DistractorWord1 = InitializeAudio(
                        _data.CurrentEntry.Distractor1AudioFilename);
                    _currentScene.DistractorWord2 = InitializeAudio(
                        _data.CurrentEntry.Distractor2AudioFilename);
                    _currentScene.LetterSound = InitializeAudio(
                        _data.CurrentEntry.TargetSoundAudioFilename);

                    _currentScene.ExampleIcon = InitializeGraphic(
                        _data.CurrentEntry.ExampleIconFilename);
                    _currentScene.TargetIcon = InitializeGraphic(
                        _data.CurrentEntry.TargetIconFilename);
                    _currentScene.DistractorIcon1 = InitializeGraphic(
                        _data.CurrentEntry.Distractor1IconFilename);
                    _currentScene.DistractorIcon2 = InitializeGraphic(
                        _data.CurrentEntry.Distractor2IconFilename);

                    // A new set of three speaker buttons for each entry, one per picture slot.
                    // State5 disposes them through the scene.
                    for (int i = 0; i < ICON_FRAME_COUNT; i++)
                    {
                        _currentScene.SpeakerButtons[i] =
                            InitializeButtonSprite("speaker_button_on", "speaker_button_off", "speaker_button_mouse_down");
                    }

                    // Created empty and then filled. The entry stores the letter upper-cased, but
                    // it is shown in lower case, for example SH is shown as sh.
                    _targetLetter = InitializeText("");
                    _targetLetter.SetText(_data.CurrentEntry.TargetLetterToDisplay.ToLower());
                    _targetLetter.FontSize = 75;
                    _targetLetter.SetColor(Colors.White);
                    break;

                case 2:
                    _backgroundGraphics.TargetPictureBackground.Location = ORIGIN;
                    _miscGraphics.MouthFrame.Location = MOUTH_FRAME_LOC;
                    _miscGraphics.MouthStill.Location = MOUTH_STILL_LOC;
                    _miscGraphics.MouthStill.Width = 300;
                    _miscGraphics.MouthStill.Height = 230;
                    _miscGraphics.MouthStill.ZIndex = _miscGraphics.MouthFrame.ZIndex + 1;
                    // Removing MouthPressedAgainHandler, which State4 attaches after a demo, makes
                    // each new entry start with the full-demo handler. Removing a handler that was
                    // never attached has no effect in C#.
                    _miscGraphics.MouthStill.Pressed -= MouthPressedAgainHandler;
                    _miscGraphics.MouthStill.Pressed += MouthPressedHandler;
                    _miscGraphics.MouthStill.PressBegan +=
                        (sender, args) => _miscGraphics.MouthFrame.Highlight();
                    _miscGraphics.MouthStill.PressEnded +=
                        (sender, args) => _miscGraphics.MouthFrame.Unhighlight();

                    _miscGraphics.IconFrame.Location = ICON_FRAME_LOC;

                    _currentScene.ExampleIcon.Location = EXAMPLE_ICON_LOC;
                    _currentScene.ExampleIcon.PressBegan += (sender, args) => _miscGraphics.IconFrame.Highlight();
                    _currentScene.ExampleIcon.PressEnded += (sender, args) => _miscGraphics.IconFrame.Unhighlight();
                    // Pressing the example picture replays its word without changing state.
                    _currentScene.ExampleIcon.Pressed += (sender, args) => AudioManager.PlayInstruction(_currentScene.ExampleWord);

                    // The target and distractor pictures only show press feedback here. Picking
                    // one is handled by the decision built below.
                    _currentScene.TargetIcon.PressBegan += (sender, args) => _currentScene.TargetIcon.Highlight();
                    _currentScene.TargetIcon.PressEnded += (sender, args) => _currentScene.TargetIcon.Unhighlight();


                    _currentScene.DistractorIcon1.PressBegan += (sender, args) => _currentScene.DistractorIcon1.Highlight();
                    _currentScene.DistractorIcon1.PressEnded += (sender, args) => _currentScene.DistractorIcon1.Unhighlight();


                    _currentScene.DistractorIcon2.PressBegan += (sender, args) => _currentScene.DistractorIcon2.Highlight();
                    _currentScene.DistractorIcon2.PressEnded += (sender, args) => _currentScene.DistractorIcon2.Unhighlight();

                    // Centres the letter on the point (705, 150) by subtracting half its size; for
                    // example a text 60 wide lands at X 675.
                    _targetLetter.Location = new Point(705 - _targetLetter.Width / 2, 150 - _targetLetter.Height / 2);
                    _targetLetter.PressBegan += (sender, args) => _targetLetter.Highlight();
                    _targetLetter.PressEnded += (sender, args) => _targetLetter.Unhighlight();
                    // Pressing the letter plays the letter sound without changing state.
                    _targetLetter.Pressed += (sender, args) => AudioManager.PlayInstruction(_currentScene.LetterSound);

                    // Stores this entry's letter for the final chant playback, one slot per entry
                    // index.
                    _targetLetters[_data.CurrentEntryIndex] = _targetLetter;

                    // The target is built first and marked correct, and the other two are
                    // distractors. Each option also gets its word clip, which the speaker buttons
                    // read back as RollOverAudio, and so does State6 from PreviousResponse.
                    _chooseCorrectSound = new Decision(new[]
                    {
                        new Option(this, _currentScene.TargetIcon, ICON_FRAME_LOCS[0], null,
                            _currentScene.TargetWord, correct: true),
                        new Option(this, _currentScene.DistractorIcon1, ICON_FRAME_LOCS[1], null,
                            _currentScene.DistractorWord1),
                        new Option(this, _currentScene.DistractorIcon2, ICON_FRAME_LOCS[2], null,
                            _currentScene.DistractorWord2)
                    }, RandomFactory);

                    // Each option uses a 25% opaque blue overlay the size of the target icon as
                    // its highlight.
                    for (int i = 0; i < ICON_FRAME_COUNT; i++)
                    {
                        // Each overlay is a blank graphic, tinted and sized like the target
                        // picture. The distractor pictures are assumed to have the same size.
                        _currentScene.BlueOverlay[i] = InitializeGraphic("blank_icon");
                        _currentScene.BlueOverlay[i].SetColor(BLUE);
                        _currentScene.BlueOverlay[i].Width = _currentScene.TargetIcon.Width;
                        _currentScene.BlueOverlay[i].Height = _currentScene.TargetIcon.Height;
                        _currentScene.BlueOverlay[i].Opacity = 0.25;
                        ((IGraphic)_chooseCorrectSound.Options[i].Media).HighlightSprite = _currentScene.BlueOverlay[i];
                    }

                    // Any pick disables the choice and goes to the feedback state, State11. Wrong
                    // options are grayed so they stay visibly ruled out on the next try.
                    _chooseCorrectSound.OnDecisionMade += (sender, args) =>
                        {
                            var option = sender as Option;

                            // Disabled at once, so a second press cannot start another pick before
                            // State11 runs. State4, State6 and State7 enable it again.
                            _chooseCorrectSound.Disable();
                            RestartTimeOut();

                            if (option != null)
                            {
                                _iconPressed = option.Index;
                                // Stops any prompt or word still playing, so the feedback in
                                // State11 is not heard over it.
                                AudioManager.InterruptAllAudio();
                                if (!option.IsCorrect)
                                {
                                    _clickedCorrect = false;
                                    option.Gray();
                                }
                                else
                                {
                                    _clickedCorrect = true;
                                }
                            }

                            StateManager.GoToState(11);
                        };

                    // Shuffle is called before Show, so the options appear in their shuffled order
                    // rather than the order they were built in.
                    _chooseCorrectSound.Shuffle();
                    _chooseCorrectSound.Show();

                    // The background and mouth graphics are made visible only after the decision
                    // is shown, for this entry.
                    _backgroundGraphics.TargetPictureBackground.Visible = true;
                    _miscGraphics.Show();

                    for (int i = 0; i < ICON_FRAME_COUNT; i++)
                    {
                        // Copies the loop counter so each handler plays its own option's audio
                        // rather than the value left after the loop.
                        int index = i; // to capture value as lambda closure
                        _currentScene.SpeakerButtons[i].Pressed += (sender, args) =>
                            AudioManager.PlayInstruction(_chooseCorrectSound.Options[index].RollOverAudio);
                        _currentScene.SpeakerButtons[i].Location = SPEAKER_BUTTON_LOCS[i];
                    }

                    break;

                case 3:
                    // The "here's how it works" prompt plays only on the first letter of a
                    // first-ever play.
                    if (_data.CurrentEntryIndex == 0 && IsFirstTimeEver && !_heresHowItWorksHeard)
                    {
                        StateManager.WaitFor(AudioManager.PlayInstruction(_lilyInstructionAudios.Instruction8));
                        _heresHowItWorksHeard = true;
                    }
                    break;

                case 4:
                    // The first time on the first letter, the game waits for the mouth prompt.
                    // After that the prompt plays without waiting.
                    if (_data.CurrentEntryIndex == 0 && !_hasClickedOnMouth)
                    {
                        StateManager.WaitFor(AudioManager.PlayInstruction(_lilyInstructionAudios.Instruction9));
                        _hasClickedOnMouth = true;
                    }
                    else
                    {
                        AudioManager.PlayInstruction(_lilyInstructionAudios.Instruction9);
                    }
                    break;

                // The mouth can be pressed only from here on, after the prompts. A press runs
                // MouthPressedHandler, which goes to State4.
                case 5:
                    _miscGraphics.MouthStill.Enable();

                    StartTimeOut(4);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Mouth demo for the current entry. It shows the letter names and the video, models the
        /// letter sound and example word, records two seconds of the child, plays the first-time
        /// prompts, asks for the pick, and then enables every input at interaction 13.
        /// </summary>
        [State(4)]
        public void State4()
        {
            char c;
            switch (StateManager.Interaction)
            {
                case 0:
                    _chooseCorrectSound.StopFlashing();
                    // The video name is built from the sound and the example word, so each entry
                    // loads its own video.
                    _targetVideo.Target = InitializeVideo(_data.CurrentEntry.PhonemeVideoName);
                    _lilyInstructionAudios.Instruction10 = InitializeAudio("Lily_10");

                    // These two clips are loaded only on the first entry of a first-ever run.
                    if (_data.CurrentEntryIndex == 0 && IsFirstTimeEver && !_afterFirstTime)
                    {
                        _lilyInstructionAudios.Instruction11 = InitializeAudio("Lily_11_Tablet");
                        _lilyInstructionAudios.Instruction12 = InitializeAudio("Lily_12");
                    }
                    _lilyInstructionAudios.Instruction13 = InitializeAudio("Lily_13_Tablet");
                    _letterNames = InitializeAudioSequence();

                    // Each letter's name clip is queued in order, so a two-letter display such as
                    // "SH" is spelled out letter by letter. Clips are kept per character and
                    // reused for later entries.
                    string chars = _data.CurrentEntry.TargetLetterToDisplay;
                    for (int i = 0; i < chars.Length; i++)
                    {
                        c = chars[i];
                        _letterAudios[c] = InitializeAudio("letter" + c);
                        _letterNames.Audios.Add(_letterAudios[c]);
                    }

                    // For an X entry, interaction 11 uses Instruction14 in place of Instruction13.
                    if (_data.CurrentEntry.TargetLetterToDisplay == "X")
                    {
                        _lilyInstructionAudios.Instruction14 = InitializeAudio("Lily_14");
                    }

                    break;

                case 1:
                    // The video is drawn just above the still mouth, at the same position and
                    // size, so it covers the still exactly.
                    _targetVideo.Target.ZIndex = _miscGraphics.MouthStill.ZIndex + 1;
                    _targetVideo.Target.Location = _miscGraphics.MouthStill.Location;
                    _targetVideo.Target.Width = _miscGraphics.MouthStill.Width;
                    _targetVideo.Target.Height = _miscGraphics.MouthStill.Height;

                    _targetVideo.Target.Visible = true;
                    // When the video ends, the mouth still becomes pressable again and the video
                    // is hidden to show the still image underneath.
                    _targetVideo.Target.Finished += (sender, args) =>
                    {
                        _miscGraphics.MouthStill.Enable();
                        _targetVideo.Target.Visible = false;
                    };

                    // The picture frame and the letter stay highlighted while the letter names
                    // play, until interaction 3 removes the highlight.
                    _miscGraphics.IconFrame.Highlight();
                    _targetLetter.Highlight();
                    StateManager.WaitFor(AudioManager.PlayInstruction(_letterNames));
                    break;

                case 2:
                    // The demo waits for the video to finish. The Finished handler above then
                    // enables the mouth again and hides the video.
                    StateManager.WaitFor(_targetVideo.Target.Play());
                    break;

                case 3:
                    // Swaps the press handler after the first demo, so each press starts only one
                    // of the two handlers.
                    _miscGraphics.MouthStill.Pressed -= MouthPressedHandler;
                    _miscGraphics.MouthStill.Pressed += MouthPressedAgainHandler;

                    _miscGraphics.IconFrame.Unhighlight();
                    _targetLetter.Unhighlight();
                    break;

                case 4:
                    // The sentence prompt and the letter sound are played as one sequence through
                    // Play, and the state waits for both.
                    AudioSequence seq = InitializeAudioSequence();
                    seq.Audios.Add(_lilyInstructionAudios.Instruction10);
                    seq.Audios.Add(_currentScene.LetterSound);

                    StateManager.WaitFor(AudioManager.Play(seq));
                    break;

                case 5:
                    // A short pause between the letter sound and the example word.
                    StateManager.WaitFor(Delay(500));
                    break;

                case 6:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_currentScene.ExampleWord));
                    // Starts recording after the example word has played, then stops it 2 s later
                    // in interaction 8.
                    RecordingManager.Start("TargetWord");
                    break;

                case 7:
                    StateManager.WaitFor(Delay(2000));
                    break;

                case 8:
                    RecordingManager.Stop();
                    break;

                case 9:
                    // On the first entry of a first-ever run, the mouth frame flashes while
                    // Instruction12 plays. Interaction 10 stops it.
                    if (_data.CurrentEntryIndex == 0 && IsFirstTimeEver && !_mouthHeard)
                    {
                        _miscGraphics.MouthFrame.StartFlashing();
                        StateManager.WaitFor(AudioManager.PlayInstruction(_lilyInstructionAudios.Instruction12));
                        _mouthHeard = true;
                    }
                    break;

                case 10:
                    _miscGraphics.MouthFrame.StopFlashing();

                    // The speaker buttons flash while Instruction11 plays, but only on the first
                    // entry of a first-ever run. Interaction 11 stops them on every pass.
                    if (_data.CurrentEntryIndex == 0 && IsFirstTimeEver && !_speakersSuggested)
                    {
                        foreach (IButtonSprite speaker in _currentScene.SpeakerButtons)
                        {
                            speaker.StartFlashing();
                        }
                        StateManager.WaitFor(AudioManager.PlayInstruction(_lilyInstructionAudios.Instruction11));
                        _speakersSuggested = true;
                    }
                    break;

                case 11:
                    foreach (IButtonSprite speaker in _currentScene.SpeakerButtons)
                    {
                        speaker.StopFlashing();
                    }
                    // The picture choices flash while the pick prompt plays, and interaction 12
                    // stops them.
                    _chooseCorrectSound.StartFlashing();
                    AudioSequence chooseSoundInstruction = InitializeAudioSequence();
                    chooseSoundInstruction.Audios.Add(_data.CurrentEntry.TargetLetterToDisplay == "X" ?
                        _lilyInstructionAudios.Instruction14 : _lilyInstructionAudios.Instruction13);
                    chooseSoundInstruction.Audios.Add(_currentScene.LetterSound);
                    StateManager.WaitFor(AudioManager.PlayInstruction(chooseSoundInstruction));
                    break;

                case 12:
                    _chooseCorrectSound.StopFlashing();
                    break;

                case 13:
                    // State14 returns to interaction 12, so a video replay also ends here with the
                    // mouth, the example picture, the letter, the choices and the speakers all
                    // enabled.
                    _miscGraphics.MouthStill.Enable();
                    _currentScene.ExampleIcon.Enable();
                    _targetLetter.Enable();

                    _chooseCorrectSound.Enable();
                    foreach (IButtonSprite speaker in _currentScene.SpeakerButtons)
                    {
                        speaker.Enable();
                    }
                    // Interaction 10 is saved, so a timeout or Listen goes back through the
                    // speaker hint and the pick prompt.
                    StartTimeOut(10);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #region Target Word Selection
        /// <summary>
        /// Correct-answer state. It plays a reward, awards a booster bit on the first run, records
        /// mastery, disposes this entry's media, and then goes to State8 for an earned instrument,
        /// to the next entry, or to playback.
        /// </summary>
        [State(5)]
        public void State5()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    RestartTimeOut();
                    // The reward clip number comes from RandomFactory, so the praise can vary.
                    _lilyInstructionAudios.Reward = InitializeAudio("Lily_Reward_" + RandomFactory.Next(1, 7));
                    break;

                case 1:
                    // Leaves only the right picture on screen while the reward plays.
                    _chooseCorrectSound.HideIncorrectOptions();
                    AudioManager.InterruptAllAudio();
                    StateManager.WaitFor(AudioManager.PlayInstruction(_lilyInstructionAudios.Reward));
                    // Booster bits are awarded only on the first play: blue for one attempt, black
                    // for two and red for more.
                    if (_timesPlayed == 0)
                    {
                        switch (_chooseCorrectSound.Attempts)
                        {
                            case 1:
                                RewardManager.AddBoosterBit(BoosterBitColor.Blue); break;
                            case 2:
                                RewardManager.AddBoosterBit(BoosterBitColor.Black); break;
                            default:
                                RewardManager.AddBoosterBit(BoosterBitColor.Red); break;
                        }
                    }
                    break;

                case 2:
                    string target;
                    // Mastery is keyed by phoneme name, for example "s_phoneme". Only the first
                    // result for a key is kept, so a repeated phoneme keeps its first outcome. A
                    // "k" target in data set 6 is stored under "c".
                    bool correctFirstTime = _chooseCorrectSound.Attempts == 1;
                    target = _data.CurrentEntry.TargetSound.ToLower();
                    // The k-to-c mapping applies only in data set 6. In other data sets a k target
                    // keeps the key k_phoneme.
                    if (target == "k" && DataSet == 6)
                        target = "c";
                    if (!_masteryData.ContainsKey(target + "_phoneme"))
                    {
                        _masteryData.Add(target + "_phoneme", correctFirstTime);
                    }

                    // The scene and the video belong to this entry only. State3 interaction 1 and
                    // State4 load new ones for the next entry.
                    _currentScene.Dispose();
                    _targetVideo.Dispose();

                    // The letter is hidden but not disposed, because _targetLetters still holds it
                    // for the chant in State10.
                    _targetLetter.Visible = false;

                    // Only a first-try correct answer earns an instrument, through State8.
                    // Otherwise the game moves straight to the next letter, or to playback after
                    // the last one.
                    if (_chooseCorrectSound.Attempts == 1)
                    {
                        _correctlyChosen[_data.CurrentEntryIndex] = true;
                        StateManager.GoToState(8);
                    }
                    else
                    {
                        if (_data.HasMoreEntries())
                        {
                            _data.AdvanceEntry();
                            // Re-entering at interaction 1 skips interaction 0, so the shared
                            // backgrounds and prompts are not loaded again.
                            StateManager.GoToState(3, 1);
                        }
                        else
                        {
                            StateManager.GoToState(9);
                        }
                    }
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        /// <summary>
        /// First wrong answer. It names the wrong word, explains that it starts (or for X ends)
        /// with a different sound, plays that sound, then the target sound and example word, and
        /// finally prompts again and enables the choice.
        /// </summary>
        [State(6)]
        public void State6()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    string first = "Begins";
                    string firstLetterSpoken = "Starts";

                    // The wrong word is recovered from its roll-over clip name, for example
                    // "Lily_Ship" becomes "Ship", and that name builds the booster clip names.
                    string exampleWordToUse =
                        _chooseCorrectSound.PreviousResponse.RollOverAudio.AudioName.Replace("Lily_", "");
                    // By default the sound named is the word's first letter. For an "X" target the
                    // last letter is used and the "Ends" clips are chosen instead.
                    string letterToUse = "" + exampleWordToUse[0];

                    if (_data.CurrentEntry.TargetLetterToDisplay == "X")
                    {
                        first = "Ends";
                        firstLetterSpoken = "Ends";
                        letterToUse = "" + exampleWordToUse[exampleWordToUse.Length - 1];
                    }
                    else
                    {
                        // Looks for a two-letter starting sound so that, for example, "Shop" uses
                        // "SH" rather than "S". This requires the word to be at least two letters
                        // long.
                        string possibleDigraph = _data.CurrentEntry.TargetLetterToDisplay != "X" ?
                            exampleWordToUse.Substring(0, 2).ToLower() :
                            exampleWordToUse.Substring(exampleWordToUse.Length - 3, 2).ToLower();
                        // Only these five pairs replace the single letter. Any other pair keeps
                        // the first letter, for example Bat keeps B. Note that qu gives KW, so the
                        // clip Booster_KW is loaded.
                        switch (possibleDigraph)
                        {
                            case "ch": letterToUse = "CH"; break;
                            case "qu": letterToUse = "KW"; break;
                            case "sh": letterToUse = "SH"; break;
                            case "th": letterToUse = "TH"; break;
                            case "wh": letterToUse = "WH"; break;
                        }
                    }



                    // The clip names built here have to exist as assets: Booster_4_Begins or
                    // Booster_4_Ends, Booster_7_Starts_Tablet or Booster_7_Ends_Tablet, plus
                    // Booster_ with the wrong word and with its sound.
                    _boosterInstructionAudios.Incorrect =
                        InitializeAudio("Booster_3_Incorrect" + RandomFactory.Next(1, 3));
                    _boosterInstructionAudios.Instruction4 =
                        InitializeAudio("Booster_4_" + first);
                    _boosterInstructionAudios.Instruction6 = InitializeAudio("Booster_6");
                    _boosterInstructionAudios.Instruction7 =
                        InitializeAudio("Booster_7_" + firstLetterSpoken + "_Tablet");

                    _boosterInstructionAudios.Distractor =
                        InitializeAudio(
                            "Booster_" + exampleWordToUse);
                    _boosterInstructionAudios.DistractorSound =
                        InitializeAudio("Booster_" + letterToUse);

                    // TargetSound is stored upper-cased, so a target sound of sh loads Booster_SH.
                    _boosterInstructionAudios.TargetSound =
                        InitializeAudio("Booster_" + _data.CurrentEntry.TargetSound);
                    _boosterInstructionAudios.ExampleWord =
                        InitializeAudio(_data.CurrentEntry.ExampleSoundFilename.Replace("Lily_", "Booster_"));
                    break;

                case 1:
                    // Interactions 1 to 7 each play one clip and wait, which gives the booster
                    // explanation in a fixed order.
                    StateManager.WaitFor(AudioManager.PlayInstruction(_boosterInstructionAudios.Incorrect));
                    break;

                case 2:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_boosterInstructionAudios.Distractor));
                    break;

                case 3:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_boosterInstructionAudios.Instruction4));
                    break;

                case 4:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_boosterInstructionAudios.DistractorSound));
                    break;

                case 5:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_boosterInstructionAudios.Instruction6));
                    break;

                case 6:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_boosterInstructionAudios.TargetSound));
                    break;

                case 7:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_boosterInstructionAudios.ExampleWord));
                    break;

                case 8:
                    // The choices flash while the final prompt and the target sound play, and
                    // interaction 9 stops them.
                    _chooseCorrectSound.StartFlashing();

                    AudioSequence seq = InitializeAudioSequence();
                    seq.Audios.Add(_boosterInstructionAudios.Instruction7);
                    seq.Audios.Add(_boosterInstructionAudios.TargetSound);

                    StateManager.WaitFor(AudioManager.PlayInstruction(seq));
                    break;

                case 9:
                    _chooseCorrectSound.StopFlashing();
                    _chooseCorrectSound.Enable();
                    // Interaction 8 is saved, so a timeout replays the last prompt with the target
                    // sound.
                    StartTimeOut(8);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Later wrong answers. A short prompt plays, and while it plays AudioManager_AudioStarted
        /// highlights the right picture. Then the choice is enabled again.
        /// </summary>
        [State(7)]
        public void State7()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _boosterInstructionAudios.Instruction8 = InitializeAudio("Booster_8");
                    break;

                case 1:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_boosterInstructionAudios.Instruction8));
                    break;

                case 2:
                    _chooseCorrectSound.Enable();
                    // Interaction 1 is saved, so a timeout replays the hint with its highlight.
                    StartTimeOut(1);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #region Selecting Song
        /// <summary>
        /// Reward screen for a first-try answer. It picks and loads a track for the instrument tied
        /// to this entry, shows the music screen with the earned icons in colour, and plays the
        /// prompts. A press on the instrument or the green light then goes to State12.
        /// </summary>
        [State(8)]
        public void State8()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Hides the picture screen without disposing it. State9 disposes it later.
                    _miscGraphics.Hide();
                    _targetLetter.Visible = false;
                    _chooseCorrectSound.Hide();
                    break;

                case 1:
                    _lilyInstructionAudios.Instruction100 = InitializeAudio("Lily_100_Tablet");
                    _lilyInstructionAudios.Instruction101 = InitializeAudio("Lily_101_Tablet");

                    // The entry index doubles as the instrument, so entries 0 to 3 give Backing,
                    // BassLine, Perc and Lead. This relies on there being no more than four
                    // entries.
                    var inst = (Instrument)_data.CurrentEntryIndex;
                    string instName = inst.ToString();
                    // Picks one of four track variants; the file name is style + "_" + lower-case
                    // instrument + track, for example "Rock_perc2".
                    int track = RandomFactory.Next(4) + 1;
                    // Storing the track marks the instrument as earned. PlaceInstrumentIcons and
                    // playback read this array, and -1 means not earned.
                    _trackSelections[_data.CurrentEntryIndex] = track;

                    // Only this entry's track is loaded here. State12 plays it as the preview, and
                    // State10 loads every earned track again for playback.
                    _styleInstrumentAudio[_data.CurrentEntryIndex] =
                        InitializeAudio(_style + "_" + instName.ToLower() + track, AudioType.Sfx);

                    // Picks the spoken instrument name. The audio event handlers highlight the
                    // instrument picture while that clip plays.
                    switch (inst)
                    {
                        case Instrument.Backing:
                            _lilyInstructionAudios.MainInstrument = InitializeAudio("Lily_Keyboard_Tablet");
                            break;
                        case Instrument.BassLine:
                            _lilyInstructionAudios.MainInstrument = InitializeAudio("Lily_Guitar_Tablet");
                            break;
                        case Instrument.Perc:
                            _lilyInstructionAudios.MainInstrument = InitializeAudio("Lily_Drum_Tablet");
                            break;
                        case Instrument.Lead:
                            _lilyInstructionAudios.MainInstrument = InitializeAudio("Lily_Piano_Tablet");
                            break;
                    }

                    // The music selection screen and instrument icons are built once per play and
                    // reused for later letters; State9 and OnPlayAgainButton clear the flags so
                    // the next run rebuilds them.
                    if (!_musicSelectionLoaded)
                    {
                        _musicSelection = new MusicSelection
                        {
                            MusicSelectionBackground = InitializeGraphic("MusicSelectionBackground"),
                            EqualizerBar = InitializeGraphic("EqualizerBar"),
                            GreenLighting =
                            {
                                Lighting = InitializeGraphic("EqualizerGreenLightDimmed"),
                                HighlightedLighting = InitializeGraphic("EqualizerGreenLight"),
                            }
                        };
                        // Pressing the green light shows the highlighted image, through the
                        // light's highlight sprite.
                        _musicSelection.GreenLighting.Lighting.HighlightSprite =
                            _musicSelection.GreenLighting.HighlightedLighting;
                        // Both the green light and the instrument preview the earned track through
                        // State12.
                        _musicSelection.GreenLighting.Lighting.Pressed += (sender, args) =>
                            StateManager.GoToState(12);
                        _musicSelectionLoaded = true;
                    }

                    // The enum name is used directly, so for example Perc loads the graphic
                    // PercInstrument.
                    _mainInstrument.InstrumentType = InitializeGraphic(inst + "Instrument");

                    if (!_instrumentIconsLoaded)
                    {
                        InitInstrumentIcons();
                        _instrumentIconsLoaded = true;
                    }

                    break;

                case 2:
                    // Reshown and placed on every earned entry, because State12 hides the screen
                    // after each preview.
                    _musicSelection.MusicSelectionBackground.Visible = true;
                    _musicSelection.MusicSelectionBackground.Location = ORIGIN;
                    _musicSelection.EqualizerBar.Visible = true;
                    _musicSelection.EqualizerBar.Location = EQUALIZER_BAR_LOC;
                    _musicSelection.GreenLighting.Lighting.ZIndex = BUTTON_LAYER;
                    _musicSelection.GreenLighting.Lighting.Visible = true;
                    _musicSelection.GreenLighting.Lighting.Location = EQUALIZER_LIGHT_LOC;

                    _mainInstrument.InstrumentType.Visible = true;
                    // INSTRUMENT_LOCS has one point per entry index, which is also the Instrument
                    // value.
                    _mainInstrument.InstrumentType.Location = INSTRUMENT_LOCS[_data.CurrentEntryIndex];
                    // Called after _trackSelections was set above, so the instrument just earned
                    // already shows in colour.
                    PlaceInstrumentIcons();
                    _mainInstrument.InstrumentType.PressBegan +=
                        (sender, args) => _mainInstrument.InstrumentType.Highlight();
                    _mainInstrument.InstrumentType.PressEnded +=
                        (sender, args) => _mainInstrument.InstrumentType.Unhighlight();
                    // Both this picture and the green light go to State12. State12 disables both
                    // first, so a second press is ignored.
                    _mainInstrument.InstrumentType.Pressed += (sender, args) =>
                        StateManager.GoToState(12);
                    _mainInstrument.InstrumentType.Enable();

                    _musicSelection.GreenLighting.Lighting.Enable();

                    break;

                case 3:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_lilyInstructionAudios.Instruction100));
                    break;

                case 4:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_lilyInstructionAudios.MainInstrument));
                    break;

                case 5:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_lilyInstructionAudios.Instruction101));
                    break;

                case 6:
                    // Interaction 5 is saved, so a timeout replays the last prompt.
                    StartTimeOut(5);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        #region Playback
        /// <summary>
        /// Playback intro. It clears the music and picture screens, shows the playback screen with
        /// the instrument icons, plays two prompts, and then waits for the on button, which starts
        /// State10.
        /// </summary>
        [State(9)]
        public void State9()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    RestartTimeOut();
                    if (_musicSelectionLoaded)
                    {
                        _musicSelection.Dispose();
                        _musicSelectionLoaded = false;
                    }

                    // Disposes what is left of the picture screen. Each Dispose skips fields that
                    // are already null, so calling it after earlier disposals does nothing more.
                    _backgroundGraphics.Dispose();
                    _currentScene.Dispose();
                    _miscGraphics.Dispose();
                    break;

                case 1:
                    _playbackGraphics.PlaybackBackground = InitializeGraphic("PlaybackBackground");
                    _playbackGraphics.OnButton = InitializeButtonSprite(
                        "PlaybackOnButton", null, "PlaybackOnButtonHighlight");


                    // Reuses the icons if an instrument screen already built them. If no letter
                    // was answered correctly first time, they are built and placed here.
                    if (_instrumentIconsLoaded)
                    {
                        _instrumentGraphics.Show();
                    }
                    else
                    {
                        InitInstrumentIcons();
                        PlaceInstrumentIcons();
                        _instrumentIconsLoaded = true;
                    }

                    // Disabled on the first press, so playback starts only once. Input is blocked
                    // again until State10 sets a new timeout.
                    _playbackGraphics.OnButton.Pressed += (sender, args) =>
                        {
                            RestartTimeOut();
                            _playbackGraphics.OnButton.Disable();
                            AudioManager.InterruptAllAudio();
                            StateManager.GoToState(10);
                        };

                    // Lily_18 is loaded for this screen. AudioManager_AudioStarted flashes the on
                    // button while it plays, but only in State9.
                    _lilyInstructionAudios.Instruction17 = InitializeAudio("Lily_17");
                    _lilyInstructionAudios.Instruction18 = InitializeAudio("Lily_18");
                    break;

                case 2:
                    _playbackGraphics.PlaybackBackground.Location = ORIGIN;
                    _playbackGraphics.OnButton.Location = PLAYBACK_BUTTON_LOC;

                    StateManager.WaitFor(AudioManager.PlayInstruction(_lilyInstructionAudios.Instruction17));
                    break;

                case 3:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_lilyInstructionAudios.Instruction18));
                    break;

                case 4:
                    _playbackGraphics.OnButton.Enable();
                    // Interaction 3 is saved, so a timeout replays Lily_18 with the flashing
                    // button.
                    StartTimeOut(3);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Final playback. It loads the chants, the feedback and every earned track. Interactions 3
        /// to 9 then run once per entry, playing the chant with the beat and tracks while that
        /// entry's letter and picture move and appear. Afterwards it saves mastery on a first run
        /// and prompts for replay or moving on.
        /// </summary>
        [State(10)]
        public void State10()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // One chant per entry, in entry order, taken from the ChantAudioFilename of
                    // each entry.
                    for (int i = 0; i < _chantAudios.Count; i++)
                    {
                        _chantAudios[i] = InitializeAudio(_data.Entries[i].ChantAudioFilename);
                    }

                    _lilyInstructionAudios.Instruction19 = InitializeAudio("Lily_19");
                    _lilyInstructionAudios.Instruction20 = InitializeAudio("Lily_20");

                    // Praise is chosen when at least 2 of the 4 instruments were earned, for
                    // example tracks {3, -1, 1, -1} give 2 and pick CoolMusic; otherwise TryHarder
                    // plays.
                    int selections = _trackSelections.Count(i => i > -1);
                    _lilyInstructionAudios.Feedback = selections >= 2 ?
                        InitializeAudio("Lily_CoolMusic" + RandomFactory.Next(1, 5)) :
                        InitializeAudio("Lily_TryHarder" + RandomFactory.Next(1, 2));

                    // The instrument clips are loaded again from the stored track numbers, because
                    // State8 only loaded the clip for the current entry.
                    for (int i = 0; i < _trackSelections.Length; i++)
                    {
                        if (_trackSelections[i] == -1)
                        {
                            continue;
                        }
                        string inst = ((Instrument)i).ToString();
                        _styleInstrumentAudio[i] = InitializeAudio(
                            _style + "_" + inst.ToLower() + _trackSelections[i], AudioType.Sfx);
                    }

                    // The icon box is placed and hidden here. The chant loop shows and hides it in
                    // interactions 5, 6, 8 and 9.
                    _playbackGraphics.PlaybackIconBox = InitializeGraphic("PlaybackIconBox");
                    _playbackGraphics.PlaybackIconBox.Location = FRAME_LOCS[1];
                    _playbackGraphics.PlaybackIconBox.Visible = false;

                    for (int i = 0; i < _iconGraphics.Count; i++)
                    {
                        // Each chant picture is placed at ORIGIN with ICON_REGPOINT, layered at
                        // BUTTON_LAYER, and kept hidden until its pass reaches interaction 5.
                        _iconGraphics[i] = InitializeGraphic(_data.Entries[i].ChantImageFilename, _playbackGraphics.PlaybackIconBox);
                        _iconGraphics[i].Visible = false;
                        _iconGraphics[i].Location = ORIGIN;
                        _iconGraphics[i].RegPoint = ICON_REGPOINT;
                        _iconGraphics[i].ZIndex = BUTTON_LAYER;
                    }
                    // A new equalizer is built at the final playback position.
                    _eq.Dispose();
                    _eq = new Equalizer(this, FINAL_EQUALIZER_LOC);
                    break;

                case 1:
                    // Every target letter from the run is stacked at the first letter position and
                    // hidden; the chant loop reveals them one at a time. All TARGET_LETTER_COUNT
                    // slots must have been filled in State3, or this would hit a null.
                    for (int i = 0; i < TARGET_LETTER_COUNT; i++)
                    {
                        IText letter = _targetLetters[i];
                        letter.Location = LETTER_LOCS[0];
                        letter.Visible = false;
                    }
                    break;

                case 2:
                    _playbackGraphics.OnButton.Highlight();
                    // Moves the bars to the Y of the new equalizer's only location, index 0.
                    _eq.DisplayAtLocation(0);
                    _eq.Visible = true;
                    // The timer ticks redraw the bars with a random count during the whole
                    // playback, until interaction 10 stops it.
                    _equalizerTimer.Start();
                    break;

                case 3:
                    // The chant voice, the style beat and every chosen instrument track start
                    // together. Instruments with no selection (-1) are skipped. The later
                    // interactions only time the visuals against this audio.
                    AudioManager.PlayInstruction(_chantAudios[_chantsPlayed]); // VO
                    AudioManager.PlaySfx(_styleBeatLoopAudio.CurrentBeatLoop); // Style
                    for (int i = 0; i < _trackSelections.Length; i++)
                    {
                        if (_trackSelections[i] != -1)
                        {
                            AudioManager.PlaySfx(_styleInstrumentAudio[i]); // Instrument
                        }
                    }
                    break;

                case 4:
                    // The letter for this pass appears at LETTER_LOCS[0], where interaction 1
                    // stacked all of them.
                    _targetLetters[_chantsPlayed].Visible = true;
                    _targetLetters[_chantsPlayed].ZIndex = BUTTON_LAYER;
                    // The CHANT_DELAYS entries are used in order by interactions 4 to 8 and move
                    // one letter through LETTER_LOCS 0, then 1, then 2 while its chant plays.
                    StateManager.WaitFor(Delay(CHANT_DELAYS[0]));
                    break;

                case 5:
                    _playbackGraphics.PlaybackIconBox.Visible = true; // Show frame
                    _iconGraphics[_chantsPlayed].Visible = true;
                    StateManager.WaitFor(Delay(CHANT_DELAYS[1]));
                    break;

                case 6:
                    _playbackGraphics.PlaybackIconBox.Visible = false; // Hide Frame
                    _targetLetters[_chantsPlayed].Location = LETTER_LOCS[1];
                    StateManager.WaitFor(Delay(CHANT_DELAYS[2]));
                    break;

                case 7:
                    _targetLetters[_chantsPlayed].Location = LETTER_LOCS[2];
                    StateManager.WaitFor(Delay(CHANT_DELAYS[3]));
                    break;

                case 8:
                    _playbackGraphics.PlaybackIconBox.Location = FRAME_LOCS[1]; // Move Frame
                    _playbackGraphics.PlaybackIconBox.Visible = true;
                    StateManager.WaitFor(Delay(CHANT_DELAYS[4]));
                    break;

                case 9:
                    // Clears this pass's letter, box and picture before the counter moves to the
                    // next entry.
                    _targetLetters[_chantsPlayed].Visible = false;
                    _playbackGraphics.PlaybackIconBox.Visible = false;
                    _iconGraphics[_chantsPlayed].Visible = false;
                    // Loops back to interaction 3 once for each of the TARGET_LETTER_COUNT
                    // letters. After the last letter the flow falls through to the wrap-up at
                    // interaction 10.
                    _chantsPlayed++;

                    if (_chantsPlayed < TARGET_LETTER_COUNT)
                    {
                        StateManager.GoToInteraction(3);
                    }
                    break;

                case 10:
                    // Stops any audio still playing once the last chant pass is done.
                    AudioManager.InterruptAllAudio();
                    _playbackGraphics.OnButton.Unhighlight();
                    _equalizerTimer.Stop();
                    _eq.Visible = false;
                    StateManager.WaitFor(Delay(COMPLETION_DELAY));

                    // Mastery is saved only on the first play, so results from a replay never
                    // overwrite first-try data.
                    if (!_afterFirstTime)
                    {
                        // Saved once at the end of the first run, from the results collected in
                        // State5.
                        SetMasteryScoresData(_masteryData);
                    }
                    break;

                case 11:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_lilyInstructionAudios.Feedback));
                    break;

                case 12:
                    NavBar.EnableButton(NavBarButton.ReplayButton, false);
                    NavBar.EnableButton(NavBarButton.LetsGo, false);
                    StateManager.WaitFor(Delay(COMPLETION_DELAY));
                    break;

                case 13:
                    // Interaction 13 is saved, so a timeout walks through the replay and go-on
                    // prompts again.
                    StartTimeOut(13);
                    NavBar.LegacyShow(false, false);
                    break;

                case 14:
                    // Each nav button flashes only while its own prompt plays. Interaction 15 and
                    // then 16 stop them in turn.
                    NavBar.StartFlashing(NavBarButton.ReplayButton);
                    StateManager.WaitFor(AudioManager.PlayInstruction(_lilyInstructionAudios.Instruction19));
                    break;

                case 15:
                    NavBar.StopFlashing(NavBarButton.ReplayButton);
                    NavBar.StartFlashing(NavBarButton.LetsGo);
                    StateManager.WaitFor(AudioManager.PlayInstruction(_lilyInstructionAudios.Instruction20));
                    break;

                case 16:
                    NavBar.StopFlashing(NavBarButton.LetsGo);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        #region Feedback
        /// <summary>
        /// Feedback after any pick. It plays the wrong-answer sound if needed and replays the
        /// target word for index 0, then sends a right answer to State5 and a wrong one to State6
        /// or State7.
        /// </summary>
        [State(11)]
        public void State11()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    if (!_clickedCorrect)
                    {
                        // The state waits for the sound, so the next interaction starts only after
                        // it ends.
                        StateManager.WaitFor(AudioManager.PlaySfx(_incorrectSfxAudio));
                    }
                    break;

                case 1:
                    _chooseCorrectSound.StopFlashing();
                    // Index 0 is treated as the correct answer and its word is replayed; 1 and 2
                    // are distractors. Index 0 is the target only if Option.Index keeps the
                    // construction order through Shuffle. Index -1 means nothing was picked, so
                    // the state returns to the State3 prompt.
                    switch (_iconPressed)
                    {
                        case 0:
                            StateManager.WaitFor(AudioManager.PlayInstruction(_currentScene.TargetWord));
                            break;
                        case 1:
                        case 2:
                            break;
                        default:
                            StateManager.GoToState(3, 10);
                            break;
                    }
                    break;

                case 2:
                    switch (_iconPressed)
                    {
                        case 0:
                            StateManager.GoToState(5); // target word selection
                            break;
                        case 1:
                        case 2:
                            // A first wrong attempt gets the full booster explanation in State6.
                            // Later wrong attempts get the shorter State7 prompt, which highlights
                            // the right answer.
                            if (_chooseCorrectSound.Attempts == 1)
                                StateManager.GoToState(6); // first time incorrect miscue
                            else
                                StateManager.GoToState(7); // second time incorrect miscue
                            break;
                        default:
                            StateManager.GoToState(3, 10);
                            break;
                    }
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Preview of the newly earned track. The instrument picture and the green light stay
        /// highlighted and the equalizer moves while it plays, and then the game moves to the next
        /// entry or to playback.
        /// </summary>
        [State(12)]
        public void State12()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    if (_mainInstrument.InstrumentType != null)
                    {
                        _mainInstrument.InstrumentType.Disable();
                    }
                    _musicSelection.GreenLighting.Lighting.Disable();

                    _mainInstrument.InstrumentType.Highlight();
                    _musicSelection.GreenLighting.Lighting.Highlight();

                    // The equalizer moves for the length of the preview, and interaction 2 stops
                    // it.
                    _equalizerTimer.Start();
                    _eq.Visible = true;
                    _eq.DisplayAtLocation(0);
                    break;

                case 1:
                    // Plays the newly earned instrument's track on its own as a preview.
                    StateManager.WaitFor(
                        AudioManager.PlayInstruction(_styleInstrumentAudio[_data.CurrentEntryIndex]));
                    break;

                case 2:
                    _mainInstrument.InstrumentType.Unhighlight();
                    _musicSelection.GreenLighting.Lighting.Unhighlight();
                    _equalizerTimer.Stop();
                    _eq.Visible = false;

                    // The music screen is hidden rather than disposed, so State8 can show it again
                    // for the next earned instrument. Only the main instrument graphic is disposed
                    // here.
                    _musicSelection.Hide();
                    _instrumentGraphics.Hide();
                    _mainInstrument.Dispose();

                    // After the preview, the game advances to the next entry's audio and pictures
                    // at interaction 1 of State3, or to playback after the last entry.
                    if (_data.HasMoreEntries())
                    {
                        _data.AdvanceEntry();
                        StateManager.GoToState(3, 1);
                    }
                    else
                    {
                        StateManager.GoToState(9);
                    }
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Style preview. It plays the chosen beat once with the style button disabled. When the
        /// beat ends the button flashes and is enabled, and pressing it goes to State2.
        /// </summary>
        [State(13)]
        public void State13()
        {
            switch (StateManager.Interaction)
            {
                // Interactions 1 to 9 fall to default and repeat, so the state waits here until
                // the beat loop's Stopped event jumps to interaction 10.
                case 0:
                    _styleButton.StopFlashing();
                    _styleButton.Disable();
                    _currBeatAudio = _styleBeatLoopAudio.CurrentBeatLoop;
                    _currBeatAudio.Stopped += CurrBeatAudioOnStopped;
                    // Play is used here rather than PlaySfx. The beat's Stopped event, not a
                    // WaitFor, is what moves this state on.
                    AudioManager.Play(_currBeatAudio);
                    break;

                case 10:
                    _styleButton.StartFlashing();
                    _styleButton.Enable();
                    break;

                case 11:
                    AudioManager.PlayInstruction(_lilyInstructionAudios.Instruction18);
                    break;

                case 12:
                    // Interaction 11 is saved, so a timeout replays Lily_18 while the style button
                    // flashes.
                    StartTimeOut(11);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Replays the mouth video after the first demo, with all other audio stopped, and then
        /// returns to State4.
        /// </summary>
        [State(14)]
        public void State14()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The video was hidden by its Finished handler after the last play, so it is
                    // shown again before replaying.
                    _targetVideo.Target.Visible = true;
                    break;

                case 1:
                    AudioManager.InterruptAllAudio();
                    StateManager.WaitFor(_targetVideo.Target.Play());
                    break;

                case 2:
                    // After the replay, the state returns to interaction 12 of State4, which
                    // re-enables input without repeating the instructions.
                    StateManager.GoToState(4, 12);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        #region Classes for Graphics and Audio

        /// <summary>
        /// Holds the two full-screen backgrounds. Dispose releases whichever are set and nulls
        /// them, so calling it again does nothing more.
        /// </summary>
        private class BackgroundGraphics
        {
            public IGraphic StylesBackground;
            public IGraphic TargetPictureBackground;

            public void Dispose()
            {
                if (StylesBackground != null)
                {
                    StylesBackground.Dispose();
                    StylesBackground = null;
                }
                if (TargetPictureBackground != null)
                {
                    TargetPictureBackground.Dispose();
                    TargetPictureBackground = null;
                }
            }
        }

        /// <summary>
        /// Mouth and picture-frame graphics shared by State3 and State4. Show and Hide need all
        /// three fields set, while Dispose checks each one for null.
        /// </summary>
        protected class MiscGraphics
        {
            public IGraphic IconFrame;
            public IGraphic MouthFrame;
            public IGraphic MouthStill;
            public void Show()
            {
                IconFrame.Visible = true;
                MouthFrame.Visible = true;
                MouthStill.Visible = true;
            }
            public void Hide()
            {
                IconFrame.Visible = false;
                MouthFrame.Visible = false;
                MouthStill.Visible = false;
            }

            public void Dispose()
            {
                if (IconFrame != null)
                {
                    IconFrame.Dispose();
                    IconFrame = null;
                }
                if (MouthFrame != null)
                {
                    MouthFrame.Dispose();
                    MouthFrame = null;
                }
                if (MouthStill != null)
                {
                    MouthStill.Dispose();
                    MouthStill = null;
                }
            }
        }

        /// <summary>
        /// The three images for one style button. State2 disposes all three style holders together.
        /// </summary>
        private class StyleGraphics
        {
            public IGraphic StyleButton;
            public IGraphic PressedStyleButton;
            public IGraphic HighlightedStyleButton;

            public void Dispose()
            {
                if (StyleButton != null)
                {
                    StyleButton.Dispose();
                    StyleButton = null;
                }
                if (PressedStyleButton != null)
                {
                    PressedStyleButton.Dispose();
                    PressedStyleButton = null;
                }
                if (HighlightedStyleButton != null)
                {
                    HighlightedStyleButton.Dispose();
                    HighlightedStyleButton = null;
                }
            }
        }

        /// <summary>
        /// Playback screen parts. OnPlayAgainButton disposes them before the next run, and State9
        /// loads them again.
        /// </summary>
        protected class PlaybackGraphics
        {
            public IGraphic PlaybackBackground;
            public IButtonSprite OnButton;
            public IGraphic PlaybackIconBox;

            public void Dispose()
            {
                if (PlaybackBackground != null)
                {
                    PlaybackBackground.Dispose();
                    PlaybackBackground = null;
                }
                if (OnButton != null)
                {
                    OnButton.Dispose();
                    OnButton = null;
                }
                if (PlaybackIconBox != null)
                {
                    PlaybackIconBox.Dispose();
                    PlaybackIconBox = null;
                }
            }
        }

        /// <summary>
        /// A fixed array of four holders, one per Instrument value, created empty so callers only
        /// assign InstrumentType.
        /// </summary>
        protected class InstrumentGraphics
        {
            private readonly InstrumentGraphic[] _instruments;
            public InstrumentGraphics()
            {
                _instruments = new InstrumentGraphic[INSTRUMENT_CHOICE_COUNT];

                for (int i = 0; i < INSTRUMENT_CHOICE_COUNT; i++)
                {
                    _instruments[i] = new InstrumentGraphic();
                }
            }

            public InstrumentGraphic this[int index]
            {
                get { return _instruments[index]; }
                set { _instruments[index] = value; }
            }

            /// <summary>
            /// Skips holders that have no graphic loaded. State9 uses this to show icons built on
            /// an earlier instrument screen.
            /// </summary>
            public void Show()
            {
                foreach (InstrumentGraphic instrument in _instruments.Where(instrument => instrument.InstrumentType != null))
                {
                    instrument.InstrumentType.Visible = true;
                }
            }
            public void Hide()
            {
                foreach (InstrumentGraphic instrument in _instruments.Where(instrument => instrument.InstrumentType != null))
                {
                    instrument.InstrumentType.Visible = false;
                }
            }

            /// <summary>
            /// Disposes each holder's graphics. The holders stay in the array, now empty.
            /// </summary>
            public void Dispose()
            {
                foreach (var instrument in _instruments.Where(instrument => instrument != null))
                {
                    instrument.Dispose();
                }
            }
        }

        /// <summary>
        /// One instrument picture plus a second graphic slot. Dispose releases both and nulls them,
        /// so a later call does nothing more.
        /// </summary>
        protected class InstrumentGraphic
        {
            public IGraphic InstrumentType;
            public IGraphic DimmedInstrument;

            public void Dispose()
            {
                if (InstrumentType != null)
                {
                    InstrumentType.Dispose();
                    InstrumentType = null;
                }
                if (DimmedInstrument != null)
                {
                    DimmedInstrument.Dispose();
                    DimmedInstrument = null;
                }
            }
        }

        /// <summary>
        /// Chant pictures for State10, one per entry index. The count is fixed at
        /// TARGET_LETTER_COUNT.
        /// </summary>
        private class IconGraphics
        {
            private readonly IGraphic[] _icons;
            private readonly int _count;

            public IconGraphics()
            {
                _count = TARGET_LETTER_COUNT;
                _icons = new IGraphic[_count];
            }

            public int Count
            {
                get { return _count; }
            }

            public IGraphic this[int index]
            {
                get { return _icons[index]; }
                set { _icons[index] = value; }
            }

            public void Dispose()
            {
                foreach (var icon in _icons.Where(icon => icon != null))
                {
                    icon.Dispose();
                }
            }
        }

        /// <summary>
        /// One letter text per entry index. State3 stores each entry's letter, and State10 reads
        /// all of them.
        /// </summary>
        private class TargetLettersText
        {
            private readonly IText[] _targetLetters;
            public TargetLettersText()
            {
                _targetLetters = new IText[TARGET_LETTER_COUNT];
            }

            public IText this[int index]
            {
                get { return _targetLetters[index]; }
                set { _targetLetters[index] = value; }
            }

            /// <summary>
            /// Disposes the stored texts but leaves them in the array, so the next run's State3
            /// overwrites each slot.
            /// </summary>
            public void Dispose()
            {
                foreach (var icon in _targetLetters.Where(icon => icon != null))
                {
                    icon.Dispose();
                }
            }
        }

        /// <summary>
        /// CurrentBeatLoop always points at one of the other three, set by the style option
        /// handlers in State1.
        /// </summary>
        private class StyleBeatLoopAudio
        {
            public IAudio CurrentBeatLoop;
            public IAudio ClubBeatLoop;
            public IAudio RockBeatLoop;
            public IAudio UrbanBeatLoop;
        }
        /// <summary>
        /// One track clip per Instrument index. State8 fills the slot for the current entry, and
        /// State10 fills every earned slot.
        /// </summary>
        private class StyleInstrumentAudio
        {
            private readonly IAudio[] _instruments;

            public StyleInstrumentAudio()
            {
                _instruments = new IAudio[INSTRUMENT_CHOICE_COUNT];
            }
            public IAudio this[int index]
            {
                get { return _instruments[index]; }
                set { _instruments[index] = value; }
            }
        }

        /// <summary>
        /// Named slots for the prompt clips. Each is filled by the state that plays it, while the
        /// audio event handlers match clips by AudioName, not by field.
        /// </summary>
        private class LilyInstructionAudios
        {
            public IAudio Instruction1;
            public IAudio Instruction2;
            public IAudio Instruction3;
            public IAudio Instruction4;
            public IAudio Instruction6;
            public IAudio Instruction7;
            public IAudio Instruction8;
            public IAudio Instruction9;
            public IAudio Instruction10;
            public IAudio Instruction11;
            public IAudio Instruction12;
            public IAudio Instruction13;
            public IAudio Instruction14;
            public IAudio Instruction100;
            public IAudio Instruction101;
            public IAudio Instruction17;
            public IAudio Instruction18;
            public IAudio Instruction19;
            public IAudio Instruction20;
            public IAudio MainInstrument;
            public IAudio GoodChoice;
            public IAudio Feedback;
            public IAudio Reward;
        }

        /// <summary>
        /// Clips for the wrong-answer explanations in State6 and State7.
        /// </summary>
        private class BoosterInstructionAudios
        {
            public IAudio Incorrect;
            public IAudio Instruction4;
            public IAudio Instruction6;
            public IAudio Instruction7;
            public IAudio Instruction8;
            public IAudio Distractor;
            public IAudio DistractorSound;
            public IAudio TargetSound;
            public IAudio ExampleWord;
        }

        /// <summary>
        /// One chant clip per entry index, loaded in State10 and played one per pass of the chant
        /// loop.
        /// </summary>
        private class ChantAudios
        {
            private readonly IAudio[] _chants;
            private readonly int _count;

            public ChantAudios()
            {
                _count = TARGET_LETTER_COUNT;
                _chants = new IAudio[_count];
            }

            public int Count
            {
                get { return _count; }
            }

            public IAudio this[int index]
            {
                get { return _chants[index]; }
                set { _chants[index] = value; }
            }

            public void Dispose()
            {
                if (_chants != null)
                {
                    foreach (var chant in _chants.Where(chant => chant != null))
                    {
                        chant.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Letter-name clips keyed by character. Reading a character that was never stored throws
        /// KeyNotFoundException, as a Dictionary indexer does.
        /// </summary>
        private class LetterAudios
        {
            private readonly Dictionary<char, IAudio> _letterAudioDictionary;

            public LetterAudios()
            {
                _letterAudioDictionary = new Dictionary<char, IAudio>();
            }

            public IAudio this[char letter]
            {
                get { return _letterAudioDictionary[letter]; }
                set { _letterAudioDictionary[letter] = value; }
            }

            public void Dispose()
            {
                if (_letterAudioDictionary != null)
                {
                    // Disposes every stored letter clip, then empties the map so it can be filled
                    // again.
                    foreach (var key in _letterAudioDictionary.Keys)
                    {
                        _letterAudioDictionary[key].Dispose();
                    }
                    _letterAudioDictionary.Clear();
                }
            }
        }

        /// <summary>
        /// Holds the current entry's mouth video.
        /// </summary>
        private class TargetVideo
        {
            public IVideo Target;

            public void Dispose()
            {
                if (Target != null)
                {
                    Target.Dispose();
                }
            }
        }
        /// <summary>
        /// A pressable light and the image that serves as its highlight.
        /// </summary>
        private class LightButton
        {
            public IGraphic Lighting;
            public IGraphic HighlightedLighting;

            public void Dispose()
            {
                if (Lighting != null)
                {
                    Lighting.Dispose();
                    Lighting = null;
                }
                if (HighlightedLighting != null)
                {
                    HighlightedLighting.Dispose();
                    HighlightedLighting = null;
                }
            }
        }

        /// <summary>
        /// Instrument reward screen, built once per run in State8. GreenLighting is created by the
        /// constructor so the object initializer in State8 can fill its fields.
        /// </summary>
        private class MusicSelection
        {
            public IGraphic MusicSelectionBackground;
            public IGraphic EqualizerBar;

            public LightButton GreenLighting;

            public MusicSelection()
            {
                GreenLighting = new LightButton();
            }
            public void Hide()
            {
                if (MusicSelectionBackground != null)
                {
                    MusicSelectionBackground.Visible = false;
                }
                if (EqualizerBar != null)
                {
                    EqualizerBar.Visible = false;
                }
                if (GreenLighting != null)
                {
                    GreenLighting.Lighting.Visible = false;
                }
            }
            public void Dispose()
            {
                if (MusicSelectionBackground != null)
                {
                    MusicSelectionBackground.Dispose();
                    MusicSelectionBackground = null;
                }
                if (EqualizerBar != null)
                {
                    EqualizerBar.Dispose();
                    EqualizerBar = null;
                }
                if (GreenLighting != null)
                {
                    GreenLighting.Dispose();
                    GreenLighting = null;
                }
            }
        }

        /// <summary>
        /// Media for one entry's picture choice.
        /// </summary>
        protected class Scene
        {
            public IGraphic ExampleIcon;
            public IGraphic TargetIcon;
            public IGraphic DistractorIcon1;
            public IGraphic DistractorIcon2;
            public readonly IButtonSprite[] SpeakerButtons;
            public readonly IGraphic[] BlueOverlay;

            public IAudio ExampleWord;
            public IAudio TargetWord;
            public IAudio DistractorWord1;
            public IAudio DistractorWord2;
            public IAudio LetterSound;

            /// <summary>
            /// BlueOverlay has four slots but only the three ICON_FRAME_COUNT ones are filled; the
            /// null filter in Dispose skips the rest.
            /// </summary>
            public Scene()
            {
                BlueOverlay = new IGraphic[4];
                SpeakerButtons = new IButtonSprite[3];
            }

            public void Dispose()
            {
                if (ExampleIcon != null)
                {
                    ExampleIcon.Dispose();
                    ExampleIcon = null;
                }
                if (TargetIcon != null)
                {
                    TargetIcon.Dispose();
                    TargetIcon = null;
                }
                if (DistractorIcon1 != null)
                {
                    DistractorIcon1.Dispose();
                    DistractorIcon1 = null;
                }
                if (DistractorIcon2 != null)
                {
                    DistractorIcon2.Dispose();
                    DistractorIcon2 = null;
                }
                foreach (IGraphic blueOverlay in BlueOverlay.Where(blueOverlay => blueOverlay != null))
                {
                    blueOverlay.Dispose();
                }
                foreach (IButtonSprite speakerButton in SpeakerButtons.Where(speakerButton => speakerButton != null))
                {
                    speakerButton.Dispose();
                }
            }
        }

        #endregion

        #region Screen Locations
        /// <summary>
        /// An array so Equalizer can be given several rows. DisplayAtLocation(0) in State10 and
        /// State12 uses the first one.
        /// </summary>
        private readonly Point[] EQUALIZER_LOC =
        {
            new Point(235, 497)
        };
        private readonly Point ORIGIN = new Point(0, 0);
        private readonly Point ICON_REGPOINT = new Point(-40, -40);
        private readonly Point STYLE_BUTTON_LOC = new Point(632, 394);
        private readonly Point MOUTH_FRAME_LOC = new Point(30, 20);
        private readonly Point MOUTH_STILL_LOC = new Point(46, 34);
        private readonly Point ICON_FRAME_LOC = new Point(370, 30);
        private readonly Point EXAMPLE_ICON_LOC = new Point(410, 67);
        private readonly Point PLAYBACK_BUTTON_LOC = new Point(39, 446);
        private readonly Point EQUALIZER_LIGHT_LOC = new Point(153, 483);
        private readonly Point EQUALIZER_BAR_LOC = new Point(100, 430);

        /// <summary>
        /// Only index 1 is used, for the playback icon box in State10.
        /// </summary>
        private readonly Point[] FRAME_LOCS =
        {
            new Point(404, 55), new Point(471, 80)
        };

        /// <summary>
        /// The three points a chant letter moves through in State10, in index order: 0 at
        /// interaction 4, 1 at 6 and 2 at 7.
        /// </summary>
        private readonly Point[] LETTER_LOCS =
        {
            new Point(240, 145), new Point(180, 145), new Point(325, 145)
        };
        /// <summary>
        /// Indexed like the style options: 0 Club, 1 Rock, 2 Urban.
        /// </summary>
        private readonly Point[] STYLE_BUTTON_LOCS =
        {
            new Point(390, 0), new Point(200, 270), new Point(40, 10)
        };
        /// <summary>
        /// Indexed by the order the options are built in State3.
        /// </summary>
        private readonly Point[] ICON_FRAME_LOCS =
        {
            new Point(81, 369), new Point(318, 369), new Point(553, 369)
        };
        /// <summary>
        /// Paired by index with the three speaker buttons.
        /// </summary>
        private readonly Point[] SPEAKER_BUTTON_LOCS =
        {
            new Point(143, 304), new Point(378, 304), new Point(614, 304)
        };
        /// <summary>
        /// Indexed by entry index, which is also the Instrument value.
        /// </summary>
        private readonly Point[] INSTRUMENT_LOCS =
        {
                new Point(205, 125), new Point(170, 130),
                new Point(270, 110), new Point(255, 105)
            };
        /// <summary>
        /// The icon row, one point per Instrument value.
        /// </summary>
        private readonly Point[] INSTRUMENT_ICON_LOCS =
        {
            new Point(610, 20), new Point(665, 20), new Point(700, 20), new Point(735, 20)
        };
        private readonly Point[] FINAL_EQUALIZER_LOC =
        {
            new Point(225, 475)
        };

        /// <summary>
        /// Milliseconds waited in State10 interactions 4 to 8, in order. Their sum, 1067 + 1070 +
        /// 565 + 562 + 925 = 4189, is how long one chant pass of visuals takes.
        /// </summary>
        private readonly int[] CHANT_DELAYS =
        {
            1067, 1070, 565, 562, 925
        };
        #endregion

        /// <summary>
        /// A row of BAR_COUNT bar graphics, of which the first BarsToShow are visible. The timer
        /// built in Init sets BarsToShow on each tick.
        /// </summary>
        private class Equalizer
        {
            private const int BAR_COUNT = 20;
            private const int BAR_DISTANCE = 15;
            private const int BAR_WIDTH = 8;

            private readonly Point[] _locations;
            private readonly IGraphic[] _bars;
            private int _barsToShow;

            /// <summary>
            /// For example, setting 25 stores 20 and lights all bars, and setting 7 lights bars 0
            /// to 6. A negative value lights none, because the loop in Visible does not run.
            /// </summary>
            public int BarsToShow
            {
                get { return _barsToShow; }
                // Clamps to BAR_COUNT so the Visible loop never indexes past the bar array;
                // setting any value also redraws the bars, which is how each equalizer timer tick
                // shows up.
                set { _barsToShow = value > BAR_COUNT ? BAR_COUNT : value; this.Visible = true; }
            }

            /// <summary>
            /// Set-only. Passing false hides every bar but keeps _barsToShow, so passing true later
            /// shows the same count again.
            /// </summary>
            public bool Visible
            {
                set
                {
                    // Hides every bar first, then shows bars 0 to _barsToShow - 1, so the count
                    // shown is always exactly _barsToShow and never left over from an earlier
                    // tick.
                    foreach (var bar in _bars)
                    {
                        bar.Visible = false;
                    }
                    if (!value) return;

                    for (int i = 0; i < _barsToShow; i++)
                    {
                        _bars[i].Visible = true;
                    }
                }
            }

            public Equalizer(Activity activity, Point[] locations)
            {
                _locations = locations;
                _bars = new IGraphic[BAR_COUNT];

                // Only the first location sets the starting X and Y.
                double xBase = locations[0].X;
                double yBase = locations[0].Y;

                for (int i = 0; i < BAR_COUNT; i++)
                {

                    _bars[i] = activity.InitializeGraphic("VolumeLine");
                    // Bars are spaced BAR_DISTANCE + BAR_WIDTH = 23 units apart, so with the first
                    // location at X 235, bar 0 sits at 235, bar 1 at 258 and bar 19 at 672.
                    _bars[i].Location = new Point(xBase + (BAR_DISTANCE + BAR_WIDTH) * i, yBase);
                    _bars[i].Visible = false;
                    // BUTTON_LAYER * 5 is 100, so the bars draw above the buttons and icons at 20.
                    _bars[i].ZIndex = BUTTON_LAYER * 5;
                }
                _barsToShow = 0;
            }

            /// <summary>
            /// Only Y is replaced; each bar keeps the X it got in the constructor, so this moves
            /// the whole row up or down without changing its spacing.
            /// </summary>
            public void DisplayAtLocation(int index)
            {
                // This only works for indexes that exist in the locations array given to the
                // constructor. Both callers pass 0.
                foreach (IGraphic bar in _bars)
                {
                    bar.Location = new Point(bar.Location.X, _locations[index].Y);
                }
            }

            public void Dispose()
            {
                foreach (var bar in _bars.Where(bar => bar != null))
                {
                    bar.Dispose();
                }
            }
        }

        #region Utility Methods
        /// <summary>
        /// Replaces _instrumentGraphics with a new set. The icon order 0 to 3 must match the
        /// Instrument enum and the _trackSelections indexes.
        /// </summary>
        private void InitInstrumentIcons()
        {
            _instrumentGraphics = new InstrumentGraphics();
            _instrumentGraphics[0].InstrumentType = InitializeGraphic("BackingIcon");
            _instrumentGraphics[1].InstrumentType = InitializeGraphic("BassLineIcon");
            _instrumentGraphics[2].InstrumentType = InitializeGraphic("PercIcon");
            _instrumentGraphics[3].InstrumentType = InitializeGraphic("LeadIcon");

            for (int i = 0; i < INSTRUMENT_CHOICE_COUNT; i++)
            {
                // The icons are layered at BUTTON_LAYER so they draw above the music selection and
                // playback backgrounds.
                _instrumentGraphics[i].InstrumentType.ZIndex = BUTTON_LAYER;
            }
        }

        /// <summary>
        /// All icons are grayed, then those with a track selection are ungrayed, so only earned
        /// instruments appear in colour.
        /// </summary>
        private void PlaceInstrumentIcons()
        {
            for (int i = 0; i < INSTRUMENT_CHOICE_COUNT; i++)
            {
                _instrumentGraphics[i].InstrumentType.Visible = true;
                // Every icon is made visible and placed at its fixed slot before the gray pass, so
                // even icons not yet earned appear, in gray.
                _instrumentGraphics[i].InstrumentType.Location = INSTRUMENT_ICON_LOCS[i];
                _instrumentGraphics[i].InstrumentType.Gray();
            }
            for (int i = 0; i < INSTRUMENT_CHOICE_COUNT; i++)
            {
                if (_trackSelections[i] != -1)
                {
                    _instrumentGraphics[i].InstrumentType.Ungray();
                }
            }
        }

        /// <summary>
        /// Values 0 to 3 are cast from entry and track indexes, so the order must match
        /// INSTRUMENT_LOCS and the icon order. Each name also builds asset names: for example
        /// BassLine gives BassLineInstrument and the track part bassline.
        /// </summary>
        private enum Instrument { Backing, BassLine, Perc, Lead }
        /// <summary>
        /// Values 0 to 2 come from the style option index. The name starts each track file name,
        /// for example Urban_lead1.
        /// </summary>
        private enum Style { Club, Rock, Urban }
        #endregion

        #region Event Handlers
        /// <summary>
        /// The first mouth press starts the full demo in State4. After that demo the handler is
        /// swapped so later presses only replay the video through State14.
        /// </summary>
        private void MouthPressedHandler(object s, PressEventArgs e)
        {
            AudioManager.InterruptAllAudio();
            // Disabled so that repeated presses do not start State4 again while the demo runs.
            // State4 interaction 13 and the video's Finished handler enable it again.
            _miscGraphics.MouthStill.Disable();
            RestartTimeOut();
            StateManager.GoToState(4);
        }
        /// <summary>
        /// Stops audio and blocks the mouth as the first handler does, but goes to the video replay
        /// in State14 instead of the full demo.
        /// </summary>
        private void MouthPressedAgainHandler(object s, PressEventArgs e)
        {
            AudioManager.InterruptAllAudio();
            _miscGraphics.MouthStill.Disable();
            RestartTimeOut();
            StateManager.GoToState(14);
        }
        /// <summary>
        /// Ends the State13 wait once the preview beat finishes, re-enabling the style button and
        /// moving on to the prompt.
        /// </summary>
        private void CurrBeatAudioOnStopped(object sender, AudioEventArgs audioEventArgs)
        {
            StateManager.GoToInteraction(10);
        }
        /// <summary>
        /// Unhooks the beat-loop Stopped handler first, so a preview that ends after a new choice
        /// cannot send State13 to its interaction 10. The option index maps straight onto Style: 0
        /// is Club, 1 is Rock, 2 is Urban. This only holds while the option order in State1 matches
        /// the enum order.
        /// </summary>
        private void ChooseMusicTypeOnOnDecisionMade(object sender, EventArgs args)
        {
            if (_currBeatAudio != null)
                _currBeatAudio.Stopped -= CurrBeatAudioOnStopped;
            var opt = sender as Option;
            if (opt != null)
                _style = (Style)opt.Index;
            AudioManager.InterruptAllAudio();
            StateManager.GoToState(13);
        }
        #endregion
        #region Time Out
        /// <summary>
        /// Records which state and interaction to return to when the child times out, presses
        /// Listen or times back in. The timer only starts if RestartTimeOut ran since the last
        /// start, so repeated calls do not restart the countdown.
        /// </summary>
        private void StartTimeOut(int interaction, int milliseconds = 15000)
        {
            // Input and the nav bar come back whenever a state reaches its waiting interaction,
            // even when the countdown is already running from an earlier call.
            UserInput.Enable();
            NavBar.LegacyShow(false, false);
            _stateToRepeat = StateManager.State;
            _interactionToRepeat = interaction;
            if (_startTimeOut)
            {
                _startTimeOut = false;
                TimeOutManager.Start(milliseconds);
            }
        }

        /// <summary>
        /// Blocks input and hides the nav bar while instructions play, and marks the timeout as
        /// ready for the next StartTimeOut call to start.
        /// </summary>
        private void RestartTimeOut()
        {
            UserInput.Disable();
            NavBar.LegacyHide();
            // Stops any running countdown. The next StartTimeOut call then starts a fresh one with
            // its own duration.
            TimeOutManager.Stop();

            _startTimeOut = true;
        }

        /// <summary>
        /// The first two timeouts replay the saved prompt. From the second onward the base handling
        /// runs, always passing 3.
        /// </summary>
        public override void TimedOut(int timedOutTimes)
        {
            if (timedOutTimes < 2)
            {
                // With timedOutTimes at 0 or 1 the saved prompt replays. From 2 on, the base class
                // handles the timeout.
                StateManager.GoToState(_stateToRepeat, _interactionToRepeat);
            }
            else
            {
                base.TimedOut(3);
            }
        }

        /// <summary>
        /// A time-in returns to the same saved prompt that a timeout replays.
        /// </summary>
        public override void TimedIn()
        {
            StateManager.GoToState(_stateToRepeat, _interactionToRepeat);
        }
        #endregion

        #region Necessary Overrides

        /// <summary>
        /// Ties visual cues to prompt clips by their AudioName, so a clip renamed in a state also
        /// needs its case renamed here and in AudioManager_AudioStopped.
        /// </summary>
        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            switch (e.Audio.AudioName)
            {
                // The mouth frame flashes for as long as the Lily_9 prompt plays, pointing the
                // child to the mouth.
                case "Lily_9":
                    _miscGraphics.MouthFrame.StartFlashing();
                    break;
                // Booster_8 highlights the correct picture while it plays, but only in State7, so
                // the same clip name heard elsewhere has no effect.
                case "Booster_8":
                    if (StateManager.State == 7)
                        _chooseCorrectSound.HighlightCorrect();
                    break;
                // Flashes the playback button only in State9. State13 also plays this clip, and
                // there it triggers nothing.
                case "Lily_18":
                    if (StateManager.State == 9)
                        _playbackGraphics.OnButton.StartFlashing();
                    break;
                // Both style prompts make the style choices flash while they play.
                case "Lily_6_Tablet":
                case "Lily_4":
                    _chooseMusicType.StartFlashing();
                    break;
                // The main instrument picture flashes while Lily_101_Tablet plays.
                case "Lily_101_Tablet":
                    _mainInstrument.InstrumentType.StartFlashing();
                    break;
                // The spoken instrument name highlights the instrument picture.
                case "Lily_Keyboard_Tablet":
                case "Lily_Guitar_Tablet":
                case "Lily_Drum_Tablet":
                case "Lily_Piano_Tablet":
                    _mainInstrument.InstrumentType.Highlight();
                    break;
            }
        }

        /// <summary>
        /// Mirrors AudioManager_AudioStarted and undoes each cue when its clip ends.
        /// </summary>
        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            switch (e.Audio.AudioName)
            {
                case "Lily_9":
                    _miscGraphics.MouthFrame.StopFlashing();
                    break;
                case "Booster_8":
                    // Unhighlights in State3 as well as State7, so a hint that ends after the game
                    // has moved back to State3 still clears the highlight.
                    if (StateManager.State == 7 || StateManager.State == 3)
                        _chooseCorrectSound.Unhighlight();
                    break;
                // The playback button's flashing is stopped in State10 as well, because playback
                // can begin before Lily_18 ends.
                case "Lily_18":
                    if (StateManager.State == 9 || StateManager.State == 10)
                        _playbackGraphics.OnButton.StopFlashing();
                    break;
                // The style buttons stay disabled until this prompt finishes, so a choice cannot
                // be made while instructions are still playing.
                case "Lily_6_Tablet":
                case "Lily_4":
                    _chooseMusicType.StopFlashing();
                    _chooseMusicType.Enable();
                    break;
                case "Lily_101_Tablet":
                    _mainInstrument.InstrumentType.StopFlashing();
                    break;
                case "Lily_Keyboard_Tablet":
                case "Lily_Guitar_Tablet":
                case "Lily_Drum_Tablet":
                case "Lily_Piano_Tablet":
                    // Highlight is applied again when the name clip ends, so the picture stays
                    // highlighted after the clip. State12 removes it.
                    _mainInstrument.InstrumentType.Highlight();
                    break;
            }
        }

        /// <summary>
        /// Replays the saved prompt, the same as a time-in.
        /// </summary>
        public override void OnListenButton()
        {
            StateManager.GoToState(_stateToRepeat, _interactionToRepeat);
        }

        /// <summary>
        /// Resets the per-run state, disposes the playback, letter, equalizer and icon media, and
        /// restarts at State1, which builds them again.
        /// </summary>
        public override void OnPlayAgainButton()
        {
            NavBar.DisableButton(NavBarButton.LetsGo, true);
            NavBar.DisableButton(NavBarButton.ReplayButton, true);
            NavBar.StopFlashing(NavBarButton.LetsGo);
            NavBar.StopFlashing(NavBarButton.ReplayButton);
            NavBar.LegacyHide();

            // Replay resets the earned tracks, chant counter and entry index, and sets
            // _afterFirstTime so first-time prompts and mastery saving are skipped.
            _trackSelections = new[] { -1, -1, -1, -1 };
            _chantsPlayed = 0;
            RestartTimeOut();
            _afterFirstTime = true;
            _timesPlayed++;
            // Back to the first entry. The entries themselves are not read from the provider
            // again.
            _data.Reset();
            _playbackGraphics.Dispose();
            _targetLetters.Dispose();
            // State1 builds a new equalizer on the next run.
            _eq.Dispose();

            _instrumentGraphics.Dispose();
            // Cleared so the next run rebuilds the icons that were just disposed.
            _instrumentIconsLoaded = false;

            // Cleared so the mouth prompt waits again on the first entry of the replay.
            _hasClickedOnMouth = false;
            StateManager.GoToState(1);
        }
        #endregion
    }
}
