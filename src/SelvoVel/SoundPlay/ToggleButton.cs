/*
 * Combines two button sprites into one on/off control. Only one sprite is shown and enabled at a
 * time, at the stored layer; the other sits at z-index -1 and is disabled. Pressing the shown
 * sprite swaps to the other one and then raises the toggle's own Pressed event with the toggle as
 * sender. Location, disabling and flashing apply to both sprites, while enabling and highlighting
 * apply only to the shown one.
 */
using System;
using QuaviTix;
using QuaviTix.Effects;
using QuaviTix.Extensions;
using ValneRex.Manager;
using ValneRex.Sprites;

namespace SelvoVel.SoundPlay
{
    public class ToggleButton : IHighlightable
    {
        private readonly IButtonSprite _inactiveButton;
        private readonly IButtonSprite _activeButton;
        private IButtonSprite _currentlyShowingButton;
        public IButtonSprite CurrentlyShowingButton
        {
            get
            {
                return _currentlyShowingButton;
            }
        }

        /// <summary>
        /// Remembers the layer last set through ZIndex, so each swap can put the newly shown sprite
        /// there; it is 0 until ZIndex is set.
        /// </summary>
        private int _zindex;

        public int Index { get; set; }

        public ToggleButton(IButtonSprite inactiveButton, IButtonSprite activeButton)
        {
            _inactiveButton = inactiveButton;

            // Hack
            _inactiveButton.Pressed += (sender, args) =>
            {
                ShowActiveButton();
                FirePressed(this, args);
            };

            _activeButton = activeButton;

            // Hack
            _activeButton.Pressed += (sender, args) =>
                                     {
                                         ShowInactiveButton();
                                         FirePressed(this, args);
                                     };

            // The toggle starts in the inactive state, which also sets _currentlyShowingButton so
            // the other members never find it unset.
            ShowInactiveButton();
        }

        public int ZIndex
        {
            get
            {
                return _currentlyShowingButton.ZIndex;
            }

            set
            {
                // Only the shown sprite takes the value now; the hidden one stays at -1 until a
                // swap moves it to _zindex.
                _currentlyShowingButton.ZIndex = value;
                _zindex = value;
            }
        }

        public Point Location
        {
            get
            {
                // Both sprites are always set to the same location, so reading one of them is
                // enough.
                return _inactiveButton.Location;
            }

            set
            {
                _inactiveButton.Location = value;
                _activeButton.Location = value;
            }
        }

        public void Enable()
        {
            // The hidden sprite stays disabled, so only the shown one can take presses.
            _currentlyShowingButton.Enable();
        }

        public void Disable()
        {
            _inactiveButton.Disable();
            _activeButton.Disable();
        }

        public void ShowActiveButton()
        {
            _inactiveButton.ZIndex = -1;
            _inactiveButton.Disable();

            _activeButton.ZIndex = _zindex;
            _activeButton.Enable();

            _currentlyShowingButton = _activeButton;
        }

        public void ShowInactiveButton()
        {
            _inactiveButton.ZIndex = _zindex;
            _inactiveButton.Enable();

            _activeButton.ZIndex = -1;
            _activeButton.Disable();

            _currentlyShowingButton = _inactiveButton;
        }

        #region Pressed

        private EventHandler<PressEventArgs> _pressed;
        public event EventHandler<PressEventArgs> Pressed
        {
            add { this._pressed += value; }
            remove { this._pressed -= value; }
        }

        public void FirePressed(object sender, PressEventArgs e)
        {
            this._pressed.RaiseEvent(sender, e);
        }

        #endregion

        #region IHighlightable Members

        public IEffect HighlightEffect { get; set; }

        public bool IsHighlighted { get; set; }

        public bool IsFlashing { get; set; }

        public void _Highlight()
        {
            // Acts on whichever sprite is shown at call time; a later swap does not carry the
            // highlight over.
            CurrentlyShowingButton.Highlight();
        }

        public void _Unhighlight()
        {
            CurrentlyShowingButton.Unhighlight();
        }

        public void AddToFlashManager()
        {
            // Both sprites flash, so flashing continues across a swap.
            _activeButton.StartFlashing();
            _inactiveButton.StartFlashing();
        }

        public void RemoveFromFlashManager()
        {
            _activeButton.StopFlashing();
            _inactiveButton.StopFlashing();
        }

        #endregion
    }
}
