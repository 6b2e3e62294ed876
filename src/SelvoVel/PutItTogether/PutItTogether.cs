/*
 * Runs a vocabulary lesson as a numbered state machine: each method marked with a State attribute
 * handles one state, and its switch on StateManager.Interaction loads assets in case 0, then runs
 * one animation or narration step per later case. Dataset 1 goes from the title intro through a
 * scrambled dinosaur puzzle, the strategy lesson, and the noun definition. Other datasets skip to
 * a shorter strategy reminder that ends on the verb definition (dataset 2) or the adjective
 * definition (dataset 3). The dino and word piece lists, the gray fade, the looping example
 * sentence and the piece counter are shared across states, so states rely on assets an earlier
 * state created. AudioManager_AudioStarted reacts to named clips inside the definition sequences
 * to swap illustration graphics in step with the narration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.Static;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using QuaviTix.Effects;

namespace SelvoVel.PutItTogether
{
    [ActivityVisibility(ReleaseLevel.Released)]
    [ProductFeature(Product.Lab)]
    public class PutItTogether : Activity
    {
        #region Constants
        /// <summary>
        /// Count of dino graphics loaded as "dino1" through "dino5". The scatter loops index
        /// _dinoPuzzleRandomLocations with the same index, and that array has exactly five points,
        /// so raising this past five would throw when the sixth piece slides.
        /// </summary>
        private const int NumOfDinos = 5;

        /// <summary>
        /// State ids shared by the State attributes and every GoToState call, so each value must
        /// stay distinct. Intro branches to ScrambledPuzzle or StrategyReminder, and the three
        /// ImportantPieces states are the endpoints.
        /// </summary>
        protected const int
            // state 1
            Intro = 1,

            // state 2
            ScrambledPuzzle = 2,

            // state 3
            TeachStrategy = 3,

            // state 4
            StrategyReminder = 4,

            // state 5
            ImportantPiecesNouns = 5,

            // state 6
            ImportantPiecesVerbs = 6,

            // state 7
            ImportantPiecesAdjectives = 7;

        /// <summary>
        /// MaxPieceX and MaxPieceY are used both as the 800 by 600 size of the gray fade and as
        /// offsets that park pieces just off screen, for example (-800, 0) is off the left edge.
        /// The duration values are passed to SlideTo, FadeTo, FadeOut and Delay. TopZIndex is above
        /// every Layers value, which tops out at 7.
        /// </summary>
        private const int MaxPieceX = 800,
                          MaxPieceY = 600,

                          SlideDuration = 1500,
                          QuickSlideDuration = 375,
                          FadeDuration = 1000,
                          QuickFadeDuration = 500,
                          TopZIndex = 100;

        /// <summary>
        /// Target opacity for the gray rectangle, which InitGrayFade creates at opacity 0 before it
        /// is faded up to this value.
        /// </summary>
        private const float GrayBackgroundOpacity = .75f;

        /// <summary>
        /// Media names of the five word pieces. The Lion, Brown and Running properties find pieces
        /// by these names, so each name must be in _wordPuzzlePieces exactly once.
        /// </summary>
        private const string PuzzleThe = "puzzle_the",
                             PuzzleBrown = "puzzle_brown",
                             PuzzleLion = "puzzle_lion",
                             PuzzleIs = "puzzle_is",
                             PuzzleRunning = "puzzle_running";

        /// <summary>
        /// Draw order values cast to int for ZIndex. After IconCover = 0 the rest number on
        /// implicitly: Background 1, Foreground 2, Title 3, PuzzleBackground 4, DinoPuzzle 5,
        /// WordPuzzle 6, StoneBox 7.
        /// </summary>
        private enum Layers
        {
            Lion = -1,
            IconCover = 0,
            Background,
            Foreground,
            Title,
            PuzzleBackground,
            DinoPuzzle,
            WordPuzzle,
            StoneBox
        }
        #endregion

        #region Fields
        /// <summary>
        /// Definition text on the stone box; each ImportantPieces state creates a new one in its
        /// case 4.
        /// </summary>
        private IText _definition;
        /// <summary>
        /// Audio fields are filled in case 0 of the state that first plays them, so each is null
        /// until that state has run.
        /// </summary>
        private IAudio _slideSfx, _titleSfx, _dropSfx, _rearrangeSfx, _partOfSpeech, _sampleSentenceWord;
        private IAudio _instruct1, _instruct2, _instruct3, _instruct4, _instruct5, _instruct6, _instruct7, _instruct8,
                       _instruct9, _instruct10, _instruct11, _instruct12, _instruct19, _instruct20, _instruct21;
        private IAudio _verbDef;
        /// <summary>
        /// Multi-clip definitions; the clip names inside them are the ones
        /// AudioManager_AudioStarted matches to show illustrations.
        /// </summary>
        private AudioSequence _nounDef, _adjDef;
        private IGraphic _adjBig, _stoneBox, _nounPeople, _nounPlaces, _nounThings, _adjSmall, _background, _foreground,
                        _iconCover, _title1, _title2, _adjBrown;
        /// <summary>
        /// White full-screen rectangle that dims the scene behind the puzzle pieces while they are
        /// scattered and rearranged.
        /// </summary>
        private IRectangleSprite _grayFade;
        /// <summary>
        /// Looping example sentence animation that slides in with the word pieces and is stopped
        /// when leaving for a definition or moving on.
        /// </summary>
        private IAnimation _exampleSentence;
        /// <summary>
        /// Index of the dino piece being slid to the center in the rearrange loops of TeachStrategy
        /// and StrategyReminder; it starts at 0 and only those loops increment it.
        /// </summary>
        private int _pieceCounter;

        /// <summary>
        /// Filled in ScrambledPuzzle, or disposed and rebuilt in StrategyReminder; the order is
        /// dino1 to dino5.
        /// </summary>
        private readonly List<IGraphic> _dinoPuzzlePieces = new List<IGraphic> { };
        /// <summary>
        /// Filled only by InitWordPuzzle, in the order the, brown, lion, is, running.
        /// </summary>
        private readonly List<IGraphic> _wordPuzzlePieces = new List<IGraphic> { };
        /// <summary>
        /// Scatter destinations paired by index with the dino pieces, for example dino1 at index 0
        /// slides to (500, -250).
        /// </summary>
        private readonly Point[] _dinoPuzzleRandomLocations = { new Point(500, -250), new Point(-50, -250), new Point(-550, 0), new Point(-150, 250), new Point(400, 300) };
        /// <summary>
        /// Scatter destinations paired by index with InitWordPuzzle's order, for example
        /// "puzzle_lion" is added third and slides to (-300, -150).
        /// </summary>
        private readonly Point[] _wordPuzzleRandomLocations = { new Point(500, -150), new Point(350, 250), new Point(-300, -150), new Point(-400, 250), new Point(-250, 50) };
        /// <summary>
        /// The first color highlights the part-of-speech word in the definition text; the second
        /// tints the flashing piece the student must press.
        /// </summary>
        private readonly Color _textHighlightColor = new Color(62, 158, 52, 255),
                               _innerGlowColor = new Color(255, 255, 160, 255);

        /// <summary>
        /// Dataset-specific content; only Definition is read, in the ImportantPieces states.
        /// </summary>
        private readonly PutItTogetherDatasetData _data;
        #endregion

        #region Constructor

        public PutItTogether(ActivityDependencies dependencies) : base(dependencies)
        {
            // Chooses the content for the current DataSet once, at construction, so later states
            // all read the same definition.
            _data = new PutItTogetherDataProvider(DynamicDataProvider).GetDatasetData(DataSet);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Looks the piece up by media name on every access. Single throws if InitWordPuzzle has
        /// not run yet (no match) or has run twice (two matches).
        /// </summary>
        private IGraphic Lion
        {
            get
            {
                return _wordPuzzlePieces.Single(piece => piece.MediaName == PuzzleLion);
            }
        }

        private IGraphic Running
        {
            get
            {
                return _wordPuzzlePieces.Single(piece => piece.MediaName == PuzzleRunning);
            }
        }

        private IGraphic Brown
        {
            get
            {
                return _wordPuzzlePieces.Single(piece => piece.MediaName == PuzzleBrown);
            }
        }

        /// <summary>
        /// Exposes the live list itself, not a copy, so a subclass sees and can change the same
        /// pieces the states use.
        /// </summary>
        protected List<IGraphic> TestDinoPuzzlePieces
        {
            get
            {
                return _dinoPuzzlePieces;
            }
        }

        protected List<IGraphic> TestWordPuzzlePieces
        {
            get
            {
                return _wordPuzzlePieces;
            }
        }
        #endregion

        #region States

        [State(Intro)]
        public void Intro_State()
        {
            // Case 0 loads the intro assets; cases 1 to 3 slide the two title halves in, pause,
            // and slide them out; case 4 picks the next state.
            switch (StateManager.Interaction)
            {
                case 0:
                    _background = InitializeGraphic("background");
                    _foreground = InitializeGraphic("foreground");
                    _iconCover = InitializeGraphic("icon_cover");
                    _title1 = InitializeGraphic("title1");
                    _title2 = InitializeGraphic("title2");
                    _instruct1 = InitializeAudio("instruct1", AudioType.Narration);
                    _slideSfx = InitializeAudio("slide_sfx", AudioType.Sfx);
                    _titleSfx = InitializeAudio("title_sfx", AudioType.Sfx);
                    break;
                case 1:
                    _background.Location = new Point(0, 0); // w = 800 and h = 600
                    _background.ZIndex = (int)Layers.Background;

                    _foreground.Location = new Point(0, 0);
                    _foreground.ZIndex = (int)Layers.Foreground;

                    _iconCover.Location = new Point(0, 0);
                    _iconCover.ZIndex = (int)Layers.IconCover;

                    // The two title halves start one screen height above and below the view, so
                    // both slide a full 600 units to meet at the origin.
                    _title1.Location = new Point(0, -MaxPieceY);
                    _title1.ZIndex = (int)Layers.Title;

                    _title2.Location = new Point(0, MaxPieceY);
                    _title2.ZIndex = (int)Layers.Title;

                    // Animate title pieces to final destination
                    StateManager.WaitFor(_title1.SlideTo(new Point(0, 0), SlideDuration));
                    StateManager.WaitFor(_title2.SlideTo(new Point(0, 0), SlideDuration));
                    // The title effect is not passed to WaitFor, so it plays alongside the slides
                    // and narration.
                    AudioManager.PlaySfx(_titleSfx, 0.5f, false, false);
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct1, false));
                    break;
                case 2:
                    // Holds the assembled title on screen for FadeDuration before it splits apart.
                    StateManager.WaitFor(Delay(FadeDuration));
                    break;
                case 3:
                    StateManager.WaitFor(_title1.SlideTo(new Point(0, -MaxPieceY), SlideDuration));
                    StateManager.WaitFor(_title2.SlideTo(new Point(0, MaxPieceY), SlideDuration));
                    AudioManager.PlaySfx(_slideSfx, 0.5f, false, false);
                    break;
                case 4:
                    // Only dataset 1 gets the full puzzle and strategy lesson; any other dataset
                    // goes straight to the shorter reminder, which loads the assets it needs
                    // itself.
                    if (DataSet == 1)
                    {
                        StateManager.GoToState(ScrambledPuzzle);
                    }
                    else
                    {
                        StateManager.GoToState(StrategyReminder);
                    }
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(ScrambledPuzzle)]
        public void ScrambledPuzzle_State()
        {
            // Case 1 scatters the dinos and makes them pressable, case 2 narrates and highlights
            // them, and case 3 waits for a press, which PuzzlePieceClick turns into the move to
            // TeachStrategy.
            switch (StateManager.Interaction)
            {
                case 0:
                    // Loops from 1 to build names "dino1" to "dino5".
                    for (int i = 1; i <= NumOfDinos; i++)
                    {
                        _dinoPuzzlePieces.Add(InitializeGraphic(string.Format("dino{0}", i), null, true));
                    }
                    _instruct2 = InitializeAudio("instruct2", AudioType.Instruction);
                    _instruct11 = InitializeAudio("instruct11", AudioType.Instruction);
                    _dropSfx = InitializeAudio("drop_sfx", AudioType.Sfx);
                    break;
                case 1:
                    // Initialize gray fade
                    InitGrayFade();
                    _grayFade.FadeTo(FadeDuration, GrayBackgroundOpacity);

                    for (int i = 0; i < _dinoPuzzlePieces.Count; i++)
                    {
                        // Raise dino pieces up the screen and into random locations
                        _dinoPuzzlePieces[i].Location = new Point(-MaxPieceX, -MaxPieceY);
                        _dinoPuzzlePieces[i].ZIndex = (int)Layers.DinoPuzzle;
                        // Every dino gets the same handler, so pressing any one piece moves the
                        // lesson on.
                        _dinoPuzzlePieces[i].Pressed += PuzzlePieceClick;
                        _dinoPuzzlePieces[i].Enable();
                        StateManager.WaitFor(_dinoPuzzlePieces[i].SlideTo(_dinoPuzzleRandomLocations[i], SlideDuration));
                    }
                    AudioManager.PlaySfx(_dropSfx, 0.5f, false, false);
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct2, false));
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct11, false));
                    // The highlight is set after the instruction is handed to WaitFor, so the
                    // pieces light up while it plays.
                    _dinoPuzzlePieces.ForEach(piece => piece.Highlight());
                    break;
                case 3:
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        private void PuzzlePieceClick(object sender, PressEventArgs pressEventArgs)
        {
            // Unsubscribes the handler from all five pieces first, so a second press during the
            // transition cannot call GoToState again.
            _dinoPuzzlePieces.ForEach(piece => piece.Pressed -= PuzzlePieceClick);
            DisableUserInput();
            StateManager.GoToState(TeachStrategy);
        }

        /// <summary>
        /// Builds a white rectangle covering the whole 800 by 600 view at the PuzzleBackground
        /// layer, fully transparent. Callers fade it up afterwards; used by ScrambledPuzzle and,
        /// when the lesson skips there, StrategyReminder.
        /// </summary>
        private void InitGrayFade()
        {
            _grayFade = Factory.RectangleFactory.Create(null);
            _grayFade.Width = MaxPieceX;
            _grayFade.Height = MaxPieceY;
            _grayFade.SetColor(Colors.White);
            _grayFade.Location = new Point(0, 0); // w = 800 and h = 600
            _grayFade.ZIndex = (int)Layers.PuzzleBackground;
            _grayFade.Opacity = 0;
        }

        [State(TeachStrategy)]
        public void TeachStrategy_State()
        {
            // Slides the dinos to the center one at a time, fades them out, scatters the word
            // pieces, gathers them with the example sentence, then waits for the student to press
            // the lion piece.
            switch (StateManager.Interaction)
            {
                case 0:
                    _instruct3 = InitializeAudio("instruct3", AudioType.Instruction);
                    _instruct4 = InitializeAudio("instruct4", AudioType.Instruction);
                    _instruct5 = InitializeAudio("instruct5", AudioType.Instruction);
                    _instruct6 = InitializeAudio("instruct6", AudioType.Instruction);
                    InitRearrangeSfx();
                    InitInstruct7();
                    InitWordPuzzle();
                    InitExampleSentence();
                    // Clears the highlight ScrambledPuzzle put on the dinos before they are
                    // rearranged.
                    _dinoPuzzlePieces.ForEach(piece => piece.Unhighlight());
                    break;
                case 1:
                    AudioManager.PlaySfx(_rearrangeSfx, 0.5f, false, false);
                    break;
                case 2:

                    // Slides only the piece at _pieceCounter; cases 2 and 3 form a loop over the
                    // list.
                    StateManager.WaitFor(_dinoPuzzlePieces[_pieceCounter].SlideTo(new Point(0, 0), QuickSlideDuration));
                    break;
                case 3:
                    // With five pieces, indexes 0 to 4 each pass through case 2; after the fifth
                    // increment the counter is 5, the jump back is skipped and the state moves on
                    // to case 4.
                    _pieceCounter++;
                    if (_pieceCounter < _dinoPuzzlePieces.Count)
                        StateManager.GoToInteraction(2);
                    break;
                case 4:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct3, false));
                    break;
                case 5:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct4, false));
                    break;
                case 6:
                    // Each fade is passed to WaitFor, so the next case waits for all five to
                    // finish.
                    _dinoPuzzlePieces.ForEach(piece => StateManager.WaitFor(piece.FadeTo(FadeDuration, 0)));
                    break;
                case 7:
                    _grayFade.FadeOut(QuickFadeDuration);

                    for (int i = 0; i < _wordPuzzlePieces.Count; i++)
                    {
                        // Lower wordPuzzlePieces and move them to random locations

                        _wordPuzzlePieces[i].Location = new Point(-MaxPieceX, MaxPieceY);
                        _wordPuzzlePieces[i].ZIndex = (int)Layers.WordPuzzle;

                        StateManager.WaitFor(_wordPuzzlePieces[i].SlideTo(_wordPuzzleRandomLocations[i], SlideDuration));
                    }
                    AudioManager.PlaySfx(_dropSfx, 0.5f, false, false);
                    break;
                case 8:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct5, false));
                    break;
                case 9:
                    ExampleSentencePlayAndSlide();

                    // set zIndex to top
                    _wordPuzzlePieces.ForEach(piece => piece.ZIndex = (int)Layers.StoneBox);
                    _wordPuzzlePieces.ForEach(piece => StateManager.WaitFor(piece.SlideTo(new Point(0, 0), SlideDuration)));
                    // The icon cover's slide is not passed to WaitFor; only the pieces' slides and
                    // the instruction hold the step.
                    _iconCover.SlideTo(new Point(-MaxPieceX, 0), SlideDuration); // Slide it off the screen
                    AudioManager.PlaySfx(_slideSfx, 0.5f, false, false);
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct6, false));
                    break;
                case 10:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct7, false));
                    //Make sure only the specific piece is pressable
                    Lion.Pressed += (s, e) => StateManager.GoToState(ImportantPiecesNouns);
                    // Sets the tint used while the piece flashes, marking the one piece the
                    // student should press.
                    Lion.HighlightEffect = new TintEffect { TintColor = _innerGlowColor };
                    Lion.StartFlashing();
                    Lion.Enable();
                    break;
                case 11:
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Places the animation off the right edge at (800, 400), starts it looping and slides it
        /// to the origin. The slide is not passed to WaitFor, so it runs alongside the caller's
        /// other animations.
        /// </summary>
        private void ExampleSentencePlayAndSlide()
        {
            _exampleSentence.Location = new Point(800, 400);
            _exampleSentence.Loop = true;
            _exampleSentence.Play(true);
            _exampleSentence.SlideTo(new Point(0, 0), SlideDuration);
        }

        private void InitExampleSentence()
        {
            _exampleSentence = InitializeAnimation("example_sentence");
        }

        private void InitRearrangeSfx()
        {
            _rearrangeSfx = InitializeAudio("rearrange_sfx", AudioType.Sfx);
        }

        private void InitInstruct7()
        {
            _instruct7 = InitializeAudio("instruct7", AudioType.Instruction);
        }

        /// <summary>
        /// The order sets which scatter point each word gets. Calling this twice would add
        /// duplicate names and make the Lion, Brown and Running lookups throw, which is why
        /// StrategyReminder checks the list is empty first.
        /// </summary>
        private void InitWordPuzzle()
        {
            _wordPuzzlePieces.Add(InitializeGraphic(PuzzleThe, null, true));
            _wordPuzzlePieces.Add(InitializeGraphic(PuzzleBrown, null, true));
            _wordPuzzlePieces.Add(InitializeGraphic(PuzzleLion, null, true));
            _wordPuzzlePieces.Add(InitializeGraphic(PuzzleIs, null, true));
            _wordPuzzlePieces.Add(InitializeGraphic(PuzzleRunning, null, true));
        }

        [State(StrategyReminder)]
        public void StrategyReminder_State()
        {
            // Dataset 2 and 3 path: it rebuilds the dino puzzle, slides the pieces to the center
            // without the student, fades them out, gathers the word pieces, then waits for a press
            // on running (dataset 2) or brown (dataset 3).
            switch (StateManager.Interaction)
            {
                case 0:
                    // An empty word list means TeachStrategy never ran, so this loads the word
                    // pieces, instruct7, the effects, the gray fade and the example sentence that
                    // TeachStrategy would otherwise have created. The title slide effect comes
                    // from Intro and is not reloaded.
                    if (_wordPuzzlePieces.Count == 0) // If they went back to Scrambled Puzzle and then restarted
                    {
                        InitWordPuzzle();
                        InitInstruct7();
                        _dropSfx = InitializeAudio("drop_sfx", AudioType.Sfx);
                        _rearrangeSfx = InitializeAudio("rearrange_sfx", AudioType.Sfx);
                        InitGrayFade();
                        InitExampleSentence();

                        _grayFade.FadeTo(FadeDuration, GrayBackgroundOpacity);
                    }
                    break;
                case 1:
                    // Lion is resolved through the word list, which case 0 has just made sure is
                    // filled.
                    Lion.StopFlashing();
                    Lion.Disable();

                    _wordPuzzlePieces.ForEach(piece =>
                    {
                        // Word pieces are parked off the right edge at a z-index above every
                        // layer, so they come in over everything when case 8 slides them to the
                        // center.
                        piece.Location = new Point(800, 0);
                        piece.ZIndex = TopZIndex;
                    });

                    // Any earlier dino pieces are disposed before the list is cleared, then five
                    // new ones are loaded with the plain overload. These pieces get no Pressed
                    // handler and are never enabled, because the rearrangement here runs by
                    // itself.
                    _dinoPuzzlePieces.ForEach(piece => piece.Dispose());
                    _dinoPuzzlePieces.Clear();

                    for (int i = 1; i <= NumOfDinos; i++)
                    {
                        _dinoPuzzlePieces.Add(InitializeGraphic(string.Format("dino{0}", i)));
                    }

                    _instruct8 = InitializeAudio("instruct8", AudioType.Instruction);
                    // Only the instruction for the current dataset is loaded; for any dataset
                    // other than 2 or 3 neither is, and case 7 plays nothing.
                    if (DataSet == 2)
                    {
                        _instruct10 = InitializeAudio("instruct10", AudioType.Instruction);
                    }
                    else if (DataSet == 3)
                    {
                        _instruct9 = InitializeAudio("instruct9", AudioType.Instruction);
                    }
                    break;
                case 2:
                    for (int i = 0; i < _dinoPuzzlePieces.Count; i++)
                    {
                        // Raise dino pieces up the screen and into random locations
                        _dinoPuzzlePieces[i].Location = new Point(-MaxPieceX, -MaxPieceY);
                        _dinoPuzzlePieces[i].ZIndex = (int)Layers.DinoPuzzle;

                        StateManager.WaitFor(_dinoPuzzlePieces[i].SlideTo(_dinoPuzzleRandomLocations[i], SlideDuration));
                    }
                    AudioManager.PlaySfx(_dropSfx, 0.5f, false, false);
                    break;
                case 3:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct8, false));
                    break;
                case 4:
                    AudioManager.PlaySfx(_rearrangeSfx, 0.5f, false, false);
                    break;
                case 5:
                    // Cases 5 and 6 repeat the TeachStrategy loop: one piece per pass, jumping
                    // back to case 5 until the counter reaches the piece count.
                    StateManager.WaitFor(_dinoPuzzlePieces[_pieceCounter].SlideTo(new Point(0, 0), QuickSlideDuration));
                    break;
                case 6:
                    _pieceCounter++;
                    if (_pieceCounter < _dinoPuzzlePieces.Count)
                        StateManager.GoToInteraction(5);
                    break;
                case 7:
                    if (DataSet == 2)
                    {
                        StateManager.WaitFor(AudioManager.PlayInstruction(_instruct10, false));
                    }
                    else if (DataSet == 3)
                    {
                        StateManager.WaitFor(AudioManager.PlayInstruction(_instruct9, false));
                    }
                    break;
                case 8:
                    // Clears the dimming, moves the icon cover off, brings in the example
                    // sentence, fades the dinos and gathers the word pieces from the right edge.
                    // Only the fades and the word slides are passed to WaitFor.
                    _grayFade.FadeOut(QuickFadeDuration);
                    _iconCover.SlideTo(new Point(-MaxPieceX, 0), SlideDuration); // Slide it off the screen
                    ExampleSentencePlayAndSlide();
                    _dinoPuzzlePieces.ForEach(piece => StateManager.WaitFor(piece.FadeTo(FadeDuration, 0)));
                    _wordPuzzlePieces.ForEach(piece => StateManager.WaitFor(piece.SlideTo(new Point(0, 0), SlideDuration)));
                    AudioManager.PlaySfx(_slideSfx, 0.5f, false, false);

                    break;
                case 9:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct7, false));
                    // Dataset 2 makes running the pressable piece and dataset 3 makes brown
                    // pressable; for any other value no piece is enabled, although user input
                    // still is.
                    if(DataSet==2)
                    {
                        Running.HighlightEffect = new TintEffect { TintColor = _innerGlowColor };
                        Running.StartFlashing();
                        Running.Pressed += (s, e) => StateManager.GoToState(ImportantPiecesVerbs);
                        Running.Enable();
                    }
                    else if (DataSet==3)
                    {
                        Brown.HighlightEffect = new TintEffect { TintColor = _innerGlowColor };
                        Brown.StartFlashing();
                        Brown.Pressed += (s, e) => StateManager.GoToState(ImportantPiecesAdjectives);
                        Brown.Enable();
                    }
                    
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Moves straight to the nouns state.
        /// </summary>
        private void State4PieceClick()
        {
            StateManager.GoToState(ImportantPiecesNouns);
        }

        [State(ImportantPiecesNouns)]
        public void ImportantPiecesNouns_State()
        {
            // Highlights the pressed lion, narrates, clears the puzzle off screen, brings in the
            // stone box with the dataset definition, plays the noun definition while illustrations
            // swap, and finally offers the MoveOn button.
            switch (StateManager.Interaction)
            {
                case 0:
                    // Input is disabled first so more presses on the lion during loading do
                    // nothing.
                    DisableUserInput();

                    _partOfSpeech = InitializeAudio("part_of_speech", AudioType.Narration);
                    _stoneBox = InitializeGraphic("stone_box");
                    _sampleSentenceWord = InitializeAudio("sample_sentence_word", AudioType.Narration);
                    // The sequence always contains intro, people, places, things and end. The
                    // extra "noundef_things2" clip goes between things and end only when the
                    // student's L1 is English.
                    _nounDef = InitializeAudioSequence(InitializeAudio("noundef_intro", AudioType.Instruction),
                                                       InitializeAudio("noundef_people", AudioType.Instruction),
                                                       InitializeAudio("noundef_places", AudioType.Instruction),
                                                       InitializeAudio("noundef_things", AudioType.Instruction));
                    if (Student.L1 == Language.English)
                    {
                        _nounDef.Audios.Add(InitializeAudio("noundef_things2", AudioType.Instruction));
                    }
                    _nounDef.Audios.Add(InitializeAudio("noundef_end", AudioType.Instruction));

                    _nounPeople = InitializeGraphic("noun_people");
                    _nounPlaces = InitializeGraphic("noun_places");
                    _nounThings = InitializeGraphic("noun_things");
                    _instruct12 = InitializeAudio("instruct12", AudioType.Narration);
                    _instruct19 = InitializeAudio("instruct19", AudioType.Instruction);
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_sampleSentenceWord, false));
                    Lion.StopFlashing();
                    Lion.Highlight();
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_partOfSpeech, false));
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct19, false));
                    break;
                case 3:
                    // Stops the looping sentence only if it is running, before it slides off the
                    // left edge at the same height it came in.
                    if (_exampleSentence.IsPlaying) _exampleSentence.Stop();
                    _wordPuzzlePieces.ForEach(piece =>
                                                StateManager.WaitFor(piece.SlideTo(new Point(-MaxPieceX, 0), SlideDuration)));
                    _dinoPuzzlePieces.ForEach(piece => StateManager.WaitFor(piece.FadeOut(FadeDuration)));
                    StateManager.WaitFor(_exampleSentence.SlideTo(new Point(-MaxPieceX, 400), SlideDuration));
                    AudioManager.PlaySfx(_slideSfx, 0.5f, false, false);
                    break;
                case 4:
                    // The definition text comes from the dataset; its box is set to 515 by 128 at
                    // (155, 165) with centered text.
                    _definition = InitializeText(_data.Definition, 28, true, _stoneBox, 120, 201, 253);
                    _definition.Location = new Point(155, 165);
                    _definition.Width = 515;
                    _definition.Height = 128;
                    _definition.TextAlignment = TextAlignment.Center;

                    // All three noun pictures start hidden at their spots;
                    // AudioManager_AudioStarted shows each when its clip in _nounDef starts.
                    _nounPeople.Visible = false;
                    _nounPeople.Location = new Point(280, 340);
                    _nounPlaces.Visible = false;
                    _nounPlaces.Location = new Point(245, 352);
                    _nounThings.Visible = false;
                    _nounThings.Location = new Point(290, 350);

                    // The stone box enters from the left edge on the top layer, where the word
                    // pieces just left.
                    _stoneBox.Location = new Point(-MaxPieceX, 0);
                    _stoneBox.ZIndex = (int)Layers.StoneBox;

                    StateManager.WaitFor(_stoneBox.SlideTo(new Point(0, 0), SlideDuration));
                    StateManager.WaitFor(_iconCover.SlideTo(new Point(-MaxPieceX, 0), SlideDuration)); // Slide it off the screen
                    AudioManager.PlaySfx(_slideSfx, 0.5f, false, false);
                    break;
                case 5:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_nounDef, false));

                    // The highlight is applied right after the definition audio is passed to
                    // WaitFor, so "Nouns" lights up as the narration begins.
                    _definition.SetHighlightColor(_textHighlightColor);
                    _definition.HighlightText("Nouns", 1, false, true);
                    break;
                case 6:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct12, false));
                    // Ending the lesson is left to the MoveOn button, made to flash so the student
                    // finds it; OnMoveOnButton does the shutdown.
                    NavBar.EnableButton(NavBarButton.MoveOn, false);
                    NavBar.StartFlashing(NavBarButton.MoveOn);
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(ImportantPiecesVerbs)]
        public void ImportantPiecesVerbs_State()
        {
            // Same flow as the nouns state for the running piece, with one verb definition clip
            // and no illustrations.
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    _partOfSpeech = InitializeAudio("part_of_speech", AudioType.Narration);
                    _stoneBox = InitializeGraphic("stone_box");
                    _sampleSentenceWord = InitializeAudio("sample_sentence_word", AudioType.Narration);
                    _verbDef = InitializeAudio("verbdef", AudioType.Instruction);
                    _instruct12 = InitializeAudio("instruct12", AudioType.Narration);
                    _instruct20 = InitializeAudio("instruct20", AudioType.Instruction);
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_sampleSentenceWord, false));
                    Running.StopFlashing();
                    Running.Highlight();
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_partOfSpeech, false));
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct20, false));
                    break;
                case 3:
                    // The literals here match -MaxPieceX, SlideDuration and FadeDuration. Unlike
                    // the other two definition states, this case leaves the example sentence where
                    // it is and does not stop it.
                    _wordPuzzlePieces.ForEach(piece => StateManager.WaitFor(piece.SlideTo(new Point(-800, 0), 1500)));
                    _dinoPuzzlePieces.ForEach(piece => StateManager.WaitFor(piece.FadeOut(1000)));
                    AudioManager.PlaySfx(_slideSfx, 0.5f, false, false);
                    break;
                case 4:
                    _definition = InitializeText(_data.Definition, 28, true, _stoneBox, 120, 201, 253);
                    _definition.Location = new Point(155, 165);
                    _definition.Width = 515;
                    _definition.Height = 128;
                    _definition.TextAlignment = TextAlignment.Center;

                    _stoneBox.Location = new Point(-800, 0);
                    // 7 is the same value as Layers.StoneBox.
                    _stoneBox.ZIndex = 7;

                    StateManager.WaitFor(_stoneBox.SlideTo(new Point(0, 0), SlideDuration));
                    StateManager.WaitFor(_iconCover.SlideTo(new Point(-MaxPieceX, 0), SlideDuration)); // Slide it off the screen
                    AudioManager.PlaySfx(_slideSfx, 0.5f, false, false);
                    break;
                case 5:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_verbDef, false));

                    _definition.SetHighlightColor(_textHighlightColor);
                    _definition.HighlightText("Verbs", 1, false, true);
                    break;
                case 6:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct12, false));
                    NavBar.EnableButton(NavBarButton.MoveOn, false);
                    NavBar.StartFlashing(NavBarButton.MoveOn);
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(ImportantPiecesAdjectives)]
        public void ImportantPiecesAdjectives_State()
        {
            // Same flow as the nouns state for the brown piece, with a five-clip adjective
            // definition that reveals three hat pictures in turn.
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();

                    _partOfSpeech = InitializeAudio("part_of_speech", AudioType.Narration);
                    _stoneBox = InitializeGraphic("stone_box");
                    _sampleSentenceWord = InitializeAudio("sample_sentence_word", AudioType.Narration);
                    _adjDef = InitializeAudioSequence(InitializeAudio("adjdef_intro", AudioType.Instruction),
                                                       InitializeAudio("adjdef_example", AudioType.Instruction),
                                                       InitializeAudio("adjdef_bighat", AudioType.Instruction),
                                                       InitializeAudio("adjdef_smallhat", AudioType.Instruction),
                                                       InitializeAudio("adjdef_brownhat", AudioType.Instruction));

                    _adjBig = InitializeGraphic("adj_big");
                    _adjSmall = InitializeGraphic("adj_small");
                    // The field _adjBrown is loaded from the "adj_red" graphic;
                    // AudioManager_AudioStarted shows it when "adjdef_brownhat" starts.
                    _adjBrown = InitializeGraphic("adj_red");
                    _instruct12 = InitializeAudio("instruct12", AudioType.Narration);
                    _instruct21 = InitializeAudio("instruct21", AudioType.Instruction);
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_sampleSentenceWord, false));
                    Brown.StopFlashing();
                    Brown.Highlight();
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_partOfSpeech, false));
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct21, false));
                    break;
                case 3:
                    // The dinos are faded and then set invisible in the same step. The example
                    // sentence is moved with MoveTo to (-800, 0) rather than slid like the word
                    // pieces, and it is not stopped here.
                    _wordPuzzlePieces.ForEach(piece => StateManager.WaitFor(piece.SlideTo(new Point(-800, 0), 1500)));
                    _dinoPuzzlePieces.ForEach(piece => StateManager.WaitFor(piece.FadeOut(1000)));
                    _dinoPuzzlePieces.ForEach(piece => piece.Visible = false);
                    StateManager.WaitFor(_exampleSentence.MoveTo(new Point(-800, 0), SlideDuration));
                    AudioManager.PlaySfx(_slideSfx, 0.5f, false, false);
                    break;
                case 4:
                    _definition = InitializeText(_data.Definition, 28, true, _stoneBox, 120, 201, 253);
                    _definition.Location = new Point(155, 165);
                    _definition.Width = 515;
                    _definition.Height = 128;
                    _definition.TextAlignment = TextAlignment.Center;

                    // Each hat picture starts hidden at its spot and appears when its clip in
                    // _adjDef starts.
                    _adjBig.Visible = false;
                    _adjBig.Location = new Point(260, 345);
                    _adjSmall.Visible = false;
                    _adjSmall.Location = new Point(275, 355);
                    _adjBrown.Visible = false;
                    _adjBrown.Location = new Point(270, 360);

                    _stoneBox.Location = new Point(-MaxPieceX, 0);
                    _stoneBox.ZIndex = (int)Layers.StoneBox;

                    StateManager.WaitFor(_stoneBox.SlideTo(new Point(0, 0), SlideDuration));
                    StateManager.WaitFor(_iconCover.SlideTo(new Point(-MaxPieceX, 0), SlideDuration)); // Slide it off the screen
                    AudioManager.PlaySfx(_slideSfx, 0.5f, false, false);
                    break;
                case 5:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_adjDef, false));

                    _definition.SetHighlightColor(_textHighlightColor);
                    _definition.HighlightText("Adjectives", 1, false, true);
                    break;
                case 6:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct12, false));
                    NavBar.EnableButton(NavBarButton.MoveOn, false);
                    NavBar.StartFlashing(NavBarButton.MoveOn);
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        // Ends the activity.
        // Can be called by the MoveOnButton to allow the activity to be
        // shut down from the State Machine Instead of directly
        public override void OnMoveOnButton()
        {
            // Stops the looping sentence before LetsGo and the base handler so it does not keep
            // playing as the activity shuts down. The field is set by TeachStrategy or
            // StrategyReminder, which come before every state that offers MoveOn.
            _exampleSentence.Stop();

            LetsGo();
            base.OnMoveOnButton();
        }

        // Overridden from the IActivity interface, fires when an audio file starts playing
        // from an Audio object
        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {

            // Matches the clip names in _nounDef and _adjDef. Each picture hides the one before
            // it, so only one picture shows at a time and the last one stays up through the clips
            // that follow, such as "noundef_things2" and "noundef_end". A renamed clip would leave
            // its picture hidden.
            if (e.Audio.AudioName == "noundef_people")
            {
                _nounPeople.Visible = true;
            }
            else if (e.Audio.AudioName == "noundef_places")
            {
                _nounPlaces.Visible = true;
                _nounPeople.Visible = false;
            }
            else if (e.Audio.AudioName == "noundef_things")
            {
                _nounThings.Visible = true;
                _nounPlaces.Visible = false;
            }
            else if (e.Audio.AudioName == "adjdef_bighat")
            {
                _adjBig.Visible = true;
            }
            else if (e.Audio.AudioName == "adjdef_smallhat")
            {
                _adjSmall.Visible = true;
                _adjBig.Visible = false;
            }
            else if (e.Audio.AudioName == "adjdef_brownhat")
            {
                _adjBrown.Visible = true;
                _adjSmall.Visible = false;
            }
            // The base handler runs after the pictures are updated, for every clip, including
            // clips that match none of the names.
            base.AudioManager_AudioStarted(sender, e);
        }
        #endregion
    }
}
