/*
 * Runs a picture lesson as a state machine in two parts. First the learner presses picture pairs,
 * once for the pairs the code counts as correct when comparing and once for those it counts as
 * correct when contrasting; two narrated story videos follow, each left through the move-on
 * button. Then the learner drags six objects into the blue, green or middle section of a Venn
 * diagram. Each [State] method switches on StateManager.Interaction and runs one case per step,
 * using StateManager.WaitFor to hold the next step until audio or video ends, while its default
 * branch repeats so that only a handler's GoToState leaves the state. Press and drag handlers pass
 * the chosen sprites through the shared fields _clicked1, _clicked2 and _clicked to the feedback
 * states, which branch on them, and _storyboard is reused from the picture rounds for the objects
 * still left to sort.
 */
#region Using Directives

using QuaviTix;
using QuaviTix.Effects;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using System;
using System.Collections.Generic;

#endregion

namespace SelvoVel.SortItOut
{
  [ProductFeature( Product.Lanvania )]
  [ActivityVisibility( ReleaseLevel.Beta )]
  public class SortItOut : Activity
  {
    #region Constants
    /// <summary>
    /// Key in each sortable object's Vars store for the point it goes back to after a wrong or
    /// empty drop; written in SortObjects step 1 and read by IncorrectPlacement and
    /// OnGraphicSectionPressEnded.
    /// </summary>
    private const string Originallocation = "OriginalLocation";

    /// <summary>
    /// State ids used by the [State] attributes and by StateManager.GoToState; each value must stay
    /// unique so that every id selects exactly one state method.
    /// </summary>
    private const int IntroToCompare = 1;
    private const int CompareOrContrastCorrect = 2;
    private const int CompareIncorrect = 3;
    private const int IntroToContrast = 4;
    private const int ContrastIncorrect = 5;
    private const int ListenToAStory1 = 6;
    private const int ListenToAStory2 = 7;
    private const int SortObjects = 8;
    private const int CorrectPlacement = 11;
    private const int IncorrectPlacement = 12;
    private const int Finish = 13;
    #endregion // Constants
    #region Local Variables

    // background
    private IGraphic _background;

    // storyboard pictures
    private IGraphic _pict1;
    private IGraphic _pict2;
    /// <summary>
    /// Each suffix-1 sprite sits over picture1's half of the screen and each suffix-2 sprite over
    /// picture2's half, by the x positions set in IntroToCompare.
    /// </summary>
    private IGraphic _girl1, _girl2, _boat1, _boat2, _flowers1, _flowers2;
    private IGraphic _compare;
    private IGraphic _slippers1, _slippers2, _palace1, _palace2;
    /// <summary>
    /// _clicked1 and _clicked2 hold the last pressed pair, always in the sprite1 and sprite2 order
    /// given to SetPressEventsOnPicturePair, whichever picture of the pair was pressed.
    /// </summary>
    private IGraphic _clicked1, _clicked2, _contrast;

    // photo pictures
    private IGraphic _photo1;
    private IGraphic _photo2;

    // venn pictures
    private IGraphic _vennBlue, _vennGreen, _vennMiddle;

    // sortable objects
    private IGraphic _shirts, _flashlight, _greenroomdoor, _blueroomdoor, _monster, _present;

    // tray variables
    private IGraphic _tray;
    /// <summary>
    /// Object most recently released from a drag; set by OnGraphicSectionPressEnded and read by
    /// both placement feedback states.
    /// </summary>
    private IGraphic _clicked;
    /// <summary>
    /// Rectangle hit areas: button 1 at the left edge opens the tray, button 2 at x 666 closes it.
    /// </summary>
    private IRectangleSprite _trayButton1, _trayButton2;

    // animation/video variables
    private IVideo _intro;
    private IVideo _state6;
    private IVideo _state7;

    // alex audio
    private IAudio _alex1;
    private IAudio _alex2;
    private IAudio _alex3;
    private IAudio _alex4;
    private IAudio _waytogo;
    private IAudio _alex5;
    private IAudio _alex6;
    private IAudio _alex7;
    private IAudio _alex8;
    private IAudio _alex9;
    private IAudio _alex10;
    private IAudio _alex11;
    private IAudio _alex12;
    private IAudio _alex13;
    private IAudio _alex14;
    private IAudio _moveon;
    private IAudio _alex15;
    private IAudio _alex16;
    private IAudio _alex17;
    private IAudio _alex18;
    private IAudio _alex19;
    private IAudio _alex20;
    private IAudio _alex21;
    private IAudio _alex22;
    private IAudio _alex24;
    private IAudio _alex25;
    private IAudio _alexGoodjob;
    private IAudio _alexFinish;
    private IAudio _alexFinish2;
    private IAudio _alexLetsgo;
    private IAudio _correct;
    private IAudio _incorrect;

    /// <summary>
    /// Holds the pictures that take presses in the first part, then the objects still to be sorted;
    /// CorrectPlacement removes each placed object so the enable and disable loops skip it.
    /// </summary>
    private List<IGraphic> _storyboard;
    /// <summary>
    /// The three diagram sections, which the drag handlers highlight, flash and test as drop
    /// targets.
    /// </summary>
    private List<IGraphic> _venn;

    /// <summary>
    /// Tray positions for SlideTo, both at y 0: deployed at x 0 and retracted 685 units to the
    /// left.
    /// </summary>
    private Point _deployed;
    private Point _retracted;

    /// <summary>
    /// Correct placements since SortObjects began; Finish starts when it reaches 6, the number of
    /// sortable objects.
    /// </summary>
    private int _timesCorrect;

    private IText _finalText;
    /// <summary>
    /// One shared tint used as the press highlight for both the pictures and the sortable objects.
    /// </summary>
    private readonly IEffect _tintEffect = new TintEffect { TintColor = new Color( 180, 180, 180 ) };
    #endregion // Variables

    #region Local Properties
    /// <summary>
    /// Picks one picture from the three pairs that count as correct when comparing, passing the
    /// array length to the activity's Random as the bound.
    /// </summary>
    protected IGraphic Same
    {
      get
      {
        var sprites = new[] { _girl1, _girl2, _boat1, _boat2, _flowers1, _flowers2 };
        return sprites[Random( sprites.Length )];
      }
    }

    /// <summary>
    /// Same choice as Same, but from the slippers and palace pairs, which count as correct when
    /// contrasting.
    /// </summary>
    protected IGraphic Different
    {
      get
      {
        var sprites = new[] { _slippers1, _slippers2, _palace1, _palace2 };
        return sprites[Random( sprites.Length )];
      }
    }

