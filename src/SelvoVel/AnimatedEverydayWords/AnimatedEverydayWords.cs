/*
 * Runs a picture-vocabulary scene as a seven-state sequence. Each StateN method is called once per
 * interaction step, and press handlers, the replay button and the states themselves move between
 * states with GoToState. State 1 loads the graphics and sounds for the current data set and offers
 * the two action pictures; pressing one runs State 2, whose end offers the two describing
 * pictures, and pressing one of those runs State 3. Each first-press handler swaps itself for a
 * second-press handler, so after that introduction State 4 lets the child press the remaining
 * pictures, each press passing through State 2 or 3 and back, until every mask is disabled. State
 * 5 then shows a review panel, State 6 offers a replay through OnPlayAgainButton up to three
 * times, and State 7 closes. The states and handlers share _currentIcon, _clickedItemIndex, the
 * z-index fields and the flags _atState4 and _animPlaying, which AudioManager_AudioStopped also
 * reads.
 */
using System.Linq;
using QuaviTix;
using QuaviTix.Effects;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.Static;
using QuaviTix.Support;


namespace SelvoVel.AnimatedEverydayWords
{
    /// <summary>
    /// Each StateN method below is tagged with the number that GoToState uses to reach it. A call
    /// runs only the case for the current StateManager.Interaction, and the default case calls
    /// RepeatInteraction once the numbered steps are used up. A step that passes audio, an
    /// animation or a delay to StateManager.WaitFor holds the next step until that finishes.
    /// </summary>
    [ActivitySequenceName ("AnimateEverydayWords")]
    [ActivityVisibility( ReleaseLevel.Alpha, ReleaseVisibility.Public )]
    [ProductFeature (Product.Lanvania)]
    public class AnimatedEverydayWords : Activity
    {
        #region Constructors

        /// <summary>
        /// Only hands the dependencies to Activity; nothing is loaded here, because every graphic,
        /// sound and text is created inside State 1 and _SetupLocationsAndText.
        /// </summary>
        public AnimatedEverydayWords (ActivityDependencies dependencies) : base (dependencies) {}

        #endregion

        #region Constants

        /// <summary>
        /// Four pictures per scene. Indices 0 and 1 are the describing-word pictures and 2 and 3
        /// are the action-word pictures; the handlers, the audio slot layout and the review panel
        /// all rely on that split.
        /// </summary>
        private const int NUM_ICONS = 4;

        /// <summary>
        /// Six word-audio slots for four pictures, because each describing picture has two words
        /// and each action picture has one.
        /// </summary>
        private const int NUM_CKT = 6;
        /// <summary>
        /// Two describing words for each of the two describing pictures: text 0 and 1 belong to
        /// picture 0, text 2 and 3 to picture 1.
        /// </summary>
        private const int NUM_ADJ = 4;
        /// <summary>
        /// One action word each for pictures 2 and 3, so verb text i belongs to picture i + 2.
        /// </summary>
        private const int NUM_VERB = 2;

        /// <summary>
        /// Review text at 302 draws above the review images at 301, which draw above the panel at
        /// 300, so the three layers stack in that order.
        /// </summary>
        private const int TEXT_ZINDEX = 302;

        /// <summary>
        /// Also used as a mask layer: data set 5 puts picture 1's mask here, which is why State 2
        /// lifts picture 2 in that data set.
        /// </summary>
        private const int WHITE_LEFT_SIDE_ZINDEX = 201;
        /// <summary>
        /// The usual mask layer. Data sets 5 and 25 lift picture 0 to 9 and data set 6 lowers
        /// pictures 2 and 3 to 7, one step either side of this value.
        /// </summary>
        private const int MASK_ZINDEX = 8;
        private const int MWBF_WINDOW_ZINDEX = 300;
        private const int MWBF_ZINDEX = 301;

        #endregion
		
        #region Audios
        /// <summary>
        /// The instruction clips are loaded once in State 1. _instruct1 and _instruct2 open the
        /// scene, _instruct3 and _instruct5 play inside State 2, _instruct6 hands over to the
        /// describing pictures, and _instruct7 plays inside State 3.
        /// </summary>
        private IAudio _instruct1;
        private IAudio _instruct2;
        private IAudio _instruct3;
        private IAudio _instruct5;
        private IAudio _instruct6;
        private IAudio _instruct7;
        /// <summary>
        /// _instruct9a and _instruct9b are played together as the opposites instruction, only while
        /// State 3 runs during the introduction.
        /// </summary>
        private IAudio _instruct9a;
        private IAudio _instruct9b;
        private IAudio _instruct11;
        /// <summary>
        /// _instruct12a and _instruct12b are interleaved with two word slots in State 3 after the
        /// introduction, so each clip sits between the two words of a pair.
        /// </summary>
        private IAudio _instruct12a;
        private IAudio _instruct12b;
        private IAudio _instruct13;
        /// <summary>
        /// Loaded from the clip named "Instruct14.2". State 6 plays it after _instruct13, and
        /// AudioManager_AudioStarted and AudioManager_AudioStopped compare against this field to
        /// highlight and unhighlight Let's Go.
        /// </summary>
        private IAudio _instruct14;
        private IAudio _instruct15;
        /// <summary>
        /// Played once at the start of the review panel in State 5.
        /// </summary>
        private IAudio _mWBFInstruct;
        /// <summary>
        /// Word audio in the six-slot layout described in State 1: slots 0 to 3 hold the describing
        /// pairs and slots 4 and 5 the action words.
        /// </summary>
        private IAudio[] _cktAudio;
        /// <summary>
        /// Same slot layout as _cktAudio, filled only for language learners; otherwise every entry
        /// stays null.
        /// </summary>
        private IAudio[] _l1Audio;
        #endregion

        #region Private Members

        /// <summary>
        /// Built in State 1 Interaction 0 and indexed 0 to 3. Every later lookup goes through
        /// _clickedItemIndex, which the press handlers read from each mask's Vars.
        /// </summary>
        private Icon[] _icons;

        private IGraphic _background;
        private IGraphic _whiteLeftSide;
        /// <summary>
        /// The review-panel backdrop. It is parked at x = 800 and slid to 415 and back in State 5.
        /// </summary>
        private IGraphic _mWBFWindow;

        /// <summary>
        /// Holds the pressed mask's layer from the start of an animation until the end of State 2
        /// or 3 restores it, because the animation steps may move the mask onto _animZindex.
        /// </summary>
        private int _currentMaskZIndex;

        /// <summary>
        /// Per-data-set picture positions, filled by _SetupLocationsAndText. The masks and the
        /// shared animation sprite are both placed here, so an animation starts exactly over its
        /// still picture.
        /// </summary>
        private Point[] _picLoc;
        /// <summary>
        /// Per-picture registration points for the animation sprite, applied together with _picLoc
        /// each time an animation starts.
        /// </summary>
        private Point[] _animRegPoint;

        private readonly Point ORIGIN = new Point (0, 0);
        /// <summary>
        /// Base animation layer. By default the pressed mask moves to 200 and its animation to 201;
        /// in data set 5 picture 2 uses 202 and 203 while it plays.
        /// </summary>
        private int _animZindex = 200;

        /// <summary>
        /// Tint applied as the HighlightEffect of every pressable mask when its press handler is
        /// attached.
        /// </summary>
        private readonly TintEffect _highlightEffect = new TintEffect {TintColor = new Color (100, 100, 179)};

        /// <summary>
        /// _atState4 is only ever set true, at the end of the first describing-word run, and stays
        /// true through replays. _mwbfPlayed is set after the review panel, _animPlaying marks
        /// spans in which a stopping sound interrupts all audio, and _playedInstruct11 records the
        /// first blocking play of _instruct11.
        /// </summary>
        private bool _atState4, _mwbfPlayed, _animPlaying, _playedInstruct11;
        /// <summary>
        /// Counts replays: it starts at 0 and only OnPlayAgainButton raises it. State 6 compares it
        /// with 3, and at 0 it also gates the one-time attaching of press handlers.
        /// </summary>
        private int _timesThrough;
        /// <summary>
        /// Set by each press handler, together with _clickedItemIndex, just before GoToState;
        /// States 2 and 3 act on it throughout.
        /// </summary>
        private Icon _currentIcon;

        /// <summary>
        /// The pressed picture's index, 0 to 3, read from the mask's Vars["iconNumber"]. It picks
        /// the position, registration point, audio slots and data-set layering cases.
        /// </summary>
        private int _clickedItemIndex;

        /// <summary>
        /// Created in _SetupLocationsAndText and only shown and positioned in the review panel;
        /// indices 0 and 1 sit under picture 0 and 2 and 3 under picture 1.
        /// </summary>
        private readonly IText[] _adjectiveText = new IText[NUM_ADJ];
        private readonly IText[] _verbText = new IText[NUM_VERB];
        /// <summary>
        /// The follow-up audio built in State 3 Interaction 10 and played in Interaction 11; it is
        /// left null when no follow-up applies.
        /// </summary>
        private AudioSequence _oppositePlay;

        /// <summary>
        /// Review-panel cursor: reset to 0 in State 5 Interaction 0 and advanced in Interaction 5
        /// until it reaches 4.
        /// </summary>
        private int _count;
        #endregion

        #region Protected Members
        /// <summary>
        /// Read-only views for subclasses. The array properties return the live arrays, so changes
        /// made through them affect this activity.
        /// </summary>
        protected int test_timesThrough { get { return _timesThrough; } }
        protected Point[] _PicLoc { get { return _picLoc; } }
        protected Icon[] _Icons { get { return _icons; } }
        #endregion

