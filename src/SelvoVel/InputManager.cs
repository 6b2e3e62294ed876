using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTix;
using QuaviTix.Extensions;
using SelvoVel.Sprites;
using Uniject;
using ValneRex.Manager;
using ValneRex.Primitives;
using ValneRex.Sprites;
using ValneRex.Static;

namespace SelvoVel
{
    /// <summary>
    /// Brings the presses of the input controller to the sprites. A press goes to the topmost
    /// sprite under it that takes presses (enabled and shown, or a text or highlight overlay of a
    /// sprite that takes them, which brings that sprite the press too), and on to the ones below
    /// while the one above passes its events through; those sprites then get the moves and the
    /// end of that press, and the end raises Pressed on a sprite it ends over. Sprites get
    /// presses only while user input is enabled (a press held while it is off begins on them once
    /// it is on); the manager's own events are raised for every press, with the sprites under the
    /// point.
    /// </summary>
    public class InputManager : IInputManager
    {
        /// <summary>
        /// Two presses this close in time and place are a double tap.
        /// </summary>
        private const float DoubleTapSeconds = 0.3f;
        private const double DoubleTapDistance = 20;

        private readonly IInputController _inputController;
        private readonly ILayoutManager _layoutManager;
        private readonly ITime _time;
        private List<ISprite> _pressedSprites = new List<ISprite>();
        private bool _pressWaitsForInput;
        private Point _lastPressPoint;
        private float _lastPressTime = float.MinValue;

        public InputManager(IInputController inputController, ILayoutManager layoutManager, ITime time)
        {
            _inputController = inputController;
            _layoutManager = layoutManager;
            _time = time;

            _inputController.InputBegan += OnInputBegan;
            _inputController.InputPressMoved += OnInputPressMoved;
            _inputController.InputEnded += OnInputEnded;
            _inputController.InputMoved += OnInputMoved;
        }

        public event EventHandler<PressEventArgs> PressBegan;

        public event EventHandler<PressEventArgs> PressMoved;

        public event EventHandler<PressEventArgs> DoubleTapped;

        public event EventHandler<PressEventArgs> PressEnded;

        public event EventHandler<PressEventArgs> InputMoved;

        /// <summary>
        /// Where the input last was, in stage coordinates.
        /// </summary>
        public Point InputPoint { get; private set; }

        public bool IsSpriteUnderInput(ISprite sprite)
        {
            return sprite != null && !sprite.IsDisposed && sprite.HitTest(InputPoint);
        }

        /// <summary>
        /// Forgets the press under way: its sprites get no more of it.
        /// </summary>
        public void ResetInput()
        {
            _pressedSprites = new List<ISprite>();
            _pressWaitsForInput = false;
        }

        private void OnInputBegan(object sender, InputControllerEventArgs e)
        {
            // A press begun again while sprites hold this one (the automation let go and pressed
            // within one frame: Test_MultiDecoder as it starts a drag) stays theirs; one that no
            // sprite took (Test_FluentReader's click before the envelope shows) begins anew.
            if (_pressedSprites.Count > 0)
            {
                return;
            }
            var point = e.Position;
            InputPoint = point;

            var spritesUnderPoint = SpritesUnder(point);
            PressBegan.RaiseEvent(this, CreateArgs(point, spritesUnderPoint));

            var now = _time.RealtimeSinceStartup;
            if (now - _lastPressTime <= DoubleTapSeconds && point.DistanceFrom(_lastPressPoint) <= DoubleTapDistance)
            {
                DoubleTapped.RaiseEvent(this, CreateArgs(point, spritesUnderPoint));
            }
            _lastPressTime = now;
            _lastPressPoint = point;

            _pressedSprites = new List<ISprite>();
            _pressWaitsForInput = true;
            if (UserInput.IsEnabled)
            {
                BeginPress(point, spritesUnderPoint);
            }
        }

        /// <summary>
        /// The press begins on the sprites that take it under the point.
        /// </summary>
        private void BeginPress(Point point, SpritesUnderPoint spritesUnderPoint)
        {
            _pressWaitsForInput = false;
            _pressedSprites = Targets(spritesUnderPoint.AllSprites);
            foreach (var sprite in _pressedSprites)
            {
                var args = CreateArgs(point, spritesUnderPoint);
                var concrete = sprite as Sprite;
                if (concrete != null)
                {
                    concrete.OnPressBegan(args);
                }
                else
                {
                    sprite.FirePressBegan(sprite, args);
                }
            }
        }

