/*
 * Wraps a button sprite so a mazel can be used wherever an ISprite is expected. The ISprite
 * members all pass straight to the button, while the mazel adds its shadow, audio, start location
 * and pressed flag. The constructor links the two both ways by storing the mazel in the button's
 * Vars, because event handlers receive the button as sender. Animate starts a repeating timer
 * whose ticks bob the button along a sine curve. While Twirl has set a particle system, the ticks
 * also turn the button. StopTwirl and Dispose undo this.
 */
using System;
using System.Collections.Generic;
using QuaviTix;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Primitives;
using ValneRex.Sprites;

namespace SelvoVel.MegaMazels
{
    /// <summary>
    /// A mazel: a draggable button with its shadow, the audio it says and the place it starts
    /// from. As a sprite it is its button (events come from the button, which holds the mazel in
    /// its Vars under "mazel"). On the shelf it bobs in place (Animate) and can twirl inside a
    /// particle system.
    /// </summary>
    public class Mazel : ISprite, IHighlightable
    {
        /// <summary>
        /// Milliseconds between two bobbing steps, the steps of one bob and its height in pixels.
        /// </summary>
        private const int BobIntervalMs = 50;
        /// <summary>
        /// One bob takes 40 steps of 50 ms, so 2000 ms, and moves the button up to 6 pixels either
        /// side of where it started.
        /// </summary>
        private const int BobSteps = 40;
        private const double BobHeight = 6;

        /// <summary>
        /// Degrees a twirling mazel turns per bobbing step.
        /// </summary>
        private const double TwirlStepDegrees = 18;

        private readonly IButtonSprite _button;
        /// <summary>
        /// Made on the first Animate and reused by later calls; set back to null by Dispose.
        /// </summary>
        private IActivityTimer _animationTimer;
        /// <summary>
        /// The particle system from Twirl; while it is non-null, each tick also rotates the button.
        /// </summary>
        private IParticleSystem _twirl;
        /// <summary>
        /// Current step of the bob cycle, within 0 to BobSteps − 1 after each tick.
        /// </summary>
        private double _bobPhase;
        /// <summary>
        /// The offset already applied to the button's Y. Each tick moves the button only by the
        /// change, so the Y it had before bobbing stays the middle of the motion.
        /// </summary>
        private double _bobOffset;

        public Mazel(IButtonSprite button, IGraphic shadow, IAudio audio, Point startLocation)
        {
            _button = button;
            // Vars is created when missing so the "mazel" entry can always be written; an existing
            // dictionary keeps its other entries.
            if (_button.Vars == null)
            {
                _button.Vars = new Dictionary<string, object>();
            }
            // Handlers get the button as sender, since the events are the button's, and read the
            // mazel back from this entry.
            _button.Vars["mazel"] = this;
            Shadow = shadow;
            if (Shadow != null)
            {
                // Reparented to the button so it follows every move and drag, and given ZIndex -1
                // so it sorts before children with a higher ZIndex.
                Shadow.ChangeParentTo(_button);
                Shadow.ZIndex = -1;
            }
            // Audio is only stored here; nothing in this class plays it.
            Audio = audio;
            StartLocation = startLocation;
        }

        public IButtonSprite ButtonSprite
        {
            get { return _button; }
        }

        public IGraphic ButtonNormal
        {
            get { return _button.ButtonNormal; }
        }

        public IGraphic Shadow { get; private set; }

        public IAudio Audio { get; private set; }

        /// <summary>
        /// Stored as given; nothing in this class moves the mazel back to it.
        /// </summary>
        public Point StartLocation { get; private set; }

        /// <summary>
        /// Set once the mazel was pressed (heard or dragged).
        /// </summary>
        public bool WasPressed { get; set; }

        /// <summary>
        /// Both calls go to the button. Enable on the mazel only calls the button's Enable.
        /// </summary>
        public void DisableAndGray()
        {
            _button.Disable();
            _button.Gray();
        }

