/*
 * Composes a border rectangle, a background rectangle created from that border, and a controller's
 * text box into one multi-line input. Every geometry setter goes through PlaceTextBox, which fits
 * the background and the controller's screen area inside the border, inset by the thickness. The
 * _typed flag decides what the controller shows: the start text in the inactive colour, or typed
 * text in the active colour. User edits reach OnTextChanged through the controller's event, while
 * the Text and StartText setters push text out through ShowText.
 */
using System;
using QuaviTix;
using Uniject;
using ValneRex.Factory;
using ValneRex.Sprites;

namespace SelvoVel.Sprites
{
    /// <summary>
    /// A box the user types several lines into: a border rectangle, a background inside it, and
    /// the GUI text box of the controller over the background. Until something is typed it shows
    /// its start text in the inactive colour.
    /// </summary>
    public class TextArea : ITextArea, IVisibleComponent
    {
        private readonly ITextAreaController _controller;
        private readonly IRectangleSprite _border;
        private readonly IRectangleSprite _background;

        private int _borderThickness = 1;
        private string _startText = string.Empty;
        private bool _typed;
        private double _fontSize = 16;
        private Color _activeTextColor = new Color(0, 0, 0);
        private Color _inactiveTextColor = new Color(128, 128, 128);
        private Color _backgroundColor = new Color(255, 255, 255);
        private Color _borderColor = new Color(0, 0, 0);
        private bool _disposed;

        public TextArea(ITextAreaControllerFactory textAreaControllerFactory, IRectangleFactory rectangleFactory)
        {
            _controller = textAreaControllerFactory.Create();
            _border = rectangleFactory.Create();
            _background = rectangleFactory.Create(_border);
            _controller.TextChanged += OnTextChanged;

            _border.SetColor(_borderColor);
            _background.SetColor(_backgroundColor);
            // Assigned through the property rather than the field so the controller also receives
            // the rounded integer size.
            FontSize = _fontSize;
            // With _typed still false this shows the start text, empty at this point, in the
            // inactive colour. The constructor does not call PlaceTextBox, so the controller area
            // is only set once Location, Width, Height or BorderThickness is assigned.
            ShowText();
        }

        public Point Location
        {
            get { return _border.Location; }
            set
            {
                _border.Location = value;
                PlaceTextBox();
            }
        }

        public double Width
        {
            get { return _border.Width; }
            set
            {
                _border.Width = value;
                PlaceTextBox();
            }
        }

        public double Height
        {
            get { return _border.Height; }
            set
            {
                _border.Height = value;
                PlaceTextBox();
            }
        }

        public bool Visible
        {
            get { return _border.Visible; }
            set
            {
                _border.Visible = value;
                _controller.Visible = value;
            }
        }

        public int ZIndex
        {
            get { return _border.ZIndex; }
            set { _border.ZIndex = value; }
        }

        /// <summary>
        /// What was typed (empty while the start text shows).
        /// </summary>
        public string Text
        {
            // Returns empty while untyped, so the start text shown in the box is never read back
            // as input.
            get { return _typed ? _controller.Text : string.Empty; }
            set
            {
                // Null or empty clears the flag, so ShowText shows the start text again. For
                // example, Text = "" restores the start text in the inactive colour.
                _typed = !string.IsNullOrEmpty(value);
                ShowText(value);
            }
        }

        public string StartText
        {
            get { return _startText; }
            set
            {
                _startText = value ?? string.Empty;
                // Only an untyped box shows the new start text; typed content stays on screen.
                if (!_typed)
                {
                    ShowText();
                }
            }
        }

        /// <summary>
        /// Most characters the box takes.
        /// </summary>
        public int Capacity
        {
            get { return _controller.Capacity; }
            set { _controller.Capacity = value; }
        }

        public double FontSize
        {
            get { return _fontSize; }
            set
            {
                _fontSize = value;
                // The controller takes whole sizes. Math.Round rounds halves to even, so 16.5
                // gives 16 and 17.5 gives 18, while the getter still returns the stored double.
                _controller.FontSize = (int)Math.Round(value);
            }
        }

        public FontFamily FontFamily
        {
            get { return _controller.FontFamily; }
            set { _controller.FontFamily = value; }
        }

        public Color ActiveTextColor
        {
            get { return _activeTextColor; }
            set
            {
                _activeTextColor = value;
                ShowTextColor();
            }
        }

        public Color InactiveTextColor
        {
            get { return _inactiveTextColor; }
            set
            {
                _inactiveTextColor = value;
                ShowTextColor();
            }
        }

        public Color BackgroundColor
        {
            get { return _backgroundColor; }
            set
            {
                _backgroundColor = value;
                _background.SetColor(value);
            }
        }

        public Color BorderColor
        {
            get { return _borderColor; }
            set
            {
                _borderColor = value;
                _border.SetColor(value);
            }
        }

        public int BorderThickness
        {
            get { return _borderThickness; }
            set
            {
                _borderThickness = value;
                PlaceTextBox();
            }
        }

        public void Enable()
        {
            _controller.Enabled = true;
        }

        public void Disable()
        {
            _controller.Enabled = false;
        }

        /// <summary>
        /// The background and the text box sit inside the border.
        /// </summary>
        private void PlaceTextBox()
        {
            _background.Location = new Point(_borderThickness, _borderThickness);
            // Example: a 100 by 40 border with thickness 2 gives a background at (2,2) sized 96 by
            // 36. A thickness above half a side clamps that side to 0.
            _background.Width = Math.Max(0, Width - 2 * _borderThickness);
            _background.Height = Math.Max(0, Height - 2 * _borderThickness);
            // Uses the border's screen position plus the thickness, while the background's own
            // location is the bare thickness offset.
            _controller.Area = new Rect(_border.ScreenX + _borderThickness, _border.ScreenY + _borderThickness, _background.Width, _background.Height);
        }

        private void OnTextChanged(object sender, EventArgs e)
        {
            // Recomputed from the controller's text. Deleting everything turns the colour
            // inactive, but the start text is not written back until Text or StartText is set.
            _typed = !string.IsNullOrEmpty(_controller.Text);
            ShowTextColor();
        }

        private void ShowText(string text = null)
        {
            // The text argument is used only when _typed is set. Otherwise the start text is shown
            // whatever was passed.
            _controller.Text = _typed ? text : _startText;
            ShowTextColor();
        }

        private void ShowTextColor()
        {
            _controller.TextColor = _typed ? _activeTextColor : _inactiveTextColor;
        }

        public void Dispose()
        {
            // Guard makes repeated Dispose calls do nothing after the first.
            if (_disposed)
            {
                return;
            }

            _disposed = true;
            // The handler is detached before the controller is disposed, so disposal cannot call
            // back into OnTextChanged.
            _controller.TextChanged -= OnTextChanged;
            _controller.Dispose();
            _border.Dispose();
        }
    }
}