        #region States
        /// <summary>
        /// Loads and lays out the scene, plays the opening instructions and then waits with only
        /// action pictures 2 and 3 enabled. A press on either leaves this state through
        /// HandleFirstPressActionWord.
        /// </summary>
        [State (1)]
        public void State1 ()
        {
            switch (StateManager.Interaction)
            {
                #region Interaction 0

                // The loading step. OnPlayAgainButton goes straight to State 4, so a replay does
                // not pass through here again.
                case 0:
                    //____INITIALIZE____

                    _background = InitializeGraphic ("background");
                    // Input stays off through the layout and opening instructions until
                    // Interaction 4 turns it back on.
                    DisableUserInput (true);

                    _icons = new Icon[NUM_ICONS];
                    for (int i = 0; i < NUM_ICONS; i++)
                    {
                        // The mask is the pressable still picture. Press handlers, flashing,
                        // enabling and the per-data-set layering all act on it, not on the
                        // animation.
                        IGraphic mask = InitializeGraphic (string.Format ("mask{0}", i + 1), null, true);
                        IGraphic mwbf = InitializeGraphic (string.Format ("mwbf{0}", i + 1));
                        IAnimation anim1 = InitializeAnimation (string.Format ("anim{0}.1", i + 1));
                        // All three sounds wrap the same anim1, so Anim1, Anim2 and Anim3 share
                        // one animation and differ only in their sound; showing, placing or hiding
                        // any of them moves the same sprite.
                        AnimationWithSound ans1 = new AnimationWithSound (anim1, InitializeAudio (string.Format ("animsfx{0}.1", i + 1), AudioType.Sfx, AudioRequirement.Optional, true));
                        AnimationWithSound ans2 = new AnimationWithSound (anim1, InitializeAudio (string.Format ("animsfx{0}.2", i + 1), AudioType.Sfx, AudioRequirement.Optional, true));
                        AnimationWithSound ans3 = new AnimationWithSound (anim1, InitializeAudio (string.Format ("animsfx{0}.3", i + 1), AudioType.Sfx, AudioRequirement.Optional, true));

                        // HasBeenPlayed starts false; States 2 and 3 set it, and only
                        // OnPlayAgainButton clears it again.
                        _icons[i] = new Icon { Mask = mask, MWBF = mwbf, Anim1 = ans1, Anim2 = ans2, Anim3 = ans3 };
                    }

                    _cktAudio = new IAudio[NUM_CKT];
                    _l1Audio = new IAudio[NUM_CKT];
                    // Only these data sets have a white border graphic; _whiteLeftSide stays null
                    // for all others, so every use of it must be behind the same case list.
                    switch (DataSet)
                    {
                        case 1:
                        case 13:
                        case 17:
                        case 19:
                        case 20:
                            _whiteLeftSide = InitializeGraphic ("whiteBorder");
                            break;
                    }
                    // Loaded for every data set, unlike the white border, because State 5 always
                    // uses it.
                    _mWBFWindow = InitializeGraphic ("MWBFWindow");

                    // Six audio slots cover four pictures: slots 0 and 1 belong to describing
                    // picture 0, slots 2 and 3 to describing picture 1, slot 4 to action picture 2
                    // and slot 5 to action picture 3, matching the review panel in State 5.
                    for (int j = 0; j < NUM_CKT; j++)
                    {
                        string cktName;
                        switch (j)
                        {
                            case 0:
                                cktName = "audio1.1";
                                break;
                            case 1:
                                cktName = "audio1.2";
                                break;
                            case 2:
                                cktName = "audio2.1";
                                break;
                            case 3:
                                cktName = "audio2.2";
                                break;
                            default:
                                // Entries 4 and 5 fall through to "audio" + (j - 1), giving
                                // "audio3" and "audio4"; entries 0 to 3 are the paired names
                                // "audio1.1" to "audio2.2".
                                cktName = "audio" + (j - 1);
                                break;
                        }

                        // First-language audio is loaded only when the student's L1 and L2 differ;
                        // otherwise _l1Audio stays full of nulls and every later use of it sits
                        // behind the same IsStudentELL check.
                        if (IsStudentELL ())
                        {
                            // The first-language clip name is the slot name plus "L1", so slot 0
                            // loads "audio1.1L1" and slot 4 loads "audio3L1".
                            _l1Audio[j] = InitializeAudio (string.Format ("{0}L1", cktName), AudioType.Instruction, AudioRequirement.Optional, true);
                        }
                        // Each slot is loaded for every student; the first-language copy above is
                        // the only part that depends on IsStudentELL.
                        _cktAudio[j] = InitializeAudio (cktName, AudioType.InstructionSfx, AudioRequirement.Optional, true);
                    }

                    _instruct1 = InitializeAudio ("Instruct1", AudioType.Instruction, AudioRequirement.Optional, true);
                    _instruct2 = InitializeAudio ("Instruct2", AudioType.Instruction, AudioRequirement.Optional, true);
                    _instruct3 = InitializeAudio ("Instruct3", AudioType.Instruction, AudioRequirement.Optional, true);
                    _instruct5 = InitializeAudio ("Instruct5", AudioType.Instruction, AudioRequirement.Optional, true);
                    _instruct6 = InitializeAudio ("Instruct6", AudioType.Instruction, AudioRequirement.Optional, true);
                    _instruct7 = InitializeAudio ("Instruct7", AudioType.Instruction, AudioRequirement.Optional, true);
                    _instruct9a = InitializeAudio ("Instruct9a", AudioType.Instruction, AudioRequirement.Optional, true);
                    _instruct9b = InitializeAudio ("Instruct9b", AudioType.Instruction, AudioRequirement.Optional, true);
                    _instruct11 = InitializeAudio ("Instruct11", AudioType.Instruction, AudioRequirement.Optional, true);
                    _mWBFInstruct = InitializeAudio ("MWBFInstruct1", AudioType.Instruction, AudioRequirement.Optional, true);
                    _instruct12a = InitializeAudio ("Instruct12a", AudioType.Instruction, AudioRequirement.Optional, true);
                    _instruct12b = InitializeAudio ("Instruct12b", AudioType.Instruction, AudioRequirement.Optional, true);
                    _instruct13 = InitializeAudio ("Instruct13", AudioType.Instruction, AudioRequirement.Optional, true);
                    _instruct14 = InitializeAudio ("Instruct14.2", AudioType.Instruction, AudioRequirement.Optional, true);
                    _instruct15 = InitializeAudio ("Instruct15", AudioType.Instruction, AudioRequirement.Optional, true);

                    break;
                #endregion

                #region Interaction 1
                // Places the scene. This needs the resources created in Interaction 0, and it must
                // finish before any picture can be pressed.
                case 1:
                    //____START____

                    _background.Location = ORIGIN;
                    _background.Visible = true;

                    // Fills _picLoc, _animRegPoint and the word texts, so it must run before the
                    // loop below reads _picLoc.
                    _SetupLocationsAndText ();

                    for (int i = 0; i < NUM_ICONS; i++)
                    {
                        _icons[i].Mask.Location = _picLoc[i];

                        // Most masks sit at MASK_ZINDEX; these data sets lift or lower single
                        // pictures so they layer correctly with the scene and, in data set 5, with
                        // the white border layer.
                        switch (DataSet)
                        {
                            case 5:
                                switch (i)
                                {
                                    case 0:
                                        // One above MASK_ZINDEX, so in data sets 5 and 25 picture
                                        // 0 draws over the other masks at 8.
                                        _icons[i].Mask.ZIndex = 9;
                                        break;
                                    case 1:
                                        // Picture 1 in data set 5 sits at the white border's
                                        // layer, 201. State 2 therefore lifts picture 2's
                                        // animation in that data set to 202 and 203 so it stays
                                        // above.
                                        _icons[i].Mask.ZIndex = WHITE_LEFT_SIDE_ZINDEX;
                                        break;
                                    default:
                                        _icons[i].Mask.ZIndex = MASK_ZINDEX;
                                        break;
                                }
                                break;
                            case 6:
                                switch (i)
                                {
                                    case 2:
                                        // Pictures 2 and 3 in data set 6 sit one below the
                                        // default, at 7, and State 2 plays their animations at
                                        // that same layer.
                                        _icons[i].Mask.ZIndex = 7;
                                        break;
                                    case 3:
                                        _icons[i].Mask.ZIndex = 7;
                                        break;
                                    default:
                                        _icons[i].Mask.ZIndex = MASK_ZINDEX;
                                        break;
                                }
                                break;
                            case 25:
                                switch (i)
                                {
                                    case 0:
                                        _icons[i].Mask.ZIndex = 9;
                                        break;
                                    default:
                                        _icons[i].Mask.ZIndex = MASK_ZINDEX;
                                        break;
                                }
                                break;
                            default:
                                _icons[i].Mask.ZIndex = MASK_ZINDEX;
                                break;
                        }

                        // The masks show from here on; the review images only receive their layer
                        // here and are placed in State 5.
                        _icons[i].Mask.Visible = true;

                        _icons[i].MWBF.ZIndex = MWBF_ZINDEX;
                    }

                    switch (DataSet)
                    {
                        case 1:
                        case 13:
                        case 17:
                        case 19:
                        case 20:
                            // Only the border's position and layer are set here. The data-set list
                            // matches the one in Interaction 0, because _whiteLeftSide is null in
                            // every other data set.
                            _whiteLeftSide.Location = ORIGIN;
                            _whiteLeftSide.ZIndex = WHITE_LEFT_SIDE_ZINDEX;
                            break;
                    }

                    // Handlers are attached only on the first run; on replay they are still
                    // attached, and adding them again would fire every press twice.
                    if (_timesThrough == 0) _CreateClickableVerbArea ();

                    break;
                #endregion

                #region Interaction 2
                case 2:
                    // The scene waits for the first instruction before the second one starts in
                    // Interaction 3.
                    StateManager.WaitFor (AudioManager.Play (_instruct1, false));
                    break;
                #endregion

                #region Interaction 3
                case 3:
                    StateManager.WaitFor (AudioManager.Play (_instruct2, false));
                    // _instruct2 is registered as the last instruction right as it starts playing,
                    // while the two action pictures begin to flash.
                    AudioManager.SetLastInstruction (_instruct2);
                    // Only the action pictures 2 and 3 are offered first; the describing pictures
                    // are enabled after the first action animation in State 2.
                    HighlightableHelperMethods.StartFlashing (_icons[2].Mask);
                    HighlightableHelperMethods.StartFlashing (_icons[3].Mask);
                    break;
                #endregion

                #region Interaction 4
                case 4:
                    NavBar.EnableButton (NavBarButton.Undo, false);
                    NavBar.LegacyShow (false, false);
                    // Only the two action masks are enabled. The describing masks keep their
                    // initial state until State 2 enables them, so the first press always lands in
                    // State 2.
                    _icons[2].Mask.Enable();
                    _icons[3].Mask.Enable();
                    EnableUserInput(15000, false);
                    break;
                #endregion

                #region Default Interaction
                default:
                    // After Interaction 4 the state repeats this idle step until a press handler
                    // calls GoToState.
                    StateManager.RepeatInteraction ();
                    break;
                #endregion
            }
        }
        #endregion

