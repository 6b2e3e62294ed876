using System;
using UnityEngine;

namespace Lanvania.Mercury
{
    /// <summary>
    /// A plain object that receives the Unity messages a MonoBehaviourHook forwards to it. It is
    /// disposed when the hook's GameObject is destroyed.
    /// </summary>
    public interface IMonoBehaviourHookReceiver : IDisposable
    {
        void Update();

        void OnClick();
        void OnPress();
        void OnRelease();
        void OnMouseDrag();

        void OnTriggerEnter(Collider other);
        void OnTriggerExit(Collider other);
        void OnTriggerStay(Collider other);

        void OnCollisionEnter(Collision collision);
        void OnCollisionExit(Collision collision);
        void OnCollisionStay(Collision collision);

        void OnDrawGizmosSelected();
    }
}
