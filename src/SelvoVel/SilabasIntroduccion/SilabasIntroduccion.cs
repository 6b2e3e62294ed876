/*
 * Runs a Spanish syllable lesson as a sequence of states. First the player drags the scattered
 * letters of a target word into their slots. Then the player presses vowels to swap the word's
 * vowel and hears the resulting syllables. Next the player drags the vowels, in shuffled order,
 * onto a drag box to match spoken syllables. Last, five review syllables light up in time with a
 * cue-pointed audio. Each [State] method is a switch over StateManager.Interaction: each case runs
 * one step, and WaitFor holds the next step until the awaited playback, move or delay ends. Press
 * handlers and counters in shared fields decide when GoToState moves the flow on, and the DataSet
 * number selects the screen layout.
 */
namespace SelvoVel.SilabasIntroduccion
{
    using Common;
    using Common.DynamicDataPOCOs;
    using Extensions;
    using Interface.Attributes;
    using Interface.Enum;
    using Interface.Event;
    using Interface.Manager;
    using Interface.Media;
    using Interface.Primitives;
    using Interface.Sprites;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    [ActivityVisibility(ReleaseLevel.Beta)]
    [ProductFeature(Product.Espanol)]
    public class SilabasIntroduccion : Activity
    {
        /// <summary>
        /// These numbers are the values the [State] attributes match and GoToState receives. The
        /// flow runs 1, 2 and 3, then 4 once per vowel press, then 5, then 6 once per correct drop,
        /// and ends at 7.
        /// </summary>
        protected const int IntroState = 1;
        protected const int PlaceLettersState = 2;
        protected const int ChangeVowelState = 3;
        protected const int LetterAnimationState = 4;
        protected const int ClickOnEachSyllableState = 5;
        protected const int CorrectSyllableDragged = 6;
        protected const int HighlightEachSyllableState = 7;

        /// <summary>
        /// Holds the dataset's target word, letter positions and rotations, grayed-out vowel and
        /// review syllables. It is read once in the constructor and used by every state.
        /// </summary>
        private readonly SilabasIntroduccionDatasetData _data;
        private IVideo _video;
        private IVideo _splash;
        private IAudio _incorrectSfx;
        private IAudio _correctSfx;
        private IAudio _swishSfx;
        private IAudio _slideSfx;
        private IAudio _popSfx;
        private IAudio _instruct1;
        private IAudio _instruct1b;
        private IAudio _instruct2;
        private IAudio _instruct3;
        private IAudio _instruct4;
        private IAudio _instruct5;
        private IAudio _instruct6;
        private IAudio _instruct7;
        private IAudio _instruct8;
        private IAudio _instruct9;
        private IAudio _instruct10;
        private IAudio _instruct11;
        private IAudio _instruct12;
        private IAudio _mainWordAudio;
        private IAudio _reviewSyllablesAudio;
        private IAudio _mainVowelAudio;
        /// <summary>
        /// _vowelList maps each vowel other than the grayed-out one to its sound and is filled in
        /// ChangeVowel_State. _syllableList maps each review syllable's text to its audio and is
        /// filled in InitializeInstructAudios.
        /// </summary>
        private readonly Dictionary<string, IAudio> _vowelList;
        private readonly Dictionary<string, IAudio> _syllableList;
        private IGraphic _background1;
        private IGraphic _border;
        private IGraphic _puzzle;
        private IGraphic _dragbox;
        private IGraphic _vowels;
        private IGraphic _background2;
        private IGraphic _splashBg;
        private IGraphic _dragBoxHi;
        /// <summary>
        /// _lettersUpRight holds one draggable sprite per character of the target word, in word
        /// order. _letterColliders holds a second, invisible sprite per character that serves as
        /// its drop slot. Both lists share indexes with _letters and with the dataset's location
        /// lists.
        /// </summary>
        private readonly List<IGraphic> _lettersUpRight;
        private readonly List<IGraphic> _letterColliders;
        /// <summary>
        /// _vowelsHiList holds the five vowel sprites in the order _vowelLetterList had when they
        /// were built. _reviewSyllables holds the five review images.
        /// </summary>
        private readonly List<IGraphic> _vowelsHiList;
        private readonly List<IGraphic> _reviewSyllables;
        /// <summary>
        /// _selectedLetter is the vowel most recently pressed or dropped. _previousLetter is the
        /// vowel it replaces in the word during the swap animation.
        /// </summary>
        private IGraphic _selectedLetter;
        private IGraphic _previousLetter;
        private IGraphic _comboLetters;
        private IAnimation _outAnimation;
        private IAnimation _inAnimation;
        /// <summary>
        /// These count, in order: letters dropped so far, vowels handled (the meaning changes
        /// between sections), cue points reached in the review audio, and wrong drops for the
        /// current target vowel.
        /// </summary>
        private int _numberOfLettersPlacedInPuzzle;
        private int _numberOfVowelsPlaced;
        private int _numberOfSyllablesSaid;
        private int _timesIncorrect;
        /// <summary>
        /// _isInLastSection switches off press-to-swap once the drag section starts.
        /// _lettersNeedToBeSwitched records that a repeated letter landed in the other slot holding
        /// the same letter.
        /// </summary>
        private bool _isInLastSection;
        private bool _lettersNeedToBeSwitched;

        /// <summary>
        /// Both hold the final character of a vowel's media name, which is the vowel itself. _last
        /// is the outgoing vowel and _last2 the incoming one, and they choose the letter_off_ and
        /// letter_on_ animations and the sounds.
        /// </summary>
        private char _last;
        private char _last2;
        private readonly List<string> _letters = new List<string>();
        /// <summary>
        /// Fixed a, e, i, o, u order. Index i matches _vowelsHiList and _vowelLocations only until
        /// the shuffle in ClickOnEachSyllable_State.
        /// </summary>
        private readonly List<string> _vowelLetterList = new List<string>
                                                             {
                                                                 "a",
                                                                 "e",
                                                                 "i",
                                                                 "o",
                                                                 "u"
                                                             };

        /// <summary>
        /// Default positions, used unless the dataset is between 13 and 20. _animationLocation is
        /// where the swap animations play, and _vowelChosenLocation is the vowel's spot in the
        /// word. _vowelWithDragBoxLocation is where a vowel dropped on the drag box is set. The "i"
        /// location is used when the word's first letter or the incoming vowel is "i".
        /// </summary>
        private Point _animationLocation = new Point(275, 57);
        private Point _vowelChosenLocation = new Point(351, 240);
        private Point _vowelWithDragBoxLocation = new Point(415, 240);
        private Point _specialCaseVowelISpinLocation = new Point(400, 240);
        private Point _dragBoxLocation = new Point(270, 60);
        private Point _dragBoxHiLocation = new Point(252, 42);

        /// <summary>
        /// Top-left corners of the five tray slots, in a, e, i, o, u order. The third slot, for
        /// "i", sits higher than the others.
        /// </summary>
        private readonly List<Point> _vowelLocations = new List<Point>
                                                  {
                                                      new Point(80, 349),
                                                      new Point(238, 349),
                                                      new Point(385, 311),
                                                      new Point(460, 349),
                                                      new Point(615, 350)
                                                  };

