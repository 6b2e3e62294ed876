/*
 * Runs a vocabulary lesson as a state machine over the rows of _tronData, where _wordNum picks the
 * current word. For each word it shows and voices the word, then lets the learner move by title
 * buttons among a definition view, a four-tile matching game and a two-sentence cloze task. Each
 * [State] method switches on StateManager.Interaction, and button, drag and audio handlers jump
 * between states with GoToState. Fields such as _returnState, _previousState,
 * _canReceiveBoosterBits and the matching flags carry context across those jumps. A correct
 * sentence leads to MoreWords, which advances _wordNum and restarts the intro at interaction 3
 * until GameOver.
 */
#region

using System.Collections.Generic;
using System.Linq;
using SelvoVel.Extensions;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Sprites;
using ValneRex.Static;

#endregion

namespace SelvoVel.WordATron
{
    /// <summary>
    /// All behaviour lives in the [State]-tagged methods, and Init is empty. Assets and handlers
    /// are created in IntroVideo interactions 0 to 2. Every later word re-enters the intro at
    /// interaction 3, so in the code shown those first setup steps run once per activity.
    /// </summary>
    [ProductFeature(Product.CarinaRedWagon)]
    [ActivityVisibility(ReleaseLevel.Internal, ReleaseVisibility.PublicCandidate)]
    public class WordATron : Activity
    {
        #region 

        /// <summary>
        /// State numbers used by the [State] attributes and by GoToState. The values 5 and 15 are
        /// not assigned to any state here. A new state needs a number distinct from all of these.
        /// </summary>
        protected const int IntroVideoStateIndex = 1;
        protected const int DefineWordOrPhraseStateIndex = 2;
        protected const int DefinitionTranslationStateIndex = 3;
        protected const int PutWordInSentenceStateIndex = 4;

        protected const int PutWordInSentenceCorrectStateIndex = 6;
        protected const int PutWordInSentenceIncorrectStateIndex = 7;

        /// <summary>
        /// Matching-game states. Setup builds the tiles and MatchingGame prompts the learner. The
        /// tile drop handler in SetupNextMatchingTiles then picks FirstCorrect or Done, or
        /// FirstIncorrect or SecondIncorrect, from the per-word counters.
        /// </summary>
        protected const int MatchingGameSetupStateIndex = 8;
        protected const int MatchingGameStateIndex = 9;
        protected const int MatchingGameFirstIncorrectStateIndex = 10;
        protected const int MatchingGameSecondIncorrectStateIndex = 11;
        protected const int MatchingGameFirstCorrectStateIndex = 12;
        protected const int MatchingGameDoneStateIndex = 13;
        protected const int MatchingGameShowoffStateIndex = 14;

        /// <summary>
        /// MoreWords closes out a word and GameOver closes out the activity. DefinitionShowoff and
        /// WordTranslation, like DefinitionTranslation, are side trips entered from the title and
        /// translate buttons.
        /// </summary>
        protected const int MoreWordsStateIndex = 16;
        protected const int GameOverStateIndex = 17;
        protected const int DefinitionShowoffStateIndex = 18;
        protected const int WordTranslationStateIndex = 19;

        #endregion

        #region 

        /// <summary>
        /// Horizontal inset for definition and sentence text. The text starts SentenceOffset to the
        /// right of its highlight box and is 2 × SentenceOffset narrower. For example, a 500-wide
        /// box with the default 45 gives text 410 wide, starting 45 in. Derived classes may
        /// override this value.
        /// </summary>
        protected virtual int SentenceOffset
        {
            get { return 45; }
        }
        #endregion

        #region Test Accessors

        /// <summary>
        /// Protected read-only getters over private buttons, texts, tiles and per-word counters,
        /// with no logic of their own. The button and text getters return null until IntroVideo and
        /// the later states assign those fields. The list getters return the live lists.
        /// </summary>
        protected IButtonSprite test_definitionTitleOnBtn
        {
            get { return _definitionTitleOnBtn; }
        }

        protected IButtonSprite test_matchingTitleOnBtn
        {
            get { return _matchingTitleOnBtn; }
        }

        protected IButtonSprite test_sentenceTitleOnBtn
        {
            get { return _sentenceTitleOnBtn; }
        }

        protected IButtonSprite test_definitionTitleActiveBtn
        {
            get { return _definitionTitleActiveBtn; }
        }

        protected IButtonSprite test_matchingTitleActiveBtn
        {
            get { return _matchingTitleActiveBtn; }
        }

        protected IButtonSprite test_sentenceTitleActiveBtn
        {
            get { return _sentenceTitleActiveBtn; }
        }

        protected IButtonSprite test_wordTransBtn
        {
            get { return _wordTransBtn; }
        }

        protected IButtonSprite test_defTransBtn
        {
            get { return _defTransBtn; }
        }

        protected IText test_targetWordText
        {
            get { return _targetWordText; }
        }

        protected IText test_definitionText
        {
            get { return _definitionText; }
        }

        protected List<IText> test_clozeSentenceTexts
        {
            get { return _clozeSentenceTexts; }
        }

        /// <summary>
        /// Once PutWordInSentence interaction 2 has run, _incorrectLocation is whichever of 0 and 1
        /// _correctLocation is not.
        /// </summary>
        protected int test_correctLocation
        {
            get { return _correctLocation; }
        }

        protected int test_incorrectLocation
        {
            get { return _incorrectLocation; }
        }

        /// <summary>
        /// Per-word matching counters. They are reset at the end of SetupNextMatchingTiles and
        /// raised only by the tile drop handler.
        /// </summary>
        protected int test_numCorrectThisWord
        {
            get { return _numCorrectThisWord; }
        }

        protected int test_numIncorrectThisWord
        {
            get { return _numIncorrectThisWord; }
        }

        protected IGraphic test_correctTileHi1
        {
            get { return _correctTileHi1; }
        }

        protected IGraphic test_correctTileHi2
        {
            get { return _correctTileHi2; }
        }

        protected List<IGraphic> test_matchingTiles
        {
            get { return _matchingTiles; }
        }

        #endregion

        #region 
        /// <summary>
        /// Most states write _previousState at interaction 0. The showoff and translation states do
        /// not, so while they run it still names the state the learner came from. The clip 6
        /// branches of AudioManager_AudioStarted and AudioManager_AudioStopped read it to decide
        /// which title button to flash.
        /// </summary>
        private int _previousState = IntroVideoStateIndex;

        /// <summary>
        /// Fixed screen positions used for layout. Several sprites share a spot: the word highlight
        /// and the target word both sit at (63, 27), and the definition highlight, icon-side
        /// highlight and first sentence highlight all sit at (53, 260).
        /// </summary>
        private readonly Point DoorOpenAnimLocation = new Point(6, 218);
        private readonly Point DoorCloseAnimLocation = new Point(6, 219);
        private readonly Point WordHighlightLocation = new Point(63, 27);
        private readonly Point BoxLocation = new Point(17, 230);
        private readonly Point BoxHighlightLocation = new Point(53, 260);
        private readonly Point MatchingBoxLocation = new Point(18, 225);
        private readonly Point IconBox_DefHighlightLocation = new Point(257, 260);
        private readonly Point IconBox_IconHighlightLocation = new Point(53, 260);
        private readonly Point SentenceBox1HighlightLocation = new Point(53, 260);
        private readonly Point SentenceBox2HighlightLocation = new Point(53, 401);
        private readonly Point TargetWordLocation = new Point(63, 27);
        /// <summary>
        /// Four home positions for the matching tiles. SetupNextMatchingTiles shuffles copies of
        /// them into _locations, so the correct tiles are not always in the same spots.
        /// </summary>
        private readonly Point MatchingTileLocation1 = new Point(44, 260);
        private readonly Point MatchingTileLocation2 = new Point(44, 408);
        private readonly Point MatchingTileLocation3 = new Point(267, 260);
        private readonly Point MatchingTileLocation4 = new Point(267, 408);
        /// <summary>
        /// Drop slots for the two correct tiles. A tile dropped on a slot snaps to
        /// CorrectTileLocationN. The slot highlight at CorrectTileHiLocationN sits 9 up and 9 left
        /// of that spot, and the drop test checks collision against that highlight sprite.
        /// </summary>
        private readonly Point CorrectTileLocation1 = new Point(532, 259);
        private readonly Point CorrectTileHiLocation1 = new Point(523, 250);
        private readonly Point CorrectTileLocation2 = new Point(532, 407);
        private readonly Point CorrectTileHiLocation2 = new Point(523, 398);
        /// <summary>
        /// Translate button positions. The definition translate button moves to the WithIcon spot
        /// when the definition shows a picture.
        /// </summary>
        private readonly Point TranslateTargetLocation = new Point(681, 79);
        private readonly Point TranslateDefinitionLocation = new Point(381, 479);
        private readonly Point TranslateDefinitionWithIconLocation = new Point(483, 481);
        /// <summary>
        /// Shuffled copy of the four tile positions. Entry i is where tile i starts and where it
        /// returns after a miss or a wrong answer.
        /// </summary>
        private Point[] _locations;
        /// <summary>
        /// One row per word from the data provider. Columns are addressed by the TargetType through
        /// Distractor2Audio constants. _tronData.Length is the word count that MoreWords checks.
        /// </summary>
        private string[][] _tronData;
        /// <summary>
        /// TargetType column of the current row, set in CreateTargetWord. It is appended to the
        /// clip-1 name in the intro. Lowercased and compared with "word", it also chooses between
        /// clips 26 and 27 in the sentence task.
        /// </summary>
        private string _phraseOrWord;
        private IVideo _introAnimation;
        private IAnimation _rewardAnimation;
        private IAnimation _doorOpenAnimation;
        private IAnimation _doorCloseAnimation;
        /// <summary>
        /// Zero-based row index. It is advanced only in MoreWords interaction 5. A value of 0 gates
        /// the prompts that play for the first word only.
        /// </summary>
        private int _wordNum;
        /// <summary>
        /// Where a side trip resumes. The translate button handlers and the definition title
        /// handler set these, and the translation states read them to return.
        /// </summary>
        private int _returnState;
        private int _returnInteraction;
        private int _correctLocation;
        private int _incorrectLocation;
        private int _numCorrectThisWord;
        private int _numIncorrectThisWord;
        /// <summary>
        /// Which cloze sentence, 0 or 1, was last started; it is -1 after PutWordInSentence
        /// interaction 0. The drag and press handlers compare against it so a sentence is not
        /// restarted while audio is still running. The cue-point handler uses it as a list index.
        /// </summary>
        private int _indexSentencePlaying;
        /// <summary>
        /// True when the current row has a definition picture. It decides which definition box,
        /// text layout and translate-button position are used, and whether the show and hide
        /// helpers touch _icon.
        /// </summary>
        private bool _useIconBox;
        /// <summary>
        /// Set by the matching title handler. It is true only when MatchingGame is re-entered after
        /// setup, because MatchingGameSetup already plays the door-close animation itself.
        /// </summary>
        private bool _playDoorCloseAnimation;
        /// <summary>
        /// These two flags route the matching title button to setup, to the running game, or to the
        /// showoff. MoreWords clears both for the next word.
        /// </summary>
        private bool _hasStartedMatchingGame;
        private bool _matchingGameDone;
        /// <summary>
        /// Cleared by any wrong answer, and reset to true at the start of the sentence task and of
        /// matching setup. The award states give a green booster bit while it is true and a gray
        /// one otherwise.
        /// </summary>
        private bool _canReceiveBoosterBits = true;

        /// <summary>
        /// Interaction the intro jumps to once the word has been presented. The word-translate
        /// handler also returns here when pressed during the earlier intro steps.
        /// </summary>
        private const int IntroClickHereInteraction = 100;
        private const int BoxZIndex = 10;
        private const int TileZIndex = 11;
        private const int SentenceZIndex = 10;
        private const int DefinitionIconZIndex = 10;
        private const int DoorAnimationZIndex = 15;
        private const int BackgroundZindex = 20;
        private const int ButtonZIndex = 30;
        private const int ButtonOnZIndex = 40;
        private const int TargetWordHiZIndex = 50;
        private const int TargetWordZIndex = 60;
        /// <summary>
        /// Must match the 47 passed in CreateTargetWord. The drop handler restores this size after
        /// dragging has shrunk the word to the sentence font.
        /// </summary>
        private const int TargetWordFontSize = 47;
        /// <summary>
        /// Padding for text items. A text item is the tile width minus 7 minus 20, and the tile
        /// height minus 9, placed 10 in from the tile's left edge. For example, a 200×140 tile
        /// gives a 173×131 text box.
        /// </summary>
        private const int MatchingTileWidthOffset = 7;
        private const int MatchingTileHeightOffset = 9;

        /// <summary>
        /// Column indices into a _tronData row; column 0 is not read here. A row must reach index
        /// 21, because the text matching path reads Distractor2Audio.
        /// </summary>
        private const int TargetType = 1;
        private const int TargetWord = 2;
        private const int TargetWordAudio = 3;
        private const int TargetWordTranslatedAudio = 4;
        private const int Definition = 5;
        private const int DefinitionAudio = 6;
        private const int DefinitionTranslatedAudio = 7;
        private const int DefinitionPicture = 8;
        private const int CorrectSentence = 9;
        private const int CorrectSentenceAudio = 10;
        private const int IncorrectSentence = 11;
        private const int IncorrectSentenceAudio = 12;
        private const int MatchingGamePromptAudio = 13;
        /// <summary>
        /// Each matching item has a text-or-illustration column and an audio column. When the
        /// Correct1 audio column holds "n/a", CreateNextMatchingTiles treats all four items as
        /// pictures.
        /// </summary>
        private const int Correct1TextOrIllustration = 14;
        private const int Correct1Audio = 15;
        private const int Correct2TextOrIllustration = 16;
        private const int Correct2Audio = 17;
        private const int Distractor1TextOrIllustration = 18;
        private const int Distractor1Audio = 19;
        private const int Distractor2TextOrIllustration = 20;
        private const int Distractor2Audio = 21;
        private const int GraphicBorderSize = 30;
        /// <summary>
        /// Offset of each tile's highlight up and to the left of the tile. For example, a tile at
        /// (44, 260) gets its highlight at (34, 250).
        /// </summary>
        private const int TileBorder = 10;

