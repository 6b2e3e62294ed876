/*
 * Runs a drag-and-drop placement activity. A title sequence introduces a scene, and then each
 * artifact in turn must be dragged onto the correct one of three slots, with spoken hints, a
 * helper video after a wrong drop and a fireworks finale. Each state method switches on
 * StateManager.Interaction, and WaitFor, GoToState and RepeatInteraction decide what runs next.
 * State 1 loads the title media and, through initActivity, the dataset layout; State 2 prepares
 * one artifact per pass; drops lead to CorrectState, or to FirstIncorrectState, which returns to
 * State 2 or moves on to SecondIncorrectState. The 1-based _currentArtifact, _incorrectClicks,
 * _artifactPlaced and _madeIncorrectChoice are shared by the states and by the audio handlers that
 * show highlights while clips play, and the per-preposition results in _masteryScoresData are
 * submitted in the finale.
 */
using System; 
using System.Collections.Generic; 
using System.Linq; 
using SelvoVel; 
using ValneRex; 
using ValneRex.Attributes; 
using ValneRex.Enum; 
using ValneRex.Event; 
using ValneRex.Framework; 
using ValneRex.Manager; 
using ValneRex.Media; 
using ValneRex.Primitives; 
using ValneRex.Sprites; 
using QuaviTix; 
using System.Runtime.InteropServices; 

namespace SelvoVel.PutItThere {
    [ActivityVisibility(ReleaseLevel.Production, ReleaseVisibility.Internal)]
    [ProductFeature(Product.MerlinUs)]
    public class PutItThere : Activity {
        #region User FSM Overrides

        /// <summary>
        /// State numbers for the feedback and ending states; the title and per-artifact setup
        /// states use the literal numbers 1 and 2 in their attributes and in GoToState calls.
        /// </summary>
        protected const int CorrectState = 3;
        /// <summary>
        /// The value 4 is also used as an interaction index: Artifact_PressBegan calls
        /// GoToState(SecondIncorrectState, FirstIncorrectState), which enters SecondIncorrect at
        /// its case 4.
        /// </summary>
        protected const int FirstIncorrectState = 4;
        protected const int SecondIncorrectState = 5;
        protected const int FinaleState = 6;
        protected const int ActivityCompleteState = 7;

        #endregion
        #region VariableDeclarations

        #region UI

        // horizontal, in pixels
        private const int STAGE_WIDTH = 800;
        // vertical, in pixels
        private const int STAGE_HEIGHT = 600;

        #region Title

        /// <summary>
        /// Created in State2 case 0, played behind each new artifact's introduction in case 3 and
        /// stopped in case 6.
        /// </summary>
        private IAnimation _UILensFlare;

        /// <summary>
        /// Loops while the intro plays, then is stopped on the scene's frame in State1 case 5; the
        /// intro's globe cue highlights it through _UIGlobeHL, which is set as its HighlightSprite.
        /// </summary>
        private IAnimation _UISpinningGlobe;
        /// <summary>
        /// Recreated for each artifact in State2 case 1 and played once, not looping, in
        /// FirstIncorrect case 4 before the helper video.
        /// </summary>
        private IAnimation _UIVideoScreen;
        private IParticleSystem _UISpiralFlash;
        /// <summary>
        /// Four looping digit animations for the first four year positions; State1 case 5 disposes
        /// them when the static year glyphs take their place.
        /// </summary>
        private List<IAnimation> _UISpinningDate;

        /// <summary>
        /// Positions of the five year glyphs on the bottom bar; index 4 holds the era glyph, and
        /// only indices 0 to 3 get a spinning animation.
        /// </summary>
        private Point[] _UINumberLocations = { new Point(154, 575),
                                               new Point(163, 575),
                                               new Point(172, 575),
                                               new Point(181, 575),
                                               new Point(192, 577) };
        private IGraphic _UIBar;
        private IGraphic _UIDot;
        private IGraphic _UIGlobeHL;
        private IGraphic _UIGreenBubbleHL;
        private IGraphic _UIVideoScreenGrid;
        private IGraphic _UIDatesHL;
        private IGraphic _UISpiral;
        /// <summary>
        /// Twelve glyphs loaded in initActivity: indices 0 to 9 from UIDates0 to UIDates9, index 10
        /// from UIDatesBCE and index 11 from UIDatesCE.
        /// </summary>
        private List<IGraphic> _dateGraphics;
        /// <summary>
        /// Five fresh graphics built from the media names of the chosen _dateGraphics entries, so
        /// one glyph can appear in several positions.
        /// </summary>
        private List<IGraphic> _currentYear;
        /// <summary>
        /// Five indices into _dateGraphics chosen per scene; for the park case {1, 3, 2, 4, 10} the
        /// year shows the glyphs 1, 3, 2 and 4 followed by the BCE glyph.
        /// </summary>
        private List<int> _UINumberFrames;
        /// <summary>
        /// One more than the frame that State1 case 5 seeks the globe to; for the park case, 6
        /// gives frame 5.
        /// </summary>
        private int _UIGlobeFrame;
        private Point _UIDotLocation;

        private IGraphic _background;
        private IGraphic _finaleBackground;
        /// <summary>
        /// Recreated for each artifact in State2 case 1; shown only while the target location clip
        /// plays outside of incorrect feedback.
        /// </summary>
        private IGraphic _targetLocationHighlight;

        #endregion

        #endregion

        /// <summary>
        /// Layout and text per dataset, read once in the constructor and copied into the list
        /// fields by initActivity.
        /// </summary>
        private PutItThereDatasetData _data;
        private IAudio _intro, _instruct1, _instruct2a, _instruct2b, _instruct3, _instruct5, _instruct6,
                       _instruct7, _instruct8, _instruct9, _congrats,
                       _correctSFX, _incorrectSFX, _spiralSFX, _letsGo;

        // Each part of instruct2 should always be played, but some should not be marked as the
        // only object being played, so I can't use "PlaySequentialAudio"
        private AudioSequence _instruct2, _incorrect, _clickObject, _putItHere;
        /// <summary>
        /// Per-artifact clips reloaded in State2 case 1 with names built from _currentArtifact; the
        /// handlers subscribed in case 2 listen to their Started and Stopped events.
        /// </summary>
        private IAudio _artifactAudio, _prep1Correct, _prep2, _targetLocAudio;
        /// <summary>
        /// _helperVideo is created on each wrong drop in FirstIncorrect case 5 and disposed in case
        /// 7; _fireworks is created in the finale.
        /// </summary>
        private IVideo _helperVideo, _fireworks;

        // Number of artifacts.  Currently assuming this is the same for every dataset
        private int _numArtifacts;
        // current artifact number (1-up index, will always be one greater than the index into any artifact lists)
        private int _currentArtifact;
        /// <summary>
        /// Wrong drops for the current artifact, reset in State2 case 1; it picks the booster
        /// colour, the move to SecondIncorrectState and the mastery result.
        /// </summary>
        private int _incorrectClicks;
        /// <summary>
        /// 1-based position of the wrong slot, parsed from its media name in DroppedOnIncorrectSlot
        /// and used as an index after subtracting one.
        /// </summary>
        private int _slotClicked;

        // Flag for the top level incorrectness (if you got the wrong slot, but the right artifact)
        // You're allowed to move on from an object that you got correct for the second time, but
        // you're not allowed that privilege for the first time around.
        private bool _artifactPlaced, _madeIncorrectChoice;

