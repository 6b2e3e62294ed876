using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class GrayGraphicTests
    {
        private readonly ActivityHost _host;

        public GrayGraphicTests(ActivityHost host)
        {
            _host = host;
        }

        /// <summary>
        /// MyKindOfArt makes its Venn regions with gray: true and enables only the ungrayed ones;
        /// only a miss grays a region, so they start ungrayed.
        /// </summary>
        [Fact]
        public void AGraphicMadeWithGrayStartsUngrayed()
        {
            using (var activity = _host.Start("EndOfProduct"))
            {
                var region = activity.InitializeGraphic("MKOA_venn_left", gray: true);

                Assert.False(region.IsGrayed);
            }
        }
    }
}
