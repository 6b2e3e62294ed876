using QuaviTix;
using ValneRex.Framework;

using ValneRex.Primitives;

namespace Uniject
{
    /// <summary>
    /// Creates a UnityKeyboardController per call with the shared object factory, tweener, logger
    /// and keyboard; each result is a separate instance.
    /// </summary>
    public class UnityKeyboardControllerFactory : IKeyboardControllerFactory
    {
        protected readonly IGameObjectFactory GameObjectFactory;
        protected readonly ITweener Tween;
        protected readonly ILogger Logger;
        protected readonly IKeyboard Keyboard;

        public UnityKeyboardControllerFactory(IGameObjectFactory gameObjectFactory, ITweener tween, ILogger logger, IKeyboard keyboard)
        {
            GameObjectFactory = gameObjectFactory;
            Tween = tween;
            Logger = logger;
            Keyboard = keyboard;
        }

        public IKeyboardController Create()
        {
            return new UnityKeyboardController(GameObjectFactory, Tween, Logger, Keyboard);
        }
    }
}
