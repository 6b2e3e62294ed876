/*
 * Immutable pairing of an audio clip with its message text; only the constructor sets them.
 */
using UnityEngine;

namespace Lanvania.Mercury
{
    public class InstructionData
    {
        public AudioClip Clip { get; private set; }
        public string Message { get; private set; }

        public InstructionData(AudioClip clip, string message)
        {
            Clip = clip;
            Message = message;
        }
    }
}
