using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Primitives;
using ValneRex.Sprites;

namespace SelvoVel.Sprites
{
    /// <summary>
    /// Base of every sprite. Location is where the registration point sits, relative to the
    /// parent's top-left corner (or the stage's, 800 by 600 from the top left); ZIndex is relative
    /// to the parent's as well. The sprite keeps its state itself and hands place, parent and
    /// visibility to its controller; the layout manager keeps it in z-order and the input manager
    /// brings it the presses, only while it is enabled and shown.
    /// </summary>
    public abstract class Sprite : ISprite
    {
        /// <summary>
        /// A release further than this from where the press began is a drag, not a press.
        /// </summary>
        private const double DragDistanceThatCancelsPress = 10;

        private readonly ILayoutManager _layoutManager;
        private readonly List<ISprite> _children = new List<ISprite>();

        private Point _location;
        private Point _regPoint;
        private double _width;
        private double _height;
        private int _zIndex;
        private bool _visible = true;
        private bool _elementVisible = true;
        private double _opacity = 1;
        private Point _pressStart;
        private Point _dragPoint;
        private bool _pressInside;

        private List<PausableTween> _moveTweens = new List<PausableTween>();
        private List<PausableTween> _fadeTweens = new List<PausableTween>();
        private List<PausableTween> _resizeTweens = new List<PausableTween>();
        private List<PausableTween> _rotateTweens = new List<PausableTween>();

        /// <summary>
        /// The sprite's colour; alpha follows Opacity where the subclass applies it.
        /// </summary>
        protected Color _color = new Color(255, 255, 255);

        protected Sprite(string mediaName, ISprite parentSprite, ISpriteController spriteController, ILayoutManager layoutManager, TweenFactory tweenFactory, StateManager stateManager)
        {
            MediaName = mediaName;
            SpriteController = spriteController;
            _layoutManager = layoutManager;
            TweenFactory = tweenFactory;
            StateManager = stateManager;
            Vars = new Dictionary<string, object>();
            Dragging = new Dragging();

            SpriteController.Name = "Sprite_" + GetType().Name + "_" + mediaName;
            SpriteController.MoveCompleted += (sender, e) => MoveCompleted.RaiseEvent(this, EventArgs.Empty);
            SpriteController.FadeCompleted += (sender, e) => FadeCompleted.RaiseEvent(this, EventArgs.Empty);

            if (parentSprite != null)
            {
                parentSprite.AddChild(this);
            }

            _layoutManager.AddSprite(this);
            UpdateTransform();
        }

        protected TweenFactory TweenFactory { get; private set; }

        protected StateManager StateManager { get; private set; }

        protected ILayoutManager LayoutManager
        {
            get { return _layoutManager; }
        }

        public ILogger Logger
        {
            get { return SpriteController.Logger; }
        }

        public ISpriteController SpriteController { get; private set; }

        public string MediaName { get; protected set; }

        public abstract SpriteType SpriteType { get; }

        public abstract int NaturalWidth { get; }

        public abstract int NaturalHeight { get; }

        public Dictionary<string, object> Vars { get; set; }

        public IDragging Dragging { get; private set; }

        #region Place and size

        public virtual Point Location
        {
            get { return _location; }
            set
            {
                _location = value;
                UpdateTransform();
                if (HiddenUntilPlaced)
                {
                    HiddenUntilPlaced = false;
                    Visible = true;
                }
            }
        }

        /// <summary>
        /// Set on a sprite created hidden until it is placed: the first Location given shows it.
        /// </summary>
        public bool HiddenUntilPlaced { get; set; }

        public double X
        {
            get { return Location.X; }
            set { Location = new Point(value, Location.Y); }
        }

        public double Y
        {
            get { return Location.Y; }
            set { Location = new Point(Location.X, value); }
        }

        public virtual double Width
        {
            get { return _width; }
            set { _width = value; }
        }

        public virtual double Height
        {
            get { return _height; }
            set { _height = value; }
        }

        public Point RegPoint
        {
            get { return _regPoint; }
            set
            {
                _regPoint = value;
                UpdateTransform();
            }
        }

        public virtual int ZIndex
        {
            get { return _zIndex; }
            set
            {
                _zIndex = value;
                UpdateTransform();
                _layoutManager.ForceUpdateSpriteZOrder();
            }
        }

