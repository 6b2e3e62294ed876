/*
 * Runs a six-label sorting activity in which the child drags each label onto the left or right
 * cart, and scores whether each label landed right on the first try. Each state method is a switch
 * on StateManager.Interaction: Intro loads sprites, audio and event handlers over several steps,
 * and Play waits for a drag. A drop handler on each label reads which cart title is highlighted
 * and moves to Correct or Wrong; Wrong grays the other cart and plays hint audio, and Correct
 * parks the label and resets the carts. After six correct drops, End submits the _scoring
 * dictionary and turns on the NavBar GoTo button.
 */
using QuaviTix;
using SelvoVel.Extensions;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Primitives;
using ValneRex.Sprites;
using ValneRex.Media;
using ValneRex.Attributes;
using System.Collections.Generic;
using System.Linq;

namespace SelvoVel.FiccionYNoFiccionPrueba
{
    /// <summary>
    /// Activity whose fiction labels (IsFiction true) belong on the left cart and whose nonfiction
    /// labels belong on the right cart; labels, carts and cart titles share highlight and gray
    /// state, and the drop handler reads that state to pick the next state.
    /// </summary>
    [ActivityVisibility(ReleaseLevel.GoldMaster, ReleaseVisibility.InAll)]
    [ProductFeature(Product.Reader)]
    [ActivitySequenceName("FantasiaYRealidadPractica")]
    public class FiccionYNoFiccionPrueba : Activity
    {
        /// <summary>
        /// State ids passed to the State attributes and to StateManager.GoToState; the flow is
        /// Intro, then Play, then Correct or Wrong after each drop, and End once six labels are on
        /// carts.
        /// </summary>
        protected const int Intro = 1;
        protected const int Play = 2;
        protected const int Wrong = 3;
        protected const int Correct = 4;
        protected const int End = 5;

        /// <summary>
        /// Z-index layers: background 0, librarian heads 1, librarian body and carts 2, cart titles
        /// 3, a dropped label 4, and a pressed label or the splash 5, so a dragged label draws
        /// above everything but the splash.
        /// </summary>
        const int Layer0 = 0;
        const int Layer1 = 1;
        const int Layer2 = 2;
        const int Layer3 = 3;
        const int Layer4 = 4;
        const int Layer5 = 5;
        /// <summary>
        /// Drag zones checked against the pointer in HighlightCartsWithLabels: below Y 293 and left
        /// of X 383 is the left cart, below Y 293 and right of X 413 is the right cart; X from 383
        /// to 413 is neither, so no title lights there.
        /// </summary>
        const int YBoundary = 293;
        const int XLeftCartBoundary = 383;
        const int XRightCartBoundary = 413;

        /// <summary>
        /// Count of correct drops; Correct_State goes to End when it reaches 6, one per label.
        /// </summary>
        int _numOfLabelsOnCarts;

        /// <summary>
        /// Resting spots of the six labels, built and shuffled in RandomizeLabelPositions; index i
        /// is the start point of _labels[i].
        /// </summary>
        List<Point> _originalLabelPoints;

        IGraphic _background;
        IGraphic _leftCart;
        IGraphic _rightCart;
        IGraphic _splash;

        IGraphic _libBody;
        IGraphic _libHeadHappy;
        IGraphic _libHeadNeutral;
        IGraphic _libHeadSad;

        /// <summary>
        /// The six labels in fixed order: indexes 0 to 2 are fiction, 3 to 5 nonfiction, matching
        /// the Label1 to Label6 audio and the text set in CreateTextForLabels.
        /// </summary>
        List<Label> _labels;
        IButtonSprite _fictionTitle;
        IButtonSprite _nonfictionTitle;
        /// <summary>
        /// Label most recently dropped, set in the PressEnded handler from LabelDrop; Wrong_State
        /// and Correct_State act on it, so it is null until the first drop.
        /// </summary>
        Label _focusLabel;

        /// <summary>
        /// Protected read-only access to the label list and the two cart title buttons.
        /// </summary>
        protected List<Label> test_labels
        {
            get
            {
                return _labels;
            }
        }

        protected IButtonSprite test_fictionTitle
        {
            get
            {
                return _fictionTitle;
            }
        }

        protected IButtonSprite test_nonfictionTitle
        {
            get
            {
                return _nonfictionTitle;
            }
        }

        // Audio
        IAudio _instruct1;
        /// <summary>
        /// Instruct4, Instruct5 and Instruct6 stay null until the first wrong drop loads them in
        /// InitWrongAudios; DisposeAll checks them for null.
        /// </summary>
        IAudio _instruct2;
        IAudio _instruct3;
        IAudio _instruct4;
        IAudio _instruct5;
        IAudio _instruct6;
        IAudio _instruct7;
        IAudio _letsGoAudio;
        IAudio _correctAudio;
        IAudio _incorrectAudio;

        /// <summary>
        /// Sounds naming each cart, played when a title is pressed or when a dragged label enters a
        /// cart zone.
        /// </summary>
        IAudio _cartAudioFiction;
        IAudio _cartAudioNonfiction;

        /// <summary>
        /// Rebuilt on every wrong drop: incorrect sound, Instruct4, then the dropped label's own
        /// audio.
        /// </summary>
        AudioSequence _wrongAudioSequence;

        /// <summary>
        /// True while the pointer is outside a cart zone, so the cart sound plays once per entry
        /// into the zone rather than on every move event inside it.
        /// </summary>
        bool _playIntoFictionAudio = true;
        bool _playIntoNonfictionAudio = true;
        /// <summary>
        /// Set by the Instruct5 or Instruct6 cue point when it highlights a title; Wrong_State step
        /// 4 clears those highlights and resets the flag.
        /// </summary>
        bool _cuePointHighlight = false;

