/*
 * Makes a 3D audio source for a given GameObject, or fetches a 2D source by its AudioSourceType.
 */
using UnityEngine;

namespace Lanvania.Mercury
{
    public interface IAudioSourceFactory
    {
        AudioSource Create3DAudioSource(GameObject gameObject);

        AudioSource Get2DAudioSource(AudioSourceType type);
    }
}