        /// <summary>
        /// The z-index on the stage: the parents' added to this one's.
        /// </summary>
        public int GlobalZIndex
        {
            get
            {
                var parent = ParentSprite as Sprite;
                return (parent != null ? parent.GlobalZIndex : 0) + ZIndex;
            }
        }

        /// <summary>
        /// Number of parents above this sprite; children are drawn over parents of the same
        /// z-index.
        /// </summary>
        public int Depth
        {
            get
            {
                var parent = ParentSprite as Sprite;
                return parent != null ? parent.Depth + 1 : 0;
            }
        }

        public double Rotation { get; set; }

        public bool IsFlippedHorizontally { get; private set; }

        /// <summary>
        /// Top-left corner on the stage.
        /// </summary>
        public double ScreenX
        {
            get { return ParentOrigin.X + Location.X - RegPoint.X; }
        }

        public double ScreenY
        {
            get { return ParentOrigin.Y + Location.Y - RegPoint.Y; }
        }

        /// <summary>
        /// Location on the stage.
        /// </summary>
        public Point ScreenLocation
        {
            get { return ParentOrigin + Location; }
        }

        public Rect ScreenRect
        {
            get { return new Rect(ScreenX, ScreenY, Width, Height); }
        }

        /// <summary>
        /// How far down the stage the parents put this sprite's location.
        /// </summary>
        public double OffsetFromParentsY
        {
            get { return ParentOrigin.Y; }
        }

        private Point ParentOrigin
        {
            get { return ParentSprite != null ? new Point(ParentSprite.ScreenX, ParentSprite.ScreenY) : Point.Origin; }
        }

        /// <summary>
        /// Moves the registration point to the middle; keeping the location moves Location with
        /// it, so the sprite stays where it is on the stage.
        /// </summary>
        public virtual void CenterRegPoint(bool xCentered = true, bool yCentered = true, bool keepLocation = false)
        {
            var oldRegPoint = RegPoint;
            RegPoint = new Point(xCentered ? Width / 2 : RegPoint.X, yCentered ? Height / 2 : RegPoint.Y);

            if (keepLocation)
            {
                Location = Location + (RegPoint - oldRegPoint);
            }
        }

        /// <summary>
        /// Keeping the aspect ratio fits the sprite inside width by height; placing in the centre
        /// keeps its middle where it was. Children are resized and moved by the same factors.
        /// </summary>
        public virtual void Resize(double width, double height, bool sizeKeepingAspectRatio = false, bool placeInCenter = false, bool resizeChildren = true)
        {
            var oldWidth = Width;
            var oldHeight = Height;

            if (sizeKeepingAspectRatio && oldWidth > 0 && oldHeight > 0)
            {
                var scale = Math.Min(width / oldWidth, height / oldHeight);
                width = oldWidth * scale;
                height = oldHeight * scale;
            }

            Width = width;
            Height = height;

            if (placeInCenter)
            {
                Location = new Point(Location.X + (oldWidth - width) / 2, Location.Y + (oldHeight - height) / 2);
            }

            if (resizeChildren && oldWidth > 0 && oldHeight > 0)
            {
                var scaleX = width / oldWidth;
                var scaleY = height / oldHeight;
                foreach (var child in _children.ToList())
                {
                    child.Location = child.Location.ScaleX(scaleX).ScaleY(scaleY);
                    child.Resize(child.Width * scaleX, child.Height * scaleY, false, false, true);
                }
            }
        }

        /// <summary>
        /// Scales the sprite to scaleFactor times its natural size (1 is full size); a sprite
        /// without a natural size scales the size it has.
        /// </summary>
        public void Resize(double scaleFactor, bool resizeChildren = true)
        {
            var width = NaturalWidth > 0 ? NaturalWidth : Width;
            var height = NaturalHeight > 0 ? NaturalHeight : Height;
            Resize(width * scaleFactor, height * scaleFactor, false, false, resizeChildren);
        }

        public void Rotate(double degrees, bool relative = true, Axis axis = Axis.Z)
        {
            Rotation = relative ? Rotation + degrees : degrees;
        }

        public void FlipHorizontally()
        {
            IsFlippedHorizontally = !IsFlippedHorizontally;
            SpriteController.FlipHorizontally();
        }

