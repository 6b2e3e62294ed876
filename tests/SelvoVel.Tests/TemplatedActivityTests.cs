using Xunit;

namespace SelvoVel.Tests
{
    /// <summary>
    /// A templated activity is a row of ActivityTemplateMap.json: its name, the template class that
    /// runs it and its activity and dataset files.
    /// </summary>
    [Collection("ActivityHost")]
    public class TemplatedActivityTests
    {
        private readonly ActivityHost _host;

        public TemplatedActivityTests(ActivityHost host)
        {
            _host = host;
        }

        [Fact]
        public void ATemplatedActivityIsMadeByItsNameWithItsTemplate()
        {
            using (var activity = _host.Start("CompoundBreakdown"))
            {
                Assert.IsType<ScreenBuilderTemplate.ScreenBuilderTemplate>(activity);
            }
        }
    }
}
