/*
 * Plays the Snapping animation on the first Animator found on this object or its children,
 * ignoring seconds.
 */
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Framework;
using UnityEngine;

namespace SelvoVel.ListeningWithAPurpose
{
    class VenusFlytrapBehavior : RewardBehavior
    {
        public override void StartRewardAnimation(float seconds)
        {
            GetComponentInChildren<Animator>().Play("Snapping");
        }
    }
}
