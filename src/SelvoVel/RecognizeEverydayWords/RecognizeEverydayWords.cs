/*
 * Runs a picture-and-word activity as a state machine: StateManager calls the method tagged with
 * the current state number again and again, passing a growing Interaction number, and each switch
 * case is one step of that state. State 1 plays an intro video, and State 2 loads the dataset and
 * picks one of five carnival games. States 3 to 6 then ask one word at a time: one right picture
 * and two wrong ones, with States 4 and 5 handling first and second misses. After the last word,
 * the chosen game plays one turn per word answered without a miss, and State 7 reports the scores.
 * Press handlers and steps pass data through shared fields such as _screenClickLoc, _itemClicked,
 * _numTries and _itemsHit, so a handler must set them before it jumps to the step that reads them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTix;
using QuaviTix.Effects;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.Static;

namespace SelvoVel.RecognizeEverydayWords
{
    [ProductFeature(Product.Tadpole)]
    [ActivityVisibility(ReleaseLevel.PreProduction, ReleaseVisibility.Private)]
    public class RecognizeEverydayWords : Activity
    {
        /// <summary>
        /// State numbers for the word screen and the five game intros. Each game's round state is
        /// its intro number plus one, and the crane, dart and milk games also have a refill state
        /// at plus two, for example 20, 21 and 22.
        /// </summary>
        private const int TestState = 3;
        private const int BeanBagGameState = 10;
        private const int CraneGameState = 20;
        private const int DartGameState = 30;
        private const int MilkBottleGameState = 40;
        private const int PowerHammerGameState = 50;
        /// <summary>
        /// Vertical layout of the word screen: all three answer boxes are placed at Y 125, and all
        /// three icons at Y 262.
        /// </summary>
        private const int BoxY = 125;
        private const int IconY = 262;
        /// <summary>
        /// Volume passed to every sound effect in the word screen and the games, except the looping
        /// music.
        /// </summary>
        private const float SfxVolume = 0.5f;
        private const int IndicatorSpacingOffset = 32;
        /// <summary>
        /// X the crane claw and its toy travel to when carried away. At -200 they are left of the
        /// visible area.
        /// </summary>
        private const int OffScreenX = -200;
        /// <summary>
        /// Duration in milliseconds of the claw's move to the press point.
        /// </summary>
        private const int CraneMoveTime = 800;
        /// <summary>
        /// The carried toy is kept 100 px below the claw's saved rest Y, both while lifted and
        /// while carried off.
        /// </summary>
        private const int ToyOffset = 100;
        /// <summary>
        /// Supplies the per-dataset word list and the flags that say whether each word's pictures
        /// are animations.
        /// </summary>
        private readonly RecognizeEverydayWordsDataProvider _dynamicDataProvider;
        /// <summary>
        /// Maps each word's skill key to true if it was answered with no miss. It is filled once
        /// per word in State 6 and handed to the base class in State 7.
        /// </summary>
        private Dictionary<string, bool> _masteryData;
        /// <summary>
        /// Counts words answered with no miss. It also sets how many game turns are played, because
        /// every game ends when _numTries reaches this value.
        /// </summary>
        private int _masteredWords;
        private bool _incorrectResponse;
        /// <summary>
        /// One flag per word. Its length is used as the word count for the progress dots and for
        /// the last-word check in State 6.
        /// </summary>
        private bool[] _isAnimationData;
        /// <summary>
        /// Last press position. Every press handler writes it before jumping to the step that uses
        /// it to place the thrown object.
        /// </summary>
        private Point _screenClickLoc;
        /// <summary>
        /// Words in dataset order. The same index as _currentTargetIndex gives the word for the
        /// skill key, and the length is the summary total.
        /// </summary>
        private string[] _targetData;
        /// <summary>
        /// Zero-based index of the word being asked. It selects both the dataset entry and the
        /// 1-based media names in State 3.
        /// </summary>
        private int _currentTargetIndex;
        /// <summary>
        /// Array index of the icon picked wrongly. It is set by OnPressedIncorrect and read by
        /// States 4 and 5 to grey and replay that picture.
        /// </summary>
        private int _selectedIcon;
        /// <summary>
        /// Targets hit since the board was last filled in the crane, dart and milk games. Five hits
        /// with turns left trigger a refill.
        /// </summary>
        private int _itemsHit;
        /// <summary>
        /// Value from 0 to 4 that picks the test background, game intro audio, reward background
        /// and game state.
        /// </summary>
        private int _gameSelector;
        /// <summary>
        /// Turns taken in the current game, hits and misses alike. Each game ends when this equals
        /// _masteredWords.
        /// </summary>
        private int _numTries;
        /// <summary>
        /// Misses on the current word, from 0 to 2. State 6 reads it and then clears it.
        /// </summary>
        private int _numIncorrect;
        /// <summary>
        /// Left X of the three answer slots, 260 px apart.
        /// </summary>
        private readonly int[] _boxX = new int[] { 5, 265, 525 };
        /// <summary>
        /// Centre X of the icon in each slot, always the slot's box X plus 135.5.
        /// </summary>
        private readonly double[] _iconX = new double[] { 140.5, 400.5, 660.5 };
        private bool _areAnimations;
        /// <summary>
        /// Icons of the current word. Index 0 is always the correct picture, and index i belongs to
        /// box i.
        /// </summary>
        private ISprite[] _iconSprites;
        /// <summary>
        /// The sprite the last press is aimed at. On a miss it is the reward background, and the
        /// round steps compare against that to tell hit from miss.
        /// </summary>
        private ISprite _itemClicked;
        /// <summary>
        /// One spot per milk bottle bunch, indexed the same as _milkBottleMasks and _milkBottles.
        /// </summary>
        private readonly Point[] _milkLocs = new Point[] { new Point(158, 151), new Point(653, 151), new Point(413, 310), new Point(159, 440), new Point(658, 440) };

        private IGraphic _backgroundTestState;
        private IGraphic _backgroundRewardState;
        private IGraphic _targetBox1;
        private IGraphic _targetBox2;
        private IGraphic _targetBox3;
        /// <summary>
        /// Boxes in icon order. Box 0 always gets the correct-answer handler, whatever slot it is
        /// moved to.
        /// </summary>
        private IGraphic[] _targetBoxes;
        private IAudio _music;
        private IAudio _correctSfx;
        private IAudio _incorrectSfx;

        private IAudio _introAudio;
        private IAudio _instructNumCorrect;
        private IAudio _instructGameIntro;
        private IAudio _instruct2;
        private IAudio _instruct3;
        private IAudio _instruct3B;
        private IAudio _instruct4;
        private IAudio _instruct4B;
        private IAudio _instruct5;
        private IAudio _instruct6;
        private IAudio _instruct22;
        private IAudio _instruct24;
        /// <summary>
        /// Word prompt sequence built for each word in State 3 and replayed without waiting in
        /// State 4.
        /// </summary>
        private AudioSequence _instructState3;
        private IVideo _introVideo;
        /// <summary>
        /// One dot per word. States 4, 5 and 6 set a dot's status by the word index.
        /// </summary>
        private IProgressDots _progressDots;
        private readonly IProgressDotsFactory _progressDotsFactory;

        private IAnimation _beanBag;
        private IAnimation _beanBottomLeftStar;
        private IAnimation _beanBottomRightStar;
        private IAnimation _beanUpperLeftStar;
        private IAnimation _beanUpperRightStar;
        private IAnimation _beanNose;

        private IGraphic _beanNoseMask;
        private IGraphic _beanUpperLeftStarMask;
        private IGraphic _beanUpperRightStarMask;
        private IGraphic _beanBottomLeftStarMask;
        private IGraphic _beanBottomRightStarMask;

        private IAudio _beanbagThud;

        private IGraphic _craneClosed;
        private IGraphic _craneOpened;
        private IGraphic _craneBee;
        private IGraphic _craneCar;
        private IGraphic _craneGreenGuy;
        private IGraphic _cranePurpleGuy;
        private IGraphic _craneRocket;
        private IAudio _craneSound;
        private IAudio _craneReward;
        /// <summary>
        /// Claw rest point, saved at the start of every crane turn so the claw can return there.
        /// </summary>
        private double _origX;
        private double _origY;

        private IGraphic _blueBalloonPic;
        private IGraphic _greenBalloonPic;
        private IGraphic _redBalloonPic;
        private IGraphic _violetBalloonPic;
        private IGraphic _yellowBalloonPic;
        private IAudio _dartPop;
        private IAudio _dartThud;
        private IAnimation _dartAnimation;
        private IAnimation _blueBalloonAnimation;
        private IAnimation _greenBalloonAnimation;
        private IAnimation _redBalloonAnimation;
        private IAnimation _violetBalloonAnimation;
        private IAnimation _yellowBalloonAnimation;
        /// <summary>
        /// The five balloon animations, kept so State 32 can dispose them all before refilling.
        /// </summary>
        private List<IAnimation> _baloonAnimations;
        /// <summary>
        /// Every dart thrown so far. The last node is the dart for the current round.
        /// </summary>
        private LinkedList<IAnimation> _darts;
        /// <summary>
        /// Wait event from the last pop animation, used to let it finish before a refill.
        /// </summary>
        private WaitEvent _baloonPopWaitEvent;

        /// <summary>
        /// Bottles indexed as [bunch][bottle], five bunches of five.
        /// </summary>
        private IGraphic[][] _milkBottles;
        private IGraphic[] _milkBottleMasks;
        private IAudio _milkThud;
        private IAudio _milkMissThud;
        private IAnimation _milkBaseBall;
        /// <summary>
        /// Bunch objects by bunch index. _selectedMilkBunch is the one the last press hit.
        /// </summary>
        private MilkBottles[] _milkBottlesOnScreen;
        private MilkBottles _selectedMilkBunch;

        /// <summary>
        /// The pressable board of the hammer game. Pressing it counts as a hit.
        /// </summary>
        private IGraphic _hammerMask;
        private IAnimation _chloeHammer;
        private IAnimation _hammerContraption;
        private IAudio _hammerHit;
        private IAudio _hammerBell;

        public RecognizeEverydayWords(ActivityDependencies dependencies, IProgressDotsFactory progressDotsFactory)
            : base(dependencies)
        {
            // Wraps the base class's DynamicDataProvider, so word data is looked up through the
            // same source as the activity's DataSet.
            _dynamicDataProvider = new RecognizeEverydayWordsDataProvider(DynamicDataProvider);
            _progressDotsFactory = progressDotsFactory;
        }

        /// <summary>
        /// Mastery counters are cleared only here, so they gather results across every word of the
        /// run.
        /// </summary>
        protected override void Init()
        {
            _masteredWords = 0;
            _masteryData = new Dictionary<string, bool>();
        }

        #region Test Seams

        /// <summary>
        /// Protected read-only accessors that expose private state to subclasses. None of them
        /// change anything.
        /// </summary>
        protected IGraphic[] test_targetBoxes
        {
            get { return _targetBoxes; }
        }

        protected ISprite test_itemClicked
        {
            get { return _itemClicked; }
        }

        protected IGraphic test_blueBalloonPic
        {
            get { return _blueBalloonPic; }
        }

        protected IGraphic test_greenBalloonPic
        {
            get { return _greenBalloonPic; }
        }

        protected IGraphic test_redBalloonPic
        {
            get { return _redBalloonPic; }
        }

        protected IGraphic test_violetBalloonPic
        {
            get { return _violetBalloonPic; }
        }

        protected IGraphic test_yellowBalloonPic
        {
            get { return _yellowBalloonPic; }
        }

        protected IGraphic test_beanBottomLeftStarMask
        {
            get { return _beanBottomLeftStarMask; }
        }

        protected IGraphic test_beanBottomRightStarMask
        {
            get { return _beanBottomRightStarMask; }
        }

        protected IGraphic test_beanUpperLeftStarMask
        {
            get { return _beanUpperLeftStarMask; }
        }

        protected IGraphic test_beanUpperRightStarMask
        {
            get { return _beanUpperRightStarMask; }
        }

        protected IGraphic test_beanNoseMask { get { return _beanNoseMask; } }

        protected Point[] test_milkLocs { get { return _milkLocs; } }

        protected IGraphic test_craneBee { get { return _craneBee; } }
        protected IGraphic test_craneCar { get { return _craneCar; } }
        protected IGraphic test_craneGreenGuy { get { return _craneGreenGuy; } }
        protected IGraphic test_cranePurpleGuy { get { return _cranePurpleGuy; } }
        protected IGraphic test_craneRocket { get { return _craneRocket; } }

        protected IGraphic test_hammerMask { get { return _hammerMask; } }

        protected int test_masteredWords { get { return _masteredWords; } }

        protected int test_numTries { get { return _numTries; } }

        protected int test_gameSelector { get { return _gameSelector; } }

        protected int test_itemsHit { get { return _itemsHit; } }

        #endregion

        #region State1, Start Screen

        [State(1)]
        public void State1()
        {
            // Each case runs once in order. The default keeps repeating the last step, so the
            // state waits there until a GoToState moves on.
            switch (StateManager.Interaction)
            {
                case 0:
                    // Step 0 only creates the intro media. The video is placed at the screen
                    // origin in the next step, before anything plays.
                    _introVideo = InitializeVideo("intro_vid", null, true);
                    _introAudio = InitializeAudio("intro", AudioType.Audio, AudioRequirement.All, true);
                    break;
                case 1:
                    _introVideo.Location = new Point(0,0);
                    break;
                case 2:
                    AudioManager.Play(_introAudio, false);
                    // The state waits on the video rather than on the audio. The next step starts
                    // when the video ends.
                    StateManager.WaitFor(_introVideo.Play());
                    break;
                case 3:
                    // The intro is over, so the run moves to setup. State 2 disposes the video in
                    // its first step.
                    StateManager.GoToState(2);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion//State1, Start Screen

        #region State2, Instructional Screen

        [State(2)]
        public void State2()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The intro video is no longer needed once setup starts, so it is disposed
                    // here.
                    _introVideo.Dispose();
                    // Per-run counters start at zero here. _masteredWords and _masteryData are
                    // reset in Init instead.
                    _currentTargetIndex = 0;
                    _numTries = 0;
                    // Both arrays come from the same DataSet and are indexed by word. State 6 uses
                    // one length for the end check and State 7 the other for the total, so they
                    // must be the same length.
                    _isAnimationData = _dynamicDataProvider.GetIsAnimationData(DataSet);
                    _targetData = _dynamicDataProvider.GetDatasetData(DataSet);
                    _numIncorrect = 0;
                    // The switch in State 6 handles values 0 through 4. The same value picks the
                    // test background, the game intro audio, the reward background and which
                    // carnival game is played.
                    _gameSelector = Random(5);

                    // The game number picks the background. For example, 2 loads
                    // "backgroundTestState2".
                    _backgroundTestState = InitializeGraphic("backgroundTestState" + _gameSelector); 
                    // All three boxes use the same image, but each gets its own highlight sprite
                    // so they can be highlighted one at a time.
                    _targetBox1 = InitializeGraphic("targetBox");
                    _targetBox2 = InitializeGraphic("targetBox");
                    _targetBox3 = InitializeGraphic("targetBox");
                                        
                    _targetBox1.HighlightSprite = InitializeGraphic("targetBox_hi", _targetBox1);
                    _targetBox2.HighlightSprite = InitializeGraphic("targetBox_hi", _targetBox2);
                    _targetBox3.HighlightSprite = InitializeGraphic("targetBox_hi", _targetBox3);

                    _targetBox1.Vars["picture"] = null;
                    _targetBox1.Vars["picture"] = null;
                    _targetBox1.Vars["picture"] = null;

                    _targetBoxes = new[] { _targetBox1, _targetBox2, _targetBox3 };

                    // The intro is loaded by the same number, so it always matches the game State
                    // 6 will go to.
                    _instructGameIntro = InitializeAudio("gameIntro" + _gameSelector);
                    _instruct2 = InitializeAudio("instruct2");
                    _instruct3 = InitializeAudio("instruct3", AudioType.Instruction, AudioRequirement.NonGerman);
                    _instruct3B = InitializeAudio("instruct3b", AudioType.Instruction, AudioRequirement.NonGerman);
                    _instruct4 = InitializeAudio("instruct4", AudioType.Instruction, AudioRequirement.NonGerman);
                    _instruct4B = InitializeAudio("instruct4b", AudioType.Audio, AudioRequirement.NonGerman); 
                    _instruct5 = InitializeAudio("instruct5");
                    _instruct6 = InitializeAudio("instruct6");
                    _instruct22 = InitializeAudio("instruct22");
                    _instruct24 = InitializeAudio("instruct24");
                    _music = InitializeAudio("CarnivalMusic", AudioType.Sfx);
                    
                    // One progress dot is created per item in the dataset. The length of
                    // _isAnimationData is taken as the item count here and is also used for the
                    // last-word check in State 6.
                    _progressDots = _progressDotsFactory.Create(_isAnimationData.Length, 5);                   
                    // The next step initialises and shows the dots, so it waits here until their
                    // media has downloaded.
                    StateManager.WaitFor(_progressDots.Download());
                    break;
                case 1:
                    _progressDots.Initialize();
                    // The dots are centred at Y 555, below the boxes and icons.
                    _progressDots.CenterOnScreenAtY(555);
                    NavBar.LegacyShow(false, false);
                    _progressDots.Show();
                    _backgroundTestState.Location = new Point(0, 0);
                    // These starting box positions are replaced in State 3, where each word moves
                    // every box to its shuffled slot.
                    _targetBox1.Location = new Point(_boxX[0], BoxY);
                    _targetBox2.Location = new Point(_boxX[1], BoxY);
                    _targetBox3.Location = new Point(_boxX[2], BoxY);

                    AudioManager.PlaySfx(_music, 1, true, false);
   
                    var itemCount = _isAnimationData.Length;
                    var itemOffset = itemCount % 2 != 0 ? 0 : 5;

                    // The feedback sounds are loaded before State 3 opens input, so they exist for
                    // the first answer.
                    _correctSfx = InitializeAudio("correct_sfx", AudioType.Sfx);
                    _incorrectSfx = InitializeAudio("incorrect_sfx", AudioType.Sfx);
                    break;
                case 2:
                    // Setup is done, and the first word is asked.
                    StateManager.GoToState(3);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion//State2, Instructional Screen

        #region State 3, Associate Words with Pictures

        [State(3)]
        public void State3()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Sprites from the previous word are stopped and disposed before new ones are
                    // made. Animations are stopped first so they do not keep running once
                    // disposed.
                    if (_iconSprites != null)
                    {
                        foreach (var sprite in _iconSprites)
                        {
                            if (sprite != null)
                            {
                                var animation = sprite as IAnimation;
                                if (animation != null)
                                    animation.Stop();
                                sprite.Dispose();
                            }
                        }
                    }
                    
                    // The flag is set from the current word's data below. A word's three pictures
                    // are either all animations or all still graphics.
                    _areAnimations = false;
                    _iconSprites = new ISprite[3];
                    // Media names are 1-based, so word index 0 loads "icon1.1", "icon1.2" and
                    // "icon1.3".
                    var currentIndex = _currentTargetIndex + 1;
                    var iconName1 = "icon" + currentIndex + ".1";
                    var iconName2 = "icon" + currentIndex + ".2";
                    var iconName3 = "icon" + currentIndex + ".3";
                    if (_isAnimationData[_currentTargetIndex])
                    {
                        _areAnimations = true;
                        _iconSprites[0] = InitializeAnimation(iconName1);
                        _iconSprites[1] = InitializeAnimation(iconName2);
                        _iconSprites[2] = InitializeAnimation(iconName3);
                    }
                    else
                    {
                        _iconSprites[0] = InitializeGraphic(iconName1);
                        _iconSprites[1] = InitializeGraphic(iconName2);
                        _iconSprites[2] = InitializeGraphic(iconName3);
                    }

                    // Boxes greyed by misses on the previous word are restored before the new word
                    // is shown.
                    foreach (var targetBox in _targetBoxes)
                        targetBox.Ungray();
                    break;
                case 1:
                    foreach (var icon in _iconSprites)
                    {
                        // Each icon's sentence audio is found by renaming its media, e.g.
                        // "icon2.1" becomes "audio2.1". The audio is stored on the sprite so later
                        // states can replay it.
                        icon.Vars["IconAudio"] = InitializeAudio(icon.MediaName.Replace("icon", "audio"),
                            AudioType.SentenceDescription);

                        // Icons are sized to 125 by 125 here, before positioning. The centring in
                        // the next step relies on that size.
                        icon.Resize(125, 125);
                    }

                    if (_areAnimations)
                    {
                        foreach (var icon in _iconSprites)
                        {
                            icon.Resize(125, 125);
                        }
                    }
                    break;
                case 2:
                    // randomPositions marks taken slots. For example, icon 0 may draw slot 2, icon
                    // 1 draws 2 again and redraws until it gets 0 or 1, and icon 2 takes the slot
                    // that is left.
                    var randomPositions = new bool[_iconX.Length];
                    var randomNumber = new Random();
                    for (var i = 0; i < _iconSprites.Length; i++)
                    {
                        // Rejection sampling draws slots until it finds a free one. This ends only
                        // because there are exactly as many slots in _iconX as there are icons, so
                        // every icon finds a free slot.
                        var iconIndex = randomNumber.Next(randomPositions.Length);
                        while(randomPositions[iconIndex])
                        {
                            iconIndex = randomNumber.Next(randomPositions.Length);
                        }
                        randomPositions[iconIndex] = true;

                        if (_areAnimations)
                        {
                            // The box and its icon move to the same random slot. The icon is
                            // centred at _iconX, which is the box's left edge plus 135.5 (5 +
                            // 135.5 = 140.5 for slot 0).
                            _targetBoxes[i].Location = new Point(_boxX[iconIndex], BoxY);
                            // Animations are positioned by their top-left corner, so half the
                            // width and height is subtracted here. Graphics instead get a centred
                            // RegPoint and are placed at the slot centre directly.
                            _iconSprites[i].Location = new Point(_iconX[iconIndex] - _iconSprites[i].Width/2,
                                IconY - _iconSprites[i].Height/2);
                        }
                        else
                        {
                            _targetBoxes[i].Location = new Point(_boxX[iconIndex], BoxY);
                            _iconSprites[i].RegPoint = new Point(_iconSprites[i].Width/2, _iconSprites[i].Height/2);
                            _iconSprites[i].Location = new Point(_iconX[iconIndex], IconY);
                        }

                         // Every icon gets the same fixed ZIndex of 11 for drawing order.
                         _iconSprites[i].ZIndex = 11;
                        
                         // The press handler reads "index" to know which icon was chosen. It must
                         // hold the icon's array index, not the shuffled slot.
                         _targetBoxes[i].Vars["index"] = i;
                        
                        if (_areAnimations)
                        {
                            var animation = (IAnimation) _iconSprites[i];
                            // Animated icons loop for the whole word. State 6 stops the wrong
                            // ones, and State 3 stops them all before disposing them.
                            animation.Loop = true;
                            animation.Play();
                        }

                        // Only box 0 leads to the correct state. Boxes 1 and 2 advance the state
                        // by one, so a first wrong pick goes from State 3 to 4 and a second from 4
                        // to 5.
                        switch (i)
                        {
                            case 0:
                                _targetBoxes[i].Pressed += OnPressedCorrect;
                                break;
                            case 1:
                                _targetBoxes[i].Pressed += OnPressedIncorrect;
                                break;
                            case 2:
                                _targetBoxes[i].Pressed += OnPressedIncorrect;
                                break;
                        }
                    }

                    // The general instruction plays only before the first word. Later words go
                    // straight to the word prompt.
                    if (_currentTargetIndex == 0)
                        StateManager.WaitFor(AudioManager.Play(_instruct2));

                    // English learners hear the word twice and then the instruction. Other
                    // languages hear the instruction, the word and then a closing phrase.
                    _instructState3 = Student.L1 == Language.English
                        ? InitializeAudioSequence(new[] {(IAudio)_iconSprites[0].Vars["IconAudio"], (IAudio)_iconSprites[0].Vars["IconAudio"], _instruct3})
                        : InitializeAudioSequence(new IAudio[] {_instruct3, (IAudio)_iconSprites[0].Vars["IconAudio"], _instruct3B});

                    break;
                case 3:
                    // The state waits for the word prompt before the next step enables the boxes.
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instructState3));

                    //Find the right picture
                    // wait for the user to select the right one 
                    // if right one go to next round
                    break;
                case 4:
                    // Boxes are enabled only after the prompt has finished, so a press cannot come
                    // in while it plays.
                    foreach (var targetBox in _targetBoxes)
                        targetBox.Enable();
                    break;
                case 5:
                    // This flag is reset before every new word. Any visit to State 4 or 5 sets it,
                    // and State 6 uses it to decide whether the word counts as mastered.
                    _incorrectResponse = false; //Used for collecting state & KMS
                    // From here the default case keeps repeating until a box handler changes the
                    // state.
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Any press on box 0 ends the word, whether it comes from State 3, 4 or 5. Input is
        /// disabled first so a second press cannot be handled before State 6 starts.
        /// </summary>
        private void OnPressedCorrect(object sender, PressEventArgs pressEventArgs)
        {
            DisableUserInput();
            StateManager.GoToState(6);
        }

        private void OnPressedIncorrect(object sender, PressEventArgs pressEventArgs)
        {
            DisableUserInput();
            // The box's "index" var equals its icon index because State 3 stores i there. States 4
            // and 5 use it to grey and replay that picture.
            _selectedIcon = (int)((ISprite)sender).Vars["index"];
            // The target is relative to the current state. The first miss, made from State 3,
            // lands in State 4; the second, made from State 4, lands in State 5.
            StateManager.GoToState(StateManager.State + 1);
        }

        #endregion//State 3, Associate Words with Pictures

        #region State4, Incorrect Response 1

        //Incorrect Response #1
        [State(4)]
        public void State4()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Counts this miss. State 6 reads the count to choose the booster and dot
                    // status.
                    _numIncorrect += 1;

                    DisableUserInput();
                    _incorrectResponse = true; //Used for collecting state & KMS

                    //Disable incorrect picture
                    _targetBoxes[_selectedIcon].Disable();
                    _targetBoxes[_selectedIcon].Gray();

                    // The word's dot is marked at once. After one miss, State 6 changes it to
                    // CorrectWithErrors. After two, it stays Incorrect.
                    _progressDots.SetStatus(ProgressStatus.Incorrect, _currentTargetIndex);

                    StateManager.WaitFor(AudioManager.PlaySfx(_incorrectSfx, SfxVolume));
                    break;
                case 1:
                    // The wrong picture's own word is played so the learner hears what was picked.
                    // The picture is then greyed, and its box was disabled so it cannot be picked
                    // again.
                    StateManager.WaitFor(AudioManager.Play((IAudio)_iconSprites[_selectedIcon].Vars["IconAudio"]));
                    if (_areAnimations)
                    {
                        ((IAnimation)_iconSprites[_selectedIcon]).Gray();
                    }
                    else
                        ((IGraphic)_iconSprites[_selectedIcon]).Gray();
                    break;
                case 2:
                    // The word prompt is replayed without waiting, and input reopens at the same
                    // time.
                    AudioManager.PlayInstruction(_instructState3);
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion //State4, Incorrect Response 1

        #region State5, Incorrect Response 2

        //Incorrect Response #2
        [State(5)]
        public void State5()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    
                    DisableUserInput();
                    _numIncorrect += 1;
                    // The second wrong box is now disabled as well, so box 0 is the only box left
                    // that can be pressed.
                    _targetBoxes[_selectedIcon].Disable();
                    _targetBoxes[_selectedIcon].Gray();
                    _progressDots.SetStatus(ProgressStatus.Incorrect, _currentTargetIndex);
                    // A second miss on the same word adds a red booster bit. The correct picture
                    // is then highlighted and flashed so the learner can finish the word.
                    RewardManager.AddBoosterBit(BoosterBitColor.Red);

                    StateManager.WaitFor(AudioManager.PlaySfx(_incorrectSfx, SfxVolume));                    
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.Play((IAudio)_iconSprites[_selectedIcon].Vars["IconAudio"]));
                    if (_areAnimations)
                    {
                        ((IAnimation)_iconSprites[_selectedIcon]).Gray();
                    }
                    else
                        ((IGraphic)_iconSprites[_selectedIcon]).Gray();
                    break;
                case 2:
                    // Index 0 is always the correct icon, so the hint can point at it without
                    // looking up its slot.
                    if (_areAnimations)
                        ((IAnimation)_iconSprites[0]).Highlight();
                    else
                        ((IGraphic)_iconSprites[0]).Highlight();
                    _targetBoxes[0].Highlight();
                    // The hint sequence is built fresh here: instruction, then the correct word,
                    // then a closing phrase. The state waits for all of it.
                    StateManager.WaitFor(AudioManager.PlayInstruction(InitializeAudioSequence(new[]{_instruct4, (IAudio) _iconSprites[0].Vars["IconAudio"], _instruct4B})));
                    break;
                case 3:
                    if (_areAnimations)
                        ((IAnimation)_iconSprites[0]).StartFlashing();
                    else
                        ((IGraphic)_iconSprites[0]).StartFlashing();
                    _targetBoxes[0].StartFlashing();
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct5));
                    break;
                case 4:
                    // Input reopens after the flashing hint. Only box 0 is still enabled, so the
                    // next press goes to OnPressedCorrect.
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion //State5, Incorrect Response 2

        #region State6, Correct Response

        [State(6)]
        public void State6()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The next step waits on the correct sound, so feedback finishes before input
                    // is disabled and the word audio plays.
                    var waitEvent = AudioManager.PlaySfx(_correctSfx, SfxVolume);
                    StateManager.WaitFor(waitEvent);
                    break;
                case 1:
                    DisableUserInput();
                    // Mastery

                    _masteryData.Add(GetSkillName(_targetData[_currentTargetIndex]), !_incorrectResponse);
                    // A word counts as mastered only if it was answered correctly with no earlier
                    // miss. Only mastered words add to _masteredWords, which later sets how many
                    // carnival turns are played.
                    if (!_incorrectResponse)
                    {
                        ++_masteredWords;
                        RewardManager.AddBoosterBit(BoosterBitColor.Blue);
                        _progressDots.SetStatus(ProgressStatus.CorrectWithNoErrors, _currentTargetIndex);
                    }
                    else
                        if (_numIncorrect == 1)
                        {
                            RewardManager.AddBoosterBit(BoosterBitColor.Green);
                            _progressDots.SetStatus(ProgressStatus.CorrectWithErrors, _currentTargetIndex);
                        }

                    // The miss counter is per word and must be cleared before the next word
                    // starts.
                    _numIncorrect = 0;

                    // The correct word plays once more, and the next step waits for it. Meanwhile
                    // box 0 stops flashing and stays highlighted but disabled.
                    StateManager.WaitFor(AudioManager.Play((IAudio)_iconSprites[0].Vars["IconAudio"]));
                    _targetBoxes[0].StopFlashing();
                    _targetBoxes[0].Highlight();
                    _targetBoxes[0].Disable();
                    if (_areAnimations)
                    {
                        ((IAnimation) _iconSprites[0]).StopFlashing();
                        ((IAnimation) _iconSprites[0]).Highlight();
                        // Wrong-answer animations are stopped so only the correct picture keeps
                        // moving.
                        for (var i = 1; i < _iconSprites.Length; i++)
                        {
                            ((IAnimation)_iconSprites[i]).Stop();
                        }
                    }
                    else
                    {
                        ((IGraphic)_iconSprites[0]).StopFlashing();
                        ((IGraphic)_iconSprites[0]).Highlight();
                    }
                    break;
                case 2:
                    // A closing phrase plays after every word, before the boxes are cleared.
                    StateManager.WaitFor(AudioManager.Play(_instruct6));
                    break;
                case 3:
                    // All boxes are disabled between words. State 3 enables them again in its step
                    // 4.
                    _targetBoxes[0].Unhighlight();
                    foreach (var targetBox in _targetBoxes)
                        targetBox.Disable();
                    break;
                case 4:
                    if (_areAnimations)
                        ((IAnimation)_iconSprites[0]).Unhighlight();
                    else
                        ((IGraphic)_iconSprites[0]).Unhighlight();
                    break;
                case 5:
                    // On the last word this prepares the count audio so that interaction 6 can
                    // play it. On any other word, interaction 6 is skipped.
                    if (_currentTargetIndex + 1 >= _isAnimationData.Length)
                    {
                        foreach (var icon in _iconSprites)
                        {
                            icon.Disable();
                            icon.Visible = false;
                        }
                        // The audio name is built from the mastered count. For example, 3 mastered
                        // words load "numCorrect3", so a clip must exist for every count from 0 up
                        // to the number of items.
                        _instructNumCorrect = InitializeAudio("numCorrect" + _masteredWords);
                    }
                    else
                    {
                        // This jumps past the count audio. On a word that is not the last, step 7
                        // then does nothing and the state carries on to step 8.
                        StateManager.GoToInteraction(7);
                    }
                    break;
                case 6:
                    StateManager.WaitFor(AudioManager.Play(_instructNumCorrect));
                    break;
                case 7:
                    // After the last word, a learner with at least one mastered word goes to the
                    // game picked in State 2. With zero mastered words the learner goes straight
                    // to the summary.
                    if (_currentTargetIndex + 1 >= _isAnimationData.Length)
                    {
                        _progressDots.Hide();
                        foreach (var icon in _iconSprites)
                        {
                            icon.Disable();
                            icon.Visible = false;
                        }

                        if (_masteredWords != 0)
                        {
                            // _gameSelector also chose the background and intro audio in State 2.
                            // This switch must stay in step with those names and with the
                            // game-state constants.
                            switch (_gameSelector)
                            {
                                case 0:
                                    StateManager.GoToState(BeanBagGameState);
                                    break;
                                case 1:
                                    StateManager.GoToState(CraneGameState);
                                    break;
                                case 2:
                                    StateManager.GoToState(DartGameState);
                                    break;
                                case 3:
                                    StateManager.GoToState(MilkBottleGameState);
                                    break;
                                case 4:
                                    StateManager.GoToState(PowerHammerGameState);
                                    break;
                            }
                        }
                        else
                        {
                            StateManager.GoToState(7);
                        }

                    }
                    break;
                // Handlers are removed before the next round because State 3 adds them again every
                // round. Without this, each box would fire once for every past round.
                case 8:
                    // On the last word, step 7 always leaves the state, so these handlers are
                    // removed only between words.
                    for (var i = 0; i < _targetBoxes.Count(); i++)
                    {
                        if (i == 0)
                        {
                            _targetBoxes[i].Pressed -= OnPressedCorrect;
                        }
                        else
                        {
                            _targetBoxes[i].Pressed -= OnPressedIncorrect;
                        }
                    }
                    break;
                // The next word is chosen only after the handlers are removed. State 3 then loads
                // that word's icons.
                case 9:
                    _currentTargetIndex += 1;
                    StateManager.GoToState(3);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion//State6, Correct Response

        /// <summary>
        /// This maps a dataset word to the skill key used for mastery scores. The word is
        /// lower-cased and trimmed, then renamed for a few datasets where the word differs from its
        /// skill key, e.g. "orange" in dataset 24 or 30 becomes "orange_adjective".
        /// </summary>
        private string GetSkillName(string s)
        {
            // For example, " Soccer Ball " in dataset 37 becomes "soccer ball" and then
            // "soccerball".
            s = s.ToLower().Trim();

            // Renames depend on DataSet as well as the word, so the same word keeps its plain key
            // in any other dataset.
            switch (DataSet)
            {
                case 24:
                case 30:
                    if (s == "orange") s = "orange_adjective";
                    break;
                case 37:
                    if (s == "soccer ball") s = "soccerball";
                    break;
                case 46:
                    if (s == "close") s = "closed";
                    if (s == "open") s = "open_adjective";
                    break;
                case 47:
                    if (s == "eyebrows") s = "eyebrow";
                    break;
            }

            return s;
        }

        #region State7, Activity Summary

        //Activity Summary
        [State(7)]
        public void State7()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The summary score pairs mastered words with the total number of words, both
                    // cast to short. For example, 4 of 6 is stored as {4, 6}.
                    var scores = new Dictionary<string, short[]>{{"Summary_RecognizeEverydayWords", new short[] { (short)_masteredWords, (short)_targetData.Length }}};

                    // Both score sets are handed to the base class once, when the summary opens.
                    // The mastery data holds one entry per word asked.
                    SetPercentageScoresData(scores);
                    SetMasteryScoresData(_masteryData);
                    NavBar.EnableButton(NavBarButton.LetsGo, false);
                    NavBar.LegacyShow(false, false);
                    // When instruct24 starts, AudioManager_AudioStarted highlights the Let's Go
                    // button, and the highlight is removed when it stops.
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct24));
                    break;
                case 1:
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion//State7, Activity Summary

        #region State10, Bean Bag Tutorial

        [State(BeanBagGameState)]
        public void State10()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The word screen's media is disposed before the game builds its own. Only the
                    // bean bag game calls TestStateCleanup.
                    TestStateCleanup();
                    // This is a starting value only. Every press handler below overwrites it
                    // before step 3 of State 11 reads it.
                    _screenClickLoc = new Point(465, 185);

                    _beanBag = InitializeAnimation("beanBag");

                    _beanBottomLeftStar = InitializeAnimation("beanBottomLeftStar");
                    _beanBottomRightStar = InitializeAnimation("beanBottomRightStar");
                    _beanUpperLeftStar = InitializeAnimation("beanUpperLeftStar");
                    _beanUpperRightStar = InitializeAnimation("beanUpperRightStar");
                    _beanNose = InitializeAnimation("beanNose");

                    _beanBag = InitializeAnimation("beanBag");

                    _backgroundRewardState = InitializeGraphic("backgroundRewardState" + _gameSelector);
                    // The four star masks reuse two images crosswise: beanStar1Mask for
                    // bottom-left and upper-right, beanStar2Mask for the other two.
                    _beanBottomLeftStarMask = InitializeGraphic("beanStar1Mask", null, true);
                    _beanBottomRightStarMask = InitializeGraphic("beanStar2Mask", null, true);
                    _beanUpperLeftStarMask = InitializeGraphic("beanStar2Mask", null, true);
                    _beanUpperRightStarMask = InitializeGraphic("beanStar1Mask", null, true);
                    _beanNoseMask = InitializeGraphic("beanNoseMask", null, true);

                    _beanbagThud = InitializeAudio("thud", AudioType.Sfx);
                    break;
                case 1:
                    // Background behind the beans
                    _backgroundRewardState.Location = new Point(0, 0);
                    _backgroundRewardState.ZIndex = 3;

                    // Each mask is placed by its RegPoint, set just below. With RegPoint (56, 57),
                    // these locations are where that point of each mask sits.
                    _beanUpperRightStarMask.Location = new Point(625, 105);
                    _beanUpperLeftStarMask.Location = new Point(176, 105);
                    _beanBottomLeftStarMask.Location = new Point(176, 450);
                    _beanBottomRightStarMask.Location = new Point(624, 450);
                    _beanNoseMask.Location = new Point(404, 309);

                    _beanUpperLeftStarMask.RegPoint = new Point(56, 57);
                    _beanUpperRightStarMask.RegPoint = new Point(56, 57);
                    _beanBottomLeftStarMask.RegPoint = new Point(56, 57);
                    _beanBottomRightStarMask.RegPoint = new Point(56, 57);
                    _beanNoseMask.RegPoint = new Point(48, 49);

                    // The background and masks share ZIndex 3, and the target animations sit above
                    // them at 4.
                    _beanUpperLeftStarMask.ZIndex = 3;
                    _beanUpperRightStarMask.ZIndex = 3;
                    _beanBottomLeftStarMask.ZIndex = 3;
                    _beanBottomRightStarMask.ZIndex = 3;
                    _beanNoseMask.ZIndex = 3;


                    _beanUpperLeftStar.Location = new Point(-86, 9);
                    _beanUpperRightStar.Location = new Point(-46, 9);
                    _beanBottomLeftStar.Location = new Point(-86, 40);
                    _beanBottomRightStar.Location = new Point(-46, 40);
                    _beanNose.Location = new Point(-66, 27);

                    _beanUpperLeftStar.ZIndex = 4;
                    _beanUpperRightStar.ZIndex = 4;
                    _beanBottomLeftStar.ZIndex = 4;
                    _beanBottomRightStar.ZIndex = 4;
                    _beanNose.ZIndex = 4;

                    // Each mask is the pressable area for one target animation. The handler
                    // records where the press landed and which animation should react.
                    _beanUpperLeftStarMask.Pressed += (s, e) =>
                    {
                        _screenClickLoc = e.Point;
                        _itemClicked = _beanUpperLeftStar;
                        StateManager.GoToInteraction(3);
                    };

                    _beanUpperRightStarMask.Pressed += (s, e) =>
                    {
                        _screenClickLoc = e.Point;
                        _itemClicked = _beanUpperRightStar;
                        StateManager.GoToInteraction(3);
                    };

                    _beanBottomLeftStarMask.Pressed += (s, e) =>
                    {
                        _screenClickLoc = e.Point;
                        _itemClicked = _beanBottomLeftStar;
                        StateManager.GoToInteraction(3);
                    };

                    _beanBottomRightStarMask.Pressed += (s, e) =>
                    {
                        _screenClickLoc = e.Point;
                        _itemClicked = _beanBottomRightStar;
                        StateManager.GoToInteraction(3);
                    };

                    _beanNoseMask.Pressed += (s, e) =>
                    {
                        _screenClickLoc = e.Point;
                        _itemClicked = _beanNose;
                        StateManager.GoToInteraction(3);
                    };

                    // A press on the background is a miss. In that case _itemClicked is the
                    // background, and later steps test for it to skip the target animation.
                    _backgroundRewardState.Pressed += (s, e) =>
                    {
                        _screenClickLoc = e.Point;
                        _itemClicked = _backgroundRewardState;
                        StateManager.GoToInteraction(3);
                    };
                    break;
                case 2:
                    // The game intro plays once, and the state waits for it before starting the
                    // rounds.
                    StateManager.WaitFor(AudioManager.Play(_instructGameIntro));
                    break;
                case 3:
                    // instruct22 is set as the last instruction before the rounds begin. The round
                    // states stop it as soon as a throw starts.
                    AudioManager.SetLastInstruction(_instruct22);
                    StateManager.GoToState(11);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion //State10, Bean Bag Tutorial

        #region State 11, Bean Bag Rounds

        [State(11)]
        public void State11()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Every round re-enables the targets and the background, because step 3
                    // disables the background after each press.
                    _backgroundRewardState.Enable();
                    _beanUpperLeftStarMask.Enable();
                    _beanUpperRightStarMask.Enable();
                    _beanBottomLeftStarMask.Enable();
                    _beanBottomRightStarMask.Enable();
                    _beanNoseMask.Enable();
                    break;
                case 1:
                    // Input opens without a timeout value. The next step idles until a press.
                    EnableUserInput();
                    break;
                // This step idles until a press handler jumps to interaction 3. Interactions 0 to
                // 2 never reach 3 on their own.
                case 2:
                    StateManager.RepeatInteraction();
                    break;
                case 3:
                    DisableUserInput();
                    // Each throw counts as a turn, hit or miss.
                    _numTries++;
                    _backgroundRewardState.Disable();

                    // The bean bag's RegPoint is set so that the animation lands where the learner
                    // pressed.
                    _beanBag.RegPoint = new Point(475, 300);
                    _beanBag.Location = _screenClickLoc;
                    _beanBag.ZIndex = 4;
                    // Seek(0) rewinds the throw so it plays from its first frame every round.
                    _beanBag.Seek(0);
                    StateManager.WaitFor(_beanBag.Play());
                    break;
                case 4:
                    // The thud is not waited on, so it overlaps the next step.
                    AudioManager.PlaySfx(_beanbagThud, SfxVolume);
                    break;
                case 5:
                    //  move clicked object around as well
                    if (_itemClicked != _backgroundRewardState)
                    {
                        // On a hit, the bag is moved to (-1000, -1000), far off screen, so only
                        // the target's own animation is seen.
                        _beanBag.Location = new Point(-1000, -1000);
                        _itemClicked.ZIndex = 4;
                        ((IAnimation) _itemClicked).Seek(0);
                        StateManager.WaitFor(((IAnimation) _itemClicked).Play());
                    }
                    else
                    {
                        StateManager.GoToInteraction(6);
                    }
                    break;
                case 6:
                    // On a hit, the target's animation is stopped once it has played. On a miss
                    // this part is skipped.
                    if (_itemClicked != _backgroundRewardState)
                    {
                        _itemClicked.ZIndex = 4;
                        ((IAnimation) _itemClicked).Stop();
                    }

                    // The bag's animation is stopped in both cases. On a miss the bag then drops
                    // away below.
                    _beanBag.Stop();

                    if (_itemClicked == _backgroundRewardState)
                    {
                        _beanBag.ZIndex = 4;
                        // On a miss the bag drops off the bottom of the screen, 1000 px down, over
                        // 500 ms.
                        StateManager.WaitFor(_beanBag.MoveTo(new Point(_beanBag.Location.X, 1000), 500, EaseType.Linear, 0));
                    }
                    break;
                case 7:
                    // One throw is played per mastered word. When the number of tries reaches
                    // _masteredWords, the activity moves to the summary.
                    StateManager.GoToState(_numTries == _masteredWords ? 7 : 11);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion//State 11, Bean Bag Rounds

        #region State20, Crane Tutorial

        [State(CraneGameState)]
        public void State20()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Tries are reset here for the crane. The other games rely on the reset done
                    // in State 2.
                    _numTries = 0;

                    // The game number picks the reward background, so game 1 loads
                    // "backgroundRewardState1".
                    _backgroundRewardState = InitializeGraphic("backgroundRewardState" + _gameSelector);

                    _craneClosed = InitializeGraphic("crane_closed");
                    _craneOpened = InitializeGraphic("crane_open");
                    _craneBee = InitializeGraphic("craneBee", null, true);
                    _craneCar = InitializeGraphic("craneCar", null, true);
                    _craneGreenGuy = InitializeGraphic("craneGreenGuy", null, true);
                    _cranePurpleGuy = InitializeGraphic("cranePurpleGuy", null, true);
                    _craneRocket = InitializeGraphic("craneRocket", null, true);

                    _craneSound = InitializeAudio("craneMoving", AudioType.Sfx);
                    _craneReward = InitializeAudio("craneReward", AudioType.Sfx);

                    _instruct22 = InitializeAudio("instruct22");

                    break;
                case 1:
                    _backgroundRewardState.Location = new Point(0, 0);
                    // The claw is anchored at its horizontal centre, 25 px above its bottom edge.
                    // MoveTo then puts that point on the target.
                    _craneOpened.RegPoint = new Point(_craneOpened.Width/2, _craneOpened.Height - 25);
                    // The closed claw uses the open claw's size for its RegPoint so the two images
                    // line up when they are swapped.
                    _craneClosed.RegPoint = new Point(_craneOpened.Width / 2, _craneOpened.Height - 25);
                    // The claw's starting point at (399, 190) is also the rest point saved at each
                    // turn.
                    _craneOpened.Location = new Point(399, 190);
                    // The closed claw is stored as the highlight sprite of the open claw.
                    // Highlight() is what shows the claw as closed.
                    _craneOpened.HighlightSprite = _craneClosed;
                    _craneOpened.ZIndex = 4;

                    // Each toy is anchored at its bottom centre using its natural size, so the Y
                    // value is where its base stands. All stand at 510 except the bee at 505.
                    _craneGreenGuy.RegPoint = new Point(_craneGreenGuy.NaturalWidth/2, _craneGreenGuy.NaturalHeight);
                    _craneGreenGuy.Location = new Point(80, 510);

                    _craneCar.RegPoint = new Point(_craneCar.NaturalWidth / 2, _craneCar.NaturalHeight);
                    _craneCar.Location = new Point(270, 510);

                    _craneBee.RegPoint = new Point(_craneBee.NaturalWidth / 2, _craneBee.NaturalHeight);
                    _craneBee.Location = new Point(445, 505);

                    _craneRocket.RegPoint = new Point(_craneRocket.NaturalWidth / 2, _craneRocket.NaturalHeight);
                    _craneRocket.Location = new Point(600, 510);

                    _cranePurpleGuy.RegPoint = new Point(_cranePurpleGuy.NaturalWidth / 2, _cranePurpleGuy.NaturalHeight);
                    _cranePurpleGuy.Location = new Point(735, 510);

                    // Each handler records the press point and the toy it hit, then jumps to the
                    // turn step of State 21.
                    _craneGreenGuy.Pressed += (s, e) =>
                    {
                        _screenClickLoc = e.Point;
                        _itemClicked = _craneGreenGuy;
                        StateManager.GoToInteraction(3);
                    };
                    _craneCar.Pressed += (s, e) =>
                    {
                        _screenClickLoc = e.Point;
                        _itemClicked = _craneCar;
                        StateManager.GoToInteraction(3);
                    };
                    _craneBee.Pressed += (s, e) =>
                    {
                        _screenClickLoc = e.Point;
                        _itemClicked = _craneBee;
                        StateManager.GoToInteraction(3);
                    };
                    _craneRocket.Pressed += (s, e) =>
                    {
                        _screenClickLoc = e.Point;
                        _itemClicked = _craneRocket;
                        StateManager.GoToInteraction(3);
                    };
                    _cranePurpleGuy.Pressed += (s, e) =>
                    {
                        _screenClickLoc = e.Point;
                        _itemClicked = _cranePurpleGuy;
                        StateManager.GoToInteraction(3);
                    };
                    _backgroundRewardState.Pressed += (s, e) =>
                    {
                        _screenClickLoc = e.Point;
                        _itemClicked = _backgroundRewardState;
                        StateManager.GoToInteraction(3);
                    };

                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.Play(_instructGameIntro));
                    break;
                case 3:
                    // The rounds begin, and instruct22 is the instruction they stop when a turn
                    // starts.
                    AudioManager.SetLastInstruction(_instruct22);
                    StateManager.GoToState(21);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion//State20, Crane Tutorial

        #region State21, Crane Rounds

        [State(21)]
        public void State21()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Toys and background are enabled at the start of each turn, because step 3
                    // disables them all.
                    _backgroundRewardState.Enable();
                    _craneGreenGuy.Enable();
                    _craneCar.Enable();
                    _craneBee.Enable();
                    _craneRocket.Enable();
                    _cranePurpleGuy.Enable();
                    break;
                case 1:
                    EnableUserInput();
                    break;
                case 2:
                    StateManager.RepeatInteraction();
                    break;
                case 3:
                    DisableUserInput();
                    // Every press counts as a turn, whether it hits a toy or the background.
                    _numTries++;

                    _instruct22.Stop();

                    //prevent crane shifting upwards too much
                    if (_screenClickLoc.Y >= 452)                    
                        _screenClickLoc.Y = 452;                    
                    if (_screenClickLoc.Y <= 400)
                        _screenClickLoc.Y = 452;

                    _backgroundRewardState.Disable();

                    _craneGreenGuy.Disable();
                    _craneCar.Disable();
                    _craneBee.Disable();
                    _craneRocket.Disable();
                    _cranePurpleGuy.Disable();
                    
                    // The claw's starting point is saved so it can return there after carrying a
                    // toy off screen.
                    _origY = _craneOpened.Location.Y;
                    _origX = _craneOpened.Location.X;

                    // The claw moves to the adjusted press point in 800 ms, and the state waits
                    // for it.
                    StateManager.WaitFor(_craneOpened.MoveTo(_screenClickLoc, CraneMoveTime, EaseType.Linear, 0));
                    // The crane sound loops while the claw moves and is stopped at the start of
                    // the next step.
                    AudioManager.PlaySfx(_craneSound, SfxVolume, true, true);

                    break;
                case 4:
                    AudioManager.InterruptSingleChannelSfx();
                    StateManager.WaitFor(_craneOpened.MoveTo(_screenClickLoc, CraneMoveTime, EaseType.Linear, 0));
                    AudioManager.PlaySfx(_craneSound, SfxVolume, true, true);
                    break;
                case 5:
                    AudioManager.InterruptSingleChannelSfx();
                    break;
                case 6: // grabbing toy
                    if (_itemClicked != _backgroundRewardState)
                    {
                        // Only a grabbed toy counts toward the five needed for a refill.
                        _itemsHit++;
                        // The toy is lifted to 100 px below the claw's rest height, then carried
                        // off to the left with it.
                        StateManager.WaitFor(_itemClicked.MoveTo(new Point(_craneOpened.X, _origY + ToyOffset), 800));
                    }

                    // The open claw is hidden and the closed one shown in its place. Both are
                    // moved together so they stay aligned.
                    _craneOpened.Visible = false;
                    _craneOpened.HighlightSprite.Location = new Point(_craneOpened.Location.X, _craneOpened.Location.Y);
                    _craneOpened.Highlight();

                    // Both claw images rise back to rest height over 800 ms, and the state waits
                    // on both moves.
                    StateManager.WaitFor(_craneOpened.MoveTo(new Point(_craneOpened.X, _origY), 800));
                    StateManager.WaitFor(_craneOpened.HighlightSprite.MoveTo(new Point(_craneOpened.X, _origY), 800));
                    AudioManager.PlaySfx(_craneSound, SfxVolume, true, true);
                    break;
                case 7:
                    AudioManager.InterruptSingleChannelSfx();
                    if (_itemClicked != _backgroundRewardState)
                        StateManager.WaitFor(_itemClicked.MoveTo(new Point(OffScreenX, _origY + ToyOffset), 800));
                    StateManager.WaitFor(_craneOpened.HighlightSprite.MoveTo(new Point(OffScreenX, _origY), 800));
                    StateManager.WaitFor(_craneOpened.MoveTo(new Point(OffScreenX, _origY), 800));
                    AudioManager.PlaySfx(_craneSound, SfxVolume, true, true);
                    break;
                case 8:
                    AudioManager.InterruptSingleChannelSfx();
                    if (_itemClicked != _backgroundRewardState)
                    {
                        // The reward sound plays only when a toy was carried off.
                        AudioManager.PlaySfx(_craneReward, SfxVolume);
                    }
                    break;
                case 9:
                    // The open claw is shown again and the closed one dropped before both return
                    // to the saved rest point.
                    _craneOpened.Visible = true;
                    _craneOpened.Unhighlight();                    
                    AudioManager.PlaySfx(_craneSound, SfxVolume, true, true);
                    StateManager.WaitFor(_craneOpened.HighlightSprite.MoveTo(new Point(_origX, _origY), 800));
                    StateManager.WaitFor(_craneOpened.MoveTo(new Point(_origX, _origY), 800));
                    break;
                case 10: // check how many items were picked up
                    AudioManager.InterruptSingleChannelSfx();
                    // do you have enough?
                    if (_itemsHit >= 5 && _numTries < _masteredWords)
                    {
                        StateManager.GoToState(22);    
                    }
                    else
                    {
                        StateManager.GoToState(_numTries == _masteredWords ? 7 : 21);    
                    }                    
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion//State21, Crane Rounds

        #region State 22, Crane Retry
        [State(22)]
        public void State22()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The grab count starts again for the new set of toys. _numTries is not reset,
                    // so turns carry on.
                    _itemsHit = 0;
                    // New toys are created because the earlier ones were carried off screen. The
                    // handlers below are wired to these new sprites.
                    _craneBee = InitializeGraphic("craneBee");
                    _craneCar = InitializeGraphic("craneCar");
                    _craneGreenGuy = InitializeGraphic("craneGreenGuy");
                    _cranePurpleGuy = InitializeGraphic("cranePurpleGuy");
                    _craneRocket = InitializeGraphic("craneRocket");
                    break;
                case 1:
                    // The new toys are placed on the same spots and anchors as in State 20.
                    _craneGreenGuy.RegPoint = new Point(_craneGreenGuy.NaturalWidth / 2, _craneGreenGuy.NaturalHeight);
                    _craneGreenGuy.Location = new Point(80, 510);

                    _craneCar.RegPoint = new Point(_craneCar.NaturalWidth / 2, _craneCar.NaturalHeight);
                    _craneCar.Location = new Point(270, 510);

                    _craneBee.RegPoint = new Point(_craneBee.NaturalWidth / 2, _craneBee.NaturalHeight);
                    _craneBee.Location = new Point(445, 505);

                    _craneRocket.RegPoint = new Point(_craneRocket.NaturalWidth / 2, _craneRocket.NaturalHeight);
                    _craneRocket.Location = new Point(600, 510);

                    _cranePurpleGuy.RegPoint = new Point(_cranePurpleGuy.NaturalWidth / 2, _cranePurpleGuy.NaturalHeight);
                    _cranePurpleGuy.Location = new Point(735, 510);

                    _craneGreenGuy.Pressed += (s, e) =>
                    {
                        _screenClickLoc = e.Point;
                        _itemClicked = _craneGreenGuy;
                        StateManager.GoToInteraction(3);
                    };
                    _craneCar.Pressed += (s, e) =>
                    {
                        _screenClickLoc = e.Point;
                        _itemClicked = _craneCar;
                        StateManager.GoToInteraction(3);
                    };
                    _craneBee.Pressed += (s, e) =>
                    {
                        _screenClickLoc = e.Point;
                        _itemClicked = _craneBee;
                        StateManager.GoToInteraction(3);
                    };
                    _craneRocket.Pressed += (s, e) =>
                    {
                        _screenClickLoc = e.Point;
                        _itemClicked = _craneRocket;
                        StateManager.GoToInteraction(3);
                    };
                    _cranePurpleGuy.Pressed += (s, e) =>
                    {
                        _screenClickLoc = e.Point;
                        _itemClicked = _cranePurpleGuy;
                        StateManager.GoToInteraction(3);
                    };
                    _backgroundRewardState.Pressed += (s, e) =>
                    {
                        _screenClickLoc = e.Point;
                        _itemClicked = _backgroundRewardState;
                        StateManager.GoToInteraction(3);
                    };
                    break;
                case 2:
                    // The rounds resume with the new toys and the same turn count.
                    StateManager.GoToState(21);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion //State 22

        #region State30, Darts Tutorial

        [State(DartGameState)]
        public void State30()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // _itemsHit is reset only when the dart game starts and after each rebuild. It
                    // counts the balloons popped since the board was last refilled.
                    _itemsHit = 0;

                    // The list holds the balloon animations so State 32 can dispose them all at
                    // once.
                    _baloonAnimations = new List<IAnimation>();
                    _dartAnimation = InitializeAnimation("dartAnim");
                    // The five balloons share one animation and are told apart by SetColor.
                    _blueBalloonAnimation = InitializeAnimation("dartGrayBalloonAnim");
                    _greenBalloonAnimation = InitializeAnimation("dartGrayBalloonAnim");
                    _redBalloonAnimation = InitializeAnimation("dartGrayBalloonAnim");
                    _violetBalloonAnimation = InitializeAnimation("dartGrayBalloonAnim");
                    _yellowBalloonAnimation = InitializeAnimation("dartGrayBalloonAnim");

                    _baloonAnimations.Add(_blueBalloonAnimation);
                    _baloonAnimations.Add(_greenBalloonAnimation);
                    _baloonAnimations.Add(_redBalloonAnimation);
                    _baloonAnimations.Add(_violetBalloonAnimation);
                    _baloonAnimations.Add(_yellowBalloonAnimation);

                    _backgroundRewardState = InitializeGraphic("backgroundRewardState" + _gameSelector);
                    _blueBalloonPic = InitializeGraphic("dartBlueBalloon", null, true);
                    _greenBalloonPic = InitializeGraphic("dartGreenBalloon", null, true);
                    _redBalloonPic = InitializeGraphic("dartRedBalloon", null, true);
                    _violetBalloonPic = InitializeGraphic("dartVioletBalloon", null, true);
                    _yellowBalloonPic = InitializeGraphic("dartYellowBalloon", null, true);
                    _instruct22 = InitializeAudio("instruct22");

                    _dartThud = InitializeAudio("lightThud", AudioType.Sfx);
                    _dartPop = InitializeAudio("pop", AudioType.Sfx);
                    break;
                case 1:
                    _backgroundRewardState.Location = new Point(0,0);

                    // Images and animations share RegPoint (126, 162), so each image sits down and
                    // to the right of its animation. For blue the gap is 27 px across and 19 px
                    // down.
                    _blueBalloonPic.Location = new Point(207, 166);
                    _greenBalloonPic.Location = new Point(198, 482);
                    _redBalloonPic.Location = new Point(403, 324);
                    _violetBalloonPic.Location = new Point(655, 478);
                    _yellowBalloonPic.Location = new Point(666, 167);
                    
                    _blueBalloonAnimation.SetColor(Colors.Blue);
                    _greenBalloonAnimation.SetColor(Colors.Green);
                    _redBalloonAnimation.SetColor(Colors.Red);
                    _violetBalloonAnimation.SetColor(Colors.Violet);
                    _yellowBalloonAnimation.SetColor(Colors.Yellow);
                    
                    _blueBalloonAnimation.Location = new Point(180, 147);
                    _greenBalloonAnimation.Location = new Point(180, 463);
                    _redBalloonAnimation.Location = new Point(385, 305);
                    _violetBalloonAnimation.Location = new Point(600, 459);
                    _yellowBalloonAnimation.Location = new Point(600, 148);

                    // isPopped starts false. State 31 sets it on the first hit and skips balloons
                    // already marked.
                    _blueBalloonAnimation.Vars["isPopped"] = false;
                    _greenBalloonAnimation.Vars["isPopped"] = false;
                    _redBalloonAnimation.Vars["isPopped"] = false;
                    _violetBalloonAnimation.Vars["isPopped"] = false;
                    _yellowBalloonAnimation.Vars["isPopped"] = false;

                    _blueBalloonPic.RegPoint = new Point(126,162);
                    _greenBalloonPic.RegPoint = new Point(126, 162);
                    _redBalloonPic.RegPoint = new Point(126, 162);
                    _violetBalloonPic.RegPoint = new Point(126, 162);
                    _yellowBalloonPic.RegPoint = new Point(126, 162);

                    // The clickable balloon images are almost see-through and sit on top of the
                    // grey animations, which show the actual balloons.
                    _blueBalloonPic.Opacity = 0.1;
                    _greenBalloonPic.Opacity = 0.1;
                    _redBalloonPic.Opacity = 0.1;
                    _violetBalloonPic.Opacity = 0.1;
                    _yellowBalloonPic.Opacity = 0.1;

                    _blueBalloonAnimation.RegPoint = new Point(126, 162);
                    _greenBalloonAnimation.RegPoint = new Point(126, 162);
                    _redBalloonAnimation.RegPoint = new Point(126, 162);
                    _violetBalloonAnimation.RegPoint = new Point(126, 162);
                    _yellowBalloonAnimation.RegPoint = new Point(126, 162);

                    _dartAnimation.ZIndex = 4;
                    _blueBalloonAnimation.ZIndex = 4;
                    _greenBalloonAnimation.ZIndex = 4;
                    _redBalloonAnimation.ZIndex = 4;
                    _violetBalloonAnimation.ZIndex = 4;
                    _yellowBalloonAnimation.ZIndex = 4;

                    // The images sit at the same ZIndex 4 as the animations here. After a refill
                    // they are raised to 5.
                    _blueBalloonPic.ZIndex = 4;
                    _greenBalloonPic.ZIndex = 4;
                    _redBalloonPic.ZIndex = 4;
                    _violetBalloonPic.ZIndex = 4;
                    _yellowBalloonPic.ZIndex = 4;
                    break;
                case 2:
                    // A balloon image is hidden and disabled on its first press, so each balloon
                    // can be chosen only once. The press then targets that balloon's animation.
                    _blueBalloonPic.Pressed += (s, e) =>
                    {
                        ((ISprite)s).Visible = false;
                        ((ISprite)s).Disable();
                        _screenClickLoc = e.Point;
                        _blueBalloonAnimation.Visible = true;
                        _itemClicked = _blueBalloonAnimation;

                        StateManager.GoToInteraction(3);
                    };
                    _greenBalloonPic.Pressed += (s, e) =>
                    {
                        ((ISprite)s).Visible = false;
                        ((ISprite)s).Disable();
                        _screenClickLoc = e.Point;
                        _greenBalloonAnimation.Visible = true;
                        _itemClicked = _greenBalloonAnimation;

                        StateManager.GoToInteraction(3);
                    };
                    _redBalloonPic.Pressed += (s, e) =>
                    {
                        ((ISprite)s).Visible = false;
                        ((ISprite)s).Disable();
                        _screenClickLoc = e.Point;
                        _redBalloonAnimation.Visible = true;
                        _itemClicked = _redBalloonAnimation;

                        StateManager.GoToInteraction(3);
                    };
                    _violetBalloonPic.Pressed += (s, e) =>
                    {
                        ((ISprite)s).Visible = false;
                        ((ISprite)s).Disable();
                        _screenClickLoc = e.Point;
                        _violetBalloonAnimation.Visible = true;
                        _itemClicked = _violetBalloonAnimation;

                        StateManager.GoToInteraction(3);
                    };
                    _yellowBalloonPic.Pressed += (s, e) =>
                    {
                        ((ISprite)s).Visible = false;
                        ((ISprite)s).Disable();
                        _screenClickLoc = e.Point;
                        _yellowBalloonAnimation.Visible = true;
                        _itemClicked = _yellowBalloonAnimation;

                        StateManager.GoToInteraction(3);
                    };
                    _backgroundRewardState.Pressed += (s, e) =>
                    {
                        _screenClickLoc = e.Point;
                        _itemClicked = _backgroundRewardState;
                        StateManager.GoToInteraction(3);
                    };
                    break;  
                case 3:
                    // This empty step is the number the press handlers jump to. In this state the
                    // sequence simply carries on to the intro.
                    break;
                case 4:
                    StateManager.WaitFor(AudioManager.Play(_instructGameIntro));
                    break;
                case 5:
                    // The rounds begin, and instruct22 is the instruction each throw stops.
                    AudioManager.SetLastInstruction(_instruct22);
                    StateManager.GoToState(31);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion //State30, Darts Tutorial

        #region State31, Dart Rounds

        [State(31)]
        public void State31()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Step 3 disables every image and the background after each throw, so each
                    // round enables them again.
                    _backgroundRewardState.Enable();
                    _blueBalloonPic.Enable();
                    _greenBalloonPic.Enable();
                    _redBalloonPic.Enable();
                    _violetBalloonPic.Enable();
                    _yellowBalloonPic.Enable();

                    // A new dart is added every round and earlier darts stay on the board. The
                    // last one added is the dart thrown this round.
                    if (_darts == null) _darts = new LinkedList<IAnimation>();
                    _darts.AddLast(InitializeAnimation("dartAnim"));
                    break;
                case 1:
                    EnableUserInput();
                    break;
                case 2:
                    StateManager.RepeatInteraction();
                    break;
                case 3:
                    DisableUserInput();
                    // Each throw counts as a turn, whether it pops a balloon, hits a popped one or
                    // misses.
                    _numTries++;

                    _instruct22.Stop();

                    _backgroundRewardState.Disable();
                    _blueBalloonPic.Disable();
                    _greenBalloonPic.Disable();
                    _redBalloonPic.Disable();
                    _violetBalloonPic.Disable();
                    _yellowBalloonPic.Disable();

                    // The newest dart is placed by RegPoint (377, 213) at the press point. Its
                    // animation is started without waiting.
                    _darts.Last.Value.RegPoint = new Point(377, 213);
                    _darts.Last.Value.ZIndex = 4;
                    _darts.Last.Value.Location = _screenClickLoc;

                    _darts.Last.Value.Seek(0);
                    _darts.Last.Value.Play();
                    break;
                case 4:
                    // A miss, or a balloon already popped, skips to the thud sound. Only a fresh
                    // hit pops a balloon and counts toward the five.
                    if (_itemClicked == _backgroundRewardState || (bool)_itemClicked.Vars["isPopped"])
                    {
                        StateManager.GoToInteraction(7);   
                    }
                    break;
                case 5:
                    // Marking the balloon here makes any later press on it count as a miss.
                    _itemClicked.Vars["isPopped"] = true;
                    _itemsHit++;

                    AudioManager.PlaySfx(_dartPop, SfxVolume);

                    ((IAnimation)_itemClicked).Seek(0);
                    // The wait event is kept so step 8 can let this pop finish before a refill.
                    _baloonPopWaitEvent = ((IAnimation)_itemClicked).Play();
                    // The popped balloon slides toward the press point: 50 px to the left and 5 px
                    // up.
                    _itemClicked.SlideTo(new Point(_screenClickLoc.X - 50, _screenClickLoc.Y - 5), 500, 200);
                    break;
                case 6:
                    // After a pop, this skips the thud step and goes to the end-of-turn check.
                    StateManager.GoToInteraction(8);
                    break;
                case 7:
                    // This plays only on a miss or on a balloon already popped, and the state
                    // waits for the thud.
                    StateManager.WaitFor(AudioManager.PlaySfx(_dartThud, SfxVolume));
                    break;
                case 8:
                    // Once all five balloons are popped and turns remain, the pop animation is
                    // allowed to finish before the board is rebuilt.
                    if (_itemsHit >= 5 && _numTries < _masteredWords)
                    {
                        StateManager.WaitFor(_baloonPopWaitEvent);
                    }
                    else
                    {
                        StateManager.GoToInteraction(10);
                    }
                    break;
                case 9:
                    StateManager.GoToState(32);
                    break;
                case 10:
                    // For example, with 3 mastered words, the third throw goes to the summary and
                    // the others return to State 31.
                    StateManager.GoToState(_numTries == _masteredWords ? 7 : 31);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion//State31, Dart Rounds

        #region State32, Dart Retry
        [State(32)]
        public void State32()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The pop count starts again for the new balloons. _numTries carries on.
                    _itemsHit = 0;
                    // clean up last runthrough
                    foreach (var dart in _darts)
                    {
                        // Old darts are moved off screen instead of removed, so the list keeps
                        // growing across refills.
                        dart.Location = new Point(-1000, -1000);
                    }

                    // The old balloon animations are moved off screen and then disposed. The list
                    // is not refilled afterwards, so it keeps holding the disposed first set.
                    _blueBalloonAnimation.Location = new Point(-1000, -1000);
                    _greenBalloonAnimation.Location = new Point(-1000, -1000); 
                    _redBalloonAnimation.Location = new Point(-1000, -1000); 
                    _violetBalloonAnimation.Location = new Point(-1000, -1000);
                    _yellowBalloonAnimation.Location = new Point(-1000, -1000);

                    foreach (var animation in _baloonAnimations)
                    {
                        animation.Dispose();
                    }
                    break;
                case 1:
                    // The old images are only moved to (-1000, -1000). Their fields are then
                    // pointed at the new images created below.
                    _blueBalloonPic.Location = new Point(-1000, -1000);
                    _greenBalloonPic.Location = new Point(-1000, -1000);
                    _redBalloonPic.Location = new Point(-1000, -1000);
                    _violetBalloonPic.Location = new Point(-1000, -1000);
                    _yellowBalloonPic.Location = new Point(-1000, -1000);

                    // New balloons are built from the same media as in State 30, and each colour
                    // is set again in the next step.
                    _dartAnimation = InitializeAnimation("dartAnim");
                    _blueBalloonAnimation = InitializeAnimation("dartGrayBalloonAnim");
                    _greenBalloonAnimation = InitializeAnimation("dartGrayBalloonAnim");
                    _redBalloonAnimation = InitializeAnimation("dartGrayBalloonAnim");
                    _violetBalloonAnimation = InitializeAnimation("dartGrayBalloonAnim");
                    _yellowBalloonAnimation = InitializeAnimation("dartGrayBalloonAnim");

                    _blueBalloonPic = InitializeGraphic("dartBlueBalloon", null, true);
                    _greenBalloonPic = InitializeGraphic("dartGreenBalloon", null, true);
                    _redBalloonPic = InitializeGraphic("dartRedBalloon", null, true);
                    _violetBalloonPic = InitializeGraphic("dartVioletBalloon", null, true);
                    _yellowBalloonPic = InitializeGraphic("dartYellowBalloon", null, true);

                    break;
                case 2:
                    _blueBalloonPic.Location = new Point(207, 166);
                    _greenBalloonPic.Location = new Point(198, 482);
                    _redBalloonPic.Location = new Point(403, 324);
                    _violetBalloonPic.Location = new Point(655, 478);
                    _yellowBalloonPic.Location = new Point(666, 167);

                    _blueBalloonAnimation.SetColor(Colors.Blue);
                    _greenBalloonAnimation.SetColor(Colors.Green);
                    _redBalloonAnimation.SetColor(Colors.Red);
                    _violetBalloonAnimation.SetColor(Colors.Violet);
                    _yellowBalloonAnimation.SetColor(Colors.Yellow);

                    _blueBalloonAnimation.Location = new Point(180, 147);
                    _greenBalloonAnimation.Location = new Point(180, 463);
                    _redBalloonAnimation.Location = new Point(385, 305);
                    _violetBalloonAnimation.Location = new Point(600, 459);
                    _yellowBalloonAnimation.Location = new Point(600, 148);

                    _blueBalloonAnimation.Vars["isPopped"] = false;
                    _greenBalloonAnimation.Vars["isPopped"] = false;
                    _redBalloonAnimation.Vars["isPopped"] = false;
                    _violetBalloonAnimation.Vars["isPopped"] = false;
                    _yellowBalloonAnimation.Vars["isPopped"] = false;

                    _blueBalloonPic.RegPoint = new Point(126, 162);
                    _greenBalloonPic.RegPoint = new Point(126, 162);
                    _redBalloonPic.RegPoint = new Point(126, 162);
                    _violetBalloonPic.RegPoint = new Point(126, 162);
                    _yellowBalloonPic.RegPoint = new Point(126, 162);

                    _blueBalloonPic.Opacity = 0.1;
                    _greenBalloonPic.Opacity = 0.1;
                    _redBalloonPic.Opacity = 0.1;
                    _violetBalloonPic.Opacity = 0.1;
                    _yellowBalloonPic.Opacity = 0.1;

                    _blueBalloonAnimation.RegPoint = new Point(126, 162);
                    _greenBalloonAnimation.RegPoint = new Point(126, 162);
                    _redBalloonAnimation.RegPoint = new Point(126, 162);
                    _violetBalloonAnimation.RegPoint = new Point(126, 162);
                    _yellowBalloonAnimation.RegPoint = new Point(126, 162);

                    _dartAnimation.ZIndex = 4;
                    _blueBalloonAnimation.ZIndex = 4;
                    _greenBalloonAnimation.ZIndex = 4;
                    _redBalloonAnimation.ZIndex = 4;
                    _violetBalloonAnimation.ZIndex = 4;
                    _yellowBalloonAnimation.ZIndex = 4;

                    // On a refill, the images are placed above the animations at Z 5 so they
                    // receive the presses.
                    _blueBalloonPic.ZIndex = 5;
                    _greenBalloonPic.ZIndex = 5;
                    _redBalloonPic.ZIndex = 5;
                    _violetBalloonPic.ZIndex = 5;
                    _yellowBalloonPic.ZIndex = 5;
                    break;
                case 3:
                    // Handlers are wired to the new images. As in State 30, each image hides and
                    // disables itself on its first press.
                    _blueBalloonPic.Pressed += (s, e) =>
                    {
                        ((ISprite)s).Visible = false;
                        ((ISprite)s).Disable();
                        _screenClickLoc = e.Point;
                        _blueBalloonAnimation.Visible = true;
                        _itemClicked = _blueBalloonAnimation;

                        StateManager.GoToInteraction(3);
                    };
                    _greenBalloonPic.Pressed += (s, e) =>
                    {
                        ((ISprite)s).Visible = false;
                        ((ISprite)s).Disable();
                        _screenClickLoc = e.Point;
                        _greenBalloonAnimation.Visible = true;
                        _itemClicked = _greenBalloonAnimation;

                        StateManager.GoToInteraction(3);
                    };
                    _redBalloonPic.Pressed += (s, e) =>
                    {
                        ((ISprite)s).Visible = false;
                        ((ISprite)s).Disable();
                        _screenClickLoc = e.Point;
                        _redBalloonAnimation.Visible = true;
                        _itemClicked = _redBalloonAnimation;

                        StateManager.GoToInteraction(3);
                    };
                    _violetBalloonPic.Pressed += (s, e) =>
                    {
                        ((ISprite)s).Visible = false;
                        ((ISprite)s).Disable();
                        _screenClickLoc = e.Point;
                        _violetBalloonAnimation.Visible = true;
                        _itemClicked = _violetBalloonAnimation;

                        StateManager.GoToInteraction(3);
                    };
                    _yellowBalloonPic.Pressed += (s, e) =>
                    {
                        ((ISprite)s).Visible = false;
                        ((ISprite)s).Disable();
                        _screenClickLoc = e.Point;
                        _yellowBalloonAnimation.Visible = true;
                        _itemClicked = _yellowBalloonAnimation;

                        StateManager.GoToInteraction(3);
                    };
                    _backgroundRewardState.Pressed += (s, e) =>
                    {
                        _screenClickLoc = e.Point;
                        _itemClicked = _backgroundRewardState;
                        StateManager.GoToInteraction(3);
                    };
                    break;
                case 4:
                    // The rounds resume on the new board, and the dart list keeps the earlier
                    // darts.
                    StateManager.GoToState(31);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion //State32

        #region State40, Milk Bottle Tutorial

        [State(MilkBottleGameState)]
        public void State40()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // There are five bunches of five bottles. Each bunch uses one mask and one
                    // spot in _milkLocs, so all three arrays must keep length 5.
                    _milkBottles = new IGraphic[5][];
                    for (var i = 0; i < _milkBottles.Length; i++)
                    {
                        _milkBottles[i] = new IGraphic[5];
                        for (var j = 0; j < _milkBottles[i].Length; j++)
                        {
                            _milkBottles[i][j] = InitializeGraphic("milkBottle");
                        }
                    }
                    // Separate sounds are used for a hit and for a miss.
                    _milkThud = InitializeAudio("milkThud", AudioType.Sfx);
                    _milkMissThud = InitializeAudio("thud", AudioType.Sfx);

                    _backgroundRewardState = InitializeGraphic("backgroundRewardState" + _gameSelector);
                    _milkBaseBall = InitializeAnimation("milkBaseballAnim");

                    _milkBottleMasks = new IGraphic[5];
                    for (var i = 0; i < _milkBottleMasks.Length; i++)
                    {
                        _milkBottleMasks[i] = InitializeGraphic("milkMask");
                    }

                    _instruct22 = InitializeAudio("instruct22");
                    break;
                case 1:
                    _backgroundRewardState.Location = new Point(0, 0);
                    // The baseball animation is placed by RegPoint (475, 249) at each press point.
                    _milkBaseBall.RegPoint = new Point(475, 249);
                    _milkBottlesOnScreen = new MilkBottles[5];
                    for (var i = 0; i < _milkBottlesOnScreen.Length; i++)
                    {
                        for (var j = 0; j < _milkBottles[i].Length; j++)
                        {
                            // Every bottle uses RegPoint (61, 92).
                            _milkBottles[i][j].RegPoint = new Point(61, 92);
                            // "index" ties each bottle to its bunch. A press on any bottle in a
                            // bunch uses that bunch's mask and MilkBottles object.
                            _milkBottles[i][j].Vars["index"] = i;
                            _milkBottles[i][j].Pressed += (s, e) =>
                            {
                                _screenClickLoc = e.Point;
                                // The press target becomes the bunch's mask, not the bottle. For
                                // example, a press on any bottle of bunch 2 selects mask 2 and
                                // bunch 2, so State 41 counts it as a hit.
                                _itemClicked = _milkBottleMasks[(int) ((ISprite)s).Vars["index"]];
                                _selectedMilkBunch = _milkBottlesOnScreen[(int)((ISprite)s).Vars["index"]];
                                StateManager.GoToInteraction(3);
                            };
                             _milkBottles[i][j].ZIndex = 3;
                        }

                        // Each bunch object is built from the mask, the five bottles and the spot
                        // that share index i.
                        _milkBottlesOnScreen[i] = new MilkBottles(_milkBottleMasks[i], _milkBottles[i], _milkLocs[i]);
                    }
                    // A press on the background is the miss case.
                    _backgroundRewardState.Pressed += (s, e) =>
                    {
                        _screenClickLoc = e.Point;
                        _itemClicked = _backgroundRewardState;
                        StateManager.GoToInteraction(3);
                    };
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.Play(_instructGameIntro));
                    break;
                case 3:
                    AudioManager.SetLastInstruction(_instruct22);
                    StateManager.GoToState(41);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion //State40

        #region State41, Milk Bottle Round

        [State(41)]
        public void State41()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _backgroundRewardState.Enable();

                    // All 25 bottles are re-enabled each turn, because step 3 disables them after
                    // every press.
                    foreach (var milkBottles in _milkBottles)
                    {
                        foreach (var milkBottle in milkBottles)
                        {
                            milkBottle.Enable();
                        }
                    }
                    break;
                case 1:
                    EnableUserInput();
                    break;
                case 2:
                    StateManager.RepeatInteraction();
                    break;
                case 3:
                    DisableUserInput();
                    // Every throw counts as a turn, hit or miss.
                    _numTries++;

                    _instruct22.Stop();

                    foreach (var milkBottles in _milkBottles)
                    {
                        foreach (var milkBottle in milkBottles)
                        {
                            milkBottle.Disable();
                        }
                    }
                    _backgroundRewardState.Disable();
                    // The ball is placed at the press point, made visible and rewound, and the
                    // state waits for its animation.
                    _milkBaseBall.Location = _screenClickLoc;
                    _milkBaseBall.ZIndex = 4;
                    _milkBaseBall.Visible = true;
                    _milkBaseBall.Seek(0);
                    StateManager.WaitFor(_milkBaseBall.Play());
                    break;
                case 4:
                    if (_itemClicked != _backgroundRewardState)
                    {
                        _itemsHit++;
                        AudioManager.PlaySfx(_milkThud, SfxVolume);
                        // Only a hit counts toward the five and knocks the bunch over.
                        _selectedMilkBunch.OnHit();
                    }
                    else
                    {
                        // A miss plays the plain thud, and no bunch is touched.
                        AudioManager.PlaySfx(_milkMissThud, SfxVolume);
                    }
                    break;
                case 5:
                    // The ball then drops down to Y 1000 over 1000 ms, and the state waits for it.
                    StateManager.WaitFor(_milkBaseBall.MoveTo(new Point(_milkBaseBall.Location.X, 1000), 1000,
                        EaseType.Linear, 0));
                    break;
                case 6:
                    // Once five bunches are hit and turns remain, the bottles are rebuilt. The
                    // count is cleared here before State 42 rebuilds them.
                    if (_itemsHit >= 5 && _numTries < _masteredWords)
                    {
                        _itemsHit = 0;
                        StateManager.GoToState(42);
                    }
                    else
                    {
                        // For example, with 4 mastered words, the fourth throw ends the game, and
                        // earlier ones start a new turn.
                        StateManager.GoToState(_numTries == _masteredWords ? 7 : 41);
                    }
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion//State41, Milk Bottle Round

        #region State 42, Milk Bottle Retry
        [State(42)]
        public void State42()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    {
                        // New bottles and masks replace both arrays, so the bunches from the last
                        // board are not reused.
                        _milkBottles = new IGraphic[5][];
                        for (var i = 0; i < _milkBottles.Length; i++)
                        {
                            _milkBottles[i] = new IGraphic[5];
                            for (var j = 0; j < _milkBottles[i].Length; j++)
                            {
                                _milkBottles[i][j] = InitializeGraphic("milkBottle");
                            }
                        }

                        _milkBottleMasks = new IGraphic[5];
                        for (var i = 0; i < _milkBottleMasks.Length; i++)
                        {
                            _milkBottleMasks[i] = InitializeGraphic("milkMask");
                        }
                    }
                    break;
                case 1:
                    // This rebuilds bunches and handlers as in State 40. The background is not
                    // wired again, because it kept its handler from State 40.
                    _milkBottlesOnScreen = new MilkBottles[5];
                    for (var i = 0; i < _milkBottlesOnScreen.Length; i++)
                    {
                        for (var j = 0; j < _milkBottles[i].Length; j++)
                        {
                            _milkBottles[i][j].RegPoint = new Point(61, 92);
                            _milkBottles[i][j].Vars["index"] = i;
                            _milkBottles[i][j].Pressed += (s, e) =>
                            {
                                _screenClickLoc = e.Point;
                                _itemClicked = _milkBottleMasks[(int)((ISprite)s).Vars["index"]];
                                _selectedMilkBunch = _milkBottlesOnScreen[(int)((ISprite)s).Vars["index"]];
                                StateManager.GoToInteraction(3);
                            };
                            _milkBottles[i][j].ZIndex = 3;
                        }

                        _milkBottlesOnScreen[i] = new MilkBottles(_milkBottleMasks[i], _milkBottles[i], _milkLocs[i]);
                    }
                    break;                    
                case 2:
                    // The rounds resume with the new bottles, and _numTries carries on.
                    StateManager.GoToState(41);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion //State42

        #region State50, Power Hammer Tutorial

        [State(PowerHammerGameState)]
        public void State50()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _backgroundRewardState = InitializeGraphic("backgroundRewardState" + _gameSelector);
                    _hammerMask = InitializeGraphic("hammerBoardMask");

                    _hammerHit = InitializeAudio("hammerHit", AudioType.Sfx);
                    _hammerBell = InitializeAudio("hammerBell", AudioType.Sfx);

                    _instruct22 = InitializeAudio("instruct22");
                    _chloeHammer = InitializeAnimation("hammerChloeSwings");
                    _hammerContraption = InitializeAnimation("hammerContraption");
                    break;
                case 1:
                    _backgroundRewardState.Location = new Point(0, 0);

                    _hammerContraption.Location = new Point(-98, 30);
                    // The hammer's RegPoint matches its rest location of (600, 550). State 51
                    // moves it back there after a swing.
                    _chloeHammer.RegPoint = new Point(600, 550);
                    _chloeHammer.Location = new Point(600, 550);
                    _hammerMask.Location = new Point(336, 478);

                    // A white tint is applied as a highlight so the board stands out from the
                    // start.
                    var highlightEffect = new TintEffect { TintColor = new Color(1, 1, 1, 1) };
                    _hammerMask.HighlightEffect = highlightEffect;
                    _hammerMask.Highlight();
                    _hammerMask.RegPoint = new Point(70, 18);

                    // The drawing order is board mask at 1, contraption at 2 and hammer at 3.
                    _hammerMask.ZIndex = 1;
                    _hammerContraption.ZIndex = 2;
                    _chloeHammer.ZIndex = 3;

                    // Both handlers store the press point and target, then jump to the swing step
                    // of State 51.
                    _backgroundRewardState.Pressed += (s, e) =>
                    {
                        _screenClickLoc = e.Point;
                        _itemClicked = _backgroundRewardState;
                        StateManager.GoToInteraction(3);
                    };
                    _hammerMask.Pressed += (s, e) =>
                    {
                        _screenClickLoc = e.Point;
                        _itemClicked = _hammerMask;
                        StateManager.GoToInteraction(3);
                    };
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.Play(_instructGameIntro));
                    break;
                case 3:
                    // The rounds begin, and instruct22 is the instruction each swing stops.
                    AudioManager.SetLastInstruction(_instruct22);
                    StateManager.GoToState(51);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion //State50

        #region State51, Power Hammer Round

        [State(51)]
        public void State51()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The board and background are enabled each turn, because step 3 disables them
                    // after every press.
                    _backgroundRewardState.Enable();
                    _hammerMask.Enable();
                    break;
                case 1:
                    EnableUserInput();
                    break;
                case 2:
                    StateManager.RepeatInteraction();
                    break;
                case 3:                   
                    DisableUserInput();
                    // Each swing counts as a turn, on the board or off it.
                    _numTries++;
                    _instruct22.Stop();

                    _backgroundRewardState.Disable();
                    _hammerMask.Disable();

                    // The hammer is placed down and to the right of the press point. For example,
                    // a press at (500, 300) puts it at (595, 390). For presses at X 795 or more, X
                    // is fixed at 890 and Y is offset by 100.
                    _chloeHammer.Location = _screenClickLoc.X < 795
                                                ? new Point(_screenClickLoc.X + 95, _screenClickLoc.Y + 90)
                                                : new Point(890, _screenClickLoc.Y + 100);
                    // The swing is started without waiting. Step 7 polls IsPlaying to know when it
                    // ends.
                    _chloeHammer.Play();
                    // The hit sound in the next step waits 300 ms so it lines up with the swing.
                    StateManager.WaitFor(Delay(300));
                    break;
                case 4:
                    AudioManager.PlaySfx(_hammerHit, SfxVolume);
                    break;
                case 5:
                    // A miss skips the contraption and bell and goes straight to waiting for the
                    // swing to end.
                    if (_itemClicked == _backgroundRewardState)
                    {
                        StateManager.GoToInteraction(7);
                    }
                    else
                    {
                        _hammerMask.Visible = false;
                        // The contraption is started without waiting. The next step plays the bell
                        // and then waits 1000 ms.
                        _hammerContraption.Play();
                    }
                    break;
                case 6:
                    AudioManager.PlaySfx(_hammerBell, SfxVolume);
                    StateManager.WaitFor(Delay(1000));
                    break;
                case 7:
                    // This waits until the swing has finished. If the hammer ended past X 600 or
                    // above Y 450, it is moved back to its rest point at (600, 550).
                    if (_chloeHammer.IsPlaying)
                        StateManager.RepeatInteraction();
                    else
                    {
                        if (_chloeHammer.Location.X > 600 || _chloeHammer.Location.Y < 450)
                        {
                            // MoveTo is not waited on, so step 8 may run while the hammer is still
                            // moving back.
                            _chloeHammer.MoveTo(new Point(600, 550), 500);
                        }
                    }
                    break;
                case 8:
                    // The board mask is hidden while the contraption plays and shown again here
                    // for the next turn.
                    _hammerMask.Visible = true;
                    // For example, with 5 mastered words, the fifth swing goes to the summary, and
                    // earlier swings start a new turn.
                    StateManager.GoToState(_numTries == _masteredWords ? 7 : 51);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion //State51

        /// <summary>
        /// The test screen's media is disposed before a reward game builds its own.
        /// </summary>
        private void TestStateCleanup()
        {
            // Disposes the intro video, the word-screen background and the three answer boxes.
            _introVideo.Dispose();
            _backgroundTestState.Dispose();
            foreach (var targetBox in _targetBoxes)
            {
                targetBox.Dispose();
            }
        }

        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            // The handler matches on the audio's name. Every other name goes only to the base
            // handler.
            switch (e.AudioRecord.Name)
            {
                // The Let's Go button is highlighted only while the closing instruction plays. The
                // matching stop handler below removes the highlight.
                case "instruct24":
                    NavBar.Highlight(NavBarButton.LetsGo);
                    break;
            }
            // The base handler is always called after the Let's Go check.
            base.AudioManager_AudioStarted(sender, e);
        }

        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            // This mirrors the start handler: the Let's Go highlight ends when the closing instruction
            // ends.
            switch (e.AudioRecord.Name)
            {
                case "instruct24":
                    NavBar.Unhighlight(NavBarButton.LetsGo);
                    break;
            }
            // As in the start handler, the base handler runs after the name check for every audio.
            base.AudioManager_AudioStopped(sender, e);
        }
    }
}
