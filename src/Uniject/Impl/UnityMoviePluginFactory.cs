/*
 * Movie plugin factory that builds a native plugin from the game object and the movie texture
 * alone; the URL and data arguments are not used.
 */
using ValneRex.Framework;
using ValneRex.Primitives;
using UnityEngine;

namespace Uniject.Impl
{
    public class UnityMoviePluginFactory : IMoviePluginFactory
    {
        private readonly ILogger _logger;

        public UnityMoviePluginFactory(ILogger logger)
        {
            _logger = logger;
        }

        public IMoviePlugin Create(GameObjectBase gameObject, IMovieTexture movieTexture, string url, byte[] data)
        {
            return new UnityNativeMoviePlugin(gameObject, movieTexture);
        }
    }
}
