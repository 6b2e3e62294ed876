/*
 * Plays the Piano_jumpAndSpin animation on this object's Animator, ignoring the seconds argument.
 */
using ValneRex.Attributes;
using ValneRex.Enum;
using UnityEngine;

namespace SelvoVel.ListeningWithAPurpose
{
    class PianoBehavior : RewardBehavior
    {
        public override void StartRewardAnimation(float seconds)
        {
            GetComponent<Animator>().Play("Piano_jumpAndSpin");
        }
    }
}
