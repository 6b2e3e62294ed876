/*
 * Builds image-based controllers, passing each new instance the same game object factory, tweener
 * and logger that were injected once. Every call returns a fresh controller, and the factory keeps
 * no record of what it created.
 */
using QuaviTix.Effects;
using ValneRex.Framework;
using Uniject;
using Uniject.ActivityFramework;

namespace Uniject.Impl {
    /// <summary>
    /// Creates UnityImageControllers
    /// </summary>
    public class 
        UnityImageControllerFactory : IImageControllerFactory {
        private readonly IGameObjectFactory _gameObjectFactory;
        private readonly ITweener _tween;
        private readonly ILogger _logger;
        private readonly IDrawableSurfaceFactory _drawableSurfaceFactory;
        private readonly ILayerMask _layerMask;

        public UnityImageControllerFactory(IGameObjectFactory gameObjectFactory, ITweener tween, ILogger logger, IDrawableSurfaceFactory drawableSurfaceFactory, ILayerMask layerMask) {
            _gameObjectFactory = gameObjectFactory;
            _tween = tween;
            _logger = logger;
            _drawableSurfaceFactory = drawableSurfaceFactory;
            _layerMask = layerMask;
        }

        public IImageController Create() {
            // The returned controller has no texture until InitializeBitmap is called on it.
            return new UnityImageController(_gameObjectFactory, _tween, _logger);
        }

        public IPointerController CreatePointer() {
            return new UnityPointerController(_gameObjectFactory, _tween, _logger);
        }

        public IPageController CreatePage()
        {
            // Only the page controller receives the layer mask, and only the drawable controller
            // below receives the drawable surface factory.
            return new UnityPageController(_gameObjectFactory, _tween, _logger, _layerMask);
        }

        public IImageDrawingController CreateDrawable() {
            return new UnityImageDrawingController(_gameObjectFactory, _tween, _logger, _drawableSurfaceFactory);
        }
    }
}
