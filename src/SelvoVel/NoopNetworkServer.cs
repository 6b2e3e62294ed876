using ValneRex.Framework;
using UnityEngine;

namespace SelvoVel
{
    /// <summary>
    /// In the future this class will offer a solution for running a service in the native device to be used
    /// to implement the native UI part of an activity.
    /// 
    /// This is currently a 3D Activity refactoring thingy.
    /// </summary>
    public class NoopNetworkServer : INetworkServer
    {
        /// <summary>
        /// Every member does nothing, so toggling, connection callbacks and initialization have no
        /// effect and raise no errors.
        /// </summary>
        public NoopNetworkServer ()
        {
        }

        public void ToggleRunning ()
        {
        }

        public void OnPlayerConnected (INetworkPlayer player)
        {
        }

        public void OnPlayerDisconnected (INetworkPlayer player)
        {
        }

        public void OnServerInitialized ()
        {
        }
    }
}
