/*
 * Runs a fiction-or-nonfiction sorting activity as a state machine. Each state method switches on
 * StateManager.Interaction, and states hand control to one another with GoToState.
 * ActivityStart_State builds the carts, labels and explanation buttons and plays the introduction.
 * StartingBook_State then creates one FictionNonFictionActivityBook per data row. Press handlers
 * on that book drive play between BookOpening (frame-by-frame opening, then the pages narrated
 * with word highlighting), BookClosing, and, when the book is released over a lit cart label,
 * CorrectState or IncorrectState. _currentBookIndex ties _data.Books to _activityBooks, per-skill
 * results gathered in _datasetScoring are reported in ActivityEnd_State, and a DataSet above 2 or
 * above 4 adds a second or third pair of explanation buttons.
 */
using System;
using System.Collections.Generic;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Primitives;
using ValneRex.Sprites;

namespace SelvoVel.FiccionYNoFiccionPractica
{
    /// <summary>
    /// Activity class. Its fields hold the scene sprites and audio created once in
    /// ActivityStart_State, plus the per-book progress flags that the state methods and the press
    /// and cue-point handlers share and change.
    /// </summary>
    [ActivityVisibility(ReleaseLevel.Public, ReleaseVisibility.Public)]
    [ActivitySequenceName("FantasiaYRelidadAssessment")]
    [ProductFeature(Product.ExplorationsSpanishLevel1)]
    public class FiccionYNoFiccionPractica : Activity
    {
        /// <summary>
        /// State ids. Each state method is tagged with one of these through the State attribute,
        /// and every transition names its target by the same number.
        /// </summary>
        protected const int ActivityStart = 1;
        protected const int StartingBookState = 2;
        protected const int TutorialState = 3;
        protected const int BookOpening = 4;
        protected const int BookClosing = 5;
        protected const int CorrectState = 6;
        protected const int IncorrectState = 7;
        protected const int ActivityEnd = 8;

        /// <summary>
        /// Captions shown on the fiction and nonfiction explanation buttons. The second and third
        /// captions of each side are only created when DataSet is above 2 and above 4 respectively.
        /// </summary>
        private const string FictionButtonTextString1 = "Cuento imaginario";
        private const string FictionButtonTextString2 = "Personajes imaginarios";
        private const string FictionButtonTextString3 = "Normalmente contiene ilustraciones";
        private const string NonfictionButtonTextString1 = "Información real";
        private const string NonfictionButtonTextString2 = "Personas y cosas reales";
        private const string NonfictionButtonTextString3 = "Normalmente contiene fotos o gráficas";

        /// <summary>
        /// Delay passed to each step of the opening and closing loops, between one animation frame
        /// and the next. With the five frames built per book, a full open or close waits this delay
        /// five times.
        /// </summary>
        private const int BookOpenCloseAnimationTime = 30;
        private const int FontSize = 15;
        /// <summary>
        /// Used as the fade time, as the hold time of the tutorial highlight, and as the move time
        /// when a missed book returns to the centre.
        /// </summary>
        private const int FadeInTime = 500;
        private const int BookFontSize = 22;
        private const int BookRectangleWidth = 210;
        private const int BookRectangleHeight = 255;
        /// <summary>
        /// Books shrink to 0.4 of their size while dragged and while they sit in a cart, and return
        /// to 1 when sent back to the centre.
        /// </summary>
        private const double SmallSize = .4;
        private const double BigSize = 1;

        /// <summary>
        /// Dataset rows. Each entry of Books gives the type ("F" marks fiction), the two page
        /// sentences, the skill name used for scoring, and optional reward animation and audio
        /// names.
        /// </summary>
        private readonly Common.DynamicDataPOCOs.FiccionYNoFiccionPracticaDatsetData _data;
        /// <summary>
        /// Grows by one book in each StartingBook_State, so the current book is always the last
        /// entry and its index equals _currentBookIndex.
        /// </summary>
        private List<FictionNonFictionActivityBook> _activityBooks;

        private IGraphic _background;
        private IGraphic _cartLeft;
        private IGraphic _cartRight;
        private IGraphic _splashImage;
        private IGraphic _cursor;
        private IGraphic _fictionLabel;
        private IGraphic _nonfictionLabel;
        private IButtonSprite _fictionButton1;
        private IButtonSprite _fictionButton2;
        private IButtonSprite _fictionButton3;
        private IButtonSprite _nonfictionButton1;
        private IButtonSprite _nonfictionButton2;
        private IButtonSprite _nonfictionButton3;
        /// <summary>
        /// Invisible drop areas over the left (fiction) and right (nonfiction) carts. While a book
        /// is dragged, IsCollidingWith against these decides which label lights and whether a
        /// release sticks.
        /// </summary>
        private IRectangleSprite _rightCartBox;
        private IRectangleSprite _leftCartBox;

        /// <summary>
        /// Narration for the current book. It is reloaded for each new book only when the matching
        /// sentence is not empty.
        /// </summary>
        private IAudio _page1Audio;
        private IAudio _page2Audio;
        private IAudio _titleAudio;
        private IAudio _correctSfx;
        private IAudio _incorrectSfx;
        /// <summary>
        /// Instruction narrations. The states play 1 to 12, the label and button press handlers
        /// play 13 to 20, and the end state plays 21 and 22. Numbers 17 to 20 are loaded only for
        /// the datasets that show those buttons.
        /// </summary>
        private IAudio _instruct1;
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
        private IAudio _instruct13;
        private IAudio _instruct15;
        private IAudio _instruct14;
        private IAudio _instruct16;
        private IAudio _instruct17;
        private IAudio _instruct18;
        private IAudio _instruct19;
        private IAudio _instruct20;
        private IAudio _instruct21;
        private IAudio _instruct22;
        /// <summary>
        /// Optional reward audio and animation for the book just placed, chosen by
        /// SetUpFinalAudioAnimation and played by PlayRandomAnimation.
        /// </summary>
        private IAudio _randomEndAudio;
        private IAudio _timeoutAudio;
        private IAnimation _randomEndAnimation;

        private IText _fictionButtonText1;
        private IText _fictionButtonText2;
        private IText _fictionButtonText3;
        private IText _nonfictionButtonText1;
        private IText _nonfictionButtonText2;
        private IText _nonfictionButtonText3;
        /// <summary>
        /// Idle hint timers, recreated for every book. When the start timer fires, the book
        /// highlight blinks and the stop timer is started to end the blinking.
        /// </summary>
        private IActivityTimer _timerStartFlashing;
        private IActivityTimer _timerStopFlashing;

        /// <summary>
        /// Index of the book being played, used in both _data.Books and _activityBooks.
        /// </summary>
        private int _currentBookIndex;
        /// <summary>
        /// Character position in the current page text from which the next cue word is searched.
        /// </summary>
        private int _highlightIndex;
        /// <summary>
        /// Count of each cue word seen on the current page. It picks which occurrence of the word
        /// is highlighted, and it is cleared when reading of a page starts over.
        /// </summary>
        private Dictionary<string, int> _wordIndex;
        /// <summary>
        /// Next free slot in _fictionBookLocations and _nonfictionBookLocations. Each grows by one
        /// for every correctly placed book of that type.
        /// </summary>
        private int _fictionLocationIndex;
        private int _nonfictionLocationIndex;
        /// <summary>
        /// Current frame of the opening animation. It is left at the last frame while the book is
        /// open and stepped back to 0 by the closing loops.
        /// </summary>
        private int _bookOpeningIndex;
        /// <summary>
        /// True from the end of opening until the end of closing. While true, a press closes the
        /// book and the timeout audio does not flash it.
        /// </summary>
        private bool _bookIsOpen;
        /// <summary>
        /// Set by the first drag move and cleared on every press start. A press that ends without
        /// any move therefore counts as a tap.
        /// </summary>
        private bool _bookIsMoving;
        /// <summary>
        /// False while page one is narrated and true for page two. OnCuePointReached uses it to
        /// choose which page text to highlight.
        /// </summary>
        private bool _firstAudioPlayed;
        /// <summary>
        /// Reset to true for each new book and cleared by any wrong drop. It decides whether a
        /// correct drop scores and earns the reward.
        /// </summary>
        private bool _isCorrectOnFirstTry;
        /// <summary>
        /// Dragging only works once the current book has been opened at least once. This flag is
        /// reset when the book is placed.
        /// </summary>
        private bool _hasBookBeenOpened;

        /// <summary>
        /// Keyed by skill name. Slot [0] counts books placed right on the first try; slot [1]
        /// counts attempts, to which each wrong drop and each first-try correct drop add one.
        /// </summary>
        Dictionary<string, short[]> _datasetScoring;

        /// <summary>
        /// Cleared after the first correct book, so the tutorial can only run for the first book,
        /// and then only while TimesThrough is below 2.
        /// </summary>
        private bool _needsTutorial = true;

        private readonly Point _cartLeftLocation = Point.Origin;
        private readonly Point _cartRightLocation = Point.Origin;
        private readonly Point _splashLocation = Point.Origin;

        /// <summary>
        /// Screen positions of the three explanation button rows, fiction on the left and
        /// nonfiction on the right.
        /// </summary>
        private readonly Point _fictionButton1Location = new Point(22, 410);
        private readonly Point _nonfictionButton1Location = new Point(420, 410);

        private readonly Point _fictionButton2Location = new Point(22, 453);
        private readonly Point _nonfictionButton2Location = new Point(420, 453);

        private readonly Point _fictionButton3Location = new Point(22, 493);
        private readonly Point _nonfictionButton3Location = new Point(420, 493);

        /// <summary>
        /// Centre spot where each new book appears and where a book returns after a miss or an
        /// off-cart drop.
        /// </summary>
        private readonly Point _bookLocation = new Point(400, 150);
        private readonly Point _fictionLabelLocation = new Point(125, 370);
        private readonly Point _nonfictionLabelLocation = new Point(520, 370);
        /// <summary>
        /// The tutorial pointer slides from the right edge onto the book at _bookLocation and back
        /// again.
        /// </summary>
        private readonly Point _cursorStartLocation = new Point(850, 150);
        private readonly Point _cursorEndLocation = new Point(400, 150);

