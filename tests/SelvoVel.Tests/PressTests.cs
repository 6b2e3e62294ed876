using QuaviTix;
using ValneRex.Enum;
using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class PressTests
    {
        private readonly ActivityHost _host;

        public PressTests(ActivityHost host)
        {
            _host = host;
        }

        [Fact]
        public void APressReachesAnEnabledSpriteOnly()
        {
            using (var activity = _host.Start("EndOfProduct"))
            {
                var ended = 0;
                activity.Ended += (s, e) => ended++;
                _host.Frames(2);
                var check = activity.NavBar.GetButtonSprite(NavBarButton.Check);
                var centre = new Point(check.ScreenX + check.Width / 2, check.ScreenY + check.Height / 2);

                activity.NavBar.DisableButton(NavBarButton.Check);
                _host.Click(centre);
                Assert.Equal(0, ended);

                activity.NavBar.EnableButton(NavBarButton.Check);
                _host.Click(centre);
                Assert.Equal(1, ended);
            }
        }
    }
}
