using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTix;
using QuaviTix.Extensions;
using Uniject;
using Uniject.ActivityFramework;
using ValneRex.Manager;
using ValneRex.Sprites;

namespace SelvoVel.Sprites
{
    /// <summary>
    /// An on-screen keyboard: a background graphic with a labelled button for each letter (and
    /// the space bar when it has one). A key pressed raises KeyPressBegan and, released on it,
    /// KeyPressed, with the key's letter. Enabled and disabled with its keys. A key typed on the
    /// physical keyboard raises both too while the keyboard is enabled.
    /// </summary>
    public class KeyboardSprite : Sprite, IKeyboardSprite
    {
        private readonly IGraphic _background;
        private readonly Dictionary<KeyCode, IButtonSprite> _keys = new Dictionary<KeyCode, IButtonSprite>();
        private readonly IKeyboard _keyboard;

        public KeyboardSprite(IGraphic background, IImageController imageController, ISprite parentSprite, ILayoutManager layoutManager, TweenFactory tweenFactory, StateManager stateManager, IKeyboard keyboard)
            : base(background.MediaName, parentSprite, imageController, layoutManager, tweenFactory, stateManager)
        {
            imageController.InitializeEmpty();
            _background = background;
            _background.ChangeParentTo(this);
            _background.Location = _background.RegPoint;

            _keyboard = keyboard;
            _keyboard.InputChanged += KeyboardInputChanged;
            _keyboard.Enable();
            Disposed += (sender, e) => _keyboard.InputChanged -= KeyboardInputChanged;
        }

        public event EventHandler<InputArgs> KeyPressed;

        public event EventHandler<InputArgs> KeyPressBegan;

        public override SpriteType SpriteType
        {
            get { return SpriteType.Graphic; }
        }

        public override int NaturalWidth
        {
            get { return _background.NaturalWidth; }
        }

        public override int NaturalHeight
        {
            get { return _background.NaturalHeight; }
        }

        public override double Width
        {
            get { return _background.Width; }
            set { _background.Width = value; }
        }

        public override double Height
        {
            get { return _background.Height; }
            set { _background.Height = value; }
        }

        public override bool IsDownloaded
        {
            get { return _background.IsDownloaded && _keys.Values.All(key => key.IsDownloaded); }
        }

        /// <summary>
        /// Adds the key's button, a child of the keyboard.
        /// </summary>
        public void AddKey(KeyCode key, IButtonSprite button)
        {
            button.ChangeParentTo(this);
            button.ZIndex = 1;
            _keys[key] = button;

            // A key types its letter in lower case, as the words the activities compare it with.
            var args = new InputArgs(key == KeyCode.Space ? " " : key.ToString().ToLowerInvariant(), key);
            button.PressBegan += (sender, e) => KeyPressBegan.RaiseEvent(this, args);
            button.Pressed += (sender, e) => KeyPressed.RaiseEvent(this, args);
            if (IsEnabled)
            {
                button.Enable();
            }
        }

        public IButtonSprite GetKeyButton(KeyCode key)
        {
            IButtonSprite button;
            return _keys.TryGetValue(key, out button) ? button : null;
        }

        /// <summary>
        /// Sets the letter keys out in rows of keysPerRow from location, each keyWidth by
        /// keyHeight with the gaps between them; the space bar goes under the last row.
        /// </summary>
        public void LayoutKeys(Point location, double keyWidth, double keyHeight, double horizontalGap, double verticalGap, int keysPerRow)
        {
            var letters = _keys.Keys.Where(key => key != KeyCode.Space).OrderBy(key => key).ToList();
            var perRow = Math.Max(1, keysPerRow);
            for (int i = 0; i < letters.Count; i++)
            {
                var button = _keys[letters[i]];
                button.Resize(keyWidth, keyHeight);
                button.Location = new Point(location.X + (i % perRow) * (keyWidth + horizontalGap), location.Y + (i / perRow) * (keyHeight + verticalGap));
                foreach (var label in button.Children.OfType<IText>())
                {
                    label.Location = Point.Origin;
                    label.Width = keyWidth;
                    label.Height = keyHeight;
                    label.Center();
                }
            }

            IButtonSprite space;
            if (_keys.TryGetValue(KeyCode.Space, out space))
            {
                var rows = (letters.Count + perRow - 1) / perRow;
                space.Location = new Point(location.X + (Math.Min(perRow, letters.Count) * (keyWidth + horizontalGap) - space.Width) / 2, location.Y + rows * (keyHeight + verticalGap));
            }
        }

        public void Scale(double scale)
        {
            Resize(scale, true);
            foreach (var key in _keys.Values)
            {
                key.Location = key.Location.Scale(scale);
                key.Resize(scale, true);
            }
        }

        public override void Enable()
        {
            base.Enable();
            foreach (var key in _keys.Values)
            {
                key.Enable();
            }
        }

        public override void Disable()
        {
            base.Disable();
            DisableButtons();
        }

        public void DisableButtons()
        {
            foreach (var key in _keys.Values)
            {
                key.Disable();
            }
        }

        private void KeyboardInputChanged(object sender, InputArgs e)
        {
            if (IsEnabled)
            {
                KeyPressBegan.RaiseEvent(this, e);
                KeyPressed.RaiseEvent(this, e);
            }
        }
    }
}
