/*
 * Runs a Spanish word game in which balloons carrying pictures rise across the screen and the
 * player presses those showing the picture for a spoken, printed target word. Init creates empty
 * collections, then the Intro state loads audio, builds one balloon per picture slot and starts
 * the timers. Each round runs NextWord, idles in GameLoop until the 20-second word timer fires,
 * then FadeOutState clears the balloons and prepares the next word. Round state such as _speed,
 * _currWordIndex and the foreground list is shared by the states, timer callbacks and press
 * handlers, so their order matters. Once every word has been played twice, ConclusionState shows a
 * reward screen scored from the correct presses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvoVel.Extensions;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Attributes;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.JuegoDePalabras
{
    [ProductFeature(Product.LanvaniaSpanish)]
    [ActivityVisibility(ReleaseLevel.Beta, ReleaseVisibility.CurriculumMap)]
    public class JuegoDePalabras : Activity
    {
        #region State Numbers

        /// <summary>
        /// State ids used by the [State] attributes and by StateManager.GoToState. The two time
        /// constants, in milliseconds, are the length of a round and the interval between automatic
        /// replays of the target word.
        /// </summary>
        protected const int IntroStateNum = 1;
        protected const int ChooseNextWord = 2;
        protected const int GameLoop = 3;
        protected const int FadeOutIcons = 4;
        protected const int Conclusion = 5;
        private const int LetterTimeInMillis = 20000;
        private const int RepeatTargetLetterTimeInMillis = 7500;
        #endregion



        #region Moving Objects Config

        /// <summary>
        /// Five launch lanes, 145 apart on x, all starting at y 600. EndingPoints uses the same x
        /// values at y -500, so one lane index pairs a start with an end in MovingItem.
        /// </summary>
        protected Point[] StartingPoints = { new Point(-20, 600), new Point(125, 600), new Point(270, 600), new Point(415, 600), new Point(560, 600) };
        protected Point[] EndingPoints = { new Point(-20, -500), new Point(125, -500), new Point(270, -500), new Point(415, -500), new Point(560, -500) };

        #endregion

        #region Tunable Params

        protected IGraphic Background;
        protected IGraphic Textbox;
        /// <summary>
        /// NumCopiesOfWords is how many balloons each dataset picture gets. NumExtraCorrectAnswers
        /// adds that many more target pictures in each round.
        /// </summary>
        protected int NumCopiesOfWords = 4;
        protected int NumExtraCorrectAnswers = 3;
        protected int TextYValue = 245;
        protected int FontSize = 50;
        /// <summary>
        /// _speed is the interval in milliseconds between launches of successive balloons, so
        /// TopSpeed is the smallest interval and MinSpeed the starting one. SpeedRange bounds the
        /// random reduction per balloon, and MovingObjectRate scales the result passed to SetSpeed.
        /// </summary>
        protected int TopSpeed = 800;
        protected int MinSpeed = 1100;
        protected int MovingObjectRate = 11;
        protected int SpeedUpRate = 50;
        protected int SpeedRange = 175;
        protected double YForegroundOffset = 30;
        protected string[] MovingObjectBackgrounds;

        protected Point TimerLocation = new Point(745, 130);

        #endregion

        #region Variables

        /// <summary>
        /// _totalStages counts rounds, two per word. _totalPointsToEarn counts the target copies
        /// offered across all rounds.
        /// </summary>
        private int _totalPointsToEarn;
        private int _totalStages;
        private JuegoDePalabrasDatasetData _datasetData;
        private IAudio _instruct1, _instruct2, _instruct3, _instruct4, _avanzar;
        private AudioSequence _incorrectClickAudioSequence, _timeOutAudioSequence;
        private IAudio _targetWordAudio, _correctClickAudio;

        private List<string> _allWords, _allGraphicNames;
        private string _targetWord, _targetGraphicName, _targetGraphicMediaName;
        /// <summary>
        /// Maps each word to a two-item list: the audio name at index 0 and the graphic name at
        /// index 1.
        /// </summary>
        private Dictionary<string, List<string>> _allWordInfo;
        private IText _targetWordText;
        private IProgressTimer _progressTimer;
        private ISpanishRewardScreen _rewardScreen;

        protected IProgressTimerFactory ProgressTimerFactory;
        protected ISpanishRewardScreenFactory RewardFactory;


        /// <summary>
        /// _movingItems and _movingItemForegrounds are paired by index in SetMovingObjects, so both
        /// hold the same count during a round.
        /// </summary>
        private List<MovingItem> _movingItems;
        private List<IGraphic> _movingItemForegrounds;

        /// <summary>
        /// _currMovingItemIndex is the next balloon to launch, and _movingItemLocationIndex is the
        /// lane index handed to it.
        /// </summary>
        private int _numCorrectClicks, _currWordIndex, _speed, _movingItemLocationIndex, _numWords, _currMovingItemIndex, _totalTime;
        private IActivityTimer _moveWordTimer, _wordTimer, _repeatTargetWordTimer, _gameTimer;

        #endregion

        #region Test Accessors

        /// <summary>
        /// Read-only accessors that expose private round state to subclasses.
        /// </summary>
        protected List<IGraphic> test_movingItemForegrounds
        {
            get { return _movingItemForegrounds; }
        }

        protected List<MovingItem> test_movingItems
        {
            get { return _movingItems; }
        }

        protected int test_numCorrectClicks
        {
            get { return _numCorrectClicks; }
        }

        protected int test_numWords
        {
            get { return _numWords; }
        }

        #endregion

        #region Constructor

        public JuegoDePalabras(ActivityDependencies dependencies, IProgressTimerFactory progressTimerFactory, ISpanishRewardScreenFactory rewardFactory) : base(dependencies)
        {
            // Waits on loading the progress timer and reward screen media sets before the
            // activity's states run.
            StateManager.WaitFor(AddMediaFromAnotherMediaSet("Component_ProgressTimer"));
            StateManager.WaitFor(AddMediaFromAnotherMediaSet("Component_SpanishRewardScreen"));
            RewardFactory = rewardFactory;
            ProgressTimerFactory = progressTimerFactory;
        }

        #endregion

        #region Initialization

        protected override void Init()
        {
            // The collections are created here and filled in Intro. SetUp runs last as a hook for
            // subclasses, which can also override the virtual initialization methods below.
            _datasetData = new JuegoDePalabrasDataProvider(DynamicDataProvider).GetDatasetData(DataSet);
            _allWordInfo = new Dictionary<string, List<string>>();
            _allWords = new List<string>();
            _allGraphicNames = new List<string>();
            _movingItems = new List<MovingItem>();
            _movingItemForegrounds = new List<IGraphic>();
            _currWordIndex = 0;
            _numCorrectClicks = 0;
            SetUp();
        }

        protected virtual void SetUp() { }

        protected virtual void InitializeBackgroundGraphics()
        {
            Background = InitializeGraphic("balloon_background");
            Textbox = InitializeGraphic("textbox");
        }

        /// <summary>
        /// Dataset 4 gets its own set of four balloon names. SetUpTargetWords cycles through this
        /// array, so it must be filled first.
        /// </summary>
        protected virtual void InitializeMovingObjectBackgrounds()
        {
            if (DataSet == 4)
            {
                MovingObjectBackgrounds = new[]
                {"balloon_pink", "balloon_purple", "balloon_lightorange", "balloon_yellow"};
            }
            else
            {
                MovingObjectBackgrounds = new[]
                {"balloon_blue", "balloon_green", "balloon_orange", "balloon_red"};
            }
        }

        #endregion

        #region State Machine

        [State(IntroStateNum)]
        public void Intro()
        {
            switch (StateManager.Interaction)
            {
                // Interaction 0 loads media and builds every balloon. SetUpTargetWords must run
                // before _totalTime is computed because it sets _totalStages. Example: three words
                // give 6 stages, so _totalTime is 139200 ms and FlashTimer fires at 129200 ms.
                case 0:
                    _instruct1 = InitializeAudio("instruct1", AudioType.Instructional);
                    _instruct2 = InitializeAudio("instruct2", AudioType.Instructional);
                    _instruct3 = InitializeAudio("instruct3", AudioType.Instructional);
                    _instruct4 = InitializeAudio("instruct4", AudioType.Instructional);

                    _correctClickAudio = InitializeAudio("correct_sfx", AudioType.Sfx);

                    _speed = MinSpeed;
                    InitializeBackgroundGraphics();
                    InitializeMovingObjectBackgrounds();
                    SetUpTargetWords();
                    _totalTime = 23200 * _totalStages;
                    _progressTimer = ProgressTimerFactory.Create(MediaSet, true);
                    _gameTimer = InitializeActivityTimer(_totalTime - 10000, FlashTimer);

                    break;
                // Picks the first word and wires the balloons. The textbox and timer are placed at
                // zero opacity so that case 5 can fade them in.
                case 1:
                    Textbox.ZIndex = 1;
                    _progressTimer.ZIndex(1);
                    GetNextTargetWord();
                    SetMovingObjects();
                    Background.Location = Point.Origin;
                    Textbox.Location = Point.Origin;
                    _progressTimer.Location(TimerLocation);
                    Textbox.Opacity = 0;
                    _progressTimer.Opacity(0);

                    StateManager.WaitFor(AudioManager.Play(_instruct1));
                    break;

                case 2:
                    StateManager.WaitFor(_progressTimer.Download());
                    break;

                case 3:
                    StateManager.WaitFor(AudioManager.Play(_instruct2));
                    break;

                case 4:
                    StateManager.WaitFor(AudioManager.Play(_instruct3));
                    break;

                // Balloons start launching while the last instruction plays, but input stays
                // disabled until NextWord case 3.
                case 5:
                    Textbox.FadeTo(1000, 1f);
                    _progressTimer.FadeIn(1000, 1);
                    _movingItemLocationIndex = 0;
                    _moveWordTimer = InitializeActivityTimer(_speed, NextMovingItem, true);
                    _moveWordTimer.Start();
                    StateManager.WaitFor(AudioManager.Play(_instruct4));
                    break;
                case 6:
                    // The countdown and the flash timer start together, so flashing begins 10
                    // seconds before the countdown ends.
                    _progressTimer.Start(_totalTime);
                    _gameTimer.Start();
                    StateManager.GoToState(ChooseNextWord);
                    break;
                    
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(ChooseNextWord)]
        public void NextWord()
        {
            switch (StateManager.Interaction)
            {
                // Round timers and audio sequences are rebuilt every round because FadeOutState
                // disposes them. The incorrect-press sequence pairs the error sound with the
                // current target word.
                case 0:
                    //Set up text properties
                    _targetWordText.TextAlignment = TextAlignment.Center;
                    _targetWordText.VerticalContentAlignment = VerticalContentAlignment.Center;
                    _targetWordText.Location = Point.Origin;
                    _targetWordText.Visible = false;
                    _targetWordText.ZIndex = 2;
                    _timeOutAudioSequence = new AudioSequence(_instruct4, _targetWordAudio);
                    _wordTimer = InitializeActivityTimer(LetterTimeInMillis, LastWordTimedOut);
                    _repeatTargetWordTimer = InitializeActivityTimer(RepeatTargetLetterTimeInMillis, RepeatWord, true);
                    _incorrectClickAudioSequence = InitializeAudioSequence(InitializeAudio("incorrect_sfx", AudioType.Sfx),
                        _targetWordAudio);
                    break;
                case 1:
                    // Registers the instruction-plus-word sequence as the last instruction for
                    // this round.
                    AudioManager.SetLastInstruction(_timeOutAudioSequence);
                    _targetWordText.Location = new Point(_targetWordText.X, TextYValue);
                    _targetWordText.Visible = true;

                    StateManager.WaitFor(AudioManager.Play(_targetWordAudio));
                    break;
                case 2:
                    _repeatTargetWordTimer.Start();
                    break;
                case 3:
                    // Only the word timer ends a round. Correct presses score and speed up
                    // launches but never change state.
                    _wordTimer.Start();
                    EnableUserInput();
                    StateManager.GoToState(GameLoop);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(GameLoop)]
        public void GameLoopState()
        {
            // Idles until LastWordTimedOut moves the game to FadeOutIcons.
            switch (StateManager.Interaction)
            {
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(FadeOutIcons)]
        public void FadeOutState()
        {
            switch (StateManager.Interaction)
            {
                // Input is disabled first, then all three round timers are disposed; NextWord
                // recreates them for the next round.
                case 0:
                    DisableUserInput();
                    _wordTimer.Dispose();
                    _moveWordTimer.Dispose();
                    _repeatTargetWordTimer.Dispose();
                    break;
                case 1:
                    foreach (var movingItem in _movingItems)
                    {
                        movingItem.FadeTo(2000, 0);
                    }
                    // Waits slightly longer than the 2000 ms fade, so items stop only after they
                    // are invisible.
                    StateManager.WaitFor(Delay(2100, true));
                    break;
                case 2:
                    foreach (var movingItem in _movingItems)
                    {
                        movingItem.StopMoving();
                    }
                    break;
                // LastWordTimedOut has already advanced _currWordIndex, so reaching _totalStages
                // means the last round just ended and no new word is loaded.
                case 3:
                    ResetMovingObjects();
                    if(_currWordIndex != _totalStages)
                    {
                        _movingItemLocationIndex = 0;
                        GetNextTargetWord();
                    }
                    break;
                case 4:
                    if(_currWordIndex != _totalStages)
                        SetMovingObjects();
                    break;
                case 5:
                    // A fresh launch timer starts with _speed, which ResetMovingObjects has set
                    // back to MinSpeed.
                    _moveWordTimer = InitializeActivityTimer(_speed, NextMovingItem, true);
                    _moveWordTimer.Start();
                    break;
                case 6:
                    StateManager.GoToState(_currWordIndex == _totalStages ? Conclusion : ChooseNextWord);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(Conclusion)]
        public void ConclusionState()
        {
            switch (StateManager.Interaction)
            {
                // The _moveWordTimer created by the final FadeOutState pass is disposed here,
                // along with the game timer.
                case 0:
                    DisableUserInput();
                    _gameTimer.Dispose();
                    _progressTimer.StopFlashing();

                    _rewardScreen = RewardFactory.Create(MediaSet, _numCorrectClicks, _totalPointsToEarn, false);
                    StateManager.WaitFor(_rewardScreen.Download());

                    _moveWordTimer.Dispose();
                    _avanzar = InitializeAudio("avanzar");
                    _avanzar.Started += AvanzarOnStarted;
                    _avanzar.Stopped += AvanzarOnStopped;

                    break;
                case 1:
                    _progressTimer.Dispose();
                    Textbox.Visible = false;
                    _targetWordText.Visible = false;
                    _rewardScreen.Show();
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.Play(_rewardScreen.PlayAudio()));
                    break;
                case 3:
                    // Updates the NavBar before the avanzar instruction plays. That audio's
                    // Started and Stopped handlers then toggle the menu button highlight.
                    NavBar.EnableButton(NavBarButton.Menu, false);
                    NavBar.LegacyShow(false);
                    StateManager.WaitFor(AudioManager.PlayInstruction(_avanzar));
                    break;
                case 4:
                    EnableUserInput();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        #region Events

        private void FlashTimer(object sender, ActivityTimerEventArgs e)
        {
            _progressTimer.StartFlashing();
        }

        private void RepeatWord(object sender, ActivityTimerEventArgs e)
        {
            // Replays only when no other audio is running, so a repeat never cuts into
            // instructions or the incorrect-press sequence.
            if(AudioManager.IsFinished)
                AudioManager.Play(_targetWordAudio);
        }

        private void LastWordTimedOut(object sender, ActivityTimerEventArgs e)
        {
            // The index is advanced before the state change, and FadeOutState and
            // GetNextTargetWord read it to choose either the next word or the conclusion.
            _currWordIndex++;
            StateManager.GoToState(FadeOutIcons);
        }

        private void NextMovingItem(object sender, ActivityTimerEventArgs e)
        {
            // Launches one balloon per tick in list order, and the lane that balloon reports back
            // goes to the next one. After the last balloon the index keeps growing and ticks do
            // nothing until the round resets it. Example: _speed 1100 and a roll of 100 give
            // SetSpeed(11000).
            if (_currMovingItemIndex < _movingItems.Count)
            {
                var speedRoll = RandomFactory.Next(SpeedRange);
                _movingItems[_currMovingItemIndex].SetSpeed((_speed - speedRoll) * MovingObjectRate);
                _movingItems[_currMovingItemIndex].StartMoving(_movingItemLocationIndex);
                _movingItemLocationIndex = _movingItems[_currMovingItemIndex].GetStartPointIndex();
            }
            _currMovingItemIndex++;
        }

        public override void LetsGo()
        {
            // Releases the reward screen built in ConclusionState before the base navigation runs.
            _rewardScreen.Dispose();
            base.LetsGo();
        }
        #endregion

        #region Real Method Implementation
        private void SetUpTargetWords()
        {
            // A repeated Word value makes Dictionary.Add throw ArgumentException.
            foreach (var word in _datasetData.Words)
            {
                List<string> wordInfo = new List<string>{ word.Audio, word.Graphic };
                _allWordInfo.Add(word.Word, wordInfo);
                _allWords.Add(word.Word);
                _allGraphicNames.Add(word.Graphic);
            }

            // Example: three words give 4 * 3 + 3 = 15 balloons. That matches the 12 base
            // foregrounds plus the 3 extra target copies that SetMovingObjects pairs with them.
            _numWords = NumCopiesOfWords * (_allWords.Count) + (NumExtraCorrectAnswers);
            _targetWordText = InitializeText("");
            _targetWordText.ZIndex = 2;
            _targetWordText.Width = 800;
            _targetWordText.FontFamily = FontFamily.ComicSans;
            _targetWordText.FontSize = FontSize;
            _targetWordText.Height = 600;

            // Colours are dealt in shuffled passes of four with a reshuffle after each pass, so
            // each run of four balloons uses every colour once.
            MovingObjectBackgrounds.Shuffle(RandomFactory);
            int index = 0;
            int currentBackgroundOptionIndex = 0;
            for (; index < _numWords; index++)
            {
                if (currentBackgroundOptionIndex >= MovingObjectBackgrounds.Count())
                {
                    MovingObjectBackgrounds.Shuffle(RandomFactory);
                    currentBackgroundOptionIndex = 0;
                }
                MovingItem movingItem = new MovingItem(InitializeGraphic(MovingObjectBackgrounds[currentBackgroundOptionIndex]), StartingPoints, EndingPoints, YForegroundOffset);
                _movingItems.Add(movingItem);
                currentBackgroundOptionIndex++;
            }

            foreach (var gName in _allGraphicNames)
            {
                index = 0;
                for (; index < NumCopiesOfWords; index++)
                {
                    _movingItemForegrounds.Add(InitializeGraphic(gName));
                }
            }
            // Each word is played twice. With three words that is 6 stages and (4 + 3) * 6 = 42
            // points, one per target copy offered.
            _totalStages = _allGraphicNames.Count * 2;
            _totalPointsToEarn = (NumCopiesOfWords + NumExtraCorrectAnswers) * _totalStages;
        }

        private void GetNextTargetWord()
        {
            // The second pass wraps around: with three words, indexes 0 to 5 pick words 0, 1, 2,
            // 0, 1, 2.
            if (_currWordIndex >= _allWords.Count)
            {
                _targetWord = _allWords[_currWordIndex - _allWords.Count];
            }
            else
            {
                _targetWord = _allWords[_currWordIndex];
            }

            _targetWordText.Visible = false;
            _targetWordText.SetText(_targetWord);

            List<string> wordInfo;
            // If the word has no info entry, the method returns before loading audio or adding the
            // extra copies.
            if (!_allWordInfo.TryGetValue(_targetWord, out wordInfo))
                return;

            _targetWordAudio = InitializeAudio(wordInfo[0], AudioType.TargetWord);
            _targetGraphicName = wordInfo[1];
            // Only the media name is kept, because balloons are matched to the target by comparing
            // MediaName.
            _targetGraphicMediaName = InitializeGraphic(_targetGraphicName).MediaName;

            // Three extra target pictures are appended so the target is more frequent than any
            // distractor; ResetMovingObjects removes exactly this many target copies.
            for (int i = 0; i < NumExtraCorrectAnswers; i++)
            {
                _movingItemForegrounds.Add(InitializeGraphic(_targetGraphicName));
            }
            // The shuffle places the extra copies among the balloons. Because every foreground
            // with the target's media name is wired as correct, removal later can take any
            // three copies of the target.
            _movingItemForegrounds.Shuffle(RandomFactory);
            // Resets the launch cursor so that NextMovingItem starts again from the first balloon.
            _currMovingItemIndex = 0;
        }

        private void SetMovingObjects()
        {
            // Handlers are subscribed every round, so ResetMovingObjects must unsubscribe them
            // before this runs again or each press would be counted twice.
            for (int i = 0; i < _movingItemForegrounds.Count; i++)
            {
                if (_movingItemForegrounds[i].MediaName == _targetGraphicMediaName)
                {
                    _movingItemForegrounds[i].Pressed += CorrectGraphicOnPressed;
                }
                else
                {
                    _movingItemForegrounds[i].Pressed += WrongGraphicOnPressed;
                }
                _movingItems[i].SetForegroundImage(_movingItemForegrounds[i], _targetGraphicMediaName);
            }
        }

        private void ResetMovingObjects()
        {
            // The launch interval returns to MinSpeed, undoing any speed-ups from correct presses.
            _speed = MinSpeed;
            foreach (var movingItem in _movingItems)
            {
                movingItem.Reset();
            }
            foreach (var movingItemFg in _movingItemForegrounds)
            {
                movingItemFg.Pressed -= WrongGraphicOnPressed;
                movingItemFg.Pressed -= CorrectGraphicOnPressed;
            }

            // Removes the last target copies from the shuffled list, which keeps the count at NumCopiesOfWords
            // per word without tracking which items were the extras.
            for (int i = 0; i < NumExtraCorrectAnswers; i++)
            {
                var lastIndex = _movingItemForegrounds.FindLastIndex(g => g.MediaName == _targetGraphicMediaName);
                var lastMovingObject = _movingItemForegrounds[lastIndex];
                _movingItemForegrounds.RemoveAt(lastIndex);
                // The removed copies are disposed as well as dropped from the list.
                lastMovingObject.Dispose();
            }
        }
        #endregion

        #region Event Handlers

        private void CorrectGraphicOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            _numCorrectClicks++;
            // Shortens the interval by 50 ms per correct press down to TopSpeed: 1100, 1050, …,
            // 850, then 800, where it stays.
            if (_speed > TopSpeed)
            {
                _speed -= SpeedUpRate;
            }
            else
            {
                _speed = TopSpeed;
            }
            // _moveWordTimer is null until Intro case 5 creates it.
            if (_moveWordTimer != null)
                _moveWordTimer.Interval = _speed;
            AudioManager.PlaySfx(_correctClickAudio, 0.5f);
        }

        private void WrongGraphicOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            // Restarting delays the next automatic replay by a full 7500 ms, since the incorrect
            // sequence already replays the word.
            _repeatTargetWordTimer.Restart();
            AudioManager.Play(_incorrectClickAudioSequence);
        }

        private void AvanzarOnStopped(object sender, AudioEventArgs audioEventArgs)
        {
            NavBar.Unhighlight(NavBarButton.Menu);
        }

        private void AvanzarOnStarted(object sender, AudioEventArgs audioEventArgs)
        {
            NavBar.Highlight(NavBarButton.Menu);
        }
        #endregion
    }
}
