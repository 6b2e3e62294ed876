/*
 * Makes overlay screen controllers bound to the game object that the factory finds or creates
 * under the name OverlayScreen, together with the shared resource loader and clock. Each call
 * builds a new controller.
 */
using ValneRex.Primitives;

namespace Uniject.Impl {
    /// <summary>
    /// Creates UnityOverlayScreenControllers
    /// </summary>
    public class UnityOverlayScreenControllerFactory : IOverlayScreenControllerFactory {
        private readonly IGameObjectFactory _gameObjectFactory;
        private readonly IResourceLoader _resourceLoader;
        private readonly ITime _time;

        public UnityOverlayScreenControllerFactory(IGameObjectFactory gameObjectFactory, IResourceLoader resourceLoader, ITime time) {
            _gameObjectFactory = gameObjectFactory;
            _resourceLoader = resourceLoader;
            _time = time;
        }

        public IOverlayScreenController Create() {
            return new UnityOverlayScreenController(_gameObjectFactory.FindOrCreate("OverlayScreen", false), _resourceLoader, _time);
        }
    }
}
