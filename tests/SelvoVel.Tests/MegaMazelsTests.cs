using System;
using System.Collections.Generic;
using System.Reflection;
using SelvoVel.MegaMazels;
using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class MegaMazelsTests
    {
        private readonly ActivityHost _host;

        public MegaMazelsTests(ActivityHost host)
        {
            _host = host;
        }

        /// <summary>
        /// When the choice starts (state 3), the mazels can be dragged to the target, also after the
        /// first tutorial switched their dragging off.
        /// </summary>
        [Fact]
        public void TheMazelsCanBeDraggedInTheChoice()
        {
            var choices = typeof(MegaMazels.MegaMazels).GetField("_mazelChoices", BindingFlags.Instance | BindingFlags.NonPublic);
            using (var activity = _host.Start("MegaMazels", 1))
            {
                // State 2 makes the mazels in interaction 2 (after the title's 3 seconds).
                var end = DateTime.Now.AddSeconds(30);
                while (!(activity.StateManager.State == 2 && activity.StateManager.Interaction > 2) && DateTime.Now < end)
                {
                    _host.Frames(1);
                }

                activity.StateManager.GoToState(3);
                _host.Frames(2);

                var mazels = (List<Mazel>)choices.GetValue(activity);
                Assert.Equal(3, activity.StateManager.State);
                Assert.True(mazels.Count > 0);
                Assert.DoesNotContain(false, mazels.ConvertAll(mazel => mazel.Dragging.IsEnabled));
            }
        }
    }
}
