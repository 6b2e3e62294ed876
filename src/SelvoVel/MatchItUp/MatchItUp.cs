/*
 * Runs a vocabulary game as a sequence of numbered states. Each state is a switch on
 * StateManager.Interaction that does one step per interaction and then waits, repeats or moves on.
 * Init flattens every word's example sentences into a shuffled list, and HearDefinitionState
 * builds one balloon per word so the player can hear each word and its definition.
 * ShowExampleState and WordPickedState then loop: they show one example and fly the balloons
 * upward until a balloon is pressed or all of them leave the screen. A single running
 * _exampleIndex walks through all examples, then those missed, then those missed twice, which
 * DoubleWrongState shows with their answer. EndState scores the first two words and ends the
 * activity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvoVel.Extensions;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.MatchItUp
{
    /// <summary>
    /// The state methods and event handlers share the balloon list, the example list and
    /// _exampleIndex. The later states assume Init has run and that HearDefinitionState has already
    /// built _balloons.
    /// </summary>
    [ProductFeature(Product.Reading)]
    [ActivityVisibility(ReleaseLevel.Beta, ReleaseVisibility.SuperUser)]
    public class MatchItUp : Activity
    {
        /// <summary>
        /// One counter for all three rounds. Values below _examples.Count are the regular round,
        /// the next NumReview values are the review round, and the next NumDoubleReview values are
        /// the double-wrong round. It only grows, in WordPickedState and DoubleWrongState.
        /// </summary>
        private int _exampleIndex;
        private const int ContentZIndex = 1;
        private const int IntroZIndex = 2;
        private const int BalloonWordFontSize = 22;
        /// <summary>
        /// Balloons are placed this many pixels below their start point and then slide up by the
        /// same amount, so they rise into place from below.
        /// </summary>
        private const int BalloonBelowScreenOffset = 300;
        /// <summary>
        /// Duration passed to every SlideTo call that raises the balloons back to their start
        /// points.
        /// </summary>
        private const int BallooonSlideDelay = 2000;

        /// <summary>
        /// Point that each balloon's tight string is kept turned toward, through an action
        /// registered per balloon in HearDefinitionState.
        /// </summary>
        private readonly Point _tightStringAnchor = new Point(400, 800);

        /// <summary>
        /// Per-balloon targets for StartWanderingUpwards, indexed like _balloons. All have y -260,
        /// so the balloons end up above the top of the screen.
        /// </summary>
        private readonly Point[] _balloonHighOffscreenLocations = new[]
        {
            new Point(315.5, -260),
            new Point(000, -260),
            new Point(600, -260),
        };

        /// <summary>
        /// Per-balloon resting positions, indexed like _balloons. Because this array and the one
        /// above hold three points each, the data set can have at most three words.
        /// </summary>
        private readonly Point[] _balloonStartLocations = new[]
        {
            new Point(315.5, 347.5),
            new Point(231, 430),
            new Point(400, 430),
        };

        private IGraphic _background;
        private IAudio _backgroundMusic;
        private IAudio _clickBalloonToHearMeaning;
        private IAudio _getReadyToMatchItUp;
        private IAudio _youHadAHardTimeWithThesePhrases;
        private IAudio _popBalloonThatMatches;
        private IAudio _youDidIt;
        private IAudio _letsReviewTheAnswers;
        private IAudio _clickLetsGo;
        private IAudio _currentExampleAudio;
        private IText _currentExampleText;
        private IText _currentExampleWordText;
        /// <summary>
        /// Vertical gap above the example text, and also between the sentence and the answer word
        /// in DoubleWrongState.
        /// </summary>
        private const int ExampleYSpacing = 25;
        private const int ExampleFadeDelay = 500;
        private List<ExampleTuple> _examples;
        private IAudio _incorrectSfx;
        private List<Balloon> _balloons;
        /// <summary>
        /// Example audio cached by resource name through GetOrInitializeExampleAudio, so an example
        /// shown again in a later round reuses the audio it already loaded.
        /// </summary>
        private Dictionary<string, IAudio> _exampleAudios;
        /// <summary>
        /// Passed to StartWanderingUpwards. WordPickedState only lowers it, never below zero, and
        /// sets it to zero whenever IsReview holds.
        /// </summary>
        private int _speedIncrementNum;
        /// <summary>
        /// State numbers used in the State attributes and with StateManager.GoToState.
        /// </summary>
        protected const int IntroStateNum = 1;
        protected const int HearDefinitionStateNum = 2;
        protected const int GameInstructionStateNum = 3;
        protected const int ShowExampleStateNum = 4;
        protected const int WordPickedStateNum = 5;
        protected const int DoubleWrongReviewStateNum = 6;
        protected const int EndStateNum = 7;
        private MatchItUpDatasetData _data;
        private IGraphic _introScreen;

        /// <summary>
        /// Mastery result per word skill name. Init sets it to true for the first two words only,
        /// and ScoreActivity overwrites those entries.
        /// </summary>
        private Dictionary<string, bool> _scoringData;

        /// <summary>
        /// Maps _exampleIndex to the example for the current round, or to null past the last round.
        /// Worked case: six examples, two with Correct false. Index 7 is in review (7 &lt; 6 + 2)
        /// and returns missed example 7 - 6 = 1. If one of those two also failed review, index 8
        /// returns the only double-wrong example and index 9 returns null.
        /// </summary>
        private ExampleTuple CurrentExample
        {
            get
            {
                if (IsRegular)
                {
                    return _examples[_exampleIndex];
                }

                // The filters are recomputed on every read. NumReview stays fixed through the
                // review round because Correct is set only while _exampleIndex is below
                // _examples.Count.
                var incorrectExamples = _examples.Where(example => !example.Correct).ToList();
                if (IsReview && incorrectExamples.Any())
                {
                    return incorrectExamples.ElementAt(_exampleIndex - _examples.Count);
                }

                var doubleIncorrectExamples = _examples.Where(example => !example.Correct && !example.ReviewCorrect).ToList();
                if (IsDoubleReview && doubleIncorrectExamples.Any())
                {
                    return doubleIncorrectExamples.ElementAt(_exampleIndex - _examples.Count - NumReview);
                }

                return null;
            }
        }

        private bool IsRegular
        {
            get { return _exampleIndex < _examples.Count; }
        }

        /// <summary>
        /// Also holds throughout the regular round, so callers test IsRegular first or combine the
        /// two checks.
        /// </summary>
        private bool IsReview
        {
            get { return _exampleIndex < _examples.Count + NumReview; }
        }

        private int NumReview
        {
            get { return _examples.Count(examples => !examples.Correct); }
        }

        private bool IsDoubleReview
        {
            // Likewise true during both earlier rounds.
            get { return _exampleIndex < _examples.Count + NumReview + NumDoubleReview; }
        }

        private int NumDoubleReview
        {
            get { return _examples.Count(examples => !examples.Correct && !examples.ReviewCorrect); }
        }

        /// <summary>
        /// The balloon with AnswerPressed set, or null. SingleOrDefault throws if more than one
        /// balloon has it set.
        /// </summary>
        private Balloon PressedBalloon
        {
            get { return _balloons.SingleOrDefault(balloon => balloon.AnswerPressed); }
        }

        /// <summary>
        /// Read-only access to private state for derived classes. The lists returned are the live
        /// instances, not copies.
        /// </summary>
        protected List<Balloon> test_balloons
        {
            get { return _balloons; }
        }

        protected MatchItUpDatasetData test_data
        {
            get { return _data; }
        }

        protected ExampleTuple test_CurrentExample
        {
            get { return CurrentExample; }
        }

        protected Balloon test_PressedBalloon
        {
            get { return PressedBalloon; }
        }

        protected int test_exampleIndex
        {
            get { return _exampleIndex; }
        }

        protected List<ExampleTuple> test_examples
        {
            get { return _examples; }
        }

        public MatchItUp(ActivityDependencies dependencies)
            : base(dependencies)
        {
        }

        protected override void Init()
        {
            // Builds one (word index, example index) pair per example sentence of every word. For
            // example, two words with three and two examples give five pairs. The pairs are then
            // put in the order RandomFactory gives.
            _data = new MatchItUpDataProvider(DynamicDataProvider).GetDatasetData(DataSet);
            _examples = new List<ExampleTuple>();
            for (var wordIndex = 0; wordIndex < _data.Words.Count; wordIndex++)
            {
                for (var exampleIndex = 0; exampleIndex < _data.Words[wordIndex].WordExamples.Count; exampleIndex++)
                {
                    _examples.Add(new ExampleTuple(wordIndex, exampleIndex));
                }
            }
            _examples.Shuffle(RandomFactory);
            _scoringData = new Dictionary<string, bool>();

            for (int i = 0; i < _data.Words.Count; i++)
            {
                // Only the first two words get a scoring entry. Dictionary.Add throws if both
                // words share a WordSkillName.
                if (i < 2)
                {
                    _scoringData.Add(_data.Words[i].WordSkillName, true);
                }
            }
            _exampleAudios = new Dictionary<string, IAudio>();
        }

        [State(IntroStateNum)]
        public void IntroState()
        {
            // Runs once per interaction. Unlisted interactions fall to default, which repeats the
            // current interaction, so the state idles until something moves it on.
            switch (StateManager.Interaction)
            {
                case 0:
                    // Assets are loaded hidden here and placed in the next interaction. The
                    // background goes at z 0 under the content at 1, and the intro screen goes at
                    // 2 on top of both.
                    _background = InitializeGraphic("background", visible: false);
                    _introScreen = InitializeGraphic("introScreen", visible: false);
                    _getReadyToMatchItUp = InitializeAudio("introAudio");
                    _backgroundMusic = InitializeAudio("background_music", AudioType.Sfx);
                    break;
                case 1:
                    _background.Location = new Point();
                    _background.ZIndex = 0;
                    _introScreen.Location = new Point();
                    _introScreen.ZIndex = IntroZIndex;
                    AudioManager.PlaySfx(_backgroundMusic, 1, true);
                    break;
                case 2:
                    // The intro screen stays up until the intro audio ends, then fades out and is
                    // disposed before the definition round starts.
                    StateManager.WaitFor(AudioManager.Play(_getReadyToMatchItUp));
                    break;
                case 3:
                    StateManager.WaitFor(_introScreen.FadeOut(500));
                    break;
                case 4:
                    _introScreen.Dispose();
                    StateManager.GoToNextState();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(HearDefinitionStateNum)]
        public void HearDefinitionState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _clickBalloonToHearMeaning = InitializeAudio("instruct6", AudioType.Instruction);
                    _balloons = new List<Balloon>();
                    for (var index = 0; index < _data.Words.Count; index++)
                    {
                        // The word index is cast to BalloonColor, so word i always gets the i-th
                        // color's sprites, highlight and pop animation.
                        var balloonColor = (BalloonColor)index;
                        var balloon = new Balloon
                        {
                            BalloonSprite = InitializeGraphic(GetBalloonName(balloonColor), visible: true),
                            BalloonHighlightSprite = InitializeGraphic(GetBalloonHighlightName(balloonColor), visible: false),
                            TightString = InitializeGraphic("tightString", visible: false),
                            LooseString = InitializeGraphic("looseString", visible: false),
                            BalloonPop =
                                InitializeAnimation(GetBalloonPopName(balloonColor), visible: true),
                            PopAudio = InitializeAudio("balloonPop", AudioType.Sfx),
                            Word = InitializeText(_data.Words[index].Word, BalloonWordFontSize),
                            WordAudio = InitializeAudio(WordAudioName(index)),
                            Definition = _data.Words[index].WordDefinition,
                            DefinitionAudio = InitializeAudio(DefinitionAudioName(index)),
                            RandomFactory = RandomFactory
                        };

                        // _balloons keeps the same order as _data.Words. DoubleWrongState relies
                        // on this when it picks the answer balloon by WordIndex.
                        _balloons.Add(balloon);
                    }
                    break;
                case 1:
                    for (var index = 0; index < _balloons.Count; index++)
                    {
                        var balloon = _balloons[index];
                        balloon.Initialize(Factory.ActivityTimerFactory);
                        // Worked case: index 1 is placed at (231, 430 + 300) = (231, 730), below
                        // its resting point, and interaction 2 slides it back up to (231, 430).
                        balloon.Location = _balloonStartLocations[index].AddY(BalloonBelowScreenOffset);
                        balloon.ZIndex = ContentZIndex;

                        // The closure captures this iteration's balloon, so each registered action
                        // steers its own string.
                        StateManager.RegisterAction(() => balloon.PointTightStringToward(_tightStringAnchor));

                        // In this round a press plays the word and its definition.
                        // GameInstructionState removes this handler before presses start counting
                        // as answers.
                        balloon.Pressed += PlayBalloonDefinitionOnPress;
                    }
                    break;
                case 2:
                    StateManager.WaitFor(_balloons.Select<Balloon, WaitEvent>(balloon => balloon.SlideTo(balloon.Location.AddY(-BalloonBelowScreenOffset), BallooonSlideDelay)).ToArray());
                    break;
                case 3:
                    foreach (var balloon in _balloons)
                    {
                        // Flashing runs only while the instruction plays. Interaction 4 stops it
                        // and enables the balloons and input.
                        balloon.StartFlashing();
                        balloon.StartWanderingInPlace();
                    }
                    StateManager.WaitFor(AudioManager.PlayInstruction(_clickBalloonToHearMeaning));
                    break;
                case 4:
                    foreach (var balloon in _balloons)
                    {
                        balloon.StopFlashing();
                        balloon.Enable();
                    }
                    EnableUserInput();
                    break;
                default:
                    // wait until all balloons are pressed
                    if (_balloons.All(balloon => balloon.IntroPressed) && AudioManager.IsFinished)
                    {
                        // The AudioManager.IsFinished check keeps the state here until the last
                        // definition's audio ends, even after every balloon has been pressed.
                        StateManager.GoToNextState();
                    }
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(GameInstructionStateNum)]
        public void GVameInstructionState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _popBalloonThatMatches = InitializeAudio("instruct7", AudioType.Instruction);
                    break;
                case 1:
                    // With the definition handler removed first, game-round presses reach only
                    // BalloonPressedAsAnswer, which ShowExampleState attaches.
                    _balloons.ForEach(balloon => balloon.Pressed -= PlayBalloonDefinitionOnPress);
                    StateManager.WaitFor(AudioManager.PlayInstruction(_popBalloonThatMatches));
                    break;
                case 2:
                    StateManager.GoToNextState();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(ShowExampleStateNum)]
        public void ShowExampleState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Once both the regular and review ranges are passed, this goes to
                    // DoubleWrongState if any example was missed twice, and otherwise to EndState.
                    // An example: no example was missed at all.
                    if (!IsRegular && !IsReview)
                    {
                        StateManager.GoToState(CurrentExample == null ? EndStateNum : DoubleWrongReviewStateNum);
                    }
                    break;
                case 1:
                    _incorrectSfx = InitializeAudio("incorrect", AudioType.Sfx);
                    _currentExampleAudio =
                        GetOrInitializeExampleAudio(ExampleAudioName(CurrentExample.WordIndex,
                            CurrentExample.ExampleIndex));
                    _currentExampleText =
                        InitializeText(
                            _data.Words[CurrentExample.WordIndex].WordExamples[CurrentExample.ExampleIndex]);
                    // _exampleIndex equal to _examples.Count marks the first review example. That
                    // is the only point where the review intro is loaded, and it plays in case 3.
                    // The plural clip is chosen when more than one example was missed.
                    if (_exampleIndex == _examples.Count)
                        _youHadAHardTimeWithThesePhrases =
                            InitializeAudio(NumReview > 1 ? "instruct13" : "instruct10", AudioType.Instruction);
                    break;
                case 2:
                    // Opacity 0.01 hides the text until the fade-in in case 4. The other text
                    // setups in this file use the same pattern.
                    _currentExampleText.Opacity = 0.01;
                    _currentExampleText.Width = 800;
                    _currentExampleText.TextAlignment = TextAlignment.Center;
                    _currentExampleText.Location = new Point(0, ExampleYSpacing);
                    _currentExampleText.ZIndex = ContentZIndex;
                    // These handlers are removed again in WordPickedState case 1 once the pick has
                    // been judged.
                    _balloons.ForEach(balloon => balloon.Pressed += BalloonPressedAsAnswer);
                    // Checks during the flight whether every balloon has left the top of the
                    // screen. It unregisters itself when it fires, and WordPickedState also
                    // unregisters it in case it never fired.
                    StateManager.RegisterAction(PlayIncorrectAudioIfAllWordsAreOffscreen);
                    break;
                case 3:
                    if (_exampleIndex == _examples.Count)
                        StateManager.WaitFor(AudioManager.Play(_youHadAHardTimeWithThesePhrases));
                    break;
                case 4:
                    StateManager.WaitFor(_currentExampleText.FadeIn(ExampleFadeDelay));
                    break;
                case 5:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_currentExampleAudio));
                    break;
                case 6:
                    _balloons.ForEach(balloon => balloon.Enable());
                    EnableUserInput();
                    break;
                case 7:
                    // The balloons leave their in-place wander and head for their high off-screen
                    // points. A press at any time jumps straight to WordPickedState through
                    // BalloonPressedAsAnswer.
                    _balloons.ForEach(balloon => balloon.StopWanderingInPlace());
                    break;
                case 8:
                    for (var i = 0; i < _balloons.Count; i++)
                    {
                        _balloons[i].StartWanderingUpwards(_balloonHighOffscreenLocations[i], _speedIncrementNum);
                    }
                    break;
                case 9:
                    // Polls on each interaction until no balloon is still rising. Leaving this way
                    // means no balloon was pressed.
                    if (_balloons.Any(balloon => balloon.IsWanderingUpwards))
                    {
                        StateManager.RepeatInteraction();
                    }
                    else
                    {
                        StateManager.GoToNextState();
                    }
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(WordPickedStateNum)]
        public void WordPickedState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // PressedBalloon is null when the balloons flew away unpressed. Both that case
                    // and a wrong pick leave Correct and ReviewCorrect untouched.
                    if (PressedBalloon != null)
                    {
                        // The pick is judged by comparing the balloon's displayed text with the
                        // current example's word, not by balloon index.
                        if (PressedBalloon.Word.GetText() == _data.Words[CurrentExample.WordIndex].Word)
                        {
                            StateManager.WaitFor(AudioManager.Play(PressedBalloon.PopAudio));
                            StateManager.WaitFor(PressedBalloon.Pop());
                            // Correct is set only in the regular round, together with a green bit,
                            // while a correct pick in the review round gives a pink bit.
                            // ReviewCorrect is set on every correct pick, which keeps the example
                            // out of the double-wrong filter.
                            if (_exampleIndex < _examples.Count)
                            {
                                RewardManager.AddBoosterBit(BoosterBitColor.Green);
                                CurrentExample.Correct = true;
                            }
                            else
                            {
                                RewardManager.AddBoosterBit(BoosterBitColor.Pink);
                            }
                            CurrentExample.ReviewCorrect = true;
                        }
                        else
                        {
                            PressedBalloon.Gray();
                            StateManager.WaitFor(AudioManager.Play(_incorrectSfx));
                            // Each miss lowers the speed step by one, stopping at zero.
                            if (_speedIncrementNum > 0)
                                _speedIncrementNum--;
                        }
                    }
                    else
                    {
                        if (_speedIncrementNum > 0)
                            _speedIncrementNum--;
                    }
                    // IsReview also holds during the regular round, so the step is zeroed in the
                    // regular and review rounds alike.
                    if (IsReview)
                        _speedIncrementNum = 0;
                    // Keeps the off-screen check from playing the incorrect sound after the pick
                    // has been judged.
                    StateManager.UnRegisterAction(PlayIncorrectAudioIfAllWordsAreOffscreen);
                    break;
                case 1:
                    foreach (var balloon in _balloons)
                    {
                        balloon.Pressed -= BalloonPressedAsAnswer;
                        balloon.StopWandering();
                    }
                    break;
                case 2:
                    StateManager.WaitFor(_currentExampleText.FadeOut(ExampleFadeDelay));
                    _balloons.ForEach(balloon => StateManager.WaitFor(balloon.FadeOut(ExampleFadeDelay)));
                    break;
                case 3:
                    _currentExampleText.Dispose();
                    _currentExampleText = null;
                    _currentExampleAudio = null;
                    // Advancing here moves CurrentExample to the next example, possibly in the
                    // next round, before case 4 checks whether the review round is over.
                    _exampleIndex++;
                    break;
                case 4:
                    // Same routing as ShowExampleState case 0: after the review round, go to the
                    // double-wrong review if any example was missed twice, and otherwise end.
                    if (!IsRegular && !IsReview)
                    {
                        StateManager.GoToState(CurrentExample == null ? EndStateNum : DoubleWrongReviewStateNum);
                    }
                    break;
                case 5:
                    for (var index = 0; index < _balloons.Count; index++)
                    {
                        // Popped balloons are restored, reset and put back 300 below their start
                        // points, so they rise in again as they did in the first round.
                        _balloons[index].UnPop();
                        _balloons[index].Reset();
                        _balloons[index].Location = _balloonStartLocations[index].AddY(BalloonBelowScreenOffset);
                    }
                    break;
                case 6:
                    StateManager.WaitFor(_balloons.Select<Balloon, WaitEvent>(balloon => balloon.SlideTo(balloon.Location.AddY(-BalloonBelowScreenOffset), BallooonSlideDelay)).ToArray());
                    break;
                case 7:
                    _balloons.ForEach(balloon => balloon.StartWanderingInPlace());
                    break;
                case 8:
                    // Returns to ShowExampleState for the example that _exampleIndex now names.
                    StateManager.GoToState(ShowExampleStateNum);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(DoubleWrongReviewStateNum)]
        public void DoubleWrongState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The balloons are not used in this state, so they stop and fade before the
                    // answers are shown.
                    foreach (var balloon in _balloons)
                    {
                        balloon.StopWandering();
                        StateManager.WaitFor(balloon.FadeOut(ExampleFadeDelay));
                    }
                    // One red bit per example missed in both the regular and review rounds. It is
                    // added once because later examples re-enter this state at case 3.
                    for (var i = 0; i < NumDoubleReview; i++)
                    {
                        RewardManager.AddBoosterBit(BoosterBitColor.Red);
                    }
                    break;
                case 1:
                    // Plural clips are chosen when more than one example was missed twice.
                    // _youHadAHardTimeWithThesePhrases is reused for the new clip.
                    _youHadAHardTimeWithThesePhrases =
                        InitializeAudio(NumDoubleReview > 1 ? "instruct8" : "instruct11", AudioType.Instruction);
                    _letsReviewTheAnswers = InitializeAudio(NumDoubleReview > 1 ? "instruct9" : "instruct12", AudioType.Instruction);
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.Play(new AudioSequence(_youHadAHardTimeWithThesePhrases,
                        _letsReviewTheAnswers)));
                    break;
                case 3:
                    _currentExampleAudio =
                        GetOrInitializeExampleAudio(ExampleAudioName(CurrentExample.WordIndex,
                            CurrentExample.ExampleIndex));
                    _currentExampleText =
                        InitializeText(
                            _data.Words[CurrentExample.WordIndex].WordExamples[CurrentExample.ExampleIndex]);
                    // The answer word comes from the balloon at the example's word index, which
                    // matches because _balloons was built in word order.
                    _currentExampleWordText = InitializeText(_balloons[CurrentExample.WordIndex].Word.GetText());
                    break;
                case 4:
                    _currentExampleText.Opacity = 0.01;
                    _currentExampleText.Width = 800;
                    _currentExampleText.TextAlignment = TextAlignment.Center;
                    _currentExampleText.Location = new Point(0, ExampleYSpacing);
                    _currentExampleText.ZIndex = ContentZIndex;
                    _currentExampleWordText.Opacity = 0.01;
                    _currentExampleWordText.Width = 800;
                    _currentExampleWordText.TextAlignment = TextAlignment.Center;
                    _currentExampleWordText.FontSize = BalloonWordFontSize*2;
                    // Worked case: the sentence sits at y 25. If its height is 40, the word goes
                    // at y 25 + 25 + 40 = 90, below the sentence, at twice the balloon font size.
                    _currentExampleWordText.Location = _currentExampleText.Location + new Point(0, ExampleYSpacing + _currentExampleText.Height);
                    _currentExampleWordText.ZIndex = ContentZIndex;
                    break;
                case 5:
                    StateManager.WaitFor(_currentExampleText.FadeIn(ExampleFadeDelay));
                    StateManager.WaitFor(AudioManager.Play(_currentExampleAudio));
                    break;
                case 6:
                    // Pause between the sentence audio and the reveal of the answer word.
                    StateManager.WaitFor(Delay(ExampleFadeDelay));
                    break;
                case 7:
                    StateManager.WaitFor(_currentExampleWordText.FadeIn(ExampleFadeDelay));
                    StateManager.WaitFor(AudioManager.Play(_balloons[CurrentExample.WordIndex].WordAudio));
                    break;
                case 8:
                    StateManager.WaitFor(_currentExampleText.FadeOut(ExampleFadeDelay));
                    StateManager.WaitFor(_currentExampleWordText.FadeOut(ExampleFadeDelay));
                    break;
                case 9:
                    // The index advances before the check in case 10, so CurrentExample now names
                    // the next double-wrong example or is null.
                    _exampleIndex++;
                    _currentExampleText.Dispose();
                    _currentExampleWordText.Dispose();
                    break;
                case 10:
                    // When examples remain, GoToInteraction receives GameInstructionStateNum,
                    // whose value is 3. This state therefore resumes at case 3 and loads the next
                    // example without repeating the red bits or the intro audio.
                    if (CurrentExample == null)
                        StateManager.GoToState(EndStateNum);
                    else
                        StateManager.GoToInteraction(GameInstructionStateNum);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(EndStateNum)]
        public void EndState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _youDidIt = InitializeAudio("instruct14");
                    _clickLetsGo = InitializeAudio("letsgo");
                    break;
                case 1:
                    // Coming from the review loop, the balloons are still wandering, so they stop
                    // and fade out before the closing audio.
                    _balloons.ForEach(balloon => balloon.StopWanderingInPlace());
                    break;
                case 2:
                    _balloons.ForEach(
                        balloon => StateManager.WaitFor(balloon.FadeOut(ExampleFadeDelay)));
                    break;
                case 3:
                    // The closing praise plays only when no example was missed twice.
                    if (NumDoubleReview == 0)
                        StateManager.WaitFor(AudioManager.Play(_youDidIt));
                    break;
                case 4:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_clickLetsGo));
                    // Scoring runs in the same interaction that starts the Let's Go instruction.
                    ScoreActivity();
                    break;
                case 5:
                    EnableUserInput();
                    // Let's Go and the nav bar are shown once the activity ends.
                    NavBar.EnableButton(NavBarButton.LetsGo, false);
                    NavBar.LegacyShow(false, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Handler for the definition round. Senders that are not a Balloon are ignored. The
        /// balloon is disabled so its word-then-definition sequence plays once. Input stays
        /// disabled while the sequence plays and is enabled when it stops; the text then fades out
        /// and is disposed when that fade completes.
        /// </summary>
        private void PlayBalloonDefinitionOnPress(object sender, PressEventArgs args)
        {
            var balloon = sender as Balloon;
            if (balloon == null)
                return;

            balloon.Disable();
            var audioSequence = new AudioSequence(balloon.WordAudio, balloon.DefinitionAudio);

            var definitionText = InitializeText(balloon.Definition);
            definitionText.Opacity = 0.01;
            definitionText.Location = new Point(100, 25);
            definitionText.Width = 600;
            definitionText.ZIndex = ContentZIndex;
            // A definition that fits on one line is centered in the 600-wide box at x 100. Wrapped
            // text keeps the default alignment.
            if (!definitionText.IsWrapped)
                definitionText.TextAlignment = TextAlignment.Center;
            audioSequence.Started +=
                (s, e) =>
                {
                    DisableUserInput(true);
                    definitionText.FadeIn(ExampleFadeDelay);
                };
            audioSequence.Stopped +=
                (s, e) =>
                {
                    EnableUserInput();
                    definitionText.FadeOut(ExampleFadeDelay);
                    definitionText.FadeCompleted += (s1, e1) => definitionText.Dispose();
                };
            AudioManager.Play(audioSequence);
        }

        private void BalloonPressedAsAnswer(object sender, PressEventArgs args)
        {
            // Can fire at any interaction of ShowExampleState and jumps straight to
            // WordPickedState, which reads the choice through PressedBalloon. Input is disabled
            // first.
            DisableUserInput(true);
            StateManager.GoToState(WordPickedStateNum);
        }

        public IAudio GetOrInitializeExampleAudio(string exampleAudioName)
        {
            // Loads each example's audio once by name and returns the cached instance afterward,
            // since examples repeat in later rounds.
            if (!_exampleAudios.ContainsKey(exampleAudioName))
                _exampleAudios.Add(exampleAudioName, InitializeAudio(exampleAudioName));
            return _exampleAudios[exampleAudioName];
        }

        public void PlayIncorrectAudioIfAllWordsAreOffscreen()
        {
            // A balloon counts as gone once its sprite's bottom edge is more than 20 above the
            // screen top. With height 200, ScreenY -181 gives -1 and counts, while -180 gives 0
            // and does not. When every balloon is gone, the incorrect sound plays once, the
            // balloons are disabled and the action unregisters itself.
            if (_balloons.All(balloon => balloon.BalloonSprite.ScreenY + balloon.BalloonSprite.Height - 20 < 0))
            {
                AudioManager.Play(_incorrectSfx);
                _balloons.ForEach(balloon => balloon.Disable());
                StateManager.UnRegisterAction(PlayIncorrectAudioIfAllWordsAreOffscreen);
            }
        }

        private static string ExampleAudioName(int wordIndex, int exampleIndex)
        {
            // Names are 1-based: word index 0 with example index 2 gives "vocab1_example3". The
            // word and definition names use the same numbering.
            return string.Format("vocab{0}_example{1}", wordIndex + 1, exampleIndex + 1);
        }

        private static string WordAudioName(int wordIndex)
        {
            return string.Format("vocab{0}_word", wordIndex + 1);
        }

        private static string DefinitionAudioName(int wordIndex)
        {
            return string.Format("vocab{0}_definition", wordIndex + 1);
        }

        private static string GetBalloonHighlightName(BalloonColor color)
        {
            return GetBalloonName(color) + "Hi";
        }

        private static string GetBalloonName(BalloonColor color)
        {
            // Lower-cases the BalloonColor name and appends "Balloon"; the highlight and pop names
            // add "Hi" or "Pop" to this. It returns null for a value with no named BalloonColor.
            var colorName = Enum.GetName(typeof(BalloonColor), color);
            return colorName != null ? String.Format("{0}Balloon", colorName.ToLower()) : null;
        }

        private static string GetBalloonPopName(BalloonColor color)
        {
            return string.Format("{0}Pop", GetBalloonName(color));
        }

        private void ScoreActivity()
        {
            // Scores only the first two words, matching the keys Init added. A word is mastered
            // when at least two of its examples were right in the regular round, since Correct is
            // set only there. Three examples with two right the first time gives true; one right
            // the first time plus one right in review gives false.
            for (int i = 0; i < _data.Words.Count; i++)
            {
                if (i < 2)
                {
                    var data = _data.Words[i];
                    var loopIndex = i;
                    var examples = _examples.Where(example => example.WordIndex == loopIndex);
                    _scoringData[data.WordSkillName] = examples.Count(example => example.Correct) >= 2;
                }
            }

            SetMasteryScoresData(_scoringData);
        }

        /// <summary>
        /// Timeouts are ignored; the override has no body.
        /// </summary>
        public override void TimedOut(int timedOutTimes)
        {
        }

        protected override void Dispose(bool disposing)
        {
            // _balloons is null if the activity is disposed before HearDefinitionState builds it.
            // Otherwise each balloon is disposed and its slot cleared, the list is dropped, and
            // the base class disposes last.
            if (_balloons != null)
            {
                for (int i = 0; i < _balloons.Count; i++)
                {
                    if (_balloons[i] != null)
                    {
                        _balloons[i].Dispose();
                        _balloons[i] = null;
                    }
                }

                _balloons = null;
            }

            base.Dispose(disposing);
        }
    }
}