        public void SetLayer(int layer)
        {
            SpriteController.SetLayer(layer);
            foreach (var child in _children)
            {
                child.SetLayer(layer);
            }
        }

        /// <summary>
        /// Hands the sprite's place to its controller: the registration point's offset taken off,
        /// relative to the parent, with the z-index as depth.
        /// </summary>
        protected void UpdateTransform()
        {
            var z = -(float)ZIndex;
            SpriteController.SetLocalPosition(Translator.LocationToNative(Location, RegPoint, z, ParentSprite));
        }

        #endregion

        #region Look

        public bool Visible
        {
            get { return _visible; }
            set
            {
                _visible = value;
                UpdateVisibility();
            }
        }

        /// <summary>
        /// The sprite's own visibility, apart from Visible, for overlays that come and go with a
        /// state (highlight, gray); it is shown only when both are true.
        /// </summary>
        public bool ElementVisible
        {
            get { return _elementVisible; }
            set
            {
                _elementVisible = value;
                UpdateVisibility();
            }
        }

        /// <summary>
        /// Shown on the stage: itself and every parent visible. A parent's ElementVisible hides
        /// that parent alone, not its children.
        /// </summary>
        public bool IsShown
        {
            get { return _elementVisible && ShowsChildren; }
        }

        private bool ShowsChildren
        {
            get
            {
                var parent = ParentSprite as Sprite;
                return _visible && (ParentSprite == null || (parent != null ? parent.ShowsChildren : ParentSprite.Visible));
            }
        }

        private void UpdateVisibility()
        {
            if (IsDisposed)
            {
                return;
            }

            SpriteController.Visible = IsShown;
            foreach (var child in _children.OfType<Sprite>())
            {
                child.UpdateVisibility();
            }
        }

        /// <summary>
        /// From 0 (transparent) to 1 (opaque).
        /// </summary>
        public virtual double Opacity
        {
            get { return _opacity; }
            set { _opacity = value; }
        }

        public virtual void SetColor(Color color)
        {
            _color = color;
        }

        public Color GetColor()
        {
            return _color;
        }

        #endregion

        #region Parent and children

        public ISprite ParentSprite { get; private set; }

        public IList<ISprite> Children
        {
            get { return _children; }
        }

        public void AddChild(ISprite child)
        {
            var sprite = child as Sprite;
            if (sprite != null)
            {
                sprite.SetParent(this);
            }
            else if (!_children.Contains(child))
            {
                _children.Add(child);
            }
        }

        public void RemoveChild(ISprite child)
        {
            var sprite = child as Sprite;
            if (sprite != null && sprite.ParentSprite == this)
            {
                sprite.SetParent(null);
            }
            else
            {
                _children.Remove(child);
            }
        }

        /// <summary>
        /// The sprite keeps its Location, now relative to the new parent; its z-index starts
        /// again at 0, on top of the new parent.
        /// </summary>
        public void ChangeParentTo(ISprite parentSprite = null, bool forceImmediateSpriteReorder = false)
        {
            SetParent(parentSprite);
            ZIndex = 0;

            if (forceImmediateSpriteReorder)
            {
                _layoutManager.ForceUpdateSpriteZOrder();
            }
        }

        private void SetParent(ISprite parentSprite)
        {
            var oldParent = ParentSprite as Sprite;
            if (oldParent != null)
            {
                oldParent._children.Remove(this);
            }

            ParentSprite = parentSprite;

            var newParent = parentSprite as Sprite;
            if (newParent != null && !newParent._children.Contains(this))
            {
                newParent._children.Add(this);
            }

            SpriteController.SetParent(parentSprite != null ? parentSprite.SpriteController : null);
            UpdateTransform();
            UpdateVisibility();
        }

        #endregion

        #region Input

        public event EventHandler<PressEventArgs> Pressed;

        public event EventHandler<PressEventArgs> PressBegan;

        public event EventHandler<PressEventArgs> PressEnded;

        public event EventHandler<PressEventArgs> PressMoved;

        public event EventHandler<ScrollWheelEventArgs> ScrollWheelMoved;

        public bool IsEnabled { get; private set; }

        public bool PassthroughEvents { get; set; }

        /// <summary>
        /// Takes presses: enabled and shown, or a text or highlight overlay shown for a sprite that
        /// takes presses.
        /// </summary>
        public bool IsClickable
        {
            get { return (IsEnabled || TakesPressesForParent) && IsShown && !IsDisposed; }
        }

