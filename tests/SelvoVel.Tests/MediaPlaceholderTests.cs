using System.Linq;
using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class MediaPlaceholderTests
    {
        private readonly ActivityHost _host;

        public MediaPlaceholderTests(ActivityHost host)
        {
            _host = host;
        }

        [Fact]
        public void AMissingMediaNameLoadsAsAPlaceholder()
        {
            using (var activity = _host.Start("EndOfProduct"))
            {
                _host.Frames(2);

                // No media set names "background": its record is the stub, and the wait of the
                // first step for its download has ended.
                Assert.True(activity.MediaSet.LookupGraphic("background").IsStubbed);
                Assert.Equal(2, activity.StateManager.Interaction);
                var graphic = activity.InitializeGraphic("background");
                Assert.True(graphic.IsDownloaded);
                Assert.True(graphic.Width > 0 && graphic.Height > 0);
            }
        }

        [Fact]
        public void AMediaListThatShipsWithTheProgramNamesItsMediaWithoutAMediaServer()
        {
            using (var activity = _host.Start("Blaster"))
            {
                _host.Frames(2);

                // Blaster counts its asteroid art in its media set (Resources/MediaLookups), and
                // each named medium loads as a placeholder.
                Assert.Equal(4, activity.MediaSet.Graphics.Keys.Count(name => name.StartsWith("B_Asteroid_Small_")));
                Assert.False(activity.MediaSet.LookupGraphic("B_Asteroid_Small_1").IsStubbed);
                var graphic = activity.InitializeGraphic("B_Asteroid_Small_1");
                Assert.True(graphic.IsDownloaded);
                Assert.Equal(20, graphic.Width);
            }
        }
    }
}