        /// <summary>
        /// Loads the dataset data and creates the empty collections. All media is loaded later,
        /// inside the states.
        /// </summary>
        public SilabasIntroduccion(ActivityDependencies dependencies)
            : base(dependencies)
        {
            // The same DataSet number that selects the data also selects the layout here and in
            // several states.
            _data = new SilabasIntroduccionDataProvider(DynamicDataProvider).GetDatasetData(DataSet);

            _lettersUpRight = new List<IGraphic>();
            _letterColliders = new List<IGraphic>();
            _vowelsHiList = new List<IGraphic>();
            _reviewSyllables = new List<IGraphic>();
            _vowelList = new Dictionary<string, IAudio>();
            _syllableList = new Dictionary<string, IAudio>();

            // Datasets 13 to 20 use a different screen layout. Every stored position is replaced
            // here, and datasets 17 to 20 shift these again in ChangeVowel_State.
            if (DataSet >= 13 && DataSet <= 20)
            {
                _animationLocation = new Point(412, 54);
                _vowelChosenLocation = new Point(490, 237);
                _vowelWithDragBoxLocation = new Point(432, 237);
                _specialCaseVowelISpinLocation = new Point(457, 235);
                _dragBoxLocation = new Point(425, 55);
                _dragBoxHiLocation = new Point(407, 39);

                _vowelLocations = new List<Point>
                                      {
                                          new Point(85, 341),
                                          new Point(240, 341),
                                          new Point(383, 306),
                                          new Point(461, 342),
                                          new Point(618, 340)
                                      };
            }
        }

        /// <summary>
        /// The protected test_ properties return the live collections and values. A derived class
        /// can read or change their contents but cannot replace the fields.
        /// </summary>
        protected List<IGraphic> test_lettersUpRight
        {
            get { return _lettersUpRight; }
        }
        protected List<IGraphic> test_letterColliders
        {
            get { return _letterColliders; }
        }

        protected List<IGraphic> test_vowelsHiList
        {
            get { return _vowelsHiList; }
        }

        protected Dictionary<string, IAudio> test_syllableList
        {
            get { return _syllableList; }
        }

        protected List<string> test_vowelLetterList
        {
            get { return _vowelLetterList; }
        }

        /// <summary>
        /// Returns the counter as it stands. It counts vowel presses in the swap section and holds
        /// the shuffled target index in the drag section.
        /// </summary>
        protected int test_numberOfVowelsPlaced
        {
            get { return _numberOfVowelsPlaced; }
        }

        protected IGraphic test_dragbox
        {
            get { return _dragbox; }
        }

