/*
 * Runs a narrated activity as a chain of states. Each method tagged with StateAttribute switches
 * on StateManager.Interaction and does one step per case. A step hands any audio, video or delay
 * it starts to StateManager.WaitFor, and the last step calls StateManager.GoToState. Control runs
 * through the intro, dad and tablet states to find-evidence. There, presses on hotspots go to a
 * feedback state and presses on the kitchen picture go to an incorrect-click state, until all
 * three evidence flags are set and the end and take-to-dad states follow. Assets are created in
 * case 0 of the state that first needs them, so later states and handlers rely on fields filled
 * earlier.
 */
using System.Collections.Generic;


using QuaviTix;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Sprites;



namespace SelvoVel.WhatsYourEvidence
{
    [ProductFeatureAttribute(Product.MCC4)]
    [ActivitySequenceNameAttribute("Evidence")]
    [ActivityVisibility(ReleaseLevel.ExternalBeta, ReleaseVisibility.Regression)]
    public class WhatsYourEvidence : Activity 
    {
        /// <summary>
        /// State ids used by StateAttribute and GoToState. 41 and 42 are entered only from press
        /// handlers during the find-evidence step. Neither goes back to 40: after their steps their
        /// default case repeats until the next press calls GoToState again.
        /// </summary>
        protected const int IntroState = 10;
        protected const int GoToDadState = 20;
        protected const int TabletState= 30;
        protected const int FindEvidenceState = 40;
        protected const int EvidenceFoundFeedbackAudioState = 41;
        protected const int IncorrectClickState = 42; 
        protected const int FindEvidenceEndState = 50;
        protected const int TakeEvidenceToDadState = 60;

        //Variables

        private IText _evidenceHelp;
        private IText _margoLabel;

        /// <summary>
        /// Notepad lines in the order the evidence was found; lines are only ever appended.
        /// </summary>
        private List<IText> _notepadText;
        private List<IGraphic> _evidenceHighlightGraphics;
        /// <summary>
        /// Four positions matched by index to the four hotspot rectangles; CreateEvidenceRectangles
        /// reads one per hotspot, so this list needs at least as many entries as there are
        /// hotspots.
        /// </summary>
        private List<Point> _evidenceHotspotLocations;
        /// <summary>
        /// Holds a single slot, the position for the next notepad line. Each first-time find takes
        /// index 0, removes it and appends the position just below the new line.
        /// </summary>
        private List<Point> _notepadTextLocations;
        /// <summary>
        /// Three positions matched by index to _evidenceHighlightGraphics, in jacket, handprint,
        /// mom order.
        /// </summary>
        private List<Point> _evidenceHighlightLocations;
        /// <summary>
        /// Indexes 0 and 1 map to evidence 1 and 2; indexes 2 and 3 both map to evidence 3 and to
        /// highlight graphic 2.
        /// </summary>
        private List<IRectangleSprite> _evidenceHotspots;

        /// <summary>
        /// Each flag is set on the first press of its evidence group and never cleared; the
        /// feedback state moves on only when all three are true.
        /// </summary>
        private bool _evidence1Pressed;
        private bool _evidence2Pressed;
        private bool _evidence3Pressed;
        /// <summary>
        /// Chosen by the press handlers just before they enter the feedback state: true on a first
        /// find, false on a repeat press, so the correct sound plays once per evidence.
        /// </summary>
        private bool _playCorrectSfx;
        /// <summary>
        /// Fixed in the constructor; picks between the downloaded splash video and the still splash
        /// graphic.
        /// </summary>
        private readonly bool _devicePlaysMP4;
        /// <summary>
        /// Counts cue points of the examples narration; values 0 to 3 each move the examples
        /// highlight, and 4 or more is ignored.
        /// </summary>
        private int _examplesHighlightCounter;
        /// <summary>
        /// Wrong clicks since the last reprompt or the last new find; both reset it to 0.
        /// </summary>
        private int _incorrectClickCount;
        

        //Evidence Hotspots

        private IRectangleSprite _evidenceRect1;
        private IRectangleSprite _evidenceRect2;
        private IRectangleSprite _evidenceRect3;
        /// <summary>
        /// Fourth hotspot, wired to the same handler as _evidenceRect3, so either one counts as the
        /// third evidence.
        /// </summary>
        private IRectangleSprite _evidenceRectSpeechBubble;

        //Tablet rectangles

        private IRectangleSprite _whiteBackground;
        private IRectangleSprite _definitionHighlight;
        private IRectangleSprite _examplesHighlight;
        private IRectangleSprite _examplesHelper;

        //Audios

            //Intro State
        private IAudio _instruct1;
        private IAudio _instruct2;
        private IAudio _instruct3;
        private IAudio _instruct4;
        private IAudio _instruct5;

            //Go to dad state
        private IAudio _instruct6;
        private IAudio _instruct7;
        private IAudio _instruct8;
        private IAudio _instruct9;
        private IAudio _instruct10;

