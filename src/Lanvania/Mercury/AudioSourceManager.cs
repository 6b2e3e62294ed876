/*
 * Tracks every registered AudioSource so they can be paused, resumed and ducked together.
 * Registration remembers the dialog, music and ambient sources by type. When the event bus reports
 * the play-audio button, the dialog plays and every other source drops to 0.75 volume. Update
 * restores all volumes to 1 once the dialog stops. Pause and Unpause save and restore the playback
 * position of sources that were playing. The instance registers itself as pauseable on
 * construction and unsubscribes from the event bus on Dispose.
 */
using UnityEngine;
using ValneRex.Framework;
using System;
using System.Collections.Generic;

namespace Lanvania.Mercury
{
	public class AudioSourceManager : IDisposable, IAudioSourceManager, IMonoBehaviourHookReceiver, IPauseable
	{
		private IEventBus _eventBus;

		/// <summary>
		/// Per-source record of the time captured at pause and whether the source should resume.
		/// </summary>
		private class AudioSourceInfo
		{
			public AudioSourceInfo(AudioSource audioSource, float pausedTime, bool wasPlaying)
			{
				AudioSource = audioSource;
				PausedTime = pausedTime;
				WasPlaying = wasPlaying;
			}

			public AudioSource AudioSource { get; set; }

			public float PausedTime { get; set; }

			public bool WasPlaying { get; set; }
		};

		private AudioSource _dialog;
		private AudioSource _music;
		private AudioSource _ambient;

		private bool _ducking = false;

		Interface.Framework.ILogger _logger;

		List<AudioSourceInfo> _audioSources = new List<AudioSourceInfo>();

		public AudioSourceManager(IEventBus eventBus,
			IPauseableManager pauseableManager,
			Interface.Framework.ILogger logger)
		{
			_logger = logger;
			_eventBus = eventBus;

			pauseableManager.Register(this);

			_eventBus.OnPlayAudioButtonPressed += PlayAudioButtonPressed;
		}

		#region IAudioSourceManager

		public void RegisterAudioSource(AudioSource audioSource, AudioSourceType type)
		{
			// Each source starts with WasPlaying false, so it is resumed only after Pause has seen
			// it playing.
			_audioSources.Add(new AudioSourceInfo(audioSource, audioSource.time, false));
			// A later registration of the same type replaces the stored dialog, music or ambient
			// source. Other types are kept only in the list.
			if(type == AudioSourceType.InfoDialog)
			{
				_dialog = audioSource;
			}
			if(type == AudioSourceType.Music)
			{
				_music = audioSource;
			}
			if(type == AudioSourceType.Ambient)
			{
				_ambient = audioSource;
			}
		}

		#endregion

		#region IPauseable

		public void Pause()
		{
			// A destroyed Unity object compares equal to null, so entries whose source is gone are
			// dropped before their members are read.
			_audioSources.RemoveAll(s => s.AudioSource == null);
			for (int i = 0; i < _audioSources.Count; ++i)
			{
				if (_audioSources[i].AudioSource.clip != null)
				{
					if (_audioSources[i].AudioSource.isPlaying)
					{
						_audioSources[i].AudioSource.Pause();
						_audioSources[i].PausedTime = _audioSources[i].AudioSource.time;
						_audioSources[i].WasPlaying = true;
					}

				}
			}
		}

		public void Unpause()
		{
			_audioSources.RemoveAll(s => s.AudioSource == null);
			for (int i = 0; i < _audioSources.Count; ++i)
			{
				if (_audioSources[i].AudioSource.clip != null)
				{
					if (_audioSources[i].WasPlaying)
					{
						_audioSources[i].AudioSource.Play();
						// The time is set after Play, which puts the source back at the position
						// captured in Pause.
						_audioSources[i].AudioSource.time = _audioSources[i].PausedTime;
						_audioSources[i].PausedTime = 0f;
						_audioSources[i].WasPlaying = false;
					}
				}
			}
		}

		#endregion

		public void DuckingOn()
		{
			if (_audioSources == null)
			{
				_logger.Error("AudioSources is null, can't perform ducking.");
				return;
			}

			// With nothing registered, ducking stays off, so Update has nothing to restore.
			if (_audioSources.Count > 0)
			{
				_ducking = true;
			}
			else
			{
				return;
			}

			for (int i = 0; i < _audioSources.Count; i++)
			{
				if (_audioSources[i] == null)
				{
					_logger.Error("The " + i + "th AudioSources is null.");
				}
				else
				{
					// Only the dialog keeps its volume; music, ambient and all other sources are
					// lowered.
					if (_audioSources[i].AudioSource != null && _audioSources[i].AudioSource != _dialog)
					{
						_audioSources[i].AudioSource.volume = 0.75f;
					}
				}
			}
		}

		public void MusicStart(AudioClip music)
		{
			_music.clip = music;
			_music.volume = 0.75f;
			_music.loop = true;
			_music.Play();
		}

		public void MusicClear()
		{
			_music.clip = null;
		}

		public void AmbientStart(AudioClip ambient)
		{
			_ambient.clip = ambient;
			_ambient.loop = true;
			_ambient.Play();
		}
		public void AmbientClear()
		{
			_ambient.clip = null;
		}

		/// <summary>
		/// Restores full volume on every remaining source, the dialog included.
		/// </summary>
		private void DuckingOff()
		{
			_audioSources.RemoveAll(s => s.AudioSource == null);
			for (int i = 0; i < _audioSources.Count; i++)
			{
				_audioSources[i].AudioSource.volume = 1.0f;
			}
		}

		private void PlayAudioButtonPressed()
		{
			// Needs an InfoDialog source to have been registered, because _dialog is used without
			// a null check.
			_dialog.Play();
			DuckingOn();
		}

		/// <summary>
		/// Ducking ends on the first Update after the dialog stops playing.
		/// </summary>
		public void Update()
		{
			if (_ducking && !_dialog.isPlaying)
			{
				DuckingOff();
				_ducking = false;
			}
		}

		public void Dispose()
		{
			_eventBus.OnPlayAudioButtonPressed -= PlayAudioButtonPressed;
		}

		#region IMonoBehaviourHook

		/// <summary>
		/// These hook callbacks are left empty; the manager does not react to clicks, drags,
		/// triggers or collisions.
		/// </summary>
		public void OnClick()
		{
		}

		public void OnPress()
		{
		}

		public void OnRelease()
		{
		}

		public void OnMouseDrag()
		{
		}

		public void OnTriggerEnter(Collider other)
		{
		}

		public void OnTriggerExit(Collider other)
		{
		}

		public void OnTriggerStay(Collider other)
		{
		}

		public void OnCollisionEnter(Collision collision)
		{
		}

		public void OnCollisionExit(Collision collision)
		{
		}

		public void OnCollisionStay(Collision collision)
		{
		}

        public void OnDrawGizmosSelected()
        {
        }
        
		#endregion
	}
}
