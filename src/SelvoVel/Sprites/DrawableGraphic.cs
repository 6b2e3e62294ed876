using QuaviTix;
using SelvoVel.Media;
using Uniject.ActivityFramework;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.Sprites
{
    /// <summary>
    /// A graphic the user paints on. Once its image has loaded it gets a drawing surface; while it
    /// is drawable, a press marks the area under it and strokes across it paint that area with the
    /// brush.
    /// </summary>
    public class DrawableGraphic : Graphic, IDrawableGraphic
    {
        private readonly IImageDrawingController _drawingController;
        private readonly bool _invert;
        private readonly Point _drawOffset;
        private readonly bool _constructed;
        private bool _imageLoaded;
        private bool _surfaceReady;
        private Point? _lastPoint;

        public DrawableGraphic(IMediaSet mediaSet, string mediaName, IImageDrawingController drawingController, bool invert, Point drawOffset, ISprite parentSprite, ILayoutManager layoutManager,
            BlinkManager blinkManager, FlashManager flashManager, MediaElementLoaderFactory mediaElementLoaderFactory, TweenFactory tweenFactory, StateManager stateManager)
            : base(mediaSet, mediaName, drawingController, false, parentSprite, layoutManager, blinkManager, flashManager, mediaElementLoaderFactory, tweenFactory, stateManager)
        {
            _drawingController = drawingController;
            _invert = invert;
            _drawOffset = drawOffset;
            _constructed = true;

            IsDrawable = true;
            BrushRadius = 15;
            BrushColor = new Color(0, 0, 0);

            if (_imageLoaded)
            {
                PrepareSurface();
            }

            PressBegan += OnDrawBegan;
            PressMoved += OnDrawMoved;
            PressEnded += OnDrawEnded;
        }

        public bool IsDrawable { get; set; }

        public int BrushRadius { get; set; }

        public Color BrushColor { get; set; }

        public int DrawingTextureHeight
        {
            get { return _surfaceReady ? _drawingController.Height : 0; }
        }

        /// <summary>
        /// The surface is made once the image is there (after the constructor when the image
        /// loaded during it).
        /// </summary>
        protected override void LoadCompleted(object sender, MediaLoadCompletedEventArgs e)
        {
            base.LoadCompleted(sender, e);
            _imageLoaded = true;
            if (_constructed)
            {
                PrepareSurface();
            }
        }

        private void PrepareSurface()
        {
            _drawingController.PrepareForDrawing(_invert, _drawOffset);
            _surfaceReady = true;
        }

        /// <summary>
        /// Draws at the point (relative to the graphic) as a press there would; true when it
        /// painted.
        /// </summary>
        public bool ForceDraw(Point point)
        {
            if (!_surfaceReady)
            {
                return false;
            }

            var surfacePoint = ToSurface(point);
            if (_lastPoint == null)
            {
                _drawingController.PrepareDrawingMask(surfacePoint);
                _lastPoint = surfacePoint;
            }

            var painted = _drawingController.Draw(_lastPoint.Value, surfacePoint, BrushColor, BrushRadius);
            _lastPoint = surfacePoint;
            return painted;
        }

        public void ResetForceDrawingStartPoint()
        {
            _lastPoint = null;
        }

        public void Erase()
        {
            if (_surfaceReady)
            {
                _drawingController.ResetToOriginal();
            }
            _lastPoint = null;
        }

        public Color GetDrawableSurfacePixel(Point point)
        {
            return _surfaceReady ? _drawingController.GetDrawableSurfacePixel(ToSurface(point)) : new Color();
        }

        /// <summary>
        /// A point relative to the graphic in the surface's pixels.
        /// </summary>
        private Point ToSurface(Point point)
        {
            return NaturalWidth > 0 && Width > 0 ? point.ScaleX(NaturalWidth / Width).ScaleY(NaturalHeight / Height) : point;
        }

        private void OnDrawBegan(object sender, PressEventArgs e)
        {
            ResetForceDrawingStartPoint();
            if (IsDrawable)
            {
                ForceDraw(new Point(e.Point.X - ScreenX, e.Point.Y - ScreenY));
            }
        }

        private void OnDrawMoved(object sender, PressEventArgs e)
        {
            if (IsDrawable && _lastPoint != null)
            {
                ForceDraw(new Point(e.Point.X - ScreenX, e.Point.Y - ScreenY));
            }
        }

        private void OnDrawEnded(object sender, PressEventArgs e)
        {
            ResetForceDrawingStartPoint();
        }
    }
}
