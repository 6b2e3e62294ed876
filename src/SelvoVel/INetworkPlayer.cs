/*
 * A network player: its IP address string and the wrapped implementation object as Impl.
 */
namespace SelvoVel
{
    public interface INetworkPlayer
    {
        string IpAddress { get; }
        object Impl { get; }
    }
}
