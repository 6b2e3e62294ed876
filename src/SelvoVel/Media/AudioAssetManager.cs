using System.Collections.Generic;
using ValneRex.Enum;
using ValneRex.Factory;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.Media
{
    /// <summary>
    /// Audio of a media set by key (the media name unless another key is given). Waiting for the
    /// download holds the activity's next step until the audio is there.
    /// </summary>
    public class AudioAssetManager : Dictionary<string, IAudio>, IAudioAssetManager
    {
        private readonly IAudioFactory _audioFactory;
        private readonly StateManager _stateManager;
        private IMediaSet _mediaSet;

        public AudioAssetManager(IMediaSet mediaSet, IAudioFactory audioFactory, StateManager stateManager)
        {
            _mediaSet = mediaSet;
            _audioFactory = audioFactory;
            _stateManager = stateManager;
        }

        public void Add(string key, string mediaName, AudioType type = AudioType.L2, IMediaSet mediaSet = null, bool waitForDownload = true)
        {
            var audio = _audioFactory.Create(mediaSet ?? _mediaSet, mediaName, type);
            this[key] = audio;
            if (waitForDownload)
            {
                _stateManager.WaitFor(audio.Download());
            }
        }

        public void Add(string mediaName, bool waitForDownload = true)
        {
            Add(mediaName, mediaName, AudioType.L2, null, waitForDownload);
        }

        public void Add(string mediaName, AudioType type, bool waitForDownload = true)
        {
            Add(mediaName, mediaName, type, null, waitForDownload);
        }

        /// <summary>
        /// Adds unless the key is taken; true when it added.
        /// </summary>
        public bool TryAdd(string mediaName, AudioType type = AudioType.L2, bool waitForDownload = true)
        {
            return TryAdd(mediaName, mediaName, type, waitForDownload);
        }

        public bool TryAdd(string key, string mediaName, AudioType type = AudioType.L2, bool waitForDownload = true)
        {
            if (ContainsKey(key))
            {
                return false;
            }

            Add(key, mediaName, type, null, waitForDownload);
            return true;
        }

        /// <summary>
        /// Later additions come from the new media set.
        /// </summary>
        public void ChangeTargetMediaSet(IMediaSet newMediaSet)
        {
            _mediaSet = newMediaSet;
        }
    }
}
