using Xunit;

namespace SelvoVel.Tests
{
    /// <summary>
    /// The framework tests share one program and one Unity scene, so they run one at a time.
    /// </summary>
    [CollectionDefinition("ActivityHost")]
    public class ActivityHostCollection : ICollectionFixture<ActivityHost>
    {
    }
}
