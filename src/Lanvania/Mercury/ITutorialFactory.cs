/*
 * Builds a tutorial object on a panel, using an info dialog audio source.
 */
using UnityEngine;

namespace Lanvania.Mercury
{
    public interface ITutorialFactory
    {
        GameObject Create(GameObject panel, AudioSource infoDialogAudioSource);
    }
}
