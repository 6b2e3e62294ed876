/*
 * Creates Unity AudioSources and registers each one with the audio source manager. A 3D source is
 * added to the caller's object, and a new one is made on every call. 2D sources sit on their own
 * new GameObjects and are cached, so each non-3D type has one shared source. The constructor also
 * hooks the manager into a MonoBehaviour so it receives Unity callbacks.
 */
using UnityEngine;
using System.Collections.Generic;
using ValneRex.Framework;

namespace Lanvania.Mercury
{
	public class AudioSourceFactory : IAudioSourceFactory
	{
		IAudioSourceManager _audioSourceManager;
		Interface.Framework.ILogger _logger;

		private Dictionary<AudioSourceType, AudioSource> _audioSourcesByType = new Dictionary<AudioSourceType, AudioSource>();

		public AudioSourceFactory(IAudioSourceManager audioSourceManager,
			Interface.Framework.ILogger logger,
			IMonoBehaviourHookFactory hookFactory)
		{
			_audioSourceManager = audioSourceManager;
			_logger = logger;
			// The cast requires the injected manager to be the concrete AudioSourceManager.
			hookFactory.Create((AudioSourceManager)_audioSourceManager);
		}

		#region IAudioSourceFactory

		public AudioSource Create3DAudioSource(GameObject gameObject)
		{
			var audioSource = gameObject.AddComponent<AudioSource>();
			if (audioSource == null)
			{
				_logger.Error("Unable to find " + gameObject.name);
				return null;
			}

			audioSource.loop = false;

			_audioSourceManager.RegisterAudioSource(audioSource, AudioSourceType.ThreeD);

			return audioSource;
		}

		private AudioSource Create2DAudioSource(AudioSourceType type)
		{
			var gameObject = new GameObject(type + "_AudioSource");
			var audioSource = gameObject.AddComponent<AudioSource>();

			_audioSourceManager.RegisterAudioSource(audioSource, type);
			_audioSourcesByType.Add(type, audioSource);

			return audioSource;
		}

		public AudioSource Get2DAudioSource(AudioSourceType type)
		{
			// ThreeD has no shared 2D source, so it returns null instead of creating one.
			if (type == AudioSourceType.ThreeD)
			{
				return null;
			}
			if (_audioSourcesByType.ContainsKey(type))
			{
				return _audioSourcesByType[type];
			}
			else
			{
				return Create2DAudioSource(type);
			}
		}

		#endregion
	}
}