        /// <summary>
        /// A text not enabled itself is part of the sprite it lies in: while that sprite takes
        /// presses, the text takes them on its press region beyond the sprite's own art and hands
        /// them on to it (StopTheTimeBugs' question in its box); on the art the sprite takes them
        /// itself (SpellBall's ball under its letter). A highlight overlay not enabled itself takes
        /// the presses of the graphic it highlights the same way, wherever it is shown (ComicTalk's
        /// character outline, highlighted by its instruction).
        /// </summary>
        public bool TakesPressesForParent
        {
            get { return !IsEnabled && PressOwner != null && PressOwner.IsClickable; }
        }

        /// <summary>
        /// The sprite a press on this one goes to as well: a text's parent, an overlay's graphic
        /// (an overlay that is its graphic's child lies on its art and leaves the presses to it).
        /// </summary>
        public ISprite PressOwner
        {
            get { return this is IText ? ParentSprite : HighlightedGraphic != ParentSprite ? HighlightedGraphic : null; }
        }

        /// <summary>
        /// The graphic whose HighlightSprite this sprite is.
        /// </summary>
        public ISprite HighlightedGraphic { get; set; }

        public virtual void Enable()
        {
            IsEnabled = true;
        }

        public virtual void Disable()
        {
            IsEnabled = false;
        }

        public virtual bool HitTest(Point point)
        {
            return ScreenRect.Contains(point);
        }

        public bool IsCollidingWith(ISprite sprite)
        {
            return IsCollidingWith(sprite.ScreenRect);
        }

        /// <summary>
        /// True when the rectangle (stage coordinates) overlaps this sprite's.
        /// </summary>
        public bool IsCollidingWith(Rect rect)
        {
            var a = ScreenRect;
            return a.X < rect.X + rect.Width && rect.X < a.X + a.Width && a.Y < rect.Y + rect.Height && rect.Y < a.Y + a.Height;
        }

        public void FirePressed(object sender, PressEventArgs e)
        {
            Pressed.RaiseEvent(sender, e);
        }

        public void FirePressBegan(object sender, PressEventArgs e)
        {
            PressBegan.RaiseEvent(sender, e);
        }

        public void FirePressEnded(object sender, PressEventArgs e)
        {
            PressEnded.RaiseEvent(sender, e);
        }

        /// <summary>
        /// A press began on this sprite.
        /// </summary>
        public virtual void OnPressBegan(PressEventArgs e)
        {
            _pressStart = e.Point;
            _dragPoint = e.Point;
            _pressInside = true;
            if (IsJiggable)
            {
                StartJig();
            }
            ((Dragging)Dragging).BeginDrag();
            if (Dragging.IsEnabled)
            {
                // A draggable sprite taken while it moves stops where it is and follows the press.
                StopMovement();
            }
            FirePressBegan(this, e);
        }

        /// <summary>
        /// The press that began on this sprite moved; a draggable sprite follows it, inside its
        /// drag bounds when it has them, from the point it last followed: dragging turned on
        /// during the press (by a press-moved handler) takes up the moves made before it, and a
        /// move its bounds held back is taken up as the press comes back, so the sprite keeps the
        /// point it was taken by under the pointer.
        /// </summary>
        public virtual void OnPressMoved(PressEventArgs e)
        {
            if (Dragging.IsEnabled)
            {
                var location = Location + (e.Point - _dragPoint);
                var bounds = Dragging.Rect;
                if (bounds.Width > 0 && bounds.Height > 0)
                {
                    location = new Point(
                        Clamp(location.X, bounds.X + RegPoint.X, bounds.X + bounds.Width - Width + RegPoint.X),
                        Clamp(location.Y, bounds.Y + RegPoint.Y, bounds.Y + bounds.Height - Height + RegPoint.Y));
                }
                else if (bounds.Width > 0 || bounds.Height > 0)
                {
                    // A line bounds the sprite's point: its callers give it the point's travel
                    // (a slider's, a scroll box's), the sprite's size already taken off.
                    location = new Point(Clamp(location.X, bounds.X, bounds.X + bounds.Width), Clamp(location.Y, bounds.Y, bounds.Y + bounds.Height));
                }
                _dragPoint = _dragPoint + (location - Location);
                Location = location;

                if (e.Point.DistanceFrom(_pressStart) > DragDistanceThatCancelsPress)
                {
                    ((Dragging)Dragging).DraggedTooFar();
                }
            }

            e.PressIsInside = IsPressedAt(e.Point);
            e.PressLeft = _pressInside && !e.PressIsInside;
            e.PressEntered = !_pressInside && e.PressIsInside;
            _pressInside = e.PressIsInside;
            PressMoved.RaiseEvent(this, e);
        }