    /// <summary>
    /// Returns the tray's open button; ReviewClose returns the close button.
    /// </summary>
    protected IRectangleSprite ReviewOpen
    {
      get
      {
        return _trayButton1;
      }
    }

    protected IRectangleSprite ReviewClose
    {
      get
      {
        return _trayButton2;
      }
    }

    protected IGraphic Shirt
    {
      get
      {
        return _shirts;
      }
    }

    protected IGraphic Present
    {
      get
      {
        return _present;
      }
    }

    protected IGraphic FlashLight
    {
      get
      {
        return _flashlight;
      }
    }

    protected IGraphic Monster
    {
      get
      {
        return _monster;
      }
    }

    protected IGraphic BlueDoor
    {
      get
      {
        return _blueroomdoor;
      }
    }

    protected IGraphic GreenDoor
    {
      get
      {
        return _greenroomdoor;
      }
    }

    /// <summary>
    /// Blue, Green and Middle expose the diagram sections; which objects belong in each is fixed in
    /// OnGraphicSectionPressEnded.
    /// </summary>
    protected IGraphic Blue
    {
      get
      {
        return _vennBlue;
      }
    }

    protected IGraphic Green
    {
      get
      {
        return _vennGreen;
      }
    }

    protected IGraphic Middle
    {
      get
      {
        return _vennMiddle;
      }
    }

    #endregion // Properties

    #region Constructors

    /// <summary>
    /// All setup happens in the state methods, so each field stays null until the state that loads
    /// it has run that step.
    /// </summary>
    public SortItOut( ActivityDependencies dependencies ) : base( dependencies ) { }

    #endregion // Constructors

    #region StateControl

    /// <summary>
    /// First round: plays the intro video, shows both pictures with their ten overlays, then wires
    /// each pair so a press leads to the correct or the compare-incorrect feedback state.
    /// </summary>
    [State( IntroToCompare )]
    public void IntroToCompare_State()
    {
      switch ( StateManager.Interaction )
      {
        // Step 0 loads audio and graphics but hides every graphic, so nothing shows behind the
        // intro video; they all appear together in step 3.
        case 0:
          // initialize audio
          _alex1 = InitializeAudio( "alex1", AudioType.Instruction, AudioRequirement.Mandatory );
          _alex2 = InitializeAudio( "alex2", AudioType.Effect, AudioRequirement.Mandatory );
          _alex3 = InitializeAudio( "alex3", AudioType.Instruction, AudioRequirement.Mandatory );
          _alex4 = InitializeAudio( "alex4", AudioType.Instruction, AudioRequirement.Mandatory );
          _waytogo = InitializeAudio( "alex_waytogo", AudioType.Effect, AudioRequirement.Mandatory );

          // initialize sprites
          _storyboard = new List<IGraphic>( 9 );

          // Only the ten pair sprites go into _storyboard below; picture1 and picture2 stay out,
          // so the enable, flash and dispose loops never touch them and they take no presses.
          _background = InitializeGraphic( "background", null, false );
          _pict2 = InitializeGraphic( "picture2" );
          _flowers2 = InitializeGraphic( "flowers2" );
          _palace2 = InitializeGraphic( "palace2" );
          _girl2 = InitializeGraphic( "girl2" );
          _boat2 = InitializeGraphic( "boat2" );
          _slippers2 = InitializeGraphic( "slippers2" );
          _pict1 = InitializeGraphic( "picture1" );
          _flowers1 = InitializeGraphic( "flowers1" );
          _palace1 = InitializeGraphic( "palace1" );
          _girl1 = InitializeGraphic( "girl1" );
          _boat1 = InitializeGraphic( "boat1" );
          _slippers1 = InitializeGraphic( "slippers1" );

          _background.Visible = false;
          _pict2.Visible = false;
          _girl2.Visible = false;
          _boat2.Visible = false;
          _flowers2.Visible = false;
          _slippers2.Visible = false;
          _palace2.Visible = false;
          _pict1.Visible = false;
          _girl1.Visible = false;
          _boat1.Visible = false;
          _flowers1.Visible = false;
          _slippers1.Visible = false;
          _palace1.Visible = false;

          _background.Location = new Point( 0, 0 );

          _pict1.Location = new Point( 9, 11 );
          _pict2.Location = new Point( 369, 9 );

          _girl1.Location = new Point( 103, 142 );
          _girl2.Location = new Point( 406, 115 );

          _boat1.Location = new Point( 221, 115 );
          _boat2.Location = new Point( 619, 137 );

          _flowers1.Location = new Point( 72, 178 );
          _flowers2.Location = new Point( 438, 193 );

          _slippers1.Location = new Point( 286, 415 );
          _slippers2.Location = new Point( 573, 453 );

          _palace1.Location = new Point( 92, 66 );
          _palace2.Location = new Point( 470, 63 );

          // adding sprites to list so we can reference them if we need to
          _storyboard.Add( _girl2 );
          _storyboard.Add( _girl1 );
          _storyboard.Add( _boat1 );
          _storyboard.Add( _boat2 );
          _storyboard.Add( _flowers1 );
          _storyboard.Add( _flowers2 );
          _storyboard.Add( _slippers1 );
          _storyboard.Add( _slippers2 );
          _storyboard.Add( _palace1 );
          _storyboard.Add( _palace2 );
          break;
        case 1: // load intro
          _intro = InitializeVideo( "state1" );
          break;
        case 2: // play intro
          // center intro
          _intro.Location = new Point( 0, 0 );
          // WaitFor keeps step 3 from running until what Play returns has finished, so the
          // pictures appear only after the intro ends.
          StateManager.WaitFor( _intro.Play() );
          break;
        case 3:
          // The intro is disposed as soon as it has played; nothing uses it again.
          _intro.Dispose();
          StateManager.WaitFor( AudioManager.Play( _alex1 ) );

          _background.Visible = true;
          _pict2.Visible = true;
          _pict1.Visible = true;

          // show storyboard stuff
          foreach ( var i in _storyboard )
          {
            i.Visible = true;
          }
          break;
        case 4: // audio
          StateManager.WaitFor( AudioManager.Play( _alex2 ) );
          // The compare label is loaded here and disposed at the start of IntroToContrast, where
          // the contrast label replaces it.
          _compare = InitializeGraphic( "compare", null, false );
          _compare.Location = new Point( 319, 508 );
          break;
        case 5: // audio
          StateManager.WaitFor( AudioManager.Play( _alex3 ) );
          break;
        // Step 6 does nothing, so it only spaces steps 5 and 7 by one interaction.
        case 6:
          break;
        case 7: // state change set up
          // set up events
          SetPressEventsOnPicturePair( _girl1, _girl2, CompareOrContrastCorrect );
          SetPressEventsOnPicturePair( _boat1, _boat2, CompareOrContrastCorrect );
          SetPressEventsOnPicturePair( _flowers1, _flowers2, CompareOrContrastCorrect );
          SetPressEventsOnPicturePair( _slippers1, _slippers2, CompareIncorrect );
          SetPressEventsOnPicturePair( _palace1, _palace2, CompareIncorrect );

          foreach ( IGraphic i in _storyboard )
          {
            // Pictures get the tint as their press highlight and are enabled here, while user
            // input itself is turned on only in step 9.
            i.HighlightEffect = _tintEffect;
            ( i as ISprite ).Enable();
          }

          // flash the instruction
          _alex4.Started += ( sender, args ) =>
          {
            // inform the user
            foreach ( IGraphic i in _storyboard )
            {
              i.StartFlashing();
            }
          };

          // Together with the Started handler above, this makes all ten pictures flash exactly
          // while the instruction plays.
          _alex4.Stopped += ( sender, args ) =>
          {
            // stop flashing
            foreach ( IGraphic i in _storyboard )
            {
              i.StopFlashing();
            }
          };
          break;
        case 8: // audio
          StateManager.WaitFor( AudioManager.PlayInstruction( _alex4 ) );
          break;
        case 9: // turn user input on 
          // After this step the state idles in the default branch until a picture's Pressed
          // handler calls GoToState.
          EnableUserInput();
          break;
        default:
          StateManager.RepeatInteraction();
          break;
      }
    }

