/*
 * Models one letter slot in a spelled word: an underscore graphic with a blinking highlight, a
 * drop rectangle, and at most one attached StickyNote. SetStickyNote snaps a note to the slot's
 * centre and tags it with the slot's index. RemoveStickyNote clears those tags, returns the note
 * to its yellow face and resets the word-family flag. Hit testing uses the sticky-sized rectangle
 * rather than the underscore, and Disable also disables an attached note.
 */
#region Using Directives
using System;
using System.Linq;
using System.Xml.Linq;

using QuaviTix;
using ValneRex;
using ValneRex.Sprites;

using IImage = ValneRex.Sprites.IGraphic;
#endregion

namespace SelvoVel.ReadyToSpell
{
    public class DashSpot
    {
        /// <summary>
        /// These match the sticky note's 91 by 105 size, so the drop rectangle and the centre point
        /// cover the area a placed note occupies.
        /// </summary>
        private const int RECT_WIDTH  = 91;
        private const int RECT_HEIGHT = 105;
        private const int DASH_HI_OFFSET = 3;
        private const int UNDERSCORE_ZINDEX    = 1;
        private const int UNDERSCORE_HI_ZINDEX = 2;
        
        private readonly IGraphic _dash;
        private readonly IGraphic _dashHi;

        /// <summary>
        /// Anchored at stickyLocation's top-left, not at the underscore; Contains tests against
        /// this area.
        /// </summary>
        private Rect _dashRect;
        private StickyNote _stickyNote;

        public int DashIndex      { get; private set; }
        public bool HasSticky     { get { return _stickyNote != null; } }

        public bool IsInWordFamily { get; set; }
        public Point Location      { get; private set; }
        public bool IsEnabled      { get; private set; }
        public string Letter
        {
            get
            {
                return HasSticky ? StickyNote.Letter : string.Empty;
            }
        }
        public StickyNote StickyNote
        {
            get
            {
                return _stickyNote;
            }
            private set
            {
                _stickyNote = value;
            }
        }

        /// <summary>
        /// Showing reveals only the underscore; the highlight appears only through Highlight or
        /// StartBlinking. Hiding clears both.
        /// </summary>
        public bool Visible
        {
            set
            {
                if(value)
                {
                    _dash.Visible = true;
                }
                else
                {
                    _dash.Visible = false;
                    _dashHi.Visible = false;
                }
            }
        }
        
        public DashSpot(Activity activity, IGraphic background, Point dashLocation, Point stickyLocation, int dashIndex)
        {
            _dashRect = new Rect(stickyLocation.X, stickyLocation.Y, RECT_WIDTH, RECT_HEIGHT);
            
            double FRAME_WIDTH = 87;
            double FRAME_HEIGHT = 8;
            double HIGHLIGHT_FRAME_WIDTH = 100;
            double HIGHLIGHT_FRAME_HEIGHT = 22;
            
            _dash = activity.InitializeGraphic("underscore", background);
            _dash.RegPoint = new Point(FRAME_WIDTH / 2, FRAME_HEIGHT / 2);
            _dash.Location = new Point(dashLocation.X, dashLocation.Y);
            _dash.ZIndex = UNDERSCORE_ZINDEX;
            _dash.Visible = false;
            
            // Created with the underscore as its second argument and placed at the underscore's
            // own centre offset (43.5, 4), so its 100 by 22 centred registration point sits over
            // the dash.
            _dashHi = activity.InitializeGraphic("underscore_hi", _dash);
            _dashHi.RegPoint = new Point(HIGHLIGHT_FRAME_WIDTH / 2, HIGHLIGHT_FRAME_HEIGHT / 2); 
            _dashHi.Location = new Point(FRAME_WIDTH / 2, FRAME_HEIGHT / 2);
            _dashHi.ZIndex = UNDERSCORE_HI_ZINDEX;
            _dashHi.Visible = false;
            _dashHi.SetDefaultBlinkAction();
            
            DashIndex        = dashIndex;
            IsInWordFamily   = false;
            
            // Uses integer halves of the rectangle: for stickyLocation (100, 200) this gives (145,
            // 252), where attached notes are placed.
            Location = new Point(stickyLocation.X + (RECT_WIDTH / 2), stickyLocation.Y + (RECT_HEIGHT / 2));
            IsEnabled = false;
            StickyNote = null;
        }

        /// <summary>
        /// Expects a non-null note, since its properties are set straight away; a note already held
        /// is replaced without being reset.
        /// </summary>
        public void SetStickyNote(StickyNote stickyNote)
        {
            StickyNote = stickyNote;
            StickyNote.Location = Location;
            StickyNote.OnDash = true;
            StickyNote.DashIndex = DashIndex;
        }
        
        /// <summary>
        /// Requires HasSticky, because with no note the local is null and the first call on it
        /// throws. DashIndex -1 marks the note as off every dash.
        /// </summary>
        public StickyNote RemoveStickyNote()
        {
            var stickyNote = StickyNote;
            stickyNote.SetYellowBkgd();
            stickyNote.OnDash = false;
            stickyNote.DashIndex = -1;
            StickyNote = null;
            IsInWordFamily = false;
            return stickyNote;
        }

        public void Highlight()
        {
            _dashHi.Visible = true;
        }
        
        public void Unhighlight()
        {
            _dashHi.Visible = false;
        }

        public void Enable()
        {
            IsEnabled = true;
        }
        
        public void Disable()
        {
            IsEnabled = false;
            // An attached note is disabled along with the slot, but Enable does not re-enable it.
            if(HasSticky) { StickyNote.Disable(); }
        }

        public bool Contains(Point location)
        {
            return _dashRect.Contains(location);
        }
        
        /// <summary>
        /// The highlight is shown before blinking starts and hidden after it stops, so the dash
        /// ends unhighlighted.
        /// </summary>
        public void StartBlinking()
        {
            _dashHi.Visible = true;
            _dashHi.StartBlinking();
        }
        
        public void StopBlinking()
        {
            _dashHi.StopBlinking();
            _dashHi.Visible = false;
        }
    }
}