        /// <summary>
        /// The press that began on this sprite ended; released over the sprite (and not dragged
        /// away) it is a press.
        /// </summary>
        public virtual void OnPressEnded(PressEventArgs e)
        {
            e.PressIsInside = IsPressedAt(e.Point);
            if (IsJiggable)
            {
                StopJig();
            }
            FirePressEnded(this, e);

            if (e.PressIsInside && IsClickable && !Dragging.WasDraggedTooFarToFirePressedEvent)
            {
                FirePressed(this, e);
            }
        }

        /// <summary>
        /// The point is on the sprite or on a text or overlay of it that takes its presses.
        /// </summary>
        private bool IsPressedAt(Point point)
        {
            return HitTest(point) || _layoutManager.Sprites.OfType<Sprite>().Any(part => part.PressOwner == this && part.TakesPressesForParent && part.HitTest(point));
        }

        private static double Clamp(double value, double min, double max)
        {
            return Math.Max(min, Math.Min(max, value));
        }

        #endregion

        #region Tweens

        public event EventHandler MoveCompleted;

        public event EventHandler FadeCompleted;

        /// <summary>
        /// Moves the registration point to point over duration milliseconds.
        /// </summary>
        public WaitEvent MoveTo(Point point, float duration = 1000, EaseType easeType = EaseType.Linear, int offsetInMs = 0)
        {
            StopMovement();
            _moveTweens = new List<PausableTween>
            {
                CreateMoveTween("movex", X, point.X, duration, easeType, offsetInMs, value => X = ToDouble(value)),
                CreateMoveTween("movey", Y, point.Y, duration, easeType, offsetInMs, value => Y = ToDouble(value))
            };
            return BeginMove();
        }

        /// <summary>
        /// A move that slows down to rest at the point; with an easingTime it also starts slowly.
        /// </summary>
        public WaitEvent SlideTo(Point point, float duration = 1000, int easingTime = 0)
        {
            return MoveTo(point, duration, easingTime > 0 ? EaseType.EaseInOutCubic : EaseType.EaseOutCubic);
        }

        /// <summary>
        /// Moves along a curve from the location through midPoint to point.
        /// </summary>
        public WaitEvent ArcTo(Point point, Point midPoint, float duration, int delayMs = 0)
        {
            StopMovement();
            var start = Location;
            // The control point that puts the curve's middle on midPoint.
            var control = new Point(2 * midPoint.X - (start.X + point.X) / 2, 2 * midPoint.Y - (start.Y + point.Y) / 2);
            var tween = CreateMoveTween("movey", 0, 1, duration, EaseType.Linear, delayMs, value =>
            {
                var t = ToDouble(value);
                var u = 1 - t;
                Location = new Point(
                    u * u * start.X + 2 * u * t * control.X + t * t * point.X,
                    u * u * start.Y + 2 * u * t * control.Y + t * t * point.Y);
            });
            _moveTweens = new List<PausableTween> { tween };
            return BeginMove();
        }

        public WaitEvent BounceTo(Point point, float duration)
        {
            return MoveTo(point, duration, EaseType.EaseOutBounce);
        }

        public WaitEvent AccelerateTo(Point point, float duration, int delayMs = 0)
        {
            return MoveTo(point, duration, EaseType.EaseInQuad, delayMs);
        }

        public void StopMovement()
        {
            EndTweens(_moveTweens);
        }

        public WaitEvent FadeIn(float duration = 1000, int delayMs = 0)
        {
            return FadeTo(duration, 1, delayMs);
        }

        public WaitEvent FadeOut(float duration = 1000, int delayMs = 0)
        {
            return FadeTo(duration, 0, delayMs);
        }