        /// <summary>
        /// Caption positions, set on texts that are created with their button as parent.
        /// </summary>
        private readonly Point _fictionLabelText1Location = new Point(65, 12);
        private readonly Point _nonfictionLabelText1Location = new Point(60, 12);

        private readonly Point _fictionLabelText2Location = new Point(65, 7);
        private readonly Point _nonfictionLabelText2Location = new Point(60, 7);

        private readonly Point _fictionLabelText3Location = new Point(65, 7);
        private readonly Point _nonfictionLabelText3Location = new Point(60, 7);

        /// <summary>
        /// Cart slots for placed books, three per cart. The slot index picks the next one, so the
        /// second fiction book goes to (200, 318).
        /// </summary>
        private readonly Point[] _fictionBookLocations =
        {
            new Point(90, 318),
            new Point(200, 318),
            new Point(310, 318)
        };

        private readonly Point[] _nonfictionBookLocations =
        {
            new Point(470, 318),
            new Point(580, 318),
            new Point(690, 318)
        };

        /// <summary>
        /// Drop zones handed to the two cart rectangle sprites, the left one for fiction and the
        /// right one for nonfiction.
        /// </summary>
        private readonly Rect _leftRec = new Rect(15, 300, 375 ,300);
        private readonly Rect _rightRec = new Rect(415, 300, 375, 300);

        #region Constructor

        /// <summary>
        /// Loads the dataset rows for the current DataSet through the data provider. The sprites
        /// are created later, in ActivityStart_State.
        /// </summary>
        public FiccionYNoFiccionPractica(ActivityDependencies dependencies) : base(dependencies)
        {
            _data = new FiccionYNoFiccionPracticaDataProvider(DynamicDataProvider).GetDatasetData(DataSet);
        }

        #endregion

        #region Init

        /// <summary>
        /// Creates an empty scoring table. Only the correct and incorrect states add to it, and
        /// ActivityEnd_State reports it.
        /// </summary>
        protected override void Init()
        {
            _datasetScoring = new Dictionary<string, short[]>();
        }

        /// <summary>
        /// Protected read-only views of private sprites, books and the current index, for derived
        /// classes.
        /// </summary>
        protected IButtonSprite test_fictionButton1 { get { return _fictionButton1; } }
        protected IButtonSprite test_fictionButton2 { get { return _fictionButton2; } }
        protected IButtonSprite test_fictionButton3 { get { return _fictionButton3; } }

        protected IButtonSprite test_nonfictionButton1 { get { return _nonfictionButton1; } }
        protected IButtonSprite test_nonfictionButton2 { get { return _nonfictionButton2; } }
        protected IButtonSprite test_nonfictionButton3 { get { return _nonfictionButton3; } }

        protected List<FictionNonFictionActivityBook> test_activityBooks { get { return _activityBooks; } }

        protected IGraphic test_fictionLabel { get { return _fictionLabel;} }
        protected IGraphic test_nonfictionLabel { get { return _nonfictionLabel; } }

        protected int test_currentBookIndex { get { return _currentBookIndex; } }

        protected IRectangleSprite test_rightCartBox { get { return _rightCartBox; } }
        protected IRectangleSprite test_leftCartBox { get { return _leftCartBox; } }


        /// <summary>
        /// Builds and introduces the scene one interaction at a time. It creates the sprites,
        /// attaches highlights and captions, then places everything and hooks the press handlers.
        /// It fades the splash in and out around the first instruction and presents the buttons,
        /// lighting first the fiction side and then the nonfiction side. Step 10 hands over to the
        /// first book.
        /// </summary>
        [State(ActivityStart)]
        public void ActivityStart_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Input stays off through the whole introduction and is first enabled once a
                    // book is ready.
                    DisableUserInput(true);

                    InitializeScene();

                    break;

                case 1:
                    // Must follow InitializeScene, because it attaches graphics to the buttons
                    // created there.
                    InitializeButtonHighlights();

                    break;

                case 2:
                    SetUpSceneLocations();

                    // Pressing a label or a button plays its explanation.
                    // AudioManager_AudioStarted then lights the matching sprite while that audio
                    // runs.
                    _fictionLabel.Pressed += FictionLabelOnPressed;
                    _nonfictionLabel.Pressed += NonfictionLabelOnPressed;

                    _fictionButton1.Pressed += FictionButton1OnPressed;
                    _nonfictionButton1.Pressed += NonfictionButton1OnPressed;

                    // These button pairs exist only for the higher datasets, so every use of them
                    // sits behind the same DataSet checks.
                    if (DataSet > 2)
                    {
                        _fictionButton2.Pressed += FictionButton2OnPressed;
                        _nonfictionButton2.Pressed += NonfictionButton2OnPressed;
                    }

                    if (DataSet > 4)
                    {
                        _fictionButton3.Pressed += FictionButton3OnPressed;
                        _nonfictionButton3.Pressed += NonfictionButton3OnPressed;
                    }

                    break;

                case 3:
                    // Sets the highlight offsets relative to their buttons before the buttons are
                    // faded in.
                    HighlightButtonLocations();

                    StateManager.WaitFor(new[]
                    {
                        _splashImage.FadeIn(FadeInTime)
                    });

                    break;

                case 4:

                    StateManager.WaitFor(new[]
                    {
                        AudioManager.Play(_instruct1)
                    });

                    break;

                case 5:

                    StateManager.WaitFor(new[]
                    {
                        _splashImage.FadeOut(FadeInTime)
                    });

                    break;

                case 6:
                    StateManager.WaitFor(new[]
                    {
                        AudioManager.Play(_instruct2)
                    });

                    // Highlights are hidden before the fade so that only the plain buttons appear.
                    // Highlight in steps 7 and 8 shows them again.
                    _fictionButton1.ButtonHighlight.Visible = false;
                    _nonfictionButton1.ButtonHighlight.Visible = false;

                    _fictionButton1.FadeIn(FadeInTime);
                    _nonfictionButton1.FadeIn(FadeInTime);

                    _fictionButtonText1.FadeIn(FadeInTime);
                    _nonfictionButtonText1.FadeIn(FadeInTime);

                    if (DataSet > 2)
                    {
                        _fictionButton2.ButtonHighlight.Visible = false;
                        _nonfictionButton2.ButtonHighlight.Visible = false;

                        _fictionButton2.FadeIn(FadeInTime);
                        _nonfictionButton2.FadeIn(FadeInTime);

                        _fictionButtonText2.FadeIn(FadeInTime);
                        _nonfictionButtonText2.FadeIn(FadeInTime);
                    }

                    if (DataSet > 4)
                    {
                        _fictionButton3.ButtonHighlight.Visible = false;
                        _nonfictionButton3.ButtonHighlight.Visible = false;

                        _fictionButton3.FadeIn(FadeInTime);
                        _nonfictionButton3.FadeIn(FadeInTime);

                        _fictionButtonText3.FadeIn(FadeInTime);
                        _nonfictionButtonText3.FadeIn(FadeInTime);
                    }

                    // The splash is no longer needed once it has faded out in step 5.
                    _splashImage.Dispose();

                    break;

                case 7:
                    
                    StateManager.WaitFor(new[]
                    {
                        AudioManager.Play(_instruct3)
                    });

                    // The fiction buttons glow during instruction 3. Step 8 moves the glow to the
                    // nonfiction buttons for instruction 4, and step 9 clears it.
                    _fictionButton1.Highlight();

                    if (DataSet > 2)
                    {
                        _fictionButton2.Highlight();
                    }

                    if (DataSet > 4)
                    {
                        _fictionButton3.Highlight();
                    }

                    break;


                case 8:
                    _fictionButton1.Unhighlight();
                    _nonfictionButton1.Highlight();

                    if (DataSet > 2)
                    {
                        _fictionButton2.Unhighlight();
                        _nonfictionButton2.Highlight();
                    }

                    if (DataSet > 4)
                    {
                        _fictionButton3.Unhighlight();
                        _nonfictionButton3.Highlight();
                    }

                    StateManager.WaitFor(new[]
                    {
                        AudioManager.Play(_instruct4)
                    });
                    break;

                case 9:
                    _nonfictionButton1.Unhighlight();

                    if (DataSet > 2)
                    {
                        _nonfictionButton2.Unhighlight();
                    }

                    if (DataSet > 4)
                    {
                        _nonfictionButton3.Unhighlight();
                    }
                    break;

                case 10:
                    StateManager.GoToState(StartingBookState);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Creates the next book from _data.Books[_currentBookIndex] and shows it at the centre. It
        /// wires the book's press and cue-point handlers, then either runs the tutorial or plays
        /// the book prompt and starts the idle hint timer.
        /// </summary>
        [State(StartingBookState)]
        public void StartingBook_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _isCorrectOnFirstTry = true;

                    // Only the exact value "F" marks fiction; any other BookType is treated as
                    // nonfiction.
                    bool isFictionBook = _data.Books[_currentBookIndex].BookType == "F";

                    if (_data.Books[_currentBookIndex].SentenceOne != "")
                    {
                        // Audio names use the 1-based book number, so book index 0 loads
                        // book1audio1, book1audio2 and book1title.
                        _page1Audio = InitializeAudio("book" + (_currentBookIndex + 1) + "audio1", AudioType.Vo,
                            AudioRequirement.RequiredForActivity, true);
                    }

                    if (_data.Books[_currentBookIndex].SentenceTwo != "")
                    {
                        _page2Audio = InitializeAudio("book" + (_currentBookIndex + 1) + "audio2", AudioType.Vo,
                            AudioRequirement.RequiredForActivity, true);
                    }

                    _titleAudio = InitializeAudio("book" + (_currentBookIndex + 1) + "title", AudioType.Vo, AudioRequirement.RequiredForActivity, true);