    /// <summary>
    /// Shared by both rounds: flashes the chosen pair, plays praise, pauses, then picks the next
    /// state from which pair was pressed.
    /// </summary>
    [State( CompareOrContrastCorrect )]
    public void CompareOrContrastCorrect_State()
    {
      switch ( StateManager.Interaction )
      {
        case 0:
          _clicked1.StartFlashing();
          _clicked2.StartFlashing();
          // Disabling every picture keeps a second press from reaching a Pressed handler during
          // the feedback.
          foreach ( IGraphic i in _storyboard )
          {
            i.Disable();
          }
          break;
        case 1: // audio
          StateManager.WaitFor( AudioManager.Play( _waytogo ) );
          break;
        case 2: // timout
          // Short pause after the praise so the flashing pair stays on screen before the state
          // changes.
          StateManager.WaitFor( Delay( 800 ) );
          break;
        case 3:
          _clicked1.StopFlashing();
          _clicked2.StopFlashing();
          // _clicked1 is always the suffix-1 picture, so testing it alone identifies the pair. A
          // matching pair can be correct only when comparing, so it leads on to the contrast
          // round; slippers or palace can be correct only when contrasting, so they lead to the
          // first story. Example: pressing boat2 while comparing sets _clicked1 to boat1 and goes
          // to IntroToContrast.
          if ( _clicked1.Equals( _girl1 ) || _clicked1.Equals( _boat1 ) || _clicked1.Equals( _flowers1 ) )
            StateManager.GoToState( IntroToContrast );
          else
            StateManager.GoToState( ListenToAStory1 );
          break;
        default:
          StateManager.RepeatInteraction();
          break;
      }
    }

    /// <summary>
    /// Feedback for choosing slippers or palace while comparing: flashes that pair, then flashes
    /// the girl pair during the second clip, and moves on to the contrast round without a retry.
    /// </summary>
    [State( CompareIncorrect )]
    public void CompareIncorrect_State()
    {
      switch ( StateManager.Interaction )
      {
        case 0:
          foreach ( IGraphic i in _storyboard )
          {
            i.Disable();
          }
          _clicked1.StartFlashing();
          _clicked2.StartFlashing();
          // initialize audio
          _alex5 = InitializeAudio( "alex5", AudioType.Instruction, AudioRequirement.Mandatory );
          _alex6 = InitializeAudio( "alex6", AudioType.Instruction, AudioRequirement.Mandatory );
          break;
        case 1: // audio
          StateManager.WaitFor( AudioManager.Play( _alex5 ) );
          break;
        case 2: // audio
          _clicked1.StopFlashing();
          _clicked2.StopFlashing();
          _girl1.StartFlashing();
          _girl2.StartFlashing();
          StateManager.WaitFor( AudioManager.Play( _alex6 ) );
          break;
        case 3: // stop flashing
          _girl1.StopFlashing();
          _girl2.StopFlashing();
          // The pictures stay disabled here; IntroToContrast step 6 enables them again.
          StateManager.GoToState( IntroToContrast );
          break;
        default:
          StateManager.RepeatInteraction();
          break;
      }
    }

    /// <summary>
    /// Second round: swaps the compare label for the contrast label, plays its instructions and
    /// rewires the pairs with reversed outcomes.
    /// </summary>
    [State( IntroToContrast )]
    public void IntroToContrast_State()
    {
      switch ( StateManager.Interaction )
      {
        case 0:
          // intialize sprites
          _contrast = InitializeGraphic( "contrast", null, false );

          //initialize audio
          _alex7 = InitializeAudio( "alex7", AudioType.Instruction, AudioRequirement.Mandatory );
          _alex8 = InitializeAudio( "alex8", AudioType.Effect, AudioRequirement.Mandatory );
          _alex9 = InitializeAudio( "alex9", AudioType.Instruction, AudioRequirement.Mandatory );
          _alex10 = InitializeAudio( "alex10", AudioType.Instruction, AudioRequirement.Mandatory );

          // dispose of old sprite
          _compare.Dispose();
          break;
        case 1: // audio
          StateManager.WaitFor( AudioManager.Play( _alex7 ) );
          break;
        case 2: // audio
          // The contrast label is placed only now, as its clip starts, close to where the compare
          // label sat.
          _contrast.Location = new Point( 313, 516 );
          StateManager.WaitFor( AudioManager.Play( _alex8 ) );
          break;
        case 3: // audio
          StateManager.WaitFor( AudioManager.Play( _alex9 ) );
          break;
        case 4:
          // The flash handlers go on this round's own instruction clip, so they don't add to the
          // first round's handlers.
          _alex10.Started += ( sender, args ) =>
          {
            // inform the user
            foreach ( IGraphic i in _storyboard )
            {
              i.StartFlashing();
            }
          };

          _alex10.Stopped += ( sender, args ) =>
          {
            // stop flashing
            foreach ( IGraphic i in _storyboard )
            {
              i.StopFlashing();
            }
          };

          break;
        case 5: // audio
          StateManager.WaitFor( AudioManager.PlayInstruction( _alex10 ) );
          break;
        case 6:
          // reenable
          foreach ( IGraphic i in _storyboard )
          {
            // Pictures are enabled before step 7 adds the new handlers; a press in that gap
            // reaches only the first-round Pressed handlers, which see a different state and
            // return.
            i.Enable();
          }
          break;
        case 7:
          // Now the matching pairs lead to ContrastIncorrect and slippers and palace count as
          // correct; user input has stayed on since IntroToCompare step 9, so these handlers take
          // presses at once.
          SetPressEventsOnPicturePair( _girl1, _girl2, ContrastIncorrect );
          SetPressEventsOnPicturePair( _boat1, _boat2, ContrastIncorrect );
          SetPressEventsOnPicturePair( _flowers1, _flowers2, ContrastIncorrect );
          SetPressEventsOnPicturePair( _slippers1, _slippers2, CompareOrContrastCorrect );
          SetPressEventsOnPicturePair( _palace1, _palace2, CompareOrContrastCorrect );
          break;
        default:
          StateManager.RepeatInteraction();
          break;
      }
    }

