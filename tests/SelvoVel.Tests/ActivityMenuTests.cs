using System.Collections.Generic;
using System.Reflection;
using ValneRex.Static;
using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class ActivityMenuTests
    {
        private readonly ActivityHost _host;

        public ActivityMenuTests(ActivityHost host)
        {
            _host = host;
        }

        /// <summary>
        /// A saved breadcrumb whose first key the menu no longer has leaves the menu at its root,
        /// with no history to go back to, and the root's tiles are built.
        /// </summary>
        [Fact]
        public void ABreadcrumbOfAnUnknownKeyLeavesTheMenuAtItsRoot()
        {
            Persistent.SessionVariables["ActivityMenuBradcrumb"] = new List<string> { "NoSuchItem" };
            try
            {
                using (var activity = _host.Start("ActivityMenu"))
                {
                    _host.RunUntil(() => activity.StateManager.State == 2 && activity.StateManager.Interaction > 6, 10);

                    var history = (Stack<ActivityMenu.ActivityMenu_DisplayItem>)typeof(ActivityMenu.ActivityMenu)
                        .GetField("_displayItemHistory", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(activity);
                    Assert.Empty(history);
                    Assert.True(activity.StateManager.Interaction > 6);
                }
            }
            finally
            {
                Persistent.SessionVariables.Remove("ActivityMenuBradcrumb");
            }
        }
    }
}