                    // Picks a random art set for the cover and the opening frames. The cover and
                    // inside graphics instead use the book's own number.
                    int bookNumber = RandomFactory.Next(1, 5);

                    // Zero-size parent for the book graphics. SetUpBook later sizes it to the book
                    // graphic, and moving it moves everything parented to it.
                    IRectangleSprite rectangle = InitializeRectangleSprite(new Rect(0, 0, 0, 0));

                    List<IGraphic> animations = new List<IGraphic>
                        {
                            InitializeGraphic("FNF_book" + bookNumber + "_open1"),
                            InitializeGraphic("FNF_book" + bookNumber + "_open2"),
                            InitializeGraphic("FNF_book" + bookNumber + "_open3"),
                            InitializeGraphic("FNF_book" + bookNumber + "_open4"),
                            InitializeGraphic("FNF_book" + bookNumber + "_open5")
                        };

                    IGraphic cover = InitializeGraphic("FNF_book" + bookNumber + "_cover", rectangle);

                    IGraphic book = InitializeGraphic("bookCover" + (_currentBookIndex + 1), rectangle);
                    // The inside pages and both page texts are parented to the last opening frame,
                    // which is the frame shown when opening finishes.
                    IGraphic insidePages = InitializeGraphic("bookInside" + (_currentBookIndex + 1), animations[animations.Count - 1]);
                    IRectangleSprite objectToClick = InitializeRectangleSprite(new Rect(0, 0, BookRectangleWidth, BookRectangleHeight));
                    IText page1 = InitializeText(_data.Books[_currentBookIndex].SentenceOne, BookFontSize, animations[animations.Count - 1]);
                    IText page2 = InitializeText(_data.Books[_currentBookIndex].SentenceTwo, BookFontSize, animations[animations.Count - 1]);
                    IGraphic bookHighlight = InitializeGraphic("bookhighlight", rectangle);

                    // Arguments are positional: the bookCover graphic fills the constructor's
                    // cover parameter, and the FNF cover graphic fills its book parameter.
                    _activityBooks.Add(new FictionNonFictionActivityBook(isFictionBook, book, insidePages, cover, bookHighlight, animations, objectToClick, rectangle, page1, page2));

                    // New timers are made for every book because Correct_State disposes the
                    // previous pair.
                    _timerStartFlashing = InitializeActivityTimer(7000, ActivityTimerStartFlashing);
                    _timerStopFlashing = InitializeActivityTimer(2000, ActivityTimerStopFlashing);

                    break;

                case 1:
                    _activityBooks[_currentBookIndex].Location = _bookLocation;
                    // SetUpBook needs the graphics created in step 0. Opacity 0 keeps the book
                    // hidden until its handlers are attached and step 3 shows it.
                    _activityBooks[_currentBookIndex].SetUpBook();

                    _activityBooks[_currentBookIndex].Opacity(0);

                    break;

                case 2:
                    // The click area receives every press on this book. Dragging itself is only
                    // enabled when the book first opens.
                    _activityBooks[_currentBookIndex].ObjectToClick.Enable();

                    _activityBooks[_currentBookIndex].ObjectToClick.PressBegan += BookOnPressBegan;
                    _activityBooks[_currentBookIndex].ObjectToClick.PressEnded += BookOnPressEnded;
                    _activityBooks[_currentBookIndex].ObjectToClick.PressMoved += BookOnPressMoved;

                    if (_data.Books[_currentBookIndex].SentenceOne != "")
                    {
                        // Cue points are hooked only for pages that have text. One handler serves
                        // both pages and tells them apart with _firstAudioPlayed.
                        _page1Audio.CuePointReached += OnCuePointReached;
                    }

                    if (_data.Books[_currentBookIndex].SentenceTwo != "")
                    {
                        _page2Audio.CuePointReached += OnCuePointReached;
                    }

                    break;

                case 3:
                    _activityBooks[_currentBookIndex].Opacity(1);
                    break;

                case 4:
                    // The tutorial replaces steps 5 and 6 for the first book. It enables input and
                    // starts the hint timer itself and never comes back here, so the prompt for
                    // book 0 is not played after it.
                    if (TimesThrough < 2 && _needsTutorial)
                    {
                        StateManager.GoToState(TutorialState);
                    }

                    break;

                case 5:
                    EnableUserInput(15000, false);

                    // Only the first four books have a prompt; any later index plays none and goes
                    // straight on.
                    switch (_currentBookIndex)
                    {
                        case 0:
                            StateManager.WaitFor(new[]
                            {
                                AudioManager.Play(_instruct7)
                            });
                            break;

                        case 1:
                            StateManager.WaitFor(new[]
                            {
                                AudioManager.Play(_instruct8)
                            });
                            break;

                        case 2:
                            StateManager.WaitFor(new[]
                            {
                                AudioManager.Play(_instruct9)
                            });
                            break;

                        case 3:
                            StateManager.WaitFor(new[]
                            {
                                AudioManager.Play(_instruct10)
                            });
                            break;
                    }

                    // Registers the timeout audio as the last instruction. When it starts playing,
                    // AudioManager_AudioStarted flashes the closed book.
                    AudioManager.SetLastInstruction(_timeoutAudio);

                    break;

                case 6:
                    // Starts the idle hint countdown. BookOpening_State and Incorrect_State stop
                    // it.
                    _timerStartFlashing.Start();

                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Shows the task on the first book. A pointer (a finger on touch screens) slides onto the
        /// book and the book is highlighted. The book then runs the same opening frames as
        /// BookOpening_State and closes again, and the pointer slides back before input is enabled.
        /// </summary>
        [State(TutorialState)]
        public void Tutorial_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    if (IsTouchScreen)
                    {
                        _cursor = InitializeGraphic("finger_swipe");
                    }
                    else
                    {
                        _cursor = InitializeGraphic("cursor");
                    }

                    break;

                case 1:
                    _cursor.Location = _cursorStartLocation;
                    // ZIndex 2 puts the pointer above the book, whose rectangle uses 1.
                    _cursor.ZIndex = 2;

                    _cursor.MoveTo(_cursorEndLocation, 1000);

                    StateManager.WaitFor(new[]
                    {
                        AudioManager.Play(_instruct5)
                    });

                    break;

                case 2:
                    _activityBooks[_currentBookIndex].HighlightBook();

                    StateManager.WaitFor(new[] { Delay(FadeInTime)});

                    break;

                case 3:
                    _activityBooks[_currentBookIndex].UnHighlightBook();

                    break;

                case 4:
                    // Steps 4 and 5 loop: show frame _bookOpeningIndex, wait, and go back to step
                    // 4 until the last frame. With five frames this shows indices 0 to 4.
                    _activityBooks[_currentBookIndex].OpenBook(_bookOpeningIndex);

                    StateManager.WaitFor(new[] { Delay(BookOpenCloseAnimationTime) });

                    break;

                case 5:
                    if (_bookOpeningIndex < _activityBooks[_currentBookIndex].AnimationLength - 1)
                    {
                        _bookOpeningIndex++;
                        StateManager.GoToInteraction(4);
                    }

                    break;

                case 6:
                    StateManager.WaitFor(new[]
                    {
                        AudioManager.Play(_instruct6)
                    });

                    break;

                case 7:
                    // Steps 7 and 8 run the frames in reverse until the index is back at 0. This
                    // leaves the book closed, and _bookOpeningIndex at 0, for the child's own
                    // turn.
                    _activityBooks[_currentBookIndex].CloseBook(_bookOpeningIndex);

                    StateManager.WaitFor(new[] { Delay(BookOpenCloseAnimationTime) });

                    break;

                case 8:
                    if (_bookOpeningIndex > 0)
                    {
                        _bookOpeningIndex--;
                        StateManager.GoToInteraction(7);
                    }

                    break;

                case 9:
                    StateManager.WaitFor(new[]
                    {
                        _cursor.MoveTo(_cursorStartLocation, 1000)
                    });

                    break;

                case 10:
                    AudioManager.SetLastInstruction(_timeoutAudio);

                    // Does here what StartingBook steps 5 and 6 would otherwise do, since the
                    // tutorial does not return to that state.
                    _cursor.Dispose();
                    EnableUserInput(15000, false);
                    _timerStartFlashing.Start();

                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Entered by a tap on the closed book. It stops the hint timer and highlights the book
        /// while the title plays, steps through the opening frames, then narrates page one and then
        /// page two.
        /// </summary>
        [State(BookOpening)]
        public void BookOpening_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Enabling drag here, together with _hasBookBeenOpened set in step 4, is what
                    // lets BookOnPressMoved move the book afterwards.
                    _activityBooks[_currentBookIndex].ObjectToClick.Dragging.IsEnabled = true;
                    _timerStartFlashing.Stop();
                    DisableUserInput(true);
                    _highlightIndex = 0;
                    // Restarts the word search and the occurrence counts, so cue points from page
                    // one match from the start of its text.
                    _wordIndex.Clear();
                    _activityBooks[_currentBookIndex].HighlightBook();

                    StateManager.WaitFor(new[]
                    {
                        AudioManager.Play(_titleAudio)
                    });

                    // Clears any word highlight left on the pages from an earlier reading.
                    if (_data.Books[_currentBookIndex].SentenceTwo != "")
                    {
                        _activityBooks[_currentBookIndex].Page2.Unhighlight();
                    }

                    if (_data.Books[_currentBookIndex].SentenceOne != "")
                    {
                        _activityBooks[_currentBookIndex].Page1.Unhighlight();
                    }

                    break;

                case 1:
                    _activityBooks[_currentBookIndex].UnHighlightBook();

                    StateManager.WaitFor(new[] { Delay(200)});

                    break;

                case 2:
                    _activityBooks[_currentBookIndex].OpenBook(_bookOpeningIndex);

                    StateManager.WaitFor(new[] { Delay(BookOpenCloseAnimationTime) });

                    break;

