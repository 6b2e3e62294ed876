using System.Reflection;
using ValneRex.Enum;
using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class ContextCluesTests
    {
        private readonly ActivityHost _host;

        public ContextCluesTests(ActivityHost host)
        {
            _host = host;
        }

        /// <summary>
        /// After an example the activity offers its move-on button (its "Advance"), which leads on
        /// to the questions.
        /// </summary>
        [Fact]
        public void AfterAnExampleTheMoveOnButtonIsEnabled()
        {
            using (var activity = _host.Start("ContextClues"))
            {
                _host.RunUntil(() => activity.StateManager.State >= 2);
                activity.NavBar.DisableButton(NavBarButton.MoveOn);

                activity.GetType().GetMethod("MoveOnSequence", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(activity, null);

                Assert.True(activity.NavBar.IsButtonEnabled(NavBarButton.MoveOn));
            }
        }
    }
}