        /// <summary>
        /// Instructional clips, indexed by the number that ends their asset name ("clip N" below).
        /// Only 2–8, 10–13, 15–21 and 26–28 are loaded, so every other index stays null and must
        /// not be passed to AudioManager.
        /// </summary>
        private IAudio[] _instructionalAudio;
        private IAudio _intoTheCorrectSentence;
        private IAudio _congratsMusic;
        private IAudio _congratsExclamation;
        private IAudio _tronBellSfx;
        private IAudio _happyTronSfx;
        /// <summary>
        /// The matching prompt clip currently in use. The AudioStarted and AudioStopped overrides
        /// compare incoming clips with it, to light the enabled tiles while the prompt is speaking.
        /// </summary>
        private IAudio _audioToPlay;
        /// <summary>
        /// The next narration clip. Most states create it in one interaction and play it in a later
        /// one, so each play uses whatever the preceding step assigned.
        /// </summary>
        private IAudio _audioToDownload;
        private IAudio _doorOpenSfx;
        private IAudio _doorCloseSfx;
        private IGraphic _background;
        private IGraphic _wordHighlight;
        private IGraphic _definitionBox;
        private IGraphic _definitionBoxHi;
        private IGraphic _definitionIconBox;
        private IGraphic _definitionIconBox_DefHi;
        private IGraphic _definitionIconBox_IconHi;
        private IGraphic _icon;
        private IGraphic _sentenceBox;
        private IGraphic _sentenceBoxHighlight1;
        private IGraphic _sentenceBoxHighlight2;
        private IGraphic _matchingBox;
        private IGraphic _correctTileHi1;
        private IGraphic _correctTileHi2;
        private IGraphic _definitionTitleHi;
        private IButtonSprite _definitionTitleOnBtn;
        private IButtonSprite _matchingTitleOnBtn;
        private IButtonSprite _sentenceTitleOnBtn;
        private IButtonSprite _wordTransBtn;
        private IButtonSprite _defTransBtn;
        private IButtonSprite _definitionTitleActiveBtn;
        private IButtonSprite _matchingTitleActiveBtn;
        private IButtonSprite _sentenceTitleActiveBtn;
        private IText _targetWordText;
        private IText _definitionText;
        private string _completeText;
        private bool _enableUserInput;

        /// <summary>
        /// Item columns in tile order. Tiles 0 and 1 get the correct items and are flagged
        /// isCorrect (i &lt; 2), while tiles 2 and 3 get the distractors. Only the shuffled
        /// positions hide which is which.
        /// </summary>
        private readonly int[] _itemTypes = {
            Correct1TextOrIllustration, Correct2TextOrIllustration, Distractor1TextOrIllustration, Distractor2TextOrIllustration
        };

        /// <summary>
        /// Maps a lowercase cue word to how many times it has been reached in the current sentence
        /// playback. Repeated words therefore highlight their nth occurrence. The map is cleared
        /// whenever a sentence clip starts.
        /// </summary>
        private readonly Dictionary<string, int> _wordInstances = new Dictionary<string, int>();
        private readonly List<IAudio> _sentenceAudio = new List<IAudio>();
        /// <summary>
        /// The five matching lists are parallel: entry i of each belongs to the same tile.
        /// CreateNextMatchingTiles fills all five with four entries in one loop, and its disposal
        /// loop relies on that by using _matchingTiles.Count for every list.
        /// </summary>
        private readonly List<IGraphic> _matchingTiles = new List<IGraphic>();
        private readonly List<IGraphic> _matchingTilesHi = new List<IGraphic>();
        private readonly List<IGraphic> _matchingTilesDim = new List<IGraphic>();
        private readonly List<ISprite> _matchingItems = new List<ISprite>();
        private readonly List<ISprite> _matchingItemsDim = new List<ISprite>();
        private readonly List<IText> _clozeSentenceTexts = new List<IText>();
        /// <summary>
        /// Whether the current word's matching items are text with audio (true) or pictures
        /// (false). Set per word in CreateNextMatchingTiles.
        /// </summary>
        private bool _itemsAreText;

        /// <summary>
        /// Wraps the base DynamicDataProvider. It supplies the word rows that IntroVideo loads with
        /// DataSet.
        /// </summary>
        private readonly WordATronDataProvider _dynamicDataProvider;

        #endregion

        public WordATron(ActivityDependencies dependencies) : base(dependencies)
        {
            _dynamicDataProvider = new WordATronDataProvider(DynamicDataProvider);
        }
        /// <summary>
        /// Left empty. All setup happens in the first IntroVideo interactions instead.
        /// </summary>
        protected override void Init()
        {
        }

        #region State: IntroVideo

        /// <summary>
        /// Presents one word. On the first visit, interactions 0–2 load assets, play the intro
        /// video and lay out the screen; later words re-enter at 3 from MoreWords. Steps 3–12 build
        /// and voice the word, 13–15 offer the word translate button, and 100–102 prompt for the
        /// definition button. The default case repeats the current interaction instead of
        /// advancing, so the state parks there until a handler moves it.
        /// </summary>
        [State(IntroVideoStateIndex)]
        public void IntroVideo()
        {
            switch (StateManager.Interaction)
            {
                #region Interaction: 0

                case 0:

                    #region Load all data.

                    _previousState = IntroVideoStateIndex;

                    // Loads every word row for the dataset up front. Later steps index the result
                    // by _wordNum without bounds checks, so an empty result throws
                    // IndexOutOfRangeException at the first row read.
                    _tronData = _dynamicDataProvider.GetWordATronDatasetData(DataSet);

                    //Menu
                    _background = InitializeGraphic("dsv_background");
                    // Both sentence highlights and both slot highlights are separate sprites made
                    // from the same asset name, so each one can be placed and shown on its own.
                    _matchingBox = InitializeGraphic("dsv_match_box");
                    _sentenceBox = InitializeGraphic("dsv_sentence_box");
                    _sentenceBoxHighlight1 = InitializeGraphic("dsv_sentence_box_hi");
                    _sentenceBoxHighlight2 = InitializeGraphic("dsv_sentence_box_hi");
                    _wordHighlight = InitializeGraphic("dsv_word_hi");
                    _definitionBox = InitializeGraphic("dsv_definition_box");
                    _definitionBoxHi = InitializeGraphic("dsv_definition_box_hi");
                    _definitionIconBox = InitializeGraphic("dsv_definition_icon_box");
                    _definitionIconBox_DefHi = InitializeGraphic("dsv_definition_icon_box_defhi");
                    _definitionIconBox_IconHi = InitializeGraphic("dsv_definition_icon_box_iconhi");
                    _correctTileHi1 = InitializeGraphic("dsv_matching_tile_hi");
                    _correctTileHi2 = InitializeGraphic("dsv_matching_tile_hi");
                    _definitionTitleOnBtn = InitializeButtonSprite("dsv_title_definition_on");
                    _definitionTitleActiveBtn = InitializeButtonSprite("dsv_title_definition_active", "dsv_title_definition_hi");
                    _matchingTitleOnBtn = InitializeButtonSprite("dsv_title_matching_on");
                    _matchingTitleActiveBtn = InitializeButtonSprite("dsv_title_matching_active", "dsv_title_matching_hi");
                    _sentenceTitleOnBtn = InitializeButtonSprite("dsv_title_sentence_on");
                    _sentenceTitleActiveBtn = InitializeButtonSprite("dsv_title_sentence_active", "dsv_title_sentence_hi");
                    _wordTransBtn = InitializeButtonSprite("dsv_trans", "dsv_trans_hi", "dsv_trans_pressed");
                    _defTransBtn = InitializeButtonSprite("dsv_transdef", "dsv_transdef_hi", "dsv_transdef_pressed");
                    _definitionTitleHi = InitializeGraphic("dsv_title_hi");

                    //Animations
                    _introAnimation = InitializeVideo("DSV_intro_animation");
                    _doorOpenAnimation = InitializeAnimation("DSV_door_open");
                    _doorCloseAnimation = InitializeAnimation("DSV_door_close");

                    //Audio
                    _instructionalAudio = new IAudio[29];
                    // Fills the clip slots by number. Together, these three loops and the three
                    // single loads cover 2–8, 10–13, 15–21 and 26–28. The third loop uses
                    // Distractor2Audio only as its upper bound of 21.
                    for (var i = 2; i <= 8; i++)
                    {
                        _instructionalAudio[i] = InitializeAudio("DSV_Alex_" + i);
                    }

                    for (var i = 10; i <= 13; i++)
                    {
                        _instructionalAudio[i] = InitializeAudio("DSV_Alex_" + i);
                    }

                    for (var i = 15; i <= Distractor2Audio; i++)
                    {
                        _instructionalAudio[i] = InitializeAudio("DSV_Alex_" + i);
                    }

                    _instructionalAudio[26] = InitializeAudio("DSV_Alex_26");
                    _instructionalAudio[27] = InitializeAudio("DSV_Alex_27");
                    _instructionalAudio[28] = InitializeAudio("DSV_Alex_28");

                    // Clip 26b has its own field because it follows clip 26 or 27 in the sentence
                    // prompt. Its start and stop handlers toggle both sentence highlights.
                    _intoTheCorrectSentence = InitializeAudio("DSV_Alex_26b");
                    _doorOpenSfx = InitializeAudio("DSV_door_open_sfx", AudioType.Sfx);
                    _doorCloseSfx = InitializeAudio("DSV_door_close_sfx", AudioType.Sfx);
                    _tronBellSfx = InitializeAudio("tronBellSFX", AudioType.Sfx);
                    _happyTronSfx = InitializeAudio("happyTron", AudioType.Sfx);

                    //Delegates
                    _wordTransBtn.PressBegan += (sender, args) => _wordTransBtn.Highlight();

                    // Saves a return point, then goes to WordTranslation. During the intro before
                    // interaction 100, it returns to 100 with input left disabled, so the
                    // remaining intro steps are skipped. Anywhere else it returns to the current
                    // interaction and asks for input to be re-enabled.
                    _wordTransBtn.Pressed += (s, e) =>
                    {
                        if (StateManager.State == WordTranslationStateIndex)
                        {
                            // Don't repeat.
                            return;
                        }

                        _returnState = StateManager.State;
                        if (StateManager.State == IntroVideoStateIndex && StateManager.Interaction < IntroClickHereInteraction)
                        {
                            _enableUserInput = false;
                            _returnInteraction = IntroClickHereInteraction;
                        }
                        else
                        {
                            _returnInteraction = StateManager.Interaction;
                            _enableUserInput = true;
                        }
                        StateManager.GoToState(WordTranslationStateIndex);
                    };

                    _wordTransBtn.PressEnded += (sender, args) => _wordTransBtn.Unhighlight();

                    _defTransBtn.PressBegan += (sender, args) => _defTransBtn.Highlight();
                    // Always saves the current state and interaction and asks for input to be
                    // re-enabled on return. A press while DefinitionTranslation is already running
                    // is ignored.
                    _defTransBtn.Pressed += (s, e) =>
                    {
                        if (StateManager.State == DefinitionTranslationStateIndex)
                        {
                            // Don't repeat.
                            return;
                        }

                        _returnState = StateManager.State;
                        _returnInteraction = StateManager.Interaction;
                        _enableUserInput = true;
                        StateManager.GoToState(DefinitionTranslationStateIndex);
                    };
                    _defTransBtn.PressEnded += (sender, args) => _defTransBtn.Unhighlight();


                    #endregion

                    break;
                #endregion

                #region Interaction: 1

                // Plays the intro video full-frame at 800×600 from the origin. Both definition box
                // variants get _definitionBoxHi as their highlight sprite.
                case 1:
                    _introAnimation.Location = new Point();
                    _introAnimation.Resize(800, 600);

                    StateManager.WaitFor(_introAnimation.Play());

                    _definitionBox.HighlightSprite = _definitionBoxHi;
                    _definitionIconBox.HighlightSprite = _definitionBoxHi;
                    _matchingBox.Visible = false;
                    _sentenceBox.Visible = false;
                    // The clip 28 handlers light the empty drop slots while it plays. They are
                    // subscribed here once, because interaction 1 is not revisited in the code
                    // shown.
                    _instructionalAudio[28].Started += OnDragAudioStarted;
                    _instructionalAudio[28].Stopped += OnDragAudioStopped;

                    break;
                #endregion

                #region Interaction: 2

                case 2:
                    //Hide Animation
                    if (_introAnimation != null)
                    {
                        // The video is disposed and nulled, so any later pass through this case
                        // skips it.
                        _introAnimation.Dispose();
                        _introAnimation = null;
                    }

                    //Menu
                    _background.Location = new Point();
                    _wordHighlight.Location = WordHighlightLocation;
                    _definitionBox.Location = BoxLocation;
                    _definitionBox.ZIndex = BoxZIndex;
                    _definitionBoxHi.Location = BoxHighlightLocation;
                    _definitionBox.Visible = true;
                    _definitionIconBox.Location = BoxLocation;
                    _definitionIconBox_DefHi.Location = IconBox_DefHighlightLocation;
                    _definitionIconBox_IconHi.Location = IconBox_IconHighlightLocation;
                    _definitionIconBox.Visible = false;
                    _definitionIconBox_DefHi.Visible = false;
                    _definitionIconBox_IconHi.Visible = false;
                    _sentenceBox.Location = BoxLocation;
                    _sentenceBoxHighlight1.Location = SentenceBox1HighlightLocation;
                    _sentenceBoxHighlight2.Location = SentenceBox2HighlightLocation;
                    _sentenceBoxHighlight1.Visible = false;
                    _sentenceBoxHighlight2.Visible = false;
                    _matchingBox.Location = MatchingBoxLocation;

                    // Each section title has an On image and an Active button at nearly the same
                    // spot. The Show*Button helpers keep only one of each pair visible.
                    _definitionTitleOnBtn.Location = new Point(71.5, 170);
                    _definitionTitleHi.Location = new Point(71.5, 170);
                    _definitionTitleActiveBtn.Location = new Point(72, 171);

                    _matchingTitleOnBtn.Location = new Point(295.5, 170);
                    _matchingTitleActiveBtn.Location = new Point(296, 171);

                    _sentenceTitleOnBtn.Location = new Point(518.5, 170);
                    _sentenceTitleActiveBtn.Location = new Point(518, 171);

                    _wordTransBtn.Location = TranslateTargetLocation;

                    //Animations
                    _doorOpenAnimation.Location = DoorOpenAnimLocation;
                    _doorCloseAnimation.Location = DoorCloseAnimLocation;
                    _correctTileHi1.Location = CorrectTileHiLocation1;
                    _correctTileHi2.Location = CorrectTileHiLocation2;

                    //ZIndices
                    _background.ZIndex = BackgroundZindex;
                    _definitionTitleOnBtn.ZIndex = ButtonOnZIndex;
                    _definitionTitleHi.ZIndex = ButtonOnZIndex;
                    _definitionTitleActiveBtn.ZIndex = ButtonZIndex;
                    _matchingTitleOnBtn.ZIndex = ButtonOnZIndex;
                    _matchingTitleActiveBtn.ZIndex = ButtonZIndex;
                    _sentenceTitleOnBtn.ZIndex = ButtonOnZIndex;
                    _sentenceTitleActiveBtn.ZIndex = ButtonZIndex;
                    _wordTransBtn.ZIndex = TargetWordHiZIndex;
                    _defTransBtn.ZIndex = 14;
                    _wordHighlight.ZIndex = TargetWordHiZIndex;
                    _definitionIconBox.ZIndex = BoxZIndex;
                    _sentenceBox.ZIndex = BoxZIndex;
                    _matchingBox.ZIndex = BoxZIndex;
                    _correctTileHi1.ZIndex = TileZIndex;
                    _correctTileHi2.ZIndex = TileZIndex;
                    _doorOpenAnimation.ZIndex = DoorAnimationZIndex;
                    _doorCloseAnimation.ZIndex = DoorAnimationZIndex;
                    _sentenceBoxHighlight1.ZIndex = SentenceZIndex;
                    _sentenceBoxHighlight2.ZIndex = SentenceZIndex;

                    //Visible
                    _correctTileHi1.Visible = false;
                    _correctTileHi2.Visible = false;
                    _wordHighlight.Visible = false;
                    _definitionTitleOnBtn.Visible = false;
                    _matchingTitleOnBtn.Visible = false;
                    _sentenceTitleOnBtn.Visible = false;
                    _definitionTitleActiveBtn.Visible = false;
                    _matchingTitleActiveBtn.Visible = false;
                    _sentenceTitleActiveBtn.Visible = false;
                    _definitionTitleHi.Visible = false;

                    //Delegates
                    _matchingTitleOnBtn.Pressed += MatchingTitleOnBtnPressed;
                    // The title-button handlers are attached here and not in a per-word step, so
                    // with later words entering at 3 each handler is attached only once.
                    _matchingTitleActiveBtn.Pressed += MatchingTitleActiveBtnPressed;
                    _sentenceTitleOnBtn.Pressed += SentenceTitleOnBtnPressed;
                    _sentenceTitleActiveBtn.Pressed += SentenceTitleActiveBtnPressed;
                    _definitionTitleOnBtn.Pressed += DefinitionTitleOnBtnPressed;
                    _definitionTitleActiveBtn.Pressed += DefinitionTitleActiveBtnPressed;

                    // Translate buttons appear only when the learner's L1 is not Hindi. The later
                    // translation steps in the intro, MoreWords and ShowDefinitionBox repeat the
                    // same check.
                    if (Student.L1 != Language.Hindi)
                    {
                        _wordTransBtn.Visible = true;
                        _defTransBtn.Visible = true;
                    }
                    else
                    {
                        _wordTransBtn.Visible = false;
                        _defTransBtn.Visible = false;
                    }

                    break;
                #endregion

                #region Interaction: 3

                // Entry point for every word after the first, since MoreWords jumps here. Any
                // per-word reset must happen from this interaction onward.
                case 3:
                    DisableUserInput(true);
                    HideMatchingButtons();
                    HideSentenceButtons();
                    break;

                #endregion

                #region Interaction: 4

                case 4:
                    CreateTargetWord();
                    break;

                #endregion

                #region Interaction: 5

                // Shows the word highlight with the bell sound, and prepares the clip whose name
                // is the clip-1 name with _phraseOrWord appended. CreateTargetWord at interaction
                // 4 must already have set _phraseOrWord.
                case 5:
                    _wordHighlight.Visible = true;
                    StateManager.WaitFor(AudioManager.PlaySfx(_tronBellSfx, 0.5f, false, false));

                    _audioToDownload = InitializeAudio("DSV_Alex_1" + _phraseOrWord);

                    break;

                #endregion

                #region Interaction: 6

                case 6:

                    // The phrase-or-word clip plays only for the first word, although interaction
                    // 5 creates it for every word.
                    if (_wordNum == 0)
                    {
                        StateManager.WaitFor(AudioManager.Play(_audioToDownload));
                    }
                    break;

                #endregion

                #region Interaction: 7

                case 7:
                    // Interactions 7–11 voice the word, then the translated word (non-Hindi only,
                    // with the translate button grayed while it plays), then clip 2 followed by
                    // the word again. Each clip is created one step before it is played.
                    _audioToDownload = InitializeAudio(_tronData[_wordNum][TargetWordAudio]);
                    break;

                #endregion

                #region Interaction: 8

                case 8:
                    StateManager.WaitFor(AudioManager.Play(_audioToDownload));
                    if (Student.L1 != Language.Hindi)
                    {
                        _audioToDownload = InitializeAudio(_tronData[_wordNum][TargetWordTranslatedAudio], AudioType.Narration);
                    }
                    break;

                #endregion

                #region Interaction: 9

                case 9:
                    if (Student.L1 != Language.Hindi)
                    {
                        _wordTransBtn.Gray();
                        StateManager.WaitFor(AudioManager.Play(_audioToDownload));
                    }
                    break;

                #endregion

                #region Interaction: 10

                case 10:
                    if (Student.L1 != Language.Hindi)
                        _wordTransBtn.Ungray();
                    // The word clip is created again because _audioToDownload was replaced by the
                    // translated clip at interaction 8.
                    _audioToDownload = InitializeAudio(_tronData[_wordNum][TargetWordAudio]);
                    StateManager.WaitFor(AudioManager.Play(_instructionalAudio[2]));
                    break;

                #endregion

                #region Interaction: 11

                case 11:
                    StateManager.WaitFor(AudioManager.Play(_audioToDownload));
                    break;

                #endregion

                #region Interaction: 12

                case 12:
                    StateManager.WaitFor(Delay(1500));
                    break;

                #endregion

                #region Interaction: 13

                // Hindi learners have no translate offer, so they jump straight to interaction
                // 100. Interaction 14 then does nothing for them.
                case 13:
                    if (Student.L1 == Language.Hindi)
                        StateManager.GoToInteraction(IntroClickHereInteraction);
                    break;

                #endregion

                #region Interaction: 14

                case 14:
                    
                    // Only the first word of a learner's first-ever run prompts with clip 3, whose
                    // start handler highlights the translate button, and then waits for a press.
                    // That path falls into 15, which repeats. Every other case jumps to 100.
                    if (Student.L1 != Language.Hindi)
                    {
                        _wordTransBtn.Enable();
                        if (IsFirstTimeEver && _wordNum == 0)
                        {
                            StateManager.WaitFor(AudioManager.PlayInstruction(_instructionalAudio[3]));
                            EnableUserInput(15000);
                        }
                        else
                        {
                            StateManager.GoToInteraction(IntroClickHereInteraction);
                        }
                    }
                    break;

                #endregion

                #region Interaction: 15

                case 15:
                    StateManager.RepeatInteraction();
                    break;

                #endregion

                #region Interaction: 100

                case IntroClickHereInteraction:
                    _wordHighlight.Visible = false;
                    break;

                #endregion

                #region Interaction: 101

                // Clip 4's start handler makes the definition Active button flash. The nav bar is
                // hidden here and shown again at 102.
                case 101:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instructionalAudio[4]));
                    ShowDefinitionActiveButton();
                    EnableUserInput(15000);
                    NavBar.LegacyHide(false);
                    break;
                #endregion

