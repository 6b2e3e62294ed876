/*
 * Runs a compound-word matching activity as a state machine: each [State] method handles one
 * numbered step per StateManager.Interaction value and moves on with GoToState. Words from the
 * dataset are first shown whole on planks with an icon and audio, then knocked away by a kick
 * animation, and the child drags each left half onto the right half of the same word until all
 * EmptySlotLocations are filled. Unless PruebaActivity is set, a second icon-less round follows,
 * and the last round drops icons onto the word planks. Press handlers write _plankClicked,
 * _plankTouched, _largePlankSelected and _nothingSelected, which the release states read, and
 * Scores is reported at the end.
 */
using System.Collections.Generic;
using SelvoVel.Extensions;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Primitives;
using ValneRex.Sprites;
using ValneRex.Static;

namespace SelvoVel.PalabrasCompuestasIntroduccion
{
    /// <summary>
    /// Steps are chosen by the state constants below: 1 to 10 form the main flow, while 100 and 101
    /// are entered from the press-ended handlers each time a dragged plank or icon is released.
    /// </summary>
    [ActivityVisibility(ReleaseLevel.Prototype, ReleaseVisibility.Live)]
    [ProductFeature(Product.PhonicsEspañol)]
    public class PalabrasCompuestasIntroduccion : Activity
    {
        /// <summary>
        /// Plays the splash screen video and initializes the sprites which stay on screen.
        /// </summary>
        protected const int SplashScreen = 1;
        /// <summary>
        /// Plays the first instruct audio, plank fades in, and then the word is highlighted and read outloud.
        /// </summary>
        protected const int Intro = 2;
        /// <summary>
        /// Starts the kick animation, moves the luxury planks off screen, then fades in the broken planks.
        /// </summary>
        protected const int KarateKidAnim1 = 3;
        /// <summary>
        /// Audio for correct response, corrrect word details position at the bottom of the planks ie: rain-bow, disable user input, fade out broken planks, then fade in the correct word
        /// read the correct word, move the full plank word up, enable user input
        /// </summary>
        protected const int Correct = 4;

        /// <summary>
        /// incorrect audio plays, move the broken plank back, then reset the Z so the planks are at the same level
        /// </summary>
        protected const int Incorrect = 5;
        /// <summary>
        /// When all words are completed, starts the kick animation, moves the planks off screen and shows the broken planks without icons.
        /// </summary>
        protected const int KarateKidAnim2 = 6;
        /// <summary>
        /// PutPictures disposes the broken planks and lays out one draggable icon per word;
        /// IconCorrect and IconIncorrect follow each icon drop, and EndofActivity reports Scores
        /// and plays the reward.
        /// </summary>
        protected const int PutPictures = 7;
        protected const int IconCorrect = 8;
        protected const int IconIncorrect = 9;
        protected const int EndofActivity = 10;
        /// <summary>
        /// Plank has been released, see if we dropped the plank in the correct spot
        /// </summary>
        protected const int SetIntoPlace = 100;
        /// <summary>
        /// Icon has been released, see if we dropped it in the correct spot.
        /// </summary>
        protected const int SetIconIntoPlace = 101;
        /// <summary>
        /// Point size for every word text, whole words and halves alike.
        /// </summary>
        private const int FontSize = 26;
        /// <summary>
        /// Z order given to the sprite being dragged and to a completed word plank while it slides
        /// into its slot, so it draws above the rest; resting word planks use 1 and released broken
        /// planks 0.
        /// </summary>
        private const int DraggingZindex = 5;
        /// <summary>
        /// Instructions for given task.
        /// </summary>
        protected IAudio Instruct1, Instruct2, Instruct3, _instruct4, _instruct5, _instruct6, _instruct7, _instruct8, _instruct9, _instruct10, _instruct11;
        /// <summary>
        /// Feedback audio for right or incorrect.
        /// param: _correctSfx, audio file played when answer is correct
        /// param: _incorrectSfx, audio file played when answer is incorrect
        /// </summary>
        private IAudio _correctSfx, _incorrectSfx;
        /// <summary>
        /// Background graphic for the activity screen.
        /// </summary>
        protected IGraphic Background, Tray;
        /// <summary>
        /// The luxury plank an icon was dropped on, and the luxury plank the icon belongs to.
        /// </summary>
        private IGraphic _largePlankSelected, _correctPlank;
        /// <summary>
        /// The broken plank which was touched
        /// </summary>
        private BrokenPlank _plankTouched, _plankClicked;
        /// <summary>
        /// List of graphics of the luxury planks from which the broken planks can be matched.
        /// </summary>
        protected List<IGraphic> LargePlanks, Icons;
        /// <summary>
        /// The texts corresponding to each compound word.
        /// </summary>
        private List<IText> _largePlankTexts;
        /// <summary>
        /// The audio which corresponds to each compound word.
        /// </summary>
        private List<IAudio> _wordAudios;
        /// <summary>
        /// List of the broken planks displayed on the screen.
        /// </summary>
        private List<BrokenPlank> _brokenPlanks;

        /// <summary>
        /// Read-only accessors that expose the private lists and the selection flag to derived
        /// classes.
        /// </summary>
        protected List<BrokenPlank> test_brokenPlanks { get { return _brokenPlanks; } }
        /// <summary>
        /// One icon-carrying BrokenPlank per word, built in InitializeIconPlanks for the icon
        /// round; these have no graphic or text and are created with LeftSide false.
        /// </summary>
        private List<BrokenPlank> _iconPlanks;

        protected List<BrokenPlank> test_iconPlanks { get { return _iconPlanks; } }
        /// <summary>
        /// The clickable rectangles of the broken planks, two per word.
        /// </summary>
        private List<IRectangleSprite> _clickableRectanglesForPlanks;

        protected List<IText> test_largePlankTexts { get { return _largePlankTexts; } }

        protected List<IGraphic> test_largePlanks { get { return LargePlanks; } }

        protected bool test_nothingSelected { get { return _nothingSelected; } }
        /// <summary>
        /// index in Broken planks list to current word
        /// </summary>
        protected int CurrentWord;
        /// <summary>
        /// index in _emptySlotLocations for next word to add.
        /// </summary>
        protected int OpenSlotIndex;
        /// <summary>
        /// The number of times it takes for the user to match the broken plank with a corresponding plank.
        /// </summary>
        protected int NumTries;
        /// <summary>
        /// set when we have dragged to the correct broken plank in the luxurious plank.
        /// </summary>
        protected int CorrectLargePlank;
        /// <summary>
        /// Empty slots on the luxury planks where the words will be added
        /// </summary>
        protected Point[] EmptySlotLocations = new[] {
		                                             	new Point(7, 255),
		                                             	new Point(7, 139),
		                                             	new Point(7, 23) 
		                                             };

