/*
 * Contract with two parameterless calls: run cursor modelling, or hide.
 */
namespace SelvoVel.MouseTutorial
{
    public interface ICursorModelling
    {
        void DoModelling();
        void Hide();
    }
}
