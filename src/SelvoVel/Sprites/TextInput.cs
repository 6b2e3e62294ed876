/*
 * Builds a single-line input from a rectangle and a text sprite, and takes its typing from the
 * keyboard controller's events. The constructor gives the controller the background as its press
 * area and the text as its display. It then subscribes to the controller's input and
 * on-screen-keyboard events, which Dispose later removes. Every change to the typed text, the
 * focus or a colour ends in ShowState, the one place the text and colours are drawn, so the
 * display always matches _input, _active and the four colours together. Focus is taken on press
 * through Activate, which first has the layout manager drop focus from all inputs.
 */
using System;
using QuaviTix;
using QuaviTix.Extensions;
using Uniject;
using ValneRex.Manager;
using ValneRex.Primitives;
using ValneRex.Sprites;

namespace SelvoVel.Sprites
{
    /// <summary>
    /// A one-line box the user types into: a background rectangle with a text on it. Pressed
    /// while enabled it takes the focus (which any other input loses) and the keyboard controller
    /// brings it the typing. Empty and without focus it shows its start text.
    /// </summary>
    public class TextInput : Sprite, ITextInput
    {
        private readonly IKeyboardController _keyboardController;
        private readonly IText _text;
        private readonly IRectangleSprite _background;

        /// <summary>
        /// The typed text, kept non-null: each writer turns null into an empty string or keeps the
        /// previous value.
        /// </summary>
        private string _input = string.Empty;
        private string _startText = string.Empty;
        private bool _active;
        /// <summary>
        /// Set by HighlightTextOnceOff; the next InputChanged from the controller clears it and
        /// removes the highlight.
        /// </summary>
        private bool _highlightOnceOff;
        /// <summary>
        /// Default look: white background both idle and focused, black typed text, grey start text;
        /// each colour setter redraws through ShowState.
        /// </summary>
        private Color _backgroundColor = new Color(255, 255, 255);
        private Color _activeColor = new Color(255, 255, 255);
        private Color _activeTextColor = new Color(0, 0, 0);
        private Color _inactiveTextColor = new Color(128, 128, 128);

        public TextInput(string mediaName, ISprite parentSprite, IKeyboardController keyboardController, TextFactory textFactory, RectangleFactory rectangleFactory, ILayoutManager layoutManager, TweenFactory tweenFactory, StateManager stateManager)
            : base(mediaName, parentSprite, keyboardController, layoutManager, tweenFactory, stateManager)
        {
            _keyboardController = keyboardController;

            _background = rectangleFactory.Create(this);
            _text = textFactory.Create(this);
            // The text starts 4 px in from the left; the Width setter makes it 8 px narrower than
            // the box, leaving a 4 px margin on each side.
            _text.Location = new Point(4, 0);

            _keyboardController.SetPressAreaController(_background.SpriteController);
            _keyboardController.SetTextController(_text.SpriteController);
            _keyboardController.InputChanged += KeyboardInputChanged;
            _keyboardController.InputComplete += KeyboardInputComplete;
            // NextInput goes to the same handler as InputComplete, so moving on to the next input
            // also commits the text and drops focus.
            _keyboardController.NextInput += KeyboardInputComplete;
            _keyboardController.OnScreenKeyboardShown += KeyboardShown;
            _keyboardController.OnScreenKeyboardHidden += KeyboardHidden;

            Pressed += OnPressed;
            // Draws the idle state at once: the start text (still empty here) in the inactive
            // colour on the background colour.
            ShowState();
        }

        public event EventHandler InputChanged;

        public event EventHandler InputComplete;

        public event EventHandler OnKeyboardScreenShown;

        public event EventHandler OnKeyboardScreenHidden;

        public override SpriteType SpriteType
        {
            get { return SpriteType.TextInput; }
        }

        public override int NaturalWidth
        {
            // The natural size is simply the current size, since the box has no intrinsic size of
            // its own.
            get { return (int)Width; }
        }

        public override int NaturalHeight
        {
            get { return (int)Height; }
        }

        public override double Width
        {
            get { return base.Width; }
            set
            {
                base.Width = value;
                _background.Width = value;
                // The text gets the width minus both margins, but never less than 1. For example,
                // a width of 200 gives 192, and a width of 6 gives max(1, -2) = 1.
                _text.Width = Math.Max(1, value - 8);
            }
        }

        public override double Height
        {
            get { return base.Height; }
            set
            {
                base.Height = value;
                _background.Height = value;
                _text.Height = value;
                // The text fills the full height and is centred vertically within it, so it sits
                // in the middle of the box at any height.
                _text.VerticalContentAlignment = VerticalContentAlignment.Center;
            }
        }

        /// <summary>
        /// What was typed.
        /// </summary>
        public string Text
        {
            get { return _input; }
        }

        /// <summary>
        /// Shown, in the inactive colour, while nothing is typed and the input has no focus.
        /// </summary>
        public string StartText
        {
            get { return _startText; }
            set
            {
                _startText = value ?? string.Empty;
                ShowState();
            }
        }

        public KeyboardType Mode { get; set; }