    /// <summary>
    /// Feedback for choosing a matching pair while contrasting: flashes it, then flashes the
    /// slippers pair as the example during the second clip, and goes on to the first story.
    /// </summary>
    [State( ContrastIncorrect )]
    public void ContrastIncorrect_State()
    {
      switch ( StateManager.Interaction )
      {
        case 0:
          _alex11 = InitializeAudio( "alex11", AudioType.Instruction, AudioRequirement.Mandatory );
          _alex12 = InitializeAudio( "alex12", AudioType.Instruction, AudioRequirement.Mandatory );

          foreach ( var i in _storyboard )
          {
            i.Disable();
          }

          //flash clicked
          _clicked1.StartFlashing();
          _clicked2.StartFlashing();
          break;
        case 1: // audio
          StateManager.WaitFor( AudioManager.Play( _alex11 ) );
          break;
        case 2: // turn off flash, flash the different pair
          _clicked1.StopFlashing();
          _clicked2.StopFlashing();
          // The slippers keep flashing until ListenToAStory1 disposes every picture.
          _slippers1.StartFlashing();
          _slippers2.StartFlashing();
          break;
        case 3: // audio
          StateManager.WaitFor( AudioManager.Play( _alex12 ) );
          break;
        case 4:
          StateManager.GoToState( ListenToAStory1 );
          break;
        default:
          StateManager.RepeatInteraction();
          break;
      }
    }

    /// <summary>
    /// First story: clears the picture rounds, shows two photos, plays a clip and the story video,
    /// then flashes the validation button and waits; OnMoveOnButton is what leaves this state.
    /// </summary>
    [State( ListenToAStory1 )]
    public void ListenToAStory1_State()
    {
      switch ( StateManager.Interaction )
      {
        case 0:
          DisableUserInput();

          // dispose of old stuff
          foreach ( IGraphic i in _storyboard )
          {
            i.Dispose();
          }
          _pict1.Dispose();
          _pict2.Dispose();
          _contrast.Dispose();

          // The first-round background stays behind the photos; SortObjects disposes it and loads
          // a new one.
          _background.Visible = true;

          _photo1 = InitializeGraphic( "photo1", null, false );
          _photo2 = InitializeGraphic( "photo2", null, false );

          this._state6 = this.InitializeVideo( "state6" );
          this._alex13 = this.InitializeAudio( "alex13", AudioType.Instruction, AudioRequirement.Mandatory );

          // _moveon is loaded once here and reused by ListenToAStory2.
          this._moveon = this.InitializeAudio( "alex_moveon", AudioType.Instruction, AudioRequirement.Mandatory );

          break;
        case 1:
          this._photo1.Location = new Point( 14, 11 );
          this._photo2.Location = new Point( 291, 151 );
          break;
        case 2: // audio
          StateManager.WaitFor( AudioManager.Play( this._alex13 ) );
          break;
        case 3:
          this._state6.Location = new Point( 0, 0 );
          StateManager.WaitFor( this._state6.Play() );
          break;
        case 4:
          // disable some navbar buttons
          NavBar.EnableButton( NavBarButton.Validation, false );
          NavBar.LegacyShow( false );
          break;
        case 5: // audio
          this.StateManager.WaitFor( this.AudioManager.PlayInstruction( this._moveon ) );

          // OnMoveOnButton disposes this state's video and moves to ListenToAStory2.
          NavBar.StartFlashing( NavBarButton.Validation );
          NavBar.EnableButton( NavBarButton.Validation, false );
          EnableUserInput();
          break;
        default:
          StateManager.RepeatInteraction();
          break;
      }
    }

    /// <summary>
    /// Second story, in the same pattern as the first but without photos; its video stays loaded
    /// until OnMoveOnButton disposes it and moves to SortObjects.
    /// </summary>
    [State( ListenToAStory2 )]
    public void ListenToAStory2_State()
    {
      switch ( StateManager.Interaction )
      {
        case 0:
          // Input stays off while the clip and video play and is turned on again in step 4.
          DisableUserInput();

          // create video and state audio
          this._state7 = this.InitializeVideo( "state7" );
          this._alex14 = this.InitializeAudio( "alex14", AudioType.Instruction, AudioRequirement.Mandatory );
          break;
        case 1: // audio
          StateManager.WaitFor( AudioManager.Play( this._alex14 ) );
          break;
        case 2:
          this._state7.Location = new Point( 0, 0 );
          StateManager.WaitFor( this._state7.Play() );
          break;
        case 3:
          NavBar.LegacyShow( false );
          break;
        case 4:
          this.StateManager.WaitFor( this.AudioManager.PlayInstruction( this._moveon ) );

          NavBar.StartFlashing( NavBarButton.Validation );
          EnableUserInput();
          break;
        default:
          StateManager.RepeatInteraction();
          break;
      }
    }

