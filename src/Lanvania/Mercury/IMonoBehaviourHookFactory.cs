/*
 * Creates MonoBehaviour hooks for a receiver, optionally on a given GameObject.
 */
using UnityEngine;

namespace Lanvania.Mercury
{
    public interface IMonoBehaviourHookFactory
    {
        void Create(IMonoBehaviourHookReceiver controller);
        void Create(IMonoBehaviourHookReceiver controller, GameObject gameObject);
    }
}
