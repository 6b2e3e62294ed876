/*
 * Plays three riding messages alongside the inherited time messages; each method hands its clip to
 * the base Play, so every message shares one audio source and its ducking.
 */
using UnityEngine;

namespace Lanvania.Mercury
{
    /// <summary>
    /// The coaster's booster messages: besides the time messages, those about riding.
    /// </summary>
    public class MazelCoasterBoosterMessages : BoosterMessages
    {
        /// <summary>
        /// A clip left unset makes its method play nothing.
        /// </summary>
        public AudioClip TimeToRideExpiringAudioClip;
        public AudioClip TooLateToRideAudioClip;
        public AudioClip NotEnoughMoneyToRideAudioClip;

        public void TimeToRideExpiring()
        {
            Play(TimeToRideExpiringAudioClip);
        }

        public void TooLateToRide()
        {
            Play(TooLateToRideAudioClip);
        }

        public void NotEnoughMoneyToRide()
        {
            Play(NotEnoughMoneyToRideAudioClip);
        }
    }
}
