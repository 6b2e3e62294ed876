using ValneRex.Enum;
using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class YourTurnToTalkTests
    {
        private readonly ActivityHost _host;

        public YourTurnToTalkTests(ActivityHost host)
        {
            _host = host;
        }

        [Fact]
        public void AfterAPhraseIsPlayedBackTheNavBarOffersToMoveOn()
        {
            using (var activity = _host.Start("YourTurnToTalk", 1))
            {
                activity.NavBar.DisableButton(NavBarButton.MoveOn);
                // The introduction waits for the recorder; a press on it sets the recorder up.
                for (var i = 0; i < 2000 && !(activity.StateManager.State == 1 && activity.StateManager.Interaction >= 7); i++)
                {
                    _host.Frames(1);
                }
                activity.StateManager.GoToState(2);
                for (var i = 0; i < 2000 && activity.StateManager.State != 3; i++)
                {
                    _host.Frames(1);
                }

                // The phrase has been recorded and played back: the outro lets the learner go on
                // to the next of the data set's phrases.
                activity.StateManager.GoToState(6);
                for (var i = 0; i < 2000 && !activity.NavBar.IsButtonEnabled(NavBarButton.MoveOn); i++)
                {
                    _host.Frames(1);
                }

                Assert.True(activity.NavBar.IsButtonEnabled(NavBarButton.MoveOn));
            }
        }
    }
}
