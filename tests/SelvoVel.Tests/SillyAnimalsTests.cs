using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ValneRex.Static;
using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class SillyAnimalsTests
    {
        private readonly ActivityHost _host;

        public SillyAnimalsTests(ActivityHost host)
        {
            _host = host;
        }

        /// <summary>
        /// With a full scene of 11 stickers saved, a session's end saves them again, so the next
        /// session still counts that scene as completed.
        /// </summary>
        [Fact]
        public void TheStickersOfACompletedSceneAreSavedAgain()
        {
            Persistent.ActivitySpecific = new Dictionary<string, string>
            {
                { "animals", string.Concat(Enumerable.Repeat("Goat$", 11)) },
                { "variants", string.Concat(Enumerable.Repeat("1$", 11)) },
                { "locations", string.Concat(Enumerable.Repeat("(100, 100)$", 11)) }
            };
            try
            {
                using (var activity = _host.Start("SillyAnimals", 1))
                {
                    _host.Frames(2);
                    // No question answered: the scene is shown with the saved stickers alone.
                    activity.StateManager.GoToState(7);
                    _host.RunUntil(() => activity.StateManager.State == 9);
                    activity.LetsGo();

                    var dependencies = (ActivityDependencies)typeof(Activity).GetField("_dependencies", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(activity);
                    Assert.Equal(11, dependencies.SequenceDataProvider.SavedData["animals"].Split('$').Count(s => s.Length > 0));
                }
            }
            finally
            {
                Persistent.ActivitySpecific = null;
            }
        }
    }
}
