using ValneRex.Framework;

namespace Uniject.Impl
{
    /// <summary>
    /// Caches nothing, as the Streaming caching mode asks: no path is ever cached and no bytes are
    /// stored.
    /// </summary>
    public class NoopCacheContainer : ICacheContainer
    {
        public bool TryGetFilePath(string path, out string finalPath)
        {
            finalPath = null;
            return false;
        }

        public bool Cache(string path, byte[] bytes)
        {
            return false;
        }
    }
}
