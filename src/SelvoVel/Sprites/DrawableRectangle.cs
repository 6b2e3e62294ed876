/*
 * Lets a press paint strokes onto a drawing surface held by the rectangle's drawing controller.
 * The press handlers hooked up in the constructor carry the last point from one press event to the
 * next. Between each pair of points they draw a segment in surface coordinates and note whether
 * any segment painted. When the press ends, a painted stroke sets PointsConnected and an empty one
 * raises DrawingError. Only PrepareForDrawing or Erase set PointsConnected back to false; a later
 * stroke never does.
 */
using System;
using QuaviTix;
using QuaviTix.Extensions;
using Uniject.ActivityFramework;
using ValneRex.Manager;
using ValneRex.Sprites;

namespace SelvoVel.Sprites
{
    /// <summary>
    /// A rectangle the user draws on: while enabled, a press drawn across it paints a stroke with
    /// the brush. Once a stroke has gone from its first point to its last the points are
    /// connected; a stroke that paints nothing raises DrawingError.
    /// </summary>
    public class DrawableRectangle : Sprite, IDrawableRectangle
    {
        private readonly IRectangleDrawingController _drawingController;
        /// <summary>
        /// Null between strokes. Moves and ends that arrive while it is null are ignored, so only a
        /// press that began on this rectangle paints.
        /// </summary>
        private Point? _lastPoint;
        /// <summary>
        /// True once any segment of the current stroke reported painting; it is reset at each press
        /// start.
        /// </summary>
        private bool _strokePainted;

        public DrawableRectangle(ISprite parentSprite, IRectangleDrawingController drawingController, ILayoutManager layoutManager, TweenFactory tweenFactory, StateManager stateManager)
            : base(typeof(DrawableRectangle).Name, parentSprite, drawingController, layoutManager, tweenFactory, stateManager)
        {
            _drawingController = drawingController;
            // The surface starts at one pixel square; the Width and Height setters resize it once
            // the rectangle gets its real size.
            _drawingController.Initialize(1, 1);
            _drawingController.SetColor(new Color(0, 0, 0, 0));

            BrushRadius = 15;
            BrushColor = new Color(0, 0, 0);

            PressBegan += OnDrawBegan;
            PressMoved += OnDrawMoved;
            PressEnded += OnDrawEnded;
        }

        public event EventHandler DrawingError;

        public bool PointsConnected { get; private set; }

        public int BrushRadius { get; set; }

        public Color BrushColor { get; set; }

        public override SpriteType SpriteType
        {
            get { return SpriteType.Rectangle; }
        }

        public override int NaturalWidth
        {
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
                // Uses the current Height, so setting Width and then Height resizes the surface
                // twice, the first time with the old height.
                _drawingController.Resize((int)Width, (int)Height);
            }
        }

        public override double Height
        {
            get { return base.Height; }
            set
            {
                base.Height = value;
                _drawingController.Resize((int)Width, (int)Height);
            }
        }

        /// <summary>
        /// A blank drawing surface of the given size in pixels; the rectangle takes that size.
        /// </summary>
        public void PrepareForDrawing(int width, int height)
        {
            Width = width;
            Height = height;
            _drawingController.PrepareForDrawing(width, height);
            PointsConnected = false;
        }

        /// <summary>
        /// Clears what was drawn.
        /// </summary>
        public void Erase()
        {
            _drawingController.Erase();
            PointsConnected = false;
        }

        private void OnDrawBegan(object sender, PressEventArgs e)
        {
            _lastPoint = ToSurface(e.Point);
            _strokePainted = false;
        }

        private void OnDrawMoved(object sender, PressEventArgs e)
        {
            if (_lastPoint == null)
            {
                return;
            }

            var point = ToSurface(e.Point);
            // The |= keeps a true from earlier segments, so one painting segment is enough for the
            // whole stroke to count.
            _strokePainted |= _drawingController.Draw(_lastPoint.Value, point, BrushColor, BrushRadius);
            _lastPoint = point;
        }

        private void OnDrawEnded(object sender, PressEventArgs e)
        {
            if (_lastPoint == null)
            {
                return;
            }

            // The release point is drawn to as a last segment before the stroke is closed.
            OnDrawMoved(sender, e);
            _lastPoint = null;

            if (_strokePainted)
            {
                PointsConnected = true;
            }
            else
            {
                DrawingError.RaiseEvent(this, EventArgs.Empty);
            }
        }

        private Point ToSurface(Point stagePoint)
        {
            // Example: a press at stage (250, 130) on a rectangle at screen (200, 100) maps to
            // surface point (50, 30).
            return new Point(stagePoint.X - ScreenX, stagePoint.Y - ScreenY);
        }
    }
}
