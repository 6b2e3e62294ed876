/*
 * Makes text area controllers, each on a game object from the factory and sharing the injected
 * cameras and resource loader.
 */
using ValneRex;
using ValneRex.Primitives;
using Uniject.ActivityFramework;

namespace Uniject.Implementation {
    /// <summary>
    /// Creates UnityTextAreaController
    /// </summary>
    public class UnityTextAreaControllerFactory : ITextAreaControllerFactory {
        private readonly IGameObjectFactory _gameObjectFactory;
        private readonly ICameras _cameras;
        private readonly IResourceLoader _resourceLoader;

        public UnityTextAreaControllerFactory(IGameObjectFactory gameObjectFactory, ICameras cameras, IResourceLoader resourceLoader) {
            _gameObjectFactory = gameObjectFactory;
            _cameras = cameras;
            _resourceLoader = resourceLoader;
        }

        public ITextAreaController Create() {
            return new UnityTextAreaController(_gameObjectFactory.Create(true), _cameras, _resourceLoader);
        }
    }
}