        /// <summary>
        /// Fades to the opacity (0 to 1) over milliseconds.
        /// </summary>
        public WaitEvent FadeTo(float milliseconds, float opacity, int delayMs = 0)
        {
            StopFading();
            var tween = TweenFactory.CreateOpacityTween(SpriteController, value => FadeWithChildren(ToDouble(value)), "fade", milliseconds / 1000f, Opacity, opacity);
            tween.Delay = delayMs / 1000f;
            _fadeTweens = new List<PausableTween> { tween };
            return PausableTween.BeginMultipleAndWait(_fadeTweens);
        }

        public void StopFading()
        {
            EndTweens(_fadeTweens);
        }

        /// <summary>
        /// A fade takes the sprite's children with it, as the engine fades a whole object.
        /// </summary>
        private void FadeWithChildren(double opacity)
        {
            Opacity = opacity;
            foreach (var child in _children.OfType<Sprite>())
            {
                child.FadeWithChildren(opacity);
            }
        }

        public void StopAllTweens()
        {
            EndTweens(_moveTweens);
            EndTweens(_fadeTweens);
            EndTweens(_resizeTweens);
            EndTweens(_rotateTweens);
        }

        public WaitEvent ResizeTo(double width, double height, float milliseconds, EaseType easeType = EaseType.Linear, int offsetInMs = 0, bool resizeChildren = false)
        {
            EndTweens(_resizeTweens);
            var startWidth = Width;
            var startHeight = Height;
            var tween = TweenFactory.CreateResizeTween(SpriteController, value =>
            {
                var progress = ToDouble(value);
                Resize(startWidth + (width - startWidth) * progress, startHeight + (height - startHeight) * progress, false, false, resizeChildren);
            }, milliseconds / 1000f, 0, 1, easeType, false);
            tween.Delay = offsetInMs / 1000f;
            _resizeTweens = new List<PausableTween> { tween };
            return PausableTween.BeginMultipleAndWait(_resizeTweens);
        }

        public WaitEvent ResizeTo(double scale, float milliseconds, EaseType easeType = EaseType.Linear, int offsetInMs = 0, bool resizeSprite = false)
        {
            return ResizeTo(Width * scale, Height * scale, milliseconds, easeType, offsetInMs, true);
        }

        /// <summary>
        /// Resizes while keeping the sprite's middle in place.
        /// </summary>
        public WaitEvent ResizeToAroundCenter(double width, double height, float milliseconds, EaseType easeType = EaseType.Linear, int delayMs = 0)
        {
            var center = new Point(X + Width / 2, Y + Height / 2);
            var resize = ResizeTo(width, height, milliseconds, easeType, delayMs, true);
            var move = MoveTo(new Point(center.X - width / 2, center.Y - height / 2), milliseconds, easeType, delayMs);
            return new ConsolidatedWaitEvent(new List<WaitEvent> { resize, move });
        }

        /// <summary>
        /// Turns to the rotation (degrees) over milliseconds.
        /// </summary>
        public WaitEvent RotateTo(int rotation, float milliseconds, EaseType easeType = EaseType.Linear, int delayMs = 0, Axis axis = Axis.Z)
        {
            EndTweens(_rotateTweens);
            var tween = TweenFactory.CreateMoveTween(SpriteController, value => Rotate(ToDouble(value), false, axis), "rotate", Rotation, rotation, milliseconds / 1000f, true, false, easeType);
            tween.Delay = delayMs / 1000f;
            _rotateTweens = new List<PausableTween> { tween };
            return PausableTween.BeginMultipleAndWait(_rotateTweens);
        }

        /// <summary>
        /// Turns to the rotation while circling the point (relative to this sprite's parent).
        /// </summary>
        public WaitEvent RotateToAroundPoint(int rotation, float milliseconds, Point point, EaseType easeType = EaseType.Linear, int delayMs = 0, Axis axis = Axis.Z)
        {
            EndTweens(_rotateTweens);
            var startRotation = Rotation;
            var startOffset = Location - point;
            var tween = TweenFactory.CreateMoveTween(SpriteController, value =>
            {
                var degrees = ToDouble(value);
                var radians = (degrees - startRotation) * Math.PI / 180;
                Location = point + new Point(
                    startOffset.X * Math.Cos(radians) - startOffset.Y * Math.Sin(radians),
                    startOffset.X * Math.Sin(radians) + startOffset.Y * Math.Cos(radians));
                Rotate(degrees, false, axis);
            }, "rotate", startRotation, rotation, milliseconds / 1000f, true, false, easeType);
            tween.Delay = delayMs / 1000f;
            _rotateTweens = new List<PausableTween> { tween };
            return PausableTween.BeginMultipleAndWait(_rotateTweens);
        }

