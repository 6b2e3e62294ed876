/*
 * Builds a draggable letter tile from a yellow note graphic, with a highlight frame, a white face
 * and a centred text created on it. Background points at the current face: SetWhiteBkgd switches
 * to white and sets Locked, and SetYellowBkgd switches back and clears it. ZIndex, IsEnabled,
 * Enable and Disable act on that current face, while Location always reads and moves the yellow
 * graphic. DashIndex and OnDash are set by DashSpot when a note is attached to or removed from a
 * slot.
 */
#region Using Directives

using QuaviTix;
using ValneRex;
using ValneRex.Sprites;

using IImage = ValneRex.Sprites.IGraphic;
#endregion

namespace SelvoVel.ReadyToSpell
{
    public class StickyNote
    {
        private const int TEXT_SIZE = 60;
        private const int STICKY_NOTE_ZINDEX    = 3;
        private const int STICKY_NOTE_HI_ZINDEX = 4;
        private const int LETTER_ZINDEX = 5;
        
        private readonly IGraphic _yellowSticky;
        private readonly IGraphic _whiteSticky;
        private readonly IGraphic _highlightSticky;
        private readonly IText    _letter;
        
        /// <summary>
        /// Follows Background, so after a face swap it reads and writes the white graphic's
        /// z-order.
        /// </summary>
        public int ZIndex
        {
            get
            {
                return Background.ZIndex;
            }
            set
            {
                Background.ZIndex = value;
            }
        }
        /// <summary>
        /// A value of -1 means the note is not on any dash.
        /// </summary>
        public int DashIndex    { get; set; }
        
        public int ID           { get; private set; }
        /// <summary>
        /// Captured once in the constructor and not changed afterwards.
        /// </summary>
        public Point OrigLocation { get; private set; }
        /// <summary>
        /// Always the yellow graphic, even while the white face is current; the other graphics are
        /// created with it as their second argument.
        /// </summary>
        public Point Location   
        {
            get 
            {
                return _yellowSticky.Location;
            }
            set 
            {
                _yellowSticky.Location = value;
            }
        }
        public IGraphic Background { get; private set; }
        public bool OnDash      { get; set; }
        public bool Locked      { get; private set; }
        public bool IsEnabled   { get{ return Background.IsEnabled; } }
        /// <summary>
        /// Setting the text re-centres the registration point on the new natural size, so a glyph
        /// measuring 40 by 60 gets (20, 30) and stays centred on its location.
        /// </summary>
        public string Letter    
        { 
            get 
            {
                return _letter.GetText();
            }
            set 
            {
                _letter.SetText(value);
                _letter.RegPoint = new Point(_letter.NaturalWidth / 2, _letter.NaturalHeight / 2 );
            }
        }
        
        /// <summary>
        /// Showing turns on the current face and the letter but not the highlight; hiding turns off
        /// the face, highlight and letter, but leaves a non-current face untouched.
        /// </summary>
        public bool Visible
        {
            set
            {
                if(value)
                {
                    Background.Visible = true;
                    _letter.Visible = true;
                }
                else
                {
                    Background.Visible = false;
                    _highlightSticky.Visible = false;
                    _letter.Visible = false;
                }
            }
        }
        
        public StickyNote(Activity activity, IGraphic background, Point location, int id)
        {
            double STICKY_WIDTH = 91;
            double STICKY_HEIGHT = 105;
            
            _yellowSticky = activity.InitializeGraphic("stickynote", background);
            _yellowSticky.RegPoint = new Point(STICKY_WIDTH / 2, STICKY_HEIGHT / 2);
            _yellowSticky.Location = location;
            _yellowSticky.ZIndex = STICKY_NOTE_ZINDEX;
            _yellowSticky.Dragging.IsEnabled = true;
            
            OrigLocation = location;
            _yellowSticky.Visible = false;
            
            // This is the yellow note's centre (45.5, 52.5); the child graphics are offset from
            // this point.
            Point dashSpotLocation = new Point(STICKY_WIDTH / 2, STICKY_HEIGHT / 2);
            double HIGHLIGHT_WIDTH = 106;
            double HIGHLIGHT_HEIGHT = 120;
            _highlightSticky = activity.InitializeGraphic("stickynote_hi", _yellowSticky);
            _highlightSticky.RegPoint = new Point(HIGHLIGHT_WIDTH / 2, HIGHLIGHT_HEIGHT / 2);
            // Offset to (41.5, 50.5) with a 106 by 120 centred registration point, so the larger
            // frame surrounds the note.
            _highlightSticky.Location = new Point(dashSpotLocation.X - 4, dashSpotLocation.Y - 2);
            _highlightSticky.ZIndex = STICKY_NOTE_HI_ZINDEX;
            _highlightSticky.Visible = false;
            _highlightSticky.SetDefaultBlinkAction();
            
            double FRAME_WIDTH = 83;
            double FRAME_HEIGHT = 95;
            _whiteSticky = activity.InitializeGraphic("stickynote_white", _yellowSticky);
            _whiteSticky.RegPoint = new Point(FRAME_WIDTH / 2, FRAME_HEIGHT / 2);
            _whiteSticky.Location = new Point(dashSpotLocation.X - 3, dashSpotLocation.Y - 3);
            _whiteSticky.ZIndex = STICKY_NOTE_HI_ZINDEX;         
            _whiteSticky.Visible = false;
            
            // Starts with a single space; the registration point is only recentred once Letter is
            // assigned.
            _letter = activity.Factory.TextFactory.Create(" ", _yellowSticky);
            _letter.FontSize = TEXT_SIZE;
            _letter.Location = new Point(STICKY_WIDTH / 2, STICKY_HEIGHT / 2);
            _letter.Location = dashSpotLocation;
            _letter.ZIndex = LETTER_ZINDEX;
            _letter.TextAlignment = TextAlignment.Center;
            _letter.Visible = false;
            
            ID = id;    
            Locked       = false;
            Background   = _yellowSticky;
            DashIndex    = -1;
            OnDash = false;
        }

        /// <summary>
        /// Does not show the white face itself; the Visible setter shows whichever graphic is
        /// Background.
        /// </summary>
        public void SetWhiteBkgd()
        {
            if(_whiteSticky != null)
            {
                Locked = true;
                Background = _whiteSticky;
                _yellowSticky.Visible = false;
            }
        }

        /// <summary>
        /// DashSpot.RemoveStickyNote calls this, so a note taken off a dash returns to the unlocked
        /// yellow face.
        /// </summary>
        public void SetYellowBkgd()
        {
            if(_yellowSticky != null)
            {
                Locked = false;
                Background = _yellowSticky;
                _whiteSticky.Visible = false;
            }
        }

        /// <summary>
        /// Acts on the current face only, so a face swapped out keeps its own enabled state.
        /// </summary>
        public void Enable()
        {
            Background.Enable();
        }

        public void Disable()
        {
            Background.Disable();
        }

        public void Highlight()
        {
            _highlightSticky.Visible = true;
        }

        public void Unhighlight()
        {
            _highlightSticky.Visible = false;
        }
        
        /// <summary>
        /// The highlight frame is shown first and hidden again once blinking stops.
        /// </summary>
        public void StartBlinking()
        {
            _highlightSticky.Visible = true;
            _highlightSticky.StartBlinking();
        }
        
        public void StopBlinking()
        {
            _highlightSticky.StopBlinking();
            _highlightSticky.Visible = false;
        }

        /// <summary>
        /// Goes through Letter, so the registration point is recomputed for the empty text.
        /// </summary>
        public void ClearLetter()
        {
            Letter = string.Empty;
        }
    }
}
