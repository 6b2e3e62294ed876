using System;
using System.Collections.Generic;
using System.Linq;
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

        /// <summary>
        /// With 20 mazels on the shelf, a session without mistakes earns two more and levels up:
        /// the 22 normals become a mega mazel, and the progress saved holds the mega and no
        /// normals, so the next session does not level up with them again.
        /// </summary>
        [Fact]
        public void TheNormalsOfALevelUpAreNotSavedAgain()
        {
            var flags = BindingFlags.Instance | BindingFlags.NonPublic;
            var type = typeof(MegaMazels.MegaMazels);
            using (var activity = _host.Start("MegaMazels", 1))
            {
                _host.Frames(2);
                var names = (string[])type.GetField("_mazelNames", flags).GetValue(activity);
                type.GetField("_mazelsEarned", flags).SetValue(activity, 20);
                type.GetField("_mazelsEarnedNames", flags).SetValue(activity, names.Take(20).ToArray());

                activity.StateManager.GoToState(10);
                _host.RunUntil(() => activity.StateManager.State == 13 && activity.StateManager.Interaction > 1);

                var dependencies = (ActivityDependencies)typeof(Activity).GetField("_dependencies", flags).GetValue(activity);
                var saved = dependencies.SequenceDataProvider.SavedData;
                Assert.Equal(13, activity.StateManager.State);
                Assert.Equal("1", saved["MegaMazelsEarned"]);
                Assert.Equal("0", saved["MazelsEarned"]);
            }
        }
    }
}