    /// <summary>
    /// Sets up the sorting task: replaces the story screen with the diagram, six draggable objects
    /// and a sliding tray, walks through each section by audio, then hands control to the drag and
    /// tray handlers.
    /// </summary>
    [State( SortObjects )]
    public void SortObjects_State()
    {
      switch ( StateManager.Interaction )
      {
        case 0:

          // dispose of all old stuff
          _timesCorrect = 0;

          // Resetting the count and clearing _storyboard here lets the list hold only the six
          // sortable objects from step 1 on.
          _background.Dispose();
          _photo1.Dispose();
          _photo2.Dispose();
          _storyboard.Clear();
          this.NavBar.StopFlashing( NavBarButton.Validation );
          this.NavBar.DisableButton( NavBarButton.Validation );
          this.NavBar.LegacyHide();

          // volcabulary tray
          _venn = new List<IGraphic>( 3 );
          _deployed = new Point( 0, 0 );
          _retracted = new Point( -685, 0 );

          // intialize audio
          _alex15 = InitializeAudio( "alex15", AudioType.Instruction, AudioRequirement.Mandatory );
          _alex16 = InitializeAudio( "alex16", AudioType.Instruction, AudioRequirement.Mandatory );
          _alex17 = InitializeAudio( "alex17", AudioType.Instruction, AudioRequirement.Mandatory );
          _alex18 = InitializeAudio( "alex18", AudioType.Instruction, AudioRequirement.Mandatory );
          _alex19 = InitializeAudio( "alex19", AudioType.Instruction, AudioRequirement.Mandatory );
          _alex20 = InitializeAudio( "alex20", AudioType.Instruction, AudioRequirement.Mandatory );
          _alex21 = InitializeAudio( "alex21", AudioType.Instruction, AudioRequirement.Mandatory );
          // _alex22 is loaded here but played only by IncorrectPlacement, which depends on this
          // state having run first.
          _alex22 = InitializeAudio( "alex22", AudioType.Instruction, AudioRequirement.Mandatory );

          // intialize sprites
          _background = InitializeGraphic( "background2", null, false );

          _vennBlue = InitializeGraphic( "venn_blue", null, false );
          _vennGreen = InitializeGraphic( "venn_green", null, false );
          _vennMiddle = InitializeGraphic( "venn_middle", null, false );

          _shirts = InitializeGraphic( "shirts", null, false );
          _flashlight = InitializeGraphic( "flashlight", null, false );
          _greenroomdoor = InitializeGraphic( "greenDoor", null, false );
          _blueroomdoor = InitializeGraphic( "blueDoor", null, false );
          _monster = InitializeGraphic( "monster", null, false );
          _present = InitializeGraphic( "present", null, false );

          _tray = InitializeGraphic( "tray", null, false );
          _trayButton1 = InitializeRectangleSprite();
          _trayButton2 = InitializeRectangleSprite();
          // Both hit areas share a 133 by 72 size; step 1 places them.
          _trayButton1.Width = _trayButton2.Width = 133.0;
          _trayButton1.Height = _trayButton2.Height = 72.0;
          break;
        case 1:
          _storyboard.Add( _shirts );
          _storyboard.Add( _flashlight );
          _storyboard.Add( _greenroomdoor );
          _storyboard.Add( _blueroomdoor );
          _storyboard.Add( _monster );
          _storyboard.Add( _present );

          _background.Location = new Point( 0, 0 );
          _vennBlue.Location = new Point( 394, 25 );
          _vennGreen.Location = new Point( 22, 25 );
          _vennMiddle.Location = new Point( 268, 48 );

          foreach ( IGraphic i in _storyboard )
          {
            // Objects start at three quarters size and CorrectPlacement restores full size;
            // dragging is turned on here, and the drop handlers find the sprite under a released
            // object through SpritesUnderPoint.
            i.Resize( 0.75 );
            i.HighlightEffect = _tintEffect;
            i.Dragging.IsEnabled = true;
            i.PassthroughEvents = true;
          }

          // store original locations so that they can move back there
          _blueroomdoor.Vars[Originallocation] = _blueroomdoor.Location = new Point( 19, 520 - _blueroomdoor.Height / 2 );
          _shirts.Vars[Originallocation] = _shirts.Location = new Point( 128, 520 - _shirts.Height / 2 );
          _present.Vars[Originallocation] = _present.Location = new Point( 260, 520 - _present.Height / 2 );
          _monster.Vars[Originallocation] = _monster.Location = new Point( 389, 520 - _monster.Height / 2 );
          _flashlight.Vars[Originallocation] = _flashlight.Location = new Point( 506, 520 - _flashlight.Height / 2 );
          _greenroomdoor.Vars[Originallocation] = _greenroomdoor.Location = new Point( 608, 520 - _greenroomdoor.Height / 2 );

          // setup tray,venn buttons, and flash them
          _tray.Visible = false;
          // The tray starts hidden at the retracted point; step 7 shows it and slides it in.
          _tray.Location = new Point( -685, 0 );

          _trayButton1.Location = new Point( 0, 0 );
          _trayButton2.Location = new Point( 666, 0 );

          // The tray's highlight sprite sits at x 666, the same x as the close button.
          var hiTray = InitializeGraphic( "tray_hi", _tray, false );
          _tray.HighlightSprite = hiTray;
          hiTray.Location = new Point( 666, 0 );

          // Each section gets its own highlight sprite, offset by 2 to 4 units up and to the left.
          _vennBlue.HighlightSprite = InitializeGraphic( "venn_blue_hi", _vennBlue, false );
          _vennBlue.HighlightSprite.Location = new Point( -2, -4 );

          _vennGreen.HighlightSprite = InitializeGraphic( "venn_green_hi", _vennGreen, false );
          _vennGreen.HighlightSprite.Location = new Point( -4, -4 );

          _vennMiddle.HighlightSprite = InitializeGraphic( "venn_middle_hi", _vennMiddle, false );
          _vennMiddle.HighlightSprite.Location = new Point( -4, -3 );

          _venn.Add( _vennBlue );
          _venn.Add( _vennGreen );
          _venn.Add( _vennMiddle );

          break;
        case 2: // audio
          StateManager.WaitFor( AudioManager.Play( this._alex15 ) );
          break;
        case 3: // highlight everything
          foreach ( var i in _storyboard )
          {
            i.Highlight();
          }
          StateManager.WaitFor( AudioManager.Play( _alex16 ) );
          break;
        // Steps 4 to 6 highlight one section at a time, unhighlighting the one before, each for
        // the length of its clip.
        case 4:
          foreach ( var i in _storyboard )
          {
            i.Unhighlight();
          }
          _vennBlue.Highlight();
          StateManager.WaitFor( AudioManager.Play( this._alex17 ) );
          break;
        case 5:
          _vennBlue.Unhighlight();
          _vennGreen.Highlight();
          StateManager.WaitFor( AudioManager.Play( this._alex18 ) );
          break;
        case 6:
          _vennGreen.Unhighlight();
          _vennMiddle.Highlight();
          StateManager.WaitFor( AudioManager.Play( this._alex19 ) );
          break;
        case 7:
          _vennMiddle.Unhighlight();
          _tray.Visible = true;
          // The same 500 is passed to SlideTo and to Delay, so step 8 starts as the slide ends.
          _tray.SlideTo( _deployed, 500 );
          StateManager.WaitFor( Delay( 500 ) );
          break;
        case 8:
          _tray.StartFlashing();
          StateManager.WaitFor( AudioManager.Play( _alex20 ) );
          break;
        case 9: // audio
          _tray.StopFlashing();
          // The tray goes back out before the buttons are wired; these handlers are attached once,
          // since this step runs once each time SortObjects is entered.
          _tray.SlideTo( _retracted, 500 );
          // Opening the tray stops sorting: every remaining object, the sections and this button
          // are disabled, the tray flashes and the close button is enabled.
          _trayButton1.PressEnded += ( s, e ) =>
          {
            this._tray.Unhighlight();
            this._trayButton1.Disable();
            this._tray.StartFlashing();
            this.DisableSorting();
            this._tray.SlideTo( this._deployed, 800 );
            this._trayButton2.Enable();
            NavBar.LegacyShow( false );
          };

          _trayButton1.PassthroughEvents = _trayButton2.PassthroughEvents = true;
          _trayButton1.Enable();
          // Closing reverses it: the tray slides out and stops flashing, and sorting and the open
          // button are enabled again.
          _trayButton2.PressEnded += ( s, e ) =>
          {
            this._trayButton2.Disable();
            this._tray.SlideTo( this._retracted, 500 );
            this._tray.StopFlashing();
            this._trayButton1.Enable();
            this.EnableSorting();
          };

          StateManager.WaitFor( AudioManager.PlayInstruction( this._alex21 ) );
          break;
        case 10:
          // when the drag happens, also dehighlight
          foreach ( IGraphic i in _storyboard )
          {
            // All six objects get the hover and drop handlers; nothing removes them, so a placed
            // object keeps them but stays disabled.
            i.PressMoved += OnGraphicPressMoved;
            i.PressEnded += OnGraphicSectionPressEnded;
          }

          EnableSorting();
          _trayButton1.Enable();

          // disable venn navbar button
          this.NavBar.EnableButton( NavBarButton.Next, false );
          EnableUserInput();
          break;
        default:
          StateManager.RepeatInteraction();
          break;
      }
    }

