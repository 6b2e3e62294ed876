using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using ValneRex.Components;
using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class ComponentTesterTests
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        private readonly ActivityHost _host;

        public ComponentTesterTests(ActivityHost host)
        {
            _host = host;
        }

        /// <summary>
        /// The items of a falling-items component wait below its area until they drop, where the
        /// landed ones lie: ComponentTester's test (data set 9) picks an item to click among those
        /// in the top of the area, and took one still waiting, hidden at the area's corner.
        /// </summary>
        [Fact]
        public void AFallingItemWaitsBelowTheAreaUntilItDrops()
        {
            using (var activity = _host.Start("ComponentTester", 9))
            {
                RunUntil(() => activity.StateManager.State == 9 && activity.StateManager.Interaction > 5);

                var fallingItems = (IFallingItemsComponent)typeof(ComponentTester.ComponentTester).GetField("_fallingItems", Flags).GetValue(activity);
                var waiting = fallingItems.FallingItems.Where(item => !item.Visible).ToList();
                Assert.NotEmpty(waiting);
                Assert.All(waiting, item => Assert.Equal(800, item.ScreenY));
            }
        }

        private void RunUntil(Func<bool> condition, int seconds = 30)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            while (!condition() && DateTime.Now < end)
            {
                _host.Frames(1);
                Thread.Sleep(5);
            }
        }
    }
}
