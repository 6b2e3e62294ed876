using ValneRex.Enum;
using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class WhatsTheStoryTests
    {
        private readonly ActivityHost _host;

        public WhatsTheStoryTests(ActivityHost host)
        {
            _host = host;
        }

        /// <summary>
        /// At the end of the book the activity enables the nav bar's Move On button, which its
        /// test asks for as NextPage.
        /// </summary>
        [Fact]
        public void TheEndOfTheBookOffersNextPage()
        {
            using (var activity = _host.Start("WhatsTheStory", 1))
            {
                _host.Frames(5);
                activity.StateManager.GoToState(4);
                for (var i = 0; i < 2000 && !(activity.StateManager.State == 4 && activity.StateManager.Interaction >= 2); i++)
                {
                    _host.Frames(1);
                }

                Assert.True(activity.NavBar.IsButtonEnabled(NavBarButton.NextPage));
            }
        }
    }
}
