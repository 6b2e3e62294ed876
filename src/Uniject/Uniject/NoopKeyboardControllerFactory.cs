/*
 * Holds the game object factory, tweener and logger and builds a new NoopKeyboardController from
 * them on every Create, so each call also makes a new game object.
 */
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex.Framework;
using ValneRex.Primitives;
using Uniject.ActivityFramework;
using Uniject.Impl;

namespace Uniject
{
    public class NoopKeyboardControllerFactory : IKeyboardControllerFactory
    {

        protected readonly IGameObjectFactory GameObjectFactory;
        protected readonly ITweener Tween;
        protected readonly ILogger Logger;

        public NoopKeyboardControllerFactory(IGameObjectFactory gameObjectFactory, ITweener tween, ILogger logger)
        {
            GameObjectFactory = gameObjectFactory;
            Tween = tween;
            Logger = logger;
        }

        public IKeyboardController Create()
        {
            return new NoopKeyboardController(GameObjectFactory, Tween, Logger);
        }
    }
}
