using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class CoolCarsTests
    {
        private const int WaitForAnswer = 5;
        private const int RewardTransition = 11;

        private readonly ActivityHost _host;

        public CoolCarsTests(ActivityHost host)
        {
            _host = host;
        }

        /// <summary>
        /// With no car part earned, the reward transition shows Let's Go and then waits on its next
        /// step (3) for the press that ends the activity.
        /// </summary>
        [Fact]
        public void WithoutACarTheRewardWaitsForLetsGoOnItsThirdStep()
        {
            using (var activity = _host.Start("CoolCars"))
            {
                _host.RunUntil(() => activity.StateManager.State == WaitForAnswer);
                Assert.Equal(WaitForAnswer, activity.StateManager.State);

                activity.StateManager.GoToState(RewardTransition);
                _host.RunUntil(() => activity.StateManager.Interaction >= 3);
                _host.Frames(10);

                Assert.Equal(RewardTransition, activity.StateManager.State);
                Assert.Equal(3, activity.StateManager.Interaction);
            }
        }
    }
}
