using ValneRex.Primitives;

namespace Uniject
{
    /// <summary>
    /// Creates the plugin that plays a movie on a game object.
    /// </summary>
    public interface IMoviePluginFactory
    {
        IMoviePlugin Create(GameObjectBase gameObject, IMovieTexture movieTexture, string url, byte[] data);
    }
}