        private MoveTween CreateMoveTween(string name, double from, double to, float duration, EaseType easeType, int offsetInMs, Action<object> update)
        {
            var tween = TweenFactory.CreateMoveTween(SpriteController, update, name, from, to, duration / 1000f, true, false, easeType);
            tween.Delay = offsetInMs / 1000f;
            return tween;
        }

        /// <summary>
        /// The tween named "movey" raises MoveCompleted when it finishes.
        /// </summary>
        private WaitEvent BeginMove()
        {
            return PausableTween.BeginMultipleAndWait(_moveTweens);
        }

        /// <summary>
        /// Stops the tweens where they are and lets them go. A named tween is stopped by its name:
        /// every tween is of type "valuefloat", and stopping the type would stop the sprite's other
        /// tweens too (a new turn ended the move under it).
        /// </summary>
        private void EndTweens(List<PausableTween> tweens)
        {
            foreach (var tween in tweens)
            {
                if (!tween.IsCompleted)
                {
                    if (tween.Name != null)
                    {
                        SpriteController.StopTweenByName(tween.Name);
                    }
                    else
                    {
                        tween.Stop();
                    }
                }
                tween.Dispose();
            }
            tweens.Clear();
        }

        private static double ToDouble(object value)
        {
            return Convert.ToDouble(value);
        }

        #endregion

        #region Jig

        /// <summary>
        /// A jiggable sprite wiggles while a press on it lasts.
        /// </summary>
        public bool IsJiggable { get; set; }

        /// <summary>
        /// Starts the attention-getting wiggle.
        /// </summary>
        protected virtual void StartJig()
        {
            EndTweens(_rotateTweens);
            var tween = TweenFactory.CreateMoveTween(SpriteController, value => Rotate(ToDouble(value), false), "jig", -5, 5, 0.15f, true, false, EaseType.Linear);
            tween.LoopType = LoopType.PingPong;
            _rotateTweens = new List<PausableTween> { tween };
            tween.Begin();
        }

        protected virtual void StopJig()
        {
            EndTweens(_rotateTweens);
            Rotate(0, false);
        }

        #endregion

        #region IDownloadable

        /// <summary>
        /// A sprite without media to load is downloaded from the start.
        /// </summary>
        public virtual bool IsDownloaded
        {
            get { return true; }
        }

        public DownloadWaitEvent Download()
        {
            return new DownloadWaitEvent(this);
        }

        #endregion

        #region IDisposable

        public event EventHandler Disposed;

        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the children, lets go of the tweens, leaves the parent and the layout manager
        /// and destroys the controller's game object; then raises Disposed. Later calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (IsDisposed)
            {
                return;
            }

            if (disposing)
            {
                foreach (var child in _children.ToList())
                {
                    child.Dispose();
                }

                StopAllTweens();

                var parent = ParentSprite as Sprite;
                if (parent != null)
                {
                    parent._children.Remove(this);
                }

                _layoutManager.RemoveSprite(this);
                SpriteController.Dispose();
            }

            IsDisposed = true;
            Disposed.RaiseEvent(this, EventArgs.Empty);
        }

        #endregion

        #region Frame

        /// <summary>
        /// The frame is four rectangles of the activity, one along each edge, children of the
        /// sprite, so they move, show and go with it.
        /// </summary>
        public void AddFrame(Rect rectangle, Color color, float thickness)
        {
            var activity = (Activity)StateManager.Activity;
            var edges = new[]
            {
                new Rect(rectangle.X, rectangle.Y, rectangle.Width, thickness),
                new Rect(rectangle.X, rectangle.Y + rectangle.Height - thickness, rectangle.Width, thickness),
                new Rect(rectangle.X, rectangle.Y, thickness, rectangle.Height),
                new Rect(rectangle.X + rectangle.Width - thickness, rectangle.Y, thickness, rectangle.Height)
            };
            foreach (var edge in edges)
            {
                activity.InitializeRectangleSprite(edge, this).SetColor(color);
            }
        }

        #endregion
    }
}