            //Tablet State
        private IAudio _instruct11;
        private IAudio _instruct12;
        private IAudio _instruct13;
        /// <summary>
        /// Loads Instruct11Van and plays between _instruct12 and _instruct13, so the tablet clips
        /// run in asset order 9, 10, 11, 12.
        /// </summary>
        private IAudio _instruct20;
        private IAudio _instruct21;

            //Find Evidence State
        private IAudio _instruct14;
        private IAudio _instruct15;
        private IAudio _instruct16;
        private IAudio _instruct17;
        private IAudio _instruct18;
        private IAudio _instruct22;
        /// <summary>
        /// Set to that evidence's clip by the press handlers on a first find; a repeat press leaves
        /// the last assigned clip in place.
        /// </summary>
        private IAudio _evidenceFeedbackAudio;
        private IAudio _letsgoAudio;

        private IAudio _incorrectSfx;
        private IAudio _correctSfx;

            //Take Evidence To Dad State
        private IAudio _instruct19;

                //Graphics
        private IGraphic _backgroundBlue;
        private IGraphic _dadGraphic;
        private IGraphic _margoGraphic;
        private IGraphic _cleanKitchen;
        private IGraphic _dirtyKitchen;
        private IGraphic _dirtyKitchenSmall;
        private IGraphic _notepad;
        private IGraphic _tabletGraphic;
        private IGraphic _hintButton;
        /// <summary>
        /// Only one of _splashscreen and _stillSplashScreen is created, depending on
        /// _devicePlaysMP4; the other stays null, and every use checks the same flag.
        /// </summary>
        private IVideo _splashscreen;
        private IGraphic _stillSplashScreen;

        
        /// <summary>
        /// These protected getters give derived classes read-only access to private fields. Lists
        /// are returned as the live instances, so callers can still change their contents.
        /// </summary>
        protected List<IText> Test_notepadText
        {
            get { return _notepadText; }
        }

        protected List<IGraphic> Test_evidenceHighlightGraphics
        {
            get { return _evidenceHighlightGraphics; }
        }

        protected IGraphic Test_dirtyKitchenSmall
        {
            get { return _dirtyKitchenSmall; }
        }

        protected List<Point> Test_evidenceHotspotLocations
        {
            get { return _evidenceHotspotLocations; }
        }

        protected List<Point> Test_notepadTextLocations
        {
            get { return _notepadTextLocations; }
        }

        protected List<Point> Test_evidenceHighlightLocations
        {
            get { return _evidenceHighlightLocations; }
        }

        protected List<IRectangleSprite> Test_evidenceHotspots
        {
            get { return _evidenceHotspots; }
        }

        protected IRectangleSprite Test_evidenceRect1
        {
            get { return _evidenceRect1; }
        }

        protected IRectangleSprite Test_evidenceRect2
        {
            get { return _evidenceRect2; }
        }

        protected IRectangleSprite Test_evidenceRect3
        {
            get { return _evidenceRect3; }
        }

        protected IText Test_evidenceHelp
        {
            get { return _evidenceHelp; }
        }

        protected IText Test_margoLabel
        {
            get { return _margoLabel; }
        }

        protected bool Test_evidence1Pressed
        {
            get { return _evidence1Pressed; }
        }

        protected bool Test_evidence2Pressed
        {
            get { return _evidence2Pressed; }
        }

        protected bool Test_evidence3Pressed
        {
            get { return _evidence3Pressed; }
        }

        protected bool Test_playCorrectSfx
        {
            get { return _playCorrectSfx; }
        }

        protected int Test__examplesHighlightCounter
        {
            get { return _examplesHighlightCounter; }
        }

        protected int Test_incorrectClickCount
        {
            get { return _incorrectClickCount; }
        }

        protected IGraphic Test_hintButton
        {
            get { return _hintButton; }
        }

        //Constructor
        public WhatsYourEvidence(ActivityDependencies dependencies)
            : base(dependencies)
        {
            // True only on iPad or Android; all other platforms use the still splash image and
            // skip the video download.
            if (Application.IsIPad || Application.IsAndroid ) _devicePlaysMP4 = true;
            else _devicePlaysMP4 = false;
        }
       
        
        /*********************************States**********************************/

        //Intro
        [StateAttribute(IntroState)]
        public void Intro_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Input stays disabled through the narrated intro, dad and tablet states until
                    // FindEvidence case 1 enables it.
                    DisableUserInput(true);
                    //Initialize Audios and Graphics
                    InitIntroStateAudioAndGraphics();
                    break;
                case 1:
                    // The video download happens only on MP4 devices; elsewhere this case starts
                    // nothing and the next one follows.
                    if (_devicePlaysMP4) StateManager.WaitFor(_splashscreen.Download());
                    break;
                case 2:
                    _whiteBackground.Location = Point.Origin; //Covers up everything else
                    _backgroundBlue.Location = Point.Origin;
                    // On MP4 devices the state waits for the video and plays _instruct1 over it
                    // without waiting, so the video's length sets the pace; otherwise the
                    // narration's length does.
                    if (_devicePlaysMP4)
                    {
                        _splashscreen.Location = Point.Origin;
                        StateManager.WaitFor(_splashscreen.Play());
                        AudioManager.Play(_instruct1); 
                    }
                    else
                    {
                        _stillSplashScreen.Location = Point.Origin;
                        StateManager.WaitFor(AudioManager.Play(_instruct1));
                    }
                    break;
                case 3:
                    StateManager.WaitFor(Delay(1500));
                    break;
                case 4:
                    //Hide splash screen
                    if (_devicePlaysMP4)
                        _splashscreen.Visible = false;
                    else
                        _stillSplashScreen.Visible = false;
                    //show clean kitchen,mom off screen right
                    _cleanKitchen.Location = Point.Origin;
                    StateManager.WaitFor(AudioManager.Play(_instruct2));
                    break;
                case 5:
                    StateManager.WaitFor(Delay(500));
                    break;
                case 6:
                    StateManager.WaitFor(AudioManager.Play(_instruct3));
                    
