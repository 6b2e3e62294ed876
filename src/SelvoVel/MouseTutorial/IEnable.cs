/*
 * Contract that switches an implementer on or off through one boolean argument.
 */
namespace SelvoVel.MouseTutorial
{
    public interface IEnable
    {
        void Enable(bool enable);
    }
}
