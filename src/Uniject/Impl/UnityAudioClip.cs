using System;
using ValneRex.Primitives;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Uniject.Impl
{
    /// <summary>
    /// Wraps a Unity audio clip. A clip loaded from Resources is an asset and is unloaded on
    /// Dispose; a clip made at run time is destroyed.
    /// </summary>
    public class UnityAudioClip : IAudioClip
    {
        private AudioClip _audioClip;
        private readonly bool _isAsset;

        public UnityAudioClip(AudioClip audioClip, bool isAsset)
        {
            _audioClip = audioClip;
            _isAsset = isAsset;
        }

        public AudioClip InternalUnityObject
        {
            get { return _audioClip; }
        }

        public int Frequency
        {
            get { return _audioClip.frequency; }
        }

        public int Channels
        {
            get { return _audioClip.channels; }
        }

        public int Samples
        {
            get { return _audioClip.samples; }
        }

        public float[] GetData()
        {
            return _audioClip.GetData();
        }

        public void Dispose()
        {
            if (_audioClip == null)
            {
                return;
            }

            if (_isAsset)
            {
                Resources.UnloadAsset(_audioClip);
            }
            else
            {
                Object.Destroy(_audioClip);
            }

            _audioClip = null;
        }
    }
}
