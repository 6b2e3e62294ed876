/*
 * Makes window controllers on new game objects and picks a correction value from the main camera's
 * pixel size at the moment of each call.
 */
using ValneRex;
using ValneRex.Manager;
using ValneRex.Primitives;
using Uniject;
using Uniject.ActivityFramework;

namespace Uniject.Impl {
    /// <summary>
    /// Creates UnityWindowControllers
    /// </summary>
    public class UnityWindowControllerFactory : IWindowControllerFactory {
        private readonly IGameObjectFactory _gameObjectFactory;
        private readonly ICameras _cameras;
        private readonly IResourceLoader _resourceLoader;
        private readonly ILayoutManager _layoutManager;

        public UnityWindowControllerFactory(IGameObjectFactory gameObjectFactory, ICameras cameras, IResourceLoader resourceLoader, ILayoutManager layoutManager) {
            _gameObjectFactory = gameObjectFactory;
            _cameras = cameras;
            _resourceLoader = resourceLoader;
            _layoutManager = layoutManager;
        }

        public IWindowController Create()
        {
            int iPadCorrection;
            if (_cameras.Main != null)
            {
                // Width is tested first, then height: 1024 by 768 gives 16, 1920 by 1080 gives 20,
                // 2560 by 1440 gives 30, and any width up to 768 gives 12 whatever the height.
                iPadCorrection = (_cameras.Main.PixelWidth <= 768) ? 12 : (_cameras.Main.PixelHeight <= 800) ? 16 : (_cameras.Main.PixelHeight <= 1080) ? 20 : 30;
            }
            else {
                iPadCorrection = 12; // same value as for a main camera at most 768 pixels wide
            }

            return new UnityWindowController(_gameObjectFactory.Create(true), iPadCorrection, _resourceLoader, _layoutManager);
        }
    }
}