        /// <summary>
        /// Starts the mazel bobbing up and down where it is, each mazel at its own random phase.
        /// </summary>
        public void Animate(IActivityTimerFactory timerFactory, IRandomFactory randomFactory)
        {
            // Each call draws a new random phase. The first tick then moves the button from its
            // stored offset to that phase's point on the curve. Example: phase 9 with offset 0
            // becomes 10, sin(10/40·2π) = 1, so Y grows by 6.
            _bobPhase = randomFactory.Next(BobSteps);
            if (_animationTimer == null)
            {
                // The timer is created only once, so calling Animate again restarts the same timer
                // and never adds a second one.
                _animationTimer = timerFactory.Create(BobIntervalMs, OnAnimationTimer, true);
            }
            _animationTimer.Start();
        }

        /// <summary>
        /// Plays the particle system around the mazel and turns it while the system plays.
        /// </summary>
        public void Twirl(IParticleSystem particleSystem)
        {
            // Rotation happens in the bob tick, so the mazel turns only while Animate's timer
            // runs; Twirl itself only starts the particles.
            _twirl = particleSystem;
            _twirl.Play();
        }

        public void StopTwirl()
        {
            // Does nothing when not twirling. Otherwise the particles stop and the button returns
            // to rotation 0 from wherever the turn had reached.
            if (_twirl != null)
            {
                _twirl.Stop();
                _twirl = null;
                _button.Rotation = 0;
            }
        }

        #region ISprite, as the button

        /// <summary>
        /// Every member in this region forwards to the button, so position, size and state are the
        /// button's; the shadow follows as its child.
        /// </summary>
        public double X { get { return _button.X; } set { _button.X = value; } }
        public double Y { get { return _button.Y; } set { _button.Y = value; } }
        public double Width { get { return _button.Width; } set { _button.Width = value; } }
        public double Height { get { return _button.Height; } set { _button.Height = value; } }
        public int NaturalWidth { get { return _button.NaturalWidth; } }
        public int NaturalHeight { get { return _button.NaturalHeight; } }
        public bool ElementVisible { get { return _button.ElementVisible; } set { _button.ElementVisible = value; } }
        public double Opacity { get { return _button.Opacity; } set { _button.Opacity = value; } }
        public double Rotation { get { return _button.Rotation; } set { _button.Rotation = value; } }
        public Point RegPoint { get { return _button.RegPoint; } set { _button.RegPoint = value; } }
        public Rect ScreenRect { get { return _button.ScreenRect; } }
        public Point ScreenLocation { get { return _button.ScreenLocation; } }
        public double ScreenX { get { return _button.ScreenX; } }
        public double ScreenY { get { return _button.ScreenY; } }
        public string MediaName { get { return _button.MediaName; } }
        public ISprite ParentSprite { get { return _button.ParentSprite; } }
        public IList<ISprite> Children { get { return _button.Children; } }
        /// <summary>
        /// Setting Vars replaces the button's dictionary. A new dictionary without the "mazel"
        /// entry drops the back-link the constructor wrote.
        /// </summary>
        public Dictionary<string, object> Vars { get { return _button.Vars; } set { _button.Vars = value; } }
        public bool IsEnabled { get { return _button.IsEnabled; } }
        public bool IsClickable { get { return _button.IsClickable; } }
        public bool IsDisposed { get { return _button.IsDisposed; } }
        public bool PassthroughEvents { get { return _button.PassthroughEvents; } set { _button.PassthroughEvents = value; } }
        public bool IsFlippedHorizontally { get { return _button.IsFlippedHorizontally; } }
        public bool IsJiggable { get { return _button.IsJiggable; } set { _button.IsJiggable = value; } }
        public IDragging Dragging { get { return _button.Dragging; } }
        public ISpriteController SpriteController { get { return _button.SpriteController; } }
        public SpriteType SpriteType { get { return _button.SpriteType; } }

