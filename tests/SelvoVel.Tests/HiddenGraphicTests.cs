/*
 * Checks that a graphic created hidden inside a running EndOfProduct activity reports Visible as
 * false and turns visible as soon as its Location is set. Here the location is the origin.
 */
using QuaviTix;
using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class HiddenGraphicTests
    {
        private readonly ActivityHost _host;

        public HiddenGraphicTests(ActivityHost host)
        {
            _host = host;
        }

        [Fact]
        public void AGraphicCreatedHiddenShowsWhenPlaced()
        {
            using (var activity = _host.Start("EndOfProduct"))
            {
                // Two frames run before the graphic is created, so the activity has started when
                // InitializeGraphic is called.
                _host.Frames(2);

                // SyllableCount creates its background hidden and only places it.
                var graphic = activity.InitializeGraphic("background", isHidden: true);
                Assert.False(graphic.Visible);
                graphic.Location = Point.Origin;
                Assert.True(graphic.Visible);
            }
        }
    }
}
