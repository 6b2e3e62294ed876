/*
 * Wraps an IText with a background graphic and a separate highlight graphic to form one word-maze
 * button. The text's press events are re-raised through the button's own events, and the start of
 * a press also stops any flashing and highlights the text. SetLocation sizes and centres the text
 * over the background and then hides the whole button, so Show must follow. Dispose releases all
 * three graphics and detaches the handlers that the constructor added.
 */
using System;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Sprites;
using ValneRex.Manager;

namespace SelvoVel.WordMaze
{
    public class WordButton
    {
        public IText Text { get; private set; }
        public bool IsCorrect;
        
        private readonly IGraphic _background;
        private readonly IGraphic _backgroundHighlight;
        private Point _home;

        private EventHandler<PressEventArgs> _pressBegan;
        private EventHandler<PressEventArgs> _pressEnded;
        private EventHandler<PressEventArgs> _pressed;

        public event EventHandler<PressEventArgs> PressBegan
        {
            add { _pressBegan += value; }
            remove { _pressBegan -= value; }
        }

        public event EventHandler<PressEventArgs> PressEnded
        {
            add { _pressEnded += value; }
            remove { _pressEnded -= value; }
        }

        public event EventHandler<PressEventArgs> Pressed
        {
            add { _pressed += value; }
            remove { _pressed -= value; }
        }

        public WordButton(IText text, IGraphic background, IGraphic backgroundHighlight)
        {
            _background = background;
            _backgroundHighlight = backgroundHighlight;
            Text = text;
            Text.PressBegan += TextOnPressBegan;
            Text.PressEnded += TextOnPressEnded;
            Text.Pressed += TextOnPressed;
            Text.SetHighlightColor(52, 210, 255);
        }

        void TextOnPressBegan(object sender, PressEventArgs e)
        {
            // The button, not the text, is passed as sender, so subscribers receive the
            // WordButton.
            _pressBegan.RaiseEvent(this, e);
            StopFlashing();
            HighlightText();
        }

        void TextOnPressEnded(object sender, PressEventArgs e)
        {
            _pressEnded.RaiseEvent(this, e);
        }

        void TextOnPressed(object sender, PressEventArgs e)
        {
            _pressed.RaiseEvent(this, e);
        }

        public void SetText(String text)
        {
            Text.SetText(text);
        }

        public void Disable(bool gray=true)
        {
            Text.Disable();
            if (gray) Gray();
        }

        public void Enable(bool ungray=true)
        {
            Text.Enable();
            if (ungray) Ungray();
        }

        public void Gray()
        {
            _background.Gray();
            Text.Gray();
        }

        public void Ungray()
        {
            _background.Ungray();
            Text.Ungray();
        }

        /// <summary>
        /// The highlight graphic only appears over an ungrayed background, while Unhighlight hides
        /// it unconditionally.
        /// </summary>
        public void Highlight()
        {
            if (!_background.IsGrayed)
                _backgroundHighlight.Visible = true;
        }

        public void HighlightText()
        {
            if (!Text.IsGrayed)
                Text.Highlight();
        }

        public void Unhighlight()
        {
            _backgroundHighlight.Visible = false;
            Text.Unhighlight();
        }

        public void UnhighlightText()
        {
            Text.Unhighlight();
        }

        public void StartFlashing()
        {
            _background.StartFlashing();
            Text.StartFlashing();
        }

        public void StopFlashing()
        {
            if (_background.IsFlashing)
                _background.StopFlashing();
            if (Text.IsFlashing)
                Text.StopFlashing();
        }

        public void Show()
        {
            _background.Visible = true;
            Text.Visible = true;
        }

        public void Hide()
        {
            _background.Visible = false;
            _backgroundHighlight.Visible = false;
            Text.Visible = false;
        }

        /// <summary>
        /// A call with no arguments binds to this parameterless overload rather than Enable(bool),
        /// so it changes only the text's enabled state and leaves graying alone; Disable() behaves
        /// likewise.
        /// </summary>
        public void Enable()
        {
            Text.Enable();
        }

        public void Disable()
        {
            Text.Disable();
        }

        public void HideCorrectText()
        {
            // Only the text of a correct button is hidden; its background stays visible.
            if(IsCorrect) Text.Visible = false;
        }

        public void SetLocation(Point point)
        {
            // The text's home sits 5 units above the background point, and SlideHome moves the
            // text back there after it has moved.
            _home = new Point(point.X, point.Y-5);
            _background.Location = point;
            Text.Location = _home;
            Text.Width = _background.Width;
            Text.Height = _background.Height;
            Text.TextAlignment = TextAlignment.Center;
            Text.VerticalContentAlignment = VerticalContentAlignment.Center;
            Text.PressEventRegionType = TextPressEventRegionType.FullRegion;
            Hide();
        }

        public void SetBackgroundLocation(Point point)
        {
            // Only the highlight graphic moves; the background and text keep the place given by
            // SetLocation.
            _backgroundHighlight.Location = point;
        }

        public void SlideHome()
        {
            Text.SlideTo(_home, 500);
        }

        public void SetDraggable(bool draggable)
        {
            Text.Dragging.IsEnabled = draggable;
        }

        public void Dispose()
        {
            Text.Dispose();
            _background.Dispose();
            _backgroundHighlight.Dispose();
            Text.PressBegan -= TextOnPressBegan;
            Text.PressEnded -= TextOnPressEnded;
            Text.Pressed -= TextOnPressed;
        }
    }
}
