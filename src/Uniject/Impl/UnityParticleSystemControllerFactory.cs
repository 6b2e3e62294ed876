/*
 * Makes particle system controllers, either from a named media item or on a game object from the
 * factory. Both routes share the same tweener, logger and resource loader.
 */
using ValneRex.Framework;
using ValneRex.Primitives;
using Uniject.ActivityFramework;

namespace Uniject.Impl {
    public class UnityParticleSystemControllerFactory : IParticleSystemControllerFactory {
        private readonly IGameObjectFactory _gameObjectFactory;
        private readonly ITweener _tween;
        private readonly ILogger _logger;
        private readonly IResourceLoader _resourceLoader;

        public UnityParticleSystemControllerFactory(IGameObjectFactory gameObjectFactory, ITweener tween, ILogger logger,
            IResourceLoader resourceLoader) {
            _gameObjectFactory = gameObjectFactory;
            _tween = tween;
            _logger = logger;
            _resourceLoader = resourceLoader;
        }

        public IParticleSystemController Create(string mediaName) {
            // This overload never passes the game object factory, only the media name.
            return new UnityParticleSystemController(mediaName, _tween, _logger, _resourceLoader);
        }

        public IParticleSystemController Create() {
            return new UnityParticleSystemController(_gameObjectFactory, _tween, _logger, _resourceLoader);
        }
    }
}
