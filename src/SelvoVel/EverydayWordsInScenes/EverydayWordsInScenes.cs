/*
 * Runs a scene-based vocabulary activity in five steps: five picture icons are presented one by
 * one, then each is pressed once to hear its word, then each is dragged onto its matching hotspot
 * in a background scene, and finally all are shown in a word-book panel. SetUpDataSet fills the
 * word list, hotspot positions and any overlay or extra graphics for the chosen DataSet. State1
 * then builds icons, hotspots, texts and audio from those lists, so the lists must be filled
 * first. Control moves through numbered states: State1 for the introduction and first presses
 * (detouring through State7 on each press), State2 and State3 for dragging and placement, State4
 * for the panel, then State5 or State6 to finish. Shared fields such as _receivingHotspot,
 * _clickedIndex and _allIconsPressed carry data between the press handlers wired in State1 and the
 * later states.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using QuaviTix;
using QuaviTix.Effects;
using ValneRex.Attributes;
using ValneRex.Event;
using ValneRex.Enum;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.Static;

namespace SelvoVel.EverydayWordsInScenes
{
	[ActivityVisibility(ReleaseLevel.Alpha1, ReleaseVisibility.Staging)]
	[ProductFeature(Product.All)]
	public class EverydayWordsInScenes : Activity
	{
    #region Constants
		
		/// <summary>
		/// Drawing order: hotspots use 20 plus their index, so the overlay at 100 sits above them.
		/// Idle icons at 110 sit above the overlay, and an icon being dragged or presented at 130
		/// rises above the rest. The word-book window (200), its words (210) and the panel icons
		/// (1001 and up) are layered in State4.
		/// </summary>
		private const int OVERLAY_ZINDEX = 100;
    private const int ICON_ZINDEX = 110;
		private const int ICON_ZOOMED_ZINDEX = 130;

		/// <summary>
		/// Top-left of the screen; used for the background and as the zero registration point a
		/// filled hotspot is given in State3.
		/// </summary>
		private static readonly Point ORIGIN = new Point(0, 0);
		
		#endregion

    #region Member Variables

		// Images
		protected List<string> _iconNames;
    /// <summary>
    /// _myWordBookWords, _icons and _hotspots run parallel to _iconNames and _hotspotLocs: index i
    /// is word i, its icon (media icon i+1, audio i+1) and its target hotspot.
    /// </summary>
    protected List<IText> _myWordBookWords;
    protected List<Icon> _icons;
    protected List<IGraphic> _hotspots;
    /// <summary>
    /// Top-left corner of each hotspot in scene coordinates, filled by SetUpDataSet; PlaceHotspots
    /// adds each hotspot's registration point to it.
    /// </summary>
    protected List<Point> _hotspotLocs;
	  private IGraphic _sBackground;
		/// <summary>
		/// _overlay is only positioned above the hotspots; _extra1 and _extra2 are scene pieces
		/// that, in some data sets, take the place of particular hotspots in PlaceExtraPieces.
		/// </summary>
		private IGraphic _overlay;
		private IGraphic _extra1;
		private IGraphic _extra2;
		
		// Audio
		private IAudio _aInstruct1;
		private IAudio _aInstruct2;
		private IAudio _aInstruct3;
		private IAudio _aScene;
		private IAudio _aInstruct1b;
		private IAudio _aInstruct2b;
    private IAudio _aInstruct4;
		private IAudio _aInstruct8;
		private IAudio _aInstruct9;
		private IAudio _aInstruct11;
		private IAudio _aInstruct15;
    private IAudio _MWBFInstruct1;
    private IAudio _MWBFInstruct5;
		private IAudio _panelOnSFX;
    private IAudio _panelOffSFX;
		/// <summary>
		/// Audio of the icon pressed most recently in the first phase; State7 plays it as an
		/// instruction.
		/// </summary>
		private IAudio _playIconAudio;
		
		// Sprites
		private IGraphic _receivingHotspot;
    /// <summary>
    /// Word-book panel created in State4 and slid between MWBFWindowStart and MWBFWindowEnd.
    /// </summary>
    protected IGraphic _MWBFWindow;
    protected readonly Point MWBFWindowStart = new Point(800, 0); // Where it is off the screen
    protected readonly Point MWBFWindowEnd = new Point(415, 0); // Where the panel should stop so the icons can appear in view
		
		// Misc
		private int _iconCounter;
		/// <summary>
		/// Count of icons dropped on their own hotspot; State3 moves on to State4 once it equals
		/// the number of words.
		/// </summary>
		private int _numIconsPlaced;
		/// <summary>
		/// Set by an icon's PressBegan during the drag phase and read by State3 interaction 1 to
		/// choose the feedback word; set to -1 after the feedback.
		/// </summary>
		private int _clickedItemIndex;
    /// <summary>
    /// Position in the State4 word-book loop.
    /// </summary>
    protected int _currentItemIndex;
    private Point _overlayLoc;
		private Point _extra1Loc;
		private Point _extra2Loc;
		private bool _extra1StartVisibility;
		private bool _extra2StartVisibility;
    /// <summary>
    /// False during the first phase, when a press plays the word and grays the icon. Once every
    /// icon has been pressed it becomes true, which switches all three press handlers to drag
    /// behaviour.
    /// </summary>
    private bool _allIconsPressed;
    /// <summary>
    /// Lets the drag instruction in State2 play only on the first entry.
    /// </summary>
    private bool _firstIconMoved;
    /// <summary>
    /// True for data sets 11 and 12. Their hotspots come from separate Special graphics, keep their
    /// own colour, and are replaced with a copy of the icon picture when filled.
    /// </summary>
    private bool _isSpecialCase;
    /// <summary>
    /// Tint and opacity for idle hotspots; the tint is applied only outside the special case.
    /// </summary>
    private Color _hotspotColor;
    private double _hotspotOpacity;
		/// <summary>
		/// Index of the icon whose drop on its own hotspot started State3.
		/// </summary>
		private int _clickedIndex;

		#endregion

    #region Constructor

		/// <summary>
		/// Nothing is built here; all media and layout are created in State1, which needs DataSet.
		/// </summary>
		public EverydayWordsInScenes(ActivityDependencies dependencies) : base(dependencies)
		{
		}

		#endregion

		#region States
		#region State 1
    
		/// <summary>
		/// Introduction. Builds the scene, presents each word, then waits until each icon has been
		/// pressed once (each press detours through State7) before it enables dragging in State2.
		/// </summary>
		[State(1)]
		public void State1()
		{
			switch (StateManager.Interaction)
			{
				case 0:
          // Must run first, because every loop below sizes itself from the lists this fills.
          SetUpDataSet();

				  // Data sets 11 and 12 use opaque Special hotspot graphics in their own colours;
				  // all others tint the hotspots black at 60% opacity.
				  if(DataSet == 11 || DataSet == 12)
					{
            _isSpecialCase = true;
				    _hotspotOpacity = 1;
					}
					else
					{
            _hotspotColor = Colors.Black;
            _hotspotOpacity = 0.6;
					}

					// Graphics
					_sBackground = InitializeGraphic("background"); 
					
					_icons = new List<Icon>();
					_hotspots = new List<IGraphic>();
					_myWordBookWords = new List<IText>();
					// Every data set has five locations and five names, so this loop stays in step
					// with _iconNames; icon, audio and hotspot media names are numbered from 1.
					for(int i = 0; i < _hotspotLocs.Count; i++)
					{
						int num = i+1;
						IGraphic tempGraphic = InitializeGraphic("icon" + num.ToString());
            ((IHighlightable)tempGraphic).HighlightEffect = new GrayscaleEffect();
						IAudio tempEnglish = InitializeAudio("audio" + num.ToString(), AudioType.Vocabulary, AudioRequirement.Optional);

						// Translation audio is loaded only when IsNativeEnglish is false;
						// otherwise TranslatedAudio stays null and interaction 3 never plays it.
						IAudio tempL2 = null;
            // Outside the special case the hotspot is a second instance of the icon graphic, which
            // interaction 2 tints.
            _hotspots.Add(_isSpecialCase ? InitializeGraphic("Special" + num.ToString()) : InitializeGraphic("icon" + num.ToString()));
						
            if(!IsNativeEnglish())
						{
							tempL2 = InitializeAudio("audio" + num.ToString(), AudioType.Translation, AudioRequirement.Optional);
						}
						
						Icon tempIcon = new Icon(tempGraphic, tempEnglish, tempL2);
						_icons.Add(tempIcon);
						
						// Text shown under the icon in the word-book panel; hidden until State4
						// and drawn above the panel window.
						_myWordBookWords.Add(InitializeText(_iconNames[i]));
						_myWordBookWords[i].FontSize = 24;
						_myWordBookWords[i].ZIndex = 210;
						_myWordBookWords[i].Visible = false;
						_myWordBookWords[i].TextAlignment = Common.TextAlignment.Center;
						_myWordBookWords[i].SetColor(Colors.Black);
					}
					
					// AUDIO
					_aInstruct1 = InitializeAudio("Instruct1.1", AudioType.VO, AudioRequirement.Required); 
					_aInstruct1b = InitializeAudio("Instruct1.1b", AudioType.VO, AudioRequirement.Required); 
					_aScene = InitializeAudio("Instruct1.2", AudioType.Vocabulary, AudioRequirement.Optional);
					_aInstruct2 = InitializeAudio("Instruct2", AudioType.VO, AudioRequirement.Optional);
					_aInstruct2b = InitializeAudio("Instruct2b", AudioType.VO, AudioRequirement.Required); 
					_aInstruct3 = InitializeAudio("Instruct3", AudioType.VO, AudioRequirement.Optional);
					_aInstruct4 = InitializeAudio("Instruct4", AudioType.VO, AudioRequirement.Optional);
					_aInstruct8 = InitializeAudio("Instruct8", AudioType.VO, AudioRequirement.Optional);
					_aInstruct9 = InitializeAudio("Instruct9", AudioType.VO, AudioRequirement.Optional);
					_aInstruct11 = InitializeAudio("Instruct11", AudioType.VO, AudioRequirement.Optional);
					_aInstruct15 = InitializeAudio("Instruct15", AudioType.VO, AudioRequirement.Optional);
					break;
					
				case 1:
        {
          // Plays the first instruction only for a non-English L1, then positions the overlay and
          // the extra pieces.
          _sBackground.Location = ORIGIN;

	        if (Student.L1 != Language.Eng)
	        {
	          StateManager.WaitFor(AudioManager.Play(_aInstruct1));
	        }
			    // Must run before interaction 2, so that any extra graphic swapped into _hotspots
			    // is the one each icon's handlers capture as their target.
			    PlaceExtraPieces();					
				}
					break;
					
        case 2:
        {
          // Lays the icons out in a column with the registration point at the centre, so Location
          // is the icon's centre. x is 75 (106 in the special case) and y is 100, 200, up to 500
          // for indices 0 to 4.
          for (int i = 0; i < _iconNames.Count; i++)
          {
            int iconIndex = i;

            Icon icon = _icons[iconIndex];
            icon.Picture.RegPoint = new Point(icon.Picture.Width / 2, icon.Picture.Height / 2);
            // Fits the icon into 100 by 80, then records its scale relative to natural width.
            // UpdateScale and the failed-drop reset rely on origScale, so it must be stored after
            // this resize.
            icon.Picture.Resize(100, 80, true, true, false);
            icon.Picture.Vars["origScale"] = icon.Picture.Width/icon.Picture.NaturalWidth;
            icon.Picture.Location = _isSpecialCase ? new Point(106, (iconIndex + 1) * 100) : new Point(75, (iconIndex + 1) * 100);
            icon.Picture.Enable();
            icon.Picture.ZIndex = ICON_ZINDEX;


            IGraphic hotspot = _hotspots[iconIndex];
            // Colour before any tint, used when restoring hotspots in the special case.
            Color origHotspotColor = hotspot.GetColor();
            if (!_isSpecialCase)
            {
              hotspot.SetColor(_hotspotColor);
            }
            hotspot.Opacity = _hotspotOpacity;
            hotspot.Enable();
            // Hotspots sit well below the overlay and the icons, one layer apart by index.
            hotspot.ZIndex = 20 + iconIndex;

            // index, hotspot and origIconLocation are per-iteration copies, so each handler refers
            // to its own icon. origIconLocation is where a failed drop returns.
            int index = i;
            Point origIconLocation = icon.Picture.Location;
            // Before all icons are pressed, a press marks the icon done, grays and disables it,
            // and hands its audio to State7, which plays it and returns to State1 interaction 10.
            // Afterwards a press begins a drag: the word plays, _clickedItemIndex records the
            // icon, and the icon is scaled by its x and raised above the others.
            icon.Picture.PressBegan += delegate(object sender, PressEventArgs args)
                                         {
                                           if (!_allIconsPressed)
                                           {
                                             icon.WasPressed = true;
                                             icon.Picture.Gray();
                                             icon.Picture.Disable();
                                             _playIconAudio = icon.IAudio;

                                             StateManager.GoToState(7);
                                           }
                                           else
                                           {
                                             AudioManager.Play(icon.IAudio, false);
                                             _clickedItemIndex = index;
                                             UpdateScale(icon.Picture, icon.Picture.Location);
                                             icon.Picture.ZIndex = ICON_ZOOMED_ZINDEX;
                                           }
                                         };

            // While dragging, UpdateScale grows the icon as it moves right, then looks for a
            // hotspot whose location lies within 50 of the icon centre. The icon's own hotspot
            // wins when in range; otherwise the last one in range in list order is kept. Example:
            // an icon at (300, 240) against its hotspot at (290, 238) is about 10.2 away, so the
            // own hotspot is chosen.
            icon.Picture.PressMoved += delegate(object sender, PressEventArgs args)
                                         {
                                           if (!_allIconsPressed) return;
                                           UpdateScale(icon.Picture, icon.Picture.Location);

                                           IGraphic nearbyHotspot = null;

                                           if (hotspot == null)
                                           {
                                             foreach (IGraphic h in _hotspots.Where(delegate(IGraphic h) { return h != null && icon.Picture.Location.DistanceFrom(h.Location) < 50; }))
                                             {
                                               nearbyHotspot = h;
                                             }
                                           }
                                           else
                                           {
                                             if (icon.Picture.Location.DistanceFrom(hotspot.Location) < 50)
                                             {
                                               nearbyHotspot = hotspot;
                                             }
                                             else
                                             {
                                               foreach (IGraphic h in _hotspots.Where(delegate(IGraphic h) { return h != null && icon.Picture.Location.DistanceFrom(h.Location) < 50; }))
                                               {
                                                 nearbyHotspot = h;
                                               }
                                             }
                                           }


                                           // Before switching targets, the previous hotspot goes
                                           // back to its idle look (its original colour in the
                                           // special case), unless it is disabled (already filled)
                                           // or is still the target.
                                           if (_receivingHotspot != null && _receivingHotspot.IsEnabled && _receivingHotspot != nearbyHotspot)
                                           {
                                             if (_receivingHotspot.GetColor() != origHotspotColor)
                                             {
                                               _receivingHotspot.SetColor(_isSpecialCase ? origHotspotColor : _hotspotColor);
                                               _receivingHotspot.Opacity = _hotspotOpacity;
                                             }
                                           }

                                           _receivingHotspot = nearbyHotspot;

                                           // The new target is shown black and opaque; disabled
                                           // hotspots, which are already filled, are left as they
                                           // are.
                                           if (_receivingHotspot != null && _receivingHotspot.IsEnabled)
                                           {
                                             _receivingHotspot.SetColor(Colors.Black);
                                             _receivingHotspot.Opacity = 1;
                                           }
                                         };

            // A drop counts only when the highlighted hotspot is the icon's own; then
            // _clickedIndex is set, State3 takes over and the icon stays put. Any other outcome
            // restores the wrongly highlighted hotspot and sends the icon back to its column slot
            // at its original scale and layer.
            icon.Picture.PressEnded += delegate(object sender, PressEventArgs args)
                                         {
                                           if (!_allIconsPressed) return;

                                           icon.Picture.Ungray();
                                           if (_receivingHotspot != null)
                                           {
                                             if (_receivingHotspot == hotspot)
                                             {
                                               _clickedIndex = index;
                                               StateManager.GoToState(3);
                                               return;
                                             }
                                             if (_receivingHotspot.IsEnabled)
                                             {
                                               _receivingHotspot.SetColor(_isSpecialCase ? origHotspotColor : _hotspotColor);
                                               _receivingHotspot.Opacity = _hotspotOpacity;
                                             }
                                           }

                                           icon.Picture.Location = origIconLocation;
                                           icon.Picture.Resize((double)icon.Picture.Vars["origScale"],  true);
                                           icon.Picture.ZIndex = ICON_ZINDEX;
                                           _receivingHotspot = null;

                                         };
          }
		      // Clears drag and placement state before the presentation loop in interactions 3 and
		      // 4.
		      _receivingHotspot = null;	
          _iconCounter = 0;
          _numIconsPlaced = 0;

          StateManager.WaitFor(AudioManager.Play(new AudioSequence(_aScene, _aInstruct1b)));
          break;
        }
        case 3:
          {
            // Presents icon _iconCounter at 1.5 times its fitted scale (an origScale of 0.4 shows
            // at 0.6), then plays the English word, followed by the translation when one was
            // loaded.
            Icon tempIcon = _icons[_iconCounter];
            
            tempIcon.Picture.Resize((double)tempIcon.Picture.Vars["origScale"] * 1.5, true);
            tempIcon.Picture.ZIndex = ICON_ZOOMED_ZINDEX;

            AudioSequence seq;

            if (IsNativeEnglish())
            {
              seq = new AudioSequence(tempIcon.IAudio);
            }
            else
            {
              seq = new AudioSequence(tempIcon.IAudio, tempIcon.TranslatedAudio);
            }
            
            StateManager.WaitFor(AudioManager.Play(seq));
            break;
          }
        case 4:
          {
            Icon tempIcon = _icons[_iconCounter];
            
            tempIcon.Picture.Resize((double)tempIcon.Picture.Vars["origScale"], true);
            tempIcon.Picture.ZIndex = ICON_ZINDEX;
            // Shrinks the icon back, then loops to interaction 3 until every icon has been
            // presented once, in list order.
            _iconCounter++;

            if (_iconCounter < _icons.Count) StateManager.GoToInteraction(3);
          }
          break;
				case 5:
					// Interactions 5 and 6 give the press instruction: for an English L1 the scene
					// word is followed by Instruct2b, otherwise Instruct2 comes first and the
					// scene word plays alone.
					if(Student.L1 != Language.Eng)
					{
            StateManager.WaitFor(AudioManager.Play(_aInstruct2));
					}
					break;
					
				case 6:
	        if (Student.L1 == Language.Eng)
	        {
	          StateManager.WaitFor(AudioManager.Play(new AudioSequence(_aScene, _aInstruct2b)));
	        }
          else
	        {
	          StateManager.WaitFor(AudioManager.Play(_aScene));
	        }
	        break;

				case 7:
					// Hotspots become visible only now, after the presentation, at their scene
					// positions.
					PlaceHotspots();
          StateManager.WaitFor(AudioManager.PlayInstruction(_aInstruct3));
          break;
          
        case 8:
          // Instruct4 is also registered as the last instruction, and AudioManager_AudioStarted
          // flashes the unpressed icons while it plays.
          StateManager.WaitFor(AudioManager.PlayInstruction(_aInstruct4));
          AudioManager.SetLastInstruction(_aInstruct4);
          break;

				case 9:
					// Gives control to the child with a 15-second timeout; from here the icon
					// PressBegan handler drives progress.
					UserInput.Enable();
					NavBar.LegacyShow(false, false);

          TimeOutManager.Start(15000);
					break;
				
				case 10:
          // Reached after every return from State7, and re-run until each icon's WasPressed is
          // set; then the handlers switch into drag mode.
          if (_icons.All(delegate(Icon icon) { return icon.WasPressed; })) // this needs to be here just in case no icons are pressed after the waveform dies off
          {
            _allIconsPressed = true;
            StateManager.GoToInteraction(11);
          }
	        StateManager.RepeatInteraction();
	        break;
	     
        case 11:
        {
          // Stops any Instruct4 flashing, then restores every icon's colour and makes it pressable
          // again for dragging.
          StopFlashingIcons();
          foreach (Icon icon in _icons)
          {
            icon.Picture.Ungray();
            icon.Picture.Enable();
          } 

          StateManager.GoToState(2);
        }
	        break;
	        
	        
	      default:
					StateManager.RepeatInteraction();
					break;
			} 
		}

		#endregion
		  
    #region State 2
    
    /// <summary>
    /// Drag phase. Dragging is turned on for enabled icons and the drag instruction plays once.
    /// Input and the timeout are then enabled, and the state idles in its default case until a
    /// PressEnded on the right hotspot jumps to State3.
    /// </summary>
    [State(2)]
    public void State2_DraggingAndDropping()
    {
      switch (StateManager.Interaction)
      {
        case 0:
          {
            UserInput.Disable(); 

            foreach (Icon icon in _icons.Where(delegate(Icon icon) { return icon.Picture.IsEnabled; }))
            {
              icon.Picture.Dragging.IsEnabled = true;
            }
            
            if (!_firstIconMoved)
            {
              StateManager.WaitFor(AudioManager.PlayInstruction(_aInstruct11));
              AudioManager.SetLastInstruction(_aInstruct11);
              _firstIconMoved = true;
            }
          }
          break;
          
        case 1:
          {
            UserInput.Enable();
            NavBar.LegacyShow(false, false);

            TimeOutManager.Start(15000);
          }
          break;

        default:
          StateManager.RepeatInteraction();
          break;
      }    
    }
    
    #endregion

    #region State 3
    
    /// <summary>
    /// Turns the hotspot the icon was dropped on into its filled look and gives feedback audio. It
    /// then returns to dragging, or moves on to the panel once every word is placed.
    /// </summary>
    [State(3)]
    public void State3_ItemPlaced()
    {
      switch (StateManager.Interaction)
      {
        case 0: // item was placed on a hotspot
          {
            if (_isSpecialCase)
            {
              // The Special graphic is disposed, and a new graphic made from the icon's own media
              // takes its index, keeping the old registration point, location and layer.
              IGraphic oldHotspot = _hotspots[_clickedIndex];
              Point oldRegPoint = oldHotspot.RegPoint;
              Point oldLocation = oldHotspot.Location;
              int oldZIndex = oldHotspot.ZIndex;
              oldHotspot.Dispose();
              _hotspots[_clickedIndex] = InitializeGraphic(_icons[_clickedIndex].Picture.MediaName);
              _hotspots[_clickedIndex].RegPoint = oldRegPoint;
              _hotspots[_clickedIndex].Location = oldLocation;
              _hotspots[_clickedIndex].ZIndex = oldZIndex;
              _receivingHotspot = _hotspots[_clickedIndex];
            }
            else
            {
              // The tinted copy of the icon takes the icon's colour at full opacity.
              _receivingHotspot.SetColor(_icons[_clickedIndex].Picture.GetColor());
              _receivingHotspot.Opacity = 1;
            }

            _receivingHotspot.IsJiggable = true;
            // Moves the registration point to the top-left without moving the picture. For a 100
            // by 80 hotspot at data location (240, 198), Location (290, 238) minus RegPoint (50,
            // 40) gives (240, 198).
            _receivingHotspot.Location = _receivingHotspot.Location.Subtract(_receivingHotspot.RegPoint);
            _receivingHotspot.RegPoint = ORIGIN;
            // Disabling marks the hotspot as filled; the drag handlers no longer highlight or
            // restore disabled hotspots.
            _receivingHotspot.Disable();
            _icons[_clickedIndex].Picture.Visible = false;
            _numIconsPlaced++;

            // Input, the timeout and the nav bar stay off during the feedback.
            UserInput.Disable();
            TimeOutManager.Stop();

            NavBar.LegacyHide(false);
          }
          break;

        case 1:
          {
            // Feedback plays the word, Instruct9, then the word again, for the icon recorded by
            // PressBegan.
            Icon icon = _icons[_clickedItemIndex];
            AudioSequence seq = new AudioSequence(icon.IAudio, _aInstruct9, icon.IAudio);
            StateManager.WaitFor(AudioManager.Play(seq));
          }
          break;

        case 2:
          StateManager.WaitFor(Delay(1250, true));
          break;

        case 3:
          _clickedItemIndex = -1;
          // _numIconsPlaced equals the word count (five) after the last correct drop, which leads
          // to State4; otherwise dragging resumes in State2.
          StateManager.GoToState(_numIconsPlaced == _iconNames.Count ? 4 : 2);
          break;

        default:
          StateManager.RepeatInteraction();
          break;
      }
    }
    
    #endregion
    
    #region State 4
    
    /// <summary>
    /// Word-book panel. Loads the panel sounds and window and slides the window in from the right.
    /// Each icon is then placed inside the panel with its word, one at a time, and at the end they
    /// are removed and the window slides out.
    /// </summary>
    [State(4)]
    public void State4_MyWordBookWindow()
    {
      switch (StateManager.Interaction)
      {
        case 0:
          _panelOffSFX = InitializeAudio("PanelOff", AudioType.SFX, AudioRequirement.Optional);
          _panelOnSFX = InitializeAudio("PanelOn", AudioType.SFX, AudioRequirement.Optional);
          _MWBFInstruct1 = InitializeAudio("MWBFInstruct1", AudioType.VO, AudioRequirement.Optional);
          _MWBFInstruct5 = InitializeAudio("MWBFInstruct5", AudioType.VO, AudioRequirement.Optional);
          _MWBFWindow = InitializeGraphic("MWBFWindow");
          break;
          
        case 1:
          // Starts off-screen at x 800, above everything in the scene.
          _MWBFWindow.ZIndex = 200;
          _MWBFWindow.Location = MWBFWindowStart;
          _currentItemIndex = 0;
          
          StateManager.WaitFor(AudioManager.Play(_MWBFInstruct1));
          break;

        case 2:
          StateManager.WaitFor(AudioManager.PlaySfx(_panelOnSFX, 0.5f));
          StateManager.WaitFor(_MWBFWindow.SlideTo(MWBFWindowEnd, 300, 0));
          break;
          
        case 3:
          StateManager.WaitFor(AudioManager.Play(_MWBFInstruct5));
          break;
          
        case 4:
        {
          // Places icon _currentItemIndex in a grid inside the panel. Indices 0 and 2 go in the
          // left column at x 547, indices 1 and 3 in the right column at x 709, on rows y 91 and
          // 291; index 4 is centred at (627, 488).
          Icon icon = _icons[_currentItemIndex];
          icon.Picture.Visible = true;
          icon.Picture.ZIndex = 1001 + _currentItemIndex;

          int iconX = 0, iconY = 0;

          if ((_currentItemIndex == 0) || (_currentItemIndex == 2))
          {
            iconX = 547;
            
            iconY = (_currentItemIndex == 0) ? 91 : 291;
          }
          else if ((_currentItemIndex == 1) || (_currentItemIndex == 3))
          {
            iconX = 709;
            
            iconY = (_currentItemIndex == 1) ? 91 : 291;
          }
          else
          {
            iconX = 627;
            iconY = 488;
          }

          // Fitted to 105 by 115 and disabled, so it is display only.
          icon.Picture.Resize(105, 115, true, true, false);
          icon.Picture.Disable();
          icon.Picture.Location = new Point(iconX, iconY);

          IText iconWord = _myWordBookWords[_currentItemIndex];
          iconWord.Width = 120;
          // The word is 120 wide and centred under the icon: for index 0 at (547, 91) it starts at
          // (487, 163).
          iconWord.Location = new Point(iconX - iconWord.Width / 2, iconY + 72);
          iconWord.Visible = true;
          icon.Picture.Visible = true;
          icon.Picture.ZIndex = 1001 + _currentItemIndex;

          StateManager.WaitFor(AudioManager.Play(icon.IAudio));
          break;
        }
        case 5:
          StateManager.WaitFor(Delay(1000, true));
          break;
          
        case 6:
	        // Repeats interactions 4 to 6 for every icon. After the last one, icons and word texts
	        // are moved off-screen, disposed and nulled, so _icons and _myWordBookWords hold only
	        // nulls from here on, and the window slides back out.
	        _currentItemIndex++;
          if (_currentItemIndex < _icons.Count)
	        {
						StateManager.GoToInteraction(4);
	        }
					else
	        {

            for (int i = 0; i < _icons.Count; i++)
            {
              _icons[i].Picture.Location = new Point(-1000, -1000);
              _icons[i].Dispose();
              _icons[i] = null;

              _myWordBookWords[i].Location = new Point(-1000, -1000);
              _myWordBookWords[i].Dispose();
              _myWordBookWords[i] = null;
            }


            StateManager.WaitFor(AudioManager.PlaySfx(_panelOffSFX, 0.5f));
            StateManager.WaitFor(_MWBFWindow.SlideTo(MWBFWindowStart, 300, 0));
	        }
	        break;

				case 7:
					UserInput.Enable();
          NavBar.EnableButton(NavBarButton.Play, false);
          // With printing enabled, the printer step in State5 comes first; otherwise the activity
          // goes straight to State6.
          StateManager.GoToState(IsPrintingEnabled ? 5 : 6);
	        break;
	        
	      default:
	        StateManager.RepeatInteraction();
	        break;
      }
    }
    
    
    #endregion
    
		#region State 5

    /// <summary>
    /// Turns on the printer alert button and shows the nav bar, then goes on to State6, whose
    /// closing instruction adds Instruct8 when printing is enabled.
    /// </summary>
    [State(5)]
    public void State5()
    {
      switch (StateManager.Interaction)
      {
        case 0:
          NavBar.EnableButton(NavBarButton.PrinterAlert, false);
          NavBar.LegacyShow(false, false);
          break;
        case 1:
          StateManager.GoToState(6);
          break;

        default:
          StateManager.RepeatInteraction();
          break;
      }
    }

		#endregion

		#region State 6
    
    /// <summary>
    /// Final screen. Enables the home alert, shows the nav bar, starts a 15-second timeout and
    /// plays the closing instruction without waiting for it; then it enables input and idles.
    /// </summary>
    [State(6)]
    public void State6()
    {
      switch (StateManager.Interaction)
      {
        case 0:
				  
          AudioSequence seq;
          if (!IsPrintingEnabled)
          {
            seq = new AudioSequence(_aInstruct15);
          }
          else
          {
            seq = new AudioSequence(_aInstruct8, _aInstruct15);
          }
					
          NavBar.EnableButton(NavBarButton.HomeAlert, false);
          NavBar.LegacyShow(false, false);
          TimeOutManager.Start(15000);
                
          AudioManager.PlayInstruction(seq);
          break;

        case 1:
					UserInput.Enable();
          break;

        default:
          StateManager.RepeatInteraction();
          break;
      }
    }

    #endregion

		#region State 7
    
		/// <summary>
		/// Detour for each first-phase press. Input is off while the pressed icon's word plays as
		/// an instruction, then State1 resumes at interaction 10 to check whether every icon has
		/// been pressed.
		/// </summary>
		[State(7)]
		public void State7()
		{
      switch (StateManager.Interaction)
      {
        case 0:
          UserInput.Disable();
          StateManager.WaitFor(AudioManager.PlayInstruction(_playIconAudio));
          break;
        case 1:
          UserInput.Enable();
          StateManager.GoToState(1, 10);
          break;
          
	      default:
					StateManager.RepeatInteraction();
					break;
			}

		}

		#endregion
		#endregion

		#region Methods

		/// <summary>
		/// Flashes the unpressed icons while Instruct4 plays, and the printer or home alert while
		/// Instruct8 or Instruct15 plays. AudioManager_AudioStopped ends the icon and printer
		/// flashing; the home alert is not stopped there.
		/// </summary>
		public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
		{
			if (e.Audio == _aInstruct4)
      {
        foreach (Icon icon in _icons.Where(delegate(Icon icon) { return !icon.WasPressed; }))
        {
          icon.Picture.StartFlashing();
        }
      }
			
			if (e.Audio == _aInstruct8) NavBar.StartFlashing(NavBarButton.PrinterAlert);
			if (e.Audio == _aInstruct15) NavBar.StartFlashing(NavBarButton.HomeAlert);
		}

		public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
		{
		  if (e.Audio == _aInstruct4)
		  {
        StopFlashingIcons();
      }
			if (e.Audio == _aInstruct8) NavBar.StopFlashing(NavBarButton.PrinterAlert);
		}

    /// <summary>
    /// True when the student's L1 and L2 are the same language; translation audio is then neither
    /// loaded nor played.
    /// </summary>
    private static bool IsNativeEnglish()
    {
      return (Student.L1 == Student.L2);
    }
      
    /// <summary>Place the hotspots.</summary>
    public void PlaceHotspots()
    {
      // Sets each hotspot's registration point so its top-left lands on the data location; the
      // drag handlers measure distance from the resulting Location. For example, a 100 by 80
      // hotspot gets RegPoint (50, 40), and data point (240, 198) becomes Location (290, 238).
      for (int i = 0; i < _hotspots.Count; i++)
      {
        IGraphic hotspot = _hotspots[i];

        // In data set 6, hotspots 1 and 3 are the extra graphics swapped in by PlaceExtraPieces,
        // and they use fixed registration points instead of their centre.
        if (DataSet == 6 && (i == 1 || i == 3))
        {
          if (i == 1)
          {
            hotspot.RegPoint = new Point(220, 170);
          }
          if (i == 3)
          {
            hotspot.RegPoint = new Point(100, 340);
          }
        }
        else
        {
          hotspot.RegPoint = new Point(hotspot.Width / 2, hotspot.Height / 2);
        }

        hotspot.Location = _hotspotLocs[i].Add(hotspot.RegPoint);
				hotspot.Visible = true;
			}
    }
		
		/// <summary>
		/// Scales a dragged icon by its x position only. Below 75 it keeps origScale, above 150 it
		/// is scale 1, and in between the scale rises linearly. With origScale 0.5 and x 112.5,
		/// (112.5 - 75) / 75 * (1 - 0.5) + 0.5 gives 0.75.
		/// </summary>
		public void UpdateScale(ISprite icon, Point point)
    {
      double origScale = (double)icon.Vars["origScale"];

      double x = point.X;

      if (x < 75)
      {
        icon.Resize(origScale, true);
      }
      else if (x > 150)
      {
        icon.Resize(1, true);
      }
      else
      {
        icon.Resize((x - 75) / 75 * (1 - origScale) + origScale, true);
      }

      
    }

		/// <summary>
		/// Positions the overlay and extra pieces for the current data set. For data sets 5, 6, 15
		/// and 20 it disposes the hotspots at fixed indices and puts the extras in their place,
		/// taking over their layer. The extras start hidden and become visible when PlaceHotspots
		/// shows every hotspot.
		/// </summary>
		private void PlaceExtraPieces()
		{
			if (_overlay != null)
			{
				_overlay.Location = _overlayLoc;
				_overlay.ZIndex = OVERLAY_ZINDEX;
			}
			
			if (_extra1 != null)
			{
				_extra1.Visible = _extra1StartVisibility;
				_extra1.Location = _extra1Loc;
			}
			
			if (_extra2 != null)
			{
				_extra2.Visible = _extra2StartVisibility;
				_extra2.Location = _extra2Loc;
			}
			
			// Indices match the data: in data set 5, hotspot 4 and extra1 both sit at (636, 214).
			switch (DataSet)
			{
				case 5:
					if (_extra1 != null)
					{
						_extra1.ZIndex = _hotspots[4].ZIndex;
						_hotspots[4].Dispose();
						_hotspots[4] = _extra1;
					}
					break;
					
				case 6:
					if (_extra1 != null && _extra2 != null)
					{
						_extra1.ZIndex = _hotspots[1].ZIndex;
						_extra2.ZIndex = _hotspots[3].ZIndex;
						_hotspots[1].Dispose();
						_hotspots[3].Dispose();
						_hotspots[1] = _extra1;
						_hotspots[3] = _extra2;
					}
					break;

				case 15:
					if (_extra1 != null)
					{
						_extra1.ZIndex = _hotspots[2].ZIndex;
						_hotspots[2].Dispose();
						_hotspots[2] = _extra1;
					}
					break;
					
				case 20:
					if (_extra1 != null && _extra2 != null)
					{
						_extra1.ZIndex = _hotspots[2].ZIndex;
						_extra2.ZIndex = _hotspots[3].ZIndex;
						_hotspots[2].Dispose();
						_hotspots[3].Dispose();
						_hotspots[2] = _extra1;
						_hotspots[3] = _extra2;
					}
					break;
			}
		}

    /// <summary>
    /// Stops flashing on every icon, pressed or not.
    /// </summary>
    private void StopFlashingIcons()
		{
			foreach (Icon icon in _icons)
			{
				icon.Picture.StopFlashing();
			}
		}
    
    /// <summary>
    /// Fills _iconNames and _hotspotLocs for the current DataSet, each with five entries in
    /// matching order, and creates the overlay or extra graphics a scene needs.
    /// </summary>
    private void SetUpDataSet()
    {
      switch (DataSet)
      {
        #region DataSet 1
        case 1:
          _iconNames = new List<string> { "bird", "cat", "dog", "duck", "fish"};
          _hotspotLocs = new List<Point>
				  { new Point(240, 198), 
            new Point(585, 317), 
            new Point(372, 329), 
            new Point(178, 391), 
            new Point(432, 107)};
          break;
        #endregion
        #region DataSet 2
        case 2:
          _iconNames = new List<string> { "chicken", "cow", "horse", "pig", "sheep"};
          _hotspotLocs = new List<Point>
				  { new Point(175, 255), 
              new Point(431, 300), 
              new Point(605, 200), 
              new Point(311, 69), 
              new Point(194, 339)};
          break;
        #endregion
        #region DataSet 3
        case 3:
          // Overlay graphics are only positioned and layered; unlike extras, they never replace a
          // hotspot.
          _overlay = InitializeGraphic("extra1");
          _overlayLoc = new Point(184, 410);

          _iconNames = new List<string> { "bread", "butter", "eggs", "meat", "milk"};
          _hotspotLocs = new List<Point>
				  { new Point(350, 221), 
              new Point(164, 437), 
              new Point(299, 389), 
              new Point(486, 308), 
              new Point(678, 340)};
          break;
        #endregion
        #region DataSet 4
          
        case 4:
          _overlay = InitializeGraphic("extra1");
          _overlayLoc = new Point(184, 410);

          _iconNames = new List<string> { "apple", "grapes", "lemon", "orange", "peach" };
          _hotspotLocs = new List<Point>
				  { new Point(647, 301), 
              new Point(410, 239), 
              new Point(163, 373), 
              new Point(285, 336), 
              new Point(493, 371)};
          break;
        #endregion
        #region DataSet 5
        case 5:
          // Placed exactly on hotspot 4, which it replaces in PlaceExtraPieces.
          _extra1 = InitializeGraphic("extra1");
          _extra1Loc = new Point(636, 214);
          _extra1StartVisibility = false;

          _iconNames = new List<string> { "dad", "sister", "brother", "mom", "baby"};
          _hotspotLocs = new List<Point>
				  { new Point(179, 24), 
              new Point(337, 255), 
              new Point(440, 256), 
              new Point(581, 112), 
              new Point(636, 214)};
          break;
        #endregion
        #region DataSet 6
        case 6:
          // Both extras stand in for hotspots 1 and 3. PlaceHotspots later repositions them from
          // those hotspot locations, using fixed registration points.
          _extra1 = InitializeGraphic("extra1");
          _extra1Loc = new Point(525, 0);
          _extra1StartVisibility = false;

          _extra2 = InitializeGraphic("extra2");
          _extra2Loc = new Point(247, 100);
          _extra2StartVisibility = false;

          _overlay = InitializeGraphic("extra3");
          _overlayLoc = new Point(518, 0);

          _iconNames = new List<string> { "police", "bus driver", "doctor", "girl", "boy"};
          _hotspotLocs = new List<Point>
				  { new Point(158, 14), 
              new Point(520, 0), 
              new Point(314, 43), 
              new Point(247, 0), 
              new Point(392, 220)};
          break;
        #endregion
        #region DataSet 7
        case 7:
          _overlay = InitializeGraphic("extra2");
          _overlayLoc = ORIGIN;

          _iconNames = new List<string> { "bathroom", "bed", "door", "lamp", "window"};
          _hotspotLocs = new List<Point>
				  { new Point(673, 34), 
              new Point(327, 137), 
              new Point(120, 86),
              new Point(541, 24), 
              new Point(311, 42)};
          break;
        #endregion
        #region DataSet 8
        case 8:
          _iconNames = new List<string> { "table", "fridge", "oven", "sink", "chair"};
          _hotspotLocs = new List<Point>
				  { new Point(321, 247), 
              new Point(472, 77), 
              new Point(158, 197), 
              new Point(649, 152), 
              new Point(349, 135)};
          break;
        #endregion
        #region DataSet 9
        case 9:
          _overlay = InitializeGraphic("extra1");
          _overlayLoc = new Point(252, 37);

          _iconNames = new List<string> { "dress", "socks", "shoes", "pants", "shirt"};
          _hotspotLocs = new List<Point>
				  { new Point(229, 160), 
              new Point(618, 58), 
              new Point(453, 431), 
              new Point(499, 101), 
              new Point(336, 141)};
          break;
        #endregion
        #region DataSet 10
        case 10:
          _overlay = InitializeGraphic("extra1");
          _overlayLoc = new Point(252, 37);

          _iconNames = new List<string> { "coat", "hat", "pajamas", "shorts", "sweater"};
          _hotspotLocs = new List<Point>
				  { new Point(343, 137), 
              new Point(630, 288), 
              new Point(215, 158), 
              new Point(621, 48), 
              new Point(498, 108)};
          break;
        #endregion
        #region DataSet 11
        case 11:
          _iconNames = new List<string> { "ears", "eyes", "hair", "mouth", "nose"};
          // Special-case data set; its coordinates are fractional and its hotspots come from
          // Special graphics.
          _hotspotLocs = new List<Point>
				  { new Point(372.9, 123.8), 
              new Point(400, 97.5), 
              new Point(376.5, 12.5), 
              new Point(412.8, 158.2), 
              new Point(439, 135.7)};
          break;
        #endregion
        #region DataSet 12
        case 12:
          _iconNames = new List<string> { "arms", "feet", "hands", "head", "legs"};
          _hotspotLocs = new List<Point>
				  { new Point(302.5, 111.5), 
              new Point(421, 438), 
              new Point(313, 42), 
              new Point(382.7, 31), 
              new Point(342, 289)};
          break;
        #endregion
        #region DataSet 13
        case 13:
          _iconNames = new List<string> { "airplane", "bus", "car", "train", "truck"};
          _hotspotLocs = new List<Point>
				  { new Point(188, 421), 
              new Point(501, 271), 
              new Point(632, 439), 
              new Point(416, 425), 
              new Point(257, 267)};
          break;
        #endregion
        #region DataSet 14
        case 14:
          _iconNames = new List<string> { "bike", "boat", "helicopter", "motorcycle", "van"};
          _hotspotLocs = new List<Point>
				  { new Point(408, 427), 
              new Point(238, 272), 
              new Point(495, 271), 
              new Point(628, 407), 
              new Point(165, 427)};
          break;
        #endregion
        #region DataSet 15
        case 15:
          // Placed on hotspot 2, which it replaces.
          _extra1 = InitializeGraphic("extra1");
          _extra1Loc = new Point(415, 444);
          _extra1StartVisibility = false;

          _iconNames = new List<string> { "board", "computer", "desk", "shelves", "teacher"};
          _hotspotLocs = new List<Point>
				  { new Point(366, 93), 
              new Point(179, 190), 
              new Point(415, 444), 
              new Point(655, 134), 
              new Point(436, 134)};
          break;
        #endregion
        #region DataSet 16
        case 16:
          _iconNames = new List<string> { "book", "paper", "crayon", "pen", "pencil"};
          _hotspotLocs = new List<Point>
				  { new Point(167, 123), 
              new Point(374, 229), 
              new Point(435, 310), 
              new Point(431, 388), 
              new Point(391, 70)};
          break;
        #endregion
        #region DataSet 17
        case 17:
          _overlay = InitializeGraphic("extra1");
          _overlayLoc = new Point(231, 310);
          // The layer is set here and again in PlaceExtraPieces.
          _overlay.ZIndex = OVERLAY_ZINDEX;

          _iconNames = new List<string> { "ball", "bench", "swing", "trash can", "tree"};
          _hotspotLocs = new List<Point>
				  { new Point(383, 481), 
              new Point(187, 313), 
              new Point(374, 6), 
              new Point(570, 348), 
              new Point(731, 81)};
          break;
        #endregion
        #region DataSet 18
        case 18:
          _overlay = InitializeGraphic("extra1");
          _overlayLoc = new Point(201, 310);
          _overlay.ZIndex = OVERLAY_ZINDEX;

          _iconNames = new List<string> { "baseball", "fence", "grass", "slide", "soccerball"};
          _hotspotLocs = new List<Point>
				  { new Point(371, 504), 
              new Point(149, 309), 
              new Point(145, 448), 
              new Point(407, 45), 
              new Point(734, 277)};
          break;
        #endregion
        #region DataSet 19
        case 19:
          _iconNames = new List<string> { "bear", "elephant", "lion", "monkey", "zebra"};
          _hotspotLocs = new List<Point>
				  { new Point(256, 431), 
              new Point(159, 9), 
              new Point(559, 136), 
              new Point(655, 5), 
              new Point(417, 100)};
          break;
        #endregion
        #region DataSet 20
        case 20:
          // The two extras sit exactly on hotspots 2 and 3, which they replace.
          _extra1 = InitializeGraphic("extra1");
          _extra1Loc = new Point(160, 31);
          _extra1StartVisibility = false;

          _extra2 = InitializeGraphic("extra2");
          _extra2Loc = new Point(353, 302);
          _extra2StartVisibility = false;

          _iconNames = new List<string> { "bug", "butterfly", "lizard", "snake", "spider"};
          _hotspotLocs = new List<Point>
				  { new Point(498, 162), 
              new Point(561, 139), 
              new Point(160, 31), 
              new Point(353, 302), 
              new Point(452, 14)};
          break;
        #endregion
        #region DataSet 21
        case 21:
          _iconNames = new List<string> { "mountain", "river", "lake", "forest", "map"};
          _hotspotLocs = new List<Point>
				  { new Point(148, 10), 
              new Point(254, 262), 
              new Point(162, 415), 
              new Point(528, 106), 
              new Point(388, 260)};
          break;
        #endregion
        #region DataSet 22
        case 22:
          _iconNames = new List<string> { "rain", "snow", "cloud", "sun", "wind"};
          _hotspotLocs = new List<Point>
				  { new Point(216, 102), 
              new Point(666, 14), 
              new Point(157, 9), 
              new Point(311, 0), 
              new Point(495, 8)};
          break;
        #endregion
        #region DataSet 23
        case 23:
          _iconNames = new List<string> { "library", "post office", "hospital", "fire station", "restaurant"};
          _hotspotLocs = new List<Point>
				  { new Point(212, 33), 
              new Point(561, 30), 
              new Point(148, 82), 
              new Point(691, 215), 
              new Point(453, 220)};
          break;
        #endregion
        #region DataSet 24
        case 24:
          _iconNames = new List<string> { "fingers", "chin", "elbows", "eyebrow", "shoulders"};
          _hotspotLocs = new List<Point>
				  { new Point(603, 102), 
              new Point(458, 172), 
              new Point(219, 363), 
              new Point(455, 135), 
              new Point(204, 253)};
          break;
        #endregion
        #region DataSet 25
        case 25:
          _iconNames = new List<string> { "title", "illustrator", "author", "pages", "picture"};
          _hotspotLocs = new List<Point>
				  { new Point(670, 332), 
              new Point(148, 91), 
              new Point(497, 118), 
              new Point(512, 264), 
              new Point(270, 326)};
          break;
        #endregion
      }
    }

    /// <summary>
    /// After the base handling, replays Instruct15 as the instruction, which also starts the home
    /// alert flashing through AudioManager_AudioStarted.
    /// </summary>
    public override void OnPrinterButton()
    {
      base.OnPrinterButton();

        AudioManager.PlayInstruction(_aInstruct15);
    }

		#endregion
	}
}