                #region Interaction: 102

                case 102:
                    NavBar.LegacyShow(false, false);
                    break;

                #endregion

                #region default

                default:
                    StateManager.RepeatInteraction();
                    break;

                    #endregion
            }
        }

        #endregion

        #region State: DefineWordOrPhrase

        /// <summary>
        /// Click on definition button.
        /// </summary>
        [State(DefineWordOrPhraseStateIndex)]
        public void DefineWordOrPhrase()
        {
            // Builds the definition text and optional picture, then opens the door on the
            // definition box. It voices the word and then the definition, offers definition
            // translation to non-Hindi learners, and ends by prompting for the matching button.
            switch (StateManager.Interaction)
            {
                #region Interaction: 0

                case 0:

                    _previousState = DefineWordOrPhraseStateIndex;
                    DisableUserInput(true);
                    _audioToDownload = InitializeAudio(_tronData[_wordNum][TargetWordAudio]);
                    break;
							
                #endregion

                #region Interaction: 1

                case 1:

                    // The definition's length picks the font size: over 150 characters gives 26,
                    // over 180 gives 24, otherwise 28. For example, 160 → 26, 200 → 24 (the second
                    // test overrides), and exactly 150 → 28. The icon layout later forces 23
                    // regardless.
                    var letterCount = _tronData[_wordNum][Definition].Length;
                    var fontSize = 28;
                    if (letterCount > 150)
                        fontSize = 26;
                    if (letterCount > 180)
                        fontSize = 24;

                    _definitionText = InitializeText(_tronData[_wordNum][Definition], fontSize);

                break;

                #endregion

                #region Interaction: 2

                case 2:

                    _definitionText.WordWrap = true;
                    _definitionText.FontFamily = FontFamily.Andika;
                    _definitionText.SetColor(Colors.Black);
                    _definitionText.SetHighlightColor(232, 83, 15);
                    _definitionText.ZIndex = DefinitionIconZIndex;

                    // A picture column of "n/a" or empty means no icon. Any earlier icon is
                    // disposed before the new one loads, so only one exists at a time.
                    if (_tronData[_wordNum][DefinitionPicture] != "n/a" && _tronData[_wordNum][DefinitionPicture] != "")
                    {
                        if (_icon != null)
                        {
                            _icon.Dispose();
                            _icon = null;
                        }

                        _icon = InitializeGraphic(_tronData[_wordNum][DefinitionPicture]);
                        _useIconBox = true;
                    }
                    else
                    {
                        _useIconBox = false;
                    }
                    break;

                #endregion

                #region Interaction: 3

                case 3:

                    if (_useIconBox)
                    {
                        // The icon is centered in the icon-side highlight and shrunk by 30 in each
                        // dimension, unless that side is under 30. For example, a 200×140 box
                        // gives 170×110, a 20-wide box keeps width 20, and a side of exactly 30
                        // becomes 0.
                        var iconLocation = IconBox_IconHighlightLocation;

                        iconLocation.X += _definitionIconBox_IconHi.Width/2;
                        iconLocation.Y += _definitionIconBox_IconHi.Height/2;

                        _icon.Location = iconLocation;
                        _icon.ZIndex = DefinitionIconZIndex;

                        double iconWidth;
                        if (_definitionIconBox_IconHi.Width < 30)
                        {
                            iconWidth = _definitionIconBox_IconHi.Width;
                        }
                        else
                        {
                            iconWidth = _definitionIconBox_IconHi.Width - 30;
                        }

                        double iconHeight;
                        if (_definitionIconBox_IconHi.Height < 30)
                        {
                            iconHeight = _definitionIconBox_IconHi.Height;
                        }
                        else
                        {
                            iconHeight = _definitionIconBox_IconHi.Height - 30;

                        }

                        _icon.Resize(iconWidth, iconHeight, true, true, false);
                        _icon.CenterRegPoint(false, true, false);

                        // The definition text fills the other part of the icon box. With the
                        // default offset its x is 257 + 45 = 302, and its width is the
                        // def-highlight width minus 90.
                        _definitionText.Location = new Point(IconBox_DefHighlightLocation.X + SentenceOffset, IconBox_DefHighlightLocation.Y);
                        _definitionText.Width = _definitionIconBox_DefHi.Width - (SentenceOffset * 2);
                        _definitionText.Height = _definitionIconBox_DefHi.Height;

                        _definitionText.FontSize = 23;

                        _defTransBtn.Location = TranslateDefinitionWithIconLocation;
                    }
                    else
                    {
                        // Without an icon, the text fills the plain box, starting at x 53 + 45 =
                        // 98 with the default offset.
                        _definitionText.Location = new Point(BoxHighlightLocation.X + SentenceOffset, BoxHighlightLocation.Y);
                        _definitionText.Width = _definitionBoxHi.Width - (SentenceOffset * 2);
                        _definitionText.Height = _definitionBoxHi.Height;

                        _defTransBtn.Location = TranslateDefinitionLocation;
                    }

                    _definitionText.TextAlignment = TextAlignment.Left;
                    _definitionText.VerticalContentAlignment = VerticalContentAlignment.Middle;

                    // ShowDefinitionBox makes the chosen box, the icon, the text and (for
                    // non-Hindi learners) the translate button visible together.
                    ShowDefinitionBox();

                    break;

                #endregion

                #region Interaction: 4

                case 4:
                    // The definition title switches to its non-pressable On image while the door
                    // opens.
                    ShowDefinitionOnButton();
                    PlayDoorOpenAnimation();
                    break;

                #endregion

                #region Interaction: 5

                case 5:

                    // Plays the word clip created at interaction 0, then prepares the definition
                    // clip for interaction 6.
                    StateManager.WaitFor(AudioManager.Play(_audioToDownload));
                    _audioToDownload = InitializeAudio(_tronData[_wordNum][DefinitionAudio]);
                    break;

                #endregion

                #region Interaction: 6

                case 6:

                    StateManager.WaitFor(AudioManager.Play(_audioToDownload));
                    break;

                #endregion

                #region Interaction: 7

                case 7:

                    StateManager.WaitFor(Delay(1000));
                    break;

                #endregion

                #region Interaction: 8

                case 8:
                    if (Student.L1 != Language.Hindi)
                    {
                        _defTransBtn.Enable();
                        // On the first word of a first-ever run, clip 5 also introduces the
                        // definition translate button and makes it flash, followed by a 500 delay.
                        if (IsFirstTimeEver && _wordNum == 0)
                        {
                            StateManager.WaitFor(AudioManager.Play(_instructionalAudio[5]));
                            StateManager.WaitFor(Delay(500));
                        }
                    }
                    break;

                #endregion

                #region Interaction: 9

                case 9:
                    // Clip 6 plays here and in several other states. Its start handler decides by
                    // state which title button flashes, and here that is the matching button.
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instructionalAudio[6]));
                    ShowMatchingActiveButton();
                    EnableUserInput(15000);
                    break;

                #endregion

                #region default

                default:
                    StateManager.RepeatInteraction();
                    break;

                #endregion
            }
        }

        #endregion

        #region State: DefinitionTranslation

        /// <summary>
        /// Translate Definition.
        /// </summary>
        [State(DefinitionTranslationStateIndex)]
        public void DefinitionTranslation()
        {
            // Voices the translated word while the word is highlighted, then the translated
            // definition while the definition is highlighted, and returns to the saved state and
            // interaction.
            switch (StateManager.Interaction)
            {
                #region Interaction: 0

                case 0:
                    DisableUserInput(true);

                    // Stops any flashing started by clip 5, so the button stays still during the
                    // translation.
                    _defTransBtn.StopFlashing();
                    _audioToDownload = InitializeAudio(_tronData[_wordNum][TargetWordTranslatedAudio],
                            AudioType.Narration);
                    break;
                #endregion

                #region Interaction: 1

                case 1:
                    _defTransBtn.Gray();

                    _targetWordText.HighlightAllText();

                    StateManager.WaitFor(AudioManager.Play(_audioToDownload));
                    _audioToDownload = InitializeAudio(_tronData[_wordNum][DefinitionTranslatedAudio],
                        AudioType.Narration);
                    break;
                #endregion

                #region Interaction: 2

                case 2:
                    _targetWordText.UnHighlightAllText();
                    _defTransBtn.Unhighlight();

                    _definitionText.HighlightAllText();
                    StateManager.WaitFor(AudioManager.Play(_audioToDownload));
                    break;
                #endregion

                #region Interaction: 3

                case 3:
                    _definitionText.UnHighlightAllText();
                    _defTransBtn.Ungray();
                    break;
                #endregion

                #region Interaction: 4

                case 4:
                    // Goes back to the saved point. For this button the press handler always sets
                    // _enableUserInput, so input is re-enabled.
                    StateManager.GoToState(_returnState, _returnInteraction);
                    if (_enableUserInput)
                    {
                        EnableUserInput(15000);
                    }
                    break;

                #endregion

                #region default

                default:
                    StateManager.RepeatInteraction();
                    break;

                #endregion
            }
        }

        #endregion

        #region State: PutWordInSentence

        /// <summary>
        /// Put the word/phrase in the sentence.  
        /// Required.
        /// </summary>
        [State(PutWordInSentenceStateIndex)]
        public void PutWordInSentence()
        {
            // The cloze task: two sentences, one correct, placed in random order, and the learner
            // drags the target word onto one of them. SetupTargetWord's release handler judges the
            // drop and jumps to the correct or incorrect state. The sentence title handlers also
            // enter this state.
            switch (StateManager.Interaction)
            {
                #region Interaction: 0

                case 0:
                    // A fresh attempt earns a green booster bit unless a wrong drop clears this
                    // flag.
                    _canReceiveBoosterBits = true;
                    _previousState = PutWordInSentenceStateIndex;
                    DisableUserInput(true);

                    // No sentence is playing yet, so the drag and press handlers treat either
                    // sentence as new.
                    _indexSentencePlaying = -1;

                    PlayDoorCloseAnimation();

                    break;

                #endregion

                #region Interaction: 1

                case 1:

                    // ShowSentenceBox also hides the other two boxes. The definition and matching
                    // title buttons are enabled so the learner can leave the task.
                    HideDefinitionBox();
                    HideMatchingBox();
                    ShowSentenceBox();

                    EnableDefinitionButtons();
                    EnableMatchingButtons();

                    break;
                #endregion

                #region Interaction: 2

                case 2:
                    // Random placement. For example, if Next(2) returns 1, the correct sentence is
                    // the lower one (index 1) and the incorrect sentence is index 0.
                    _correctLocation = RandomFactory.Next(2);
                    _incorrectLocation = _correctLocation == 0 ? 1 : 0;

                    // Old sentence texts and clips are detached and disposed before rebuilding, so
                    // re-entering the task leaves no stale sprites or press handlers.
                    foreach (var clozeSentenceText in _clozeSentenceTexts)
                    {
                        clozeSentenceText.Pressed -= OnSentencePressed;
                        clozeSentenceText.Dispose();
                    }

                    _clozeSentenceTexts.Clear();

                    foreach (var sentenceAudio in _sentenceAudio)
                    {
                        sentenceAudio.Dispose();
                    }
                    _sentenceAudio.Clear();

                    // Both sentences take _sentenceBoxHighlight1's size and differ only in
                    // position. With the default offset, sentence 0 starts at (98, 260) and
                    // sentence 1 at (98, 401).
                    for (var i = 0; i < 2; i++)
                    {
                        _clozeSentenceTexts.Add(InitializeText(string.Empty));
                        _clozeSentenceTexts[i].FontFamily = FontFamily.Andika;
                        _clozeSentenceTexts[i].TextAlignment = TextAlignment.Left;
                        _clozeSentenceTexts[i].PressEventRegionType = TextPressEventRegionType.Sprite;
                        _clozeSentenceTexts[i].ZIndex = SentenceZIndex;
                        _clozeSentenceTexts[i].FontSize = 26;
                        _clozeSentenceTexts[i].SetColor(Colors.Black);
                        _clozeSentenceTexts[i].SetHighlightColor(232, 83, 15);
                        _clozeSentenceTexts[i].Unhighlight();

                        // The Vars entries hold the sentence's index, whether it is correct, and
                        // (set below) its clip. The drag, press and cue handlers read these back.
                        _clozeSentenceTexts[i].Vars["index"] = i;
                        _clozeSentenceTexts[i].Vars["isCorrect"] = i == _correctLocation;
                        _clozeSentenceTexts[i].Enable();

                        _clozeSentenceTexts[i].Pressed += OnSentencePressed;

                        if (i == 0)
                        {
                            _clozeSentenceTexts[i].Location = new Point(SentenceBox1HighlightLocation.X + SentenceOffset, SentenceBox1HighlightLocation.Y);
                            _clozeSentenceTexts[i].Width = _sentenceBoxHighlight1.Width - (SentenceOffset*2);
                            _clozeSentenceTexts[i].Height = _sentenceBoxHighlight1.Height;
                        }
                        else
                        {
                            _clozeSentenceTexts[i].Location = new Point(SentenceBox2HighlightLocation.X+SentenceOffset, SentenceBox2HighlightLocation.Y);
                            _clozeSentenceTexts[i].Width = _sentenceBoxHighlight1.Width - (SentenceOffset * 2);
                            _clozeSentenceTexts[i].Height = _sentenceBoxHighlight1.Height;
                        }

                        _clozeSentenceTexts[i].VerticalContentAlignment = VerticalContentAlignment.Middle;

                        if ((bool)_clozeSentenceTexts[i].Vars["isCorrect"])
                        {
                            _clozeSentenceTexts[i].SetText(_tronData[_wordNum][CorrectSentence]);
                            _sentenceAudio.Add(
                                InitializeAudio(_tronData[_wordNum][CorrectSentenceAudio]));
                        }
                        else
                        {
                            _clozeSentenceTexts[i].SetText(_tronData[_wordNum][IncorrectSentence]);
                            _sentenceAudio.Add(
                                InitializeAudio(_tronData[_wordNum][IncorrectSentenceAudio]));
                        }

                        // Starting a sentence clip resets the occurrence counts used by the
                        // cue-point handler, and stopping it clears that sentence's word
                        // highlights.
                        _sentenceAudio[i].Started += (sender, args) => _wordInstances.Clear();
                        // A copy of i is captured because a C# for loop has one variable for all
                        // iterations. A lambda capturing i itself would see 2 when the clip stops.
                        var index = i;
                        _sentenceAudio[i].Stopped += (sender, args) => _clozeSentenceTexts[index].UnHighlightAllText();
                        _sentenceAudio[i].CuePointReached += SentenceAudioOnCuePointReached;

                        _clozeSentenceTexts[i].Vars["sentenceAudio"] = _sentenceAudio[i];
                    }

                    // Attaches the drag handlers to the target word that CreateTargetWord built
                    // for this word.
                    SetupTargetWord();

                    break;

                #endregion

                #region Interaction: 3

                case 3:
                    PlayDoorOpenAnimation();
                    // Picks clip 26 when the row's type is "word" in any letter case, otherwise
                    // clip 27. It plays at interaction 5, followed by clip 26b.
                    _audioToDownload = _phraseOrWord.ToLower() == "word" ? _instructionalAudio[26] : _instructionalAudio[27];

                    break;

                #endregion

                #region Interaction: 4

                case 4:
                    _targetWordText.Dragging.IsEnabled = true;
                    _targetWordText.Enable();
                    // Input is enabled here for every word except index 1. Interaction 5 enables
                    // it for all words anyway.
                    if(_wordNum != 1)
                        EnableUserInput(15000);

                    break;

                #endregion

                #region Interaction: 5

                case 5:
                    // This sequence is not passed to WaitFor. Clip 26 or 27 shows the word
                    // highlight. Clip 26b lights both sentence boxes and, when it stops, makes the
                    // target word flash.
                    AudioManager.PlayInstruction(InitializeAudioSequence(new[] { _audioToDownload, _intoTheCorrectSentence }));
                    EnableUserInput(15000);
                    break;

                #endregion

                #region default

                default:
                    StateManager.RepeatInteraction();
                    break;

                #endregion

            }
        }

        #endregion

        #region State PutWordInSentenceCorrect

        /// <summary>
        /// Put the word correctly in the sentence.
        /// </summary>
        [State(PutWordInSentenceCorrectStateIndex)]
        public void PutWordInSentenceCorrect()
        {
            // Reached after a correct drop, or at the end of PutWordInSentenceIncorrect.
            switch (StateManager.Interaction)
            {
                #region Interaction: 0

                case 0:
                    _previousState = PutWordInSentenceCorrectStateIndex;

                    DisableUserInput(true);

                    // One booster bit per sentence task: green if there was no wrong drop since
                    // PutWordInSentence interaction 0, gray otherwise.
                    if (_canReceiveBoosterBits == true)
                    {
                        RewardManager.AddBoosterBit(BoosterBitColor.Green);
                    }

                    if (_canReceiveBoosterBits == false)
                    {
                        RewardManager.AddBoosterBit(BoosterBitColor.Gray);
                    }

                    _clozeSentenceTexts[_correctLocation].StopFlashing();
                    _clozeSentenceTexts[_correctLocation].Unhighlight();
                    _clozeSentenceTexts[_incorrectLocation].Gray();
                    _clozeSentenceTexts[0].Disable();
                    _clozeSentenceTexts[1].Disable();

                    if (_correctLocation == 0)
                        _sentenceBoxHighlight1.Visible = true;
                    else
                        _sentenceBoxHighlight2.Visible = true;

                    // Shows the filled-in sentence with the target word highlighted. For example,
                    // "A ___ ran." with "dog" becomes "A dog ran.", and the first "dog" is
                    // highlighted.
                    _completeText = GetCompleteSentenceText(_wordNum);
                    _clozeSentenceTexts[_correctLocation].SetText(_completeText);
                    _clozeSentenceTexts[_correctLocation].HighlightText(_tronData[_wordNum][TargetWord], 1, false, true, true);
                    // The completed sentence for dataset 15's first word is set to font size 18.
                    if (DataSet == 15 && _wordNum == 0)
                        _clozeSentenceTexts[_correctLocation].FontSize = 18;

                    StateManager.WaitFor(AudioManager.PlaySfx(_happyTronSfx, 0.5f, false, false));

                    // The completed-sentence clip is the correct-sentence clip name with "cloze"
                    // replaced by "cloze_b".
                    _audioToDownload = InitializeAudio(GetCompleteSentenceAudio(_wordNum));
                    break;

                #endregion

                #region Interaction: 1

                case 1:
                    // Clears the occurrence counts before the completed sentence plays.
                    _wordInstances.Clear();
                    break;
                #endregion

                #region Interaction: 2

                case 2:

                    StateManager.WaitFor(AudioManager.Play(_audioToDownload));
                    break;

                #endregion

                #region Interaction: 3

                case 3:

                    StateManager.WaitFor(Delay(2000));
                    break;

                #endregion

                #region Interaction: 4

                case 4:
                    ShowSentenceActiveButton();
                    PlayDoorCloseAnimation();

                    break;

                #endregion

                #region Interaction: 5

                case 5:
                    if (_correctLocation == 0)
                        _sentenceBoxHighlight1.Visible = false;
                    else
                        _sentenceBoxHighlight2.Visible = false;

                    // Returns the target word to its normal look in the header after the sentence
                    // task.
                    _targetWordText.Unhighlight();
                    _targetWordText.StopFlashing();
                    _targetWordText.Visible = true;
                    break;

                #endregion

                #region Interaction: 6

                case 6:

                    for (var i = 0; i < 2; i++)
                    {
                        _clozeSentenceTexts[i].Disable();
                        _clozeSentenceTexts[i].Ungray();
                        _clozeSentenceTexts[i].Visible = false;
                    }

                    break;

                #endregion

                #region Interaction: 7

                case 7:

                    _targetWordText.Disable();
                    break;

                #endregion

                #region Interaction: 8

                case 8:

                    StateManager.GoToState(MoreWordsStateIndex);
                    break;

                #endregion

                #region default

                default:
                    StateManager.RepeatInteraction();
                    break;

                #endregion
            }
        }

        #endregion

        #region State: PutWordInSentenceIncorrect

        /// <summary>
        /// Put the word incorrectly in the sentence.
        /// </summary>
        [State(PutWordInSentenceIncorrectStateIndex)]
        public void PutWordInSentenceIncorrect()
        {
            // Shows the wrong choice with the word filled in and plays clip 7. Then it restores
            // the blank, flashes the correct sentence with clip 8, and continues into the correct
            // state. That state awards a gray bit because the flag is cleared here.
            switch (StateManager.Interaction)
            {
                #region Interaction: 0

                case 0:

                    _previousState = PutWordInSentenceIncorrectStateIndex;
                    DisableUserInput(true);
                    _clozeSentenceTexts[_correctLocation].Gray();
                    _canReceiveBoosterBits = false;
                    var text = GetCompleteSentenceText(_wordNum, false);
                    _clozeSentenceTexts[_incorrectLocation].SetText(text);
                    StateManager.WaitFor(AudioManager.Play(_instructionalAudio[7]));
                    break;

                #endregion

                #region Interaction: 1

                case 1:

                    _clozeSentenceTexts[_incorrectLocation].SetText(_tronData[_wordNum][IncorrectSentence]);
                    _clozeSentenceTexts[_incorrectLocation].Gray();

                    _clozeSentenceTexts[_correctLocation].Ungray();
                    _clozeSentenceTexts[_correctLocation].StartFlashing();
                    StateManager.WaitFor(AudioManager.Play(_instructionalAudio[8]));
                    break;

                #endregion

                #region Interaction: 2

                case 2:

                    _clozeSentenceTexts[_correctLocation].StopFlashing();
                    break;

                #endregion

                #region Interaction: 3

                case 3:

                    StateManager.GoToState(PutWordInSentenceCorrectStateIndex);
                    break;

                #endregion

                #region default

                default:
                    StateManager.RepeatInteraction();
                    break;

                #endregion
            }
        }

        #endregion

        #region State: MatchingGameSetup

        /// <summary>
        /// First time in the matching game.
        /// </summary>
        [State(MatchingGameSetupStateIndex)]
        public void MatchingGameSetup()
        {
            // Runs the first time the matching title is pressed for a word. It builds and lays out
            // fresh tiles, then hands over to MatchingGame. It closes the door itself, so the
            // title handler sets _playDoorCloseAnimation false on this route.
            switch (StateManager.Interaction)
            {
                #region Interaction: 0
                case 0:
                    _previousState = MatchingGameSetupStateIndex;
                    // Later presses of the matching button go to MatchingGame, not back here. The
                    // booster flag is reset for the matching round.
                    _hasStartedMatchingGame = true;
                    _canReceiveBoosterBits = true;
                    PlayDoorCloseAnimation();
                    DisableUserInput(true);
                    break;

                #endregion

                #region Interaction: 1

                // CreateNextMatchingTiles must run before SetupNextMatchingTiles, because setup
                // attaches handlers to whatever tiles exist.
                case 1:
                    CreateNextMatchingTiles();
                    break;

                #endregion

                #region Interaction: 2

                case 2:
                    SetupNextMatchingTiles();
                    break;

                #endregion

                #region Interaction: 3

                case 3:
                    StateManager.GoToState(MatchingGameStateIndex);
                    break;

                #endregion

                #region default

                default:
                    StateManager.RepeatInteraction();
                    break;

                #endregion
            }
        }

        #endregion

        #region State MatchingGame

        /// <summary>
        /// Repeated use of matching game.
        /// </summary>
        [State(MatchingGameStateIndex)]
        public void MatchingGame()
        {
            // Shows the matching board and speaks the word's prompt followed by clip 28. It is
            // entered from setup, or when the learner comes back to matching through its title
            // button.
            switch (StateManager.Interaction)
            {
                #region Interaction: 0

                case 0:
                    _previousState = MatchingGameStateIndex;

                    // Input is disabled here only when _enableUserInput is false. That flag is set
                    // by the translate and definition handlers.
                    if (_enableUserInput == false)
                        DisableUserInput(true);

                    if (_playDoorCloseAnimation == true)
                        PlayDoorCloseAnimation();

                    break;
                #endregion

                #region Interaction: 1

                case 1:
                    HideDefinitionBox();
                    ShowMatchingBox();
                    ShowMatchingOnButton();
                    EnableDefinitionButtons();
                    EnableSentenceButtons();
                    PlayDoorOpenAnimation();

                    _audioToDownload = InitializeAudio(_tronData[_wordNum][MatchingGamePromptAudio]);
                    break;

                #endregion

                #region Interaction: 2

                case 2:
                    // First-ever runs skip this early enable and get input enabled at interaction
                    // 3 instead.
                    if (IsFirstTimeEver == false)
                        EnableUserInput(15000);

                    // Storing the prompt in _audioToPlay lets AudioManager_AudioStarted highlight
                    // the enabled tiles while it plays, and AudioManager_AudioStopped remove the
                    // highlight.
                    _audioToPlay = _audioToDownload;
                    AudioManager.PlayInstruction(InitializeAudioSequence(new[] { _audioToPlay, _instructionalAudio[28] }));
                    break;

                #endregion

                #region Interaction: 3

                case 3:
                    EnableUserInput(15000);
                    break;

                #endregion

                #region default

                default:
                    StateManager.RepeatInteraction();
                    break;

                #endregion
            }
        }

        #endregion

        #region State: MatchingGameFirstIncorrect

        /// <summary>
        /// Runs after the first distractor drop. It clears the booster flag, swaps to the
        /// definition view with the title highlight flashing, and voices the word and definition
        /// again. It then plays clips 12 and 6 and asks for the matching button again. In this
        /// state clip 12 does not highlight tiles.
        /// </summary>
        [State(MatchingGameFirstIncorrectStateIndex)]
        public void MatchingGameFirstIncorrect()
        {
            switch (StateManager.Interaction)
            {
                #region Interaction: 0

                case 0:

                    _previousState = MatchingGameFirstIncorrectStateIndex;
                    DisableUserInput(true);
                    _canReceiveBoosterBits = false;

                    StateManager.WaitFor(AudioManager.Play(_instructionalAudio[10]));
                    StateManager.WaitFor(Delay(500));

                    break;

                #endregion

                #region Interaction: 1

                case 1:

                    PlayDoorCloseAnimation();
                    break;

                #endregion

                #region Interaction: 2

                case 2:

                    StateManager.WaitFor(AudioManager.PlaySfx(_tronBellSfx, 0.5f, false, false));

                    HideMatchingBox();
                    ShowDefinitionBox();
                    ShowDefinitionOnButton();

                    _definitionTitleHi.Visible = true;
                    _definitionTitleHi.StartFlashing();

                    break;

                #endregion

                #region Interaction: 3

                case 3:

                    PlayDoorOpenAnimation();
                    break;

                #endregion

                #region Interaction: 4

                case 4:

                    _definitionTitleHi.StopFlashing();
                    _definitionTitleHi.Visible = false;

                    StateManager.WaitFor(AudioManager.Play(_instructionalAudio[11]));
                    // The word clip is created now and played at interaction 5, which then
                    // prepares the definition clip for interaction 6.
                    _audioToDownload = InitializeAudio(_tronData[_wordNum][TargetWordAudio]);

                    break;

                #endregion

                #region Interaction: 5

                case 5:

                    _targetWordText.Highlight();
                    StateManager.WaitFor(AudioManager.Play(_audioToDownload));
                    _audioToDownload = InitializeAudio(_tronData[_wordNum][DefinitionAudio]);
                    break;

                #endregion

                #region Interaction: 6

                case 6:

                    _targetWordText.Unhighlight();
                    StateManager.WaitFor(AudioManager.Play(_audioToDownload));
                    break;

                #endregion

                #region Interaction: 7

                case 7:

                    StateManager.WaitFor(AudioManager.Play(_instructionalAudio[12]));
                    break;

                #endregion

                #region Interaction: 8

                case 8:

                    StateManager.WaitFor(AudioManager.PlayInstruction(_instructionalAudio[6]));
                    ShowMatchingActiveButton();
                    EnableUserInput(15000);
                    break;

                #endregion

                #region default

                default:
                    StateManager.RepeatInteraction();
                    break;

                #endregion
            }
        }

        #endregion

        #region State MatchingGameSecondIncorrect

        /// <summary>
        /// Runs on any later wrong drop. It plays clip 13, then plays clips 12 and 28 as the
        /// instruction while the board stays up. Here clip 12's start handler highlights the
        /// enabled tiles.
        /// </summary>
        [State(MatchingGameSecondIncorrectStateIndex)]
        public void MatchingGameSecondIncorrect()
        {
            switch (StateManager.Interaction)
            {
                #region Interaction: 0

                case 0:

                    _previousState = MatchingGameSecondIncorrectStateIndex;
                    DisableUserInput(true);

                    StateManager.WaitFor(AudioManager.Play(_instructionalAudio[13]));
                    break;

                #endregion

                #region Interaction: 1

                case 1:

                    AudioManager.PlayInstruction(InitializeAudioSequence(new[] { _instructionalAudio[12], _instructionalAudio[28] }));
                    EnableUserInput(15000);
                    break;
                #endregion

                #region default

                default:
                    StateManager.RepeatInteraction();
                    break;

                #endregion
            }
        }

        #endregion

        #region State MatchingGameFirstCorrect

        /// <summary>
        /// Runs after the first correct drop. It plays clip 15, then clip 16, the prompt and clip
        /// 28, while the remaining tiles stay draggable.
        /// </summary>
        [State(MatchingGameFirstCorrectStateIndex)]
        public void MatchingGameFirstCorrect()
        {
            switch (StateManager.Interaction)
            {
                #region Interaction: 0

                case 0:

                    _previousState = MatchingGameFirstCorrectStateIndex;
                    DisableUserInput(true);
                    break;

                #endregion

                #region Interaction:  1

                case 1:

                    StateManager.WaitFor(AudioManager.Play(_instructionalAudio[15]));
                    break;

                #endregion

                #region Interaction: 2

                case 2:

                    EnableUserInput(15000);
                    _audioToDownload = InitializeAudio(_tronData[_wordNum][MatchingGamePromptAudio]);
                    break;

                #endregion

                #region Interaction: 3

                case 3:

                    _audioToPlay = _audioToDownload;
                    // Plain Play rather than PlayInstruction. The next step sets the instruction
                    // separately.
                    AudioManager.Play(InitializeAudioSequence(new[] { _instructionalAudio[16], _audioToPlay, _instructionalAudio[28] }));
                    break;

                #endregion

                #region Interaction: 4

                case 4:

                    // Records only the prompt and clip 28 as the last instruction, leaving clip 16
                    // out.
                    AudioManager.SetLastInstruction(new AudioSequence(new[] { _audioToPlay, _instructionalAudio[28] }));
                    break;

                #endregion

                #region default

                default:
                    StateManager.RepeatInteraction();
                    break;

                #endregion

            }
        }

        #endregion

        #region State: MatchingGameDone

        /// <summary>
        /// Matching game is completed.
        /// </summary>
        [State(MatchingGameDoneStateIndex)]
        public void MatchingGameDone()
        {
            // Runs after the second correct drop. It awards the matching booster bit and sets
            // _matchingGameDone, so the matching button later leads to the showoff. It then dims
            // the distractors and prompts for the sentence button.
            switch (StateManager.Interaction)
            {
                #region Interaction: 0

                case 0:

                    _previousState = MatchingGameDoneStateIndex;
                    _matchingGameDone = true;

                    // _canReceiveBoosterBits is a bool, so exactly one of these branches runs.
                    if (_canReceiveBoosterBits == true)
                    {
                        RewardManager.AddBoosterBit(BoosterBitColor.Green);
                    }
                    else if (_canReceiveBoosterBits == false)
                    {
                        RewardManager.AddBoosterBit(BoosterBitColor.Gray);
                    }

                    StateManager.WaitFor(AudioManager.Play(_instructionalAudio[15]));
                    DisableUserInput(true);
                    StateManager.WaitFor(Delay(1500));

                    break;

                #endregion

                #region Interaction: 1

                case 1:
                    ShowOnlyCorrectMatching();
                    ShowSentenceActiveButton();
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instructionalAudio[6]));
                    EnableUserInput(15000);
                    break;

                #endregion

                #region default

                default:
                    StateManager.RepeatInteraction();
                    break;

                #endregion
            }
        }

        #endregion

        #region State MatchingGameShowoff

        /// <summary>
        /// Show off the correct matching answers.
        /// </summary>

        [State(MatchingGameShowoffStateIndex)]
        public void MatchingGameShowoff()
        {
            // Entered from the matching title handler once _matchingGameDone is set. It closes the
            // door, brings back the matching board and prompts with clip 6.
            switch (StateManager.Interaction)
            {
                #region Interaction: 0

                case 0:
                    DisableUserInput(true);
                    PlayDoorCloseAnimation();
                    _sentenceBoxHighlight1.Visible = false;
                    _sentenceBoxHighlight2.Visible = false;
                    break;

                #endregion

                #region Interaction: 1

                case 1:
                    HideDefinitionBox();
                    HideSentenceBox();

                    // ShowMatchingBox restores tile visibility first. When the game is done,
                    // ShowOnlyCorrectMatching then dims the distractors.
                    ShowMatchingBox();

                    ShowSentenceActiveButton();

                    if (_matchingGameDone)
                        ShowOnlyCorrectMatching();
                    else
                        ShowMatchingBox();

                    break;

                #endregion

                #region Interaction: 2

                case 2:
                    PlayDoorOpenAnimation();

                    StateManager.WaitFor(Delay(1000));

                    break;

                #endregion

                #region Interaction: 3

                case 3:

                    StateManager.WaitFor(AudioManager.PlayInstruction(_instructionalAudio[6]));
                    EnableUserInput(15000);

                    break;

                #endregion

                #region default

                default:
                    StateManager.RepeatInteraction();
                    break;

                #endregion
            }
        }

        #endregion

        #region State: MoreWords

        /// <summary>
        /// Celebrates the finished word with a randomly chosen reward animation, exclamation and
        /// music. It clears the screen and the per-word flags, advances _wordNum, and either ends
        /// the activity or restarts the intro at interaction 3.
        /// </summary>
        [State(MoreWordsStateIndex)]
        public void MoreWords()
        {
            switch (StateManager.Interaction)
            {
                #region Interaction: 0

                case 0:
                    _previousState = MoreWordsStateIndex;

                    _definitionBox.Visible = true;

                    HideMatchingBox();
                    HideSentenceBox();
                    HideDefinitionButtons();
                    HideMatchingButtons();
                    HideSentenceButtons();

                    _hasStartedMatchingGame = false;
                    _matchingGameDone = false;

                    // The sentence list has two entries here, because this state is reached only
                    // through PutWordInSentenceCorrect.
                    _clozeSentenceTexts[0].Visible = false;
                    _clozeSentenceTexts[1].Visible = false;

                    // If Next(3) returns 2, randIndex is 3, which loads the clip with suffix 21
                    // and the congrats animation ending in 3. Suffixes 19–21 pair with animations
                    // 1–3.
                    var randIndex = RandomFactory.Next(3) + 1;
                    _congratsExclamation = InitializeAudio("DSV_Alex_" + (randIndex + 18));
                    _congratsMusic = InitializeAudio("DSV_congratsmusic", AudioType.Sfx);
                    _rewardAnimation = InitializeAnimation("DSV_congrats_" + randIndex);
                break;

                #endregion

                #region Interaction: 1

                case 1:

                    PlayDoorOpenAnimation();
                    _rewardAnimation.Resize(0.75, true);
                break;

                #endregion

                #region Interaction: 2

                case 2:

                    // Centers the animation horizontally in the definition highlight box, a
                    // quarter of the way down. For example, a 600-wide box and a 300-wide
                    // animation give x = 53 + 150 = 203.
                    _rewardAnimation.Location = new Point(BoxHighlightLocation.X + (_definitionBoxHi.Width - _rewardAnimation.Width) / 2, BoxHighlightLocation.Y + _definitionBoxHi.Height / 4);
                    _rewardAnimation.ZIndex = 14;
                    StateManager.WaitFor(_rewardAnimation.Play(true, -1, -1));

                    StateManager.WaitFor(AudioManager.Play(_congratsExclamation));

                    StateManager.WaitFor(AudioManager.PlaySfx(_congratsMusic, 0.5f, false, false));

                break;

                #endregion

                #region Interaction: 3

                case 3:

                    // Clip 17 plays only when another row follows. For example, with 5 rows it
                    // plays for _wordNum 0 to 3.
                    if (_wordNum + 1 < _tronData.Length)
                    {
                        StateManager.WaitFor(AudioManager.Play(_instructionalAudio[17]));
                    }

                break;

                #endregion

                #region Interaction: 4

                case 4:

                    PlayDoorCloseAnimation();
                break;

                #endregion

                #region Interaction: 5

                case 5:

                    _rewardAnimation.Dispose();

                    _targetWordText.SetText(string.Empty);

                    if (Student.L1 != Language.Hindi)
                    {
                        _defTransBtn.Disable();
                        _wordTransBtn.Disable();
                    }

                    _correctTileHi1.Visible = false;
                    _correctTileHi2.Visible = false;

                    // The index is advanced after the per-word sprites are cleared, so interaction
                    // 6 tests the new index.
                    _wordNum++;
                break;

                #endregion

                #region Interaction: 6

                case 6:

                    // When the word count is reached the activity ends. Otherwise it re-enters the
                    // intro at 3, which skips asset loading and the video.
                    if (_wordNum >= _tronData.Length)
                        StateManager.GoToState(GameOverStateIndex);
                    else
                    {
                        DisableUserInput(true);
                        StateManager.GoToState(IntroVideoStateIndex, 3);
                    }

                break;

                #endregion

                #region default

                default:
                    StateManager.RepeatInteraction();
                    break;

                #endregion
            }
        }

        #endregion

        #region State GameOver

        /// <summary>
        /// Replaces the word with the activity title and hides every section button and the word
        /// translate button. It then disables the booster nav button and plays clip 18, whose start
        /// handler highlights that nav button.
        /// </summary>
        [State(GameOverStateIndex)]
        public void GameOver()
        {
            switch (StateManager.Interaction)
            {
                #region Interaction: 0

                case 0:

                    _targetWordText.SetText("Word-A-Tron");
                    _targetWordText.SetColor(226, 200, 186);
                    _targetWordText.Disable();

                    _wordTransBtn.Visible = false;
                    HideDefinitionButtons();
                    HideMatchingButtons();
                    HideSentenceButtons();
                break;

                #endregion

                #region Interaction: 1

                case 1:

                NavBar.EnableButton(NavBarButton.Booster, false);
                StateManager.WaitFor(AudioManager.PlayInstruction(_instructionalAudio[18]));
                EnableUserInput(15000);

                break;

                #endregion

                #region default

                default:
                    StateManager.RepeatInteraction();
                    break;

                #endregion
            }
        }

        #endregion

        #region State: DefinitionShowoff

        /// <summary>
        /// Show off definition.
        /// </summary>
        [State(DefinitionShowoffStateIndex)]
        public void DefinitionShowoff()
        {
            // Reached from the definition title button outside the intro. It voices the word and
            // definition again on the definition view, then plays clip 6. That clip flashes the
            // matching or sentence button depending on _previousState.
            switch (StateManager.Interaction)
            {
                #region Interaction: 0

                case 0:

                    DisableUserInput(true);
                    _defTransBtn.StopFlashing();
                    _audioToDownload = InitializeAudio(_tronData[_wordNum][TargetWordAudio]);
                    PlayDoorCloseAnimation();
                break;

                #endregion

                #region Interaction: 1

                case 1:

                HideMatchingBox();
                HideSentenceBox();

                ShowDefinitionBox();

                PlayDoorOpenAnimation();

                StateManager.WaitFor(AudioManager.Play(_audioToDownload));
                _audioToDownload = InitializeAudio(_tronData[_wordNum][DefinitionAudio]);
                break;

                #endregion

                #region Interaction: 2

                case 2:

                StateManager.WaitFor(AudioManager.Play(_audioToDownload));
                StateManager.WaitFor(Delay(1000));
                break;

                #endregion

                #region Interaction: 3

                case 3:

                StateManager.WaitFor(AudioManager.PlayInstruction(_instructionalAudio[6]));
                EnableUserInput(15000);
                break;

                #endregion

                #region default

                default:
                    StateManager.RepeatInteraction();
                    break;

                #endregion
            }
        }

        #endregion

        #region State: WordTranslation

        /// <summary>
        /// Translate word.
        /// </summary>
        [State(WordTranslationStateIndex)]
        public void WordTranslation()
        {
            // Voices the translated word while the word is highlighted, then returns to the point
            // saved by the word translate handler.
            switch (StateManager.Interaction)
            {
                #region Interaction: 0

                case 0:

                    DisableUserInput(true);
                    _wordTransBtn.Gray();

                    _targetWordText.HighlightAllText();
                    _audioToDownload = InitializeAudio(_tronData[_wordNum][TargetWordTranslatedAudio],
                        AudioType.Narration);
                    break;
                #endregion

                #region Interaction: 1

                case 1:

                    StateManager.WaitFor(AudioManager.Play(_audioToDownload));
                    break;

                #endregion

                #region Interaction: 2

                case 2:

                    _wordTransBtn.Ungray();

                    _targetWordText.UnHighlightAllText();
                    break;

                #endregion

                #region Interaction: 3

                case 3:

                    // State and interaction are set separately. When the press came during the
                    // intro the saved interaction is 100, which skips the remaining intro steps.
                    StateManager.GoToState(_returnState);
                    StateManager.GoToInteraction(_returnInteraction);
                    if (_enableUserInput)
                    {
                        EnableUserInput(15000);
                    }

                    break;
                #endregion

                #region default

                default:
                    StateManager.RepeatInteraction();
                    break;

                #endregion
            }
        }
        #endregion

        #region Button Helper Methods

        /// <summary>
        /// Each section has an On image and an Active button. Show*Active hides On and makes Active
        /// pressable, Show*On shows On disabled and hides Active, and Hide* hides both. Enable* and
        /// Disable* change only the enabled flags of both buttons, not their visibility.
        /// </summary>
        private void ShowDefinitionActiveButton()
        {
            _definitionTitleOnBtn.Visible = false;
            _definitionTitleOnBtn.Disable();
            _definitionTitleActiveBtn.Visible = true;
            _definitionTitleActiveBtn.Enable();
        }

        private void ShowDefinitionOnButton()
        {
            _definitionTitleOnBtn.Visible = true;
            _definitionTitleOnBtn.Disable();
            _definitionTitleActiveBtn.Visible = false;
            _definitionTitleActiveBtn.Disable();
        }

        private void HideDefinitionButtons()
        {
            _definitionTitleOnBtn.Visible = false;
            _definitionTitleOnBtn.Disable();
            _definitionTitleActiveBtn.Visible = false;
            _definitionTitleActiveBtn.Disable();
        }

        private void DisableDefinitionButtons()
        {
            _definitionTitleOnBtn.Disable();
            _definitionTitleActiveBtn.Disable();
        }

        private void EnableDefinitionButtons()
        {
            _definitionTitleOnBtn.Enable();
            _definitionTitleActiveBtn.Enable();
        }

        private void ShowMatchingActiveButton()
        {
            _matchingTitleOnBtn.Visible = false;
            _matchingTitleOnBtn.Disable();
            _matchingTitleActiveBtn.Visible = true;
            _matchingTitleActiveBtn.Enable();
        }

        private void ShowMatchingOnButton()
        {
            _matchingTitleOnBtn.Visible = true;
            _matchingTitleOnBtn.Disable();
            _matchingTitleActiveBtn.Visible = false;
            _matchingTitleActiveBtn.Disable();
        }

        private void HideMatchingButtons()
        {
            _matchingTitleOnBtn.Visible = false;
            _matchingTitleOnBtn.Disable();
            _matchingTitleActiveBtn.Visible = false;
            _matchingTitleActiveBtn.Disable();
        }

        private void DisableMatchingButtons()
        {
            _matchingTitleOnBtn.Disable();
            _matchingTitleActiveBtn.Disable();
        }

        private void EnableMatchingButtons()
        {
            _matchingTitleOnBtn.Enable();
            _matchingTitleActiveBtn.Enable();
        }

        private void ShowSentenceOnButton()
        {
            _sentenceTitleOnBtn.Visible = true;
            _sentenceTitleOnBtn.Disable();
            _sentenceTitleActiveBtn.Visible = false;
            _sentenceTitleActiveBtn.Disable();
        }

        private void ShowSentenceActiveButton()
        {
            _sentenceTitleOnBtn.Visible = false;
            _sentenceTitleOnBtn.Disable();
            _sentenceTitleActiveBtn.Visible = true;
            _sentenceTitleActiveBtn.Enable();
        }

        private void HideSentenceButtons()
        {
            _sentenceTitleOnBtn.Visible = false;
            _sentenceTitleOnBtn.Disable();
            _sentenceTitleActiveBtn.Visible = false;
            _sentenceTitleActiveBtn.Disable();
        }

        private void DisableSentenceButtons()
        {
            _sentenceTitleOnBtn.Disable();
            _sentenceTitleActiveBtn.Disable();
        }

        private void EnableSentenceButtons()
        {
            _sentenceTitleOnBtn.Enable();
            _sentenceTitleActiveBtn.Enable();
        }

        #endregion

        #region Show/Hide Helper Methods

        /// <summary>
        /// Shows the sentence frame and every cloze text, then hides the definition and matching
        /// boxes. With no sentences built yet, only the frame appears.
        /// </summary>
        private void ShowSentenceBox()
        {
            _sentenceBox.Visible = true;

            foreach (var clozeSentenceText in _clozeSentenceTexts)
            {
                clozeSentenceText.Visible = true;
            }

            HideDefinitionBox();
            HideMatchingBox();
        }

        private void HideSentenceBox()
        {
            _sentenceBox.Visible = false;

            foreach (var clozeSentenceText in _clozeSentenceTexts)
            {
                clozeSentenceText.Visible = false;
            }
        }

        /// <summary>
        /// Shows exactly one definition frame, chosen by _useIconBox, and _icon must exist when
        /// that flag is true. The text is shown only once it has been built, and the translate
        /// button only for non-Hindi learners.
        /// </summary>
        private void ShowDefinitionBox()
        {
            if (_useIconBox)
            {
                _definitionIconBox.Visible = true;
                _definitionBox.Visible = false;
                _icon.Visible = true;
            }
            else
            {
                _definitionIconBox.Visible = false;
                _definitionBox.Visible = true;
            }

            if (_definitionText != null)
                _definitionText.Visible = true;

            if (Student.L1 != Language.Hindi)
            {
                _defTransBtn.Visible = true;
            }
        }

        /// <summary>
        /// The plain box is hidden in both cases. The icon box and icon are hidden only when
        /// _useIconBox is set, so an icon left from an earlier word is not touched.
        /// </summary>
        private void HideDefinitionBox()
        {
            if (_useIconBox)
            {
                _definitionIconBox.Visible = false;
                _icon.Visible = false;
            }
            _definitionBox.Visible = false;

            if (_definitionText != null)
                _definitionText.Visible = false;

            if (Student.L1 != Language.Hindi)
            {
                _defTransBtn.Visible = false;
            }
        }

        /// <summary>
        /// Tiles already tried show as normal if correct or dim if wrong, and untried tiles show
        /// normally. Before the first matching setup the lists are empty and only the frame
        /// appears.
        /// </summary>
        private void ShowMatchingBox()
        {
            HideDefinitionBox();
            _sentenceBox.Visible = false;

            for (var i = 0; i < _matchingTiles.Count; i++)
            {
                if ((bool)_matchingTiles[i].Vars["selectedAsAnswer"])
                {
                    if ((bool)_matchingItems[i].Vars["isCorrect"])
                    {
                        _matchingTiles[i].Visible = true;
                        _matchingTilesDim[i].Visible = false;
                    }
                    else
                    {
                        _matchingTiles[i].Visible = false;
                        _matchingTilesDim[i].Visible = true;
                    }
                }
                else
                {
                    _matchingTiles[i].Visible = true;
                }
            }

            _matchingBox.Visible = true;
        }

        /// <summary>
        /// Builds the final board: correct tiles normal and distractors dim, whichever were tried,
        /// with tile highlights cleared.
        /// </summary>
        private void ShowOnlyCorrectMatching()
        {
            for (var i = 0; i < _matchingTiles.Count; i++)
            {
                if ((bool)_matchingItems[i].Vars["isCorrect"])
                {
                    _matchingTiles[i].Visible = true;
                    _matchingTilesDim[i].Visible = false;
                }
                else
                {
                    _matchingTiles[i].Visible = false;
                    _matchingTilesDim[i].Visible = true;
                }

                _matchingTiles[i].Unhighlight();
            }

            _matchingBox.Visible = true;


        }

        /// <summary>
        /// Besides hiding every tile variant and both slot highlights, this calls
        /// ShowMatchingActiveButton, so every hide also makes the matching Active button visible
        /// and enabled. Callers that want it hidden call HideMatchingButtons afterwards, as
        /// MoreWords does.
        /// </summary>
        private void HideMatchingBox()
        {
            ShowMatchingActiveButton();

            foreach (var matchingTile in _matchingTiles)
            {
                matchingTile.Visible = false;
            }

            foreach (var matchingTile in _matchingTilesDim)
            {
                matchingTile.Visible = false;
            }

            foreach (var matchingTile in _matchingTilesHi)
            {
                matchingTile.Visible = false;
            }

            _matchingBox.Visible = false;
            _correctTileHi1.Visible = false;
            _correctTileHi2.Visible = false;
        }

        #endregion

        #region Animation Helper Methods

        /// <summary>
        /// Each door helper shows only its own door sprite and hands both its animation and its
        /// 0.5-volume sound to WaitFor.
        /// </summary>
        private void PlayDoorOpenAnimation()
        {
            _doorCloseAnimation.Visible = false;
            _doorOpenAnimation.Visible = true;
            StateManager.WaitFor(_doorOpenAnimation.Play(true, -1, -1));

            StateManager.WaitFor(AudioManager.PlaySfx(_doorOpenSfx, 0.5f, false, false));
        }

        private void PlayDoorCloseAnimation()
        {
            _doorOpenAnimation.Visible = false;
            _doorCloseAnimation.Visible = true;
            StateManager.WaitFor(_doorCloseAnimation.Play(true, -1, -1));

            StateManager.WaitFor(AudioManager.PlaySfx(_doorCloseSfx, 0.5f, false, false));
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Returns the index of the first character that parses as an integer on its own, or -1.
        /// For example, ['a','b','7'] gives 2, and an empty array gives -1.
        /// </summary>
        public static int ContainsNumber(char[] ToSearch)
        {
            int ap;
            for (var i = 0; i < ToSearch.Length; i++)
                if (int.TryParse(ToSearch[i].ToString(), out ap)) return i;
            return -1;
        }

        /// <summary>
        /// Builds the full-sentence clip name by replacing every "cloze" in the correct-sentence
        /// clip name. For example, "w1_cloze" becomes "w1_cloze_b". A name without "cloze" comes
        /// back unchanged.
        /// </summary>
        private string GetCompleteSentenceAudio(int wordnumber)
        {
            var file = _tronData[wordnumber][CorrectSentenceAudio];
            file = file.Replace("cloze", "cloze_b");
            return file;
        }

        /// <summary>
        /// Replaces everything from the first underscore to the last with the target word. For
        /// example, "She ____ home." with "walked" gives "She walked home.", and "a _ b _ c" with
        /// "X" gives "a X c". The sentence comes from row _wordNum and the word from row
        /// wordnumber; every call passes _wordNum. Without an underscore, IndexOf returns -1 and
        /// Remove throws ArgumentOutOfRangeException.
        /// </summary>
        private string GetCompleteSentenceText(int wordnumber, bool correct = true)
        {
            var text = correct ? _tronData[_wordNum][CorrectSentence] : _tronData[_wordNum][IncorrectSentence];

            var firstunderscorelocation = text.IndexOf('_');
            var lastunderscorelocation = text.LastIndexOf('_');

            text = text.Remove(firstunderscorelocation, (lastunderscorelocation - firstunderscorelocation + 1));
            text = text.Insert(firstunderscorelocation, _tronData[wordnumber][TargetWord]);

            return text;
        }

        private void CreateNextMatchingTiles()
        {
            // When the first correct item's audio column is "n/a", the items are pictures named by
            // their item columns.
            _itemsAreText = _tronData[_wordNum][Correct1Audio] != "n/a";

            // Disposes the previous word's five parallel sprites per tile before clearing the
            // lists. Each word therefore starts with exactly four fresh tiles, and no drag
            // handlers carry over from earlier words.
            for (var i = 0; i < _matchingTiles.Count; i++)
            {
                _matchingTiles[i].Dispose();
                _matchingTilesHi[i].Dispose();
                _matchingTilesDim[i].Dispose();
                _matchingItems[i].Dispose();
                _matchingItemsDim[i].Dispose();
            }

            _matchingTiles.Clear();
            _matchingTilesHi.Clear();
            _matchingTilesDim.Clear();
            _matchingItems.Clear();
            _matchingItemsDim.Clear();

            for (var i = 0; i < 4; i++)
            {
                _matchingTiles.Add(InitializeGraphic("dsv_matching_tile"));
                _matchingTilesHi.Add(InitializeGraphic("dsv_matching_tile_hi"));
                _matchingTilesDim.Add(InitializeGraphic("dsv_matching_tile_dim"));

                if (_itemsAreText)
                {
                    _matchingItemsDim.Add(InitializeText(string.Empty));
                    _matchingItems.Add(InitializeText(string.Empty));
                }
                else
                {
                    _matchingItems.Add(InitializeGraphic(_tronData[_wordNum][_itemTypes[i]])); //illustration
                    _matchingItemsDim.Add(InitializeGraphic(_tronData[_wordNum][_itemTypes[i]]));
                }
            }
        }

        /// <summary>
        /// Places the four tiles at shuffled home spots, attaches their drag handlers, fills each
        /// tile with its text or picture, and resets the per-word counters. It must follow
        /// CreateNextMatchingTiles and run once per creation, since each call adds handlers to the
        /// current tiles.
        /// </summary>
        private void SetupNextMatchingTiles()
        {
            _locations = new[] { MatchingTileLocation1, MatchingTileLocation2, MatchingTileLocation3, MatchingTileLocation4 };
            _locations.Shuffle(RandomFactory);

            // Both drop slots start empty. The drag handlers and the clip 28 slot handlers read
            // these flags.
            _correctTileHi1.Vars["filled"] = false;
            _correctTileHi2.Vars["filled"] = false;

            HideMatchingBox();

            for (var i = 0; i < 4; i++)
            {
                _matchingTilesDim[i].Location = _locations[i];
                _matchingTilesDim[i].ZIndex = TileZIndex;

                _matchingTiles[i].HighlightSprite = _matchingTilesHi[i];
                _matchingTiles[i].ZIndex = TileZIndex;
                _matchingTiles[i].Enable();
                _matchingTiles[i].Dragging.IsEnabled = true;

                _matchingTiles[i].Location = _locations[i];
                _matchingTilesHi[i].Location = new Point(_matchingTiles[i].Location.X - TileBorder,
                    _matchingTiles[i].Location.Y - TileBorder);
                _matchingTiles[i].Vars["originalLocation"] = new Point(_matchingTiles[i].Location.X, _matchingTiles[i].Location.Y);
                // A tile and its dim copy share index i, which links back to _matchingItems and
                // _matchingTilesDim.
                _matchingTiles[i].Vars["index"] = _matchingTilesDim[i].Vars["index"] = i;
                _matchingTiles[i].Vars["selectedAsAnswer"] = _matchingTilesDim[i].Vars["selectedAsAnswer"] = false;

                // Only the pressed tile stays highlighted, and a text item speaks its clip. While
                // dragging, the tile gets z 61, higher than any other z value used here.
                _matchingTiles[i].PressBegan += (sender, args) =>
                {
                    var tile = (IGraphic)sender;

                    foreach (var target in _matchingTiles)
                    {
                        target.Unhighlight();
                    }

                    tile.Highlight();

                    if (_itemsAreText)
                    {
                        AudioManager.Play((IAudio)_matchingItems[(int)tile.Vars["index"]].Vars["audio"]);
                    }

                    tile.ZIndex = 61;
                };

                // Lights the first unfilled slot the tile overlaps, checking slot 1 before slot 2.
                // With no overlap, both slot highlights are hidden.
                _matchingTiles[i].PressMoved += (sender, args) =>
                {
                    var tile = (IGraphic)sender;

                    tile.Unhighlight();

                    if (tile.IsCollidingWith(_correctTileHi1) && (bool)_correctTileHi1.Vars["filled"] == false)
                    {
                        _correctTileHi1.Visible = true;
                        _correctTileHi2.Visible = false;
                    }
                    else if (tile.IsCollidingWith(_correctTileHi2) && (bool)_correctTileHi2.Vars["filled"] == false)
                    {
                        _correctTileHi1.Visible = false;
                        _correctTileHi2.Visible = true;
                    }
                    else
                    {
                        _correctTileHi1.Visible = false;
                        _correctTileHi2.Visible = false;
                    }
                };

                // On release z goes back to 11, the TileZIndex value. A drop on an unfilled slot
                // counts as an answer: a correct item snaps into the slot and marks it filled,
                // while a wrong one goes home, turns dim and is marked as tried. In both cases the
                // tile is disabled. A drop anywhere else just sends the tile home.
                _matchingTiles[i].PressEnded += (sender, args) =>
                {
                    var tile = (IGraphic)sender;

                    tile.Unhighlight();

                    tile.ZIndex = 11;

                    var newLocation = new Point(0, 0);

                    var correctPlacement = false;
                    // If the tile overlaps both unfilled slots, slot 1 wins.
                    if (tile.IsCollidingWith(_correctTileHi1) && (bool)_correctTileHi1.Vars["filled"] == false)
                    {
                        newLocation = CorrectTileLocation1;
                        correctPlacement = true;
                    }
                    else if (tile.IsCollidingWith(_correctTileHi2) && (bool)_correctTileHi2.Vars["filled"] == false)
                    {
                        newLocation = CorrectTileLocation2;
                        correctPlacement = true;
                    }

                    if (correctPlacement)
                    {
                        if ((bool)_matchingItems[(int)tile.Vars["index"]].Vars["isCorrect"])
                        {
                            _numCorrectThisWord++;

                            tile.Location = newLocation;
                            if (newLocation == CorrectTileLocation1)
                            {
                                _correctTileHi1.Vars["filled"] = true;
                            }
                            else
                            {
                                _correctTileHi2.Vars["filled"] = true;
                            }

                            // With only two correct items, each disabled after its drop, the count
                            // goes 1 then 2, leading to FirstCorrect and then Done.
                            StateManager.GoToState(_numCorrectThisWord == 1 ? MatchingGameFirstCorrectStateIndex : MatchingGameDoneStateIndex);
                        }
                        else
                        {
                            _numIncorrectThisWord++;

                            tile.Location = (Point)tile.Vars["originalLocation"];
                            tile.Vars["selectedAsAnswer"] = true;
                            tile.Visible = false;
                            _matchingTilesDim[(int)tile.Vars["index"]].Visible = true;
                            _matchingTilesDim[(int)tile.Vars["index"]].Vars["selectedAsAnswer"] = true;

                            // Only two distractors exist and each is disabled after one wrong
                            // drop, so this picks FirstIncorrect and then SecondIncorrect.
                            StateManager.GoToState(_numIncorrectThisWord == 1 ? MatchingGameFirstIncorrectStateIndex : MatchingGameSecondIncorrectStateIndex);
                        }

                        tile.Disable();
                        _correctTileHi1.Visible = false;
                        _correctTileHi2.Visible = false;
                        tile.Vars["selectedAsAnswer"] = true;
                        _matchingTilesDim[(int)tile.Vars["index"]].Vars["selectedAsAnswer"] = true;
                    }
                    else
                    {
                        tile.Location = (Point)tile.Vars["originalLocation"];
                        _correctTileHi1.Visible = false;
                        _correctTileHi2.Visible = false;
                    }
                };
            }

            // Audio columns in the same order as _itemTypes, so index[i] is tile i's clip.
            var index = new[] { Correct1Audio, Correct2Audio, Distractor1Audio, Distractor2Audio };

            for (var i = 0; i < 4; i++)
            {
                // Text items are sized to the tile minus the padding, reparented to the tile and
                // placed at (10, 0) inside it. The dim copy mirrors this on the dim tile. Both
                // copies carry the item's clip, which PressBegan plays.
                if (_itemsAreText)
                {
                    ((IText)_matchingItems[i]).FontFamily = FontFamily.Andika;
                    ((IText)_matchingItems[i]).VerticalContentAlignment = VerticalContentAlignment.Middle;
                    ((IText)_matchingItems[i]).TextAlignment = TextAlignment.Center;
                    ((IText)_matchingItems[i]).SetColor(Colors.Black);
                    ((IText)_matchingItems[i]).SetHighlightColor(232, 83, 15);
                    ((IText)_matchingItems[i]).FontSize = 20;

                    _matchingItems[i].Vars["audio"] = InitializeAudio(_tronData[_wordNum][index[i]]);
                    _matchingItems[i].Vars["isText"] = true;
                    // Items 0 and 1 are the correct ones, matching the order in _itemTypes.
                    _matchingItems[i].Vars["isCorrect"] = i < 2;

                    _matchingItems[i].Width = _matchingTiles[i].Width - MatchingTileWidthOffset - 20;
                    _matchingItems[i].Height = _matchingTiles[i].Height - MatchingTileHeightOffset;

                    _matchingItems[i].ChangeParentTo(_matchingTiles[i], false);

                    ((IText)_matchingItems[i]).SetText(_tronData[_wordNum][_itemTypes[i]]);
                    _matchingItems[i].Location = new Point(10, 0);

                    ((IText)_matchingItemsDim[i]).FontFamily = FontFamily.Andika;
                    ((IText)_matchingItemsDim[i]).VerticalContentAlignment = VerticalContentAlignment.Middle;
                    ((IText)_matchingItemsDim[i]).TextAlignment = TextAlignment.Center;
                    ((IText)_matchingItemsDim[i]).SetColor(Colors.Black);
                    ((IText)_matchingItemsDim[i]).SetHighlightColor(232, 83, 15);
                    ((IText)_matchingItemsDim[i]).FontSize = 20;

                    _matchingItemsDim[i].Vars["audio"] = InitializeAudio(_tronData[_wordNum][index[i]]);
                    _matchingItemsDim[i].Vars["isText"] = true;
                    _matchingItemsDim[i].Vars["isCorrect"] = i < 2;

                    _matchingItemsDim[i].Width = _matchingTilesDim[i].Width - MatchingTileWidthOffset - 20;
                    _matchingItemsDim[i].Height = _matchingTiles[i].Height - MatchingTileHeightOffset;

                    _matchingItemsDim[i].ChangeParentTo(_matchingTilesDim[i], false);

                    ((IText)_matchingItemsDim[i]).SetText(_tronData[_wordNum][_itemTypes[i]]);
                    _matchingItemsDim[i].Location = new Point(10, 0);
                }
                else
                {
                    // Pictures are placed at the tile's center with the registration point
                    // centered, then nudged 3 right and 4 down. For example, a 200×140 tile puts
                    // the picture at (100, 70). The dim copy is grayed.
                    var itemLocation = new Point();

                    itemLocation.X += _matchingTiles[i].Width / 2;
                    itemLocation.Y += _matchingTiles[i].Height / 2;

                    _matchingItems[i].Vars["audio"] = null;
                    _matchingItems[i].Vars["isText"] = false;
                    _matchingItems[i].Vars["isCorrect"] = i < 2;

                    _matchingItems[i].ChangeParentTo(_matchingTiles[i], false);
                    _matchingItems[i].Location = itemLocation;
                    _matchingItems[i].CenterRegPoint(false, true, false);
                    _matchingItems[i].RegPoint = new Point(_matchingItems[i].RegPoint.X + 3, _matchingItems[i].RegPoint.Y + 4);

                    ((IGraphic)_matchingItemsDim[i]).Gray();
                    _matchingItemsDim[i].Vars["audio"] = null;
                    _matchingItemsDim[i].Vars["isText"] = false;
                    _matchingItemsDim[i].Vars["isCorrect"] = i < 2;

                    _matchingItemsDim[i].ChangeParentTo(_matchingTilesDim[i], false);
                    _matchingItemsDim[i].Location = itemLocation;
                    _matchingItemsDim[i].CenterRegPoint(false, true, false);
                    _matchingItemsDim[i].RegPoint = new Point(_matchingItemsDim[i].RegPoint.X + 3, _matchingItemsDim[i].RegPoint.Y + 4);
                }

                _matchingItems[i].Vars["index"] = _matchingItemsDim[i].Vars["index"] = i;
                // Dim tiles stay hidden until an answer or the final board reveals them.
                _matchingTilesDim[i].Visible = false;

            }

            _numCorrectThisWord = 0;
            _numIncorrectThisWord = 0;
        }

        /// <summary>
        /// Replaces the header word with a new text for row _wordNum, sized to the word highlight,
        /// and stores the row's type in _phraseOrWord. Disposing the old text also discards the
        /// drag handlers that SetupTargetWord attached to it.
        /// </summary>
        private void CreateTargetWord()
        {
            if (_targetWordText != null)
            {
                _targetWordText.Dispose();
                _targetWordText = null;
            }

            var targetText = _tronData[_wordNum][TargetWord];

            _targetWordText = InitializeText(targetText, 47);
            _targetWordText.FontFamily = FontFamily.SegoeUI;
            _targetWordText.Width = _wordHighlight.Width;
            _targetWordText.Height = _wordHighlight.Height;
            _targetWordText.Location = TargetWordLocation;
            _targetWordText.TextAlignment = TextAlignment.Center;
            _targetWordText.VerticalContentAlignment = VerticalContentAlignment.Middle;
            _targetWordText.PressEventRegionType = TextPressEventRegionType.Sprite;
            _targetWordText.SetColor(Colors.Black);
            _targetWordText.SetHighlightColor(232, 83, 15);
            _targetWordText.ZIndex = TargetWordZIndex;

            _phraseOrWord = _tronData[_wordNum][TargetType];
        }

        /// <summary>
        /// Makes the header word a drag source for the cloze task. On press it shrinks to the
        /// sentence font and centers on the pointer. While moving it voices the sentence it passes
        /// over. On release it judges the drop and snaps back to the header.
        /// </summary>
        private void SetupTargetWord()
        {

            _targetWordText.PressBegan += (s, e) =>
            {
                _targetWordText.StopFlashing();

                // Takes the sentence font size and the word's natural size, centered on the press
                // point. For example, a press at (400, 300) with a 120×40 word places it at (340,
                // 280).
                _targetWordText.FontSize = _clozeSentenceTexts[0].FontSize;
                _targetWordText.Width = _targetWordText.NaturalWidth;
                _targetWordText.Height = _targetWordText.NaturalHeight;
                _targetWordText.Location = new Point(e.Point.X - (_targetWordText.Width / 2),
                    e.Point.Y - (_targetWordText.Height / 2));
            };

            _targetWordText.PressMoved += (sender, args) =>
            {
                _targetWordText.Location = new Point(args.Point.X - (_targetWordText.Width / 2),
                    args.Point.Y - (_targetWordText.Height / 2));

                foreach (var sentence in _clozeSentenceTexts)
                {
                    var index = (int)sentence.Vars["index"];

                    // Only the first overlapped sentence is handled. It plays unless it is the
                    // sentence last started and audio is still running, so hovering does not
                    // restart the clip.
                    if (((ISprite)sender).IsCollidingWith(sentence) && (_indexSentencePlaying != index || AudioManager.IsFinished))
                    {
                        sentence.StopFlashing();

                        _indexSentencePlaying = (int)sentence.Vars["index"];
                        var indexOfOther = _indexSentencePlaying == 1 ? 0 : 1;
                        _clozeSentenceTexts[indexOfOther].StopFlashing();

                        switch (_indexSentencePlaying)
                        {
                            case 0:
                                _sentenceBoxHighlight1.Visible = true;
                                _sentenceBoxHighlight2.Visible = false;
                                break;
                            case 1:
                                _sentenceBoxHighlight2.Visible = true;
                                _sentenceBoxHighlight1.Visible = false;
                                break;

                        }

                        var audio = (IAudio)sentence.Vars["sentenceAudio"];
                        AudioManager.Play(audio);
                        break;
                    }
                }
            };

            _targetWordText.PressEnded += (sender, args) =>
            {
                // Audio stops on any release. The overlap check then picks the next state, and the
                // word goes back to the header whether or not a sentence was hit.
                AudioManager.InterruptAudio();

                _sentenceBoxHighlight1.Visible = false;
                _sentenceBoxHighlight2.Visible = false;

                foreach (var sentence in _clozeSentenceTexts)
                {
                    if (((ISprite)sender).IsCollidingWith(sentence))
                    {
                        if ((bool)sentence.Vars["isCorrect"])
                            StateManager.GoToState(PutWordInSentenceCorrectStateIndex);
                        else
                            StateManager.GoToState(PutWordInSentenceIncorrectStateIndex);
                        break;
                    }
                }

                _targetWordText.Location = TargetWordLocation;
                _targetWordText.FontSize = TargetWordFontSize;
                _targetWordText.Width = _wordHighlight.Width;
                _targetWordText.Height = _wordHighlight.Height;
            };
        }

        /// <summary>
        /// Shared by both matching title buttons. Any other section whose On image is showing
        /// reverts to its Active button, and audio is interrupted. The flags then pick the target:
        /// the showoff when done, MatchingGame with a door close once started, otherwise setup.
        /// </summary>
        private void MatchingTitleOnBtnPressed_Internal(object sender, PressEventArgs pressEventArgs)
        {
            _targetWordText.StopFlashing();
            if (_definitionTitleOnBtn.Visible) ShowDefinitionActiveButton();
            if (_sentenceTitleOnBtn.Visible) ShowSentenceActiveButton();

            var button = (IButtonSprite)sender;
            button.StopFlashing();
            AudioManager.InterruptAudio();
            // Drops whatever the current state registered with WaitFor before switching state.
            StateManager.ClearWaitEvents();

            if (_matchingGameDone == true)
                StateManager.GoToState(MatchingGameShowoffStateIndex);
            else
            {
                if (_hasStartedMatchingGame == true)
                {
                    _playDoorCloseAnimation = true;
                    StateManager.GoToState(MatchingGameStateIndex);
                }
                else
                {
                    _playDoorCloseAnimation = false;
                    StateManager.GoToState(MatchingGameSetupStateIndex);
                }
            }
        }

        /// <summary>
        /// Pressing the On image disables both matching buttons, then shows the Active button,
        /// which ShowMatchingActiveButton re-enables, before the shared routing.
        /// </summary>
        private void MatchingTitleOnBtnPressed(object sender, PressEventArgs pressEventArgs)
        {
            DisableUserInput(true);
            DisableMatchingButtons();
            ShowMatchingActiveButton();

            MatchingTitleOnBtnPressed_Internal(sender, pressEventArgs);
        }

        /// <summary>
        /// Pressing the Active button switches it to the On image, marking matching as the current
        /// section.
        /// </summary>
        private void MatchingTitleActiveBtnPressed(object sender, PressEventArgs pressEventArgs)
        {
            DisableUserInput(true);
            ShowMatchingOnButton();

            MatchingTitleOnBtnPressed_Internal(sender, pressEventArgs);
        }

        /// <summary>
        /// Any other section whose On image is showing reverts to Active, then audio and pending
        /// waits are cleared and the sentence task restarts from interaction 0.
        /// </summary>
        private void SentenceTitleBtnPressed_Internal(object sender, PressEventArgs pressEventArgs)
        {
            _targetWordText.StopFlashing();

            if (_matchingTitleOnBtn.Visible) ShowMatchingActiveButton();
            if (_definitionTitleOnBtn.Visible) ShowDefinitionActiveButton();

            var button = (IButtonSprite)sender;
            button.StopFlashing();
            AudioManager.InterruptAudio();
            StateManager.ClearWaitEvents();

            StateManager.GoToState(PutWordInSentenceStateIndex);
        }

        private void SentenceTitleOnBtnPressed(object sender, PressEventArgs pressEventArgs)
        {
            DisableUserInput(true);
            DisableSentenceButtons();
            ShowSentenceActiveButton();
            SentenceTitleBtnPressed_Internal(sender, pressEventArgs);
        }

        private void SentenceTitleActiveBtnPressed(object sender, PressEventArgs pressEventArgs)
        {
            DisableUserInput(true);
            ShowSentenceOnButton();
            SentenceTitleBtnPressed_Internal(sender, pressEventArgs);
        }

        /// <summary>
        /// From the intro, the definition button starts DefineWordOrPhrase. Anywhere else it saves
        /// the current point, as the translate handlers do, and goes to DefinitionShowoff.
        /// </summary>
        private void DefinitionTitleBtnPressed_Internal(object sender, PressEventArgs pressEventArgs)
        {
            _targetWordText.StopFlashing();

            if (_matchingTitleOnBtn.Visible)
                ShowMatchingActiveButton();
            if (_sentenceTitleOnBtn.Visible)
                ShowSentenceActiveButton();

            var button = (IButtonSprite)sender;
            button.StopFlashing();
            AudioManager.InterruptAudio();
            StateManager.ClearWaitEvents();

            if (StateManager.State == IntroVideoStateIndex)
                StateManager.GoToState(DefineWordOrPhraseStateIndex);
            else
            {
                _returnState = StateManager.State;
                _returnInteraction = StateManager.Interaction;
                _enableUserInput = true;
                StateManager.GoToState(DefinitionShowoffStateIndex);
            }
        }

        private void DefinitionTitleOnBtnPressed(object sender, PressEventArgs pressEventArgs)
        {
            DisableUserInput(true);
            DisableDefinitionButtons();
            ShowDefinitionActiveButton();
            DefinitionTitleBtnPressed_Internal(sender, pressEventArgs);
        }

        private void DefinitionTitleActiveBtnPressed(object sender, PressEventArgs pressEventArgs)
        {
            DisableUserInput(true);
            ShowDefinitionOnButton();
            DefinitionTitleBtnPressed_Internal(sender, pressEventArgs);
        }

        /// <summary>
        /// Tapping a sentence runs the same overlap test as the drag handler, with the pressed
        /// sentence as the sprite. The first sentence it overlaps is highlighted and voiced, unless
        /// that sentence is already the one playing.
        /// </summary>
        private void OnSentencePressed(object sender, PressEventArgs args)
        {
            foreach (var sentence in _clozeSentenceTexts)
            {
                var index = (int)sentence.Vars["index"];
                if (((ISprite)sender).IsCollidingWith(sentence) && (_indexSentencePlaying != index || AudioManager.IsFinished))
                {
                    sentence.StopFlashing();

                    _indexSentencePlaying = (int)sentence.Vars["index"];
                    var indexOfOther = _indexSentencePlaying == 1 ? 0 : 1;
                    _clozeSentenceTexts[indexOfOther].StopFlashing();

                    switch (_indexSentencePlaying)
                    {
                        case 0:
                            _sentenceBoxHighlight1.Visible = true;
                            _sentenceBoxHighlight2.Visible = false;
                            break;
                        case 1:
                            _sentenceBoxHighlight2.Visible = true;
                            _sentenceBoxHighlight1.Visible = false;
                            break;
                    }
                        
                    var audio = (IAudio)sentence.Vars["sentenceAudio"];
                    AudioManager.Play(audio);
                    break;
                }
            }
        }

        /// <summary>
        /// On each cue point, the current sentence's highlight is cleared and the nth occurrence of
        /// the cue word is highlighted, counting from when the clip started. For example, in "the
        /// cat saw the dog" the second "the" cue highlights the second "the". _indexSentencePlaying
        /// must be 0 or 1, which both play paths set before calling Play.
        /// </summary>
        private void SentenceAudioOnCuePointReached(object sender, CuePointReachedEventArgs cuePointReachedEventArgs)
        {
            _clozeSentenceTexts[_indexSentencePlaying].UnHighlightAllText();

            // Lowercasing the cue word makes the counts and the highlight lookup ignore letter
            // case.
            var word = cuePointReachedEventArgs.Text.ToLower();

            if (_wordInstances.ContainsKey(word))
            {
                _wordInstances[word] = _wordInstances[word] + 1;
            }
            else
            {
                _wordInstances.Add(word, 1);
            }

            var instance = _wordInstances[word];
            _clozeSentenceTexts[_indexSentencePlaying].HighlightText(word, instance, true);
        }

        /// <summary>
        /// Runs while clip 28 plays and lights each slot not yet filled. It reads the flags that
        /// SetupNextMatchingTiles initializes, and clip 28 plays only in matching states that come
        /// after that setup.
        /// </summary>
        private void OnDragAudioStarted(object sender, AudioEventArgs audioEventArgs)
        {
            if (!(bool)_correctTileHi1.Vars["filled"])
            {
                _correctTileHi1.Visible = true;
            }

            if (!(bool)_correctTileHi2.Vars["filled"])
            {
                _correctTileHi2.Visible = true;
            }
        }

        private void OnDragAudioStopped(object sender, AudioEventArgs e)
        {
            _correctTileHi1.Visible = false;
            _correctTileHi2.Visible = false;
        }

        /// <summary>
        /// Drives visual cues from audio. Every clip start disables the word translate button. In
        /// the two matching states the prompt highlights the enabled tiles, and specific clips
        /// flash or highlight the control they refer to.
        /// </summary>
        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            _wordTransBtn.Disable();
            if (((StateManager.State == MatchingGameStateIndex || StateManager.State == MatchingGameFirstCorrectStateIndex)) && e.Audio == _audioToPlay)
            {
                foreach (var matchingTile in _matchingTiles.Where(matchingTile => matchingTile.IsEnabled))
                {
                    matchingTile.Highlight();
                }
            }
            switch (e.Audio.AudioName)
            {
                case "DSV_Alex_3":
                    _wordTransBtn.Highlight();
                    break;
                case "DSV_Alex_4":
                    _definitionTitleActiveBtn.StartFlashing();
                    break;
                case "DSV_Alex_5":
                    _defTransBtn.StartFlashing();
                    break;
                // Clip 6 flashes the next section's Active button. In the showoff states the
                // choice comes from _previousState, and previous states not listed here flash
                // nothing.
                case "DSV_Alex_6":
                    switch (StateManager.State)
                    {
                        case DefineWordOrPhraseStateIndex:
                        case MatchingGameFirstIncorrectStateIndex:
                            _matchingTitleActiveBtn.StartFlashing();
                            break;
                        case MatchingGameDoneStateIndex:
                            _sentenceTitleActiveBtn.StartFlashing();
                            break;
                        case MatchingGameShowoffStateIndex:
                        case DefinitionShowoffStateIndex:
                            switch (_previousState)
                            {
                                case MatchingGameStateIndex:
                                case MatchingGameFirstIncorrectStateIndex:
                                case MatchingGameSecondIncorrectStateIndex:
                                case MatchingGameFirstCorrectStateIndex:
                                    _matchingTitleActiveBtn.StartFlashing();
                                    break;
                                case PutWordInSentenceStateIndex:
                                case MatchingGameDoneStateIndex:
                                    _sentenceTitleActiveBtn.StartFlashing();
                                    break;
                            }
                            break;
                    }
                    break;

                // Highlights the enabled tiles, except in FirstIncorrect, where the definition
                // view is showing instead.
                case "DSV_Alex_12":

                    if (StateManager.State != MatchingGameFirstIncorrectStateIndex)
                    {
                        foreach (var matchingTile in _matchingTiles.Where(matchingTile => matchingTile.IsEnabled))
                        {
                            matchingTile.Highlight();
                        }
                    }
                    break;

                case "DSV_Alex_18":
                    NavBar.Highlight(NavBarButton.Booster);
                    break;

                case "DSV_Alex_26" :
                case "DSV_Alex_27":
                    _wordHighlight.Visible = true;
                    _targetWordText.StopFlashing();
                    break;

                // Clip 26b lights both sentence boxes while it plays.
                case "DSV_Alex_26b":
                    _sentenceBoxHighlight1.Visible = true;
                    _sentenceBoxHighlight2.Visible = true;
                    break;
            }
        }

        /// <summary>
        /// Mirrors AudioManager_AudioStarted. Each clip stop re-enables the word translate button,
        /// and each flash stops; title buttons are left highlighted. After clip 26b, the target
        /// word starts flashing.
        /// </summary>
        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            _wordTransBtn.Enable();
            if ((StateManager.State == MatchingGameStateIndex || StateManager.State == MatchingGameFirstCorrectStateIndex) && e.Audio == _audioToPlay)
            {
                foreach (var matchingTile in _matchingTiles)
                {
                    matchingTile.Unhighlight();
                }
            }
            switch (e.Audio.AudioName)
            {
                case "DSV_Alex_3":
                    _wordTransBtn.Unhighlight();
                    break;
                case "DSV_Alex_4":
                    _definitionTitleActiveBtn.StopFlashing();
                    _definitionTitleActiveBtn.Highlight();
                    break;

                case "DSV_Alex_5":
                    _defTransBtn.StopFlashing();
                    break;
                case "DSV_Alex_6":
                    switch (StateManager.State)
                    {
                        case DefineWordOrPhraseStateIndex:
                        case MatchingGameFirstIncorrectStateIndex:
                            _matchingTitleActiveBtn.StopFlashing();
                            _matchingTitleActiveBtn.Highlight();
                            break;
                        case MatchingGameDoneStateIndex:
                            _sentenceTitleActiveBtn.StopFlashing();
                            _sentenceTitleActiveBtn.Highlight();
                            break;
                        case MatchingGameShowoffStateIndex:
                        case DefinitionShowoffStateIndex:
                            switch (_previousState)
                            {
                                case MatchingGameStateIndex:
                                case MatchingGameFirstIncorrectStateIndex:
                                case MatchingGameSecondIncorrectStateIndex:
                                case MatchingGameFirstCorrectStateIndex:
                                    _matchingTitleActiveBtn.StopFlashing();
                                    _matchingTitleActiveBtn.Highlight();
                                    break;
                                case PutWordInSentenceStateIndex:
                                case MatchingGameDoneStateIndex:
                                    _sentenceTitleActiveBtn.StopFlashing();
                                    _sentenceTitleActiveBtn.Highlight();
                                    break;
                            }
                            break;
                    }
                    break;

                case "DSV_Alex_12":
                    foreach (var matchingTile in _matchingTiles)
                    {
                        matchingTile.Unhighlight();
                    }
                    break;

                case "DSV_Alex_18":
                    NavBar.Unhighlight(NavBarButton.Booster);
                    break;

                case "DSV_Alex_26" :
                case "DSV_Alex_27":
                    _wordHighlight.Visible = false;
                    break;

                case "DSV_Alex_26b":
                    _sentenceBoxHighlight1.Visible = false;
                    _sentenceBoxHighlight2.Visible = false;
                    _targetWordText.StartFlashing();
                    break;

            }
        }

        #endregion
    }
}
