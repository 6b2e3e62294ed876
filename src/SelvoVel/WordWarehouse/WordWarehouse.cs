/*
 * Runs a two-crate vocabulary activity as a sequence of numbered states, each a method whose
 * switch cases are steps picked by StateManager.Interaction; the default branch repeats the
 * current step, so a state idles until an event handler or a later call moves it on. The flow is:
 * intro video, crates slide in on turning rollers, the student picks a crate, spells its word one
 * letter at a time on a keyboard, the crate opens to a video, and the student then picks the right
 * definition out of three. After one crate is done, MoveCrates runs again for the other; once both
 * are done, FinishActivity runs. Fields carry choices between states (_lastClickedCrate,
 * indexSuffix, _correctCount, _correctOnFirstTry, the completion flags), and sprites or audio
 * created in an early step are used by later states, so the states depend on running in this
 * order. The audio started and stopped overrides match clip names to start and stop flashing
 * prompts.
 */
using System;
using System.Collections.Generic;
using SelvoVel.Extensions;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using QuaviTix.Effects;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.Static;

namespace SelvoVel.WordWarehouse
{
    [ActivityVisibility(ReleaseLevel.Alpha, ReleaseVisibility.Internal)]
    [ProductFeature(Product.DotConnection)]
    public class WordWarehouse : Activity
    {
        /// <summary>
        /// State numbers as used by the [State] attributes and by GoToState. GoToNextState in
        /// IntroVideo and UnlockTheCrateSetup relies on consecutive numbering (1 to 2, 4 to 5).
        /// IncorrectDefinitionStateIndex and SelectDefinitionStateIndex are also used as plain
        /// numbers elsewhere (the roller rotation range and the answer row spacing), so renumbering
        /// them also changes layout.
        /// </summary>
        protected const int IntroVideoStateIndex = 1;
        protected const int MoveCratesStateIndex = 2;
        protected const int StartActivityStateIndex = 3;
        protected const int UnlockTheCrateSetupStateIndex = 4;
        protected const int UnlockTheCrateStateIndex = 5;
        protected const int CorrectLetterStateIndex = 6;
        protected const int IncorrectLetterStateIndex = 7;
        protected const int OpenTheCrateStateIndex = 8;
        protected const int PlayVideoStateIndex = 9;
        protected const int SelectDefinitionStateIndex = 10;
        protected const int CorrectDefinitionStateIndex = 11;
        protected const int IncorrectDefinitionStateIndex = 12;
        protected const int FinishStateIndex = 13;

        /// <summary>
        /// Identifies which on-screen crate the student chose. It is set only by Crate1Open or
        /// Crate2Open, and later states read it to choose audio, video, positions and offsets.
        /// </summary>
        private enum Crates
        {
            Crate1,
            Crate2,
        } ;

        /// <summary>
        /// Holds the default Crate1 until the first crate press sets it.
        /// </summary>
        private Crates _lastClickedCrate;

        #region UI Constants

        /// <summary>
        /// Layering from bottom to top: crates, opened-crate animation, black video backdrop,
        /// video, question panel, underscores, keyboard. The backdrop sits just under the video so
        /// that the full-screen video covers the crates.
        /// </summary>
        private const int CrateZIndex = 100;
        private const int OpenCrateZIndex = 130;
        private const int VideoBackgroundZIndex = 140;
        private const int VideoZIndex = 150;
        private const int QuestionPanelZIndex = 160;
        private const int UnderscoresZIndex = 170;
        private const int KeyboardZIndex = 200;

        #endregion

        #region Settings

        /// <summary>
        /// NumPins roller graphics are laid edge to edge. Pin i is placed at x = RollerLeftShift +
        /// pinWidth * i, and RollerVerticalShift lifts the row above the 600-pixel bottom edge.
        /// </summary>
        private const int NumPins = 11;
        private const int RollerLeftShift = 15;
        private const int RollerVerticalShift = 7;
        /// <summary>
        /// Offsets of each crate's word text relative to its crate, used both when the crate
        /// shrinks to the top and when it returns.
        /// </summary>
        private readonly Point VocabWord1SlidePoint = new Point(35, 23);
        private readonly Point VocabWord2SlidePoint = new Point(44, 28);
        /// <summary>
        /// Maps a crate slot (0 for crate 1, 1 for crate 2) to a 1-based question number.
        /// MoveCrates fills it; asset names such as "TargetWord" + n and "TargetVideo" + n use it,
        /// and so does the question index n - 1.
        /// </summary>
        private int[] indexSuffix = new int[2];

        #endregion

        /// <summary>
        /// Wraps the base DynamicDataProvider. The dataset it returns is read in IntroVideo and
        /// must hold at least two questions, because MoveCrates reads Questions[0] and
        /// Questions[1].
        /// </summary>
        private readonly WordWarehouseDataProvider _dynamicDataProvider;
        private WordWarehouseDatasetData _dataSetInfo;

        /// <summary>
        /// Built once in MoveCrates. Each call turns every pin by 6, and it runs only while
        /// registered with StateManager during crate movement.
        /// </summary>
        private Action rollerpinRotateDelegate;

        /// <summary>
        /// Created and played in IntroVideo, disposed once in MoveCrates when the crates first
        /// slide in.
        /// </summary>
        private IVideo _introVideo;

        private IAudio _backgroundNoise;

        private IAudio _rollerPinSfx;

        /// <summary>
        /// Crate sprites are disposed by RemoveCrates after each finished crate and created again
        /// in MoveCrates step 0.
        /// </summary>
        private IGraphic _crate1;

        private IGraphic _crate2;
        private GlowEffect _dropShadow;

        /// <summary>
        /// Set in CorrectDefinitionSelected. They choose the dim crate graphic, skip the slide-in
        /// on later passes, keep a done crate from flashing or being enabled, and decide when to
        /// finish.
        /// </summary>
        private bool _crate1Complete;
        private bool _crate2Complete;

        #region State2: MoveCrates

        // this should only happen once, first time through state two only
        private bool _rollerpinsInitialized;
        /// <summary>
        /// Resting positions. The crates start offscreen (crate 1 at x 1200 on the right, crate 2
        /// at x -400 on the left) and slide here; ReturnCrateToNormalPosition also slides back to
        /// them.
        /// </summary>
        private Point _crate1Pos;
        private Point _crate2Pos;

        private IGraphic _background;

        /// <summary>
        /// One pin graphic per NumPins slot, created only on the first MoveCrates pass and kept for
        /// the whole activity.
        /// </summary>
        private List<IGraphic> _rollerpin;
        private IText _vocabWord1;
        private IText _vocabWord2;

        #endregion

        #region State3: StartActivity

        /// <summary>
        /// Crate-choice prompt. Its Started and Stopped handlers, attached in StartActivity, make
        /// the unfinished crates flash while it plays.
        /// </summary>
        private IAudio WW_1;

        #endregion

        #region State4: UnlockTheCrateSetup

        /// <summary>
        /// Index of the next character to spell in _wordToSpell. It is reset in
        /// UnlockTheCrateSetup, goes up by one per key press whether right or wrong, and skips a
        /// space in UnlockTheCrate. When it reaches _numLettersInVocabWord the spelling is over.
        /// </summary>
        private int _correctCount;
        private int _numLettersInVocabWord;
        /// <summary>
        /// Used only to work out _topCenterOfScreen: 400 - 272 / 2 gives (264, 10).
        /// </summary>
        private int _sWidth;
        /// <summary>
        /// Taken from the chosen crate's displayed text, so it matches the question picked through
        /// indexSuffix. Spaces count as characters.
        /// </summary>
        private string _wordToSpell;
        private Point _topCenterOfScreen;

        private IAudio _zoomBackSfx;

        private IAudio _zoomForwardSfx;

        /// <summary>
        /// Both load the same asset name under different audio types. The Instruction-typed
        /// _vocabWordL1 is played only for students whose L1 is not English.
        /// </summary>
        private IAudio _vocabWord;
        private IAudio _vocabWordL1;

        private IAudio _instruct3;

        private IAudio _instruct5;
        /// <summary>
        /// Created once by InitKeyboard and reused for both crates. Its KeyPressed handler drives
        /// the letter states.
        /// </summary>
        private IKeyboardSprite _keyboard;
        /// <summary>
        /// One underscore per character of the word, spaces included. Space slots are created but
        /// never positioned by PlaceUnderscores.
        /// </summary>
        private List<IGraphic> _underscores;

        private IAudio _incorrectSfx;

