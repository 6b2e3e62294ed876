using System.Collections.Generic;
using ValneRex.Sprites;

namespace ValneRex.Media
{
    /// <summary>
    /// Sprites of one kind created from a media set and kept by key; a sprite added by media name
    /// alone is kept under that name.
    /// </summary>
    public interface ISpriteAssetManager<T> : IDictionary<string, T> where T : class, ISprite
    {
        T this[string key] { get; }

        void Add(string mediaName, bool waitForDownload = true);

        void Add(string key, string mediaName, IMediaSet mediaSet = null, ISprite parent = null, bool waitForDownload = true);
    }
}
