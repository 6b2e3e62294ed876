/*
 * Server that toggles running on or off and receives callbacks for player connect, player
 * disconnect and initialization.
 */
using ValneRex.WireEntities;
using UnityEngine;

namespace SelvoVel
{
    public interface INetworkServer
    {
        void ToggleRunning();

        void OnPlayerConnected(INetworkPlayer player);
        void OnPlayerDisconnected(INetworkPlayer player);
        void OnServerInitialized();
    }
}