        private IAudio _correctLetterAudio;

        private IAudio _correctSfx;
        /// <summary>
        /// Three reward clips. A random one plays after spelling finishes, and after a correct
        /// definition picked on the first try.
        /// </summary>
        private List<IAudio> _rewards;

        #endregion

        #region State8: OpenTheCrate

        /// <summary>
        /// Counts full-screen plays of the current crate's video and is reset in OpenTheCrate.
        /// After the first play the replay button stays; after the second it is disposed.
        /// </summary>
        private int _videoPlayCount;
        /// <summary>
        /// The small in-crate video size, set per crate in OpenTheCrate and restored after each
        /// full-screen play.
        /// </summary>
        private double _vidWidthReduc;
        private double _vidHeightReduc;

        private IAudio _instruct6;

        private IAudio _crateOpenSfx;
        private IGraphic _playButton;
        private IGraphic _playButtonHi;
        private IAnimation _openCrate;
        private Point _crateVidPos;
        private IVideo _video;
        /// <summary>
        /// Stays true until a wrong definition is confirmed, then goes back to true when the crate
        /// is finished. While false, pressing an answer submits at once, no reward plays, and the
        /// L1 word and translation are added.
        /// </summary>
        private bool _correctOnFirstTry = true;

        #endregion

        #region State9: PlayCrateVideo

        private IAudio _instruct7;
        private IAudio _moveOnAudio;
        /// <summary>
        /// Created lazily the first time a video plays full screen, then shown and hidden for each
        /// play.
        /// </summary>
        private IRectangleSprite _videoLetterBoxBackground;

        #endregion

        #region State10: SelectDefinition

        private IGraphic _questionPanel;
        private IAudio _instruct8;
        private IText _targetText;
        private List<IText> _possibleDefinitions;
        private List<IAudio> _definitionsAudio;
        private IAudio _translationDefinitionAudio;
        /// <summary>
        /// Permutation of answer slots, shuffled in place each time SelectDefinition lays out the
        /// panel. It only moves buttons; index 0 always holds the correct definition.
        /// </summary>
        private List<int> _definitionOrder = new List<int>() { 0, 1, 2 };
        private List<IButtonSprite> _answerButtons;
        private IButtonSprite _checkmark;
        private IButtonSprite _checkmarkSelected;
        /// <summary>
        /// Index into _answerButtons of the last pressed answer, where 0 is the correct one. The
        /// checkmark does nothing while this is null.
        /// </summary>
        private int? _definitionPressedIndex;

        #endregion

        #region State12: IncorrectDefinitionSelected

        private IAudio _incorrectDef;
        private IAudio _instruct10;

        #endregion

        #region State13: FinishActivity

        private IAudio _greatJob;
        private IAudio _instruct11;
        private IAudio _letsgo;

        #endregion

        /// <summary>
        /// Only wires the data provider. Sprites and audio are created inside the state steps.
        /// </summary>
        public WordWarehouse(ActivityDependencies dependencies) : base(dependencies)
        {
            _dynamicDataProvider = new WordWarehouseDataProvider(DynamicDataProvider);
        }

        protected override void Init()
        {
        }

        #region 

        /// <summary>
        /// Protected read-only views of live sprites. Each returns whatever its field holds at the
        /// moment, which is null before the state that creates it has run.
        /// </summary>
        protected IGraphic test_Crates1 { get { return _crate1; } }
        protected IGraphic test_Crates2 { get { return _crate2; } }
        protected IText test_vocabWord1 { get { return _vocabWord1; } }
        protected IText test_vocabWord2 { get { return _vocabWord2; } }
        protected IKeyboardSprite test_keyboard { get { return _keyboard; } }
        protected IGraphic test_playButton { get { return _playButton; } }
        protected List<IText> test_possibleDefinitions { get { return _possibleDefinitions; } }
        protected List<IButtonSprite> test_answerButtons { get { return _answerButtons; } }
        protected IButtonSprite test_checkmark { get { return _checkmark; } }

        #endregion

        /// <summary>
        /// Loads the intro video and the dataset in step 0, plays the video and waits in step 1,
        /// and moves to MoveCrates in step 2.
        /// </summary>
        [State(IntroVideoStateIndex)]
        public void IntroVideo()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _introVideo = InitializeVideo("WW_IntroVideo");
                    // Loaded here, before anything else reads _dataSetInfo. MoveCrates depends on
                    // it for the crate words.
                    _dataSetInfo = _dynamicDataProvider.GetDatasetData(DataSet);
                    break;
                case 1:
                    _introVideo.Location = new Point(0, 0);
                    StateManager.WaitFor(_introVideo.Play());
                    break;
                case 2:
                    StateManager.GoToNextState();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Runs on the first entry and again after each finished crate. On the first pass the
        /// crates slide in on the rollers; on later passes step 1 jumps to step 5, which places the
        /// crates directly.
        /// </summary>
        [State(MoveCratesStateIndex)]
        public void MoveCrates()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Crates are recreated on every pass because RemoveCrates disposed them. A
                    // finished crate gets its dim graphic.
                    _background = InitializeGraphic("WW_background");
                    _crate1 = InitializeGraphic(!_crate1Complete ? "WW_crate1" : "WW_crate1_dim");
                    _crate2 = InitializeGraphic(!_crate2Complete ? "WW_crate2" : "WW_crate2_dim");

                    _crate1Pos = new Point(21, 109);
                    _crate2Pos = new Point(374, 143);

                    // initialize text but use empty string as default and fill in text later 
                    _vocabWord1 = InitializeText(string.Empty, _crate1);
                    // The text sprites are children of the crates, so they are recreated with them
                    // and their Location in step 1 is relative to the crate.
                    _vocabWord2 = InitializeText(string.Empty, _crate2);

                    // Pins and conveyor sounds survive across passes, so they are loaded only
                    // once. The same flag also guards their layout in step 1.
                    if (!_rollerpinsInitialized)
                    {
                        _rollerpin = new List<IGraphic>();

                        for (int i = 0; i < NumPins; i++)
                        {
                            _rollerpin.Add(InitializeGraphic("WW_rollerpin"));
                        }
                        
                        _rollerPinSfx = InitializeAudio("WW_conveyor_sfx");
                        _backgroundNoise = InitializeAudio("WW_background_noise", AudioType.Sfx, AudioRequirement.Mandatory, true);
                    }

                    break;
                case 1:
                    // Input stays off until StartActivity enables it, so crates cannot be pressed
                    // while they move.
                    UserInput.Disable();

                    _background.Location = new Point(0, 0);

                    // One glow effect shared by both crates and, later, by the underscores.
                    _dropShadow = new GlowEffect { GlowColor = new Color(255, 237, 230, 44) };
                    _crate1.Location = new Point(1200, 109);
                    _crate1.ZIndex = CrateZIndex;
                    ((IHighlightable)_crate1).HighlightEffect = _dropShadow;
                    // highlight when tap occurs
                    _crate1.PressBegan += (s, e) => ((IHighlightable)_crate1).Highlight();
                    // Highlight on press start, remove it on press end, and go to the spelling
                    // setup on a full press. These handlers are attached to the new crate sprites
                    // on each pass.
                    _crate1.PressEnded += (s, e) => ((IHighlightable)_crate1).Unhighlight();
                    _crate1.Pressed += (sender, args) => Crate1Open();
                    _crate2.Location = new Point(-400, 143);
                    _crate2.ZIndex = CrateZIndex + 1;
                    ((IHighlightable)_crate2).HighlightEffect = _dropShadow;
                    // highlight when tap occurs
                    _crate2.PressBegan += (s, e) => ((IHighlightable)_crate2).Highlight();
                    _crate2.PressEnded += (s, e) => ((IHighlightable)_crate2).Unhighlight();
                    _crate2.Pressed += (sender, args) => Crate2Open();
                    // The question with the longer target word goes to crate 2. For example, if
                    // Questions[0] is "warehouse" (9 letters) and Questions[1] is "crate" (5),
                    // indexSuffix becomes {2, 1}: crate 1 shows question 2 and crate 2 shows
                    // question 1. Equal lengths keep the order {1, 2}.
                    if (_dataSetInfo.Questions[0].TargetText.Length > _dataSetInfo.Questions[1].TargetText.Length)
                    {
                        indexSuffix[0] = 2;
                        indexSuffix[1] = 1;
                    }
                    else
                    {
                        indexSuffix[0] = 1;
                        indexSuffix[1] = 2;
                    }
                    // Subtract 1 to turn the 1-based suffix back into a question index.
                    _vocabWord1.SetText(_dataSetInfo.Questions[indexSuffix[0] - 1].TargetText);
                    _vocabWord1.FontSize = 48;
                    // The text is sized to its crate and centred both ways, so the word fills the
                    // crate face.
                    _vocabWord1.Width = _crate1.Width;
                    _vocabWord1.Height = _crate1.Height;
                    _vocabWord1.TextAlignment = TextAlignment.Center;
                    _vocabWord1.VerticalContentAlignment = VerticalContentAlignment.Center;
                    _vocabWord1.Location = new Point(0, 0);
                    _vocabWord2.SetText(_dataSetInfo.Questions[indexSuffix[1] - 1].TargetText);
                    _vocabWord2.FontSize = 48;
                    _vocabWord2.Width = _crate2.Width;
                    _vocabWord2.Height = _crate2.Height;
                    _vocabWord2.TextAlignment = TextAlignment.Center;
                    _vocabWord2.VerticalContentAlignment = VerticalContentAlignment.Center;
                    _vocabWord2.Location = new Point(0, 0);