                    break;
                case 7:
                    //Mom enters, kitchen gets dirty
                    _dirtyKitchen.Location = Point.Origin;
                    _cleanKitchen.Visible = false;

                    // _instruct4 and _instruct5 play back to back as one AudioSequence, and the
                    // state waits on the whole sequence.
                    StateManager.WaitFor(AudioManager.Play(new AudioSequence(_instruct4, _instruct5)));
                    break;
                case 8:
                    StateManager.WaitFor(Delay(500));
                    break;
                case 9:
                    StateManager.GoToState(GoToDadState);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        //Go to Dad
        [StateAttribute(GoToDadState)]
        public void GoToDad_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    //Initialize Audios and Graphics
                    InitGoToDadStateAudioAndGraphics();
                    break;
                case 1:
                    //Dad enters
                    _dirtyKitchen.Visible = false;
                    _dadGraphic.Location = Point.Origin;
                    StateManager.WaitFor(AudioManager.Play(_instruct6));
                    break;
                case 2:
                    StateManager.WaitFor(Delay(500));
                    break;
                case 3:
                    //Look Margo
                    StateManager.WaitFor(AudioManager.Play(_instruct7));
                    break;
                case 4:
                    StateManager.WaitFor(Delay(500));
                    break;
                case 5:
                    //Little monster at table
                    StateManager.WaitFor(AudioManager.Play(_instruct8));
                    break;
                case 6:
                    StateManager.WaitFor(Delay(500));
                    break;
                case 7:
                    // _margoLabel is created here rather than in InitGoToDadStateAudioAndGraphics
                    // and placed at (530, 100) while the character graphic is shown in the same
                    // step.
                    _margoLabel = InitializeText("Margo");
                    _margoLabel.FontSize = 60;
                    
                    _dadGraphic.Visible = false;
                    _margoGraphic.Location = Point.Origin;
                    _margoLabel.Location = new Point(530,100);
                    StateManager.WaitFor(AudioManager.Play(_instruct9));
                    break;
                case 8:
                    StateManager.WaitFor(Delay(500));
                    break;
                case 9:
                    _margoLabel.Visible = false;
                    _margoGraphic.Visible = false;
                    _dadGraphic.Visible = true;
                    // _evidenceHelp is created hidden just before _instruct10 starts, because the
                    // cue-point handler hooked to _instruct10 makes it visible. It must exist
                    // before that clip plays, and the take-to-dad state reuses it.
                    _evidenceHelp = InitializeText("Evidence - How do you know?");
                    _evidenceHelp.FontSize = 30;
                    _evidenceHelp.Width = 250;
                    _evidenceHelp.Location = new Point(60,175);
                    _evidenceHelp.Visible = false;
                    StateManager.WaitFor(AudioManager.Play(_instruct10));
                    break;
                case 10:
                    StateManager.WaitFor(Delay(1000));
                    break;
                case 11:
                    StateManager.GoToState(TabletState);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        //Tablet State
        [StateAttribute(TabletState)]
        public void Tablet_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    InitTabletStateAudioAndGraphics();
                    break;
                case 1:
                    // Both the dad graphic and the help text from the previous state are hidden
                    // before the tablet appears; _dadGraphic keeps its location and is shown again
                    // in the final state.
                    _dadGraphic.Visible = false;
                    _evidenceHelp.Visible = false;
                    _tabletGraphic.Location = Point.Origin;
                    StateManager.WaitFor(AudioManager.Play(_instruct11));
                    break;
                case 2:
                    StateManager.WaitFor(Delay(500));
                    break;
                case 3:
                    // A cue point in _instruct12 shows the definition highlight; case 5 hides it
                    // once the clip and the pause are over.
                    StateManager.WaitFor(AudioManager.Play(_instruct12));
                    break;
                case 4:
                    StateManager.WaitFor(Delay(500));
                    break;
                case 5:
                    _definitionHighlight.Visible = false;
                    // _instruct20's cue points step the examples highlight through four placements
                    // in HighlightExamplesOnCuePointReached.
                    StateManager.WaitFor(AudioManager.Play(_instruct20));
                    break;
                case 6:
                    StateManager.WaitFor(Delay(500));
                    break;
                case 7:
                    StateManager.WaitFor(AudioManager.Play(_instruct13));
                    break;
                case 8:
                    StateManager.WaitFor(Delay(500));
                    break;
                case 9:
                    // Hides the rectangles left on by the cue points before the find-evidence
                    // state replaces the tablet.
                    _examplesHighlight.Visible = false;
                    _examplesHelper.Visible = false;
                    StateManager.GoToState(FindEvidenceState);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        //Find Evidence
        [StateAttribute(FindEvidenceState)]
        public void FindEvidence_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    InitFindEvidenceStateAudioAndGraphics();
                    break;
                case 1:
                    // Hides the definition highlight again along with the tablet; the small
                    // kitchen and the notepad are first placed here.
                    _definitionHighlight.Visible = false;
                    _tabletGraphic.Visible = false;
                    _dirtyKitchenSmall.CenterRegPoint(false, true, false);
                    _dirtyKitchenSmall.Location = new Point(250.0,300.0);
                    // Hides every child sprite of the small kitchen picture, so none of them shows
                    // until a press handler or the hint button turns it on.
                    foreach (ISprite child in _dirtyKitchenSmall.Children)
                    {
                        child.Visible = false;
                    }
                    _notepad.CenterRegPoint(false, true, false);
                    _notepad.Location = new Point(644.0,300.0);

