using System.Collections;
using System.Linq;
using System.Reflection;
using ValneRex.Sprites;
using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class UnderwaterAdventureTests
    {
        private readonly ActivityHost _host;

        public UnderwaterAdventureTests(ActivityHost host)
        {
            _host = host;
        }

        [Fact]
        public void ABubbleACreatureBlowsIsShownAndTakesPresses()
        {
            using (var activity = _host.Start("UnderwaterAdventure", 0))
            {
                // The creatures blow bubbles once the game starts, on a timer that runs on the
                // clock; a bubble shows its letter until it is pressed or rises off the screen.
                IGraphic blown = null;
                _host.RunUntil(() =>
                {
                    var creatures = (IEnumerable)activity.GetType().GetProperty("SCreatures", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(activity);
                    blown = creatures?.Cast<object>()
                        .Select(c => (IGraphic)c.GetType().GetField("BubbleGraphic").GetValue(c))
                        .FirstOrDefault(b => b.ElementVisible);
                    return blown != null;
                });

                Assert.NotNull(blown);
                Assert.True(blown.IsClickable);
            }
        }
    }
}
