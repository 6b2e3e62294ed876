/*
 * Makes rectangle controllers from shared dependencies. The plain version gets the game object
 * factory, tweener and logger, and the drawable version also gets the drawable surface factory,
 * which is kept only for it.
 */
using ValneRex.Framework;
using Uniject;
using Uniject.ActivityFramework;

namespace Uniject.Impl {
    public class UnityRectangleControllerFactory : IRectangleControllerFactory {
        private readonly IGameObjectFactory _gameObjectFactory;
        private readonly ITweener _tween;
        private readonly ILogger _logger;
        private readonly IDrawableSurfaceFactory _drawableSurfaceFactory;

        public UnityRectangleControllerFactory(IGameObjectFactory gameObjectFactory, ITweener tween, ILogger logger, IDrawableSurfaceFactory drawableSurfaceFactory) {
            _gameObjectFactory = gameObjectFactory;
            _tween = tween;
            _logger = logger;
            _drawableSurfaceFactory = drawableSurfaceFactory;
        }

        public IRectangleController Create() {
            return new UnityRectangleController(_gameObjectFactory, _tween, _logger);
        }

        public IRectangleDrawingController CreateDrawable() {
            return new UnityRectangleDrawingController(_gameObjectFactory, _tween, _logger, _drawableSurfaceFactory);
        }
    }
}