    /// <summary>
    /// Handles a correct drop: counts it, freezes the board, moves the object to its fixed spot in
    /// the scene at full size, and either finishes after six or hands sorting back.
    /// </summary>
    [State( CorrectPlacement )]
    public void CorrectPlacement_State()
    {
      switch ( StateManager.Interaction )
      {
        case 0:
          _correct = InitializeAudio( "correct", AudioType.Feedback, AudioRequirement.Mandatory );
          // Incremented once per entry; step 2 disables the placed object and removes it from
          // _storyboard, so it can't be dragged and counted again.
          _timesCorrect += 1;
          break;
        case 1: // disable sprites, stop flashing and unhighlight venn sections
          foreach ( IGraphic i in _storyboard )
          {
            i.Disable();
          }
          // Clears any hint flashing left from IncorrectPlacement and any hover highlight, and
          // keeps the sections disabled until step 3.
          foreach ( IGraphic i in _venn )
          {
            if ( i.IsFlashing )
              i.StopFlashing();
            if ( i.IsHighlighted )
              i.Unhighlight();
            i.Disable();
          }
          break;
        case 2: // plays audio, move clicked to its place in the picture
          // The sound isn't waited for, so the object moves while it plays.
          AudioManager.Play( _correct );
          _clicked.Resize( 1.0 );

          // Each of the six objects has its own fixed target point in the scene.
          if ( _clicked.Equals( _monster ) )
            _clicked.Location = new Point( 169, 40 );
          else if ( _clicked.Equals( _greenroomdoor ) )
            _clicked.Location = new Point( 134, 209 );
          else if ( _clicked.Equals( _blueroomdoor ) )
            _clicked.Location = new Point( 536, 219 );
          else if ( _clicked.Equals( _present ) )
            _clicked.Location = new Point( 576, 60 );
          else if ( _clicked.Equals( _flashlight ) )
            _clicked.Location = new Point( 346, 78 );
          else if ( _clicked.Equals( _shirts ) )
            _clicked.Location = new Point( 336, 209 );

          _clicked.Disable();
          _clicked.Visible = true;
          // Removing it from _storyboard keeps EnableSorting, DisableSorting and the gray helper
          // from touching it again.
          _storyboard.Remove( _clicked );
          break;
        case 3: // finish when all are sorted, otherwise keep sorting
          // The sorting instruction is registered again as the last instruction after the feedback
          // clips.
          AudioManager.SetLastInstruction( _alex21 );
          // Example: after the sixth correct drop the count is 6 and Finish starts; after the
          // third, EnableSorting re-enables the three objects left, the sections and the open
          // button.
          if ( this._timesCorrect == 6 )
          {
            StateManager.GoToState( Finish );
          }
          else
          {
            EnableSorting();
          }
          break;
        default:
          StateManager.RepeatInteraction();
          break;
      }
    }