        public int TabOrder { get; set; }

        public double FontSize
        {
            get { return _text.FontSize; }
            set { _text.FontSize = value; }
        }

        public Color BackgroundColor
        {
            get { return _backgroundColor; }
            set
            {
                _backgroundColor = value;
                ShowState();
            }
        }

        /// <summary>
        /// Background colour while the input has the focus.
        /// </summary>
        public Color ActiveColor
        {
            get { return _activeColor; }
            set
            {
                _activeColor = value;
                ShowState();
            }
        }

        public Color ActiveTextColor
        {
            get { return _activeTextColor; }
            set
            {
                _activeTextColor = value;
                ShowState();
            }
        }

        public Color InactiveTextColor
        {
            get { return _inactiveTextColor; }
            set
            {
                _inactiveTextColor = value;
                ShowState();
            }
        }

        /// <summary>
        /// Replaces the typed text and resets the controller with it, so later typing continues
        /// from this value. Pass false to update without notifying InputChanged listeners.
        /// </summary>
        public void SetText(string text, bool raiseInputChanged = true)
        {
            _input = text ?? string.Empty;
            _keyboardController.Reset(_input);
            ShowState();

            if (raiseInputChanged)
            {
                InputChanged.RaiseEvent(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Highlights the text until the next key typed.
        /// </summary>
        public void HighlightTextOnceOff()
        {
            _highlightOnceOff = true;
            _text.HighlightAllText();
        }

        /// <summary>
        /// Same as Deactivate.
        /// </summary>
        public void RemoveFocus()
        {
            Deactivate();
        }

        /// <summary>
        /// Gives the focus up: the keyboard stops typing here.
        /// </summary>
        public void Deactivate()
        {
            // Already unfocused: the controller is not told again and nothing is redrawn.
            if (!_active)
            {
                return;
            }

            _active = false;
            _keyboardController.SetFocus(false);
            ShowState();
        }

        private void Activate()
        {
            if (_active)
            {
                return;
            }

            // Other inputs are deactivated before this one is marked active, so at most one input
            // holds the focus.
            LayoutManager.DeactivateAllTextInputs();
            _active = true;
            // The controller is prepared with the keyboard mode and the current text before it
            // gets focus, so editing resumes from what is already there.
            _keyboardController.PrepareForKeyboardInput(Mode, _input);
            _keyboardController.SetFocus(true);
            ShowState();
        }

        public override void Enable()
        {
            base.Enable();
            _keyboardController.Enable();
        }

        public override void Disable()
        {
            // Focus is dropped before the sprite and the controller are disabled, so the input
            // never stays active while disabled.
            Deactivate();
            base.Disable();
            _keyboardController.Disable();
        }

        private void OnPressed(object sender, PressEventArgs e)
        {
            Activate();
        }

        private void KeyboardInputChanged(object sender, InputArgs e)
        {
            if (e != null)
            {
                // Null args keep the previous text, while a null InputText clears it to empty.
                _input = e.InputText ?? string.Empty;
            }

            if (_highlightOnceOff)
            {
                _highlightOnceOff = false;
                _text.UnHighlightAllText();
            }

            ShowState();
            InputChanged.RaiseEvent(this, EventArgs.Empty);
        }

        private void KeyboardInputComplete(object sender, InputArgs e)
        {
            if (e != null)
            {
                // Unlike KeyboardInputChanged, a null InputText here keeps the current text
                // instead of clearing it.
                _input = e.InputText ?? _input;
            }

            // Focus is dropped before InputComplete is raised, so listeners already see the input
            // as inactive.
            Deactivate();
            InputComplete.RaiseEvent(this, EventArgs.Empty);
        }

        private void KeyboardShown(object sender, EventArgs e)
        {
            OnKeyboardScreenShown.RaiseEvent(this, EventArgs.Empty);
        }

        private void KeyboardHidden(object sender, EventArgs e)
        {
            OnKeyboardScreenHidden.RaiseEvent(this, EventArgs.Empty);
        }

        private void ShowState()
        {
            // Empty and unfocused shows the start text in the inactive colour. Once pressed, an
            // empty box shows empty text on the active colour. Typed text always shows in the
            // active text colour, even after focus is lost.
            var showStart = _input.Length == 0 && !_active;
            _text.SetText(showStart ? _startText : _input);
            _text.SetColor(showStart ? _inactiveTextColor : _activeTextColor);
            _background.SetColor(_active ? _activeColor : _backgroundColor);
        }

        protected override void Dispose(bool disposing)
        {
            // The controller's events are unhooked only once and only on explicit disposal, so the
            // controller stops calling into a disposed input.
            if (!IsDisposed && disposing)
            {
                _keyboardController.InputChanged -= KeyboardInputChanged;
                _keyboardController.InputComplete -= KeyboardInputComplete;
                _keyboardController.NextInput -= KeyboardInputComplete;
                _keyboardController.OnScreenKeyboardShown -= KeyboardShown;
                _keyboardController.OnScreenKeyboardHidden -= KeyboardHidden;
            }
            base.Dispose(disposing);
        }
    }
}
