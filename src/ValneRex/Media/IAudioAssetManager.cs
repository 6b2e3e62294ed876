/*
 * A string-keyed dictionary of audio that adds entries from media names and can switch its target
 * media set. Each add takes an audio type that defaults to L2, an optional media set and a
 * wait-for-download flag.
 */
using System.Collections.Generic;
using ValneRex.Enum;
using ValneRex.Sprites;

namespace ValneRex.Media
{
    public interface IAudioAssetManager : IDictionary<string, IAudio>
    {
        /// <summary>
        /// Redeclares a get-only indexer with the same string key as the inherited IDictionary
        /// indexer, so lookups through this interface type bind to this declaration.
        /// </summary>
        IAudio this[string str] { get; }

        void Add(string key, string mediaName, AudioType type = AudioType.L2, IMediaSet mediaSet = null, bool waitForDownload = true);

        /// <summary>
        /// Add("name") binds here. Add("key", "name") binds to the key and media name overload
        /// above, because a string does not match the bool or AudioType parameters.
        /// </summary>
        void Add(string mediaName, bool waitForDownload = true);

        void Add(string mediaName, AudioType type, bool waitForDownload = true);

        /// <summary>
        /// TryAdd("name") binds here. TryAdd("key", "name") binds to the next overload.
        /// </summary>
        bool TryAdd(string mediaName, AudioType type = AudioType.L2, bool waitForDownload = true);

        bool TryAdd(string key, string mediaName, AudioType type = AudioType.L2, bool waitForDownload = true);

        void ChangeTargetMediaSet(IMediaSet newMediaSet);
    }
}
