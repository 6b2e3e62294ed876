/*
 * Runs a drag-and-drop contraction activity: for each dataset item the letters of two base words
 * are shown, and the learner drags them (and, from the third item on, an apostrophe) onto a row of
 * tone pads to spell the contraction, then presses a check box. Control moves through six states
 * driven by StateManager interactions. Intro loads assets and lays out the first item, and Play
 * wires the drag handlers. Check walks the pads from the left, playing each pad's right tone until
 * the first mismatch plays a wrong tone and hands control to Incorrect. Correct either loads the
 * next item through Reset or ends in Fin. The drag handlers and the check share _currentOrder,
 * _targetOrder, _numFilled and the struct arrays of pads and letters, while per-skill results
 * gathered in _choices and _answerDict are submitted in Fin.
 */
using System;
using System.Collections.Generic;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.ContractionCreation
{
    /// <summary>
    /// Each [State] method is a switch on StateManager.Interaction whose cases run in increasing
    /// order; WaitFor holds the next case until its audio or delay ends, GoToState jumps to another
    /// state (optionally at a given interaction), and the default case repeats the interaction.
    /// </summary>
    [ProductFeature(Product.Launch5)]
    [ActivityVisibility(ReleaseLevel.Beta, ReleaseVisibility.Public)]
    public class ContractionCreation : Activity
    {
        #region States
        /// <summary>
        /// State ids matched by the [State] attributes below and passed to GoToState.
        /// </summary>
        protected const int IntroState = 1;
        protected const int PlayState = 2;
        protected const int CheckState = 3;
        protected const int CorrectState = 4;
        protected const int IncorrectState = 5;
        protected const int FinState = 6;
        #endregion
        #region Structs
        /// <summary>
        /// One tone pad per character of the contraction. Being a struct, a copy taken by foreach
        /// or held in _lastTouchedSpot does not write back, so flag changes go through
        /// _dropSpots[Index]; the IGraphic and IAudio members are references, so setting their
        /// properties through a copy still reaches the shared graphic.
        /// </summary>
        public struct DropSpot
        {
            public IGraphic TonePad { get; set; }
            public IGraphic GreenPad { get; set; }
            public IGraphic RedPad { get; set; }
            public IGraphic GreenLight { get; set; }
            public IGraphic RedLight { get; set; }
            public IAudio TheTone { get; set; }
            /// <summary>
            /// Position of the pad in _dropSpots and in both order arrays; also stored in the pad's
            /// Vars.
            /// </summary>
            public int Index { get; set; }
            /// <summary>
            /// True while a letter or the apostrophe sits on the pad; the drag handlers ignore
            /// occupied pads when looking for a drop target.
            /// </summary>
            public bool Occupied { get; set; }
            /// <summary>
            /// Set once CheckAnswers matched this pad, or for the preset apostrophe pad on the
            /// first two items; such pads keep their contents after a failed check and are counted
            /// back into _numFilled.
            /// </summary>
            public bool Stay { get; set; }
            /// <summary>
            /// Marks the pad holding the draggable apostrophe, so ApostropheOnPressBegan can free
            /// it when the apostrophe is picked up again.
            /// </summary>
            public bool HaveApostrophe { get; set; }
        }
        /// <summary>
        /// One draggable character of a base word; also a struct, so handlers write through the
        /// array slot found from the text's Vars["Index"].
        /// </summary>
        public struct Letter
        {
            public IText TheLetter { get; set; }
            /// <summary>
            /// Home position recorded by PlaceLetters; letters return here when dropped away from a
            /// pad or reset after a wrong check.
            /// </summary>
            public Point Origin { get; set; }
            /// <summary>
            /// Pad index the letter sits on, or -1 when it is not placed.
            /// </summary>
            public int SpotIndex { get; set; }
            /// <summary>
            /// Filled only for second-word letters by SetUpLetters: the contraction position this
            /// letter belongs at, where 0 means the letter is left out of the contraction.
            /// </summary>
            public int CorrectIndex { get; set; }
            public bool Placed { get; set; }
            /// <summary>
            /// Set by CheckAnswers when the letter's pad matched; locked letters get no drag
            /// handlers on the next Play pass.
            /// </summary>
            public bool IsRight { get; set; }
        }
        #endregion
        #region Activity Starting Variables
        /// <summary>
        /// Wraps the base class's DynamicDataProvider to read the item list for the configured
        /// DataSet.
        /// </summary>
        private readonly ContractionCreationDataProvider _dynamicDataProvider;
        private readonly IProgressDotsFactory _progressDotsFactory;
        private IProgressDots _progressBar;
        /// <summary>
        /// Index of the current item in _leData; it also counts finished items and selects the slow
        /// clip, progress dot and clip numbers.
        /// </summary>
        private int _timesThru = 0;
        /// <summary>
        /// Wrong checks on the current item: 0 before any, 1 after ResetWrongs, 2 after
        /// ShowCorrect; Reset sets it back to 0 for the next item.
        /// </summary>
        private int _timesIncorrect = 0;
        /// <summary>
        /// Pads currently filled; once it reaches _targetFilled the check box is enabled.
        /// </summary>
        private int _numFilled = 0;
        /// <summary>
        /// Pads the current contraction needs, equal to its Contraction count.
        /// </summary>
        private int _targetFilled = 0;
        /// <summary>
        /// Next pad the check loop examines; it rises by one per matching pad and is zeroed by
        /// ResetWrongs and Reset, so each check restarts from pad 0.
        /// </summary>
        private int _spacesCorrect = 0;
        /// <summary>
        /// Items in play order, loaded once in the constructor.
        /// </summary>
        private readonly List<ContractPack> _leData;
        /// <summary>
        /// Responses for the current skill: 1 for an item right on its first check, 0 for an item
        /// whose first check failed, so each item adds exactly one entry.
        /// </summary>
        private List<int> _choices = new List<int>();
    /// <summary>
    /// Skill name to number of items carrying it, built by DetermineSkills.
    /// </summary>
    private Dictionary<string, int> _skillDict = new Dictionary<string, int>();
        /// <summary>
        /// Per-skill score records, each added when the skill's last item is settled and submitted
        /// in FinState.
        /// </summary>
        private Dictionary<string, ActivityPercentageData> _answerDict = new Dictionary<string, ActivityPercentageData>();
        /// <summary>
        /// Allowed Y values for a pad's tone bar; PlaceDrops picks one at random and SetUpTones
        /// maps these same eight values to clips, so the two lists must stay in step.
        /// </summary>
        private readonly List<double> _toneList = new List<double>
        {
            30, 40, 48, 55, 63, 72, 80, 88
        };
        private IGraphic _background;
        private IGraphic _contractBox;
        private IGraphic _basewordBoxMed;
        private IGraphic _apostropheBox;
        private IGraphic _apostrophe;
        private IGraphic _checkBox;
        private IGraphic _splashScreen;
        /// <summary>
        /// Clips Instruct1 to Instruct12 at indexes 0 to 11, filled by SetUpInstructs.
        /// </summary>
        private IAudio[] _instructAudios;
        private IAudio _basewordAudio;
        private IAudio _contractWordAudio;
        private IAudio _contractionAudio;
        private IAudio _wrongTone;
        /// <summary>
        /// One slow contraction clip per item, indexed by _timesThru.
        /// </summary>
        private IAudio[] _slowAudios;
        private IAudio[] _rewardAudios;
        private IAudio _letsGoAudio;
        #endregion
        #region Skill Variables
        /// <summary>
        /// Items in the current skill, i.e. how many responses close it out.
        /// </summary>
        private int _targetSkillQuest;
        /// <summary>
        /// Responses recorded so far for the current skill; when it equals _targetSkillQuest the
        /// skill's record is written.
        /// </summary>
        private int _currentSkillQuest;
        /// <summary>
        /// Expected character per pad for the current item, with "*" standing for the apostrophe.
        /// </summary>
        private string[] _targetOrder;
        /// <summary>
        /// What the learner has placed per pad; null or "" means empty and "*" is the apostrophe.
        /// </summary>
        private string[] _currentOrder;
        #endregion
        #region Variables Used In Methods
        private DropSpot[] _dropSpots;
        private Letter[] _basewordLetters;
        private Letter[] _contractWordLetters;
        /// <summary>
        /// Copy of the letter picked up in Letter_PressBegan, read by the move and end handlers.
        /// </summary>
        private Letter _selectedLetter;
        /// <summary>
        /// Copy of the pad highlighted during the current drag, shared by letter and apostrophe
        /// handlers; its TonePad is null until a drag first touches a pad.
        /// </summary>
        private DropSpot _lastTouchedSpot;
        /// <summary>
        /// True once the apostrophe's pad matched in a check; the apostrophe is then no longer
        /// enabled or reset for that item.
        /// </summary>
        private bool _apostropheCorrect;
        /// <summary>
        /// Tell which array _selectedLetter came from, so the press handlers update the slot in
        /// _basewordLetters or in _contractWordLetters.
        /// </summary>
        private bool _selectedBase;
        private bool _selectedCont;
        #endregion

        /// <summary>
        /// Only stores dependencies and loads the item list; graphics and audio are created later,
        /// in Intro interactions 0 and 3.
        /// </summary>
        public ContractionCreation(ActivityDependencies dependencies, IProgressDotsFactory progressDotsFactory)
            : base(dependencies)
        {
            _progressDotsFactory = progressDotsFactory;
            _dynamicDataProvider = new ContractionCreationDataProvider(DynamicDataProvider);
            _leData = _dynamicDataProvider.GetDatasetData(DataSet);
        }
        #region Use Only In Testing
        /// <summary>
        /// Read-only views of internal state for a derived test class.
        /// </summary>
        protected DropSpot[] test_dropSpots => _dropSpots;
        protected Letter[] test_basewordLetters => _basewordLetters;
        protected Letter[] test_contractWordLetters => _contractWordLetters;
        protected int test_timesThru => _timesThru;
        protected int test_timesIncorrect => _timesIncorrect;
        protected IGraphic test_checkBox => _checkBox;
        protected bool test_apostropheCorrect => _apostropheCorrect;
        protected IGraphic test_apostrophe => _apostrophe;
        protected string[] test_targetOrder => _targetOrder;
        protected string[] test_currentOrder => _currentOrder;
        #endregion

        #region Set up animation
        /// <summary>
        /// Runs once at start: loads assets, shows the splash and instructions, lays out the first
        /// item and moves to PlayState at interaction 10.
        /// </summary>
        [State(IntroState)]
        public void Intro_State1()
        {
            switch (StateManager.Interaction)
            {
                // DetermineSkills must run here because interaction 1 reads _skillDict.
                case 0://Loads assets. Only occurs once.
                    DetermineSkills();
                    _currentOrder = new string[_leData[0].Contraction.Count];
                    _targetOrder = new string[_leData[0].Contraction.Count];
                    // The first item's pad count; Reset sets it for later items.
                    _targetFilled = _leData[0].Contraction.Count;
                    //load splashscreen
                    _background = InitializeGraphic("background");
                    _contractBox = InitializeGraphic("box_medium");
                    _splashScreen = InitializeGraphic("Splash_screen");
                    _basewordBoxMed = InitializeGraphic("box_medium");
                    _apostropheBox = InitializeGraphic("box_apostrophe");
                    _checkBox = InitializeGraphic("Check_norm");
                    _basewordAudio = InitializeAudio("Baseword1");
                    // The word clip is keyed by the second base word's text, while the Baseword
                    // and Contraction clips are numbered by item.
                    _contractWordAudio = InitializeAudio("Contract_" + _leData[0].Baseword2);
                    _contractionAudio = InitializeAudio("Contraction1");
                    _rewardAudios = SetUpRewards();
                    // One progress dot per item.
                    _progressBar = _progressDotsFactory.Create(_leData.Count,3);
                    _instructAudios = SetUpInstructs();
                    _slowAudios = SetUpSlows();
                    _wrongTone = InitializeAudio("Wrong_Tone", AudioType.Tone);
                    // The next interaction waits until the progress bar's assets have downloaded.
                    StateManager.WaitFor(_progressBar.Download());
                    break;

                case 1://Starts animation
                    // Item count of the first skill; Correct and Incorrect update it as each skill
                    // closes.
                    _targetSkillQuest = _skillDict[_leData[_timesThru].Skill];

                    //Show some stuffs
                    _splashScreen.Location = Point.Origin;

                    StateManager.WaitFor(AudioManager.Play(_instructAudios[0]));

                    break;

                case 2://Starts animation
                    //Delay
                    StateManager.WaitFor(Delay(1000));
                    break;

                case 3://Starts animation

                    _background.Location = Point.Origin;
                    // The splash is disposed once the background is shown behind it.
                    _splashScreen.Dispose();
                    //Start up progress bar
                    _progressBar.Initialize();
                    _checkBox.HighlightSprite = InitializeGraphic("Check_hi", _checkBox);
                    // The preset below needs a "*" in the first contraction, since IndexOf returns
                    // -1 otherwise. Example: "don't" as [d,o,n,*,t] leaves _currentOrder as
                    // [null,null,null,"*",null] and _numFilled 1, so four letters remain to place.
                    _targetOrder = _leData[0].Contraction.ToArray();
                    _currentOrder[Array.IndexOf(_targetOrder, "*")] = "*";
                    _numFilled = 1;
                    //Load starting assets
                    _dropSpots = SetUpDrops(_targetOrder.Length);
                    // Letters are built after _targetOrder holds the contraction, because
                    // SetUpLetters reads it to fill CorrectIndex.
                    _basewordLetters = SetUpLetters(_leData[0].Baseword1);
                    _contractWordLetters = SetUpLetters(_leData[0].Baseword2);
                    _apostrophe = InitializeGraphic("Apostrophe");
                    // The highlight sprite is parented to the apostrophe and shown when it is
                    // highlighted.
                    var hi = InitializeGraphic("Apostrophe_hi", _apostrophe);
                    _apostrophe.HighlightSprite = hi;
                    break;

                // Centering the apostrophe's registration point makes its Location its center,
                // which the pad X formulas rely on. PlaceDrops also pins the apostrophe on its
                // preset pad, so _apostrophe must already exist from interaction 3.
                case 4://Starts animation
                    //Centers apostrophe
                    _apostrophe.RegPoint = new Point(_apostrophe.Width / 2, _apostrophe.Height / 2);
                    //Move drop spots into place
                    PlaceDrops(_dropSpots.Length);
                    //Boxes in place
                    _contractBox.Location = new Point(400, 25);
                    _basewordBoxMed.Location = new Point(105, 25);

                    StateManager.WaitFor(AudioManager.Play(_instructAudios[1]));
                    break;

                // Letters are laid out after the boxes are placed, since PlaceLetters centers them
                // on the boxes. The highlight handlers read the letter fields when the event
                // fires, so they act on whichever letter arrays are current at that time.
                case 5:
                    //Load Letters
                    PlaceLetters(_basewordLetters, false);
                    PlaceLetters(_contractWordLetters, true);
                    //Starts highlight clips
                    _basewordAudio.Started += (sender, args) =>
                    {
                        foreach (var letter in _basewordLetters)
                        {
                            HighlightableHelperMethods.Highlight(letter.TheLetter);
                        }
                    };
                    _basewordAudio.Stopped += (sender, args) =>
                    {
                        foreach (var letter in _basewordLetters)
                        {
                            HighlightableHelperMethods.Unhighlight(letter.TheLetter);
                        }
                    };
                    _contractWordAudio.Started += (sender, args) =>
                    {
                        foreach (var letter in _contractWordLetters)
                        {
                            HighlightableHelperMethods.Highlight(letter.TheLetter);
                        }
                    };
                    _contractWordAudio.Stopped += (sender, args) =>
                    {
                        foreach (var letter in _contractWordLetters)
                        {
                            HighlightableHelperMethods.Unhighlight(letter.TheLetter);
                        }
                    };

                    //Play instructions and just first word
                    StateManager.WaitFor(AudioManager.Play(
                        new AudioSequence(
                            _instructAudios[2],
                            _instructAudios[3],
                            _instructAudios[4],
                            _basewordAudio
                        )
                    ));
                    break;

                case 6:
                    //Delay
                    StateManager.WaitFor(Delay(1000));
                    break;

                case 7:
                    //Slowly sound out word
                    StateManager.WaitFor(AudioManager.Play(_contractWordAudio));
                    break;

                case 8:
                    //Delay
                    StateManager.WaitFor(Delay(1000));
                    break;

                case 9:
                    //Move prog bar into place and end animation
                    _progressBar.Location = new Point(300, 580);
                    // Stored as the last instruction, which TimedOut replays once every item is
                    // done; the learner hears the normal-speed contraction now.
                    AudioManager.SetLastInstruction(
                        new AudioSequence(
                            _instructAudios[5],
                            _slowAudios[_timesThru]
                        )
                    );
                    StateManager.WaitFor(AudioManager.Play(
                            new AudioSequence(
                                _instructAudios[5],
                                _contractionAudio)
                        )
                    );
                    break;

                case 10:
                    //Load play state
                    StateManager.GoToState(PlayState);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        #region Loop until you are correct animation
        /// <summary>
        /// Entered for each attempt: after Intro, after Correct loads a new item, and after a first
        /// wrong check.
        /// </summary>
        [State(PlayState)]
        public void Play_State2()
        {
            switch (StateManager.Interaction)
            {           
                // Handlers added by an earlier pass are removed before interaction 2 adds them
                // back; without this a letter would fire its handlers twice, and letters locked as
                // IsRight would stay draggable.
                case 0:
                    //Resetting control
                    if (_timesThru > 0 || _timesIncorrect > 0)
                    {
                        //Resetting
                        foreach (var _letter in _basewordLetters)
                        {
                            _letter.TheLetter.PressBegan -= Letter_PressBegan;
                            _letter.TheLetter.PressMoved -= Letter_PressMoved;
                            _letter.TheLetter.PressEnded -= Letter_PressEnded;
                        }
                        foreach (var letter in _contractWordLetters)
                        {
                            letter.TheLetter.PressBegan -= Letter_PressBegan;
                            letter.TheLetter.PressMoved -= Letter_PressMoved;
                            letter.TheLetter.PressEnded -= Letter_PressEnded;
                        }
                    }

                    // ResetWrongs zeroed _numFilled, so pads kept after the wrong check are
                    // counted back. Example: on "don't" with the preset apostrophe pad 3, a check
                    // that matched pads 0 and 1 and failed at 2 leaves pads 0, 1 and 3 as Stay,
                    // giving _numFilled 3 of 5.
                    if (_timesIncorrect > 0)
                    {
                        //Resetting
                        for (int i = 0; i < _dropSpots.Length; i++)
                        {
                            if (_dropSpots[i].Stay)
                            {
                                _numFilled++;
                            }
                        }
                    }

                    // From the third item the apostrophe is draggable; its handlers are removed
                    // here so interaction 2 can add them without duplicates.
                    if (_timesThru >= 2)
                    {
                        _apostrophe.PressBegan-= ApostropheOnPressBegan;
                        _apostrophe.PressMoved-= ApostropheOnPressMoved;
                        _apostrophe.PressEnded-= ApostropheOnPressEnded;
                    }
                    // Only pads not yet locked by a check are enabled.
                    foreach (var drop in _dropSpots)
                    {
                        if (!drop.Stay)
                        {
                            drop.TonePad.Enable();
                        }
                    }
                    // Centers the check box horizontally on X 400.
                    _checkBox.Location = new Point(400 - _checkBox.Width/2, 515);
                    break;

                case 1://Starts animation
                    //Enable Letters
                    foreach (var letter in _contractWordLetters)
                    {
                        letter.TheLetter.Enable();
                    }
                    foreach (var letter in _basewordLetters)
                    {
                        letter.TheLetter.Enable();
                    }
                    // The apostrophe is enabled only from the third item and only while its pad
                    // has not been verified.
                    if (_timesThru >= 2 && !_apostropheCorrect)
                    {
                        _apostrophe.Enable();
                    }

                    // Flashes the check box while the press-check clip plays and leaves it
                    // highlighted afterwards.
                    _instructAudios[6].Started += CheckInstruction_Started;

                    _instructAudios[6].Stopped += CheckInstruction_Stopped;
            
                    break;

                case 2://Starts animation
                    //Activate drag clips for non-stay Letters
                    foreach (var letter in _basewordLetters)
                    {
                        // Only letters not locked by a matching check become draggable.
                        if (!letter.IsRight)
                        {
                            letter.TheLetter.PressBegan += Letter_PressBegan;
                            letter.TheLetter.PressMoved += Letter_PressMoved;
                            letter.TheLetter.PressEnded += Letter_PressEnded;
                        }
                    }
                    foreach (var letter in _contractWordLetters)
                    {
                        if (!letter.IsRight)
                        {
                            letter.TheLetter.PressBegan += Letter_PressBegan;
                            letter.TheLetter.PressMoved += Letter_PressMoved;
                            letter.TheLetter.PressEnded += Letter_PressEnded;
                        }
                    }
                    //Activate apostrophe clips
                    if (_timesThru >= 2 && !_apostropheCorrect)
                    {
                        // Handlers are attached only when the apostrophe is actually enabled.
                        if (_apostrophe.IsEnabled)
                        {
                        _apostrophe.PressBegan += ApostropheOnPressBegan;
                        _apostrophe.PressMoved += ApostropheOnPressMoved;
                        _apostrophe.PressEnded += ApostropheOnPressEnded;
                        }
                    }
                    // Removing first keeps exactly one Pressed handler across repeated Play
                    // passes.
                    _checkBox.Pressed -= CheckBox_Pressed;
                    _checkBox.Pressed += CheckBox_Pressed;

                    EnableUserInput(15000);//input
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        #region Check Answer animation
        /// <summary>
        /// Checks pads one at a time from the left; interactions 2 and 3 loop until a pad
        /// mismatches or every pad has matched.
        /// </summary>
        [State(CheckState)]
        public void Check_State3()
        {
            switch (StateManager.Interaction)
            {
                // Input is shut off so pieces cannot move while pads are being checked.
                case 0://Load check
                    _checkBox.Unhighlight();
                    _checkBox.Disable();
                    DisableUserInput();
                    break;

                case 1://Start check animation

                    break;

                case 2://Starts animation

                    // Subscribed before CheckAnswers runs because a match plays the tone of pad
                    // _spacesCorrect; the handler reads _spacesCorrect - 1 since CheckAnswers has
                    // incremented it by the time the tone starts.
                    _dropSpots[_spacesCorrect].TheTone.Started -= RightTone_Started;
                    _dropSpots[_spacesCorrect].TheTone.Started += RightTone_Started;

                    // The wrong tone is shared by all pads, so removing then adding keeps one
                    // subscription for each handler.
                    _wrongTone.Started -= WrongTone_Started;
                    _wrongTone.Started += WrongTone_Started;

                    // When the wrong tone ends, WrongTone_Stopped moves to IncorrectState, which
                    // ends the loop.
                    _wrongTone.Stopped -= WrongTone_Stopped;
                    _wrongTone.Stopped += WrongTone_Stopped;

                    // Example: target [d,o,n,*,t] with the learner's [d,o,t,*,n]: pads 0 and 1
                    // play their right tones and turn green, then pad 2 plays the wrong tone and
                    // turns red.
                    StateManager.WaitFor(AudioManager.Play(CheckAnswers(_spacesCorrect)));
                    break;

                case 3://Takes corrective action
                    // After a match, return to interaction 2 for the next pad until all
                    // _targetFilled pads have matched.
                    if (_spacesCorrect < _targetFilled)
                    {
                        StateManager.GoToState(CheckState, 2);//Keeps doing it
                    }
                    else
                    {
                        StateManager.GoToState(CorrectState);
                    }
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion
        #region Correct animation
        /// <summary>
        /// Reached when every pad matched, or at interaction 2 from Incorrect after ShowCorrect;
        /// that second entry skips interaction 0 because ShowCorrect already advanced _timesThru
        /// and gave its booster.
        /// </summary>
        [State(CorrectState)]
        public void Correct_State4()
        {
            switch (StateManager.Interaction)
            {
                case 0://Load correct
                    // A first-check success scores 1 for the skill; after one wrong check
                    // ResetWrongs already recorded the item's 0, so nothing more is added here.
                    if (_timesIncorrect == 0)
                    {
                        _currentSkillQuest++;
                        _choices.Add(1);
                        RewardManager.AddBoosterBit(BoosterBitColor.Blue);
                        _progressBar.SetStatus(ProgressStatus.Correct, _timesThru);
                    }
                    else
                    {
                        RewardManager.AddBoosterBit(BoosterBitColor.Orange);
                        _progressBar.SetStatus(ProgressStatus.Incorrect, _timesThru);
                    }
                    // _timesThru now names the next item; the code below uses _timesThru - 1 for
                    // the item just finished.
                    _timesThru++;
                    // A random reward clip, then an instruction and the contraction itself.
                    StateManager.WaitFor(AudioManager.Play(new AudioSequence(_rewardAudios[Random(0, 4)],_instructAudios[8],_contractionAudio)));
                    break;

                case 1://Start correct animation
                    StateManager.WaitFor(Delay(1000));
                    break;

                case 2:
                    //Clear attempts
                    if (_currentSkillQuest == _targetSkillQuest)
                    {
                        // Closes the skill once it has one response per item. Example: a skill
                        // with three items and responses [1,0,1] stores NumCorrect 2, NumPossible
                        // 3 and three question entries.
                        _answerDict.Add(_leData[_timesThru-1].Skill,new ActivityPercentageData { NumCorrect = DetermineCorrect(_choices), NumPossible = (short)_targetSkillQuest,Responses = SetResponses(_choices)});
                        _currentSkillQuest = 0;
                        // Loads the next skill's item count and a fresh response list only if
                        // items remain.
                        if (_timesThru < _leData.Count)
                        {
                            _targetSkillQuest = _skillDict[_leData[_timesThru].Skill];
                            _choices = new List<int>();
                        }
                    }
                    // Reset loads the next item; without more items the activity goes to FinState.
                    if (_timesThru < _leData.Count)
                    {
                        Reset();
                        //Moves onto next contraction in the list
                    }
                    else
                    {
                        StateManager.GoToState(FinState);
                    }
                    break;

                case 3:
                    // PlaceDrops must follow Reset, which built the new pads and set _targetOrder.
                    // The word clips were recreated by Reset, so the highlight handlers below are
                    // attached to the new clip objects.
                    PlaceDrops(_dropSpots.Length);
                    PlaceLetters(_basewordLetters, false);
                    PlaceLetters(_contractWordLetters, true);
                    //Set Apostrophe
                    if (_timesThru >= 2)
                    {
                        // From the third item the apostrophe starts at its home position above the
                        // pads.
                        _apostrophe.Location = new Point(400, 70);
                    }
                    //Starts highlight clips
                    _basewordAudio.Started += (sender, args) =>
                    {
                        foreach (var letter in _basewordLetters)
                        {
                            HighlightableHelperMethods.Highlight(letter.TheLetter);
                        }
                    };
                    _basewordAudio.Stopped += (sender, args) =>
                    {
                        foreach (var letter in _basewordLetters)
                        {
                            HighlightableHelperMethods.Unhighlight(letter.TheLetter);
                        }
                    };

                    _contractWordAudio.Started += (sender, args) =>
                    {
                        foreach (var letter in _contractWordLetters)
                        {
                            HighlightableHelperMethods.Highlight(letter.TheLetter);
                        }
                    };
                    _contractWordAudio.Stopped += (sender, args) =>
                    {
                        foreach (var letter in _contractWordLetters)
                        {
                            HighlightableHelperMethods.Unhighlight(letter.TheLetter);
                        }
                    };

                    //Play instructions and just first word
                    StateManager.WaitFor(AudioManager.Play(
                        new AudioSequence(
                            _instructAudios[4],//Prepare to hear...
                            _basewordAudio
                        )
                    ));
                    break;

                case 4://Sound out word
                    StateManager.WaitFor(Delay(1000));
                    break;

                case 5:
                    //Slowly sound out word
                    StateManager.WaitFor(AudioManager.Play(_contractWordAudio));
                    break;

                case 6:
                    //Sound out contraction again
                    StateManager.WaitFor(Delay(1000));
                    break;

                case 7:
                    // Same stored instruction as at the end of Intro, now for the new item.
                    AudioManager.SetLastInstruction(
                        new AudioSequence(
                            _instructAudios[5],
                            _slowAudios[_timesThru]
                        )
                    );
                    StateManager.WaitFor(AudioManager.Play(
                        new AudioSequence(
                            _instructAudios[5],
                            _contractionAudio)
                        )
                    );
                    break;

                case 8:
                    // Starts the attempt for the newly loaded item.
                    StateManager.GoToState(PlayState);//Start again
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion
        #region Incorrect animation
        /// <summary>
        /// Handles a failed check: the first failure clears unverified pieces and retries, while
        /// the second shows the answer and moves on through CorrectState.
        /// </summary>
        [State(IncorrectState)]
        public void Incorrect_State5()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // _timesIncorrect is 0 or 1 on entry; ResetWrongs raises it to 1 and
                    // ShowCorrect to 2, which the later interactions test.
                    if (_timesIncorrect < 1)
                    {
                        ResetWrongs();
                    }
                    else
                    {
                        ShowCorrect();
                    }
                    break;

                case 1://Starts animation
                    // Only the first failure can close a skill here, since ResetWrongs just added
                    // this item's response.
                    if (_timesIncorrect == 1)
                    {
                        if (_currentSkillQuest == _targetSkillQuest)
                        {
                            // ResetWrongs already counted this attempt and added its 0. On this
                            // path _timesThru still points at the current item.
                            _answerDict.Add(_leData[_timesThru].Skill, new ActivityPercentageData { NumCorrect = DetermineCorrect(_choices), NumPossible = (short)_targetSkillQuest, Responses = SetResponses(_choices) });
                            _currentSkillQuest = 0;
                            // Looks ahead only when a next item exists; on the last item there is
                            // no next skill to load.
                            if (_timesThru < _leData.Count && _timesThru != (_leData.Count-1))
                            {
                                _targetSkillQuest = _skillDict[_leData[_timesThru+1].Skill];
                                _choices = new List<int>();
                            }
                        }
                        // Asks the learner to try again, then plays the slow contraction.
                        StateManager.WaitFor(AudioManager.Play(
                            new AudioSequence(
                                _instructAudios[9],
                                _slowAudios[_timesThru])
                            ));
                    }
                    else
                    {
                        //Highlights the contraction while it is played
                        _contractionAudio.Started += (sender, args) =>
                        {
                            // Highlights the pieces that form the answer: second-word letters with
                            // a CorrectIndex, every first-word letter and the apostrophe.
                            foreach (var letter in _contractWordLetters)
                            {
                                if (letter.CorrectIndex != 0)
                                {
                                    HighlightableHelperMethods.Highlight(letter.TheLetter);
                                }
                            }
                            foreach (var letter in _basewordLetters)
                            {
                                HighlightableHelperMethods.Highlight(letter.TheLetter);
                            }
                            HighlightableHelperMethods.Highlight(_apostrophe);
                        };
                        
                        // ShowCorrect has already advanced _timesThru, so this branch plays only
                        // clips that are not indexed by it.
                        StateManager.WaitFor(AudioManager.Play(
                                new AudioSequence(
                                    _instructAudios[10],//No, the correct...
                                    _contractionAudio
                                )
                            )
                        );
                    }
                    break;

                case 2://Starts animation
                    if (_timesIncorrect == 1)
                    {
                        // Only the retry path waits here; after a second failure this interaction
                        // passes straight on.
                        StateManager.WaitFor(Delay(2000));//delay
                    }
                    break;

                case 3://Starts animation
                    if (_timesIncorrect == 1)
                    {
                        //Slowly sound out word
                        StateManager.WaitFor(AudioManager.PlayInstruction(
                                new AudioSequence(
                                    _instructAudios[5],
                                    _slowAudios[_timesThru])
                                )
                            );
                    }
                    else
                    {
                        StateManager.WaitFor(Delay(2000));//delay
                    }
                    break;

                case 4://Reset stuffs
                    // The retry path restarts PlayState; the shown-answer path joins CorrectState
                    // at interaction 2 to record scores and load the next item.
                    if (_timesIncorrect == 1)
                    {
                        //Start again
                        StateManager.GoToState(PlayState);
                    }
                    else
                    {
                        StateManager.GoToState(CorrectState, 2);
                    }
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion
        #region Fin animation
        /// <summary>
        /// Ends the activity: freezes the pieces, submits the per-skill scores and plays the
        /// closing clip.
        /// </summary>
        [State(FinState)]
        public void Fin_State6()
        {
            switch (StateManager.Interaction)
            {
                case 0://Load assets
                    // The closing clip is loaded only at this point.
                    _letsGoAudio = InitializeAudio("Lets_go");
                    //Resetting
                    foreach (var letter in _basewordLetters)
                    {
                        letter.TheLetter.Disable();
                    }
                    foreach (var letter in _contractWordLetters)
                    {
                        letter.TheLetter.Disable();
                    }
                    // The progress bar is hidden now and disposed at interaction 3.
                    _progressBar.Hide();
                    _apostrophe.Disable();
                    _checkBox.Unhighlight();
                    _checkBox.Disable();
                    break;

                case 1://Starts animation
                    NavBar.EnableButton(NavBarButton.LetsGo, false);
                    break;

                case 2://Starts animation
                    // Submits one ActivityPercentageData per skill gathered during play.
                    SetPercentageScoresData(_answerDict);

                    // Flashes the LetsGo nav button while the closing clip plays.
                    _letsGoAudio.Started += LetsGo_Started;

                    _letsGoAudio.Stopped += LetsGo_Stopped;
                   
                    break;

                case 3://Starts animation
                    _progressBar.Dispose();
                    NavBar.LegacyShow(false, false);
                    // Played as an instruction before input is enabled again.
                    StateManager.WaitFor(AudioManager.PlayInstruction(_letsGoAudio));

                    EnableUserInput(15000);//input
                    break;


                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        #region User defined methods

        /// <summary>
        /// Used to reset state for different contractions
        /// </summary>
        private void Reset()
        {
            // Prepares the item at _timesThru; CorrectState calls it after _timesThru has advanced
            // and before PlaceDrops and PlaceLetters lay out the new pieces.
            _currentOrder = new string[_leData[_timesThru].Contraction.Count];
            _targetOrder = new string[_leData[_timesThru].Contraction.Count];
            _targetFilled = _leData[_timesThru].Contraction.Count;
            // The contraction's length sets the pad count built below.
            _targetOrder = _leData[_timesThru].Contraction.ToArray();
            _timesIncorrect = 0;
            _spacesCorrect = 0;
            //For apostrophe reset
            if (_timesThru == 1)
            {
                // Only the second item gets a preset apostrophe here; the first is handled in
                // Intro, and from the third on the learner places it, so _numFilled starts at 0.
                _currentOrder[Array.IndexOf(_targetOrder, "*")] = "*";
                _numFilled = 1;
            }
            else
            {
                _numFilled = 0;
            }

            //Resetting dropspots
            foreach (DropSpot d in _dropSpots)
            {
                // Old pads and letters are disposed before new ones are built; the foreach copies
                // work here because only the referenced graphics are touched.
                d.TonePad.Dispose();
                d.RedPad.Dispose();
                d.GreenPad.Dispose();
                d.GreenLight.Dispose();
                d.RedLight.Dispose();
            }
            //Resetting letters
            foreach (Letter l in _basewordLetters)
            {
                l.TheLetter.Dispose();
            }
            foreach (Letter l in _contractWordLetters)
            {
                l.TheLetter.Dispose();
            }
            //Load new assets
            _dropSpots = SetUpDrops(_targetOrder.Length);
            _basewordLetters = SetUpLetters(_leData[_timesThru].Baseword1);
            _contractWordLetters = SetUpLetters(_leData[_timesThru].Baseword2);
            _apostrophe.Unhighlight();
            //Boxes only move after 2nd contraction
            if (_timesThru >= 2)
            {
                // From the third item the layout opens a gap for the apostrophe box between the
                // two word boxes and returns the apostrophe to its start.
                _contractBox.Location = new Point(445, 25);
                _basewordBoxMed.Location = new Point(60, 25);
                _apostropheBox.Location = new Point(345,25);
                _apostrophe.Location = new Point(400, 70);
                _apostropheCorrect = false;
            }
            // Raises the apostrophe's ZIndex by one each time a new item's pieces are created.
            _apostrophe.ZIndex = _apostrophe.ZIndex + 1;
            // Clips are numbered from 1, so item index 2 loads Baseword3 and Contraction3.
            _basewordAudio = InitializeAudio("Baseword" + (1 + _timesThru));
            _contractWordAudio = InitializeAudio("Contract_" + _leData[_timesThru].Baseword2);
            _contractionAudio = InitializeAudio("Contraction" + (1 + _timesThru));
            // The check box stays off until the new item's pads are all filled.
            _checkBox.Unhighlight();
            _checkBox.Disable();
        }

        /// <summary>
        /// Checks if user's order of tonepads is right and then sets up and returns appropriate audio
        /// </summary>
        /// <param name="indexToCheck">Check against the dropspot item</param>
        /// <returns>Appropriate audio</returns>
        private IAudio CheckAnswers(int indexToCheck)
        {
            // Compares one pad with the target. On a match it locks the pad, flags the apostrophe
            // when the pad holds "*", marks any letter on the pad as IsRight and advances
            // _spacesCorrect; on a mismatch it returns the shared wrong tone and changes no state.
            IAudio audio;
            if (_currentOrder[indexToCheck] == _targetOrder[indexToCheck])//Right
            {
                audio = _dropSpots[indexToCheck].TheTone;
                _dropSpots[indexToCheck].Stay = true;
                if (_targetOrder[indexToCheck] == "*")
                {
                    _apostropheCorrect = true;
                }
                // Letters are matched by SpotIndex; since the foreach copy cannot be written, the
                // array slot is found through Vars["Index"].
                foreach (var letter in _contractWordLetters)
                {
                    if (letter.SpotIndex == indexToCheck)
                    {
                        var index = (int)letter.TheLetter.Vars["Index"];
                        _contractWordLetters[index].IsRight = true;
                    }
                }
                foreach (var letter in _basewordLetters)
                {
                    if (letter.SpotIndex == indexToCheck)
                    {
                        var index = (int)letter.TheLetter.Vars["Index"];
                        _basewordLetters[index].IsRight = true;
                    }
                }
                _spacesCorrect++;
            }
            else//Wrong
            {
                audio = _wrongTone;
            }
            return audio;
        }

        /// <summary>
        /// Press moved method for the apostrophe
        /// </summary>
        /// <param name="sender">The apostrophe</param>
        /// <param name="pressEventArgs">Empty parm</param>
        private void ApostropheOnPressMoved(object sender, PressEventArgs pressEventArgs)
        {
            // Turns on dragging and tracks which free pad the apostrophe is over. Only one pad is
            // highlighted at a time: a pad is taken only when no tracked pad is still highlighted,
            // and leaving a pad unhighlights it.
            _apostrophe.Dragging.IsEnabled = true;
            foreach (var spot in _dropSpots)
            {
                if (!spot.Occupied)
                {
                    if (_apostrophe.IsCollidingWith(spot.TonePad))
                    {
                        if (_lastTouchedSpot.TonePad == null || !_lastTouchedSpot.TonePad.IsHighlighted)
                        {
                            //Just started
                            _lastTouchedSpot = spot;
                            //Highlight next one
                            HighlightableHelperMethods.Highlight(_lastTouchedSpot.TonePad);
                        }
                    }
                    else
                    {
                        //Left that spot
                        HighlightableHelperMethods.Unhighlight(spot.TonePad);
                        // Reassigns the stored copy of the pad just left; the end handler then
                        // finds it unhighlighted and treats the drop as going nowhere.
                        if (_lastTouchedSpot.TonePad == spot.TonePad)
                        {
                            _lastTouchedSpot = spot;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Press began method for apostrophe
        /// </summary>
        /// <param name="sender">The apostrophe</param>
        /// <param name="pressEventArgs">Empty parm</param>
        private void ApostropheOnPressBegan(object sender, PressEventArgs pressEventArgs)
        {
            // Picking up the apostrophe frees the pad it was on: that entry in _currentOrder is
            // cleared and _numFilled drops by one.
            var apostrophe = (IGraphic)sender;
            foreach (var curr in _dropSpots)
            {
                if (curr.HaveApostrophe)
                {
                    var i = curr.Index;
                    _dropSpots[i].Occupied = false;
                    _dropSpots[i].HaveApostrophe = false;
                    _currentOrder[i] = "";
                    _numFilled--;
                }
            }
        }

        /// <summary>
        /// Press ended method for the apostrophe
        /// </summary>
        /// <param name="sender">The apostrophe</param>
        /// <param name="pressEventArgs">Empty parm</param>
        private void ApostropheOnPressEnded(object sender, PressEventArgs pressEventArgs)
        {
            var apostrophe = (IGraphic)sender;
            // Dragging stops on release, so the apostrophe stays where it is placed below.
            _apostrophe.Dragging.IsEnabled = false;
            // A drop counts only onto a tracked pad that is still highlighted and free; otherwise
            // the apostrophe returns to (400, 70). A landed apostrophe is centered on the pad at Y
            // 370, the same row used for the preset placement in PlaceDrops.
            if (_lastTouchedSpot.TonePad == null || !_lastTouchedSpot.TonePad.IsHighlighted)
            {
                //Got nowhere
                _apostrophe.Location = new Point(400, 70);
            }
            else if (_lastTouchedSpot.TonePad.IsHighlighted && !_lastTouchedSpot.Occupied)
            {
                //Found new home
                _apostrophe.Location = new Point(_lastTouchedSpot.TonePad.Location.X + _lastTouchedSpot.TonePad.Width / 2,370);
                _currentOrder[_lastTouchedSpot.Index] = "*";
                _numFilled++;
                _lastTouchedSpot.TonePad.Unhighlight();
                _dropSpots[_lastTouchedSpot.Index].Occupied = true;
                _dropSpots[_lastTouchedSpot.Index].HaveApostrophe = true;
            }
            // Each drop re-evaluates the check box: with every pad filled it is enabled and the
            // press-check clip plays, otherwise it is disabled.
            if (_numFilled >= _targetFilled)
            {
                _checkBox.Highlight();
                _checkBox.Enable();
                AudioManager.Play(_instructAudios[6]);
            }
            else
            {
                _checkBox.Disable();
                _checkBox.Unhighlight();
            }
        }

        /// <summary>
        /// Press began method for the letters
        /// </summary>
        /// <param name="sender">The letter sender</param>
        /// <param name="e">Empty parm</param>
        private void Letter_PressBegan(object sender, PressEventArgs e)
        {
            // Finds the Letter for the pressed text among unlocked letters and records which word
            // it came from; if that letter was on a pad, the pad is freed and _numFilled drops by
            // one.
            var letter = (IText)sender;

            foreach (var curr in _basewordLetters)
            {
                if (curr.TheLetter == letter && !curr.IsRight)
                {
                    _selectedLetter = curr;
                    _selectedBase = true;
                    _selectedCont = false;
                }
            }
            foreach (var curr in _contractWordLetters)
            {
                if (curr.TheLetter == letter && !curr.IsRight)
                {
                    _selectedLetter = curr;
                    _selectedCont = true;
                    _selectedBase = false;
                }
            }
            // Vars["Index"] gives the letter's slot in its own word array, set in SetUpLetters.
            var index = (int)_selectedLetter.TheLetter.Vars["Index"];
            if (_selectedBase)
            {
                if (_basewordLetters[index].Placed)
                {
                    _currentOrder[_basewordLetters[index].SpotIndex] = "";
                    _numFilled--;
                    _dropSpots[_basewordLetters[index].SpotIndex].Occupied = false;
                    _basewordLetters[index].Placed = false;
                    _basewordLetters[index].SpotIndex = -1;
                }
            }
            else if (_selectedCont)
            {
                if (_contractWordLetters[index].Placed)
                {
                    _currentOrder[_contractWordLetters[index].SpotIndex] = "";
                    _numFilled--;
                    _dropSpots[_contractWordLetters[index].SpotIndex].Occupied = false;
                    _contractWordLetters[index].Placed = false;
                    _contractWordLetters[index].SpotIndex = -1;
                }
            }
            // These change only the copy held in _selectedLetter; the array slot was updated
            // above.
            _selectedLetter.Placed = false;
            _selectedLetter.SpotIndex = -1;

            // Keeps _numFilled from going below zero.
            if (_numFilled < 0)
            {
                _numFilled = 0;
            }
        }

        /// <summary>
        /// Press ended method for letters
        /// </summary>
        /// <param name="sender">The letter sender</param>
        /// <param name="e">Empty parm</param>
        private void Letter_PressEnded(object sender, PressEventArgs e)
        {
            // Nothing happens until a letter has been selected at least once.
            if (_selectedLetter.TheLetter != null)
            {
                // Slot of the selected letter in its own word array.
                var curIndex = (int)_selectedLetter.TheLetter.Vars["Index"];
                //Disables draggin
                _selectedLetter.TheLetter.Dragging.IsEnabled = false;
                // A drop counts only if the tracked pad is still highlighted and free; otherwise
                // the letter returns to its Origin. A landed letter is centered on the pad (its
                // RegPoint is centered) at Y equal to the pad height plus 150; e.g. a pad at X 245
                // that is 80 wide gives X 285.
                if (_lastTouchedSpot.TonePad == null || !_lastTouchedSpot.TonePad.IsHighlighted)
                {
                    //Went nowhere...return
                    _selectedLetter.TheLetter.Location = _selectedLetter.Origin;
                }
                else if (_lastTouchedSpot.TonePad.IsHighlighted && !_lastTouchedSpot.Occupied)
                {
                    //Went somewhere...stay
                    _selectedLetter.TheLetter.Location = new Point(_lastTouchedSpot.TonePad.Location.X + _lastTouchedSpot.TonePad.Width / 2,_lastTouchedSpot.TonePad.Height+150);
                    if (_selectedBase)
                    {
                        _basewordLetters[curIndex].Placed = true;
                        _basewordLetters[curIndex].SpotIndex = _lastTouchedSpot.Index;
                    }
                    else if (_selectedCont)
                    {
                        _contractWordLetters[curIndex].Placed = true;
                        _contractWordLetters[curIndex].SpotIndex = _lastTouchedSpot.Index;
                    }
                    // The letter's text becomes the pad's entry, compared later in CheckAnswers.
                    _currentOrder[_lastTouchedSpot.Index] = _selectedLetter.TheLetter.GetText();
                    _numFilled++;
                    _lastTouchedSpot.TonePad.Unhighlight();
                    _dropSpots[_lastTouchedSpot.Index].Occupied = true;
                }
                // Same check-box rule as for the apostrophe drop.
                if (_numFilled >= _targetFilled)
                {
                    _checkBox.Highlight();
                    _checkBox.Enable();
                    AudioManager.Play(_instructAudios[6]);
                }
                else
                {
                    _checkBox.Disable();
                    _checkBox.Unhighlight();
                }
            }
        }

        /// <summary>
        /// Press moved method for the letters
        /// </summary>
        /// <param name="sender">The letter sender</param>
        /// <param name="e">Empty parm</param>
        private void Letter_PressMoved(object sender, PressEventArgs e)
        {
            // Same pad tracking as ApostropheOnPressMoved, applied to the selected letter.
            if (_selectedLetter.TheLetter != null)
            {
                //Enables dragging
                _selectedLetter.TheLetter.Dragging.IsEnabled = true;
                foreach (var spot in _dropSpots)
                {
                    if (!spot.Occupied)
                    {
                        if (_selectedLetter.TheLetter.IsCollidingWith(spot.TonePad))
                        {
                            if (_lastTouchedSpot.TonePad == null || !_lastTouchedSpot.TonePad.IsHighlighted)
                            {
                                //Just started
                                _lastTouchedSpot = spot;
                                //Highlight next one
                                HighlightableHelperMethods.Highlight(_lastTouchedSpot.TonePad);
                            }
                        }
                        else
                        {
                            //Left that spot
                            HighlightableHelperMethods.Unhighlight(spot.TonePad);
                            if (_lastTouchedSpot.TonePad == spot.TonePad)
                            {
                                _lastTouchedSpot = spot;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resets user placed letters on the wrong state
        /// </summary>
        private void ResetWrongs()
        {
            // Undoes a failed attempt but keeps verified pieces: unlocked letters go home,
            // unverified pads are freed and lose their red marks, and verified pads keep their
            // green pad but lose the green light.
            foreach (Letter curr in _basewordLetters)
            {
                if (!curr.IsRight)
                {
                    curr.TheLetter.Location = curr.Origin;
                    _basewordLetters[(int) curr.TheLetter.Vars["Index"]].SpotIndex = -1;
                    _basewordLetters[(int)curr.TheLetter.Vars["Index"]].Placed = false;
                }
            }
            foreach (Letter curr in _contractWordLetters)
            {
                if (!curr.IsRight)
                {
                    curr.TheLetter.Location = curr.Origin;
                    _contractWordLetters[(int)curr.TheLetter.Vars["Index"]].SpotIndex = -1;
                    _contractWordLetters[(int)curr.TheLetter.Vars["Index"]].Placed = false;
                }
            }
            foreach (var spot in _dropSpots)
            {
                if (!spot.Stay)
                {
                    _dropSpots[spot.Index].Occupied = false;
                    _dropSpots[spot.Index].RedLight.Visible = false;
                    _dropSpots[spot.Index].RedPad.Visible = false;
                    _dropSpots[spot.Index].RedLight.Visible = false;
                }
                else
                {
                    // GreenLight is a shared graphic reference, so hiding it through the foreach
                    // copy still works.
                    spot.GreenLight.Visible = false;
                }
                // The apostrophe flag is cleared only while its pad is unverified.
                if (!_apostropheCorrect)
                {
                    if (spot.HaveApostrophe)
                    {
                        _dropSpots[spot.Index].HaveApostrophe = false;
                    }
                }
            }
            // From the third item an unverified apostrophe returns to its home position.
            if (_timesThru >= 2 && !_apostropheCorrect)
            {
                _apostrophe.Location = new Point(400, 70);
            }
            // Marks the current item's progress dot as wrong.
            _progressBar.SetStatus(ProgressStatus.Wrong, _timesThru);
            // Play interaction 0 adds back one per Stay pad, and the next check restarts at pad 0,
            // replaying the right tones of verified pads because their _currentOrder entries are
            // kept.
            _numFilled = 0;
            _spacesCorrect = 0;
            // Records this item's single response as 0; a later success or ShowCorrect adds none.
            _currentSkillQuest++;
            _choices.Add(0);
            _timesIncorrect++;
        }

        /// <summary>
        /// Shows the correct answer on the wrong state
        /// </summary>
        private void ShowCorrect()
        {
            // Second failure: clears all pad marks, moves every piece to its answer position and
            // counts the item as done.
            foreach (var spot in _dropSpots)
            {
                spot.GreenPad.Visible = false;
                spot.RedLight.Visible = false;
                spot.RedPad.Visible = false;
                spot.GreenLight.Visible = false;
            }
            foreach (var curr in _contractWordLetters)
            {
                // Using the "don't" example from SetUpLetters, 'n' goes under pad 2 and 't' under
                // pad 4, while 'o' returns home.
                if (curr.CorrectIndex != 0)
                {
                    curr.TheLetter.Location = new Point(_dropSpots[curr.CorrectIndex].TonePad.Location.X + _dropSpots[curr.CorrectIndex].TonePad.Width / 2, _dropSpots[curr.CorrectIndex].TonePad.Height + 150);
                }
                else
                {
                    curr.TheLetter.Location = curr.Origin;
                }
            }
            // First-word letters go to pads 0 onward in order, matching a contraction that starts
            // with the whole first word.
            for (int i = 0; i < _basewordLetters.Length; i++)
            {
                _basewordLetters[i].TheLetter.Location = new Point(_dropSpots[i].TonePad.Location.X + _dropSpots[i].TonePad.Width / 2, _dropSpots[i].TonePad.Height + 150);
            }
            if (!_apostropheCorrect && _timesThru >= 2)
            {
                // X uses pad 0's width for the half-width offset, as in PlaceDrops.
                _apostrophe.Location = new Point(_dropSpots[Array.IndexOf(_targetOrder, "*")].TonePad.Location.X + _dropSpots[0].TonePad.Width / 2, 370);
            }
            RewardManager.AddBoosterBit(BoosterBitColor.Red);
            _progressBar.SetStatus(ProgressStatus.Wrong, _timesThru);
            // Advancing here is why Incorrect joins CorrectState at interaction 2, past that
            // state's own increment.
            _timesThru++;
            _timesIncorrect++;
        }

        /// <summary>
        /// Initialize, add to array and return instructions
        /// </summary>
        /// <returns>Instruction audios</returns>
        private IAudio[] SetUpInstructs()
        {
            // Loads Instruct1 through Instruct12 into indexes 0 to 11.
            var result = new List<IAudio>();
            for (int x = 1; x < 13; x++)
            {
                result.Add(InitializeAudio("Instruct" + x));
            }
            return result.ToArray();
        }

        /// <summary>
        /// Initialize, add to array and return slow contraction examples
        /// </summary>
        /// <returns>slow contraction audios</returns>
        private IAudio[] SetUpSlows()
        {
            // Loads one slow clip per item, so index N holds Contraction(N+1)_slow for item N.
            var result = new List<IAudio>();
            for (int x = 1; x < _leData.Count + 1; x++)
            {
                result.Add(InitializeAudio("Contraction" + x + "_slow"));
            }
            return result.ToArray();
        }

        /// <summary>
        /// Used for confirmation tones after every tone
        /// </summary>
        /// <param name="location">Passed depending on the position and height of the tonepad</param>
        /// <returns></returns>
        private IAudio SetUpTones(double location)
        {
            // Maps a tone bar's Y to a clip: the smallest Y, 30, loads Right_Tone8 and the
            // largest, 88, loads Right_Tone1; e.g. a bar at 55 gets Right_Tone5. The cast
            // truncates the double, and any other value returns null.
            IAudio tone = null;
            switch ((int) location)
            {
                case 30:
                    tone = InitializeAudio("Right_Tone8", AudioType.Tone);
                    break;
                case 40:
                    tone = InitializeAudio("Right_Tone7", AudioType.Tone);
                    break;
                case 48:
                    tone = InitializeAudio("Right_Tone6", AudioType.Tone);
                    break;
                case 55:
                    tone = InitializeAudio("Right_Tone5", AudioType.Tone);
                    break;
                case 63:
                    tone = InitializeAudio("Right_Tone4", AudioType.Tone);
                    break;
                case 72:
                    tone = InitializeAudio("Right_Tone3", AudioType.Tone);
                    break;
                case 80:
                    tone = InitializeAudio("Right_Tone2", AudioType.Tone);
                    break;
                case 88:
                    tone = InitializeAudio("Right_Tone1", AudioType.Tone);
                    break;
            }
            return tone;
        }

        /// <summary>
        /// Initialize, add to array and return reward tones
        /// </summary>
        /// <returns>Reward tones</returns>
        private IAudio[] SetUpRewards()
        {
            // Loads Reward_1 to Reward_4 as tones, indexed 0 to 3; CorrectState picks one with
            // Random(0, 4).
            var result = new List<IAudio>();
            for (int x = 1; x < 5; x++)
            {
                result.Add(InitializeAudio("Reward_" + x, AudioType.Tone));
            }
            return result.ToArray();
        }

        /// <summary>
        /// Sets up dropspot objects with text and assigns letters to each drop and an index. This index is hidden in the Var's dictionary
        /// </summary>
        /// <param name="numOfDrops">Amount of dropspots needed</param>
        /// <returns>array of dropspots </returns>
        private DropSpot[] SetUpDrops(int numOfDrops)
        {
            // Builds one pad per contraction position, with its overlays parented to the pad:
            // highlight sprite, tone bar, red pad and light, green pad and light. Index and the
            // Vars entry both equal the position; layout and tones come later from PlaceDrops.
            var result = new DropSpot[numOfDrops];
            for (int i = 0; i < result.Length; i++)
            {
                result[i].TonePad = InitializeGraphic("tonepad_normal");
                result[i].TonePad.Vars = new Dictionary<string, object>
                {
                    {"Index", i}
                };

                var hips = InitializeGraphic("tonepad_Hi", result[i].TonePad);
                var toneBar = InitializeGraphic("tone_bar", result[i].TonePad);
                result[i].TonePad.HighlightSprite = hips;
                result[i].RedPad = InitializeGraphic("tonepad_red", result[i].TonePad);
                result[i].RedLight = InitializeGraphic("light_red", result[i].TonePad);
                result[i].GreenPad = InitializeGraphic("tonepad_green", result[i].TonePad);
                result[i].GreenLight = InitializeGraphic("light_green", result[i].TonePad);
                result[i].Index = i;
            }
            return result;
        }


        /// <summary>
        /// Sets up letter structures with text, assigns indexes in the Var's dictionary and letter
        /// </summary>
        /// <param name="word">Baseword or contract this time</param>
        /// <returns>Array of letter structures</returns>
        private Letter[] SetUpLetters(string word)
        {
            // Creates one orange-highlighting text per character, unplaced, with its array
            // position stored in Vars["Index"].
            var letterArr = new Letter[word.Length];
            for (int i = 0; i < word.Length; i++)
            {
                letterArr[i].TheLetter = InitializeText(word[i].ToString());
                letterArr[i].TheLetter.SetHighlightColor(Colors.Orange);
                letterArr[i].TheLetter.Vars = new Dictionary<string, object>
                {
                    {"Index", i}
                };
                letterArr[i].SpotIndex = -1;
            }
            // For the second word, walks the contraction positions after the first word and gives
            // each to the first unassigned letter with the same text. Example: "do" + "not" to
            // [d,o,n,*,t]: position 2 'n' goes to letter 0, position 3 "*" matches none, position
            // 4 't' goes to letter 2, and 'o' keeps 0.
            if (word == _leData[_timesThru].Baseword2)
            {
                // Relies on _timesThru and _targetOrder already naming the item being built.
                for (int curSpotInTarget = _leData[_timesThru].Baseword1.Length; curSpotInTarget < _targetOrder.Length; curSpotInTarget++)
                {
                    for (int i = 0; i < letterArr.Length; i++)
                    {
                        if (letterArr[i].CorrectIndex == 0 && letterArr[i].TheLetter.GetText() == _targetOrder[curSpotInTarget])
                        {
                            letterArr[i].CorrectIndex = curSpotInTarget;
                            break;
                        }
                    }
                }
            }

            return letterArr;
        }

        /// <summary>
        /// Togggles between baseword letters and contractword letters depending on the boolean passed
        /// </summary>
        /// <param name="lettersToPlace">Letter array of to be placed</param>
        /// <param name="isContractWord">If true, lettersToPlace will be the contractword</param>
        private void PlaceLetters(Letter[] lettersToPlace, bool isContractWord)
        {
            // Size and centered registration are set first, so the widths summed below reflect the
            // final font.
            foreach (Letter curr in lettersToPlace)
            {
                curr.TheLetter.FontSize = 72;
                curr.TheLetter.RegPoint = new Point(curr.TheLetter.Width / 2, curr.TheLetter.Height / 2);
            }
            // tTV is the word's total width; the first letter starts half of it left of the box
            // center and each next letter sits 50 further right. Example: a box at X 105 that is
            // 300 wide, with a total width of 120, gives X 195, 245 and 295.
            var tTV = 0d;
            for (int i = 0; i < lettersToPlace.Length; i++)
            {
                tTV += lettersToPlace[i].TheLetter.Width;
            }
            if (!isContractWord)
            {
                for (int curIndex = 0; curIndex < lettersToPlace.Length; curIndex++)
                {
                    if (curIndex == 0)
                    {
                        lettersToPlace[curIndex].TheLetter.Location = new Point(_basewordBoxMed.Location.X + _basewordBoxMed.Width/2 - tTV / 2, 100);
                    }
                    else
                    {
                        lettersToPlace[curIndex].TheLetter.Location = new Point(_basewordBoxMed.Location.X + _basewordBoxMed.Width / 2 - tTV / 2 + curIndex*50,100);
                    }
                    // Origin is where ResetWrongs, ShowCorrect and failed drops send the letter
                    // back.
                    lettersToPlace[curIndex].Origin = lettersToPlace[curIndex].TheLetter.Location;
                }
            }
            else
            {
                for (int curIndex = 0; curIndex < lettersToPlace.Length; curIndex++)
                {
                    if (curIndex == 0)
                    {
                        lettersToPlace[curIndex].TheLetter.Location = new Point(_contractBox.Location.X + _contractBox.Width / 2 - tTV / 2, 100);
                    }
                    else
                    {
                        lettersToPlace[curIndex].TheLetter.Location = new Point(_contractBox.Location.X + _contractBox.Width / 2 - tTV / 2 + curIndex * 50, 100);
                    }
                    lettersToPlace[curIndex].Origin = lettersToPlace[curIndex].TheLetter.Location;
                }
            }
            
        }

        /// <summary>
        /// Positions and blanks out dropspots
        /// </summary>
        /// <param name="numOfDrops">Modifies position depending on number of drpspots</param>
        private void PlaceDrops(int numOfDrops)
        {
            // Hides all red and green marks so the pads start blank.
            foreach (var spot in _dropSpots)
            {
                spot.RedPad.Visible = false;
                spot.RedLight.Visible = false;
                spot.GreenLight.Visible = false;
                spot.GreenPad.Visible = false;
            }
            // The left offset and spacing depend on the pad count; counts outside 3 to 8 leave
            // pads unplaced and without a tone.
            switch (numOfDrops)
            {
                case 3:
                    for (int i = 0; i < numOfDrops; i++)
                    {
                        // Example with three pads 80 wide: X 245, 325 and 405.
                        _dropSpots[i].TonePad.Location = new Point(240 + i * _dropSpots[i].TonePad.Width + 5, 230);
                        // The tone bar, the pad's second child, gets a random Y from _toneList,
                        // and that Y selects the pad's right tone, so each layout draws new tones.
                        _dropSpots[i].TonePad.Children[1].Location = new Point(34, _toneList[Random(0, _toneList.Count)]);
                        _dropSpots[i].TheTone = SetUpTones(_dropSpots[i].TonePad.Children[1].Location.Y);
                    }
                    break;
                case 4:
                    for (int i = 0; i < numOfDrops; i++)
                    {
                        _dropSpots[i].TonePad.Location = new Point(165 + i * _dropSpots[i].TonePad.Width + 5, 230);
                        _dropSpots[i].TonePad.Children[1].Location = new Point(34, _toneList[Random(0, _toneList.Count)]);
                        _dropSpots[i].TheTone = SetUpTones(_dropSpots[i].TonePad.Children[1].Location.Y);
                    }
                    break;
                case 5:
                    for (int i = 0; i < numOfDrops; i++)
                    {
                        _dropSpots[i].TonePad.Location = new Point(120 + i * _dropSpots[i].TonePad.Width + 5, 230);
                        _dropSpots[i].TonePad.Children[1].Location = new Point(34, _toneList[Random(0, _toneList.Count)]);
                        _dropSpots[i].TheTone = SetUpTones(_dropSpots[i].TonePad.Children[1].Location.Y);
                    }
                    break;
                case 6:
                    for (int i = 0; i < numOfDrops; i++)
                    {
                        _dropSpots[i].TonePad.Location = new Point(75 + i * _dropSpots[i].TonePad.Width + 5, 230);
                        _dropSpots[i].TonePad.Children[1].Location = new Point(34, _toneList[Random(0, _toneList.Count)]);
                        _dropSpots[i].TheTone = SetUpTones(_dropSpots[i].TonePad.Children[1].Location.Y);
                    }
                    break;
                case 7:
                    for (int i = 0; i < numOfDrops; i++)
                    {
                        _dropSpots[i].TonePad.Location = new Point(30 + i * _dropSpots[i].TonePad.Width + 1, 230);
                        _dropSpots[i].TonePad.Children[1].Location = new Point(34, _toneList[Random(0, _toneList.Count)]);
                        _dropSpots[i].TheTone = SetUpTones(_dropSpots[i].TonePad.Children[1].Location.Y);
                    }
                    break;
                case 8:
                    for (int i = 0; i < numOfDrops; i++)
                    {
                        // Eight pads overlap by 11 each: X = i * (width - 11) + 5.
                        _dropSpots[i].TonePad.Location = new Point(i * (_dropSpots[i].TonePad.Width - 11) + 5, 230);
                        _dropSpots[i].TonePad.Children[1].Location = new Point(34, _toneList[Random(0, _toneList.Count)]);
                        _dropSpots[i].TheTone = SetUpTones(_dropSpots[i].TonePad.Children[1].Location.Y);
                    }
                    break;

            }
            // For the first two items the apostrophe is preset on its pad, which is marked
            // Occupied so nothing else lands there and Stay so it counts as verified.
            if (_timesThru == 0 || _timesThru == 1)
            {
                _apostrophe.Location = new Point(_dropSpots[Array.IndexOf(_targetOrder, "*")].TonePad.Location.X + _dropSpots[0].TonePad.Width / 2, 370);
                _dropSpots[Array.IndexOf(_targetOrder, "*")].Occupied = true;
                _dropSpots[Array.IndexOf(_targetOrder, "*")].Stay = true;
            }
        }

        /// <summary>
        /// Used to determine the amount of attempts per skill
        /// </summary>
        private void DetermineSkills()
        {
            // Counts items per skill in runs: a skill differing from the previous item is added
            // with 1, and a repeat increments it. Example: skills A, A, B give {A: 2, B: 1}. Items
            // of one skill must be consecutive, since a skill returning after another would be
            // added again and Add rejects a duplicate key.
            for (int i = 0; i < _leData.Count; i++)
            {
                if (i != 0 && _leData[(i-1)].Skill != _leData[i].Skill)
                {
                    _skillDict.Add(_leData[i].Skill,1);
                }
                else if (i!=0 && _leData[(i - 1)].Skill==_leData[i].Skill)
                {
                    _skillDict[_leData[i].Skill]++;
                }
                if (i == 0)
                {
                    _skillDict.Add(_leData[i].Skill, 1);
                }
            }
        }

        /// <summary>
        /// Converts 0s and 1s to a workable object
        /// </summary>
        /// <param name="responseList">List of from 0-1 depending on answers</param>
        /// <returns>an Activity Question Info array</returns>
        private List<ActivityQuestionInfo> SetResponses(List<int> responseList) 
        { 
            // Each response becomes one question numbered from 1, all on attempt 1. Example: [1,
            // 0] gives questions 1 and 2 with responses 1 and 0.
            var result = new List<ActivityQuestionInfo>(); 
            for (int i = 0; i < responseList.Count; i++)
            { 
                result.Add(new ActivityQuestionInfo { AttemptNumber = 1, QuestionNumber = (short)(i + 1), Response = (short) responseList[i] }); 
            } 
            return result; 
        }

        /// <summary>
        /// Determines amount of 1s
        /// </summary>
        /// <param name="responseList">list of 0s and 1s depending on number correct</param>
        /// <returns>num of correct answers</returns>
        private short DetermineCorrect(List<int> responseList)
        {
            // Counts the 1 entries; [1, 0, 1] gives 2.
            int count = 0;
            for (int i = 0; i < responseList.Count; i++)
            {
                if (responseList[i] == 1)
                {
                    count++;
                }
            }
            return (short)count;
        }

        /// <summary>
        /// Overriden method to signify an inactive student
        /// </summary>
        /// <param name="timedOutTimes"></param>
        public override void TimedOut(int timedOutTimes)
        {
            // Prompts in steps while items remain; after the last item it replays the stored last
            // instruction.
            if (_timesThru < _leData.Count)
            {
                // A count above 3, or a board with every pad filled, goes straight to the
                // check-box prompt.
                if (timedOutTimes > 3 || _numFilled >= _targetFilled)
                {
                    timedOutTimes = 3;
                }
                switch (timedOutTimes)
                {
                    case 1:
                        // With nothing placed the slow contraction is replayed; otherwise the
                        // still-empty pads flash during the tone-pad clip. On the first two items
                        // the preset apostrophe keeps _numFilled at 1 or more, so they take the
                        // flashing branch.
                        if (_numFilled == 0)
                        {
                            AudioManager.PlayInstruction(new AudioSequence(_instructAudios[5], _slowAudios[_timesThru]));
                        }
                        else
                        {
                            //Flash all unoccupied tone pads
                            _instructAudios[11].Started += (sender, args) =>
                            {
                                foreach (var spot in _dropSpots)
                                {
                                    if (!spot.Occupied)
                                    {
                                        HighlightableHelperMethods.StartFlashing(spot.TonePad);
                                    }
                                }
                            };
                            _instructAudios[11].Stopped += (sender, args) =>
                            {
                                foreach (var spot in _dropSpots)
                                {
                                    if (!spot.Occupied)
                                    {
                                        HighlightableHelperMethods.StopFlashing(spot.TonePad);
                                    }
                                }
                            };
                            AudioManager.Play(
                                new AudioSequence(
                                    _instructAudios[11],//Try using the tone pads...
                                    _instructAudios[5],
                                    _slowAudios[_timesThru]
                                    ));
                        }
                        break;

                    // Same prompt as the first timeout.
                    case 2:
                        if (_numFilled == 0)
                        {
                            AudioManager.PlayInstruction(new AudioSequence(_instructAudios[5], _slowAudios[_timesThru]));
                        }
                        else
                        {
                            //Flash all unoccupied tone pads
                            _instructAudios[11].Started += (sender, args) =>
                            {
                                foreach (var spot in _dropSpots)
                                {
                                    if (!spot.Occupied)
                                    {
                                        HighlightableHelperMethods.StartFlashing(spot.TonePad);
                                    }
                                }
                            };
                            _instructAudios[11].Stopped += (sender, args) =>
                            {
                                foreach (var spot in _dropSpots)
                                {
                                    if (!spot.Occupied)
                                    {
                                        HighlightableHelperMethods.StopFlashing(spot.TonePad);
                                    }
                                }
                            };
                            AudioManager.Play(
                                new AudioSequence(
                                    _instructAudios[11],//Try using the tone pads...
                                    _instructAudios[5],
                                    _slowAudios[_timesThru]
                                    ));
                        }
                        break;

                    // Enables the check box even with empty pads when the count has gone past 3.
                    case 3:
                        //Highlight and enable check button
                        _checkBox.Highlight();
                        _checkBox.Enable();
                        AudioManager.Play(_instructAudios[6]);
                        break;
                }
            }
            else
            {
                // Used once every item is finished.
                AudioManager.PlayInstruction(AudioManager.GetLastInstruction());
            }
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Flashes the check box for the length of the press-check clip.
        /// </summary>
        private void CheckInstruction_Started(object sender, AudioEventArgs args)=> _checkBox.StartFlashing();

        /// <summary>
        /// After the clip the check box is left highlighted.
        /// </summary>
        private void CheckInstruction_Stopped(object sender, AudioEventArgs args)
        {
            _checkBox.StopFlashing();
            _checkBox.Highlight();
        }

        /// <summary>
        /// Pressing the check box starts the check loop.
        /// </summary>
        private void CheckBox_Pressed(object sender, PressEventArgs args) => StateManager.GoToState(CheckState);

        /// <summary>
        /// Lights the pad CheckAnswers just matched; it advanced _spacesCorrect before the tone
        /// began, hence the minus one.
        /// </summary>
        private void RightTone_Started(object sender, AudioEventArgs args)
        {
            _dropSpots[_spacesCorrect - 1].GreenPad.Visible = true;
            _dropSpots[_spacesCorrect - 1].GreenLight.Visible = true;
        }

        /// <summary>
        /// Lights the mismatched pad red; _spacesCorrect is not advanced on a miss.
        /// </summary>
        private void WrongTone_Started(object sender, AudioEventArgs args)
        {
            _dropSpots[_spacesCorrect].RedPad.Visible = true;
            _dropSpots[_spacesCorrect].RedLight.Visible = true;
        }

        /// <summary>
        /// Leaves the check loop for IncorrectState once the wrong tone finishes.
        /// </summary>
        private void WrongTone_Stopped(object sender, AudioEventArgs args) => StateManager.GoToState(IncorrectState);

        /// <summary>
        /// Flashes the LetsGo nav button only while the closing clip plays.
        /// </summary>
        private void LetsGo_Started(object sender, AudioEventArgs args) => NavBar.StartFlashing(NavBarButton.LetsGo);

        private void LetsGo_Stopped(object sender, AudioEventArgs args) => NavBar.StopFlashing(NavBarButton.LetsGo);
        #endregion
    }
}