        IText _label1Text;
        IText _label2Text;
        IText _label3Text;
        IText _label4Text;
        IText _label5Text;
        IText _label6Text;

        // Results
        Dictionary<string, bool> _scoring;

        /// <summary>
        /// Required constructor for all activities
        /// </summary>
        public FiccionYNoFiccionPrueba(ActivityDependencies dependencies)
            : base(dependencies)
        {
        }

        #region States

        /// <summary>
        /// Startup steps in order: steps 0 and 1 create sprites, labels and audio; step 2 hooks
        /// title, cart and highlight handlers; steps 3 to 6 show the scene and play the
        /// instructions; step 7 hooks label audio and drop handling and hands over to Play.
        /// </summary>
        [State(Intro)]
        public void Intro_State()
        {
            // Steps that call WaitFor hold the next step until the given audio or delay ends;
            // steps that only set up objects carry no wait.
            switch (this.StateManager.Interaction)
            {
                // Initializing variables
                case 0:
                    // Title buttons come first because InitGraphics sets their z-index and
                    // position.
                    this.NavBar.LegacyHide(false);
                    InitVariables();
                    InitGraphics();

                    _scoring = new Dictionary<string, bool>();

                    break;

                // Loading the labels
                case 1:
                    // CreateLabels must run before CreateTextForLabels and every later step that
                    // indexes _labels.
                    CreateLabels();
                    CreateTextForLabels();

                    InitAudio();

                    // Keeps labels from being dragged during the intro; Play_State enables
                    // dragging again.
                    DisableDraggingLabels();

                    break;

                case 2:
                    // Handlers hooked here read _labels and the title buttons, so this step must
                    // follow the two setup steps above.
                    SetUpHighlightsOnLabels();
                    HighlightFictionTitleClicked();
                    HighlightNonfictionTitleClicked();
                    HighlightCartsWithLabels();

                    this.StateManager.WaitFor(this.AudioManager.PlayInstruction(_instruct1, false));
                    break;

                // Fade out the splash screen
                case 3:
                    _splash.FadeOut(1000);
                    this.StateManager.WaitFor(this.Delay(1000));
                    break;

                // Show the labels and librarian and play the audio instruction
                case 4:
                    // Labels were faded out at their shuffled spots in CreateLabels; they are set
                    // there again before fading in with the librarian.
                    SetLabelsToOriginalLocations();
                    PositionFundamentalSprites();

                    _splash.Dispose();

                    LabelVisibility(true);
                    LibrarianVisibility(true);

                    this.StateManager.WaitFor(this.AudioManager.PlayInstruction(_instruct2, false));
                    break;

                case 5:
                    // Clears any highlight left from pressing a title or dragging during the
                    // earlier instructions.
                    _leftCart.Unhighlight();
                    _rightCart.Unhighlight();
                    _fictionTitle.Unhighlight();
                    _nonfictionTitle.Unhighlight();

                    // Hooked before Instruct3 plays in the next step; its cue points light the
                    // labels and clear them again.
                    _instruct3.CuePointReached += Instruct3OnCuePointReached;

                    break;

                // Play the instruction while the labels are highlighted
                case 6:

                    this.StateManager.WaitFor(this.AudioManager.PlayInstruction(_instruct3, false));
                    break;

                case 7:
                    // The sad head is replaced by the neutral head for the rest of the activity;
                    // Correct_State later swaps neutral for happy.
                    _libHeadSad.Dispose();
                    _libHeadNeutral.Visible = true;

                    // Label press audio and the drop handler are hooked only now, so drops during
                    // the intro do not change state.
                    PlayLabelAudio();
                    LabelDrop();

                    this.StateManager.GoToState(Play);
                    break;

                default:
                    this.StateManager.RepeatInteraction();
                    break;
            }
        }

        /*
         * PLAY
         *
         * Waiting state for user actions.
         */
        [State(Play)]
        public void Play_State()
        {
            switch (this.StateManager.Interaction)
            {
                case 0:
                    // Enables dragging on all six labels, including any on carts; the drop handler
                    // still tells right from wrong by the title highlights.
                    EnableDraggingLabels();
                    EnableUserInput(15000);
                    break;
                default:
                    this.StateManager.RepeatInteraction();
                    break;
            }
        }

