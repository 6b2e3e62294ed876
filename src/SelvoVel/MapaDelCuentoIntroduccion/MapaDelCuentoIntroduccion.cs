/*
 * Runs a story-map activity as a chain of numbered states. Each state handler switches on
 * StateManager.Interaction, does one step per case and usually hands an animation, video or audio
 * to StateManager.WaitFor. Intro plays a splash and an intro video; when DataSet is greater than 1
 * it stops there and shows only the final instruction, otherwise it builds a map of five boxes and
 * goes to Play. Play enables the zoom box chosen by _clickCount, and pressing it opens that box's
 * view state, which zooms in, narrates, plays media, leaves a small icon behind and increments
 * _clickCount. After the fifth view, End plays the outro and flashes LetsGo, whose handler
 * releases media through DisposeAll.
 */
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Sprites;

namespace SelvoVel.MapaDelCuentoIntroduccion
{
    /// <summary>
    /// Activity whose states are registered by [State] attributes on its public methods. Most
    /// graphics, videos and clips are created in step 0 of the state that first needs them, so many
    /// fields stay null until that state has run.
    /// </summary>
    [ProductFeature(Product.Espanol)]
    [ActivityVisibility(ReleaseLevel.Feature, ReleaseVisibility.None)]
    [ActivitySequenceName("MapaParaCuentos")]
    public class MapaDelCuentoIntroduccion : Activity
    {
        //state
        protected const int Intro = 1;
        /// <summary>
        /// Play (2) is the hub state. ViewPersonajes through ViewSolucion (3 to 7) belong to map
        /// boxes 1 to 5 in the order Play offers them (_clickCount 0 to 4), and End (8) follows
        /// after all five.
        /// </summary>
        protected const int Play = 2;
        protected const int ViewPersonajes = 3;
        protected const int ViewEscenario = 4;
        protected const int ViewProblema = 5;
        protected const int ViewTrama = 6;
        protected const int ViewSolucion = 7;
        protected const int End = 8;


        //layers
        private const int Layer1 = 1;
        /// <summary>
        /// Z-order used below: background 1, base boxes 2, idle zoom boxes 3, zoom highlight
        /// sprites and small icons 4, arrows 5, splash and gray background 6, zoomed box with its
        /// video or large icons 7, Trama highlight frames 8, outro 9. Raising a zoom box from 3 to
        /// 7 is what lifts it over the gray layer.
        /// </summary>
        private const int Layer2 = 2;
        private const int Layer3 = 3;
        private const int Layer4 = 4;
        private const int Layer5 = 5;
        private const int Layer6 = 6;
        private const int Layer7 = 7;
        private const int Layer8 = 8;
        private const int Layer9 = 9;

        //animation speed
        private const int ZoomFadeSpeed = 800;
        /// <summary>
        /// Passed as the duration argument of FadeIn, FadeOut, ResizeTo and MoveTo. ZoomSpeed
        /// drives zooming in and shrinking back, ZoomFadeSpeed the crossfade from large to small,
        /// and IconFadeInSpeed the video or large icon appearing over a zoomed box.
        /// </summary>
        private const int ZoomSpeed = 500;
        private const int IconFadeInSpeed = 600;

        #region Locations

        /// <summary>
        /// Off-screen point where the gray background is parked while its fade-out starts in
        /// SetupIntroGraphics.
        /// </summary>
        private readonly Point _hidePoint = new Point(-2000, -2000);
        /// <summary>
        /// Locations given to frame graphics right after they are created around another sprite: -5
        /// for the large video frames, -4 for the Trama large frames and -3 for the small icon
        /// frames. They are never animated afterwards.
        /// </summary>
        private readonly Point _framePointLg = new Point(-5, -5);
        private readonly Point _framePointTrama = new Point(-4, -4);
        private readonly Point _framePointSm = new Point(-3, -3);

        #endregion

        private bool _firstClick = true;

        //Videos
        private IVideo _introVideo;
        /// <summary>
        /// Each view video is created in its state's step 0 and disposed in that state's last step.
        /// _outroVideo is disposed only in DisposeAll.
        /// </summary>
        private IVideo _outroVideo;
        private IVideo _personajeVideo;
        private IVideo _escenarioVideo;
        private IVideo _problemaVideo;
        private IVideo _solucionVideo;
        private IVideo _trama1Video;
        private IVideo _trama2Video;
        private IVideo _trama3Video;

        /// <summary>
        /// _splashScreen is created on both paths; the other three only on the full path, so they
        /// stay null when _isOnlyVideoDataset is set.
        /// </summary>
        private IGraphic _splashScreen;
        private IGraphic _arrows;
        private IGraphic _background;
        private IGraphic _grayBackground;

        /// <summary>
        /// Base map boxes on Layer2. They flash and highlight, but the press handlers are attached
        /// to the zoom copies below, not to these.
        /// </summary>
        private IGraphic _mapBox1;
        private IGraphic _mapBox2;
        private IGraphic _mapBox3;
        private IGraphic _mapBox4;
        private IGraphic _mapBox5;

        /// <summary>
        /// Zoom copies of the boxes. Until pressed they sit on Layer3 at .01 opacity and 0.49 scale
        /// (0.92 for box 4). Their view state raises them to Layer7, makes them opaque and scales
        /// them to 1, then returns them to opacity 0 and Layer3.
        /// </summary>
        private IGraphic _mapBox1Zoom;
        private IGraphic _mapBox2Zoom;
        private IGraphic _mapBox3Zoom;
        private IGraphic _mapBox4Zoom;
        private IGraphic _mapBox5Zoom;

        /// <summary>
        /// Small icons left on the map after each view. Each is faded in at the exact point where
        /// the shrinking video or large icon ends its move.
        /// </summary>
        private IGraphic _personajesIconSm;
        private IGraphic _escenarioIconSm;
        private IGraphic _problemaIconSm;
        private IGraphic _tramaIconBegSm;
        private IGraphic _tramaIconMidSm;
        private IGraphic _tramaIconEndSm;
        private IGraphic _solucionIconSm;

        /// <summary>
        /// Large frames are created around the video or large icon they belong to; small frames are
        /// created around the small icon.
        /// </summary>
        private IGraphic _personajesFrameLg;
        private IGraphic _escenarioFrameLg;
        private IGraphic _problemaFrameLg;
        private IGraphic _tramaBegFrameLg;
        private IGraphic _tramaMidFrameLg;
        private IGraphic _tramaEndFrameLg;
        private IGraphic _solucionFrameLg;

        private IGraphic _personajesFrameSm;
        private IGraphic _escenarioFrameSm;
        private IGraphic _problemaFrameSm;
        private IGraphic _tramaBegFrameSm;
        private IGraphic _tramaMidFrameSm;
        private IGraphic _tramaEndFrameSm;
        private IGraphic _solucionFrameSm;

