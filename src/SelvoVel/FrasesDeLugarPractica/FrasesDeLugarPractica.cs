/*
 * A drag-and-drop practice activity in which, for each entry in the dataset's object list, the
 * learner drags a target item onto a hotspot, while other hotspots act as distractors that give
 * their own spoken feedback. Control moves from ActivityStart to CreateObjectToPlace, then to
 * Correct or Incorrect as the press handlers decide, and back to CreateObjectToPlace for the next
 * entry until EndState. _targetObjectIndex selects the current entry for every state.
 * InitializeAssets loads that entry's graphics and audio before SetLocations positions them. Each
 * state switches on StateManager.Interaction and queues its waits with StateManager.WaitFor, and
 * _scoring is handed to SetMasteryScoresData at the end.
 */
#region

using System.Collections.Generic;
using SelvoVel;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.Static;

#endregion

namespace SelvoVel.FrasesDeLugarPractica
{
  [ActivityVisibility( ReleaseLevel.Customer | ReleaseLevel.Led | ReleaseLevel.Demo, ReleaseVisibility.Show )]
  [ProductFeature( Product.Lanvania | Product.LanvaniaEspanolPC )]
  public class FrasesDeLugarPractica
    : Activity
  {
    #region Constants

    /// <summary>
    /// State identifiers that bind each [State] method to the GoToState calls that reach it.
    /// </summary>
    protected const int ActivityStart = 1;
    protected const int CreateObjectToPlace = 2;
    protected const int CorrectState = 3;
    protected const int IncorrectState = 4;
    protected const int EndState = 5;

    /// <summary>
    /// Timeout passed to every EnableUserInput call, and the duration used for every FadeIn and
    /// FadeOut in this activity.
    /// </summary>
    private const int TimeOutAudioTime = 7500;
    private const int FadeTime = 500;

    #endregion

    #region Fields and Accessors

    /// <summary>
    /// Loaded once in the constructor, and its ObjectDataList sets how many objects are played and
    /// in what order.
    /// </summary>
    private readonly FrasesDeLugarPracticaDatasetData _data;

    private IGraphic _border;
    private IGraphic _splash;
    /// <summary>
    /// Target item and its correct hotspot, created afresh per object in InitializeAssets and
    /// disposed in Correct_State.
    /// </summary>
    private IGraphic _targetObject;
    private IGraphic _targetArea;
    private IGraphic _backgroundBox;
    private IGraphic _backgroundBox2;
    /// <summary>
    /// Second hotspot, created only when _specialCaseForTargets is set, and shown, blinked and
    /// disposed alongside _targetArea.
    /// </summary>
    private IGraphic _specialCaseGraphic;

    /// <summary>
    /// One to three distractor hotspots for the current object, in the same order as the entry's
    /// DistractorAudio1..3 and distractor location fields, and emptied after each correct
    /// placement.
    /// </summary>
    private readonly List< IGraphic > _distractors;
    /// <summary>
    /// Both lists hold one graphic per ObjectDataList entry and are indexed by _targetObjectIndex.
    /// </summary>
    private List< IGraphic > _placedObjects;
    private List< IGraphic > _targetBackgrounds;
    /// <summary>
    /// Keyed by asset name, so an asset named by several objects is loaded only once and shared.
    /// </summary>
    private readonly Dictionary< string, IGraphic > _backgroundObjects;

    private IAudio _splashAudio;
    private IAudio _instruct1;
    private IAudio _instruct2;
    private IAudio _estoesAudio;
    private IAudio _letsgo;
    private IAudio _correctSfx;
    private IAudio _incorrectSfx;
    /// <summary>
    /// Reloaded per object by InitializeAssets from 1-based asset names.
    /// </summary>
    private IAudio _targetAudio1;
    private IAudio _targetAudio2;
    private IAudio _targetAudio3;
    private IAudio _targetLocationAudio;
    private IAudio _targetLocationAudio2;
    /// <summary>
    /// Chosen in Incorrect_State from the distractor the item was dropped on.
    /// </summary>
    private IAudio _distractorLocationAudio;

    /// <summary>
    /// Small centered rectangle that follows the dragged item, and all hit tests use it rather than
    /// the item graphic.
    /// </summary>
    private IRectangleSprite _targetObjectRect;

    private int _targetObjectIndex;
    /// <summary>
    /// Count of wrong drops on the current object, reset only after a correct placement. From the
    /// second wrong drop on, the guided hint in Incorrect_State is used.
    /// </summary>
    private int _numOfIncorrectTimes;
    private int _incorrectDistractorSelectedIndex;

    /// <summary>
    /// _specialCase makes distractors 0 and 1 both light distractor 0. _specialCaseForTargets adds
    /// _specialCaseGraphic as a second correct hotspot.
    /// </summary>
    private bool _specialCase = false;
    private bool _specialCaseForTargets = false;
    /// <summary>
    /// Set during the guided hint, and while set PressMoved toggles nothing and a drop counts only
    /// on real collision with _targetArea.
    /// </summary>
    private bool _disableDistractors;
    
    /// <summary>
    /// Not readonly: CreateObjectToPlace moves it to (600, 90) for two dataset/object combinations
    /// and back to (400, 90) otherwise.
    /// </summary>
    private Point _targetObjectStartingLocation = new Point( 400d, 90d );
    private readonly Point _boxLocation = new Point( 312d, 23d );
    private readonly Point _boxHiLocation = new Point( 307d, 17d );

    /// <summary>
    /// Skill name to result. It is true only when the object was placed with no wrong drop, and any
    /// wrong drop writes false, which a later correct drop does not overwrite. Entries sharing a
    /// skill name keep the last write.
    /// </summary>
    private Dictionary< string, bool > _scoring;

    /// <summary>
    /// Read-only exposure of internal state to subclasses.
    /// </summary>
    protected IGraphic test_targetObject
    {
      get { return _targetObject; }
    }

    protected IGraphic test_targetArea
    {
      get { return _targetArea; }
    }

    protected List< IGraphic > test_distractors
    {
      get { return _distractors; }
    }

    protected int Test_numOfIncorrectTimes
    {
      get { return _numOfIncorrectTimes; }
    }

    #endregion

    #region Constructor

    public FrasesDeLugarPractica( ActivityDependencies dependencies )
      : base( dependencies )
    {
      // Get the data for this dataset
      _data = new FrasesDeLugarPracticaDataProvider( DynamicDataProvider ).GetDatasetData( DataSet );
      _backgroundObjects = new Dictionary< string, IGraphic >();
      _distractors = new List< IGraphic >();
      _scoring = new Dictionary<string, bool>();
    }    

    #endregion    

    #region States

    [State( ActivityStart )]
    public void ActivityStart_State()
    {
      // Case 0 loads the assets used for the whole run, and case 1 positions them and plays the
      // splash audio before moving on.
      switch ( StateManager.Interaction )
      {
        case 0:
          _splashAudio = InitializeAudio( "splash", AudioType.Instruction, AudioRequirement.Required );
          _instruct1 = InitializeAudio( "instruct1", AudioType.Effect, AudioRequirement.Required );
          _instruct2 = InitializeAudio( "instruct2", AudioType.Instruction, AudioRequirement.Required );
          _correctSfx = InitializeAudio( "correctsfx", AudioType.Sfx, AudioRequirement.Required );
          _incorrectSfx = InitializeAudio( "incorrectsfx", AudioType.Sfx, AudioRequirement.Required );
          
          _border = InitializeGraphic( "border" );

          _backgroundBox = InitializeGraphic( "box" );
          _backgroundBox.HighlightSprite = InitializeGraphic( "boxhi" );
          _backgroundBox2 = InitializeGraphic( "box" );
          _splash = InitializeGraphic( "splash" );

          _targetObjectRect = InitializeRectangleSprite( new Rect( 0, 0, 5, 5 ) );
          _targetObjectRect.CenterRegPoint();

          // Initialize placed objects
          _placedObjects = new List<IGraphic>();
          _targetBackgrounds = new List<IGraphic>();
          // Names carry a 1-based suffix, so entry 0 loads "placedObject1" and
          // "objectbackground1".
          for ( int i = 0; i < _data.ObjectDataList.Count; i++ )
          {
            _placedObjects.Add( InitializeGraphic( "placedObject" + ( i + 1 ) ) );
            _targetBackgrounds.Add( InitializeGraphic( "objectbackground" + ( i + 1 ) ) );
          }

          // Initialize background objects
          IGraphic bg;
          foreach (var targetObj in _data.ObjectDataList)
          {
            if (targetObj.BackgroundObjects != null)
            {
              foreach (var backgroundObject in targetObj.BackgroundObjects)
              {
                // A name already loaded for an earlier entry is skipped, keeping the dictionary
                // add from throwing on duplicates.
                if(!_backgroundObjects.ContainsKey(backgroundObject.Name))
                {
                  bg = InitializeGraphic(backgroundObject.Name);
                  bg.ZIndex = backgroundObject.Zindex;
                  _backgroundObjects.Add(backgroundObject.Name, bg);
                }
              }
            }
          }

          break;
        case 1:
          // Position and turn off background objects
          if (_backgroundObjects != null)
          {
            // Every background object starts hidden at the origin, and CreateObjectToPlace fades
            // in only the current entry's ones.
            foreach (var backgroundObject in _backgroundObjects)
            {
              backgroundObject.Value.Opacity = 0;
              backgroundObject.Value.Location = Point.Origin;
            }
          }
          foreach (var targetBackground in _targetBackgrounds)
          {
            targetBackground.Location = Point.Origin;
            targetBackground.ZIndex = 0;
            targetBackground.Opacity = 0;
          }

          // Initialize and turn off placed objects
          foreach (var placedObject in _placedObjects)
          {
            placedObject.Location = Point.Origin;
            placedObject.ZIndex = 5;
            placedObject.Visible = false;
          }

          // Location and ZIndex for assets not to change
          _border.Location = Point.Origin;
          _border.ZIndex = 9;
          _backgroundBox.Location = _boxLocation;
          _backgroundBox.HighlightSprite.Location = _boxHiLocation;
          _backgroundBox.ZIndex = 1;
          _backgroundBox2.Location = _boxLocation;
          _backgroundBox2.ZIndex = 1;
          _backgroundBox2.Visible = false;
          _splash.Location = Point.Origin;
          _splash.ZIndex = 10;

          // The next case runs only after the splash audio completes.
          StateManager.WaitFor( AudioManager.Play( _splashAudio ) );
          break;
        case 2:
          StateManager.GoToState( CreateObjectToPlace );
          break;
        default:
          StateManager.RepeatInteraction();
          break;
      }
    }

    [State( CreateObjectToPlace )]
    public void CreateObjectToPlace_State ()
    {
      // Case 0 must precede case 1, because SetLocations and the fades use the graphics
      // InitializeAssets creates.
      switch ( StateManager.Interaction )
      {
        case 0:
          // Set up background images and assets for the object state
          InitializeAssets();
          // Drag handlers decide the outcome, and Correct_State detaches them.
          _targetObject.PressEnded += TargetObjectOnPressEnded;
          _targetObject.PressMoved += TargetObjectOnPressMoved;
          break;
        case 1:
          SetLocations();

          // Fade out current background object
          foreach (var backgroundObject in _backgroundObjects)
          {
            // Fades out all background objects, including ones the current entry fades straight
            // back in below.
            StateManager.WaitFor( backgroundObject.Value.FadeOut( FadeTime ) );
          }

          // Fade in the background objects of the current target
          if (_data.ObjectDataList[_targetObjectIndex].BackgroundObjects != null)
          {
            foreach (var backgroundObjectAssets in _data.ObjectDataList[_targetObjectIndex].BackgroundObjects)
            {
              if (_backgroundObjects.ContainsKey(backgroundObjectAssets.Name))
              {
                StateManager.WaitFor(_backgroundObjects[backgroundObjectAssets.Name].FadeIn(FadeTime));
              }
            }
          }
          // The first object replaces the splash. Later objects fade the previous object's
          // background while _backgroundBox2, placed at the box's old position, fades out as the
          // main box fades in.
          if (_targetObjectIndex == 0)
          {
            StateManager.WaitFor(_splash.FadeOut(FadeTime));
          }
          else
          {
            StateManager.WaitFor(_targetBackgrounds[_targetObjectIndex - 1].FadeOut(FadeTime));

            // Create the BackgroundBox2 to fade out to allow for a smoother transition technique
            _backgroundBox2.Location = _backgroundBox.Location;
            StateManager.WaitFor(_backgroundBox2.FadeOut(FadeTime));
          }

          // Fade in new background object
          StateManager.WaitFor(_targetBackgrounds[_targetObjectIndex].FadeIn(FadeTime));

          // Fade in background box
          _backgroundBox.Visible = true;
          _backgroundBox.Opacity = 0;
          StateManager.WaitFor(_backgroundBox.FadeIn(FadeTime));

          // && binds tighter than ||, so this is (object 0 of dataset 9) or (object 1 of dataset
          // 12). The box shifts 200 right of its current position, e.g. 312 to 512, and the item
          // starts at (600, 90).
          if (_targetObjectIndex == 0 && DataSet == 9 || _targetObjectIndex == 1 && DataSet == 12)
          {
            _backgroundBox.Location = new Point( _backgroundBox.X + 200, _backgroundBox.Y );
            _targetObjectStartingLocation = new Point(600, 90);
            _targetObject.Location = _targetObjectStartingLocation;
          }
          else
          {
            _backgroundBox.Location = _boxLocation;
            _targetObjectStartingLocation = new Point(400, 90);
            _targetObject.Location = _targetObjectStartingLocation;
          }

          break;
        case 2:
          // The first object plays the opening instruction and then discards the splash, and later
          // objects hide the previous background that was just faded.
          if (_targetObjectIndex == 0)
          {
            StateManager.WaitFor( AudioManager.Play( _instruct1 ) );
            _splash.Dispose();
          }
          else
          {
            _targetBackgrounds[_targetObjectIndex - 1].Visible = false;
          }
          break;
        case 3:
          // The box stays highlighted through the first target prompt and a 750 pause, until the
          // target-plus-location prompt has played.
          StateManager.WaitFor( AudioManager.Play( _targetAudio1 ) );
          _backgroundBox.Highlight();
          break;
        case 4:
          StateManager.WaitFor( Delay( 750 ) );
          break;
        case 5:
          StateManager.WaitFor( AudioManager.PlayInstruction(new AudioSequence(_targetAudio2, _targetLocationAudio)) );
          _backgroundBox.Unhighlight();
          break;
        case 6:
          // From here the drop handlers drive the state.
          EnableUserInput( TimeOutAudioTime );
          break;
        default:
          StateManager.RepeatInteraction();
          break;
      }
    }

    [State( CorrectState )]
    public void Correct_State ()
    {
      // Case 0 scores and plays feedback, case 1 pauses, case 2 releases this object's assets, and
      // case 3 chooses the next state.
      switch ( StateManager.Interaction )
      {
        case 0:          

          DisableUserInput( true );
          // Only a first-try success scores true.
          if(_numOfIncorrectTimes == 0)
          {
            _scoring[_data.ObjectDataList[_targetObjectIndex].SkillName] = true;
          }

          // Turn off target area blinking
          _targetArea.StopBlinking();
          // Stops the blinking the guided hint may have started.
          if(_specialCaseForTargets)
          {
            _specialCaseGraphic.StopBlinking();
          }

          // Stop audio play
          AudioManager.InterruptAllAudio();

          StateManager.WaitFor( AudioManager.PlaySfx( _correctSfx, .5f ) );

          break;
        case 1:
          _numOfIncorrectTimes = 0;
          StateManager.WaitFor( Delay( 500 ) );
          break;
        case 2:
          // Make assets before proceeding to next object invisible or disposed of
          _placedObjects[_targetObjectIndex].Visible = false;
          _targetArea.Visible = false;
          _disableDistractors = false;
          _targetObject.Dispose();
          _targetObject.PressEnded -= TargetObjectOnPressEnded;
          _targetObject.PressMoved -= TargetObjectOnPressMoved;
          _targetArea.Dispose();
          if(_specialCaseForTargets)
          {
            _specialCaseGraphic.Visible = false;
            _specialCaseGraphic.Dispose();
          }

          // Clearing leaves _distractors empty so InitializeAssets builds the next object's list
          // from scratch.
          foreach (var distractor in _distractors)
          {
            distractor.Dispose();
          }
          _distractors.Clear();

          break;
        case 3:
          // Go to next object
          _targetObjectIndex++;
          // With four entries, index 3 advances to 4, which exceeds 3, so the run ends.
          if (_targetObjectIndex > _data.ObjectDataList.Count - 1)
          {
            StateManager.GoToState( EndState );
          }
          else
          {
            StateManager.GoToState( CreateObjectToPlace );
          }

          break;
        default:
          StateManager.RepeatInteraction();
          break;
      }
    }

    [State( IncorrectState )]
    public void Incorrect_State ()
    {
      // Case 0 records the failure and loads the matching distractor audio, case 1 plays the
      // feedback, and case 2 hides the distractors and resets the hit rectangle. Cases 3 and 4
      // give the retry prompt.
      switch ( StateManager.Interaction )
      {
        case 0:
          
          DisableUserInput( true );
          // Any wrong drop marks the skill false for this run.
          _scoring[_data.ObjectDataList[_targetObjectIndex].SkillName] = false;
          _numOfIncorrectTimes++;

          // Stop audio play
          AudioManager.InterruptAllAudio();

          StateManager.WaitFor( AudioManager.PlaySfx( _incorrectSfx, .5f ) );
          // The index set by the drop handler picks the matching DistractorAudio field, so index 1
          // plays DistractorAudio2.
          if( _incorrectDistractorSelectedIndex == 0 )
          {
            _distractorLocationAudio = InitializeAudio( _data.ObjectDataList[_targetObjectIndex].DistractorAudio1, AudioType.Instruction, AudioRequirement.Required );
          }
          else if ( _incorrectDistractorSelectedIndex == 1 )
          {
            _distractorLocationAudio = InitializeAudio( _data.ObjectDataList[_targetObjectIndex].DistractorAudio2, AudioType.Instruction, AudioRequirement.Required );
          }
          else if ( _incorrectDistractorSelectedIndex == 2 )
          {
            _distractorLocationAudio = InitializeAudio( _data.ObjectDataList[_targetObjectIndex].DistractorAudio3, AudioType.Instruction, AudioRequirement.Required );
          }
          break;
        case 1:
          // Feedback is the third target prompt followed by the location of the distractor that
          // was hit.
          StateManager.WaitFor( AudioManager.Play( new AudioSequence( _targetAudio3, _distractorLocationAudio ) ) );
          break;
        case 2:
          
          // Hide distractors
          foreach ( var distractor in _distractors )
          {
            distractor.Visible = false;
          }
          
          // Send the target object to the top so it isn't hidden by the target area
          _targetObject.ZIndex = 3;
          // The drop handler already moved the item back to its start, so the hit rectangle is
          // brought back to match.
          _targetObjectRect.Location = _targetObjectStartingLocation;

         break;
        case 3:
          // Only the second and later wrong drops load the extra prompt used in case 4.
          if (_numOfIncorrectTimes > 1)
          {
            _estoesAudio = InitializeAudio("estoes", AudioType.Instruction, AudioRequirement.Required);
          }
          break;
        case 4:
          // For extra instruction, show the correct target area and place the object in that area
          if (_numOfIncorrectTimes > 1)
          {
            _disableDistractors = true;
            _targetArea.StartBlinking();
            if(_specialCaseForTargets)
            {
              _specialCaseGraphic.StartBlinking();
            }
            AudioManager.PlayInstruction( new AudioSequence( _estoesAudio, _targetLocationAudio2 ) );
          }
          else
          {
            AudioManager.PlayInstruction( new AudioSequence( _targetAudio2, _targetLocationAudio2 ) );
          }
          // Input reopens without a state change, so the next drop re-enters
          // TargetObjectOnPressEnded.
          EnableUserInput( TimeOutAudioTime );
          break;
        default:
          StateManager.RepeatInteraction();
          break;
      }
    }

    [State( EndState )]
    public void End_State()
    {
      // Scores are submitted before the closing instruction, then the Lets Go button is enabled
      // and flashed.
      switch ( StateManager.Interaction )
      {
        case 0:
          DisableUserInput( true );
          SetMasteryScoresData( _scoring );
          _letsgo = InitializeAudio( "letsgo", AudioType.Instruction, AudioRequirement.Required );
          StateManager.WaitFor( AudioManager.Play( _instruct2 ) );
          break;
        case 1:
          AudioManager.PlayInstruction( _letsgo );
          NavBar.EnableButton( NavBarButton.DemoButtonLetsGo );
          NavBar.StartFlashing( NavBarButton.DemoButtonLetsGo );
          NavBar.LegacyShow( false );
          EnableUserInput( TimeOutAudioTime );
          break;
        default:
          StateManager.RepeatInteraction();
          break;
      }
    }

    #endregion

    #region User Input

    /// <summary>
    /// Decides the outcome of a drop from the hotspot visibility left by the last PressMoved.
    /// </summary>
    private void TargetObjectOnPressEnded( object sender, PressEventArgs pressEventArgs )
    {
      // If object is dropped while target hotspot is visible or colliding with it while distractors are disabled - Correct
      if ( ( _targetArea.Visible && !_disableDistractors ) || ( _targetObjectRect.IsCollidingWith( _targetArea ) && _disableDistractors ) )
      {
        _placedObjects[ _targetObjectIndex].Visible = true;
        _targetObject.Visible = false;
        // Draws the placed copy above the hotspot it sits on.
        _placedObjects[_targetObjectIndex].ZIndex = _targetArea.ZIndex + 1;

        StateManager.GoToState( CorrectState );
      }
      // If object is dropped and distractor is visible - Incorrect
      else
      {
        // The first visible distractor counts. Under _specialCase only distractor 0 is ever shown,
        // so its feedback is always DistractorAudio1.
        for ( int i = 0; i < _distractors.Count; i++ )
        {
          if ( _distractors[i].Visible )
          {
            // Select the index of the distractor so we can link specific feedback and return to starting location
            _incorrectDistractorSelectedIndex = i;
            _targetObject.Location = _targetObjectStartingLocation;
            StateManager.GoToState( IncorrectState );
            return;
          }
        }
        // If object is dropped with no distractors or targets showing, just reset it
        _targetObject.Location = _targetObjectStartingLocation;
        _targetObjectRect.Location = _targetObjectStartingLocation;
        
      }
    }

    /// <summary>
    /// Runs during a drag, syncing the hit rectangle and showing the hotspot under it.
    /// </summary>
    private void TargetObjectOnPressMoved( object sender, PressEventArgs pressEventArgs )
    {
      var targetObject = sender as IGraphic;
      if ( targetObject == null ) return;

      _targetObjectRect.Location = targetObject.Location;
      if(!_disableDistractors)
      {
        // Show correct hotspot if collision occurs
        if ( _targetObjectRect.IsCollidingWith( _targetArea ) || ( _specialCaseForTargets && _targetObjectRect.IsCollidingWith(_specialCaseGraphic) ) )
        {
          _targetArea.Visible = true;
          if(_specialCaseForTargets)
          {
            _specialCaseGraphic.Visible = true;
          }
          foreach ( var distractor in _distractors )
          {
            distractor.Visible = false;
          }
        }
        // Hide the hotspot if not colliding with it and show any distractors it is colliding with
        else
        {
          _targetArea.Visible = false;
          if(_specialCaseForTargets)
          {
            _specialCaseGraphic.Visible = false;
          }
          if( _specialCase )
          {
            // Needs at least two distractors, since index 1 is read unchecked.
            if ( _targetObjectRect.IsCollidingWith( _distractors[0] ) || _targetObjectRect.IsCollidingWith( _distractors[1] ) )
            {
              _distractors[0].Visible = true;
            }
            else
            {
              _distractors[0].Visible = false;
            }
          }
          else
          {
            // Each colliding distractor hides all others and shows itself, so the last one that
            // collides stays visible. With 0 and 1 colliding, only 1 ends up shown.
            foreach ( var distractor in _distractors )
            {
              if ( _targetObjectRect.IsCollidingWith( distractor ) )
              {
                foreach (var distractor2 in _distractors)
                {
                  distractor2.Visible = false;
                }
                distractor.Visible = true;
              }
              else
              {
                distractor.Visible = false;
              }
            }
          }
        }
      }
    }

    #endregion

    #region Transition Methodsd    

    /// <summary>
    /// Releases the assets kept for the whole run before the base class handles the button.
    /// </summary>
    public override void OnLetsGoButton()
    {
      _targetObjectRect.Dispose();
      _border.Dispose();
      foreach(var backgroundObject in _backgroundObjects)
      {
        backgroundObject.Value.Dispose();
      }
      _backgroundBox.HighlightSprite.Dispose();
      _backgroundBox.Dispose();
      _backgroundBox2.Dispose();
      foreach(var targetBackground in _targetBackgrounds)
      {
        targetBackground.Dispose();
      }
      foreach(var placedObject in _placedObjects)
      {
        placedObject.Dispose();
      }

      base.OnLetsGoButton();
    }

    public override void AudioManager_AudioStarted( object sender, AudioEventArgs e )
    {
      // While input is open, the box flashes for as long as the target-plus-location prompt plays.
      // The audio is matched by name, and the flashing stops in AudioManager_AudioStopped.
      if( _targetAudio2 != null && e.Audio.AudioName == _targetAudio2.AudioName && UserInput.IsEnabled )
      {
        _backgroundBox.StartFlashing();
      }
      base.AudioManager_AudioStarted( sender, e );
    }

    public override void AudioManager_AudioStopped( object sender, AudioEventArgs e )
    {
      if( _targetAudio2 != null && e.Audio.AudioName == _targetAudio2.AudioName && UserInput.IsEnabled )
      {
        _backgroundBox.StopFlashing();
      }
      base.AudioManager_AudioStopped( sender, e );
    }

    #endregion

    #region Helper Methods

    /// <summary>
    /// Places the current entry's assets from its data fields, and expects InitializeAssets to have
    /// run for the same _targetObjectIndex.
    /// </summary>
    private void SetLocations()
    {
      // Initialize and set location of target object
      _targetObject.CenterRegPoint();
      _targetObject.Location = _targetObjectStartingLocation;
      _targetObject.ZIndex = 4;
      _targetObject.Enable();
      _targetObject.Dragging.IsEnabled = true;

      // Initialize and set location of target object rectangle
      _targetObjectRect.Location = _targetObjectStartingLocation;

      // Initialize and set location of target area
      _targetArea.Location = new Point( _data.ObjectDataList[_targetObjectIndex].TargetLocationX, _data.ObjectDataList[_targetObjectIndex].TargetLocationY );
      _targetArea.ZIndex = _data.ObjectDataList[_targetObjectIndex].TargetHotspotGraphicZIndex;
      _targetArea.Visible = false;
      _targetArea.CenterRegPoint( true );

      if(_specialCaseForTargets)
      {
        // The extra hotspot's position comes from the dataset number alone, not the entry.
        _specialCaseGraphic.Location = FrasesDeLugarPracticaDataProvider.SpecialCaseGraphicLocations( DataSet );
        _specialCaseGraphic.ZIndex = _data.ObjectDataList[_targetObjectIndex].TargetHotspotGraphicZIndex;
        _specialCaseGraphic.Visible = false;
        _specialCaseGraphic.CenterRegPoint( true );
      }

      // Initialize and set location of all distractors
      for ( int i = 0; i < _distractors.Count; i++ )
      {
        if ( i == 0 )
        {
          _distractors[i].Location = new Point( _data.ObjectDataList[_targetObjectIndex].DistractorLocationX1, _data.ObjectDataList[_targetObjectIndex].DistractorLocationY1 );
          _distractors[i].ZIndex = _data.ObjectDataList[_targetObjectIndex].DistractorGraphicZIndex1;
        }
        else if ( i == 1 )
        {
          _distractors[i].Location = new Point( _data.ObjectDataList[_targetObjectIndex].DistractorLocationX2, _data.ObjectDataList[_targetObjectIndex].DistractorLocationY2 );
          _distractors[i].ZIndex = _data.ObjectDataList[_targetObjectIndex].DistractorGraphicZIndex2;
        }
        else if ( i == 2 )
        {
          _distractors[i].Location = new Point( _data.ObjectDataList[_targetObjectIndex].DistractorLocationX3, _data.ObjectDataList[_targetObjectIndex].DistractorLocationY3 );
          _distractors[i].ZIndex = _data.ObjectDataList[_targetObjectIndex].DistractorGraphicZIndex3;
        }
        _distractors[i].Visible = false;
        _distractors[i].CenterRegPoint( true );
      }
    }

    /// <summary>
    /// Loads the current entry's hotspots, distractors, item and audio, and sets the two
    /// special-case flags from DataSet and the index.
    /// </summary>
    private void InitializeAssets()
    {
      // Handles special case where a distractor object overlaps the target hotspot
      _specialCase = DataSet == 11 && _targetObjectIndex == 3;
      if ( _targetObjectIndex == 3 && ( DataSet == 5 || DataSet == 6 || DataSet == 7 || DataSet == 8 ) )
      {
        _specialCaseForTargets = true;
        // The extra hotspot's asset name is the target hotspot name with "1" appended.
        _specialCaseGraphic = InitializeGraphic( _data.ObjectDataList[ _targetObjectIndex ].TargetHotspotGraphic + "1" );
      }
      else
      {
        _specialCaseForTargets = false;
      }

      // Initialize target hotspot
      _targetArea = InitializeGraphic( _data.ObjectDataList[_targetObjectIndex].TargetHotspotGraphic );

      // The first distractor is always added, while the second and third are added only when
      // named, giving one to three entries.
      _distractors.Add( InitializeGraphic( _data.ObjectDataList[_targetObjectIndex].DistractorGraphic1 ) );

      if(!string.IsNullOrEmpty(_data.ObjectDataList[_targetObjectIndex].DistractorGraphic2))
      {
        _distractors.Add( InitializeGraphic( _data.ObjectDataList[_targetObjectIndex].DistractorGraphic2 ) );
      }

      if(!string.IsNullOrEmpty(_data.ObjectDataList[_targetObjectIndex].DistractorGraphic3))
      {
        _distractors.Add( InitializeGraphic( _data.ObjectDataList[_targetObjectIndex].DistractorGraphic3 ) );
      }

      // Initialize target item
      _targetObject = InitializeGraphic( _data.ObjectDataList[_targetObjectIndex].TargetItem );

      // Initialize audio
      _targetAudio1 = InitializeAudio( "instruct1target" + ( _targetObjectIndex + 1 ), AudioType.Instruction, AudioRequirement.Required );
      _targetAudio2 = InitializeAudio( "instruct2target" + ( _targetObjectIndex + 1 ), AudioType.Instruction, AudioRequirement.Required );
      _targetAudio3 = InitializeAudio( "instruct3target" + ( _targetObjectIndex + 1 ), AudioType.Instruction, AudioRequirement.Required );
      _targetLocationAudio = InitializeAudio( _data.ObjectDataList[_targetObjectIndex].TargetHotspotAudio, AudioType.Instruction, AudioRequirement.Required );
      // The "_b" location variant is used only by the retry prompt in Incorrect_State.
      _targetLocationAudio2 = InitializeAudio( _data.ObjectDataList[_targetObjectIndex].TargetHotspotAudio + "_b", AudioType.Instruction, AudioRequirement.Required );
    }

    #endregion
  }
}