        #region State 2
        /// <summary>
        /// Plays an action picture: Anim2 twice around _instruct3, then the optional first-language
        /// word, Anim3, the still picture with _instruct5, and finally Anim1 before everything is
        /// restored. The same steps serve the first press in the introduction and every later press
        /// from State 4; only Interaction 12 branches on _atState4.
        /// </summary>
        [State (2)]
        public void State2 ()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Anim1, Anim2 and Anim3 all drive one sprite, so showing Anim2 here makes the
                    // shared animation visible before Interaction 1 moves it into place.
                    _currentIcon.Anim2.Visible = true;
                    DisableUserInput (true);
                    // Cuts off any instruction still playing, such as _instruct11, which State 4
                    // plays without waiting after its first time.
                    AudioManager.InterruptAudio ();
                    // Every flashing mask is stopped, not just the pressed one, so no other
                    // picture keeps blinking during the animation.
                    foreach (var icon in _icons.Where (icon => icon.Mask.IsFlashing))
                    {
                        HighlightableHelperMethods.StopFlashing (icon.Mask);
                    }
                    // In data set 5, picture 2 raises the animation layer by 2 for this play;
                    // Interaction 12 takes the 2 back off, so the two steps must stay paired or
                    // _animZindex drifts with each play.
                    if (DataSet == 5 && _clickedItemIndex == 2)
                    {
                        // Worked example: with _animZindex at 200 this gives 202, so the mask goes
                        // to 202 and the animation to 203, both above picture 1's mask at 201 in
                        // data set 5.
                        _animZindex += 2;
                    }
                    break;
                #region Interaction 1
                case 1:
                    // Data set 12 hides every mask while any animation plays; other data sets hide
                    // only the pressed one. Interaction 12 reverses the same choice.
                    if (DataSet == 12)
                    {
                        foreach (var icon in _icons)
                        {
                            icon.Mask.Visible = false;
                        }
                    }
                    else
                    {
                        _currentIcon.Mask.Visible = false;

                    }

                    // Location and RegPoint are set on Anim2, but because the sprite is shared
                    // they also hold for Anim3 and Anim1 later in this state.
                    _currentIcon.Anim2.Location = _picLoc[_clickedItemIndex];
                    _currentIcon.Anim2.RegPoint = _animRegPoint[_clickedItemIndex];
                    _currentIcon.Anim2.Visible = true;

                    // The mask's own layer is saved here because the switch below may move the
                    // mask above the animation layer; Interaction 12 puts it back.
                    _currentMaskZIndex = _currentIcon.Mask.ZIndex;

                    switch (DataSet)
                    {
                        case 5:

                            if (_clickedItemIndex == 3)
                            {
                                // Picture 3 in data set 5 plays at the mask's own layer rather
                                // than being lifted to the animation layer.
                                _currentIcon.Anim2.ZIndex = _currentMaskZIndex;

                            }
                            else
                            {
                                // The animation sits one layer above its mask so it covers the
                                // still picture while playing.
                                _currentIcon.Anim2.ZIndex = _animZindex + 1;
                                _currentIcon.Mask.ZIndex = _animZindex;
                            }
                            break;
                        case 6:
                            // In data set 6 the animation plays at the mask's own layer and the
                            // mask is not moved, so Interaction 12 restores an unchanged value.
                            _currentIcon.Anim2.ZIndex = _currentMaskZIndex;
                            break;
                        case 15:
                            if (_clickedItemIndex == 3)
                            {
                                // Both are lowered by 3 from the mask layer so this picture plays
                                // under nearby scene art; 738 puts the mask back.
                                _currentIcon.Anim2.ZIndex = _currentMaskZIndex - 3;
                                _currentIcon.Mask.ZIndex = _currentMaskZIndex - 3;
                            }
                            else
                            {
                                _currentIcon.Anim2.ZIndex = _animZindex + 1;
                                _currentIcon.Mask.ZIndex = _animZindex;
                            }
                            break;
                        default:
                            // Default case, worked example: the mask moves from 8 to 200 and the
                            // animation to 201, well above every other mask at 7 to 9.
                            _currentIcon.Anim2.ZIndex = _animZindex + 1;
                            _currentIcon.Mask.ZIndex = _animZindex;
                            break;
                    }

                    // Set before playing so that, while the animation and its sound run,
                    // AudioManager_AudioStopped interrupts any audio that stops.
                    _animPlaying = true;
                    // The animation and its sound effect are both passed to WaitFor, so the next
                    // step waits for both.
                    StateManager.WaitFor (_currentIcon.Anim2.PlayAnimation ());
                    StateManager.WaitFor (AudioManager.Play (_currentIcon.Anim2.Sfx, false));
                    break;
                #endregion

                #region Interaction 2
                case 2:
                    StateManager.WaitFor (Delay (1000, true));
                    break;
                #endregion

                #region Interaction 3
                case 3:
                    // Cleared first so that _instruct3 finishing does not trigger the interrupt in
                    // AudioManager_AudioStopped.
                    _animPlaying = false;
                    StateManager.WaitFor (AudioManager.Play (_instruct3, false));
                    break;
                #endregion

                #region Interaction 4
                case 4:
                    _animPlaying = true;
                    // The same Anim2 clip and sound as Interaction 1; PlayAnimation rewinds the
                    // sprite before playing it again.
                    StateManager.WaitFor (_currentIcon.Anim2.PlayAnimation ());
                    StateManager.WaitFor (AudioManager.Play (_currentIcon.Anim2.Sfx, false));
                    break;
                #endregion

                #region Interaction 5
                case 5:
                    StateManager.WaitFor (Delay (1000, true));
                    if (IsStudentELL ())
                    {
                        // For action pictures 2 and 3 this reads slots 4 and 5, the same slots the
                        // review panel reads for those pictures.
                        StateManager.WaitFor (AudioManager.Play (_l1Audio[_clickedItemIndex + 2], false));
                    }
                    break;
                #endregion

                #region Interaction 6
                case 6:
                    _animPlaying = false;
                    // Anim3 reuses the sprite with its own sound effect. _animPlaying was set
                    // false just before this play, so the interrupt in AudioManager_AudioStopped
                    // does not apply to it.
                    StateManager.WaitFor (_currentIcon.Anim3.PlayAnimation ());
                    StateManager.WaitFor (AudioManager.Play (_currentIcon.Anim3.Sfx, false));
                    break;
                #endregion

                #region Interaction 7
                case 7:
                    // Turns the interrupt back on with no other action; Interaction 8 turns it off
                    // again after the pause begins.
                    _animPlaying = true;

                    break;
                #endregion

                #region Interaction 8
                case 8:
                    // The still mask replaces the animation while _instruct5 plays, and
                    // Interaction 10 swaps them back.
                    _currentIcon.Anim2.Visible = false;
                    _currentIcon.Mask.Visible = true;

                    _animPlaying = false;
                    // A 1.25 second pause before _instruct5.
                    StateManager.WaitFor (Delay (1250, true));
                    break;
                #endregion

                #region Interaction 9
                case 9:
                    StateManager.WaitFor (AudioManager.Play (_instruct5, false));
                    break;
                #endregion

                #region Interaction 10
                case 10:
                    _currentIcon.Mask.Visible = false;
                    _animPlaying = true;
                    // The shared sprite keeps the location, registration point and layer set in
                    // Interaction 1, so Anim1 plays in the same spot.
                    _currentIcon.Anim1.Visible = true;

                    StateManager.WaitFor (_currentIcon.Anim1.PlayAnimation ());
                    StateManager.WaitFor (AudioManager.Play (_currentIcon.Anim1.Sfx, false));
                    break;
                #endregion

                #region Interaction 11
                case 11:
                    StateManager.WaitFor (Delay (1000, true));
                    break;
                #endregion

                #region Interaction 12
                case 12:
                    if (DataSet == 12)
                    {
                        foreach (var icon in _icons)
                        {
                            icon.Mask.Visible = true;
                        }
                    }
                    else
                    {
                        _currentIcon.Mask.Visible = true;

                    }
                    // Puts back the layer saved in Interaction 1, undoing the move to _animZindex
                    // or the data-set cases.
                    _currentIcon.Mask.ZIndex = _currentMaskZIndex;
                    // Disabling the mask stops it from being pressed again, and
                    // EnableRemainingIcons and AllIconsDisabled both read this enabled flag.
                    _currentIcon.Mask.Disable ();
                    _currentIcon.HasBeenPlayed = true;
                    _animPlaying = false;
                    _currentIcon.Anim1.Visible = false;


                    // After the introduction, every press comes back here and returns to State 4,
                    // which moves on to State 5 once all four pictures are disabled.
                    if (_atState4)
                    {
                        // Runs only after the introduction. The pressed picture is now disabled
                        // and played, so EnableRemainingIcons keeps it disabled and re-flashes the
                        // others that are still open.
                        EnableRemainingIcons ();
                        StateManager.GoToState (4);
                    }
                    else
                    {
                        // Introduction path: the pressed action picture stays visible while the
                        // child moves on to the describing pictures.
                        _currentIcon.Mask.Visible = true;
                        EnableUserInput (15000,false);
                        // Same reason as in State 1: on replay the describing-word handlers are
                        // already attached.
                        if (_timesThrough == 0)
                        {
                            _CreateClickableAdjArea ();
                        }
                        // Moving to the describing pictures, the action pictures are disabled so
                        // the child must try a describing word next.
                        _icons[2].Disable ();
                        _icons[3].Disable ();
                        _icons[0].Enable ();
                        _icons[1].Enable ();
                        HighlightableHelperMethods.StartFlashing (_icons[0].Mask);
                        HighlightableHelperMethods.StartFlashing (_icons[1].Mask);
                        // Waits for _instruct6 before the describing pictures accept a press.
                        StateManager.WaitFor (AudioManager.PlayInstruction (_instruct6, false));

                    }
                    // Undoes the +2 from Interaction 0 only after the mask layer has been restored
                    // from _currentMaskZIndex, so the next play starts again from 200.
                    if (DataSet == 5 && _clickedItemIndex == 2)
                    {
                        _animZindex -= 2;
                    }
                    break;
                #endregion

