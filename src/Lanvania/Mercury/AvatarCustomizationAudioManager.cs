/*
 * Plays background music at a fixed low volume and lowers it for a while when ducking is
 * requested. On Start it registers with the pause manager, assigns the clip and starts playback.
 * DuckingOn cuts the volume and schedules a timer that calls DuckingOff, which restores the base
 * level. Pause and Unpause suspend and resume the same source.
 */
using UnityEngine;
using Zenject;

namespace Lanvania.Mercury
{
    public class AvatarCustomizationAudioManager : MonoBehaviour, IDuckingManager, IPauseable
    {
        private const float BACKROUND_MUSIC_VOLUME = 0.2f;
        private const float DUCKING_LEVEL = 0.7f;

        [Inject]
        private ITimerFactory _timerFactory;

        [Inject]
        private IPauseableManager _pauseableManager;

        public AudioSource BackgroundMusicAudioSource;
        public AudioClip BackgroundMusicAudioClip;

        public void Start()
        {
            _pauseableManager.Register(this);

            BackgroundMusicAudioSource.clip = BackgroundMusicAudioClip;
            BackgroundMusicAudioSource.volume = BACKROUND_MUSIC_VOLUME;
            BackgroundMusicAudioSource.Play();
        }

        #region IDuckingManager implementation

        public void DuckingOn(AudioSource fullVolumeSource, float interval)
        {
            // For example, 0.2 * 0.7 gives 0.14 while ducked.
            BackgroundMusicAudioSource.volume = BACKROUND_MUSIC_VOLUME * DUCKING_LEVEL;
            // Each call creates a new timer and none is cancelled, so with overlapping calls the
            // earliest timer to fire restores the base volume.
            _timerFactory.Create(DuckingOff, interval, false, true);
        }

        public void DuckingOff()
        {
            BackgroundMusicAudioSource.volume = BACKROUND_MUSIC_VOLUME;
        }

        #endregion

        #region IPauseable implementation

        public void Pause()
        {
            BackgroundMusicAudioSource.Pause();
        }

        public void Unpause()
        {
            BackgroundMusicAudioSource.UnPause();
        }

        #endregion
    }
}
