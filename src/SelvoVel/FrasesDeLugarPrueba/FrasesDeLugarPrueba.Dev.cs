/*
 * Runs a drag-and-drop activity in which, for each question, the learner hears a conversation,
 * drags the named item out of its icon box and drops it on the matching place in the scene. The
 * state methods are driven by StateManager, which calls each one with a rising Interaction step;
 * WaitFor holds the step until an audio clip, delay or move ends. The press handlers on the item
 * graphics move the state machine into the wrong-item, wrong-place or correct states. SetUpItems
 * must run before RandomizeLocations and Intro, because they index the same lists. Per-skill
 * results collect in _scoring and are handed over at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using SelvoVel.Extensions;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;

namespace SelvoVel.FrasesDeLugarPrueba
{
    [ActivityVisibility(ReleaseLevel.RC, ReleaseVisibility.Public)]
    [ProductFeature(Product.Lanvania)]
    public class FrasesDeLugarPrueba : Activity
    {

        #region Fields
        #region Sprites, Audio, Data and other Initialization

        #region Audio

        /// <summary>
        /// Top-left corners of the four icon boxes, one per slot index; Intro and
        /// RandomizeLocations index this array with item positions, so there can be at most four
        /// target items.
        /// </summary>
        private readonly Point[] _iconBoxLocations ={
           new Point(27, 21), new Point(216, 21), 
           new Point(405, 21), new Point(595, 21)
        };

        #region Audio Instructions

        private IAudio _splashScreenAudio;
        private IAudio _instruct1;
        private IAudio _instruct2;
        private IAudio _instruct3;
        private IAudio _instruct4;
        private IAudio _instruct5;

        private IAudio _incorrectSfx;
        private IAudio _correctSfx;

        /// <summary>
        /// Plays the second to last conversation clips of the current question; the first clip is
        /// played alone before input is enabled.
        /// </summary>
        private AudioSequence _conversationAudioSequence;

        /// <summary>
        /// Built only when placement is forced: the correction clip followed by the correct
        /// hotspot's location audio.
        /// </summary>
        private AudioSequence _forceCorrectLocationSequence;

        #endregion
        #endregion

        #region Sprites

        private IGraphic _splashScreen;
        private IGraphic _background;
        private IGraphic _border;
        /// <summary>
        /// The item the current question asks for, chosen in ResetQuestion; _selectedItem is
        /// whichever item the learner last pressed, and may be the same object.
        /// </summary>
        private TargetItem _correctItem;
        private TargetItem _selectedItem;

        /// <summary>
        /// The hotspot paired with the current question; _selectedHotspot is the one the dragged
        /// correct item is over right now, or null.
        /// </summary>
        private Hotspot _correctHotspot;
        private Hotspot _selectedHotspot;

        private readonly List<TargetItem> _itemSprites = new List<TargetItem>();
        /// <summary>
        /// Holds every target hotspot first, then every distractor hotspot, in that order;
        /// ResetQuestion depends on this order.
        /// </summary>
        private readonly List<Hotspot> _hotspots = new List<Hotspot>();
        private List<Hotspot> _distractorHotspots;

        private readonly List<IGraphic> _iconBoxes = new List<IGraphic>();
        private readonly List<IGraphic> _backgroundItems = new List<IGraphic>();

        #endregion

        #region Variables

        private int _currQuestion;
        /// <summary>
        /// Wrong drops of the correct item on some other hotspot in this question; reaching 2
        /// forces the place and any nonzero value scores the skill as false.
        /// </summary>
        private int _numTriesLocation;
        /// <summary>
        /// Wrong items dragged out this question; the first sends the activity to
        /// FirstTryWrongItem, later ones to ForceCorrectItem.
        /// </summary>
        private int _numTriesItem;
        private readonly FrasesDeLugarPruebaDataProvider _dataProvider;
        private readonly FrasesDeLugarPruebaDatasetData _datasetData;

        /// <summary>
        /// While true, only the correct hotspot reacts to the dragged correct item.
        /// </summary>
        private bool _forceCorrectLocation;

        /// <summary>
        /// Centered start points per slot, filled by RandomizeLocations; sized for the four slots
        /// in _iconBoxLocations.
        /// </summary>
        private readonly Point[] _itemInitialLocations = new Point[4];

        /// <summary>
        /// These test_ accessors expose private state read-only to subclasses.
        /// </summary>
        protected int test_currQuestion { get { return _currQuestion; } }
        protected TargetItem test_correctItem { get { return _correctItem; } }

        protected Hotspot test_correctHotspot { get { return _correctHotspot; } }

        protected List<TargetItem> test_itemSprites { get { return _itemSprites; } }

        protected List<Hotspot> test_hotspots { get { return _hotspots; } }

        protected List<Hotspot> test_distractorHotspots { get{ return _distractorHotspots;}}

        /// <summary>
        /// Maps skill name to mastery result; a skill name shared by two items keeps only the last
        /// written value.
        /// </summary>
        private readonly Dictionary<String, bool> _scoring = new Dictionary<string, bool>();

        #endregion
        #endregion
        #endregion

        #region State Constants

        /// <summary>
        /// State ids for the State attributes; Correct_State jumps by the raw numbers 3 and 9, so
        /// Question and EndOfActivity must keep these values.
        /// </summary>
        protected const int SplashScreen = 1;
        protected const int Intro = 2;
        protected const int Question = 3;
        protected const int FirstTryWrongItem = 4;
        protected const int ForceCorrectItem = 5;
        protected const int FirstTryWrongPlace = 6;
        protected const int ForceCorrectPlace = 7;
        protected const int Correct = 8;
        protected const int EndOfActivity = 9;

        /// <summary>
        /// Z-index given to a pressed item so it draws above the scene while dragged; the border is
        /// placed one above it.
        /// </summary>
        private const int ItemZindex = 5;

        #endregion

        #region Constructors

        public FrasesDeLugarPrueba(ActivityDependencies dependencies)
            : base(dependencies)
        {
            // Dataset content is loaded once here, so SetUpItems and the states all read the same
            // TargetItems and DistractorHotspots.
            _dataProvider = new FrasesDeLugarPruebaDataProvider(DynamicDataProvider);
            _datasetData = _dataProvider.GetDatasetData(DataSet);
        }
        #endregion

        #region State Methods

        #region SplashScreen
        [State(SplashScreen)]
        public virtual void SplashScreen_State()
        {
            switch (StateManager.Interaction)
            {
                // Step 0 only loads assets and leaves input off; the graphics are created hidden
                // and are placed later in Intro.
                case 0:
                    DisableUserInput(true);

                    _splashScreenAudio = InitializeAudio("splashScreenAudio", AudioType.VoiceOver);

                    _splashScreen = InitializeGraphic("splashScreen", null, false);
                    _background = InitializeGraphic("background", null, false);
                    _border = InitializeGraphic("border", null, false);

                    _incorrectSfx = InitializeAudio("incorrectSfx", AudioType.SoundEffect);

                    _splashScreen.Location = Point.Origin;


                    break;

                case 1:

                    // Items, icon boxes and hotspots are built while the splash audio plays, so
                    // all lists are filled before step 2 shuffles them.
                    SetUpItems();

                    StateManager.WaitFor(AudioManager.Play(_splashScreenAudio, false));
                    break;

                case 2:
                    // Shuffling happens after SetUpItems, because it needs the icon boxes and item
                    // graphics for its size math.
                    RandomizeLocations();
                    StateManager.GoToState(Intro);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        #region Intro
        [State(Intro)]
        public virtual void Intro_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:

                    // The splash graphic is only needed for the splash state and is disposed here
                    // before the scene is shown.
                    _splashScreen.Dispose();

                    _background.Location = Point.Origin;
                    // The border is set one above ItemZindex so a dragged item still draws beneath
                    // the frame.
                    _border.ZIndex = ItemZindex + 1;
                    _border.Location = Point.Origin;

                    foreach (var g in _backgroundItems)
                    {
                        g.Location = Point.Origin;
                    }

                    // This loop takes its count from _iconBoxes but also indexes _iconBoxLocations
                    // and _itemSprites, so all three must hold the same number of entries.
                    for (int i = 0; i < _iconBoxes.Count; i++)
                    {
                        _iconBoxes[i].Location = _iconBoxLocations[i];
                        // Attaches each box's highlight sprite to the box, so the (-5, -6) offset
                        // is relative to the box and the glow moves with it.
                        _iconBoxes[i].HighlightSprite.ChangeParentTo(_iconBoxes[i], false);
                        _iconBoxes[i].HighlightSprite.Location = new Point(-5, -6);
                        _itemSprites[i].MakeVisible();
                    }

                    _instruct1 = InitializeAudio("instruct1");
                    _instruct2 = InitializeAudio("instruct2");
                    _instruct3 = InitializeAudio("instruct3");
                    break;

                case 1:
                    StateManager.WaitFor(AudioManager.Play(_instruct1));
                    break;

                case 2:

                    // The boxes are highlighted while the second instruction plays and
                    // unhighlighted for the third.
                    foreach (var item in _iconBoxes)
                    {
                        item.Highlight();
                    }

                    StateManager.WaitFor(AudioManager.Play(_instruct2));
                    break;

                case 3:
                    foreach (var item in _iconBoxes)
                    {
                        item.Unhighlight();
                    }

                    StateManager.WaitFor(AudioManager.Play(_instruct3));
                    break;

                case 4:
                    StateManager.GoToState(Question);

                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        #region Question
        [State(Question)]
        public virtual void Question_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Advances _currQuestion before the audio names are built, so the first visit
                    // loads the convo1 clips.
                    ResetQuestion();

                    _instruct1 = InitializeAudio("convo" + _currQuestion + "_audio1", AudioType.VoiceOver);
                    _instruct2 = InitializeAudio("convo" + _currQuestion + "_audio2", AudioType.VoiceOver);
                    _instruct3 = InitializeAudio("convo" + _currQuestion + "_audio3", AudioType.VoiceOver);
                    _instruct4 = InitializeAudio("convo" + _currQuestion + "_audio4", AudioType.VoiceOver);

                    // Dataset 8, question 2 has a fifth conversation clip; every other question
                    // uses the three-clip sequence.
                    if (DataSet == 8 && _currQuestion == 2)
                    {
                        _instruct5 = InitializeAudio("convo" + _currQuestion + "_audio5", AudioType.VoiceOver);
                        _conversationAudioSequence = InitializeAudioSequence(_instruct2, _instruct3, _instruct4, _instruct5);
                    }

                  else
                    {
                        _conversationAudioSequence = InitializeAudioSequence(_instruct2, _instruct3, _instruct4);
                    }
                   
                    StateManager.WaitFor(Delay(800));
                    break;
                case 1:

                    StateManager.WaitFor(AudioManager.Play(_instruct1));
                    break;
                case 2:
                    // Items already placed in earlier questions stay disabled, so only the items
                    // still in their boxes can be dragged.
                    EnableUserInput(15000);

                    for (var i = 0; i < _itemSprites.Count; i++)
                    {
                        if ((_itemSprites[i]).AlreadyPlaced)
                        {
                            _itemSprites[i].Disable();
                        }
                        else
                        {
                            _itemSprites[i].Enable();
                        }
                    }

                    // The correct item's timeout audio becomes the last instruction, and the
                    // conversation then plays without blocking the step.
                    AudioManager.SetLastInstruction(_correctItem.TimeOutAudio);
                    AudioManager.Play(_conversationAudioSequence, false);
                    break;
                default:

                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion
        #region FirstTryWrongItem
        [State(FirstTryWrongItem)]
        public virtual void FirstTryWrongItem_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Counts the wrong item and blocks input while it is grayed and sent back to
                    // its box.
                    _numTriesItem++;
                    DisableUserInput(true);

                    _selectedItem.Gray();

                    StateManager.WaitFor(_selectedItem.ReturnItemToInitialLoc());

                    break;
                case 1:
                    // The pressed item was lifted to ItemZindex in ItemGraphicOnPressBegan; once
                    // back in its box it is lowered to 0.
                    _selectedItem.TargetGraphic.ZIndex = 0;

                    StateManager.WaitFor(AudioManager.Play(_incorrectSfx));
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.Play(_selectedItem.IncorrectItemAudio, false));
                    break;
                case 3:
                    EnableUserInput(15000);

                    AudioManager.PlayInstruction(_correctItem.TimeOutAudio, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion
        #region ForceCorrectItem
        [State(ForceCorrectItem)]
        public virtual void ForceCorrectItem_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _numTriesItem++;
                    DisableUserInput(true);

                    _selectedItem.Gray();

                    StateManager.WaitFor(_selectedItem.ReturnItemToInitialLoc());

                    break;
                case 1:
                    _selectedItem.TargetGraphic.ZIndex = 0;

                    StateManager.WaitFor(AudioManager.Play(_incorrectSfx));
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.Play(_selectedItem.IncorrectItemAudio, false));
                    break;
                case 3:
                    // After the second wrong item, the correct item's box is highlighted and every
                    // other item disabled, so only the correct item can be dragged.
                    _iconBoxes[_correctItem.LocationIndex].Highlight();

                    foreach (var target in _itemSprites)
                    {
                        target.Disable();
                    }

                    _correctItem.Enable();

                    StateManager.WaitFor(AudioManager.PlayInstruction(_correctItem.ForceCorrectAudio, false));
                    break;
                case 4:
                    EnableUserInput(15000);

                    AudioManager.PlayInstruction(_correctItem.TimeOutAudio, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion
        #region FirstTryWrongPlace

        [State(FirstTryWrongPlace)]
        public virtual void FirstTryWrongPlace_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Increments on entry, so the second wrong drop makes this 2, and step 5 then
                    // moves on to ForceCorrectPlace.
                    _numTriesLocation++;
                    DisableUserInput(true);

                    // Shows the wrong hotspot while its location audio names the place, then hides
                    // it once the item is back home.
                    _selectedHotspot.Show();

                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.Play(_incorrectSfx));
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.Play(_selectedItem.IncorrectLocationAudio, false));
                    break;
                case 3:
                    StateManager.WaitFor(AudioManager.Play(_selectedHotspot.LocationAudio, false));
                    break;
                case 4:
                    StateManager.WaitFor(_selectedItem.ReturnItemToInitialLoc());

                    break;
                case 5:
                    _selectedHotspot.Hide();
                    if (_numTriesLocation == 2)
                    {
                        StateManager.GoToState(ForceCorrectPlace);
                    }
                    else
                    {
                        // Below two wrong drops the reminder audio plays and input resumes in this
                        // state; ItemGraphicOnPressEnded can reenter it.
                        AudioManager.Play(_correctItem.ReminderAudio, false);
                        EnableUserInput(15000);
                    }

                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion
        #region ForceCorrectLocation
        [State(ForceCorrectPlace)]
        public virtual void ForceCorrectLocation_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:

                    foreach (var hotspot in _hotspots)
                    {
                        hotspot.Hide();
                    }

                        // A forced placement always scores the skill as false, and setting
                        // _forceCorrectLocation limits the drag handlers to the correct hotspot.
                        _scoring[_correctItem.SkillName] = false;
                        _forceCorrectLocation = true;

                        var correctionAudio = InitializeAudio("correction", AudioType.VoiceOver);

                        _forceCorrectLocationSequence = InitializeAudioSequence(correctionAudio,
                            _correctHotspot.LocationAudio);
                    break;

                case 1:
                        _correctHotspot.Show();

                        StateManager.WaitFor(AudioManager.Play(_forceCorrectLocationSequence, false));
                    break;

                case 2:
                    AudioManager.PlayInstruction(_correctItem.TimeOutAudio, false);

                    // The correct hotspot flashes until the correct item lands on it, where
                    // ItemGraphicOnPressEnded stops the flashing.
                    _correctHotspot.StartFlashing();

                    foreach (var target in _itemSprites)
                    {
                        target.Disable();
                    }

                    _correctItem.Enable();
                    EnableUserInput(15000);

                    break;

                default:

                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion
        #region Correct
        [State(Correct)]
        public virtual void Correct_State()
        {
            switch (StateManager.Interaction)
            {

                case 0:

                    // Only a first-try placement scores true; wrong items dragged out earlier do
                    // not change the score.
                    if (_numTriesLocation == 0)
                    {
                        _scoring[_correctItem.SkillName] = true;
                    }
                    else
                    {
                        _scoring[_correctItem.SkillName] = false;
                    }

                    DisableUserInput(true);

                    _correctHotspot.Hide();

                    _correctSfx = InitializeAudio("correctSfx", AudioType.SoundEffect);

                    // The item is disabled before it is placed, so it cannot be dragged again in
                    // later questions.
                    _correctItem.Disable();
                    _correctItem.PutItemInPlace();

                    break;

                case 1:

                    StateManager.WaitFor(AudioManager.Play(_correctSfx));

                    break;

                case 2:

                    // Questions 1 to 3 loop back to Question (3); after the fourth, _currQuestion
                    // is 4 and the activity goes to EndOfActivity (9).
                    StateManager.GoToState(_currQuestion <= 3 ? 3 : 9);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion
        #region End
        [State(EndOfActivity)]
        public virtual void End_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput(true);

                    foreach (var target in _itemSprites)
                    {
                        target.Disable();
                    }

                    _instruct1 = InitializeAudio("instruct4", AudioType.VoiceOver);
                    _instruct2 = InitializeAudio("letsGo", AudioType.VoiceOver);

                    break;

                case 1:
                    // Reports the collected per-skill results before the closing audio plays.
                    SetMasteryScoresData(_scoring);

                    StateManager.WaitFor(AudioManager.Play(_instruct1));
                    break;

                case 2:
                    // The LetsGo button is left off and the nav bar is shown; the flashing follows
                    // the letsGo clip through the audio event handlers below.
                    NavBar.EnableButton(NavBarButton.LetsGo, false);
                    NavBar.LegacyShow(false, false);

                    EnableUserInput(15000);
                    AudioManager.PlayInstruction(_instruct2, false);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        #region Item Events

        /// <summary>
        /// Clears any hotspot left from an earlier drag, unhighlights every box (including a forced
        /// highlight) and records which item was pressed by matching the sender to the item
        /// graphics.
        /// </summary>
        private void ItemGraphicOnPressBegan(object sender, PressEventArgs pressEventArgs)
        {
            _selectedHotspot = null;

            for (var i = 0; i < _itemSprites.Count; i++)
            {
                _iconBoxes[i].Unhighlight();

                if (_itemSprites[i].TargetGraphic == (sender as IGraphic))
                {
                    _selectedItem = _itemSprites[i];

                    _selectedItem.TargetGraphic.ZIndex = ItemZindex;
                }
            }
        }

        /// <summary>
        /// Runs on each drag move; a wrong item whose press rect leaves its own icon box counts as
        /// a wrong item at once, while the correct item is tracked over hotspots.
        /// </summary>
        private void ItemGraphicOnPressMoved(object sender, PressEventArgs pressEventArgs)
        {

            if (_selectedItem.AlreadyPlaced)
            {

            }

            else if (!_selectedItem.PressRect.IsCollidingWith(_iconBoxes[_selectedItem.LocationIndex]) && _selectedItem != _correctItem)
            {
                // The first wrong item of the question goes to FirstTryWrongItem; any later one
                // goes to ForceCorrectItem.
                StateManager.GoToState(_numTriesItem < 1 ? FirstTryWrongItem : ForceCorrectItem);
            }

            else
            {
                if (_selectedItem == _correctItem)
                {
                    if (_forceCorrectLocation)
                    {
                        // In forced mode only the correct hotspot is tested, so _selectedHotspot
                        // is either it or null.
                        if (_selectedItem.PressRect.IsCollidingWith(_correctHotspot.HotspotGraphic))
                        {
                            _correctHotspot.Show();

                            _selectedHotspot = _correctHotspot;
                        }

                        else
                        {
                            _selectedHotspot = null;
                        }
                    }

                    else
                    {
                        // Hotspots before the first hit are hidden as the loop passes them; on a
                        // hit all are hidden, the hit is shown and the search stops, so at most
                        // one hotspot is visible.
                        foreach (var hotspot in _hotspots)
                        {
                            if (_selectedItem.PressRect.IsCollidingWith(hotspot.HotspotGraphic))
                            {
                                foreach (var otherHotspot in _hotspots)
                                {
                                    otherHotspot.Hide();
                                }

                                hotspot.Show();
                                _selectedHotspot = hotspot;
                                return;
                            }
                            hotspot.Hide();
                        }

                        // Reached only when no hotspot collided, so a drop here returns the item
                        // home.
                        _selectedHotspot = null;

                    }

                }
            }
        }

        /// <summary>
        /// Decides the result of a drop: the correct item on the correct hotspot wins, on another
        /// hotspot counts as a wrong place, and nowhere simply returns home; a dropped wrong item
        /// only returns home.
        /// </summary>
        private void ItemGraphicOnPressEnded(object sender, PressEventArgs pressEventArgs)
        {
            if (_selectedItem.AlreadyPlaced)
            {

            }
            else if (_selectedItem == _correctItem)
            {
                // A drop over no hotspot, or in forced mode over any hotspot other than the
                // correct one, just sends the item back without counting a try.
                if (_selectedHotspot == null || (_forceCorrectLocation && _selectedHotspot != _correctHotspot))
                {
                    _correctItem.ReturnItemToInitialLoc();
                }

                else if (_selectedHotspot == _correctHotspot)
                {
                    _correctHotspot.StopFlashing();
                    StateManager.GoToState(Correct);
                }
                else
                {
                    _correctItem.ReturnItemToInitialLoc();
                    StateManager.GoToState(FirstTryWrongPlace);
                }
            }

            else
            {
                _selectedItem.ReturnItemToInitialLoc();
            }
        }
        #endregion

        #endregion

        /// <summary>
        /// Flashes the LetsGo button for as long as the letsGo clip plays;
        /// AudioManager_AudioStopped stops the flashing when that clip ends.
        /// </summary>
        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            switch (e.Audio.AudioName)
            {
                case "letsGo":
                    NavBar.StartFlashing(NavBarButton.LetsGo);

                    break;
            }
        }

        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            switch (e.Audio.AudioName)
            {
                case "letsGo":
                    NavBar.StopFlashing(NavBarButton.LetsGo);

                    break;
            }
        }

        #region Methods

        /// <summary>
        /// Builds one icon box and one TargetItem per dataset target, a hotspot for each target's
        /// first CorrectHotspot entry, the distractor hotspots and the background graphics, and
        /// hooks the drag handlers.
        /// </summary>
        private void SetUpItems()
        {

            var counter = 0;

            for (; counter < _datasetData.TargetItems.Count; counter++)
            {
                var iconBox = InitializeGraphic("iconBox",null, false);
                iconBox.HighlightSprite = InitializeGraphic("iconBoxHi", null, false);
                _iconBoxes.Add(iconBox);
            }

            counter = 0;
            foreach (FrasesDeLugarPruebaTargetData item in _datasetData.TargetItems)
            {
                // Each item graphic gets all three press handlers; they look up the TargetItem by
                // comparing this graphic with TargetGraphic.
                var targetGraphic = InitializeGraphic(item.TargetGraphic);
                targetGraphic.PressBegan += ItemGraphicOnPressBegan;
                targetGraphic.PressMoved += ItemGraphicOnPressMoved;
                targetGraphic.PressEnded += ItemGraphicOnPressEnded;

                var hotspotGraphic = InitializeGraphic(item.CorrectHotspot[0].HotspotGraphic);

                hotspotGraphic.Location = new Point(item.CorrectHotspot[0].HotspotXCoord,
                                                    item.CorrectHotspot[0].HotspotYCoord);

                hotspotGraphic.ZIndex = item.CorrectHotspot[0].HotspotZCoord;
                var placedGraphic = InitializeGraphic(item.PlacedGraphic);
                hotspotGraphic.Visible = false;

                // For the positions the data provider marks as special, the placed graphic draws
                // two layers above its hotspot; otherwise it shares the hotspot's z-index.
                if (_dataProvider.SpecialCase(DataSet, counter))
                {
                    placedGraphic.ZIndex = hotspotGraphic.ZIndex + 2;
                }
                else
                {
                    placedGraphic.ZIndex = hotspotGraphic.ZIndex;
                }

                // A 5x5 rectangle passed to the TargetItem as its PressRect, which the drag
                // handlers test for collisions with boxes and hotspots.
                var pressRect = InitializeRectangleSprite(new Rect(0, 0, 5, 5));

                // The target's hotspot carries the "_b" variant of the location audio, which
                // FirstTryWrongPlace and the forced correction play.
                var hotspot = new Hotspot(hotspotGraphic,
                                  InitializeAudio(item.CorrectHotspot[0].HotspotAudio + "_b",
                                                            AudioType.VoiceOver), counter);

                _hotspots.Add(hotspot);

                var timeOutAudio = InitializeAudio(item.TimeOutAudio, AudioType.VoiceOver);

                var itemLocationAudio = InitializeAudio(item.CorrectHotspot[0].HotspotAudio, AudioType.VoiceOver);

                var itemLocationAudioB = InitializeAudio(item.CorrectHotspot[0].HotspotAudio + "_b",
                    AudioType.VoiceOver);

                // Both sequences start with the timeout clip; one continues with the plain
                // location clip and the other with its "_b" variant.
                var itemAudioSequence = new TargetItem(targetGraphic, pressRect,
                    InitializeAudioSequence(timeOutAudio, itemLocationAudio),
                    InitializeAudioSequence(timeOutAudio, itemLocationAudioB),
                    InitializeAudio(item.IncorrectLocationAudio, AudioType.VoiceOver),
                    InitializeAudio(item.IncorrectItemAudio, AudioType.VoiceOver),
                    InitializeAudio(item.ForceCorrectItemAudio, AudioType.VoiceOver),
                    placedGraphic,
                    counter,
                    item.SkillName);

                
                _itemSprites.Add(itemAudioSequence);
                
               

                counter += 1;
            }

            _distractorHotspots = new List<Hotspot>();

            // Distractor counters restart at 0, so a distractor can share an index with a target
            // hotspot; ResetQuestion takes the first match, which is the target hotspot.
            counter = 0;

            foreach (var item in _datasetData.DistractorHotspots)
            {
                
                var hotspotGraphic = InitializeGraphic(item.HotspotGraphic);

                hotspotGraphic.Location = new Point(item.HotspotXCoord,
                                        item.HotspotYCoord);

                hotspotGraphic.ZIndex = item.HotspotZCoord;



                hotspotGraphic.Visible = false;

                var hotspot = new Hotspot(hotspotGraphic,
                                  InitializeAudio(item.HotspotAudio + "_b",
                                                            AudioType.VoiceOver), counter);

                _hotspots.Add(hotspot);
                _distractorHotspots.Add(hotspot);
                counter += 1;
            }

            // Each background object is a graphic name paired with its z-index; Intro moves them
            // to the origin.
            var items = _dataProvider.GetBackgroundObjects(DataSet);

            foreach(var background in items)
            {
                var backgroundItem = InitializeGraphic(background.Key, null, false);
                backgroundItem.ZIndex = background.Value;
                _backgroundItems.Add(backgroundItem);
            }
            
        }

        /// <summary>
        /// Reorders the items with RandomFactory, then gives item i slot i and centers it in box i.
        /// </summary>
        private void RandomizeLocations()
        {
            _itemSprites.Shuffle(RandomFactory);

            for (var i = 0; i < _itemSprites.Count; i++)
            {
                // Example: box at (27, 21), 180 wide and 160 tall, item 100 by 80, gives 27 + (90
                // - 50) = 67 and 21 + (80 - 40) = 61, so the start point is (67, 61).
                var itemInitialLocation =
                    new Point(
                        _iconBoxLocations[i].X + (_iconBoxes[i].Width / 2 - _itemSprites[i].TargetGraphic.Width / 2),
                        _iconBoxLocations[i].Y +
                        (_iconBoxes[i].Height / 2 - _itemSprites[i].TargetGraphic.Height / 2));

                _itemInitialLocations[i] = itemInitialLocation;

                // LocationIndex tracks the slot after shuffling, while Index keeps the dataset
                // order used to pick each question's correct item.
                _itemSprites[i].LocationIndex = i;
                _itemSprites[i].SetInitialLocation(_itemInitialLocations[i]);
            }
        }

        /// <summary>
        /// Clears the try counters and forced mode, advances the question, ungrays every item and
        /// picks the correct item and hotspot whose Index equals the new question minus one.
        /// </summary>
        private void ResetQuestion()
        {
            _numTriesItem = 0;
            _numTriesLocation = 0;
            _forceCorrectLocation = false;

            _currQuestion += 1;

            // This loop does not stop at the match, because every item must be ungrayed.
            foreach (var target in _itemSprites)
            {
                target.Ungray();
                if (target.Index != _currQuestion - 1) continue;
                _correctItem = target;
            }

            foreach (var hotspot in _hotspots)
            {
                if (hotspot.Index != _currQuestion - 1) continue;
                _correctHotspot = hotspot;
                break;
            }
        }

        #endregion
    }
}