        /// <summary>
        /// Trama highlight frames. AudioManager_AudioStarted shows each one when its MapBox4 clip
        /// starts, and ViewTrama hides it again after the matching segment video.
        /// </summary>
        private IGraphic _tramaBegFrameHi;
        private IGraphic _tramaMidFrameHi;
        private IGraphic _tramaEndFrameHi;

        private IGraphic _tramaIconBegLg;
        private IGraphic _tramaIconMidLg;
        private IGraphic _tramaIconEndLg;

        /// <summary>
        /// Number of views completed, from 0 to 5. Play uses it to pick the next box and goes to
        /// End at 5; it is reset only on the full Intro path.
        /// </summary>
        private int _clickCount;

        /// <summary>
        /// True when DataSet is greater than 1. The activity then plays only the splash, the intro
        /// video and the final instruction, and never creates the map graphics or narration.
        /// DisposeAll uses it to choose what to release.
        /// </summary>
        private bool _isOnlyVideoDataset;

        //Audios
        private AudioSequence _mapBoxAudioSequence;

        /// <summary>
        /// Instruct1, registered as the last instruction when the intro video ends.
        /// AudioManager_AudioStopped unhighlights the boxes when it stops.
        /// </summary>
        private IAudio _introAudio;

        /// <summary>
        /// _mapBoxAudioSequence is rebuilt in step 0 of every view state and played in step 3, or
        /// step 2 for Trama. These three clips narrate the Trama segments one at a time.
        /// </summary>
        private IAudio _mapBox4Audio1;
        private IAudio _mapBox4Audio2;
        private IAudio _mapBox4Audio3;

        /// <summary>
        /// Title and description clips are created per view state, so all ten are null until their
        /// state runs. DisposeAll releases every one of them on the full path.
        /// </summary>
        private IAudio _mapBox1TitleAudio;
        private IAudio _mapBox2TitleAudio;
        private IAudio _mapBox3TitleAudio;
        private IAudio _mapBox4TitleAudio;
        private IAudio _mapBox5TitleAudio;

        private IAudio _mapBox1ViewAudio;
        private IAudio _mapBox2ViewAudio;
        private IAudio _mapBox3ViewAudio;
        private IAudio _mapBox4ViewAudio;
        private IAudio _mapBox5ViewAudio;
        /// <summary>
        /// Instruct2, loaded in Intro step 5 on the video-only path or in End step 0 otherwise. It
        /// is played as an instruction just before LetsGo starts flashing.
        /// </summary>
        private IAudio _finalAudio;

        /// <summary>
        /// Read-only access for derived types to _clickCount and the five zoom boxes.
        /// </summary>
        protected int test_clickCount
        {
            get
            {
                return _clickCount;
            }
        }

        protected IGraphic test_mapBox1Zoom
        {
            get { return _mapBox1Zoom; }
        }

        protected IGraphic test_mapBox2Zoom
        {
            get { return _mapBox2Zoom; }
        }

        protected IGraphic test_mapBox3Zoom
        {
            get { return _mapBox3Zoom; }
        }

        protected IGraphic test_mapBox4Zoom
        {
            get { return _mapBox4Zoom; }
        }

        protected IGraphic test_mapBox5Zoom
        {
            get { return _mapBox5Zoom; }
        }

        /// <summary>
        /// Only forwards dependencies; all setup waits for Intro step 0.
        /// </summary>
        public MapaDelCuentoIntroduccion(ActivityDependencies dependencies)
            : base(dependencies)
        {
        }

        /// <summary>
        /// Step 0 chooses the path from DataSet and creates what that path needs. Steps 1 to 4 show
        /// the splash, swap it for the intro video and play it. Steps 5 and 6 either hand off to
        /// Play, or on the video-only path end with Instruct2 and the LetsGo button. Interactions
        /// past 6 are repeated.
        /// </summary>
        [State(Intro)]
        public void Intro_State()
        {
            // Interaction selects the step; any value without a case calls RepeatInteraction.
            switch (StateManager.Interaction)
            {
                case 0:
                    // A DataSet of 2 or more selects the video-only path; 0 or 1 builds the full
                    // map.
                    if (DataSet > 1)
                    {
                        _isOnlyVideoDataset = true;
                    }
                    else
                    {
                        // The zoom boxes from InitZoomingGraphics must exist before
                        // ClickOnMapBoxAction attaches press handlers to them.
                        InitIntroGraphics();
                        InitMapBoxGraphics();
                        InitZoomingGraphics();
                        InitIntroActivityAudio();
                        ClickOnMapBoxAction();

                        _clickCount = 0;
                    }; 

                    // The splash and intro video are needed on both paths, so they are created
                    // outside the branch.
                    _splashScreen = InitializeGraphic("MDC_splashscreen_intro");
                    InitIntroVideo();                    
                break;
                case 1:
                    // Placement happens one step after creation. On the full path this step also
                    // lays out the backdrop and the gray layer.
                    _splashScreen.Location = Point.Origin;

                    if (!_isOnlyVideoDataset)
                    {
                        SetupIntroGraphics();
                    }

                    // Holds the splash on screen for Delay(1000) before the video is placed.
                    StateManager.WaitFor(Delay(1000));
                break;
                case 2:
                    _introVideo.Location = Point.Origin;
                    // ZIndex 5 sits below the splash, which the full path puts on Layer6, so the
                    // video is uncovered as the splash fades out.
                    _introVideo.ZIndex = 5;
                    StateManager.WaitFor(_splashScreen.FadeOut(500));
                break;
                case 3:
                    StateManager.WaitFor(_introVideo.Play());
                break;
                case 4:
                    // Fading out uncovers the map laid out in step 1. The video-only path has no
                    // map, so the video is left as it is.
                    if (!_isOnlyVideoDataset)
                    {
                        StateManager.WaitFor(_introVideo.FadeOut(500));
                    }
                break;
                case 5:
                    if (!_isOnlyVideoDataset)
                    {
                        // When Instruct1 stops, AudioManager_AudioStopped unhighlights the boxes.
                        // The intro video is released here because nothing later on this path uses
                        // it.
                        AudioManager.SetLastInstruction(_introAudio);
                        _introVideo.Dispose();
                    }
                    else
                    {
                        // The video-only path loads Instruct2 here instead of in End, because it
                        // never reaches End.
                        _finalAudio = InitializeAudio("Instruct2", AudioType.Interaction);
                    }
                break;
                case 6:
                    if (!_isOnlyVideoDataset)
                    {
                        StateManager.GoToState(Play);
                    }
                    else
                    {
                        // The video-only path ends here, just as End step 2 does: instruction,
                        // user input with 15000, and a flashing LetsGo button.
                        AudioManager.PlayInstruction(_finalAudio);
                        EnableUserInput(15000);
                        NavBar.EnableButton(NavBarButton.LetsGo, false);
                        NavBar.StartFlashing(NavBarButton.LetsGo);
                        NavBar.LegacyShow(false);
                    }
                break;
                default:
                    StateManager.RepeatInteraction();
                break;
            }
        }