        /// <summary>
        /// Subscribing through the mazel subscribes on the button, so handlers see the button, not
        /// the mazel, as sender.
        /// </summary>
        public event EventHandler<PressEventArgs> Pressed { add { _button.Pressed += value; } remove { _button.Pressed -= value; } }
        public event EventHandler<PressEventArgs> PressBegan { add { _button.PressBegan += value; } remove { _button.PressBegan -= value; } }
        public event EventHandler<PressEventArgs> PressEnded { add { _button.PressEnded += value; } remove { _button.PressEnded -= value; } }
        public event EventHandler<PressEventArgs> PressMoved { add { _button.PressMoved += value; } remove { _button.PressMoved -= value; } }
        public event EventHandler<ScrollWheelEventArgs> ScrollWheelMoved { add { _button.ScrollWheelMoved += value; } remove { _button.ScrollWheelMoved -= value; } }
        public event EventHandler MoveCompleted { add { _button.MoveCompleted += value; } remove { _button.MoveCompleted -= value; } }
        public event EventHandler FadeCompleted { add { _button.FadeCompleted += value; } remove { _button.FadeCompleted -= value; } }
        public event EventHandler Disposed { add { _button.Disposed += value; } remove { _button.Disposed -= value; } }

        public void Enable()
        {
            _button.Enable();
        }

        public void Disable()
        {
            _button.Disable();
        }

        public bool HitTest(Point point)
        {
            return _button.HitTest(point);
        }

        public bool IsCollidingWith(ISprite sprite)
        {
            return _button.IsCollidingWith(sprite);
        }

        public bool IsCollidingWith(Rect rect)
        {
            return _button.IsCollidingWith(rect);
        }

        public void AddChild(ISprite child)
        {
            _button.AddChild(child);
        }

        public void RemoveChild(ISprite child)
        {
            _button.RemoveChild(child);
        }

        public void ChangeParentTo(ISprite parentSprite = null, bool forceImmediateSpriteReorder = false)
        {
            _button.ChangeParentTo(parentSprite, forceImmediateSpriteReorder);
        }

        public void CenterRegPoint(bool xCentered = true, bool yCentered = true, bool keepLocation = false)
        {
            _button.CenterRegPoint(xCentered, yCentered, keepLocation);
        }

        public void Resize(double width, double height, bool sizeKeepingAspectRatio = false, bool placeInCenter = false, bool resizeChildren = true)
        {
            _button.Resize(width, height, sizeKeepingAspectRatio, placeInCenter, resizeChildren);
        }

        public void Resize(double scaleFactor, bool resizeChildren = true)
        {
            _button.Resize(scaleFactor, resizeChildren);
        }

        public void SetColor(Color color)
        {
            _button.SetColor(color);
        }

        public Color GetColor()
        {
            return _button.GetColor();
        }

        public void Rotate(double degrees, bool relative = true, Axis axis = Axis.Z)
        {
            _button.Rotate(degrees, relative, axis);
        }

        public void FlipHorizontally()
        {
            _button.FlipHorizontally();
        }

        public void SetLayer(int layer)
        {
            _button.SetLayer(layer);
        }

        public void StopMovement()
        {
            _button.StopMovement();
        }

        public void StopFading()
        {
            _button.StopFading();
        }

        public void StopAllTweens()
        {
            _button.StopAllTweens();
        }

        public void FirePressed(object sender, PressEventArgs e)
        {
            _button.FirePressed(sender, e);
        }

        public void FirePressBegan(object sender, PressEventArgs e)
        {
            _button.FirePressBegan(sender, e);
        }

        public void FirePressEnded(object sender, PressEventArgs e)
        {
            _button.FirePressEnded(sender, e);
        }

        public WaitEvent MoveTo(Point point, float duration = 1000, EaseType easeType = EaseType.Linear, int offsetInMs = 0)
        {
            return _button.MoveTo(point, duration, easeType, offsetInMs);
        }

        public WaitEvent SlideTo(Point point, float duration = 1000, int easingTime = 0)
        {
            return _button.SlideTo(point, duration, easingTime);
        }

        public WaitEvent ArcTo(Point point, Point midPoint, float duration, int delayMs = 0)
        {
            return _button.ArcTo(point, midPoint, duration, delayMs);
        }

        public WaitEvent BounceTo(Point point, float duration)
        {
            return _button.BounceTo(point, duration);
        }

        public WaitEvent AccelerateTo(Point point, float duration, int delayMs = 0)
        {
            return _button.AccelerateTo(point, duration, delayMs);
        }

        public WaitEvent FadeIn(float duration = 1000, int delayMs = 0)
        {
            return _button.FadeIn(duration, delayMs);
        }

