using ValneRex.Primitives;
using UnityEngine;

namespace Uniject.Impl
{
    /// <summary>
    /// The MonoBehaviour on a UnityGameObject's GameObject: Unity calls it, and it calls the
    /// GameObjectBase. OnGUI is passed on only when the object was created GUI enabled.
    /// </summary>
    public class UnityGameObjectBridge : MonoBehaviour
    {
        public GameObjectBase Owner { get; set; }

        public bool GuiEnabled { get; set; }

        private void Update()
        {
            Owner.Update();
        }

        private void OnGUI()
        {
            if (GuiEnabled)
            {
                Owner.OnGUI();
            }
        }

        private void OnApplicationPause(bool pause)
        {
            Owner.OnApplicationPause(pause);
        }

        private void OnApplicationQuit()
        {
            Owner.OnApplicationQuit();
        }

        /// <summary>
        /// Sent by the tweener when a move, fade or resize finishes.
        /// </summary>
        private void OnMoveCompleted()
        {
            Owner.OnMoveCompleted();
        }

        private void OnFadeCompleted()
        {
            Owner.OnFadeCompleted();
        }

        private void OnResizeCompleted()
        {
            Owner.OnResizeCompleted();
        }
    }
}
