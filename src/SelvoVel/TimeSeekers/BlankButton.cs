using System;
using QuaviTix;
using ValneRex.Manager;
using ValneRex.Factory;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.TimeSeekers
{
    /// <summary>
    /// A word button the learner drags onto a sentence's blank: the button graphic (its highlight
    /// shown while it flashes, its dim graphic while it is grayed), the word's text on it and the
    /// audio that says the word. Let go, the button goes back to where it was placed.
    /// </summary>
    public class BlankButton : IDisposable
    {
        private readonly IGraphic _button;
        private readonly IText _text;
        private readonly IAudio _iconAudio;
        private readonly string _word;
        private Point _location;

        public BlankButton(IGraphic button, IGraphic highlight, IGraphic dim, IAudio iconAudio, IText text, IRectangleFactory rectangleFactory)
        {
            _button = button;
            _button.HighlightSprite = highlight;
            _button.GraySprite = dim;
            _iconAudio = iconAudio;
            _text = text;
            _word = text.GetText();
        }

        public event EventHandler<PressEventArgs> PressBegan;

        public event EventHandler<PressEventArgs> PressEnded;

        public IGraphic Button
        {
            get { return _button; }
        }

        public IText Text
        {
            get { return _text; }
        }

        public IAudio IconAudio
        {
            get { return _iconAudio; }
        }

        public string Word
        {
            get { return _word; }
        }

        /// <summary>
        /// Where the button stands; it comes back here when it is let go.
        /// </summary>
        public Point Location
        {
            get { return _location; }
            set
            {
                _location = value;
                _button.Location = value;
            }
        }

        public bool Visible
        {
            get { return _button.Visible; }
            set
            {
                _button.Visible = value;
                _text.Visible = value;
            }
        }

        /// <summary>
        /// Puts the word on the button, centred, and lets the button be dragged.
        /// </summary>
        public void Initialize()
        {
            _text.ChangeParentTo(_button);
            _text.Location = new Point((_button.Width - _text.NaturalWidth) / 2, (_button.Height - _text.NaturalHeight) / 2);
            _button.Dragging.IsEnabled = true;
            _button.PressBegan += ButtonOnPressBegan;
            _button.PressEnded += ButtonOnPressEnded;
        }

        public void Enable()
        {
            _button.Enable(true);
        }

        public void Disable()
        {
            _button.Disable(true);
        }

        public void HideText()
        {
            _text.Visible = false;
        }

        /// <summary>
        /// Sends the button back to where it was placed.
        /// </summary>
        public void Reset()
        {
            _button.Location = _location;
        }

        public void StartFlashing()
        {
            _button.StartFlashing();
        }

        public void StopFlashing()
        {
            _button.StopFlashing();
        }

        public void Dispose()
        {
            _button.PressBegan -= ButtonOnPressBegan;
            _button.PressEnded -= ButtonOnPressEnded;
            _text.Dispose();
            _button.Dispose();
        }

        private void ButtonOnPressBegan(object sender, PressEventArgs e)
        {
            if (PressBegan != null)
            {
                PressBegan(this, e);
            }
        }

        private void ButtonOnPressEnded(object sender, PressEventArgs e)
        {
            if (PressEnded != null)
            {
                PressEnded(this, e);
            }
            Reset();
        }
    }
}