        public WaitEvent FadeOut(float duration = 1000, int delayMs = 0)
        {
            return _button.FadeOut(duration, delayMs);
        }

        public WaitEvent FadeTo(float milliseconds, float opacity, int delayMs = 0)
        {
            return _button.FadeTo(milliseconds, opacity, delayMs);
        }

        public WaitEvent ResizeTo(double width, double height, float milliseconds, EaseType easeType = EaseType.Linear, int offsetInMs = 0, bool resizeChildren = false)
        {
            return _button.ResizeTo(width, height, milliseconds, easeType, offsetInMs, resizeChildren);
        }

        public WaitEvent ResizeTo(double scale, float milliseconds, EaseType easeType = EaseType.Linear, int offsetInMs = 0, bool resizeSprite = false)
        {
            return _button.ResizeTo(scale, milliseconds, easeType, offsetInMs, resizeSprite);
        }

        public WaitEvent ResizeToAroundCenter(double width, double height, float milliseconds, EaseType easeType = EaseType.Linear, int delayMs = 0)
        {
            return _button.ResizeToAroundCenter(width, height, milliseconds, easeType, delayMs);
        }

        public WaitEvent RotateToAroundPoint(int rotation, float milliseconds, Point point, EaseType easeType = EaseType.Linear, int delayMs = 0, Axis axis = Axis.Z)
        {
            return _button.RotateToAroundPoint(rotation, milliseconds, point, easeType, delayMs, axis);
        }

        public void AddFrame(Rect rectangle, Color color, float thickness)
        {
            _button.AddFrame(rectangle, color, thickness);
        }

        public Point Location { get { return _button.Location; } set { _button.Location = value; } }
        public bool Visible { get { return _button.Visible; } set { _button.Visible = value; } }
        public int ZIndex { get { return _button.ZIndex; } set { _button.ZIndex = value; } }
        public bool IsDownloaded { get { return _button.IsDownloaded; } }
        public bool IsHighlighted { get { return _button.IsHighlighted; } set { _button.IsHighlighted = value; } }
        public bool IsFlashing { get { return _button.IsFlashing; } set { _button.IsFlashing = value; } }
        public QuaviTix.Effects.IEffect HighlightEffect { get { return _button.HighlightEffect; } set { _button.HighlightEffect = value; } }

        /// <summary>
        /// The returned wait covers only the button's media; the shadow and the audio are not part
        /// of it.
        /// </summary>
        public DownloadWaitEvent Download()
        {
            return _button.Download();
        }

        public void _Highlight()
        {
            _button._Highlight();
        }

        public void _Unhighlight()
        {
            _button._Unhighlight();
        }

        public void AddToFlashManager()
        {
            _button.AddToFlashManager();
        }

        public void RemoveFromFlashManager()
        {
            _button.RemoveFromFlashManager();
        }

        #endregion

        public void Dispose()
        {
            // The timer is disposed first so no tick runs on a disposed button. StopTwirl then
            // stops the particles and resets rotation before the button is disposed.
            if (_animationTimer != null)
            {
                _animationTimer.Dispose();
                _animationTimer = null;
            }
            StopTwirl();
            _button.Dispose();
        }

        private void OnAnimationTimer(object sender, ActivityTimerEventArgs e)
        {
            // Covers a button disposed directly rather than through this Dispose; the timer is
            // stopped here, not disposed.
            if (_button.IsDisposed)
            {
                _animationTimer.Stop();
                return;
            }
            _bobPhase = (_bobPhase + 1) % BobSteps;
            // Example: phase 19 becomes 20, and sin(20/40·2π) = 0, so offset is 0. The stored
            // offset was 6·sin(19/40·2π), about 0.94, so Y changes by about −0.94. Over 40 ticks
            // the changes add up to zero.
            var offset = Math.Sin(_bobPhase / BobSteps * 2 * Math.PI) * BobHeight;
            _button.Y += offset - _bobOffset;
            _bobOffset = offset;
            if (_twirl != null)
            {
                // At 18 degrees per 50 ms tick the button makes a full turn every 20 ticks, one
                // second; the modulo keeps Rotation below 360.
                _button.Rotation = (_button.Rotation + TwirlStepDegrees) % 360;
            }
        }
    }
}
