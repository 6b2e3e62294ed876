/*
 * Keeps the game object factory and builds a new UnityGameKeyboardController on each Create, which
 * in turn makes its own game object and keyboard component.
 */
using QuaviTix;
using ValneRex.Framework;

using ValneRex.Primitives;
using UnityEngine;

namespace Uniject
{
    public class UnityGameKeyboardControllerFactory : IGameKeyboardControllerFactory
    {
        protected readonly IGameObjectFactory GameObjectFactory;

        public UnityGameKeyboardControllerFactory(IGameObjectFactory gameObjectFactory)
        {
            GameObjectFactory = gameObjectFactory;
        }

        public IGameKeyboardController Create()
        {
            return new UnityGameKeyboardController(GameObjectFactory);
        }
    }
}
