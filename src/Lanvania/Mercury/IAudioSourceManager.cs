/*
 * Registers audio sources by AudioSourceType and controls music and ambient playback through start
 * and clear calls, plus ducking.
 */
using UnityEngine;

namespace Lanvania.Mercury
{
    public interface IAudioSourceManager
    {
        void RegisterAudioSource(AudioSource audioSource, AudioSourceType type);

        void DuckingOn();
        void MusicStart(AudioClip music);
        void MusicClear();
        void AmbientStart(AudioClip ambient);
        void AmbientClear();
    }
}
