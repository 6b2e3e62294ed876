using System;
using ValneRex.Sprites;

namespace ValneRex.Media
{
    /// <summary>
    /// A Unity scene from an asset bundle of a media set, loaded on top of the current one.
    /// </summary>
    public interface IScene : IDownloadable, IDisposable
    {
        /// <summary>
        /// Raised once the scene has loaded; a handler added later runs at once.
        /// </summary>
        event Action Loaded;

        /// <summary>
        /// Frees the asset bundle early, before the scene is disposed.
        /// </summary>
        void UnloadBundle();
    }
}