        /// <summary>
        /// Hub state, re-entered after each view with _clickCount advanced. It offers the boxes in
        /// order 1 to 5. For example, after two views _clickCount is 2, so zoom box 3 is enabled
        /// and the next press leads to ViewProblema.
        /// </summary>
        [State(Play)]
        public void Play_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                // Each case enables one zoom box and flashes the matching base box. The view
                // state's step 0 stops that flashing.
                switch (_clickCount)
                {
                    case 0:
                        EnableUserInput(15000);
                        _mapBox1Zoom.Enable();
                        _mapBox1.StartFlashing();
                        break;
                    case 1:
                        EnableUserInput(15000);
                        _mapBox2Zoom.Enable();
                        _mapBox2.StartFlashing();
                        break;
                    case 2:
                        EnableUserInput(15000);
                        _mapBox3Zoom.Enable();
                        _mapBox3.StartFlashing();
                        break;
                    case 3:
                        EnableUserInput(15000);
                        _mapBox4Zoom.Enable();
                        _mapBox4.StartFlashing();
                        break;
                    case 4:
                        EnableUserInput(15000);
                        _mapBox5Zoom.Enable();
                        _mapBox5.StartFlashing();
                        break;
                    case 5:
                        // After the fifth view (_clickCount 5) the map is complete, so End runs.
                        StateManager.GoToState(End);
                        break;

                }
                break;
                default:
                    StateManager.RepeatInteraction();
                break;
            }
        }

        /// <summary>
        /// Zoom sequence for box 1, shared in shape with ViewEscenario, ViewProblema and
        /// ViewSolucion. Step 0 stops the flashing, blocks input and loads media; 1 zooms the box
        /// in; 2 fades the video in; 3 plays title then description; 4 plays the video; 5 shrinks
        /// back and crossfades to the small icon; 6 releases the video and returns to Play.
        /// </summary>
        [State(ViewPersonajes)]
        public void ViewPersonajes_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _mapBox1.StopFlashing();
                    // Input stays disabled for the whole view; Play re-enables it.
                    DisableUserInput(true);

                    _mapBox1ViewAudio = InitializeAudio("MapBox1Description");
                    _mapBox1TitleAudio = InitializeAudio("MapBox1Title", AudioType.Interaction);
                    // The shared sequence field is replaced, so only the current view's sequence
                    // is kept.
                    _mapBoxAudioSequence = new AudioSequence(_mapBox1TitleAudio, _mapBox1ViewAudio);

                    _personajesIconSm = InitializeGraphic("Goldi_Personajes_Sm");
                    _personajeVideo = InitializeVideo("Goldi_Personajes");
                    
                    // Each frame is created around the sprite it wraps and positioned by an offset
                    // in step 1.
                    _personajesFrameLg = InitializeGraphic("MDC_Icon_Zoom_Frame", _personajeVideo);
                    _personajesFrameSm = InitializeGraphic("MDC_Icon_Sm_Frame", _personajesIconSm);
                break;
                case 1:
                    // Video and small icon start transparent so they can fade in later. The icon
                    // is sized 124x126 and its frame 135x137, 11 pixels larger each way.
                    _personajeVideo.Opacity = 0;
                    _personajesIconSm.Opacity = 0;
                    _personajesIconSm.Width = 124;
                    _personajesIconSm.Height = 126;
                    // The zoom box is reset to its idle 0.49 scale before growing, so ResizeTo(1)
                    // enlarges it about 2.04 times.
                    _mapBox1Zoom.Resize(0.49);
                    
                    _personajesFrameLg.Location = _framePointLg;
                    _personajesFrameSm.Location = _framePointSm;
                    _personajesFrameSm.Width = 135;
                    _personajesFrameSm.Height = 137;

                    // Disabling stops a second press from re-entering this state. The box moves to
                    // Layer7, above the gray layer on Layer6, and goes from its idle .01 opacity
                    // to fully opaque.
                    _mapBox1Zoom.Disable();
                    _mapBox1Zoom.ZIndex = Layer7;
                    _mapBox1.Unhighlight();
                    _mapBox1Zoom.Opacity = 1;
                    _grayBackground.FadeIn(ZoomSpeed);

                    _mapBox1Zoom.ResizeTo(1, ZoomSpeed);
                    // Only the move is waited on; the resize and the gray fade-in use the same
                    // ZoomSpeed and start at the same time.
                    StateManager.WaitFor(_mapBox1Zoom.MoveTo(new Point(233, 66), ZoomSpeed));
                break;
                case 2:             
                    _personajeVideo.ZIndex = Layer7;
                    // (293,184) is 60 right of and 118 below the zoomed box's final point
                    // (233,66).
                    _personajeVideo.Location = new Point(293, 184);

                    StateManager.WaitFor(_personajeVideo.FadeIn(IconFadeInSpeed));                
                break;
                case 3:
                    StateManager.WaitFor(AudioManager.Play(_mapBoxAudioSequence));
                break;
                case 4:
                    StateManager.WaitFor(_personajeVideo.Play());
                break;
                case 5:
                    // Box and video shrink to 0.49 together. The video's destination (50,116) is
                    // where the small icon is then placed, so the crossfade happens on one spot.
                    _mapBox1Zoom.ResizeTo(0.49, ZoomSpeed);
                    _personajeVideo.ResizeTo(0.49, ZoomSpeed);

                    _mapBox1Zoom.MoveTo(new Point(33,62),ZoomSpeed);
                    StateManager.WaitFor(_personajeVideo.MoveTo(new Point(50, 116), ZoomSpeed));

                    // These lines run in the same step as the move. The small icon is still at
                    // opacity 0 from step 1 and fades in while the box, video and gray layer fade
                    // out.
                    _personajesIconSm.ZIndex = Layer4;
                    _personajesIconSm.Location = new Point(50, 116);
                    _personajesIconSm.FadeIn(ZoomFadeSpeed);
                    _mapBox1Zoom.FadeOut(ZoomFadeSpeed);
                    _personajeVideo.FadeOut(ZoomFadeSpeed);
                    _grayBackground.FadeOut(ZoomFadeSpeed);
                break;
                case 6:
                    // Final opacities are set directly. The zoom box drops back to Layer3 at
                    // opacity 0 and stays disabled from step 1, so Play does not offer it again.
                    _personajeVideo.Dispose();
                    _personajesIconSm.Opacity = 1;
                    _mapBox1Zoom.Opacity = 0;
                    _mapBox1Zoom.ZIndex = Layer3;
                    // Advancing the count before returning makes Play offer box 2 next.
                    _clickCount++;
                    StateManager.GoToState(Play);
                break;
                    
                default:
                    StateManager.RepeatInteraction();
                break;
            }
        }

        /// <summary>
        /// Same steps as ViewPersonajes, for box 2. Only assets and points differ: the box returns
        /// to (34,304) and the small icon lands at (50,354).
        /// </summary>
        [State(ViewEscenario)]
        public void ViewEscenario_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _mapBox2.StopFlashing();
                    DisableUserInput(true);

                    _mapBox2ViewAudio = InitializeAudio("MapBox2Description");
                    _mapBox2TitleAudio = InitializeAudio("MapBox2Title", AudioType.Interaction);
                    _mapBoxAudioSequence = new AudioSequence(_mapBox2TitleAudio,_mapBox2ViewAudio);

                    _escenarioVideo = InitializeVideo("Goldi_Escenario");
                    _escenarioIconSm = InitializeGraphic("Goldi_Escenario_Sm");

                    _escenarioFrameLg = InitializeGraphic("MDC_Icon_Zoom_Frame", _escenarioVideo);
                    _escenarioFrameSm = InitializeGraphic("MDC_Icon_Sm_Frame", _escenarioIconSm);
                break;
                case 1:
                    _escenarioVideo.Opacity = 0;
                    _escenarioIconSm.Opacity = 0;
                    _escenarioIconSm.Width = 124;
                    _escenarioIconSm.Height = 126;
                    _mapBox2Zoom.Resize(0.49);

                    _escenarioFrameLg.Location = _framePointLg;
                    _escenarioFrameSm.Location = _framePointSm;
                    _escenarioFrameSm.Width = 135;
                    _escenarioFrameSm.Height = 137;

                    _mapBox2Zoom.Disable();
                    _mapBox2Zoom.ZIndex = Layer7;
                    _mapBox2.Unhighlight();
                    _mapBox2Zoom.Opacity = 1;
                    _grayBackground.FadeIn(ZoomSpeed);
                    _mapBox2Zoom.ResizeTo(1, ZoomSpeed);
                    StateManager.WaitFor(_mapBox2Zoom.MoveTo(new Point(233, 66), ZoomSpeed));
                break;
                case 2:
                    _escenarioVideo.ZIndex = Layer7;
                    _escenarioVideo.Location = new Point(293, 184);
                    StateManager.WaitFor(_escenarioVideo.FadeIn(IconFadeInSpeed));                
                break;
                case 3:
                    StateManager.WaitFor(AudioManager.Play(_mapBoxAudioSequence));
                break;
                case 4:
                    StateManager.WaitFor(_escenarioVideo.Play());
                break;
                case 5:
                    _mapBox2Zoom.ResizeTo(0.49, ZoomSpeed);
                    _escenarioVideo.ResizeTo(0.49, ZoomSpeed);
                
                    _mapBox2Zoom.MoveTo(new Point(34, 304), ZoomSpeed);
                    StateManager.WaitFor(_escenarioVideo.MoveTo(new Point(50, 354), ZoomSpeed));

                    _escenarioIconSm.ZIndex = Layer4;
                    _escenarioIconSm.Location = new Point(50, 354);
                    _escenarioIconSm.FadeIn(ZoomFadeSpeed);
                    _mapBox2Zoom.FadeOut(ZoomFadeSpeed);
                    _escenarioVideo.FadeOut(ZoomFadeSpeed);
                    _grayBackground.FadeOut(ZoomFadeSpeed);
                break;
                case 6:
                    _escenarioVideo.Dispose();
                    _escenarioIconSm.Opacity = 1;
                    _mapBox2Zoom.Opacity = 0;
                    _mapBox2Zoom.ZIndex = Layer3;
                    _clickCount++;
                    StateManager.GoToState(Play);
                break;

                default:
                    StateManager.RepeatInteraction();
                break;
            }
        }

        /// <summary>
        /// Same steps as ViewPersonajes, for box 3. The box returns to (215,120) and the small icon
        /// lands at (242,178).
        /// </summary>
        [State(ViewProblema)]
        public void ViewProblema_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _mapBox3.StopFlashing();
                    DisableUserInput(true);

                    _mapBox3ViewAudio = InitializeAudio("MapBox3Description");
                    _mapBox3TitleAudio = InitializeAudio("MapBox3Title", AudioType.Interaction);
                    _mapBoxAudioSequence = new AudioSequence(_mapBox3TitleAudio, _mapBox3ViewAudio);

                    _problemaVideo = InitializeVideo("Goldi_Problema");
                    _problemaIconSm = InitializeGraphic("Goldi_Problema_Sm");

                    _problemaFrameLg = InitializeGraphic("MDC_Icon_Zoom_Frame", _problemaVideo);
                    _problemaFrameSm = InitializeGraphic("MDC_Icon_Sm_Frame", _problemaIconSm);
                break;
                case 1:
                    _problemaVideo.Opacity = 0;
                    _problemaIconSm.Opacity = 0;
                    _mapBox3Zoom.Resize(0.49);
                    _problemaIconSm.Width = 124;
                    _problemaIconSm.Height = 126;

                    _problemaFrameLg.Location = _framePointLg;
                    _problemaFrameSm.Location = _framePointSm;
                    _problemaFrameSm.Width = 135;
                    _problemaFrameSm.Height = 137;

                    _mapBox3Zoom.Disable();
                    _mapBox3Zoom.ZIndex = Layer7;
                    _mapBox3.Unhighlight();
                    _mapBox3Zoom.Opacity = 1;
                    _grayBackground.FadeIn(ZoomSpeed);

                    _mapBox3Zoom.ResizeTo(1, ZoomSpeed);
                    StateManager.WaitFor(_mapBox3Zoom.MoveTo(new Point(233, 66), ZoomSpeed));                    
                break;
                case 2:
                    _problemaVideo.ZIndex = Layer7;
                    _problemaVideo.Location = new Point(293, 184);
                    StateManager.WaitFor(_problemaVideo.FadeIn(IconFadeInSpeed));
                break;
                case 3:
                    StateManager.WaitFor(AudioManager.Play(_mapBoxAudioSequence));
                break;
                case 4:
                    StateManager.WaitFor(_problemaVideo.Play());
                break;
                case 5:
                    _mapBox3Zoom.ResizeTo(0.49, ZoomSpeed);
                    _problemaVideo.ResizeTo(0.49, ZoomSpeed);

                    _mapBox3Zoom.MoveTo(new Point(215, 120), ZoomSpeed);
                    StateManager.WaitFor(_problemaVideo.MoveTo(new Point(242, 178), ZoomSpeed));

                    _problemaIconSm.ZIndex = Layer4;
                    _problemaIconSm.Location = new Point(242, 178);
                    _problemaIconSm.FadeIn(ZoomFadeSpeed);
                    _mapBox3Zoom.FadeOut(ZoomFadeSpeed);
                    _problemaVideo.FadeOut(ZoomFadeSpeed);
                    _grayBackground.FadeOut(ZoomFadeSpeed);
                break;
                case 6:
                    _problemaVideo.Dispose();
                    _problemaIconSm.Opacity = 1;
                    _mapBox3Zoom.Opacity = 0;
                    _mapBox3Zoom.ZIndex = Layer3;
                    _clickCount++;
                    StateManager.GoToState(Play);
                break;

                default:
                    StateManager.RepeatInteraction();
                break;
            }
        }

        /// <summary>
        /// Box 4 holds three large icons instead of one video and narrates three segment videos in
        /// turn. Step 2 reveals the icons and plays title, description and beginning clip. Steps 3
        /// to 7 alternate a segment video with the next clip, and steps 4, 6 and 8 each hide the
        /// previous segment's highlight frame. Step 8 shrinks everything to a column of small
        /// icons, and step 9 returns to Play.
        /// </summary>
        [State(ViewTrama)]
        public void ViewTrama_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _mapBox4.StopFlashing();
                    DisableUserInput(true);

                    _mapBox4ViewAudio = InitializeAudio("MapBox4Description");
                    _mapBox4TitleAudio = InitializeAudio("MapBox4Title", AudioType.Interaction);

                    _mapBox4Audio1 = InitializeAudio("MapBox4Beginning");
                    _mapBox4Audio2 = InitializeAudio("MapBox4Middle");
                    _mapBox4Audio3 = InitializeAudio("MapBox4End");

                    // The beginning clip is appended to the opening sequence. When it starts,
                    // AudioManager_AudioStarted lights the first highlight frame right after the
                    // description.
                    _mapBoxAudioSequence = new AudioSequence(_mapBox4TitleAudio, _mapBox4ViewAudio, _mapBox4Audio1);

                    _tramaIconBegSm = InitializeGraphic("Goldi_Trama1_Sm");
                    _tramaIconMidSm = InitializeGraphic("Goldi_Trama2_Sm");
                    _tramaIconEndSm = InitializeGraphic("Goldi_Trama3_Sm");

                    _tramaIconBegLg = InitializeGraphic("Goldi_Trama1_Lg");
                    _tramaIconMidLg = InitializeGraphic("Goldi_Trama2_Lg");
                    _tramaIconEndLg = InitializeGraphic("Goldi_Trama3_Lg");

                    _tramaBegFrameLg = InitializeGraphic("MDC_Icon_Zoom_Frame_Trama", _tramaIconBegLg);
                    _tramaMidFrameLg = InitializeGraphic("MDC_Icon_Zoom_Frame_Trama", _tramaIconMidLg);
                    _tramaEndFrameLg = InitializeGraphic("MDC_Icon_Zoom_Frame_Trama", _tramaIconEndLg);

                    _tramaBegFrameSm = InitializeGraphic("MDC_Icon_Sm_Frame", _tramaIconBegSm);
                    _tramaMidFrameSm = InitializeGraphic("MDC_Icon_Sm_Frame", _tramaIconMidSm);
                    _tramaEndFrameSm = InitializeGraphic("MDC_Icon_Sm_Frame", _tramaIconEndSm);

                    // Three separate instances of one highlight frame, one per segment, so each
                    // can be shown and hidden on its own.
                    _tramaBegFrameHi = InitializeGraphic("MDC_Icon_Zoom_Frame_Trama_hi");
                    _tramaMidFrameHi = InitializeGraphic("MDC_Icon_Zoom_Frame_Trama_hi");
                    _tramaEndFrameHi = InitializeGraphic("MDC_Icon_Zoom_Frame_Trama_hi");
                    break;
                case 1:
                    _tramaBegFrameLg.Location = _framePointTrama;
                    _tramaMidFrameLg.Location = _framePointTrama;
                    _tramaEndFrameLg.Location = _framePointTrama;

                    _tramaBegFrameSm.Location = _framePointSm;
                    _tramaMidFrameSm.Location = _framePointSm;
                    _tramaEndFrameSm.Location = _framePointSm;

                    // Trama small frames are 107x106 around 98x98 icons, 9 and 8 pixels larger.
                    _tramaBegFrameSm.Width = 107; 
                    _tramaBegFrameSm.Height = 106;
                    _tramaMidFrameSm.Width = 107;
                    _tramaMidFrameSm.Height = 106;
                    _tramaEndFrameSm.Width = 107;
                    _tramaEndFrameSm.Height = 106;

                    _tramaBegFrameHi.Visible = false;
                    _tramaMidFrameHi.Visible = false;
                    _tramaEndFrameHi.Visible = false;

                    // Highlight frames are 141x141 and sit 11 pixels left of the large icons' x of
                    // 349. Vertically they sit 10.7 to 11.6 above each icon (123 vs 134, 260.416
                    // vs 272, 400.286 vs 411). Layer8 puts them over the icons and videos on
                    // Layer7.
                    _tramaBegFrameHi.Resize(141, 141);
                    _tramaMidFrameHi.Resize(141, 141);
                    _tramaEndFrameHi.Resize(141, 141);

                    _tramaBegFrameHi.Location = new Point(338, 123);
                    _tramaMidFrameHi.Location = new Point(338, 260.416);
                    _tramaEndFrameHi.Location = new Point(338, 400.286);

                    _tramaBegFrameHi.ZIndex = Layer8;
                    _tramaMidFrameHi.ZIndex = Layer8;
                    _tramaEndFrameHi.ZIndex = Layer8;

                    _tramaIconBegSm.Opacity = 0;
                    _tramaIconMidSm.Opacity = 0;
                    _tramaIconEndSm.Opacity = 0;

                    _tramaIconBegSm.Width = 98;
                    _tramaIconBegSm.Height = 98;
                    _tramaIconMidSm.Width = 98;
                    _tramaIconMidSm.Height = 98;
                    _tramaIconEndSm.Width = 98;
                    _tramaIconEndSm.Height = 98;

                    _tramaIconBegLg.Opacity = 0;
                    _tramaIconMidLg.Opacity = 0;
                    _tramaIconEndLg.Opacity = 0;

                    // Box 4's idle scale is 0.92 rather than 0.49, so its zoom grows only from
                    // 0.92 to 1.
                    _mapBox4Zoom.Resize(0.92);
                    _mapBox4Zoom.Disable();
                    _mapBox4Zoom.ZIndex = Layer7;
                    _mapBox4.Unhighlight();
                    _mapBox4Zoom.Opacity = 1;
                    _grayBackground.FadeIn(ZoomSpeed);
                    _mapBox4Zoom.ResizeTo(1, ZoomSpeed);
                    StateManager.WaitFor(_mapBox4Zoom.MoveTo(new Point(313, 66), ZoomSpeed));
                break;
                case 2:
                    _tramaIconBegLg.ZIndex = Layer7;
                    _tramaIconBegLg.Location = new Point(349, 134);
                    // The first two fades are not waited on; only the last is handed to WaitFor,
                    // and all three use IconFadeInSpeed.
                    _tramaIconBegLg.FadeIn(IconFadeInSpeed);

                    _tramaIconMidLg.ZIndex = Layer7;
                    _tramaIconMidLg.Location = new Point(349, 272);
                    _tramaIconMidLg.FadeIn(IconFadeInSpeed);

                    _tramaIconEndLg.ZIndex = Layer7;
                    _tramaIconEndLg.Location = new Point(349, 411);
                    StateManager.WaitFor(_tramaIconEndLg.FadeIn(IconFadeInSpeed));
                    // The first segment video is created before the narration starts so it is
                    // ready for step 3. Both the last fade-in and the audio sequence are given to
                    // WaitFor in this step.
                    _trama1Video = InitializeVideo("Goldi_Trama1");
                    StateManager.WaitFor(AudioManager.Play(_mapBoxAudioSequence));
                break;
                case 3:
                    // Each segment video takes its large icon's location and Layer7, covering that
                    // icon while it plays.
                    _trama1Video.Location = _tramaIconBegLg.Location;
                    _trama1Video.ZIndex = Layer7;
                    StateManager.WaitFor(_trama1Video.Play());
                break;
                case 4:
                    // The beginning frame is hidden once its video has played. The middle clip's
                    // start then lights the next frame.
                    _tramaBegFrameHi.Visible = false;
                    _trama1Video.Dispose();
                    _trama2Video = InitializeVideo("Goldi_Trama2");
                    StateManager.WaitFor(AudioManager.Play(_mapBox4Audio2));
                break;
                case 5:
                    _trama2Video.Location = _tramaIconMidLg.Location;
                    _trama2Video.ZIndex = Layer7;
                    StateManager.WaitFor(_trama2Video.Play());
                break;
                case 6:
                    _tramaMidFrameHi.Visible = false;
                    _trama2Video.Dispose();
                    _trama3Video = InitializeVideo("Goldi_Trama3");
                    StateManager.WaitFor(AudioManager.Play(_mapBox4Audio3));
                break;
                case 7:
                    _trama3Video.Location = _tramaIconEndLg.Location;
                    _trama3Video.ZIndex = Layer7;
                    StateManager.WaitFor(_trama3Video.Play());
                break;
                case 8:
                    _tramaEndFrameHi.Visible = false;
                    _trama3Video.Dispose();

                    // The box returns to 0.92 and the large icons shrink to 0.82, moving into a
                    // column at x 448 and y 129, 254 and 382. The small icons are placed on those
                    // same points while still transparent, then fade in as the large ones fade
                    // out.
                    _mapBox4Zoom.ResizeTo(0.92, ZoomSpeed);
                    _tramaIconBegLg.ResizeTo(0.82, ZoomSpeed);
                    _tramaIconMidLg.ResizeTo(0.82, ZoomSpeed);
                    _tramaIconEndLg.ResizeTo(0.82, ZoomSpeed);

                    _mapBox4Zoom.MoveTo(new Point(408, 62), ZoomSpeed);
                    _tramaIconBegLg.MoveTo(new Point(448, 129), ZoomSpeed);
                    _tramaIconMidLg.MoveTo(new Point(448, 254), ZoomSpeed);
                    StateManager.WaitFor(_tramaIconEndLg.MoveTo(new Point(448, 382), ZoomSpeed));

                    _tramaIconBegSm.ZIndex = Layer4;
                    _tramaIconBegSm.Location = new Point(448, 129);
                    _tramaIconBegSm.FadeIn(ZoomFadeSpeed);
                    _tramaIconMidSm.ZIndex = Layer4;
                    _tramaIconMidSm.Location = new Point(448, 254);
                    _tramaIconMidSm.FadeIn(ZoomFadeSpeed);
                    _tramaIconEndSm.ZIndex = Layer4;
                    _tramaIconEndSm.Location = new Point(448, 382);
                    _tramaIconEndSm.FadeIn(ZoomFadeSpeed);
                    _mapBox4Zoom.FadeOut(ZoomFadeSpeed);
                    _tramaIconBegLg.FadeOut(ZoomFadeSpeed);
                    _tramaIconMidLg.FadeOut(ZoomFadeSpeed);
                    _tramaIconEndLg.FadeOut(ZoomFadeSpeed);
                    _grayBackground.FadeOut(ZoomFadeSpeed);
                break;
                case 9:
                    // Final opacities and layers are set directly before handing back to Play.
                    _mapBox4Zoom.Opacity = 0;
                    _tramaIconBegSm.Opacity = 1;
                    _tramaIconMidSm.Opacity = 1;
                    _tramaIconEndSm.Opacity = 1;
                    _mapBox4Zoom.ZIndex = Layer3;
                    _tramaIconBegSm.ZIndex = Layer4;
                    _tramaIconMidSm.ZIndex = Layer4;
                    _tramaIconEndSm.ZIndex = Layer4;
                    // Play offers box 5 next.
                    _clickCount++;
                    StateManager.GoToState(Play);
                break;

                default:
                    StateManager.RepeatInteraction();
                break;
            }
        }

        /// <summary>
        /// Same steps as ViewPersonajes, for box 5: the box returns to (600,118) and the icon lands
        /// at (627,178). After step 6 _clickCount reaches 5, so Play sends the activity to End.
        /// </summary>
        [State(ViewSolucion)]
        public void ViewSolucion_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _mapBox5.StopFlashing();
                    DisableUserInput(true);

                    _mapBox5ViewAudio = InitializeAudio("MapBox5Description");
                    _mapBox5TitleAudio = InitializeAudio("MapBox5Title", AudioType.Interaction);
                    _mapBoxAudioSequence = new AudioSequence(_mapBox5TitleAudio, _mapBox5ViewAudio);

                    _solucionVideo = InitializeVideo("Goldi_Solucion");
                    _solucionIconSm = InitializeGraphic("Goldi_Solucion_Sm");

                    _solucionFrameLg = InitializeGraphic("MDC_Icon_Zoom_Frame", _solucionVideo);
                    _solucionFrameSm = InitializeGraphic("MDC_Icon_Sm_Frame", _solucionIconSm);
                break;
                case 1:
                    _solucionVideo.Opacity = 0;
                    _solucionIconSm.Opacity = 0;
                    _mapBox5Zoom.Resize(0.49);                   
                    _solucionIconSm.Width = 124;
                    _solucionIconSm.Height = 126;

                    _solucionFrameLg.Location = _framePointLg;
                    _solucionFrameSm.Location = _framePointSm;
                    _solucionFrameSm.Width = 135;
                    _solucionFrameSm.Height = 137;

                    _mapBox5Zoom.Disable();
                    _mapBox5Zoom.ZIndex = Layer7;
                    _mapBox5.Unhighlight();
                    _mapBox5Zoom.Opacity = 1;
                    _grayBackground.FadeIn(ZoomSpeed);
                    _mapBox5Zoom.ResizeTo(1, ZoomSpeed);
                    StateManager.WaitFor(_mapBox5Zoom.MoveTo(new Point(233, 66), ZoomSpeed));
                break;
                case 2:
                    _solucionVideo.ZIndex = Layer7;
                    _solucionVideo.Location = new Point(293, 184);
                    StateManager.WaitFor(_solucionVideo.FadeIn(IconFadeInSpeed));
                break;
                case 3:
                    StateManager.WaitFor(AudioManager.Play(_mapBoxAudioSequence));
                break;
                case 4:
                    StateManager.WaitFor(_solucionVideo.Play());
                break;
                case 5:
                    _mapBox5Zoom.ResizeTo(0.49, ZoomSpeed);
                    _solucionVideo.ResizeTo(0.49, ZoomSpeed);

                    _mapBox5Zoom.MoveTo(new Point(600, 118), ZoomSpeed);
                    StateManager.WaitFor(_solucionVideo.MoveTo(new Point(627, 178), ZoomSpeed));

                    _solucionIconSm.ZIndex = Layer4;
                    _solucionIconSm.Location = new Point(627, 178);
                    _solucionIconSm.FadeIn(ZoomFadeSpeed);
                    _mapBox5Zoom.FadeOut(ZoomFadeSpeed);
                    _solucionVideo.FadeOut(ZoomFadeSpeed);
                    _grayBackground.FadeOut(ZoomFadeSpeed);
                break;
                case 6:                    
                    _solucionVideo.Dispose();
                    _mapBox5Zoom.Opacity = 0;
                    _solucionIconSm.Opacity = 1;
                    _mapBox5Zoom.ZIndex = Layer3;
                    _clickCount++;
                    StateManager.GoToState(Play);      
                    break;

                default:
                    StateManager.RepeatInteraction();
                break;
            }
        }

        /// <summary>
        /// Reached from Play when _clickCount is 5. Step 0 blocks input, loads Instruct2 and the
        /// outro and unhighlights the boxes. Step 1 plays the outro full screen on Layer9, above
        /// every other layer. Step 2 plays Instruct2 and sets up the flashing LetsGo button, whose
        /// press runs OnLetsGoButton.
        /// </summary>
        [State(End)]
        public void End_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput(true);
                    _finalAudio = InitializeAudio("Instruct2", AudioType.Interaction);
                    _outroVideo = InitializeVideo("outro");
                    // Boxes are unhighlighted before the outro covers the map.
                    HighlightMapBoxes(false);
                break;
                case 1:
                    _outroVideo.Location = Point.Origin;
                    _outroVideo.ZIndex = Layer9;
                    StateManager.WaitFor(_outroVideo.Play());
                break;
                case 2:
                    AudioManager.PlayInstruction(_finalAudio);
                    // Input returns with the instruction, after being disabled through the outro.
                    EnableUserInput(15000);

                    NavBar.EnableButton(NavBarButton.LetsGo, false);
                    NavBar.StartFlashing(NavBarButton.LetsGo);
                    NavBar.LegacyShow(false);
                break;
                default:
                    StateManager.RepeatInteraction();
                break;
            }
        }

        /// <summary>
        /// Loads Instruct1, which Intro step 5 registers as the last instruction.
        /// </summary>
        private void InitIntroActivityAudio()
        {
            _introAudio = InitializeAudio("Instruct1");
        }

        private void InitIntroVideo()
        {
            _introVideo = InitializeVideo("intro");
        }

        /// <summary>
        /// Creates the full-path backdrop; SetupIntroGraphics lays it out one interaction later.
        /// </summary>
        private void InitIntroGraphics()
        {
            _arrows = InitializeGraphic("MDC_arrows");
            _background = InitializeGraphic("MDC_background");
            _grayBackground = InitializeGraphic("GreyBackground");
        }

        /// <summary>
        /// Lays out the backdrop in Intro step 1. The gray background starts its fade-out while
        /// parked at (-2000,-2000), then moves to the origin on Layer6, between the boxes and a
        /// zoomed box on Layer7, ready for view states to fade it in. The splash is raised to
        /// Layer6 too, above the intro video's 5.
        /// </summary>
        private void SetupIntroGraphics()
        {
            _background.Location = Point.Origin;
            _arrows.Location = Point.Origin;
            _grayBackground.Location = _hidePoint;
            _grayBackground.FadeOut();
            _background.ZIndex = Layer1;
            _arrows.ZIndex = Layer5;
            _splashScreen.ZIndex = Layer6;
            _grayBackground.ZIndex = Layer6;
            _grayBackground.Location = Point.Origin;
        }

        /// <summary>
        /// Creates the five base boxes, each with a highlight sprite used by Highlight and
        /// Unhighlight. All share the location (0,-2) on Layer2, above the background on Layer1.
        /// </summary>
        private void InitMapBoxGraphics()
        {
            _mapBox1 = InitializeGraphic("MDC_personajes_box");
            _mapBox2 = InitializeGraphic("MDC_escenario_box");
            _mapBox3 = InitializeGraphic("MDC_problema_box");
            _mapBox4 = InitializeGraphic("MDC_trama_box");
            _mapBox5 = InitializeGraphic("MDC_solucion_box");

            _mapBox1.HighlightSprite = InitializeGraphic("MDC_personajes_box_hi");
            _mapBox2.HighlightSprite = InitializeGraphic("MDC_escenario_box_hi");
            _mapBox3.HighlightSprite = InitializeGraphic("MDC_problema_box_hi");
            _mapBox4.HighlightSprite = InitializeGraphic("MDC_trama_box_hi");
            _mapBox5.HighlightSprite = InitializeGraphic("MDC_solucion_box_hi");

            _mapBox1.Location = new Point(0,-2);
            _mapBox2.Location = new Point(0, -2);
            _mapBox3.Location = new Point(0, -2); 
            _mapBox4.Location = new Point(0, -2); 
            _mapBox5.Location = new Point(0, -2);

            _mapBox1.ZIndex = Layer2;
            _mapBox2.ZIndex = Layer2;
            _mapBox3.ZIndex = Layer2;
            _mapBox4.ZIndex = Layer2;
            _mapBox5.ZIndex = Layer2;
        }

        /// <summary>
        /// Creates the pressable zoom copies. Each starts at 0.49 scale (0.92 for box 4) with its
        /// highlight sprite scaled the same, at .01 opacity, on Layer3 under its highlight on
        /// Layer4, at an idle point over its base box. View states move them from these points and
        /// back near them.
        /// </summary>
        private void InitZoomingGraphics()
        {
            _mapBox1Zoom = InitializeGraphic("MDC_personajes_box_zoom");
            _mapBox2Zoom = InitializeGraphic("MDC_escenario_box_zoom");
            _mapBox3Zoom = InitializeGraphic("MDC_problema_box_zoom");
            _mapBox4Zoom = InitializeGraphic("MDC_trama_box_zoom");
            _mapBox5Zoom = InitializeGraphic("MDC_solucion_box_zoom");

            _mapBox1Zoom.HighlightSprite = InitializeGraphic("MDC_personajes_box_zoom_hi");
            _mapBox2Zoom.HighlightSprite = InitializeGraphic("MDC_escenario_box_zoom_hi");
            _mapBox3Zoom.HighlightSprite = InitializeGraphic("MDC_problema_box_zoom_hi");
            _mapBox4Zoom.HighlightSprite = InitializeGraphic("MDC_trama_box_zoom_hi");
            _mapBox5Zoom.HighlightSprite = InitializeGraphic("MDC_solucion_box_zoom_hi");

            _mapBox1Zoom.ZIndex = Layer3;
            _mapBox2Zoom.ZIndex = Layer3;
            _mapBox3Zoom.ZIndex = Layer3;
            _mapBox4Zoom.ZIndex = Layer3;
            _mapBox5Zoom.ZIndex = Layer3;

            _mapBox1Zoom.HighlightSprite.ZIndex = Layer4;
            _mapBox2Zoom.HighlightSprite.ZIndex = Layer4;
            _mapBox3Zoom.HighlightSprite.ZIndex = Layer4;
            _mapBox4Zoom.HighlightSprite.ZIndex = Layer4;
            _mapBox5Zoom.HighlightSprite.ZIndex = Layer4;

            _mapBox1Zoom.Resize(.49);
            _mapBox2Zoom.Resize(.49);
            _mapBox3Zoom.Resize(.49);
            _mapBox4Zoom.Resize(.92);
            _mapBox5Zoom.Resize(.49);
            _mapBox1Zoom.HighlightSprite.Resize(.49);
            _mapBox2Zoom.HighlightSprite.Resize(.49);
            _mapBox3Zoom.HighlightSprite.Resize(.49);
            _mapBox4Zoom.HighlightSprite.Resize(.92);
            _mapBox5Zoom.HighlightSprite.Resize(.49);

            _mapBox1Zoom.Opacity = .01;
            _mapBox2Zoom.Opacity = .01;
            _mapBox3Zoom.Opacity = .01;
            _mapBox4Zoom.Opacity = .01;
            _mapBox5Zoom.Opacity = .01;

            _mapBox1Zoom.Location = new Point(40, 65);
            _mapBox2Zoom.Location = new Point(40, 304);
            _mapBox3Zoom.Location = new Point(231, 125);
            _mapBox4Zoom.Location = new Point(423, 67);
            _mapBox5Zoom.Location = new Point(614, 125);
        }

        /// <summary>
        /// Applies Highlight or Unhighlight to all five base boxes. End and the Instruct1 stop
        /// handler call it with false.
        /// </summary>
        private void HighlightMapBoxes(bool highlight)
        {
            if (highlight)
            {
                _mapBox1.Highlight();
                _mapBox2.Highlight();
                _mapBox3.Highlight();
                _mapBox4.Highlight();
                _mapBox5.Highlight();
            }
            else
            {
                _mapBox1.Unhighlight();
                _mapBox2.Unhighlight();
                _mapBox3.Unhighlight();
                _mapBox4.Unhighlight();
                _mapBox5.Unhighlight();
            }
        }

        /// <summary>
        /// Attaches one press handler per zoom box. += adds rather than replaces, so a second call
        /// would make each press request its view state twice. It runs once, in Intro step 0 on the
        /// full path, after InitZoomingGraphics.
        /// </summary>
        private void ClickOnMapBoxAction()
        {
            ClickOnMapBox1Action();
            ClickOnMapBox2Action();
            ClickOnMapBox3Action();
            ClickOnMapBox4Action();
            ClickOnMapBox5Action();
        }

        /// <summary>
        /// A press on zoom box 1 switches to ViewPersonajes, whose step 1 disables the box again;
        /// boxes 2 to 5 follow the same pattern.
        /// </summary>
        private void ClickOnMapBox1Action()
        {
            _mapBox1Zoom.Pressed += (sender, args) => StateManager.GoToState(ViewPersonajes);
        }

        private void ClickOnMapBox2Action()
        {
            _mapBox2Zoom.Pressed += (sender, args) => StateManager.GoToState(ViewEscenario);
        }

        private void ClickOnMapBox3Action()
        {
            _mapBox3Zoom.Pressed += (sender, args) => StateManager.GoToState(ViewProblema);
        }

        private void ClickOnMapBox4Action()
        {
            _mapBox4Zoom.Pressed += (sender, args) => StateManager.GoToState(ViewTrama);
        }

        private void ClickOnMapBox5Action()
        {
            _mapBox5Zoom.Pressed += (sender, args) => StateManager.GoToState(ViewSolucion);
        }

        /// <summary>
        /// Runs the base handling first, then lights a Trama highlight frame when its segment clip
        /// starts, matched by AudioName. Other audio names are left to the base handling.
        /// </summary>
        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            base.AudioManager_AudioStarted(sender, e);

            switch (e.Audio.AudioName)
            {
                case "MapBox4Beginning":
                    _tramaBegFrameHi.Visible = true;
                    break;
                case "MapBox4Middle":
                    _tramaMidFrameHi.Visible = true;
                    break;
                case "MapBox4End":
                    _tramaEndFrameHi.Visible = true;
                    break;
            }
        }

        /// <summary>
        /// After the base handling, the boxes are unhighlighted when Instruct1 stops.
        /// </summary>
        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            base.AudioManager_AudioStopped(sender, e);

            switch (e.Audio.AudioName)
            {
                case "Instruct1":
                    HighlightMapBoxes(false);
                    break;
            }
        }

        private void FinalAudioOnCuePointReached(object sender, CuePointReachedEventArgs cuePointReachedEventArgs)
        {
            HighlightMapBoxes(true);
        }

        private void IntroAudioOnCuePointReached(object sender, CuePointReachedEventArgs cuePointReachedEventArgs)
        {
            HighlightMapBoxes(true);
        }

        private void IntroAudio2OnCuePointReached(object sender, CuePointReachedEventArgs cuePointReachedEventArgs)
        {
            _mapBox1.StartFlashing();
        }

        /// <summary>
        /// Releases media according to the path taken. Video-only: the splash and intro video,
        /// which that path does not dispose earlier. Full path: the outro, backdrop, base boxes and
        /// every narration clip. The view clips are assigned only in the five view states, so this
        /// branch expects all of them to have run, as they have once End is reached.
        /// </summary>
        private void DisposeAll()
        {
            if (_isOnlyVideoDataset)
            {
                _splashScreen.Dispose();
                _introVideo.Dispose();
            }
            else
            {
                _outroVideo.Dispose();
                _background.Dispose();
                _grayBackground.Dispose();
                _mapBox1.Dispose();
                _mapBox2.Dispose();
                _mapBox3.Dispose();
                _mapBox4.Dispose();
                _mapBox5.Dispose();
                _mapBox4Audio1.Dispose();
                _mapBox4Audio2.Dispose();
                _mapBox4Audio3.Dispose();
                _introAudio.Dispose();
                _mapBox1ViewAudio.Dispose();
                _mapBox2ViewAudio.Dispose();
                _mapBox3ViewAudio.Dispose();
                _mapBox4ViewAudio.Dispose();
                _mapBox5ViewAudio.Dispose();
                _mapBox1TitleAudio.Dispose();
                _mapBox2TitleAudio.Dispose();
                _mapBox3TitleAudio.Dispose();
                _mapBox4TitleAudio.Dispose();
                _mapBox5TitleAudio.Dispose();
            }
        }

        /// <summary>
        /// Releases this activity's media before the base handling of the LetsGo press.
        /// </summary>
        public override void OnLetsGoButton()
        {
            DisposeAll();
            base.OnLetsGoButton();
        } 
    }
}
