/*
 * Plays instruction audio with messages, or tutorial audio alone, invoking an optional callback;
 * instructions default to pauseable.
 */
using System;
using UnityEngine;

namespace Lanvania.Mercury
{
    public interface IInstruction
    {
        void PlayInstruction(AudioClip[] clips, string[] messages, bool pauseable = true, Action callback = null);
        void PlayTutorialAudio(AudioClip[] clips, Action callback = null);
        void DisableTutorialMessage();
    }
}
