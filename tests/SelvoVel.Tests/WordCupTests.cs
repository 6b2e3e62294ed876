using System;
using System.Threading;
using ValneRex.Enum;
using ValneRex.Static;
using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class WordCupTests
    {
        private readonly ActivityHost _host;

        public WordCupTests(ActivityHost host)
        {
            _host = host;
        }

        /// <summary>
        /// After Play Again the second run's end offers the Menu (Let's Go) button again, as the
        /// first run's end does.
        /// </summary>
        [Fact]
        public void TheEndOfASecondRunOffersTheMenu()
        {
            using (var activity = _host.Start("WordCup"))
            {
                var stateManager = activity.StateManager;
                _host.RunUntil(() => stateManager.State == 2 && UserInput.IsEnabled, 60);
                // Ends the run: state 13, the end with its trophy.
                stateManager.GoToState(13);
                _host.RunUntil(() => stateManager.State == 13 && stateManager.Interaction > 13 && UserInput.IsEnabled, 60);
                // The nav bar's Play Again.
                var end = DateTime.Now.AddSeconds(10);
                while (stateManager.State == 13 && DateTime.Now < end)
                {
                    _host.Click(new QuaviTix.Point(361, 546));
                    Thread.Sleep(100);
                }
                _host.RunUntil(() => stateManager.State == 5, 60);
                stateManager.GoToState(13);
                _host.RunUntil(() => stateManager.State == 13 && stateManager.Interaction > 13, 60);

                Assert.True(activity.NavBar.IsButtonEnabled(NavBarButton.Menu));
                // The host's nav bar serves every test: its end buttons are turned off again.
                activity.NavBar.Disable();
            }
        }
    }
}
