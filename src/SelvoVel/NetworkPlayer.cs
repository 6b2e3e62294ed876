/*
 * Two INetworkPlayer implementations. The no-op one never assigns its properties, so they keep
 * their defaults. The Unity one wraps a UnityEngine.NetworkPlayer and exposes its IP address and
 * the wrapped value.
 */
using ValneRex.Framework;
using UnityEngine;

namespace SelvoVel
{
    public class NoopNetworkPlayer : INetworkPlayer
    {
        public NoopNetworkPlayer()
        {
        }
        public string IpAddress { get; private set; }
        public object Impl { get; private set; }
    }

    public class UnityNetworkPlayer : INetworkPlayer
    {
        private readonly NetworkPlayer _player;

        public UnityNetworkPlayer(NetworkPlayer player)
        {
            _player = player;
        }

        public string IpAddress
        {
            get
            {
                return _player.ipAddress;
            }
        }

        public object Impl
        {
            get
            {
                return _player;
            }
        }
    }
}
