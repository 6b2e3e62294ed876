/*
 * Empty MonoBehaviour whose only shown role is to give the coroutine manager a component to run
 * on.
 */
using UnityEngine;

namespace Lanvania.Mercury
{
    public class MazelCoasterMonoBehavior : MonoBehaviour
    {
        public MazelCoasterMonoBehavior()
        {
        }
    }
}