                case 3:
                    // Same frame loop as the tutorial. The index stays at the last frame so that
                    // BookClosing_State can count it back down.
                    if (_bookOpeningIndex < _activityBooks[_currentBookIndex].AnimationLength - 1)
                    {
                        _bookOpeningIndex++;
                        StateManager.GoToInteraction(2);
                    }

                    break;

                case 4:
                    // Input returns before page one is read, so the child may drag the book or
                    // close it while narration plays.
                    _hasBookBeenOpened = true;
                    _bookIsOpen = true;
                    EnableUserInput(15000, false);
                        
                    if (_data.Books[_currentBookIndex].SentenceOne != "") 
                    {
                        StateManager.WaitFor(new[]
                        {
                            AudioManager.Play(_page1Audio)
                        });
                    }

                    // Until step 5 runs, cue points highlight words in Page1.
                    _firstAudioPlayed = false;

                    break;

                case 5:
                    // From here on, cue points go to Page2. The search index and counts are reset
                    // only when page one had text; otherwise they are still unused since step 0.
                    _firstAudioPlayed = true;

                    if (_data.Books[_currentBookIndex].SentenceOne != "")
                    {
                        _highlightIndex = 0;
                        _wordIndex.Clear();
                        _activityBooks[_currentBookIndex].Page1.Unhighlight();
                    }

                    if (_data.Books[_currentBookIndex].SentenceTwo != "")
                    {
                        StateManager.WaitFor(new[]
                        {
                            AudioManager.Play(_page2Audio)
                        });
                    }

                    break;

                case 6:
                    // Leaves page two unhighlighted once its reading has ended.
                    if (_data.Books[_currentBookIndex].SentenceTwo != "")
                    {
                        _activityBooks[_currentBookIndex].Page2.Unhighlight();
                    }

                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Entered when an open book is pressed. It stops the narration, plays the opening frames
        /// backwards from the current index, then marks the book closed and re-enables input.
        /// </summary>
        [State(BookClosing)]
        public void BookClosing_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput(true);
                    // Stops any title or page narration still running, before the frames are
                    // rewound.
                    AudioManager.InterruptAllAudio();

                    break;

                case 1:
                    _activityBooks[_currentBookIndex].CloseBook(_bookOpeningIndex);
                    StateManager.WaitFor(new[] { Delay(BookOpenCloseAnimationTime) });

                    break;

                case 2:
                    if (_bookOpeningIndex > 0)
                    {
                        _bookOpeningIndex--;
                        StateManager.GoToInteraction(1);
                    }

                    break;
                case 3:
                    // Cleared only at the end, so a press that ends while the book is still
                    // closing does not reopen it in BookOnPressEnded.
                    _bookIsOpen = false;
                    EnableUserInput(15000, false);
                    
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Places a correctly sorted book. It shrinks the book and moves it to its cart slot,
        /// scores it when it was right on the first try, and plays any reward. It then unhooks and
        /// frees the book's internals, undoes any graying from a miss, and moves on to the next
        /// book or to the end.
        /// </summary>
        [State(CorrectState)]
        public void Correct_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The timers are disposed here and recreated in StartingBook_State for the
                    // next book.
                    _hasBookBeenOpened = false;
                    _timerStartFlashing.Dispose();
                    _timerStopFlashing.Dispose();
                    AudioManager.InterruptAllAudio();
                    DisableUserInput(true);
                    break;

                case 1:
                    StateManager.WaitFor(new[]
                    {
                        AudioManager.PlaySfx(_correctSfx, .5f)
                    });
                    
                    _nonfictionLabel.Unhighlight();
                    _fictionLabel.Unhighlight();

                    // Shrinks the book only if it is still full size, so a book already shrunk by
                    // dragging is not scaled twice.
                    if (!_activityBooks[_currentBookIndex].IsSmall)
                    {
                        _activityBooks[_currentBookIndex].ResizeSmall(SmallSize);
                    }

                    if (_activityBooks[_currentBookIndex].FictionBook)
                    {
                        // The rectangle moves to the next free slot of the book's cart. For
                        // example, with one fiction book already placed, the index is 1 and the
                        // book goes to (200, 318).
                        StateManager.WaitFor(new[]
                        {
                            _activityBooks[_currentBookIndex].Rectangle.MoveTo(_fictionBookLocations[_fictionLocationIndex],
                                500)
                        });

                        _fictionLocationIndex++;
                    }
                    else
                    {
                        StateManager.WaitFor(new[]
                        {
                            _activityBooks[_currentBookIndex].Rectangle.MoveTo(_nonfictionBookLocations[_nonfictionLocationIndex],
                                500)
                        });

                        _nonfictionLocationIndex++;
                    }

                    // Only a first-try success adds a correct mark. A book placed after a miss
                    // adds nothing here, because its attempts were counted in Incorrect_State. For
                    // example, a skill with one first-try book and one book missed twice holds {1,
                    // 3}.
                    if (_isCorrectOnFirstTry)
                    {
                        if (!_datasetScoring.ContainsKey(_data.Books[_currentBookIndex].SkillName))
                        {
                            _datasetScoring[_data.Books[_currentBookIndex].SkillName] = new short[] { 1, 1 };
                        }
                        else
                        {
                            short[] scoring = _datasetScoring[_data.Books[_currentBookIndex].SkillName];
                            scoring[0]++;
                            scoring[1]++;
                            _datasetScoring[_data.Books[_currentBookIndex].SkillName] = scoring;
                        }
                    }

                    // Chooses the reward animation and audio before step 2 plays them.
                    SetUpFinalAudioAnimation();

                    break;

                case 2:
                    StateManager.WaitFor(PlayRandomAnimation());

                    break;

                case 3:
                    // Removes the highlight that PlayRandomAnimation put on the book.
                    _activityBooks[_currentBookIndex].UnHighlightBook();

                    StateManager.WaitFor(new[]
                    {
                        Delay(1000)
                    });

                    // Unhooks every handler from this book before its internals are freed. Only
                    // the cover, the book graphic and the rectangle remain in the cart.
                    if (_data.Books[_currentBookIndex].SentenceOne != "")
                    {
                        _page1Audio.CuePointReached -= OnCuePointReached;
                    }

                    if (_data.Books[_currentBookIndex].SentenceTwo != "")
                    {
                        _page2Audio.CuePointReached -= OnCuePointReached;
                    }

                    _activityBooks[_currentBookIndex].ObjectToClick.PressBegan -= BookOnPressBegan;
                    _activityBooks[_currentBookIndex].ObjectToClick.PressEnded -= BookOnPressEnded;
                    _activityBooks[_currentBookIndex].ObjectToClick.PressMoved -= BookOnPressMoved;

                    _activityBooks[_currentBookIndex].DisposeInternals();

                    // Re-enables and ungrays both sides, because which side Incorrect_State grayed
                    // is not recorded.
                    _needsTutorial = false;
                    _leftCartBox.Enable();
                    _rightCartBox.Enable();

                    _nonfictionButton1.Ungray();
                    _fictionButton1.Ungray();
                    _nonfictionButton1.Enable();
                    _fictionButton1.Enable();

                    if (DataSet > 2)
                    {
                        _nonfictionButton2.Ungray();
                        _fictionButton2.Ungray();
                        _nonfictionButton2.Enable();
                        _fictionButton2.Enable();
                    }

                    if (DataSet > 4)
                    {
                        _nonfictionButton3.Ungray();
                        _fictionButton3.Ungray();
                        _nonfictionButton3.Enable();
                        _fictionButton3.Enable();
                    }

                    // Ungrays every book, including placed books that a miss had grayed.
                    for (int i = 0; i < _activityBooks.Count; i++)
                    {
                        _activityBooks[i].UngrayBook();
                    }

                    _cartLeft.Ungray();
                    _cartRight.Ungray();
                    _nonfictionLabel.Ungray();
                    _fictionLabel.Ungray();

                    break;

                case 4:
                    // Moves on while there are rows left. StartingBook_State then appends the next
                    // book at the new index.
                    if (_currentBookIndex < _data.Books.Count - 1)
                    {
                        _currentBookIndex++;
                        StateManager.GoToState(StartingBookState);
                    }
                    else
                    {
                        StateManager.GoToState(ActivityEnd);
                    }

                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Handles a book released over the wrong cart. It records a missed attempt and plays the
        /// incorrect sound, then grays and disables the wrong side, returns the book to the centre
        /// at full size, and names the right cart.
        /// </summary>
        [State(IncorrectState)]
        public void Incorrect_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _timerStartFlashing.Stop();
                    AudioManager.InterruptAllAudio();
                    DisableUserInput(true);

                    break;

                case 1:
                    // Marks this book as missed, so a later correct drop neither scores nor earns
                    // the reward.
                    _isCorrectOnFirstTry = false;

                    // Every wrong drop adds one attempt. The first wrong drop for a new skill
                    // creates {0, 1}.
                    if (!_datasetScoring.ContainsKey(_data.Books[_currentBookIndex].SkillName))
                    {
                        _datasetScoring[_data.Books[_currentBookIndex].SkillName] = new short[] { 0, 1 };
                    }
                    else
                    {
                        short[] scoring = _datasetScoring[_data.Books[_currentBookIndex].SkillName];
                        scoring[1]++;
                        _datasetScoring[_data.Books[_currentBookIndex].SkillName] = scoring;
                    }

                    StateManager.WaitFor(new[]
                    {
                        AudioManager.PlaySfx(_incorrectSfx, .5f)
                    });

