/*
 * Three internal test stages: Pretest is 0, Posttest is 1 and Retention is 2.
 */
namespace SelvoVel.PreAndPlacementTest
{
    internal enum UnitTestEnum
    {
        Pretest = 0,
        Posttest,
        Retention
    }
}
