/*
 * Runs a timed word-matching game: three bouncing characters each hold a word card, a target word
 * is spoken, and the player must tap the card showing it before a per-word timer ends. The
 * activity is a state machine whose handlers are tagged with the integer state ids below. The flow
 * is Intro, then Setup, then a loop of NextWord, Start and one of Correct, Incorrect or TimeOut,
 * and finally Finish once the overall play timer has run out. Shared fields carry the current
 * word, which bouncer holds it, the word lists for review passes and the per-skill score records.
 * The nested Bouncer and ScoreDisplay classes own the sprites, animations and score text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using QuaviTix.Extensions;
using ValneRex.Attributes;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using SelvoVel.Extensions;

namespace SelvoVel.BouncyBlends
{
    [ActivityVisibilityAttribute(ReleaseLevel.Beta, ReleaseVisibility.Preview), ProductFeatureAttribute(Product.Lanvania)]
    public class BouncyBlends : Activity
    {
        /// <summary>
        /// State ids looked up through StateAttribute. Some of these values are also reused as
        /// plain numbers elsewhere: Setup and Introduction as z-indexes for bouncers and cards, and
        /// Incorrect as the argument to Delay.
        /// </summary>
        protected const int Introduction = 100;
        protected const int Setup = 200;
        protected const int Start = 300;
        protected const int Correct = 400;
        protected const int Incorrect = 500;
        protected const int TimeOut = 600;
        protected const int NextWord = 700;
        protected const int Finish = 900;

        private const int ActivityWidth = 800;
        private const int ActivityHeight = 600;
        /// <summary>
        /// Length of the whole game in milliseconds (90 seconds). When this timer expires it only
        /// sets _timesUp, so the word in progress still plays out.
        /// </summary>
        private const int MaxPlayTime = 90*1000;
        /// <summary>
        /// Response code recorded for a question that the player let time out; distractor picks
        /// record their distractor index instead.
        /// </summary>
        private const int TimeoutScoreNumber = 6;
        private readonly BouncyBlendsData _activityData;

        /// <summary>
        /// Set by OutOfTimeEventHandler and read only in NextWordState, so the game ends between
        /// words, never in the middle of one.
        /// </summary>
        private bool _timesUp = false;
        /// <summary>
        /// Length of the per-word timer. It starts at the first question's TimeData.Start and
        /// AdjustTime moves it after streaks of right or wrong answers.
        /// </summary>
        private int _currentTime; 
        private IActivityTimer _gameTimer;

        /// <summary>
        /// Timing rules come from the first question only; every later question shares them.
        /// </summary>
        private readonly BouncyBlendsTimeData _timeData;

        private readonly Dictionary<string, string> _activitySpecific;
        private readonly List<Bouncer> _bouncers = new List<Bouncer>();
        private IGraphic _background;
        private IVideo _splashVideo;
        private IAudio _seeHowMany;
        private IAudio _tryToBeat;
        private IAudio _click;
        private IAudio _buzzSfx;
        /// <summary>
        /// The bouncer that raised the last press, cast from the event sender. IncorrectState grays
        /// and resets it.
        /// </summary>
        private Bouncer _selectedBouncer;
        private ScoreDisplay _scoreDisplay;

        private string _correctWord;
        /// <summary>
        /// Index into _bouncers of the bouncer whose card shows _correctWord. It is set in
        /// NextWordState after the words have been shuffled.
        /// </summary>
        private int _correctIndex;
        private IAudio _wordAudio;
        private IActivityTimer _timer;
        /// <summary>
        /// Becomes true the first time ScoreDisplay.Correct reports that the stored high score was
        /// passed. Finish then saves the new value and plays the high-score celebration.
        /// </summary>
        private bool _setNewHighScore = false;
        private IAudio _timesUpAudio;
        private IAudio _newHighScore;
        private IAudio _letsGo;

        /// <summary>
        /// Position in the current pass. It starts at -1 so that the first increment in SetupWords
        /// gives question 0. In review passes it indexes _roundWords instead of the questions.
        /// </summary>
        private int _questionNumber = -1;
        /// <summary>
        /// Art set suffixes. The list is shuffled once in Setup, so bouncer i always uses
        /// _bouncerNumbers[i]; FinishState relies on this same order in InitEndState.
        /// </summary>
        private List<string> _bouncerNumbers = new List<string> {"1", "2", "3"};
        private readonly List<string> _correctWords = new List<string>();
        private readonly List<string> _incorrectWords = new List<string>();
        /// <summary>
        /// Word order for a review pass: the words answered wrongly or timed out come first, then
        /// the ones answered correctly, each group shuffled.
        /// </summary>
        private readonly List<string> _roundWords = new List<string>(); 
        /// <summary>
        /// True during the first pass through the questions in data order. It turns false once the
        /// last question has been served.
        /// </summary>
        private bool _firstTimeThroughWords = true;
        /// <summary>
        /// Toggled at the start of each review pass to alternate the distractor pair. The first
        /// review uses distractors 2 and 3, the next uses 0 and 1, and so on.
        /// </summary>
        private bool _everyOther = true;
        private int _distractor1Number;
        private int _distractor2Number;
        /// <summary>
        /// Index of the question actually being asked. Scoring, skill lookup and distractor lookup
        /// use it, because in review passes _questionNumber is only a position in _roundWords.
        /// </summary>
        private int _actualQuestionNumber;
        /// <summary>
        /// 1 for the first pass, then incremented for each review pass. It is recorded with every
        /// scored response.
        /// </summary>
        private int _attemptNumber;
        private int _correctCount;
        private int _wrongCount;

        /// <summary>
        /// One percentage record per skill name, filled lazily by SkillsScores and handed to
        /// SetPercentageScoresData in Finish.
        /// </summary>
        private readonly Dictionary<string, ActivityPercentageData> _scoreResponses = new Dictionary<string, ActivityPercentageData>();

        public BouncyBlends(ActivityDependencies dependencies) : base(dependencies)
        {
            // Loads the dataset for this activity. Questions[0] must exist, because its TimeData
            // is read on the next line.
            _activityData = new BouncyBlendsDataProvider(DynamicDataProvider).GetDatasetData(DataSet);
            _timeData = _activityData.Questions[0].TimeData;
            _currentTime = _timeData.Start;
            // A missing saved dictionary is replaced by an empty one, so the HighScore lookup and
            // write in Setup and Finish need no null checks.
            _activitySpecific = ActivitySpecific ?? new Dictionary<string, string>();
        }

        /// <summary>
        /// Plays the splash video, then positions the background and moves to Setup after disposing
        /// the video.
        /// </summary>
        [StateAttribute(Introduction)]
        public void Intro()
        {
            // Each case is one interaction step of the state. Steps wait on events through
            // StateManager.WaitFor, and any unhandled step goes to RepeatInteraction.
            switch (StateManager.Interaction)
            {
                case (int)InteractionType.StateHandlerInitialize:
                    _splashVideo = InitializeVideo("Splash", null, true);
                    _background = InitializeGraphic("Background");
                    break;
                case (int)InteractionType.StateHandlerGameLogic:
                    _splashVideo.Location = Point.Origin;
                    StateManager.WaitFor(_splashVideo.Play());
                    break;
                case (int)InteractionType.StateHandlerTerminate:
                    _background.Location = Point.Origin;
                    _splashVideo.Dispose();
                    StateManager.GoToState(Setup);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Protected accessors exposing internal fields to subclasses, such as test harnesses; the
        /// game logic does not use them.
        /// </summary>
        protected ScoreDisplay test_ScoreBox
        {
            get { return _scoreDisplay; }
        }
        protected  List<Bouncer> test_bouncers
        {
            get { return _bouncers;}
        }

        protected int test_correctindex
        {
            get { return _correctIndex; }
        }
        
        /// <summary>
        /// Builds the score display and the three bouncers, lays them out, loads the instruction
        /// audio, plays the intro instructions, then hooks pause handling and starts the 90-second
        /// game timer.
        /// </summary>
        [StateAttribute(Setup)]
        public void SetupState()
        {
            switch (StateManager.Interaction)
            {
                case (int)InteractionType.StateHandlerInitialize:
                    string highScore;
                    // A saved HighScore that is missing or not an integer yields a display with
                    // high score 0 that is hidden. A parsed value is shown and becomes the target
                    // to beat.
                    if (!_activitySpecific.TryGetValue("HighScore", out highScore))
                    {
                        _scoreDisplay = new ScoreDisplay(MediaSet, Factory, 0, false);
                    }
                    else
                    {
                        int highScoreInt;
                        _scoreDisplay = int.TryParse(highScore, out highScoreInt) ? new ScoreDisplay(MediaSet, Factory, highScoreInt, true) : new ScoreDisplay(MediaSet, Factory, 0, false);
                    }                   
                    // Downloads are queued before layout because the GameLogic step reads the
                    // downloaded sizes, such as widths and heights, when it positions the sprites.
                    StateManager.WaitFor(_scoreDisplay.Download());              
                    // Shuffling gives each position a random character art set. The list is kept
                    // so Finish can reload the matching celebration art.
                    _bouncerNumbers.Shuffle(RandomFactory);
                    _bouncers.Add(new Bouncer(MediaSet, Factory, RandomFactory, _bouncerNumbers[0], OnBouncerPressed));
                    _bouncers.Add(new Bouncer(MediaSet, Factory, RandomFactory, _bouncerNumbers[1], OnBouncerPressed));
                    _bouncers.Add(new Bouncer(MediaSet, Factory, RandomFactory, _bouncerNumbers[2], OnBouncerPressed));
                    foreach (var bouncer in _bouncers)
                    {
                        StateManager.WaitFor(bouncer.Download());
                    } 
                    break;
                case (int)InteractionType.StateHandlerGameLogic:
                    _scoreDisplay.Layout();
                    _scoreDisplay.Location = new Point(10, 10);
                    _bouncers.ForEach(x => x.Layout());
                    // Splits the 800-pixel width into _bouncers.Count + 1 slots. With 3 bouncers a
                    // slot is 200, so the x positions are 150, 400 and 650, each 250 apart, all at
                    // y 450.
                    var bounderContainerWidth = ActivityWidth/(_bouncers.Count + 1);
                    var liftUp = 50;
                    var newX = bounderContainerWidth - liftUp;
                    foreach (var bouncer in _bouncers)
                    {
                        bouncer.Container.CenterRegPoint();
                        bouncer.Location = new Point(newX, 450);
                        newX += bounderContainerWidth + liftUp;
                    }          
                    break;
                case (int)InteractionType.StateHandlerTerminate:
                    StateManager.WaitFor(_scoreDisplay.FadeIn());
                    _bouncers.ForEach(x => StateManager.WaitFor(x.FadeIn()));
                    _seeHowMany = InitializeAudio("02_SeeHowManyBounce", AudioType.Instruction);
                    _tryToBeat = InitializeAudio("03_TryToBeatHighScore", AudioType.Instruction);
                    _click = InitializeAudio("04_click", AudioType.Instruction);
                    _newHighScore = InitializeAudio("NewHighScore", AudioType.Sfx);
                    _buzzSfx = InitializeAudio("Buzz", AudioType.Sfx);
                    break;
                // When a high score is shown, the instruction to beat it is appended, and the high
                // score box is highlighted while that clip plays.
                case 3:
                    if (!_scoreDisplay.HighScoreActive)
                    {
                        StateManager.WaitFor(AudioManager.PlayInstruction(_seeHowMany));
                    }
                    else
                    {
                        var seeHow = new AudioSequence(_seeHowMany, _tryToBeat);
                        _tryToBeat.Started += (sender, args) => { _scoreDisplay.HighlightHighScore(); };
                        _tryToBeat.Stopped += (sender, args) => { _scoreDisplay.UnhighlightHighScore(); };
                        StateManager.WaitFor(AudioManager.PlayInstruction(seeHow));
                    }
                    break;
                case 4:
                    // Pause and continue handlers are attached here and removed in LetsGo. They
                    // pause or resume whichever of the two timers is still alive.
                    NavBar.PauseButtonPressed += NavBarOnPauseButtonPressed;
                    PauseScreen.ContinuePressed += PauseScreenOnContinuePressed;
                    // OutOfTimeEventHandler only flags the end; NextWordState acts on the flag.
                    _gameTimer = InitializeActivityTimer(MaxPlayTime, OutOfTimeEventHandler);
                    _gameTimer.Start();                    
                    StateManager.GoToState(NextWord);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Speaks the target word, then starts the per-word timer and accepts taps. A tap or a
        /// timer expiry leaves this state through the event handlers.
        /// </summary>
        [StateAttribute(Start)]
        public void StartState()
        {
            switch (StateManager.Interaction)
            {
                case (int)InteractionType.StateHandlerInitialize:
                    // Audio is looked up by the word text itself, so each target word needs a
                    // narration clip with the same name.
                    _wordAudio = InitializeAudio(_correctWord, AudioType.Narration);
                    // The click instruction plays only before the very first word of the first
                    // pass. If there is a single question, _firstTimeThroughWords is already false
                    // here, so it does not play.
                    if (_questionNumber == 0 && _firstTimeThroughWords)
                    {
                        StateManager.WaitFor(AudioManager.Play(_click));
                    }
                    break;
                case (int)InteractionType.StateHandlerGameLogic:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_wordAudio));
                    break;
                case (int)InteractionType.StateHandlerTerminate:
                    // A fresh timer of _currentTime milliseconds is started per word. StopTime
                    // disposes it when the player taps or the timer fires.
                    _timer = InitializeActivityTimer(_currentTime, ActivityTimerEventHandler);
                    _timer.Start();
                    EnableUserInput(15000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Scores a right answer, adjusts the timing, records the word for the next review pass and
        /// plays the bouncer's happy animation before moving on.
        /// </summary>
        [StateAttribute(Correct)]
        public void CorrectState()
        {
            switch (StateManager.Interaction)
            {
                case (int)InteractionType.StateHandlerInitialize:
                    // Score() is true only once per game: on the answer that first pushes the
                    // score above the starting high score. With no saved high score that is the
                    // first correct answer.
                    if (Score())
                    {
                        _setNewHighScore = true;
                        if (_scoreDisplay.HighScoreActive)
                        {
                            _newHighScore.Started += (sender, args) => { _scoreDisplay.HighlightHighScore(); };
                            _newHighScore.Stopped += (sender, args) => { _scoreDisplay.UnhighlightHighScore(); };
                            StateManager.WaitFor(AudioManager.Play(_newHighScore));
                        }
                    }                    
                    // A right answer extends the correct streak. AdjustTime may shorten the next
                    // word's timer.
                    AdjustTime(true);
                    _correctWords.Add(_correctWord);
                    // The bouncer that was tapped is the one at _correctIndex, because
                    // OnBouncerPressed only comes here when its word matches.
                    StateManager.WaitFor(_bouncers[_correctIndex].Correct());
                    break;
                case (int)InteractionType.StateHandlerGameLogic:
                    // Reset clears the card colour and returns the bouncer to an idle
                    // correct-animation frame.
                    _bouncers[_correctIndex].Reset();
                    StateManager.GoToState(NextWord);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Scores the wrong pick, then plays the sad animation on the chosen bouncer. It reveals
        /// the right bouncer, repeats the word, pauses and resets both bouncers.
        /// </summary>
        [StateAttribute(Incorrect)]
        public void IncorrectState()
        {
            int response;
            switch (StateManager.Interaction)
            {
                case (int)InteractionType.StateHandlerInitialize:
                    // The full distractor list is searched, so the recorded response is the
                    // distractor's index in the data (0 to 3). The result is -1 if the picked word
                    // is not a distractor.
                    var vars = _activityData.Questions[_actualQuestionNumber].Distractors;
                    response = vars.FindIndex(x => x == _selectedBouncer.Word);
                    Score(false, response);
                    AdjustTime(false);
                    _incorrectWords.Add(_correctWord);
                    StateManager.WaitFor(_selectedBouncer.Incorrect());
                    break;
                case (int)InteractionType.StateHandlerGameLogic:
                    StateManager.WaitFor(_bouncers[_correctIndex].Reveal());
                    break;
                case (int)InteractionType.StateHandlerTerminate:
                    StateManager.WaitFor(AudioManager.Play(_wordAudio));
                    break;
                case 3:
                    // The Incorrect state id, 500, is passed as the Delay argument.
                    StateManager.WaitFor(Delay(Incorrect));
                    break;
                case 4:
                    _bouncers[_correctIndex].Reset();
                    // The chosen bouncer is reset as well as the correct one, because both had
                    // their cards changed.
                    _selectedBouncer.Reset();
                    StateManager.GoToState(NextWord);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Handles a per-word timeout: it records response 6, buzzes, reveals the right bouncer and
        /// repeats the word before continuing.
        /// </summary>
        [StateAttribute(TimeOut)]
        public void TimeOutState()
        {
            switch (StateManager.Interaction)
            {
                case (int)InteractionType.StateHandlerInitialize:
                    // A timeout counts as wrong for the time adjustment and the word goes into the
                    // incorrect group, so it comes first in the next review pass.
                    Score(false, TimeoutScoreNumber);
                    AdjustTime(false);
                    _incorrectWords.Add(_correctWord);
                    break;
                case (int)InteractionType.StateHandlerGameLogic:
                    StateManager.WaitFor(AudioManager.PlaySfx(_buzzSfx));
                    StateManager.WaitFor(Delay(1000));
                    break;
                case (int)InteractionType.StateHandlerTerminate:
                    StateManager.WaitFor(_bouncers[_correctIndex].Reveal());
                    break;
                case 3:
                    StateManager.WaitFor(AudioManager.Play(_wordAudio));
                    break;
                case 4:
                    StateManager.WaitFor(Delay(Incorrect));
                    break;
                case 5:
                    _bouncers[_correctIndex].Reset();
                    StateManager.GoToState(NextWord);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Picks the next target and its two distractors and deals one word to each bouncer, or
        /// heads to Finish once the game timer has expired.
        /// </summary>
        [StateAttribute(NextWord)]
        public void NextWordState()
        {
            switch (StateManager.Interaction)
            {
                case (int)InteractionType.StateHandlerInitialize:
                    if (_timesUp)
                    {
                        DisableUserInput();
                        StateManager.GoToState(Finish);
                    }
                    // SetupWords returns three shuffled words, one of which is _correctWord; the
                    // loop below assumes exactly one word per bouncer.
                    var words = SetupWords();
                    // If a distractor has the same text as the target, FindIndex returns the first
                    // match.
                    _correctIndex = words.FindIndex(x => x == _correctWord);
                    for (var i = 0; i < _bouncers.Count; i++)
                    {
                        _bouncers[i].Word = words[i];
                    }
                    break;
                case (int)InteractionType.StateHandlerGameLogic:
                    StateManager.GoToState(Start);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Ends the game: it swaps in celebration art, announces the time is up and plays
        /// celebrations. It saves a beaten high score and the per-skill results, then shows the
        /// Let's Go button.
        /// </summary>
        [StateAttribute(Finish)]
        public void FinishState()
        {
            switch (StateManager.Interaction)
            {
                case (int)InteractionType.StateHandlerInitialize:
                    _timesUpAudio = InitializeAudio("05_TimesUp", AudioType.Instruction);
                    // A different clip from the "NewHighScore" sound effect used in CorrectState.
                    // The field is reassigned here, so handlers attached earlier belong to the old
                    // clip.
                    _newHighScore = InitializeAudio("06_NewHighScore", AudioType.Instruction);
                    _letsGo = InitializeAudio("07_LetsGo", AudioType.Narration);
                    // Cards are blanked and the containers disabled so no press can reach
                    // OnBouncerPressed after the game ends.
                    _bouncers.ForEach(x => x.Word = "");
                    _bouncers.ForEach(x => x.Container.Disable());
                    // _bouncerNumbers[i] matches the art set bouncer i was built with in Setup.
                    for (var i = 0; i < _bouncers.Count; i++)
                    {
                        _bouncers[i].InitEndState(MediaSet, Factory, _bouncerNumbers[i]);
                    }
                    break;
                case (int)InteractionType.StateHandlerGameLogic:
                    _bouncers.ForEach(x => StateManager.WaitFor(x.DownloadCelebrate()));
                    StateManager.WaitFor(AudioManager.PlayInstruction(_timesUpAudio));
                    break;
                case (int)InteractionType.StateHandlerTerminate:
                    _bouncers.ForEach(x => x.LayoutCelebrate());
                    break;
                case 3:
                    _bouncers.ForEach(x => StateManager.WaitFor(x.Celebrate()));
                    break;
                case 4:
                    // ShowHighScore also makes the high score box visible when there was no saved
                    // high score before this game.
                    if (_setNewHighScore)
                    {
                        // Stores the display's current high score as text, the same format Setup
                        // parses on the next run.
                        _activitySpecific["HighScore"] = _scoreDisplay.HighScore;
                        _scoreDisplay.ShowHighScore();
                        _newHighScore.Started += (sender, args) => { _scoreDisplay.HighlightHighScore(); };
                        _newHighScore.Stopped += (sender, args) => { _scoreDisplay.UnhighlightHighScore(); };
                        StateManager.WaitFor(AudioManager.PlayInstruction(_newHighScore));
                    }
                    // The saved dictionary and scores are written whether or not the high score
                    // changed.
                    SetSavedData(_activitySpecific);
                    SetPercentageScoresData(_scoreResponses);
                    break;
                case 5:
                    if (_setNewHighScore)
                    {
                        _bouncers.ForEach(x => StateManager.WaitFor(x.Cheer()));
                    }
                    break;
                case 6:
                    NavBar.EnableButton(NavBarButton.LetsGo, false);
                    NavBar.LegacyShow(false);
                    EnableUserInput(15000, false);
                    StateManager.WaitFor(AudioManager.PlayInstruction(_letsGo));
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Any press ends the current word: it stops the per-word timer, blocks further taps and
        /// branches by comparing the tapped card's text with the target.
        /// </summary>
        void OnBouncerPressed(object sender, PressEventArgs pressEventArgs)
        {
            StopTime();
            DisableUserInput();
            _selectedBouncer = (Bouncer)sender;
            // The sender is the Bouncer itself, because Bouncer.ContainerOnPressed raises the
            // handler with this.
            StateManager.GoToState(_selectedBouncer.Word == _correctWord ? Correct : Incorrect);
        }
        /// <summary>
        /// The per-word timer fired before a tap. Stopping it here also nulls _timer, so the pause
        /// handlers skip it.
        /// </summary>
        void ActivityTimerEventHandler(object sender, ActivityTimerEventArgs activityTimerEventArgs)
        {
            StopTime();
            DisableUserInput();
            StateManager.GoToState(TimeOut);
        }
        
        /// <summary>
        /// Detaches and drops the game timer so pausing no longer touches it, then sets the flag
        /// that NextWordState checks.
        /// </summary>
        void OutOfTimeEventHandler(object sender, ActivityTimerEventArgs e)
        {
            _gameTimer.ActivityTimerEventHandler -= OutOfTimeEventHandler;
            _gameTimer.Dispose();
            _gameTimer = null;
            _timesUp = true;
        }

        /// <summary>
        /// Chooses the next target word and its two distractors and returns the three in random
        /// order, updating _questionNumber, _actualQuestionNumber, _attemptNumber and the
        /// distractor pair along the way.
        /// </summary>
        List<string> SetupWords()
        {
            // First pass: questions in data order with distractors 0 and 1, attempt 1.
            if (_firstTimeThroughWords)
            {
                _questionNumber++;
                _correctWord = _activityData.Questions[_questionNumber].TargetWord;
                var startWords = new List<string>{_correctWord, _activityData.Questions[_questionNumber].Distractors[0], _activityData.Questions[_questionNumber].Distractors[1]};
                // After the last question is served, later calls go to the review branch. Because
                // _questionNumber is then the last index, the next call starts a new review round
                // at once.
                if (_questionNumber == _activityData.Questions.Count - 1)
                {
                    _firstTimeThroughWords = false;
                }
                _actualQuestionNumber = _questionNumber;
                _attemptNumber = 1;
                startWords.Shuffle(RandomFactory);
                return startWords;
            }
            // Start of a review round, also reached after every finished review pass. Each
            // answered word is in exactly one of the two lists, so _roundWords ends up as long as
            // the question list. For example, with 4 questions a pass covers positions 0 to 3 and
            // the rebuild happens when the index is 3.
            if (_questionNumber == _activityData.Questions.Count - 1)
            {
                _roundWords.Clear();
                if (_incorrectWords.Count != 0)
                {
                    _incorrectWords.Shuffle(RandomFactory);
                    _roundWords.AddRange(_incorrectWords);
                }
                if (_correctWords.Count != 0)
                {
                    _correctWords.Shuffle(RandomFactory);
                    _roundWords.AddRange(_correctWords);
                }
                // Review rounds alternate distractor pairs, so each question needs at least four
                // distractors. In the first review _everyOther goes from true to false and indexes
                // 2 and 3 are used.
                _everyOther = !_everyOther;
                _distractor1Number = _everyOther ? 0 : 2;
                _distractor2Number = _everyOther ? 1 : 3;
                _correctWords.Clear();
                _incorrectWords.Clear();
                _attemptNumber++;
                // Set to -1 so the shared increment below gives position 0 of the new round.
                _questionNumber = -1;
            }
            _questionNumber++;
            _correctWord = _roundWords[_questionNumber];
            // Maps the word back to its question. If two questions share a target word, the first
            // one is used.
            _actualQuestionNumber = _activityData.Questions.FindIndex(x => x.TargetWord == _correctWord);
            var round2Words = new List<string>{ _correctWord, _activityData.Questions[_actualQuestionNumber].Distractors[_distractor1Number], _activityData.Questions[_actualQuestionNumber].Distractors[_distractor2Number]};
            round2Words.Shuffle(RandomFactory);
            return round2Words;
        }

        /// <summary>
        /// Adapts the per-word time limit to streaks. After AdjustmentFrequency consecutive right
        /// answers it subtracts Adjustment, and after that many consecutive wrong ones it adds it;
        /// either streak resets the other. For example, with Start 5000, Adjustment 1000 and
        /// frequency 3, three right answers in a row give 4000.
        /// </summary>
        public void AdjustTime(bool correct)
        {
            LoggingManager.Info("Adjust time: " + correct);
            LoggingManager.Info("Current Time: " + _currentTime);
            if (correct)
            {
                _correctCount++;
                _wrongCount = 0;
                if (_correctCount >= _timeData.AdjustmentFrequency)
                {
                    // The limit is not changed when it already equals Min. The streak count is
                    // reset either way.
                    if (_currentTime != _timeData.Min)
                    {
                        _currentTime -= _timeData.Adjustment;
                        LoggingManager.Info("Time Adjusted Down To: " + _currentTime);
                    }
                    _correctCount = 0;
                }
            }
            else
            {
                _wrongCount++;
                _correctCount = 0;
                if (_wrongCount >= _timeData.AdjustmentFrequency)
                {
                    // The limit is not changed when it already equals Max.
                    if (_currentTime != _timeData.Max)
                    {
                        _currentTime += _timeData.Adjustment;
                        LoggingManager.Info("Time Adjusted Up To: " + _currentTime);
                    }
                    _wrongCount = 0;
                }
            }
        }

        /// <summary>
        /// Must only run while a per-word timer exists. It is called from the press and timeout
        /// handlers, which fire only after StartState has created one.
        /// </summary>
        private void StopTime()
        {
            _timer.ActivityTimerEventHandler -= ActivityTimerEventHandler;
            _timer.Dispose();
            _timer = null;
        }

        /// <summary>
        /// Records the answer under the current question's skill. For a right answer it also awards
        /// booster bits and updates the score display, returning true only when the display reports
        /// the high score was just passed.
        /// </summary>
        bool Score(bool isCorrect = true, int response = 1)
        {
            ScoreQuestion(isCorrect, response, _attemptNumber);
            // Wrong answers leave the visible score unchanged.
            if (!isCorrect) return false;
            RewardManager.AddOrangeBoosterBit(5);
            return _scoreDisplay.Correct();
        }

        /// <summary>
        /// Both timers may be null: _timer between words and _gameTimer after the game time ends.
        /// </summary>
        void PauseScreenOnContinuePressed(object sender, PauseScreenClickedEventArgs pauseScreenClickedEventArgs)
        {
            if (_timer != null)
            {
                _timer.Resume();
            }
            if (_gameTimer != null)
            {
                _gameTimer.Resume();
            }
        }
        void NavBarOnPauseButtonPressed(object sender, EventArgs eventArgs)
        {
            if (_timer != null)
            {
                _timer.Pause();
            }        
            if (_gameTimer != null)
            {
                _gameTimer.Pause();
            }
        }

        /// <summary>
        /// Releases the bouncers and score display and detaches the pause handlers attached in
        /// Setup, before the base class continues.
        /// </summary>
        public override void LetsGo()
        {
            _bouncers.ForEach(x => x.Dispose());
            _scoreDisplay.Dispose();
            NavBar.PauseButtonPressed -= NavBarOnPauseButtonPressed;
            PauseScreen.ContinuePressed -= PauseScreenOnContinuePressed;
            base.LetsGo();
        }

        #region Score Recording
        /// <summary>
        /// Returns the percentage record for the current question's skill, creating one with zero
        /// counts the first time that skill is seen.
        /// </summary>
        private ActivityPercentageData SkillsScores
        {
            get
            {
                // The skill is looked up with _actualQuestionNumber, the question being asked. In
                // review passes _questionNumber is only the position within the current pass.
                var Skill = _activityData.Questions[_actualQuestionNumber].Skill;

                if (!_scoreResponses.ContainsKey(Skill))
                {
                    _scoreResponses[Skill] = new ActivityPercentageData {NumCorrect = 0, NumPossible = 0};
                }

                return _scoreResponses[Skill];
            }
        }

        /// <summary>
        /// Adds one response entry, with a 1-based question number, to the current skill and
        /// updates its counts. Convert.ToInt16 throws if any value falls outside the short range.
        /// </summary>
        private void ScoreQuestion(bool isCorrect, int response, int attemptNumber)
        {
            var question = new ActivityQuestionInfo
            {
                Response = Convert.ToInt16(response),
                AttemptNumber = Convert.ToInt16(attemptNumber),
                QuestionNumber = Convert.ToInt16(_actualQuestionNumber+1)
            };

            SkillsScores.Responses.Add(question);

            if (isCorrect)
            {
                SkillsScores.NumCorrect += 1;
            }

            // NumPossible grows for every scored answer, right, wrong or timed out, so the
            // percentage is NumCorrect / NumPossible.
            SkillsScores.NumPossible += 1;
        }
        #endregion

        #region Nested Classes
        /// <summary>
        /// One on-screen character with a word card. It owns the animations for correct, wrong and
        /// reveal during play and for celebrate and cheer at the end, and forwards presses to the
        /// activity.
        /// </summary>
        public class Bouncer : IDisposable
        {
            private readonly EventHandler<PressEventArgs> _onPressed;

            public ISprite Container { get; internal set; }

            /// <summary>
            /// Creates every sprite up front but leaves the card invisible and at opacity 0;
            /// Download, Layout and FadeIn must follow before it shows.
            /// </summary>
            public Bouncer(IMediaSet mediaSet, IFactory factory, IRandomFactory random, string bouncerNumber,
                EventHandler<PressEventArgs> onPressed)
            {
                Random = random;            
                Container = factory.RectangleFactory.Create(new Rect(-150, -150, 150, 150));
                Container.Enable();
                Container.Pressed += ContainerOnPressed;
                _onPressed = onPressed;        
                // Three alternative happy animations. One is picked at random each time, including
                // the idle frame shown after Layout and Reset.
                CorrectAnimations = new List<IAnimation>
                {
                    factory.AnimationFactory.Create(mediaSet, "bounce_" + bouncerNumber + "_1_small", Container),
                    factory.AnimationFactory.Create(mediaSet, "bounce_" + bouncerNumber + "_2_small", Container),
                    factory.AnimationFactory.Create(mediaSet, "bounce_" + bouncerNumber + "_3_small", Container),
                };
                IncorrectAnimations = new List<IAnimation>
                {
                    factory.AnimationFactory.Create(mediaSet, "sad_" + bouncerNumber + "_small", Container)
                };
                RevealAnimations = new List<IAnimation>
                {
                    factory.AnimationFactory.Create(mediaSet, "reveal_" + bouncerNumber + "_small", Container)                        
                };
                // Left empty until InitEndState fills them, so Celebrate and Cheer must not be
                // called before it.
                CelebrateAnimations = new List<IAnimation>();
                CheerAnimations = new List<IAnimation>();
                Card = factory.GraphicFactory.Create(mediaSet, "Card", Container, visible: false);
                CorrectHighlight = factory.GraphicFactory.Create(mediaSet, "CorrectCard", Card, visible: false);
                IncorrectHighlight = factory.GraphicFactory.Create(mediaSet, "IncorrectCard", Card, visible: false);
                // Highlight and Gray on the card use these sprites for the green and red states
                // seen in Correct, Reveal and Incorrect.
                Card.HighlightSprite = CorrectHighlight;
                Card.GraySprite = IncorrectHighlight;
                WordText = factory.TextFactory.Create("", Card);
                Card.Opacity = 0;
            }

            /// <summary>
            /// Switches the bouncer to end-of-game mode: it drops the wrong and reveal animations
            /// and builds the celebrate and cheer animations for the same art set. The correct
            /// animations are kept.
            /// </summary>
            public void InitEndState(IMediaSet mediaSet, IFactory factory, string bouncerNumber)
            {
                RevealAnimations.ForEach(x => x.Dispose());
                IncorrectAnimations.ForEach(x => x.Dispose());
                RevealAnimations.Clear();
                IncorrectAnimations.Clear();
                CelebrateAnimations = new List<IAnimation>
                {
                    factory.AnimationFactory.Create(mediaSet, "celebrate_" + bouncerNumber + "_small", Container)
                };
                CheerAnimations = new List<IAnimation>
                {
                    factory.AnimationFactory.Create(mediaSet, "cheer_" + bouncerNumber + "_small", Container)
                };
                // A z-index of -100 keeps the new animations below the card, whose z-index is set
                // to 100 just after.
                CelebrateAnimations.ForEach(x=>x.ZIndex = -100);
                CheerAnimations.ForEach(x=>x.ZIndex = -100);
                Card.ZIndex = Introduction;
            }

            /// <summary>
            /// Raises the activity's handler with this Bouncer as sender, which OnBouncerPressed
            /// casts back.
            /// </summary>
            void ContainerOnPressed(object sender, PressEventArgs pressEventArgs)
            {
                _onPressed.RaiseEvent(this, new BoxPressedEventArgs());
            }
            public Point Location
            {
                get { return Container.Location; }
                set { Container.Location = value; }
            }

            /// <summary>
            /// The word lives only in the text sprite. Comparing Word with the target is how a
            /// press is judged.
            /// </summary>
            public string Word
            {
                get { return WordText.GetText(); }
                set { WordText.SetText(value); }
            }

            #region Animations and Elements
            private IRandomFactory Random { get; set; }
            private List<IAnimation> CorrectAnimations { get; set; }
            private List<IAnimation> IncorrectAnimations { get; set; }
            private List<IAnimation> RevealAnimations { get; set; }
            private List<IAnimation> CelebrateAnimations { get; set; }
            private List<IAnimation> CheerAnimations { get; set; }
            private IGraphic WordBox { get; set; }
            private IText WordText { get; set; }
            private IGraphic Card { get; set; }
            private IGraphic CorrectHighlight { get; set; }
            private IGraphic IncorrectHighlight { get; set; }
            #endregion

            /// <summary>
            /// Returns the download events for the end-of-game animations. Before InitEndState the
            /// arrays are empty.
            /// </summary>
            public WaitEvent[] DownloadCelebrate()
            {
                var events = new List<WaitEvent>();
                events.AddRange(CelebrateAnimations.Select(animation => animation.Download()));
                events.AddRange(CheerAnimations.Select(animation => animation.Download()));
                return events.ToArray();
            }

            public void LayoutCelebrate()
            {
                CelebrateAnimations.ForEach(LayoutAnimation);
                CheerAnimations.ForEach(LayoutAnimation);
            }

            /// <summary>
            /// Card, both highlight images and all play animations must finish downloading before
            /// Layout reads their sizes.
            /// </summary>
            public WaitEvent[] Download()
            {
                var events = new List<WaitEvent> {Card.Download(), IncorrectHighlight.Download(), CorrectHighlight.Download()};
                events.AddRange(CorrectAnimations.Select(animation => animation.Download()));
                events.AddRange(IncorrectAnimations.Select(animation => animation.Download()));
                events.AddRange(RevealAnimations.Select(animation => animation.Download()));
                return events.ToArray();
            }

            /// <summary>
            /// Hides every animation, shows one random correct animation as the idle pose, and
            /// places the card at half size, centred and then moved down by its own height below
            /// the character.
            /// </summary>
            public void Layout()
            {
                Container.ZIndex = Setup;
                CorrectAnimations.ForEach(LayoutAnimation);
                IncorrectAnimations.ForEach(LayoutAnimation);
                RevealAnimations.ForEach(LayoutAnimation);
                Card.Resize(0.5);
                CenterOnParent(Card);
                Card.Y += Card.Height;
                WordText.FontSize = 28;
                WordText.CenterOnParent();
                CorrectAnimations[Random.Next(CorrectAnimations.Count)].Visible = true;
            }

            public WaitEvent FadeIn()
                {
                   return Card.FadeTo(1000, 1, 0);
                }
                
            
            /// <summary>
            /// Every animation shares the same anchor and offset so they overlap exactly; all start
            /// hidden.
            /// </summary>
            private static void LayoutAnimation(IAnimation animation)
            {
                animation.RegPoint = new Point(0, animation.Width);
                animation.Location = new Point(-10, -17);
                animation.Visible = false;
            }

            /// <summary>
            /// Centres within the parent's size. For example, a 150-wide sprite in a 300-wide
            /// parent gets x 75. A sprite without a parent is left where it is.
            /// </summary>
            void CenterOnParent(ISprite sprite)
            {
                if (sprite.ParentSprite == null) return;
                sprite.Location = new Point((sprite.ParentSprite.Width - sprite.Width) / 2, (sprite.ParentSprite.Height - sprite.Height) / 2);
            }

            private void HideAllAnimations()
            {                
                CorrectAnimations.ForEach(x => x.Visible = false);
                IncorrectAnimations.ForEach(x => x.Visible = false);
                RevealAnimations.ForEach(x => x.Visible = false);
                CelebrateAnimations.ForEach(x => x.Visible = false);
                CheerAnimations.ForEach(x => x.Visible = false);
            }

            /// <summary>
            /// Animations that never downloaded, such as celebrate and cheer during play, are
            /// skipped.
            /// </summary>
            void ResetAnimation(IAnimation animation)
            {
                if (!animation.IsDownloaded) return;
                animation.Visible = false;
                animation.Rewind();
            }
            
            /// <summary>
            /// Hides everything, then plays one random correct animation; with colorBox true the
            /// card is also highlighted. The returned event completes when playback ends.
            /// </summary>
            public WaitEvent Correct(bool colorBox = true)
            {
                HideAllAnimations();
                var animNumber = Random.Next(CorrectAnimations.Count);
                CorrectAnimations[animNumber].Visible = true;
                if (colorBox) Card.Highlight();
                return CorrectAnimations[animNumber].Play();
            }

            public WaitEvent Incorrect()
            {
                HideAllAnimations();
                var animNumber = Random.Next(IncorrectAnimations.Count);
                IncorrectAnimations[animNumber].Visible = true;
                Card.Gray();
                return IncorrectAnimations[animNumber].Play();
            }

            public WaitEvent Reveal()
            {
                HideAllAnimations();
                var animNumber = Random.Next(RevealAnimations.Count);
                RevealAnimations[animNumber].Visible = true;
                Card.Highlight();
                return RevealAnimations[animNumber].Play();
            }

            /// <summary>
            /// Celebrate and Cheer draw from lists filled by InitEndState.
            /// </summary>
            public WaitEvent Celebrate()
            {
                HideAllAnimations();
                var animNumber = Random.Next(CelebrateAnimations.Count);
                CelebrateAnimations[animNumber].Visible = true;
                return CelebrateAnimations[animNumber].Play();
            }

            public WaitEvent Cheer()
            {
                HideAllAnimations();
                var animNumber = Random.Next(CheerAnimations.Count);
                CheerAnimations[animNumber].Visible = true;
                return CheerAnimations[animNumber].Play();
            }

            /// <summary>
            /// Returns the card to plain colours, rewinds and hides every downloaded animation,
            /// then shows a random correct animation as the idle pose.
            /// </summary>
            public void Reset()
            {
                Card.Ungray();
                Card.Unhighlight();
                CorrectAnimations.ForEach(ResetAnimation);
                IncorrectAnimations.ForEach(ResetAnimation);
                RevealAnimations.ForEach(ResetAnimation);
                CelebrateAnimations.ForEach(ResetAnimation);
                CheerAnimations.ForEach(ResetAnimation);
                CorrectAnimations[Random.Next(CorrectAnimations.Count)].Visible = true;
            }

            /// <summary>
            /// Detaches the press handler first so a disposed container cannot call back into the
            /// activity.
            /// </summary>
            public void Dispose()
            {
                Container.Pressed -= ContainerOnPressed;
                Container.SafeDispose();
            }
        }

        /// <summary>
        /// Shows the current score and, when active, the high score. It tracks the first moment the
        /// starting high score is beaten so the activity can celebrate it once.
        /// </summary>
        public class ScoreDisplay
        {
            public ISprite Container { get; set; }
            public IText HighNumber { get; set; }
            public IText ScoreNumber { get; set; }
            IGraphic HighDispaly { get; set; }
            IGraphic ScoreDispaly { get; set; }
            IText HighText { get; set; }
            IText ScoreText { get; set; }
            IGraphic HighHighlight { get; set; }
            /// <summary>
            /// True when a saved high score was loaded, or after ShowHighScore. It decides whether
            /// the beat-the-score instructions and the highlight sound play.
            /// </summary>
            public bool HighScoreActive { get; internal set; }
            private int _highScore;
            /// <summary>
            /// The high score the game started with. It stays fixed while _highScore follows the
            /// score once it passes this value.
            /// </summary>
            private readonly int _initalHighScore;
            private int _score;
            /// <summary>
            /// Makes Correct return true only once per game.
            /// </summary>
            private bool _highScoreNotified;
            /// <summary>
            /// Opacity saved by HighlightHighScore and restored by UnhighlightHighScore, so calls
            /// must come in that pair order.
            /// </summary>
            private double _highStartOpacity;
            
            public ScoreDisplay(IMediaSet mediaSet, IFactory factory, int highScore = 0, bool shouldDisplayHighScore = true)
            {
                Container = factory.RectangleFactory.Create(new Rect(0, 0, 1, 1));
                HighDispaly = factory.GraphicFactory.Create(mediaSet, "Score", Container, visible: false);
                HighHighlight = factory.GraphicFactory.Create(mediaSet, "ScoreHighlight", HighDispaly, visible: false);
                HighDispaly.HighlightSprite = HighHighlight;
                HighText = factory.TextFactory.Create("High Score", HighDispaly);
                HighText.FontSize = 20;
                HighNumber = factory.TextFactory.Create(highScore.ToString(), HighDispaly);
                HighNumber.FontSize = 28;
                HighDispaly.Location = Point.Origin;
                ScoreDispaly = factory.GraphicFactory.Create(mediaSet, "Score", Container, visible: false);             
                ScoreText = factory.TextFactory.Create("Score", ScoreDispaly);
                ScoreText.FontSize = 20;
                ScoreNumber = factory.TextFactory.Create("0", ScoreDispaly);
                ScoreNumber.FontSize = 28;
                ScoreDispaly.Location = Point.Origin;
                _score = 0;
                _highScore = highScore;
                _initalHighScore = highScore;
                HighScoreActive = shouldDisplayHighScore;
                // Without a saved high score the box stays hidden until ShowHighScore at the end
                // of the game.
                if (!shouldDisplayHighScore)
                {
                    HighDispaly.Visible = false;
                    HighHighlight.Visible = false;
                }
                // Everything starts transparent and appears through FadeIn.
                ScoreDispaly.Opacity = 0;
                HighDispaly.Opacity = 0;
                HighHighlight.Opacity = 0;
            }

            /// <summary>
            /// Adds one point and updates the text. It returns true only on the first point that
            /// passes the starting high score. For example, starting at 3, points 1 to 3 return
            /// false, point 4 returns true and sets the high score to 4, and point 5 returns false
            /// with the high score now 5.
            /// </summary>
            public bool Correct()
            {
                _score++;
                // On the record-breaking point the high score box is made fully opaque, whereas
                // FadeIn showed it at half opacity.
                if (_score > _initalHighScore && !_highScoreNotified)
                {
                    _highScore = _score;
                    ScoreNumber.SetText(_score.ToString());
                    HighDispaly.Opacity = 1;
                    HighHighlight.Opacity = 1;
                    HighNumber.SetText(_highScore.ToString());
                    _highScoreNotified = true;
                    return true;
                }
                // Already past the old record: the high score keeps following the score.
                if (_score > _initalHighScore)
                {
                    _highScore = _score;
                    HighNumber.SetText(_highScore.ToString());
                    ScoreNumber.SetText(_score.ToString());
                }
                else
                {
                    ScoreNumber.SetText(_score.ToString());
                }
                return false;

            }

            public Point Location
            {
                get { return Container.Location; }
                set { Container.Location = value; }
            }

            /// <summary>
            /// Equals the starting value unless the score has passed it. Finish writes this text
            /// back to the saved data.
            /// </summary>
            public string HighScore
            {
                get { return _highScore.ToString(); }
            }

            public WaitEvent[] Download()
            {
                var events = new List<WaitEvent> {ScoreDispaly.Download(), HighDispaly.Download(), HighHighlight.Download()};
                return events.ToArray();
            }

            /// <summary>
            /// Must run after Download, since it reads the graphic sizes. It places the score box
            /// 30 pixels to the right of the high score box and sets the label positions.
            /// </summary>
            public void Layout()
            {
                HighDispaly.X += 10;
                ScoreDispaly.X = HighDispaly.Width + 30;
                ScoreText.CenterOnParent();
                ScoreText.Y = ScoreDispaly.Height/2 + 10;
                HighText.CenterOnParent();
                HighText.Y = HighDispaly.Height/2 + 25;
                ScoreNumber.CenterOnParent();
                HighNumber.CenterOnParent();
            }

            /// <summary>
            /// The score fades to full opacity, while the high score box and its highlight fade
            /// only to half.
            /// </summary>
            public WaitEvent[] FadeIn()
            {
                var events = new List<WaitEvent> {ScoreDispaly.FadeTo(1000, 1, 0), HighDispaly.FadeTo(1000, .5f, 0), HighHighlight.FadeTo(1000, .5f, 0)};
                return events.ToArray();
            }

            /// <summary>
            /// Used at the end when a new high score was set, so the box appears even if no high
            /// score existed before.
            /// </summary>
            public void ShowHighScore()
            {
                HighDispaly.Visible = true;
                HighHighlight.Visible = true;
                HighScoreActive = true;
            }

            /// <summary>
            /// Does nothing while the box is hidden, so highlight hooks on audio clips are harmless
            /// when there is no high score.
            /// </summary>
            public void HighlightHighScore()
            {
                if (!HighDispaly.Visible) return;
                _highStartOpacity = HighDispaly.Opacity;
                HighDispaly.Opacity = 1;
                HighHighlight.Opacity = 1;
                HighDispaly.Highlight();
            }

            /// <summary>
            /// Restores the opacity saved by the matching HighlightHighScore call.
            /// </summary>
            public void UnhighlightHighScore()
            {
                if (!HighDispaly.Visible) return;
                HighDispaly.Unhighlight();
                HighDispaly.Opacity = _highStartOpacity;
                HighHighlight.Opacity = _highStartOpacity;
            }

            public void Dispose()
            {
                Container.SafeDispose();
            }
        }
        #endregion
    }
}