                    if (!_rollerpinsInitialized)
                    {
                        for (int i = 0; i < NumPins; i++)
                        {
                            // Pins are set side by side along the bottom edge. y = 600 - height /
                            // 2 - 7 keeps them just above the bottom after their registration
                            // point is centred vertically on the next line.
                            _rollerpin[i].Location = new Point(RollerLeftShift + _rollerpin[i].Width * i, 600 - _rollerpin[i].Height / 2 - RollerVerticalShift);
                            _rollerpin[i].CenterRegPoint(false, true);
                            // Pin i starts turned by i times a random amount drawn with bounds 6
                            // and IncorrectDefinitionStateIndex (12), so the pins do not all look
                            // alike.
                            _rollerpin[i].Rotate(i * RandomFactory.Next(6, IncorrectDefinitionStateIndex));
                        }

                        // Rotates every pin by 6 on each call while registered. It is registered
                        // during crate slides and unregistered when they end.
                        rollerpinRotateDelegate = () =>
                            {
                                foreach (var rollerpin in _rollerpin)
                                {
                                    rollerpin.Rotate(6);
                                }
                            };

                        _rollerpinsInitialized = true;
                    }

                    // if the student comes back after finishing a crate, the two crates will be already positioned correctly, so don't move them at all
                    if (_crate1Complete || _crate2Complete)
                        StateManager.GoToInteraction(5);

                    // Runs on both paths. On the return path GoToInteraction(5) has already been
                    // requested above and does not stop this method, so the rollers are registered
                    // briefly and step 5 unregisters them.
                    StateManager.RegisterAction(rollerpinRotateDelegate);

                    //play sfx noises
                    StartBackgroundNoises();

                    break;
                case 2:
                    // Because later passes jump from step 1 to step 5, this dispose happens only
                    // on the first pass.
                    _introVideo.Dispose();
                    // Both slides take 1000 ms, so waiting on crate 2's slide also covers crate
                    // 1's.
                    _crate1.SlideTo(_crate1Pos, 1000);
                    AudioManager.PlaySfx(_rollerPinSfx, .5f);

                    StateManager.WaitFor(_crate2.SlideTo(_crate2Pos, 1000));
                    break;
                case 3:
                    // The crates have arrived: stop the conveyor sound and the roller turning.
                    AudioManager.InterruptNonSingleChannelSfx();
                    StateManager.UnRegisterAction(rollerpinRotateDelegate);
                    break;

                case 4:
                    StateManager.GoToState(StartActivityStateIndex);
                    break;

