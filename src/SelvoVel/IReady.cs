/*
 * Declares a contract exposing one read-only readiness flag.
 */
namespace SelvoVel
{
    public interface IReady
    {
        bool IsReady { get; }
    }
}