    /// <summary>
    /// Handles a wrong drop: plays the incorrect sound and sends the object home, plays a hint
    /// chosen by object, flashes and enables the section it belongs in, then lets only that object
    /// be dragged again.
    /// </summary>
    [State( IncorrectPlacement )]
    public void IncorrectPlacement_State()
    {
      switch ( StateManager.Interaction )
      {
        case 0:
          _alex24 = this.InitializeAudio( "alex24", AudioType.Instruction, AudioRequirement.Mandatory );
          _alex25 = this.InitializeAudio( "alex25", AudioType.Instruction, AudioRequirement.Mandatory );

          _incorrect = InitializeAudio( "incorrect", AudioType.Feedback, AudioRequirement.Mandatory );
          // The tray can't be opened during this feedback; step 5 enables the open button again.
          _trayButton1.Disable();
          break;
        case 1: // audio
          StateManager.WaitFor( AudioManager.Play( _incorrect ) );

          // The point comes from Vars under Originallocation, stored in SortObjects step 1; the
          // cast requires that value to be a Point.
          _clicked.MoveTo( (Point) _clicked.Vars[Originallocation], 150 );
          break;
        case 2: // audio
          // Flashlight and shirts, which belong in the middle, get one hint clip; the other four
          // objects get the other.
          if ( _clicked.Equals( _flashlight ) || _clicked.Equals( _shirts ) )
            StateManager.WaitFor( AudioManager.Play( _alex24 ) );
          else
            StateManager.WaitFor( AudioManager.Play( _alex25 ) );
          break;
        // Step 3 does nothing and only spaces the hint from the instruction.
        case 3:
          break;
        case 4: // audio, start flashing the right venn section
          StateManager.WaitFor( this.AudioManager.PlayInstruction( this._alex22 ) );

          // The section flashed follows the same pairs OnGraphicSectionPressEnded accepts;
          // CorrectPlacement step 1 stops the flashing once the object lands.
          if ( _clicked.Equals( _present ) || _clicked.Equals( _blueroomdoor ) )
          {
            _vennBlue.StartFlashing();
            _vennBlue.Enable();
          }
          else if ( _clicked.Equals( _monster ) || _clicked.Equals( _greenroomdoor ) )
          {
            _vennGreen.StartFlashing();
            _vennGreen.Enable();
          }
          else
          {
            _vennMiddle.StartFlashing();
            _vennMiddle.Enable();
          }
          break;
        case 5:
          // Only the dropped object is enabled; the others stay disabled and grayed until a
          // correct drop ungrays them. The state stays IncorrectPlacement during this retry, so
          // OnGraphicPressMoved skips hover highlighting throughout it.
          _clicked.Enable();
          _trayButton1.Enable();
          break;
        default:
          StateManager.RepeatInteraction();
          break;
      }
    }

    /// <summary>
    /// Closes the activity: shows Compare while the middle section flashes and then Contrast while
    /// the outer sections flash as two closing clips play, then plays a last instruction and
    /// adjusts the nav bar.
    /// </summary>
    [State( Finish )]
    public void Finish_State()
    {
      switch ( StateManager.Interaction )
      {
        case 0:

          _alexGoodjob = this.InitializeAudio( "alex_goodjob", AudioType.Effect, AudioRequirement.Mandatory );
          _alexFinish = this.InitializeAudio( "alex_finish", AudioType.Effect, AudioRequirement.Mandatory );
          _alexFinish2 = this.InitializeAudio( "alex_finish2", AudioType.Effect, AudioRequirement.Mandatory );
          _alexLetsgo = this.InitializeAudio( "alex_letsgo", AudioType.Instruction, AudioRequirement.Mandatory );

          // The text covers y 430 to 600 across an 800 width and starts hidden; the first closing
          // clip's Started handler shows it.
          this._finalText = InitializeText( "Compare", 55 );
          this._finalText.Location = new Point( 0, 430 );
          this._finalText.Width = 800;
          this._finalText.Height = 170;
          this._finalText.TextAlignment = TextAlignment.Center;
          this._finalText.VerticalContentAlignment = VerticalContentAlignment.Centered;
          this._finalText.Visible = false;

          break;
        case 1:
          // The handlers are attached in step 1, before step 3 plays the clips, so each visual
          // change starts with its clip.
          this._alexFinish.Started += ( sender, args ) =>
          {
            this._finalText.Visible = true;
            this._vennMiddle.StartFlashing();
          };
          this._alexFinish.Stopped += ( sender, args ) => this._vennMiddle.StopFlashing();

          this._alexFinish2.Started += ( sender, args ) =>
          {
            this._vennBlue.StartFlashing();
            this._vennGreen.StartFlashing();
            this._finalText.SetText( "Contrast" );
          };
          // The text is hidden only when the second clip stops, so it reads Compare during the
          // first clip and Contrast during the second.
          this._alexFinish2.Stopped += ( sender, args ) =>
          {
            this._vennBlue.StopFlashing();
            this._vennGreen.StopFlashing();
            this._finalText.Visible = false;
          };

          break;
        case 2: // audio 

          StateManager.WaitFor( this.AudioManager.Play( this._alexGoodjob ) );
          break;
        case 3:
          // AudioSequence plays both closing clips in the given order, and WaitFor holds step 4
          // until the sequence ends.
          StateManager.WaitFor( AudioManager.Play( new AudioSequence( _alexFinish, _alexFinish2 ) ) );
          break;
        case 4:
          StateManager.WaitFor( AudioManager.PlayInstruction( this._alexLetsgo ) );
          NavBar.EnableButton( NavBarButton.SubmitCancel, false );
          NavBar.StopFlashing( NavBarButton.SubmitCancel );
          NavBar.LegacyShow( false );
          break;
        default:
          StateManager.RepeatInteraction();
          break;
      }
    }

    #endregion // StateControl

    #region Activity Methods

    /// <summary>
    /// Every call adds handlers and never removes them. IntroToContrast calls this again on the
    /// same pictures, so each picture then holds handlers for both rounds; a press changes state
    /// only through the handlers set in the current state.
    /// </summary>
    private void SetPressEventsOnPicturePair( IGraphic sprite1, IGraphic sprite2, int switchToState )
    {
      // Pressing either picture highlights both so the pair acts as one choice; releasing either
      // unhighlights both.
      sprite1.PressBegan += ( sender, args ) =>
      {
        sprite1.Highlight();
        sprite2.Highlight();
      };
      sprite2.PressBegan += ( sender, args ) =>
      {
        sprite1.Highlight();
        sprite2.Highlight();
      };

      sprite1.PressEnded += ( sender, args ) =>
      {
        sprite1.Unhighlight();
        sprite2.Unhighlight();
      };
      sprite2.PressEnded += ( sender, args ) =>
      {
        sprite1.Unhighlight();
        sprite2.Unhighlight();
      };

      // ownerState is the state current when this wiring runs: IntroToCompare for the first set of
      // calls, IntroToContrast for the second.
      var ownerState = this.StateManager.State;
      sprite1.Pressed += ( s, e ) =>
      {
        // Example: in the contrast round, pressing boat1 fires both of its Pressed handlers; the
        // first-round one sees IntroToCompare differ from IntroToContrast and returns, and the
        // second stores the pair and goes to ContrastIncorrect.
        if ( this.StateManager.State != ownerState )
          return;
        // Both handlers store sprite1 first, so _clicked1 identifies the pair however it was
        // pressed.
        _clicked1 = sprite1;
        _clicked2 = sprite2;
        this.StateManager.GoToState( switchToState );
      };
      sprite2.Pressed += ( s, e ) =>
      {
        if ( this.StateManager.State != ownerState )
          return;
        _clicked1 = sprite1;
        _clicked2 = sprite2;
        this.StateManager.GoToState( switchToState );
      };
    }

