/*
 * Empty argument type for a finished animation; it holds no data.
 */
namespace SelvoVel.SolveIt.Utilities
{
    public class AnimationFinishedArgs
    {
    }
}
