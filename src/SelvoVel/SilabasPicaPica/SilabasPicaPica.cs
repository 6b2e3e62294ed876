/*
 * Runs a two-part Spanish syllable activity as a state machine: each [State] method is called
 * repeatedly by StateManager with a rising Interaction number. Case 0 usually loads assets and the
 * later cases step through layout, audio and enabling input. Part 1 walks the vowels a, e, i, o,
 * u, with "y" as an end marker: the child drags one of three syllables onto a word blank and grows
 * peppers when right. Part 2 runs three practice words in which a consonant and a vowel are
 * dropped onto two blanks beside an iguana. The peppers earned in Part 2 pick the reward
 * animation. Press handlers and audio events feed back into the machine through GoToState, sharing
 * the vowel, error and pepper counters kept in fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvoVel.Extensions;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.Enum;
using SelvoVel.Framework;

namespace SelvoVel.SilabasPicaPica
{
    [ActivityVisibility(ReleaseLevel.Engineering, ReleaseVisibility.Web)]
    [ActivitySequenceName("SílabasPicaPica")]
    [ProductFeature(Product.Erica)]
    public class SilabasPicaPica : Activity
    {
        #region Constants

        /// <summary>
        /// State ids for the State attributes and GoToState; 1–5 are Part 1, 6–13 are Part 2 and 14
        /// is the reward.
        /// </summary>
        protected const int IntroductionState = 1;
        protected const int DisplayVowelState = 2;
        protected const int CorrectSyllableState = 3;
        protected const int FirstIncorrectSyllableState = 4;
        protected const int SecondIncorrectSyllableState = 5;
        protected const int AssessmentIntroState = 6;
        protected const int AssessmentPracticeState = 7;
        protected const int AssessmentCorrectLetterState = 8;
        protected const int AssessmentFirstIncorrectState = 9;
        protected const int AssessmentSecondIncorrectState = 10;
        protected const int AssessmentThirdIncorrectState = 11;
        protected const int AssessmentForcedCorrectState = 12;
        protected const int AssessmentCompletedWordState = 13;
        protected const int RewardState = 14;

        #endregion

        /// <summary>
        /// Box the word icons are resized into in both parts.
        /// </summary>
        const int IconWidth = 273;
        const int IconHeight = 248;

        /// <summary>
        /// How far text sits above the icon's bottom edge, so the word blank overlaps the foot of
        /// its icon.
        /// </summary>
        const int TextVerticalOffset = 25;

        /// <summary>
        /// Part 1 answers are spread along the horizontal line y = 435 between x = 125 and x = 675.
        /// </summary>
        const int Part1FontSize = 55;
        const int Part1AnswerLeftBound = 125;
        const int Part1AnswerRightBound = 675;
        const int Part1AnswerVerticalBound = 435;

        /// <summary>
        /// Part 2 uses larger letters and a wider line, x 70 to 730 at y = 495, since it lays out
        /// six tiles instead of three.
        /// </summary>
        public const int Part2FontSize = 65;
        const int Part2AnswerLeftBound = 70;
        const int Part2AnswerRightBound = 730;
        const int Part2AnswerVerticalBound = 495;

        /// <summary>
        /// Part 2 answer bank: these five vowels, with the dataset consonant put in front of them
        /// to make six tiles.
        /// </summary>
        readonly List<string> _vowelList = new List<string> { "a", "e", "i", "o", "u" };

        /// <summary>
        /// Loaded once in the constructor and read by every state to get the syllables, targets,
        /// distractors, pepper slots and reward names.
        /// </summary>
        readonly SilabasPicaPicaDataProvider _dataProvider;
        readonly SilabasPicaPicaDatasetData _data;

        IGraphic _backgroundGraphic;
        IGraphic _chiliCapsGraphic;
        IGraphic _targetIconGraphic;

        IAudio _vowelIntroAudio;
        IAudio _incorrectAnswerSfx;

        #region Part 1 Variables

        /// <summary>
        /// Slot in _peppers where the current vowel's peppers go; it rises by 2 per vowel whether
        /// zero, one or two peppers grew.
        /// </summary>
        int _currentPepperIndex;
        /// <summary>
        /// Length 10, two slots for each of the five vowels.
        /// </summary>
        Pepper[] _peppers;
        /// <summary>
        /// Shuffled 0–9 positions; slot k shows graphic "pepper{n+1}" at GetPepperLocation(n),
        /// where n = _pepperIndices[k], so pepper placement varies each play.
        /// </summary>
        int[] _pepperIndices;

        IAudio _targetWordAudio;
        IAudio _part1InstructAudio;
        IText _targetWordBlank;

        /// <summary>
        /// Vowel being taught in Part 1; "y" is never taught and only tells the correct and
        /// second-incorrect states to move on to Part 2.
        /// </summary>
        string _currentVowel;
        /// <summary>
        /// Wrong drops on the current Part 1 vowel or Part 2 word; it picks the feedback state and
        /// is reset per vowel and per word.
        /// </summary>
        int _numberIncorrect;

        IText[] _answers;

        IAudio _correctAudio;
        IAudio _pepperGrowAudio;
        WaitEvent[] _pepperWaitEvents;
        IAudio _tryAgainAudio;
        IAudio _targetWordStretchAudio;
        IAudio _noAudio;
        IAudio _targetSyllableAudio;

        #endregion

        #region Part 2 Variables

        IAudio _assessmentIntroAudio;
        IAudio _part2InstructAudio;
        IAudio _part2TimeoutAudio;
        IAudio _correctSfx;

        /// <summary>
        /// Fires at random intervals to make the iguana blink; it is started in the assessment
        /// intro and stopped in the reward.
        /// </summary>
        IActivityTimer _blinkTimer;
        Iguana _iguana;

        /// <summary>
        /// Zero-based index of the Part 2 word (0–2); the data provider takes it as is, while asset
        /// names use it plus one.
        /// </summary>
        int _timesThroughPractice;
        /// <summary>
        /// Peppers earned in Part 2, used as the next _assessmentPeppers slot and at the end to
        /// choose the reward; at most 6, two per word.
        /// </summary>
        int _numberOfCorrectLetters;
        IGraphic[] _assessmentPeppers;

        IAudio _assessmentTargetWordAudio;
        IGraphic _targetAssessmentIconGraphic;
        /// <summary>
        /// The two-blank word widget; its PartiallyFilledWord1/2 visibility records which letter is
        /// already placed and drives the hint logic.
        /// </summary>
        AssessmentWord _targetAssessmentBlank;

        /// <summary>
        /// State that was current when the last letter was dropped, captured before any transition,
        /// so the completed-word state can tell whether the final letter earns a pepper.
        /// </summary>
        int _previousState;
        /// <summary>
        /// Set after the third wrong letter so the next correct letter goes to the forced-correct
        /// state instead of the normal correct-letter state.
        /// </summary>
        bool _forcedCorrect;

        IText[] _assessmentAnswers;

        IAudio _assessmentTargetStretchAudio;
        IAudio _thirdIncorrectAudio;

        IAudio _goodbyeAudio;
        IAudio _rewardAnimationAudio;
        IAudio _letsGoAudio;

        IAnimation _rewardAnimation;

        #endregion

        /// <summary>
        /// Data is fetched here once for the current DataSet, so every state works from the same
        /// dataset record.
        /// </summary>
        public SilabasPicaPica(ActivityDependencies dependencies)
            : base(dependencies)
        {
            _dataProvider = new SilabasPicaPicaDataProvider(DynamicDataProvider);
            _data = _dataProvider.GetDatasetData(DataSet);
        }

        #region Accessors

        /// <summary>
        /// Protected read-only views of private fields for subclasses.
        /// </summary>
        protected IText[] test_answers { get { return _answers; } }
        protected IText test_targetWordBlank { get { return _targetWordBlank; } }
        protected SilabasPicaPicaDataProvider test_dataProvider { get { return _dataProvider; } }
        protected SilabasPicaPicaDatasetData test_data { get { return _data; } }
        protected string test_currentVowel { get { return _currentVowel; } }
        protected AssessmentWord test_targetAssessmentBlank { get { return _targetAssessmentBlank; } }
        protected IText[] test_assessmentAnswers { get { return _assessmentAnswers; } }
        protected int test_timesThroughPractice { get { return _timesThroughPractice; } }

        #endregion

        #region State Methods

        /// <summary>
        /// Sets up Part 1: the background and chili-caps art, the shared audio, the starting vowel
        /// and the randomised pepper slots, then passes to the first vowel.
        /// </summary>
        [State(IntroductionState)]
        public void Introduction_State()
        {
            switch (StateManager.Interaction)
            {
                #region Standard Interactions

                case 0:
                    _backgroundGraphic = InitializeGraphic("intro_bg");
                    _chiliCapsGraphic = InitializeGraphic("intro_chili_caps");

                    // Get Audio Assets
                    _vowelIntroAudio = InitializeAudio("intro", AudioType.Instruction, AudioRequirement.NotRequiredPreloadable);
                    _incorrectAnswerSfx = InitializeAudio("incorrect", AudioType.SFX, AudioRequirement.NotRequiredPreloadable);

                    // Initialize current vowel
                    _currentVowel = "a";

                    // Initialize pepper properties
                    _currentPepperIndex = 0;
                    _peppers = new Pepper[AssessmentSecondIncorrectState];
                    // Both arrays have 10 entries, enough for five vowels at two peppers each.
                    _pepperIndices = new int[AssessmentSecondIncorrectState];

                    // Initialize Pepper Location Array
                    for (var i = 0; i < AssessmentSecondIncorrectState; i++)
                    {
                        // Fill with 0–9 in order, then shuffle so each pepper slot maps to a
                        // random graphic and location.
                        _pepperIndices[i] = i;
                    }

                    // Randomize Pepper Locations
                    _pepperIndices.Shuffle(RandomFactory);

                    break;
                #endregion

                #region Custom Interactions
                case 1:
                    _backgroundGraphic.Location = Point.Origin;
                    _chiliCapsGraphic.Location = Point.Origin;
                    // The caps overlay sits at z 100 so it draws above items on lower z layers.
                    _chiliCapsGraphic.ZIndex = 100;
                    break;

                case 2:
                    // Interaction 2 hands off to the first vowel; the intro has no input of its
                    // own.
                    StateManager.GoToState(DisplayVowelState);
                    break;

                #endregion

                #region Catch-all
                // Once the numbered cases are used up, the state repeats its interaction until a
                // handler or case moves it on.
                default:
                    StateManager.RepeatInteraction();
                    break;
                #endregion
            }
        }

        /// <summary>
        /// Reads the comma-separated list of played dataset ids stored as an activity variable and
        /// reports true when the current DataSet's string is not in it; when the variable is absent
        /// the empty default holds no id, so it counts as a first play.
        /// </summary>
        bool IsFirstTimeInDataset()
        {
            // retrieve the PlayedDatasets activity variable and split it into a collection of dataset GUIDs
            var s = GetActivitySpecific("PlayedDatasets", string.Empty).Split(',').ToList();

            return !s.Contains(DataSet.ToString());
        }

        /// <summary>
        /// Builds one Part 1 round for _currentVowel: three draggable syllables, the target icon
        /// and a blank word, then plays the word and the instruction before unlocking input.
        /// </summary>
        [State(DisplayVowelState)]
        public void DisplayVowel_State()
        {
            switch (StateManager.Interaction)
            {
                #region Standard Interactions
                case 0:
                    DisableUserInput(true);

                    // Each vowel starts with a clean error count, which decides between the first-
                    // and second-incorrect feedback.
                    _numberIncorrect = 0;

                    // Initialize Answer Array
                    _answers = new IText[3];
                    // Index 0 holds the correct syllable before the shuffle; after it, correctness
                    // is judged by text in HandleSyllableCollision, not by position.
                    _answers[0] = InitializeText(_dataProvider.GetPart1Syllable(_data, _currentVowel));
                    _answers[1] = InitializeText(_dataProvider.GetPart1Distractor1(_data, _currentVowel));
                    _answers[2] = InitializeText(_dataProvider.GetPart1Distractor2(_data, _currentVowel));

                    // Grab Audio Assets
                    _part1InstructAudio = InitializeAudio("part1instruct", AudioType.Instruction, AudioRequirement.NotRequiredPreloadable);
                    _targetWordAudio = InitializeAudio(string.Format("part1_targetaudio_{0}", _currentVowel), AudioType.Word, AudioRequirement.NotRequiredPreloadable);

                    // Grab Graphic Assets
                    _targetIconGraphic = InitializeGraphic(string.Format("part1_icon_{0}", _currentVowel));

                    // Create and position Target Word blank
                    _targetWordBlank = InitializeText(_dataProvider.GetPart1Blank(_data, _currentVowel));
                    // Red is set as the highlight colour so the second-incorrect state can mark
                    // the syllable inside the word in red.
                    _targetWordBlank.FontSize = Part1FontSize;
                    _targetWordBlank.SetHighlightColor(Colors.Red);

                    // Shuffle Answers
                    _answers.Shuffle(RandomFactory);

                    break;
                #endregion

                #region Custom Interactions
                case 1:
                    for (var i = 0; i < 3; i++)
                    {
                        _answers[i].FontSize = Part1FontSize;
                        // PressBegan records the home spot and PressEnded tests the drop; the
                        // handlers stay attached until CleanUpVowelAssets disposes the texts.
                        _answers[i].PressBegan += AnswerPressBegan;
                        _answers[i].PressEnded += AnswerPressEnded;
                        _answers[i].Dragging.IsEnabled = true;

                        _answers[i].Enable();
                    }

                    // Resize and Reposition Icon
                    _targetIconGraphic.Resize(IconWidth, IconHeight, true, true, false);
                    // Centres the icon on x = 400 near the top, then centres the blank on the same
                    // x just under it; a 273-wide icon starts near x 264.
                    _targetIconGraphic.Location = new Point(400 - _targetIconGraphic.Width / 2, 40);

                    // Position Target Blank
                    _targetWordBlank.Location = new Point(400 - _targetWordBlank.NaturalWidth / 2, _targetIconGraphic.Y + _targetIconGraphic.Height - TextVerticalOffset);

                    // Distribute Answers across the screen
                    _answers.EvenlyDistribute(new Point(Part1AnswerLeftBound, Part1AnswerVerticalBound), new Point(Part1AnswerRightBound, Part1AnswerVerticalBound));

                    break;

                // The vowel intro plays only for the first vowel on a dataset not played before;
                // otherwise no wait is set and the round moves straight on.
                case 2:
                    // Play vowel intro if it's the kid's first time playing
                    if (IsFirstTimeInDataset() && _currentVowel == "a")
                        StateManager.WaitFor(AudioManager.PlayInstruction(_vowelIntroAudio));

                    break;

                case 3:
                    StateManager.WaitFor(AudioManager.Play(_targetWordAudio));
                    break;

                case 4:
                    // Playing the instruction fires AudioManager_AudioStarted with
                    // "part1instruct", which flashes the enabled answers while it plays.
                    StateManager.WaitFor(AudioManager.PlayInstruction(new AudioSequence(_part1InstructAudio, _targetWordAudio)));

                    break;

                // Input opens only after the instruction has finished, because interaction 4 waits
                // on it.
                case 5:
                    // Enable user input
                    EnableUserInput(15000);
                    break;
                #endregion

                #region Catch-all
                default:
                    StateManager.RepeatInteraction();
                    break;
                #endregion
            }
        }

        /// <summary>
        /// Start of a drag: clears any instruction flashing on all three answers and saves the
        /// answer's home position.
        /// </summary>
        void AnswerPressBegan(object sender, PressEventArgs args)
        {
            var answer = sender as IText;
            if (answer == null) return;

            for (var i = 0; i < 3; i++)
            {
                _answers[i].StopFlashing();
            }

            // store the original location of the answer
            if (!answer.Vars.ContainsKey("location"))
            {
                // Only the first press stores the location, so a later press cannot overwrite home
                // with a mid-drag or mid-return point.
                answer.Vars["location"] = answer.Location;
            }
        }

        /// <summary>
        /// End of a drag: a drop overlapping the word blank is judged, and any other drop animates
        /// back home.
        /// </summary>
        void AnswerPressEnded(object sender, PressEventArgs args)
        {
            var answer = sender as IText;
            if (answer == null) return;

            if (answer.IsCollidingWith(_targetWordBlank))
            {
                HandleSyllableCollision(answer);
            }
            else
            {
                ReturnAnswerToInitialLocation(answer);
            }
        }

        /// <summary>
        /// Judges a syllable dropped on the blank by comparing its text with the data's target
        /// syllable.
        /// </summary>
        void HandleSyllableCollision(IText answer)
        {
            // Disabled first so the dropped tile can't be picked up again; a wrong tile stays
            // disabled and grayed after it slides back.
            answer.Disable();

            // Correct: the tile vanishes into the blank, the others are grayed and locked, and the
            // correct-syllable state fills the word in.
            if (answer.GetText() == _dataProvider.GetPart1Syllable(_data, _currentVowel))
            {
                answer.Visible = false;
                GrayOtherAnswers(answer);
                StateManager.GoToState(CorrectSyllableState);
            }
            else
            {
                answer.Gray();
                ReturnAnswerToInitialLocation(answer);

                // Only two wrong drops can happen per vowel, because the second-incorrect state
                // finishes the vowel itself.
                switch (_numberIncorrect)
                {
                    case 0:
                        StateManager.GoToState(FirstIncorrectSyllableState);
                        break;

                    case 1:
                        StateManager.GoToState(SecondIncorrectSyllableState);
                        break;
                }
            }
        }

        /// <summary>
        /// Grays and disables every answer whose text differs from the given one, matching by text
        /// rather than by reference.
        /// </summary>
        void GrayOtherAnswers(IText answer)
        {
            for (var i = 0; i < 3; i++)
            {
                if (_answers[i].GetText() != answer.GetText())
                {
                    _answers[i].Gray();
                    _answers[i].Disable();
                }
            }
        }

        /// <summary>
        /// Slides the tile back over 500f to the position saved in PressBegan; PressBegan always
        /// runs before PressEnded for the same tile, so the key exists.
        /// </summary>
        void ReturnAnswerToInitialLocation(IText answer)
        {
            answer.MoveTo((Point)answer.Vars["location"], 500f);
        }

        /// <summary>
        /// Rewards a correct syllable: shows the full word, plays it with praise, grows peppers,
        /// then moves to the next vowel or to Part 2.
        /// </summary>
        [State(CorrectSyllableState)]
        public void CorrectSyllable_State()
        {
            switch (StateManager.Interaction)
            {
                #region Standard Interactions
                case 0:
                    DisableUserInput(true);

                    // A numbered praise clip is chosen at random from RandomFactory.Next(1, 4).
                    _correctAudio = InitializeAudio(string.Format("correct{0}", RandomFactory.Next(1, 4)), AudioType.Instruction, AudioRequirement.NotRequiredPreloadable);
                    _pepperGrowAudio = InitializeAudio("correct_chili_anim", AudioType.SFX, AudioRequirement.NotRequiredPreloadable);
                    // Replaces the blank text with the whole target word now that the syllable has
                    // been placed.
                    _targetWordBlank.SetText(_dataProvider.GetPart1Target(_data, _currentVowel));
                    break;
                #endregion

                #region Custom Interactions
                case 1:
                    // Play audio to reinforce the correct answer
                    StateManager.WaitFor(AudioManager.Play(new AudioSequence(_targetWordAudio, _correctAudio)));

                    break;

                // One prior mistake earns one pepper and none earns two; _numberIncorrect is only
                // 0 or 1 here since the second mistake never reaches this state.
                case 2:
                    // Initialize peppers
                    if (_numberIncorrect > 0)
                    {
                        _pepperWaitEvents = new WaitEvent[1];
                        _peppers[_currentPepperIndex] = new Pepper(InitializeGraphic(string.Format("pepper{0}", _pepperIndices[_currentPepperIndex] + 1)), _dataProvider.GetPepperLocation(_pepperIndices[_currentPepperIndex]));
                    }
                    else
                    {
                        // With _currentPepperIndex = 4 and _pepperIndices[4] = 7, graphic
                        // "pepper8" is placed at GetPepperLocation(7); slot 5 is filled the same
                        // way.
                        _pepperWaitEvents = new WaitEvent[2];
                        _peppers[_currentPepperIndex] = new Pepper(InitializeGraphic(string.Format("pepper{0}", _pepperIndices[_currentPepperIndex] + 1)), _dataProvider.GetPepperLocation(_pepperIndices[_currentPepperIndex]));
                        _peppers[_currentPepperIndex + 1] = new Pepper(InitializeGraphic(string.Format("pepper{0}", _pepperIndices[_currentPepperIndex + 1] + 1)), _dataProvider.GetPepperLocation(_pepperIndices[_currentPepperIndex + 1]));
                    }

                    break;

                // All pepper animations start together under one grow sound, and the state waits
                // for every one of them to finish.
                case 3:
                    if (_numberIncorrect > 0)
                    {
                        _pepperWaitEvents[0] = _peppers[_currentPepperIndex].PlayAnimation();
                    }
                    else
                    {
                        _pepperWaitEvents[0] = _peppers[_currentPepperIndex].PlayAnimation();
                        _pepperWaitEvents[1] = _peppers[_currentPepperIndex + 1].PlayAnimation();
                    }

                    AudioManager.PlaySfx(_pepperGrowAudio);

                    StateManager.WaitFor(_pepperWaitEvents);

                    break;

                case 4:
                    // A one-second pause leaves the grown peppers on screen before the round is
                    // cleared.
                    StateManager.WaitFor(Delay(1000));

                    break;

                case 5:
                    // Advance first, then dispose this vowel's icon, blank and answers; the pepper
                    // graphics are not disposed and stay on screen.
                    UpdateCurrentVowel();
                    CleanUpVowelAssets();

                    break;

                case 6:
                    // "y" means the last vowel is done; any other value loops back to build the
                    // next vowel's round.
                    StateManager.GoToState(_currentVowel == "y" ? AssessmentIntroState : DisplayVowelState);
                    break;
                #endregion

                #region Catch-all

                default:
                    StateManager.RepeatInteraction();
                    break;
                #endregion
            }
        }

        /// <summary>
        /// Moves to the next vowel and the next pair of pepper slots; a vowel not listed (such as
        /// "y") leaves the vowel unchanged.
        /// </summary>
        void UpdateCurrentVowel()
        {
            _currentPepperIndex += 2;

            // Set the next vowel to work on and display its activity assets.
            switch (_currentVowel)
            {
                case "a":
                    // A dataset whose "e" target is "n/a" skips both "e" and "i" and goes to "o";
                    // such a run is a, o, u and then the "y" marker.
                    _currentVowel = _dataProvider.GetPart1Target(_data, "e") != "n/a" ? "e" : "o";

                    break;

                case "e":
                    _currentVowel = "i";
                    break;

                case "i":
                    _currentVowel = "o";
                    break;

                case "o":
                    _currentVowel = "u";
                    break;

                case "u":
                    _currentVowel = "y";
                    break;
            }
        }

        /// <summary>
        /// Disposes the per-vowel display objects; the _answers array itself is kept until the next
        /// round replaces it.
        /// </summary>
        void CleanUpVowelAssets()
        {
            _targetIconGraphic.Dispose();
            _targetWordBlank.Dispose();

            for (var i = 0; i < 3; i++)
            {
                _answers[i].Dispose();
            }
        }

        /// <summary>
        /// First wrong syllable: buzzer, "try again", the stretched word as a clue, the instruction
        /// replayed, then input reopens with the wrong tile left grayed.
        /// </summary>
        [State(FirstIncorrectSyllableState)]
        public void FirstIncorrectSyllable_State()
        {
            switch (StateManager.Interaction)
            {
                #region Standard Interactions
                case 0:
                    DisableUserInput(true);

                    _tryAgainAudio = InitializeAudio("try_again", AudioType.Instruction, AudioRequirement.NotRequiredPreloadable);
                    _targetWordStretchAudio = InitializeAudio(string.Format("part1_stretchaudio_{0}", _currentVowel), AudioType.Word, AudioRequirement.NotRequiredPreloadable);

                    // Play incorrect answer sound 
                    StateManager.WaitFor(AudioManager.Play(_incorrectAnswerSfx));

                    // The error count rises in case 0, so the next wrong drop on this vowel goes
                    // to the second-incorrect state.
                    _numberIncorrect++;
                    break;
                #endregion

                #region Custom Interactions
                case 1:
                    // Play try again instruction 
                    StateManager.WaitFor(AudioManager.Play(_tryAgainAudio));

                    break;

                case 2:
                    // Play word pronunciation clue 
                    StateManager.WaitFor(AudioManager.PlayInstruction(_targetWordStretchAudio));

                    break;

                // The instruction is started without WaitFor, so input reopens while it is still
                // playing.
                case 3:
                    // Replay instructions 
                    AudioManager.PlayInstruction(new AudioSequence(_part1InstructAudio, _targetWordAudio));

                    break;

                case 4:
                    // Enable user input
                    EnableUserInput(15000);

                    break;
                #endregion

                #region Catch-all
                default:
                    StateManager.RepeatInteraction();
                    break;
                #endregion
            }
        }

        /// <summary>
        /// Second wrong syllable: no more tries; it reveals the word with the correct syllable
        /// highlighted, speaks the syllable and then the word, and moves on without a pepper.
        /// </summary>
        [State(SecondIncorrectSyllableState)]
        public void SecondIncorrectSyllable_State()
        {
            switch (StateManager.Interaction)
            {
                #region Standard Interactions
                case 0:
                    DisableUserInput(true);

                    _noAudio = InitializeAudio("no", AudioType.Instruction, AudioRequirement.NotRequiredPreloadable);
                    _targetSyllableAudio = InitializeAudio(string.Format("part1_syllableaudio_{0}", _currentVowel), AudioType.Word, AudioRequirement.NotRequiredPreloadable);

                    // Play incorrect answer sound 
                    StateManager.WaitFor(AudioManager.Play(_incorrectAnswerSfx));

                    // Raised for consistency only; the vowel ends in this state, so the count is
                    // not checked again before it is reset.
                    _numberIncorrect++;
                    break;
                #endregion

                #region Custom Interactions
                case 1:
                    // Play redirection
                    StateManager.WaitFor(AudioManager.Play(_noAudio));

                    break;

                // The word is filled in and its syllable highlighted using the red colour set when
                // the blank was built.
                case 2:
                    // Highlight target prefix
                    _targetWordBlank.SetText(_dataProvider.GetPart1Target(_data, _currentVowel));
                    _targetWordBlank.HighlightText(_dataProvider.GetPart1Syllable(_data, _currentVowel), 1, true, false, true);

                    break;

                case 3:
                    // Play explanation
                    StateManager.WaitFor(AudioManager.Play(new AudioSequence(_targetSyllableAudio, _targetWordAudio)));

                    break;

                case 4:
                    StateManager.WaitFor(Delay(1000));
                    break;

                // Same advance and cleanup as the correct state, but no peppers are added, though
                // their slots are still skipped.
                case 5:
                    UpdateCurrentVowel();
                    CleanUpVowelAssets();
                    break;

                // Either way the next state gets a fresh round or the Part 2 intro.
                case 6:
                    StateManager.GoToState(_currentVowel == "y" ? AssessmentIntroState : DisplayVowelState);
                    break;
                #endregion

                #region Catch-all
                default:
                    StateManager.RepeatInteraction();
                    break;
                #endregion
            }
        }

        /// <summary>
        /// Each read draws a new random delay between 1000 and 5000 from RandomFactory, so blinks
        /// come at irregular times.
        /// </summary>
        int Part2EyeBlinkInterval
        {
            get { return RandomFactory.Next(1000, 5000); }
        }

        /// <summary>
        /// Switches to Part 2: drops the Part 1 art, resets the practice counters, builds the
        /// iguana scene and starts the blink timer.
        /// </summary>
        [State(AssessmentIntroState)]
        public void AssessmentIntro_State()
        {
            switch (StateManager.Interaction)
            {
                #region Standard Interactions
                case 0:
                    DisableUserInput(true);

                    // The Part 1 background and caps are disposed before _backgroundGraphic is
                    // reused for the Part 2 background.
                    _backgroundGraphic.Dispose();
                    _chiliCapsGraphic.Dispose();

                    _timesThroughPractice = 0;
                    // Six slots: two letters in each of three words, each letter able to earn one
                    // pepper.
                    _assessmentPeppers = new IGraphic[6];

                    _numberOfCorrectLetters = 0;

                    break;
                #endregion

                #region Custom Interactions
                case 1:
                    // Grab Graphic Assets
                    _backgroundGraphic = InitializeGraphic("part2_bg");

                    // The iguana is built from its still body, eyeballs, the left and right irises
                    // and the blink animation.
                    _iguana = new Iguana(
                        InitializeGraphic("iguana_still"),
                        InitializeGraphic("iguana_eyeballs"),
                        InitializeGraphic("left_iris"),
                        InitializeGraphic("right_iris"), InitializeAnimation("eye_blink_anim"));

                    // Grab Audio Assets
                    _assessmentIntroAudio = InitializeAudio("transition", AudioType.Instruction, AudioRequirement.NotRequiredPreloadable);
                    _part2InstructAudio = InitializeAudio("part2instruct", AudioType.Instruction, AudioRequirement.NotRequiredPreloadable);
                    _part2TimeoutAudio = InitializeAudio("part2timeout", AudioType.Instruction, AudioRequirement.NotRequiredPreloadable);

                    _correctSfx = InitializeAudio("correct_chili_sound", AudioType.SFX, AudioRequirement.NotRequiredPreloadable);

                    // The first interval comes from the random property; later intervals are set
                    // in BlinkTimerHandler.
                    _blinkTimer = InitializeActivityTimer(Part2EyeBlinkInterval, BlinkTimerHandler);

                    break;

                case 2:
                    // Reset background position
                    _backgroundGraphic.Location = Point.Origin;

                    break;

                // Blinking begins only once the background is placed.
                case 3:
                    // start timer
                    _blinkTimer.Start();

                    break;

                case 4:
                    StateManager.GoToState(AssessmentPracticeState);

                    break;
                #endregion

                #region Catch-all
                default:
                    StateManager.RepeatInteraction();
                    break;
                #endregion
            }
        }

        /// <summary>
        /// Each tick picks a new random interval for the next tick and then plays one blink.
        /// </summary>
        void BlinkTimerHandler(object sender, ActivityTimerEventArgs activityTimerEventArgs)
        {
            (sender as IActivityTimer).Interval = Part2EyeBlinkInterval;
            _iguana.PlayBlinkAnimation();
        }

        /// <summary>
        /// Builds one Part 2 word: the icon, the two-blank word and six letter tiles, then plays
        /// the intro (first word only), the word and the instruction.
        /// </summary>
        [State(AssessmentPracticeState)]
        public void AssessmentPractice_State()
        {
            switch (StateManager.Interaction)
            {
                #region Standard Interactions
                // Asset names use _timesThroughPractice + 1, giving 1–3, while the data provider
                // calls take the zero-based index.
                case 0:
                    DisableUserInput(true);

                    // Grab Audio Assets
                    _assessmentTargetWordAudio = InitializeAudio(string.Format("part2_targetaudio_{0}", _timesThroughPractice + 1), AudioType.Word, AudioRequirement.NotRequiredPreloadable);

                    // Initialize assessment answer bank
                    _assessmentAnswers = new IText[2];

                    // Grab Graphic Assets
                    _targetAssessmentIconGraphic = InitializeGraphic(string.Format("part2_icon_{0}", _timesThroughPractice + 1));

                    // Grab Assessment Word
                    _targetAssessmentBlank = new AssessmentWord(this,
                                                                _dataProvider.GetPart2Blank(_data, _timesThroughPractice),
                                                                _dataProvider.GetPart2Target(_data, _timesThroughPractice));

                    // Initialize Answer Array
                    var lettersList = new List<string>(_vowelList);
                    // The consonant is placed first and the tiles are not shuffled, so the
                    // consonant always takes the leftmost spot.
                    lettersList.Insert(0, _data.Part2Consonant);

                    // With the five vowels the bank holds six tiles.
                    _assessmentAnswers = new IText[lettersList.Count];

                    // Create and set up the answer letters
                    for (var i = 0; i < _assessmentAnswers.Length; i++)
                    {
                        // Each tile gets the Part 2 drag handlers, which check the drop against
                        // either blank of the word.
                        _assessmentAnswers[i] = InitializeText(lettersList[i]);
                        _assessmentAnswers[i].FontSize = Part2FontSize;
                        _assessmentAnswers[i].PressBegan += AssessmentAnswerPressBegan;
                        _assessmentAnswers[i].PressEnded += AssessmentAnswerPressEnded;
                        _assessmentAnswers[i].Dragging.IsEnabled = true;

                        _assessmentAnswers[i].Enable();
                    }

                    // Both blanks open at the start of each word; the third-incorrect hint may
                    // close the second one later.
                    _targetAssessmentBlank.EnableFirstBlank();
                    _targetAssessmentBlank.EnableSecondBlank();

                    // Errors and forced mode are per word, so the next word begins with normal
                    // feedback.
                    _numberIncorrect = 0;
                    _forcedCorrect = false;
                    break;
                #endregion

                #region Custom Interactions
                case 1:
                    // Resize and reposition icon
                    _targetAssessmentIconGraphic.Resize(IconWidth, IconHeight, true, true, false);
                    // The icon sits at (305, 48), and the word widget is centred under the icon's
                    // midpoint and lifted by TextVerticalOffset.
                    _targetAssessmentIconGraphic.Location = new Point(305, 48);

                    // Reposition Target Word Blank
                    _targetAssessmentBlank.Location = new Point(305 + _targetAssessmentIconGraphic.Width / 2 - _targetAssessmentBlank.Width / 2, 48 + _targetAssessmentIconGraphic.Height - TextVerticalOffset);

                    // Resize and reposition assessment answers
                    _assessmentAnswers.EvenlyDistribute(new Point(Part2AnswerLeftBound, Part2AnswerVerticalBound), new Point(Part2AnswerRightBound, Part2AnswerVerticalBound));


                    break;

                // Like Part 1, the intro audio is gated to a first-time dataset and to the first
                // practice word only.
                case 2:
                    // Play the assessment level intro the first time in the dataset, before the first practice word
                    if (IsFirstTimeInDataset() && _timesThroughPractice == 0)
                        StateManager.WaitFor(AudioManager.PlayInstruction(_assessmentIntroAudio));

                    break;

                case 3:
                    // Play Word Example
                    StateManager.WaitFor(AudioManager.Play(_assessmentTargetWordAudio));

                    break;

                // Not waited on: input opens in the next interaction while the instruction plays,
                // and tiles flash through the "part2instruct" audio events.
                case 4:
                    // Play Instructions
                    AudioManager.PlayInstruction(new AudioSequence(_part2InstructAudio, _assessmentTargetWordAudio));

                    break;
                
                case 5:
                    // Enable User Input
                    EnableUserInput(15000);

                    break;
                #endregion

                #region Catch-all
                default:
                    StateManager.RepeatInteraction();
                    break;
                #endregion
            }
        }

        /// <summary>
        /// Same as the Part 1 press start, applied across all six letter tiles.
        /// </summary>
        void AssessmentAnswerPressBegan(object sender, PressEventArgs args)
        {
            var answer = sender as IText;
            if (answer == null) return;

            for (var i = 0; i < _assessmentAnswers.Length; i++)
            {
                _assessmentAnswers[i].StopFlashing();
            }

            // store the original location of the answer
            if (!answer.Vars.ContainsKey("location"))
            {
                answer.Vars["location"] = answer.Location;
            }
        }

        /// <summary>
        /// Judges a letter drop; it counts only when the letter lands on a blank whose partial word
        /// is not yet showing.
        /// </summary>
        void AssessmentAnswerPressEnded(object sender, PressEventArgs args)
        {
            var answer = sender as IText;
            if (answer == null) return;

            // Captured before HandleBlankCollision calls GoToState, so it holds the state the
            // child was in when dropping the final letter.
            _previousState = StateManager.State;

            // A drop on a blank that is already filled is treated as a miss and slides home
            // without counting as an error.
            if ((_targetAssessmentBlank.IsCollidingWithFirstBlank(answer) && !_targetAssessmentBlank.PartiallyFilledWord1.Visible) || (_targetAssessmentBlank.IsCollidingWithSecondBlank(answer) && !_targetAssessmentBlank.PartiallyFilledWord2.Visible))
            {
                answer.Disable();
                HandleBlankCollision(answer);
            }
            else
            {
                ReturnAnswerToInitialLocation(answer);
            }
        }

        /// <summary>
        /// Decides from the letter's text alone which part of the word it fills; the blank it
        /// landed on only had to be empty.
        /// </summary>
        void HandleBlankCollision(IText answer)
        {
            // Consonant placed: if the vowel half is already showing, the word is complete;
            // otherwise the consonant half is shown and the correct-letter or forced-correct state
            // follows.
            if (answer.GetText() == _data.Part2Consonant)
            {
                answer.Visible = false;

                if (_targetAssessmentBlank.PartiallyFilledWord2.Visible)
                {
                    // If placing the last letter of the word, go to the completed word state
                    _targetAssessmentBlank.DisplayTargetWord();
                    StateManager.GoToState(AssessmentCompletedWordState);
                }
                else
                {
                    _targetAssessmentBlank.DisplayPartiallyFilledWord1();
                    StateManager.GoToState(_forcedCorrect ? AssessmentForcedCorrectState : AssessmentCorrectLetterState);
                }
            }
            else if (answer.GetText() == _dataProvider.GetPart2Vowel(_data, _timesThroughPractice))
            {
                // Vowel placed, checked against this word's vowel: if the consonant half is
                // already showing the word is complete, otherwise the vowel half is shown.
                answer.Visible = false;

                if (_targetAssessmentBlank.PartiallyFilledWord1.Visible)
                {
                    // If placing the last letter of the word, go to the completed word state
                    _targetAssessmentBlank.DisplayTargetWord();
                    StateManager.GoToState(AssessmentCompletedWordState);
                }
                else
                {
                    _targetAssessmentBlank.DisplayPartiallyFilledWord2();
                    StateManager.GoToState(_forcedCorrect ? AssessmentForcedCorrectState : AssessmentCorrectLetterState);
                }
            }
            else
            {
                // Wrong letter: it stays disabled and grayed at home. Counts 0, 1 and 2 lead to
                // the first, second and third incorrect states.
                answer.Gray();
                ReturnAnswerToInitialLocation(answer);

                // After the third miss, the hint states disable every wrong tile, so a fourth
                // wrong drop cannot reach this switch.
                switch (_numberIncorrect)
                {
                    case 0:
                        StateManager.GoToState(AssessmentFirstIncorrectState);
                        break;

                    case 1:
                        StateManager.GoToState(AssessmentSecondIncorrectState);
                        break;

                    case 2:
                        StateManager.GoToState(AssessmentThirdIncorrectState);
                        break;
                }
            }
        }

        /// <summary>
        /// First letter of a word placed without forcing: chime, a new pepper in the next free
        /// slot, then input reopens for the other letter.
        /// </summary>
        [State(AssessmentCorrectLetterState)]
        public void AssessmentCorrectLetter_State()
        {
            switch (StateManager.Interaction)
            {
                #region Standard Interactions
                case 0:
                    DisableUserInput(true);

                    // Play sound and animation
                    AudioManager.Play(_correctSfx);
                    // Graphic name and location are both keyed by the pepper count, so peppers
                    // fill fixed slots in order across all three words.
                    _assessmentPeppers[_numberOfCorrectLetters] = InitializeGraphic(_dataProvider.GetAssessmentPepperName(_numberOfCorrectLetters));

                    break;
                #endregion

                #region Custom Interactions
                case 1:
                    // Initialize Pepper locations
                    _assessmentPeppers[_numberOfCorrectLetters].Location = _dataProvider.GetAssessmentPepperLocation(_numberOfCorrectLetters);

                    break;

                // The timeout prompt and the word are recorded as the last instruction; the
                // counter is raised only after the pepper has been positioned with the old value.
                case 2:
                    // Queue target word example
                    AudioManager.SetLastInstruction(new AudioSequence(_part2TimeoutAudio, _assessmentTargetWordAudio));

                    // Advance pepper count
                    _numberOfCorrectLetters++;

                    // Enable user input
                    EnableUserInput(15000);
                    break;
                #endregion

                #region Catch-all
                default:
                    StateManager.RepeatInteraction();
                    break;
                #endregion
            }
        }

        /// <summary>
        /// First wrong letter of a word: buzzer only, then input reopens with the tile left grayed.
        /// </summary>
        [State(AssessmentFirstIncorrectState)]
        public void AssessmentFirstIncorrect_State()
        {
            switch (StateManager.Interaction)
            {
                #region Standard Interactions
                case 0:
                    DisableUserInput(true);

                    // Play incorrect answer sound 
                    StateManager.WaitFor(AudioManager.Play(_incorrectAnswerSfx));

                    // The next miss on this word goes to the second-incorrect state.
                    _numberIncorrect++;
                    break;
                #endregion

                #region Custom Interactions
                // Letters placed while this state is current still earn peppers at word
                // completion, since _previousState will be this state.
                case 1:
                    // Prompt for another try
                    AudioManager.SetLastInstruction(new AudioSequence(_part2TimeoutAudio, _assessmentTargetWordAudio));

                    // Enable user input
                    EnableUserInput(15000);
                    break;
                #endregion

                #region Catch-all
                default:
                    StateManager.RepeatInteraction();
                    break;
                #endregion
            }
        }

        /// <summary>
        /// Second wrong letter: buzzer, "try again" and the stretched word, then input reopens;
        /// letters finished from here earn no pepper at completion.
        /// </summary>
        [State(AssessmentSecondIncorrectState)]
        public void AssessmentSecondIncorrect_State()
        {
            switch (StateManager.Interaction)
            {
                #region Standard Interactions
                case 0:
                    DisableUserInput(true);

                    // Play incorrect answer sound 
                    StateManager.WaitFor(AudioManager.Play(_incorrectAnswerSfx));

                    _tryAgainAudio = InitializeAudio("try_again", AudioType.Word, AudioRequirement.NotRequiredPreloadable);
                    // The stretched word is loaded here and replayed by the third-incorrect state,
                    // which can only follow this one.
                    _assessmentTargetStretchAudio = InitializeAudio(string.Format("part2_stretchaudio_{0}", _timesThroughPractice + 1), AudioType.Word, AudioRequirement.NotRequiredPreloadable);

                    _numberIncorrect++;
                    break;
                #endregion

                #region Custom Interactions
                case 1:
                    StateManager.WaitFor(AudioManager.Play(_tryAgainAudio));
                    break;

                case 2:
                    // Play a pronunciation example
                    StateManager.WaitFor(AudioManager.Play(_assessmentTargetStretchAudio));

                    break;

                case 3:
                    // Prompt for another try
                    AudioManager.SetLastInstruction(new AudioSequence(_part2TimeoutAudio, _assessmentTargetWordAudio));

                    // Enable user input
                    EnableUserInput(15000);
                    break;
                #endregion

                #region Catch-all
                default:
                    StateManager.RepeatInteraction();
                    break;
                #endregion
            }
        }

        /// <summary>
        /// Third wrong letter: switches to forced mode, grays every tile but the one needed next,
        /// replays the stretched word, then flashes the right tile.
        /// </summary>
        [State(AssessmentThirdIncorrectState)]
        public void AssessmentThirdIncorrect_State()
        {
            switch (StateManager.Interaction)
            {
                #region Standard Interactions
                case 0:
                    DisableUserInput(true);

                    // Play incorrect answer sound 
                    StateManager.WaitFor(AudioManager.Play(_incorrectAnswerSfx));

                    _thirdIncorrectAudio = InitializeAudio("part2_3rdIncorrect", AudioType.Instruction, AudioRequirement.NotRequiredPreloadable);

                    _numberIncorrect++;
                    // From now on a correct first letter goes to the forced-correct state so the
                    // hint carries on to the second letter.
                    _forcedCorrect = true;
                    break;
                #endregion

                #region Custom Interactions
                case 1:
                    StateManager.WaitFor(AudioManager.Play(_thirdIncorrectAudio));

                    // Runs while the third-incorrect audio plays, because WaitFor was registered
                    // just before it.
                    DisableIncorrectAnswers();
                    break;

                // Replays the clip loaded by the second-incorrect state on the way to this one.
                case 2:
                    // Play a pronunciation example
                    StateManager.WaitFor(AudioManager.Play(_assessmentTargetStretchAudio));

                    break;

                case 3:
                    // Re-enables only the needed tile and makes it flash.
                    FlashHighlightCorrectAnswer();

                    // Prompt for another try
                    AudioManager.SetLastInstruction(new AudioSequence(_part2TimeoutAudio, _assessmentTargetWordAudio));

                    // Enable user input
                    EnableUserInput(15000);
                    break;
                #endregion

                #region Catch-all
                default:
                    StateManager.RepeatInteraction();
                    break;
                #endregion
            }
        }

        /// <summary>
        /// Works out which letter is still missing and locks every other tile. With no half placed,
        /// or only the vowel half, the consonant is needed: the second blank is closed and the
        /// first highlighted. With only the consonant half placed, the second blank is highlighted
        /// and the vowel is needed.
        /// </summary>
        void DisableIncorrectAnswers()
        {
            // && binds before ||, so this reads (neither half showing) or (vowel half showing).
            if (!_targetAssessmentBlank.PartiallyFilledWord1.Visible && !_targetAssessmentBlank.PartiallyFilledWord2.Visible || _targetAssessmentBlank.PartiallyFilledWord2.Visible)
            {
                _targetAssessmentBlank.DisableSecondBlank();
                _targetAssessmentBlank.HighlightFirstBlank();

                for (var i = 0; i < _assessmentAnswers.Length; i++)
                {
                    if (_assessmentAnswers[i].GetText() == _data.Part2Consonant)
                        continue;

                    _assessmentAnswers[i].Disable();
                    _assessmentAnswers[i].Gray();
                }
            }
            else
            {
                _targetAssessmentBlank.HighlightSecondBlank();

                for (var i = 0; i < _assessmentAnswers.Length; i++)
                {
                    if (_assessmentAnswers[i].GetText() == _dataProvider.GetPart2Vowel(_data, _timesThroughPractice))
                        continue;

                    _assessmentAnswers[i].Disable();
                    _assessmentAnswers[i].Gray();
                }
            }
        }

        /// <summary>
        /// Uses the same missing-letter test as DisableIncorrectAnswers, but ungrays, enables and
        /// flashes only the needed tile.
        /// </summary>
        void FlashHighlightCorrectAnswer()
        {
            if (!_targetAssessmentBlank.PartiallyFilledWord1.Visible && !_targetAssessmentBlank.PartiallyFilledWord2.Visible || _targetAssessmentBlank.PartiallyFilledWord2.Visible)
            {
                _targetAssessmentBlank.DisableSecondBlank();
                _targetAssessmentBlank.HighlightFirstBlank();

                for (var i = 0; i < _assessmentAnswers.Length; i++)
                {
                    // Every tile that is not the needed one is skipped, leaving it as
                    // DisableIncorrectAnswers left it.
                    if (_assessmentAnswers[i].GetText() != _data.Part2Consonant)
                        continue;

                    _assessmentAnswers[i].Ungray();
                    _assessmentAnswers[i].StartFlashing();
                    _assessmentAnswers[i].Enable();
                }
            }
            else
            {
                _targetAssessmentBlank.HighlightSecondBlank();

                for (var i = 0; i < _assessmentAnswers.Length; i++)
                {
                    if (_assessmentAnswers[i].GetText() != _dataProvider.GetPart2Vowel(_data, _timesThroughPractice))
                        continue;

                    _assessmentAnswers[i].Ungray();
                    _assessmentAnswers[i].StartFlashing();
                    _assessmentAnswers[i].Enable();
                }
            }
        }

        /// <summary>
        /// Follows a correct first letter in forced mode: no pepper is given, and the hint moves to
        /// the remaining letter.
        /// </summary>
        [State(AssessmentForcedCorrectState)]
        public void AssessmentForcedCorrect_State()
        {
            switch (StateManager.Interaction)
            {
                #region Standard Interactions
                case 0:
                    DisableUserInput(true);

                    // The third-incorrect hint may have closed the second blank; it is reopened
                    // here so the vowel can be dropped on it.
                    _targetAssessmentBlank.EnableSecondBlank();

                    break;
                #endregion

                #region Custom Interactions
                case 1:
                    // The half just placed is now showing, so both helpers pick the remaining
                    // letter.
                    DisableIncorrectAnswers();
                    FlashHighlightCorrectAnswer();

                    // Prompt for another try
                    AudioManager.SetLastInstruction(new AudioSequence(_part2TimeoutAudio, _assessmentTargetWordAudio));

                    // Enable user input
                    EnableUserInput(15000);
                    break;
                #endregion

                #region Catch-all
                default:
                    StateManager.RepeatInteraction();
                    break;
                #endregion
            }
        }

        /// <summary>
        /// Finishes a word: praise, a pepper if the final letter was placed from the correct-letter
        /// or first-incorrect state, then cleanup and the next word or the reward.
        /// </summary>
        [State(AssessmentCompletedWordState)]
        public void AssessmentCompletedWord_State()
        {
            switch (StateManager.Interaction)
            {
                #region Standard Interactions
                case 0:
                    DisableUserInput(true);

                    // Grab Audio Assets
                    _correctAudio = InitializeAudio(string.Format("correct{0}", RandomFactory.Next(1, 4)), AudioType.Word, AudioRequirement.NotRequiredPreloadable);

                    // Initialize the pepper graphic if the word was completed from the correct letter or first incorrect state.
                    if (_previousState == AssessmentCorrectLetterState || _previousState == AssessmentFirstIncorrectState)
                    {
                        // A word finished from the second- or third-incorrect or forced-correct
                        // state gets no second pepper; with no mistakes, each word gives two
                        // peppers.
                        _assessmentPeppers[_numberOfCorrectLetters] = InitializeGraphic(_dataProvider.GetAssessmentPepperName(_numberOfCorrectLetters));
                    }
                    break;
                #endregion

                #region Custom Interactions
                case 1:
                    // Play audio to reinforce the correct answer
                    StateManager.WaitFor(AudioManager.Play(new AudioSequence(_assessmentTargetWordAudio, _correctAudio)));

                    break;

                // Uses the same _previousState test as case 0 so that a graphic made there is
                // always placed and counted here.
                case 2:
                    // Position the pepper and count the letter under the same condition.
                    if (_previousState == AssessmentCorrectLetterState || _previousState == AssessmentFirstIncorrectState)
                    {
                        _assessmentPeppers[_numberOfCorrectLetters].Location = _dataProvider.GetAssessmentPepperLocation(_numberOfCorrectLetters);
                        _numberOfCorrectLetters++;
                    }

                    break;

                case 3:
                    // Clean up graphic assets, as well as increment practice counter. 
                    CleanupAssessmentAssests();

                    // Raised after cleanup; when it reaches 3, all three words are done.
                    _timesThroughPractice++;

                    break;

                // Three practice words in all, for indexes 0, 1 and 2.
                case 4:
                    // Go to the next part two practice or move on to the reward after the last practice word
                    StateManager.GoToState(_timesThroughPractice >= 3 ? RewardState : AssessmentPracticeState);

                    break;
                #endregion

                #region Catch-all
                default:
                    StateManager.RepeatInteraction();
                    break;
                #endregion
            }
        }

        /// <summary>
        /// Disposes the per-word icon, word widget and six tiles; the earned pepper graphics are
        /// left on screen.
        /// </summary>
        void CleanupAssessmentAssests()
        {
            // Clean up assessment assets
            _targetAssessmentIconGraphic.Dispose();
            _targetAssessmentBlank.Dispose();

            for (var i = 0; i < _assessmentAnswers.Length; i++)
            {
                _assessmentAnswers[i].Dispose();
            }
        }

        /// <summary>
        /// Ending: stops the blinking, plays the reward animation picked by the pepper count with
        /// its sound, says goodbye and prompts for the Let's Go button.
        /// </summary>
        [State(RewardState)]
        public void Reward_State()
        {
            switch (StateManager.Interaction)
            {
                #region Standard Interactions
                case 0:
                    DisableUserInput(true);

                    // Blinking stops before the iguana's reward animation plays.
                    _blinkTimer.Stop();

                    // Grab Audio Assets
                    _letsGoAudio = InitializeAudio("letsgo", AudioType.Instruction, AudioRequirement.NotRequiredPreloadable);
                    _goodbyeAudio = InitializeAudio("goodbye", AudioType.Instruction, AudioRequirement.NotRequiredPreloadable);
                    // Animation and sound share the name from GetRewardAnimation, so each reward
                    // needs a matching sound asset.
                    _rewardAnimationAudio = InitializeAudio(_dataProvider.GetRewardAnimation(_numberOfCorrectLetters), AudioType.SFX, AudioRequirement.NotRequiredPreloadable);
                    
                    // Grab Graphic Assets
                    _rewardAnimation = InitializeAnimation(_dataProvider.GetRewardAnimation(_numberOfCorrectLetters)); break;
                #endregion

                #region Custom Interactions
                case 1:
                    // The handler is attached before play starts so the reward sound is started by
                    // the animation's Started event.
                    _iguana.RewardAnimation = _rewardAnimation;
                    _iguana.RewardAnimation.Started += RewardAnimationStarted;
                    StateManager.WaitFor(_iguana.PlayRewardAnimation());
                    break;
                
                case 2:
                    // Play goodbye instruction
                    StateManager.WaitFor(AudioManager.Play(_goodbyeAudio));
                    break;

                case 3:
                    // Sets the Let's Go button and shows the nav bar before the "letsgo" prompt,
                    // whose audio events make that button flash.
                    NavBar.EnableButton(NavBarButton.LetsGo, false);
                    NavBar.LegacyShow(false);

                    break;

                case 4:
                    // Play language prompt to progress
                    StateManager.WaitFor(AudioManager.PlayInstruction(_letsGoAudio));

                    break;

                case 5:
                    // Enable user input
                    EnableUserInput(15000);

                    break;
                #endregion

                #region Catch-all
                default:
                    StateManager.RepeatInteraction();
                    break;
                #endregion
            }
        }

        /// <summary>
        /// Unsubscribes itself first so the reward sound plays once per animation start.
        /// </summary>
        void RewardAnimationStarted(object sender, EventArgs args)
        {
            _iguana.RewardAnimation.Started -= RewardAnimationStarted;

            AudioManager.PlaySfx(_rewardAnimationAudio);
        }

        #endregion

        #region Generated Methods
        /// <summary>
        /// Links audio to visuals: while "part1instruct" or "part2instruct" plays, the enabled
        /// answer tiles flash, and "letsgo" flashes the nav button.
        /// </summary>
        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            switch (e.Audio.AudioName)
            {
                case "part1instruct":
                    for (var i = 0; i < _answers.Length; i++)
                    {
                        // Disabled or grayed tiles are left out so flashing only marks tiles that
                        // can still be chosen.
                        if (_answers[i].IsEnabled)
                        {
                            _answers[i].StartFlashing();
                        }
                    }
                    break;

                case "part2instruct":
                    for (var i = 0; i < _assessmentAnswers.Length; i++)
                    {
                        if (_assessmentAnswers[i].IsEnabled)
                        {
                            _assessmentAnswers[i].StartFlashing();
                        }
                    }
                    break;

                case "letsgo":
                    NavBar.StartFlashing(NavBarButton.LetsGo);
                    break;
            }
        }

        /// <summary>
        /// Mirrors AudioManager_AudioStarted and stops the same flashing when each clip ends.
        /// </summary>
        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            switch (e.Audio.AudioName)
            {
                case "part1instruct":
                    for (var i = 0; i < _answers.Length; i++)
                    {
                        if (_answers[i].IsEnabled)
                        {
                            _answers[i].StopFlashing();
                        }
                    }
                    break;

                case "part2instruct":
                    for (var i = 0; i < _assessmentAnswers.Length; i++)
                    {
                        if (_assessmentAnswers[i].IsEnabled)
                        {
                            _assessmentAnswers[i].StopFlashing();
                        }
                    }
                    break;

                case "letsgo":
                    NavBar.StopFlashing(NavBarButton.LetsGo);
                    break;
            }
        }

        /// <summary>
        /// Releases the blink timer, if Part 2 created it, and the reward animation before the base
        /// handler runs.
        /// </summary>
        public override void OnLetsGoButton()
        {
            if (_blinkTimer != null)
            {
                _blinkTimer.Dispose();
            }

            // The reward animation is created in the reward state, where the nav bar that holds
            // this button is shown.
            _rewardAnimation.Dispose();

            base.OnLetsGoButton();
        }
        #endregion

    }
}