    /// <summary>
    /// Enables and ungrays, or disables and grays, every object in _storyboard except the given
    /// one, matched by reference; with a null exclusion it does nothing at all.
    /// </summary>
    private void EnableDisableStoryboardGraphicsExcept( bool enable, IGraphic excludeGraphic )
    {
      if ( excludeGraphic == null )
        return;
      foreach ( IGraphic i in _storyboard )
      {
        if ( i == excludeGraphic ) continue;
        if ( enable )
        {
          i.Enable();
          i.Ungray();
        }
        else
        {
          i.Disable();
          i.Gray();
        }
      }
    }

    /// <summary>
    /// Turns on every object still in _storyboard, the three sections and the tray's open button;
    /// DisableSorting below mirrors it.
    /// </summary>
    private void EnableSorting()
    {
      foreach ( IGraphic i in _storyboard )
      {
        i.Enable();
      }
      foreach ( IGraphic i in _venn )
      {
        i.Enable();
      }
      _trayButton1.Enable();
    }

    /// <summary>
    /// Called when the tray opens, so no object, section or open button takes presses while the
    /// tray is out.
    /// </summary>
    private void DisableSorting()
    {
      foreach ( IGraphic i in _storyboard )
      {
        i.Disable();
      }
      foreach ( IGraphic i in _venn )
      {
        i.Disable();
      }
      _trayButton1.Disable();
    }

    /// <summary>
    /// Runs on every move during a drag: unhighlights sections no longer under the pointer and
    /// highlights the graphic that is.
    /// </summary>
    private void OnGraphicPressMoved( object sender, PressEventArgs pressEventArgs )
    {
      // Skipped for the whole of IncorrectPlacement, including the retry drag, so the hint section
      // keeps flashing without hover highlights.
      if ( StateManager.State == IncorrectPlacement )
        return;
      var hovered = pressEventArgs.SpritesUnderPoint.NextSprite as IGraphic;
      // Example: dragging from the blue section onto the green one, the blue pass finds blue
      // highlighted and not hovered and unhighlights it; the green pass falls to the else branch
      // and highlights green. The else branch fires on at most one pass, since hovered is
      // highlighted after that.
      foreach ( IGraphic i in _venn )
      {
        if ( i.IsHighlighted && ( hovered == null || ( hovered != i ) ) )
        {
          i.Unhighlight();
        }
        else if ( ( hovered != null ) && ( !hovered.IsHighlighted ) )
        {
          hovered.Highlight();
        }
      }
    }

    /// <summary>
    /// Decides a drop when a dragged object is released: nothing under it sends it home with no
    /// state change, a sprite that isn't an IGraphic leaves it where it was dropped, and any
    /// graphic leads to the correct or the incorrect state.
    /// </summary>
    private void OnGraphicSectionPressEnded( object sender, PressEventArgs pressEventArgs )
    {
      // sender is the dragged object; it is kept in _clicked for the feedback states.
      _clicked = (IGraphic) sender;
      if ( pressEventArgs.SpritesUnderPoint.NextSprite == null )
      {
        _clicked.MoveTo( (Point) _clicked.Vars[Originallocation], 150 );
      }
      else
      {
        var section = pressEventArgs.SpritesUnderPoint.NextSprite as IGraphic;
        if ( section == null )
          return;
        section.Unhighlight();
        bool correct = false;
        // && binds tighter than ||, so each test reads as (section and first object) or (section
        // and second object): present and blue door belong in blue, monster and green door in
        // green, flashlight and shirts in the middle.
        if ( section.Equals( _vennBlue ) && _clicked.Equals( _present ) || section.Equals( _vennBlue ) && _clicked.Equals( _blueroomdoor ) )
        {
          correct = true;
        }
        else if ( section.Equals( _vennGreen ) && _clicked.Equals( _monster ) || section.Equals( _vennGreen ) && _clicked.Equals( _greenroomdoor ) )
        {
          correct = true;
        }
        else if ( section.Equals( _vennMiddle ) && _clicked.Equals( _flashlight ) || section.Equals( _vennMiddle ) && _clicked.Equals( _shirts ) )
        {
          correct = true;
        }
        if ( correct )
        {
          // A correct drop ungrays the others in case an earlier wrong drop grayed them;
          // CorrectPlacement step 1 disables them again.
          EnableDisableStoryboardGraphicsExcept( true, _clicked );
          StateManager.GoToState( CorrectPlacement );
        }
        else
        {
          // A wrong drop grays and disables every other object, so only this one can be retried.
          EnableDisableStoryboardGraphicsExcept( false, _clicked );
          StateManager.GoToState( IncorrectPlacement );
        }
      }
    }

    #endregion // ActivityMethods

    #region Public Methods
    /// <summary>
    /// Highlights the tray while the clip whose record name is alex23 plays, and
    /// AudioManager_AudioStopped below removes the highlight; every other clip is ignored.
    /// </summary>
    public override void AudioManager_AudioStarted( object sender, AudioEventArgs e )
    {
      if ( e.AudioRecord.Name == "alex23" )
      {
        _tray.Highlight();
      }
    }

    public override void AudioManager_AudioStopped( object sender, AudioEventArgs e )
    {
      if ( e.AudioRecord.Name == "alex23" )
      {
        _tray.Unhighlight();
      }
    }

    /// <summary>
    /// Hides the nav bar on every press; only in the two story states does it also dispose that
    /// state's video and advance, from ListenToAStory1 to ListenToAStory2 and from there to
    /// SortObjects.
    /// </summary>
    public override void OnMoveOnButton()
    {
      NavBar.LegacyHide();

      if ( StateManager.State.Equals( ListenToAStory1 ) )
      {
        this._state6.Dispose();
        StateManager.GoToState( SortItOut.ListenToAStory2 );
      }
      else if ( StateManager.State.Equals( ListenToAStory2 ) )
      {
        this._state7.Dispose();
        StateManager.GoToState( SortObjects );
      }
    }
    #endregion
  }
}