        /// <summary>
        /// The locations of the broken planks when they're snapped back from a mismatch, or returned to their resting place.
        /// </summary>
        protected Point[] LeftBrokenPlankLocations = new[] {
		                                                   	new Point(395, 38),
		                                                   	new Point(454, 236),
		                                                   	new Point(139, 417) 
		                                                   };
        /// <summary>
        /// Both the left and right location arrays are shuffled in place by SetUpBrokenPlanks and
        /// SetUpPlanksWithNoIcons and handed out in order, so each must hold at least as many
        /// points as there are words.
        /// </summary>
        protected Point[] RightBrokenPlankLocations = new[] {
		                                                    	new Point(628, 116),
		                                                    	new Point(396, 362),
		                                                    	new Point(624, 415) 
		                                                    };

        /// <summary>
        /// Shuffled in place by SetUpIconPlanks, after which entry i goes to icon plank i; with
        /// three points there is room for three icons.
        /// </summary>
        protected Point[] IconPlankLocations = new[] {
                                                            new Point(576, 67),
                                                            new Point(416, 148),
                                                            new Point(558, 259) 
                                                            };

        /// <summary>
        /// Offset of the word text inside its large plank; SetUpInitialPlank also narrows the text
        /// by 80 so it fills the plank from this x to the right edge.
        /// </summary>
        protected Point TextLocation = new Point(80, 0);
        /// <summary>
        /// Target of the kick-out moves; planks parked here are then hidden by setting their
        /// opacity to 0.
        /// </summary>
        protected Point OffScreenLocation = new Point(-350, 255);

        /// <summary>
        /// Colour for the word being read aloud, and in HighlightWordParts for the first part of
        /// each word.
        /// </summary>
        private static readonly Color TextHilight = new Color(246, 34, 89);
        /// <summary>
        /// Set to true when the broken planks pop back into the luxurious planks.
        /// </summary>
        private bool _secondTimeThrough, _nothingSelected;
        /// <summary>
        /// The dataset for this activity.
        /// </summary>
        protected PalabrasCompuestasIntroduccionDatasetData DatasetData;
        /// <summary>
        /// Dictionary Object used to store Scores for this activity.
        /// param: Scores
        /// </summary>
        protected Dictionary<string, short[]> Scores;

        /// <summary>
        /// Created in the splash state, paused at its end, and disposed at Intro step 2 once the
        /// background has faded in over it.
        /// </summary>
        protected IVideo SplashScreenVideo;
        /// <summary>
        /// Being protected fields, derived classes can assign other media names before the graphics
        /// are created.
        /// </summary>
        protected string PlankGraphicName = "plank_left";
        protected string TrayGraphicName = "tray";
        /// <summary>
        /// Kick animation which happens in the intro of this activity.
        /// </summary>
        protected IAnimation KarateKid;
        /// <summary>
        /// The animation which is played on the activity end state.
        /// </summary>
        protected IAnimation RewardAnimation;

        /// <summary>
        /// When true, the activity runs one matching round with icons stripped from the broken
        /// planks and removed from the large planks after the kick, scores every pair, and goes
        /// straight on to the icon round; the splash wait also drops from 5300 to 5100 ms.
        /// </summary>
        protected bool PruebaActivity = false;

        /// <summary>
        /// Indexes of the large planks in slot order, filled at KarateKidAnim2 step 4 so the second
        /// kick moves the planks slot by slot just as the first one did.
        /// </summary>
        private List<int> _plankIndexes;

        /// <summary>
        /// Only loads the dataset and creates an empty score table; every sprite and sound is
        /// created later inside the states, so nothing but DatasetData and Scores is ready until
        /// SplashScreen runs.
        /// </summary>
        public PalabrasCompuestasIntroduccion(ActivityDependencies dependencies)
            : base(dependencies)
        {
            DatasetData = new PalabrasCompuestasIntroduccionDataProvider(DynamicDataProvider).GetDatasetData(DataSet);
            Scores = new Dictionary<string, short[]>();
        }

        /// <summary>
        /// Step 0 creates the shared graphics and feedback sounds with input off, step 1 places
        /// Background and Tray at opacity 0 so Intro can fade them in and builds the word planks,
        /// step 2 plays the video and waits a fixed time, and step 3 pauses it and enters Intro.
        /// </summary>
        [State(SplashScreen)]
        public void SplashScreen_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput(true);
                    SplashScreenVideo = InitializeVideo("splashScreen", null, true);
                    Background = InitializeGraphic("background", null, false, true);
                    Tray = InitializeGraphic(TrayGraphicName, null, false, true);
                    _correctSfx = InitializeAudio("correct", AudioType.ParentSfx, AudioRequirement.Optional, true);
                    _incorrectSfx = InitializeAudio("incorrect", AudioType.ParentSfx, AudioRequirement.Optional, true);
                    break;
                case 1:
                    Background.Location = Point.Origin;
                    Background.Opacity = 0;
                    Tray.Location = Point.Origin;
                    Tray.Opacity = 0;
                    InitializeIntroScreen();
                    break;
                case 2:
                    SplashScreenVideo.Location = Point.Origin;
                    SplashScreenVideo.Play();
                    if (PruebaActivity)
                    {
                        StateManager.WaitFor(Delay(5100));
                    }
                    else
                    {
                        StateManager.WaitFor(Delay(5300));
                    }
                    break;
                case 3:
                    SplashScreenVideo.Pause();
                    StateManager.GoToState(Intro);
                    break;
                default:
                    // Steps beyond those listed call RepeatInteraction, so the state stays at its
                    // last step until a press handler or GoToState moves it on; every state below
                    // ends the same way.
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Introduces the words one at a time: steps 3 to 7 fade in the plank for CurrentWord,
        /// colour its text with TextHilight while its audio plays, reset it to black, pause 500 ms,
        /// then advance. With three words CurrentWord goes 0, 1, 2; after the third, step 7 makes
        /// it 3, which exceeds Count - 1 = 2, so control passes to KarateKidAnim1 with CurrentWord
        /// left at 3.
        /// </summary>
        [State(Intro)]
        public void Intro_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    KarateKid = InitializeAnimation("kick_anim", null, true);
                    // Only the first plank is prepared here; each later plank is set up in step 7
                    // just before looping back to step 3.
                    SetUpInitialPlank(CurrentWord);
                    Instruct1 = InitializeAudio("instruct1", AudioType.Instruction, AudioRequirement.Optional, true);

