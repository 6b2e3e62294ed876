/*
 * Runs a word-building activity as a state machine: StateManager calls each [State] method once
 * per interaction, and the method switches on StateManager.Interaction and moves on with WaitFor,
 * GoToInteraction or GoToState. The learner builds each target word from prefix, root and suffix
 * columns and presses the done button. CheckAnswer_State then sends the answer to the correct path
 * (with an optional spelling-change click), to a first-miss path that strips wrong parts and gives
 * a hint based on how many parts were wrong, or to a second-miss path that flashes each correct
 * entry in turn. After each word a belt action is picked, or a wrong icon is assigned after any
 * miss. Once all words are done, Reward_State plays a bow, one animation per chosen action and a
 * closing bow, tinted by the belt rank derived from DataSet. _wordCount is the shared index into
 * the dataset words and into the per-word prompt, word-audio, icon and text lists, so those lists
 * must be filled in word order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using QuaviTix.Effects;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.Static;

namespace SelvoVel.AffixAction
{
    /// <summary>
    /// Each [State] method runs one interaction step per call. Values carried between steps and
    /// between states live in the fields below, because locals in a state method are recreated on
    /// every call.
    /// </summary>
    [ProductFeature(Product.NitroCore)]
    [ActivityVisibility(ReleaseLevel.Normal, ReleaseVisibility.Public)]
    public class AffixAction : Activity
    {
        /// <summary>
        /// State identifiers. Each is bound to one method by the [State] attribute and used as a
        /// GoToState target, so the numbers only need to be distinct from one another.
        /// </summary>
        protected const int IntroState = 1;
        protected const int PracticeState = 2;
        protected const int CheckAnswerState = 3;
        protected const int CorrectState = 4;
        protected const int FirstIncorrectState = 5;
        protected const int SecondIncorrectState = 6;
        protected const int PickActionState = 7;
        protected const int SpellingChangeState = 8;
        protected const int RewardState = 9;
        protected const int SecondIncorrectClickMoreState = 10;
        protected const int OnePartWrongState = 11;
        protected const int TwoPartsWrongState = 12;
        protected const int AllPartsWrongState = 13;
        /// <summary>
        /// Interaction indexes inside Intro_State. Returning learners resume at 20 after skipping
        /// the tutorial. First-time learners resume at 23, which skips the belt introduction at
        /// 21–22.
        /// </summary>
        private const int SkipIntroInteraction = 20;
        private const int SkipBeltInteraction = 23;
        /// <summary>
        /// Both equal the Reward_State interaction that builds the next animation. Looping back
        /// there after each animation plays the whole sequence, and ReplayButtonPressed also enters
        /// the state at interaction 3.
        /// </summary>
        private const int ReplayRewardAnimationsInteraction = 3;
        private const int RepeatAnimationInteraction = 3;
        /// <summary>
        /// Base font size for column entries. SetupWordList turns it into 26 when any root is
        /// longer than 8 characters and 30 otherwise; the intro sample texts use it unchanged.
        /// </summary>
        private const int WordPartFontsize = 28;
        /// <summary>
        /// Position of the poof animation, which sits at the screen origin over the create-word
        /// text.
        /// </summary>
        private const int PoofWordX = 0;
        private const int PoofWordY = 0;
        /// <summary>
        /// Same value as the column heights set in SetupStage; SetupWordList spaces entries using
        /// that height minus 70.
        /// </summary>
        private const int COLUMN_HEIGHT = 410;
        /// <summary>
        /// Each clip is loaded by whichever state first needs it, so most stay null on a given
        /// path. For example, the tutorial clips load only on a first visit and the belt clip only
        /// on later visits.
        /// </summary>
        private IAudio _beltAudio;
        private IAudio _spellingChangePrompt;
        private IAudio _instruct2;
        private IAudio _instruct3;
        private IAudio _instruct4;
        private IAudio _instruct5;
        private IAudio _instruct6;
        private IAudio _instruct7;
        private IAudio _instruct8;
        private IAudio _instruct15;
        private IAudio _instruct16;
        private IAudio _instruct17;
        private IAudio _instruct18;
        private IAudio _instruct19;
        private IAudio _instruct20;
        private IAudio _instruct21;
        private IAudio _instruct22;
        private IAudio _instruct28;
        private IAudio _instruct29;
        private IAudio _instruct30;
        private IAudio _instruct31;
        private IAudio _instruct33;
        private IAudio _instruct34;
        private IAudio _instruct35;
        private IAudio _instruct36;
        private IAudio _instruct37;
        private IAudio _transition1;
        private IAudio _transition2;
        private IAudio _transition3;
        private IAudio _transition4;
        private IAudio _transition5;
        private IAudio _transition6;
        private IAudio _reusableNick;
        private IAudio _reusablePromptNick;
        private IAudio _congratulations;
        private IAudio _poofSfx;
        private IAudio _flickSfx;
        private IAudio _riceCloseSfx;
        private IAudio _riceOpenSfx;
        private IAudio _incorrectSfx;
        private IAudio _affixActionTransShrt;
        private IGraphic _newWordBox;
        private IGraphic _beltActionBar;
        private IGraphic _belt;
        private IGraphic _beltHighlight;
        private IGraphic _createWordBox;
        private IGraphic _imDoneButton;
        private IGraphic _imDoneButtonHighlight;
        private IGraphic _beltMask;
        private IGraphic _popUpBox;
        private IGraphic _background;
        private IGraphic _riceScreenLeft;
        private IGraphic _riceScreenRight;
        private IGraphic _replayButton;
        private IGraphic _displayIconWrong;
        private IGraphic _pressedAction;
        private IGraphic _splashScreen;
        private IRectangleSprite _fadeScreen;
        /// <summary>
        /// The three columns in prefix, root, suffix order. _columns holds the same objects in that
        /// order, which FlashNextCorrectPart and RemoveIncorrectWordParts rely on when they walk
        /// it.
        /// </summary>
        private Column _prefixColumn;
        private Column _baseColumn;
        private Column _suffixColumn;
        /// <summary>
        /// Reward_State disposes the previous animation only once the next one is placed and about
        /// to play.
        /// </summary>
        private RewardAnimation _currentAnimation;
        private RewardAnimation _previousAnimation;
        private IText _createWordText;
        private IVideo _introVideo;
        private IAnimation _poofAnim;
        private IAnimation _flickAnim;
        /// <summary>
        /// SpriteInit fills _columns. SetupActions gives _newWordText, _miniIcons and _actionIcons
        /// one slot per action (_numberOfActions), and all three are indexed by _wordCount.
        /// </summary>
        private List<Column> _columns;
        private List<IText> _newWordText;
        private List<IText> _introSamplePrefixes;
        private List<IText> _introSampleRoots;
        private List<IText> _introSampleSuffixes;
        private List<IGraphic> _riceScreens;
        private List<IGraphic> _actions;
        private List<IGraphic> _actionIcons;
        private List<IGraphic> _miniIcons;
        /// <summary>
        /// _prompts and _correctWords each grow by one item when Practice_State and Correct_State
        /// start for a word. Entry n therefore belongs to word n only as long as each of those
        /// states is entered once per word.
        /// </summary>
        private List<IAudio> _transitions;
        private List<IAudio> _prompts;
        private List<IAudio> _correctWords;
        /// <summary>
        /// Action number chosen for each finished word, in word order; 0 marks a word that had any
        /// miss. Reward_State reads entry n - 1 for its n-th animation.
        /// </summary>
        private List<int> _chosenActionNumbers;
        /// <summary>
        /// Indexes of the first and last '|' mark in the current word's SpellingMarks.
        /// SpellingChange_State fills them and CreateWordTextPressed reads them.
        /// </summary>
        private List<int> _wordClickRange;
        /// <summary>
        /// Index of the current word in _affixData.Words. It is incremented only after an action is
        /// picked or a wrong icon is assigned, and reaching Words.Count ends practice.
        /// </summary>
        private int _wordCount;
        private int _wordPartFontSize;
        private int _numberOfActions;
        /// <summary>
        /// _replayCount counts replays of the reward sequence; the button is offered while it is
        /// below 2. _animationCount counts the animations played in the current run.
        /// </summary>
        private int _replayCount;
        private int _animationCount;
        private int _maxActionIcons;
        /// <summary>
        /// _incorrectClicks is reset per word and capped at 2. _wrongParts is the number of columns
        /// found wrong on the first miss, and _questionParts is the number of columns the word
        /// needs (2 or 3).
        /// </summary>
        private int _incorrectClicks;
        private int _wrongParts;
        private int _questionParts;
        /// <summary>
        /// Vertical spacing between column entries and their left inset. SetupWordList sets both
        /// before AddTextSprites uses them.
        /// </summary>
        private double _nextY;
        private double _textXInset;
        /// <summary>
        /// _forcedCorrect marks the guided mode after a second miss, where presses lock in the
        /// flashed correct entries. _incorrect records a first miss on the current word. Together
        /// they decide the booster bit colour in Correct_State.
        /// </summary>
        private bool _forcedCorrect;
        private bool _incorrect;
        /// <summary>
        /// Makes the choose-a-move instruction play only the first time an error-free word reaches
        /// the action popup.
        /// </summary>
        private bool _playedChooseMoveAudio;
        /// <summary>
        /// Dataset-driven values, read once in the constructor. The three belt colour offsets
        /// depend on _beltRank and are applied to every reward animation.
        /// </summary>
        private readonly AffixActionDatasetData _affixData;
        private readonly AffixActionPoints _affixPoints;
        private readonly AffixSampleData _affixSampleData;
        private readonly Belt _beltRank;
        private readonly float _beltHueShift;
        private readonly float _beltSatOffset;
        private readonly float _beltValOffset;

        /// <summary>
        /// Read-only views of internal sprites for subclasses. Each returns whatever its field
        /// currently holds, which is null before SpriteInit has run.
        /// </summary>
        protected Column PrefixColumn
        {
            get { return _prefixColumn; }
        }

        protected Column BaseColumn
        {
            get { return _baseColumn; }
        }

        protected Column SufixColumn
        {
            get { return _suffixColumn; }
        }

        protected IGraphic CheckMark
        {
            get { return _imDoneButton; }
        }

        protected IText CreatedWord
        {
            get { return _createWordText; }
        }

        protected List<IGraphic> Actions
        {
            get { return _actions; }
        }

        protected IGraphic ReplyButton
        {
            get { return _replayButton; }
        }

        /// <summary>
        /// Both read the word at _wordCount and therefore follow whichever question is current.
        /// </summary>
        protected string SpellingChanges
        {
            get { return _affixData.Words[_wordCount].SpellingMarks; }
        }

        protected bool test_SpellingChange
        {
            get { return _affixData.Words[_wordCount].SpellingChange; }
        }

        /// <summary>
        /// Home position of the create-word text. The text is moved back here after it slides to
        /// the new-word box and when each question is set up.
        /// </summary>
        private readonly Point CreateWordPoint = new Point(57, 444);

        /// <summary>
        /// Belt rank, ordered so that its integer value is (DataSet - 1) / 4. IntroAudioInit also
        /// adds 9 to that value to name the belt intro clip.
        /// </summary>
        public enum Belt
        {
            White,
            Yellow,
            Orange,
            Green,
            Blue,
            Black
        }

        /// <summary>
        /// Loads all dataset values up front. CalculateBeltRank must run before the three colour
        /// lookups because they are keyed on the rank.
        /// </summary>
        public AffixAction(ActivityDependencies dependencies)
            : base(dependencies)
        {
            AffixActionDataProvider affixActionDataProvider = new AffixActionDataProvider(DynamicDataProvider);
            _affixData = affixActionDataProvider.GetAffixData(DataSet);
            _affixPoints = affixActionDataProvider.GetAffixPoints();
            _affixSampleData = affixActionDataProvider.GetAffixSampleData();
            _beltRank = CalculateBeltRank();
            _beltHueShift = affixActionDataProvider.GetHueShiftForBeltColor(_beltRank);
            _beltSatOffset = affixActionDataProvider.GetSaturationOffsetForBeltColor(_beltRank);
            _beltValOffset = affixActionDataProvider.GetValueOffsetForBeltColor(_beltRank);
        }

        /// <summary>
        /// Empty: all media is created inside the states, starting at interaction 0 of Intro_State.
        /// </summary>
        protected override void Init()
        {
        }

        /// <summary>
        /// Tutorial and setup. On a first visit, interactions 0–19 play the video and a guided
        /// example, then 20 jumps to 23. On later visits, 0–1 run and then jump to 20 for the short
        /// transition and the belt intro (21–22) before 23. Interaction 23 builds the word list and
        /// the actions, and 24 starts practice.
        /// </summary>
        [State(IntroState)]
        public void Intro_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _background = InitializeGraphic("AAP_mainback");
                    _splashScreen = InitializeGraphic("AAction_title");
                    _riceScreens = new List<IGraphic>
                    {
                        InitializeGraphic("AAP_screen_door"),
                        InitializeGraphic("AAP_screen_door"),
                        InitializeGraphic("AAP_bar_mask_screen")
                    };
                    // White-belt datasets (1–4) get 6 action slots; all others get 8.
                    _numberOfActions = DataSet <= 4 ? 6 : 8;
                    _wordCount = 0;
                    _wordClickRange = new List<int>();
                    _replayCount = 0;
                    // SpriteInit reads _riceScreens, so the list above must be built before it is
                    // called.
                    IntroAudioInit();
                    SpriteInit();
                    break;
                case 1:
                    _splashScreen.Location = SpriteConstants.OffscreenLocation;
                    _background.Location = Point.Origin;
                    _riceScreenLeft.Location = Point.Origin;
                    // Both halves use the same door image. The right one is mirrored and placed at
                    // x = 400, so the two meet in the middle of the 800-wide stage.
                    _riceScreenRight.FlipHorizontally();
                    _riceScreenRight.Location = new Point(400, 0);
                    // Returning learners skip the video and the tutorial entirely.
                    if (!IsFirstTimeEver)
                    {
                        StateManager.GoToInteraction(SkipIntroInteraction);
                    }
                    break;
                case 2:
                    _introVideo.Location = Point.Origin;
                    // _introVideo is created in SpriteInit only on a first visit, which is also
                    // the only path that reaches this interaction.
                    StateManager.WaitFor(_introVideo.Play());
                    break;
                case 3:
                    _introVideo.Dispose();
                    break;
                case 4:
                    // This is the tutorial path's only SetupStage call; returning learners reach
                    // it at 21 instead. Each call adds another Pressed handler to the done button,
                    // so it must run once per visit.
                    SetupStage();
                    _introSamplePrefixes = new List<IText>();
                    _introSampleRoots = new List<IText>();
                    _introSampleSuffixes = new List<IText>();
                    // Sample texts are placed at fixed locations taken from the sample data, not
                    // laid out by column. Later steps index Prefixes[0], Roots[2] and Suffixes[0]
                    // and [1], so the sample data needs at least that many entries.
                    for (int i = 0; i < _affixSampleData.Prefixes.Length; i++)
                    {
                        SetupSampleAffix(_affixSampleData.Prefixes[i], _introSamplePrefixes);
                    }
                    for (int i = 0; i < _affixSampleData.Roots.Length; i++)
                    {
                        SetupSampleAffix(_affixSampleData.Roots[i], _introSampleRoots);
                    }
                    for (int i = 0; i < _affixSampleData.Suffixes.Length; i++)
                    {
                        SetupSampleAffix(_affixSampleData.Suffixes[i], _introSampleSuffixes);
                    }
                    _prefixColumn.ColumnGraphic.Ungray();
                    _baseColumn.ColumnGraphic.Ungray();
                    _suffixColumn.ColumnGraphic.Ungray();
                    // The highlight calls after WaitFor still run in this same interaction,
                    // because execution simply continues past the call.
                    StateManager.WaitFor(AudioManager.Play(_instruct2));
                    _prefixColumn.ColumnGraphic.Highlight();
                    _suffixColumn.ColumnGraphic.Highlight();
                    _baseColumn.ColumnGraphic.Highlight();
                    break;
                case 5:
                    _prefixColumn.ColumnGraphic.Unhighlight();
                    _suffixColumn.ColumnGraphic.Unhighlight();
                    _baseColumn.ColumnGraphic.Unhighlight();
                    StateManager.WaitFor(AudioManager.Play(_instruct3));
                    break;
                case 6:
                    StateManager.WaitFor(AudioManager.Play(_instruct36));
                    break;
                case 7:
                    StateManager.WaitFor(AudioManager.Play(_reusablePromptNick));
                    break;
                case 8:
                    _prefixColumn.ColumnGraphic.Highlight();
                    _suffixColumn.ColumnGraphic.Unhighlight();
                    _baseColumn.ColumnGraphic.Unhighlight();
                    StateManager.WaitFor(AudioManager.Play(_instruct4));
                    break;
                case 9:
                    // Each tutorial step colours the picked sample turquoise and rebuilds the
                    // create-word text the way AffixPressed does in practice: first the prefix
                    // alone, then "prefix root", then all three parts.
                    _introSamplePrefixes[0].SetColor(Colors.DarkTurquoise);
                    _createWordText.SetText(_affixSampleData.Prefixes[0].Affix);
                    _prefixColumn.ColumnGraphic.Unhighlight();
                    _baseColumn.ColumnGraphic.Highlight();
                    _suffixColumn.ColumnGraphic.Unhighlight();
                    StateManager.WaitFor(AudioManager.Play(_instruct31));
                    break;
                case 10:
                    _introSampleRoots[2].SetColor(Colors.DarkTurquoise);
                    _createWordText.SetText(string.Format("{0} {1}", _affixSampleData.Prefixes[0].Affix,
                        _affixSampleData.Roots[2].Affix));
                    _prefixColumn.ColumnGraphic.Unhighlight();
                    _baseColumn.ColumnGraphic.Unhighlight();
                    _suffixColumn.ColumnGraphic.Highlight();
                    StateManager.WaitFor(AudioManager.Play(_instruct31));
                    break;
                case 11:
                    _introSampleSuffixes[0].SetColor(Colors.DarkTurquoise);
                    _createWordText.SetText(string.Format("{0} {1} {2}", _affixSampleData.Prefixes[0].Affix,
                        _affixSampleData.Roots[2].Affix, _affixSampleData.Suffixes[0].Affix));
                    _prefixColumn.ColumnGraphic.Unhighlight();
                    _baseColumn.ColumnGraphic.Unhighlight();
                    _suffixColumn.ColumnGraphic.Unhighlight();
                    StateManager.WaitFor(AudioManager.Play(_instruct5));
                    break;
                case 12:
                    _suffixColumn.ColumnGraphic.Highlight();
                    StateManager.WaitFor(AudioManager.Play(_instruct37));
                    break;
                case 13:
                    // Suffix 0 is swapped for suffix 1 to show that a choice can be changed before
                    // done is pressed.
                    _introSampleSuffixes[0].SetColor(Colors.Black);
                    _introSampleSuffixes[1].SetColor(Colors.DarkTurquoise);
                    _createWordText.SetText(string.Format("{0} {1} {2}", _affixSampleData.Prefixes[0].Affix,
                        _affixSampleData.Roots[2].Affix, _affixSampleData.Suffixes[1].Affix));
                    _suffixColumn.ColumnGraphic.Unhighlight();
                    // Flashing starts here and stops at 15, after the instruction in 14 has
                    // played.
                    _imDoneButton.Ungray();
                    _imDoneButton.StartFlashing();
                    break;
                case 14:
                    StateManager.WaitFor(AudioManager.Play(_instruct6));
                    break;
                case 15:
                    _imDoneButton.StopFlashing();
                    break;
                case 16:
                    // The poof covers the swap to the completed sample word. Its sound is fired
                    // without waiting, while the state waits on the animation.
                    _poofAnim.Location = new Point(PoofWordX, PoofWordY);
                    StateManager.WaitFor(_poofAnim.Play());
                    AudioManager.Play(_poofSfx);
                    _createWordText.SetText(_affixSampleData.CompletedWord);
                    break;
                case 17:
                    _poofAnim.Visible = false;
                    StateManager.WaitFor(AudioManager.Play(_reusableNick));
                    break;
                case 18:
                    StateManager.WaitFor(AudioManager.Play(_instruct7));
                    break;
                case 19:
                    StateManager.WaitFor(AudioManager.Play(_instruct8));
                    // Sample texts are disposed and the board grayed, so practice starts from the
                    // same look a returning learner gets after SetupStage.
                    for (int i = 0; i < _introSamplePrefixes.Count; i++)
                    {
                        _introSamplePrefixes[i].Dispose();
                    }
                    for (int i = 0; i < _introSampleRoots.Count; i++)
                    {
                        _introSampleRoots[i].Dispose();
                    }
                    for (int i = 0; i < _introSampleSuffixes.Count; i++)
                    {
                        _introSampleSuffixes[i].Dispose();
                    }
                    _createWordText.SetText("");
                    _imDoneButton.Gray();
                    _prefixColumn.ColumnGraphic.Gray();
                    _baseColumn.ColumnGraphic.Gray();
                    _suffixColumn.ColumnGraphic.Gray();
                    break;
                // Returning learners hear the short transition, and AudioManager_AudioStarted
                // shows the splash screen while it plays. First-time learners skip the belt intro
                // and go to 23.
                case 20:
                    if (!IsFirstTimeEver)
                    {
                        StateManager.WaitFor(AudioManager.Play(_affixActionTransShrt));
                    }
                    else
                    {
                        StateManager.GoToInteraction(SkipBeltInteraction);
                    }
                    break;
                case 21:
                    // The returning-learner path's only SetupStage call.
                    SetupStage();
                    _belt.StartFlashing();
                    StateManager.WaitFor(AudioManager.Play(_beltAudio));
                    break;
                case 22:
                    _belt.StopFlashing();
                    StateManager.WaitFor(AudioManager.Play(_instruct15));
                    break;
                case 23:
                    // Runs on both paths: the columns get their entries and the belt gets its
                    // action slots before the first question.
                    SetupWordList();
                    SetupActions();
                    break;
                case 24:
                    StateManager.GoToState(PracticeState);
                    break;
                // Interactions past the last case repeat, holding the state until a GoToState
                // elsewhere moves it on.
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Loads only the clips the chosen intro path plays: tutorial narration on a first visit;
        /// otherwise the short transition, the belt clip and AAP_nick_15. The belt clip name is
        /// built from the rank, so Orange (2) gives AAP_nick_11.
        /// </summary>
        private void IntroAudioInit()
        {
            _poofSfx = InitializeAudio("sfx_poof", AudioType.SoundEffect);
            _riceOpenSfx = InitializeAudio("sfx_riceOpen", AudioType.SoundEffect);
            _riceCloseSfx = InitializeAudio("sfx_riceClose", AudioType.SoundEffect);
            if (IsFirstTimeEver)
            {
                _instruct2 = InitializeAudio("AAP_nick_2", AudioType.Voice);
                _instruct3 = InitializeAudio("AAP_nick_3", AudioType.Voice);
                _instruct4 = InitializeAudio("AAP_nick_4", AudioType.Voice);
                _instruct5 = InitializeAudio("AAP_nick_5", AudioType.Voice);
                _instruct6 = InitializeAudio("AAP_nick_6", AudioType.Voice);
                _instruct7 = InitializeAudio("AAP_nick_7", AudioType.Voice);
                _instruct8 = InitializeAudio("AAP_nick_8", AudioType.Voice);
                _instruct31 = InitializeAudio("AAP_nick_31", AudioType.Voice);
                _instruct36 = InitializeAudio("AAP_nick_36", AudioType.Voice);
                _instruct37 = InitializeAudio("AAP_nick_37", AudioType.Voice);
                _reusableNick = InitializeAudio("reusable_nick", AudioType.Voice);
                _reusablePromptNick = InitializeAudio("reusable_prompt_nick", AudioType.Voice);
            }
            else
            {
                _affixActionTransShrt = InitializeAudio("AAP_TransShrt", AudioType.SoundEffect);
                _beltAudio = InitializeAudio("AAP_nick_" + ((int)_beltRank + 9), AudioType.Voice);
                _instruct15 = InitializeAudio("AAP_nick_15", AudioType.Voice);
            }
        }

        /// <summary>
        /// Creates every stage sprite once per activity. Each column graphic gets a gray tint and a
        /// child highlight sprite, and is wrapped in a Column added to _columns in prefix, root,
        /// suffix order. Nothing is positioned here; SetupStage places the sprites.
        /// </summary>
        private void SpriteInit()
        {
            _riceScreenLeft = _riceScreens[0];
            _riceScreenRight = _riceScreens[1];
            if (IsFirstTimeEver)
            {
                _introVideo = InitializeVideo("aap_intro");
            }
            _columns = new List<Column>();
            IGraphic prefixColumn = InitializeGraphic("prefixcol");
            // The tint is what Gray() applies. The highlight is created as a child of the column,
            // so its location is relative to the column, which is why SetupStage gives it small
            // negative offsets.
            prefixColumn.GrayEffect = new TintEffect { TintColor = new Color(70, 70, 70, 90) };
            IGraphic prefixColumnHighlight = InitializeGraphic("prefixcol_hi", prefixColumn);
            prefixColumn.HighlightSprite = prefixColumnHighlight;
            _prefixColumn = new Column
            {
                ColumnGraphic = prefixColumn
            };
            _columns.Add(_prefixColumn);
            IGraphic baseColumn = InitializeGraphic("basecol");
            baseColumn.GrayEffect = new TintEffect { TintColor = new Color(70, 70, 70, 90) };
            IGraphic baseColumnHighlight = InitializeGraphic("basecol_hi", baseColumn);
            baseColumn.HighlightSprite = baseColumnHighlight;
            _baseColumn = new Column
            {
                ColumnGraphic = baseColumn
            };
            _columns.Add(_baseColumn);
            IGraphic suffixColumn = InitializeGraphic("suffixcol");
            suffixColumn.GrayEffect = new TintEffect { TintColor = new Color(70, 70, 70, 90) };
            IGraphic suffixColumnHighlight = InitializeGraphic("suffixcol_hi", suffixColumn);
            suffixColumn.HighlightSprite = suffixColumnHighlight;
            _suffixColumn = new Column
            {
                ColumnGraphic = suffixColumn
            };
            _columns.Add(_suffixColumn);
            _newWordBox = InitializeGraphic("new_word_box");
            _beltActionBar = InitializeGraphic("action_belt_bar");
            // The belt image name comes from the dataset's BeltColor string, not from _beltRank.
            _belt = InitializeGraphic(_affixData.BeltColor + "_belt");
            _beltHighlight = InitializeGraphic(_affixData.BeltColor + "_belt_hi", _belt);
            _belt.HighlightSprite = _beltHighlight;
            _createWordBox = InitializeGraphic("createbox");
            // The create-word text starts disabled, so it ignores presses until
            // SpellingChange_State enables it.
            _createWordText = InitializeText("");
            _createWordText.SetColor(Colors.Black);
            _createWordText.SetHighlightColor(Colors.Orange);
            _createWordText.FontFamily = FontFamily.PT_SANS;
            _createWordText.FontSize = 30;
            _createWordText.Width = 300;
            _createWordText.Height = 50;
            _createWordText.Disable();
            _imDoneButton = InitializeGraphic("AAP_done");
            _imDoneButtonHighlight = InitializeGraphic("AAP_done_hi", _imDoneButton);
            _imDoneButton.HighlightSprite = _imDoneButtonHighlight;
            // _beltMask is the third rice-screen graphic. The action popup and the belt slot icons
            // are created as its children.
            _beltMask = _riceScreens[2];
            _maxActionIcons = _affixData.AvailableMoves;
            // The smaller popup image is used when fewer than 8 moves are available.
            _popUpBox = InitializeGraphic((_maxActionIcons < 8) ? "pop_up_box_1" : "pop_up_box_2", _beltMask);
            _displayIconWrong = InitializeGraphic("display_wrong");
            _fadeScreen = InitializeRectangleSprite();
            _fadeScreen.SetColor(new Color(242, 244, 242, 156));
            _fadeScreen.Width = 800;
            _fadeScreen.Height = 600;
            _replayButton = InitializeGraphic("replay");
            // The replay button highlights while held and restarts the reward run when pressed.
            _replayButton.HighlightEffect = new GlowEffect { GlowColor = new Color(225, 225, 225, 225) };
            _replayButton.PressBegan += (s, e) => (s as IGraphic).Highlight();
            _replayButton.PressEnded += (s, e) => (s as IGraphic).Unhighlight();
            _replayButton.Pressed += ReplayButtonPressed;
            _poofAnim = InitializeAnimation("AAP_poof");
            _flickAnim = InitializeAnimation("AAP_flick");
            // Created empty here and only appended to afterwards, with one entry per finished
            // word.
            _chosenActionNumbers = new List<int>();
        }

        /// <summary>
        /// Places the columns, belt bar, create-word box and done button, grays the columns, and
        /// hides the fade screen and the replay button. The done button's handler moves straight to
        /// CheckAnswer_State.
        /// </summary>
        private void SetupStage()
        {
            _prefixColumn.ColumnGraphic.Location = new Point(17, 26);
            _prefixColumn.ColumnGraphic.Height = 410;
            _prefixColumn.ColumnGraphic.HighlightSprite.Location = new Point(-5, -12);
            _prefixColumn.ColumnGraphic.Gray();
            _baseColumn.ColumnGraphic.Location = new Point(155, 26);
            _baseColumn.ColumnGraphic.Height = 410;
            _baseColumn.ColumnGraphic.HighlightSprite.Location = new Point(-5, -12);
            _baseColumn.ColumnGraphic.Gray();
            _suffixColumn.ColumnGraphic.Location = new Point(332, 26);
            _suffixColumn.ColumnGraphic.Height = 410;
            _suffixColumn.ColumnGraphic.HighlightSprite.Location = new Point(-4, -12);
            _suffixColumn.ColumnGraphic.Gray();
            _newWordBox.Location = new Point(468, 26);
            _beltActionBar.Location = new Point(0, 489);
            _belt.Location = new Point(19, 543);
            _beltHighlight.Location = new Point(-15, -14);
            _createWordBox.Location = new Point(17, 429);
            _createWordText.Location = CreateWordPoint;
            _imDoneButton.Location = new Point(354, 430);
            _imDoneButtonHighlight.Location = Point.Origin;
            _imDoneButton.Pressed += (s, e) => StateManager.GoToState(CheckAnswerState);
            _imDoneButton.Gray();
            _fadeScreen.Location = Point.Origin;
            _fadeScreen.Visible = false;
            _replayButton.Location = new Point(308, 172);
            _replayButton.Visible = false;
        }

        /// <summary>
        /// Sizes and spaces the column entries based on the roots, then fills each column. Usable
        /// height is 410 - 70 = 340, so with 4 roots _nextY is 340 / 5 = 68 and entries sit at y =
        /// 56, 124, 192 and 260. The prefix and suffix columns use the same spacing. A null prefix
        /// or suffix list gives that column an empty AffixList, so loops over it do nothing.
        /// </summary>
        private void SetupWordList()
        {
            int longestRootLength = -1;
            if (_affixData.RootOptions != null)
            {
                for (int i = 0; i < _affixData.RootOptions.Length; i++)
                {
                    int length = _affixData.RootOptions[i].Length;
                    if (length > longestRootLength)
                    {
                        longestRootLength = length;
                    }
                }
            }
            // longestRootLength stays -1 when there are no roots, which gives the larger size of
            // 30.
            _wordPartFontSize = ((longestRootLength > 8) ? WordPartFontsize - 2 : WordPartFontsize + 2);
            double usableHeight = _baseColumn.ColumnGraphic.Height - 70.0;
            // Dividing by count + 1 leaves a gap below the last entry as well as above the first.
            _nextY = usableHeight / (double)(_affixData.RootOptions.Length + 1);
            _textXInset = 14.0;
            if (_affixData.PrefixOptions != null)
            {
                AddTextSprites(_prefixColumn);
            }
            else
            {
                _prefixColumn.AffixList = new List<ColumnEntry>();
            }
            if (_affixData.RootOptions != null)
            {
                AddTextSprites(_baseColumn);
            }
            if (_affixData.SuffixOptions != null)
            {
                AddTextSprites(_suffixColumn);
            }
            else
            {
                _suffixColumn.AffixList = new List<ColumnEntry>();
            }
        }

        /// <summary>
        /// Builds one tutorial text at the sample's own location and appends it to the given list,
        /// so Intro_State can recolour and dispose it by index.
        /// </summary>
        private void SetupSampleAffix(AffixSample affix, List<IText> introSampleAffixes)
        {
            IText text = InitializeText("");
            introSampleAffixes.Add(text);
            text.SetColor(Colors.Black);
            text.SetHighlightColor(Colors.Orange);
            text.FontFamily = FontFamily.PT_SANS;
            text.FontSize = WordPartFontsize;
            text.Width = 409;
            text.Height = 50;
            text.Location = affix.Location;
            text.SetText(affix.Affix);
        }

        /// <summary>
        /// Fills a column with one centred text per option. The column kind and width come from the
        /// graphic's media name, and the text width is column width minus the 14 inset, e.g. 176 -
        /// 14 = 162 for roots. GrayColumn runs while AffixList is still empty, so only the column
        /// graphic is grayed here; SetupQuestion later grays or enables the entries.
        /// </summary>
        private void AddTextSprites(Column column)
        {
            WordPart wordPart;
            double columnWidth;
            switch (column.ColumnGraphic.MediaName)
            {
                case "prefixcol":
                    wordPart = WordPart.Prefix;
                    columnWidth = 137.0;
                    break;
                case "basecol":
                    wordPart = WordPart.Root;
                    columnWidth = 176.0;
                    break;
                case "suffixcol":
                    wordPart = WordPart.Suffix;
                    columnWidth = 111.0;
                    break;
                // An unknown media name falls back to prefix data with zero width.
                default:
                    wordPart = WordPart.Prefix;
                    columnWidth = 0.0;
                    break;
            }
            column.AffixList = new List<ColumnEntry>();
            string[] array;
            switch (wordPart)
            {
                case WordPart.Prefix:
                    array = _affixData.PrefixOptions;
                    break;
                case WordPart.Root:
                    array = _affixData.RootOptions;
                    break;
                default:
                    array = _affixData.SuffixOptions;
                    break;
            }
            string[] array2 = array;
            GrayColumn(column);
            for (int i = 0; i < array2.Length; i++)
            {
                ColumnEntry columnEntry = new ColumnEntry
                {
                    Affix = InitializeText("", column.ColumnGraphic),
                    AlreadyTried = false
                };
                column.AffixList.Add(columnEntry);
                columnEntry.Affix.SetColor(Colors.Black);
                columnEntry.Affix.SetHighlightColor(Colors.Orange);
                columnEntry.Affix.FontFamily = FontFamily.ROBOTO_CONDENSED_REGULAR;
                columnEntry.Affix.FontSize = _wordPartFontSize;
                columnEntry.Affix.Width = columnWidth - _textXInset;
                // Entries stack from y = 56 in steps of _nextY, in the column's coordinate space
                // because each text is a child of the column graphic.
                columnEntry.Affix.Location = new Point(_textXInset, 56.0 + i * _nextY);
                columnEntry.Affix.TextAlignment = TextAlignment.CENTER;
                columnEntry.Affix.SetText(array2[i]);
            }
        }

        /// <summary>
        /// Builds the action popup and the per-word belt slots. The popup gets _maxActionIcons
        /// pressable icons numbered from 1; each stores its number and sends a press to
        /// PickActionState. Then one empty belt slot, one hidden mini icon and one hidden word text
        /// are created per action slot, with the word text 55 px right of its mini icon. The popup
        /// ends hidden at its initial point.
        /// </summary>
        private void SetupActions()
        {
            _beltMask.Location = new Point(0, 565);
            _beltMask.ZIndex = SecondIncorrectClickMoreState;
            _popUpBox.Location = _affixPoints.PopupBoxHiddenPoint;
            _popUpBox.ZIndex = -1;
            _actions = new List<IGraphic>();
            _actionIcons = new List<IGraphic>();
            _miniIcons = new List<IGraphic>();
            _newWordText = new List<IText>();
            for (int i = 0; i < _maxActionIcons; i++)
            {
                IGraphic graphic = InitializeGraphic("action_icon_" + (i + 1), _popUpBox);
                IGraphic graphic2 = InitializeGraphic("action_icon_" + (i + 1) + "_hi", graphic);
                graphic.HighlightSprite = graphic2;
                _actions.Add(graphic);
                _actions[i].Location = _affixPoints.ActionIconPoints[i];
                _actions[i].Vars["actionNumber"] = i + 1;
                _actions[i].Enable();
                _actions[i].HighlightSprite.Location = Point.Origin;
                _actions[i].PressBegan += (s, e) => (s as IGraphic).Highlight();
                _actions[i].PressEnded += (s, e) => (s as IGraphic).Unhighlight();
                // The pressed icon is stored in a field because the state change runs later;
                // PickAction_State reads it at interaction 1.
                _actions[i].Pressed += delegate(object s, PressEventArgs e)
                {
                    _pressedAction = (s as IGraphic);
                    StateManager.GoToState(PickActionState);
                };
            }
            for (int j = 0; j < _numberOfActions; j++)
            {
                IGraphic graphic3 = InitializeGraphic("empty_action", _beltMask);
                graphic3.Visible = true;
                _actionIcons.Add(graphic3);
                _actionIcons[j].Location = _affixPoints.DisplayActionIconPoints[j];
                _actionIcons[j].Vars["reward"] = 0;
                IGraphic graphic4 = InitializeGraphic("mini_icon_" + (j + 1), _newWordBox);
                graphic4.Visible = false;
                _miniIcons.Add(graphic4);
                _miniIcons[j].Location = _affixPoints.MiniActionIconPoints[j];
                IText text = InitializeText("", _newWordBox);
                _newWordText.Add(text);
                _newWordText[j].Visible = false;
                _newWordText[j].SetColor(Colors.Black);
                _newWordText[j].SetHighlightColor(Colors.Orange);
                _newWordText[j].FontFamily = FontFamily.ROBOTO_CONDENSED_REGULAR;
                _newWordText[j].FontSize = 30;
                _newWordText[j].Width = 409;
                _newWordText[j].Height = 50;
                _newWordText[j].Location = new Point(_affixPoints.MiniActionIconPoints[j].X + 55.0, _affixPoints.MiniActionIconPoints[j].Y);
                _newWordText[j].Visible = false;
            }
            _popUpBox.Location = _affixPoints.PopupBoxInitialPoint;
            _popUpBox.Visible = false;
        }

        /// <summary>
        /// Restarts the reward run from the opening bow. It resets the count, cuts any current
        /// speech and enters Reward_State at interaction 3, since the teardown in 0–2 has already
        /// happened.
        /// </summary>
        private void ReplayButtonPressed(object sender, PressEventArgs args)
        {
            _animationCount = 0;
            _replayCount++;
            AudioManager.InterruptAllAudio();
            StateManager.GoToState(RewardState, 3);
        }

        /// <summary>
        /// Per-word setup. It resets the choices and miss flags, plays a random transition clip
        /// from the second word on, shows the question with its prompt, then waits for input.
        /// Presses on column entries go to AffixPressed, and the done button leads to
        /// CheckAnswer_State.
        /// </summary>
        [State(PracticeState)]
        public void Practice_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // PracticeAudioInit appends this word's prompt to _prompts, so this
                    // interaction must run exactly once per word for _prompts[_wordCount] to match
                    // the current word.
                    PracticeAudioInit();
                    _incorrectClicks = 0;
                    // Empty strings, not null, so unneeded columns compare equal to their empty
                    // CorrectEntry in CheckAnswer_State and add nothing when the word text is
                    // joined.
                    _prefixColumn.ChosenEntry = "";
                    _baseColumn.ChosenEntry = "";
                    _suffixColumn.ChosenEntry = "";
                    _imDoneButton.Gray();
                    _forcedCorrect = false;
                    _incorrect = false;
                    break;
                case 1:
                    if (_wordCount > 0)
                    {
                        // RandomFactory.Next(6) picks one of the six transition clips; the first
                        // word gets none.
                        StateManager.WaitFor(AudioManager.Play(_transitions[RandomFactory.Next(6)]));
                    }
                    break;
                case 2:
                    SetupQuestion();
                    StateManager.WaitFor(AudioManager.PlayInstruction(_prompts[_wordCount]));
                    break;
                case 3:
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Loads the six transitions, the current word's prompt, and the clip played once a full
        /// word is formed. _prompts is created on first use and kept across words.
        /// </summary>
        private void PracticeAudioInit()
        {
            _transition1 = InitializeAudio("AAP_trans1_nick", AudioType.Voice);
            _transition2 = InitializeAudio("AAP_trans2_nick", AudioType.Voice);
            _transition3 = InitializeAudio("AAP_trans3_nick", AudioType.Voice);
            _transition4 = InitializeAudio("AAP_trans4_nick", AudioType.Voice);
            _transition5 = InitializeAudio("AAP_trans5_nick", AudioType.Voice);
            _transition6 = InitializeAudio("AAP_trans6_nick", AudioType.Voice);
            _transitions = new List<IAudio>
            {
                _transition1,
                _transition2,
                _transition3,
                _transition4,
                _transition5,
                _transition6
            };
            if (_prompts == null)
                _prompts = new List<IAudio>();
            _prompts.Add(InitializeAudio(_affixData.Words[_wordCount].PromptAudio, AudioType.Voice));
            _instruct16 = InitializeAudio("AAP_nick_16", AudioType.Voice);
        }

        /// <summary>
        /// Copies the current word's correct parts into the columns and shows only the columns it
        /// needs; the root column is always shown and enabled. A missing prefix or suffix answer
        /// becomes an empty string, so the Equals calls in CheckAnswer_State work and match the
        /// empty ChosenEntry of hidden columns.
        /// </summary>
        private void SetupQuestion()
        {
            _createWordText.Location = CreateWordPoint;
            _prefixColumn.CorrectEntry = _affixData.Words[_wordCount].CorrectPrefix;
            _baseColumn.CorrectEntry = _affixData.Words[_wordCount].CorrectRoot;
            _suffixColumn.CorrectEntry = _affixData.Words[_wordCount].CorrectSuffix;
            if (_prefixColumn.CorrectEntry == null)
            {
                _prefixColumn.CorrectEntry = "";
            }
            if (_suffixColumn.CorrectEntry == null)
            {
                _suffixColumn.CorrectEntry = "";
            }
            if (_affixData.Words[_wordCount].NeedsPrefix)
            {
                UngrayColumn(_prefixColumn);
                _prefixColumn.ColumnGraphic.Visible = true;
                _prefixColumn.ColumnGraphic.Highlight();
                SetupAndEnableText(_prefixColumn);
            }
            else
            {
                GrayColumn(_prefixColumn);
                _prefixColumn.ColumnGraphic.Visible = false;
            }
            if (_affixData.Words[_wordCount].NeedsSuffix)
            {
                UngrayColumn(_suffixColumn);
                _suffixColumn.ColumnGraphic.Visible = true;
                _suffixColumn.ColumnGraphic.Highlight();
                SetupAndEnableText(_suffixColumn);
            }
            else
            {
                GrayColumn(_suffixColumn);
                _suffixColumn.ColumnGraphic.Visible = false;
            }
            UngrayColumn(_baseColumn);
            _baseColumn.ColumnGraphic.Highlight();
            SetupAndEnableText(_baseColumn);
        }

        /// <summary>
        /// Re-arms every entry for a new question by clearing AlreadyTried, recolouring, enabling
        /// and ungraying it. Pressed is removed before being added so AffixPressed stays subscribed
        /// once across words, while PressBegan and PressEnded get a new lambda on each call.
        /// </summary>
        private void SetupAndEnableText(Column column)
        {
            for (int i = 0; i < column.AffixList.Count; i++)
            {
                column.AffixList[i].AlreadyTried = false;
                column.AffixList[i].Affix.SetColor(Colors.Black);
                column.AffixList[i].Affix.Enable();
                column.AffixList[i].Affix.Ungray();
                column.AffixList[i].Affix.PressBegan += (s, e) => (s as IText).Highlight();
                column.AffixList[i].Affix.PressEnded += (s, e) => (s as IText).Unhighlight();
                column.AffixList[i].Affix.Pressed -= AffixPressed;
                column.AffixList[i].Affix.Pressed += AffixPressed;
                column.AffixList[i].Affix.Enable();
            }
        }

        /// <summary>
        /// Maps the pressed text sprite back to its ColumnEntry and Column by reference comparison
        /// across all three columns, then calls the overload. A sender found in no column is
        /// ignored.
        /// </summary>
        private void AffixPressed(object sender, PressEventArgs args)
        {
            for (int i = 0; i < _prefixColumn.AffixList.Count; i++)
            {
                if (_prefixColumn.AffixList[i].Affix == (sender as IText))
                {
                    AffixPressed(_prefixColumn.AffixList[i], _prefixColumn);
                }
            }
            for (int i = 0; i < _baseColumn.AffixList.Count; i++)
            {
                if (_baseColumn.AffixList[i].Affix == (sender as IText))
                {
                    AffixPressed(_baseColumn.AffixList[i], _baseColumn);
                }
            }
            for (int i = 0; i < _suffixColumn.AffixList.Count; i++)
            {
                if (_suffixColumn.AffixList[i].Affix == (sender as IText))
                {
                    AffixPressed(_suffixColumn.AffixList[i], _suffixColumn);
                }
            }
        }

        /// <summary>
        /// Records one choice. In guided mode only the flashed correct entry is enabled, so it is
        /// locked in, its column is marked correct, and the state moves on to flash the next part.
        /// Otherwise the pick turns turquoise, untried siblings go back to black, and the word text
        /// is rebuilt. Once the root and every needed prefix or suffix have a choice, the done
        /// button is enabled and _instruct16 plays, which makes AudioManager_AudioStarted flash
        /// that button.
        /// </summary>
        private void AffixPressed(ColumnEntry wordPart, Column column)
        {
            if (_forcedCorrect)
            {
                wordPart.Affix.StopFlashing();
                wordPart.Affix.Gray();
                wordPart.Affix.Disable();
                column.ColumnGraphic.Unhighlight();
                column.ChosenEntry = wordPart.Affix.GetText();
                column.ChosenEntryIsCorrect = true;
                // Parts are joined with spaces, e.g. "re play ing"; an empty prefix leaves a
                // leading space.
                _createWordText.SetText(string.Concat(new string[]
                {
                    _prefixColumn.ChosenEntry,
                    " ",
                    _baseColumn.ChosenEntry,
                    " ",
                    _suffixColumn.ChosenEntry
                }));
                // Input is disabled before the state change, so no second press lands while the
                // next part is being flashed.
                DisableUserInput(true);
                StateManager.GoToState(SecondIncorrectClickMoreState);
                return;
            }
            // Entries marked AlreadyTried keep the gray look RemoveIncorrectWordParts gave them.
            for (int i = 0; i < column.AffixList.Count; i++)
            {
                if (!column.AffixList[i].AlreadyTried)
                {
                    column.AffixList[i].Affix.SetColor(Colors.Black);
                }
            }
            wordPart.Affix.SetColor(Colors.DarkTurquoise);
            column.ColumnGraphic.Unhighlight();
            column.ChosenEntry = wordPart.Affix.GetText();
            _createWordText.SetText(_prefixColumn.ChosenEntry + " " + _baseColumn.ChosenEntry + " " + _suffixColumn.ChosenEntry);
            // Returns early until the answer is complete. Any choice can still be changed by
            // pressing another entry before done is pressed.
            if (string.IsNullOrEmpty(_baseColumn.ChosenEntry))
            {
                return;
            }
            if (_affixData.Words[_wordCount].NeedsPrefix && _prefixColumn.ChosenEntry == "")
            {
                return;
            }
            if (_affixData.Words[_wordCount].NeedsSuffix && _suffixColumn.ChosenEntry == "")
            {
                return;
            }
            _imDoneButton.Ungray();
            _imDoneButton.Enable();
            AudioManager.PlayInstruction(_instruct16);
        }

        /// <summary>
        /// Grades the built word. All three columns must match exactly, and hidden columns compare
        /// "" to "". A match grays the board and goes to SpellingChange_State when the word is
        /// flagged, otherwise to CorrectState. A miss increments _incorrectClicks, capped at 2: the
        /// first miss goes to FirstIncorrect_State and every later miss on this word goes to
        /// SecondIncorrect_State.
        /// </summary>
        [State(CheckAnswerState)]
        public void CheckAnswer_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _imDoneButton.Gray();
                    if (_prefixColumn.CorrectEntry.Equals(_prefixColumn.ChosenEntry) && _baseColumn.CorrectEntry.Equals(_baseColumn.ChosenEntry) && _suffixColumn.CorrectEntry.Equals(_suffixColumn.ChosenEntry))
                    {
                        GrayColumn(_prefixColumn);
                        GrayColumn(_baseColumn);
                        GrayColumn(_suffixColumn);
                        StateManager.GoToState(_affixData.Words[_wordCount].SpellingChange ? SpellingChangeState : CorrectState);
                    }
                    else
                    {
                        _incorrectClicks++;
                        if (_incorrectClicks > 2)
                        {
                            _incorrectClicks = 2;
                        }
                        switch (_incorrectClicks)
                        {
                            case 1:
                                StateManager.GoToState(FirstIncorrectState);
                                break;
                            case 2:
                                StateManager.GoToState(SecondIncorrectState);
                                break;
                        }
                    }
                    return;
                default:
                    StateManager.RepeatInteraction();
                    return;
            }
        }

        /// <summary>
        /// Shows a finished word. It poofs to the target word, adds a booster bit, flicks the word
        /// into its line in the new-word box, plays praise (skipped in guided mode) and the word's
        /// audio. If the word had any miss, a wrong icon is placed and the next word starts at 8.
        /// Otherwise the action popup slides up at 9 and input waits for a press that leads to
        /// PickAction_State.
        /// </summary>
        [State(CorrectState)]
        public void Correct_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput(true);
                    if (_poofSfx == null)
                    {
                        _poofSfx = InitializeAudio("sfx_poof", AudioType.SoundEffect);
                    }
                    _flickSfx = InitializeAudio("sfx_push", AudioType.SoundEffect);
                    if (_correctWords == null)
                    {
                        _correctWords = new List<IAudio>();
                    }
                    // One entry per correct word, read with _wordCount at interaction 6.
                    _correctWords.Add(InitializeAudio(_affixData.Words[_wordCount].TargetWordAudio, AudioType.Voice));
                    // RandomFactory.Next(4) + 24 picks one of AAP_nick_24 to AAP_nick_27.
                    _congratulations = InitializeAudio(string.Format("AAP_nick_{0}", RandomFactory.Next(4) + 24), AudioType.Voice);
                    _instruct28 = InitializeAudio("AAP_nick_28", AudioType.Voice);
                    break;
                case 1:
                    _poofAnim.Location = new Point(PoofWordX, PoofWordX);
                    _poofAnim.Visible = true;
                    StateManager.WaitFor(_poofAnim.Play());
                    AudioManager.Play(_poofSfx);
                    _createWordText.SetText(_affixData.Words[_wordCount].TargetWord);
                    // Blue for a guided finish after a second miss, gray after one miss, gold for
                    // a first-try answer. _forcedCorrect is checked first because _incorrect is
                    // also set on the guided path.
                    if (_forcedCorrect) RewardManager.AddBoosterBit(BoosterBitColor.Blue);
                    else if (_incorrect) RewardManager.AddBoosterBit(BoosterBitColor.Gray);
                    else RewardManager.AddBoosterBit(BoosterBitColor.Gold);
                    break;
                case 2:
                    _poofAnim.Visible = false;
                    StateManager.WaitFor(Delay(300));
                    break;
                case 3:
                    _flickAnim.Location = Point.Origin;
                    _flickAnim.Visible = true;
                    _flickAnim.Play();
                    StateManager.WaitFor(Delay(150));
                    // The word's line is filled but kept hidden until the sliding text arrives at
                    // 5.
                    _newWordText[_wordCount].SetText(_createWordText.GetText());
                    _newWordText[_wordCount].Visible = false;
                    break;
                case 4:
                    // Child positions are relative to the new-word box, so the slide target is the
                    // box's position plus the line's offset.
                    _createWordText.SlideTo(new Point(_newWordBox.X + _newWordText[_wordCount].X, _newWordBox.Y + _newWordText[_wordCount].Y), 300);
                    StateManager.WaitFor(AudioManager.Play(_flickSfx));
                    break;
                case 5:
                    _flickAnim.Visible = false;
                    _newWordText[_wordCount].Visible = true;
                    _createWordText.SetText("");
                    _createWordText.Location = CreateWordPoint;
                    if (!_forcedCorrect)
                    {
                        StateManager.WaitFor(AudioManager.Play(_congratulations));
                    }
                    break;
                case 6:
                    StateManager.WaitFor(AudioManager.Play(_correctWords[_wordCount]));
                    break;
                case 7:
                    // Any miss on this word earns the wrong icon (action number 0) instead of a
                    // choice.
                    if (_incorrectClicks > 0)
                    {
                        PickAction(_displayIconWrong);
                    }
                    break;
                case 8:
                    if (_incorrectClicks > 0)
                    {
                        _wordCount++;
                        _popUpBox.Visible = false;
                        StateManager.GoToState((_wordCount == _affixData.Words.Count) ? RewardState : PracticeState);
                    }
                    break;
                case 9:
                    // The popup starts at the x of this word's belt slot and slides to y =
                    // -height, which moves it up by its own height within the belt mask it belongs
                    // to.
                    _popUpBox.Location = new Point(_affixPoints.DisplayActionIconPoints[_wordCount].X, 0);
                    _popUpBox.Visible = true;
                    StateManager.WaitFor(_popUpBox.SlideTo(new Point(_popUpBox.X, -1.0 * _popUpBox.Height), 500));
                    AudioManager.Play(_riceOpenSfx);
                    break;
                case 10:
                    // The choose-a-move instruction is spoken only once per visit. After that it
                    // is only registered as the last instruction, so it can still be replayed.
                    if (_incorrectClicks == 0 && !_playedChooseMoveAudio)
                    {
                        StateManager.WaitFor(AudioManager.PlayInstruction(_instruct28));
                        _playedChooseMoveAudio = true;
                    }
                    else
                    {
                        AudioManager.SetLastInstruction(_instruct28);
                    }
                    break;
                case 11:
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Turns a pressed graphic into an action number and fills this word's belt slot and mini
        /// icon. The number is the text after the last underscore of the media name, so
        /// "action_icon_5" gives 5, while "display_wrong" gives 0 and the wrong graphics. The new
        /// graphics replace the list items at _wordCount and the number is appended to
        /// _chosenActionNumbers, so this must run once per word, in order.
        /// </summary>
        private void PickAction(IGraphic clickedAction)
        {
            string mediaName = clickedAction.MediaName;
            int actionNumber = (mediaName == "display_wrong") ? 0 : Convert.ToInt32(mediaName.Substring(mediaName.LastIndexOf('_') + 1));
            if (actionNumber == 0)
            {
                _miniIcons[_wordCount] = InitializeGraphic("mini_wrong", _newWordBox);
                _actionIcons[_wordCount] = InitializeGraphic("display_wrong", _beltMask);
            }
            else
            {
                _miniIcons[_wordCount] = InitializeGraphic("mini_icon_" + actionNumber, _newWordBox);
                _actionIcons[_wordCount] = InitializeGraphic("display_icon_" + actionNumber, _beltMask);
            }
            _miniIcons[_wordCount].Location = _affixPoints.MiniActionIconPoints[_wordCount];
            _miniIcons[_wordCount].Visible = true;
            _actionIcons[_wordCount].Location = _affixPoints.DisplayActionIconPoints[_wordCount];
            _actionIcons[_wordCount].Visible = true;
            _chosenActionNumbers.Add(actionNumber);
        }

        /// <summary>
        /// Handles a press in the action popup. It fills the slot, slides the popup down by its
        /// height with the close sound, then advances _wordCount and returns to practice, or to the
        /// reward after the last word.
        /// </summary>
        [State(PickActionState)]
        public void PickAction_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput(true);
                    break;
                case 1:
                    PickAction(_pressedAction);
                    StateManager.WaitFor(_popUpBox.SlideTo(new Point(_popUpBox.X, _popUpBox.Y + _popUpBox.Height), 500));
                    AudioManager.Play(_riceCloseSfx);
                    break;
                case 2:
                    _popUpBox.Visible = false;
                    _wordCount++;
                    // Equality with Words.Count is the only end test, so _wordCount must step by
                    // exactly one per word.
                    StateManager.GoToState((_wordCount == _affixData.Words.Count) ? RewardState : PracticeState);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// For words whose correct form changes spelling, shows the word with its marks removed,
        /// highlights the marked part and waits for the learner to press it. CreateWordTextPressed
        /// then shows the target word and goes to CorrectState.
        /// </summary>
        [State(SpellingChangeState)]
        public void SpellingChange_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput(true);
                    _spellingChangePrompt = InitializeAudio(_affixData.Words[_wordCount].ClickAudio, AudioType.Voice);
                    break;
                case 1:
                    if (_affixData.Words[_wordCount].SpellingChange)
                    {
                        // The marks bracket the changed letters. For "hop|p|ed" the marks are at 3
                        // and 5 and text is "p". The loop counts matches of "p" before the second
                        // mark is passed, at positions 2 and 4, so occurrence is 2, and the second
                        // "p" of the stripped "hopped" is highlighted.
                        string spellingMarks = SpellingChanges;
                        _wordClickRange = new List<int>
                        {
                            spellingMarks.IndexOf("|", StringComparison.Ordinal), 
                            spellingMarks.LastIndexOf("|", StringComparison.Ordinal)
                        };
                        int occurrence = 0;
                        int marksPassed = 0;
                        string text = spellingMarks.Substring(_wordClickRange[0] + 1, _wordClickRange[1] - _wordClickRange[0] - 1);
                        // Only matches that start before the second mark is reached are counted,
                        // and that includes the marked text itself.
                        for (int i = 0; i < _affixData.Words[_wordCount].SpellingMarks.Length; i++)
                        {
                            if (i + text.Length > _affixData.Words[_wordCount].SpellingMarks.Length)
                            {
                                break;
                            }
                            if (spellingMarks.Substring(i, text.Length) == text && marksPassed < 2)
                            {
                                occurrence++;
                            }
                            if (spellingMarks.Substring(i, 1) == "|")
                            {
                                marksPassed++;
                            }
                        }
                        _createWordText.SetText(spellingMarks.Replace("|", ""));
                        _createWordText.HighlightText(spellingMarks.Replace("|", "").Substring(_wordClickRange[0], _wordClickRange[1] - _wordClickRange[0] - 1), occurrence);
                        _createWordText.Enable();
                        // Removing before adding keeps a single subscription if the state is
                        // entered again.
                        _createWordText.Pressed -= CreateWordTextPressed;
                        _createWordText.Pressed += CreateWordTextPressed;
                    }
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_spellingChangePrompt));
                    break;
                case 3:
                    _createWordText.Enable();
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Maps a press on the create-word text to a character index in the unmarked word. A press
        /// counts when the index lies from the first mark's index up to, but not including, the
        /// last mark's index: positions 3 and 4 for "hop|p|ed". Other presses are ignored and input
        /// stays open.
        /// </summary>
        private void CreateWordTextPressed(object sender, PressEventArgs args)
        {
            if (sender == null)
                return;
            // args.Point is in screen coordinates, so the text's screen position is subtracted
            // before the character lookup.
            Point point = new Point(args.Point.X - (sender as IText).ScreenX, args.Point.Y - (sender as IText).ScreenY);
            int charPosition = (sender as IText).ConvertLocationToCharacterPosition(point);
            if (charPosition >= _wordClickRange[0] && charPosition < _wordClickRange[1])
            {
                _createWordText.Pressed -= CreateWordTextPressed;
                _createWordText.Disable();
                _createWordText.SetText(_affixData.Words[_wordCount].TargetWord);
                StateManager.GoToState(CorrectState);
            }
        }

        /// <summary>
        /// First miss on a word. It records which columns the word needs, resets per-column
        /// correctness, strips wrong choices and highlights their columns, then routes by how many
        /// needed parts were wrong.
        /// </summary>
        [State(FirstIncorrectState)]
        public void FirstIncorrect_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _incorrect = true;
                    DisableUserInput(true);
                    _incorrectSfx = InitializeAudio("sfx_incorrect", AudioType.SoundEffect);
                    _prefixColumn.NeedsThisColumn = _affixData.Words[_wordCount].NeedsPrefix;
                    _baseColumn.NeedsThisColumn = true;
                    _suffixColumn.NeedsThisColumn = _affixData.Words[_wordCount].NeedsSuffix;
                    _prefixColumn.ChosenEntryIsCorrect = false;
                    _baseColumn.ChosenEntryIsCorrect = false;
                    _suffixColumn.ChosenEntryIsCorrect = false;
                    _wrongParts = 0;
                    // The root is always needed, so a word has 3 parts only when it needs both a
                    // prefix and a suffix, and 2 otherwise.
                    if (_prefixColumn.NeedsThisColumn && _suffixColumn.NeedsThisColumn)
                    {
                        _questionParts = 3;
                    }
                    else
                    {
                        _questionParts = 2;
                    }
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.Play(_incorrectSfx));
                    // RemoveIncorrectWordParts sets _wrongParts and ChosenEntryIsCorrect. Columns
                    // the word does not need compare "" to "" and count as correct.
                    RemoveIncorrectWordParts();
                    for (int i = 0; i < _columns.Count; i++)
                    {
                        if (!_columns[i].ChosenEntryIsCorrect)
                        {
                            _columns[i].ColumnGraphic.Highlight();
                        }
                    }
                    break;
                case 2:
                    // A word needing a prefix and root with both wrong gives _wrongParts 2 and
                    // _questionParts 2, so it goes to AllPartsWrong_State. The same two wrong
                    // parts in a three-part word go to TwoPartsWrong_State.
                    if (_wrongParts == 1)
                    {
                        StateManager.GoToState(OnePartWrongState);
                    }
                    else if (_wrongParts == 2 && _questionParts == 3)
                    {
                        StateManager.GoToState(TwoPartsWrongState);
                    }
                    else if (_wrongParts == _questionParts)
                    {
                        StateManager.GoToState(AllPartsWrongState);
                    }
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// One wrong part. It plays a general clip, then a clip naming the wrong column while input
        /// opens, then the prompt, keeping a hint-plus-prompt sequence as the last instruction for
        /// replays. The locals are recomputed in each interaction that needs them.
        /// </summary>
        [State(OnePartWrongState)]
        public void OnePartWrong_State()
        {
            AudioSequence instructionSequence = null;
            IAudio currentInstruction = null;
            IAudio currentPromptAudio = null;
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput(true);
                    _instruct17 = InitializeAudio("AAP_nick_17", AudioType.Voice);
                    _instruct18 = InitializeAudio("AAP_nick_18", AudioType.Voice);
                    _instruct19 = InitializeAudio("AAP_nick_19", AudioType.Voice);
                    _instruct20 = InitializeAudio("AAP_nick_20", AudioType.Voice);
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.Play(_instruct17));
                    break;
                case 2:
                    // Checks run prefix, root, suffix, and a later match overwrites an earlier
                    // one, so with one wrong column exactly one clip is chosen.
                    if (!_prefixColumn.ChosenEntryIsCorrect)
                    {
                        currentInstruction = _instruct18;
                    }
                    if (!_baseColumn.ChosenEntryIsCorrect)
                    {
                        currentInstruction = _instruct20;
                    }
                    if (!_suffixColumn.ChosenEntryIsCorrect)
                    {
                        currentInstruction = _instruct19;
                    }
                    AudioManager.Play(currentInstruction);
                    EnableUserInput(15000);
                    break;
                case 3:
                    if (!_prefixColumn.ChosenEntryIsCorrect)
                    {
                        currentInstruction = _instruct18;
                        currentPromptAudio = _prompts[_wordCount];
                        instructionSequence = InitializeAudioSequence(new IAudio[]
                        {
                            currentInstruction,
                            currentPromptAudio
                        });
                    }
                    if (!_baseColumn.ChosenEntryIsCorrect)
                    {
                        currentInstruction = _instruct20;
                        currentPromptAudio = _prompts[_wordCount];
                        instructionSequence = InitializeAudioSequence(new IAudio[]
                        {
                            currentInstruction,
                            currentPromptAudio
                        });
                    }
                    if (!_suffixColumn.ChosenEntryIsCorrect)
                    {
                        currentInstruction = _instruct19;
                        currentPromptAudio = _prompts[_wordCount];
                        instructionSequence = InitializeAudioSequence(new IAudio[]
                        {
                            currentInstruction,
                            currentPromptAudio
                        });
                    }
                    // Only the prompt plays now; the combined sequence is just stored for replay.
                    AudioManager.Play(currentPromptAudio);
                    AudioManager.SetLastInstruction(instructionSequence);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Two of three parts wrong: plays one hint followed by the word's prompt as an
        /// instruction, then reopens input for the remaining choices.
        /// </summary>
        [State(TwoPartsWrongState)]
        public void TwoPartsWrong_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput(true);
                    _instruct21 = InitializeAudio("AAP_nick_21", AudioType.Voice);
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.PlayInstruction(InitializeAudioSequence(new IAudio[]
                    {
                        _instruct21,
                        _prompts[_wordCount]
                    })));
                    break;
                case 2:
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Every needed part wrong: same flow as TwoPartsWrong_State, with its own hint clip.
        /// </summary>
        [State(AllPartsWrongState)]
        public void AllPartsWrong_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput(true);
                    _instruct22 = InitializeAudio("AAP_nick_22", AudioType.Voice);
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.PlayInstruction(InitializeAudioSequence(new IAudio[]
                    {
                        _instruct22,
                        _prompts[_wordCount]
                    })));
                    break;
                case 2:
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Second miss on a word: switches to guided mode. Wrong choices are cleared, every entry
        /// is disabled and grayed, and FlashNextCorrectPart enables only the correct entry of the
        /// first needed column that is still wrong. Presses then go through the _forcedCorrect
        /// branch of AffixPressed.
        /// </summary>
        [State(SecondIncorrectState)]
        public void SecondIncorrect_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    SecondIncorrectAudioInit();
                    DisableUserInput(true);
                    _imDoneButton.Gray();
                    _forcedCorrect = true;
                    break;
                case 1:
                    // Correct parts stay in the word text; wrong ones are cleared and marked as
                    // tried.
                    RemoveIncorrectWordParts();
                    // Grays and disables everything, including entries just kept as correct.
                    // FlashNextCorrectPart then re-enables the single entry to press next.
                    for (int i = 0; i < _columns.Count; i++)
                    {
                        for (int j = 0; j < _columns[i].AffixList.Count; j++)
                        {
                            _columns[i].AffixList[j].Affix.Disable();
                            _columns[i].AffixList[j].Affix.Gray();
                        }
                    }
                    StateManager.WaitFor(AudioManager.Play(_incorrectSfx));
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.Play(_instruct29));
                    FlashNextCorrectPart();
                    break;
                case 3:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct30));
                    break;
                case 4:
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Loads the guided-mode clips. _instruct31 is loaded again here because IntroAudioInit
        /// loads it only on the tutorial path.
        /// </summary>
        private void SecondIncorrectAudioInit()
        {
            _instruct29 = InitializeAudio("AAP_nick_29", AudioType.Voice);
            _instruct30 = InitializeAudio("AAP_nick_30", AudioType.Voice);
            _instruct31 = InitializeAudio("AAP_nick_31", AudioType.Voice);
        }

        /// <summary>
        /// Runs once per guided pick: it flashes the next missing correct part and waits, or, when
        /// none is left, grades the word again. By then every needed column holds its correct
        /// entry, so CheckAnswer_State takes the correct path.
        /// </summary>
        [State(SecondIncorrectClickMoreState)]
        public void SecondIncorrectClickMore_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    if (FlashNextCorrectPart())
                    {
                        StateManager.WaitFor(AudioManager.PlayInstruction(_instruct31));
                        EnableUserInput(15000);
                    }
                    else
                    {
                        StateManager.GoToState(CheckAnswerState);
                    }
                    return;
                default:
                    StateManager.RepeatInteraction();
                    return;
            }
        }

        /// <summary>
        /// Final sequence. Interaction 0 hides the nav bar and disposes the practice stage, and 1–2
        /// slide the rice screens apart. 3–5 loop over _numberOfActions + 2 animations: counts 0
        /// and _numberOfActions + 1 play the bow, and each count in between plays the action chosen
        /// for word count - 1, or nothing for a wrong icon. With 6 slots that is counts 0 to 7.
        /// Interaction 6 shows the fade screen and, under two replays, the replay button; 7–8 play
        /// the exit prompt and wait for input.
        /// </summary>
        [State(RewardState)]
        public void Reward_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Interval is set to 5000 here; interaction 8 later starts the timer with
                    // 15000.
                    TimeOutManager.ChangeInterval(5000);
                    RewardAudioInit();
                    DisableUserInput(true);
                    NavBar.LegacyShow(false, false);
                    if (_displayIconWrong != null)
                    {
                        _displayIconWrong.Dispose();
                    }
                    for (int i = 0; i < _newWordText.Count; i++)
                    {
                        if (_newWordText[i] != null)
                        {
                            _newWordText[i].Dispose();
                        }
                    }
                    _prefixColumn.Dispose();
                    _baseColumn.Dispose();
                    _suffixColumn.Dispose();
                    _createWordBox.Dispose();
                    _newWordBox.Dispose();
                    _belt.Dispose();
                    _beltActionBar.Dispose();
                    _beltMask.Dispose();
                    _imDoneButton.Dispose();
                    break;
                case 1:
                    // Left door moves off to x = -400 and right door to x = 800, both over 750 ms,
                    // while the state waits on the open sound.
                    _riceScreenLeft.SlideTo(new Point(-400, 0), 750);
                    _riceScreenRight.SlideTo(new Point(800, 0), 750);
                    StateManager.WaitFor(AudioManager.Play(_riceOpenSfx));
                    break;
                case 2:
                    _riceScreenLeft.Dispose();
                    _riceScreenRight.Dispose();
                    StateManager.WaitFor(AudioManager.Play(_instruct33));
                    break;
                case 3:
                    DisableUserInput(true);
                    _replayButton.Visible = false;
                    _fadeScreen.Visible = false;
                    // Count 0 is the opening bow and _numberOfActions + 1 is the closing bow.
                    if (_animationCount == 0 || _animationCount == _numberOfActions + 1)
                    {
                        _currentAnimation = new RewardAnimation
                        {
                            Anim = InitializeAnimation("bow"),
                            IAudio = InitializeAudio("bow", AudioType.SoundEffect)
                        };
                    }
                    else
                    {
                        // Count n uses the action chosen for word n - 1. A 0 entry means that word
                        // had a miss, so no animation plays for it.
                        int chosenActionNumber = _chosenActionNumbers[_animationCount - 1];
                        if (chosenActionNumber != 0)
                        {
                            _currentAnimation = new RewardAnimation
                            {
                                Anim = InitializeAnimation("reward_action_" + chosenActionNumber),
                                IAudio = InitializeAudio("reward_action_" + chosenActionNumber, AudioType.SoundEffect)
                            };
                        }
                        else
                        {
                            _currentAnimation = null;
                        }
                    }
                    break;
                case 4:
                    if (_currentAnimation != null)
                    {
                        // Recolours the animation with the belt's shift, saturation and value
                        // offsets, using fixed limits of 0.8 and 0.9.
                        _currentAnimation.Anim.Effect = new ColorReplacementEffect
                        {
                            LowerLimit = 0.8f, 
                            UpperLimit = 0.9f, 
                            Shift = _beltHueShift, 
                            SaturationOffset = _beltSatOffset, 
                            ValueOffset = _beltValOffset
                        };
                        _currentAnimation.Anim.Location = Point.Origin;
                        // The previous animation is disposed only now, once the next one has been
                        // placed.
                        if (_previousAnimation != null)
                        {
                            _previousAnimation.Anim.Dispose();
                        }
                        StateManager.WaitFor(_currentAnimation.Play(this));
                        return;
                    }
                    break;
                case 5:
                    if (_currentAnimation != null)
                    {
                        _previousAnimation = _currentAnimation;
                    }
                    _animationCount++;
                    // Jumps back to 3 until _animationCount reaches _numberOfActions + 2; after
                    // that, interaction 6 runs next.
                    if (_animationCount < _numberOfActions + 2)
                    {
                        StateManager.GoToInteraction(RepeatAnimationInteraction);
                    }
                    break;
                case 6:
                    if (_currentAnimation != null)
                    {
                        _currentAnimation.Anim.Dispose();
                    }
                    _previousAnimation = null;
                    _fadeScreen.Visible = true;
                    // The replay button is offered for up to two replays; after that only the exit
                    // remains.
                    if (_replayCount < 2)
                    {
                        _replayButton.Visible = true;
                        _replayButton.Enable();
                    }
                    NavBar.EnableButton(NavBarButton.COMPLETE_EXIT, false);
                    break;
                case 7:
                    NavBar.LegacyShow(false, false);
                    IAudio currentAudio = _instruct35;
                    StateManager.WaitFor(AudioManager.PlayInstruction(currentAudio));
                    break;
                case 8:
                    UserInput.Enable();
                    TimeOutManager.Start(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        private void RewardAudioInit()
        {
            _instruct33 = InitializeAudio("AAP_nick_33", AudioType.Voice);
            _instruct34 = InitializeAudio("AAP_nick_34", AudioType.Voice);
            _instruct35 = InitializeAudio("AAP_nick_35", AudioType.Voice);
        }

        /// <summary>
        /// Ties visuals to specific clips by reference. The splash screen covers the stage while
        /// the short transition plays, and the done, replay and exit buttons flash only while their
        /// own instruction plays.
        /// </summary>
        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            if (e.Audio == _affixActionTransShrt)
            {
                _splashScreen.ZIndex = 50;
                _splashScreen.Location = Point.Origin;
                _splashScreen.Visible = true;
            }
            if (e.Audio == _instruct16)
            {
                _imDoneButton.StartFlashing();
            }
            if (e.Audio == _instruct34)
            {
                _replayButton.StartFlashing();
            }
            if (e.Audio == _instruct35)
            {
                NavBar.StartFlashing(NavBarButton.COMPLETE_EXIT);
            }
        }

        /// <summary>
        /// Counterpart of AudioManager_AudioStarted: each flash started there stops here when the
        /// same clip ends, and the splash screen is disposed and its field cleared.
        /// </summary>
        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            if (e.Audio == _affixActionTransShrt)
            {
                _splashScreen.Dispose();
                _splashScreen = null;
            }
            if (e.Audio == _instruct16)
            {
                _imDoneButton.StopFlashing();
            }
            if (e.Audio == _instruct34)
            {
                _replayButton.StopFlashing();
            }
            if (e.Audio == _instruct35)
            {
                NavBar.StopFlashing(NavBarButton.COMPLETE_EXIT);
            }
        }

        /// <summary>
        /// Disables and grays every entry and the column graphic, leaving the entries' AlreadyTried
        /// flags as they are.
        /// </summary>
        private void GrayColumn(Column column)
        {
            for (int i = 0; i < column.AffixList.Count; i++)
            {
                column.AffixList[i].Affix.Disable();
                column.AffixList[i].Affix.Gray();
            }
            column.ColumnGraphic.Gray();
        }

        /// <summary>
        /// Re-enables only entries not yet tried, so choices removed by RemoveIncorrectWordParts
        /// stay gray and cannot be pressed.
        /// </summary>
        private void UngrayColumn(Column column)
        {
            for (int i = 0; i < column.AffixList.Count; i++)
            {
                if (!column.AffixList[i].AlreadyTried)
                {
                    column.AffixList[i].Affix.SetColor(Colors.Black);
                    column.AffixList[i].Affix.Enable();
                    column.AffixList[i].Affix.Ungray();
                }
            }
            column.ColumnGraphic.Ungray();
        }

        /// <summary>
        /// Clears wrong choices after a miss. A column whose choice matches is marked correct and
        /// all its entries are locked. Otherwise _wrongParts is incremented, the chosen entry is
        /// grayed, disabled and marked tried, and the choice is cleared. The word text is rebuilt
        /// from the correct parts, joined without spaces.
        /// </summary>
        private void RemoveIncorrectWordParts()
        {
            _createWordText.SetText("");
            string text = "";
            for (int i = 0; i < _columns.Count; i++)
            {
                if (_columns[i].ChosenEntry == _columns[i].CorrectEntry)
                {
                    text += _columns[i].CorrectEntry;
                    _columns[i].ChosenEntryIsCorrect = true;
                    for (int j = 0; j < _columns[i].AffixList.Count; j++)
                    {
                        _columns[i].AffixList[j].Affix.Gray();
                        _columns[i].AffixList[j].Affix.Disable();
                    }
                }
                else
                {
                    _wrongParts++;
                    for (int k = 0; k < _columns[i].AffixList.Count; k++)
                    {
                        if (_columns[i].AffixList[k].Affix.GetText() == _columns[i].ChosenEntry)
                        {
                            _columns[i].AffixList[k].Affix.Gray();
                            _columns[i].AffixList[k].Affix.Disable();
                            _columns[i].AffixList[k].AlreadyTried = true;
                        }
                    }
                    _columns[i].ChosenEntry = "";
                }
            }
            _createWordText.SetText(text);
        }

        /// <summary>
        /// This walks columns in prefix, root, suffix order and flashes the correct entry of the
        /// first needed column not yet correct, enabled and ungrayed so it can be pressed. It
        /// returns false when none is left, and callers treat that as "the word is complete".
        /// </summary>
        private bool FlashNextCorrectPart()
        {
            bool result = false;
            for (int i = 0; i < _columns.Count; i++)
            {
                if (_columns[i].NeedsThisColumn && !_columns[i].ChosenEntryIsCorrect)
                {
                    for (int j = 0; j < _columns[i].AffixList.Count; j++)
                    {
                        if (_columns[i].AffixList[j].Affix.GetText() == _columns[i].CorrectEntry)
                        {
                            _columns[i].AffixList[j].Affix.Enable(true);
                            _columns[i].AffixList[j].Affix.StartFlashing();
                            _columns[i].ColumnGraphic.Highlight();
                            result = true;
                            break;
                        }
                    }
                    // Only the first needed wrong column is flashed per call. The next call moves
                    // on once AffixPressed sets that column's ChosenEntryIsCorrect.
                    if (result)
                    {
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Four datasets per belt: 1–4 give White, 5–8 Yellow, and so on up to 21–24 for Black.
        /// </summary>
        private Belt CalculateBeltRank()
        {
            return (Belt)((DataSet - 1) / 4);
        }

        /// <summary>
        /// One answer column: its graphic, its entries, the current choice, the correct answer, and
        /// per-word flags set during grading.
        /// </summary>
        protected class Column
        {
            public IGraphic ColumnGraphic { get; set; }
            public List<ColumnEntry> AffixList { get; set; }
            public string ChosenEntry { get; set; }
            public string CorrectEntry { get; set; }
            public bool NeedsThisColumn { get; set; }
            public bool ChosenEntryIsCorrect { get; set; }

            /// <summary>
            /// Disposes the graphic and every entry's text, then drops both references, so a second
            /// call does nothing.
            /// </summary>
            public void Dispose()
            {
                if (ColumnGraphic != null)
                {
                    ColumnGraphic.Dispose();
                    ColumnGraphic = null;
                }
                if (AffixList != null)
                {
                    for (int i = 0; i < AffixList.Count; i++)
                    {
                        if (AffixList[i] != null && AffixList[i].Affix != null)
                        {
                            AffixList[i].Affix.Dispose();
                        }
                    }
                    AffixList.Clear();
                    AffixList = null;
                }
            }
        }

        /// <summary>
        /// AlreadyTried marks an entry rejected on a first miss; it stays gray until
        /// SetupAndEnableText clears it for the next question.
        /// </summary>
        protected class ColumnEntry
        {
            public IText Affix { get; set; }
            public bool AlreadyTried { get; set; }
        }

        /// <summary>
        /// Pairs a reward animation with its sound. Play starts the sound without waiting, rewinds
        /// the animation and returns the animation's wait event, so the caller waits on the
        /// animation rather than the sound.
        /// </summary>
        private class RewardAnimation
        {
            private IAnimation _anim;

            public IAnimation Anim
            {
                get
                {
                    return _anim;
                }
                set
                {
                    _anim = value;
                }
            }

            /// <summary>
            /// Can be set from outside but only Play reads it.
            /// </summary>
            public IAudio IAudio { private get; set; }

            public WaitEvent Play(Activity activity)
            {
                activity.AudioManager.Play(IAudio);
                Anim.Seek(0, true);
                return Anim.Play();
            }
        }

        /// <summary>
        /// Column kind chosen in AddTextSprites from the column's media name.
        /// </summary>
        private enum WordPart
        {
            Prefix,
            Root,
            Suffix
        }
    }
}