        /// <summary>
        /// Plays the splash video over its background, then the intro video. While the video plays
        /// it loads the puzzle screen graphics, and case 4 places them and hands over to
        /// PlaceLetters_State.
        /// </summary>
        [State(IntroState)]
        public void Intro_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    {
                        // Media is loaded one step before it is shown. The splash and every sound
                        // and instruction are loaded here, so later states can play them directly.
                        _splash = InitializeVideo("splash");
                        _splashBg = InitializeGraphic("splashBg");

                        InitializeInstructAudios();
                        break;
                    }
                case 1:
                    {
                        _splash.Location = Point.Origin;
                        // WaitFor holds the next interaction until the splash has played to its
                        // end.
                        StateManager.WaitFor(_splash.Play());
                        break;
                    }
                case 2:
                    {
                        // The splash is disposed once played. _splashBg stays on screen behind the
                        // intro video and is disposed in PlaceLetters_State.
                        _splash.Dispose();
                        _splashBg.Location = Point.Origin;

                        _video = InitializeVideo("video");
                        break;
                    }
                case 3:
                    {
                        _video.Location = Point.Origin;
                        // The puzzle graphics are loaded while the video plays, so case 4 can
                        // place them without waiting.
                        StateManager.WaitFor(_video.Play());

                        _background1 = InitializeGraphic("background1");
                        _border = InitializeGraphic("border");
                        _puzzle = InitializeGraphic("puzzle");
                        break;
                    }
                case 4:
                    {
                        _background1.Location = Point.Origin;
                        _border.Location = Point.Origin;
                        _puzzle.Location = Point.Origin;

                        // ZIndex 10 keeps the border above graphics on lower layers, such as the
                        // vowels set to 1 and the review screen set to 2.
                        _border.ZIndex = 10;

                        StateManager.GoToState(PlaceLettersState);
                        break;
                    }
                default:
                    {
                        // Once the scripted steps are used up, each further call only repeats the
                        // interaction. The state changes when a handler calls GoToState.
                        StateManager.RepeatInteraction();
                        break;
                    }
            }
        }

        /// <summary>
        /// Builds the letter puzzle from the target word, one draggable letter and one invisible
        /// collider per character, then plays the instructions and opens input. OnPressBegan and
        /// OnPressEnded handle the drags, and the final accepted drop moves on to
        /// ChangeVowel_State.
        /// </summary>
        [State(PlaceLettersState)]
        public void PlaceLetters_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    {
                        // Each character becomes one entry, so a four-letter word gives four
                        // letters, four colliders and four sets of sprites.
                        foreach (char c in _data.TargetWord)
                        {
                            _letters.Add(c.ToString());
                        }

                        for (var i = 0; i < _letters.Count; i++)
                        {
                            // The name joins the index and the letter: for example, index 2 and
                            // letter "s" give "letterNormal_2s". The collider and the draggable
                            // letter load the same name, which OnPressEnded uses to recognise a
                            // letter's own slot. The handlers read the letter back as the last
                            // character of MediaName.
                            _letterColliders.Add(InitializeGraphic(string.Concat("letterNormal_", i, _letters[i])));
                            var letter = InitializeGraphic(string.Concat("letterNormal_", i, _letters[i]));
                            // The highlight and gray variants are attached to the letter; Gray is
                            // called on it once a drop is accepted.
                            letter.HighlightSprite = InitializeGraphic(string.Concat("letterNormalHi_", i, _letters[i]));
                            letter.GraySprite = InitializeGraphic(string.Concat("letter_", i, _letters[i]));
                            _lettersUpRight.Add(letter);
                        }

                        break;
                    }
                case 1:
                    {
                        for (var i = 0; i < _lettersUpRight.Count; i++)
                        {
                            // Colliders are invisible drop targets at the slot positions. Letters
                            // start at their scattered positions with no rotation, and
                            // OnPressBegan tilts them only while dragged.
                            _letterColliders[i].Opacity = 0;
                            _letterColliders[i].Location = _data.LetterColliderLocations[i];

                            _lettersUpRight[i].Visible = true;
                            _lettersUpRight[i].Location = _data.LetterLocationsRotated[i];
                            // The drag handlers are attached once here and stay attached for the
                            // rest of the activity.
                            _lettersUpRight[i].Enable();

                            _lettersUpRight[i].Rotation = 0;
                            _lettersUpRight[i].HighlightSprite.Rotation = 0;
                            _lettersUpRight[i].Dragging.IsEnabled = true;
                            _lettersUpRight[i].PressBegan += OnPressBegan;
                            _lettersUpRight[i].PressEnded += OnPressEnded;
                        }

                        break;
                    }
                case 2:
                    {
                        // The video and splash background are disposed only now, after the
                        // previous steps have set up the puzzle screen.
                        _video.Dispose();
                        _splashBg.Dispose();
                        // When _instruct1b starts, AudioManager_AudioStarted makes the letters
                        // flash.
                        StateManager.WaitFor(AudioManager.PlayInstruction(new AudioSequence(_instruct1, _instruct1b)));
                        break;
                    }
                case 3:
                    {
                        // Input opens only after case 2 has waited for both instructions to
                        // finish.
                        AudioManager.SetLastInstruction(_instruct1b);
                        EnableUserInput(15000);
                        break;
                    }
                default:
                    {
                        StateManager.RepeatInteraction();
                        break;
                    }
            }
        }

        /// <summary>
        /// After the puzzle is done, lays out the word for the vowel exercise by dataset group. It
        /// loads the five vowel sprites and their sounds, puts the word's own vowel in the word
        /// slot and the other four in the tray, then plays the prompts and opens input. Pressing a
        /// tray vowel leads to LetterAnimation_State through OnPressed.
        /// </summary>
        [State(ChangeVowelState)]
        public void ChangeVowel_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    {
                        // After a swapped drop, each letter is snapped to the collider that shares
                        // its full media name. Each letter then sits in its own slot before the
                        // colliders are disposed in the next interaction.
                        if (_lettersNeedToBeSwitched)
                        {
                            foreach (var letter in _lettersUpRight)
                            {
                                var l = letter;
                                foreach (var collider in _letterColliders)
                                {
                                    var c = collider;
                                    if (l.MediaName == c.MediaName)
                                    {
                                        l.Location = c.Location;
                                    }
                                }
                            }

                        }

                        // A 250 ms pause lets the last drop settle before the colliders go.
                        StateManager.WaitFor(Delay(250));
                        break;
                    }
                case 1:
                    {
                        DisableUserInput(true);

                        // Every letter is placed by now, so the drop slots are disposed with the
                        // puzzle image.
                        foreach (var letter in _letterColliders)
                        {
                            letter.Dispose();
                        }

                        _puzzle.Dispose();

                        _vowels = InitializeGraphic("vowels");
                        // The grayed-out vowel is the vowel already in the word; its text also
                        // names its audio, which the prompt in case 3 speaks.
                        _mainVowelAudio = InitializeAudio(_data.GrayedOutVowel,
                            AudioType.Instruction, AudioRequirement.Optional);

                        // The five sprites are built in _vowelLetterList order, so index i in
                        // _vowelsHiList is vowel i until the later shuffle.
                        for (var i = 0; i < 5; i++)
                        {
                            var hiBg = InitializeGraphic(string.Concat("letterHighlight_", _vowelLetterList[i]));
                            hiBg.HighlightSprite = InitializeGraphic(string.Concat("letter_", _vowelLetterList[i]));
                            _vowelsHiList.Add(hiBg);
                        }

                        // WaitFor only holds the next interaction, so the vowel sounds below still
                        // load in this same step while the word is spoken.
                        StateManager.WaitFor(AudioManager.Play(_mainWordAudio));

                        // LetterAnimation_State looks up the pressed vowel in this dictionary, so
                        // only the four pressable vowels are expected as keys.
                        foreach (var vowel in _vowelLetterList)
                        {
                            if (vowel != _data.GrayedOutVowel)
                            {
                                _vowelList.Add(vowel, InitializeAudio(string.Concat("sound_", vowel),
                                    AudioType.Instruction, AudioRequirement.Optional));
                            }
                        }

                        break;
                    }
                case 2:
                    {
                        // The slide sound starts without being waited on and plays alongside the
                        // moves.
                        AudioManager.Play(_slideSfx);

                        // Datasets 1 to 4 keep the first two letters and slide letters 2 and 3 off
                        // screen to X 825. A word that starts with "i" places its first letter
                        // further right, at X 378 instead of 290.
                        if (DataSet >= 1 && DataSet <= 4)
                        {
                            // The last character of the first letter's media name is that letter.
                            // It is compared with "i" because "i" uses its own spacing.
                            var letter = _lettersUpRight[0].MediaName[_lettersUpRight[0].MediaName.Length - 1];
                            if (letter.ToString() == "i")
                            {
                                StateManager.WaitFor(_lettersUpRight[0].MoveTo(new Point(378, _lettersUpRight[0].Y), 500, EaseType.Cubic));
                            }
                            else
                            {
                                StateManager.WaitFor(_lettersUpRight[0].MoveTo(new Point(290, _lettersUpRight[0].Y), 500, EaseType.Cubic));
                            }

                            // Each move is passed to WaitFor, so the next interaction waits for
                            // all of them.
                            StateManager.WaitFor(_lettersUpRight[1].MoveTo(new Point(430, _lettersUpRight[1].Y), 500, EaseType.Cubic));
                            // Indexes 2 and 3 assume the target word has at least four letters in
                            // these datasets.
                            StateManager.WaitFor(_lettersUpRight[2].MoveTo(new Point(825, _lettersUpRight[2].Y), 500, EaseType.Cubic));
                            StateManager.WaitFor(_lettersUpRight[3].MoveTo(new Point(825, _lettersUpRight[3].Y), 500, EaseType.Cubic));
                        }

                        if (DataSet >= 13 && DataSet <= 16)
                        {
                            // The gray sprite's natural width serves as the first letter's width
                            // when computing its new X.
                            var previousWidth = _lettersUpRight[0].GraySprite.NaturalWidth;
                            // The first letter is placed to end 15 pixels left of the second
                            // letter at X 374. For example, a 60-pixel-wide letter lands at X 374
                            // - 60 - 15 = 299.
                            var shiftLocation = 374 - previousWidth - 15;

                            StateManager.WaitFor(_lettersUpRight[0].MoveTo(new Point(shiftLocation,
                                _lettersUpRight[0].Y + 21), 500, EaseType.Cubic));

                            // The extra 2 pixels set the second letter 2 pixels lower than its
                            // neighbours, which move down by 21.
                            StateManager.WaitFor(_lettersUpRight[1].MoveTo(new Point(374, _lettersUpRight[1].Y + 21 + 2), 500, EaseType.Cubic));
                            StateManager.WaitFor(_lettersUpRight[2].MoveTo(new Point(440, _lettersUpRight[2].Y + 21), 500, EaseType.Cubic));

                            // Every letter from index 3 onward slides off to X 825.
                            for (var i = 3; i < _lettersUpRight.Count; i++)
                            {
                                StateManager.WaitFor(_lettersUpRight[i].MoveTo(new Point(825, _lettersUpRight[i].Y), 500, EaseType.Cubic));
                            }
                        }

                        // These datasets keep the last three letters, move them into view, and
                        // slide the earlier letters off to the left. Dataset 19 also hides the
                        // third letter.
                        if (DataSet >= 17 && DataSet <= 20)
                        {
                            // For datasets 17 to 20 the positions set in the constructor are
                            // replaced again here. The swap animations, drag box and vowel
                            // placements that follow read these new values.
                            _animationLocation = new Point(403, 52);
                            _vowelChosenLocation = new Point(477, 236);
                            _vowelWithDragBoxLocation = new Point(424, 240);
                            _dragBoxLocation = new Point(423, 60);
                            _dragBoxHiLocation = new Point(405, 42);
                            _specialCaseVowelISpinLocation = new Point(450, 236);

                            // The first two letters slide off to X -425.
                            StateManager.WaitFor(_lettersUpRight[0].MoveTo(new Point(-425, _lettersUpRight[0].Y), 500, EaseType.Cubic));
                            StateManager.WaitFor(_lettersUpRight[1].MoveTo(new Point(-425, _lettersUpRight[1].Y), 500, EaseType.Cubic));

                            if (DataSet == 19)
                            {
                                StateManager.WaitFor(_lettersUpRight[2].MoveTo(new Point(-425, _lettersUpRight[2].Y), 500, EaseType.Cubic));
                            }

                            var previousWidth =
                                _lettersUpRight[_lettersUpRight.Count - 3].GraySprite.
                                NaturalWidth;
                            // This mirrors the 13 to 16 layout using the third-from-last letter.
                            // For example, a 50-pixel-wide letter lands at X 346 - 50 - 15 = 281.
                            var shiftLocation = 346 - previousWidth - 15;

                            StateManager.WaitFor(_lettersUpRight[_lettersUpRight.Count - 3].
                                                 MoveTo(
                                                     new Point(shiftLocation,
                                                               _lettersUpRight[_lettersUpRight.Count - 3].Y + 21), 500,
                                                     EaseType.Cubic));

                            StateManager.WaitFor(_lettersUpRight[_lettersUpRight.Count - 2].
                                                 MoveTo(
                                                     new Point(346, _lettersUpRight[_lettersUpRight.Count - 2].Y + 21),
                                                     500, EaseType.Cubic));

                            StateManager.WaitFor(_lettersUpRight[_lettersUpRight.Count - 1].
                                                 MoveTo(
                                                     new Point(420, _lettersUpRight[_lettersUpRight.Count - 1].Y + 21),
                                                     500, EaseType.Cubic));
                        }

                        break;
                    }
                case 3:
                    {
                        for (var i = 0; i < _vowelsHiList.Count; i++)
                        {
                            // The vowel already in the word gets its highlighted copy placed over
                            // it, and the word's own letter sprite is disposed, so the copy stands
                            // in for it. Which letter is removed depends on the dataset group.
                            if (_vowelLetterList[i] == _data.GrayedOutVowel)
                            {
                                // This is the same first-letter "i" test as in case 2, and it
                                // picks the special position for the word's vowel.
                                if (_lettersUpRight[0].MediaName[_lettersUpRight[0].MediaName.Length - 1].
                                        ToString() == "i")
                                {
                                    _vowelsHiList[i].Location = _specialCaseVowelISpinLocation;
                                }
                                else
                                {
                                    _vowelsHiList[i].Location = _vowelChosenLocation;
                                }

                                _vowelsHiList[i].Visible = true;
                                // The reg point is bottom-centre, so the Location values given
                                // above mean the vowel's bottom-centre point.
                                _vowelsHiList[i].RegPoint = new Point(_vowelsHiList[i].Width / 2,
                                                                      _vowelsHiList[i].Height);

                                // The disposed sprite is the word's vowel in each group: the first
                                // letter for datasets 1 to 4, the third for 13 to 16 and the last
                                // for 17 to 20.
                                if (DataSet >= 1 && DataSet <= 4)
                                {
                                    _lettersUpRight[0].Visible = false;
                                    _lettersUpRight[0].Dispose();
                                }

                                if (DataSet >= 13 && DataSet <= 16)
                                {
                                    _lettersUpRight[2].Visible = false;
                                    _lettersUpRight[2].Dispose();
                                }

                                if (DataSet >= 17 && DataSet <= 20)
                                {
                                    _lettersUpRight[_lettersUpRight.Count - 1].Visible = false;
                                    _lettersUpRight[_lettersUpRight.Count - 1].Dispose();
                                }
                            }
                            else
                            {
                                // Offsetting by half the width and by the full height keeps the
                                // tray slot's top-left corner at the _vowelLocations point,
                                // because the reg point is bottom-centre.
                                _vowelsHiList[i].Location = new Point(_vowelLocations[i].X + _vowelsHiList[i].Width / 2, _vowelLocations[i].Y + _vowelsHiList[i].Height);
                                _vowelsHiList[i].RegPoint = new Point(_vowelsHiList[i].Width / 2, _vowelsHiList[i].Height);
                                // Tray vowels start transparent and fade in during case 4. The
                                // word's own vowel is not enabled here.
                                _vowelsHiList[i].Opacity = 0;
                                _vowelsHiList[i].Enable();
                            }

                            // All five vowels share ZIndex 1, below the review screen's 2 and the
                            // border's 10.
                            _vowelsHiList[i].ZIndex = 1;

                            // OnPressed is attached to all five vowels. It ignores every press
                            // once _isInLastSection is set in the drag section.
                            _vowelsHiList[i].Pressed += OnPressed;
                        }

                        _vowels.Location = Point.Origin;
                        // The vowel panel starts transparent and fades in next to the vowels in
                        // case 4.
                        _vowels.Opacity = 0;

                        // The prompt speaks the word's current vowel between two instructions.
                        StateManager.WaitFor(AudioManager.Play(new AudioSequence(_instruct2, _mainVowelAudio, _instruct3)));
                        break;
                    }
                case 4:
                    {
                        foreach (var vowel in _vowelsHiList)
                        {
                            var v = vowel;
                            // Each vowel's fade is waited on. The panel's fade below is not, so it
                            // runs alongside them.
                            StateManager.WaitFor(v.FadeIn(500));
                        }

                        _vowels.FadeIn(500);
                        // When _instruct4 starts, the tray vowels flash until it stops.
                        StateManager.WaitFor(AudioManager.PlayInstruction(_instruct4));
                        break;
                    }
                case 5:
                    {
                        // Input opens. A press on a tray vowel runs OnPressed, which records the
                        // vowel and starts the animation state.
                        EnableUserInput(15000);
                        break;
                    }
                default:
                    {
                        StateManager.RepeatInteraction();
                        break;
                    }
            }
        }

        /// <summary>
        /// Swaps the vowel in the word for the pressed one. It reads both vowels from their media
        /// names and plays an out animation for the old vowel and an in animation for the new. It
        /// then places the new vowel in the word slot, plays its sound and every syllable that
        /// contains it, and reopens input for another press or moves on after the fourth press.
        /// </summary>
        [State(LetterAnimationState)]
        public void LetterAnimation_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    {
                        // Stops any prompt still playing from the previous round before the swap
                        // begins.
                        AudioManager.InterruptAllAudio();
                        DisableUserInput(true);
                        // The pressed vowel is hidden while the animations stand in for it.
                        _selectedLetter.Visible = false;
                        var previousLetter = _previousLetter.MediaName;
                        // For example, a media name of "letterHighlight_e" gives 'e'. The vowel
                        // sprites built in ChangeVowel_State all end in their vowel.
                        _last = previousLetter[previousLetter.Length - 1];

                        var selectedLetter = _selectedLetter.MediaName;
                        _last2 = selectedLetter[selectedLetter.Length - 1];

                        // The names pair a direction with a vowel, for example "letter_on_o" for
                        // the incoming vowel and "letter_off_a" for the outgoing one.
                        _inAnimation = InitializeAnimation(string.Concat("letter_on_",
                                                                         _last2.ToString()));
                        _outAnimation =
                            InitializeAnimation(string.Concat("letter_off_", _last.ToString()));
                        break;
                    }
                case 1:
                    {
                        // An outgoing "i" sits at the special spin location, so it is first moved
                        // back to _vowelChosenLocation before it is hidden.
                        if (_last.ToString() == "i")
                        {
                            StateManager.WaitFor(_previousLetter
                                                 .MoveTo(_vowelChosenLocation, 500,
                                                         EaseType.Cubic));
                        }

                        break;
                    }
                case 2:
                    {
                        // The old vowel is hidden, and the out animation draws in its place at
                        // _animationLocation.
                        _previousLetter.Visible = false;
                        _outAnimation.Location = _animationLocation;
                        _outAnimation.Play();
                        // The handler disposes the animation once it completes. It is attached
                        // after Play, so it relies on Completed being raised after this call.
                        _outAnimation.Completed += OnCompleted;

                        // The swish is timed to play 958 ms into the out animation, while the in
                        // animation waits for this delay.
                        StateManager.WaitFor(Delay(958));
                        AudioManager.Play(_swishSfx);
                        break;
                    }
                case 3:
                    {
                        // The in animation starts only after the 958 ms delay of case 2 and plays
                        // at the same location as the out animation.
                        _inAnimation.Location = _animationLocation;
                        StateManager.WaitFor(_inAnimation.Play());
                        _inAnimation.Completed += OnCompleted;
                        break;
                    }
                case 4:
                    {
                        _selectedLetter.Visible = true;
                        _selectedLetter.Location = _vowelChosenLocation;
                        // The old vowel is moved far off screen instead of being disposed, because
                        // it stays in _vowelsHiList and is reused in ClickOnEachSyllable_State.
                        _previousLetter.Location = new Point(10000, 10000);
                        // The indexer throws KeyNotFoundException unless _last2 is one of the four
                        // vowels loaded into _vowelList.
                        StateManager.WaitFor(AudioManager.Play(_vowelList[_last2.ToString()]));
                        break;
                    }
                case 5:
                    {
                        // An incoming "i" moves to its special location, the same one used when
                        // the word starts with "i".
                        if (_last2.ToString() == "i")
                        {
                            StateManager.WaitFor(_selectedLetter.MoveTo(_specialCaseVowelISpinLocation, 500,
                                                                        EaseType.Cubic));
                        }

                        // This delay is waited on together with any move above, so the step lasts
                        // at least 500 ms.
                        StateManager.WaitFor(Delay(500));
                        break;
                    }
                case 6:
                    {
                        StateManager.WaitFor(Delay(500));
                        break;
                    }
                case 7:
                    {

                        // Every syllable key that contains the new vowel is played, one after
                        // another.
                        foreach (var syllable in _syllableList.Where(syllable => syllable.Key.Contains(_last2)))
                        {
                            StateManager.WaitFor(AudioManager.Play(syllable.Value));
                        }

                        // The new vowel stays lit until case 9 of the next round unlights it, or
                        // until the drag section starts.
                        _selectedLetter.Highlight();
                        break;
                    }
                case 8:
                    {
                        StateManager.WaitFor(Delay(1000));
                        break;
                    }
                case 9:
                    {
                        // _vowelsHiList holds all five vowels, and one starts in the word. So four
                        // presses in OnPressed finish this section: the state moves on when the
                        // counter reaches 4.
                        if (_numberOfVowelsPlaced == _vowelsHiList.Count - 1)
                        {
                            StateManager.GoToState(ClickOnEachSyllableState);
                        }
                        else
                        {
                            _selectedLetter.Unhighlight();

                            // The spoken prompt plays only after the first press. Later rounds
                            // only set it as the last instruction, so it can still be replayed.
                            if (_numberOfVowelsPlaced < 2)
                            {
                                // The prompt starts without being waited on, so input opens while
                                // it plays.
                                AudioManager.PlayInstruction(_instruct5);
                            }

                            AudioManager.SetLastInstruction(_instruct5);
                            EnableUserInput(15000);
                        }

                        break;
                    }
                default:
                    {
                        StateManager.RepeatInteraction();
                        break;
                    }
            }
        }

        [State(ClickOnEachSyllableState)]
        public void ClickOnEachSyllable_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    {
                        DisableUserInput(true);

                        _dragbox = InitializeGraphic("dragbox");
                        _dragBoxHi = InitializeGraphic("dragboxHi");

                        StateManager.WaitFor(Delay(1000));
                        break;
                    }
                case 1:
                    {
                        _isInLastSection = true;
                        // The counter is reused. Here it indexes the shuffled _vowelLetterList as
                        // the vowel currently asked for, and it runs from 0 to 5.
                        _numberOfVowelsPlaced = 0;

                        // The vowel lit at the end of LetterAnimation_State is unlit before the
                        // tray is rebuilt.
                        _selectedLetter.Unhighlight();

                        for (var i = 0; i < _vowelsHiList.Count; i++)
                        {
                            // This reuses the bottom-centre reg point set in ChangeVowel_State.
                            // For example, a 40 by 60 vowel for slot (80, 349) gets Location (100,
                            // 409), and its top-left corner sits at (80, 349). Vowels moved off
                            // screen during the swaps return to the tray this way.
                            _vowelsHiList[i].Location = new Point(_vowelLocations[i].X + _vowelsHiList[i].Width / 2, _vowelLocations[i].Y + _vowelsHiList[i].Height);
                            _vowelsHiList[i].Visible = true;
                            _vowelsHiList[i].Enable();
                            _vowelsHiList[i].Dragging.IsEnabled = true;
                            // The Pressed handler from ChangeVowel_State is still attached, but
                            // OnPressed does nothing now that _isInLastSection is true.
                            _vowelsHiList[i].PressEnded += VowelHiOnPressEnded;
                            _vowelsHiList[i].Opacity = 0;
                            _vowelsHiList[i].FadeIn(500);
                        }

                        _dragbox.Location = _dragBoxLocation;
                        _dragbox.Opacity = 0;
                        // The drag box fades in. Its highlight copy stays hidden until _instruct8
                        // starts blinking it.
                        StateManager.WaitFor(_dragbox.FadeIn(500));

                        _dragBoxHi.Location = _dragBoxHiLocation;
                        _dragBoxHi.Visible = false;

                        break;
                    }
                case 2:
                    {
                        StateManager.WaitFor(AudioManager.Play(_instruct6));
                        // The order is shuffled after the vowels are drawn in fixed order. From
                        // here on, _vowelLetterList no longer lines up by index with _vowelsHiList
                        // or _vowelLocations, so indexed lookups elsewhere match by media-name
                        // suffix instead.
                        _vowelLetterList.Shuffle(RandomFactory);
                        break;
                    }
                case 3:
                    {
                        foreach (var syllable in _syllableList)
                        {
                            var s = syllable;
                            // The counter is 0 here, so the prompt asks for the syllable with the
                            // first vowel of the shuffled order.
                            if (s.Key.Contains(_vowelLetterList[_numberOfVowelsPlaced]))
                            {
                                StateManager.WaitFor(AudioManager.PlayInstruction(new AudioSequence(_instruct7,
                                                                                                    s.Value)));
                            }
                        }

                        break;
                    }
                case 4:
                    {
                        foreach (var syllable in _syllableList)
                        {
                            var s = syllable;
                            if (s.Key.Contains(_vowelLetterList[_numberOfVowelsPlaced]))
                            {
                                // The prompt starts without being waited on, so input opens as
                                // _instruct8 begins and blinks the drag box.
                                AudioManager.PlayInstruction(new AudioSequence(_instruct8, s.Value));
                            }
                        }

                        EnableUserInput(15000);
                        break;
                    }
                default:
                    {
                        StateManager.RepeatInteraction();
                        break;
                    }
            }
        }

        /// <summary>
        /// Handles a correct drop. It re-enables the vowels still unplaced, plays the correct sound
        /// and the finished syllable, and advances the target index. It then prompts for the next
        /// vowel or, after the fifth, goes to the review state.
        /// </summary>
        [State(CorrectSyllableDragged)]
        public void CorrectSyllableDragged_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    {
                        DisableUserInput(true);
                        // After a second miss the target vowel is flashing. It is the vowel just
                        // dropped, so its flashing is stopped here.
                        if (_selectedLetter.IsFlashing)
                        {
                            _selectedLetter.StopFlashing();
                        }

                        for (var i = 0; i < _vowelsHiList.Count; i++)
                        {
                            // The vowel is identified by the last character of its media name,
                            // because after the shuffle the list indexes no longer line up.
                            var state = _vowelsHiList[i].MediaName;
                            var state1 = state[state.Length - 1];

                            // Only vowels not yet used in the shuffled order are re-enabled. This
                            // undoes the Disable calls made after a second miss.
                            for (var j = _numberOfVowelsPlaced; j < _vowelLetterList.Count; j++)
                            {
                                if (state1.ToString() == _vowelLetterList[j])
                                {
                                    _vowelsHiList[i].Enable();
                                }
                            }
                        }

                        StateManager.WaitFor(AudioManager.Play(_correctSfx));
                        break;
                    }
                case 1:
                    {
                        foreach (var syllable in _syllableList)
                        {
                            var s = syllable;
                            // The index has not been incremented yet, so this plays the syllable
                            // just built.
                            if (s.Key.Contains(_vowelLetterList[_numberOfVowelsPlaced]))
                            {
                                StateManager.WaitFor(AudioManager.Play(s.Value));
                            }
                        }

                        // The counter now points at the next target vowel. After the fifth correct
                        // drop it equals 5.
                        _numberOfVowelsPlaced++;

                        // The drag box is hidden while the placed vowel stays lit at its spot.
                        _dragbox.Visible = false;
                        _selectedLetter.Highlight();

                        break;
                    }
                case 2:
                    {
                        StateManager.WaitFor(Delay(500));
                        break;
                    }
                case 3:
                    {
                        // The placed vowel can no longer be dragged.
                        _selectedLetter.Disable();
                        // On the last vowel the drag box stays hidden and the vowel stays lit, so
                        // the review state opens on the finished syllable.
                        if (_numberOfVowelsPlaced != _vowelsHiList.Count)
                        {
                            _dragbox.Visible = true;

                            _selectedLetter.Unhighlight();
                            // Before the last vowel, the placed vowel is hidden, and it stays
                            // hidden at the drag-box spot for the rest of the section.
                            _selectedLetter.Visible = false;
                        }

                        // This check runs after the increment in interaction 1, so the extra
                        // spoken prompt plays only after the first correct drop.
                        if (_numberOfVowelsPlaced < 2)
                        {
                            foreach (var syllable in _syllableList)
                            {
                                var s = syllable;
                                // After the first correct drop the counter is 1, so this names the
                                // second target vowel.
                                if (s.Key.Contains(_vowelLetterList[_numberOfVowelsPlaced]))
                                {
                                    StateManager.WaitFor(
                                        AudioManager.PlayInstruction(
                                            new AudioSequence(_instruct7, s.Value)));
                                }
                            }
                        }

                        break;
                    }
                case 4:
                    {
                        // After five correct drops the counter equals the number of vowels, so the
                        // review state starts.
                        if (_numberOfVowelsPlaced == _vowelsHiList.Count)
                        {
                            _selectedLetter.Visible = true;
                            StateManager.GoToState(HighlightEachSyllableState);
                        }
                        else
                        {
                            // The miss counter restarts for the new target vowel.
                            _timesIncorrect = 0;
                            // From the third vowel on, a shorter prompt is used, and the drag-box
                            // blink tied to _instruct8 does not run.
                            if (_numberOfVowelsPlaced > 1)
                            {
                                foreach (var syllable in _syllableList)
                                {
                                    var s = syllable;
                                    // _instruct9 does not trigger a blink in
                                    // AudioManager_AudioStarted, so the drag box stays still
                                    // during this prompt.
                                    if (s.Key.Contains(_vowelLetterList[_numberOfVowelsPlaced]))
                                    {
                                        AudioManager.PlayInstruction(
                                            new AudioSequence(_instruct9,
                                                              s.Value));
                                    }
                                }
                            }
                            else
                            {
                                foreach (var syllable in _syllableList)
                                {
                                    var s = syllable;
                                    if (s.Key.Contains(_vowelLetterList[_numberOfVowelsPlaced]))
                                    {
                                        AudioManager.PlayInstruction(
                                            new AudioSequence(_instruct8,
                                                              s.Value));
                                    }
                                }
                            }

                            EnableUserInput(15000);
                        }

                        break;
                    }
                default:
                    {
                        StateManager.RepeatInteraction();
                        break;
                    }
            }
        }

        /// <summary>
        /// Builds the review screen: a new background and five syllable images fade in, and the
        /// word's letter sprites are disposed. The review audio then plays, and its cue points
        /// light the syllables one at a time. Afterwards all are unlit, and the LetsGo button is
        /// set to flash.
        /// </summary>
        [State(HighlightEachSyllableState)]
        public void HighlightEachSyllable_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    {
                        DisableUserInput(true);

                        _reviewSyllablesAudio = InitializeAudio("review",
                                                                AudioType.Instruction, AudioRequirement.Optional);
                        // The handler is attached before the review audio plays in case 3, so
                        // every cue point reaches it.
                        _reviewSyllablesAudio.CuePointReached += ReviewSyllablesAudioOnCuePointReached;
                        // _instruct10 is waited on while the images below load in the same step.
                        StateManager.WaitFor(AudioManager.Play(_instruct10));

                        _background2 = InitializeGraphic("background2");

                        // The images are named "review1" to "review5", with highlights "reviewhi1"
                        // to "reviewhi5", and are indexed 0 to 4 in the list.
                        var reviewWord = InitializeGraphic(string.Concat("review", 1));
                        reviewWord.HighlightSprite = InitializeGraphic(string.Concat("reviewhi", 1));
                        _reviewSyllables.Add(reviewWord);

                        reviewWord = InitializeGraphic(string.Concat("review", 2));
                        reviewWord.HighlightSprite = InitializeGraphic(string.Concat("reviewhi", 2));
                        _reviewSyllables.Add(reviewWord);

                        reviewWord = InitializeGraphic(string.Concat("review", 3));
                        reviewWord.HighlightSprite = InitializeGraphic(string.Concat("reviewhi", 3));
                        _reviewSyllables.Add(reviewWord);

                        reviewWord = InitializeGraphic(string.Concat("review", 4));
                        reviewWord.HighlightSprite = InitializeGraphic(string.Concat("reviewhi", 4));
                        _reviewSyllables.Add(reviewWord);

                        reviewWord = InitializeGraphic(string.Concat("review", 5));
                        reviewWord.HighlightSprite = InitializeGraphic(string.Concat("reviewhi", 5));
                        _reviewSyllables.Add(reviewWord);

                        // The highlight sprite of the second review syllable is loaded a second
                        // time.
                        _reviewSyllables[1].HighlightSprite =
                            InitializeGraphic(string.Concat("reviewhi", 2));

                        break;
                    }
                case 1:
                    {
                        _background2.Opacity = 0;
                        // ZIndex 2 keeps the review screen above the vowels at 1.
                        _background2.ZIndex = 2;
                        _background2.Location = Point.Origin;

                        foreach (var syllable in _reviewSyllables)
                        {
                            var s = syllable;
                            s.Location = Point.Origin;
                            s.Opacity = 0;
                            s.ZIndex = 2;
                            StateManager.WaitFor(s.FadeIn(500));
                        }

                        StateManager.WaitFor(_background2.FadeIn(500));

                        foreach (var letter in _lettersUpRight)
                        {
                            var l = letter;
                            // The letters are disposed together with their highlight and gray
                            // variants, once the review background has faded in over them.
                            l.HighlightSprite.Dispose();
                            l.GraySprite.Dispose();
                            l.Dispose();
                        }

                        break;
                    }
                case 2:
                    {
                        StateManager.WaitFor(Delay(1000));
                        break;
                    }
                case 3:
                    {
                        StateManager.WaitFor(AudioManager.Play(_reviewSyllablesAudio));
                        break;
                    }
                case 4:
                    {
                        // Unlights every syllable, including the last one the cue handler lit,
                        // since that handler never unlights it.
                        foreach (var syllable in _reviewSyllables)
                        {
                            var s = syllable;
                            s.Unhighlight();
                        }

                        StateManager.WaitFor(Delay(500));
                        break;
                    }
                case 5:
                    {
                        // The instruction plays without waiting while the LetsGo button is set to
                        // flash and input opens. Pressing the button runs OnLetsGoButton.
                        AudioManager.PlayInstruction(_instruct11);
                        NavBar.EnableButton(NavBarButton.LetsGo, false);
                        NavBar.StartFlashing(NavBarButton.LetsGo);
                        NavBar.LegacyShow(false, false);
                        EnableUserInput(15000);
                        break;
                    }
                default:
                    {
                        StateManager.RepeatInteraction();
                        break;
                    }
            }
        }

        /// <summary>
        /// Each cue point in the review audio lights the next review syllable and unlights the one
        /// before it. With five syllables, the audio must have no more than five cue points, or the
        /// index goes past the list.
        /// </summary>
        private void ReviewSyllablesAudioOnCuePointReached(object sender, CuePointReachedEventArgs cuePointReachedEventArgs)
        {
            // For example, on the third cue the counter is 2: image 1 is unlit, image 2 is lit and
            // the counter becomes 3. On the first cue nothing is unlit.
            if (_numberOfSyllablesSaid > 0)
            {
                _reviewSyllables[_numberOfSyllablesSaid - 1].Unhighlight();
            }

            _reviewSyllables[_numberOfSyllablesSaid].Highlight();

            _numberOfSyllablesSaid++;

        }

        /// <summary>
        /// Disposes whichever animation raised Completed, and both swap animations share this
        /// handler. A sender that is not an IAnimation is ignored.
        /// </summary>
        private void OnCompleted(object sender, EventArgs eventArgs)
        {
            var animation = sender as IAnimation;
            if (animation == null) return;
            animation.Dispose();
        }

        /// <summary>
        /// Judges a vowel dropped during the drag section. A drop touching the drag box is set at
        /// the box and compared with the current target vowel. A match goes to
        /// CorrectSyllableDragged_State, and a miss is counted and prompted. Every drop other than
        /// a correct one ends with the vowel back in its tray slot.
        /// </summary>
        private void VowelHiOnPressEnded(object sender, PressEventArgs pressEventArgs)
        {
            var vowel = sender as IGraphic;
            if (vowel == null) return;

            if (vowel.IsCollidingWith(_dragbox))
            {
                // With a bottom-right reg point the vowel extends left and up from this point.
                // Datasets 13 to 20 use a bottom-left reg point, so the vowel extends to the right
                // instead.
                vowel.Location = _vowelWithDragBoxLocation;
                vowel.RegPoint = new Point(vowel.Width, vowel.Height);

                if (DataSet >= 13 && DataSet <= 20)
                {
                    vowel.RegPoint = new Point(0, vowel.Height);
                }

                // This is set even for a miss, so _selectedLetter holds the last vowel dropped on
                // the box.
                _selectedLetter = vowel;

                var chosenLetter = _selectedLetter.MediaName;
                // For example, with the shuffled order o, a, e, i, u and a counter of 0, only a
                // vowel whose media name ends in "o" counts as correct.
                if (chosenLetter[chosenLetter.Length - 1].ToString() ==
                    _vowelLetterList[_numberOfVowelsPlaced])
                {
                    // The early return skips the tray snap-back below, so the correct vowel stays
                    // at the drag box.
                    StateManager.GoToState(CorrectSyllableDragged);
                    return;
                }
                else
                {
                    _timesIncorrect++;
                    // The first miss replays the syllable prompt. From the second miss on, the
                    // target vowel flashes and every other vowel is disabled.
                    // CorrectSyllableDragged re-enables those still unplaced.
                    if (_timesIncorrect > 1)
                    {
                        // The sound plays without WaitFor, and input stays open for another try.
                        AudioManager.Play(new AudioSequence(_incorrectSfx, _instruct12));
                        for (var i = 0; i < _vowelsHiList.Count; i++)
                        {
                            var state = _vowelsHiList[i].MediaName;
                            var state1 = state[state.Length - 1];

                            if (state1.ToString() == _vowelLetterList[_numberOfVowelsPlaced])
                            {
                                // The target vowel flashes until a correct drop stops it in
                                // CorrectSyllableDragged_State.
                                _vowelsHiList[i].StartFlashing();
                            }
                            else
                            {
                                _vowelsHiList[i].Disable();
                            }
                        }
                    }
                    else
                    {
                        foreach (var syllable in _syllableList)
                        {
                            var s = syllable;
                            if (s.Key.Contains(_vowelLetterList[_numberOfVowelsPlaced]))
                            {
                                // On the first miss the incorrect sound, _instruct9 and the target
                                // syllable play in sequence.
                                AudioManager.Play(new AudioSequence(_incorrectSfx, 
                                    _instruct9, s.Value));
                            }
                        }
                    }
                }


            }

            // This runs for misses too, and after a wrong drop it snaps the vowel back to its tray
            // slot. A correct drop returns early above, so that vowel stays at the drag box.
            for (var i = 0; i < _vowelsHiList.Count; i++)
            {
                // Vowels are matched by reference. Index i still gives each vowel's tray slot,
                // because _vowelsHiList keeps its build order through the shuffle.
                if (_vowelsHiList[i] == vowel)
                {
                    vowel.Location = new Point(_vowelLocations[i].X + _vowelsHiList[i].Width / 2,
                        _vowelLocations[i].Y + _vowelsHiList[i].Height);
                    vowel.RegPoint = new Point(_vowelsHiList[i].Width / 2, _vowelsHiList[i].Height);
                }

            }
        }

        /// <summary>
        /// Handles a vowel press in the swap section. It finds the vowel now in the word, records
        /// the pressed vowel, counts the press and starts LetterAnimation_State.
        /// </summary>
        private void OnPressed(object sender, PressEventArgs pressEventArgs)
        {
            var vowel = sender as IGraphic;
            if (vowel == null) return;

            // Pressing a vowel swaps it into the word only during the ChangeVowel section. Once
            // _isInLastSection is set, vowels are handled by dragging in VowelHiOnPressEnded.
            if (!_isInLastSection)
            {
                foreach (var v in _vowelsHiList)
                {
                    // The vowel now sitting in the word is found by its Y position. This is a band
                    // from 6 above to 3 below _vowelChosenLocation.Y, and with the default layout
                    // it covers Y 234 to 243. Placements that move a vowel off this band stop
                    // _previousLetter from being found.
                    if (v.Location.IsYBetween(_vowelChosenLocation.Y - 6,
                                              _vowelChosenLocation.Y + 3))
                    {
                        _previousLetter = v;
                    }
                }

                _selectedLetter = vowel;
                // Disabling the pressed vowel keeps it from being pressed a second time.
                vowel.Disable();
                // LetterAnimation_State moves to the drag section when this count reaches 4.
                _numberOfVowelsPlaced++;

                StateManager.GoToState(LetterAnimationState);
            }
        }

        /// <summary>
        /// At drag start, stops every letter's flashing and tilts the dragged letter to its dataset
        /// rotation, together with its highlight sprite.
        /// </summary>
        private void OnPressBegan(object sender, PressEventArgs pressEventArgs)
        {
            var letter = sender as IGraphic;
            if (letter == null) return;
            // The letter is raised 3 while being dragged and lowered by the same amount in
            // OnPressEnded, so these two must stay paired.
            letter.ZIndex += 3;
            for (var i = 0; i < _lettersUpRight.Count; i++)
            {
                _lettersUpRight[i].StopFlashing();
                if (_lettersUpRight[i] == letter)
                {
                    // LetterRotation is indexed like _lettersUpRight, one entry per letter of the
                    // word.
                    _lettersUpRight[i].Rotation = _data.LetterRotation[i];
                    _lettersUpRight[i].HighlightSprite.Rotation = _lettersUpRight[i].Rotation;
                }
            }
        }

        /// <summary>
        /// Tests the dropped letter against each collider in order and accepts the first one it
        /// touches that carries the same letter.
        /// </summary>
        private void OnPressEnded(object sender, PressEventArgs pressEventArgs)
        {
            var letter = sender as IGraphic;
            if (letter == null) return;
            letter.ZIndex -= 3;

            foreach (var collider in _letterColliders)
            {
                var mediaName = letter.MediaName;
                var state = mediaName[mediaName.Length - 1];

                var mediaName1 = collider.MediaName;
                var state1 = mediaName1[mediaName1.Length - 1];

                // A letter fits its own collider, or any collider whose media name ends in the
                // same letter. Word letters that repeat can then go in either matching slot, and
                // the swap is recorded in _lettersNeedToBeSwitched.
                if (letter.IsCollidingWith(collider) &&
                    (collider.MediaName == letter.MediaName
                    ||
                        (state == state1 && collider.MediaName != letter.MediaName)))
                {
                    if (state == state1 && collider.MediaName != letter.MediaName)
                    {
                        _lettersNeedToBeSwitched = true;
                    }

                    AudioManager.Play(_popSfx);
                    // The letter snaps to the collider's location and takes its gray, transparent
                    // look. Both the letter and its slot are then disabled.
                    letter.Location = collider.Location;
                    letter.Opacity = 0;
                    letter.Gray();

                    letter.Disable();
                    collider.Disable();

                    // The counter counts drops made before this one, so the state change fires on
                    // the final drop. For a four-letter word it fires when the counter is already
                    // 3.
                    if (_numberOfLettersPlacedInPuzzle == _letterColliders.Count() - 1)
                    {
                        StateManager.GoToState(ChangeVowelState);
                    }
                    else
                    {
                        _numberOfLettersPlacedInPuzzle++;
                    }

                    // Returning here keeps one letter from being counted against more than one
                    // slot.
                    return;
                }
            }

            // Reached only when no collider accepted the letter. The letter goes back to its start
            // location and loses the drag rotation set in OnPressBegan.
            for (var i = 0; i < _lettersUpRight.Count; i++)
            {
                if (_lettersUpRight[i] == letter)
                {
                    _lettersUpRight[i].Location = _data.LetterLocationsRotated[i];
                    _lettersUpRight[i].Rotation = 0;
                    _lettersUpRight[i].HighlightSprite.Rotation = _lettersUpRight[i].Rotation;
                }

            }
        }

        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            // _instruct8 blinks the drag box. _instruct4 and _instruct5 flash only the vowels
            // whose Y is below 400, which are the tray vowels. _instruct1b flashes the letters
            // whose Y is below 200.
            if (e.Audio == _instruct8)
            {
                _dragBoxHi.StartBlinking();
            }
            else if (e.Audio == _instruct4 || e.Audio == _instruct5)
            {
                foreach (var vowel in _vowelsHiList)
                {
                    var v = vowel;
                    if (v.Y > 400)
                    {
                        v.StartFlashing();
                    }
                }
            }

            else if (e.Audio == _instruct1b)
            {
                foreach (var vowel in _lettersUpRight)
                {
                    var v = vowel;
                    if (v.Y > 200)
                    {
                        v.StartFlashing();
                    }
                }
            }

            // The base handler runs after this activity's own reaction, for every audio that
            // starts.
            base.AudioManager_AudioStarted(sender, e);
        }

        /// <summary>
        /// Undoes, for the same three audios, the visual cues that AudioManager_AudioStarted turned
        /// on.
        /// </summary>
        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            if (e.Audio == _instruct8)
            {
                _dragBoxHi.StopBlinking();
                // The highlight copy is hidden after blinking stops, so it does not stay on over
                // the drag box.
                _dragBoxHi.Visible = false;
            }
            else if (e.Audio == _instruct4 || e.Audio == _instruct5)
            {
                foreach (var vowel in _vowelsHiList)
                {
                    var v = vowel;
                    if (v.Y > 400)
                    {
                        v.StopFlashing();
                    }
                }
            }

            else if (e.Audio == _instruct1b)
            {
                foreach (var vowel in _lettersUpRight)
                {
                    // On stop, every letter stops flashing, not only those that were started.
                    var v = vowel;

                    v.StopFlashing();
                }
            }

            base.AudioManager_AudioStopped(sender, e);
        }

        /// <summary>
        /// Disposes the media still alive at the end: backgrounds, border, vowel panel, vowels with
        /// their highlights, drag box and review images. Then the base handler runs.
        /// </summary>
        public override void OnLetsGoButton()
        {
            _background1.Dispose();
            _background2.Dispose();
            _border.Dispose();
            _vowels.Dispose();

            foreach (var vowel in _vowelsHiList)
            {
                var v = vowel;
                v.HighlightSprite.Dispose();
                v.Dispose();
            }

            _dragbox.Dispose();
            _dragBoxHi.Dispose();

            foreach (var syllable in _reviewSyllables)
            {
                var s = syllable;
                s.HighlightSprite.Dispose();
                s.Dispose();
            }

            base.OnLetsGoButton();
        }

        /// <summary>
        /// Loads every sound effect and instruction once, at the start of Intro_State, each one
        /// marked Optional. _instruct7 to _instruct9 are loaded as Voice and the rest as
        /// Instruction or SoundEffect.
        /// </summary>
        private void InitializeInstructAudios()
        {
            _incorrectSfx = InitializeAudio("incorrectAudio",
               AudioType.SoundEffect, AudioRequirement.Optional);

            _correctSfx = InitializeAudio("correctAudio",
                AudioType.SoundEffect, AudioRequirement.Optional);

            _swishSfx = InitializeAudio("swishsfx",
                AudioType.SoundEffect, AudioRequirement.Optional);

            _slideSfx = InitializeAudio("slidesfx",
                 AudioType.SoundEffect, AudioRequirement.Optional);

            _popSfx = InitializeAudio("popsfx",
                 AudioType.SoundEffect, AudioRequirement.Optional);

            _instruct1 = InitializeAudio("instruct1",
                AudioType.Instruction, AudioRequirement.Optional);

            _instruct1b = InitializeAudio("instruct1b",
                AudioType.Instruction, AudioRequirement.Optional);

            _instruct2 = InitializeAudio("instruct2",
                AudioType.Instruction, AudioRequirement.Optional);

            _instruct3 = InitializeAudio("instruct3",
                AudioType.Instruction, AudioRequirement.Optional);

            _instruct4 = InitializeAudio("instruct4",
                AudioType.Instruction, AudioRequirement.Optional);

            _instruct5 = InitializeAudio("instruct5",
                AudioType.Instruction, AudioRequirement.Optional);

            _instruct6 = InitializeAudio("instruct6",
                AudioType.Instruction, AudioRequirement.Optional);

            _instruct7 = InitializeAudio("instruct7",
                AudioType.Voice, AudioRequirement.Optional);

            _instruct8 = InitializeAudio("instruct8",
               AudioType.Voice, AudioRequirement.Optional);

            _instruct9 = InitializeAudio("instruct9",
                AudioType.Voice, AudioRequirement.Optional);

            _instruct10 = InitializeAudio("instruct10",
                AudioType.Instruction, AudioRequirement.Optional);

            _instruct11 = InitializeAudio("instruct11",
                AudioType.Instruction, AudioRequirement.Optional);

            _instruct12 = InitializeAudio("instruct12",
                AudioType.Instruction, AudioRequirement.Optional);

            // The target word's text is also the name of its spoken audio.
            _mainWordAudio = InitializeAudio(_data.TargetWord, AudioType.Instruction, AudioRequirement.Optional);

            // Syllable keys are matched later by substring, so each key should contain exactly one
            // of the five vowels for one syllable to be picked per vowel.
            foreach (var syllable in _data.ReviewScreenSyllables)
            {
                _syllableList.Add(syllable, InitializeAudio(syllable, AudioType.Instruction, AudioRequirement.Optional));
            }
        }
    }
}
