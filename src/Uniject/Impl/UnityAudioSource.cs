using ValneRex.Primitives;
using UnityEngine;

namespace Uniject.Impl
{
    /// <summary>
    /// Wraps the AudioSource on a GameObject, adding one when there is none.
    /// </summary>
    public class UnityAudioSource : ComponentBase, IAudioSource
    {
        private readonly AudioSource _audioSource;
        private IAudioClip _clip;

        public UnityAudioSource(GameObjectBase parent, GameObject gameObject)
            : base(parent)
        {
            _audioSource = gameObject.GetComponent<AudioSource>();

            if (_audioSource == null)
            {
                _audioSource = gameObject.AddComponent<AudioSource>();
            }
        }

        /// <summary>
        /// A clip that is not a Unity one is turned into one before it is played.
        /// </summary>
        public IAudioClip Clip
        {
            get { return _clip; }
            set
            {
                _clip = value;

                if (value == null)
                {
                    _audioSource.clip = null;
                    return;
                }

                var unityClip = value as UnityAudioClip ?? (UnityAudioClip)value.ConvertToAUnityAudioClip();
                _audioSource.clip = unityClip.InternalUnityObject;
            }
        }

        public bool IsPlaying
        {
            get { return _audioSource.isPlaying; }
        }

        public void Play()
        {
            _audioSource.Play();
        }

        public void Stop()
        {
            _audioSource.Stop();
        }
    }
}
