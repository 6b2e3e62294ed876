/*
 * Lowers every AudioSource except one to 70 percent of its recorded volume, then restores the
 * recorded volumes when a timer fires after the given interval. Sources and volumes are captured
 * once in the constructor. Sources added later are never ducked, and any volume change made after
 * construction is overwritten on restore.
 */
using UnityEngine;

namespace Lanvania.Mercury
{
    public class DefaultDuckingManager: IDuckingManager
    {
        private const float DUCKING_LEVEL = 0.7f;

        private ITimerFactory _timerFactory;
        private AudioSource[] _audioSources;
        private float[] _volumes;

        public DefaultDuckingManager(ITimerFactory timerFactory)
        {
            _timerFactory = timerFactory;
            _audioSources = Object.FindObjectsOfType<AudioSource>();
            _volumes = new float[_audioSources.Length];
            
            for(int i = 0; i < _audioSources.Length; ++i)
            {
                _volumes[i] = _audioSources[i].volume;
            }
        }

        public void DuckingOn(AudioSource fullVolumeSource, float interval)
        {
            for (int i = 0; i < _audioSources.Length; ++i)
            {
                if (_audioSources[i] != fullVolumeSource)
                    _audioSources[i].volume = _volumes[i] * DUCKING_LEVEL;
            }
            
            _timerFactory.Create(DuckingOff, interval);
        }

        private void DuckingOff()
        {
            for(int i = 0; i < _audioSources.Length; ++i)
            {
                _audioSources[i].volume = _volumes[i];
            }
        }
    }
}