        /*
         * WRONG
         *
         * Handles incorrect responses.
         */
        [State(Wrong)]
        public void Wrong_State()
        {
            switch (this.StateManager.Interaction)
            {
                case 0:
                    // Skips highlighted labels; the focus label is highlighted only after this
                    // call, so it is frozen here and unfrozen in step 3.
                    DisableDraggingLabels();

                    // The wrongly dropped label goes back to its start point and stays highlighted
                    // through the hint.
                    this._focusLabel.SetToOriginalLoc();


                    _focusLabel.LabelSprite.Highlight();
                    _leftCart.Unhighlight();
                    _rightCart.Unhighlight();
                    _fictionTitle.Unhighlight();
                    _nonfictionTitle.Unhighlight();

                    DisableUserInput();

                    // Builds the hint sequence for this label, loading the hint audio on the first
                    // wrong drop.
                    InitWrongAudios(_focusLabel);

                    break;

                case 1:
                    // Instruct5 highlights the nonfiction title at its cue point and Instruct6 the
                    // fiction title, pointing the child at the right cart.
                    _instruct5.CuePointReached += Instruct5OnCuePointReached;
                    _instruct6.CuePointReached += Instruct6OnCuePointReached;

                    break;

                case 2:

                    this.StateManager.WaitFor(this.AudioManager.Play(_wrongAudioSequence, false));
                    break;

                // Only the focus label is draggable again; the wrong cart stays grayed and its
                // title disabled from the drop handler, so only the right zone can light.
                case 3:
                    EnableUserInput(15000);
                    
                    _focusLabel.EnableDragging();

                    // Nonfiction labels get Instruct5 and fiction labels get Instruct6, so the
                    // hint lights the title of the label's own cart; SetLastInstruction records
                    // the same clip.
                    var instruction = _instruct5;
                    AudioManager.SetLastInstruction(_instruct5);

                    if (_focusLabel.IsFiction)
                    {
                        instruction = _instruct6;
                        AudioManager.SetLastInstruction(_instruct6);
                    }

                    this.StateManager.WaitFor(this.AudioManager.Play(instruction, false));

                    break;

                case 4:
                    // A title lit by the hint cue would let the next drop anywhere count as
                    // correct, because the drop handler reads only IsHighlighted; this clears it
                    // once the hint audio is done.
                    if (_cuePointHighlight)
                    {
                        _leftCart.Unhighlight();
                        _rightCart.Unhighlight();
                        _nonfictionTitle.Unhighlight();
                        _fictionTitle.Unhighlight();

                        _cuePointHighlight = false;
                    }

                    break;
                default:
                    this.StateManager.RepeatInteraction();
                    break;
            }
        }

