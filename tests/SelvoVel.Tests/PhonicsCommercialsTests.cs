using ValneRex.Enum;
using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class PhonicsCommercialsTests
    {
        private readonly ActivityHost _host;

        public PhonicsCommercialsTests(ActivityHost host)
        {
            _host = host;
        }

        /// <summary>
        /// After the commercial, "see again" offers the nav bar's Play Again button, the one a
        /// press replays it from.
        /// </summary>
        [Fact]
        public void AfterTheCommercialPlayAgainIsOffered()
        {
            using (var activity = _host.Start("PhonicsCommercials"))
            {
                for (var frame = 0; !(activity.StateManager.State == 3 && activity.StateManager.Interaction >= 1) && frame < 4000; frame++)
                {
                    _host.Frames(1);
                }

                Assert.True(activity.NavBar.IsButtonEnabled(NavBarButton.PlayAgain));
            }
        }
    }
}
