using System;
using System.Reflection;
using System.Threading;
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
                var end = DateTime.Now.AddSeconds(30);
                while (activity.StateManager.State < 2 && DateTime.Now < end)
                {
                    _host.Frames(1);
                    Thread.Sleep(5);
                }
                activity.NavBar.DisableButton(NavBarButton.MoveOn);

                activity.GetType().GetMethod("MoveOnSequence", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(activity, null);

                Assert.True(activity.NavBar.IsButtonEnabled(NavBarButton.MoveOn));
            }
        }
    }
}
