/*
 * Runs a letter-recognition game as a chain of numbered states, each advanced one interaction step
 * at a time by StateManager. The intro loads and speaks the target letters for the chosen data
 * set. BeginGame swaps in the leaf scene and twelve butterflies. Each round, NewLetterState hides
 * four copies of the current letter and eight distractors under twelve leaf hotspots. Press
 * handlers route clicks to CorrectClickState or IncorrectClickState, which share the click
 * counters, the mastered/unmastered lists and the progress dots. After the last letter, END_STATE
 * scores the results and flies the butterflies off screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTix;
using SelvoVel.Extensions;
using ValneRex.Attributes;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Sprites;

namespace SelvoVel.RecognizeLetters
{
    [ActivityVisibility(ReleaseLevel.Out, ReleaseVisibility.Only_in_my_suite)]
    [ProductFeature(Product.Reading_Tutor)]
    public class RecognizeLetters : Activity
    {
        /// <summary>
        /// State ids passed to the State attributes and to StateManager.GoToState; they must stay
        /// unique per state method.
        /// </summary>
        protected const int INTRO_STATE = 1;
        protected const int BEGIN_GAME_STATE = 2;
        protected const int NEW_LETTER_STATE = 3;
        protected const int CORRECT_CLICK_STATE = 4;
        protected const int INCORRECT_CLICK_STATE = 5;
        protected const int LETTER_COMPLETE_STATE = 6;
        protected const int END_STATE = 7;

        // load all available letter data
        private List<List<string>> _letters;
        /// <summary>
        /// Pool for distractor letters; GetRandomUpperCaseCharacter indexes it by a random draw
        /// into its 26 entries.
        /// </summary>
        private static readonly char[] _upperCaseLetters = { 'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'I', 'J', 'K', 'L', 'M', 'N', 'O', 'P', 'Q', 'R', 'S', 'T', 'U', 'V', 'W', 'X', 'Y', 'Z' };

        // the letters the student should be learning
        private List<string> _correctLetters;
        /// <summary>
        /// Either empty or "low"; it is prepended to every distractor so it matches the form of
        /// _correctLetters.
        /// </summary>
        private string _letterPrefix;

        // layer bases for the different sprite groups
        private int _maskBaseLayer;
        private int _wormsBaseLayer;
        private int _lettersBaseLayer;
        private int _butterflyBaseLayer;

        /// <summary>
        /// Index into _correctLetters of the letter being played; LetterCompleteState advances it
        /// and ends the game when it reaches the list's count.
        /// </summary>
        private int _correctLetterPos;
        /// <summary>
        /// Correct clicks on the current letter; reset to 0 in LetterCompleteState once it reaches
        /// _totalCorrects.
        /// </summary>
        private int _correctsClicked;
        /// <summary>
        /// Wrong clicks on the current letter; any non-zero value turns the completion reward red
        /// and is reset only when a new letter starts.
        /// </summary>
        private int _incorrectsClicked;
        private int _totalCorrects;
        /// <summary>
        /// Progress-dot slot for the current letter; it is incremented together with
        /// _correctLetterPos.
        /// </summary>
        private int _currentLetterIndex;

        // things that are clicked on
        private readonly string[] _incorrectLetters = new string[2];
        /// <summary>
        /// Audio for the two distractors, looked up by AudioName when a wrong leaf is pressed, so
        /// the two names must differ.
        /// </summary>
        private readonly IAudio[] _incorrectLettersAudio = new IAudio[2];
        private List<IText> _lettersText;
        /// <summary>
        /// Shuffled letters for the twelve leaf slots, rebuilt by SetupScene each round before
        /// PlaceLetters reads it.
        /// </summary>
        private string[] _clickableLetters = new string[12];
        /// <summary>
        /// Invisible masks that receive the presses; slot i carries its letter, its index and its
        /// text sprite in Vars.
        /// </summary>
        private readonly IGraphic[] _leafLetterHotSpots = new IGraphic[12];
        /// <summary>
        /// Set by a wrong press so IncorrectClickState can pick that distractor's audio.
        /// </summary>
        private string _clickedLetter;
        private string _correctLetter;

        // assets from all states
        private List<IText> _lettersLearned;
        private List<IAudio> _correctLettersAudio;
        /// <summary>
        /// Plural-name audio, loaded as the letter plus "s" and found by that name when the
        /// instructions are spoken.
        /// </summary>
        private List<IAudio> _pluralLetterAudio;
        private int _sayLettersIndex;

        private List<IGraphic> _worms;
        private List<IAnimation> _butterflys;
        private IGraphic _introBackground;
        private IAudio _instruct1;
        private IAudio _instruct2;
        private IAudio _instruct3;
        private IAudio _instruct4;

        private IGraphic _gameBackground;

        /// <summary>
        /// These four lists and _facingRight are parallel tables indexed by leaf slot 0 to 11, so
        /// all must keep twelve entries in the same order.
        /// </summary>
        private List<Point> _wormLocs;
        private List<Point> _letterLocs;
        private List<Point> _maskLocs;
        private List<Point> _maskRegPoints;

        /// <summary>
        /// Highest letter position already scored; it makes the first outcome for each letter (a
        /// wrong click, or completing without one) the only one recorded.
        /// </summary>
        private int _lastScoredQuestion = -1;
        /// <summary>
        /// Next butterfly to release on a correct click; it wraps back to 0 after the last entry in
        /// _butterflys.
        /// </summary>
        private int _butterflyType;
        /// <summary>
        /// Twelve animation numbers; 3, 5 and 6 appear twice, so two pairs of butterflies share
        /// artwork.
        /// </summary>
        private int[] _butterflyTypes;
        private bool[] _facingRight;

        private List<string> _mastered;
        private List<string> _unmastered;

        // exposed properties
        protected IGraphic[] LeafLetterHotSpots { get { return _leafLetterHotSpots; } }
        protected IGraphic GameBackground { get { return _gameBackground; } }
        protected List<IText> LettersText { get { return _lettersText; } }
        protected string CorrectLetter { get { return _correctLetter; } }
        protected List<List<String>> Letters { get { return _letters; } }
        protected List<String> CorrectLetters { get { return _correctLetters; } }
        protected string[] IncorrectLetters { get { return _incorrectLetters; } }
        protected int CorrectLetterPos { get { return _correctLetterPos; } }
        protected int TotalCorrects { get { return _totalCorrects; } }

        private IProgressDots _progressDots;
        private readonly IProgressDotsFactory _progressDotsFactory;
        private IActivityTimerFactory _timerFactory;

        public RecognizeLetters(ActivityDependencies dependencies, IProgressDotsFactory progressDotsFactory,
            IActivityTimerFactory timerFactory)
            : base(dependencies)
        {
            _progressDotsFactory = progressDotsFactory;
            _timerFactory = timerFactory;
        }

        /// <summary>
        /// InitGame runs first because it fills _correctLetters and the layout tables that later
        /// states read.
        /// </summary>
        protected override void Init()
        {
            InitGame();

            // initialize the scene
            _maskBaseLayer = 2 + _lettersBaseLayer;
            _wormsBaseLayer = 15;
            _lettersBaseLayer = 30;
            _butterflyBaseLayer = 60;

            // set up general vars
            _correctLetterPos = 0;
            _correctsClicked = 0;
            // Matches the four copies of the correct letter that SetupScene puts among the twelve
            // leaves.
            _totalCorrects = 4; // looking for 4 correct clicks
            _lastScoredQuestion = -1;

            // scoring lists for summary
            _mastered = new List<string>();
            _unmastered = new List<string>();
        }

        [State(INTRO_STATE)]
        public void Introduction()
        {
            switch (StateManager.Interaction)
            {
                case 0: // download assets
                    _introBackground = InitializeGraphic("review");
                    _instruct1 = InitializeAudio("Instruct1");
                    _instruct2 = InitializeAudio("Instruct2");

                    // One dot per target letter, e.g. six dots for a six-letter set.
                    _progressDots = _progressDotsFactory.Create(_correctLetters.Count, dotGap: 5);

                    StateManager.WaitFor(_progressDots.Download());
                    break;

                case 1: // setup sprites
                    _progressDots.Initialize();
                    _progressDots.CenterOnScreenAtY(555);
                    NavBar.LegacyShow(false, false);

                    _progressDots.Hide();

                    // init correct letter audio
                    _correctLettersAudio = new List<IAudio>();
                    _pluralLetterAudio = new List<IAudio>();
                    foreach (var letter in _correctLetters)
                    {
                        // Audio is named exactly after the letter string, so the Single lookups by
                        // AudioName in later states depend on this name.
                        _correctLettersAudio.Add(InitializeAudio(letter, ValneRex.Enum.AudioType.Sample));
                        _pluralLetterAudio.Add(InitializeAudio(letter + "s", ValneRex.Enum.AudioType.Sample));
                    }
                    break;

                case 2: // start activity
                    _introBackground.Location = new Point(0, 0);
                    _introBackground.Visible = true;

                    _lettersLearned = new List<IText>();
                    for (var i = 1; i <= _correctLetters.Count; ++i)
                    {
                        var position = i - 1;
                        _lettersLearned.Add(InitializeText());
                        _lettersLearned[position].SetText(ConvertPseudoLetter(_correctLetters[i - 1]).ToString());
                        _lettersLearned[position].FontSize = 50.0;
                        _lettersLearned[position].ZIndex = _lettersBaseLayer;
                        // Spreads the letters evenly across an 800-wide row; with 6 letters,
                        // integer division gives x = 114, 228, 342, 457, 571, 685.
                        _lettersLearned[position].Location = new Point(800 * i / (_correctLetters.Count + 1), 300);
                        _lettersLearned[position].Visible = true;
                    }
                    break;

                case 3:
                    // Cases 4 and 5 loop over this index, highlighting each letter while its audio
                    // plays.
                    _sayLettersIndex = 0;
                    StateManager.WaitFor(AudioManager.Play(_instruct1));
                    break;

                case 4:
                    _lettersLearned[_sayLettersIndex].Highlight();
                    StateManager.WaitFor(AudioManager.Play(_correctLettersAudio[_sayLettersIndex]));
                    break;

                case 5:
                    _lettersLearned[_sayLettersIndex].Unhighlight();
                    // Jumps back to case 4 while letters remain; after the last one, the next
                    // interaction, case 6, runs.
                    if (++_sayLettersIndex < _correctLettersAudio.Count) StateManager.GoToInteraction(4);
                    break;

                case 6:
                    StateManager.WaitFor(AudioManager.Play(_instruct2));
                    break;

                case 7:
                    StateManager.GoToState(BEGIN_GAME_STATE);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(BEGIN_GAME_STATE)]
        public void BeginGame()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // remove the learning sprites
                    _introBackground.Dispose();
                    _introBackground = null;
                    _instruct1 = null;
                    _instruct2 = null;
                    // The intro letter sprites are disposed here because the game uses its own
                    // text sprites.
                    for (var i = 0; i < _lettersLearned.Count(); ++i)
                    {
                        _lettersLearned[i].Dispose();
                        _lettersLearned[i] = null;
                    }

                    // download all assets
                    _instruct3 = InitializeAudio("Instruct3");
                    _gameBackground = InitializeGraphic("leaves");

                    // init and load butterflys
                    _butterflys = new List<IAnimation>();
                    // One animation per entry in the shuffled _butterflyTypes, so _butterflys has
                    // twelve entries in shuffled order.
                    for (var i = 0; i < _butterflyTypes.Count(); ++i)
                        _butterflys.Add(InitializeAnimation("butterfly" + _butterflyTypes[i]));
                    break;

                case 1:
                    _gameBackground.Location = new Point(0, 0);
                    _gameBackground.Visible = true;

                    // pause all till needed
                    foreach (var t in _butterflys)
                    {
                        // Each butterfly is started and then paused at once, so that
                        // PlaceButterfly can later Resume it.
                        t.Play(true);
                        t.Pause();
                        t.ZIndex = _butterflyBaseLayer;
                        t.Loop = true;
                        t.Visible = false;
                    }
                    break;

                case 2:
                    StateManager.GoToNextState();
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(NEW_LETTER_STATE)]
        public void NewLetterState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // stop timer
                    TimeOutManager.Stop();

                    // update progress dot highlights - remains last dot
                    _progressDots.Show();

                    // set up letters, masks, etc.
                    SetupScene();

                    // hide all butterflies
                    foreach (var t in _butterflys)
                    {
                        t.Visible = false;
                        if (t.IsPlaying && !t.IsPaused) t.Pause();
                    }
                    break;

                case 1:
                    // init incorrect letter audio
                    for (var j = 0; j < _incorrectLetters.Length; ++j)
                    {
                        _incorrectLettersAudio[j] = InitializeAudio(_incorrectLetters[j],
                            ValneRex.Enum.AudioType.Sample);
                    }

                    // make sure download is finished
                    foreach (var leafLetterHotSpot in _leafLetterHotSpots)
                    {
                        // The worms and hotspot masks must finish downloading before the next step
                        // uses their sizes and the player can press them.
                        StateManager.WaitFor(leafLetterHotSpot.Download());
                    }

                    foreach (var worm in _worms)
                    {
                        StateManager.WaitFor(worm.Download());
                    }
                    break;

                case 2:
                    // letterLocs
                    if (_correctLetterPos == 0)
                    {
                        for (var j = 0; j < 12; ++j)
                        {
                            _lettersText[j].Location = new Point(
                                _letterLocs[j].X - _lettersText[j].NaturalWidth / 2,
                                _letterLocs[j].Y - _lettersText[j].NaturalHeight / 2);
                        }
                    }

                    // play instructions
                    StateManager.WaitFor(AudioManager.PlayInstruction(InitializeAudioSequence(new[]
                    {
                        _instruct3,
                        _pluralLetterAudio.Single(a => a.AudioName == _correctLetters[_correctLetterPos] + "s")
                    })));
                    break;

                case 3:
                    // turn on interface cursors and make the worms clickable
                    EnableUserInput(15000);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(CORRECT_CLICK_STATE)]
        public void CorrectClickState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The counter is incremented before the comparison, so the fourth correct
                    // click completes the letter.
                    if (++_correctsClicked >= _totalCorrects)
                    {
                        // letter is finished, play positive feedback and move on
                        if (_lastScoredQuestion < _correctLetterPos)
                        {
                            _mastered.Add(ConvertPseudoLetter(_correctLetters[_correctLetterPos]).ToString());
                            _lastScoredQuestion = _correctLetterPos;
                        }

                        // A blue bit and a correct dot need a letter finished with no wrong
                        // clicks; otherwise the dot keeps the incorrect status set earlier.
                        if (_incorrectsClicked == 0)
                        {
                            RewardManager.AddBoosterBit(BoosterBitColor.Blue);

                            // update progress dot
                            _progressDots.SetStatus(ProgressStatus.Correct, _currentLetterIndex);
                        }
                        else
                        {
                            RewardManager.AddBoosterBit(BoosterBitColor.Red);
                        }

                        StateManager.GoToState(LETTER_COMPLETE_STATE);
                    }
                    else
                    {
                        // staircase through the 4 correct letters until we're done
                        AudioManager.Play(
                            _correctLettersAudio.Single(a => a.AudioName == _correctLetters[_correctLetterPos]));
                    }
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(INCORRECT_CLICK_STATE)]
        public void IncorrectClickState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // tally
                    _incorrectsClicked++;

                    // The first wrong click on a letter scores it as unmastered, which also stops
                    // CorrectClickState from scoring it as mastered.
                    if (_lastScoredQuestion < _correctLetterPos)
                    {
                        _unmastered.Add(ConvertPseudoLetter(_correctLetters[_correctLetterPos]).ToString());
                        _lastScoredQuestion = _correctLetterPos;
                    }

                    // play sounds
                    AudioManager.Play(InitializeAudioSequence(new[]
                    {
                        _incorrectLettersAudio.Single(a => a.AudioName == _clickedLetter),
                        _instruct3,
                        _pluralLetterAudio.Single(a => a.AudioName == _correctLetters[_correctLetterPos] + "s")
                    }));

                    // update progress dot
                    _progressDots.SetStatus(ProgressStatus.Incorrect, _currentLetterIndex);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(LETTER_COMPLETE_STATE)]
        public void LetterCompleteState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // clear
                    Array.Clear(_incorrectLetters, 0, _incorrectLetters.Length);
                    Array.Clear(_incorrectLettersAudio, 0, _incorrectLettersAudio.Length);
                    break;

                case 1:
                    // possitive feedback and move on
                    StateManager.WaitFor(AudioManager.Play(_correctLettersAudio.Single(a =>
                        a.AudioName == _correctLetters[_correctLetterPos])));

                    // reset correct click counter
                    _correctsClicked = 0;

                    // Input stays off until NewLetterState turns it back on for the next letter.
                    DisableUserInput(true);
                    break;

                case 2:
                    // Pre-increment: with 6 letters, finishing position 5 makes it 6, which is not
                    // below the count, so the game ends.
                    if (++_correctLetterPos < _correctLetters.Count)
                    {
                        // new letter
                        _incorrectsClicked = 0;
                        _currentLetterIndex++;

                        StateManager.GoToState(NEW_LETTER_STATE);
                    }
                    else StateManager.GoToState(END_STATE);

                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(END_STATE)]
        public void ButterFlyExit()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // remove assets
                    _instruct3 = null;
                    for (var i = 0; i < _leafLetterHotSpots.Count(); ++i)
                    {
                        _leafLetterHotSpots[i].Dispose();
                        _leafLetterHotSpots[i] = null;
                    }
                    // Distractor audio, letter audio and worms are released before the final
                    // scene.
                    for (var j = 0; j < _incorrectLettersAudio.Length; ++j) _incorrectLettersAudio[j] = null;
                    for (var k = 0; k < _lettersText.Count; ++k)
                    {
                        _lettersText[k].Dispose();
                        _lettersText[k] = null;
                    }
                    for (var l = 0; l < _correctLettersAudio.Count; ++l)
                    {
                        _correctLettersAudio[l] = null;
                    }
                    for (var l = 0; l < _pluralLetterAudio.Count; ++l)
                    {
                        _pluralLetterAudio[l] = null;
                    }
                    for (var m = 0; m < _worms.Count; ++m)
                    {
                        _worms[m].Dispose();
                        _worms[m] = null;
                    }

                    TimeOutManager.Stop();
                    // Scoring happens here, after the last letter, so both lists are complete.
                    _ScoreActivity();

                    _instruct4 = InitializeAudio("Instruct4");

                    // setup remaining butterflies to fly away
                    for (var i = 0; i < 12; ++i)
                    {
                        PlaceButterfly(i, i, _wormLocs[i]);
                        _butterflys[i].Location = _wormLocs[i];
                    }
                    break;

                case 1:
                    StateManager.WaitFor(_instruct4.Download());
                    break;

                case 2:
                    // butterflys fly away
                    for (var i = 0; i < 12; ++i)
                        StateManager.WaitFor(CreateExitAnimation(_butterflys[i]));
                    break;

                case 3:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct4));
                    // The exit button is disabled while the closing instruction starts.
                    NavBar.EnableButton(ValneRex.Enum.NavBarButton.ExitActivity, false); //disable button
                    EnableUserInput(15000);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

       private void InitGame()
        {
            _currentLetterIndex = 0;

            // load all the data
            _letters = new List<List<string>>();
            _letters.Add(new List<string>(new[] { "A", "M" }));
            _letters.Add(new List<string>(new[] { "D", "S", "T", "P", "A", "M" }));
            _letters.Add(new List<string>(new[] { "B", "O", "N", "H", "T", "S" }));
            _letters.Add(new List<string>(new[] { "C", "F", "V", "I", "D", "P" }));
            _letters.Add(new List<string>(new[] { "U", "R", "G", "I", "A", "N" }));
            _letters.Add(new List<string>(new[] { "K", "E", "O", "H", "C", "F" }));
            _letters.Add(new List<string>(new[] { "L", "J", "Y", "E", "M", "R" }));
            _letters.Add(new List<string>(new[] { "W", "Z", "Q", "X", "U", "G" }));

            // For example, DataSet 10 picks set index 1 and rewrites it to "lowD", "lowS", "lowT",
            // "lowP", "lowA", "lowM"; a DataSet outside 1 to 16 makes the list index out of range.
            if (DataSet > 8)
            {
                _letterPrefix = "low";
                _correctLetters = _letters[DataSet - 8 - 1];
                // Editing in place is confined to this call, because InitGame builds _letters as
                // new lists each time it runs.
                for (var j = 0; j < _correctLetters.Count; ++j) _correctLetters[j] = _letterPrefix + _correctLetters[j];
            }
            else
            {
                _letterPrefix = "";
                _correctLetters = _letters[DataSet - 1];
            }

            // initialize game layout
            _wormLocs = new List<Point>(new[]
            {
                new Point(70, 23), new Point(262, 69), new Point(470, 33),
                new Point(551, 95), new Point(645, 26), new Point(389, 214),
                new Point(26, 186), new Point(157, 320), new Point(16, 375),
                new Point(406, 395), new Point(548, 253), new Point(670, 326)
            });
            _letterLocs = new List<Point>(new[]
            {
                new Point(120, 127), new Point(256, 150), new Point(444, 65),
                new Point(577, 191), new Point(727, 128), new Point(372, 294),
                new Point(147, 281), new Point(264, 429), new Point(91, 479),
                new Point(438, 507), new Point(570, 356), new Point(727, 455)
            });
            _maskLocs = new List<Point>(new[]
            {
                new Point(121, 113), new Point(271, 176), new Point(458, 90),
                new Point(572, 190), new Point(705, 128), new Point(389, 303),
                new Point(133, 282), new Point(258, 444), new Point(92, 493),
                new Point(417, 502), new Point(556, 371), new Point(685, 469)
            });
            _maskRegPoints = new List<Point>(new[]
            {
                new Point(108, 90), new Point(102, 103), new Point(129, 90),
                new Point(115, 95), new Point(95, 101), new Point(106, 107),
                new Point(118, 79), new Point(103, 102), new Point(92, 88),
                new Point(107, 98), new Point(105, 100), new Point(114, 113)
            });
            _facingRight = new[] { true, true, false, false, false, true, true, true, true, false, false, false };
            _butterflyTypes = new[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 3, 5, 6 };
            // Shuffled once per game, so butterfly order is stable across rounds.
            _butterflyTypes.Shuffle(RandomFactory); // only shuffle once
        }

        private void PlaceLetters()
        {
            // Sprites and press handlers are created only on the first call; later calls reuse
            // them, so each hotspot has exactly one handler.
            if (_lettersText == null)
            {
                _lettersText = new List<IText>();
                for (var i = 0; i < 12; ++i)
                {
                    _lettersText.Add(InitializeText());
                    _lettersText[i].FontSize = 50.0;
                    _lettersText[i].SetText(ConvertPseudoLetter(_clickableLetters[i]).ToString());
                    _lettersText[i].Vars["Letter"] = _clickableLetters[i];
                    _lettersText[i].Vars["Index"] = i;
                    _lettersText[i].ZIndex = _lettersBaseLayer;
                    _lettersText[i].Disable();

                    // Loads mask1 to mask12, one per leaf slot.
                    _leafLetterHotSpots[i] = InitializeGraphic("mask" + (i + 1), null, true);
                    _leafLetterHotSpots[i].Vars["Letter"] = _clickableLetters[i];
                    _leafLetterHotSpots[i].Vars["Index"] = i;
                    _leafLetterHotSpots[i].Vars["LetterSprite"] = _lettersText[i];
                    _leafLetterHotSpots[i].ZIndex = _maskBaseLayer;
                    _leafLetterHotSpots[i].Visible = true;
                    // The registration point is subtracted from the slot point; for slot 0 the
                    // mask lands at (121 - 108, 113 - 90) = (13, 23).
                    _leafLetterHotSpots[i].Location = new Point(_maskLocs[i].X - _maskRegPoints[i].X,
                                                                _maskLocs[i].Y - _maskRegPoints[i].Y);
                    // The masks are transparent but enabled, so they catch presses over the
                    // letters, whose text sprites are disabled.
                    _leafLetterHotSpots[i].Opacity = 0.0;
                    _leafLetterHotSpots[i].Enable();
                    _leafLetterHotSpots[i].Pressed += delegate(object s, PressEventArgs e)
                    {
                        var g = (IGraphic) s;
                        // Each leaf is disabled after one press, so it cannot be counted twice in
                        // a round.
                        g.Disable();
                        var g2 = s as ISprite;
                        var t = (IText) g2.Vars["LetterSprite"];
                        // _correctLetter is read when the press happens, so this one handler stays
                        // valid as the target letter changes from round to round.
                        if ((string) t.Vars["Letter"] == _correctLetter)
                        {
                            _worms[(int) t.Vars["Index"]].Visible = false;
                            t.Visible = false;

                            // The butterfly comes out at the letter's position, in the same slot,
                            // and takes that slot's facing.
                            PlaceButterfly(_butterflyType, (int) t.Vars["Index"],
                                new Point(t.Location.X, t.Location.Y));
                            if (++_butterflyType > _butterflyTypes.Count() - 1) _butterflyType = 0;

                            StateManager.GoToState(CORRECT_CLICK_STATE);
                        }
                        else
                        {
                            // A wrong leaf is shaded by raising its mask to 30% opacity, and its
                            // letter is shown as disabled.
                            g.Opacity = 0.3;
                            t.Disable(true);
                            _clickedLetter = (string) t.Vars["Letter"];
                            StateManager.GoToState(INCORRECT_CLICK_STATE);
                        }
                    };
                }
            }
            else
            {
                // setup sprite hotspots again
                for (var i = 0; i < 12; ++i)
                {
                    // Only text and the Letter var change on reuse; positions and handlers stay as
                    // first set.
                    _lettersText[i].SetText(ConvertPseudoLetter(_clickableLetters[i]).ToString());
                    _lettersText[i].Vars["Letter"] = _clickableLetters[i];
                    _lettersText[i].Enable(true);
                    _lettersText[i].Visible = true;
                    _lettersText[i].Disable();
                    _leafLetterHotSpots[i].Enable();
                    _leafLetterHotSpots[i].Opacity = 0.0;
                }
            }
        }

        private char GetRandomUpperCaseCharacter()
        {
            // Draws an index into the 26-entry table from RandomFactory.
            return _upperCaseLetters[RandomFactory.Next(26)];
        }

        private char ConvertPseudoLetter(string letter)
        {
            // Strings with "low" carry the capital at index 3 and map it to lowercase: "lowD"
            // gives 97 + (68 - 65) = 100, which is 'd'; any other string yields its first
            // character.
            if (letter.Contains("low")) return (char) (97 + ((short) letter[3] - 65));
            else return letter[0];
        }

        private void SetupScene()
        {
            // Worms are created once and then only re-shown, since correct clicks hid some of
            // them.
            if (_worms == null)
            {
                _worms = new List<IGraphic>();
                for (var i = 0; i < 12; ++i)
                {
                    _worms.Add(InitializeGraphic("worm" + (i + 1)));
                    _worms[i].Location = _wormLocs[i];
                    _worms[i].ZIndex = _wormsBaseLayer;
                    _worms[i].Visible = true;
                }
            }
            else
            {
                for (var i = 0; i < 12; ++i) _worms[i].Visible = true;
            }

            // set correct/incorrect letters
            _correctLetter = _correctLetters[_correctLetterPos];

            var badLetter1 = _correctLetter;
            var badLetter2 = _correctLetter;
            // Redraws until it differs from the target; the prefix keeps it in the same case, for
            // example "lowQ" against "lowD".
            while (badLetter1 == _correctLetter)
            {
                badLetter1 = _letterPrefix + GetRandomUpperCaseCharacter();
            }
            // The second distractor must differ from both the target and the first distractor, so
            // the two audio names stay unique.
            while (badLetter2 == _correctLetter || badLetter2 == badLetter1)
            {
                badLetter2 = _letterPrefix + GetRandomUpperCaseCharacter();
            }
            _incorrectLetters[0] = badLetter1;
            _incorrectLetters[1] = badLetter2;

            // setup possible letter choices w/ 4 correct: randomly rearrange some characters
            var letterChoices = new string[12];
            for (var i = 0; i < 12; ++i) //fill with mixed characters
            {
                if (i < 4) letterChoices[i] = _correctLetter;
                else if (i < 8) letterChoices[i] = badLetter1;
                else letterChoices[i] = badLetter2;
            }
            // Sorting by a random key drawn for each element mixes the four correct letters with
            // four copies of each distractor.
            _clickableLetters = letterChoices.OrderBy(x => RandomFactory.Next(letterChoices.Length)).ToArray();

            PlaceLetters();
        }

        private void PlaceButterfly(int butterflyType, int wormNum, Point wormLoc)
        {
            var butterfly = _butterflys[butterflyType];
            butterfly.Visible = true;
            // Offsets the butterfly by (-100, -97) from the given point so the animation sits over
            // that spot.
            butterfly.Location = new Point(wormLoc.X - 100, wormLoc.Y - 97);
            butterfly.Play(true);
            butterfly.Resume();

            // Butterflies in slots marked false in _facingRight are flipped horizontally.
            if (!_facingRight[wormNum]) butterfly.FlipHorizontally();
        }

        private WaitEvent CreateExitAnimation(IAnimation butterfly)
        {
            butterfly.Visible = true;
            butterfly.Play(true);
            // Unflipped butterflies leave to the right at x 820, flipped ones to the left at x
            // -200, rising 100 but not above -100.
            var endPos = new Point((!butterfly.IsFlippedHorizontally ? 820 : -200),
                                   Math.Max(-100, butterfly.Location.Y - 100));

            // The duration string is "00:00:04." plus a draw from 10 to 49; a draw of 37 gives
            // 4.37 seconds, or 4370 ms.
            butterfly.MoveTo(endPos, Convert.ToSingle(TimeSpan.Parse("00:00:04." + RandomFactory.Next(10, 50).ToString()).TotalMilliseconds), ValneRex.Enum.EaseType.Linear);
            return new TimerWaitEvent(_timerFactory, 3000);
        }

        private void _ScoreActivity()
        {
            var scores = new Dictionary<string, bool>();
            var percentageScores = new Dictionary<string, short[]>();

            // Dictionary.Add throws on a repeated key; the _lastScoredQuestion guard puts each
            // letter in only one of the two lists.
            for (var i = 0; i < _mastered.Count(); ++i)
            {
                scores.Add(_mastered[i], true);
            }

            for (var i = 0; i < _unmastered.Count(); ++i)
            {
                scores.Add(_unmastered[i], false);
            }

            // Stores mastered count over total letters, for example 5 of 6.
            percentageScores.Add("Summary_RecognizeLetters", new[] { Convert.ToInt16(_mastered.Count()), Convert.ToInt16(_correctLetters.Count()) });

            SetMasteryScoresData(scores);
            SetPercentageScoresData(percentageScores);
        }

        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            // The exit button is highlighted only while audio named "letsgo" is playing.
            if (e.AudioRecord.Name == "letsgo")
                NavBar.Unhighlight(ValneRex.Enum.NavBarButton.ExitActivity);
        }

        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            if (e.AudioRecord.Name == "letsgo")
                NavBar.Highlight(ValneRex.Enum.NavBarButton.ExitActivity);
        }

    }
}