                    // A fiction book was dropped on the nonfiction side. That cart, its drop box,
                    // its label, its buttons and its placed books are grayed or disabled, which
                    // leaves only the fiction cart usable.
                    if (_activityBooks[_currentBookIndex].FictionBook)
                    {
                        _nonfictionLabel.Unhighlight();
                        _cartRight.Gray();
                        _rightCartBox.Disable();
                        
                        _nonfictionLabel.Gray();
                        _nonfictionButton1.Gray();
                        _nonfictionButton1.Disable();

                        if (DataSet > 2)
                        {
                            _nonfictionButton2.Gray();
                            _nonfictionButton2.Disable();
                        }

                        if (DataSet > 4)
                        {
                            _nonfictionButton3.Gray();
                            _nonfictionButton3.Disable();
                        }

                        // Grays the nonfiction books already placed. The last list entry is the
                        // current book and is skipped.
                        for (int i = 0; i < _activityBooks.Count; i++)
                        {
                            if (!_activityBooks[i].FictionBook && i != _activityBooks.Count - 1)
                            {
                                _activityBooks[i].GrayBook();
                            }
                        }
                    }
                    else
                    {
                        // The mirror case for a nonfiction book dropped on the fiction side.
                        _fictionLabel.Unhighlight();
                        _cartLeft.Gray();
                        _leftCartBox.Disable();
                        _fictionLabel.Gray();
                        _fictionButton1.Gray();
                        _fictionButton1.Disable();

                        if (DataSet > 2)
                        {
                            _fictionButton2.Gray();
                            _fictionButton2.Disable();
                        }

                        if (DataSet > 4)
                        {
                            _fictionButton3.Gray();
                            _fictionButton3.Disable();
                        }

                        for (int i = 0; i < _activityBooks.Count; i++)
                        {
                            if (_activityBooks[i].FictionBook && i != _activityBooks.Count - 1)
                            {
                                _activityBooks[i].GrayBook();
                            }
                        }
                    }

                    // Sends the book back to the centre at full size for another try.
                    _activityBooks[_currentBookIndex].ResizeBig(BigSize);

                    _activityBooks[_currentBookIndex].MoveTo(_bookLocation, FadeInTime);

                    break;

                case 2:
                    // The hint audio names the correct cart while its label is lit. Step 3 clears
                    // both labels and gives input back.
                    if (_activityBooks[_currentBookIndex].FictionBook)
                    {
                        StateManager.WaitFor(new[]
                        {
                            AudioManager.Play(_instruct11)
                        });
                        _fictionLabel.Highlight();
                    }
                    else
                    {
                        _nonfictionLabel.Highlight();

                        StateManager.WaitFor(new[]
                        {
                            AudioManager.Play(_instruct12)
                        });
                    }

                    break;

                case 3:
                    _fictionLabel.Unhighlight();
                    _nonfictionLabel.Unhighlight();
                    EnableUserInput(15000, false);

                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Ends the activity. It plays the closing line, unhooks the label and button handlers, and
        /// reports the scores. It then offers the LetsGo button, flashing, as the way out.
        /// </summary>
        [State(ActivityEnd)]
        public void ActivityEnd_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    StateManager.WaitFor(new[]
                    {
                        AudioManager.Play(_instruct21)
                    });

                    // Loaded here, ahead of step 1, which plays it as the final instruction.
                    _instruct22 = InitializeAudio("lets_go", AudioType.Vo,
                        AudioRequirement.RequiredForActivity, true);

                    // Removes the press handlers added in ActivityStart_State, using the same
                    // DataSet checks.
                    _fictionButton1.Pressed -= FictionButton1OnPressed;
                    _nonfictionButton1.Pressed -= NonfictionButton1OnPressed;

                    if (DataSet > 2)
                    {
                        _fictionButton2.Pressed -= FictionButton2OnPressed;
                        _nonfictionButton2.Pressed -= NonfictionButton2OnPressed;
                    }

                    if (DataSet > 4)
                    {
                        _fictionButton3.Pressed -= FictionButton3OnPressed;
                        _nonfictionButton3.Pressed -= NonfictionButton3OnPressed;
                    }

                    _fictionLabel.Pressed -= FictionLabelOnPressed;
                    _nonfictionLabel.Pressed -= NonfictionLabelOnPressed;

                    // Reports the per-skill {correct, attempts} pairs gathered by the correct and
                    // incorrect states.
                    SetPercentageScoresData(_datasetScoring);

                    break;

                case 1:
                    EnableUserInput(15000, false);

                    AudioManager.PlayInstruction(_instruct22, false);

                    NavBar.EnableButton(NavBarButton.LetsGo, false);
                    NavBar.StartFlashing(NavBarButton.LetsGo);

                    NavBar.LegacyShow(false, false);

                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Lights the sprite that matches an explanation audio for as long as it plays;
        /// AudioManager_AudioStopped undoes each case. Timeout audio flashes the current book only
        /// while it is closed. Audio names not listed fall through to the base handler only.
        /// </summary>
        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            switch (e.Audio.AudioName)
            {
                case "timeoutaudio":
                    if (!_bookIsOpen) _activityBooks[_currentBookIndex].StartFlashing();
                    break;

                case "instruction13":
                    _fictionLabel.Highlight();
                    break;

                case "instruction14":
                    _nonfictionLabel.Highlight();
                    break;

                case "instruction15":
                    _fictionButton1.Highlight();
                    break;

                case "instruction16":
                    _nonfictionButton1.Highlight();
                    break;

                case "instruction17":
                    _fictionButton2.Highlight();
                    break;

                case "instruction18":
                    _nonfictionButton2.Highlight();
                    break;

                case "instruction19":
                    _fictionButton3.Highlight();
                    break;

                case "instruction20":
                    _nonfictionButton3.Highlight();
                    break;
            }

            base.AudioManager_AudioStarted(sender, e);
        }

