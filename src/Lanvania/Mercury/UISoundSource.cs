using UnityEngine;

namespace Lanvania.Mercury
{
    /// <summary>
    /// Plays the UI click sound from the AudioSource on the same object.
    /// </summary>
    [RequireComponent(typeof(AudioSource))]
    public class UISoundSource : MonoBehaviour, IUISoundSource
    {
        public void PlaySound()
        {
            GetComponent<AudioSource>().Play();
        }
    }
}