        /// <summary>
        /// Preposition label for the current artifact; it stays hidden until the _prep1Correct clip
        /// starts and is disposed in Correct case 2.
        /// </summary>
        private IText _targetPreposition;

        // List of artifact icons
        private List<IGraphic> _artifactIcons;
        // List of artifacts
        private List<IGraphic> _artifacts;
        /// <summary>
        /// Stays null when the dataset gives no static piece locations, which is why every use
        /// first checks _staticPieceLocations.
        /// </summary>
        private List<IGraphic> _staticPieces;
        /// <summary>
        /// Three slots per artifact, rebuilt in State2 case 1; index 0, loaded from SlotN_1, is the
        /// only one Artifact_PressEnded treats as correct.
        /// </summary>
        private List<IGraphic> _slots;
        /// <summary>
        /// The placed image of each artifact, hidden and disabled in State2 case 0 and made visible
        /// by DroppedOnCorrectSlot.
        /// </summary>
        private List<IGraphic> _correctArtifacts;

        // The artifact currently being interacted with
        private IGraphic CurrentArtifact {
            // Valid only once State2 case 0 has built _artifacts and _currentArtifact is at least
            // 1; in State2 case 1, before the increment, it still names the artifact just
            // finished.
            get { return _artifacts[_currentArtifact - 1]; }
        }

        /// <summary>
        /// Protected read-only access for derived classes; these properties return the live lists
        /// and objects, not copies.
        /// </summary>
        protected List<IGraphic> Artifacts {
            get { return _artifacts; }
        }

        /// <summary>
        /// Zero-based counterpart of _currentArtifact, for example 0 while the first artifact is in
        /// play.
        /// </summary>
        protected int CurrentArtifactIndex {
            get { return _currentArtifact - 1; }
        }

        /// <summary>
        /// Placed-artifact positions indexed like _correctArtifacts.
        /// </summary>
        protected List<Point> CorrectLocations {
            get { return _correctLocations; }
        }

        protected List<IGraphic> Slots {
            get { return _slots; }
        }

        protected IVideo HelperVideo {
            get { return _helperVideo; }
        }

        protected List<IGraphic> CorrectArtifacts {
            get { return _correctArtifacts; }
        }

        /// <summary>
        /// These per-artifact position lists are indexed by _currentArtifact - 1 and come from the
        /// dataset in initActivity.
        /// </summary>
        private List<Point> _artifactIconLocations;
        private List<Point> _artifactLocations;
        private List<Point> _artifactHighlightLocations;
        private List<Point> _targetHighlightLocations;

        // XY coordinates for all artifacts
        private List<Point> _correctLocations;
        /// <summary>
        /// Positions of each placed artifact's highlight, parallel to _correctLocations.
        /// </summary>
        private List<Point> _correctHighlightLocations;
        /// <summary>
        /// May be null; a null list means the scene has no static pieces.
        /// </summary>
        private List<Point> _staticPieceLocations;
        // XY coordinates for all pieces of each artifact
        private List<List<Point>> _slotLocations;
        /// <summary>
        /// Rollover highlight positions, parallel to _slotLocations: one inner list of three points
        /// per artifact.
        /// </summary>
        private List<List<Point>> _slotRolloverLocations;
        // for each artifact, which piece of the static artifact it needs to be just behind
        private List<int> _staticPieceTargetIndex;
        /// <summary>
        /// One preposition per artifact; it is shown as the label text and, through fixSkillStr,
        /// becomes the mastery key.
        /// </summary>
        private List<string> _targetPrepositions;
        // blocks the artifact hole with another static piece
        private List<List<int>> _placeSlotBehindStaticPiece;
        // blocks the palm with another static piece
        private List<int> _placeCorrectBehindStaticPiece;

        #endregion


        /// <summary>
        /// Reads the dataset data before any state runs, so initActivity can copy its lists in
        /// State1 case 0.
        /// </summary>
        public PutItThere(ActivityDependencies dependencies)
            : base(dependencies) {
           
            // The provider is built on the dynamic data source from the dependencies and queried
            // for the activity's DataSet.
            PutItThereDataProvider PIT_DP = new PutItThereDataProvider(dependencies.DynamicDataProvider);
            _data = PIT_DP.GetDatasetData(DataSet);
        }

