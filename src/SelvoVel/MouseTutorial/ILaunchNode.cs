/*
 * Switchable contract that adds read-only loaded, aiming and firing flags to IEnable.
 */
namespace SelvoVel.MouseTutorial
{
    public interface ILaunchNode : IEnable
    {
        bool IsLoaded { get; }
        bool IsAiming { get; }
        bool IsFiring { get; }
    }
}
