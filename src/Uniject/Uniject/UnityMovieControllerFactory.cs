/*
 * Builds a UnityMovieController on a new game object, passing it the movie plugin factory, tweener
 * and logger held since construction. Create is virtual, so a subclass can supply another
 * controller. Unlike the keyboard factories, it creates the game object with Create(false).
 */
using System.IO;
using QuaviTix;
using ValneRex.Framework;
using ValneRex.Primitives;

namespace Uniject
{
    public class UnityMovieControllerFactory : IMovieControllerFactory
    {
        protected readonly IGameObjectFactory _gameObjectFactory;
        protected readonly ITweener _iTweener;
        protected readonly ILogger _logger;
        private readonly IMoviePluginFactory _moviePluginFactory;

        public UnityMovieControllerFactory(IGameObjectFactory gameObjectFactory, ITweener iTweener, ILogger logger,
            IMoviePluginFactory moviePluginFactory)
        {
            _gameObjectFactory = gameObjectFactory;
            _iTweener = iTweener;
            _logger = logger;
            _moviePluginFactory = moviePluginFactory;
        }

        public virtual IMovieController Create()
        {
            GameObjectBase gameObject = _gameObjectFactory.Create(false);
            return new Uniject.Impl.UnityMovieController(gameObject, _moviePluginFactory, _iTweener, _logger);
        }
    }
}