        private void OnInputPressMoved(object sender, InputControllerEventArgs e)
        {
            var point = e.Position;
            InputPoint = point;

            var spritesUnderPoint = SpritesUnder(point);
            PressMoved.RaiseEvent(this, CreateArgs(point, spritesUnderPoint));
            InputMoved.RaiseEvent(this, CreateArgs(point, spritesUnderPoint));

            foreach (var sprite in _pressedSprites.ToList())
            {
                var concrete = sprite as Sprite;
                if (concrete != null && !concrete.IsDisposed)
                {
                    concrete.OnPressMoved(CreateArgs(point, spritesUnderPoint));
                }
            }

            // A press held while user input was off begins where it is once input is on (the
            // automation's input reports a held button as pressed down every frame):
            // Test_WordMaze presses its word during the prompt and drags it once the prompt is
            // over.
            if (_pressWaitsForInput && UserInput.IsEnabled)
            {
                BeginPress(point, spritesUnderPoint);
            }
        }

        private void OnInputEnded(object sender, InputControllerEventArgs e)
        {
            var point = e.Position;
            InputPoint = point;

            var spritesUnderPoint = SpritesUnder(point);
            if (_pressWaitsForInput && UserInput.IsEnabled)
            {
                BeginPress(point, spritesUnderPoint);
            }
            _pressWaitsForInput = false;
            var pressedSprites = _pressedSprites;
            _pressedSprites = new List<ISprite>();

            foreach (var sprite in pressedSprites)
            {
                if (sprite.IsDisposed)
                {
                    continue;
                }

                var args = CreateArgs(point, spritesUnderPoint);
                var concrete = sprite as Sprite;
                if (concrete != null)
                {
                    concrete.OnPressEnded(args);
                }
                else
                {
                    sprite.FirePressEnded(sprite, args);
                    if (sprite.HitTest(point) && sprite.IsClickable)
                    {
                        sprite.FirePressed(sprite, args);
                    }
                }
            }

            PressEnded.RaiseEvent(this, CreateArgs(point, spritesUnderPoint));
        }

        private void OnInputMoved(object sender, InputControllerEventArgs e)
        {
            InputPoint = e.Position;
            InputMoved.RaiseEvent(this, CreateArgs(e.Position, SpritesUnder(e.Position)));
        }

        /// <summary>
        /// The sprites that take presses under the point, topmost first.
        /// </summary>
        private SpritesUnderPoint SpritesUnder(Point point)
        {
            var sprites = new List<ISprite>();
            var all = _layoutManager.Sprites;
            for (int i = all.Count - 1; i >= 0; i--)
            {
                var sprite = all[i];
                if (sprite.IsClickable && sprite.HitTest(point))
                {
                    sprites.Add(sprite);
                }
            }
            return new SpritesUnderPoint(sprites.ToArray());
        }

        /// <summary>
        /// The topmost sprite, and those below it for as long as each one above passes its events
        /// through; a text or overlay that takes a sprite's presses brings that sprite with it.
        /// </summary>
        private static List<ISprite> Targets(ISprite[] spritesUnderPoint)
        {
            var targets = new List<ISprite>();
            foreach (var sprite in spritesUnderPoint)
            {
                if (!targets.Contains(sprite))
                {
                    targets.Add(sprite);
                }
                var part = sprite as Sprite;
                if (part != null && part.TakesPressesForParent && !targets.Contains(part.PressOwner))
                {
                    targets.Add(part.PressOwner);
                }
                if (!sprite.PassthroughEvents)
                {
                    break;
                }
            }
            return targets;
        }

        private static PressEventArgs CreateArgs(Point point, SpritesUnderPoint spritesUnderPoint)
        {
            return new PressEventArgs { Point = point, SpritesUnderPoint = spritesUnderPoint };
        }

        public void Dispose()
        {
            _inputController.InputBegan -= OnInputBegan;
            _inputController.InputPressMoved -= OnInputPressMoved;
            _inputController.InputEnded -= OnInputEnded;
            _inputController.InputMoved -= OnInputMoved;
            _pressedSprites = new List<ISprite>();
        }
    }
}
