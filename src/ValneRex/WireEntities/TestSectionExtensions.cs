/*
 * Parses a test section's string test type into the TestType enum.
 */
namespace ValneRex.WireEntities
{
    public static class TestSectionExtensions
    {
        public static TestType GetTestTypeEnum(this TestSection testSection)
        {
            // Enum.Parse is case-sensitive here. It throws for a null string or for a name that is
            // not in TestType.
            return (TestType) System.Enum.Parse(typeof(TestType), testSection.TestType);
        }
    }
}