                    break;
                case 1:
                    Background.FadeIn(500, 0);
                    StateManager.WaitFor(Tray.FadeIn(500, 0));
                    break;
                case 2:
                    SplashScreenVideo.Dispose();
                    StateManager.WaitFor(AudioManager.Play(Instruct1));
                    break;
                case 3:
                    StateManager.WaitFor(LargePlanks[CurrentWord].FadeIn(500, 0));
                    break;
                case 4:
                    _largePlankTexts[CurrentWord].SetColor(TextHilight);
                    StateManager.WaitFor(AudioManager.Play(_wordAudios[CurrentWord]));
                    break;
                case 5:
                    _largePlankTexts[CurrentWord].SetColor(Colors.Black);
                    break;
                case 6:
                    StateManager.WaitFor(Delay(500));
                    break;
                case 7:
                    CurrentWord++;
                    if (CurrentWord > DatasetData.WordData.Count - 1)
                    {
                        StateManager.GoToState(KarateKidAnim1);
                    }
                    else
                    {
                        SetUpInitialPlank(CurrentWord);
                        // Jumps back to step 3 rather than 0 so the kick animation and instruction
                        // audio are not created again.
                        StateManager.GoToInteraction(3);
                    }
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Builds the broken planks, plays the kick and knocks the whole words out slot by slot:
        /// each 100 ms move is followed by a 475 ms wait, the plank in slot 0 leaving first while
        /// the others step down one slot. Indexes 2, 1, 0 are used directly because
        /// SetUpInitialPlank put word i in slot Length - i - 1, so word 2 sits in slot 0; the
        /// dataset is expected to hold three words. The large planks are then hidden, the halves
        /// shuffled into place and input enabled.
        /// </summary>
        [State(KarateKidAnim1)]
        public void KarateKidAnim1_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Resets the slot and try counters used by Correct and Incorrect; CurrentWord
                    // stays as Intro left it until PlaceCorrectLargePlank reassigns it on the
                    // first match.
                    OpenSlotIndex = 0;
                    NumTries = 0;
                    InitializeBrokenPlanks();
                    Instruct2 = InitializeAudio("instruct2", AudioType.Instruction, AudioRequirement.Optional, true);
                    break;
                case 1:
                    KarateKid.Location = Point.Origin;
                    break;
                case 2:
                    KarateKid.Play();
                    StateManager.WaitFor(Delay(1100));
                    break;
                case 3:
                    LargePlanks[2].MoveTo(OffScreenLocation, 100, EaseType.ExpoEaseInOut);
                    LargePlanks[1].MoveTo(EmptySlotLocations[0], 100, EaseType.ExpoEaseInOut);
                    LargePlanks[0].MoveTo(EmptySlotLocations[1], 100, EaseType.ExpoEaseInOut);
                    StateManager.WaitFor(Delay(475));
                    break;
                case 4:
                    LargePlanks[1].MoveTo(OffScreenLocation, 100, EaseType.ExpoEaseInOut);
                    LargePlanks[0].MoveTo(EmptySlotLocations[0], 100, EaseType.ExpoEaseInOut);
                    StateManager.WaitFor(Delay(475));
                    break;
                case 5:
                    LargePlanks[0].MoveTo(OffScreenLocation, 100, EaseType.ExpoEaseInOut);
                    StateManager.WaitFor(Delay(2000));
                    break;
                case 6:
                    KarateKid.Dispose();
                    // The large planks stay in the list but are hidden by opacity, so Correct can
                    // move one back and fade it in; in the prueba variant their icons are detached
                    // as well.
                    for (var i = 0; i < LargePlanks.Count; i++)
                    {
                        LargePlanks[i].Opacity = 0;
                        if (PruebaActivity)
                        {
                            LargePlanks[i].RemoveChild(Icons[i]);
                        }
                    }
                    SetUpBrokenPlanks();
                    StateManager.WaitFor(Delay(500));
                    break;
                case 7:
                    AudioManager.PlayInstruction(Instruct2);
                    break;
                case 8:
                    EnableUserInput(15000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Runs after two halves with the same FullWord were joined: it disables both, plays the
        /// correct sound, fades them out while PlaceCorrectLargePlank puts the matching whole-word
        /// plank at the left half's spot, fades that plank in above the rest, reads it aloud,
        /// records a score, then slides it into the next open slot.
        /// </summary>
        [State(Correct)]
        public void Correct_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput(true);
                    // Both halves are disabled first so neither can be picked up again while the
                    // feedback runs.
                    _plankClicked.Disable();
                    _plankTouched.Disable();
                    break;
                case 1:
                    AudioManager.PlaySfx(_correctSfx, 0.5f, false, false);
                    StateManager.WaitFor(Delay(300));
                    break;
                case 2:
                    //fade out the current plank
                    _plankTouched.FadeOut(400, 0);
                    StateManager.WaitFor(_plankClicked.FadeOut(400, 0));
                    // Runs in the same step as the fade so CurrentWord points at the matched word
                    // before step 3 uses it; the large plank is still at opacity 0 here.
                    PlaceCorrectLargePlank();
                    break;
                case 3:
                    _plankClicked.Zindex(0);
                    _plankTouched.Zindex(0);
                    _plankClicked.MakeInvisible();
                    _plankTouched.MakeInvisible();
                    LargePlanks[CurrentWord].ZIndex = DraggingZindex;
                    //fade in the full word
                    StateManager.WaitFor(LargePlanks[CurrentWord].FadeIn(400, 0));
                    break;
                case 4:
                    _largePlankTexts[CurrentWord].SetColor(TextHilight);
                    StateManager.WaitFor(AudioManager.Play(_wordAudios[CurrentWord]));
                    break;
                case 5:
                    _largePlankTexts[CurrentWord].SetColor(Colors.Black);
                    break;
                case 6:
                    if (!_secondTimeThrough || PruebaActivity)
                    {
                        // Exactly one of the two planks is a left half, since RectOnPressMoved
                        // only pairs opposite sides, so this checks that half's tries. Each
                        // Incorrect visit adds a try to both planks involved, so any earlier
                        // mismatch that this left half took part in drops the word from {1, 1} to
                        // {0, 1}. Scores are keyed by SkillNameParts and recorded only in the
                        // first round or the prueba variant.
                        if ((_plankClicked.NumTries == 0 && _plankClicked.LeftSide) || (_plankTouched.NumTries == 0 && _plankTouched.LeftSide))
                        {
                            Scores[DatasetData.WordData[CurrentWord].SkillNameParts] = new short[] { 1, 1 };
                        }
                        else
                        {
                            Scores[DatasetData.WordData[CurrentWord].SkillNameParts] = new short[] { 0, 1 };
                        }
                    }

                    // For the last slot the move is awaited so the plank is in place before step 7
                    // leaves the state; for other slots input comes back at once and the slide
                    // runs without being awaited.
                    if (OpenSlotIndex == EmptySlotLocations.Length - 1)
                    {
                        StateManager.WaitFor(LargePlanks[CurrentWord].MoveTo(EmptySlotLocations[OpenSlotIndex], 400, EaseType.Linear));
                    }
                    else
                    {
                        EnableUserInput(15000, false);
                        LargePlanks[CurrentWord].MoveTo(EmptySlotLocations[OpenSlotIndex], 400, EaseType.Linear);
                    }
                    break;
                case 7:
                    //set this letter set back at regular z level.
                    LargePlanks[CurrentWord].ZIndex = 1;
                    // Clearing the selection here leaves no stale touched plank for the next drag.
                    _nothingSelected = true;
                    _plankTouched = null;
                    OpenSlotIndex++;
                    // Three matched words fill all EmptySlotLocations and end the round: the first
                    // round goes on to the icon-less repeat, while the repeat or the prueba
                    // variant goes to the icon round.
                    if (OpenSlotIndex == EmptySlotLocations.Length)
                    {
                        if (_secondTimeThrough || PruebaActivity)
                        {
                            StateManager.GoToState(PutPictures);
                        }
                        else
                        {
                            StateManager.GoToState(KarateKidAnim2);
                        }
                    }
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Handles a drop onto a half of another word: both halves and the round-wide NumTries gain
        /// a try, the wrong sound plays while the dragged half returns through MoveBack, and
        /// instruct3 plays only when NumTries is 1. NumTries is reset only when a round begins, so
        /// that spoken hint comes once per round.
        /// </summary>
        [State(Incorrect)]
        public void Incorrect_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _plankClicked.NumTries++;
                    _plankTouched.NumTries++;
                    NumTries++;
                    DisableUserInput(true);
                    Instruct3 = InitializeAudio("instruct3", AudioType.Instruction, AudioRequirement.Optional, true);
                    break;
                case 1:
                    AudioManager.PlaySfx(_incorrectSfx, 0.5f, false, false);
                    StateManager.WaitFor(_plankClicked.MoveBack(true, false));
                    break;
                case 2:
                    // Only the dragged half was raised to DraggingZindex, so only it is lowered
                    // again.
                    _plankClicked.Zindex(0);
                    _nothingSelected = true;
                    if (NumTries == 1)
                    {
                        AudioManager.Play(Instruct3);
                    }
                    EnableUserInput(15000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Starts the second matching round: it highlights every word plank while instruct5 plays,
        /// marks the first part of each word at the audio's cue point, then restores the planks,
        /// kicks them out in slot order and shows the broken planks again without icons.
        /// </summary>
        [State(KarateKidAnim2)]
        public void KarateKidAnim2_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    NumTries = 0;
                    KarateKid = InitializeAnimation("kick_anim", null, true);
                    OpenSlotIndex = 0;
                    DisableUserInput(true);
                    _instruct4 = InitializeAudio("instruct4", AudioType.SFX, AudioRequirement.Optional, true);
                    _instruct5 = InitializeAudio("instruct5", AudioType.Instruction, AudioRequirement.Optional, true);
                    _instruct6 = InitializeAudio("instruct6", AudioType.Instruction, AudioRequirement.Optional, true);
                    _instruct7 = InitializeAudio("instruct7", AudioType.Instruction, AudioRequirement.Optional, true);
                    _plankIndexes = new List<int>();
                    break;
                case 1:
                    // The cue handler colours word parts when instruct5 reaches a cue point; no
                    // unsubscribe follows in this state.
                    _instruct5.CuePointReached += Instruct6OnCuePointReached;
                    for (var i = 0; i < _largePlankTexts.Count; i++)
                    {
                        // Text and icon are moved onto the highlight sprite for the highlight in
                        // step 2, and step 3 moves them back onto the plank.
                        _largePlankTexts[i].ChangeParentTo(LargePlanks[i].HighlightSprite, false);
                        Icons[i].ChangeParentTo(LargePlanks[i].HighlightSprite, false);
                    }
                    StateManager.WaitFor(AudioManager.Play(_instruct4));
                    break;
                case 2:
                    foreach (var plank in LargePlanks)
                    {
                        plank.Highlight();
                    }
                    StateManager.WaitFor(AudioManager.Play(_instruct5));
                    break;
                case 3:
                    KarateKid.Location = Point.Origin;
                    for (var i = 0; i < _largePlankTexts.Count; i++)
                    {
                        _largePlankTexts[i].ChangeParentTo(LargePlanks[i], false);
                        _largePlankTexts[i].Unhighlight();
                        // Resets the colour set by HighlightWordParts to opaque black.
                        _largePlankTexts[i].SetColor(0, 0, 0, 255);
                        Icons[i].ChangeParentTo(LargePlanks[i], false);
                        LargePlanks[i].Unhighlight();
                    }
                    StateManager.WaitFor(Delay(200));
                    break;
                case 4:
                    // Maps each slot point to the plank resting there, so _plankIndexes[0] is the
                    // plank in slot 0. The match order decides the result: if words were matched
                    // in order 1, 0, 2, slot 0 holds plank 1 and _plankIndexes becomes [1, 0, 2].
                    foreach (Point point in EmptySlotLocations)
                    {
                        for (int i = 0; i < LargePlanks.Count; i++)
                        {
                            if (LargePlanks[i].Location == point)
                            {
                                _plankIndexes.Add(i);
                                break;
                            }
                        }
                    }
                    KarateKid.Play();
                    StateManager.WaitFor(Delay(1200));
                    break;
                case 5:
                    LargePlanks[_plankIndexes[0]].MoveTo(OffScreenLocation, 100, EaseType.ExpoEaseInOut);
                    LargePlanks[_plankIndexes[1]].MoveTo(EmptySlotLocations[0], 100, EaseType.ExpoEaseInOut);
                    LargePlanks[_plankIndexes[2]].MoveTo(EmptySlotLocations[1], 100, EaseType.ExpoEaseInOut);
                    StateManager.WaitFor(Delay(475));
                    break;
                case 6:
                    LargePlanks[_plankIndexes[1]].MoveTo(OffScreenLocation, 100, EaseType.ExpoEaseInOut);
                    LargePlanks[_plankIndexes[2]].MoveTo(EmptySlotLocations[0], 100, EaseType.ExpoEaseInOut);
                    StateManager.WaitFor(Delay(475));
                    break;
                case 7:
                    LargePlanks[_plankIndexes[2]].MoveTo(OffScreenLocation, 100, EaseType.ExpoEaseInOut);
                    StateManager.WaitFor(Delay(2000));
                    // The broken planks, all made invisible by Correct, are repositioned and
                    // stripped of icons during the 2000 ms wait; step 8 reveals them.
                    SetUpPlanksWithNoIcons();
                    break;
                case 8:
                    KarateKid.Dispose();
                    for (var i = 0; i < LargePlanks.Count; i++)
                    {
                        LargePlanks[i].Opacity = 0;
                        // The icons are detached here because the icon round later reparents
                        // Icons[i] through its own draggable planks.
                        LargePlanks[i].RemoveChild(Icons[i]);
                    }
                    ShowPlanksWithNoIcons();
                    StateManager.WaitFor(Delay(500));
                    break;
                case 9:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct6));
                    break;
                case 10:
                    // Starting instruct7 makes AudioManager_AudioStarted highlight the fully
                    // opaque broken planks until it stops.
                    EnableUserInput(15000, false);
                    AudioManager.PlayInstruction(_instruct7);

                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Replaces the matching planks with one draggable icon per word: broken planks are
        /// disposed, icon planks are built and shuffled into IconPlankLocations, and instruct9
        /// plays, which highlights them through the audio handlers while it runs.
        /// </summary>
        [State(PutPictures)]
        public void AddIcons_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput(true);
                    // Counters restart because IconCorrect counts filled slots and misses for the
                    // icons on their own.
                    OpenSlotIndex = 0;
                    NumTries = 0;
                    foreach (BrokenPlank plank in _brokenPlanks)
                    {
                        plank.Dispose();
                    }
                    InitializeIconPlanks();
                    _instruct8 = InitializeAudio("instruct8", AudioType.SFX, AudioRequirement.Optional, true);
                    _instruct9 = InitializeAudio("instruct9", AudioType.Instruction, AudioRequirement.Optional, true);
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.Play(_instruct8));
                    break;
                case 2:
                    SetUpIconPlanks();
                    StateManager.WaitFor(Delay(300));
                    break;
                case 3:
                    AudioManager.PlayInstruction(_instruct9);
                    break;
                case 4:
                    EnableUserInput(15000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Runs once an icon lands on the plank of its word: it stops any flashing hint, puts the
        /// text back on the plank, counts the slot, scores the meaning skill, reparents the icon
        /// onto the plank at (19, 15), the same spot the intro icons used, then ungrays other icons
        /// if any were grayed and either ends the activity after the last slot or resets NumTries
        /// for the next icon.
        /// </summary>
        [State(IconCorrect)]
        public void IconCorrect_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _correctPlank.StopFlashing();
                    // The text may sit on the highlight sprite since the second miss; it returns
                    // to the plank either way.
                    _largePlankTexts[CorrectLargePlank].ChangeParentTo(LargePlanks[CorrectLargePlank], false);
                    OpenSlotIndex++;
                    DisableUserInput(true);
                    _plankClicked.Disable();
                    break;
                case 1:
                    // NumTries counts misses for the current icon only, as it resets after every
                    // correct drop, so {1, 1} means a first-try match and anything else gives {0,
                    // 1}, keyed by SkillNameMeaning.
                    if (NumTries == 0)
                    {
                        Scores[DatasetData.WordData[CorrectLargePlank].SkillNameMeaning] = new short[] { 1, 1 };
                    }
                    else
                    {
                        Scores[DatasetData.WordData[CorrectLargePlank].SkillNameMeaning] = new short[] { 0, 1 };
                    }
                    AudioManager.PlaySfx(_correctSfx, 0.5f, false, false);
                    _plankClicked.Icon.ChangeParentTo(_correctPlank, false);
                    _plankClicked.Icon.Location = new Point(19, 15);
                    break;
                case 2:
                    _plankClicked.MakeInvisible();
                    // Icons grayed after the first miss in IconIncorrect are restored, skipping
                    // hidden ones through ClickableRectangle.Visible.
                    if (NumTries >= 1)
                    {
                        foreach (BrokenPlank plank in _iconPlanks)
                        {
                            if (!plank.Equals(_plankClicked) && plank.ClickableRectangle.Visible)
                            {
                                plank.Ungray();
                            }
                        }
                    }
                    _nothingSelected = true;
                    if (OpenSlotIndex == EmptySlotLocations.Length) StateManager.GoToState(EndofActivity);
                    else
                    {
                        NumTries = 0;
                        EnableUserInput(15000, false);
                    }
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Escalates hints per icon: after the first miss every other visible icon is grayed,
        /// leaving only the dragged one ungrayed, and after the second the correct plank flashes
        /// with its text lifted onto the highlight sprite. Later misses only replay the sound and
        /// send the icon back.
        /// </summary>
        [State(IconIncorrect)]
        public void IconIncorrect_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput(true);
                    NumTries++;
                    break;
                case 1:
                    AudioManager.PlaySfx(_incorrectSfx, 0.5f, false, false);
                    StateManager.WaitFor(_plankClicked.MoveBack(false, true));
                    break;
                case 2:
                    _nothingSelected = true;
                    if (NumTries == 1)
                    {
                        foreach (BrokenPlank plank in _iconPlanks)
                        {
                            if (!plank.Equals(_plankClicked) && plank.ClickableRectangle.Visible)
                            {
                                plank.Gray();
                            }
                        }
                    }
                    else if (NumTries == 2)
                    {
                        _largePlankTexts[CorrectLargePlank].ChangeParentTo(LargePlanks[CorrectLargePlank].HighlightSprite, false);
                        _correctPlank.StartFlashing();
                    }
                    EnableUserInput(15000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Reports Scores through SetPercentageScoresData, plays the closing audio and reward
        /// animation, then enables the star button and plays the letsgo audio, whose start and stop
        /// make the star flash through the audio handlers.
        /// </summary>
        [State(EndofActivity)]
        public void End_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    RewardAnimation = InitializeAnimation("reward", null, true);
                    DisableUserInput(true);
                    _instruct10 = InitializeAudio("instruct10", AudioType.SFX, AudioRequirement.Optional, true);
                    _instruct11 = InitializeAudio("letsgo", AudioType.SFX, AudioRequirement.Optional, true);
                    break;
                case 1:
                    // Entries are keyed by skill name, so words sharing a skill name keep only the
                    // last result written.
                    SetPercentageScoresData(Scores);
                    StateManager.WaitFor(AudioManager.Play(_instruct10));
                    break;
                case 2:
                    RewardAnimation.Location = Point.Origin;
                    StateManager.WaitFor(RewardAnimation.Play(true));
                    break;
                case 3:
                    StateManager.WaitFor(RewardAnimation.FadeOut(300, 0));
                    break;
                case 4:
                    RewardAnimation.Dispose();
                    EnableUserInput(15000, false);
                    NavBar.EnableButton(NavBarButton.Star, false);
                    NavBar.Show(false, false);
                    AudioManager.PlayInstruction(_instruct11);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Entered on every release of a broken plank. With nothing under it the half goes back
        /// through MoveBack and input returns; on a half with a different FullWord it goes to
        /// Incorrect; on its partner half it snaps beside it and Correct follows.
        /// </summary>
        [State(SetIntoPlace)]
        public void SetIntoPlace_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    UserInput.Disable();
                    if (_nothingSelected)
                    {
                        // _nothingSelected is set by RectOnPressMoved on each move, so it reflects
                        // what lay under the plank at its last move rather than at release.
                        StateManager.WaitFor(_plankClicked.MoveBack(false, false));
                    }
                    else
                    {
                        if (_plankClicked.FullWord != _plankTouched.FullWord)
                        {
                            StateManager.GoToState(Incorrect);
                        }
                        else
                        {
                            // A left half is placed so it overlaps the touched right half by 42:
                            // if its graphic were 210 wide and the right half at (400, 100), the
                            // target would be (400 - 210 + 42, 106) = (232, 106). A right half
                            // goes to the touched left half's X plus that half's width minus 22.
                            if (_plankClicked.LeftSide)
                            {
                                StateManager.WaitFor(_plankClicked.MoveTo(new Point(_plankTouched.GetLocation().X - _plankClicked.BackgroundGraphic.Width + 42, _plankTouched.GetLocation().Y + 6), 200));
                            }
                            else
                            {
                                StateManager.WaitFor(_plankClicked.MoveTo(new Point(_plankTouched.GetLocation().X + _plankTouched.BackgroundGraphic.Width - 22, _plankTouched.GetLocation().Y + 6), 200));
                            }
                        }
                    }
                    break;
                case 1:
                    if (_nothingSelected)
                    {
                        _plankClicked.Zindex(0);
                        UserInput.Enable();
                    }
                    else
                    {
                        StateManager.GoToState(Correct);
                    }
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Finds the large plank whose text equals the dropped icon's word by reading the text's
        /// parent sprite, then compares it with the plank the icon was last dragged over. After two
        /// misses the text sits on the highlight sprite, so the parent found is the highlight and
        /// is mapped back to the plank before comparing. A match snaps the icon to the plank plus
        /// (19, 15) and leads to IconCorrect, anything else to IconIncorrect.
        /// </summary>
        [State(SetIconIntoPlace)]
        public void SetIconIntoPlace_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    UserInput.Disable();
                    if (_nothingSelected)
                    {
                        StateManager.WaitFor(_plankClicked.MoveBack(false, false));
                    }
                    else
                    {
                        for (var i = 0; i < _largePlankTexts.Count; i++)
                        {
                            if (_largePlankTexts[i].GetText() == _plankClicked.FullWord)
                            {
                                var plank = _largePlankTexts[i];
                                _correctPlank = (IGraphic)plank.ParentSprite;
                                CorrectLargePlank = i;
                                break;
                            }
                        }
                        //Icon has been placed, move it to where it belongs on the plank 
                        if (NumTries > 1)
                        {
                            if (_correctPlank == _largePlankSelected.HighlightSprite)
                            {
                                _correctPlank = _largePlankSelected;
                            }
                        }
                        if (_correctPlank == _largePlankSelected)
                        {
                            StateManager.WaitFor(_plankClicked.MoveTo(new Point(_largePlankSelected.Location.X + 19, _largePlankSelected.Location.Y + 15), 200));
                        }
                    }
                    break;
                case 1:
                    // The released icon drops from DraggingZindex to 1 whatever the outcome.
                    _plankClicked.Zindex(1);
                    if (_nothingSelected)
                    {
                        UserInput.Enable();
                    }
                    else
                    {
                        StateManager.GoToState(_correctPlank == _largePlankSelected ? IconCorrect : IconIncorrect);
                    }
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Subscribed to _instruct5.CuePointReached in KarateKidAnim2, so any cue point in that
        /// audio reapplies the word-part highlighting.
        /// </summary>
        private void Instruct6OnCuePointReached(object sender, CuePointReachedEventArgs cuePointReachedEventArgs)
        {
            HighlightWordParts();
        }

        /// <summary>
        /// Every icon release goes through SetIconIntoPlace, which decides from _nothingSelected
        /// and _largePlankSelected.
        /// </summary>
        private void IconRectOnPressEnded(object sender, PressEventArgs pressEventArgs)
        {
            StateManager.GoToState(SetIconIntoPlace);
        }

        /// <summary>
        /// Runs on each drag move: the first large plank the icon's clickable rectangle overlaps
        /// becomes _largePlankSelected; with no overlap _nothingSelected is set while
        /// _largePlankSelected keeps its old value.
        /// </summary>
        private void IconRectOnPressMoved(object sender, PressEventArgs pressEventArgs)
        {
            foreach (IGraphic plank in LargePlanks)
            {
                if (_plankClicked.ClickableRectangle.IsCollidingWith(plank))
                {
                    _largePlankSelected = plank;
                    _nothingSelected = false;
                    return;
                }
            }
            _nothingSelected = true;
        }

        /// <summary>
        /// Matches the sender to its icon plank by reference, raises it and makes it _plankClicked;
        /// unlike RectOnPressBegan it leaves _nothingSelected alone, which the states that give
        /// input back have already set to true.
        /// </summary>
        private void IconRectOnPressBegan(object sender, PressEventArgs pressEventArgs)
        {
            foreach (BrokenPlank plank in _iconPlanks)
            {
                if (plank.ClickableRectangle == (sender as IRectangleSprite))
                {
                    plank.Zindex(DraggingZindex);
                    _plankClicked = plank;
                    break;
                }
            }
        }

        /// <summary>
        /// Every release of a broken plank goes through SetIntoPlace, which reads what
        /// RectOnPressMoved last recorded.
        /// </summary>
        private void RectOnPressEnded(object sender, PressEventArgs pressEventArgs)
        {
            StateManager.GoToState(SetIntoPlace);
        }

        /// <summary>
        /// Cycles through the list of broken planks, performs hit test to see if the plank being dragged collides with any other planks, that isn't itself
        /// or a broken plank from the other side of the screen
        /// </summary>
        /// <param name="sender"> IRectangleSprite which has collided.</param>
        /// <param name="pressEventArgs"></param>
        private void RectOnPressMoved(object sender, PressEventArgs pressEventArgs)
        {
            // Only a visible half on the opposite side counts, so matched halves, which Correct
            // made invisible, are skipped; the first qualifying hit wins.
            foreach (BrokenPlank plank in _brokenPlanks)
            {
                if (_plankClicked.Equals(plank))
                {
                    continue;
                }

                if (plank.LeftSide == _plankClicked.LeftSide)
                {
                    continue;
                }

                if (!plank.ClickableRectangle.Visible)
                {
                    continue;
                }

                if (_plankClicked.CollidableRectangle.IsCollidingWith(plank.ClickableRectangle))
                {
                    _plankTouched = plank;
                    _nothingSelected = false;
                    return;
                }
            }
            _nothingSelected = true;
        }

        /// <summary>
        /// Clears any selection left from a previous drag, then finds the pressed half by comparing
        /// the sender with each plank's ClickableRectangle and raises it to DraggingZindex.
        /// </summary>
        private void RectOnPressBegan(object sender, PressEventArgs pressEventArgs)
        {
            _nothingSelected = true;
            foreach (BrokenPlank plank in _brokenPlanks)
            {
                if (plank.ClickableRectangle == (sender as IRectangleSprite))
                {
                    plank.Zindex(DraggingZindex);
                    _plankClicked = plank;
                    break;
                }
            }
        }

        /// <summary>
        /// Reacts by audio name: letsgo makes the star button flash, instruct2b and instruct7
        /// highlight broken planks whose clickable rectangle has opacity exactly 1, and instruct9
        /// does the same for the icon planks; AudioManager_AudioStopped undoes each case.
        /// </summary>
        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            var audioCalled = e.Audio.AudioName;
            if (audioCalled == "letsgo") NavBar.StartFlashing(NavBarButton.Star);
            else if (audioCalled == "instruct2b" || audioCalled == "instruct7")
            {
                foreach (BrokenPlank plank in _brokenPlanks)
                {
                    if (plank.ClickableRectangle.Opacity == 1)
                        plank.Highlight();
                }
            }
            else if (audioCalled == "instruct9")
            {
                foreach (BrokenPlank plank in _iconPlanks)
                {
                    if (plank.ClickableRectangle.Opacity == 1)
                    {
                        plank.Highlight();
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors AudioManager_AudioStarted with StopFlashing and Unhighlight, using the same
        /// audio names and the same opacity test.
        /// </summary>
        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            var audioCalled = e.Audio.AudioName;
            if (audioCalled == "letsgo") NavBar.StopFlashing(NavBarButton.Star);
            else if (audioCalled == "instruct2b" || audioCalled == "instruct7")
            {
                foreach (BrokenPlank plank in _brokenPlanks)
                {
                    if (plank.ClickableRectangle.Opacity == 1)
                        plank.Unhighlight();
                }
            }
            else if (audioCalled == "instruct9")
            {
                foreach (BrokenPlank plank in _iconPlanks)
                {
                    if (plank.ClickableRectangle.Opacity == 1)
                    {
                        plank.Unhighlight();
                    }
                }
            }
        }

        /// <summary>
        /// Colours every whole word with a base colour, then marks its first FirstWordPart.Length
        /// characters in TextHilight by finding the dataset entry with the same TargetWord. For
        /// rainbow with FirstWordPart rain, the substring from 0 with length 4 gets the highlight;
        /// a text with no matching entry keeps only the base colour.
        /// </summary>
        private void HighlightWordParts()
        {
            foreach (IText text in _largePlankTexts)
            {
                text.SetColor(129, 57, 235, 255);
                foreach (PalabrasCompuestasIntroduccionWordData word in DatasetData.WordData)
                {
                    if (text.GetText() != word.TargetWord)
                    {
                        continue;
                    }
                    text.SetHighlightColor(TextHilight);
                    text.HighlightSubstring(0, word.FirstWordPart.Length);
                    break;
                }
            }
        }

        /// <summary>
        /// Shuffles IconPlankLocations in place on each call, so each icon's spot is random; the
        /// array needs at least as many points as _iconPlanks has entries.
        /// </summary>
        private void SetUpIconPlanks()
        {
            IconPlankLocations.Shuffle(RandomFactory);
            for (var i = 0; i < _iconPlanks.Count; i++)
            {
                _iconPlanks[i].SetLocation(IconPlankLocations[i]);
                _iconPlanks[i].Enable();
                _iconPlanks[i].MakeVisible();
                _iconPlanks[i].FadeIn(300, 0);
            }
        }

        /// <summary>
        /// Builds one icon plank per word around the shared Icons[i], resized to 80 by 80, with no
        /// graphic or text, LeftSide false, and FullWord set to the TargetWord that
        /// SetIconIntoPlace looks up. Only the outer 80 by 80 rectangle gets press handlers; the
        /// inner 80 by 50 one gets none.
        /// </summary>
        private void InitializeIconPlanks()
        {
            _iconPlanks = new List<BrokenPlank>();
            for (var i = 0; i < DatasetData.WordData.Count; i++)
            {
                Icons[i].Resize(80, 80);
                var rect = InitializeRectangleSprite(new Rect(0, 0, 80, 80), null);
                rect.PressBegan += IconRectOnPressBegan;
                rect.PressEnded += IconRectOnPressEnded;
                rect.PressMoved += IconRectOnPressMoved;
                var smallRect = InitializeRectangleSprite(new Rect(0, 15, 80, 50), null);
                var plank = new BrokenPlank(null, rect, smallRect, DatasetData.WordData[i].TargetWord, false, null, Icons[i]);
                _iconPlanks.Add(plank);
            }
        }

        /// <summary>
        /// Finds the large plank whose text equals the joined word, moves it to the left half's
        /// location, taken from whichever of the two planks is LeftSide, and makes that index
        /// CurrentWord for the rest of Correct. With no matching text nothing moves and CurrentWord
        /// is unchanged.
        /// </summary>
        private void PlaceCorrectLargePlank()
        {
            for (var i = 0; i < _largePlankTexts.Count; i++)
            {
                if (_plankClicked.FullWord == _largePlankTexts[i].GetText())
                {
                    LargePlanks[i].Location = _plankClicked.LeftSide ? _plankClicked.GetLocation() : _plankTouched.GetLocation();
                    CurrentWord = i;
                    break;
                }
            }
        }

        /// <summary>
        /// Spreads the halves over freshly shuffled left and right location arrays with a separate
        /// running index per side, so with three words each side uses all three points. In the
        /// prueba variant it also marks the round as the second time through and strips the icons
        /// before the halves fade in.
        /// </summary>
        protected void SetUpBrokenPlanks()
        {
            var rIndex = 0;
            var lIndex = 0;
            RightBrokenPlankLocations.Shuffle(RandomFactory);
            LeftBrokenPlankLocations.Shuffle(RandomFactory);
            for (var i = 0; i < _brokenPlanks.Count; i++)
            {
                _brokenPlanks[i].Enable();
                if (_brokenPlanks[i].LeftSide == false)
                {
                    _brokenPlanks[i].SetLocation(RightBrokenPlankLocations[rIndex]);
                    rIndex++;
                }
                else
                {
                    _brokenPlanks[i].SetLocation(LeftBrokenPlankLocations[lIndex]);
                    lIndex++;
                }
                if (PruebaActivity)
                {
                    _secondTimeThrough = true;
                    _brokenPlanks[i].RemoveIcons();
                }
                _brokenPlanks[i].MakeVisible();
                _brokenPlanks[i].FadeIn(500, 0);
            }
        }

        /// <summary>
        /// Places the halves the same way as SetUpBrokenPlanks but strips the icons and sets
        /// _secondTimeThrough on every call, and leaves the planks hidden; ShowPlanksWithNoIcons
        /// reveals them after the kick.
        /// </summary>
        private void SetUpPlanksWithNoIcons()
        {
            var rIndex = 0;
            var lIndex = 0;
            RightBrokenPlankLocations.Shuffle(RandomFactory);
            LeftBrokenPlankLocations.Shuffle(RandomFactory);
            for (var i = 0; i < _brokenPlanks.Count; i++)
            {
                _brokenPlanks[i].Enable();
                if (_brokenPlanks[i].LeftSide == false)
                {
                    _brokenPlanks[i].SetLocation(RightBrokenPlankLocations[rIndex]);
                    rIndex++;
                }
                else
                {
                    _brokenPlanks[i].SetLocation(LeftBrokenPlankLocations[lIndex]);
                    lIndex++;
                }
                _secondTimeThrough = true;
                _brokenPlanks[i].RemoveIcons();
            }
        }

        /// <summary>
        /// Reveals and fades in every broken plank placed by SetUpPlanksWithNoIcons, matched or
        /// not.
        /// </summary>
        private void ShowPlanksWithNoIcons()
        {
            for (var i = 0; i < _brokenPlanks.Count; i++)
            {
                _brokenPlanks[i].MakeVisible();
                _brokenPlanks[i].FadeIn(500, 0);
            }
        }

        /// <summary>
        /// Creates two planks per word, appended left then right so _brokenPlanks alternates sides:
        /// index 2i is word i's left half with the first part, a copy of its icon and a 210 by 100
        /// press area, and 2i+1 its right half with the second part, no icon and a 115 by 98 press
        /// area. Both carry the same FullWord, which SetIntoPlace compares; Icons must already be
        /// filled.
        /// </summary>
        protected void InitializeBrokenPlanks()
        {
            _clickableRectanglesForPlanks = new List<IRectangleSprite>();
            _brokenPlanks = new List<BrokenPlank>();
            for (var i = 0; i < DatasetData.WordData.Count; i++)
            {
                var graphic = InitializeGraphic(PlankGraphicName, null, false, true);
                var firstWordText = InitializeText(DatasetData.WordData[i].FirstWordPart, null);
                firstWordText.FontSize = FontSize;
                var rect = InitializeRectangleSprite(new Rect(0, 0, 210, 100), null);
                rect.PressBegan += RectOnPressBegan;
                rect.PressMoved += RectOnPressMoved;
                rect.PressEnded += RectOnPressEnded;
                var smallRect = InitializeRectangleSprite(new Rect(0, 0, 100, 100), null);
                // A separate graphic loaded from the same media as Icons[i], so the large plank
                // keeps its own icon.
                var smallIconGraphic = InitializeGraphic(Icons[i].MediaName, null, false, true);
                smallIconGraphic.Resize(80, 80);
                var plank = new BrokenPlank(graphic, rect, smallRect, DatasetData.WordData[i].TargetWord, true, firstWordText, smallIconGraphic);
                _clickableRectanglesForPlanks.Add(rect);
                _brokenPlanks.Add(plank);
                var graphicRight = InitializeGraphic("plank_right", null, false, true);
                var rectRight = InitializeRectangleSprite(new Rect(0, 0, 115, 98), null);
                rectRight.PressBegan += RectOnPressBegan;
                rectRight.PressMoved += RectOnPressMoved;
                rectRight.PressEnded += RectOnPressEnded;
                var smallRectRight = InitializeRectangleSprite(new Rect(0, 0, 115, 98), null);
                var secondWordText = InitializeText(DatasetData.WordData[i].SecondWordPart, null);
                secondWordText.FontSize = FontSize;
                var plank2 = new BrokenPlank(graphicRight, rectRight, smallRectRight, DatasetData.WordData[i].TargetWord, false, secondWordText, null);
                _clickableRectanglesForPlanks.Add(rectRight);
                _brokenPlanks.Add(plank2);
            }
        }

        /// <summary>
        /// Places word i in slot Length - i - 1, so word 0 takes slot 2 and word 2 slot 0, then
        /// parents its text and icon onto the plank and hides the plank for a later fade-in. i must
        /// stay below EmptySlotLocations.Length, or the slot index goes negative.
        /// </summary>
        protected void SetUpInitialPlank(int i)
        {
            //set the beginning plank
            LargePlanks[i].Location = (EmptySlotLocations[EmptySlotLocations.Length - i - 1]);
            _largePlankTexts[i].ChangeParentTo(LargePlanks[i], false);
            _largePlankTexts[i].Location = TextLocation;
            // The text spans from x 80 to the plank's right edge over its full height, centred
            // both ways.
            _largePlankTexts[i].Width = LargePlanks[i].Width - 80;
            _largePlankTexts[i].TextAlignment = TextAlignment.Center;
            _largePlankTexts[i].Height = LargePlanks[i].Height;
            _largePlankTexts[i].VerticalContentAlignment = VerticalContentAlignment.Middle;
            Icons[i].ChangeParentTo(LargePlanks[i], false);
            Icons[i].Location = new Point(19, 15);
            Icons[i].Resize(80, 80);
            LargePlanks[i].Opacity = 0;
        }

        /// <summary>
        /// Instantiates all the sprites which won't move position for the duration of the activity
        /// </summary>
        private void InitializeIntroScreen()
        {
            // Creates one plank with a highlight sprite, text, audio and icon per dataset word,
            // keeping the four lists index-aligned; media names are numbered from 1, so word 0
            // uses targetAudio1 and targetIcon1.
            LargePlanks = new List<IGraphic>();
            _largePlankTexts = new List<IText>();
            _wordAudios = new List<IAudio>();
            Icons = new List<IGraphic>();
            for (var i = 0; i < DatasetData.WordData.Count; i++)
            {
                var graphic = InitializeGraphic("plank", null, false, true);
                graphic.HighlightSprite = InitializeGraphic("plank_hi", null, false, true);
                graphic.ZIndex = 1;
                var text = InitializeText(DatasetData.WordData[i].TargetWord, null);
                text.FontSize = FontSize;
                var audio = InitializeAudio("targetAudio" + (i + 1), AudioType.SFX, AudioRequirement.Optional, true);
                var icon = InitializeGraphic("targetIcon" + (i + 1), null, false, true);
                _largePlankTexts.Add(text);
                LargePlanks.Add(graphic);
                _wordAudios.Add(audio);
                Icons.Add(icon);
            }
        }
    }
}
