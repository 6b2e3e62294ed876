/*
 * Adds drawing on top of an image. PrepareForDrawing, called after InitializeBitmap, wraps the
 * loaded texture in a drawable surface, and later calls flood fill, draw lines, erase or invert on
 * that surface. Incoming points are converted with the texture height saved in _heightOffset
 * before they reach the surface, and Width and Height follow the drawing texture and any later
 * resize.
 */
using ValneRex.Framework;
using Uniject;
using Uniject.ActivityFramework;
using UnityEngine;

namespace Uniject.Impl {
    /// <summary>
    /// UnityImageController that allows destructive drawing on the displayed image
    /// </summary>
    public class UnityImageDrawingController : UnityImageController, IImageDrawingController {
        private readonly IDrawableSurfaceFactory _surfaceFactory;
        private int _heightOffset;

        public IDrawableSurface DrawableSurface { get; private set; }

        public UnityImageDrawingController(IGameObjectFactory gameObjectFactory, ITweener tween, ILogger logger, IDrawableSurfaceFactory surfaceFactory)
            : base(gameObjectFactory, tween, logger) {

            _surfaceFactory = surfaceFactory;
        }

        public void PrepareForDrawing(bool invertColors, QuaviTix.Point drawingOffset) {
            // Saved as the height that PrepareDrawingMask and Draw use to convert click points.
            _heightOffset = Texture.Height;
            DrawableSurface = _surfaceFactory.Create(Texture, invertColors, GameObject, drawingOffset);
            Width = DrawableSurface.DrawingTexture.Width;
            Height = DrawableSurface.DrawingTexture.Height;
            // Starts with a flood fill from the corner at (0, 0).
            DrawableSurface.FloodFillArea(0,0);
        }

        public void PrepareDrawingMask(QuaviTix.Point point) {
            QuaviTix.Point clickPointInUnity = point.AdjustClickPointToBeUnityStyle(_heightOffset);
            DrawableSurface.FloodFillArea((int)clickPointInUnity.X, (int)clickPointInUnity.Y);
        }

        public bool Draw(QuaviTix.Point start, QuaviTix.Point end, QuaviTix.Color color, int brushRadius = 15, bool freeForm = false)
        {
            // Returns DrawLine's result after converting both end points with the saved height.
            return DrawableSurface.DrawLine(start.AdjustClickPointToBeUnityStyle(_heightOffset),
                end.AdjustClickPointToBeUnityStyle(_heightOffset), brushRadius, color.ToUnityColor());
        }

        public void ResetToOriginal() {
            DrawableSurface.Erase();
        }

        public void InvertColors() {
            DrawableSurface.InvertColors();
        }

        public override void Dispose() {
            // The surface is disposed before the base class's cleanup runs.
            if (DrawableSurface != null) {
                DrawableSurface.Dispose();
            }

            base.Dispose();
        }

        public override void Resize(int width, int height) {
            Width = width;
            Height = height;

            // Width and Height change even when no surface exists yet; the surface, then the
            // plane, follows.
            if (DrawableSurface != null) {
                DrawableSurface.Resize(width, height);
            }

            base.Resize(width, height);
        }

        public int Width { get; private set; }
        public int Height { get; private set; }

        public QuaviTix.Color GetDrawableSurfacePixel(QuaviTix.Point point){

            QuaviTix.Color color = new QuaviTix.Color();

            // Without a surface the result is a default Color; the point is used as given, with no
            // height conversion.
            if ( DrawableSurface != null ) {
                color = DrawableSurface.DrawingTexture.GetPixel( (int)point.X, (int)point.Y).ToLanvaniaColor();
            }

            return color;
        }
    }
}
