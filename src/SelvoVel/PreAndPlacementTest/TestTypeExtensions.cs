/*
 * Treats placement tests the same as pretests: only these two test types return true.
 */
using ValneRex.WireEntities;

namespace SelvoVel.PreAndPlacementTest
{
    public static class TestTypeExtensions
    {
        public static bool BehavesLikePretest(this TestType testType)
        {
            return testType == TestType.Pretest || testType == TestType.PlacementTest;
        }

    }
}