                #region Default Interaction
                default:
                    StateManager.RepeatInteraction ();
                    break;
                #endregion
            }
        }
        #endregion

        #region State 3
        /// <summary>
        /// Plays a describing picture: Anim2 twice around _instruct7, then the optional
        /// first-language word pair, Anim3 and Anim1, and then either the opposites instruction or
        /// the word-pair sentence. At the end of the introduction it switches every picture to its
        /// second-press handler and moves on to State 4.
        /// </summary>
        [State (3)]
        public void State3 ()
        {
            switch (StateManager.Interaction)
            {
                #region Interaction 0
                // Same preparation as State 2 Interaction 0, without the data set 5 layer shift;
                // Interaction 1 shows Anim2 itself.
                case 0:
                    DisableUserInput (true);
                    AudioManager.InterruptAudio ();
                    foreach (var icon in _icons.Where (icon => icon.Mask.IsFlashing))
                    {
                        HighlightableHelperMethods.StopFlashing (icon.Mask);
                    }
                    break;
                #endregion

                #region Interaction 1
                case 1:
                    if (DataSet == 12)
                    {
                        foreach (var icon in _icons)
                        {
                            icon.Mask.Visible = false;
                        }
                    }
                    else
                    {
                        _currentIcon.Mask.Visible = false;
                    }

                    _currentIcon.Anim2.Location = _picLoc[_clickedItemIndex];
                    _currentIcon.Anim2.RegPoint = _animRegPoint[_clickedItemIndex];
                    _currentIcon.Anim2.Visible = true;

                    // Saved for Interaction 12, which restores it before the mask becomes
                    // pressable again.
                    _currentMaskZIndex = _currentIcon.Mask.ZIndex;

                    switch (DataSet)
                    {
                        case 6:
                            _currentIcon.Anim2.ZIndex = _currentMaskZIndex;
                            break;
                        case 15:
                            switch (_clickedItemIndex)
                            {
                                // In data set 15 picture 0 plays at its mask's layer and the mask
                                // is left where it is.
                                case 0:
                                    _currentIcon.Anim2.ZIndex = _currentMaskZIndex;
                                    break;
                                case 3:
                                    _currentIcon.Anim2.ZIndex = _currentMaskZIndex - 3;
                                    _currentIcon.Mask.ZIndex = _currentMaskZIndex - 3;
                                    break;
                                default:
                                    _currentIcon.Anim2.ZIndex = _animZindex + 1;
                                    _currentIcon.Mask.ZIndex = _animZindex;
                                    break;
                            }
                            break;
                        case 21:
                            // Data set 21 plays the animation three layers below its mask, and the
                            // mask is not moved; Interaction 12 may then raise the mask for
                            // picture 1.
                            _currentIcon.Anim2.ZIndex = _currentMaskZIndex - 3;
                            break;
                        default:
                            // Default: the mask goes to 200 and the animation to 201, as in State
                            // 2.
                            _currentIcon.Anim2.ZIndex = _animZindex + 1;
                            _currentIcon.Mask.ZIndex = _animZindex;
                            break;
                    }

                    // Turns on the interrupt in AudioManager_AudioStopped for the duration of this
                    // animation and its sound.
                    _animPlaying = true;
                    StateManager.WaitFor (_currentIcon.Anim2.PlayAnimation ());
                    StateManager.WaitFor (AudioManager.Play (_currentIcon.Anim2.Sfx, false));
                    break;
                #endregion

                #region Interaction 2
                case 2:
                    StateManager.WaitFor (Delay (1000, true));

                    break;
                #endregion

                #region Interaction 3
                case 3:
                    _animPlaying = false;
                    // _animPlaying is already false, so _instruct7 ending does not cut off other
                    // audio.
                    StateManager.WaitFor (AudioManager.Play (_instruct7, false));
                    break;
                #endregion

                #region Interaction 4
                case 4:
                    _animPlaying = true;

                    StateManager.WaitFor (_currentIcon.Anim2.PlayAnimation ());
                    StateManager.WaitFor (AudioManager.Play (_currentIcon.Anim2.Sfx, false));
                    break;
                #endregion

                #region Interaction 5
                case 5:
                    StateManager.WaitFor (Delay (1000, true));
                    // Cleared after the pause is queued, so the first-language pair below plays
                    // without triggering the interrupt.
                    _animPlaying = false;
                    if (IsStudentELL ())
                    {
                        // Describing picture 0 plays slots 0 and 1, and picture 1 plays slots 2
                        // and 3, so index 1 needs an offset of +1 to skip picture 0's pair.
                        if (_clickedItemIndex == 0)
                        {
                            // Worked example: picture 0 plays slots 0 and 1, and picture 1 takes
                            // the else branch below and plays slots 2 and 3.
                            StateManager.WaitFor (AudioManager.Play (new AudioSequence (_l1Audio[_clickedItemIndex], _l1Audio[_clickedItemIndex + 1]), false));
                        }
                        else
                        {
                            StateManager.WaitFor (AudioManager.Play (new AudioSequence (_l1Audio[_clickedItemIndex + 1], _l1Audio[_clickedItemIndex + 2]), false));
                        }

                    }

                    break;
                #endregion

                #region Interaction 6
                case 6:
                    // Anim3 plays with the interrupt turned on, unlike the same step in State 2.
                    _animPlaying = true;
                    StateManager.WaitFor (_currentIcon.Anim3.PlayAnimation ());
                    StateManager.WaitFor (AudioManager.Play (_currentIcon.Anim3.Sfx, false));
                    break;
                #endregion

                #region Interaction 7
                case 7:
                    StateManager.WaitFor (Delay (1250, true));
                    break;
                #endregion

                #region Interaction 8
                case 8:
                    // Anim1 reuses the shared sprite, which still sits where Interaction 1 placed
                    // it.
                    _animPlaying = false;
                    _currentIcon.Anim1.Visible = true;
                    _animPlaying = true;
                    StateManager.WaitFor (_currentIcon.Anim1.PlayAnimation ());
                    StateManager.WaitFor (AudioManager.Play (_currentIcon.Anim1.Sfx, false));
                    break;
                #endregion

                #region Interaction 9
                case 9:
                    StateManager.WaitFor (Delay (1000, true));

                    break;
                #endregion

                #region Interaction 10
                // Undoes the mask hiding from Interaction 1, using the same data-set 12 choice.
                case 10:
                    if (DataSet == 12)
                    {
                        foreach (var icon in _icons)
                        {
                            icon.Mask.Visible = true;
                        }
                    }
                    else
                    {
                        _currentIcon.Mask.Visible = true;
                    }
                    _animPlaying = false;
                    // Cleared on every pass so a sequence built for an earlier picture is never
                    // replayed when this picture has no opposites audio.
                    _oppositePlay = null;
                    _currentIcon.Anim1.Visible = false;
                    // In the data sets listed in AreOpposites, describing picture 0 gets no
                    // follow-up audio; every other case queues either the opposites instruction or
                    // the word-pair sentence for Interaction 11.
                    if (AreOpposites (_clickedItemIndex))
                    {
                        if (!_atState4)
                        {
                            // During the introduction the opposites instruction plays instead of
                            // the word-pair sentence, whichever describing picture was pressed.
                            _oppositePlay = InitializeAudioSequence (_instruct9a, _instruct9b);
                        }
                        else
                        {
                            // Same slot layout as the first-language audio: picture 0 reads slots
                            // 0 and 1, picture 1 reads slots 2 and 3 (index 1 becomes 2 and 3).
                            int cktIndex, instructionIndex = 0;

                            if (_clickedItemIndex == 1)
                            {
                                cktIndex = _clickedItemIndex + 1;
                            }
                            else
                            {
                                cktIndex = _clickedItemIndex;
                            }

                            if (_clickedItemIndex == 1)
                            {
                                instructionIndex = _clickedItemIndex + 2;
                            }
                            else
                            {
                                instructionIndex = _clickedItemIndex + 1;
                            }


                            // Plays first word, _instruct12a, second word, _instruct12b. For
                            // picture 0 that is slot 0, 12a, slot 1, 12b; for picture 1 it is slot
                            // 2, 12a, slot 3, 12b.
                            _oppositePlay = InitializeAudioSequence (_cktAudio[cktIndex], _instruct12a, _cktAudio[instructionIndex], _instruct12b);
                        }
                    }
                    break;
                #endregion

                #region Interaction 11
                case 11:
                    // Null when AreOpposites is false, so in those data sets picture 0 moves
                    // straight on to Interaction 12.
                    if (_oppositePlay != null)
                    {
                        StateManager.WaitFor (AudioManager.Play (_oppositePlay, false));
                    }
                    break;
                #endregion

                #region Interaction 12
                case 12:
                    // Restores the saved layer before either branch below, so the mask is back in
                    // place whether or not the introduction continues.
                    _currentIcon.Mask.ZIndex = _currentMaskZIndex;
                    _currentIcon.HasBeenPlayed = true;
                    DisableUserInput (true);
                    if (_atState4)
                    {
                        _currentIcon.Mask.Visible = true;
                        // Disabled so the picture counts toward AllIconsDisabled in State 4.
                        _currentIcon.Mask.Disable ();

                        EnableRemainingIcons ();
                        StateManager.GoToState (4);

                        // The mask's layer is raised after GoToState is called, so it stays above
                        // the animation layer only for this data set and picture.
                        if (DataSet == 21 && _clickedItemIndex == 1)
                        {
                            // Worked example: with _animZindex at 200 the mask ends at 201, above
                            // its original layer.
                            _currentIcon.Mask.ZIndex = _animZindex + 1;
                        }
                    }
                    else
                    {
                        _currentIcon.Mask.Visible = true;
                        // After the introduction the Undo button is disabled and the NavBar hidden
                        // until State 4 shows it again.
                        NavBar.DisableButton ( NavBarButton.Undo, true );
                        NavBar.LegacyHide(false);
                        // Worked example: if the child pressed picture 3 and then picture 0,
                        // pictures 0 and 3 are disabled and pictures 1 and 2 are enabled and
                        // flash.
                        foreach (var icon in _icons)
                        {
                            if (icon.HasBeenPlayed)
                            {
                                icon.Disable ();
                            }
                            else
                            {
                                icon.Enable ();
                                HighlightableHelperMethods.StartFlashing (icon.Mask);
                            }
                        }
                        // Set before the handler swap and GoToState, so every later run of States
                        // 2 and 3 takes the State 4 branch of Interaction 12.
                        _atState4 = true;
                        // Moves all four pictures onto their second-press handlers. The
                        // first-press handler already swapped the picture that was pressed, so
                        // removing it there is a no-op and adding the second-press handler matches
                        // the swaps done for the other pictures.
                        _icons[2].Mask.Pressed -= HandleFirstPressActionWord;
                        _icons[3].Mask.Pressed -= HandleFirstPressActionWord;
                        _icons[0].Mask.Pressed -= HandleFirstPressDescribingWord;
                        _icons[1].Mask.Pressed -= HandleFirstPressDescribingWord;

                        _icons[2].Mask.Pressed += HandleSecondPressActionWord;
                        _icons[3].Mask.Pressed += HandleSecondPressActionWord;
                        _icons[0].Mask.Pressed += HandleSecondPressDescribingWord;
                        _icons[1].Mask.Pressed += HandleSecondPressDescribingWord;
                        // Enters State 4 at Interaction 0, which moves on to State 5 at once if
                        // all four masks were already disabled.
                        StateManager.GoToState (4);
                    }
                    break;
                #endregion

                #region Default Interaction
                default:
                    StateManager.RepeatInteraction ();
                    break;
                #endregion
            }
        }
        #endregion

        #region State 4
        /// <summary>
        /// The hub between presses after the introduction: it either ends the round or replays
        /// _instruct11 and waits for the next press, which runs State 2 or 3 and then comes back
        /// here.
        /// </summary>
        [State (4)]
        public void State4 ()
        {
            switch (StateManager.Interaction)
            {
                #region Interaction 0
                case 0:
                    // State 4 ends once all four pictures are disabled; AllIconsDisabled checks
                    // the masks' enabled flags, not HasBeenPlayed.
                    if (AllIconsDisabled ())
                    {
                        // With all four masks disabled, the round moves on to the review panel.
                        StateManager.GoToState (5);
                    }
                    break;
                #endregion

                #region Interaction 1
                case 1:
                    // Only the first time does the flow wait for the instruction to finish; after
                    // that it plays without blocking so input is enabled at once.
                    if (!_playedInstruct11)
                    {
                        // The first time the instruction blocks, so input is enabled only after it
                        // ends.
                        StateManager.WaitFor (AudioManager.Play (_instruct11, false));
                        _playedInstruct11 = true;
                    }
                    else
                    {
                        // Later plays are not awaited; the next press can interrupt them, because
                        // States 2 and 3 call InterruptAudio first.
                        AudioManager.Play (_instruct11, false);
                    }
                    AudioManager.SetLastInstruction (_instruct11);
                    // The NavBar is shown again here after State 3 hid it during the handler swap.
                    NavBar.EnableButton ( NavBarButton.Undo, false);
                    NavBar.LegacyShow(false, false);
                    EnableUserInput(15000, false);
                    break;
                #endregion

                #region Default Interaction
                default:
                    StateManager.RepeatInteraction ();
                    break;
                #endregion
            }
        }
        #endregion

        #region State 5
        /// <summary>
        /// Shows the review panel once: _mWBFInstruct plays, the panel slides in, each picture
        /// appears with its words while its word audio plays, and the panel slides out before State
        /// 6.
        /// </summary>
        [State (5)]
        public void State5 ()
        {
            switch (StateManager.Interaction)
            {
                #region Interaction 0
                case 0:
                    // The review panel plays once; on later runs State 5 only disables the NavBar
                    // buttons and moves on to State 6.
                    if (_mwbfPlayed)
                    {
                        NavBar.DisableButton (NavBarButton.LetsGo, true);
                        NavBar.DisableButton (NavBarButton.Undo, true);
                        NavBar.DisableButton (NavBarButton.Redo, true);
                        StateManager.GoToState (6);
                    }
                    else
                    {
                        DisableUserInput ( true );
                        // Restarts the cursor at picture 0 for the loop through Interactions 3 to
                        // 5.
                        _count = 0;
                        NavBar.DisableButton (NavBarButton.LetsGo, true);
                        NavBar.DisableButton (NavBarButton.Undo, true);
                        NavBar.DisableButton (NavBarButton.Redo, true);
                        NavBar.LegacyHide(false);
                    }
                    break;
                #endregion

                #region Interaction 1
                case 1:
                    StateManager.WaitFor (AudioManager.Play (_mWBFInstruct,false));
                    break;
                #endregion

                #region Interaction 2
                case 2:

                    // The panel sits at 300, below the review images at 301 and the text at 302.
                    _mWBFWindow.ZIndex = MWBF_WINDOW_ZINDEX;
                    // Slides in from x = 800 to x = 415 over 750 ms; Interaction 6 slides it back
                    // out to 800.
                    _mWBFWindow.Location = new Point (800, 0);
                    StateManager.WaitFor (_mWBFWindow.AccelerateTo (new Point (415, 0), 750, 0));
                    break;
                #endregion

                #region Interaction 3
                case 3:

                    // The RegPoint is set to the centre of the picture, so the Location values
                    // below mark the picture's centre; the text then uses the same X so it sits
                    // centred under it.
                    _icons[_count].MWBF.Resize (105, 115, true, true, false);
                    // Worked example: if the resized image is 105 wide and 115 high, the
                    // registration point is about half of each.
                    _icons[_count].MWBF.RegPoint = new Point (_icons[_count].MWBF.Width / 2, _icons[_count].MWBF.Height / 2);
                    AudioSequence cktRead = null;

                    switch (_count)
                    {
                        case 0:
                            // The four review images form a two-by-two grid: columns at x 546 and
                            // 708, 162 apart, and rows at y 172 and 386, 214 apart.
                            _icons[_count].MWBF.Location = new Point (546, 172);

                            _adjectiveText[0].ZIndex = TEXT_ZINDEX;
                            _adjectiveText[0].RegPoint = new Point (_adjectiveText[0].Width / 2, _adjectiveText[0].Height / 2);
                            // The text takes the image's X, so with a centred registration point
                            // the word sits centred under the picture; the second word goes 26
                            // pixels lower, at 283.
                            _adjectiveText[0].Location = new Point (_icons[_count].MWBF.X, 257);

                            _adjectiveText[1].ZIndex = TEXT_ZINDEX;
                            _adjectiveText[1].RegPoint = new Point (_adjectiveText[1].Width / 2, _adjectiveText[1].Height / 2);
                            _adjectiveText[1].Location = new Point (_icons[_count].MWBF.X, 283);

                            // The two describing words for picture 0 play in the same order as the
                            // text lines above.
                            cktRead = InitializeAudioSequence (_cktAudio[0], _cktAudio[1]);
                            break;
                        case 1:
                            _icons[_count].MWBF.Location = new Point (708, 172);

                            _adjectiveText[2].ZIndex = TEXT_ZINDEX;
                            _adjectiveText[2].RegPoint = new Point (_adjectiveText[2].Width / 2, _adjectiveText[2].Height / 2);
                            _adjectiveText[2].Location = new Point (_icons[_count].MWBF.X, 257);

                            _adjectiveText[3].ZIndex = TEXT_ZINDEX;
                            _adjectiveText[3].RegPoint = new Point (_adjectiveText[3].Width / 2, _adjectiveText[3].Height / 2);
                            _adjectiveText[3].Location = new Point (_icons[_count].MWBF.X, 283);

                            cktRead = InitializeAudioSequence (_cktAudio[2], _cktAudio[3]);
                            break;
                        case 2:
                            _icons[_count].MWBF.Location = new Point (546, 386);

                            _verbText[0].ZIndex = TEXT_ZINDEX;
                            _verbText[0].RegPoint = new Point (_verbText[0].Width / 2, _verbText[0].Height / 2);
                            // Action words sit at y 472, below the lower row, with one word per
                            // picture.
                            _verbText[0].Location = new Point (_icons[_count].MWBF.X, 472);

                            // A single slot, because each action picture has one word.
                            cktRead = InitializeAudioSequence (_cktAudio[4]);

                            break;
                        case 3:
                            _icons[_count].MWBF.Location = new Point (708, 386);

                            _verbText[1].ZIndex = TEXT_ZINDEX;
                            _verbText[1].RegPoint = new Point (_verbText[1].Width / 2, _verbText[1].Height / 2);
                            _verbText[1].Location = new Point (_icons[_count].MWBF.X, 472);

                            cktRead = InitializeAudioSequence (_cktAudio[5]);
                            break;
                    }

                    // cktRead stays null only for a _count outside 0 to 3, which Interaction 5
                    // does not allow.
                    if (cktRead != null)
                    {
                        StateManager.WaitFor (AudioManager.Play (cktRead, false));
                    }
                    break;
                #endregion

                #region Interaction 4
                case 4:
                    StateManager.WaitFor (Delay (1000, true));
                    break;
                #endregion

                #region Interaction 5
                case 5:
                    // Pre-increments _count, so the panel loops through Interaction 3 for pictures
                    // 0 to 3 and moves on to 6 once _count reaches 4.
                    StateManager.GoToInteraction ((++_count < 4) ? 3 : 6);
                    break;
                #endregion

                #region Interaction 6
                case 6:
                    // Hides the review images and words before the panel slides out.
                    for (int i = 0; i < NUM_ICONS; i++)
                    {
                        _icons[i].MWBF.Visible = false;
                    }
                    for (int i = 0; i < NUM_ADJ; i++)
                    {
                        _adjectiveText[i].Visible = false;
                    }
                    for (int i = 0; i < NUM_VERB; i++)
                    {
                        _verbText[i].Visible = false;
                    }
                    // Input is enabled before waiting for the slide-out.
                    EnableUserInput(15000,false);
                    StateManager.WaitFor (_mWBFWindow.AccelerateTo (new Point (800, 0), 750, 0));
                    // Set once the slide-out has started, so a later pass through State 5 skips
                    // the panel.
                    _mwbfPlayed = true;
                    break;
                #endregion

                #region Interaction 7
                case 7:
                    // Reached only after the slide-out finishes.
                    StateManager.GoToState (6);
                    break;
                #endregion

                #region Default Interaction
                default:
                    StateManager.RepeatInteraction ();
                    break;
                #endregion
            }
        }
        #endregion

        #region State 6
        /// <summary>
        /// Offers a replay with Redo highlighted during _instruct13 and Let's Go during
        /// _instruct14, unless three replays have already been used.
        /// </summary>
        [State (6)]
        public void State6 ()
        {
            switch (StateManager.Interaction)
            {
                #region Interaction 0
                case 0:
                    // After three replays (_timesThrough of 3 or more) the replay offer is skipped
                    // and State 7 runs instead.
                    if (!(_timesThrough < 3))
                    {
                        StateManager.GoToState (7);
                    }
                    break;
                #endregion

                #region Interaction 1
                case 1:
                    // All three buttons are enabled for the offer; OnPlayAgainButton disables
                    // Let's Go and Redo again when a replay starts.
                    NavBar.EnableButton (NavBarButton.LetsGo, false);
                    NavBar.EnableButton (NavBarButton.Undo, false);
                    NavBar.EnableButton (NavBarButton.Redo, false);
                    NavBar.LegacyShow(false, false);
                    break;
                #endregion

                #region Interaction 2
                case 2:
                    // Both clips play as one sequence, and AudioManager_AudioStarted highlights
                    // the matching button as each one begins.
                    StateManager.WaitFor (AudioManager.PlayInstruction (InitializeAudioSequence (_instruct13, _instruct14), false));
                    break;
                #endregion

                #region Interaction 3
                case 3:
                    // The state then idles on RepeatInteraction until a NavBar action leaves it.
                    EnableUserInput(15000, false);
                    break;
                #endregion

                #region Default Interaction
                default:
                    StateManager.RepeatInteraction ();
                    break;
                #endregion
            }
        }
        #endregion

        #region State 7
        /// <summary>
        /// The closing state once replays are used up: Redo is disabled and the last instruction
        /// highlights Let's Go.
        /// </summary>
        [State (7)]
        public void State7 ()
        {
            switch (StateManager.Interaction)
            {
                #region Interaction 0
                case 0:
                    // Disabling Redo removes the replay option that State 6 offered.
                    NavBar.DisableButton (NavBarButton.Redo, true);
                    NavBar.EnableButton (NavBarButton.Undo, false);
                    NavBar.EnableButton (NavBarButton.LetsGo, false);
                    NavBar.LegacyShow ( false , false );
                    break;
                #endregion

                #region Interaction 1
                case 1:
                    // Input is enabled only after _instruct15 finishes.
                    StateManager.WaitFor (AudioManager.PlayInstruction (_instruct15, false));
                    EnableUserInput (15000, false);
                    break;
                #endregion

                #region Default Interaction
                default:
                    StateManager.RepeatInteraction ();
                    break;
                #endregion
            }
        }
        #endregion

        #region Audio Driven Events

        /// <summary>
        /// The else-if chain means a button is unhighlighted only when no animation is playing, so
        /// an instruction ending mid-animation leaves its highlight in place.
        /// </summary>
        public override void AudioManager_AudioStopped (object sender, AudioEventArgs e)
        {
            // While an animation is playing, any audio that stops also interrupts the rest, so
            // instruction audio cannot run on after an animation ends.
            if (_animPlaying)
                AudioManager.InterruptAudio ();
            else if (e.Audio == _instruct15)
                NavBar.Unhighlight (NavBarButton.LetsGo);
            else if (e.Audio == _instruct14)
                NavBar.Unhighlight (NavBarButton.LetsGo);
            else if (e.Audio == _instruct13)
                NavBar.Unhighlight (NavBarButton.Redo);

            // Called after the local handling on every path, so Activity's own response to a
            // stopped sound always runs.
            base.AudioManager_AudioStopped (sender, e);
        }

        /// <summary>
        /// Let's Go or Redo is highlighted while the audio that mentions it plays and unhighlighted by
        /// the matching branch in AudioManager_AudioStopped; the two lists must stay paired.
        /// </summary>
        public override void AudioManager_AudioStarted (object sender, AudioEventArgs e)
        {
            // Each branch is matched by the same branch in AudioManager_AudioStopped.
            if (e.Audio == _instruct15)
                NavBar.Highlight (NavBarButton.LetsGo);
            else if (e.Audio == _instruct14)
                NavBar.Highlight (NavBarButton.LetsGo);
            else if (e.Audio == _instruct13)
                NavBar.Highlight (NavBarButton.Redo);

            // Called on every path, after any highlight change.
            base.AudioManager_AudioStarted (sender, e);
        }
        #endregion

        #region Helper Methods

        /// <summary>
        /// Makes action pictures 2 and 3 pressable: each gets the tint, its index in Vars and the
        /// first-press action handler. Run once, from State 1 Interaction 1.
        /// </summary>
        private void _CreateClickableVerbArea ()
        {
            for (int i = 2; i < NUM_ICONS; i++)
            {
                _icons[i].Mask.HighlightEffect = _highlightEffect;
                // Stored as a boxed int, which the handlers unbox with an (int) cast to find the
                // picture.
                _icons[i].Mask.Vars["iconNumber"] = i;

                _icons[i].Mask.Pressed += HandleFirstPressActionWord;
            }
        }

        /// <summary>
        /// Same setup for describing pictures 0 and 1, run from State 2 Interaction 12 during the
        /// introduction.
        /// </summary>
        private void _CreateClickableAdjArea()
        {
            for (int i = 0; i < 2; i++)
            {
                _icons[i].Mask.HighlightEffect = _highlightEffect;
                _icons[i].Mask.Vars["iconNumber"] = i;

                _icons[i].Mask.Pressed += HandleFirstPressDescribingWord;
            }
        }

        /// <summary>
        /// Handles the first press on an action picture. It records the picture and starts State 2
        /// at Interaction 0.
        /// </summary>
        private void HandleFirstPressActionWord(object sender, PressEventArgs args)
        {
            // A sender that is not an ISprite is ignored, so nothing changes for it.
            ISprite clickedIcon = sender as ISprite;

            if (clickedIcon == null)
                return;

            // Swapping handlers before changing state makes sure a second press on the same
            // picture uses the second-press path and cannot start the introduction again.
            clickedIcon.Pressed -= HandleFirstPressActionWord;
            clickedIcon.Pressed += HandleSecondPressActionWord;

            // Vars["iconNumber"] is set in _CreateClickableVerbArea and _CreateClickableAdjArea;
            // the cast assumes one of those methods has run for this sprite.
            _clickedItemIndex = (int)clickedIcon.Vars["iconNumber"];
            // _currentIcon and _clickedItemIndex are both set before the state change, because
            // State 2 reads them from its first step.
            _currentIcon = _icons[_clickedItemIndex];

            StateManager.GoToState(2);
        }

        /// <summary>
        /// Handles the first press on a describing picture the same way, then starts State 3.
        /// </summary>
        private void HandleFirstPressDescribingWord(object sender, PressEventArgs args)
        {
            ISprite clickedIcon = sender as ISprite;

            if (clickedIcon == null)
                return;

            // Once swapped, a second press on this picture disables it at once and replays it.
            clickedIcon.Pressed -= HandleFirstPressDescribingWord;
            clickedIcon.Pressed += HandleSecondPressDescribingWord;

            _clickedItemIndex = (int)clickedIcon.Vars["iconNumber"];
            _currentIcon = _icons[_clickedItemIndex];

            // State 3 runs from Interaction 0, reading the picture just stored.
            StateManager.GoToState(3);
        }

        /// <summary>
        /// Handles presses on action pictures after the introduction and during replays; it differs
        /// from the first-press handler only in disabling the picture instead of swapping handlers.
        /// </summary>
        private void HandleSecondPressActionWord(object sender, PressEventArgs args)
        {
            ISprite clickedIcon = sender as ISprite;

            if (clickedIcon == null)
                return;

            // Disabling the picture right away keeps a repeated tap from starting the animation
            // twice and counts it toward AllIconsDisabled in State 4.
            clickedIcon.Disable();

            _clickedItemIndex = (int)clickedIcon.Vars["iconNumber"];
            _currentIcon = _icons[_clickedItemIndex];

            // After State 2 finishes, its Interaction 12 returns to State 4.
            StateManager.GoToState(2);
        }

        /// <summary>
        /// The describing-picture counterpart, used after the introduction; it leads into State 3
        /// and from there back to State 4.
        /// </summary>
        private void HandleSecondPressDescribingWord(object sender, PressEventArgs args)
        {
            ISprite clickedIcon = sender as ISprite;

            if (clickedIcon == null)
                return;

            clickedIcon.Disable();

            _clickedItemIndex = (int)clickedIcon.Vars["iconNumber"];
            _currentIcon = _icons[_clickedItemIndex];

            StateManager.GoToState(3);
        }

        /// <summary>
        /// Starts a new round: audio is cut, Let's Go and Redo are disabled, every picture is
        /// enabled, flashing and unplayed again, and play resumes at State 4.
        /// </summary>
        public override void OnPlayAgainButton ()
        {

            // Stops _instruct13 or _instruct14 if the replay starts while they are still playing.
            AudioManager.InterruptAudio ();

            NavBar.DisableButton ( NavBarButton.LetsGo, true );
            NavBar.DisableButton ( NavBarButton.Redo, true );

            for (int i = 0; i < NUM_ICONS; i++)
            {
                // The masks keep their second-press handlers, so each replayed press disables its
                // picture and runs the full State 2 or 3 sequence again.
                _icons[i].Mask.Visible = true;
                _icons[i].Enable ();
                HighlightableHelperMethods.StartFlashing (_icons[i].Mask);
                _icons[i].HasBeenPlayed = false;
            }
            // Replay jumps straight to State 4 with every picture enabled and _atState4 still
            // true, so the introductions in States 1 to 3 are skipped; State 6 offers replay only
            // while this count is below 3.
            _timesThrough++;
            NavBar.LegacyHide(false);
            // State 4 Interaction 0 finds the masks enabled and plays _instruct11, non-blocking
            // after the first time.
            StateManager.GoToState (4);

            // Called last, after the new round has been set up.
            base.OnPlayAgainButton ();
        }

        /// <summary>
        /// A picture that is still enabled and not yet played is enabled and set flashing again;
        /// every other picture is disabled, so a picture once disabled stays disabled.
        /// </summary>
        private void EnableRemainingIcons ()
        {
            // Called at the end of States 2 and 3 after the introduction, right before
            // GoToState(4).
            foreach (var icon in _icons)
            {
                // Checks the mask's own enabled state before re-enabling, so a second press that
                // disabled a picture is respected.
                if (icon.Mask.IsEnabled && !icon.HasBeenPlayed)
                {
                    // Enable also makes the mask visible, so data set 12's hide-all step cannot
                    // leave a remaining picture hidden.
                    icon.Enable ();
                    HighlightableHelperMethods.StartFlashing (icon.Mask);
                }
                else
                {
                    // Disabling an already-disabled mask again leaves it disabled, so this branch
                    // applies to both played and unplayed disabled pictures.
                    icon.Disable ();
                }
            }
        }

        private bool AllIconsDisabled ()
        {
            // Checks the four indices one by one, matching NUM_ICONS; an enabled mask on any of
            // them keeps State 4 running.
            return !_icons[0].Mask.IsEnabled && !_icons[1].Mask.IsEnabled && !_icons[2].Mask.IsEnabled && !_icons[3].Mask.IsEnabled;
        }

        /// <summary>
        /// Returns false only for picture 0 in the listed data sets; every other data set and every
        /// other index counts as opposites.
        /// </summary>
        private bool AreOpposites (int animIndex)
        {
            switch (DataSet)
            {
                case 2:
                case 3:
                case 4:
                case 8:
                case 10:
                case 11:
                case 14:
                case 16:
                case 17:
                case 18:
                case 20:
                    // Worked example: data set 2 with index 0 returns false, data set 2 with index
                    // 1 returns true, and data set 5 returns true for every index.
                    switch (animIndex)
                    {
                        case 0:
                            return false;
                    }
                    break;
            }

            return true;
        }

        /// <summary>
        /// The same check guards both loading and playing of first-language audio, so playback
        /// reads only the _l1Audio slots that loading filled.
        /// </summary>
        private bool IsStudentELL ()
        {
            // A student counts as a language learner when their first and second language differ.
            return !(Student.L1 == Student.L2);
        }

        /// <summary>
        /// Each data set fills four picture positions and animation registration points, indexed
        /// like _icons, plus four describing words and two action words. A data set outside 1 to 25
        /// leaves _picLoc null and the text empty.
        /// </summary>
        private void _SetupLocationsAndText ()
        {
            // The texts start empty, black and at size 24, and the switch below gives each its
            // word; they stay hidden from view until State 5 positions them.
            for (int i = 0; i < NUM_ADJ; i++)
            {
                _adjectiveText[i] = InitializeText ("");
                _adjectiveText[i].SetColor ( Colors.Black );
                _adjectiveText[i].FontSize = 24;
            }
            for (int i = 0; i < NUM_VERB; i++)
            {
                _verbText[i] = InitializeText ("");
                _verbText[i].SetColor ( Colors.Black );
                _verbText[i].FontSize = 24;
            }

            switch (DataSet)
            {
                case 1:
                    // Entry i of both arrays belongs to picture i. Pictures 0 and 1 take the
                    // describing words and pictures 2 and 3 the action words, in the same order
                    // the review panel lays them out.
                    _picLoc = new Point[4] { new Point (178, 390), new Point (373, 329), new Point (587, 318), new Point (420, 66) };
                    _animRegPoint = new Point[4] { new Point (18, 13), new Point (-2, 0), new Point (587, 0), new Point (12, 42) };
                    _adjectiveText[0].SetText ("old");
                    _adjectiveText[1].SetText ("young");
                    _adjectiveText[2].SetText ("little");
                    _adjectiveText[3].SetText ("big");
                    _verbText[0].SetText ("run");
                    _verbText[1].SetText ("swim");
                    break;
                case 2:
                    _picLoc = new Point[4] { new Point (311, 69), new Point (451, 270), new Point (194, 339), new Point (605, 185) };
                    _animRegPoint = new Point[4] { new Point (0, 0), new Point (41, 31), new Point (-1, -1), new Point (22, 153) };
                    _adjectiveText[0].SetText ("black");
                    _adjectiveText[1].SetText ("pink");
                    _adjectiveText[2].SetText ("short");
                    _adjectiveText[3].SetText ("tall");
                    _verbText[0].SetText ("eat");
                    _verbText[1].SetText ("jump");
                    break;
                case 3:
                    _picLoc = new Point[4] { new Point (351, 222), new Point (164, 436), new Point (676, 339), new Point (296, 381) };
                    _animRegPoint = new Point[4] { new Point (1, 0), new Point (5, 3), new Point (48, 60), new Point (62, 0) };
                    _adjectiveText[0].SetText ("round");
                    _adjectiveText[1].SetText ("square");
                    _adjectiveText[2].SetText ("hot");
                    _adjectiveText[3].SetText ("cold");
                    _verbText[0].SetText ("pour");
                    _verbText[1].SetText ("cook");
                    break;
                case 4:
                    // Coordinates may be fractional, because Point is built here from decimal
                    // values.
                    _picLoc = new Point[4] { new Point (410, 239), new Point (646.5, 301), new Point (162.5, 375.5), new Point (493, 375.5) };
                    _animRegPoint = new Point[4] { new Point (-4, 11), new Point (-0.5, 0), new Point (162.5, 5.5), new Point (-0.5, 0) };
                    _adjectiveText[0].SetText ("orange");
                    _adjectiveText[1].SetText ("purple");
                    _adjectiveText[2].SetText ("wet");
                    _adjectiveText[3].SetText ("dry");
                    _verbText[0].SetText ("cut");
                    _verbText[1].SetText ("wash");
                    break;
                case 5:
                    _picLoc = new Point[4] { new Point (337, 255), new Point (630, 214), new Point (162, 24), new Point (581, 112) };
                    _animRegPoint = new Point[4] { new Point (0, 0), new Point (0, 0), new Point (162, 0), new Point (0, 112) };
                    _adjectiveText[0].SetText ("sad");
                    _adjectiveText[1].SetText ("happy");
                    _adjectiveText[2].SetText ("asleep");
                    _adjectiveText[3].SetText ("awake");
                    _verbText[0].SetText ("walk");
                    _verbText[1].SetText ("sing");
                    break;
                case 6:
                    _picLoc = new Point[4] { new Point (207, 0), new Point (619, -2), new Point (315, 45), new Point (357, 218) };
                    _animRegPoint = new Point[4] { new Point (0, 0), new Point (-6, -6), new Point (0, 0), new Point (34, 0) };
                    _adjectiveText[0].SetText ("sick");
                    _adjectiveText[1].SetText ("well");
                    _adjectiveText[2].SetText ("young");
                    _adjectiveText[3].SetText ("old");
                    _verbText[0].SetText ("sleep");
                    _verbText[1].SetText ("dance");
                    break;
                case 7:
                    _picLoc = new Point[4] { new Point (312, 44), new Point (327, 127), new Point (675, 35), new Point (150, 88) };
                    _animRegPoint = new Point[4] { new Point (30, 0), new Point (0, 0), new Point (-2, -1), new Point (0, 0) };
                    _adjectiveText[0].SetText ("dirty");
                    _adjectiveText[1].SetText ("clean");
                    _adjectiveText[2].SetText ("small");
                    _adjectiveText[3].SetText ("large");
                    _verbText[0].SetText ("paint");
                    _verbText[1].SetText ("lock");
                    break;
                case 8:
                    _picLoc = new Point[4] { new Point (349, 230), new Point (650, 153), new Point (160, 199), new Point (472, 77) };
                    _animRegPoint = new Point[4] { new Point (0, 0), new Point (0, 0), new Point (0, 0), new Point (113, -1) };
                    _adjectiveText[0].SetText ("blue");
                    _adjectiveText[1].SetText ("brown");
                    _adjectiveText[2].SetText ("full");
                    _adjectiveText[3].SetText ("empty");
                    _verbText[0].SetText ("open");
                    _verbText[1].SetText ("close");
                    break;
                case 9:
                    _picLoc = new Point[4] { new Point (229, 160), new Point (449, 437), new Point (336, 141), new Point (502, 99) };
                    _animRegPoint = new Point[4] { new Point (141, 157), new Point (113, 213), new Point (45, 22), new Point (-2, 0) };
                    _adjectiveText[0].SetText ("short");
                    _adjectiveText[1].SetText ("long");
                    _adjectiveText[2].SetText ("wet");
                    _adjectiveText[3].SetText ("dry");
                    _verbText[0].SetText ("tear");
                    _verbText[1].SetText ("sew");
                    break;
                case 10:
                    _picLoc = new Point[4] { new Point (495, 107), new Point (629, 288), new Point (215, 157), new Point (342,140) };
                    _animRegPoint = new Point[4] { new Point (-2, -5), new Point (237, -2), new Point (136,57), new Point (335,9) };
                    _adjectiveText[0].SetText ("purple");
                    _adjectiveText[1].SetText ("orange");
                    _adjectiveText[2].SetText ("dirty");
                    _adjectiveText[3].SetText ("clean");
                    _verbText[0].SetText ("fold");
                    _verbText[1].SetText ("hang");
                    break;
                case 11:
                    _picLoc = new Point[4] { new Point (400, 97.5), new Point (381, 10.7), new Point (412.8, 158.2), new Point (439,135.7) };
                    _animRegPoint = new Point[4] { new Point (0, 0), new Point (12,3), new Point (0,0), new Point (169,122) };
                    _adjectiveText[0].SetText ("blue");
                    _adjectiveText[1].SetText ("brown");
                    _adjectiveText[2].SetText ("curly");
                    _adjectiveText[3].SetText ("straight");
                    _verbText[0].SetText ("smile");
                    _verbText[1].SetText ("blow");
                    break;
                case 12:
                    _picLoc = new Point[4] { new Point (432, 436), new Point (344, 289), new Point (377, 32), new Point (310, 42) };
                    _animRegPoint = new Point[4] { new Point (85, 96), new Point (-14, -21), new Point (5, -3), new Point (54, 11) };
                    _adjectiveText[0].SetText ("big");
                    _adjectiveText[1].SetText ("little");
                    _adjectiveText[2].SetText ("long");
                    _adjectiveText[3].SetText ("short");
                    _verbText[0].SetText ("shake");
                    _verbText[1].SetText ("raise");
                    break;
                case 13:
                    _picLoc = new Point[4] { new Point (647, 419), new Point (525, 271), new Point (165, 450), new Point (386, 441) };
                    _animRegPoint = new Point[4] { new Point (487, 399), new Point (525, 59), new Point (0, 15), new Point (386, 5) };
                    _adjectiveText[0].SetText ("low");
                    _adjectiveText[1].SetText ("high");
                    _adjectiveText[2].SetText ("slow");
                    _adjectiveText[3].SetText ("fast");
                    _verbText[0].SetText ("stop");
                    _verbText[1].SetText ("go");
                    break;
                case 14:
                    _picLoc = new Point[4] { new Point (408, 427), new Point (165, 427), new Point (495, 265),new Point(238,272) };
                    _animRegPoint = new Point[4] { new Point (0, 0), new Point (1, 1), new Point (1, 266), new Point (1, 1) };
                    _adjectiveText[0].SetText ("pink");
                    _adjectiveText[1].SetText ("black");
                    _adjectiveText[2].SetText ("old");
                    _adjectiveText[3].SetText ("new");
                    _verbText[0].SetText ("fly");
                    _verbText[1].SetText ("float");
                    break;
                case 15:
                    _picLoc = new Point[4] { new Point (372, 160), new Point (414, 363), new Point (179, 190),new Point(655,134) };
                    _animRegPoint = new Point[4] { new Point (-13, 12), new Point (0, 0), new Point (0, 0), new Point (245,47) };
                    _adjectiveText[0].SetText ("sick");
                    _adjectiveText[1].SetText ("well");
                    _adjectiveText[2].SetText ("full");
                    _adjectiveText[3].SetText ("empty");
                    _verbText[0].SetText ("start");
                    _verbText[1].SetText ("fall");
                    break;
                case 16:
                    _picLoc = new Point[4] { new Point (168, 125), new Point (378, 236), new Point (408, 72), new Point (439, 314)};
                    _animRegPoint = new Point[4] { new Point (2, 1), new Point (12, 238), new Point (30,62), new Point (60, 176) };
                    _adjectiveText[0].SetText ("red");
                    _adjectiveText[1].SetText ("yellow");
                    _adjectiveText[2].SetText ("high");
                    _adjectiveText[3].SetText ("low");
                    _verbText[0].SetText ("write");
                    _verbText[1].SetText ("draw");
                    break;
                case 17:
                    _picLoc = new Point[4] { new Point (580, 345), new Point (174, 310), new Point (383, 484),new Point(375,6) };
                    _animRegPoint = new Point[4] { new Point (-2, 4), new Point (18,2), new Point (383,0), new Point (25,-2) };
                    _adjectiveText[0].SetText ("square");
                    _adjectiveText[1].SetText ("round");
                    _adjectiveText[2].SetText ("old");
                    _adjectiveText[3].SetText ("new");
                    _verbText[0].SetText ("roll");
                    _verbText[1].SetText ("break");
                    break;
                case 18:
                    _picLoc = new Point[4] { new Point (373, 506), new Point (149, 308), new Point (714, 276),new Point(145,448) };
                    _animRegPoint = new Point[4] { new Point (0,0), new Point (38,309), new Point (139,29), new Point (5,55) };
                    _adjectiveText[0].SetText ("green");
                    _adjectiveText[1].SetText ("white");
                    _adjectiveText[2].SetText ("tall");
                    _adjectiveText[3].SetText ("short");
                    _verbText[0].SetText ("kick");
                    _verbText[1].SetText ("grow");
                    break;
                case 19:
                    _picLoc = new Point[4] { new Point (559, 126), new Point (256, 431), new Point (655, 5),new Point(419,101) };
                    _animRegPoint = new Point[4] { new Point (561,6), new Point (0,9), new Point (157.5,10), new Point (0.5,-1) };
                    _adjectiveText[0].SetText ("slow");
                    _adjectiveText[1].SetText ("fast");
                    _adjectiveText[2].SetText ("sad");
                    _adjectiveText[3].SetText ("happy");
                    _verbText[0].SetText ("hide");
                    _verbText[1].SetText ("drink");
                    break;
                case 20:
                    _picLoc = new Point[4] { new Point (563, 142), new Point (160, 32), new Point (498, 162), new Point (452,14) };
                    _animRegPoint = new Point[4] { new Point (0,0), new Point (1,0), new Point (498,-172), new Point (-1,14) };
                    _adjectiveText[0].SetText ("yellow");
                    _adjectiveText[1].SetText ("red");
                    _adjectiveText[2].SetText ("asleep");
                    _adjectiveText[3].SetText ("awake");
                    _verbText[0].SetText ("crawl");
                    _verbText[1].SetText ("climb");
                    break;
                case 21:
                    _picLoc = new Point[4] { new Point (162, 415), new Point (254, 262), new Point (148, 10), new Point (388,260) };
                    _animRegPoint = new Point[4] { new Point (11,12), new Point (-21,35), new Point (-233,-249), new Point (388,260)};
                    _adjectiveText[0].SetText ("rough");
                    _adjectiveText[1].SetText ("smooth");
                    _adjectiveText[2].SetText ("wide");
                    _adjectiveText[3].SetText ("narrow");
                    _verbText[0].SetText ("look");
                    _verbText[1].SetText ("mark");
                    break;
                case 22:
                    _picLoc = new Point[4] { new Point (158, 10),new Point (495, 8), new Point (310, 0), new Point (666, 13)};
                    _animRegPoint = new Point[4] { new Point (8,4),new Point (20,8), new Point (6,0),new Point(24,14)};
                    _adjectiveText[0].SetText ("dark");
                    _adjectiveText[1].SetText ("light");
                    _adjectiveText[2].SetText ("warm");
                    _adjectiveText[3].SetText ("cool");
                    _verbText[0].SetText ("set");
                    _verbText[1].SetText ("melt");
                    break;
                case 23:
                    _picLoc = new Point[4] { new Point (212, 33), new Point (671, 215), new Point (453, 220), new Point (149,82) };
                    _animRegPoint = new Point[4] { new Point (-116,-323),new Point (3,-180), new Point (453,220), new Point (0,-317)};
                    _adjectiveText[0].SetText ("open");
                    _adjectiveText[1].SetText ("closed");
                    _adjectiveText[2].SetText ("front");
                    _adjectiveText[3].SetText ("back");
                    _verbText[0].SetText ("leave");
                    _verbText[1].SetText ("enter");
                    break;
                case 24:
                    _picLoc = new Point[4] { new Point (200, 252), new Point (599,100), new Point (216, 363),new Point (455,171) };
                    _animRegPoint = new Point[4] { new Point (0,-101), new Point (5,6), new Point (-3,266), new Point (254,81)};
                    _adjectiveText[0].SetText ("same");
                    _adjectiveText[1].SetText ("different");
                    _adjectiveText[2].SetText ("together");
                    _adjectiveText[3].SetText ("apart");
                    _verbText[0].SetText ("bend");
                    _verbText[1].SetText ("touch");
                    break;
                case 25:
                    _picLoc = new Point[4] { new Point (511, 263), new Point (150,91), new Point (272, 326), new Point (496,117) };
                    _animRegPoint = new Point[4] { new Point (511,263), new Point (150,91), new Point (272,326), new Point (2,23)};
                    _adjectiveText[0].SetText ("many");
                    _adjectiveText[1].SetText ("few");
                    _adjectiveText[2].SetText ("male");
                    _adjectiveText[3].SetText ("female");
                    _verbText[0].SetText ("point");
                    _verbText[1].SetText ("read");
                    break;
            }
        }
        #endregion

        #region Structs & Helper Classes

        /// <summary>
        /// One scene picture: the clickable mask, the review-panel image, its three animation and
        /// sound pairs, and whether it has been played this round.
        /// </summary>
        public class Icon
        {
            /// <summary>
            /// The pressable still picture. Its Pressed event carries the press handlers and its
            /// Vars hold the picture index.
            /// </summary>
            public IGraphic Mask { get; set; }
            /// <summary>
            /// The review-panel image, resized and placed only in State 5.
            /// </summary>
            public IGraphic MWBF { get; set; }
            /// <summary>
            /// Anim1 to Anim3 wrap one shared IAnimation in State 1, so any change through one of
            /// them changes the sprite for all three; only their sounds differ.
            /// </summary>
            public AnimationWithSound Anim1 { get; set; }
            public AnimationWithSound Anim2 { get; set; }
            public AnimationWithSound Anim3 { get; set; }
            /// <summary>
            /// Set at the end of States 2 and 3 and cleared only by OnPlayAgainButton.
            /// </summary>
            public bool HasBeenPlayed { get; set; }

            /// <summary>
            /// Enabling also makes the mask visible; Disable leaves visibility alone so a played
            /// picture stays on screen.
            /// </summary>
            public void Enable()
            {
                // Making the mask visible is part of enabling, so a picture hidden by an animation
                // step reappears when it is re-enabled.
                Mask.Visible = true;
                Mask.Enable();
            }
            public void Disable()
            {
                Mask.Disable();
            }
            public void StartFlashing()
            {
                HighlightableHelperMethods.StartFlashing(Mask);

            }
            public void StopFlashing ()
            {
                HighlightableHelperMethods.StopFlashing (Mask);
            }
        }

        /// <summary>
        /// Couples an animation with the sound effect played next to it; the properties only write
        /// through, apart from Width and Height.
        /// </summary>
        public class AnimationWithSound
        {
            /// <summary>
            /// The wrapped animation, reachable only through the members below.
            /// </summary>
            private IAnimation IAnimation { get; set; }
            /// <summary>
            /// Played by the states alongside PlayAnimation; the sound is awaited separately and is
            /// not started by PlayAnimation.
            /// </summary>
            public IAudio Sfx { get; set; }

            public AnimationWithSound (IAnimation anim, IAudio sfx)
            {
                IAnimation = anim;
                Sfx = sfx;
            }

            /// <summary>
            /// Location, RegPoint, Visible and ZIndex are write-only, so the current values cannot
            /// be read back through this class.
            /// </summary>
            public Point Location
            {
                set { IAnimation.Location = value; }
            }

            public Point RegPoint
            {
                set { IAnimation.RegPoint = value; }
            }

            /// <summary>
            /// Width and Height are the only readable members and report the animation's current
            /// size.
            /// </summary>
            public double Width
            {
                get { return IAnimation.Width; }
            }

            public double Height
            {
                get { return IAnimation.Height; }
            }

            public bool Visible
            {
                set { IAnimation.Visible = value; }
            }

            public int ZIndex
            {
                set { IAnimation.ZIndex = value; }
            }

            /// <summary>
            /// Rewinds to the first frame before playing so a replay always starts from the
            /// beginning; the returned WaitEvent is what the state machine waits on.
            /// </summary>
            public WaitEvent PlayAnimation ()
            {
                // Without the seek, a second PlayAnimation, as in State 2 Interaction 4, would
                // continue from wherever the last play left the sprite.
                IAnimation.Seek ( 0 , true );
                return IAnimation.Play ( true , -1 , -1 );
            }
        }
        #endregion
    }
}
