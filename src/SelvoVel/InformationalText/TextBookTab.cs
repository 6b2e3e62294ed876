/*
 * Shows one of two tab graphics, a normal one and a flipped one, at a time. Setting Side moves
 * both to a position chosen by tab type, sets highlight registration points and toggles
 * visibility; the constructor does this once, leaving _tab shown. Highlight, gray, enable and
 * press feedback go to whichever graphic is visible, and presses on either graphic are forwarded
 * through Pressed.
 */
using System;
using ValneRex.Sprites;
using ValneRex.Manager;
using QuaviTix;
using QuaviTix.Effects;

namespace SelvoVel.InformationalText
{
    public class TextBookTab : IHighlightable, IGrayable, IDisposable
    {
        private readonly IGraphic _tab = null;
        private readonly IGraphic _tabFlipped = null;
        private readonly TextBookTabType Type;

        //Demarks the side of the book this is on, doesn't do much until set
        private Side _side = Side.Right;
        /// <summary>
        /// X positions by index: 0 is the left ToC tab, 1 the right edge used by every type, 2 the
        /// left glossary tab.
        /// </summary>
        private readonly double[] LEFT_RIGHT_X = { -3, 777, -7 };
        /// <summary>
        /// Y positions for the ToC, glossary and index tabs, in that order.
        /// </summary>
        private readonly double[] TAB_Y = { 12, 270, 400 };
        public Side Side
        {
            get
            {
                return _side;
            }
            // Each assignment toggles both graphics' visibility, even when the value is unchanged.
            // Example: GlossTab with Side.Left uses index 2, placing both at (-7, 270); Side.Right
            // gives (777, 270). IndexTab stays at x 777.
            set
            {
                _side = value;
                switch (Type)
                {
                    case TextBookTabType.ToCTab:
                        _tabFlipped.Location = _tab.Location = new Point(LEFT_RIGHT_X[(int)_side], TAB_Y[0]);
                        break;
                    case TextBookTabType.GlossTab:
                        _tabFlipped.Location = _tab.Location = new Point(LEFT_RIGHT_X[(int)_side == 0 ? 2 : 1], TAB_Y[1]);
                        break;
                    case TextBookTabType.IndexTab:
                        _tabFlipped.Location = _tab.Location = new Point(LEFT_RIGHT_X[1], TAB_Y[2]);
                        break;
                }

                SetRegPoint();
                SwapVisibility();
            }
        }

        public IGraphic VisibleTab
        {
            get
            {
                // Every highlight, gray and enable call targets this graphic, so the hidden one
                // keeps its earlier state.
                return _tab.Visible ? _tab : _tabFlipped;
            }
        }



        private EventHandler<PressEventArgs> _pressed;

        public event EventHandler<PressEventArgs> Pressed
        {
            add { _pressed += value; }
            remove { _pressed -= value; }
        }

        public TextBookTab(IGraphic tab, TextBookTabType type, IGraphic tabFlipped = null)
        {
            _tab = tab;
            // Forwards the press with the graphic, not this tab, as sender.
            _tab.Pressed += (s, e) => _pressed(s, e);
            // Hidden now because the Side assignment below toggles visibility, leaving _tab shown
            // and the flipped graphic hidden.
            _tab.Visible = false;
            _tabFlipped = tabFlipped;

            if (tabFlipped != null)
            {
                _tabFlipped.Pressed += (s, e) => _pressed(s, e);
                _tabFlipped.Visible = true;
            }

            EnablePressEvents();

            // Type must be set first, since the Side setter chooses positions and registration
            // points by it.
            Type = type;
            Side = Side.Right;
        }

        /// <summary>
        /// While pressed, the visible tab loses its highlight; release restores it.
        /// </summary>
        private void Tab_PressBegan(object sender, PressEventArgs e)
        {
            VisibleTab.Unhighlight();
        }

        private void Tab_PressEnded(object sender, PressEventArgs e)
        {
            VisibleTab.Highlight();
        }


        /// <summary>
        /// The constructor already calls this; calling it again subscribes the handlers twice, so
        /// each then runs twice per press.
        /// </summary>
        public void EnablePressEvents()
        {
            _tab.PressBegan += Tab_PressBegan;
            _tab.PressEnded += Tab_PressEnded;

            if (_tabFlipped != null)
            {
                _tabFlipped.PressBegan += Tab_PressBegan;
                _tabFlipped.PressEnded += Tab_PressEnded;
            }
        }

        public void DisablePressEvents()
        {
            _tab.PressBegan -= Tab_PressBegan;
            _tab.PressEnded -= Tab_PressEnded;

            if (_tabFlipped != null)
            {
                _tabFlipped.PressBegan -= Tab_PressBegan;
                _tabFlipped.PressEnded -= Tab_PressEnded;
            }
        }

        public void Enable()
        {
            VisibleTab.Enable();
        }
        
        public void Disable()
        {
            VisibleTab.Disable();
        }

        private void SwapVisibility()
        {
            _tabFlipped.Visible = !_tabFlipped.Visible;
            _tab.Visible = !_tab.Visible;
        }

        private void SetRegPoint()
        {
            // Does nothing unless both graphics have highlight sprites; GlossTab and IndexTab set
            // only the unflipped sprite's point.
            if (_tab.HighlightSprite == null || _tabFlipped.HighlightSprite == null)
                return;

            switch (Type)
            {
                case TextBookTabType.ToCTab:
                    _tab.HighlightSprite.RegPoint = new Point(25, 25);
                    _tabFlipped.HighlightSprite.RegPoint = new Point(9, 17);
                    break;
                case TextBookTabType.GlossTab:
                    _tab.HighlightSprite.RegPoint = new Point(13, 8);
                    break;
                case TextBookTabType.IndexTab:
                    _tab.HighlightSprite.RegPoint = new Point(12, 12);
                    break;
            }
        }

        #region IHighlightable Interface Members

        public IEffect HighlightEffect { get; set; }
        public bool IsHighlighted
        {
            // Reads the explicit interface property, which only code holding IHighlightable can
            // set.
            get { return ((IHighlightable)this).IsHighlighted; }
        }
        bool IHighlightable.IsHighlighted { get; set; }
        public bool IsFlashing
        {
            get { return ((IHighlightable)this).IsFlashing; }
        }
        bool IHighlightable.IsFlashing { get; set; }
        void IHighlightable._Highlight()
        {
            VisibleTab.Highlight();
        }

        void IHighlightable._Unhighlight()
        {
            VisibleTab.Unhighlight();
        }

        public void AddToFlashManager()
        {
            // Adding this tab to flash management throws NotSupportedException.
            throw new NotSupportedException();
        }

        public void RemoveFromFlashManager()
        {
            throw new NotSupportedException();
        }

        #endregion
        


        #region IGrayable Interface Members

        public IEffect GrayEffect { get; set; }
        public bool IsGrayed
        {
            get { return ((IGrayable)this).IsGrayed; }
        }
        bool IGrayable.IsGrayed { get; set; }

        void ValneRex.Sprites.IGrayable._Gray()
        {
            VisibleTab.Gray();
        }

        void ValneRex.Sprites.IGrayable._Ungray()
        {
            VisibleTab.Ungray();
        }

        #endregion



        #region IDisposable Members

        public void Dispose()
        {
            // Disposes both graphics given to the constructor, so the tab owns them.
            _tab.Dispose();
            _tabFlipped.Dispose();
        }

        #endregion
    }
}