        // Initializes all global graphics
        [State(1)]
        public void State1() {
            // Title sequence: load media, lay out the title bar, play the intro with cue
            // highlights, spin in the spiral, switch to the game scene and introduce the artifact
            // icons before handing over to State 2.
            switch(StateManager.Interaction) {
                case 0:
                    // initialize variables
                    initActivity();
                    // The artifact count is taken from the icon location list that initActivity
                    // fills, so that call must come first; every per-artifact list is indexed up
                    // to this count.
                    _numArtifacts = _artifactIconLocations.Count;

                    _UIVideoScreenGrid = InitializeGraphic("UIVideoScreenGrid");

                    _background = InitializeGraphic("Background");

                    _UISpiral = InitializeGraphic("spiral");

                    _UISpiralFlash = InitializeParticleSystem("LensFlare");

                    _UISpinningDate = new List<IAnimation>();
                    // Four separate instances of the same animation, one for each spinning year
                    // digit.
                    for (int i = 0; i < 4; i++) {
                        _UISpinningDate.Add(InitializeAnimation("UINumbers"));
                    }

                    _UIBar = InitializeGraphic("UIBar");
                    _UIGreenBubbleHL = InitializeGraphic("UIGreenBubbleHL");

                    _UISpinningGlobe = InitializeAnimation("UISpinningGlobe");

                    _UIGlobeHL = InitializeGraphic("UIGlobeHL");

                    _UIDot = InitializeGraphic("UIDot");

                    _UIGreenBubbleHL = InitializeGraphic("UIGreenBubbleHL");

                    _UIDatesHL = InitializeGraphic("UIDatesHL");

                    _instruct1 = InitializeAudio("PIT_1");
                    _instruct9 = InitializeAudio("PIT_9");

                    _correctSFX = InitializeAudio("CorrectSFX");
                    _incorrectSFX = InitializeAudio("IncorrectSFX");
                    _spiralSFX = InitializeAudio("SpiralSFX");

                    // Initialize Artifacts
                    _artifactIcons = new List<IGraphic>();
                    // Names are 1-based (ArtifactIcon1, ArtifactIcon2 and so on) while the list is
                    // 0-based, hence i - 1; the highlight is created with the icon as its second
                    // argument, and both downloads are waited on before the next case.
                    for (int i = 1; i <= _numArtifacts; i++) {
                        IGraphic g = InitializeGraphic("ArtifactIcon" + i);
                        IGraphic h = InitializeGraphic("ArtifactIcon" + i + "Hi", g);

                        g.HighlightSprite = h;
                        _artifactIcons.Add(g);
                        StateManager.WaitFor(_artifactIcons[i - 1].Download());
                        StateManager.WaitFor(((IGraphic)_artifactIcons[i - 1].HighlightSprite).Download());
                    }

                    // Static pieces are optional; without locations _staticPieces stays null.
                    if (_staticPieceLocations != null) {
                        _staticPieces = new List<IGraphic>();
                        for (int i = 1; i <= _staticPieceLocations.Count; i++) {
                            IGraphic g = InitializeGraphic("StaticPiece" + i);
                            _staticPieces.Add(g);
                            StateManager.WaitFor(_staticPieces[i - 1].Download());
                        }
                    }

                    _intro = InitializeAudio("intro");

                    _correctArtifacts = new List<IGraphic>();

                    // Placed-artifact images and their highlights are loaded here but positioned
                    // and hidden only in State2 case 0.
                    for (int i = 1; i <= _numArtifacts; i++) {
                        IGraphic g = InitializeGraphic("Correct" + i);
                        IGraphic h = InitializeGraphic("Correct" + i + "Hi");

                        g.HighlightSprite = h;

                        _correctArtifacts.Add(g);
                        StateManager.WaitFor(_correctArtifacts[i - 1].Download());
                        StateManager.WaitFor(((IGraphic)_correctArtifacts[i - 1].HighlightSprite).Download());
                    }

                    break;

                case 1:
                    // place the title's graphics
                    _UIVideoScreenGrid.Location = new Point(0, 0);
                    _UIVideoScreenGrid.ZIndex = 10;

                    // Anchors the bar to the bottom edge: a bar 80 pixels high lands at y = 600 -
                    // 80 = 520.
                    _UIBar.Location = new Point (0, STAGE_HEIGHT - _UIBar.Height);
                    _UIBar.ZIndex = 20;

                    _UISpinningGlobe.Location = new Point(157, 523);
                    _UISpinningGlobe.ZIndex = 14;
                    // Highlighting the globe through HighlightableHelperMethods acts on this
                    // sprite.
                    _UISpinningGlobe.HighlightSprite = _UIGlobeHL;

                    _UIGlobeHL.Location = new Point(132, 508);
                    _UIGlobeHL.Visible = false;
                    _UIGlobeHL.ZIndex = 21;
                    _UIGlobeHL.Location = new Point(132, 508);

                    _UIGreenBubbleHL.Visible = false;
                    _UIGreenBubbleHL.ZIndex = 21;
                    _UIGreenBubbleHL.Location = new Point(280, 522);

                    _currentYear = new List<IGraphic>();
                    // Builds all five static year glyphs, hidden until State1 case 5; in the
                    // desert case {1, 5, 3, 3, 11} the glyph 3 appears twice, which is why fresh
                    // graphics are created by media name instead of reusing _dateGraphics entries.
                    for (int i = 0; i < 5; i++) {
                        _currentYear.Add(InitializeGraphic(_dateGraphics[_UINumberFrames[i]].MediaName));
                        _currentYear[i].Location = _UINumberLocations[i];
                        _currentYear[i].ZIndex = 23;
                        _currentYear[i].Visible = false;

                        // Only the four digit positions spin; the era glyph at index 4 has no
                        // animation.
                        if (i < 4) {
                            _UISpinningDate[i].Location = _UINumberLocations[i];
                            _UISpinningDate[i].ZIndex = 23;
                            _UISpinningDate[i].Loop = true;
                            _UISpinningDate[i].Play(true, i + 2, -1);
                        }
                    }

                    _UIDatesHL.Location = new Point(138, 553);
                    _UIDatesHL.ZIndex = 24;
                    _UIDatesHL.Visible = false;

                    break;

                case 2:
                        
                    // While the intro plays, the "globe" cue highlights the spinning globe and the
                    // "dates" cue moves the highlight to the dates.
                    _intro.CuePointReached += delegate(object s, CuePointReachedEventArgs e) {
                        switch(e.Text) {
                            case "globe":
                                HighlightableHelperMethods.Highlight(_UISpinningGlobe);
                                break;
                            case "dates":
                                HighlightableHelperMethods.Unhighlight(_UISpinningGlobe);
                                _UIDatesHL.Visible = true;
                                break;
                        }
                    };

                    _UISpinningGlobe.Loop = true;
                    _UISpinningGlobe.Play(true);
                    // The next case waits until the intro instruction has finished.
                    StateManager.WaitFor(AudioManager.PlayInstruction(_intro));

                    // This opacity setting isn't working.  It's not initialized at 0.
                    _UISpiral.Opacity = 0;
                    break;

                case 3:
                    _UIDatesHL.Visible = false;


                    // The flash is centred on the stage, at (400, 300).
                    _UISpiralFlash.Location = new Point(STAGE_WIDTH / 2.0, STAGE_HEIGHT / 2.0);
                    _UISpiralFlash.ZIndex = 14;
                    _UISpiralFlash.Play();

                    _UISpiral.Location = new Point(-165, -250);
                    _UISpiral.ZIndex = 13;

                    _UISpiral.FadeIn(500F, 0);
                    // _rotateSpiral is called as a registered action until case 5 unregisters it,
                    // adding 10 degrees per call; the 1700 ms delay keeps the spiral turning
                    // before case 4 shows the game background.
                    StateManager.RegisterAction(_rotateSpiral);
                    AudioManager.PlaySfx(_spiralSFX, 0.5F);

                    StateManager.WaitFor(Delay(1700));

                    break;

                case 4:
                    // Title -> InGame

                    _UIVideoScreenGrid.Visible = false;

                    // The game background sits on the lowest layer, with the static pieces one
                    // layer above.
                    _background.Location = new Point(0, 0);
                    _background.ZIndex = (int) zindexes.background;

                    if (_staticPieceLocations != null) {
                        for (int i = 0; i < _staticPieces.Count; i++) {
                            _staticPieces[i].Location = _staticPieceLocations[i];
                            _staticPieces[i].ZIndex = (int) zindexes.staticPieces;
                        }
                    }

                    break;

                case 5:
                    // Clean up title variables
                    _UISpinningGlobe.Stop();
                    // Freezes the globe on the scene's frame, one less than _UIGlobeFrame.
                    _UISpinningGlobe.Seek(_UIGlobeFrame - 1, true);
                    foreach(IAnimation anim in _UISpinningDate) {
                        anim.Stop();
                        anim.Dispose();
                    }

                    // The static year glyphs replace the disposed spinning digits in the same
                    // positions.
                    foreach (IGraphic g in _currentYear) {
                        g.Visible = true;
                    }


                    _UIDot.Location = _UIDotLocation;
                    _UIDot.ZIndex = (int)zindexes.dot;

                    // Puts each title icon in its slot on the bar; the highlight of each icon gets
                    // the offset (-3, -3).
                    for (int i = 0; i < _numArtifacts; i++) {
                        _artifactIcons[i].Location = _artifactIconLocations[i];
                        ((IGraphic)_artifactIcons[i].HighlightSprite).Location = new Point(-3, -3);
                        _artifactIcons[i].ZIndex = (int) zindexes.icons;
                    }

                    _UISpiral.Visible = false;
                    // Stops the spiral rotation that was started in case 3.
                    StateManager.UnRegisterAction(_rotateSpiral);
                    break;

                case 6:
                    StateManager.WaitFor(Delay(750));
                    break;

                case 7:
                    // We're in-game
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct1));
                    
                    // Flash the title artifacts
                    foreach(IGraphic g in _artifactIcons) {
                        // Flashing starts in the same case as the instruction that the case waits
                        // on, so the icons flash while it plays, and case 8 stops them.
                        IHighlightable icons = g;
                        HighlightableHelperMethods.StartFlashing(icons);
                    }
                    
                    break;