                // coming from the top of the state, after one crate has already been finished
                case 5:
                    // Return path: no slide, so the crates are put straight at their rest
                    // positions.
                    StateManager.UnRegisterAction(rollerpinRotateDelegate);
                    _crate1.Location = _crate1Pos;
                    _crate2.Location = _crate2Pos;
                    StateManager.GoToState(StartActivityStateIndex);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Prompts the student to pick a crate. A crate press calls Crate1Open or Crate2Open, which
        /// leaves this state; otherwise it idles in the default branch after the timeout starts.
        /// </summary>
        [State(StartActivityStateIndex)]
        public void StartActivity()
        {
            switch (StateManager.Interaction)
            {
                // initialize audio, flash graphics, enable input
                case 0:
                    // Re-created on each entry, so the flashing handlers below are attached to a
                    // fresh audio instance every time.
                    WW_1 = InitializeAudio("WW_1", AudioType.Content, AudioRequirement.Mandatory, true);
                    WW_1.Started += (sender, args) =>
                        {
                            if (!_crate1Complete)
                                _crate1.StartFlashing();
                            if (!_crate2Complete)
                                _crate2.StartFlashing();
                        };

                    // Stops flashing on both crates, including a finished one that never flashed.
                    WW_1.Stopped += (sender, args) =>
                        {
                            _crate1.StopFlashing();
                            _crate2.StopFlashing();
                        };
                    // Global input is enabled first; each crate is then enabled only if it is not
                    // finished, so a finished crate cannot be chosen again.
                    UserInput.Enable();

                    // only enable crates that have not been selected already
                    if (!_crate1Complete)
                        _crate1.Enable();
                    if (!_crate2Complete)
                        _crate2.Enable();
                    
                    break;
                // play audio, enable timeout
                case 1:
                    AudioManager.PlayInstruction(WW_1);
                    break;
                case 2:
                    NavBar.LegacyShow(false);
                    break;
                case 3:
                    // Starts a 15000 ms (15 s) timeout once the prompt has been issued.
                    TimeOutManager.Start(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Prepares the spelling task for the chosen crate: loads the word audio and underscores,
        /// moves the other crate away, shrinks the chosen crate to the top, then shows the keyboard
        /// before handing over to UnlockTheCrate.
        /// </summary>
        [State(UnlockTheCrateSetupStateIndex)]
        public void UnlockTheCrateSetup()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Input stays off through the whole setup and is enabled again in step 6, once
                    // the keyboard is shown.
                    UserInput.Disable();
                    _correctCount = 0;
                    _sWidth = 272;
                    // The word to spell is read back from the chosen crate's text, which
                    // MoveCrates filled from the question picked by indexSuffix.
                    if (_lastClickedCrate == Crates.Crate1)
                        _wordToSpell = _vocabWord1.GetText();
                    if (_lastClickedCrate == Crates.Crate2)
                        _wordToSpell = _vocabWord2.GetText();
                    _topCenterOfScreen = new Point(400 - (_sWidth / 2), 10);

                    // The word audio is chosen by the same indexSuffix slot as the text, so sound
                    // and spelling match.
                    if (_lastClickedCrate == Crates.Crate1)
                    {
                        _vocabWord = InitializeAudio("TargetWord" + indexSuffix[0], AudioType.Content, AudioRequirement.Mandatory, true);
                        _vocabWordL1 = InitializeAudio("TargetWord" + indexSuffix[0], AudioType.Instruction, AudioRequirement.Mandatory, true);
                    }
                    else
                    {
                        _vocabWord = InitializeAudio("TargetWord" + indexSuffix[1], AudioType.Content, AudioRequirement.Mandatory, true);
                        _vocabWordL1 = InitializeAudio("TargetWord" + indexSuffix[1], AudioType.Instruction, AudioRequirement.Mandatory, true);
                    }
                    
                    _zoomBackSfx = InitializeAudio("WW_zoom_back_sfx");
                    _zoomForwardSfx = InitializeAudio("WW_zoom_forward_sfx");

                    _instruct3 = InitializeAudio("WW_12", AudioType.Content, AudioRequirement.Mandatory, true);
                    _instruct5 = InitializeAudio("WW_5", AudioType.Content, AudioRequirement.Mandatory, true);

                    // Creates the keyboard only on the first crate; on the second crate the
                    // existing one is reused.
                    InitKeyboard();
                    _underscores = new List<IGraphic>();
                    // One underscore per character; the loop below also attaches a highlight
                    // sprite to each one.
                    _numLettersInVocabWord = _wordToSpell.Length;
                    _underscores = new List<IGraphic>();
                    for (int i = 0; i < _numLettersInVocabWord; i++)
                    {
                        _underscores.Add(InitializeGraphic("WW_underscore"));
                        _underscores[i].HighlightEffect = _dropShadow;
                        _underscores[i].HighlightSprite = InitializeGraphic("WW_underscore_hi", _underscores[i]);
                        _underscores[i].HighlightSprite.RegPoint = new Point(6, 7);
                    }

                    _incorrectSfx = InitializeAudio("WW_incorrect_sfx");
                    _correctLetterAudio = InitializeAudio("WW_4", AudioType.Content, AudioRequirement.Mandatory, true);
                    _correctSfx = InitializeAudio("WW_correct");
                    // Pool of three rewards drawn at random in OpenTheCrate and
                    // CorrectDefinitionSelected.
                    _rewards = new List<IAudio>() {
                                        InitializeAudio("WW_Reward1", AudioType.Content, AudioRequirement.Mandatory, true),
                                        InitializeAudio("WW_Reward2", AudioType.Content, AudioRequirement.Mandatory, true),
                                        InitializeAudio("WW_Reward3", AudioType.Content, AudioRequirement.Mandatory, true)
                                    };

                    break;

                case 1:
                    // Clears the stage: if crate 2 was chosen, crate 1 slides left to x -500 over
                    // 1500 ms. If crate 1 was chosen, crate 2 rides the rollers right to x 1200
                    // over 2000 ms, and only that case turns the pins.
                    if (_lastClickedCrate == Crates.Crate2)
                        StateManager.WaitFor(_crate1.SlideTo(new Point(-500, 109), 1500));
                    if (_lastClickedCrate == Crates.Crate1)
                    {
                        StateManager.RegisterAction(rollerpinRotateDelegate);
                        StateManager.WaitFor(_crate2.SlideTo(new Point(1200, 143), 2000));
                    }
                    
                    // The conveyor sound plays in both cases and is cut in step 2.
                    AudioManager.PlaySfx(_rollerPinSfx, .5f);
                    
                    break;
                case 2:
                    // Unregistering is done on both paths; when crate 2 was chosen the action was
                    // never registered here.
                    AudioManager.InterruptNonSingleChannelSfx();
                    StateManager.UnRegisterAction(rollerpinRotateDelegate);
                    break;
                case 3:
                    // The zoom sound is waited on together with the resize and slide waits added
                    // by ShrinkAndCenterCrate.
                    StateManager.WaitFor(AudioManager.PlaySfx(_zoomBackSfx, .5f));

                    ShrinkAndCenterCrate(_lastClickedCrate);
                    break;

                // Underscores go under the shrunken crate before the instruction plays.
                case 4:
                    // get the crate ready for the target word
                    PlaceUnderscores();
                    break;
                case 5:
                    // Plays the spelling instruction followed by the target word as one sequence
                    // and waits for it to finish.
                    StateManager.WaitFor(AudioManager.PlayInstruction(new AudioSequence(_instruct3, _vocabWord)));
                    break;

                // Lays out the keys. On a touch screen the keyboard is centred on the 800-wide
                // screen (x = 400 - width / 2) and slides from y 600 up to 350 over 500 ms;
                // otherwise it is placed offscreen but still made visible and enabled below.
                case 6:
                    // place keyboard in final location
                    _keyboard.LayoutKeys(new Point(0, -7), 41, 10, 63, 50, 24);

                    // slide keyboard on screen
                    if (IsTouchScreen)
                    {
                        _keyboard.Location = new Point(400 - _keyboard.Width / 2, 600);
                        _keyboard.SlideTo(new Point(400 - _keyboard.Width / 2, 350), 500);
                    }
                    else
                    {
                        _keyboard.Location = SpriteConstants.OffscreenLocation;
                    }

                    _keyboard.Visible = true;
                    EnableOnscreenKeyboardButtons();

                    UserInput.Enable();
                    break;

                // Empty step; the next interaction moves on to UnlockTheCrate.
                case 7:
                    break;
                case 8:
                    StateManager.GoToNextState();
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Waits for one letter. It is entered from the setup and again after each letter state
        /// until the word is complete.
        /// </summary>
        [State(UnlockTheCrateStateIndex)]
        public void UnlockTheCrate()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The keyboard was disabled by the key press handler, so it is re-enabled for
                    // each letter.
                    EnableOnscreenKeyboardButtons();
                    // Skips one space so the flashing underscore lands on a letter. For "ice
                    // cream", after "e" at index 2 the count becomes 3, which is a space, so it
                    // moves to 4 and underscore 4 ("c") flashes.
                    if (_wordToSpell.Substring(_correctCount, 1) == " ")
                        _correctCount++;
                    _underscores[_correctCount].StartFlashing();
                    break;
                case 1:
                    // Enables input with a 15000 ms timeout while waiting for a key.
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Shows the typed letter above its underscore and advances. Step 1 leaves for OpenTheCrate
        /// when the word is complete; otherwise it falls through to step 2, which goes back to
        /// UnlockTheCrate.
        /// </summary>
        [State(CorrectLetterStateIndex)]
        public void CorrectLetterSelected()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    DisplayCorrectLetter(_correctCount);
                    _correctCount++;
                    AudioManager.PlaySfx(_correctSfx, .5f);
                    break;
                case 1:
                    // For a 3-letter word, the third correct press makes _correctCount 3, which
                    // equals the length, so the crate opens.
                    if (_correctCount < _numLettersInVocabWord) { break; }
                    StateManager.GoToState(OpenTheCrateStateIndex);
                    break;
                case 2:
                    StateManager.GoToState(UnlockTheCrateStateIndex);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// A wrong key still fills in the correct letter and advances, so the word is always
        /// complete after one press per letter. An extra instruction clip plays before returning.
        /// </summary>
        [State(IncorrectLetterStateIndex)]
        public void IncorrectLetterSelected()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    StateManager.WaitFor(AudioManager.PlaySfx(_incorrectSfx, .5f));
                    break;
                case 1:
                    // The same helper as the correct path shows the expected letter, not the one
                    // that was typed.
                    DisplayCorrectLetter(_correctCount);
                    _correctCount++;
                    StateManager.WaitFor(AudioManager.PlayInstruction(_correctLetterAudio));
                    break;
                case 2:
                    if (_correctCount < _numLettersInVocabWord)
                    {
                        // Sets the instruction to be used as the last instruction before going
                        // back to wait for the next letter.
                        AudioManager.SetLastInstruction(_instruct5);
                        StateManager.GoToState(UnlockTheCrateStateIndex);
                    }
                    else
                    {
                        StateManager.GoToState(OpenTheCrateStateIndex);
                    }
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Rewards the finished word, moves the crate back, plays the opening animation, and places
        /// the video and a play button inside the crate. Pressing the button leaves for the
        /// PlayVideo state.
        /// </summary>
        [State(OpenTheCrateStateIndex)]
        public void OpenTheCrate()
        {
            switch (StateManager.Interaction)
            {
                // load audio, play button with their actions
                // play the crate open animation and player reward
                case 0:
                    // Resets the play count for this crate, so the replay rules in the PlayVideo
                    // state start fresh.
                    DisableUserInput();
                    _videoPlayCount = 0;
                    _instruct6 = InitializeAudio("WW_6", AudioType.Content, AudioRequirement.Mandatory, true);
                    _crateOpenSfx = InitializeAudio("WW_crateOpenSfx", AudioType.Sfx, AudioRequirement.Mandatory, true);
                    _playButton = InitializeGraphic("WW_playbutton");
                    _playButtonHi = InitializeGraphic("WW_playbutton_hi", _playButton);
                    _playButton.HighlightSprite = _playButtonHi;
                    _playButton.PressBegan += (sender, args) => ((IHighlightable)_playButton).Highlight();
                    _playButton.PressEnded += (sender, args) => ((IHighlightable)_playButton).Unhighlight();
                    // Each entry to this state creates a new play button and attaches new handlers
                    // to it; the previous button was disposed before the next crate.
                    _playButton.Pressed += (s, e) => StateManager.GoToState(PlayVideoStateIndex);

                    if (_lastClickedCrate == Crates.Crate1)
                    {
                        _openCrate = InitializeAnimation("WW_open_crate1_anim");
                        _video = InitializeVideo("TargetVideo" + indexSuffix[0]);
                        // Computed now, while the crate still sits at its shrunken top position,
                        // because step 2 moves it back only later. With crate 1 at (284, 10), this
                        // gives (72, 148).
                        _crateVidPos = new Point(_crate1.X - 212, _crate1.Y + 138);
                    }
                    else
                    {
                        _openCrate = InitializeAnimation("WW_open_crate2_anim");
                        _video = InitializeVideo("TargetVideo" + indexSuffix[1]);
                        _crateVidPos = new Point(_crate2.X + 175, _crate2.Y + 181);
                    }

                    // Picks one of the three rewards at random and waits for it to finish.
                    StateManager.WaitFor(AudioManager.PlayInstruction(_rewards[RandomFactory.Next(_rewards.Count)]));
                    break;
                case 1:
                    // Sets the in-crate video size for the chosen crate. These values are reused
                    // after every full-screen play.
                    if (_lastClickedCrate == Crates.Crate1)
                    {
                        _vidWidthReduc = 235;
                        _vidHeightReduc = 215;
                    }
                    else
                    {
                        _vidWidthReduc = 290;
                        _vidHeightReduc = 265;
                    }

                    _video.Resize(_vidWidthReduc, _vidHeightReduc);
                    // Slides the keyboard down to y 600, below the bottom edge.
                    _keyboard.SlideTo(new Point(400 - _keyboard.Width / 2, 600), 500);
                    break;
                case 2:
                    // Adds several waits (resize, crate slide, word scale, word slide), so step 3
                    // starts after the crate is back.
                    ReturnCrateToNormalPosition(_lastClickedCrate);
                    FadeOutUnderscores();
                    break;
                case 3:
                    // Resets crate 1 to the base crate depth.
                    _crate1.ZIndex = 100;

                    // Disposes the underscores, which the previous step had faded out.
                    RemoveUnderscores();

                    if (_lastClickedCrate == Crates.Crate1)
                    {
                        // The animation becomes a child of the crate, so these offsets are
                        // relative to the crate and differ per crate graphic.
                        _openCrate.ChangeParentTo(_crate1);
                        _openCrate.Location = new Point(-23, -111);
                    }
                    else
                    {
                        _openCrate.ChangeParentTo(_crate2);
                        _openCrate.Location = new Point(-372, -146);
                    }
                    _openCrate.ZIndex = OpenCrateZIndex;

                    // Waits for the opening animation while the crate-open sound plays alongside
                    // it.
                    StateManager.WaitFor(_openCrate.Play());
                    AudioManager.PlaySfx(_crateOpenSfx, .5f);

                    _playButton.CenterRegPoint(false, true);

                    break;
                case 4:
                    _video.ZIndex = VideoZIndex;
                    _video.Location = _crateVidPos;

                    if (_lastClickedCrate == Crates.Crate1)
                    {
                        // Centres the button on the crate. The vertical registration point was
                        // centred in step 3, and the highlight's registration point is set to
                        // match just below.
                        _playButton.Location = new Point(_crate1.X + _crate1.Width / 2, _crate1.Y + _crate1.Height / 2);
                    }
                    else
                    {
                        _playButton.Location = new Point(_crate2.X + _crate2.Width / 2, _crate2.Y + _crate2.Height / 2);
                    }
                    // One layer above the video so the button stays pressable over it.
                    _playButton.ZIndex = VideoZIndex + 1;
                    // this is a 64x64 square, and the hi is the standard 141x141 circle
                    _playButton.HighlightSprite.RegPoint = new Point(32, 32);
                    _playButton.Enable();
                    break;
                case 5:
                    // Not waited on; AudioManager_AudioStarted starts the button flashing while
                    // this instruction plays.
                    AudioManager.PlayInstruction(_instruct6);
                    break;
                case 6:
                    // Enables input with a 15000 ms timeout while waiting for the play press.
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Plays the crate video full screen, returns it to the crate, then offers a replay and the
        /// Move On button. OnMoveOnButton leads to SelectDefinition.
        /// </summary>
        [State(PlayVideoStateIndex)]
        public void State8()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Both clips are reloaded on every play because this state is entered again
                    // for a replay.
                    _instruct7 = InitializeAudio("WW_7", AudioType.Content, AudioRequirement.Mandatory, true);
                    _moveOnAudio = InitializeAudio("WW_moveon", AudioType.Content, AudioRequirement.Mandatory, true);
                    // Only for dataset 29, crate 2 and the second viewing: the video is reloaded,
                    // and from the crate-2 asset name.
                    RedownloadProblemVideoIfNeeded();
                    break;
                case 1:
                    // Created once and kept; later plays only toggle its visibility.
                    if (_videoLetterBoxBackground == null)
                    {
                        _videoLetterBoxBackground = InitializeRectangleSprite();
                        _videoLetterBoxBackground.SetColor(Colors.Black);
                        _videoLetterBoxBackground.Width    = 800;
                        _videoLetterBoxBackground.Height   = 600;
                        _videoLetterBoxBackground.Location = new Point(0, 0);
                        _videoLetterBoxBackground.ZIndex   = VideoBackgroundZIndex;
                    }
                    _videoLetterBoxBackground.Visible = true;
                    // An 800 x 450 video on a 600-high screen is centred with (600 - 450) / 2 = 75
                    // pixels above and below.
                    _video.Resize(800, 450);
                    _video.Location = new Point(0, 75);
                    UserInput.Disable();
                    NavBar.LegacyHide();
                    _playButton.Visible = false;

                    break;
                case 2:
                    // Stops the timeout and all audio, so nothing talks over the video.
                    TimeOutManager.Stop();
                    AudioManager.InterruptAllAudio();
                    StateManager.WaitFor(_video.Play());
                    break;
                case 3:
                    // Counts the finished play, then puts the video back at its in-crate size and
                    // position and hides the black backdrop.
                    _video.Stop();
                    _videoPlayCount++;

                    _video.Resize(_vidWidthReduc, _vidHeightReduc);
                    _video.Location = _crateVidPos;
                    _videoLetterBoxBackground.Visible = false;
                    StartBackgroundNoises();
                    break;
                // After the first play the button comes back with a prompt. After the second, the
                // button is disposed, so there can be no third play.
                case 4:
                    // final video play
                    if (_videoPlayCount < 2)
                        _playButton.Visible = true;

                    // WW_7 also makes the button flash through the audio handlers.
                    if (_videoPlayCount == 1)
                        StateManager.WaitFor(AudioManager.PlayInstruction(_instruct7));
                    else if (_videoPlayCount == 2)
                        _playButton.Dispose();

                    break;
                // after first video then enable prompting
                case 5:
                    // Runs after every play: waits for the move-on prompt and shows the Move On
                    // button flashing.
                    StateManager.WaitFor(AudioManager.PlayInstruction(_moveOnAudio));
                    NavBar.EnableButton(NavBarButton.MoveOn, false);
                    NavBar.LegacyShow(false);
                    NavBar.StartFlashing(NavBarButton.MoveOn);
                    break;
                case 6:
                    UserInput.Enable();
                    // Turns off any flashing left on the play button once input returns.
                    if (_playButton != null)
                        _playButton.StopFlashing();
                    NavBar.StopFlashing(NavBarButton.MoveOn);
                    TimeOutManager.Start(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Builds a panel with the target word and three definitions. Button 0 always holds the
        /// correct one, and the buttons are shuffled only in position. Confirming with the
        /// checkmark goes to the correct or incorrect state.
        /// </summary>
        [State(SelectDefinitionStateIndex)]
        public void SelectDefinition()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _instruct8 = InitializeAudio("WW_8", AudioType.Content, AudioRequirement.Mandatory, true);
                    _questionPanel = InitializeGraphic("WW_question_panel");
                    _questionPanel.Location = new Point(-800, 23);
                    _questionPanel.ZIndex = QuestionPanelZIndex;
                    NavBar.StopFlashing(NavBarButton.MoveOn);
                    NavBar.LegacyHide();
                    // Hides the replay button so it cannot be pressed under the panel.
                    _playButton.Visible = false;
                    break;
                case 1:
                    _possibleDefinitions = new List<IText>();
                    _definitionsAudio = new List<IAudio>();
                    // Makes the panel 40 pixels taller than its graphic, leaving room for the
                    // checkmark at the bottom.
                    _questionPanel.Resize(_questionPanel.Width, _questionPanel.Height + 40);
                    _answerButtons = new List<IButtonSprite>();
                    // The three answer buttons are children of the panel; slot 0 gets the target
                    // definition below.
                    for (int i = 0; i < 3; i++) _answerButtons.Add(InitializeButtonSprite("WW_answer_button", "WW_answer_button_hi", null, _questionPanel));
                    _targetText = InitializeText(_wordToSpell, _questionPanel);
                    _targetText.SetHighlightColor(new Color(255, 144, 51, 28));
                    // Chooses the question for the chosen crate. For crate 2 with indexSuffix {2,
                    // 1}, x = 1 becomes 1 - 1 = 0, so Questions[0] is used with audio
                    // "TargetDefinition1", "DistractorDefinition1.1" and
                    // "DistractorDefinition1.2".
                    int x = _lastClickedCrate == Crates.Crate1 ? 0 : 1;
                    x = indexSuffix[x] - 1;
                    _possibleDefinitions.Add(InitializeText(_dataSetInfo.Questions[x].TargetDefinition, 600, 100, Point.Zero, _answerButtons[0]));
                    _possibleDefinitions.Add(InitializeText(_dataSetInfo.Questions[x].Distractor1Definition, 600, 100, Point.Zero, _answerButtons[1]));
                    _possibleDefinitions.Add(InitializeText(_dataSetInfo.Questions[x].Distractor2Definition, 600, 100, Point.Zero, _answerButtons[2]));
                    _translationDefinitionAudio = InitializeAudio("TargetDefinition" + (x + 1), AudioType.Instruction, AudioRequirement.Mandatory, true);
                    _definitionsAudio.Add(InitializeAudio("TargetDefinition" + (x + 1), AudioType.Content, AudioRequirement.Mandatory, true));
                    _definitionsAudio.Add(InitializeAudio("DistractorDefinition" + (x + 1) + ".1", AudioType.Content, AudioRequirement.Mandatory, true));
                    _definitionsAudio.Add(InitializeAudio("DistractorDefinition" + (x + 1) + ".2", AudioType.Content, AudioRequirement.Mandatory, true));
                    _checkmark = InitializeButtonSprite("checkmark_off", "checkmark_hi", "checkmark_pressed", _questionPanel);
                    _checkmarkSelected = InitializeButtonSprite("checkmark_on", null, null, _questionPanel);
                    // Button 0 plays its audio through this separate handler, since the per-button
                    // handler below skips index 0. IncorrectDefinitionSelected removes it, so
                    // after a wrong answer the correct button no longer plays its audio.
                    _answerButtons[0].Pressed += PlayDefinition;
                    for (int i = 0; i < 3; i++)
                    {
                        // A copy of the loop variable, so each lambda keeps its own button index.
                        int ic = i;
                        _answerButtons[i].Vars["Index"] = i;
                        // Keeps only one answer highlighted. In first-try mode it also enables and
                        // highlights the checkmark.
                        _answerButtons[i].PressBegan += (sender, e) =>
                        {
                            if (_correctOnFirstTry)
                            {
                                _checkmark.StopFlashing();
                                _checkmark.Enable();
                                _checkmark.Highlight();
                            }
                            foreach (var button in _answerButtons)
                            {
                                button.Unhighlight();
                            }
                            _answerButtons[ic].Highlight();
                        };
                        // Releasing clears the checkmark state and this button's highlight.
                        _answerButtons[i].PressEnded += (sender, e) =>
                        {
                            _checkmark.Disable();
                            _checkmark.Unhighlight();
                            _answerButtons[ic].Unhighlight();
                        };
                        // Records the choice and plays the distractor audio for a distractor.
                        _answerButtons[i].Pressed += (sender, e) =>
                        {
                            _definitionPressedIndex = ic;
                            if (ic != 0)
                            {
                                AudioManager.Play(_definitionsAudio[ic]);
                            }
                            _answerButtons[ic].Highlight();
                            // In first-try mode the checkmark flashes and waits for confirmation.
                            // After a wrong answer, the press is submitted at once by firing the
                            // checkmark's Pressed.
                            if (_correctOnFirstTry)
                            {
                                _checkmark.StartFlashing();
                                _checkmark.Enable();
                            }
                            else
                            {
                                _checkmark.Disable();
                                _checkmark.FirePressed(null, null);
                            }
                        };
                    }
                    // Swaps to the selected checkmark graphic, then routes by the recorded index:
                    // 0 goes to CorrectDefinition, anything else to IncorrectDefinition.
                    _checkmark.Pressed += (sender, args) =>
                        {
                            _checkmark.StopFlashing();
                            _checkmark.Visible = false;
                            _checkmarkSelected.Visible = true;
                            if (_definitionPressedIndex.HasValue)
                            {
                                if (_definitionPressedIndex.Value == 0)
                                {
                                    AudioManager.InterruptAudioSequence();
                                    _possibleDefinitions[0].Disable();
                                    StateManager.GoToState(CorrectDefinitionStateIndex);
                                }
                                else
                                {
                                    StateManager.GoToState(IncorrectDefinitionStateIndex);
                                }
                            }
                        };
                    // Buttons sit one layer above the panel and their texts two layers above it;
                    // the texts wrap and are left-aligned.
                    for (int i = 0; i < 3; i++)
                    {
                        _answerButtons[i].ZIndex = _questionPanel.ZIndex + 1;
                        _answerButtons[i].Enable();
                        _possibleDefinitions[i].ZIndex = _questionPanel.ZIndex + 2;
                        _possibleDefinitions[i].TextAlignment = TextAlignment.Left;
                        _possibleDefinitions[i].WordWrap = true;
                    }
                    break;
                case 2:
                    NavBar.LegacyShow(false);
                    // Shuffles the list in place, so each layout starts from the previous order.
                    _definitionOrder.Shuffle(RandomFactory);
                    _targetText.Location = new Point(0, 5);
                    _targetText.FontSize = 40;
                    _targetText.Width = _questionPanel.Width;
                    _targetText.TextAlignment = TextAlignment.Center;
                    for (int i = 0; i < 3; i++)
                    {
                        // Row i gets the button at shuffled index ii. The y position is i * height
                        // + 10 * (i + 1) + title height, where 10 is SelectDefinitionStateIndex.
                        // For button height 100 and title height 50, the rows land at y 60, 170
                        // and 280.
                        int ii = _definitionOrder[i];
                        _answerButtons[ii].Location = new Point(15, i * _answerButtons[i].Height + SelectDefinitionStateIndex * (i + 1) + _targetText.Height);
                        // Text width and vertical centring are set on each button's own child
                        // text, so they stay relative to that button wherever it is placed.
                        double possibleWidth = _answerButtons[i].Width - 80;
                        _possibleDefinitions[i].Width = possibleWidth;
                        _possibleDefinitions[i].Location = new Point(40, _answerButtons[i].Height / 2 - _possibleDefinitions[i].NaturalHeight / 2);
                    }
                    // The checkmark is centred horizontally and sits 10 pixels above the panel's
                    // bottom edge; its selected twin shares its place and starts hidden.
                    _checkmark.Location = new Point(_questionPanel.Width / 2 - _checkmark.Width / 2, _questionPanel.Height - _checkmark.Height - 10);
                    _checkmark.ZIndex = _questionPanel.ZIndex + 1;
                    _checkmarkSelected.Location = _checkmark.Location;
                    _checkmarkSelected.ZIndex = _checkmark.ZIndex;
                    _checkmarkSelected.Visible = false;
                    // Slides the panel in from x -800 over 700 ms.
                    _questionPanel.SlideTo(new Point(0, 23), 700);
                    UserInput.Enable();
                    // While the target word plays in this state, AudioManager_AudioStarted
                    // highlights the word text.
                    AudioManager.PlayInstruction(InitializeAudioSequence(_instruct8, _vocabWord));
                    break;
                case 3:
                    // Adds the word in the student's L1 for non-English speakers, then starts the
                    // 15000 ms timeout.
                    if (Student.L1 != Language.English)
                        AudioManager.Play(_vocabWordL1);
                    TimeOutManager.Start(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Confirms the correct definition, replays the word and its definition, marks the crate
        /// finished, and goes either to FinishActivity or back to MoveCrates for the other crate.
        /// </summary>
        [State(CorrectDefinitionStateIndex)]
        public void CorrectDefinitionSelected()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Locks input and the answers first, so the feedback sequence cannot be
                    // interrupted by another press.
                    UserInput.Disable();
                    DisableAnswerButtons();
                    StateManager.WaitFor(AudioManager.PlaySfx(_correctSfx, .5f));
                    // The distractors are always at indices 1 and 2, so they are grayed whatever
                    // order they were shown in.
                    GrayIncorrectDefinitions();
                    ShowCheckmarkOn();
                    break;
                case 1:
                    // The reward plays only on a first-try answer; otherwise this step passes
                    // straight on.
                    if (_correctOnFirstTry)
                    {
                        StateManager.WaitFor(AudioManager.PlayInstruction(_rewards[RandomFactory.Next(3)]));
                    }
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_vocabWord));
                    break;
                case 3:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_definitionsAudio[0]));
                    break;
                case 4:
                    LoggingManager.DebugFormat("L1 Language: {0}", Enum.GetName(typeof(Language), Student.L1));
                    // The L1 word and translation play only after an earlier wrong answer and only
                    // for non-English L1. In every other case steps 5 is skipped by jumping to
                    // step 6.
                    if (!_correctOnFirstTry && Student.L1 != Language.English)
                    {
                        StateManager.WaitFor(AudioManager.PlayInstruction(_vocabWordL1));
                    }
                    else StateManager.GoToInteraction(6);
                    break;
                case 5:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_translationDefinitionAudio));
                    break;
                case 6:
                    _answerButtons[0].Highlight();
                    // Resets first-try mode so the next crate starts clean.
                    _correctOnFirstTry = true;

                    // Marks the chosen crate done; MoveCrates and StartActivity read this flag.
                    if (_lastClickedCrate == Crates.Crate1)
                        _crate1Complete = true;
                    else
                        _crate2Complete = true;

                    // Both done: finish. Otherwise tear down this crate's video, animation, button
                    // and both crate sprites, then rerun MoveCrates, which rebuilds the crates
                    // with the finished one dimmed.
                    if (_crate1Complete && _crate2Complete)
                    {
                        RemoveQuestionPanel();
                        StateManager.GoToState(FinishStateIndex);
                    }
                    else
                    {
                        RemoveQuestionPanel();
                        _video.Dispose();
                        _openCrate.Dispose();
                        _playButton.Dispose();

                        RemoveCrates();
                        StateManager.GoToState(MoveCratesStateIndex);
                    }
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Indices 1 and 2 are always the distractors, whatever their shuffled positions.
        /// </summary>
        private void GrayIncorrectDefinitions()
        {
            _answerButtons[1].Gray();
            _answerButtons[2].Gray();
            _possibleDefinitions[1].Gray();
            _possibleDefinitions[2].Gray();
        }

        private void ShowCheckmarkOn()
        {
            _checkmarkSelected.Visible = true;
            _checkmark.Visible = false;
        }

        /// <summary>
        /// Used after a wrong answer: the checkmark returns to its unselected graphic but stays
        /// disabled, because answer presses now fire it directly.
        /// </summary>
        private void ShowCheckmarkOff()
        {
            _checkmarkSelected.Visible = false;
            _checkmark.Visible = true;
            _checkmark.Disable();
        }

        /// <summary>
        /// Marks the attempt as not first-try, explains the mistake, and leaves only the correct
        /// answer button enabled. Pressing it then submits through the checkmark and reaches
        /// CorrectDefinitionSelected.
        /// </summary>
        [State(IncorrectDefinitionStateIndex)]
        public void IncorrectDefinitionSelected()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _incorrectDef = InitializeAudio("WW_incorrect", AudioType.Content, AudioRequirement.Mandatory, true);
                    _instruct10 = InitializeAudio("WW_10", AudioType.Content, AudioRequirement.Mandatory, true);
                    _correctOnFirstTry = false;
                    break;
                case 1:
                    // Detaches the extra audio handler from the correct button before the retry.
                    _answerButtons[0].Pressed -= PlayDefinition;
                    DisableAnswerButtons();
                    foreach (var button in _answerButtons)
                    {
                        button.Unhighlight();
                    }
                    GrayIncorrectDefinitions();
                    ShowCheckmarkOff();
                    // Cuts any definition audio so the incorrect sound is heard on its own.
                    AudioManager.InterruptAudio();
                    StateManager.WaitFor(AudioManager.PlaySfx(_incorrectSfx));
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_incorrectDef));
                    break;
                case 3:
                    // Flashes the correct answer while the retry instruction plays; the audio
                    // handlers also start and stop this flashing for WW_10.
                    _answerButtons[0].StartFlashing();
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct10));
                    break;
                case 4:
                    // Only button 0 is enabled again, so the retry can only pick the correct
                    // definition.
                    _answerButtons[0].Enable();
                    _answerButtons[0].StopFlashing();
                    break;
                case 5:
                    TimeOutManager.Start(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Praises the student, removes the definition texts, then shows and flashes the Exit
        /// button.
        /// </summary>
        [State(FinishStateIndex)]
        public void FinishActivity()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _greatJob = InitializeAudio("WW_Reward2", AudioType.Content, AudioRequirement.Mandatory, true);
                    _instruct11 = InitializeAudio("WW_11", AudioType.Content, AudioRequirement.Mandatory, true);
                    _letsgo = InitializeAudio("WW_letsgo", AudioType.Content, AudioRequirement.Mandatory, true);
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_greatJob));
                    // Disposes the definition texts; the question panel was already removed in
                    // CorrectDefinitionSelected.
                    RemoveDefinitions();
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct11));
                    // Exit is enabled and shown while the closing instruction plays, and user
                    // input is turned back on.
                    NavBar.EnableButton(NavBarButton.Exit, false);
                    NavBar.LegacyShow(false);
                    UserInput.Enable();
                    break;
                case 3:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_letsgo));
                    NavBar.StartFlashing(NavBarButton.Exit);
                    break;
                case 4:
                    break;
                case 6:
                    TimeOutManager.Start(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Matches clips by the asset names passed to InitializeAudio, so renaming an asset also
        /// requires changing these strings. Each name starts the flashing of the element its prompt
        /// refers to.
        /// </summary>
        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            if (e.AudioRecord.Name == "WW_6")
            {
                _playButton.StartFlashing();
            }

            if (e.AudioRecord.Name == "WW_7")
            {
                _playButton.StartFlashing();
            }

            if (e.AudioRecord.Name == "WW_10")
            {
                _answerButtons[0].StartFlashing();
            }

            if (e.AudioRecord.Name == "WW_moveon")
            {
                NavBar.StartFlashing(NavBarButton.MoveOn);
            }
            else if (StateManager.State == SelectDefinitionStateIndex)
            {
                // During SelectDefinition, either crate's target word audio highlights the word on
                // the panel. This includes the L1 copy, since it shares the asset name.
                if (e.AudioRecord.Name == "TargetWord" + indexSuffix[0] || e.AudioRecord.Name == "TargetWord" + indexSuffix[1])
                {
                    _targetText.HighlightAllText();
                }
            }
        }

        /// <summary>
        /// Mirrors AudioManager_AudioStarted and stops what it started, using the same name checks.
        /// </summary>
        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            if (e.AudioRecord.Name == "WW_6")
            {
                _playButton.StopFlashing();
            }

            if (e.AudioRecord.Name == "WW_7")
            {
                _playButton.StopFlashing();
            }

            if (e.AudioRecord.Name == "WW_10")
            {
                _answerButtons[0].StopFlashing();
            }

            if (e.AudioRecord.Name == "WW_moveon")
            {
                NavBar.StopFlashing(NavBarButton.MoveOn);
            }
            else if (StateManager.State == SelectDefinitionStateIndex)
            {
                if (e.AudioRecord.Name == "TargetWord" + indexSuffix[0] || e.AudioRecord.Name == "TargetWord" + indexSuffix[1])
                {
                    _targetText.UnHighlightAllText();
                    
                }
            }
        }

        /// <summary>
        /// Leaving the video goes to the definition panel and hides and disables the Move On button
        /// again.
        /// </summary>
        public override void OnMoveOnButton()
        {
            base.OnMoveOnButton();
            StateManager.GoToState(SelectDefinitionStateIndex);
            NavBar.LegacyHide();
            NavBar.StopFlashing(NavBarButton.MoveOn);
            NavBar.DisableButton(NavBarButton.MoveOn);
        }

        /// <summary>
        /// Attached only to button 0 and removed after a wrong answer; it plays the correct
        /// definition's audio.
        /// </summary>
        private void PlayDefinition(object s, PressEventArgs e)
        {
            AudioManager.Play(_definitionsAudio[0]);
        }

        /// <summary>
        /// Cuts the prompt, disables both crates so a second press cannot re-enter, records the
        /// choice, and starts the spelling setup.
        /// </summary>
        private void Crate1Open()
        {
            AudioManager.InterruptAudio();
            _crate1.Disable();
            _crate2.Disable();
            _lastClickedCrate = Crates.Crate1;
            StateManager.GoToState(UnlockTheCrateSetupStateIndex);
        }

        /// <summary>
        /// Same as Crate1Open, but for crate 2.
        /// </summary>
        private void Crate2Open()
        {
            AudioManager.InterruptAudio();
            _crate1.Disable();
            _crate2.Disable();
            _lastClickedCrate = Crates.Crate2;
            StateManager.GoToState(UnlockTheCrateSetupStateIndex);
        }

        private void DisableAnswerButtons()
        {
            foreach (IButtonSprite answerButton in _answerButtons)
            {
                answerButton.Disable();
            }
        }

        /// <summary>
        /// Creates a new text as a child of the underscore at index and shows that character of the
        /// word, centred in a 69-wide box offset above the line.
        /// </summary>
        private void DisplayCorrectLetter(int index)
        {
            IText correctLetter = InitializeText(string.Empty, 50, _underscores[index]);
            correctLetter.SetText(_wordToSpell.Substring(index, 1));
            correctLetter.TextAlignment = TextAlignment.Center;
            correctLetter.Width = 69;
            correctLetter.Location = new Point(-14, -55);
        }

        private void DisableOnscreenKeyboardButtons()
        {
            _keyboard.Disable();
        }

        /// <summary>
        /// Returns early when the panel is null or has no children; otherwise it hides the panel
        /// and disposes it.
        /// </summary>
        private void RemoveQuestionPanel()
        {
            if (_questionPanel == null || _questionPanel.Children.Count == 0)
                return;

            _questionPanel.Visible = false;
            _questionPanel.Dispose();
        }
        
        private void EnableOnscreenKeyboardButtons()
        {
            _keyboard.Enable();
        }

        private void FadeOutUnderscores()
        {
            // as student is getting the letters correct, fade out the underscore graphics below each correct letter to make room for the target word
            foreach (IGraphic image in _underscores)
                image.FadeOut(750);
        }

        /// <summary>
        /// Builds the keyboard only once. A key press stops the current underscore flashing,
        /// disables the keys, and routes to the correct or incorrect letter state.
        /// </summary>
        private void InitKeyboard()
        {
            if (_keyboard != null) return;
            _keyboard = InitializeKeyboard("WW_keyboard", "WW_keyboard_button", "WW_keyboard_button_hi", "WW_keyboard_button_hi");
            _keyboard.Visible = false;
            _keyboard.ZIndex = KeyboardZIndex;
            _keyboard.KeyPressBegan += (s, e) => AudioManager.InterruptAudio();
            _keyboard.KeyPressed += (s, e) =>
                {
                    // stop flashing on correct
                    _underscores[_correctCount].StopFlashing();
                    DisableOnscreenKeyboardButtons();

                    StateManager.GoToState(IsCorrectLetter(e.LastInputChar.ToString()) ? CorrectLetterStateIndex : IncorrectLetterStateIndex);
                };
        }

        /// <summary>
        /// Uses ordinal equality of one-character strings, so the typed character's case must match
        /// the word's.
        /// </summary>
        private bool IsCorrectLetter(string letter)
        {
            return letter == _wordToSpell.Substring(_correctCount, 1);
        }

        /// <summary>
        /// Centres the row around x 405 with integer arithmetic, stepping 50 pixels per character.
        /// For 5 letters, x starts at 405 - 250 / 2 = 280 and goes 280, 330, 380, 430, 480. A space
        /// keeps its step but its underscore is not placed.
        /// </summary>
        private void PlaceUnderscores()
        {
            int x = 405 - (50 * _numLettersInVocabWord / 2);
            const int y = 290;

            for (int index = 0; index < _underscores.Count; index++)
            {
                if (_wordToSpell.Substring(index, 1) != " ")
                {
                    _underscores[index].Location = new Point(x, y);
                    _underscores[index].ZIndex = UnderscoresZIndex;
                }

                // increase x pos for next underscore
                x += 50;
            }
        }

        /// <summary>
        /// Disposes the current video before loading a new instance, so the old one does not stay
        /// behind. Only the depth is set here, since the PlayVideo state's step 1 sets size and
        /// position afterwards.
        /// </summary>
        private void RedownloadProblemVideoIfNeeded()
        {
            if (DataSet == 29 && _lastClickedCrate == Crates.Crate2 && _videoPlayCount == 1)
            {
                if (_video != null)
                    _video.Dispose();
                _video = InitializeVideo("TargetVideo" + indexSuffix[1]);
                _video.ZIndex = VideoZIndex;
            }
        }

        /// <summary>
        /// Both crate sprites go; MoveCrates creates them again on its next pass.
        /// </summary>
        private void RemoveCrates()
        {
            _crate1.Dispose();
            _crate2.Dispose();
        }

        private void RemoveDefinitions()
        {
            foreach (var definition in _possibleDefinitions)
                definition.Dispose();
        }

        private void RemoveUnderscores()
        {
            foreach (IGraphic image in _underscores)
                image.Dispose();
        }

        // when a letter is selected correctly, move the selected crate back to its original position
        private void ReturnCrateToNormalPosition(Crates crate)
        {
            // Starts the zoom sound and queues waits for the crate's return to natural size (scale
            // 1) and rest position, and for the word's scale and slide. Crate 2 is also raised one
            // layer above the base depth.
            AudioManager.PlaySfx(_zoomForwardSfx, .5f);

            // move crate back and fade out text 
            if (crate == Crates.Crate1)
            {
                _vocabWord1.FadeOut(800);
                ResizeAndWait(_crate1, 1, 1000);
                StateManager.WaitFor(_crate1.SlideTo(_crate1Pos, 1000));
                StateManager.WaitFor(_vocabWord1.ScaleTo(1.3, 1000, EaseType.Linear));
                StateManager.WaitFor(_vocabWord1.SlideTo(VocabWord1SlidePoint, 1000));
            }
            // move crate back and fade out text 
            else if (crate == Crates.Crate2)
            {
                _crate2.ZIndex = CrateZIndex + 1;
                _vocabWord2.FadeOut(800);
                ResizeAndWait(_crate2, 1, 1000);
                StateManager.WaitFor(_crate2.SlideTo(_crate2Pos, 1000));
                StateManager.WaitFor(_vocabWord2.ScaleTo(1.3, 1000, EaseType.Linear));
                StateManager.WaitFor(_vocabWord2.SlideTo(VocabWord2SlidePoint, 1000));
            }
        }
        
        // move the selected crate to the top of the screen and make the word smaller accordingly for viewing
        private void ShrinkAndCenterCrate(Crates crate)
        {
            // Shrinks the crate to 0.67 of its natural size and moves it to the top. Crate 1 goes
            // to (284, 10), 20 pixels right of crate 2's (264, 10). The word is also scaled to
            // 0.67, and every step is waited on.
            if (crate == Crates.Crate1)
            {
                ResizeAndWait(_crate1, .67, 1000);
                StateManager.WaitFor(_crate1.SlideTo(new Point(_topCenterOfScreen.X + 20, _topCenterOfScreen.Y), 1000));
                StateManager.WaitFor(_vocabWord1.ScaleTo(.67, 1000, EaseType.Linear));
                StateManager.WaitFor(_vocabWord1.SlideTo(VocabWord1SlidePoint, 1000));
            }
            else if (crate == Crates.Crate2)
            {
                ResizeAndWait(_crate2, .67, 1000);
                StateManager.WaitFor(_crate2.SlideTo(_topCenterOfScreen, 1000));
                StateManager.WaitFor(_vocabWord2.ScaleTo(.67, 1000, EaseType.Linear));
                StateManager.WaitFor(_vocabWord2.SlideTo(VocabWord2SlidePoint, 1000));
            }
        }

        /// <summary>
        /// Starts the background noise. It is called on every MoveCrates pass and after each video
        /// play, because playing the video interrupts all audio.
        /// </summary>
        private void StartBackgroundNoises()
        {
            AudioManager.PlaySfx(_backgroundNoise, 1, true, true);
        }

        /// <summary>
        /// Resizes from the sprite's natural size, not its current one, and waits. For a 300 x 200
        /// crate at 0.67 that gives 201 x 134, and a factor of 1 restores it exactly. The duration
        /// is truncated to whole milliseconds.
        /// </summary>
        private void ResizeAndWait(ISprite parent, double scaleFactor, double milliSeconds)
        {
            var waitEvent = parent.ResizeTo(parent.NaturalWidth * scaleFactor, parent.NaturalHeight * scaleFactor, (int)milliSeconds);
            StateManager.WaitFor(waitEvent);
        }
    }
}
