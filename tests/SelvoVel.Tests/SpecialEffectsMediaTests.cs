using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class SpecialEffectsMediaTests
    {
        private readonly ActivityHost _host;

        public SpecialEffectsMediaTests(ActivityHost host)
        {
            _host = host;
        }

        /// <summary>
        /// SpecialEffects' media list (Resources/MediaLookups) gives its effect box and its grade-4
        /// passage backdrop the sizes its code lays them out by, and they load as blank placeholders
        /// of those sizes; a medium it does not name is still the 20-pixel placeholder.
        /// </summary>
        [Fact]
        public void TheEffectBoxAndThePassageBackdropLoadAtTheirSizes()
        {
            using (var activity = _host.Start("SpecialEffects", 2))
            {
                _host.Frames(2);

                var effectBox = activity.InitializeGraphic("effectBox");
                var passageBackdrop = activity.InitializeGraphic("passageBackdrop");
                var causeBox = activity.InitializeGraphic("causeBox");
                Assert.True(effectBox.IsDownloaded);
                Assert.Equal(230, effectBox.Width);
                Assert.Equal(120, effectBox.Height);
                Assert.Equal(320, passageBackdrop.Width);
                Assert.Equal(500, passageBackdrop.Height);
                Assert.Equal(20, causeBox.Width);
            }
        }
    }
}