                case 8:
                    // Stop flashing the title artifacts
                    foreach (IGraphic g in _artifactIcons) {
                        IHighlightable icons = g;
                        HighlightableHelperMethods.StopFlashing(icons);
                    }
                    // Then plays the second instruction before case 9 moves to the game setup.
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct9));
                    break;

                case 9:
                    // Enters State 2 at interaction 0, which runs once; later artifacts re-enter
                    // at interaction 1.
                    StateManager.GoToState(2);
                    break;
            }
        }

        // Setting up the game!
        [State(2)]
        public void State2() {
            // Per-artifact setup: case 0 runs once to load the shared media, and cases 1 to 6 run
            // again for each artifact; cases 10 and 11 wait for input after a first wrong drop.
            switch (StateManager.Interaction) {
                case 0:

                    // Initialize Collider/Highlight sprites with locations
                    _UILensFlare = InitializeAnimation("UILensFlare");
                    // The lens flare download must finish before case 3 plays it.
                    StateManager.WaitFor(_UILensFlare.Download());

                    // Draggable artifacts, one per icon, each with its highlight created as its
                    // child.
                    _artifacts = new List<IGraphic>();
                    for (int i = 1; i <= _numArtifacts; i++) {
                        IGraphic g = InitializeGraphic("Artifact" + i);
                        IGraphic h = InitializeGraphic("Artifact" + i + "Hi", g);

                        g.HighlightSprite = h;
                        _artifacts.Add(g);
                        StateManager.WaitFor(_artifacts[i - 1].Download());
                        StateManager.WaitFor(((IGraphic)_artifacts[i - 1].HighlightSprite).Download());
                    }

                    // Placed-artifact images start hidden and non-interactive at their final
                    // positions, waiting for DroppedOnCorrectSlot to reveal them.
                    for (int i = 0; i < _numArtifacts; i++) {
                        _correctArtifacts[i].Visible = false;
                        _correctArtifacts[i].Disable();

                        _correctArtifacts[i].Location = _correctLocations[i];
                        ((IGraphic)_correctArtifacts[i].HighlightSprite).Location = _correctHighlightLocations[i];
                    }

                    // Initialize the common audio sequences
                    _instruct2a = InitializeAudio("PIT_2a");
                    // These shared clips are loaded once and reused by the audio sequences built
                    // for each artifact.
                    _instruct2b = InitializeAudio("PIT_2b");
                    _instruct3 = InitializeAudio("PIT_3");
                    _instruct5 = InitializeAudio("PIT_5");
                    _instruct6 = InitializeAudio("PIT_6");
                    _instruct7 = InitializeAudio("PIT_7");
                    _instruct8 = InitializeAudio("PIT_8");
                    break;

                case 1:
                    // Reset incorrect clicks for each artifact
                    if (_currentArtifact - 1 >= 0) {
                        // Skipped on the first pass: _currentArtifact is still 0 there, and the
                        // index would be -1.
                        CurrentArtifact.Dispose();
                    }
                    _incorrectClicks = 0;
                    // Advances to the next artifact; everything below builds names and indices
                    // from the new value.
                    _currentArtifact++;

                    // The spoken artifact name, used inside several sequences and watched by the
                    // handlers subscribed in case 2.
                    _artifactAudio = InitializeAudio("Artifact" + _currentArtifact);
                    StateManager.WaitFor(_artifactAudio.Download());

                    // Initialize slots
                    _slots = new List<IGraphic>();
                    // Slot names take the form Slot + artifact + _ + position, for example
                    // Slot2_3; DroppedOnIncorrectSlot reads the position back from that name.
                    for (int i = 1; i <= 3; i++) {
                        IGraphic g = InitializeGraphic("Slot" + _currentArtifact + "_" + i);
                        StateManager.WaitFor(g.Download());
                        IGraphic h = InitializeGraphic("Slot" + _currentArtifact + "_" + i + "Ro");
                        StateManager.WaitFor(h.Download());

                        g.HighlightSprite = h;
                        _slots.Add(g);
                        _slots[i - 1].Location = _slotLocations[_currentArtifact - 1][i - 1];
                        ((IGraphic)_slots[i-1].HighlightSprite).Location = _slotRolloverLocations[_currentArtifact - 1][i - 1];
                        _slots[i - 1].ZIndex = (int) zindexes.slots;

                        if (_placeSlotBehindStaticPiece != null)
                            if (_placeSlotBehindStaticPiece[_currentArtifact - 1] != null) {
                                // Lowers a slot by the dataset offset; an offset of 2 takes it
                                // from layer 3 to layer 1, below the static pieces on layer 2, and
                                // a null outer or inner list leaves the default.
                                _slots[i - 1].ZIndex -= _placeSlotBehindStaticPiece[_currentArtifact - 1][i - 1];
                            }

                        _slots[i-1].Visible = false;

                        // Marks the slot as still available; the incorrect states read this flag
                        // to decide which slots to show again or enable.
                        _slots[i-1].Vars["IncorrectlySelected"] = false;
                    }

                    // Initialize audio sequences
                    _prep1Correct = InitializeAudio("Prep" + _currentArtifact + "_1");
                    // The correct-preposition clip, whose Started handler reveals the label text.
                    StateManager.WaitFor(_prep1Correct.Download());

                    _prep2 = InitializeAudio("Prep" + _currentArtifact + "_2");
                    StateManager.WaitFor(_prep2.Download());

                    StateManager.WaitFor(_prep2.Download());

                    _targetLocAudio = InitializeAudio("TargetLocation" + _currentArtifact);
                    StateManager.WaitFor(_targetLocAudio.Download());

                    // Picks one of several congratulation clips by adding one to
                    // RandomFactory.Next(7).
                    _congrats = InitializeAudio("Congrats" + (RandomFactory.Next(7) + 1));
                    StateManager.WaitFor(_congrats.Download());

                    _targetLocationHighlight = InitializeGraphic("Target" + _currentArtifact + "Hi");
                    StateManager.WaitFor(_targetLocationHighlight.Download());

                    // Recreated on every pass, so FirstIncorrect always plays a fresh instance.
                    _UIVideoScreen = InitializeAnimation("UIVideoScreen");
                    break;

                case 2:
                    // These are new audio objects on each pass, so each subscription applies to
                    // one artifact only.
                    _artifactAudio.Started += _artifactAudio_Started;
                    _artifactAudio.Stopped += _artifactAudio_Stopped;

                    _prep1Correct.Started += _prep1Correct_Started;
                    _prep1Correct.Stopped += _prep1Correct_Stopped;

                    _targetLocAudio.Started += _targetLocAudio_Started;
                    _targetLocAudio.Stopped += _targetLocAudio_Stopped;

                    // The label is created hidden; _prep1Correct_Started makes it visible when the
                    // preposition is first spoken.
                    _targetPreposition = InitializeText();
                    _targetPreposition.SetText(_targetPrepositions[_currentArtifact - 1]);
                    _targetPreposition.Width = 200;
                    _targetPreposition.Location = new Point(300, 545);
                    _targetPreposition.FontSize = 27;
                    _targetPreposition.SetColor(0, 0, 0, 255);
                    _targetPreposition.ZIndex = (int) zindexes.prepText;
                    _targetPreposition.TextAlignment = TextAlignment.Center;
                    _targetPreposition.Visible = false;
                    break;

                case 3:
                    // Compile the audio sequence
                    // Ex: Look, it's a rose
                    // It's supposed to go in the park
                    _instruct2 = InitializeAudioSequence(_instruct2a, _artifactAudio, _instruct2b, _prep1Correct, _targetLocAudio);
                    // Order: _instruct2a, then the artifact name, _instruct2b, the correct
                    // preposition and the target location, whose handlers show the target
                    // highlight while it plays.
                    StateManager.WaitFor(_instruct2.Download());

                    // The target highlight sits on layer 1, raised by the dataset's static piece
                    // index, for example to 3 with an index of 2.
                    _targetLocationHighlight.Location = _targetHighlightLocations[_currentArtifact - 1];
                    _targetLocationHighlight.ZIndex = (int) zindexes.targetHighlight;
                    if (_staticPieceTargetIndex != null) {
                        _targetLocationHighlight.ZIndex += _staticPieceTargetIndex[_currentArtifact - 1];
                    }
                    _targetLocationHighlight.Visible = false;

                    _UILensFlare.Location = new Point(0, 0);
                    _UILensFlare.ZIndex = (int) zindexes.lensflare;
                    _UILensFlare.Play(true);

                    // A 500 ms pause lets the lens flare play before the artifact appears.
                    StateManager.WaitFor(Delay(500));
                    break;

                case 4:
                    // Setup the artifact correctly
                    _artifactIcons[_currentArtifact - 1].Dispose();

                    // The artifact's title icon is disposed, and the artifact takes its home
                    // position; replaceArtifact returns it there after any drop that is not
                    // correct.
                    CurrentArtifact.Location = _artifactLocations[_currentArtifact - 1];
                    CurrentArtifact.ZIndex = (int) zindexes.artifact;

                    CurrentArtifact.HighlightSprite.Location = _artifactHighlightLocations[_currentArtifact - 1];

                    // The press handlers read CurrentArtifact, so they always act on the artifact
                    // now in play.
                    CurrentArtifact.PressBegan += Artifact_PressBegan;
                    CurrentArtifact.PressEnded += Artifact_PressEnded;
                    CurrentArtifact.PressMoved += Artifact_PressMoved;

                    // The artifact becomes draggable, but the slots stay hidden until the
                    // instruction in case 5 has played.
                    CurrentArtifact.Dragging.IsEnabled = true;

                    CurrentArtifact.Enable();
                    break;

                case 5:
                    // Tell them what we want: "Now you try it!"  or similar
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct2));
                    break;

                case 6:
                    // Clean up State (2) 3 variables
                    _UILensFlare.Stop();
                    // Slots appear only after the instruction, and Artifact_PressBegan enables
                    // those that are visible.
                    foreach (IGraphic g in _slots) {
                        g.Visible = true;
                    }

                    break;

                // ===============
                // INCORRECT STATE
                // ===============
                case 10:
                    // Reached from FirstIncorrect case 10 after the first wrong drop; input is
                    // enabled for another attempt.
                    EnableUserInput(15000, false);
                    break;

                case 11:
                    // Holds this state while the player retries; a drop moves to another state
                    // through the press handlers.
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        // Capturing drops
        #region DragInStage

        private void Artifact_PressBegan(object sender, PressEventArgs e) {
            
            // Slots become interactive only when a drag starts, and hidden (already wrong) slots
            // stay disabled.
            foreach (IGraphic g in _slots) {
                if (g.Visible) {
                    g.Enable();
                }
            }
            // Halves the artifact while it is dragged; replaceArtifact restores its natural size.
            CurrentArtifact.Resize(CurrentArtifact.Width / 2.0, CurrentArtifact.Height / 2.0);
            // Uses Width and Height read after the Resize call; a 200 by 100 artifact halved to
            // 100 by 50 gets a registration point of (-50, -25).
            CurrentArtifact.RegPoint = new Point(-CurrentArtifact.Width / 2.0, -CurrentArtifact.Height / 2.0);

            // From the second wrong drop on, a new press enters SecondIncorrect at interaction 4,
            // which plays the put-it-here hint and enables the remaining slots.
            if (_incorrectClicks > 1) {
                StateManager.GoToState(SecondIncorrectState, FirstIncorrectState);
            }
        }

        private void Artifact_PressMoved(object sender, PressEventArgs e) {
            // Clears every slot highlight, then highlights only the one under the artifact, so at
            // most one slot is highlighted at a time.
            _slots.ForEach(s => HighlightableHelperMethods.Unhighlight(s));
            IGraphic intendedSlot = IntendedSlot(CurrentArtifact);
            if (intendedSlot != null) HighlightableHelperMethods.Highlight(intendedSlot);
        }

        private void Artifact_PressEnded(object sender, PressEventArgs e) {
            IGraphic intendedSlot = IntendedSlot(CurrentArtifact);

            // A drop away from every slot sends the artifact back home with no penalty.
            if (intendedSlot == null) {
                replaceArtifact();
            }
            else {
                // The dragged artifact is hidden on any slot drop; a correct drop shows the placed
                // image, and a wrong drop brings the artifact back later through replaceArtifact.
                CurrentArtifact.Visible = false;
                CurrentArtifact.HighlightSprite.Visible = false;

                // Only index 0 passes the check, so a drop counts as correct exactly when it lands
                // on the first slot.
                for (int i = 0; i < 3; i++) {
                    if (_slots[i] == intendedSlot && i == 0) {
                        DroppedOnCorrectSlot();
                        return;
                    }
                }
                DroppedOnIncorrectSlot(intendedSlot);
            }
        }

        private IGraphic IntendedSlot(IGraphic artifact) {
            // Picks the visible, colliding slot with the largest overlap, so an artifact that
            // touches two slots goes to the one it covers more.
            IGraphic fingeredSlot = null; // the slot we're touching with our little bitty fingers!
            Rect area = new Rect(0, 0, 0, 0);
            foreach (IGraphic g in _slots) {
                if (g.Visible && artifact.IsCollidingWith(g)) {

                    Rect slotRect = g.ScreenRect;
                    Rect artifactRect = artifact.ScreenRect;
                    Rect intersection = slotRect.Intersection(artifactRect);

                    // The comparison is strict, so when two slots overlap by the same area the
                    // earlier one in _slots is kept; for example, overlaps of 40 and 25 pick the
                    // first slot.
                    if (intersection.Area > area.Area) {
                        area = intersection;
                        fingeredSlot = g;
                    }
                }
            }

            // A collision with zero overlap area still counts as no slot.
            if (area.Area == 0) fingeredSlot = null;
            return fingeredSlot;
        }
        #endregion

        private void DroppedOnCorrectSlot() {
            // Input stays off until the Correct state ends and a later state enables it again.
            DisableUserInput(true);
            AudioManager.Play(_correctSFX);

            _correctArtifacts[_currentArtifact - 1].Visible = true;
            _correctArtifacts[_currentArtifact - 1].ZIndex = (int) zindexes.artifact;
            if (_placeCorrectBehindStaticPiece != null) {
                // Lowers the placed image by the dataset offset, so that a static piece can cover
                // part of it.
                _correctArtifacts[_currentArtifact - 1].ZIndex -= _placeCorrectBehindStaticPiece[_currentArtifact - 1];
            }

            // Zero wrong drops, like any count above 2, falls to the default Gold; one wrong drop
            // gives Silver and two give Bronze.
            switch(_incorrectClicks) {
                case 1: RewardManager.AddBoosterBit(BoosterBitColor.Silver); break;
                case 2: RewardManager.AddBoosterBit(BoosterBitColor.Bronze); break;
                default:RewardManager.AddBoosterBit(BoosterBitColor.Gold); break;
            }
           
            StateManager.GoToState(CorrectState);
        }

        private void DroppedOnIncorrectSlot(IGraphic slot) {
            // With slot names such as Slot3_2, the character at index 6 is the slot position, here
            // 2; this holds only while the artifact number is a single digit.
            _slotClicked = System.Convert.ToInt32(slot.MediaName.Substring(6, 1));
            DisableUserInput(true);
            // The count goes up before the state change, so FirstIncorrect case 3 sees 2 on the
            // second wrong drop.
            _incorrectClicks++;
            StateManager.GoToState(FirstIncorrectState);
        }

        #region MarkAudioComplete

        /// <summary>
        /// Flashes the exit button for as long as the closing PIT_LetsGo clip plays;
        /// AudioManager_AudioStopped stops the flashing.
        /// </summary>
        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e) {
            string audioName = e.Audio.AudioName;

            switch (audioName) {
                case "PIT_LetsGo":
                    NavBar.StartFlashing(NavBarButton.Exit);
                    break;
            }
        }

        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e) {
            string audioName = e.Audio.AudioName;

            switch (audioName) {
                case "PIT_LetsGo":
                    NavBar.StopFlashing(NavBarButton.Exit);
                    break;
            }
        }

        /// <summary>
        /// Shows or hides the globe and date highlights on paired cue names, such as globe and
        /// globeEND.
        /// </summary>
        public void AudioManager_CuePointReached(object sender, CuePointReachedEventArgs e) {
            switch (e.Text) {
                case "globe":
                    _UIGlobeHL.Visible = true;
                    break;

                case "globeEND":
                    _UIGlobeHL.Visible = false;
                    break;

                case "date":
                    _UIDatesHL.Visible = true;
                    break;

                case "dateEND":
                    _UIDatesHL.Visible = false;
                    break;
            }
        }
        #endregion


        /// <summary>
        /// Subscribed in SecondIncorrect case 4: while the put-it-here prompt plays, the placed
        /// image of the current artifact is highlighted.
        /// </summary>
        private void _instruct7_Started(object sender, AudioEventArgs e) {
            HighlightableHelperMethods.Highlight(_correctArtifacts[_currentArtifact - 1]);
        }

        private void _instruct7_Stopped(object sender, AudioEventArgs e) {
            HighlightableHelperMethods.Unhighlight(_correctArtifacts[_currentArtifact - 1]);
        }

        /// <summary>
        /// While a wrong drop is being explained, _madeIncorrectChoice keeps the target highlight
        /// off, because that feedback also plays the target location clip.
        /// </summary>
        private void _targetLocAudio_Stopped(object sender, AudioEventArgs e) {
            if (!_madeIncorrectChoice)
                _targetLocationHighlight.Visible = false;
        }

        private void _targetLocAudio_Started(object sender, AudioEventArgs e) {
            if (!_madeIncorrectChoice)
                _targetLocationHighlight.Visible = true;
        }

        private void _prep1Correct_Stopped(object sender, AudioEventArgs e) {
            _UIGreenBubbleHL.Visible = false;
        }

        /// <summary>
        /// Reveals the preposition label the first time the clip plays; the green bubble appears
        /// only during the congratulation after placement.
        /// </summary>
        private void _prep1Correct_Started(object sender, AudioEventArgs e) {
            _targetPreposition.Visible = true;
            if (_artifactPlaced)
                _UIGreenBubbleHL.Visible = true;
        }

        /// <summary>
        /// Highlights the placed artifact while its name is spoken, but only once _artifactPlaced
        /// is set in the Correct state.
        /// </summary>
        private void _artifactAudio_Started(object sender, AudioEventArgs e) {
            if (_artifactPlaced) {
                HighlightableHelperMethods.Highlight(_correctArtifacts[_currentArtifact - 1]);
            }
        }

        private void _artifactAudio_Stopped(object sender, AudioEventArgs e) {
            if (_artifactPlaced) {
                HighlightableHelperMethods.Unhighlight(_correctArtifacts[_currentArtifact - 1]);
            }
        }

        private void replaceArtifact() {
            // Animates the artifact back to its natural size over 500 ms, undoing the halving done
            // in Artifact_PressBegan.
            CurrentArtifact.ResizeTo(CurrentArtifact.NaturalWidth,
                                     CurrentArtifact.NaturalHeight,
                                     500,
                                     EaseType.Out,
                                     0,
                                     true);
            // Resets the registration point that Artifact_PressBegan moved to the artifact's
            // centre.
            CurrentArtifact.RegPoint = new Point(0,
                                                 0);
            // Slides the artifact back over the same 500 ms and resets its layer and highlight so
            // it can be dragged again.
            CurrentArtifact.SlideTo(_artifactLocations[_currentArtifact - 1], 500, 0);

            CurrentArtifact.ZIndex = (int) zindexes.artifact;
            CurrentArtifact.HighlightSprite.Location = _artifactHighlightLocations[_currentArtifact - 1];

            CurrentArtifact.Visible = true;
            CurrentArtifact.Enable();
        }

        private string fixSkillStr(string skillStr) {
            // Builds the mastery key: "Next To" becomes "next_to" and "It's Under" becomes
            // "its_under".
            string ret = skillStr.ToLower();
            ret = ret.Replace(" ", "_");
            ret = ret.Replace("'", "");
            return ret;
        }

        #region First Incorrect State

        [State(FirstIncorrectState)]
        public void FirstIncorrect() {
            // Feedback for a wrong drop: sound, an explanation naming the chosen preposition,
            // removal of that slot, then either the move to SecondIncorrectState or a helper video
            // and a retry through State 2.
            switch(StateManager.Interaction) {
                // Pick the audio
                case 0:
                    // Turns input off and sets _madeIncorrectChoice so the target highlight stays
                    // hidden during this feedback.
                    DisableUserInput(true);
                    _madeIncorrectChoice = true;
                    // The middle clip is the preposition of the wrong slot, for example Prep3_2
                    // for slot 2 of artifact 3.
                    _incorrect = InitializeAudioSequence(_instruct3, _artifactAudio, InitializeAudio("Prep" + _currentArtifact + "_" + _slotClicked), _targetLocAudio);
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.Play(_incorrectSFX));
                    break;
                case 2:
                    // Waits for the full explanation before the slot is removed.
                    StateManager.WaitFor(AudioManager.Play(_incorrect));
                    break;

                // Clean up slot
                case 3:
                    // The chosen slot is flagged, disabled and hidden, so IntendedSlot ignores it;
                    // with three slots and one correct, two wrong drops leave only the correct
                    // slot.
                    _slots[_slotClicked - 1].Vars["IncorrectlySelected"] = true;
                    _slots[_slotClicked - 1].Disable();

                    _slots[_slotClicked - 1].Visible = false;
                    _slots[_slotClicked - 1].HighlightSprite.Visible = false;

                    // The second wrong drop skips the video and goes on to SecondIncorrectState;
                    // after the first, _instruct5 leads into the video cases.
                    if (_incorrectClicks == 2)
                        StateManager.GoToState(SecondIncorrectState);
                    else
                        StateManager.WaitFor(AudioManager.Play(_instruct5));
                    break;

                // Video (declare here)
                case 4:
                    _UIVideoScreen.Location = new Point(0, 0);
                    _UIVideoScreen.ZIndex = (int) zindexes.videoScreenAnim;
                    _UIVideoScreen.Loop = false;
                    // Blank out all other screen elements
                    _correctArtifacts.ForEach(artifact => artifact.Visible = false);

                    // Placed images are hidden so the screen animation can play over a clear
                    // scene; the case waits for the animation to finish.
                    StateManager.WaitFor(_UIVideoScreen.Play(true, -1, -1));

                    break;

                // Video (init)
                case 5:
                    // Shows again only the artifacts already placed before the current one,
                    // indices 0 to _currentArtifact - 2.
                    for (int i = 0; i < _currentArtifact - 1; i++) {
                        _correctArtifacts[i].Visible = true;
                    }

                    // Static pieces and slots are hidden while the video plays, then restored in
                    // case 7.
                    if (_staticPieceLocations != null) {
                        foreach (IGraphic g in _staticPieces) {
                            g.Visible = false;
                        }
                    }

                    foreach (IGraphic g in _slots) {
                        g.Visible = false;
                    }

                    _UIVideoScreenGrid.Visible = true;
                    // One helper video per artifact, named Prep plus the artifact number.
                    _helperVideo = InitializeVideo("Prep" + _currentArtifact);
                    break;

                // Video (play)
                case 6:
                    // Sizes the video to 720 by 480 with its registration point at its centre, so
                    // it is centred at (400, 260).
                    _helperVideo.Resize(720, 480);
                    _helperVideo.Location = new Point(400, 260);
                    _helperVideo.RegPoint = new Point(360, 240);
                    _helperVideo.ZIndex = (int) zindexes.video;
                    StateManager.WaitFor(_helperVideo.Play());
                    break;

                // Video (close)
                case 7:
                    // Closes the video and restores the scene; only slots not flagged as wrong are
                    // shown again.
                    _UIVideoScreen.Visible = false;
                    _UIVideoScreenGrid.Visible = false;
                    _helperVideo.Visible = false;
                    _helperVideo.Dispose();

                    if (_staticPieceLocations != null) {
                        foreach (IGraphic g in _staticPieces) {
                            g.Visible = true;
                        }
                    }

                    foreach (IGraphic g in _slots) {
                        if (!(((bool)g.Vars["IncorrectlySelected"])))
                            g.Visible = true;
                    }
                    break;

                case 8:
                    // Reset the object's position and redo its audio
                    StateManager.WaitFor(AudioManager.Play(_instruct6));
                    break;

                case 9:
                    // Clears the flag before _instruct2 plays, so the target highlight shows again
                    // during the repeated instruction.
                    _madeIncorrectChoice = false;
                    // Sends the artifact home before the instruction is repeated.
                    replaceArtifact();
                    StateManager.WaitFor(AudioManager.Play(_instruct2));
                    break;

                case 10:
                    // Slots are disabled until the next drag starts, then re-enabled by
                    // Artifact_PressBegan.
                    foreach (IGraphic g in _slots) {
                        g.Disable();
                    }
                    // Resumes State 2 at interaction 10, which enables input and then holds at
                    // interaction 11.
                    StateManager.GoToState(2, 10);
                    break;
            }
        }

        #endregion

        #region Second Incorrect State

        [State(SecondIncorrectState)]
        public void SecondIncorrect() {
            // Stronger hint after two wrong drops: repeat the object's name, wait for a press,
            // then name the correct preposition and location and let the player drop again.
            switch(StateManager.Interaction) {
                case 0:
                    _madeIncorrectChoice = false;
                    // A short sequence made of the opening line and the artifact's name.
                    _clickObject = InitializeAudioSequence(_instruct2a,
                                                           _artifactAudio);
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_clickObject));
                    break;
                case 2:
                    // Disables the slots and sends the artifact home, then enables input; the next
                    // press jumps to case 4 through Artifact_PressBegan.
                    foreach (IGraphic g in _slots) {
                        g.Disable();
                    }

                    replaceArtifact();
                    EnableUserInput(15000, false);
                    break;
                case 3:
                    // Holds until Artifact_PressBegan moves this state to interaction 4.
                    StateManager.RepeatInteraction();
                    break;

                case 4:
                    // The hint sequence is _instruct7, the correct preposition and the target
                    // location; _madeIncorrectChoice is false here, so the target highlight shows.
                    _putItHere = InitializeAudioSequence(_instruct7, _prep1Correct, _targetLocAudio);

                    // These handlers highlight the current placed artifact while _instruct7 plays.
                    _instruct7.Started += _instruct7_Started;
                    _instruct7.Stopped += _instruct7_Stopped;
                    break;

                case 5:
                    // The play call is not handed to WaitFor, so this step sets no wait on the
                    // clip.
                    AudioManager.Play(_putItHere);
                    break;

                case 6:
                    // Re-enables only the slots that were not flagged as wrong.
                    foreach (IGraphic g in _slots) {
                        if (!((bool)g.Vars["IncorrectlySelected"]))
                            g.Enable();
                    }

                    EnableUserInput(15000, false);
                    break;

                default:
                    // Holds in this state until a drop leads to another state.
                    StateManager.RepeatInteraction();
                    break;
            }
        }


        #endregion

        [State(CorrectState)]
        public void Correct() {
            // After a correct drop: clear the slots, praise and restate the placement, record
            // mastery, then go to the next artifact or to the finale.
            switch(StateManager.Interaction) {
                case 0:
                    // The slots are disposed here, and State2 case 1 builds a new set for the next
                    // artifact.
                    foreach (IGraphic g in _slots) {
                        g.Dispose();
                    }

                    // Set before the clips play, so the artifact name and preposition handlers
                    // highlight the placed image and the green bubble.
                    _artifactPlaced = true;
                    StateManager.WaitFor(AudioManager.Play(_correctSFX));
                    break;
                case 1:
                    // The congratulation is followed by a restatement: _instruct3, the artifact
                    // name, the preposition and the target location.
                    AudioSequence endOfArtifactSuccess = InitializeAudioSequence(_congrats, 
                                                                                 _instruct3, 
                                                                                 _artifactAudio, 
                                                                                 _prep1Correct, 
                                                                                 _targetLocAudio);
                    StateManager.WaitFor(AudioManager.Play(endOfArtifactSuccess));
                    break;
                case 2:
                    // Counts as mastered only with zero wrong drops; Dictionary.Add throws if two
                    // artifacts' prepositions give the same key.
                    if (_incorrectClicks == 0)
                        _masteryScoresData.Add(fixSkillStr(_targetPrepositions[_currentArtifact - 1])
                                                           , true);
                    else
                        _masteryScoresData.Add(fixSkillStr(_targetPrepositions[_currentArtifact - 1]), false);

                    // Clears placement state so the next artifact's clips do not highlight
                    // anything.
                    _artifactPlaced = false;
                    _targetPreposition.SetText(string.Empty);
                    _targetPreposition.Dispose();

                    // After the last artifact (for example 4 of 4) goes to the finale; otherwise
                    // returns to State2 interaction 1 to load the next one.
                    if (_currentArtifact >= _numArtifacts)
                        StateManager.GoToState(FinaleState);
                    else
                        StateManager.GoToState(2, 1);

                    break;
            }
        }

        /// <summary>
        /// Filled by Correct case 2 and submitted in Finale case 7, keyed by the fixSkillStr form
        /// of each preposition.
        /// </summary>
        private Dictionary<string, bool> _masteryScoresData = new Dictionary<string, bool>();

        [State(FinaleState)]
        public void Finale() {
            // Closing sequence: instruction, spiral, still background, fireworks video, mastery
            // submission, then the completion state.
            switch(StateManager.Interaction) {
                case 0:
                    // Clean up the target's preposition stuff
                    _targetPreposition.Dispose();
                    // Loads the closing clip that ActivityComplete plays and that the AudioStarted
                    // override reacts to by name.
                    _letsGo = InitializeAudio("PIT_LetsGo");
                    _finaleBackground = InitializeGraphic("FireworksStill");
                    _fireworks = InitializeVideo("Fireworks");
                    break;

                case 1:
                    // Waits for the finale instruction before the spiral appears.
                    StateManager.WaitFor(AudioManager.Play(_instruct8));
                    break;

                case 2:
                    // Opacity is reset to 0 so that the fade in the next case starts from
                    // transparent.
                    _UISpiral.Visible = true;
                    _UISpiral.Opacity = 0; // because this opacity setting only works occasionally
                    break;

                case 3:
                    // Restarts the spiral rotation, which case 5 stops again, and holds for 1500
                    // ms.
                    StateManager.RegisterAction(_rotateSpiral);
                    _UISpiral.FadeIn(500, 0);
                    StateManager.WaitFor(Delay(1500));
                    break;

                case 4:
                    // The fireworks still is placed on layer 10, below the spiral at 13, so it
                    // appears once the spiral is hidden.
                    _finaleBackground.Location = new Point(0, 0);
                    _finaleBackground.ZIndex = 10;
                    break;
                
                case 5:
                    // Hides the spiral and unregisters its rotation, mirroring State1 case 5.
                    _UISpiral.Visible = false;
                    StateManager.UnRegisterAction(_rotateSpiral);
                    break;

                case 6:
                    _finaleBackground.Visible = false;
                    // Swaps the still frame for the fireworks video, stretched to the full 800 by
                    // 600 stage, and waits for it to end.
                    _fireworks.Location = new Point(0, 0);
                    _fireworks.Resize(STAGE_WIDTH, STAGE_HEIGHT);
                    _fireworks.ZIndex = 10;
                    StateManager.WaitFor(_fireworks.Play());
                    break;

                case 7:
                    // Submits one result per artifact that reached the Correct state.
                    SetMasteryScoresData(_masteryScoresData);
                    break;

                case 8:
                    StateManager.GoToState(ActivityCompleteState);
                    break;
            }
        }

        [State(ActivityCompleteState)]
        public void ActivityComplete() {
            // Final state: sets the nav bar, enables input and plays the closing prompt, then
            // holds.
            switch (StateManager.Interaction) {
                case 0:
                    NavBar.EnableButton(NavBarButton.Exit, false);
                    NavBar.LegacyShow(false, false);

                    EnableUserInput(15000, false);
                    break;
                case 1:
                    // Not awaited; the exit button flashes while this clip plays, through the
                    // audio overrides.
                    AudioManager.PlayInstruction(_letsGo);
                    break;

                default:
                    // Holds the activity here.
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Layer order for the sprites; the title code uses matching literal numbers, and dataset
        /// offsets are added to or subtracted from the game layers 1 to 4 to tuck pieces behind one
        /// another.
        /// </summary>
        public enum zindexes {
            background = 0,
            targetHighlight = 1,
            staticPieces = 2,
            slots = 3,
            artifact = 4,
            videoScreen = 10,
            videoScreenAnim = 11,
            video = 12,
            spiral = 13,
            globe = 14,
            bar = 20,
            greenHL = 21,
            prepText = 22,
            date = 23,
            dot = 24,
            icons = 25,
            lensflare = 26,
            finale = 30
        }

        /// <summary>
        /// Called as a registered action; each call turns the spiral 10 degrees further.
        /// </summary>
        private void _rotateSpiral() {
            _UISpiral.Rotate(_UISpiral.Rotation + 10, false);
        }

        /// <summary>
        /// Selects one of four scenes from the dataset number; DataSet 6 gives 6 % 4 = 2, the case
        /// marked farm.
        /// </summary>
        private int getSceneType() {
            return DataSet % 4;
        }

        /// <summary>
        /// Called from State1 case 0: resets the artifact counter, loads the year glyphs, picks
        /// scene-specific year, globe and dot values and copies the dataset layout into fields.
        /// </summary>
        private void initActivity() {
            // Starts at 0 so the first pass through State2 case 1 increments it to 1 before use.
            _currentArtifact = 0;

            // Initialize the date thing
            _dateGraphics = new List<IGraphic>();
            // Loads twelve glyphs in index order, so an index in _UINumberFrames picks glyph i,
            // with 10 for BCE and 11 for CE.
            for (int i = 0; i < 12; i++) {
                string str = "" + i;

                if (i == 10) str = "BCE";
                if (i == 11) str = "CE";

                IGraphic g = InitializeGraphic("UIDates" + str);
                StateManager.WaitFor(g.Download());
                _dateGraphics.Add(g);
            }

            // Initialize specific artifact stuff
            switch (getSceneType()) {
                // Each scene sets five glyph indices, the globe frame plus one and the dot
                // position; a DataSet value that is negative would give a negative remainder,
                // match none of these cases and leave them unset.
                case 0: //park
                    _UINumberFrames = new List<int> { 1, 3, 2, 4, 10 };
                    _UIGlobeFrame = 6;
                    _UIDotLocation = new Point(181, 539);
                    break;

                case 1://desert
                    _UINumberFrames = new List<int> { 1, 5, 3, 3, 11 };
                    _UIGlobeFrame = 5;
                    _UIDotLocation = new Point(181, 530);
                    break;

                case 2: // farm
                    _UINumberFrames = new List<int> { 1, 8, 7, 5, 11 };
                    _UIGlobeFrame = 1;
                    _UIDotLocation = new Point(172, 536);
                    break;

                case 3://snow
                    _UINumberFrames = new List<int> { 0, 8, 9, 7, 11 };
                    _UIGlobeFrame = 10;
                    _UIDotLocation = new Point(184, 535);
                    break;
            }

            // Initialize all the "Containers" that PutItThereDataProvider supplied.

            _artifactIconLocations = _data.ArtifactIconLocations;
            // The lists are shared with the dataset object, not copied.
            _artifactLocations = _data.ArtifactLocations;
            _artifactHighlightLocations = _data.ArtifactHighlightLocations;
            _targetHighlightLocations = _data.TargetHighlightLocations;
            _correctLocations = _data.CorrectLocations;
            _correctHighlightLocations = _data.CorrectHighlightLocations;
            // These three static-piece lists, and the slot and placed-image offset lists, may be
            // null; the code above checks each of them before use.
            _staticPieceLocations = _data.StaticPieceLocations;
            _slotLocations = _data.SlotLocations;
            _slotRolloverLocations = _data.SlotRolloverLocations;
            _staticPieceTargetIndex = _data.StaticPieceTargetIndex;
            _targetPrepositions = _data.TargetPrepositions;
            _placeSlotBehindStaticPiece = _data.PlaceSlotBehindStaticPiece;
            _placeCorrectBehindStaticPiece = _data.PlaceCorrectBehindStaticPiece;
        }
    }
}
