/*
 * Makes text controllers, handing every new instance the same six injected services: game objects,
 * fonts, tweening, logging, materials and the application.
 */
using ValneRex.Factory;
using ValneRex.Framework;
using Uniject;
using Uniject.ActivityFramework;

namespace Uniject.Impl {
    /// <summary>
    /// Creates UnityTextControllers
    /// </summary>
    public class UnityTextControllerFactory : ITextControllerFactory {
        private readonly IGameObjectFactory _gameObjectFactory;
        private readonly IFontFactory _fontFactory;
        private readonly ITweener _tween;
        private readonly ILogger _logger;
        private readonly IMaterialFactory _materialFactory;
        private readonly IApplication _application;

        public UnityTextControllerFactory(IGameObjectFactory gameObjectFactory, IFontFactory fontFactory, ITweener tween, ILogger logger, IMaterialFactory materialFactory, IApplication application) {
            _gameObjectFactory = gameObjectFactory;
            _fontFactory = fontFactory;
            _tween = tween;
            _logger = logger;
            _materialFactory = materialFactory;
            _application = application;
        }

        public ITextController Create() {
            // A fresh controller is built on every call; nothing is cached or reused between
            // calls.
            return new UnityTextController(_gameObjectFactory, _fontFactory, _tween, _logger, _materialFactory, _application);
        }
    }
}