                    //Enable blue background
                    _backgroundBlue.Location = Point.Origin;

                    //Position hint button
                    _hintButton.CenterRegPoint(false, true, false);
                    // Places the hint button 30 units above the picture's top edge using half its
                    // height; with a height of 200, Y = 300 − 100 − 30 = 170.
                    _hintButton.Location = new Point(_dirtyKitchenSmall.Location.X, _dirtyKitchenSmall.Location.Y - _dirtyKitchenSmall.Height/2 - 30);
                    _hintButton.HighlightSprite.CenterRegPoint(false, true, false);
                    // The highlight sprite gets the same location so it lines up with the button.
                    _hintButton.HighlightSprite.Location = _hintButton.Location;

                    //Set Instruction Buttons
                    AudioManager.SetLastInstruction(_instruct22);

                    // Hotspots, the picture behind them and the hint button are all made
                    // pressable; a press on the picture leads to IncorrectClickState through
                    // DirtyKitchenSmallOnPressed.
                    EnableEvidenceHotspots();
                    _dirtyKitchenSmall.Enable();
                    _hintButton.Enable();
                    EnableUserInput(15000, false);
                    break;
                case 2:
                    // Input is already enabled while this narration and the following steps run.
                    StateManager.WaitFor(AudioManager.Play(_instruct14));
                    break;
                case 3:
                    StateManager.WaitFor(Delay(500));
                    break;
                case 4:
                    // _instruct22 is the clip set as last instruction in case 1; while it plays,
                    // AudioManager_AudioStarted makes the hint button flash.
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct22));
                    break;
                case 5:
                    StateManager.WaitFor(Delay(500));
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [StateAttribute(EvidenceFoundFeedbackAudioState)]
        public void EvidenceFoundFeedbackAudio_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput(true);
                    // The correct sound is waited for only on a first find; on a repeat press case
                    // 0 starts nothing after disabling input and case 1 follows.
                    if (_playCorrectSfx)
                        StateManager.WaitFor(AudioManager.PlaySfx(_correctSfx, .5f));
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.Play(_evidenceFeedbackAudio));
                    break;
                case 2:
                    // After all three finds the end state follows; otherwise input is re-enabled
                    // and this state's default case repeats until the next press handler calls
                    // GoToState.
                    if (_evidence1Pressed && _evidence2Pressed && _evidence3Pressed) StateManager.GoToState(FindEvidenceEndState);
                    else
                        EnableUserInput(15000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        //Find Evidence - Incorrect Click
        [StateAttribute(IncorrectClickState)]
        public void IncorrectClick_State()
        {
            switch (StateManager.Interaction)
            {
                //Plays incorrect sound effect
                case 0:
                    // Example: starting at 0, clicks one and two play only the sound without
                    // waiting. Click three disables input, waits for the sound followed by the
                    // _instruct22 reprompt, and sets the count back to 0.
                    _incorrectClickCount++;
                    if (_incorrectClickCount % 3 == 0)
                    {
                        DisableUserInput(true);
                        StateManager.WaitFor(AudioManager.Play(new AudioSequence(_incorrectSfx, _instruct22)));
                        _incorrectClickCount = 0;
                    }
                    else
                    {
                        AudioManager.Play(_incorrectSfx);
                        
                    }
                        
                    break;

                case 1:
                    // Input is re-enabled on every path, including clicks where case 0 never
                    // disabled it.
                    EnableUserInput(15000, false);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }

        }

        //Find Evidence End
        [StateAttribute(FindEvidenceEndState)]
        public void FindEvidenceEnd_State()
        {
            switch (StateManager.Interaction)
            {
                //Give a pause to bask in the glory of the evidence found
                case 0:
                    DisableUserInput(true);
                    // Hotspots are disabled so no press handler can send control back to the
                    // feedback state during the closing narration.
                    DisableEvidenceHotspots();
                    StateManager.WaitFor(Delay(1000));
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.Play(_instruct18));
                    break;
                case 2:
                    StateManager.WaitFor(Delay(500));
                    break;
                case 3:
                    StateManager.GoToState(TakeEvidenceToDadState);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }

        }

        //Take Evidence to Dad
        [StateAttribute(TakeEvidenceToDadState)]
        public void TakeEvidenceToDadState_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    InitTakeEvidenceToDadStateAudioAndGraphics();
                    break;
                case 1:
                    // Clears the find-evidence scene and brings back _dadGraphic, which
                    // TabletState hid at its origin position.
                    SetEvidenceHotspotsVisibility(false);
                    _dirtyKitchenSmall.Visible = false;
                    _notepad.Visible = false;
                    _hintButton.Visible = false;
                    _dadGraphic.Visible = true;


                    // _instruct19 shares ShowEvidenceHelpOnCuePointReached with _instruct10, so
                    // its cue point makes the help text from GoToDadState visible again.
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct19));
                    break;
                case 2:
                    //Give some time to think
                    StateManager.WaitFor(Delay(1500));
                    break;
                case 3:
                    // The LetsGo clip starts without a wait, so the nav bar button is set up while
                    // it plays.
                    AudioManager.PlayInstruction(_letsgoAudio);
                    // Once the final narration is done, the child moves on with the flashing Let's Go
                    // button.
                    NavBar.EnableButton(NavBarButton.LetsGo, false);
                    NavBar.StartFlashing(NavBarButton.LetsGo);
                    NavBar.LegacyShow(false, false);
                    break;
                case 4:
                    EnableUserInput(15000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;


            }
        }


        /***********************************StateMethods**********************************/
        private void InitIntroStateAudioAndGraphics()
        {
            _instruct1 = InitializeAudio("Instruct1Van");
            _instruct2 = InitializeAudio("Instruct2Van");
            _instruct3 = InitializeAudio("Instruct3Van");
            _instruct4 = InitializeAudio("Instruct4Van");
            _instruct5 = InitializeAudio("Instruct5Van");
            
            // An 800 by 600 white rectangle that the intro places at the origin before the blue
            // background.
            Rect whiteRect = new Rect(0.0, 0.0, 800.0, 600.0);
            _whiteBackground = InitializeRectangleSprite(whiteRect);
            _whiteBackground.SetColor(Colors.White);
           
            _backgroundBlue = InitializeGraphic("BackgroundBlue");
            _cleanKitchen = InitializeGraphic("CleanKitchen");
            _dirtyKitchen = InitializeGraphic("DirtyKitchen");

            // Creates only the splash asset this device will use.
            if (_devicePlaysMP4) _splashscreen = InitializeVideo("Splash");
            else _stillSplashScreen = InitializeGraphic("EvidenceIntro");

        }
        private void InitGoToDadStateAudioAndGraphics()
        {
            _instruct6 = InitializeAudio("Instruct6Van");
            _instruct7 = InitializeAudio("Instruct7Van");
            _instruct8 = InitializeAudio("Instruct1Dad");
            _instruct9 = InitializeAudio("Instruct8Van");
            _instruct10 = InitializeAudio("Instruct2Dad");
            // Hooked before the clip plays; the handler uses _evidenceHelp, which GoToDadState
            // creates in the same case that starts this clip.
            _instruct10.CuePointReached += ShowEvidenceHelpOnCuePointReached;

            _dadGraphic = InitializeGraphic("Dad");
            _margoGraphic = InitializeGraphic("Margo");

        }
        private void InitTabletStateAudioAndGraphics()
        {
            _instruct11 = InitializeAudio("Instruct9Van");
            _instruct12 = InitializeAudio("Instruct10Van");
            _instruct13 = InitializeAudio("Instruct12Van");
            _instruct20 = InitializeAudio("Instruct11Van");

            // These cue points drive the tablet highlights while the clips play, instead of
            // separate state steps.
            _instruct12.CuePointReached += HighlightEvidenceDefinitionOnCuePointReached;
            _instruct20.CuePointReached += HighlightExamplesOnCuePointReached;

            _tabletGraphic = InitializeGraphic("TabletTilted");

            //Create highlight rectangles
            CreateTabletHighlightRectangles();

        }

        private void CreateTabletHighlightRectangles()
        {
            // Three yellow rectangles are created hidden, and the cue-point handlers place and
            // show them. The two example rectangles get opacity 0.3 and rotation here; the
            // definition rectangle gets both in its handler.
            Rect definitionHighlightRect = new Rect(0.0,0.0,280,75);
            _definitionHighlight = InitializeRectangleSprite(definitionHighlightRect);
            _definitionHighlight.SetColor(Colors.Yellow);
            _definitionHighlight.Visible = false;

            Rect examplesHighlightRect = new Rect(0.0,0.0,219,35);
            _examplesHighlight = InitializeRectangleSprite(examplesHighlightRect);
            _examplesHighlight.SetColor(Colors.Yellow);
            _examplesHighlight.Opacity = .3;
            _examplesHighlight.Rotate(5, true, Axis.Z);
            _examplesHighlight.Visible = false;

            Rect examplesHelperRect = new Rect(0.0, 0.0, 293, 90);
            _examplesHelper = InitializeRectangleSprite(examplesHelperRect);
            _examplesHelper.SetColor(Colors.Yellow);
            _examplesHelper.Opacity = .3;
            _examplesHelper.Rotate(5.5, true, Axis.Z);
            _examplesHelper.Visible = false;
        }

        private void InitFindEvidenceStateAudioAndGraphics()
        {
            //Initialize audio and graphics
            _instruct14 = InitializeAudio("Instruct13Van");
            _instruct15 = InitializeAudio("Instruct15Van");
            _instruct16 = InitializeAudio("Instruct14Van");
            _instruct17 = InitializeAudio("Instruct1Mom");
            _instruct18 = InitializeAudio("Instruct16Van");
            _instruct22 = InitializeAudio("Instruct18Van");
            _incorrectSfx = InitializeAudio("IncorrectSFX", AudioType.Sfx);
            _correctSfx = InitializeAudio("CorrectSFX", AudioType.Sfx);

            _dirtyKitchenSmall = InitializeGraphic("DirtyKitchenSmall");
            _dirtyKitchenSmall.Pressed += DirtyKitchenSmallOnPressed;
            _notepad = InitializeGraphic("Notepad");
            _hintButton = InitializeGraphic("HintButton");
            // The highlight graphic is assigned before attaching the press handlers that call
            // Highlight and Unhighlight.
            _hintButton.HighlightSprite = InitializeGraphic("HintButtonHighlight");
            // Delegates for hint button
            _hintButton.PressBegan += HintButtonOnPressBegan;
            _hintButton.PressEnded += HintButtonOnPressEnded;
            _hintButton.Pressed += HintButtonOnPressed;


            _evidenceHighlightGraphics = new List<IGraphic>();
            // Added in jacket, handprint, mom order; indexes 0, 1 and 2 must stay aligned with
            // _evidenceHighlightLocations and the hotspot groups.
            IGraphic jacketHighlight = InitializeGraphic("JacketHighlight", _dirtyKitchenSmall);
            IGraphic handprintHighlight = InitializeGraphic("HandprintHighlight", _dirtyKitchenSmall);
            IGraphic momHighlight = InitializeGraphic("MomHighlight", _dirtyKitchenSmall);
            _evidenceHighlightGraphics.Add(jacketHighlight);
            _evidenceHighlightGraphics.Add(handprintHighlight);
            _evidenceHighlightGraphics.Add(momHighlight);

            // Parks all three highlights at (-1000, -1000) until a find or the hint button moves
            // them to their real spots.
            SetEvidenceHighlightGraphicsLocation(new Point(-1000, -1000));

            _notepadText = new List<IText>();

            //Positions

            _evidenceHotspotLocations = new List<Point>()
                   {new Point(16, 302), 
                    new Point(205, 322), 
                    new Point(360, 185), 
                    new Point(272, 144)};

            // Starts with one slot at (50, 55) for the first notepad line.
            _notepadTextLocations = new List<Point>()
            {new Point(50, 55)};

             _evidenceHighlightLocations = new List<Point>()
            {new Point(58, 269), 
             new Point(234.5, 250), 
             new Point(395, 191)};
            
            // Must run after _evidenceHotspotLocations is filled, since it reads one location per
            // hotspot by index.
            CreateEvidenceRectangles();
        }

        private void CreateEvidenceRectangles()
        {
            _evidenceRect1 = InitializeRectangleSprite(new Rect(0, 0, 80, 160));
            _evidenceRect2 = InitializeRectangleSprite(new Rect(0, 0, 60, 60));
            _evidenceRect3 = InitializeRectangleSprite(new Rect(0, 0, 75, 220));
            _evidenceRectSpeechBubble = InitializeRectangleSprite(new Rect(0, 0, 110, 60));

            _evidenceHotspots = new List<IRectangleSprite> { _evidenceRect1, _evidenceRect2, _evidenceRect3, _evidenceRectSpeechBubble };

            // Every hotspot shares the press-began and press-ended handlers, which tell hotspots
            // apart by reference.
            for (int i = 0; i < _evidenceHotspots.Count; i++)
            {
                _evidenceHotspots[i].Location = _evidenceHotspotLocations[i];
                _evidenceHotspots[i].PressBegan += EvidenceOnPressBegan;
                _evidenceHotspots[i].PressEnded += EvidenceOnPressEnded;
            }

            _evidenceHotspots[0].Pressed += Evidence1Pressed;
            _evidenceHotspots[1].Pressed += Evidence2Pressed;
            _evidenceHotspots[2].Pressed += Evidence3Pressed;
            // The speech bubble and the third rectangle both feed Evidence3Pressed, which disables
            // both so that evidence is found only once.
            _evidenceHotspots[3].Pressed += Evidence3Pressed;
        }

        private void InitTakeEvidenceToDadStateAudioAndGraphics()
        {
            _instruct19 = InitializeAudio("Instruct3Dad");
            _letsgoAudio = InitializeAudio("LetsGo");
            _instruct19.CuePointReached += ShowEvidenceHelpOnCuePointReached;
        }

        private void EnableEvidenceHotspots()
        {
            foreach (IRectangleSprite e in _evidenceHotspots)
            {
                e.Enable();
            }
        }

        private void DisableEvidenceHotspots()
        {
            foreach (IRectangleSprite e in _evidenceHotspots)
            {
                e.Disable();
            }
        }

        private void SetEvidenceHotspotsVisibility(bool visible)
        {
            foreach (IRectangleSprite e in _evidenceHotspots)
            {
                e.Visible = visible;
            }
        }

        private void SetEvidenceHighlightVisibility(bool visible)
        {
            // j walks _evidenceHighlightLocations in step with the graphics, so both lists must
            // keep three matching entries.
            int j = 0;
            foreach (IGraphic g in _evidenceHighlightGraphics)
            {
                g.Location = _evidenceHighlightLocations[j];
                g.Visible = visible;
                j++;
            }
        }

        private void SetEvidenceHighlightGraphicsLocation(Point p)
        {
            foreach (IGraphic g in _evidenceHighlightGraphics)
            {
                g.Location = p;
            }
        }

        private void EvidenceOnPressBegan(object sender, PressEventArgs pressEventArgs)
        {
            // Hides the matching highlight while a hotspot is pressed; EvidenceOnPressEnded shows
            // it again on release.
            IRectangleSprite e = sender as IRectangleSprite;

            if (e == null) return;
            if (e == _evidenceHotspots[0])
            {
                if (_evidenceHighlightGraphics[0].Visible)
                    _evidenceHighlightGraphics[0].Visible = false;
            }

            else if (e == _evidenceHotspots[1])
            {
                if (_evidenceHighlightGraphics[1].Visible)
                    _evidenceHighlightGraphics[1].Visible = false;
            }

            else if (e == _evidenceHotspots[2] || e == _evidenceHotspots[3])
            {
                if (_evidenceHighlightGraphics[2].Visible)
                    _evidenceHighlightGraphics[2].Visible = false;
            }

        }

        private void EvidenceOnPressEnded(object sender, PressEventArgs pressEventArgs)
        {
            IRectangleSprite e = sender as IRectangleSprite;

            if (e == null) return;
            // Shows the matching highlight at its current location; before a find or a hint press
            // that is still (-1000, -1000).
            if (e == _evidenceHotspots[0])
            {
                _evidenceHighlightGraphics[0].Visible = true;
            }

            else if (e == _evidenceHotspots[1])
            {
                _evidenceHighlightGraphics[1].Visible = true;
            }

            else if (e == _evidenceHotspots[2] || e == _evidenceHotspots[3])
            {
                _evidenceHighlightGraphics[2].Visible = true;
            }
        }

        private void Evidence1Pressed(object sender, PressEventArgs pressEventArgs)
        {
            // First press only: adds a notepad line, places the highlight and disables this
            // hotspot. A later press only turns off the correct sound, and either way control
            // moves to the feedback state.
            if (!_evidence1Pressed)
            {
                IText t = InitializeText("- Margo's jacket is right by the cookie plate, and it has cookie icing on it.", _notepad);
                t.Location = _notepadTextLocations[0];
                t.Width = 225;
                _notepadText.Add(t);
                _notepadTextLocations.RemoveAt(0);
                // Next slot has the same X and a Y moved down by the line's height, truncated to
                // an int, plus 15; a line at (50, 55) with height 48.6 gives (50, 118).
                _notepadTextLocations.Add(t.Location.AddY((int)t.Height + 15));
                
                _evidenceHighlightGraphics[0].Location = _evidenceHighlightLocations[0];
                _evidenceHighlightGraphics[0].Visible = true;
                //Disable the associated CollidableRectangle
                _evidenceHotspots[0].Disable();
                
                _evidence1Pressed = true;
                _evidenceFeedbackAudio = _instruct15;
                _playCorrectSfx = true;
                // A find restarts the count toward the wrong-click reprompt.
                _incorrectClickCount = 0;
            }
            else
            {
                //Don't play the sound effect again
                _playCorrectSfx = false;
            }
            StateManager.GoToState(EvidenceFoundFeedbackAudioState);
        }

        private void Evidence2Pressed(object sender, PressEventArgs pressEventArgs)
        {
            // Same steps as Evidence1Pressed with index 1 and _instruct16; the line takes whatever
            // slot is next, so notepad order follows find order.
            if (!_evidence2Pressed)
            {

                IText t = InitializeText("- There is a handprint small enough to be Margo's, and it's covered in cookie icing.", _notepad);
                t.Location = _notepadTextLocations[0];
                t.Width = 225;
                _notepadText.Add(t);
                _notepadTextLocations.RemoveAt(0);
                _notepadTextLocations.Add(t.Location.AddY((int)t.Height + 15));
                
                _evidenceHighlightGraphics[1].Location = _evidenceHighlightLocations[1];
                _evidenceHighlightGraphics[1].Visible = true;
                //Disable the associated CollidableRectangle
                _evidenceHotspots[1].Disable();
                
                _evidence2Pressed = true;
                _evidenceFeedbackAudio = _instruct16;
                _playCorrectSfx = true;
                _incorrectClickCount = 0;
            }
            else
            {
                //Don't play the sound effect again
                _playCorrectSfx = false;
            }
            StateManager.GoToState(EvidenceFoundFeedbackAudioState);
        }

        private void Evidence3Pressed(object sender, PressEventArgs pressEventArgs)
        {
            // Reached from two hotspots, and the first find disables both of them.
            if (!_evidence3Pressed)
            {

                IText t = InitializeText("- Mom said, \"I saw Margo eating them.\"", _notepad);
                t.Location = _notepadTextLocations[0];
                t.Width = 225;
                _notepadText.Add(t);
                _notepadTextLocations.RemoveAt(0);
                _notepadTextLocations.Add(t.Location.AddY((int)t.Height + 15));
               
                _evidenceHighlightGraphics[2].Location = _evidenceHighlightLocations[2];
                _evidenceHighlightGraphics[2].Visible = true;
                //Disable the associated CollidableRectangles
                _evidenceHotspots[2].Disable();
                _evidenceHotspots[3].Disable();
                
                _evidence3Pressed = true;
                _evidenceFeedbackAudio = _instruct17;
                _playCorrectSfx = true;
                _incorrectClickCount = 0;
            }
            else
            {
                //Don't play the sound effect again
                _playCorrectSfx = false;
            }
            StateManager.GoToState(EvidenceFoundFeedbackAudioState);
        }

        private void HintButtonOnPressBegan(object sender, PressEventArgs pressEventArgs)
        {
            IGraphic i = sender as IGraphic;
            if (i != null)
            {
                i.Highlight();
            }
        }

        private void HintButtonOnPressEnded(object sender, PressEventArgs pressEventArgs)
        {
            IGraphic i = sender as IGraphic;
            if (i != null)
            {
                i.Unhighlight();
            }
        }

        private void HintButtonOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            IGraphic i = sender as IGraphic;
            if (i != null)
            {
                // Reveals all three highlights at their real locations, including evidence not yet
                // found; the found flags stay unchanged.
                SetEvidenceHighlightVisibility(true);
            }
        }

        private void DirtyKitchenSmallOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            // Every press that reaches the small kitchen picture counts as a wrong click.
            StateManager.GoToState(IncorrectClickState);
        }

        private void HighlightExamplesOnCuePointReached(object sender, CuePointReachedEventArgs cuePointReachedEventArgs)
        {
            // The 1st cue point places the 219 by 35 highlight at (264, 277); the 2nd resizes it
            // to 60 wide and moves it; the 3rd resizes it to 140; the 4th moves it and shows the
            // larger helper rectangle. The counter is never reset, so later cue points change
            // nothing.
            switch (_examplesHighlightCounter)
            {
                case 0:
                    _examplesHighlight.Location = new Point(264, 277);
                    _examplesHighlight.Visible = true;
                    _examplesHighlightCounter++;
                    return;
                case 1:
                    _examplesHighlight.Resize(60, 35, false, true, false);
                    _examplesHighlight.Location = new Point(490, 296);
                    _examplesHighlightCounter++;
                    return;
                case 2:
                    _examplesHighlight.Resize(140, 35, false, true, false);
                    _examplesHighlight.Location = new Point(259, 306);
                    _examplesHighlightCounter++;
                    return;
                case 3:
                    _examplesHighlight.Location = new Point(399, 316.5);
                    _examplesHelper.Location = new Point(244, 336);
                    _examplesHelper.Visible = true;
                    _examplesHighlightCounter++;
                    return;
                default: 
                    return;
            }
        }

        private void HighlightEvidenceDefinitionOnCuePointReached(object sender, CuePointReachedEventArgs cuePointReachedEventArgs)
        {
            // Sets location, rotation and opacity each time the cue point fires.
            _definitionHighlight.Location = new Point(281.5,172);
            _definitionHighlight.Rotate(5, true, Axis.Z);
            _definitionHighlight.Visible = true;
            _definitionHighlight.Opacity = .3;

        }

        private void ShowEvidenceHelpOnCuePointReached(object sender, CuePointReachedEventArgs cuePointReachedEventArgs)
        {
            // Shared by _instruct10 and _instruct19; it relies on _evidenceHelp having been
            // created in GoToDadState.
            _evidenceHelp.Visible = true;
        }

        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            // The hint button flashes only while the _instruct22 clip plays; the base handler
            // still runs afterwards.
            if (e.Audio == _instruct22)
            {
                _hintButton.StartFlashing();
            }
            base.AudioManager_AudioStarted(sender, e);
        }

        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            // Stops the flashing started in AudioManager_AudioStarted when the same clip stops.
            if (e.Audio == _instruct22)
            {
                _hintButton.StopFlashing();
            }
            base.AudioManager_AudioStopped(sender, e);
        }
    }

    
}