        /// <summary>
        /// Undoes each highlight started in AudioManager_AudioStarted once the matching audio
        /// stops.
        /// </summary>
        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            switch (e.Audio.AudioName)
            {
                case "timeoutaudio":
                    if (!_bookIsOpen) _activityBooks[_currentBookIndex].StopFlashing();
                    break;

                case "instruction13":
                    _fictionLabel.Unhighlight();
                    break;

                case "instruction14":
                    _nonfictionLabel.Unhighlight();
                    break;

                case "instruction15":
                    _fictionButton1.Unhighlight();
                    break;

                case "instruction16":
                    _nonfictionButton1.Unhighlight();
                    break;

                case "instruction17":
                    _fictionButton2.Unhighlight();
                    break;

                case "instruction18":
                    _nonfictionButton2.Unhighlight();
                    break;

                case "instruction19":
                    _fictionButton3.Unhighlight();
                    break;

                case "instruction20":
                    _nonfictionButton3.Unhighlight();
                    break;
            }
            base.AudioManager_AudioStopped(sender, e);
        }

        /// <summary>
        /// Frees the scene before the base class carries out LetsGo.
        /// </summary>
        public override void LetsGo()
        {
            DisposeEverything();

            base.LetsGo();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Ends the blinking started by ActivityTimerStartFlashing and hides the highlight.
        /// </summary>
        private void ActivityTimerStopFlashing(object sender, ActivityTimerEventArgs activityTimerEventArgs)
        {
            _activityBooks[_currentBookIndex].StopFlashing();
        }

        /// <summary>
        /// Starts the blinking and schedules its end through the stop timer.
        /// </summary>
        private void ActivityTimerStartFlashing(object sender, ActivityTimerEventArgs activityTimerEventArgs)
        {
            _activityBooks[_currentBookIndex].StartFlashing();
            _timerStopFlashing.Start();
        }


        /// <summary>
        /// Each explanation button and label plays its own instruction. Highlighting is done by the
        /// audio start handler, not here.
        /// </summary>
        private void NonfictionButton1OnPressed(object sender, PressEventArgs pressEventArgs)
        {
            AudioManager.Play(_instruct16);
        }

        private void FictionButton1OnPressed(object sender, PressEventArgs pressEventArgs)
        {
            AudioManager.Play(_instruct15);
        }

        private void NonfictionButton2OnPressed(object sender, PressEventArgs pressEventArgs)
        {
            AudioManager.Play(_instruct18);
        }

        private void FictionButton2OnPressed(object sender, PressEventArgs pressEventArgs)
        {
            AudioManager.Play(_instruct17);
        }


        private void NonfictionButton3OnPressed(object sender, PressEventArgs pressEventArgs)
        {
            AudioManager.Play(_instruct20);
        }

        private void FictionButton3OnPressed(object sender, PressEventArgs pressEventArgs)
        {
            AudioManager.Play(_instruct19);
        }

        private void NonfictionLabelOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            AudioManager.Play(_instruct14);
        }

        private void FictionLabelOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            AudioManager.Play(_instruct13);
        }


        /// <summary>
        /// Highlights the word named by a narration cue point. The cue text and the page text are
        /// both compared in lower case. The search from _highlightIndex only moves that index
        /// forward; the word actually lit is chosen by occurrence count. For a page reading "el
        /// gato y el perro", the first cue "el" lights occurrence 1 and the second cue "el" lights
        /// occurrence 2.
        /// </summary>
        private void OnCuePointReached(object sender, CuePointReachedEventArgs e)
        {
            IText text;

            if (!_firstAudioPlayed)
            {
                text = _activityBooks[_currentBookIndex].Page1;
            }
            else
            {
                text = _activityBooks[_currentBookIndex].Page2;
            }

            // Clears the previous word before the next one is highlighted.
            text.Unhighlight();

            string testWord = e.Text.ToLower();
            string testText = text.GetText().ToLower();
            int newIndex = testText.IndexOf(testWord, _highlightIndex, StringComparison.Ordinal);

            // A word not found later in the text leaves the index where it was.
            if (newIndex >= 0)
                _highlightIndex = newIndex;

            // The count for this word includes the current cue, so the first sighting passes 1 to
            // HighlightText.
            if (_wordIndex.ContainsKey(testWord))
            {
                _wordIndex[testWord] += 1;
            }
            else
            {
                _wordIndex.Add(testWord, 1);
            }

            // Color is given as red, green and blue values.
            text.SetHighlightColor(255, 69, 0);
            text.HighlightText(testWord, _wordIndex[testWord],true, true, true);
        }

        /// <summary>
        /// Works out what a released press means. An opened book released outside any usable cart
        /// box goes back to the centre at full size. A release with no movement on a closed book
        /// opens it. A release while a cart label is lit gives a correct or incorrect result
        /// depending on the book type.
        /// </summary>
        private void BookOnPressEnded(object sender, PressEventArgs pressEventArgs)
        {
            IRectangleSprite source = sender as IRectangleSprite;

            if (source == null)
                return;

            if (_hasBookBeenOpened)
            {
                // Snaps the book back unless it overlaps at least one cart box and overlaps no box
                // of a grayed cart.
                if (!((source.IsCollidingWith(_leftCartBox) || source.IsCollidingWith(_rightCartBox)) && !(source.IsCollidingWith(_leftCartBox) && _cartLeft.IsGrayed) && !(source.IsCollidingWith(_rightCartBox) && _cartRight.IsGrayed)))
                {
                    source.Location = _bookLocation;
                    _activityBooks[_currentBookIndex].Location = _bookLocation;
                    _activityBooks[_currentBookIndex].ResizeBig(1);
                }
            }

            // A release on a closed book with no move since the press began is a tap, which opens
            // it.
            if (!_bookIsOpen && !_bookIsMoving)
            { 
                StateManager.GoToState(BookOpening);
            }

            // Labels are lit only by BookOnPressMoved, so this checks the cart the book was over
            // when it was released.
            if ((_fictionLabel.IsHighlighted && _activityBooks[_currentBookIndex].FictionBook) ||
                (_nonfictionLabel.IsHighlighted && !(_activityBooks[_currentBookIndex].FictionBook)))
            {
                StateManager.GoToState(CorrectState);
            }
            else if ((_fictionLabel.IsHighlighted && !(_activityBooks[_currentBookIndex].FictionBook) ||
                     (_nonfictionLabel.IsHighlighted && _activityBooks[_currentBookIndex].FictionBook)))
            {
                StateManager.GoToState(IncorrectState);
            }
        }

        /// <summary>
        /// Pressing an open book closes it. Every press start clears _bookIsMoving so the move and
        /// end handlers can tell a drag from a tap.
        /// </summary>
        private void BookOnPressBegan(object sender, PressEventArgs pressEventArgs)
        {
            if (_bookIsOpen)
            {
                StateManager.GoToState(BookClosing);
            }

            _bookIsMoving = false;
        }

        /// <summary>
        /// Drags an opened book. The first move shrinks it; after that, the click area and the book
        /// rectangle both follow the pointer and the cart label under the book lights. A label
        /// lights only when the other label is off and its cart is not grayed, so at most one label
        /// is lit after each move.
        /// </summary>
        private void BookOnPressMoved(object sender, PressEventArgs pressEventArgs)
        {
            IRectangleSprite source = sender as IRectangleSprite;
            if (source == null)
                return;

            if (_hasBookBeenOpened)
            {
                if (!_bookIsMoving)
                {
                    _activityBooks[_currentBookIndex].ResizeSmall(SmallSize);
                }

                _bookIsMoving = true;
                source.Location = pressEventArgs.Point;
                // The book rectangle is separate from the click area, so each is moved.
                _activityBooks[_currentBookIndex].Location = source.Location;

                if (source.IsCollidingWith(_leftCartBox) && !(_nonfictionLabel.IsHighlighted) && !(_cartLeft.IsGrayed))
                {
                    _fictionLabel.Highlight();
                }
                else
                {
                    _fictionLabel.Unhighlight();
                }

                if (source.IsCollidingWith(_rightCartBox) && !(_fictionLabel.IsHighlighted) && !(_cartRight.IsGrayed))
                {
                    _nonfictionLabel.Highlight();
                }
                else
                {
                    _nonfictionLabel.Unhighlight();
                }
            }
        }

        /// <summary>
        /// Frees the shared scene sprites created in InitializeScene and
        /// InitializeButtonHighlights, plus each book's remaining graphics. It uses the same
        /// DataSet checks as creation, so only buttons that were made are touched.
        /// </summary>
        private void DisposeEverything()
        {
            if (_randomEndAnimation != null)
            {
                _randomEndAnimation.Dispose();
            }

            _leftCartBox.Dispose();
            _rightCartBox.Dispose();

            _fictionButton1.ButtonHighlight.Dispose();
            _fictionButton1.Dispose();

            _nonfictionButton1.ButtonHighlight.Dispose();
            _nonfictionButton1.Dispose();

            _fictionButtonText1.Dispose();
            _nonfictionButtonText1.Dispose();

            if (DataSet > 2)
            {
                _fictionButton2.ButtonHighlight.Dispose();
                _fictionButton2.Dispose();

                _nonfictionButton2.ButtonHighlight.Dispose();
                _nonfictionButton2.Dispose();

                _fictionButtonText2.Dispose();
                _nonfictionButtonText2.Dispose();
            }

            if (DataSet > 4)
            {
                _fictionButton3.ButtonHighlight.Dispose();
                _fictionButton3.Dispose();

                _nonfictionButton3.ButtonHighlight.Dispose();
                _nonfictionButton3.Dispose();

                _fictionButtonText3.Dispose();
                _nonfictionButtonText3.Dispose();
            }

            _fictionLabel.Dispose();
            _nonfictionLabel.Dispose();
            _fictionLabel.HighlightSprite.Dispose();
            _fictionLabel.GraySprite.Dispose();
            _nonfictionLabel.HighlightSprite.Dispose();
            _nonfictionLabel.GraySprite.Dispose();


            // Each book's internals were already freed when it was placed, so Dispose here frees
            // only the cover, the book graphic and the rectangle.
            foreach (FictionNonFictionActivityBook book in _activityBooks)
            {
                book.Dispose();
            }

            _background.Dispose();

            _cartLeft.Dispose();
            _cartLeft.GraySprite.Dispose();

            _cartRight.Dispose();
            _cartRight.GraySprite.Dispose();
        }

        /// <summary>
        /// Returns one wait event for Correct_State step 2. That is the reward animation if there
        /// is one, with the audio played alongside; otherwise the reward audio; otherwise a zero
        /// delay so the step still finishes.
        /// </summary>
        private WaitEvent[] PlayRandomAnimation()
        {
            WaitEvent[] animationReturn = new WaitEvent[1];

            if (_randomEndAnimation != null)
            {
                _randomEndAnimation.Location = Point.Origin;
                // ZIndex -1 places the animation above the background, which uses -2.
                _randomEndAnimation.ZIndex = -1;

                animationReturn[0] = _randomEndAnimation.Play(true);

                AudioManager.Play(_randomEndAudio);
                _activityBooks[_currentBookIndex].HighlightBook();
            }
            else if (_randomEndAudio != null)
            {
                animationReturn[0] = AudioManager.Play(_randomEndAudio);
                _activityBooks[_currentBookIndex].HighlightBook();
            }
            else
            {
                animationReturn[0] = Delay(0);

            }

            return animationReturn;
        }

        /// <summary>
        /// Loads the current book's reward animation and audio only when the book was placed right
        /// on the first try and the data names them. Otherwise the previous book's animation is
        /// disposed and its audio reference dropped, so neither is replayed.
        /// </summary>
        private void SetUpFinalAudioAnimation()
        {
            if (_data.Books[_currentBookIndex].AnimationFile != "" && _isCorrectOnFirstTry)
            {
                _randomEndAnimation = InitializeAnimation(_data.Books[_currentBookIndex].AnimationFile);
            }
            else if (_randomEndAnimation != null)
            {
                _randomEndAnimation.Dispose();
                _randomEndAnimation = null;
            }

            if (_data.Books[_currentBookIndex].AudioFile != "" && _isCorrectOnFirstTry)
            {
                _randomEndAudio = InitializeAudio(_data.Books[_currentBookIndex].AudioFile, AudioType.Sfx,
                    AudioRequirement.RequiredForActivity, true);
            }
            else if (_randomEndAudio != null)
            {
                _randomEndAudio = null;
            }
        }

        /// <summary>
        /// Highlight positions are offsets relative to each parent button.
        /// </summary>
        private void HighlightButtonLocations()
        {
            _fictionButton1.ButtonHighlight.Location = new Point(-8, -4);
            _nonfictionButton1.ButtonHighlight.Location = new Point(-8, -3);

            if (DataSet > 2)
            {
                _fictionButton2.ButtonHighlight.Location = new Point(-8, -8);
                _nonfictionButton2.ButtonHighlight.Location = new Point(-8, -9);
            }

            if (DataSet > 4)
            {
                _fictionButton3.ButtonHighlight.Location = new Point(-8, -9);
                _nonfictionButton3.ButtonHighlight.Location = new Point(-8, -9);
            }

        }

        /// <summary>
        /// Places the static scene before anything is faded in. Buttons and captions start fully
        /// transparent for the fade in ActivityStart step 6. The splash starts transparent above
        /// the rest of the scene.
        /// </summary>
        private void SetUpSceneLocations()
        {
            _background.ZIndex = -2;

            _fictionLabel.Location = _fictionLabelLocation;
            // The gray plaque sits 6 right and 7 down from its label, for example at (131, 377)
            // for the fiction label at (125, 370).
            _fictionLabel.GraySprite.Location = new Point(_fictionLabelLocation.X + 6,
                _fictionLabelLocation.Y + 7);

            _nonfictionLabel.Location = _nonfictionLabelLocation;
            _nonfictionLabel.GraySprite.Location = new Point(_nonfictionLabelLocation.X + 6,
                _nonfictionLabelLocation.Y + 7);

            _fictionLabel.Enable();
            _nonfictionLabel.Enable();

            // ZIndex 1 keeps the labels above the carts and the background.
            _fictionLabel.ZIndex = 1;
            _nonfictionLabel.ZIndex = 1;

            _background.Location = Point.Origin;

            _fictionButton1.Location = _fictionButton1Location;
            _nonfictionButton1.Location = _nonfictionButton1Location;

            _fictionButton1.Enable();
            _nonfictionButton1.Enable();

            _fictionButton1.Opacity = 0;
            _nonfictionButton1.Opacity = 0;

            _fictionButtonText1.Location = _fictionLabelText1Location;
            _nonfictionButtonText1.Location = _nonfictionLabelText1Location;

            _fictionButtonText1.Opacity = 0;
            _nonfictionButtonText1.Opacity = 0;

            if (DataSet > 2)
            {
                _fictionButton2.Location = _fictionButton2Location;
                _nonfictionButton2.Location = _nonfictionButton2Location;

                _fictionButton2.Enable();
                _nonfictionButton2.Enable();

                _fictionButton2.Opacity = 0;
                _nonfictionButton2.Opacity = 0;

                _fictionButtonText2.Location = _fictionLabelText2Location;
                _nonfictionButtonText2.Location = _nonfictionLabelText2Location;

                _fictionButtonText2.Opacity = 0;
                _nonfictionButtonText2.Opacity = 0;
            }

            if (DataSet > 4)
            {
                _fictionButton3.Location = _fictionButton3Location;
                _nonfictionButton3.Location = _nonfictionButton3Location;

                _fictionButton3.Enable();
                _nonfictionButton3.Enable();

                _fictionButton3.Opacity = 0;
                _nonfictionButton3.Opacity = 0;

                _fictionButtonText3.Location = _fictionLabelText3Location;
                _nonfictionButtonText3.Location = _nonfictionLabelText3Location;

                _fictionButtonText3.Opacity = 0;
                _nonfictionButtonText3.Opacity = 0;
            }

            _cartLeft.Location = _cartLeftLocation;
            _cartRight.Location = _cartRightLocation;

            _leftCartBox.Enable();
            _rightCartBox.Enable();

            _splashImage.Location = _splashLocation;
            _splashImage.Opacity = 0;
            _splashImage.ZIndex = 2;
        }


        /// <summary>
        /// Creates each button's highlight graphic and caption and parents them to that button.
        /// </summary>
        private void InitializeButtonHighlights()
        {
            _fictionButton1.ButtonHighlight = InitializeGraphic("FNF_icon_fictionbook_hi");
            _fictionButton1.ButtonHighlight.ChangeParentTo(_fictionButton1);

            _nonfictionButton1.ButtonHighlight = InitializeGraphic("FNF_icon_nonfiction_book_hi");
            _nonfictionButton1.ButtonHighlight.ChangeParentTo(_nonfictionButton1);

            _fictionButtonText1 = InitializeText(FictionButtonTextString1, FontSize, _fictionButton1);

            _nonfictionButtonText1 = InitializeText(NonfictionButtonTextString1, FontSize, _nonfictionButton1);

            if (DataSet > 2)
            {
                _fictionButton2.ButtonHighlight = InitializeGraphic("FNF_icon_fiction_frog_hi");
                _fictionButton2.ButtonHighlight.ChangeParentTo(_fictionButton2);

                _nonfictionButton2.ButtonHighlight = InitializeGraphic("FNF_icon_nonfiction_frog_hi");
                _nonfictionButton2.ButtonHighlight.ChangeParentTo(_nonfictionButton2);

                _fictionButtonText2 = InitializeText(FictionButtonTextString2, FontSize, _fictionButton2);

                _nonfictionButtonText2 = InitializeText(NonfictionButtonTextString2, FontSize, _nonfictionButton2);
            }

            if (DataSet > 4)
            {
                _fictionButton3.ButtonHighlight = InitializeGraphic("FNF_icon_fiction_drawing_hi");
                _fictionButton3.ButtonHighlight.ChangeParentTo(_fictionButton3);

                _nonfictionButton3.ButtonHighlight = InitializeGraphic("FNF_icon_nonfiction_camera_hi");
                _nonfictionButton3.ButtonHighlight.ChangeParentTo(_nonfictionButton3);

                _fictionButtonText3 = InitializeText(FictionButtonTextString3, FontSize, _fictionButton3);

                _nonfictionButtonText3 = InitializeText(NonfictionButtonTextString3, FontSize, _nonfictionButton3);
            }

        }

        /// <summary>
        /// Creates every scene sprite and most of the audio. It must run before the other setup
        /// steps and before any book starts, because it also creates _wordIndex and _activityBooks.
        /// </summary>
        private void InitializeScene()
        {
            _background = InitializeGraphic("FNF_bg");

            _cartLeft = InitializeGraphic("FNF_cart_left");
            _cartLeft.GraySprite = InitializeGraphic("FNF_cart_left_gray");

            _cartRight = InitializeGraphic("FNF_cart_right");
            _cartRight.GraySprite = InitializeGraphic("FNF_cart_right_gray");

            _leftCartBox = InitializeRectangleSprite(_leftRec);
            _rightCartBox = InitializeRectangleSprite(_rightRec);

            _fictionLabel = InitializeGraphic("FNF_cart_plaque_F");
            _nonfictionLabel = InitializeGraphic("FNF_cart_plaque_NF");
            _fictionLabel.GraySprite = InitializeGraphic("FNF_cart_plaque_F_gray");
            _nonfictionLabel.GraySprite = InitializeGraphic("FNF_cart_plaque_NF_gray");
            _fictionLabel.HighlightSprite = InitializeGraphic("FNF_cart_plaque_F_hi");
            _nonfictionLabel.HighlightSprite = InitializeGraphic("FNF_cart_plaque_NF_hi");

            _fictionButton1 = InitializeButtonSprite("FNF_icon_fictionbook", highlightName:"FNF_icon_fictionbook");
            _nonfictionButton1 = InitializeButtonSprite("FNF_icon_nonfiction_book",
                highlightName: "FNF_icon_nonfiction_book");

            if (DataSet > 2)
            {
                _fictionButton2 = InitializeButtonSprite("FNF_icon_fiction_frog",
                    highlightName: "FNF_icon_fiction_frog");
                _nonfictionButton2 = InitializeButtonSprite("FNF_icon_nonfiction_frog",
                    highlightName: "FNF_icon_nonfiction_frog");

                // These instructions are only played by the second and third button pairs, so they
                // load only for the datasets that show those buttons.
                _instruct17 = InitializeAudio("instruction17", AudioType.InstructionVo,
                    AudioRequirement.RequiredForActivity, true);
                _instruct18 = InitializeAudio("instruction18", AudioType.InstructionVo,
                    AudioRequirement.RequiredForActivity, true);
            }

            if (DataSet > 4)
            {
                _fictionButton3 = InitializeButtonSprite("FNF_icon_fiction_drawing", highlightName: "FNF_icon_fiction_drawing");

                _nonfictionButton3 = InitializeButtonSprite("FNF_icon_nonfiction_camera",
                    highlightName: "FNF_icon_nonfiction_camera");

                _instruct19 = InitializeAudio("instruction19", AudioType.InstructionVo,
                    AudioRequirement.RequiredForActivity, true);
                _instruct20 = InitializeAudio("instruction20", AudioType.InstructionVo,
                    AudioRequirement.RequiredForActivity, true);
            }

            _splashImage = InitializeGraphic("splash");

            _wordIndex = new Dictionary<string, int>();
            _activityBooks = new List<FictionNonFictionActivityBook>();

            _correctSfx = InitializeAudio("correctsfx", AudioType.Sfx, AudioRequirement.RequiredForActivity, true);
            _incorrectSfx = InitializeAudio("incorrectsfx", AudioType.Sfx, AudioRequirement.RequiredForActivity, true);

            _instruct1 = InitializeAudio("instruction1", AudioType.Vo, AudioRequirement.RequiredForActivity, true);
            _instruct2 = InitializeAudio("instruction2", AudioType.InstructionVo, AudioRequirement.RequiredForActivity, true);
            _instruct3 = InitializeAudio("instruction3", AudioType.InstructionVo, AudioRequirement.RequiredForActivity, true);
            _instruct4 = InitializeAudio("instruction4", AudioType.InstructionVo, AudioRequirement.RequiredForActivity, true);
            _instruct5 = InitializeAudio("instruction5", AudioType.InstructionVo, AudioRequirement.RequiredForActivity, true);
            _instruct6 = InitializeAudio("instruction6", AudioType.InstructionVo, AudioRequirement.RequiredForActivity, true);
            _instruct7 = InitializeAudio("instruction7", AudioType.InstructionVo, AudioRequirement.RequiredForActivity, true);
            _instruct8 = InitializeAudio("instruction8", AudioType.Vo, AudioRequirement.RequiredForActivity, true);
            _instruct9 = InitializeAudio("instruction9", AudioType.Vo, AudioRequirement.RequiredForActivity, true);
            _instruct10 = InitializeAudio("instruction10", AudioType.Vo, AudioRequirement.RequiredForActivity, true);
            _instruct11 = InitializeAudio("instruction11", AudioType.InstructionVo, AudioRequirement.RequiredForActivity, true);
            _instruct12 = InitializeAudio("instruction12", AudioType.InstructionVo, AudioRequirement.RequiredForActivity, true);
            _instruct13 = InitializeAudio("instruction13", AudioType.Vo, AudioRequirement.RequiredForActivity, true);
            _instruct14 = InitializeAudio("instruction14", AudioType.Vo, AudioRequirement.RequiredForActivity, true);
            _instruct15 = InitializeAudio("instruction15", AudioType.InstructionVo, AudioRequirement.RequiredForActivity, true);
            _instruct16 = InitializeAudio("instruction16", AudioType.InstructionVo, AudioRequirement.RequiredForActivity, true);
            _instruct21 = InitializeAudio("instruction21", AudioType.Vo, AudioRequirement.RequiredForActivity, true);

            _timeoutAudio = InitializeAudio("timeoutaudio", AudioType.InstructionVo,
                    AudioRequirement.RequiredForActivity, true);
        }
        #endregion

        #region FictionNonfictionActivityBook

        /// <summary>
        /// Holds the graphics of one book: a rectangle that parents the closed book, cover,
        /// highlight and opening frames; a separate click area for presses; and the two page texts.
        /// It switches between closed, open, small and big layouts. Disposal is split so that a
        /// placed book keeps only its closed look.
        /// </summary>
        public class FictionNonFictionActivityBook : IDisposable
        {
            public IText Page1 { get; private set; }
            public IText Page2 { get; private set; }
            public bool FictionBook { get; private set; }
            public bool IsSmall { get; private set; }
            public IRectangleSprite ObjectToClick { get; private set; }
            /// <summary>
            /// Parent of the book graphics. Moving it moves the whole book, which is what Location
            /// and MoveTo do.
            /// </summary>
            public IRectangleSprite Rectangle { get; set; }

            private  readonly Point _page1Location = new Point(67, 232);
            private readonly Point _page2Location = new Point(330, 232);
            private readonly Point _bookInsideLocation = new Point(67, 25);
            private readonly Point _bookCoverLocation = new Point(35, 15);
            /// <summary>
            /// Small-layout positions used by ResizeSmall: (88, 91.5) for the cover, (75, 85) for
            /// the book and (65, 78) for the highlight.
            /// </summary>
            private readonly Point _bookCoverLocationSmall = new Point(88, 91.5);
            private readonly Point _bookLocationSmall = new Point(75, 8.5 * 10);
            private readonly Point _bookLocation = new Point(400, 150);
            private readonly Point _openBookLocation = new Point(215, 150);
            private readonly Point _bookHighlightLocation = new Point(-25, -20);
            private readonly Point _bookHighlightSmallLocation = new Point(6.5 * 10, 7.8 * 10);
            /// <summary>
            /// One offset per opening frame, five in all, matching the five frames made in
            /// StartingBook_State. SetUpBook reads this array by frame number.
            /// </summary>
            private readonly Point[] _animationFrameLocations =
            {
            new Point(0, -5),
            new Point(0, -5),
            new Point(-30, -5),
            new Point(-98, -5),
            new Point(-190, -5)
            };

            /// <summary>
            /// Wrap width for the page texts, and the click area size while the book is open.
            /// </summary>
            private const int PageTextWidth = 205;
            private const int OpenBookWidth = 590;
            private const int OpenBookHeight = 335;

            private readonly IGraphic _bookInside;
            private readonly IGraphic _bookCover;
            private readonly IGraphic _book;
            private readonly IGraphic _bookHighlight;
            private readonly List<IGraphic> _bookAnimation;

            /// <summary>
            /// Keeps references to the parts and puts the page texts in place. The opening frames
            /// are parented to the rectangle and hidden, above it at ZIndex 2, and the rectangle
            /// itself is transparent.
            /// </summary>
            public FictionNonFictionActivityBook(bool isFictionBook, IGraphic cover, IGraphic insidePages, IGraphic book, IGraphic bookhighlight,
                List<IGraphic> animations, IRectangleSprite objectToClick, IRectangleSprite rectangle, IText page1, IText page2)
            {
                FictionBook = isFictionBook;

                Rectangle = rectangle;
                Rectangle.Opacity = 0;
                Rectangle.ZIndex = 1;

                _bookAnimation = animations;
                _book = book;
                _bookHighlight = bookhighlight;
                _bookHighlight.Opacity = 100;
                _bookCover = cover;
                _bookInside = insidePages;
                ObjectToClick = objectToClick;

                Page1 = page1;
                Page1.Location = _page1Location;
                Page2 = page2;
                Page2.Location = _page2Location;

                foreach (IGraphic graphic in _bookAnimation)
                {
                    graphic.ChangeParentTo(Rectangle);
                    graphic.Visible = false;
                    graphic.ZIndex = 2;
                }
            }

            /// <summary>
            /// Lays out the closed book. The rectangle takes the size of the book graphic, every
            /// child gets an origin registration point, the frames go to their offsets, and frame 0
            /// copies frame 1's size. Must run after construction and before the first OpenBook.
            /// </summary>
            public void SetUpBook()
            {
                Page1.WordWrap = true;
                Page1.Width = PageTextWidth;

                Page2.WordWrap = true;
                Page2.Width = PageTextWidth;

                Rectangle.Width = _book.Width;
                Rectangle.Height = _book.Height;
                Rectangle.CenterRegPoint(false, true);

                foreach (ISprite child in Rectangle.Children)
                {
                    child.RegPoint = Point.Origin;
                }

                for (int i = 0; i < _bookAnimation.Count; i++)
                {
                    _bookAnimation[i].Location = _animationFrameLocations[i];
                }

                // Frame 0 takes frame 1's size. This needs at least two frames.
                _bookAnimation[0].Width = _bookAnimation[1].Width;
                _bookAnimation[0].Height = _bookAnimation[1].Height;

                _bookCover.RegPoint = Point.Origin;
                _bookInside.RegPoint = Point.Origin;

                _bookInside.Location = _bookInsideLocation;
                _book.Location = Point.Origin;

                _bookHighlight.Location = _bookHighlightLocation;
                _bookHighlight.Visible = false;

                _bookCover.Location = _bookCoverLocation;

                // The click area is centred on the same spot as the outer class's _bookLocation.
                ObjectToClick.CenterRegPoint(false, true);
                ObjectToClick.Location = _bookLocation;

                Page1.RegPoint = Point.Origin;
                Page2.RegPoint = Point.Origin;
            }

            /// <summary>
            /// Moves the rectangle and the click area together and returns both moves as wait
            /// events.
            /// </summary>
            public WaitEvent[] MoveTo(Point position, int time)
            {
                return new[]
                    {
                        Rectangle.MoveTo(position, time), 
                        ObjectToClick.MoveTo(position, time)
                    };
            }

            public void HighlightBook()
            {
                _bookHighlight.Visible = true;
            }

            public void UnHighlightBook()
            {
                _bookHighlight.Visible = false;
            }

            public void GrayBook()
            {
                _book.Gray();
                _bookCover.Gray();
            }

            public void UngrayBook()
            {
                _book.Ungray();
                _bookCover.Ungray();
            }

            /// <summary>
            /// Starts the highlight blinking; StopFlashing also hides it, so it ends invisible.
            /// </summary>
            public void StartFlashing()
            {
                _bookHighlight.StartBlinking();
            }

            public void StopFlashing()
            {
                _bookHighlight.StopBlinking();
                _bookHighlight.Visible = false;
            }

            /// <summary>
            /// Sets the opacity of the book graphic and the cover only. The other parts stay hidden
            /// until opening.
            /// </summary>
            public void Opacity(float opacity)
            {
                _book.Opacity = opacity;
                _bookCover.Opacity = opacity;
            }

            /// <summary>
            /// Shows frame index and hides the one before, so calls with 0, 1, up to 4 play the
            /// opening. The click area grows to 590 by 335 at (215, 150) to cover the open book.
            /// </summary>
            public void OpenBook(int index)
            {
                if (index > 0)
                {
                    _bookAnimation[index - 1].Visible = false;
                }

                _bookAnimation[index].Visible = true;

                ObjectToClick.Location = _openBookLocation;
                ObjectToClick.Width = OpenBookWidth;
                ObjectToClick.Height = OpenBookHeight;
            }

            /// <summary>
            /// Reverse of OpenBook. It hides frame index, shows the one before, and returns the
            /// click area to the closed-book size at the centre.
            /// </summary>
            public void CloseBook(int index)
            {
                _bookAnimation[index].Visible = false;

                if (index > 0)
                {
                    _bookAnimation[index - 1].Visible = true;
                }

                ObjectToClick.Width = BookRectangleWidth;
                ObjectToClick.Height = BookRectangleHeight;
                ObjectToClick.Location = _bookLocation;
            }

            /// <summary>
            /// Scales the click area, book, highlight and cover by the factor and moves them to the
            /// small-layout spots. It marks the book small so that Correct_State does not shrink it
            /// again.
            /// </summary>
            public void ResizeSmall(double scaleFactor)
            {
                ObjectToClick.Resize(scaleFactor, true);
                _book.Resize(scaleFactor, true);
                _bookHighlight.Resize(scaleFactor, true);
                _bookCover.Resize(scaleFactor, true);

                _bookCover.Location = _bookCoverLocationSmall;
                _book.Location = _bookLocationSmall;
                _bookHighlight.Location = _bookHighlightSmallLocation;

                ObjectToClick.CenterRegPoint(false, true);

                IsSmall = true;
            }

            /// <summary>
            /// Sets the click area size directly rather than scaling it, so the click area returns
            /// to the closed-book size whatever factor is given.
            /// </summary>
            public void ResizeBig(double scaleFactor)
            {
                ObjectToClick.Width = BookRectangleWidth;
                ObjectToClick.Height = BookRectangleHeight;

                _book.Resize(scaleFactor, true);
                _bookHighlight.Resize(scaleFactor, true);
                _bookCover.Resize(scaleFactor, true);

                _bookCover.Location = _bookCoverLocation;
                _book.Location = Point.Origin;
                _bookHighlight.Location = _bookHighlightLocation;

                ObjectToClick.CenterRegPoint(false, true);

                IsSmall = false;
            }

            public int AnimationLength
            {
                get { return _bookAnimation.Count; }
            }

            /// <summary>
            /// Write-only. It moves the rectangle and its children but not the click area, which
            /// callers set themselves.
            /// </summary>
            public Point Location
            {
                set { SetLocation(value); }
            }

            private void SetLocation(Point value)
            {
                Rectangle.Location = value;
            }

            /// <summary>
            /// Frees the parts no longer needed once a book sits in a cart. Dispose later frees the
            /// cover, the book graphic and the rectangle, so both calls are needed to release all
            /// of a book.
            /// </summary>
            public void DisposeInternals()
            {
                _bookHighlight.Dispose();
                _bookInside.Dispose();
                ObjectToClick.Dispose();
                Page1.Dispose();
                Page2.Dispose();

                foreach (IGraphic graphic in _bookAnimation)
                {
                    graphic.Dispose();
                }
            }
            
            public void Dispose()
            {
                _bookCover.Dispose();
                _book.Dispose();
                Rectangle.Dispose();
            }
        }

        #endregion
    }
}