        /*
         * CORRECT
         *
         * Response is correct. Repeat as needed.
         */
        [State(Correct)]
        public void Correct_State()
        {
         
            switch (this.StateManager.Interaction)
            {
                case 0:
                    // Add results to dictionary
                    if (!_rightCart.IsGrayed && !_leftCart.IsGrayed)
                    {
                        _scoring[_focusLabel.Text] = true;
                    }
                    else
                    {
                        _scoring[_focusLabel.Text] = false;
                    }

                    // The happy head shows until the next drag, when the PressMoved handler swaps
                    // back to neutral.
                    _libHeadNeutral.Visible = false;
                    _libHeadHappy.Visible = true;

                    _focusLabel.SetToCartLoc();
                    _focusLabel.DisableDragging();

                    // Ungrays labels on the other cart, which were grayed if this label first went
                    // to the wrong cart; for a fiction label that is the nonfiction cart
                    // (isFiction false).
                    if (_focusLabel.IsFiction)
                    {
                        ChangeColorToLabelsOnCart(false, false);
                    }
                    else
                    {
                        ChangeColorToLabelsOnCart(true, false);
                    }

                    // Correct and wrong cases both end by clearing grays, highlights and disabled
                    // titles so the next label starts clean.
                    AudioManager.SetLastInstruction(_instruct3);
                    ResetForNextLabel();
                    _numOfLabelsOnCarts++;

                    this.StateManager.WaitFor(this.AudioManager.Play(_correctAudio, false));
                    break;

                case 1:
                    // Six matches the label count, so End runs right after the last label is
                    // placed.
                    if (_numOfLabelsOnCarts == 6)
                    {
                        this.StateManager.GoToState(End);
                    }
                    else
                    {
                        this.StateManager.GoToState(Play);
                    }
                    break;

                default:
                    this.StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(End)]
        public void End_State()
        {
            switch (this.StateManager.Interaction)
            {
                case 0:
                    // Stops input and both title buttons so no more drags or cart sounds happen
                    // during the closing audio.
                    DisableUserInput();

                    _nonfictionTitle.Disable();
                    _fictionTitle.Disable();

                    // LetsGo is loaded here because only the End state plays it; its start and
                    // stop events drive the GoTo button flashing.
                    _letsGoAudio = InitializeAudio("LetsGo", AudioType.SFX, AudioRequirement.Required, true);
                    this.StateManager.WaitFor(this.AudioManager.Play(_instruct7, false));

                    // Shows the happy head at the origin for the closing screen.
                    _libHeadSad.Dispose();
                    _libHeadHappy.Location = Point.Origin;
                    this.NavBar.EnableButton(NavBarButton.GoTo, false);
                    break;

                case 1:
                    // Submits one entry per label that reached a cart, six after a full run.
                    SetMasteryScoresData(_scoring);

                    EnableUserInput(15000);
                    // AudioManager_AudioStarted starts flashing the GoTo button when this clip
                    // begins and AudioManager_AudioStopped stops it when the clip ends.
                    this.AudioManager.PlayInstruction(_letsGoAudio, false);
                    this.NavBar.LegacyShow(false, false);
                    break;

                default:
                    this.StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Cue points inside Instruct3: "labels" lights every label not yet on a cart and
        /// "labels_end" clears them; AudioManager_AudioStopped also clears them when Instruct3
        /// stops.
        /// </summary>
        private void Instruct3OnCuePointReached(object sender, CuePointReachedEventArgs cuePointReachedEventArgs)
        {
            var label = cuePointReachedEventArgs.Text;

            switch (label)
            {
                case "labels":
                    LabelHighlight(true);
                    break;
                case "labels_end":
                    LabelHighlight(false);
                    break;
            }
        }

        /// <summary>
        /// The first wrong drop finds _instruct4 null and loads the four hint clips once; later
        /// calls reuse them and only rebuild the sequence around the new label's audio.
        /// </summary>
        private void InitWrongAudios(Label l)
        {
            if (_instruct4 == null)
            {
                _incorrectAudio = InitializeAudio("Incorrect", AudioType.Feedback, AudioRequirement.Required, true);
                _instruct4 = InitializeAudio("Instruct4", AudioType.Instruction, AudioRequirement.Required, true);
                _instruct5 = InitializeAudio("Instruct5", AudioType.Instruction, AudioRequirement.Required, true);
                _instruct6 = InitializeAudio("Instruct6", AudioType.Instruction, AudioRequirement.Required, true);
            }

            _wrongAudioSequence = new AudioSequence(_incorrectAudio, _instruct4, l.LabelAudio);
        }

        /// <summary>
        /// Cue handlers for the two hint clips: each lights one cart title and raises
        /// _cuePointHighlight so Wrong_State step 4 can clear it.
        /// </summary>
        private void Instruct6OnCuePointReached(object sender, CuePointReachedEventArgs cuePointReachedEventArgs) 
        {
            _cuePointHighlight = true;
            _fictionTitle.Highlight();
        }

        private void Instruct5OnCuePointReached(object sender, CuePointReachedEventArgs cuePointReachedEventArgs) 
        {
            _cuePointHighlight = true;
            _nonfictionTitle.Highlight();
        }

        /// <summary>
        /// Lights every label not on a cart or clears them all; the focus label's highlight, saved
        /// before the loop, is put back when a cart is grayed. Example: during a hint the focus
        /// label is lit and the right cart grayed, so clearing leaves only the focus label lit.
        /// </summary>
        private void LabelHighlight(bool highlight)
        {
            bool isHighlighted = false;

            if (_focusLabel != null)
            {
                isHighlighted = _focusLabel.LabelSprite.IsHighlighted;
            }

            foreach (var l in _labels)
            {
                if (highlight && !l.OnCart)
                {
                    l.LabelSprite.Highlight();
                }
                else
                {
                    l.LabelSprite.Unhighlight();
                }
            }

            if (isHighlighted)
            {
                if (_leftCart.IsGrayed || _rightCart.IsGrayed)
                {
                    _focusLabel.LabelSprite.Highlight();
                }
            }
        }

        /// <summary>
        /// Only the body and sad head fade; the happy and neutral heads are shown or hidden through
        /// Visible elsewhere.
        /// </summary>
        private void LibrarianVisibility(bool visibility)
        {
            if (visibility)
            {
                _libBody.FadeIn(1000);
                _libHeadSad.FadeIn(1000);
            }
            else
            {
                _libBody.FadeOut();
                _libHeadSad.FadeOut();
            }
        }

        /// <summary>
        /// Fades all six labels in over 1000 or out, whether or not they sit on a cart.
        /// </summary>
        private void LabelVisibility(bool visibility)
        {
            foreach (var l in _labels)
            {
                if (visibility)
                {
                    l.LabelSprite.FadeIn(1000);
                }
                else
                {
                    l.LabelSprite.FadeOut();
                }
            }
        }

        /// <summary>
        /// Loads clips used from the intro onward; hint clips come later in InitWrongAudios and
        /// LetsGo in End_State.
        /// </summary>
        private void InitAudio()
        {
            _correctAudio = InitializeAudio("Correct", AudioType.Feedback, AudioRequirement.Required, true);
            _instruct1 = InitializeAudio("Instruct1", AudioType.SFX, AudioRequirement.Required, true);
            _instruct2 = InitializeAudio("Instruct2", AudioType.Instruction, AudioRequirement.Required, true);
            _instruct3 = InitializeAudio("Instruct3", AudioType.Instruction, AudioRequirement.Required, true);
            _instruct7 = InitializeAudio("Instruct7", AudioType.SFX, AudioRequirement.Required, true);

            _cartAudioFiction = InitializeAudio("CartFiction", AudioType.SFX, AudioRequirement.Required, true);
            _cartAudioNonfiction = InitializeAudio("CartNonfiction", AudioType.SFX, AudioRequirement.Required, true);
        }

        /// <summary>
        /// Cart title buttons use the same image for highlight and pressed looks; both are enabled
        /// here and disabled only after a wrong drop or in End.
        /// </summary>
        private void InitVariables()
        {
            _fictionTitle = InitializeButtonSprite("Cart_Left_Title", "Cart_Left_Title_hi", "Cart_Left_Title_hi", null, true);
            _nonfictionTitle = InitializeButtonSprite("Cart_Right_Title", "Cart_Right_Title_hi", "Cart_Right_Title_hi", null, true);

            _fictionTitle.Enable();
            _nonfictionTitle.Enable();
        }

        /// <summary>
        /// Creates the librarian, background, splash and both carts, each cart with a gray image
        /// used by Gray and Ungray, then sets the layers.
        /// </summary>
        private void InitGraphics()
        {
            _libBody = InitializeGraphic("Librarian_Body", null, false, true);
            _libHeadHappy = InitializeGraphic("Librarian_Head_Happy", null, false, true);
            _libHeadNeutral = InitializeGraphic("Librarian_Head_Neutral", null, false, true);
            _libHeadSad = InitializeGraphic("Librarian_Head_Sad", null, false, true);
            // Body and sad head start faded out; Intro step 4 fades them in.
            LibrarianVisibility(false);

            _background = InitializeGraphic("Background", null, false, true);
            _splash = InitializeGraphic("Splash", null, false, true);

            _leftCart = InitializeGraphic("Cart_Left", null, false, true);
            _rightCart = InitializeGraphic("Cart_Right", null, false, true);
            _leftCart.GraySprite = InitializeGraphic("Cart_Left_Gray", null, false, true);
            _rightCart.GraySprite = InitializeGraphic("Cart_Right_Gray", null, false, true);

            _background.Location = Point.Origin;
            _splash.Location = Point.Origin;

            _background.ZIndex = Layer0;
            _splash.ZIndex = Layer5;
            _libBody.ZIndex = Layer2;
            _libHeadHappy.ZIndex = Layer1;
            _libHeadNeutral.ZIndex = Layer1;
            _libHeadSad.ZIndex = Layer1;
            _leftCart.ZIndex = Layer2;
            _rightCart.ZIndex = Layer2;
            _fictionTitle.ZIndex = Layer3;
            _nonfictionTitle.ZIndex = Layer3;

            // Happy and neutral heads start hidden; only one head shows at a time.
            _libHeadHappy.Visible = false;
            _libHeadNeutral.Visible = false;

            PositionFundamentalSprites();
            
        }

        /// <summary>
        /// Title buttons sit at fixed points and the other sprites at the origin; called from
        /// InitGraphics and again in Intro step 4.
        /// </summary>
        private void PositionFundamentalSprites()
        {
            _fictionTitle.Location = new Point(125, 375);
            _nonfictionTitle.Location = new Point(520, 375);
            _leftCart.Location = Point.Origin;
            _rightCart.Location = Point.Origin;
            _libBody.Location = Point.Origin;
            _libHeadSad.Location = Point.Origin;
            _libHeadHappy.Location = Point.Origin;
            _libHeadNeutral.Location = Point.Origin;
        }

        /// <summary>
        /// Builds the six label buttons, each with highlight and pressed images made from the same
        /// image name but loaded as separate graphics, hidden and reparented to the label's normal
        /// image.
        /// </summary>
        private void CreateLabels()
        {
            IButtonSprite labelFict1 = InitializeButtonSprite("Btn_Fiction1", null, null, null, true);
            IButtonSprite labelFict2 = InitializeButtonSprite("Btn_Fiction2", null, null, null, true);
            IButtonSprite labelFict3 = InitializeButtonSprite("Btn_Fiction3", null, null, null, true);
            IButtonSprite labelNonfict1 = InitializeButtonSprite("Btn_Nonfiction1", null, null, null, true);
            IButtonSprite labelNonfict2 = InitializeButtonSprite("Btn_Nonfiction2", null, null, null, true);
            IButtonSprite labelNonfict3 = InitializeButtonSprite("Btn_Nonfiction3", null, null, null, true);

            labelFict1.ButtonHighlight = InitializeGraphic("Btn_Fiction1_Hi", null, false, true);
            labelFict2.ButtonHighlight = InitializeGraphic("Btn_Fiction2_Hi", null, false, true);
            labelFict3.ButtonHighlight = InitializeGraphic("Btn_Fiction3_Hi", null, false, true);
            labelNonfict1.ButtonHighlight = InitializeGraphic("Btn_Nonfiction1_Hi", null, false, true);
            labelNonfict2.ButtonHighlight = InitializeGraphic("Btn_Nonfiction2_Hi", null, false, true);
            labelNonfict3.ButtonHighlight = InitializeGraphic("Btn_Nonfiction3_Hi", null, false, true);

            labelFict1.ButtonDepressed = InitializeGraphic("Btn_Fiction1_Hi", null, false, true);
            labelFict2.ButtonDepressed = InitializeGraphic("Btn_Fiction2_Hi", null, false, true);
            labelFict3.ButtonDepressed = InitializeGraphic("Btn_Fiction3_Hi", null, false, true);
            labelNonfict1.ButtonDepressed = InitializeGraphic("Btn_Nonfiction1_Hi", null, false, true);
            labelNonfict2.ButtonDepressed = InitializeGraphic("Btn_Nonfiction2_Hi", null, false, true);
            labelNonfict3.ButtonDepressed = InitializeGraphic("Btn_Nonfiction3_Hi", null, false, true);

            labelFict1.ButtonHighlight.Visible = false;
            labelFict2.ButtonHighlight.Visible = false;
            labelFict3.ButtonHighlight.Visible = false;
            labelNonfict1.ButtonHighlight.Visible = false;
            labelNonfict2.ButtonHighlight.Visible = false;
            labelNonfict3.ButtonHighlight.Visible = false;

            labelFict1.ButtonDepressed.Visible = false;
            labelFict2.ButtonDepressed.Visible = false;
            labelFict3.ButtonDepressed.Visible = false;
            labelNonfict1.ButtonDepressed.Visible = false;
            labelNonfict2.ButtonDepressed.Visible = false;
            labelNonfict3.ButtonDepressed.Visible = false;

            labelFict1.ButtonHighlight.ChangeParentTo(labelFict1.ButtonNormal, false);
            labelFict2.ButtonHighlight.ChangeParentTo(labelFict2.ButtonNormal, false);
            labelFict3.ButtonHighlight.ChangeParentTo(labelFict3.ButtonNormal, false);
            labelNonfict1.ButtonHighlight.ChangeParentTo(labelNonfict1.ButtonNormal, false);
            labelNonfict2.ButtonHighlight.ChangeParentTo(labelNonfict2.ButtonNormal, false);
            labelNonfict3.ButtonHighlight.ChangeParentTo(labelNonfict3.ButtonNormal, false);

            labelFict1.ButtonDepressed.ChangeParentTo(labelFict1.ButtonNormal, false);
            labelFict2.ButtonDepressed.ChangeParentTo(labelFict2.ButtonNormal, false);
            labelFict3.ButtonDepressed.ChangeParentTo(labelFict3.ButtonNormal, false);
            labelNonfict1.ButtonDepressed.ChangeParentTo(labelNonfict1.ButtonNormal, false);
            labelNonfict2.ButtonDepressed.ChangeParentTo(labelNonfict2.ButtonNormal, false);
            labelNonfict3.ButtonDepressed.ChangeParentTo(labelNonfict3.ButtonNormal, false);

            // Shuffles the six start points, so the lists pair labels with random rows.
            RandomizeLabelPositions();
            List<IAudio> labelAudios = GetLabelAudios();

            // After the shuffle, whichever rows labels 0 and 3 drew are moved up 5 pixels; for
            // example (232, 105) becomes (232, 100).
            _originalLabelPoints[0] = new Point(_originalLabelPoints[0].X, _originalLabelPoints[0].Y - 5);
            _originalLabelPoints[3] = new Point(_originalLabelPoints[3].X, _originalLabelPoints[3].Y - 5);

            // Cart spots stack each label under its cart: fiction at X 22 and nonfiction at X 422,
            // with Y from YBoundary, so label 0 goes to (22, 411) and label 3 to (422, 410).
            _labels = new List<Label>()
            {
                new Label(labelFict1, _originalLabelPoints[0], new Point(22, (YBoundary + 118)), true, labelAudios[0]),
                new Label(labelFict2, _originalLabelPoints[1], new Point(22, (YBoundary + 161)), true, labelAudios[1]),
                new Label(labelFict3, _originalLabelPoints[2], new Point(22, (YBoundary + 200)), true, labelAudios[2]),
                new Label(labelNonfict1, _originalLabelPoints[3], new Point(422, (YBoundary + 117)), false, labelAudios[3]),
                new Label(labelNonfict2, _originalLabelPoints[4], new Point(422, (YBoundary + 162)), false, labelAudios[4]),
                new Label(labelNonfict3, _originalLabelPoints[5], new Point(422, (YBoundary + 200)), false, labelAudios[5])
            };

            // Labels are hidden until Intro step 4 fades them in.
            LabelVisibility(false);
        }

        /// <summary>
        /// Per-label positions of the highlight and pressed images; all X values are -8 and only Y
        /// differs, from -3 to -9.
        /// </summary>
        private void SetUpHighlightsOnLabels()
        {
            _labels[0].LabelSprite.ButtonHighlight.Location = new Point(-8, -4);
            _labels[0].LabelSprite.ButtonDepressed.Location = new Point(-8, -4);
            _labels[1].LabelSprite.ButtonHighlight.Location = new Point(-8, -8);
            _labels[1].LabelSprite.ButtonDepressed.Location = new Point(-8, -8);
            _labels[2].LabelSprite.ButtonHighlight.Location = new Point(-8, -9);
            _labels[2].LabelSprite.ButtonDepressed.Location = new Point(-8, -9);
            _labels[3].LabelSprite.ButtonHighlight.Location = new Point(-8, -3);
            _labels[3].LabelSprite.ButtonDepressed.Location = new Point(-8, -3);
            _labels[4].LabelSprite.ButtonHighlight.Location = new Point(-8, -9);
            _labels[4].LabelSprite.ButtonDepressed.Location = new Point(-8, -9);
            _labels[5].LabelSprite.ButtonHighlight.Location = new Point(-8, -9);
            _labels[5].LabelSprite.ButtonDepressed.Location = new Point(-8, -9);
        }

        /// <summary>
        /// Sets each label's text key, then adds the visible text as a child of each label sprite
        /// with one font, size 15, and a per-label text position.
        /// </summary>
        private void CreateTextForLabels()
        {
            _labels[0].SetText("esp_fiction_makebelievestory_comprehension");
            _labels[1].SetText("esp_fiction_makebelievecharacters_comprehension");
            _labels[2].SetText("esp_fiction_usuallyhasillustrations_comprehension");
            _labels[3].SetText("esp_nonfiction_trueinformation_comprehension");
            _labels[4].SetText("esp_nonfiction_realpeopleorthings_comprehension");
            _labels[5].SetText("esp_nonfiction_usuallyhasphotosorgraphs_comprehension");

            _label1Text = InitializeText("Cuento imaginario", _labels[0].LabelSprite);
            _label2Text = InitializeText("Personajes imaginarios", _labels[1].LabelSprite);
            _label3Text = InitializeText("Normalmente contiene ilustraciones", _labels[2].LabelSprite);

            _label4Text = InitializeText("Información real", _labels[3].LabelSprite);
            _label5Text = InitializeText("Personas y cosas reales", _labels[4].LabelSprite);
            _label6Text = InitializeText("Normalmente contiene fotos o gráficas", _labels[5].LabelSprite);
            
            _label1Text.FontFamily = FontFamily.Arial;
            _label2Text.FontFamily = FontFamily.Arial;
            _label3Text.FontFamily = FontFamily.Arial;
            _label4Text.FontFamily = FontFamily.Arial;
            _label5Text.FontFamily = FontFamily.Arial;
            _label6Text.FontFamily = FontFamily.Arial;

            _label1Text.FontSize = 15;
            _label2Text.FontSize = 15;
            _label3Text.FontSize = 15;
            _label4Text.FontSize = 15;
            _label5Text.FontSize = 15;
            _label6Text.FontSize = 15;

            _label1Text.Location = new Point(65, 13);
            _label2Text.Location = new Point(60, 8);
            _label3Text.Location = new Point(60, 7);
            _label4Text.Location = new Point(65, 13);
            _label5Text.Location = new Point(60, 8);
            _label6Text.Location = new Point(60, 7);
        }

        /// <summary>
        /// Loads Label1 to Label6 in order, so labelAudios[i] pairs with _labels[i] in
        /// CreateLabels.
        /// </summary>
        private List<IAudio> GetLabelAudios()
        {
            List<IAudio> labelAudio = new List<IAudio>();

            for (int index = 0; index < 6; index++)
            {
                IAudio audio = InitializeAudio("Label" + (index + 1), AudioType.Instruction, AudioRequirement.Required, true);
                labelAudio.Add(audio);
            }

            return labelAudio;
        }

        private void EnableDraggingLabels()
        {
            for (int index = 0; index < _labels.Count; index++)
            {
                _labels[index].EnableDragging();
            }
        }

        /// <summary>
        /// Leaves highlighted labels alone, so a label lit for a hint keeps its dragging state.
        /// </summary>
        private void DisableDraggingLabels()
        {
            for (int index = 0; index < _labels.Count; index++)
            {
                if (!_labels[index].LabelSprite.IsHighlighted)
                {
                    _labels[index].DisableDragging();
                }
            }
        }

        /// <summary>
        /// Pressing a title lights it and plays its cart sound; releasing clears the light, so a
        /// press alone does not leave a title lit for a later drop.
        /// </summary>
        private void HighlightFictionTitleClicked()
        {
            // Mouse is HELD DOWN
            _fictionTitle.PressBegan += (sender, args) =>
                {
                    _fictionTitle.Highlight();

                    AudioManager.Play(_cartAudioFiction);
                };

            // Mouse is RELEASED
            _fictionTitle.PressEnded += (sender, args) =>
                {
                    _fictionTitle.Unhighlight();
                };

        }

        private void HighlightNonfictionTitleClicked()
        {
            _nonfictionTitle.PressBegan += (sender, args) =>
            {
                _nonfictionTitle.Highlight();

                AudioManager.Play(_cartAudioNonfiction);
            };

            _nonfictionTitle.PressEnded += (sender, args) =>
            {
                _nonfictionTitle.Unhighlight();
            };
        }

        /// <summary>
        /// Hooks every label's PressMoved so the title of the cart under the pointer lights while
        /// dragging. Example: the pointer at (200, 350) lights the fiction title and plays its
        /// sound once; at (400, 350) neither lights. A grayed cart never lights its title.
        /// </summary>
        private void HighlightCartsWithLabels()
        {
            for (int index = 0; index < _labels.Count; index++)
            {
                IButtonSprite sprite = _labels[index].LabelSprite;

                sprite.PressMoved += (sender, args) =>
                    {
                        // The first move after a correct drop swaps the happy head back to
                        // neutral.
                        if (_libHeadHappy.Visible)
                        {
                            _libHeadHappy.Visible = false;
                            _libHeadNeutral.Visible = true;
                        }

                        if (args.Point.Y > YBoundary && args.Point.X < XLeftCartBoundary && !_leftCart.IsGrayed)
                        {
                            _fictionTitle.Highlight();

                            if (_playIntoFictionAudio)
                            {
                                AudioManager.Play(_cartAudioFiction);
                                _playIntoFictionAudio = false;
                            }
                        }
                        else
                        {
                            // Leaving the left zone clears both the cart and its title and re-arms
                            // the one-time cart sound.
                            _leftCart.Unhighlight();
                            _fictionTitle.Unhighlight();

                            _playIntoFictionAudio = true;
                        }

                        if (args.Point.Y > YBoundary && args.Point.X > XRightCartBoundary && !_rightCart.IsGrayed)
                        {
                            _nonfictionTitle.Highlight();

                            if (_playIntoNonfictionAudio)
                            {
                                AudioManager.Play(_cartAudioNonfiction);
                                _playIntoNonfictionAudio = false;
                            }
                        }
                        else
                        {
                            _rightCart.Unhighlight();
                            _nonfictionTitle.Unhighlight();

                            _playIntoNonfictionAudio = true;
                        }
                    };
            }
        }

        /// <summary>
        /// On press a label jumps to the top layer and plays its own clip; the drop handler lowers
        /// it to Layer4.
        /// </summary>
        private void PlayLabelAudio()
        {
            foreach (var l in _labels)
            {
                IButtonSprite labelSprite = l.LabelSprite;
                labelSprite.PressBegan += (sender, args) =>
                    {
                        labelSprite.ZIndex = Layer5;
                        var label = FindLabel(labelSprite);
                        AudioManager.Play(label.LabelAudio, false);
                    };
            }
        }

        /// <summary>
        /// Grays or ungrays only labels already on carts whose IsFiction matches the first
        /// argument; labels still in the middle are untouched.
        /// </summary>
        private void ChangeColorToLabelsOnCart(bool isFiction, bool gray)
        {
            foreach (var l in _labels)
            {
                if (l.IsFiction == isFiction && l.OnCart)
                {
                    if (gray)
                    {
                        l.LabelSprite.Gray();
                    }
                    else
                    {
                        l.LabelSprite.Ungray();
                    }
                }
            }
        }

        /// <summary>
        /// Drop handler for all labels. A fiction label is correct when only the fiction title is
        /// lit and wrong when the nonfiction title is lit; nonfiction is the mirror. If both are
        /// lit the drop counts as wrong; if none is lit the label returns to its start point.
        /// </summary>
        private void LabelDrop()
        {
            for (int index = 0; index < _labels.Count; index++)
            {
                IButtonSprite labelSprite = _labels[index].LabelSprite;
                labelSprite.PressEnded += (sender, args) =>
                {
                    labelSprite.ZIndex = Layer4;
                    var label = FindLabel(labelSprite);
                    // Saved before any branch so Correct_State and Wrong_State act on this label.
                    _focusLabel = label;

                    if (_focusLabel.IsFiction)
                    {
                        if (_fictionTitle.IsHighlighted && !_nonfictionTitle.IsHighlighted)
                        {
                            StateManager.GoToState(Correct);
                        }
                        else if (_nonfictionTitle.IsHighlighted)
                        {
                            // Grays the wrong cart, its placed labels and its title, and disables
                            // the title so the next drag cannot light it; ResetForNextLabel undoes
                            // this after the correct drop.
                            StateManager.GoToState(Wrong);

                            ChangeColorToLabelsOnCart(false, true);
                    
                            _rightCart.Gray();
                            _nonfictionTitle.Gray();
                            _nonfictionTitle.Disable();
                        }
                        else
                        {
                            // A drop outside both zones keeps the current state; during a hint the
                            // label stays highlighted.
                            label.SetToOriginalLoc();
                            
                            if (StateManager.State == Wrong)
                            {
                                _focusLabel.LabelSprite.Highlight();
                            }
                        }
                        
                    }
                    else
                    {
                        if (!_fictionTitle.IsHighlighted && _nonfictionTitle.IsHighlighted)
                        {
                            StateManager.GoToState(Correct);
                        }
                        else if (_fictionTitle.IsHighlighted)
                        {
                            StateManager.GoToState(Wrong);

                            ChangeColorToLabelsOnCart(true, true);

                            _leftCart.Gray();
                            _fictionTitle.Gray();
                            _fictionTitle.Disable();
                        }
                        else
                        {
                            label.SetToOriginalLoc();

                            if (StateManager.State == Wrong)
                            {
                                _focusLabel.LabelSprite.Highlight();
                            }
                        }
                    }
                };
            }
        }

        /// <summary>
        /// Moves every label to its shuffled start point, including any on a cart.
        /// </summary>
        private void SetLabelsToOriginalLocations()
        {
            foreach (var label in _labels)
            {
                label.SetToOriginalLoc();
            }
        }

        /// <summary>
        /// Clears the wrong-answer marks from both carts and titles and the highlights from all
        /// labels, so the next Play starts with both carts open.
        /// </summary>
        private void ResetForNextLabel()
        {
            foreach (var label in _labels)
            {
                label.EnableDragging();
                label.LabelSprite.Unhighlight();
            }

            _leftCart.Ungray();
            _leftCart.Unhighlight();
            _rightCart.Ungray();
            _rightCart.Unhighlight();
            _fictionTitle.Ungray();
            _fictionTitle.Unhighlight();
            _fictionTitle.Enable();
            _nonfictionTitle.Ungray();
            _nonfictionTitle.Unhighlight();
            _nonfictionTitle.Enable();
        }

        /// <summary>
        /// Six rows 45 pixels apart at X 232, shuffled with the activity's RandomFactory so the
        /// label order differs each run.
        /// </summary>
        private void RandomizeLabelPositions()
        {
            _originalLabelPoints = new List<Point>
            {
                new Point(232, 15),
                new Point(232, 60),
                new Point(232, 105),
                new Point(232, 150),
                new Point(232, 195),
                new Point(232, 240)
            };

            _originalLabelPoints.Shuffle(RandomFactory);
        }

        /// <summary>
        /// Maps a sprite back to its Label by reference; returns null when no label owns it.
        /// </summary>
        private Label FindLabel(IButtonSprite label)
        {
            foreach (Label l in _labels)
            {
                if (l.LabelSprite == label)
                {
                    return l;
                }
            }

            return null;
        }

        /// <summary>
        /// Disposes all sprites and audio in the activity.
        /// </summary>
        private void DisposeAll()
        {
            // Disposes the sprites, audio and label text created during the run; OnLetsGoButton
            // calls this before the base handler.
            _background.Dispose();
            _leftCart.Dispose();
            _rightCart.Dispose();

            foreach (Label l in _labels)
            {
                l.LabelSprite.Dispose();
            }

            _fictionTitle.Dispose();
            _nonfictionTitle.Dispose();

            _instruct1.Dispose();
            _instruct2.Dispose();
            _instruct3.Dispose();
            // Null checks cover the hint clips, which load only after a wrong drop.
            if (_instruct4 != null)
            {
                _instruct4.Dispose();
            }
            if (_instruct5 != null)
            {
                _instruct5.Dispose();
            }
            if (_instruct6 != null)
            {
                _instruct6.Dispose();
            }
            if (_instruct7 != null)
            {
                _instruct7.Dispose();
            }
            // LetsGo is loaded in End_State, so this relies on End having run.
            _letsGoAudio.Dispose();

            _label1Text.Dispose();
            _label2Text.Dispose();
            _label3Text.Dispose();
            _label4Text.Dispose();
            _label5Text.Dispose();
            _label6Text.Dispose();
        }

        #endregion

        // This method needs to be added to any app using NavBar.LetsGoButton.
        public override void OnLetsGoButton()
        {
            // Sprites and audio are freed before the base class handles the button.
            DisposeAll();
            base.OnLetsGoButton();
        }

        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            // Base handling runs first; the checks below only add activity reactions to clips
            // ending.
            base.AudioManager_AudioStopped(sender, e);
            
            switch (e.Audio.AudioName)
            {
                // Clears the label highlights when Instruct3 stops, even if its closing cue point
                // was not reached.
                case "Instruct3":
                    LabelHighlight(false);
                    break;
                case "LetsGo":
                    NavBar.StopFlashing(NavBarButton.GoTo);
                    break;
            }

        }

        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            var audioName = e.Audio.AudioName;
            // Starts the GoTo flashing that the LetsGo stop handler above ends.
            if (audioName == "LetsGo") NavBar.StartFlashing(NavBarButton.GoTo);
        }
    }
}
