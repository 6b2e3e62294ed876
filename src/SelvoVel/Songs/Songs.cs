/*
 * Runs a song activity: a background and song video load and play, then a grid of letter or number
 * sprites appears and each press plays the item's sound and asks for more presses. DataSet picks
 * the variant; Init sets flags that PlaySong, LetterSelected, PlayLetterVideo and the Pressed
 * handlers read. PlaySong builds the grid through LoadLetter or LoadNumber, then ArrangeLetters
 * and PlaceSprite. A press records the sprite in _letterSelected, counts it in _lettersClicked and
 * jumps to state 2 or 3, whose audio is built from that sprite's "charLetter" var. The audio event
 * overrides highlight the Lets Go button while its prompts play.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.Static;

namespace SelvoVel.Songs
{
    /// <summary>
    /// Activity whose states are the methods tagged with State attributes; each method switches on
    /// StateManager.Interaction and runs one numbered step per call.
    /// </summary>
    [ProductFeature(Product.Nonsite), ActivityVisibility(ReleaseLevel.Alpha, ReleaseVisibility.Devs)]
    public class Songs : Activity
    {
        /// <summary>
        /// True for DataSet 8 and 9, which skip the grid and only play Instruct5 and enable Lets
        /// Go.
        /// </summary>
        private bool _standalone;
        /// <summary>
        /// Picks what a press does in PlaceSprite; set only for non-standalone data sets, so
        /// DataSet 8 and 9 keep the enum's first member.
        /// </summary>
        private LetterType _letterType;
        /// <summary>
        /// Press count that triggers the closing Instruct5 prompt: 10 for the number set, 26
        /// otherwise.
        /// </summary>
        private int _letterTotal;
        /// <summary>
        /// Suffix on the Instruct1, Instruct2 and Instruct3 audio names, e.g. DataSet 6 asks for
        /// "Instruct1Num" and DataSet 7 for "Instruct1Sound".
        /// </summary>
        private string _instructionAppendix;
        /// <summary>
        /// Prefix on the per-letter sound name in LetterSelected, e.g. DataSet 7 and letter 'b'
        /// give "snd_b".
        /// </summary>
        private string _soundTypePrefix;
        /// <summary>
        /// Incremented on every press in PlaceSprite; checked against 1, 7 and _letterTotal to pick
        /// the follow-up prompt.
        /// </summary>
        private int _lettersClicked;
        /// <summary>
        /// Read-only access for subclasses to the same dictionary the grid is built in.
        /// </summary>
        protected Dictionary<char, ISprite> Letters
        {
            get { return _letters; }
        }
        private IVideo _songVideo;
        private IGraphic _background;
        private AudioSequence _instruct1;
        private AudioSequence _instruct2;
        private AudioSequence _instruct3;
        private AudioSequence _instruct5;
        private AudioSequence _instruct6;
        /// <summary>
        /// Keyed by letter char, or by (char)1 to (char)10 for numbers; filled by LoadLetter and
        /// LoadNumber and read by PlaceSprite.
        /// </summary>
        private Dictionary<char, ISprite> _letters;
        /// <summary>
        /// The sprite most recently pressed; LetterSelected and PlayLetterVideo read its
        /// "charLetter" var, so it must be set before either state runs.
        /// </summary>
        private ISprite _letterSelected;
        private IAnimation _sLetterAnimation;
        private IAudio _letterSelectedAudio;

        public Songs(ActivityDependencies dependencies)
            : base(dependencies)
        { }

        protected override void Init()
        {
            // DataSet decides everything below: 8 and 9 are standalone, 6 is numbers, 7 uses
            // sound-prefixed letter audio.
            _standalone = (DataSet == 8 || DataSet == 9);
            if (!_standalone)
            {
                // 1 and 4 to 7 gray the letter at once, 2 plays the letter as an animation, and 3
                // plays a separate animation in state 3.
                switch (DataSet)
                {
                    case 1:
                    case 4:
                    case 5:
                    case 6:
                    case 7:
                        _letterType = LetterType.IGraphic;
                        break;
                    case 2:
                        _letterType = LetterType.IAnimation;
                        break;
                    case 3:
                        _letterType = LetterType.GraphicThenAnimation;
                        break;
                }
            }

            _letterTotal = (DataSet == 6) ? 10 : 26;

            // Only DataSet 7 sets a sound prefix; DataSet 6 leaves it unassigned, and
            // concatenation in LetterSelected treats that null as empty.
            switch (DataSet)
            {
                case 6:
                    _instructionAppendix = "Num";
                    break;
                case 7:
                    _instructionAppendix = "Sound";
                    _soundTypePrefix = "snd_";
                    break;
                default:
                    _instructionAppendix = "";
                    _soundTypePrefix = "";
                    break;
            }

            // Created fresh here because LoadLetter and LoadNumber add to it in PlaySong step 3.
            _letters = new Dictionary<char, ISprite>();
            _lettersClicked = 0;
        }

        [State(1)]
        public void PlaySong()
        {
            // Steps: 0 creates background and video, 1 sizes and hides the background, 2 places
            // and plays the video, 3 loads the grid assets and first prompt, 4 shows them and
            // enables input, 5 starts a 15000 timeout.
            switch (StateManager.Interaction)
            {
                case 0:
                    _background = InitializeGraphic("Background", null, false, true);

                    _songVideo = InitializeVideo("Song", null, true);
                    break;
                case 1:
                    // DataSet 6 and 9 stretch video and background to 800 by 600; the other sets
                    // keep their natural size.
                    _background.Location = new Point(0, 0);
                    switch (DataSet)
                    {
                        case 6:
                        case 9:
                            _songVideo.Resize(800, 600);
                            _background.Resize(800, 600);
                            break;
                    }
                    _background.Visible = false;
                    break;
                case 2:
                    // Full-screen sets sit at the origin; others are centred on 800 by 600, e.g. a
                    // 640 by 480 video lands at (80, 60).
                    _songVideo.Location = (DataSet == 6 || DataSet == 9) ? new Point(0, 0) : new Point((800 - _songVideo.NaturalWidth) / 2f, (600 - _songVideo.NaturalHeight) / 2f);
                    StateManager.WaitFor(_songVideo.Play());
                    break;
                case 3:
                    // The background returns once the video is done, since letters are created as
                    // its children in LoadLetter and LoadNumber.
                    _background.Visible = true;
                    _songVideo.Dispose();

                    if (_standalone)
                        _instruct5 = InitializeAudioSequence("Instruct5", AudioType.Instructions);
                    else
                    {
                        // Numbers load as 1 to 10 and letters as 'a' to 'z', matching the keys
                        // ArrangeLetters later looks up.
                        if (DataSet == 6)
                        {
                            for (int i = 1; i <= 10; i++)
                                LoadNumber(i);
                        }
                        else
                        {
                            for (char l = 'a'; l <= 'z'; l++)
                                LoadLetter(l);
                        }
                        _instruct1 = InitializeAudioSequence("Instruct1" + _instructionAppendix, AudioType.Instructions);
                    }
                    break;
                case 4:
                    if (_standalone)
                    {
                        AudioManager.PlayInstruction(_instruct5);
                        NavBar.EnableButton(NavBarButton.LetsGo);
                    }
                    else
                    {
                        AudioManager.PlayInstruction(_instruct1);
                        // Placing sprites here, after step 3 loaded them, matters because
                        // PlaceSprite indexes the dictionary and would throw on a missing key.
                        ArrangeLetters();
                    }
                    NavBar.LegacyShow(false, false);
                    UserInput.Enable();
                    break;
                case 5:
                    TimeOutManager.Start(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(2)]
        public void LetterSelected()
        {
            // Entered from a press: step 0 rebuilds the prompts, 1 plays the selected sound, 2
            // picks a follow-up prompt by press count, 3 re-enables input.
            switch (StateManager.Interaction)
            {
                case 0:
                    TimeOutManager.Restart();
                    _instruct2 = InitializeAudioSequence("Instruct2" + _instructionAppendix, AudioType.Instructions);
                    _instruct3 = InitializeAudioSequence(InitializeAudio("Instruct3" + _instructionAppendix, AudioType.Instructions), InitializeAudio("letsgo", AudioType.Instructions));
                    _instruct5 = InitializeAudioSequence("Instruct5", AudioType.Instructions);
                    // For letter 'b' in DataSet 7 this asks for "snd_b"; other sets ask for "b",
                    // and numbers for names such as "num_3".
                    _letterSelectedAudio = InitializeAudio(_soundTypePrefix + _letterSelected.Vars["charLetter"], AudioType.LetterSounds);
                    // The letter sound is played both before and after Instruct6.
                    _instruct6 = InitializeAudioSequence(_letterSelectedAudio, InitializeAudio("Instruct6", AudioType.Instructions), _letterSelectedAudio);
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.Play(_instruct6));
                    break;
                case 2:
                    // The first press gets Instruct2, the seventh enables Lets Go and plays
                    // Instruct3 with "letsgo", and a press count equal to _letterTotal plays
                    // Instruct5; other counts play nothing.
                    switch (_lettersClicked)
                    {
                        case 1:
                            AudioManager.PlayInstruction(_instruct2);
                            break;
                        case 7:
                            NavBar.EnableButton(NavBarButton.LetsGo);
                            NavBar.LegacyShow(false, false);
                            AudioManager.PlayInstruction(_instruct3);
                            break;
                        default:
                            if (_lettersClicked == _letterTotal)
                                AudioManager.PlayInstruction(_instruct5);
                            break;
                    }
                    break;
                case 3:
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(3)]
        public void PlayLetterVideo()
        {
            // Used only for DataSet 3: step 0 builds prompts and the letter's animation, 1 places
            // it and plays the sound, 2 plays the animation, 3 restores the letter and plays
            // Instruct6, 4 grays it and picks a prompt, 5 re-enables input.
            switch (StateManager.Interaction)
            {
                case 0:
                    TimeOutManager.Stop();
                    _instruct2 = InitializeAudioSequence("Instruct2" + _instructionAppendix, AudioType.Instructions);
                    _instruct3 = InitializeAudioSequence(InitializeAudio("Instruct3" + _instructionAppendix, AudioType.Instructions), InitializeAudio("letsgo", AudioType.Instructions));
                    _instruct5 = InitializeAudioSequence("Instruct5", AudioType.Instructions);
                    // Unlike LetterSelected, this Instruct6 sequence puts the instruction first
                    // and the letter sound once after it, with no sound prefix.
                    _instruct6 = InitializeAudioSequence(InitializeAudio("Instruct6", AudioType.Instructions), InitializeAudio((string)_letterSelected.Vars["charLetter"], AudioType.LetterSounds));
                    _sLetterAnimation = InitializeAnimation((string)_letterSelected.Vars["charLetter"], null, true);
                    break;
                case 1:
                    var letterLocation = new Point(0, 0);
                    // Positions align each letter's animation with its DataSet 3 artwork; a name
                    // not listed leaves the animation at (0, 0).
                    switch (_letterSelected.MediaName)
                    {
                        case "a": letterLocation = new Point(56, 0); break;
                        case "b": letterLocation = new Point(240, 0); break;
                        case "c": letterLocation = new Point(448, 0); break;
                        case "d": letterLocation = new Point(618, 0); break;
                        case "e": letterLocation = new Point(25, 99.7); break;
                        case "f": letterLocation = new Point(179, 114.4); break;
                        case "g": letterLocation = new Point(299, 142.1); break;
                        case "h": letterLocation = new Point(436.3, 95.5); break;
                        case "i": letterLocation = new Point(608.4, 127.4); break;
                        case "j": letterLocation = new Point(0, 177.3); break;
                        case "k": letterLocation = new Point(154, 214.6); break;
                        case "l": letterLocation = new Point(343.7, 222.7); break;
                        case "m": letterLocation = new Point(479.6, 201); break;
                        case "n": letterLocation = new Point(654.1, 236.1); break;
                        case "o": letterLocation = new Point(11.6, 286.7); break;
                        case "p": letterLocation = new Point(204.6, 308.2); break;
                        case "q": letterLocation = new Point(330.6, 309.4); break;
                        case "r": letterLocation = new Point(493.4, 294.3); break;
                        case "s": letterLocation = new Point(610.5, 307.2); break;
                        case "t": letterLocation = new Point(59.6, 383.3); break;
                        case "u": letterLocation = new Point(207.2, 382.4); break;
                        case "v": letterLocation = new Point(400.7, 397.1); break;
                        case "w": letterLocation = new Point(545.7, 388.5); break;
                        case "x": letterLocation = new Point(159.2, 453.2); break;
                        case "y": letterLocation = new Point(327, 448.6); break;
                        case "z": letterLocation = new Point(467.6, 462.5); break;
                    }

                    _sLetterAnimation.Location = new Point(letterLocation.X, letterLocation.Y);
                    // The static sprite hides so only the animation shows over its spot; step 3
                    // makes it visible again.
                    _letterSelected.Visible = false;
                    StateManager.WaitFor(AudioManager.Play((string)_letterSelected.Vars["charLetter"], AudioType.LetterSounds));
                    break;
                case 2:
                    StateManager.WaitFor(_sLetterAnimation.Play(true));
                    break;
                case 3:
                    _letterSelected.Visible = true;
                    _sLetterAnimation.Dispose();
                    StateManager.WaitFor(AudioManager.Play(_instruct6));
                    break;
                case 4:
                    TimeOutManager.Start(15000);
                    ((IGrayable)_letterSelected).Disable(true);
                    // Same thresholds as LetterSelected step 2, except the closing Instruct5 is
                    // handed to StateManager.WaitFor here.
                    switch (_lettersClicked)
                    {
                        case 1:
                            AudioManager.PlayInstruction(_instruct2);
                            break;
                        case 7:
                            NavBar.EnableButton(NavBarButton.LetsGo);
                            NavBar.LegacyShow(false, false);
                            AudioManager.PlayInstruction(_instruct3);
                            break;
                        default:
                            if (_lettersClicked == _letterTotal)
                                StateManager.WaitFor(AudioManager.PlayInstruction(_instruct5));
                            break;
                    }
                    break;
                case 5:
                    UserInput.Enable();
                    TimeOutManager.Start(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Every data set lists one coordinate pair per key it loaded, so each sprite gets a
        /// position and a Pressed handler; standalone sets never call this.
        /// </summary>
        private void ArrangeLetters()
        {
            switch (DataSet)
            {
                case 1:
                    PlaceSprite('a', 67, 92);
                    PlaceSprite('b', 156, 92);
                    PlaceSprite('c', 229, 92);
                    PlaceSprite('d', 316, 92);
                    PlaceSprite('e', 393, 92);
                    PlaceSprite('f', 459, 92);
                    PlaceSprite('g', 524, 92);
                    PlaceSprite('h', 619, 92);
                    PlaceSprite('i', 692, 92);

                    PlaceSprite('j', 78, 236);
                    PlaceSprite('k', 154, 236);
                    PlaceSprite('l', 224, 236);
                    PlaceSprite('m', 290, 236);
                    PlaceSprite('n', 379, 236);
                    PlaceSprite('o', 451, 236);
                    PlaceSprite('p', 543, 236);
                    PlaceSprite('q', 613, 236);

                    PlaceSprite('r', 69, 380);
                    PlaceSprite('s', 139, 380);
                    PlaceSprite('t', 203, 380);
                    PlaceSprite('u', 279, 380);
                    PlaceSprite('v', 350, 380);
                    PlaceSprite('w', 420, 380);
                    PlaceSprite('x', 540, 380);
                    PlaceSprite('y', 614, 380);
                    PlaceSprite('z', 692, 380);
                    break;
                case 2:
                    PlaceSprite('a', 41, 60);
                    PlaceSprite('b', 144, 60);
                    PlaceSprite('c', 247, 60);
                    PlaceSprite('d', 350, 60);
                    PlaceSprite('e', 453, 60);
                    PlaceSprite('f', 556, 60);
                    PlaceSprite('g', 659, 60);

                    PlaceSprite('h', 112, 180);
                    PlaceSprite('i', 221, 180);
                    PlaceSprite('j', 279, 180);
                    PlaceSprite('k', 382, 180);
                    PlaceSprite('l', 485, 180);
                    PlaceSprite('m', 588, 180);

                    PlaceSprite('n', 41, 300);
                    PlaceSprite('o', 144, 300);
                    PlaceSprite('p', 247, 300);
                    PlaceSprite('q', 350, 300);
                    PlaceSprite('r', 453, 300);
                    PlaceSprite('s', 556, 300);
                    PlaceSprite('t', 659, 300);

                    PlaceSprite('u', 85, 420);
                    PlaceSprite('v', 188, 420);
                    PlaceSprite('w', 291, 420);
                    PlaceSprite('x', 414, 420);
                    PlaceSprite('y', 517, 420);
                    PlaceSprite('z', 620, 420);
                    break;
                case 3:
                    PlaceSprite('a', 123, 39);
                    PlaceSprite('b', 321, 57);
                    PlaceSprite('c', 514, 25);
                    PlaceSprite('d', 668, 39);

                    PlaceSprite('e', 77, 123);
                    PlaceSprite('f', 228, 131);
                    PlaceSprite('g', 358, 165);
                    PlaceSprite('h', 508, 119);
                    PlaceSprite('i', 679, 148);

                    PlaceSprite('j', 70, 200);
                    PlaceSprite('k', 229, 238);
                    PlaceSprite('l', 403, 240);
                    PlaceSprite('m', 549, 233);
                    PlaceSprite('n', 706, 257);

                    PlaceSprite('o', 88, 319);
                    PlaceSprite('p', 252, 329);
                    PlaceSprite('q', 399, 339);
                    PlaceSprite('r', 546, 310);
                    PlaceSprite('s', 675, 331);

                    PlaceSprite('t', 132, 398);
                    PlaceSprite('u', 276, 409);
                    PlaceSprite('v', 449, 414);
                    PlaceSprite('w', 598, 408);

                    PlaceSprite('x', 219, 474);
                    PlaceSprite('y', 375, 465);
                    PlaceSprite('z', 518, 480);
                    break;
                case 4:
                    PlaceSprite('a', 76, 273);
                    PlaceSprite('b', 230, 224);
                    PlaceSprite('c', 326, 259);
                    PlaceSprite('d', 462, 223);
                    PlaceSprite('e', 600, 270);
                    PlaceSprite('f', 682, 246);

                    PlaceSprite('g', 81, 332);
                    PlaceSprite('h', 202, 288);
                    PlaceSprite('i', 320, 297);
                    PlaceSprite('j', 414, 265);
                    PlaceSprite('k', 560, 283);
                    PlaceSprite('l', 723, 301);

                    PlaceSprite('m', 23, 398);
                    PlaceSprite('n', 175, 388);
                    PlaceSprite('o', 284, 377);
                    PlaceSprite('p', 418, 386);
                    PlaceSprite('q', 526, 356);
                    PlaceSprite('r', 683, 413);

                    PlaceSprite('s', 60, 481);
                    PlaceSprite('t', 182, 441);
                    PlaceSprite('u', 316, 442);
                    PlaceSprite('v', 458, 449);
                    PlaceSprite('w', 564, 451);
                    PlaceSprite('x', 712, 472);

                    PlaceSprite('y', 277, 496);
                    PlaceSprite('z', 445, 502);
                    break;
                case 5:
                    PlaceSprite('a', 195, 98);
                    PlaceSprite('b', 292, 80);
                    PlaceSprite('c', 374, 77);
                    PlaceSprite('d', 465, 105);

                    PlaceSprite('e', 146, 176);
                    PlaceSprite('f', 228, 175);
                    PlaceSprite('g', 316, 175);
                    PlaceSprite('h', 415, 179);
                    PlaceSprite('i', 505, 180);
                    PlaceSprite('j', 550, 171);

                    PlaceSprite('k', 134, 249);
                    PlaceSprite('l', 231, 251);
                    PlaceSprite('m', 316, 251);
                    PlaceSprite('n', 442, 250);
                    PlaceSprite('o', 538, 249);

                    PlaceSprite('p', 138, 320);
                    PlaceSprite('q', 234, 323);
                    PlaceSprite('r', 361, 330);
                    PlaceSprite('s', 457, 328);
                    PlaceSprite('t', 544, 325);

                    PlaceSprite('u', 170, 402);
                    PlaceSprite('v', 267, 406);
                    PlaceSprite('w', 368, 403);
                    PlaceSprite('x', 503, 401);

                    PlaceSprite('y', 279, 474);
                    PlaceSprite('z', 396, 477);
                    break;
                case 6:
                    // Keys are the raw char codes 1 to 10 that LoadNumber stores, not the digit
                    // characters.
                    PlaceSprite((char)1, 109, 166);
                    PlaceSprite((char)2, 217, 166);
                    PlaceSprite((char)3, 333, 166);
                    PlaceSprite((char)4, 456, 166);
                    PlaceSprite((char)5, 573, 166);

                    PlaceSprite((char)6, 109, 343);
                    PlaceSprite((char)7, 217, 343);
                    PlaceSprite((char)8, 333, 343);
                    PlaceSprite((char)9, 456, 348);
                    PlaceSprite((char)10, 551, 343);
                    break;
                case 7:
                    PlaceSprite('a', 29, 111);
                    PlaceSprite('b', 126, 110);
                    PlaceSprite('c', 205, 107);
                    PlaceSprite('d', 298, 106);
                    PlaceSprite('e', 392, 103);
                    PlaceSprite('f', 473, 103);
                    PlaceSprite('g', 548, 96);
                    PlaceSprite('h', 644, 98);
                    PlaceSprite('i', 731, 96);

                    PlaceSprite('j', 19, 234);
                    PlaceSprite('k', 95, 242);
                    PlaceSprite('l', 177, 245);
                    PlaceSprite('m', 239, 248);
                    PlaceSprite('n', 346, 252);
                    PlaceSprite('o', 426, 257);
                    PlaceSprite('p', 523, 261);
                    PlaceSprite('q', 607, 262);
                    PlaceSprite('r', 718, 277);

                    PlaceSprite('s', 49, 437);
                    PlaceSprite('t', 127, 418);
                    PlaceSprite('u', 215, 437);
                    PlaceSprite('v', 297, 411);
                    PlaceSprite('w', 380, 436);
                    PlaceSprite('x', 517, 396);
                    PlaceSprite('y', 603, 425);
                    PlaceSprite('z', 695, 424);
                    break;
            }
        }

        /// <summary>
        /// Creates the letter sprite under the background, an animation for DataSet 2 and a graphic
        /// otherwise, and downloads it with its letter sound.
        /// </summary>
        private void LoadLetter(char charLetter)
        {
            IDownloadable audioLetter = _letterType == LetterType.IAnimation ? (IDownloadable)InitializeAnimation(charLetter.ToString(), _background, true) : InitializeGraphic(charLetter.ToString(), _background, false, true);
            // Only the first sprite for a key is kept; a repeated key is still created and
            // downloaded but not stored.
            if (_letters.All(l => l.Key != charLetter))
                _letters.Add(charLetter, (ISprite)audioLetter);
            // Both downloads are handed to StateManager.WaitFor, as the video and audio playback
            // are.
            StateManager.WaitFor(audioLetter.Download());
            StateManager.WaitFor(((IDownloadable)InitializeAudio(charLetter.ToString(), AudioType.LetterSounds)).Download());
        }

        /// <summary>
        /// Number counterpart of LoadLetter: always a graphic named "num_" plus the number, with
        /// the audio of the same name.
        /// </summary>
        private void LoadNumber(int number)
        {
            var numImg = InitializeGraphic("num_" + number, _background, false, true);
            // The int compares against the char key by its code, so number 3 matches key (char)3.
            if (_letters.All(l => l.Key != number))
                _letters.Add((char)number, numImg);
            StateManager.WaitFor(numImg.Download());
            StateManager.WaitFor(((IDownloadable)InitializeAudio("num_" + number, AudioType.LetterSounds)).Download());
        }

        private void PlaceSprite(char charLetter, int x, int y)
        {
            ISprite letter = _letters[charLetter];
            // For DataSet 6, (char)3 becomes "num_3", the same name LoadNumber used for its
            // assets; letters just use their character.
            letter.Vars["charLetter"] = (DataSet == 6) ? "num_" + Convert.ToInt32(charLetter) : charLetter.ToString();
            letter.Location = new Point(x, y);
            // Each call adds a new Pressed handler, so the grid relies on ArrangeLetters running
            // once.
            letter.Enable();
            letter.Pressed += delegate
            {
                // Input, the timeout and the Lets Go highlight are all switched off before the
                // press is counted, and the states entered below switch input and timeout back on.
                UserInput.Disable();
                TimeOutManager.Stop();
                NavBar.Unhighlight(NavBarButton.LetsGo);
                _lettersClicked++;
                _letterSelected = letter;
                switch (_letterType)
                {
                    case LetterType.IAnimation:
                        var animation = letter as IAnimation;
                        // The animated letter grays itself through its own Completed event instead
                        // of right away.
                        animation.Completed += delegate(object s, EventArgs e) { ((IGrayable)s).Disable(true); };
                        animation.Play(true);
                        // The numbers passed to GoToState match the State attributes: 2 is
                        // LetterSelected and 3 is PlayLetterVideo.
                        StateManager.GoToState(2);
                        break;
                    case LetterType.IGraphic:
                        ((IGrayable)letter).Disable(true);
                        StateManager.GoToState(2);
                        break;
                    case LetterType.GraphicThenAnimation:
                        StateManager.GoToState(3);
                        break;
                }
            };
        }
        /// <summary>
        /// The press behaviour Init chooses from DataSet; see the Pressed handler in PlaceSprite.
        /// </summary>
        private enum LetterType
        {
            IGraphic,
            IAnimation,
            GraphicThenAnimation
        }

        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            // Paired with AudioManager_AudioStarted: the Lets Go button stays highlighted only
            // while "letsgo" or "Instruct5" is playing, and both are queued by the prompts in the
            // states above.
            if (e.AudioRecord.Name == "letsgo" || e.AudioRecord.Name == "Instruct5") NavBar.Unhighlight(NavBarButton.LetsGo);
        }

        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            if (e.AudioRecord.Name == "letsgo" || e.AudioRecord.Name == "Instruct5") NavBar.Highlight(NavBarButton.LetsGo);
        }
    }
}
