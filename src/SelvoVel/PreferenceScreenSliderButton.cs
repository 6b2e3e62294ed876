using System;
using QuaviTix;
using ValneRex.Manager;
using ValneRex.Sprites;

namespace SelvoVel
{
    /// <summary>
    /// An on/off slider for a preference: the "enabled" or the "disabled" graphic shows on a
    /// background. A press on the shown graphic, while the slider is enabled, switches to the other
    /// graphic and raises DoneButtonPressed with the pressed graphic as sender.
    /// </summary>
    public class PreferenceScreenSliderButton : IDisposable
    {
        private readonly IRectangleSprite _background;
        private readonly IGraphic _enabled;
        private readonly IGraphic _disabled;
        private bool _isOn;
        private bool _inputEnabled;
        private bool _visible = true;

        public PreferenceScreenSliderButton(IRectangleSprite background, IGraphic enabled, IGraphic disabled, bool isOn)
        {
            _background = background;
            _enabled = enabled;
            _disabled = disabled;
            _isOn = isOn;

            _enabled.ChangeParentTo(_background);
            _disabled.ChangeParentTo(_background);
            _enabled.Location = Point.Origin;
            _disabled.Location = Point.Origin;
            _enabled.Pressed += GraphicPressed;
            _disabled.Pressed += GraphicPressed;
            ShowState();
        }

        public event EventHandler<PressEventArgs> DoneButtonPressed;

        public Point Location
        {
            get { return _background.Location; }
            set { _background.Location = value; }
        }

        public bool Visible
        {
            get { return _visible; }
            set
            {
                _visible = value;
                _background.Visible = value;
                ShowState();
            }
        }

        /// <summary>
        /// True when the point lies on the graphic now shown.
        /// </summary>
        public bool HitTest(Point point)
        {
            return Shown.HitTest(point);
        }

        /// <summary>
        /// True while the slider takes presses and its shown graphic can be pressed.
        /// </summary>
        public bool IsClickable
        {
            get { return _inputEnabled && Shown.IsClickable; }
        }

        private IGraphic Shown
        {
            get { return _isOn ? _enabled : _disabled; }
        }

        public void Enable()
        {
            _inputEnabled = true;
        }

        public void Disable()
        {
            _inputEnabled = false;
        }

        private void ShowState()
        {
            _enabled.Visible = _visible && _isOn;
            _disabled.Visible = _visible && !_isOn;
        }

        private void GraphicPressed(object sender, PressEventArgs e)
        {
            if (!_inputEnabled)
            {
                return;
            }

            _isOn = !_isOn;
            ShowState();

            var handler = DoneButtonPressed;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        public void Dispose()
        {
            _enabled.Pressed -= GraphicPressed;
            _disabled.Pressed -= GraphicPressed;
            _enabled.Dispose();
            _disabled.Dispose();
        }
    }
}
