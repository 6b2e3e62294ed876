/*
 * Turns ducking on for a full-volume audio source over a float interval.
 */
using UnityEngine;

public interface IDuckingManager
{
    void DuckingOn(AudioSource fullVolumeSource, float interval);
}
