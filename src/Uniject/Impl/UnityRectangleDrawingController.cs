using ValneRex.Framework;
using ValneRex.Primitives;
using Uniject.ActivityFramework;
using UnityEngine;

namespace Uniject.Impl
{
    /// <summary>
    /// A rectangle that can be painted on: a drawable surface over a clear picture of the
    /// rectangle's size, all of it open to painting.
    /// </summary>
    public class UnityRectangleDrawingController : UnityRectangleController, IRectangleDrawingController
    {
        private readonly IDrawableSurfaceFactory _drawableSurfaceFactory;
        private IDrawableSurface _drawableSurface;
        private int _height;

        public UnityRectangleDrawingController(IGameObjectFactory gameObjectFactory, ITweener tween, ILogger logger, IDrawableSurfaceFactory drawableSurfaceFactory)
            : base(gameObjectFactory, tween, logger)
        {
            _drawableSurfaceFactory = drawableSurfaceFactory;
        }

        public void PrepareForDrawing(int width, int height)
        {
            if (_drawableSurface != null)
            {
                _drawableSurface.Dispose();
            }

            _height = height;

            var canvas = new UnityTexture2D(width, height);
            canvas.SetPixels32(new Color32[width * height]);
            canvas.Apply();

            _drawableSurface = _drawableSurfaceFactory.Create(canvas, false, GameObject, QuaviTix.Point.Zero);
            _drawableSurface.FloodFillArea(0, 0);
        }

        /// <summary>
        /// The drawing surface takes the rectangle's size whenever it is sized, so a rectangle can be
        /// painted on once it has a width and a height.
        /// </summary>
        public override void Resize(int width, int height)
        {
            base.Resize(width, height);
            if (width > 0 && height > 0)
            {
                PrepareForDrawing(width, height);
            }
        }

        /// <summary>
        /// Points are given from the top left, as on the stage.
        /// </summary>
        public bool Draw(QuaviTix.Point start, QuaviTix.Point end, QuaviTix.Color color, int brushRadius)
        {
            return _drawableSurface.DrawLine(start.AdjustClickPointToBeUnityStyle(_height),
                end.AdjustClickPointToBeUnityStyle(_height), brushRadius, color.ToUnityColor());
        }

        public void Erase()
        {
            _drawableSurface.Erase();
        }

        public override void Dispose()
        {
            if (_drawableSurface != null)
            {
                _drawableSurface.Dispose();
            }

            base.Dispose();
        }
    }
}
